/*
 * Toolbar control that sits above a report viewer and drives it: paging, zoom, printer setup, and
 * output as PDF, Excel, report file, text, PDF with embedded XML, XML e-invoice or e-mail
 * attachment. Init attaches the viewer and subscribes to its events; the Document setter or
 * RefreshReport hands it a report holder; the viewer's loaded, last-page-known, navigate and zoom
 * events then keep the buttons, page box and zoom box in step. Button clicks and keyboard
 * shortcuts meet in toolStrip1_ItemClicked, which handles exports and zoom itself and passes
 * printing, loading, exit and warnings to the host through CR_TS_Click or CR_TB_Click. Zoom state
 * is shared by zoom, specZoomLevel and the combo box text, with bZoomChanging guarding writes.
 * Temporary attachment files gathered in löschlisteemail are deleted only by LöscheTempDateien.
 */
#nullable enable

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.CrystalReports.ViewerObjectModel;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using Daten;
using VerweisManager = Daten.VerweisManager;
using Daten.Basis.Dms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Misc;
using FormularModul.CRXI_R2;
using static FormularModul.Formularmasken;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using MapiSupport.SmtpMail;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.PDFA;
using IBeleg = WaWi.Belege.Interfaces.IBeleg;

namespace FormularModul
{
  /// <summary>
  /// The ICR_Toolbar members Location, Size, TabIndex and Name are implemented explicitly at the
  /// end of the class and pass straight through to the matching Control properties.
  /// </summary>
  public class ToolbarBase : UserControl, ICR_Toolbar, IDisposable, IToolbarBase
  {
    /// <summary>
    /// Runs once per type and looks up two private fields of the viewer classes by reflection for
    /// ReportDisposer. If a field is not found it stays null, and ReportDisposer then fails inside
    /// its own catch and returns false. Any exception thrown here is swallowed, so the type still
    /// loads.
    /// </summary>
    static ToolbarBase()
    {
      try
      {
        ToolbarBase.fiCRV = typeof (CrystalReportViewer).GetField("pageView", BindingFlags.Instance | BindingFlags.NonPublic);
        ToolbarBase.fiPages = typeof (ReportDocumentBase).GetField("pages", BindingFlags.Instance | BindingFlags.NonPublic);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Holds FormParam entries. ExportText scans it for the entry named "StuecklistenID" and casts
    /// that entry's val to int.
    /// </summary>
    private ArrayList docParams = new ArrayList();
    private WindowsControlLibrary.Belege.BelegTyp ursprungsbelegTyp;
    public ICrystalViewer crystalViewer;
    private EMailFormular email;
    /// <summary>
    /// SendMailTask replaces this with a one-entry dictionary. The key is the full path of the
    /// generated attachment and is read everywhere with First(). The value is always null in this
    /// class.
    /// </summary>
    private Dictionary<string, IEcoDmsDokument> emailPDF_Dateinamen = new Dictionary<string, IEcoDmsDokument>();
    /// <summary>
    /// Full paths of temporary attachment files, kept free of duplicates. SpeicherePDF,
    /// SendMailTask and LöschlistenAbgleich add to it, and LöscheTempDateien deletes the files and
    /// empties it.
    /// </summary>
    private List<string> löschlisteemail = new List<string>();
    private static FieldInfo fiCRV;
    private static FieldInfo fiPages;
    /// <summary>
    /// When false, the Document setter and RefreshReport open the report at 100 percent instead of
    /// the stored zoom.
    /// </summary>
    private bool bAutoZoom = true;
    private bool showExitButton = true;
    /// <summary>
    /// Set while code writes tsZoomComboBox.Text. This stops tsZoomComboBox_SelectedIndexChanged
    /// from reacting to a programmatic change and pushing a zoom back to the viewer.
    /// </summary>
    private bool bZoomChanging;
    private bool nurAnsichtMöglich;
    private bool elektronischeRechnungMöglich;
    private bool xRechnungExportMöglich;
    private int currentPage;
    private int lastPage;
    private string formCodes;
    /// <summary>
    /// -1 means a percentage zoom is active. 1 and 2 are the two special modes that
    /// crystalViewer_ZoomLevelChanged labels "Seitenbreite" and "Ganze Seite". The Zoom getter
    /// returns this value in preference to zoom whenever it is not -1.
    /// </summary>
    private short specZoomLevel = -1;
    private short zoom = 100;
    /// <summary>
    /// Indexed by the zoom combo box's SelectedIndex, so its order must match the items added in
    /// the constructor. For example, index 0 gives 1, index 1 gives 2, index 6 gives 100 and index
    /// 9 gives 25.
    /// </summary>
    private short[] zooms = new short[10]
    {
      1,
      2,
      400,
      300,
      200,
      150,
      100,
      75,
      50,
      25
    };
    private string xmlPDFName = "";
    private string xrechnungXMLName = "";
    private WindowsControlLibrary.Benutzerverwaltung.User user;
    private DbConnection dbConn;
    private ReportDocumentHolder RDH;
    private PrinterSettings printerset;
    private PRINTER_PARAMS2 pp2;
    private DateTime formDate;
    /// <summary>
    /// null! leaves the field null at start. The methods that read its members first check for
    /// null, and SendMailTask creates a header when none has been set.
    /// </summary>
    private ZephirMailMessage emailHeader = null!;
    internal IKernel kbase;
    private DmsOrdnerEnum dmsordner;
    private IBeleg beleg;
    private IEcoDmsDokument ecoDmsDokument;
    /// <summary>
    /// Set in the constructor only when the DMS client is active. When set, temporary attachments
    /// are written to its temp directory instead of the system temp path.
    /// </summary>
    private EcoDmsClient? dmsClient;
    private IContainer components;
    private SaveFileDialog saveFileDlg;
    private PrintDialog printDialog1;
    private ToolStrip toolStrip1;
    private ToolStripButton tsLoad;
    private ToolStripSeparator tsSeparator1;
    private ToolStripButton tsFirst;
    private ToolStripButton tsPrev;
    private ToolStripButton tsNext;
    private ToolStripButton tsLast;
    private ToolStripTextBox tsPageNrTextBox;
    private ToolStripLabel tsLastPageLabel;
    private ToolStripSeparator tsSeparator2;
    private ToolStripButton tsZoom;
    private ToolStripComboBox tsZoomComboBox;
    private ToolStripSeparator tsSeparator3;
    private ToolStripButton tsPagePrinterSetup;
    private ToolStripButton tsDrucken;
    private ToolStripButton tsFax;
    private ToolStripButton tsEmailPDF;
    private ToolStripSeparator tsSeparator4;
    private ToolStripButton tsExportPDF;
    private ToolStripButton tsExportXRechnung;
    private ToolStripButton tsExportXML;
    private ToolStripButton tsExportXLS;
    private ToolStripButton tsExportRPT;
    private ToolStripButton tsExportTXT;
    private ToolStripSeparator tsSeparator5;
    private ToolStripButton tsInfo;
    private ToolStripButton tsHelp;
    private ToolStripSeparator tsSeparator6;
    private ToolStripButton tsExit;
    private ToolStripButton tsWarnung;
    private ToolStripSeparator tsSeparator7;
    private Panel panel1;

    /// <summary>
    /// Re-raised from the viewer's ChangeFocus_EH by crystalViewer_ChangeFocus.
    /// </summary>
    public event FormularModul.CRXI_R2.ChangeFocus ChangeFocus;

    /// <summary>
    /// Raised at the end of crystalViewer_CR_Loaded, after the zoom box and page box have been
    /// synced to the viewer.
    /// </summary>
    public event EventHandler CR_Loaded2;

    /// <summary>
    /// Gets clicks as ToolBarButtonClickEventArgs. OnToolStripItemClick uses it only when
    /// CR_TS_Click has no subscriber.
    /// </summary>
    public event ToolBarButtonEventHandler CR_TB_Click;

    /// <summary>
    /// Gets the toolbar clicks this control does not handle itself, and takes precedence over
    /// CR_TB_Click.
    /// </summary>
    public event ToolStripItemClickedEventHandler CR_TS_Click;

    /// <summary>
    /// When no current user exists, the control stops right after InitializeComponent. It then has
    /// no zoom items, no translation, and no DMS client, and the warning button keeps the
    /// designer's visibility.
    /// </summary>
    public ToolbarBase()
    {
      this.InitializeComponent();
      if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
        return;
      // The order must match the zooms array. The two translated entries map to the special zoom
      // values 1 and 2, and the percentages map to their own numbers.
      this.tsZoomComboBox.Items.AddRange(new object[10]
      {
        Sprachtools.Translate("Seitenbreite"),
        Sprachtools.Translate("Ganze Seite"),
        "400%",
        "300%",
        "200%",
        "150%",
        "100%",
        "75%",
        "50%",
        "25%"
      });
      SprachtoolsHelper.ControlÜbersetzen(this);
      // The toolbar starts disabled until a report is assigned through Document or RefreshReport.
      this.SetCRToolbarStatus(0);
      this.formDate = DateTime.MinValue;
      // Current cannot be null here because of the early return above, so this always hides the
      // warning button and its separator.
      this.ShowWarningButton = WindowsControlLibrary.Benutzerverwaltung.User.Current == null;
      // Both e-invoice buttons stay hidden until ElektronischeRechnungMöglich turns them on.
      this.tsExportXML.Visible = false;
      this.tsExportXRechnung.Visible = false;
      if (!DmsManager.EcoDmsClientAktiv)
        return;
      this.dmsClient = DmsManager.Instanz.DmsClient as EcoDmsClient;
    }

    /// <summary>
    /// This XML is embedded into the report's PDF by ZugferdExporter. ExportZugferd,
    /// ExportXRechnung (when XRechnungXML is null) and SendMailTask all use it this way.
    /// </summary>
    public string XML { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ArrayList DocParams
    {
      get => this.docParams;
      set => this.docParams = value;
    }

    public bool WaWiSchnelldruck { get; set; } = true;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ZephirMailMessage EmailHeader
    {
      get => this.emailHeader;
      set => this.emailHeader = value;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DateTime FormDate
    {
      get => this.formDate;
      set => this.formDate = value;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Control Control => this;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PRINTER_PARAMS2? PP
    {
      // Forwards to the current report holder. Without a holder the getter returns null and the
      // setter does nothing.
      get => this.RDH?.PP;
      set
      {
        if (this.RDH == null)
          return;
        this.RDH.PP = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IKernel Kernel => this.kbase;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ReportDocumentHolder? Document
    {
      get => this.RDH;
      set
      {
        // The toolbar is disabled while the new report is handed to the viewer.
        // SetCRToolbarStatus(1) below enables it again.
        this.toolStrip1.Enabled = false;
        this.RDH = value;
        // With no viewer attached yet, the holder is only stored.
        if (this.crystalViewer != null)
          this.crystalViewer.ReportSource = value;
        if (this.RDH?.ReportDoc != null && this.crystalViewer.ReportSource != null)
        {
          // The report is displayed first, then marked changed and zoomed. The Zoom property is
          // used here, so an active special mode (1 or 2) is kept. With bAutoZoom off, the report
          // opens at 100 percent.
          this.crystalViewer.ViewReport();
          this.crystalViewer.DocChanged = true;
          this.crystalViewer.ZoomLevel = this.bAutoZoom ? this.Zoom : (short) 100;
          this.SetCRToolbarStatus(1);
        }
        else
        {
          this.toolStrip1.Enabled = true;
          this.SetCRToolbarStatus(0);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public WindowsControlLibrary.Benutzerverwaltung.User? User
    {
      get => this.user;
      set
      {
        // A null user leaves dbConn at its previous value. Only a non-null user replaces the
        // connection.
        this.user = value;
        if (this.user == null)
          return;
        this.dbConn = this.user.Datenbankverbindung;
      }
    }

    public WindowsControlLibrary.Belege.BelegTyp UrsprungsbelegTyp
    {
      get => this.ursprungsbelegTyp;
      set => this.ursprungsbelegTyp = value;
    }

    public DmsOrdnerEnum DmsOrdner
    {
      get => this.dmsordner;
      set => this.dmsordner = value;
    }

    public List<int> VorgängerbelegIds { get; set; }

    public List<int> FolgebelegIds { get; set; }

    public IBeleg Beleg
    {
      get => this.beleg;
      set => this.beleg = value;
    }

    public IEcoDmsDokument EcoDmsDokument
    {
      get => this.ecoDmsDokument;
      set => this.ecoDmsDokument = value;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Ausgedruckt { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AutoZoom
    {
      get => this.bAutoZoom;
      set => this.bAutoZoom = value;
    }

    private bool emailPDF_generiert { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ElektronischeRechnungMöglich
    {
      get => this.elektronischeRechnungMöglich;
      set
      {
        // Turning this on shows both e-invoice buttons. AktualisiereElektronischeRechnungButtons
        // then sets the e-mail tooltip. In this branch it only switches buttons on, so both stay
        // visible after this setter.
        this.elektronischeRechnungMöglich = value;
        this.tsExportXML.Visible = value;
        this.tsExportXRechnung.Visible = value;
        this.AktualisiereElektronischeRechnungButtons();
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool XRechnungMöglich
    {
      get => this.xRechnungExportMöglich;
      set
      {
        // SendMailTask reads this flag to choose between the XML attachment name and the PDF name,
        // and to choose the target path.
        this.xRechnungExportMöglich = value;
        this.AktualisiereElektronischeRechnungButtons();
      }
    }

    public bool EmailModalÖffnen { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool NurAnsichtMöglich
    {
      get => this.nurAnsichtMöglich;
      set
      {
        // Disables or enables every output button. SetCRToolbarStatus sets most of these buttons
        // again from its own rules, so a later status change overrides this setting.
        this.nurAnsichtMöglich = value;
        bool enabled = !value;
        this.tsDrucken.Enabled = enabled;
        this.tsEmailPDF.Enabled = enabled;
        this.tsExportPDF.Enabled = enabled;
        this.tsExportRPT.Enabled = enabled;
        this.tsExportTXT.Enabled = enabled;
        this.tsExportXLS.Enabled = enabled;
        this.tsExportXML.Enabled = enabled;
        this.tsExportXRechnung.Enabled = enabled;
        this.tsFax.Enabled = enabled;
      }
    }

    public bool ShowInfoButton
    {
      get => this.tsInfo.Visible;
      set => this.tsInfo.Visible = value;
    }

    public bool ShowLoadButton
    {
      get => this.tsLoad.Visible;
      set
      {
        // The load button and its separator are always shown or hidden together.
        this.tsLoad.Visible = value;
        this.tsSeparator1.Visible = value;
      }
    }

    public bool ShowExitButton
    {
      get => this.showExitButton;
      set
      {
        // Kept in its own field instead of reading tsExit.Visible, because OnVisibleChanged
        // compares the two to bring the button in line.
        this.showExitButton = value;
        this.tsExit.Visible = value;
        this.tsSeparator6.Visible = value;
      }
    }

    public bool ShowWarningButton
    {
      get => this.tsWarnung.Visible;
      set
      {
        this.tsWarnung.Visible = value;
        this.tsSeparator7.Visible = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int CurrentPage => this.currentPage;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int FormID
    {
      // Returns 0 when no holder is set. The setter builds a new holder that copies Typ,
      // ReportDoc, FileName and ParamName and takes the new ID through the constructor. It does
      // nothing when no holder exists.
      get => this.RDH?.FormID ?? 0;
      set
      {
        if (this.RDH == null)
          return;
        this.RDH = new ReportDocumentHolder(this.RDH.Typ, this.RDH.ReportDoc, this.RDH.FileName, this.RDH.ParamName, value);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Pages => this.lastPage;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object GenericEmailHeader
    {
      // The same object as EmailHeader, exposed as object.
      get => this.emailHeader;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal object ReportViewer => this.crystalViewer;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public short Zoom
    {
      // An active special mode wins. For example, with specZoomLevel 2 and zoom 150, this returns
      // 2.
      get => this.specZoomLevel != -1 ? this.specZoomLevel : this.zoom;
      set
      {
        this.zoom = value;
        // Only 1, 2 and values from 25 to 400 are kept. Anything else becomes 100. For example,
        // 500 gives 100, 10 gives 100, and 2 stays 2.
        if (this.zoom != 1 && this.zoom != 2)
        {
          if (this.zoom < 25 || this.zoom > 400)
            this.zoom = 100;
        }
        this.crystalViewer.ZoomLevel = this.zoom;
        // Guards the text write so the combo box's change handler does not send the zoom to the
        // viewer a second time.
        this.bZoomChanging = true;
        this.tsZoomComboBox.Text = this.zoom.ToString() + "%";
        Trace.WriteLine("SET zoomCBX (1)");
        this.bZoomChanging = false;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string FormCodes
    {
      get => this.formCodes;
      set => this.formCodes = value;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Parameter
    {
      // Returns an empty string when no holder is set. The setter is ignored in that case.
      get => this.RDH?.ParamName ?? "";
      set
      {
        if (this.RDH == null)
          return;
        this.RDH.ParamName = value;
      }
    }

    public int UrsprungsbelegID { get; set; }

    public string PDFPfad { get; set; }

    public string XMLPDFName
    {
      get => this.xmlPDFName;
      set
      {
        // A null value is stored as "" so the EndsWith checks in
        // AktualisiereElektronischeRechnungButtons and SendMailTask cannot fail on null.
        this.xmlPDFName = value ?? "";
        this.AktualisiereElektronischeRechnungButtons();
      }
    }

    public string? XRechnungXML { get; set; }

    public string XRechnungXMLName
    {
      get => this.xrechnungXMLName;
      set
      {
        // Same null-to-empty rule as XMLPDFName. Whether this name ends in ".xml" decides whether
        // the XRechnung button is shown and whether SendMailTask writes raw XML.
        this.xrechnungXMLName = value ?? "";
        this.AktualisiereElektronischeRechnungButtons();
      }
    }

    /// <summary>
    /// When set, this is the export dialog's starting folder. ExportXRechnung and ExportZugferd
    /// first report if the folder does not exist.
    /// </summary>
    public string DokPfadERechnungExport { get; set; } = "";

    public bool XRechnungAlsEmailVerwenden { get; set; }

    public bool IstXRechnungBeimKundenAktiviert { get; set; }

    public string? LeitwegID { get; set; }

    /// <summary>
    /// Only keeps the four paging buttons in step for multi-page reports; single-page reports keep
    /// the state set by crystalViewer_LastPageKnown. Example with 5 pages, going from 1 to 2: First
    /// and Prev are enabled, and since 2 is not the last page the method returns. Going from 4 to 5
    /// disables Next and Last.
    /// </summary>
    protected void CRV_Navigate(int CurrentPageNumber, int NewPageNumber)
    {
      if (this.lastPage <= 1)
        return;
      if (CurrentPageNumber == 1)
      {
        this.tsFirst.Enabled = true;
        this.tsPrev.Enabled = true;
      }
      if (CurrentPageNumber == this.lastPage)
      {
        this.tsNext.Enabled = true;
        this.tsLast.Enabled = true;
      }
      if (NewPageNumber == 1)
      {
        this.tsFirst.Enabled = false;
        this.tsPrev.Enabled = false;
      }
      if (NewPageNumber != this.lastPage)
        return;
      this.tsNext.Enabled = false;
      this.tsLast.Enabled = false;
    }

    /// <summary>
    /// These Do_ methods run the same dispatcher as real button clicks. Printing goes on to the
    /// host events, fax first passes FaxValidierung, and printer setup opens SeiteEinrichten.
    /// </summary>
    public void Do_EMailPDF()
    {
      this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsEmailPDF));
    }

    public void Do_Fax()
    {
      this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsFax));
    }

    public void Do_Print()
    {
      this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsDrucken));
    }

    public void Do_PrintSetup()
    {
      this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsPagePrinterSetup));
    }

    public void ExportCrystalRPT()
    {
      // The name left over from the previous dialog use is given the ".rpt" extension, with
      // invalid characters replaced.
      this.saveFileDlg.FileName = ToolbarBase.CleanFileName(this.saveFileDlg.FileName, ".rpt");
      this.saveFileDlg.Filter = "Crystal Reports (*.rpt)|*.rpt";
      if (this.saveFileDlg.ShowDialog(this) != DialogResult.OK)
        return;
      try
      {
        string path = this.saveFileDlg.FileName;
        if (!path.EndsWith(".rpt"))
          path += ".rpt";
        // Loads the stored form bytes for the current FormID from the kernel cache, decompresses
        // them, and writes the result to disk unchanged. If either step returns null, a translated
        // exception is raised and reported through SendeAusnahme like any other failure, including
        // a missing holder.
        byte[] sourceData = this.kbase.LoadDataFromCacheEx(this.RDH.FormID);
        if (sourceData != null)
        {
          byte[] numArray = this.kbase.LoadFormularDataFromArray(sourceData);
          if (numArray != null)
          {
            MemoryStream memoryStream = new MemoryStream(numArray);
            FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            memoryStream.WriteTo(fileStream);
            fileStream.Close();
            memoryStream.Close();
          }
          else
            throw new Exception(Sprachtools.Translate("Das Formular konnte nicht dekomprimiert werden."));
        }
        else
          throw new Exception(Sprachtools.Translate("Das Formular konnte nicht geladen werden."));
      }
      catch (Exception ex)
      {
        VerweisManager.SendeAusnahme(ex);
      }
    }

    /// <summary>
    /// Does nothing while an e-mail window is open, because its attachments come from this list.
    /// The list then stays intact for a later call.
    /// </summary>
    public void LöscheTempDateien()
    {
      if (MdiHelper.CheckFormularInstance(typeof (EMailFormular), false, Sprachtools.Translate("E-Mail versenden")) is EMailFormular)
        return;
      foreach (string str in this.löschlisteemail)
      {
        // Delete failures are ignored. The list is cleared anyway, so a file that could not be
        // deleted is not retried.
        try
        {
          File.Delete(str);
        }
        catch
        {
        }
      }
      this.löschlisteemail.Clear();
    }

    /// <summary>
    /// Writes the report as a PDF named after the e-mail subject and returns its path with a null
    /// document. Example without a DMS client: subject "Rechnung 4711" gives the temp path plus
    /// "Rechnung 4711", sanitized, plus ".pdf". With no header, the default pair with a null key is
    /// returned and nothing is exported.
    /// </summary>
    public KeyValuePair<string, IEcoDmsDokument> SpeicherePDF()
    {
      KeyValuePair<string, IEcoDmsDokument> keyValuePair = new KeyValuePair<string, IEcoDmsDokument>();
      if (this.emailHeader != null)
      {
        string str = this.dmsClient != null ? Path.Combine(this.dmsClient.TempVerzeichnispfad, this.emailHeader.Betreff.Trim()) : Path.GetTempPath() + this.emailHeader.Betreff.Trim();
        if (!this.löschlisteemail.Contains(str + ".pdf"))
          this.löschlisteemail.Add(str + ".pdf");
        keyValuePair = new KeyValuePair<string, IEcoDmsDokument>(str, null);
      }
      try
      {
        // An empty subject leaves no file name, so the path is returned without exporting.
        if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(keyValuePair.Key)))
          return keyValuePair;
        keyValuePair = new KeyValuePair<string, IEcoDmsDokument>(FileSupport.GetValidFilename(keyValuePair.Key, '_'), null);
        if (!keyValuePair.Key.EndsWith(".pdf"))
          keyValuePair = new KeyValuePair<string, IEcoDmsDokument>(keyValuePair.Key + ".pdf", null);
        this.kbase.ExportToDisk(this.RDH, ExportFormatType2.PortableDocFormat, keyValuePair.Key);
      }
      catch (Exception ex)
      {
        // Export errors are reported, but the path is still returned, so callers should check that
        // the file exists.
        VerweisManager.SendeAusnahme(ex);
      }
      return keyValuePair;
    }

    internal void ExportPDF()
    {
      string dateiname = "";
      // The e-mail subject is the preferred default name. Otherwise the name from the last dialog
      // use is kept.
      if (this.emailHeader != null)
        dateiname = this.emailHeader.Betreff.Trim();
      if (dateiname == "")
        dateiname = this.saveFileDlg.FileName;
      this.saveFileDlg.FileName = ToolbarBase.CleanFileName(dateiname, ".pdf");
      this.saveFileDlg.Filter = "Adobe Acrobat (*.pdf)|*.pdf";
      if (this.saveFileDlg.ShowDialog(this) != DialogResult.OK)
        return;
      try
      {
        // Invalid characters in the chosen name are replaced with '_' before ".pdf" is appended if
        // it is missing.
        string pfad = FileSupport.GetValidFilename(this.saveFileDlg.FileName, '_');
        if (!pfad.EndsWith(".pdf"))
          pfad += ".pdf";
        this.kbase.ExportToDisk(this.RDH, ExportFormatType2.PortableDocFormat, pfad);
      }
      catch (Exception ex)
      {
        VerweisManager.SendeAusnahme(ex);
      }
    }

    internal void ExportText()
    {
      this.saveFileDlg.FileName = ToolbarBase.CleanFileName(this.saveFileDlg.FileName, ".txt");
      this.saveFileDlg.Filter = "Text (*.txt)|*.txt";
      if (this.saveFileDlg.ShowDialog(this) != DialogResult.OK)
        return;
      try
      {
        // Only reports whose keywords are exactly "EXP_TXT_STKLST1" are written, even though
        // IsTextFormat enables the button for any "EXP_TXT_" keyword. The save dialog is shown
        // before this check.
        if (!(this.kbase.GetKeywordsInReport(this.RDH) == "EXP_TXT_STKLST1"))
          return;
        foreach (FormParam docParam in this.docParams)
        {
          // Only the first "StuecklistenID" parameter is used. Its value must be an int, because
          // it is unboxed with a cast.
          if (docParam.name == "StuecklistenID")
          {
            string filename = this.saveFileDlg.FileName;
            if (!filename.EndsWith(".txt"))
              filename += ".txt";
            this.Textexport_Stückliste(filename, (int) docParam.val);
            break;
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, including a failed write, is shown as a message box instead of being
        // rethrown.
        VerweisManager.SendeNachricht_OBSOLETE(ex.Message, Sprachtools.Translate("Fehler beim Speichern"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    public bool ExportToDisk(ExportFormatType FormatType, string FileName)
    {
      // The format is converted by its numeric value, so each ExportFormatType2 member must carry
      // the same number as the matching ExportFormatType member.
      return this.Kernel.ExportToDisk(this.RDH, (ExportFormatType2)Enum.ToObject(typeof(ExportFormatType2), FormatType), FileName);
    }

    public void ExportXLS()
    {
      this.saveFileDlg.FileName = ToolbarBase.CleanFileName(this.saveFileDlg.FileName, ".xls");
      this.saveFileDlg.Filter = "Microsoft Excel (*.xls)|*.xls";
      if (this.saveFileDlg.ShowDialog(this) != DialogResult.OK)
        return;
      try
      {
        string path = this.saveFileDlg.FileName;
        if (!path.EndsWith(".xls"))
          path += ".xls";
        this.kbase.ExportToDisk(this.RDH, ExportFormatType2.Excel, path);
      }
      catch (IOException ex)
      {
        VerweisManager.SendeAusnahme(ex);
      }
    }

    internal void ExportXRechnung()
    {
      // Warns when the configured e-invoice folder is missing. The same path is also used below as
      // the dialog's starting folder.
      if (!string.IsNullOrEmpty(this.DokPfadERechnungExport) && !Directory.Exists(this.DokPfadERechnungExport))
      {
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Verzeichnis '{0}' existiert nicht,\rbitte überprüfen Sie den Verzeichnispfad in der WaWi-Einrichtung oder im Nutzerprofil.", this.DokPfadERechnungExport), Sprachtools.Translate("Export abgebrochen"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      this.saveFileDlg.FileName = ToolbarBase.CleanFileName(this.XRechnungXMLName, ".xml");
      this.saveFileDlg.Filter = "XML Dateien (*.xml)|*.xml";
      if (!string.IsNullOrEmpty(this.DokPfadERechnungExport))
        this.saveFileDlg.InitialDirectory = this.DokPfadERechnungExport;
      // The Leitweg-ID check and the customer activation check apply only when no finished XML is
      // supplied. With XRechnungXML set, both are skipped.
      if (this.XRechnungXML == null && string.IsNullOrEmpty(this.LeitwegID))
      {
        VerweisManager.SendeNachricht(Sprachtools.Translate("Die Leitweg-ID darf bei XRechnung nicht leer sein"));
      }
      else if (this.XRechnungXML == null && !this.IstXRechnungBeimKundenAktiviert && !string.IsNullOrEmpty(this.LeitwegID))
      {
        VerweisManager.SendeNachricht(Sprachtools.Translate("XRechnung ist für diesen Kunden nicht aktiviert."));
      }
      else
      {
        if (this.saveFileDlg.ShowDialog(this) != DialogResult.OK)
          return;
        string path = FileSupport.GetValidFilename(this.saveFileDlg.FileName, '_');
        try
        {
          if (this.XRechnungXML != null)
          {
            // UTF8Encoding(false) writes the XML without a byte order mark.
            System.IO.File.WriteAllText(path, this.XRechnungXML, new UTF8Encoding(false));
          }
          else
          {
            ReportDocument reportDocument = this.kbase.GetReportDocument(this.RDH);
            if (reportDocument == null)
            {
              VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Reportdokument wurde nicht gefunden."), Sprachtools.Translate("Export abgebrochen"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
              return;
            }
            // Without finished XML, the report is rendered to a PDF stream, and ZugferdExporter
            // combines it with XML into the chosen file.
            Stream pdfStream = reportDocument.ExportToStream(ExportFormatType.PortableDocFormat);
            new ZugferdExporter(path, this.XML, pdfStream).Exportieren();
          }
        }
        catch (IOException)
        {
          VerweisManager.SendeNachricht(Sprachtools.Translate("Die Datei {0} konnte nicht gespeichert werden, da Sie bereits geöffnet ist.\nBitte schließen Sie die Datei und versuchen Sie es erneut.", path), Sprachtools.Translate("Datei gesperrt"), Daten.MessageType.Warning, Daten.MessageOptions.Ok);
        }
        catch (Exception ex)
        {
          VerweisManager.SendeNachricht(Sprachtools.Translate("Beim Exportieren ist ein Fehler aufgetreten:\n") + ex.Message, Sprachtools.Translate("Fehler"), Daten.MessageType.Error, Daten.MessageOptions.Ok);
        }
      }
    }

    internal void ExportZugferd()
    {
      if (!string.IsNullOrEmpty(this.DokPfadERechnungExport) && !Directory.Exists(this.DokPfadERechnungExport))
      {
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Verzeichnis '{0}' existiert nicht,\rbitte überprüfen Sie den Verzeichnispfad in der WaWi-Einrichtung oder im Nutzerprofil.", this.DokPfadERechnungExport), Sprachtools.Translate("Export abgebrochen"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      // The report document is checked before the dialog, so no save dialog appears when it is
      // missing.
      ReportDocument reportDocument = this.kbase.GetReportDocument(this.RDH);
      if (reportDocument == null)
      {
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Reportdokument wurde nicht gefunden."), Sprachtools.Translate("Export abgebrochen"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return;
      }
      this.saveFileDlg.FileName = ToolbarBase.CleanFileName(this.XMLPDFName, ".pdf");
      this.saveFileDlg.Filter = "Adobe Acrobat (*.pdf)|*.pdf";
      if (!string.IsNullOrEmpty(this.DokPfadERechnungExport))
        this.saveFileDlg.InitialDirectory = this.DokPfadERechnungExport;
      if (this.saveFileDlg.ShowDialog(this) != DialogResult.OK)
        return;
      // The chosen name is sanitized and given ".pdf" when the user typed no extension.
      string path = FileSupport.GetValidFilename(this.saveFileDlg.FileName, '_');
      if (!path.EndsWith(".pdf"))
        path += ".pdf";
      try
      {
        Stream pdfStream = reportDocument.ExportToStream(ExportFormatType.PortableDocFormat);
        new ZugferdExporter(path, this.XML, pdfStream).Exportieren();
      }
      catch (IOException)
      {
        VerweisManager.SendeNachricht(Sprachtools.Translate("Die Datei {0} konnte nicht gespeichert werden, da Sie bereits geöffnet ist.\nBitte schließen Sie die Datei und versuchen Sie es erneut.", path), Sprachtools.Translate("Datei gesperrt"), Daten.MessageType.Warning, Daten.MessageOptions.Ok);
      }
      catch (Exception ex)
      {
        VerweisManager.SendeNachricht(Sprachtools.Translate("Beim Exportieren ist ein Fehler aufgetreten:\n") + ex.Message, Sprachtools.Translate("Fehler"), Daten.MessageType.Error, Daten.MessageOptions.Ok);
      }
    }

    public bool FaxValidierung()
    {
      // Reads the fax printer name from the current user's configuration. This throws if
      // User.Current is null.
      string faxdrucker = WindowsControlLibrary.Benutzerverwaltung.User.Current.Konfig.Faxdrucker.Trim();
      if (string.IsNullOrEmpty(faxdrucker))
      {
        VerweisManager.SendeNachricht(Sprachtools.Translate("Es wurde noch kein Faxdrucker eingerichtet.\r\r(Datei\\Administration\\Zephir Einrichtung: System: Faxdrucker)"), Sprachtools.Translate("Dokument faxen"), Daten.MessageType.Warning, Daten.MessageOptions.Ok);
        return false;
      }
      // An empty name and a printer whose settings cannot be loaded both produce a warning and
      // false. Only a resolvable printer returns true.
      if (Printers2.GetPrinterSettings(faxdrucker) != null)
        return true;
      VerweisManager.SendeNachricht(Sprachtools.Translate("Der Faxdrucker ({0}) konnte nicht initialisiert werden.", faxdrucker), Sprachtools.Translate("Dokument faxen"), Daten.MessageType.Warning, Daten.MessageOptions.Ok);
      return false;
    }

    public bool Init(Control RptViewer, IKernel Kernel)
    {
      // Any control that does not implement ICrystalViewer is rejected with false, and no state
      // changes.
      this.crystalViewer = RptViewer as ICrystalViewer;
      if (this.crystalViewer == null)
        return false;
      this.kbase = Kernel;
      RptViewer.Visible = true;
      RptViewer.Dock = DockStyle.Fill;
      this.SetCRToolbarStatus(0);
      // These subscriptions are what keep the page box, page buttons and zoom box in step after a
      // report loads.
      this.crystalViewer.CR_Loaded += new EventHandler(this.crystalViewer_CR_Loaded);
      this.crystalViewer.Navigate_EH += new CRViewerEvents_Navigate(this.crystalViewer_Navigate);
      this.crystalViewer.ChangeFocus_EH += new FormularModul.CRXI_R2.ChangeFocus(this.crystalViewer_ChangeFocus);
      this.crystalViewer.LastPageKnown_EH += new CRViewerEvents_LastPageKnown(this.crystalViewer_LastPageKnown);
      this.crystalViewer.ZoomLevelChanged_EH += new CRViewerEvents_ZoomLevelChanged(this.crystalViewer_ZoomLevelChanged);
      this.SuspendLayout();
      this.Controls.Add(RptViewer);
      // Index 0 puts the viewer at the front of the z-order, so it is docked last. Its Fill then
      // takes only the space left by the toolbar, which a ToolStrip docks at the top by default.
      this.Controls.SetChildIndex(RptViewer, 0);
      this.ResumeLayout(false);
      return true;
    }

    private void InitPrinterSettingsExx()
    {
      // Saved printer parameters are used when they name a printer and WinToCR accepts them.
      // Otherwise default system settings are created and filled from the report via CRToWin.
      this.pp2 = this.kbase.LoadPrinterParams(this.RDH, false);
      if (this.pp2.Druckername != "" && this.kbase.WinToCR(this.RDH, this.pp2))
        return;
      this.printerset = new PrinterSettings();
      this.pp2 = new PRINTER_PARAMS2(this.printerset);
      // Falls back to the viewer's current source when no holder has been set.
      ReportDocumentHolder? document = this.RDH != null ? this.RDH : this.crystalViewer.ReportSource;
      if (document == null)
        return;
      this.kbase.CRToWin(document, out this.pp2);
    }

    private bool IsTextFormat()
    {
      // A missing kernel gives false. Otherwise any report keyword string starting with "EXP_TXT_"
      // counts as a text format.
      return this.kbase != null && this.kbase.GetKeywordsInReport(this.RDH).StartsWith("EXP_TXT_");
    }

    private void LöschlistenAbgleich()
    {
      // Copies the e-mail window's own temp file list into löschlisteemail without duplicates, so
      // LöscheTempDateien later removes those files as well.
      if (this.email == null || this.email.Löschlisteemail.Count <= 0)
        return;
      foreach (string str in this.email.Löschlisteemail)
      {
        if (!this.löschlisteemail.Contains(str))
          this.löschlisteemail.Add(str);
      }
    }

    /// <summary>
    /// Walks every section of a rendered page. It disposes image bitmap streams and recurses into
    /// subreport pages before asking the page to clean up its content. A null page, which can come
    /// from a subreport, ends the recursion.
    /// </summary>
    private void PageObjectDisposer(PageObject PgObj)
    {
      if (PgObj == null)
        return;
      foreach (SectionInstance sectionInstance in PgObj.SectionInstances)
      {
        foreach (ReportObjectInstance reportObjectInstance in (IEnumerable) sectionInstance.ReportObjectInstances)
        {
          if (reportObjectInstance is ImageObjectInstance imageObjectInstance)
          {
            if (imageObjectInstance.bitmapStream != null)
            {
              imageObjectInstance.bitmapStream.Dispose();
              Trace.WriteLine("Bitmap::Dispose");
            }
          }
          else if (reportObjectInstance is SubreportObjectInstance subreportObjectInstance)
            this.PageObjectDisposer(subreportObjectInstance.SubreportPage);
        }
      }
      PgObj.CleanUpContent();
    }

    /// <summary>
    /// Re-renders the viewer's current source without reassigning it.
    /// </summary>
    public void RefreshReport() => this.crystalViewer.RefreshReport(false);

    public void RefreshReport(ReportDocument Value)
    {
    }

    public void RefreshReport(ReportDocumentHolder Value)
    {
      // Parameters are applied to the holder before it becomes the viewer's source, so the refresh
      // below runs with them.
      this.RDH = Value;
      if (this.RDH != null)
        this.kbase.SetParameter(false, this.RDH);
      this.crystalViewer.ReportSource = this.RDH;
      this.crystalViewer.RefreshReport(false);
      if (this.RDH != null)
      {
        this.crystalViewer.DocChanged = true;
        // Uses the zoom field, not the Zoom property, so an active special mode (1 or 2) is not
        // passed on here, unlike in the Document setter.
        this.crystalViewer.ZoomLevel = this.bAutoZoom ? this.zoom : (short) 100;
        this.SetCRToolbarStatus(1);
      }
      else
        this.SetCRToolbarStatus(0);
    }

    /// <summary>
    /// Releases the bitmap streams of all rendered pages of the .NET viewer's active main report.
    /// It returns false only when an exception occurs, and true when there is no viewer, cleanup is
    /// switched off, or everything succeeded.
    /// </summary>
    internal bool ReportDisposer(bool InklRV)
    {
      if (this.crystalViewer == null)
        return true;
      try
      {
        // A per-user registry value RPT_Disposer turns this cleanup on or off. A missing value
        // counts as "1". Any other value skips cleanup and reports success.
        using (Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
        {
          if (subKey.GetValue("RPT_Disposer", "1").ToString() != "1")
            return true;
        }
        // Assumes the .NET viewer wrapper. With any other viewer, the as cast yields null and the
        // resulting exception ends in the catch below.
        CrystalReportViewer crystalViewer = (this.crystalViewer as NETReportViewer).rflCrystalReportViewer;
        // Reaches the private pageView and pages fields through the FieldInfo objects from the
        // static constructor.
        ReportDocumentManager reportDocumentManager = ((CrystalDecisions.Windows.Forms.PageView) ToolbarBase.fiCRV.GetValue(crystalViewer)).ReportDocumentManager;
        if (reportDocumentManager == null)
          return true;
        ReportDocumentBase mainReportDocument = reportDocumentManager.GetMainReportDocument(reportDocumentManager.ActiveMainDocumentIndex);
        foreach (PageObject PgObj in ToolbarBase.fiPages.GetValue(mainReportDocument) as PageObjects)
          this.PageObjectDisposer(PgObj);
        // With InklRV the inner viewer control is disposed as well. SeiteEinrichten passes false
        // so the viewer stays usable.
        if (InklRV)
          crystalViewer.Dispose();
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message, nameof (ReportDisposer));
        return false;
      }
      Trace.WriteLine("-OK-", nameof (ReportDisposer));
      return true;
    }

    private void SeiteEinrichten()
    {
      if (this.RDH == null)
        return;
      // A holder without printer parameters gets empty ones. If no printer is named yet, the
      // kernel fills them in before the setup dialog reads them.
      if (this.RDH.PP == null)
        this.RDH.PP = new PRINTER_PARAMS2();
      if (this.RDH.PP.Druckername == "")
        this.kbase.InitPrinterSettings(this.RDH);
      using (FormularEinrichtung2 formularEinrichtung2 = new FormularEinrichtung2(this.RDH))
      {
        // When the setup dialog reports an error in its constructor, it is never shown.
        if (formularEinrichtung2.Fehler || formularEinrichtung2.ShowDialog(this) != DialogResult.OK)
          return;
        // The ActiveX viewer only needs the settings applied and a refresh. The .NET viewer first
        // drops its rendered pages, then the document is refreshed, parameters and printer
        // settings are applied again, and the source and zoom are reassigned.
        if (this.crystalViewer.ViewerType == CRViewerType.ActiveX)
        {
          this.kbase.WinToCR(this.RDH);
          this.crystalViewer.RefreshReport(false);
        }
        else
        {
          this.ReportDisposer(false);
          (this.RDH.ReportDoc as ReportDocument).Refresh();
          this.kbase.SetParameter(false, this.RDH);
          this.kbase.WinToCR(this.RDH);
          this.crystalViewer.ReportSource = this.RDH;
          this.crystalViewer.ZoomLevel = this.zoom;
        }
      }
    }

    /// <summary>
    /// A name ending in ".xml" (case-insensitive) marks the attachment as pure XRechnung XML.
    /// Example: XMLPDFName "RE-100" gives the PDF/A-3 tooltip and shows the embedded-XML button.
    /// </summary>
    private void AktualisiereElektronischeRechnungButtons()
    {
      if (this.elektronischeRechnungMöglich)
      {
        this.tsEmailPDF.ToolTipText = !this.XMLPDFName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? Sprachtools.Translate("E-Mail: PDF/A-3 - Strg+E") : Sprachtools.Translate("E-Mail: XRechnung/XML - Strg+E");
        if (!this.XMLPDFName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
          this.tsExportXML.Visible = true;
        // The XRechnung export button appears only when an XML file name is known.
        if (!this.XRechnungXMLName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
          return;
        this.tsExportXRechnung.Visible = true;
      }
      else
      {
        this.tsExportXRechnung.Visible = false;
        this.tsExportXML.Visible = false;
      }
    }

    /// <summary>
    /// Always returns true, whatever SendMailTask achieved.
    /// </summary>
    public bool SendMail()
    {
      this.SendMailTask();
      return true;
    }

    /// <summary>
    /// Prepares the report as an e-mail attachment and sends it, either through an external MAPI
    /// program or through the internal e-mail window. Returns true when sending succeeded, or when
    /// the non-modal window was opened.
    /// </summary>
    public bool SendMailTask()
    {
      bool erfolg = false;
      try
      {
        // Only one non-modal e-mail window is kept per toolbar. A second request brings it to the
        // front and returns false.
        if (this.email != null)
        {
          if (!this.email.Modal)
          {
            this.email.WindowState = FormWindowState.Normal;
            this.email.BringToFront();
            return false;
          }
        }
        this.email = new EMailFormular(this.DmsOrdner, false, false);
        if (this.email == null)
        {
          VerweisManager.SendeNachricht(Sprachtools.Translate("Im aktuellen Benutzer sind keine E-Mail-Informationen hinterlegt. Bitte tragen Sie erst eine E-Mail-Adresse ein."));
          return false;
        }
        string pdfName = "zephir_av.pdf";
        string xmlName = "zephir_av.xml";
        // The window receives the document context (source document, DMS document, predecessor and
        // successor IDs) that the toolbar was given.
        this.email.Ursprungsbelegtyp = this.UrsprungsbelegTyp;
        this.email.UrsprungsbelegID = this.UrsprungsbelegID;
        this.email.EcoDmsDokument = this.EcoDmsDokument;
        this.email.Beleg = this.Beleg;
        this.email.VorgängerbelegIds = this.VorgängerbelegIds;
        this.email.FolgebelegIds = this.FolgebelegIds;
        // The attachment file is regenerated unless an earlier call produced it, it still exists,
        // and a header is set.
        if (!this.emailPDF_generiert || string.IsNullOrEmpty(Enumerable.First<string>(this.emailPDF_Dateinamen.Keys)) || !System.IO.File.Exists(Enumerable.First<string>(this.emailPDF_Dateinamen.Keys)) || this.emailHeader == null)
        {
          // Without an e-mail address on the current user, the window is closed and nothing is
          // generated.
          if (WindowsControlLibrary.Benutzerverwaltung.User.Current.EMail == null || (WindowsControlLibrary.Benutzerverwaltung.User.Current.EMail.Trim() == string.Empty))
          {
            VerweisManager.SendeNachricht(Sprachtools.Translate("Es wurde keine E-Mail-Adresse im Benutzer gefunden. Bitte tragen Sie unter Datei/Benutzer bei Ihrem Benutzer eine E-Mail-Adresse ein."));
            this.email.Close();
            this.email = null;
            return false;
          }
          if (this.emailHeader == null)
          {
            this.emailHeader = new ZephirMailMessage();
            this.emailHeader.TeilnehmerIndex = 4;
          }
          // When the header already lists attachments, the file name is taken from the XRechnung
          // name, the embedded-XML PDF name, or that list, in that order of preference. The
          // extension is appended when missing. Example: XMLPDFName "RE-100" gives "RE-100.pdf".
          // Otherwise the fixed default names above stay.
          if (this.emailHeader.AnhängeAsString() != "")
          {
            if (this.ElektronischeRechnungMöglich && this.XRechnungMöglich)
            {
              xmlName = this.XRechnungXMLName;
              if (!xmlName.EndsWith(".xml"))
                xmlName += ".xml";
            }
            else if (this.ElektronischeRechnungMöglich)
            {
              pdfName = this.XMLPDFName;
              if (!pdfName.EndsWith(".pdf"))
                pdfName += ".pdf";
            }
            else
            {
              pdfName = this.emailHeader.AnhängeAsString();
              if (!pdfName.EndsWith(".pdf"))
                pdfName += ".pdf";
            }
          }
          // The header's attachments are cleared here. The generated file reaches the window
          // through PDF_Anhang, or MAPI through SendDocuments.
          this.emailHeader.Anhänge = new List<WindowsControlLibrary.SmtpMail.MailAttachment>();
          Dictionary<string, IEcoDmsDokument> dictionary = new Dictionary<string, IEcoDmsDokument>();
          string anhangPfad;
          // The directory is the DMS temp directory when a DMS client exists, otherwise the system
          // temp path, which already ends with a separator. The XML name is used whenever
          // XRechnungMöglich is set.
          if (this.dmsClient != null && !this.XRechnungMöglich)
            anhangPfad = Path.Combine(this.dmsClient.TempVerzeichnispfad, pdfName);
          else if (this.dmsClient != null && this.XRechnungMöglich)
            anhangPfad = Path.Combine(this.dmsClient.TempVerzeichnispfad, xmlName);
          else if (this.XRechnungMöglich)
            anhangPfad = Path.GetTempPath() + xmlName;
          else
            anhangPfad = Path.GetTempPath() + pdfName;
          // Every generated attachment is registered for later deletion by LöscheTempDateien.
          if (!this.löschlisteemail.Contains(anhangPfad))
            this.löschlisteemail.Add(anhangPfad);
          dictionary.Add(anhangPfad, null);
          this.emailPDF_Dateinamen = dictionary;
          if (this.ElektronischeRechnungMöglich)
          {
            // A name ending in ".xml" means the finished XRechnungXML is written as is, without a
            // byte order mark. Otherwise a PDF with embedded XML is produced from the report.
            if (this.xrechnungXMLName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
              System.IO.File.WriteAllText(Enumerable.First<string>(this.emailPDF_Dateinamen.Keys), this.XRechnungXML, new UTF8Encoding(false));
            }
            else
            {
              ReportDocument reportDocument = this.kbase.GetReportDocument(this.RDH);
              if (reportDocument == null)
              {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Reportdokument wurde nicht gefunden."), Sprachtools.Translate("Export abgebrochen"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
              }
              Stream pdfStream = reportDocument.ExportToStream(ExportFormatType.PortableDocFormat);
              new ZugferdExporter(Enumerable.First<string>(this.emailPDF_Dateinamen.Keys), this.XML, pdfStream).Exportieren();
            }
          }
          else if (!this.kbase.ExportToDisk(this.crystalViewer.ReportSource, ExportFormatType2.PortableDocFormat, Enumerable.First<string>(this.emailPDF_Dateinamen.Keys)))
          {
            this.emailPDF_generiert = false;
            this.email.Close();
            this.email = null;
            return false;
          }
          this.emailPDF_generiert = true;
        }
        this.email.SetEMailHeader(this.emailHeader);
        WindowsControlLibrary.Benutzerverwaltung.User current = WindowsControlLibrary.Benutzerverwaltung.User.Current;
        // On the MAPI path a wait window is shown during logon. After logon the first attachment
        // path is sent and the session is logged off. The internal window is closed in every case.
        if (WindowsControlLibrary.Benutzerverwaltung.User.ExternerEMailClient == WindowsControlLibrary.Benutzerverwaltung.EmailClients.MAPI)
        {
          WindowsControlLibrary.SpecialControls.WarteWin_OBSOLETE warteWinObsolete = new WindowsControlLibrary.SpecialControls.WarteWin_OBSOLETE(Sprachtools.Translate("Anmeldung am ext. E-Mail Programm"), true);
          warteWinObsolete.progressBar1.Step = 5;
          ((Form) warteWinObsolete).Show();
          warteWinObsolete.Refresh();
          WindowsControlLibrary.SmtpMail.I_MAPI instance = WindowsControlLibrary.SmtpMail.MAPIFactory.Instance;
          if (instance != null)
          {
            try
            {
              erfolg = instance.Logon(current.SMTP_Username, current.SMTP_Password, this.Handle);
            }
            finally
            {
              // Closing must be allowed explicitly before Close can take effect, which is why the
              // finally block clears the flag.
              warteWinObsolete.BDenyClosing = false;
              warteWinObsolete.Close();
            }
            if (erfolg)
              erfolg = instance.SendDocuments(Enumerable.First<string>(this.emailPDF_Dateinamen.Keys));
            if (!erfolg)
            {
              VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das externe E-Mail-Programm meldete einen Fehler:\r\r{0}", instance.Error()), Sprachtools.Translate("E-Mail-Versand"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            instance.Logoff();
          }
          else
          {
            warteWinObsolete.BDenyClosing = false;
            warteWinObsolete.Close();
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Anmeldung ist fehlgeschlagen an das externe E-Mail-Programm."), Sprachtools.Translate("E-Mail-Versand"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
          }
          this.email.Close();
          this.LöschlistenAbgleich();
          this.email = null;
        }
        else
        {
          this.email.PDF_Anhang = this.emailPDF_Dateinamen;
          this.email.EmpfID = this.emailHeader.EmpfID;
          this.email.AusBelegGeöffnet = this.emailHeader.ausBelegGeöffnet;
          this.email.AnhängeAusDMSHinzufügen(0);
          // The window opens modally when the hosting form is an IPreviewForm that is modal, or
          // when EmailModalÖffnen is set. With neither WaWiSchnelldruck nor EmailModalÖffnen, it
          // is always modal. Otherwise it becomes an MDI child.
          if (this.WaWiSchnelldruck || this.EmailModalÖffnen)
          {
            Form form = this.FindForm();
            if (form != null && form is IPreviewForm && (form.Modal || this.EmailModalÖffnen))
            {
              erfolg = ((Form) this.email).ShowDialog(this) == DialogResult.OK;
              if (erfolg)
                this.Ausgedruckt = true;
              this.LöschlistenAbgleich();
              this.email = null;
            }
            else
            {
              // For the non-modal window, email_FormClosed later sets Ausgedruckt and merges the
              // delete list. This call already returns true.
              this.email.FormClosed += new FormClosedEventHandler(this.email_FormClosed);
              MdiHelper.AddChild(this.email);
              erfolg = true;
            }
          }
          else
          {
            erfolg = ((Form) this.email).ShowDialog(this) == DialogResult.OK;
            if (erfolg)
              this.Ausgedruckt = true;
            this.LöschlistenAbgleich();
            this.email = null;
          }
        }
      }
      catch (Exception ex)
      {
        // A window that never became visible is closed and released. A visible one stays open.
        VerweisManager.SendeAusnahme(ex, null, Sprachtools.S_Achtung);
        if (this.email != null && !this.email.Visible)
        {
          this.email.Close();
          this.email = null;
        }
        erfolg = false;
      }
      return erfolg;
    }

    public void SetCRToolbar_RptExport(bool Enabled) => this.tsExportRPT.Enabled = Enabled;

    /// <summary>
    /// Status 1 means a report is loaded and enables the view, output and paging controls. Status 0
    /// disables the whole strip. Any other non-zero value enables the strip and the report export
    /// but none of the loaded-only items, and -2 also enables loading. The panel is visible
    /// whenever the status is not 1.
    /// </summary>
    public void SetCRToolbarStatus(sbyte Status)
    {
      if (this.IsDisposed)
        return;
      bool flag = Status == 1;
      this.toolStrip1.Enabled = Status != 0;
      this.panel1.Visible = !flag;
      this.tsPageNrTextBox.Enabled = flag;
      this.tsLastPageLabel.Enabled = flag;
      this.tsZoomComboBox.Enabled = flag;
      this.tsZoom.Enabled = flag;
      this.tsEmailPDF.Enabled = flag;
      this.tsExportXRechnung.Enabled = flag;
      this.tsExportXML.Enabled = flag;
      this.tsExportPDF.Enabled = flag;
      this.tsExportXLS.Enabled = flag;
      this.tsExportRPT.Enabled = Status != 0;
      // Text export is offered only for reports whose keywords mark a text format.
      this.tsExportTXT.Enabled = flag && this.IsTextFormat();
      this.tsWarnung.Enabled = flag;
      this.tsInfo.Enabled = flag;
      this.tsHelp.Enabled = flag;
      this.tsExit.Enabled = flag;
      if (!flag)
      {
        this.tsFirst.Enabled = false;
        this.tsPrev.Enabled = false;
        this.tsNext.Enabled = false;
        this.tsLast.Enabled = false;
      }
      this.tsLoad.Enabled = flag || Status == -2;
      // The printer list is refreshed once if it is empty. When no printer is found after that,
      // setup, print and fax stay disabled even for a loaded report.
      if (Printers2.Count == 0)
        Printers2.RefreshPrinterList(null);
      if (Printers2.Count == 0)
      {
        this.tsPagePrinterSetup.Enabled = false;
        this.tsDrucken.Enabled = false;
        this.tsFax.Enabled = false;
      }
      else
      {
        this.tsPagePrinterSetup.Enabled = flag;
        this.tsDrucken.Enabled = flag;
        this.tsFax.Enabled = flag;
      }
    }

    public void SetFocus() => this.crystalViewer.SetFocus();

    /// <summary>
    /// Sets the holder for exports without touching the viewer or the toolbar state.
    /// </summary>
    public void SetRDH4Export(ReportDocumentHolder Value) => this.RDH = Value;

    /// <summary>
    /// Writes a fixed-width, 71-column text protocol of a Stückliste. The header comes from the
    /// Stuecklisten row, followed by one line per printable position and its serial or batch lines,
    /// and a closing rule. The file is overwritten and encoded with the system default code page.
    /// </summary>
    private void Textexport_Stückliste(string Filename, int ID)
    {
      DbConnection current = DbConnection.Current;
      // Columns 0, 1 and 2 of this row are the article number, description and date. Indexing them
      // assumes the ID exists.
      IList singleRowRaw = current.getSingleRow_Raw("SELECT aNummer,aBezeichnung,dateDatum FROM Stuecklisten WHERE StuecklistenID=" + ID.ToString(), Array.Empty<DatabaseLibrary.Parameter>());
      ZephirDataTable positionen = new ZephirDataTable(current, "SELECT Art,aBezeichnung,fpMenge,pe.aBez,DSZ,Stklst_PosID,SerialChargenType FROM stklst_positionen sp LEFT JOIN ppseinheit pe ON sp.EinheitID=pe.EinheitID WHERE StuecklistenID=" + ID.ToString() + " ORDER BY Position");
      ZephirDataTable serienChargen = new ZephirDataTable(current, "SELECT StklstPosID,aSerial,aCharge FROM stklst_posobj WHERE StuecklistenID=" + ID.ToString() + " ORDER BY StklstPosID,ObjID");
      using (StreamWriter sw = new StreamWriter(Filename, false, Encoding.Default))
      {
        string leer = "";
        sw.Write("F E R T I G U N G S P R O T O K O L L (");
        sw.WriteLine(singleRowRaw[0].ToString() + ")");
        sw.WriteLine(WindowsControlLibrary.Mandanten.Mandant.Current.Firma1);
        sw.WriteLine("Datum: " + ((DateTime) singleRowRaw[2]).ToShortDateString());
        sw.WriteLine("Seite: 1");
        sw.WriteLine();
        sw.Write("Serienartikel: " + singleRowRaw[0].ToString());
        // Eighteen spaces separate the article number from its description.
        sw.WriteLine(leer.PadLeft(18, ' ') + singleRowRaw[1].ToString());
        sw.WriteLine();
        // The heading pads "Bezeichnung" so that "Menge" lines up with the quantity column below.
        // A rule of 71 dashes follows.
        sw.WriteLine("Bezeichnung" + leer.PadLeft(46, ' ') + "Menge  Einheit");
        sw.WriteLine(leer.PadLeft(71, '-'));
        IsoCode isoCode = WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode;
        StringBuilder stringBuilder = new StringBuilder();
        while (!positionen.EOF)
        {
          // The position type in column Art decides the output. Types 10 and 20 are article
          // positions, 30 is a text position, and all other types are skipped.
          switch (positionen.GetInt32(0))
          {
            case 10:
            case 20:
              // A position is written only when bit value 262144 is set in its DSZ column.
              if ((positionen.GetInt32(4) & 262144) != 0)
              {
                stringBuilder.Length = 0;
                stringBuilder.Append(positionen.GetString(1));
                // The description is cut or padded to exactly 56 characters. The quantity follows
                // with one decimal, right-aligned in 6 characters, then two spaces and the unit.
                // Example: "Schraube M4" plus 45 spaces, then "   2.5", then the unit.
                if (stringBuilder.Length >= 56)
                  stringBuilder.Length = 56;
                else
                  stringBuilder.Append(new string(' ', 56 - stringBuilder.Length));
                stringBuilder.Append(positionen.GetDecimal(2).ToString("F1").PadLeft(6, ' '));
                stringBuilder.Append("  ");
                // The unit column is read through ZJson for the current user's IsoCode.
                stringBuilder.Append(new ZJson(isoCode, positionen.GetString(3)).GetString());
                sw.WriteLine(stringBuilder.ToString());
                int serialChargenTyp = positionen.GetInt32(6);
                if (serialChargenTyp != 0)
                {
                  int posId = positionen.GetInt32(5);
                  // Locate moves to the first serial or batch row of this position. The query's
                  // ORDER BY StklstPosID keeps all rows of a position together, so the loops below
                  // stop at the first row of another position.
                  if (serienChargen.Locate("StklstPosID", posId.ToString()))
                  {
                    // When both bit groups (mask 3 and mask 48) are set, each row gets its own
                    // line with batch and serial number, for example "C/N: L12 / S/N: 0815".
                    if ((serialChargenTyp & 3) != 0 && (serialChargenTyp & 48) != 0)
                    {
                      while (!serienChargen.EOF && serienChargen.GetInt32(0) == posId)
                      {
                        stringBuilder.Length = 0;
                        stringBuilder.Append("C/N: ");
                        stringBuilder.Append(serienChargen.GetString(2));
                        stringBuilder.Append(" / ");
                        stringBuilder.Append("S/N: ");
                        stringBuilder.Append(serienChargen.GetString(1));
                        sw.WriteLine(stringBuilder.ToString());
                        serienChargen.Next();
                      }
                    }
                    else if ((serialChargenTyp & 3) != 0)
                    {
                      stringBuilder.Length = 0;
                      for (; !serienChargen.EOF && serienChargen.GetInt32(0) == posId; serienChargen.Next())
                      {
                        stringBuilder.Append(serienChargen.GetString(1));
                        stringBuilder.Append(',');
                      }
                      // The trailing comma is removed before the prefix is inserted. For example,
                      // serials A and B give "S/N: A,B".
                      if (stringBuilder.Length > 0)
                        --stringBuilder.Length;
                      stringBuilder.Insert(0, "S/N: ");
                      sw.WriteLine(stringBuilder.ToString());
                    }
                    else if ((serialChargenTyp & 48) != 0)
                    {
                      stringBuilder.Length = 0;
                      for (; !serienChargen.EOF && serienChargen.GetInt32(0) == posId; serienChargen.Next())
                      {
                        stringBuilder.Append(serienChargen.GetString(2));
                        stringBuilder.Append(',');
                      }
                      if (stringBuilder.Length > 0)
                        --stringBuilder.Length;
                      stringBuilder.Insert(0, "C/N: ");
                      sw.WriteLine(stringBuilder.ToString());
                    }
                  }
                }
              }
              break;
            case 30:
              // Only text positions starting with one of these three prefixes are written, each
              // cut to 71 characters to fit the line width.
              string positionsText = positionen.GetString(1);
              if (positionsText.StartsWith("S/N:") || positionsText.StartsWith("Lizenznummer:") || positionsText.StartsWith("MAC-Adresse:"))
              {
                if (positionsText.Length > 71)
                  positionsText = positionsText.Substring(0, 71);
                sw.WriteLine(positionsText);
              }
              break;
          }
          positionen.Next();
        }
        // A rule of 71 '=' characters closes the protocol.
        sw.WriteLine(leer.PadLeft(71, '='));
      }
    }

    private void crystalReportViewer1_Error(object source, CrystalDecisions.Windows.Forms.ExceptionEventArgs e)
    {
    }

    private void crystalViewer_ChangeFocus(EventArgs e)
    {
      Trace.WriteLine(nameof (crystalViewer_ChangeFocus), "€vent");
      if (this.ChangeFocus == null)
        return;
      this.ChangeFocus(e);
    }

    private void crystalViewer_CR_Loaded(object sender, EventArgs e)
    {
      Trace.WriteLine("CR_Loaded Event", "€vent");
      // The load time is measured from the kernel's StartTick. The "0.0##" format keeps one to
      // three decimals, for example 2.5 gives "2.5" and 0.25 gives "0.25".
      TimeSpan timeSpan = DateTime.Now.Subtract(this.kbase.StartTick);
      string message = Sprachtools.Translate("Formular-Ladezeit = ") + timeSpan.TotalSeconds.ToString("0.0##");
      Trace.WriteLine(message);
      Log.Logger(string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff} [CR_Loaded ({1})]", DateTime.Now, message), true);
      short zoomLevel = this.crystalViewer.ZoomLevel;
      // Passing the same value as old and new zoom syncs the zoom box without writing the
      // zoom-change trace line.
      this.crystalViewer_ZoomLevelChanged(new FormularModul.CRXI_R2.Zoom_EventArgs(zoomLevel, zoomLevel));
      this.tsPageNrTextBox.Text = this.crystalViewer.GetCurrentPageNumber().ToString();
      if (this.CR_Loaded2 == null)
        return;
      this.CR_Loaded2(this, e);
    }

    private void crystalViewer_LastPageKnown(EventArgs e)
    {
      Trace.WriteLine(nameof (crystalViewer_LastPageKnown), "€vent");
      // The viewer knows the page count only at this point, so paging buttons and the "/ n" label
      // are set here.
      this.lastPage = this.crystalViewer.GetLastPageNumber();
      if (this.lastPage == 0)
      {
        // An empty report gets status 0, and then the strip, exit, info and page setup are enabled
        // again so the user can still leave or change the page setup.
        this.SetCRToolbarStatus(0);
        this.toolStrip1.Enabled = true;
        this.tsExit.Enabled = true;
        this.tsInfo.Enabled = true;
        this.tsPagePrinterSetup.Enabled = true;
      }
      else
      {
        this.tsLastPageLabel.Text = "/ " + this.lastPage.ToString();
        if (this.lastPage > 1)
        {
          this.tsNext.Enabled = true;
          this.tsLast.Enabled = true;
        }
        else
        {
          this.tsNext.Enabled = false;
          this.tsLast.Enabled = false;
        }
        this.toolStrip1.Enabled = true;
        this.crystalViewer.Focus();
        if (this.crystalViewer.ViewerType == CRViewerType.dotNet)
        {
          // For the .NET viewer the zoom box is synced again, using 20 as the previous value.
          this.crystalViewer_ZoomLevelChanged(new FormularModul.CRXI_R2.Zoom_EventArgs(20, this.zoom));
          if (this.specZoomLevel != -1)
            this.specZoomLevel = (short) (this.specZoomLevel % 2 + 1);
        }
        Log.Logger(string.Format("{0:yyyy-MM-ddTHH:mm:ss.fff} [LastPageKnown ({1})]", DateTime.Now, this.lastPage), true);
      }
    }

    private void crystalViewer_Navigate(FormularModul.CRXI_R2.NavigateEventArgs e)
    {
      this.Cursor = Cursors.Default;
      Trace.WriteLine(nameof (crystalViewer_Navigate), "€vent");
      // Update repaints the strip at once. currentPage feeds the bounds checks of the paging
      // shortcuts in ProcessCmdKey.
      this.tsPageNrTextBox.Text = e.NewPageNumber.ToString();
      this.toolStrip1.Update();
      this.currentPage = e.NewPageNumber;
      this.CRV_Navigate(e.CurrentPageNumber, e.NewPageNumber);
    }

    /// <summary>
    /// Reflects a zoom change into the combo box text and into zoom and specZoomLevel. The flag
    /// around it keeps the combo box handler from sending the zoom back to the viewer.
    /// </summary>
    private void crystalViewer_ZoomLevelChanged(FormularModul.CRXI_R2.Zoom_EventArgs e)
    {
      this.Cursor = Cursors.Default;
      if (e.CurrentZoomFactor != e.NewZoomFactor)
        Trace.WriteLine("crystalViewer_ZoomLevelChanged " + e.NewZoomFactor.ToString(), "€vent");
      this.bZoomChanging = true;
      // The special branch applies when the new factor is 1 or 2, or when the viewer reports a
      // ZoomLevel2 other than -1.
      if (e.NewZoomFactor == 1 || e.NewZoomFactor == 2 || this.crystalViewer.ZoomLevel2 != -1 || this.crystalViewer.ZoomLevel2 != -1 && this.specZoomLevel != -1)
      {
        if (e.NewZoomFactor == 1 || e.NewZoomFactor == 2)
          this.specZoomLevel = Convert.ToInt16(e.NewZoomFactor);
        string str;
        // The label is picked from the new factor, the stored special mode, or the viewer's
        // ZoomLevel2. If none matches, a .NET viewer without a special mode shows the plain
        // percentage, and otherwise "? ? ?" is shown.
        if (e.NewZoomFactor == 1 || this.specZoomLevel == 1 || this.crystalViewer.ZoomLevel2 == 1)
          str = Sprachtools.Translate("Seitenbreite");
        else if (e.NewZoomFactor == 2 || this.specZoomLevel == 2 || this.crystalViewer.ZoomLevel2 == 2)
          str = Sprachtools.Translate("Ganze Seite");
        else if (this.specZoomLevel == -1 && this.kbase.CRViewerType == CRViewerType.dotNet)
        {
          this.zoom = Convert.ToInt16(e.NewZoomFactor);
          str = this.zoom.ToString() + "%";
        }
        else
          str = "? ? ?";
        this.tsZoomComboBox.Text = str;
        Trace.WriteLine("SET zoomCBX (2) " + this.specZoomLevel.ToString() + " $ " + e.CurrentZoomFactor.ToString());
      }
      else
      {
        // A plain percentage ends any special mode and becomes the stored zoom, for example 75
        // gives "75%".
        this.specZoomLevel = -1;
        this.zoom = Convert.ToInt16(e.NewZoomFactor);
        this.tsZoomComboBox.Text = this.zoom.ToString() + "%";
        Trace.WriteLine("SET zoomCBX (3)");
      }
      this.bZoomChanging = false;
    }

    /// <summary>
    /// Runs only for the non-modal window. A null field means the modal or MAPI path already
    /// finished the work.
    /// </summary>
    private void email_FormClosed(object sender, FormClosedEventArgs e)
    {
      if (this.email == null)
        return;
      if (this.email.DialogResult == DialogResult.OK)
        this.Ausgedruckt = true;
      this.LöschlistenAbgleich();
      this.email = null;
    }

    protected virtual void OnToolBar_ButtonClick(ToolBarButtonClickEventArgs e)
    {
      if (this.CR_TB_Click == null)
        return;
      this.CR_TB_Click(this, e);
    }

    /// <summary>
    /// Passes a click on to the host. When only CR_TB_Click is subscribed, a synthetic
    /// ToolBarButton is named by replacing the item's "ts" prefix with "tb", for example tsDrucken
    /// becomes tbDrucken. The item name must therefore have at least two characters.
    /// </summary>
    protected virtual void OnToolStripItemClick(ToolStripItemClickedEventArgs e)
    {
      if (this.CR_TS_Click != null)
      {
        this.CR_TS_Click(this, e);
      }
      else
      {
        if (this.CR_TB_Click == null)
          return;
        string str = "tb" + e.ClickedItem.Name.Substring(2);
        this.CR_TB_Click(this, new ToolBarButtonClickEventArgs(new ToolBarButton()
        {
          Name = str,
          Tag = str
        }));
      }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      // Runs only when the control becomes visible, the exit button is visible, ShowExitButton is
      // false, and the host is not a Formularansicht2. It then hides the button and its separator
      // to match the flag.
      if (!this.Visible || !this.tsExit.Visible || this.ShowExitButton || this.FindForm() is Formularansicht2)
        return;
      this.ShowExitButton = false;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Escape goes straight to the host events and does not pass through the toolbar's own
      // dispatcher. Each shortcut below returns true even when its button is disabled, so the key
      // is not handled anywhere else.
      if (keyData == Keys.Escape)
      {
        this.OnToolStripItemClick(new ToolStripItemClickedEventArgs(this.tsExit));
        return true;
      }
      if (keyData == (Keys.E | Keys.Control))
      {
        if (this.tsEmailPDF.Enabled)
          this.Do_EMailPDF();
        return true;
      }
      if (keyData == (Keys.Home | Keys.Control))
      {
        if (this.currentPage > 1)
          this.crystalViewer.ShowFirstPage();
        return true;
      }
      if (keyData == (Keys.PageUp | Keys.Control))
      {
        if (this.currentPage > 1)
          this.crystalViewer.ShowPreviousPage();
        return true;
      }
      if (keyData == (Keys.PageDown | Keys.Control))
      {
        if (this.currentPage < this.lastPage)
          this.crystalViewer.ShowNextPage();
        return true;
      }
      if (keyData == (Keys.End | Keys.Control))
      {
        if (this.currentPage < this.lastPage)
          this.crystalViewer.ShowLastPage();
        return true;
      }
      if (keyData == (Keys.Add | Keys.Control))
      {
        // Values below 25, such as the special modes 1 and 2, reset to 100. Otherwise the zoom
        // steps by 10 up to 400, for example 395 gives 400. Ctrl+minus steps down to at least 25,
        // for example 30 gives 25.
        if (this.Zoom < 25)
        {
          this.specZoomLevel = -1;
          this.Zoom = 100;
        }
        else
          this.Zoom = (short) Math.Min(this.Zoom + 10, 400);
        return true;
      }
      if (keyData == (Keys.Subtract | Keys.Control))
      {
        if (this.Zoom < 25)
        {
          this.specZoomLevel = -1;
          this.Zoom = 100;
        }
        else
          this.Zoom = (short) Math.Max(this.Zoom - 10, 25);
        return true;
      }
      if (keyData == (Keys.F | Keys.Control))
      {
        if (this.tsFax.Enabled)
          this.Do_Fax();
        return true;
      }
      if (keyData == (Keys.X | Keys.Control))
      {
        if (this.tsExportXLS.Enabled)
          this.ExportXLS();
        return true;
      }
      if (keyData == (Keys.Z | Keys.Control))
      {
        // The PDF/XML and XRechnung shortcuts also require their buttons to be visible, because
        // these buttons are hidden whenever no e-invoice is possible.
        if (this.tsExportXML.Enabled && this.tsExportXML.Visible)
          this.ExportZugferd();
        return true;
      }
      if (keyData == (Keys.Z | Keys.Shift | Keys.Control))
      {
        if (this.tsExportXRechnung.Enabled && this.tsExportXRechnung.Visible)
          this.ExportXRechnung();
        return true;
      }
      if (keyData == (Keys.P | Keys.Control))
      {
        if (this.tsExportPDF.Enabled)
          this.ExportPDF();
        return true;
      }
      if (keyData == (Keys.C | Keys.Control))
      {
        if (this.tsExportRPT.Enabled)
          this.ExportCrystalRPT();
        return true;
      }
      if (keyData == (Keys.T | Keys.Control))
      {
        if (this.tsExportTXT.Enabled)
          this.ExportText();
        return true;
      }
      if (keyData == (Keys.D | Keys.Control))
      {
        if (this.tsDrucken.Enabled)
          this.Do_Print();
        return true;
      }
      if (keyData == (Keys.S | Keys.Control))
      {
        this.tsPageNrTextBox.Focus();
        return true;
      }
      if (keyData == (Keys.I | Keys.Control))
      {
        if (this.tsInfo.Enabled)
          this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsInfo));
        return true;
      }
      if (keyData == (Keys.L | Keys.Control))
      {
        if (this.tsLoad.Enabled)
          this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsLoad));
        return true;
      }
      if (keyData == (Keys.N | Keys.Control))
      {
        if (this.tsPagePrinterSetup.Enabled)
          this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsPagePrinterSetup));
        return true;
      }
      if (keyData == (Keys.O | Keys.Control))
      {
        if (this.tsZoom.Enabled)
          this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsZoom));
        return true;
      }
      if (keyData == (Keys.W | Keys.Control))
      {
        if (this.tsWarnung.Enabled && this.tsWarnung.Visible)
          this.toolStrip1_ItemClicked(this, new ToolStripItemClickedEventArgs(this.tsWarnung));
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Handles navigation, zoom, page setup, fax checks, e-mail and all exports itself. Every other
    /// item, including load, print, exit and warnings, is passed on to the host through
    /// OnToolStripItemClick.
    /// </summary>
    private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      if (this.crystalViewer == null)
        return;
      if (e.ClickedItem == this.tsFirst)
        this.crystalViewer.ShowFirstPage();
      else if (e.ClickedItem == this.tsPrev)
        this.crystalViewer.ShowPreviousPage();
      else if (e.ClickedItem == this.tsNext)
        this.crystalViewer.ShowNextPage();
      else if (e.ClickedItem == this.tsLast)
      {
        this.crystalViewer.ShowLastPage();
      }
      else
      {
        if (e.ClickedItem == this.tsZoom)
        {
          Trace.WriteLine("tsZoom +++ " + this.specZoomLevel.ToString());
          // Switches between the two special modes. Coming from a percentage, or while the box
          // shows "Ganze Seite", it picks 1. Otherwise it picks 2.
          this.specZoomLevel = this.specZoomLevel == -1 || this.tsZoomComboBox.Text == Sprachtools.Translate("Ganze Seite") ? (short) 1 : (short) 2;
          this.crystalViewer.ZoomLevel = this.specZoomLevel;
          Trace.WriteLine("tsZoom --- " + this.specZoomLevel.ToString());
        }
        else if (e.ClickedItem == this.tsPagePrinterSetup)
          this.SeiteEinrichten();
        else if (e.ClickedItem == this.tsFax)
        {
          // Fax is passed on to the host only when a usable fax printer exists and
          // WaWiSchnelldruck is set.
          if (!this.FaxValidierung() || !this.WaWiSchnelldruck)
            return;
          this.OnToolStripItemClick(e);
        }
        else if (e.ClickedItem == this.tsEmailPDF)
          this.SendMail();
        else if (e.ClickedItem == this.tsExportXRechnung)
          this.ExportXRechnung();
        else if (e.ClickedItem == this.tsExportXML)
          this.ExportZugferd();
        else if (e.ClickedItem == this.tsExportPDF)
          this.ExportPDF();
        else if (e.ClickedItem == this.tsExportXLS)
          this.ExportXLS();
        else if (e.ClickedItem == this.tsExportRPT)
        {
          // Without a holder the report export cannot read a FormID, so the request goes to the
          // host instead.
          if (this.RDH != null)
            this.ExportCrystalRPT();
          else
            this.OnToolStripItemClick(e);
        }
        else if (e.ClickedItem == this.tsExportTXT)
        {
          this.ExportText();
        }
        else
        {
          if (e.ClickedItem == this.tsInfo)
          {
            ModulNummer modulNummer;
            Maske maske;
            SubMaske subMaske;
            int variante;
            // The form ID is split into module, mask, submask and variant for display. This needs
            // a holder to be set.
            Tools.DecodeID(this.RDH.FormID, out modulNummer, out maske, out subMaske, out variante);
            using (Info2 info2 = string.IsNullOrEmpty(this.formCodes) ? new Info2() : new Info2(this.formCodes))
            {
              info2.lbModul.Text = modulNummer.ToString();
              // Substring(1) drops the first character of each mask enum name before display.
              info2.lbMaske.Text = maske.ToString().Substring(1);
              info2.lbSubmaske.Text = subMaske.ToString().Substring(1);
              info2.lbVariante.Text = variante.ToString();
              info2.lbNummer.Text = this.RDH.FormID.ToString();
              // An explicitly set FormDate wins. DateTime.MinValue means it was never set, so the
              // holder's timestamp is shown instead.
              info2.lbDatum.Text = (this.formDate == DateTime.MinValue ? this.RDH.TimeStamp : this.formDate).ToString();
              if (!string.IsNullOrEmpty(this.RDH.ParamName))
              {
                info2.lbParam.Visible = true;
                info2.lbParameter.Visible = true;
                info2.lbParameter.Text = this.RDH.ParamName;
              }
              info2.lbViewertype.Text = this.crystalViewer.ViewerType == CRViewerType.ActiveX ? "[ActiveX]" : "[.NET]";
              info2.ShowDialog(this);
            }
          }
          else if (e.ClickedItem == this.tsHelp)
          {
            HilfeToolkit.OpenAvenueHandbuch(false, "formularansicht2hauptbericht");
          }
          else
            this.OnToolStripItemClick(e);
        }
      }
    }

    private void tsLastPageLabel_Click(object sender, EventArgs e) => this.crystalViewer.ShowLastPage();

    /// <summary>
    /// On Enter the typed number is clamped to the valid range. For example, with 5 pages "0" shows
    /// the first page and "99" the last. Text that is not a number restores the current page
    /// number.
    /// </summary>
    private void tsPageNrTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData != Keys.Return)
        return;
      try
      {
        int pages = Convert.ToInt32(this.tsPageNrTextBox.Text);
        if (pages >= 1 && pages <= this.lastPage)
          this.crystalViewer.ShowNthPage(pages);
        else if (pages < 1)
          this.crystalViewer.ShowFirstPage();
        else if (pages > this.lastPage)
          this.crystalViewer.ShowLastPage();
      }
      catch
      {
        this.tsPageNrTextBox.Text = this.crystalViewer.GetCurrentPageNumber().ToString();
      }
    }

    private void tsZoomComboBox_DropDown(object sender, EventArgs e)
    {
    }

    private void tsZoomComboBox_DropDownClosed(object sender, EventArgs e)
    {
      // Choosing any percentage entry (index above 1) ends the special mode.
      if (this.tsZoomComboBox.SelectedIndex > 1)
        this.specZoomLevel = -1;
      Trace.WriteLine("CbxClosed " + this.specZoomLevel.ToString() + " " + this.crystalViewer.ZoomLevel.ToString());
    }

    private void tsZoomComboBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyData != Keys.Return)
        return;
      // The percent sign is optional. The value is clamped to the range 25 to 400, for example
      // "500%" gives 400. It then goes directly to the viewer, and the viewer's zoom event updates
      // the box.
      string str = this.tsZoomComboBox.Text.Replace("%", "");
      try
      {
        short zoom = Convert.ToInt16(str);
        if (zoom < 25)
          zoom = 25;
        else if (zoom > 400)
          zoom = 400;
        this.specZoomLevel = -1;
        this.crystalViewer.ZoomLevel = zoom;
        this.SetFocus();
      }
      catch
      {
        // The backslash makes '%' a literal character rather than a percent-scaling specifier, so
        // 75 is shown as "75%".
        this.tsZoomComboBox.Text = this.crystalViewer.ZoomLevel.ToString("0\\%");
        Trace.WriteLine("SET zoomCBX (EXC)");
      }
    }

    private void tsZoomComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.bZoomChanging)
        return;
      Trace.WriteLine("ZOOM Combobox----------");
      int selectedIndex = this.tsZoomComboBox.SelectedIndex;
      // Programmatic text changes, a missing viewer and out-of-range indexes are ignored.
      if (this.crystalViewer == null || selectedIndex < 0 || selectedIndex > 9)
        return;
      this.crystalViewer.ZoomLevel = this.zooms[selectedIndex];
      // Indexes 0 and 1 set the special modes 1 and 2. Any higher index clears the special mode,
      // for example index 6 sets 100 percent and -1.
      this.specZoomLevel = selectedIndex >= 2 ? (short) -1 : (short) (selectedIndex + 1);
      this.SetFocus();
    }

    protected override void Dispose(bool disposing)
    {
      // Any exception during disposal is swallowed.
      try
      {
        if (disposing && this.components != null)
          this.components.Dispose();
        base.Dispose(disposing);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Replaces each invalid file name character with '_' and appends the extension when the name
    /// does not already end with it (case-insensitive). Example: "Rechnung/2" with ".pdf" gives
    /// "Rechnung_2.pdf". An empty name is returned empty without an extension, and null comes back
    /// unchanged because the exception is swallowed.
    /// </summary>
    public static string CleanFileName(string FileName, string Extension)
    {
      try
      {
        Extension = Extension.ToLower();
        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
        string str = string.Empty;
        foreach (char c in FileName)
        {
          // For a one-character string, IndexOfAny returns 0 exactly when that character is
          // invalid.
          if (c.ToString().IndexOfAny(invalidFileNameChars) == 0)
            str += "_";
          else
            str += c.ToString();
        }
        FileName = str;
        if (!string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(Extension))
        {
          if (!Extension.StartsWith("."))
            Extension = "." + Extension;
          if (!FileName.ToLower().EndsWith(Extension.ToLower()))
            FileName += Extension;
          // Collapses ".." so a name ending in a dot does not get a double dot. For example,
          // "Angebot." becomes "Angebot..pdf" and then "Angebot.pdf".
          if (FileName.Contains(".."))
            FileName = FileName.Replace("..", ".");
        }
      }
      catch
      {
      }
      return FileName;
    }

    /// <summary>
    /// Adds the toolbar items in their display order and routes every item click to
    /// toolStrip1_ItemClicked. panel1 is shown by SetCRToolbarStatus whenever no report is loaded.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (ToolbarBase));
      this.saveFileDlg = new SaveFileDialog();
      this.printDialog1 = new PrintDialog();
      this.toolStrip1 = new ToolStrip();
      this.tsLoad = new ToolStripButton();
      this.tsSeparator1 = new ToolStripSeparator();
      this.tsFirst = new ToolStripButton();
      this.tsPrev = new ToolStripButton();
      this.tsNext = new ToolStripButton();
      this.tsLast = new ToolStripButton();
      this.tsPageNrTextBox = new ToolStripTextBox();
      this.tsLastPageLabel = new ToolStripLabel();
      this.tsSeparator2 = new ToolStripSeparator();
      this.tsZoom = new ToolStripButton();
      this.tsZoomComboBox = new ToolStripComboBox();
      this.tsSeparator3 = new ToolStripSeparator();
      this.tsPagePrinterSetup = new ToolStripButton();
      this.tsDrucken = new ToolStripButton();
      this.tsFax = new ToolStripButton();
      this.tsEmailPDF = new ToolStripButton();
      this.tsSeparator4 = new ToolStripSeparator();
      this.tsExportXRechnung = new ToolStripButton();
      this.tsExportXML = new ToolStripButton();
      this.tsExportPDF = new ToolStripButton();
      this.tsExportXLS = new ToolStripButton();
      this.tsExportRPT = new ToolStripButton();
      this.tsExportTXT = new ToolStripButton();
      this.tsSeparator5 = new ToolStripSeparator();
      this.tsWarnung = new ToolStripButton();
      this.tsSeparator7 = new ToolStripSeparator();
      this.tsInfo = new ToolStripButton();
      this.tsHelp = new ToolStripButton();
      this.tsSeparator6 = new ToolStripSeparator();
      this.tsExit = new ToolStripButton();
      this.panel1 = new Panel();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      this.toolStrip1.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel, (byte) 0);
      this.toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStrip1.Items.AddRange(new ToolStripItem[30]
      {
        (ToolStripItem) this.tsLoad,
        (ToolStripItem) this.tsSeparator1,
        (ToolStripItem) this.tsFirst,
        (ToolStripItem) this.tsPrev,
        (ToolStripItem) this.tsNext,
        (ToolStripItem) this.tsLast,
        (ToolStripItem) this.tsPageNrTextBox,
        (ToolStripItem) this.tsLastPageLabel,
        (ToolStripItem) this.tsSeparator2,
        (ToolStripItem) this.tsZoom,
        (ToolStripItem) this.tsZoomComboBox,
        (ToolStripItem) this.tsSeparator3,
        (ToolStripItem) this.tsPagePrinterSetup,
        (ToolStripItem) this.tsDrucken,
        (ToolStripItem) this.tsFax,
        (ToolStripItem) this.tsEmailPDF,
        (ToolStripItem) this.tsSeparator4,
        (ToolStripItem) this.tsExportXRechnung,
        (ToolStripItem) this.tsExportXML,
        (ToolStripItem) this.tsExportPDF,
        (ToolStripItem) this.tsExportXLS,
        (ToolStripItem) this.tsExportRPT,
        (ToolStripItem) this.tsExportTXT,
        (ToolStripItem) this.tsSeparator5,
        (ToolStripItem) this.tsWarnung,
        (ToolStripItem) this.tsSeparator7,
        (ToolStripItem) this.tsInfo,
        (ToolStripItem) this.tsHelp,
        (ToolStripItem) this.tsSeparator6,
        (ToolStripItem) this.tsExit
      });
      this.toolStrip1.Location = new Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Padding = new Padding(4, 0, 1, 0);
      this.toolStrip1.RenderMode = ToolStripRenderMode.Professional;
      this.toolStrip1.Size = new Size(698, 25);
      this.toolStrip1.TabIndex = 7;
      this.toolStrip1.TabStop = true;
      this.toolStrip1.Text = "toolStrip1";
      this.toolStrip1.ItemClicked += new ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
      this.tsLoad.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsLoad.Image = (Image) componentResourceManager.GetObject("tsLoad.Image");
      this.tsLoad.ImageTransparentColor = Color.Magenta;
      this.tsLoad.Name = "tsLoad";
      this.tsLoad.Size = new Size(23, 22);
      this.tsLoad.ToolTipText = "Neues Formular laden";
      this.tsSeparator1.Name = "tsSeparator1";
      this.tsSeparator1.Size = new Size(6, 27);
      this.tsFirst.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsFirst.Image = (Image) componentResourceManager.GetObject("tsFirst.Image");
      this.tsFirst.ImageTransparentColor = Color.Magenta;
      this.tsFirst.Name = "tsFirst";
      this.tsFirst.Size = new Size(24, 24);
      this.tsFirst.ToolTipText = "Erste Seite anzeigen - Strg+Pos1";
      this.tsPrev.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsPrev.Image = (Image) componentResourceManager.GetObject("tsPrev.Image");
      this.tsPrev.ImageTransparentColor = Color.Magenta;
      this.tsPrev.Name = "tsPrev";
      this.tsPrev.Size = new Size(24, 24);
      this.tsPrev.ToolTipText = "Vorhergehende Seite anzeigen - Strg+Bild-Auf";
      this.tsNext.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsNext.Image = (Image) componentResourceManager.GetObject("tsNext.Image");
      this.tsNext.ImageTransparentColor = Color.Magenta;
      this.tsNext.Name = "tsNext";
      this.tsNext.Size = new Size(24, 24);
      this.tsNext.ToolTipText = "Nächste Seite anzeigen - Strg+Bild-Ab";
      this.tsLast.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsLast.Image = (Image) componentResourceManager.GetObject("tsLast.Image");
      this.tsLast.ImageTransparentColor = Color.Magenta;
      this.tsLast.Name = "tsLast";
      this.tsLast.Size = new Size(24, 24);
      this.tsLast.ToolTipText = "Letzte Seite anzeigen - Strg+Ende";
      this.tsPageNrTextBox.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
      this.tsPageNrTextBox.Margin = new Padding(1, 0, 1, 2);
      this.tsPageNrTextBox.Name = "tsPageNrTextBox";
      this.tsPageNrTextBox.Size = new Size(30, 25);
      this.tsPageNrTextBox.Text = "1";
      this.tsPageNrTextBox.TextBoxTextAlign = HorizontalAlignment.Center;
      this.tsPageNrTextBox.ToolTipText = "Seitennummer - Strg+S";
      this.tsPageNrTextBox.KeyDown += new KeyEventHandler(this.tsPageNrTextBox_KeyDown);
      this.tsLastPageLabel.DisplayStyle = ToolStripItemDisplayStyle.Text;
      this.tsLastPageLabel.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
      this.tsLastPageLabel.Name = "tsLastPageLabel";
      this.tsLastPageLabel.Size = new Size(20, 24);
      this.tsLastPageLabel.Text = "/ 1";
      this.tsLastPageLabel.Click += new EventHandler(this.tsLastPageLabel_Click);
      this.tsSeparator2.Name = "tsSeparator2";
      this.tsSeparator2.Size = new Size(6, 27);
      this.tsZoom.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsZoom.Image = (Image) componentResourceManager.GetObject("tsZoom.Image");
      this.tsZoom.ImageTransparentColor = Color.Magenta;
      this.tsZoom.Name = "tsZoom";
      this.tsZoom.Size = new Size(24, 24);
      this.tsZoom.ToolTipText = "Zoom (Seitenbreite/Ganze Seite) - Strg+O";
      this.tsZoomComboBox.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
      this.tsZoomComboBox.MaxDropDownItems = 16;
      this.tsZoomComboBox.Name = "tsZoomComboBox";
      this.tsZoomComboBox.Size = new Size(90, 27);
      this.tsZoomComboBox.Text = "100%";
      this.tsZoomComboBox.ToolTipText = "Zoom - Strg+Z";
      this.tsZoomComboBox.DropDown += new EventHandler(this.tsZoomComboBox_DropDown);
      this.tsZoomComboBox.DropDownClosed += new EventHandler(this.tsZoomComboBox_DropDownClosed);
      this.tsZoomComboBox.SelectedIndexChanged += new EventHandler(this.tsZoomComboBox_SelectedIndexChanged);
      this.tsZoomComboBox.KeyDown += new KeyEventHandler(this.tsZoomComboBox_KeyDown);
      this.tsSeparator3.Name = "tsSeparator3";
      this.tsSeparator3.Size = new Size(6, 27);
      this.tsPagePrinterSetup.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsPagePrinterSetup.Image = (Image) componentResourceManager.GetObject("tsPagePrinterSetup.Image");
      this.tsPagePrinterSetup.ImageTransparentColor = Color.Magenta;
      this.tsPagePrinterSetup.Name = "tsPagePrinterSetup";
      this.tsPagePrinterSetup.Size = new Size(24, 24);
      this.tsPagePrinterSetup.ToolTipText = "Seite und Drucker einrichten - Strg+N";
      this.tsDrucken.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsDrucken.Image = (Image) componentResourceManager.GetObject("tsDrucken.Image");
      this.tsDrucken.ImageTransparentColor = Color.Magenta;
      this.tsDrucken.Name = "tsDrucken";
      this.tsDrucken.Size = new Size(24, 24);
      this.tsDrucken.ToolTipText = "Drucken - Strg+D";
      this.tsFax.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsFax.Image = (Image) componentResourceManager.GetObject("tsFax.Image");
      this.tsFax.ImageTransparentColor = Color.Magenta;
      this.tsFax.Name = "tsFax";
      this.tsFax.Size = new Size(24, 24);
      this.tsFax.ToolTipText = "Faxen - Strg+F";
      this.tsEmailPDF.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsEmailPDF.Image = (Image) componentResourceManager.GetObject("tsEmailPDF.Image");
      this.tsEmailPDF.ImageTransparentColor = Color.Magenta;
      this.tsEmailPDF.Name = "tsEmailPDF";
      this.tsEmailPDF.Size = new Size(24, 24);
      this.tsEmailPDF.ToolTipText = "E-Mail: PDF - Strg+E";
      this.tsSeparator4.Name = "tsSeparator4";
      this.tsSeparator4.Size = new Size(6, 27);
      this.tsExportXRechnung.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExportXRechnung.Image = (Image) componentResourceManager.GetObject("tsExportXRechnung.Image");
      this.tsExportXRechnung.ImageTransparentColor = Color.Magenta;
      this.tsExportXRechnung.Name = "tsExportXRechnung";
      this.tsExportXRechnung.Size = new Size(24, 24);
      this.tsExportXRechnung.ToolTipText = "Export: XRechnung als XML - Strg+Shift+Z";
      this.tsExportXML.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExportXML.Image = (Image) componentResourceManager.GetObject("tsExportXML.Image");
      this.tsExportXML.ImageTransparentColor = Color.Magenta;
      this.tsExportXML.Name = "tsExportXML";
      this.tsExportXML.Size = new Size(24, 24);
      this.tsExportXML.ToolTipText = "Export: XML eingebettet im PDF (PDF/A-3) - Strg+Z";
      this.tsExportPDF.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExportPDF.Image = (Image) componentResourceManager.GetObject("tsExportPDF.Image");
      this.tsExportPDF.ImageTransparentColor = Color.Magenta;
      this.tsExportPDF.Name = "tsExportPDF";
      this.tsExportPDF.Size = new Size(24, 24);
      this.tsExportPDF.ToolTipText = "Export: Adobe Acrobat - Strg+P";
      this.tsExportXLS.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExportXLS.Image = (Image) componentResourceManager.GetObject("tsExportXLS.Image");
      this.tsExportXLS.ImageTransparentColor = Color.Magenta;
      this.tsExportXLS.Name = "tsExportXLS";
      this.tsExportXLS.Size = new Size(24, 24);
      this.tsExportXLS.ToolTipText = "Export: Microsoft Excel - Strg+X";
      this.tsExportRPT.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExportRPT.Image = (Image) componentResourceManager.GetObject("tsExportRPT.Image");
      this.tsExportRPT.ImageTransparentColor = Color.Magenta;
      this.tsExportRPT.Name = "tsExportRPT";
      this.tsExportRPT.Size = new Size(24, 24);
      this.tsExportRPT.ToolTipText = "Export: Crystal Reports - Strg+C";
      this.tsExportTXT.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExportTXT.Image = (Image) componentResourceManager.GetObject("tsExportTXT.Image");
      this.tsExportTXT.ImageTransparentColor = Color.Magenta;
      this.tsExportTXT.Name = "tsExportTXT";
      this.tsExportTXT.Size = new Size(24, 24);
      this.tsExportTXT.ToolTipText = "Export: Textformat - Strg+T";
      this.tsSeparator5.Name = "tsSeparator5";
      this.tsSeparator5.Size = new Size(6, 27);
      this.tsWarnung.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsWarnung.Enabled = false;
      this.tsWarnung.Image = (Image) componentResourceManager.GetObject("tsWarnung.Image");
      this.tsWarnung.Name = "tsWarnung";
      this.tsWarnung.Size = new Size(24, 24);
      this.tsWarnung.Text = "Warnungen";
      this.tsWarnung.ToolTipText = "Warnungen - Strg+W";
      this.tsSeparator7.Name = "tsSeparator7";
      this.tsSeparator7.Size = new Size(6, 27);
      this.tsInfo.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsInfo.Image = (Image) componentResourceManager.GetObject("tsInfo.Image");
      this.tsInfo.ImageTransparentColor = Color.Magenta;
      this.tsInfo.Name = "tsInfo";
      this.tsInfo.Size = new Size(24, 24);
      this.tsInfo.ToolTipText = "Formularinfo - Strg+I";
      this.tsHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsHelp.Image = (Image) componentResourceManager.GetObject("tsHelp.Image");
      this.tsHelp.ImageTransparentColor = Color.Magenta;
      this.tsHelp.Name = "tsHelp";
      this.tsHelp.Size = new Size(24, 24);
      this.tsHelp.ToolTipText = "Hilfe";
      this.tsSeparator6.Name = "tsSeparator6";
      this.tsSeparator6.Size = new Size(6, 27);
      this.tsExit.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.tsExit.Image = (Image) componentResourceManager.GetObject("tsExit.Image");
      this.tsExit.ImageTransparentColor = Color.Magenta;
      this.tsExit.Name = "tsExit";
      this.tsExit.Size = new Size(24, 24);
      this.tsExit.ToolTipText = "Formular verlassen - Esc";
      this.panel1.BackColor = SystemColors.Info;
      this.panel1.BorderStyle = BorderStyle.FixedSingle;
      this.panel1.Location = new Point(31, 69);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(299, 64);
      this.panel1.TabIndex = 2;
      this.Controls.Add((Control) this.panel1);
      this.Controls.Add((Control) this.toolStrip1);
      this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel, (byte) 0);
      this.Name = nameof (ToolbarBase);
      this.Size = new Size(698, 192);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// The explicit ICR_Toolbar members here pass straight through to the Control properties of the
    /// same name.
    /// </summary>
    Point ICR_Toolbar.Location
    {
      get => this.Location;
      set => this.Location = value;
    }

    Size ICR_Toolbar.Size
    {
      get => this.Size;
      set => this.Size = value;
    }

    int ICR_Toolbar.TabIndex
    {
      get => this.TabIndex;
      set => this.TabIndex = value;
    }

    string ICR_Toolbar.Name
    {
      get => this.Name;
      set => this.Name = value;
    }
  }
}
