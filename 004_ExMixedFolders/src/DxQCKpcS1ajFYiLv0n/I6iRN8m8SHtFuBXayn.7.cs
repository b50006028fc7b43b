/*
 * Writes line-based text made of section lines, key/value lines, comment lines and blank lines
 * through a text writer, and also provides an ordered dictionary. The writer's state is kept in
 * LElXXApKGcS. It starts at Start, a blank or comment line moves it to Header, and a section line
 * moves it to Section. Key/value lines are accepted only in Section, and any call made in Closed
 * throws. Every output line passes through WriteLine and then WriteRaw on its way to the writer
 * Bf9XX5GFDu3. The dictionary stores each entry twice: once in a keyed store for lookup, and once
 * in a positional list of DictionaryEntry items for index access and order. Every member that
 * changes it updates both.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace DxQCKpcS1ajFYiLv0n {
    internal sealed partial class I6iRN8m8SHtFuBXayn {
        internal partial class g1T3Rv9DLCrfQ9q77ls : IDisposable {
            /// <summary>
            /// Flushes the underlying writer, so text that is still buffered reaches its
            /// destination without closing anything.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void YoaXXfjoCcP() => PVOhLrPiWhwwgaxglBkb(Bf9XX5GFDu3);
            /// <summary>
            /// Returns the writer's own ToString result, so what callers see depends on the
            /// concrete writer type.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString() => Bf9XX5GFDu3.ToString();
            /// <summary>
            /// Writes a section line and moves the state to Section. Only after this can key/value
            /// lines be written. The line is the looked-up prefix, then the section name, then the
            /// looked-up suffix.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void quHXXu1lX1t(string section) {
                EnsureNotClosed();
                LElXXApKGcS = fmO16G9ggh0pNZgbOww.Section;
                WriteLine((string)Rn2sZ3PiKtK0nOT6XtJT(OyeRLwPiJAjdLOenW1oO(426518), section, OyeRLwPiJAjdLOenW1oO(29338)));
            }
            /// <summary>
            /// Works the same as the single-argument section writer, but appends the formatted
            /// comment. A null comment adds nothing, because FormatComment returns an empty string
            /// for it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void bMSXX9rDvBV(string section, string comment) {
                EnsureNotClosed();
                LElXXApKGcS = fmO16G9ggh0pNZgbOww.Section;
                WriteLine((string)vs7Dk6PigSpEghDlCkxR(OyeRLwPiJAjdLOenW1oO(426518), section, OyeRLwPiJAjdLOenW1oO(29338), FormatComment(comment)));
            }
            /// <summary>
            /// Writes one key/value line. The parts are the key, a looked-up separator,
            /// XxFXXyEyh9K, the separator again, and the formatted value. EnsureInSection throws if
            /// no section line has been written yet.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void EKuXX0B2JeC(string key, string value) {
                EnsureInSection();
                WriteLine((string)eUJmyJPiYSP2Fgd1nVkV(new object[] { key, OyeRLwPiJAjdLOenW1oO(8884), XxFXXyEyh9K, OyeRLwPiJAjdLOenW1oO(8884), FormatValue(value) }));
            }
            /// <summary>
            /// Works the same as the plain key/value writer with a trailing comment. FormatComment
            /// supplies its own leading separator, so no extra separator is added here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void HVCXXK76Zkv(string key, string value, string comment) {
                EnsureInSection();
                WriteLine((string)eUJmyJPiYSP2Fgd1nVkV(new object[] { key, OyeRLwPiJAjdLOenW1oO(8884), XxFXXyEyh9K, OyeRLwPiJAjdLOenW1oO(8884), FormatValue(value), FormatComment(comment) }));
            }
            /// <summary>
            /// Writes an empty line. If nothing has been written yet, the state moves from Start to
            /// Header. Section and Header states are left unchanged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void z8ZXXGNryEZ() {
                EnsureNotClosed();
                if (LElXXApKGcS == fmO16G9ggh0pNZgbOww.Start) {
                    LElXXApKGcS = fmO16G9ggh0pNZgbOww.Header;
                }
                WriteLine("");
            }
            /// <summary>
            /// Writes a comment line made of G7yXXpW5DpG, a separator and the text. A null comment
            /// gives an empty line instead. Like the blank-line writer, it moves Start to Header
            /// but never enters Section.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void E2EXXU173aY(string comment) {
                EnsureNotClosed();
                if (LElXXApKGcS == fmO16G9ggh0pNZgbOww.Start) {
                    LElXXApKGcS = fmO16G9ggh0pNZgbOww.Header;
                }
                if (comment != null) {
                    WriteLine((string)ynDRopPiwYKtYYKTVfyj(G7yXXpW5DpG, OyeRLwPiJAjdLOenW1oO(8884), comment));
                } else {
                    WriteLine("");
                }
            }
            /// <summary>
            /// Routes through the static helper into Dispose(true), so finalization is suppressed
            /// on this path.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose() => R0oaHGPiuuip82JgJmnq(this, true);
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual void Dispose(bool disposing) {
                if (!dsNXXOZaikO) {
                    mKW94xPidW0hXBGRJ6dQ(Bf9XX5GFDu3);
                    EUDg4QPiLMI3Fwnpb1IK(DHpXX3aYSo6);
                    dsNXXOZaikO = true;
                    if (disposing) {
                        ibU9IuPiXyB7rtTENSNw(this);
                    }
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private string FormatValue(string value) {
                string result;
                if (!LBdXX8YO7Fx) {
                    result = RemoveInvalid(value);
                } else {
                    result = RemoveInvalid((string)ynDRopPiwYKtYYKTVfyj('"', value, '"'));
                }
                return result;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void EnsureInSection() {
                EnsureNotClosed();
                switch (LElXXApKGcS) {
                case fmO16G9ggh0pNZgbOww.Start:
                case fmO16G9ggh0pNZgbOww.Header:
                    throw new InvalidOperationException((string)OyeRLwPiJAjdLOenW1oO(426524));
                case fmO16G9ggh0pNZgbOww.Closed:
                    throw new InvalidOperationException((string)OyeRLwPiJAjdLOenW1oO(426586));
                case fmO16G9ggh0pNZgbOww.Section:
                    break;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void EnsureNotClosed() {
                if (LElXXApKGcS == fmO16G9ggh0pNZgbOww.Closed) throw new InvalidOperationException((string)OyeRLwPiJAjdLOenW1oO(426586));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private string FormatComment(string comment) {
                if (comment == null) {
                    return "";
                }
                
                object[] parts = new object[4];
                parts[0] = OyeRLwPiJAjdLOenW1oO(8884);
                parts[1] = G7yXXpW5DpG;
                parts[2] = OyeRLwPiJAjdLOenW1oO(8884);
                parts[3] = comment;
                return (string)eUJmyJPiYSP2Fgd1nVkV(parts);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void WriteRaw(string text) => msBlVgPifoMJXHJ9MIKM(Bf9XX5GFDu3, psQtUqPiHrJFnB1UmRlk(zAhXXrwrLEU.ToString(), text));
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void WriteLine(string text) => WriteRaw((string)psQtUqPiHrJFnB1UmRlk(text, UeYXXeb8Ohy));
            [MethodImpl(MethodImplOptions.NoInlining)]
            private string RemoveInvalid(string text) => (string)AIFd6KPitlLAMeUedCST(text, OyeRLwPiJAjdLOenW1oO(39692), "");
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object OyeRLwPiJAjdLOenW1oO(int id) {
                return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int dPItYrPiULFmHBmsXUex(object builder) => ((StringBuilder)builder).Length;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object NcMJwQPiRmLjmqqEcKhh(object builder, int start, int length) => ((StringBuilder)builder).Remove(start, length);
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object PKFWYJPiBjhc0CoWm7wb(object builder, char value) => ((StringBuilder)builder).Append(value);
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void uu7xLEPiqZpFTidgfj0l() {
                HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object eVp1HZPi0nEZNjVsmqGG(object writer) => ((StreamWriter)writer).BaseStream;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void mKW94xPidW0hXBGRJ6dQ(object writer) => ((TextWriter)writer).Close();
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void PVOhLrPiWhwwgaxglBkb(object writer) => ((TextWriter)writer).Flush();
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Rn2sZ3PiKtK0nOT6XtJT(object first, object second, object third) {
                return string.Concat((string)first, (string)second, (string)third);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object vs7Dk6PigSpEghDlCkxR(object first, object second, object third, object fourth) {
                return string.Concat((string)first, (string)second, (string)third, (string)fourth);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object eUJmyJPiYSP2Fgd1nVkV(object parts) {
                return string.Concat((object[])parts);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ynDRopPiwYKtYYKTVfyj(object first, object second, object third) {
                return string.Concat(first, second, third);
            }
            /// <summary>
            /// Casts its argument to this class and calls the virtual Dispose, so an override in a
            /// derived class is reached.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void R0oaHGPiuuip82JgJmnq(object instance, bool disposing) => ((g1T3Rv9DLCrfQ9q77ls)instance).Dispose(disposing);
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EUDg4QPiLMI3Fwnpb1IK(object stream) => ((Stream)stream).Close();
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ibU9IuPiXyB7rtTENSNw(object instance) {
                GC.SuppressFinalize(instance);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object psQtUqPiHrJFnB1UmRlk(object first, object second) {
                return string.Concat((string)first, (string)second);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void msBlVgPifoMJXHJ9MIKM(object writer, object text) => ((TextWriter)writer).Write((string)text);
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object AIFd6KPitlLAMeUedCST(object text, object oldValue, object newValue) => ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal sealed partial class CSDhtx9LPsFBF7GDG58 : IDictionary, ICollection, IEnumerable {
            /// <summary>
            /// Counts the entries in the positional list, not in the keyed store.
            /// </summary>
            public int Count { [MethodImpl(MethodImplOptions.NoInlining)] get => UAJQGjPiDXEqTyaXdCk7(x28XX1fpTVm); }
            /// <summary>
            /// The dictionary is growable and writable, and it provides no synchronization of its
            /// own.
            /// </summary>
            public bool IsFixedSize { [MethodImpl(MethodImplOptions.NoInlining)] get => false; }
            public bool IsReadOnly { [MethodImpl(MethodImplOptions.NoInlining)] get => false; }
            public bool IsSynchronized { [MethodImpl(MethodImplOptions.NoInlining)] get => false; }
            /// <summary>
            /// Reads the value at a position in insertion order. Range checking is left to the
            /// list.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            [SpecialName]
            public object jur2mjuGfa(int index) => ((DictionaryEntry)jPr6OWPibQ7UtLNFSJeE(x28XX1fpTVm, index)).Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            [SpecialName]
            public void GKc2LFyFEm(int index, object value) {
                object key;
                if (index < 0)
                    throw new ArgumentOutOfRangeException((string)XVmVg2PicBfWrW1BVFyU(426630));
                if (index < Count) {
                    DictionaryEntry entry = (DictionaryEntry)jPr6OWPibQ7UtLNFSJeE(x28XX1fpTVm, index);
                    key = entry.Key;
                } else {
                    throw new ArgumentOutOfRangeException((string)XVmVg2PicBfWrW1BVFyU(426630));
                }
                
                CRZk5GPirRQZFc99valN(x28XX1fpTVm, index, new DictionaryEntry(key, value));
                WRhCTfPi7UNFB2KjN9pJ(xn3XXhcOuwW, key, value);
            }
            public object this[object key] {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get => EMZkhvPinaqgDElVNbDB(xn3XXhcOuwW, key);
                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    if (GpxjmTPiSDqge8LDCW9P(xn3XXhcOuwW, key)) {
                        WRhCTfPi7UNFB2KjN9pJ(xn3XXhcOuwW, key, value);
                        CRZk5GPirRQZFc99valN(x28XX1fpTVm, toOXXd2g6tQ(key), new DictionaryEntry(key, value));
                    } else {
                        Add(key, value);
                    }
                }
            }
            public ICollection Keys {
                // Builds a new ArrayList on every call, in list order. Later changes to the
                // dictionary are not reflected in a list that was already returned.
                [MethodImpl(MethodImplOptions.NoInlining)] get {
                    ArrayList keys = new ArrayList();
                    for (int i = 0;
                     i < UAJQGjPiDXEqTyaXdCk7(x28XX1fpTVm); i++) keys.Add(((DictionaryEntry)jPr6OWPibQ7UtLNFSJeE(x28XX1fpTVm, i)).Key);

                    return keys;
                }
            }
            public ICollection Values {
                // Builds a new snapshot of values in list order, matching the order of Keys
                // position by position.
                [MethodImpl(MethodImplOptions.NoInlining)] get {
                    ArrayList values = new ArrayList();
                    for (int i = 0;
                     i < UAJQGjPiDXEqTyaXdCk7(x28XX1fpTVm); i++) values.Add(((DictionaryEntry)jPr6OWPibQ7UtLNFSJeE(x28XX1fpTVm, i)).Value);
                    
                    return values;
                }
            }
            /// <summary>
            /// Returns the dictionary itself as the lock object, since IsSynchronized is false and
            /// callers must lock for themselves.
            /// </summary>
            public object SyncRoot { [MethodImpl(MethodImplOptions.NoInlining)] get => this; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(object key, object value) {
                mGJJEBPiAZrCOj95NZS9(xn3XXhcOuwW, key, value);
                ImmLOJPiCxW1wYNIY6KC(x28XX1fpTVm, new DictionaryEntry(key, value));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Clear() {
                // Empties both stores so that Count and lookups agree afterwards.
                inoNqSPiO0a8AsRcyZVO(xn3XXhcOuwW);
                Ckr6qIPiocgIM6yUcUbF(x28XX1fpTVm);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool Contains(object key) => GpxjmTPiSDqge8LDCW9P(xn3XXhcOuwW, key);
            /// <summary>
            /// Copies from the keyed store rather than the positional list, so the copied order
            /// follows that store.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CopyTo(Array array, int index) => GGu1PAPiludKRHiP9AHC(xn3XXhcOuwW, array, index);
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void YxnXXsawKZ1(DictionaryEntry[] array, int index) => GGu1PAPiludKRHiP9AHC(xn3XXhcOuwW, array, index);
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void zaVXXQwfPNG(int index, object key, object value) {
                if (index <= Count)
                    mGJJEBPiAZrCOj95NZS9(xn3XXhcOuwW, key, value);
                else
                    throw new ArgumentOutOfRangeException((string)XVmVg2PicBfWrW1BVFyU(426630));
                ncbQ8APiNrshdkcd1VHX(x28XX1fpTVm, index, new DictionaryEntry(key, value));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Remove(object key) {
                pKXJbIPivNBSQVeBm3N4(xn3XXhcOuwW, key);
                Nuj22OPiTms0ylu0sdBA(x28XX1fpTVm, toOXXd2g6tQ(key));
            }
            /// <summary>
            /// The keyed store, used for lookup, Contains and CopyTo.
            /// </summary>
            private object xn3XXhcOuwW;
            /// <summary>
            /// The positional list of DictionaryEntry items, which provides Count, index access and
            /// the order of keys and values.
            /// </summary>
            private object x28XX1fpTVm;
        }
    }
}
