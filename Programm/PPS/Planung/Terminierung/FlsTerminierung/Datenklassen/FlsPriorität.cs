/*
 * Builds the priority list from the FlsPrioritäten setting, a semicolon-separated text of
 * "number:label" entries, as a dictionary keyed by number that always contains priority 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PPS.Einrichtung;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    public class FlsPriorität
    {
        public FlsPriorität(int Priorität, string Bezeichnung)
        {
            this.Priorität = Priorität;
            this.Bezeichnung = Bezeichnung;
        }

        public int Priorität { get; }

        public string Bezeichnung { get; }

        /// <summary>Lädt alle Prioritäten aus der Einrichtung, ermittelt werden Id und Bezeichnung der Prioritäten.</summary>
        public static Dictionary<int, FlsPriorität> LoadAllFromEinrichtung()
        {
            Dictionary<int, FlsPriorität> PropInfo = new Dictionary<int, FlsPriorität>();

            foreach (var PriSplitItem in (PPSEinrichtung.GetEinrichtung().FlsPrioritäten ?? String.Empty).Split(';'))
            {
                // Splitting into at most two parts keeps colons inside the label. Entries with a
                // non-integer number are skipped, a repeated number keeps its first label, and an
                // entry without a colon gets an empty label; "1:Hoch;2:Niedrig" yields 1, 2 and
                // the added 0.
                string[] PriSplit = PriSplitItem.Split(new[] { ':' }, 2);
                if (Int32.TryParse(PriSplit[0], out int PriInt) && !PropInfo.ContainsKey(PriInt))
                {
                    var pri = new FlsPriorität(PriInt, PriSplit.Skip(1).SingleOrDefault() ?? String.Empty);
                    PropInfo.Add(pri.Priorität, pri);
                }
            }

            // Priority 0 is only added with the translated label "Standard" when the setting does
            // not define it.
            if (!PropInfo.ContainsKey(0))
            {
                PropInfo.Add(0, new FlsPriorität(0, Sprachtools.Translate("Standard")));
            }

            return PropInfo;
        }
    }
}
