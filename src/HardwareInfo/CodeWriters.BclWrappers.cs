using System.Drawing;
using System.Runtime.CompilerServices;

namespace HardwareInfo
{
	internal sealed partial class CodeWriters
	{
		internal partial class BclWrappers
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string BuildCodeOrderA(bool useFirst, bool useSecond, bool useThird, bool useFourth)
			{
				string text = CodeWriters.BuildSourceText(useFirst, useSecond, useThird, useFourth);
				// Source bytes are taken before text is reused to build the digit string.
				byte[] sourceBytes = (byte[])ToByteArray(text);
				PrepareProvider();
				byte[] transformedBytes = (byte[])TransformValue(text);
				// text is cleared so the digit string starts empty.
				text = string.Empty;
				for (int i = 0; i < transformedBytes.Length; i++)
				{
					text = (string)ConcatStrings(text, transformedBytes[i].ToString((string)LookupString(996)));
				}
				for (int j = 0; j < sourceBytes.Length; j++)
				{
					text += sourceBytes[j].ToString(ResourceStrings.StringLookup.GetString(996));
				}
				// Only the first 20 characters are kept. Transformed bytes are written first, so
				// the source bytes affect the code only when the transformed part is shorter than
				// 20 characters.
				text = (string)SliceString(text, 0, 20);
				// Nine parts hold five 4-character groups with a separator between each pair, so
				// the result has 20 characters plus the separators.
				string[] parts = new string[9];
				parts[0] = (string)SliceString(text, 0, 4);
				parts[1] = (string)LookupString(990);
				parts[2] = (string)SliceString(text, 4, 4);
				parts[3] = (string)LookupString(990);
				parts[4] = (string)SliceString(text, 8, 4);
				parts[5] = (string)LookupString(990);
				parts[6] = (string)SliceString(text, 12, 4);
				parts[7] = ResourceStrings.StringLookup.GetString(990);
				parts[8] = (string)SliceString(text, 16, 4);
				return (string)JoinParts(parts);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string BuildCodeOrderC(bool useFirst, bool useSecond, bool useThird, bool useFourth)
			{
				string text = CodeWriters.BuildSourceText(useFirst, useSecond, useThird, useFourth);
				// Unlike order A, the trailing bytes here are a SHA-256 hash of the summary text
				// rather than its raw bytes.
				byte[] hashBytes = CodeWriters.ComputeSha256(text);
				CodeWriters.Bootstrap.Run();
				byte[] transformedBytes = (byte[])TransformValue(text);
				text = string.Empty;
				for (int i = 0; i < transformedBytes.Length; i++)
				{
					text += transformedBytes[i].ToString((string)LookupString(996));
				}
				for (int j = 0; j < hashBytes.Length; j++)
				{
					text = (string)ConcatStrings(text, hashBytes[j].ToString((string)LookupString(996)));
				}
				// Substring throws if the two formatted byte runs together are shorter than 20
				// characters.
				text = text.Substring(0, 20);
				string[] parts = new string[9];
				parts[0] = (string)SliceString(text, 0, 4);
				parts[1] = (string)LookupString(990);
				parts[2] = (string)SliceString(text, 4, 4);
				parts[3] = ResourceStrings.StringLookup.GetString(990);
				parts[4] = text.Substring(8, 4);
				parts[5] = (string)LookupString(990);
				parts[6] = text.Substring(12, 4);
				parts[7] = (string)LookupString(990);
				parts[8] = text.Substring(16, 4);
				return (string)JoinParts(parts);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string BuildCodeOrderB(bool useFirst, bool useSecond, bool useThird, bool useFourth)
			{
				string text = (string)InvokeFourFlagsPrimary(useFirst, useSecond, useThird, useFourth);
				byte[] hashBytes = CodeWriters.ComputeSha256(text);
				PrepareProvider();
				byte[] transformedBytes = (byte[])TransformValue(text);
				text = string.Empty;
				for (int i = 0; i < transformedBytes.Length; i++)
				{
					text += transformedBytes[i].ToString((string)LookupString(996));
				}
				for (int j = 0; j < hashBytes.Length; j++)
				{
					text = (string)ConcatStrings(text, hashBytes[j].ToString((string)LookupString(996)));
				}
				text = (string)SliceString(text, 0, 20);
				string[] parts = new string[9];
				parts[0] = (string)SliceString(text, 0, 4);
				parts[1] = (string)LookupString(990);
				parts[2] = (string)SliceString(text, 4, 4);
				parts[3] = (string)LookupString(990);
				parts[4] = (string)SliceString(text, 8, 4);
				parts[5] = (string)LookupString(990);
				parts[6] = (string)SliceString(text, 12, 4);
				parts[7] = ResourceStrings.StringLookup.GetString(990);
				parts[8] = (string)SliceString(text, 16, 4);
				return (string)JoinParts(parts);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string GetCodeVariantA(bool useFirst, bool useSecond, bool useThird, bool useFourth)
			{
				return CodeWriters.BuildEncodedDigest(useFirst, useSecond, useThird, useFourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string GetCodeVariantB(bool useFirst, bool useSecond, bool useThird, bool useFourth)
			{
				return CodeWriters.BuildEncodedDigest(useFirst, useSecond, useThird, useFourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string GetCodeVariantC(bool useFirst, bool useSecond, bool useThird, bool useFourth)
			{
				return (string)InvokeFourFlagsSecondary(useFirst, useSecond, useThird, useFourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static string ToHexString(Color color)
			{
				return (string)ConcatThreeStrings(color.R.ToString((string)LookupString(1632)), color.G.ToString((string)LookupString(1632)), color.B.ToString(ResourceStrings.StringLookup.GetString(1632)));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static Color FromHexString(string text)
			{
				// Each channel is read from a fixed 3-character slice, so the string must be at
				// least 9 characters long. It round-trips with ToHexString only if that method
				// writes each channel at width 3.
				return MakeColorFromArgb(ConvertStringToByte(SliceString(text, 0, 3)), ConvertStringToByte(SliceString(text, 3, 3)), ConvertStringToByte(SliceString(text, 6, 3)));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static void DrawIcon(Icon icon, Graphics graphics)
			{
				DrawIconOnGraphics(graphics, icon, 0, 0);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsValidCode(string code, bool checkFirst, bool checkSecond, bool checkThird, bool checkFourth)
			{
				// A null code is rejected before any string call could fail on it.
				if (code == null)
				{
					return false;
				}
				// Uppercasing, removing separators and trimming let a code be entered in any case
				// and with or without dashes before the groups are compared.
				string text = (string)TrimString(ReplaceInString(ToUpperString(code), LookupString(990), string.Empty));
				// Only the first four groups (16 characters) are checked; a fifth group, if
				// present, is never compared.
				if (GetStringLength(text) < 16)
				{
					return false;
				}
				// Stored state is reset before any group is compared against it.
				ResetStoredState();
				// Each flag turns on one group check. With all flags false, any code of 16 or more
				// characters is accepted.
				if (checkFirst && StringsNotEqual(text.Substring(0, 4), CachedTextOne))
				{
					return false;
				}
				// The second and fourth groups pass if they match any entry in their collection.
				// The first and third must equal a single value.
				if (checkSecond && !ArrayListContains(CollectedValues, SliceString(text, 4, 4)))
				{
					return false;
				}
				if (checkThird && StringsNotEqual(SliceString(text, 8, 4), BoardTag))
				{
					return false;
				}
				if (checkFourth && !ArrayListContains(QUbb1jdiav, SliceString(text, 12, 4)))
				{
					return false;
				}
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private BclWrappers()
			{
				FlushExternalState();
			}
		}
	}
}
