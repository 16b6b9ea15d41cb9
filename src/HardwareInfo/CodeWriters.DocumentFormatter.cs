/*
 * Holds six path settings and turns them into XML. CreateDocument writes one child element per
 * path under a single root, and ExportCompressed saves that document through GZip into a byte
 * array. ResolveRelativePath rewrites a path relative to the folder of a target file. SaveToFile
 * applies it to each non-empty path before writing and restores the earlier values afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Xml;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        internal sealed partial class DocumentFormatter
        {
            /// <summary>
            /// Each path starts as empty rather than null, so the Length checks in SaveToFile and
            /// CreateDocument work before any value is set.
            /// </summary>
            public string CachePath2 { get; set; } = "";

            public string ConfigPath { get; set; } = "";

            public string BackupPath { get; set; } = "";

            public string SecondaryPath { get; set; } = "";

            public string ImportPath { get; set; } = "";

            public string FallbackPath { get; set; } = "";

            /// <summary>
            /// The path relative to the folder of filePath; a path on another root is returned as
            /// it is.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string ResolveRelativePath(string filePath, string path)
            {
                char separator = Path.DirectorySeparatorChar;
                // The folder comes from the full path of filePath, so a relative filePath counts
                // from the current directory.
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                string[] from = folder.TrimEnd(separator).Split(separator);
                // path is combined with that folder, so a relative path is read against the
                // target's folder, while an absolute path replaces the folder entirely.
                string[] to = Path.GetFullPath(Path.Combine(folder, path)).Split(separator);
                int common = 0;
                // Segments are matched case-insensitively, and common counts the leading folders
                // the two paths share.
                while (common < from.Length && common < to.Length && string.Equals(from[common], to[common], StringComparison.OrdinalIgnoreCase))
                {
                    common++;
                }
                if (common == 0)
                {
                    // With no shared segment, as on another drive, the path comes back exactly as
                    // given, not normalised.
                    return path;
                }
                List<string> parts = new List<string>();
                // Example on Windows: filePath C:\a\b\f.xml and path C:\a\c\d.txt give from {C:,
                // a, b} and to {C:, a, c, d.txt}, with common 2. That adds one .. followed by c
                // and d.txt, giving ..\c\d.txt.
                for (int i = common; i < from.Length; i++)
                {
                    parts.Add("..");
                }
                for (int i = common; i < to.Length; i++)
                {
                    parts.Add(to[i]);
                }
                return string.Join(separator.ToString(), parts.ToArray());
            }

            /// <summary>
            /// One element per path under a DocumentFormatter root; empty paths only when
            /// includeEmpty is set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public XmlDocument CreateDocument(bool includeEmpty, bool includeDeclaration)
            {
                XmlDocument document = new XmlDocument();
                if (includeDeclaration)
                {
                    document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
                }
                XmlElement root = document.CreateElement("DocumentFormatter");
                document.AppendChild(root);
                string[] names = { "CachePath2", "ConfigPath", "BackupPath", "SecondaryPath", "ImportPath", "FallbackPath" };
                string[] values = { CachePath2, ConfigPath, BackupPath, SecondaryPath, ImportPath, FallbackPath };
                for (int i = 0; i < names.Length; i++)
                {
                    // Empty paths are left out unless includeEmpty is set, so a missing element
                    // stands for an empty path.
                    if (includeEmpty || values[i].Length > 0)
                    {
                        root.AppendChild(document.CreateElement(names[i])).InnerText = values[i];
                    }
                }
                return document;
            }

            /// <summary>
            /// The document of CreateDocument(false, false), compressed with GZip.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] ExportCompressed()
            {
                MemoryStream memory = new MemoryStream();
                using (GZipStream zip = new GZipStream(memory, CompressionMode.Compress))
                {
                    // The GZipStream is disposed before ToArray so that its final compressed data
                    // reaches memory. ToArray still works after the disposal also closes the
                    // MemoryStream.
                    CreateDocument(false, false).Save(zip);
                }
                return memory.ToArray();
            }
        }
    }
}
