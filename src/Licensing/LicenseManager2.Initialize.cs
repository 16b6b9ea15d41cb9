/*
 * Resets the license flags, counters and collections to their startup values without rerunning the
 * protection calls that the static constructor makes.
 */
namespace Licensing
{
    using System.Collections;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            // Unlike the static constructor, this leaves licenseKey, installDate and all handler
            // lists as they are.
            activated = false;
            registered = false;
            demoMode = false;
            premium = false;
            locked = false;
            expired = false;
            failedAttempts = 0;
            retryCount = 0;
            licenseHardwareId = StringTable.Literals.GetString(5762);
            graceDays = 1;
            usageCount = 0;
            productType = 1;
            licenseType = FontOptions.FontDescriptor.Trial_Days;
            // A fresh list and array replace the old ones, so references handed out earlier by
            // GetCustomValues or GetLicenseData no longer track the stored state.
            customValues = new SortedList();
            licenseData = new byte[0];
        }
    }
}
