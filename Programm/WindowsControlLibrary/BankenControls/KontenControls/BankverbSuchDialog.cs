/*
 * Shows a collection of bank connections in the embedded panel and lets the user add, edit, delete
 * and pick one, with each action opening its own form or prompt. The constructor stores the
 * collection and flags, rebuilds the toolbar, wires the list view's selection and edit events, and
 * fills the list. Selection changes keep the bankverbindung field in step with the first selected
 * row, and UpdateButtons derives the toolbar state from that field. On closing, a non-empty
 * collection without a standard entry blocks the close, and a DialogResult of OK saves the whole
 * collection, cancelling the close if saving fails.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Änderungsverfolgung;
using CallaTia.Basis;

namespace WindowsControlLibrary.BankenControls.KontenControls;

/// <summary>
/// Führt den Suchdialog nach Bankverbindungen durch
/// </summary>
public class BankverbSuchDialog : MdiToolbarForm
{
    /// <summary>
    /// Ermöglicht die Änderungsverfolgung der Bankverbindungen
    /// </summary>
    private DatensatzHistory geschäftspartnerHistory;

    /// <summary>
    /// Die zu prüfenden Bankverbindungen
    /// </summary>
    private Bankverbindungen bankverbindungen;
    /// <summary>
    /// Die ausgewählte Bankverbindung
    /// </summary>
    private Bankverbindung bankverbindung = null;

    /// <summary>
    /// Passed on unchanged to every BankverbindungEintragFormular that Neu and Bearbeiten open.
    /// </summary>
    private bool mandantenverbindung;
    /// <summary>
    /// When true, OnClosing shows an informational notice if the first selected row is not the
    /// standard connection.
    /// </summary>
    private bool meldungausgeben;
    private IContainer components = null;
    private BankverbSuchPanel bankverbSuchPanel1;
    /// <summary>
    /// Closes the dialog through OnToolstripItemClick; the constructor removes it from the toolbar
    /// when Einfügenentfernen is true.
    /// </summary>
    private ToolStripButton tsÜbernehmen;

    /// <summary>
    /// Konstruktor des BankverbSuchDialogs
    /// </summary>
    /// <param name="Bankverbindungen"></param>
    /// <param name="GeschäftspartnerHistory"></param>
    /// <param name="Einfügenentfernen"></param>
    /// <param name="Mandantenverbindung"></param>
    /// <param name="Meldungausgeben"></param>
    public BankverbSuchDialog(Bankverbindungen Bankverbindungen, DatensatzHistory GeschäftspartnerHistory, bool Einfügenentfernen, bool Mandantenverbindung, bool Meldungausgeben)
        : base(LizenzTyp.Starter, WindowsControlLibrary.Benutzerverwaltung.Rolle.Null)
    {
        // Creates bankverbSuchPanel1 and tsÜbernehmen, which every later line of the constructor
        // dereferences.
        InitializeComponent();
        InitForm(null, null, true);

        // Without a current user the constructor stops here: no fields are stored, no events are
        // wired and the list stays empty, so bankverbindungen remains null and OnClosing treats it
        // as an empty collection.
        if (User.Current == null)
            return;

        geschäftspartnerHistory = GeschäftspartnerHistory;
        bankverbindungen = Bankverbindungen;
        mandantenverbindung = Mandantenverbindung;
        meldungausgeben = Meldungausgeben;
        // Must run before the removal below, because it clears the toolbar and adds tsÜbernehmen
        // again.
        LoadDefaultButtons();

        // List view events call the same methods as the toolbar, so double-click and context
        // actions pass the same Enabled guards.
        bankverbSuchPanel1.BankverbListView.SelectedIndexChanged += BankverbListView_SelectedIndexChanged;
        bankverbSuchPanel1.BankverbListView.ItemBearbeiten += BankverbListView_ItemBearbeiten;
        bankverbSuchPanel1.BankverbListView.ItemLöschen += BankverbListView_ItemLöschen;
        bankverbSuchPanel1.BankverbListView.ItemHinzufügen += BankverbListView_ItemHinzufügen;
        bankverbSuchPanel1.LadenListView(bankverbindungen);

        // AbbrechenButton ausblenden, weil es OK-Button gibt
        buAbbrechen.Visible = false;

        if (Einfügenentfernen)
        {
            toolStripBase.Items.Remove(tsÜbernehmen);
        }
    }

    /// <summary>
    /// Gibt den aktuellen Datensatz zurück.
    /// </summary>
    protected override IDatensatz Datensatz
    {
        // Always null; the dialog works on the collection rather than on a single record.
        get { return null; }
    }

    /// <summary>
    /// Gibt die aktuelle Bankverbindung zurück
    /// </summary>
    public Bankverbindung Bankverbindung
    {
        get { return bankverbindung; }
    }

    /// <summary>
    /// Öffnet die ausgewählte Bankverbindung zum Ändern.
    /// </summary>
    protected override void Bearbeiten()
    {
        // Mirrors the button state set in UpdateButtons, so a list-view double-click cannot edit
        // while the button is disabled, for example during IsEditiermodus.
        if (!tsBearbeiten.Enabled)
            return;

        if (Bankverbindung != null)
        {
            // Kept in a local because the reload below replaces all list items; the same object
            // reference is then used to find its new row by Tag and to log its bank name.
            var bearbeitet = bankverbindung;
            using (var dlg = new BankverbindungEintragFormular(bearbeitet, mandantenverbindung))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // A full reload selects standard rows, so the edited entry is reselected
                    // explicitly by its Tag afterwards.
                    bankverbSuchPanel1.LadenListView(bankverbindungen);
                    var item = bankverbSuchPanel1.lvBankverb1.FindByTag(bearbeitet);
                    if (item != null)
                        item.Selected = true;

                    UpdateButtons();
                    // Logs only when a history was supplied and the connection has a bank, because
                    // the bank name is the label of the history entry.
                    if (geschäftspartnerHistory != null && bearbeitet.Bank != null)
                    {
                        geschäftspartnerHistory.LogPositionGeändert(
                            Sprachtools.Translate("Bankverbindung"),
                            bearbeitet.Bank.Name, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Zeigt einen Hinweis an, dass kein passendes Formular vorhanden ist
    /// </summary>
    protected void Drucken()
    {
        // Only shows a notice; nothing is printed.
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es wurde leider kein passendes " +
            "Formular gefunden.\nBitte wenden Sie sich an Ihren Fachhändler."), Sprachtools.Translate("Hilfe"), MessageBoxButtons.OK);
    }

    protected override void Kopieren()
    {
    }

    /// <summary>
    /// Lädt die ToolstripButtons für die ContextMenuStrip.
    /// </summary>
    private void LoadDefaultButtons()
    {
        // Replaces whatever the base form put in the toolbar with this fixed set and order.
        toolStripBase.Items.Clear();

        toolStripBase.Items.AddRange(new ToolStripItem[] { tsNeu, tsBearbeiten, tsLöschen, tsÜbernehmen, tsHilfe, tsBeenden });
    }

    /// <summary>
    /// Löscht den Datensatz aus der Datenbank.
    /// </summary>
    protected override void Löschen()
    {
        // Same guard as in Bearbeiten: the delete button is enabled only while a row is selected.
        if (!tsLöschen.Enabled)
            return;

        if (bankverbindung != null)
        {
            // A standard connection that belongs to a collection is refused with a message before
            // any confirmation prompt.
            if (bankverbindung.Bankverbindungen != null && bankverbindung.Standard)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate(
                                                                 "Die Standardbankverbindung darf nicht gelöscht werden"),
                                                             Sprachtools.Translate("Löschen"), MessageBoxButtons.OK,
                                                             MessageBoxIcon.Asterisk);
                return;
            }

            if (VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate(
                                              "Wollen Sie diese Bankverbindung wirklich löschen?"), "",
                                          MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                try
                {
                    // The bank is read before Delete, and the history log below uses this local
                    // rather than the deleted object.
                    Bank bank = bankverbindung.Bank;
                    this.Bankverbindung.Delete();
                    bankverbSuchPanel1.BankverbListView.DeleteItemByTag(this.Bankverbindung, true);
                    UpdateButtons();

                    if (geschäftspartnerHistory != null && bank != null)
                    {
                        geschäftspartnerHistory.LogPositionGelöscht(
                            Sprachtools.Translate("Bankverbindung"), bank.Name, true);
                    }
                }
                catch (Exception)
                {
                    // Any exception from Delete or from the list update ends here; nothing is
                    // logged to the history in that case.
                    VerweisManager.SendeNachricht(
                        Sprachtools.Translate("Die Bankverbindung konnte nicht gelöscht werden." +
                                        " Eventuell wird sie noch verwendet. Wenn Sie Bankdaten" +
                                        " aktualisieren möchten können Sie die bereits vorhandene" +
                                        " Bankverbindung bearbeiten."));
                }
            }
        }
    }

    /// <summary>
    /// Führt einen neuen Datensatz an.
    /// </summary>
    protected override void Neu()
    {
        if (!tsNeu.Enabled)
            return;

        // The new object is built against the collection; the list is reloaded and the addition
        // logged only when the form returns OK.
        var bankverb = new Bankverbindung(bankverbindungen);
        using (var dlg = new BankverbindungEintragFormular(bankverb, mandantenverbindung))
        {
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                bankverbSuchPanel1.LadenListView(bankverbindungen);
                UpdateButtons();

                if (geschäftspartnerHistory != null && bankverb.Bank != null)
                {
                    geschäftspartnerHistory.LogPositionHinzugefügt(
                        Sprachtools.Translate("Bankverbindung"),
                        bankverb.Bank.Name, true);
                }
            }
        }
    }

    /// <summary>
    /// Speichert die übergebenen Bankverbindungen
    /// </summary>
    /// <returns></returns>
    protected override bool Speichern()
    {
        try
        {
            // Saves the entire collection, not just the selected entry; any exception is shown
            // with its message and reported as false, which OnClosing turns into a cancelled
            // close.
            bankverbindungen.Save();
        }
        catch (Exception badEx)
        {
            VerweisManager.SendeNachricht_OBSOLETE(badEx.Message, Sprachtools.S_Fehler, MessageBoxButtons.OK,
                                         MessageBoxIcon.Asterisk);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Updated die direkt zugänglichen Schaltflächen je nach Datenzustand.
    /// </summary>
    protected override void UpdateButtons()
    {
        // Edit needs a selection outside edit mode, delete needs only a selection, and new is
        // always available.
        tsBearbeiten.Enabled = bankverbindung != null && !IsEditiermodus;
        tsLöschen.Enabled = bankverbindung != null;
        tsNeu.Enabled = true;
    }

    private void BankverbListView_ItemBearbeiten(object sender, ListViewEditEventArgs e)
    {
        Bearbeiten();
    }

    private void BankverbListView_ItemHinzufügen(object sender, ListViewEditEventArgs e)
    {
        Neu();
    }

    private void BankverbListView_ItemLöschen(object sender, ListViewEditEventArgs e)
    {
        Löschen();
    }

    private void BankverbListView_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the first selected row counts; an empty selection resets the field to null, which
        // disables edit and delete.
        if (bankverbSuchPanel1.BankverbListView.SelectedItems.Count != 0)
        {
            bankverbindung = (Bankverbindung)bankverbSuchPanel1.BankverbListView.SelectedItems[0].Tag;
        }
        else
        {
            bankverbindung = null;
        }

        UpdateButtons();
    }

    /// <summary>
    /// Aktionen die ausgeführt werden, wenn die Form schließt.
    /// </summary>
    /// <param name="e">Die Daten für den CancelEvent.</param>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        //Überprüfung, ob eine Standardbankverbindung existiert
        if (meldungausgeben && bankverbSuchPanel1.BankverbListView.SelectedItems != null && bankverbSuchPanel1.BankverbListView.SelectedItems.Count > 0
            && bankverbSuchPanel1.BankverbListView.SelectedItems[0].Tag != null && ((Bankverbindung)bankverbSuchPanel1.BankverbListView.SelectedItems[0].Tag).Standard != true)
        {
            // Informational only; closing continues after the message.
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate(
                                           "Die Standardbankverbindung wird übernommen."),
                                       Sprachtools.Translate("Speichern"), MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk);
        }

        // Empty means the collection, its table or its rows are missing, or the row count is 0; in
        // that case the standard check is skipped.
        var leer = bankverbindungen == null || bankverbindungen.DataTable == null || bankverbindungen.DataTable.Tabelle == null || bankverbindungen.DataTable.Tabelle.Count == 0;
        if (!leer)
        {
            var istStandard = false;
            // Stops at the first entry marked as standard.
            foreach (Bankverbindung bav in bankverbindungen)
            {
                if (bav.Standard)
                {
                    istStandard = true;
                    break;
                }
            }

            // Cancels the close whatever the DialogResult, so the dialog cannot be left until a
            // standard connection exists.
            if (!istStandard)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate(
                                               "Keine Standardbankverbindung ist vorhanden." +
                                               " Fügen Sie eine hinzu."), Sprachtools.Translate("Speichern"), MessageBoxButtons.OK,
                                           MessageBoxIcon.Asterisk);
                e.Cancel = true;
                return;
            }
        }

        // Only an OK result saves; any other result closes without calling Speichern.
        if (DialogResult.OK == this.DialogResult)
        {
            if (!Speichern())
            {
                e.Cancel = true;
                return;
            }
        }

        // Reached only when none of the checks above cancelled the close.
        base.OnClosing(e);
    }

    /// <summary>
    /// Schließt den Dialog, wenn die ausgewählte Bankverbindung übernommen wird.
    /// </summary>
    /// <param name="e">Das Item, das geclickt wurde</param>
    protected override void OnToolstripItemClick(ToolStripItemClickedEventArgs e)
    {
        // The base handling runs first; Close then goes through OnClosing, whose standard check
        // can still keep the dialog open.
        base.OnToolstripItemClick(e);

        if (e.ClickedItem == this.tsÜbernehmen)
        {
            Close();
        }
    }

    /// <summary>
    /// Bereinigt alle belegten Ressourcen.
    /// </summary>
    /// <param name="disposing">True wenn Unmanaged Ressourcen bereinigt werden sollen, ansonsten false.</param>
    protected override void Dispose(bool disposing)
    {
        // The designer container is disposed only on explicit disposal, not from a finalizer.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Vom Komponenten-Designer generierter Code

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(BankverbSuchDialog));
        bankverbSuchPanel1 = new BankverbSuchPanel();
        tsÜbernehmen = new ToolStripButton();
        this.buttonpanel.SuspendLayout();
        this.SuspendLayout();
        //
        // buAbbrechen
        //
        this.buAbbrechen.Location = new System.Drawing.Point(579, 8);
        this.buAbbrechen.Size = new System.Drawing.Size(86, 23);
        //
        // imageList
        //
        this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
        this.imageList.Images.SetKeyName(0, "");
        this.imageList.Images.SetKeyName(1, "");
        this.imageList.Images.SetKeyName(2, "");
        this.imageList.Images.SetKeyName(3, "");
        this.imageList.Images.SetKeyName(4, "");
        this.imageList.Images.SetKeyName(5, "");
        this.imageList.Images.SetKeyName(6, "");
        this.imageList.Images.SetKeyName(7, "");
        this.imageList.Images.SetKeyName(8, "");
        this.imageList.Images.SetKeyName(9, "");
        this.imageList.Images.SetKeyName(10, "");
        this.imageList.Images.SetKeyName(11, "");
        this.imageList.Images.SetKeyName(12, "");
        this.imageList.Images.SetKeyName(13, "");
        this.imageList.Images.SetKeyName(14, "");
        this.imageList.Images.SetKeyName(15, "");
        this.imageList.Images.SetKeyName(16, "");
        this.imageList.Images.SetKeyName(17, "");
        this.imageList.Images.SetKeyName(18, "");
        this.imageList.Images.SetKeyName(19, "");
        this.imageList.Images.SetKeyName(20, "");
        //
        // buOK
        //
        this.buOK.Location = new System.Drawing.Point(497, 8);
        //
        // buttonpanel
        //
        this.buttonpanel.Location = new System.Drawing.Point(0, 389);
        this.buttonpanel.Size = new System.Drawing.Size(904, 36);
        //
        // bankverbSuchPanel1
        //
        this.bankverbSuchPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.bankverbSuchPanel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
        this.bankverbSuchPanel1.Location = new System.Drawing.Point(0, 45);
        this.bankverbSuchPanel1.Name = "bankverbSuchPanel1";
        this.bankverbSuchPanel1.Size = new System.Drawing.Size(904, 344);
        this.bankverbSuchPanel1.TabIndex = 47;
        //
        // tsÜbernehmen
        //
        this.tsÜbernehmen.AutoSize = false;
        this.tsÜbernehmen.Image = global::Forms.Properties.Resources.Haken;
        this.tsÜbernehmen.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
        this.tsÜbernehmen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
        this.tsÜbernehmen.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tsÜbernehmen.Name = "tsÜbernehmen";
        this.tsÜbernehmen.Size = new System.Drawing.Size(70, 36);
        this.tsÜbernehmen.Text = "Einfügen";
        this.tsÜbernehmen.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
        this.tsÜbernehmen.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
        this.tsÜbernehmen.ToolTipText = "Den ausgewählten Datensatz übernehmen";
        //
        // BankverbSuchDialog
        //
        this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
        this.ClientSize = new System.Drawing.Size(904, 425);
        this.Controls.Add(this.bankverbSuchPanel1);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MinimumSize = new System.Drawing.Size(700, 464);
        this.Name = "BankverbSuchDialog";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Bankverbindungen";
        this.Controls.SetChildIndex(this.buttonpanel, 0);
        this.Controls.SetChildIndex(this.bankverbSuchPanel1, 0);
        this.buttonpanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion
}
