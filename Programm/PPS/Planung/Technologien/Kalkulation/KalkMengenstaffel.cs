/*
 * Represents one quantity tier of a calculation whose persisted state lives in a ZephirDataRow,
 * with every property reading or writing a column of that row. One pair of constructors adds a
 * fresh row to a KalkulationCollection's table and zeroes it, so the tier starts as new. The other
 * pair wraps an existing row and treats it as already stored. The tier belongs either to a
 * Kalkulation, which also supplies the surcharge percentages, or to KalkulationsEinstellungen.
 * Save writes the matching foreign key, inserting or updating depending on the new flag, and the
 * purchase price entries are loaded lazily by the tier's ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WindowsControlLibrary;
using DatabaseLibrary.Base;
using System.Collections;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System.Data;
using Fenvito.Dal.Schema;
using PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen;

namespace PPS.Planung.Technologien.Kalkulation
{
    /// <summary>
    /// Not disposable here; the suppression only silences the analyzer rule named in the attribute.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class KalkMengenStaffel : IDatensatz, WindowsControlLibrary.Interfaces.IKalkMengenStaffel, IDatabaseRow
    {
        #region private fields

        /// <summary>
        /// Set only by the Init overload that adds a new row; Save uses it to choose insert over
        /// update and clears it after a successful commit.
        /// </summary>
        private bool isnew;
        private DbConnection dbConn;
        /// <summary>
        /// Single source of truth for all column values; its ObjektIndex slot is pointed back at
        /// this instance so the row can find its owning object.
        /// </summary>
        private ZephirDataRow zdr;
        /// <summary>
        /// Null for tiers built from a Technologie or from KalkulationsEinstellungen; when null the
        /// surcharge properties return 0 and Save writes a null KalkulationsID.
        /// </summary>
        private Kalkulation kalkulation;
        /// <summary>
        /// Set instead of kalkulation by the Technologie and settings constructors; Save writes its
        /// ID as TechnologieKalkEinstellungID or null.
        /// </summary>
        private KalkulationsEinstellungen kalkeinstellungen;
        private KalkEKPCollection kalkEKPCollection;
        #endregion
        #region public fields

        public bool WurdeÜbernommen;
        #endregion
        #region properties

        /// <summary>
        /// Queried once on first access and then cached, so entries added to the database later are
        /// not seen by this instance.
        /// </summary>
        public KalkEKPCollection KalkEKPCollection => this.kalkEKPCollection ?? (this.kalkEKPCollection = this.GetKalkEKPs());

        public decimal GesamtKostenMaterial
        {
            // Rounded to six decimals both on write and on read, so values put into the row by
            // other code are also normalised here.
            get { return FMath.Round(this.zdr.GetDecimal("fpGesamtKostenMaterial"), 6); }
            set { this.zdr["fpGesamtKostenMaterial"] = FMath.Round(value, 6); }
        }

        public decimal GesamtKostenMaterialMitZuschlag
        {
            get
            {
                if (this.kalkulation == null)
                {
                    return 0;
                }

                // Treats FaktorMaterial as a percentage added on top of the base cost (100 +
                // factor, divided by 100).
                return FMath.Round(this.GesamtKostenMaterial * ((100 + this.kalkulation.FaktorMaterial) / 100), 6);
            }
        }
        public decimal GesamtKostenLohn
        {
            get { return FMath.Round(this.zdr.GetDecimal("fpGesamtKostenLohn"), 6); }
            set { this.zdr["fpGesamtKostenLohn"]  = FMath.Round(value, 6); }
        }

        public decimal GesamtKostenLohnMitZuschlag
        {
            get 
            {
                if (this.kalkulation == null)
                {
                    return 0;
                }
                // Same percentage surcharge scheme as material, using the calculation's personnel
                // factor.
                return FMath.Round(this.GesamtKostenLohn * ((100 + this.kalkulation.FaktorPersonal) / 100), 6);
            }
        }

        public decimal GesamtKostenMaschine
        {
            get { return FMath.Round(this.zdr.GetDecimal("fpGesamtKostenMaschine"), 6); }
            set { this.zdr["fpGesamtKostenMaschine"]  = FMath.Round(value, 6); }
        }
        public decimal GesamtKostenMaschineMitZuschlag
        {
            get 
            {
                if (this.kalkulation == null)
                {
                    return 0;
                }
                // Same scheme, using the calculation's resource factor.
                return FMath.Round(this.GesamtKostenMaschine * ((100 + this.kalkulation.FaktorRessourcen) / 100), 6);
            }
        }
        public decimal GesamtKostenFremdleistung
        {
            get { return FMath.Round(this.zdr.GetDecimal("fpGesamtKostenFremdleistung"), 6); }
            set { this.zdr["fpGesamtKostenFremdleistung"] = FMath.Round(value, 6); }
        }

        public decimal GesamtKostenFremdleistungMitZuschlag
        {
            get 
            {
                if (this.kalkulation == null)
                {
                    return 0;
                }
                // Same scheme, using the calculation's external-service factor.
                return FMath.Round(this.GesamtKostenFremdleistung * ((100 + this.kalkulation.FaktorFremdleistung) / 100), 6);
            }
        }
        public decimal SelbstkostenMitZuschlag
        {
            // Backed by the fpVK column, the same column Save writes under that name.
            get { return FMath.Round(this.zdr.GetDecimal("fpVK"), 6); }
            set { this.zdr["fpVK"] = FMath.Round(value, 6); }
        }
        public decimal Selbstkosten
        {
            get { return FMath.Round(this.zdr.GetDecimal("fpSelbstkosten"), 6); }
            set { this.zdr["fpSelbstkosten"] = FMath.Round(value, 6); }
        }
        public decimal FaktorVK
        {
            // Unlike the cost columns, this factor is stored and returned without rounding.
            get { return this.zdr.GetDecimal("fpKalkVKFaktor"); }
            set { this.zdr["fpKalkVKFaktor"] = value; }
        }

        public ulong GesamtDurchlaufzeit
        {
            get { return (ulong)this.zdr.GetInt64("fpGesamtDurchlaufzeit"); }
            set { this.zdr["fpGesamtDurchlaufzeit"] = value; }
        }

        public ulong GesamtDurchlaufzeitNetto
        {
            get { return (ulong)this.zdr.GetInt64("DurchlaufzeitNetto"); }
            set { this.zdr["DurchlaufzeitNetto"] = value; }
        }

        public ulong DurchlaufzeitAnteilFL
        {
            get { return (ulong)this.zdr.GetInt64("DurchlaufzeitNurFL"); }
            set { this.zdr["DurchlaufzeitNurFL"] = value; }
        }

        public WertEinheit MengeAb
        {
            get { return WE.GetWertEinheit(this.zdr, "MengeAb"); }
            set 
            {
                // Stores the number and the unit ID in two separate columns; value and
                // value.AktEinheit must both be non-null or this throws.
                this.zdr["MengeAb"] = value.Wert;
                this.zdr["MengeAbWE"] = value.AktEinheit.ID;
            }
        }

        public decimal Faktor
        {
            // Read through the null-safe getter, and Save also passes it through NullSafeDecimal
            // before writing.
            get { return this.zdr.GetNullsafeDecimal("fpFaktor"); }
            set { this.zdr["fpFaktor"] = value; }
        }
        public int ID
        {
            get
            {
                // For a new tier this holds whatever the fresh row contains until Save assigns the
                // ID returned by the insert.
                return this.zdr.GetInt32("KalkMengenStaffelID");
            }
            set
            {
                this.zdr["KalkMengenStaffelID"] = value;
            }
        }

        public ZephirDataRow Row
        {
            get { return this.zdr; }
        }

        /// <summary>
        /// Returns the owning calculation, or null for tiers that belong to technology settings.
        /// </summary>
        public Kalkulation GetKalkulation
        {
            get
            {
                if (this.kalkulation == null)
                {
                    return null;
                }
                else
                {
                    return this.kalkulation;
                }
            }
        }
        #endregion
        #region con-/destructor

        /// <summary>
        /// Konstruktor Kalkulationsmengenstaffeln
        /// </summary>
        /// <param name="kalkCollection">Kalkulationsmengenstaffelliste der Kalkulation</param>
        public KalkMengenStaffel(KalkulationCollection kalkCollection, Kalkulation kalkulation)
        {
            // Checked before Init so that no orphan row is added to the collection's table when
            // the argument is missing.
            if (kalkulation == null)
            {
                throw new ArgumentNullException(Sprachtools.Translate("Fehler beim Initialisieren einer der Mengenstaffel. Es wurde keine gültige Kalkulation übergeben."));
            }
            this.Init(kalkCollection);
            this.kalkulation = kalkulation;
            // The starting quantity is zero in the calculation's lot-size unit, falling back to
            // the unit with ID 32 when no lot size or unit is set.
            if (this.kalkulation.Losgröße != null
                && this.kalkulation.Losgröße.AktEinheit != null)
            {
                this.MengeAb = new WertEinheit(decimal.Zero, kalkulation.Losgröße.AktEinheit);
            }
            else
            {
                this.MengeAb = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(32));
            }
        }

        /// <summary>
        /// Konstruktor KalkMengenstaffel
        /// </summary>
        /// <param name="kalkCollection">MengenstaffelCollection</param>
        public KalkMengenStaffel(KalkulationCollection kalkCollection, Technologie technologie)
        {
            if (technologie == null)
            {
                throw new ArgumentNullException(Sprachtools.Translate("Fehler beim Initialisieren einer der Mengenstaffel. Es wurde keine gültige Technologie übergeben."));
            }
            this.Init(kalkCollection);
            // Only the technology's settings are kept; kalkulation stays null, so the MitZuschlag
            // properties return 0 for this tier.
            this.kalkeinstellungen = technologie.KalkulationsEinstellungen;
            if (technologie.Losgröße != null
                && technologie.Losgröße.AktEinheit != null)
            {
                this.MengeAb = new WertEinheit(decimal.Zero, technologie.Losgröße.AktEinheit);
            }
            else
            {
                this.MengeAb = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(32));
            }
        }
        /// <summary>
        /// Adds a new row to the collection's table and zeroes the totals and lead times so that reads
        /// don't hit null columns. The tier stays new until Save inserts it.
        /// </summary>
        private void Init(KalkulationCollection kalkCollection)
        {
            this.dbConn = DbConnection.Current;
            // The row joins the collection's table right away, so the tier is visible there before
            // it has ever been saved.
            this.zdr = kalkCollection.Table.AddDataRow();
            this.zdr[this.zdr.ObjektIndex] = this;
            Selbstkosten = 0;
            FaktorVK = 0;
            SelbstkostenMitZuschlag = 0;
            GesamtKostenFremdleistung = 0;
            GesamtKostenLohn = 0;
            GesamtKostenMaschine = 0;
            GesamtKostenMaterial = 0;
            GesamtDurchlaufzeit = 0;
            GesamtDurchlaufzeitNetto = 0;
            DurchlaufzeitAnteilFL = 0;
            this.Faktor = 0;
            this.isnew = true;
        }

        /// <summary>
        /// Wraps an already loaded row, leaving isnew false so Save issues an update; kalkulation
        /// is not checked and may be null.
        /// </summary>
        public KalkMengenStaffel(ZephirDataRow zdr, Kalkulation kalkulation)
        {
            this.kalkulation = kalkulation;
            this.Init(zdr);
        }

        public KalkMengenStaffel(ZephirDataRow zdr, KalkulationsEinstellungen kalkeinstellungen)
        {
            this.kalkeinstellungen = kalkeinstellungen;
            this.Init(zdr);
        }
        private void Init(ZephirDataRow zdr)
        {
            // Existing column values are kept as loaded, not zeroed.
            this.dbConn = DbConnection.Current;
            this.zdr = zdr;
            this.zdr[this.zdr.ObjektIndex] = this;

        }

        #endregion

        #region methods

        /// <summary>
        /// Methode speichert den Datensatz in die Datenbank
        /// </summary>
        public void Save()
        {
            try
            {
                // Recovers a connection if none was captured at construction.
                if (this.dbConn == null)
                {
                    this.dbConn = DbConnection.Current;
                }
                // Insert or update and commit run inside one transaction; any failure below rolls
                // it back in the catch.
                this.dbConn.BeginTransaction_OBSOLETE();

                ArrayList plist = new ArrayList();
                // MengeAb is passed twice, once as value and once as unit parameter, matching the
                // two columns the setter fills.
                plist.Add(new WertParameter("MengeAb", this.MengeAb));
                plist.Add(new EinheitParameter("MengeAbWE", this.MengeAb));
                plist.Add(new Parameter("fpVK", this.SelbstkostenMitZuschlag));
                plist.Add(new Parameter("fpSelbstkosten", this.Selbstkosten));
                plist.Add(new Parameter("fpKalkVKFaktor", this.FaktorVK));
                plist.Add(new Parameter("fpGesamtkostenMaterial", this.GesamtKostenMaterial));
                plist.Add(new Parameter("fpGesamtkostenLohn", this.GesamtKostenLohn));
                plist.Add(new Parameter("fpGesamtkostenMaschine", this.GesamtKostenMaschine));
                plist.Add(new Parameter("fpGesamtkostenFremdleistung", this.GesamtKostenFremdleistung));
                plist.Add(new Parameter("fpGesamtDurchlaufzeit", this.GesamtDurchlaufzeit));
                plist.Add(new Parameter("DurchlaufzeitNetto", this.GesamtDurchlaufzeitNetto));
                plist.Add(new Parameter("DurchlaufzeitNurFL", this.DurchlaufzeitAnteilFL));
                plist.Add(new Parameter("fpFaktor", this.Faktor.NullSafeDecimal()));


                // Exactly one owner key is normally filled; a tier with neither owner is saved
                // with both keys null.
                if (this.kalkulation == null)
                {
                    plist.Add(new Parameter("KalkulationsID", DBNull.Value));
                }
                else
                {
                    plist.Add(new Parameter("KalkulationsID", this.kalkulation.ID));
                }


                if (this.kalkeinstellungen == null)
                {
                    plist.Add(new Parameter("TechnologieKalkEinstellungID", DBNull.Value));
                }
                else
                {
                    plist.Add(new Parameter("TechnologieKalkEinstellungID", this.kalkeinstellungen.ID));
                }



                Parameter[] values = new Parameter[plist.Count];
                // CopyTo into Parameter[] requires every element to be a Parameter or a subtype,
                // which WertParameter and EinheitParameter must satisfy.
                plist.CopyTo(values);
                
                if (this.isnew)
                {
                    // The generated key is written back into the row, so later saves update this
                    // record and GetKalkEKPs queries by it.
                    this.ID = this.dbConn.InsertValues_ID("kalkMengenStaffel", values);
                }
                else
                {
                    // The filter is built from the integer ID, which points at the inserted record
                    // only after a successful first Save.
                    this.dbConn.UpdateValues("kalkMengenstaffel", "KalkMengenStaffelID = " + this.ID, values);
                }
                this.dbConn.Commit_OBSOLETE();

                // Reached only after commit; if anything fails, the tier stays new and a retry
                // will insert again.
                this.isnew = false;
            }
            catch (Exception ex)
            {

                this.dbConn.Rollback_OBSOLETE();
                // Rethrows only the message text, so the original exception type and stack trace
                // are lost to callers.
                throw new ApplicationException(ex.Message);
            }
        }
        /// <summary>
        /// Methode zum Löschen der Mengenstaffel
        /// </summary>
        public void Delete()
        {
            if (this.dbConn == null)
            {
                this.dbConn = DbConnection.Current;
            }
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                // Removes the database record only; the row stays in the collection's table and
                // isnew is not changed.
                string sql = "DELETE FROM KalkMengenStaffel WHERE KalkMengenStaffelID = ?";
                dbConn.nonquery(sql, new Parameter("KalkMengenStaffelID", this.ID));
                this.dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                // The original error message is embedded in a translated text, and the original
                // exception object is not kept.
                throw new ApplicationException(Sprachtools.Translate("Es ist ein Fehler beim Löschen aufgetreten!\nWeitere Informationen: {0}", ex.Message));
            }
        }
        #endregion


        // IDatensatz Member
        public void SetModified()
        {
            throw new NotImplementedException("Wurde noch nicht implementiert");
        }

        public void Discard()
        {
            throw new NotImplementedException("Wurde noch nicht implementiert");
        }

        public bool Modified
        {
            get { throw new NotImplementedException("Wurde noch nicht implementiert"); }
        }

        public bool IsNew
        {
            // True for tiers created through the collection constructors until their first
            // successful Save.
            get { return this.isnew; }
        }
        
        private KalkEKPCollection GetKalkEKPs()
        {
            string[] selectops = {
                $@"SELECT *
FROM {Tables.Kalkekp.TableName}
WHERE {Tables.Kalkekp.KalkMengenStaffelID.ColumnName} = ?;"
            };
            List<KalkEKP> kalkeinkaufspreise = new List<KalkEKP>();

            // Filters purchase price records by this tier's ID; the reader is disposed once the
            // collection has been built, and no matches yield an empty collection.
            using (DataReaderEx reader = dbConn.getResultReaderEx(selectops[0], new Parameter(Tables.Kalkekp.KalkMengenStaffelID.ColumnName, this.ID)))
            {
                while (reader.Read())
                {
                    // Each entry gets this tier as its parent, its own key, and the reader
                    // positioned on its record.
                    kalkeinkaufspreise.Add(new KalkEKP(this, reader.GetInt32(Tables.Kalkekp.KalkEKPID.ColumnName), reader));
                }
                return new KalkEKPCollection(kalkeinkaufspreise);
            }
        }
    }
}
