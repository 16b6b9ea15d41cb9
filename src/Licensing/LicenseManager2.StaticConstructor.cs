/*
 * Sets up LicenseManager2 before its first use: it starts the loader, runs the startup call, and
 * then gives every license field its starting value.
 */
namespace Licensing
{
    using System.Collections;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenseManager2()
        {
            // The loader and the startup call run before any field is assigned.
            InitializeMonitor();
            App.Bootstrap.Startup.iPS5RTozSWisc();
            activated = false;
            registered = false;
            demoMode = false;
            premium = false;
            locked = false;
            expired = false;
            failedAttempts = 0;
            retryCount = 0;
            // licenseKey and licenseHardwareId are both loaded from string table entry 5762, one
            // directly and one through GetProtectedString.
            licenseKey = StringTable.Literals.GetString(5762);
            licenseHardwareId = (string)GetProtectedString(5762);
            graceDays = 1; usageCount = 0; productType = 1;
            licenseType = FontOptions.FontDescriptor.Trial_Days;
            // Taken once here, so the install date is the moment the type was first touched in
            // this process.
            installDate = GetCurrentTime();
            customValues = new SortedList();
            licenseData = new byte[0];
        }
    }
}
