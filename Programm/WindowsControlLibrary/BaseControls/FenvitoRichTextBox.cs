using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using Daten.Basis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.ZephirEinrichtung;
using CallaTia;
using CallaTia.Basis;

namespace WindowsControlLibrary.BaseControls {
  /// <summary>
  /// Provides a rich-text editing control that supports style, paragraph, and language formatting, along with
  /// advanced features such as image insertion, spell checking, and palette management.
  /// </summary>
  /// <remarks>FenvitoRichTextBox extends the standard RichTextBox control with additional functionality tailored
  /// for applications that require rich text editing in multiple languages, integration of spell checking, and
  /// customizable context menus. The control supports Windows image insertion and dynamic
  /// changes to fonts, color palettes, and language-sensitive menu options. All features are designed to facilitate
  /// seamless integration into forms or desktop applications requiring enhanced rich-text capabilities.</remarks>
  public class FenvitoRichTextBox : RichTextBox, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IEmptyableControl, IProtectableSperre {
    // declaration of fields
    private static readonly int[] iTabs;
    private readonly System.Timers.Timer Timer = new System.Timers.Timer(500);
    private readonly ContextMenu menu = new ContextMenu();
    private RtfPalette pal;
    private MenuItem miPalette;
    private MenuItem miBild;
    private Color originalHintergrund;
    private Color originalVordergrund;
    public List<MenuItem> ZusatzMenuItems = new List<MenuItem>();
    private SucheInTextDlg dlg;
    private HybridDictionary rtfFontFamily;
    private Point lastScroll = Point.Empty;
    private nint lastEvent = IntPtr.Zero;
    public bool bilderNichtMöglich;
    private bool bildmakiert;
    /// <summary>
    /// -1 means no picture is selected; Mouse_Click sets these from the picture's RTF.
    /// </summary>
    private int bildbreiteMilimeter = -1;
    private int bildhöheMilimeter = -1;
    private int bildbreiteTwip = -1;
    private int bildhöheTwip = -1;
    public bool ContextMenuErweitern;
    /// <summary>
    /// Set around pastes and drops, and cleared by the next TextChanged.
    /// </summary>
    private bool einfügen;
    public bool FireDirtyOn = true;
    private bool firstTimeVisible = true;
    private bool frozen;
    private bool isAmPrüfen = false;
    private bool isBeschreibung = false;
    private bool isKommunikation = false;
    private int anzahlVorschläge = 5;
    private int CursorposX = -1;
    private int CursorposY = -1;
    /// <summary>
    /// Divisor for picture size in GetImagePrefix; 1 means no scaling.
    /// </summary>
    private int faktor = 1;
    private float xDpi;
    private float yDpi;
    private int bildgröße;
    private nint OldEventMask;
    private int lastIndex;
    private int lastWidth;
    private int maxspeicherplatz;
    private int previousTextLength;
    /// <summary>
    /// Toggled by the resize handler so that only every second ContentsResized is processed.
    /// </summary>
    private bool resizeaktivieren = true;
    private int spracheID;
    public bool Validierung = true;
    private bool textModified;
    public string customISOcode = null;

    private string tabSprache;

    private IContainer components;

    public event EventHandler ContentChanged;

    // getting window handle
    [DllImport("user32.dll", EntryPoint = "GetFocus", CharSet = CharSet.Auto)]
    internal static extern IntPtr GetFocus();

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    private static extern int SendMessage(IntPtr hwndLock, int wMsg, int wParam, ref Point pt);

    [DllImport("gdiplus.dll", EntryPoint = "GdipEmfToWmfBits")]
    private static extern uint GdipEmfToWmfBits(IntPtr _hEmf, uint _bufferSize, byte[] _buffer, int _mappingMode, EmfToWmfBitsFlags _flags);

    /// <summary>
    /// This runs once per process, on first use. The header font comes from whoever is User.Current
    /// at that moment and is not updated later.
    /// </summary>
    // Mono initialises SchriftartVoreinstellungen (beforefieldinit) as soon as a method that names it is compiled, so
    // inside the static constructor its failure (no database yet) would escape the catch below; read here it stays inside.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static Font ArtikeltexteSchrift() => SchriftartVoreinstellungen.ArtikelTexte.Font;

    static FenvitoRichTextBox() {
      try {
        Font font;
        if (User.Current == null) {
          font = new Font("Microsoft Sans Serif", 8);
        }
        else {
          font = ArtikeltexteSchrift();
        }

        // \fs is in half points, so a 10 pt font gives \fs20. Convert.ToInt32 rounds halves to
        // even: 8.25 pt gives 16.5, which becomes 16.
        rtfHeader = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1031{\fonttbl{\f0\fnil\fcharset0 " + font.Name + @";}}" + Environment.NewLine + @"\viewkind4\uc1\pard\f0\fs" + Convert.ToInt32(font.SizeInPoints * 2) + @"\par" + Environment.NewLine + @"}" + Environment.NewLine;
      }
      catch {
        // This is the fallback when the preset cannot be read: Microsoft Sans Serif at \fs17,
        // which is 8.5 pt.
        rtfHeader = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1031{\fonttbl{\f0\fnil\fcharset0 Microsoft Sans Serif;}}" + Environment.NewLine + @"\viewkind4\uc1\pard\f0\fs17\par" + Environment.NewLine + @"}" + Environment.NewLine;
      }

