/*
 * A ListView that, once EnableColorListView is switched on, owner-draws its rows itself, coloring
 * each subitem for selection, focus, protected state and the blue NeuItem row. Turning the flag on
 * runs PostInit, which needs a current user, loads the shared SelectionColor and hooks the drawing
 * and check handlers. Turning it off runs PostRelease, which unhooks them and restores the saved
 * OwnerDraw and HideSelection values. While coloring is active, the OwnerDraw and HideSelection
 * wrappers report true and only store assigned values; otherwise they pass straight to the base
 * control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.TreeListView;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
[ToolboxItem(false)]
public class BaseColorListView : ListView
{
    #region Konstruktoren
    public BaseColorListView()
    {
        // The base values are saved here so that PostRelease can restore them after owner drawing
        // is switched off.
        _ownerDraw_ = base.OwnerDraw;
        _hideSelection_ = base.HideSelection;

        BackColor = SystemColors.Window;
        ForeColor = SystemColors.WindowText;
        // DrawSubItem compares rows against this reference to draw them in blue; the constructor
        // creates it but does not add it to Items.
        NeuItem = new ListViewItem(Sprachtools.Translate("Neu"))
        {
            ForeColor = Color.Blue
        };
    }
    #endregion

    #region Variablen	
    private bool _hideSelection_;
    private bool _ownerDraw_;
    private bool enableColorListView;
    public bool isProtected;
    /// <summary>
    /// Stays null until OnlyWrapperClass first runs its type check; PostRelease forces it to true.
    /// </summary>
    private bool? onlyWrapperClass;
    private bool postInitDone;
    #endregion

    #region Eigenschaften
    /// <summary>
    /// This field is static, so PostInit in any instance changes the selection color used by every
    /// instance.
    /// </summary>
    public static Color SelectionColor = Color.FromArgb(-7223297);
    public Color TmpSelectionColor = Color.FromArgb(-7223297);
    public ListViewItem NeuItem { get; private set; }
    public bool benutzecheckboxen;
    protected bool neuItemLoaded;

    [DefaultValue(false)]
    public bool EnableColorListView
    {
        get { return enableColorListView; }
        set
        {
            // Equal values return early, so PostInit or PostRelease runs only on a real change.
            if (enableColorListView == value)
                return;
            enableColorListView = value;
            if (value)
                PostInit();
            else
                PostRelease();
        }
    }

    [DefaultValue(true)]
    public new bool HideSelection
    {
        get { return OnlyWrapperClass ? base.HideSelection : true; }
        set
        {
            if (OnlyWrapperClass)
                base.HideSelection = value;
            else
                _hideSelection_ = value;
        }
    }

    [Browsable(false)]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool OnlyWrapperClass
    {
        get
        {
            if (!onlyWrapperClass.HasValue)
                onlyWrapperClass = this is TreeListView || this is ZephirHyperGrid || this is FenvitoVirtualListView_OBSOLETE;
            // For example, a plain instance with coloring enabled yields false, while the listed
            // derived types or disabled coloring yield true.
            return onlyWrapperClass.Value || !enableColorListView;
        }
    }

    [Browsable(false)]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new bool OwnerDraw
    {
        get { return OnlyWrapperClass ? base.OwnerDraw : true; }
        set
        {
            // In color mode the value is only stored, and PostRelease applies it to the base
            // control.
            if (OnlyWrapperClass)
                base.OwnerDraw = value;
            else
                _ownerDraw_ = value;
        }
    }

    [DefaultValue(false)]
    public virtual bool Protected
    {
        get { return isProtected; }
        set
        {
            if (value)
            {
                BackColor = ZephirColors.ProtectedBackColor;
                ForeColor = ZephirColors.ProtectedFontColor;
            }
            else
            {
                BackColor = ZephirColors.DefaultBackColor;
                ForeColor = ZephirColors.DefaultFontColor;
            }
            isProtected = value;
        }
    }
    #endregion

    private void PostInit()
    {
        // Without a current user nothing is hooked, yet enableColorListView stays true, so the
        // later PostRelease also returns early.
        if (User.Current == null || postInitDone)
            return;
        var selectioncolor = User.Current.Profile.ZephirColorSet[eZephirColors.LISTVIEW_SelectionColor];
        // The profile color wins when Protected is set or TmpSelectionColor already equals it;
        // otherwise TmpSelectionColor is used.
        SelectionColor = Protected || TmpSelectionColor == selectioncolor ? selectioncolor : TmpSelectionColor;
        base.OwnerDraw = true;
        FullRowSelect = true;
        base.HideSelection = true;
        DrawColumnHeader += ColorListView_DrawColumnHeader;
        DrawSubItem += ColorListView_DrawSubItem;
        ItemCheck += ColorListView_ItemCheck;
        // Prevents the handlers from being subscribed twice on repeated calls.
        postInitDone = true;
    }

    private void PostRelease()
    {
        if (User.Current == null || !postInitDone)
            return;
        DrawColumnHeader -= ColorListView_DrawColumnHeader;
        DrawSubItem -= ColorListView_DrawSubItem;
        ItemCheck -= ColorListView_ItemCheck;
        base.OwnerDraw = _ownerDraw_;
        base.HideSelection = _hideSelection_;
        // From now on OnlyWrapperClass returns true for this instance, even if coloring is enabled
        // again.
        onlyWrapperClass = true;
        postInitDone = false;
    }

    private void ColorListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawDefault = true;
    }

    public void ColorListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
        // With focus, selected rows get dark blue with white text; without focus they use
        // SelectionColor, and only NeuItem changes its text color.
        if (Focused)
        {
            e.SubItem.BackColor = e.Item.Selected ? Color.DarkBlue : isProtected ? ZephirColors.ProtectedBackColor : ZephirColors.DefaultBackColor;
            if (e.Item.Equals(NeuItem))
            {
                e.SubItem.ForeColor = e.Item.Selected ? Color.White : Color.Blue;
            }
            else
            {
                e.SubItem.ForeColor = e.Item.Selected ? Color.White : isProtected ? ZephirColors.ProtectedFontColor : ZephirColors.DefaultFontColor;
            }
        }
        else
        {
            e.SubItem.BackColor = e.Item.Selected ? SelectionColor : isProtected ? ZephirColors.ProtectedBackColor : ZephirColors.DefaultBackColor;
            if (e.Item.Equals(NeuItem))
            {
                e.SubItem.ForeColor = e.Item.Selected ? Color.DarkBlue : Color.Blue;
            }
            else
            {
                e.SubItem.ForeColor = isProtected ? ZephirColors.ProtectedFontColor : ZephirColors.DefaultFontColor;
            }
        }
        // Only the subitem colors are changed, and the default renderer paints with them.
        e.DrawDefault = true;
    }

    private void ColorListView_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        // Resetting NewValue to CurrentValue cancels the check change while the list is protected.
        if (isProtected)
            e.NewValue = e.CurrentValue;
    }
}
}
