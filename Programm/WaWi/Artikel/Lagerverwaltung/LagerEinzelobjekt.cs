#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using FiBuModul.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Inventur;
using WaWi.Artikel.Serials;
using WaWi.Belege;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Fenvito.Dal.Schema;
using Daten;

#endregion

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// The ILagerObjekt place ID is implemented explicitly with a setter that does nothing, so the
    /// place only changes through Set_LagerplatzID or when a row is loaded.
    /// </summary>
    public class LagerEinzelobjekt : ILockableDatensatz, IDatensatz, IDatabaseRow, ILagerObjekt
    {
        /// <summary>
        /// Locker for the row; it is set after inserting, loading or saving. Editiermodus and
        /// QueryEditmode use it directly, so they need an object that was loaded, inserted or saved
        /// first.
        /// </summary>
        public DataRowLocker rowLocker = null;
        /// <summary>
        /// Filled lazily by the Hersteller getter from HerstellerID; the Hersteller setter keeps
        /// object and ID in step.
        /// </summary>
        private Lieferant hersteller;
        /// <summary>
        /// Filled lazily by the Lieferant getter from lieferantID, but only while IstKBS is false;
        /// assigning Lieferant clears bsKunde and IstKBS.
        /// </summary>
        private Lieferant lieferant;

        /// <summary>
        /// Holds the customer when LieferantID points to a customer (IstKBS). The Lieferant and
        /// BeistellKunde setters each clear the other's object, so only one of the two is set
        /// through them.
        /// </summary>
        private Kunde bsKunde;
        /// <summary>
        /// Only loaded or assigned while the object lies on the customer consignment storage place;
        /// its ID is kept separately in verkaufskonsignationskundeID and persisted as KundenID.
        /// </summary>
        private Kunde verkaufskonsignationskunde;
        /// <summary>
        /// Filled once by the Geschäftspartner getter from LieferantID and never cleared here, so a
        /// later change of LieferantID is not reflected in it.
        /// </summary>
        private Geschäftspartner.Geschäftspartner geschäftspartner;

        /// <summary>
        /// Cached purchase factor resolved from ekfaktorID; the loaders set it together with the
        /// ID.
        /// </summary>
        private WaWi.Artikel.Artikelstamm.EinkaufsFaktor einkaufsfaktor;
        /// <summary>
        /// Set to true by Laden as soon as its query returns a row; stays false when nothing was
        /// found.
        /// </summary>
        public bool gefunden = false;
        /// <summary>
        /// The unit and its symbol string are kept in step by the EkEinheit setter; the symbol is
        /// what the purchase-unit display string appends.
        /// </summary>
        private WaWiEinheit ekEinheit = null;
        private string ekEinheitBez = "";
        /// <summary>
        /// Set by the Menge setter only when the value really changes. The loaders write the
        /// quantity field directly, so a freshly loaded object starts with false, and
        /// Negativmengen_Collector relies on that to save only objects it changed.
        /// </summary>
        private bool menge_geändert = false;
        /// <summary>
        /// Quantity in storage unit, mapped to fpMenge; constructors and loaders assign this field
        /// directly instead of going through Menge.
        /// </summary>
        private decimal mengelagereinheit = 0;

        /// <summary>
        /// The three display strings are rebuilt on every read of their properties, so the returned
        /// text always reflects current quantity and unit.
        /// </summary>
        private string mengeEinkaufseinheitAnzeige = "";

        private string mengeLagereinheitAnzeige = "";
        private string mengePPSeinheitAnzeige = "";

        /// <summary>
        /// True by default; Laden sets it to the inverse of the xNullMengeFlag column. Save writes
        /// xNullMengeFlag as 0 while this is true, and queries built on the base SELECT strings
        /// only find rows whose flag is 0.
        /// </summary>
        public bool nullMengeSperrFlag = true;
        /// <summary>
        /// Production unit and its symbol, kept in step by the PPSEinheit setter.
        /// </summary>
        private Einheit ppsEinheit = null;
        private string ppsEinheitBez = "";

        /// <summary>
        /// 0 means no purchase factor assigned. The EKFaktorID and Einkaufsfaktor getters replace 0
        /// with the ID of a factor fetched by fixed arguments, so after either getter runs the
        /// field is non-zero.
        /// </summary>
        private int ekfaktorID = 0;
        /// <summary>
        /// Holds either a supplier ID or, when IstKBS is true, a customer ID; both kinds are
        /// persisted in the LieferantID column.
        /// </summary>
        private int lieferantID = 0;
        /// <summary>
        /// Persisted as the KundenID column; 0 means no consignment customer.
        /// </summary>
        private int verkaufskonsignationskundeID = 0;

        private DbConnection dbConnection = null;
        /// <summary>
        /// Dates are null when not set; Save and the loaders pass them through as date parameters
        /// and columns.
        /// </summary>
        private ZephirDate einkaufsDatum = null;
        private ZephirDate herstellungsDatum = null;
        private ZephirDate mhd = null;
        private ZephirDate verfallsDatum = null;
        /// <summary>
        /// Unit purchase price, mapped to fpEkp.
        /// </summary>
        private decimal ekp = 0;
        private int etikettenProCharge = 0;
        private int fertigungsauftragpositionID = 0;
        private int herstellerID = 0;
        /// <summary>
        /// 0 or less means the object has no row yet, which makes Save insert one first.
        /// </summary>
        private int id = 0;
        /// <summary>
        /// Only copied by the copy constructor and compared by Kompatibel; none of the load or save
        /// paths here read or write a column for it.
        /// </summary>
        private int gebindeID = 0;
        /// <summary>
        /// Text fields start empty rather than null; PrimaryObjectString and Kompatibel treat null
        /// and empty the same way.
        /// </summary>
        private string bemerkungen = "", bezeichnung = "", charge = "", serial = "", version = "", zeichnungsnummer = "";

        private WaWiEinheit vkEinheit = null;
        private string vkEinheitBez = "";

        /// <summary>
        /// Base SELECT for most list queries. It ends in "WHERE xNullMengeFlag=0 AND ", so callers
        /// must append a condition. KBS is true when the row's LieferantID matches a kunden row
        /// with eTyp 1. The LEFT JOIN on container assignments exposes gLeoZuo.GebindeID for
        /// filters; it returns an unassigned object once with NULL container columns, and an
        /// assigned object once per assignment.
        /// </summary>
        private static readonly string leoSelect =
            "SELECT leo.*,(IFNULL(k.eTyp,0)=1) AS KBS FROM lagereinzelobjekte leo LEFT JOIN kunden k " +
            "ON leo.LieferantID=k.KundenID LEFT JOIN gebindelagereinzelobjektzuordnungen gLeoZuo ON " +
            "gLeoZuo.LagerEinzelObjektID = leo.LagerObjektID WHERE xNullMengeFlag=0 AND ";

        /// <summary>
        /// Same text as leoSelect; used by Refresh, by the strategy-ordered list queries and by the
        /// query that keeps only objects without a container assignment.
        /// </summary>
        private static readonly string leoSelectGebindeLeftJoin =
            "SELECT leo.*,(IFNULL(k.eTyp,0)=1) AS KBS FROM lagereinzelobjekte leo LEFT JOIN kunden k " +
            "ON leo.LieferantID=k.KundenID LEFT JOIN gebindelagereinzelobjektzuordnungen gLeoZuo ON " +
            "gLeoZuo.LagerEinzelObjektID = leo.LagerObjektID WHERE xNullMengeFlag=0 AND ";

        /// <summary>
        /// The inner join on Gebinde keeps only objects referenced by a Gebinde row through
        /// LagerEinzelObjektID. This string has no container-assignment join, so gLeoZuo filters
        /// cannot be appended to it.
        /// </summary>
        private static readonly string leoSelectGebindeJoin =
            "SELECT leo.*,(IFNULL(k.eTyp,0)=1) AS KBS FROM lagereinzelobjekte leo " +
            "LEFT JOIN kunden k ON leo.LieferantID=k.KundenID JOIN Gebinde g ON g.LagerEinzelObjektID = " +
            "leo.LagerObjektID WHERE " + "xNullMengeFlag=0 AND ";

        /// <summary>
        /// Binds to the current connection without creating or loading a row; ID stays 0, so a
        /// later Save inserts.
        /// </summary>
        public LagerEinzelobjekt()
        {
            DB = DbConnection.Current;
        }

        /// <summary>
        /// Loads through Refresh, which throws ZephirRecordNotFoundException when no row with this
        /// ID passes the xNullMengeFlag=0 filter.
        /// </summary>
        public LagerEinzelobjekt(int ID)
        {
            DB = DbConnection.Current;
            this.ID = ID;
            Refresh();
        }

        /// <summary>
        /// Creates a new row with the values of Quelle. The insert writes place, variant, quantity,
        /// price and purchase date, then Save updates every other column of the same row. Both run
        /// in one transaction, so a failure in Save also undoes the insert. The new object gets its
        /// own ID, and IsNew stays false.
        /// </summary>
        public LagerEinzelobjekt(LagerEinzelobjekt Quelle)
        {
            DB = DbConnection.Current;
            LagerplatzID = Quelle.LagerplatzID;
            VariantenID = Quelle.VariantenID;
            FertigungsauftragpositionID = Quelle.FertigungsauftragpositionID;
            Serial = Quelle.Serial;
            Charge = Quelle.Charge;
            Zeichnungsnummer = Quelle.Zeichnungsnummer;
            Version = Quelle.Version;
            mengelagereinheit = Quelle.mengelagereinheit;
            HerstellungsDatum = Quelle.HerstellungsDatum;
            MHD = Quelle.MHD;
            VerfallsDatum = Quelle.VerfallsDatum;
            EinkaufsDatum = Quelle.EinkaufsDatum;
            EKP = Quelle.EKP;
            Bezeichnung = Quelle.Bezeichnung;
            Bemerkungen = Quelle.Bemerkungen;

            LieferantID = Quelle.LieferantID;
            verkaufskonsignationskundeID = Quelle.verkaufskonsignationskundeID;
            IstKBS = Quelle.IstKBS;
            HerstellerID = Quelle.HerstellerID;
            ekfaktorID = Quelle.ekfaktorID;
            einkaufsfaktor = Quelle.Einkaufsfaktor;
            EinkaufpositionID = Quelle.EinkaufpositionID;
            EinkaufsBelegID = Quelle.EinkaufsBelegID;
            Towerausgelagert = Quelle.Towerausgelagert;
            GebindeID = Quelle.GebindeID;
            

            // Save sees an ID above 0 here and therefore only runs its update, not a second
            // insert.
            try
            {
                DB.BeginTransaction_OBSOLETE();

                ID = DB.InsertValues_ID("lagereinzelobjekte",
                    new Parameter("LagerplatzID", Quelle.LagerplatzID),
                    new Parameter("VariantenID", Quelle.VariantenID),
                    new Parameter("fpMenge", Quelle.mengelagereinheit),
                    new Parameter("fpEKP", Quelle.EKP),
                    new Parameter("dateEinkauf", Quelle.EinkaufsDatum, OdbcType.Date));
                // The locker must exist before Save, otherwise Save would create one itself; Save
                // calls Modify on it only in edit mode.
                rowLocker = CreateDataRowLocker();
                Save();

                DB.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                DB.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Creates an in-memory holder with variant and place only, without database access;
        /// LoadMultipleDataSets and the Kompatibel overload fill it further.
        /// </summary>
        public LagerEinzelobjekt(int VariantenID, int LagerplatzID)
        {
            DB = DbConnection.Current;
            this.LagerplatzID = LagerplatzID;
            this.VariantenID = VariantenID;
        }

        /// <summary>
        /// Loads the stock object that came from the predecessor purchase position on the supplier
        /// consignment default place and has no production position. When Obj is given, serial,
        /// batch and drawing number must also match, with null treated as empty. If no row matches,
        /// the object stays empty and gefunden remains false.
        /// </summary>
        public LagerEinzelobjekt(IPositionsEinzelObjekt Obj, int Vorgängerpositionsid)
        {
            DB = DbConnection.Current;
            var query = "SELECT * FROM lagereinzelobjekte WHERE EinkaufArtikelPositionenID=" +
                        Vorgängerpositionsid.ToString() +
                        ((Obj != null)
                            ? " AND aSeriennummer='" + DbTools.Escape(Obj.Serial ?? "") +
                              "' AND aChargennummer='" + DbTools.Escape(Obj.Charge ?? "") +
                              "' AND aZeichnungsnummer='" + DbTools.Escape(Obj.Zeichnungsnummer ?? "") + "'"
                            : "") + " AND FapID IS NULL AND LagerplatzID=" +
                        LagerManager.GetLieferantenKonsignationsLagerDefaultPlatz().ID + " LIMIT 1";
            // Because of LIMIT 1, Laden reads at most one row here.
            Laden(query);
        }

        /// <summary>
        /// Inserts a new row for Artikel on LagerPlatz. The insert writes only variant, place,
        /// quantity, price and purchase date, so partner links and Bezeichnung reach the database
        /// only with a later Save.
        /// </summary>
        internal LagerEinzelobjekt(Variante Artikel, LagerPlatz LagerPlatz, decimal Menge, decimal EKP,
            Geschäftspartner.Geschäftspartner GP = null, PositionsTyp Typ = PositionsTyp.Unbekannt)
        {
            DB = DbConnection.Current;

            // A non-default place bound to a fixed article only accepts that variant; for example,
            // a place reserved for variant 12 rejects variant 15 with a translated exception
            // before anything is written.
            if (LagerPlatz.Artikel != null && !LagerPlatz.IsDefault)
                if (LagerPlatz.Artikel.VariantenID != Artikel.VariantenID)
                    throw new ZephirIllegalOperationException(Sprachtools.Translate(
                        "In diesen Lagerplatz kann nur der Artikel {0} gelagert werden.", LagerPlatz.Artikel));

            Bezeichnung = Artikel.Bezeichnung;
            LagerplatzID = LagerPlatz.ID;
            VariantenID = Artikel.ID;
            // Goes through the setter, so menge_geändert becomes true whenever Menge is not 0.
            this.Menge = Menge;
            this.EKP = EKP;
            // Takes the factor of the base article, so BasisArtikel must not be null here.
            ekfaktorID = Artikel.BasisArtikel.EKFaktorID;

            // GP is routed by type: a supplier becomes Lieferant; a customer becomes BeistellKunde
            // for a Beistellung position, or the consignment customer on a customer consignment
            // place. Any other combination is ignored.
            if (GP != null)
            {
                if (GP.Typ == GeschäftspartnerTyp.Lieferant)
                    Lieferant = (Lieferant)GP;
                else if (GP.Typ == GeschäftspartnerTyp.Kunde & Typ == PositionsTyp.Beistellung)
                    BeistellKunde = GP as Kunde;
                else if (GP.Typ == GeschäftspartnerTyp.Kunde &&
                         LagerPlatz != null &&
                         LagerPlatz.LagerBereich.LagerTyp == LagerTyp.Kundenkonsignationslager)
                {
                    verkaufskonsignationskunde = GP as Kunde;
                    verkaufskonsignationskundeID = DatensatzToolkit.GetNullSafeID(verkaufskonsignationskunde);
                }
            }
            // The insert runs in its own transaction and rolls back on failure; the locker is
            // created from the new ID before commit.
            try
            {
                DB.BeginTransaction_OBSOLETE();

                // This constructor never sets EinkaufsDatum, so the purchase date is passed as
                // null.
                ID = DB.InsertValues_ID("lagereinzelobjekte",
                    new Parameter("VariantenID", Artikel.VariantenID),
                    new Parameter("LagerPlatzID", LagerPlatz.ID),
                    new Parameter("fpMenge", mengelagereinheit),
                    new Parameter("fpEKP", this.EKP),
                    new Parameter("dateEinkauf", EinkaufsDatum));

                rowLocker = CreateDataRowLocker();
                DB.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                DB.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Inserts a new row like the other internal constructor, but the caller chooses whether to
        /// stamp the purchase date and whether to take the base article's supplier. The two flags
        /// also decide which optional columns the insert includes.
        /// </summary>
        internal LagerEinzelobjekt(Variante Artikel, LagerPlatz LagerPlatz, decimal Menge, decimal EKP,
            bool Einkaufsdatumnichtfestlegen, bool Lieferantfestlegen)
        {
            DB = DbConnection.Current;

            // Same dedicated-place check as in the other constructor, with the default-place test
            // evaluated first.
            if (!LagerPlatz.IsDefault && LagerPlatz.Artikel != null && LagerPlatz.Artikel.VariantenID != Artikel.VariantenID)
                throw new ZephirIllegalOperationException(
                    Sprachtools.Translate("In diesen Lagerplatz kann nur der Artikel {0} gelagert werden.",
                        LagerPlatz.Artikel));

            LagerplatzID = LagerPlatz.ID;
            VariantenID = Artikel.ID;
            this.Menge = Menge;
            this.EKP = EKP;
            ekfaktorID = Artikel.BasisArtikel.EKFaktorID;

            // The supplier request is dropped when the base article or its supplier is missing, so
            // the branches below only see true when a supplier ID exists.
            Lieferantfestlegen = Lieferantfestlegen && Artikel.BasisArtikel != null && Artikel.BasisArtikel.Lieferant != null;
            if (Lieferantfestlegen)
                LieferantID = Artikel.BasisArtikel.LieferantID;

            // Without a purchase date, only the article name is taken. With a date, EinkaufsDatum
            // becomes the connection's current date and time, and Bezeichnung stays empty.
            if (Einkaufsdatumnichtfestlegen)
                Bezeichnung = Artikel.Bezeichnung;

            else
                EinkaufsDatum = DB.GetDateTime(false);

            try
            {
                DB.BeginTransaction_OBSOLETE();

                // The base columns are always inserted; when no purchase date is to be set,
                // EinkaufsDatum is still null and is passed that way.
                var Params = new List<Parameter>
                {
                    new Parameter("VariantenID", Artikel.VariantenID),
                    new Parameter("LagerPlatzID", LagerPlatz.ID),
                    new Parameter("fpMenge", mengelagereinheit),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("fpEKP", this.EKP),
                    new Parameter("dateEinkauf", EinkaufsDatum, OdbcType.Date)
                };

                // Optional columns depend on the flags. No date with supplier adds LieferantID and
                // EKFaktorID. Date with supplier adds LieferantID. No date without supplier adds
                // EKFaktorID. Date without supplier adds neither. For example,
                // Einkaufsdatumnichtfestlegen=false and Lieferantfestlegen=true inserts the
                // supplier but leaves the factor column unwritten.
                if (Einkaufsdatumnichtfestlegen && Lieferantfestlegen)
                {
                    Params.Add(new Parameter("LieferantID", LieferantID));
                    // The EKFaktorID getter replaces a factor ID of 0 with the fixed default
                    // factor's ID before it is written.
                    Params.Add(new Parameter("EKFaktorID", DbConnection.NullsafeInt(EKFaktorID)));
                }
                else if (!Einkaufsdatumnichtfestlegen && Lieferantfestlegen)
                    Params.Add(new Parameter("LieferantID", LieferantID));

                else if (Einkaufsdatumnichtfestlegen && !Lieferantfestlegen)
                    Params.Add(new Parameter("EKFaktorID", DbConnection.NullsafeInt(EKFaktorID)));

                // Always included and taken from verkaufskonsignationskundeID, which this
                // constructor never sets, so it stays 0.
                Params.Add(new Parameter("KundenID", DbConnection.NullsafeInt(verkaufskonsignationskundeID)));

                ID = DB.InsertValues_ID("LagerEinzelObjekte",
                    Params.ToArray()
                    );
                rowLocker = CreateDataRowLocker();
                DB.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                DB.Rollback_OBSOLETE();
                throw;
            }
        }

        public LagerPlatz LagerplatzVgPos
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Resolved through LagerManager on every read; not cached.
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get { return LagerManager.GetLagerPlatz(LagerplatzID); }
        }

        public DbConnection DB { [DebuggerStepThrough] get { return dbConnection; } set { dbConnection = value; } }

        public ZephirDate EinkaufsDatum { [DebuggerStepThrough] get { return einkaufsDatum; } set { einkaufsDatum = value; } }
        public ZephirDate HerstellungsDatum { [DebuggerStepThrough] get { return herstellungsDatum; } set { herstellungsDatum = value; } }
        public ZephirDate MHD { [DebuggerStepThrough] get { return mhd; } set { mhd = value; } }
        public ZephirDate VerfallsDatum { [DebuggerStepThrough] get { return verfallsDatum; } set { verfallsDatum = value; } }

        /// <summary>
        /// Einkaufseinheit
        /// </summary>
        public WaWiEinheit EkEinheit
        {
            get { return ekEinheit; }
            set
            {
                ekEinheit = value;
                // A null unit leaves an empty symbol, so the display string ends in a bare space.
                ekEinheitBez = ekEinheit == null ? "" : ekEinheit.Einheitenzeichen;
            }
        }

        /// <summary>
        /// Verkaufseinheit
        /// </summary>
        public WaWiEinheit VkEinheit
        {
            get { return vkEinheit; }
            set
            {
                // Same pairing as EkEinheit; this symbol is the one MengeLagereinheitAnzeige
                // appends.
                vkEinheit = value;
                vkEinheitBez = vkEinheit == null ? "" : vkEinheit.Einheitenzeichen;
            }
        }

        public Einheit PPSEinheit
        {
            get { return ppsEinheit; }
            set
            {
                // The symbol feeds MengePPSeinheitAnzeige.
                ppsEinheit = value;
                ppsEinheitBez = ppsEinheit == null ? "" : ppsEinheit.Einheitenzeichen;
            }
        }

        public Geschäftspartner.Geschäftspartner Geschäftspartner
        {
            get
            {
                // Loaded only once; later changes of LieferantID do not reload it.
                if (geschäftspartner == null && LieferantID != 0)
                    geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(LieferantID);
                return geschäftspartner;
            }
        }

        public Lieferant Hersteller
        {
            get
            {
                // Loaded only when HerstellerID is a valid ID according to DatensatzToolkit and
                // nothing is cached yet.
                if (hersteller == null && DatensatzToolkit.IsValidID(HerstellerID))
                    hersteller = new Lieferant(HerstellerID);
                return hersteller;
            }
            set
            {
                // Assigning a partner updates HerstellerID; for null, the ID becomes whatever
                // GetNullSafeID returns for null.
                hersteller = value;
                HerstellerID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        int ILagerObjekt.LagerplatzID
        {
            get { return LagerplatzID; }
            // Writes through the interface have no effect.
            set { /*No Op*/}
        }

        public Lieferant Lieferant
        {
            get
            {
                // Not attempted while IstKBS is set, because lieferantID then holds a customer ID.
                if (lieferant == null && DatensatzToolkit.IsValidID(lieferantID) && !IstKBS)
                {
                    try
                    {
                        lieferant = new Lieferant(lieferantID);
                        bsKunde = null;
                    }
                    catch
                    {
                        // If the ID cannot be loaded as a supplier, it is treated as a customer.
                        // IstKBS is set, so BeistellKunde loads it and this getter stops retrying.
                        IstKBS = true;
                    }
                }

                return lieferant;
            }
            set
            {
                // Setting a supplier turns the link into a supplier link and drops any customer
                // object.
                lieferant = value;
                lieferantID = DatensatzToolkit.GetNullSafeID(value);
                IstKBS = false;
                bsKunde = null;
            }
        }

        public Kunde BeistellKunde
        {
            get
            {
                // Runs only for a customer link that has no supplier object yet. Loading goes
                // through the setter, which also rewrites LieferantID and clears lieferant.
                if (bsKunde == null && IstKBS && lieferant == null && LieferantID != 0)
                {
                    BeistellKunde = new Kunde(LieferantID);
                }
                return bsKunde;
            }
            set
            {
                // Setting a customer stores its ID in LieferantID and marks the link as a customer
                // link.
                bsKunde = value;
                LieferantID = DatensatzToolkit.GetNullSafeID(value);
                IstKBS = true;
                lieferant = null;
            }
        }

        public Kunde Verkaufskonsignationskunde
        {
            get
            {
                // Loaded only on the customer consignment storage place of InventurVariante, and
                // only for positive IDs.
                if ((verkaufskonsignationskunde == null) &&
                    (LagerplatzID == InventurVariante.Kundenkonsignationslagerplatz.ID) &&
                    (verkaufskonsignationskundeID > 0))
                    verkaufskonsignationskunde = new Kunde(verkaufskonsignationskundeID);
                return verkaufskonsignationskunde;
            }
            set
            {
                // On any other place the assignment is silently ignored; this also applies to the
                // assignment made in Init.
                if (LagerplatzID == InventurVariante.Kundenkonsignationslagerplatz.ID)
                {
                    verkaufskonsignationskunde = value;
                    verkaufskonsignationskundeID = DatensatzToolkit.GetNullSafeID(value);
                }
            }
        }

        public EinkaufsFaktor Einkaufsfaktor
        {
            [DebuggerStepThrough]
            get
            {
                if (einkaufsfaktor == null)
                {
                    // With no factor ID, a factor is fetched with fixed arguments and its ID is
                    // stored, so Save later writes that ID.
                    if (ekfaktorID == 0)
                    {
                        einkaufsfaktor = EinkaufsFaktor.GetEinkaufsFaktor(1, 1, 32, false);
                        ekfaktorID = einkaufsfaktor.ID;
                    }
                    else
                        einkaufsfaktor = EinkaufsFaktor.GetEinkaufsFaktor(ekfaktorID);
                }
                return einkaufsfaktor;
            }
            set { einkaufsfaktor = value; }
        }

        /// <summary>
        /// Static and shared by all instances; null means caching is off. The same dictionary
        /// serves manufacturer and supplier names, keyed by partner ID.
        /// </summary>
        private static Dictionary<int, string> dict_cacheGetGPBezeichnung = null;

        /// <summary>
        /// Speichert Geschäftspartner-Bezeichnungen im Cache, wo nicht für jeden Aufruf bestimmt werden muss.
        /// </summary>
        public static bool CacheDataFromDB_GetGPBezeichnung
        {
            // True while the cache dictionary exists.
            get { return dict_cacheGetGPBezeichnung != null; }
            // Turning caching on keeps existing entries; turning it off clears and drops them.
            // Entries are never refreshed while caching is on, so renamed partners show their old
            // names until the cache is switched off.
            set
            {
                if (value)
                {
                    if (dict_cacheGetGPBezeichnung == null)
                        dict_cacheGetGPBezeichnung = new Dictionary<int, string>();
                }
                else
                {
                    if (dict_cacheGetGPBezeichnung != null)
                    {
                        dict_cacheGetGPBezeichnung.Clear();
                        dict_cacheGetGPBezeichnung = null;
                    }
                }
            }
        }

        /// <summary>
        /// Static cache of GetLager labels, keyed by storage place ID; null means caching is off.
        /// </summary>
        private static Dictionary<int, string> dict_cacheGetLager = null;

        /// <summary>
        /// Speichert Lagerplatz-Bezeichnungen im Cache, wo nicht für jeden Aufruf bestimmt werden muss.
        /// </summary>
        public static bool CacheDataFromDB_GetLager
        {
            // Same on/off rules as the partner name cache: switching on keeps entries, switching
            // off discards them.
            get { return dict_cacheGetLager != null; }
            set
            {
                if (value)
                {
                    if (dict_cacheGetLager == null)
                        dict_cacheGetLager = new Dictionary<int, string>();
                }
                else
                {
                    if (dict_cacheGetLager != null)
                    {
                        dict_cacheGetLager.Clear();
                        dict_cacheGetLager = null;
                    }
                }
            }
        }

        /// <summary>
        /// Static cache of GetLagerNummer results, keyed by storage place ID; null means caching is
        /// off.
        /// </summary>
        private static Dictionary<int, string> dict_cacheGetLagerNummer = null;

        /// <summary>
        /// Speichert Lagerplatz-Nummern im Cache, wo nicht für jeden Aufruf bestimmt werden muss.
        /// </summary>
        public static bool CacheDataFromDB_GetLagerNummer
        {
            // Same on/off rules as the other two caches.
            get { return dict_cacheGetLagerNummer != null; }
            set
            {
                if (value)
                {
                    if (dict_cacheGetLagerNummer == null)
                        dict_cacheGetLagerNummer = new Dictionary<int, string>();
                }
                else
                {
                    if (dict_cacheGetLagerNummer != null)
                    {
                        dict_cacheGetLagerNummer.Clear();
                        dict_cacheGetLagerNummer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to rowLocker, which must already exist.
        /// </summary>
        public bool Editiermodus
        {
            get { return rowLocker.Editiermodus; }
        }

        /// <summary>
        /// Legt fest, ob dieser Datensatz als gelöscht gilt.
        /// Flag wird von <see cref="Delete()">Delete()</see> gesetzt.
        /// </summary>
        public bool Gelöscht { get; private set; }

        /// <summary>
        /// True when LieferantID refers to a customer. The loaders take it from the KBS column, and
        /// the Lieferant and BeistellKunde setters switch it.
        /// </summary>
        public bool IstKBS { get; set; }

        /// <summary>
        /// Legt fest, ob dieser Datensatz als neu und noch nicht gespeichert gilt.
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// Legt fest, ob dieser Datensatz verändert und noch nicht gespeichert wurde.
        /// </summary>
        public bool Modified { get; private set; }

        /// <summary>
        /// Write-only access to IsNew; Discard deletes the row only when IsNew is true and Modified
        /// is false.
        /// </summary>
        public bool SetIsNew
        {
            set { IsNew = value; }
        }

        /// <summary>
        /// Write-only access to Modified, alongside the explicit IDatensatz.SetModified.
        /// </summary>
        public bool SetModified
        {
            set { Modified = value; }
        }

        /// <summary>
        /// Persisted as bTowerAusgelagert.
        /// </summary>
        public bool Towerausgelagert { get; set; }

        /// <summary>
        /// Einzelstückpreis
        /// </summary>
        public decimal EKP { [DebuggerStepThrough] get { return ekp; } set { ekp = value; } }

        /// <summary>
        /// Menge in Lagereinheit
        /// </summary>
        public decimal Menge
        {
            [DebuggerStepThrough]
            get { return mengelagereinheit; }
            // Assigning an equal value leaves menge_geändert untouched, so reassigning the same
            // amount does not mark the object changed.
            set
            {
                if (mengelagereinheit != value)
                {
                    mengelagereinheit = value;
                    menge_geändert = true;
                }
            }
        }

        /// <summary>
        /// These three quantities are neither loaded nor saved here; they live only in memory.
        /// </summary>
        public decimal MengeEKEinheit { get; set; }

        public decimal MengePPSEinheit { get; set; }

        public decimal ÜberführungsMenge { get; set; }

        /// <summary>
        /// Persisted as EinkaufsBelegID and EinkaufArtikelPositionenID, both passed through
        /// NullsafeInt when saved.
        /// </summary>
        public int EinkaufsBelegID { get; set; }

        public int EinkaufpositionID { get; set; }

        /// <summary>
        /// ID des Einkaufsfaktors
        /// </summary>
        public int EKFaktorID
        {
            [DebuggerStepThrough]
            get
            {
                // Reading the ID has a side effect: a missing factor is replaced by the default
                // factor's ID and stored, so Save writes that ID and Kompatibel on another object
                // compares against it.
                if (ekfaktorID == 0)
                    ekfaktorID = EinkaufsFaktor.GetEinkaufsFaktor(1, 1, 32, false).ID;

                return ekfaktorID;
            }
            set { ekfaktorID = value; }
        }

        /// <summary>
        /// Wieviele Etiketten pro Charge gedruckt werden sollen. (optional)
        /// </summary>
        public int EtikettenProCharge { [DebuggerStepThrough] get { return etikettenProCharge; } set { etikettenProCharge = value; } }

        public int FertigungsauftragpositionID { [DebuggerStepThrough] get { return fertigungsauftragpositionID; } set { fertigungsauftragpositionID = value; } }

        public int HerstellerID { [DebuggerStepThrough] get { return herstellerID; } set { herstellerID = value; } }

        /// <summary>
        /// Set only by inserts, loaders and Set_LeoID.
        /// </summary>
        public int ID { [DebuggerStepThrough] get { return id; } private set { id = value; } }
        /// <summary>
        /// Changed only by loaders, constructors and Set_LagerplatzID.
        /// </summary>
        public int LagerplatzID { get; private set; }

        /// <summary>
        /// Plain access to lieferantID. It does not reset the cached lieferant, bsKunde or
        /// geschäftspartner, so set it before those are first read.
        /// </summary>
        public int LieferantID
        {
            get
            {
                return lieferantID;
            }
            set
            {
                lieferantID = value;
            }
        }

        public int PrimaryObjectChecksum
        {
            // Hash of the trimmed number text. Negativmengen_Collector packs it with the place ID
            // to group objects that carry the same numbers. The value of string.GetHashCode is
            // only meaningful within one process, and this code uses it only as an in-memory key.
            get { return PrimaryObjectString.GetHashCode(); }
        }

        public int VariantenID { get; private set; }

        public int VerkaufskonsignationskundeID
        {
            get { return verkaufskonsignationskundeID; }
            set
            {
                verkaufskonsignationskundeID = value;
                // Unlike the Verkaufskonsignationskunde setter, this loads the customer at once
                // for any positive ID, regardless of the storage place.
                verkaufskonsignationskunde = verkaufskonsignationskundeID > 0
                    ? new Kunde(verkaufskonsignationskundeID)
                    : null;
            }
        }

        public string Bemerkungen { [DebuggerStepThrough] get { return bemerkungen; } set { bemerkungen = value; } }

        public string Bezeichnung { [DebuggerStepThrough] get { return bezeichnung; } set { bezeichnung = value; } }

        public string Charge { [DebuggerStepThrough] get { return charge; } set { charge = value; } }

        public string HerstellerBezeichnung
        {
            get
            {
                // ID 0 gives an empty name without a database call.
                if (HerstellerID == 0) return "";

                string s;
                // Shares the partner name cache with LieferantenBezeichnung, so one entry per
                // partner ID serves both.
                if (dict_cacheGetGPBezeichnung != null &&
                    dict_cacheGetGPBezeichnung.TryGetValue(HerstellerID, out s))
                    return s;

                // On a cache miss, the name is queried from kunden and then stored when caching is
                // on.
                s = GetKundenBezeichnung(HerstellerID);
                if (dict_cacheGetGPBezeichnung != null) dict_cacheGetGPBezeichnung.Add(HerstellerID, s);
                return s;
            }
        }

        public string LieferantenBezeichnung
        {
            get
            {
                // Same lookup as HerstellerBezeichnung, keyed by LieferantID, which may hold a
                // supplier or a customer ID.
                if (LieferantID == 0) return "";

                string s;
                if (dict_cacheGetGPBezeichnung != null &&
                    dict_cacheGetGPBezeichnung.TryGetValue(LieferantID, out s))
                    return s;

                s = GetKundenBezeichnung(LieferantID);
                if (dict_cacheGetGPBezeichnung != null) dict_cacheGetGPBezeichnung.Add(LieferantID, s);
                return s;
            }
        }

        public string MengeEinkaufseinheitAnzeige
        {
            get
            {
                // The quantity is formatted by Format.NKSMinAnzeige, followed by a space and the
                // purchase unit symbol.
                mengeEinkaufseinheitAnzeige = Format.NKSMinAnzeige(MengeEKEinheit) +
                                              " " + ekEinheitBez;
                return mengeEinkaufseinheitAnzeige;
            }
        }

        public string MengeLagereinheitAnzeige
        {
            get
            {
                // The storage quantity is shown with the sales unit symbol vkEinheitBez.
                mengeLagereinheitAnzeige = Format.NKSMinAnzeige(Menge) + " " + vkEinheitBez;
                return mengeLagereinheitAnzeige;
            }
        }

        public string MengePPSeinheitAnzeige
        {
            get
            {
                mengePPSeinheitAnzeige = Format.NKSMinAnzeige(MengePPSEinheit) + " " + ppsEinheitBez;
                return mengePPSeinheitAnzeige;
            }
        }

        public string PrimaryObjectString
        {
            get
            {
                // Joins trimmed serial, batch, drawing number and version with carriage returns,
                // treating nulls as empty. For example, serial " A1 ", batch null, drawing "Z" and
                // version "" give "A1\r\rZ\r".
                return (Serial ?? "").Trim() + "\r" +
                       (Charge ?? "").Trim() + "\r" +
                       (Zeichnungsnummer ?? "").Trim() + "\r" +
                       (Version ?? "").Trim();
            }
        }

        public string Serial { [DebuggerStepThrough] get { return serial; } set { serial = value; } }

        public string VerkaufskonsignationKundenBezeichnung
        {
            get
            {
                // Reads the property rather than the field, so the lazy load on the consignment
                // place can run first.
                if (Verkaufskonsignationskunde == null)
                    return "";

                return verkaufskonsignationskunde.FirmBez1;
            }
        }

        public string Version { [DebuggerStepThrough] get { return version; } set { version = value; } }

        public string Zeichnungsnummer { [DebuggerStepThrough] get { return zeichnungsnummer; } set { zeichnungsnummer = value; } }

        public int GebindeID { [DebuggerStepThrough] get { return gebindeID; } set { gebindeID = value; } }

        #region Methoden

        /// <summary>
        /// Locker without a version value, used after fresh inserts and in Save.
        /// </summary>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User.Current, "lagereinzelobjekte", "LagerObjektID", ID);
        }

        /// <summary>
        /// Locker carrying the row's versionhash; the loaders use this form.
        /// </summary>
        public DataRowLocker CreateDataRowLocker(ulong P)
        {
            return new DataRowLocker(User.Current, "lagereinzelobjekte", "LagerObjektID", ID, P);
        }

        /// <summary>
        /// Builds the same kind of locker as the parameterless CreateDataRowLocker.
        /// </summary>
        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(User.Current, "lagereinzelobjekte", "LagerObjektID", ID);
        }

        public void Delete()
        {
            // Ensures a locker exists even for an object that was never loaded.
            if (rowLocker == null)
                rowLocker = CreateRowVersionInfo();

            try
            {
                // Deletes by ID only. Any database error becomes an ApplicationException with a
                // translated message, and the flags below are set only after success.
                DB.nonquery(
                    "DELETE FROM lagereinzelobjekte WHERE LagerObjektID=" + ID);
                // After this, Save returns without doing anything, and Negativmengen_Collector
                // checks this flag to drop netted objects.
                Gelöscht = true;
                IsNew = false;
                Modified = false;
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Das Objekt kann nicht gelöscht werden."));
            }
        }

        /// <summary>
        /// Reads aFirm1 from kunden for the given ID; used for both manufacturer and supplier IDs.
        /// </summary>
        private string GetKundenBezeichnung(int KundenID)
        {
            var Q = Tables.Kunden;
            var Query = new SelectQuery().Select(Q.aFirm1).From(Q).Where(Q.KundenID == KundenID);
            return DB.getScalar(Query.QueryString).ToString();
        }

        /// <summary>
        /// Ermittelt die zugeordneten Lagerplatzdaten auf Basis der zugeordneten Lagerplatz-ID.
        /// Ergibt Lagerort-Lagerbereich-Lagerplatz-Bezeichnung nach Default-Logik.
        /// </summary>
        /// <returns>Liefert Lagerort-Lagerbereich-Lagerplatz bei freier Lagerung, Lagerort bei Standardlagerung</returns>
        public string GetLager()
        {
            // A cache hit returns the stored label without querying.
            string s;
            if (dict_cacheGetLager != null &&
                dict_cacheGetLager.TryGetValue(LagerplatzID, out s))
                return s;

            // The place's own location wins over the area's location through COALESCE. The columns
            // must stay in the order location, area, place, area default flag, place default flag,
            // because GetLagerAbfrage reads them by index.
            string sQuery = "SELECT COALESCE(lo1.abez,lo2.abez) " +
                            "AS LO,lb.abez AS LB,lp.aBez AS LP,lb.bDefault AS B1,lp.bDefault AS B2 " +
                            "FROM lagerplatz lp JOIN lagerbereich lb ON lb.LagerBereichID=lp.LagerBereichID " +
                            "LEFT JOIN lagerort lo1 ON lo1.LagerOrtID=lp.LagerOrtID LEFT JOIN lagerort lo2 ON " +
                            "lo2.LagerOrtID=lb.LagerOrtID WHERE lp.LagerPlatzID=" +
                            LagerplatzID + " LIMIT 1";

            // An empty label is cached as well, so a lookup that found nothing is not repeated
            // while caching is on.
            s = GetLagerAbfrage(sQuery);
            if (dict_cacheGetLager != null) dict_cacheGetLager.Add(LagerplatzID, s);
            return s;
        }

        /// <summary>
        /// Builds a label from the location name, then adds the area and place names only when they
        /// are not defaults. For location "Halle", a non-default area "A" and a default place "01",
        /// the result is "Halle" + Lager.Separator + "A".
        /// </summary>
        private string GetLagerAbfrage(string Query)
        {
            string l = "";
            // Place 0 returns an empty label without querying.
            if (LagerplatzID == 0) return l;
            DB.EnableExceptions();
            try
            {
                var ll = DB.getSingleRow_Raw(Query);
                // With no row or a null first column the label stays empty. Any exception is
                // swallowed, and the label built up to that point is returned.
                if ((ll != null) && (ll.Count > 0) && (ll[0] != null))
                {
                    l = ll[0].ToString();
                    // Index 3 is the area default flag and index 4 the place default flag; 0 means
                    // not default, so the corresponding name is appended.
                    if (Convert.ToInt32(ll[3]) == 0)
                        l += Lager.Separator + ll[1];
                    if (Convert.ToInt32(ll[4]) == 0)
                        l += Lager.Separator + ll[2];
                }
            }
            catch
            {
            }
            return l;
        }

        /// <summary>
        /// Same as GetLager but with numbers instead of names, and with its own cache.
        /// </summary>
        public string GetLagerNummer()
        {
            string s;
            if (dict_cacheGetLagerNummer != null &&
                dict_cacheGetLagerNummer.TryGetValue(LagerplatzID, out s))
                return s;

            string sQuery = "SELECT COALESCE(lo1.aNummer,lo2.aNummer) " +
                            "AS LO,lb.aNummer AS LB,lp.Nummer AS LP,lb.bDefault AS B1,lp.bDefault AS B2 " +
                            "FROM lagerplatz lp JOIN lagerbereich lb ON lb.LagerBereichID=lp.LagerBereichID " +
                            "LEFT JOIN lagerort lo1 ON lo1.LagerOrtID=lp.LagerOrtID LEFT JOIN lagerort lo2 ON lo2.LagerOrtID=lb.LagerOrtID " +
                            "WHERE lp.LagerPlatzID=" + LagerplatzID + " LIMIT 1";

            s = GetLagerAbfrage(sQuery);

            if (dict_cacheGetLagerNummer != null) dict_cacheGetLagerNummer.Add(LagerplatzID, s);
            return s;
        }

        /// <summary>
        /// Liefert die Lagerplatz-Restkapazität des Artikels auf dem diesem Objekt zugeordneten Lagerplatz.
        /// </summary>
        /// <returns>Die Lagerplatz-Restkapazität des Artikels, wenn dieser von Lagerplatzfühurng gesteuert wird.
        /// -1 wenn nicht Lagerplatz geführt ist oder kein Platz zugeordnet ist.</returns>
        public decimal GetLagerplatz_RestKapazität()
        {
            // Uses this object's place and variant; the static overload shows how the value is
            // computed.
            return GetLagerplatz_RestKapazität(LagerplatzID, VariantenID);
        }

        /// <summary>
        /// Liefert die Lagerplatz-Restkapazität des Artikels auf einem konkreten Lagerplatz.
        /// </summary>
        /// <param name="LagerplatzID">ID des Lagerplatzes</param>
        /// <returns>Die Lagerplatz-Restkapazität des Artikels, wenn dieser von Lagerplatzfühurng gesteuert wird.
        /// -1 wenn nicht Lagerplatz geführt ist oder kein Platz zugeordnet ist.</returns>
        public decimal GetLagerplatz_RestKapazität(int LagerplatzID)
        {
            // Lets a caller test another place for this object's variant.
            return GetLagerplatz_RestKapazität(LagerplatzID, VariantenID);
        }

        /// <summary>
        /// Copies descriptive data from another stock object; without one, only Bezeichnung is
        /// taken from Artikel. The price and factor ID passed in always win, overwriting the price
        /// copied from the source.
        /// </summary>
        public void Init(ILagerObjekt LagerObjekt, int EKFaktorID, Variante Artikel, decimal EKP)
        {
            if (LagerObjekt != null)
            {
                Serial = LagerObjekt.Serial;
                Charge = LagerObjekt.Charge;
                EtikettenProCharge = LagerObjekt.EtikettenProCharge;
                Version = LagerObjekt.Version;
                Zeichnungsnummer = LagerObjekt.Zeichnungsnummer;
                Bemerkungen = LagerObjekt.Bemerkungen;
                Bezeichnung = LagerObjekt.Bezeichnung;
                this.EKP = LagerObjekt.EKP;
                // Goes through the setter, so the source's supplier replaces any customer link
                // here.
                Lieferant = LagerObjekt.Lieferant;
                // If the source has a valid ID but no supplier object, for example a customer
                // link, the ID is still passed on.
                if (Lieferant == null && DatensatzToolkit.IsValidID(LagerObjekt.LieferantID))
                    LieferantID = LagerObjekt.LieferantID;

                Hersteller = LagerObjekt.Hersteller;
                // Ignored by the setter unless this object lies on the customer consignment place.
                Verkaufskonsignationskunde = LagerObjekt.Verkaufskonsignationskunde;
                EinkaufsDatum = LagerObjekt.EinkaufsDatum;
                VerfallsDatum = LagerObjekt.VerfallsDatum;
                HerstellungsDatum = LagerObjekt.HerstellungsDatum;
                MHD = LagerObjekt.MHD;
            }
            else
                Bezeichnung = Artikel.Bezeichnung;

            this.EKP = EKP;
            ekfaktorID = EKFaktorID;
        }

        /// <summary>
        /// Prüft, ob objekt die selbe Lagerung hat.
        /// </summary>
        /// <param name="Leo2">LEO zum Vergleichnen</param>
        /// <returns>true falls kompatibel oder false</returns>
        public bool Kompatibel(LagerEinzelobjekt Leo2, bool EinfacheSuche, bool LagerPlatzSuche, Variante Artikel)
        {
            // A missing object, article or base article means not compatible.
            if (Leo2 == null || Artikel == null || Artikel.BasisArtikel == null) return false;

            // Number comparisons only count for numbers the base article manages for both stock
            // and sale; version follows the drawing-number setting.
            bool Nummernkompatibilitaet1 = (Artikel.BasisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf),
                 Nummernkompatibilitaet2 = (Artikel.BasisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf),
                 Nummernkompatibilitaet3 = (Artikel.BasisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf);

            // Part A must always hold: same variant, same place unless it is a simple search
            // without place search, same production position and same container. Version, serial,
            // drawing, name, remarks, and price with factor are skipped in a simple search, while
            // batch is always compared. Strings compare case-insensitively, and null equals empty.
            bool IstKompatibelA = VariantenID == Leo2.VariantenID &&
                                  ((EinfacheSuche && !LagerPlatzSuche) || LagerplatzID == Leo2.LagerplatzID) &&
                                  ((!Nummernkompatibilitaet3 ||
                                    (string.IsNullOrEmpty(Version) && string.IsNullOrEmpty(Leo2.Version)) ||
                                    string.Compare(Version, Leo2.Version, true) == 0) | EinfacheSuche) &&
                                  ((!Nummernkompatibilitaet1 ||
                                    (string.IsNullOrEmpty(Serial) && string.IsNullOrEmpty(Leo2.Serial)) ||
                                    string.Compare(Serial, Leo2.Serial, true) == 0) | EinfacheSuche) &&
                                  (!Nummernkompatibilitaet2 ||
                                   (string.IsNullOrEmpty(Charge) && string.IsNullOrEmpty(Leo2.Charge)) ||
                                   string.Compare(Charge, Leo2.Charge, true) == 0) &&
                                  (((string.IsNullOrEmpty(Bezeichnung) && string.IsNullOrEmpty(Leo2.Bezeichnung)) ||
                                    string.Compare(Bezeichnung, Leo2.Bezeichnung, true) == 0) | EinfacheSuche) &&
                                  (((string.IsNullOrEmpty(Bemerkungen) && string.IsNullOrEmpty(Leo2.Bemerkungen)) ||
                                    string.Compare(Bemerkungen, Leo2.Bemerkungen, true) == 0) | EinfacheSuche) &&
                                  ((!Nummernkompatibilitaet3 ||
                                    (string.IsNullOrEmpty(Zeichnungsnummer) &&
                                     string.IsNullOrEmpty(Leo2.Zeichnungsnummer)) ||
                                    string.Compare(Zeichnungsnummer, Leo2.Zeichnungsnummer, true) == 0) | EinfacheSuche) &&
                                  (((EKP == Leo2.EKP && ekfaktorID == Leo2.EKFaktorID) | EinfacheSuche) &&
                                   FertigungsauftragpositionID == Leo2.FertigungsauftragpositionID) &&
                                  GebindeID == Leo2.GebindeID;

            // Part B requires the same supplier, consignment customer, manufacturer and all four
            // dates.
            bool IstKompatibelB = (LieferantID == Leo2.LieferantID &&
                                   verkaufskonsignationskundeID == Leo2.VerkaufskonsignationskundeID &&
                                   HerstellerID == Leo2.HerstellerID &&
                                   EinkaufsDatum == Leo2.EinkaufsDatum &&
                                   VerfallsDatum == Leo2.VerfallsDatum &&
                                   HerstellungsDatum == Leo2.HerstellungsDatum && MHD == Leo2.MHD);

            // When both objects carry some serial, both some batch or both some drawing number,
            // part B is waived and the numbers themselves are judged in part A. Example: two
            // objects with different suppliers and serials "S1" and "s1", under serial management
            // for stock and sale, have B waived and A finds the serials equal.
            if ((!string.IsNullOrEmpty(Serial) && !string.IsNullOrEmpty(Leo2.Serial)
                 ) ||
                (!string.IsNullOrEmpty(Charge) && !string.IsNullOrEmpty(Leo2.Charge)) ||
                (!string.IsNullOrEmpty(Zeichnungsnummer) && !string.IsNullOrEmpty(Leo2.Zeichnungsnummer))
                )
                IstKompatibelB = true;

            return IstKompatibelA && IstKompatibelB;
        }

        /// <summary>
        /// Builds a transient object on LagerPlatzID, fills it from LO through Init and compares it
        /// with this object; nothing is written to the database.
        /// </summary>
        public bool Kompatibel(ILagerObjekt LO, int LagerPlatzID, int EKFaktorID, bool EinfacheSuche,
            bool LagerPlatzSuche,
            Variante Artikel, decimal EKP)
        {
            // Uses the two-argument constructor, so no row is created.
            var LEO = new LagerEinzelobjekt(Artikel.VariantenID, LagerPlatzID);
            LEO.Init(LO, EKFaktorID, Artikel, EKP);
            return Kompatibel(LEO, EinfacheSuche, LagerPlatzSuche, Artikel);
        }

        /// <summary>
        /// Maps every returned row into this object, so with several rows the last one wins, and
        /// gefunden ends true when there was at least one. IstKBS keeps its previous value because
        /// the KBS column is not read here.
        /// </summary>
        public void Laden(string Query)
        {
            using (var DR = DB.getResultReaderEx(Query))
            {
                while (DR.Read())
                {
                    // Every row overwrites the same object's fields.
                    ID = DR.GetInt32("LagerObjektID");

                    mengelagereinheit = DR.GetDecimal("fpMenge");

                    EinkaufsDatum = DR.GetZephirDate("dateEinkauf");
                    HerstellungsDatum = DR.GetZephirDate("dateHerstellung");
                    MHD = DR.GetZephirDate("dateMHD");
                    VerfallsDatum = DR.GetZephirDate("dateVerfall");
                    VariantenID = DR.GetInt32("VariantenID");
                    LagerplatzID = DR.GetInt32("LagerplatzID");
                    Serial = DR.GetString("aSeriennummer");
                    Charge = DR.GetString("aChargennummer");
                    Zeichnungsnummer = DR.GetString("aZeichnungsnummer");
                    Version = DR.GetString("aVersion");
                    EKP = DR.GetDecimal("fpEkp");
                    Bezeichnung = DR.GetString("aBezeichnung");
                    Bemerkungen = DR.GetNullsafeString("aBemerkungen");

                    verkaufskonsignationskundeID = DR.GetNullsafeInt("KundenID", 0);
                    lieferantID = DR.GetNullsafeInt("lieferantID", 0);
                    Towerausgelagert = DR.GetBoolean("bTowerAusgelagert");
                    HerstellerID = DR.GetNullsafeInt("herstellerID", 0);
                    FertigungsauftragpositionID = DR.GetNullsafeInt("FapID", 0);
                    // Stores the inverse, so a row with flag 1 yields false here, and Save keeps
                    // writing 1 for it unless the production position test in Save applies.
                    nullMengeSperrFlag = !DR.GetBoolean("xNullMengeFlag");
                    EinkaufpositionID = DR.GetNullsafeInt("EinkaufArtikelPositionenID", 0);
                    EinkaufsBelegID = DR.GetNullsafeInt("EinkaufsBelegID", 0);
                    ekfaktorID = DR.GetNullsafeInt("EKFaktorID", 0);
                    einkaufsfaktor = EinkaufsFaktor.GetEinkaufsFaktor(ekfaktorID);
                    // The row's versionhash column goes to the locker.
                    rowLocker = CreateDataRowLocker((ulong) DR.GetInt64("versionhash"));
                    gefunden = true;
                }
            }
        }

        /// <summary>
        /// Safe to call when no locker exists.
        /// </summary>
        public void LeaveEditmode()
        {
            if (rowLocker != null)
                rowLocker.LeaveEditmode();
        }

        /// <summary>
        /// On success, reloads the row so the object shows the current database state before
        /// editing; returns false when the locker refuses. A conflict with another user becomes an
        /// ApplicationException naming that user.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowLocker.QueryEditmode())
                {
                    Refresh();
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException ex)
            {
                throw new ApplicationException(Sprachtools.Translate(
                    "Das Objekt kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird", ex.User.VollName));
            }
        }

        /// <summary>
        /// Reloads all columns by ID; only rows with xNullMengeFlag 0 are found.
        /// </summary>
        public void Refresh()
        {
            using (var DR =
                DB.getResultReaderEx(leoSelectGebindeLeftJoin + "leo.LagerobjektID=" + ID))
            {
                // No row means ZephirRecordNotFoundException, and the object keeps its previous
                // values.
                if (!DR.Read())
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate(
                        "Lagereinzelobjekt wurde nicht gefunden."));

                mengelagereinheit = DR.GetDecimal("fpMenge");

                EinkaufsDatum = DR.GetZephirDate("dateEinkauf");
                HerstellungsDatum = DR.GetZephirDate("dateHerstellung");
                MHD = DR.GetZephirDate("dateMHD");
                VerfallsDatum = DR.GetZephirDate("dateVerfall");
                VariantenID = DR.GetInt32("VariantenID");
                LagerplatzID = DR.GetInt32("LagerplatzID");
                Serial = DR.GetString("aSeriennummer");
                Charge = DR.GetString("aChargennummer");
                Zeichnungsnummer = DR.GetString("aZeichnungsnummer");
                Version = DR.GetString("aVersion");
                EKP = DR.GetDecimal("fpEkp");
                Bezeichnung = DR.GetString("aBezeichnung");
                Bemerkungen = DR.GetNullsafeString("aBemerkungen");
                lieferantID = DR.GetNullsafeInt("lieferantID", 0);
                verkaufskonsignationskundeID = DR.GetNullsafeInt("KundenID", 0);
                // Unlike Laden, this reads KBS, so whether LieferantID means a supplier or a
                // customer is refreshed too.
                IstKBS = DR.GetBoolean("KBS");
                HerstellerID = DR.GetNullsafeInt("herstellerID", 0);
                FertigungsauftragpositionID = DR.GetNullsafeInt("FapID", 0);
                Towerausgelagert = DR.GetBoolean("bTowerAusgelagert");
                EinkaufpositionID = DR.GetNullsafeInt("EinkaufArtikelPositionenID", 0);
                EinkaufsBelegID = DR.GetNullsafeInt("EinkaufsBelegID", 0);
                ekfaktorID = DR.GetNullsafeInt("EKFaktorID", 0);
                // For factor ID 0 the Einkaufsfaktor getter is used; it fetches the default factor
                // when none is cached and stores its ID.
                einkaufsfaktor = ekfaktorID == 0 ? Einkaufsfaktor : EinkaufsFaktor.GetEinkaufsFaktor(ekfaktorID);
                // A new locker replaces the old one on every refresh.
                rowLocker = CreateDataRowLocker((ulong) DR.GetInt64("versionhash"));
            }
        }

        /// <summary>
        /// Macht alle Änderungen an diesem Datensatz rückgängig und gibt ihn wieder frei.
        /// </summary>
        public void Discard()
        {
            // A new, unmodified object is removed from the database entirely. Otherwise only edit
            // mode is left and Modified is cleared, while the in-memory values are not restored.
            if (IsNew && !Modified)
            {
                Delete();
            }
            else
            {
                LeaveEditmode();
                Modified = false;
            }
        }

        public void Save()
        {
            // A deleted object is never written again.
            if (Gelöscht)
                return;
            try
            {
                // Insert and update share one transaction, so a new row without its values is
                // never committed.
                DB.BeginTransaction_OBSOLETE();

                var Q = new ParameterArray();

                Q.AddRange(
                    new Parameter("VariantenID", VariantenID),
                    new Parameter("LagerplatzID", LagerplatzID));

                // A new object first gets a row holding variant and place. Clearing the list
                // afterwards keeps those two out of the update, while an existing row gets them in
                // the update.
                if (ID <= 0)
                {
                    ID = DB.InsertValues_ID("lagereinzelobjekte", Q);
                    Q.Clear();
                }

                // Every field is written, including the default factor ID supplied by the
                // EKFaktorID getter. xNullMengeFlag becomes 0 when NullsafeInt of the production
                // position ID is not null or nullMengeSperrFlag is true, and 1 otherwise. For
                // example, an object with nullMengeSperrFlag false and production position 0 that
                // NullsafeInt maps to null is saved with flag 1, which makes it a deletion
                // candidate for LöscheUnbenutzteObjekte once its quantity is 0.
                Q.AddRange(
                    new Parameter("fpMenge", mengelagereinheit),
                    new Parameter("aSeriennummer", Serial),
                    new Parameter("aChargennummer", Charge),
                    new Parameter("aZeichnungsnummer", Zeichnungsnummer),
                    new Parameter("aVersion", Version),
                    new Parameter("dateEinkauf", EinkaufsDatum, OdbcType.Date),
                    new Parameter("dateHerstellung", HerstellungsDatum, OdbcType.Date),
                    new Parameter("dateMHD", MHD, OdbcType.Date),
                    new Parameter("dateVerfall", VerfallsDatum, OdbcType.Date),
                    new Parameter("fpEkp", EKP),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("aBemerkungen", DbConnection.NullsafeString(Bemerkungen)),
                    new Parameter("xNullMengeFlag", (DbConnection.NullsafeInt(FertigungsauftragpositionID) != null ||
                                                     nullMengeSperrFlag)
                        ? 0
                        : 1),
                    new Parameter("EinkaufArtikelPositionenID", DbConnection.NullsafeInt(EinkaufpositionID)),
                    new Parameter("EinkaufsBelegID", DbConnection.NullsafeInt(EinkaufsBelegID)),
                    new Parameter("KundenID", DbConnection.NullsafeInt(verkaufskonsignationskundeID)),
                    new Parameter("bTowerAusgelagert", Towerausgelagert),
                    new Parameter("LieferantID", DbConnection.NullsafeInt(LieferantID)),
                    new Parameter("HerstellerID", DbConnection.NullsafeInt(HerstellerID)),
                    new Parameter("FapID", DbConnection.NullsafeInt(FertigungsauftragpositionID)),
                    new Parameter("EKFaktorID", DbConnection.NullsafeInt(EKFaktorID))
                    );

                DB.UpdateValues("lagereinzelobjekte",
                    "LagerObjektID=" + ID, Q);

                DB.Commit_OBSOLETE();
                // After commit, a locker is created if missing, and Modify is signalled only in
                // edit mode.
                if (rowLocker == null)
                    rowLocker = CreateDataRowLocker();
                if (rowLocker.Editiermodus)
                    rowLocker.Modify();
                IsNew = false;
                Modified = false;
            }
            catch (Exception ex)
            {
                // The transaction is rolled back and the exception passed on.
                DB.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Changes the place in memory only; Save persists it.
        /// </summary>
        public void Set_LagerplatzID(int LagerplatzID)
        {
            this.LagerplatzID = LagerplatzID;
        }

        /// <summary>
        /// Reassigns the row ID without loading anything; a following Save updates that row.
        /// </summary>
        internal void Set_LeoID(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// Marks the object modified; reachable only through the IDatensatz interface.
        /// </summary>
        void IDatensatz.SetModified()
        {
            Modified = true;
        }

        /// <summary>
        /// Setting false lets the next Save write xNullMengeFlag as 1.
        /// </summary>
        public void SetNullMengeSperrFlag(bool Flag)
        {
            nullMengeSperrFlag = Flag;
        }

        #endregion

        #region Statische Methoden

        /// <summary>
        /// Löscht ein LE-Objekt aus der Datenbank. (Obsolete: siehe Non-Static-Methode!)
        /// </summary>
        /// <param name="User">Angemeldeter Benutzer</param>
        /// <param name="LeoID">ID des Objekts</param>
        public static void Delete(User User, int LeoID)
        {
            // Deletes by ID through the user's own connection; unlike the instance Delete, it sets
            // no flags and does not wrap errors.
            User.Datenbankverbindung.nonquery(
                "DELETE FROM lagereinzelobjekte WHERE LagerObjektID=" + LeoID);
        }

        /// <summary>
        /// Returns each distinct serial with positive stock for the variant, sorted, including an
        /// empty string when unnumbered rows exist; production-position and flag columns are not
        /// filtered.
        /// </summary>
        public static List<string> GetEingelagerteSeriennummern(int VariantenID)
        {
            var r = new List<string>();
            // Uses the current connection, not a user's connection.
            using (var DR = DbConnection.Current.getResultReaderEx(
                "SELECT DISTINCT aSeriennummer FROM lagereinzelobjekte WHERE VariantenID=" +
                VariantenID + " AND fpMenge>0 ORDER BY aSeriennummer"))
            {
                while (DR.Read())
                    r.Add(DR.GetString("aSeriennummer"));
            }
            return r;
        }

        /// <summary>
        /// Objects of the variant on all places, filtered by type and ordered by the chosen
        /// strategy.
        /// </summary>
        public static LEOList GetLagereinzelobjekte(int ArtikelID, LEOTyp Typ, Lagerhaltungsstrategien LHS)
        {
            string l = Lagerhaltungsstrategie(LHS);
            return
                LoadMultipleDataSets(leoSelectGebindeLeftJoin + "leo.VariantenID=" + ArtikelID +
                                     SQLTypBedingung(Typ) + l);
        }

        /// <summary>
        /// Objects of the variant, optionally on one place, with no ordering.
        /// </summary>
        public static LEOList GetLagereinzelobjekte(int Artikelid, LagerPlatz LP, LEOTyp Typ)
        {
            return LoadMultipleDataSets(leoSelect + "leo.VariantenID=" + Artikelid +
                                        SQLTypBedingung(Typ) +
                                        (LP != null ? " AND leo.lagerplatzID=" + LP.ID : ""));
        }

        /// <summary>
        /// Only objects referenced by a Gebinde row, optionally on one place.
        /// </summary>
        public static LEOList GetLagereinzelobjekteGebindeträger(int Artikelid, int GebindeArtikelID, LagerPlatz LP,
            LEOTyp Typ)
        {
            return LoadMultipleDataSets(leoSelectGebindeJoin + "leo.VariantenID=" + Artikelid +
                                        SQLTypBedingung(Typ) +
                                        (LP != null ? " AND leo.lagerplatzID=" + LP.ID : ""));
        }

        /// <summary>
        /// Keeps only objects without a container assignment, through the left join's NULL
        /// GebindeID.
        /// </summary>
        public static LEOList GetLagereinzelobjekteOhneGebindeObjekte(int Artikelid, LagerPlatz LP, LEOTyp Typ)
        {
            return LoadMultipleDataSets(leoSelectGebindeLeftJoin + "leo.VariantenID=" + Artikelid +
                                        SQLTypBedingung(Typ) +
                                        (LP != null ? " AND leo.lagerplatzID=" + LP.ID : "") +
                                        " AND gLeoZuo.GebindeID IS NULL ");
        }

        /// <summary>
        /// A positive gebindeID keeps only objects assigned to that container; 0 or less keeps only
        /// unassigned objects.
        /// </summary>
        public static LEOList GetLagereinzelobjekteOptionalAufGebinde(int Artikelid, LagerPlatz LP, LEOTyp Typ,
            int gebindeID)
        {
            // The container link comes from the join in the base query. Callers receive the SQL
            // exactly as it is built here.
            return LoadMultipleDataSets(leoSelect + "leo.VariantenID=" + Artikelid +
                                        SQLTypBedingung(Typ) +
                                        (LP != null ? " AND leo.lagerplatzID=" + LP.ID : "") +
                                        ((gebindeID > 0) ? " AND gLeoZuo.GebindeID =" + gebindeID : " AND gLeoZuo.GebindeID IS NULL"));
        }

        /// <summary>
        /// Ermittelt eine Liste mit den Lagereinzelobjekten einer Variante.
        /// </summary>
        /// <param name="ArtikelID">ID des Artikels</param>
        /// <param name="Typ">gibt an ob Bestand oder Entnahme-Objekte ermittelt werden sollen</param>
        /// <param name="Lagerplatz">optionaler Lagerplatz</param>
        /// <param name="LHS">Sortierung beim suchen</param>
        /// <returns>Liste der LagerEinzelobjekte</returns>
        public static LEOList GetLagereinzelobjekte(int ArtikelID, LagerPlatz Lagerplatz, LEOTyp Typ,
            Lagerhaltungsstrategien LHS)
        {
            WaWiEinrichtung lvEinrichtung = WaWiEinrichtung.GetEinrichtung();

            // Without a place, or when WaWiEinrichtung sets up chaotic storage, the search covers
            // all places in strategy order.
            if (Lagerplatz == null || lvEinrichtung.ChaotischeLagerführung)
                return GetLagereinzelobjekte(ArtikelID, Typ, LHS);

            // The IN list is built from the places LagerManager returns as subordinate to
            // Lagerplatz. IDs 8 and 9 give ",8,9", and Substring(1) strips the leading comma to
            // give "8,9".
            List<LagerPlatz> lupsle = LagerManager.GetAlleUntergeordneteLagerplätze(Lagerplatz);
            string l = Lagerhaltungsstrategie(LHS);
            string sLagerPlatzIDs = "";
            if (lupsle.Count > 0)
                foreach (LagerPlatz Lp in lupsle)
                    sLagerPlatzIDs += "," + Lp.ID;

            return
                LoadMultipleDataSets(leoSelectGebindeLeftJoin + "leo.VariantenID=" + ArtikelID +
                                     SQLTypBedingung(Typ) + " AND leo.lagerplatzID IN (" + sLagerPlatzIDs.Substring(1) +
                                     ")" + l);
        }

        /// <summary>
        /// Objects linked to the production order position, whatever their variant.
        /// </summary>
        public static LEOList GetLagereinzelobjekteByFAP(int Fapid)
        {
            return LoadMultipleDataSets(leoSelect + "leo.FapID=" + Fapid);
        }

        /// <summary>
        /// Ermittelt die Lagerplatz-Restkapazität des Artikels auf einem konkreten Lagerplatz.
        /// </summary>
        /// <param name="LagerplatzID">ID des Lagerplatzes</param>
        /// <param name="VariantenID">ID der Variante</param>
        /// <returns>Die Lagerplatz-Restkapazität des Artikels, wenn dieser von Lagerplatzfühurng gesteuert wird.
        /// -1 wenn nicht Lagerplatz geführt ist oder kein Platz zugeordnet ist.</returns>
        public static decimal GetLagerplatz_RestKapazität(int LagerplatzID, int VariantenID)
        {
            // Capacity minus the summed quantity of all objects on the place. A row exists only
            // when the base article uses place management, the place has a capacity above 0 and
            // the place is bound to this variant. Capacity 100 with objects of 30 and 25 gives 45;
            // a place with no objects gives 100 through the LEFT JOIN and IFNULL.
            string sQuery = "SELECT p.Kapazitaet-SUM(IFNULL(l.fpMenge,0)) AS RestKapaz " +
                            "FROM varianten v JOIN lagerplatz p ON v.VariantenID=p.VariantenID " +
                            "JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID " +
                            "LEFT JOIN lagereinzelobjekte l ON l.LagerplatzID=p.LagerplatzID " +
                            "WHERE b.bLagerplatzfuehrung=1 AND p.Kapazitaet>0 " +
                            "AND v.VariantenID=" + VariantenID + " AND p.LagerplatzID=" + LagerplatzID +
                            " GROUP BY l.LagerplatzID";
            object o = DbConnection.Current.getScalar(sQuery);
            if (o != null)
                return Convert.ToDecimal(o);
            // No row means the place is not capacity-managed for this variant.
            return -1;
        }

        /// <summary>
        /// Finds other objects carrying exactly the same serial, batch, drawing number and version,
        /// optionally only on the same place. The variant is not part of the filter, and the object
        /// itself is excluded by ID.
        /// </summary>
        public static LEOList GetVerwandteLagereinzelobjekte(LagerEinzelobjekt Leo, LEOTyp Typ, bool Lagerplatz)
        {
            if (!Lagerplatz)
                return LoadMultipleDataSets(
                    leoSelect + "Leo.aSeriennummer='" + DbTools.Escape(Leo.Serial) +
                    "' AND Leo.aChargennummer='" + DbTools.Escape(Leo.Charge) +
                    "' AND Leo.aZeichnungsnummer='" + DbTools.Escape(Leo.Zeichnungsnummer) +
                    "' AND Leo.aVersion='" + DbTools.Escape(Leo.Version) +
                    "' AND Leo.LagerobjektID<>" + Leo.ID +
                    SQLTypBedingung(Typ));
            else
                return LoadMultipleDataSets(
                    leoSelect + "Leo.aSeriennummer='" + DbTools.Escape(Leo.Serial) +
                    "' AND Leo.aChargennummer='" + DbTools.Escape(Leo.Charge) +
                    "' AND Leo.aZeichnungsnummer='" + DbTools.Escape(Leo.Zeichnungsnummer) +
                    "' AND Leo.aVersion='" + DbTools.Escape(Leo.Version) +
                    "' AND Leo.LagerplatzID=" + Leo.LagerplatzID +
                    " AND Leo.LagerobjektID<>" + Leo.ID +
                    SQLTypBedingung(Typ));
        }

        public static LEOList LagerEinzelobjekteLaden(List<int> IDS)
        {
            var r = new LEOList();
            // An empty ID list returns an empty list without a query.
            if (IDS.Count > 0)
            {
                string sB = "";
                for (int i = 1; i <= IDS.Count; i++)
                {
                    sB += "," + IDS[i - 1];
                    // IDs are sent in chunks of 100. For example, 250 IDs give queries with 100,
                    // 100 and 50 IDs, the last one triggered by reaching the end of the list. The
                    // result order follows each query's result, not the input order, and rows with
                    // xNullMengeFlag 1 are not returned.
                    if ((i % 100) == 0 || i == IDS.Count)
                    {
                        r.AddRange(LoadMultipleDataSets(leoSelect +
                                                        "leo.LagerObjektID IN (" + sB.Substring(1) + ")"));
                        sB = "";
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Returns the ORDER BY suffix for a strategy, or an empty string for any other value.
        /// </summary>
        public static string Lagerhaltungsstrategie(Lagerhaltungsstrategien LHS)
        {
            string r = "";
            // WaWiEinrichtung decides whether FIFO and LIFO also sort by batch number; when they
            // do, the ID tie-break runs opposite to the date direction.
            WaWiEinrichtung lvEinrichtung = WaWiEinrichtung.GetEinrichtung();

            // The price strategies break ties by the smaller quantity first, then by ID.
            if (LHS == Lagerhaltungsstrategien.KleinsterEKP)
                r = " ORDER BY fpEKP ASC,fpMenge ASC,LagerObjektID ASC";

            else if (LHS == Lagerhaltungsstrategien.GrößterEKP)
                r = " ORDER BY fpEKP DESC,fpMenge ASC,LagerObjektID ASC";

            else if (LHS == Lagerhaltungsstrategien.FIFO)
                r = lvEinrichtung.ChargenNrVorschlag
                    ? " ORDER BY dateEinkauf ASC, aChargenNummer ASC, LagerObjektID DESC"
                    : " ORDER BY dateEinkauf ASC, LagerObjektID ASC";

            else if (LHS == Lagerhaltungsstrategien.LIFO)
                r = lvEinrichtung.ChargenNrVorschlag
                    ? " ORDER BY dateEinkauf DESC, aChargenNummer DESC, LagerObjektID ASC"
                    : " ORDER BY dateEinkauf DESC,LagerObjektID DESC";

            return r;
        }

        /// <summary>
        /// Every query passed in must return the lagereinzelobjekte columns, including versionhash,
        /// plus KBS, as the base SELECT strings do. Objects are built without the Menge setter, so
        /// menge_geändert, IsNew and Modified start false. nullMengeSperrFlag keeps its default
        /// true because xNullMengeFlag is not read.
        /// </summary>
        internal static LEOList LoadMultipleDataSets(string Query)
        {
            DbConnection DB = DbConnection.Current;
            var r = new LEOList();
            using (var DR = DB.getResultReaderEx(Query))
            {
                while (DR.Read())
                {
                    // The holder constructor does no database access, so loading many rows costs a
                    // single query.
                    var leo = new LagerEinzelobjekt(DR.GetInt32("VariantenID"), DR.GetInt32("LagerplatzID"));

                    leo.ID = DR.GetInt32("LagerObjektID");

                    leo.mengelagereinheit = DR.GetDecimal("fpMenge");
                    leo.EinkaufsDatum = DR.GetZephirDate("dateEinkauf");
                    leo.HerstellungsDatum = DR.GetZephirDate("dateHerstellung");
                    leo.VerfallsDatum = DR.GetZephirDate("dateVerfall");
                    leo.MHD = DR.GetZephirDate("dateMHD");
                    leo.Serial = DR.GetString("aSeriennummer");
                    leo.Charge = DR.GetString("aChargennummer");
                    leo.Zeichnungsnummer = DR.GetString("aZeichnungsnummer");
                    leo.Version = DR.GetString("aVersion");
                    leo.EKP = DR.GetDecimal("fpEkp");
                    leo.Bezeichnung = DR.GetString("aBezeichnung");
                    leo.Bemerkungen = DR.GetNullsafeString("aBemerkungen");
                    leo.lieferantID = DR.GetNullsafeInt("lieferantID", 0);
                    // KBS comes from the base query's join with kunden.
                    leo.IstKBS = DR.GetBoolean("KBS");
                    leo.verkaufskonsignationskundeID = DR.GetNullsafeInt("KundenID", 0);
                    leo.HerstellerID = DR.GetNullsafeInt("herstellerID", 0);
                    leo.FertigungsauftragpositionID = DR.GetNullsafeInt("FapID", 0);
                    leo.EinkaufpositionID = DR.GetNullsafeInt("EinkaufArtikelPositionenID", 0);
                    leo.EinkaufsBelegID = DR.GetNullsafeInt("EinkaufsBelegID", 0);
                    leo.Towerausgelagert = DR.GetBoolean("bTowerAusgelagert");
                    leo.ekfaktorID = DR.GetNullsafeInt("EKFaktorID", 0);
                    // Same factor fallback as in Refresh.
                    leo.einkaufsfaktor = leo.ekfaktorID == 0
                        ? leo.Einkaufsfaktor
                        : EinkaufsFaktor.GetEinkaufsFaktor(leo.ekfaktorID);
                    leo.rowLocker = leo.CreateDataRowLocker((ulong) DR.GetInt64("versionhash"));
                    r.Add(leo);
                }
            }

            return r;
        }

        /// <summary>
        /// Löscht Lagerobjekte mit Menge 0 die nicht mehr zugeordnet sind.
        /// </summary>
        public static void LöscheUnbenutzteObjekte()
        {
            // Covers all variants, since 0 is not above 1.
            LöscheUnbenutzteObjekte(0, null);
        }

        /// <summary>
        /// Löscht Lagerobjekte mit Menge 0 die nicht mehr zugeordnet sind.
        /// </summary>
        /// <param name="VariantenID">ID der Variante zur Filterung: bei VariantenID&lt;=1 wird nach allen gesucht!</param>
        /// <param name="BasisArtikel">Basisartikel der Variante.</param>
        public static void LöscheUnbenutzteObjekte(int VariantenID, Basisartikel BasisArtikel)
        {
            DbConnection db = DbConnection.Current;
            // Only IDs above 1 restrict the variant; 0 or 1 mean all variants. The same fragment
            // also limits the inventory subquery of the second delete.
            string snippet = VariantenID > 1 ? " AND VariantenID=" + VariantenID : "";
            // Removes quantity-0 rows with flag 1 that entnahmeeinlagerungzuo references where the
            // production order is archived or absent (the LEFT JOIN gives NULL).
            db.nonquery(
                "DELETE FROM lagereinzelobjekte WHERE fpMenge=0 AND xNullMengeFlag=1" + snippet +
                " AND LagerobjektID IN\r\n(SELECT DISTINCT zuo.LagerEinzelobjektID FROM " +
                "entnahmeeinlagerungzuo zuo\r\n" +
                " LEFT JOIN fertigungsauftrag fa  ON fa.AuftragID=zuo.AuftragID WHERE " +
                "(fa.bArchiv IS NULL OR fa.bArchiv=1) AND zuo.LagerEinzelobjektID IS NOT " +
                "NULL)");

            try
            {
                db.EnableExceptions();
                // Removes quantity-0 rows with flag 1 that are referenced neither by a withdrawal
                // assignment nor by an inventory variant of an inventory with a status other than
                // 0. IFNULL keeps NULL out of the NOT IN list, where a NULL would make the test
                // never true.
                db.nonquery(
                    "DELETE FROM lagereinzelobjekte WHERE fpMenge=0 AND xNullMengeFlag=1" + snippet +
                    " AND LagerobjektID NOT IN\r\n(SELECT IFNULL(LID,0) FROM\r\n" +
                    "(SELECT LagerEinzelobjektID AS LID FROM entnahmeeinlagerungzuo WHERE " +
                    "LagerEinzelobjektID IS NOT NULL\r\n UNION " +
                    "SELECT v.LagerObjektID AS LID FROM inventurvariante v " +
                    "JOIN inventur i ON i.InventurID=v.InventurID WHERE i.eStatus<>0 AND " +
                    "v.LagerObjektID IS NOT NULL" + snippet + ") x)");
            }
            catch (Exception ex)
            {
                // Errors from the second delete are only traced, not passed on.
                Trace.WriteLine(ex.Message, "LagerEinzelObjekt::LöscheUnbenutzteObjekte");
            }
        }

        /// <summary>
        /// Tidies unnumbered stock that has no production position. First it merges, per place and
        /// variant, all objects with quantity 0 or less into one. Then, for each such pair, it nets
        /// positive against non-positive objects with the same place and number text. Returns a
        /// translated summary, or the error message and stack trace after a rollback.
        /// </summary>
        public static string Negativmengen_Collector(int ArtikelID)
        {
            int iOlap;
            string sRV = "0";
            int iLEOc = 0, iLEOr = 0;
            DbConnection DB = DbConnection.Current;
            var olaps = new List<ulong>();

            // All changes happen in one isolated transaction, which the catch below rolls back.
            using (var t = Transaction.Isolate(DB))
            {
                try
                {
                    DB.EnableExceptions();
                    // Yields one row per place and variant that has unnumbered, non-production
                    // objects with quantity 0 or less.
                    var DT = new ZephirDataTable(DB,
                        "SELECT LagerplatzID,VariantenID,COUNT(*) AS Cnt FROM lagereinzelobjekte WHERE " +
                        "FapID IS NULL" +
                        ((ArtikelID == 0) ? "" : " AND VariantenID=" + ArtikelID) +
                        " AND fpMenge<=0 AND TRIM(aSeriennummer)='' AND TRIM(aChargennummer)='' AND " +
                        "TRIM(aZeichnungsnummer)='' AND TRIM(aVersion)='' GROUP BY " +
                        "LagerplatzID,VariantenID");
                    DT.First();
                    while (!DT.EOF)
                    {
                        List<int> sameOblist = DB.getSingleColumn_Int32(
                            "SELECT LagerobjektID FROM lagereinzelobjekte WHERE FapID IS NULL AND " +
                            "fpMenge<=0 AND VariantenID=" + DT.GetString("VariantenID") +
                            " AND LagerplatzID=" + DT.GetString("LagerplatzID") +
                            " AND TRIM(aSeriennummer)='' AND TRIM(aChargennummer)='' AND " +
                            "TRIM(aZeichnungsnummer)='' AND TRIM(aVersion)='' ORDER BY 1 DESC");

                        // A pair with a single such object skips merging but is still netted in
                        // the second phase.
                        if (sameOblist.Count < 2)
                        {
                            olaps.Add(Util.JoinUInt64(DT.GetInt32("LagerplatzID"), DT.GetInt32("VariantenID")));
                            DT.Next();
                            continue;
                        }
                        int lkz = 1;
                        LagerEinzelobjekt llz = null;
                        // The first object returned absorbs the quantities of all the others,
                        // which are deleted. For example, -3, -2 and 0 become one object of -5
                        // with two deletions, giving iLEOr 3 and iLEOc 1.
                        foreach (LagerEinzelobjekt Leo in LagerEinzelobjekteLaden(sameOblist))
                        {
                            iLEOr++;
                            if (llz == null)
                            {
                                llz = Leo;
                                iLEOc++;
                                continue;
                            }
                            llz.Menge += Leo.Menge;
                            Leo.Delete();
                            lkz++;
                        }

                        // The survivor is saved only if something was merged into it.
                        if (lkz > 1)
                        {
                            llz.Save();
                            olaps.Add(Util.JoinUInt64(DT.GetInt32("LagerplatzID"), DT.GetInt32("VariantenID")));
                        }
                        DT.Next();
                    }
                    sRV = Sprachtools.Translate(
                        "Es wurde(n) {0} negative(s) Lagereinzelobjekt(e) verarbeitet und auf {1} Objekt(e) reduziert.",
                        iLEOr, iLEOc);

                    // With nothing to net, the merge summary is returned at once.
                    if (0 == olaps.Count) return sRV;
                    iOlap = 0;
                    foreach (ulong mLP_ArtID in olaps)
                    {
                        int ArtikelID1 = 0;
                        // Unpacks the key: the place ID comes back as the return value and the
                        // variant ID through the ref argument.
                        int LagerID = Util.SplitUInt64(mLP_ArtID, ref ArtikelID1);

                        // Positive unnumbered objects of the pair, in ascending ID order; without
                        // them nothing can be netted.
                        List<int> Plusbestände =
                            DB.getSingleColumn_Int32(string.Format(
                                "SELECT LagerobjektID FROM lagereinzelobjekte WHERE FapID IS NULL AND " +
                                "VariantenID={0} AND fpMenge{1}0 AND LagerplatzID={2} AND " +
                                "TRIM(aSeriennummer)='' AND TRIM(aChargennummer)='' AND TRIM(aZeichnungsnummer)='' AND " +
                                "TRIM(aVersion)='' ORDER BY 1 ASC", ArtikelID1, '>', LagerID));

                        //Es gibt keine positiven Mengen mehr die ausgeglichen werden könnten...
                        if (Plusbestände.Count == 0) continue;

                        // Objects of the pair with quantity 0 or less; without them there is
                        // nothing to net.
                        List<int> Minusbestände =
                            DB.getSingleColumn_Int32(string.Format(
                                "SELECT LagerobjektID FROM lagereinzelobjekte WHERE FapID IS NULL AND " +
                                "VariantenID={0} AND fpMenge{1}0 AND LagerplatzID={2} AND TRIM(aSeriennummer)='' AND " +
                                "TRIM(aChargennummer)='' AND TRIM(aZeichnungsnummer)='' AND " +
                                "TRIM(aVersion)='' ORDER BY 1 ASC", ArtikelID1, "<=", LagerID));

                        //Es gibt keine negativen Mengen die einer Prüfung bedürfen.
                        if (Minusbestände.Count == 0) continue;

                        LEOList minusLeos;

                        //Positive Lagerobjekte nach Lagerplatz und Nummernobjekt gruppieren.
                        var plusLeoHashs = new Dictionary<ulong, LEOList>();
                        // plusLeoHashs groups the positive objects by a key of place ID and
                        // PrimaryObjectChecksum.
                        foreach (LagerEinzelobjekt mLeo in LagerEinzelobjekteLaden(Plusbestände))
                        {
                            var lLP_Leo = Util.JoinUInt64(mLeo.LagerplatzID, mLeo.PrimaryObjectChecksum);
                            if (!plusLeoHashs.TryGetValue(lLP_Leo, out minusLeos))
                            {
                                minusLeos = new LEOList();
                                plusLeoHashs.Add(lLP_Leo, minusLeos);
                            }

                            // Clearing the flag after loading means only quantities changed below
                            // lead to a Save at the end.
                            mLeo.menge_geändert = false;
                            minusLeos.Add(mLeo);
                        }

                        //Negative Lagerobjekte nach Lagerplatz und Nummernobjekt gruppieren.
                        LEOList plusLeoList;
                        // minusLeoHashs groups the non-positive objects by the same key.
                        var minusLeoHashs = new Dictionary<ulong, LEOList>();
                        foreach (LagerEinzelobjekt lLEO in LagerEinzelobjekteLaden(Minusbestände))
                        {
                            var lLP_Leo = Util.JoinUInt64(lLEO.LagerplatzID, lLEO.PrimaryObjectChecksum);
                            if (!minusLeoHashs.TryGetValue(lLP_Leo, out plusLeoList))
                            {
                                plusLeoList = new LEOList();
                                minusLeoHashs.Add(lLP_Leo, plusLeoList);
                            }

                            lLEO.menge_geändert = false;
                            plusLeoList.Add(lLEO);
                        }

                        // Only keys present in both groups are netted; within a key, positive
                        // objects are checked against negative ones.
                        foreach (var lLP_LeoHash in plusLeoHashs.Keys)
                        {
                            minusLeos = plusLeoHashs[lLP_LeoHash];
                            if (minusLeos.Count == 0) continue;

                            if (!minusLeoHashs.TryGetValue(lLP_LeoHash, out plusLeoList) || plusLeoList.Count == 0) continue;

                            // leosToProof holds the positive objects and leosToBooking the
                            // negative ones; the two sorted lists collect leftovers by ID so they
                            // re-enter the queues in ID order.
                            var leosToProof = new Queue<LagerEinzelobjekt>(minusLeos);
                            var leosToBooking = new Queue<LagerEinzelobjekt>(plusLeoList);
                            var plusRequeues = new SortedList<int, LagerEinzelobjekt>();
                            var minusRequeues = new SortedList<int, LagerEinzelobjekt>();

                            // First pass: a positive object is matched against negative objects
                            // until one is netted or the queue runs empty.
                            while (leosToProof.Count > 0 && leosToBooking.Count > 0)
                            {
                                LagerEinzelobjekt proofLeo = leosToProof.Dequeue();
                                while (leosToBooking.Count > 0)
                                {
                                    LagerEinzelobjekt bookLeo = leosToBooking.Dequeue();

                                    // A negative object is set aside only when both its supplier
                                    // ID and its consignment customer ID differ from the positive
                                    // object's.
                                    if (proofLeo.LieferantID != bookLeo.LieferantID
                                        && proofLeo.verkaufskonsignationskundeID != bookLeo.verkaufskonsignationskundeID
                                        && proofLeo.LieferantID != bookLeo.LieferantID)
                                    {
                                        minusRequeues.Add(bookLeo.ID, bookLeo);
                                        continue;
                                    }

                                    // Purchase date, factor ID and price must also agree,
                                    // otherwise the negative object is set aside; set-aside
                                    // objects are not offered to further positive objects in this
                                    // pass.
                                    if (proofLeo.EinkaufsDatum != bookLeo.EinkaufsDatum
                                        || proofLeo.ekfaktorID != bookLeo.ekfaktorID
                                        || proofLeo.EKP != bookLeo.EKP)
                                    {
                                        minusRequeues.Add(bookLeo.ID, bookLeo);
                                        continue;
                                    }

                                    // toBook is the amount missing on the negative object, as a
                                    // positive number.
                                    var toBook = decimal.Negate(bookLeo.Menge);
                                    // Positive 10 against negative -4: toBook is 4, the positive
                                    // object keeps 6 and goes back into the queue, and the
                                    // negative one is deleted.
                                    if (proofLeo.Menge > toBook)
                                    {
                                        proofLeo.Menge -= toBook;
                                        leosToProof.Enqueue(proofLeo);
                                        bookLeo.Delete();
                                        iOlap++;
                                        break;
                                    }

                                    // Positive 3 against negative -5: the negative object becomes
                                    // -2 and goes back into the queue, and the positive one is
                                    // deleted.
                                    if (proofLeo.Menge < toBook)
                                    {
                                        bookLeo.Menge += proofLeo.Menge;
                                        leosToBooking.Enqueue(bookLeo);
                                        proofLeo.Delete();
                                        iOlap++;
                                        break;
                                    }

                                    // Equal amounts, such as 4 against -4, delete both objects.
                                    proofLeo.Delete();
                                    bookLeo.Delete();
                                    iOlap++;
                                    break;
                                }
                                // A positive object that was netted away is dropped; one still
                                // alive after the inner loop is kept for the second pass.
                                if (proofLeo.Gelöscht) continue;
                                if (!plusRequeues.ContainsKey(proofLeo.ID))
                                    plusRequeues.Add(proofLeo.ID, proofLeo);
                            }

                            // Positive objects never reached in the first pass are added too, and
                            // the sorted list puts all of them back in ascending ID order.
                            while (leosToProof.Count > 0)
                            {
                                LagerEinzelobjekt proofLeo = leosToProof.Dequeue();
                                if (!plusRequeues.ContainsKey(proofLeo.ID))
                                    plusRequeues.Add(proofLeo.ID, proofLeo);
                            }

                            foreach (KeyValuePair<int, LagerEinzelobjekt> kvpRqs in plusRequeues)
                                leosToProof.Enqueue(kvpRqs.Value);
                            plusRequeues.Clear();

                            // The remaining negative objects join the set-aside ones and return to
                            // the queue in ascending ID order.
                            while (leosToBooking.Count > 0)
                            {
                                LagerEinzelobjekt bookLeo = leosToBooking.Dequeue();
                                if (!minusRequeues.ContainsKey(bookLeo.ID))
                                    minusRequeues.Add(bookLeo.ID, bookLeo);
                            }

                            foreach (KeyValuePair<int, LagerEinzelobjekt> kvpRqs in minusRequeues)
                                leosToBooking.Enqueue(kvpRqs.Value);
                            minusRequeues.Clear();

                            #region Überbuchungen wo normierung nicht mehr gefragt ist.

                            // Second pass: the same netting, but without the partner, date and
                            // price conditions.
                            while (leosToProof.Count > 0 && leosToBooking.Count > 0)
                            {
                                LagerEinzelobjekt proofLeo = leosToProof.Dequeue();
                                while (leosToBooking.Count > 0)
                                {
                                    LagerEinzelobjekt bookLeo = leosToBooking.Dequeue();

                                    var toBook = decimal.Negate(bookLeo.Menge);
                                    // As in the first pass, a larger positive amount absorbs the
                                    // negative object, which is deleted.
                                    if (proofLeo.Menge > toBook)
                                    {
                                        proofLeo.Menge -= toBook;
                                        leosToProof.Enqueue(proofLeo);
                                        bookLeo.Delete();
                                        iOlap++;
                                        break;
                                    }

                                    if (proofLeo.Menge < toBook)
                                    {
                                        proofLeo.Menge -= toBook;
                                        leosToBooking.Enqueue(proofLeo);
                                        bookLeo.Delete();
                                        iOlap++;
                                        break;
                                    }

                                    // Equal amounts remove both objects.
                                    proofLeo.Delete();
                                    bookLeo.Delete();
                                    iOlap++;
                                    break;
                                }
                            }

                            #endregion

                            // Whatever is left is saved only if its quantity changed; deleted
                            // objects are skipped by Save itself.
                            while (leosToProof.Count > 0)
                            {
                                LagerEinzelobjekt proofLeo = leosToProof.Dequeue();
                                if (proofLeo.menge_geändert) proofLeo.Save();
                            }

                            while (leosToBooking.Count > 0)
                            {
                                LagerEinzelobjekt bookLeo = leosToBooking.Dequeue();
                                if (bookLeo.menge_geändert) bookLeo.Save();
                            }
                        }
                    }

                    // iOlap counts each netting step, whether it deleted one object or two.
                    sRV += Sprachtools.Translate("\r\nZusätzlich wurden {0} Lagerobjekte verarbeitet.", iOlap);
                }
                catch (Exception ex)
                {
                    // The exception is reported, the transaction rolled back, and the text
                    // returned instead of thrown.
                    VerweisManager.SendException(ex);
                    t.Rollback();
                    return ex.Message + "\r\n" + ex.StackTrace;
                }
            }

            return sRV;
        }

        /// <summary>
        /// Löscht Lagerobjekte ohne Fertigungsauftragsbezug, deren Mengen sich je Chargennummer zu 0 aufheben.
        /// </summary>
        public static void MatcheUndLöschePositivNegativNummernobjektMengen()
        {
            // Errors are reported and rolled back rather than thrown, so callers get no exception
            // from this method.
            DbConnection DB = DbConnection.Current;

            using (var t = Transaction.Isolate(DB))
            {
                const string baseQ = "SELECT leo.* FROM lagereinzelobjekte leo ";

                // Objects with a batch number are grouped by article, storage place and batch number.
                // All objects without a production-order link and with lock flag 0 are deleted for
                // every such group whose quantities add up to 0.
                const string alleSeriennummerSumme0 = baseQ +
                                                      "WHERE leo.fpMenge<>0 AND fapID IS NULL AND xNullMengeFlag=0 " +
                                                      "AND TRIM(leo.aChargennummer)<>'' " +
                                                      "GROUP BY leo.VariantenID, leo.LagerplatzID, leo.aChargennummer HAVING " +
                                                      "SUM(leo.fpMenge) = 0 ORDER BY leo.aChargennummer ASC";

                try
                {
                    DB.EnableExceptions();

                    // Alle Chargennummern finden, deren Mengen sich zu 0 aufheben
                    var dt = new ZephirDataTable(DB, alleSeriennummerSumme0);
                    if (dt.RowCount > 0)
                    {
                        dt.First();
                        while (!dt.EOF)
                        {
                            // The group's batch number, variant and place identify the rows to
                            // delete; a group with +5 and -5 under batch "B7" on place 3 loses
                            // both rows.
                            string sMitNix = dt.GetString("aChargennummer");

                            // The delete does not repeat the fpMenge<>0 condition, so rows of the
                            // group with quantity 0, no production position and flag 0 are deleted
                            // as well.
                            DB.nonquery("DELETE FROM lagereinzelobjekte WHERE aChargennummer='" +
                                        DbTools.Escape(sMitNix ?? "") +
                                        "'" +
                                        " AND VariantenID=" + dt.GetInt32("VariantenID") +
                                        " AND LagerplatzID=" + dt.GetInt32("LagerplatzID") +
                                        " AND fapID IS NULL" +
                                        " AND xNullMengeFlag=0"
                                );

                            dt.Next();
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    VerweisManager.SendException(ex);
                    t.Rollback();
                    return;
                }
            }
        }
        
        
        public static void Negativmengen_Collector_ObjData(int VariantenID, Basisartikel BasisArtikel)
        {
        }

        /// <summary>
        /// The fragments start with " AND " so they can follow an existing condition: Bestand keeps
        /// objects without a production position, EntnahmeFürFA keeps only those with one, and any
        /// other type adds nothing.
        /// </summary>
        private static string SQLTypBedingung(LEOTyp Typ)
        {
            string retval;
            switch (Typ)
            {
                case LEOTyp.Bestand:
                    retval = " AND leo.FapID IS NULL";
                    break;
                case LEOTyp.EntnahmeFürFA:
                    retval = " AND leo.FapID IS NOT NULL";
                    break;
                default:
                    retval = "";
                    break;
            }
            return retval;
        }

        /// <summary>
        /// Sucht ein einzelnes LE-Objekt aus dem gesamten Bestand.
        /// </summary>
        /// <param name="Artikel">Referenz auf den Artikel.</param>
        /// <param name="Serial">Wenn nicht 0 ausschlaggebende Seriennummer - Nullstring aus Lagereinzelobjekt-Entleerung
        /// gibt keine Treffer.</param>
        /// <param name="Charge">Wenn nicht 0 ausschlaggebende Chargennummer - Nullstring aus Lagereinzelobjekt-Entleerung
        /// gibt keine Treffer.</param>
        /// <param name="Zeichnungsnummer">Wenn nicht 0 ausschlaggebende Zeichnungsnummer - Nullstring aus Lagereinzelobjekt-
        /// Entleerung gibt keine Treffer.</param>
        /// <param name="Version">Wenn nicht 0 ausschlaggebende Version - Nullstring aus Lagereinzelobjekt-Entleerung gibt
        /// keine Treffer.</param>
        /// <param name="LeoTyp">Bestand oder Entnahme-Objekte</param>
        /// <returns>Ein ganzes LagerEinzelObjekt sofern die Suche erfolgreich war, ansonsten NULL</returns>
        public static LagerEinzelobjekt Suchen(Variante Artikel, string Serial,
            string Charge, string Zeichnungsnummer, string Version, LEOTyp LeoTyp)
        {
            // Same search, but across all places.
            return Suchen(Artikel, null, Serial, Charge, Zeichnungsnummer, Version, LeoTyp);
        }

        /// <summary>
        /// Sucht ein einzelnes LE-Objekt aus dem gesamten Bestand.
        /// </summary>
        /// <param name="Artikel">Referenz auf den Artikel.</param>
        /// <param name="LagerPlatz">Optionaler Lagerplatz wo gesucht werden soll. Ansonsten, falls
        /// mehrere Lagerplätze, wird das Objekt mit der höchsten Menge gesucht.</param>
        /// <param name="Serial">Wenn nicht 0 ausschlaggebende Seriennummer - Nullstring aus Lagereinzelobjekt-Entleerung
        /// gibt keine Treffer.</param>
        /// <param name="Charge">Wenn nicht 0 ausschlaggebende Chargennummer - Nullstring aus Lagereinzelobjekt-Entleerung
        /// gibt keine Treffer.</param>
        /// <param name="Zeichnungsnummer">Wenn nicht 0 ausschlaggebende Zeichnungsnummer - Nullstring aus Lagereinzelobjekt-
        /// Entleerung gibt keine Treffer.</param>
        /// <param name="Version">Wenn nicht 0 ausschlaggebende Version - Nullstring aus Lagereinzelobjekt-Entleerung gibt
        /// keine Treffer.</param>
        /// <returns>Ein ganzes LagerEinzelObjekt sofern die Suche erfolgreich war, ansonsten NULL</returns>
        public static LagerEinzelobjekt Suchen(Variante Artikel, LagerPlatz LagerPlatz,
            string Serial, string Charge,
            string Zeichnungsnummer, string Version, LEOTyp LeoTyp)
        {
            // Searches the variant's stock for the matching object with the highest quantity;
            // empty or null numbers add no condition. The result is loaded by ID, or null is
            // returned.
            Trace.WriteLine(">>>>>>>>>> SUCHE 1");
            var sb = new StringBuilder(
                "SELECT LagerObjektID FROM lagereinzelobjekte leo JOIN lagerplatz p " +
                "ON leo.lagerplatzID=p.lagerplatzID JOIN lagerbereich b ON " +
                "p.LagerbereichID=b.LagerbereichID JOIN lagerort o ON " +
                "b.LagerortID=o.LagerortID WHERE leo.VariantenID=" + Artikel.ID);
            if (!string.IsNullOrEmpty(Version))
                sb.Append(" AND leo.aVersion='" + DbTools.Escape(Version) + "'");
            if (!string.IsNullOrEmpty(Serial))
                sb.Append(" AND leo.aSeriennummer='" + DbTools.Escape(Serial) +
                          "'");
            if (!string.IsNullOrEmpty(Charge))
                sb.Append(" AND leo.aChargenNummer='" + DbTools.Escape(Charge) +
                          "'");
            if (!string.IsNullOrEmpty(Zeichnungsnummer))
                sb.Append(" AND leo.aZeichnungsnummer='" +
                          DbTools.Escape(Zeichnungsnummer) + "'");

            // A default place widens the search to its area, and a default area to its whole
            // location; for example, a default place in non-default area 4 adds
            // "b.LagerbereichID=4".
            if (LagerPlatz != null)
            {
                if (!LagerPlatz.IsDefault)
                    sb.Append(" AND p.LagerplatzID=" + LagerPlatz.ID);
                else if (!LagerPlatz.LagerBereich.IsDefault)
                    sb.Append(" AND b.LagerbereichID=" + LagerPlatz.LagerBereich.ID);
                else
                    sb.Append(" AND o.LagerortID=" + LagerPlatz.LagerBereich.Lager.ID);
            }

            // When negative stock is not allowed, only positive quantities count.
            if (!Artikel.BasisArtikel.NegativbestandZulassen)
                sb.Append(" AND leo.fpMenge>0");

            sb.Append(SQLTypBedingung(LeoTyp) +
                      " ORDER BY leo.fpMenge DESC");

            // getScalar yields the first ID in descending quantity order, which is the object with
            // the largest quantity.
            object o = DbConnection.Current.getScalar(sb.ToString());
            // Loading goes through the ID constructor and therefore through Refresh.
            if (o != null)
                return new LagerEinzelobjekt(Convert.ToInt32(o));
            Trace.WriteLine("Kein LEO gefunden!");
            return null;
        }

        public static LEOList Suchen(Variante Artikel, LagerPlatz Lagerplatz, decimal Menge, bool MengeBeachten,
            Geschäftspartner.Geschäftspartner GP, LEOTyp LeoTyp, Kunde K, ZephirDate MHD)
        {
            // Searches by partner, customer, best-before date and an optional minimum quantity; -1
            // turns the price filter off.
            return
                Suchen(Artikel, null, null, null, null, Lagerplatz, null, null, null, -1, Menge,
                    MengeBeachten, GP, LeoTyp, K, MHD);
        }

        public static LEOList Suchen(Variante Artikel, string Serial, string Charge, string Zeichnungsnummer,
            string Version,
            LagerPlatz Lagerplatz, ZephirDate EKdate, ZephirDate Herstellungdate, ZephirDate Verfalldate, decimal EKP, LEOTyp LeoTyp,
            Kunde K = null, ZephirDate MHD = null)
        {
            // No quantity condition and no supplier filter.
            return
                Suchen(Artikel, Serial, Charge, Zeichnungsnummer, Version, Lagerplatz, EKdate, Herstellungdate,
                    Verfalldate, EKP, 0, false, null, LeoTyp, K, MHD);
        }

        public static LEOList Suchen(Variante Artikel, string Serial, string Charge, string Zeichnungsnummer,
            string Version,
            LagerPlatz Lagerplatz, ZephirDate EKdate, ZephirDate Herstellungdate, ZephirDate Verfalldate, decimal EKP, decimal Menge, LEOTyp LeoTyp, Kunde K, ZephirDate MHD)
        {
            // A quantity of 0 means no minimum quantity.
            return Suchen(Artikel, Serial, Charge, Zeichnungsnummer, Version, Lagerplatz, EKdate, Herstellungdate,
                Verfalldate, EKP, Menge, Menge != 0, null, LeoTyp, K, MHD);
        }

        private static LEOList Suchen(Variante Artikel, string Serial, string Charge, string Zeichnungsnummer,
            string Version,
            LagerPlatz Lagerplatz, ZephirDate EKdate, ZephirDate Herstellungdate, ZephirDate Verfalldate, decimal EKP,
            decimal Menge, bool MengeBeachten, LEOTyp LeoTyp, Kunde K, ZephirDate MHD)
        {
            // Same as the full overload, without a supplier filter.
            return Suchen(Artikel, Serial, Charge, Zeichnungsnummer, Version, Lagerplatz, EKdate, Herstellungdate,
                Verfalldate, EKP, Menge, MengeBeachten, null, LeoTyp, K, MHD);
        }

        private static LEOList Suchen(Variante Artikel, string Serial, string Charge, string Zeichnungsnummer,
            string Version,
            LagerPlatz Lagerplatz, ZephirDate EKdate, ZephirDate Herstellungdate, ZephirDate Verfalldate, decimal EKP,
            decimal Menge, bool MengeBeachten, Geschäftspartner.Geschäftspartner GP, LEOTyp LeoTyp, Kunde K, ZephirDate MHD)
        {
            Trace.WriteLine(">>>>>>>>>> SUCHE 2");
            // Conditions are appended after the join, each with a leading " AND"; the first one is
            // later turned into WHERE.
            var sb = new StringBuilder(
                "SELECT leo.*,(IFNULL(k.eTyp,0)=1) AS KBS FROM lagereinzelobjekte leo " +
                "LEFT JOIN kunden k ON leo.LieferantID=k.KundenID");
            int olap = sb.Length;
            if (Artikel != null)
                sb.Append(" AND leo.VariantenID=" + Artikel.VariantenID);
            if (!string.IsNullOrEmpty(Serial))
                sb.Append(" AND leo.aSeriennummer='" + DbTools.Escape(Serial) + "'");
            if (!string.IsNullOrEmpty(Charge))
                sb.Append(" AND leo.aChargennummer='" + DbTools.Escape(Charge) + "'");
            if (!string.IsNullOrEmpty(Zeichnungsnummer))
                sb.Append(" AND leo.aZeichnungsnummer='" + DbTools.Escape(Zeichnungsnummer) + "'");
            if (!string.IsNullOrEmpty(Version))
                sb.Append(" AND leo.aVersion='" + DbTools.Escape(Version) + "'");
            if (Lagerplatz != null)
                sb.Append(" AND leo.LagerplatzID=" + Lagerplatz.ID);
            if (EKdate != null)
                sb.Append(" AND leo.dateEinkauf=" + DbTools.DateToDBValue(EKdate));
            if (Herstellungdate != null)
                sb.Append(" AND leo.dateHerstellung=" + DbTools.DateToDBValue(Herstellungdate));
            if (MHD != null)
                sb.Append(" AND leo.dateMHD=" + DbTools.DateToDBValue(MHD));
            if (Verfalldate != null)
                sb.Append(" AND leo.dateVerfall=" + DbTools.DateToDBValue(Verfalldate));
            // Any negative price, such as -1, disables the price filter; 0 and above must match
            // exactly.
            if (EKP >= decimal.Zero)
                sb.Append(" AND leo.fpEKP=" + DbTools.ValueToDBValue(EKP));
            if (MengeBeachten)
                sb.Append(" AND leo.fpMenge>=" + DbTools.ValueToDBValue(Menge));
            // With both a customer and a partner given, either link is enough.
            if (K != null && GP != null)
                sb.Append(" AND (leo.LieferantID=" + GP.ID + " OR leo.KundenID=" + K.ID + ") ");
            else if (K != null)
                sb.Append(" AND leo.KundenID=" + K.ID);
            else if (GP != null)
                sb.Append(" AND leo.LieferantID=" + GP.ID);

            sb.Append(SQLTypBedingung(LeoTyp));

            // When any condition was added, the first " AND" after the join becomes " WHERE" and
            // the flag filter is appended; article 12 alone gives "... WHERE leo.VariantenID=12
            // AND leo.xNullMengeFlag=0". With no condition at all, the query returns every row,
            // including flagged ones.
            if (sb.Length > olap)
                sb.Remove(olap, 4).Insert(olap, " WHERE").Append(" AND leo.xNullMengeFlag=0");

            LEOList LPs = LoadMultipleDataSets(sb.ToString());
            if (LPs.Count == 0)
                Trace.WriteLine("Kein LEO gefunden!");
            return LPs;
        }

        /// <summary>
        /// Finds candidate stock objects for a booking. It filters in SQL by article, number lists
        /// and places, then checks each row in memory. Exact matches are returned, objects on the
        /// relocation place go to LeosUmlagerung, and inexact matches are listed in Leos_wo_GpCheck
        /// by descending score.
        /// </summary>
        internal static LEOList Suchen2_Ext(Variante Artikel,
            System.Collections.Generic.List<string> SerienNrliste,
            System.Collections.Generic.List<string> chargeNrliste,
            System.Collections.Generic.List<string> zeichenNrliste, string Z_version,
            bool NurVerkaufIgnorieren, LagerPlatz Lagerplatz, ZephirDate EkdatE,
            ZephirDate HerstellungdatE, ZephirDate VerfalldatE, decimal EkP,
            decimal MengE, bool MengeBeachteN, bool NurPositiveMengen, bool Einkauf,
            Geschäftspartner.Geschäftspartner GP, LEOTyp LeoTyp,
            string IgnoreIDs, out LEOList LeosUmlagerung, ref LEOList_Score Leos_wo_GpCheck,
            int KundenID, bool EinfacheSuche, bool Lagerplatzsuche, LagerPlatz LagerplatzUmlagerung,
            ZephirDate MHD, Lagerhaltungsstrategien LHS)
        {
            Trace.WriteLine(">>>>>>>>>> SUCHE 2 EXT");
            if (Z_version == null) Z_version = "";
            var Leos = new LEOList();
            LeosUmlagerung = new LEOList();
            // Artikel is dereferenced here, so the variant condition below is always appended and
            // the final removal always finds a leading " AND".
            Basisartikel BA = Artikel.BasisArtikel;

            bool srLager, cnLager, znLager;
            // With NurVerkaufIgnorieren, only numbers managed for both stock and sale count;
            // otherwise any managed number counts.
            if (NurVerkaufIgnorieren)
            {
                srLager = (BA.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf);
                cnLager = (BA.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf);
                znLager = (BA.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf);
            }
            else
            {
                srLager = (BA.SerienNrVerw != SerienNrVerw.Keine);
                cnLager = (BA.ChargenNrVerw != ChargenNrVerw.Keine);
                znLager = (BA.ZeichnungsNrVerw != ZeichnungsNrVerw.Keine);
            }
            // True when any number type is managed under the chosen rule; the scoring below then
            // lets date mismatches pass.
            bool WirdNachNummernGesucht = srLager || cnLager || znLager;

            // leoSelect already ends in "WHERE xNullMengeFlag=0 AND ". Every appended condition
            // starts with " AND", and the four characters after olap are removed later so the two
            // do not collide.
            var sb = new StringBuilder(leoSelect);
            int olap = sb.Length;

            if (NurPositiveMengen)
                sb.Append(" AND fpMenge>0");

            if (Artikel != null)
                sb.Append(" AND VariantenID=" + Artikel.VariantenID);

            string suchSeriennr = "";
            // The number lists become quoted, escaped, comma-separated IN lists: "A" and "B" give
            // 'A','B' once the trailing comma is removed, and a null entry becomes ''.
            if (SerienNrliste != null && SerienNrliste.Count > 0)
            {
                foreach (string s in SerienNrliste)
                {
                    suchSeriennr = suchSeriennr + "'" + DbTools.Escape(s ?? "") + "',";
                }
                suchSeriennr = suchSeriennr.Remove(suchSeriennr.Length - 1);
            }

            string suchChargenNr = "";
            if (chargeNrliste != null && chargeNrliste.Count > 0)
            {
                foreach (string s in chargeNrliste)
                {
                    suchChargenNr = suchChargenNr + "'" + DbTools.Escape(s ?? "") + "',";
                }
                suchChargenNr = suchChargenNr.Remove(suchChargenNr.Length - 1);
            }

            string suchZeichnungsNr = "";
            if (zeichenNrliste != null && zeichenNrliste.Count > 0)
            {
                foreach (string s in zeichenNrliste)
                {
                    suchZeichnungsNr = suchZeichnungsNr + "'" + DbTools.Escape(s ?? "") + "',";
                }
                suchZeichnungsNr = suchZeichnungsNr.Remove(suchZeichnungsNr.Length - 1);
            }

            // Serial and drawing number lists are ignored in a simple search; the batch list
            // always applies.
            if (srLager && (!EinfacheSuche) && !string.IsNullOrEmpty(suchSeriennr))
                sb.Append(" AND aSeriennummer IN(" + suchSeriennr + ")");
            if (cnLager && !string.IsNullOrEmpty(suchChargenNr))
                sb.Append(" AND aChargennummer IN(" + suchChargenNr + ")");
            if (znLager && (!EinfacheSuche) &&
                !string.IsNullOrEmpty(suchZeichnungsNr))
                sb.Append(" AND aZeichnungsnummer IN(" + suchZeichnungsNr +
                          ") ");

            // Numbers managed only at sale must be empty on the stock object or be one of the
            // searched values; the serial rule applies only outside purchases and simple searches.
            if (NurVerkaufIgnorieren)
            {
                if ((BA.SerienNrVerw == SerienNrVerw.Verkauf) && !Einkauf && !EinfacheSuche)
                {
                    if (suchSeriennr == "")
                        sb.Append(" AND aSeriennummer=''");
                    else
                        sb.Append(" AND aSeriennummer IN (''," + suchSeriennr + ")");
                }

                // The batch rule also applies in simple searches and in purchases.
                if (BA.ChargenNrVerw == ChargenNrVerw.Verkauf)
                {
                    if (suchChargenNr == "")
                        sb.Append(" AND aChargennummer=''");
                    else
                        sb.Append(" AND aChargennummer IN (''," + suchChargenNr + ")");
                }
                if ((BA.ZeichnungsNrVerw == ZeichnungsNrVerw.Verkauf) && !EinfacheSuche)
                {
                    if (suchZeichnungsNr == "")
                        sb.Append(" AND aZeichnungsnummer=''");
                    else
                        sb.Append(" AND aZeichnungsnummer IN ('',"
                                  + suchZeichnungsNr + ")");
                }
            }
            // In a simple search, the place restricts the SQL only when a place search is
            // requested.
            if (Lagerplatzsuche && Lagerplatz != null && EinfacheSuche)
            {
                sb.Append(" AND LagerPlatzID =" + Lagerplatz.ID);
            }

            // Outside simple searches, the default places of the LBS and KBS stores are excluded,
            // unless the requested place is virtual or a customer supply place, respectively.
            if (Lagerplatz != null && !EinfacheSuche)
            {
                var oIDs = new List<int>();
                if (!Lagerplatz.IstVirtuell)
                    oIDs.Add(LagerManager.GetLBSLagerDefaultPlatz().ID);
                if (!Lagerplatz.IsKundenbeistellung)
                    oIDs.Add(LagerManager.GetKBSLagerDefaultPlatz().ID);
                if (oIDs.Count > 0)
                {
                    sb.Append(" AND LagerPlatzID NOT IN (");
                    foreach (int oID in oIDs)
                        sb.AppendFormat("{0},", oID);
                    // The trailing comma becomes the closing bracket, so IDs 4 and 9 give " AND
                    // LagerPlatzID NOT IN (4,9)".
                    sb[sb.Length - 1] = ')';
                }
            }
            // IgnoreIDs is inserted as written, so it must already be a bracketed list; more than
            // two characters means it is not just "()".
            if (IgnoreIDs != null && IgnoreIDs.Length > 2 && !EinfacheSuche)
                sb.Append(" AND LagerObjektID NOT IN " + IgnoreIDs);
            sb.Append(SQLTypBedingung(LeoTyp));
            if (sb.Length > olap)
                sb.Remove(olap, 4);
            // The strategy order is appended last, after all conditions.
            sb.Append(Lagerhaltungsstrategie(LHS));

            Leos = LoadMultipleDataSets(sb.ToString());

            // The incoming list is replaced, so callers only ever receive this search's inexact
            // matches.
            Leos_wo_GpCheck = new LEOList_Score();
            var nLeos = new LEOList();
            var EdleLeos = new LEOList(Leos.Count);

            // Counts down for each candidate sorted into the exact or inexact lists; only used in
            // the trace output.
            int iNLeos = Leos.Count;
            bool umlagerungssuche = false;
            for (int i = 0; i < Leos.Count; i++)
            {
                LEO_Score noGP = null;
                var score = 0;
                LagerEinzelobjekt Leo = Leos[i];
                // A candidate on the relocation place goes to LeosUmlagerung instead of the
                // result.
                umlagerungssuche = LagerplatzUmlagerung != null && LagerplatzUmlagerung.ID == Leo.LagerplatzID;
                // Candidates on other places are skipped, unless no place was given, a simple
                // search without place search runs, or they lie on the relocation place.
                if (Lagerplatz == null || Lagerplatz.ID == Leo.LagerplatzID || (EinfacheSuche && !Lagerplatzsuche) || umlagerungssuche)
                {

                    // When quantity matters, objects below the requested quantity are dropped.
                    if (MengeBeachteN == true && Leo.mengelagereinheit < MengE)
                        continue;

                    // Scoring runs only when no number lists were given; with numbers, the SQL
                    // filter already decides and the candidate counts as exact.
                    if (suchSeriennr == "" && suchChargenNr == "" && suchZeichnungsNr == "")
                    {
                        // A candidate bound to a different consignment customer is always dropped.
                        if (KundenID != 0 && Leo.verkaufskonsignationskundeID != 0 && Leo.verkaufskonsignationskundeID != KundenID)
                            continue; // zumindest die Kunden-Komponente einhalten.

                        // Each attribute adds 1 to score on a match. When only one side has a
                        // value, the candidate becomes inexact through noGP. A real mismatch drops
                        // the candidate unless the search is simple.
                        if (KundenID == 0 && Leo.verkaufskonsignationskundeID != 0)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (KundenID == 0 && Leo.verkaufskonsignationskundeID == 0)
                            score++;
                        else if (KundenID != 0 && Leo.verkaufskonsignationskundeID == 0)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }



                        // The supplier can also match through the manufacturer ID.
                        if (GP == null)
                        {
                            if (Leo.LieferantID == 0)
                                score++;
                            else if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (Leo.LieferantID == 0)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (Leo.LieferantID == GP.ID || Leo.HerstellerID == GP.ID)
                            score++;
                        else if (EinfacheSuche == false)
                            continue;

                        // A date mismatch also keeps the candidate when WirdNachNummernGesucht is
                        // true.
                        if (EkdatE == null)
                        {
                            if (Leo.EinkaufsDatum == null)
                                score++;
                            else if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (Leo.EinkaufsDatum == null)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else
                        {
                            if (Leo.EinkaufsDatum.Datum.Date == EkdatE.Datum.Date)
                                score++;
                            else if (EinfacheSuche == false && !WirdNachNummernGesucht)
                                continue;
                        }

                        if (HerstellungdatE == null)
                        {
                            if (Leo.HerstellungsDatum == null)
                                score++;
                            else if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (Leo.HerstellungsDatum == null)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else
                        {
                            if (Leo.HerstellungsDatum.Datum.Date == HerstellungdatE.Datum.Date)
                                score++;
                            else if (EinfacheSuche == false && !WirdNachNummernGesucht)
                                continue;
                        }

                        if (MHD == null)
                        {
                            if (Leo.MHD == null)
                                score++;
                            else if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (Leo.MHD == null)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else
                        {
                            if (Leo.MHD.Datum.Date == MHD.Datum.Date)
                                score++;
                            else if (EinfacheSuche == false && !WirdNachNummernGesucht)
                                continue;
                        }

                        if (VerfalldatE == null)
                        {
                            if (Leo.VerfallsDatum == null)
                                score++;
                            else if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (Leo.VerfallsDatum == null)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else
                        {
                            if (Leo.VerfallsDatum.Datum.Date == VerfalldatE.Datum.Date)
                                score++;
                            else if (EinfacheSuche == false && !WirdNachNummernGesucht)
                                continue;
                        }

                        // Prices match when -1 is passed or when both round to the same value at
                        // two places with FMath.Round; 1.231 and 1.229 both give 1.23. A price of
                        // 0 on either side makes the candidate inexact. Full-score example: no
                        // customer, no partner, all dates null on both sides and EkP -1 give 7 and
                        // an exact match.
                        if (EkP == -1 || FMath.Round(EkP, 2) == FMath.Round(Leo.EKP, 2))
                            score++;
                        else if (Leo.EKP == 0M || EkP == 0)
                        {
                            if (noGP == null) noGP = new LEO_Score(Leo);
                        }
                        else if (EinfacheSuche == false)
                            continue;
                    }

                    if (umlagerungssuche)
                        LeosUmlagerung.Add(Leo);
                    else
                    {
                        // Exact matches with non-negative quantity go straight to the result;
                        // negative ones are kept apart, and only when the base article allows
                        // negative stock.
                        if (noGP == null)
                        {
                            if (Leo.Menge >= 0M)
                                EdleLeos.Add(Leo);

                            else if (Artikel.BasisArtikel.NegativbestandZulassen)
                                nLeos.Add(Leo);
                        }
                        else
                        {
                            // An inexact match is inserted before the first entry with a lower
                            // score, so the list stays sorted by descending score and equal scores
                            // keep their arrival order; score -1 marks that an insert happened.
                            noGP.Score = score;
                            for (int ii = 0; ii < Leos_wo_GpCheck.Count; ii++)
                                if (Leos_wo_GpCheck[ii].Score < noGP.Score)
                                {
                                    Leos_wo_GpCheck.Insert(ii, noGP);
                                    score = -1;
                                    break;
                                }
                            if (score != -1)
                                Leos_wo_GpCheck.Add(noGP);
                        }
                        iNLeos--;
                    }
                }

            }
            // Negative exact matches are appended after all non-negative ones.
            if (nLeos.Count > 0)
                EdleLeos.AddRange(nLeos);
            Trace.WriteLine((LeosUmlagerung.Count == 0 ? "Kein" : LeosUmlagerung.Count.ToString()) + " negatives(s) LEO für Umlagerung gefunden!");
            Trace.WriteLine((EdleLeos.Count == 0 ? "Kein" : EdleLeos.Count.ToString()) + " eindeutige(s) LEO gefunden!");
            Trace.WriteLine((Leos_wo_GpCheck.Count == 0 ? "Kein" : Leos_wo_GpCheck.Count.ToString()) + " ähnliche(s) LEO(SC) gefunden!");
            Trace.WriteLine((iNLeos == 0 ? "Kein" : iNLeos.ToString()) + " ähnliche(s) LEO(2) gefunden!");
            // Only the exact matches are returned; the other two lists reach the caller through
            // the out and ref parameters.
            return EdleLeos;
        }

        /// <summary>
        /// Writes the batch number straight to the row through the user's connection. A loaded
        /// object keeps its old value until refreshed, and failures become a translated
        /// ApplicationException.
        /// </summary>
        public static void UpdateChargennummer(User User, int LeoID, string Chargennr)
        {
            try
            {
                User.Datenbankverbindung.UpdateValues("lagereinzelobjekte", "LagerObjektID=" + LeoID,
                    new Parameter("aChargennummer", Chargennr));
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate(
                    "Fehler beim Schreiben in das Lagereinzelobjekt #{0} aufgetreten.", LeoID));
            }
        }

        /// <summary>
        /// Same as UpdateChargennummer, for the serial number.
        /// </summary>
        public static void UpdateSeriennummer(User User, int LeoID, string Seriennr)
        {
            try
            {
                User.Datenbankverbindung.UpdateValues("lagereinzelobjekte", "LagerObjektID=" + LeoID,
                    new Parameter("aSeriennummer", Seriennr));
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate(
                    "Fehler beim Schreiben in das Lagereinzelobjekt #{0} aufgetreten.", LeoID));
            }
        }

        /// <summary>
        /// Same as UpdateChargennummer, for the drawing number.
        /// </summary>
        public static void UpdateZeichnungsnummer(User User, int LeoID, string Zeichnungsnr)
        {
            DbConnection db = User.Datenbankverbindung;
            try
            {
                db.UpdateValues("LagerEinzelObjekte", "LagerObjektID=" + LeoID,
                    new Parameter("aZeichnungsnummer", Zeichnungsnr));
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate(
                    "Fehler beim Schreiben in das Lagereinzelobjekt #{0} aufgetreten.", LeoID));
            }
        }

        #endregion
    }
}
