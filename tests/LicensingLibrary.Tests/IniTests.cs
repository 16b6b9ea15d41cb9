/*
 * Tests the INI stack. IniLineReader turns lines into sections, keys and comments and tracks line
 * and column positions. CompressedStream builds sections from the reader in one of three ReadMode
 * settings and writes them back. IniParseException carries the failing position, and
 * OrderedDictionary keeps insertion order.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using HardwareInfo;
using Xunit;
using static HardwareInfo.CodeWriters;

public class IniTests
{
    /// <summary>
    /// The sample has a file comment, trailing comments, a blank line, an empty value, and comment
    /// lines inside sections. A second [first] header holds a repeated key.
    /// </summary>
    private const string Text =
        "; file comment\n" +
        "[first] ; first section\n" +
        "alpha = 1 ; one\n" +
        "beta=two\n" +
        "; inside first\n" +
        "\n" +
        "[second]\n" +
        "gamma = 3\n" +
        "empty =\n" +
        "; about gamma\n" +
        "[first]\n" +
        "delta = 4\n" +
        "alpha = 5\n" +
        "alpha = 6 ; six\n";

    private static CompressedStream Read(string text)
    {
        return new CompressedStream(new IniLineReader(new StringReader(text)));
    }

    /// <summary>
    /// Flattens each item to kind:name=body;comment so a section compares as one array; an absent
    /// comment leaves nothing after the semicolon.
    /// </summary>
    private static string[] Entries(ReportSection section)
    {
        return Enumerable.Range(0, section.GetItemCount()).Select(i => section.GetItem(i))
            .Select(item => item.GetKind() + ":" + item.Name + "=" + item.GetBody() + ";" + item.GetComment()).ToArray();
    }

    [Fact]
    public void ReadsSectionsKeysAndCommentsWithARepeatedSectionReplacingTheFirst()
    {
        ConfigSection sections = Read(Text).Sections;

        // The second [first] header replaces the earlier section, dropping alpha=1, beta and its
        // comment line, and the replacement goes to the end, so second is at index 0.
        Assert.Equal(2, sections.Count);
        Assert.Equal("second", sections.GetAt(0).Name);
        Assert.Null(sections.GetAt(0).GetComment());
        // A comment line becomes a Comment item with empty name and body and trimmed text; empty =
        // gives an empty body.
        Assert.Equal(new[] { "Key:gamma=3;", "Key:empty=;", "Comment:=;about gamma" }, Entries(sections.GetAt(0)));
        ReportSection first = sections.Find("first");
        Assert.Same(first, sections.GetAt(1));
        // The earlier header carried a comment, but the replacing header had none, so this is
        // null.
        Assert.Null(first.GetComment());
        // The repeated alpha keeps one entry at its first place in the section, with the last
        // value and comment: 5 then 6 ends as alpha=6;six after delta.
        Assert.Equal(new[] { "Key:delta=4;", "Key:alpha=6;six" }, Entries(first));
        Assert.Null(sections.Find("third"));
    }

    [Fact]
    public void ReaderWalksEntriesWithTrimmingAndPositionsFromOne()
    {
        // Lines and columns count from one, and the column is the first non-blank character, so
        // the indented b is at column 3.
        IniLineReader reader = new IniLineReader(new StringReader("a=1\n\n[s] ; sc\n  b = 2 ; c\n; note\n[t]\n"));
        Assert.True(reader.ReadKeyValue());
        Assert.Equal("a", reader.Name);
        Assert.Null(reader.GetCommentText());
        Assert.Equal(1, reader.GetLineNumber());
        Assert.Equal(1, reader.GetColumnNumber());

        // A section header ends the key search and the reader stays on it.
        Assert.False(reader.ReadKeyValue());
        Assert.Equal(IniTokenKind.Section, reader.GetKind());
        Assert.Equal("s", reader.Name);
        Assert.Equal("sc", reader.GetCommentText());
        Assert.Equal(3, reader.GetLineNumber());

        // From the section header, ReadKeyValue moves on to the next key line.
        Assert.True(reader.ReadKeyValue());
        Assert.Equal("b", reader.Name);
        Assert.Equal("2", reader.GetValueText());
        Assert.Equal("c", reader.GetCommentText());
        Assert.Equal(4, reader.GetLineNumber());
        Assert.Equal(3, reader.GetColumnNumber());

        // ReadSection skips the comment line to reach [t]; with no header left it returns false
        // and the state becomes EndOfFile.
        Assert.True(reader.ReadSection());
        Assert.Equal("t", reader.Name);
        Assert.False(reader.ReadSection());
        Assert.Equal(IniParseState.EndOfFile, reader.GetState());
    }

    [Fact]
    public void ColonPairsAndQuotedValuesModes()
    {
        // ColonPairs splits at the colon without trimming: spaces stay around value and comment,
        // and an = stays inside the value.
        ReportSection colon = new CompressedStream(new StringReader("[s]\nname: value ; note\nurl: http=x\n"), ReadMode.ColonPairs).Sections.GetAt(0);
        Assert.Equal(new[] { "Key:name= value ; note", "Key:url= http=x;" }, Entries(colon));

        // QuotedValues keeps the ; between quotes in the body, drops the quotes and trims nothing,
        // so names and values keep their spaces.
        ReportSection quoted = new CompressedStream(new StringReader("[s]\nk = \" a ; b \" ; real\nplain = x ; y\nnone=\n"), ReadMode.QuotedValues).Sections.GetAt(0);
        Assert.Equal(new[] { "Key:k = a ; b ; real", "Key:plain = x ; y", "Key:none=;" }, Entries(quoted));

        // Default mode gives quotes no meaning: the line splits at the first ;, giving the trimmed
        // body "a and comment b", which join back as "a;b".
        ReportSection standard = new CompressedStream(new StringReader("[s]\nk = \"a ; b\"\n"), ReadMode.Default).Sections.GetAt(0);
        Assert.Equal(new[] { "Key:k=\"a;b\"" }, Entries(standard));
    }

    [Fact]
    public void WritesEveryKeyValueAndCommentInOrder()
    {
        CompressedStream document = Read(Text);
        StringWriter writer = new StringWriter();
        document.WriteTo(writer);
        string written = writer.ToString();

        // The written text holds only the entries that survived parsing; beta was in the replaced
        // section, so it is absent.
        string[] expected = { "file comment", "second", "gamma", "3", "about gamma", "first", "delta", "4", "alpha", "6", "six" };
        int position = 0;
        foreach (string part in expected)
        {
            // Each piece is searched for after the end of the previous one, which checks order
            // without fixing the exact layout.
            int found = written.IndexOf(part, position, StringComparison.Ordinal);
            Assert.True(found >= 0, "missing in order: " + part + " in " + written);
            position = found + part.Length;
        }
        Assert.DoesNotContain("beta", written);

        string path = Path.GetTempFileName();
        try
        {
            document.Save(path);
            // Save writes the same text that WriteTo produced.
            Assert.Equal(written, File.ReadAllText(path));
        }
        finally
        {
            File.Delete(path);
        }

        // A key before any section header has nowhere to go.
        IndentingWriter early = new IndentingWriter(new StringWriter());
        Assert.Throws<InvalidOperationException>(() => early.WriteKey("k", "v", null));
    }

    [Fact]
    public void ParseErrorCarriesLineAndColumn()
    {
        IniParseException e = Assert.Throws<IniParseException>(() => Read("[ok]\nkey = v\n  [broken\n"));
        Assert.Equal(3, e.LineNumber);
        // "  [broken" is nine characters long and column 10 is just past its end, where the
        // closing bracket is missing.
        Assert.Equal(10, e.ColumnNumber);
        Assert.Contains("(line 3, column 10)", e.Message);

        // A line with neither separator nor header fails on its own line.
        e = Assert.Throws<IniParseException>(() => Read("[ok]\nno separator\n"));
        Assert.Equal(2, e.LineNumber);

        // A key before any section header has no section to go to.
        e = Assert.Throws<IniParseException>(() => Read("; top\nkey = v\n[s]\n"));
        Assert.Equal(2, e.LineNumber);
        // An exception made without a position has just the given text as its message.
        Assert.Equal("plain", new IniParseException("plain").Message);
    }

    [Fact]
    public void OrderedDictionaryKeepsInsertionOrder()
    {
        // c,a,b; setting a keeps its place and d appends, giving c,a,b,d; removing c gives a,b,d;
        // InsertAt(1) gives a,e,b,d.
        OrderedDictionary dictionary = new OrderedDictionary();
        dictionary.Add("c", 1);
        dictionary.Add("a", 2);
        dictionary.Add("b", 3);
        dictionary["a"] = 20;
        dictionary["d"] = 4;
        dictionary.Remove("c");
        dictionary.InsertAt(1, "e", 5);

        Assert.Equal(new object[] { "a", "e", "b", "d" }, dictionary.Keys.Cast<object>().ToArray());
        Assert.Equal(new object[] { 20, 5, 3, 4 }, dictionary.Values.Cast<object>().ToArray());
        Assert.Equal(new object[] { "a", "e", "b", "d" }, dictionary.Cast<DictionaryEntry>().Select(entry => entry.Key).ToArray());
        IDictionaryEnumerator entries = dictionary.GetEnumerator();
        Assert.True(entries.MoveNext());
        Assert.Equal("a", entries.Key);
        Assert.Equal(20, entries.Value);
        Assert.Equal(20, dictionary["a"]);
        Assert.Equal(5, dictionary.ValueAt(1));
        // Indexing a missing key gives null, while Add with an existing key throws.
        Assert.Null(dictionary["c"]);
        Assert.Throws<ArgumentException>(() => dictionary.Add("a", 0));
    }
}
