/*
 * Wraps System.Numerics.BigInteger as an unsigned number whose byte form is big-endian, and adds
 * an Evaluator for subtraction under a fixed modulus. Bytes come in through the public constructor
 * and go out through GetBytes or Digits. Each operator that yields a BigNumber, and ModPow, builds
 * a new instance through the private constructor, so only Release changes an existing one.
 * Comparisons and the == and != operators against a uint work on the wrapped value directly.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace HardwareInfo
{
    internal sealed partial class CodeWriters
    {
        /// <summary>
        /// The members carry -1, 0 and 1, so a sign-style comparison result maps onto them
        /// directly.
        /// </summary>
        internal enum ComparisonResult
        {
            LessThan = -1,
            Equal = 0,
            GreaterThan = 1
        }

        /// <summary>
        /// An unsigned integer of any size, kept in a System.Numerics.BigInteger.
        /// </summary>
        internal sealed class BigNumber
        {
            /// <summary>
            /// Non-negative when built from bytes or a uint; the int conversion can bring in a
            /// negative value.
            /// </summary>
            private BigInteger value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private BigNumber(BigInteger value)
            {
                this.value = value;
            }

            /// <summary>
            /// Reads the bytes as a big-endian unsigned number.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BigNumber(byte[] bytes)
            {
                // The array is one byte longer than the input because BigInteger reads
                // little-endian two's complement, and the extra zero top byte keeps a leading byte
                // of 0x80 or more from turning negative. For example, input {0x80} becomes {0x80,
                // 0x00}, which is 128 rather than -128. Empty input gives {0}, which is zero.
                byte[] little = new byte[bytes.Length + 1];
                for (int i = 0; i < bytes.Length; i++)
                {
                    // The order is reversed, so bytes[0], the most significant byte, lands just
                    // below the sign byte.
                    little[i] = bytes[bytes.Length - 1 - i];
                }
                value = new BigInteger(little);
            }

            internal BigInteger Value
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return value; }
            }

            /// <summary>
            /// The 32-bit words, least significant first; zero has one word.
            /// </summary>
            public uint[] Digits
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    byte[] little = value.ToByteArray();
                    // The byte count is rounded up to whole words, with at least one word, so zero
                    // gives {0}. For example, 128 has ToByteArray {0x80, 0x00}: (2 + 3) / 4 = 1
                    // word, holding 0x00000080.
                    uint[] digits = new uint[Math.Max(1, (little.Length + 3) / 4)];
                    for (int i = 0; i < little.Length; i++)
                    {
                        // Byte i fills bits 8 * (i % 4) upward of word i / 4, so the words come
                        // out least significant first.
                        digits[i / 4] |= (uint)little[i] << (8 * (i % 4));
                    }
                    // A trailing sign byte of zero can leave an empty top word.
                    if (digits.Length > 1 && digits[digits.Length - 1] == 0)
                    {
                        // For example, 2147483648 gives five bytes ending in the zero sign byte,
                        // which makes two words with the second one zero; that word is cut,
                        // leaving one.
                        Array.Resize(ref digits, digits.Length - 1);
                    }
                    return digits;
                }
            }

            /// <summary>
            /// Reads the count through Digits, so each call rebuilds the whole word array.
            /// </summary>
            public uint Length
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return (uint)Digits.Length; }
            }

            /// <summary>
            /// Big-endian bytes without leading zero bytes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] GetBytes()
            {
                byte[] little = value.ToByteArray();
                int length = little.Length;
                // Drops the high zero bytes, including the sign byte that ToByteArray adds. Zero,
                // whose ToByteArray is {0}, ends with length 0 and an empty array.
                while (length > 0 && little[length - 1] == 0)
                {
                    length--;
                }
                byte[] result = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    // Reverses the bytes back into big-endian order.
                    result[i] = little[length - 1 - i];
                }
                return result;
            }

            /// <summary>
            /// Clears the number to zero.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Release()
            {
                // BigNumber is a class, so every holder of this same instance sees zero
                // afterwards.
                value = BigInteger.Zero;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public BigNumber ModPow(BigNumber exponent, BigNumber modulus)
            {
                // Delegates to BigInteger.ModPow, so with non-negative inputs and a positive
                // modulus the result lies in 0 to modulus - 1. For example, 4 raised to 13 mod 497
                // gives 445.
                return new BigNumber(BigInteger.ModPow(value, exponent.value, modulus.value));
            }

            public static explicit operator BigNumber(int value)
            {
                return new BigNumber(value);
            }

            public static explicit operator BigNumber(uint value)
            {
                return new BigNumber(value);
            }

            public static BigNumber operator *(BigNumber left, BigNumber right)
            {
                return new BigNumber(left.value * right.value);
            }

            public static BigNumber operator %(BigNumber left, BigNumber right)
            {
                return new BigNumber(left.value % right.value);
            }

            public static uint operator %(BigNumber left, uint right)
            {
                // The cast to uint holds because a non-negative value leaves a remainder below
                // right. A right of zero throws DivideByZeroException.
                return (uint)(left.value % right);
            }

            public static BigNumber operator <<(BigNumber value, int count)
            {
                return new BigNumber(value.value << count);
            }

            public static BigNumber operator >>(BigNumber value, int count)
            {
                return new BigNumber(value.value >> count);
            }

            public static bool operator ==(BigNumber left, uint right)
            {
                return left.value == right;
            }

            public static bool operator !=(BigNumber left, uint right)
            {
                return left.value != right;
            }

            public static bool operator >=(BigNumber left, BigNumber right)
            {
                return left.value >= right.value;
            }

            public static bool operator <=(BigNumber left, BigNumber right)
            {
                return left.value <= right.value;
            }

            /// <summary>
            /// Gives Evaluator a way to wrap a raw BigInteger through the private constructor,
            /// skipping the byte-order step.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static BigNumber FromValue(BigInteger value)
            {
                return new BigNumber(value);
            }
        }

        /// <summary>
        /// Arithmetic modulo a fixed modulus.
        /// </summary>
        internal sealed class Evaluator
        {
            private readonly BigInteger modulus;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Evaluator(BigNumber modulus)
            {
                this.modulus = modulus.Value;
            }

            /// <summary>
            /// The difference of the two, reduced to the range 0 to modulus - 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BigNumber Evaluate(BigNumber left, BigNumber right)
            {
                // C# % keeps the sign of the dividend, so a negative difference stays negative
                // until modulus is added. For example, with modulus 7, left 2 and right 5: (2 - 5)
                // % 7 is -3, and adding 7 gives 4.
                BigInteger difference = (left.Value - right.Value) % modulus;
                if (difference.Sign < 0)
                {
                    difference += modulus;
                }
                return BigNumber.FromValue(difference);
            }
        }
    }
}
