/*
 * Converts between plain text and RTF strings, and reads or rewrites the font and color tables
 * inside RTF. Conversions that need real RTF parsing or generation go through UseRichTextBox. It
 * keeps one hidden RichTextBox per managed thread in a shared ConcurrentDictionary and passes it
 * to a callback, and each callback loads its input into that box before reading the result back.
 * The table helpers do not use the box; they work with regular expressions directly on the RTF
 * string. EmptyRtf caches the output of ConvertTextToRtf for an empty string the first time it is
 * read.
 */
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.ZephirEinrichtung;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Misc
{
    public static class RichTextConverter
    {
        /// <summary>
        /// Matches an RTF \fcharset control word together with its number, e.g. \fcharset0.
        /// </summary>
        private static readonly Regex fCharsetRegex = new Regex(@"\\fcharset\d+");

        /// <summary>
        /// Keyed by ManagedThreadId so each thread reuses its own box. Entries are created lazily
        /// in UseRichTextBox and are dropped when the stored box belongs to another thread.
        /// </summary>
        private static ConcurrentDictionary<int, RichTextBox> richTextBoxen = new ConcurrentDictionary<int, RichTextBox>();

        #region Font-Standards

        /// <summary>
        /// Backing field for EmptyRtf; it stays null until the first read.
        /// </summary>
        private static string emtpyRtf = null;

        /// <summary>
        /// These two names are never reported as unknown by TextPossesUnknownFont.
        /// </summary>
        public static string SchriftartSegoeUIEmoji = "Segoe UI Emoji";
        public static string SchriftartSegoeUISymbol = "Segoe UI Symbol";
        public static string UnzulässigeSchriftart = "Cambria Math";

        /// <summary>
        /// ConvertTextToRtf is called without a preset, so the cached result uses the ArtikelTexte
        /// font and color.
        /// </summary>
        public static string EmptyRtf => emtpyRtf ?? (emtpyRtf = ConvertTextToRtf(string.Empty));

        #endregion

        static RichTextConverter()
        {
            // Clears the per-thread box cache when the type is first initialized.
            richTextBoxen.Clear();
        }

        #region Hilfsroutinen

        // ReSharper disable once RedundantAssignment
        private static T UseRichTextBox<T>(Func<RichTextBox, T> Func)
        {
            return InvokeHelper.InvokeIfRequired_OBSOLETE(null, () =>
            {
                // The id is read inside the callback, so it belongs to the thread the body
                // actually runs on.
                int tid = Thread.CurrentThread.ManagedThreadId;
                if (richTextBoxen.TryGetValue(tid, out var rtb))
                {
                    // A box whose handle was created on another thread reports InvokeRequired. It
                    // is removed from the cache, and the recursive call then takes the else branch
                    // and builds a fresh box for this thread.
                    if (rtb.InvokeRequired)
                    {
                        richTextBoxen.TryRemove(tid, out var erg);
                        return UseRichTextBox<T>(Func);
                    }
                }
                else
                {
                    rtb = new RichTextBox();
                    // CreateControl forces creation of the handle, so Rtf and Text conversions
                    // work on a box that is never shown.
                    rtb.CreateControl();
                    // GetOrAdd returns whichever box ends up stored for this id, so the callback
                    // always works on the cached instance.
                    rtb = richTextBoxen.GetOrAdd(tid, rtb);
                }

                return Func(rtb);
            }, false);
        }

        /// <summary>
        /// Der Labeler liefert Bulletliste Formatierungen in \'B7\tab
        /// Damit die Datei in Word angezeigt werden kann, muss diese in \'20\'B7\tab gewandelt werden.
        /// </summary>
        /// <param name="RTF"></param>
        /// <returns></returns>
        public static string BulletKorrektur(string RTF)
        {
            if (string.IsNullOrEmpty(RTF)) { return RTF; }
            // Every pntext group is renamed to listtext before the bullet sequence is widened.
            return RTF.Replace("{\\pntext", "{\\listtext").Replace("\\'B7\\tab", "\\'20\\'B7\\tab");
        }

        public static string ClearRtf(string S)
        {
            // Removes every \ansicpg1252 code page word, then trims whitespace. Null input yields
            // null.
            return S?.Replace("\\ansicpg1252", string.Empty).Trim();
        }

        public static string ColorsToColortable(List<Color> Farben)
        {
            if (Farben == null) { throw new NullReferenceException("colors war NULL"); }
            // An empty list gets black added to it, which changes the caller's list and guarantees
            // at least one entry.
            if (Farben.Count == 0) { Farben.Add(Color.Black); }
            StringBuilder sb = new StringBuilder();
            // The semicolon after colortbl writes an empty first entry, so the listed colors start
            // at index 1; e.g. [Red] gives {\colortbl;\red255\green0\blue0;}.
            sb.Append("{\\colortbl;");
            foreach (var farbe in Farben)
            {
                sb.AppendFormat("\\red{0}\\green{1}\\blue{2};", farbe.R, farbe.G, farbe.B);
            }
            sb.Append("}");
            return sb.ToString();
        }

        public static string ConcatRtf(this string RTF1, string RTF2, Font Font = null, int? CursorIndex = null)
        {
            // If either side is null, the other is returned as is with no box round trip; if both
            // are null, the result is null.
            if (RTF1 == null) { return RTF2; }
            if (RTF2 == null) { return RTF1; }

            return UseRichTextBox(RichTextBox =>
            {
                RichTextBox.Rtf = RTF1;
                if (Font != null) { RichTextBox.Font = Font; }

                // Without CursorIndex, the insertion point is the end of the plain text, so RTF2
                // is appended.
                RichTextBox.SelectionStart = CursorIndex ?? RichTextBox.Text.Length;
                try
                {
                    // Assigning SelectedRtf throws ArgumentException when RTF2 is not valid RTF.
                    RichTextBox.SelectedRtf = RTF2;
                }
                catch (ArgumentException)
                {
                    // The current RTF is saved first, because ConvertTextToRtf reuses this same
                    // per-thread box and clears it.
                    string bisher = RichTextBox.Rtf;
                    string temp = ConvertTextToRtf(RTF2);
                    RichTextBox.Rtf = bisher + temp;
                }

                // When a font was given, the last newline character still in the text is deleted.
                if (Font != null) { int pos = RichTextBox.Text.LastIndexOf('\n'); if (pos >= 0) { RichTextBox.Select(pos, 1); RichTextBox.SelectedText = ""; } }
                return RichTextBox.Rtf;
            });
        }

        /// <summary>
        /// Stellt in den Text im RTF-Format als Plaintext dar. Wenn der übergebene Text kein RTF-Text ist, wird er unverändert zurückgeliefert.
        /// </summary>
        /// <param name="RTF"></param>
        /// <returns></returns>
        public static string ConvertRtfToText(string RTF)
        {
            if (string.IsNullOrEmpty(RTF)) { return ""; }
            if (!IsRichText(RTF)) { return RTF; }
            var erg = RTF.StartsWith(@"{\rtf", StringComparison.Ordinal)
                ? UseRichTextBox(RichTextBox =>
                {
                    RichTextBox.Rtf = RTF;
                    return RichTextBox.Text;
                })
                : RTF;
            // Carriage returns are removed first and each \n then becomes \r\n, so existing \r\n
            // pairs are not doubled.
            return erg.Replace("\r", "").Replace("\n", "\r\n");
        }

        public static string ConvertTextToRtf(string Text, SchriftartVoreinstellungen FontVorgabe = null)
        {
            // A null preset falls back to ArtikelTexte.
            FontVorgabe = FontVorgabe ?? SchriftartVoreinstellungen.ArtikelTexte;
            return UseRichTextBox(RichTextBox =>
                                      {
                                          // The box is cleared, then color and font are set, and
                                          // only then the text; this order lets the generated RTF
                                          // carry the preset's color and font.
                                          RichTextBox.Clear();
                                          RichTextBox.ForeColor = FontVorgabe.SchriftFarbe;
                                          RichTextBox.Font = FontVorgabe.Font;
                                          RichTextBox.Text = Text;
                                          return RichTextBox.Rtf;
                                      });
        }

        /// <summary>
        /// Wendet Rtf-codierung auf Text an, Irgendwelche vorhanden Formatierungen werden ignoriert.
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        public static string ConvertTextToRtfNoMarkup(string Text)
        {
            //Damit die Texteingabe nicht durch die Formatierungszeichen verringert wird.
            var secureWord = "Jk347sM30L4jd2394s32v";
            // The text is wrapped in a marker string on both sides. After conversion, the first
            // and last marker positions cut out only the escaped body, dropping the RTF header,
            // the font and color tables and the closing group.
            string erg = ConvertTextToRtf(secureWord + Text + secureWord);
            int start = erg.IndexOf(secureWord);
            int ende = erg.LastIndexOf(secureWord);
            return erg.Substring(start + secureWord.Length, ende - start - secureWord.Length);
        }

        /// <summary>
        /// Stellt in den Text im RTF-Format, wenn er noch nicht im RTF-Format ist.
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        public static string ConvertToRtfIfNot(string Text)
        {
            // Null input becomes the RTF of an empty string rather than null.
            return IsRichText(Text) ? Text : ConvertTextToRtf(Text ?? string.Empty);
        }

        public static string ConvertToRTFIfNotundSetSchriftartAlsBelegTexteZeile(string Text)
        {
            // Null or empty input returns the cached EmptyRtf.
            if (string.IsNullOrEmpty(Text)) { return EmptyRtf; }
            return UseRichTextBox(RichTextBox =>
                                      {
                                          if (IsRichText(Text)) { RichTextBox.Rtf = Text; } else { RichTextBox.Text = Text; }
                                          // Setting Font on a RichTextBox applies to the whole
                                          // content, so any per-run fonts are replaced by the
                                          // BelegTextzeilen family and size in regular style.
                                          RichTextBox.Font = new Font(SchriftartVoreinstellungen.BelegTextzeilen.Font.FontFamily,
                                                                      SchriftartVoreinstellungen.BelegTextzeilen.Font.SizeInPoints,
                                                                      FontStyle.Regular,
                                                                      GraphicsUnit.Point, 0);
                                          return RichTextBox.Rtf;
                                      });
        }

        /// <summary>
        /// Macht im RTF-Format aus einem Text einen Plantext
        /// </summary>
        /// <param name="RTF"></param>
        /// <returns></returns>
        public static string ConvertToTextIfNot(string RTF)
        {
            if (RTF == null || RTF.Length == 0) { return ""; }
            return IsRichText(RTF) ? ConvertRtfToText(RTF) : RTF;
        }

        public static string DeleteFontsFromFonttable(string Fonttable, IEnumerable<string> FontsToDelete)
        {
            if (Fonttable.IndexOf(@"{\fonttbl") < 0) { throw new FormatException("string beinhaltet keine Fonttabelle"); }
            // The lazy .*? stops at the first space after the font number, and group 1 captures
            // the name up to the semicolon; e.g. {\f1\fswiss\fcharset0 Name;} gives Name.
            Regex fontreg = new Regex(@"{\\f[0-9]+.*? (.*?);}");

            StringBuilder sb = new StringBuilder();
            sb.Append(@"{\fonttbl");
            foreach (Match match in fontreg.Matches(Fonttable))
            {
                //Wenn eine Schriftart von der Liste gelöscht werden soll, wird sie übersprungen.
                string fontname = match.Groups[1].Value;
                // Entries with an empty name or a name in FontsToDelete are skipped. Kept entries
                // are copied verbatim, so their \f numbers are not renumbered.
                if (!string.IsNullOrEmpty(match.Groups[1].Value) && !FontsToDelete.Contains(fontname)) { sb.Append(match.Value); }
            }
            sb.Append("}");
            return sb.ToString();
        }

        public static IEnumerable<string> ExtractFontnamesFromFonttable(string Fonttable)
        {
            if (Fonttable.IndexOf(@"{\fonttbl") < 0) { throw new FormatException("string beinhaltet keine Fonttabelle"); }
            List<string> fonts = new List<string>();
            // The first lazy match starts at the fonttbl brace and ends after the first entry, so
            // that entry is still found. Each name is taken from after the first space up to the
            // first semicolon; e.g. {\f0\fnil Name;} gives Name.
            MatchCollection erg = Regex.Matches(Fonttable, @"\{.*?\}");
            for (int i = 0; i < erg.Count; i++)
            {
                Match id = erg[i];
                int start = id.Value.IndexOf(" ");
                int ende = id.Value.IndexOf(";");
                // A group without a space or a semicolon makes Substring throw.
                string fontname = id.Value.Substring(start + 1, ende - start - 1);
                fonts.Add(fontname);
            }
            return fonts;
        }

        /// <summary>
        /// Liefert eine Schriftart-Liste mit allen im RTF-Text vorkommenden Schriftarten.
        /// </summary>
        /// <param name="RTF"></param>
        /// <returns></returns>
        public static IEnumerable<string> ExtractFontnamesFromRtf(string RTF)
        {
            // Names come from distinct Font objects, so a family used in several sizes or styles
            // appears once per Font.
            return ExtractFontsFromRtf(RTF).Select(s => s.Name);
        }

        /// <summary>
        /// Liefert eine Schriftart-Liste mit allen im RTF-Text vorkommenden Schriftarten.
        /// </summary>
        public static ICollection<Font> ExtractFontsFromRtf(string RTF)
        {
            return UseRichTextBox(RichTextBox =>
                                      {
                                          RichTextBox.Rtf = RTF;
                                          ICollection<Font> fonts = new HashSet<Font>();
                                          // Placing the caret at each character index reads the
                                          // font at that position. The HashSet keeps one entry per
                                          // equal Font, and the work grows with the text length.
                                          for (var i = 0; i < RichTextBox.TextLength; i++)
                                          {
                                              RichTextBox.SelectionStart = i;
                                              fonts.Add(RichTextBox.SelectionFont);
                                          }
                                          return fonts;
                                      });
        }

        public static string GetFonttable(string RTF)
        {
            if (!IsRichText(RTF)) { throw new FormatException("Text war nicht im RTF-Format"); }
            if (RTF.IndexOf(@"{\fonttbl") < 0) { throw new FormatException("string beinhaltet keine Fonttabelle"); }
            // The lazy match ends at the first }} pair, which is the end of the last font entry
            // plus the table's closing brace.
            return Regex.Match(RTF, @"\{\\fonttbl.*?\}\}").Value;
        }

        /// <summary>
        /// Ersetzt die Schriftablle im Text und liefert den neuen Text.
        /// </summary>
        public static string ReplaceFonttable(string RTF, string NewFonttable)
        {
            if (!IsRichText(RTF)) { throw new FormatException("RTF beinhaltet keine Fonttabelle"); }
            if (NewFonttable.IndexOf(@"{\fonttbl") < 0) { throw new FormatException("NewFonttable beinhaltet keine Fonttabelle"); }
            // Every match is replaced, using the same }} end rule as GetFonttable.
            return Regex.Replace(RTF, @"\{\\fonttbl.*?\}\}", NewFonttable);
        }

        /// <summary>
        /// Liefert zum Text die Colortabelle
        /// </summary>
        public static string GetColortable(string RTF)
        {
            if (!IsRichText(RTF)) { throw new FormatException("Text war nicht im RTF-Format"); }
            if (RTF.IndexOf(@"{\colortbl") < 0) { throw new FormatException("string beinhaltet keine Color-Tabelle"); }
            // The match ends at the first closing brace, which closes the color table because its
            // entries contain no braces.
            return Regex.Match(RTF, @"\{\\colortbl.*?\}").Value;
        }

        public static List<Color> GetColors(string RTF)
        {
            if (!IsRichText(RTF)) { throw new FormatException("Text war nicht im RTF-Format"); }
            if (RTF.IndexOf(@"{\colortbl") < 0) { throw new FormatException("string beinhaltet keine Color-Tabelle"); }

            string h1 = Regex.Match(RTF, @"\{\\colortbl.*?\}").Value;
            // Spaces and the leading empty entry are stripped, and the trailing ;} is removed so
            // that the split yields no empty last piece.
            h1 = h1.Replace(" ", "").Replace(@"{\colortbl;", "").Replace(@";}", "");

            List<Color> erg = new List<Color>();
            foreach (string s in h1.Split(';'))
            {
                // The first three numbers of each entry are read as red, green and blue; e.g.
                // \red10\green20\blue30 gives 10, 20, 30 with full alpha.
                MatchCollection mc = Regex.Matches(s, @"\d{1,3}");
                int red = Convert.ToInt32(mc[0].Value);
                int green = Convert.ToInt32(mc[1].Value);
                int blue = Convert.ToInt32(mc[2].Value);

                erg.Add(Color.FromArgb(255, red, green, blue));
            }
            return erg;
        }

        /// <summary>
        /// Liefert True, wenn der Text im RTF_Format ist.
        /// </summary>
        public static bool IsRichText(string S)
        {
            // ReSharper disable once UseStringComparisonOteOrdinalIgnoreCase
            return S != null && S.ToLower(CultureInfo.InvariantCulture).StartsWith(@"{\rtf");
        }

        /// <summary>
        /// Ersetzt die Colortabelle im Text und liefert den neuen Text.
        /// </summary>
        public static string ReplaceColortable(string RTF, string NewColortable)
        {
            if (!IsRichText(RTF)) { throw new FormatException("Text war nicht im RTF-Format"); }
            // Only the prefix of the new table is checked. The pattern replaces each {\colortbl
            // group up to its first closing brace.
            if (!NewColortable.StartsWith(@"{\colortbl")) { throw new FormatException("newColortable war NULL"); }
            return Regex.Replace(RTF, @"{\\colortbl.*?}", NewColortable);
        }

        public static UnknownFontObjekt TextPossesUnknownFont(IEnumerable<string> Fonts, ICollection<string> LAF)
        {
            UnknownFontObjekt ufo = new UnknownFontObjekt();
            ufo.UnbekannteFonts = new List<string>();

            // Each allowed name is also accepted with a " Greek" suffix, e.g. Name adds Name
            // Greek. Names that already end in Greek are not extended.
            List<string> gr = new List<string>(LAF);
            foreach (string erglaf in LAF)
            {
                if (!erglaf.EndsWith("Greek"))
                {
                    gr.Add(erglaf + " Greek");
                }
            }

            foreach (var font in Fonts)
            {
                // The comparison is exact and case-sensitive. A duplicate in Fonts is reported as
                // often as it occurs.
                if (font != SchriftartSegoeUISymbol
                    && font != SchriftartSegoeUIEmoji
                    && !gr.Contains(font))
                {
                    ufo.UnbekannteFonts.Add(font);
                }
            }
            return ufo;
        }

        /// <summary>
        /// Kürzt eine RTF-Text auf einen einzelnen paragraph. Dem paragraph wird - falls es mehrere gibt - ein Pfeil vorangestellt.
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        public static string VorschauText(string Text)
        {
            if (string.IsNullOrEmpty(Text)) { return ""; }

            var txt = IsRichText(Text) ? ConvertRtfToText(Text) : Text;

            if (txt == null) { return ""; }

            // A text made of a single space gets the arrow marker directly.
            if (txt == " ") { return "▼ "; }
            var anz = 0;
            // Splitting on \r and \n separately turns \r\n into an empty piece, which the blank
            // check below skips.
            var ts = txt.Split(new[] { '\r', '\n' });
            var erg = "";
            foreach (string t in ts)
            {
                if (t.Trim() == "") { continue; }

                anz++;
                // The first non-blank line is kept. A second one adds the arrow prefix and stops
                // the loop; e.g. "a\r\n\r\nb" gives "▼ a" and "a" gives "a". An all-blank text
                // yields "".
                if (anz == 1)
                {
                    erg = t;
                }
                else
                {
                    erg = "▼ " + erg;
                    break;
                }
            }
            return erg;
        }

        #endregion
    }
}
