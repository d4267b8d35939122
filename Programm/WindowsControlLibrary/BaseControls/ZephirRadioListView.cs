/*
 * List view that behaves like a radio group: its small image list holds two glyphs, and the item
 * whose ImageIndex is 1 counts as marked. A click resets every item to image 0 and marks the first
 * selected one, unless nothing is selected or Protected is set. GetMarkedItem finds that item
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;

using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls;

/// <summary>
/// Zusammenfassung für ZephirRadioListView.
/// </summary>
[DesignerCategory("Form")]
public class ZephirRadioListView : ListViewControl.BaseListView
{
    private System.ComponentModel.IContainer components;
    private ImageList ilRadioButtons;

    public ZephirRadioListView()
    {
        // Erforderlich für die Windows Form-Designerunterstützung
        InitializeComponent();
        // Without a current user, SmallImageList is never assigned, so no glyphs are shown.
        if (Benutzerverwaltung.User.Current == null)
            return;
        SmallImageList = ilRadioButtons;
    }

    #region public methods


    /// <summary>
    /// Returns the first item with ImageIndex 1, or null when no item is marked.
    /// </summary>
    public ListViewItem GetMarkedItem()
    {
        foreach (ListViewItem lvi in Items)
        {
            if (lvi.ImageIndex == 1)
            {
                return lvi;
            }
        }
        return null;
    }

    #endregion
    #region private methods
    private void ZephirRadioListView_Click(object sender, System.EventArgs e)
    {
        if (SelectedItems.Count == 0 || Protected) return;
        foreach (ListViewItem lvi in Items)
        {
            lvi.ImageIndex = 0;
        }
        // Only the first selected item is marked, even when several are selected.
        SelectedItems[0].ImageIndex = 1;
    }


    #endregion
    #pragma warning disable MA0051 // Method is too long
    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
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
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZephirRadioListView));
        this.ilRadioButtons = new System.Windows.Forms.ImageList(this.components);
        this.SuspendLayout();

        this.ilRadioButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilRadioButtons.ImageStream")));
        this.ilRadioButtons.TransparentColor = System.Drawing.Color.Transparent;
        this.ilRadioButtons.Images.SetKeyName(0, "");
        this.ilRadioButtons.Images.SetKeyName(1, "");

        this.Click += new System.EventHandler(this.ZephirRadioListView_Click);
        this.ResumeLayout(false);

    }
}
