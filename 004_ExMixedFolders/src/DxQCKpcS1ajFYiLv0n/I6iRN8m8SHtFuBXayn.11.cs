/*
 * Loads a large set of fields on the nested class from three named sections of the object passed
 * in, all within one method. Each section is fetched from b by key and held in the local section,
 * then queried entry by entry. Entries are converted to bool, to numbers, to two dates or to an
 * enum value, and the rest are stored as returned. Most reads check that the entry is present,
 * convert it, and fall back to a fixed default both when it is absent and when conversion throws,
 * so a bad entry does not stop the load. A few reads have no try, and a throw from one of them
 * leaves the method with every later field untouched.
 */
using System;
using System.Runtime.CompilerServices;

namespace DxQCKpcS1ajFYiLv0n
{
    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        internal sealed partial class lCahG59Y9oa7WoK0LOS
        {
            /// <summary>
            /// Fills this object's fields from b in one pass and returns nothing, so callers see
            /// the result only through the fields. NoInlining tells the JIT to keep this as a
            /// separate call rather than copy its body into callers. Calling it again re-reads
            /// every entry. Fields whose read has an empty catch or no else branch keep the value
            /// from before the call when their entry is missing or will not convert.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void jfyXDPdapF2(s9ue2S9ajEdrRyJWkD3 b)
            {
                // Reassigned twice further down, so this one local refers to three different
                // sections in turn, and each entry is read from whichever section was fetched most
                // recently above it.
                rGthbP9yNKimBXKTuUf section;
                string pairText;
                string[] pairs;
                // The date parts are cut out as text so that year, month and day can each be
                // converted to a number before the DateTime is built. They start as null because
                // they are only set inside the guarded date blocks near the end.
                string startYear = null, startMonth = null, startDay = null;
                string endYear = null, endMonth = null, endDay = null;

                // First section. Every entry read before the next reassignment of section comes
                // from here. Keys for P0biQ2PmrXNq5ZYgBC3M and e8FWo2Pm7JebgFT40Wpc are produced
                // by lndatfPixnxlhi57U0sa from a number, and the same pattern supplies every key
                // below.
                section = (rGthbP9yNKimBXKTuUf)P0biQ2PmrXNq5ZYgBC3M(GX6juSPmB9lEPGTdNOx5(b), lndatfPixnxlhi57U0sa(429028));
                // Read without a presence check or a try. If TbkyTVPmn1acY3Z9jvtH throws for this
                // entry, the exception leaves the method before any other field is set.
                EIfXDjQwQqp = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429064)));

                // This is the usual shape. A present entry is converted to bool, and an absent one
                // gets false. The catch also gives false, so a value that will not convert ends up
                // the same as no value at all.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429232)) != null)
                        WlRXDZJqmMG = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429232)));
                    else
                        WlRXDZJqmMG = false;
                }
                catch
                {
                    WlRXDZJqmMG = false;
                }
                // Same shape as the block above. Absence and a failed conversion both give false.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429264)) != null)
                        lCcXDfV8J99 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429264)));
                    else
                        lCcXDfV8J99 = false;
                }
                catch
                {
                    lCcXDfV8J99 = false;
                }
                // Same shape, but the default is true. The option stays on unless the entry is
                // present and converts to false.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429126)) != null)
                        SVPXDcHh8ys = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429126)));
                    else
                        SVPXDcHh8ys = true;
                }
                catch
                {
                    SVPXDcHh8ys = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429182)) != null)
                        Tk1XDgtmEon = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429182)));
                    else
                        Tk1XDgtmEon = false;
                }
                catch
                {
                    Tk1XDgtmEon = false;
                }

                // Cleared to an empty string on every call. No entry is looked up for it in this
                // method.
                PHXXDuwXda0 = "";

                // Text entries follow the same shape with an empty string as the fallback. The
                // next three fields therefore hold an empty string rather than null when the entry
                // is absent or the lookup throws.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429340)) != null)
                        RQAXD9rSKvE = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429340));
                    else
                        RQAXD9rSKvE = "";
                }
                catch
                {
                    RQAXD9rSKvE = "";
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429360)) != null)
                        Y83XD0BW4Fa = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429360));
                    else
                        Y83XD0BW4Fa = "";
                }
                catch
                {
                    Y83XD0BW4Fa = "";
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429380)) != null)
                        sAZXDKqXYcZ = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429380));
                    else
                        sAZXDKqXYcZ = "";
                }
                catch
                {
                    sAZXDKqXYcZ = "";
                }

                // These two reads have no try. An absent entry still gives false, but a present
                // value whose conversion throws ends the whole method here.
                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429556)) != null)
                    MRiXDB59VWp = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429556)));
                else
                    MRiXDB59VWp = false;

                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429598)) != null)
                    MQ1XDmqGsGl = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429598)));
                else
                    MQ1XDmqGsGl = false;

                // The catch is empty. Unlike most neighbouring reads, a present value that fails
                // to convert leaves xvWXDkOte4J with whatever it held before this call instead of
                // resetting it to true.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429638)) != null)
                        xvWXDkOte4J = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429638)));
                    else
                        xvWXDkOte4J = true;
                }
                catch
                {
                }
                // Also an empty catch, so a failed conversion keeps the earlier value of
                // VgfXDb51CZx.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429682)) != null)
                        VgfXDb51CZx = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429682)));
                    else
                        VgfXDb51CZx = false;
                }
                catch
                {
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429720)) != null)
                        o1CXD4sqZKt = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429720)));
                    else
                        o1CXD4sqZKt = false;
                }
                catch
                {
                    o1CXD4sqZKt = false;
                }
                // Empty catch again. Absence gives true, and a conversion failure keeps the
                // previous value.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429794)) != null)
                        FsqXDWqDFad = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429794)));
                    else
                        FsqXDWqDFad = true;
                }
                catch
                {
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429844)) != null)
                        jiBXDEJClc1 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429844)));
                    else
                        jiBXDEJClc1 = false;
                }
                catch
                {
                    jiBXDEJClc1 = false;
                }
                // Defaults to true both when the entry is absent and when conversion throws.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429882)) != null)
                        nt5XD2IfmGr = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429882)));
                    else
                        nt5XD2IfmGr = true;
                }
                catch
                {
                    nt5XD2IfmGr = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429928)) != null)
                        BTdXDV3pgUB = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429928)));
                    else
                        BTdXDV3pgUB = false;
                }
                catch
                {
                    BTdXDV3pgUB = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429964)) != null)
                        ae6XDvaeIDA = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(429964)));
                    else
                        ae6XDvaeIDA = false;
                }
                catch
                {
                    ae6XDvaeIDA = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430002)) != null)
                        wf9XD82ch2H = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430002)));
                    else
                        wf9XD82ch2H = false;
                }
                catch
                {
                    wf9XD82ch2H = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430048)) != null)
                        FavXDAnp97y = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430048)));
                    else
                        FavXDAnp97y = false;
                }
                catch
                {
                    FavXDAnp97y = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430086)) != null)
                        a5xXDpskrHE = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430086)));
                    else
                        a5xXDpskrHE = false;
                }
                catch
                {
                    a5xXDpskrHE = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430122)) != null)
                        reDXDyh3o7k = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430122)));
                    else
                        reDXDyh3o7k = false;
                }
                catch
                {
                    reDXDyh3o7k = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430164)) != null)
                        uPqXD5dIdrZ = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430164)));
                    else
                        uPqXD5dIdrZ = false;
                }
                catch
                {
                    uPqXD5dIdrZ = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430202)) != null)
                        HlKXDeVBOB7 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430202)));
                    else
                        HlKXDeVBOB7 = false;
                }
                catch
                {
                    HlKXDeVBOB7 = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430246)) != null)
                        bSgXDrDwmQb = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430246)));
                    else
                        bSgXDrDwmQb = false;
                }
                catch
                {
                    bSgXDrDwmQb = false;
                }
                // Both this field and the next default to true when their entry is absent or does
                // not convert.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430278)) != null)
                        JpZXD34lAhp = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430278)));
                    else
                        JpZXD34lAhp = true;
                }
                catch
                {
                    JpZXD34lAhp = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430310)) != null)
                        FaxXDOORdaj = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430310)));
                    else
                        FaxXDOORdaj = true;
                }
                catch
                {
                    FaxXDOORdaj = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430386)) != null)
                        qqvXDwgH5Ii = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430386)));
                    else
                        qqvXDwgH5Ii = false;
                }
                catch
                {
                    qqvXDwgH5Ii = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430450)) != null)
                        nPuXDsOGgqK = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430450)));
                    else
                        nPuXDsOGgqK = false;
                }
                catch
                {
                    nPuXDsOGgqK = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430500)) != null)
                        Wh2XDQJDYvc = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430500)));
                    else
                        Wh2XDQJDYvc = false;
                }
                catch
                {
                    Wh2XDQJDYvc = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430564)) != null)
                        nQOXDnrFdUj = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430564)));
                    else
                        nQOXDnrFdUj = false;
                }
                catch
                {
                    nQOXDnrFdUj = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430628)) != null)
                        tWUXDajIhTB = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430628)));
                    else
                        tWUXDajIhTB = false;
                }
                catch
                {
                    tWUXDajIhTB = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430698)) != null)
                        LDpXDdyGqdx = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430698)));
                    else
                        LDpXDdyGqdx = false;
                }
                catch
                {
                    LDpXDdyGqdx = false;
                }
                // Another true default for absence and failure alike.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430756)) != null)
                        KEQXDhl6qW3 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430756)));
                    else
                        KEQXDhl6qW3 = true;
                }
                catch
                {
                    KEQXDhl6qW3 = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430802)) != null)
                        zSFXD1gfR6O = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430802)));
                    else
                        zSFXD1gfR6O = false;
                }
                catch
                {
                    zSFXD1gfR6O = false;
                }
                // Numeric entry converted with gTnMuePmSY6vIKlFs4FK. Absence and failure both give
                // 9.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430870)) != null)
                        KsXXDo3Rf63 = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430870)));
                    else
                        KsXXDo3Rf63 = 9;
                }
                catch
                {
                    KsXXDo3Rf63 = 9;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430950)) != null)
                        tRuXDCx7qt2 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(430950)));
                    else
                        tRuXDCx7qt2 = false;
                }
                catch
                {
                    tRuXDCx7qt2 = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431046)) != null)
                        ejpXDI00quZ = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431046)));
                    else
                        ejpXDI00quZ = false;
                }
                catch
                {
                    ejpXDI00quZ = false;
                }
                // Defaults to true for absence and failure.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431132)) != null)
                        TISXD6unhaX = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431132)));
                    else
                        TISXD6unhaX = true;
                }
                catch
                {
                    TISXD6unhaX = true;
                }
                // This read and the next default to true when absent. Their catches are empty, so
                // a conversion failure leaves each field unchanged.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431184)) != null)
                        anIXDGE0IGa = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431184)));
                    else
                        anIXDGE0IGa = true;
                }
                catch
                {
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431236)) != null)
                        PrNXDTnxrak = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431236)));
                    else
                        PrNXDTnxrak = true;
                }
                catch
                {
                }

                // No try. Absence gives true, but a conversion failure leaves the method at this
                // point.
                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431416)) != null)
                    NsXXDxosBqM = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431416)));
                else
                    NsXXDxosBqM = true;

                // These three are copied straight from the section with no default or check. Each
                // can therefore hold whatever the lookup returns for a missing entry, including
                // the null that the checks elsewhere test for.
                rZlXDU9GCos = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431508));
                CymX7PNqBF5 = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431578));
                eq2X7D3CHkx = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431658));

                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431698)) != null)
                        wCvX77DCp4m = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431698));
                    else
                        wCvX77DCp4m = "";
                }
                catch
                {
                    wCvX77DCp4m = "";
                }
                // Reads once and swaps a null for an empty string afterwards. The outcome is the
                // same as the check-then-read form above, with one lookup instead of two.
                try
                {
                    mO5X7XiPixl = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431632));
                    if (mO5X7XiPixl == null)
                        mO5X7XiPixl = "";
                }
                catch
                {
                    mO5X7XiPixl = "";
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432094)) != null)
                        LslX7lGUgB7 = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432094));
                    else
                        LslX7lGUgB7 = "";
                }
                catch
                {
                    LslX7lGUgB7 = "";
                }
                // The fallback text comes from lndatfPixnxlhi57U0sa rather than an empty string.
                // It is used both when the entry is absent and when the lookup throws. The next
                // block works the same way with its own fallback.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432122)) != null)
                        XsOX7tLpR6b = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432122));
                    else
                        XsOX7tLpR6b = lndatfPixnxlhi57U0sa(426766);
                }
                catch
                {
                    XsOX7tLpR6b = lndatfPixnxlhi57U0sa(426766);
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432156)) != null)
                        znvX7S6lwAY = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432156));
                    else
                        znvX7S6lwAY = lndatfPixnxlhi57U0sa(426870);
                }
                catch
                {
                    znvX7S6lwAY = lndatfPixnxlhi57U0sa(426870);
                }

                // Stored as returned, with no default and no try.
                WfTXDqYcTYy = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431738));

                // This read and the next replace a null result with an empty string, and use an
                // empty string when the lookup throws.
                try
                {
                    aANXDJkbWca = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431806));
                    if (aANXDJkbWca == null)
                        aANXDJkbWca = "";
                }
                catch
                {
                    aANXDJkbWca = "";
                }
                try
                {
                    bPHXDLyW3Qe = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431856));
                    if (bPHXDLyW3Qe == null)
                        bPHXDLyW3Qe = "";
                }
                catch
                {
                    bPHXDLyW3Qe = "";
                }

                // Unguarded bool conversion. A throw here skips everything after it, including the
                // pair list and both remaining sections.
                daeXDFX1eXp = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431930)));

                // The entry is converted only when it is present and LyWJMQPmH3RSQB1rWa6I gives
                // more than zero for it. Otherwise pRDXDMwYS2e is not assigned and keeps its
                // earlier value.
                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431990)) != null
                    && LyWJMQPmH3RSQB1rWa6I(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431990))) > 0)
                {
                    pRDXDMwYS2e = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(431990)));
                }

                // This entry is not stored in a field. It is handed, together with DagXDiHMdYj, to
                // NR75VyPmCkPP41yRUNkY.
                NR75VyPmCkPP41yRUNkY(DagXDiHMdYj, e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432030)));
                kf2XDzO885d = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432052));

                // This entry holds a flat list separated by '|' that is read as consecutive pairs.
                pairText = (string)e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432226));
                // The separator array has a single element, so only '|' splits the text.
                char[] separators = new char[1];
                separators[0] = '|';
                pairs = (string[])ELQ4DjPmAVBsEHeGgeUY(pairText, separators);

                // Items are taken two at a time: items 2i and 2i+1 form pair i. With "a|b|c|d|e"
                // the split gives 5 items, and 5 / 2 = 2 iterations, so (a,b) and (c,d) are added.
                // Integer division drops the trailing e. A split that yields a single item adds no
                // pairs.
                for (int index = 0; index < pairs.Length / 2; index++)
                {
                    // Both halves of each pair pass through omPYV6PmGJibfqn5d1TN twice, with the
                    // same two argument pairs and the inner call applied first. They are then
                    // added to t8qX76LcUyS in list order. Nothing here empties t8qX76LcUyS first,
                    // so entries already in it remain.
                    bVNyMLPmOcU53f80E9dB(t8qX76LcUyS,
                        omPYV6PmGJibfqn5d1TN(omPYV6PmGJibfqn5d1TN(pairs[index * 2], lndatfPixnxlhi57U0sa(432194), lndatfPixnxlhi57U0sa(31020)), lndatfPixnxlhi57U0sa(432210), lndatfPixnxlhi57U0sa(425706)),
                        omPYV6PmGJibfqn5d1TN(omPYV6PmGJibfqn5d1TN(pairs[index * 2 + 1], lndatfPixnxlhi57U0sa(432194), lndatfPixnxlhi57U0sa(31020)), lndatfPixnxlhi57U0sa(432210), lndatfPixnxlhi57U0sa(425706)));
                }

                // Unguarded bool read. A throw here stops the method before the second section is
                // fetched.
                PlHX7xqx8p1 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432284)));

                // Second section. Reads from here down to the next reassignment use it.
                section = (rGthbP9yNKimBXKTuUf)P0biQ2PmrXNq5ZYgBC3M(GX6juSPmB9lEPGTdNOx5(b), lndatfPixnxlhi57U0sa(432348));

                // Defaults to true for absence and failure.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433866)) != null)
                        GbAX7AtcJh6 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433866)));
                    else
                        GbAX7AtcJh6 = true;
                }
                catch
                {
                    GbAX7AtcJh6 = true;
                }
                // There is no else branch. When the entry is absent, aWTX7fs3Cuy keeps its prior
                // value, and only a throwing lookup sets it to an empty string.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433940)) != null)
                        aWTX7fs3Cuy = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433940));
                }
                catch
                {
                    aWTX7fs3Cuy = "";
                }

                // Unguarded bool read.
                v3NX7HiSDlk = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432378)));
                // C80X7jl8eiA is the shared fallback for the three fields set right after it. They
                // start equal to it, and each is overridden only when its own entry is present and
                // converts. This read must therefore stay ahead of those three blocks. For
                // example, with C80X7jl8eiA true and only WwiX7eVsjSI's entry present as false,
                // WwiX7eVsjSI ends false while gfFX7rTYw1T and UxiX75WaksG end true.
                C80X7jl8eiA = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432582)));
                WwiX7eVsjSI = C80X7jl8eiA;
                gfFX7rTYw1T = C80X7jl8eiA;
                UxiX75WaksG = C80X7jl8eiA;

                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432712)) != null)
                        WwiX7eVsjSI = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432712)));
                    else
                        WwiX7eVsjSI = C80X7jl8eiA;
                }
                catch
                {
                    WwiX7eVsjSI = C80X7jl8eiA;
                }
                // J2sX7Y9uYsJ sits between the dependent fields but does not use C80X7jl8eiA. It
                // has its own default of true.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432428)) != null)
                        J2sX7Y9uYsJ = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432428)));
                    else
                        J2sX7Y9uYsJ = true;
                }
                catch
                {
                    J2sX7Y9uYsJ = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432776)) != null)
                        gfFX7rTYw1T = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432776)));
                    else
                        gfFX7rTYw1T = C80X7jl8eiA;
                }
                catch
                {
                    gfFX7rTYw1T = C80X7jl8eiA;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432644)) != null)
                        UxiX75WaksG = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432644)));
                    else
                        UxiX75WaksG = C80X7jl8eiA;
                }
                catch
                {
                    UxiX75WaksG = C80X7jl8eiA;
                }
                // Defaults to true for absence and failure.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432842)) != null)
                        nm9X7c9lylD = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432842)));
                    else
                        nm9X7c9lylD = true;
                }
                catch
                {
                    nm9X7c9lylD = true;
                }

                // No try. Absence gives true, and a conversion failure ends the method.
                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432478)) != null)
                    auEX7RJWi8R = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432478)));
                else
                    auEX7RJWi8R = true;

                // Guarded, with true as the default for both absence and failure.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432530)) != null)
                        sAeX7Nu5Rer = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432530)));
                    else
                        sAeX7Nu5Rer = true;
                }
                catch
                {
                    sAeX7Nu5Rer = true;
                }

                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433186)) != null)
                    vcqX7gAN48o = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433186)));
                else
                    vcqX7gAN48o = false;

                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432928)) != null)
                    vcqX7gAN48o = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(432928)));
                else
                    vcqX7gAN48o = false;

                // Fixed to false on every call. No entry is read for it.
                RaTX7uKLgBU = false;

                // This and the next two reads have no try. Each gives false when absent, but a
                // conversion error in any of them ends the method.
                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434240)) != null)
                    FUdX7qM5QTf = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434240)));
                else
                    FUdX7qM5QTf = false;

                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434444)) != null)
                    pM9X7BCxGEM = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434444)));
                else
                    pM9X7BCxGEM = false;

                if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434290)) != null)
                    nurX7wZ06Yb = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434290)));
                else
                    nurX7wZ06Yb = false;

                // The entry is passed, together with the result of SHn5srPmlRfIBDbQAeHq, to
                // PjSuuEPmNno6jbIAs2sD, and the result is cast to piTaiM9ZcMO1XfnXoSE. With no
                // else and an empty catch, TB1X7F3FfSc changes only when the entry is present and
                // the conversion and cast succeed.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434344)) != null)
                        TB1X7F3FfSc = (Oy0Qwy9j5F59DxCigVU.piTaiM9ZcMO1XfnXoSE)PjSuuEPmNno6jbIAs2sD(SHn5srPmlRfIBDbQAeHq(B9RYm3PmotlUmI07uvmm(33555713)), e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434344)));
                }
                catch
                {
                }

                // Unguarded bool read. A throw stops the method before the remaining
                // second-section fields are set.
                zdvX7WnTbNZ = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433288)));

                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433030)) != null)
                        H2kX79ujGrf = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433030)));
                    else
                        H2kX79ujGrf = false;
                }
                catch
                {
                    H2kX79ujGrf = false;
                }
                // This read and the next two default to true for absence and failure alike.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433068)) != null)
                        kqgX70l7u3h = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433068)));
                    else
                        kqgX70l7u3h = true;
                }
                catch
                {
                    kqgX70l7u3h = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433106)) != null)
                        YggX7KO6ndK = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433106)));
                    else
                        YggX7KO6ndK = true;
                }
                catch
                {
                    YggX7KO6ndK = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433148)) != null)
                        LuoX7Gp3p4b = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433148)));
                    else
                        LuoX7Gp3p4b = true;
                }
                catch
                {
                    LuoX7Gp3p4b = true;
                }
                // The following blocks default to false, except the one for VJiX7oLfof9, which
                // defaults to true.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433336)) != null)
                        FIWX7UMO5JY = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433336)));
                    else
                        FIWX7UMO5JY = false;
                }
                catch
                {
                    FIWX7UMO5JY = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433392)) != null)
                        wJIX7kniLaQ = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433392)));
                    else
                        wJIX7kniLaQ = false;
                }
                catch
                {
                    wJIX7kniLaQ = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434026)) != null)
                        XE5X71HHS9i = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434026)));
                    else
                        XE5X71HHS9i = false;
                }
                catch
                {
                    XE5X71HHS9i = false;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434088)) != null)
                        VJiX7oLfof9 = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434088)));
                    else
                        VJiX7oLfof9 = true;
                }
                catch
                {
                    VJiX7oLfof9 = true;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434160)) != null)
                        KaTX7TYIhgC = TbkyTVPmn1acY3Z9jvtH(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434160)));
                    else
                        KaTX7TYIhgC = false;
                }
                catch
                {
                    KaTX7TYIhgC = false;
                }

                // Trial_Days is chosen only when AfEaaWPmvZKdbtllyHkS reports a match between the
                // entry and the reference text from lndatfPixnxlhi57U0sa. Every other result of
                // that comparison selects Runtime_Minutes.
                if (AfEaaWPmvZKdbtllyHkS(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433466)), lndatfPixnxlhi57U0sa(435434)))
                    a4ZX7EacXAL = Oy0Qwy9j5F59DxCigVU.piTaiM9ZcMO1XfnXoSE.Trial_Days;
                else
                    a4ZX7EacXAL = Oy0Qwy9j5F59DxCigVU.piTaiM9ZcMO1XfnXoSE.Runtime_Minutes;

                // Unguarded numeric read with no presence check. If the conversion throws, the
                // method ends here, before the two dates and the third section are read.
                YACX72CoH67 = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433510)));

                // Optional numeric reads. With no else and an empty catch, each field changes only
                // when its entry is present and converts, and otherwise keeps its earlier value.
                // The next two blocks behave the same.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434394)) != null)
                        FcdX7IS9Vun = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434394)));
                }
                catch
                {
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433554)) != null)
                        KCDX7V34ilQ = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433554)));
                }
                catch
                {
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433596)) != null)
                        wmJX7bqKLnv = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433596)));
                }
                catch
                {
                }
                // Unlike its neighbours, this read has an explicit fallback of -1 for both absence
                // and failure.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433648)) != null)
                        q7aX749jScI = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433648)));
                    else
                        q7aX749jScI = -1;
                }
                catch
                {
                    q7aX749jScI = -1;
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433716)) != null)
                        HapX7ve8snC = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433716)));
                }
                catch
                {
                }
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433764)) != null)
                        hQaX78FLKWL = gTnMuePmSY6vIKlFs4FK(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433764)));
                }
                catch
                {
                }
                // The entry is read as a compact date of eight characters. Characters 0-3 are the
                // year, 4-5 the month and 6-7 the day, each converted separately before building
                // the DateTime. If any step throws, for example on non-numeric text or a month of
                // 13 (the DateTime constructor rejects out-of-range parts), the empty catch leaves
                // PAHX7ZLSdII unchanged.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433822)) != null)
                    {
                        startYear = (string)l9PrZLPmTu2J4kD2i0D6(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433822)), 0, 4);
                        startMonth = (string)l9PrZLPmTu2J4kD2i0D6(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433822)), 4, 2);
                        startDay = (string)l9PrZLPmTu2J4kD2i0D6(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(433822)), 6, 2);
                        PAHX7ZLSdII = new DateTime(gTnMuePmSY6vIKlFs4FK(startYear), gTnMuePmSY6vIKlFs4FK(startMonth), gTnMuePmSY6vIKlFs4FK(startDay));
                    }
                }
                catch
                {
                }
                // Same layout and failure handling for the second date. The two dates are parsed
                // independently, so one can be set while the other keeps its old value, and
                // nothing here checks their order.
                try
                {
                    if (e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434508)) != null)
                    {
                        endYear = (string)l9PrZLPmTu2J4kD2i0D6(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434508)), 0, 4);
                        endMonth = (string)l9PrZLPmTu2J4kD2i0D6(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434508)), 4, 2);
                        endDay = (string)l9PrZLPmTu2J4kD2i0D6(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434508)), 6, 2);
                        fo8X7mw0Mha = new DateTime(gTnMuePmSY6vIKlFs4FK(endYear), gTnMuePmSY6vIKlFs4FK(endMonth), gTnMuePmSY6vIKlFs4FK(endDay));
                    }
                }
                catch
                {
                }

                // Third section. All remaining reads use it.
                section = (rGthbP9yNKimBXKTuUf)P0biQ2PmrXNq5ZYgBC3M(GX6juSPmB9lEPGTdNOx5(b), lndatfPixnxlhi57U0sa(434558));

                // Stored as returned, with no default and no try.
                UPfX7pHjS2b = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434576));

                // A null result or a throwing lookup both fall back to text from
                // lndatfPixnxlhi57U0sa.
                try
                {
                    wK3X7Jt6rON = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(435144));
                    if (wK3X7Jt6rON == null)
                        wK3X7Jt6rON = lndatfPixnxlhi57U0sa(428976);
                }
                catch
                {
                    wK3X7Jt6rON = lndatfPixnxlhi57U0sa(428976);
                }
                // A null result or a throwing lookup both give an empty string.
                try
                {
                    mrsX7y2NG16 = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434610));
                    if (mrsX7y2NG16 == null)
                        mrsX7y2NG16 = "";
                }
                catch
                {
                    mrsX7y2NG16 = "";
                }

                // Both stored as returned, with no default.
                VQKX73aQoW9 = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434652));
                tYcX7Ox8a0H = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434702));

                // Calling ToString on a null result throws inside the try, so an absent entry and
                // an empty one both leave Y6mX7sLFHEd as it was. Only non-empty text replaces it.
                try
                {
                    if (LyWJMQPmH3RSQB1rWa6I(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434742)).ToString()) > 0)
                        Y6mX7sLFHEd = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434742));
                }
                catch
                {
                }

                // Read before the next block because that block uses it as its fallback.
                ieqX7QrqsFZ = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434864));

                // There are three outcomes. Non-empty text is stored, and empty text leaves
                // hUJX7nWuV6f unchanged. A missing entry, whose ToString throws, copies
                // ieqX7QrqsFZ into it.
                try
                {
                    if (LyWJMQPmH3RSQB1rWa6I(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434916)).ToString()) > 0)
                        hUJX7nWuV6f = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434916));
                }
                catch
                {
                    hUJX7nWuV6f = ieqX7QrqsFZ;
                }
                // Same handling as Y6mX7sLFHEd: only non-empty text replaces j8tX7anSMeP, and an
                // absent or empty entry leaves it unchanged.
                try
                {
                    if (LyWJMQPmH3RSQB1rWa6I(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434964)).ToString()) > 0)
                        j8tX7anSMeP = e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(434964));
                }
                catch
                {
                }

                // The last two entries go through z7nZUdPm2VXlnexG9OOL with no guard. A throw from
                // either ends the method after all other fields have been read, and if the first
                // one throws, uo0X7hjcPN7 is not updated.
                DTHX7duGuU8 = z7nZUdPm2VXlnexG9OOL(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(435028)));
                uo0X7hjcPN7 = z7nZUdPm2VXlnexG9OOL(e8FWo2Pm7JebgFT40Wpc(section, lndatfPixnxlhi57U0sa(435088)));
            }
        }
    }
}
