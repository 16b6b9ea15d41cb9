/*
 * Reads machine identifiers through WMI and keeps each one in a static cache field, guarded by a
 * matching read flag, so the underlying lookup runs only on the first call that reaches it.
 * Single-value getters call a Query method that scans the instances of one WMI class for the first
 * non-empty property value. Two composite getters join cached values with separator literal 990.
 * Errors are swallowed throughout: a failed query yields an empty string, and a failed composite
 * leaves its cache field at its previous value. The flags are plain fields, so concurrent first
 * calls could each run the lookup.
 */
using System.Management;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        /// <summary>
        /// Prefers AdapterInfoReader and falls back to WMI only when that reader returns an empty
        /// string. The flag is set even when the lookup throws, and in that case
        /// CachedAdapterAddress is left as it was.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetAdapterAddress()
        {
            if (!AdapterAddressRead)
            {
                try
                {
                    string text = AdapterInfoReader.GetAdapterAddress();
                    if (text.Length == 0)
                    {
                        // The fallback walks instances of WMI class 1492 and takes the first one
                        // whose boolean property 1562 is true and whose property 1584 has a
                        // non-empty string form.
                        using (ManagementClass managementClass = new ManagementClass(StringTable.Literals.GetString(1492)))
                        using (ManagementObjectCollection instances = managementClass.GetInstances())
                        foreach (ManagementObject item in instances)
                        {
                            // Once an address is found, the next pass leaves the loop, so later
                            // instances cannot overwrite it.
                            if (text != string.Empty)
                            {
                                break;
                            }
                            // A failure on one instance, such as a property that cannot be read or
                            // cast to bool, is ignored so the remaining instances are still tried.
                            try
                            {
                                if (item[StringTable.Literals.GetString(1562)] != null && (bool)item[StringTable.Literals.GetString(1562)] && item[StringTable.Literals.GetString(1584)] != null && item[StringTable.Literals.GetString(1584)].ToString().Length > 0)
                                {
                                    // The stored address is upper-cased and has every occurrence
                                    // of literal 1608 removed, so the cached value never contains
                                    // that substring.
                                    text = item[StringTable.Literals.GetString(1584)].ToString().ToUpper();
                                    text = text.Replace(StringTable.Literals.GetString(1608), "");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    CachedAdapterAddress = text;
                }
                catch
                {
                }
                // Set after the try rather than inside it, so a throwing lookup is not retried on
                // later calls.
                AdapterAddressRead = true;
            }
            return CachedAdapterAddress;
        }

        /// <summary>
        /// Calls GetWmiAdapterAddress rather than GetAdapterAddress from this file, so its address
        /// part comes from that method's own lookup and caching.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetMachineKeyAndAddress()
        {
            if (!MachineKeyAndAddressRead)
            {
                try
                {
                    // The result is the machine key, the separator literal and the adapter address
                    // joined in that order. If this throws, the cache keeps its previous value
                    // and, because the flag is still set, is never rebuilt.
                    CachedMachineKeyAndAddress = string.Concat(GetMachineKey(), StringTable.Literals.GetString(990), GetWmiAdapterAddress());
                }
                catch
                {
                }
                MachineKeyAndAddressRead = true;
            }
            return CachedMachineKeyAndAddress;
        }

        /// <summary>
        /// With key "K", product ID "P", UUID "U" and separator S, the result is "KSPSU". An empty
        /// part still leaves both separators in place, for example "KSSU" when the product ID is
        /// empty. The first call here also fills the three single-value caches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetCombinedIdentifier()
        {
            if (!CombinedIdentifierRead)
            {
                try
                {
                    string[] parts = new string[5];
                    parts[0] = GetMachineKey();
                    parts[1] = StringTable.Literals.GetString(990);
                    parts[2] = GetProductId();
                    parts[3] = StringTable.Literals.GetString(990);
                    parts[4] = GetCachedUuid();
                    CachedCombinedIdentifier = string.Concat(parts);
                }
                catch
                {
                }
                CombinedIdentifierRead = true;
            }
            return CachedCombinedIdentifier;
        }

        /// <summary>
        /// QueryMachineKey catches every exception and returns "" on failure, so the flag is always
        /// set and an empty key stays cached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetMachineKey()
        {
            if (!MachineKeyRead)
            {
                // The query runs once and its result is cached; later calls never query again.
                CachedMachineKey = QueryMachineKey();
                MachineKeyRead = true;
            }
            return CachedMachineKey;
        }

        /// <summary>
        /// Returns the first non-empty string form of property 1614 across instances of WMI class
        /// 860, or "" when no instance has one or the enumeration itself fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string QueryMachineKey()
        {
            try
            {
                string text = string.Empty;
                using (ManagementClass managementClass = new ManagementClass(StringTable.Literals.GetString(860)))
                using (ManagementObjectCollection instances = managementClass.GetInstances())
                foreach (ManagementObject item in instances)
                {
                    // If reading the property throws for one instance, the inner catch skips that
                    // instance and the scan moves on to the next.
                    try
                    {
                        if (item.Properties[StringTable.Literals.GetString(1614)] != null)
                        {
                            if (item.Properties[StringTable.Literals.GetString(1614)].Value == null || text != string.Empty)
                            {
                                continue;
                            }
                            text = item.Properties[StringTable.Literals.GetString(1614)].Value.ToString();
                            // A value whose string form is empty does not end the scan.
                            if (text.Length != 0)
                            {
                                break;
                            }
                            // Resetting to empty keeps the later checks treating this as "nothing
                            // found yet".
                            text = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }
                return text;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same run-once caching as GetMachineKey. Because QueryProductId never throws, an empty
        /// product ID is cached for the life of the process.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetProductId()
        {
            if (!ProductIdRead)
            {
                CachedProductId = QueryProductId();
                ProductIdRead = true;
            }
            return CachedProductId;
        }

        /// <summary>
        /// Follows the same scan as QueryMachineKey over class 860 but reads property 776, and it
        /// enumerates the class again instead of reusing the earlier results.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string QueryProductId()
        {
            try
            {
                string text = string.Empty;
                using (ManagementClass managementClass = new ManagementClass(StringTable.Literals.GetString(860)))
                using (ManagementObjectCollection instances = managementClass.GetInstances())
                foreach (ManagementObject item in instances)
                {
                    try
                    {
                        // Only needed until a value is found, because a non-empty value breaks out
                        // of the loop straight away.
                        if (text == string.Empty)
                        {
                            // A null property or value skips the instance without touching text.
                            if (item.Properties[StringTable.Literals.GetString(776)] == null || item.Properties[StringTable.Literals.GetString(776)].Value == null)
                            {
                                continue;
                            }
                            text = item.Properties[StringTable.Literals.GetString(776)].Value.ToString();
                            if (text.Length != 0)
                            {
                                break;
                            }
                            text = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }
                return text;
            }
            catch
            {
                // Covers failures outside the per-instance try, such as creating the class or
                // enumerating its instances.
                return "";
            }
        }

        /// <summary>
        /// Supplies the last part of GetCombinedIdentifier and caches it on the same run-once rule
        /// as the other getters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetCachedUuid()
        {
            if (!UuidRead)
            {
                CachedUuid = QueryUuid();
                UuidRead = true;
            }
            return CachedUuid;
        }

        /// <summary>
        /// Follows the same scan over class 860 for property 1308. It returns the first non-empty
        /// string form, or "" when none is found or the query fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string QueryUuid()
        {
            try
            {
                string text = string.Empty;
                using (ManagementClass managementClass = new ManagementClass(StringTable.Literals.GetString(860)))
                using (ManagementObjectCollection instances = managementClass.GetInstances())
                foreach (ManagementObject item in instances)
                {
                    try
                    {
                        if (text == string.Empty)
                        {
                            if (item.Properties[StringTable.Literals.GetString(1308)] == null || item.Properties[StringTable.Literals.GetString(1308)].Value == null)
                            {
                                continue;
                            }
                            // ToString is used as-is, with no case change or trimming, unlike the
                            // adapter address.
                            text = item.Properties[StringTable.Literals.GetString(1308)].Value.ToString();
                            if (text.Length != 0)
                            {
                                break;
                            }
                            text = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }
                return text;
            }
            catch
            {
                // Any exception from the WMI setup ends up here as an empty string, which
                // GetCachedUuid then caches.
                return "";
            }
        }
    }
}
