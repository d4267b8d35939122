/*
 * Keeps one Intrastat report line in a ZephirDataRow and writes it to the
 * intrastatmeldungspositionen table. The constructor binds the row to a report, normalises its
 * mass and can save at once. The properties read and write row columns directly, but the three
 * country and region properties read a code column and write a different ID column. Save turns
 * those codes and the transaction-type number into IDs through separate lookups, then inserts or
 * updates inside a transaction. Kopieren fills this row from another position, and Löschen removes
 * the row through its DataTable.
 */
using DatabaseLibrary;

namespace Logistik.Intrastat
{
    /// <summary>
    /// One line of the Intrastat report, wrapping a data row; properties read and write row columns
    /// directly.
    /// </summary>
    public class IntraMeldPos
    {
        /// <summary>
        /// No property has a backing field, so every value lives in this row, and Save reads them
        /// back through the properties.
        /// </summary>
        private DatabaseLibrary.ZephirDataRow zdr;
        /// <summary>
        /// Captured at construction and used only by Löschen; Save fetches DbConnection.Current
        /// again on its own.
        /// </summary>
        private DbConnection dbConn;

        public bool AktualisiertePos;

        /// <summary>
        /// Weight is normalised in the row before any save; Speichern stores immediately, with
        /// Isnew choosing insert over update.
        /// </summary>
        public IntraMeldPos(DatabaseLibrary.ZephirDataRow ZDR, bool Isnew, int IntraStatID, bool Speichern)
        {
            zdr = ZDR;
            // Overwrites whatever report ID the row held, so the position always belongs to the
            // report passed in.
            IntraMeldungsID = IntraStatID;
            dbConn = DatabaseLibrary.DbConnection.Current;

            // A weight unit is set: the mass is converted to unit 19 so every stored weight uses
            // one unit.
            if (zdr.GetNullsafeInt("fpGewichtWE", 0) != 0)
            {
                // The mass is read as a decimal and wrapped with the unit whose ID is stored in
                // fpGewichtWE.
                var WE = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(zdr.GetDecimal("Eigenmasse"), WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(zdr.GetNullsafeInt("fpGewichtWE", 0)));
                WE.ConvertTo(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.LadeEinheitDurchID(19));
                // The converted value is read from WE.Wert after ConvertTo and written back over
                // the original mass.
                zdr["Eigenmasse"] = WE.Wert;
            }
            else
            {
                // Without a unit the mass is taken as an integer, so fractional digits are lost.
                zdr["Eigenmasse"] = zdr.GetNullsafeInt("Eigenmasse", 0);
            }
            // Reading with a default of 0 and writing back through the setter turns a null key
            // into 0, so the GetInt32 getter used by Save(true) finds a value.
            MeldungsPositionenID = zdr.GetNullsafeInt("MeldungsPositionenID", 0);

            // When Speichern is false, the row is only changed in memory and nothing reaches the
            // database.
            if (Speichern)
                Save(!Isnew);
        }

        public WindowsControlLibrary.Belege.BelegTyp BelegTyp
        {
            // The column holds the enum's integer value, and the setter casts back to int so the
            // row never holds the enum type itself.
            get { return (WindowsControlLibrary.Belege.BelegTyp)zdr.GetInt32("BelegTyp"); }
            set { zdr["BelegTyp"] = (int)value; }
        }

        /// <summary>
        /// Reads as an int, so a converted decimal mass must fit an int.
        /// </summary>
        public int EigenMasse
        {
            get { return zdr.GetNullsafeInt("Eigenmasse", 0); }
            set { zdr["Eigenmasse"] = value; }
        }

        /// <summary>
        /// The two-digit number of the transaction type (GeschaeftsArtNr); Save looks up its ID.
        /// </summary>
        public int GeschaeftsArt
        {
            get { return zdr.GetNullsafeInt("GeschaeftsArtNr", 0); }
            set { zdr["GeschaeftsArtNr"] = value; }
        }

        public int IntraMeldungsID
        {
            // These four getters use GetInt32 with no default, unlike the null-safe getters below
            // that fall back to 0.
            get { return zdr.GetInt32("IntraMeldungsID"); }
            set { zdr["IntraMeldungsID"] = value; }
        }

