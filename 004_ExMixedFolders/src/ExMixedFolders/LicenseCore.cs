/*
 * Exposes small static wrappers that cast boxed arguments and forward them to framework calls or
 * other LicenseCore members, plus a nested HardwareFingerprint class that builds and checks
 * dash-style keys. The key builders turn four boolean flags into a starting string, derive two
 * byte arrays from it, and write every byte as text using one format string. They then cut five
 * four-character groups from the result and join them around a separator. IsValidKey reverses this
 * by removing that separator, requiring at least 16 characters, and comparing up to four groups
 * against stored segments, one group per enabled flag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;

namespace ExMixedFolders
{
internal sealed partial class LicenseCore
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object Relay(object value)
	{
		return FGLMt3sboV(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ProcessStream(object instance, object stream, object data, bool flag)
	{
		// The boxed arguments are cast back before the call, so a wrong runtime type throws
		// InvalidCastException instead of reaching the instance method.
		return ((LicenseCore)instance).xDUxEBpEgM((MemoryStream)stream, (byte[])data, flag);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object RelaySecond(object value)
	{
		return nXfx3UBfYJ(value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object DecodeBase64(object value)
	{
		// Convert.FromBase64String throws FormatException on malformed text and
		// ArgumentNullException on null, and neither is caught here.
		return Convert.FromBase64String((string)value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ProcessStreamAlternate(object instance, object stream, object data, bool flag)
	{
		return ((LicenseCore)instance).m9Jxvogury((MemoryStream)stream, (byte[])data, flag);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object Concat(object first, object second)
	{
		// string.Concat(object, object) treats a null argument as an empty string, so a null on
		// either side does not throw.
		return string.Concat(first, second);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static char ToChar(byte value)
	{
		// Convert.ToChar(byte) maps each byte to the char with the same code, so results stay in
		// the range 0 to 255.
		return Convert.ToChar(value);
	}

	internal partial class HardwareFingerprint
	{
		internal static object State;
		internal static bool FirstFlag;
		internal static bool SecondFlag;
		internal static bool ThirdFlag;
		internal static bool FourthFlag;
		/// <summary>
		/// These four segments are what IsValidKey compares key groups against: the first and third
		/// through one helper, the second and fourth through another.
		/// </summary>
		private static object firstSegment;
		private static object thirdSegment;
		private static object secondSegment;
		private static object fourthSegment;
		private static bool readyFlag;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private HardwareFingerprint()
		{
			// Both helpers run before the constructor returns, and the second one receives the new
			// instance.
			DnYXRZPTrg7lo09lRyQL();
			q32CqDPT7tIaS3JUD1mL(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetKeyText()
		{
			return (string)I6K8THPTwYPrB4qbxGTG(424902);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string BuildFirstKey(bool first, bool second, bool third, bool fourth)
		{
			// The flags pick the starting text; every later step depends only on that text.
			string text = (string)yJCh1gPTue5AYs4x534L(first, second, third, fourth);
			byte[] extraBytes = (byte[])fWEetJPTLVskV1nTKlLb(text);
			BmEn0kPTXVFyWflWRbpU();
			byte[] hashBytes = (byte[])WfmRk5PT8Z4bhcuBCeul(text);
			text = "";
			// Hash bytes are written first and extra bytes after them, so the leading 20
			// characters come from the hash bytes before any extra bytes.
			for (int index = 0; index < hashBytes.Length; index++)
			{
				text = (string)BRgbpdPTHWNAUrKwtcNc(text, hashBytes[index].ToString((string)I6K8THPTwYPrB4qbxGTG(424248)));
			}
			for (int index = 0; index < extraBytes.Length; index++)
			{
				text = (string)BRgbpdPTHWNAUrKwtcNc(text, extraBytes[index].ToString((string)I6K8THPTwYPrB4qbxGTG(424248)));
			}
			// Only the first 20 characters are kept, which is exactly what the five four-character
			// groups below consume at offsets 0, 4, 8, 12 and 16.
			text = (string)tdP4ZePTfUZmciJftWec(text, 0, 20);
			string[] parts = new string[9];
			parts[0] = (string)tdP4ZePTfUZmciJftWec(text, 0, 4);
			// Lookup 53716 is the group separator, and it is the same value IsValidKey strips from
			// a key before checking it.
			parts[1] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[2] = (string)tdP4ZePTfUZmciJftWec(text, 4, 4);
			parts[3] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[4] = (string)tdP4ZePTfUZmciJftWec(text, 8, 4);
			parts[5] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[6] = (string)tdP4ZePTfUZmciJftWec(text, 12, 4);
			parts[7] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[8] = (string)tdP4ZePTfUZmciJftWec(text, 16, 4);
			text = (string)LZXyWOPTtFWOcOJucta3(parts);
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string BuildSecondKey(bool first, bool second, bool third, bool fourth)
		{
			// Follows the same steps as BuildFirstKey; only the helper that produces the starting
			// text differs.
			string text = (string)rM3tAhPTM8x5qd3yT1d6(first, second, third, fourth);
			byte[] extraBytes = (byte[])fWEetJPTLVskV1nTKlLb(text);
			BmEn0kPTXVFyWflWRbpU();
			byte[] hashBytes = (byte[])WfmRk5PT8Z4bhcuBCeul(text);
			text = "";
			for (int index = 0; index < hashBytes.Length; index++)
			{
				text = (string)BRgbpdPTHWNAUrKwtcNc(text, hashBytes[index].ToString((string)I6K8THPTwYPrB4qbxGTG(424248)));
			}
			for (int index = 0; index < extraBytes.Length; index++)
			{
				text = (string)BRgbpdPTHWNAUrKwtcNc(text, extraBytes[index].ToString((string)I6K8THPTwYPrB4qbxGTG(424248)));
			}
			text = (string)tdP4ZePTfUZmciJftWec(text, 0, 20);
			string[] parts = new string[9];
			parts[0] = (string)tdP4ZePTfUZmciJftWec(text, 0, 4);
			parts[1] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[2] = (string)tdP4ZePTfUZmciJftWec(text, 4, 4);
			parts[3] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[4] = (string)tdP4ZePTfUZmciJftWec(text, 8, 4);
			parts[5] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[6] = (string)tdP4ZePTfUZmciJftWec(text, 12, 4);
			parts[7] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[8] = (string)tdP4ZePTfUZmciJftWec(text, 16, 4);
			text = (string)LZXyWOPTtFWOcOJucta3(parts);
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string BuildThirdKey(bool first, bool second, bool third, bool fourth)
		{
			// Follows the same steps as BuildFirstKey; only the helper that produces the starting
			// text differs.
			string text = (string)nEDOXgPThcS9gKSeAKH1(first, second, third, fourth);
			byte[] extraBytes = (byte[])fWEetJPTLVskV1nTKlLb(text);
			BmEn0kPTXVFyWflWRbpU();
			byte[] hashBytes = (byte[])WfmRk5PT8Z4bhcuBCeul(text);
			text = "";
			for (int index = 0; index < hashBytes.Length; index++)
			{
				text = (string)BRgbpdPTHWNAUrKwtcNc(text, hashBytes[index].ToString((string)I6K8THPTwYPrB4qbxGTG(424248)));
			}
			for (int index = 0; index < extraBytes.Length; index++)
			{
				text = (string)BRgbpdPTHWNAUrKwtcNc(text, extraBytes[index].ToString((string)I6K8THPTwYPrB4qbxGTG(424248)));
			}
			text = (string)tdP4ZePTfUZmciJftWec(text, 0, 20);
			string[] parts = new string[9];
			parts[0] = (string)tdP4ZePTfUZmciJftWec(text, 0, 4);
			parts[1] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[2] = (string)tdP4ZePTfUZmciJftWec(text, 4, 4);
			parts[3] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[4] = (string)tdP4ZePTfUZmciJftWec(text, 8, 4);
			parts[5] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[6] = (string)tdP4ZePTfUZmciJftWec(text, 12, 4);
			parts[7] = (string)I6K8THPTwYPrB4qbxGTG(53716);
			parts[8] = (string)tdP4ZePTfUZmciJftWec(text, 16, 4);
			text = (string)LZXyWOPTtFWOcOJucta3(parts);
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string BuildFourthKey(bool first, bool second, bool third, bool fourth)
		{
			return (string)HThOr5PTDYiXlSH8xCj6(first, second, third, fourth);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string BuildFifthKey(bool first, bool second, bool third, bool fourth)
		{
			return (string)ra5xASPTbLSh4PbcuWGg(first, second, third, fourth);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string BuildSixthKey(bool first, bool second, bool third, bool fourth)
		{
			return (string)Hy0rOAPTcvFq9NAa5ckM(first, second, third, fourth);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ColorToText(Color color)
		{
			// Each channel is formatted with the same lookup-provided format string before the
			// three strings are combined.
			return (string)fr91bhPTnrhrw9P4BeG3(color.R.ToString((string)I6K8THPTwYPrB4qbxGTG(424878)), color.G.ToString((string)I6K8THPTwYPrB4qbxGTG(424878)), color.B.ToString((string)I6K8THPTwYPrB4qbxGTG(424878)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Color TextToColor(object rgb)
		{
			// Reads three-character groups at offsets 0, 3 and 6, so this only reverses
			// ColorToText when each channel was written as exactly three characters.
			return umic5aPTCCvkaZVGJZu1(nBdWWSPTSxD0WNMWWonM(tdP4ZePTfUZmciJftWec(rgb, 0, 3)), nBdWWSPTSxD0WNMWWonM(tdP4ZePTfUZmciJftWec(rgb, 3, 3)), nBdWWSPTSxD0WNMWWonM(tdP4ZePTfUZmciJftWec(rgb, 6, 3)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Apply(object data, object inf)
		{
			// The arguments are forwarded in reverse order, inf first and then data, followed by
			// two zeros.
			f3m0WhPTADe0AmVYpbSW(inf, data, 0, 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsValidKey(object key, bool checkFirst, bool checkSecond, bool checkThird, bool checkFourth)
		{
			if (key == null)
			{
				return false;
			}
			// Removing the separator means a key with or without dashes reduces to the same text;
			// for example, five dashed groups of four become 20 characters.
			string text = (string)fCiP6VPTl7qRQDNWl3HC(vmMSPHPToMcLcVjBjSBN(cYGXZ6PTOFGHarM6gvSv(key), I6K8THPTwYPrB4qbxGTG(53716), ""));
			// Checks below read only characters 0 through 15, so this guard ensures all four
			// slices exist; the fifth group is never compared.
			if (ebl2IGPTNkfRGgSYsrnW(text) < 16)
			{
				return false;
			}
			NO1gHUPTvRqSEN90NF1w();
			// The first and third groups fail when their helper returns true, while the second and
			// fourth fail when theirs returns false.
			if (checkFirst && RiDJ1FPTTuTkQxpcr415(tdP4ZePTfUZmciJftWec(text, 0, 4), firstSegment))
			{
				return false;
			}
			if (checkSecond && !jxpSpFPT2sKuPFMnouLG(secondSegment, tdP4ZePTfUZmciJftWec(text, 4, 4)))
			{
				return false;
			}
			if (checkThird && RiDJ1FPTTuTkQxpcr415(tdP4ZePTfUZmciJftWec(text, 8, 4), thirdSegment))
			{
				return false;
			}
			if (checkFourth && !jxpSpFPT2sKuPFMnouLG(fourthSegment, tdP4ZePTfUZmciJftWec(text, 12, 4)))
			{
				return false;
			}
			// Reached when every enabled check passed; with all four flags false, any non-null key
			// of 16 or more characters passes.
			return true;
		}
	}
}
}
