/*
 * Supplies big-number helpers and Windows hardware readers. OperatorHelpers wraps BigNumber
 * arithmetic behind object-typed methods and finds modular inverses by the extended Euclidean
 * algorithm, switching to 64-bit arithmetic when the modulus is a single digit. AdapterInfoReader
 * calls GetAdaptersInfo into a native buffer, regrows it once when told it is too small, and turns
 * adapter address bytes into strings; any exception becomes an empty or partial result.
 * DiskDeviceControl opens the first physical drive and reads a serial number out of the storage
 * descriptor it returns. The three classes share no state with each other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        private sealed partial class OperatorHelpers
        {
            /// <summary>
            /// Returns the inverse of value modulo modulus via the extended Euclidean algorithm. It
            /// throws ArithmeticException when value and modulus are not coprime.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber ModularInverse(BigNumber value, BigNumber modulus)
            {
                // A modulus of one digit takes the long-based path, which needs no Evaluator and
                // no BigNumber allocations per step.
                if (modulus.Length == 1u)
                {
                    return ModularInverseDigit(value, modulus.Digits[0]);
                }
                // Both two-slot arrays act as sliding windows: slot 1 holds the newest value and
                // slot 0 the one before, shifted on every pass of the loop.
                BigNumber[] coefficients = new BigNumber[2];
                coefficients[0] = (BigNumber)BoxInt(0);
                coefficients[1] = (BigNumber)1;
                BigNumber[] quotients = new BigNumber[2];
                BigNumber[] remainders = new BigNumber[2];
                remainders[0] = (BigNumber)BoxInt(0);
                remainders[1] = (BigNumber)0;
                // Step counts completed divisions; the coefficient update needs quotients from two
                // divisions back, so it only starts once two divisions exist.
                int step = 0;
                BigNumber dividend = modulus;
                BigNumber divisor = value;
                // Built once over the modulus and reused for each coefficient combination,
                // including the last one after the loop.
                Evaluator evaluator = new Evaluator(modulus);
                // Plain Euclid on (modulus, value): each pass divides, then moves divisor into
                // dividend and the remainder into divisor, until the remainder is zero.
                while (divisor != 0u)
                {
                    // The coefficient sequence runs one step behind the divisions, so quotients[0]
                    // here is the quotient from two divisions earlier; the final call after the
                    // loop supplies the last pending coefficient.
                    if (step > 1)
                    {
                        BigNumber next = (BigNumber)EvaluateStep(evaluator, coefficients[0], Multiply(coefficients[1], quotients[0]));
                        coefficients[0] = coefficients[1];
                        coefficients[1] = next;
                    }
                    // Slot 0 is the quotient and slot 1 the remainder, as DivideWithRemainder
                    // documents.
                    BigNumber[] division = DivideWithRemainder(dividend, divisor);
                    quotients[0] = quotients[1];
                    quotients[1] = division[0];
                    remainders[0] = remainders[1];
                    remainders[1] = division[1];
                    dividend = divisor;
                    divisor = division[1];
                    step++;
                }
                // After two or more divisions, remainders[0] is the last nonzero remainder, that
                // is, the gcd of value and modulus; an inverse exists only when it is 1.
                if (remainders[0] != 1u)
                {
                    throw new ArithmeticException((string)GetResourceString(2350));
                }
                // One more combination of the two newest coefficients with the pending quotient
                // gives the inverse.
                return (BigNumber)EvaluateStep(evaluator, coefficients[0], Multiply(coefficients[1], quotients[0]));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public OperatorHelpers()
            {
                App.Bootstrap.Startup.Initialize();
                InitializeInstance(this);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static OperatorHelpers()
            {
                AppInitializer.Loader.Start();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ReleaseOperand(object operand)
            {
                ((BigNumber)operand).Release();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BoxUInt(uint value)
            {
                return (BigNumber)value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static ComparisonResult CompareOperands(object left, object right)
            {
                // Casts both operands to BigNumber, so any other type fails with
                // InvalidCastException.
                return Compare((BigNumber)left, (BigNumber)right);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BoxInt(int value)
            {
                return (BigNumber)value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ApplyUnsigned(object left, uint right)
            {
                return ApplyUnsignedCore((BigNumber)left, right);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ShiftLeft(object value, int count)
            {
                return (BigNumber)value << count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ShiftRight(object value, int count)
            {
                return (BigNumber)value >> count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Remainder(object left, object right)
            {
                return (BigNumber)left % (BigNumber)right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool EqualsUnsigned(object left, uint right)
            {
                return (BigNumber)left == right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static uint RemainderUnsigned(object left, uint right)
            {
                return (BigNumber)left % right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Multiply(object left, object right)
            {
                return (BigNumber)left * (BigNumber)right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object EvaluateStep(object evaluator, object left, object right)
            {
                return ((Evaluator)evaluator).Evaluate((BigNumber)left, (BigNumber)right);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int id)
            {
                return StringTable.Literals.GetString(id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static ComparisonResult Compare(BigNumber left, BigNumber right)
            {
                // The integer CompareTo returns is cast directly into ComparisonResult, so callers
                // see its sign through that enum.
                return (ComparisonResult)left.Value.CompareTo(right.Value);
            }

            /// <summary>
            /// Returns the quotient in slot 0 and the remainder in slot 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static BigNumber[] DivideWithRemainder(BigNumber dividend, BigNumber divisor)
            {
                System.Numerics.BigInteger remainder;
                // BigInteger.DivRem truncates toward zero, so the remainder takes the sign of the
                // dividend; a zero divisor throws DivideByZeroException.
                System.Numerics.BigInteger quotient = System.Numerics.BigInteger.DivRem(dividend.Value, divisor.Value, out remainder);
                return new BigNumber[] { BigNumber.FromValue(quotient), BigNumber.FromValue(remainder) };
            }

            /// <summary>
            /// The inverse of value modulo a one-word modulus, by the same extended Euclid as
            /// ModularInverse; throws ArithmeticException when the two are not coprime.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static BigNumber ModularInverseDigit(BigNumber value, uint modulus)
            {
                // Previous and current are the last two Bezout coefficients of value; long keeps
                // the products quotient*current clear of overflow for a uint modulus.
                long previous = 0, current = 1;
                // Reducing value first keeps the loop in range. For value 3 and modulus 7 the
                // passes give quotient 2, coefficients (1, -2), remainder 1; then quotient 3,
                // coefficients (-2, 7), remainder 0.
                long dividend = modulus, divisor = value % modulus;
                while (divisor != 0)
                {
                    long quotient = dividend / divisor;
                    long next = previous - quotient * current;
                    previous = current;
                    current = next;
                    next = dividend - quotient * divisor;
                    dividend = divisor;
                    divisor = next;
                }
                // Dividend now holds the gcd; in the 3 mod 7 example it is 1, so an inverse
                // exists.
                if (dividend != 1)
                {
                    throw new ArithmeticException((string)GetResourceString(2350));
                }
                // A negative coefficient is moved into range by adding the modulus: -2 becomes 5,
                // and 3 * 5 = 15, which leaves 1 mod 7.
                return (BigNumber)(uint)(previous < 0 ? previous + modulus : previous);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static BigNumber ApplyUnsignedCore(BigNumber left, uint right)
            {
                // Multiplies left by right widened to a BigNumber; the uint overload is the only
                // thing it adds.
                return left * (BigNumber)right;
            }

            /// <summary>
            /// The instance holds no state of its own, so there is nothing further to set up.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeInstance(OperatorHelpers instance)
            {
            }
        }

        internal class AdapterInfoReader
        {
            [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
            public static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetAdapterAddress()
            {
                string address = string.Empty;
                try
                {
                    // The first call is sized for a single record; with more than one adapter the
                    // API reports the size it needs in size.
                    long size = Marshal.SizeOf(typeof(IpAdapterInfo));
                    IntPtr buffer = AllocateHGlobal(new IntPtr(size));
                    int result = GetAdaptersInfo(buffer, ref size);
                    // 111 is ERROR_BUFFER_OVERFLOW, so the buffer is regrown to the reported size
                    // and the call is made once more.
                    if (result == 111)
                    {
                        buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
                        result = GetAdaptersInfo(buffer, ref size);
                    }
                    // Any other nonzero status leaves address empty, after the buffer is freed.
                    if (result != 0)
                    {
                        FreeMemory(buffer);
                    }
                    else
                    {
                        // Only the first record in the list is read, so this returns the address
                        // of a single adapter.
                        IpAdapterInfo info = (IpAdapterInfo)Marshal.PtrToStructure(buffer, typeof(IpAdapterInfo));
                        // Each address byte is formatted with the same resource format string and
                        // appended in order, with no separator added here.
                        for (int i = 0; i < info.AddressLength; i++)
                        {
                            address = (string)ConcatStrings(address, info.Address[i].ToString((string)GetResourceString(996)));
                        }
                        FreeMemory(buffer);
                    }
                }
                catch
                {
                }
                return address;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string[] GetAdapterAddresses()
            {
                List<string> list = new List<string>();
                try
                {
                    long size = Marshal.SizeOf(typeof(IpAdapterInfo));
                    IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
                    int result = GetAdaptersInfo(buffer, ref size);
                    if (result == 111)
                    {
                        buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
                        result = GetAdaptersInfo(buffer, ref size);
                    }
                    if (result != 0)
                    {
                        FreeMemory(buffer);
                    }
                    else
                    {
                        // The records sit in one native buffer linked by Next, so the walk follows
                        // those pointers and ends at a null Next.
                        IntPtr current = buffer;
                        do
                        {
                            string item = string.Empty;
                            IpAdapterInfo info = (IpAdapterInfo)PtrToStructure(current, typeof(IpAdapterInfo));
                            for (int i = 0; i < info.AddressLength; i++)
                            {
                                item = (string)ConcatStrings(item, info.Address[i].ToString(StringTable.Literals.GetString(996)));
                            }
                            // One string per adapter, in list order; an adapter with AddressLength
                            // 0 adds an empty string.
                            list.Add(item);
                            current = info.Next;
                        }
                        while (NotEqualPointers(current, IntPtr.Zero));
                        // A single free releases every record, because all of them live in the
                        // buffer that was allocated here.
                        Marshal.FreeHGlobal(buffer);
                    }
                }
                catch
                {
                }
                // Returns an empty array when the call fails or throws before any adapter is read.
                return (string[])ToStringArray(list);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AdapterInfoReader()
            {
                InitializeInterop();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static AdapterInfoReader()
            {
                InitializeStatics();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static RuntimeTypeHandle GetTypeHandle(int token)
            {
                return App.Metadata.MetadataResolver.GetTypeHandleFromToken(token);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
            {
                return Type.GetTypeFromHandle(handle);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static IntPtr AllocateHGlobal(IntPtr size)
            {
                return Marshal.AllocHGlobal(size);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int id)
            {
                return StringTable.Literals.GetString(id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object first, object second)
            {
                return string.Concat((string)first, (string)second);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void FreeMemory(IntPtr memory)
            {
                Marshal.FreeHGlobal(memory);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool StringEquals(object first, object second)
            {
                return (string)first == (string)second;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ReturnTrue()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ReturnFalse()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object PtrToStructure(IntPtr pointer, Type type)
            {
                return Marshal.PtrToStructure(pointer, type);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool NotEqualPointers(IntPtr first, IntPtr second)
            {
                return first != second;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ToStringArray(object list)
            {
                return ((List<string>)list).ToArray();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeInterop()
            {
                App.Bootstrap.Startup.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeStatics()
            {
                AppInitializer.Loader.Start();
            }
        }

        /// <summary>
        /// The leading fields of the Win32 IP_ADAPTER_INFO record, up to the address that is read;
        /// GetAdaptersInfo's overflow answer sizes the buffer for the whole list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct IpAdapterInfo
        {
            /// <summary>
            /// Pointer to the next record in the same native buffer, or zero for the last record.
            /// </summary>
            public IntPtr Next;
            public int ComboIndex;
            /// <summary>
            /// The fixed sizes must match the native record so that AddressLength and Address are
            /// read from the right offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string Description;
            /// <summary>
            /// Number of valid bytes in Address; the readers loop up to this count.
            /// </summary>
            public uint AddressLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Address;
        }

        internal partial class DiskDeviceControl
        {
            /// <summary>
            /// The serial number of the first physical drive, read with
            /// IOCTL_STORAGE_QUERY_PROPERTY; "" when the drive gives none.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string ReadSerialNumber()
            {
                // No access rights are needed for this query; the share mode is read and write,
                // and 3 is OPEN_EXISTING.
                IntPtr device = CreateFile(@"\\.\PhysicalDrive0", 0, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
                // CreateFile signals failure with INVALID_HANDLE_VALUE, which is -1.
                if (device == new IntPtr(-1))
                {
                    return "";
                }
                // STORAGE_PROPERTY_QUERY for StorageDeviceProperty with PropertyStandardQuery is
                // twelve zero bytes.
                IntPtr query = Marshal.AllocHGlobal(12);
                // The descriptor and its trailing strings are expected to fit in 1024 bytes, which
                // is also the size passed to DeviceIoControl.
                IntPtr descriptor = Marshal.AllocHGlobal(1024);
                try
                {
                    // AllocHGlobal does not zero memory, so the twelve zero bytes are copied in
                    // explicitly.
                    Marshal.Copy(new byte[12], 0, query, 12);
                    uint returned = 0;
                    // 0x2D1400 is IOCTL_STORAGE_QUERY_PROPERTY; if it fails, "" is returned and
                    // the finally block still frees both buffers and closes the handle.
                    if (!DeviceIoControl(device, 0x2D1400, query, 12, descriptor, 1024, ref returned, IntPtr.Zero))
                    {
                        return "";
                    }
                    // SerialNumberOffset of STORAGE_DEVICE_DESCRIPTOR.
                    int offset = Marshal.ReadInt32(descriptor, 20);
                    // The offset is counted from the start of the descriptor buffer, and the
                    // serial string there is ANSI and null-terminated; surrounding whitespace is
                    // trimmed.
                    return offset == 0 ? "" : Marshal.PtrToStringAnsi(new IntPtr(descriptor.ToInt64() + offset)).Trim();
                }
                finally
                {
                    // The cleanup runs on every path out of the try, including the early returns
                    // of "".
                    Marshal.FreeHGlobal(query);
                    Marshal.FreeHGlobal(descriptor);
                    CloseHandle(device);
                }
            }

            [DllImport("kernel32.dll")]
            private static extern IntPtr CreateFile(string fileName,
                                                    uint desiredAccess,
                                                    int shareMode,
                                                    IntPtr securityAttributes,
                                                    int creationDisposition,
                                                    int flagsAndAttributes,
                                                    IntPtr templateFile);

            [DllImport("kernel32.dll")]
            private static extern bool CloseHandle(IntPtr handle);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool DeviceIoControl(IntPtr device, uint controlCode, IntPtr inBuffer, uint inBufferSize, [Out] IntPtr outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped);
        }
    }
}
