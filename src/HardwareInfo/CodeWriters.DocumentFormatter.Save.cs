using System;
using System.IO;

namespace HardwareInfo
{
	internal sealed partial class CodeWriters
	{
		internal sealed partial class DocumentFormatter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void SaveToFile(string file_path, bool compressed)
			{
				string text = CachePath2;
				string text2 = ConfigPath;
				string text3 = BackupPath;
				string text4 = SecondaryPath;
				string text5 = FallbackPath;

				ImportPath = ImportPath.Trim();

				// The snapshot is taken after trimming, so the restore at the end leaves
				// ImportPath trimmed rather than as it was.
				string text6 = ImportPath;

				// Empty paths are left empty instead of being resolved against the target file.
				if (CachePath2.Length > 0)
				{
					CachePath2 = ResolveRelativePath(file_path, CachePath2);
				}

				if (ConfigPath.Length > 0)
				{
					ConfigPath = ResolveRelativePath(file_path, ConfigPath);
				}

				if (BackupPath.Length > 0)
				{
					BackupPath = ResolveRelativePath(file_path, BackupPath);
				}

				if (SecondaryPath.Length > 0)
				{
					SecondaryPath = ResolveRelativePath(file_path, SecondaryPath);
				}

				if (ImportPath.Length > 0)
				{
					ImportPath = ResolveRelativePath(file_path, ImportPath);
				}

				if (FallbackPath.Length > 0)
				{
					FallbackPath = ResolveRelativePath(file_path, FallbackPath);
				}

				try
				{
					if (compressed)
					{
						byte[] array = ExportCompressed();

						// FileMode.Create overwrites an existing file, so older longer content cannot
						// remain past the new bytes.
						FileStream fs = new FileStream(file_path, FileMode.Create, FileAccess.ReadWrite);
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
						CreateDocument(false, false).Save(file_path);
					}
				}
				finally
				{
					// Only the written file keeps the relative paths; the object gets its earlier
					// paths back, even when the write fails.
					CachePath2 = text;
					ConfigPath = text2;
					FallbackPath = text5;
					ImportPath = text6;
					BackupPath = text3;
					SecondaryPath = text4;
				}
			}
		}
	}
}
