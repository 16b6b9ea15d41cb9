/*
 * Always returns true; NoInlining keeps the call in place.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTrue()
        {
            return true;
        }
    }
}
