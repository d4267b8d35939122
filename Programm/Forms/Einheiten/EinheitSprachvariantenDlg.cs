/*
 * Lets the user edit the language variants of a unit's symbol, singular name and plural name. Each
 * of the three texts sits in its own MehrsprachenTextTab inside a group box. The constructor
 * prepares the unit's three MehrsprachenText objects, fills their base-language entry, binds them
 * to the tabs and builds the context menus. Only tabart1 shows usable tab headers, and its
 * selection handler moves tabart2 and tabart3 to the page with the same SprachID. Adding or
 * deleting a language acts on all three tabs together, and deleting also removes the matching
 * SprachText from the unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Data;

using Daten;

using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace Forms.Einheiten
{
    /// <summary>
    /// Dialog built on ZephirDialog. Its OK and cancel buttons live in the inherited buttonPanel,
    /// which InitializeComponent only repositions.
    /// </summary>
    public class EinheitSprachvariantenDlg : ZephirDialog
    {
        /// <summary>
        /// User captured in the constructor. Benutzerspracheintragerzeugen passes it to each
        /// MehrsprachenText it creates.
        /// </summary>
        User user;
        /// <summary>
        /// Unit whose three language collections are read and changed in place. Additions and
        /// deletions made here act directly on this object.
        /// </summary>
        WindowsControlLibrary.SpecialControls.Einheiten.Einheit Einheit;

        private IContainer components;
        private GroupBox gbEinheitenname;
        public MehrsprachenTextTab tabart2;
        private GroupBox gbEinheitzeichen;
        /// <summary>
        /// Editor for the unit symbol. Its tab headers are the only visible ones, so it drives the
        /// language selection of tabart2 and tabart3.
        /// </summary>
        public MehrsprachenTextTab tabart1;
        private GroupBox gbEinheitnahmeMehrzahl;
        public MehrsprachenTextTab tabart3;

        /// <summary>
        /// Bezeichnung, BezeichnungMehrzahl and EinheitZeichen are written into existing
        /// base-language entries that already have a TexteID. Entries without one take their text
        /// from the unit's own properties instead.
        /// </summary>
        public EinheitSprachvariantenDlg(WindowsControlLibrary.SpecialControls.Einheiten.Einheit Einheit, string Bezeichnung, string BezeichnungMehrzahl, string EinheitZeichen)
        {
// Without a current user, the constructor returns before InitializeComponent, so the dialog has no
// controls and its fields stay null.
if(User.Current == null)return;
            InitializeComponent();

            user = User.Current;
            this.Einheit = Einheit;

            tabart1.MandantenspracheModus = false ;
            tabart2.MandantenspracheModus = false;
            tabart3.MandantenspracheModus = false;


            tabart1.User = User.Current;
            tabart2.User = User.Current;
            tabart3.User = User.Current;

            tabart1.FontVorgabe( SchriftartVoreinstellungen.ArtikelTexte);
            tabart2.FontVorgabe(SchriftartVoreinstellungen.ArtikelTexte);
            tabart3.FontVorgabe(SchriftartVoreinstellungen.ArtikelTexte);

            tabart1.tabcontrolsnichtsynchronisieren = false;
            tabart2.tabcontrolsnichtsynchronisieren = false;
            tabart3.tabcontrolsnichtsynchronisieren = false;

            // index counts the position of each SprachText in Texte, so
            // Benutzerspracheintragerzeugen can address the base-language entry by position.
            // Example: if the base language is the third text, it receives index 2.
            int index = 0;
            if(Einheit.ZeichenSprachvarianten!=null)
            {
                foreach (SprachText st in Einheit.ZeichenSprachvarianten.Texte)
                {
                    if (st.SprachID == User.Current.Sprache.BasisSprachID)
                    {
                        // A TexteID of 0 is treated as an entry that was never stored, so its text
                        // is taken from the unit itself rather than from the constructor
                        // arguments.
                        if(st.TexteID==0) 
                        {
                            Benutzerspracheintragerzeugen(1, index);
                        }
                        else
                        {
                            st.Rtf = RichTextConverter.ConvertTextToRtf(EinheitZeichen, null);
                        }
                    }
                    index++;
                }
            }
            else
            {
                // When the unit has no symbol variants yet, a new MehrsprachenText is created and
                // its first entry is filled from Einheitenzeichen.
                Benutzerspracheintragerzeugen(1, index);
            }
            index = 0;
            if(Einheit.BezeichnungSprachvarianten!= null)
            {
                foreach (SprachText st in Einheit.BezeichnungSprachvarianten.Texte)
                {
                    if (st.SprachID == User.Current.Sprache.BasisSprachID)
                    {
                        if (st.TexteID == 0)
                        {
                            Benutzerspracheintragerzeugen(2, index);
                        }
                        else
                        {
                            st.Rtf = RichTextConverter.ConvertTextToRtf(Bezeichnung, null);
                        }
                    }
                    index++;
                }
            }
            else
            {
                Benutzerspracheintragerzeugen(2, index);
            }
            index = 0;
            if (Einheit.BezeichnungMehrzahlSprachvarianten != null)
            {
                foreach (SprachText st in Einheit.BezeichnungMehrzahlSprachvarianten.Texte)
                {
                    if (st.SprachID == User.Current.Sprache.BasisSprachID)
                    {
                        if (st.TexteID == 0)
                        {
                            Benutzerspracheintragerzeugen(3, index);
                        }
                        else
                        {
                            st.Rtf = RichTextConverter.ConvertTextToRtf(BezeichnungMehrzahl, null);
                        }
                    }
                    index++;
                }
            }
            else
            {
                Benutzerspracheintragerzeugen(3, index);
            }
            // The tabs are bound only after all three collections exist and are filled, because
            // the null branches above create them.
            tabart1.MehrsprachenText = Einheit.ZeichenSprachvarianten;
            tabart2.MehrsprachenText = Einheit.BezeichnungSprachvarianten;
            tabart3.MehrsprachenText = Einheit.BezeichnungMehrzahlSprachvarianten;

            // The same handler is also attached to tabart2 in InitializeComponent, so selection
            // changes on either control run it.
            tabart1.SelectedIndexChanged += tabart1_SelectedIndexChanged;

            tabart1.MouseUp += new MouseEventHandler(MouseWasUpTabart1);
            // The default menu items are replaced, so each tab's context menu offers exactly the
            // dialog's own Neu and Löschen handlers, which act on all three tabs.
            tabart1.sprachTabContextMenu.MenuItems.Clear();
            tabart1.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(NeueSprache)));
            tabart1.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(SpracheLöschen)));

            tabart2.sprachTabContextMenu.MenuItems.Clear();
            tabart2.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(NeueSprache)));
            tabart2.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(SpracheLöschen)));

            tabart3.sprachTabContextMenu.MenuItems.Clear();
            tabart3.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(NeueSprache)));
            tabart3.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(SpracheLöschen)));

            // AktualisiereContextmenu handles only the first flag that is true, so each tab
            // control needs its own call.
            AktualisiereContextmenu(true, false, false);
            AktualisiereContextmenu(false, true, false);
            AktualisiereContextmenu(false, false, true);

            // With a fixed size mode, an ItemSize of 0 by 1 shrinks the headers of tabart2 and
            // tabart3 to one pixel. Their pages can then only be switched through tabart1.
            tabart2.SizeMode = TabSizeMode.Fixed;
            tabart2.ItemSize = new Size(0, 1);
            tabart3.SizeMode = TabSizeMode.Fixed;
            tabart3.ItemSize = new Size(0, 1);

            // For system units, the symbol editor on the selected page is locked.
            // tabart1_SelectedIndexChanged repeats this for each page selected later.
            if( Einheit?.SystemEigen ??false )
            {
                if (tabart1.SelectedTab?.Controls.Count > 0)
                {
                    var rtb = tabart1.SelectedTab.Controls[0] as FenvitoRichTextBox;
                    if( rtb != null )
                    {
                        rtb.Protected = true;
                    }
                }
            }

            // Opens the base-language page in tabart1 and tabart2. The outer break stops the
            // search after the first match. An id of 0 or below skips the search and keeps the
            // designer's default index.
            int id = User.Current.Sprache.BasisSprachID;
            if (id > 0)
            {
                for (int i = 0; i < tabart1.TabPages.Count; i++)
                {
                    TabPage tp = tabart1.TabPages[i];
                    if (tp != tabart1.tabPageNeu && tp.Controls.Count > 0)
                    {
                        SprachText st = tp.Controls[0].Tag as SprachText;
                        if (st != null && st.SprachID == id)
                        {
                            tabart1.SelectedIndex = i;
                            for (int j = 0; j < tabart2.TabPages.Count; j++)
                            {
                                TabPage tp2 = tabart2.TabPages[j];
                                if (tp2 != tabart2.tabPageNeu && tp2.Controls.Count > 0)
                                {
                                    SprachText st2 = tp2.Controls[0].Tag as SprachText;
                                    if (st2 != null && st2.SprachID == id)
                                    {
                                        tabart2.SelectedIndex = j;
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a separator and then Neu and Löschen to an editor's own context menu. Each call
        /// appends again, so calling it twice for the same editor duplicates the items.
        /// </summary>
        private void AppendMenu(ContextMenu CM)
        {
            CM.MenuItems.Add("-");
            CM.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(NeueSprache)));
            CM.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(SpracheLöschen)));
        }
        /// <summary>
        /// Extends the editor menus of every language page in one tab control. The flags are
        /// checked as an else-if chain. Only for tabart1 does the page itself also get
        /// sprachTabContextMenu.
        /// </summary>
        private void AktualisiereContextmenu(bool TabArt1, bool TabArt2, bool TabArt3)
        {
            if (TabArt1)
            {
                foreach (TabPage tp in tabart1.TabPages)
                {
                    if (tp != tabart1.tabPageNeu)
                    {
                        // Assumes every page except tabPageNeu has at least one control.
                        // Controls[0] would throw on an empty page.
                        if (tp.Controls[0] is FenvitoRichTextBox)
                            AppendMenu(tp.Controls[0].ContextMenu);

                        tp.ContextMenu = tabart1.sprachTabContextMenu;
                    }
                }
            }
            else if (TabArt2)
            {
                foreach (TabPage tp in tabart2.TabPages)
                {
                    if (tp != tabart2.tabPageNeu && tp.Controls[0] is FenvitoRichTextBox)
                        AppendMenu(tp.Controls[0].ContextMenu);
                }
            }
            else if (TabArt3)
            {
                foreach (TabPage tp in tabart3.TabPages)
                {
                    if (tp != tabart3.tabPageNeu && tp.Controls[0] is FenvitoRichTextBox)
                        AppendMenu(tp.Controls[0].ContextMenu);
                }
            }
        }
        /// <summary>
        /// order selects the text kind: 1 is the symbol, 2 the singular name and 3 the plural name.
        /// Any other value does nothing. A missing collection is created first. The entry at Index
        /// then gets the unit's stored text, converted to RTF when it is not already RTF.
        /// </summary>
        private void Benutzerspracheintragerzeugen(int order, int Index)
        {
            MehrsprachenText mst = null;
            switch (order)
            {
                case 1:
                    if (Einheit.ZeichenSprachvarianten == null)
                    {
                        Einheit.ZeichenSprachvarianten = mst = new MehrsprachenText(user, MehrsprachenTextType.VERTEIL);
                    }
                    // In the null case the constructor passes Index 0, so this step relies on a
                    // freshly created MehrsprachenText already holding at least one entry.
                    Einheit.ZeichenSprachvarianten.Texte[Index].Rtf = RichTextConverter.ConvertToRtfIfNot(Einheit.Einheitenzeichen);
                    break;
                case 2:
                    if (Einheit.BezeichnungSprachvarianten == null)
                    {
                        Einheit.BezeichnungSprachvarianten = mst = new MehrsprachenText(user, MehrsprachenTextType.VERTEIL);
                    }
                    Einheit.BezeichnungSprachvarianten.Texte[Index].Rtf = RichTextConverter.ConvertToRtfIfNot(Einheit.Bezeichnung);
                    break;
                case 3:
                    if (Einheit.BezeichnungMehrzahlSprachvarianten == null)
                    {
                        Einheit.BezeichnungMehrzahlSprachvarianten = mst = new MehrsprachenText(user, MehrsprachenTextType.VERTEIL);
                    }
                    Einheit.BezeichnungMehrzahlSprachvarianten.Texte[Index].Rtf = RichTextConverter.ConvertToRtfIfNot(Einheit.Bezeichnung_Mehrzahl);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the language menu on a right-click over a tab header of tabart1, unless the
        /// control is protected. The clicked tab is selected first, so Löschen acts on that
        /// language.
        /// </summary>
        private void MouseWasUpTabart1(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && !tabart1.isProtected)
            {
                Point P = new Point(e.X, e.Y);
                for (int i = 0; i < tabart1.TabPages.Count; i++)
                {
                    // Index 0 is skipped. SpracheLöschen puts tabPageNeu back at this position,
                    // and the delete handler ignores it too.
                    if (tabart1.GetTabRect(i).Contains(P) && i != 0)
                    {
                        this.Focus();
                        tabart1.SelectedIndex = i;
                        tabart1.sprachTabContextMenu.Show(tabart1, P);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Asks for a language, excluding client languages, and adds it to every tab control that
        /// lacks it. The language becomes selected on all three. It also runs when tabPageNeu is
        /// selected, and then sender and e are null.
        /// </summary>
        private void NeueSprache(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                bool includemandant = false;
                using (Sprachauswahl sa = new Sprachauswahl(tabart1.User.Datenbankverbindung, includemandant))
                {
                    if (sa.ShowDialog(this) == DialogResult.OK)
                    {
                        foreach (TabPage tp in tabart1.TabPages)
                        {
                            // If tabart1 already has the language, its page is selected and the
                            // method returns. That selection runs tabart1_SelectedIndexChanged,
                            // which syncs the other two controls, so tabart2 and tabart3 need no
                            // new pages.
                            if (tp != tabart1.tabPageNeu && sa.SprachID == ((SprachText)tp.Controls[0].Tag).SprachID)
                            {
                                tabart1.SelectedTab = tp;
                                return;
                            }
                        }

                        // sprachtextneuSyn and tabpageneuSyn hold the newly created entry and page
                        // only until this method ends. All six are reset to null further down.
                        tabart1.sprachtextneuSyn = new SprachText(tabart1.mehrsprachenText, sa.SprachID, sa.Sprache);
                        tabart1.tabpageneuSyn = tabart1.NeuenSprachTabErzeugen(tabart1.sprachtextneuSyn.Sprache, "", tabart1.sprachtextneuSyn);

                        // For system units, a new symbol page starts with the unit's existing
                        // symbol instead of empty text.
                        if (Einheit != null && Einheit.SystemEigen && tabart1.tabpageneuSyn.Controls.Count > 0)
                        {
                            var rtb = tabart1.tabpageneuSyn.Controls[0] as FenvitoRichTextBox;
                            if( rtb != null)
                            {
                                rtb.Rtf = RichTextConverter.ConvertToRtfIfNot(Einheit.Einheitenzeichen);
                            }
                        }

                        if (tabart1.tabpageneuSyn.Controls[0] is FenvitoRichTextBox)
                            AppendMenu(tabart1.tabpageneuSyn.Controls[0].ContextMenu);

                        tabart1.tabpageneuSyn.ContextMenu = tabart1.sprachTabContextMenu;

                        // isnewb and isnewc are true when the language already exists in tabart2
                        // or tabart3. In that case the existing page is selected instead of adding
                        // a second page for the same SprachID.
                        bool isnewb = false;
                        foreach (TabPage tp in tabart2.TabPages)
                        {
                            if (tp != tabart2.tabPageNeu && sa.SprachID == ((SprachText)tp.Controls[0].Tag).SprachID)
                            {
                                tabart2.SelectedTab = tp;
                                isnewb = true;
                                break;
                            }
                        }
                        if (!isnewb)
                        {
                            tabart2.sprachtextneuSyn = new SprachText(tabart2.mehrsprachenText, sa.SprachID, sa.Sprache);
                            tabart2.tabpageneuSyn = tabart2.NeuenSprachTabErzeugen(tabart2.sprachtextneuSyn.Sprache, "", tabart2.sprachtextneuSyn);

                            if (tabart2.tabpageneuSyn.Controls[0] is FenvitoRichTextBox)
                                AppendMenu(tabart2.tabpageneuSyn.Controls[0].ContextMenu);

                            tabart2.tabpageneuSyn.ContextMenu = tabart2.sprachTabContextMenu;
                        }
                        bool isnewc = false;
                        foreach (TabPage tp in tabart3.TabPages)
                        {
                            if (tp != tabart3.tabPageNeu && sa.SprachID == ((SprachText)tp.Controls[0].Tag).SprachID)
                            {
                                tabart3.SelectedTab = tp;
                                isnewc = true;
                                break;
                            }
                        }
                        if (!isnewc)
                        {
                            tabart3.sprachtextneuSyn = new SprachText(tabart3.mehrsprachenText, sa.SprachID, sa.Sprache);
                            tabart3.tabpageneuSyn = tabart3.NeuenSprachTabErzeugen(tabart3.sprachtextneuSyn.Sprache, "", tabart3.sprachtextneuSyn);

                            if (tabart3.tabpageneuSyn.Controls[0] is FenvitoRichTextBox)
                                AppendMenu(tabart3.tabpageneuSyn.Controls[0].ContextMenu);

                            tabart3.tabpageneuSyn.ContextMenu = tabart3.sprachTabContextMenu;
                        }

                        // Moving tabart1 to the new page runs tabart1_SelectedIndexChanged, which
                        // selects the matching pages in tabart2 and tabart3.
                        tabart1.SelectedTab = tabart1.tabpageneuSyn;
                        tabart1.SelectedTab.Controls[0].Focus();

                        tabart1.sprachtextneuSyn = null;
                        tabart1.tabpageneuSyn = null;

                        tabart2.sprachtextneuSyn = null;
                        tabart2.tabpageneuSyn = null;

                        tabart3.sprachtextneuSyn = null;
                        tabart3.tabpageneuSyn = null;
                    }
                    else
                    {
                        // On cancel, selection leaves tabPageNeu and returns to the last page. It
                        // falls back to index 1 when lastTabPageIndex is 0 or negative. Staying on
                        // tabPageNeu would leave the new-language page selected.
                        tabart1.SelectedIndex = tabart1.lastTabPageIndex <= 0 ? 1 : tabart1.lastTabPageIndex;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the language of the selected tabart1 page from all three unit collections and
        /// all three tab controls. Index 0 and the base language are refused. While pages are
        /// removed, the selection handlers are detached so that index changes do not sync tabs or
        /// open the language dialog.
        /// </summary>
        private void SpracheLöschen(object sender, EventArgs e)
        {
            if (tabart1.SelectedIndex > 0)
            {
                SprachText spt = (SprachText)tabart1.TabPages[tabart1.SelectedIndex].Controls[0].Tag;
                int sprachID = spt.SprachID;
                // The base language holds the texts the constructor fills, so deleting it is
                // refused with a warning.
                if (spt.SprachID == tabart1.User.Sprache.BasisSprachID)
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Standardsprache kann nicht gelöscht werden."), Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Detached before any page is removed, because RemoveAt changes SelectedIndex and
                // would otherwise run these handlers in the middle of the deletion.
                tabart1.SelectedIndexChanged -= tabart1.MehrsprachenTextTab_SelectedIndexChanged;
                tabart1.SelectedIndexChanged -= tabart1_SelectedIndexChanged;

                tabart2.SelectedIndexChanged -= tabart2.MehrsprachenTextTab_SelectedIndexChanged;

                tabart3.SelectedIndexChanged -= tabart3.MehrsprachenTextTab_SelectedIndexChanged;

                // wird gebraucht, um aktuellen Tab auch in anderen MehrsprachTabs zu löschen
				string tabPageText = tabart1.SelectedTab.Text;

                try
                {
                    // Each collection may be null or may lack the language. The lookups therefore
                    // use null propagation, and Remove and Delete run only for an entry that was
                    // actually found.
                    var spText = Einheit.ZeichenSprachvarianten?.Texte.FirstOrDefault(t => t.SprachID == sprachID);
					Einheit.ZeichenSprachvarianten?.Texte.Remove(spText);
					spText?.Delete();

                    var spTextB = Einheit.BezeichnungSprachvarianten?.Texte.FirstOrDefault(t => t.SprachID == sprachID);
                    if (spTextB != null)
                    {
                        Einheit.BezeichnungSprachvarianten.Texte.Remove(spTextB);
                        spTextB?.Delete();
                    }

                    var spTextM = Einheit.BezeichnungMehrzahlSprachvarianten?.Texte.FirstOrDefault(t => t.SprachID == sprachID);
                    if (spTextM != null)
                    {
                        Einheit.BezeichnungMehrzahlSprachvarianten.Texte.Remove(spTextM);
                        spTextM?.Delete();
                    }

                    // After the removal, an index of 0 means the selection fell onto the first
                    // position. That slot is set back to tabPageNeu, and index 1 is selected when
                    // a language page remains.
                    tabart1.TabPages.RemoveAt(tabart1.SelectedIndex);
                    if (tabart1.SelectedIndex == 0)
                    {
                        tabart1.TabPages[0] = tabart1.tabPageNeu;
                        if (tabart1.TabPages.Count > 1)
                        {
                            tabart1.SelectedIndex = 1;
                        }
                    }


					// den Tab auch in anderen MehrsprachTabs löschen 
                    if (tabPageText == tabart2.SelectedTab.Text)
                    {
                        // The matching page in tabart2 and tabart3 is found by comparing the
                        // selected tab's caption with the deleted one. This relies on both
                        // controls having been synced to the same language beforehand.
                        tabart2.TabPages.RemoveAt(tabart2.SelectedIndex);
                        if (tabart2.SelectedIndex == 0)
                        {
                            tabart2.TabPages[0] = tabart2.tabPageNeu;
                            if (tabart2.TabPages.Count > 1){ tabart2.SelectedIndex = 1;}
                        }
                    }

                    if (tabPageText == tabart3.SelectedTab.Text)
                    {
                        tabart3.TabPages.RemoveAt(tabart3.SelectedIndex);
                        if (tabart3.SelectedIndex == 0)
                        {
                            tabart3.TabPages[0] = tabart3.tabPageNeu;
                            if (tabart3.TabPages.Count > 1){tabart3.SelectedIndex = 1;}
                        }
                    }

                    // The handlers are attached again only after all three controls are
                    // consistent.
                    tabart1.SelectedIndexChanged += tabart1.MehrsprachenTextTab_SelectedIndexChanged;
                    tabart1.SelectedIndexChanged += tabart1_SelectedIndexChanged;

                    tabart2.SelectedIndexChanged += tabart2.MehrsprachenTextTab_SelectedIndexChanged;

                    tabart3.SelectedIndexChanged += tabart3.MehrsprachenTextTab_SelectedIndexChanged;
                }
                catch (EvaluateException ex)
                {
                    // An EvaluateException also restores the handlers before the error is reported
                    // through VerweisManager.
                    tabart1.SelectedIndexChanged += tabart1.MehrsprachenTextTab_SelectedIndexChanged;
                    tabart1.SelectedIndexChanged += tabart1_SelectedIndexChanged;

                    tabart2.SelectedIndexChanged += tabart2.MehrsprachenTextTab_SelectedIndexChanged;

                    tabart3.SelectedIndexChanged += tabart3.MehrsprachenTextTab_SelectedIndexChanged;

                    VerweisManager.SendeAusnahme(ex);
                }
            }
        }

        #region Tagserhaltung in den anderen Tabs/Mehrsprache
        /// <summary>
        /// Selecting tabPageNeu opens the language dialog. Selecting any other page moves tabart2
        /// and tabart3 to the page with the same SprachID and locks the symbol editor for system
        /// units.
        /// </summary>
        private void tabart1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabart1.SelectedTab == tabart1.tabPageNeu)
            {
                NeueSprache(null, null);
            }
            else
            {
                // The hard casts to SprachText assume that every language page's first control
                // carries its SprachText in Tag.
                foreach (TabPage tp in tabart2.TabPages)
                {
                    if (tp != tabart2.tabPageNeu && ((SprachText)tabart1.SelectedTab.Controls[0].Tag).SprachID == ((SprachText)tp.Controls[0].Tag).SprachID)
                    {
                        tabart2.SelectedTab = tp;
                        break;
                    }
                }
                foreach (TabPage tp in tabart3.TabPages)
                {
                    if (tp != tabart3.tabPageNeu && ((SprachText)tabart1.SelectedTab.Controls[0].Tag).SprachID == ((SprachText)tp.Controls[0].Tag).SprachID)
                    {
                        tabart3.SelectedTab = tp;
                        break;
                    }
                }
                // Locking is done on each selection, because newly selected and newly created
                // pages start out editable.
                if (Einheit?.SystemEigen ?? false)
                {
                    if (tabart1.SelectedTab?.Controls.Count > 0)
                    {
                        var rtb = tabart1.SelectedTab.Controls[0] as FenvitoRichTextBox;
                        if (rtb != null)
                        {
                            rtb.Protected = true;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Frees the components container, if any, before the base class disposes the dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks the three group boxes vertically: the symbol at the top, the singular name in the
        /// middle and the plural name at the bottom. The button panel sits below them.
        /// SetChildIndex gives the docking and z-order that these positions depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbEinheitenname = new GroupBox();
            this.tabart2 = new MehrsprachenTextTab();
            this.gbEinheitzeichen = new GroupBox();
            this.tabart1 = new MehrsprachenTextTab();
            this.gbEinheitnahmeMehrzahl = new GroupBox();
            this.tabart3 = new MehrsprachenTextTab();
            this.buttonPanel.SuspendLayout();
            this.gbEinheitenname.SuspendLayout();
            this.gbEinheitzeichen.SuspendLayout();
            this.gbEinheitnahmeMehrzahl.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new Point(521, 8);
            // 
            // buOK
            // 
            this.buOK.Location = new Point(433, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new Point(0, 353);
            this.buttonPanel.Size = new Size(607, 40);
            // 
            // gbEinheitenname
            // 
            this.gbEinheitenname.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbEinheitenname.Controls.Add(this.tabart2);
            this.gbEinheitenname.Location = new Point(4, 117);
            this.gbEinheitenname.Name = "gbEinheitenname";
            this.gbEinheitenname.Size = new Size(600, 112);
            this.gbEinheitenname.TabIndex = 1002;
            this.gbEinheitenname.TabStop = false;
            this.gbEinheitenname.Text = "Einheitenname";
            // 
            // tabart2
            // 
            this.tabart2.Appearance = TabAppearance.FlatButtons;
            this.tabart2.ControlGuid = new Guid("11870335-b6f9-499e-9cae-e55055d5cd38");
            this.tabart2.Dock = DockStyle.Fill;
            this.tabart2.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tabart2.ItemSize = new Size(52, 18);
            this.tabart2.Location = new Point(3, 17);
            this.tabart2.MehrsprachenText = null;
            this.tabart2.Name = "tabart2";
            this.tabart2.PaletteMehrsprache = null;
            this.tabart2.Protected = false;
            this.tabart2.SelectedIndex = 0;
            this.tabart2.Size = new Size(594, 92);
            this.tabart2.TabIndex = 0;
            this.tabart2.Text = "MehrsprachenTextTab";
            this.tabart2.User = null;
            this.tabart2.SelectedIndexChanged += new EventHandler(this.tabart1_SelectedIndexChanged);
            // 
            // gbEinheitzeichen
            // 
            this.gbEinheitzeichen.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbEinheitzeichen.Controls.Add(this.tabart1);
            this.gbEinheitzeichen.Location = new Point(4, 2);
            this.gbEinheitzeichen.Name = "gbEinheitzeichen";
            this.gbEinheitzeichen.Size = new Size(600, 112);
            this.gbEinheitzeichen.TabIndex = 1003;
            this.gbEinheitzeichen.TabStop = false;
            this.gbEinheitzeichen.Text = "Einheitenzeichen";
            // 
            // tabart1
            // 
            this.tabart1.Appearance = TabAppearance.FlatButtons;
            this.tabart1.ControlGuid = new Guid("11870335-b6f9-499e-9cae-e55055d5cd38");
            this.tabart1.Dock = DockStyle.Fill;
            this.tabart1.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tabart1.ItemSize = new Size(52, 18);
            this.tabart1.Location = new Point(3, 17);
            this.tabart1.MehrsprachenText = null;
            this.tabart1.Name = "tabart1";
            this.tabart1.PaletteMehrsprache = null;
            this.tabart1.Protected = false;
            this.tabart1.SelectedIndex = 0;
            this.tabart1.Size = new Size(594, 92);
            this.tabart1.TabIndex = 0;
            this.tabart1.Text = "MehrsprachenTextTab";
            this.tabart1.User = null;
            // 
            // gbEinheitnahmeMehrzahl
            // 
            this.gbEinheitnahmeMehrzahl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbEinheitnahmeMehrzahl.Controls.Add(this.tabart3);
            this.gbEinheitnahmeMehrzahl.Location = new Point(1, 236);
            this.gbEinheitnahmeMehrzahl.Name = "gbEinheitnahmeMehrzahl";
            this.gbEinheitnahmeMehrzahl.Size = new Size(600, 112);
            this.gbEinheitnahmeMehrzahl.TabIndex = 1004;
            this.gbEinheitnahmeMehrzahl.TabStop = false;
            this.gbEinheitnahmeMehrzahl.Text = "Einheitenname Mehrzahl";
            // 
            // tabart3
            // 
            this.tabart3.Appearance = TabAppearance.FlatButtons;
            this.tabart3.ControlGuid = new Guid("11870335-b6f9-499e-9cae-e55055d5cd38");
            this.tabart3.Dock = DockStyle.Fill;
            this.tabart3.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tabart3.ItemSize = new Size(52, 18);
            this.tabart3.Location = new Point(3, 17);
            this.tabart3.MehrsprachenText = null;
            this.tabart3.Name = "tabart3";
            this.tabart3.PaletteMehrsprache = null;
            this.tabart3.Protected = false;
            this.tabart3.SelectedIndex = 0;
            this.tabart3.Size = new Size(594, 92);
            this.tabart3.TabIndex = 0;
            this.tabart3.Text = "MehrsprachenTextTab";
            this.tabart3.User = null;
            // 
            // EinheitSprachvariantenDlg
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(607, 393);
            this.Controls.Add(this.gbEinheitnahmeMehrzahl);
            this.Controls.Add(this.gbEinheitenname);
            this.Controls.Add(this.gbEinheitzeichen);
            this.FormSize = new Size(623, 432);
            this.Location = new Point(0, 0);
            this.Name = "EinheitSprachvariantenDlg";
            this.Text = "Sprachvarianten";
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.Controls.SetChildIndex(this.gbEinheitzeichen, 0);
            this.Controls.SetChildIndex(this.gbEinheitenname, 0);
            this.Controls.SetChildIndex(this.gbEinheitnahmeMehrzahl, 0);
            this.buttonPanel.ResumeLayout(false);
            this.gbEinheitenname.ResumeLayout(false);
            this.gbEinheitzeichen.ResumeLayout(false);
            this.gbEinheitnahmeMehrzahl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
	}
}
