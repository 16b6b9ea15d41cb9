/*
 * Returns the stored key as a string by casting the object that LoadKeyObject gets from the key
 * provider.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadStoredKey()
        {
            return (string)LoadKeyObject();
        }
    }
}
