// Stand-in for the protection runtime's string table. The real table's text is hidden from a
// reader and is not decoded here: each id gives a placeholder made from its number, e.g. {990},
// never empty, since several callers pass the result to string.Replace.
namespace StringTable
{
    internal static class Literals
    {
        internal static string GetString(int id)
        {
            return "{" + id + "}";
        }
    }
}

namespace ResourceStrings
{
    using System.Security.Cryptography;

    internal static class StringLookup
    {
        internal static string GetString(int id)
        {
            return StringTable.Literals.GetString(id);
        }

        /// <summary>
        /// The 16-byte MD5 of the data, as CustomRsa.VerifyPkcs1Signature compares it.
        /// </summary>
        internal static byte[] ComputeHash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }
    }
}
