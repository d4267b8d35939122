using System;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace FormularModul
{
    /// <summary>
    /// Eine Formularvorlage aus der Tabelle formulare: Berichtsdatei (bzip2-komprimiert in blobDaten),
    /// Dateiname, Formcodes, Sprache, Stand (Timestamp/Version) und die mehrsprachige Bezeichnung
    /// (aName als JSON).
    /// </summary>
    public class Formular
    {
        private readonly DbConnection dbConn;

        public int ID { get; set; }
        public int? FormularGrpID { get; set; }
        public string Dateiname { get; set; }
        public string Formcode { get; set; }
        public bool Gesperrt { get; set; }
        public byte[] Daten { get; set; }
        public ZephirDate Änderungsdatum { get; set; }
        public int Version { get; set; }
        public int? SpracheID { get; set; }
        public MehrsprachenText BezeichnungSprachText { get; set; }
        public bool IstNeu { get; private set; } = true;

        public Formular()
        {
            dbConn = User.Current?.Datenbankverbindung ?? DbConnection.Current;
        }

        /// <summary>
        /// Lädt das Formular mit der ID; gibt es keins, bleibt es neu (IstNeu) mit dieser ID.
        /// </summary>
        public Formular(int ID) : this()
        {
            this.ID = ID;
            using (DataReaderEx r = dbConn.getResultReaderEx(
                "SELECT FormularGrpID, aName, aFilename, aFormcodes, bGesperrt, blobDaten, Timestamp, Version, SpracheID FROM formulare WHERE FormularID=@id",
                new Parameter("@id", ID)))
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
                BezeichnungSprachText = new MehrsprachenText(false) { JsonModus = true };
                if (name.Length > 0)
                {
                    ZJson json = new ZJson(IsoCode.GER, name);
                    foreach (IsoCode iso in json.IsoCodeKeys)
                        BezeichnungSprachText[Sprache.GetSprachId(iso)] = json.GetString(iso);
                }
                IstNeu = false;
            }
        }

        /// <summary>
        /// Setzt die Bezeichnung in der Sprache SprachID.
        /// </summary>
        public void SetBezeichnung(string Bezeichnung, int SprachID)
        {
            BezeichnungSprachText ??= new MehrsprachenText(false) { JsonModus = true };
            BezeichnungSprachText[SprachID] = Bezeichnung;
        }

        /// <summary>
        /// Schreibt das Formular (neu oder geändert) in die Tabelle formulare.
        /// </summary>
        public void SpeichereDatensatz()
        {
            var werte = new[]
            {
                new Parameter("FormularGrpID", (object)FormularGrpID ?? DBNull.Value),
                new Parameter("aName", BezeichnungSprachText?.JSON_String ?? ""),
                new Parameter("aFilename", Dateiname),
                new Parameter("aFormcodes", Formcode),
                new Parameter("bGesperrt", Gesperrt),
                new Parameter("blobDaten", (object)Daten ?? DBNull.Value),
                new Parameter("Timestamp", Änderungsdatum == null ? DBNull.Value : (object)Änderungsdatum.Datum),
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
    }
}
