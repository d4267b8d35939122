/*
 * Relays the base generator's progress reports to subscribers of Progress, always with a null
 * sender. Reports that carry arguments are passed on directly. A null report is raised only when
 * max_zeilen is non-zero; it also counts letztes_proznet up and logs the counters.
 */
using System;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary;
using System.Diagnostics;

namespace UpdateLibrary
{
    public class Generator2 : Generator
    {
        int letztes_proznet;

        public event EventHandler Progress;

        public Generator2(DbConnection DbConnection)
            : base(DbConnection)
        {
        }

        public override void OnProgress(EventArgs e)
        {
            if (Progress == null) return;

            if (e != null)
            {
                Progress(null, e);
            }
            else
            {
                if (max_zeilen != 0)
                {
                    int tmp = zeilen_anzahl;
                    letztes_proznet++;
                    Progress(null, e);
                    Trace.WriteLine(zeilen_anzahl.ToString() + " / " +
                        max_zeilen.ToString() + " / " + tmp.ToString() + " / " + letztes_proznet.ToString(), "Progress2 B");
                }
            }
        }
    }
}
