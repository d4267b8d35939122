/*
 * Wraps one row of the techposmatzuordnung table and exposes its columns as typed properties,
 * while subclasses supply the article identity and the per-type data snapshot. Every property
 * reads or writes the shared row directly, and nothing is saved until Update pushes the row's
 * table to the database. The storage getters all fall back in the same order: the stored place,
 * the customer-provided store, the article's default store, and then the standard store.
 * GetMengeVar turns the stored per-unit quantity into a required quantity for a technology
 * position, and can round it up to whole multiples of a material factor. MatZuordnungBaseDaten
 * loads the same columns by ID into plain fields without keeping a row.
 */
using System;
using PPS.Enumerations;
using WaWi.Artikel;
using WaWi.Artikel.Lagerverwaltung;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using PPS.Planung.Arbeitsgänge.Interface;


namespace PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung
{
    using PPS.Planung.Technologien;


    /// <summary>
    /// Base for material assignments of a technology position. Derived classes provide number,
    /// name, variant, article and the direct-article flag, and build the MatZuordnungBaseDaten
    /// snapshot; everything else is stored in zdr.
    /// </summary>
    public abstract class MatZuordnungBase : IFolgeartikelZuordnung
    {
        #region Fields
        /// <summary>
        /// Backing row for all column properties. It is set by the constructor or by Row; IsNew
        /// checks it for null explicitly, the other accessors use it without a check.
        /// </summary>
        protected ZephirDataRow zdr;
        /// <summary>
        /// The three tmp fields back the Kummuliert properties and are never written to the row.
        /// </summary>
        private WertEinheit tmpVarKumuliert;
        private WertEinheit tmpKumuliert;
        private WertEinheit tmpEntnommen;
        #endregion

        #region Properties
        public abstract string Nummer { get; }
        public abstract string Bezeichnung { get; }
        public abstract int VariantenID { get; set; }
        public abstract WaWi.Artikel.Artikelstamm.Variante Artikel { get; }
        public abstract bool IsDirektArtikel { get; set; }

        #endregion
        #region Abstrakte Methoden

        public abstract MatZuordnungBaseDaten GetMatZuordnungBaseDaten();
        #endregion

        #region Öffentliche Methoden
        public ZephirDataRow Row
        {
            get { return zdr; }
            set { zdr = value; }
        }
        public int EigenleistungID
        {
            // This class always reports no own-work link.
            get { return 0; }
        }
        public MatBgBezug MaterialBaugruppenBezug
        {
            get
            {
                // A stored Losgröße reference is read back as Ausbringgröße, so callers never get
                // BezugAufLosgröße from this getter.
                MatBgBezug mbgb = MatBgBezug.GetByID(zdr.GetInt32("eBezug"));
                if(mbgb.ID == MatBgBezug.BezugAufLosgröße.ID)
                    return MatBgBezug.BezugAufAusbringgröße;
                else
                    return mbgb;

            }
            set
            {
                // The setter folds Losgröße into Ausbringgröße as well, so through this property
                // the row never receives the Losgröße ID.
                if(value.ID == MatBgBezug.BezugAufLosgröße.ID)
                    zdr["eBezug"] = MatBgBezug.BezugAufAusbringgröße.ID;
                else
                    zdr["eBezug"] = value.ID;
            }

        }

        public string Bemerkung
        {
            get { return zdr.GetString("aBemerkung"); }
            set { zdr["aBemerkung"] = value; }
        }


        public OptionalSelected OptionalSelected
        {
            get { return (OptionalSelected)zdr.GetInt32("eOptionalSelected"); }
            set { zdr["eOptionalSelected"] = value; }
        }
        public bool IsOptional
        {
            get 
            {
                // Only the non-selected optional state counts as optional; a selected optional
                // entry reports false.
                return OptionalSelected == OptionalSelected.OptionalAndNonSelected;
            }
        }

        /// <summary>
        /// Kundenbeistellung
        /// </summary>
        public bool IsKundenbeistellung
        {
            // The flag is stored as a 16-bit 0/1 value; any value other than 1 reads as false.
            get { return (zdr.GetInt16("bKundenbeistellung") == 1); }
            set { zdr["bKundenbeistellung"] = value ? 1 : 0; }
        }


