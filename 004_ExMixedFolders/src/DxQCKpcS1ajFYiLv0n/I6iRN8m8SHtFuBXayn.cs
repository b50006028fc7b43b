/*
 * Turns files, strings and byte buffers into transformed byte arrays, and back, using a symmetric
 * algorithm in CBC mode. The constructor loads two key/IV string pairs, a default and an
 * alternate, from the string helper. The boolean `bCompression` argument on the public methods
 * does nothing but pick one of these pairs. The file readers load the whole file into a buffer and
 * then hand it to the stream-based methods. `D3XxGS0aBd` and `Fa1xUJKkEk` both pass `true`, so
 * text written by one is read by the other with the alternate pair.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;

namespace DxQCKpcS1ajFYiLv0n
{
	internal sealed partial class I6iRN8m8SHtFuBXayn
	{
		/// <summary>
		/// Filled once by the constructor; its length in characters becomes the key length in
		/// bytes, one byte per character.
		/// </summary>
		private string keyDefault;

		private string keyAlternate;

		/// <summary>
		/// Same as the keys: one IV byte per character, so its length must equal the block size of
		/// the algorithm the factory helper returns.
		/// </summary>
		private string ivDefault;

		private string ivAlternate;

		private static object hSHMu4qHJr;

		private static bool FctM9q4KkB;

		private static object uv5M0OOGbl;

		private static bool vAFMKbpldQ;

		private static object KAVMGcuUiI;

		private static bool iNAMUe9Acj;

		private static object aWlMkQF7KA;

		private static bool tflMbfAnsO;

		private static object Yf6M4hP2nc;

		private static bool xeEMWuYofb;

		private static object ToIME0rnd6;

		private static bool b6IM2u7JMM;

		private static object CmeMV6Drla;

		private static bool CFDMvEAEfL;

		private static object SduM8IdLLL;

		private static bool UEVMAAeRxU;

		private static object kJwMpEeLI4;

		private static bool HQ7MyMUjYs;

		private static object tqVM5UvOvI;

		private static bool R6uMemNFsh;

		private static object x2mMrtVFlg;

		private static bool HteM3Mr478;

		private static object aJsMOornID;

		private static bool KfLMsBCXuU;

		private static object MkHMQ0MwdD;

		private static bool lq0MnhU3Ci;

		private static object ka4MaUFscF;

		private static bool ttdMdxiCZy;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void jU0x0wjNrX()
		{
			// Goes on only when the length helper gives exactly 12 for the fetched string.
			string text = (string)hBcEK3PNVTfcpSLFNxhe(423694);
			if (xBXeCLPNkkBojK0aXbAs(text) != 12)
			{
				return;
			}
			text = (string)vPXRo9PNyYZ7DfFXuOnQ(text, hBcEK3PNVTfcpSLFNxhe(423746));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public I6iRN8m8SHtFuBXayn()
		{
			// Runs before any field is set, so it sees the key and IV fields still null.
			hP7jiIPNinxufi3Elde3();
			// All four fields hold empty strings until the helper-fetched values below replace
			// them.
			this.keyDefault = "";
			this.keyAlternate = "";
			this.ivDefault = "";
			this.ivAlternate = "";
			ryoAqCPNmCdBGOUyduIi(this);
			// Default and alternate pairs are loaded independently; swapping a key without its
			// matching IV leaves a mismatched pair.
			this.keyDefault = (string)hBcEK3PNVTfcpSLFNxhe(423752);
			this.ivDefault = (string)hBcEK3PNVTfcpSLFNxhe(423820);
			this.keyAlternate = (string)hBcEK3PNVTfcpSLFNxhe(423856);
			this.ivAlternate = (string)hBcEK3PNVTfcpSLFNxhe(423924);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] eM4xKt2pR9(string filePath, bool bCompression)
		{
			// FileShare.Read lets other readers keep the file open while it is loaded.
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			// The buffer is sized to the whole file, so memory use grows with file size.
			byte[] array = new byte[KhykxaPNQPhHgffgmVa2(fileStream)];
			IpwleqPNpGlAniGt4hYr(fileStream, array, 0, array.Length);
			MemoryStream memoryStream = new MemoryStream();
			// The file bytes are copied into a MemoryStream because zy2xbsNOTe takes a stream, not
			// an array.
			hhyowFPNj4kcUDGmmjTS(memoryStream, array, 0, array.Length);
			XGjyU0PNaJv9iGaUxydu(fileStream);
			return this.zy2xbsNOTe(memoryStream, bCompression);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void D3XxGS0aBd(string plainText, string filePath)
		{
			// The text becomes bytes through the helper-supplied object; Fa1xUJKkEk uses the same
			// object to turn bytes back into text, so both sides must keep it.
			byte[] array = (byte[])gCqa8ZPNFJXtXNNjEOTa(VhWEtiPNxETkiSWdVKoH(), plainText);
			MemoryStream memoryStream = new MemoryStream();
			hhyowFPNj4kcUDGmmjTS(memoryStream, array, 0, array.Length);
			// Always uses the alternate key/IV pair, whatever the caller wants.
			byte[] array2 = this.zy2xbsNOTe(memoryStream, true);
			// Called on a value derived from the target path, before the file is opened for
			// writing.
			MAnUAhPN5O4ho4KJ5AQp(qZFCctPNe5aBgqTpHlHO(filePath));
			// FileMode.Create truncates any existing file, so earlier content is replaced, not
			// appended to.
			FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
			hhyowFPNj4kcUDGmmjTS(fileStream, array2, 0, array2.Length);
			XGjyU0PNaJv9iGaUxydu(fileStream);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Fa1xUJKkEk(string filePath)
		{
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			byte[] array = new byte[KhykxaPNQPhHgffgmVa2(fileStream)];
			IpwleqPNpGlAniGt4hYr(fileStream, array, 0, array.Length);
			XGjyU0PNaJv9iGaUxydu(fileStream);
			MemoryStream memoryStream = new MemoryStream();
			hhyowFPNj4kcUDGmmjTS(memoryStream, array, 0, array.Length);
			// Passes `true` to match the alternate pair that D3XxGS0aBd writes with.
			byte[] array2 = this.qSIxVf6ylr(memoryStream, true);
			// If qSIxVf6ylr fails, it returns a single zero byte, and that one byte is what gets
			// turned into the returned string.
			return (string)K373RGPNZm6SyGWK843i(VhWEtiPNxETkiSWdVKoH(), array2, 0, array2.Length);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] k9fxkBgw1T(string filePath, byte[] passBytes)
		{
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			byte[] array = new byte[KhykxaPNQPhHgffgmVa2(fileStream)];
			IpwleqPNpGlAniGt4hYr(fileStream, array, 0, array.Length);
			XGjyU0PNaJv9iGaUxydu(fileStream);
			// Unlike the other file readers, this one hands the raw array and the caller's bytes
			// to OsAx8jb1S1 and skips the MemoryStream step.
			return OsAx8jb1S1(array, passBytes);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] zy2xbsNOTe(MemoryStream msInput, bool bCompression)
		{
			// Stays 0 through the whole method, so the logged number is always 0.
			int num = 0;
			try
			{
				string text = this.keyDefault;
				string text2 = this.ivDefault;
				// The flag only switches between the two stored pairs; nothing here compresses
				// data. For example, `false` uses keyDefault/ivDefault.
				if (bCompression)
				{
					text = this.keyAlternate;
					text2 = this.ivAlternate;
				}
				byte[] array = new byte[xBXeCLPNkkBojK0aXbAs(text)];
				int num2 = 0;
				// The length helper is called on every pass; with a 16-character key string, the
				// loop runs 16 times and fills array[0..15].
				while (num2 < xBXeCLPNkkBojK0aXbAs(text))
				{
					array[num2] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text, num2));
					num2++;
				}
				byte[] array2 = new byte[xBXeCLPNkkBojK0aXbAs(text2)];
				int num3 = 0;
				while (num3 < xBXeCLPNkkBojK0aXbAs(text2))
				{
					array2[num3] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text2, num3));
					num3++;
				}
				SymmetricAlgorithm symmetricAlgorithm = (SymmetricAlgorithm)gDWwO7PvI6OycpZ0WfrA();
				pjVOKgPvPwC39FirvquK(symmetricAlgorithm, CipherMode.CBC);
				// Key bytes go first and IV bytes second. If the helper rejects their sizes, the
				// catch below handles it.
				ICryptoTransform cryptoTransform = (ICryptoTransform)Wo3RoGPv1kN1I8CbxxqH(symmetricAlgorithm, array, array2);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
				// The input bytes are taken from the MemoryStream through the helper, so the
				// caller's stream is left for it to dispose.
				byte[] array3 = (byte[])HCRXJwPvslCR8a502Wus(msInput);
				hhyowFPNj4kcUDGmmjTS(cryptoStream, array3, 0, array3.Length);
				// Runs after the whole input is written and before the output buffer is read, so
				// the final block is in the result.
				ottcCqPv9d3kpkle46nu(cryptoStream);
				// Read before the closing helper runs on the memory stream below.
				byte[] result = (byte[])HCRXJwPvslCR8a502Wus(memoryStream);
				XGjyU0PNaJv9iGaUxydu(memoryStream);
				XGjyU0PNaJv9iGaUxydu(cryptoStream);
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					// Builds a message from the step number, a separator string and the exception
					// text. The inner try keeps a failure in logging from escaping.
					qIopFxPvGoDr1Xeq1fCX(Ap2j1wPv6mo10LapP447(hBcEK3PNVTfcpSLFNxhe(423960), num.ToString(), hBcEK3PNVTfcpSLFNxhe(8884), ex.ToString()));
				}
				catch
				{
				}
			}
			// Failure is reported as a one-element array holding 0, never as an exception, so
			// callers cannot tell it apart from a real one-byte result.
			byte[] array4 = new byte[1];
			return array4;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] qwax4gA1rU(byte[] ByteOutput, byte[] PassPhrase, byte[] SaltValue)
		{
			int num = 0;
			try
			{
				byte[] pinput = PassPhrase;
				byte[] pinput2 = SaltValue;
				SymmetricAlgorithm symmetricAlgorithm = (SymmetricAlgorithm)gDWwO7PvI6OycpZ0WfrA();
				pjVOKgPvPwC39FirvquK(symmetricAlgorithm, CipherMode.CBC);
				// SaltValue goes in the key slot and PassPhrase in the IV slot. The raw bytes are
				// used as given, with no derivation, so their lengths must already suit the
				// algorithm.
				ICryptoTransform cryptoTransform = (ICryptoTransform)Wo3RoGPv1kN1I8CbxxqH(symmetricAlgorithm, pinput2, pinput);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
				// The caller's array is written directly; no MemoryStream wrapper is needed here.
				byte[] array = ByteOutput;
				hhyowFPNj4kcUDGmmjTS(cryptoStream, array, 0, array.Length);
				ottcCqPv9d3kpkle46nu(cryptoStream);
				byte[] result = (byte[])HCRXJwPvslCR8a502Wus(memoryStream);
				XGjyU0PNaJv9iGaUxydu(memoryStream);
				XGjyU0PNaJv9iGaUxydu(cryptoStream);
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					qIopFxPvGoDr1Xeq1fCX(Ap2j1wPv6mo10LapP447(hBcEK3PNVTfcpSLFNxhe(423960), num.ToString(), hBcEK3PNVTfcpSLFNxhe(8884), ex.ToString()));
				}
				catch
				{
				}
			}
			byte[] array2 = new byte[1];
			return array2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] aNdxWgYy7X(byte[] ByteOutput, bool bCompression)
		{
			int num = 0;
			try
			{
				string text = this.keyDefault;
				string text2 = this.ivDefault;
				if (bCompression)
				{
					text = this.keyAlternate;
					text2 = this.ivAlternate;
				}
				byte[] array = new byte[xBXeCLPNkkBojK0aXbAs(text)];
				int num2 = 0;
				while (num2 < xBXeCLPNkkBojK0aXbAs(text))
				{
					array[num2] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text, num2));
					num2++;
				}
				byte[] array2 = new byte[xBXeCLPNkkBojK0aXbAs(text2)];
				int num3 = 0;
				while (num3 < xBXeCLPNkkBojK0aXbAs(text2))
				{
					array2[num3] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text2, num3));
					num3++;
				}
				SymmetricAlgorithm symmetricAlgorithm = (SymmetricAlgorithm)gDWwO7PvI6OycpZ0WfrA();
				pjVOKgPvPwC39FirvquK(symmetricAlgorithm, CipherMode.CBC);
				ICryptoTransform cryptoTransform = (ICryptoTransform)Wo3RoGPv1kN1I8CbxxqH(symmetricAlgorithm, array, array2);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
				byte[] array3 = ByteOutput;
				hhyowFPNj4kcUDGmmjTS(cryptoStream, array3, 0, array3.Length);
				ottcCqPv9d3kpkle46nu(cryptoStream);
				byte[] result = (byte[])HCRXJwPvslCR8a502Wus(memoryStream);
				XGjyU0PNaJv9iGaUxydu(memoryStream);
				XGjyU0PNaJv9iGaUxydu(cryptoStream);
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					qIopFxPvGoDr1Xeq1fCX(Ap2j1wPv6mo10LapP447(hBcEK3PNVTfcpSLFNxhe(423960), num.ToString(), hBcEK3PNVTfcpSLFNxhe(8884), ex.ToString()));
				}
				catch
				{
				}
			}
			byte[] array4 = new byte[1];
			return array4;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] xDUxEBpEgM(MemoryStream msInput, byte[] PassBytes, bool bCompression)
		{
			int num = 0;
			try
			{
				// Only the IV comes from the stored strings; the key is whatever the caller
				// supplies in PassBytes.
				string text = this.ivDefault;
				if (bCompression)
				{
					text = this.ivAlternate;
				}
				// PassBytes is used without copying or size checks, so its length decides the key
				// size.
				byte[] array = PassBytes;
				byte[] array2 = new byte[xBXeCLPNkkBojK0aXbAs(text)];
				int num2 = 0;
				while (num2 < xBXeCLPNkkBojK0aXbAs(text))
				{
					array2[num2] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text, num2));
					num2++;
				}
				SymmetricAlgorithm symmetricAlgorithm = (SymmetricAlgorithm)gDWwO7PvI6OycpZ0WfrA();
				pjVOKgPvPwC39FirvquK(symmetricAlgorithm, CipherMode.CBC);
				ICryptoTransform cryptoTransform = (ICryptoTransform)Wo3RoGPv1kN1I8CbxxqH(symmetricAlgorithm, array, array2);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
				byte[] array3 = (byte[])HCRXJwPvslCR8a502Wus(msInput);
				hhyowFPNj4kcUDGmmjTS(cryptoStream, array3, 0, array3.Length);
				ottcCqPv9d3kpkle46nu(cryptoStream);
				byte[] result = (byte[])HCRXJwPvslCR8a502Wus(memoryStream);
				XGjyU0PNaJv9iGaUxydu(memoryStream);
				XGjyU0PNaJv9iGaUxydu(cryptoStream);
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					qIopFxPvGoDr1Xeq1fCX(Ap2j1wPv6mo10LapP447(hBcEK3PNVTfcpSLFNxhe(423960), num.ToString(), hBcEK3PNVTfcpSLFNxhe(8884), ex.ToString()));
				}
				catch
				{
				}
			}
			byte[] array4 = new byte[1];
			return array4;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] Qg6x2IXp50(string filePath, bool bCompression)
		{
			// Mirrors eM4xKt2pR9 but ends in qSIxVf6ylr instead of zy2xbsNOTe.
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			byte[] array = new byte[KhykxaPNQPhHgffgmVa2(fileStream)];
			IpwleqPNpGlAniGt4hYr(fileStream, array, 0, array.Length);
			MemoryStream outputStream = new MemoryStream();
			// The stream is not rewound after writing; qSIxVf6ylr reads it through the buffer
			// helper, not by position.
			hhyowFPNj4kcUDGmmjTS(outputStream, array, 0, array.Length);
			XGjyU0PNaJv9iGaUxydu(fileStream);
			return this.qSIxVf6ylr(outputStream, bCompression);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] qSIxVf6ylr(MemoryStream msInput, bool bCompression)
		{
			try
			{
				string text = this.keyDefault;
				string text2 = this.ivDefault;
				// Key/IV selection matches zy2xbsNOTe exactly, so data must be read with the same
				// flag value it was written with.
				if (bCompression)
				{
					text = this.keyAlternate;
					text2 = this.ivAlternate;
				}
				byte[] array = new byte[xBXeCLPNkkBojK0aXbAs(text)];
				int num = 0;
				while (num < xBXeCLPNkkBojK0aXbAs(text))
				{
					array[num] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text, num));
					num++;
				}
				byte[] array2 = new byte[xBXeCLPNkkBojK0aXbAs(text2)];
				int num2 = 0;
				while (num2 < xBXeCLPNkkBojK0aXbAs(text2))
				{
					array2[num2] = Ho3BDYPNz0VbidBglAy4(ByLUJoPN4iI1O7st1tT6(text2, num2));
					num2++;
				}
				SymmetricAlgorithm symmetricAlgorithm = (SymmetricAlgorithm)gDWwO7PvI6OycpZ0WfrA();
				pjVOKgPvPwC39FirvquK(symmetricAlgorithm, CipherMode.CBC);
				// The transform comes from uwYrqIPvJLrQFygsQ9GQ, not the helper the other methods
				// use. This is the only difference from zy2xbsNOTe apart from error handling.
				ICryptoTransform cryptoTransform = (ICryptoTransform)uwYrqIPvJLrQFygsQ9GQ(symmetricAlgorithm, array, array2);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
				byte[] array3 = (byte[])HCRXJwPvslCR8a502Wus(msInput);
				hhyowFPNj4kcUDGmmjTS(cryptoStream, array3, 0, array3.Length);
				ottcCqPv9d3kpkle46nu(cryptoStream);
				byte[] result = (byte[])HCRXJwPvslCR8a502Wus(memoryStream);
				XGjyU0PNaJv9iGaUxydu(memoryStream);
				XGjyU0PNaJv9iGaUxydu(cryptoStream);
				return result;
			}
			catch
			{
			}
			byte[] array4 = new byte[1];
			return array4;
		}
	}
}
