/*
 * A WinForms picker that combines an entry box for a key, a search button and a read-only
 * description box. The constructor flag decides the entry box: a free-text tbNummer or an integer
 * tbCode. The other box is dropped, so members branch on allowAlpha or on a null check. The search
 * button or the configured search key runs OnSuchen, which blocks re-entry and calls the
 * overridable Suchen. Leaving the control runs OnValidating, which decides from the entry text and
 * the modified flag whether to call the overridable PickerValidating. Derived classes must
 * override Suchen, PickerValidating and DatensatzID, because the base versions throw
 * NotImplementedException.
 */
namespace WindowsControlLibrary.Base;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Benutzerverwaltung;
using BaseControls;
using Daten;
using Globalization;
using Interfaces;
using Misc;
using SpecialControls;

public class BasePicker : ZephirUserControl, IZephirControl, IProtectableControl, IContentChangeableControl,
                          IValidatableControl, IProtectedHelperMessageEnabled, IBasePicker
{
    protected ErrorProvider error = new ErrorProvider();
    private bool allowEmpty = true;
    private bool allowAlpha;
    private bool inSuche;
    private bool isProtected;
    private bool isValidating;
    /// <summary>
    /// ContentChanged is raised only while both FireDirtyOn and Setmodified are true.
    /// </summary>
    public bool FireDirtyOn = true;
    public bool Setmodified = true;
    /// <summary>
    /// Set only when the focused entry box changes text while not protected, and cleared after a
    /// successful PickerValidating.
    /// </summary>
    private bool modified;
    private bool ohneNummerneingabe;
    private bool textboxVisible = true;
    private User? user;
    private IContainer? components = null;
    /// <summary>
    /// True only while Suchen or PickerValidating runs for a change the user started; the finally
    /// blocks reset it.
    /// </summary>
    private bool vonUserGeändert;
    private string protectedHelperMessage = "";
    public ZephirTextBox tbNummer;
    protected IntegerTextBox tbCode;
    protected ZephirSuchButton buSuchen;
    public ZephirTextBox tbBezeichnung;

    public          BasePicker() : this(true) { }

    public BasePicker(bool AllowAlpha)
    {
        // InitializeComponent creates both entry boxes, so the constructor removes all four
        // children and re-adds only the ones it keeps. Docking starts from the last control in the
        // collection, so this order gives entry box, button and description from left to right.
        InitializeComponent();

        SuspendLayout();
        tbBezeichnung.Protected = true;

        Controls.Remove(tbBezeichnung);
        Controls.Remove(buSuchen);
        Controls.Remove(tbCode);
        Controls.Remove(tbNummer);
        allowAlpha = AllowAlpha;

        // From here on exactly one of tbCode and tbNummer is non-null: true keeps the text box
        // tbNummer, false keeps the integer box tbCode.
        if (allowAlpha)
        {
            tbCode = null;
        }
        else
        {
            tbNummer = null;
        }

        Controls.Add(tbBezeichnung);
        Controls.Add(buSuchen);
        if (tbCode != null)
        {
            Controls.Add(tbCode);
        }

        if (tbNummer != null)
        {
            Controls.Add(tbNummer);
        }

        ResumeLayout(false);
        PerformLayout();

        // setting the Tooltip
        toolTip.SetToolTip(buSuchen,
                            Sprachtools.Translate("{0} - Suchen", ZephirTastenBelegung.GetKey(ZephirKeyActions.Seach).ToString()));
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public    virtual User User
    {
        // Falls back to User.Current when no user was assigned.
        get { return user ?? User.Current; }
        set { user = value; }
    }

    public ErrorProvider ErrorProv
    {
        get { return error; }
    }

    public ZephirSuchButton SuchenButton
    {
        get { return buSuchen; }
    }

    [DefaultValue(true)]
    public bool AllowEmpty
    {
        get { return allowEmpty; }
        set { allowEmpty = value; }
    }

    [DefaultValue(true)]
    public bool BezeichnungVisible
    {
        get { return textboxVisible; }
        set
        {
            textboxVisible         = value;
            tbBezeichnung.Visible = value;
        }
    }

    [DefaultValue(false)]
    protected bool OhneNummerneingabe
    {
        get { return ohneNummerneingabe; }
        set
        {
            ohneNummerneingabe = value;
            // Only true reconfigures the layout: the entry box is hidden, the button moves to the
            // right and the description fills the rest. Setting false changes only the flag.
            if (value)
            {
                BezeichnungVisible     = true;
                (allowAlpha ? (Control)tbNummer : tbCode).Visible = false;
                buSuchen.Dock         = DockStyle.Right;
                tbBezeichnung.Dock    = DockStyle.Fill;
                tbBezeichnung.Protected = true;
            }
        }
    }

    [DefaultValue(false)]
    public virtual bool Protected
    {
        get { return isProtected; }
        set
        {
            // While ProtectedSperre is set, any assigned value becomes true.
            if (ProtectedSperre)
            {
                value = true;
            }

            isProtected = value;
            // Only the active entry box is switched, because the description box stays protected
            // from the constructor on.
            TabStop     = !isProtected;
            buSuchen.Enabled = !isProtected;
            if (allowAlpha)
            {
                tbNummer.Protected = isProtected;
            }
            else
            {
                tbCode.Protected = isProtected;
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool VonUserGeändert
    {
        get { return vonUserGeändert; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public virtual int DatensatzID
    {
        // Both accessors throw, so any use on a class that does not override them fails at run
        // time.
        get { throw new NotImplementedException(Sprachtools.Translate("Muß in abgeleiteten Klassen überschrieben werden.")); }
        set { throw new NotImplementedException(Sprachtools.Translate("Muß in abgeleiteten Klassen überschrieben werden.")); }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int TextBoxWidth
    {
        get { return allowAlpha ? tbNummer.Width : tbCode.Width; }
        set
        {
            // When User.Current is null the width is left unchanged; Nummer's setter follows the
            // same rule.
            if (User.Current != null)
            {
                if (allowAlpha)
                {
                    tbNummer.Width = value;
                }
                else
                {
                    tbCode.Width = value;
                }
            }
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public virtual string Bezeichnung
    {
        get { return tbBezeichnung.Text; }
    }

    [DefaultValue("")]
    public virtual string Nummer
    {
        // Reads whichever entry box the constructor kept.
        get { return tbNummer != null ? tbNummer.Text : tbCode.Text; }
        set
        {
            if (User.Current != null)
            {
                if (tbNummer == null)
                {
                    tbCode.Text = value;
                }
                else
                {
                    tbNummer.Text = value;
                }
            }
        }
    }

    [DefaultValue("")]
    public string ProtectedHelperMessage
    {
        get { return protectedHelperMessage; }
        set { protectedHelperMessage = value; }
    }

    /// <summary>
    /// Clears the entry box and shows only a description; null shows an empty description.
    /// </summary>
    public void SetzeAnzeigeBezeichnung(string bezeichnung)
    {
        (allowAlpha ? (Control)tbNummer : tbCode).Text = "";
        tbBezeichnung.Text = bezeichnung ?? string.Empty;
    }

    protected void OnAuswahlGeändert()
    {
        if (AuswahlGeändert != null)
        {
            AuswahlGeändert(this, new EventArgs());
        }
    }

    private void OnSuchen()
    {
        // Prevents a nested search, for example when the search key arrives again while Suchen is
        // still running.
        if (inSuche)
        {
            return;
        }

        try
        {
            inSuche         = true;
            vonUserGeändert = true;
            try
            {
                // The bool result of Suchen is not used here.
                Suchen();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Fehler von ctSearch muss abgefangen werden!!
                VerweisManager.SendeNachricht(ex.Message);
            }
            catch (NullReferenceException ex)
            {
                // Shows the message on the picker and clears the entry box.
                error.SetError(this, ex.Message);
                (allowAlpha ? (Control)tbNummer : tbCode).Text = "";
            }

            error.SetError(this, "");
        }
        catch (InvalidOperationException ex)
        {
            // Catches an InvalidOperationException from anywhere in the block, including the
            // message calls above.
            VerweisManager.SendeAusnahme(ex);
        }
        finally
        {
            vonUserGeändert = false;
            inSuche         = false;
        }
    }

    /// <summary>
    /// Durchläuft den Suchen - Ablauf, sowie er auch beim clicken auf den SuchenButton passieren würde. Für eine mögliche Automatische Suche!
    /// </summary>
    public void PerformClick()
    {
        // A disabled, hidden or protected button means the automatic search does nothing.
        if (buSuchen.Enabled && buSuchen.Visible && buSuchen.Protected == false)
        {
            buSuchen.PerformClick();
        }
    }

    #region Abstract I/O methods

    protected virtual void PickerValidating()
    {
        throw new NotImplementedException();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // The search key starts a search unless the picker is protected. Returning false reports
        // the key as not handled, so it is not consumed here.
        if (!isProtected && keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Seach))
        {
            OnSuchen();
            return false;
        }

        return base.ProcessCmdKey(ref msg, keyData);
    }

    public virtual void SetTextboxNummerSize(int Width)
    {
        if (tbNummer != null)
        {
            tbNummer.Size = new Size(Width, tbNummer.Size.Height);
        }
    }

    protected virtual bool Suchen()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Validates on demand and returns false when validation cancels. For example, an empty entry
    /// with AllowEmpty false returns false. A call during a running validation returns true at
    /// once.
    /// </summary>
    public bool ValidateAndAcceptChanges()
    {
        if (isValidating)
        {
            return true;
        }

        isValidating = true;
        var ce = new CancelEventArgs();
        OnValidating(ce);
        isValidating = false;
        return !ce.Cancel;
    }

    #endregion

    #region Events

    public event EventHandler? AuswahlGeändert;

    public event EventHandler? ContentChanged;


    private void buSuchen_Click(object? sender, EventArgs e)
    {
        // The static caching flag of EditableComboBox is forced on only for this search, and the
        // finally block restores the saved value for every other user.
        var SpeichereCache = EditableComboBox.CacheDataFromDB_GetSelectedValueDBKey;
        EditableComboBox.CacheDataFromDB_GetSelectedValueDBKey = true;
        try
        {
            OnSuchen();
        }
        catch (Exception ex)
        {
            // Reports, as a form message, exceptions that OnSuchen lets through.
            VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Forms);
        }
        finally
        {
            EditableComboBox.CacheDataFromDB_GetSelectedValueDBKey = SpeichereCache;
        }
    }

    protected void OnContentChanged(object? sender, EventArgs e)
    {
        if (isProtected == false)
        {  // Bei protected wird das Click vollständig unterdrückt
            // A text change counts as a user edit only when the sender has focus, so assigning
            // Nummer in code does not set modified. ContentChanged is still raised in that case.
            if ((sender as Control)?.Focused ?? false)
            {
                modified = true;
            }
        }

        // ContenChanged feuert eigentlich immer wenn ein neuer Text eingegeben wird
        // unabhängig davon, ob das von hier oder irgendwo anders rührt
        if (FireDirtyOn && Setmodified && ContentChanged != null)
        {
            ContentChanged(this, new EventArgs());
        }
    }
    
    #endregion

    #region Overrides

    protected override void OnEnter(EventArgs e)
    {
        base.OnEnter(e);
        ZephirDialogHelper.ProtectedHelperMessage(this);
    }

    protected override void OnValidating(CancelEventArgs e)
    {
        // A protected picker returns before base.OnValidating, so its Validating event is not
        // raised either.
        if (isProtected)
        {
            return;
        }

        try
        {
            // Trace: with text and no edit, only the base event runs. With edited text,
            // vonUserGeändert is set and PickerValidating runs. With no text and AllowEmpty false,
            // the thrown exception cancels validation. With no text and AllowEmpty true,
            // PickerValidating runs on the empty entry.
            if (tbCode != null && tbCode.Text != "" ||
                tbNummer != null && tbNummer.Text != "")
            {
                if (!modified)
                {
                    base.OnValidating(e);
                    return;
                }
            }
            else
            {
                if (!allowEmpty)
                {
                    throw new Exception(Sprachtools.Translate("Sie müssen einen Wert eingeben."));
                }
            }

            if (modified)
            {
                vonUserGeändert = true;
            }

            PickerValidating();
            error.SetError(this, "");
            modified = false;
        }
        catch (Exception ex)
        {
            // Error merkt sich, welches Control gemeint ist und hält es sichtbar. Das behindert	
            // aber den Abruf anderer Control-Funktionalitäten (Focus verhindert z.B. Schließen
            // von Formularen). Darum hier umständlich der Weg über einen Event-Handler
            e.Cancel = true;
            // The cancel keeps focus on the picker and the error icon shows the message from the
            // failed check.
            error.SetError(this, ex.Message);
        }
        finally
        {
            vonUserGeändert = false;
        }

        base.OnValidating(e);
    }

    #endregion

    #region generated windows source

    /// <summary>
    /// Disposes the component container when it exists, then the base control with its child
    /// controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Wires both entry boxes' TextChanged to OnContentChanged. The search button has
    /// CausesValidation false, so clicking it does not first validate the entry box.
    /// </summary>
    private void InitializeComponent()
    {
        buSuchen = new WindowsControlLibrary.SpecialControls.ZephirSuchButton();
        tbBezeichnung = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        tbNummer = new WindowsControlLibrary.BaseControls.ZephirTextBox();
        tbCode = new WindowsControlLibrary.SpecialControls.IntegerTextBox();
        SuspendLayout();

        // 
        // buSuchen
        // 
        buSuchen.CausesValidation = false;
        buSuchen.Dock = DockStyle.Left;
        buSuchen.Location = new Point(100, 0);
        buSuchen.Name = "buSuchen";
        buSuchen.Size = new Size(19, 21);
        buSuchen.TabIndex = 1;
        buSuchen.TabStop = false;
        buSuchen.Click += new EventHandler(buSuchen_Click);
        // 
        // tbBezeichnung
        // 
        tbBezeichnung.BackColor = Color.Beige;
        tbBezeichnung.Dock = DockStyle.Fill;
        tbBezeichnung.ForeColor = SystemColors.ControlText;
        tbBezeichnung.Location = new Point(119, 0);
        tbBezeichnung.MaxLength = 32767;
        tbBezeichnung.Name = "tbBezeichnung";
        tbBezeichnung.Protected = true;
        tbBezeichnung.ReadOnly = true;
        tbBezeichnung.Size = new Size(113, 21);
        tbBezeichnung.TabIndex = 2;
        tbBezeichnung.TabStop = false;
        // 
        // tbNummer
        // 
        tbNummer.BackColor = SystemColors.Window;
        tbNummer.Dock = DockStyle.Left;
        tbNummer.ForeColor = SystemColors.ControlText;
        tbNummer.Location = new Point(50, 0);
        tbNummer.MaxLength = 32767;
        tbNummer.Name = "tbNummer";
        tbNummer.Size = new Size(50, 21);
        tbNummer.TabIndex = 0;
        tbNummer.TextAlign = HorizontalAlignment.Right;
        tbNummer.TextChanged += new EventHandler(OnContentChanged);
        // 
        // tbCode
        // 
        tbCode.BackColor = SystemColors.Window;
        tbCode.Dock = DockStyle.Left;
        tbCode.ForeColor = SystemColors.ControlText;
        tbCode.Location = new Point(0, 0);
        tbCode.MaxLength = 11;
        tbCode.Name = "tbCode";
        tbCode.Size = new Size(50, 21);
        tbCode.TabIndex = 0;
        tbCode.TextChanged += new EventHandler(OnContentChanged);
        // 
        // BasePicker
        // 
        Controls.Add(tbBezeichnung);
        Controls.Add(buSuchen);
        Controls.Add(tbNummer);
        Controls.Add(tbCode);
        Name = "BasePicker";
        Size = new Size(232, 21);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
