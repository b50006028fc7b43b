/*
 * Turns stored bytes into an s9ue2S9ajEdrRyJWkD3 document and applies it to this instance; the
 * bytes are either read from a file or given as an array. Each byte-based load copies the input
 * into a MemoryStream and runs it through g3avYdPmiNDc5a8Khusf with a fresh outer-class instance.
 * The result is written into a second stream that is rewound to position 0, the document is built
 * from that stream, and it is passed to jfyXDPdapF2 or rKRXDXm6KMY. The signed route first opens
 * an envelope, checks its payload against its signature with the key held by keySource, and on
 * success reruns itself unsigned on the payload; a failed check, or any exception in the catching
 * wrappers, clears and replaces the key in DagXDiHMdYj. The two path-based loaders then rewrite
 * six string fields through cB0XXiqFAEQ with the path, and the static members at the end cast
 * their object arguments and forward them to framework or nested-type calls.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;

namespace DxQCKpcS1ajFYiLv0n
{
    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        internal sealed partial class lCahG59Y9oa7WoK0LOS
        {
            /// <summary>
            /// Loads from a file path through the codec route, applies the document with
            /// jfyXDPdapF2, then rewrites the string fields. Nothing here catches, so a missing
            /// file or a codec failure reaches the caller before any field is touched.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void xo9XD7lKIx2(string path)
            {
                System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                hoXhFXPmkAisqbjc6RgD(file, 0L);
                // The whole file is read into one array sized by what b7tZj1PmmIurWdNgvOSB returns
                // for the stream, so the entire contents are held in memory at once.
                byte[] raw = new byte[b7tZj1PmmIurWdNgvOSB(file)];
                voX3UlPmQMVhBQWpLCGd(file, raw, 0, raw.Length);
                JyFs1VPmYd8VErHCX5vd(file);

                System.IO.MemoryStream packed = new System.IO.MemoryStream();
                JIPnVRPmuFlDKGrKe9fK(packed, raw, 0, raw.Length);
                I6iRN8m8SHtFuBXayn codec = new I6iRN8m8SHtFuBXayn();
                // The codec output is cast to a byte array, so any other result type makes this
                // line throw InvalidCastException.
                byte[] unpacked = (byte[])g3avYdPmiNDc5a8Khusf(codec, packed, true);

                System.IO.MemoryStream content = new System.IO.MemoryStream(unpacked.Length);
                // MemoryStream.Write leaves the position at the end of the written data, so the
                // second rewind hands the document constructor the stream at its first byte.
                hoXhFXPmkAisqbjc6RgD(content, 0L);
                JIPnVRPmuFlDKGrKe9fK(content, unpacked, 0, unpacked.Length);
                hoXhFXPmkAisqbjc6RgD(content, 0L);
                I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3 document = new I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3((System.IO.Stream)content);
                JyFs1VPmYd8VErHCX5vd(content);
                jfyXDPdapF2(document);

                // Each of the six fields is passed with the path to cB0XXiqFAEQ only when
                // LyWJMQPmH3RSQB1rWa6I gives a positive value for it; otherwise it keeps what
                // jfyXDPdapF2 left. The same six checks are repeated in DIkXDY4Aken, so a change
                // to this list belongs in both.
                if (LyWJMQPmH3RSQB1rWa6I(eq2X7D3CHkx) > 0)
                {
                    eq2X7D3CHkx = cB0XXiqFAEQ(path, (string)eq2X7D3CHkx);
                }

                if (LyWJMQPmH3RSQB1rWa6I(PHXXDuwXda0) > 0)
                {
                    PHXXDuwXda0 = cB0XXiqFAEQ(path, (string)PHXXDuwXda0);
                }

                if (LyWJMQPmH3RSQB1rWa6I(RQAXD9rSKvE) > 0)
                {
                    RQAXD9rSKvE = cB0XXiqFAEQ(path, (string)RQAXD9rSKvE);
                }

                if (LyWJMQPmH3RSQB1rWa6I(Y83XD0BW4Fa) > 0)
                {
                    Y83XD0BW4Fa = cB0XXiqFAEQ(path, (string)Y83XD0BW4Fa);
                }

                if (LyWJMQPmH3RSQB1rWa6I(WfTXDqYcTYy) > 0)
                {
                    WfTXDqYcTYy = cB0XXiqFAEQ(path, (string)WfTXDqYcTYy);
                }

                if (LyWJMQPmH3RSQB1rWa6I(aANXDJkbWca) > 0)
                {
                    aANXDJkbWca = cB0XXiqFAEQ(path, (string)aANXDJkbWca);
                }
            }

            /// <summary>
            /// Same codec route as the path loader, but fed from an array and without the field
            /// rewrite afterwards. An empty array still goes through the codec, and a null one
            /// throws at data.Length.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void XVPXDlSBm0m(byte[] data)
            {
                System.IO.MemoryStream packed = new System.IO.MemoryStream();
                JIPnVRPmuFlDKGrKe9fK(packed, data, 0, data.Length);
                I6iRN8m8SHtFuBXayn codec = new I6iRN8m8SHtFuBXayn();
                byte[] unpacked = (byte[])g3avYdPmiNDc5a8Khusf(codec, packed, true);

                System.IO.MemoryStream content = new System.IO.MemoryStream(unpacked.Length);
                hoXhFXPmkAisqbjc6RgD(content, 0L);
                JIPnVRPmuFlDKGrKe9fK(content, unpacked, 0, unpacked.Length);
                hoXhFXPmkAisqbjc6RgD(content, 0L);
                I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3 document = new I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3((System.IO.Stream)content);
                JyFs1VPmYd8VErHCX5vd(content);
                jfyXDPdapF2(document);
            }

            /// <summary>
            /// With signed false the data is decoded and applied through rKRXDXm6KMY. With signed
            /// true it is decoded as an envelope, and its verified payload is fed back into this
            /// same method as unsigned.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void EGwXDtiOTg3(byte[] data, bool signed, I6iRN8m8SHtFuBXayn.lCahG59Y9oa7WoK0LOS keySource)
            {
                if (!signed)
                {
                    System.IO.MemoryStream packed = new System.IO.MemoryStream();
                    JIPnVRPmuFlDKGrKe9fK(packed, data, 0, data.Length);
                    I6iRN8m8SHtFuBXayn codec = new I6iRN8m8SHtFuBXayn();
                    byte[] unpacked = (byte[])g3avYdPmiNDc5a8Khusf(codec, packed, true);

                    System.IO.MemoryStream content = new System.IO.MemoryStream(unpacked.Length);
                    hoXhFXPmkAisqbjc6RgD(content, 0L);
                    JIPnVRPmuFlDKGrKe9fK(content, unpacked, 0, unpacked.Length);
                    hoXhFXPmkAisqbjc6RgD(content, 0L);
                    I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3 document = new I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3((System.IO.Stream)content);
                    JyFs1VPmYd8VErHCX5vd(content);
                    // The unsigned route applies through rKRXDXm6KMY, not jfyXDPdapF2 as the other
                    // loaders do.
                    rKRXDXm6KMY(document);
                    // In this branch signed is false, so the flag is cleared here. The recursive
                    // call from the signed branch passes through this line before the outer call
                    // sets the flag again.
                    WlRXDZJqmMG = signed;
                    return;
                }

                System.IO.MemoryStream signedPacked = new System.IO.MemoryStream();
                JIPnVRPmuFlDKGrKe9fK(signedPacked, data, 0, data.Length);
                I6iRN8m8SHtFuBXayn signedCodec = new I6iRN8m8SHtFuBXayn();
                byte[] signedUnpacked = (byte[])g3avYdPmiNDc5a8Khusf(signedCodec, signedPacked, true);

                System.IO.MemoryStream envelopeStream = new System.IO.MemoryStream(signedUnpacked.Length);
                hoXhFXPmkAisqbjc6RgD(envelopeStream, 0L);
                JIPnVRPmuFlDKGrKe9fK(envelopeStream, signedUnpacked, 0, signedUnpacked.Length);
                hoXhFXPmkAisqbjc6RgD(envelopeStream, 0L);
                I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3 envelopeDocument = new I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3((System.IO.Stream)envelopeStream);
                JyFs1VPmYd8VErHCX5vd(envelopeStream);

                // The envelope is looked up in the decoded document under an id resolved by
                // lndatfPixnxlhi57U0sa. Its payload and signature are then read from it as two
                // entries under two more ids.
                I6iRN8m8SHtFuBXayn.rGthbP9yNKimBXKTuUf envelope = (I6iRN8m8SHtFuBXayn.rGthbP9yNKimBXKTuUf)P0biQ2PmrXNq5ZYgBC3M(GX6juSPmB9lEPGTdNOx5(envelopeDocument), lndatfPixnxlhi57U0sa(435312));
                byte[] payload = (byte[])kTQjsjPmE7SlqurtVbVi(e8FWo2Pm7JebgFT40Wpc(envelope, lndatfPixnxlhi57U0sa(435360)));
                byte[] signature = (byte[])kTQjsjPmE7SlqurtVbVi(e8FWo2Pm7JebgFT40Wpc(envelope, lndatfPixnxlhi57U0sa(435390)));

                // Verification uses the key from keySource, which may be another instance, while a
                // failed check clears the key held by this instance.
                if (DjpgsGPmpo7NQlVJ6jGg(yvZH5uPi4fa3mGvv8PEc(keySource.DagXDiHMdYj), payload, signature))
                {
                    // Trace of a passing check: the call recurses with false, the inner call
                    // applies the payload and sets WlRXDZJqmMG to false, and control comes back to
                    // the final assignment, where the outer call sets it to true.
                    EGwXDtiOTg3(payload, false, keySource);
                }
                else
                {
                    // The old key is cleared only when both the holder and the key it yields are
                    // non-null, and then a fresh holder is installed. The payload is not applied
                    // in this case.
                    if (DagXDiHMdYj != null && yvZH5uPi4fa3mGvv8PEc(DagXDiHMdYj) != null)
                        C8BIUYPizxV6a8W6lDqw(yvZH5uPi4fa3mGvv8PEc(DagXDiHMdYj));
                    DagXDiHMdYj = new I6iRN8m8SHtFuBXayn.rjaXLl9B3pLpgCpDOT4();
                }

                // This also runs after a failed check, so the flag ends true whenever the signed
                // route completes without an exception, verified or not.
                WlRXDZJqmMG = signed;
            }

            /// <summary>
            /// Returns the decoded document without applying it. Unlike the other loaders, no
            /// JyFs1VPmYd8VErHCX5vd call follows the construction; the stream is left with the
            /// returned document.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3 kfqXDSRX6Lp(byte[] data)
            {
                System.IO.MemoryStream packed = new System.IO.MemoryStream();
                JIPnVRPmuFlDKGrKe9fK(packed, data, 0, data.Length);
                I6iRN8m8SHtFuBXayn codec = new I6iRN8m8SHtFuBXayn();
                byte[] unpacked = (byte[])g3avYdPmiNDc5a8Khusf(codec, packed, true);

                System.IO.MemoryStream content = new System.IO.MemoryStream(unpacked.Length);
                hoXhFXPmkAisqbjc6RgD(content, 0L);
                JIPnVRPmuFlDKGrKe9fK(content, unpacked, 0, unpacked.Length);
                hoXhFXPmkAisqbjc6RgD(content, 0L);
                return new I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3((System.IO.Stream)content);
            }

            /// <summary>
            /// Wraps a file read and EGwXDtiOTg3 in a catch-all. Any failure, such as a missing
            /// file or a malformed envelope, is swallowed after the key reset below, and
            /// WlRXDZJqmMG keeps its earlier value because the throw skips its assignment.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void YdWXDRvtirU(string path, bool signed, I6iRN8m8SHtFuBXayn.lCahG59Y9oa7WoK0LOS keySource)
            {
                try
                {
                    System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    hoXhFXPmkAisqbjc6RgD(file, 0L);
                    byte[] raw = new byte[b7tZj1PmmIurWdNgvOSB(file)];
                    voX3UlPmQMVhBQWpLCGd(file, raw, 0, raw.Length);
                    JyFs1VPmYd8VErHCX5vd(file);
                    EGwXDtiOTg3(raw, signed, keySource);
                }

                catch
                {
                    // Same reset as the failed-verification branch, so a caller sees the same key
                    // state whether verification failed or loading threw.
                    if (DagXDiHMdYj != null && yvZH5uPi4fa3mGvv8PEc(DagXDiHMdYj) != null)
                        C8BIUYPizxV6a8W6lDqw(yvZH5uPi4fa3mGvv8PEc(DagXDiHMdYj));
                    DagXDiHMdYj = new I6iRN8m8SHtFuBXayn.rjaXLl9B3pLpgCpDOT4();
                }
            }

            /// <summary>
            /// Array version of the catching wrapper above, with the same key reset on any
            /// exception.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void c9gXDNtqEg7(byte[] data, bool signed, I6iRN8m8SHtFuBXayn.lCahG59Y9oa7WoK0LOS keySource)
            {
                try
                {
                    EGwXDtiOTg3(data, signed, keySource);
                }

                catch
                {
                    if (DagXDiHMdYj != null && yvZH5uPi4fa3mGvv8PEc(DagXDiHMdYj) != null)
                        C8BIUYPizxV6a8W6lDqw(yvZH5uPi4fa3mGvv8PEc(DagXDiHMdYj));
                    DagXDiHMdYj = new I6iRN8m8SHtFuBXayn.rjaXLl9B3pLpgCpDOT4();
                }
            }

            /// <summary>
            /// Reads a file fully and defers to kfqXDSRX6Lp, so the document is returned unapplied
            /// and exceptions are not caught.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3 ltcXDH6JL3y(string path)
            {
                System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                hoXhFXPmkAisqbjc6RgD(file, 0L);
                byte[] raw = new byte[b7tZj1PmmIurWdNgvOSB(file)];
                voX3UlPmQMVhBQWpLCGd(file, raw, 0, raw.Length);
                JyFs1VPmYd8VErHCX5vd(file);
                return kfqXDSRX6Lp(raw);
            }

            /// <summary>
            /// Unlike xo9XD7lKIx2, the document is built straight from the path by a constructor
            /// taking a string, with no codec step here, before the same six-field rewrite.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void DIkXDY4Aken(string path)
            {
                jfyXDPdapF2(new I6iRN8m8SHtFuBXayn.s9ue2S9ajEdrRyJWkD3(path));

                if (LyWJMQPmH3RSQB1rWa6I(eq2X7D3CHkx) > 0)
                {
                    eq2X7D3CHkx = cB0XXiqFAEQ(path, (string)eq2X7D3CHkx);
                }

                if (LyWJMQPmH3RSQB1rWa6I(PHXXDuwXda0) > 0)
                {
                    PHXXDuwXda0 = cB0XXiqFAEQ(path, (string)PHXXDuwXda0);
                }

                if (LyWJMQPmH3RSQB1rWa6I(RQAXD9rSKvE) > 0)
                {
                    RQAXD9rSKvE = cB0XXiqFAEQ(path, (string)RQAXD9rSKvE);
                }

                if (LyWJMQPmH3RSQB1rWa6I(Y83XD0BW4Fa) > 0)
                {
                    Y83XD0BW4Fa = cB0XXiqFAEQ(path, (string)Y83XD0BW4Fa);
                }

                if (LyWJMQPmH3RSQB1rWa6I(WfTXDqYcTYy) > 0)
                {
                    WfTXDqYcTYy = cB0XXiqFAEQ(path, (string)WfTXDqYcTYy);
                }

                if (LyWJMQPmH3RSQB1rWa6I(aANXDJkbWca) > 0)
                {
                    aANXDJkbWca = cB0XXiqFAEQ(path, (string)aANXDJkbWca);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void KMlNTAPiaoR3b1Os9KFC()
            {
                HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
            }

            /// <summary>
            /// Forwards an integer id to vjR6Pk3o18 and returns its result as object; the signed
            /// loader uses it for its three envelope lookups.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object lndatfPixnxlhi57U0sa(int id)
            {
                return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.DateTime lNCASRPiFVrarNKcaLvW()
            {
                // Local time, not UTC.
                return System.DateTime.Now;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.Drawing.Color xEyPNrPieE9UAj2aUKLq()
            {
                return System.Drawing.Color.White;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.Drawing.Color uGCax8Pi5Yl5GFFu9P1B(int red, int green, int blue)
            {
                // Alpha is fixed at 255, and any component outside 0 to 255 makes FromArgb throw
                // ArgumentException.
                return System.Drawing.Color.FromArgb(red, green, blue);
            }

            /// <summary>
            /// The constant true and false helpers take no input and have no side effects.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool qR0mBrPipRo7uQRj43PB() => true;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool oDm7QEPijPmrpoMKUM1L() => false;

            /// <summary>
            /// The holder must be an rjaXLl9B3pLpgCpDOT4 or the cast throws. The object it returns
            /// is what C8BIUYPizxV6a8W6lDqw later casts to AsymmetricAlgorithm, so any other type
            /// fails there.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object yvZH5uPi4fa3mGvv8PEc(object holder) => ((I6iRN8m8SHtFuBXayn.rjaXLl9B3pLpgCpDOT4)holder).tNKpSNevYR();

            /// <summary>
            /// Clear releases the algorithm's resources, and each caller installs a new holder
            /// right after calling it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void C8BIUYPizxV6a8W6lDqw(object key) => ((System.Security.Cryptography.AsymmetricAlgorithm)key).Clear();

            /// <summary>
            /// All three values are cast to string, so a non-string argument throws
            /// InvalidCastException while null passes through to sGFXXP6nHQa.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void mNdOOFPmI9lTEHfXJHpY(object target, object first, object second, object third) => ((I6iRN8m8SHtFuBXayn.rGthbP9yNKimBXKTuUf)target).sGFXXP6nHQa((string)first, (string)second, (string)third);

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object cNrWfEPmPExMTaansDQi(object holder) => ((I6iRN8m8SHtFuBXayn.rjaXLl9B3pLpgCpDOT4)holder).tmapPgbym2();

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object k5ZX86Pm1vjWt8eHe987(object left, object right)
            {
                // string.Concat treats a null side as empty, so concatenating null and "a" gives
                // "a".
                return string.Concat((string)left, (string)right);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ndyUDfPms1MiVIMvhOl3(object holder) => ((I6iRN8m8SHtFuBXayn.rjaXLl9B3pLpgCpDOT4)holder).q9fz1GRXLi();

            /// <summary>
            /// Walking the table needs MoveNext before Key or Value; reading either before the
            /// first MoveNext or after the end throws InvalidOperationException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object lcTZjnPm9JOZcFuVnSZx(object table) => ((System.Collections.Hashtable)table).GetEnumerator();

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object xiNVbSPm6aw8pSOGwgS4(object enumerator) => ((System.Collections.IDictionaryEnumerator)enumerator).Key;

            /// <summary>
            /// Replace throws ArgumentNullException for a null oldValue and ArgumentException for
            /// an empty one, while a null newValue removes every match.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object omPYV6PmGJibfqn5d1TN(object text, object oldValue, object newValue) => ((string)text).Replace((string)oldValue, (string)newValue);

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ydTbVIPmJmpU1pIuh3gX(object enumerator) => ((System.Collections.IDictionaryEnumerator)enumerator).Value;
        }
    }
}
