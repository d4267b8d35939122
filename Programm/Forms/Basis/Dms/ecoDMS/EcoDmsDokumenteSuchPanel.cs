/*
 * Provides a search panel for DMS documents: a filter bar (search text, filter combo box, archive
 * date range, two check boxes) above a virtual document list and a second list of Belege. The
 * panel does no searching itself; every control event passes through a public On… method to a
 * matching public event, so the hosting form runs the query and hands results back through the
 * Dokumente property. On load it fetches document status and type names from the DMS client into
 * two lookup dictionaries. Nearly every entry point returns early when User.Current is null,
 * leaving only the bare designer layout.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daten;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDms.DTOs;

using DatabaseLibrary;

using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;

#endregion

namespace Forms.Basis.Dms.ecoDMS
{
    public partial class EcoDmsDokumenteSuchPanel : SuchPanel
    {
        #region Fields

        /// <summary>
        /// Starts as an empty list and is replaced as a whole through the Dokumente setter, never
        /// edited in place here.
        /// </summary>
        private List<EcoDmsDocument> dokumente = new List<EcoDmsDocument>();

        /// <summary>
        /// Filled in the Load handler; stays null until that finishes, and also if no client is
        /// available or the fetch throws.
        /// </summary>
        private Dictionary<int, string> dokumentArtbezeichnungDict;

        private Dictionary<int, string> dokumentStatusnamenDict;

        #endregion

        #region Constructors and Destructors

        public EcoDmsDokumenteSuchPanel()
        {
            this.InitializeComponent();

            // Without a logged-in user the constructor stops here, so no column bindings, row
            // tags, row colouring or Belege column types are set up.
            if( User.Current == null ) return;

            // Each InitSpalte call binds a column header to a selector over EcoDmsDocument and a
            // column type, which the virtual list uses to fill and sort cells.
            this.lvDokumente.InitSpalte<EcoDmsDocument, int?>(this.chDokumentId,
                                                              ColumnType.Int,
                                                              (dok) => dok.DokID);
            this.lvDokumente.InitSpalte<EcoDmsDocument, string>(this.chDokumentBezeichnung,
                                                                ColumnType.String,
                                                                (dok) => dok.Dateiname);
            this.lvDokumente.InitSpalte<EcoDmsDocument, string>(this.chDokumentArt,
                                                                ColumnType.String,
                                                                (dok) => dok.Dokumentart);
            this.lvDokumente.InitSpalte<EcoDmsDocument, string>(this.chDokumentStatus,
                                                                ColumnType.String,
                                                                (dok) => dok.Dokumentstatus);
            // Each row's tag is the document's DokID, so handlers can identify the record from the
            // list item.
            this.lvDokumente.InitTag<EcoDmsDocument>(item => item.Datensatz.DokID);
            // Only the first matching rule applies: deleted gives red text, else inconsistent
            // gives gray text, else invalid gives an orange background if validity starts in the
            // future, otherwise red. A document that is both deleted and invalid therefore only
            // gets red text.
            this.lvDokumente.InitAktion<EcoDmsDocument>(item =>
                       {
                           if( item.Datensatz.Gelöscht )
                               item.Lvi.ForeColor = Color.Red;
                           else if( item.Datensatz.Inkonsistent )
                               item.Lvi.ForeColor = Color.Gray;
                           else if( !item.Datensatz.Gültig )
                               item.Lvi.BackColor = item.Datensatz.GültigAbInZukunft ? Color.Orange : Color.Red;
                       });

            this.InitFolgebelegeListView();
            this.lvDokumente.ContextMenu = new ContextMenu();
        }

        #endregion

        #region Public Events

        public event EventHandler DateBisGeändert;

        public event EventHandler DateVonGeändert;

        public event EventHandler DocDoubleClick;

        public event EventHandler NurgültigeCheckedChanged;

        public event EventHandler SelectedBelegChanged;

        public event EventHandler SelectedDocChanged;

        public event EventHandler TextChangedComplete;

        public event EventHandler WiedervorlageCheckedChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// The document list, not the Belege list, is the active list view for the SuchPanel base.
        /// </summary>
        public override BaseListView AktivesListView
        {
            get { return this.lvDokumente; }
        }

        public ListView BelegeListView
        {
            get { return this.lvFolgeBelege; }
        }

        public ZephirFastListView DokListView
        {
            get { return this.lvDokumente; }
        }

        public ComboBox DokFilterComboBox
        {
            get { return this.cobDokFilter; }
        }

        public List<EcoDmsDocument> Dokumente
        {
            get { return this.dokumente; }

            // With no user the new value is dropped and the getter keeps returning the old list;
            // otherwise the same list reference is stored and handed to the list view.
            set
            {
                if( User.Current == null ) return;

                this.dokumente = value;
                this.lvDokumente.InitDatensätze(this.dokumente);
            }
        }

        /// <summary>
        /// Both archive dates pass straight through to the date pickers' values, with no check that
        /// Von is not after Bis.
        /// </summary>
        public ZephirDate ArchiviertBis
        {
            get { return this.dpDateBis.SelectedValue_OBSOLETE; }

            set { this.dpDateBis.SelectedValue_OBSOLETE = value; }
        }

        public ZephirDate ArchiviertVon
        {
            get { return this.dpDateVon.SelectedValue_OBSOLETE; }

            set { this.dpDateVon.SelectedValue_OBSOLETE = value; }
        }

        public bool IsNurgültigeChecked
        {
            get { return this.cbNurgültige.Checked; }
        }

        public bool IsWiedervorlageChecked
        {
            get { return this.cbWiedervorlage.Checked; }
        }

        public string SuchText
        {
            get { return this.tbSuche.Text; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The control handlers pass the original sender on unchanged, so subscribers see the check
        /// box or picker that fired.
        /// </summary>
        private void cbNurgültige_CheckedChanged( object sender, EventArgs e )
        {
            this.OnNurgültige_CheckedChanged(sender, e);
        }

        private void cbWiedervorlage_CheckedChanged( object sender, EventArgs e )
        {
            this.OnWiedervorlageCheckedChanged(sender, e);
        }

        private void dpDateBis_AuswahlGeändert( object sender, EventArgs e )
        {
            this.OnDateBisGeändert(sender, e);
        }

        private void dpDateVon_AuswahlGeändert( object sender, EventArgs e )
        {
            this.OnDateVonGeändert(sender, e);
        }

        /// <summary>
        /// async void, so exceptions cannot reach the caller; the try/catch logs them instead.
        /// </summary>
        private async void EcoDmsDokumenteSuchPanel_Load( object sender, EventArgs e )
        {
            if( User.Current == null ) return;

            try
            {
                EcoDmsClient dmsClient = DmsManager.Instanz.GetClient<EcoDmsClient>();
                // Without a client both dictionaries stay null.
                if( dmsClient == null )
                    return;

                // Statuses and types are fetched one after the other, not in parallel.
                EcoDmsDocumentStatus[] status = await dmsClient.GetDokumentStatiAsync();
                EcoDmsDocumentType[] types = await dmsClient.GetDokumentTypenAsync();

                if( (status != null) && (types != null) )
                {
                    // ToDictionary throws on a duplicate ID; that lands in the catch, leaving both
                    // dictionaries as they were before.
                    this.dokumentStatusnamenDict = status.ToDictionary(s => s.ID, s => s.Name);
                    this.dokumentArtbezeichnungDict = types.ToDictionary(a => a.ID, a => a.Name);
                    return;
                }

                // Reached only when either array is null; both dictionaries then become empty,
                // even if one array was present.
                this.dokumentStatusnamenDict    = new Dictionary<int, string>();
                this.dokumentArtbezeichnungDict = new Dictionary<int, string>();
            }
            catch( Exception ex )
            {
                // Errors are only logged, not shown to the user.
                Daten.VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.Log);
            }
        }

        private void InitFolgebelegeListView()
        {
            if( User.Current == null )
                return;

            // The array has one slot per column (seven), indexed by each header's current
            // position.
            ZephirColumnTypes[] zephirColumnTyps = new ZephirColumnTypes[this.lvFolgeBelege.Columns.Count];
            // Only four of the seven slots are set; the remaining three keep the enum's default
            // value.
            zephirColumnTyps[this.chBelegnummer.Index] = ZephirColumnTypes.STRING;
            zephirColumnTyps[this.chBelegtyp.Index] = ZephirColumnTypes.BOOLEAN;
            zephirColumnTyps[this.chDatum.Index] = ZephirColumnTypes.DATETIME;
            zephirColumnTyps[this.chVorgängerBelegID.Index] = ZephirColumnTypes.STRING;
            this.lvFolgeBelege.SetColumnTypes(zephirColumnTyps);
        }

        private void lvDokumente_DoubleClick( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.OnDocDoubleClick(sender, e);
        }

        private void lvDokumente_SelectedIndexChanged( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.OnSelectedDokChanged(sender, e);
        }

        private void lvFolgeBelege_SelectedIndexChanged( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.OnSelectedBelegChanged(sender, e);
        }

        /// <summary>
        /// The On… methods are public so the host can raise the events itself; the null-conditional
        /// invoke makes a missing subscriber harmless.
        /// </summary>
        public void OnDateBisGeändert( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.DateBisGeändert?.Invoke(sender, e);
        }

        public void OnDateVonGeändert( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.DateVonGeändert?.Invoke(sender, e);
        }

        public void OnDocDoubleClick( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.DocDoubleClick?.Invoke(sender, e);
        }

        public void OnNurgültige_CheckedChanged( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.NurgültigeCheckedChanged?.Invoke(sender, e);
        }

        public void OnSelectedBelegChanged( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.SelectedBelegChanged?.Invoke(sender, e);
        }

        public void OnSelectedDokChanged( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.SelectedDocChanged?.Invoke(sender, e);
        }

        public void OnTextChangedComplete( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.TextChangedComplete?.Invoke(sender, e);
        }

        public void OnWiedervorlageCheckedChanged( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.WiedervorlageCheckedChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises TextChangedComplete with null sender and null event args, so subscribers must not
        /// rely on either.
        /// </summary>
        public override void SucheBeginnen()
        {
            this.OnTextChangedComplete(null, null);
        }

        /// <summary>
        /// Lets the base class move keyboard focus to the search text box.
        /// </summary>
        public override void SuchfeldFokussieren()
        {
            this.tbSuche.Focus();
        }

        /// <summary>
        /// Fires when the custom text box signals that typing is complete, not on every keystroke.
        /// </summary>
        private void tbSuche_TextChangedComplete( object sender, EventArgs e )
        {
            if( User.Current == null ) return;
            this.OnTextChangedComplete(sender, e);
        }

        #endregion

    }
}
