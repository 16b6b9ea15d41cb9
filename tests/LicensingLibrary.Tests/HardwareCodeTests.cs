/*
 * Exercises the hardware-code helpers in BclWrappers. A code is five four-character groups joined
 * by a separator from the string table. IsValidCode compares only the groups whose flag is set,
 * and ignores case, separators and the fifth group. The colour parser and icon drawing are checked
 * on small inputs.
 */
using System;
using System.Drawing;
using System.Linq;
using HardwareInfo;
using Xunit;
using static HardwareInfo.CodeWriters;

// On this machine WMI and the Win32 calls fail and every identifier reads as empty.
public class HardwareCodeTests
{
    /// <summary>
    /// The separator is read from the same string-table entry the builders use, so splitting
    /// matches what they write.
    /// </summary>
    private static readonly string Separator = StringTable.Literals.GetString(990);

    private static string[] Groups(string code)
    {
        return code.Split(new[] { Separator }, StringSplitOptions.None);
    }

    [Fact]
    public void IsValidCodeAcceptsThisMachinesCodeAndRefusesOthers()
    {
        string code = BclWrappers.GetCodeVariantA(true, true, true, true);
        Assert.True(BclWrappers.IsValidCode(code, true, true, true, true));
        // Case and separators do not matter, and the fifth group is never compared.
        string[] groups = Groups(code);
        Assert.True(BclWrappers.IsValidCode(string.Concat(groups.Take(4)).ToLower() + "ZZZZ", true, true, true, true));

        for (int i = 0; i < 4; i++)
        {
            string[] changed = (string[])groups.Clone();
            // Gives the group a value it cannot already hold: FFFF becomes EEEE, anything else
            // becomes FFFF.
            changed[i] = changed[i] == "FFFF" ? "EEEE" : "FFFF";
            bool[] flags = new bool[4];
            // With only that group's flag set the code fails, and with every other flag set it
            // passes, so each flag guards just its own group.
            flags[i] = true;
            Assert.False(BclWrappers.IsValidCode(string.Join(Separator, changed), flags[0], flags[1], flags[2], flags[3]));
            Assert.True(BclWrappers.IsValidCode(string.Join(Separator, changed), !flags[0], !flags[1], !flags[2], !flags[3]));
        }
        // Fifteen characters are fewer than four groups need, so the code is refused even with no
        // flag set.
        Assert.False(BclWrappers.IsValidCode(string.Concat(groups).Substring(0, 15), false, false, false, false));
        Assert.False(BclWrappers.IsValidCode(null, false, false, false, false));
    }

    [Fact]
    public void BuildersGiveFiveGroupsAndTheCodeFollowsTheFlags()
    {
        Func<bool, bool, bool, bool, string>[] builders = { BclWrappers.BuildCodeOrderA, BclWrappers.BuildCodeOrderB, BclWrappers.BuildCodeOrderC, BclWrappers.GetCodeVariantA, BclWrappers.GetCodeVariantB, BclWrappers.GetCodeVariantC };
        foreach (Func<bool, bool, bool, bool, string> build in builders)
        {
            // Every builder, whatever the flags, gives exactly five groups of four characters.
            string[] groups = Groups(build(true, false, true, false));
            Assert.Equal(5, groups.Length);
            Assert.All(groups, group => Assert.Equal(4, group.Length));
        }

        Func<bool, bool, bool, bool, string>[] variants = { BclWrappers.GetCodeVariantA, BclWrappers.GetCodeVariantB, BclWrappers.GetCodeVariantC };
        foreach (Func<bool, bool, bool, bool, string> build in variants)
        {
            // Equal flags give equal codes on repeated calls, while moving the set flag from first
            // to second changes the code.
            Assert.Equal(build(true, true, false, false), build(true, true, false, false));
            Assert.NotEqual(build(true, false, false, false), build(false, true, false, false));
        }
    }

    [Fact]
    public void FromHexStringReadsEachChannelFromItsSlice()
    {
        // The nine digits are read as three-digit slices: 001, 128, 255 give R=1, G=128, B=255,
        // and alpha is full.
        Color color = BclWrappers.FromHexString("001128255");
        Assert.Equal(1, color.R);
        Assert.Equal(128, color.G);
        Assert.Equal(255, color.B);
        Assert.Equal(255, color.A);
        // Eight characters leave the blue slice one short, which throws
        // ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => BclWrappers.FromHexString("00112825"));
    }

    [Fact]
    public void DrawIconDrawsAtTheOrigin()
    {
        using (Bitmap bitmap = new Bitmap(48, 48))
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                BclWrappers.DrawIcon(SystemIcons.Error, graphics);
            }
            // A pixel near the top-left is painted and the bottom-right corner of the 48×48 bitmap
            // is not, so the icon sits at the origin without filling the bitmap.
            Assert.NotEqual(0, bitmap.GetPixel(16, 16).A);
            Assert.Equal(0, bitmap.GetPixel(47, 47).A);
        }
    }
}
