/*
 * Parses an INI-style stream of sections, keys and comments into an in-memory collection and can
 * write it back out in the same order. The constructor runs Parse once over the given reader.
 * Comments read before the first section go to a file-level list, and later comments go to the
 * current section. WriteTo emits the file comments first, then each section with its items, and
 * Save wraps WriteTo around a file stream. IniParseException adds the reader's line and column to
 * its message when it holds a reader.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace HardwareInfo
{
	internal sealed partial class CodeWriters
	{
		internal sealed partial class CompressedStream
		{
			public CompressedStream(IniLineReader reader)
			{
				sections = new ConfigSection();
				fileComments = new ArrayList();

				Parse(reader);
			}

			public ConfigSection Sections
			{
				get { return sections; }
			}

			public void WriteTo(TextWriter writer)
			{
				var iniWriter = new IndentingWriter(writer);

				foreach (string comment in fileComments)
					iniWriter.WriteComment(comment);

				for (int i = 0; i < sections.Count; i++)
				{
					var section = sections.GetAt(i);

					iniWriter.WriteSection(section.Name, section.GetComment());

					for (int j = 0; j < section.GetItemCount(); j++)
					{
						var item = section.GetItem(j);

						// Only Key and Comment items are written, and an item of any other kind is
						// skipped.
						switch (item.GetKind())
						{
							case IniTokenKind.Key:
								iniWriter.WriteKey(item.Name, item.GetBody(), item.GetComment());
								break;

							case IniTokenKind.Comment:
								iniWriter.WriteComment(item.GetComment());
								break;
						}
					}
				}

				iniWriter.CloseWriter();
			}

			public void Save(string path)
			{
				var textWriter = new StreamWriter(path);

				// The finally block closes the file even when writing throws.
				try
				{
					WriteTo(textWriter);
				}
				finally
				{
					textWriter.Close();
				}
			}

			void Parse(IniLineReader reader)
			{
				// The end flag is cleared first, so the read loop starts fresh on the reader.
				reader.SetAtEnd(false);

				bool inSection = false;
				ReportSection section = null;

				while (reader.ReadEntry())
				{
					switch (reader.GetKind())
					{
						case IniTokenKind.Section:
							inSection = true;

							// A repeated section name removes the earlier section with all its
							// keys and comments before the new one is added, so the two are never
							// merged.
							if (sections.Find(reader.Name) != null)
								sections.Remove(reader.Name);

							section = new ReportSection(reader.Name, reader.GetCommentText());
							sections.Add(section);
							break;

						case IniTokenKind.Key:
							// The format keeps no keys outside a section, as the writer also shows.
							if (section == null)
								throw new IniParseException("Key before any section", reader);

							section.Set(reader.Name, reader.GetValueText(), reader.GetCommentText());
							break;

						case IniTokenKind.Comment:
							// inSection never returns to false, so once it is set, section holds
							// the latest section.
							if (inSection)
								section.AddComment(reader.GetCommentText());
							else
								fileComments.Add(reader.GetCommentText());
							break;
					}
				}

				reader.CloseReader();
			}

			IniLineReader CreateLineReader(TextReader reader, ReadMode mode)
			{
				var result = new IniLineReader(reader);

				// Both listed modes turn trimming off, and any other mode keeps the reader's
				// default settings.
				switch (mode)
				{
					case ReadMode.QuotedValues:
						result.SetTrimming(false);
						result.SetQuoted(true);
						break;

					case ReadMode.ColonPairs:
						result.SetTrimming(false);
						result.SetPairSeparators(new[] { ':' });
						break;
				}

				return result;
			}
		}

		/// <summary>
		///   The <see cref="IniParseException" /> class represents errors that
		///   occur while parsing name/value pair collections.
		/// </summary>
		[Serializable]
		internal sealed partial class IniParseException : SystemException
		{
			IniLineReader lineReader;
			string errorText = "";

			public int LineNumber
			{
				// Without a reader, line and column both read 0, and Message returns the base
				// text.
				get { return lineReader != null ? lineReader.GetLineNumber() : 0; }
			}

			public int ColumnNumber
			{
				get { return lineReader != null ? GetReaderColumn(lineReader) : 0; }
			}

			public override string Message
			{
				get
				{
					if (lineReader == null)
						return base.Message;

					return string.Format(
						CultureInfo.InvariantCulture,
						"{0} (line {1}, column {2})",
						base.Message, LineNumber, ColumnNumber);
				}
			}

			public IniParseException()
			{
				errorText = "";
			}

			public IniParseException(string message, Exception inner)
				: base(message, inner)
			{
			}

			public IniParseException(string message)
				: base(message)
			{
				errorText = message;
			}
		}
	}
}
