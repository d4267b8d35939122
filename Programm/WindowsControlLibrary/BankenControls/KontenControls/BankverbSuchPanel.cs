/*
 * Displays bank connections in an editable details list view with eight columns, and each row
 * keeps its Bankverbindung object in Tag. LadenListView rebuilds the whole list from a collection,
 * InsertListView appends one row, and UpdateListView rewrites the row found by Tag. All three fill
 * the cells the same way, grouping IBANs into blocks of four characters. Callers reach the list
 * view and its edit events through BankverbListView.
 */
#nullable disable
using System.ComponentModel;
using System.Windows.Forms;
using WindowsControlLibrary.BaseControls;
using ListViewControl = WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace WindowsControlLibrary.BankenControls.KontenControls;

/// <summary>
/// User-Steuerelement, welches eine Liste mit den Bankverbindungen zur Verfügung stellt
/// </summary>
public class BankverbSuchPanel : UserControl
{
    #region Member

    private IContainer components = null;
    /// <summary>
    /// Cells are addressed through each header's Index, its position in the Columns collection,
    /// which does not change when the user drags columns on screen under AllowColumnReorder.
    /// </summary>
    private ColumnHeader chBank;
    private ColumnHeader chBLZ;
    private ColumnHeader chKonto;
    private ColumnHeader chStandard;
    private ColumnHeader chBemerk;
    private ColumnHeader chSWIFT;
    private ColumnHeader chKontoinhaber;
    /// <summary>
    /// Gibt die bearbeitbare Listenansicht zurück
    /// </summary>
    public BaseEditableListView lvBankverb1;
    private FocusableGroupBox focusableGroupBox1;
    private ColumnHeader chIBAN;
	#endregion
		
	#region Konstruktor
	/// <summary>
	/// Der Konstruktor des BankverbSuchPanel
	/// </summary>
    public BankverbSuchPanel()
	{
		InitializeComponent();
	    // Column types and the localized caption are set only when a user is logged in; otherwise
	    // the designer caption "?" stays on the standard column.
	    if (User.Current != null)
	    {
	        // One STRING type for each of the eight columns added in InitializeComponent.
	        lvBankverb1.SetColumnTypes(ListViewControl.ZephirColumnTypes.STRING, ListViewControl.ZephirColumnTypes.STRING,
	                                   ListViewControl.ZephirColumnTypes.STRING, ListViewControl.ZephirColumnTypes.STRING,
	                                   ListViewControl.ZephirColumnTypes.STRING, ListViewControl.ZephirColumnTypes.STRING,
	                                   ListViewControl.ZephirColumnTypes.STRING, ListViewControl.ZephirColumnTypes.STRING);

	        chStandard.Text = Sprachtools.TranslateDom(Domain.Fibu, "Std.");
	    }
	}
	#endregion
		
	#region Methoden
	#region Member

    /// <summary>
    /// Gibt die bearbeitbare Listenansicht zurück
    /// </summary>
    public BaseEditableListView BankverbListView
    {
        get { return lvBankverb1; }
    }

    /// <summary>
    /// Erstellt ein neues Listenelement und fügt dieses ein.
    /// </summary>
    /// <param name="Bankverbindung">Die Bankverbindung, die eingefügt werden soll.</param>
    public void InsertListView(Bankverbindung Bankverbindung)
    {
        // Starts with one empty string per column, so every SubItems index used below already
        // exists.
        var item = new ListViewItem(new string[lvBankverb1.Columns.Count]);

        // A connection without a bank shows empty Bank and BLZ cells.
        item.SubItems[chBank.Index].Text = Bankverbindung.Bank == null ? "" : Bankverbindung.Bank.Name;
        item.SubItems[chIBAN.Index].Text = this.IBANtoIBANFormatieret(Bankverbindung.IBAN);
        item.SubItems[chBLZ.Index].Text = Bankverbindung.Bank == null ? "" : Bankverbindung.Bank.BLZ;
        item.SubItems[chBemerk.Index].Text = Bankverbindung.Bemerkung;
        item.SubItems[chKonto.Index].Text = Bankverbindung.Kontonummer;
        item.SubItems[chStandard.Index].Text = Bankverbindung.Standard ? "X" : "";
        item.SubItems[chSWIFT.Index].Text = Bankverbindung.SWIFT;
        // The account holder comes from the owning collection, so every row of one collection
        // shows the same holder.
        item.SubItems[chKontoinhaber.Index].Text = Bankverbindung.Bankverbindungen.KontoInhaber;

        item.Tag = Bankverbindung;

        lvBankverb1.Items.Add(item);

        // The appended row becomes focused and selected.
        item.Focused = true;
        item.Selected = true;
    }

