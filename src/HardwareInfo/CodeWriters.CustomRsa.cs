/*
 * Implements RSA over BigNumber with a block size fixed at 128 bytes. Key parts come either from
 * XML elements holding base64 or from RSAParameters, and the public and private operations are
 * plain modular exponentiation with checks on block length and range. Signature checking passes
 * the signature through the public operation and matches the recovered block against a PKCS#1
 * version 1.5 type 1 layout that ends in an 18-byte prefix and a 16-byte hash; VerifyDataSignature
 * computes that hash with StringLookup.ComputeHash. BclWrappers holds one-call static forwarders
 * to framework methods and other code, each taking object arguments and casting them.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml;

namespace HardwareInfo
{
	internal sealed partial class CodeWriters
	{
		internal partial class CustomRsa : RSA
		{
			// The PKCS#1 DigestInfo header for MD5, with the NULL tag at offset 13 zeroed as the
			// check zeroes it in the block.
			static byte[] digestInfoPrefix = { 0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x00, 0x05, 0x00, 0x04, 0x10 };

			/// <summary>
			/// The block size in bytes for every operation. The constructor sets it to 128 and the
			/// KeySize setter refuses changes, so KeySize always reports 128 * 8 = 1024.
			/// </summary>
			int keySizeBytes;

			BigNumber modulus;

			/// <summary>
			/// Used by PadAndEncrypt, and through it by the signature checks.
			/// </summary>
			BigNumber publicExponent;

			/// <summary>
			/// This prime and the CRT parts after it are only stored and exported; the private
			/// operation here uses privateExponent alone.
			/// </summary>
			BigNumber primeP;

			BigNumber primeQ;

			BigNumber primeExponentP;

			BigNumber primeExponentQ;

			BigNumber inverseQ;

			/// <summary>
			/// Used by UnpadAndDecrypt. It is null when only the public parts were loaded, and that
			/// method reports this with an exception.
			/// </summary>
			BigNumber privateExponent;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public CustomRsa()
			{
				keySizeBytes = 128;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void FromXmlString(string xmlString)
			{
				StringReader stringReader = new StringReader(xmlString);
				XmlTextReader reader = new XmlTextReader(stringReader);
				// Every part is cleared first, so an element missing from this XML leaves its part
				// null rather than keeping an earlier key's value.
				modulus = publicExponent = primeP = primeQ = primeExponentP = primeExponentQ = inverseQ = privateExponent = null;
				while (true)
				{
					// MoveToContent skips whitespace, comments and declarations. At the end of the
					// input it returns None, which ends the loop by returning.
					XmlNodeType nodeType = MoveToContent(reader);
					switch (nodeType)
					{
						case XmlNodeType.None:
							return;
						case XmlNodeType.Element:
							string name = (string)GetNodeName(reader);
							// Element names come from StringLookup by index. The first name that
							// matches reads the element's base64 text and moves the reader past
							// the element, so the loop carries on at the next node. A repeated
							// element overwrites the earlier value.
							if (TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1790), ref modulus)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1808), ref publicExponent)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1828), ref primeP)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1834), ref primeQ)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1840), ref primeExponentP)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1848), ref primeExponentQ)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1856), ref inverseQ)
								|| TryReadKeyElement(reader, name, ResourceStrings.StringLookup.GetString(1876), ref privateExponent))
							{
								continue;
							}
							// An element with none of the key names, such as the enclosing root,
							// is entered rather than skipped, so its child elements are still
							// read.
							AdvanceReader(reader);
							break;
						case XmlNodeType.EndElement:
							// Consumes the closing tag of an element that was entered above.
							reader.ReadEndElement();
							break;
						default:
							// Any other node kind at this point, such as loose text, rejects the
							// whole string.
							throw new ArgumentException();
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void ImportParameters(RSAParameters parameters)
			{
				// Modulus and Exponent are required, because the byte constructor reads their
				// lengths, so a null here throws. The private parts may be null and then stay
				// null.
				modulus = new BigNumber(parameters.Modulus);
				publicExponent = new BigNumber(parameters.Exponent);
				primeP = parameters.P != null ? new BigNumber(parameters.P) : null;
				primeQ = parameters.Q != null ? new BigNumber(parameters.Q) : null;
				primeExponentP = parameters.DP != null ? new BigNumber(parameters.DP) : null;
				primeExponentQ = parameters.DQ != null ? new BigNumber(parameters.DQ) : null;
				inverseQ = parameters.InverseQ != null ? new BigNumber(parameters.InverseQ) : null;
				privateExponent = parameters.D != null ? new BigNumber(parameters.D) : null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				RSAParameters result = default(RSAParameters);
				// GetBytes returns big-endian bytes without leading zeros, so exported arrays can
				// be shorter than keySizeBytes.
				result.Modulus = modulus.GetBytes();
				result.Exponent = publicExponent.GetBytes();
				if (includePrivateParameters)
				{
					result.P = primeP.GetBytes();
					result.Q = primeQ.GetBytes();
					result.DP = primeExponentP.GetBytes();
					result.DQ = primeExponentQ.GetBytes();
					result.InverseQ = inverseQ.GetBytes();
					result.D = privateExponent.GetBytes();
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public byte[] PadAndEncrypt(byte[] data)
			{
				// The input must already be exactly keySizeBytes long; shorter data is not padded
				// here.
				if (data.Length != keySizeBytes)
				{
					throw new ArgumentException(ResourceStrings.StringLookup.GetString(1882));
				}
				if (ReferenceEquals(modulus, null))
				{
					throw new ArgumentException(ResourceStrings.StringLookup.GetString(1954));
				}
				BigNumber value = new BigNumber(data);
				// The value must lie below the modulus, the range in which the exponentiation
				// works.
				if (value >= modulus)
				{
					throw new ArgumentException(ResourceStrings.StringLookup.GetString(1980));
				}
				// Computes value raised to the public exponent, mod the modulus.
				value = (BigNumber)ModPow(value, publicExponent, modulus);
				byte[] result = value.GetBytes();
				// GetBytes drops leading zeros, so the result is left-padded back to keySizeBytes.
				// This keeps a leading 00 01 in place for the signature check to read.
				return PadToLength(result, keySizeBytes);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public byte[] UnpadAndDecrypt(byte[] data)
			{
				if (data.Length != keySizeBytes)
				{
					throw new ArgumentException(ResourceStrings.StringLookup.GetString(1882));
				}
				if (ReferenceEquals(privateExponent, null))
				{
					throw new ArgumentException(ResourceStrings.StringLookup.GetString(2026));
				}
				BigNumber value = new BigNumber(data);
				if (value >= modulus)
				{
					throw new ArgumentException(ResourceStrings.StringLookup.GetString(1980));
				}
				// Computes value raised to the private exponent, mod the modulus, with the same
				// padding of the result below.
				value = (BigNumber)ModPow(value, privateExponent, modulus);
				byte[] result = value.GetBytes();
				return PadToLength(result, keySizeBytes);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool VerifyPkcs1Signature(byte[] hash, byte[] signature)
			{
				// A signature of the wrong length fails with false instead of reaching the
				// ArgumentException in PadAndEncrypt.
				if (signature.Length != keySizeBytes)
				{
					return false;
				}
				// Applying the public exponent to the signature recovers the encoded block.
				byte[] block = PadAndEncrypt(signature);
				// The block must start with 00 01.
				if (block[0] != 0 || block[1] != 1)
				{
					return false;
				}
				int length = block.Length;
				int index = 2;
				while (true)
				{
					// Each filler byte after the header must be FF until a 00 separator appears;
					// reaching the last byte without a separator fails.
					if (index >= length - 1)
					{
						return false;
					}
					byte current = block[index];
					if (current == 0)
					{
						break;
					}
					if (current != byte.MaxValue)
					{
						return false;
					}
					index++;
				}
				// Steps past the separator to the DigestInfo part.
				index++;
				int remaining = length - index;
				// Exactly 34 bytes must follow, 18 of prefix and 16 of hash. With keySizeBytes at
				// 128, the filler must then be 128 - 2 - 1 - 34 = 91 bytes.
				if (remaining != 34)
				{
					return false;
				}
				// Offset 13 is checked against 5 on its own, then cleared so that the 18-byte
				// comparison meets the zero the prefix holds there. Only this local block is
				// changed.
				if (block[index + 13] != 5)
				{
					return false;
				}
				block[index + 13] = 0;
				if (!BytesEqual(block, index, digestInfoPrefix, 0, 18))
				{
					return false;
				}
				// The last 16 bytes must equal hash. A hash shorter than 16 bytes makes BytesEqual
				// index past its end and throw.
				return BytesEqual(block, index + 18, hash, 0, 16);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool VerifyDataSignature(byte[] data, byte[] signature)
			{
				// The comparison in VerifyPkcs1Signature reads 16 bytes of this hash.
				byte[] hash = ResourceStrings.StringLookup.ComputeHash(data);
				return VerifyPkcs1Signature(hash, signature);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override byte[] EncryptValue(byte[] data)
			{
				// RSA's raw value operations map straight onto the block methods above, with their
				// length and range checks.
				return PadAndEncrypt(data);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override byte[] DecryptValue(byte[] data)
			{
				return UnpadAndDecrypt(data);
			}

			public override string KeyExchangeAlgorithm
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// The algorithm names come from StringLookup by index, like the XML element
					// names.
					return ResourceStrings.StringLookup.GetString(2068);
				}
			}

			public override string SignatureAlgorithm
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ResourceStrings.StringLookup.GetString(2102);
				}
			}

			public override int KeySize
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return keySizeBytes * 8;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					// Any attempt to set the size throws, so it stays at 1024 bits.
					throw new ArgumentException();
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override void Dispose(bool disposing)
			{
				// Sets every key part to null; after that, PadAndEncrypt throws for a missing
				// modulus once the length check passes.
				privateExponent = inverseQ = primeExponentQ = primeExponentP = primeQ = primeP = publicExponent = modulus = null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static XmlNodeType MoveToContent(XmlTextReader reader)
			{
				return reader.MoveToContent();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetNodeName(XmlTextReader reader)
			{
				return reader.Name;
			}

			/// <summary>
			/// Reads the element's base64 text into the target when the element has the given name.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool TryReadKeyElement(XmlTextReader reader, string name, string elementName, ref BigNumber target)
			{
				if (name != elementName)
				{
					return false;
				}
				// ReadElementString returns the element's text and moves past its end tag. Text
				// that is not valid base64 throws FormatException.
				target = new BigNumber(Convert.FromBase64String(reader.ReadElementString()));
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AdvanceReader(XmlTextReader reader)
			{
				reader.Read();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ModPow(object value, object exponent, object modulus)
			{
				return ((BigNumber)value).ModPow((BigNumber)exponent, (BigNumber)modulus);
			}

			/// <summary>
			/// Left-pads the bytes with zeros to the given length.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static byte[] PadToLength(byte[] data, int length)
			{
				byte[] result = new byte[length];
				// Copies the data into the tail so that zeros fill the front. For example, 3 bytes
				// padded to length 5 start at offset 2. Data longer than length gives a negative
				// offset, which BlockCopy rejects by throwing.
				Buffer.BlockCopy(data, 0, result, length - data.Length, data.Length);
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
			{
				// Compares count bytes starting at each offset and stops at the first difference.
				for (int i = 0; i < count; i++)
				{
					if (first[firstOffset + i] != second[secondOffset + i])
					{
						return false;
					}
				}
				return true;
			}
		}

		internal partial class BclWrappers
		{
			/// <summary>
			/// Each wrapper here casts its object arguments to the real types and makes one call,
			/// so a wrong type throws InvalidCastException at the cast. This method and
			/// InvokeFourFlagsTertiary forward to the same BuildSourceText.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object InvokeFourFlagsPrimary(bool first, bool second, bool third, bool fourth)
			{
				return BuildSourceText(first, second, third, fourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object InvokeFourFlagsSecondary(bool first, bool second, bool third, bool fourth)
			{
				return BuildEncodedDigest(first, second, third, fourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void FlushExternalState()
			{
				App.Bootstrap.Startup.Flush();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatThreeStrings(object first, object second, object third)
			{
				return string.Concat((string)first, (string)second, (string)third);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static byte ConvertStringToByte(object value)
			{
				// Parses decimal text. Values outside 0 to 255 throw OverflowException, and a null
				// string gives 0.
				return System.Convert.ToByte((string)value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static System.Drawing.Color MakeColorFromArgb(int red, int green, int blue)
			{
				// FromArgb with three components gives alpha 255; a component outside 0 to 255
				// throws.
				return System.Drawing.Color.FromArgb(red, green, blue);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DrawIconOnGraphics(object graphics, object icon, int x, int y)
			{
				((System.Drawing.Graphics)graphics).DrawIcon((System.Drawing.Icon)icon, x, y);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ToUpperString(object value)
			{
				// ToUpper without arguments follows the rules of the current culture.
				return ((string)value).ToUpper();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReplaceInString(object value, object oldValue, object newValue)
			{
				return ((string)value).Replace((string)oldValue, (string)newValue);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object TrimString(object value)
			{
				return ((string)value).Trim();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetStringLength(object value)
			{
				return ((string)value).Length;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ResetStoredState()
			{
				CollectIdentifiers();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool StringsNotEqual(object left, object right)
			{
				// The string operators compare characters by ordinal value, and two nulls count as
				// equal.
				return (string)left != (string)right;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool ArrayListContains(object list, object item)
			{
				// ArrayList.Contains finds an item by Equals, not by reference alone.
				return ((ArrayList)list).Contains(item);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetUnicodeEncoding()
			{
				// Encoding.Unicode is UTF-16 little-endian, so EncodeStringToBytes yields two
				// bytes for each UTF-16 code unit.
				return System.Text.Encoding.Unicode;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadBaseBoardSerial()
			{
				return GetBaseBoardSerial();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object EncodeStringToBytes(object encoding, object value)
			{
				return ((System.Text.Encoding)encoding).GetBytes((string)value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ComputeHashBytes(object data)
			{
				return ResourceStrings.StringLookup.ComputeHash((byte[])data);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int AddToArrayList(object list, object item)
			{
				return ((ArrayList)list).Add(item);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetCurrentManagementObject(object enumerator)
			{
				return ((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).Current;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetManagementProperty(object managementObject, object propertyName)
			{
				return ((ManagementBaseObject)managementObject)[(string)propertyName];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DisposeObject(object value)
			{
				((IDisposable)value).Dispose();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadMediaSerial()
			{
				return GetMediaSerial();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object RunManagementQuery(object searcher)
			{
				// Get runs the WMI query at this point and returns the resulting collection.
				return ((ManagementObjectSearcher)searcher).Get();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetManagementEnumerator(object collection)
			{
				return ((ManagementObjectCollection)collection).GetEnumerator();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool StringsEqual(object left, object right)
			{
				return (string)left == (string)right;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static char GetCharAtIndex(object value, int index)
			{
				return ((string)value)[index];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static char ConvertIntToChar(int value)
			{
				return System.Convert.ToChar(value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool MoveNextManagementObject(object enumerator)
			{
				// MoveNextManagementObject must return true before GetCurrentManagementObject
				// reads an item, following the usual enumerator order.
				return ((ManagementObjectCollection.ManagementObjectEnumerator)enumerator).MoveNext();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object InvokeFourFlagsTertiary(bool first, bool second, bool third, bool fourth)
			{
				return BuildSourceText(first, second, third, fourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeExternalStartup()
			{
				AppInitializer.Loader.Start();
			}
		}
	}
}
