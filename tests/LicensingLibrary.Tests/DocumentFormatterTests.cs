/*
 * Checks that DocumentFormatter.SaveToFile writes its paths relative to the saved file's folder
 * and trimmed. It also checks that an empty CachePath2 writes no element and that the object keeps
 * its own absolute values. The compressed form must hold the same XML as the plain one under GZip.
 */
using System.IO;
using System.IO.Compression;
using System.Xml;
using HardwareInfo;
using Xunit;

public class DocumentFormatterTests
{
    /// <summary>
    /// Three path cases: one below the save folder, one in a sibling folder reached through .., and
    /// one padded with spaces.
    /// </summary>
    private static CodeWriters.DocumentFormatter Formatter(string folder)
    {
        CodeWriters.DocumentFormatter formatter = new CodeWriters.DocumentFormatter();
        formatter.ConfigPath = Path.Combine(folder, "conf", "a.ini");
        formatter.BackupPath = Path.Combine(Path.GetDirectoryName(folder), "other", "b.bak");
        formatter.ImportPath = "  " + Path.Combine(folder, "in.txt") + " ";
        return formatter;
    }

    private static string Folder()
    {
        // The random folder keeps runs apart; the extra docs level gives BackupPath a parent to
        // climb to, and each test deletes that parent.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "docs");
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void SaveAsXmlWritesRelativePathsAndKeepsTheObjectsOwn()
    {
        string folder = Folder();
        CodeWriters.DocumentFormatter formatter = Formatter(folder);
        string file = Path.Combine(folder, "doc.xml");
        formatter.SaveToFile(file, false);

        XmlDocument document = new XmlDocument();
        document.Load(file);
        Assert.Equal(Path.Combine("conf", "a.ini"), document.SelectSingleNode("/DocumentFormatter/ConfigPath").InnerText);
        Assert.Equal(Path.Combine("..", "other", "b.bak"), document.SelectSingleNode("/DocumentFormatter/BackupPath").InnerText);
        Assert.Equal("in.txt", document.SelectSingleNode("/DocumentFormatter/ImportPath").InnerText);
        // CachePath2 is never set, and its empty value produces no element.
        Assert.Null(document.SelectSingleNode("/DocumentFormatter/CachePath2"));

        // Only the written copy is made relative; the properties keep absolute paths, and
        // ImportPath reads back without its padding.
        Assert.Equal(Path.Combine(folder, "conf", "a.ini"), formatter.ConfigPath);
        Assert.Equal(Path.Combine(Path.GetDirectoryName(folder), "other", "b.bak"), formatter.BackupPath);
        Assert.Equal(Path.Combine(folder, "in.txt"), formatter.ImportPath);
        Assert.Equal("", formatter.CachePath2);
        Directory.Delete(Path.GetDirectoryName(folder), true);
    }

    [Fact]
    public void SaveCompressedDecompressesToTheSameDocument()
    {
        string folder = Folder();
        CodeWriters.DocumentFormatter formatter = Formatter(folder);
        formatter.SaveToFile(Path.Combine(folder, "doc.xml"), false);
        // True selects the compressed output, read back through GZipStream and compared with the
        // plain file's XML.
        formatter.SaveToFile(Path.Combine(folder, "doc.bin"), true);

        XmlDocument plain = new XmlDocument();
        plain.Load(Path.Combine(folder, "doc.xml"));
        XmlDocument unpacked = new XmlDocument();
        using (GZipStream zip = new GZipStream(File.OpenRead(Path.Combine(folder, "doc.bin")), CompressionMode.Decompress))
        {
            unpacked.Load(zip);
        }
        Assert.Equal(plain.OuterXml, unpacked.OuterXml);
        Assert.Equal(Path.Combine(folder, "conf", "a.ini"), formatter.ConfigPath);
        Directory.Delete(Path.GetDirectoryName(folder), true);
    }
}
