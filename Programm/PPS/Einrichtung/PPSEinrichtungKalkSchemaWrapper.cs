/*
 * Pairs each calculation schema value with its label from
 * PPSEinrichtung.KalkulationsSchemaBezeichnung, so schemas can fill a selection list whose items
 * show the label through ToString and return the schema through Schema. The private constructor
 * makes GetValues the only source of wrappers, and each call to it builds eight entries.
 */
using System.Collections.Generic;

namespace PPS.Einrichtung
{
    /// <summary>
    /// Kalkulationsschema zur Anzeige
    /// </summary>
    public class PPSEinrichtungKalkSchemaWrapper
    {
        private PPSEinrichtungKalkSchema schema;
        private string text;

        /// <summary>
        /// Private, so wrappers exist only for the schema values that GetValues lists.
        /// </summary>
        private PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema Schema, string Text)
        {
            text = Text;
            schema = Schema;
        }

        public PPSEinrichtungKalkSchema Schema
        {
            get
            {
                return schema;
            }
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// The order below is the order shown. A schema value left out here cannot be picked
        /// through these wrappers. Labels are fetched anew on every call, and the returned wrappers
        /// are new objects that compare by reference, not by schema.
        /// </summary>
        public static List<PPSEinrichtungKalkSchemaWrapper> GetValues()
        {
            return new List<PPSEinrichtungKalkSchemaWrapper>()
            {
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.EKP, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.EKP)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.EKPManuell, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.EKPManuell)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.EKPDurchschnitt, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.EKPDurchschnitt)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.FesterAnbieter, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.FesterAnbieter)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.BilligsterAnbieter, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.BilligsterAnbieter)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.Hauptlieferant, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.Hauptlieferant)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.Lagerdurchschnitt, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.Lagerdurchschnitt)),
                new PPSEinrichtungKalkSchemaWrapper(PPSEinrichtungKalkSchema.MinimaleLieferzeit, PPSEinrichtung.KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema.MinimaleLieferzeit)),
            };
        }
    }
}
