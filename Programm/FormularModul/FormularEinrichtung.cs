/*
 * Dialog for editing the printer settings of one report form, with the page on one tab, the
 * printer on another and other options on a third. The constructor clones the caller's
 * PRINTER_PARAMS2 into pp, looks up the stored printer's PrinterSettings as currPS and fills the
 * controls from both. ApplyData copies the controls back into pp and currPS; OK publishes them
 * through the two properties, and opening the printer tab also calls it. Save and Delete work on
 * DruckerParam rows for this form, user and parameter name, using the sql2 filter built in the
 * constructor, so that filter must exist before any database handler runs.
 */
using Daten;
using DatabaseLibrary;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;
using Duplex = System.Drawing.Printing.Duplex;
using PageSettings = System.Drawing.Printing.PageSettings;
using PaperSize = System.Drawing.Printing.PaperSize;
using PaperSource = System.Drawing.Printing.PaperSource;
using PrinterSettings = System.Drawing.Printing.PrinterSettings;

namespace FormularModul
{
    /// <summary>
    /// After the dialog closes, the caller reads PrinterSettings and PrinterParams; both reflect
    /// the edits only when OK's ApplyData succeeded.
    /// </summary>
    public class FormularEinrichtung : ZephirBaseDialog
    {
        #region Fields

        /// <summary>
        /// Captured once at construction; its ID limits the lookup, count and delete queries to
        /// rows of this user.
        /// </summary>
        private readonly WindowsControlLibrary.Benutzerverwaltung.User user;

        /// <summary>
        /// Connection of the current user; Save, Delete and the quick-print checks all run through
        /// it.
        /// </summary>
        private readonly DbConnection     dbConn;
        private readonly CrystalDecisions.CrystalReports.Engine.ReportDocument  doc;
        /// <summary>
        /// Working clone that ApplyData, the system print dialog and Save write into; it becomes
        /// visible to the caller only when OK succeeds.
        /// </summary>
        private readonly CRXI_R2.PRINTER_PARAMS2 pp;

        /// <summary>
        /// Null until OK succeeds, then the same object as currPS.
        /// </summary>
        private PrinterSettings        ps_public;
        /// <summary>
        /// Settings of the printer currently chosen; replaced on every printer change and modified
        /// in place by ApplyData, the system dialog and the copies box.
        /// </summary>
        private PrinterSettings        currPS;
        /// <summary>
        /// Starts as the caller's own object and is replaced by pp only on a successful OK.
        /// </summary>
        private CRXI_R2.PRINTER_PARAMS2 pp_public;
        /// <summary>
        /// Can be null or empty; it separates several stored parameter sets of one form and is
        /// written as aParamName.
        /// </summary>
        private readonly string                paramName;
        /// <summary>
        /// Begins with " AND ", so it is appended directly after another condition.
        /// </summary>
        private readonly string                sql2;
        /// <summary>
        /// Written as FormularID and, masked, used to find a quick-print row of related forms.
        /// </summary>
        private readonly int                   formID;
        /// <summary>
        /// F9 action index at the time the dialog opened; OK writes the user setting only when the
        /// selection differs from it.
        /// </summary>
        private readonly int                   idxF9;

        /// <summary>
        ///     Erforderliche Designervariable.
        /// </summary>
        private IContainer components;

        private ZephirTabControl           tabControl1;
        private TabPage                    tabPage1;
        private TabPage                    tabPage2;
        private GroupBox                   groupBox1;
        /// <summary>
        /// Simple style lets text be typed; CheckValid reads Text, whereas ApplyData needs a
        /// SelectedItem.
        /// </summary>
        private ZephirComboBox             comboPaperSize;
        private ZephirComboBox             comboPaperSource;
        private ZephirLabel                label1;
        private ZephirLabel                label2;
        private GroupBox                   groupBox2;
        private GroupBox                   groupBox3;
        private ZephirLabel                label3;
        private ZephirLabel                label4;
        private ZephirLabel                label5;
        private ZephirLabel                label6;
        private RadioButton                rbHochfmt;
        private RadioButton                rbQuerfmt;
        /// <summary>
        /// Margin boxes in millimetres, formatted "F1"; their values are multiplied by 10 before
        /// they are stored.
        /// </summary>
        internal DecimalTextBox      dtbLinks;
        internal DecimalTextBox      dtbOben;
        internal DecimalTextBox      dtbRechts;
        internal DecimalTextBox      dtbUnten;
        private Button             btOK;
        private Button             btCancel;
        private Label              lbDruckerName;
        /// <summary>
        /// Serves only as the Document of the system print dialog, from which the chosen paper and
        /// duplex values are read back.
        /// </summary>
        private PrintDocument      printDocument1;
        private Button             btSave;
        private GroupBox           groupBox4;
        private ZephirLabel        label7;
        /// <summary>
        /// Its SelectedIndexChanged handler is attached in the constructor, not by the designer.
        /// </summary>
        private ZephirComboBox     cbPrinters;
        /// <summary>
        /// Items are Duplex values, so SelectedItem casts straight to Duplex, but Save stores
        /// SelectedIndex: Simplex is index 0 when only Simplex is listed and index 1 when all four
        /// modes are listed.
        /// </summary>
        private ZephirComboBox     zcbDuplex;
        private ZephirLabel        label8;
        private DecimalTextBox     dtbKopien;
        private ZephirLabel        label9;
        private ZephirCheckBox     ckbAusgabeDatei;
        internal ZephirCheckBox      ckbSortieren;
        private Button             btEinstellungen;
        private TabPage            tabPage3;
        private ZephirLabel        label10;
        /// <summary>
        /// Items are added in the constructor; their positions are the indexes kept in the user
        /// setting def_F9_Druckaktion.
        /// </summary>
        private ComboBox           cbF9Key;
        private GroupBox           gbCustomFormat;
        private ZephirLabel        labelCustomFormat;
        /// <summary>
        /// Only its Click event toggles gbCustomFormat, so code that sets Checked must set
        /// gbCustomFormat.Enabled as well, as the constructor does.
        /// </summary>
        internal CheckBox            ckbCustomFormat;
        private GroupBox           groupBox5;
        /// <summary>
        /// Toggling it re-evaluates the delete button, which can query the database.
        /// </summary>
        internal ZephirCheckBox      ckbQuick;
private Button             btDelete;
private System.Windows.Forms.Label label11;