    /// <summary>
    /// Lädt die Listenansicht.
    /// </summary>
    /// <param name="Bankverbindungen">Die Liste der Bankverbindungen, die angezeigt werden sollen</param>
    public void LadenListView(Bankverbindungen Bankverbindungen)
    {
        // Clears the list first, so each call is a full rebuild rather than a merge.
        BankverbListView.Empty();

        foreach (Bankverbindung bankverbindung in Bankverbindungen)
        {
            var item = new ListViewItem(new string[lvBankverb1.Columns.Count]);

            item.SubItems[chBank.Index].Text = bankverbindung.Bank == null ? "" : bankverbindung.Bank.Name;
            item.SubItems[chIBAN.Index].Text = this.IBANtoIBANFormatieret(bankverbindung.IBAN);
            item.SubItems[chBLZ.Index].Text = bankverbindung.Bank == null ? "" : bankverbindung.Bank.BLZ;
            item.SubItems[chBemerk.Index].Text = bankverbindung.Bemerkung;
            item.SubItems[chKonto.Index].Text = bankverbindung.Kontonummer;
            item.SubItems[chStandard.Index].Text = bankverbindung.Standard ? "X" : "";
            item.SubItems[chSWIFT.Index].Text = bankverbindung.SWIFT;
            item.SubItems[chKontoinhaber.Index].Text = bankverbindung.Bankverbindungen.KontoInhaber;

            item.Tag = bankverbindung;

            lvBankverb1.Items.Add(item);

            // Each standard row is selected as it is added; if several are standard, focus ends on
            // the last of them.
            if (bankverbindung.Standard)
            {
                lvBankverb1.Focus();
                item.Focused = true;
                item.Selected = true;
            }
        }
    }

    /// <summary>
    /// Setzt eine IBAN in das IBAN-Format um.
    /// </summary>
    /// <param name="IBAN">Die zu formatierende IBAN</param>
    /// <returns></returns>
    string IBANtoIBANFormatieret(string IBAN)
    {
        // Strings of up to four characters, including the empty string, are returned unchanged.
        if(IBAN.Length <= 4)
        {
            return IBAN;
        }
        string IBANformatierung = "";
        int Zähler = 0;
        foreach(char Zeichen in IBAN)
        {
            // A space goes before characters 4, 8, 12 and so on (counting from 0), for example
            // DE89370400440532013000 becomes DE89 3704 0044 0532 0130 00; spaces already in the
            // input are copied and counted.
            if (Zähler % 4 == 0 && Zähler != 0)
            {
                IBANformatierung += " ";
            }

            IBANformatierung += Zeichen.ToString();

            Zähler++;
        }
        return IBANformatierung;
    }

    /// <summary>
    /// Updated ein entsprechendes Listenelement, wenn die Checkliste geändert wurde.
    /// </summary>
    /// <param name="Bankverbindung">Die zu updatende Bankverbindung.</param>
    public void UpdateListView(Bankverbindung Bankverbindung)
    {
        // The row is matched by object reference in Tag; a connection that has no row is ignored.
        ListViewItem item = lvBankverb1.FindByTag(Bankverbindung);
        if (item != null)
        {
            item.SubItems[chBank.Index].Text = Bankverbindung.Bank == null ? "" : Bankverbindung.Bank.Name;
            item.SubItems[chIBAN.Index].Text = this.IBANtoIBANFormatieret(Bankverbindung.IBAN);
            item.SubItems[chBLZ.Index].Text = Bankverbindung.Bank == null ? "" : Bankverbindung.Bank.BLZ;
            item.SubItems[chBemerk.Index].Text = Bankverbindung.Bemerkung;
            item.SubItems[chKonto.Index].Text = Bankverbindung.Kontonummer;
            item.SubItems[chStandard.Index].Text = Bankverbindung.Standard ? "X" : "";
            item.SubItems[chSWIFT.Index].Text = Bankverbindung.SWIFT;
            item.SubItems[chKontoinhaber.Index].Text = Bankverbindung.Bankverbindungen.KontoInhaber;
        }
    }

    /// <summary>
    /// Bereinigt alle belegten Ressourcen.
    /// </summary>
    /// <param name="disposing">True wenn Unmanaged Ressourcen bereinigt werden sollen, ansonsten false.</param>
    protected override void Dispose(bool disposing)
	{
		// The designer container is disposed only on explicit disposal, before the base class
		// releases the control.
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}
	#endregion

