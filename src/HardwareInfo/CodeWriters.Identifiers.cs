/*
 * Turns this machine's processor, adapter address, base board and disk identifiers into
 * four-hex-digit groups and joins them into the code that IsValidCode checks. BuildEncodedDigest
 * picks identifiers by four flags, puts 0000 for each unpicked one, and adds a fifth group hashed
 * from BuildSourceText built with the same flags. CollectIdentifiers instead stores the groups
 * this machine produces in BclWrappers fields for comparison. The static wrappers forward WMI,
 * list and string calls through object-typed parameters and cast inside.
 */
using System.Collections;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        // Each reader's flag is set once its query has been tried; its text is what the query gave.
        private static bool PhysicalDiskSerialRead, DriveSerialRead, MediaSerialRead, BaseBoardSerialRead;
        private static bool ProcessorIdRead, WmiAdapterAddressRead, AdapterAddressRead, MachineKeyAndAddressRead;
        private static bool CombinedIdentifierRead, MachineKeyRead, ProductIdRead, UuidRead;
        /// <summary>
        /// Each Cached text field pairs by name with the Read flag of the same identifier, for
        /// example CachedUuid with UuidRead.
        /// </summary>
        private static string CachedPhysicalDiskSerial, CachedDriveSerial, CachedMediaSerial, CachedBaseBoardSerial;
        private static string CachedProcessorId, CachedWmiAdapterAddress, CachedAdapterAddress;
        private static string CachedMachineKeyAndAddress, CachedCombinedIdentifier, CachedMachineKey, CachedProductId;
        private static string CachedUuid;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int id) { return StringTable.Literals.GetString(id); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManagementItem(object item, object name) { return BclWrappers.GetManagementProperty(item, name); }
        /// <summary>
        /// The source must be a ManagementClass; any other object throws InvalidCastException at
        /// this cast rather than at the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManagementInstances(object source) { return ((ManagementClass)source).GetInstances(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWmiObjects(object searcher) { return BclWrappers.RunManagementQuery(searcher); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCollectionEnumerator(object collection) { return BclWrappers.GetManagementEnumerator(collection); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentItem(object enumerator) { return BclWrappers.GetCurrentManagementObject(enumerator); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextItem(object enumerator) { return BclWrappers.MoveNextManagementObject(enumerator); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListEnumerator(object list) { return ((ArrayList)list).GetEnumerator(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentListItem(object enumerator) { return ((IEnumerator)enumerator).Current; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextListItem(object enumerator) { return ((IEnumerator)enumerator).MoveNext(); }
        /// <summary>
        /// The collection must be a PropertyDataCollection and the name a string, or the casts
        /// throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPropertyData(object properties, object name) { return ((PropertyDataCollection)properties)[(string)name]; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object value) { BclWrappers.DisposeObject(value); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqual(object left, object right) { return BclWrappers.StringsEqual(left, right); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreNotEqual(object left, object right) { return BclWrappers.StringsNotEqual(left, right); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char GetCharAt(object text, int index) { return BclWrappers.GetCharAtIndex(text, index); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLength(object text) { return BclWrappers.GetStringLength(text); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimText(object text) { return BclWrappers.TrimString(text); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char ToCharFromInt(int value) { return BclWrappers.ConvertIntToChar(value); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue) { return BclWrappers.ReplaceInString(text, oldValue, newValue); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddToList(object list, object item) { return BclWrappers.AddToArrayList(list, item); }

        /// <summary>
        /// The machine text: processor, adapter address, base board and physical disk, each only
        /// when its flag is set, always with the separators between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildSourceText(bool first, bool second, bool third, bool fourth)
        {
            // Seven slots: identifiers at even indexes and separator text at 1, 3 and 5. The
            // separators are filled whatever the flags, so with all four flags false the text is
            // just three separators and still hashes to a fixed group.
            string[] parts = new string[7];
            parts[0] = first ? GetProcessorId() : "";
            parts[1] = StringTable.Literals.GetString(990);
            parts[2] = second ? GetAdapterAddress() : "";
            parts[3] = StringTable.Literals.GetString(990);
            // The base board serial comes straight from BclWrappers.ReadBaseBoardSerial and is
            // cast to string, unlike the other three, which go through this class's Get methods.
            parts[4] = third ? (string)BclWrappers.ReadBaseBoardSerial() : "";
            parts[5] = StringTable.Literals.GetString(990);
            parts[6] = fourth ? GetPhysicalDiskSerial() : "";
            // string.Concat treats a null slot as empty, so an identifier getter returning null
            // does not throw here.
            return string.Concat(parts);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] ComputeSha256(string text)
        {
            // The using block disposes the SHA256 instance after the hash is returned. The text is
            // turned into bytes by the same ToByteArray that TransformValue uses for the groups.
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash((byte[])BclWrappers.ToByteArray(text));
            }
        }

        /// <summary>
        /// The code that IsValidCode checks: the group of each identifier whose flag is set, in
        /// flag order, 0000 in the place of one that is not, and a fifth group from the whole
        /// machine text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildEncodedDigest(bool first, bool second, bool third, bool fourth)
        {
            // This is the same separator text that BuildSourceText uses, so the code has five
            // groups split by four separators.
            string separator = StringTable.Literals.GetString(990);
            // With only the first and third flags set, the code reads processor group, separator,
            // 0000, separator, base board group, separator, 0000, separator. It ends with the
            // group of a source text that holds just the processor and base board values.
            return string.Concat(
                first ? IdentifierGroup(GetProcessorId()) : "0000", separator,
                second ? IdentifierGroup(GetAdapterAddress()) : "0000", separator,
                third ? IdentifierGroup(BclWrappers.ReadBaseBoardSerial()) : "0000", separator,
                fourth ? IdentifierGroup(GetPhysicalDiskSerial()) : "0000", separator,
                IdentifierGroup(BuildSourceText(first, second, third, fourth)));
        }

        /// <summary>
        /// Stores this machine's groups for IsValidCode: the processor, every adapter address
        /// (the one the code is built from first), the base board, and the disk serial as each
        /// disk reader gives it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CollectIdentifiers()
        {
            BclWrappers.CachedTextOne = IdentifierGroup(GetProcessorId());
            // A new list on each call, so calling CollectIdentifiers again replaces the stored
            // adapter groups instead of appending to them.
            BclWrappers.CollectedValues = new ArrayList();
            AddToList(BclWrappers.CollectedValues, IdentifierGroup(GetAdapterAddress()));
            // Every address AdapterInfoReader reports is added after the first one. If it equals
            // that address, its group appears twice in the list.
            foreach (string address in AdapterInfoReader.GetAdapterAddresses())
            {
                AddToList(BclWrappers.CollectedValues, IdentifierGroup(address));
            }
            BclWrappers.BoardTag = IdentifierGroup(BclWrappers.ReadBaseBoardSerial());
            // Also rebuilt on each call. It holds the disk groups in reader order: physical disk,
            // then media, then drive serial.
            BclWrappers.QUbb1jdiav = new ArrayList();
            AddToList(BclWrappers.QUbb1jdiav, IdentifierGroup(GetPhysicalDiskSerial()));
            AddToList(BclWrappers.QUbb1jdiav, IdentifierGroup(BclWrappers.ReadMediaSerial()));
            AddToList(BclWrappers.QUbb1jdiav, IdentifierGroup(GetDriveSerial()));
        }

        /// <summary>
        /// Four upper-case hex digits from the MD5 of the text; a reader that gave null counts as
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string IdentifierGroup(object text)
        {
            // A null from a reader becomes the empty string before hashing, so a missing
            // identifier still yields a fixed group instead of throwing.
            byte[] hash = (byte[])BclWrappers.TransformValue(text ?? "");
            // Only the first two hash bytes are kept, and X2 pads each to two digits: bytes 0x0A
            // and 0xF3 give 0AF3. A group therefore has 65,536 possible values.
            return hash[0].ToString("X2") + hash[1].ToString("X2");
        }

        internal partial class BclWrappers
        {
            // This machine's groups, as CollectIdentifiers stores them for IsValidCode.
            internal static string CachedTextOne;
            internal static ArrayList CollectedValues;
            internal static string BoardTag;
            internal static ArrayList QUbb1jdiav;

            /// <summary>
            /// Substring throws ArgumentOutOfRangeException when start plus length runs past the
            /// end of the text.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object SliceString(object text, int start, int length) { return ((string)text).Substring(start, length); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object first, object second) { return AdapterInfoReader.ConcatStrings(first, second); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object JoinParts(object parts) { return string.Concat((string[])parts); }
            /// <summary>
            /// Every hash input is encoded here, so changing the encoding would change every group
            /// and every ComputeSha256 result for the same text.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ToByteArray(object text) { return EncodeStringToBytes(GetUnicodeEncoding(), text); }

            /// <summary>
            /// The transform the builders put first in the code: the MD5 of the text's bytes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object TransformValue(object text) { return ComputeHashBytes(ToByteArray(text)); }

            /// <summary>
            /// The runtime hook that order C calls in the same place before its transform.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void PrepareProvider() { CodeWriters.Bootstrap.Run(); }
        }
    }
}
