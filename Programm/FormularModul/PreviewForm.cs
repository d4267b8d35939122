/*
 * Wraps a preview form object obtained from VerweisManager.Instanz.LadeFormularAnsicht2 and
 * forwards nearly every property and method to it. Every constructor ends in one of two bodies;
 * each creates the inner form, stores it in both pvf2 and ipvf, and subscribes to its
 * ReportDocumentErzeugt and PreviewClosed events, which this class re-raises as its own. The
 * shorter constructors only supply fixed defaults for the main one, and some then adjust
 * KomplettesDataSet or DatenbankAnmeldung on the inner form. A few properties keep a local copy
 * and also push the value into the inner form. When the preview closes, the files in
 * TempPictureFiles are deleted after PreviewClosed has been raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using Daten;
using Daten.Basis.Dms;
using Daten.Basis.Formulare;

using MapiSupport;
using MapiSupport.SmtpMail;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

using FormularModul.CRXI_R2;
using Formularmasken = FormularModul.Formularmasken;

#pragma warning disable CS0618 // Typ oder Element ist veraltet
#pragma warning disable CA1416

namespace FormularModul
{
    /// <summary>
    /// Provides functions / datasources for reports.
    /// Fellow report and preview will use this class for
    /// determining the datasources / filenames etc.
    /// </summary>
    public class PreviewForm:IPreviewForm, INativeForm, IDisposable
    {
        /// <summary>
        /// Raised only from the private handlers below, which relay the inner form's events of the
        /// same names.
        /// </summary>
        public event ReportDocumentErzeugtHandler ReportDocumentErzeugt;
        public event EventHandler PreviewClosed;

        /// <summary>
        /// Public and reassignable, unlike pvf2; after construction both refer to the same inner
        /// form, which is why several setters below write the value to each.
        /// </summary>
        public IPreviewForm ipvf;
        private readonly IPreviewForm pvf2;
        /// <summary>
        /// Not filled in this class; whatever list it holds when the inner form raises
        /// PreviewClosed is handed to KernelBase.DeleteTempFiles.
        /// </summary>
        public List<string> TempPictureFiles;

        /// <summary>
        /// Only read and written through the TempdateienLöschen property; the constructor argument
        /// of the same name is passed to the inner form and does not set this field.
        /// </summary>
        private bool tempdateienLöschen = true;

        private List<int> vorgängerbelegIds;
        private List<int> folgebelegIds;
        private BelegTyp ursprungsBelegtyp;
        private IEcoDmsDokument ecoDmsDokument;
        private DmsOrdnerEnum dmsOrdner;
        /// <summary>
        /// Follows the same pattern: the constructor argument goes to the inner form, and this
        /// field only backs the EmailModalÖffnen property.
        /// </summary>
        private bool emailModalÖffnen = false;

        /// <summary>
        /// FormularID returns this field only while ipvf is null.
        /// </summary>
        private int formularID;
        private int ursprungsbelegID;


        public PreviewForm()
        {
            // CreateSubKey creates the key under HKEY_CURRENT_USER if it is missing; this
            // constructor does not read the key.
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
            {
                // The inner form is created without report arguments; the Laden overloads forward
                // them to it.
                pvf2 = Daten.Basis.Formulare.VerweisManager.Instanz.LadeFormularAnsicht2();
                ipvf = pvf2;
                // These subscriptions are what make this wrapper's ReportDocumentErzeugt and
                // PreviewClosed events fire; without them the events would never be raised.
                ipvf.ReportDocumentErzeugt += new ReportDocumentErzeugtHandler(ipvf_ReportDocumentErzeugt);
                ipvf.PreviewClosed += new EventHandler(ipvf_PreviewClosed);
            }
        }

        /// <summary>
        /// Chains to the main constructor with no Parameter, mail header, handler or DMS folder,
        /// with BDirect false and Wawischnelldruck true, and then sets both data flags on the inner
        /// form.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante
                    , bool KomplettesDataset, List<int> Orte, int SprachID, DataSet DS, int FormularID
                    , bool EmailModalÖffnen, bool TempdateienLöschen) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, null, null, DS, null, KomplettesDataset, false, true, null
                , Orte, SprachID, null, FormularID
                , EmailModalÖffnen, TempdateienLöschen, string.Empty, string.Empty, Array.Empty<SubreportDataSource>())
        {
            KomplettesDataSet = KomplettesDataset;
            // The two flags end up opposite: with KomplettesDataset true, DatenbankAnmeldung
            // becomes false, and vice versa.
            DatenbankAnmeldung = !KomplettesDataset;
        }

        /// <summary>
        /// Kurzform der Überladung darüber: E-Mail nicht modal, Temporärdateien löschen (false, true wie bei
        /// allen anderen Aufrufern).
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante
                    , bool KomplettesDataset, List<int> Orte, int SprachID, DataSet DS, int FormularID) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, KomplettesDataset, Orte, SprachID, DS, FormularID, false, true)
        {
        }

        /// <summary>
        /// Kurzform mit DocParams und DataSet (Inventurdruck): kein bestimmtes Formular, E-Mail nicht modal,
        /// Temporärdateien löschen.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante, ArrayList DocParams
                    , List<int> Orte, int SprachID, DataSet DS) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, Orte, SprachID, DS, 0, false, true)
        {
        }

        /// <summary>
        /// Passes no DataSet, so the inner form receives only DocParams and the IDs.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante
                                             , List<int> Orte, int SprachID, int FormularID
                                             , bool EmailModalÖffnen, bool TempdateienLöschen, ArrayList DocParams) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, null, null, null, false, false, true, null
                    , Orte, SprachID, null, FormularID
                    , EmailModalÖffnen, TempdateienLöschen)
        {
            return;
        }

        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante, ArrayList DocParams
                                             , List<int> Orte, int SprachID, DataSet DS, int FormularID
                                             , bool EmailModalÖffnen, bool TempdateienLöschen) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, null, DS, null, false, false, true, null
                    , Orte, SprachID, null, FormularID
                    , EmailModalÖffnen, TempdateienLöschen)
        {
            return;
        }

        /// <summary>
        /// The handler goes straight to LadeFormularAnsicht2, while this wrapper separately
        /// re-raises the inner form's event through its own ReportDocumentErzeugt.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante, ArrayList DocParams, DataSet DS, ZephirMailMessage EMHeader
                                            , ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen
                                            , bool TempdateienLöschen, params SubreportDataSource[] Parms) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, null, DS, EMHeader, false, false, true, ReportDocumentErzeugt
                    , Orte, SprachID, null, FormularID, EmailModalÖffnen
                    , TempdateienLöschen, string.Empty, string.Empty, Parms)
        {
            return;
        }

        /// <summary>
        /// KomplettesDataset is passed through to the inner form; only DatenbankAnmeldung is
        /// adjusted afterwards, again as its negation.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante, ArrayList DocParams
            , DataSet DS, ZephirMailMessage EMHeader, bool KomplettesDataset
            , List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen
            , bool TempdateienLöschen, params SubreportDataSource[] Parms) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, null, DS, EMHeader, KomplettesDataset, false, true
                    , null, Orte, SprachID, null
                    , FormularID, EmailModalÖffnen, TempdateienLöschen, string.Empty, string.Empty, Parms)
        {
            DatenbankAnmeldung = !KomplettesDataset;
        }



        /// <summary>
        /// Hauptkonstruktor ohne die beiden CSV-Sprachen, mit den Unterberichten als Array.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante,
                                             ArrayList DocParams, string Parameter, DataSet DS, ZephirMailMessage EMHeader,
                                             bool KomplettesDataset, bool BDirect, bool Wawischnelldruck,
                                             ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID,
                                             Daten.Basis.Dms.DmsOrdnerEnum DmsOrdner, int FormularID,
                                             bool EmailModalÖffnen, bool TempdateienLöschen, SubreportDataSource[] Parms) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, Parameter, DS, EMHeader, KomplettesDataset, BDirect, Wawischnelldruck,
                    ReportDocumentErzeugt, Orte, SprachID, DmsOrdner, FormularID, EmailModalÖffnen, TempdateienLöschen, string.Empty, string.Empty, Parms)
        {
        }

        /// <summary>
        /// Hauptkonstruktor-Kurzform des Belegdrucks: E-Mail nicht modal, Temporärdateien löschen, Unterberichte als Array.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante,
                                             ArrayList DocParams, string Parameter, DataSet DS, ZephirMailMessage EMHeader,
                                             bool KomplettesDataset, bool BDirect, bool Wawischnelldruck,
                                             ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID,
                                             Daten.Basis.Dms.DmsOrdnerEnum DmsOrdner, int FormularID, SubreportDataSource[] SubReportsVars) :
            this(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, Parameter, DS, EMHeader, KomplettesDataset, BDirect, Wawischnelldruck,
                    ReportDocumentErzeugt, Orte, SprachID, DmsOrdner, FormularID, false, true, string.Empty, string.Empty, SubReportsVars)
        {
        }

        /// <summary>
        /// Every other parameterised constructor ends here. The optional CSV language arguments
        /// default to empty strings, and DmsOrdner is the only argument not handed to
        /// LadeFormularAnsicht2.
        /// </summary>
        public PreviewForm(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID, int Variante,
                                             ArrayList DocParams, string Parameter, DataSet DS, ZephirMailMessage EMHeader,
                                             bool KomplettesDataset, bool BDirect, bool Wawischnelldruck, 
                                             ReportDocumentErzeugtHandler ReportDocumentErzeugt, List<int> Orte, int SprachID, 
                                             Daten.Basis.Dms.DmsOrdnerEnum DmsOrdner, int FormularID,
                                             bool EmailModalÖffnen, bool TempdateienLöschen, 
                                             string CSVAktSprache = "", string CSVAltSprache = "",
                                             params SubreportDataSource[] Parms)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
            {
                object x = rk.GetValue("!CrystalViewer (A,N,S)", "N");
                string xString = x.ToString().ToUpper();

                IPreviewForm pf;

                pf = Daten.Basis.Formulare.VerweisManager.Instanz.LadeFormularAnsicht2(User, ModulID, MaskeID, SubMaskeID, Variante
                                       , DocParams, Parameter, DS, EMHeader, KomplettesDataset, BDirect, Wawischnelldruck, ReportDocumentErzeugt
                                                       , Orte, SprachID, FormularID
                                                       , EmailModalÖffnen, TempdateienLöschen, CSVAktSprache, CSVAltSprache, Parms);
                // pvf2 and ipvf must be set before the DmsOrdner setter runs two lines below,
                // because that setter writes into both; otherwise it would dereference null.
                pvf2 = pf;
                ipvf = pvf2;
                // Assigning the property rather than the field also stores the folder in the inner
                // form.
                this.DmsOrdner = DmsOrdner;
                // Because the subscription happens only after the inner form exists, events raised
                // while LadeFormularAnsicht2 runs cannot reach this wrapper's handlers.
                ipvf.ReportDocumentErzeugt += new ReportDocumentErzeugtHandler(ipvf_ReportDocumentErzeugt);
                ipvf.PreviewClosed += new EventHandler(ipvf_PreviewClosed);
            }
        }

        #region Public Properties
        /// <summary>
        /// Explicit implementation: through the IPreviewForm interface, this wrapper's toolbar is
        /// always null, whatever the inner form has.
        /// </summary>
        IToolbarBase IPreviewForm.ToolbarBase
        {
            get
            {
                return null;
            }
        }

        public Form NativeForm
        {
            get
            {
                return ipvf.NativeForm;
            }
        }

        /// <summary>
        /// Plain forwarding properties like this one keep no state here; reads and writes go
        /// straight to ipvf.
        /// </summary>
        public ZephirMailMessage MailMessage
        {
            get
            {
                return ipvf.MailMessage;
            }

            set
            {
                ipvf.MailMessage = value;
            }
        }

        public EMailAdresse EMailAbsender
        {
            get
            {
                return ipvf.EMailAbsender;
            }

            set
            {
                ipvf.EMailAbsender = value;
            }
        }

        public EMailAdresse EMailEmpfänger
        {
            get
            {
                return ipvf.EMailEmpfänger;
            }

            set
            {
                ipvf.EMailEmpfänger = value;
            }
        }

        public DataSet DataSet
        {
            get
            {
                return ipvf.DataSet;
            }

            set
            {
                ipvf.DataSet = value;
            }
        }

        public BelegTyp UrsprungsBelegtyp
        {
            // The getter returns the local copy, so a value changed directly on the inner form is
            // not seen here until it is set again through this property.
            get { return ursprungsBelegtyp; }
            set
            {
                ursprungsBelegtyp = value;
                pvf2.UrsprungsBelegtyp = value;
                ipvf.UrsprungsBelegtyp = value;
            }
        }

        /// <summary>
        /// Same local-copy pattern as UrsprungsBelegtyp; the main constructor sets it once after
        /// the inner form exists.
        /// </summary>
        public DmsOrdnerEnum DmsOrdner
        {
            get
            {
                return dmsOrdner;
            }
            set
            {
                dmsOrdner = value;
                pvf2.DmsOrdner = value;
                ipvf.DmsOrdner = value;
            }
        }

        public IEcoDmsDokument EcoDmsDokument
        {
            get { return ecoDmsDokument; }
            set
            {
                ecoDmsDokument = value;
                pvf2.EcoDmsDokument = value;
                ipvf.EcoDmsDokument = value;
            }
        }

        public List<int> VorgängerbelegIds
        {
            get { return vorgängerbelegIds; }
            set
            {
                vorgängerbelegIds = value;
                pvf2.VorgängerbelegIds = value;
                ipvf.VorgängerbelegIds = value;
            }
        }
        public List<int> FolgebelegIds
        {
            get { return folgebelegIds; }
            set
            {
                folgebelegIds = value;
                pvf2.FolgebelegIds = value;
                ipvf.FolgebelegIds = value;
            }
        }

        public bool Ausgedruckt
        {
            get
            {
                return ipvf.Ausgedruckt;
            }
        }

        /// <summary>
        /// Fully forwarded; several constructors set it to the negation of KomplettesDataset after
        /// the inner form exists.
        /// </summary>
        public bool DatenbankAnmeldung
        {
            get
            {
                return ipvf.DatenbankAnmeldung;
            }

            set
            {
                ipvf.DatenbankAnmeldung = value;
            }
        }

        public bool EmailModalÖffnen
        {
            get
            {
                return emailModalÖffnen;
            }
            set
            {
                emailModalÖffnen = value;
            }
        }

        public bool IsEmail
        {
            get
            {
                return ipvf.IsEmail;
            }

            set
            {
                ipvf.IsEmail = value;
            }
        }

        public bool KomplettesDataSet
        {
            get
            {
                return ipvf.KomplettesDataSet;
            }

            set
            {
                ipvf.KomplettesDataSet = value;
            }
        }

        public bool NurAnsichtMöglich
        {
            get
            {
                return ipvf.NurAnsichtMöglich;
            }

            set
            {
                ipvf.NurAnsichtMöglich = value;
            }
        }

        public bool Schnelldruck
        {
            get
            {
                return ipvf.Schnelldruck;
            }
        }

        /// <summary>
        /// nur benutzen, wenn man weiß, was man tut
        /// </summary>
        public bool TempdateienLöschen
        {
            get { return tempdateienLöschen; }
            set { tempdateienLöschen = value; }
        }

        /// <summary>
        /// Returns the inner form's ID whenever one exists; the setter writes only the local field,
        /// which is read only while ipvf is null.
        /// </summary>
        public int FormularID
        {
            get
            {
                if (ipvf != null)
                    return ipvf.FormularID;
                else
                    return formularID;
            }
            set
            {
                formularID = value;
            }
        }
        public int UrsprungsbelegID
        {
            get { return ursprungsbelegID; }
            set
            {
                ursprungsbelegID = value;
                pvf2.UrsprungsbelegID = value;
                ipvf.UrsprungsbelegID = value;
            }
        }

        public string Caption
        {
            get
            {
                return ipvf.Caption;
            }

            set
            {
                ipvf.Caption = value;
            }
        }

        public string Parameter
        {
            get
            {
                return ipvf.Parameter;
            }

            set
            {
                ipvf.Parameter = value;
            }
        }


        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Forwards to the inner form; no local field is reset.
        /// </summary>
        public void Dispose()
        {
            ipvf.Dispose();
        }

        /// <summary>
        /// Returns the success flag reported by the inner form's export unchanged.
        /// </summary>
        public bool ExportToDisk(ExportFormatType FormatType, string FileName)
        {
            return ipvf.ExportToDisk(FormatType, FileName);
        }

        /// <summary>
        /// The Laden overloads only forward to the inner form; local fields such as formularID and
        /// emailModalÖffnen are not updated by them.
        /// </summary>
        public void Laden(ModulNummer Modulnummer, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID,
            int Variante, List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen, ArrayList DocParams)
        {
            ipvf.Laden(Modulnummer, MaskeID, SubMaskeID, Variante, Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, DocParams);
        }

        public void Laden(ModulNummer Modulnummer, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubMaskeID,
            int Variante, ArrayList DocParams, List<int> Orte, int SprachID, int Selectedindex, int FormularID, bool EmailModalÖffnen, bool TempdateienLöschen)
        {
            ipvf.Laden(Modulnummer, MaskeID, SubMaskeID, Variante, DocParams, Orte, SprachID, Selectedindex, FormularID, EmailModalÖffnen, TempdateienLöschen);
        }

        public void Laden(User User, ModulNummer ModulID, Formularmasken.Maske MaskeID
                                             , Formularmasken.SubMaske SubMaskeID, int Variante, ArrayList DocParams
                                             , DataSet DS, ZephirMailMessage EMHeader, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt
                                             , List<int> Orte, int SprachID, int FormularID, bool EmailModalÖffnen
                                             , bool TempdateienLöschen, params SubreportDataSource[] Parms)
        {
            ipvf.Laden(User, ModulID, MaskeID, SubMaskeID, Variante, DocParams, DS, EMHeader, KomplettesDataset, ReportDocumentErzeugt
                                                , Orte, SprachID, FormularID, EmailModalÖffnen, TempdateienLöschen, Parms);
        }

        public void Show()
        {
            ipvf.Show();
        }

        public DialogResult ShowDialog()
        {
            return ipvf.ShowDialog();
        }

        public DialogResult ShowDialog(object Owner)
        {
            return ipvf.ShowDialog(Owner);
        }
        #endregion Public Methods

        #region Private Events
        /// <summary>
        /// Subscribers receive PreviewClosed before the temporary picture files are deleted, so
        /// they can still use those files in their handlers.
        /// </summary>
        private void ipvf_PreviewClosed(object sender, EventArgs e)
        {
            PreviewClosed?.Invoke(sender, e);

            CRXI_R2.KernelBase.DeleteTempFiles(TempPictureFiles);
        }

        /// <summary>
        /// Passes the inner form's sender on unchanged, so handlers see the inner form rather than
        /// this wrapper as the sender.
        /// </summary>
        private void ipvf_ReportDocumentErzeugt(object sender, ReportDocumentErzeugtEventArgs args)
        {
            ReportDocumentErzeugt?.Invoke(sender, args);
        }
        #endregion Private Events

        #region Helper Methods

        /// <summary>
        /// Returns an empty string for a form without a name. Otherwise the name is made usable as
        /// a file name with '_' as replacement character. The four parts decoded from F.id and
        /// Mandant.Current.ZephirVersion are appended, and the result is placed in
        /// Tools.DSExportPath, giving the shape "&lt;name&gt;
        /// &lt;Modul&gt;-&lt;Maske&gt;-&lt;SubMaske&gt;-&lt;Variante&gt; &lt;version&gt;".
        /// </summary>
        public static string GetValidFilename(FormZ2 F)
        {
            if (String.IsNullOrEmpty(F.Name))
                return String.Empty;

            ModulNummer _ModulID;
            Formularmasken.Maske _MaskeID;
            Formularmasken.SubMaske _SubMaskeID;
            int _Variante;
            Tools.DecodeID(F.id, out _ModulID, out _MaskeID, out _SubMaskeID, out _Variante);

            System.Text.StringBuilder SB = new System.Text.StringBuilder(FileSupport.GetValidFilename(F.Name, '_'));

            SB.AppendFormat(" {0}-{1}-{2}-{3} {4}", _ModulID, _MaskeID, _SubMaskeID, _Variante, Mandant.Current.ZephirVersion);

            string filename = Path.Combine(Tools.DSExportPath, SB.ToString());
            Trace.WriteLine(filename, "Forms");

            return filename;
        }


        /// <summary>
        /// Explicit no-op: calling Faxen through IPreviewForm on this wrapper does nothing and is
        /// not forwarded.
        /// </summary>
        void IPreviewForm.Faxen()
        {
        }
        #endregion Helper Methods
    }
}
