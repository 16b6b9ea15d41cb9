/*
 * Reads a whole license file into memory and passes its bytes to SaveLicenseData.
 */
namespace Licensing
{
    using System.IO;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadLicenseFile(string path)
        {
            var stream = default(FileStream);
            var buffer = default(byte[]);

                // The file must already exist; FileMode.Open throws FileNotFoundException if it
                // does not.
                stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                // The buffer is sized from the file length at the moment the stream is opened.
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                stream.Close();
                // An empty file gives an empty buffer, which SaveLicenseData then replaces with a
                // one-byte array.
                SaveLicenseData(buffer);
        }
    }
}
