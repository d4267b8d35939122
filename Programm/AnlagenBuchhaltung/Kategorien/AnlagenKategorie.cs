using System;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace AnlagenBuchhaltung.Kategorien
{
    /// <summary>
    /// Kategorie des Anlagevermögens (Tabelle anlagenkategorien). Kategorien bilden einen Baum:
    /// eine Unterkategorie verweist über ParentID auf ihre Hauptkategorie; AnlageKontoID ist das Anlagenkonto.
    /// </summary>
    public class AnlagenKategorie : IDatabaseRow
    {
        private readonly User user;

        /// <summary>
        /// Lädt die Kategorie; mit ID 0 (keine Kategorie) bleibt sie leer.
        /// </summary>
        public AnlagenKategorie(User User, int ID)
        {
            user = User;
            this.ID = ID;
            if (ID <= 0)
                return;
            using (var reader = User.Datenbankverbindung.getResultReaderEx(
                "SELECT ParentID, KategorieNr, aKategorieName, AnlageKontoID FROM anlagenkategorien WHERE KategorieID=?",
                new Parameter("KategorieID", ID)))
            {
                if (!reader.Read())
                    throw new ZephirRecordNotFoundException("Anlagenkategorie " + ID + " nicht gefunden");
                ParentID = reader.GetNullsafeInt("ParentID", 0);
                KategorieNr = reader.GetNullsafeInt("KategorieNr", 0);
                KategorieName = reader.GetNullsafeString("aKategorieName");
                AnlageKontoID = reader.GetNullsafeInt("AnlageKontoID", 0);
            }
        }

        public int ID { get; }

        /// <summary>Hauptkategorie (0, wenn dies selbst eine Hauptkategorie ist)</summary>
        public int ParentID { get; }

        /// <summary>Nummer der Kategorie, Anfang der Inventarnummern ihrer Anlagegüter</summary>
        public int KategorieNr { get; }

        public string KategorieName { get; } = "";

        public int AnlageKontoID { get; }

        /// <summary>
        /// Die Hauptkategorie; eine Hauptkategorie gibt sich selbst zurück.
        /// </summary>
        public AnlagenKategorie GetParent()
        {
            return ParentID > 0 ? new AnlagenKategorie(user, ParentID) : this;
        }
    }
}