        #endregion

        #region Init

        /// <summary>
        /// PP must not be null, since it is cloned at once; Repdoc is stored in doc.
        /// </summary>
        public FormularEinrichtung(CRXI_R2.PRINTER_PARAMS2 PP, int FormID, CrystalDecisions.CrystalReports.Engine.ReportDocument Repdoc, string ParamName)
        {
            // Until OK succeeds, PrinterParams hands back this same object.
            pp_public = PP;
            // Edits go to a clone; the caller's object stays in pp_public until OK succeeds, so
            // Cancel leaves it unchanged.
            pp = PP.Clone() as CRXI_R2.PRINTER_PARAMS2;

            user     = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            dbConn = user.Datenbankverbindung;

            // Creates every control; no control may be touched before this call.
            InitializeComponent();

            // Without a current user the dialog stays unfilled and no handlers are attached; user
            // and dbConn are read before this check.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null) return;

            // Order matters: index 0 prints, 1 faxes, 2 sends an e-mail, and these indexes are
            // what is stored.
            cbF9Key.Items.AddRange(new[]
                                   {
                                       Sprachtools.Translate("Dokument drucken"),
                                       Sprachtools.Translate("Dokument faxen"),
                                       Sprachtools.Translate("Dokument als EMail versenden"),
                                   });

            doc = Repdoc;
            formID = FormID;
            paramName = ParamName;

            // Shows the stored name even if that printer is not installed.
            lbDruckerName.Text = pp.Druckername;

            currPS = Printers.GetPrinterSettings(pp.Druckername);
            // An unknown printer name yields a default PrinterSettings so later code can read
            // currPS without null checks.
            if (currPS == null) currPS = new PrinterSettings();
            // With invalid settings, e.g. an unknown printer, the paper lists stay empty and
            // CheckValid later keeps OK disabled.
            if (currPS.IsValid)
            {
                Printers.Fill_PrinterName(cbPrinters,      pp.Druckername);
                // The stored names are placed in the text before the lists are filled, which lets
                // the fill routines find and select them.
                comboPaperSize.Text = pp.Papiername;
                Printers.Fill_PaperSize(currPS, comboPaperSize);
                comboPaperSource.Text = pp.Papierquelle;
                Printers.Fill_PaperSource(currPS, comboPaperSource);
            }
            else Printers.Fill_PrinterName(cbPrinters, "");

            // Needs currPS set, since the offered modes depend on its CanDuplex.
            InitDuplex();

            // These assignments run before ChangedHandlerInstallieren, so filling the dialog does
            // not enable Save.
            ckbQuick.Checked     = pp.Schnelldruck;
            ckbSortieren.Checked = pp.Sortieren;
            ckbAusgabeDatei.Checked  = pp.Dateidruck;

            rbHochfmt.Checked   = !pp.Querformat;
            rbQuerfmt.Checked   = pp.Querformat;
            dtbKopien.Value     = pp.Kopien;

            // Stored margins are tenths of a millimetre; dividing by 10 gives the one-decimal
            // millimetre value the boxes show, e.g. 125 becomes 12.5.
            dtbOben.Value   = (decimal) pp.RandOben/10;
            dtbLinks.Value  = (decimal) pp.RandLinks/10;
            dtbUnten.Value  = (decimal) pp.RandUnten/10;
            dtbRechts.Value = (decimal) pp.RandRechts/10;

            // Only switched on here; when Benutzerdef is false the designer state, unchecked and
            // disabled, stays.
            if (pp.Benutzerdef)
            {
                ckbCustomFormat.Checked = true;
                gbCustomFormat.Enabled  = true;
            }

            // Filter appended to every DruckerParam query; an empty or missing parameter name
            // matches both NULL and '' in the column, and quotes are doubled before the name is
            // embedded in the SQL.
            sql2 = " AND " + (string.IsNullOrEmpty(paramName) ? "(aParamName IS NULL OR aParamName='')" : "aParamName='" + paramName.Replace("'", "''") + "'");

            // Called once directly to set the delete button for the initial quick-print state,
            // since setting Checked above may fire before the filter is built.
            ckbQuick_CheckedChanged(this, EventArgs.Empty);

            // Default 0 selects "Dokument drucken" when no value is stored; a stored value outside
            // 0 to 2 makes the SelectedIndex assignment below throw.
            idxF9 = User.Current.GetIntValue(typeof(PreviewForm), "def_F9_Druckaktion", 0);
            cbF9Key.SelectedIndex = idxF9;

            // OK stays disabled while paper size or source is empty.
            CheckValid();

            // Attached only after the initial fill, so loading the stored printer does not
            // overwrite the stored copies, collation and file settings with the printer's
            // defaults.
            cbPrinters.SelectedIndexChanged += cbPrinters_SelectedIndexChanged;

            // Any later change in a control enables Save.
            ZephirDialogHelper.ChangedHandlerInstallieren(this, IrgendwasWurdeGeändert);
        }

