/*
 * Writes a line-based text format of section headers, key-value lines and comment lines through an
 * inner text writer, and pairs it with a dictionary that remembers entry order. The writer keeps a
 * state field. WriteEmptyLine and WriteComment move it from Start to BeforeFirstSection,
 * WriteSection moves it to Section, and CloseWriter sets Closed. WriteKey works only after a
 * WriteSection call, and the four write methods throw once the writer is Closed. Every line passes
 * through WriteLine, which appends lineSuffix, and then WritePending, which prefixes pendingLine's
 * text. The dictionary keeps a Hashtable for lookup by key and an ArrayList of DictionaryEntry for
 * position, and each method that changes it updates both.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Security;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        internal partial class IndentingWriter : IDisposable
        {
            /// <summary>
            /// Closes the inner writer and marks the state Closed so later writes throw. It leaves
            /// baseStream and isDisposed alone, so Dispose still runs its own close steps.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CloseWriter() { CloseTextWriter(innerWriter); this.state = WriterState.Closed; }
            /// <summary>
            /// Does no state check, so it can run before any section or after the writer is closed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FlushOutput() { innerWriter.Flush(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString() { return innerWriter.ToString(); }
            /// <summary>
            /// The header is the name placed between two table strings. State becomes Section even
            /// when it already is Section, which is what lets WriteKey proceed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteSection(string name) { ThrowIfClosed(); this.state = WriterState.Section; WriteLine(LookupString(3292) + name + LookupString(3298)); }
            /// <summary>
            /// The same as the one-argument overload, plus a trailing comment from FormatComment. A
            /// null comment adds nothing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteSection(string name, string comment) { ThrowIfClosed(); this.state = WriterState.Section; WriteLine(string.Concat(LookupString(3292), name, LookupString(3298), FormatComment(comment))); }
            /// <summary>
            /// The line is the key, table string 320, the separator character, string 320 again,
            /// then the value passed through QuoteIfNeeded. EnsureOpen throws unless a section has
            /// been written.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteKey(string key, string value) { EnsureOpen(); WriteLine(string.Concat(key, LookupString(320), this.separatorChar, LookupString(320), QuoteIfNeeded(value))); }
            /// <summary>
            /// Builds the same line as the two-argument overload, reading the table directly, and
            /// adds the comment suffix.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteKey(string key, string value, string comment) { EnsureOpen(); WriteLine(string.Concat(key, StringTable.Literals.GetString(320), this.separatorChar, StringTable.Literals.GetString(320), QuoteIfNeeded(value), FormatComment(comment))); }
            /// <summary>
            /// Only Start is advanced. A Section state is kept, and a blank line before the first
            /// section still does not unlock WriteKey.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteEmptyLine() { ThrowIfClosed(); if (this.state == WriterState.Start) this.state = WriterState.BeforeFirstSection; WriteLine(""); }
            /// <summary>
            /// A null text writes an empty line with no comment character.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteComment(string text) { ThrowIfClosed(); if (this.state == WriterState.Start) this.state = WriterState.BeforeFirstSection; if (text != null) WriteLine(string.Concat(this.commentChar, LookupString(320), text)); else WriteLine(""); }
            /// <summary>
            /// Passes true so the finalizer is suppressed after cleanup.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose() { this.Dispose(true); }
            /// <summary>
            /// The isDisposed flag turns repeat calls into no-ops. The inner writer is closed
            /// before the base stream.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual void Dispose(bool disposing) { if (this.isDisposed) return; innerWriter.Close(); baseStream.Close(); this.isDisposed = true; if (disposing) SuppressFinalizer(this); }
            /// <summary>
            /// With quoteValues set, abc becomes "abc". In both branches, every occurrence of the
            /// marker string is then removed from the result.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private string QuoteIfNeeded(string value) { string result; if (this.quoteValues) result = RemoveMarker(string.Concat('"', value, '"')); else result = RemoveMarker(value); return result; }
            /// <summary>
            /// Only the Section state passes. Start and BeforeFirstSection throw with table message
            /// 3304, and Closed is already rejected by ThrowIfClosed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void EnsureOpen() { ThrowIfClosed(); switch (this.state) { case WriterState.Start: case WriterState.BeforeFirstSection: throw new InvalidOperationException((string)LookupString(3304)); case WriterState.Closed: throw new InvalidOperationException((string)LookupString(3366)); } }
            /// <summary>
            /// Used by the methods that are legal before the first section, where only the Closed
            /// state is an error.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ThrowIfClosed() { if (this.state == WriterState.Closed) throw new InvalidOperationException((string)LookupString(3366)); }
            /// <summary>
            /// Returns "" for null so callers can append the result without checking. Otherwise it
            /// builds string 320, the comment character, string 320 and the comment text.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private string FormatComment(string comment) { if (comment == null) return ""; object[] parts = new object[4]; parts[0] = StringTable.Literals.GetString(320); parts[1] = this.commentChar; parts[2] = StringTable.Literals.GetString(320); parts[3] = comment; return (string)ConcatArray(parts); }
            /// <summary>
            /// pendingLine is read but not cleared here, so its text prefixes every line until
            /// something else changes it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void WritePending(string text) { innerWriter.Write(pendingLine.ToString() + text); }
            /// <summary>
            /// The line ending comes from the lineSuffix field, not from the inner writer's own
            /// newline handling.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void WriteLine(string text) { WritePending(text + this.lineSuffix); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private string RemoveMarker(string text) { return text.Replace(StringTable.Literals.GetString(3410), ""); }
            /// <summary>
            /// Returns object, so callers cast the result or pass it to string.Concat.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object LookupString(int id) { return StringTable.Literals.GetString(id); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetBuilderLength(object builder) { return ((StringBuilder)builder).Length; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object RemoveFromBuilder(object builder, int startIndex, int length) { return ((StringBuilder)builder).Remove(startIndex, length); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object AppendToBuilder(object builder, char value) { return ((StringBuilder)builder).Append(value); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void CloseTextWriter(object writer) { ((TextWriter)writer).Close(); }
            /// <summary>
            /// Each argument is cast to string, so a non-string argument throws
            /// InvalidCastException. ConcatThree instead takes plain objects and lets string.Concat
            /// convert them.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatFour(object first, object second, object third, object fourth) { return string.Concat((string)first, (string)second, (string)third, (string)fourth); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatArray(object values) { return string.Concat((object[])values); }
            /// <summary>
            /// Gives static code access to the protected Dispose(bool). Passing false leaves the
            /// finalizer registered.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void DisposeWriter(object writer, bool disposing) { ((IndentingWriter)writer).Dispose(disposing); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SuppressFinalizer(object target) { GC.SuppressFinalize(target); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatThree(object first, object second, object third) { return string.Concat(first, second, third); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatTwo(object first, object second) { return string.Concat((string)first, (string)second); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ReplaceText(object text, object oldValue, object newValue) { return ((string)text).Replace((string)oldValue, (string)newValue); }
        }
        internal sealed partial class OrderedDictionary : IDictionary, ICollection, IEnumerable
        {
            /// <summary>
            /// Maps each key to its value for lookup. It must hold exactly the keys found in
            /// listStore.
            /// </summary>
            private Hashtable hashStore;
            /// <summary>
            /// DictionaryEntry items in insertion or InsertAt order. Count, ValueAt and SetEntryAt
            /// all use positions in this list.
            /// </summary>
            private ArrayList listStore;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public object ValueAt(int index) { return ((DictionaryEntry)GetListItem(listStore, index)).Value; }
            /// <summary>
            /// The key at the position is kept and only its value changes, in both stores. With 3
            /// entries, indexes 0 to 2 are valid and index 3 throws.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetEntryAt(int index, object value) { if (index < 0) throw new ArgumentOutOfRangeException(StringTable.Literals.GetString(3416)); if (index >= Count) throw new ArgumentOutOfRangeException(StringTable.Literals.GetString(3416)); DictionaryEntry entry = (DictionaryEntry)GetListItem(listStore, index); object key = entry.Key; listStore[index] = new DictionaryEntry(key, value); hashStore[key] = value; }
            /// <summary>
            /// Get reads only the Hashtable, which returns null for a missing key. Set changes an
            /// existing key in both stores without moving it, and appends a new key through Add.
            /// </summary>
            public object this[object key]
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return hashStore[key]; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { if (HashContainsKey(hashStore, key)) { SetHashValue(hashStore, key, value); listStore[IndexOfKey(key)] = new DictionaryEntry(key, value); return; } Add(key, value); }
            }
            public bool IsSynchronized
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return false; }
            }
            /// <summary>
            /// Builds a new list in list order on each call, so changes to the returned list do not
            /// reach the dictionary.
            /// </summary>
            public ICollection Values
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { ArrayList values = new ArrayList(); for (int i = 0; i < listStore.Count; i++) { AddToList(values, ((DictionaryEntry)GetListItem(listStore, i)).Value); } return values; }
            }
            public bool IsReadOnly
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return false; }
            }
            public bool IsFixedSize
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return false; }
            }
            public object SyncRoot
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this; }
            }
            /// <summary>
            /// A fresh copy of the keys in list order, built the same way as Values.
            /// </summary>
            public ICollection Keys
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { ArrayList keys = new ArrayList(); for (int i = 0; i < GetListCount(listStore); i++) { keys.Add(((DictionaryEntry)GetListItem(listStore, i)).Key); } return keys; }
            }
            public int Count
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return GetListCount(listStore); }
            }
            /// <summary>
            /// The Hashtable add runs first, so a duplicate key throws ArgumentException before the
            /// list changes and the two stores stay matched.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(object key, object value) { hashStore.Add(key, value); AddToList(listStore, new DictionaryEntry(key, value)); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Clear() { ClearHash(hashStore); ClearList(listStore); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool Contains(object key) { return HashContainsKey(hashStore, key); }
            /// <summary>
            /// Copies from the Hashtable, so the copied order follows hash enumeration rather than
            /// list position.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CopyTo(Array array, int index) { hashStore.CopyTo(array, index); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CopyEntriesTo(DictionaryEntry[] array, int index) { CopyHashTo(hashStore, array, index); }
            /// <summary>
            /// An index equal to Count appends at the end. The hash add comes first, so a duplicate
            /// key fails before the list is changed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void InsertAt(int index, object key, object value) { if (index > Count) throw new ArgumentOutOfRangeException((string)GetLocalizedText(3416)); AddToHash(hashStore, key, value); listStore.Insert(index, new DictionaryEntry(key, value)); }
            /// <summary>
            /// Removes the key from the Hashtable, then removes the list entry at the position
            /// IndexOfKey returns.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Remove(object key) { hashStore.Remove(key); RemoveFromList(listStore, IndexOfKey(key)); }
        }
    }
}
