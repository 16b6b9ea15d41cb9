/*
 * Reads INI-style text one entry at a time through IniLineReader, which keeps the current entry's
 * name, value and comment in reusable StringBuilders along with a parse state and a line/column
 * position. ReadEntry is the single read step, and ReadSection and ReadKeyValue loop over it to
 * move ahead to the next section header or the next key. IniItem is a plain holder for one entry's
 * name, body, kind and comment. IniParseException writes the attached reader's position into its
 * serialization data. After CloseReader the state is Closed, so every later ReadEntry returns
 * false without touching the underlying TextReader.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        internal sealed partial class IniParseException : SystemException
        {
            /// <summary>
            /// Serialization constructor: the base restores its own state from info, and errorText
            /// is set to an empty string rather than read back from the stream.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            protected IniParseException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
                this.errorText = "";
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public override void GetObjectData(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
                // The position is written only when a reader is attached; without one the
                // serialized data holds just the base exception's fields.
                if (lineReader != null)
                {
                    // Line and column are read from the reader when serialization happens, so they
                    // show where the reader is at that moment.
                    AddIntValue(info, GetResourceString(2848), lineReader.GetLineNumber());
                    AddIntValue(info, GetResourceString(2872), GetReaderColumn(lineReader));
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetReaderColumn(object reader)
            {
                // The cast throws InvalidCastException if the argument is anything other than an
                // IniLineReader.
                return ((IniLineReader)reader).GetColumnNumber();
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetExceptionMessage(object exception)
            {
                return ((Exception)exception).Message;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetResourceString(
                int id)
            {
                // Looks up a string by its numeric id in StringTable.Literals.
                return StringTable.Literals.GetString(id);
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            internal static object FormatMessage(object provider, object format, object args)
            {
                // Formats with the given provider; string.Format throws FormatException if a
                // placeholder index is beyond the argument array.
                return string.Format(
                    (IFormatProvider)provider,
                    (string)format,
                    (object[])args);
            }
            /// <summary>
            /// SerializationInfo.AddValue throws SerializationException if the same name is added
            /// twice, so each name must be unique per call of GetObjectData.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            internal static void AddIntValue(object info, object name, int value)
            {
                ((System.Runtime.Serialization.SerializationInfo)info).AddValue((string)name, value);
            }
        }
        /// <summary>
        /// The constructor discards its argument, so the attribute only records the value in
        /// metadata and exposes nothing at run time.
        /// </summary>
        internal class SchemaVersionAttribute : Attribute
        {
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public SchemaVersionAttribute(
                ulong value)
            {
            }
        }
        [SchemaVersion(9223372036854775908UL)]
        internal class IniItem
        {
            /// <summary>
            /// Before construction overwrites them, kind starts as Empty and name and body as empty
            /// strings; comment has no initializer.
            /// </summary>
            private CodeWriters.IniTokenKind kind = CodeWriters.IniTokenKind.Empty;
            private string name = "";
            private string body = "";
            private string comment;
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public CodeWriters.IniTokenKind GetKind()
            {
                return this.kind;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetKind(CodeWriters.IniTokenKind value)
            {
                this.kind = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public string GetBody()
            {
                return this.body;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetBody(
                string value)
            {
                this.body = value;
            }
            /// <summary>
            /// Name has no setter, so it can only be set through the constructor.
            /// </summary>
            public string Name
            {
                [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.name; }
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public string GetComment()
            {
                return this.comment;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetComment(
                string value)
            {
                this.comment = value;
            }
            /// <summary>
            /// All four arguments are stored as given with no null checks, so a null name, value or
            /// comment is kept as null.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            protected internal IniItem(
                string name,
                string value,
                CodeWriters.IniTokenKind kind,
                string comment)
            {
                this.name = name;
                this.body = value;
                this.kind = kind;
                this.comment = comment;
            }
        }
        internal partial class IniLineReader : IDisposable
        {
            private int lineNumber = 1;
            private int columnNumber = 1;
            private CodeWriters.IniTokenKind kind = CodeWriters.IniTokenKind.Empty;
            private TextReader reader;
            private bool atEnd;
            /// <summary>
            /// These three builders are reused for every entry, and ClearBuilders empties them in
            /// place instead of allocating new ones.
            /// </summary>
            private StringBuilder nameBuilder = new StringBuilder();
            private StringBuilder valueBuilder = new StringBuilder();
            private StringBuilder commentBuilder = new StringBuilder();
            private CodeWriters.IniParseState state = CodeWriters.IniParseState.Initial;
            /// <summary>
            /// Lets GetCommentText tell "no comment" (null) apart from an empty comment ("").
            /// </summary>
            private bool hasComment;
            private bool disposed;
            private bool quoted;
            private bool trimming = true;
            /// <summary>
            /// These separators are held but never consulted by the accessors: GetCommentSeparators
            /// always returns an empty array and SetCommentSeparators ignores its argument.
            /// </summary>
            private char[] commentSeparators = new char[1] { ';' };
            /// <summary>
            /// By default an equals sign splits a name from its value.
            /// </summary>
            private char[] pairSeparators = new char[1] { '=' };
            /// <summary>
            /// Each access builds a new string from the builder, so a caller holding the result is
            /// not affected by later reads.
            /// </summary>
            public string Name
            {
                [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.nameBuilder.ToString(); }
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public string GetValueText()
            {
                return this.valueBuilder.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public CodeWriters.IniTokenKind GetKind()
            {
                return this.kind;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public string GetCommentText()
            {
                // Example: if the builder holds "x" but hasComment is false, the method returns
                // null and not "x".
                if (!this.hasComment)
                {
                    return null;
                }

                return this.commentBuilder.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public int GetLineNumber()
            {
                return this.lineNumber;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public int GetColumnNumber()
            {
                return this.columnNumber;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetAtEnd()
            {
                return this.atEnd;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetAtEnd(
                bool value)
            {
                this.atEnd = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public CodeWriters.IniParseState GetState()
            {
                return this.state;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetQuoted()
            {
                return this.quoted;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetQuoted(
                bool value)
            {
                this.quoted = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetTrimming()
            {
                return this.trimming;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetTrimming(
                bool value)
            {
                this.trimming = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public IniLineReader(
                TextReader reader)
            {
                // The reader is stored without a null check; CloseReader skips a null reader, but
                // Dispose passes it on as is.
                this.reader = reader;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public bool ReadEntry()
            {
                bool result = false;
                // Once the state is EndOfFile or Closed, the method returns false without reading;
                // otherwise it sets the state to Interactive and hands the work to ReadNext.
                if (this.state != CodeWriters.IniParseState.EndOfFile && this.state != CodeWriters.IniParseState.Closed)
                {
                    this.state = CodeWriters.IniParseState.Interactive;
                    result = this.ReadNext();
                }

                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public bool ReadSection()
            {
                bool result = false;
                // Stops at the first Section entry or at the first false result. Example: for a
                // key, then a comment, then "[s]", it makes three calls and returns true with kind
                // Section.
                while (true)
                {
                    result = this.ReadEntry();
                    if (this.kind == CodeWriters.IniTokenKind.Section || !result)
                    {
                        break;
                    }
                }

                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public bool ReadKeyValue()
            {
                bool result = false;
                while (true)
                {
                    result = this.ReadEntry();
                    // Reaching a section header ends the search with false, so the caller does not
                    // run on into the next section; the header has already been consumed and kind
                    // stays Section.
                    if (this.kind == CodeWriters.IniTokenKind.Section)
                    {
                        result = false;
                        break;
                    }

                    // Any other kind of entry, such as a comment, is skipped and the loop reads
                    // on.
                    if (this.kind == CodeWriters.IniTokenKind.Key || !result)
                    {
                        break;
                    }
                }

                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void CloseReader()
            {
                // Clearing comes first, so after closing, Name and GetValueText return "", GetKind
                // returns Empty and GetCommentText returns null.
                this.ClearBuilders();
                this.state = CodeWriters.IniParseState.Closed;
                if (this.reader != null)
                {
                    CloseTextReader(this.reader);
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                // Passes true, so Dispose(bool) also takes its disposing branch.
                InvokeDispose(this, true);
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public char[] GetCommentSeparators()
            {
                // Always returns a new empty array, whatever commentSeparators holds.
                return new char[0];
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetCommentSeparators(
                char[] value)
            {
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public char[] GetPairSeparators()
            {
                // Returns a copy, so a caller that changes the returned array does not change the
                // separators the reader holds.
                char[] result = new char[this.pairSeparators.Length];
                CopyChars(this.pairSeparators, 0, result, 0, this.pairSeparators.Length);
                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            public void SetPairSeparators(
                char[] value)
            {
                // A null array throws NullReferenceException here and an empty one throws
                // ArgumentException, so at least one separator is always kept.
                if (value.Length < 1)
                {
                    throw new ArgumentException((string)GetResourceString(2900));
                }

                // The array is stored by reference, so later changes the caller makes to it reach
                // this reader.
                this.pairSeparators = value;
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual void Dispose(
                bool disposing)
            {
                // The disposed flag makes every call after the first do nothing, so the reader is
                // handed to CloseTextReader only once through this path.
                if (!this.disposed)
                {
                    CloseTextReader(this.reader);
                    this.disposed = true;
                    // SuppressFinalization is called only on the path that comes through the
                    // public Dispose.
                    if (disposing)
                    {
                        SuppressFinalization(this);
                    }
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
            private void ClearBuilders()
            {
                // Each builder is emptied by removing from index 0 for its full current length; an
                // empty builder gets a zero-length removal.
                this.nameBuilder.Remove(0, GetBuilderLength(this.nameBuilder));
                RemoveFromBuilder(this.valueBuilder, 0, GetBuilderLength(this.valueBuilder));
                this.commentBuilder.Remove(0, GetBuilderLength(this.commentBuilder));
                // Kind and hasComment go back to their starting values, so no trace of the
                // previous entry is left.
                this.kind = CodeWriters.IniTokenKind.Empty;
                this.hasComment = false;
            }
        }
    }
}
