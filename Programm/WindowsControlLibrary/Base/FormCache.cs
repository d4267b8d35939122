using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Daten;
using Logik;
using VerweisManager = Daten.VerweisManager;

namespace WindowsControlLibrary.Base
{
    public static class FormCache
    {
        /// <summary>
        /// Read from the settings on every call, so turning caching off takes effect on the next
        /// Request without clearing forms already cached.
        /// </summary>
        public static bool IstAktiv => ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().FormCache;
        /// <summary>
        /// Holds only hidden forms that are waiting for reuse; a form is taken out while it is
        /// handed out and put back when it closes.
        /// </summary>
        internal static List<Eintrag> cachedForms = new List<Eintrag>();

        static FormCache()
        {
            // Lets the GC support code empty the cache through Reset.
            Misc.GC_Support.ResetFormCache = Reset;
        }

        public static T Request<T>(Func<T> FormCreator, string KonstruktorSignatur = null) where T : MdiBaseForm
        {
            if (IstAktiv)
            {
                // An entry matches only on exact type and equal signature, so a null signature
                // matches only entries stored with null.
                var eintrag = cachedForms.Where(w => w.Type == typeof(T) && w.KonstruktorSignatur == KonstruktorSignatur).FirstOrDefault();
                if (eintrag != null)
                {
                    // Removed before the disposal check, so a disposed form leaves the cache and
                    // the recursive call then tries the next match or builds a new form.
                    cachedForms.Remove(eintrag);
                    if (eintrag.Form.Disposing || eintrag.Form.IsDisposed)
                    {
                        VerweisManager.SendMessage(string.Format("Gecachtes Formular '{0}' wurde bereits verworfen.", eintrag));
                        return Request(FormCreator, KonstruktorSignatur);
                    }
                    return (T)eintrag.Form;
                }
                eintrag = new Eintrag(FormCreator(), KonstruktorSignatur);
                eintrag.Form.useFormCache = true;
                // Attached once per new form and kept across reuse cycles, because the captured
                // entry is the one put back on each close.
                eintrag.Form.FormClosing += (sender, e) =>
                {
                    if (sender != eintrag.Form)
                        return;
                    // A close already cancelled by another handler leaves the form alone.
                    if (e.Cancel)
                        return;
                    if (!cachedForms.Contains(eintrag))
                    {
                        eintrag.Form.cachedDialogResult = eintrag.Form.DialogResult;
                        // Cancelling stops the close from disposing the form, so it can be hidden,
                        // detached from its MDI parent, freed and cached.
                        e.Cancel = true;
                        eintrag.Form.Visible = false;
                        eintrag.Form.MdiParent = null;
                        eintrag.Form.FreeForm();
                        cachedForms.Add(eintrag);
                    }
                    else
                        e.Cancel = true;
                };
                return (T)eintrag.Form;
            }
            else
                return FormCreator();
        }

        public static void Reset()
        {
            foreach (var eintrag in cachedForms)
                try
                {
                    // A failure while disposing one form is swallowed so the remaining forms are
                    // still disposed and the list is cleared.
                    eintrag.Form.Dispose();
                }
                catch { }
            cachedForms.Clear();
        }

        public class Eintrag
        {
            public Eintrag(MdiBaseForm Form, string KonstruktorSignatur)
            {
                this.Form = Form;
                this.KonstruktorSignatur = KonstruktorSignatur;
                this.Type = Form.GetType();
            }
            public Type Type { get; }
            public string KonstruktorSignatur { get; set; }
            public MdiBaseForm Form { get; set; }
            public override string ToString()
            {
                // Gives the type name, signature and window text that the discard message in
                // Request shows.
                return Type.Name + "/" + KonstruktorSignatur + "; " + Form.Text;
            }
        }
    }
}