      // Both lists describe 21 stops half an inch apart. SelectionTabs takes pixels: 48, 96 …
      // 1008, where 48 px is half an inch at 96 DPI. The RTF \tx words take twips: 720, 1440 …
      // 15120, where 720 twips is 0.5 inch.
      var tabCnt = 21;
      iTabs = new int[tabCnt];
      for (var i = 0; i < tabCnt; i++) iTabs[i] = (i + 1) * 48;
      sTabs = "";
      for (var i = 1; i <= tabCnt; i++) sTabs = sTabs + "\\tx" + (i * 720).ToString();
    }

    /// <summary>
    /// Initializes a new instance of the FenvitoRichTextBox class, setting up default formatting, event handlers,
    /// and context menu.
    /// </summary>
    /// <remarks>This constructor configures the rich text box for enhanced functionality, such as fixed tab
    /// positions, custom context menu items, and event handling for drag-and-drop and focus changes. If the current
    /// user is not set, default initialization is skipped. The constructor also subscribes to relevant events and
    /// prepares font and DPI information for correct rendering and layout.</remarks>
    public FenvitoRichTextBox() {
      InitializeComponent();

      // Without a current user the instance stops here. It gets no tabs, handlers, context menu,
      // font-family map or DPI, and xDpi and yDpi stay 0.
      if (User.Current == null)
        return;
      SelectionTabs = iTabs;
      ScrollBars = RichTextBoxScrollBars.Both;

      // An empty control is seeded with the static header, so there is always a \pard for
      // SetFixedTabs to extend.
      if (base.Rtf == null || base.Rtf == "")
        base.Rtf = SetFixedTabs(rtfHeader);
      else
        base.Rtf = SetFixedTabs(base.Rtf);

      spracheID = User.Current.Sprache.ID;

      HideSelection = false;
      TextChanged += this_TextChanged;
      LinkClicked += this_LinkClicked;
      MouseClick += Mouse_Click;
      MouseMove += Mouse_Move;
      ContextMenuHinzufügen();
      GotFocus += FenvitoRichTextBox_GotFocus;
      LostFocus += FenvitoRichTextBox_LostFocus;

      rtfFontFamily = new HybridDictionary();
      rtfFontFamily.Add(FontFamily.GenericMonospace.Name, RtfFontFamilyDef.Modern);
      rtfFontFamily.Add(FontFamily.GenericSansSerif, RtfFontFamilyDef.Swiss);
      rtfFontFamily.Add(FontFamily.GenericSerif, RtfFontFamilyDef.Roman);
      rtfFontFamily.Add(FF_UNKNOWN, RtfFontFamilyDef.Unknown);

      // CreateGraphics needs the window handle, so it is created here.
      using (var graphics = CreateGraphics()) {
        xDpi = graphics.DpiX;
        yDpi = graphics.DpiY;
      }

      AllowDrop = true;
      DragDrop += RichTextBox_DragDrop;
      DragEnter += RichTextBox_DragEnter;
      Timer.Elapsed += Timer_Abgelaufen;
      tabSprache = User.Current.Sprache.IsoCode.Code;

      // The dictionary submenu exists only when spell checking is allowed for either box type. A
      // choice sets customISOcode and reruns the check at once.
      if (Rechtschreibung.FürBeschreibungenAllowed || Rechtschreibung.FürKommunikationAllowed)
      {
        MenuItem ItemGerman = new MenuItem(Sprachtools.Translate("Deutsch"));
        ItemGerman.Click += (s, e) =>
        {
          customISOcode = "ger";
          OnTextChangedComplete();
        };

        MenuItem ItemEnglish = new MenuItem(Sprachtools.Translate("Englisch"));
        ItemEnglish.Click += (s, e) =>
        {
          customISOcode = "eng";
          OnTextChangedComplete();
        };

        MenuItem ItemFrench = new MenuItem(Sprachtools.Translate("Französisch"));
        ItemFrench.Click += (s, e) =>
        {
          customISOcode = "fre";
          OnTextChangedComplete();
        };

        MenuItem ItemSpanish = new MenuItem(Sprachtools.Translate("Spanisch"));
        ItemSpanish.Click += (s, e) =>
        {
          customISOcode = "spa";
          OnTextChangedComplete();
        };

        MenuItem ItemDictionary = new MenuItem(Sprachtools.Translate("Wörterbuch auswählen"));
        ItemDictionary.MenuItems.Add(ItemGerman);
        ItemDictionary.MenuItems.Add(ItemEnglish);
        ItemDictionary.MenuItems.Add(ItemFrench);
        ItemDictionary.MenuItems.Add(ItemSpanish);
        // this.ContextMenu is the menu built by ContextMenuHinzufügen above.
        this.ContextMenu.MenuItems.Add(ItemDictionary);
      }
    }

    /// <summary>
    /// Initializes a new instance of the FenvitoRichTextBox class using the specified language ISO code.
    /// </summary>
    /// <remarks>This constructor allows explicit control over the language used for the rich text box, which
    /// may affect spell-checking for mixed-language scenarios.</remarks>
    /// <param name="ISOcode">The language ISO code to use for language-specific features, such as spell checking.</param>
    public FenvitoRichTextBox(string ISOcode)
      : this() {
      // This runs after the chained constructor and replaces the user language code set there.
      tabSprache = ISOcode;
    }

    /// <summary>
    /// Gets or sets the font used for the current text selection within the control.
    /// </summary>
    /// <remarks>Setting this property also reapplies fixed tab settings to preserve consistent formatting in
    /// the RTF content. The selected font will reflect the formatting of the currently highlighted text, if any; if no
    /// text is selected, the property returns the font applied at the current insertion point.</remarks>
    public new Font SelectionFont {
      get => base.SelectionFont;
      set {
        base.SelectionFont = value;
        // Every font change reloads the whole RTF so that SetFixedTabs can add tab stops.
        // SetFixedTabs changes nothing once a \pard\tx is present.
        base.Rtf = SetFixedTabs(base.Rtf);
      }
    }

    /// <summary>
    /// Gets the font associated with the current selection within the control.
    /// </summary>
    /// <remarks>This property provides the font of the currently selected text. If no text is selected, the
    /// font of the text immediately before the insertion point is returned. Accessing this property may be resource
    /// intensive, as it temporarily creates an internal instance to determine the font when needed.</remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Font CurrentFont {
      get {
        var f = Font;
        // With an empty selection, the caret font is returned. A selection with mixed fonts makes
        // SelectionFont null, so the selection is copied into a throwaway instance and the font of
        // its first character is used.
        if (SelectionLength == 0) {
          f = SelectionFont;
        }
        else {
          using (var rtf = new FenvitoRichTextBox()) {
            // Each read with a selection runs the full constructor of the throwaway box, menus and
            // handle included.
            rtf.FreezeDrawing = true;
            rtf.SelectAll();
            rtf.SelectedRtf = SelectedRtf;
            rtf.Select(0, 1);
            f = rtf.SelectionFont;
          }
        }
        return f;
      }
    }

    public SchriftartVoreinstellungen Voreinstellung { get; set; }

    /// <summary>
    /// Gets or sets the palette used for color rendering in the control.
    /// </summary>
    /// <remarks>Assigning a new palette also updates any associated parent controls to reflect the change.
    /// If the control has no parent or is not of the expected type, the palette assignment may have no visible effect
    /// elsewhere in the user interface.</remarks>
    public RtfPalette Palette {
      get => pal;
      set {
        pal = value;
        // A box on a TabPage inside a MehrsprachenTextTab shares its palette with that tab
        // control, and null is passed on as well.
        if (Parent != null && Parent.Parent != null && Parent is TabPage && Parent.Parent is MehrsprachenTextTab)
          (Parent.Parent as MehrsprachenTextTab).PaletteMehrsprache = pal;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether embedded images are not allowed in the text editor.
    /// </summary>
    public bool BilderNichtMöglich {
      get => bilderNichtMöglich;
      set {
        bilderNichtMöglich = value;
        if (User.Current == null)
          return;
        // ContextMenuHinzufügen builds miBild but does not add it. Only setting this to false
        // inserts it right after miPalette and attaches the picture resize handler. Without a
        // current user, nothing is done.
        if (!value) {
          menu.MenuItems.Add(menu.MenuItems.IndexOf(miPalette) + 1, miBild);
          ContentsResized += RichTextBox_ContentsResizedEventHandler;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether drawing updates are temporarily suspended for the control.
    /// </summary>
    /// <remarks>When set to true, visual updates are paused to improve performance during bulk changes to
    /// the control's content. When set back to false, updates are resumed and the control is redrawn as necessary.
    /// This property is typically used internally to optimize rendering during programmatic modifications.</remarks>
    [Browsable(false)]
    [DefaultValue(typeof(bool), "False")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool FreezeDrawing {
      get => frozen;
      set {
        // Assigning the current value does nothing, so the saved state is taken once per freeze
        // and freezes do not nest.
        if (value != frozen) {
          frozen = value;
          if (frozen) {
            SuspendLayout();
            // Freezing only reads the event mask with EM_GETEVENTMASK and leaves it in force,
            // whereas SuspendPainting clears it. The two keep separate saved masks in lastEvent
            // and OldEventMask.
            SendMessage(Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            SendMessage(Handle, EM_GETSCROLLPOS, 0, ref lastScroll);
            lastEvent = SendMessage(Handle, EM_GETEVENTMASK, IntPtr.Zero, IntPtr.Zero);
            lastIndex = SelectionStart;
            lastWidth = SelectionLength;
          }
          else {
            // Order on unfreeze matters. The selection is restored first because Select can scroll
            // the caret into view. The saved scroll position is applied after it, so the view
            // returns to where it was. Drawing is switched on last, followed by Invalidate,
            // because WM_SETREDRAW alone does not repaint.
            Select(lastIndex, lastWidth);
            SendMessage(Handle, EM_SETEVENTMASK, IntPtr.Zero, lastEvent);
            SendMessage(Handle, EM_SETSCROLLPOS, 0, ref lastScroll);
            SendMessage(Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
            Invalidate();
            ResumeLayout();
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the element represents a description.
    /// </summary>
    /// <remarks>Set this property to <see langword="true"/> to mark the element as a description, which only
    /// activates the spell checker. This property is typically used to distinguish descriptive content from other
    /// types of elements in UI controls.</remarks>
    [Category("Spellcheck-Eigenschaften")]
    [Description("Legt das Flag fest, das sagt, ob es sich bei der Textbox um eine Textbox für Beschreibungen handelt.")]
    [DefaultValue(false)]
    public bool IsBeschreibung {
      get => isBeschreibung;
      set => isBeschreibung = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the control is used for communication.
    /// </summary>
    /// <remarks>If this property is set to <see langword="true"/>, it only activates the spell check.</remarks>
    [Category("Spellcheck-Eigenschaften")]
    [Description("Legt das Flag fest, das sagt, ob es sich bei der Textbox um eine Textbox für Kommunikation handelt.")]
    [DefaultValue(false)]
    public bool IsKommunikation {
      get => isKommunikation;
      set => isKommunikation = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the control is protected and cannot be edited.
    /// </summary>
    /// <remarks>When the <see cref="Protected"/> property is set to <see langword="true"/>, the control
    /// becomes read-only and its background color changes to indicate protection. Setting it back to <see
    /// langword="false"/> restores the control to an editable state and resets the background color.</remarks>
    public bool Protected {
      get => ReadOnly;
      set {
        ReadOnly = value;
        if (value) {
          if (Palette != null) {
            Palette.Close();
            Palette = null;
          }
          // Protecting the box also closes an open palette.
          BackColor = Misc.ZephirColors.ProtectedBackColor;
        }
        else {
          // originalHintergrund is assigned only in FontVorgabe; before that it holds
          // default(Color).
          BackColor = originalHintergrund;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the content is protected from deletion.
    /// </summary>
    [DefaultValue(false)]
    public bool ProtectedSperre { get; set; }

    /// <summary>
    /// Gets or sets the delay, in milliseconds, before the 'text changed' event is triggered after the user changes
    /// the content.
    /// </summary>
    /// <remarks>Increasing this value can help improve performance when handling frequent text changes by
    /// grouping multiple updates into a single event. Setting a lower value results in more immediate notification of
    /// changes, which may affect responsiveness or performance in applications with rapid text input. The value must be
    /// a positive number greater than zero.</remarks>
    [Category("Spellcheck-Eigenschaften")]
    [Description("Verzögerung in Millisekunden, bis die Rechtschreibkontrolle in Kraft tritt.")]
    [DefaultValue(500d)]
    public double TextänderungAbgeschlossenVerzögerung {
      get => Timer.Interval;
      // System.Timers.Timer rejects an interval of zero or less with an ArgumentException.
      set => Timer.Interval = value;
    }

    /// <summary>
    /// Gets or sets the size of the font for the current selection, measured in points.
    /// </summary>
    /// <remarks>If no text is selected, the font size applies to the next text insertion. Setting the value
    /// when text is selected changes the size of the selected text. The property updates the display immediately after
    /// the change.</remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public float SelectionFontSize {
      get => CurrentFont.Size;
      set {
        var cHARFORMAT = default(CHARFORMAT);
        cHARFORMAT.cbSize = Marshal.SizeOf(cHARFORMAT);
        cHARFORMAT.dwMask = CFM_SIZE;
        // yHeight is in twips, 20 per point, so 10.5 pt gives 210. wParam 1 is SCF_SELECTION, so
        // only the selection or caret format changes, and only the CFM_SIZE member is read.
        cHARFORMAT.yHeight = Convert.ToInt32(value * 20);
        var ptrAAVEFormat = Marshal.AllocCoTaskMem(Marshal.SizeOf(cHARFORMAT));
        Marshal.StructureToPtr(cHARFORMAT, ptrAAVEFormat, false);
        SendMessage(Handle, EM_SETCHARFORMAT, (IntPtr)1, ptrAAVEFormat);
        // SendMessage is synchronous, so the buffer can be freed as soon as it returns.
        Marshal.FreeCoTaskMem(ptrAAVEFormat);
      }
    }

    /// <summary>
    /// Gets or sets the maximum number of replacement suggestions to display for a single word.
    /// </summary>
    /// <remarks>Increasing the value allows more alternatives to be shown for each word, while decreasing it
    /// limits the displayed options. The value must be a positive integer; setting it to zero or a negative number may
    /// result in no suggestions being shown.</remarks>
    [Category("Spellcheck-Eigenschaften")]
    [Description("Maximale Anzahl der Korrekturvorschläge, die für ein Wort gemacht werden.")]
    [DefaultValue(5)]
    public int AnzahlVorschläge {
      get => anzahlVorschläge;
      set => anzahlVorschläge = value;
    }

    public int Maxspeicherplatz {
      get => maxspeicherplatz;
      set => maxspeicherplatz = value;
    }

    public int PreviousTextLength {
      get => previousTextLength;
      set => previousTextLength = value;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public int SpracheID {
      get {
        // 0 means not set. The user's language is then read on every access and not stored.
        if (spracheID != 0)
          return spracheID;
        return User.Current.Sprache.ID;
      }
      set => spracheID = value;
    }

    /// <summary>
    /// Gets the size, in bytes, of the UTF-8 encoded RTF content.
    /// </summary>
    /// <remarks>This property can be useful when you need to determine the storage or transfer size of the
    /// RTF data in its encoded form, rather than the number of characters.</remarks>
    public long RtfByteLength => Encoding.UTF8.GetBytes(Rtf).Length;

    /// <summary>
    /// Gets an array of strings representing the individual soft lines of text in the control.
    /// </summary>
    /// <remarks>Soft lines are segments of text that start at the beginning of a physical line, such as those
    /// starting after an embedded image or special formatting. This property is useful for processing or analyzing text
    /// by its visual lines, which may not correspond to the control's line indices.</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string[] SoftLines {
      get {
        ICollection<string> coll = new List<string>();
        var lines = new List<int>();
        // GetFirstCharIndexFromLine counts display lines, wrapped ones included, and returns -1
        // past the last one.
        for (var i = 0; GetFirstCharIndexFromLine(i) != -1; i++) lines.Add(GetFirstCharIndexFromLine(i));
        // to adress problems with images in RTF
        if (lines.Count == 1 && Lines.Length != 0)
          return new[] { Lines[0] };
        // Any exception ends the loop, and the lines collected so far are returned.
        try {
          for (var i = 0; i < lines.Count - 1; i++) {
            // The -1 drops the one-character line break. For Text "ab\ncd" the starts are 0 and 3,
            // giving "ab", and then "cd" for the last line.
            var s = Text.Substring(lines[i], lines[i + 1] - lines[i] - 1);
            coll.Add(s);
          }

          var last = Text.Substring(lines[lines.Count - 1], TextLength - lines[lines.Count - 1]);
          coll.Add(last);
        }
        catch { }

        return coll.ToArray();
      }
    }

    /// <summary>
    /// Gets the Rich Text Format (RTF) string representation of the control's content.
    /// </summary>
    public new string Rtf {
      get => base.Rtf;
      set {
        // Setting base.Rtf resets the caret formatting, so the selection font and colour are saved
        // and restored around it. ConvertToRtfIfNot lets callers assign plain text.
        var f = SelectionFont;
        var color = SelectionColor;
        value = RichTextConverter.ConvertToRtfIfNot(value);
        base.Rtf = SetFixedTabs(value);
        base.SelectionFont = f;
        SelectionColor = color;
      }
    }

    /// <summary>
    /// Gets or sets the font name for the current text selection in the control.
    /// </summary>
    /// <remarks>Changing the font name only affects the currently selected text. If no text is selected, the
    /// font name applies to the text inserted at the current caret position.</remarks>
    public string SelectionFontName {
      get => CurrentFont.FontFamily.Name;
      set {
        var cHARFORMAT = default(CHARFORMAT);
        cHARFORMAT.cbSize = Marshal.SizeOf(cHARFORMAT);
        cHARFORMAT.szFaceName = new char[32];
        cHARFORMAT.dwMask = CFM_FACE;
        // At most 31 characters are copied, which leaves the last of the 32 slots zero as a
        // terminator. A null value throws here.
        value.CopyTo(0, cHARFORMAT.szFaceName, 0, Math.Min(31, value.Length));
        var ptrAAVEFormat = Marshal.AllocCoTaskMem(Marshal.SizeOf(cHARFORMAT));
        Marshal.StructureToPtr(cHARFORMAT, ptrAAVEFormat, false);
        SendMessage(Handle, EM_SETCHARFORMAT, (IntPtr)1, ptrAAVEFormat);
        Marshal.FreeCoTaskMem(ptrAAVEFormat);
      }
    }

    /// <summary>
    /// Updates the RTF content to visually indicate spelling errors by highlighting specified words.
    /// </summary>
    /// <remarks>Words that are not present in the RTF content or are already highlighted will not be changed.</remarks>
    /// <param name="Words">A list of words representing misspelled entries to be highlighted in the RTF content. Each word is matched and
    /// formatted accordingly.</param>
    /// <param name="RTF">The RTF string in which misspelling formatting will be applied or updated.</param>
    /// <returns>A string containing the RTF content with the specified words visually marked as containing spelling errors.</returns>
    private string ÄndereTexterscheinungVonRechtschreibfehlern(List<string> Words, string RTF) {
      // An empty word list returns the RTF unchanged, with existing highlights kept. Otherwise
      // every \highlight code is stripped first.
      if (Words.Count > 0) {
        RTF = Regex.Replace(RTF, @"\\highlight[1-9]\s*", "");
        RTF = Regex.Replace(RTF, @"\\highlight0", "");

        // Red is reused when the colour table already holds it, otherwise it is appended. The
        // table is rewritten either way.
        List<Color> cols = RichTextConverter.GetColors(RTF);
        int i = -1;
        i = cols.FindIndex(c => c.ToArgb() == Color.Red.ToArgb());
        if (i == -1) {
          cols.Add(Color.Red);
          i = cols.Count - 1;
        }
        i++;
        string colTable = RichTextConverter.ColorsToColortable(cols);
        RTF = RichTextConverter.ReplaceColortable(RTF, colTable);

        foreach (var word in Words) {
          // Each word marks only its first occurrence that follows a whitespace character and is
          // not already wrapped in the wavy-underline codes; the count of 1 in Replace enforces
          // this. A word listed twice marks the next occurrence. The word enters the pattern as
          // is.
          var regexpsearch = new Regex(@"(?<!\\ulwave\\ulc" + i.ToString() + @")\s{1}" + word + @"\b(?!\\ulc0\\ulnone)");
          RTF = regexpsearch.Replace(RTF, @" \ulwave\ulc" + i.ToString() + @" " + word + @"\ulc0\ulnone ", 1);
        }
      }
      return RTF;
    }

    /// <summary>
    /// Adds context menu items for text editing operations and rich text formatting features, such as undo, search,
    /// text modules, signatures, and palette access.
    /// </summary>
    public void ContextMenuHinzufügen() {
      menu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Rückgängig"), RichTextBox_Undo));

      menu.MenuItems.Add("-");
      var Suchen = new MenuItem(Sprachtools.Translate("Suchen.."), OnSuchen) { Shortcut = Shortcut.CtrlF };
      menu.MenuItems.Add(Suchen);

      var Textmodul = new MenuItem(Sprachtools.Translate("Textbausteine.."), OnTextbaustein) { Shortcut = Shortcut.CtrlT };
      menu.MenuItems.Add(Textmodul);

      var Signatur = new MenuItem(Sprachtools.Translate("Signatur"), OnSignatur) { Shortcut = Shortcut.CtrlD };
      menu.MenuItems.Add(Signatur);

      miPalette = new MenuItem(Sprachtools.Translate("Palette"), RichTextBox_Palette) { Shortcut = Shortcut.CtrlP };
      menu.MenuItems.Add(miPalette);

      miBild = new MenuItem(Sprachtools.Translate("Bild importieren"), RichTextBox_Bild) { Shortcut = Shortcut.CtrlB };
      menu.MenuItems.Add("-");

      menu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Ausschneiden"), RichTextBox_Cut));
      menu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Kopieren"), RichTextBox_Copy));
      menu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Einfügen"), RichTextBox_Paste));
      menu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), RichTextBox_Delete));
      menu.MenuItems.Add("-");
      menu.MenuItems.Add(new MenuItem(Sprachtools.Translate("Alle auswählen"), RichTextBox_SelectAll));

      ContextMenu = menu;
    }

    /// <summary>
    /// Creates a new font instance using the specified font family, size, and style, falling back to an available
    /// style if the requested style is not supported.
    /// </summary>
    /// <param name="FF">The font family to use for the new font.</param>
    /// <param name="Size">The size, in points, of the font to create.</param>
    /// <param name="FS">The desired font style, such as bold or italic.</param>
    /// <returns>A font instance created from the specified family and size. If the requested style is not available, the font
    /// uses an available style instead.</returns>
    public Font CreateFont(FontFamily FF, float Size, FontStyle FS) {
      try {
        var fLoc = new Font(FF, Size, FS);
        return new Font(FF, Size, FS);
      }
      catch (ArgumentException) {
        // new Font throws ArgumentException when the family lacks the style. The fallback order is
        // Regular, Italic, Bold, Underline, then Strikeout, and Strikeout can throw again.
        if (FF.IsStyleAvailable(FontStyle.Regular))
          FS = FontStyle.Regular;
        else if (FF.IsStyleAvailable(FontStyle.Italic))
          FS = FontStyle.Italic;
        else if (FF.IsStyleAvailable(FontStyle.Bold))
          FS = FontStyle.Bold;
        else if (FF.IsStyleAvailable(FontStyle.Underline))
          FS = FontStyle.Underline;
        else
          FS = FontStyle.Strikeout;
        return new Font(FF, Size, FS);
      }
    }

    /// <summary>
    /// Creates a new font object based on the specified font, size, and style, adjusting settings as needed for
    /// Greek font names or fallback styles if required.
    /// </summary>
    /// <remarks>If the specified font name contains "Greek", the method applies the Greek
    /// character set. If the requested style is not available for the font, a suitable alternative style is selected
    /// automatically.</remarks>
    /// <param name="F">The original font from which to derive the new font's name and characteristics.</param>
    /// <param name="Size">The size, in points, of the new font.</param>
    /// <param name="FS">The style to apply to the new font, such as regular, bold, or italic.</param>
    /// <returns>A new Font object configured with the specified size and style, using the name and properties derived from the
    /// original font. If the requested style is not available, another valid style is used instead.</returns>
    public Font CreateFont(Font F, float Size, FontStyle FS) {
      try {
        if (F.OriginalFontName.IndexOf("Greek") != -1) {
          //for greek font, change charset
          Font intermediateFont = new Font(DeleteGreekFromTheFontName(F.OriginalFontName).Trim(), Size, FS);
          // 161 is the GDI Greek character set. "Arial Greek" becomes family "Arial" with the
          // Greek charset.
          return new Font(intermediateFont.FontFamily, Size, FS, F.Unit, 161);
        }

        return new Font(F.OriginalFontName, Size, FS);
      }
      catch (ArgumentException) {
        if (F.FontFamily.IsStyleAvailable(FontStyle.Regular))
          FS = FontStyle.Regular;
        else if (F.FontFamily.IsStyleAvailable(FontStyle.Italic))
          FS = FontStyle.Italic;
        else if (F.FontFamily.IsStyleAvailable(FontStyle.Bold))
          FS = FontStyle.Bold;
        else if (F.FontFamily.IsStyleAvailable(FontStyle.Underline))
          FS = FontStyle.Underline;
        else
          FS = FontStyle.Strikeout;
        return new Font(F.OriginalFontName, Size, FS);
      }
    }

    /// <summary>
    /// Positions the cursor at the end of the specified line in the text, if the line exists.
    /// </summary>
    /// <remarks>If the specified line index does not exist in the text, no action is taken. The method also
    /// ensures that the caret is scrolled into view after repositioning.</remarks>
    /// <param name="LineNumber">The zero-based index of the line at which to move the cursor to its end. Must be within the range of existing
    /// lines.</param>
    public void CursorToEndOfLine(int LineNumber) {
      if (!string.IsNullOrEmpty(Text))
        if (Lines.Length >= LineNumber + 1) {
          var firstCharIndex = GetFirstCharIndexFromLine(LineNumber);
          var nextLineCharsLength = SoftLines[LineNumber].Length;
          // The caret position is capped at the text length.
          var newSelectionStart = Math.Min(firstCharIndex + nextLineCharsLength, Text.Length);
          SelectionStart = newSelectionStart;
          SelectionLength = 0;
          ScrollToCaret();
        }
    }

    /// <summary>
    /// Positions the cursor at the beginning of the specified text line and scrolls it into view.
    /// </summary>
    /// <remarks>If the provided line number is out of range or the text is empty, the method performs no
    /// action.</remarks>
    /// <param name="LineNumber">The zero-based index of the line to which the cursor will be moved. Must correspond to an existing line in the
    /// text.</param>
    public void CursorToStartOfLine(int LineNumber) {
      if (!string.IsNullOrEmpty(Text))
        if (Lines.Length >= LineNumber + 1) {
          var firstCharIndex = GetFirstCharIndexFromLine(LineNumber);
          SelectionStart = firstCharIndex;
          SelectionLength = 0;
          ScrollToCaret();
        }
    }

    /// <summary>
    /// Removes any occurrence of the word "Greek" from the specified font name.
    /// </summary>
    /// <param name="FontName">The font name to process from which the word "Greek" will be removed. Cannot be null.</param>
    /// <returns>A string containing the font name with all occurrences of "Greek" removed.</returns>
    private string DeleteGreekFromTheFontName(string FontName) => FontName.Replace("Greek", "");

    /// <summary>
    /// Clears the text content and resets formatting to its default state.
    /// </summary>
    /// <remarks>After calling this method, the text area will be empty and all text formatting will be
    /// restored to initial values.</remarks>
    public void Empty() {
      Text = "";
      FontVorgabe();
      // The round trip through the Rtf setter applies the fixed tabs and keeps the preset font at
      // the caret.
      Rtf = Rtf;
    }

    /// <summary>
    /// Resolves mismatches between the intended font settings and the actual font used to initialize the rich text
    /// editor control.
    /// </summary>
    /// <remarks>This method should be called before initialization. Invoking it after initialization has no
    /// effect if there is selected text or the selection start is not at the beginning. The method compares the
    /// control's current font settings with the expected values and applies corrections if discrepancies are
    /// detected. </remarks>
    private void FixPossibleWrongInitOfFont() {
      if (!string.IsNullOrEmpty(SelectedText) || SelectionStart != 0)
        //es ist zu spät für die Initialierung
        return;

      // The reference is a fresh box filled the same way as this one. Its position 1 gives the
      // font of the first character.
      using (var rtbinit = new FenvitoRichTextBox()) {
        rtbinit.ObtainInitialPropertiesFromZRTB(this, SchriftartVoreinstellungen.ArtikelTexte);
        rtbinit.Rtf = Rtf;
        SuspendPainting();

        rtbinit.SelectionStart = 1;
        var richTextBoxFont = rtbinit.SelectionFont;
        rtbinit.SelectionStart = 0;

        // Fonts are compared by original name, point size and style. Only a mismatch rewrites the
        // caret font.
        if (SelectionFont.OriginalFontName != richTextBoxFont.OriginalFontName || SelectionFont.SizeInPoints != richTextBoxFont.SizeInPoints || SelectionFont.Style != richTextBoxFont.Style)
          // es scheint fehlerhaft initialisiert
          SelectionFont = CreateFont(richTextBoxFont.FontFamily, richTextBoxFont.Size, richTextBoxFont.Style);
        ResumePainting();
      }
    }

    /// <summary>
    /// Applies the selected font style settings from the default configuration to the text box and its selection.
    /// </summary>
    /// <remarks>If no default font style configuration is set, the method performs no action. This method
    /// updates both the font and color for the entire text box and for any currently selected text.</remarks>
    private void FontVorgabe() {
      if (Voreinstellung != null) {
        Font = Voreinstellung.Font;
        ForeColor = Voreinstellung.SchriftFarbe;
        SelectionFont = Voreinstellung.Font;
        SelectionColor = Voreinstellung.SchriftFarbe;
        originalVordergrund = ForeColor;
        originalHintergrund = Misc.ZephirColors.DefaultBackColor;
        // Modified is cleared so that applying the preset does not count as a user edit. The
        // background snapshot taken here is what Protected and LostFocus restore.
        Modified = false;
      }
    }

    /// <summary>
    /// Sets the font style and color defaults for new text based on the provided font style settings.
    /// </summary>
    /// <remarks>This method updates the font style and color defaults for text input and display. It does
    /// not apply styles to existing text. Changes made with this method will affect subsequent text added to the
    /// control.</remarks>
    /// <param name="Voreinstellung">The font style settings to apply as defaults. Must not be null.</param>
    public void FontVorgabe(SchriftartVoreinstellungen Voreinstellung) => this.Voreinstellung = Voreinstellung;

    private string GetFontTable(Font _Font) {
      var fontTableBuilder = new StringBuilder();

      fontTableBuilder.Append(@"{\fonttbl{\f0");
      fontTableBuilder.Append(@"\");

      if (rtfFontFamily.Contains(_Font.FontFamily.Name))
        fontTableBuilder.Append(rtfFontFamily[_Font.FontFamily.Name]);
      else
        fontTableBuilder.Append(rtfFontFamily[FF_UNKNOWN]);
      fontTableBuilder.Append(@"\fcharset0 ");
      fontTableBuilder.Append(_Font.Name);
      fontTableBuilder.Append(@";}}");
      return fontTableBuilder.ToString();
    }

    private string GetImagePrefix(Image _Image) {
      //aspect to keep
      var width = (int)Math.Round(_Image.Width / faktor / xDpi * HMM_PER_INCH);
      var height = (int)Math.Round(_Image.Height / faktor / yDpi * HMM_PER_INCH);
      var desiredWidth = (int)Math.Round(_Image.Width / faktor / xDpi * TWIPS_PER_INCH);
      var desiredHeight = (int)Math.Round(_Image.Height / faktor / yDpi * TWIPS_PER_INCH);

      var rtfImagePrefix = new StringBuilder();
      rtfImagePrefix.Append(@"{\pict\wmetafile8");
      rtfImagePrefix.Append(@"\picw");
      rtfImagePrefix.Append(width);
      rtfImagePrefix.Append(@"\pich");
      rtfImagePrefix.Append(height);
      rtfImagePrefix.Append(@"\picwgoal");
      rtfImagePrefix.Append(desiredWidth);
      rtfImagePrefix.Append(@"\pichgoal");
      rtfImagePrefix.Append(desiredHeight);
      rtfImagePrefix.Append(" ");
      return rtfImagePrefix.ToString();
    }

    /// <summary>
    /// Converts the specified image to its RTF (Rich Text Format) representation as a hexadecimal string.
    /// </summary>
    /// <remarks>The returned string contains the image data encoded as hexadecimal characters, suitable for
    /// embedding in RTF documents. The method updates the internal image size property to reflect the size of the
    /// encoded image in bytes.</remarks>
    /// <param name="_Image">The image to convert to RTF format. Must not be null.</param>
    /// <returns>A string containing the RTF representation of the image, encoded as hexadecimal characters.</returns>
    private string GetRtfImage(Image _Image) {
      StringBuilder rtfBuilder = null;
      MemoryStream stream = null;
      Graphics graphics = null;
      System.Drawing.Imaging.Metafile metafile = null;
      try {
        rtfBuilder = new StringBuilder();
        stream = new MemoryStream();
        nint hdc;
        // A metafile recorded against the screen DC takes its reference resolution from it. The
        // Graphics drawing into the metafile must be disposed before GetHenhmetafile, because the
        // recording is completed only then.
        using (var g = graphics = CreateGraphics()) {
          hdc = graphics.GetHdc();
          metafile = new System.Drawing.Imaging.Metafile(stream, hdc);
          graphics.ReleaseHdc(hdc);
        } // graphics disposed first

        using (var g = graphics = Graphics.FromImage(metafile)) {
          graphics.DrawImage(_Image, new Rectangle(0, 0, _Image.Width, _Image.Height));
        } // graphics disposed first

        var henhmetafile = metafile.GetHenhmetafile(); // invalidates mf

        // The first call, with a null buffer, returns the needed size; the second fills the
        // buffer.
        var bufSize = GdipEmfToWmfBits(henhmetafile, 0, null, MM_ANISOTROPIC, EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault);
        var buffer = new byte[bufSize];
        var convertedSized = GdipEmfToWmfBits(henhmetafile, bufSize, buffer, MM_ANISOTROPIC, EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault);
        // Each byte becomes two hex digits, so a 1000-byte WMF takes 2000 characters in the RTF.
        bildgröße = Convert.ToInt32(convertedSized * 2); //zwei hexa zeichen je byte
        for (var i = 0; i < buffer.Length; i++) rtfBuilder.Append($"{buffer[i]:X2}");

        return rtfBuilder.ToString();
      }
      finally {
        graphics?.Dispose();
        metafile?.Dispose();
        if (stream != null)
          stream.Close();
      }
    }

    /// <summary>
    /// Retrieves the current scroll position of the specified control.
    /// </summary>
    /// <remarks>The scroll position is determined by sending a native message to the control's window
    /// handle. This method is useful for preserving or restoring scroll state in scenarios such as redrawing or
    /// resizing the control.</remarks>
    /// <param name="Control">The control whose scroll position is to be obtained. Must not be null and must have a valid window handle.</param>
    /// <returns>A Point structure that represents the horizontal (X) and vertical (Y) scroll position of the control.</returns>
    public Point GetScrollPoint(Control Control) {
      var ptScroll = default(Point);
      SendMessage(Control.Handle, EM_GETSCROLLPOS, 0, ref ptScroll);
      return ptScroll;
    }

    /// <summary>
    /// Returns the number of visible lines in the text area, including wrapped lines.
    /// </summary>
    /// <remarks>The returned value reflects the total number of lines displayed in the text control,
    /// accounting for lines that wrap to additional rows due to maximum width constraints. This is useful for scenarios
    /// where the actual number of lines differs from the raw line count due to word wrapping or custom formatting.</remarks>
    /// <returns>The total count of lines displayed in the control, counting each visible line even if it is a soft-wrapped
    /// segment of a longer logical line.</returns>
    public int GetSoftLineCount() {
      var i = 0;
      for (; GetFirstCharIndexFromLine(i) != -1; i++) ;
      return i;
    }

    /// <summary>
    /// Inserts the specified image at the current position via the clipboard.
    /// </summary>
    /// <param name="_Image">The image to insert.</param>
    public void InsertImage(Image _Image) {
      try {
        // The picture goes through the clipboard, so it replaces the user's clipboard content.
        // Clipboard.SetImage throws ExternalException while another process holds the clipboard.
        Clipboard.SetImage(_Image);
        base.Paste();
      }
      catch (ExternalException ex) {
        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Zwischenablage konnte nicht gelöscht werden. Eventuell wird sie von einem anderen Prozess benutzt."), Sprachtools.Translate("Fehler"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Log);
      }
    }

    /// <summary>
    /// Inserts the specified text at the current selection, ensuring no formatting is applied from the inserted
    /// text.
    /// </summary>
    /// <remarks>If the text ends with a paragraph break, the trailing paragraph marker is removed before
    /// insertion. This ensures the new text does not inherit formatting from the inserted content.</remarks>
    /// <param name="Text">The text to insert. The text is added without inheriting formatting from the inserted content.</param>
    public void InsertUnformatedText(string Text) {
      var converted = RichTextConverter.ConvertTextToRtf(Text);
      // 4 is the length of "\par". Only the last one is removed, so inner line breaks stay.
      var idx = converted.LastIndexOf(@"\par");
      if (idx > -1)
        // remove last newline, that appends formatting of the inserted text
        converted = converted.Substring(0, idx) + converted.Substring(idx + 4);
      SelectedRtf = converted;
    }

    /// <summary>
    /// Loads extended menu items if the context menu extension is enabled.
    /// </summary>
    public void LoadErweiterteMenu() {
      if (ContextMenuErweitern) {
        menu.MenuItems.Add("-");
        foreach (var m in ZusatzMenuItems) {
          m.Enabled = true;
          menu.MenuItems.Add(m);
        }
      }
      ContextMenu = menu;
    }

    public void MarkerEinfügen() {
      ScrollToEnd();

      if (!Text.EndsWith("\r\n") && Text != "") SelectedText = "\r\n";
      var rtf = Rtf.Trim();
      rtf = rtf.Remove(rtf.Length - 1);
      rtf += @"\par ";
      // Date and time come from the database server clock, not the local one.
      rtf = rtf + DbConnection.Current.GetDateTime().ToShortDateString() + ", " + DbConnection.Current.GetDateTime().ToShortTimeString() + " " + User.Current.VollName;
      Rtf = rtf;
    }

    public void MarkerEinfügen2(bool ObenEinfügen = true) 
    {
      // The stamp uses the database server clock, read once for both date and time.
      var Jetzt = DbConnection.Current.GetDateTime();
      var VollName = Jetzt.ToShortDateString() + ", " + Jetzt.ToShortTimeString() + " " + User.Current.VollName;
      var MitText = !string.IsNullOrEmpty(Rtf) && !string.IsNullOrEmpty(Text) && RichTextConverter.ConvertRtfToText(Rtf) != "" ? true : false;

      // Position is the stamp length plus one: the caret target just after the stamp and its first
      // line break when it is inserted at the top.
      var Position = VollName.Length + 1;
      SchriftartVoreinstellungen voreinstellung;
      try
      {
        voreinstellung = SchriftartVoreinstellungen.GetByID(SchriftartVoreinstellungen.Kontakte.ID);
      }
      catch
      {
        voreinstellung = null;
      }

      if (ObenEinfügen)
      {
        if (MitText)
        {
          VollName += "\n\n";
          // A plain RichTextBox turns the stamp into RTF with the Kontakte preset font and colour.
          // If the preset cannot be loaded, this box's own font and colour are used.
          var InfoText = new RichTextBox
          {
            Text = VollName,
            Font = voreinstellung != null ? voreinstellung.Font : Font,
            ForeColor = voreinstellung != null ? voreinstellung.SchriftFarbe : ForeColor
          };

          var rtf = InfoText.Rtf;
          SelectionStart = 0;
          SelectedRtf = rtf;
        }
        else
        {
          VollName += "\n\n";
          var InfoText = new RichTextBox
          {
            Text = VollName,
            Font = voreinstellung != null ? voreinstellung.Font : Font,
            ForeColor = voreinstellung != null ? voreinstellung.SchriftFarbe : ForeColor
          };

          // Without existing text, the whole content is replaced by the stamp.
          Rtf = InfoText.Rtf;
        }
      }
      else
      {
        if (MitText)
        {
          string VNAbschluss;
          // The padding leaves exactly one blank line between the old text and the stamp. Text
          // ending in "\n\n" gets nothing, text ending in "\n" gets one more, and anything else
          // gets two.
          if (Text.EndsWith("\n\n", StringComparison.Ordinal))
            VNAbschluss = "";
          else if (Text.EndsWith("\n",StringComparison.Ordinal))
            VNAbschluss = "\n";
          else
            VNAbschluss = "\n\n";

          VollName = VNAbschluss + VollName + "\n";
          var InfoText = new RichTextBox
          {
            Text = VollName,
            Font = voreinstellung != null ? voreinstellung.Font : Font,
            ForeColor = voreinstellung != null ? voreinstellung.SchriftFarbe : ForeColor
          };
          var rtf = InfoText.Rtf;

          SelectionStart = Text.Length;
          SelectionLength = 0;
          SelectedRtf = rtf;
        }
        else
        {
          VollName += "\n";
          var InfoText = new RichTextBox
          {
            Text = VollName,
            Font = voreinstellung != null ? voreinstellung.Font : Font,
            ForeColor = voreinstellung != null ? voreinstellung.SchriftFarbe : ForeColor
          };
          Rtf = InfoText.Rtf;
        }
      }
      // At the bottom, the caret goes just before the trailing line break.
      SelectionStart = ObenEinfügen ? Position : Text.Length - 1;
    }

    /// <summary>
    /// Inserts the current date, time, and user name at the current cursor position, followed by a newline, using the
    /// contacts font settings. The cursor is placed after the inserted text.
    /// </summary>
    public void MarkerEinfügen3() {
      var Jetzt = DbConnection.Current.GetDateTime();
      var Datum = Jetzt.ToShortDateString() + ", " + Jetzt.ToShortTimeString() + " " + User.Current.VollName;
      var MitText = !string.IsNullOrEmpty(Rtf) && !string.IsNullOrEmpty(Text) ? RichTextConverter.ConvertRtfToText(Rtf) != "" : false;
      var Position = this.SelectionStart;
      SchriftartVoreinstellungen voreinstellung;
      try
      {
        voreinstellung = SchriftartVoreinstellungen.GetByID(SchriftartVoreinstellungen.Kontakte.ID);
      }
      catch
      {
        voreinstellung = null;
      }
      Datum = Datum + "\n";
      var rtfDatum = new RichTextBox
            {
              Text = Datum,
              Font = voreinstellung != null ? voreinstellung.Font : Font,
              ForeColor = voreinstellung != null ? voreinstellung.SchriftFarbe : ForeColor
      }.Rtf;
      SelectionLength = 0;
      SelectedRtf = rtfDatum;
      // The caret lands after the stamp and its line break: caret 10 plus a 30-character stamp and
      // "\n" gives 41.
      SelectionStart = Position + Datum.Length;
    }

    public void miPaletteEntfernen() => menu.MenuItems.Remove(miPalette);

    /// <summary>
    /// Initializes font and content properties for this rich text box using settings from another Fenvito rich text box
    /// and default font voreinstellungen.
    /// </summary>
    /// <param name="Zrtb_b">The Fenvito rich text box whose font settings are used to initialize this instance. If its font is not set, default
    /// voreinstellungen are applied.</param>
    /// <param name="Schriftartfont">The default font settings to apply if the specified rich text box does not define its own font.</param>
    public void ObtainInitialPropertiesFromZRTB(FenvitoRichTextBox Zrtb_b, SchriftartVoreinstellungen Schriftartfont) {
      FontVorgabe(Zrtb_b.Voreinstellung != null ? Zrtb_b.Voreinstellung : Schriftartfont);
      Empty();
    }

    /// <summary>
    /// Checks the spelling of the text in the control, marks misspelled words, and preserves the current scroll
    /// position and cursor selection.
    /// </summary>
    public async void OnTextChangedComplete() {
      // This is async void. It runs on the UI thread up to the first await and continues there
      // afterwards, and no caller sees its exceptions. It needs a spell-check licence plus the
      // matching allowance for a communication or description box.
      if (Lizenzen.GetLicenseCount(LizenzTyp.Rechtschreibprüfung) > 0) {
        if ((Rechtschreibung.FürKommunikationAllowed && IsKommunikation) || (Rechtschreibung.FürBeschreibungenAllowed && IsBeschreibung))
        {
          // isAmPrüfen drops overlapping runs, for example a timer tick while an earlier check is
          // still awaiting. A run dropped this way is not repeated.
          if (!isAmPrüfen)
          {
            isAmPrüfen = true;
            SuspendPainting();

            var ptScroll = GetScrollPoint(this);
            int LetzteCursorPosition = SelectionStart;
            var matches = Regex.Matches(Text, @"\w+");
            // Every word marked as misspelled (wavy underline) loses its underline before
            // checking, so words corrected since the last run lose their mark; an underline the
            // user set stays. The colour is read and written back unchanged, so each word keeps
            // its own colour.
            foreach (Match match in matches) 
            {
              Select(match.Index, match.Value.Length);
              var c = SelectionColor;
              SelectionColor = c;
              var f = SelectionFont;
              if (f != null && SelectedRtf.Contains(@"\ulwave")) {
                SelectionFont = new Font(f, f.Style & ~FontStyle.Underline);
              }
            }
            // The caret goes back before the await, so text typed during the check is not typed
            // over the last word.
            Select(LetzteCursorPosition, 0);

            // Rtf and Text are captured before the await. The check and the marking both work on
            // this snapshot.
            var RTF = Rtf;
            string text = Text;
            // Only a message box in EMailFormular or a signature box in MainWindow passes true to
            // SpellCheckText. Other boxes outside EMailFormular and not named rtbNachricht pass
            // false. A box matching neither branch is not checked, and FalscheWörter stays empty.
            // A customISOcode picked from the dictionary submenu replaces the default language.
            var FalscheWörter = new Dictionary<int, string>();
            //Ist das Textfeld eine Emailnachricht, aktiviere bzw. deaktiviere die falsch geschriebenen Wörter, dieeinen Domain-Prozessor haben. Z.B Personen die in der Stammdatenbank stehen (.de,.com oder andere)
            if ((Parent.Name == "EMailFormular") && Name.Contains("rtbNachricht") || (Parent.TopLevelControl.Name == "MainWindow") && Name.Contains("rtbEmailSignatur"))
            {
              if (customISOcode == null)
                FalscheWörter = await Task.Run(() => Rechtschreibung.SpellCheckText(text, true));
              else
                FalscheWörter = await Task.Run(() => Rechtschreibung.SpellCheckText(text, customISOcode, true));
            }
            else if ((!(Parent.Name == "EMailFormular")) && (!Name.Contains("rtbNachricht")))
            {
              if (customISOcode == null)
                FalscheWörter = await Task.Run(() => Rechtschreibung.SpellCheckText(text, false));
              else
                FalscheWörter = await Task.Run(() => Rechtschreibung.SpellCheckText(text, customISOcode, false));
            }
            var result = FalscheWörter.Values.ToList();
            if (result.Count > 0) {
              RTF = ÄndereTexterscheinungVonRechtschreibfehlern(result, RTF);

              // The marked RTF is written back only when textModified is set, which
              // Timer_Abgelaufen does, only if the control survived the await, and only if the text
              // was not changed during the check. A run started from the dictionary submenu before
              // any timer tick checks the text but does not mark it.
              if (!IsDisposed && !Disposing && textModified && Text == text)
                Rtf = RTF;
            }

              
            // Caret, scroll and painting are restored only if the control still exists; the caret
            // only if the text was not changed during the check. isAmPrüfen is released last, so
            // no new run starts while this state is being restored.
            if (!IsDisposed && !Disposing) {
              if (Text == text) {
                SelectionStart = LetzteCursorPosition;
                SelectionLength = 0;
              }
              SetScrollPoint(this, ptScroll);
              ResumePainting();

              // das muss der letzte sein
              isAmPrüfen = false;
            }

          }
      
        }
      }
    }

    /// <summary>
    /// Resumes painting of the rich text box after it has been suspended, restoring its event mask and allowing
    /// redraws.
    /// </summary>
    /// <remarks>Call this method after SuspendPainting to re-enable painting of the control. This is typically
    /// used to optimize performance when making multiple changes to the control's content, or when initializing
    /// controls that may otherwise flicker due to frequent refreshes.</remarks>
    public void ResumePainting() {
      // WM_SETREDRAW with 1 only re-enables drawing and does not repaint. Unlike FreezeDrawing,
      // this method does not call Invalidate.
      SendMessage(Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
      SendMessage(Handle, EM_SETEVENTMASK, IntPtr.Zero, OldEventMask);
    }

    /// <summary>
    /// Gets the size, in bytes, of the RTF (Rich Text Format) content in the control.
    /// </summary>
    /// <remarks>The returned value reflects the current size of the RTF data as it would be exported or
    /// saved. This does not include any metadata associated with the control outside of its RTF content.</remarks>
    /// <returns>The number of bytes required to store the control's RTF content.</returns>
    public long RTFGrößeInByte() {
      // This measures SaveFile output and can differ from RtfByteLength, which is the UTF-8 size
      // of the Rtf string. The paste limit uses this method.
      using (var stream = new MemoryStream()) {
        SaveFile(stream, RichTextBoxStreamType.RichText);
        return stream.Length;
      }
    }

    public void ScrollToEnd() {
      Select(Text.Length, 0);
      ScrollToCaret();
    }

    /// <summary>
    /// Sets the scroll position of the specified control to the given point.
    /// </summary>
    /// <param name="Control">The control whose scroll position will be updated. Cannot be null and must have a valid handle.</param>
    /// <param name="Point">The point representing the new scroll position for the control.</param>
    public void SetScrollPoint(Control Control, Point Point) => SendMessage(Control.Handle, EM_SETSCROLLPOS, 0, ref Point);

    /// <summary>
    /// Temporarily disables painting and event notifications for the control to suppress visual updates
    /// and event handling during a batch of changes.
    /// </summary>
    /// <remarks>Call this method before performing a series of updates to the control to avoid intermediate
    /// redraws and improve performance. Always call ResumePainting after your updates are complete to
    /// restore normal visual updates and event handling. Suspending painting can help reduce flicker and improve
    /// performance when modifying complex controls.</remarks>
    public void SuspendPainting() {
      // While the event mask is zero, the control sends no change notifications to its parent.
      // Formatting written between SuspendPainting and ResumePainting is not reported.
      SendMessage(Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
      // Calls must not nest. EM_SETEVENTMASK returns the mask it replaces. A second
      // SuspendPainting before ResumePainting would therefore store the already cleared mask 0,
      // and the matching ResumePainting would leave change notifications switched off.
      OldEventMask = SendMessage(Handle, EM_SETEVENTMASK, IntPtr.Zero, IntPtr.Zero);
    }

    /// <summary>
    /// Sets the rich text format (RTF) content directly on the base control and then reapplies it through the
    /// Rtf property.
    /// </summary>
    /// <param name="RTF">The RTF string to set as the base content. Cannot be null.</param>
    public void SetBaseRTF(string RTF) {
      base.Rtf = RTF;
      // Each assignment is a full round trip through the Rtf setter: conversion, fixed tabs, and
      // caret font and colour.
      Rtf = Rtf;
      Rtf = Rtf;
      Rtf = Rtf;
    }

    /// <summary>
    /// Restores fixed tab stops in the specified RTF content by replacing or inserting default tab settings.
    /// </summary>
    /// <param name="Rtf">The RTF string in which tab stops will be adjusted. Cannot be null.</param>
    /// <returns>A modified RTF string with fixed tab stops applied. If no \pard\tx control word is found, default tab stops
    /// are inserted after \pard. Returns the input unchanged if it is null or empty, or if an error occurs during
    /// processing.</returns>
    public static string SetFixedTabs(string Rtf) {
      if (Rtf != null && Rtf != "")
        try {
          var nv = Rtf;
          //kommt RTFtx\f (also ein Tab im 1. Paragraph vor
          var ii = Rtf.IndexOf(@"\pard\tx");
          //keine tabs innerhalb paragraphs in rtf
          if (ii == -1) {
            ii = Rtf.IndexOf(@"\pard");
            if (ii > -1) {
              ii += 5;
              Rtf = Rtf.Substring(0, ii) + sTabs + Rtf.Substring(ii);
            }
          }
        }
        catch (Exception e) {
          Trace.WriteLine(e.Message, "SetFixedTabs");
        }
      return Rtf;
    }

    public FontStyle ToggleFontStyle(FontStyle Current, FontStyle ToggleStyle) {
      if ((Current & ToggleStyle) != 0)
        Current &= ~ToggleStyle;
      else
        Current |= ToggleStyle;

      return Current;
    }

    public bool ToggleFontStyleOnMultifontText(FontStyle Style) 
    {
      var previousStart = SelectionStart;
      var previousLength = SelectionLength;
      var setTo = false;

      // Each character is toggled on its own, so each keeps its family and size. In a mixed
      // selection every character flips, so bold and plain characters swap rather than align.
      for (var i = previousStart; i < previousStart + previousLength; i++) {
        Select(i, 1);
        setTo = (SelectionFont.Style & Style) == 0;
        var style = ToggleFontStyle(SelectionFont.Style, Style);
        var font = new Font(SelectionFont.FontFamily, SelectionFont.Size, style);
        SelectionFont = font;
      }

      Select(previousStart, previousLength);
      // Returns whether the style was added to the last character. An empty selection runs no
      // iteration and returns false.
      return setTo;
    }

    /// <summary>
    /// Validates the control and immediately accepts pending changes without triggering change events.
    /// </summary>
    /// <remarks>This method temporarily suspends validation, forces the control to apply any pending changes,
    /// and then restores validation. It is typically used in validation scenarios where changes must be committed
    /// immediately, such as before closing a dialog or switching between controls.</remarks>
    /// <returns>true if the control accepted changes without running validation; otherwise, false if validation was cancelled.</returns>
    public bool ValidateAndAcceptChanges() {
      // Validierung is false only during OnValidating, so handlers that read it can skip their
      // checks. The result is the inverse of Cancel.
      Validierung = false;
      var cEvent = new CancelEventArgs();
      OnValidating(cEvent);
      Validierung = true;
      return !cEvent.Cancel;
    }

    //Suchfenster/Ersetzen
    private void dlg_Weitersuchen(object sender, EventArgs e) {
      HideSelection = false;

      // The search ignores case and starts after the current selection, so repeated calls move
      // forward. With no further hit, the caret goes to the start and the next search begins at
      // the top.
      var pos = Text.ToLower().IndexOf(dlg.SuchText.ToLower(), SelectionStart + SelectionLength);
      if (pos != -1) {
        SelectionStart = pos;
        SelectionLength = dlg.SuchText.Length;
        ScrollToCaret();
      }
      else //-1 Text nicht gefunden
      {
        SelectionStart = 0;
        SelectionLength = 0;
        ScrollToCaret();
        VerweisManager.SendeNachricht(Sprachtools.Translate("Keine weiteren Übereinstimmungen gefunden."), null, null, null, null, MessageOutput.Dialog);
      }
    }

    private void Mouse_Click(object sender, MouseEventArgs e) {
      if (Protected || BilderNichtMöglich)
        return;

      Trace.WriteLine("Richtextbox Mouesclick");
      // A click outside a picture resets the stored picture sizes and click point to -1 and
      // rechecks the caret font.
      if (string.IsNullOrEmpty(SelectedRtf) || SelectedRtf.IndexOf(@"\pict") < 0) {
        //Ohne diese Prüfung werden andere Schriftarten innerhalb von Überschriften falsch voreingestellt, z.B wenn der Curser innerhalb eines Wortes stand
        FixPossibleWrongInitOfFont();
        bildmakiert = false;

        bildbreiteMilimeter = -1;
        bildhöheMilimeter = -1;

        bildbreiteTwip = -1;
        bildhöheTwip = -1;

        CursorposX = -1;
        CursorposY = -1;

        return;
      }

      // Sizes and click point are taken only on the first click on a picture. They stay until a
      // click outside a picture, and the resize handler compares against them.
      if (!bildmakiert) {
        bildmakiert = true;

        var source = "";
        // Parsing expects \picw, \pich, \picwgoal and \pichgoal in this order. Each number ends at
        // the next backslash, except the \pichgoal number, which ends at a line break.
        var strbild = SelectedRtf.Substring(SelectedRtf.IndexOf(@"picw") + 4, SelectedRtf.Length - SelectedRtf.IndexOf(@"picw") - 4);
        source = strbild.Substring(0, strbild.IndexOf(@"\"));
        bildbreiteMilimeter = Convert.ToInt32(source);

        strbild = strbild.Substring(strbild.IndexOf(@"\"), strbild.Length - strbild.IndexOf(@"\"));
        strbild = strbild.Substring(strbild.IndexOf(@"pich") + 4, strbild.Length - strbild.IndexOf(@"pich") - 4);
        source = strbild.Substring(0, strbild.IndexOf(@"\"));
        bildhöheMilimeter = Convert.ToInt32(source);

        strbild = strbild.Substring(strbild.IndexOf(@"\"), strbild.Length - strbild.IndexOf(@"\"));
        strbild = strbild.Substring(strbild.IndexOf(@"picwgoal") + 8, strbild.Length - strbild.IndexOf(@"picwgoal") - 8);
        source = strbild.Substring(0, strbild.IndexOf(@"\"));
        bildbreiteTwip = Convert.ToInt32(source);

        strbild = strbild.Substring(strbild.IndexOf(@"\"), strbild.Length - strbild.IndexOf(@"\"));
        strbild = strbild.Substring(strbild.IndexOf(@"pichgoal") + 8, strbild.Length - strbild.IndexOf(@"pichgoal") - 8);
        source = strbild.Substring(0, strbild.IndexOf("\r"));
        bildhöheTwip = Convert.ToInt32(source);

        CursorposX = PointToClient(Cursor.Position).X;
        CursorposY = PointToClient(Cursor.Position).Y;
      }
    }

    private void Mouse_Move(object sender, MouseEventArgs e) {
      if (Protected || BilderNichtMöglich)
        return;

      if (string.IsNullOrEmpty(SelectedRtf) || SelectedRtf.IndexOf(@"\pict") < 0) {
        Cursor.Current = Cursors.IBeam;
        return;
      }

      var MausX = PointToClient(Cursor.Position).X;
      var MausY = PointToClient(Cursor.Position).Y;
      // Twips to pixels: 2880 twips at 96 DPI gives 2880 / 1440 × 96 = 192 px.
      var lBildbreiteTwips = (int)Math.Round(bildbreiteTwip / (decimal)TWIPS_PER_INCH * (decimal)xDpi);
      var lBildhöheTwips = (int)Math.Round(bildhöheTwip / (decimal)TWIPS_PER_INCH * (decimal)yDpi);
      var ldoucPosX = 0;
      var ldoucPosY = 0;

      ldoucPosX = CursorposX - lBildbreiteTwips;
      ldoucPosY = CursorposY - lBildhöheTwips;
      // In each axis the area runs from the click point minus the picture size to the click point
      // plus the picture size. Inside it, the diagonal resize cursor is shown.
      if ((MausX <= (ldoucPosX + (2 * lBildbreiteTwips))) && (MausX >= ldoucPosX) && (MausY <= (ldoucPosY + 2 * lBildhöheTwips)) && (MausY >= ldoucPosY))
        Cursor.Current = Cursors.SizeNWSE;
      else
        Cursor.Current = Cursors.IBeam;
    }

    protected override void OnKeyDown(KeyEventArgs e) {
      //das else Stop verhindert, dass Wort für Wort der Spellchecker läuft
      if (Lizenzen.GetLicenseCount(LizenzTyp.Rechtschreibprüfung) > 0 && ModifierKeys != Keys.Control) {
        if (!Timer.Enabled) // wenn das Timer is nicht enabled,starte es idirket
          Timer.Start();
        else {   // wenn das Timer endabled is, stop und neustarten
          Timer.Stop();
          Timer.Start();
        }
      }
     
      base.OnKeyDown(e);
    }


    protected override void OnMouseDown(MouseEventArgs e) {
      if (Lizenzen.GetLicenseCount(LizenzTyp.Rechtschreibprüfung) > 0) {
        if ((Rechtschreibung.FürKommunikationAllowed && IsKommunikation) || (Rechtschreibung.FürBeschreibungenAllowed && IsBeschreibung)) {
          Trace.WriteLine("Beginn Rechtschreibprüfung Teil1");

          // Suggestions appear only for a right-click on a selection longer than one character
          // with no whitespace, that is, a single word.
          if (SelectedText.Length > 1 && e.Button == MouseButtons.Right && !new Regex(@"^.*\s{1,}.*$").IsMatch(SelectedText)) {
            // The word is checked in tabSprache, which the ISO-code constructor can override. The
            // language chosen in the dictionary submenu is not used here.
            Trace.WriteLine("Beginn Rechtschreibprüfung Teil 2");
            //Das ausgewählte Wort wird zuerst geprüft, damit für richtig geschriebene Wörter keine Vorschläge gesucht werden.
            if (!Rechtschreibung.SpellCheckWort(SelectedText, tabSprache)) {
              //Vorschläge für falsch Geschriebenes werden als Menüeinträge angehangen.
              //Bei Klick auf Menüeintrag wird das markierte, falsch Geschriebene durch Vorschlagswort ersetzt.
              var wörter = Rechtschreibung.GetVorschläge(SelectedText);
              if (wörter.Count() > 0) {
                //Der Kontextmenüeintrag soll bei jedemn rechtsklick neu aufgebaut werden
                //user sieht bei jedem rechtsclick nur <anzahlvorschläge> Wörtervorschläge
                //(ein Scrollen im Kontextmenü ist dann also nicht mehr nötig

                //für falsch Geschriebendes werden Wörtervorschläge an das Kontextmenü angehangen
                var counter = menu.MenuItems.Count;
                // counter marks where the appended block starts. Everything from that index onward
                // is removed once the menu has closed.
                menu.MenuItems.Add("-");

                // At most AnzahlVorschläge suggestions are added. Zero or a negative value adds
                // none, which leaves only the two separators and Ignorieren.
                for (var i = 0; i < wörter.Count && i < AnzahlVorschläge; i++) {
                  var mi = new MenuItem(wörter[i]);
                  // Replacing resets the word to the control's base font and black, which removes
                  // the wavy underline. The suggestion is then added to the ignore list.
                  mi.Click += (object sender, EventArgs args) => {
                    var punkt = SelectionStart;
                    //färbe Wort als richtig geschrieben
                    SelectionFont = Font;
                    SelectionColor = Color.Black;
                    //Ersetze das alte Wort durch das Vorschlagswort
                    SelectedText = mi.Text;
                    SelectionStart = punkt;
                    SelectionLength = 0;
                    //Das Vorschlagswort ist nun die adäquate Schreibweise und dient im nächsten Schritt als Referenz. Es wird an den lokalen Wörterbuch angehangen
                    Rechtschreibung.IgnoriereWörter(mi.Text);
                  };
                  menu.MenuItems.Add(mi);
                }

                menu.MenuItems.Add("-");
                var ItemIgnore = new MenuItem("Ignorieren");
                ItemIgnore.Click += (object sender, EventArgs args) => {
                  var punkt = SelectionStart;
                  var falschesWort = SelectedText;
                  //entferne die Markierung der Wörter, die dem ignorierten Wort entsprechen
                  foreach (Match item in Regex.Matches(Text, @"\w+"))
                  {
                    if (item.Value == falschesWort) {
                      var c = SelectionColor;
                      SelectionColor = c;
                      var f = SelectionFont;
                      SelectionFont = new Font(f, f.Style & ~FontStyle.Underline);
                    }
                  }
                  //Zum Abschluss wird das Wort an die lokale Wörterbuchdatei angehangen
                  Rechtschreibung.IgnoriereWörter(falschesWort);
                };
                menu.MenuItems.Add(ItemIgnore);

                //Zeige aktualisierte ContextMenu-Liste an
                var pos = Control.MousePosition;
                // Show returns once the menu has closed, so the temporary items are removed
                // straight after it.
                menu.Show(this, new Point(pos.X, pos.Y));

                // Worked removal: with 8 suggestions, AnzahlVorschläge 5 and 12 items before the
                // click, 5 + 3 = 8 items sit at indices 12 to 19 (separator, five suggestions,
                // separator, Ignorieren). They are removed from 19 down to 12, and working from
                // the end keeps the lower indices valid.
                var anzahl = wörter.Count() < AnzahlVorschläge ? wörter.Count : AnzahlVorschläge; // so viele Antwortvorlagen existieren zum falsch geschriebenen Wort
                anzahl += 3; // +3 steht für die zusätzlichen Einträge im Rechtsklick-Kontextmenü: <hr>, <hr> und ignorieren.
                //Die angehängten Einträge werden wieder aus dem Kontextmenü entfernt.
                for (var i = counter + anzahl - 1; i >= counter; i--)
                  menu.MenuItems.RemoveAt(i);
              }
            }
          }
        }
      }
      base.OnMouseDown(e);
    }

    public void OnMouseDoubleClick(object sender, MouseEventArgs e) {
      var cont = SelectedText;
      // This narrows the double-click selection, which can include trailing spaces, to its first
      // word. With no word character, m.Value is empty and the caret ends at the selection start.
      var m = Regex.Match(cont, @"\w+");
      var start = SelectionStart + cont.IndexOf(m.Value);
      Select(start, m.Value.Length);
    }

    private void OnSignatur(object sender, EventArgs e) => MarkerEinfügen3();

    private void OnSuchen(object sender, EventArgs e) {
      dlg = new SucheInTextDlg();
      // As an owned form, the dialog stays above the form and closes with it, and it is placed
      // just above the box. The caret goes to 0 so the first search starts at the top.
      FindForm().AddOwnedForm(dlg);
      dlg.SuchText = SelectedText;
      dlg.Show();
      dlg.Location = Parent.PointToScreen(new Point(Location.X, Location.Y - dlg.Height));
      dlg.Weitersuchen += dlg_Weitersuchen;
      SelectionStart = 0;
    }

    private void OnTextbaustein(object sender, EventArgs e) {
      // The dialog is loaded by type name at run time. Its language is the SprachID of a
      // SprachText tag, otherwise the spracheID field as is, where 0 means not set.
      var suchDialog = (ITextbausteinSuchDialog)ObjectSupport.ObjectLoader(Dlls.Forms_Basis_Text, "Textmodul.TextModulFormular", new object[] { User.Current, true, Tag is SprachText ? (Tag as SprachText).SprachID : spracheID });
      var obj = suchDialog as MdiSplitterForm;
      using (obj) {
        if (obj.ShowDialog(FindForm()) == DialogResult.OK) {
          var punkt = SelectionStart;
          SelectionLength = 0;
          // The selection is collapsed first, so the module text is inserted and nothing is
          // replaced. The caret then returns to where the insert started.
          SelectedRtf = suchDialog.SelectedRtf;
          SelectionStart = punkt;
          ScrollToCaret();
        }
      }
    }

    /// <summary>
    /// Handles changes to the visibility of the control and updates its context menu if extended menu items are
    /// enabled.
    /// </summary>
    /// <remarks>If the control becomes visible for the first time and is empty, default settings are applied as
    /// part of initialization. If extended context menu items are enabled, all existing menu items are cleared and then
    /// re-added using the current menu configuration.</remarks>
    /// <param name="e">An EventArgs that provides data for the event. Not used directly in this method.</param>
    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);
      // hier nur das Initialisieren der Standard Settings, weil ich mich in der Datenverarbeitung befinde, aber noch nicht in FenvitoForm
      // sonst wird im zweiten Aufruf das Control falsch initialisiert
      if (User.Current != null)
        if (Visible && firstTimeVisible && Text.Trim() == "" && Voreinstellung != null) {
          firstTimeVisible = false;
          FontVorgabe();
        }

      if (ContextMenuErweitern) {
        // Clearing removes every item, including the dictionary submenu added in the constructor.
        // The two calls after it rebuild only the standard and extra items.
        ContextMenu.MenuItems.Clear();
        ContextMenuHinzufügen();
        LoadErweiterteMenu();
      }
    }

    private void RichTextBox_Bild(object sender, EventArgs e) {
      // faktor and bildgröße are reset for every picture.
      faktor = 1;
      bildgröße = 0;
      using (var dialog = new OpenFileDialog()) {
        dialog.Filter = "Alle Bilddateien|*.bmp;*.emf;*.ico;*.gif;*.jpeg;*.jpg;*.png;*.tif;*.tiff;*.wmf|" +
                        "Windows Bitmap(*.bmp)|*.bmp|" +
                        "Windows Enhanced Metafile (*.emf)|*.emf|" +
                        "Windows Icon(*.ico)|*.ico|" +
                        "Graphics Interchange Format (*.gif)|(*.gif)|" +
                        "JPEG File Interchange Format (*.jpg)|*.jpg;*.jpeg|" +
                        "Portable Network Graphics (*.png)|*.png|" +
                        "Tag Image File Format (*.tif)|*.tif;*.tiff|" +
                        "Windows Metafile (*.wmf)|*.wmf";

        if (DialogResult.OK == dialog.ShowDialog(this)) {
          try {
            Image image = null;
            if (dialog.FileName.ToUpper().EndsWith(".ICO"))
              image = Bitmap.FromHicon(new Icon(dialog.FileName).Handle);
            else
              image = Image.FromFile(dialog.FileName);

            if ((image.Width > Width) || (image.Height > Height)) {
              decimal wert1 = default, wert2 = default, wert3 = default;
              // This is integer division, so a 1000 px picture in a 400 px box gives 2, and
              // Ceiling receives a whole number.
              if (image.Width > Width)
                wert1 = image.Width / Width;
              if (image.Height > Height)
                wert2 = image.Height / Height;
              if (wert1 > wert2)
                wert3 = wert1;
              else
                wert3 = wert2;
              faktor = Convert.ToInt32(Math.Ceiling(wert3));
            }

            InsertImage(image);
            if (bildgröße > Maxspeicherplatz)
              VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Bild besitzt eine Größe von {0} Byte. Die maximal zulässige Speicherkapazität beträgt aber {1} Byte. Es kann sein, dass die Änderungen beim Speichern verloren gehen.", bildgröße, Maxspeicherplatz), Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
          catch (Exception ex) {
            VerweisManager.SendeNachricht(Sprachtools.Translate("Die Datei konnte nicht geöffnet werden:") + "\n\n" + ex.Message, Sprachtools.S_Fehler, null, null, null, MessageOutput.Dialog);
          }
        }
      }
    }

    private void RichTextBox_ContentsResizedEventHandler(object sender, ContentsResizedEventArgs e) {
      // Holding Ctrl skips the handler.
      if (ModifierKeys == Keys.Control)
        //das sollte das zeitweise (bild größer ziehen) aushebeln
        return;

      try {
        if (!BilderNichtMöglich && !Protected && bildmakiert) {
          // Only every second event is processed: one event applies the size, and the skipped one
          // re-arms the toggle.
          if (SelectedRtf.IndexOf(@"picw") == -1)
            return;
          // Das Bild wird zweimal manipuliert. Damit die gewollte Größe erzeugt werden kann
          if (resizeaktivieren)
            resizeaktivieren = false;
          else {
            resizeaktivieren = true;
            return;
          }

          var source = "";
          var zw1 = SelectedRtf.Substring(0, SelectedRtf.IndexOf(@"picw"));
          var bildstr = SelectedRtf.Substring(SelectedRtf.IndexOf(@"picw") + 4, SelectedRtf.Length - SelectedRtf.IndexOf(@"picw") - 4);
          source = bildstr.Substring(0, bildstr.IndexOf(@"\"));
          var bildbreite_mm_akt = Convert.ToInt32(source);

          bildstr = bildstr.Substring(bildstr.IndexOf(@"\"), bildstr.Length - bildstr.IndexOf(@"\"));
          bildstr = bildstr.Substring(bildstr.IndexOf(@"pich") + 4, bildstr.Length - bildstr.IndexOf(@"pich") - 4);
          source = bildstr.Substring(0, bildstr.IndexOf(@"\"));
          var bildhoehe_mm_akt = Convert.ToInt32(source);

          bildstr = bildstr.Substring(bildstr.IndexOf(@"\"), bildstr.Length - bildstr.IndexOf(@"\"));
          bildstr = bildstr.Substring(bildstr.IndexOf(@"picwgoal") + 8, bildstr.Length - bildstr.IndexOf(@"picwgoal") - 8);
          var bildbreite_twip_akt = Convert.ToInt32(bildstr.Substring(0, bildstr.IndexOf(@"\")));

          bildstr = bildstr.Substring(bildstr.IndexOf(@"\"), bildstr.Length - bildstr.IndexOf(@"\"));
          bildstr = bildstr.Substring(bildstr.IndexOf(@"pichgoal") + 8, bildstr.Length - bildstr.IndexOf(@"pichgoal") - 8);
          var bildhoehe_twip_akt = Convert.ToInt32(bildstr.Substring(0, bildstr.IndexOf("\r")));
          bildstr = bildstr.Substring(bildstr.IndexOf("\r"), bildstr.Length - bildstr.IndexOf("\r"));

          var Max = 0;
          decimal D;
          D = default;
          // The axis with the larger change drives the size, and the other follows its ratio.
          // Stored 2880 × 1440 twips dragged to 3600 × 1500 changes width by 720 and height by 60.
          // So D = 3600 / 2880 = 1.25, and the result is 3600 × 1800.
          var bildhoehediff = Math.Abs(bildhöheTwip - bildhoehe_twip_akt);
          Max = Math.Abs(bildbreiteTwip - bildbreite_twip_akt);
          if (bildhoehediff >= Max) {
            D = bildhoehe_twip_akt / (decimal)bildhöheTwip;
            bildbreiteTwip = (int)Math.Round(bildbreiteTwip * D);
            bildhöheTwip = bildhoehe_twip_akt;
          }
          else {
            D = bildbreite_twip_akt / (decimal)bildbreiteTwip;
            bildhöheTwip = (int)Math.Round(bildhöheTwip * D);
            bildbreiteTwip = bildbreite_twip_akt;
          }

          // \picw and \pich keep the values stored on the first click; only the goal sizes change.
          var Rueckgabe = zw1 + "picw" + bildbreiteMilimeter + @"\pich" + bildhöheMilimeter + @"\picwgoal" + bildbreiteTwip + @"\pichgoal" + bildhöheTwip + bildstr;
          SelectedRtf = Rueckgabe;
        }
      }
      catch (Exception exp) {
        VerweisManager.SendeAusnahme(exp);
      }
    }

    private void RichTextBox_Copy(object sender, EventArgs e) => Copy();

    private void RichTextBox_Cut(object sender, EventArgs e) => Cut();

    private void RichTextBox_Delete(object sender, EventArgs e) => SelectedText = "";

    private void RichTextBox_DragDrop(object sender, DragEventArgs e) {
      // Marks the following insertions as pastes, so this_TextChanged applies the size and picture
      // checks. The first TextChanged clears the flag.
      einfügen = true;

      if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
        var files = (string[])e.Data.GetData(DataFormats.FileDrop);
        // The extension tests are case-sensitive, so a file ending in ".PNG" is skipped here.
        if (files != null && files.Length > 0)
          foreach (var file in files.Where(file => file.EndsWith(".png") || file.EndsWith(".jpg") || file.EndsWith(".jpeg") || file.EndsWith(".bmp"))) {
            var i = Image.FromFile(file);
            InsertImage(i);
          }
      }
    }

    private void RichTextBox_DragEnter(object sender, DragEventArgs e) {
      if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
        string[] files = null;
        var fdata = e.Data.GetData(DataFormats.FileDrop);
        if (fdata is string[])
          files = fdata as string[];
        // Copy is offered only when every dropped file ends in one of the four extensions. A
        // single other file refuses the whole drop.
        e.Effect = files != null && !files.Any(file => !file.EndsWith(".png") && !file.EndsWith(".jpg") && !file.EndsWith(".jpeg") && !file.EndsWith(".bmp")) ? DragDropEffects.Copy : DragDropEffects.None;
      }
    }

    public void RichTextBox_Normal(object sender, EventArgs e) {
      if (SelectionFont != null) {
        var font = SelectionFont;
        SelectionFont = CreateFont(font.FontFamily, font.Size, FontStyle.Regular);
      }
    }

    private void RichTextBox_Palette(object sender, EventArgs e) {
      if (Palette != null) {
        Palette.Close();
        Palette = null;
      }
      else {
        Palette = new RtfPalette(this);
        Palette.Closed += WasClosed;
        FindForm().AddOwnedForm(Palette);
        Palette.Show();
        var location = PointToScreen(new Point(0, 0));
        // The palette is centred horizontally on the box and sits above its top edge.
        location.X += (Width - Palette.Width) / 2;
        location.Y -= Palette.Height;
        Palette.Location = location;
      }
    }

    private void RichTextBox_Paste(object sender, EventArgs e) {
      // TextChanged is raised during Paste, so this_TextChanged sees the flag. It is cleared
      // afterwards for the case where the paste changed nothing and no TextChanged ran.
      einfügen = true;
      Paste();
      einfügen = false;
    }

    private void RichTextBox_SelectAll(object sender, EventArgs e) => SelectAll();

    public void RichTextBox_ToggleBold(object sender, EventArgs e) {
      if (SelectionFont != null) {
        var font = SelectionFont;
        var fntStyle = SelectionFont.Style;

        if (SelectionFont.Bold)
          fntStyle &= ~FontStyle.Bold;
        else
          fntStyle |= FontStyle.Bold;

        SelectionFont = CreateFont(font.FontFamily, font.Size, fntStyle);
      }
    }

    public void RichTextBox_ToggleItalic(object sender, EventArgs e) {
      if (SelectionFont != null) {
        var font = SelectionFont;
        var fntStyle = SelectionFont.Style;

        if (SelectionFont.Italic)
          fntStyle &= ~FontStyle.Italic;
        else
          fntStyle |= FontStyle.Italic;

        SelectionFont = CreateFont(font.FontFamily, font.Size, fntStyle);
      }
    }

    public void RichTextBox_ToggleStrikeOut(object sender, EventArgs e) {
      if (SelectionFont != null) {
        var font = SelectionFont;
        var fntStyle = SelectionFont.Style;

        if (SelectionFont.Strikeout)
          fntStyle &= ~FontStyle.Strikeout;
        else
          fntStyle |= FontStyle.Strikeout;

        SelectionFont = CreateFont(font.FontFamily, font.Size, fntStyle);
      }
    }

    /// <summary>
    /// Schaltet die Stil Unterstrichen um.
    /// </summary>
    /// <param name="sender">RTF Control.</param>
    /// <param name="e">Argumente</param>
    public void RichTextBox_ToggleUnderline(object sender, EventArgs e) {
      if (SelectionFont != null) {
        var font = SelectionFont;
        var fntStyle = SelectionFont.Style;

        if (SelectionFont.Underline)
          fntStyle &= ~FontStyle.Underline;
        else
          fntStyle |= FontStyle.Underline;

        SelectionFont = CreateFont(font.FontFamily, font.Size, fntStyle);
      }
    }

    private void RichTextBox_Undo(object sender, EventArgs e) => Undo();

    private void this_LinkClicked(object sender, LinkClickedEventArgs e) {
      try {
        var linkText = e.LinkText?.Trim();
        if (string.IsNullOrEmpty(linkText))
          return;
        if (!Uri.TryCreate(linkText, UriKind.Absolute, out var uri)) {
          if (!linkText.StartsWith("www.", StringComparison.OrdinalIgnoreCase) || !Uri.TryCreate(Uri.UriSchemeHttp + Uri.SchemeDelimiter + linkText, UriKind.Absolute, out uri))
            return;
        }
        // Only http, https, mailto and ftp are opened. Process.Start with a URL hands it to the
        // shell's default handler.
        if (!IsOpenableLinkScheme(uri))
          return;
        Process.Start(uri.AbsoluteUri);
      }
      catch (Exception Ex) {
        VerweisManager.SendeAusnahme(Ex);
      }
    }

    private static bool IsOpenableLinkScheme(Uri uri) =>
      uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto || uri.Scheme == Uri.UriSchemeFtp;

    private void this_TextChanged(object sender, EventArgs e) {
      var l = base.Text.Length;
      // The flag is copied and cleared before any checks. The Undo calls below raise TextChanged
      // again, and that nested call must not run the size and picture checks a second time.
      var einfügen = this.einfügen;
      this.einfügen = false;

      if (!Protected) {
        if (einfügen) {
          // The size limit applies only to pastes and drops, not to typing. It is measured on
          // SaveFile output. Größengrenze is 1024 × 1024 = 1048576 bytes, which the message
          // presents as 1 MB.
          if (RTFGrößeInByte() >= Größengrenze) {
            Undo();
            Update();
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Einfügen von Bildern und Texten wird bis 1 MB unterstützt."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Information);
          }

          // This check matches only the wmetafile picture form in the RTF.
          if (BilderNichtMöglich && base.Rtf.Contains(@"{\pict\wmetafile")) {
            Undo();
            Update();
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Einfügen von Bildern wird nicht unterstützt."), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
        }

        // ContentChanged is raised for every change while the box is editable, including changes
        // just undone, unless FireDirtyOn is false.
        if (FireDirtyOn && ContentChanged != null)
          ContentChanged.Invoke(sender, e);
      }
      Refresh();
    }

    private void Timer_Abgelaufen(object sender, ElapsedEventArgs args) {
      // System.Timers.Timer raises Elapsed on a thread-pool thread, so BeginInvoke moves the check
      // onto the UI thread. Exceptions from BeginInvoke, for example when no handle exists, are
      // dropped.
      Timer.Stop();
      if (!IsDisposed) {
        try {
          // textModified is what allows OnTextChangedComplete to write its marks back.
          textModified = true;
          BeginInvoke((MethodInvoker)OnTextChangedComplete);
        }
        catch (Exception) { }
      }
    }

    private void WasClosed(object sender, EventArgs e) => Palette = null;

    /// <summary>
    /// Unterdrückt bei schreibgeschützter Textbox Kontextmenü und Rechtsklick.
    /// </summary>
    /// <param name="m">Nachrichten-Objekt.</param>
    protected override void WndProc(ref Message m) {
      // In read-only mode, right-button and context-menu messages never reach the base control. No
      // menu appears, and OnMouseDown does not run for the right button.
      if (!ReadOnly || (m.Msg != WM_CONTEXTMENU && m.Msg != WM_RBUTTONDOWN && m.Msg != WM_RBUTTONUP))
        base.WndProc(ref m);
    }

    private void FenvitoRichTextBox_GotFocus(object sender, EventArgs e) {
      if (!Protected) {
        // The focus colour applies only while the box is editable, and LostFocus restores the
        // FontVorgabe snapshot.
        BackColor = Misc.ZephirColors.ZephirBackColor;
      }
    }

    private void FenvitoRichTextBox_LostFocus(object sender, EventArgs e) {
      if (!Protected) {
        BackColor = originalHintergrund;
      }
    }

    /// <summary>
    /// Hängt den Inhalt von RTF2, durch eine Leerzeile getrennt, an den Inhalt von RTF1 an.
    /// </summary>
    /// <param name="RTF1">Der Empfängerstring</param>
    /// <param name="RTF2">Der Lieferant</param>
    /// <returns>Das zusammengesetzte RTF; ist einer der beiden Texte leer, der jeweils andere.</returns>
    public static string AppendRichText(string RTF1, string RTF2) 
    {
      bool RTF1LEER = false;
      bool RTF2LEER = false;
      // The helper boxes are full FenvitoRichTextBox instances, so tabs and defaults apply only
      // when a user is set.
      FenvitoRichTextBox zrtb1 = new FenvitoRichTextBox();
      FenvitoRichTextBox zrtb2 = new FenvitoRichTextBox();
      try
      {
        zrtb1.Rtf = RTF1;
        zrtb1.SelectAll();
        RTF1LEER = zrtb1.SelectedText.Length <= 0;
      }
      catch
      {
        // RTF that fails to load counts as empty.
        RTF1LEER = true;
      }
      try
      {
        zrtb2.Rtf = RTF2;
        zrtb2.SelectAll();
        RTF2LEER = zrtb2.SelectedText.Length <= 0;
      }
      catch
      {
        RTF2LEER = true;
      }
      // When both inputs are empty, the plain Text of a fresh box is returned, not RTF.
      if (RTF1LEER & RTF2LEER)
        return new FenvitoRichTextBox().Text;
      if (RTF1LEER)
        return RTF2;
      if (RTF2LEER)
        return RTF1;

      zrtb1.Select(zrtb1.Text.Length, 0);
      zrtb2.SelectAll();
      FenvitoRichTextBox zrtbTrenner = new FenvitoRichTextBox();
      zrtbTrenner.Text = "\n\n";
      zrtbTrenner.SelectAll();
      zrtb1.Select(zrtb1.Text.Length, 0);
      // The "\n\n" separator leaves one blank line between the two parts.
      zrtb1.SelectedRtf = zrtbTrenner.SelectedRtf;
      zrtb2.SelectAll();
      zrtb1.Select(zrtb1.Text.Length, 0);
      zrtb1.SelectedRtf = zrtb2.SelectedRtf;
      return zrtb1.Rtf;
    }

    /// <summary>
    /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing) {
      if (disposing)
        if (components != null) {
          if (Timer != null)
            Timer.Dispose();
          components.Dispose();
        }
      base.Dispose(disposing);
    }
#region Komponenten-Designer generierter Code

    /// <summary>
    /// Initialisiert die Eigenschaften, Ereignisse und Kindelemente des aktuellen FenvitoRichTextBox-Controls.
    /// </summary>
    /// <remarks>Diese Methode wird automatisch vom Designer generiert und sollte nicht manuell geändert
    /// werden. Sie konfiguriert interne Zustände und registriert Event-Handler für bestimmte Maus-Ereignisse. Ändern
    /// Sie den Inhalt nur, wenn Sie genau wissen, welche Initialisierungsschritte dadurch beeinflusst werden.</remarks>
    private void InitializeComponent() {
      SuspendLayout();
      AcceptsTab = true;
      MouseDoubleClick += OnMouseDoubleClick;
      ResumeLayout(false);
    }

		#endregion


    // declaration of structs
    private struct CHARFORMAT {
      /// <summary>
      /// The field layout follows CHARFORMAT2, and cbSize from Marshal.SizeOf tells the control
      /// which version it receives. Only members named in dwMask are applied.
      /// </summary>
      public int cbSize;
      public uint dwMask;
      public uint dwEffects;
      public int yHeight, yOffset, crTextColor;
      public byte bCharSet, bPitchAndFamily;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
      public char[] szFaceName;

      public short wWeight;
      public short sSpacing;
      public int crBackColor, LCID;
      public uint dwReserved;
      public short sStyle;
      public short wKerning;
      public byte bUnderlineType;
      public byte bAnimation;
      public byte bRevAuthor;
    }

    // declaration of enums
    private enum EmfToWmfBitsFlags {
      EmfToWmfBitsFlagsDefault = 0x00000000,
      EmfToWmfBitsFlagsEmbedEmf = 0x00000001,
      EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,
      EmfToWmfBitsFlagsNoXORClip = 0x00000004
    }


    // declaration of structs
    private struct RtfFontFamilyDef {
      public const string Unknown = @"\fnil";
      public const string Roman = @"\froman";
      public const string Swiss = @"\fswiss";
      public const string Modern = @"\fmodern";
      public const string Script = @"\fscript";
      public const string Decor = @"\fdecor";
      public const string Technical = @"\ftech";
      public const string BiDirect = @"\fbidi";
    }

    private const uint CFM_FACE = 0x20000000;
    private const uint CFM_SIZE = 0x80000000;
    /// <summary>
    /// These edit-control messages are based on WM_USER. EM_SETCHARFORMAT 0x444 is 1024 + 68,
    /// EM_GETSCROLLPOS 1245 is 1024 + 221, EM_SETSCROLLPOS 1246 is 1024 + 222, EM_SETEVENTMASK 1093
    /// is 1024 + 69 and EM_GETEVENTMASK 1083 is 1024 + 59.
    /// </summary>
    private const int EM_SETCHARFORMAT = 0x0444;
    private const int EM_SETSCROLLPOS = 1246;
    private const int EM_GETSCROLLPOS = 1245;
    private const int EM_SETEVENTMASK = 1093;
    private const int EM_GETEVENTMASK = 1083;
    private const int WM_SETREDRAW = 11;
    private const int WM_USER = 1024;
    private const int WM_CONTEXTMENU = 0x007B;
    private const int WM_RBUTTONDOWN = 0x0204;
    private const int WM_RBUTTONUP = 0x0205;

    private const int MM_ANISOTROPIC = 8;

    /// <summary>
    /// Hundredths of a millimetre per inch.
    /// </summary>
    private const int HMM_PER_INCH = 2540;
    private const int TWIPS_PER_INCH = 1440;
    private const string FF_UNKNOWN = "UNKNOWN";
    private const string RTF_DOCUMENT_PRE = @"\viewkind4\uc1\pard\cf1\f0\fs20";
    private const string RTF_DOCUMENT_POST = @"\cf0\fs17}";
    private const string RTF_HEADER = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1031";
    public static readonly string rtfHeader;
    private static readonly string sTabs;
    /// <summary>
    /// Equals the 1 passed as wParam with EM_SETCHARFORMAT.
    /// </summary>
    private const int SCF_SELECTION = 0x0001;
    /// <summary>
    /// 1024 × 1024 bytes.
    /// </summary>
    private const long Größengrenze = 1048576;
  }
}
