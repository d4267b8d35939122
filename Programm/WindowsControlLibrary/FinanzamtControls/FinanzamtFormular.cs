/*
 * Shows a master–detail form for Finanzamt records. A search panel's list selects a record, and a
 * tab page shows its number, name, address, contact and bank fields. Selecting a list item loads a
 * Finanzamt by the ID in the item's Tag, and MaskenLaden fills the mask from it. Speichern copies
 * the mask back through DatenAusDialog, saves the record and reloads the list. All handlers share
 * the field finanzamt, while the flags inserting and istNeu keep a save and the selection events
 * fired by its list reload apart. UpdateButtons recomputes the toolbar from the record's Modified
 * and IsNew flags and the user's permissions after each action.
 */
using System;
using System.Windows.Forms;
using Daten;
using CallaTia.Basis;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;

namespace WindowsControlLibrary.FinanzamtControls;

public class FinanzamtFormular : MdiSplitterForm
{
    /// <summary>
    /// The record currently shown in the mask, or null when no list item is selected; Datensatz
    /// hands it to the base form.
    /// </summary>
    private Finanzamt finanzamt;

    /// <summary>
    /// Link control that replaces laWeb; it stays null if the constructor returns early for lack of
    /// a user.
    /// </summary>
    private IZephirLinkControl? linklabel;

    /// <summary>
    /// Link control that replaces laEmail; it stays null under the same condition as linklabel.
    /// </summary>
    private IZephirLinkControl? maillabel;

    /// <summary>
    /// True only between a successful Save and the end of the list reload in Speichern.
    /// </summary>
    private bool inserting;
    /// <summary>
    /// Picker-mode flag, passed to InitForm and to PrepareButtons on every button update.
    /// </summary>
    private bool suche;

    /// <summary>
    /// Set by Neu and cleared by every selection change, so it marks a record created in the mask
    /// and not yet replaced by a list selection.
    /// </summary>
    private bool istNeu;

    /// <summary>
    /// Exposes the current record, possibly null, to the base form.
    /// </summary>
    protected override IDatensatz Datensatz => finanzamt;

    /// <summary>
    /// In picker mode this returns the chosen office, or null if none is selected.
    /// </summary>
    public Finanzamt? AusgewaehltesFinanzamt
    {
        get
        {
            if(finanzamt is null)
            {
                return null;
            }

            return finanzamt;
        }
    }

    /// <summary>
    /// Opens the form in normal mode, not as a picker.
    /// </summary>
    public FinanzamtFormular() : this(false, null, null)
    {
    }

    /// <summary>
    /// The base form receives the licence type and role this form requires.
    /// </summary>
    public FinanzamtFormular(bool Suche, string? Nummer, string? Art) : base(LizenzTyp.FibuBasis, Rolle.FiBu_Admin)
    {
        InitializeComponent();

        // Without a logged-in user the form stays uninitialised: no list events, no link labels
        // and no empty mask.
        if (User.Current is null)
        {
            return;
        }
        // InitForm runs before the list events are attached, and suche is stored for later calls
        // to PrepareButtons.
        InitForm(ucSuchPanel, tcFormular, Suche);
        suche = Suche;

        // List selection decides which record the form shows, and activating an item opens it for
        // editing.
        ucSuchPanel.FinanzamtListview.SelectedIndexChanged += FinanzamtListview_SelectedIndexChanged;
        ucSuchPanel.FinanzamtListview.ItemActivate += FinanzamtListview_ItemActivate;
        ucSuchPanel.SucheBeginnen();
        ChangedHandlerInstallieren(tcFormular);

        maillabel = (IZephirLinkControl?)ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Forms_Basis_Formulare, "FormularModul.FenvitoLinkControl");
        // The placeholder labels are swapped for link controls loaded at runtime. The casts assume
        // the loader returns an IZephirLinkControl.
        ObjectSupport.SwapControls(laEmail, (Control)maillabel);

