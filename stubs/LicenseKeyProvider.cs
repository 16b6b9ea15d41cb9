// Stand-in for the protection runtime's licence key provider. It refuses every key and holds no
// key of its own; the licence bytes it is given are kept in LicenseManager2.
namespace DKFtBWhhqNVniOX13cA
{
    internal class LicenseKeyProvider
    {
        internal void NhtYm3WoxL(byte[] data)
        {
            Licensing.LicenseManager2.SetLicenseData(data);
        }

        internal static bool SGbYd0HZAm(string first, string second)
        {
            return string.Equals(first, second);
        }

        internal static bool XJRYuLiYNy(string key)
        {
            return false;
        }

        internal static object asqYt05ttF()
        {
            return null;
        }
    }
}
