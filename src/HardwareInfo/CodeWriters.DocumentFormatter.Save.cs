/*
 * Writes the formatter's state to a file, either as compressed bytes or as a document saved
 * directly to the path, with its stored paths temporarily rewritten through ResolveRelativePath
 * against the target file path. Six path properties are snapshotted first and restored in a
 * finally block, so the rewrite lasts only for the write.
 */
using System;
using System.IO;

namespace HardwareInfo
{
	internal sealed partial class CodeWriters
	{
		internal sealed partial class DocumentFormatter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void SaveToFile(string filePath, bool compressed)
			{
				string savedCachePath = CachePath2;
				string savedConfigPath = ConfigPath;
				string savedBackupPath = BackupPath;
				string savedSecondaryPath = SecondaryPath;
				string savedFallbackPath = FallbackPath;

				ImportPath = ImportPath.Trim();

				// The snapshot is taken after trimming, so the trimmed ImportPath is what the
				// object keeps after the save.
				string savedImportPath = ImportPath;

				// Empty paths are not passed to ResolveRelativePath and stay empty in the output.
				if (CachePath2.Length > 0)
				{
					CachePath2 = ResolveRelativePath(filePath, CachePath2);
				}

				if (ConfigPath.Length > 0)
				{
					ConfigPath = ResolveRelativePath(filePath, ConfigPath);
				}

				if (BackupPath.Length > 0)
				{
					BackupPath = ResolveRelativePath(filePath, BackupPath);
				}

				if (SecondaryPath.Length > 0)
				{
					SecondaryPath = ResolveRelativePath(filePath, SecondaryPath);
				}

				if (ImportPath.Length > 0)
				{
					ImportPath = ResolveRelativePath(filePath, ImportPath);
				}

				if (FallbackPath.Length > 0)
				{
					FallbackPath = ResolveRelativePath(filePath, FallbackPath);
				}

				try
				{
					if (compressed)
					{
						byte[] array = ExportCompressed();

						// FileMode.Create truncates an existing file, so stale bytes from a longer
						// earlier save cannot remain.
						FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
						try
						{
							fs.Write(array, 0, array.Length);
						}
						finally
						{
							fs.Dispose();
						}
					}
					else
					{
						CreateDocument(false, false).Save(filePath);
					}
				}
				finally
				{
					// Only the written file keeps the relative paths; the object gets its earlier
					// paths back, even when the write fails.
					CachePath2 = savedCachePath;
					ConfigPath = savedConfigPath;
					FallbackPath = savedFallbackPath;
					ImportPath = savedImportPath;
					BackupPath = savedBackupPath;
					SecondaryPath = savedSecondaryPath;
				}
			}
		}
	}
}
