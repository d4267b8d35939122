using System;
using DatabaseLibrary;

namespace FormularModul
{
    /// <summary>
    /// Eine Formularvorlage aus der Tabelle formulare: Berichtsdatei (bzip2-komprimiert in blobDaten),
    /// Dateiname, Formcodes, Sprache, Stand (Timestamp/Version) und die mehrsprachige Bezeichnung
    /// (aName als JSON).
    /// </summary>
    public partial class Formular
    {
        private readonly DbConnection dbConn;

        /// <summary>Die mehrsprachige Bezeichnung, wie sie in aName steht (JSON).</summary>
        private string bezeichnungJson = "";

        public int ID { get; set; }
        public int? FormularGrpID { get; set; }
        public string Dateiname { get; set; }
        public string Formcode { get; set; }
        public bool Gesperrt { get; set; }
        public byte[] Daten { get; set; }
        public ZephirDate Änderungsdatum { get; set; }
        public int Version { get; set; }
        public int? SpracheID { get; set; }
        public bool IstNeu { get; private set; } = true;

        public Formular()
        {
            dbConn = DbConnection.Current;
        }

        /// <summary>
        /// Lädt das Formular mit der ID; gibt es keins, bleibt es neu (IstNeu) mit dieser ID.
        /// </summary>
        public Formular(int ID) : this()
        {
            this.ID = ID;
            using (DataReaderEx r = dbConn.getResultReaderEx(
                "SELECT FormularGrpID, aName, aFilename, aFormcodes, bGesperrt, blobDaten, Timestamp, Version, SpracheID FROM formulare WHERE FormularID=?",
                new Parameter("FormularID", ID)))
            {
                if (!r.Read())
                    return;
                FormularGrpID = r.IsDBNull(0) ? null : r.GetInt32(0);
                string name = r.IsDBNull(1) ? "" : r.GetString(1);
                Dateiname = r.IsDBNull(2) ? null : r.GetString(2);
                Formcode = r.IsDBNull(3) ? null : r.GetString(3);
                Gesperrt = !r.IsDBNull(4) && r.GetBoolean(4);
                Daten = r.IsDBNull(5) ? null : (byte[])r.GetValue(5);
                Änderungsdatum = r.IsDBNull(6) ? null : new ZephirDate(r.GetDateTime(6));
                Version = r.IsDBNull(7) ? 0 : r.GetInt32(7);
                SpracheID = r.IsDBNull(8) ? null : r.GetInt32(8);
                bezeichnungJson = name;
                IstNeu = false;
            }
        }

        /// <summary>
        /// Schreibt das Formular (neu oder geändert) in die Tabelle formulare.
        /// </summary>
        public void SpeichereDatensatz()
        {
            BezeichnungÜbernehmen();
            var werte = new[]
            {
                new Parameter("FormularGrpID", (object)FormularGrpID ?? DBNull.Value),
                new Parameter("aName", bezeichnungJson ?? ""),
                new Parameter("aFilename", Dateiname),
                new Parameter("aFormcodes", Formcode),
                new Parameter("bGesperrt", Gesperrt),
                new Parameter("blobDaten", (object)Daten ?? DBNull.Value),
                new Parameter("Timestamp", Änderungsdatum == null ? DBNull.Value : Änderungsdatum.Datum),
                new Parameter("Version", Version),
                new Parameter("SpracheID", (object)SpracheID ?? DBNull.Value),
            };
            if (IstNeu)
            {
                var mitID = new Parameter[werte.Length + 1];
                mitID[0] = new Parameter("FormularID", ID);
                werte.CopyTo(mitID, 1);
                dbConn.InsertValues("formulare", mitID);
                IstNeu = false;
            }
            else
                dbConn.UpdateValues("formulare", "FormularID=" + ID, werte);
        }

        /// <summary>Überträgt eine geänderte mehrsprachige Bezeichnung nach <see cref="bezeichnungJson"/>.</summary>
        partial void BezeichnungÜbernehmen();
    }
}
