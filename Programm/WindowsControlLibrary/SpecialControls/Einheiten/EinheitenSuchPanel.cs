/*
 * Shows the units of one category that match a typed prefix, in a details list view. The
 * constructor fills the category combo, and that selection already runs a first search through the
 * event handlers wired in InitializeComponent. Changing the combo or the text always calls
 * SucheBeginnen(object), which loads the category's units, filters them and replaces every row.
 * UpdateListViewItem writes each cell by header Index, so it depends on the column order fixed in
 * InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Einheiten;

/// <summary>
/// Search panel listing units, filtered by category and by a prefix of a symbol or name.
/// </summary>
public class EinheitenSuchPanel : SuchPanel
{
    public EinheitenTabelle Einheiten;
    public int ID;
    private IContainer components;
    private GroupBox gbSuche;
    public ZephirComboBox cobSuchArt;
    private ZephirLabel laSuche;
    private GroupBox groupBox1;
    public BaseListView lvEinheiten;
    public ColumnHeader chBezeichnung;
    public ColumnHeader chEinheitenzeichen;
    private ColumnHeader chFaktor;
    private ZephirLabel label1;
    private ZephirTextBox tbSuche;
    private ColumnHeader chKategorie;
    private ColumnHeader chStandard;
    private ColumnHeader chSystemeinheit;
    private ColumnHeader chGesperrt;
    private ColumnHeader chEinheitenKürzelERechnung;
    /// <summary>
    /// Both separators are listed because the factor text follows the current culture.
    /// </summary>
    private char[] sep = new char[2] { '.', ',' };

    public EinheitenSuchPanel()
    {
        InitializeComponent();
        // This assignment goes through the overridden setter below, which also picks up the
        // database connection.
        User = User.Current;
        // Without a current user the panel stays empty: no combo entries, no first search and no
        // column types.
        if (User == null)
        {
            return;
        }

        cobSuchArt.Items.Clear();
        // Entry 0 is a plain string, not an EinheitKategorie, so the as-cast in SucheBeginnen
        // turns it into null.
        int index = cobSuchArt.Items.Add(Sprachtools.Translate("Alle Einheiten"));
        cobSuchArt.Items.AddRange(EinheitKategorie.GetValues());
        // Moving from -1 to this index raises SelectedIndexChanged, which runs a first search.
        cobSuchArt.SelectedIndex = index;
        // The array is indexed by each header's Index, so the mapping holds whatever order the
        // columns are added in.
        ZephirColumnTypes[] zephirColumnTypes = new ZephirColumnTypes[lvEinheiten.Columns.Count];
        zephirColumnTypes[chEinheitenzeichen.Index] = ZephirColumnTypes.STRING;
        zephirColumnTypes[chBezeichnung.Index] = ZephirColumnTypes.STRING;
        zephirColumnTypes[chKategorie.Index] = ZephirColumnTypes.STRING;
        zephirColumnTypes[chFaktor.Index] = ZephirColumnTypes.DECIMAL;
        zephirColumnTypes[chStandard.Index] = ZephirColumnTypes.STRING;
        zephirColumnTypes[chSystemeinheit.Index] = ZephirColumnTypes.STRING;
        zephirColumnTypes[chGesperrt.Index] = ZephirColumnTypes.STRING;
        zephirColumnTypes[chEinheitenKürzelERechnung.Index] = ZephirColumnTypes.STRING;
        lvEinheiten.SetColumnTypes(zephirColumnTypes);
    }

    public BaseListView EinheitenListView => lvEinheiten;

    public override BaseListView AktivesListView => lvEinheiten;

    /// <summary>
    /// Only a setter is overridden, so reading User still uses the base implementation.
    /// </summary>
    public override User User
    {
        set
        {
            base.User = value;
            if (value != null)
	        {
                // The connection is taken only for a non-null user.
                dbConn = DatabaseLibrary.DbConnection.Current;
	        }
        }
    }

    /// <summary>
    /// Keinesuche locks the combo only after the search for Kategorie has already run.
    /// </summary>
    public void SetFesteEinheitenkategorie(bool Keinesuche, EinheitKategorie Kategorie)
    {
        // Changing the item raises SelectedIndexChanged and reruns the search. Protected locks the
        // combo when Keinesuche is set.
        cobSuchArt.SelectedItem = Kategorie;
        cobSuchArt.Protected = Keinesuche;
    }

    public override void SucheBeginnen()
    {
        SucheBeginnen(cobSuchArt.SelectedItem);
    }

    /// <summary>
    /// All matches are collected first, so the visible list is cleared and refilled in one step
    /// only after filtering ends.
    /// </summary>
    private void SucheBeginnen(object Art)
    {
        List<Einheit> list = EinheitenTabelle.LadeEinheitenDurchKategorie(Art as EinheitKategorie);
        List<ListViewItem> treffer = new List<ListViewItem>(100);
        // The text is trimmed once. "*" lists every unit of the category.
        string suchText = tbSuche.Text.Trim();
        foreach (Einheit einheit in list)
        {
            bool gefunden = false;
            // With empty text the flag is not strictly needed for most units, because
            // StartsWith("") is true for any symbol or name. It still lists a unit whose symbol
            // and name lists are both empty.
            if (suchText.Trim() == "" || suchText == "*")
            {
                gefunden = true;
            }

            // Example: "m" matches the symbols "m" and "mm" but not "M". It also matches the name
            // "Meter", because names ignore case.
            foreach (string zeichen in einheit.Einheitenzeichen_Liste)
            {
                // Symbols compare case-sensitively while names ignore case. Any variant in either
                // list that starts with the text counts as a match.
                if (zeichen.StartsWith(suchText, ignoreCase: false, CultureInfo.InvariantCulture))
                {
                    gefunden = true;
                    break;
                }
            }

            foreach (string bezeichnung in einheit.Bezeichnung_Liste)
            {
                if (bezeichnung.StartsWith(suchText, ignoreCase: true, CultureInfo.InvariantCulture))
                {
                    gefunden = true;
                    break;
                }
            }

            if (gefunden)
            {
                // One empty sub-item is created per column, so UpdateListViewItem can write by
                // header index.
                ListViewItem listViewItem = new ListViewItem(new string[lvEinheiten.Columns.Count]);
                UpdateListViewItem(listViewItem, einheit);
                treffer.Add(listViewItem);
            }
        }

        // Old rows are removed even when nothing matched, which leaves an empty list.
        lvEinheiten.Items.Clear();
        // Rows are added between BeginUpdate and EndUpdate to avoid a repaint per row. SortBy then
        // reapplies the list's sort.
        lvEinheiten.BeginUpdate();
        foreach (ListViewItem zeile in treffer)
        {
            lvEinheiten.Items.Add(zeile);
        }

        lvEinheiten.SortBy();
        lvEinheiten.EndUpdate();
    }

    public override void SuchfeldFokussieren()
    {
        tbSuche.Focus();
    }

    /// <summary>
    /// LVI needs at least as many sub-items as there are columns, otherwise the index access fails.
    /// Every cell is overwritten, so calling this again on an existing row refreshes it.
    /// </summary>
    public void UpdateListViewItem(ListViewItem LVI, Einheit Einheit)
    {
        LVI.SubItems[chBezeichnung.Index].Text = Einheit.BezeichnungÜbersetzt;
        LVI.SubItems[chEinheitenzeichen.Index].Text = Einheit.EinheitenZeichenÜbersetzt;
        LVI.SubItems[chKategorie.Index].Text = Einheit.Kategorie.ToString();
        string text = Einheit.Faktor.ToString();
        // Trailing zeros are trimmed only when a separator is present: "2.5000" becomes "2.5" and
        // "1,000" becomes "1", while "1000" stays as is.
        LVI.SubItems[chFaktor.Index].Text = ((text.IndexOfAny(sep) == -1) ? text : text.TrimEnd('0').TrimEnd(sep));
        // A dot marks a set flag. A cleared flag leaves the cell empty, so these columns sort as
        // plain strings.
        LVI.SubItems[chStandard.Index].Text = ((Einheit.StandardEinheit ? "●" : ""));
        LVI.SubItems[chSystemeinheit.Index].Text = ((Einheit.SystemEigen ? "●" : ""));
        LVI.SubItems[chGesperrt.Index].Text = ((Einheit.Gesperrt ? "●" : ""));
        LVI.SubItems[chEinheitenKürzelERechnung.Index].Text = Einheit.CodeElektronischeRechnung;
        // The dialog reads the selected unit back from this Tag.
        LVI.Tag = Einheit;
    }

    /// <summary>
    /// This handler also fires when code sets SelectedIndex or SelectedItem, as in the constructor
    /// and SetFesteEinheitenkategorie.
    /// </summary>
    private void cobSuchArt_SelectedIndexChanged(object sender, EventArgs e)
    {
        SucheBeginnen(cobSuchArt.SelectedItem);
    }

    private void tbSuche_TextChanged(object sender, EventArgs e)
    {
        // Every keystroke reloads the category's units and rebuilds the whole list.
        SucheBeginnen();
    }

    /// <summary>
    /// When disposing is false, the managed container is left alone and only the base class runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// The AddRange order sets each header's Index: symbol 0, name 1, factor 2, category 3.
    /// AllowColumnReorder changes only DisplayIndex, so the Index-based mapping still holds after
    /// the user drags columns. gbSuche is added last so it docks at the top first, and the filled
    /// groupBox1 takes the rest. The handlers are attached here, before the constructor fills the
    /// combo.
    /// </summary>
    private void InitializeComponent()
    {
        gbSuche = new GroupBox();
        tbSuche = new ZephirTextBox();
        label1 = new ZephirLabel();
        cobSuchArt = new ZephirComboBox();
        laSuche = new ZephirLabel();
        groupBox1 = new GroupBox();
        lvEinheiten = new BaseListView();
        chEinheitenzeichen = new ColumnHeader();
        chBezeichnung = new ColumnHeader();
        chFaktor = new ColumnHeader();
        chKategorie = new ColumnHeader();
        chStandard = new ColumnHeader();
        chSystemeinheit = new ColumnHeader();
        chGesperrt = new ColumnHeader();
        chEinheitenKürzelERechnung = new ColumnHeader();
        gbSuche.SuspendLayout();
        groupBox1.SuspendLayout();
        SuspendLayout();
        gbSuche.Controls.Add(tbSuche);
        gbSuche.Controls.Add(label1);
        gbSuche.Controls.Add(cobSuchArt);
        gbSuche.Controls.Add(laSuche);
        gbSuche.Dock = DockStyle.Top;
        gbSuche.Location = new System.Drawing.Point(0, 0);
        gbSuche.Name = "gbSuche";
        gbSuche.Size = new System.Drawing.Size(448, 72);
        gbSuche.TabIndex = 0;
        gbSuche.TabStop = false;
        gbSuche.Text = "Suche";
        tbSuche.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        tbSuche.BackColor = System.Drawing.SystemColors.Window;
        tbSuche.ForeColor = System.Drawing.SystemColors.ControlText;
        tbSuche.Location = new System.Drawing.Point(38, 16);
        tbSuche.MaxLength = 32767;
        tbSuche.Name = "tbSuche";
        tbSuche.Size = new System.Drawing.Size(386, 21);
        tbSuche.TabIndex = 1;
        tbSuche.TextChanged += new System.EventHandler(tbSuche_TextChanged);
        label1.Image = global::Forms.Properties.Resources.Lupe;
        label1.Location = new System.Drawing.Point(8, 19);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(24, 21);
        label1.TabIndex = 0;
        label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        cobSuchArt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        cobSuchArt.DropDownStyle = ComboBoxStyle.DropDownList;
        cobSuchArt.Location = new System.Drawing.Point(88, 40);
        cobSuchArt.Name = "cobSuchArt";
        cobSuchArt.SelectedID = 0;
        cobSuchArt.Size = new System.Drawing.Size(336, 23);
        cobSuchArt.TabIndex = 3;
        cobSuchArt.SelectedIndexChanged += new System.EventHandler(cobSuchArt_SelectedIndexChanged);
        laSuche.AutoSize = true;
        laSuche.Location = new System.Drawing.Point(8, 43);
        laSuche.Name = "laSuche";
        laSuche.Size = new System.Drawing.Size(60, 15);
        laSuche.TabIndex = 2;
        laSuche.Text = "Kategorie";
        laSuche.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        groupBox1.Controls.Add(lvEinheiten);
        groupBox1.Dock = DockStyle.Fill;
        groupBox1.Location = new System.Drawing.Point(0, 72);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new System.Drawing.Size(448, 261);
        groupBox1.TabIndex = 1;
        groupBox1.TabStop = false;
        groupBox1.Text = "Einheiten";
        lvEinheiten.AllowColumnReorder = true;
        lvEinheiten.BackColor = System.Drawing.SystemColors.Window;
        lvEinheiten.Columns.AddRange(new ColumnHeader[8] { chEinheitenzeichen, chBezeichnung, chFaktor, chKategorie, chStandard, chSystemeinheit, chGesperrt, chEinheitenKürzelERechnung });
        lvEinheiten.Dock = DockStyle.Fill;
        lvEinheiten.ForeColor = System.Drawing.SystemColors.ControlText;
        lvEinheiten.FullRowSelect = true;
        lvEinheiten.GridLines = true;
        lvEinheiten.HideSelection = false;
        lvEinheiten.Location = new System.Drawing.Point(3, 17);
        lvEinheiten.MultiSelect = true;
        lvEinheiten.Name = "lvEinheiten";
        lvEinheiten.Protected = false;
        lvEinheiten.RecoverBackgroundColor = System.Drawing.Color.Empty;
        lvEinheiten.RecoverConditions = new bool[5];
        lvEinheiten.RecoverIndexes = new int[2] { -1, -1 };
        lvEinheiten.RecoverText = "";
        lvEinheiten.Size = new System.Drawing.Size(442, 241);
        lvEinheiten.SpalteAnpassen = true;
        lvEinheiten.SpaltenGeschützt = new int[11];
        lvEinheiten.TabIndex = 0;
        lvEinheiten.UseCompatibleStateImageBehavior = false;
        lvEinheiten.View = View.Details;
        chEinheitenzeichen.Text = "Einheitenzeichen";
        chEinheitenzeichen.Width = 86;
        chBezeichnung.Text = "Einheitenname";
        chBezeichnung.Width = 202;
        chFaktor.Text = "Faktor";
        chFaktor.TextAlign = HorizontalAlignment.Right;
        chFaktor.Width = 107;
        chKategorie.Text = "Kategorie";
        chStandard.Text = "Standardeinheit";
        chStandard.TextAlign = HorizontalAlignment.Center;
        chSystemeinheit.Text = "Systemeinheit";
        chSystemeinheit.TextAlign = HorizontalAlignment.Center;
        chGesperrt.Text = "Gesperrt";
        chGesperrt.TextAlign = HorizontalAlignment.Center;
        chEinheitenKürzelERechnung.Text = "Code elektr. Rechnung";
        chEinheitenKürzelERechnung.Width = 86;
        Controls.Add(groupBox1);
        Controls.Add(gbSuche);
        Name = "EinheitenSuchPanel";
        Size = new System.Drawing.Size(448, 333);
        gbSuche.ResumeLayout(false);
        gbSuche.PerformLayout();
        groupBox1.ResumeLayout(false);
        ResumeLayout(false);
    }
}
