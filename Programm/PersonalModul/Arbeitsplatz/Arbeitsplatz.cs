/*
 * A workplace record that loads and saves its name and optional area ID through the Datensatz
 * base, using the shared TableDefinition for arbeitsplaetze with key ArbeitsplatzID.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.Arbeitsplatz
{
    /// <summary>
    /// Arbeitsplatz eines Bereichs (Tabelle arbeitsplaetze); eine Ressource der Einsatzplanung.
    /// </summary>
    public class Arbeitsplatz : Datensatz
    {
        public static TableDefinition Table { get; } = new TableDefinition("arbeitsplaetze", "ArbeitsplatzID", Sprachtools.Translate("Arbeitsplatz"));

        public Arbeitsplatz(int ID) : base(ID) { }

        public string Bezeichnung { get; set; }

        public int? BereichID { get; set; }

        public override TableDefinition TableDefinition => Table;

        /// <summary>
        /// Parameter names are the column names, and LoadFieldsRaw reads the same two, so a renamed
        /// column must be changed in both places.
        /// </summary>
        protected override Parameter[] GetSaveParameter() => new[]
        {
            new Parameter("aBezeichnung", Bezeichnung),
            new Parameter("BereicheID", BereichID)
        };

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            Bezeichnung = RD.GetNullsafeString("aBezeichnung");
            // A NULL BereicheID loads as a null BereichID.
            BereichID = RD.GetNullableInt("BereicheID");
        }
    }
}
