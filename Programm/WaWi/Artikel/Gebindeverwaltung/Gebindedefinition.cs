/*
 * Stores a package definition in table gebindedefinition: the variant it belongs to, the package
 * carrier (column FolgeArtikel), purchase and sales quantities, capacity, an overflow flag,
 * dimensions and the carrier unit. Speichern writes a new instance by first inserting a row
 * through Einfügen and then updating that row with every column. An instance for a known ID comes
 * from GetGebindedefinition, which calls Laden. The static lookup methods read only the matching
 * IDs and then load each definition with its own query. Database errors surface as translated
 * ApplicationExceptions that replace the original exception.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Wg = WaWi.Artikel.Gebindeverwaltung;

namespace WaWi.Artikel.Gebindeverwaltung
{
    public class Gebindedefinition
    {
        // Damit auch Fertigungsgebinde beim Wareneingang gebucht werden können
        public WaWiEinheit GebindeTrägerEinheitID { get; set; } = WaWiEinheit.StückEinheit;

        /// <summary>
        /// Filled lazily by the Gebindeträger getter from GebindeträgerID.
        /// </summary>
        private Gebindeträger gebindeträger;
        /// <summary>
        /// Overwritten on each Variante read; it stays null while VariantenID is 0 or less.
        /// </summary>
        private Artikelstamm.Variante variante;
        /// <summary>
        /// Purchase and sales quantities default to 1 for new definitions; Laden overwrites both.
        /// </summary>
        public decimal MengeEK { get; set; } = 1;
        public decimal MengeVK { get; set; } = 1;
        public string Bezeichnung { get; set; } = string.Empty;
        private WertEinheit breite, höhe, länge;
        /// <summary>
        /// Decides in Speichern whether a row must be inserted before the update. It is true for
        /// the public constructor and false for instances built by GetGebindedefinition.
        /// </summary>
        private bool isNew;

        public Gebindedefinition() 
        {
            isNew = true;
            gebindeträger = null;
            variante = null;
        }

        private Gebindedefinition(int ID)
        {
            this.ID = ID;
            isNew = false;
            gebindeträger = null;
            variante = null;
        }

        #region Properties
        /// <summary>
        /// The getter loads the carrier once from GebindeträgerID and keeps it. The setter keeps
        /// the ID in step, and null resets the ID to 0. Assigning GebindeträgerID directly leaves
        /// an already cached carrier in place.
        /// </summary>
        public Gebindeträger Gebindeträger
        {
            get
            {
                if (GebindeträgerID > 0 && gebindeträger == null)
                {
                	gebindeträger = new Gebindeträger(GebindeträgerID, null);
                }
                return gebindeträger;
            }
            set
            {
                gebindeträger = value;
                if (gebindeträger != null)
                {
                    GebindeträgerID = gebindeträger.ID;
                }
                else
                {
                    GebindeträgerID = 0;
                }
            }
        }

        /// <summary>
        /// Loads the variant anew on every read while VariantenID is positive, so repeated reads
        /// mean repeated loads. With VariantenID 0 the last loaded value, initially null, is
        /// returned.
        /// </summary>
        public Artikelstamm.Variante Variante
        {
            get
            {
                if (VariantenID > 0)
                {
                    variante = Artikelstamm.Variante.Load(VariantenID);
                }
                return variante;
            }
        }

        /// <summary>
        /// Taken from the PPS unit of the variant's base article; it is null when either the
        /// variant or its base article is missing.
        /// </summary>
        public Einheit Gebindeinheit
        {
            get
            {
                Einheit einheit = null;
                if (Variante != null && Variante.BasisArtikel != null)
                {
                    einheit = Variante.BasisArtikel.PPSEinheit;
                }
                return einheit;
            }
        }

        /// <summary>
        /// A value assigned without a unit is given the standard length unit, and null is stored as
        /// is. Höhe and Länge follow the same rule.
        /// </summary>
        public WertEinheit Breite
        {
            get
            {
                return breite;
            }
            set
            {
                breite = value;
                if (breite != null && breite.AktEinheit == null)
                {
                    breite.AktEinheit = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge);
                }
            }
        }

        public WertEinheit Höhe
        {
            get
            {
                return höhe;
            }
            set
            {
                höhe = value;
                if (höhe != null && höhe.AktEinheit == null)
                {
                    höhe.AktEinheit = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge);
                }
            }
        }

        public WertEinheit Länge
        {
            get
            {
                return länge;
            }
            set
            {
                länge = value;
                if (länge != null && länge.AktEinheit == null)
                {
                    länge.AktEinheit = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge);
                }
            }
        }
        #endregion

        public bool HasÜbermenge { get; set; }

        public decimal Kapazität { get; set; }

        public int GebindeträgerID { get; set; }

        public int ID { get; set; }

        public int VariantenID { get; set; }

        /// <summary>
        /// Returns an empty string rather than null when no unit can be found.
        /// </summary>
        public string GebindeEinheitBezeichnung
        {
            get
            {
                string einh = "";
                if (Gebindeinheit != null)
                {
                    einh = Gebindeinheit.Bezeichnung;
                }
                return einh;
            }
        }

        /// <summary>
        /// Reserves the next free key with NextAvailableID and inserts the full row under it,
        /// passing the carrier and variant IDs through NullsafeInt. The carrier unit columns are
        /// not part of this insert; Speichern writes them in the update that follows. Any failure
        /// rolls the transaction back and is replaced by a translated ApplicationException.
        /// </summary>
        private void Einfügen(DbConnection DBConn)
        {
            using (Transaction transaction = Transaction.Wrap(DBConn))
            {
                try
                {
                    ID = DBConn.NextAvailableID("gebindedefinition", "GebindedefinitionID");
                    DBConn.InsertValues(
                        "gebindedefinition", new Parameter[]
                        {
                            new Parameter("GebindedefinitionID", ID),
                            new Parameter("FolgeArtikel", DbConnection.NullsafeInt(this.GebindeträgerID)),
                            new Parameter("VariantenID", DbConnection.NullsafeInt(VariantenID)),
                            new Parameter("aBezeichnung", Bezeichnung),
                            new Parameter("fpMengeEK", MengeEK),
                            new Parameter("fpMengeVK", MengeVK),
                            new WertParameter("fpLaenge", Länge),
                            new EinheitParameter("fpLaengeWE", Länge),
                            new WertParameter("fpBreite", Breite),
                            new EinheitParameter("fpBreiteWE", Breite),
                            new WertParameter("fpHoehe", Höhe),
                            new EinheitParameter("fpHoeheWE", Höhe),
                            new Parameter("fpKapazitaet", Kapazität),
                            new Parameter("bUebermenge", HasÜbermenge)                            
                        });
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Einfügen in die Tabelle Einheitenumrechnung aufgetreten.", Array.Empty<object>()));
                }
            }
        }

        #region Statische Funktionen
        /// <summary>
        /// Builds an instance marked as stored and fills it from the database; Laden throws if the
        /// ID does not exist.
        /// </summary>
        public static Gebindedefinition GetGebindedefinition(int ID, DbConnection DBConn)
        {
            Gebindedefinition gsd = new Gebindedefinition(ID);
            gsd.Laden(DBConn);
            return gsd;
        }
        #endregion

        /// <summary>
        /// Reads one row by ID. The carrier and variant IDs fall back to 0 when null. The carrier
        /// unit and its mode are read only when GebindeTraegerEinheitID is set; otherwise the
        /// current value stays. Dimensions go through the property setters, so a missing unit gets
        /// the default. Every exception, including the not-found case, ends as the same translated
        /// load error.
        /// </summary>
        public void Laden(DbConnection DBConn)
        {
            string query = @"SELECT *
FROM gebindedefinition
WHERE GebindedefinitionID = ?;";
            try
            {
                using (IDataReaderEx reader = DBConn.getResultReaderEx(query, new Parameter[] { new Parameter("GebindedefinitionID", ID) }))
                {
                    if (reader.Read() == false) 
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Gebindedefinition #{0} aufgetreten.", new object[] { ID }));
                    }
                    Bezeichnung = reader.GetString("aBezeichnung");
                    GebindeträgerID = reader.GetNullsafeInt("FolgeArtikel", 0);
                    VariantenID = reader.GetNullsafeInt("VariantenID", 0);
                    int? nullableId = reader.GetNullableInt("GebindeTraegerEinheitID");
                    if (nullableId.HasValue)
                    {
                        Einheit einheit = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(nullableId.Value);
                        var modus = (WaWiEinheitModus)reader.GetInt32("eGebindeTraegerEinheitModus");
                        GebindeTrägerEinheitID = new WaWiEinheit(einheit, modus);
                    }
                    MengeEK = reader.GetDecimal("fpMengeEK");
                    MengeVK = reader.GetDecimal("fpMengeVK");
                    Kapazität = reader.GetDecimal("fpKapazitaet");
                    HasÜbermenge = reader.GetBoolean("bUebermenge");
                    Länge = WE.GetWertEinheit(reader, "fpLaenge");
                    Breite = WE.GetWertEinheit(reader, "fpBreite");
                    Höhe = WE.GetWertEinheit(reader, "fpHoehe");
                }
            }            
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Gebindedefinition #{0} aufgetreten.", new object[] { ID }));
            }
        }

        /// <summary>
        /// Deletes the row by ID inside an _OBSOLETE transaction. On any failure the transaction is
        /// rolled back, and the error text reports the definition as already assigned. The object
        /// itself keeps its ID and isNew state.
        /// </summary>
        public void Löschen(DbConnection DBConn)
        {
            try
            {
                DBConn.BeginTransaction_OBSOLETE();
                DBConn.nonquery("DELETE FROM gebindedefinition WHERE GebindedefinitionID = ?", new Parameter[] { new Parameter("GebindedefinitionID", ID) });
                DBConn.Commit_OBSOLETE();
            }
            catch(Exception)
            {
                DBConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der Gebindedefinition #{0} aufgetreten. Die Gebindedefintion ist bereits zugeordnet.", new object[] { ID }));
            }
        }
        /// <summary>
        /// For a new definition the insert runs first; the update then always runs, so a freshly
        /// inserted row also receives the carrier unit ID and mode. GebindeTrägerEinheitID must not
        /// be null here, because reading its ID or Modus would throw and end as the translated
        /// update error. A failure rolls back the update transaction.
        /// </summary>
        public void Speichern(DbConnection DBConn)
        {
            try
            {
                if (isNew)
                {
                    Einfügen(DBConn);
                    // Cleared before the update, so after a failed update the object counts as
                    // stored and a later call only updates.
                    isNew = false;
                }
                DBConn.BeginTransaction_OBSOLETE();
                DBConn.UpdateValues(
                    "gebindedefinition",
                    "GebindedefinitionID = " + ID.ToString(),
                    new Parameter[]
						{
							new Parameter("FolgeArtikel", DbConnection.NullsafeInt(this.GebindeträgerID)),
							new Parameter("VariantenID", DbConnection.NullsafeInt(VariantenID)),
							new Parameter("aBezeichnung", Bezeichnung),
                            new Parameter("fpMengeEK", MengeEK),
                            new Parameter("fpMengeVK", MengeVK),
                            new Parameter("GebindeTraegerEinheitID", GebindeTrägerEinheitID.ID),
                            new Parameter("eGebindeTraegerEinheitModus", GebindeTrägerEinheitID.Modus),
							new Parameter("fpKapazitaet", Kapazität),
							new Parameter("bUebermenge", HasÜbermenge),
                            new WertParameter("fpLaenge", Länge),
                            new EinheitParameter("fpLaengeWE", Länge),
                            new WertParameter("fpBreite", Breite),
                            new EinheitParameter("fpBreiteWE", Breite),
                            new WertParameter("fpHoehe", Höhe),
                            new EinheitParameter("fpHoeheWE", Höhe)
						   });
                DBConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                DBConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Update der Gebindedefinition #{0} aufgetreten.", new object[] { ID }));
            }
        }

        public static List<Gebindedefinition> AllgemeineGebindedefinitionenLaden()
        {
            // Returns the definitions that are not tied to any variant (VariantenID null), each
            // loaded with its own query. A failure while reading or loading any one of them
            // discards the partial list and throws.
            DbConnection DBConn = DbConnection.Current;
            var gebindeDefinitionen = new List<Gebindedefinition>();
            try
            {
                string query = "SELECT GebindedefinitionID FROM gebindedefinition WHERE VariantenID IS NULL";
                using (IDataReaderEx reader = DBConn.getResultReaderEx(query))
                {
                    while (reader.Read())
                    {
                        Gebindedefinition gd = GetGebindedefinition(reader.GetInt32("GebindedefinitionID"), DBConn);
                        gebindeDefinitionen.Add(gd);
                    }
                }
            }
            catch(Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Gebindedefinitionen ist aufgetreten.", new object[0]));
            }
            return gebindeDefinitionen;
        }

        /// <returns>Liste der Gebindedefinitionen, gefiltert nach Artikel- und GebindeartikelID</returns>
        public static List<Gebindedefinition> GetGebindeDefinitionenArtikelGebindeArtikel(int artikelID, int gebindeartikelID, DbConnection dbConn)
        {
            List<Gebindedefinition> gebindeDefinitionen = new List<Gebindedefinition>();
            // The inner join to FolgeArtikel drops definitions whose carrier has no matching
            // FolgeArtikel row, and artikelID filters on the definition's own variant.
            string query =
@"SELECT gd.GebindedefinitionID 
FROM gebindedefinition gd 
JOIN FolgeArtikel fa ON gd.FolgeArtikel = fa.Folgeartikel
";
            query += "WHERE gd.VariantenID = ?";
            var parameter = new List<Parameter> { new Parameter("VariantenID", artikelID) };
            // A gebindeartikelID of 0 or less drops the second filter. For example, (12, 0) yields
            // every joined definition of variant 12, while (12, 40) yields only those whose joined
            // row has FolgeartikelID 40.
            if (gebindeartikelID > 0)
            {
		        query += " AND fa.FolgeartikelID = ?";
                parameter.Add(new Parameter("FolgeartikelID", gebindeartikelID));
	        }
            try
            {
                using (DataReaderEx reader = dbConn.getResultReaderEx(query, parameter.ToArray()))
                {
                    while (reader.Read())
                    {
                        Gebindedefinition gd = GetGebindedefinition(reader.GetInt32("GebindedefinitionID"), dbConn);
                        gebindeDefinitionen.Add(gd);
                    }
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Gebindedefinitionen ist aufgetreten.", new object[0]));
            }
            return gebindeDefinitionen;
        }

        /// <summary>
        /// Liefert alle Gebindedefinitionen für den angegebenen Artikel
        /// </summary>
        /// <param name="ArtikelID">Artikel für den evtl. vorhandene Gebindedefinitionen geladen werden sollen</param>
        /// <returns>Liste der Gebindedefinitionen, gefiltert nach Artikel</returns>
        public static List<Gebindedefinition> GetGebindeDefinitionenArtikelGebindeTräger(int ArtikelID, int GebindeträgerID)
        {
            // Unlike the join-based lookup, this compares GebindeträgerID directly with the
            // definition's Folgeartikel column and always uses DbConnection.Current. A
            // GebindeträgerID of 0 or less returns every definition of the article.
            DbConnection DBConn = DbConnection.Current;
            var gebindeDefinitionen = new List<Gebindedefinition>();
            try
            {
                string query = "SELECT GebindedefinitionID FROM gebindedefinition WHERE VariantenID = ?";
                var parameter = new List<Parameter> { new Parameter("VariantenID", ArtikelID) };
                if (GebindeträgerID > 0)
                {
                    query += " AND Folgeartikel = ?";
                    parameter.Add(new Parameter("Folgeartikel", GebindeträgerID));
                }
                using (IDataReaderEx reader = DBConn.getResultReaderEx(query, parameter.ToArray()))
                {
                    while (reader.Read())
                    {
                        Gebindedefinition gd = GetGebindedefinition(reader.GetInt32("GebindedefinitionID"), DBConn);
                        gebindeDefinitionen.Add(gd);
                    }
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Gebindedefinitionen ist aufgetreten.", new object[0]));
            }
            return gebindeDefinitionen;
        }
    }
}
