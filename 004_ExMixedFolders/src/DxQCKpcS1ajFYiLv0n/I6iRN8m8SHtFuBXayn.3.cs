/*
 * Produces strings from Windows Management Instrumentation (WMI) queries and from helper calls of
 * this partial class. The flag-guarded accessors share one pattern: a static boolean marks whether
 * a static field is filled, the first call computes the value, sets the flag and stores the value,
 * and later calls return the field. Three readers have no flag; they enumerate every instance of a
 * management class on each call and return the first non-empty value of one property, or an empty
 * string. BQlxFDcV8n and wLoxImlu1G build their results from the same two helper values and the
 * same separator string.
 */
namespace DxQCKpcS1ajFYiLv0n
{
    using System.Management;
    using System.Runtime.CompilerServices;

    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        /// <summary>
        /// Computes its value once and caches it in kJwMpEeLI4. It uses the result of
        /// NmxsJAPvedOvKZsBE3sd unless xBXeCLPNkkBojK0aXbAs gives 0 for it; in that case it scans
        /// WMI instances for a value instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UUZxw0nvtg()
        {
            // HQ7MyMUjYs is set even when the body throws, so a failed first attempt is not
            // retried. In that case kJwMpEeLI4 keeps whatever it held before.
            if (!HQ7MyMUjYs)
            {
                try
                {
                    string str = (string) NmxsJAPvedOvKZsBE3sd();
                    if (xBXeCLPNkkBojK0aXbAs(str) == 0)
                    {
                        str = string.Empty;
                        // The WMI fallback starts from an empty str, so the loop below can tell
                        // when an instance has supplied a value.
                        ManagementClass managementClass = new ManagementClass((string) hBcEK3PNVTfcpSLFNxhe(424744));
                        ManagementObjectCollection instances = (ManagementObjectCollection) I4X44OPvUhU6Ogb5qIoS(managementClass);
                        ManagementObjectCollection.ManagementObjectEnumerator enumerator = (ManagementObjectCollection.ManagementObjectEnumerator) Kh1sxNPvRy9T7l8258uE(instances);
                        try
                        {
                            while (XEYRmaPvg8SLkiZopn6q(enumerator))
                            {
                                ManagementObject current = (ManagementObject) DQNNYPPvBa3EKbxnF2PM(enumerator);
                                // Ends the scan as soon as str stops matching string.Empty, so the
                                // first qualifying instance wins and later ones are not read.
                                if (!RP41SYPvN8FCi7v9a9ic(str, string.Empty))
                                {
                                    break;
                                }
                                // Failures from a single instance are swallowed, so one unreadable
                                // instance does not stop the scan.
                                try
                                {
                                    // An instance qualifies only when its first property is
                                    // present and casts to true, and its second property is
                                    // present with text for which xBXeCLPNkkBojK0aXbAs is above 0.
                                    // Each check fetches the property again.
                                    if (MxaAMKPvV9v2MugyTVg9(current, hBcEK3PNVTfcpSLFNxhe(424814)) != null
                                        && (bool) MxaAMKPvV9v2MugyTVg9(current, hBcEK3PNVTfcpSLFNxhe(424814))
                                        && MxaAMKPvV9v2MugyTVg9(current, hBcEK3PNVTfcpSLFNxhe(424836)) != null
                                        && xBXeCLPNkkBojK0aXbAs(MxaAMKPvV9v2MugyTVg9(current, hBcEK3PNVTfcpSLFNxhe(424836)).ToString()) > 0)
                                    {
                                        // The qualifying text goes through GAxkrgPvTF8fftnwCPcM,
                                        // then through luknbiPvjTXCOGjeGNFp with another looked-up
                                        // string and "". The result becomes str and ends the scan
                                        // on the next pass.
                                        str = (string) GAxkrgPvTF8fftnwCPcM(MxaAMKPvV9v2MugyTVg9(current, hBcEK3PNVTfcpSLFNxhe(424836)).ToString());
                                        str = (string) luknbiPvjTXCOGjeGNFp(str, hBcEK3PNVTfcpSLFNxhe(38694), "");
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        finally
                        {
                            // Runs in finally, so the enumerator is handed to KtrkJAPvYHJMEWVElRgM
                            // after a break, after the loop ends or after an exception.
                            if (enumerator != null)
                            {
                                KtrkJAPvYHJMEWVElRgM(enumerator);
                            }
                        }
                    }
                    // Reached only when nothing above threw, so a failure outside the per-instance
                    // catch leaves the cache untouched.
                    kJwMpEeLI4 = str;
                }
                catch
                {
                }
                HQ7MyMUjYs = true;
            }
            // Replaces a cached value that RP41SYPvN8FCi7v9a9ic matches with string.Empty by the
            // literal "" before returning. This check runs on every call, not only the first.
            if (RP41SYPvN8FCi7v9a9ic(kJwMpEeLI4, string.Empty))
            {
                kJwMpEeLI4 = "";
            }
            return (string) kJwMpEeLI4;
        }

        /// <summary>
        /// Computes a value once into tqVM5UvOvI and guards it with R6uMemNFsh. If the first
        /// attempt throws, the flag is still set, and later calls return the field's earlier
        /// content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string BQlxFDcV8n()
        {
            if (!R6uMemNFsh)
            {
                try
                {
                    // Passes three values to n2UNAqPvAMdKxe5Pwpg4: the YW1IkaPv5PVuq2f8TrKV
                    // result, the looked-up separator 53716 and the sKaCQLPvZWOcLUDTn0CA result.
                    tqVM5UvOvI = n2UNAqPvAMdKxe5Pwpg4(YW1IkaPv5PVuq2f8TrKV(), hBcEK3PNVTfcpSLFNxhe(53716), sKaCQLPvZWOcLUDTn0CA());
                }
                catch
                {
                }
                R6uMemNFsh = true;
            }
            if (RP41SYPvN8FCi7v9a9ic(tqVM5UvOvI, string.Empty))
            {
                tqVM5UvOvI = "";
            }
            return (string) tqVM5UvOvI;
        }

        /// <summary>
        /// Computes a value once into x2mMrtVFlg and guards it with HteM3Mr478, with the same
        /// swallow-and-mark behaviour as the accessor above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string wLoxImlu1G()
        {
            if (!HteM3Mr478)
            {
                try
                {
                    // Slots 0 to 2 hold the same three values BQlxFDcV8n combines. Slot 3 repeats
                    // the separator and slot 4 adds TDCLpxPv4WJxFN0g24N1. All five go to
                    // qmfqZLPvzeP9mcuy7fn1 as one array.
                    string[] parts = new string[5];
                    parts[0] = (string) YW1IkaPv5PVuq2f8TrKV();
                    parts[1] = (string) hBcEK3PNVTfcpSLFNxhe(53716);
                    parts[2] = (string) sKaCQLPvZWOcLUDTn0CA();
                    parts[3] = (string) hBcEK3PNVTfcpSLFNxhe(53716);
                    parts[4] = (string) TDCLpxPv4WJxFN0g24N1();
                    x2mMrtVFlg = qmfqZLPvzeP9mcuy7fn1(parts);
                }
                catch
                {
                }
                HteM3Mr478 = true;
            }
            if (RP41SYPvN8FCi7v9a9ic(x2mMrtVFlg, string.Empty))
            {
                x2mMrtVFlg = "";
            }
            return (string) x2mMrtVFlg;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string qHLx6VSPgG()
        {
            // The loop body runs at most once because it sets KfLMsBCXuU itself. With no try here,
            // an exception from jOSGMpPTIHOhB6xM4PeE leaves the flag false, so the next call tries
            // again.
            while (!KfLMsBCXuU)
            {
                aJsMOornID = jOSGMpPTIHOhB6xM4PeE();
                KfLMsBCXuU = true;
            }
            return (string) aJsMOornID;
        }

        /// <summary>
        /// Reads one property of class 424118 on every call, with no caching. It walks the
        /// instances through W20nLDPvqpAUXu89Rcx9, v2ojLZPv391HhBaWXt1S and HeVxuSPv0ATpMsw68TtQ
        /// and returns the first non-empty text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string cETxxPMqGF()
        {
            try
            {
                string propertyValue = string.Empty;
                ManagementClass managementClass = new ManagementClass((string) hBcEK3PNVTfcpSLFNxhe(424118));
                ManagementObjectCollection instances = (ManagementObjectCollection) I4X44OPvUhU6Ogb5qIoS(managementClass);
                ManagementObjectCollection.ManagementObjectEnumerator enumerator = (ManagementObjectCollection.ManagementObjectEnumerator) Kh1sxNPvRy9T7l8258uE(instances);
                try
                {
                    while (XEYRmaPvg8SLkiZopn6q(enumerator))
                    {
                        ManagementObject current = (ManagementObject) DQNNYPPvBa3EKbxnF2PM(enumerator);
                        try
                        {
                            // The value is taken only while propertyValue still matches
                            // string.Empty, so one found before an error in a later step is kept.
                            if (v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424860)) != null
                                && HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424860))) != null
                                && RP41SYPvN8FCi7v9a9ic(propertyValue, string.Empty))
                            {
                                propertyValue = HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424860))).ToString();
                                // A value for which xBXeCLPNkkBojK0aXbAs gives 0 is reset to
                                // string.Empty, so later instances are still tried instead of the
                                // scan stopping.
                                if (xBXeCLPNkkBojK0aXbAs(propertyValue) != 0)
                                {
                                    break;
                                }
                                propertyValue = string.Empty;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        KtrkJAPvYHJMEWVElRgM(enumerator);
                    }
                }
                // Covers the case where no instance yielded a value: the method then returns "".
                if (RP41SYPvN8FCi7v9a9ic(propertyValue, string.Empty))
                {
                    propertyValue = "";
                }
                return propertyValue;
            }
            catch
            {
                // Any failure outside the per-instance catch, such as creating the class or
                // getting its instances, yields "" instead of an exception.
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Sr2xMYo7et()
        {
            // Same run-once pattern as qHLx6VSPgG: an exception from M7crq2PTPD2ZuBm70oHv leaves
            // lq0MnhU3Ci false, so the next call retries.
            while (!lq0MnhU3Ci)
            {
                MkHMQ0MwdD = M7crq2PTPD2ZuBm70oHv();
                lq0MnhU3Ci = true;
            }
            return (string) MkHMQ0MwdD;
        }

        /// <summary>
        /// Same scan as cETxxPMqGF over class 424118, but it reads property 424034.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LPSxibFOSQ()
        {
            try
            {
                string propertyValue = string.Empty;
                ManagementClass managementClass = new ManagementClass((string) hBcEK3PNVTfcpSLFNxhe(424118));
                ManagementObjectCollection instances = (ManagementObjectCollection) I4X44OPvUhU6Ogb5qIoS(managementClass);
                ManagementObjectCollection.ManagementObjectEnumerator enumerator = (ManagementObjectCollection.ManagementObjectEnumerator) Kh1sxNPvRy9T7l8258uE(instances);
                try
                {
                    while (XEYRmaPvg8SLkiZopn6q(enumerator))
                    {
                        ManagementObject current = (ManagementObject) DQNNYPPvBa3EKbxnF2PM(enumerator);
                        try
                        {
                            // The loop breaks on a non-empty value, so this guard matters only if
                            // the length check threw after a value was assigned. The swallowed
                            // error then keeps that value and skips later instances.
                            if (RP41SYPvN8FCi7v9a9ic(propertyValue, string.Empty))
                            {
                                if (v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424034)) != null
                                    && HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424034))) != null)
                                {
                                    propertyValue = HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424034))).ToString();
                                    if (xBXeCLPNkkBojK0aXbAs(propertyValue) != 0)
                                    {
                                        break;
                                    }
                                    propertyValue = string.Empty;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        KtrkJAPvYHJMEWVElRgM(enumerator);
                    }
                }
                if (RP41SYPvN8FCi7v9a9ic(propertyValue, string.Empty))
                {
                    propertyValue = "";
                }
                return propertyValue;
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Dn4xzOBFve()
        {
            // Same run-once pattern: ka4MaUFscF is filled by ULWs3gPT1sCsWTSgW5Li on the first
            // successful call only.
            while (!ttdMdxiCZy)
            {
                ka4MaUFscF = ULWs3gPT1sCsWTSgW5Li();
                ttdMdxiCZy = true;
            }
            return (string) ka4MaUFscF;
        }

        /// <summary>
        /// Same scan again over class 424118, reading property 424560 and returning "" when no
        /// instance supplies text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string rF1MPswGpA()
        {
            try
            {
                string propertyValue = string.Empty;
                ManagementClass managementClass = new ManagementClass((string) hBcEK3PNVTfcpSLFNxhe(424118));
                ManagementObjectCollection instances = (ManagementObjectCollection) I4X44OPvUhU6Ogb5qIoS(managementClass);
                ManagementObjectCollection.ManagementObjectEnumerator enumerator = (ManagementObjectCollection.ManagementObjectEnumerator) Kh1sxNPvRy9T7l8258uE(instances);
                try
                {
                    while (XEYRmaPvg8SLkiZopn6q(enumerator))
                    {
                        ManagementObject current = (ManagementObject) DQNNYPPvBa3EKbxnF2PM(enumerator);
                        try
                        {
                            if (RP41SYPvN8FCi7v9a9ic(propertyValue, string.Empty))
                            {
                                if (v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424560)) != null
                                    && HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424560))) != null)
                                {
                                    propertyValue = HeVxuSPv0ATpMsw68TtQ(v2ojLZPv391HhBaWXt1S(W20nLDPvqpAUXu89Rcx9(current), hBcEK3PNVTfcpSLFNxhe(424560))).ToString();
                                    if (xBXeCLPNkkBojK0aXbAs(propertyValue) != 0)
                                    {
                                        break;
                                    }
                                    propertyValue = string.Empty;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        KtrkJAPvYHJMEWVElRgM(enumerator);
                    }
                }
                // An empty result after the scan is returned as "".
                if (RP41SYPvN8FCi7v9a9ic(propertyValue, string.Empty))
                {
                    propertyValue = "";
                }
                return propertyValue;
            }
            catch
            {
                return "";
            }
        }
    }
}