        #endregion

        #region Public

        /// <summary>
        /// Null unless OK succeeded.
        /// </summary>
        public PrinterSettings PrinterSettings
        {
            get { return ps_public; }
        }

        /// <summary>
        /// The caller's original object until OK succeeds, then the edited clone.
        /// </summary>
        public CRXI_R2.PRINTER_PARAMS2 PrinterParams
        {
            get { return pp_public; }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Copies the control values into pp and currPS; any failure, e.g. no selected paper size,
        /// returns false instead of throwing.
        /// </summary>
        private bool ApplyData()
        {
            // Fields are written in order, so a failure part way, e.g. at the paper source, leaves
            // pp partly updated with the values before it.
            try
            {
                pp.Druckername  = cbPrinters.SelectedItem.ToString();
                pp.Papiername   = comboPaperSize.SelectedItem.ToString();
                pp.Papierquelle = comboPaperSource.SelectedItem.ToString();
                // The cast works because zcbDuplex holds Duplex values, not text.
                pp.Dplx         = (Duplex) zcbDuplex.SelectedItem;
                pp.Dateidruck   = ckbAusgabeDatei.Checked;

                pp.Sortieren    = ckbSortieren.Checked;
                pp.Querformat   = rbQuerfmt.Checked;
                pp.Benutzerdef  = ckbCustomFormat.Checked;

                // The copies box uses format "F0", so the value is a whole number before
                // Convert.ToInt16.
                pp.Kopien = Convert.ToInt16(dtbKopien.Value);

                // Margins are stored in tenths of the displayed millimetre value: 12.5 mm in the
                // box becomes 125, and the constructor divides by 10 to show 12.5 again.
                pp.RandOben   = Convert.ToInt32(dtbOben.Value*10);
                pp.RandUnten  = Convert.ToInt32(dtbUnten.Value*10);
                pp.RandLinks  = Convert.ToInt32(dtbLinks.Value*10);
                pp.RandRechts = Convert.ToInt32(dtbRechts.Value*10);

                var ppsdef = currPS.DefaultPageSettings;
                // Size and source are looked up by the names selected in the combos.
                ppsdef.PaperSize   = Printers.GetPaperSize(currPS,   (string) comboPaperSize.SelectedItem);
                ppsdef.PaperSource = Printers.GetPaperSource(currPS, (string) comboPaperSource.SelectedItem);

                // Copies, duplex, file output and collation go to currPS whether or not the custom
                // format is on.
                currPS.Copies     = Convert.ToInt16(dtbKopien.Value);
                currPS.Duplex     = (Duplex) zcbDuplex.SelectedItem;
                currPS.PrintToFile = pp.Dateidruck;
                currPS.Collate    = pp.Sortieren;

                // Orientation and margins reach the printer settings only when the custom format
                // is on; otherwise the printer defaults stay.
                if (pp.Benutzerdef)
                {
                    ppsdef.Landscape      = pp.Querformat;
                    // Converts tenths of a millimetre to hundredths of an inch: 125 (12.5 mm)
                    // becomes about 49.
                    ppsdef.Margins.Top    = PrinterUnitConvert.Convert(pp.RandOben,   PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                    ppsdef.Margins.Left   = PrinterUnitConvert.Convert(pp.RandLinks,  PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                    ppsdef.Margins.Right  = PrinterUnitConvert.Convert(pp.RandRechts, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                    ppsdef.Margins.Bottom = PrinterUnitConvert.Convert(pp.RandUnten,  PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Bound to both paper combos' SelectedIndexChanged and called once at the end of the
        /// constructor.
        /// </summary>
        private void CheckValid() => btOK.Enabled = comboPaperSource.Text != "" && comboPaperSize.Text != "";

        /// <summary>
        /// A printer without duplex gets only Simplex, locked; otherwise all four modes are offered
        /// and the printer's current mode is preselected.
        /// </summary>
        private void InitDuplex()
        {
            // Cleared first because this runs again after a printer change and after the system
            // dialog; otherwise entries would pile up.
            zcbDuplex.Items.Clear();
            if (!currPS.CanDuplex)
            {
                zcbDuplex.Items.Add(Duplex.Simplex);
                // Simplex is the only item, at index 0.
                zcbDuplex.SelectedIndex = 0;
                zcbDuplex.Protected     = true;
                return;
            }
            zcbDuplex.Items.Add(Duplex.Default);
            zcbDuplex.Items.Add(Duplex.Simplex);
            zcbDuplex.Items.Add(Duplex.Vertical);
            zcbDuplex.Items.Add(Duplex.Horizontal);

            // Items were just cleared, so SelectedItem is null here and the printer's current
            // duplex mode is chosen.
            zcbDuplex.SelectedItem = zcbDuplex.SelectedItem==null ? currPS.Duplex : (Duplex) zcbDuplex.SelectedItem;
            // Reset here because an earlier call for a non-duplex printer may have set Protected.
            zcbDuplex.Protected = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Asks for confirmation; on No nothing is deleted.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            if (Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie diese Druckparameter wirklich löschen?"), Sprachtools.Translate(" Löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Only the standard row for this form, user and parameter name is removed; a
                // quick-print row is kept.
                dbConn.DeleteMultipleRows("DruckerParam", $"FormularID={formID} AND UserID={user.ID}{sql2} AND bQuick=0");
                // The standard row is gone, so there is nothing left to delete until a new one is
                // saved.
                btDelete.Enabled = false;
            }
        }

        /// <summary>
        /// The using block disposes the system dialog after it closes.
        /// </summary>
        private void btEinstellungen_Click(object sender, EventArgs e)
        {
            using (var printDialog = new PrintDialog())
            {
                printDialog.Document = printDocument1;
                printDialog.ShowHelp = true;
                // The dialog starts from currPS, so values already applied or typed, such as
                // copies, appear in it.
                printDialog.PrinterSettings = currPS;
                printDocument1.DefaultPageSettings = currPS.DefaultPageSettings;
                // Results are taken over only if the printer chosen in the system dialog is still
                // the one in the list; otherwise the system dialog's changes are not applied to
                // the controls.
                if (printDialog.ShowDialog(this) == DialogResult.OK)
                    if ((string) cbPrinters.SelectedItem == currPS.PrinterName)
                    {
                        PrinterSettings prSet = printDocument1.PrinterSettings;
                        PageSettings    ppset = printDocument1.DefaultPageSettings;

                        // pp takes the names and flags chosen in the system dialog, and the
                        // controls below are set from pp.
                        pp.Papierquelle = ppset.PaperSource.SourceName;
                        pp.Papiername   = ppset.PaperSize.PaperName;
                        pp.Dateidruck   = prSet.PrintToFile;
                        pp.Dplx         = prSet.Duplex;

                        currPS.DefaultPageSettings.PaperSource = ppset.PaperSource;
                        currPS.DefaultPageSettings.PaperSize   = ppset.PaperSize;

                        currPS.PrintToFile = pp.Dateidruck;
                        currPS.Duplex     = pp.Dplx;

                        comboPaperSource.SelectedItem = pp.Papierquelle;
                        comboPaperSize.SelectedItem   = pp.Papiername;
                        ckbAusgabeDatei.Checked           = pp.Dateidruck;
                        // Rebuilds the duplex list so its selection follows the currPS.Duplex just
                        // set.
                        InitDuplex();
                    }
            }
        }

        /// <summary>
        /// Saves the F9 action only when it changed; on success the settings are published through
        /// the properties and kept for the printer. A failed ApplyData turns the OK into a Cancel.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            // Runs before ApplyData, so a changed F9 choice is saved even when OK turns into
            // Cancel.
            if (cbF9Key.SelectedIndex != idxF9)
                User.Current.SetIntValue(typeof(PreviewForm), "def_F9_Druckaktion", cbF9Key.SelectedIndex);

            if (this.ApplyData())
            {
                // The published settings are the same object as currPS, not a copy.
                ps_public = currPS;
                Printers.SetPrinterSettings(currPS.PrinterName, currPS);
                pp_public = pp;
                return;
            }
            // btOK carries DialogResult.OK from the designer; this overrides it, so the caller
            // sees Cancel.
            DialogResult = DialogResult.Cancel;
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            // Stays 0 unless quick print is checked and granted below.
            int bQuick=0;
            try
            {
                // Finds the row for this form, user and parameter name; ret holds its ID as text,
                // or null when there is none.
                string sql = "SELECT DruckerParamID FROM DruckerParam WHERE FormularID="+formID+" AND UserID="+user.ID+sql2;

                // With quick print checked, rows of both kinds are candidates and the quick row
                // sorts first, so an existing quick row is updated instead of a second one being
                // inserted.
                if (ckbQuick.Checked) sql += " ORDER BY bQuick DESC";
                else sql += " AND bQuick=0";

                string ret = dbConn.gettext(sql);

                // With quick print off, bQuick stays 0 and only a standard row can be found above.
                if (ckbQuick.Checked)
                {
                    // The quick-print variant is looked up across all forms whose FormularID
                    // agrees in the bits kept by this mask, so one quick row can belong to a
                    // related form ID rather than this exact one.
                    string quickId = dbConn.gettext("SELECT DruckerParamID FROM DruckerParam WHERE (FormularID & " + 2147482624 + ")=" + (formID & 2147482624) + " AND UserID=" + user.ID + sql2 + " AND bQuick=1");
                    // Quick print is granted directly when no quick row exists yet or when the
                    // existing one is the row about to be updated; otherwise the user decides
                    // whether to take it over.
                    if (quickId == null || quickId == ret) bQuick = 1;
                    else if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es existiert bereits eine Formularvariante für den Schnelldruck.\nMöchten sie stattdessen diese Variante übernehmen?"), Sprachtools.Translate(" Speichern"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Taking over clears bQuick on the other row first, so at most one quick
                        // row remains within the masked form group.
                        dbConn.UpdateValues("DruckerParam", "DruckerParamID="+quickId, new[] { new Parameter("bQuick", 0) });
                        // When the user declines, bQuick stays 0 and the settings are written as a
                        // standard row, into the existing standard row if ret found one.
                        bQuick = 1;
                    }
                }

                // No matching row means the settings are inserted as new; otherwise the found row
                // is updated in place.
                if (ret == null)
                {
                    // New row: unlike the update, it also sets FormularID and UserID.
                    var pcol = new[]
                               {
                                   new Parameter("FormularID",  formID),
                                   new Parameter("UserID",      User.Current.ID),
                                   new Parameter("aDruckerName", cbPrinters.Text),
                                   new Parameter("aPapierQuelle", comboPaperSource.Text),
                                   new Parameter("aPapierName", comboPaperSize.Text),
                                   new Parameter("aParamName", paramName),
                                   new Parameter("bSortierung", ckbSortieren.Checked ? 1 : 0),
                                   new Parameter("Kopien", dtbKopien.Value),
                                   new Parameter("eDuplex", zcbDuplex.SelectedIndex),
                                   new Parameter("bCustomFormat", ckbCustomFormat.Checked ? 1 : 0),
                                   new Parameter("bQuerformat", rbQuerfmt.Checked ? 1 : 0),
                                   new Parameter("bQuick", bQuick),
                                   new Parameter("RandOben", Convert.ToInt32(dtbOben.Value*10)),
                                   new Parameter("RandUnten", Convert.ToInt32(dtbUnten.Value*10)),
                                   new Parameter("RandLinks", Convert.ToInt32(dtbLinks.Value*10)),
                                   new Parameter("RandRechts", Convert.ToInt32(dtbRechts.Value*10)),
                               };
                    dbConn.InsertValues("DruckerParam", pcol);
                }
                else
                {
                    // Existing row: FormularID and UserID are left as they are.
                    var pcol = new[]
                               {
                                   new Parameter("aDruckerName", cbPrinters.Text),
                                   new Parameter("aPapierQuelle", comboPaperSource.Text),
                                   new Parameter("aPapierName", comboPaperSize.Text),
                                   new Parameter("aParamName", paramName),
                                   new Parameter("bSortierung", ckbSortieren.Checked ? 1 : 0),
                                   new Parameter("Kopien", dtbKopien.Value),
                                   new Parameter("eDuplex", zcbDuplex.SelectedIndex),
                                   new Parameter("bCustomFormat", ckbCustomFormat.Checked ? 1 : 0),
                                   new Parameter("bQuerformat", rbQuerfmt.Checked ? 1 : 0),
                                   new Parameter("bQuick", bQuick),
                                   new Parameter("RandOben", Convert.ToInt32(dtbOben.Value*10)),
                                   new Parameter("RandUnten", Convert.ToInt32(dtbUnten.Value*10)),
                                   new Parameter("RandLinks", Convert.ToInt32(dtbLinks.Value*10)),
                                   new Parameter("RandRechts", Convert.ToInt32(dtbRechts.Value*10)),
                               };
                    dbConn.UpdateValues("DruckerParam", "DruckerParamID=" + ret, pcol);
                }

                // The in-memory parameters follow what was actually saved, so a declined takeover
                // leaves Schnelldruck false.
                pp.Schnelldruck = bQuick == 1;

                // Delete stays off after a quick-print save, matching ckbQuick_CheckedChanged.
                btDelete.Enabled = !pp.Schnelldruck;
                // Disabled until the next change re-enables it through IrgendwasWurdeGeändert.
                btSave.Enabled = false;

            }
            catch (Exception ex)
            {
                // A failure is only traced under "FormEinrichtung"; the buttons stay as they were,
                // so Save remains enabled.
                Trace.WriteLine(ex.Message, "FormEinrichtung");
            }
        }

        /// <summary>
        /// Click fires for mouse and keyboard toggles, and Checked already holds the new state.
        /// </summary>
        private void cbCustomFormat_Click(object sender, EventArgs e)
        {
            gbCustomFormat.Enabled = ckbCustomFormat.Checked;
        }

        /// <summary>
        /// Attached only after the constructor's fill, so it runs on user changes of the printer.
        /// </summary>
        private void cbPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            lbDruckerName.Text = cbPrinters.Text;
            currPS = Printers.GetPrinterSettings(cbPrinters.Text);
            // Copies, file output and collation are reset to the new printer's defaults, replacing
            // the stored values shown before.
            dtbKopien.Value           = Convert.ToDecimal(currPS.Copies);
            ckbAusgabeDatei.Checked = currPS.PrintToFile;
            ckbSortieren.Checked    = currPS.Collate;
            // Both paper lists are refilled for the new printer without a preset text, so the user
            // has to choose the paper again.
            Printers.Fill_PaperSource(currPS, comboPaperSource);
            Printers.Fill_PaperSize(currPS, comboPaperSize);
            InitDuplex();
        }

        /// <summary>
        /// Also called directly from the constructor, with this as sender, once sql2 exists.
        /// </summary>
        private void ckbQuick_CheckedChanged(object sender, EventArgs e)
        {
            // The delete button removes only standard rows, so it is off while quick print is
            // checked.
            if (ckbQuick.Checked)
            {
                btDelete.Enabled = false;
                return;
            }
            // Counts standard rows only; the result is text, and "0" means none.
            string ret = dbConn.gettext("SELECT Count(*) FROM DruckerParam WHERE FormularID=" + formID + " AND UserID=" + user.ID + sql2 + " AND bQuick=0");

            // Enabled only when at least one standard row exists for this form, user and parameter
            // name.
            btDelete.Enabled = ret != "0";
        }

        /// <summary>
        /// Each paper selection re-evaluates whether OK may be enabled.
        /// </summary>
        private void comboPaperSize_SelectedIndexChanged(object sender, EventArgs e)   => CheckValid();

        private void comboPaperSource_SelectedIndexChanged(object sender, EventArgs e) => CheckValid();

        /// <summary>
        /// Copies typed into the box reach the printer settings when the box is left, so a later
        /// system print dialog starts with them.
        /// </summary>
        private void dtbKopien_Validated(object sender, EventArgs e) => currPS.Copies = Convert.ToInt16(dtbKopien.Value);

        /// <summary>
        /// KeyPreview is set in the designer, so Escape reaches this handler even while a child
        /// control has focus.
        /// </summary>
        private void FormularEinrichtung_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Closing with Cancel leaves PrinterParams at the caller's original object.
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Installed on the dialog's controls by ZephirDialogHelper at the end of the constructor.
        /// </summary>
        private void IrgendwasWurdeGeändert(object sender, EventArgs e) => btSave.Enabled = true;

        /// <summary>
        /// Index 1 is the " Drucker einrichten " page; ApplyData's result is ignored here, so a
        /// failed apply leaves pp as far as it got.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Opening the printer tab pushes the current page settings into currPS first, so that
            // tab and its system dialog see them.
            if (tabControl1.SelectedIndex == 1) ApplyData();
        }

        #endregion

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        ///     Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Erforderliche Methode für die Designerunterstützung.
        ///     Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FormularEinrichtung));
            this.btOK = new System.Windows.Forms.Button();
            this.tabControl1 = new WindowsControlLibrary.BaseControls.ZephirTabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ckbCustomFormat = new System.Windows.Forms.CheckBox();
            this.labelCustomFormat = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.gbCustomFormat = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbQuerfmt = new System.Windows.Forms.RadioButton();
            this.rbHochfmt = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.dtbUnten = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.dtbRechts = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.dtbOben = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.dtbLinks = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.label6 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label5 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label4 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label3 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.lbDruckerName = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboPaperSource = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.comboPaperSize = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.label2 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btEinstellungen = new System.Windows.Forms.Button();
            this.ckbAusgabeDatei = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.ckbSortieren = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.dtbKopien = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
            this.label9 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.zcbDuplex = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.label8 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.label7 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cbPrinters = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label10 = new WindowsControlLibrary.BaseControls.ZephirLabel();
            this.cbF9Key = new System.Windows.Forms.ComboBox();
            this.ckbQuick = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.btSave = new System.Windows.Forms.Button();
            this.btDelete = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.gbCustomFormat.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(232, 304);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(80, 24);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "OK";
            this.toolTip.SetToolTip(this.btOK, "Übernimmt die Änderungen nur für diesen Druckvorgang");
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.ControlGuid = new System.Guid("02aa192b-268b-4df3-b41b-3f24045a5d83");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(402, 290);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ckbCustomFormat);
            this.tabPage1.Controls.Add(this.labelCustomFormat);
            this.tabPage1.Controls.Add(this.gbCustomFormat);
            this.tabPage1.Controls.Add(this.lbDruckerName);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(394, 262);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = " Seite einrichten ";
            // 
            // ckbCustomFormat
            // 
            this.ckbCustomFormat.AutoSize = true;
            this.ckbCustomFormat.Location = new System.Drawing.Point(26, 134);
            this.ckbCustomFormat.Name = "ckbCustomFormat";
            this.ckbCustomFormat.Size = new System.Drawing.Size(109, 19);
            this.ckbCustomFormat.TabIndex = 7;
            this.ckbCustomFormat.Text = "Benutzerformat";
            this.ckbCustomFormat.Click += new System.EventHandler(this.cbCustomFormat_Click);
            // 
            // labelCustomFormat
            // 
            this.labelCustomFormat.Location = new System.Drawing.Point(20, 136);
            this.labelCustomFormat.Name = "labelCustomFormat";
            this.labelCustomFormat.Size = new System.Drawing.Size(2, 21);
            this.labelCustomFormat.TabIndex = 9;
            this.labelCustomFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbCustomFormat
            // 
            this.gbCustomFormat.Controls.Add(this.groupBox2);
            this.gbCustomFormat.Controls.Add(this.groupBox3);
            this.gbCustomFormat.Enabled = false;
            this.gbCustomFormat.Location = new System.Drawing.Point(8, 136);
            this.gbCustomFormat.Name = "gbCustomFormat";
            this.gbCustomFormat.Size = new System.Drawing.Size(376, 120);
            this.gbCustomFormat.TabIndex = 8;
            this.gbCustomFormat.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbQuerfmt);
            this.groupBox2.Controls.Add(this.rbHochfmt);
            this.groupBox2.Location = new System.Drawing.Point(8, 24);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(104, 88);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = " Ausrichtung";
            // 
            // rbQuerfmt
            // 
            this.rbQuerfmt.AutoSize = true;
            this.rbQuerfmt.Location = new System.Drawing.Point(12, 56);
            this.rbQuerfmt.Name = "rbQuerfmt";
            this.rbQuerfmt.Size = new System.Drawing.Size(87, 19);
            this.rbQuerfmt.TabIndex = 1;
            this.rbQuerfmt.Text = "Querformat";
            // 
            // rbHochfmt
            // 
            this.rbHochfmt.AutoSize = true;
            this.rbHochfmt.Checked = true;
            this.rbHochfmt.Location = new System.Drawing.Point(12, 24);
            this.rbHochfmt.Name = "rbHochfmt";
            this.rbHochfmt.Size = new System.Drawing.Size(89, 19);
            this.rbHochfmt.TabIndex = 0;
            this.rbHochfmt.TabStop = true;
            this.rbHochfmt.Text = "Hochformat";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.dtbUnten);
            this.groupBox3.Controls.Add(this.dtbRechts);
            this.groupBox3.Controls.Add(this.dtbOben);
            this.groupBox3.Controls.Add(this.dtbLinks);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Location = new System.Drawing.Point(120, 24);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(248, 88);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = " Ränder (mm)";
            // 
            // dtbUnten
            // 
            this.dtbUnten.BackColor = System.Drawing.SystemColors.Window;
            this.dtbUnten.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dtbUnten.Format = "F1";
            this.dtbUnten.Location = new System.Drawing.Point(176, 56);
            this.dtbUnten.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
            this.dtbUnten.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
            this.dtbUnten.Name = "dtbUnten";
            this.dtbUnten.Size = new System.Drawing.Size(64, 21);
            this.dtbUnten.TabIndex = 3;
            this.dtbUnten.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // dtbRechts
            // 
            this.dtbRechts.BackColor = System.Drawing.SystemColors.Window;
            this.dtbRechts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dtbRechts.Format = "F1";
            this.dtbRechts.Location = new System.Drawing.Point(176, 24);
            this.dtbRechts.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
            this.dtbRechts.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
            this.dtbRechts.Name = "dtbRechts";
            this.dtbRechts.Size = new System.Drawing.Size(64, 21);
            this.dtbRechts.TabIndex = 1;
            this.dtbRechts.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // dtbOben
            // 
            this.dtbOben.BackColor = System.Drawing.SystemColors.Window;
            this.dtbOben.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dtbOben.Format = "F1";
            this.dtbOben.Location = new System.Drawing.Point(48, 56);
            this.dtbOben.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
            this.dtbOben.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
            this.dtbOben.Name = "dtbOben";
            this.dtbOben.Size = new System.Drawing.Size(64, 21);
            this.dtbOben.TabIndex = 2;
            this.dtbOben.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // dtbLinks
            // 
            this.dtbLinks.BackColor = System.Drawing.SystemColors.Window;
            this.dtbLinks.ForeColor = System.Drawing.SystemColors.ControlText;
            this.dtbLinks.Format = "F1";
            this.dtbLinks.Location = new System.Drawing.Point(48, 24);
            this.dtbLinks.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            65536});
            this.dtbLinks.MinValue = new decimal(new int[] {
            9999,
            0,
            0,
            -2147418112});
            this.dtbLinks.Name = "dtbLinks";
            this.dtbLinks.Size = new System.Drawing.Size(64, 21);
            this.dtbLinks.TabIndex = 0;
            this.dtbLinks.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(128, 56);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(43, 21);
            this.label6.TabIndex = 6;
            this.label6.Text = "Unten";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(128, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 21);
            this.label5.TabIndex = 4;
            this.label5.Text = "Rechts";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 56);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 21);
            this.label4.TabIndex = 2;
            this.label4.Text = "Oben";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 21);
            this.label3.TabIndex = 0;
            this.label3.Text = "Links";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbDruckerName
            // 
            this.lbDruckerName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbDruckerName.Location = new System.Drawing.Point(8, 8);
            this.lbDruckerName.Name = "lbDruckerName";
            this.lbDruckerName.Size = new System.Drawing.Size(376, 25);
            this.lbDruckerName.TabIndex = 7;
            this.lbDruckerName.Text = "Druckername";
            this.lbDruckerName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboPaperSource);
            this.groupBox1.Controls.Add(this.comboPaperSize);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(8, 36);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(376, 96);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Papier";
            // 
            // comboPaperSource
            // 
            this.comboPaperSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.comboPaperSource.Location = new System.Drawing.Point(56, 56);
            this.comboPaperSource.Name = "comboPaperSource";
            this.comboPaperSource.Size = new System.Drawing.Size(304, 23);
            this.comboPaperSource.Sorted = true;
            this.comboPaperSource.TabIndex = 1;
            this.comboPaperSource.SelectedIndexChanged += new System.EventHandler(this.comboPaperSource_SelectedIndexChanged);
            // 
            // comboPaperSize
            // 
            this.comboPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.comboPaperSize.Location = new System.Drawing.Point(56, 24);
            this.comboPaperSize.Name = "comboPaperSize";
            this.comboPaperSize.Size = new System.Drawing.Size(304, 23);
            this.comboPaperSize.Sorted = true;
            this.comboPaperSize.TabIndex = 0;
            this.comboPaperSize.SelectedIndexChanged += new System.EventHandler(this.comboPaperSize_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 21);
            this.label2.TabIndex = 4;
            this.label2.Text = "Quelle";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 21);
            this.label1.TabIndex = 3;
            this.label1.Text = "Größe";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox4);
            this.tabPage2.Location = new System.Drawing.Point(4, 24);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(394, 262);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = " Drucker einrichten ";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btEinstellungen);
            this.groupBox4.Controls.Add(this.ckbAusgabeDatei);
            this.groupBox4.Controls.Add(this.ckbSortieren);
            this.groupBox4.Controls.Add(this.dtbKopien);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.zcbDuplex);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.cbPrinters);
            this.groupBox4.Location = new System.Drawing.Point(8, 8);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(376, 248);
            this.groupBox4.TabIndex = 12;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = " Parameter";
            // 
            // btEinstellungen
            // 
            this.btEinstellungen.Location = new System.Drawing.Point(56, 184);
            this.btEinstellungen.Name = "btEinstellungen";
            this.btEinstellungen.Size = new System.Drawing.Size(152, 24);
            this.btEinstellungen.TabIndex = 18;
            this.btEinstellungen.Text = "weitere Einstellungen";
            this.btEinstellungen.Click += new System.EventHandler(this.btEinstellungen_Click);
            // 
            // ckbAusgabeDatei
            // 
            this.ckbAusgabeDatei.AutoSize = true;
            this.ckbAusgabeDatei.Location = new System.Drawing.Point(56, 144);
            this.ckbAusgabeDatei.Name = "ckbAusgabeDatei";
            this.ckbAusgabeDatei.Size = new System.Drawing.Size(171, 19);
            this.ckbAusgabeDatei.TabIndex = 17;
            this.ckbAusgabeDatei.Text = "Ausgabe in Datei umleiten";
            // 
            // ckbSortieren
            // 
            this.ckbSortieren.AutoSize = true;
            this.ckbSortieren.Location = new System.Drawing.Point(56, 120);
            this.ckbSortieren.Name = "ckbSortieren";
            this.ckbSortieren.Size = new System.Drawing.Size(76, 19);
            this.ckbSortieren.TabIndex = 16;
            this.ckbSortieren.Text = "Sortieren";
            // 
            // dtbKopien
            // 
            this.dtbKopien.Format = "F0";
            this.dtbKopien.Location = new System.Drawing.Point(56, 85);
            this.dtbKopien.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.dtbKopien.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.dtbKopien.Name = "dtbKopien";
            this.dtbKopien.Size = new System.Drawing.Size(32, 21);
            this.dtbKopien.TabIndex = 19;
            this.dtbKopien.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 88);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(45, 21);
            this.label9.TabIndex = 14;
            this.label9.Text = "Kopien";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // zcbDuplex
            // 
            this.zcbDuplex.BackColor = System.Drawing.SystemColors.Window;
            this.zcbDuplex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.zcbDuplex.ForeColor = System.Drawing.SystemColors.ControlText;
            this.zcbDuplex.Location = new System.Drawing.Point(56, 56);
            this.zcbDuplex.Name = "zcbDuplex";
            this.zcbDuplex.Size = new System.Drawing.Size(80, 23);
            this.zcbDuplex.TabIndex = 13;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 56);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(47, 21);
            this.label8.TabIndex = 12;
            this.label8.Text = "Duplex";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(42, 21);
            this.label7.TabIndex = 5;
            this.label7.Text = "Name";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbPrinters
            // 
            this.cbPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrinters.Location = new System.Drawing.Point(56, 24);
            this.cbPrinters.Name = "cbPrinters";
            this.cbPrinters.Size = new System.Drawing.Size(304, 23);
            this.cbPrinters.Sorted = true;
            this.cbPrinters.TabIndex = 4;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.groupBox5);
            this.tabPage3.Location = new System.Drawing.Point(4, 24);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(394, 262);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = " Sonstiges";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.label10);
            this.groupBox5.Controls.Add(this.cbF9Key);
            this.groupBox5.Controls.Add(this.ckbQuick);
            this.groupBox5.Location = new System.Drawing.Point(8, 8);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(376, 248);
            this.groupBox5.TabIndex = 18;
            this.groupBox5.TabStop = false;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 24);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(147, 21);
            this.label10.TabIndex = 4;
            this.label10.Text = "Aktion der Drucken-Taste";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbF9Key
            // 
            this.cbF9Key.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbF9Key.Location = new System.Drawing.Point(160, 24);
            this.cbF9Key.Name = "cbF9Key";
            this.cbF9Key.Size = new System.Drawing.Size(208, 23);
            this.cbF9Key.TabIndex = 0;
            // 
            // ckbQuick
            // 
            this.ckbQuick.AutoSize = true;
            this.ckbQuick.Location = new System.Drawing.Point(12, 64);
            this.ckbQuick.Name = "ckbQuick";
            this.ckbQuick.Size = new System.Drawing.Size(331, 19);
            this.ckbQuick.TabIndex = 17;
            this.ckbQuick.Text = "Diese Parameter NUR für den Schnelldruck verwenden.";
            this.ckbQuick.CheckedChanged += new System.EventHandler(this.ckbQuick_CheckedChanged);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(320, 304);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(80, 24);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Abbrechen";
            this.toolTip.SetToolTip(this.btCancel, "Änderungen verwerfen");
            // 
            // btSave
            // 
            this.btSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btSave.Location = new System.Drawing.Point(16, 304);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(80, 24);
            this.btSave.TabIndex = 16;
            this.btSave.Text = "Speichern";
            this.toolTip.SetToolTip(this.btSave, "Speichert diese Einstellungen");
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btDelete
            // 
            this.btDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btDelete.Location = new System.Drawing.Point(104, 304);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(80, 24);
            this.btDelete.TabIndex = 17;
            this.btDelete.Text = "Löschen";
            this.toolTip.SetToolTip(this.btDelete, "Löscht diese Einstellungen, so dass beim nächsten mal wieder die Voreinstellungen" +
        " vorgeschlagen werden");
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(26, 84);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(265, 30);
            this.label11.TabIndex = 18;
            this.label11.Text = "(Beim Speichern werden die Parameter für den\r\n Standarddruck NICHT überschrieben" +
    ".)";
            // 
            // FormularEinrichtung
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(418, 335);
            this.Controls.Add(this.btDelete);
            this.Controls.Add(this.btSave);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormularEinrichtung";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Formulareinrichtung";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormularEinrichtung_KeyDown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.gbCustomFormat.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