        public int Inventurschlüssel
        {
            // Save writes this value to the InventurLagerbuchungID column.
            get { return zdr.GetInt32("InventurLagerBuchungID"); }
            set { zdr["InventurLagerBuchungID"] = value; }
        }

        public int MeldungsPositionenID
        {
            get { return zdr.GetInt32("MeldungsPositionenID"); }
            set { zdr["MeldungsPositionenID"] = value; }
        }

        public int Menge
        {
            get { return zdr.GetInt32("Menge"); }
            set { zdr["Menge"] = value; }
        }

        public int Positionsschlüssel
        {
            // Maps to the purchase article position key EinkaufArtikelPositionenID, the column
            // Save writes it to.
            get { return zdr.GetInt32("EinkaufArtikelPositionenID"); }
            set { zdr["EinkaufArtikelPositionenID"] = value; }
        }

        public int RechnungsBetrag
        {
            get { return zdr.GetNullsafeInt("RechnungsBetrag", 0); }
            set { zdr["RechnungsBetrag"] = value; }
        }

        public int StatistischerWarenwert
        {
            get { return zdr.GetNullsafeInt("StatistischerWarenwert", 0); }
            set { zdr["StatistischerWarenwert"] = value; }
        }

        public int VariantenID
        {
            get { return zdr.GetNullsafeInt("VariantenID", 0); }
            set { zdr["VariantenID"] = value; }
        }

        /// <summary>
        /// The getter reads the short code from aBestimmungsUrsprungsRegion while the setter writes
        /// BestimmungsUrsprungsRegionID; the same split applies to both country properties.
        /// </summary>
        public string BestimmungsUrsprungsRegion
        {
            get
            {
                string ret = zdr.GetString("aBestimmungsUrsprungsRegion");
                // A null column reads as an empty string, so Save always has a string to pass to
                // ValueToDBValue.
                if (ret is not null)
                    return ret;
                else
                    return "";
            }
            set { zdr["BestimmungsUrsprungsRegionID"] = value; }
        }

        public string UrsprungsLand
        {
            get
            {
                string ret = zdr.GetString("aUrsprungsLand");
                if (ret is not null)
                    return ret;
                else
                    return "";
            }
            set { zdr["UrsprungsLandID"] = value; }
        }

        public string VersendungsBestimmungsLand
        {
            get
            {
                string ret = zdr.GetString("aVersendungsBestimmungsLand");
                if (ret is not null)
                    return ret;
                else
                    return "";
            }
            set { zdr["VersendungsBestimmungsLandID"] = value; }
        }

        public string WarenBezeichnung
        {
            get
            {
                // Unlike the three code properties, WarenBezeichnung and WarenNummer read and
                // write the same column.
                string ret = zdr.GetString("aWarenBezeichnung");
                if (ret is not null)
                    return ret;
                else
                    return "";
            }
            set { zdr["aWarenBezeichnung"] = value; }
        }

        public string WarenNummer
        {
            get
            {
                string ret = zdr.GetString("aWarenNummer");
                if (ret is not null)
                    return ret;
                else
                    return "";
            }
            set { zdr["aWarenNummer"] = value; }
        }

        /// <summary>
        /// Removes the row through its table inside a transaction; any failure is rolled back and
        /// replaced by a generic translated message.
        /// </summary>
        public void Löschen()
        {
            try
            {
                // The transaction runs on the connection captured in the constructor, not on the
                // current one at call time.
                dbConn.BeginTransaction_OBSOLETE();
                // Delete only marks the row. Table.Update then sends the deletion, together with
                // any other pending changes in that table, inside the transaction.
                zdr.Delete();
                zdr.Table.Update();
                dbConn.Commit_OBSOLETE();
            }
            catch (System.Exception)
            {
                dbConn.Rollback_OBSOLETE();
                // The original exception is dropped, so the caller sees only the translated text.
                throw new System.Exception(WindowsControlLibrary.Globalization.Sprachtools.Translate("Löschen nicht möglich."));
            }
        }

