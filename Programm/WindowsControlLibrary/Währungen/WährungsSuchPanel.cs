/*
 * Lists currencies from the Waehrung table in a five-column list view, filtered by the text in the
 * search box. Typing arms a delay timer, and its tick calls the public SucheBeginnen, which
 * queries matching IDs and loads each currency to fill a row. A connection must be passed through
 * DataBase first; until then text changes and searches return at once. The columns are typed for
 * sorting in the constructor, and only when a current user exists.
 */
using System;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Währungen
{
	/// <summary>
	/// Summary description for WährungsSuchPanel.
	/// </summary>
	public class WährungsSuchPanel : Base.SuchPanel
	{
		/// <summary>
		/// Write-only. The connection is kept in dbConn, which both the search and the text-change
		/// handler check for null before doing anything.
		/// </summary>
		public DatabaseLibrary.DbConnection DataBase
		{
			set { dbConn = value; }
		}
		public BaseListView WährungsListView
		{
			get { return lvWährung; }
		}
		
		private int displayMax = 5000;

		public int DisplayMax
		{
			get { return displayMax; }
			set { displayMax = value; }
		}

		private bool initialisiert = false;
		/// <summary>
		/// Translated once per instance. SucheBeginnen compares searchLocation against this exact
		/// string, so it works as the marker for searching all fields.
		/// </summary>
		private readonly string alleFelder = Sprachtools.Translate("Alle Felder");
		/// <summary>
		/// The panel has one list, so the base class always gets the currency view as its active
		/// list.
		/// </summary>
		public override BaseListView AktivesListView
		{
			get { return WährungsListView; }
		}

		#region Konstruktoren, Destruktoren

		#region Komponenten-Designer-generierter Code
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBox3;
		public System.Windows.Forms.GroupBox groupBox1;
		public WindowsControlLibrary.BaseControls.ZephirTextBox tbSuchText;
		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private System.Windows.Forms.Timer suchVerzögerungsTimer;
		public BaseListView lvWährung;
		public System.Windows.Forms.ColumnHeader chKurzbezeichnung;
		public System.Windows.Forms.ColumnHeader chBezeichnung;
		public System.Windows.Forms.ColumnHeader chMandantenwährungsKurs;
		public System.Windows.Forms.ColumnHeader chReferenzDatum;
		public System.Windows.Forms.ColumnHeader chAktualisierungsDatum;
		#endregion

		public WährungsSuchPanel()
		{
            InitializeComponent();
			// Without a current user (as in the designer) the constructor stops here, so the
			// column types below stay unset.
			if(Benutzerverwaltung.User.Current==null) {
				return;
			}
			// There is one type per column, in header order: ISO code, name, rate, reference date,
			// update date.
			WährungsListView.SetColumnTypes(
				ZephirColumnTypes.STRING,
				ZephirColumnTypes.STRING,
				ZephirColumnTypes.Nummer,
				ZephirColumnTypes.DATE,
				ZephirColumnTypes.DATETIME);
		}
		#endregion

		#region Dispose Methoden
		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region öffentliche Methoden
		public override void SuchfeldFokussieren()
		{
			tbSuchText.Focus();		
		}

		/// <summary>
		/// Returns whether the search box has focus; the base handler runs only when it does.
		/// </summary>
		public override bool tbSuchTextFokussieren()
		{
			if (tbSuchText.Focused)
				base.tbSuchTextFokussieren();
			return tbSuchText.Focused;
			
		}

		/// <summary>
		/// Always passes alleFelder, so searches started here or by the timer take the text-filter
		/// branch and use the box's current text.
		/// </summary>
		public override void SucheBeginnen()
		{
            SucheBeginnen(tbSuchText.Text, alleFelder);
		}

        /// <summary>
        /// Only a searchLocation equal to alleFelder filters by the text. Any other value adds "
        /// 1=1" and lists every currency with waehrungID &gt; 0.
        /// </summary>
        private void SucheBeginnen(string search, string searchLocation)
        {
            if (dbConn == null)
                return;
            System.Text.StringBuilder cb = new System.Text.StringBuilder();
            cb.Append(" FROM Waehrung w WHERE w.waehrungID > 0 AND ");
            if (searchLocation == alleFelder)
            {
                // The condition built from the search text is matched against both the ISO code
                // and the name column.
                cb.Append(Misc.SucheToolkit.GetSuchString(new string[] { "w.aKuerzel", "w.aWaehrung" }, search));
            }
            else
            {
                cb.Append(" 1=1");
            }
            // The list is cleared before the query runs, so a search with no hits leaves it empty
            // rather than showing old rows.
            lvWährung.Items.Clear();
            System.Windows.Forms.ListViewItem lvitem;
            // The query returns IDs only, one per currency through GROUP BY. Every displayed value
            // comes from Währung.GetByID, one lookup per row.
            using (DataReaderEx resReader = dbConn.getResultReaderEx("SELECT w.waehrungID" + cb.ToString() + " GROUP BY w.WaehrungID"))
            {
                while (resReader.Read())
                {
                    // The ID is read by column name, which is the alias selected in the query
                    // above.
                    int waehrungID = resReader.GetInt32("waehrungID");
					var waehrung = Währung.GetByID(waehrungID);
					string kurzbezeichnung = waehrung.Kurzbez;
					lvitem = new ListViewItem(kurzbezeichnung);
					// The ID kept in Tag maps a selected row back to its currency.
					lvitem.Tag = waehrungID;
					lvitem.SubItems.Add(waehrung.Bezeichnung);
					// "N8" gives eight decimals with culture grouping, e.g. 1234.5 shows as
					// 1,234.50000000 under en-US.
					lvitem.SubItems.Add(waehrung.KursmandantenWährung.ToString("N8"));
					lvitem.SubItems.Add(waehrung.Referenzdatum.ToShortDateString());
					// A date equal to DateTime.MinValue counts as never updated and leaves the
					// cell empty.
					lvitem.SubItems.Add(waehrung.Aktualisierungsdatum.Datum.Equals(DateTime.MinValue.Date) ? "" : waehrung.Aktualisierungsdatum.Datum.ToString());
					// Rows are collected through AddOptimiert and shown together by
					// ShowAddedListViewItems once the reader is closed. SortBy then reorders them,
					// which relies on the column types set in the constructor.
					lvWährung.Items.AddOptimiert(lvitem);
                }
            }
            lvWährung.Items.ShowAddedListViewItems();
            lvWährung.SortBy();
        }

		/// <summary>
		/// The timer starts only when idle, so later keystrokes do not restart it. A search runs
		/// 500 ms after the first keystroke of a burst, using the text present at that moment.
		/// </summary>
		public void tbSuchText_TextChanged(object sender, System.EventArgs e)
		{
			if (dbConn == null)
				return;
			if (!suchVerzögerungsTimer.Enabled)
			{
				// The interval is set on every start, so the delay stays 500 ms whatever it was
				// set to before.
				suchVerzögerungsTimer.Interval = 500;
				suchVerzögerungsTimer.Start();
			}
		}

		#endregion

		#region private Methoden
		#region InitializeComponent
		/// <summary>
		/// The timer is created inside the components container, so disposing components in Dispose
		/// also disposes the timer.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lvWährung = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
			this.chKurzbezeichnung = new System.Windows.Forms.ColumnHeader();
			this.chBezeichnung = new System.Windows.Forms.ColumnHeader();
			this.chMandantenwährungsKurs = new System.Windows.Forms.ColumnHeader();
			this.chReferenzDatum = new System.Windows.Forms.ColumnHeader();
			this.chAktualisierungsDatum = new System.Windows.Forms.ColumnHeader();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbSuchText = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.suchVerzögerungsTimer = new System.Windows.Forms.Timer( this.components );
			this.panel1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add( this.groupBox3 );
			this.panel1.Controls.Add( this.groupBox1 );
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point( 0, 0 );
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size( 344, 464 );
			this.panel1.TabIndex = 18;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add( this.lvWährung );
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox3.Location = new System.Drawing.Point( 0, 56 );
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size( 344, 408 );
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Währung";
			// 
			// lvWährung
			// 
			this.lvWährung.AllowColumnReorder = true;
			this.lvWährung.BackColor = System.Drawing.SystemColors.Window;
			this.lvWährung.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.chKurzbezeichnung,
            this.chBezeichnung,
            this.chMandantenwährungsKurs,
            this.chReferenzDatum,
            this.chAktualisierungsDatum} );
			this.lvWährung.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvWährung.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lvWährung.FullRowSelect = true;
			this.lvWährung.GridLines = true;
			this.lvWährung.HideSelection = false;
			this.lvWährung.Location = new System.Drawing.Point( 3, 17 );
			this.lvWährung.MultiSelect = true;
			this.lvWährung.Name = "lvWährung";
			this.lvWährung.Protected = false;
			this.lvWährung.RecoverBackgroundColor = System.Drawing.Color.Empty;
			this.lvWährung.RecoverConditions = new bool[] {
        false,
        false,
        false,
        false,
        false};
			this.lvWährung.RecoverIndexes = new int[] {
        -1,
        -1};
			this.lvWährung.RecoverText = "";
			this.lvWährung.Size = new System.Drawing.Size( 338, 388 );
			this.lvWährung.SpalteAnpassen = true;
			this.lvWährung.SpaltenGeschützt = new int[] {
        0,
        0,
        0,
        0,
        0};
			this.lvWährung.TabIndex = 14;
			this.lvWährung.UseCompatibleStateImageBehavior = false;
			this.lvWährung.View = System.Windows.Forms.View.Details;
			// 
			// chKurzbezeichnung
			// 
			this.chKurzbezeichnung.Text = "ISO-Code";
			// 
			// chBezeichnung
			// 
			this.chBezeichnung.Text = "Bezeichnung";
			this.chBezeichnung.Width = 160;
			// 
			// chMandantenwährungsKurs
			// 
			this.chMandantenwährungsKurs.Text = "Fremdwährungskurs";
			this.chMandantenwährungsKurs.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.chMandantenwährungsKurs.Width = 80;
			// 
			// chReferenzDatum
			// 
			this.chReferenzDatum.Text = "Referenzdatum";
			this.chReferenzDatum.Width = 100;
			// 
			// chAktualisierungsDatum
			// 
			this.chAktualisierungsDatum.Text = "Aktualisierungsdatum";
			this.chAktualisierungsDatum.Width = 100;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add( this.tbSuchText );
			this.groupBox1.Controls.Add( this.label1 );
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point( 0, 0 );
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size( 344, 56 );
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Suche";
			// 
			// tbSuchText
			// 
			this.tbSuchText.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.tbSuchText.BackColor = System.Drawing.SystemColors.Window;
			this.tbSuchText.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbSuchText.Location = new System.Drawing.Point( 39, 24 );
			this.tbSuchText.MaxLength = 32767;
			this.tbSuchText.Name = "tbSuchText";
			this.tbSuchText.Size = new System.Drawing.Size( 240, 21 );
			this.tbSuchText.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Image = global::Forms.Properties.Resources.Lupe;
			this.label1.Location = new System.Drawing.Point( 8, 24 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 24, 21 );
			this.label1.TabIndex = 17;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;			
			// 
			// suchVerzögerungsTimer
			// 
			this.suchVerzögerungsTimer.Tick += new System.EventHandler( this.suchVerzögerungsTimer_Tick );
			// 
			// WährungsSuchPanel
			// 
			this.Controls.Add( this.panel1 );
			this.Name = "WährungsSuchPanel";
			this.Size = new System.Drawing.Size( 344, 464 );
			this.panel1.ResumeLayout( false );
			this.groupBox3.ResumeLayout( false );
			this.groupBox1.ResumeLayout( false );
			this.groupBox1.PerformLayout();
			this.ResumeLayout( false );

		}
		#endregion

		#region Ereignisbehandlung
		/// <summary>
		/// Stopping first makes each start one-shot. The very first tick only sets initialisiert
		/// and skips the search.
		/// </summary>
		private void suchVerzögerungsTimer_Tick(object sender, System.EventArgs e)
		{
			suchVerzögerungsTimer.Stop();
			if (!this.initialisiert)
			{
				this.initialisiert = true;
				return;
			}
			SucheBeginnen();
		}
		#endregion
		#endregion
	}
}
