/*
 * Provides a unit picker that turns a typed unit sign into an Einheit object on validation, or
 * lets the user choose one through EinheitenEditDialog. The Einheit property keeps the selected
 * object and both text boxes in step, and both validation and the search dialog go through it. The
 * one exception is empty text, where only the field is cleared. When a current user exists, the
 * default constructor rebuilds the layout so that only the sign box and the search button are
 * shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Einheiten;

public class EinheitenPicker : BasePicker, IProtectableControl
{
    private User user;
    private Einheit einheit;
    private EinheitKategorie tmpkategorie;
    private bool keinesuche;
    private IContainer components;

    public EinheitenPicker()
        : base(true)
    {
        InitializeComponent();
        // Without a current user, the layout from InitializeComponent stays as it is, including
        // tbBezeichnung.
        if (User.Current == null)
        {
            return;
        }

        SuspendLayout();
        Controls.Remove(tbNummer);
        Controls.Remove(buSuchen);
        Controls.Remove(tbBezeichnung);
        buSuchen.Dock = DockStyle.Right;
        tbNummer.Dock = DockStyle.Fill;
        // Re-adding the button after the text box gives it the higher index, so WinForms docks it
        // to the right first and tbNummer fills the rest; tbBezeichnung is not re-added, so it is
        // not shown.
        Controls.Add(tbNummer);
        Controls.Add(buSuchen);
        ResumeLayout(performLayout: false);
        PerformLayout();
    }

    public EinheitenPicker(User user)
    {
        InitializeComponent();
        // The user is stored only while User.Current is set; this constructor keeps the full
        // designer layout.
        if (User.Current != null)
        {
            this.user = user;
        }
    }

    public Einheit Einheit
    {
        get
        {
            return einheit;
        }
        set
        {
            einheit = value;
            if (value != null)
            {
                tbNummer.Text = value.Einheitenzeichen;
                tbBezeichnung.Text = value.Bezeichnung;
            }
            else
            {
                tbNummer.Text = "";
                tbBezeichnung.Text = "";
            }
        }
    }

    public void FesteSuche(bool Keinesuche, EinheitKategorie Kategorie)
    {
        keinesuche = Keinesuche;
        tmpkategorie = Kategorie;
    }

    protected override void PickerValidating()
    {
        if (tbNummer.Text != "")
        {
            Einheit einheitDurchMatchCode = EinheitenTabelle.LadeEinheitDurchMatchCode(tbNummer.Text);
            if (einheitDurchMatchCode != null)
            {
                Einheit = einheitDurchMatchCode;
                return;
            }

            // An unmatched sign raises this exception and leaves the previous Einheit and text
            // unchanged.
            throw new ApplicationException(Sprachtools.Translate("Keine gültige Einheit."));
        }

        // Empty text clears only the field, not the text boxes, so the Einheit getter returns null
        // afterwards.
        einheit = null;
    }

    protected override bool Suchen()
    {
        using (EinheitenEditDialog einheitenEditDialog = new EinheitenEditDialog(Einheit, true))
        {
            if (einheitenEditDialog.ShowDialog(this) == DialogResult.OK)
            {
                Einheit = einheitenEditDialog.GewählteEinheit;
                OnAuswahlGeändert();
                return true;
            }
        }

        return false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ((ISupportInitialize)error).BeginInit();
        SuspendLayout();
        tbNummer.Dock = DockStyle.Fill;
        tbNummer.Size = new System.Drawing.Size(170, 21);
        buSuchen.Dock = DockStyle.Right;
        buSuchen.Location = new System.Drawing.Point(151, 0);
        tbBezeichnung.Location = new System.Drawing.Point(0, 0);
        tbBezeichnung.Size = new System.Drawing.Size(151, 21);
        Name = "EinheitenPicker";
        Size = new System.Drawing.Size(170, 21);
        ((ISupportInitialize)error).EndInit();
        ResumeLayout(performLayout: false);
        PerformLayout();
    }
}
