/*
 * Static helpers that turn parsed GAEB XML data into program values. One joins paragraph spans
 * into description text, one checks whether a tax key wrapper holds any key, and one maps a unit
 * symbol to a WaWiEinheit. When a symbol is unknown, the last helper asks the user for a unit and
 * stores the answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using Daten.Einheiten;
using WaWi.Belege.GAEB;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace Daten.Wawi.Belege.GAEB
{
    public static class GaebXmlUtil
    {
        #region GaebXml

        /// <summary>
        /// Joins the span texts of each paragraph and ends the paragraph with CRLF. Spans whose
        /// Style contains exactly "text-decoration:line-through" are left out, and paragraphs with
        /// no remaining span add nothing. Null or empty texts are first set to a single space
        /// inside the caller's span objects, so the input is changed and an empty span still yields
        /// a space.
        /// </summary>
        public static string LeseBeschreibungAus(List<P> PTags)
        {
            try
            {
                StringBuilder beschreibung = new StringBuilder();
                foreach (P p in PTags)
                {
                    var textliste = p.Spans;
                    foreach (var t in textliste)
                    {
                        if (string.IsNullOrEmpty(t.Text))
                        {
                            t.Text = " ";
                        }
                    }
                    List<string> texte = textliste.Where((Span s) => s.Style == null || !s.Style.Contains("text-decoration:line-through")).Select((Span s) => s.Text).ToList();
                    if (texte.Count == 0)
                    {
                        continue;
                    }

                    beschreibung.Append(string.Join("", texte));
                    beschreibung.Append("\r\n");
                }
                return beschreibung.ToString();
            }
            catch (System.Exception ex)
            {

                // Rethrows with the original stack trace kept. The return after it exists only
                // because C# flow analysis does not treat Throw as leaving the method.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }

            return "";
        }
        #region Steuerschlüssel
        /// <summary>
        /// Returns true when every slot is null, including when Length is 0, and false at the first
        /// non-null entry.
        /// </summary>
        public static bool IstJederSteuerschlüsselLeer(Steuerschlüsselwrapper Wrapper)
        {
            for (int i = 0; i < Wrapper.Length; i++)
            {
                if (!(Wrapper[i] is null))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion Steuerschlüssel
        #region Einheit
        public static WaWiEinheit SuchePassendeEinheit(string Einheitenzeichen)
        {
            WaWiEinheit einheit = string.IsNullOrEmpty(Einheitenzeichen) ? WaWiEinheit.LeereEinheit : new WaWiEinheit(EinheitenZusatzKürzel.SucheEinheitVonAbkürzung(Einheitenzeichen, true));
            // A null or empty symbol gives the empty unit without a lookup.
            if (string.IsNullOrEmpty(Einheitenzeichen))
            {
                einheit = WaWiEinheit.LeereEinheit;
            }
            else
            {
                Einheit tempEinheit = EinheitenZusatzKürzel.SucheEinheitVonAbkürzung(Einheitenzeichen, true);
                // For an unknown symbol, the user is told and asked to pick a unit. A picked unit
                // is saved with the symbol as a new additional abbreviation and added to that
                // unit's list, so the next lookup of the symbol succeeds without asking.
                if (tempEinheit is null)
                {
                    global::Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Einheit {0} wurde nicht gefunden. Bitte wählen Sie eine Einheit aus.", Einheitenzeichen), Sprachtools.Translate("Fehlende Einheit"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tempEinheit = VerweisManager.Instanz.ShowEinheitenAuswahlDialog();
                    if (!(tempEinheit is null))
                    {
                        var zusatzkürzel = new EinheitenZusatzKürzel();
                        zusatzkürzel.Einheit = tempEinheit;
                        zusatzkürzel.Einheitenzeichen = Einheitenzeichen;
                        zusatzkürzel.Save();
                        tempEinheit.EinheitenZusatzKürzels.Add(zusatzkürzel);
                    }
                }
                einheit = new WaWiEinheit(tempEinheit);
            }
            return einheit;
        }
        #endregion
        #endregion GaebXml
    }
}
