/*
 * A Windows Forms text box that adds several behaviors on top of the standard control: protection
 * with matching colors and menu locking, per-character input bans, focus coloring, custom Tab
 * navigation and a lazily built context menu with search, signature and text-module commands. In
 * Nitmodus it also reformats digits into grouped form. OnKeyDown and OnKeyPress record key state
 * in fields, and FireDirty, which runs on every TextChanged, reads that state. FireDirty then
 * rewrites Text through NitZusammenstellen and handles the nested TextChanged caused by its own
 * write to restore the caret. ReloadContextMenu builds the menu and then reapplies Protected so
 * the new items get the right enabled state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using Daten;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.BaseControls
{
  public class ZephirTextBox : TextBox, IZephirControl, IProtectableControl, IContentChangeableControl, IValidatableControl, IProtectedHelperMessageEnabled, IProtectableSperre, ITextBox
  {
    /// <summary>
    /// Holds at most one open search dialog; OnSuchen closes any previous one, and dlg_FormClosed
    /// disposes it and clears the field.
    /// </summary>
    private SucheInTextDlg dlg = null;
    /// <summary>
    /// Background color that LostFocus restores after the focus highlight; it stays Color.Empty
    /// until SetzeHintergrundFarbe sets it.
    /// </summary>
    public Color ZweiteHintergrundFarbe =  Color.Empty;
    /// <summary>
    /// Unterdrückt die Fokusfarben und die Tab-Weiterschaltung, damit beim Scannen schneller gearbeitet werden kann.
    /// </summary>
    public bool isScannerTextBox = false;
    /// <summary>
    /// Eigenschaft um TextBox nicht im Hintergrund einzufärben lässt , wenn die TextBox in der erweiterten Suche verwendet wird.
    /// Ermöglicht dass die Suchmaske nicht mehr die Focus-Farben "schwarzschimmernd" , sondern nach der in
    /// der Erweiterten Suchmaske angegebenen Farbenskala einsetzt.
    /// </summary>
    public bool isAdvSuche = false;
    private bool nitmodus;
    private bool protectableSperre = false;
    public const int MaxLength_SingleLine = 60;
    public const int MaxLength_MultiLine = 65000;
    private int originalFarbe;
    /// <summary>
    /// Caret position saved just before FireDirty rewrites Text in Nitmodus; the nested FireDirty
    /// call moves the caret back there, adjusted for separators.
    /// </summary>
    private int selektionsindex = 0;
    /// <summary>
    /// Set by OnKeyDown when Delete was pressed in Nitmodus, and cleared again after the reformat
    /// pass.
    /// </summary>
    private bool entfernengedrückt = false;
    /// <summary>
    /// Set by OnKeyDown when Backspace was pressed in Nitmodus; NitZusammenstellen uses it to pick
    /// which digit to drop when a separator was deleted.
    /// </summary>
    private bool löschengedrückt = false;
    /// <summary>
    /// True only between FireDirty assigning the reformatted Text and the TextChanged call that
    /// this assignment triggers, so that nested call only fixes the caret.
    /// </summary>
    private bool textgeändert = false;
    /// <summary>
    /// Set by NitZusammenstellen when reformatting adds a separator, so FireDirty moves the caret
    /// one extra position.
    /// </summary>
    private bool zeichenhinzugefügt = false;
    private bool isForbiddenChar = false;
    /// <summary>
    /// Copy of the text taken before a Backspace or Delete in Nitmodus; NitZusammenstellen also
    /// uses it as its working string.
    /// </summary>
    private string text = "";

    [DefaultValue(true)]
    public bool SucheNachÄnderung { get; set; } = true;

    /// <summary>
    /// When true, the configured forward Tab keys in a single-line box move focus to the next
    /// control through GuiTools.Next; MultilineChanged turns it off.
    /// </summary>
    [DefaultValue(true), Description("Sagt aus, ob bei einem Tab dieses Control übersprungen werden soll.")]
    public bool TabForwardHandling { get; set; } = true;

    [DefaultValue("")]
    public string ProtectedHelperMessage { get; set; } = "";

    /// <summary>
    /// Gates ContentChanged: FireDirty raises the event only while this is true and the box is not
    /// protected.
    /// </summary>
    [DefaultValue(true)]
    public bool FireDirtyOn { get; set; } = true;

    #region DesignerFunctions
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Extra items appended after a separator by ReloadContextMenu; they must be added before the
    /// menu is built, because OnVisibleChanged builds it only once.
    /// </summary>
    public List<MenuItem> ZusatzMenuItems = new List<MenuItem>();

    /// <summary>
    /// Characters rejected by OnKeyPress; VerbieteZeichen adds to it, and duplicates are ignored by
    /// the set.
    /// </summary>
    private ISet<char> restrictedChars = new HashSet<char>();

    private System.Windows.Forms.ToolTip forbiddenCharTooltip;
    #endregion

    [DefaultValue(true)]
    public bool EnableProcessCmdKey { get; set; } = true;

    /// <summary>
    /// Raised by FireDirty once per edit of an unprotected box; the nested TextChanged from a
    /// Nitmodus reformat returns before reaching it, so the reformat adds no second event.
    /// </summary>
    public event EventHandler ContentChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="ZephirTextBox"/> class.
    /// </summary>
    public ZephirTextBox() : this(60)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="MaxLength">Die maximale Länge des Textes, der in der Textbox eingegeben werden kann</param>
    public ZephirTextBox(int MaxLength)
    {
      InitializeComponent();

      // Prüfen ob wir im Designmodus sind. Wenn ja darf nichts ausgeführt werden was als Laufzeitzugriff interpretiert werden kann.
      if (User.Current != null)
      {
        originalFarbe = this.BackColor.ToArgb();
        this.MaxLength = MaxLength;
      }
    }

    [DefaultValue(false)]
    public bool ForceTranslate { get; set; } = false;

    [DefaultValue(false)]
    public bool Nitmodus
    {
      get
      {
        return nitmodus;
      }
      set
      {
        nitmodus = value;
        // Turning the mode on empties an unprotected box with text, so existing free text does not
        // have to fit the digit format; setting it to true again clears again.
        if (!this.Protected && nitmodus && !string.IsNullOrEmpty(this.Text))
        {
          this.Text = "";
        }
      }
    }

    #region override-Funktionen

    [DefaultValue(false)]
    public bool Protected
    {
      get { return ReadOnly; }
      set
      {
        // While ProtectedSperre is set, every assignment ends up protected, so it can only be
        // lifted by clearing ProtectedSperre first and then setting Protected to false.
        if (protectableSperre) { value = true; }
        TabStop = !value;
        ReadOnly = value;
        base.ForeColor = value ? ZephirColors.ProtectedFontColor : ZephirColors.DefaultFontColor;
        base.BackColor = value ? ZephirColors.ProtectedBackColor : ZephirColors.DefaultBackColor;
        if (ContextMenu != null)
        {
          // Locks every menu item except those whose Tag is boolean true, and except Copy and
          // Select All, which are matched by their translated captions.
          foreach (MenuItem i in ContextMenu.MenuItems)
          {
            if (i.Tag == null || (i.Tag != null && i.Tag is bool && (bool)i.Tag == false))
            {
              if (i.Text != Sprachtools.Translate("Kopieren") && i.Text != Sprachtools.Translate("Alle auswählen"))
              {
                i.Enabled = !value;
              }
            }
          }
        }
      }
    }

    [DefaultValue(false)]
    public bool ProtectedSperre
    {
      get
      {
        return protectableSperre;
      }
      set
      {
        protectableSperre = value;
        if (value)
        {
          this.Protected = true;
        }
      }
    }

    /// <summary>
    /// Used only when TabForwardHandling is false: the forward Tab key is then replaced by the key
    /// mapped to FirstBtmButton before base handling.
    /// </summary>
    [DefaultValue(false)]
    public bool SucheBeginnenBeiEnter { get; set; }

    [DefaultValue(60)]
    public override int MaxLength
    {
      get { return base.MaxLength; }
      set
      {
        if (base.MaxLength != value)
          base.MaxLength = value;
      }
    }

    [DefaultValue("")]
    public override string Text
    {
      get { return base.Text; }
      set
      {
        base.Text = value;
      }
    }

    /// <summary>
    /// When true, ReloadContextMenu leaves out every editing command (search, text modules,
    /// signature, cut, paste, delete) and keeps undo, copy and select all.
    /// </summary>
    [DefaultValue(false)]
    public bool ContextMenuReadOnly { get; set; }

    #endregion

    #region Funktionsüberladungen

    /// <summary>Verbietet das Eingeben des angegebenen Zeichens in der TextBox..
    /// Hilft bei Inputvalidierungen..</summary>
    /// <param name="zeichen"></param>
    public void VerbieteZeichen(char zeichen)
    {
      restrictedChars.Add(zeichen);
    }
    /// <summary>
    /// Lädt das standardmäßige Kontextmenü (CutCopyPasteundToDo.. etc)
    /// </summary>
    public void ReloadContextMenu()
    {
      List<MenuItem> menuItems = new List<MenuItem>();
      menuItems.Add(new MenuItem(Sprachtools.Translate("Rückgängig"), new EventHandler(this.OnRückgängig)));
      menuItems.Add(new MenuItem("-"));
      MenuItem mnuSuchen = null;
      MenuItem mnuSignatur = null;
      MenuItem mnuTextBaustein = null;
      // The search, signature and text-module items and their Ctrl+F, Ctrl+D and Ctrl+T shortcuts
      // exist only for multiline boxes.
      if (base.Multiline)
      {
        mnuSuchen = new MenuItem(Sprachtools.Translate("Suchen.."), new EventHandler(this.OnSuchen));
        mnuSuchen.Shortcut = Shortcut.CtrlF;
        mnuSignatur = new MenuItem(Sprachtools.Translate("Signatur"), new EventHandler(this.OnSignatur));
        mnuSignatur.Shortcut = Shortcut.CtrlD;
        mnuTextBaustein = new MenuItem(Sprachtools.Translate("Textbausteine.."), new EventHandler(this.OnTextbaustein));
        mnuTextBaustein.Shortcut = Shortcut.CtrlT;
      }
      if (!ContextMenuReadOnly)
      {
        if (base.Multiline)
        {
          menuItems.Add(mnuSuchen);
          menuItems.Add(mnuTextBaustein);
          menuItems.Add(mnuSignatur);
          menuItems.Add(new MenuItem("-"));
        }
        menuItems.Add(new MenuItem(Sprachtools.Translate("Ausschneiden"), new EventHandler(this.OnAusschneiden)));
      }
      menuItems.Add(new MenuItem(Sprachtools.Translate("Kopieren"), new EventHandler(this.OnKopieren)));
      if (!ContextMenuReadOnly)
      {
        menuItems.Add(new MenuItem(Sprachtools.Translate("Einfügen"), new EventHandler(this.OnEinfügen)));
        menuItems.Add(new MenuItem(Sprachtools.Translate("Löschen"), new EventHandler(this.OnLöschen)));
        menuItems.Add(new MenuItem("-"));
      }
      menuItems.Add(new MenuItem(Sprachtools.Translate("Alle auswählen"), new EventHandler(this.OnAllesMarkieren)));
      if(ZusatzMenuItems.Count > 0)
      {
        menuItems.Add(new MenuItem("-"));
        foreach (MenuItem mi in ZusatzMenuItems)
        {
          menuItems.Add(mi);   
        }
      }
      this.ContextMenu = new ContextMenu(menuItems.ToArray());
      // ReadOnly-State propagieren
      this.Protected = this.Protected;
    }

    private void MarkerEinfügen()
    {
      // Moving the caret to the end makes the following SelectedText assignments append at the end
      // of the text rather than replace a selection.
      ScrollToEnd();
      // Starts a new line first unless the text is empty or already ends in CRLF, so the stamp
      // always begins on its own line.
      if (!this.Text.EndsWith("\r\n") && this.Text != "")
      {
        base.SelectedText = "\r\n";
      }
      User ub = User.Current;
      // The time comes from the database connection rather than the local clock; the stamp is
      // short date, comma, short time, the user's full name and CRLF.
      System.DateTime dt = ub.Datenbankverbindung.GetDateTime(false);
      // Selected Text um Datum + Uhrzeit und Benutzername ergänzen
      base.SelectedText = dt.ToShortDateString() + ", " + dt.ToShortTimeString() + " " + ub.VollName + "\r\n";
    }

    private string NitZusammenstellen()
    {
      string s_num = "";
      // After Backspace or Delete, a change in the number of '-' or '.' segments means the user
      // deleted a separator itself. Because the separator would be re-added, a neighbouring digit
      // of the old text is removed instead. Example with 123.456.789-012: Backspace on the dash
      // removes index 10 (the 9), and Delete removes index 12 (the 0).
      if (löschengedrückt || entfernengedrückt)
      {
        if (Text.Split('-').Length != text.Split('-').Length)
        {
          if (löschengedrückt)
          {
            text = text.Remove(10, 1);
          }
          else
          {
            if (text.Length > 12)
            {
              text = text.Remove(12, 1);
            }
            else
            {
              text = Text;
            }
          }
        }
        else if (Text.Split('.').Length != text.Split('.').Length)
        {
          // A caret past position 3 means the second dot (index 7) was deleted, so index 6 or 8 is
          // dropped; otherwise it was the first dot (index 3), so index 2 or 4 is dropped. If the
          // digit to the right does not exist, the new text is used as it is.
          if (SelectionStart > 3)
          {
            if (löschengedrückt)
            {
              text = text.Remove(6, 1);
            }
            else
            {
              if (text.Length > 8)
              {
                text = text.Remove(8, 1);
              }
              else
              {
                text = Text;
              }
            }
          }
          else
          {
            if (löschengedrückt)
            {
              text = text.Remove(2, 1);
            }
            else
            {
              if (text.Length > 4)
              {
                text = text.Remove(4, 1);
              }
              else
              {
                text = Text;
              }
            }
          }
        }
        else
        {
          text = Text;
        }
      }
      else
      {
        text = Text;
      }
      // Rebuilds the text from its digits alone, adding '.' when the result reaches length 3 or 7
      // and '-' at length 11. For example, 123456789012 becomes 123.456.789-012, and 123 already
      // becomes 123. with a trailing dot.
      for (int i = 0; i < text.Length; i++)
      {
        string s = text.Substring(i, 1);
        if (char.IsDigit(s[0]))
        {
          s_num += s;
          if (s_num.Length == 3 || s_num.Length == 7)
          {
            s_num += ".";
          }
          else if (s_num.Length == 11)
          {
            s_num += "-";
          }
        }
      }
      // On plain typing, if the rebuilt string has more separator segments than the typed text, a
      // separator was inserted and the caret must skip over it.
      if ((s_num != text) && (!löschengedrückt && !entfernengedrückt))
      {
        if (s_num.Split('.', '-').Length == text.Split('.', '-').Length)
        {
          zeichenhinzugefügt = false;
        }
        else
        {
          zeichenhinzugefügt = true;
        }
      }
      return s_num;
    }

    private void ScrollToEnd()
    {
      Select(Text.Length, 0);
      ScrollToCaret();
    }

    /// <summary>Setzt angegebene Farbe als normale Hintergrundfarbe.
    /// </summary>
    /// <param name="Farbe">Hintergrundfarbe</param>
    public void SetzeHintergrundFarbe(System.Drawing.Color Farbe)
    {
      // Storing the color as well makes LostFocus return to it instead of the previous color.
      ZweiteHintergrundFarbe = Farbe;
      this.BackColor = Farbe;
    }

    /// <summary>
    /// Stößt das <see cref="Control.Validating"/>-Event auf diesem Control an.
    /// </summary>
    /// <returns><b>false</b>, falls das <see cref="Control.Validating"/>-Event auf dem Control
    /// 'Abbruch' gesetzt hat, also <b>true</b>, falls die Aktualisierung übernommen werden kann.</returns>
    public virtual bool ValidateAndAcceptChanges()
    {
      // Calls OnValidating directly, so Validating handlers run without a focus change; any
      // handler that sets Cancel makes the result false.
      CancelEventArgs cea = new CancelEventArgs();
      OnValidating(cea);
      return !cea.Cancel;
    }

    #endregion


    private void dlg_FormClosed(object sender, FormClosedEventArgs e)
    {
      if (dlg != null)
      {
        // Disposing the dialog and clearing the field makes dlg_Weitersuchen do nothing and lets
        // OnSuchen create a fresh dialog.
        dlg.Dispose();
        dlg = null;
      }
    }

    private void dlg_Weitersuchen(object sender, EventArgs e)
    {
      if (dlg != null)
      {
        // Keeps the found text highlighted while the search dialog has the focus.
        this.HideSelection = false;
        // Existiert vorwärts ein Vorkommen des Suchtextes im Text?
        int i = Text.ToLower().IndexOf(dlg.SuchText.ToLower(), this.SelectionStart + this.SelectionLength);
        // The search is case-insensitive and starts just after the current selection, so repeated
        // calls step forward. When nothing more is found, the caret goes back to 0, so the next
        // call starts over from the top.
        if (i == -1)
        {
          this.SelectionStart = 0;
          this.SelectionLength = 0;
          this.ScrollToCaret();
          VerweisManager.SendeNachricht(Sprachtools.Translate("Keine weiteren Übereinstimmungen gefunden."));
          return;
        }
        this.SelectionStart = i;
        this.SelectionLength = dlg.SuchText.Length;
        this.ScrollToCaret();
      }
    }

    private void FireDirty(object sender, System.EventArgs e)
    {
      // A TextChanged that this method did not cause starts with cleared caret bookkeeping.
      if (!this.textgeändert)
      {
        this.selektionsindex = 0;
        this.zeichenhinzugefügt = false;
      }
      if (this.textgeändert)
      {
        textgeändert = false;
        int index = selektionsindex;
        // index nur anpassen, wenn nicht Entf gedrückt wurde
        if (!entfernengedrückt)
        {
          // Moves the caret one position further right when a separator was just added, or when
          // the caret sits right after the last '.' or '-' and the key was not Backspace. Delete
          // leaves the saved index as it is.
          if (zeichenhinzugefügt || ((index - 1 == Text.LastIndexOf(".") || index - 1 == Text.LastIndexOf("-")) && !löschengedrückt))
          {
            index++;
          }
          if (löschengedrückt)
          {
            // After Backspace, a caret at 3, 7 or 11 lands on a separator position and is moved
            // one step left, unless it is at the end of the text.
            if (index == 3 || index == 7 || index == 11)
            {
              if (index - 1 != Text.Length)
              {
                index--;
              }
            }
          }
        }
        this.SelectionStart = index;
        löschengedrückt = false;
        entfernengedrückt = false;
        return;
      }
      if (!Protected && FireDirtyOn && ContentChanged != null)
        ContentChanged(sender, e);
      if (!Protected && nitmodus && !string.IsNullOrEmpty(Text))
      {
        // aus dem Text eine NIT erstellen
        string s_num = NitZusammenstellen();
        // Writing Text here fires TextChanged again, and that nested call ends in the textgeändert
        // branch above. The new text is already formatted, so the cycle stops there.
        if (s_num != Text)
        {
          // TextChanged triggern --> die If-Bedingung wird nicht mehr erfüllt
          textgeändert = true;
          selektionsindex = SelectionStart;
          Text = s_num;
        }
      }
    }

    private void OnAllesMarkieren(object sender, EventArgs e)
    {
      Focus();
      SelectAll();
    }
    private void OnAusschneiden(object sender, EventArgs e)
    {
      Cut();
    }
    private void OnEinfügen(object sender, EventArgs e)
    {
      base.Paste();
    }
    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      ZephirDialogHelper.ProtectedHelperMessage(this);
    }
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // KeyValue is a key code, not the typed character; the typed character is checked again and
      // the input itself is suppressed in OnKeyPress, where Handled blocks the character.
      if (this.restrictedChars.Contains((char)e.KeyValue))
      {
        // Shows the warning as early as KeyDown; whether the character is actually blocked is
        // decided again in OnKeyPress.
        this.forbiddenCharTooltip.SetToolTip(this, Sprachtools.Translate("Dieses Zeichen ist für diese Textbox nicht erlaubt."));
        this.isForbiddenChar = true;
      }
      else
      {
        this.isForbiddenChar = false;
      }

      base.OnKeyDown(e);

      // Saves the text from before the deletion so that NitZusammenstellen can tell whether a
      // separator was removed; any other key clears both deletion flags.
      if (nitmodus && !string.IsNullOrEmpty(Text))
      {
        // Backspace-oder Entf-Taste?
        if (e.KeyValue == 8 || e.KeyValue == 46)
        {
          this.text = Text; // altenText mit dem aktuellen überschreiben
          löschengedrückt = e.KeyValue == 8; // 8 ist die Backspace-Taste
          entfernengedrückt = e.KeyValue == 46; // 46 ist die Entf-Taste
          return;
        }
        else
        {
          löschengedrückt = false;
          entfernengedrückt = false;
        }
      }
    }
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);
      if (nitmodus)
      {
        // Nur Zahlen zulassen und auch nur 12 Stellen
        if (!(char.IsDigit(e.KeyChar) ||		// zahl ?
              e.KeyChar == 8 ||                    // backspace -> delete one character ?
              e.KeyChar == 24 ||                   // Strg+X -> ausschneiden ?
              e.KeyChar == 3 ||                    // Strg+C -> copy it ?
              e.KeyChar == 22) ||                  // Strg+V -> paste it ?
              char.IsDigit(e.KeyChar) && Text.Replace(".", "").Replace("-", "").Length >= 12) // zahl aber auch grenze im Textblock
        {
          e.Handled = true;
        }
      }

      // alle Input verhindern, wenn das Zeichen verboten wurde
      this.isForbiddenChar = this.restrictedChars.Contains(e.KeyChar);
      if (this.isForbiddenChar)
      {
        this.forbiddenCharTooltip.SetToolTip(this, Sprachtools.Translate("Dieses Zeichen ist für diese Textbox nicht erlaubt."));
        e.Handled = true;
      }

      // Character code 1 is Ctrl+A; a read-only box selects everything by hand and swallows the
      // key.
      if (this.ReadOnly && e.KeyChar == 1)
      {
        this.SelectAll();
        e.Handled = true;
      }
    }
    private void OnKopieren(object sender, EventArgs e)
    {
      Copy();
    }
    private void OnLöschen(object sender, EventArgs e)
    {
      // Removes the selection by rebuilding Text, which raises TextChanged and therefore goes
      // through FireDirty.
      Text = Text.Remove(SelectionStart, SelectionLength);
    }

    private void OnRückgängig(object sender, EventArgs e)
    {
      Undo();
    }

    private void OnSignatur(object sender, EventArgs e)
    {
      MarkerEinfügen();
    }

    private void OnSuchen(object sender, EventArgs e)
    {
      // Closing an open dialog fires dlg_FormClosed, which disposes it before the replacement is
      // created.
      dlg?.Close();
      dlg = new SucheInTextDlg();
      dlg.FormClosed += new FormClosedEventHandler(dlg_FormClosed);
      // Making the dialog owned by the containing form keeps it above that form.
      this.FindForm().AddOwnedForm(dlg);
      dlg.SuchText = SelectedText;
      dlg.Show();
      // Placed directly above the text box in screen coordinates; the location is set after Show.
      dlg.Location = Parent.PointToScreen(new System.Drawing.Point(this.Location.X, this.Location.Y - dlg.Height));
      dlg.Weitersuchen += new EventHandler(dlg_Weitersuchen);
      // Moves the selection start to the beginning so the forward search in dlg_Weitersuchen
      // starts there.
      SelectionStart = 0;
    }
    private void OnTextbaustein(object sender, EventArgs e)
    {
      // Loads the text-module form from another assembly by type name. Only an OK result inserts
      // its RTF selection, converted to plain text, at the caret; the using block disposes the
      // form either way.
      using (Form TextBaustein =
          (Form)(ObjectSupport.ObjectLoader(Dlls.Forms_Basis_Text, "Textmodul" + '.' + "TextModulFormular", User.Current,
              true, User.Current.Sprache.ID)))
      {
        if (TextBaustein.ShowDialog(this) == DialogResult.OK)
        {
          int indexStart = SelectionStart;
          Text = Text.Insert(SelectionStart, RichTextConverter.ConvertRtfToText(((ITextbausteinSuchDialog)(object)TextBaustein).SelectedRtf));
          // Puts the caret back at the insertion point after Text was replaced.
          SelectionStart = indexStart;
          ScrollToCaret();
        }
      }
    }
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      // Builds the menu lazily and only once, since it is skipped when ContextMenu is already set.
      // Single-line boxes without extra items keep the default menu.
      if (base.Multiline || this.ZusatzMenuItems.Count>0)
      {
        if (ContextMenu == null)
        {
          ReloadContextMenu();
        }
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (EnableProcessCmdKey)
      {
        // Returning false leaves Delete to normal key processing, so OnKeyDown sees it and
        // Nitmodus can track deletions.
        if (!this.ReadOnly && keyData == Keys.Delete)
        {
          return false; // Siehe BZ 2017
        }

        // Ctrl+Q gets base handling but is always reported as handled.
        if (keyData == (Keys.Q | Keys.Control))
        {
          base.ProcessCmdKey(ref msg, keyData);
          return true;
        }

        // Multiline boxes skip the custom navigation, because they accept Tab and Return
        // themselves.
        if (!base.Multiline)
        {
          #region CommandKey-Behandlung der TxtBoxen

          if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.TantoKommaBackTab) || keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.BackTab))
          {
            GuiTools.Prev(this);
            return true;
          }
          if (!isScannerTextBox)
          {
            if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.TantoDotTab) || keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Tab))
            {
              if (TabForwardHandling)
              {
                GuiTools.Next(this);
                return true;
              }
              if (SucheBeginnenBeiEnter)
              {
                keyData = ZephirTastenBelegung.GetKey(ZephirKeyActions.FirstBtmButton);
              }
            }
          }
          #endregion
        }
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }
    private void ZephirTextBox_GotFocus(object sender, EventArgs e)
    {
      // Skipped for protected, scanner and advanced-search boxes, so those keep their own colors.
      if (!this.Protected && !isScannerTextBox && !isAdvSuche)
      {
        BackColor = ZephirColors.ZephirBackColor;
      }
    }

    private void ZephirTextBox_LostFocus(object sender, EventArgs e)
    {
      if (!Protected && !isScannerTextBox && !isAdvSuche)
      {
        try
        {
          // gesetzte Hintergrundfarbe wiederherstellen
          BackColor = ZweiteHintergrundFarbe;
        }
        catch (ArgumentException) { }
      }
    }

    private void ZephirTextBox_MultilineChanged(object sender, EventArgs e)
    {
      if (base.Multiline)
      {
        AcceptsReturn = true;
        AcceptsTab = true;
        ScrollBars = ScrollBars.Both;

        TabForwardHandling = false;

        // bei folgendem kümmern wir uns nicht darum falls der MaxLength schon von außen auf einen individuellen
        // Wert gesetzt wurde.
        if (MaxLength == MaxLength_SingleLine)
        {
          MaxLength = MaxLength_MultiLine;
        }
      }
      else
      {
        if (MaxLength == MaxLength_MultiLine)
        {
          MaxLength = MaxLength_SingleLine;
        }
      }
    }

    #region Designer-Funktionen
    /// <summary>
    /// Benutzte Ressourcen bereinigen.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The container owns forbiddenCharTooltip and disposes it with itself.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.forbiddenCharTooltip = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // forbiddenCharTooltip
      // 
      this.forbiddenCharTooltip.AutoPopDelay = 100000;
      this.forbiddenCharTooltip.InitialDelay = 0;
      this.forbiddenCharTooltip.ReshowDelay = 10000;
      // 
      // ZephirTextBox
      // 
      this.MultilineChanged += new System.EventHandler(this.ZephirTextBox_MultilineChanged);
      this.TextChanged += new System.EventHandler(this.FireDirty);
      this.GotFocus += new System.EventHandler(this.ZephirTextBox_GotFocus);
      this.LostFocus += new System.EventHandler(this.ZephirTextBox_LostFocus);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
