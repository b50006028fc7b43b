/*
 * Unsigned multi-word integer helpers: multiplying by a single 32-bit word, greatest common
 * divisor, and modular inverse for a one-word or multi-word modulus, plus thin wrappers that cast
 * object arguments to the number type and forward to its operators. Numbers keep their word count
 * in cXBi8AWUj6 and their words, least significant first, in iBgiA89ila. The multi-word inverse
 * runs the extended Euclidean algorithm through DivideWithRemainder and RingDifference, and hands
 * one-word moduli to the word version. A separate method reads adapter data through
 * GetAdaptersInfo and joins formatted bytes into one string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DxQCKpcS1ajFYiLv0n
{
	internal sealed partial class I6iRN8m8SHtFuBXayn
	{
		private sealed partial class tVfbOy9klfJal0fAIIL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static HTgANL9lQv7NpnYkpML MultiplyByWord(object value, uint factor)
			{
				HTgANL9lQv7NpnYkpML number = (HTgANL9lQv7NpnYkpML)value;
				// The product gets one word more than the input to hold the final carry; for
				// example, one word 0xFFFFFFFF times 2 gives low word 0xFFFFFFFE and a top word of
				// 1.
				HTgANL9lQv7NpnYkpML product = new HTgANL9lQv7NpnYkpML(VQP7Wl99DCM1rUn2wNZ.Positive, number.cXBi8AWUj6 + 1u);
				uint index = 0u;
				ulong carry = 0ul;
				do
				{
					// The sum cannot overflow 64 bits: the word product is at most (2^32-1)^2, and
					// the carry left after the shift is below 2^32.
					carry += (ulong)number.iBgiA89ila[index] * factor;
					product.iBgiA89ila[index] = (uint)carry;
					carry >>= 32;
				}
				while (++index < number.cXBi8AWUj6);
				product.iBgiA89ila[index] = (uint)carry;
				Normalize(product);
				return product;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static HTgANL9lQv7NpnYkpML GreatestCommonDivisor(object first, object second)
			{
				HTgANL9lQv7NpnYkpML left = (HTgANL9lQv7NpnYkpML)first;
				HTgANL9lQv7NpnYkpML right = (HTgANL9lQv7NpnYkpML)second;
				HTgANL9lQv7NpnYkpML result = right;
				// Plain Euclid runs on full numbers until left fits in one word, and result keeps
				// the previous left, so when left reaches zero, result already holds the last
				// nonzero divisor, which is the answer.
				while (left.cXBi8AWUj6 > 1u)
				{
					result = left;
					left = (HTgANL9lQv7NpnYkpML)Modulus(right, left);
					right = result;
				}
				if (EqualsWord(left, 0u))
				{
					return result;
				}
				// Once left is a single word, right mod left also fits a word, so the rest runs as
				// binary GCD on uint values.
				uint divisor = left.iBgiA89ila[0];
				uint remainder = ModulusWord(right, divisor);
				int shift = 0;
				// Common factors of two are stripped and counted in shift, then restored by the
				// final left shift.
				while (((remainder | divisor) & 1u) == 0u)
				{
					remainder >>= 1;
					divisor >>= 1;
					shift++;
				}
				// Both values are made odd, and the larger is replaced by half their difference,
				// which is even. Example 12 and 18: shift 1 gives 6 and 9, 6 becomes 3, divisor
				// (9-3)>>1=3, remainder becomes 0, result 3<<1=6.
				while (remainder != 0u)
				{
					while ((remainder & 1u) == 0u)
					{
						remainder >>= 1;
					}
					while ((divisor & 1u) == 0u)
					{
						divisor >>= 1;
					}
					if (remainder >= divisor)
					{
						remainder = (remainder - divisor) >> 1;
					}
					else
					{
						divisor = (divisor - remainder) >> 1;
					}
				}
				return (HTgANL9lQv7NpnYkpML)FromUInt32(divisor << shift);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static uint ModInverse(object value, uint modulus)
			{
				// Extended Euclid on words keeps only the coefficients of value and alternates
				// which of upper and lower is reduced, so both coefficients stay non-negative. The
				// sign is settled by returning highCoefficient or modulus - lowCoefficient.
				// Example value 3, modulus 7: lowCoefficient becomes 2, upper becomes 1, and the
				// result is 5, since 3*5=15=1 mod 7.
				uint upper = modulus;
				uint lower = ModulusWord(value, modulus);
				uint lowCoefficient = 0u;
				uint highCoefficient = 1u;
				while (lower != 0u)
				{
					if (lower == 1u)
					{
						return highCoefficient;
					}
					lowCoefficient += upper / lower * highCoefficient;
					upper %= lower;
					if (upper == 0u)
					{
						break;
					}
					if (upper == 1u)
					{
						return modulus - lowCoefficient;
					}
					highCoefficient += lower / upper * lowCoefficient;
					lower %= upper;
				}
				// Reached when a remainder hits zero before one, meaning value and modulus share a
				// factor, so 0 signals that no inverse exists.
				return 0u;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public static HTgANL9lQv7NpnYkpML ModInverse(object value, object modulus)
			{
				HTgANL9lQv7NpnYkpML ringModulus = (HTgANL9lQv7NpnYkpML)modulus;
				// One-word moduli take the faster word routine.
				if (ringModulus.cXBi8AWUj6 == 1u)
				{
					return (HTgANL9lQv7NpnYkpML)FromUInt32(ModInverseWord(value, ringModulus.iBgiA89ila[0]));
				}
				HTgANL9lQv7NpnYkpML[] coefficients = new HTgANL9lQv7NpnYkpML[2];
				coefficients[0] = (HTgANL9lQv7NpnYkpML)FromInt32(0);
				coefficients[1] = (HTgANL9lQv7NpnYkpML)FromInt32(1);
				HTgANL9lQv7NpnYkpML[] quotients = new HTgANL9lQv7NpnYkpML[2];
				HTgANL9lQv7NpnYkpML[] remainders = new HTgANL9lQv7NpnYkpML[2];
				remainders[0] = (HTgANL9lQv7NpnYkpML)FromInt32(0);
				remainders[1] = (HTgANL9lQv7NpnYkpML)FromInt32(0);
				int step = 0;
				HTgANL9lQv7NpnYkpML dividend = ringModulus;
				HTgANL9lQv7NpnYkpML divisor = (HTgANL9lQv7NpnYkpML)value;
				OtwBNd9RraYRKAXgxOJ ring = new OtwBNd9RraYRKAXgxOJ(ringModulus);
				// Each pass divides and shifts the quotient and remainder into two-slot histories.
				// From the third pass on, the coefficient update uses the quotient from two
				// divisions back, so the coefficients lag the division by one step.
				while (NotEqualsWord(divisor, 0u))
				{
					if (step > 1)
					{
						HTgANL9lQv7NpnYkpML next = (HTgANL9lQv7NpnYkpML)RingDifference(ring, coefficients[0], Multiply(coefficients[1], quotients[0]));
						coefficients[0] = coefficients[1];
						coefficients[1] = next;
					}
					HTgANL9lQv7NpnYkpML[] division = (HTgANL9lQv7NpnYkpML[])DivideWithRemainder(dividend, divisor);
					quotients[0] = quotients[1];
					quotients[1] = division[0];
					remainders[0] = remainders[1];
					remainders[1] = division[1];
					dividend = divisor;
					divisor = division[1];
					step++;
				}
				// remainders[0] holds the last nonzero remainder, the gcd, which must be 1 for an
				// inverse to exist.
				if (NotEqualsWord(remainders[0], 1u))
				{
					throw new ArithmeticException((string)GetString(425596));
				}
				// One final update catches the lagging coefficients up. The difference is computed
				// by the ring object built on the modulus.
				return (HTgANL9lQv7NpnYkpML)RingDifference(ring, coefficients[0], Multiply(coefficients[1], quotients[0]));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public tVfbOy9klfJal0fAIIL()
			{
				EnsureInitialized();
				h8XdW1PEHrQo36Npud6m(this);
			}

			/// <summary>
			/// These wrappers take and return object and cast inside, so passing any other type
			/// throws InvalidCastException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void Normalize(object value) => ((HTgANL9lQv7NpnYkpML)value).GyWi2lSB6d();

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object FromUInt32(uint value)
			{
				return (HTgANL9lQv7NpnYkpML)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static VQP7Wl99DCM1rUn2wNZ Compare(object left, object right)
			{
				return RMUidW8Wb7(left, right);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object FromInt32(int value)
			{
				return (HTgANL9lQv7NpnYkpML)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object WordOperation(object value, uint word)
			{
				return MBaiCJZmXs(value, word);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ShiftLeft(object value, int shift)
			{
				return (HTgANL9lQv7NpnYkpML)value << shift;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ShiftRight(object value, int shift)
			{
				return (HTgANL9lQv7NpnYkpML)value >> shift;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object Modulus(object value, object divisor)
			{
				return (HTgANL9lQv7NpnYkpML)value % (HTgANL9lQv7NpnYkpML)divisor;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool EqualsWord(object value, uint word)
			{
				return (HTgANL9lQv7NpnYkpML)value == word;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static uint ModulusWord(object value, uint divisor)
			{
				return (HTgANL9lQv7NpnYkpML)value % divisor;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static uint ModInverseWord(object value, uint modulus)
			{
				return ModInverse(value, modulus);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object Multiply(object left, object right)
			{
				return (HTgANL9lQv7NpnYkpML)left * (HTgANL9lQv7NpnYkpML)right;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object RingDifference(object ring, object left, object right) => ((OtwBNd9RraYRKAXgxOJ)ring).GJTi5T5Ad1((HTgANL9lQv7NpnYkpML)left, (HTgANL9lQv7NpnYkpML)right);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object DivideWithRemainder(object dividend, object divisor)
			{
				return skMiTtET54(dividend, divisor);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool NotEqualsWord(object value, uint word)
			{
				return (HTgANL9lQv7NpnYkpML)value != word;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetString(int id)
			{
				return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void EnsureInitialized()
			{
				HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
			}
		}

		internal partial class EsJJen9QQjDoF4s1oGH
		{
			[global::System.Runtime.InteropServices.DllImport("iphlpapi.dll", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "GetAdaptersInfo", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
			public static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long size);

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string GetAdapterAddress()
			{
				string address = String.Empty;
				try
				{
					long size = ONnjlpPESpIFMJ7qb544(grbxJFPEnkshYB0FQOiu(sLFAn8PE7wdBjEfswwQs(33555680)));
					IntPtr buffer = oEwsdNPEC1eNneX7wqYw(new IntPtr(size));
					int result = GetAdaptersInfo(buffer, ref size);
					// When the first call reports code 111, the buffer is reallocated to the size
					// the call wrote back into size, and the call is repeated once.
					if (result == 111)
					{
						buffer = cfMxm9PEAk7HxwbmMM7n(buffer, new IntPtr(size));
						result = GetAdaptersInfo(buffer, ref size);
					}
					if (result == 0)
					{
						// Only the first record in the buffer is read. The first b0NzP0UmVY bytes
						// of JDEzXFAFXY are each formatted and appended in order.
						PKCbf39KShEqRGTTJY8 info = (PKCbf39KShEqRGTTJY8)nkvM4uPEOBBf58S3UJwk(buffer, grbxJFPEnkshYB0FQOiu(sLFAn8PE7wdBjEfswwQs(33555680)));
						for (int i = 0; i < info.b0NzP0UmVY; i++)
						{
							address = (string)r2Zmy3PElPuU59PniwtH(address, info.JDEzXFAFXY[i].ToString((string)r33OSSPEo62Z5U603NUD(424248)));
						}
					}
					Jx6cnFPENrZjxAKTGCAt(buffer);
				}
				catch
				{
				}
				// Any exception is swallowed, so a failure yields an empty or partly built string
				// rather than an error.
				if (Nik3LiPEvpFV41cEPcS9(address, string.Empty))
				{
					address = "";
				}
				return address;
			}
		}
	}
}