	#region Vom Komponenten-Designer generierter Code
	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung.
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
        this.focusableGroupBox1 = new WindowsControlLibrary.BaseControls.FocusableGroupBox();
        this.lvBankverb1 = new WindowsControlLibrary.SpecialControls.BaseEditableListView();
        this.chBank = new System.Windows.Forms.ColumnHeader();
        this.chIBAN = new System.Windows.Forms.ColumnHeader();
        this.chBLZ = new System.Windows.Forms.ColumnHeader();
        this.chKonto = new System.Windows.Forms.ColumnHeader();
        this.chStandard = new System.Windows.Forms.ColumnHeader();
        this.chBemerk = new System.Windows.Forms.ColumnHeader();
        this.chSWIFT = new System.Windows.Forms.ColumnHeader();
        this.chKontoinhaber = new System.Windows.Forms.ColumnHeader();
        this.focusableGroupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // focusableGroupBox1
        // 
        this.focusableGroupBox1.Controls.Add(this.lvBankverb1);
        this.focusableGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.focusableGroupBox1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.focusableGroupBox1.ForeColor = System.Drawing.Color.Black;
        this.focusableGroupBox1.Location = new System.Drawing.Point(0, 0);
        this.focusableGroupBox1.Name = "focusableGroupBox1";
        this.focusableGroupBox1.Size = new System.Drawing.Size(520, 488);
        this.focusableGroupBox1.TabIndex = 7;
        this.focusableGroupBox1.TabStop = false;
        this.focusableGroupBox1.Text = "Bankverbindungen";
        // 
        // lvBankverb1
        // 
        this.lvBankverb1.AllowColumnReorder = true;
        this.lvBankverb1.BackColor = System.Drawing.SystemColors.Window;
        this.lvBankverb1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chBank,
            this.chIBAN,
            this.chBLZ,
            this.chKonto,
            this.chStandard,
            this.chBemerk,
            this.chSWIFT,
            this.chKontoinhaber});
        this.lvBankverb1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvBankverb1.ForeColor = System.Drawing.SystemColors.ControlText;
        this.lvBankverb1.FullRowSelect = true;
        this.lvBankverb1.GridLines = true;
        this.lvBankverb1.HideSelection = false;
        this.lvBankverb1.ItemBearbeitenAktion = WindowsControlLibrary.SpecialControls.ItemBearbeitenAktion.Doppelklick;
        this.lvBankverb1.Location = new System.Drawing.Point(3, 17);
        this.lvBankverb1.Name = "lvBankverb1";
        this.lvBankverb1.Protected = false;
        this.lvBankverb1.Size = new System.Drawing.Size(514, 468);
        this.lvBankverb1.SpalteAnpassen = true;
        this.lvBankverb1.SpaltenGeschützt = new int[7];
        this.lvBankverb1.TabIndex = 6;
        this.lvBankverb1.UseCompatibleStateImageBehavior = false;
        this.lvBankverb1.View = System.Windows.Forms.View.Details;
        // 
        // chBank
        // 
        this.chBank.Text = "Bank";
        this.chBank.Width = 160;
        // 
        // chIBAN
        // 
        this.chIBAN.Text = "IBAN";
        this.chIBAN.Width = 100;
        // 
        // chBLZ
        // 
        this.chBLZ.Text = "BLZ";
        this.chBLZ.Width = 100;
        // 
        // chKonto
        // 
        this.chKonto.Text = "Kontonummer";
        this.chKonto.Width = 100;
        // 
        // chStandard
        // 
        this.chStandard.Text = "?";
        // 
        // chBemerk
        // 
        this.chBemerk.Text = "Bemerkungen";
        this.chBemerk.Width = 190;
        // 
        // chSWIFT
        // 
        this.chSWIFT.Text = "SWIFT-BIC";
        this.chSWIFT.Width = 100;
        // 
        // chKontoinhaber
        // 
        this.chKontoinhaber.Text = "Kontoinhaber";
        this.chKontoinhaber.Width = 190;
        // 
        // BankverbSuchPanel
        // 
        this.Controls.Add(this.focusableGroupBox1);
        this.Name = "BankverbSuchPanel";
        this.Size = new System.Drawing.Size(520, 488);
        this.focusableGroupBox1.ResumeLayout(false);
        this.ResumeLayout(false);

	}
	#endregion
	#endregion
}
