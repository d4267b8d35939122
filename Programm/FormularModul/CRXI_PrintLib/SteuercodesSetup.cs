/*
 * Edits sets of printer control codes stored in the table steuerbefehle. A search panel on the
 * left lists the sets, and selecting one loads it as a CC_Custom into the detail fields on two
 * tabs, one for the codes and one for printer assignment. The overridden record hooks Neu,
 * Bearbeiten, Speichern, Verwerfen, Löschen and Kopieren all work on the shared field cc. The
 * field cur_status decides, through UpdateButtons, which toolbar entries are enabled, and
 * IsLoading keeps programmatic selection changes from prompting to save. Installed printers are
 * read into avlPrinter and split between an assigned and an available list, and the assigned names
 * are stored as one newline-separated string. A test button loads a Crystal report file and prints
 * it through ZFormatEngine.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Printing;
using CrystalDecisions.CrystalReports.Engine;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary.Base;
using CallaTia.Basis;

namespace FormularModul.CRXI_PrintLib
{
	/// <summary>
	/// A master/detail form with the search panel docked on the left and the tab control inside the
	/// base form's detail panel. It overrides the base form's record hooks and its Datensatz
	/// property.
	/// </summary>
	public class SteuercodesSetup : WindowsControlLibrary.Base.MdiSplitterForm
	{
		/// <summary>
		/// Stored as an int in cur_status. UpdateButtons maps each value to one enable pattern for
		/// the toolbar: nothing selected, record shown, editing without changes, and editing with
		/// changes.
		/// </summary>
		private enum GlobStatus
		{
			STAT_NIX_SELECT = 0,
			STAT_IDLE = 1,
			STAT_BEARBEITEN = 2,
			STAT_MODIFIZIERT = 3
		}

		/// <summary>
		/// The record currently shown. It is null when nothing is selected, after deleting the last
		/// entry, or after discarding an unsaved new record. Neu, Kopieren and a selection change
		/// replace it.
		/// </summary>
		private CC cc = null; 
		/// <summary>
		/// Installed printer names as keys with null values, so the available list comes out in key
		/// order. Only the constructor that takes a user fills it. Maske_Laden clones it for each
		/// record and never changes it.
		/// </summary>
		private SortedList avlPrinter;
		/// <summary>
		/// One of the GlobStatus values as an int. It is read and advanced by UpdateButtons.
		/// </summary>
		private int cur_status;

		private System.ComponentModel.IContainer components = null;

		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label2;
		private WindowsControlLibrary.BaseControls.FenvitoTabControl tabControl1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label3;
		private WindowsControlLibrary.BaseControls.ZephirLabel label4;
		private WindowsControlLibrary.BaseControls.ZephirLabel label5;
		private WindowsControlLibrary.BaseControls.ZephirLabel label6;
		private WindowsControlLibrary.BaseControls.ZephirLabel label9;
		private WindowsControlLibrary.BaseControls.ZephirLabel label10;
		private WindowsControlLibrary.BaseControls.ZephirLabel label11;
		private WindowsControlLibrary.BaseControls.ZephirLabel label12;
		private WindowsControlLibrary.BaseControls.ZephirLabel label13;
		private WindowsControlLibrary.BaseControls.ZephirLabel label14;
		private WindowsControlLibrary.BaseControls.ZephirLabel label15;
		private WindowsControlLibrary.BaseControls.ZephirLabel label16;
		private WindowsControlLibrary.BaseControls.ZephirLabel label17;
		private WindowsControlLibrary.BaseControls.ZephirLabel label18;
		private WindowsControlLibrary.BaseControls.ZephirLabel label19;
		private WindowsControlLibrary.BaseControls.ZephirLabel label20;
		private WindowsControlLibrary.BaseControls.ZephirLabel label21;
		private WindowsControlLibrary.BaseControls.ZephirLabel label22;
		private WindowsControlLibrary.BaseControls.ZephirLabel label23;
		private WindowsControlLibrary.BaseControls.ZephirLabel label24;
		private WindowsControlLibrary.BaseControls.ZephirLabel label25;
		private WindowsControlLibrary.BaseControls.ZephirLabel label26;
		private WindowsControlLibrary.BaseControls.ZephirLabel label27;
		private WindowsControlLibrary.BaseControls.ZephirLabel label28;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbBoldOn;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbBoldOff;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbFont5;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbFont4;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbFont2;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbFont3;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbFont1;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbUnidir;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbBidir;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbDraftQ;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbLetterQ;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbUnderlineOff;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbUnderlineOn;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbItalicOff;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbItalicOn;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbCust3;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbCust2;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbCust1;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbSlot3;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbSlot2;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbSlot1;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbCust6;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbCust5;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbCust4;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbEpilog;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbProlog;
		private CCSuchPanel ccSuchPanel1;
		private System.Windows.Forms.GroupBox gbDetails;
		private WindowsControlLibrary.BaseControls.ZephirLabel label29;
		private WindowsControlLibrary.BaseControls.ZephirComboBox cbBaseCC;
		private WindowsControlLibrary.BaseControls.ZephirLabel label30;
		private WindowsControlLibrary.BaseControls.ZephirLabel label31;
		private WindowsControlLibrary.BaseControls.ZephirLabel label32;
		private WindowsControlLibrary.BaseControls.ZephirLabel label33;
		private WindowsControlLibrary.BaseControls.ZephirLabel label34;
		private WindowsControlLibrary.BaseControls.ZephirLabel label35;
		private WindowsControlLibrary.BaseControls.ZephirLabel label36;
		private WindowsControlLibrary.BaseControls.ZephirLabel label37;
		private WindowsControlLibrary.BaseControls.ZephirLabel label38;
		private WindowsControlLibrary.BaseControls.ZephirLabel label39;
		private WindowsControlLibrary.BaseControls.ZephirLabel label40;
		private WindowsControlLibrary.BaseControls.ZephirLabel label41;
		private WindowsControlLibrary.BaseControls.ZephirLabel label42;
		private WindowsControlLibrary.BaseControls.ZephirLabel label43;
		private WindowsControlLibrary.BaseControls.ZephirLabel label44;
		private WindowsControlLibrary.BaseControls.ZephirLabel label45;
		private WindowsControlLibrary.BaseControls.ZephirLabel label46;
		private WindowsControlLibrary.BaseControls.ZephirLabel label47;
		private WindowsControlLibrary.BaseControls.ZephirLabel label48;
		private WindowsControlLibrary.BaseControls.ZephirLabel label49;
		private WindowsControlLibrary.BaseControls.ZephirLabel label51;
		private WindowsControlLibrary.BaseControls.ZephirLabel label52;
		private WindowsControlLibrary.BaseControls.ZephirLabel label53;
		private WindowsControlLibrary.BaseControls.ZephirLabel label54;
		private WindowsControlLibrary.BaseControls.ZephirLabel label55;
		private WindowsControlLibrary.BaseControls.ZephirLabel label57;
		private WindowsControlLibrary.BaseControls.ZephirLabel label58;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label59;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbBeschreibung;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbName;
		/// <summary>
		/// Its Click runs button1_Click, which is the test print, while button1 below is the
		/// file-browse button.
		/// </summary>
		private System.Windows.Forms.Button btPrtTest;
		private WindowsControlLibrary.BaseControls.ZephirLabel label60;
		private WindowsControlLibrary.BaseControls.ZephirLabel label62;
		/// <summary>
		/// The designer limits the offsets to -1000..1000 and the DPI fields to 0..1200. The
		/// tooltip on the DPI fields says 0 means the driver resolution applies.
		/// </summary>
		private WindowsControlLibrary.SpecialControls.IntegerTextBox itbOfsX;
		private WindowsControlLibrary.SpecialControls.IntegerTextBox itbOfsY;
		private WindowsControlLibrary.SpecialControls.IntegerTextBox itbDpiY;
		private WindowsControlLibrary.SpecialControls.IntegerTextBox itbDpiX;
		private WindowsControlLibrary.BaseControls.ZephirLabel label61;
		private WindowsControlLibrary.BaseControls.ZephirLabel label63;
		private WindowsControlLibrary.BaseControls.ZephirLabel label64;
		private WindowsControlLibrary.BaseControls.ZephirLabel label65;
		private WindowsControlLibrary.BaseControls.ZephirLabel label66;
		private WindowsControlLibrary.BaseControls.ZephirLabel label67;
		private WindowsControlLibrary.BaseControls.ZephirLabel label68;
		private WindowsControlLibrary.BaseControls.ZephirLabel label69;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbPaper2;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbPaper3;
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbPaper1;
		private System.Windows.Forms.TabPage tpCC;
		private System.Windows.Forms.TabPage tpPrtAssign;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ColumnHeader chPrinter1;
		private System.Windows.Forms.ColumnHeader chPrinter2;
		private WindowsControlLibrary.BaseControls.ZephirLabel label7;
		private WindowsControlLibrary.BaseControls.ZephirLabel label8;
		/// <summary>
		/// Printers assigned to the current set. Items are moved between this list and
		/// zlvAvlPrinter, never copied, so a name appears in only one of the two lists.
		/// </summary>
		private WindowsControlLibrary.BaseControls.ListViewControl.BaseListView zlvAsgPrinter;
		private WindowsControlLibrary.BaseControls.ListViewControl.BaseListView zlvAvlPrinter;
		private WindowsControlLibrary.BaseControls.ZephirButton zbAlleDrucker;
		private WindowsControlLibrary.BaseControls.ZephirButton zbKeineDrucker;
		private WindowsControlLibrary.BaseControls.ZephirButton zbPlusDrucker;
		private WindowsControlLibrary.BaseControls.ZephirButton zbMinusDrucker;
		private WindowsControlLibrary.BaseControls.ZephirLabel label50;
		private WindowsControlLibrary.BaseControls.ZephirComboBox cbCodepage;
		/// <summary>
		/// The browse button. Its Click runs button1_Click_1, which fills ztbTestfileName.
		/// </summary>
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Path of the Crystal report used by the test print. It is not part of the record and is
		/// not saved, and it keeps the normal font.
		/// </summary>
		private WindowsControlLibrary.BaseControls.ZephirTextBox ztbTestfileName;
		/// <summary>
		/// The dtbC fields hold Font1_Scale through Font5_Scale, and dtbC1s holds Font1_Offset.
		/// They are converted between float and decimal on load and save.
		/// </summary>
		private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbC5;
		private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbC3;
		private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbC1;
		private WindowsControlLibrary.BaseControls.ZephirLabel label137;
		private WindowsControlLibrary.BaseControls.ZephirLabel label56;
		private WindowsControlLibrary.BaseControls.ZephirLabel label70;
		private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbC4;
		private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbC2;
		private WindowsControlLibrary.BaseControls.ZephirLabel label72;
		private WindowsControlLibrary.BaseControls.ZephirLabel label73;
		private WindowsControlLibrary.SpecialControls.DecimalTextBox dtbC1s;

		#region "Properties"
		/// <summary>
		/// Hands the current record to the base form. It is null whenever the form is empty.
		/// </summary>
		protected override DatabaseLibrary.Base.IDatensatz Datensatz
		{
			get
			{
				return this.cc;
			}
		}
		#endregion
		#region Methoden
		/// <summary>
		/// This constructor only sets the layout and shows the copy entry. It does not call
		/// InitForm, start the search, attach list handlers or read printers, so avlPrinter stays
		/// null.
		/// </summary>
		public SteuercodesSetup() : base(CallaTia.Basis.LizenzTyp.Faktura, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Formulare_Admin)
		{
			InitializeComponent();
            // The description box is stretched down to 8 pixels above the test-file row. With the
            // bottom anchor it then grows with the form while the test row stays bottom-anchored.
            this.ztbBeschreibung.Size = new System.Drawing.Size(this.ztbBeschreibung.Width, this.ztbTestfileName.Top - this.ztbBeschreibung.Top - 8);
            this.ztbBeschreibung.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			
            // Without a logged-on user the form is left uninitialised. No search, handlers or
            // printer list are set up.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null) return;
		
			// The copy entry belongs to the base toolbar. UpdateButtons enables it only in
			// STAT_IDLE.
			tsKopieren.Visible = true;
			// The designer sets MultiSelect to true for both lists. Turning it off here means the
			// item-activate handlers, which take SelectedItems[0], always act on the only selected
			// printer.
			zlvAsgPrinter.MultiSelect = false;
			zlvAvlPrinter.MultiSelect = false;
		}

        /// <summary>
        /// The full setup path. Its order is layout, then fonts, then InitForm, then the initial
        /// state, then the search, and only then the selection handlers and the printer list.
        /// </summary>
        public SteuercodesSetup(WindowsControlLibrary.Benutzerverwaltung.User User)
            : base(User, CallaTia.Basis.LizenzTyp.Faktura, WindowsControlLibrary.Benutzerverwaltung.Rolle.System_Formulare_Admin)
		{
			InitializeComponent();
            this.ztbBeschreibung.Size = new System.Drawing.Size(this.ztbBeschreibung.Width, this.ztbTestfileName.Top - this.ztbBeschreibung.Top - 8);
            this.ztbBeschreibung.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;

		    if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null) return;

			tsKopieren.Visible = true;
			zlvAsgPrinter.MultiSelect = false;
			zlvAvlPrinter.MultiSelect = false;

			Font Schrift12Fett=null;
			try
			{
				Schrift12Fett = new System.Drawing.Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Pixel, 0);
			}
			catch
			{
				Schrift12Fett = new System.Drawing.Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel, 0);
			}
			// Entry fields in the details group get 12 px bold Tahoma, or Arial if Tahoma cannot
			// be created. The test-file path keeps the normal font.
			foreach (Control c in this.gbDetails.Controls)
			{
				if( (c is WindowsControlLibrary.BaseControls.ZephirTextBox && c.Name!="ztbTestfileName") || 
					c is WindowsControlLibrary.SpecialControls.IntegerTextBox || 
					c is WindowsControlLibrary.BaseControls.ZephirComboBox)
				{
					c.Font = Schrift12Fett;
				}
			}
			
			// Gives the search panel and the tab control to the base form before the initial
			// status is set and the search is started.
			this.InitForm(ccSuchPanel1, tabControl1, false);

		    if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null) return;

			// The form starts with nothing selected, so UpdateButtons disables every record
			// action.
			cur_status = (int)GlobStatus.STAT_NIX_SELECT;
			UpdateButtons();
		
			ccSuchPanel1.User = base.User;
			this.ccSuchPanel1.SuchfeldFokussieren();
			// The search text is set to the translated "*", the panel's timer is stopped and the
			// search is started directly.
			ccSuchPanel1.tbSuche.Text = Sprachtools.Translate("*");
			ccSuchPanel1.StopTimer();
			System.Diagnostics.Trace.WriteLine("CC1");
			ccSuchPanel1.SucheBeginnen();

			// These handlers are attached in code because lvCC belongs to the search panel.
			// Everything the form does on selection runs through lvCC_SelectedIndexChanged.
			ccSuchPanel1.lvCC.SelectedIndexChanged += new System.EventHandler(this.lvCC_SelectedIndexChanged);
			ccSuchPanel1.lvCC.ItemActivate += new System.EventHandler(this.lvCC_ItemActivate);
		

			// Covers only the controls in the details group. The printer-assignment lists mark
			// changes themselves through cc.SetModified.
			ChangedHandlerInstallieren(gbDetails);

			// Drucker
			avlPrinter = new SortedList();
			
            // The installed printers are read once, when the form opens. A printer added later
            // appears only after the form is reopened.
            foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            { 
                avlPrinter.Add(printer, null); 
            }
            System.Diagnostics.Trace.WriteLine("CC2");

        }
		#endregion

        #region Abstract Functions

        protected override void Bearbeiten()
        {
            if (cc == null) return;
            // Editiermodus already calls UpdateButtons. Setting STAT_BEARBEITEN and calling
            // UpdateButtons again then enables the edit-state actions, or the modified state if cc
            // already reports changes.
            this.Editiermodus(true);
            cur_status = (int)GlobStatus.STAT_BEARBEITEN;
            this.UpdateButtons();

            // A set whose name equals its command language's name is one of the base sets. Level 1
            // locks its name and language codes, but the prolog, fonts, custom codes and printer
            // assignment stay editable.
            if (cc.Name == cc.BaseCC.Name)
                Maske_Schützen(1);
            else
                Maske_Schützen(0);
        }

        /// <summary>
        /// Entering edit mode leaves cur_status as it is. Leaving it resets the status to
        /// STAT_NIX_SELECT even with a record shown, so callers such as lvCC_SelectedIndexChanged
        /// set the right status afterwards.
        /// </summary>
        protected override void Editiermodus(bool Editable)
        {
            base.IsEditiermodus = Editable;
            if (!base.IsEditiermodus)
                cur_status = (int)GlobStatus.STAT_NIX_SELECT;
            this.UpdateButtons();
        }

        /// <summary>
        /// Uses cc without a null check. The copy entry is enabled only in STAT_IDLE, which is set
        /// after a saved record has been loaded.
        /// </summary>
        protected override void Kopieren()
        {
            string copyname = WindowsControlLibrary.Globalization.Sprachtools.Translate("Kopie von ") + cc.Name;

            // The loop ends only when the query returns null or an empty string. Each pass adds
            // another prefix, for example "Kopie von Kopie von X".
            while (true)
            {
                // LIKE is used as an equality test, with single quotes doubled. Any % or _ in the
                // name still act as wildcards, so a name can collide with rows it does not
                // literally equal.
                string result = base.DbConn.gettext("SELECT CCID FROM steuerbefehle WHERE aName LIKE '" + copyname.Replace("'", "''") + "'");
                if (result == null || result == "")
                    break;
                copyname = WindowsControlLibrary.Globalization.Sprachtools.Translate("Kopie von ") + copyname;
            }

            // The row is copied on the database side. Each Parameter overrides one column of the
            // copy: aName gets the new name, and the columns given null are handed to InsertSelect
            // with no value.
            base.DbConn.InsertSelect("Steuerbefehle", "steuerbefehle",
                "CCID=" + cc.ID.ToString(),
                new DatabaseLibrary.Parameter[] {
                    new DatabaseLibrary.Parameter("tCodes", null),
                    new DatabaseLibrary.Parameter("aBaseCC", null),
                    new DatabaseLibrary.Parameter("Codepage", null),
                    new DatabaseLibrary.Parameter("aName", copyname),
                    new DatabaseLibrary.Parameter("tBeschreibung", null),
                    new DatabaseLibrary.Parameter("tDruckerzuordnung", null) });

            // The copy is reloaded by name, so the name must be unique. The duplicate check above
            // ensures that.
            cc = new CC_Custom(copyname, true);

            // The list entry is built by hand with the name, the language name and the new ID as
            // tag, matching the entries that Speichern later finds by tag.
            ListViewItem item = new ListViewItem(copyname);
            item.SubItems.Add(cc.BaseCC.Name);
            item.Tag = cc.ID;
            ccSuchPanel1.lvCC.Items.Add(item);
            // Selecting the entry raises lvCC_SelectedIndexChanged with IsLoading false. Because
            // the copy is not new, the handler reloads it by the entry's text, which is copyname.
            item.Selected = true;
            item.Focused = true;
        }

        protected override void Löschen()
        {
            if (Daten.VerweisManager.SendeNachricht_OBSOLETE(
                  WindowsControlLibrary.Globalization.Sprachtools.Translate("Möchten Sie diesen Datensatz wirklich löschen?"),
                  WindowsControlLibrary.Globalization.Sprachtools.Translate(" Löschen")
                    , MessageBoxButtons.YesNo) != DialogResult.Yes) return;

            // A record that was never saved has no row to delete. Discarding it removes its
            // placeholder list entry instead.
            if (cc.IsNew)
            {
                // frisch angelegt, aber niemals gespeichert
                Verwerfen();
                return;
            }

            // Despite its name this is the search list view, not a list item.
            var item = ccSuchPanel1.lvCC;
            // The entry is found by the record ID kept in its Tag. Entries whose tag was never set
            // to the ID are not found, and index stays -1.
            ListViewItem deleteItem = item.FindByTag(cc.ID);
            int index = -1;

            if (deleteItem != null)
            {
                index = deleteItem.Index;
                item.Items.Remove(deleteItem);
            }

            // The list entry is removed before the row is deleted, and cc still refers to the
            // deleted record until the branch below or a new selection replaces it.
            cc.Delete();

            // index is -1 when the record had no list entry. In that case, or when the list is now
            // empty, the form is cleared. Otherwise the neighbour at the same position is
            // selected, or the last entry if the deleted one was at the end.
            if (index == -1 || item.Items.Count == 0)
            {
                cc = null;
                Maske_Laden(null);
                return;
            }

            // Example: with five entries and the last one deleted at index 4, four remain and
            // index is clamped to 3, so the new last entry is selected.
            if (index > item.Items.Count - 1) index = item.Items.Count - 1;
            // This selection raises lvCC_SelectedIndexChanged, which loads the neighbour into cc
            // and the form.
            item.Items[index].Selected = true;
        }

        /// <summary>
        /// Fills the form from Codes, or clears and locks it when Codes is null. Apart from the
        /// printer assignment and the description, which are read from cc, every value comes from
        /// Codes.
        /// </summary>
        public void Maske_Laden(CC Codes)
        {
            // The previous IsLoading value is restored in finally, so nested calls from handlers
            // that already set it do not clear it too early.
            bool loadinit = this.IsLoading;
            try
            {
                this.IsLoading = true;

                if (Codes == null)
                {
                    // leere Maske

                    this.cbBaseCC.SelectedIndex = -1;
                    this.cbCodepage.SelectedIndex = -1;

                    // Every control in the details group that is a ZephirTextBox is emptied, the
                    // test-file path included.
                    foreach (Control c in this.gbDetails.Controls)
                    {
                        WindowsControlLibrary.BaseControls.ZephirTextBox ztb = c as WindowsControlLibrary.BaseControls.ZephirTextBox;
                        if (ztb != null)
                            ztb.Text = "";
                    }
                    errorProvider1.SetError(ztbName, null);
                    errorProvider1.SetError(cbBaseCC, null);
                    zlvAsgPrinter.Items.Clear();
                    zlvAvlPrinter.Items.Clear();

                    // With no record, the test print and the file browse are disabled and
                    // Maske_Schützen(2) locks every field.
                    btPrtTest.Enabled = false;
                    this.ztbTestfileName.Protected = true;
                    this.button1.Enabled = false;
                    Maske_Schützen(2);
                    // The column widths are set in this branch too, because its return skips the
                    // width reset at the end of the method.
                    chPrinter1.Width = 260;
                    chPrinter2.Width = 260;
                    return;
                }

                // The combo indexes must match the Items order set in the designer and the switch
                // in cbBaseCC_SelectedIndexChanged. An unknown language name leaves no selection,
                // so Save rejects the record.
                if (Codes.BaseCC == null)
                    cbBaseCC.SelectedIndex = -1;
                else
                    switch (Codes.BaseCC.Name)
                    {
                        case "DPL24C PLUS":
                            cbBaseCC.SelectedIndex = 0;
                            break;
                        case "Epson FX/LX":
                            cbBaseCC.SelectedIndex = 1;
                            break;
                        case "ESC/P2":
                            cbBaseCC.SelectedIndex = 2;
                            break;
                        case "PCL III":
                            cbBaseCC.SelectedIndex = 3;
                            break;
                        default:
                            cbBaseCC.SelectedIndex = -1;
                            break;
                    }

                // Index 1 is the "850" entry and index 0 is ISO 8859-1.
                cbCodepage.SelectedIndex = Codes.CP850 ? 1 : 0;

                ztbName.Text = Codes.Name;
                // The offsets are set here and again inside Maske_Laden2, which also sets the DPI
                // values because BCustom is true.
                itbOfsX.Value = Codes.OffsetX;
                itbOfsY.Value = Codes.OffsetY;

                ztbEpilog.Text = Codes.Epilog;
                ztbProlog.Text = Codes.Prolog;
                ztbFont1.Text = Codes.Font1;
                ztbFont2.Text = Codes.Font2;
                ztbFont3.Text = Codes.Font3;
                ztbFont4.Text = Codes.Font4;
                ztbFont5.Text = Codes.Font5;

                dtbC1.Value = Convert.ToDecimal(Codes.Font1_Scale);
                dtbC1s.Value = Convert.ToDecimal(Codes.Font1_Offset);
                dtbC2.Value = Convert.ToDecimal(Codes.Font2_Scale);
                dtbC3.Value = Convert.ToDecimal(Codes.Font3_Scale);
                dtbC4.Value = Convert.ToDecimal(Codes.Font4_Scale);
                dtbC5.Value = Convert.ToDecimal(Codes.Font5_Scale);

                ztbCust1.Text = Codes.Cust1;
                ztbCust2.Text = Codes.Cust2;
                ztbCust3.Text = Codes.Cust3;
                ztbCust4.Text = Codes.Cust4;
                ztbCust5.Text = Codes.Cust5;
                ztbCust6.Text = Codes.Cust6;
                ztbPaper1.Text = Codes.Paper1;
                ztbPaper2.Text = Codes.Paper2;
                ztbPaper3.Text = Codes.Paper3;

                // A loaded record enables the test print and the path field whether or not the
                // form is in edit mode.
                btPrtTest.Enabled = true;
                this.ztbTestfileName.Protected = false;
                this.button1.Enabled = true;
                // Codes is passed both as the source of the per-language codes and as the fallback
                // for empty fields. The fill-if-empty part therefore finds the fields already set
                // from Codes and changes nothing.
                Maske_Laden2(Codes, true);

                // The description is read from the field cc, not from Codes, so this line assumes
                // Codes is the current record.
                ztbBeschreibung.Text = cc.Comment;

                zlvAsgPrinter.Items.Clear();
                zlvAvlPrinter.Items.Clear();

                // A clone is taken so that removing assigned printers never shrinks avlPrinter,
                // the installed-printer list shared by every code set loaded into the form.
                SortedList notAsg = (SortedList)avlPrinter.Clone();
                if (cc.AsgPrinter != null && cc.AsgPrinter != "")
                {
                    // Assigned printers are stored as one newline-separated string, the same
                    // format Speichern writes. Entries of three characters or fewer are skipped,
                    // which also drops blank lines left by "\r\n" pairs.
                    foreach (string s in cc.AsgPrinter.Split(new char[] { '\n' }))
                    {
                        if (s.Length > 3)
                        {
                            ListViewItem printer = new ListViewItem(s.Trim());
                            zlvAsgPrinter.Items.Add(printer);
                            // The lookup uses the untrimmed entry while the list shows the trimmed
                            // one, so an entry with surrounding whitespace appears in both lists.
                            if (notAsg.ContainsKey(s))
                                notAsg.Remove(s);
                        }
                    }
                }

                // Only installed printers that are not assigned are listed as available. An
                // assigned name that is not installed on this machine shows only in the assigned
                // list and is written back unchanged on save.
                foreach (string s in notAsg.Keys)
                {
                    ListViewItem printer = new ListViewItem(s);
                    zlvAvlPrinter.Items.Add(printer);
                }
            }
            finally
            {
                this.IsLoading = loadinit;
            }
            // Reset after the lists are filled, so both columns start at 260 pixels for every
            // record.
            chPrinter1.Width = 260;
            chPrinter2.Width = 260;
		}

		/// <summary>
		/// Copies the codes of Codes into the form. With BCustom false, as when the language is
		/// changed, the DPI and offset fields keep their values. The fields below are filled only
		/// if empty, so user entries survive a language change.
		/// </summary>
		public void Maske_Laden2(CC Codes, bool BCustom)
		{
			// The per-language codes are overwritten without a check. After a language change, any
			// edits to bold, italic, underline, quality, direction or trays are replaced by the
			// new language's values.
			ztbBoldOn.Text = Codes.Bold_On;
			ztbBoldOff.Text = Codes.Bold_Off;
			ztbItalicOff.Text = Codes.Italic_Off;
			ztbItalicOn.Text = Codes.Italic_On;
			ztbUnderlineOff.Text = Codes.Underline_Off;
			ztbUnderlineOn.Text = Codes.Underline_On;
			ztbUnidir.Text = Codes.Unidir;
			ztbBidir.Text = Codes.Bidir;
			ztbLetterQ.Text = Codes.LetterQ;
			ztbDraftQ.Text = Codes.DraftQ;
			ztbSlot1.Text = Codes.Slot1;
			ztbSlot2.Text = Codes.Slot2;
			ztbSlot3.Text = Codes.Slot3;
			if (BCustom)
			{
				itbDpiX.Value = Codes.DpiX;
				itbDpiY.Value = Codes.DpiY;
				itbOfsX.Value = Codes.OffsetX;
				itbOfsY.Value = Codes.OffsetY;
			}

			if (ztbProlog.Text == "") ztbProlog.Text = Codes.Prolog;
			if (ztbEpilog.Text == "") ztbEpilog.Text = Codes.Epilog;
			if (ztbFont1.Text == "") ztbFont1.Text = Codes.Font1;
			if (ztbFont2.Text == "") ztbFont2.Text = Codes.Font2;
			if (ztbFont3.Text == "") ztbFont3.Text = Codes.Font3;
			if (ztbFont4.Text == "") ztbFont4.Text = Codes.Font4;
			if (ztbFont5.Text == "") ztbFont5.Text = Codes.Font5;
			
			if (ztbCust1.Text == "") ztbCust1.Text = Codes.Cust1;
			if (ztbCust2.Text == "") ztbCust2.Text = Codes.Cust2;
			if (ztbCust3.Text == "") ztbCust3.Text = Codes.Cust3;
			if (ztbCust4.Text == "") ztbCust4.Text = Codes.Cust4;
			if (ztbCust5.Text == "") ztbCust5.Text = Codes.Cust5;
			if (ztbCust6.Text == "") ztbCust6.Text = Codes.Cust6;
      
            if (ztbPaper1.Text == "") ztbPaper1.Text = Codes.Paper1;
            if (ztbPaper2.Text == "") ztbPaper2.Text = Codes.Paper2;
            if (ztbPaper3.Text == "") ztbPaper3.Text = Codes.Paper3;
        }

		/// <summary>
		/// Level 0 unlocks everything. Level 1 locks the name, language and the per-language codes
		/// (bold, italic, underline, quality, direction, trays). Level 2 also locks the code page,
		/// prolog and epilog, fonts, scales, paper, custom codes, offsets, DPI, description and
		/// printer assignment.
		/// </summary>
		public void Maske_Schützen(int Level)
		{
			// Level 0 : Ungeschützt alles
			// Level 1 : Name geschützt
			// Level 2 : Alles geschützt

			bool level_un = (Level > 0);

			// Level 2 also makes level_un true, since 2 > 0. Example: Level 1 gives level_un true
			// and level_al false, so only the fields assigned level_un are locked.
			bool level_al = (Level > 1);


			// Layout is suspended while the many Protected flags change and resumed at the end.
			this.SuspendLayout();
			ztbName.Protected = level_un;
			cbBaseCC.Protected = level_un;
			cbCodepage.Protected = level_al;

			ztbBoldOn.Protected = level_un;
			ztbBoldOff.Protected = level_un;
			ztbItalicOff.Protected = level_un;
			ztbItalicOn.Protected = level_un;
			ztbUnderlineOff.Protected = level_un;
			ztbUnderlineOn.Protected = level_un;
			ztbUnidir.Protected = level_un;
			ztbBidir.Protected = level_un;
			ztbLetterQ.Protected = level_un;
			ztbDraftQ.Protected = level_un;

			ztbEpilog.Protected = level_al;
			ztbProlog.Protected = level_al;
			ztbFont1.Protected = level_al;
			ztbFont2.Protected = level_al;
			ztbFont3.Protected = level_al;
			ztbFont4.Protected = level_al;
			ztbFont5.Protected = level_al;
            dtbC1.Protected = level_al;
            dtbC1s.Protected = level_al;
            dtbC2.Protected = level_al;
            dtbC3.Protected = level_al;
            dtbC4.Protected = level_al;
            dtbC5.Protected = level_al;
            ztbSlot1.Protected = level_un;
			ztbSlot2.Protected = level_un;
			ztbSlot3.Protected = level_un;
			ztbPaper1.Protected = level_al;
			ztbPaper2.Protected = level_al;
			ztbPaper3.Protected = level_al;
			ztbCust1.Protected = level_al;
			ztbCust2.Protected = level_al;
			ztbCust3.Protected = level_al;
			ztbCust4.Protected = level_al;
			ztbCust5.Protected = level_al;
			ztbCust6.Protected = level_al;
			
			itbOfsX.Protected = level_al;
			itbOfsY.Protected = level_al;
			itbDpiX.Protected = level_al;
			itbDpiY.Protected = level_al;
			
			ztbBeschreibung.Protected = level_al;
			
			zlvAsgPrinter.Protected = level_al;
			zlvAvlPrinter.Protected = level_al;
			zbAlleDrucker.Protected = level_al;
			zbKeineDrucker.Protected = level_al;
			zbPlusDrucker.Protected = level_al;
			zbMinusDrucker.Protected = level_al;
			this.ResumeLayout();
		}

		#region Functions Lademaske
		/// <summary>
		/// Reloads the form from the field cc. A null cc clears and locks it.
		/// </summary>
		protected override void MaskenLaden()
		{
			Maske_Laden(this.cc);
		}
		#endregion

		#region Functions Neu
		protected override void Neu()
		{
			// Unsaved changes to the current record are offered for saving first. If
			// Speicherabfrage returns false, no new record is created.
			if (cc != null && cc.Modified)
			{
				if (!this.Speicherabfrage())
					return;
			}

			// IsLoading suppresses the save prompt and reload in lvCC_SelectedIndexChanged while
			// the placeholder entry with tag -1 is selected.
			IsLoading = true;
			// The new record gets the translated name "Neu" and false as its second argument,
			// unlike the true used when a record is loaded by name.
			this.cc = new CC_Custom(Sprachtools.Translate("Neu"), false);
			ListViewItem item = new ListViewItem(Sprachtools.Translate("Neu"));
			item.SubItems.Add("");
			// Tag -1 marks the unsaved entry. Speichern and Verwerfen find it with FindByTag(-1),
			// and Speichern replaces the tag with the real ID.
			item.Tag = -1;
			ccSuchPanel1.lvCC.Items.Add(item);
			// The selection change runs with IsLoading true, so there is no prompt. Because cc is
			// new it is kept rather than reloaded, shown through Maske_Laden, and cur_status
			// becomes STAT_MODIFIZIERT, so Save and Discard are enabled at once.
			item.Selected = true;
			item.Focused = true;
			this.Editiermodus(true);
			// A new record is fully unlocked, including the name and the language, which stay
			// locked for saved base sets.
			Maske_Schützen(0);
			IsLoading = false;
		}		
		#endregion

		#region Functions Speichern
		protected override bool Speichern()
		{
			// A missing language stops the save before anything is written into cc, and the error
			// icon is shown on the combo box.
			if (cbBaseCC.SelectedIndex == -1)
			{
				errorProvider1.SetError(this.cbBaseCC, Sprachtools.Translate("Bitte eine Druckersprache auswählen."));
				return false;
			}
			else
				errorProvider1.SetError(this.cbBaseCC, null);

			// The name is checked for uniqueness only when it is new or has changed, so saving an
			// unchanged record never matches itself.
			if (cc.IsNew || cc.Name != ztbName.Text)
			{
				string result = base.DbConn.gettext("SELECT CCID FROM steuerbefehle WHERE aName LIKE '" + ztbName.Text.Replace("'", "''") + "'");
				
				if (result != null && result !="")
				{
					errorProvider1.SetError(ztbName, Sprachtools.Translate("Diese Druckerbezeichnung existiert schon."));
					return false;
				}
				// The name is copied into cc only after the uniqueness check has passed. A
				// rejected name leaves cc.Name unchanged.
				cc.Name = ztbName.Text;
			}
			// Clears a name error left by an earlier failed save.
			errorProvider1.SetError(ztbName, null);

			// The language-specific codes, paper, offsets and DPI are written back only when a
			// command language is set. The codes below this block are always written.
			if (cc.BaseCC != null)
			{
				cc.Bold_On = ztbBoldOn.Text;
				cc.Bold_Off = ztbBoldOff.Text;
				cc.Italic_On = ztbItalicOn.Text;
				cc.Italic_Off = ztbItalicOff.Text;
				cc.Underline_On = ztbUnderlineOn.Text;
				cc.Underline_Off = ztbUnderlineOff.Text;
				cc.Bidir = ztbBidir.Text;
				cc.Unidir = ztbUnidir.Text;
				cc.DraftQ = ztbDraftQ.Text;
				cc.LetterQ = ztbLetterQ.Text;
				cc.Slot1 = ztbSlot1.Text;
				cc.Slot2 = ztbSlot2.Text;
				cc.Slot3 = ztbSlot3.Text;

                cc.Paper1 = ztbPaper1.Text;
                cc.Paper2 = ztbPaper2.Text;
                cc.Paper3 = ztbPaper3.Text;

                // IntegerTextBox.Value may throw for invalid input. Save is then aborted without a
                // message, and the fields before this point have already been written to cc.
                try
				{
					cc.OffsetX = itbOfsX.Value;
					cc.OffsetY = itbOfsY.Value;
 					cc.DpiX = itbDpiX.Value;
					cc.DpiY = itbDpiY.Value;
				}
				catch
				{
					return false;
				}
			}

            // The fields from here on are copied for every record, with or without a language.
            cc.Prolog = ztbProlog.Text;
            cc.Epilog = ztbEpilog.Text;
            cc.Font1 = ztbFont1.Text;
            cc.Font2 = ztbFont2.Text;
            cc.Font3 = ztbFont3.Text;
            cc.Font4 = ztbFont4.Text;
            cc.Font5 = ztbFont5.Text;

            cc.Font1_Scale = Convert.ToSingle(dtbC1.Value);
            cc.Font1_Offset = Convert.ToSingle(dtbC1s.Value);
            cc.Font2_Scale = Convert.ToSingle(dtbC2.Value);
            cc.Font3_Scale = Convert.ToSingle(dtbC3.Value);
            cc.Font4_Scale = Convert.ToSingle(dtbC4.Value);
            cc.Font5_Scale = Convert.ToSingle(dtbC5.Value);

            cc.Cust1 = ztbCust1.Text;
            cc.Cust2 = ztbCust2.Text;
            cc.Cust3 = ztbCust3.Text;
            cc.Cust4 = ztbCust4.Text;
            cc.Cust5 = ztbCust5.Text;
            cc.Cust6 = ztbCust6.Text;
            cc.Comment = ztbBeschreibung.Text;

            // Example: assigned items "A" and "B" build "A\nB\n", which is stored as "A\nB".
            String temp = "";
			foreach (ListViewItem item in  zlvAsgPrinter.Items)
				temp = temp + item.Text + "\n";

            // The trailing newline is trimmed so the stored string has exactly one separator
            // between names. No assigned printers gives an empty string.
            cc.AsgPrinter = temp.TrimEnd('\n');

            ListViewItem itemToChange;
            // A new record is found in the search list by the placeholder tag -1 set in Neu. After
            // saving, the tag is replaced by the real ID so later lookups by cc.ID find it.
            if (cc.IsNew)
            {
                // Save runs before the placeholder is looked up, so cc.ID holds the new ID when it
                // is written into the Tag.
                cc.Save();
                itemToChange = ccSuchPanel1.lvCC.FindByTag(-1);
                // ID initialisieren, sobald neu
                itemToChange.Tag = cc.ID;
			
            }
            else
            {
                cc.Save();
                itemToChange = ccSuchPanel1.lvCC.FindByTag(cc.ID);
            }

            if (itemToChange != null)
            {
                itemToChange.Text = ztbName.Text;
                // The second column gets the combo text, so after a save the language shows in the
                // combo's own spelling, for example "EPSON FX/LX".
                itemToChange.SubItems[1].Text = cbBaseCC.Text;
            }

			// After saving, the form stays in edit mode. UpdateButtons moves to STAT_MODIFIZIERT
			// only if cc still reports changes after Save.
			cur_status = (int)GlobStatus.STAT_BEARBEITEN;
			UpdateButtons();
			return true;
        }
		#endregion

		#region Functions Buttons
		/// <summary>
		/// Reads cc.Modified only in STAT_BEARBEITEN, where a record is always loaded.
		/// STAT_MODIFIZIERT never falls back here; Speichern and the selection handler set the
		/// status explicitly.
		/// </summary>
		protected override void UpdateButtons()
		{
			// STAT_BEARBEITEN becomes STAT_MODIFIZIERT the first time the record reports changes.
			// This is what enables Save and Discard.
			if (cur_status == (int)GlobStatus.STAT_BEARBEITEN && cc.Modified) cur_status = (int)GlobStatus.STAT_MODIFIZIERT;
			
			switch(cur_status)
			{
			// With nothing selected every record action is off, so no hook is started from the
			// toolbar without a record.
			case (int)GlobStatus.STAT_NIX_SELECT:
				tsBearbeiten.Enabled = false;
				tsKopieren.Enabled = false;
				tsLöschen.Enabled = false;
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
				break;
			// A shown record that is not being edited can be edited, copied or deleted, but there
			// is nothing to save or discard.
			case (int)GlobStatus.STAT_IDLE:
				tsBearbeiten.Enabled = true;
				tsKopieren.Enabled = true;
				tsLöschen.Enabled = true;
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
				break;
			case (int)GlobStatus.STAT_BEARBEITEN:
				tsBearbeiten.Enabled = false;
				tsKopieren.Enabled = false;
				tsLöschen.Enabled = true;
				tsSpeichern.Enabled = false;
				tsVerwerfen.Enabled = false;
				break;
			// Delete stays enabled in both edit states, and Save and Discard are enabled only once
			// changes exist.
			case (int)GlobStatus.STAT_MODIFIZIERT:
				tsBearbeiten.Enabled = false;
				tsKopieren.Enabled = false;
				tsLöschen.Enabled = true;
				tsSpeichern.Enabled = true;
				tsVerwerfen.Enabled = true;
				break;
			}
		}
		#endregion

		#region Functions Verwerfen
		protected override void Verwerfen() 
		{
			// Every field is locked first, both for a new record and for a saved one.
			Maske_Schützen(2);

			if (cc.IsNew)
			{
                ListViewItem itemToChange = ccSuchPanel1.lvCC.FindByTag(-1);
                if (itemToChange != null)
                {
                    // IsLoading is set around the removal so the selection change it causes does
                    // not prompt to save the discarded record.
                    IsLoading = true;
                    ccSuchPanel1.lvCC.Items.Remove(itemToChange);
                    IsLoading = false;
                }
				this.cc = null;
				return;
			}
			// A saved record is reverted through Discard. The placeholder and list handling above
			// apply only to a new record.
			cc.Discard();
		}
		#endregion
        #endregion
		/// <summary>
		/// Activating a search entry starts editing the record that the selection change has
		/// already loaded into cc.
		/// </summary>
		private void lvCC_ItemActivate(object sender, System.EventArgs e)
		{
            if (this.ccSuchPanel1.lvCC.SelectedItems.Count > 0)
            {
		    	this.Bearbeiten();
			}
		}

		private void lvCC_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Changes are only offered for saving when a user changes the selection. While
			// IsLoading is set, programmatic selection changes skip the save prompt and do not
			// leave edit mode.
			if (!IsLoading && cc != null && cc.Modified)
			{
				if (!this.Speicherabfrage())
					return;
			}
            // The form leaves edit mode only on a user selection change. While IsLoading is set,
            // as in Neu, the edit mode stays as it is.
            if (!IsLoading)
            {
                this.Editiermodus(false);
            }

			// An empty selection clears the form and disables every record action.
			if (this.ccSuchPanel1.lvCC.SelectedItems.Count == 0)
			{
				Maske_Laden(null);
				cur_status = (int)GlobStatus.STAT_NIX_SELECT;
				UpdateButtons();
				return;
			}

			// A fresh CC_Custom is loaded by list text, except while a new, unsaved record is
			// selected. That keeps the unsaved object instead of looking it up by its placeholder
			// name.
			if (cc == null || (cc != null && !cc.IsNew))
				cc = new CC_Custom(this.ccSuchPanel1.lvCC.SelectedItems[0].Text, true);

			Maske_Laden(cc);

			// A new, unsaved record starts as modified, so it can be saved or discarded at once.
			if(cc != null && cc.IsNew)
			{
				cur_status = (int)GlobStatus.STAT_MODIFIZIERT;
			}
			else
			{
				// A saved record is shown read-only until Bearbeiten or ItemActivate enters edit
				// mode.
				cur_status = (int)GlobStatus.STAT_IDLE;
			}

			UpdateButtons();
		}

		/// <summary>
		/// The tab control holds only these two pages, so each tab change returns focus to the
		/// search list.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (tabControl1.SelectedTab == tpCC || tabControl1.SelectedTab == tpPrtAssign)
				ccSuchPanel1.AktivesListView.Focus();
		}

		/// <summary>
		/// Moves the selected available printer by the same path as activating it. The check here
		/// is on the source list, and the handler checks the target list; Maske_Schützen sets both
		/// flags together.
		/// </summary>
		private void zbPlusDrucker_Click(object sender, System.EventArgs e)
		{
			if (zlvAvlPrinter.Protected) return;
			if (zlvAvlPrinter.SelectedIndices.Count>0)
				zlvAvlPrinter_ItemActivate(sender, e);
		}

		private void zbMinusDrucker_Click(object sender, System.EventArgs e)
		{
			if (zlvAsgPrinter.Protected) return;
			if (zlvAsgPrinter.SelectedIndices.Count>0)
				zlvAsgPrinter_ItemActivate(sender, e);
		}

		/// <summary>
		/// The protection check is on the target list. Copying Items while removing is not done
		/// here, so the loop changes the collection it enumerates.
		/// </summary>
		private void zbAlleDrucker_Click(object sender, System.EventArgs e)
		{
			if (zlvAsgPrinter.Protected) return;
			foreach (ListViewItem item in zlvAvlPrinter.Items)
			{
				zlvAvlPrinter.Items.Remove(item);
				zlvAsgPrinter.Items.Add(item);
			}
			this.cc.SetModified();
			UpdateButtons();
		}

		/// <summary>
		/// Moves every assigned printer back to the available list and marks the record changed
		/// even if the list was already empty.
		/// </summary>
		private void zbKeineDrucker_Click(object sender, System.EventArgs e)
		{
			if (zlvAvlPrinter.Protected) return;
			foreach (ListViewItem item in zlvAsgPrinter.Items)
			{
				zlvAsgPrinter.Items.Remove(item);
				zlvAvlPrinter.Items.Add(item);
			}
			this.cc.SetModified();
			UpdateButtons();
		}

		/// <summary>
		/// Moves the one selected printer back to the available list. SetModified followed by
		/// UpdateButtons turns STAT_BEARBEITEN into STAT_MODIFIZIERT.
		/// </summary>
		private void zlvAsgPrinter_ItemActivate(object sender, System.EventArgs e)
		{
			if (this.zlvAvlPrinter.Protected) return;
			ListViewItem item = this.zlvAsgPrinter.SelectedItems[0];
			zlvAsgPrinter.Items.Remove(item);
			zlvAvlPrinter.Items.Add(item);
			cc.SetModified();
			UpdateButtons();
		}

		/// <summary>
		/// The reverse move from available to assigned, with the same change marking. Protection is
		/// checked on the list that receives the item.
		/// </summary>
		private void zlvAvlPrinter_ItemActivate(object sender, System.EventArgs e)
		{
			if (this.zlvAsgPrinter.Protected) return;
			ListViewItem item = this.zlvAvlPrinter.SelectedItems[0];
			zlvAvlPrinter.Items.Remove(item);
			zlvAsgPrinter.Items.Add(item);
			cc.SetModified();
			UpdateButtons();
		}

		private void cbBaseCC_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// While protected, a change comes from loading rather than from the user, so the
			// record's language must not be replaced.
			if (this.cbBaseCC.Protected) return;
			CC newBase;
			switch(cbBaseCC.SelectedIndex)
			{
				// Each index creates a fresh instance of the matching language, in the same order
				// as the combo items and the name switch in Maske_Laden. Index -1 returns without
				// touching cc.
				case 0: newBase = new CC_DPL24C_PLUS(); break;
				case 1: newBase = new CC_Epson_FX_LX(); break;
				case 2: newBase = new CC_ESC_P2(); break;
				case 3: newBase = new CC_PCL_III(); break;
				default: return;
			}
			// cc's language is replaced at once, before any save. Maske_Laden2 with BCustom false
			// then overwrites the per-language codes, keeps DPI and offsets, and fills only the
			// empty fields.
			cc.BaseCC = newBase;
			Maske_Laden2(newBase, false);
		}

		private void cbCodepage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Not guarded by Protected, so it also runs when Maske_Laden selects the index and
			// writes the same value back. Index -1 from clearing the form matches no case, so cc
			// is not touched.
			switch(cbCodepage.SelectedIndex)
			{
				case 0: cc.CP850 = false; break;
				case 1: cc.CP850 = true; break;
			}
		}

		
		private void button1_Click(object sender, System.EventArgs e)
		{
			// Without an existing file the user is told, the path field gets focus and nothing is
			// loaded.
			if (!System.IO.File.Exists(ztbTestfileName.Text))
			{
				Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Bitte geben sie eine gültige Testdatei an."));
				ztbTestfileName.Focus();
				return;
			}

			ReportDocument report = new ReportDocument();
			report.Load(ztbTestfileName.Text);

			ArrayList PrtToAsg = null;
			ZFormatEngine engine = null;
			try
			{
				// The format engine chooses the processor for the report. Only printers that
				// PrinterSupport lists for that processor may be used. If the report's own printer
				// is not among them, the first one is used instead.
				engine = new ZFormatEngine(report);
				// The printer list is requested only when the engine has found a processor for the
				// report.
				if (engine.Processor!=null) PrtToAsg = PrinterSupport.GetAvailablePrinters(engine.Processor);

				if (PrtToAsg.Count>0)
				{
					// The report's own printer is kept if it is allowed for the processor.
					// Otherwise NoPrinter is cleared and the first allowed printer is set before
					// printing.
					if (!PrtToAsg.Contains(report.PrintOptions.PrinterName))
					{
						report.PrintOptions.NoPrinter = false;
						report.PrintOptions.PrinterName = (string)PrtToAsg[0];
					}
					// The method returns right after printing, so the no-printer message below is
					// shown only when the allowed list is empty.
					engine.PrintToPrinter(1, true, 0, 0);
					return;
				}
			}
			catch(Exception ex)
			{
				// The exception is passed to SendeAusnahme before the user sees the translated
				// warning.
				Daten.VerweisManager.SendeAusnahme(ex);
				string msg;
				// An exception with Source "Esc_Converter" means a code in the set failed to
				// convert. Any other exception is reported as a code set that was not found. In
				// both cases ex.HelpLink carries the detail.
				if (ex.Source=="Esc_Converter")
					msg = Sprachtools.Translate("Im Steuercode '{0}' wurde folgender Fehler gefunden:\r{1}", engine.Processor.Name, ex.HelpLink);
				else
					msg = Sprachtools.Translate("Der Steuercode '{0}' konnte nicht gefunden werden.\rÜberprüfen sie bitte die Steuercode-Verwaltung.", ex.HelpLink);
				Daten.VerweisManager.SendeNachricht_OBSOLETE(msg,
					WindowsControlLibrary.Globalization.Sprachtools.Translate(" Formulardruck"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Reached only when the processor has no allowed printer. The message asks whether a
			// printer has been assigned to that control code.
			Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es wurde kein kompatibler Drucker für dieses Formular gefunden.\rBitte prüfen Sie ob dem Steuercode '{0}' ein Drucker zugeordnet wurde.\r", engine.Processor.Name),
				Sprachtools.Translate(" Formulardruck"),
				MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Lets the user pick a .rpt file. The chosen path goes into ztbTestfileName and is used on
		/// the next test print, while RestoreDirectory keeps the process's current directory
		/// unchanged.
		/// </summary>
		private void button1_Click_1(object sender, System.EventArgs e)
		{
			using( OpenFileDialog ofd = new OpenFileDialog() )
			{
				ofd.DefaultExt = "rpt";
				ofd.Filter = "Crystal Reports (*.rpt)|*.rpt";
				ofd.RestoreDirectory = true;
				ofd.ShowReadOnly = true;
				if (ofd.ShowDialog(this) == DialogResult.OK)
				{
					ztbTestfileName.Text = ofd.FileName;
				}
			}
		}
        /// <summary>
        /// Disposes the designer container together with the error provider it owns, then the base
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		/// <summary>
		/// Designer layout. Every entry field starts Protected and ReadOnly, so nothing can be
		/// typed until a record is loaded and Maske_Schützen sets a level. The test print is wired
		/// to btPrtTest and the browse to button1.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SteuercodesSetup));
			this.ztbBoldOn = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.ztbBoldOff = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.gbDetails = new System.Windows.Forms.GroupBox();
			this.dtbC1s = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label68 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label66 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label64 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label15 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label11 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label21 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label19 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label16 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label28 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label26 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label23 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label13 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label14 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label10 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label12 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label58 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label57 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label55 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label54 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label53 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.dtbC4 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtbC2 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label72 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label73 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.dtbC5 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtbC3 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.dtbC1 = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
			this.label137 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label56 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label70 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.ztbTestfileName = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label50 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.cbCodepage = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.itbOfsX = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.itbOfsY = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.ztbPaper2 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbPaper3 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbPaper1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.itbDpiY = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.itbDpiX = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
			this.label61 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label63 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label62 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label60 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.btPrtTest = new System.Windows.Forms.Button();
			this.ztbBeschreibung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label59 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label17 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label22 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label20 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label45 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label44 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label18 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label42 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label40 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label27 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label25 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label24 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label37 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label36 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label35 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.ztbName = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label30 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label29 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.cbBaseCC = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.ztbCust6 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbCust5 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbCust4 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbCust3 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbCust2 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbCust1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbSlot3 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbSlot2 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbSlot1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbFont5 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbFont4 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbFont2 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbFont3 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbFont1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbEpilog = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbProlog = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbUnidir = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbBidir = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbDraftQ = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbLetterQ = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbUnderlineOff = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbUnderlineOn = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbItalicOff = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.ztbItalicOn = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label69 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label67 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label65 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label46 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label43 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label41 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label39 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label38 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label34 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label33 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label32 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label31 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label52 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label51 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label49 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label48 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label47 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.tabControl1 = new WindowsControlLibrary.BaseControls.FenvitoTabControl();
			this.tpCC = new System.Windows.Forms.TabPage();
			this.tpPrtAssign = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.zbAlleDrucker = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.zbKeineDrucker = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.zbPlusDrucker = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.zbMinusDrucker = new WindowsControlLibrary.BaseControls.ZephirButton();
			this.label8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.zlvAsgPrinter = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
			this.chPrinter2 = new System.Windows.Forms.ColumnHeader();
			this.zlvAvlPrinter = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
			this.chPrinter1 = new System.Windows.Forms.ColumnHeader();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.ccSuchPanel1 = new CCSuchPanel();
			this.panelDetails.SuspendLayout();
			this.buttonpanel.SuspendLayout();
			this.gbDetails.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tpCC.SuspendLayout();
			this.tpPrtAssign.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// panelDetails
			// 
			this.panelDetails.Controls.Add(this.tabControl1);
			this.panelDetails.Location = new System.Drawing.Point(334, 45);
			this.panelDetails.Size = new System.Drawing.Size(674, 684);
			// 
			// splitterDetails
			// 
			this.splitterDetails.Location = new System.Drawing.Point(313, 45);
			this.splitterDetails.MinExtra = 304;
			this.splitterDetails.MinSize = 768;
			this.splitterDetails.Size = new System.Drawing.Size(21, 684);
			// 
			// buAbbrechen
			// 
			this.buAbbrechen.Location = new System.Drawing.Point(228, 6);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "");
			this.imageList.Images.SetKeyName(13, "");
			this.imageList.Images.SetKeyName(14, "");
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			// 
			// buOK
			// 
			this.buOK.Location = new System.Drawing.Point(150, 6);
			// 
			// buttonpanel
			// 
			this.buttonpanel.Location = new System.Drawing.Point(0, 692);
			this.buttonpanel.Size = new System.Drawing.Size(313, 37);
			// 
			// ztbBoldOn
			// 
			this.ztbBoldOn.ContextMenuReadOnly = false;
			this.ztbBoldOn.EnableProcessCmdKey = true;
			this.ztbBoldOn.FireDirtyOn = true;
			this.ztbBoldOn.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbBoldOn.Location = new System.Drawing.Point(176, 72);
			this.ztbBoldOn.MaxLength = 32767;
			this.ztbBoldOn.Name = "ztbBoldOn";
			this.ztbBoldOn.Protected = true;
			this.ztbBoldOn.ReadOnly = true;
			this.ztbBoldOn.Size = new System.Drawing.Size(138, 21);
			this.ztbBoldOn.TabIndex = 1;
			this.ztbBoldOn.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(130, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = " Fettdruck  EIN";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(376, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(133, 21);
			this.label2.TabIndex = 2;
			this.label2.Text = " Fettdruck  AUS";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ztbBoldOff
			// 
			this.ztbBoldOff.ContextMenuReadOnly = false;
			this.ztbBoldOff.EnableProcessCmdKey = true;
			this.ztbBoldOff.FireDirtyOn = true;
			this.ztbBoldOff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbBoldOff.Location = new System.Drawing.Point(512, 72);
			this.ztbBoldOff.MaxLength = 32767;
			this.ztbBoldOff.Name = "ztbBoldOff";
			this.ztbBoldOff.Protected = true;
			this.ztbBoldOff.ReadOnly = true;
			this.ztbBoldOff.Size = new System.Drawing.Size(138, 21);
			this.ztbBoldOff.TabIndex = 3;
			this.ztbBoldOff.TabStop = false;
			// 
			// gbDetails
			// 
			this.gbDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbDetails.Controls.Add(this.dtbC1s);
			this.gbDetails.Controls.Add(this.label68);
			this.gbDetails.Controls.Add(this.label66);
			this.gbDetails.Controls.Add(this.label64);
			this.gbDetails.Controls.Add(this.label15);
			this.gbDetails.Controls.Add(this.label11);
			this.gbDetails.Controls.Add(this.label9);
			this.gbDetails.Controls.Add(this.label5);
			this.gbDetails.Controls.Add(this.label3);
			this.gbDetails.Controls.Add(this.label1);
			this.gbDetails.Controls.Add(this.label21);
			this.gbDetails.Controls.Add(this.label19);
			this.gbDetails.Controls.Add(this.label16);
			this.gbDetails.Controls.Add(this.label28);
			this.gbDetails.Controls.Add(this.label26);
			this.gbDetails.Controls.Add(this.label23);
			this.gbDetails.Controls.Add(this.label13);
			this.gbDetails.Controls.Add(this.label14);
			this.gbDetails.Controls.Add(this.label6);
			this.gbDetails.Controls.Add(this.label4);
			this.gbDetails.Controls.Add(this.label2);
			this.gbDetails.Controls.Add(this.label10);
			this.gbDetails.Controls.Add(this.label12);
			this.gbDetails.Controls.Add(this.label58);
			this.gbDetails.Controls.Add(this.label57);
			this.gbDetails.Controls.Add(this.label55);
			this.gbDetails.Controls.Add(this.label54);
			this.gbDetails.Controls.Add(this.label53);
			this.gbDetails.Controls.Add(this.dtbC4);
			this.gbDetails.Controls.Add(this.dtbC2);
			this.gbDetails.Controls.Add(this.label72);
			this.gbDetails.Controls.Add(this.label73);
			this.gbDetails.Controls.Add(this.dtbC5);
			this.gbDetails.Controls.Add(this.dtbC3);
			this.gbDetails.Controls.Add(this.dtbC1);
			this.gbDetails.Controls.Add(this.label137);
			this.gbDetails.Controls.Add(this.label56);
			this.gbDetails.Controls.Add(this.label70);
			this.gbDetails.Controls.Add(this.ztbTestfileName);
			this.gbDetails.Controls.Add(this.button1);
			this.gbDetails.Controls.Add(this.label50);
			this.gbDetails.Controls.Add(this.cbCodepage);
			this.gbDetails.Controls.Add(this.itbOfsX);
			this.gbDetails.Controls.Add(this.itbOfsY);
			this.gbDetails.Controls.Add(this.ztbPaper2);
			this.gbDetails.Controls.Add(this.ztbPaper3);
			this.gbDetails.Controls.Add(this.ztbPaper1);
			this.gbDetails.Controls.Add(this.itbDpiY);
			this.gbDetails.Controls.Add(this.itbDpiX);
			this.gbDetails.Controls.Add(this.label61);
			this.gbDetails.Controls.Add(this.label63);
			this.gbDetails.Controls.Add(this.label62);
			this.gbDetails.Controls.Add(this.label60);
			this.gbDetails.Controls.Add(this.btPrtTest);
			this.gbDetails.Controls.Add(this.ztbBeschreibung);
			this.gbDetails.Controls.Add(this.label59);
			this.gbDetails.Controls.Add(this.label17);
			this.gbDetails.Controls.Add(this.label22);
			this.gbDetails.Controls.Add(this.label20);
			this.gbDetails.Controls.Add(this.label45);
			this.gbDetails.Controls.Add(this.label44);
			this.gbDetails.Controls.Add(this.label18);
			this.gbDetails.Controls.Add(this.label42);
			this.gbDetails.Controls.Add(this.label40);
			this.gbDetails.Controls.Add(this.label27);
			this.gbDetails.Controls.Add(this.label25);
			this.gbDetails.Controls.Add(this.label24);
			this.gbDetails.Controls.Add(this.label37);
			this.gbDetails.Controls.Add(this.label36);
			this.gbDetails.Controls.Add(this.label35);
			this.gbDetails.Controls.Add(this.ztbName);
			this.gbDetails.Controls.Add(this.label30);
			this.gbDetails.Controls.Add(this.label29);
			this.gbDetails.Controls.Add(this.cbBaseCC);
			this.gbDetails.Controls.Add(this.ztbCust6);
			this.gbDetails.Controls.Add(this.ztbCust5);
			this.gbDetails.Controls.Add(this.ztbCust4);
			this.gbDetails.Controls.Add(this.ztbCust3);
			this.gbDetails.Controls.Add(this.ztbCust2);
			this.gbDetails.Controls.Add(this.ztbCust1);
			this.gbDetails.Controls.Add(this.ztbSlot3);
			this.gbDetails.Controls.Add(this.ztbSlot2);
			this.gbDetails.Controls.Add(this.ztbSlot1);
			this.gbDetails.Controls.Add(this.ztbFont5);
			this.gbDetails.Controls.Add(this.ztbFont4);
			this.gbDetails.Controls.Add(this.ztbFont2);
			this.gbDetails.Controls.Add(this.ztbFont3);
			this.gbDetails.Controls.Add(this.ztbFont1);
			this.gbDetails.Controls.Add(this.ztbEpilog);
			this.gbDetails.Controls.Add(this.ztbProlog);
			this.gbDetails.Controls.Add(this.ztbUnidir);
			this.gbDetails.Controls.Add(this.ztbBidir);
			this.gbDetails.Controls.Add(this.ztbDraftQ);
			this.gbDetails.Controls.Add(this.ztbLetterQ);
			this.gbDetails.Controls.Add(this.ztbUnderlineOff);
			this.gbDetails.Controls.Add(this.ztbUnderlineOn);
			this.gbDetails.Controls.Add(this.ztbItalicOff);
			this.gbDetails.Controls.Add(this.ztbItalicOn);
			this.gbDetails.Controls.Add(this.ztbBoldOff);
			this.gbDetails.Controls.Add(this.ztbBoldOn);
			this.gbDetails.Controls.Add(this.label69);
			this.gbDetails.Controls.Add(this.label67);
			this.gbDetails.Controls.Add(this.label65);
			this.gbDetails.Controls.Add(this.label46);
			this.gbDetails.Controls.Add(this.label43);
			this.gbDetails.Controls.Add(this.label41);
			this.gbDetails.Controls.Add(this.label39);
			this.gbDetails.Controls.Add(this.label38);
			this.gbDetails.Controls.Add(this.label34);
			this.gbDetails.Controls.Add(this.label33);
			this.gbDetails.Controls.Add(this.label32);
			this.gbDetails.Controls.Add(this.label31);
			this.gbDetails.Controls.Add(this.label52);
			this.gbDetails.Controls.Add(this.label51);
			this.gbDetails.Controls.Add(this.label49);
			this.gbDetails.Controls.Add(this.label48);
			this.gbDetails.Controls.Add(this.label47);
			this.gbDetails.Location = new System.Drawing.Point(0, 0);
			this.gbDetails.Name = "gbDetails";
			this.gbDetails.Size = new System.Drawing.Size(666, 646);
			this.gbDetails.TabIndex = 1;
			this.gbDetails.TabStop = false;
			// 
			// dtbC1s
			// 
			this.dtbC1s.ContextMenuReadOnly = false;
			this.dtbC1s.EnableProcessCmdKey = true;
			this.dtbC1s.FireDirtyOn = true;
			this.dtbC1s.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtbC1s.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbC1s.Location = new System.Drawing.Point(301, 192);
			this.dtbC1s.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            65536});
			this.dtbC1s.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            -2147418112});
			this.dtbC1s.Name = "dtbC1s";
			this.dtbC1s.Protected = true;
			this.dtbC1s.ReadOnly = true;
			this.dtbC1s.Size = new System.Drawing.Size(40, 21);
			this.dtbC1s.TabIndex = 132;
			this.dtbC1s.TabStop = false;
			this.dtbC1s.Value = new decimal(new int[] {
            5,
            0,
            0,
            -2147352576});
			// 
			// label68
			// 
			this.label68.Location = new System.Drawing.Point(40, 408);
			this.label68.Name = "label68";
			this.label68.Size = new System.Drawing.Size(96, 21);
			this.label68.TabIndex = 108;
			this.label68.Text = " Papierformat 3";
			this.label68.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label66
			// 
			this.label66.Location = new System.Drawing.Point(40, 384);
			this.label66.Name = "label66";
			this.label66.Size = new System.Drawing.Size(96, 21);
			this.label66.TabIndex = 105;
			this.label66.Text = " Papierformat 2";
			this.label66.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label64
			// 
			this.label64.Location = new System.Drawing.Point(40, 360);
			this.label64.Name = "label64";
			this.label64.Size = new System.Drawing.Size(96, 21);
			this.label64.TabIndex = 102;
			this.label64.Text = " Papierformat 1";
			this.label64.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(40, 192);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(90, 21);
			this.label15.TabIndex = 24;
			this.label15.Text = " Schriftart 1";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(40, 168);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(130, 21);
			this.label11.TabIndex = 20;
			this.label11.Text = " Bidirektionaler Druck";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(40, 144);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(130, 21);
			this.label9.TabIndex = 16;
			this.label9.Text = " Briefqualität";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(40, 120);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(130, 21);
			this.label5.TabIndex = 8;
			this.label5.Text = " Unterstreichen  EIN";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(40, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(130, 21);
			this.label3.TabIndex = 4;
			this.label3.Text = " Kursivdruck  EIN";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label21
			// 
			this.label21.Location = new System.Drawing.Point(40, 264);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(88, 21);
			this.label21.TabIndex = 35;
			this.label21.Text = " Einzug 2";
			this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label19
			// 
			this.label19.Location = new System.Drawing.Point(40, 240);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(90, 21);
			this.label19.TabIndex = 31;
			this.label19.Text = " Schriftart 5";
			this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label16
			// 
			this.label16.Location = new System.Drawing.Point(40, 216);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(90, 21);
			this.label16.TabIndex = 27;
			this.label16.Text = " Schriftart 3";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label28
			// 
			this.label28.Location = new System.Drawing.Point(40, 336);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(90, 21);
			this.label28.TabIndex = 47;
			this.label28.Text = " Benutzer 5";
			this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label26
			// 
			this.label26.Location = new System.Drawing.Point(40, 312);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(90, 21);
			this.label26.TabIndex = 43;
			this.label26.Text = " Benutzer 3";
			this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label23
			// 
			this.label23.Location = new System.Drawing.Point(40, 288);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(88, 21);
			this.label23.TabIndex = 39;
			this.label23.Text = " Benutzer 1";
			this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(40, 432);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(88, 21);
			this.label13.TabIndex = 51;
			this.label13.Text = " Prolog";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(40, 456);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(90, 21);
			this.label14.TabIndex = 53;
			this.label14.Text = " Epilog";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(376, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(133, 21);
			this.label6.TabIndex = 10;
			this.label6.Text = " Unterstreichen  AUS";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(376, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(133, 21);
			this.label4.TabIndex = 6;
			this.label4.Text = " Kursivdruck  AUS";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(376, 144);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(133, 21);
			this.label10.TabIndex = 18;
			this.label10.Text = " Entwurfsqualität";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(376, 168);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(136, 21);
			this.label12.TabIndex = 22;
			this.label12.Text = " Unidirektionaler Druck";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label58
			// 
			this.label58.Location = new System.Drawing.Point(350, 168);
			this.label58.Name = "label58";
			this.label58.Size = new System.Drawing.Size(33, 21);
			this.label58.TabIndex = 87;
			this.label58.Text = "[UD]";
			this.label58.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label57
			// 
			this.label57.Location = new System.Drawing.Point(350, 144);
			this.label57.Name = "label57";
			this.label57.Size = new System.Drawing.Size(33, 21);
			this.label57.TabIndex = 86;
			this.label57.Text = "[EQ]";
			this.label57.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label55
			// 
			this.label55.Location = new System.Drawing.Point(350, 120);
			this.label55.Name = "label55";
			this.label55.Size = new System.Drawing.Size(35, 21);
			this.label55.TabIndex = 84;
			this.label55.Text = "[U0]";
			this.label55.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label54
			// 
			this.label54.Location = new System.Drawing.Point(350, 96);
			this.label54.Name = "label54";
			this.label54.Size = new System.Drawing.Size(35, 21);
			this.label54.TabIndex = 83;
			this.label54.Text = "[K0]";
			this.label54.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label53
			// 
			this.label53.Location = new System.Drawing.Point(350, 72);
			this.label53.Name = "label53";
			this.label53.Size = new System.Drawing.Size(35, 21);
			this.label53.TabIndex = 82;
			this.label53.Text = "[F0]";
			this.label53.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dtbC4
			// 
			this.dtbC4.ContextMenuReadOnly = false;
			this.dtbC4.EnableProcessCmdKey = true;
			this.dtbC4.FireDirtyOn = true;
			this.dtbC4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtbC4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbC4.Location = new System.Drawing.Point(571, 216);
			this.dtbC4.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            65536});
			this.dtbC4.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            -2147418112});
			this.dtbC4.Name = "dtbC4";
			this.dtbC4.Protected = true;
			this.dtbC4.ProtectedSperre = true;
			this.dtbC4.ReadOnly = true;
			this.dtbC4.Size = new System.Drawing.Size(79, 21);
			this.dtbC4.TabIndex = 130;
			this.dtbC4.TabStop = false;
			this.dtbC4.Value = new decimal(new int[] {
            5,
            0,
            0,
            -2147352576});
			// 
			// dtbC2
			// 
			this.dtbC2.ContextMenuReadOnly = false;
			this.dtbC2.EnableProcessCmdKey = true;
			this.dtbC2.FireDirtyOn = true;
			this.dtbC2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtbC2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbC2.Location = new System.Drawing.Point(571, 192);
			this.dtbC2.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            65536});
			this.dtbC2.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            -2147418112});
			this.dtbC2.Name = "dtbC2";
			this.dtbC2.Protected = true;
			this.dtbC2.ProtectedSperre = true;
			this.dtbC2.ReadOnly = true;
			this.dtbC2.Size = new System.Drawing.Size(79, 21);
			this.dtbC2.TabIndex = 128;
			this.dtbC2.TabStop = false;
			this.dtbC2.Value = new decimal(new int[] {
            5,
            0,
            0,
            -2147352576});
			// 
			// label72
			// 
			this.label72.Location = new System.Drawing.Point(555, 216);
			this.label72.Name = "label72";
			this.label72.Size = new System.Drawing.Size(19, 21);
			this.label72.TabIndex = 131;
			this.label72.Text = "f4";
			this.label72.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label73
			// 
			this.label73.Location = new System.Drawing.Point(555, 192);
			this.label73.Name = "label73";
			this.label73.Size = new System.Drawing.Size(19, 21);
			this.label73.TabIndex = 129;
			this.label73.Text = "f2";
			this.label73.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dtbC5
			// 
			this.dtbC5.ContextMenuReadOnly = false;
			this.dtbC5.EnableProcessCmdKey = true;
			this.dtbC5.FireDirtyOn = true;
			this.dtbC5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtbC5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbC5.Location = new System.Drawing.Point(259, 240);
			this.dtbC5.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            65536});
			this.dtbC5.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            -2147418112});
			this.dtbC5.Name = "dtbC5";
			this.dtbC5.Protected = true;
			this.dtbC5.ProtectedSperre = true;
			this.dtbC5.ReadOnly = true;
			this.dtbC5.Size = new System.Drawing.Size(82, 21);
			this.dtbC5.TabIndex = 126;
			this.dtbC5.TabStop = false;
			this.dtbC5.Value = new decimal(new int[] {
            5,
            0,
            0,
            -2147352576});
			// 
			// dtbC3
			// 
			this.dtbC3.ContextMenuReadOnly = false;
			this.dtbC3.EnableProcessCmdKey = true;
			this.dtbC3.FireDirtyOn = true;
			this.dtbC3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtbC3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbC3.Location = new System.Drawing.Point(259, 216);
			this.dtbC3.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            65536});
			this.dtbC3.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            -2147418112});
			this.dtbC3.Name = "dtbC3";
			this.dtbC3.Protected = true;
			this.dtbC3.ProtectedSperre = true;
			this.dtbC3.ReadOnly = true;
			this.dtbC3.Size = new System.Drawing.Size(82, 21);
			this.dtbC3.TabIndex = 124;
			this.dtbC3.TabStop = false;
			this.dtbC3.Value = new decimal(new int[] {
            5,
            0,
            0,
            -2147352576});
			// 
			// dtbC1
			// 
			this.dtbC1.ContextMenuReadOnly = false;
			this.dtbC1.EnableProcessCmdKey = true;
			this.dtbC1.FireDirtyOn = true;
			this.dtbC1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.dtbC1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dtbC1.Location = new System.Drawing.Point(259, 192);
			this.dtbC1.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            65536});
			this.dtbC1.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            -2147418112});
			this.dtbC1.Name = "dtbC1";
			this.dtbC1.Protected = true;
			this.dtbC1.ReadOnly = true;
			this.dtbC1.Size = new System.Drawing.Size(40, 21);
			this.dtbC1.TabIndex = 122;
			this.dtbC1.TabStop = false;
			this.dtbC1.Value = new decimal(new int[] {
            5,
            0,
            0,
            -2147352576});
			// 
			// label137
			// 
			this.label137.Location = new System.Drawing.Point(243, 240);
			this.label137.Name = "label137";
			this.label137.Size = new System.Drawing.Size(19, 21);
			this.label137.TabIndex = 127;
			this.label137.Text = "f5";
			this.label137.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label56
			// 
			this.label56.Location = new System.Drawing.Point(243, 216);
			this.label56.Name = "label56";
			this.label56.Size = new System.Drawing.Size(19, 21);
			this.label56.TabIndex = 125;
			this.label56.Text = "f3";
			this.label56.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label70
			// 
			this.label70.Location = new System.Drawing.Point(243, 192);
			this.label70.Name = "label70";
			this.label70.Size = new System.Drawing.Size(19, 21);
			this.label70.TabIndex = 123;
			this.label70.Text = "f1";
			this.label70.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ztbTestfileName
			// 
			this.ztbTestfileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ztbTestfileName.ContextMenuReadOnly = false;
			this.ztbTestfileName.EnableProcessCmdKey = true;
			this.ztbTestfileName.FireDirtyOn = true;
			this.ztbTestfileName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbTestfileName.Location = new System.Drawing.Point(136, 614);
			this.ztbTestfileName.MaxLength = 32767;
			this.ztbTestfileName.Name = "ztbTestfileName";
			this.ztbTestfileName.Protected = true;
			this.ztbTestfileName.ReadOnly = true;
			this.ztbTestfileName.Size = new System.Drawing.Size(474, 21);
			this.ztbTestfileName.TabIndex = 115;
			this.ztbTestfileName.TabStop = false;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
			this.button1.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.button1.Location = new System.Drawing.Point(616, 614);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(32, 21);
			this.button1.TabIndex = 114;
			this.button1.Click += new System.EventHandler(this.button1_Click_1);
			// 
			// label50
			// 
			this.label50.Location = new System.Drawing.Point(350, 40);
			this.label50.Name = "label50";
			this.label50.Size = new System.Drawing.Size(72, 23);
			this.label50.TabIndex = 112;
			this.label50.Text = "Code-Seite";
			this.label50.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbCodepage
			// 
			this.cbCodepage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCodepage.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbCodepage.Items.AddRange(new object[] {
            "ISO 8859-1/ECMA94",
            "850 (DOS Multilingual)"});
			this.cbCodepage.Location = new System.Drawing.Point(432, 40);
			this.cbCodepage.Name = "cbCodepage";
			this.cbCodepage.Protected = true;
			this.cbCodepage.SelectedID = 0;
			this.cbCodepage.Size = new System.Drawing.Size(176, 23);
			this.cbCodepage.TabIndex = 111;
			this.cbCodepage.TabStop = false;
			this.cbCodepage.SelectedIndexChanged += new System.EventHandler(this.cbCodepage_SelectedIndexChanged);
			// 
			// itbOfsX
			// 
			this.itbOfsX.ContextMenuReadOnly = false;
			this.itbOfsX.EnableProcessCmdKey = true;
			this.itbOfsX.FireDirtyOn = true;
			this.itbOfsX.ForeColor = System.Drawing.SystemColors.ControlText;
			this.itbOfsX.Location = new System.Drawing.Point(174, 480);
			this.itbOfsX.MaxLength = 5;
			this.itbOfsX.MaxValue = 1000;
			this.itbOfsX.MinValue = -1000;
			this.itbOfsX.Name = "itbOfsX";
			this.itbOfsX.Protected = true;
			this.itbOfsX.ReadOnly = true;
			this.itbOfsX.Size = new System.Drawing.Size(64, 21);
			this.itbOfsX.TabIndex = 96;
			this.itbOfsX.TabStop = false;
			// 
			// itbOfsY
			// 
			this.itbOfsY.ContextMenuReadOnly = false;
			this.itbOfsY.EnableProcessCmdKey = true;
			this.itbOfsY.FireDirtyOn = true;
			this.itbOfsY.ForeColor = System.Drawing.SystemColors.ControlText;
			this.itbOfsY.Location = new System.Drawing.Point(174, 504);
			this.itbOfsY.MaxLength = 5;
			this.itbOfsY.MaxValue = 1000;
			this.itbOfsY.MinValue = -1000;
			this.itbOfsY.Name = "itbOfsY";
			this.itbOfsY.Protected = true;
			this.itbOfsY.ReadOnly = true;
			this.itbOfsY.Size = new System.Drawing.Size(64, 21);
			this.itbOfsY.TabIndex = 97;
			this.itbOfsY.TabStop = false;
			// 
			// ztbPaper2
			// 
			this.ztbPaper2.ContextMenuReadOnly = false;
			this.ztbPaper2.EnableProcessCmdKey = true;
			this.ztbPaper2.FireDirtyOn = true;
			this.ztbPaper2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbPaper2.Location = new System.Drawing.Point(136, 384);
			this.ztbPaper2.MaxLength = 32767;
			this.ztbPaper2.Name = "ztbPaper2";
			this.ztbPaper2.Protected = true;
			this.ztbPaper2.ReadOnly = true;
			this.ztbPaper2.Size = new System.Drawing.Size(514, 21);
			this.ztbPaper2.TabIndex = 106;
			this.ztbPaper2.TabStop = false;
			// 
			// ztbPaper3
			// 
			this.ztbPaper3.ContextMenuReadOnly = false;
			this.ztbPaper3.EnableProcessCmdKey = true;
			this.ztbPaper3.FireDirtyOn = true;
			this.ztbPaper3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbPaper3.Location = new System.Drawing.Point(136, 408);
			this.ztbPaper3.MaxLength = 32767;
			this.ztbPaper3.Name = "ztbPaper3";
			this.ztbPaper3.Protected = true;
			this.ztbPaper3.ReadOnly = true;
			this.ztbPaper3.Size = new System.Drawing.Size(514, 21);
			this.ztbPaper3.TabIndex = 109;
			this.ztbPaper3.TabStop = false;
			// 
			// ztbPaper1
			// 
			this.ztbPaper1.ContextMenuReadOnly = false;
			this.ztbPaper1.EnableProcessCmdKey = true;
			this.ztbPaper1.FireDirtyOn = true;
			this.ztbPaper1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbPaper1.Location = new System.Drawing.Point(136, 360);
			this.ztbPaper1.MaxLength = 32767;
			this.ztbPaper1.Name = "ztbPaper1";
			this.ztbPaper1.Protected = true;
			this.ztbPaper1.ReadOnly = true;
			this.ztbPaper1.Size = new System.Drawing.Size(514, 21);
			this.ztbPaper1.TabIndex = 103;
			this.ztbPaper1.TabStop = false;
			// 
			// itbDpiY
			// 
			this.itbDpiY.ContextMenuReadOnly = false;
			this.itbDpiY.EnableProcessCmdKey = true;
			this.itbDpiY.FireDirtyOn = true;
			this.itbDpiY.ForeColor = System.Drawing.SystemColors.ControlText;
			this.itbDpiY.Location = new System.Drawing.Point(449, 504);
			this.itbDpiY.MaxLength = 4;
			this.itbDpiY.MaxValue = 1200;
			this.itbDpiY.MinValue = 0;
			this.itbDpiY.Name = "itbDpiY";
			this.itbDpiY.Protected = true;
			this.itbDpiY.ReadOnly = true;
			this.itbDpiY.Size = new System.Drawing.Size(55, 21);
			this.itbDpiY.TabIndex = 101;
			this.itbDpiY.TabStop = false;
			this.toolTip.SetToolTip(this.itbDpiY, "Wenn der Wert \"0\" ist, gilt die Auflösung des Druckertreibers.");
			// 
			// itbDpiX
			// 
			this.itbDpiX.ContextMenuReadOnly = false;
			this.itbDpiX.EnableProcessCmdKey = true;
			this.itbDpiX.FireDirtyOn = true;
			this.itbDpiX.ForeColor = System.Drawing.SystemColors.ControlText;
			this.itbDpiX.Location = new System.Drawing.Point(449, 480);
			this.itbDpiX.MaxLength = 4;
			this.itbDpiX.MaxValue = 1200;
			this.itbDpiX.MinValue = 0;
			this.itbDpiX.Name = "itbDpiX";
			this.itbDpiX.Protected = true;
			this.itbDpiX.ReadOnly = true;
			this.itbDpiX.Size = new System.Drawing.Size(55, 21);
			this.itbDpiX.TabIndex = 100;
			this.itbDpiX.TabStop = false;
			this.toolTip.SetToolTip(this.itbDpiX, "Wenn der Wert \"0\" ist, gilt die Auflösung des Druckertreibers.");
			// 
			// label61
			// 
			this.label61.Location = new System.Drawing.Point(293, 504);
			this.label61.Name = "label61";
			this.label61.Size = new System.Drawing.Size(149, 21);
			this.label61.TabIndex = 99;
			this.label61.Text = "Auflösung Y [dpi]";
			this.label61.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label63
			// 
			this.label63.Location = new System.Drawing.Point(293, 480);
			this.label63.Name = "label63";
			this.label63.Size = new System.Drawing.Size(149, 21);
			this.label63.TabIndex = 98;
			this.label63.Text = "Auflösung X [dpi]";
			this.label63.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label62
			// 
			this.label62.Location = new System.Drawing.Point(14, 504);
			this.label62.Name = "label62";
			this.label62.Size = new System.Drawing.Size(154, 21);
			this.label62.TabIndex = 95;
			this.label62.Text = "Offset Y [Druckeinh.]";
			this.label62.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label60
			// 
			this.label60.Location = new System.Drawing.Point(14, 480);
			this.label60.Name = "label60";
			this.label60.Size = new System.Drawing.Size(154, 21);
			this.label60.TabIndex = 91;
			this.label60.Text = "Offset X [Druckeinh.]";
			this.label60.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btPrtTest
			// 
			this.btPrtTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btPrtTest.BackColor = System.Drawing.Color.LightBlue;
			this.btPrtTest.Enabled = false;
			this.btPrtTest.Location = new System.Drawing.Point(16, 614);
			this.btPrtTest.Name = "btPrtTest";
			this.btPrtTest.Size = new System.Drawing.Size(112, 21);
			this.btPrtTest.TabIndex = 90;
			this.btPrtTest.Text = "Druckertest";
			this.btPrtTest.UseVisualStyleBackColor = false;
			this.btPrtTest.Click += new System.EventHandler(this.button1_Click);
			// 
			// ztbBeschreibung
			// 
			this.ztbBeschreibung.AcceptsReturn = true;
			this.ztbBeschreibung.AcceptsTab = true;
			this.ztbBeschreibung.ContextMenuReadOnly = false;
			this.ztbBeschreibung.EnableProcessCmdKey = true;
			this.ztbBeschreibung.FireDirtyOn = true;
			this.ztbBeschreibung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbBeschreibung.Location = new System.Drawing.Point(136, 535);
			this.ztbBeschreibung.MaxLength = 32767;
			this.ztbBeschreibung.MinimumSize = new System.Drawing.Size(514, 75);
			this.ztbBeschreibung.Multiline = true;
			this.ztbBeschreibung.Name = "ztbBeschreibung";
			this.ztbBeschreibung.Protected = true;
			this.ztbBeschreibung.ReadOnly = true;
			this.ztbBeschreibung.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.ztbBeschreibung.Size = new System.Drawing.Size(514, 75);
			this.ztbBeschreibung.TabForwardHandling = false;
			this.ztbBeschreibung.TabIndex = 89;
			this.ztbBeschreibung.TabStop = false;
			// 
			// label59
			// 
			this.label59.Location = new System.Drawing.Point(14, 528);
			this.label59.Name = "label59";
			this.label59.Size = new System.Drawing.Size(88, 21);
			this.label59.TabIndex = 88;
			this.label59.Text = "Beschreibung";
			this.label59.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(376, 192);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(72, 21);
			this.label17.TabIndex = 34;
			this.label17.Text = " Schriftart 2";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label22
			// 
			this.label22.Location = new System.Drawing.Point(376, 264);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(108, 21);
			this.label22.TabIndex = 37;
			this.label22.Text = " Einzug 3";
			this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(376, 240);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(108, 21);
			this.label20.TabIndex = 33;
			this.label20.Text = " Einzug 1";
			this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label45
			// 
			this.label45.Location = new System.Drawing.Point(350, 264);
			this.label45.Name = "label45";
			this.label45.Size = new System.Drawing.Size(32, 21);
			this.label45.TabIndex = 74;
			this.label45.Text = "[E3]";
			this.label45.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label44
			// 
			this.label44.Location = new System.Drawing.Point(350, 240);
			this.label44.Name = "label44";
			this.label44.Size = new System.Drawing.Size(32, 21);
			this.label44.TabIndex = 73;
			this.label44.Text = "[E1]";
			this.label44.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(376, 216);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(72, 21);
			this.label18.TabIndex = 29;
			this.label18.Text = " Schriftart 4";
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label42
			// 
			this.label42.Location = new System.Drawing.Point(350, 216);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(32, 21);
			this.label42.TabIndex = 71;
			this.label42.Text = "[S4]";
			this.label42.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label40
			// 
			this.label40.Location = new System.Drawing.Point(350, 192);
			this.label40.Name = "label40";
			this.label40.Size = new System.Drawing.Size(32, 21);
			this.label40.TabIndex = 69;
			this.label40.Text = "[S2]";
			this.label40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label27
			// 
			this.label27.Location = new System.Drawing.Point(376, 336);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(108, 21);
			this.label27.TabIndex = 49;
			this.label27.Text = " Benutzer 6";
			this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label25
			// 
			this.label25.Location = new System.Drawing.Point(376, 312);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(108, 21);
			this.label25.TabIndex = 45;
			this.label25.Text = " Benutzer 4";
			this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label24
			// 
			this.label24.Location = new System.Drawing.Point(376, 288);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(108, 21);
			this.label24.TabIndex = 41;
			this.label24.Text = " Benutzer 2";
			this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label37
			// 
			this.label37.Location = new System.Drawing.Point(350, 336);
			this.label37.Name = "label37";
			this.label37.Size = new System.Drawing.Size(32, 21);
			this.label37.TabIndex = 66;
			this.label37.Text = "[B6]";
			this.label37.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label36
			// 
			this.label36.Location = new System.Drawing.Point(350, 312);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(32, 21);
			this.label36.TabIndex = 65;
			this.label36.Text = "[B4]";
			this.label36.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label35
			// 
			this.label35.Location = new System.Drawing.Point(350, 288);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(32, 21);
			this.label35.TabIndex = 64;
			this.label35.Text = "[B2]";
			this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ztbName
			// 
			this.ztbName.ContextMenuReadOnly = false;
			this.ztbName.EnableProcessCmdKey = true;
			this.ztbName.FireDirtyOn = true;
			this.ztbName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbName.Location = new System.Drawing.Point(176, 16);
			this.ztbName.MaxLength = 32767;
			this.ztbName.Name = "ztbName";
			this.ztbName.Protected = true;
			this.ztbName.ReadOnly = true;
			this.ztbName.Size = new System.Drawing.Size(431, 21);
			this.ztbName.TabIndex = 59;
			this.ztbName.TabStop = false;
			// 
			// label30
			// 
			this.label30.Location = new System.Drawing.Point(14, 16);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(120, 21);
			this.label30.TabIndex = 58;
			this.label30.Text = "Druckerbezeichnung";
			this.label30.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label29
			// 
			this.label29.Location = new System.Drawing.Point(14, 40);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(128, 23);
			this.label29.TabIndex = 57;
			this.label29.Text = "Befehlssprache";
			this.label29.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbBaseCC
			// 
			this.cbBaseCC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBaseCC.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbBaseCC.Items.AddRange(new object[] {
            "DPL24C PLUS",
            "EPSON FX/LX",
            "ESC/P2",
            "PCL III"});
			this.cbBaseCC.Location = new System.Drawing.Point(176, 40);
			this.cbBaseCC.Name = "cbBaseCC";
			this.cbBaseCC.Protected = true;
			this.cbBaseCC.SelectedID = 0;
			this.cbBaseCC.Size = new System.Drawing.Size(112, 23);
			this.cbBaseCC.TabIndex = 56;
			this.cbBaseCC.TabStop = false;
			this.cbBaseCC.SelectedIndexChanged += new System.EventHandler(this.cbBaseCC_SelectedIndexChanged);
			// 
			// ztbCust6
			// 
			this.ztbCust6.ContextMenuReadOnly = false;
			this.ztbCust6.EnableProcessCmdKey = true;
			this.ztbCust6.FireDirtyOn = true;
			this.ztbCust6.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbCust6.Location = new System.Drawing.Point(490, 336);
			this.ztbCust6.MaxLength = 32767;
			this.ztbCust6.Name = "ztbCust6";
			this.ztbCust6.Protected = true;
			this.ztbCust6.ReadOnly = true;
			this.ztbCust6.Size = new System.Drawing.Size(160, 21);
			this.ztbCust6.TabIndex = 50;
			this.ztbCust6.TabStop = false;
			// 
			// ztbCust5
			// 
			this.ztbCust5.ContextMenuReadOnly = false;
			this.ztbCust5.EnableProcessCmdKey = true;
			this.ztbCust5.FireDirtyOn = true;
			this.ztbCust5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbCust5.Location = new System.Drawing.Point(136, 336);
			this.ztbCust5.MaxLength = 32767;
			this.ztbCust5.Name = "ztbCust5";
			this.ztbCust5.Protected = true;
			this.ztbCust5.ReadOnly = true;
			this.ztbCust5.Size = new System.Drawing.Size(160, 21);
			this.ztbCust5.TabIndex = 48;
			this.ztbCust5.TabStop = false;
			// 
			// ztbCust4
			// 
			this.ztbCust4.ContextMenuReadOnly = false;
			this.ztbCust4.EnableProcessCmdKey = true;
			this.ztbCust4.FireDirtyOn = true;
			this.ztbCust4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbCust4.Location = new System.Drawing.Point(490, 312);
			this.ztbCust4.MaxLength = 32767;
			this.ztbCust4.Name = "ztbCust4";
			this.ztbCust4.Protected = true;
			this.ztbCust4.ReadOnly = true;
			this.ztbCust4.Size = new System.Drawing.Size(160, 21);
			this.ztbCust4.TabIndex = 46;
			this.ztbCust4.TabStop = false;
			// 
			// ztbCust3
			// 
			this.ztbCust3.ContextMenuReadOnly = false;
			this.ztbCust3.EnableProcessCmdKey = true;
			this.ztbCust3.FireDirtyOn = true;
			this.ztbCust3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbCust3.Location = new System.Drawing.Point(136, 312);
			this.ztbCust3.MaxLength = 32767;
			this.ztbCust3.Name = "ztbCust3";
			this.ztbCust3.Protected = true;
			this.ztbCust3.ReadOnly = true;
			this.ztbCust3.Size = new System.Drawing.Size(160, 21);
			this.ztbCust3.TabIndex = 44;
			this.ztbCust3.TabStop = false;
			// 
			// ztbCust2
			// 
			this.ztbCust2.ContextMenuReadOnly = false;
			this.ztbCust2.EnableProcessCmdKey = true;
			this.ztbCust2.FireDirtyOn = true;
			this.ztbCust2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbCust2.Location = new System.Drawing.Point(490, 288);
			this.ztbCust2.MaxLength = 32767;
			this.ztbCust2.Name = "ztbCust2";
			this.ztbCust2.Protected = true;
			this.ztbCust2.ReadOnly = true;
			this.ztbCust2.Size = new System.Drawing.Size(160, 21);
			this.ztbCust2.TabIndex = 42;
			this.ztbCust2.TabStop = false;
			// 
			// ztbCust1
			// 
			this.ztbCust1.ContextMenuReadOnly = false;
			this.ztbCust1.EnableProcessCmdKey = true;
			this.ztbCust1.FireDirtyOn = true;
			this.ztbCust1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbCust1.Location = new System.Drawing.Point(136, 288);
			this.ztbCust1.MaxLength = 32767;
			this.ztbCust1.Name = "ztbCust1";
			this.ztbCust1.Protected = true;
			this.ztbCust1.ReadOnly = true;
			this.ztbCust1.Size = new System.Drawing.Size(160, 21);
			this.ztbCust1.TabIndex = 40;
			this.ztbCust1.TabStop = false;
			// 
			// ztbSlot3
			// 
			this.ztbSlot3.ContextMenuReadOnly = false;
			this.ztbSlot3.EnableProcessCmdKey = true;
			this.ztbSlot3.FireDirtyOn = true;
			this.ztbSlot3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbSlot3.Location = new System.Drawing.Point(490, 264);
			this.ztbSlot3.MaxLength = 32767;
			this.ztbSlot3.Name = "ztbSlot3";
			this.ztbSlot3.Protected = true;
			this.ztbSlot3.ReadOnly = true;
			this.ztbSlot3.Size = new System.Drawing.Size(160, 21);
			this.ztbSlot3.TabIndex = 38;
			this.ztbSlot3.TabStop = false;
			// 
			// ztbSlot2
			// 
			this.ztbSlot2.ContextMenuReadOnly = false;
			this.ztbSlot2.EnableProcessCmdKey = true;
			this.ztbSlot2.FireDirtyOn = true;
			this.ztbSlot2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbSlot2.Location = new System.Drawing.Point(136, 264);
			this.ztbSlot2.MaxLength = 32767;
			this.ztbSlot2.Name = "ztbSlot2";
			this.ztbSlot2.Protected = true;
			this.ztbSlot2.ReadOnly = true;
			this.ztbSlot2.Size = new System.Drawing.Size(160, 21);
			this.ztbSlot2.TabIndex = 36;
			this.ztbSlot2.TabStop = false;
			// 
			// ztbSlot1
			// 
			this.ztbSlot1.ContextMenuReadOnly = false;
			this.ztbSlot1.EnableProcessCmdKey = true;
			this.ztbSlot1.FireDirtyOn = true;
			this.ztbSlot1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbSlot1.Location = new System.Drawing.Point(490, 240);
			this.ztbSlot1.MaxLength = 32767;
			this.ztbSlot1.Name = "ztbSlot1";
			this.ztbSlot1.Protected = true;
			this.ztbSlot1.ReadOnly = true;
			this.ztbSlot1.Size = new System.Drawing.Size(160, 21);
			this.ztbSlot1.TabIndex = 34;
			this.ztbSlot1.TabStop = false;
			// 
			// ztbFont5
			// 
			this.ztbFont5.ContextMenuReadOnly = false;
			this.ztbFont5.EnableProcessCmdKey = true;
			this.ztbFont5.FireDirtyOn = true;
			this.ztbFont5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbFont5.Location = new System.Drawing.Point(136, 240);
			this.ztbFont5.MaxLength = 32767;
			this.ztbFont5.Name = "ztbFont5";
			this.ztbFont5.Protected = true;
			this.ztbFont5.ReadOnly = true;
			this.ztbFont5.Size = new System.Drawing.Size(100, 21);
			this.ztbFont5.TabIndex = 32;
			this.ztbFont5.TabStop = false;
			// 
			// ztbFont4
			// 
			this.ztbFont4.ContextMenuReadOnly = false;
			this.ztbFont4.EnableProcessCmdKey = true;
			this.ztbFont4.FireDirtyOn = true;
			this.ztbFont4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbFont4.Location = new System.Drawing.Point(448, 216);
			this.ztbFont4.MaxLength = 32767;
			this.ztbFont4.Name = "ztbFont4";
			this.ztbFont4.Protected = true;
			this.ztbFont4.ReadOnly = true;
			this.ztbFont4.Size = new System.Drawing.Size(100, 21);
			this.ztbFont4.TabIndex = 30;
			this.ztbFont4.TabStop = false;
			// 
			// ztbFont2
			// 
			this.ztbFont2.ContextMenuReadOnly = false;
			this.ztbFont2.EnableProcessCmdKey = true;
			this.ztbFont2.FireDirtyOn = true;
			this.ztbFont2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbFont2.Location = new System.Drawing.Point(448, 192);
			this.ztbFont2.MaxLength = 32767;
			this.ztbFont2.Name = "ztbFont2";
			this.ztbFont2.Protected = true;
			this.ztbFont2.ReadOnly = true;
			this.ztbFont2.Size = new System.Drawing.Size(100, 21);
			this.ztbFont2.TabIndex = 26;
			this.ztbFont2.TabStop = false;
			// 
			// ztbFont3
			// 
			this.ztbFont3.ContextMenuReadOnly = false;
			this.ztbFont3.EnableProcessCmdKey = true;
			this.ztbFont3.FireDirtyOn = true;
			this.ztbFont3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbFont3.Location = new System.Drawing.Point(136, 216);
			this.ztbFont3.MaxLength = 32767;
			this.ztbFont3.Name = "ztbFont3";
			this.ztbFont3.Protected = true;
			this.ztbFont3.ReadOnly = true;
			this.ztbFont3.Size = new System.Drawing.Size(100, 21);
			this.ztbFont3.TabIndex = 28;
			this.ztbFont3.TabStop = false;
			// 
			// ztbFont1
			// 
			this.ztbFont1.ContextMenuReadOnly = false;
			this.ztbFont1.EnableProcessCmdKey = true;
			this.ztbFont1.FireDirtyOn = true;
			this.ztbFont1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbFont1.Location = new System.Drawing.Point(136, 192);
			this.ztbFont1.MaxLength = 32767;
			this.ztbFont1.Name = "ztbFont1";
			this.ztbFont1.Protected = true;
			this.ztbFont1.ReadOnly = true;
			this.ztbFont1.Size = new System.Drawing.Size(100, 21);
			this.ztbFont1.TabIndex = 25;
			this.ztbFont1.TabStop = false;
			// 
			// ztbEpilog
			// 
			this.ztbEpilog.ContextMenuReadOnly = false;
			this.ztbEpilog.EnableProcessCmdKey = true;
			this.ztbEpilog.FireDirtyOn = true;
			this.ztbEpilog.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbEpilog.Location = new System.Drawing.Point(136, 456);
			this.ztbEpilog.MaxLength = 32767;
			this.ztbEpilog.Name = "ztbEpilog";
			this.ztbEpilog.Protected = true;
			this.ztbEpilog.ReadOnly = true;
			this.ztbEpilog.Size = new System.Drawing.Size(514, 21);
			this.ztbEpilog.TabIndex = 54;
			this.ztbEpilog.TabStop = false;
			this.toolTip.SetToolTip(this.ztbEpilog, "Wird nach einem Druckauftrag gesendet.");
			// 
			// ztbProlog
			// 
			this.ztbProlog.ContextMenuReadOnly = false;
			this.ztbProlog.EnableProcessCmdKey = true;
			this.ztbProlog.FireDirtyOn = true;
			this.ztbProlog.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbProlog.Location = new System.Drawing.Point(136, 432);
			this.ztbProlog.MaxLength = 32767;
			this.ztbProlog.Name = "ztbProlog";
			this.ztbProlog.Protected = true;
			this.ztbProlog.ReadOnly = true;
			this.ztbProlog.Size = new System.Drawing.Size(514, 21);
			this.ztbProlog.TabIndex = 52;
			this.ztbProlog.TabStop = false;
			this.toolTip.SetToolTip(this.ztbProlog, "Wird vor einem Druckauftrag gesendet.");
			// 
			// ztbUnidir
			// 
			this.ztbUnidir.ContextMenuReadOnly = false;
			this.ztbUnidir.EnableProcessCmdKey = true;
			this.ztbUnidir.FireDirtyOn = true;
			this.ztbUnidir.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbUnidir.Location = new System.Drawing.Point(512, 168);
			this.ztbUnidir.MaxLength = 32767;
			this.ztbUnidir.Name = "ztbUnidir";
			this.ztbUnidir.Protected = true;
			this.ztbUnidir.ReadOnly = true;
			this.ztbUnidir.Size = new System.Drawing.Size(138, 21);
			this.ztbUnidir.TabIndex = 23;
			this.ztbUnidir.TabStop = false;
			// 
			// ztbBidir
			// 
			this.ztbBidir.ContextMenuReadOnly = false;
			this.ztbBidir.EnableProcessCmdKey = true;
			this.ztbBidir.FireDirtyOn = true;
			this.ztbBidir.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbBidir.Location = new System.Drawing.Point(176, 168);
			this.ztbBidir.MaxLength = 32767;
			this.ztbBidir.Name = "ztbBidir";
			this.ztbBidir.Protected = true;
			this.ztbBidir.ReadOnly = true;
			this.ztbBidir.Size = new System.Drawing.Size(138, 21);
			this.ztbBidir.TabIndex = 21;
			this.ztbBidir.TabStop = false;
			// 
			// ztbDraftQ
			// 
			this.ztbDraftQ.ContextMenuReadOnly = false;
			this.ztbDraftQ.EnableProcessCmdKey = true;
			this.ztbDraftQ.FireDirtyOn = true;
			this.ztbDraftQ.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbDraftQ.Location = new System.Drawing.Point(512, 144);
			this.ztbDraftQ.MaxLength = 32767;
			this.ztbDraftQ.Name = "ztbDraftQ";
			this.ztbDraftQ.Protected = true;
			this.ztbDraftQ.ReadOnly = true;
			this.ztbDraftQ.Size = new System.Drawing.Size(138, 21);
			this.ztbDraftQ.TabIndex = 19;
			this.ztbDraftQ.TabStop = false;
			// 
			// ztbLetterQ
			// 
			this.ztbLetterQ.ContextMenuReadOnly = false;
			this.ztbLetterQ.EnableProcessCmdKey = true;
			this.ztbLetterQ.FireDirtyOn = true;
			this.ztbLetterQ.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbLetterQ.Location = new System.Drawing.Point(176, 144);
			this.ztbLetterQ.MaxLength = 32767;
			this.ztbLetterQ.Name = "ztbLetterQ";
			this.ztbLetterQ.Protected = true;
			this.ztbLetterQ.ReadOnly = true;
			this.ztbLetterQ.Size = new System.Drawing.Size(138, 21);
			this.ztbLetterQ.TabIndex = 17;
			this.ztbLetterQ.TabStop = false;
			// 
			// ztbUnderlineOff
			// 
			this.ztbUnderlineOff.ContextMenuReadOnly = false;
			this.ztbUnderlineOff.EnableProcessCmdKey = true;
			this.ztbUnderlineOff.FireDirtyOn = true;
			this.ztbUnderlineOff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbUnderlineOff.Location = new System.Drawing.Point(512, 120);
			this.ztbUnderlineOff.MaxLength = 32767;
			this.ztbUnderlineOff.Name = "ztbUnderlineOff";
			this.ztbUnderlineOff.Protected = true;
			this.ztbUnderlineOff.ReadOnly = true;
			this.ztbUnderlineOff.Size = new System.Drawing.Size(138, 21);
			this.ztbUnderlineOff.TabIndex = 11;
			this.ztbUnderlineOff.TabStop = false;
			// 
			// ztbUnderlineOn
			// 
			this.ztbUnderlineOn.ContextMenuReadOnly = false;
			this.ztbUnderlineOn.EnableProcessCmdKey = true;
			this.ztbUnderlineOn.FireDirtyOn = true;
			this.ztbUnderlineOn.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbUnderlineOn.Location = new System.Drawing.Point(176, 120);
			this.ztbUnderlineOn.MaxLength = 32767;
			this.ztbUnderlineOn.Name = "ztbUnderlineOn";
			this.ztbUnderlineOn.Protected = true;
			this.ztbUnderlineOn.ReadOnly = true;
			this.ztbUnderlineOn.Size = new System.Drawing.Size(138, 21);
			this.ztbUnderlineOn.TabIndex = 9;
			this.ztbUnderlineOn.TabStop = false;
			// 
			// ztbItalicOff
			// 
			this.ztbItalicOff.ContextMenuReadOnly = false;
			this.ztbItalicOff.EnableProcessCmdKey = true;
			this.ztbItalicOff.FireDirtyOn = true;
			this.ztbItalicOff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbItalicOff.Location = new System.Drawing.Point(512, 96);
			this.ztbItalicOff.MaxLength = 32767;
			this.ztbItalicOff.Name = "ztbItalicOff";
			this.ztbItalicOff.Protected = true;
			this.ztbItalicOff.ReadOnly = true;
			this.ztbItalicOff.Size = new System.Drawing.Size(138, 21);
			this.ztbItalicOff.TabIndex = 7;
			this.ztbItalicOff.TabStop = false;
			// 
			// ztbItalicOn
			// 
			this.ztbItalicOn.ContextMenuReadOnly = false;
			this.ztbItalicOn.EnableProcessCmdKey = true;
			this.ztbItalicOn.FireDirtyOn = true;
			this.ztbItalicOn.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ztbItalicOn.Location = new System.Drawing.Point(176, 96);
			this.ztbItalicOn.MaxLength = 32767;
			this.ztbItalicOn.Name = "ztbItalicOn";
			this.ztbItalicOn.Protected = true;
			this.ztbItalicOn.ReadOnly = true;
			this.ztbItalicOn.Size = new System.Drawing.Size(138, 21);
			this.ztbItalicOn.TabIndex = 5;
			this.ztbItalicOn.TabStop = false;
			// 
			// label69
			// 
			this.label69.Location = new System.Drawing.Point(14, 408);
			this.label69.Name = "label69";
			this.label69.Size = new System.Drawing.Size(31, 21);
			this.label69.TabIndex = 110;
			this.label69.Text = "[P3]";
			this.label69.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label67
			// 
			this.label67.Location = new System.Drawing.Point(14, 384);
			this.label67.Name = "label67";
			this.label67.Size = new System.Drawing.Size(31, 21);
			this.label67.TabIndex = 107;
			this.label67.Text = "[P2]";
			this.label67.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label65
			// 
			this.label65.Location = new System.Drawing.Point(14, 360);
			this.label65.Name = "label65";
			this.label65.Size = new System.Drawing.Size(31, 21);
			this.label65.TabIndex = 104;
			this.label65.Text = "[P1]";
			this.label65.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label46
			// 
			this.label46.Location = new System.Drawing.Point(14, 264);
			this.label46.Name = "label46";
			this.label46.Size = new System.Drawing.Size(31, 21);
			this.label46.TabIndex = 75;
			this.label46.Text = "[E2]";
			this.label46.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label43
			// 
			this.label43.Location = new System.Drawing.Point(14, 240);
			this.label43.Name = "label43";
			this.label43.Size = new System.Drawing.Size(31, 21);
			this.label43.TabIndex = 72;
			this.label43.Text = "[S5]";
			this.label43.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label41
			// 
			this.label41.Location = new System.Drawing.Point(14, 216);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(31, 21);
			this.label41.TabIndex = 70;
			this.label41.Text = "[S3]";
			this.label41.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label39
			// 
			this.label39.Location = new System.Drawing.Point(14, 192);
			this.label39.Name = "label39";
			this.label39.Size = new System.Drawing.Size(31, 21);
			this.label39.TabIndex = 68;
			this.label39.Text = "[S1]";
			this.label39.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label38
			// 
			this.label38.Location = new System.Drawing.Point(14, 336);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(31, 21);
			this.label38.TabIndex = 67;
			this.label38.Text = "[B5]";
			this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label34
			// 
			this.label34.Location = new System.Drawing.Point(14, 312);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(31, 21);
			this.label34.TabIndex = 63;
			this.label34.Text = "[B3]";
			this.label34.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label33
			// 
			this.label33.Location = new System.Drawing.Point(14, 288);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(31, 21);
			this.label33.TabIndex = 62;
			this.label33.Text = "[B1]";
			this.label33.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label32
			// 
			this.label32.Location = new System.Drawing.Point(14, 432);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(31, 21);
			this.label32.TabIndex = 61;
			this.label32.Text = "[PR]";
			this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label31
			// 
			this.label31.Location = new System.Drawing.Point(14, 456);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(31, 21);
			this.label31.TabIndex = 60;
			this.label31.Text = "[EP]";
			this.label31.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label52
			// 
			this.label52.Location = new System.Drawing.Point(14, 168);
			this.label52.Name = "label52";
			this.label52.Size = new System.Drawing.Size(31, 21);
			this.label52.TabIndex = 81;
			this.label52.Text = "[BD]";
			this.label52.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label51
			// 
			this.label51.Location = new System.Drawing.Point(14, 144);
			this.label51.Name = "label51";
			this.label51.Size = new System.Drawing.Size(31, 21);
			this.label51.TabIndex = 80;
			this.label51.Text = "[BQ]";
			this.label51.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label49
			// 
			this.label49.Location = new System.Drawing.Point(14, 120);
			this.label49.Name = "label49";
			this.label49.Size = new System.Drawing.Size(31, 21);
			this.label49.TabIndex = 78;
			this.label49.Text = "[U1]";
			this.label49.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label48
			// 
			this.label48.Location = new System.Drawing.Point(14, 96);
			this.label48.Name = "label48";
			this.label48.Size = new System.Drawing.Size(31, 21);
			this.label48.TabIndex = 77;
			this.label48.Text = "[K1]";
			this.label48.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label47
			// 
			this.label47.Location = new System.Drawing.Point(14, 72);
			this.label47.Name = "label47";
			this.label47.Size = new System.Drawing.Size(31, 21);
			this.label47.TabIndex = 76;
			this.label47.Text = "[F1]";
			this.label47.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabControl1
			// 
			this.tabControl1.ControlGuid = new System.Guid("1dbe521c-07e2-4b07-9a0a-72f03ccfaa91");
			this.tabControl1.Controls.Add(this.tpCC);
			this.tabControl1.Controls.Add(this.tpPrtAssign);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(674, 684);
			this.tabControl1.TabIndex = 55;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tpCC
			// 
			this.tpCC.Controls.Add(this.gbDetails);
			this.tpCC.Location = new System.Drawing.Point(4, 24);
			this.tpCC.Name = "tpCC";
			this.tpCC.Size = new System.Drawing.Size(666, 656);
			this.tpCC.TabIndex = 0;
			this.tpCC.Text = "Steuercodes";
			// 
			// tpPrtAssign
			// 
			this.tpPrtAssign.Controls.Add(this.groupBox1);
			this.tpPrtAssign.Location = new System.Drawing.Point(4, 24);
			this.tpPrtAssign.Name = "tpPrtAssign";
			this.tpPrtAssign.Size = new System.Drawing.Size(666, 656);
			this.tpPrtAssign.TabIndex = 1;
			this.tpPrtAssign.Text = "Druckerzuordnung";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.zbAlleDrucker);
			this.groupBox1.Controls.Add(this.zbKeineDrucker);
			this.groupBox1.Controls.Add(this.zbPlusDrucker);
			this.groupBox1.Controls.Add(this.zbMinusDrucker);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.zlvAsgPrinter);
			this.groupBox1.Controls.Add(this.zlvAvlPrinter);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(666, 2015);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// zbAlleDrucker
			// 
			this.zbAlleDrucker.Image = ((System.Drawing.Image)(resources.GetObject("zbAlleDrucker.Image")));
			this.zbAlleDrucker.Location = new System.Drawing.Point(278, 296);
			this.zbAlleDrucker.Name = "zbAlleDrucker";
			this.zbAlleDrucker.Size = new System.Drawing.Size(28, 64);
			this.zbAlleDrucker.TabIndex = 121;
			this.zbAlleDrucker.Click += new System.EventHandler(this.zbAlleDrucker_Click);
			// 
			// zbKeineDrucker
			// 
			this.zbKeineDrucker.Image = ((System.Drawing.Image)(resources.GetObject("zbKeineDrucker.Image")));
			this.zbKeineDrucker.Location = new System.Drawing.Point(278, 88);
			this.zbKeineDrucker.Name = "zbKeineDrucker";
			this.zbKeineDrucker.Size = new System.Drawing.Size(28, 64);
			this.zbKeineDrucker.TabIndex = 120;
			this.zbKeineDrucker.Click += new System.EventHandler(this.zbKeineDrucker_Click);
			// 
			// zbPlusDrucker
			// 
			this.zbPlusDrucker.Image = ((System.Drawing.Image)(resources.GetObject("zbPlusDrucker.Image")));
			this.zbPlusDrucker.Location = new System.Drawing.Point(278, 232);
			this.zbPlusDrucker.Name = "zbPlusDrucker";
			this.zbPlusDrucker.Size = new System.Drawing.Size(28, 56);
			this.zbPlusDrucker.TabIndex = 119;
			this.zbPlusDrucker.Click += new System.EventHandler(this.zbPlusDrucker_Click);
			// 
			// zbMinusDrucker
			// 
			this.zbMinusDrucker.Image = ((System.Drawing.Image)(resources.GetObject("zbMinusDrucker.Image")));
			this.zbMinusDrucker.Location = new System.Drawing.Point(278, 160);
			this.zbMinusDrucker.Name = "zbMinusDrucker";
			this.zbMinusDrucker.Size = new System.Drawing.Size(28, 64);
			this.zbMinusDrucker.TabIndex = 118;
			this.zbMinusDrucker.Click += new System.EventHandler(this.zbMinusDrucker_Click);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(312, 24);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(120, 21);
			this.label8.TabIndex = 116;
			this.label8.Text = "zugeordnete Drucker";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(112, 21);
			this.label7.TabIndex = 115;
			this.label7.Text = "verfügbare Drucker";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// zlvAsgPrinter
			// 
			this.zlvAsgPrinter.AllowColumnReorder = true;
			this.zlvAsgPrinter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.zlvAsgPrinter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chPrinter2});
			this.zlvAsgPrinter.ForeColor = System.Drawing.SystemColors.ControlText;
			this.zlvAsgPrinter.FullRowSelect = true;
			this.zlvAsgPrinter.GridLines = true;
			this.zlvAsgPrinter.HideSelection = false;
			this.zlvAsgPrinter.Location = new System.Drawing.Point(312, 48);
			this.zlvAsgPrinter.MultiSelect = true;
			this.zlvAsgPrinter.Name = "zlvAsgPrinter";
			this.zlvAsgPrinter.Protected = true;
			this.zlvAsgPrinter.Size = new System.Drawing.Size(264, 1044);
			this.zlvAsgPrinter.SpalteAnpassen = true;
			this.zlvAsgPrinter.TabIndex = 114;
			this.zlvAsgPrinter.UseCompatibleStateImageBehavior = false;
			this.zlvAsgPrinter.View = System.Windows.Forms.View.Details;
			this.zlvAsgPrinter.ItemActivate += new System.EventHandler(this.zlvAsgPrinter_ItemActivate);
			// 
			// chPrinter2
			// 
			this.chPrinter2.Text = "Drucker";
			this.chPrinter2.Width = 260;
			// 
			// zlvAvlPrinter
			// 
			this.zlvAvlPrinter.AllowColumnReorder = true;
			this.zlvAvlPrinter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.zlvAvlPrinter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chPrinter1});
			this.zlvAvlPrinter.ForeColor = System.Drawing.SystemColors.ControlText;
			this.zlvAvlPrinter.FullRowSelect = true;
			this.zlvAvlPrinter.GridLines = true;
			this.zlvAvlPrinter.HideSelection = false;
			this.zlvAvlPrinter.Location = new System.Drawing.Point(8, 48);
			this.zlvAvlPrinter.MultiSelect = true;
			this.zlvAvlPrinter.Name = "zlvAvlPrinter";
			this.zlvAvlPrinter.Protected = true;
			this.zlvAvlPrinter.Size = new System.Drawing.Size(264, 1044);
			this.zlvAvlPrinter.SpalteAnpassen = true;
			this.zlvAvlPrinter.TabIndex = 113;
			this.zlvAvlPrinter.UseCompatibleStateImageBehavior = false;
			this.zlvAvlPrinter.View = System.Windows.Forms.View.Details;
			this.zlvAvlPrinter.ItemActivate += new System.EventHandler(this.zlvAvlPrinter_ItemActivate);
			// 
			// chPrinter1
			// 
			this.chPrinter1.Text = "Drucker";
			this.chPrinter1.Width = 260;
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// ccSuchPanel1
			// 
            this.ccSuchPanel1.AutomatischeSuche = true;
			this.ccSuchPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ccSuchPanel1.Location = new System.Drawing.Point(0, 45);
			this.ccSuchPanel1.Name = "ccSuchPanel1";
			this.ccSuchPanel1.ProtectedSperre = true;
			this.ccSuchPanel1.Size = new System.Drawing.Size(313, 647);
            this.ccSuchPanel1.SucheBeimStart = true;
			this.ccSuchPanel1.TabIndex = 0;
			// 
			// SteuercodesSetup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.ClientSize = new System.Drawing.Size(1008, 729);
			this.Controls.Add(this.ccSuchPanel1);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(1000, 742);
			this.Name = "SteuercodesSetup";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Nadeldruckerverwaltung";
			this.Controls.SetChildIndex(this.panelDetails, 0);
			this.Controls.SetChildIndex(this.splitterDetails, 0);
			this.Controls.SetChildIndex(this.buttonpanel, 0);
			this.Controls.SetChildIndex(this.ccSuchPanel1, 0);
			this.panelDetails.ResumeLayout(false);
			this.buttonpanel.ResumeLayout(false);
			this.gbDetails.ResumeLayout(false);
			this.gbDetails.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tpCC.ResumeLayout(false);
			this.tpPrtAssign.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
