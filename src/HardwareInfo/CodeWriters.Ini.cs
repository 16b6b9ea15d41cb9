/*
 * Parses and holds INI-style text. IniLineReader.ReadNext turns each non-blank line into a
 * comment, section or key entry with an optional trailing comment, and records line and column for
 * IniParseException. CompressedStream builds such a reader for a ReadMode and parses it during
 * construction. Sections live in a ConfigSection and their keys and comment lines in
 * ReportSection, both backed by OrderedDictionary, which pairs a Hashtable for lookup with an
 * ArrayList for insertion order and must keep the two in step. WriterState and IndentingWriter's
 * fields govern writing such text back out.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        /// <summary>
        /// ReadNext sets Comment, Section or Key for each entry it returns.
        /// </summary>
        internal enum IniTokenKind
        {
            Empty,
            Section,
            Key,
            Comment
        }

        internal enum IniParseState
        {
            Initial,
            Interactive,
            EndOfFile,
            Closed
        }

        internal enum ReadMode
        {
            Default,
            QuotedValues,
            ColonPairs
        }

        /// <summary>
        /// IndentingWriter moves from Start to BeforeFirstSection on a blank or comment line, to
        /// Section on a header, and to Closed on CloseWriter. Key lines are refused in every state
        /// but Section.
        /// </summary>
        internal enum WriterState
        {
            Start,
            BeforeFirstSection,
            Section,
            Closed
        }

        /// <summary>
        /// The sections of a document by name, in the order they were added.
        /// </summary>
        internal sealed class ConfigSection
        {
            /// <summary>
            /// Keyed by section name, so a second section with the same name cannot be added: Add
            /// throws ArgumentException from the Hashtable.
            /// </summary>
            private OrderedDictionary sections = new OrderedDictionary();

            public int Count
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return sections.Count; }
            }

            /// <summary>
            /// The index follows insertion order, from 0 to Count - 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ReportSection GetAt(int index) { return (ReportSection)sections.ValueAt(index); }

            /// <summary>
            /// Returns null when no section has the name.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ReportSection Find(string name) { return (ReportSection)sections[name]; }

            /// <summary>
            /// For a name that is not present, IndexOfKey gives -1, and removing at -1 throws
            /// ArgumentOutOfRangeException from the list.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Remove(string name) { sections.Remove(name); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(ReportSection section) { sections.Add(section.Name, section); }
        }

        /// <summary>
        /// One section: its keys and comment lines as IniItems, in the order they were read.
        /// </summary>
        internal sealed class ReportSection
        {
            private string name;
            private string comment;
            /// <summary>
            /// Keys map to key items, while comment lines sit under their own object keys, so the
            /// item count and positions include comments.
            /// </summary>
            private OrderedDictionary items = new OrderedDictionary();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ReportSection(string name, string comment)
            {
                this.name = name;
                this.comment = comment;
            }

            public string Name
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return name; }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetComment() { return comment; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetItemCount() { return items.Count; }

            /// <summary>
            /// Returns key and comment items alike, in read order; each item's IniTokenKind tells
            /// them apart.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public IniItem GetItem(int index) { return (IniItem)items.ValueAt(index); }

            /// <summary>
            /// A key already in the section keeps its place and takes the new value and comment.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Set(string key, string value, string comment) { items[key] = new IniItem(key, value, IniTokenKind.Key, comment); }

            /// <summary>
            /// Each comment line gets a key of its own, so it can never replace a key or another
            /// comment.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddComment(string comment) { items.Add(new object(), new IniItem("", "", IniTokenKind.Comment, comment)); }
        }

        internal sealed partial class CompressedStream
        {
            private ConfigSection sections;
            private ArrayList fileComments;

            public CompressedStream(TextReader reader, ReadMode mode)
            {
                sections = new ConfigSection();
                fileComments = new ArrayList();

                // Parsing runs inside the constructor, so any exception from Parse leaves the
                // constructor and no object is returned.
                Parse(CreateLineReader(reader, mode));
            }
        }

        internal sealed partial class IniParseException
        {
            /// <summary>
            /// Keeps the reader, so the line and column it set just before the throw can show where
            /// the input went wrong.
            /// </summary>
            public IniParseException(string message, IniLineReader reader)
                : base(message)
            {
                errorText = message;
                lineReader = reader;
            }
        }

        internal partial class IniLineReader
        {
            private int linesRead;

            /// <summary>
            /// Reads the next entry, passing over blank lines; false at the end of the text. A line
            /// is a comment when it starts with a comment separator, a section when it starts with
            /// '[', and otherwise a key up to the first pair separator.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool ReadNext()
            {
                this.ClearBuilders();
                string line;
                // Blank and whitespace-only lines are skipped, but each still advances the count:
                // two blank lines before [a] give it line number 3.
                do
                {
                    line = this.reader.ReadLine();
                    // ReadLine gives null at the end of the text, and these flags record that end
                    // instead of an entry.
                    if (line == null)
                    {
                        this.atEnd = true;
                        this.state = CodeWriters.IniParseState.EndOfFile;
                        return false;
                    }
                    this.lineNumber = ++this.linesRead;
                }
                while (line.Trim().Length == 0);

                string text = line.TrimStart();
                // The column is 1-based and points at the first non-space character: for two
                // spaces then k=v, 7 minus 5 plus 1 gives 3.
                this.columnNumber = line.Length - text.Length + 1;
                // text[0] exists because the loop only lets through lines with a non-space
                // character. The comment character itself is dropped by Substring(1).
                if (Array.IndexOf(this.commentSeparators, text[0]) >= 0)
                {
                    this.kind = CodeWriters.IniTokenKind.Comment;
                    this.SetComment(text.Substring(1));
                    return true;
                }
                if (text[0] == '[')
                {
                    // The first ']' closes the name, so [a]b] gives the name a. The text after it
                    // is searched only for a comment.
                    int close = text.IndexOf(']');
                    if (close < 0)
                    {
                        // With no ']', the error column is one past the end of the line, where the
                        // bracket was expected.
                        this.columnNumber = line.Length + 1;
                        throw new IniParseException("Section header without ']'", this);
                    }
                    this.kind = CodeWriters.IniTokenKind.Section;
                    this.AppendText(this.nameBuilder, text.Substring(1, close - 1));
                    this.ReadTrailingComment(text.Substring(close + 1));
                    return true;
                }
                // The key ends at the first of any pair separator. If both '=' and ':' are
                // separators, a:b=c gives key a and value b=c.
                int separator = text.IndexOfAny(this.pairSeparators);
                if (separator < 0)
                {
                    this.columnNumber = line.Length + 1;
                    throw new IniParseException("Key without a separator", this);
                }
                this.kind = CodeWriters.IniTokenKind.Key;
                this.AppendText(this.nameBuilder, text.Substring(0, separator));
                string rest = text.Substring(separator + 1);
                // A quoted value is taken as written between the quotes, separators included.
                string unquoted = rest.TrimStart();
                // The closing quote is searched from index 1. quote stays -1 when the value is
                // empty, does not open with a quote, or has no closing quote.
                int quote = unquoted.Length > 0 && unquoted[0] == '"' ? unquoted.IndexOf('"', 1) : -1;
                // Outside quoted mode, or with an unclosed quote, the value takes the plain path
                // with its quote marks kept.
                if (this.quoted && quote > 0)
                {
                    // Appended without AppendText, so trimming never touches the text between the
                    // quotes. A quoted value holding space, a;b, space keeps both spaces and the
                    // ';'.
                    this.valueBuilder.Append(unquoted, 1, quote - 1);
                    this.ReadTrailingComment(unquoted.Substring(quote + 1));
                    return true;
                }
                // An unquoted value stops at the first comment separator: v ; note gives value "v
                // " (v when trimming) and comment " note" (note when trimming).
                int comment = rest.IndexOfAny(this.commentSeparators);
                this.AppendText(this.valueBuilder, comment < 0 ? rest : rest.Substring(0, comment));
                // Passing the text from the separator onward lets ReadTrailingComment find it at
                // index 0 and take everything after it.
                this.ReadTrailingComment(comment < 0 ? "" : rest.Substring(comment));
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ReadTrailingComment(string rest)
            {
                // Text before the comment separator is discarded: after [a], a rest of x ; y keeps
                // only y as the comment, and x is lost.
                int comment = rest.IndexOfAny(this.commentSeparators);
                if (comment >= 0)
                {
                    this.SetComment(rest.Substring(comment + 1));
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SetComment(string text)
            {
                // Set even when the comment text is empty, so a bare ';' still counts as having a
                // comment.
                this.hasComment = true;
                this.AppendText(this.commentBuilder, text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AppendText(StringBuilder builder, string text)
            {
                // The trimming flag applies to names, plain values and comments; quoted values
                // bypass this method.
                builder.Append(this.trimming ? text.Trim() : text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void CloseTextReader(object reader) { ((TextReader)reader).Close(); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InvokeDispose(object reader, bool disposing) { ((IniLineReader)reader).Dispose(disposing); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void CopyChars(char[] source, int sourceIndex, char[] target, int targetIndex, int length) { Array.Copy(source, sourceIndex, target, targetIndex, length); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SuppressFinalization(object target) { IndentingWriter.SuppressFinalizer(target); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetBuilderLength(object builder) { return IndentingWriter.GetBuilderLength(builder); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object RemoveFromBuilder(object builder, int startIndex, int length) { return IndentingWriter.RemoveFromBuilder(builder, startIndex, length); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int id) { return IniParseException.GetResourceString(id); }
        }

        internal partial class IndentingWriter
        {
            private TextWriter innerWriter;
            private Stream baseStream;
            /// <summary>
            /// Starts in Start, so a key written before any section header throws from EnsureOpen.
            /// </summary>
            private WriterState state = WriterState.Start;
            private char separatorChar = '=';
            private char commentChar = ';';
            /// <summary>
            /// False by default, so QuoteIfNeeded only strips the marker text and adds no quotes.
            /// </summary>
            private bool quoteValues;
            /// <summary>
            /// Copied once from the writer's NewLine, so a later change to the writer's NewLine
            /// does not reach lines written here.
            /// </summary>
            private string lineSuffix;
            /// <summary>
            /// WritePending puts its contents before every write. It starts empty, so output has no
            /// prefix unless something appends to it.
            /// </summary>
            private StringBuilder pendingLine = new StringBuilder();
            /// <summary>
            /// Lets Dispose run its closing steps only once.
            /// </summary>
            private bool isDisposed;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public IndentingWriter(TextWriter writer)
            {
                innerWriter = writer;
                // A writer without a stream of its own has nothing more to close.
                baseStream = writer is StreamWriter ? ((StreamWriter)writer).BaseStream : Stream.Null;
                lineSuffix = writer.NewLine;
            }
        }

        internal sealed partial class OrderedDictionary
        {
            /// <summary>
            /// Both stores start empty. Every change must reach both, so that a key's hash value
            /// and its list entry agree.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public OrderedDictionary() { hashStore = new Hashtable(); listStore = new ArrayList(); }

            /// <summary>
            /// Enumerates the entries in insertion order, from the list store.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public IDictionaryEnumerator GetEnumerator() { return new EntryEnumerator(listStore.GetEnumerator()); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

            /// <summary>
            /// Searches the list store alone, so it also works once the hash entry is gone.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int IndexOfKey(object key) { for (int i = 0; i < GetListCount(listStore); i++) { if (Equals(((DictionaryEntry)GetListItem(listStore, i)).Key, key)) return i; } return -1; }

            /// <summary>
            /// These helpers cast and forward; passing anything but an ArrayList or Hashtable
            /// throws InvalidCastException at the cast.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetListItem(object list, int index) { return ((ArrayList)list)[index]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetListCount(object list) { return ((ArrayList)list).Count; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void RemoveFromList(object list, int index) { ((ArrayList)list).RemoveAt(index); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ClearList(object list) { ((ArrayList)list).Clear(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool HashContainsKey(object hash, object key) { return ((Hashtable)hash).ContainsKey(key); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetHashValue(object hash, object key, object value) { ((Hashtable)hash)[key] = value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void AddToHash(object hash, object key, object value) { ((Hashtable)hash).Add(key, value); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ClearHash(object hash) { ((Hashtable)hash).Clear(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void CopyHashTo(object hash, Array array, int index) { ((Hashtable)hash).CopyTo(array, index); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetLocalizedText(int id) { return StringTable.Literals.GetString(id); }

            /// <summary>
            /// Wraps the list store's enumerator. Every list element is a DictionaryEntry, so the
            /// cast in Entry holds.
            /// </summary>
            private sealed class EntryEnumerator : IDictionaryEnumerator
            {
                private IEnumerator entries;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public EntryEnumerator(IEnumerator entries) { this.entries = entries; }

                public DictionaryEntry Entry
                {
                    // Before the first MoveNext or after the last, the list enumerator's Current
                    // throws InvalidOperationException, and so does this.
                    [MethodImpl(MethodImplOptions.NoInlining)]
                    get { return (DictionaryEntry)entries.Current; }
                }

                public object Key
                {
                    [MethodImpl(MethodImplOptions.NoInlining)]
                    get { return Entry.Key; }
                }

                public object Value
                {
                    [MethodImpl(MethodImplOptions.NoInlining)]
                    get { return Entry.Value; }
                }

                public object Current
                {
                    [MethodImpl(MethodImplOptions.NoInlining)]
                    get { return entries.Current; }
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public bool MoveNext() { return entries.MoveNext(); }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void Reset() { entries.Reset(); }
            }
        }
    }
}
