/*
 * Caches discount data (supplier, supplier article, price, delivery time, validity dates, discount
 * type) for the external-service technology position referenced by a fapID, so it can be archived
 * and put back later. GetRabattDaten builds one entry per current discount of the position.
 * InArchiviertenEintragUmwandeln inserts an entry not yet archived into
 * fremdleistungrabattearchiv. FremdleistungTechPosWiederherstellen reads the archive rows for a
 * fapID back. It drops entries whose supplier no longer exists, clears supplier article IDs that
 * are no longer found, and deletes those rows. RabattWiederherstellen turns one entry back into a
 * saved Rabatt in a given collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;

namespace PPS.Fertigungsaufträge
{
    /// <summary>
    /// Der Cache für die Rabatte
    /// </summary>
    class FLRabattCache
    {
        /// <summary>
        /// Stays 0 until the entry has an archive row: the reader constructor sets it from
        /// RabatteArchivID, and InArchiviertenEintragUmwandeln sets it from the insert.
        /// </summary>
        int id;
        int variantenID;
        int lieferantID;
        int lieferantenArtikelID;
        int fapID;
        string bezeichnung = "";
        string beschreibung = "";
        string kurztext = "";
        decimal preis;
        /// <summary>
        /// Defaults to value 0 in the unit that EinheitenTabelle returns for ID 14; the Lieferzeit
        /// getter restores the same default whenever the field is null.
        /// </summary>
        WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit lieferzeit =
            new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0, 
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(14));
        DateTime von;
        DateTime bis;
        /// <summary>
        /// Default discount type for entries that never get one from a Rabatt or an archive row.
        /// </summary>
        WaWi.Artikel.Rabatte.RabattTyp typ = WaWi.Artikel.Rabatte.RabattTyp.FestpreisAbMenge;
        string artikelNummer = "";
        
        public int ID
        {
            get { return id; }
        }
        public int VariantenID
        {
            get { return variantenID; }
        }
        public int LieferantID
        {
            get { return lieferantID; }
        }
        public int LieferantenArtikelID
        {
            get { return lieferantenArtikelID; }
        }
        public int FapID
        {
            get { return fapID; }
        }
        public string Bezeichnung
        {
            get { return bezeichnung; }
        }
        public string Beschreibung
        {
            get { return beschreibung; }
        }
        public string Kurztext
        {
            get { return kurztext; }
        }
        public decimal Preis
        {
            get { return preis; }
        }
        public DateTime Von
        {
            get { return von; }
        }
        public DateTime Bis
        {
            get { return bis; }
        }
        public WaWi.Artikel.Rabatte.RabattTyp Typ
        {
            get { return typ; }
        }
        public string ArtikelNummer
        {
            get { return artikelNummer; }
        }
        public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Lieferzeit
        {
            get
            {
                // lieferzeit is assigned from Rabatt.Lieferzeit and from WE.GetWertEinheit, so it
                // is rechecked here; InArchiviertenEintragUmwandeln and RabattWiederherstellen
                // read Wert and AktEinheit through this getter.
                if (lieferzeit == null)
                    lieferzeit = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0,
                        WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(14));

                return lieferzeit;
            }
        }

        /// <summary>
        /// Der Konstruktor für ein nicht im Cache vorhandenes Element
        /// </summary>
        /// <param name="fapID">Die zugehörige ID aus der Datenbank</param>
        /// <param name="flTechPos">Der Ausgangswert zum Erzeugen</param>
        private FLRabattCache(int fapID,
            PPS.Planung.Technologien.PositionenUndCollections.FremdleistungTechPos flTechPos)
        {
            // Builds the template entry from the technology position's article data only; price,
            // dates and supplier article stay at their defaults.
            this.fapID = fapID;
            variantenID = flTechPos.VariantenID;
            artikelNummer = flTechPos.ArtikelNummer;
            bezeichnung = flTechPos.ArtikelBezeichnung;
            beschreibung = flTechPos.ArtikelBezeichnung2;
            kurztext = flTechPos.ArtikelBemerkung;
            // -1 marks an entry without a discount; GetRabattDaten returns it alone when the
            // position has no discounts.
            lieferantID = -1;
        }

        /// <summary>
        /// Der Konstruktor für eigentlich alle neuen Elemente, gefüllt aus der DB
        /// </summary>
        /// <param name="src">Das letzte Element zur grundlegenden Befüllung</param>
        private FLRabattCache(FLRabattCache src)
        {
            // Copies only the descriptive fields; GetRabattDaten sets supplier, price, delivery
            // time, dates and type afterwards, and id stays 0 so the copy counts as not archived.
            fapID = src.fapID;
            variantenID = src.variantenID;
            bezeichnung = src.bezeichnung;
            beschreibung = src.beschreibung;
            kurztext = src.kurztext;
        }

        /// <summary>
        /// Der Konstruktor für das Wiederherstellen aus dem Archiv
        /// </summary>
        /// <param name="rd">Der Datenstrom mit dem letzten Element</param>
        private FLRabattCache(IDataReaderEx rd)
        {
            // Taking id from the archive row makes InArchiviertenEintragUmwandeln skip restored
            // entries.
            id = rd.GetInt32("RabatteArchivID");
            fapID = rd.GetInt32("fapid");
            // NULL IDs become 0; FremdleistungTechPosWiederherstellen then treats lieferantID 0 as
            // a missing supplier and drops the entry.
            variantenID = rd.GetNullsafeInt("VariantenID", 0);
            lieferantID = rd.GetNullsafeInt("LieferantID", 0);
            lieferantenArtikelID = rd.GetNullsafeInt("LieferantenArtikelID", 0);
            bezeichnung = rd.GetString("aBezeichnung");
            beschreibung = rd.GetString("aBeschreibung");
            kurztext = rd.GetString("aKurztext");
            preis = rd.GetDecimal("fpPreis");
            lieferzeit = WindowsControlLibrary.Misc.WE.GetWertEinheit(rd, "Lieferzeit");
            von = rd.GetDateTime("dateVon");
            bis = rd.GetDateTime("dateBis");
            typ = WaWi.Artikel.Rabatte.RabattTyp.GetByID(rd.GetInt32("Rabatttyp"));
            // Comes from the LEFT JOIN on varianten, so it is read null-safe in case no variant
            // matches.
            artikelNummer = rd.GetNullsafeString("aartikelnummer");
        }

        /// <summary>
        /// Die Information für den Dialog holen
        /// </summary>
        /// <param name="fapID">Die ID zur Zuordnung im cache-System</param>
        /// <param name="techPos">Die zugehörige Technologieposition</param>
        /// <returns>Die beschreibenden Daten</returns>
        public static List<FLRabattCache> GetRabattDaten(
            int fapID, PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition techPos)
        {
            // Without a stored external-service position there is nothing to cache, and the caller
            // gets null instead of a list.
            PPS.Planung.Technologien.PositionenUndCollections.FremdleistungTechPos tipo
                = techPos.GetFLTechPosAusDB();
            if (tipo == null)
                return null;

            List<FLRabattCache> cacheEntries = new List<FLRabattCache>();
            // Template whose descriptive fields are copied into each per-discount entry below.
            FLRabattCache frc = new FLRabattCache(fapID, tipo);
            foreach (WaWi.Artikel.Rabatte.Rabatt r in WaWi.Artikel.Rabatte.RabattCollection.TechnologiePositionStaffelpreise(
                techPos.ID, tipo.TechnologieRabatte).Rabatte)
            {
                FLRabattCache newFrc = new FLRabattCache(frc);
                newFrc.lieferantID = r.LieferantID;
                newFrc.lieferantenArtikelID = r.lieferantenartikelID;
                // Only the first price slot is kept; RabattWiederherstellen later writes this one
                // value into every slot.
                newFrc.preis = r.Preisliste[0];
                newFrc.lieferzeit = r.Lieferzeit;
                // Missing dates leave default(DateTime), which RabattWiederherstellen reads as "no
                // date".
                if (r.DateVon != null)
                    newFrc.von = r.DateVon.Datum;
                if (r.DateBis != null)
                    newFrc.bis = r.DateBis.Datum;
                newFrc.typ = r.RabattTyp;
                cacheEntries.Add(newFrc);
            }
            // Once tipo exists the list is never empty: with no discounts it holds just the
            // template, with lieferantID -1.
            if(cacheEntries.Count == 0)
                cacheEntries.Add(frc);

            return cacheEntries;
        }

        /// <summary>
        /// Rufe einen noch nicht archivierten cache-Eintrag auf und überführe ihn in die Datenbank.
        /// Damit wird vermieden, das bei einem Ressource-Editierungsabbruch immer alle Einträge 
        /// archiviert werden müssen.
        /// </summary>
        public void InArchiviertenEintragUmwandeln()
        {
            // Non-zero id means the entry already has an archive row, so repeated calls insert it
            // only once.
            if (this.id != 0)
                return;
            Parameter[] p =
            {
                new Parameter("VariantenID", DbConnection.NullsafeInt(variantenID)),
                new Parameter("LieferantID", DbConnection.NullsafeInt(lieferantID)),
                new Parameter("LieferantenArtikelID", DbConnection.NullsafeInt(lieferantenArtikelID)),
                new Parameter("Lieferzeit", Lieferzeit.Wert),
                new Parameter("LieferzeitWE", Lieferzeit.AktEinheit.ID),
                new Parameter("fpPreis", preis),
                new Parameter("Rabatttyp", typ.ID),
                new Parameter("dateVon", von),
                new Parameter("dateBis", bis),
                new Parameter("FAPID", fapID),
                new Parameter("aBezeichnung", bezeichnung),
                new Parameter("aBeschreibung", beschreibung),
                new Parameter("aKurztext", kurztext)
            };
            // Keeping the generated key makes later calls return at the guard above.
            id = DbConnection.Current.InsertValues_ID("fremdleistungrabattearchiv", p);
        }

        /// <summary>
        /// Überprüft die Existenz in der Datenbank
        /// </summary>
        /// <param name="ht">Der HashTable-Cache</param>
        /// <param name="query">Die abzufragende Query (die ID, die nachgereicht wird)</param>
        /// <param name="id">Die ID</param>
        /// <returns>True, falls vorhanden</returns>
        private static bool Exists(Hashtable ht, string query, int id)
        {
            // The Hashtable caches each ID's result, so each ID costs at most one query per table;
            // for example, two entries with lieferantID 7 query once and the second is answered
            // from ht.
            if (ht.ContainsKey(id))
                return (bool)ht[id];
            // The ID is appended to the query text, and the result is true if the reader yields at
            // least one row.
            bool exists = DbConnection.Current.getResultReaderEx(query + id.ToString()).Read();
            ht.Add(id, exists);
            return exists;
        }

        /// <summary>
        /// Stelle in der Datenbank aus den cache-Informationen den Rabatt-Datensatz wieder her.
        /// </summary>
        /// <param name="rcol">Die zugehörige Rabatte-Collection</param>
        public void RabattWiederherstellen(WaWi.Artikel.Rabatte.RabattCollection rcol)
        {
            WaWi.Artikel.Rabatte.Rabatt nR = new WaWi.Artikel.Rabatte.Rabatt(rcol);
            // Fills every price slot with the single cached price.
            for (int i = 0; i < nR.Preisliste.Length; i++)
                nR.Preisliste[i] = preis;
            nR.LieferantID = lieferantID;
            nR.lieferantenartikelID = lieferantenArtikelID;
            nR.Lieferzeit = Lieferzeit;
            nR.RabattTyp = typ;
            // default(DateTime) stands for a date that was never set, so the new Rabatt keeps its
            // own default then.
            if(von != default(DateTime))
                nR.DateVon = new ZephirDate(von);
            if (bis != default(DateTime))
                nR.DateBis = new ZephirDate(bis);
            // Persists the rebuilt discount into the given collection.
            nR.SaveNoMultiWarning();
        }

        /// <summary>
        /// Cache-Elemente für eine bestimmte Fremdleistungs-Technologieposition holen.
        /// Im Nachgang werden zu dieser ID gehörige Cache-Zeilen im Archiv gelöscht
        /// </summary>
        /// <param name="fapID">Die zur Zuordunng des Eintrags im Archiv benötigte ID</param>
        /// <param name="techPos">Die zur Zuordnung notwendige Technologieposition</param>
        /// <returns>Die Links auf die im Archiv liegenden Daten</returns>
        public static List<FLRabattCache> FremdleistungTechPosWiederherstellen(int fapID,
            PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition techPos)
        {
            List<FLRabattCache> data = new List<FLRabattCache>();
            // Reads every archived entry for the fapID, with the article number from the variant.
            IDataReaderEx rd = DbConnection.Current.getResultReaderEx(
                "SELECT f.*, v.aartikelnummer FROM fremdleistungrabattearchiv f " +
                "LEFT JOIN varianten v ON v.variantenid = f.variantenid " +
                "WHERE fapid = " + fapID.ToString());
            while (rd.Read())
                data.Add(new FLRabattCache(rd));
            // Returns early with an empty list; the archive is then left untouched.
            if (data.Count == 0)
                return data;

            // Die TechPos wiederherstellen
            PPS.Planung.Technologien.PositionenUndCollections.FremdleistungTechPos tipo =
                new PPS.Planung.Technologien.PositionenUndCollections.FremdleistungTechPos(techPos.Technologie);
            // The descriptive data is taken from the first row only.
            tipo.ArtikelNummer = data[0].artikelNummer;
            tipo.ArtikelBezeichnung = data[0].bezeichnung;
            tipo.ArtikelBezeichnung2 = data[0].beschreibung;
            tipo.ArtikelBemerkung = data[0].kurztext;
            bool fltPos = techPos.CanFremdleistung;
            techPos.CanFremdleistung = true;
            techPos.CanFremdleistung = fltPos;

            // Check auf Existenz und ggf. Löschung des Lieferanten bzw. der LA
            Hashtable ht = new Hashtable();
            // Runs backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int i = data.Count - 1; i >= 0; i--)
            {
                FLRabattCache cache = data[i];
                // lieferantID 0 is removed without a query; other IDs, including -1, are removed
                // unless a matching kunden row exists.
                if (cache.lieferantID == 0 ||
                    !Exists(ht, "SELECT kundenid FROM kunden WHERE kundenID = ", cache.lieferantID))
                {
                    data.RemoveAt(i);
                }
            }
            // A fresh Hashtable because supplier IDs and supplier article IDs are separate keys
            // that must not share cached results.
            ht = new Hashtable();
            foreach (FLRabattCache cache in data)
            {
                // Only positive IDs are checked, and a missing supplier article only clears the ID
                // to 0; the entry itself stays.
                if (cache.lieferantenArtikelID > 0 &&
                    !Exists(ht, "SELECT lieferantenartikelstammid FROM lieferantenartikelstamm WHERE lieferantenartikelstammID = ", cache.lieferantenArtikelID))
                {
                    cache.lieferantenArtikelID = 0;
                }
            }

            // Deletes the archive rows for this fapID after reading, so they can be restored only
            // once; the returned entries keep their non-zero ids.
            DbConnection.Current.nonquery("DELETE FROM fremdleistungrabattearchiv WHERE fapid = " + fapID.ToString());
            return data;
        }
    }
}
