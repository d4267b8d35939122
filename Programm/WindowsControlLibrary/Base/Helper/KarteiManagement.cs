/*
 * Keeps the user-defined tab pages of one FenvitoTabControl in step with the dynKartei table, and
 * with the dynSynapse rows keyed by the same tab name. Pages are built from rows at start, created
 * together with a new row, renamed and deleted. Each database change runs in a transaction on
 * DbConnection.Current and is rolled back on failure. Every page holds one dynamic field control,
 * which is also tracked in the list shared with the caller. Rows are matched by the control's Guid
 * plus the page text, so the text shown on a tab is also its database key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.Base.Helper
{
    public class KarteiManagement
    {
        private DbConnection dbConn;
        private TabControl TabControl;
        /// <summary>
        /// List of the dynamic fields on all managed pages; the constructor replaces it with the
        /// caller's list, so additions and removals made here are seen by the caller.
        /// </summary>
        private List<IDynamischesFeld> al = new List<IDynamischesFeld>();

        /// <summary>
        /// TabControl must be a FenvitoTabControl, because every database method casts it to read
        /// ControlGuid.
        /// </summary>
        public KarteiManagement(TabControl TabControl, string FenvitoKlassenInfo, List<IDynamischesFeld> AL)
        {
            dbConn = DbConnection.Current;
            this.TabControl = TabControl;
            al = AL;
        }

        public void Karteikarte_delete(TabPage Helppage)
        {
            try
            {
                // The page is identified by its current text, which goes through EscapeFullText
                // before it is placed between quotes in the filter.
                string filter = "aTabControlGuid='" + ((FenvitoTabControl)this.TabControl).ControlGuid.ToString() + "' and aKartei = '" + DbTools.EscapeFullText(Helppage.Text) + "'";
                dbConn.BeginTransaction();
                dbConn.DeleteRow("dynKartei", filter);
                dbConn.DeleteMultipleRows("DynSynapse", filter);
                // Each control on the page is cast to IDynamischesFeld; a control that isn't one
                // throws, which lands in the catch and rolls both deletions back.
                foreach (IDynamischesFeld i in Helppage.Controls)
                    al.Remove(i);
                dbConn.Commit();
                // The page is disposed only after the commit, so a failed deletion leaves it on
                // screen.
                Helppage.Dispose();
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Kartei konnte nicht gelöscht werden: {0}", ex.Message));
            }
        }

        public string Karteikarte_GetText(TabPage Page)
        {
            return Page.Text;
        }
        
        public void Karteikarte_Umbenennen(TabPage Helppage, string Text)
        {
            // An empty name leaves the page and the database unchanged, without an error.
            if (Text != "")
            {
                // The filter is built from the old text, before the page is renamed.
                string filter = "aTabControlGuid='" + ((FenvitoTabControl)this.TabControl).ControlGuid.ToString() + "' AND aKartei = '" + DbTools.EscapeFullText(Helppage.Text) + "'";
                foreach (Control c in TabControl.Controls)
                {       //prüfen, ob der Karteiname schon existiert
                    // The comparison ignores case, so renaming to "Kunde" fails if another page is
                    // called "kunde". The page being renamed is skipped, so changing only its case
                    // is allowed. The message-less exception is thrown before any database work.
                    if (c != Helppage && c.Text.ToLower().Equals(Text.ToLower()))
                    {
                        throw new Exception();
                    }
                }
                try
                {
                    dbConn.BeginTransaction();
                    dbConn.UpdateValues("dynKartei", filter, new Parameter("aKartei", Text));
                    dbConn.UpdateValues("dynSynapse", filter, new Parameter("aKartei", Text));
                    dbConn.Commit();
                    // The page text changes only after the commit; on failure it keeps its old
                    // name and the caller gets a plain Exception instead of the original error.
                    Helppage.Text = Text;
                }
                catch
                {
                    dbConn.Rollback();
                    throw new Exception();
                }
            }
        }

        public void KarteikartenLaden()                                                                //Ladet bei Programmstart alle dynamischen Karteikarten aus der Datenbank und legt sie als TabPages an
        {         
            if (TabControl != null)
            {
                // Selects every saved tab of this control; each row becomes one page, in the order
                // the query returns them.
                string filter = "SELECT * FROM DynKartei WHERE aTabControlGuid='" + ((FenvitoTabControl)this.TabControl).ControlGuid.ToString() + "'";
                ZephirDataTable dt = new ZephirDataTable(DbConnection.Current, filter);
                while (!dt.EOF)
                {
                    TabPage TCneu = new TabPage();
                    TabControl.Controls.Add(TCneu);
                    TCneu.Tag = "kundenspezifisch";
                    // The name is "tcneu" plus the row ID, e.g. ID 7 gives "tcneu7", the same
                    // pattern neueKartei uses.
                    TCneu.Name = "tcneu" + dt.GetInt32("dynKarteiID").ToString();
                    TCneu.Text = dt.GetString("aKartei");
                    LadeDynFeld(TCneu);
                    dt.Next();
                }
            }
        }
        
        private void LadeDynFeld(TabPage TCneu)
        {
            Control Dynamik = new CustomizingModul.Controls.DynamischesFeld();
            // The size is only a starting value; Dock Fill then sizes the field to the page.
            Dynamik.Width = TabControl.Width - 4;
            Dynamik.Height = TabControl.Height;
            Dynamik.Dock = DockStyle.Fill;
            TCneu.Controls.Add(Dynamik);
            IDynamischesFeld i = (IDynamischesFeld)Dynamik;
            i.InitializeDynamicField(TabControl);
            al.Add(i);
        }

        public TabPage LadeTabPage(Point Point)
        {
            // Hit test on the tab headers: the left and top edges count as inside, the right and
            // bottom edges do not, e.g. a tab at X 10 with width 50 covers X 10 to 59. Returns
            // null when the point is on no tab.
            for (int i = 0; i < TabControl.TabCount; i++)
            {
                if (TabControl.GetTabRect(i).X <= Point.X)
                {
                    if (TabControl.GetTabRect(i).X + TabControl.GetTabRect(i).Width > Point.X)
                    {
                        if (TabControl.GetTabRect(i).Y <= Point.Y)
                        {
                            if (TabControl.GetTabRect(i).Y + TabControl.GetTabRect(i).Height > Point.Y)
                            {
                                TabPage h = (TabPage)TabControl.GetControl(i);
                                return h;
                            }
                        }
                    }
                }
            }
            return null;
        }

        public TabPage neueKartei()                               //Legt eine neue Kartei an 
        {
            TabPage TCneu = new TabPage();
            try
            {
                // The page is added and selected before its row exists, so the generated ID can
                // name it; if anything fails, the transaction is rolled back and the page
                // disposed.
                dbConn.BeginTransaction();

                TabControl.Controls.Add(TCneu);
                TCneu.Tag = "kundenspezifisch";
                LadeDynFeld(TCneu);
                TabControl.SelectedTab = TCneu;
                // The row is inserted with the placeholder name "new", and its ID goes into the
                // default title, e.g. ID 12 gives the translated "neue Kartei12".
                int dynKarteiID = dbConn.InsertValues_ID("dynKartei", new Parameter("aTabControlGuid", ((FenvitoTabControl)this.TabControl).ControlGuid.ToString()), new Parameter("aKartei","new")  );
                TCneu.Text = Sprachtools.Translate("neue Kartei{0}", dynKarteiID.ToString());
                TCneu.Name = "tcneu" + dynKarteiID.ToString();
                using (Form f = new CustomizingModul.Controls.ControlDialog(TCneu.Text))
                {
                    // If the dialog is cancelled, the default title is kept.
                    if (f.ShowDialog(TabControl.Parent) == DialogResult.OK)
                        TCneu.Text = ((IControlDialog)f).TextResult;
                }
                // The row is found again by its placeholder name "new" and given the final title.
                string filter = "aTabControlGuid='" + ((FenvitoTabControl)this.TabControl).ControlGuid.ToString() + "' and aKartei = 'new'";
                dbConn.UpdateValues("dynKartei", filter, new Parameter("aKartei", TCneu.Text));
                dbConn.Commit();
                return TCneu;
            }
            catch
            {
                dbConn.Rollback();
                TCneu.Dispose();
                // Any failure, including the database update, is reported as an invalid or
                // duplicate name, and null is returned.
                Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Der Karteiname ist ungültig. Bitte überprüfen Sie dass keine Karteinamen doppelt vergeben sind"));
                return null;
            }
        }
    }                     //KarteiManagement
}                                 //namespace
