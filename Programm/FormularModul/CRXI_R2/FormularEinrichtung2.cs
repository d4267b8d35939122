/*
 * Print setup dialog for one form and parameter name. It edits page, printer and print-key options
 * on a clone of the holder's PRINTER_PARAMS2 and on a PrinterSettings object. OK copies the
 * controls into the clone through ApplyData and publishes it to the holder and to Printers2. Save
 * writes the current controls as a druckerparam row for the user, either as a standard or a quick
 * variant, and Delete removes the standard row. Choosing another printer replaces the working copy
 * with that printer's parameters, and the database handlers rely on sql2, which the constructor
 * sets near its end.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Daten;
using VerweisManager = Daten.VerweisManager;
using Daten.Basis.Formulare;
using DatabaseLibrary;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace FormularModul.CRXI_R2;

public class FormularEinrichtung2 : ZephirBaseDialog
{

    /// <summary>
    /// ps_curr and pp_curr are the working copies the controls edit. ps_public and pp_public are
    /// what the properties return, and they change only in btOK_Click.
    /// </summary>
    PrinterSettings ps_curr, ps_public;
    PRINTER_PARAMS2 pp_curr, pp_public;
    /// <summary>
    /// The holder passed in. It supplies FormID, ParamName and PP and receives the published
    /// parameters on OK.
    /// </summary>
    ReportDocumentHolder rdh;
    /// <summary>
    /// null! only silences the nullable warning. Both stay null when the constructor returns early
    /// without a user.
    /// </summary>
    User user = null!;
    DbConnection dbConn = null!;


    #region auto generated code
    System.ComponentModel.IContainer components;
    FenvitoTabControl tabControl1;
    TabPage tabPage1;
    TabPage tabPage2;
    GroupBox groupBox1;
    ZephirComboBox comboPaperSize;
    ZephirComboBox comboPaperSource;
    Label label1;
    Label label2;
    GroupBox groupBox2;
    GroupBox groupBox3;
    Label label3;
    Label label4;
    Label label5;
    Label label6;
    RadioButton rbHochfmt;
    RadioButton rbQuerfmt;
    internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbLinks;
    internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbOben;
    internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbRechts;
    internal WindowsControlLibrary.SpecialControls.DecimalTextBox dtbUnten;
    Button btOK;
    Button btCancel;
    Label lbDruckerName;
    PrintDocument printDocument1;
    Button btSave;
    GroupBox groupBox4;
    Label label7;
    ZephirComboBox cbPrinters;
    ZephirComboBox zcbDuplex;
    Label label8;
    WindowsControlLibrary.SpecialControls.DecimalTextBox dtbKopien;
    Label label9;
    ZephirCheckBox ckbAusgabeDatei;
    internal ZephirCheckBox ckbSortieren;
    Button btEinstellungen;
    TabPage tabPage3;
    GroupBox groupBox5;
    Label label10;
    ComboBox cbF9Key;
    GroupBox gbCustomFormat;
    Label labelCustomFormat;
    internal CheckBox ckbCustomFormat;
    internal ZephirCheckBox ckbQuick;
    Button btDelete;
    Label lbDruckerNOTvalid;
    Label label11;
        #endregion

    #region Konstruktoren - Init | Exit

    public FormularEinrichtung2(ReportDocumentHolder RDH)
    {
        InitializeComponent();

        // Without a current user the dialog stays empty; dbConn and sql2 are never set, so the
        // database handlers cannot be used.
        if (User.Current == null)
            return;

        // Refreshes the printer list before the lookups below use it.
        Printers2.RefreshPrinterList();
        user = User.Current;
        dbConn = user.Datenbankverbindung;

        rdh = RDH;
        pp_public = rdh.PP;
        // Edits go to a clone, so Cancel leaves rdh.PP untouched. The clone is only published in
        // btOK_Click.
        pp_curr = pp_public.Clone() as PRINTER_PARAMS2;

        // The order of these three entries matters. Their index is what def_F9_Druckaktion stores
        // and restores, for example index 1 is the fax action.
        this.cbF9Key.Items.AddRange(new object[]
        {
            Sprachtools.Translate("Dokument drucken"),
            Sprachtools.Translate("Dokument faxen"),
            Sprachtools.Translate("Dokument als EMail versenden")
        });

        paramName = RDH.ParamName;

        lbDruckerName.Text = pp_curr.Druckername;
        ps_curr = Printers2.GetPrinterSettings(pp_curr.Druckername);
        // An unknown printer name yields fresh default settings, so later CanDuplex and IsValid
        // checks still have an object.
        if (ps_curr == null)
        {
            ps_curr = new();
        }

        // The printer and paper lists are filled for a valid printer only. Otherwise the printer
        // list is filled without a preselected name, comboPaperSize stays empty, and CheckValid
        // then disables OK.
        if (ps_curr.IsValid)
        {
            try
            {
                Printers2.Fill_PrinterName(cbPrinters, pp_curr.Druckername);

                comboPaperSize.Text = pp_curr.Papiername;
                Printers2.Fill_PaperSize(pp_curr, comboPaperSize);

                comboPaperSource.Text = pp_curr.Papierquelle;
                Printers2.Fill_PaperSource(pp_curr, comboPaperSource);

            }
            catch (Exception ex)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es gibt Probleme mit der lokalen Druckereinrichtung. ") + ex.Message, Sprachtools.Translate("Fehler in der Druckereinrichtung"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Fehler = true;
                // Fehler tells the caller that setup failed. The remaining fields stay at their
                // designer defaults.
                return;
            }
        }
        else
        {
            Printers2.Fill_PrinterName(cbPrinters, "");
        }

        // The duplex choices depend on ps_curr.CanDuplex, so this must come after ps_curr is
        // settled.
        InitDuplex(pp_curr.Dplx);

        // ckbQuick's CheckedChanged is already wired here. It fires only if the value turns true,
        // and that branch returns before any query, so the unset sql2 is not used yet.
        ckbQuick.Checked = pp_curr.Schnelldruck;
        ckbSortieren.Checked = pp_curr.Sortieren;
        ckbAusgabeDatei.Checked = pp_curr.Dateidruck;
        rbHochfmt.Checked = !pp_curr.Querformat;
        rbQuerfmt.Checked = pp_curr.Querformat;

        dtbKopien.Value = pp_curr.Kopien;
        // Margins are stored in tenths of a millimetre and shown in millimetres, e.g. 125 stored →
        // 12.5 mm shown.
        dtbOben.Value = pp_curr.RandOben / 10m;
        dtbLinks.Value = pp_curr.RandLinks / 10m;
        dtbUnten.Value = pp_curr.RandUnten / 10m;
        dtbRechts.Value = pp_curr.RandRechts / 10m;

        if (pp_curr.Benutzerdef)
        {
            ckbCustomFormat.Checked = true;
            // Click, not CheckedChanged, drives the group's Enabled state, and setting Checked in
            // code raises no Click. The group is therefore enabled here by hand.
            gbCustomFormat.Enabled = true;
        }

        // Filter appended to every druckerparam query. An empty or null ParamName matches both
        // NULL and '' in the database, and single quotes are doubled before being put into the SQL
        // string.
        sql2 = " AND " + (string.IsNullOrEmpty(RDH.ParamName) ? "(aParamName IS NULL OR aParamName='')" : "aParamName='" + RDH.ParamName.Replace("'", "''") + "'");

        // Called by hand to set btDelete at startup, because assigning Checked above runs before
        // sql2 is set.
        ckbQuick_CheckedChanged(this, EventArgs.Empty);

        // The stored print-key action, defaulting to 0, selects the combo entry and is kept in
        // idxF9 for the change check in btOK_Click.
        idxF9 = User.Current.GetIntValue(typeof(Formularansicht2), "def_F9_Druckaktion", 0);
        cbF9Key.SelectedIndex = idxF9;
        CheckValid();
        // Subscribed only after Fill_PrinterName, so filling the list does not replace pp_curr
        // with the printer defaults.
        cbPrinters.SelectedIndexChanged += cbPrinters_SelectedIndexChanged;
        // Installed last so the initial filling of the controls does not enable Save.
        ZephirDialogHelper.ChangedHandlerInstallieren(this, IrgendwasWurdeGeändert);
    }

    #region HAUPTTEIL: Formular

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout with three tabs for page, printer and other settings, and Save, Delete, OK
    /// and Cancel below them. Most event handlers are wired here, while cbPrinters and the change
    /// tracking are wired later in the constructor.
    /// </summary>
    void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormularEinrichtung2));
        this.btOK = new System.Windows.Forms.Button();
        this.tabControl1 = new WindowsControlLibrary.BaseControls.FenvitoTabControl();
        this.tabPage1 = new System.Windows.Forms.TabPage();
        this.ckbCustomFormat = new System.Windows.Forms.CheckBox();
        this.labelCustomFormat = new System.Windows.Forms.Label();
        this.gbCustomFormat = new System.Windows.Forms.GroupBox();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.rbQuerfmt = new System.Windows.Forms.RadioButton();
        this.rbHochfmt = new System.Windows.Forms.RadioButton();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.dtbUnten = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
        this.dtbRechts = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
        this.dtbOben = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
        this.dtbLinks = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
        this.label6 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.lbDruckerName = new System.Windows.Forms.Label();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.comboPaperSource = new WindowsControlLibrary.BaseControls.ZephirComboBox();
        this.comboPaperSize = new WindowsControlLibrary.BaseControls.ZephirComboBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.tabPage2 = new System.Windows.Forms.TabPage();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.lbDruckerNOTvalid = new System.Windows.Forms.Label();
        this.btEinstellungen = new System.Windows.Forms.Button();
        this.ckbAusgabeDatei = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
        this.ckbSortieren = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
        this.dtbKopien = new WindowsControlLibrary.SpecialControls.DecimalTextBox();
        this.label9 = new System.Windows.Forms.Label();
        this.zcbDuplex = new WindowsControlLibrary.BaseControls.ZephirComboBox();
        this.label8 = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.cbPrinters = new WindowsControlLibrary.BaseControls.ZephirComboBox();
        this.tabPage3 = new System.Windows.Forms.TabPage();
        this.groupBox5 = new System.Windows.Forms.GroupBox();
        this.label11 = new System.Windows.Forms.Label();
        this.label10 = new System.Windows.Forms.Label();
        this.cbF9Key = new System.Windows.Forms.ComboBox();
        this.ckbQuick = new WindowsControlLibrary.BaseControls.ZephirCheckBox();
        this.btCancel = new System.Windows.Forms.Button();
        this.printDocument1 = new System.Drawing.Printing.PrintDocument();
        this.btSave = new System.Windows.Forms.Button();
        this.btDelete = new System.Windows.Forms.Button();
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
        this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btOK.Location = new System.Drawing.Point(232, 304);
        this.btOK.Name = "btOK";
        this.btOK.Size = new System.Drawing.Size(80, 24);
        this.btOK.TabIndex = 0;
        this.btOK.Text = "OK";
        this.kp.SetToolTip(this.btOK, "Übernimmt die Änderungen nur für diesen Druckvorgang");
        this.btOK.Click += new System.EventHandler(this.btOK_Click);
        // 
        // tabControl1
        // 
        this.tabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | 
        System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.tabControl1.ControlGuid = new System.Guid("02aa192b-268b-4df3-b41b-3f24045a5d83");
        this.tabControl1.Controls.Add(this.tabPage1);
        this.tabControl1.Controls.Add(this.tabPage2);
        this.tabControl1.Controls.Add(this.tabPage3);
        this.tabControl1.Location = new System.Drawing.Point(8, 8);
        this.tabControl1.Name = "tabControl1";
        this.tabControl1.SelectedIndex = 0;
        this.tabControl1.Size = new System.Drawing.Size(486, 290);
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
        this.tabPage1.Size = new System.Drawing.Size(478, 262);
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
        this.gbCustomFormat.Size = new System.Drawing.Size(461, 120);
        this.gbCustomFormat.TabIndex = 8;
        this.gbCustomFormat.TabStop = false;
        // 
        // groupBox2
        // 
        this.groupBox2.Controls.Add(this.rbQuerfmt);
        this.groupBox2.Controls.Add(this.rbHochfmt);
        this.groupBox2.Location = new System.Drawing.Point(8, 24);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(130, 88);
        this.groupBox2.TabIndex = 5;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = " Ausrichtung";
        // 
        // rbQuerfmt
        // 
        this.rbQuerfmt.Location = new System.Drawing.Point(12, 56);
        this.rbQuerfmt.Name = "rbQuerfmt";
        this.rbQuerfmt.Size = new System.Drawing.Size(113, 19);
        this.rbQuerfmt.TabIndex = 1;
        this.rbQuerfmt.Text = "Querformat";
        // 
        // rbHochfmt
        // 
        this.rbHochfmt.Checked = true;
        this.rbHochfmt.Location = new System.Drawing.Point(12, 24);
        this.rbHochfmt.Name = "rbHochfmt";
        this.rbHochfmt.Size = new System.Drawing.Size(113, 19);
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
        this.groupBox3.Location = new System.Drawing.Point(144, 24);
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.Size = new System.Drawing.Size(308, 88);
        this.groupBox3.TabIndex = 6;
        this.groupBox3.TabStop = false;
        this.groupBox3.Text = " Ränder (mm)";
        // 
        // dtbUnten
        // 
        this.dtbUnten.BackColor = System.Drawing.SystemColors.Window;
        this.dtbUnten.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.dtbUnten.ForeColor = System.Drawing.SystemColors.ControlText;
        this.dtbUnten.Format = "F1";
        this.dtbUnten.Location = new System.Drawing.Point(228, 56);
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
        this.dtbRechts.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.dtbRechts.ForeColor = System.Drawing.SystemColors.ControlText;
        this.dtbRechts.Format = "F1";
        this.dtbRechts.Location = new System.Drawing.Point(228, 24);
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
        this.dtbOben.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.dtbOben.ForeColor = System.Drawing.SystemColors.ControlText;
        this.dtbOben.Format = "F1";
        this.dtbOben.Location = new System.Drawing.Point(76, 56);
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
        this.dtbLinks.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.dtbLinks.ForeColor = System.Drawing.SystemColors.ControlText;
        this.dtbLinks.Format = "F1";
        this.dtbLinks.Location = new System.Drawing.Point(76, 24);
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
        this.label6.Location = new System.Drawing.Point(160, 56);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(66, 21);
        this.label6.TabIndex = 6;
        this.label6.Text = "Unten";
        this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label5
        // 
        this.label5.Location = new System.Drawing.Point(160, 24);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(66, 21);
        this.label5.TabIndex = 4;
        this.label5.Text = "Rechts";
        this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label4
        // 
        this.label4.Location = new System.Drawing.Point(8, 56);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(66, 21);
        this.label4.TabIndex = 2;
        this.label4.Text = "Oben";
        this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label3
        // 
        this.label3.Location = new System.Drawing.Point(8, 24);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(66, 21);
        this.label3.TabIndex = 0;
        this.label3.Text = "Links";
        this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // lbDruckerName
        // 
        this.lbDruckerName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.lbDruckerName.Location = new System.Drawing.Point(8, 8);
        this.lbDruckerName.Name = "lbDruckerName";
        this.lbDruckerName.Size = new System.Drawing.Size(461, 25);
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
        this.groupBox1.Size = new System.Drawing.Size(461, 96);
        this.groupBox1.TabIndex = 4;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = " Papier";
        // 
        // comboPaperSource
        // 
        this.comboPaperSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
        this.comboPaperSource.Location = new System.Drawing.Point(91, 56);
        this.comboPaperSource.Name = "comboPaperSource";
        this.comboPaperSource.SelectedID = 0;
        this.comboPaperSource.Size = new System.Drawing.Size(345, 23);
        this.comboPaperSource.Sorted = true;
        this.comboPaperSource.TabIndex = 1;
        this.comboPaperSource.SelectedIndexChanged += new System.EventHandler(this.comboPaperSource_SelectedIndexChanged);
        // 
        // comboPaperSize
        // 
        this.comboPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
        this.comboPaperSize.Location = new System.Drawing.Point(91, 24);
        this.comboPaperSize.Name = "comboPaperSize";
        this.comboPaperSize.SelectedID = 0;
        this.comboPaperSize.Size = new System.Drawing.Size(345, 23);
        this.comboPaperSize.Sorted = true;
        this.comboPaperSize.TabIndex = 0;
        this.comboPaperSize.SelectedIndexChanged += new System.EventHandler(this.comboPaperSize_SelectedIndexChanged);
        // 
        // label2
        // 
        this.label2.Location = new System.Drawing.Point(8, 56);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(81, 21);
        this.label2.TabIndex = 4;
        this.label2.Text = "Quelle";
        this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(8, 24);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(81, 21);
        this.label1.TabIndex = 3;
        this.label1.Text = "Größe";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tabPage2
        // 
        this.tabPage2.Controls.Add(this.groupBox4);
        this.tabPage2.Location = new System.Drawing.Point(4, 24);
        this.tabPage2.Name = "tabPage2";
        this.tabPage2.Size = new System.Drawing.Size(478, 262);
        this.tabPage2.TabIndex = 1;
        this.tabPage2.Text = " Drucker einrichten ";
        // 
        // groupBox4
        // 
        this.groupBox4.Controls.Add(this.lbDruckerNOTvalid);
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
        this.groupBox4.Size = new System.Drawing.Size(463, 248);
        this.groupBox4.TabIndex = 12;
        this.groupBox4.TabStop = false;
        this.groupBox4.Text = " Parameter";
        // 
        // lbDruckerNOTvalid
        // 
        this.lbDruckerNOTvalid.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.lbDruckerNOTvalid.ForeColor = System.Drawing.Color.Red;
        this.lbDruckerNOTvalid.Location = new System.Drawing.Point(11, 216);
        this.lbDruckerNOTvalid.Name = "lbDruckerNOTvalid";
        this.lbDruckerNOTvalid.Size = new System.Drawing.Size(353, 22);
        this.lbDruckerNOTvalid.TabIndex = 20;
        this.lbDruckerNOTvalid.Text = "Der Drucker ist z.Z. nicht verfügbar!";
        this.lbDruckerNOTvalid.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.lbDruckerNOTvalid.Visible = false;
        // 
        // btEinstellungen
        // 
        this.btEinstellungen.Location = new System.Drawing.Point(76, 184);
        this.btEinstellungen.Name = "btEinstellungen";
        this.btEinstellungen.Size = new System.Drawing.Size(152, 24);
        this.btEinstellungen.TabIndex = 18;
        this.btEinstellungen.Text = "weitere Einstellungen";
        this.btEinstellungen.Click += new System.EventHandler(this.btEinstellungen_Click);
        // 
        // ckbAusgabeDatei
        // 
        this.ckbAusgabeDatei.AutoSize = true;
        this.ckbAusgabeDatei.Location = new System.Drawing.Point(76, 144);
        this.ckbAusgabeDatei.Name = "ckbAusgabeDatei";
        this.ckbAusgabeDatei.Size = new System.Drawing.Size(171, 19);
        this.ckbAusgabeDatei.TabIndex = 17;
        this.ckbAusgabeDatei.Text = "Ausgabe in Datei umleiten";
        // 
        // ckbSortieren
        // 
        this.ckbSortieren.AutoSize = true;
        this.ckbSortieren.Location = new System.Drawing.Point(76, 120);
        this.ckbSortieren.Name = "ckbSortieren";
        this.ckbSortieren.Size = new System.Drawing.Size(76, 19);
        this.ckbSortieren.TabIndex = 16;
        this.ckbSortieren.Text = "Sortieren";
        // 
        // dtbKopien
        // 
        this.dtbKopien.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.dtbKopien.Format = "F0";
        this.dtbKopien.Location = new System.Drawing.Point(76, 85);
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
        this.label9.Location = new System.Drawing.Point(8, 85);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(66, 21);
        this.label9.TabIndex = 14;
        this.label9.Text = "Kopien";
        this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // zcbDuplex
        // 
        this.zcbDuplex.BackColor = System.Drawing.SystemColors.Window;
        this.zcbDuplex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.zcbDuplex.ForeColor = System.Drawing.SystemColors.ControlText;
        this.zcbDuplex.Location = new System.Drawing.Point(76, 56);
        this.zcbDuplex.Name = "zcbDuplex";
        this.zcbDuplex.SelectedID = 0;
        this.zcbDuplex.Size = new System.Drawing.Size(80, 23);
        this.zcbDuplex.TabIndex = 13;
        // 
        // label8
        // 
        this.label8.Location = new System.Drawing.Point(8, 56);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(66, 21);
        this.label8.TabIndex = 12;
        this.label8.Text = "Duplex";
        this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label7
        // 
        this.label7.Location = new System.Drawing.Point(8, 24);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(66, 21);
        this.label7.TabIndex = 5;
        this.label7.Text = "Name";
        this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // cbPrinters
        // 
        this.cbPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbPrinters.Location = new System.Drawing.Point(76, 24);
        this.cbPrinters.Name = "cbPrinters";
        this.cbPrinters.SelectedID = 0;
        this.cbPrinters.Size = new System.Drawing.Size(364, 23);
        this.cbPrinters.Sorted = true;
        this.cbPrinters.TabIndex = 4;
        // 
        // tabPage3
        // 
        this.tabPage3.Controls.Add(this.groupBox5);
        this.tabPage3.Location = new System.Drawing.Point(4, 24);
        this.tabPage3.Name = "tabPage3";
        this.tabPage3.Size = new System.Drawing.Size(478, 262);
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
        this.groupBox5.Size = new System.Drawing.Size(462, 248);
        this.groupBox5.TabIndex = 18;
        this.groupBox5.TabStop = false;
        // 
        // label11
        // 
        this.label11.AutoSize = true;
        this.label11.Location = new System.Drawing.Point(26, 84);
        this.label11.Name = "label11";
        this.label11.Size = new System.Drawing.Size(265, 30);
        this.label11.TabIndex = 18;
        this.label11.Text = "(Beim Speichern werden die Parameter für den\r\n Standarddruck NICHT überschrieben.)";
        // 
        // label10
        // 
        this.label10.Location = new System.Drawing.Point(8, 24);
        this.label10.Name = "label10";
        this.label10.Size = new System.Drawing.Size(182, 21);
        this.label10.TabIndex = 4;
        this.label10.Text = "Aktion der Drucken-Taste";
        this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // cbF9Key
        // 
        this.cbF9Key.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbF9Key.Location = new System.Drawing.Point(194, 24);
        this.cbF9Key.Name = "cbF9Key";
        this.cbF9Key.Size = new System.Drawing.Size(249, 23);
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
        this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btCancel.Location = new System.Drawing.Point(320, 304);
        this.btCancel.Name = "btCancel";
        this.btCancel.Size = new System.Drawing.Size(80, 24);
        this.btCancel.TabIndex = 1;
        this.btCancel.Text = "Abbrechen";
        this.kp.SetToolTip(this.btCancel, "Änderungen verwerfen");
        // 
        // btSave
        // 
        this.btSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btSave.Location = new System.Drawing.Point(16, 304);
        this.btSave.Name = "btSave";
        this.btSave.Size = new System.Drawing.Size(80, 24);
        this.btSave.TabIndex = 16;
        this.btSave.Text = "Speichern";
        this.kp.SetToolTip(this.btSave, "Speichert diese Einstellungen");
        this.btSave.Click += new System.EventHandler(this.btSave_Click);
        // 
        // btDelete
        // 
        this.btDelete.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btDelete.Location = new System.Drawing.Point(104, 304);
        this.btDelete.Name = "btDelete";
        this.btDelete.Size = new System.Drawing.Size(80, 24);
        this.btDelete.TabIndex = 17;
        this.btDelete.Text = "Löschen";
        this.kp.SetToolTip(this.btDelete, "Löscht diese Einstellungen, so dass beim nächsten mal wieder die Voreinstellungen" +
        " vorgeschlagen werden");
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        // 
        // FormularEinrichtung2
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
        this.ClientSize = new System.Drawing.Size(502, 335);
        this.Controls.Add(this.btDelete);
        this.Controls.Add(this.btSave);
        this.Controls.Add(this.btCancel);
        this.Controls.Add(this.tabControl1);
        this.Controls.Add(this.btOK);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.KeyPreview = true;
        this.Name = "FormularEinrichtung2";
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        this.Text = "Formulareinrichtung";
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormularEinrichtung_KeyDown);
        this.tabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.tabPage1.PerformLayout();
        this.gbCustomFormat.ResumeLayout(false);
        this.groupBox2.ResumeLayout(false);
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

    #endregion

    #region Properties

    /// <summary>
    /// Null until OK succeeds, because ps_public is first assigned in btOK_Click.
    /// </summary>
    public PrinterSettings PrinterSettings
    {
        get { return ps_public; }
    }

    /// <summary>
    /// Returns the holder's original parameters until OK succeeds, and the published working copy
    /// afterwards.
    /// </summary>
    public PRINTER_PARAMS2 PrinterParams
    {
        get { return pp_public; }
    }
    #endregion


    #region Methoden

    /// <summary>
    /// Copies the control values into pp_curr and ps_curr. Any exception, e.g. no printer or paper
    /// size selected, returns false, and btOK then cancels the dialog.
    /// </summary>
    private bool ApplyData()
    {
        try
        {
            pp_curr.Druckername = cbPrinters.SelectedItem.ToString();
            pp_curr.Papiername = comboPaperSize.SelectedItem.ToString();
            // The paper source is optional. With an empty list or no selection, the previous
            // Papierquelle is kept.
            if (comboPaperSource.Items.Count > 0 && comboPaperSource.SelectedItem != null)
            {
                pp_curr.Papierquelle = comboPaperSource.SelectedItem.ToString();
            }
            pp_curr.Dateidruck = ckbAusgabeDatei.Checked;
            pp_curr.Sortieren = ckbSortieren.Checked;
            pp_curr.Querformat = rbQuerfmt.Checked;
            pp_curr.Benutzerdef = ckbCustomFormat.Checked;
            pp_curr.Kopien = Convert.ToInt16(dtbKopien.Value);
            // Millimetres back to tenths, e.g. 12.5 mm → 125. Convert.ToInt32 rounds half to even.
            pp_curr.RandOben = Convert.ToInt32(dtbOben.Value * 10m);
            pp_curr.RandUnten = Convert.ToInt32(dtbUnten.Value * 10m);
            pp_curr.RandLinks = Convert.ToInt32(dtbLinks.Value * 10m);
            pp_curr.RandRechts = Convert.ToInt32(dtbRechts.Value * 10m);

            PageSettings ps = ps_curr.DefaultPageSettings;

            ps.PaperSize = Printers2.GetPaperSize(ps_curr, (string)comboPaperSize.SelectedItem);
            ps.PaperSource = Printers2.GetPaperSource(ps_curr, (string)comboPaperSource.SelectedItem);

            ps_curr.Copies = Convert.ToInt16(dtbKopien.Value);

            // No duplex selection falls back to Duplex.Default. Otherwise the item is one of the
            // Duplex values that InitDuplex added.
            pp_curr.Dplx = zcbDuplex.SelectedItem == null ? System.Drawing.Printing.Duplex.Default : (System.Drawing.Printing.Duplex)zcbDuplex.SelectedItem;
            ps_curr.PrintToFile = pp_curr.Dateidruck;
            ps_curr.Collate = pp_curr.Sortieren;

            // Orientation and margins reach the page settings only for a user-defined format.
            // Otherwise the printer defaults are kept.
            if (pp_curr.Benutzerdef)
            {
                ps.Landscape = pp_curr.Querformat;

                // Display units are hundredths of an inch. For example, 125 tenths of a millimetre
                // (12.5 mm) becomes about 49.
                ps.Margins.Top = PrinterUnitConvert.Convert(pp_curr.RandOben, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                ps.Margins.Left = PrinterUnitConvert.Convert(pp_curr.RandLinks, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                ps.Margins.Right = PrinterUnitConvert.Convert(pp_curr.RandRechts, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
                ps.Margins.Bottom = PrinterUnitConvert.Convert(pp_curr.RandUnten, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
            }
            pp_curr.PrtSet.PrinterName = pp_curr.Druckername;

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Runs after each paper combo change, and an empty paper size text disables OK.
    /// </summary>
    private void CheckValid()
    {
        btOK.Enabled = comboPaperSize.Text != "";
    }

    /// <summary>
    /// Called at startup, after the system print dialog and after a printer switch, each time with
    /// the value to show. Without duplex support the passed value is ignored and Simplex is forced.
    /// </summary>
    private void InitDuplex(System.Drawing.Printing.Duplex Dplx)
    {
        zcbDuplex.Items.Clear();
        // A printer without duplex support is offered only Simplex, and the combo box is locked.
        if (!ps_curr.CanDuplex)
        {
            zcbDuplex.Items.Add(Duplex.Simplex);
            zcbDuplex.SelectedIndex = 0;
            zcbDuplex.Protected = true;
        }
        else
        {
            zcbDuplex.Items.Add(Duplex.Default);
            zcbDuplex.Items.Add(Duplex.Simplex);
            zcbDuplex.Items.Add(Duplex.Vertical);
            zcbDuplex.Items.Add(Duplex.Horizontal);
            // Items were just cleared, so SelectedItem is null here and Dplx is always selected.
            zcbDuplex.SelectedItem = zcbDuplex.SelectedItem == null ? Dplx : (Duplex)zcbDuplex.SelectedItem;
            zcbDuplex.Protected = false;
        }
    }

    private void btDelete_Click(object sender, System.EventArgs e)
    {
        if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie diese Druckparameter wirklich löschen?"), Sprachtools.Translate("Löschen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            // Deletes only the standard row. A quick row is never removed here.
            dbConn.DeleteMultipleRows("druckerparam", "FormularID=" + rdh.FormID + " AND UserID=" + user.ID + sql2 + " AND bQuick=0");
            // Only the database row is removed, and pp_curr is unchanged. ckbQuick_CheckedChanged
            // enables the button again only when a count finds a standard row.
            btDelete.Enabled = false;
        }
    }

    private void btEinstellungen_Click(object sender, System.EventArgs e)
    {
        using (PrintDialog pd = new PrintDialog())
        {
            pd.Document = printDocument1;
            pd.ShowHelp = true;
            pd.PrinterSettings = ps_curr;

            printDocument1.DefaultPageSettings = ps_curr.DefaultPageSettings;
            // Values are taken over only if the printer chosen in the system dialog is still the
            // one selected in the combo box.
            if (pd.ShowDialog(this) == DialogResult.OK && (string)cbPrinters.SelectedItem == ps_curr.PrinterName)
            {
                // The dialog's choices are read back from printDocument1, copied into both pp_curr
                // and ps_curr, and then shown in the page tab controls.
                PrinterSettings ps = printDocument1.PrinterSettings;
                PageSettings pags = printDocument1.DefaultPageSettings;

                pp_curr.Papierquelle = pags.PaperSource.SourceName;
                pp_curr.Papiername = pags.PaperSize.PaperName;
                pp_curr.Dateidruck = ps.PrintToFile;
                pp_curr.Dplx = ps.Duplex;

                ps_curr.DefaultPageSettings.PaperSource = pags.PaperSource;
                ps_curr.DefaultPageSettings.PaperSize = pags.PaperSize;
                ps_curr.PrintToFile = pp_curr.Dateidruck;
                ps_curr.Duplex = pp_curr.Dplx;

                comboPaperSource.SelectedItem = pp_curr.Papierquelle;
                comboPaperSize.SelectedItem = pp_curr.Papiername;
                ckbAusgabeDatei.Checked = pp_curr.Dateidruck;
                // Rebuilds the duplex list with the dialog's choice, which becomes Simplex for a
                // printer without duplex.
                InitDuplex(pp_curr.Dplx);
            }
        }
    }

    /// <summary>
    /// The print-key action is stored per user, independent of the form, and only when it changed.
    /// </summary>
    private void btOK_Click(object sender, System.EventArgs e)
    {
        if (cbF9Key.SelectedIndex != idxF9)
        {
            User.Current.SetIntValue(typeof(Formularansicht2), "def_F9_Druckaktion", cbF9Key.SelectedIndex);
        }
        // If ApplyData fails, the dialog closes as Cancel, so the holder keeps its parameters and
        // the partly filled working copy is dropped.
        if (ApplyData())
        {
            // From here on, the public and working references point to the same objects. Any
            // further edit in this dialog instance would change the published parameters as well.
            ps_public = ps_curr;
            pp_public = pp_curr;
            // The public parameters point at the same settings object that was just published.
            pp_public.PrtSet = ps_public; // für Kompatibilität
            Printers2.SetPrinterSettings(ps_public.PrinterName, ps_public);
            rdh.PP = pp_public;
        }
        else
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

    }

    public bool Fehler = false;

    private void btSave_Click(object sender, System.EventArgs e)
    {
        // Stays 0 when the user declines to take over another quick variant, so the row is then
        // saved as a standard row even though quick is checked.
        int iQuick = 0;
        try
        {
            //daten in db speichern

            //"Standard" - Params
            string sql = "SELECT DruckerParamID FROM druckerparam WHERE FormularID=" + rdh.FormID + " AND UserID=" + user.ID + sql2;
            if (ckbQuick.Checked)
            {
                // With quick checked, bQuick is not filtered, so an existing quick row is
                // preferred over a standard row for the same form and user.
                sql += " ORDER BY bQuick DESC";
            }
            else
            {
                // Without quick, only the standard row (bQuick=0) is updated, so a quick row is
                // never overwritten by a standard save.
                sql += " AND bQuick=0";
            }
            // ischonda holds the row to update, or null when nothing matches, in which case a new
            // row is inserted below.
            string ischonda = dbConn.gettext(sql);

            // The quick lookup compares FormularID under the mask 0x7FFFFC00, which clears the
            // lowest ten bits and the sign bit. For FormID 2049, any row with FormularID 2048 to
            // 3071 counts, still filtered by user and parameter name.
            if (ckbQuick.Checked)
            {
                //prüfe, ob schon "Quick"-Params vorhanden sind
                string isQuickExist = dbConn.gettext("SELECT DruckerParamID FROM druckerparam WHERE (FormularID & " + 0x7FFFFC00 + ")=" + (rdh.FormID & 0x7FFFFC00) + " AND UserID=" + user.ID + sql2 + " AND bQuick=1");

                // A null result means no quick row exists yet. If the quick row found is the row
                // being updated, it is reused without asking.
                if (isQuickExist == null || isQuickExist == ischonda)
                {
                    iQuick = 1;

                }
                else
                {
                    if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es existiert bereits eine Formularvariante für den Schnelldruck.\nMöchten sie stattdessen diese Variante übernehmen?"), Sprachtools.Translate(" Speichern"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Answering Yes turns the other variant into a standard row before this
                        // one is saved as the quick variant.
                        dbConn.UpdateValues("druckerparam", "DruckerParamID=" + isQuickExist, new Parameter("bQuick", 0));
                        iQuick = 1;
                    }
                }
            }
            // Both branches write the values straight from the controls, not from pp_curr, so Save
            // does not depend on OK. Only the insert sets the key columns FormularID and UserID.
            if (ischonda == null)
            {

                //noch keine Einrichtung vorhanden - also INSERT-Befehl
                dbConn.InsertValues("druckerparam",
                    new Parameter("FormularID", rdh.FormID),
                    new Parameter("UserID", User.Current.ID),
                    new Parameter("aDruckerName", cbPrinters.Text),
                    new Parameter("aPapierQuelle", comboPaperSource.Text),
                    new Parameter("aPapierName", comboPaperSize.Text),
                    new Parameter("aParamName", this.paramName),
                    new Parameter("bSortierung", ckbSortieren.Checked ? 1 : 0),
                    new Parameter("Kopien", dtbKopien.Value),
                    new Parameter("eDuplex", zcbDuplex.SelectedIndex),
                    new Parameter("bCustomFormat", ckbCustomFormat.Checked ? 1 : 0),
                    new Parameter("bQuerformat", rbQuerfmt.Checked ? 1 : 0),
                    new Parameter("bQuick", iQuick),
                    new Parameter("RandOben", Convert.ToInt32(dtbOben.Value * 10m)),
                    new Parameter("RandUnten", Convert.ToInt32(dtbUnten.Value * 10m)),
                    new Parameter("RandLinks", Convert.ToInt32(dtbLinks.Value * 10m)),
                    new Parameter("RandRechts", Convert.ToInt32(dtbRechts.Value * 10m)));
            }
            else
            {
                dbConn.UpdateValues("druckerparam", "DruckerParamID=" + ischonda,
                    new Parameter("aDruckerName", cbPrinters.Text),
                    new Parameter("aPapierQuelle", comboPaperSource.Text),
                    new Parameter("aPapierName", comboPaperSize.Text),
                    new Parameter("aParamName", this.paramName),
                    new Parameter("bSortierung", ckbSortieren.Checked ? 1 : 0),
                    new Parameter("Kopien", dtbKopien.Value),
                    new Parameter("eDuplex", zcbDuplex.SelectedIndex),
                    new Parameter("bCustomFormat", ckbCustomFormat.Checked ? 1 : 0),
                    new Parameter("bQuerformat", rbQuerfmt.Checked ? 1 : 0),
                    new Parameter("bQuick", iQuick),
                    new Parameter("RandOben", Convert.ToInt32(dtbOben.Value * 10m)),
                    new Parameter("RandUnten", Convert.ToInt32(dtbUnten.Value * 10m)),
                    new Parameter("RandLinks", Convert.ToInt32(dtbLinks.Value * 10m)),
                    new Parameter("RandRechts", Convert.ToInt32(dtbRechts.Value * 10m))
                    );
            }

            // Schnelldruck follows what was actually saved. A declined takeover leaves it false
            // and Delete enabled.
            pp_curr.Schnelldruck = iQuick == 1;
            this.btDelete.Enabled = !this.pp_curr.Schnelldruck;
            // Save stays disabled until IrgendwasWurdeGeändert sees the next change.
            btSave.Enabled = false;

        }
        catch (Exception ep)
        {
            // Database errors are only traced, and the buttons keep their previous state.
            System.Diagnostics.Trace.WriteLine(ep.Message, "FormEinrichtung");
        }
    }

    /// <summary>
    /// Runs on user clicks only, so the group's Enabled state follows the box whenever the user
    /// toggles it.
    /// </summary>
    private void cbCustomFormat_Click(object sender, EventArgs e)
    {
        gbCustomFormat.Enabled = ckbCustomFormat.Checked;
    }

    private void cbPrinters_SelectedIndexChanged(object sender, EventArgs e)
    {
        lbDruckerName.Text = cbPrinters.Text;


        // Switching printers replaces pp_curr with that printer's own parameters, so margins and
        // the custom format flag in the controls are no longer reflected in pp_curr until
        // ApplyData runs.
        PRINTER_PARAMS2? ppTemp = Printers2.GetPrinterParams(cbPrinters.Text);
        if (ppTemp == null)
        {
            // Without parameters for the chosen name, pp_curr and ps_curr still describe the
            // previous printer. OK is disabled and the red warning on the printer tab is shown.
            btOK.Enabled = false;
            lbDruckerNOTvalid.Visible = true;
            return;
        }
        pp_curr = ppTemp;

        // ps_curr becomes the new parameters' own PrtSet object, so changes made through ps_curr
        // also reach pp_curr.PrtSet.
        ps_curr = pp_curr.PrtSet;

        // Copies below 1 are shown as 1 to match dtbKopien's minimum of 1.
        dtbKopien.Value = Convert.ToDecimal(ps_curr.Copies < 1 ? 1 : ps_curr.Copies);
        ckbAusgabeDatei.Checked = ps_curr.PrintToFile;

        ckbSortieren.Checked = ps_curr.Collate;

        Printers2.Fill_PaperSource(pp_curr, comboPaperSource);

        Printers2.Fill_PaperSize(pp_curr, comboPaperSize);
        InitDuplex(pp_curr.Dplx);
        btOK.Enabled = true;
        lbDruckerNOTvalid.Visible = false;
    }

    private void ckbQuick_CheckedChanged(object sender, EventArgs e)
    {
        if (ckbQuick.Checked)
        {
            btDelete.Enabled = false;
            return;
        }

        String pIsex = "0";
        // Count of standard rows. Delete stays enabled only if at least one exists.
        pIsex = dbConn.gettext("SELECT Count(*)" +
            " FROM druckerparam WHERE FormularID=" + rdh.FormID + " AND UserID=" + user.ID + sql2 + " AND bQuick=0");
        // gettext returns the count as text, so it is compared with the string "0".
        btDelete.Enabled = pIsex != "0";
    }

    private void comboPaperSize_SelectedIndexChanged(object sender, EventArgs e)
    {
        CheckValid();
    }

    private void comboPaperSource_SelectedIndexChanged(object sender, EventArgs e)
    {
        CheckValid();
    }

    /// <summary>
    /// Copies the rounded copy count straight into ps_curr, without waiting for ApplyData.
    /// </summary>
    private void dtbKopien_Validated(object sender, EventArgs e)
    {
        ps_curr.Copies = Convert.ToInt16(dtbKopien.Value);
    }

    /// <summary>
    /// With KeyPreview on, the form sees Escape before the focused control and closes as Cancel
    /// without applying anything.
    /// </summary>
    private void FormularEinrichtung_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
#pragma warning disable IDE0059
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
#pragma warning restore IDE0059
            Close();
        }
    }

    /// <summary>
    /// Only turns Save on, and btSave_Click turns it off again after writing.
    /// </summary>
    private void IrgendwasWurdeGeändert(object? sender, EventArgs e)
    {
        btSave.Enabled = true;
    }

    /// <summary>
    /// Entering the printer tab applies the page tab values first, so the two tabs stay in step.
    /// </summary>
    private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 1 is the printer tab. The result is ignored, so on failure pp_curr keeps whatever
        // fields were copied before the exception.
        if (tabControl1.SelectedIndex == 1)
            ApplyData();
    }
    #endregion

    #region Instanzvariablen
    /// <summary>
    /// Print-key index loaded at startup and compared with the selection in btOK_Click.
    /// </summary>
    int idxF9;
    /// <summary>
    /// Copied from the holder and written unchanged into aParamName by Save.
    /// </summary>
    string paramName = null!;

    /// <summary>
    /// Set near the end of the constructor. Every druckerparam query appends it, so no handler that
    /// uses it may run earlier.
    /// </summary>
    string sql2 = null!;
    #endregion
}
