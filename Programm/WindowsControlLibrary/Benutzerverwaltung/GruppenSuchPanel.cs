/*
 * Finds user groups and lists them in lvGruppen. Each edit of tbSuche and each change of
 * cobSuchArt reloads the list from the Benutzergruppen table through dbConn. The search text is
 * matched with LIKE, with * and ? turned into % and _ and a % appended, so it matches as a prefix.
 * Loading happens only with the group-viewing permission. After each load the list is sorted and
 * LVSuchEvent is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using System.ComponentModel;

namespace WindowsControlLibrary.Benutzerverwaltung
  {
  /// \~german
  /// Such-Panel für Gruppensuche
  /// \~english
  /// Search panel for group
  public class GruppenSuchPanel : SuchPanel
    {
    private IContainer components;
    /// \~german
    /// Gruppe Suche
    /// \~english
    /// Group search
    public GroupBox gbSuche;
    /// \~german
    /// Text Feld Suche
    /// \~english
    /// Textfield search
    public ZephirTextBox tbSuche;
    public ZephirComboBox cobSuchArt;
    public ZephirLabel laSuche;
    private GroupBox groupBox1;
    /// \~german
    /// Spaltenüberschrift
    /// \~english
    /// column header
    public ColumnHeader chNr;
    public ColumnHeader chName;
    public ColumnHeader chBeschreibung;
    private TextBox tbSearchResult;
    public BaseListView lvGruppen;

    /// <summary>
    /// Raised after each completed load, but not when dbConn is null or the permission is missing.
    /// </summary>
    public event EventHandler LVSuchEvent;
    #region Translations

    /// <summary>
    /// These translated labels are the combo box items and also the values LadenListViewGruppen
    /// compares cobSuchArt.Text against, so both uses must share the same strings.
    /// </summary>
    private string strAlleFelder = "Alle Felder".Translate();
    private string strNr = "Nr".Translate();
    private string strName = "Name".Translate();
    private string strBeschreibung = "Beschreibung".Translate();
    #endregion

    /// \~german
    ///  Konstruktor der Gruppen-Suchpanel
    /// \~english
    ///Constructor of group search panel
    public GruppenSuchPanel()
      {
      InitializeComponent();

      // Without a current user the constructor stops here: no column types are set and the combo
      // box stays empty.
      if (User.Current == null)
        return;

      // One entry per column, in the order chNr, chName, chBeschreibung.
      lvGruppen.SetColumnTypes(new ZephirColumnTypes[]
        {
        ZephirColumnTypes.STRING,
        ZephirColumnTypes.STRING,
        ZephirColumnTypes.STRING
        });

      if (User.Current == null)
        return;

      cobSuchArt.Items.Clear();
      cobSuchArt.Items.AddRange(new object[] { strAlleFelder, strNr, strName, strBeschreibung });
      // Setting SelectedIndex fires cobSuchArt_SelectedIndexChanged, which runs a load that
      // returns at once while dbConn is null.
      cobSuchArt.SelectedIndex = 0;
      }
    /// \~german
    /// ListView zeigt die Gruppen in Tabellenform
    /// \~english
    /// ListView shows user group in table
    public override BaseListView AktivesListView => lvGruppen;
    /// \~german
    /// Diese Methode lädt die Gruppen anhand der Sucheingabe ins ListView.
    /// \~english
    /// This method loads the groups into the ListView depending on the search input
    private void LadenListViewGruppen(string Eingabe, string Art)
      {
      // Without a connection the list keeps its items and no event is raised.
      if (dbConn == null) return;

      // Cleared before the permission check, so a user without the permission sees an empty list.
      lvGruppen.Items.Clear();

      String SQLQuery;
      if (User.Rechte.HasPermission(RechteTemplate.Adminrechte.EinsehenGruppen))
        {
        SQLQuery = "SELECT GruppenID,aName,aBeschreibung FROM Benutzergruppen WHERE ";
        // Example: "Adm*n?" becomes "Adm%n_", and the suffix added at the query call makes it
        // "Adm%n_%".
        Eingabe = Eingabe.Replace("*", "%");
        Eingabe = Eingabe.Replace("?", "_");
        // Any text other than the three column labels, including strAlleFelder, falls through to
        // the three-column OR search.
        if (Art == strNr)
          SQLQuery += "GruppenID LIKE @Eingabe";
        else if (Art == strName)
          SQLQuery += "aName LIKE @Eingabe";
        else if (Art == strBeschreibung)
          SQLQuery += "aBeschreibung LIKE @Eingabe";
        else
          SQLQuery += "(GruppenID LIKE @Eingabe OR aName LIKE @Eingabe OR aBeschreibung LIKE @Eingabe)";

        if (!User.Rechte.HasPermission(RechteTemplate.Adminrechte.EingeschraenktAufMandant))
          SQLQuery = SQLQuery ?? "";
        }
      else
        return;

      // The input goes in as a parameter. Each row holds GruppenID, aName and aBeschreibung in
      // that order.
      foreach (IList values in dbConn.getmore(SQLQuery, new Parameter("Eingabe", Eingabe + "%")))
        {
        ListViewItem lvi = new ListViewItem(values[0].ToString());
        lvi.SubItems.Add(values[1].ToString());
        lvi.SubItems.Add(values[2].ToString());

        // The tag keeps the group ID as an int, so the first column must come back as an int for
        // this cast to work.
        lvi.Tag = (int)values[0];
        lvGruppen.Items.Add(lvi);
        }
      // Sorts ascending on the number column after every load.
      lvGruppen.SortBy(0, true);
      OnLVSuchevent(new EventArgs());
      }
    /// \~german
    /// Sucht nach dem angegebenen Text, innerhalb der gewünschten Spalte
    /// \~english
    /// Search for a given text in the given column
    public override void SucheBeginnen()
      {
      LadenListViewGruppen(tbSuche.Text, cobSuchArt.Text);
      }
    /// \~german
    /// Selektiert das Suchtextfeld
    /// \~english
    /// Textbox is selected
    public override void SuchfeldFokussieren()
      {
      tbSuche.Focus();
      }

    /// <summary>
    /// Calls the base method only while the search box has focus, and reports that focus.
    /// </summary>
    public override bool tbSuchTextFokussieren()
      {
      if (tbSuche.Focused)
        base.tbSuchTextFokussieren();
      return tbSuche.Focused;
      }

    private void cobSuchArt_SelectedIndexChanged(object sender, EventArgs e)
      {
      // Switching the column reloads at once, using the current search text.
      LadenListViewGruppen(tbSuche.Text, cobSuchArt.Text);
      }

    protected virtual void OnLVSuchevent(EventArgs e)
      {
      LVSuchEvent?.Invoke(this, e);
      }

    private void tbSuche_TextChanged(object sender, EventArgs e)
    {
        // Each keystroke runs a new database query.
        LadenListViewGruppen(tbSuche.Text, cobSuchArt.Text);
    }

    protected override void Dispose( bool disposing )
      {
      if( disposing && (components != null) )
        {
        components.Dispose();
        }
      base.Dispose( disposing );
      }
    private void InitializeComponent()
      {
      this.lvGruppen = new WindowsControlLibrary.BaseControls.ListViewControl.BaseListView();
      this.chNr = new System.Windows.Forms.ColumnHeader();
      this.chName = new System.Windows.Forms.ColumnHeader();
      this.chBeschreibung = new System.Windows.Forms.ColumnHeader();
      this.tbSearchResult = new System.Windows.Forms.TextBox();
      this.gbSuche = new System.Windows.Forms.GroupBox();
      this.tbSuche = new WindowsControlLibrary.BaseControls.ZephirTextBox();
      this.cobSuchArt = new WindowsControlLibrary.BaseControls.ZephirComboBox();
      this.laSuche = new WindowsControlLibrary.BaseControls.ZephirLabel();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.gbSuche.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      this.lvGruppen.AllowColumnReorder = true;
      this.lvGruppen.BackColor = System.Drawing.SystemColors.Window;
      this.lvGruppen.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chNr,
            this.chName,
            this.chBeschreibung});
      this.lvGruppen.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lvGruppen.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lvGruppen.FullRowSelect = true;
      this.lvGruppen.GridLines = true;
      this.lvGruppen.HideSelection = false;
      this.lvGruppen.Location = new System.Drawing.Point(3, 17);
      this.lvGruppen.MultiSelect = true;
      this.lvGruppen.Name = "lvGruppen";
      this.lvGruppen.Protected = false;
      this.lvGruppen.RecoverBackgroundColor = System.Drawing.Color.Empty;
      this.lvGruppen.RecoverConditions = new bool[] {
        false,
        false,
        false,
        false,
        false};
      this.lvGruppen.RecoverIndexes = new int[] {
        -1,
        -1};
      this.lvGruppen.RecoverText = "";
      this.lvGruppen.Size = new System.Drawing.Size(386, 268);
      this.lvGruppen.SpalteAnpassen = true;
      this.lvGruppen.SpaltenGeschützt = new int[3];
      this.lvGruppen.TabIndex = 1;
      this.lvGruppen.UseCompatibleStateImageBehavior = false;
      this.lvGruppen.View = System.Windows.Forms.View.Details;
      // 
      // chNr
      // 
      this.chNr.Text = "Nr";
      this.chNr.Width = 50;
      // 
      // chName
      // 
      this.chName.Text = "Name";
      this.chName.Width = 110;
      // 
      // chBeschreibung
      // 
      this.chBeschreibung.Text = "Beschreibung";
      this.chBeschreibung.Width = 197;
      // 
      // tbSearchResult
      // 
      this.tbSearchResult.BackColor = System.Drawing.SystemColors.Control;
      this.tbSearchResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tbSearchResult.Location = new System.Drawing.Point(8, 56);
      this.tbSearchResult.Name = "tbSearchResult";
      this.tbSearchResult.ReadOnly = true;
      this.tbSearchResult.Size = new System.Drawing.Size(376, 14);
      this.tbSearchResult.TabIndex = 2;
      this.tbSearchResult.TabStop = false;
      // 
      // gbSuche
      // 
      this.gbSuche.Controls.Add(this.tbSearchResult);
      this.gbSuche.Controls.Add(this.tbSuche);
      this.gbSuche.Controls.Add(this.cobSuchArt);
      this.gbSuche.Controls.Add(this.laSuche);
      this.gbSuche.Dock = System.Windows.Forms.DockStyle.Top;
      this.gbSuche.Location = new System.Drawing.Point(0, 0);
      this.gbSuche.Name = "gbSuche";
      this.gbSuche.Size = new System.Drawing.Size(392, 80);
      this.gbSuche.TabIndex = 1;
      this.gbSuche.TabStop = false;
      this.gbSuche.Text = " Suche";
      // 
      // tbSuche
      // 
      this.tbSuche.BackColor = System.Drawing.SystemColors.Window;
      this.tbSuche.ForeColor = System.Drawing.SystemColors.ControlText;
      this.tbSuche.Location = new System.Drawing.Point(39, 24);
      this.tbSuche.MaxLength = 32767;
      this.tbSuche.Name = "tbSuche";
      this.tbSuche.Size = new System.Drawing.Size(176, 21);
      this.tbSuche.TabIndex = 0;
      this.tbSuche.TextChanged += new System.EventHandler(this.tbSuche_TextChanged);
      // 
      // cobSuchArt
      // 
      this.cobSuchArt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cobSuchArt.Location = new System.Drawing.Point(215, 24);
      this.cobSuchArt.Name = "cobSuchArt";
      this.cobSuchArt.SelectedID = 0;
      this.cobSuchArt.Size = new System.Drawing.Size(120, 23);
      this.cobSuchArt.TabIndex = 1;
      this.cobSuchArt.SelectedIndexChanged += new System.EventHandler(this.cobSuchArt_SelectedIndexChanged);
      // 
      // laSuche
      // 
      this.laSuche.Image = global::Forms.Properties.Resources.Lupe;
      this.laSuche.Location = new System.Drawing.Point(8, 24);
      this.laSuche.Name = "laSuche";
      this.laSuche.Size = new System.Drawing.Size(24, 21);
      this.laSuche.TabIndex = 0;
      this.laSuche.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.lvGruppen);
      this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox1.Location = new System.Drawing.Point(0, 80);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(392, 288);
      this.groupBox1.TabIndex = 3;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = " Gruppen";
      // 
      // GruppenSuchPanel
      // 
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.gbSuche);
      this.Name = "GruppenSuchPanel";
      this.Size = new System.Drawing.Size(392, 368);
      this.gbSuche.ResumeLayout(false);
      this.gbSuche.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

      }
    }//Class GruppenSuchPanel
  }//Namespace
