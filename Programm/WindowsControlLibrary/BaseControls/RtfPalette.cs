/*
 * Shows a small tool window with six buttons that change the formatting of the current selection
 * in a FenvitoRichTextBox. The constructor lays out the buttons through Knopf, and each click goes
 * to Stil, Größe or Farbe. Those methods read rtb when the click happens, so assigning
 * RichtextboxPalette moves the palette to another box without rebuilding it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls {
  /// <summary>
  /// Formatierungspalette zu einem FenvitoRichTextBox (Kontextmenü "Palette", Strg+P): fett, kursiv,
  /// unterstrichen, Schrift größer/kleiner und Textfarbe für die Markierung des Textfelds.
  /// </summary>
  public class RtfPalette : Form {
    private FenvitoRichTextBox rtb;

    /// <summary>Das Textfeld, auf das die Palette wirkt (mehrsprachige Texte wechseln es mit dem Reiter).</summary>
    public FenvitoRichTextBox RichtextboxPalette {
      get => rtb;
      set => rtb = value;
    }

    public RtfPalette(FenvitoRichTextBox RichTextBox) {
      rtb = RichTextBox;
      Text = Sprachtools.Translate("Palette");
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      // Six buttons of 28 px placed 30 px apart, plus a 2 px margin on both sides: 6 * 30 + 4 =
      // 184.
      ClientSize = new Size(6 * 30 + 4, 32);
      Knopf(0, "F", FontStyle.Bold, (s, e) => Stil(FontStyle.Bold));
      Knopf(1, "K", FontStyle.Italic, (s, e) => Stil(FontStyle.Italic));
      Knopf(2, "U", FontStyle.Underline, (s, e) => Stil(FontStyle.Underline));
      Knopf(3, "A+", FontStyle.Regular, (s, e) => Größe(1));
      Knopf(4, "A-", FontStyle.Regular, (s, e) => Größe(-1));
      Knopf(5, "■", FontStyle.Regular, (s, e) => Farbe());
    }

    private void Knopf(int Nr, string Beschriftung, FontStyle Stil, EventHandler Klick) {
      // The button at index Nr starts at x = 2 + Nr * 30, so index 5 covers 152 to 180. The label
      // font takes the form's font with the given style, so each button shows its own effect.
      var b = new Button { Text = Beschriftung, Bounds = new Rectangle(2 + Nr * 30, 2, 28, 28), Font = new Font(Font, Stil), TabStop = false };
      b.Click += Klick;
      Controls.Add(b);
    }

    /// <summary>
    /// SelectionFont is null when the selection mixes fonts, so style and size changes are skipped
    /// in that case as well as on a disposed or read-only box.
    /// </summary>
    private bool Gesperrt => rtb.IsDisposed || rtb.ReadOnly || rtb.SelectionFont == null;

    /// <summary>Schaltet den Schriftstil der Markierung um.</summary>
    private void Stil(FontStyle Stil) {
      if (Gesperrt) return;
      Font f = rtb.SelectionFont;
      // XOR toggles only the requested flag and keeps the others, e.g. Bold|Italic ^ Bold gives
      // Italic.
      rtb.SelectionFont = new Font(f, f.Style ^ Stil);
    }

    private void Größe(float Schritt) {
      if (Gesperrt) return;
      Font f = rtb.SelectionFont;
      // The size is never below 1 point: 1.5 minus 1 gives 1. Family and style are kept.
      rtb.SelectionFont = new Font(f.FontFamily, Math.Max(1, f.Size + Schritt), f.Style);
    }

    private void Farbe() {
      // Unlike Gesperrt, this does not check SelectionFont, so a colour can be applied to a
      // selection with mixed fonts.
      if (rtb.IsDisposed || rtb.ReadOnly) return;
      using (var dlg = new ColorDialog { Color = rtb.SelectionColor }) {
        if (dlg.ShowDialog(this) == DialogResult.OK)
          rtb.SelectionColor = dlg.Color;
      }
    }
  }
}
