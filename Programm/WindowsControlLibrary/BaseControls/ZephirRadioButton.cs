/*
 * Radio button for the form library that paints its own protected look, passes CheckedChanged on
 * as ContentChanged and moves focus with the Return and arrow keys. When a current user exists,
 * the constructor loads one image list that all instances share and wires up the focus and check
 * events. Without a current user the control stays a plain radio button. Painting goes from
 * OnPaint to PaintIt. With visual styles, PaintIt tints a snapshot of the themed control with
 * FillCircle; without them, it draws a coloured square and a glyph from the shared list. A
 * protected control ignores clicks and reports every command key as handled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;

using System.Windows.Forms;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls;

/// <summary>
/// Zusammenfassung für ZephirRadioButton.
/// </summary>
public class ZephirRadioButton : RadioButton, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectedHelperMessageEnabled
{
    #region declarations

    /// <summary>
    /// Lets OnVisibleChanged call UpdateSize only the first time the control becomes visible.
    /// </summary>
    private bool firsttime = true;

    /// <summary>
    /// Points at the shared staticImageList once InitStaticImageList has run; image 0 is drawn for
    /// unchecked and image 1 for checked.
    /// </summary>
    private System.Windows.Forms.ImageList imageList1;

    private bool isProtected;

    private string protectedHelperMessage = "";

    /// <summary>
    /// Background colour stored as ARGB, captured in the constructor and restored on LostFocus
    /// after the focus highlight.
    /// </summary>
    private int originalFarbe;

    /// <summary>
    /// Loaded from resources once and then shared by every instance.
    /// </summary>
    private static System.Windows.Forms.ImageList staticImageList;

    public event EventHandler ContentChanged;

    /// <summary>
    /// When false, FireDirty drops CheckedChanged instead of passing it on as ContentChanged.
    /// </summary>
    public bool FireDirtyOn = true;

    /// <summary>
    /// Set while PaintIt renders the control into a bitmap, because DrawToBitmap paints the control
    /// again and the nested PaintIt must skip its own snapshot.
    /// </summary>
    private bool initdraw;

    private System.ComponentModel.IContainer components;


    /// <summary>
    /// Brushes shared by all instances for the square painted without visual styles; ResetColors
    /// replaces them.
    /// </summary>
    private static System.Drawing.SolidBrush solidBrush_DefaultBackColor = new System.Drawing.SolidBrush(ZephirColors.DefaultBackColor);
    private static System.Drawing.SolidBrush solidBrush_ProtectedBackColor = new System.Drawing.SolidBrush(ZephirColors.ProtectedBackColor);

    #endregion
    #region constructor
    public ZephirRadioButton()
    {
        InitializeComponent();
        // Without a current user the constructor stops here, so no image list is loaded, focus
        // colouring is not wired up and ContentChanged is never raised.
        if (User.Current == null)
            return;

        InitStaticImageList();


        originalFarbe = this.BackColor.ToArgb();
        this.GotFocus += new EventHandler(ZephirRadioButton_GotFocus);
        // Every check change, whether from the user or from code, goes through FireDirty.
        CheckedChanged += new EventHandler(FireDirty);
        this.LostFocus += new EventHandler(ZephirRadioButton_LostFocus);
    }
    #endregion constructor
    #region properties

    public static System.Windows.Forms.ImageList StaticImageList
    {
        get { return staticImageList; }
    }

    public override Font Font
    {
        get
        {
            return base.Font;
        }
        set
        {
            // Only a real change of font triggers UpdateSize.
            if (base.Font != value)
            {
                base.Font = value;
                // Größe neu bestimmen
                UpdateSize();
            }
        }
    }

    /// <summary>
    /// mit Designer nicht veränderbar und nicht sichtbar
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Browsable(false)
    ]
    public new ContentAlignment CheckAlign
    {
        // This hiding property declares only a getter, so code typed as ZephirRadioButton cannot
        // set the check alignment.
        get
        {
            return base.CheckAlign;
        }
    }

    /// <summary>
    /// mit Designer nicht veränderbar und nicht sichtbar
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Browsable(false)
    ]
    public override RightToLeft RightToLeft
    {
        get
        {
            return base.RightToLeft;
        }
    }

    /// <summary>
    /// mit Designer nicht veränderbar und nicht sichtbar
    /// </summary>
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Browsable(false)
    ]
    public override ContentAlignment TextAlign
    {
        get
        {
            return base.TextAlign;
        }
    }


    /// <summary>
    /// legt im Designer fest, ob die RadioButton geschützt ist
    /// wird das Control umkopiert, wird diese Einstellung übernommen
    /// </summary>
    [DefaultValue(false)]
    public bool Protected
    {
        get { return isProtected; }
        set
        {
            // Refresh repaints at once, so the protected tint or square colour appears without
            // waiting for another invalidation.
            isProtected = value;
            Refresh();
        }
    }

    /// <summary>
    /// legt die Meldung fest, die beim Betreten des geschützten Controls ausgegeben wird
    /// </summary>
    [DefaultValue("")]
    public string ProtectedHelperMessage
    {
        get { return protectedHelperMessage; }
        set { protectedHelperMessage = value; }
    }

    public override string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            if (base.Text != value)
            {
                base.Text = value;
                // Größe neu bestimmen
                UpdateSize();
            }
        }
    }

    #endregion
    #region public methods

    /// <summary>
    /// Tints every pixel inside the circle that fits the square of the given diameter with its
    /// top-left corner at xStart, yStart. Each pixel becomes its grey average scaled by Col, so
    /// white turns exactly into Col and black stays black. The square must lie inside the bitmap,
    /// since GetPixel and SetPixel throw outside it.
    /// </summary>
    protected void FillCircle(Bitmap BM, int xStart, int yStart, int durchmesser, Color Col)
    {

        // radius
        int r = durchmesser / 2;

        // circle centre
        int x0 = xStart + r;
        int y0 = yStart + r;
        for (int x = xStart; x < xStart + durchmesser; x++)
        {
            for (int y = yStart; y < yStart + durchmesser; y++)
            {

                // check whether x,y are within the circle
                int distX = x0 - x;
                int distY = y0 - y;
                // Example with diameter 13: r is 6 and the centre is xStart+6. A corner pixel with
                // offsets 6,6 gives about 8.49 and is left alone, while offsets 6,0 give 6 and it
                // is tinted.
                if (Math.Sqrt(distX * distX + distY * distY) <= r)
                {
                    // x,y are within circle
                    // get original colour
                    Color sourceColor = BM.GetPixel(x, y);
                    int gray = (sourceColor.R + sourceColor.G + sourceColor.B) / 3;
                    // Example: grey 128 with a red channel of 200 gives 128*200/255 = 100; the
                    // result is opaque because no alpha is passed.
                    Color color = Color.FromArgb(((gray * Col.R) / 255), ((gray * Col.G) / 255), ((gray * Col.B) / 255));

                    BM.SetPixel(x, y, color);
                }
            }
        }

    }

    #endregion
    #region protected methods

    /// <summary>
    /// liest die statische imageList ein
    /// </summary>
    private void InitStaticImageList()
    {
        // Only the first instance reads the resource; later ones reuse the same list.
        if (staticImageList is null)
        {
            var resEntwicklungsstufe = new ResourceManager(typeof(ZephirRadioButton));
            staticImageList = new ImageList();
            staticImageList.ImageSize = new Size(12, 12);
            // The images come from the resource entry "imageList1.ImageStream" of this type, so
            // that name must match the resource file.
            staticImageList.ImageStream = (ImageListStreamer)resEntwicklungsstufe.GetObject("imageList1.ImageStream");
            staticImageList.TransparentColor = System.Drawing.Color.Transparent;
        }
        imageList1 = staticImageList;

    }
    /// <summary>
    /// berechnet die Größe
    /// </summary>
    private void UpdateSize()
    {
    }

    #endregion
    #region IValidatableControl Member

    /// <summary> 
    /// simuliert das Verlassen des Controls ohne dieses zu verlassen,
    /// wird verwendet, wenn eine speicherung erfolgen soll und der Focus im Mehrzeiligen Eingabefeld gebunden ist 
    /// </summary>
    public bool ValidateAndAcceptChanges()
    {
        // Raises the Validating handlers directly and returns true unless one of them set Cancel;
        // focus stays where it is.
        CancelEventArgs newvalidatingargs = new CancelEventArgs();
        OnValidating(newvalidatingargs);
        return !newvalidatingargs.Cancel;
    }

    #endregion
    #region IContentChangeableControl Member

    private void FireDirty(object sender, EventArgs e)
    {
        if (FireDirtyOn)
            ContentChanged?.Invoke(sender, e);
    }
    #endregion
    #region protected methods

    /// <summary>
    /// wird ein geschütztes Control angeklickt, wird der Klick ignoriert
    /// </summary>
    /// <param name="e">ClickEvent</param>		
    protected override void OnClick(EventArgs e)
    {
        // Skipping base.OnClick keeps RadioButton's own click handling from checking the control,
        // so a protected button keeps its state.
        if (!isProtected)
            base.OnClick(e);
    }

    /// <summary>
    /// feuert das ContentChanged Ereignis
    /// </summary>
    /// <param name="e">event</param>		
    private void OnContentChanged(EventArgs e)
    {
        ContentChanged?.Invoke(this, e);
    }

    /// <summary>
    /// wenn eine Meldung auszugeben ist, wird diese hier ausgegeben, wird das Feld aktiviert
    /// </summary>
    /// <param name="e">ClickEvent</param>		
    protected override void OnEnter(EventArgs e)
    {
        base.OnEnter(e);
        // Called on every entry, protected or not; the helper is given the control itself.
        ZephirDialogHelper.ProtectedHelperMessage(this);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // Custom painting runs after the base paint so that it lies on top of the standard glyph.
        PaintIt(e);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (this.Visible && firsttime)
        {
            UpdateSize();
            firsttime = false;
        }
    }
    private void PaintIt(PaintEventArgs e)
    {
        // With no parent, or when disabled, nothing extra is drawn and the base paint stays as it
        // is.
        if (Parent is null || !Enabled)
            return;
        if (VisualStyle.UseVisualStyles)
        {
            // The nested call caused by DrawToBitmap below finds the flag set and draws nothing
            // extra.
            if (!initdraw)
            {
                initdraw = true;

                System.Drawing.Bitmap backb = new System.Drawing.Bitmap(ClientRectangle.Width, ClientRectangle.Height);
                try
                {
                    // The snapshot already contains the themed glyph, so FillCircle can tint it in
                    // place.
                    DrawToBitmap(backb, this.ClientRectangle);

                    if (isProtected)
                    {
                        // Centres the 13-pixel glyph vertically; for a height of 17, offsety is 2
                        // and the circle covers rows 3 to 15.
                        int offsety = (this.ClientRectangle.Height - 13) >> 1;

                        FillCircle(backb, 0, offsety + 1, 13, ZephirColors.ProtectedBackColor);
                    }
                    e.Graphics.DrawImageUnscaled(backb, ClientRectangle);
                }
                finally
                {
                    ((IDisposable)backb)?.Dispose();
                }
                initdraw = false;
            }
        }
        else
        {
            //  ohne Themen wird ein Hintergrundquadrat gezeichnet

            int offsety = (ClientRectangle.Height - 13) >> 1;

            // Without visual styles, a 9 by 9 square inside the 12-pixel glyph area gets the
            // protected or default colour before the glyph image is drawn over it.
            e.Graphics.FillRectangle(isProtected ? solidBrush_ProtectedBackColor : solidBrush_DefaultBackColor, 2, offsety + 2, 9, 9);
            // The glyph needs a current user and at least two images, because index 1 stands for
            // checked.
            if (User.Current != null && imageList1 is not null && imageList1.Images is not null && imageList1.Images.Count >= 2)
            {
                e.Graphics.DrawImageUnscaled(imageList1.Images[Checked ? 1 : 0], 0, offsety);
            }

        }
    }

    /// <summary>
    /// behandelt die als Command verwendeten Tasten und geht auf das nächste Control
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (isProtected)
        {
            // The base still sees the key, but true is returned in every case, so the key counts
            // as handled and is not processed further.
            base.ProcessCmdKey(ref msg, keyData);
            return true;
        }

        // Return and Down move focus forward through GuiTools.Next instead of changing which
        // button is checked; Shift+Return and Up move back.
        if ((keyData == Keys.Return) || (keyData == Keys.Down))
        {
            GuiTools.Next(this);
            return true;
        }

        if ((keyData == (Keys.Return | Keys.Shift)) || (keyData == Keys.Up))
        {
            GuiTools.Prev(this);
            return true;
        }

        return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void WndProc(ref Message m)
    {
        // While protected, this window message is swallowed before the base control sees it.
        if (isProtected && m.Msg == 0x101)
        {
            return;
        }
        base.WndProc(ref m);
    }
    #endregion

    private void ZephirRadioButton_GotFocus(object sender, EventArgs e)
    {
        // Protected controls get no focus highlight and keep their colour.
        if (!Protected)
            BackColor = ZephirColors.ZephirBackColor;
    }

    private void ZephirRadioButton_LostFocus(object sender, EventArgs e)
    {
        if (!Protected)
            BackColor = System.Drawing.Color.FromArgb(originalFarbe);
    }


    /// <summary>
    /// Disposes the shared brushes and rebuilds them from the current ZephirColors values, which
    /// affects every instance on its next paint.
    /// </summary>
    public static void ResetColors()
    {
        solidBrush_DefaultBackColor.Dispose();
        solidBrush_ProtectedBackColor.Dispose();
        solidBrush_DefaultBackColor = new System.Drawing.SolidBrush(ZephirColors.DefaultBackColor);
        solidBrush_ProtectedBackColor = new System.Drawing.SolidBrush(ZephirColors.ProtectedBackColor);
    }

    #region Vom Komponenten-Designer generierter Code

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
    }
    #endregion

}
