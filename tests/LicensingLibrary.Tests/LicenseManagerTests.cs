/*
 * Tests the static LicenseManager2. Initialize resets status flags, counters, licence type,
 * hardware id, custom values and licence data, but keeps the key and install date. Each handler
 * list comes back unchanged after an add and a remove. LoadLicenseFile hands file bytes on to the
 * key provider. The tests also cover key checks, key comparison and the flag order in
 * BuildFeatureCode.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using HardwareInfo;
using Licensing;
using Xunit;

// The manager's state is static, so all of its tests stay in this one class and never run in
// parallel with each other.
public class LicenseManagerTests
{
    [Fact]
    public void InitializeRestoresStartValuesButKeepsKeyAndInstallDate()
    {
        DateTime installed = new DateTime(2020, 1, 2);
        // Each resettable value is first moved off its start value, so every later assertion shows
        // a real reset.
        LicenseManager2.SetActivated(true);
        LicenseManager2.SetRegistered(true);
        LicenseManager2.SetDemoMode(true);
        LicenseManager2.SetPremium(true);
        LicenseManager2.SetLocked(true);
        LicenseManager2.SetExpired(true);
        LicenseManager2.SetFailedAttempts(3);
        LicenseManager2.SetRetryCount(4);
        LicenseManager2.SetGraceDays(9);
        LicenseManager2.SetUsageCount(7);
        LicenseManager2.SetProductType(5);
        LicenseManager2.SetLicenseType((FontOptions.FontDescriptor)3);
        LicenseManager2.SetLicenseKey("kept");
        LicenseManager2.SetInstallDate(installed);
        LicenseManager2.License_HardwareID = "machine";
        // The old list is kept to show that Initialize installs a new empty list.
        SortedList oldValues = LicenseManager2.GetCustomValues();
        oldValues.Add("a", 1);
        LicenseManager2.SetLicenseData(new byte[] { 1, 2 });

        LicenseManager2.Initialize();

        Assert.False(LicenseManager2.IsActivated() || LicenseManager2.IsRegistered() || LicenseManager2.IsDemoMode()
            || LicenseManager2.IsPremium() || LicenseManager2.IsLocked() || LicenseManager2.IsExpired());
        Assert.Equal(0, LicenseManager2.GetFailedAttempts());
        Assert.Equal(0, LicenseManager2.GetRetryCount());
        // Grace days and product type restart at 1, not 0.
        Assert.Equal(1, LicenseManager2.GetGraceDays());
        Assert.Equal(0, LicenseManager2.GetUsageCount());
        Assert.Equal(1, LicenseManager2.GetProductType());
        Assert.Equal(FontOptions.FontDescriptor.Trial_Days, LicenseManager2.GetLicenseType());
        // The hardware id goes back to string-table entry 5762.
        Assert.Equal(StringTable.Literals.GetString(5762), LicenseManager2.License_HardwareID);
        Assert.NotSame(oldValues, LicenseManager2.GetCustomValues());
        Assert.Empty(LicenseManager2.GetCustomValues());
        Assert.Empty(LicenseManager2.GetLicenseData());
        // Key and install date survive Initialize.
        Assert.Equal("kept", LicenseManager2.GetLicenseKey());
        Assert.Equal(installed, LicenseManager2.GetInstallDate());
    }

    private static object HandlerList(string field)
    {
        // Reads a private static handler field by name through reflection; null means the list is
        // empty.
        return typeof(LicenseManager2).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    private static void AssertAddThenRemoveRestores<T>(string field, T handler, Action<T> add, Action<T> remove) where T : class
    {
        // A second handler of the same type built from OtherHandler keeps the list non-empty while
        // the handler under test comes and goes.
        T other = (T)(object)Delegate.CreateDelegate(typeof(T), typeof(LicenseManagerTests).GetMethod("OtherHandler", BindingFlags.NonPublic | BindingFlags.Static));
        add(other);
        object before = HandlerList(field);
        add(handler);
        Assert.Contains((Delegate)(object)handler, ((Delegate)HandlerList(field)).GetInvocationList());
        remove(handler);
        // Delegates compare by their invocation lists, so this checks content rather than
        // identity.
        Assert.Equal(before, HandlerList(field));
        // A handler that is not in the list leaves it unchanged.
        remove(handler);
        Assert.Equal(before, HandlerList(field));
        remove(other);
        // Removing the last handler leaves the field null.
        Assert.Null(HandlerList(field));
    }

    private static void OtherHandler(object sender, EventArgs e)
    {
    }

    [Fact]
    public void HandlerAddedThenRemovedLeavesEachListAsItWas()
    {
        AssertAddThenRemoveRestores<ActivatedHandler>("activatedHandler", (s, e) => { }, LicenseManager2.AddActivatedHandler, LicenseManager2.RemoveActivatedHandler);
        AssertAddThenRemoveRestores<ValidatedHandler>("validatedHandler", (s, e) => { }, LicenseManager2.AddValidatedHandler, LicenseManager2.RemoveValidatedHandler);
        AssertAddThenRemoveRestores<ExpiredHandler>("expiredHandler", (s, e) => { }, LicenseManager2.AddExpiredHandler, LicenseManager2.RemoveExpiredHandler);
        AssertAddThenRemoveRestores<ErrorHandler>("errorHandler", (s, e) => { }, LicenseManager2.AddErrorHandler, LicenseManager2.RemoveErrorHandler);
    }

    [Fact]
    public void LoadLicenseFileHandsTheFileBytesOnAndAMissingFileThrows()
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, new byte[] { 7, 0, 255, 42 });
            LicenseManager2.LoadLicenseFile(path);
            // The file's bytes reach GetLicenseData through the key provider unchanged.
            Assert.Equal(new byte[] { 7, 0, 255, 42 }, LicenseManager2.GetLicenseData());

            // An empty file reaches the provider as one zero byte.
            File.WriteAllBytes(path, new byte[0]);
            LicenseManager2.LoadLicenseFile(path);
            Assert.Equal(new byte[] { 0 }, LicenseManager2.GetLicenseData());
        }
        finally
        {
            File.Delete(path);
        }
        // Once the file is deleted the path no longer exists, so the load throws
        // FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => LicenseManager2.LoadLicenseFile(path));
    }

    [Fact]
    public void IsValidKeyRefusesKeysAndNoKeyIsStored()
    {
        // Every key, even an empty one, is refused, and no stored key reads back.
        Assert.False(LicenseManager2.IsValidKey("ABCD-EFGH-IJKL-MNOP"));
        Assert.False(LicenseManager2.IsValidKey(""));
        Assert.Null(LicenseManager2.ReadStoredKey());
    }

    [Fact]
    public void CompareKeysMatchesEqualKeysOnly()
    {
        Assert.True(LicenseManager2.CompareKeys("ABCD-1234", "ABCD-1234"));
        Assert.False(LicenseManager2.CompareKeys("ABCD-1234", "ABCD-1235"));
        // Two nulls count as equal, but null against a key does not.
        Assert.True(LicenseManager2.CompareKeys(null, null));
        Assert.False(LicenseManager2.CompareKeys(null, "ABCD-1234"));
    }

    [Fact]
    public void BuildFeatureCodePassesTheFlagsReordered()
    {
        // Each single flag lands in another position: first to third, second to first, third to
        // fourth, fourth to second.
        Assert.Equal(CodeWriters.BuildEncodedDigest(false, false, true, false), LicenseManager2.BuildFeatureCode(true, false, false, false));
        Assert.Equal(CodeWriters.BuildEncodedDigest(true, false, false, false), LicenseManager2.BuildFeatureCode(false, true, false, false));
        Assert.Equal(CodeWriters.BuildEncodedDigest(false, false, false, true), LicenseManager2.BuildFeatureCode(false, false, true, false));
        Assert.Equal(CodeWriters.BuildEncodedDigest(false, true, false, false), LicenseManager2.BuildFeatureCode(false, false, false, true));
    }
}
