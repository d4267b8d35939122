/*
 * A text box that deletes by character class on Ctrl+Backspace and, when its parent is an
 * ItemTextBox, turns pastes into item additions there instead of inserting text. Each time it
 * becomes visible it passes PlatzhalterText to SetPlaceholder.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary.Misc;

namespace Forms._BaseControls.TextBox
{
    public class TextBoxEx : System.Windows.Forms.TextBox
    {
        private char[] unterbrechungsChars = { '.', '?', '!', '"', '-', ',', '+', '_', ':', ';', '@', '>', '<', '*' };
        private string platzhalterTex = string.Empty;

        public TextBoxEx()
        {
            // With no current user the constructor returns early, so AutoSize keeps its default
            // and the VisibleChanged placeholder handler is never attached.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;
            AutoSize = false;
            VisibleChanged += (s, e) => { if (Visible) this.SetPlaceholder(PlatzhalterText); };
        }
        public string PlatzhalterText { get { return platzhalterTex; } set { platzhalterTex = value; } }

        private enum DeleteState
        {
            Whitespaces,
            BreakingChars,
            Alphanumeric
        }
        /// <summary>
        /// Lädt den Char eine Zeichen vor ZeichenPosition
        /// Falls ZeichenPositoin 0 ist, wird null zurückgebeben.
        /// </summary>
        /// <param name="ZeichenPosition"></param>
        /// <returns></returns>
        private char? LadeCharVorZeichen(int ZeichenPosition)
        {
            if (ZeichenPosition == 0)
                return null;
            return Text[ZeichenPosition - 1];
        }
        /// <summary>
        /// Löscht walkend nach Zeichentyp (Leerzeichen, alphanumerisch, Satzzeichen).
        /// Ändert nicht das Verhalten von Backspace und Del
        /// </summary>
        private void StrgRücktaste()
        {
            if (String.IsNullOrEmpty(Text))
                return;
            if (this.SelectionStart == 0)
                return;

            int aktuellerPunkt = this.SelectionStart;
            char? charVorZeichen = LadeCharVorZeichen(aktuellerPunkt);

            DeleteState deleteState;
            // Value cannot be null here because the SelectionStart == 0 case returned above. The
            // class of the character before the caret decides what the loop below may swallow.
            if (char.IsLetterOrDigit(charVorZeichen.Value))
                deleteState = DeleteState.Alphanumeric;
            else if (char.IsWhiteSpace(charVorZeichen.Value))
                deleteState = DeleteState.Whitespaces;
            else if (unterbrechungsChars.Contains(charVorZeichen.Value))
                deleteState = DeleteState.BreakingChars;
            else
                deleteState = DeleteState.Alphanumeric;

            string betrachteterText = Text;
            bool invalid = true;
            // Walks aktuellerPunkt left while the preceding character still belongs to the chosen
            // class, stopping at position 0. Example: "foo bar" with the caret at 7 is
            // Alphanumeric, steps back over r, a, b and stops at 4 because ' ' is not a letter.
            while (invalid)
            {
                if (betrachteterText.Length == 0)
                    break;

                charVorZeichen = LadeCharVorZeichen(aktuellerPunkt);
                if (charVorZeichen.HasValue == false)
                    break;

                if ((deleteState == DeleteState.Alphanumeric && char.IsLetterOrDigit(charVorZeichen.Value))
                    || (deleteState == DeleteState.Whitespaces && char.IsWhiteSpace(charVorZeichen.Value))
                    || (deleteState == DeleteState.BreakingChars && unterbrechungsChars.Contains(charVorZeichen.Value)))
                {
                    aktuellerPunkt -= 1;
                }
                else
                    invalid = false;
            }
            // Removes everything from aktuellerPunkt up to the original caret, any selection
            // length is ignored; "foo bar" becomes "foo ". Assigning Text resets the caret, so it
            // is put back at the cut point.
            betrachteterText = betrachteterText.Remove(aktuellerPunkt, this.SelectionStart - aktuellerPunkt);
            Text = betrachteterText;
            this.SelectionStart = aktuellerPunkt;
        }
        #region Events

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Control && e.KeyCode == Keys.Back)
            {
                StrgRücktaste();
                // Stops the key's character from being handled afterwards, so the normal
                // one-character backspace does not run on top of the word deletion.
                e.SuppressKeyPress = true;
            }
        }
        protected override void WndProc(ref Message m)
        {
            const int WM_PASTE = 770;

            if (m.Msg == WM_PASTE)
            {
                // Clipboard text is split on ';' and line breaks and handed to AddItemsBatch,
                // which validates and deduplicates each entry.
                if (Parent is ItemTextBox parent)
                {
                    var text = Clipboard.GetText();
                    if (!string.IsNullOrEmpty(text))
                    {
                        var items = text
                            .Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(i => i.Trim());

                        parent.AddItemsBatch(items);
                    }
                    // The paste message is swallowed even for an empty clipboard, so raw text
                    // never lands in this box while it sits inside an ItemTextBox.
                    return;
                }
            }

            base.WndProc(ref m);
        }
        #endregion
    }
}
