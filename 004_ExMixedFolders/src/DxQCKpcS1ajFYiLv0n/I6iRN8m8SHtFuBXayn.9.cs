/*
 * Builds an element from the instance's fields, wraps it in a new document, and turns documents
 * into byte arrays or files. rOFXXLjiBPS fills the element with byte arrays rendered one byte at a
 * time, a date split into parts, many fields passed through ToString, a value from a newly
 * constructed helper, a nested object serialized through a stream, and dictionary entries joined
 * into one string. Every byte-returning method takes the same path: it writes a document into a
 * MemoryStream through a StreamWriter, then hands the stream and a flag to iRmCxhPmw1JGv4hgl7cB on
 * a new I6iRN8m8SHtFuBXayn. LEQXXIdIhTr chains THXXXwBvhu5 and HocXX6Y2Jq4 before writing to disk.
 * The last two methods convert paths to and from a form relative to a base path.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace DxQCKpcS1ajFYiLv0n
{
    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        internal sealed partial class lCahG59Y9oa7WoK0LOS
        {
            /// <summary>
            /// Each call overwrites Ue1X7CXSqC8 with a fresh helper result, so two calls can yield
            /// different documents. The element is attached to the document only after all values
            /// are set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public s9ue2S9ajEdrRyJWkD3 rOFXXLjiBPS()
            {
                s9ue2S9ajEdrRyJWkD3 document = new s9ue2S9ajEdrRyJWkD3();
                rGthbP9yNKimBXKTuUf element = new rGthbP9yNKimBXKTuUf((string)lndatfPixnxlhi57U0sa(435188));

                // Each byte's formatted text is appended in index order. The byte array is fetched
                // again through cNrWfEPmPExMTaansDQi for the length check and for each element. An
                // empty array leaves keyHex as "".
                string keyHex = "";
                for (int index = 0; index < ((Array)cNrWfEPmPExMTaansDQi(this.DagXDiHMdYj)).Length; index++)
                {
                    keyHex = (string)k5ZX86Pm1vjWt8eHe987(keyHex, ((byte[])cNrWfEPmPExMTaansDQi(this.DagXDiHMdYj))[index].ToString((string)lndatfPixnxlhi57U0sa(424878)));
                }
                // Each call passes the element, a name looked up by number, the value as a string,
                // and an empty string as the last argument.
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(432030), keyHex, "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433186), this.pM9X7BCxGEM.ToString(), "");

                // Month and day share one format string and the year uses another.
                // j7n6SDPm3ThF9YQmUIph receives the three parts in year, month, day order.
                string year = this.fo8X7mw0Mha.Year.ToString((string)lndatfPixnxlhi57U0sa(424886));
                string month = this.fo8X7mw0Mha.Month.ToString((string)lndatfPixnxlhi57U0sa(424894));
                string day = this.fo8X7mw0Mha.Day.ToString((string)lndatfPixnxlhi57U0sa(424894));
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433228), j7n6SDPm3ThF9YQmUIph(year, month, day), "");

                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434240), this.FUdX7qM5QTf.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433030), this.H2kX79ujGrf.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433068), this.kqgX70l7u3h.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433106), this.YggX7KO6ndK.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433148), this.LuoX7Gp3p4b.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434290), this.nurX7wZ06Yb.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434344), this.TB1X7F3FfSc.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434394), this.FcdX7IS9Vun.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434026), this.XE5X71HHS9i.ToString(), "");

                // The field is assigned before it is read on the next line, so the stored value
                // and the written value match.
                this.Ue1X7CXSqC8 = new rjaXLl9B3pLpgCpDOT4().tmapPgbym2();
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(435224), OGTk92Pmd3XfkRtc0alr(this.Ue1X7CXSqC8), "");

                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434088), this.VJiX7oLfof9.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(434160), this.KaTX7TYIhgC.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433716), this.HapX7ve8snC.ToString(), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(433764), this.hQaX78FLKWL.ToString(), "");

                // The nested object is serialized into memory and read back as bytes. Those bytes
                // are then rendered with the same per-byte format used for keyHex.
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(this.k1UX7LFqcRi, streamWriter);
                byte[] data = (byte[])dstX1OPmKPcjN9f19wUu(memoryStream);
                string dataHex = "";
                for (int index = 0; index < data.Length; index++)
                {
                    dataHex = (string)k5ZX86Pm1vjWt8eHe987(dataHex, data[index].ToString((string)lndatfPixnxlhi57U0sa(424878)));
                }
                // The writer and stream are closed only after data holds the copied bytes.
                rDlSiwPmgeEGxJI1IdKD(streamWriter);
                JyFs1VPmYd8VErHCX5vd(memoryStream);
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(435272), dataHex, "");

                // This value is passed as is, without a ToString call.
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(435144), this.wK3X7Jt6rON, "");

                // For each dictionary entry, the key and the value each go through the same two
                // replacements. Each is then followed by the separator that parts[2] and parts[4]
                // add. With two entries the result is key1, sep, value1, sep, key2, sep, value2,
                // sep. An empty dictionary leaves entries as "".
                string entries = "";
                IDictionaryEnumerator enumerator = (IDictionaryEnumerator)lcTZjnPm9JOZcFuVnSZx(this.t8qX76LcUyS);
                while (wb5W0WPmRBYUmFsSBWBs(enumerator))
                {
                    string[] parts = new string[5];
                    parts[0] = entries;
                    // The second replacement targets the separator string itself, so separators
                    // inside a key or value are rewritten before joining. It runs after the first
                    // replacement, so separators produced by the first one are rewritten as well.
                    parts[1] = (string)omPYV6PmGJibfqn5d1TN(omPYV6PmGJibfqn5d1TN(xiNVbSPm6aw8pSOGwgS4(enumerator).ToString(), lndatfPixnxlhi57U0sa(31020), lndatfPixnxlhi57U0sa(432194)), lndatfPixnxlhi57U0sa(425706), lndatfPixnxlhi57U0sa(432210));
                    parts[2] = (string)lndatfPixnxlhi57U0sa(425706);
                    parts[3] = (string)omPYV6PmGJibfqn5d1TN(omPYV6PmGJibfqn5d1TN(ydTbVIPmJmpU1pIuh3gX(enumerator).ToString(), lndatfPixnxlhi57U0sa(31020), lndatfPixnxlhi57U0sa(432194)), lndatfPixnxlhi57U0sa(425706), lndatfPixnxlhi57U0sa(432210));
                    parts[4] = (string)lndatfPixnxlhi57U0sa(425706);
                    entries = (string)j8qgRnPmU8Ns4hE5QEBJ(parts);
                }
                // One more replacement is applied to the whole joined string, separators included.
                entries = (string)omPYV6PmGJibfqn5d1TN(entries, lndatfPixnxlhi57U0sa(36920), lndatfPixnxlhi57U0sa(53728));
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(432226), entries, "");

                qY2sShPmqD2Zo7hUJPc2(GX6juSPmB9lEPGTdNOx5(document), element);
                return document;
            }

            /// <summary>
            /// Serializes the document that k3MXXqOsOJ3 builds with both flags false. The final
            /// true argument is shared by every byte-returning method here except HocXX6Y2Jq4.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] vC3XXJCvRpx()
            {
                s9ue2S9ajEdrRyJWkD3 document = k3MXXqOsOJ3(false, false);
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(document, streamWriter);
                I6iRN8m8SHtFuBXayn owner = new I6iRN8m8SHtFuBXayn();
                return (byte[])iRmCxhPmw1JGv4hgl7cB(owner, memoryStream, true);
            }

            /// <summary>
            /// Same path as vC3XXJCvRpx, but the first flag to k3MXXqOsOJ3 is true.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] UH6XXBXPaYv()
            {
                s9ue2S9ajEdrRyJWkD3 document = k3MXXqOsOJ3(true, false);
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(document, streamWriter);
                I6iRN8m8SHtFuBXayn owner = new I6iRN8m8SHtFuBXayn();
                return (byte[])iRmCxhPmw1JGv4hgl7cB(owner, memoryStream, true);
            }

            /// <summary>
            /// Same path as vC3XXJCvRpx, but the second flag to k3MXXqOsOJ3 is true.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] jnXXXmbTF4J()
            {
                s9ue2S9ajEdrRyJWkD3 document = k3MXXqOsOJ3(false, true);
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(document, streamWriter);
                I6iRN8m8SHtFuBXayn owner = new I6iRN8m8SHtFuBXayn();
                return (byte[])iRmCxhPmw1JGv4hgl7cB(owner, memoryStream, true);
            }

            /// <summary>
            /// Serializes the document from rOFXXLjiBPS, so calling it also refreshes Ue1X7CXSqC8.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] THXXXwBvhu5()
            {
                s9ue2S9ajEdrRyJWkD3 document = this.rOFXXLjiBPS();
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(document, streamWriter);
                I6iRN8m8SHtFuBXayn owner = new I6iRN8m8SHtFuBXayn();
                return (byte[])iRmCxhPmw1JGv4hgl7cB(owner, memoryStream, true);
            }

            /// <summary>
            /// Static form of the same path, taking any object instead of a document built from
            /// this instance.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] MTPXXFpZ4Yg(object b)
            {
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(b, streamWriter);
                I6iRN8m8SHtFuBXayn owner = new I6iRN8m8SHtFuBXayn();
                return (byte[])iRmCxhPmw1JGv4hgl7cB(owner, memoryStream, true);
            }

            /// <summary>
            /// Writes the output of THXXXwBvhu5 after wrapping it through HocXX6Y2Jq4.
            /// FileMode.Create replaces any existing file at b.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LEQXXIdIhTr(string b)
            {
                byte[] array = this.THXXXwBvhu5();
                array = this.HocXX6Y2Jq4(array);
                FileStream fileStream = new FileStream(b, FileMode.Create, FileAccess.ReadWrite);
                JIPnVRPmuFlDKGrKe9fK(fileStream, array, 0, array.Length);
                JyFs1VPmYd8VErHCX5vd(fileStream);
            }

            /// <summary>
            /// Wraps b together with zSQX7MEJoVq in a new outer element. Both are converted by
            /// OGTk92Pmd3XfkRtc0alr. This is the only method here that passes false as the final
            /// argument to iRmCxhPmw1JGv4hgl7cB.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] HocXX6Y2Jq4(byte[] b)
            {
                s9ue2S9ajEdrRyJWkD3 document = new s9ue2S9ajEdrRyJWkD3();
                rGthbP9yNKimBXKTuUf element = new rGthbP9yNKimBXKTuUf((string)lndatfPixnxlhi57U0sa(435312));
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(435360), OGTk92Pmd3XfkRtc0alr(b), "");
                mNdOOFPmI9lTEHfXJHpY(element, lndatfPixnxlhi57U0sa(435390), OGTk92Pmd3XfkRtc0alr(this.zSQX7MEJoVq), "");
                qY2sShPmqD2Zo7hUJPc2(GX6juSPmB9lEPGTdNOx5(document), element);
                MemoryStream memoryStream = new MemoryStream();
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                BD3sfdPmWDahl1X5GClW(document, streamWriter);
                I6iRN8m8SHtFuBXayn owner = new I6iRN8m8SHtFuBXayn();
                return (byte[])iRmCxhPmw1JGv4hgl7cB(owner, memoryStream, false);
            }

            /// <summary>
            /// Unlike LEQXXIdIhTr, this writes the bytes from vC3XXJCvRpx to b without the
            /// HocXX6Y2Jq4 wrapping.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void vDdXXxZ6KHP(string b)
            {
                byte[] array = this.vC3XXJCvRpx();
                FileStream fileStream = new FileStream(b, FileMode.Create, FileAccess.ReadWrite);
                JIPnVRPmuFlDKGrKe9fK(fileStream, array, 0, array.Length);
                JyFs1VPmYd8VErHCX5vd(fileStream);
            }

            /// <summary>
            /// Any exception returns path unchanged, so the result is never lost to a throw.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string XU0XXMbuEjD(string basePath, string path)
            {
                string result;
                try
                {
                    // Two substrings are removed from path before it is compared. The cut on the
                    // next branch uses the original path instead.
                    object cleanedPath = omPYV6PmGJibfqn5d1TN(omPYV6PmGJibfqn5d1TN(path, lndatfPixnxlhi57U0sa(435428), ""), lndatfPixnxlhi57U0sa(54000), "");
                    object left = k5ZX86Pm1vjWt8eHe987(eEAk8EPmX18bql8ZUs5K(NVtLrSPmLVOgPE49u1uV(cleanedPath)), lndatfPixnxlhi57U0sa(5226));
                    object right = eEAk8EPmX18bql8ZUs5K(k5ZX86Pm1vjWt8eHe987(NVtLrSPmLVOgPE49u1uV(basePath), lndatfPixnxlhi57U0sa(5226)));
                    // When the comparison yields zero or more, characters are cut from path using
                    // the length of the transformed basePath. Backslashes are then stripped, so a
                    // result that would begin with a backslash does not. Otherwise path is
                    // returned unchanged.
                    if (bFytFmPm8fBgu81r0cwd(left, right) >= 0)
                    {
                        object remainder = rDbBVPPmf1YKywTEHqly(path, LyWJMQPmH3RSQB1rWa6I(NVtLrSPmLVOgPE49u1uV(basePath)));
                        result = (string)lnQlNRPmtpe67qUyC85j(remainder, new char[] { '\\' });
                    }
                    else
                    {
                        result = path;
                    }
                }
                catch
                {
                    result = path;
                }
                return result;
            }

            /// <summary>
            /// Works in the opposite direction: it joins basePath and path unless path should stay
            /// as given. Any exception returns path unchanged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string cB0XXiqFAEQ(string basePath, string path)
            {
                string result;
                try
                {
                    // A path starting with '<' is returned before any cleaning or checks. The
                    // length test keeps an empty string from being indexed.
                    if (path != null && LyWJMQPmH3RSQB1rWa6I(path) > 0 && hRp16XPmMjWcoaR0vuth(path, 0) == '<')
                    {
                        result = path;
                    }
                    else if (qxOHjWPmhiXSo9iyZ9gj(omPYV6PmGJibfqn5d1TN(omPYV6PmGJibfqn5d1TN(path, lndatfPixnxlhi57U0sa(435428), ""), lndatfPixnxlhi57U0sa(54000), "")))
                    {
                        result = path;
                    }
                    else
                    {
                        // Otherwise the transformed basePath and path are joined with a backslash.
                        result = (string)uhmdh3PmDVsjpo9vM8FW(NVtLrSPmLVOgPE49u1uV(basePath), '\\', path);
                    }
                }
                catch
                {
                    result = path;
                }
                return result;
            }
        }
    }
}
