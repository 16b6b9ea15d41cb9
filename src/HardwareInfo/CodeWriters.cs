/*
 * Reads hardware identifiers through WMI queries and a disk device-control helper, keeping each
 * one in a static cache field paired with a "read" flag so that each lookup runs at most once per
 * process. The disk and media lookups first enumerate drive objects and filter them by property
 * values. Drive names then carry over to a second query, whose entries are matched by name when a
 * usable serial is still needed. The base board, processor and adapter lookups walk the instances
 * of a management class and keep the first non-empty value they find. Exceptions are swallowed, so
 * callers get an empty string, a fixed literal or the current cache value rather than an error.
 */
using System;
using System.Collections;
using System.Management;
using System.Runtime.CompilerServices;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        /// <summary>
        /// Returns the first usable disk serial found among the filtered drive objects. If none is
        /// usable, drives whose serial is null, blank or starts with character code 31 are queued
        /// by name and resolved through a second query. The result is cached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPhysicalDiskSerial()
        {
            if (PhysicalDiskSerialRead)
            {
                return CachedPhysicalDiskSerial;
            }
            // The flag is set before the query runs, so a later call returns the cache without
            // retrying, even when this attempt throws or finds nothing.
            PhysicalDiskSerialRead = true;
            try
            {
                ArrayList pendingNames = new ArrayList();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher((string)LookupString(1192));
                ManagementObjectCollection.ManagementObjectEnumerator drives = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(GetWmiObjects(searcher));
                try
                {
                    while (MoveNextItem(drives))
                    {
                        ManagementObject drive = (ManagementObject)GetCurrentItem(drives);
                        // Both properties are dereferenced with ToString below, so a drive lacking
                        // either one is skipped instead of throwing.
                        if (GetManagementItem(drive, StringTable.Literals.GetString(1254)) == null || GetManagementItem(drive, StringTable.Literals.GetString(1140)) == null)
                        {
                            continue;
                        }
                        // A drive is skipped whenever AreNotEqual reports false for its property
                        // against this first listed value.
                        if (!AreNotEqual(GetManagementItem(drive, LookupString(1140)).ToString(), StringTable.Literals.GetString(1170)))
                        {
                            continue;
                        }
                        // This is the same property checked against a second value, this time read
                        // through the indexer; a drive that matches either value is excluded.
                        if (!AreNotEqual(drive[(string)LookupString(1140)].ToString(), LookupString(1180)))
                        {
                            continue;
                        }
                        // The kind property may be absent: a null value lets the drive through,
                        // and only an exact string match excludes it.
                        object mediaKind = GetManagementItem(drive, LookupString(1096));
                        if (mediaKind != null && mediaKind.ToString() == (string)LookupString(1274))
                        {
                            continue;
                        }

                        object serial = GetManagementItem(drive, StringTable.Literals.GetString(1308));
                        // The blank test uses the trimmed text, so a whitespace-only serial is
                        // queued; any serial that gets past this test has at least one character,
                        // so reading index 0 is in range.
                        if (serial == null
                            || AreEqual(serial.ToString().Trim(), string.Empty)
                            || GetCharAt(serial.ToString(), 0) == Convert.ToChar(31))
                        {
                            // Serial not usable here; look it up in the second query by name.
                            pendingNames.Add(GetManagementItem(drive, LookupString(1254)).ToString());
                            continue;
                        }
                        // The first usable serial ends the search, so the remaining drives and the
                        // queued names are never examined.
                        CachedPhysicalDiskSerial = (string)TrimText(serial.ToString());
                        return CachedPhysicalDiskSerial;
                    }
                }
                finally
                {
                    // This finally block also runs on the early return above, so the enumerator is
                    // disposed on every path out of the loop.
                    if (drives != null)
                    {
                        DisposeObject(drives);
                    }
                }

                // The second query is reached only when no drive produced a usable serial; if
                // pendingNames is empty, the outer loop below runs zero times and the method falls
                // through to return "".
                searcher = new ManagementObjectSearcher((string)LookupString(1336));
                ManagementObjectCollection media = (ManagementObjectCollection)GetWmiObjects(searcher);
                IEnumerator names = (IEnumerator)GetListEnumerator(pendingNames);
                try
                {
                    while (MoveNextListItem(names))
                    {
                        string name = (string)GetCurrentListItem(names);
                        // A new enumerator over the same media collection is created for each
                        // queued name, so that collection is walked once per name.
                        ManagementObjectCollection.ManagementObjectEnumerator entries = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(media);
                        try
                        {
                            while (entries.MoveNext())
                            {
                                ManagementObject entry = (ManagementObject)GetCurrentItem(entries);
                                if (GetManagementItem(entry, LookupString(1406)) == null)
                                {
                                    continue;
                                }
                                // Entries are matched to the queued drive by exact equality
                                // between this property and the drive name.
                                if (!AreEqual(GetManagementItem(entry, StringTable.Literals.GetString(1406)).ToString(), name))
                                {
                                    continue;
                                }
                                if (entry[(string)LookupString(1308)] == null)
                                {
                                    continue;
                                }
                                object serial = GetManagementItem(entry, LookupString(1308));
                                if (serial == null
                                    || AreEqual(serial.ToString(), string.Empty)
                                    || GetCharAt(serial.ToString(), 0) == Convert.ToChar(31))
                                {
                                    // The break leaves only the inner loop. An unusable serial on
                                    // the matching entry moves the search on to the next queued
                                    // name.
                                    break;
                                }
                                // Here the serial is trimmed and every occurrence of a looked-up
                                // substring is removed, unlike the first pass, which uses
                                // TrimText.
                                CachedPhysicalDiskSerial = serial.ToString().Trim().Replace((string)LookupString(320), "");
                                return CachedPhysicalDiskSerial;
                            }
                        }
                        finally
                        {
                            if (entries != null)
                            {
                                ((IDisposable)entries).Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = names as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            catch
            {
                // Any exception leaves the cache holding "" and returns "".
                CachedPhysicalDiskSerial = "";
            }
            // A search that finds nothing returns "" without assigning the cache, so later calls
            // return whatever the field already held.
            return "";
        }

        /// <summary>
        /// Delegates once to DiskDeviceControl.ReadSerialNumber and caches the result. If that call
        /// throws, a fixed string-table literal is cached instead of an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDriveSerial()
        {
            if (!DriveSerialRead)
            {
                // The flag is set before the call, so a failing read is not attempted again.
                DriveSerialRead = true;
                try
                {
                    CachedDriveSerial = DiskDeviceControl.ReadSerialNumber();
                }
                catch
                {
                    CachedDriveSerial = StringTable.Literals.GetString(1416);
                }
            }
            return CachedDriveSerial;
        }

        /// <summary>
        /// Uses the same drive filter as GetPhysicalDiskSerial but without the media-kind check,
        /// and it never reads the drive's own serial. Every passing drive name is collected, and
        /// the serial comes only from the second query, in name order. For example, with names [A,
        /// B], an unusable serial on A's entry moves the search to B.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMediaSerial()
        {
            if (MediaSerialRead)
            {
                return CachedMediaSerial;
            }
            // Like the physical-disk lookup, this is marked read before the attempt, so failures
            // are cached too.
            MediaSerialRead = true;
            try
            {
                ArrayList names = new ArrayList();
                ManagementObjectCollection.ManagementObjectEnumerator drives = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(GetWmiObjects(new ManagementObjectSearcher((string)LookupString(1192))));
                try
                {
                    while (MoveNextItem(drives))
                    {
                        ManagementObject drive = (ManagementObject)GetCurrentItem(drives);
                        if (GetManagementItem(drive, LookupString(1254)) == null)
                        {
                            continue;
                        }
                        if (GetManagementItem(drive, LookupString(1140)) == null)
                        {
                            continue;
                        }
                        if (!AreNotEqual(GetManagementItem(drive, LookupString(1140)).ToString(), LookupString(1170)))
                        {
                            continue;
                        }
                        if (!AreNotEqual(GetManagementItem(drive, LookupString(1140)).ToString(), StringTable.Literals.GetString(1180)))
                        {
                            continue;
                        }
                        // Every drive that passes the filter is collected, whether or not it
                        // carries a serial of its own.
                        AddToList(names, GetManagementItem(drive, StringTable.Literals.GetString(1254)).ToString());
                    }
                }
                finally
                {
                    if (drives != null)
                    {
                        DisposeObject(drives);
                    }
                }

                ManagementObjectCollection media = (ManagementObjectCollection)GetWmiObjects(new ManagementObjectSearcher((string)LookupString(1336)));
                IEnumerator nameEnumerator = (IEnumerator)GetListEnumerator(names);
                try
                {
                    while (nameEnumerator.MoveNext())
                    {
                        string name = (string)nameEnumerator.Current;
                        ManagementObjectCollection.ManagementObjectEnumerator entries = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(media);
                        try
                        {
                            while (entries.MoveNext())
                            {
                                ManagementObject entry = (ManagementObject)entries.Current;
                                if (entry[(string)LookupString(1406)] == null)
                                {
                                    continue;
                                }
                                // Matching here uses the string equality operator directly, not a
                                // helper.
                                if (!(GetManagementItem(entry, StringTable.Literals.GetString(1406)).ToString() == name))
                                {
                                    continue;
                                }
                                if (GetManagementItem(entry, StringTable.Literals.GetString(1308)) == null)
                                {
                                    continue;
                                }
                                object serial = GetManagementItem(entry, LookupString(1308));
                                // No trim happens before the empty check, so a whitespace-only
                                // serial is not rejected here as it is in the first pass of
                                // GetPhysicalDiskSerial.
                                if (serial == null
                                    || AreEqual(serial.ToString(), string.Empty)
                                    || serial.ToString()[0] == ToCharFromInt(31))
                                {
                                    break;
                                }
                                // The first accepted entry, taken in name order, becomes the
                                // cached and returned value.
                                CachedMediaSerial = (string)TrimText(serial.ToString());
                                return CachedMediaSerial;
                            }
                        }
                        finally
                        {
                            if (entries != null)
                            {
                                DisposeObject(entries);
                            }
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = nameEnumerator as IDisposable;
                    if (disposable != null)
                    {
                        DisposeObject(disposable);
                    }
                }
            }
            catch
            {
                // On an exception the cache is set to "", and that matches the value returned
                // below.
                CachedMediaSerial = "";
            }
            return "";
        }

        /// <summary>
        /// Walks the instances of a management class and keeps the first non-empty value of one
        /// property. A per-instance failure skips only that instance, and the flag is set once the
        /// attempt is over, whatever its outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetBaseBoardSerial()
        {
            if (!BaseBoardSerialRead)
            {
                try
                {
                    string serial = string.Empty;
                    ManagementClass source = new ManagementClass((string)LookupString(908));
                    ManagementObjectCollection instances = (ManagementObjectCollection)GetManagementInstances(source);
                    ManagementObjectCollection.ManagementObjectEnumerator items = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(instances);
                    try
                    {
                        while (MoveNextItem(items))
                        {
                            ManagementObject item = (ManagementObject)items.Current;
                            if (serial != string.Empty)
                            {
                                continue;
                            }
                            // Reading Value.ToString throws when the property is missing or its
                            // value is null. The exception is caught for this instance only, and
                            // the loop moves on to the next one.
                            try
                            {
                                serial = ((PropertyData)GetPropertyData(item.Properties, LookupString(964))).Value.ToString();
                                if (GetLength(serial) != 0)
                                {
                                    break;
                                }
                                serial = string.Empty;
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            DisposeObject(items);
                        }
                    }
                    // The cache is assigned only when the enumeration completes without an
                    // exception escaping; an outer failure leaves the field as it was.
                    CachedBaseBoardSerial = serial;
                }
                catch
                {
                }
                // The flag is set after success or failure alike, so the query never runs twice.
                BaseBoardSerialRead = true;
            }
            return CachedBaseBoardSerial;
        }

        /// <summary>
        /// Reads one property from each processor-class instance until one yields a non-empty
        /// string, then caches it. The property key is the same one the disk lookups use for
        /// serials.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetProcessorId()
        {
            if (!ProcessorIdRead)
            {
                string processorId = string.Empty;
                try
                {
                    if (AreEqual(processorId, string.Empty))
                    {
                        ManagementClass source = new ManagementClass((string)LookupString(1450));
                        ManagementObjectCollection instances = (ManagementObjectCollection)GetManagementInstances(source);
                        ManagementObjectCollection.ManagementObjectEnumerator items = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(instances);
                        try
                        {
                            while (MoveNextItem(items))
                            {
                                ManagementObject item = (ManagementObject)GetCurrentItem(items);
                                // Once an id has been found the loop breaks below, so this skip
                                // only matters after a failed read leaves processorId empty.
                                if (!AreEqual(processorId, string.Empty))
                                {
                                    continue;
                                }
                                try
                                {
                                    // A missing property or null value throws here, and the
                                    // exception is swallowed so the next instance is tried.
                                    processorId = item.Properties[(string)LookupString(1308)].Value.ToString();
                                    if (processorId.Length != 0)
                                    {
                                        break;
                                    }
                                    processorId = string.Empty;
                                }
                                catch
                                {
                                }
                            }
                        }
                        finally
                        {
                            if (items != null)
                            {
                                DisposeObject(items);
                            }
                        }
                    }
                }
                catch
                {
                }
                // The cache is assigned even after an outer failure, so a failed lookup is cached
                // as an empty string, unlike GetBaseBoardSerial.
                CachedProcessorId = processorId;
                ProcessorIdRead = true;
            }
            return CachedProcessorId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetWmiAdapterAddress()
        {
            // The flag is set after the attempt, so a failed query is not repeated and returns
            // whatever CachedWmiAdapterAddress holds.
            if (!WmiAdapterAddressRead)
            {
                try
                {
                    string address = string.Empty;
                    ManagementClass source = new ManagementClass((string)LookupString(1492));
                    ManagementObjectCollection instances = (ManagementObjectCollection)GetManagementInstances(source);
                    ManagementObjectCollection.ManagementObjectEnumerator items = (ManagementObjectCollection.ManagementObjectEnumerator)GetCollectionEnumerator(instances);
                    try
                    {
                        while (MoveNextItem(items))
                        {
                            ManagementObject item = (ManagementObject)GetCurrentItem(items);
                            // The check sits at the top of the loop, so enumeration stops at the
                            // item after the one that produced an address.
                            if (!AreEqual(address, string.Empty))
                            {
                                break;
                            }
                            try
                            {
                                // An item qualifies only when its boolean property is present and
                                // true and its address property is non-null. A non-boolean value
                                // makes the cast throw, and the catch below skips that item.
                                if (GetManagementItem(item, LookupString(1562)) != null
                                    && (bool)item[(string)LookupString(1562)]
                                    && item[(string)LookupString(1584)] != null)
                                {
                                    address = item[(string)LookupString(1584)].ToString();
                                    // The address is passed through ReplaceText with an empty
                                    // replacement for a looked-up substring before it is kept.
                                    address = (string)ReplaceText(address, LookupString(1608), "");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            DisposeObject(items);
                        }
                    }
                    // As in GetBaseBoardSerial, an exception escaping the enumeration skips this
                    // assignment and leaves the previous cache value in place.
                    CachedWmiAdapterAddress = address;
                }
                catch
                {
                }
                WmiAdapterAddressRead = true;
            }
            return CachedWmiAdapterAddress;
        }
    }
}
