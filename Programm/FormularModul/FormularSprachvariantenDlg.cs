/*
 * Edits the language variants of a form's Bezeichnung in a MehrsprachenTextTab. The constructor
 * writes the passed Bezeichnung into the entry for the user's base language, hands the form's
 * MehrsprachenText to the tab control, and installs Neu/Löschen menus on the tab strip and in each
 * rich-text editor. Selecting the tab control's tabPageNeu, or choosing Neu, opens a Sprachauswahl
 * dialog; the result either jumps to an existing tab for that language or creates a new one.
 * Löschen removes the selected tab unless it holds the Mandant's language. The handlers treat tab
 * index 0 as the place of tabPageNeu.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Daten;
using VerweisManager = Daten.VerweisManager;
using Daten.Basis.Formulare;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;

namespace FormularModul
{
    public class FormularSprachvariantenDlg : ZephirDialog
    {
        private GroupBox gbBezeichnung;
        public MehrsprachenTextTab tabart1;

        private Formular formular;

        /// <summary>
        /// Current user captured in the constructor. Benutzerspracheintragerzeugen uses it when it
        /// has to create a new MehrsprachenText.
        /// </summary>
        private User user;

        public FormularSprachvariantenDlg(Formular Formular, string Bezeichnung)
        {
            //
            // Erforderlich für die Unterstützung des Windows Form-Designers
            //
            InitializeComponent();

            // Without a current user the constructor stops after InitializeComponent, leaving
            // formular null and the tab control without text, handlers or menus.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            user = WindowsControlLibrary.Benutzerverwaltung.User.Current;

            formular = Formular;
            tabart1.User = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            tabart1.MandantenspracheModus = false;
            tabart1.FontVorgabe(WindowsControlLibrary.ZephirEinrichtung.SchriftartVoreinstellungen.ArtikelTexte);
            tabart1.tabcontrolsnichtsynchronisieren = false;

            int i = 0;
            formular.BezeichnungSprachText.RtfModus = false;
            foreach (SprachText s in formular.BezeichnungSprachText.Texte)
            {
                // Only the entry in the user's base language is touched. With TexteID 0 it is
                // filled by Benutzerspracheintragerzeugen at index i; otherwise its Rtf becomes
                // the passed Bezeichnung converted to RTF. Entries in other languages keep their
                // text.
                if (s.SprachID == WindowsControlLibrary.Benutzerverwaltung.User.Current.Sprache.BasisSprachID)
                {
                    if (s.TexteID == 0)
                    {
                        Benutzerspracheintragerzeugen(i);
                    }
                    else
                    {
                        s.Rtf = RichTextConverter.ConvertTextToRtf(Bezeichnung);
                    }
                }

                i++;
            }

            tabart1.MehrsprachenText = formular.BezeichnungSprachText;

            tabart1.SelectedIndexChanged += new EventHandler(tabart1_SelectedIndexChanged);
            tabart1.MouseUp += new MouseEventHandler(MouseWasUpTabart1);
            // The shared tab-strip menu is emptied and rebuilt with just Neu and Löschen, both
            // routed to this dialog's handlers.
            tabart1.sprachTabContextMenu.MenuItems.Clear();
            tabart1.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(NeueSprache)));
            tabart1.sprachTabContextMenu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(SpracheLöschen)));
            AktualisiereContextmenu();
        }

        /// <summary>
        /// Attaches menus to every language tab except tabPageNeu. Rich-text editors get a
        /// separator plus Neu and Löschen appended to their own menu, and the tab page gets the
        /// shared strip menu. Each call appends another set of items; in this class it runs once,
        /// from the constructor.
        /// </summary>
        private void AktualisiereContextmenu()
        {
            foreach (System.Windows.Forms.TabPage tp in tabart1.TabPages)
            {
                if (tp != tabart1.tabPageNeu)
                {
                    if (tp.Controls[0] is FenvitoRichTextBox)
                    {
                        AppendMenu(tp.Controls[0].ContextMenu);
                    }
                    tp.ContextMenu = tabart1.sprachTabContextMenu;
                }
            }
        }

        private void AppendMenu(ContextMenu cm)
        {
            cm.MenuItems.Add("-");
            cm.MenuItems.Add(new MenuItem(Sprachtools.Translate("Neu"), new EventHandler(NeueSprache)));
            cm.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(SpracheLöschen)));
        }

        /// <summary>
        /// Sets Texte[index].Rtf to the output of JSON_String_Text, passed through
        /// ConvertToRtfIfNot. If BezeichnungSprachText is null, it first creates a two-language
        /// MehrsprachenText for the stored user with RtfModus off.
        /// </summary>
        private void Benutzerspracheintragerzeugen(int index)
        {
            if (formular.BezeichnungSprachText == null)
            {
                formular.BezeichnungSprachText = new MehrsprachenText(user, 0, false);
                formular.BezeichnungSprachText.MehrsprachenTextModus = WindowsControlLibrary.SpecialControls.eMehrsprachenTextModus.ZweiSprachen;
                formular.BezeichnungSprachText.RtfModus = false;
            }
            formular.BezeichnungSprachText.Texte[index].Rtf = RichTextConverter.ConvertToRtfIfNot(formular.BezeichnungSprachText.JSON_String_Text());
        }

        /// <summary>
        /// On a right-click over an unprotected strip, the tab under the cursor is selected and the
        /// shared menu opens at the click point. Index 0 gets no menu, and the loop stops at the
        /// first tab hit.
        /// </summary>
        private void MouseWasUpTabart1(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (!tabart1.isProtected)
                {
                    Point p = new Point(e.X, e.Y);
                    for (int i = 0; i < tabart1.TabPages.Count; i++)
                    {
                        if (tabart1.GetTabRect(i).Contains(p))
                        {
                            if (i != 0)
                            {
                                Focus();
                                tabart1.SelectedIndex = i;
                                tabart1.sprachTabContextMenu.Show(tabart1, p);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a language via Sprachauswahl, telling it whether the text is in two-language
        /// mode. On OK, an existing tab with that SprachID is selected rather than duplicated.
        /// Otherwise a SprachText and tab are built through the tab control's
        /// sprachtextneuSyn/tabpageneuSyn fields, given the same menus as in
        /// AktualisiereContextmenu, and selected with its editor focused.
        /// </summary>
        private void NeueSprache(object sender, EventArgs e)
        {
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
            {
                return;
            }
            bool mehrsprachenTextModusPositionen = formular != null && formular.BezeichnungSprachText != null && formular.BezeichnungSprachText.MehrsprachenTextModus == eMehrsprachenTextModus.ZweiSprachen;
            using (Sprachauswahl dlg = new Sprachauswahl(DbConnection.Current, mehrsprachenTextModusPositionen))
            {
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (TabPage tp in tabart1.TabPages)
                    {
                        if (tp != tabart1.tabPageNeu)
                        {
                            // Every tab except tabPageNeu is expected to carry its SprachText in
                            // the Tag of its first control.
                            if (dlg.SprachID == ((SprachText)tp.Controls[0].Tag).SprachID)
                            {
                                tabart1.SelectedTab = tp;
                                return;
                            }
                        }
                    }
                    tabart1.sprachtextneuSyn = new SprachText(tabart1.mehrsprachenText, dlg.SprachID, dlg.Sprache);
                    tabart1.tabpageneuSyn = tabart1.NeuenSprachTabErzeugen(tabart1.sprachtextneuSyn.Sprache, "", tabart1.sprachtextneuSyn);
                    if (tabart1.tabpageneuSyn.Controls[0] is FenvitoRichTextBox)
                    {
                        AppendMenu(tabart1.tabpageneuSyn.Controls[0].ContextMenu);
                    }
                    tabart1.tabpageneuSyn.ContextMenu = tabart1.sprachTabContextMenu;
                    tabart1.SelectedTab = tabart1.tabpageneuSyn;
                    tabart1.SelectedTab.Controls[0].Focus();
                    tabart1.sprachtextneuSyn = null;
                    tabart1.tabpageneuSyn = null;
                }
                else
                {
                    // On Cancel, selection leaves index 0, where this method is reached by
                    // selecting tabPageNeu. It returns to the previous tab, or to index 1 when
                    // lastTabPageIndex is 0 or less.
                    if (tabart1.lastTabPageIndex > 0)
                    {
                        tabart1.SelectedIndex = tabart1.lastTabPageIndex;
                    }
                    else
                    {
                        tabart1.SelectedIndex = 1;
                    }
                }
            }
        }

        private void SpracheLöschen(object sender, EventArgs e)
        {
            // Index 0 is never removed. The tab holding the Mandant's SprachID is refused with a
            // warning.
            if (tabart1.SelectedIndex > 0)
            {
                if (((SprachText)tabart1.TabPages[tabart1.SelectedIndex].Controls[0].Tag).SprachID == Mandant.Current.SprachID)
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Standardsprache kann nicht gelöscht werden."), Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Both SelectedIndexChanged handlers are detached by delegate equality, so the
                // selection shift caused by RemoveAt cannot land on tabPageNeu and open the
                // language dialog. They are reattached after success and in the EvaluateException
                // path.
                tabart1.SelectedIndexChanged -= new EventHandler(tabart1.MehrsprachenTextTab_SelectedIndexChanged);
                tabart1.SelectedIndexChanged -= new EventHandler(tabart1_SelectedIndexChanged);
                string s = tabart1.SelectedTab.Text;
                try
                {
                    tabart1.TabPages.RemoveAt(tabart1.SelectedIndex);
                    // If removal left index 0 selected, tabPageNeu is written back to slot 0.
                    // Selection then moves to the first language tab when one exists.
                    if (tabart1.SelectedIndex == 0)
                    {
                        tabart1.TabPages[0] = tabart1.tabPageNeu;
                        if (tabart1.TabPages.Count > 1)
                        {
                            tabart1.SelectedIndex = 1;
                        }
                    }

                    tabart1.SelectedIndexChanged += new EventHandler(tabart1.MehrsprachenTextTab_SelectedIndexChanged);
                    tabart1.SelectedIndexChanged += new EventHandler(tabart1_SelectedIndexChanged);
                }
                catch (EvaluateException ex)
                {
                    tabart1.SelectedIndexChanged += new EventHandler(tabart1.MehrsprachenTextTab_SelectedIndexChanged);
                    tabart1.SelectedIndexChanged += new EventHandler(tabart1_SelectedIndexChanged);
                    VerweisManager.SendeAusnahme(ex);
                }
            }
        }

        private void tabart1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking tabPageNeu acts as the Neu command.
            if (tabart1.SelectedTab == tabart1.tabPageNeu)
            {
                NeueSprache(null, null);
            }
        }

        #region Vom Windows-Formular-Designer generierter Code

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in the shown designer code, so here only base.Dispose
            // does work.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbBezeichnung = new System.Windows.Forms.GroupBox();
            this.tabart1 = new WindowsControlLibrary.SpecialControls.MehrsprachenTextTab();
            this.buttonPanel.SuspendLayout();
            this.gbBezeichnung.SuspendLayout();
            this.SuspendLayout();
            // 
            // buAbbrechen
            // 
            this.buAbbrechen.Location = new System.Drawing.Point(521, 8);
            // 
            // buOK
            // 
            this.buOK.Location = new System.Drawing.Point(433, 8);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Location = new System.Drawing.Point(0, 231);
            this.buttonPanel.Size = new System.Drawing.Size(607, 40);
            // 
            // gbBezeichnung
            // 
            this.gbBezeichnung.Controls.Add(this.tabart1);
            this.gbBezeichnung.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBezeichnung.Location = new System.Drawing.Point(0, 0);
            this.gbBezeichnung.Name = "gbBezeichnung";
            this.gbBezeichnung.Size = new System.Drawing.Size(607, 231);
            this.gbBezeichnung.TabIndex = 1001;
            this.gbBezeichnung.TabStop = false;
            this.gbBezeichnung.Text = "Bezeichnung";
            // 
            // tabart1
            // 
            this.tabart1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabart1.ControlGuid = new System.Guid("11870335-b6f9-499e-9cae-e55055d5cd38");
            this.tabart1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabart1.ItemSize = new System.Drawing.Size(52, 18);
            this.tabart1.Location = new System.Drawing.Point(3, 17);
            this.tabart1.MehrsprachenText = null;
            this.tabart1.Name = "tabart1";
            this.tabart1.PaletteMehrsprache = null;
            this.tabart1.Protected = false;
            this.tabart1.SelectedIndex = 0;
            this.tabart1.Size = new System.Drawing.Size(601, 211);
            this.tabart1.TabIndex = 0;
            this.tabart1.Text = "MehrsprachenTextTab";
            this.tabart1.User = null;
            // 
            // FormularSprachvariantenDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(607, 271);
            this.Controls.Add(this.gbBezeichnung);
            this.Name = "FormularSprachvariantenDlg";
            this.Text = "Sprachvarianten";
            this.Controls.SetChildIndex(this.buttonPanel, 0);
            this.Controls.SetChildIndex(this.gbBezeichnung, 0);
            this.buttonPanel.ResumeLayout(false);
            this.gbBezeichnung.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Vom Windows-Formular-Designer generierter Code
    }
}