        // The web link is loaded from the same module and type name as the mail link.
        linklabel = (IZephirLinkControl?)ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Forms_Basis_Formulare, "FormularModul.FenvitoLinkControl");
        ObjectSupport.SwapControls(laWeb, (Control)linklabel);

        // Each link control is bound to the text box it reads its target from.
        linklabel.TextBox = tbWeb;
        linklabel.LabelText = Sprachtools.Translate("Web");

        maillabel.TextBox = tbMail;
        maillabel.LabelText = Sprachtools.Translate("E-Mail");

        // The form starts with no record selected and an empty, read-only mask.
        KeinFinanamstAusgewaehlt();
    }

    /// <summary>
    /// Opens the current record for editing and focuses the name field.
    /// </summary>
    protected override void Bearbeiten()
    {
        // This does nothing without a record or when the record is already being edited.
        if (finanzamt is null || finanzamt.Editiermodus)
        {
            return;
        }
        try
        {
            // The mask is reloaded only when activating edit mode succeeds, so it shows the
            // record's current state.
            if(finanzamt.QueryEditmode())
            {
                MaskenLaden();
            }

            // The form enters edit mode whatever QueryEditmode returned.
            Editiermodus(true);
            tbName.Focus();

            UpdateButtons();
        }
        catch (ApplicationException e)
        {
            VerweisManager.SendeAusnahme(e);
        }
    }

    /// <summary>
    /// This copies the mask into the record field by field. It is the inverse of MaskenLaden, so a
    /// field added to one must be added to the other.
    /// </summary>
    private void DatenAusDialog()
    {
        if (finanzamt != null)
        {
            finanzamt.Bufa_nr = tbNummer.Text;
            finanzamt.Bezeichnung = tbName.Text;
            finanzamt.Ergänzung = tbErgaezung.Text;
            finanzamt.Strasse = tbStrasse.Text;
            finanzamt.Ort = tbOrt.Text;

            finanzamt.PLZ = tbPlz.Text;
            finanzamt.Postfach = tbPostfach.Text;

            finanzamt.Email = tbMail.Text;
            finanzamt.Telefon = tbTelefon.Text;
            finanzamt.Web = tbWeb.Text;
            finanzamt.Fax = tbFax.Text;

            finanzamt.BankBez = tbBezeichnung.Text;
            finanzamt.Blz = tbBLZ.Text;
            finanzamt.Iban = tbIban.Text;
            finanzamt.KontoNr = tbKontonummer.Text;
        }
    }

    /// <summary>
    /// Printing shows only a translated notice, with an OK button, that no matching form was found;
    /// nothing is printed.
    /// </summary>
    protected override void Drucken()
    {
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Es wurde leider kein passendes Formular gefunden." + "\nBitte wenden Sie sich an Ihren Fachhändler."), Sprachtools.Translate("Hilfe"), MessageBoxButtons.OK);
    }

    /// <summary>
    /// Switches the mask's edit state through the base form and then sets the lock on the number
    /// field.
    /// </summary>
    protected override void Editiermodus(bool Editable)
    {
        base.Editiermodus(Editable);

        // The number stays locked outside edit mode and always for records marked System, even
        // while editing.
        tbNummer.Protected = !Editable || finanzamt.System;
    }

    /// <summary>
    /// Resets the form to the no-record state.
    /// </summary>
    private void KeinFinanamstAusgewaehlt()
    {
        // Editing is left while finanzamt still refers to the old record, before the field is
        // cleared.
        BearbeitenVerlassen(true);
        finanzamt = null;
        // The mask is cleared only when allowFlag is false.
        if (!allowFlag)
        {
            LeereMaskeLaden(tcFormular);
        }

        Editiermodus(false);
        UpdateButtons();
    }

    /// <summary>
    /// Asks for confirmation and then deletes the current record. A failure is reported as a
    /// translated message, not as the exception.
    /// </summary>
    protected override void Löschen()
    {
        // tsLöschen.Enabled mirrors PermSet.Delete, as set in UpdateButtons.
        if(!tsLöschen.Enabled)
        {
            return;
        }
        // Deletion is refused in edit mode. The question defaults to the second button, so
        // pressing Enter does not delete.
        if (!IsEditiermodus && finanzamt != null && VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Möchten Sie dieses Finanzamt löschen"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
         {
            try
            {
                finanzamt.Delete();
                // The list is reloaded so the deleted office disappears from the search results.
                ucSuchPanel.FinanzamtListview.Neuladen<int>(true, null);
            }
            catch (ApplicationException)
            {
                VerweisManager.SendeNachricht(Sprachtools.Translate("Das Finanzamt konnte nicht gelöscht werden."));
            }
         }
        // Buttons are recomputed whether the user confirmed, declined or the deletion failed.
        UpdateButtons();
    }

    protected override void MaskenLaden()
    {
        // Edit mode is switched off while the fields are filled and then restored. The change
        // handlers installed in the constructor therefore see the form as not editing during the
        // load.
        bool editiermodus = IsEditiermodus;

        IsEditiermodus = false;
        // With no record, the text boxes keep whatever they held before.
        if (finanzamt != null)
        {
            tbNummer.Text = finanzamt.Bufa_nr;
            tbName.Text = finanzamt.Bezeichnung;
            tbErgaezung.Text = finanzamt.Ergänzung;
            tbStrasse.Text = finanzamt.Strasse;
            tbOrt.Text = finanzamt.Ort;

            tbPlz.Text = finanzamt.PLZ;
            tbPostfach.Text = finanzamt.Postfach;

            tbMail.Text = finanzamt.Email;
            tbTelefon.Text = finanzamt.Telefon;
            tbWeb.Text = finanzamt.Web;
            tbFax.Text = finanzamt.Fax;

            tbBezeichnung.Text = finanzamt.BankBez;
            tbBLZ.Text = finanzamt.Blz;
            tbIban.Text = finanzamt.Iban;
            tbKontonummer.Text = finanzamt.KontoNr;
        }

        IsEditiermodus = editiermodus;
    }

    /// <summary>
    /// Starts a fresh, unsaved Finanzamt in an empty, editable mask with the number field focused.
    /// </summary>
    protected override void Neu()
    {
        // Creating a new record is ignored while a save is reloading the list.
        if (inserting)
        {
            return;
        }

        // The save prompt runs before the enabled check, so pending changes are handled before the
        // mask is cleared.
        if (Speicherabfrage() && tsNeu.Enabled)
        {
            try
            {
                BearbeitenVerlassen(true);
                LeereMaskeLaden(tcFormular);
                // The record is created only after the mask is emptied. istNeu makes Speichern
                // filter and select this record after its first save.
                finanzamt = new Finanzamt();
                istNeu = true;
                Editiermodus(true);
                MaskenLaden();
                tbNummer.Focus();

                UpdateButtons();
            }
            catch (ApplicationException e)
            {
                VerweisManager.SendeAusnahme(e);
            }
        }
        // These run even when the prompt was declined or New was disabled, so the mask and buttons
        // reflect the record still current.
        MaskenLaden();
        UpdateButtons();
    }

    /// <summary>
    /// Only delegates to the base form.
    /// </summary>
    protected override void Neuladen()
    {
        base.Neuladen();
    }

    /// <summary>
    /// Returns false on failed validation or on an ApplicationException from saving or reloading,
    /// and true otherwise.
    /// </summary>
    protected override bool Speichern()
    {
        if (!ValidateAllControls(this))
        {
            return false;
        }

        // Validation runs first, so an invalid mask never reaches the record or the database.
        DatenAusDialog();

        try
        {
            finanzamt.Save();
            UpdateButtons();
            // While this is true, FinanzamtListview_SelectedIndexChanged returns at once, so the
            // selection changes caused by the reload below do not prompt to save or replace the
            // record just stored. It is reset only on success. If an ApplicationException is
            // thrown after this point, it stays true.
            inserting = true;

            var listview = ucSuchPanel.FinanzamtListview;

            // The ID is read after Save, so the selection targets the stored record.
            int selection = finanzamt.ID;
            if(istNeu)
            {
                listview.SelektionsID = selection;
            }
            // For a new record the reload is filtered to its own ID, and SelektionsID is set
            // before and after so the new row ends up selected once the list has refilled. An
            // edited record is reloaded unfiltered and reselected by its ID.
            listview.Neuladen<int>(true, istNeu ? "f.finanzamtID = " + finanzamt.ID : "");
            if(istNeu)
            {
                listview.SelektionsID = selection;
            }
            else
            {
                listview.SelektionDurchID(selection);
            }
            inserting = false;
        }
        catch (ApplicationException e)
        {
            VerweisManager.SendeAusnahme(e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// For example, an unchanged, saved record with write permission outside edit mode gives
    /// disabled Save and Discard buttons and enabled New and Edit buttons.
    /// </summary>
    protected override void UpdateButtons()
    {
        // Save and Discard are offered only while the record has unsaved changes or is new. New is
        // blocked in exactly that state, so pending changes must be saved or discarded first.
        bool datenModified = finanzamt != null && (finanzamt.Modified || finanzamt.IsNew);
        tsVerwerfen.Enabled = datenModified && PermSet.Write;
        tsSpeichern.Enabled = datenModified && PermSet.Write;
        tsNeu.Enabled = !datenModified && PermSet.Write;
        // Edit is disabled while the mask is already in edit mode.
        tsBearbeiten.Enabled = !IsEditiermodus && PermSet.Write;
        tsKopieren.Enabled = PermSet.Create;
        tsLöschen.Enabled = PermSet.Delete;

        // The base form adjusts the buttons further for picker mode.
        PrepareButtons(suche);
    }

    /// <summary>
    /// Undoes unsaved changes to the current record, or starts editing when there is nothing to
    /// undo.
    /// </summary>
    protected override void Verwerfen()
    {
        if(finanzamt == null)
        {
            return;
        }

        // Discarding only applies in edit mode with changes. Otherwise this call switches the mask
        // into edit mode instead.
        if(IsEditiermodus && finanzamt.Modified)
        {
            finanzamt.Discard();
            MaskenLaden();
            Editiermodus(false);
            // After discarding, a record flagged Deleted is also removed from the list so the list
            // matches the data.
            if (finanzamt.Deleted)
            {
                ucSuchPanel.FinanzamtListview.DeleteItemByTag(finanzamt.ID, true);
            }
        }
        else
        {
            Editiermodus(true);
        }
        // The final MaskenLaden refreshes the fields in both branches, including after switching
        // into edit mode.
        UpdateButtons();
        MaskenLaden();
    }

    /// <summary>
    /// Double-click or Enter on a list item runs the same path as the Edit button.
    /// </summary>
    private void FinanzamtListview_ItemActivate(object? sender, EventArgs e)
    {
        // Activating a list item opens it for editing directly.
        Bearbeiten();
        UpdateButtons();
    }

    /// <summary>
    /// Replaces the current record with the one selected in the list, after offering to save
    /// pending changes.
    /// </summary>
    private void FinanzamtListview_SelectedIndexChanged(object? sender, EventArgs e)
    {
        istNeu = false;
        // A save in progress, or a user who cancels the save prompt, keeps the current record.
        // istNeu is cleared before this check either way.
        if (inserting || !Speicherabfrage())
        {
            return;
        }

        if (ucSuchPanel.FinanzamtListview.SelectedItems.Count > 0)
        {
            BearbeitenVerlassen(true);
            // The old record leaves edit mode before the field is replaced with a record loaded by
            // the ID stored in the item's Tag. The Tag must hold an int.
            finanzamt?.LeaveEditmode();
            finanzamt = new Finanzamt((int)ucSuchPanel.FinanzamtListview.SelectedItems[0].Tag!);
            // Editing is left again for the freshly loaded record, so it opens read-only.
            BearbeitenVerlassen(false);
            MaskenLaden();
            UpdateButtons();
        }
        else
        {
            // An empty selection clears the record and the mask.
            KeinFinanamstAusgewaehlt();
        }
    }

    /// <summary>
    /// The component container is disposed only on explicit disposal, and only when it exists; base
    /// disposal always follows.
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
    /// Builds the search panel and the four group boxes of the detail tab, and positions the base
    /// form's panels, splitter and buttons. Layout is suspended during the build and resumed at the
    /// end.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsControlLibrary.FinanzamtControls.FinanzamtFormular));
        this.ucSuchPanel = new WindowsControlLibrary.FinanzamtControls.FinanzamtSuchPanel();
        this.tcFormular = new WindowsControlLibrary.BaseControls.FenvitoTabControl();
        this.tpFinanzamt = new System.Windows.Forms.TabPage();
        this.gbBank = new System.Windows.Forms.GroupBox();
        this.fenvitoTextBox1 = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbIban = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbBLZ = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbKontonummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbBezeichnung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laBIC = new System.Windows.Forms.Label();
        this.laIban = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laBLZ = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laBez = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laKontoNr = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.gbKontakt = new System.Windows.Forms.GroupBox();
        this.tbWeb = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbMail = new WindowsControlLibrary.SpecialControls.EMailTextBox();
        this.tbFax = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbTelefon = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laWeb = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laEmail = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laFax = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laTelefon = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.gbAnschrift = new System.Windows.Forms.GroupBox();
        this.tbPostfach = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbOrt = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.tbPlz = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laOrt = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laPLZ = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.laPostfach = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.tbStrasse = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laStrasse = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.gbAllgemein = new System.Windows.Forms.GroupBox();
        this.tbErgaezung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laErgaenzung = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.tbName = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laName = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.tbNummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        this.laNummer = new WindowsControlLibrary.BaseControls.ZephirLabel();
        this.panelDetails.SuspendLayout();
        this.splitterDetails.SuspendLayout();
        this.buttonpanel.SuspendLayout();
        this.tcFormular.SuspendLayout();
        this.tpFinanzamt.SuspendLayout();
        this.gbBank.SuspendLayout();
        this.gbKontakt.SuspendLayout();
        this.gbAnschrift.SuspendLayout();
        this.gbAllgemein.SuspendLayout();
        this.SuspendLayout();
        // 
        // panelDetails
        // 
        this.panelDetails.Controls.Add(this.tcFormular);
        this.panelDetails.Location = new System.Drawing.Point(340, 45);
        this.panelDetails.Size = new System.Drawing.Size(668, 684);
        // 
        // splitterDetails
        // 
        this.splitterDetails.Location = new System.Drawing.Point(319, 45);
        this.splitterDetails.MinExtra = 319;
        this.splitterDetails.MinSize = 668;
        this.splitterDetails.Size = new System.Drawing.Size(21, 684);
        // 
        // buAbbrechen
        // 
        this.buAbbrechen.Location = new System.Drawing.Point(234, 6);
        // 
        // buOK
        // 
        this.buOK.Location = new System.Drawing.Point(152, 6);
        // 
        // buttonpanel
        // 
        this.buttonpanel.Location = new System.Drawing.Point(0, 692);
        this.buttonpanel.Size = new System.Drawing.Size(319, 37);
        // 
        // ucSuchPanel
        // 
        this.ucSuchPanel.AutomatischeSuche = true;
        this.ucSuchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.ucSuchPanel.Location = new System.Drawing.Point(0, 45);
        this.ucSuchPanel.MinimumSize = new System.Drawing.Size(308, 474);
        this.ucSuchPanel.Name = "ucSuchPanel";
        this.ucSuchPanel.ProtectedSperre = true;
        this.ucSuchPanel.Size = new System.Drawing.Size(319, 647);
        this.ucSuchPanel.SucheBeimStart = true;
        this.ucSuchPanel.TabIndex = 52;
        // 
        // tcFormular
        // 
        this.tcFormular.ControlGuid = new System.Guid("7cbd9263-fc8c-48d4-a633-fbafb444296a");
        this.tcFormular.Controls.Add(this.tpFinanzamt);
        this.tcFormular.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tcFormular.Location = new System.Drawing.Point(0, 0);
        this.tcFormular.Name = "tcFormular";
        this.tcFormular.SelectedIndex = 0;
        this.tcFormular.Size = new System.Drawing.Size(668, 684);
        this.tcFormular.TabIndex = 0;
        // 
        // tpFinanzamt
        // 
        this.tpFinanzamt.BackColor = System.Drawing.SystemColors.Control;
        this.tpFinanzamt.Controls.Add(this.gbBank);
        this.tpFinanzamt.Controls.Add(this.gbKontakt);
        this.tpFinanzamt.Controls.Add(this.gbAnschrift);
        this.tpFinanzamt.Controls.Add(this.gbAllgemein);
        this.tpFinanzamt.Location = new System.Drawing.Point(4, 24);
        this.tpFinanzamt.Name = "tpFinanzamt";
        this.tpFinanzamt.Padding = new System.Windows.Forms.Padding(3);
        this.tpFinanzamt.Size = new System.Drawing.Size(660, 656);
        this.tpFinanzamt.TabIndex = 0;
        this.tpFinanzamt.Text = "Finanzamt";
        // 
        // gbBank
        // 
        this.gbBank.Controls.Add(this.fenvitoTextBox1);
        this.gbBank.Controls.Add(this.tbIban);
        this.gbBank.Controls.Add(this.tbBLZ);
        this.gbBank.Controls.Add(this.tbKontonummer);
        this.gbBank.Controls.Add(this.tbBezeichnung);
        this.gbBank.Controls.Add(this.laBIC);
        this.gbBank.Controls.Add(this.laIban);
        this.gbBank.Controls.Add(this.laBLZ);
        this.gbBank.Controls.Add(this.laBez);
        this.gbBank.Controls.Add(this.laKontoNr);
        this.gbBank.Location = new System.Drawing.Point(0, 320);
        this.gbBank.Name = "gbBank";
        this.gbBank.Size = new System.Drawing.Size(541, 118);
        this.gbBank.TabIndex = 3;
        this.gbBank.TabStop = false;
        this.gbBank.Text = "Bankverbindung";
        // 
        // fenvitoTextBox1
        // 
        this.fenvitoTextBox1.Location = new System.Drawing.Point(416, 88);
        this.fenvitoTextBox1.MaxLength = 32767;
        this.fenvitoTextBox1.Name = "fenvitoTextBox1";
        this.fenvitoTextBox1.Size = new System.Drawing.Size(119, 21);
        this.fenvitoTextBox1.TabIndex = 9;
        // 
        // tbIban
        // 
        this.tbIban.Location = new System.Drawing.Point(102, 88);
        this.tbIban.MaxLength = 32767;
        this.tbIban.Name = "tbIban";
        this.tbIban.Size = new System.Drawing.Size(230, 21);
        this.tbIban.TabIndex = 8;
        // 
        // tbBLZ
        // 
        this.tbBLZ.Location = new System.Drawing.Point(416, 29);
        this.tbBLZ.MaxLength = 32767;
        this.tbBLZ.Name = "tbBLZ";
        this.tbBLZ.Size = new System.Drawing.Size(119, 21);
        this.tbBLZ.TabIndex = 7;
        // 
        // tbKontonummer
        // 
        this.tbKontonummer.Location = new System.Drawing.Point(102, 29);
        this.tbKontonummer.MaxLength = 32767;
        this.tbKontonummer.Name = "tbKontonummer";
        this.tbKontonummer.Size = new System.Drawing.Size(230, 21);
        this.tbKontonummer.TabIndex = 6;
        // 
        // tbBezeichnung
        // 
        this.tbBezeichnung.Location = new System.Drawing.Point(102, 58);
        this.tbBezeichnung.MaxLength = 32767;
        this.tbBezeichnung.Name = "tbBezeichnung";
        this.tbBezeichnung.Size = new System.Drawing.Size(433, 21);
        this.tbBezeichnung.TabIndex = 5;
        // 
        // laBIC
        // 
        this.laBIC.Location = new System.Drawing.Point(343, 87);
        this.laBIC.Name = "laBIC";
        this.laBIC.Size = new System.Drawing.Size(70, 23);
        this.laBIC.TabIndex = 4;
        this.laBIC.Text = "SWIFT/BIC";
        this.laBIC.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // laIban
        // 
        this.laIban.Location = new System.Drawing.Point(12, 87);
        this.laIban.Name = "laIban";
        this.laIban.Size = new System.Drawing.Size(78, 23);
        this.laIban.TabIndex = 3;
        this.laIban.Text = "IBAN";
        this.laIban.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // laBLZ
        // 
        this.laBLZ.Location = new System.Drawing.Point(343, 28);
        this.laBLZ.Name = "laBLZ";
        this.laBLZ.Size = new System.Drawing.Size(70, 23);
        this.laBLZ.TabIndex = 2;
        this.laBLZ.Text = "BLZ";
        this.laBLZ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // laBez
        // 
        this.laBez.Location = new System.Drawing.Point(9, 57);
        this.laBez.Name = "laBez";
        this.laBez.Size = new System.Drawing.Size(78, 23);
        this.laBez.TabIndex = 1;
        this.laBez.Text = "Bezeichnung";
        this.laBez.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // laKontoNr
        // 
        this.laKontoNr.Location = new System.Drawing.Point(9, 28);
        this.laKontoNr.Name = "laKontoNr";
        this.laKontoNr.Size = new System.Drawing.Size(87, 23);
        this.laKontoNr.TabIndex = 0;
        this.laKontoNr.Text = "Kontonummer";
        this.laKontoNr.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // gbKontakt
        // 
        this.gbKontakt.Controls.Add(this.tbWeb);
        this.gbKontakt.Controls.Add(this.tbMail);
        this.gbKontakt.Controls.Add(this.tbFax);
        this.gbKontakt.Controls.Add(this.tbTelefon);
        this.gbKontakt.Controls.Add(this.laWeb);
        this.gbKontakt.Controls.Add(this.laEmail);
        this.gbKontakt.Controls.Add(this.laFax);
        this.gbKontakt.Controls.Add(this.laTelefon);
        this.gbKontakt.Location = new System.Drawing.Point(0, 221);
        this.gbKontakt.Name = "gbKontakt";
        this.gbKontakt.Size = new System.Drawing.Size(541, 92);
        this.gbKontakt.TabIndex = 2;
        this.gbKontakt.TabStop = false;
        this.gbKontakt.Text = "Kontakt";
        // 
        // tbWeb
        // 
        this.tbWeb.Location = new System.Drawing.Point(330, 55);
        this.tbWeb.MaxLength = 32767;
        this.tbWeb.Name = "tbWeb";
        this.tbWeb.Size = new System.Drawing.Size(205, 21);
        this.tbWeb.TabIndex = 7;
        // 
        // tbMail
        // 
        this.tbMail.Location = new System.Drawing.Point(102, 55);
        this.tbMail.MaxLength = 32767;
        this.tbMail.Name = "tbMail";
        this.tbMail.Size = new System.Drawing.Size(171, 21);
        this.tbMail.TabIndex = 6;
        // 
        // tbFax
        // 
        this.tbFax.Location = new System.Drawing.Point(330, 25);
        this.tbFax.MaxLength = 32767;
        this.tbFax.Name = "tbFax";
        this.tbFax.Size = new System.Drawing.Size(205, 21);
        this.tbFax.TabIndex = 5;
        // 
        // tbTelefon
        // 
        this.tbTelefon.Location = new System.Drawing.Point(102, 25);
        this.tbTelefon.MaxLength = 32767;
        this.tbTelefon.Name = "tbTelefon";
        this.tbTelefon.Size = new System.Drawing.Size(171, 21);
        this.tbTelefon.TabIndex = 4;
        // 
        // laWeb
        // 
        this.laWeb.Location = new System.Drawing.Point(279, 54);
        this.laWeb.Name = "laWeb";
        this.laWeb.Size = new System.Drawing.Size(48, 23);
        this.laWeb.TabIndex = 3;
        this.laWeb.Text = "<web>";
        this.laWeb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // laEmail
        // 
        this.laEmail.Location = new System.Drawing.Point(9, 54);
        this.laEmail.Name = "laEmail";
        this.laEmail.Size = new System.Drawing.Size(76, 23);
        this.laEmail.TabIndex = 2;
        this.laEmail.Text = "<email>";
        this.laEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // laFax
        // 
        this.laFax.Location = new System.Drawing.Point(282, 24);
        this.laFax.Name = "laFax";
        this.laFax.Size = new System.Drawing.Size(45, 23);
        this.laFax.TabIndex = 1;
        this.laFax.Text = "Fax";
        this.laFax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // laTelefon
        // 
        this.laTelefon.Location = new System.Drawing.Point(9, 24);
        this.laTelefon.Name = "laTelefon";
        this.laTelefon.Size = new System.Drawing.Size(76, 23);
        this.laTelefon.TabIndex = 0;
        this.laTelefon.Text = "Telefon";
        this.laTelefon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // gbAnschrift
        // 
        this.gbAnschrift.Controls.Add(this.tbPostfach);
        this.gbAnschrift.Controls.Add(this.tbOrt);
        this.gbAnschrift.Controls.Add(this.tbPlz);
        this.gbAnschrift.Controls.Add(this.laOrt);
        this.gbAnschrift.Controls.Add(this.laPLZ);
        this.gbAnschrift.Controls.Add(this.laPostfach);
        this.gbAnschrift.Controls.Add(this.tbStrasse);
        this.gbAnschrift.Controls.Add(this.laStrasse);
        this.gbAnschrift.Location = new System.Drawing.Point(0, 127);
        this.gbAnschrift.Name = "gbAnschrift";
        this.gbAnschrift.Size = new System.Drawing.Size(541, 89);
        this.gbAnschrift.TabIndex = 1;
        this.gbAnschrift.TabStop = false;
        this.gbAnschrift.Text = "Anschrift";
        // 
        // tbPostfach
        // 
        this.tbPostfach.Location = new System.Drawing.Point(467, 26);
        this.tbPostfach.MaxLength = 32767;
        this.tbPostfach.Name = "tbPostfach";
        this.tbPostfach.Size = new System.Drawing.Size(68, 21);
        this.tbPostfach.TabIndex = 8;
        // 
        // tbOrt
        // 
        this.tbOrt.Location = new System.Drawing.Point(227, 52);
        this.tbOrt.MaxLength = 32767;
        this.tbOrt.Name = "tbOrt";
        this.tbOrt.Size = new System.Drawing.Size(308, 21);
        this.tbOrt.TabIndex = 7;
        // 
        // tbPlz
        // 
        this.tbPlz.Location = new System.Drawing.Point(102, 52);
        this.tbPlz.MaxLength = 32767;
        this.tbPlz.Name = "tbPlz";
        this.tbPlz.Size = new System.Drawing.Size(67, 21);
        this.tbPlz.TabIndex = 6;
        // 
        // laOrt
        // 
        this.laOrt.Location = new System.Drawing.Point(179, 52);
        this.laOrt.Name = "laOrt";
        this.laOrt.Size = new System.Drawing.Size(45, 23);
        this.laOrt.TabIndex = 4;
        this.laOrt.Text = "Ort";
        this.laOrt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // laPLZ
        // 
        this.laPLZ.Location = new System.Drawing.Point(9, 52);
        this.laPLZ.Name = "laPLZ";
        this.laPLZ.Size = new System.Drawing.Size(76, 23);
        this.laPLZ.TabIndex = 3;
        this.laPLZ.Text = "PLZ";
        this.laPLZ.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // laPostfach
        // 
        this.laPostfach.Location = new System.Drawing.Point(396, 24);
        this.laPostfach.Name = "laPostfach";
        this.laPostfach.Size = new System.Drawing.Size(68, 23);
        this.laPostfach.TabIndex = 2;
        this.laPostfach.Text = "Postfach";
        this.laPostfach.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // tbStrasse
        // 
        this.tbStrasse.Location = new System.Drawing.Point(102, 25);
        this.tbStrasse.MaxLength = 32767;
        this.tbStrasse.Name = "tbStrasse";
        this.tbStrasse.Size = new System.Drawing.Size(288, 21);
        this.tbStrasse.TabIndex = 1;
        // 
        // laStrasse
        // 
        this.laStrasse.Location = new System.Drawing.Point(6, 24);
        this.laStrasse.Name = "laStrasse";
        this.laStrasse.Size = new System.Drawing.Size(76, 23);
        this.laStrasse.TabIndex = 0;
        this.laStrasse.Text = "Straße";
        this.laStrasse.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // gbAllgemein
        // 
        this.gbAllgemein.Controls.Add(this.tbErgaezung);
        this.gbAllgemein.Controls.Add(this.laErgaenzung);
        this.gbAllgemein.Controls.Add(this.tbName);
        this.gbAllgemein.Controls.Add(this.laName);
        this.gbAllgemein.Controls.Add(this.tbNummer);
        this.gbAllgemein.Controls.Add(this.laNummer);
        this.gbAllgemein.Location = new System.Drawing.Point(0, 6);
        this.gbAllgemein.Name = "gbAllgemein";
        this.gbAllgemein.Size = new System.Drawing.Size(541, 115);
        this.gbAllgemein.TabIndex = 0;
        this.gbAllgemein.TabStop = false;
        this.gbAllgemein.Text = "Allgemein";
        // 
        // tbErgaezung
        // 
        this.tbErgaezung.Location = new System.Drawing.Point(102, 83);
        this.tbErgaezung.MaxLength = 32767;
        this.tbErgaezung.Name = "tbErgaezung";
        this.tbErgaezung.Size = new System.Drawing.Size(433, 21);
        this.tbErgaezung.TabIndex = 5;
        // 
        // laErgaenzung
        // 
        this.laErgaenzung.Location = new System.Drawing.Point(6, 82);
        this.laErgaenzung.Name = "laErgaenzung";
        this.laErgaenzung.Size = new System.Drawing.Size(76, 23);
        this.laErgaenzung.TabIndex = 4;
        this.laErgaenzung.Text = "Ergänzung";
        this.laErgaenzung.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tbName
        // 
        this.tbName.Location = new System.Drawing.Point(102, 53);
        this.tbName.MaxLength = 32767;
        this.tbName.Name = "tbName";
        this.tbName.Size = new System.Drawing.Size(433, 21);
        this.tbName.TabIndex = 3;
        // 
        // laName
        // 
        this.laName.Location = new System.Drawing.Point(6, 52);
        this.laName.Name = "laName";
        this.laName.Size = new System.Drawing.Size(76, 23);
        this.laName.TabIndex = 2;
        this.laName.Text = "Name";
        this.laName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tbNummer
        // 
        this.tbNummer.BackColor = System.Drawing.SystemColors.Window;
        this.tbNummer.ForeColor = System.Drawing.SystemColors.ControlText;
        this.tbNummer.Location = new System.Drawing.Point(102, 20);
        this.tbNummer.MaxLength = 32767;
        this.tbNummer.Name = "tbNummer";
        this.tbNummer.Size = new System.Drawing.Size(93, 21);
        this.tbNummer.TabIndex = 1;
        // 
        // laNummer
        // 
        this.laNummer.Location = new System.Drawing.Point(6, 22);
        this.laNummer.Name = "laNummer";
        this.laNummer.Size = new System.Drawing.Size(76, 23);
        this.laNummer.TabIndex = 0;
        this.laNummer.Text = "Nummer";
        this.laNummer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // FinanzamtFormular
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(1008, 729);
        this.Controls.Add(this.ucSuchPanel);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "FinanzamtFormular";
        this.Text = "Finanzämter";
        this.Controls.SetChildIndex(this.panelDetails, 0);
        this.Controls.SetChildIndex(this.splitterDetails, 0);
        this.Controls.SetChildIndex(this.buttonpanel, 0);
        this.Controls.SetChildIndex(this.ucSuchPanel, 0);
        this.panelDetails.ResumeLayout(false);
        this.splitterDetails.ResumeLayout(false);
        this.buttonpanel.ResumeLayout(false);
        this.tcFormular.ResumeLayout(false);
        this.tpFinanzamt.ResumeLayout(false);
        this.gbBank.ResumeLayout(false);
        this.gbBank.PerformLayout();
        this.gbKontakt.ResumeLayout(false);
        this.gbKontakt.PerformLayout();
        this.gbAnschrift.ResumeLayout(false);
        this.gbAnschrift.PerformLayout();
        this.gbAllgemein.ResumeLayout(false);
        this.gbAllgemein.PerformLayout();
        this.ResumeLayout(false);

    }

    /// <summary>
    /// Disposed in Dispose only when not null.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Search panel whose list view raises the selection and activation events this form handles.
    /// </summary>
    private WindowsControlLibrary.FinanzamtControls.FinanzamtSuchPanel ucSuchPanel;
    private WindowsControlLibrary.BaseControls.FenvitoTabControl tcFormular;
    private System.Windows.Forms.TabPage tpFinanzamt;
    private System.Windows.Forms.GroupBox gbAllgemein;
    private System.Windows.Forms.GroupBox gbKontakt;
    private System.Windows.Forms.GroupBox gbAnschrift;
    private WindowsControlLibrary.BaseControls.ZephirLabel laNummer;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbErgaezung;
    private WindowsControlLibrary.BaseControls.ZephirLabel laErgaenzung;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbName;
    private WindowsControlLibrary.BaseControls.ZephirLabel laName;
    /// <summary>
    /// Its Protected state is set in Editiermodus from edit mode and the record's System flag.
    /// </summary>
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbNummer;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbStrasse;
    private WindowsControlLibrary.BaseControls.ZephirLabel laStrasse;
    private WindowsControlLibrary.BaseControls.ZephirLabel laOrt;
    private WindowsControlLibrary.BaseControls.ZephirLabel laPLZ;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbPlz;
    private WindowsControlLibrary.BaseControls.ZephirLabel laFax;
    private WindowsControlLibrary.BaseControls.ZephirLabel laTelefon;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbFax;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbTelefon;
    /// <summary>
    /// Placeholder label that the constructor swaps for linklabel.
    /// </summary>
    private WindowsControlLibrary.BaseControls.ZephirLabel laWeb;
    /// <summary>
    /// Placeholder label that the constructor swaps for maillabel.
    /// </summary>
    private WindowsControlLibrary.BaseControls.ZephirLabel laEmail;
    /// <summary>
    /// Text box that supplies maillabel's target.
    /// </summary>
    private WindowsControlLibrary.SpecialControls.EMailTextBox tbMail;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbWeb;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbOrt;
    private WindowsControlLibrary.BaseControls.ZephirLabel laPostfach;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbPostfach;
    private System.Windows.Forms.GroupBox gbBank;
    private WindowsControlLibrary.BaseControls.ZephirLabel laIban;
    private WindowsControlLibrary.BaseControls.ZephirLabel laBLZ;
    private WindowsControlLibrary.BaseControls.ZephirLabel laBez;
    private WindowsControlLibrary.BaseControls.ZephirLabel laKontoNr;
    private WindowsControlLibrary.BaseControls.ZephirTextBox fenvitoTextBox1;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbIban;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbBLZ;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbKontonummer;
    private WindowsControlLibrary.BaseControls.ZephirTextBox tbBezeichnung;
    private System.Windows.Forms.Label laBIC;
}
