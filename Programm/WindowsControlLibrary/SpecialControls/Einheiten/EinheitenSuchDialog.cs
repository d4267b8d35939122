/*
 * Shows an EinheitenSuchPanel in a modal dialog and reports the unit the user last selected
 * through GewählteEinheit. The selection and activation events and the OK handler are connected
 * only by the constructors that take a User, and only while User.Current is set. The parameterless
 * constructor wires none of them, so aktEinheit stays null there. Selecting a row copies its Tag
 * into aktEinheit, and activating a row or pressing OK closes the dialog with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.SpecialControls.Einheiten;

public class EinheitenSuchDialog : ZephirBaseDialog
{
    private User user;
    /// <summary>
    /// Holds the last selected unit; it is not cleared when the selection becomes empty, so OK
    /// after deselecting still returns the previous choice.
    /// </summary>
    public Einheit aktEinheit;
    private EinheitenTabelle einheiten;
    private IContainer components;
    private EinheitenSuchPanel einheitenSuchPanel1;
    private ZephirButton buOK;
    private ZephirButton buAbbrechen;

    public EinheitenSuchDialog()
    {
        InitializeComponent();
    }

    public EinheitenSuchDialog(User User)
    {
        InitializeComponent();
        if (User.Current != null)
        {
            user = User;
            einheitenSuchPanel1.User = User;
            einheitenSuchPanel1.EinheitenListView.SelectedIndexChanged += lvEinheiten_SelectedIndexChanged;
            einheitenSuchPanel1.EinheitenListView.ItemActivate += EinheitenListView_ItemActivate;
            buOK.Click += buOK_Click;
        }
    }

    public EinheitenSuchDialog(User User, EinheitenTabelle Einheiten)
    {
        InitializeComponent();
        if (User.Current != null)
        {
            einheiten = Einheiten;
            // Only this overload hands a unit table to the panel; the one-argument constructor
            // does not set it.
            einheitenSuchPanel1.Einheiten = Einheiten;
            user = User;
            einheitenSuchPanel1.User = User;
            einheitenSuchPanel1.EinheitenListView.SelectedIndexChanged += lvEinheiten_SelectedIndexChanged;
            einheitenSuchPanel1.EinheitenListView.ItemActivate += EinheitenListView_ItemActivate;
            buOK.Click += buOK_Click;
        }
    }

    public Einheit GewählteEinheit => aktEinheit;

    /// <summary>
    /// Passes the fixed category and the search flag straight to the panel, which decides how they
    /// limit the search.
    /// </summary>
    public void SetFesteKategorie(bool Keinesuche, EinheitKategorie Kategorie)
    {
        einheitenSuchPanel1.SetFesteEinheitenkategorie(Keinesuche, Kategorie);
    }

    private void buOK_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    private void EinheitenListView_ItemActivate(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    private void lvEinheiten_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // With no selected row nothing changes; with several, the first selected index is
            // used.
            if (einheitenSuchPanel1.EinheitenListView.SelectedItems.Count > 0)
            {
                // The item's Tag must hold an Einheit; any other object throws
                // InvalidCastException, which the catch rethrows unchanged.
                aktEinheit = (Einheit)einheitenSuchPanel1.EinheitenListView.Items[einheitenSuchPanel1.EinheitenListView.SelectedIndices[0]].Tag;
            }
        }
        catch (Exception)
        {
            throw;
        }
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EinheitenSuchDialog));
        this.einheitenSuchPanel1 = new WindowsControlLibrary.SpecialControls.Einheiten.EinheitenSuchPanel();
        this.buOK = new WindowsControlLibrary.BaseControls.ZephirButton();
        this.buAbbrechen = new WindowsControlLibrary.BaseControls.ZephirButton();
        this.SuspendLayout();
        // einheitenSuchPanel1
        this.einheitenSuchPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.einheitenSuchPanel1.AutomatischeSuche = true;
        this.einheitenSuchPanel1.Location = new System.Drawing.Point(0, 0);
        this.einheitenSuchPanel1.Name = "einheitenSuchPanel1";
        this.einheitenSuchPanel1.ProtectedSperre = true;
        this.einheitenSuchPanel1.Size = new System.Drawing.Size(594, 368);
        this.einheitenSuchPanel1.SucheBeimStart = true;
        this.einheitenSuchPanel1.TabIndex = 0;
        // buOK
        this.buOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.buOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buOK.Location = new System.Drawing.Point(426, 376);
        this.buOK.Name = "buOK";
        this.buOK.Size = new System.Drawing.Size(75, 23);
        this.buOK.TabIndex = 1;
        this.buOK.Text = "OK";
        // buAbbrechen
        this.buAbbrechen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.buAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buAbbrechen.Location = new System.Drawing.Point(514, 376);
        this.buAbbrechen.Name = "buAbbrechen";
        this.buAbbrechen.Size = new System.Drawing.Size(75, 23);
        this.buAbbrechen.TabIndex = 2;
        this.buAbbrechen.Text = "Abbrechen";
        // EinheitenSuchDialog
        this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
        this.ClientSize = new System.Drawing.Size(594, 405);
        this.Controls.Add(this.buAbbrechen);
        this.Controls.Add(this.buOK);
        this.Controls.Add(this.einheitenSuchPanel1);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "EinheitenSuchDialog";
        this.Text = "Einheiten suchen";
        this.ResumeLayout(false);
    }
}
