/*
 * Checks a key by forwarding it to CheckKey, which hands the string on to the key provider.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidKey(string key)
        {
            return CheckKey(key);
        }
    }
}
