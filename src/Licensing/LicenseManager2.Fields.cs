/*
 * Static fields that hold the whole license state and the handler lists, shared by every caller in
 * the process. The accessors, the static constructor and Initialize read and write them directly.
 */
namespace Licensing
{
    using System;
    using System.Collections;

    internal partial class LicenseManager2
    {
        private static bool activated;
        private static bool registered;
        private static bool demoMode;
        private static bool premium;
        private static bool locked;
        private static bool expired;
        private static int failedAttempts;
        private static int retryCount;
        private static string licenseKey;
        /// <summary>
        /// Reachable only through the License_HardwareID property; it has no separate get or set
        /// method.
        /// </summary>
        private static string licenseHardwareId;
        private static int graceDays;
        private static int usageCount;
        private static int productType;
        private static FontOptions.FontDescriptor licenseType;
        private static DateTime installDate;
        private static SortedList customValues;
        private static byte[] licenseData;
        /// <summary>
        /// The handler fields below are changed only through CompareExchange loops in their Add and
        /// Remove methods.
        /// </summary>
        private static ActivatedHandler activatedHandler;
        private static ValidatedHandler validatedHandler;
        private static ExpiredHandler expiredHandler;
        private static ErrorHandler errorHandler;
    }
}
