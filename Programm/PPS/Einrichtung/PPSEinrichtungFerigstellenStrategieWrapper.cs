/*
 * Pairs each automatic-completion strategy value with a translated display text, so the values can
 * be offered in a selection list. ToString supplies the shown text, and Strategie gives back the
 * underlying value once an entry is picked.
 */
using System.Collections.Generic;
using WindowsControlLibrary.Globalization;

namespace PPS.Einrichtung
{
    /// <summary>
    /// Strategie für das automatische Fertigstellen zur Anzeige
    /// </summary>
    public class PPSEinrichtungFerigstellenStrategieWrapper
    {
        private AutoFertistellenStrategie strategie;
        /// <summary>
        /// Unlike the strategy, the text stays publicly writable after construction, and ToString
        /// returns whatever it currently holds.
        /// </summary>
        public string text;

        public PPSEinrichtungFerigstellenStrategieWrapper(AutoFertistellenStrategie Strategie, string Text)
        {
            text = Text;
            strategie = Strategie;
        }

        public AutoFertistellenStrategie Strategie
        {
            get
            {
                return strategie;
            }
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// List order is display order. Each call builds four new wrappers and translates the
        /// labels at that moment. Entries from different calls are distinct objects that compare by
        /// reference.
        /// </summary>
        public static List<PPSEinrichtungFerigstellenStrategieWrapper> GetValues()
        {
            return new List<PPSEinrichtungFerigstellenStrategieWrapper>()
            {
                new PPSEinrichtungFerigstellenStrategieWrapper(AutoFertistellenStrategie.MANUELL, Sprachtools.Translate("Manuell")),
                new PPSEinrichtungFerigstellenStrategieWrapper(AutoFertistellenStrategie.GESAMT_GUTMENGE, Sprachtools.Translate("Gesamt- und Gutmenge")),
                new PPSEinrichtungFerigstellenStrategieWrapper(AutoFertistellenStrategie.GUTMENGE, Sprachtools.Translate("Gutmenge")),
                new PPSEinrichtungFerigstellenStrategieWrapper(AutoFertistellenStrategie.SOLLMENGE, Sprachtools.Translate("Sollmenge")),
            };
        }
    }
}