        /// <summary>
        /// Copies every content field except IntraMeldungsID and MeldungsPositionenID, so the copy
        /// keeps its own report and key.
        /// </summary>
        public void Kopieren(IntraMeldPos Pos)
        {
            BelegTyp = Pos.BelegTyp;
            // The codes go straight into the a-columns, because the property setters would write
            // the ID columns. Afterwards the copy's getters return the source's codes, and its
            // next Save resolves them again.
            zdr["aBestimmungsUrsprungsRegion"] = Pos.BestimmungsUrsprungsRegion;
            EigenMasse = Pos.EigenMasse;
            GeschaeftsArt = Pos.GeschaeftsArt;
            Inventurschlüssel = Pos.Inventurschlüssel;
            Menge = Pos.Menge;
            Positionsschlüssel = Pos.Positionsschlüssel;
            RechnungsBetrag = Pos.RechnungsBetrag;
            StatistischerWarenwert = Pos.StatistischerWarenwert;
            zdr["aUrsprungsLand"] = Pos.UrsprungsLand;
            VariantenID = Pos.VariantenID;
            zdr["aVersendungsBestimmungsLand"] = Pos.VersendungsBestimmungsLand;
            WarenBezeichnung = Pos.WarenBezeichnung;
            WarenNummer = Pos.WarenNummer;
        }

