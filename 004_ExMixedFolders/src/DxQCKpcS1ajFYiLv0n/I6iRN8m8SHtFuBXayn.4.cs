/*
 * Holds two nested helpers of I6iRN8m8SHtFuBXayn. CiIWKhzFHMJPRLraNM has one-line static wrappers
 * that take loosely typed object arguments, cast them to string, ArrayList, Encoding, Graphics or
 * System.Management types and make a single library call, or pass their arguments on to members of
 * other classes. Its management wrappers follow the library's order: GetInstances or searcher Get,
 * then GetEnumerator, MoveNext before each Current, property indexer, then Dispose.
 * VdT2Zs96TIaxu8n5iIj is an RSA subclass that keeps key parts as HTgANL9lQv7NpnYkpML values and
 * combines blocks exactly keySizeInBytes long with the public or private exponent and the modulus.
 * It checks a signature by applying the public exponent and parsing the resulting padded block
 * around an 18-byte stored prefix and a 16-byte hash, while the base EncryptValue and DecryptValue
 * entry points route into the same two block operations.
 */
using System.Security.Cryptography;

namespace DxQCKpcS1ajFYiLv0n
{
    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        internal partial class CiIWKhzFHMJPRLraNM
        {
            /// <summary>
            /// Throws ArgumentOutOfRangeException when startIndex or length is negative or
            /// startIndex + length runs past the end; for example ("abcdef", 2, 3) gives "cde".
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object tdP4ZePTfUZmciJftWec(object text, int startIndex, int length) => ((string)text).Substring(startIndex, length);
            /// <summary>
            /// A null element contributes nothing, so {"a", null, "b"} gives "ab"; a null array
            /// makes string.Concat throw ArgumentNullException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LZXyWOPTtFWOcOJucta3(object parts)
            {
                return string.Concat((string[])parts);
            }
            /// <summary>
            /// Returns a fixed true; the NoInlining attribute on this and every other wrapper here
            /// keeps the JIT from folding the call into its caller, so each stays a real call.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AToBIYPTgMHfF03lNMiN() => true;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool PXqYVgPTYx0NUkROLn5T() => false;
            /// <summary>
            /// This and the next four methods pass the four flags through in the same order to a
            /// different member of the outer class and return that member's result unchanged as
            /// object.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object rM3tAhPTM8x5qd3yT1d6(bool first, bool second, bool third, bool fourth)
            {
                return I6iRN8m8SHtFuBXayn.mLHxQ6TnhL(first, second, third, fourth);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object nEDOXgPThcS9gKSeAKH1(bool first, bool second, bool third, bool fourth)
            {
                return I6iRN8m8SHtFuBXayn.stcxnvZprH(first, second, third, fourth);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object HThOr5PTDYiXlSH8xCj6(bool first, bool second, bool third, bool fourth)
            {
                return I6iRN8m8SHtFuBXayn.dnWxdd222A(first, second, third, fourth);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ra5xASPTbLSh4PbcuWGg(bool first, bool second, bool third, bool fourth)
            {
                return I6iRN8m8SHtFuBXayn.x0KxhZSNKT(first, second, third, fourth);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Hy0rOAPTcvFq9NAa5ckM(bool first, bool second, bool third, bool fourth)
            {
                return I6iRN8m8SHtFuBXayn.Rigx1NyEa4(first, second, third, fourth);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void DnYXRZPTrg7lo09lRyQL()
            {
                HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
            }
            /// <summary>
            /// Null arguments are treated as empty strings, so (null, "x", null) gives "x".
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object fr91bhPTnrhrw9P4BeG3(object first, object second, object third)
            {
                return string.Concat((string)first, (string)second, (string)third);
            }
            /// <summary>
            /// Convert.ToByte parses a decimal string: "255" gives 255, "256" throws
            /// OverflowException, "ff" throws FormatException, and a null string gives 0.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static byte nBdWWSPTSxD0WNMWWonM(object text)
            {
                return System.Convert.ToByte((string)text);
            }
            /// <summary>
            /// The three-argument FromArgb sets alpha to 255; any component outside 0–255 throws
            /// ArgumentException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.Drawing.Color umic5aPTCCvkaZVGJZu1(int red, int green, int blue)
            {
                return System.Drawing.Color.FromArgb(red, green, blue);
            }
            /// <summary>
            /// The icon is drawn at its own size with its top-left corner at (x, y).
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void f3m0WhPTADe0AmVYpbSW(object graphics, object icon, int x, int y) => ((System.Drawing.Graphics)graphics).DrawIcon((System.Drawing.Icon)icon, x, y);
            /// <summary>
            /// ToUpper uses the current culture, so the same input can map differently under
            /// different locales.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object cYGXZ6PTOFGHarM6gvSv(object text) => ((string)text).ToUpper();
            /// <summary>
            /// Every occurrence is replaced; an empty oldValue throws ArgumentException, and a null
            /// newValue removes the matches.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object vmMSPHPToMcLcVjBjSBN(object text, object oldValue, object newValue) => ((string)text).Replace((string)oldValue, (string)newValue);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object fCiP6VPTl7qRQDNWl3HC(object text) => ((string)text).Trim();
            /// <summary>
            /// Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
            /// counts as 2.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ebl2IGPTNkfRGgSYsrnW(object text) => ((string)text).Length;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void NO1gHUPTvRqSEN90NF1w()
            {
                WEjMFHiGW9();
            }
            /// <summary>
            /// Casting to string selects string's value-based operator, so two separate instances
            /// with the same characters are not unequal, and null compared with null gives false
            /// here.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool RiDJ1FPTTuTkQxpcr415(object left, object right)
            {
                return (string)left != (string)right;
            }
            /// <summary>
            /// Contains scans the list linearly and matches with Equals, so boxed values compare by
            /// value.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool jxpSpFPT2sKuPFMnouLG(object list, object item) => ((System.Collections.ArrayList)list).Contains(item);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object X2TvugPTE5NuLYYqBjFV()
            {
                return System.Text.Encoding.Unicode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ITbkHkPTVVbkvh3GSAjn()
            {
                return I6iRN8m8SHtFuBXayn.fEOxJahEFr();
            }
            /// <summary>
            /// With the UTF-16 little-endian encoding from X2TvugPTE5NuLYYqBjFV, "AB" becomes the
            /// four bytes 41 00 42 00.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object yvEKGJPTkMNASqbqGn2I(object encoding, object text) => ((System.Text.Encoding)encoding).GetBytes((string)text);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object TGcsIGPTyStHBQtvuHTw(object value)
            {
                return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.pVyIxiSVCh(value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GvwvEYPTiRjwbYLBJc8M()
            {
                return I6iRN8m8SHtFuBXayn.wLoxImlu1G();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object os1MhLPTmgCi41qNar7D()
            {
                return I6iRN8m8SHtFuBXayn.EsJJen9QQjDoF4s1oGH.SmezGrG3pM();
            }
            /// <summary>
            /// ArrayList.Add returns the zero-based index where the item landed; duplicates are
            /// accepted, so the count grows on every call.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int u17vCtPTQvfbSa8En89v(object list, object item) => ((System.Collections.ArrayList)list).Add(item);
            /// <summary>
            /// Returns the class's instances as a collection that is walked through
            /// eQT1KwPTjkpHdfhri8tv.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object xI1NJvPTpIGCvWlkPbJQ(object managementClass) => ((System.Management.ManagementClass)managementClass).GetInstances();
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object eQT1KwPTjkpHdfhri8tv(object collection) => ((System.Management.ManagementObjectCollection)collection).GetEnumerator();
            /// <summary>
            /// Current is valid only after E6YpgtPTFxTuM6wy2sAv has returned true for this
            /// enumerator.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object VConhOPTa2VcIBEkkmxg(object enumerator) => ((System.Management.ManagementObjectCollection.ManagementObjectEnumerator)enumerator).Current;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object b6G3YGPTxS0CGyMFS9a6(object managementObject, object propertyName) => ((System.Management.ManagementBaseObject)managementObject)[(string)propertyName];
            /// <summary>
            /// Returns false once the collection is exhausted, which is the loop's stop signal.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool E6YpgtPTFxTuM6wy2sAv(object enumerator) => ((System.Management.ManagementObjectCollection.ManagementObjectEnumerator)enumerator).MoveNext();
            /// <summary>
            /// Used on management enumerators and collections once walking ends, so their resources
            /// are released.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void bh6EoPPTe5nNh6h4GIIA(object disposable) => ((System.IDisposable)disposable).Dispose();
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object tsyAYEPT5Q5tBwXI6fDC()
            {
                return I6iRN8m8SHtFuBXayn.XKhxL734hE();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object dJ0YjUPTZn5ZbiZb4tpw()
            {
                return I6iRN8m8SHtFuBXayn.gj8xCrNcrE();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object EygK9dPT4sCXUvdxPMmo()
            {
                return I6iRN8m8SHtFuBXayn.MokxT4xCh9();
            }
            /// <summary>
            /// Get runs the searcher's query and returns the matching objects as a collection
            /// walked like the one from GetInstances.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object y6XVn2PTz1fOpa3LwEKj(object searcher) => ((System.Management.ManagementObjectSearcher)searcher).Get();
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool xwJZYvP2Is7skM1vb5Ym(object left, object right)
            {
                return (string)left == (string)right;
            }
            /// <summary>
            /// An index outside 0 to Length - 1 throws IndexOutOfRangeException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static char hjehQIP2PI0mC5HQfcrH(object text, int index) => ((string)text)[index];
            /// <summary>
            /// Convert.ToChar accepts 0–65535, so 65 gives 'A', and a negative value or one above
            /// 65535 throws OverflowException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static char qdrF1eP21DMLADuwC0v9(int value)
            {
                return System.Convert.ToChar(value);
            }
        }

        internal partial class VdT2Zs96TIaxu8n5iIj : RSA
        {
            /// <summary>
            /// Read as a byte array of at least 18 bytes whenever xHXiROXDh6 runs, because
            /// RangesEqual compares its indices 0–17 against the block; it is static, so every
            /// instance checks against the same prefix.
            /// </summary>
            private static object fjsicJnxaA;
            /// <summary>
            /// Exact length every input block and signature must have; KeySize reports it times 8.
            /// </summary>
            private int keySizeInBytes;
            /// <summary>
            /// Public parts, wrapped from the imported arrays; the private parts below stay null
            /// when ImportParameters received no array for them.
            /// </summary>
            private object modulus;
            private object exponent;
            private object primeP;
            private object primeQ;
            private object exponentP;
            private object exponentQ;
            private object inverseQ;
            private object privateExponent;
            /// <summary>
            /// Without a size argument the block length is 128 bytes, so KeySize reports 1024.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public VdT2Zs96TIaxu8n5iIj()
            {
                sr0feHP26AahJZ8UyTH8();
                m410jyP2GHlCvRC7p2wA(this);
                keySizeInBytes = 128;
            }
            /// <summary>
            /// Integer division converts bits to bytes: 2048 gives 256, while 1020 gives 127 and
            /// KeySize then reports 1016; any value below 8 gives 0.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public VdT2Zs96TIaxu8n5iIj(int keySizeInBits)
            {
                sr0feHP26AahJZ8UyTH8();
                m410jyP2GHlCvRC7p2wA(this);
                keySizeInBytes = keySizeInBits / 8;
            }
            /// <summary>
            /// Modulus and Exponent are wrapped unconditionally. Each private part is wrapped only
            /// when CMmlOfP23WrLX3NAUboY against null is false, otherwise its field is set to null,
            /// so importing a public-only set leaves privateExponent null and brqiSYVoNV then
            /// throws.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void ImportParameters(RSAParameters parameters)
            {
                modulus = new HTgANL9lQv7NpnYkpML(parameters.Modulus);
                exponent = new HTgANL9lQv7NpnYkpML(parameters.Exponent);
                primeP = !CMmlOfP23WrLX3NAUboY(parameters.P, null) ? new HTgANL9lQv7NpnYkpML(parameters.P) : null;
                primeQ = !CMmlOfP23WrLX3NAUboY(parameters.Q, null) ? new HTgANL9lQv7NpnYkpML(parameters.Q) : null;
                exponentP = !CMmlOfP23WrLX3NAUboY(parameters.DP, null) ? new HTgANL9lQv7NpnYkpML(parameters.DP) : null;
                exponentQ = !CMmlOfP23WrLX3NAUboY(parameters.DQ, null) ? new HTgANL9lQv7NpnYkpML(parameters.DQ) : null;
                inverseQ = !CMmlOfP23WrLX3NAUboY(parameters.InverseQ, null) ? new HTgANL9lQv7NpnYkpML(parameters.InverseQ) : null;
                privateExponent = !CMmlOfP23WrLX3NAUboY(parameters.D, null) ? new HTgANL9lQv7NpnYkpML(parameters.D) : null;
            }
            /// <summary>
            /// With includePrivateParameters false, only Modulus and Exponent are filled and the
            /// private arrays keep the struct's default of null.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                RSAParameters parameters = default(RSAParameters);
                parameters.Modulus = (byte[])a1YQlTP20xrUUIasWQOq(modulus);
                parameters.Exponent = (byte[])a1YQlTP20xrUUIasWQOq(exponent);
                if (!includePrivateParameters)
                {
                    return parameters;
                }
                parameters.P = (byte[])a1YQlTP20xrUUIasWQOq(primeP);
                parameters.Q = (byte[])a1YQlTP20xrUUIasWQOq(primeQ);
                parameters.DP = (byte[])a1YQlTP20xrUUIasWQOq(exponentP);
                parameters.DQ = (byte[])a1YQlTP20xrUUIasWQOq(exponentQ);
                parameters.InverseQ = (byte[])a1YQlTP20xrUUIasWQOq(inverseQ);
                parameters.D = (byte[])a1YQlTP20xrUUIasWQOq(privateExponent);
                return parameters;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public byte[] mmritD3jlU(byte[] data)
            {
                // The length must match exactly, so a shorter input is rejected rather than
                // padded; for the default size this means exactly 128 bytes.
                if (data.Length != keySizeInBytes)
                {
                    throw new System.ArgumentException((string)CDtZ2ZP2RsASg1trGq57(425128));
                }
                // Checked before the value is built, so an instance that has had no import or has
                // been disposed throws here rather than later in the arithmetic.
                if (CMmlOfP23WrLX3NAUboY(modulus, null))
                {
                    throw new System.ArgumentException((string)CDtZ2ZP2RsASg1trGq57(425200));
                }
                HTgANL9lQv7NpnYkpML value = new HTgANL9lQv7NpnYkpML(data);
                // The block value is tested against the modulus by SMZ9BeP2dNfaRsiWUqMx before any
                // arithmetic, and a positive result throws.
                if (SMZ9BeP2dNfaRsiWUqMx(value, modulus))
                {
                    throw new System.ArgumentException((string)CDtZ2ZP2RsASg1trGq57(425226));
                }
                // Combines the value with the public exponent and the modulus, converts the result
                // to bytes and passes them with keySizeInBytes to XaLiYR5Ymv for the returned
                // array.
                value = (HTgANL9lQv7NpnYkpML)d8cTgvP2WDE2l8QNuZsr(value, exponent, modulus);
                byte[] result = (byte[])a1YQlTP20xrUUIasWQOq(value);
                return XaLiYR5Ymv(result, keySizeInBytes);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public byte[] brqiSYVoNV(byte[] data)
            {
                if (data.Length != keySizeInBytes)
                {
                    throw new System.ArgumentException((string)CDtZ2ZP2RsASg1trGq57(425128));
                }
                // Only the private exponent is tested here; the modulus is used below without its
                // own null check.
                if (CMmlOfP23WrLX3NAUboY(privateExponent, null))
                {
                    throw new System.ArgumentException((string)CDtZ2ZP2RsASg1trGq57(425272));
                }
                HTgANL9lQv7NpnYkpML value = new HTgANL9lQv7NpnYkpML(data);
                if (SMZ9BeP2dNfaRsiWUqMx(value, modulus))
                {
                    throw new System.ArgumentException((string)CDtZ2ZP2RsASg1trGq57(425226));
                }
                // Same steps as mmritD3jlU, but with privateExponent in place of the public
                // exponent.
                value = (HTgANL9lQv7NpnYkpML)d8cTgvP2WDE2l8QNuZsr(value, privateExponent, modulus);
                byte[] result = (byte[])a1YQlTP20xrUUIasWQOq(value);
                return XaLiYR5Ymv(result, keySizeInBytes);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool xHXiROXDh6(byte[] hash, byte[] signature)
            {
                // Checked here so that a wrong-length signature gives false instead of the
                // ArgumentException mmritD3jlU would throw; its other exceptions still pass
                // through.
                if (signature.Length != keySizeInBytes)
                {
                    return false;
                }
                byte[] block = mmritD3jlU(signature);
                // The block must start with the bytes 00 01 before any padding is read.
                if (block[0] != 0 || block[1] != 1)
                {
                    return false;
                }
                int length = block.Length;
                int index = 2;
                // Scans from index 2: each byte must be 255 until the first 0 separator, any other
                // value fails, and reaching the last byte without a separator fails.
                while (true)
                {
                    if (index >= length - 1)
                    {
                        return false;
                    }
                    byte padding = block[index];
                    if (padding == 0)
                    {
                        break;
                    }
                    if (padding != 255)
                    {
                        return false;
                    }
                    index++;
                }
                // Steps past the separator to the first byte of the trailing data.
                index++;
                // Exactly 34 bytes must follow the separator. For a 128-byte block that puts the
                // tail at 94–127, the separator at 93 and 91 bytes of 255 at indices 2–92.
                if (length - index != 34)
                {
                    return false;
                }
                // The tail's byte 13 must be 5; it is then overwritten with 0, so the prefix
                // comparison below sees 0 at that position instead of 5.
                if (block[index + 13] != 5)
                {
                    return false;
                }
                block[index + 13] = 0;
                // The first 18 tail bytes must equal the first 18 bytes of fjsicJnxaA.
                if (!RangesEqual(block, index, (byte[])fjsicJnxaA, 0, 18))
                {
                    return false;
                }
                // The last 16 tail bytes must equal hash[0..15]; a longer hash has its extra bytes
                // ignored, and a shorter one throws IndexOutOfRangeException.
                return RangesEqual(block, index + 18, hash, 0, 16);
            }
            /// <summary>
            /// Hashes data through uaQbo8P2KG0wFpniQGb4 and then applies the same block check, so
            /// its result rules and exceptions are those of xHXiROXDh6.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool QLliNRFeGj(byte[] data, byte[] signature)
            {
                byte[] hash = (byte[])uaQbo8P2KG0wFpniQGb4(data);
                return xHXiROXDh6(hash, signature);
            }
            /// <summary>
            /// The base RSA raw-value entry points route to the public-exponent and
            /// private-exponent block operations respectively, with the same length and key checks.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override byte[] EncryptValue(byte[] rgb) => mmritD3jlU(rgb);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override byte[] DecryptValue(byte[] rgb) => brqiSYVoNV(rgb);
            public override string KeyExchangeAlgorithm {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => (string)CDtZ2ZP2RsASg1trGq57(425314);
            }
            public override string SignatureAlgorithm {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => (string)CDtZ2ZP2RsASg1trGq57(425348);
            }
            /// <summary>
            /// The size is fixed when the instance is constructed: the getter derives it from
            /// keySizeInBytes, for example 128 bytes gives 1024, and the setter throws
            /// ArgumentException on every call.
            /// </summary>
            public override int KeySize {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => keySizeInBytes * 8;
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set => throw new System.ArgumentException();
            }
            /// <summary>
            /// Clears the eight key fields but keeps keySizeInBytes, so afterwards a correctly
            /// sized call to mmritD3jlU fails at its modulus check and brqiSYVoNV fails at its
            /// private-exponent check.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void Dispose(bool disposing)
            {
                privateExponent = null;
                inverseQ = null;
                exponentQ = null;
                exponentP = null;
                primeQ = null;
                primeP = null;
                exponent = null;
                modulus = null;
            }
            /// <summary>
            /// Compares count bytes pairwise from the two offsets and returns false at the first
            /// difference; count 0 returns true, and callers must ensure both ranges lie inside
            /// their arrays, since an index past the end throws IndexOutOfRangeException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private bool RangesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
            {
                for (int index = 0; index < count; index++)
                {
                    if (first[index + firstOffset] != second[index + secondOffset])
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
