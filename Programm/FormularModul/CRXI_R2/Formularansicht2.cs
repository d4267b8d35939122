/*
 * Shows a print preview window for report forms. Laden_ queries the database for the forms
 * matching a module, mask, sub-mask and variant and fills the combo box with them. Selecting an
 * entry loads that report through a kernel and hands it to the toolbar's viewer. Prepared reports
 * are cached in their FormZ2 items, so switching back to an entry reuses the document. In
 * quick-print mode the kernel prints directly and Show/ShowDialog close the form instead of
 * showing it. Closing stores the zoom and the last shown form in formular_pref, then disposes
 * every cached report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CrystalDecisions.Shared;
using Daten.Basis.Dms;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using Daten;
using VerweisManager = Daten.VerweisManager;
using Forms;
using MapiSupport.SmtpMail;
using Tools;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using CallaTia.Basis;
using static WindowsControlLibrary.Globalization.Sprachtools;
using static WindowsControlLibrary.Globalization.SprachtoolsHelper;

namespace FormularModul.CRXI_R2
{
    /// <summary>
    /// Preview form exposed through IPreviewForm. The kernel in kbase and the toolbar crToolbar1 do
    /// the loading, printing, faxing and exporting, while this class picks the form and keeps the
    /// caller's data for them.
    /// </summary>
    public class Formularansicht2 : MdiBaseForm, IPreviewForm
    {
        #region [ Properties, Events ] ---------------------------------------

        /// <summary>
        /// Raised by Do_Load right after the kernel has loaded a report and before PrepareReport
        /// fills it, so handlers can adjust the ReportDocumentHolder. Laden_ subscribes the handler
        /// passed in, and the same handler is also given to PrepareReport and QuickPrint.
        /// </summary>
        public event ReportDocumentErzeugtHandler ReportDocumentErzeugt;
        /// <summary>
        /// Re-raised from FormClosed, which the parameterless constructor wires up only when a
        /// current user exists.
        /// </summary>
        public event EventHandler PreviewClosed;

        /// <summary>BelegObjekt (WaWi,Einkauf,Verkauf)</summary>
        public BelegTyp UrsprungsBelegtyp
        {
            get => ursprungsBelegtyp;
            // Setters of this kind also push the value into crToolbar1, so the toolbar created in
            // InitializeComponent, which Laden_ calls, must exist when they are set.
            set
            {
                ursprungsBelegtyp = value;
                crToolbar1.UrsprungsbelegTyp = ursprungsBelegtyp;
            }
        }
        /// <summary>DMS Ordners</summary>
        public DmsOrdnerEnum DmsOrdner
        {
            get => dmsordner;
            set
            {
                dmsordner = value;
                crToolbar1.DmsOrdner = value;
            }
        }

        /// <summary>Liste der Vorgänger-Belege.</summary>
        public List<int> VorgängerbelegIds
        {
            get => vorgängerbelegIds; 
            set
            {
                vorgängerbelegIds = value;
                crToolbar1.VorgängerbelegIds = value;
            }
        }

        /// <summary>Liste der Folge-Belege.</summary>
        public List<int> FolgebelegIds
        {
            get => folgebelegIds;
            set
            {
                folgebelegIds = value;
                crToolbar1.FolgebelegIds = value;
            }
        }

        /// <summary>EMail Headerdaten</summary>
        public ZephirMailMessage MailMessage
        {
            get => emailHeader;
            set => emailHeader = value;
        }

        /// <summary>DataTable, siehe "FormularModul.GetUniversalDataTable(..)"</summary>
        public DataSet DataSet
        {
            get => dataSet;
            set => dataSet = value;
        }

        /// <summary>
        /// Gives callers the toolbar itself, through which printing, mailing and the viewer are
        /// driven.
        /// </summary>
        public IToolbarBase ToolbarBase => crToolbar1;

        /// <summary>OutlookAdresse des Absenders</summary>
        public EMailAdresse EMailAbsender
        {
            get => abs;
            set => abs = value;
        }

        /// <summary>OutlookAdresse des Empfängers</summary>
        public EMailAdresse EMailEmpfänger
        {
            get => empf;
            set => empf = value;
        }
        public System.Windows.Forms.Form NativeForm => this;
        public IBeleg Beleg
        {
            get => beleg;
            set
            {
                beleg = value;
                crToolbar1.Beleg = value;
            }
        }
        public IEcoDmsDokument EcoDmsDokument
        {
            get => ecoDmsDokument;
            set
            {
                ecoDmsDokument = value;
                crToolbar1.EcoDmsDokument = value;
            }
        }

        /// <summary>Wurde das Formular ausgedruckt (incl. pdf, Fax und Email)?</summary>
        public bool Ausgedruckt => crToolbar1.Ausgedruckt;

        /// <summary>DB Anmeldung?</summary>
        public bool DatenbankAnmeldung
        {
            get => datenbankAnmeldung;
            // Database logon and complete-DataSet mode are kept as opposites. Setting one flag
            // sets the other to its negation, e.g. DatenbankAnmeldung = true makes
            // komplettesDataset false.
            set
            {
                datenbankAnmeldung = value;
                komplettesDataset = !datenbankAnmeldung;
            }
        }

        /// <summary>Muß der Email-Dialog Modal geöffnet werden.</summary>
        public bool EmailModalÖffnen
        {
            get => emailModalÖffnen;
            set => emailModalÖffnen = value;
        }

        /// <summary>Email?</summary>
        public bool IsEmail
        {
            get => isEmail;
            set => isEmail = value;
        }

        /// <summary>Kompletter DataTableName ?</summary>
        public bool KomplettesDataSet
        {
            get => komplettesDataset;
            // Mirror of DatenbankAnmeldung; Laden_ later writes komplettesDataset directly from
            // its argument without touching datenbankAnmeldung.
            set
            {
                komplettesDataset = value;
                datenbankAnmeldung = !komplettesDataset;
            }
        }

        /// <summary>Nur Ansicht möglich?</summary>
        public bool NurAnsichtMöglich
        {
            get => crToolbar1.NurAnsichtMöglich;
            set => crToolbar1.NurAnsichtMöglich = value;
        }

        /// <summary>Zeigt an ob mit Schnelldruck geöffnet wurde, bei erfolgreichem Ausdruck wird das Form sofort geschlossen.</summary>
        public bool Schnelldruck => schnelldruck == eTriState.On;

        /// <summary>Ob die Sprache auf die Zielsprache gesetzt wurde.</summary>
        public bool SpracheGesetzt
        {
            get
            {
                // True only when both the target and the previous culture strings are non-empty.
                // cbFormulare_SelectedIndexChanged then switches to csvAktSprache while a report
                // loads and back to csvAltSprache afterwards.
                return !string.IsNullOrEmpty(csvAktSprache) && !string.IsNullOrEmpty(csvAltSprache);
            }
        }

        /// <summary>Temporäre Dateien beim Beenden der Anwendung löschen ?</summary>
        public bool TempdateienLöschen
        {
            get => tempdateienLöschen;
            set => tempdateienLöschen = value;
        }

        public int FormularID
        {
            get => formularID;
            set => formularID = value;
        }

        /// <summary>Falls es sich um die Vorschau eines Ursprungsbelegs (WaWi) handelt, die ID des Ursprungsbelegs hinterlegen, z.B. ID des Angebots</summary>
        public int UrsprungsbelegID
        {
            get => ursprungsbelegID;
            set
            {
                ursprungsbelegID = value;
                crToolbar1.UrsprungsbelegID = value;
            }
        }

        public string Caption
        {
            get => caption;
            set
            {
                caption = value;
                // The window title is built by translating the format string and inserting the
                // caption as {0}.
                Text = Translate("Formularansicht: {0}", value);
            }
        }

        /// <summary>general parameter (variable, optional, se LB_REPORT.ParamGroup = 1)</summary>
        public string Parameter
        {
            get => parameter;
            set
            {
                // Stored as given and forwarded to the toolbar, whereas the full constructor
                // escapes single quotes before storing. The value also decides which formular_pref
                // row is matched on closing.
                parameter = value;
                crToolbar1.Parameter = value;
            }
        }

        #endregion

        #region [ Private Vars ] ---------------------------------------------

        WindowsControlLibrary.Belege.BelegTyp ursprungsBelegtyp;
        WaWi.Belege.Interfaces.IBeleg beleg;
        List<int> vorgängerbelegIds;
        List<int> folgebelegIds;

        User user;
        DbConnection dbConn;
        /// <summary>
        /// All three are set inside Laden_ on the main window thread. kbase is the kernel from
        /// KernelBase.CreateKernel and is used by every load, print, fax and export path, so those
        /// need a completed Laden_.
        /// </summary>
        IKernel kbase;

        /// <summary> Optionale OutlookAdresse </summary>
        EMailAdresse abs, empf;
        /// <summary> Optionale Daten für OutlookObjekt </summary>
        ZephirMailMessage emailHeader;

        /// <summary>Optionales Dokumentenparameter</summary>
        ArrayList docParams;
        /// <summary>Optionales DataSet (DB/WaWi)</summary>
        DataSet dataSet;                    
        /// <summary>
        /// Subreport sources handed to Laden_ as params; passed on to PrepareReport and QuickPrint
        /// and written out by Export_DataSets.
        /// </summary>
        SubreportDataSource[] subReportDataSources;
        /// <summary>Beschleunigter Ausdruck (Direkt);</summary>
        eTriState schnelldruck;

        /// <summary> DMS Ordner</summary>
        DmsOrdnerEnum dmsordner;

        /// <summary>EcoDmsDokument (ecoDMS)</summary>
        IEcoDmsDokument ecoDmsDokument;

        /// <summary>DB-Anmeldung?</summary>   
        bool datenbankAnmeldung;

        /// <summary>
        /// <list type="bullet">
        /// <item>E-Mail öffnen erfolgreich Ja/Nein</item>
        /// <item>Modal oder Nichtmodal</item>
        /// </list></summary>
        bool emailModalÖffnen;
        /// <summary>Email?</summary>
        bool isEmail;

        /// <summary>
        /// Index of the combo entry whose report is currently shown; starting at -1 makes the first
        /// valid selection always load.
        /// </summary>
        int currIdx = -1;
        /// <summary>Support für Reload</summary>
        int formularID;

        /// <summary>letzte Faxnummer merken</summary>
        bool faxFirstLoad = true;
        /// <summary>
        /// Fax number found in the kernel's e-mail header on the first Faxen call. Later calls
        /// write it back before printing, so each fax starts from that number.
        /// </summary>
        string alteFaxNr;

        /// <summary>Flag wenn der Viewer sichtbar geworden ist</summary>
        bool firstTimeVisible = true;
        /// <summary>Kompletter DataTableName</summary>
        bool komplettesDataset;
        /// <summary>Laden ist aktiv</summary>
        bool ladend;
        /// <summary>Temporäre Dateien beim Beenden der Anwendung löschen ?</summary>
        bool tempdateienLöschen;
        /// <summary>Beschleunigter Druck schon beendet?</summary>
        bool wawischnelldruck;

        /// <summary>
        /// Column positions used to read the form query's rows in Laden_; they have to match the
        /// column order of the SQL built by Tools.AbfrageZusammenbauen1/2.
        /// </summary>
        int iFilialdateiXML;
        int iBlobGeladen;
        int iFormularID;
        int iFormCodes;
        int iTimestamp;
        int iVersion;
        int iSprache;
        int iName;

        /// <summary>control id area</summary>
        int min_id, max_id;
        /// <summary>Falls es sich um die Vorschau eines Ursprungsbelegs (WaWi) handelt, die ID des Ursprungsbelegs hinterlegen, z.B. ID des Angebots</summary>
        int ursprungsbelegID;

        /// <summary>Formularspache mit dem Formular carMT, falls diese bereits ermittelt wurde.</summary>
        int? prefSprachID;
        string parameter;
        string caption;
        /// <summary>
        /// Target and previous culture names from the constructor; see SpracheGesetzt.
        /// </summary>
        string csvAktSprache, csvAltSprache;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Public field so callers can reach the toolbar directly; it hosts the report viewer and
        /// runs the print, fax and mail actions.
        /// </summary>
        public FormularModul.ToolbarBase crToolbar1;
        private WindowsControlLibrary.BaseControls.ZephirComboBox cbFormulare;
        #endregion

        //////////////////////////////////////////////////////////////////////////

        #region [ CTor ] -----------------------------------------------------

        internal Formularansicht2() : base(LizenzTyp.FreeSolo, Rolle.Null)
        {
            // Without a logged-in user the form skips initialisation and the FormClosed forwarding
            // entirely.
            if (User.Current == null)
                return;

            InitForm(default(HandBuchTyp?), true);
            // Subscribed before InitializeComponent adds PreviewForm_FormClosed in Laden_, so
            // PreviewClosed handlers run before the cached reports are disposed.
            FormClosed += (sender, e) => { PreviewClosed?.Invoke(sender, e); };
            ControlÜbersetzen(this);
        }
        internal Formularansicht2(User User, ModulNummer ModulID, FormularModul.Formularmasken.Maske MaskeID,
                                  FormularModul.Formularmasken.SubMaske SubMaskeID, int Variante,
                                  ArrayList DocParams, string Parameter, DataSet DS, ZephirMailMessage EMHeader,
                                  bool KomplettesDataset, bool BDirect, bool Wawischnelldruck,
                                  ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID, int FormularID,
                                  bool EmailModalÖffnen, bool TempdateienLöschen, string CSVAktSprache, string CSVAltSprache, params SubreportDataSource[] Parms)
            : this()
        {
            // Logs the opening; Dispose logs the matching 'D'.
            MainWindowHelper.PerfLogger(this, 'O');
            wawischnelldruck = Wawischnelldruck;
            // An empty parameter becomes null, and each single quote is escaped with a backslash,
            // e.g. O'Neil becomes O\'Neil.
            parameter        = string.IsNullOrEmpty(Parameter) ? null : Parameter.Replace("'", @"\'");
            // Goes through the property so both mode flags are set, e.g. KomplettesDataset = true
            // gives DatenbankAnmeldung = false.
            DatenbankAnmeldung = !KomplettesDataset;
            csvAktSprache = CSVAktSprache; csvAltSprache = CSVAltSprache;
            // Loads with SelectedIndex 0, so the preferred or first form is chosen.
            Laden_(User, ModulID, MaskeID, SubMaskeID, Variante, 
                   DocParams, DS, EMHeader, KomplettesDataset,
                   ReportDocumentErzeugt, 0, Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, Parms);
        }

        #endregion


        #region [ private methods ] ------------------------------------------

        bool Do_Load(FormZ2 F)
        {
            // Start time for the kernel, reset on every report load.
            kbase.StartTick = DateTime.Now;
            Trace.WriteLine("Do_Load 1");
            // Only a FormZ2 without a prepared report is loaded here; otherwise the cached holder
            // is reused and only rebound to the toolbar.
            if (F.RDH == null || F.RDH.ReportDoc == null)
            {
                Trace.WriteLine("Do_Load 2");
                // Ab hier wird das Formular "scharf"
                ReportDocumentHolder RDH = kbase.LoadFormular(F.id, F.timestamp, F.version);
                // The placeholder holder created with the FormZ2 carries the branch XML from the
                // query row; it is copied before F.RDH is replaced below.
                RDH.aFilialdateiXML = F.RDH.aFilialdateiXML;
                RDH.ParamName = Parameter;
                Trace.WriteLine("Do_Load 4");
                if (ReportDocumentErzeugt != null)
                {
                    ReportDocumentErzeugtEventArgs e = new FormularModul.ReportDocumentErzeugtEventArgs();
                    e.RDH = RDH;
                    ReportDocumentErzeugt(this, e);
                }
                Export_DataSets(F);
                Trace.WriteLine("Do_Load 5");
                // ACHTUNG: Hier wird das App-weite Dataset ohne KeyColumn
                // und Constraints verarbeitet
                string anhänge = null;
                // The attachment list is passed only when there is an e-mail header, otherwise
                // null.
                if (emailHeader != null)
                    anhänge = emailHeader.AnhängeAsString();
                // Binds data to the report: database logon or the complete DataSet according to
                // the flags, plus subreport sources, document parameters and attachments.
                kbase.PrepareReport(RDH, DatenbankAnmeldung, komplettesDataset, ReportDocumentErzeugt, dataSet, subReportDataSources, docParams, anhänge);
                // Caches the prepared report in the combo item, so reselecting it skips this whole
                // block.
                F.RDH = RDH;
                Trace.WriteLine("Do_Load 6");
            }
            crToolbar1.Document = F.RDH;
            crToolbar1.FormDate = F.timestamp;
            crToolbar1.FormCodes = F.formCodes;
            // The warning button appears only when the kernel collected warnings and is not in
            // preview mode.
            crToolbar1.ShowWarningButton = kbase.Warnings != "" && !kbase.PreviewMode;

            // Always true; the selection handler ignores the result.
            return true;
        }
        void Export_DataSets(FormZ2 F)
        {
            // Diagnostic export, active only when Tools.bExportDataSets is set.
            if (!Tools.bExportDataSets)
                return;

            string filename = null;

            if (dataSet != null)
            {
                // Base name from GetValidFilename; the main DataSet gets the suffix ' HB.xml' and
                // is written with its schema.
                filename = GetValidFilename(F);
                try
                {
                    dataSet.WriteXml(filename + " HB.xml", XmlWriteMode.WriteSchema);
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Trace.WriteLine(exc.Message, "Export_DataSets");
                }
            }

            if (subReportDataSources?.Length > 0)
            {
                // The name is computed only once even when both the main DataSet and subreports
                // are written.
                if (filename == null)
                    filename = GetValidFilename(F);

                // Numbers follow the array position, e.g. three sources give UB1, UB2, UB3;
                // entries that are neither table nor DataSet still use up a number.
                int ubIndex = 1;
                try
                {
                    foreach (SubreportDataSource srds in subReportDataSources)
                    {
                        if (srds.DataSource is System.Data.DataTable)
                        {
                            DataTable dt = srds.DataSource as System.Data.DataTable;
                            DataSet ds = dt.DataSet;
                            // A table that belongs to a DataSet is written as its whole DataSet,
                            // with schema.
                            if (ds == null)
                                dt.WriteXml(string.Format("{0} UB{1}.xml", filename, ubIndex), System.Data.XmlWriteMode.WriteSchema);
                            else
                                ds.WriteXml(string.Format("{0} UB{1}.xml", filename, ubIndex), System.Data.XmlWriteMode.WriteSchema);
                        }
                        else if (srds.DataSource is System.Data.DataSet)
                        {
                            (srds.DataSource as System.Data.DataSet).WriteXml(string.Format("{0} UB{1}.xml", filename, ubIndex), System.Data.XmlWriteMode.WriteSchema);
                        }
                        ubIndex++;
                    }
                }
                catch (Exception exc)
                {
                    // One failing write ends the loop, so later subreports are not exported.
                    System.Diagnostics.Trace.WriteLine(exc.Message, "Export_DataSets");
                }
            }
        }
        #endregion

        #region [ public methods ] -------------------------------------------

        /// <summary>Hier wird die Exportfunktion in Abhängigkeit vom vorh. Kernel gestartet</summary>
        public bool ExportToDisk(ExportFormatType FormatType, string FileName)
        {
            // Converts the enum by numeric value, so it relies on ExportFormatType and
            // ExportFormatType2 having the same numbers.
            return kbase.ExportToDisk(crToolbar1.Document, (ExportFormatType2)Enum.ToObject(typeof(ExportFormatType2), FormatType), FileName);
        }

        /// <summary>Drucke auf den Faxtreiber</summary>
        public void Faxen()
        {
            System.Drawing.Printing.PrinterSettings PrinterSet = Printers2.GetPrinterSettings(User.Current.Konfig.Faxdrucker);
            // No fax printer configured for the user: nothing happens.
            if (PrinterSet == null)
                return;

            // Beim Fax die Nummer aus dem EmailHeader, falls vorhanden, merken und zurücksetzen
            if (faxFirstLoad)
            {
                // Only the first call records the number; every later call restores it.
                alteFaxNr = kbase.EmailHeader.Fax;
                faxFirstLoad = false;
            }
            else
                kbase.EmailHeader.Fax = alteFaxNr;

            // auf Vorschauforms und auf Parameter zugreifen wg. PaperSource usw.
            ReportDocumentHolder RDH = crToolbar1.Document;
            // The report's printer parameters are swapped for fax-mode settings of the fax printer
            // and applied with WinToCR before printing.
            PRINTER_PARAMS2 tmpPP = new PRINTER_PARAMS2(PrinterSet);
            PRINTER_PARAMS2 origPP = RDH.PP;
            tmpPP.Faxmodus = true;
            RDH.PP = tmpPP;
            kbase.WinToCR(RDH);
            try
            {
                Daten.ZephirProgressDialog dialog = new Daten.ZephirProgressDialog(this, ProgressDialogTyp.Progress);
                // Prints the toolbar's page selection under a progress dialog and records the
                // result in Ausgedruckt.
                dialog.Run(() => crToolbar1.Ausgedruckt = kbase.StdPrint(dialog, RDH, crToolbar1.Pages, crToolbar1.CurrentPage, docParams, true));
            }
            finally
            {
                // Restored in finally, so the original printer settings come back even when
                // printing throws.
                RDH.PP = origPP;
                kbase.WinToCR(RDH);
            }
            Activate();
            crToolbar1.SetFocus();
        }
        
        /// <summary>
        /// Loads with the current user, the DataSet and complete-DataSet flag already set on the
        /// form, and no mail header, handler or subreports; the preferred form is selected.
        /// </summary>
        public void Laden(ModulNummer Modulnummer, FormularModul.Formularmasken.Maske MaskeID,
                          FormularModul.Formularmasken.SubMaske SubMaskeID, int Variante,
                          List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen,
                          ArrayList DocParams)
        {
            Laden_(User.Current, Modulnummer, MaskeID, SubMaskeID, Variante, DocParams, DataSet, null, KomplettesDataSet,
                   null, 0, Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, null);
        }

        /// <summary>
        /// Same as above but lets the caller pick the combo entry: a positive index selects that
        /// sorted position, a negative one the first entry.
        /// </summary>
        public void Laden(ModulNummer Modulnummer, FormularModul.Formularmasken.Maske MaskeID,
                          FormularModul.Formularmasken.SubMaske SubMaskeID, int Variante, ArrayList DocParams,
                          List<int> Orte, int SprachID, int SelectedIndex, int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen)
        {
            Laden_(User.Current, Modulnummer, MaskeID, SubMaskeID, Variante, DocParams, DataSet, null, KomplettesDataSet,
                   null, SelectedIndex, Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, null);
        }

        /// <summary>
        /// Full load with caller-supplied user, data, mail header, handler and subreports.
        /// </summary>
        public void Laden(User User, ModulNummer ModulID, FormularModul.Formularmasken.Maske MaskeID, FormularModul.Formularmasken.SubMaske SubMaskeID,
                          int Variante, ArrayList DocParams, DataSet DS, ZephirMailMessage EMHeader, bool KomplettesDataset,
                          ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID, int FormularID,
                          bool EmailModalÖffnen, bool TempdateienLöschen, params SubreportDataSource[] Parms)
        {
            Laden_(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, DS, EMHeader, KomplettesDataset,
                   ReportDocumentErzeugt, 0, Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, Parms);
        }
        
        /// <summary>
        /// Runs the whole load inside a progress dialog. It first sets up state, kernel and toolbar
        /// on the main window thread, or prints directly in quick-print mode. Then it queries the
        /// matching forms, fills the combo and selects one, which loads that report through the
        /// selection handler.
        /// </summary>
        void Laden_(User User, ModulNummer ModulID, FormularModul.Formularmasken.Maske MaskeID, FormularModul.Formularmasken.SubMaske SubMaskeID, int Variante,
            ArrayList DocParams, DataSet DS, ZephirMailMessage EMHeader, bool KomplettesDataset,
            ReportDocumentErzeugtHandler ReportDocumentErzeugt, int SelectedIndex, List<int> Orte, int SprachID, int FormularID,
            bool EmailModalÖffnen, bool TempdateienLöschen, params SubreportDataSource[] Parms)
        {
            #region Variablen

            // ladend stays true for the load, which makes the selection handler skip the culture
            // switch while the combo is filled.
            var oldCursor = Cursor;
            ladend = true;

            // Quick-print mode is taken from the global toolbar form state at load time.
            schnelldruck = MdiToolbarForm.Schnelldruck ? eTriState.On : eTriState.Off;
            formularID = FormularID;
            this.TempdateienLöschen = TempdateienLöschen;

            // Handlers accumulate; each call adds the one passed in.
            if (ReportDocumentErzeugt != null)
                this.ReportDocumentErzeugt += ReportDocumentErzeugt;

            bool bDirect = schnelldruck == eTriState.On;
            Cursor     = Cursors.WaitCursor;

            #endregion
            // The controls are created here, not in the constructor.
            InitializeComponent();
            if (User.Current == null)
                return;

            crToolbar1.EmailModalÖffnen = EmailModalÖffnen;

            // Splash style in quick-print mode, progress style otherwise.
            Daten.ZephirProgressDialog dialog = new Daten.ZephirProgressDialog(this, bDirect ? ProgressDialogTyp.Splash: ProgressDialogTyp.Progress, 
                                                                               Translate("Die Druckvorschau wird erstellt ..."));
            dialog.Run(() =>
                        {
                            try
                            {
                                // This block runs on the main window's thread; returning false
                                // ends the load before any form is queried.
                                if(!InvokeHelper.InvokeIfRequired_OBSOLETE<bool>(MainWindowHelper.MainWindow, ()=>
                                {
                                    dataSet = DS;
                                    docParams = DocParams;
                                    emailHeader = EMHeader;
                                    subReportDataSources = Parms;
                                    komplettesDataset = KomplettesDataset;
                                    user = User;
                                    dbConn = user.Datenbankverbindung;
                                    kbase = KernelBase.CreateKernel();
                                    // Faxnummer aus den DocParams übernehmen, falls im EmailHeader keine vorhanden ist
                                    if(emailHeader != null)
                                        if(string.IsNullOrEmpty(emailHeader.Fax))
                                        foreach(FormParam fpara in DocParams)
                                        {
                                            // The first DocParams entry named 'Faxnummer' fills
                                            // the header's fax number, only when a header exists
                                            // without one. The kernel then shares that header
                                            // object.
                                            if(fpara.name == "Faxnummer")
                                            {
                                                emailHeader.Fax = (string)fpara.val;
                                                break;
                                            }
                                        }
                                    // Email-Header-Daten übernehmen
                                    kbase.EmailHeader = EMHeader;
                                    int menu_id;

                                    // Turbo-Mode ?
                                    if(schnelldruck == eTriState.On && wawischnelldruck)
                                    {
                                        // Direct print needs both global quick print and the
                                        // caller's Wawischnelldruck flag. QuickPrint prints
                                        // without a viewer, and this menu id leaves out the
                                        // variant, unlike the preview path.
                                        menu_id = Tools.EncodeID(ModulID, MaskeID, SubMaskeID);
                                        var d = new Daten.ZephirProgressDialog(this, ProgressDialogTyp.Progress);
                                        d.Run(()=> kbase.QuickPrint(d, menu_id, Parameter, docParams, !komplettesDataset, komplettesDataset,
                                                                    ReportDocumentErzeugt, DS, Parms, emailHeader == null ? "" : emailHeader.Betreff, SprachID));
                                        ReportDocumentHolder RDH = null;
                                        kbase.DisposeDocument(ref RDH);
                                        // The toolbar is disposed because the form is not shown;
                                        // Show and ShowDialog close it in quick-print mode.
                                        crToolbar1.Dispose();
                                        return false;
                                    }
                                    else
                                    {
                                        menu_id = Tools.EncodeID(ModulID, MaskeID, SubMaskeID, Variante);

                                        // The viewer type depends on the kernel, see CreateViewer.
                                        crToolbar1.Init(CreateViewer(kbase), kbase);
                                        crToolbar1.User = user;
                                        crToolbar1.DocParams = docParams;
                                        crToolbar1.EmailHeader = emailHeader;
                                        // Zoom-Einstellung aus Konfig neu setzen
                                        crToolbar1.Zoom = (short)User.Current.GetIntValue(typeof(Formularansicht2), "FormularZoom", 100);
                                        // Fills min_id and max_id, the form id range queried
                                        // below; the last argument tells whether a specific
                                        // variant was requested.
                                        Tools.GetMinMaxVariante(menu_id, out min_id, out max_id, Variante != 0);
                                    }
                                    return true;
                                }, false))
                                    return;
                                int fromColumn = 0;
                                // Extra columns added to the result table: a flag for whether the
                                // blob was fetched and the blob data itself.
                                ColumnDescriptor[] columnsDescription = { new ColumnDescriptor("BlobGeladen", "tinyint"),
                                                                          new ColumnDescriptor("blobDaten", "medium blob")
                                };

                                int prefFormID = 0;

                                // finalen sql-String zusammenbauen
                                string sql = Tools.AbfrageZusammenbauen1(min_id, max_id, Orte);
                                // Formularsprache schon hier mit ermitteln, da prefSprachID bestimmt werden kann.
                                prefSprachID = Tools.PrefSprachID(SprachID, sql);
                                
                                // The second step adds the language filter with the prefSprachID
                                // found from the first-step SQL.
                                sql = Tools.AbfrageZusammenbauen2(sql, prefSprachID);

                                ZephirDataTable zdt1 = new ZephirDataTable(dbConn, sql, columnsDescription);

                                // PreferedFormID, sofern vorhanden
                                prefFormID = Tools.PrefFormID(this.FormularID, min_id, max_id, parameter, prefSprachID);

                                // The combo is filled on the UI thread; setting SelectedIndex at
                                // the end raises cbFormulare_SelectedIndexChanged, which loads the
                                // chosen report.
                                InvokeHelper.InvokeIfRequired_OBSOLETE(MainWindowHelper.MainWindow, ()=>
                                {
                                    cbFormulare.BeginUpdate();
                                    cbFormulare.Items.Clear();

                                    zdt1.First();
                                    string pref = "";
                                    IsoCode userIsoCode = User.Current.IsoCode;
                                    while (!zdt1.EOF)
                                    {
                                        // The stored name is JSON holding translations; the text
                                        // for the user's ISO code is shown.
                                        string _name = new DatabaseLibrary.JSON.ZJson(userIsoCode, zdt1.GetString(iName)).GetString();
                                        
                                        // Formularunterscheidung bei doppelten Formularen sollen Estado General oder Estado Bruto vorhanden sein (Uruguay)
                                        if (_name == "Estado de situación financiera" && docParams.Count >= 5 && ((FormParam)docParams[4]).name == "Finanzlage" && (bool)((FormParam)docParams[4]).val == false)
                                            _name = "Estado de cambios en el patrimonio";

                                        // Each row overwrites FormularID, so after the loop it
                                        // holds the id of the last row read.
                                        this.FormularID = zdt1.GetInt32(iFormularID);
                                        FormZ2 F = new FormZ2(this.FormularID, _name, zdt1.GetString(iFormCodes), zdt1.GetDateTime(iTimestamp),
                                                              zdt1.GetNullsafeInt(iVersion, 0), zdt1.GetNullsafeInt(iSprache, 0));
                                        // The row's branch XML travels in the item's placeholder
                                        // holder until Do_Load copies it into the real report.
                                        F.RDH.aFilialdateiXML = zdt1.GetString(iFilialdateiXML);
                                        cbFormulare.Items.Add(F);
                                        // The preferred form is remembered by display name because
                                        // the sorted combo reorders items.
                                        if(F.id == prefFormID)
                                            pref = F.Name;
                                        // BlobGeladen flag auf nicht geladen setzen
                                        zdt1[iBlobGeladen] = false;
                                        zdt1.Next();
                                    }
                                    // Prefered Form
                                    int selIdx = 0;
                                    // FindStringExact returns -1 when the name is not found, and
                                    // the first match for duplicate names; -1 falls back to entry
                                    // 0.
                                    if(pref != "")
                                        selIdx = cbFormulare.FindStringExact(pref);
                                    if(selIdx < 0)
                                        selIdx = 0;

                                    // Example: SelectedIndex 2 picks the third sorted entry, -1
                                    // picks the first, and 0 picks the preferred one, or nothing
                                    // (-1) when no rows were found.
                                    if(SelectedIndex > 0)
                                        cbFormulare.SelectedIndex = SelectedIndex;
                                    else if(SelectedIndex < 0)
                                        cbFormulare.SelectedIndex = 0;
                                    else
                                        cbFormulare.SelectedIndex = zdt1.RowCount > 0 ? selIdx : -1;

                                    cbFormulare.EndUpdate();
                                }, false);
                                // Falls kein Formular da ist ...
                                if(zdt1.RowCount == 0)
                                {
                                    // No matching form: the user is warned and the toolbar shows
                                    // no document.
                                    VerweisManager.SendeNachricht(Translate(@"Es wurde kein passendes Formular gefunden."), 
                                                                  S_Achtung, MessageType.Warning);
                                    InvokeHelper.InvokeIfRequired<ReportDocumentHolder>(() => crToolbar1.Document = null, false);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception inside the dialog is reported rather than
                                // rethrown.
                                VerweisManager.SendeAusnahme(ex);
                            }
                        });
            ladend = false;
            Cursor = oldCursor;
        }
        /// <summary>
        /// These methods hide the Form methods instead of overriding them, so the quick-print check
        /// applies only to calls made through this type.
        /// </summary>
        public void Show()
        {
            if (schnelldruck == eTriState.On)
                Close();
            else
                base.Show();
        }
        public DialogResult ShowDialog()
        {
            // The default owner is the application's main window.
            return ShowDialog(MainWindowHelper.MainWindow);
        }
        public DialogResult ShowDialog(object Owner)
        {
            if (schnelldruck == eTriState.On)
            {
                // In quick-print mode the caller gets OK without a dialog ever being shown.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                ShowInTaskbar = true;
                MinimizeBox = false;
                // An owner that is not an IWin32Window is passed as null.
                DialogResult = base.ShowDialog(Owner as IWin32Window);
            }
            return DialogResult;
        }
        #endregion

        //////////////////////////////////////////////////////////////////////////

        #region [ Ereignisse ] -----------------------------------------------

        #region ~cbFormulare

        private void cbFormulare_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The toolbar's view-only flag is read first and written back at the end, so after
            // switching it has its value from before the switch.
            bool editMenü = crToolbar1.NurAnsichtMöglich;
            // Disabled while loading so no further selection arrives mid-load.
            cbFormulare.Enabled = false;
            int idx = cbFormulare.SelectedIndex;
            // Reselecting the shown entry or clearing the selection (-1) does nothing.
            if (idx >= 0 && idx != currIdx)
            { 
                if (!ladend && SpracheGesetzt)
                    DbTools.Update_CurrentCulture(csvAktSprache);
                // Releases the toolbar's current document before loading another; holders cached
                // in the items stay alive until the form closes.
                crToolbar1.ReportDisposer(false);
                FormZ2 F = (FormZ2)cbFormulare.Items[idx];
                Do_Load(F);
                currIdx = idx;
                // The culture is restored only when it was switched above; during Laden_ neither
                // happens.
                if (!ladend && SpracheGesetzt)
                    Setze_Sprache_Zurück(csvAltSprache);
            }
            cbFormulare.Enabled = true;
            crToolbar1.NurAnsichtMöglich = editMenü;
            crToolbar1.SetFocus();
        }
        #endregion ~cbFormulare

        #region ~Toolbar
        void crToolbar1_ChangeFocus(EventArgs e)
        {
            // The toolbar hands focus back to the form list.
            cbFormulare.Focus();
        }
        void crToolbar1_CR_TB_Click(object sender, ToolStripItemClickedEventArgs e)
        {
            // The branches compare with distinct item names, so at most one runs per click.
            string name = e.ClickedItem.Name;
            if (name == "tsDrucken")
            {
                Daten.ZephirProgressDialog dialog = new Daten.ZephirProgressDialog(this, ProgressDialogTyp.Progress);
                // Ausgedruckt records what StdPrint returns.
                dialog.Run(() => crToolbar1.Ausgedruckt = kbase.StdPrint(dialog, crToolbar1.Document, crToolbar1.Pages, crToolbar1.CurrentPage, docParams));
                Activate();
                crToolbar1.SetFocus();
            }
            if (name == "tsFax")
            {
                Faxen();
            }
            if (name == "tsWarnung")
            {
                // Warnings are shown between BeginCache and EndCache of the protocol cache.
                ProtokollCache.BeginCache();
                VerweisManager.SendeNachricht(kbase.Warnings);
                ProtokollCache.EndCache();
            }
            if (name == "tsExit")
            {
                Close();
            }
        }

        #endregion ~Toolbar

        #region ~PreviewForm
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Translates control texts once the form loads, using the base class's dictionary.
            ControlÜbersetzen(this, ref dictCtrlText);
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (firstTimeVisible)
            {
                // Runs only on the first visibility change.
                crToolbar1.Focus(); //Hacke wg.ExecuteScalar Focusänderung...
                firstTimeVisible = false;
            }
        }
        private void PreviewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Releases the displayed report, then every report cached in the combo items, through
            // the kernel and through its own Dispose.
            crToolbar1.ReportDisposer(false);
            FormZ2 F;
            for (int i = 0; i < cbFormulare.Items.Count; i++)
            {
                F = (FormZ2)cbFormulare.Items[i];
                // Items without a prepared report are skipped.
                if ((F != null ? F.RDH : null) != null)
                {
                    kbase.DisposeDocument(ref F.RDH);
                    F.RDH.Dispose();
                    F.RDH = null;
                }
            }
        }
        private void PreviewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A failure while deleting temp files is shown but does not stop the later saving
                // steps.
                if (tempdateienLöschen)
                    crToolbar1.LöscheTempDateien();
            }
            catch (Exception exc)
            {
                VerweisManager.SendeNachricht(exc.Message);
            }
            try
            {
                // Zoom is saved per user and read again in Laden_.
                User.Current.SetIntValue(typeof(Formularansicht2), "FormularZoom", crToolbar1.Zoom);
            }
            catch (Exception exc)
            {
                VerweisManager.SendeAusnahme(exc, null, null, null, null, null, false, MessageOutput.Log);
            }

            // Formular Voreinstellungen sichern
            try
            {
                // Nothing was shown, so no preference is saved.
                if (crToolbar1.Document == null)
                    return;
                dbConn.EnableExceptions();
                // Keeps the id of the shown form in FormularID.
                FormularID = crToolbar1.Document.FormID;
                // Looks for the user's preference row. aParamName is bound, or IS NULL when empty;
                // FormularID must lie in min_id..max_id; SpracheID must equal prefSprachID, or IS
                // NULL. E.g. user 7, no parameter, range 100..199, no language: UserID=7 AND
                // aParamName IS NULL AND FormularID BETWEEN 100 AND 199 AND SpracheID IS NULL
                // LIMIT 1.
                object prefFormPrefID = dbConn.getScalar(string.Format("SELECT FormPrefID FROM formular_pref WHERE UserID={0}", User.Current.ID) +
                                                         " AND aParamName" + (string.IsNullOrEmpty(parameter) ? " IS NULL" : "=@aParamName") +
                                                         string.Format(" AND FormularID BETWEEN {0} AND {1}", min_id, max_id) +
                                                         " AND SpracheID " + (!prefSprachID.HasValue ? "IS NULL" : "= " + prefSprachID.Value.ToString()) + " LIMIT 1",
                                                         new Parameter("aParamName", parameter));
                dbConn.EnableExceptions();
            
                // Eintrag anlegen falls noch nicht vorhanden
                ParameterArray parms = new ParameterArray();
                // Form id and language are written in both cases.
                parms.Add(new Parameter("FormularID", crToolbar1.Document.FormID));
                parms.Add(new Parameter("SpracheID", prefSprachID));
                // No row yet: insert it with user and parameter name, DBNull when the parameter is
                // empty.
                if (prefFormPrefID == null)
                {
                    parms.Add(new Parameter("UserID", User.Current.ID));
                    parms.Add(new Parameter("aParamName", !string.IsNullOrEmpty(parameter) ? parameter : DBNull.Value));
                    dbConn.InsertValues("formular_pref", parms);
                }
                else
                {
                    // Existing row: only FormularID and SpracheID are updated.
                    dbConn.UpdateValues("formular_pref", $"FormPrefID={prefFormPrefID}", parms);
                }
            }
            catch (Exception exc)
            {
                VerweisManager.SendeNachricht(exc.Message);
            }
        }
        /// <summary>
        /// KeyPreview is set in InitializeComponent, so these keys reach the form even while a
        /// child control has focus; Escape and F8 are checked before the configurable keys.
        /// </summary>
        private void PreviewForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                Close();
            }
            // Focus
            else if (e.KeyData == Keys.F8)
            {
                Trace.WriteLine(e.KeyData.ToString());
                // F8 toggles focus between the form list and the toolbar.
                if (cbFormulare.Focused)
                    crToolbar1.SetFocus();
                else
                    cbFormulare.Focus();
            }
            else if (e.KeyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Schnelldruck))
            {
                // With no printers installed the quick-print key always mails a PDF.
                if (Printers2.Count == 0)
                    crToolbar1.Do_EMailPDF();
                else
                {
                    // Otherwise the user setting def_F9_Druckaktion decides: 1 faxes, 2 mails a
                    // PDF, any other value (default 0) prints.
                    switch (user.GetIntValue(typeof(Formularansicht2), "def_F9_Druckaktion", 0))
                    {
                        case 1:
                            crToolbar1.Do_Fax();
                            break;
                        case 2:
                            crToolbar1.Do_EMailPDF();
                            break;
                        default:
                            crToolbar1.Do_Print();
                            break;
                    }
                }
            }
            else if (e.KeyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Druckeinstellung))
            {
                // The configured print-settings key opens the toolbar's print setup.
                crToolbar1.Do_PrintSetup();
            }
        }
        private void PreviewForm_ResizeEnd(object sender, EventArgs e)
        {
            // Only traces the new size.
            Trace.WriteLine(Height.ToString() + " / " + Width.ToString(), "ENDEEE");
        }
        #endregion ~PreviewForm

        #endregion ~Ereignisse

        //////////////////////////////////////////////////////////////////////////

        #region [ Hilfsfunktionen ] ------------------------------------------

        public static string GetValidFilename(FormZ2 F)
        {
            // An empty name gives an empty string.
            if (string.IsNullOrEmpty(F.Name))
                return "";

            // Characters not allowed in file names are replaced by '_'.
            string tmpName = FileSupport.GetValidFilename(F.Name, '_');
            StringBuilder sb = new StringBuilder(tmpName);
            ModulNummer ModulID;
            FormularModul.Formularmasken.Maske MaskeID;
            FormularModul.Formularmasken.SubMaske SubMaskeID;
            int Variante;
            // The form id is split back into module, mask, sub-mask and variant.
            FormularModul.Tools.DecodeID(F.id, out ModulID, out MaskeID, out SubMaskeID, out Variante);
            sb.AppendFormat(" {0}-{1}-{2}-{3} {4}", ModulID, MaskeID, SubMaskeID, Variante, WindowsControlLibrary.Mandanten.Mandant.Current.ZephirVersion);
            string fileName = Path.Combine(FormularModul.Tools.DSExportPath, sb.ToString());
            Trace.WriteLine(fileName, "Forms");
            return fileName;
        }
        #endregion

        //////////////////////////////////////////////////////////////////////////

        #region [ Static ] ---------------------------------------------------

        public static Control CreateViewer(IKernel Kernel)
        {
            // The viewer class matches the kernel type; any other kernel yields null, which Laden_
            // passes to crToolbar1.Init as is.
            if (Kernel is KernelNET)
                return new NETReportViewer(Kernel);
            if (Kernel is KernelAx)
                return new AxReportViewer(Kernel);
            return null;
        }

        #endregion

        //////////////////////////////////////////////////////////////////////////

        #region [ Dispose ] --------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // Matches the 'O' log of the full constructor.
            MainWindowHelper.PerfLogger(this, 'D');
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The toolbar is disposed after the base disposal.
            if (crToolbar1 != null)
                crToolbar1.Dispose();

            // The DataSet given to the form is disposed with it, so callers must not use it
            // afterwards.
            dataSet?.Dispose();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: the combo sorts entries and shows FormZ2.Name, and Laden_ clears its
        /// designer items. KeyPreview routes keys to PreviewForm_KeyDown, and the closing, resize
        /// and toolbar events are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Formularansicht2));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbFormulare = new WindowsControlLibrary.BaseControls.ZephirComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.crToolbar1 = new FormularModul.ToolbarBase();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.cbFormulare);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(1, -5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(850, 40);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // cbFormulare
            // 
            this.cbFormulare.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFormulare.DisplayMember = "Name";
            this.cbFormulare.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFormulare.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4"});
            this.cbFormulare.Location = new System.Drawing.Point(167, 12);
            this.cbFormulare.Name = "cbFormulare";
            this.cbFormulare.SelectedID = 0;
            this.cbFormulare.Size = new System.Drawing.Size(678, 23);
            this.cbFormulare.Sorted = true;
            this.cbFormulare.TabIndex = 1;
            this.cbFormulare.SelectedIndexChanged += new System.EventHandler(this.cbFormulare_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(155, 22);
            this.label1.TabIndex = 0;
            this.label1.Text = "Verfügbare Formulare";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // crToolbar1
            // 
            this.crToolbar1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.crToolbar1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.crToolbar1.Location = new System.Drawing.Point(0, 39);
            this.crToolbar1.Name = "crToolbar1";
            this.crToolbar1.ShowExitButton = true;
            this.crToolbar1.ShowInfoButton = true;
            this.crToolbar1.ShowLoadButton = false;
            this.crToolbar1.ShowWarningButton = true;
            this.crToolbar1.Size = new System.Drawing.Size(852, 638);
            this.crToolbar1.TabIndex = 1;
            this.crToolbar1.ChangeFocus += new ChangeFocus(this.crToolbar1_ChangeFocus);
            this.crToolbar1.CR_TS_Click += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.crToolbar1_CR_TB_Click);
            // 
            // Formularansicht2
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(852, 677);
            this.Controls.Add(this.crToolbar1);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "Formularansicht2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Formularansicht";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PreviewForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreviewForm_FormClosing);
            this.ResizeEnd += new System.EventHandler(this.PreviewForm_ResizeEnd);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PreviewForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
