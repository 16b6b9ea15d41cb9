/*
 * Reports whether two key strings match by passing both, in the same order, to
 * DKFtBWhhqNVniOX13cA.LicenseKeyProvider.SGbYd0HZAm.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CompareKeys(string first,
            string second)
        {
            return DKFtBWhhqNVniOX13cA.LicenseKeyProvider.SGbYd0HZAm(first, second);
        }
    }
}
