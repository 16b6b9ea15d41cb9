/*
 * Passes license bytes to a new LicenseKeyProvider instance, making sure it never gets a null or
 * empty array.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveLicenseData(byte[] data)
        {
            var s = data;
            // Null and zero-length input both become a one-byte array, whose only byte is zero; a
            // 3-byte array, for example, is passed on unchanged.
            if (data == null)
            {
                s = new byte[1];
            }
            else
            {
                if (data.Length == 0)
                {
                    s = new byte[1];
                }
            }
            new DKFtBWhhqNVniOX13cA.LicenseKeyProvider().NhtYm3WoxL(s);
        }
    }
}