        public int PosNum
        {
            // A null posnum reads as 0, which puts such rows in front when sorting by position.
            get { return zdr.GetNullsafeInt("posnum", 0); }
            set { zdr["posnum"] = value; }
        }
        public bool IsNew
        {
            get
            {
                if (zdr == null)
                    throw new InvalidOperationException(Sprachtools.Translate("DataRow nicht zugewiesen.", null));

                return zdr.IsNew;
            }
        }
        public int TechPosID
        {
            get { return zdr.GetInt32("TechPosID"); }
            set { zdr["TechPosID"] = value; }
        }
        public int LagerplatzID
        {
            get { return zdr.GetNullsafeInt("LagerplatzID", 0); }
            set {
                // Zero or negative IDs are stored as DBNull, and the getter turns DBNull back into
                // 0, so "no place" always reads as 0.
                if (value > 0)
                    zdr["LagerplatzID"] = value;
                else
                    zdr["LagerplatzID"] = System.DBNull.Value;
            }
        }

        public WertEinheit MengeFix
        {
            get { return WE.GetWertEinheit(zdr, "fpMengeFix"); }
            set
            {
                // A null assignment is ignored and leaves both the value and the unit columns
                // unchanged.
                if (value != null)
                {
                    zdr["fpMengeFix"] = value.Wert;
                    zdr["fpMengeFixWE"] = value.AktEinheit.ID;
                }
            }
        }

        /// <summary>
        /// Returns the stored per-unit quantity without any run or batch multiplier; the overload
        /// with a technology position computes the required total.
        /// </summary>
        public WertEinheit GetMengeVar()
        {
            return WE.GetWertEinheit(zdr, "fpMengeVar");
        }
        /// <summary>
        /// Returns the place ID to book against without changing the row. If the variant is not set
        /// up at the stored place for the matching store type, the fallback is the
        /// customer-provision default place, the consignment default place if it is already stored,
        /// the article's default place, and finally the standard place.
        /// </summary>
        public int LagerplatzIDVerifizieren()
        {
            if (!LagerVariante.LagerEingerichtet(VariantenID, LagerplatzID,
              (IsKundenbeistellung) ? LagerTyp.Kundenbeistelllager : LagerTyp.Normal))
            {
                if (IsKundenbeistellung)
                    return Lager.GetKundenbeistellLager().DefaultLagerPlatz.ID;
                else if (LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager).ID == LagerplatzID)
                    return LagerplatzID;
                else if (Artikel != null && Artikel.DefaultLager != null)
                    return Artikel.DefaultLager.ID;
                else
                    return LagerEinrichtung.GetEinrichtung().Standardlager.ID;
            }
            else
                return LagerplatzID;

        }

        public LagerBereich GetLagerBereich()
        {
            // An ID of 0 means no place is stored, so the lookup is skipped and the fallback chain
            // is used.
            LagerBereich lb = (LagerplatzID == 0)
                           ? null
                           : LagerManager.GetLagerBereichByLagerplatzID(LagerplatzID);
            if (lb == null)
            {
                if (IsKundenbeistellung)
                    return Lager.GetKundenbeistellLager();
                // As in LagerplatzIDVerifizieren, a missing Artikel falls back to the standard store.
                if (Artikel != null && Artikel.DefaultLager != null)
                    return Artikel.DefaultLager.LagerBereich;
                else
                    return LagerEinrichtung.GetEinrichtung().Standardlager.LagerBereich;
            }
            else
                return lb;
        }

        public LagerPlatz GetLagerPlatz()
        {
            // Same fallback order as GetLagerBereich, but it returns the place itself rather than
            // its area.
            LagerPlatz lp = (LagerplatzID == 0) ? null : LagerManager.GetLagerPlatz(LagerplatzID);
            if (lp != null)
                return lp;
            else
            {
                if (IsKundenbeistellung)
                    return Lager.GetKundenbeistellLager().DefaultLagerPlatz;
                if (Artikel != null && Artikel.DefaultLager != null)
                    return Artikel.DefaultLager;
                else
                    return LagerEinrichtung.GetEinrichtung().Standardlager;
            }

        }

