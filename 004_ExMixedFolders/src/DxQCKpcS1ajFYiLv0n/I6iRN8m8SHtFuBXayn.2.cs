/*
 * Reads strings from the machine's WMI data through System.Management. Each getter caches its
 * result in a static field guarded by a static flag, so the work is not repeated once the flag is
 * set. Two getters search in two passes: objects from a first query are filtered by property tests
 * and their key property is collected, then objects from a second query are matched on another
 * property against those keys to find a usable value. Three getters walk the instances of one
 * management class and keep the first non-empty value that passes their checks. Query text, class
 * and property names, and fallback strings all come from hBcEK3PNVTfcpSLFNxhe by number, and
 * exceptions from the queries are caught inside each getter.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.ServiceModel;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;
using System.DirectoryServices;
using System.Resources;
using System.Windows.Forms;

namespace DxQCKpcS1ajFYiLv0n
{
	internal sealed partial class I6iRN8m8SHtFuBXayn
	{
		/// <summary>
		/// Returns the cached KAVMGcuUiI once iNAMUe9Acj is set, otherwise runs the two-pass search
		/// described below and returns the value it finds or an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetDriveSerialNumber()
		{
			if (iNAMUe9Acj)
			{
				return (string)KAVMGcuUiI;
			}
			// The flag is set before any query runs, so the search is not retried by this method
			// even when it finds nothing or throws.
			iNAMUe9Acj = true;
			try
			{
				System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
				System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher((string)hBcEK3PNVTfcpSLFNxhe(424444));
				System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(dvpZPtPvE5QgyUueQqGS(managementObjectSearcher));
				try
				{
					// First pass: an object is skipped if its key property or its 424392 property
					// is missing, if either l0ckOcPvkeldxj0XhHFN test on the 424392 text fails, or
					// if the optional 424348 property matches the 424526 string.
					while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator))
					{
						System.Management.ManagementObject managementObject = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator);
						if (MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424506)) == null)
						{
							continue;
						}
						if (MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424392)) == null)
						{
							continue;
						}
						if (!l0ckOcPvkeldxj0XhHFN(MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424392)).ToString(), hBcEK3PNVTfcpSLFNxhe(424422)))
						{
							continue;
						}
						if (!l0ckOcPvkeldxj0XhHFN(MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424392)).ToString(), hBcEK3PNVTfcpSLFNxhe(424432)))
						{
							continue;
						}
						if (MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424348)) != null && RP41SYPvN8FCi7v9a9ic(MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424348)).ToString(), hBcEK3PNVTfcpSLFNxhe(424526)))
						{
							continue;
						}
						object value = MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424560));
						// A value is accepted here only if it is non-null, not empty after
						// Ge19nHPvyMZ7VuiB9fjx, and its first character differs from the one
						// pvES21Pviy4gP7wwKrrs returns for 31; otherwise the object's key is kept
						// for the second pass.
						if (value != null && !RP41SYPvN8FCi7v9a9ic(Ge19nHPvyMZ7VuiB9fjx(value.ToString()), string.Empty) && ByLUJoPN4iI1O7st1tT6(value.ToString(), 0) != pvES21Pviy4gP7wwKrrs(31))
						{
							KAVMGcuUiI = Ge19nHPvyMZ7VuiB9fjx(value.ToString());
							return (string)KAVMGcuUiI;
						}
						xHKt3IPvmObUDRJd60k5(arrayList, MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424506)).ToString());
					}
				}
				finally
				{
					if (managementObjectEnumerator != null)
					{
						KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator);
					}
				}
				// Second pass: the second query's result collection is fetched once and enumerated
				// again for each collected key, in the order the keys were added.
				managementObjectSearcher = new System.Management.ManagementObjectSearcher((string)hBcEK3PNVTfcpSLFNxhe(424588));
				System.Management.ManagementObjectCollection managementObjectCollection = (System.Management.ManagementObjectCollection)dvpZPtPvE5QgyUueQqGS(managementObjectSearcher);
				System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)jKqjS4PvQYKiAYLlDVlP(arrayList);
				try
				{
					while (qBrJxAPvaN9aLbNfyIU2(enumerator))
					{
						string text = (string)MGJqSDPvpNiBC6Nvyj73(enumerator);
						System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator2 = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(managementObjectCollection);
						try
						{
							while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator2))
							{
								System.Management.ManagementObject managementObject2 = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator2);
								if (MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424658)) == null)
								{
									continue;
								}
								string tag = MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424658)).ToString();
								// Only objects whose 424658 property equals the current key are
								// considered, so keys with no matching object add nothing.
								if (!RP41SYPvN8FCi7v9a9ic(tag, text))
								{
									continue;
								}
								if (MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424560)) == null)
								{
									continue;
								}
								object value = MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424560));
								// A rejected value ends the search for this key only; the outer
								// loop moves on to the next key rather than to another matching
								// object.
								if (value == null || RP41SYPvN8FCi7v9a9ic(value.ToString(), string.Empty) || ByLUJoPN4iI1O7st1tT6(value.ToString(), 0) == pvES21Pviy4gP7wwKrrs(31))
								{
									break;
								}
								// The accepted value is passed through Ge19nHPvyMZ7VuiB9fjx and
								// then through luknbiPvjTXCOGjeGNFp with table string 8884 and an
								// empty string before it is cached.
								KAVMGcuUiI = luknbiPvjTXCOGjeGNFp(Ge19nHPvyMZ7VuiB9fjx(value.ToString()), hBcEK3PNVTfcpSLFNxhe(8884), "");
								return (string)KAVMGcuUiI;
							}
						}
						finally
						{
							if (managementObjectEnumerator2 != null)
							{
								KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator2);
							}
						}
					}
				}
				finally
				{
					// The ArrayList enumerator is disposed only if it implements IDisposable,
					// which the as check tests at run time.
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						KtrkJAPvYHJMEWVElRgM(disposable);
					}
				}
			}
			catch
			{
				// On any exception the cache becomes an empty string, and because the flag is
				// already set, later calls return that empty string.
				KAVMGcuUiI = "";
			}
			return "";
		}

		/// <summary>
		/// Computes aWlMkQF7KA once from ehm54GPvxaxXHtW42hEF. If that call throws, table string
		/// 424668 is cached instead, so after the first call this method itself never throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetSystemIdentifier()
		{
			if (!tflMbfAnsO)
			{
				tflMbfAnsO = true;
				try
				{
					aWlMkQF7KA = ehm54GPvxaxXHtW42hEF();
				}
				catch
				{
					aWlMkQF7KA = hBcEK3PNVTfcpSLFNxhe(424668);
				}
			}
			return (string)aWlMkQF7KA;
		}

		/// <summary>
		/// Runs the same two-pass search as the method above with its own flag and cache, but
		/// differs in three ways. Objects are not filtered on the 424348 property, every object
		/// passing the first filters adds its key without its value being checked, and the accepted
		/// value is returned after Ge19nHPvyMZ7VuiB9fjx alone, without the luknbiPvjTXCOGjeGNFp
		/// step.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetMediaSerialNumber()
		{
			if (xeEMWuYofb)
			{
				return (string)Yf6M4hP2nc;
			}
			xeEMWuYofb = true;
			try
			{
				System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
				// The query result is used only for this single enumeration, so no searcher
				// variable is kept.
				System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator2 = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(VexKZNPvFS4jZ25YkbEX(new System.Management.ManagementObjectSearcher((string)hBcEK3PNVTfcpSLFNxhe(424444))));
				try
				{
					while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator2))
					{
						System.Management.ManagementObject managementObject = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator2);
						if (MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424506)) == null)
						{
							continue;
						}
						if (MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424392)) == null)
						{
							continue;
						}
						if (!l0ckOcPvkeldxj0XhHFN(MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424392)).ToString(), hBcEK3PNVTfcpSLFNxhe(424422)))
						{
							continue;
						}
						if (!l0ckOcPvkeldxj0XhHFN(MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424392)).ToString(), hBcEK3PNVTfcpSLFNxhe(424432)))
						{
							continue;
						}
						xHKt3IPvmObUDRJd60k5(arrayList, MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424506)).ToString());
					}
				}
				finally
				{
					if (managementObjectEnumerator2 != null)
					{
						KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator2);
					}
				}
				System.Management.ManagementObjectCollection managementObjectCollection = (System.Management.ManagementObjectCollection)VexKZNPvFS4jZ25YkbEX(new System.Management.ManagementObjectSearcher((string)hBcEK3PNVTfcpSLFNxhe(424588)));
				System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)jKqjS4PvQYKiAYLlDVlP(arrayList);
				try
				{
					while (qBrJxAPvaN9aLbNfyIU2(enumerator))
					{
						string text = (string)MGJqSDPvpNiBC6Nvyj73(enumerator);
						System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(managementObjectCollection);
						try
						{
							while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator))
							{
								System.Management.ManagementObject managementObject2 = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator);
								if (MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424658)) == null)
								{
									continue;
								}
								if (!RP41SYPvN8FCi7v9a9ic(MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424658)).ToString(), text))
								{
									continue;
								}
								if (MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424560)) == null)
								{
									continue;
								}
								object value = MxaAMKPvV9v2MugyTVg9(managementObject2, hBcEK3PNVTfcpSLFNxhe(424560));
								// As in the other search, an empty value or one starting with the
								// rejected character stops the scan for the current key and moves
								// on to the next key.
								if (value == null || RP41SYPvN8FCi7v9a9ic(value.ToString(), string.Empty) || ByLUJoPN4iI1O7st1tT6(value.ToString(), 0) == pvES21Pviy4gP7wwKrrs(31))
								{
									break;
								}
								Yf6M4hP2nc = Ge19nHPvyMZ7VuiB9fjx(value.ToString());
								return (string)Yf6M4hP2nc;
							}
						}
						finally
						{
							if (managementObjectEnumerator != null)
							{
								KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator);
							}
						}
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						KtrkJAPvYHJMEWVElRgM(disposable);
					}
				}
			}
			catch
			{
				Yf6M4hP2nc = "";
			}
			return "";
		}

		/// <summary>
		/// Walks the instances of management class 424166 and caches the first non-empty 424222
		/// property value in ToIME0rnd6. Unlike the two search methods, the flag is set only after
		/// the attempt, yet it is set whether or not the attempt threw.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetProcessorId()
		{
			if (!b6IM2u7JMM)
			{
				try
				{
					string text = string.Empty;
					System.Management.ManagementClass managementClass = new System.Management.ManagementClass((string)hBcEK3PNVTfcpSLFNxhe(424166));
					System.Management.ManagementObjectCollection managementObjectCollection = (System.Management.ManagementObjectCollection)I4X44OPvUhU6Ogb5qIoS(managementClass);
					System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(managementObjectCollection);
					try
					{
						while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator))
						{
							System.Management.ManagementObject managementObject = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator);
							if (RP41SYPvN8FCi7v9a9ic(text, string.Empty))
							{
								try
								{
									// If reading the property of one instance throws, the inner
									// catch swallows it and the next instance is tried, leaving
									// text empty.
									text = HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(managementObject), hBcEK3PNVTfcpSLFNxhe(424222))).ToString();
									// xBXeCLPNkkBojK0aXbAs returning nonzero ends the walk. A zero
									// result resets text so the next instance is tried, and if no
									// instance qualifies the cache is left as an empty string.
									if (xBXeCLPNkkBojK0aXbAs(text) != 0)
									{
										break;
									}
									text = string.Empty;
								}
								catch
								{
								}
							}
						}
					}
					finally
					{
						if (managementObjectEnumerator != null)
						{
							KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator);
						}
					}
					// This assignment is skipped when the class query itself throws, so the cache
					// then keeps whatever value it held before.
					ToIME0rnd6 = text;
				}
				catch
				{
				}
				b6IM2u7JMM = true;
			}
			if (RP41SYPvN8FCi7v9a9ic(ToIME0rnd6, string.Empty))
			{
				ToIME0rnd6 = "";
			}
			return (string)ToIME0rnd6;
		}

		/// <summary>
		/// Same walk as the method above, over management class 424702 and its 424560 property,
		/// cached in CmeMV6Drla under flag CFDMvEAEfL.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetBoardSerialNumber()
		{
			if (!CFDMvEAEfL)
			{
				string text = string.Empty;
				try
				{
					if (RP41SYPvN8FCi7v9a9ic(text, string.Empty))
					{
						System.Management.ManagementClass managementClass = new System.Management.ManagementClass((string)hBcEK3PNVTfcpSLFNxhe(424702));
						System.Management.ManagementObjectCollection managementObjectCollection = (System.Management.ManagementObjectCollection)I4X44OPvUhU6Ogb5qIoS(managementClass);
						System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(managementObjectCollection);
						try
						{
							while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator))
							{
								System.Management.ManagementObject managementObject = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator);
								if (RP41SYPvN8FCi7v9a9ic(text, string.Empty))
								{
									try
									{
										string text2 = HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(managementObject), hBcEK3PNVTfcpSLFNxhe(424560))).ToString();
										text = text2;
										if (xBXeCLPNkkBojK0aXbAs(text) != 0)
										{
											break;
										}
										text = string.Empty;
									}
									catch
									{
									}
								}
							}
						}
						finally
						{
							if (managementObjectEnumerator != null)
							{
								KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator);
							}
						}
					}
				}
				catch
				{
				}
				// The assignment sits outside the try, so even when the query throws, the cache
				// receives the text gathered so far, which is an empty string at that point.
				CmeMV6Drla = text;
				CFDMvEAEfL = true;
			}
			if (RP41SYPvN8FCi7v9a9ic(CmeMV6Drla, string.Empty))
			{
				CmeMV6Drla = "";
			}
			return (string)CmeMV6Drla;
		}

		/// <summary>
		/// Walks the instances of management class 424744 and caches in SduM8IdLLL the 424836 value
		/// of the first instance that qualifies, then sets UEVMAAeRxU.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetMacAddress()
		{
			if (!UEVMAAeRxU)
			{
				try
				{
					string text = string.Empty;
					System.Management.ManagementClass managementClass = new System.Management.ManagementClass((string)hBcEK3PNVTfcpSLFNxhe(424744));
					System.Management.ManagementObjectCollection managementObjectCollection = (System.Management.ManagementObjectCollection)I4X44OPvUhU6Ogb5qIoS(managementClass);
					System.Management.ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = (System.Management.ManagementObjectCollection.ManagementObjectEnumerator)Kh1sxNPvRy9T7l8258uE(managementObjectCollection);
					try
					{
						while (XEYRmaPvg8SLkiZopn6q(managementObjectEnumerator))
						{
							System.Management.ManagementObject managementObject = (System.Management.ManagementObject)DQNNYPPvBa3EKbxnF2PM(managementObjectEnumerator);
							if (!RP41SYPvN8FCi7v9a9ic(text, string.Empty))
							{
								break;
							}
							try
							{
								// An instance qualifies only if its 424814 property is present and
								// true and its 424836 property is present. A 424814 value that is
								// not a boolean throws on the cast, is caught below, and that
								// instance is skipped.
								if (MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424814)) != null
									&& (bool)MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424814))
									&& MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424836)) != null)
								{
									text = MxaAMKPvV9v2MugyTVg9(managementObject, hBcEK3PNVTfcpSLFNxhe(424836)).ToString();
									// If the value is empty after the luknbiPvjTXCOGjeGNFp step
									// with table string 38694, text stays empty and the walk
									// continues, so a later instance can still supply the result.
									text = (string)luknbiPvjTXCOGjeGNFp(text, hBcEK3PNVTfcpSLFNxhe(38694), "");
								}
							}
							catch
							{
							}
						}
					}
					finally
					{
						if (managementObjectEnumerator != null)
						{
							KtrkJAPvYHJMEWVElRgM(managementObjectEnumerator);
						}
					}
					// This assignment is reached only if the class query does not throw; otherwise
					// the cache keeps its earlier value.
					SduM8IdLLL = text;
				}
				catch
				{
				}
				UEVMAAeRxU = true;
			}
			if (RP41SYPvN8FCi7v9a9ic(SduM8IdLLL, string.Empty))
			{
				SduM8IdLLL = "";
			}
			return (string)SduM8IdLLL;
		}
	}
}
