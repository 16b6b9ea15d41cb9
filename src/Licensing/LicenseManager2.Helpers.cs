/*
 * Small static wrappers that each do one cast or one call, so the typed methods can work through
 * object-typed values. They forward to the key provider, the stream, the digest builder, the
 * loader and the string table.
 */
namespace Licensing
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsFalse()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadKeyObject()
        {
            return DKFtBWhhqNVniOX13cA.LicenseKeyProvider.asqYt05ttF();
        }

        /// <summary>
        /// Both arguments are cast to Delegate; passing a non-delegate object throws
        /// InvalidCastException, while null on either side gives back the other one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombineDelegates(object value, object value2)
        {
            return Delegate.Combine((Delegate)value, (Delegate)value2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RemoveDelegate(object value1, object value2)
        {
            // Removes the last occurrence of value2's invocation list from value1; if it is not
            // found, value1 is returned unchanged.
            return Delegate.Remove((Delegate)value1, (Delegate)value2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckKey(object key)
        {
            // The cast to string throws for a non-string key; a null key passes through the cast
            // to XJRYuLiYNy.
            return DKFtBWhhqNVniOX13cA.LicenseKeyProvider.XJRYuLiYNy((string)key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStreamLength(object self)
        {
            return ((Stream)self).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStream(object self, object buffer, int offset, int count)
        {
            // Returns the count actually read, which can be less than count; zero means the end of
            // the stream.
            return ((Stream)self).Read((byte[])buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BuildFeatures(bool first, bool second, bool third, bool fourth)
        {
            // The four flags are passed through in the order given; BuildFeatureCode reorders them
            // before calling this.
            return HardwareInfo.CodeWriters.BuildEncodedDigest(first, second, third, fourth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeMonitor()
        {
            AppInitializer.Loader.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProtectedString(int id)
        {
            return StringTable.Literals.GetString(id);
        }
    }
}
