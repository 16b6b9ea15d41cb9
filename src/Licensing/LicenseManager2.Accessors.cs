/*
 * Holds the license state of LicenseManager2 as static fields and exposes each one through a
 * paired static getter and setter. Every getter returns its field as it stands, and every setter
 * overwrites it with no check, lock or event, so the last writer wins. All fields are shared by
 * the whole process, not kept per instance. Their starting values come from the static
 * constructor, and Initialize can reset most of them later. NoInlining keeps every accessor a real
 * call that the JIT will not fold into its caller.
 */
namespace Licensing
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// Read straight from the static field; the value reflects whichever setter or initializer
        /// last wrote it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsActivated()
        {
            return activated;
        }

        /// <summary>
        /// Any bool is accepted; no other flag such as registered or demoMode is changed alongside
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetActivated(bool value)
        {
            activated = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLicenseKey()
        {
            return licenseKey;
        }

        /// <summary>
        /// Stores the key without calling IsValidKey or CompareKeys, so an invalid or null key is
        /// kept as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLicenseKey(string value)
        {
            licenseKey = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRegistered()
        {
            return registered;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRegistered(bool value)
        {
            registered = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDemoMode()
        {
            return demoMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDemoMode(bool value)
        {
            demoMode = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPremium()
        {
            return premium;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPremium(bool value)
        {
            premium = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLocked()
        {
            return locked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLocked(bool value)
        {
            locked = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsExpired()
        {
            return expired;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetExpired(bool value)
        {
            expired = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFailedAttempts()
        {
            return failedAttempts;
        }

        /// <summary>
        /// No range is enforced: negative values or values above any limit are stored unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFailedAttempts(int value)
        {
            failedAttempts = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetRetryCount()
        {
            return retryCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRetryCount(int value)
        {
            retryCount = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetProductType()
        {
            return productType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetProductType(int value)
        {
            productType = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetGraceDays()
        {
            return graceDays;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetGraceDays(int value)
        {
            graceDays = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetUsageCount()
        {
            return usageCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetUsageCount(int value)
        {
            usageCount = value;
        }

        /// <summary>
        /// The type is FontOptions.FontDescriptor; the static constructor and Initialize both start
        /// it at Trial_Days.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FontOptions.FontDescriptor GetLicenseType()
        {
            return licenseType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLicenseType(FontOptions.FontDescriptor value)
        {
            licenseType = value;
        }

        /// <summary>
        /// Returns the array reference itself, so writes into the returned array change the stored
        /// license data; it starts as an empty array, not null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] GetLicenseData()
        {
            return licenseData;
        }

        /// <summary>
        /// A null argument is stored as null, replacing the empty array set at startup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLicenseData(byte[] value)
        {
            licenseData = value;
        }

        /// <summary>
        /// Starts as the local time returned by GetCurrentTime when the type is first used;
        /// Initialize does not reset it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime GetInstallDate()
        {
            return installDate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetInstallDate(DateTime value)
        {
            installDate = value;
        }

        /// <summary>
        /// Returns the live SortedList, so entries a caller adds or removes are seen by every later
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SortedList GetCustomValues()
        {
            return customValues;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCustomValues(SortedList value)
        {
            customValues = value;
        }
    }
}