        /// <summary>
        /// Lagerführung
        /// </summary>
        public bool Lagerführung
        {
            get
            {
                // Any exception while resolving the article, such as a null Artikel or
                // BasisArtikel, yields false instead of propagating.
                try
                {
                    return this.Artikel.BasisArtikel.Bestandführung;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null when techPos is null. Otherwise it multiplies according to the reference
        /// type, then rounds up when fpMaterialFaktor is non-zero: a result below the factor
        /// becomes one factor, and any larger result is raised to the next multiple. For example,
        /// with a factor of 0.5 and 1.2 computed, x steps 0.5, 1.0, 1.5, giving 1.5; an exact 1.0
        /// stays 1.0, and 0 becomes 0.5.
        /// </summary>
        public WertEinheit GetMengeVar(TechnologiePosition techPos, decimal agDurchführungen)
        {
            if (techPos == null)
                return null;

            Technologie mutterTech = techPos.Technologie;
            WertEinheit res;
            if (this.MaterialBaugruppenBezug == MatBgBezug.BezugAufLosgröße)
            {
                // Lot-size reference: runs times the per-unit quantity, for example 4 runs × 0.25
                // = 1.
                res = agDurchführungen * WE.GetWertEinheit(zdr, "fpMengeVar");

                if( (decimal)zdr["fpMaterialFaktor"] != 0.0M ) // Halbe kilos erlauben
                {
                    // The factor is taken in the result's unit, so the rounding step is in the
                    // same unit as the computed quantity.
                    WertEinheit candidate = new WertEinheit((decimal)zdr["fpMaterialFaktor"], res.AktEinheit);
                    if (res.Wert < candidate.Wert)
                        res = candidate;
                    else
                    {
                        decimal x = candidate.Wert;
                        while (res.Wert > x)
                            x += candidate.Wert;
                        res.Wert = x;
                    }
                    return res;

                }
                // Without a factor, the same unrounded product is computed again and returned.
                return agDurchführungen * WE.GetWertEinheit(zdr, "fpMengeVar");
            }
            else if (this.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)
            {
                // Output-quantity reference: runs × per-unit × the position's processing quantity,
                // for example 2 × 0.5 × 10 = 10.
                res = agDurchführungen * WE.GetWertEinheit(zdr, "fpMengeVar") * techPos.BearbeitungsMenge.Wert;

                if ((decimal)zdr["fpMaterialFaktor"] != 0.0M) // Halbe kilos erlauben
                {
                    WertEinheit candidate = new WertEinheit((decimal)zdr["fpMaterialFaktor"], res.AktEinheit);
                    if (res.Wert < candidate.Wert)
                        res = candidate;
                    else
                    {
                        decimal x = candidate.Wert;
                        while (res.Wert > x)
                            x += candidate.Wert;
                        res.Wert = x;
                    }
                    return res;

                }
                return agDurchführungen * WE.GetWertEinheit(zdr, "fpMengeVar") * techPos.BearbeitungsMenge.Wert;
            }
            else if (this.MaterialBaugruppenBezug == MatBgBezug.BezugAufDurchführungen)
            {
                // Runs reference: (runs × the position's variable quantity + the position's fixed
                // quantity) × per-unit, for example (3 × 2 + 1) × 0.5 = 3.5.
                res = agDurchführungen * techPos.MengeVar * WE.GetWertEinheit(zdr, "fpMengeVar")
                                + (techPos.MengeFix * WE.GetWertEinheit(zdr, "fpMengeVar"));

                if ((decimal)zdr["fpMaterialFaktor"] != 0.0M) // Halbe kilos erlauben
                {
                    WertEinheit candidate = new WertEinheit((decimal)zdr["fpMaterialFaktor"], res.AktEinheit);
                    if (res.Wert < candidate.Wert)
                        res = candidate;
                    else
                    {
                        decimal x = candidate.Wert;
                        while (res.Wert > x)
                            x += candidate.Wert;
                        res.Wert = x;
                    }
                    return res;

                }
                return agDurchführungen * techPos.MengeVar * WE.GetWertEinheit(zdr, "fpMengeVar")
                                + techPos.MengeFix * WE.GetWertEinheit(zdr, "fpMengeVar");
            }
            else
                throw new ApplicationException(Sprachtools.Translate("Unbekannter Material- bzw. Baugruppenbezug", null));
        }

        /// <summary>
        /// Builds the value from the decimal column and the unit looked up by its 16-bit ID. A null
        /// assignment leaves the row unchanged.
        /// </summary>
        public WertEinheit MengeVar
        {
            get
            {
                decimal wert = zdr.GetDecimal("fpMengeVar");
                Einheit e = EinheitenTabelle.GetEinheitByID(zdr.GetInt16("fpMengeVarWE"));
                return new WertEinheit(wert, e);
            }
            set
            {
                if (value != null)
                {
                    zdr["fpMengeVar"] = value.Wert;
                    zdr["fpMengeVarWE"] = value.AktEinheit.ID;
                }
            }
        }

        public int ObertechnologieID
        {
            get { return zdr.GetInt32("ObertechnologieID"); }
            set { zdr["ObertechnologieID"] = value; }
        }


        /// <summary>
        /// Read-only key of the row, with no setter.
        /// </summary>
        public int MatZuOrdnungID
        {
            get { return zdr.GetInt32("TechPosMatZuordnungID"); }
        }
		/// <summary>
		/// All three Kummuliert values are null until a caller sets them, and they last only as
		/// long as this wrapper object.
		/// </summary>
		public WertEinheit MengeVarKummuliert
        {   // Temporäre Variable zum Rechnen! Keine permanente Speicherung!
            get{ return tmpVarKumuliert;}
            set{ tmpVarKumuliert = value;}
        }

        public WertEinheit MengeKummuliert
        {   // Temporäre Variable zum Rechnen! Keine permanente Speicherung!
            get { return tmpKumuliert; }
            set { tmpKumuliert = value; }
        }

        public WertEinheit EntnommenKummuliert
        {   // Temporäre Variable zum Rechnen! Keine permanente Speicherung!
            get { return tmpEntnommen; }
            set { tmpEntnommen = value; }
        }

        public WertEinheit EntnommeneMenge
        {
            get
            {
                decimal mengex = zdr.GetDecimal("fpEntnommen");
                int einhSrc = zdr.GetInt32("fpEntnommenWE");
                // A unit ID of 0 means no unit is set, and it is read as the standard quantity
                // unit, so a cleared value reads as 0 in that unit.
                if(einhSrc == 0)
                    einhSrc = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Menge).ID;

                return WertEinheit.GetWertEinheit(mengex, einhSrc);

            }
            set
            {
                if (value != null)
                {
                    zdr["fpEntnommen"] = value.Wert;
                    zdr["fpEntnommenWE"] = value.AktEinheit.ID;
                }
                else
                {
                    // Assigning null clears the amount and stores unit 0, which the getter maps
                    // back to the standard unit.
                    zdr["fpEntnommen"] = 0;
                    zdr["fpEntnommenWE"] = 0;
                }
            }
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public MatZuordnungBase(ZephirDataRow zdr)
        {
            // Keeps the given row; every property reads and writes this row from then on.
            this.zdr = zdr;
        }


        #endregion
        #region Protected Methoden

        /// <summary>
        /// Calls Update on the whole table that owns the row, not on this row alone.
        /// </summary>
        public virtual void Update()
        {
            zdr.Table.Update();
        }
        #endregion
    }

    /// <summary>
    /// A detached snapshot of one assignment row, filled by Load and not tied to a live row.
    /// </summary>
    public class MatZuordnungBaseDaten
    {
        public int TechPosMatZuordungID;
        public decimal? EKP;
        public WertEinheit Lieferzeit;
        public int LieferantenID;
        public int TechnologieID;
        public int VariantenID;
        public bool IstTechPosition;
        public string Bezeichnung;
        public string Bemerkung;
        public WertEinheit MengeFix;
        public WertEinheit MengeVar;
        public MatBgBezug Bezug;
        public int OberTechnologieID;
        public bool IsKundenbeistellung;
        public int LagerplatzID;

        /// <summary>
        /// Returns null when no row has this ID. The integer ID is concatenated into the query
        /// text.
        /// </summary>
        public static MatZuordnungBaseDaten Load(int id)
        {
            IDataReaderEx rdr = DbConnection.Current.getResultReaderEx("SELECT * FROM techposmatzuordnung WHERE techposmatzuordnungid = " + id, new Parameter[] { });
            // The reader is disposed through the cast only if it implements IDisposable.
            using (rdr as IDisposable)
            {
            if (rdr.Read() == false)
                return null;

            MatZuordnungBaseDaten res = new MatZuordnungBaseDaten();
            res.TechPosMatZuordungID = id;
            res.EKP = rdr.GetNullableDecimal("fpEKP");

            res.Lieferzeit = WE.GetWertEinheit(rdr, "fpLieferzeit");
            res.TechnologieID = rdr.GetNullsafeInt("TechnologieID", 0);
            res.VariantenID = rdr.GetNullsafeInt("VariantenID", 0);

            // A row without a variant points to a sub-technology rather than an article, so it
            // counts as a technology position.
            res.IstTechPosition = (res.VariantenID == 0);

            res.Bezeichnung = rdr.GetNullsafeString("aArtikelbezeichnung");
            res.Bemerkung = rdr.GetNullsafeString("aBemerkung");

            res.MengeFix = WE.GetWertEinheit(rdr, "fpMengeFix");
            res.MengeVar = WE.GetWertEinheit(rdr, "fpMengeVar");
            // Unlike the MaterialBaugruppenBezug property, the raw stored reference is kept here,
            // including Losgröße.
            res.Bezug = MatBgBezug.GetByID(rdr.GetInt32("eBezug"));
            res.OberTechnologieID = rdr.GetNullsafeInt("ObertechnologieID", 0);
            res.IsKundenbeistellung = (rdr.GetInt16("bKundenbeistellung") == 1);
            res.LagerplatzID = rdr.GetNullsafeInt("LagerPlatzID", 0);

            return res;
            }
        }
    }
}
