/*
 * Shows change-history entries in a paged list view, filtered by user, date range, change type and
 * module. The constructor that takes a module fills the filters and restores the saved "from"
 * date. It then subscribes the filter handlers, runs Anzeigen once and only after that sets
 * suchenachstart, so filling the controls during setup does not trigger extra queries. Anzeigen
 * builds a query from the filters and hands it to vlvHistory, which calls vlvHistory_QueryItem for
 * each row it fills. On closing, the distance from now back to the "from" date is stored per
 * module text, so the next opening restores a relative date rather than a fixed one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using Daten;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Änderungsverfolgung
{
    public partial class ÄnderungsübersichtFormular : Base.MdiBaseForm
    {
        /// <summary>
        /// Null stands for all modules; it is also passed to HistoryBereinigenDialog when the
        /// clean-up button is used.
        /// </summary>
        private Änderungsverfolgung.HistoryModul historyModul;
        private ImageList imageList1;
        private BaseControls.ZephirToolBar zephirToolBar2;
        private System.Windows.Forms.ToolBarButton buAktualisieren;
        private System.Windows.Forms.ToolBarButton buDrucken;
        private System.Windows.Forms.ToolBarButton buHilfe;
        private System.Windows.Forms.ToolBarButton buBeenden;
        private GroupBox groupBox2;
        private BaseControls.ZephirComboBox cobÄnderung;
        private Label label1;
        private BaseControls.ZephirLabel zephirLabel1;
        private BaseControls.ZephirDatePicker_OBSOLETE dateVon;
        private Benutzerverwaltung.UserPicker ucBenutzer;
        private BaseControls.ZephirDatePicker_OBSOLETE dateBis;
        private BaseControls.ZephirLabel zephirLabel2;
        private BaseControls.ZephirLabel zephirLabel3;
        private Label label2;
        private BaseControls.ZephirComboBox cobModul;
        private GroupBox groupBox1;
        private System.Windows.Forms.ToolBarButton buAufräumen;
        private SpecialControls.FenvitoVirtualListView_OBSOLETE vlvHistory;
        private ColumnHeader chModul;
        private ColumnHeader chDatensatz;
        private ColumnHeader chDate;
        private ColumnHeader chChange;
        private ColumnHeader chUser;
        private ColumnHeader chÄnderungsstatus;
        private const string hist_dateVon = "Historie/dateVon";
        /// <summary>
        /// Gates every filter handler; stays false in the parameterless constructor, so there the
        /// filters never trigger Anzeigen.
        /// </summary>
        private bool suchenachstart;
        public ÄnderungsübersichtFormular()
            : base(default(CallaTia.Basis.LizenzTyp), Rolle.Null)
        {
            this.InitializeComponent();
            InitForm(Base.Helper.HandBuchTyp.Änderungsübersicht, true);
            if (User.Current == null)
            {
                return;
            }
        }
        public ÄnderungsübersichtFormular(Änderungsverfolgung.HistoryModul Modul)
            : base(default(CallaTia.Basis.LizenzTyp), Rolle.Null)
        {
            this.InitializeComponent();
            InitForm(Base.Helper.HandBuchTyp.Änderungsübersicht, true);
            if (User.Current == null)
            {
                return;
            }
            this.historyModul = Modul;
            cobÄnderung.Items.Add(Sprachtools.Translate("Alle Änderungen"));
            cobÄnderung.Items.AddRange(Änderungsstatus.GetValues());
            cobÄnderung.SelectedIndex = 0;
            if(historyModul == null)
            {
                cobModul.Items.Add(Sprachtools.Translate("Alle Module"));
                // Index 0 holds a plain string, so with it selected Anzeigen takes the static
                // all-modules query; Sachkontenrahmen is left out of the choices.
                cobModul.Items.AddRange(Base.EnumWrapper.GetValues<Änderungsverfolgung.HistoryModul>().Where(w => w != Änderungsverfolgung.HistoryModul.Sachkontenrahmen).ToArray());
                cobModul.SelectedIndex = 0;
            }
            else
            {
                // With a fixed module the list holds only that module, so the user cannot switch
                // to another.
                cobModul.Items.AddRange(new Änderungsverfolgung.HistoryModul[] { historyModul });
                cobModul.SelectedItem = historyModul;
            }
            ucBenutzer.AllowEmpty = true;
            ucBenutzer.Benutzer = User.Current;
            // Users without the System_Admin role stay locked to their own account.
            ucBenutzer.Protected = !User.Current.IsInRolle(Rolle.System_Admin);
            ucBenutzer.ProtectedHelperMessage = Sprachtools.Translate("Zur Ansicht der Änderungen anderer Mitarbeiter wird das Recht Admin benötigt.");
            // The key is the module text plus the constant, so every module choice keeps its own
            // value; -1 means nothing was saved yet.
            Int64 Dst = User.Current.GetLongValue(typeof(ÄnderungsübersichtFormular), cobModul.Text + hist_dateVon, -1);
            if (Dst == -1)
            {
                // Opening on the 10th at 14:00 without a saved value gives the 3rd at midnight.
                dateVon.SelectedValue_OBSOLETE = (ZephirDate)DateTime.Now.AddDays(-7).Date;
            }
            else if (Dst == 0 && dateVon.AllowNull)
            {
                dateVon.SelectedValue_OBSOLETE = null;
            }
            else
            {
                // A very large stored offset can push the date below DateTime.MinValue and throw,
                // so the one-week default is used instead.
                try
                {
                    dateVon.SelectedValue_OBSOLETE = (ZephirDate)DateTime.Now.AddTicks(-Dst);
                }
                catch
                {
                    dateVon.SelectedValue_OBSOLETE = (ZephirDate)DateTime.Now.AddDays(-7).Date;
                }
            }
            // Subscribed only after the combos and dates are set, so their initial values fire no
            // query.
            cobModul.ContentChanged += cobModul_ContentChanged;
            ucBenutzer.AuswahlGeändert += ucBenutzer_AuswahlGeändert;
            cobÄnderung.ContentChanged += cobÄnderung_ContentChanged;
            // One type per designer column, in column order: module, record, time, change, user,
            // status.
            vlvHistory.SetColumnTypes(ZephirColumnTypes.STRING, ZephirColumnTypes.INT, ZephirColumnTypes.DATE, ZephirColumnTypes.STRING, ZephirColumnTypes.STRING, ZephirColumnTypes.STRING);
            Anzeigen();
            suchenachstart = true;
        }
        private void Anzeigen()
        {
            string Query;
            if (this.cobModul.SelectedItem is Änderungsverfolgung.HistoryModul mdl)
            {
                // One day is added to the "to" date so the whole last day is covered: "to" on the
                // 5th becomes the 6th at midnight. An empty picker passes null.
                Query = mdl.GetHistoryQuery(this.ucBenutzer.Benutzer, this.dateVon.SelectedValue?.Date, this.dateBis.SelectedValue?.Date.AddDays(1), this.cobÄnderung.SelectedItem as Änderungsstatus, null, false);
            }
            else
            {
                Query = Änderungsverfolgung.HistoryModul.GetHistoryQuery(this.ucBenutzer.Benutzer, this.dateVon.SelectedValue?.Date, this.dateBis.SelectedValue?.Date.AddDays(1), this.cobÄnderung.SelectedItem as Änderungsstatus, false);
            }
            this.vlvHistory.Init(DbConnection.Current, Query, "HistoryID", 100);
        }
        private void ÄnderungsübersichtFormular_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (User.Current == null)
            {
                return;
            }
            // Stores 0 for an empty date, otherwise the ticks from the "from" date to now: from
            // the 3rd at midnight, closing on the 10th at 14:00 stores 7 days and 14 hours.
            Int64 Value = -1;
            if (this.dateVon.SelectedValue_OBSOLETE == null)
            {
                Value = 0;
            }
            else if (this.dateVon.SelectedValue_OBSOLETE != null)
            {
                Value = (DateTime.Now.Subtract(this.dateVon.SelectedValue_OBSOLETE.Datum)).Ticks;
            }
            // Uses the module text shown at closing, which may differ from the one used when the
            // value was read at opening.
            User.Current.SetLongValue(typeof(ÄnderungsübersichtFormular), this.cobModul.Text + hist_dateVon, Value);
        }
        private void cobÄnderung_ContentChanged(object sender, EventArgs e)
        {
            if (this.suchenachstart)
            {
                this.Anzeigen();
            }
        }
        private void cobModul_ContentChanged(object sender, EventArgs e)
        {
            if (this.suchenachstart)
            {
                this.Anzeigen();
            }
        }
        private void dateBis_ContentChanged(object sender, EventArgs e)
        {
            // Any exception thrown by the requery is discarded here, as it is in
            // dateVon_ContentChanged.
            try
            {
                if (this.suchenachstart)
                {
                    this.Anzeigen();
                }
            }
            catch
            {
            }
        }
        private void dateVon_ContentChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.suchenachstart)
                {
                    this.Anzeigen();
                }
            }
            catch
            {
            }
        }
        private void ucBenutzer_AuswahlGeändert(object sender, EventArgs e)
        {
            if (suchenachstart)
            {
                Anzeigen();
            }
        }
        /// <summary>
        /// The button is told apart by comparing references to the toolbar button fields.
        /// </summary>
        private void zephirToolBar2_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == this.buBeenden)
            {
                this.Close();
            }
            else if (e.Button == this.buAktualisieren)
            {
                this.Anzeigen();
            }
            else if (e.Button == this.buDrucken)
            {
                this.vlvHistory.ListenDruck();
            }
            else if (e.Button == this.buAufräumen)
            {
                // Only System_Admin may open the clean-up dialog; everyone else gets a message
                // naming the missing role.
                if (User.Current.IsInRolle(Rolle.System_Admin))
                {
                    using (HistoryBereinigenDialog F3 = new HistoryBereinigenDialog(this.historyModul))
                    {
                        F3.ShowDialog(this);
                    }
                }
                else
                {
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie besitzen nicht die nötige Berechtigung, um diese Funktion ausführen zu können.\n\n(Fehlende Rolle: Admin)"), Sprachtools.Translate("Zephirsicherheit"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }
        /// <summary>
        /// Called by the list view for each row it fills. The HistoryEntry is built only to derive
        /// the change text from value, status and field.
        /// </summary>
        private void vlvHistory_QueryItem(System.Windows.Forms.ListViewItem LVI, DataRecordEx RD)
        {
            HistoryEntry Zeile = new HistoryEntry();
            // The stored value is read with the German ISO code, whereas the record name below
            // uses the current user's code.
            Zeile.Wert = new ZJson(IsoCode.GER, RD.GetString("aWert")).GetString();
            Zeile.Änderungsstatus = Änderungsstatus.GetByID(RD.GetInt32("eStatus"));
            Zeile.Feld = RD.GetString("aFeld");
            LVI.SubItems[chModul.Index].Text = RD.GetString("Modul");
            LVI.SubItems[chChange.Index].Text = Zeile.Änderungsgrund;
            LVI.SubItems[chDate.Index].Text = RD.GetDateTime("dateZeit").ToString("G");
            LVI.SubItems[chUser.Index].Text = RD.GetString("Username");
            LVI.SubItems[chÄnderungsstatus.Index].Text = Zeile.Änderungsstatus.Bezeichnung;
            var BEZ = RD.GetString("Bezeichnung");
            // Names shorter than 13 characters are shown whole.
            if (BEZ.Length < 13)
            {
                LVI.SubItems[chDatensatz.Index].Text = new ZJson(User.Current.IsoCode, BEZ).GetString();
                return;
            }
            var NewBEZ = BEZ;
            // For longer names, everything from the last '(' on is cut off when it sits past index
            // 4: "Rechnung Nord (12)" has '(' at 14 and shows as "Rechnung Nord " with its
            // trailing space.
            var KeyPos = NewBEZ.LastIndexOf('(');
            if (KeyPos > 4)
            {
                NewBEZ = BEZ.Substring(0, KeyPos);
            }
            LVI.SubItems[chDatensatz.Index].Text = new ZJson(User.Current.IsoCode, NewBEZ).GetString();
        }
    }
}
