/*
 * Writes this object to the given path, either as raw bytes or through T8grOYPmcBdeNU4wvhI6 with
 * the result of k3MXXqOsOJ3. Before writing, it rewrites six string fields using the target path.
 * Once the write returns, it puts their copies back, so only the one field normalized beforehand
 * keeps a changed value.
 */
#pragma warning disable 1701, 618, 612
namespace DxQCKpcS1ajFYiLv0n
{
    using System.IO;

    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        // Nested Types

        internal sealed partial class lCahG59Y9oa7WoK0LOS
        {
            // Methods
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SaveToFile(string path, bool asBinary)
            {
                string savedEq2 = (string)eq2X7D3CHkx;
                string savedPh = (string)PHXXDuwXda0;
                string savedRq = (string)RQAXD9rSKvE;
                string savedY83 = (string)Y83XD0BW4Fa;
                string savedWf = (string)WfTXDqYcTYy;
                // aANXDJkbWca is transformed before its copy is taken, so the restore at the end
                // keeps the transformed value rather than the one held on entry.
                aANXDJkbWca = Uu3TlJPmbN7NmbJvaFo6(aANXDJkbWca);
                string savedAan = (string)aANXDJkbWca;

                // Only fields whose LyWJMQPmH3RSQB1rWa6I value is above zero are rewritten with
                // the path; the rest are written as they stand.
                if (LyWJMQPmH3RSQB1rWa6I(eq2X7D3CHkx) > 0)
                {
                    eq2X7D3CHkx = XU0XXMbuEjD(path, (string)eq2X7D3CHkx);
                }
                if (LyWJMQPmH3RSQB1rWa6I(PHXXDuwXda0) > 0)
                {
                    PHXXDuwXda0 = XU0XXMbuEjD(path, (string)PHXXDuwXda0);
                }
                if (LyWJMQPmH3RSQB1rWa6I(RQAXD9rSKvE) > 0)
                {
                    RQAXD9rSKvE = XU0XXMbuEjD(path, (string)RQAXD9rSKvE);
                }
                if (LyWJMQPmH3RSQB1rWa6I(Y83XD0BW4Fa) > 0)
                {
                    Y83XD0BW4Fa = XU0XXMbuEjD(path, (string)Y83XD0BW4Fa);
                }
                if (LyWJMQPmH3RSQB1rWa6I(aANXDJkbWca) > 0)
                {
                    aANXDJkbWca = XU0XXMbuEjD(path, (string)aANXDJkbWca);
                }
                if (LyWJMQPmH3RSQB1rWa6I(WfTXDqYcTYy) > 0)
                {
                    WfTXDqYcTYy = XU0XXMbuEjD(path, (string)WfTXDqYcTYy);
                }

                if (asBinary)
                {
                    byte[] data = vC3XXJCvRpx();
                    // FileMode.Create overwrites any existing file at path or creates it if
                    // absent.
                    FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                    JIPnVRPmuFlDKGrKe9fK(stream, data, 0, data.Length);
                    JyFs1VPmYd8VErHCX5vd(stream);
                }
                else
                {
                    T8grOYPmcBdeNU4wvhI6(k3MXXqOsOJ3(false, false), path);
                }

                // Restoring the saved copies undoes the path-based rewrites made above.
                eq2X7D3CHkx = savedEq2;
                PHXXDuwXda0 = savedPh;
                WfTXDqYcTYy = savedWf;
                aANXDJkbWca = savedAan;
                RQAXD9rSKvE = savedRq;
                Y83XD0BW4Fa = savedY83;
            }
        }
    }
}
