/*
 * Represents one container of an article variant and maps it to a row of the gebinde table. A new
 * container is built from a Variante: it gets zero-centimetre dimensions, the current connection
 * and the next free container number, which is worked out from existing rows. The static loaders
 * instead start from the parameterless constructor and fill backing fields straight from a stored
 * row. Definition, variant and storage object are resolved lazily from their IDs when first read.
 * Save inserts or updates the row according to IstNeu and saves the image in one transaction, and
 * Delete removes the row by ID.
 */
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary;
using WindowsControlLibrary.LaufendeNummern;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Gebindeverwaltung
{
    public class Gebinde
    {
        /// <summary>
        /// Leaves the connection, the dimensions and the article unset; the loaders fill them from
        /// the row afterwards.
        /// </summary>
        public Gebinde() 
        {
            this.Image = new GebindeImage(0);
        }

        public DatabaseLibrary.DbConnection Datenbankverbindung { get; set; }


        /// <summary>
        /// Datenbankverbindung must be assigned before the number is generated, because
        /// GetNächsteFreieGebindenummer queries through it and reads Artikelnummer and ID of the
        /// given variant, so Artikel must not be null. IstNeu makes the first Save insert instead
        /// of update.
        /// </summary>
        public Gebinde(Variante Artikel)
        {
            this.Image = new GebindeImage(0);
            this.artikel = Artikel;
            this.Länge = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
            this.Breite = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
            this.Höhe = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
            this.Menge = 0;
            this.LagerPlatz = null;
            this.Datenbankverbindung = DatabaseLibrary.DbConnection.Current;
            this.Gebindenummer = this.GetNächsteFreieGebindenummer();
            this.IstNeu = true;
        }

        public GebindeImage Image { get; set; }
        private Variante artikel;
        private int gebindedefinitionID;
        private Gebindedefinition gebindedefinition;
        private LagerEinzelobjekt lagereinzelobjekt;
        private int lagereinzelobjektID;
        /// <summary>
        /// Loads the definition on first read when only its ID is known, as after loading from the
        /// database. Assigning a definition, or null, always resets Menge to 0 and keeps
        /// gebindedefinitionID in step, with 0 for null.
        /// </summary>
        public Gebindedefinition Gebindedefinition
        {
            get
            {
                if (gebindedefinitionID > 0 && gebindedefinition == null)
                {
                    gebindedefinition = Gebindedefinition.GetGebindedefinition(gebindedefinitionID, Datenbankverbindung);
                }
                return gebindedefinition;
            }
            set
            {
                gebindedefinition = value;
                if (gebindedefinition != null)
                {
                    gebindedefinitionID = gebindedefinition.ID;
                    this.Menge = 0;
                }
                else
                {
                    gebindedefinitionID = 0;
                    this.Menge = 0;
                }
            }
        }

        public string Beschreibung { get; set; } = string.Empty;

        public string Bezeichnung { get; set; } = string.Empty;

        public LagerPlatz LagerPlatz { get; set; }

        public int FertigungsauftragpositionID { get; set; } = (-1);

        /// <summary>
        /// Loads the variant on first read when none is held and VariantenID is positive; otherwise
        /// returns the held value, which may be null.
        /// </summary>
        public Variante Artikel
        {
            get
            {
                if ((artikel == null) && (VariantenID > 0))
                {
                    artikel = Variante.Load(VariantenID);
                }
                return artikel;
            }
            set
            {
                artikel = value;
            }
        }

        /// <summary>
        /// Built from LagereinzelObjektID on first read when that ID is positive. Assigning null
        /// clears the object but keeps the previous ID, so a later Save still writes that ID.
        /// </summary>
        public LagerEinzelobjekt LagerEinzelObjekt
        {
            get
            {
                if (lagereinzelobjekt == null && (LagereinzelObjektID > 0))
                {
                    lagereinzelobjekt = new LagerEinzelobjekt(LagereinzelObjektID);
                }
                return lagereinzelobjekt;
            }
            set
            {
                lagereinzelobjekt = value;
                if (value != null)
                {
                    lagereinzelobjektID = value.ID;
                }
            }
        }

        public string Gebindenummer { get; set; } = string.Empty;

        public WertEinheit Breite { get; set; }

        public WertEinheit Höhe { get; set; }

        public WertEinheit Länge { get; set; }

        /// <summary>
        /// Prefers the unit of the definition. Without a definition or without its unit, it falls
        /// back to the PPS unit of the variant's base article, which needs Artikel to be set.
        /// </summary>
        public Einheit GebindeEinheit
        {
            get
            {
                Einheit ergebnis = null;
                if (this.Gebindedefinition != null && this.Gebindedefinition.Gebindeinheit != null)
                {
                    ergebnis = this.Gebindedefinition.Gebindeinheit;                    
                }
                else
                {
                    ergebnis = this.Artikel.BasisArtikel.PPSEinheit;
                }
                return ergebnis;
            }
        }

        public bool Archiv { get; set; }

        public bool IstNeu { get; set; }

        /// <summary>
        /// Passes through to Image: reads return null and writes are dropped while Image is null.
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                return this.Image?.ImageData;                
            }
            set
            {
                if (this.Image != null)
                {
                    this.Image.ImageData = value;
                }
            }
        }

        public decimal Menge { get; set; }

        /// <summary>
        /// Only a changed value goes through the Gebindedefinition setter. Setting a different
        /// positive ID therefore loads the definition and resets Menge to 0, while setting the same
        /// ID leaves both untouched. A value of 0 or less clears the definition.
        /// </summary>
        public int GebindedefinitionID
        {
            get
            {
                return gebindedefinitionID;
            }
            set
            {
                if (gebindedefinitionID != value)
                {
                    if (value > 0)
                    {
                        this.Gebindedefinition = Gebindedefinition.GetGebindedefinition(value, Datenbankverbindung);
                    }
                    else
                    {
                        this.Gebindedefinition = null;
                    }
                }
                gebindedefinitionID = value;
            }
        }

        public int ID { get; private set; }

        /// <summary>
        /// Read-only here; it changes only through the LagerEinzelObjekt setter or when a loader
        /// writes the backing field.
        /// </summary>
        public int LagereinzelObjektID { get { return lagereinzelobjektID; } }

        public int VariantenID { get; private set; }

        /// <summary>
        /// Removes only the gebinde row with this ID; the object in memory and its image are left
        /// as they are.
        /// </summary>
        public void Delete()
        {
            this.Datenbankverbindung.nonquery("DELETE FROM gebinde WHERE GebindeID = ?", new DatabaseLibrary.Parameter("GebindeID", this.ID));
        }

        /// <summary>
        /// Finds the next number in the form "&lt;item number&gt;-&lt;n&gt;". The first query takes
        /// the newest number with the item prefix across all variants, the second the newest for
        /// this variant. With neither found the result is "&lt;item number&gt;-1". If only the
        /// prefix match exists, it is incremented. If incrementing the variant's latest gives a
        /// number already in use, e.g. by another variant numbered later, the prefix match is
        /// incremented to step past it. Otherwise the variant's
        /// latest is incremented, e.g. "A100-4" becomes "A100-5", assuming Laufnummer.Increment
        /// raises the trailing counter.
        /// </summary>
        private String GetNächsteFreieGebindenummer()
        {
            String sqlStatement1 = "SELECT aGebindenummer\r\n" +
                                  "FROM gebinde\r\n" +
                                  "WHERE GebindeID IN (\r\n" +
	                             $"\tSELECT MAX(GebindeID) \r\n" +
	                             $"\tFROM gebinde \r\n" +
	                             $"\tWHERE aGebindenummer LIKE ?)";

            // The LIKE pattern matches any number that starts with the item number and a hyphen,
            // whatever the variant. MAX(GebindeID) picks the row inserted last among them.
            DatabaseLibrary.IDataReaderEx res = Datenbankverbindung.getResultReaderEx(sqlStatement1, new DatabaseLibrary.Parameter("aGebindenummer", artikel.Artikelnummer + "-%"));
            String gebindenummer1 = "";
            if (res.Read())
            { 
                gebindenummer1 = res.GetString("aGebindenummer");
            }
            
            // Variant-specific lookup; the variant ID is written into the SQL text rather than
            // passed as a parameter.
            String sqlStatement = "SELECT aGebindenummer \r\n" +
                                  "FROM gebinde\r\n" +
                                  "WHERE GebindeID IN (\r\n" +
                                 $"\tSELECT MAX(GebindeID) \r\n" +
                                 $"\tFROM gebinde \r\n" +
                                 $"\tWHERE aGebindenummer IS NOT NULL AND VariantenID={artikel.ID})";
            res = Datenbankverbindung.getResultReaderEx(sqlStatement);
            // Read positions the reader on the row; Rows is then used to tell whether this variant
            // has any numbered container at all.
            res.Read();
            if (res.Rows == 0 && gebindenummer1 == "")
            {
                return artikel.Artikelnummer + "-" + "1";
            }
            else if (res.Rows == 0)
            {
                return Laufnummer.Increment(gebindenummer1);
            }
            else if (Datenbankverbindung.getScalar("SELECT GebindeID FROM gebinde WHERE aGebindenummer = ?", new DatabaseLibrary.Parameter("aGebindenummer", Laufnummer.Increment(res.GetString("aGebindenummer")))) != null)
            {
                return Laufnummer.Increment(gebindenummer1);
            }
            else
            {
                return Laufnummer.Increment(res.GetString("aGebindenummer"));
            }
        }

        /// <summary>
        /// Builds all parameters first, then writes the row and the image inside one transaction.
        /// Any exception rolls the transaction back and is thrown again to the caller.
        /// </summary>
        public void Save()
        {
            try
            {
                int? lagerPlatzID = null;

                // A null LagerPlatz is written through NullsafeInt(0), a LagerPlatz ID of -1
                // through NullsafeInt(-1), and any other ID as is. An empty Gebindenummer is
                // stored as DBNull. Each dimension is split into a value column and a unit column.
                // When FertigungsauftragpositionID is -1, lagerPlatzID is written, which is still
                // null at this point; otherwise the position ID is written.
                DatabaseLibrary.Parameter[] sqlParameter = new DatabaseLibrary.Parameter[]
                {
                    new DatabaseLibrary.Parameter("VariantenID", this.artikel.ID),
                    new DatabaseLibrary.Parameter("LagerPlatzID", this.LagerPlatz == null ? DatabaseLibrary.DbConnection.NullsafeInt(0) : this.LagerPlatz.ID == -1 ? DatabaseLibrary.DbConnection.NullsafeInt(this.LagerPlatz.ID) : this.LagerPlatz.ID ),
                    new DatabaseLibrary.Parameter("LagerEinzelObjektID", DatabaseLibrary.DbConnection.NullsafeInt(this.LagereinzelObjektID)),
                    String.IsNullOrEmpty(this.Gebindenummer) ? new DatabaseLibrary.Parameter("aGebindenummer", DBNull.Value) : new DatabaseLibrary.Parameter("aGebindenummer", this.Gebindenummer),
                    new DatabaseLibrary.Parameter("aBeschreibung", this.Beschreibung),
                    new DatabaseLibrary.Parameter("aBezeichnung", String.IsNullOrEmpty(Bezeichnung) ? "" : Bezeichnung),
                    new DatabaseLibrary.Parameter("bArchiv", this.Archiv),
                    new WertParameter("fpLaenge", this.Länge),
                    new EinheitParameter("fpLaengeWE", this.Länge),
                    new WertParameter("fpBreite", this.Breite),
                    new EinheitParameter("fpBreiteWE", this.Breite),
                    new WertParameter("fpHoehe", this.Höhe),
                    new EinheitParameter("fpHoeheWE", this.Höhe),
                    new DatabaseLibrary.Parameter("fpMenge", this.Menge),
                    new DatabaseLibrary.Parameter("FapID", this.FertigungsauftragpositionID == -1 ? lagerPlatzID : this.FertigungsauftragpositionID),
                    new DatabaseLibrary.Parameter("GebindedefinitionID", DatabaseLibrary.DbConnection.NullsafeInt(this.gebindedefinitionID))
                };

                Datenbankverbindung.BeginTransaction_OBSOLETE();

                // IstNeu is cleared and the generated key is kept in ID, so later calls to Save
                // update the same row.
                if (IstNeu == true)
                {
                    this.IstNeu = false;
                    ID = Datenbankverbindung.InsertValues_ID("gebinde", sqlParameter);
                }
                else
                {
                    Datenbankverbindung.UpdateValues("gebinde", "GebindeID =" + ID, sqlParameter);
                }
                // The image is saved only when its ID is positive.
                if (Image != null && Image.ID > 0)
                {
                    Image.Save();
                }
                Datenbankverbindung.Commit_OBSOLETE();
            }
            catch (Exception f1Ex)
            {
                Datenbankverbindung.Rollback_OBSOLETE();
                throw f1Ex;
            }
        }

        /// <summary>
        /// Returns null when no row has this ID. Any exception while reading is replaced by
        /// ZephirRecordNotFoundException. Its message holds the number and designation read so far,
        /// which may still be empty. IstNeu stays false, so a Save on the result updates the row.
        /// </summary>
        public static Gebinde LadenMitGebindeID(int ID)
        {
            Gebinde neuesGebinde = new Gebinde();
            try
            {
                DatabaseLibrary.IDataReaderEx res = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT * FROM gebinde g WHERE g.GebindeID = " + ID);
                if (!res.Read())
                    return null;

                neuesGebinde.ID = res.GetInt32("GebindeID");
                neuesGebinde.Gebindenummer = res.GetString("aGebindenummer");
                neuesGebinde.artikel = Variante.Load(res.GetInt32("VariantenID"));
                neuesGebinde.Bezeichnung = res.GetString("aBezeichnung");
                neuesGebinde.Beschreibung = res.GetString("aBeschreibung");
                // Dimensions missing from the row come back null and are replaced below by 0 cm,
                // as in the Variante constructor.
                neuesGebinde.Länge = WE.GetWertEinheit(res, "fpLaenge");
                neuesGebinde.Breite = WE.GetWertEinheit(res, "fpBreite");
                neuesGebinde.Höhe = WE.GetWertEinheit(res, "fpHoehe");
                neuesGebinde.Menge = res.GetDecimal("fpMenge");
                if (neuesGebinde.Länge == null)
                {
                    neuesGebinde.Länge = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
                }
                if (neuesGebinde.Breite == null)
                {
                    neuesGebinde.Breite = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
                }
                if (neuesGebinde.Höhe == null)
                {
                    neuesGebinde.Höhe = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
                }
                neuesGebinde.Archiv = res.GetBoolean("bArchiv");
                // The storage object is built at once only for a positive ID.
                neuesGebinde.lagereinzelobjektID = res.GetNullsafeInt("LagerEinzelObjektID", 0);
                if ((neuesGebinde.lagereinzelobjektID > 0))
                {
                    neuesGebinde.lagereinzelobjekt = new LagerEinzelobjekt(neuesGebinde.lagereinzelobjektID);
                }
                // The backing field is set directly, bypassing the property setter, so the Menge
                // read above is not reset; the definition itself is loaded on first access.
                neuesGebinde.gebindedefinitionID = res.GetNullsafeInt("GebindedefinitionID", 0);
                neuesGebinde.LagerPlatz = LagerManager.GetLagerPlatz(res.GetNullsafeInt("LagerPlatzID", 0));
                neuesGebinde.FertigungsauftragpositionID = res.GetNullsafeInt("FapID", -1);
                
                neuesGebinde.Datenbankverbindung = DatabaseLibrary.DbConnection.Current;
                neuesGebinde.Image = new GebindeImage(neuesGebinde.ID);
                return neuesGebinde;
            }
            catch
            {
                throw new DatabaseLibrary.ZephirRecordNotFoundException(String.Concat(new string[] { "Beim Laden des Gebindes \"", neuesGebinde.Gebindenummer, " - ", neuesGebinde.Bezeichnung, "\" ist ein Fehler aufgetreten!" }));
            }
        }

        /// <summary>
        /// Reads the first row whose LagerPlatzID column equals the argument, fills the object like
        /// LadenMitGebindeID does, and returns null when no row matches.
        /// </summary>
        public static Gebinde LadenMitLagerEinzelObjektID(int ID)
        {

            Gebinde neuesGebinde = new Gebinde();
            try
            {
                DatabaseLibrary.IDataReaderEx res = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT * FROM gebinde g WHERE g.LagerPlatzID = " + ID);
                if (!res.Read())
                    return null;

                {
                    neuesGebinde.ID = res.GetInt32("GebindeID");
                    neuesGebinde.Gebindenummer = res.GetString("aGebindenummer");
                    neuesGebinde.artikel = Variante.Load(res.GetInt32("VariantenID"));
                    neuesGebinde.Bezeichnung = res.GetString("aBezeichnung");
                    neuesGebinde.Beschreibung = res.GetString("aBeschreibung");
                    neuesGebinde.Länge = WE.GetWertEinheit(res, "fpLaenge");
                    neuesGebinde.Breite = WE.GetWertEinheit(res, "fpBreite");
                    neuesGebinde.Höhe = WE.GetWertEinheit(res, "fpHoehe");
                    neuesGebinde.Menge = res.GetDecimal("fpMenge");
                    if (neuesGebinde.Länge == null)
                    {
                        neuesGebinde.Länge = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
                    }
                    if (neuesGebinde.Breite == null)
                    {
                        neuesGebinde.Breite = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
                    }
                    if (neuesGebinde.Höhe == null)
                    {
                        neuesGebinde.Höhe = new WertEinheit(0, EinheitenTabelle.GetEinheitByMatchCode("cm"));
                    }
                    neuesGebinde.Archiv = res.GetBoolean("bArchiv");
                    neuesGebinde.lagereinzelobjektID = res.GetNullsafeInt("LagerEinzelObjektID", 0);
                    // Unlike LadenMitGebindeID, this constructs the LagerEinzelobjekt even when
                    // the ID read is 0.
                    neuesGebinde.lagereinzelobjekt = new LagerEinzelobjekt(neuesGebinde.lagereinzelobjektID);
                    neuesGebinde.gebindedefinitionID = res.GetNullsafeInt("GebindedefinitionID", 0);
                    neuesGebinde.LagerPlatz = LagerManager.GetLagerPlatz(res.GetNullsafeInt("LagerPlatzID", 0));
                    neuesGebinde.FertigungsauftragpositionID = res.GetNullsafeInt("FapID", -1);
                    neuesGebinde.Datenbankverbindung = DatabaseLibrary.DbConnection.Current;
                    neuesGebinde.Image = new GebindeImage(neuesGebinde.ID);
                    return neuesGebinde;
                }
            }
            catch
            {
                throw new DatabaseLibrary.ZephirRecordNotFoundException(String.Concat(new string[] { "Beim Laden des Gebindes \"", neuesGebinde.Gebindenummer, " - ", neuesGebinde.Bezeichnung, "\" ist ein Fehler aufgetreten!" }));
            }
        }
    }
}