        /// <summary>
        /// Codes are resolved to IDs before the transaction begins; an unknown country or region
        /// code becomes 0.
        /// </summary>
        public void Save(bool Update)
        {
            int VersendungsbestimmungsID, ursprungslandId, ursprungslandbundID, GeschaeftsartID;
            var TempDB = DbConnection.Current;
            // Only the first matching row is read. The code is formatted by ValueToDBValue and
            // joined into the SQL text.
            using (var IDR = TempDB.getResultReaderEx("SELECT LandID FROM land WHERE aIntrastatKrzZeichen=" + DbTools.ValueToDBValue(VersendungsBestimmungsLand)))
            {
                if (IDR.Read())
                {
                    // A matching row whose LandID is null also gives 0, the same as no match.
                    VersendungsbestimmungsID = IDR.GetNullsafeInt("LandID", 0);
                }
                else { VersendungsbestimmungsID = 0; }
            }
            using (var IDR = TempDB.getResultReaderEx("SELECT LandID FROM land WHERE aIntrastatKrzZeichen=" + DbTools.ValueToDBValue(UrsprungsLand)))
            {
                if (IDR.Read())
                {
                    ursprungslandId = IDR.GetNullsafeInt("LandID", 0);
                }
                else { ursprungslandId = 0; }
            }
            // Regions are looked up in bundesland by aIntrastatKuerzel, not in land like the two
            // countries.
            using (var IDR = TempDB.getResultReaderEx("SELECT BundID  FROM bundesland WHERE aIntrastatKuerzel=" + DbTools.ValueToDBValue(BestimmungsUrsprungsRegion)))
            {
                if (IDR.Read())
                {
                    ursprungslandbundID = IDR.GetNullsafeInt("BundID", 0);
                }
                else { ursprungslandbundID = 0; }
            }
            // An unknown transaction type becomes -1 instead of 0, so it is handled differently
            // from the other lookups when passed to NullsafeInt.
            using (var IDR = TempDB.getResultReaderEx("SELECT IntraGeschArtID FROM intrastatgeschaftsart WHERE GeschArtNr=" + GeschaeftsArt.ToString()))
            {
                // The number is formatted with ToString and joined into the SQL text, so the
                // lookup uses the two-digit number, not an ID.
                if (IDR.Read())
                {
                    GeschaeftsartID = IDR.GetNullsafeInt("IntraGeschArtID", 0);
                }
                else { GeschaeftsartID = -1; }
            }

            try
            {
                // All four lookups have finished, and their readers are disposed, before the
                // transaction opens, so the transaction covers only the single write.
                TempDB.BeginTransaction_OBSOLETE();
                // Update false inserts and stores the new key in the row, so a later Save(true)
                // updates that row.
                if (Update == false)
                {
                    // The new key goes through the setter into zdr, so the row and this object
                    // agree on the key after insert.
                    MeldungsPositionenID = TempDB.InsertValues_ID("intrastatmeldungspositionen", new DatabaseLibrary.Parameter[] {
                        new DatabaseLibrary.Parameter("IntraMeldungsID",IntraMeldungsID),
                        new DatabaseLibrary.Parameter("aWarenNummer", WarenNummer),
                        new DatabaseLibrary.Parameter("aWarenBezeichnung", WarenBezeichnung),
                        new DatabaseLibrary.Parameter("VersendungsBestimmungsLandID", DbConnection.NullsafeInt(VersendungsbestimmungsID)),
                        new DatabaseLibrary.Parameter("BestimmungsUrsprungsRegionID", DbConnection.NullsafeInt(ursprungslandbundID)),
                        new DatabaseLibrary.Parameter("UrsprungsLandID", DbConnection.NullsafeInt(ursprungslandId)),
                        new DatabaseLibrary.Parameter("GeschaeftsArtID", DbConnection.NullsafeInt(GeschaeftsartID)),
                        new DatabaseLibrary.Parameter("Eigenmasse", EigenMasse),
                        new DatabaseLibrary.Parameter("Menge", Menge),
                        new DatabaseLibrary.Parameter("RechnungsBetrag",RechnungsBetrag ),
                        new DatabaseLibrary.Parameter("StatistischerWarenwert",StatistischerWarenwert
                   ),new DatabaseLibrary.Parameter("BelegTyp", BelegTyp),
                   new DatabaseLibrary.Parameter("VariantenID", VariantenID),
                   new DatabaseLibrary.Parameter("EinkaufArtikelPositionenID", Positionsschlüssel),
                   new DatabaseLibrary.Parameter("InventurLagerbuchungID", Inventurschlüssel)});
                }
                else
                {
                    // The update finds its row by the key held in zdr. The column list matches the
                    // insert, so both branches write the same fields.
                    TempDB.UpdateValues("intrastatmeldungspositionen", "MeldungsPositionenID=" + MeldungsPositionenID.ToString(), new DatabaseLibrary.Parameter[] {
                        new DatabaseLibrary.Parameter("IntraMeldungsID",IntraMeldungsID),
                        new DatabaseLibrary.Parameter("aWarenNummer", WarenNummer),
                        new DatabaseLibrary.Parameter("aWarenBezeichnung", WarenBezeichnung),
                        new DatabaseLibrary.Parameter("VersendungsBestimmungsLandID", DbConnection.NullsafeInt(VersendungsbestimmungsID)),
                        new DatabaseLibrary.Parameter("BestimmungsUrsprungsRegionID", DbConnection.NullsafeInt(ursprungslandbundID)),
                        new DatabaseLibrary.Parameter("UrsprungsLandID", DbConnection.NullsafeInt(ursprungslandId)),
                        new DatabaseLibrary.Parameter("GeschaeftsArtID", DbConnection.NullsafeInt(GeschaeftsartID)),
                        new DatabaseLibrary.Parameter("Eigenmasse", EigenMasse),
                        new DatabaseLibrary.Parameter("Menge", Menge),
                        new DatabaseLibrary.Parameter("RechnungsBetrag",RechnungsBetrag ),
                        new DatabaseLibrary.Parameter("StatistischerWarenwert",StatistischerWarenwert
                        ),new DatabaseLibrary.Parameter("BelegTyp", BelegTyp),
                        new DatabaseLibrary.Parameter("VariantenID", VariantenID),
                        new DatabaseLibrary.Parameter("EinkaufArtikelPositionenID", Positionsschlüssel),
                        new DatabaseLibrary.Parameter("InventurLagerbuchungID", Inventurschlüssel)
                        });
                }
                // Commit runs only after the insert or update returns. Any exception skips it and
                // reaches the rollback below.
                TempDB.Commit_OBSOLETE();
            }
            catch (System.Exception Ex)
            {
                TempDB.Rollback_OBSOLETE();
                // The original exception type and stack are lost; only the message is passed on.
                throw new System.ApplicationException(Ex.Message);
            }
        }
    }
}
