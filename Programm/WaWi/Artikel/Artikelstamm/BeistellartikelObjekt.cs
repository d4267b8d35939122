/*
 * Holds one supplied article for a work step (Arbeitsgang) and maps it to a row of table
 * fremdleistungsbeistellungen, keyed by positionid. GetBeistellartikelZuArbeitsgang reads all rows
 * of a work step, ordered by etyp, and resolves each row's variant and both storage places into
 * objects through the private full constructor. Save inserts while id is 0 or a new work step is
 * requested, otherwise it updates the row; Delete removes it. Clone and SetNew both reset id to 0,
 * so the next Save writes a new row. The variant and storage places are skipped by serialization
 * and are null after deserializing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;

namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// Beschreibt ein Beistellobjekt.
    /// </summary>
    [Serializable()]
    public class BeistellartikelObjekt
    {
        #region Felder
        /// <summary>
        /// Not serialized, so after deserializing this is null: Kosten then yields 0 and ArtikelID
        /// and Save fall back to 1.
        /// </summary>
        [NonSerialized()]
        private Variante artikel = null;
        /// <summary>
        /// Saved as etyp; the loader maps stored 0 to value 0 and every other stored value to 1.
        /// </summary>
        private BeistellartikelObjektTyp typ;

        /// <summary>
        /// Saved as emengefix 1 or 0; only a stored 1 reads back as true.
        /// </summary>
        private bool mengeFix = false;
        private decimal menge = 0;  // Entweder variable Menge pro Prozess (zu fertigen) oder Fixmenge (stück) pro Prozess
        private decimal zuschlag = 0;
        private int arbeitsgangID = 0;
        /// <summary>
        /// Row key positionid; 0 means not yet stored, which IsNew, Save, Clone and SetNew rely on.
        /// </summary>
        private int id = 0;
        private int zuschlageinheit = 0;
        private string artikelnummer2 = null;
        private string bezeichnung = null;
        private string einheit = null;

        /// <summary>
        /// Save reads the ID of both storage places, so both must be set before saving, also after
        /// deserialization.
        /// </summary>
        [NonSerialized()]
        private LagerPlatz ziellagerplatz = null;
        [NonSerialized()]
        private LagerPlatz ausgangslagerplatz = null;
        #endregion
        #region Konstruktoren
        public BeistellartikelObjekt() { }

        /// <summary>
        /// Used only by the loader and by Clone; it takes every stored value, including the row ID,
        /// which has no public setter.
        /// </summary>
        private BeistellartikelObjekt(Int32 ID, Variante Artikel, Int32 ArbeitsgangID,
            LagerPlatz Ziellagerplatz, LagerPlatz Ausgangslagerplatz,
            decimal Menge, decimal Zuschlag, string Einheit, string Bezeichnung,
            string Artikelnummer2, Int32 Zuschlageinheit, BeistellartikelObjektTyp Typ, Boolean MengeFix)
        {
            this.id = ID;
            this.artikel = Artikel;
            this.arbeitsgangID = ArbeitsgangID;
            this.ziellagerplatz = Ziellagerplatz;
            this.ausgangslagerplatz = Ausgangslagerplatz;
            this.menge = Menge;
            this.zuschlag = Zuschlag;
            this.einheit = Einheit;
            this.bezeichnung = Bezeichnung;
            this.artikelnummer2 = Artikelnummer2;
            this.zuschlageinheit = Zuschlageinheit;
            this.typ = Typ;
            this.mengeFix = MengeFix;
        }
        #endregion
        #region Eigenschaften
        public Variante Artikel
        {
            get { return this.artikel; }
            set { this.artikel = value; }
        }

        public LagerPlatz Ausgangslagerplatz
        {
            get { return this.ausgangslagerplatz; }
            set { this.ausgangslagerplatz = value; }
        }

        public LagerPlatz Ziellagerplatz
        {
            get { return this.ziellagerplatz; }
            set { this.ziellagerplatz = value; }
        }

        public BeistellartikelObjektTyp Typ
        {
            get { return this.typ; }
            set { this.typ = value; }
        }

        public Boolean IsNew
        {
            get { return this.id == 0; }
        }

        public Boolean MengeFix
        {
            get { return this.mengeFix; }
            set { this.mengeFix = value; }
        }

        public decimal Kosten
        {
            get
            {
                if (this.artikel == null) return decimal.Zero;
                // The unit price is rounded to two places before multiplying and the product is
                // rounded again; e.g. EP 2.499 and Menge 3 give 2.50 * 3 = 7.50, not 7.497 rounded
                // to 7.50 by chance; both roundings are banker's rounding.
                return Math.Round(Decimal.Round(this.artikel.EP, 2) * this.menge, 2);
            }
        }

        public decimal Menge
        {
            get { return this.menge; }
            set { this.menge = value; }
        }

        public decimal Zuschlag
        {
            get { return zuschlag;}
            set { this.zuschlag = value; }
        }

        public Int32 ArbeitsgangID
        {
            get { return this.arbeitsgangID; }
            set { this.arbeitsgangID = value; }
        }

        public Int32 ArtikelID
        {
            get 
            {
                if (this.artikel != null) return this.artikel.ID;
                // Save writes the same value 1 as variantenID when no article is set, so both stay
                // consistent.
                return 1; // Hack, KeinArtikel
            }
        }

        public Int32 ID
        {
            get { return this.id; }
        }

        public Int32 ZuschlagEinheit
        {
            get { return this.zuschlageinheit; }
            set { this.zuschlageinheit = value; }
        }

        public String Artikelnummer2
        {
            get { return this.artikelnummer2; }
            set { this.artikelnummer2 = value; }
        }

        public String Bezeichnung
        {
            get { return this.bezeichnung; }
            set { this.bezeichnung = value; }
        }

        public String Einheit
        {
            get { return this.einheit; }
            set { this.einheit = value; }
        }
        #endregion
        #region Löschen, Speichern, IsNew, Clone
        /// <summary>
        /// Deletes by positionid and leaves id unchanged; only ApplicationException is rewrapped
        /// with a translated message, other exceptions pass through.
        /// </summary>
        public void Delete()
        {
            try
            {
                // 1. Löschen
                DbConnection.Current.DeleteRow("fremdleistungsbeistellungen", "positionid=" + this.ID);
            }
            catch (ApplicationException x)
            {
                throw new ApplicationException(
                    Sprachtools.Translate("Datensatz konnte nicht gelöscht werden!\r\n({0})", x.Message));
            }
        }

        /// <summary>
        /// NeuerAG forces an insert even for a stored object, so the same position is written as a
        /// new row for the given work step and id then points at that new row.
        /// </summary>
        public void Save(Int32 ArbeitsGangID, Boolean NeuerAG)
        {
            // Methode speichert/fügt dieses Objekt
            try
            {
                // 1. Aufbereiten der Werte
                Int32 ArtID = this.artikel == null ? 1 : this.artikel.ID;
                Parameter[] prms =
                {
                  new Parameter("arbeitsgangID",ArbeitsGangID),
                  new Parameter("variantenID",ArtID),
                  new Parameter("ziellagerplatzID",this.ziellagerplatz.ID),
                  new Parameter("ausgangslagerplatzID",this.ausgangslagerplatz.ID),
                  new Parameter("artikelnummer2",artikelnummer2),
                  new Parameter("menge",this.menge),
                  new Parameter("zuschlag",this.zuschlag),
                  new Parameter("einheit",this.einheit),
                  new Parameter("bezeichnung",this.bezeichnung),
                  new Parameter("zuschlageinheit",this.zuschlageinheit),
                  new Parameter("etyp",this.typ),
                  new Parameter("emengefix",this.mengeFix ? 1 : 0)
                };

                // Assigned before the database call, so the field holds the new work step even if
                // the write throws.
                this.arbeitsgangID = ArbeitsGangID;
                // 2. speichern/Inserten
                if (this.IsNew | NeuerAG)
                    this.id = DatabaseLibrary.DbConnection.Current.InsertValues_ID("fremdleistungsbeistellungen", prms);
                else
                    DatabaseLibrary.DbConnection.Current.UpdateValues("fremdleistungsbeistellungen",
                        "positionid=" + id, prms);
            }
            catch (ApplicationException x)
            {
                throw new ApplicationException(
                    Sprachtools.Translate("Datensatz konnte nicht gespeichert werden! ({0})", x.Message)); 
            }
        }

        /// <summary>
        /// Makes IsNew true, so the next Save inserts a fresh row instead of updating the old one.
        /// </summary>
        public void SetNew()
        {
            this.id = 0;
        }

        public static BeistellartikelObjekt Clone(BeistellartikelObjekt Source)
        {
            // The variant and storage places are passed as references, so the copy shares those
            // objects with the source; only the row ID is reset to 0.
            BeistellartikelObjekt bo = new BeistellartikelObjekt(0, Source.artikel, Source.arbeitsgangID,
                Source.ziellagerplatz, Source.ausgangslagerplatz, Source.menge, Source.zuschlag, Source.einheit,
                Source.bezeichnung, Source.artikelnummer2, Source.zuschlageinheit, Source.typ, Source.mengeFix);
            return bo;
        }
        #endregion
        #region Loader
        public static List<BeistellartikelObjekt> GetBeistellartikelZuArbeitsgang(Int32 Arbeitsgangid)
        {
            // Lädt alle Beistellartikel zu diesem Arbeitsgang!
            List<BeistellartikelObjekt> list = new List<BeistellartikelObjekt>();

            // Ordering by etyp groups the returned list by type; a work step without rows gives an
            // empty list.
            using (IDataReaderEx idr = DbConnection.Current.getResultReaderEx("SELECT * FROM fremdleistungsbeistellungen " +
                "WHERE arbeitsgangid=" + Arbeitsgangid + " ORDER BY etyp"))
            {
                while (idr.Read())
                {
                    // Every row triggers its own Variante.Load and two storage place lookups;
                    // zuschlageinheit and etyp are read as 16-bit values.
                    list.Add(new BeistellartikelObjekt(
                        idr.GetInt32("positionid"),
                        Variante.Load(idr.GetInt32("variantenid")),
                        idr.GetInt32("arbeitsgangid"),
                        LagerManager.GetLagerPlatz(idr.GetInt32("ziellagerplatzid")),
                        LagerManager.GetLagerPlatz(idr.GetInt32("ausgangslagerplatzid")),
                        idr.GetDecimal("menge"),
                        idr.GetDecimal("zuschlag"),
                        idr.GetNullsafeString("einheit"),
                        idr.GetNullsafeString("bezeichnung"),
                        idr.GetNullsafeString("artikelnummer2"),
                        idr.GetInt16("zuschlageinheit"),
                        (BeistellartikelObjektTyp)(idr.GetInt16("etyp") == 0 ? 0 : 1), 
                        idr.GetInt16("emengefix") == 1
                        ));
                }
            }

            return list;
        }
        #endregion
    }
}
