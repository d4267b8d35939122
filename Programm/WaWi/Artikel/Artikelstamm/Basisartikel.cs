/*
 * Models one base article row of the basisartikel table, together with its variants, options,
 * description texts, image, categories, FiBu accounts and tax keys. The public constructors either
 * build a new article from template record 1, load an existing article, or duplicate another
 * article inside a transaction. Static factories can also load an article by a variant ID or a
 * variant number. Editing follows a lock cycle: QueryEditmode locks the row and reloads it,
 * setters change the in-memory state and log each change into the default variant's history, Save
 * writes everything in one transaction, and LeaveEditmode releases the lock.
 */
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using DatabaseLibrary.Misc;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using WaWi;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.GlobaleOptionen;
using WaWi.Artikel.Kalkulation;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Optionen;
using WaWi.Artikel.Rabatte;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Fenvito.Dal;
using CallaTia;
using CallaTia.Basis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Text;
using System.Windows.Forms;

namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// Klasse zum Abbilden des Basisartikels.
    /// </summary>
    public class Basisartikel : ILockableDatensatz, IDatensatz, IDatabaseRow, ICustomizedRecord, FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.IBasisArtikel
    {
        /// <summary>
        /// Customizing wrapper for this record. It stays null until the Data getter first needs it.
        /// </summary>
        private WindowsControlLibrary.Customizing.Datensatz _customizing;

        /* Local Fields */
        private User User = null;
        /// <summary>
        /// Row lock used for edit mode. It is null until a constructor or a factory creates it, and
        /// Editiermodus reports false while it is null.
        /// </summary>
        private DataRowLocker rowLocker = null;
        /// <summary>
        /// Connection used by the instance queries. ÜbernahmeLager replaces it with
        /// DbConnection.Current as a side effect.
        /// </summary>
        private DbConnection dbConn;
        /// <summary>
        /// FiBu defaults, read once per instance. They serve as fallbacks for the cost and revenue
        /// accounts, the collective accounts and the purchase and sales tax keys.
        /// </summary>
        public FiBuParameter fibuParameter = null;
        private BasisartikelImage image;

        /*  Felder des Basisartikels */
        private EinkaufsFaktor ekf;
        /// <summary>
        /// EK unit together with its display mode. Load builds it from the purchasing factor's
        /// unit, so it must be kept in step with ekf; the EkEinheit setter replaces both.
        /// </summary>
        private WaWiEinheit ekEinheit;
        private WaWiEinheit vkEinheit;
        private Einheit ppsEinheit;
        /// <summary>
        /// Converts stock (VK) units into PPS units. It starts at 1, so every conversion is the
        /// identity until Load reads the stored factor.
        /// </summary>
        private decimal faktorLagerZuPPS = 1;
        /// <summary>
        /// Category list, created lazily by KategorienListe for the current ArtikelID.
        /// </summary>
        private KategorieListe kategorienListe;
        /// <summary>
        /// Quantity that the VK price refers to. It starts at 1 and is overwritten by Load.
        /// </summary>
        private decimal vkMenge = 1;
        private MehrsprachenText kurzBeschr;
        private MehrsprachenText langBeschr;
        /// <summary>
        /// Cached account object for the cost account. Like the other cached objects that follow,
        /// it pairs with an ID field, and its getter builds the object from that ID on first use.
        /// </summary>
        private IKontoInterface erlöskonto = null;
        private IKontoInterface kostenkonto = null;
        /// <summary>
        /// Cost centre and cost unit objects. Both are loaded lazily from kostenstelleID and
        /// kostenträgerID.
        /// </summary>
        private Kostenstelle kostenstelle = null, kostenträger = null;
        /// <summary>
        /// Collective accounts for purchase and sales. Their getters fall back to the FiBu payables
        /// and receivables accounts when the ID is 0.
        /// </summary>
        private IKontoInterface sammelkontoEK = null, sammelkontoVK = null;
        /// <summary>
        /// Article options keyed as returned by ArtikelOption2.AlleArtikelOptionen. It stays null
        /// until Optionen or OptionenLaden fills it.
        /// </summary>
        private SortedList<int, ArtikelOption2> optionen = null;
        /// <summary>
        /// Variants of this article. Entry 0 is the default variant, whose History receives every
        /// change logged by the setters.
        /// </summary>
        private VariantenCollection varianten = null;
        /// <summary>
        /// Default manufacturer and supplier objects. Both are loaded lazily from their ID fields.
        /// </summary>
        private Lieferant hersteller = null, lieferant = null;

        /// <summary>
        /// Load fills all four public dates. Save writes only the change date; the creation date is
        /// written once by the insert in the constructors, and the last purchase and sale dates are
        /// only read here.
        /// </summary>
        [ZephirNonSerialisable]
        public ZephirDate ÄnderungsDatum;

        [ZephirNonSerialisable]
        public ZephirDate ErstellungsDatum;

        [ZephirNonSerialisable]
        public ZephirDate LetzterEinkauf;

        [ZephirNonSerialisable]
        public ZephirDate LetzterVerkauf;
        /// <summary>
        /// Date of the last version change as entered by the user. It is written back as
        /// dateVersionVon.
        /// </summary>
        private ZephirDate versionVon;

        /// <summary>
        /// Article flags mirrored from the row. In addition, deleting is true only while
        /// Delete(bool) runs, deleted and isnew track the record's lifecycle, and modified tells
        /// whether unsaved changes exist.
        /// </summary>
        private bool änderungssperre, bArchiv, 
            artikelsperreEK, artikelsperreVK, bekFaktorBezugGeändert,
            bestandführung, bfaktorPPSZuVk, deleted, deleting,
            einkaufkonsignation, isnew, kalkulationssperre, konditionenVerwenden, 
            lagerplatzführung, löschmarke, löschsperre, mhd, mlführung, modified, 
            negativbestandwarnung, negativbestandzulassen, positionsrabatt, provision,
            quellensteuerkopieren, rohs, skonto, verkaufkonsignation, verfügtbestandüberschreitenzulassen,
            webshop, druckUnterdrücken, keinePreisespeichernVK;

        public static bool ASCII_IMPORT = false;

        /// <summary>
        /// Defaults to net until Load reads eBruttoNetto.
        /// </summary>
        private BruttoNetto bruttoNetto = BruttoNetto.Netto;

        /// <summary>
        /// Working time in minutes with one decimal. The database keeps it as an integer in tenths,
        /// so 125 in deziLohnminuten means 12.5 minutes.
        /// </summary>
        private decimal lohnminuten;

        /// <summary>
        /// Primary key of the loaded row. It briefly holds the template or source ID in the
        /// constructors, until the insert returns the new key.
        /// </summary>
        private int artikelID;

        /// <summary>
        /// IDs read with GetNullsafeInt and a default of 0. For the collective accounts, 0 means
        /// that no value has been set yet.
        /// </summary>
        private int garantieek, garantievk, intralandid, intraregionid, kurzBeschrID, langBeschrID,
                        ppsEinheitID, sammelkontoEKID, sammelkontoVKID;

        /// <summary>
        /// All three number-tracking modes default to Keine. Load also falls back to Keine when the
        /// stored ID is not found.
        /// </summary>
        private SerienNrVerw serienNrVerw = SerienNrVerw.Keine;

        private ChargenNrVerw chargenNrVerw = ChargenNrVerw.Keine;

        private ZeichnungsNrVerw zeichnungsNrVerw = ZeichnungsNrVerw.Keine;

        /// <summary>
        /// Purchase price scheme. The EkpSchema getter resets ImmerHerstellungskosten to EkpManuell
        /// for any article that is not a production article.
        /// </summary>
        private EkpSchema ekpSchema = EkpSchema.EkpManuell;

        private ArtikelTyp artikelTyp = ArtikelTyp.Warenartikel;

        public bool UpdateTechnologie = true;
        public bool UpdateWerkzeug = true;

        /// <summary>
        /// These IDs start at -1 until Load sets them. DatensatzToolkit.IsValidID decides whether
        /// the lazy getters load an object for them.
        /// </summary>
        private int defaultherstellerID = -1, defaultlieferantID = -1, erlösKontoID = -1, kostenKontoID = -1,
                        kostenstelleID = -1, kostenträgerID = -1, qSTGewinnJurPersonID = -1, qStGewinnNatPersonID = -1,
                        stSchlEkID = -1, stSchlVkID = -1;

        /// <summary>
        /// Text fields start as empty strings, so their getters never return null before Load runs.
        /// </summary>
        private string
            bauform = "", fakturahinweis = "", infofeld = "",
                        letztesKalkulationsschema = "", letztesKalkulationsschemaEinkaufsstaffeln = "",
                        letztesKalkulationsschemaHerstellkosten = "", matchcode = "",
                        version = "", warennummer = "", zeichnungsnummer = "";

        /// <summary>
        /// Tax key objects behind the properties of the same names. They are created lazily from
        /// the matching ID fields.
        /// </summary>
        private Steuerschlüssel qStGewinnJurPerson, qStGewinnNatPerson, stSchlEK, stSchlVK;

        /// <summary>
        /// Withholding tax keys of the row loaded last. QuellenSteuerschlüsselGwStkopieren assigns
        /// them to the current artikelID, which lets a copy inherit the keys of its source.
        /// </summary>
        private List<Steuerschlüssel> qStSchlüsselListe;

        /// <summary>
        /// Used only by the static factories, which call Load and set the image themselves. User
        /// and connection come from User.Current.
        /// </summary>
        private Basisartikel()
        {
            User = User.Current;
            dbConn = User.Datenbankverbindung;
            fibuParameter = FiBuParameter.GetFibuParameter();
        }

        /// <summary>
        /// Erzeugt einen neuen Basisartikel. (Kopie der von ID=1(ArtVoreinst.))
        /// </summary>
        /// <param name="User"></param>
        public Basisartikel(User User)
        {
            // Declared outside the try so that the catch can roll back a transaction that has
            // already started.
            IDbTransaction trans = null;
            try
            {
                this.User = User;
                dbConn = this.User.Datenbankverbindung;
                trans = dbConn.BeginTransaction_OBSOLETE();

                fibuParameter = FiBuParameter.GetFibuParameter();

                // This resolves to Load(int, bool), so the row locker is not created and
                // QStSchlüsselkopieren is true. Record 1 serves as the template, and its
                // withholding tax keys are queued for copying.
                this.Load(1, true); //Dies muss auf den ersten Datensatz zugreifen der verbleiben soll.
                artikelID = 1; //der nullte Datensatz darf nicht gelöscht werden.

                // At this point DefaultVariante is the template's first variant. Its technology
                // and tool links are cleared in memory before it is cloned further down.
                Variante srcVar = DefaultVariante;
                srcVar.TechnologieID = 0;
                srcVar.WerkzeugID = 0;

                // The multi-warehouse flag taken from the template is dropped when the warehouse
                // setup has multi-warehouse handling switched off.
                if (mlführung && !LagerEinrichtung.GetEinrichtung().MLFührung)
                    MLFührung = false;

                // The creation date uses the database server's time rather than the client clock.
                ErstellungsDatum = new ZephirDate(dbConn.GetDateTime(false));
                ÄnderungsDatum = null;

                // Inserts only the columns the new row needs at once. From here on artikelID holds
                // the new key, so every later call in this constructor works on the new record.
                artikelID = dbConn.InsertValues_ID("basisartikel", new Parameter("EKFaktorID", ekf.ID), new Parameter("bKeinePreiseSpeichernVK", keinePreisespeichernVK), new Parameter("dateAngelegt", ErstellungsDatum), new Parameter("PPSEinheitID", ppsEinheit.ID), new Parameter("eEkEinheitModus", EkEinheitModus), new Parameter("eVkEinheitModus", vkEinheit.Modus), new Parameter("VkEinheitID", vkEinheit.Einheit.ID));

                // Load set quellensteuerkopieren, so the template's withholding tax keys are now
                // assigned to the new ID. The helper clears the flag, so this copy happens only
                // once.
                QuellenSteuerschlüsselGwStkopieren(fibuParameter);

                // Fills in FiBu defaults when the template leaves the cost account, revenue
                // account or tax keys empty. The getters return null only when their stored ID is
                // not valid.
                if (Kostenkonto  == null)
                    kostenkonto = fibuParameter.Kostenkonto;
                if (Erlöskonto  == null)
                    erlöskonto = fibuParameter.Erlöskonto;
                if (SteuerschlüsselEK == null)
                    stSchlEK = new Steuerschlüssel(this.User, fibuParameter.StSchlEinkaufID);
                if (SteuerschlüsselVK == null)
                    stSchlVK = new Steuerschlüssel(this.User, fibuParameter.StSchlVerkaufID);

                // When the template has collective account IDs set, the new article gets the FiBu
                // payables and receivables accounts through the setters instead.
                if (DatensatzToolkit.IsValidID(sammelkontoEKID))
                    SammelkontoEK = fibuParameter.Verbindlichkeitenkonto;
                if (DatensatzToolkit.IsValidID(sammelkontoVKID))
                    SammelkontoVK = fibuParameter.Forderungenkonto;

                // Creates a locker for the new row. QueryEditmode then locks it and reloads the
                // fields and variants from that row.
                rowLocker = CreateDataRowLocker();
                QueryEditmode();

                // Clones the template variant for the new article. History is switched off on the
                // clone so that its setup is not recorded as changes.
                Variante erste = new Variante(srcVar, this, false, true);
                erste.History.Enabled = false;
                // Replaces the loaded list, so the clone is the only variant and becomes the
                // default variant.
                varianten.Clear();
                varianten.Add(erste);
                {
                    // The image object is bound to the new ID.
                    image = new BasisartikelImage(artikelID);
                }

                // Both description texts are duplicated so that the template and the new article
                // never share text rows. The static Delete removes sprachtext rows by these IDs.
                if (DatensatzToolkit.IsValidID(kurzBeschrID))
                {
                    kurzBeschrID = MehrsprachenText.Duplicate(dbConn, kurzBeschrID);
                    kurzBeschr = new MehrsprachenText(kurzBeschrID);
                }
                if (DatensatzToolkit.IsValidID(langBeschrID))
                {
                    langBeschrID = MehrsprachenText.Duplicate(dbConn, langBeschrID);
                    langBeschr = new MehrsprachenText(langBeschrID);
                }
                // Copies record 1's category assignments to the new ID. The clone's history is
                // still disabled at this point, so the copy is not logged.
                KategorieListe tmpCat = new KategorieListe(1, "ArtikelKategorienzuordnung", "BasisArtikelID", KategorieTyp.Artikel, null, true);
                KategorienListe = tmpCat.CopyToID(artikelID, DefaultVariante.History);
                erste.History.Enabled = true;
                // Copies the template's default storage place settings to the new variant. The
                // result is 0 when the template has none, and then DefaultLager stays unchanged.
                int va = ÜbernahmeLager(erste.ID, 1);
                if (va != 0)
                    erste.DefaultLager = LagerManager.GetLagerPlatz(va);
                // The flags are set after the commit. isnew makes Discard delete the record again.
                trans.Commit();
                isnew = true;
                modified = true;
            }
            catch (Exception ex)
            {
                // The error is reported, the transaction rolled back and the exception rethrown.
                // Any fields already set on this object keep their values.
                VerweisManager.SendException(ex);
                if (trans != null) trans.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Erzeugt einen Basisartikel aus der Datenbank zum BasisartikelID.
        /// </summary>
        /// <param name="User">Benutzerdatensatz.</param>
        /// <param name="BasisartikelID">ID Basisartikel</param>
        public Basisartikel(User User, int BasisartikelID)
        {
            this.User = User;
            dbConn = this.User.Datenbankverbindung;
            fibuParameter = FiBuParameter.GetFibuParameter();
            // Seeds the row locker with the row's VersionHash. Load throws
            // ZephirRecordNotFoundException when the ID does not exist.
            Load(BasisartikelID, true, false);
            image = new BasisartikelImage(artikelID);
        }

        /// <summary>
        /// Erzeugt einen Basisartikel mit allen Attributen als Kopie vom CopyValue. Nur die AritkelID ist verschieden.
        /// </summary>
        /// <param name="CopyValue"></param>
        /// <param name="AuchRabatteKopieren"></param>
        /// <param name="AuchFakturahinweis"></param>
        public Basisartikel(Basisartikel CopyValue, bool AuchRabatteKopieren, bool AuchFakturahinweis)
        {
            // Copying a production article is refused when the PPS demo check, called through
            // reflection, returns true. The constructor then returns with no connection, an ID of
            // 0 and no data loaded.
            if (CopyValue.ArtikelTyp == ArtikelTyp.Produktionsartikel
                && (bool)ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Planung.Technologien.Technologie", "CheckDemoConstraints", new object[1]))
            {
                return;
            }
            try
            {
                // The copy uses the current user and the current connection, not the ones
                // belonging to CopyValue.
                User = User.Current;
                dbConn = DbConnection.Current;
                // The transaction is started on the connection itself. Commit and rollback below
                // go through the same connection.
                dbConn.BeginTransaction_OBSOLETE();
                fibuParameter = FiBuParameter.GetFibuParameter();
                ErstellungsDatum = new ZephirDate(dbConn.GetDateTime(false));
                ÄnderungsDatum = null;
                // Loads the source row into this object, with the withholding tax copy flag set
                // and no locker. artikelID keeps the source's key until the insert on the next
                // line.
                Load(CopyValue.ID, true);
                artikelID = dbConn.InsertValues_ID("basisartikel", new Parameter("EKFaktorID", EKFaktorID), new Parameter("bKeinePreiseSpeichernVK", keinePreisespeichernVK), new Parameter("dateAngelegt", dbConn.GetDateTime(false)), new Parameter("PPSEinheitID", ppsEinheitID), new Parameter("eEkEinheitModus", EkEinheitModus), new Parameter("eVkEinheitModus", VkEinheit.Modus), new Parameter("VkEinheitID", VkEinheit.Einheit.ID));
                // Assigning through the setter applies the rule that stores a type with ID 6 as
                // Warenartikel.
                ArtikelTyp = CopyValue.ArtikelTyp;
                if (!AuchFakturahinweis) fakturahinweis = "";
                QuellenSteuerschlüsselGwStkopieren(fibuParameter);
                image = new BasisartikelImage(artikelID);
                // The image bytes are taken from the source article and stored under the new ID.
                image.ImageData = CopyValue.ImageData;
                // The description texts are duplicated for the same reason as in the first
                // constructor, so that deleting either article leaves the other's texts intact.
                if (DatensatzToolkit.IsValidID(CopyValue.KurzBeschreibung.ID))
                {
                    kurzBeschrID = MehrsprachenText.Duplicate(DbConnection.Current, CopyValue.KurzBeschreibung.ID);
                    kurzBeschr = new MehrsprachenText(kurzBeschrID);
                }
                if (DatensatzToolkit.IsValidID(CopyValue.LangBeschreibung.ID))
                {
                    langBeschrID = MehrsprachenText.Duplicate(DbConnection.Current, CopyValue.LangBeschreibung.ID);
                    langBeschr = new MehrsprachenText(langBeschrID);
                }
                rowLocker = CreateDataRowLocker();
                QueryEditmode();
                // Options are cloned with this article as their owner.
                CopyArtikeloptionen(CopyValue);
                // Variants must be cloned before the categories are added, because the
                // KategorienListe getter uses DefaultVariante.History.
                CopyVarianten(CopyValue, AuchRabatteKopieren);
                // Categories are added by ID to a list that the getter creates lazily for the new
                // article ID.
                if (CopyValue.KategorienListe != null)
                    foreach (Kategorie k in CopyValue.KategorienListe.Items)
                        KategorienListe.Add(k.ID);

                // A copy always starts unarchived, whatever state the source has.
                Archiv = false;
                dbConn.Commit_OBSOLETE();
                isnew = true;
                modified = true;
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Customizing-Daten des Datensatzes.
        /// </summary>
        public IDaten Data
        {
            // Creates the customizing wrapper on first access and reuses it afterwards.
            get { return _customizing ?? (_customizing = new WindowsControlLibrary.Customizing.Datensatz(this, Fenvito.Dal.Schema.Tables.Basisartikel)); }
        }

        /// <summary>
        /// No locker and no withholding tax copy. GetBasisArtikelByVariantenNummer uses this form.
        /// </summary>
        private void Load(string Condition)
        {
            Load(Condition, false, false);
        }

        /// <summary>
        /// Does not create a row locker. QueryEditmode uses it for its reload, and the constructors
        /// use it to read the template or the source.
        /// </summary>
        private void Load(int BasisartikelID, bool QStSchlüsselkopieren)
        {
            Load("WHERE ba.BasisArtikelID=" + BasisartikelID, false, QStSchlüsselkopieren);
        }

        private void Load(int BasisartikelID, bool InitDataRowLocker, bool QStSchlüsselkopieren)
        {
            Load("WHERE ba.BasisArtikelID=" + BasisartikelID, InitDataRowLocker, QStSchlüsselkopieren);
        }

        /// <summary>
        /// The condition is appended after the table alias, so it may be a WHERE clause or a JOIN.
        /// Only the first row is read, and an empty result throws ZephirRecordNotFoundException.
        /// </summary>
        private void Load(string Condition, bool InitDataRowLocker, bool QStSchlüsselkopieren)
        {
            string cmd = "SELECT ba.* FROM basisartikel ba ";
            using (DataReaderEx dr = dbConn.getResultReaderEx(cmd + Condition))
            {
                if (!dr.Read())
                {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der von Ihnen gesuchte Basisartikel existiert nicht."));
                }
                else
                {
                    // Records the copy request on every load. QuellenSteuerschlüsselGwStkopieren
                    // consumes the flag later.
                    quellensteuerkopieren = QStSchlüsselkopieren;
                    artikelID = dr.GetInt32("basisartikelid");
                    // Reads the withholding tax keys of the loaded ID. A later copy assigns this
                    // list to a new ID.
                    qStSchlüsselListe = Steuerschlüssel.QuellensteuerschlüsselLadenArtikel(artikelID);
                    if (InitDataRowLocker)
                        rowLocker = CreateDataRowLocker(Convert.ToUInt64(dr.GetInt64("VersionHash")));

                    // DBToInt is used here for the nullable foreign keys.
                    defaultherstellerID = DbConnection.DBToInt(dr["DefaultHerstellerID"]);
                    defaultlieferantID = DbConnection.DBToInt(dr["DefaultLieferantID"]);
                    matchcode = dr.GetString("aMatchCode");
                    versionVon = dr.GetZephirDate("dateVersionVon");
                    version = dr.GetString("aVersion");
                    zeichnungsnummer = dr.GetString("aZeichnungsnummer");
                    infofeld = dr.GetString("aInfofeld");

                    // Assigned through the setter, so the rule for ID 6 applies. A history entry
                    // is also written when variants are already loaded.
                    this.ArtikelTyp = ArtikelTyp.GetByID(dr.GetInt32("eArtikelTyp"));
                    ekpSchema = EkpSchema.GetByID(dr.GetInt32("eEKPSchema"));
                    serienNrVerw = SerienNrVerw.GetByID(dr.GetInt32("eSerienNrVerw"));
                    // Missing enum IDs fall back to Keine, so Objektverwaltung and
                    // NummernLagerpflicht always compare against a value.
                    if (serienNrVerw == null)
                        this.SerienNrVerw = SerienNrVerw.Keine;
                    chargenNrVerw = ChargenNrVerw.GetByID(dr.GetInt32("eChargenNrVerw"));
                    if (this.ChargenNrVerw == null)
                        this.ChargenNrVerw = ChargenNrVerw.Keine;
                    zeichnungsNrVerw = ZeichnungsNrVerw.GetByID(dr.GetInt32("eZeichnungsNrVerw"));
                    if (this.ZeichnungsNrVerw == null)
                        this.ZeichnungsNrVerw = ZeichnungsNrVerw.Keine;

                    // The EK unit comes from the purchasing factor record; only its display mode
                    // is a column of this table.
                    ekf = EinkaufsFaktor.GetEinkaufsFaktor(dr.GetInt32("EKFaktorID"));
                    ekEinheit = new WaWiEinheit(ekf.EkEinheit, (WaWiEinheitModus)dr.GetInt32("eEkEinheitModus"));
                    vkEinheit = new WaWiEinheit(EinheitenTabelle.GetEinheitByID(dr.GetInt32("VkEinheitID")), (WaWiEinheitModus)dr.GetInt32("eVkEinheitModus"));
                    vkMenge = dr.GetDecimal("fpVKMenge");
                    // The PPS unit is loaded only for a valid ID. Otherwise ppsEinheit keeps its
                    // previous value, which is null on a fresh object.
                    ppsEinheitID = dr.GetNullsafeInt("PPSEinheitID", 0);
                    if (DatensatzToolkit.IsValidID(ppsEinheitID))
                        ppsEinheit = EinheitenTabelle.GetEinheitByID(ppsEinheitID);
                    // The column is named VK-to-PPS. It feeds the PPS conversion methods further
                    // down.
                    faktorLagerZuPPS = dr.GetDecimal("fpFaktorVKzuPPS");
                    bekFaktorBezugGeändert = false;

                    // The stored value is in tenths. For example, 125 becomes 12.5 minutes.
                    lohnminuten = dr.GetDecimal("deziLohnminuten") / 10;

                    bArchiv = dr.GetBoolean("bArchiv");
                    löschsperre = dr.GetBoolean("bLoeschsperre");
                    löschmarke = dr.GetBoolean("bLoeschmarke");
                    mhd = dr.GetBoolean("bMHD");
                    mlführung = dr.GetBoolean("bMLFuehrung");
                    änderungssperre = dr.GetBoolean("bAendersperre");
                    verkaufkonsignation = dr.GetBoolean("bVerkaufKonsignation");
                    einkaufkonsignation = dr.GetBoolean("bEinkaufKonsignation");
                    bestandführung = dr.GetBoolean("bBestandfuehrung");
                    lagerplatzführung = dr.GetBoolean("bLagerplatzfuehrung");
                    Lebenslauf = dr.GetBoolean("bLebenslauf");

                    negativbestandwarnung = dr.GetBoolean("bNegativbestandwarnung");
                    negativbestandzulassen = dr.GetBoolean("bNegativbestandZulassen");
                    verfügtbestandüberschreitenzulassen = dr.GetBoolean("bVerfuegtbestandueberschreitenZulassen");

                    kostenKontoID = DbConnection.DBToInt(dr["KostenkontoID"]);
                    erlösKontoID = DbConnection.DBToInt(dr["ErloesKontoID"]);
                    stSchlEkID = DbConnection.DBToInt(dr["StSchlEkID"]);
                    stSchlVkID = DbConnection.DBToInt(dr["StSchlVkID"]);
                    // The collective account IDs become 0 when the column is NULL, and their
                    // getters then fall back to the FiBu accounts.
                    sammelkontoEKID = dr.GetNullsafeInt("SammelkontoEK", 0);
                    sammelkontoVKID = dr.GetNullsafeInt("SammelkontoVK", 0);
                    qStGewinnNatPersonID = DbConnection.DBToInt(dr["QStGewinnNatPersID"]);
                    qSTGewinnJurPersonID = DbConnection.DBToInt(dr["QStGewinnJurPersID"]);
                    kostenstelleID = DbConnection.DBToInt(dr["KostenstelleID"]);
                    kostenträgerID = DbConnection.DBToInt(dr["KostentraegerID"]);

                    // The description text IDs become 0 when the column is NULL.
                    kurzBeschrID = dr.GetNullsafeInt("kurzBeschrID", 0);
                    langBeschrID = dr.GetNullsafeInt("langBeschrID", 0);
                    bruttoNetto = BruttoNetto.GetByID(dr.GetInt32("eBruttoNetto"));
                    ErstellungsDatum = dr.GetZephirDate("dateAngelegt");
                    ÄnderungsDatum = dr.GetZephirDate("dateGeaendert");
                    LetzterEinkauf = dr.GetZephirDate("dateLtzEinkauf");
                    LetzterVerkauf = dr.GetZephirDate("dateLtzVerkauf");
                    artikelsperreEK = dr.GetBoolean("bArtikelSperreEK");
                    artikelsperreVK = dr.GetBoolean("bArtikelSperreVK");
                    provision = dr.GetBoolean("bProvision");
                    rohs = dr.GetBoolean("bROHS");
                    skonto = dr.GetBoolean("bSkonto");
                    positionsrabatt = dr.GetBoolean("bPositionsRabatt");
                    konditionenVerwenden = dr.GetBoolean("bKondition");
                    kalkulationssperre = dr.GetBoolean("bKalksperre");
                    webshop = dr.GetBoolean("bWebshop");
                    // The invoice note is trimmed on load, so trailing spaces are not kept.
                    fakturahinweis = dr.GetString("aFakturahinweis").Trim();
                    garantieek = dr.GetInt32("garantieEK");
                    garantievk = dr.GetInt32("garantieVK");
                    druckUnterdrücken = dr.GetBoolean("bDruckUnterdruecken");
                    IntraLandID = dr.GetNullsafeInt("IntraLandID", 0);
                    IntraRegionID = dr.GetNullsafeInt("IntraRegionID", 0);
                    warennummer = dr.GetString("aWarenNr");
                    bauform = dr.GetString("aBauform");

                    letztesKalkulationsschema = dr.GetString("aLetztesKalkulationsschema");
                    letztesKalkulationsschemaHerstellkosten = dr.GetString("aLetztesKalkulationsschemaHerstellkosten");
                    letztesKalkulationsschemaEinkaufsstaffeln = dr.GetString("aLetztesKalkulationsschemaEinkaufsstaffeln");

                    keinePreisespeichernVK = dr.GetBoolean("bKeinePreiseSpeichernVK");
                }
            }
        }

        /// <summary>
        /// Lädt die ArtikelOptionen
        /// </summary>
        public void OptionenLaden()
        {
            // Reloads the options and replaces the cache, so any unsaved option objects are
            // dropped.
            optionen = ArtikelOption2.AlleArtikelOptionen(artikelID);
        }

        /// <summary>
        /// Speichert die ArtikelOptionen weg
        /// </summary>
        private void OptionenSpeichern()
        {
            // Uses the Optionen getter, so options that were never loaded are loaded first and
            // then saved unchanged.
            foreach (ArtikelOption2 optio in Optionen.Values)
            {
                optio.Save();
            }
        }

        /// <summary>
        /// Gibt an, ob die Artikeloptionen verändert werden dürfen (abhängig von der Lizenz).
        /// </summary>
        /// <returns></returns>
        public bool OptionenVeränderbar()
        {
            // Options may be changed only when the UvArt licence count is not zero.
            return Lizenzen.GetLicenseCount(LizenzTyp.UvArt) != 0;
        }

        /// <summary>
        /// Liest die Fertigungszuordnungen aller Optionswerte der Artikeloptionen aus.
        /// </summary>
        /// <returns></returns>
        public SortedList VariantenPPSZuoLaden()
        {
            // Keys run from 0 in iteration order. For example, two options whose values carry 1
            // and 2 assignments give the keys 0, 1 and 2.
            SortedList ret = new SortedList();
            int index = 0;

            foreach (ArtikelOption2 optio in Optionen.Values)
            {
                foreach (GlobalerWert wert in optio.OptionsWerte)
                {
                    // Each option value is cast to ArtikelOptionsWert2, so any other value type
                    // throws an InvalidCastException.
                    foreach (VariantenFertigungZuordnung ord in ((ArtikelOptionsWert2)wert).VariantenPPSCollection)
                    {
                        ret.Add(index, ord);
                        index++;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gibt das Basisartikel Objekt zu diesem Variantenobjekt
        /// </summary>
        /// <param name="VariantenID"></param>
        /// <returns></returns>
        public static Basisartikel GetBasisArtikelByVariantenID(int VariantenID)
        {
            // The private constructor takes the current user. The locker is seeded from the row's
            // version hash, so the result can enter edit mode.
            Basisartikel tmp = new Basisartikel();
            // The JOIN limits the result to the article that owns the given variant. An unknown
            // variant ID throws ZephirRecordNotFoundException.
            tmp.Load("JOIN varianten v ON v.BasisartikelID=ba.BasisartikelID AND v.VariantenID="
                     + VariantenID, true, false);
            tmp.image = new BasisartikelImage(tmp.ID);
            return tmp;
        }

        /// <summary>
        /// Gibt das Basisartikel Objekt zur Variantennummer
        /// </summary>
        /// <param name="Nummer"></param>
        /// <returns></returns>
        public static Basisartikel GetBasisArtikelByVariantenNummer(string Nummer)
        {
            // This factory creates no row locker, so Editiermodus is false for the returned
            // object.
            Basisartikel tmp = new Basisartikel();
            // The article number is quoted with DbTools.ValueToDBValue before it is put into the
            // join.
            tmp.Load("JOIN varianten v ON v.BasisartikelID=ba.BasisartikelID AND v.aArtikelNummer=" +
                     DbTools.ValueToDBValue(Nummer));
            tmp.image = new BasisartikelImage(tmp.ID);
            return tmp;
        }

        /// <summary>
        /// Zählt die noch nicht verbuchten Bestellpositionen zum Artikel, direkt und über Stücklisten.
        /// </summary>
        /// <returns>string[]</returns>
        public static string[] CheckArtikelExistsInBeleg(int ID, PositionsTyp Typ)
        {
            // Slot 0 holds the count of direct order positions. Slot 1 holds the parts list count
            // for Artikel and Lieferantenartikel, and stays null for any other type.
            int anzAuftrag = 0;
            string[] anzahl = new string[2];
            string cmd =
                "SELECT COUNT(*) FROM bestellungartikelpositionen bap1 WHERE ";
            // The column compared to ID depends on the position type: article, supplier article,
            // or customer article as the fallback.
            if (Typ == PositionsTyp.Artikel)
                cmd += "bap1.ArtikelID=" + ID;

            else if (Typ == PositionsTyp.Lieferantenartikel)
                cmd += "bap1.LieferantenArtikelstammID=" + ID;
            else
                cmd += "bap1.KundenArtikelStammID=" + ID;

            // Excludes every order that has at least one position received on a booked purchase
            // document (b2.bGebucht = 1) for this ID. An order that was only partly received is
            // therefore excluded as a whole.
            cmd +=
                " AND bap1.BestellungID NOT IN( SELECT b.belegid " +
                "FROM einkaufartikelpositionen eap JOIN einkaufbeleg b2 ON eap.BelegID=b2.BelegID JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID " +
                "JOIN einkaufbeleg b ON bap.BestellungID=b.BelegID " +
                "WHERE b2.bGebucht=1 AND ";
            if (Typ == PositionsTyp.Artikel)
                cmd += "bap.ArtikelID=" + ID + ")";
            else if (Typ == PositionsTyp.Lieferantenartikel)
                cmd += "bap.LieferantenArtikelstammID=" + ID + ")";
            else
                cmd += "bap.KundenArtikelStammID=" + ID + ")";

            // gettext returns the count as a string, which goes into slot 0 unchanged.
            string ab = DbConnection.Current.gettext(cmd);
            anzahl[0] = ab;

            //Nun müssen noch die Artikel in StücklistenPositionen geholt werden.
            if (Typ == PositionsTyp.Artikel || Typ == PositionsTyp.Lieferantenartikel)
            {
                // stkl stays "0" when no derived parts list contains the article.
                string stkl = "0";
                string zwstkl = "(";
                bool wurde = false;
                cmd =
                    "SELECT s.StuecklistenID " +
                    "FROM stuecklisten s JOIN stklst_positionen spos ON s.StuecklistenID=spos.StuecklistenID AND spos.Art=";
                if (Typ == PositionsTyp.Artikel)
                    cmd += ((int)PositionsTyp.Artikel).ToString();
                else if (Typ == PositionsTyp.Lieferantenartikel)
                    cmd += ((int)PositionsTyp.Lieferantenartikel).ToString();

                // Base parts lists (BaseStklstID = 0) are counted one per matching position row,
                // not per order.
                string cmd2 =
                    cmd +
                    " WHERE BaseStklstID=0 " +
                    "AND spos.ArtikelID=" + ID;
                using (
                    DataReaderEx dr =
                        DbConnection.Current.getResultReaderEx(cmd2))
                {
                    while (dr.Read())
                    {
                        anzAuftrag++;
                    }
                }

                // Collects the derived parts lists (BaseStklstID <> 0) that contain the article
                // directly.
                cmd +=
                    " WHERE BaseStklstID<>0 " +
                    "AND spos.ArtikelID=" + ID;
                using (
                    DataReaderEx dr =
                        DbConnection.Current.getResultReaderEx(cmd))
                {
                    while (dr.Read())
                    {
                        wurde = true;
                        zwstkl = zwstkl + dr.GetString("StuecklistenID") + ",";
                    }
                }
                if (wurde)
                {
                    // Drops the trailing comma and closes the list. For example, "(12,15," becomes
                    // "(12,15)".
                    zwstkl = zwstkl.Remove(zwstkl.Length - 1, 1);
                    zwstkl += ")";
                    cmd =
                        "SELECT COUNT(*) FROM bestellungartikelpositionen bap1 WHERE " +
                        "bap1.StuecklisteID IN " + zwstkl +
                        " AND bap1.BestellungID NOT IN( SELECT b.belegid " +
                        "FROM einkaufartikelpositionen eap " +
                        "JOIN einkaufbeleg b2 ON eap.BelegID=b2.BelegID JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID " +
                        "JOIN einkaufbeleg b ON bap.BestellungID=b.BelegID " +
                        "WHERE b2.bgebucht=1 AND bap.StuecklisteID IN " + zwstkl +
                        ")";
                    // Counts the open order positions that refer to those derived lists, using the
                    // same booked-document exclusion.
                    stkl = DbConnection.Current.gettext(cmd);

                    string aa = "0";
                    zwstkl = "(";
                    wurde = false;
                    // Second level: derived lists that contain a sub-assembly whose own list
                    // contains the article. Only this one level of nesting is searched.
                    cmd =
                        "SELECT s.StuecklistenID " +
                        "FROM stuecklisten s JOIN stklst_positionen spos ON s.StuecklistenID=spos.StuecklistenID JOIN stuecklisten s2 ON s2.StuecklistenID=spos.ArtikelID " +
                        "AND spos.Art=" + ((int)PositionsTyp.Unterbaugruppe).ToString() +
                        " JOIN stklst_positionen spos2 ON s2.StuecklistenID=spos2.StuecklistenID AND spos2.Art=";
                    if (Typ == PositionsTyp.Artikel)
                        cmd += ((int)PositionsTyp.Artikel).ToString();
                    else if (Typ == PositionsTyp.Lieferantenartikel)
                        cmd += ((int)PositionsTyp.Lieferantenartikel).ToString();
                    cmd +=
                        " WHERE s.BaseStklstID<>0 " +
                        "AND spos2.ArtikelID=" + ID;
                    using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(cmd))
                    {
                        while (dr.Read())
                        {
                            wurde = true;
                            zwstkl = zwstkl + dr.GetString("StuecklistenID") + ",";
                        }
                    }

                    if (wurde)
                    {
                        zwstkl = zwstkl.Remove(zwstkl.Length - 1, 1);
                        zwstkl += ")";
                        cmd =
                            "SELECT COUNT(*) FROM bestellungartikelpositionen bap1 WHERE " +
                            "bap1.StuecklisteID IN " + zwstkl +
                            " AND bap1.BestellungID NOT IN( SELECT b.belegid " +
                            "FROM einkaufartikelpositionen eap " +
                            "JOIN einkaufbeleg b2 ON eap.BelegID=b2.BelegID JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID " +
                            "JOIN einkaufbeleg b ON bap.BestellungID=b.BelegID " +
                            "WHERE b2.bGebucht=1 AND bap.StuecklisteID IN " + zwstkl +
                            ")";
                        aa = DbConnection.Current.gettext(cmd);

                        // Slot 1 is the sum of the derived-list counts from both levels plus the
                        // base list count. For example, "2" + "1" + 3 gives "6".
                        int i = Convert.ToInt32(stkl) + Convert.ToInt32(aa) + anzAuftrag;
                        anzahl[1] = i.ToString();
                    }
                    else
                    {
                        // No sub-assembly match was found, so only the direct derived lists and
                        // the base lists count.
                        anzahl[1] = (Convert.ToInt32(stkl) + anzAuftrag).ToString();
                    }
                }
                else
                {
                    anzahl[1] = (Convert.ToInt32(stkl) + anzAuftrag).ToString();
                }
            }

            return anzahl;
        }

        /// <summary>
        /// Diese Funktion löscht alle Varianten und den Kopf, sowie
        /// Optioneinträge zu diesem Basisartikel.
        /// Ganze Artikelstammdaten werden entfernt.
        /// Der Basisartikel muss nicht im Editmodus sein
        /// </summary>
        /// <param name="BasisartikelID">
        /// ID des zu löschenden Artikels.
        /// </param>
        public static void Delete(int BasisartikelID)
        {
            // Record 1 is the template for new articles and is never deleted.
            if (BasisartikelID == 1)
            {
                throw new ApplicationException(Sprachtools.Translate("Art. Voreinstellung darf nicht gelöscht werden."));
            }
            else
            {
                try
                {
                    // A missing delete right shows a message and returns without throwing, so
                    // callers cannot tell from an exception that nothing was deleted.
                    User.Current.RollePermissionEx(Rolle.WaWi_Lager_Artikel, RolleAccess.Delete);
                }
                catch (SecurityException)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Keine Berechtigung zum Löschen dieses Artikels."));
                    return;
                }
                DbConnection dbConn = DbConnection.Current;
                try
                {
                    dbConn.BeginTransaction_OBSOLETE();

                    // Both IDs stay 0 when the description column is NULL.
                    int ktID = 0, lgID = 0;

                    using (DataReaderEx dr = dbConn.getResultReaderEx("select kurzBeschrID,langBeschrID from basisartikel where basisartikelID=" + BasisartikelID))
                    {
                        if (dr.Read())
                        {
                            ktID = dr.GetNullsafeInt("kurzBeschrID", 0);
                            lgID = dr.GetNullsafeInt("langBeschrID", 0);
                        }
                        else
                        {
                            throw new ApplicationException(Sprachtools.Translate("Der Artikel existiert nicht."));
                        }
                    }

                    // Deletes the language texts of both descriptions before the article row
                    // itself.
                    dbConn.DeleteMultipleRows("sprachtext", "TexteID=" + ktID.ToString());
                    dbConn.DeleteMultipleRows("sprachtext", "TexteID=" + lgID.ToString());

                    // Discounts bound to a technology position keep their row but lose the variant
                    // reference. All other discounts are left to the database.
                    dbConn.nonquery("UPDATE rabatte r JOIN varianten v ON r.variantenid = v.variantenid AND v.basisartikelid = " + BasisartikelID +
                        " SET r.variantenid = NULL WHERE r.techposid IS NOT NULL");

                    // Clears the article number in external service assignments that point to this
                    // article's variants.
                    dbConn.nonquery("UPDATE fremdleistungtechposzuo f JOIN varianten v ON f.aartikelnummer = v.aartikelnummer AND v.basisartikelid = " + BasisartikelID + " SET f.aartikelnummer = \"\"");
                    
                    // Single stock objects are deleted only when the total quantity of the objects
                    // whose null-quantity flag is 0 is zero.
                    if (!LagerobjekteSindVorhanden(BasisartikelID, false))
                        dbConn.nonquery("DELETE FROM Lagereinzelobjekte WHERE VariantenID IN (SELECT VariantenID " +
                                        "FROM Varianten WHERE BasisartikelID = " + BasisartikelID + " )");
                    
                    // Lets the PPS module remove this article's material from closed production
                    // orders. The call goes through reflection.
                    ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition", "MaterialAusAbgeschlossenenFAlöschen", new object[] { BasisartikelID });

                    // Any reference that still exists makes this delete fail with a
                    // ZephirConstraintException, which the catch below turns into a readable
                    // message.
                    dbConn.nonquery("DELETE FROM basisartikel WHERE BasisArtikelID=" + BasisartikelID);

                    dbConn.Commit_OBSOLETE();
                }
                catch (ZephirConstraintException ex)
                {
                    // The constraint error is rolled back and rethrown as an ApplicationException,
                    // keeping the original exception as the inner one.
                    dbConn.Rollback_OBSOLETE();
                    throw new ApplicationException(Sprachtools.Translate("Der Artikel kann nicht gelöscht werden da noch Bestand vorhanden ist oder noch verwendet wird."), ex);
                }
                catch (Exception ex)
                {
                    VerweisManager.SendException(ex);
                    dbConn.Rollback_OBSOLETE();
                    throw;
                }
            }
        }

        /// <summary>
        /// Einkaufsfaktor des Artikel
        /// </summary>
        public int EKFaktorID
        {
            get { return ekf.ID; }
        }

        /// <summary>
        /// Artikeloptionen des Artikels
        /// </summary>
        public SortedList<int, ArtikelOption2> Optionen
        {
            // Loads the options on first access.
            get
            {
                if (optionen == null)
                    OptionenLaden();

                return optionen;
            }
        }

        /// <summary>
        /// Bruttonettokennzeichnung
        /// </summary>
        public BruttoNetto BruttoNetto
        {
            get { return bruttoNetto; }
            // History is written only when variants are already loaded, so a setter never triggers
            // the lazy Varianten load. The same guard is repeated in most setters below.
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Preisbezug", bruttoNetto, value);

                bruttoNetto = value;
            }
        }

        /// <summary>
        /// Letztes Kalkulationsschema
        /// </summary>
        public string LetztesKalkulationsSchema
        {
            get { return letztesKalkulationsschema; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Letztes Kalkulationsschema", letztesKalkulationsschema, value);

                letztesKalkulationsschema = value;
            }
        }

        /// <summary>
        /// Letztes Kalkulationsschema für Einkaufsstaffeln
        /// </summary>
        public string LetztesKalkulationsschemaEinkaufsstaffeln
        {
            get { return letztesKalkulationsschemaEinkaufsstaffeln; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Letztes Kalkulationsschema Einkaufsstaffeln", letztesKalkulationsschemaEinkaufsstaffeln, value);

                letztesKalkulationsschemaEinkaufsstaffeln = value;
            }
        }

        /// <summary>
        /// Letztes Kalkulationsschema für Herstellkosten
        /// </summary>
        public string LetztesKalkulationsschemaHerstellkosten
        {
            get { return letztesKalkulationsschemaHerstellkosten; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Letztes Kalkulationsschema Herstellkosten", letztesKalkulationsschemaHerstellkosten, value);

                letztesKalkulationsschemaHerstellkosten = value;
            }
        }

        /// <summary>
        /// Letztes Kalkulationsschema
        /// </summary>
        public Kalkulationsschema KalkulationsSchema
        {
            get
            {
                // A new collection is built on every call, and the scheme is looked up by the
                // stored name.
                return new KalkulationsschemenCollection().GetByName(LetztesKalkulationsSchema);
            }
        }

        /// <summary>
        /// Letztes Kalkulationsschema für Herstellkosten
        /// </summary>
        public Kalkulationsschema KalkulationsSchemaHerstellkosten
        {
            get
            {
                return new KalkulationsschemenCollection().GetByName(LetztesKalkulationsschemaHerstellkosten);
            }
        }

        public WaWiEinheit EkEinheit
        {
            get { return ekEinheit; }
            set
            {
                if (value == null)
                    new ArgumentNullException();
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("EK-Einheit", ekf.EkEinheit, value.Einheit);
                // When the unit changes, a factor with the same quantity, factor and reference but
                // the new unit is fetched, so ekf and ekEinheit stay aligned.
                if (ekf.EkEinheitID != value.Einheit.ID)
                    ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, ekf.FaktorEkZuLagerZurAnzeige, value.ID,
                                                                          ekf.bFaktorLagerZuEk);
                ekEinheit = value;
            }
        }

        /// <summary>
        /// EK Einheit die als Info im Layout rausgegeben werden soll.
        /// </summary>
        public string EKEinheit
        {
            // Reads the unit name from the purchasing factor, not from ekEinheit.
            get { return ekf.EkEinheit.Bezeichnung; }
        }

        public WaWiEinheit VkEinheit
        {
            get { return vkEinheit; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("VK-Einheit", vkEinheit.Bezeichnung, value.Bezeichnung);
                vkEinheit = value;
            }
        }

        /// <summary>
        /// Modus in der die Einkaufseinheit dargestellt und aufgefasst wird.
        /// </summary>
        public WaWiEinheitModus EkEinheitModus
        {
            get { return ekEinheit.Modus; }
        }

        /// <summary>
        /// VK Einheit die im Layout ausgedruckt werden soll.
        /// </summary>
        public string VKEinheit
        {
            get { return vkEinheit.Bezeichnung; }
        }

        /// <summary>
        /// PPS Einheit
        /// </summary>
        public Einheit PPSEinheit
        {
            get { return ppsEinheit; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("PPS-Einheit", ppsEinheit, value);
                ppsEinheit = value;
            }
        }

        private bool bFaktorPPSzuVK
        {
            get { return bfaktorPPSZuVk; }
        }

        /// <summary>
        /// Bestimmt den Bezug des Einheitenumrechnungsfaktors
        /// </summary>
        public bool bFaktorLagerZuEk
        {
            get { return ekf.bFaktorLagerZuEk; }
            set
            {
                // Assigning the current value does nothing.
                if (ekf.bFaktorLagerZuEk != value)
                {
                    // With true, any stock object whose null-quantity flag is 0 blocks the change,
                    // even when the quantities add up to zero.
                    if (!LagerobjekteSindVorhanden(true))
                    {
                        if (value)
                        {
                            if (varianten != null && varianten.Count > 0)
                                this.DefaultVariante.History.OnUpdateValue("Bezug des Umrechnungsfaktors Einheiten EK-VK", "EK-Einheit", "VK-Einheit");
                        }
                        else
                        {
                            if (varianten != null && varianten.Count > 0)
                                this.DefaultVariante.History.OnUpdateValue("Bezug des Umrechnungsfaktors Einheiten EK-VK", "VK-Einheit", "EK-Einheit");
                        }
                        // Fetches a factor record with the new reference and the same quantity,
                        // factor and unit.
                        ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, ekf.FaktorEkZuLagerZurAnzeige, ekf.EkEinheitID, value);
                        return;
                    }
                    else
                        throw new ZephirIllegalOperationException(
                            Sprachtools.Translate("Der Faktorbezug kann nicht geändert werden da der Artikel noch Bestand hat."));
                }
            }
        }

        public KategorieListe KategorienListe
        {
            get
            {
                // The list is created for the current ArtikelID and logs into the default
                // variant's history, so a default variant has to exist.
                if (kategorienListe == null)
                    kategorienListe = new KategorieListe(ArtikelID, "ArtikelKategorienzuordnung", "BasisArtikelID",
                                                         KategorieTyp.Artikel, DefaultVariante.History, true);
                return kategorienListe;
            }
            // Assigning a list replaces the cache without a history entry.
            set { kategorienListe = value; }
        }

        /// <summary>
        /// Das BasisartikelImage
        /// </summary>
        public byte[] ImageData
        {
            get { return image.ImageData; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Artikelbild", image.ImageDataReadNoDB, value);
                image.ImageData = value;
            }
        }

        /// <summary>
        /// ID der Kurzbeschreibung
        /// </summary>
        public int KurzBeschreibungID
        {
            get { return kurzBeschrID; }
        }

        public MehrsprachenText KurzBeschreibung
        {
            // The text object is created on first access with the user, even when the ID is 0.
            get { return kurzBeschr ?? (kurzBeschr = new MehrsprachenText(User, kurzBeschrID, false)); }
        }

        /// <summary>
        /// ID der Langbeschreibung
        /// </summary>
        public int LangBeschreibungID
        {
            get { return langBeschrID; }
        }

        public MehrsprachenText LangBeschreibung
        {
            get { return langBeschr ?? (langBeschr = new MehrsprachenText(User, langBeschrID, false)); }
        }

        /// <summary>
        /// In dieser EK Einheit soll dieser Artikel eingekauft werden.
        /// </summary>
        public int EkEinheitID
        {
            get { return ekEinheit.ID; }
        }

        /// <summary>
        /// Einkaufsmenge, auf die sich der EK-Preis bezieht
        /// </summary>
        public decimal EKMenge
        {
            get { return ekf.EKMenge; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                {
                    if (value <= 0) throw new ArgumentException("EKMenge <= 0");
                    this.DefaultVariante.History.OnUpdateValue("EK-Preis pro", ekf.EKMenge, value);
                    // A quantity of 0 or less throws before any change is made. A valid quantity
                    // replaces the factor record and keeps the unit, the factor and the reference.
                    ekf = EinkaufsFaktor.GetEinkaufsFaktor(value, ekf.FaktorEkZuLagerZurAnzeige, ekf.EkEinheitID,
                                                                          ekf.bFaktorLagerZuEk);
                }
            }
        }

        /// <summary>
        /// Umrechnungsfaktor EK-Einheit zu Lager
        /// </summary>
        public decimal FaktorEkZuLager
        {
            get { return ekf.FaktorEkZuLagerZurAnzeige; }
            set
            {
                // This change is blocked under the same stock rule as the bFaktorLagerZuEk setter.
                if (ekf.FaktorEkZuLagerZurAnzeige != value)
                {
                    if (!LagerobjekteSindVorhanden(true))
                    {
                        if (varianten != null && varianten.Count > 0)
                            this.DefaultVariante.History.OnUpdateValue("Umrechnungsfaktor EK-Einheit zu VK-Einheit", ekf.FaktorEkZuLagerZurAnzeige, value);
                        // The new factor is applied by fetching a factor record with the same
                        // quantity, unit and reference.
                        ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, value, ekf.EkEinheitID, ekf.bFaktorLagerZuEk);
                        return;
                    }
                    else
                        throw new ZephirIllegalOperationException(
                            Sprachtools.Translate("Der Faktor kann nicht geändert werden, da der Artikel noch Bestand hat."));
                }
            }
        }

        /// <summary>
        /// Gibt den Umrechnungsfaktor von der EK-Einheit in die VK-Einheit zurück.
        /// </summary>
        public decimal FaktorEkZuLagerZurAnzeige
        {
            get { return ekf.FaktorEkZuLagerZurAnzeige; }
        }

        /// <summary>
        /// Gibt den Umrechnungsfaktor vom für die Berechnungen geeigneten Wert von Einkauf nach Lager zurück. Ist Abhängig von dem eingestellten Bezug des EK-VK Umrechnungsfaktors.
        /// </summary>
        public decimal FaktorEkZuLagerZurBerechnung
        {
            get { return ekf.FaktorEkZuLagerZurBerechnung; }
        }

        /// <summary>
        /// Bestimmt den Lagerbezugsfaktor in PPS Einheiten
        /// </summary>
        public decimal FaktorLagerZuPPS
        {
            get { return faktorLagerZuPPS; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Umrechnungsfaktor VK-Einheit zu PPS-Einheit", faktorLagerZuPPS, value);
                faktorLagerZuPPS = value;
            }
        }

        /// <summary>
        /// Verkaufsmenge
        /// </summary>
        public decimal VKMenge
        {
            get { return vkMenge; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                {
                    // A quantity of 0 or less throws an ArgumentException.
                    if (value <= 0) throw new ArgumentException("VKMenge <= 0");
                    this.DefaultVariante.History.OnUpdateValue("VK-Preis pro", vkMenge, value);
                    vkMenge = value;
                }
            }
        }

        /// <summary>
        /// Bearbeitungszeit
        /// </summary>
        public decimal Lohnminuten
        {
            get { return lohnminuten; }
            // Rounded to one decimal because the value is stored in tenths. Math.Round rounds half
            // to even by default, so 12.34 becomes 12.3 and 12.25 becomes 12.2.
            set { lohnminuten = Math.Round(value, 1); }
        }

        /// <summary>
        /// Warennummer
        /// </summary>
        public string WarenNummer
        {
            get { return warennummer; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Warennummer", warennummer, value);
                warennummer = value;
            }
        }

        /// <summary>
        /// Artikelbauform
        /// </summary>
        public string Bauform
        {
            get { return bauform; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Bauform", bauform, value);
                bauform = value;
            }
        }

        /// <summary>
        /// Garantie Einkauf
        /// </summary>
        public int GarantieEK
        {
            get { return garantieek; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Garantie Einkauf", garantieek, value);

                garantieek = value;
            }
        }

        /// <summary>
        /// Garantie Verkauf
        /// </summary>
        public int GarantieVK
        {
            get { return garantievk; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Garantie Verkauf", garantievk, value);
                garantievk = value;
            }
        }

        /// <summary>
        /// Fakturahinweis
        /// </summary>
        public string Fakturahinweis
        {
            get { return fakturahinweis; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Fakturahinweis", fakturahinweis, value);
                fakturahinweis = value;
            }
        }

        /// <summary>
        /// Das Infofeld dient zur Eingabe von beliebigen Informationen zu diesem Artikel.
        /// </summary>
        public string Infofeld
        {
            get { return infofeld; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Infofeld", infofeld, value);
                infofeld = value;
            }
        }

        /// <summary>
        /// Kostenkonto des Artikels.
        /// </summary>
        public IKontoInterface Kostenkonto
        {
            get
            {
                // The account object is created only while the cache is empty and the ID is valid;
                // otherwise the cached value, possibly null, is returned.
                if (DatensatzToolkit.IsValidID(kostenKontoID) && kostenkonto == null)
                    kostenkonto = new SachKonto(kostenKontoID);
                return kostenkonto;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Kostenkonto", kostenkonto, value);
                kostenkonto = value;
                // The ID is derived from the new value with GetNullSafeID, so the ID and the
                // object stay in step.
                kostenKontoID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// ID des Kostenkontos des Artikels.
        /// </summary>
        public int KostenkontoID
        {
            get { return kostenKontoID; }
            set
            {
                // Clears the cached object so that the next get loads by the new ID. No history
                // entry is written.
                kostenKontoID = value;
                kostenkonto = null;
            }
        }

        /// <summary>
        /// Erlöskonto des Artikels.
        /// </summary>
        public IKontoInterface Erlöskonto
        {
            get
            {
                if (DatensatzToolkit.IsValidID(erlösKontoID) && erlöskonto == null)
                    erlöskonto = new SachKonto(erlösKontoID);
                return erlöskonto;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Erlöskonto", erlöskonto, value);
                erlöskonto = value;
                erlösKontoID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// ID des Erlöskontos des Artikels.
        /// </summary>
        public int ErlöskontoID
        {
            get { return erlösKontoID; }
            set
            {
                erlösKontoID = value;
                erlöskonto = null;
            }
        }

        public IKontoInterface SammelkontoEK
        {
            get
            {
                // With no cached object, an ID of 0 falls back to the FiBu payables account and
                // stores its ID; otherwise the account is created from the stored ID. For example,
                // an article with SammelkontoEK NULL reports the FiBu account's ID after the first
                // get.
                if (sammelkontoEK == null)
                {
                    if (sammelkontoEKID != 0)
                    {
                        sammelkontoEK = KontoFactory.CreateKonto(User, sammelkontoEKID, KontoArt.Sachkonto);
                    }
                    else
                    {
                        sammelkontoEK = fibuParameter.Verbindlichkeitenkonto;
                        sammelkontoEKID = fibuParameter.Verbindlichkeitenkonto.ID;
                    }
                }
                else if (sammelkontoEKID == 0)
                    sammelkontoEKID = sammelkontoEK.ID;
                return sammelkontoEK;
            }
            set
            {
                sammelkontoEK = value;
                // Assigning null sets the ID to 0, so the next get returns the FiBu default again.
                if (sammelkontoEK != null)
                {
                    sammelkontoEKID = sammelkontoEK.ID;
                    this.DefaultVariante.History.OnUpdateValue("Sammelkonto EK", sammelkontoEK, value);
                }
                else
                    sammelkontoEKID = 0;
            }
        }

        /// <summary>
        /// ID des Sammelkontos des Artikels für Einkauf bzw. 0 wenn noch kein Wert gesetzt wurde.
        /// </summary>
        public int SammelkontoEKID
        {
            get { return sammelkontoEKID; }
            set
            {
                sammelkontoEKID = value;
                // Clears the cache so the getter loads the account with the new ID.
                sammelkontoEK = null;
            }
        }

        public IKontoInterface SammelkontoVK
        {
            get
            {
                if (sammelkontoVK == null)
                {
                    if (sammelkontoVKID != 0)
                    {
                        sammelkontoVK = KontoFactory.CreateKonto(User, sammelkontoVKID, KontoArt.Sachkonto);
                    }
                    else
                    {
                        // Same fallback as for purchase, using the FiBu receivables account.
                        sammelkontoVK = fibuParameter.Forderungenkonto;
                        sammelkontoVKID = fibuParameter.Forderungenkonto.ID;
                    }
                }
                else if (sammelkontoVKID == 0)
                    sammelkontoVKID = sammelkontoVK.ID;
                return sammelkontoVK;
            }
            set
            {
                sammelkontoVK = value;
                if (sammelkontoVK != null)
                {
                    sammelkontoVKID = sammelkontoVK.ID;
                    this.DefaultVariante.History.OnUpdateValue("Sammelkonto VK", sammelkontoVK, value);
                }
                else
                    sammelkontoVKID = 0;
            }
        }

        /// <summary>
        /// ID des Sammelkontos des Artikels für Verkauf bzw. 0 wenn noch kein Wert gesetzt wurde.
        /// </summary>
        public int SammelkontoVKID
        {
            get { return sammelkontoVKID; }
            set
            {
                sammelkontoVKID = value;
                sammelkontoVK = null;
            }
        }

        /// <summary>
        /// die Kostenstelle des Artikels.
        /// </summary>
        public Kostenstelle Kostenstelle
        {
            get
            {
                // The cost centre is loaded lazily from its ID, as are the accounts.
                if (DatensatzToolkit.IsValidID(kostenstelleID) && kostenstelle == null)
                    kostenstelle = new Kostenstelle(User, kostenstelleID);
                return kostenstelle;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Kostenstelle", kostenstelle, value);
                kostenstelle = value;
                kostenstelleID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Der Kostenträger des Artikels.
        /// </summary>
        public Kostenstelle Kostenträger
        {
            get
            {
                if (DatensatzToolkit.IsValidID(kostenträgerID) && kostenträger == null)
                    kostenträger = new Kostenstelle(User, kostenträgerID);
                return kostenträger;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Kostenträger", kostenträger, value);
                kostenträger = value;
                kostenträgerID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Der Artikeltyp
        /// </summary>
        public ArtikelTyp ArtikelTyp
        {
            get { return artikelTyp; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Artikeltyp", artikelTyp, value);

                // A type whose ID is 6 is stored as Warenartikel. The history entry still records
                // the value that was passed in.
                artikelTyp = ((int)value == 6) ? ArtikelTyp.Warenartikel : value;
            }
        }

        /// <summary>
        /// Gibt an, ob der Artikel eine Dienstleistung ist.
        /// </summary>
        public bool Dienstleistung
        {
            // Compares IDs, not instances.
            get { return artikelTyp.ID == ArtikelTyp.Dienstleistung.ID; }
        }

        /// <summary>
        /// Die SeriennummernVerwaltung
        /// </summary>
        public SerienNrVerw SerienNrVerw
        {
            get { return serienNrVerw; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Seriennummernverwaltung", serienNrVerw, value);
                serienNrVerw = value;
            }
        }

        /// <summary>
        /// Die Chargennummernverwaltung
        /// </summary>
        public ChargenNrVerw ChargenNrVerw
        {
            get { return chargenNrVerw; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Chargennummernverwaltung", chargenNrVerw, value);
                chargenNrVerw = value;
            }
        }

        /// <summary>
        /// Die Zeichungsnummernverwaltung
        /// </summary>
        public ZeichnungsNrVerw ZeichnungsNrVerw
        {
            get { return zeichnungsNrVerw; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Zeichnungsnummernverwaltung", zeichnungsNrVerw, value);
                zeichnungsNrVerw = value;
            }
        }

        /// <summary>
        /// Gibt an, ob Chargen-, Serien- oder Zeichnungsnummern bei Lager und Verkauf Pflicht sind.
        /// </summary>
        public bool NummernLagerpflicht
        {
            get
            {
                // True as soon as any one of the three tracking modes is LagerPlusVerkauf.
                return this.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf
                    || this.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf
                    || this.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf;
            }
        }

        /// <summary>
        /// Gibt an, ob irgendeine Nummernverwaltung aktiv ist.
        /// </summary>
        public bool Objektverwaltung
        {
            get
            {
                // True as soon as any serial, batch or drawing number tracking is active.
                return serienNrVerw != SerienNrVerw.Keine
                    || chargenNrVerw != ChargenNrVerw.Keine
                    || zeichnungsNrVerw != ZeichnungsNrVerw.Keine;
            }
        }

        /// <summary>
        /// Das Schema zur EKP Berechnung
        /// </summary>
        public EkpSchema EkpSchema
        {
            get
            {
                // Normalizes before reading, so a non-production article never reports
                // ImmerHerstellungskosten.
                EkpSchemasetzen();
                return ekpSchema;
            }
            set
            {
                int i = value.ID;
                // IDs below 0 or above EkpSchema.MaxID are ignored without an error.
                if (i < 0 || i > EkpSchema.MaxID) return;
                else
                {
                    EkpSchemasetzen();
                    if (varianten != null && varianten.Count > 0)
                        this.DefaultVariante.History.OnUpdateValue("EK-Preis Schema", ekpSchema, value);
                    ekpSchema = value;
                }
            }
        }

        public int IntraLandID
        {
            // The Intrastat country and region IDs are set without a history entry.
            get { return intralandid; }
            set { intralandid = value; }
        }

        public int IntraRegionID
        {
            get { return intraregionid; }
            set { intraregionid = value; }
        }

        /// <summary>
        /// Matchcode des Artikel
        /// </summary>
        public string Matchcode
        {
            get { return matchcode; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Matchcode", matchcode, value);

                matchcode = value;
            }
        }

        /// <summary>
        /// Provision
        /// </summary>
        public bool Provision
        {
            get { return provision; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Provision", provision, value);

                provision = value;
            }
        }

        /// <summary>
        /// ROHS
        /// </summary>
        public bool Rohs
        {
            get { return rohs; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("RoHS", rohs, value);
                rohs = value;
            }
        }

        /// <summary>
        /// Druck unterdrücken
        /// </summary>
        public bool DruckUnterdrücken
        {
            get { return druckUnterdrücken; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Druck unterdrücken", druckUnterdrücken, value);

                druckUnterdrücken = value;
            }
        }

        public bool Skonto
        {
            get { return skonto; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Skonto", skonto, value);

                skonto = value;
            }
        }

        public bool KeinePreisespeichernVK
        {
            get { return keinePreisespeichernVK; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Keine Preise speichern VK", keinePreisespeichernVK, value);

                keinePreisespeichernVK = value;
            }
        }

        public VariantenCollection Varianten
        {
            get
            {
                // The list is rebuilt whenever it is null or empty.
                if (varianten == null || varianten.Count == 0)
                {
                    varianten = new VariantenCollection();

                    // With a UvArt licence, every variant row is loaded in ID order. Without one,
                    // a single Variante(this) is created, unless a delete is in progress.
                    if (Lizenzen.GetLicenseCount(LizenzTyp.UvArt) > 0)
                    {
                        foreach (string id in dbConn.getSingleColumn("SELECT DISTINCT VariantenID FROM varianten WHERE BasisArtikelID=" + artikelID + " ORDER BY VariantenID ASC"))
                        {
                            // The created objects are not stored here; varianten grows only if the
                            // Variante constructor registers them with this article.
                            new Variante(this, int.Parse(id));
                        }
                    }
                    else if (!deleting && !deleted)
                        new Variante(this);
                }
                return varianten;
            }
        }

        public Variante DefaultVariante
        {
            get
            {
                // A null first entry discards the list so that Varianten rebuilds it. The result
                // is null when the list is still empty after that.
                if ((Varianten == null) || (Varianten.Count == 0) || (Varianten[0] == null)) varianten = null;
                if ((Varianten == null) || (Varianten.Count == 0)) return null;
                return Varianten[0];
            }
        }

        /// <summary>
        /// Default Lager
        /// </summary>
        public LagerPlatz DefaultLager
        {
            get
            {
                // Needs a default variant; with none, this throws a NullReferenceException.
                return DefaultVariante.DefaultLager;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Standardlager", DefaultLager, value);

                DefaultVariante.DefaultLager = value;
            }
        }

        /// <summary>
        /// Default Hersteller
        /// </summary>
        public int HerstellerID
        {
            get { return defaultherstellerID; }
            set { defaultherstellerID = value; }
        }

        /// <summary>
        /// Default Hersteller, wenn dies gesetzt ist.
        /// </summary>
        public Lieferant Hersteller
        {
            get
            {
                // The manufacturer is loaded lazily when the ID is valid.
                if (hersteller == null && DatensatzToolkit.IsValidID(defaultherstellerID))
                {
                    hersteller = new Lieferant(defaultherstellerID);
                }
                return hersteller;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Hersteller", hersteller, value);

                hersteller = value;
                defaultherstellerID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Default Lieferant
        /// </summary>
        public int LieferantID
        {
            get { return defaultlieferantID; }
            set { defaultlieferantID = value; }
        }

        /// <summary>
        /// Default Lieferant, wenn hier einer gesetzt ist.
        /// </summary>
        public Lieferant Lieferant
        {
            get
            {
                if (lieferant == null && DatensatzToolkit.IsValidID(defaultlieferantID))
                {
                    lieferant = new Lieferant(defaultlieferantID);
                }
                return lieferant;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Lieferant", lieferant, value);

                lieferant = value;
                defaultlieferantID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Gibt die ID des Artikels zurück.
        /// </summary>
        [ZephirNonSerialisable]
        public int ID
        {
            get { return artikelID; }
        }

        /// <summary>
        /// Die ArtikelID
        /// </summary>
        [ZephirNonSerialisable]
        public int ArtikelID
        {
            get { return artikelID; }
        }

        #region Steuerschlüssel

        /// <summary>
        /// Der Steuerschlüssel Einkauf, der für diesen Artikel verwendet wird. Ist immer gültig.
        /// </summary>
        public Steuerschlüssel SteuerschlüsselEK
        {
            get
            {
                // Loads by the stored ID. When that yields nothing, the FiBu purchase tax key ID
                // replaces the stored ID and is loaded through LoadSpeicherobjekt. The result can
                // still be null when the FiBu ID is not valid.
                if (DatensatzToolkit.IsValidID(stSchlEkID) && stSchlEK == null)
                    stSchlEK = new Steuerschlüssel(User, stSchlEkID);

                if (stSchlEK == null)
                {
                    // Overwrites the stored ID, so a later Save writes the FiBu default for this
                    // article.
                    stSchlEkID = fibuParameter.StSchlEinkaufID;
                    if (DatensatzToolkit.IsValidID(stSchlEkID) && stSchlEK == null)
                    {
                        stSchlEK = Steuerschlüssel.LoadSpeicherobjekt(stSchlEkID);
                    }
                    return stSchlEK;
                }
                else
                    return stSchlEK;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Steuerschlüssel Einkauf", stSchlEK, value);

                stSchlEK = value;
                stSchlEkID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Die ID des Steuerschlüssels Einkauf, der für diesen Artikel verwendet wird.
        /// </summary>
        public int SteuerschlüsselEKID
        {
            get { return stSchlEkID; }
            // Setting the ID does not clear the cached key object.
            set { stSchlEkID = value; }
        }

        /// <summary>
        /// Der Steuerschlüssel Verkauf, der für diesen Artikel verwendet wird.Ist immer Gültig.
        /// </summary>
        public Steuerschlüssel SteuerschlüsselVK
        {
            get
            {
                if (DatensatzToolkit.IsValidID(stSchlVkID) && stSchlVK == null)
                    stSchlVK = new Steuerschlüssel(User, stSchlVkID);

                if (stSchlVK == null)
                {
                    // Same fallback, using the FiBu sales tax key.
                    stSchlVkID = fibuParameter.StSchlVerkaufID;
                    if (DatensatzToolkit.IsValidID(stSchlVkID) && stSchlVK == null)
                    {
                        stSchlVK = Steuerschlüssel.LoadSpeicherobjekt(stSchlVkID);
                    }
                    return stSchlVK;
                }
                else
                    return stSchlVK;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Steuerschlüssel Verkauf", stSchlVK, value);
                stSchlVK = value;
                stSchlVkID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Die ID des Steuerschlüssels Verkauf, der für diesen Artikel verwendet wird.
        /// </summary>
        public int SteuerschlüsselVKID
        {
            get { return stSchlVkID; }
            set { stSchlVkID = value; }
        }

        /// <summary>
        /// Der Quellensteuerschlüssel Gewinn Jur. Person, der für diesen Artikel verwendet wird.
        /// </summary>
        public Steuerschlüssel QStGewinnJurPerson
        {
            get
            {
                // The withholding tax key is loaded lazily when its ID is valid.
                if (DatensatzToolkit.IsValidID(qSTGewinnJurPersonID) && qStGewinnJurPerson == null)
                    qStGewinnJurPerson = new Steuerschlüssel(User, qSTGewinnJurPersonID);
                return qStGewinnJurPerson;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Quellensteuerschlüssel Gewinn Jur. Person", qStGewinnJurPerson, value);

                qStGewinnJurPerson = value;
                qSTGewinnJurPersonID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        /// <summary>
        /// Der QuellenSteuerschlüssel Gewinn Nat. Person, der für diesen Artikel verwendet wird.
        /// </summary>
        public Steuerschlüssel QStGewinnNatPerson
        {
            get
            {
                if (DatensatzToolkit.IsValidID(qStGewinnNatPersonID) && qStGewinnNatPerson == null)
                    qStGewinnNatPerson = new Steuerschlüssel(User, qStGewinnNatPersonID);
                return qStGewinnNatPerson;
            }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Quellensteuerschlüssel Gewinn Nat. Person", qStGewinnNatPerson, value);

                qStGewinnNatPerson = value;
                qStGewinnNatPersonID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        #endregion

        /// <summary>
        /// Frage nach dem Vorhandensein von Lagerobjekten zu diesem Artikel (alle Varianten, alle Lager).
        /// </summary>
        /// <param name="NullSummenAlsVorhanden">Sollen Lagerplatzobjekte mit der Summe Null als vorhanden erachtet werden</param>
        /// <returns></returns>
        public bool LagerobjekteSindVorhanden(bool NullSummenAlsVorhanden)
        {
            // Delegates to the static form using this article's ID.
            return LagerobjekteSindVorhanden(ID, NullSummenAlsVorhanden);
        }

        /// <summary>
        /// Gibt an, ob eine Variante dieses Artikels in einer laufenden Inventur enthalten ist.
        /// </summary>
        /// <returns></returns>
        public bool LaufendeInventurVorhanden()
        {
            // Counts the inventories with eStatus = 1 that contain any variant of this article.
            // The IDs are inserted as a comma-separated list.
            string cmd = "SELECT COUNT(*) AS Anzahl \nFROM inventur i \nLEFT JOIN inventurvariante iv ON iv.InventurID = i.InventurID \nWHERE i.eStatus = 1 AND  iv.VariantenID IN (" + VariantenIDs + ")";
            return Convert.ToDecimal(DbConnection.Current.getScalar(cmd)) != 0;
        }

        /// <summary>
        /// ist dieser Artikel für einen FA verwendet
        /// </summary>
        /// <returns></returns>
        public bool ArtikelInPPSVerwendet()
        {
            // First part: external service assignments in technologies that have a production
            // order which is not closed.
            StringBuilder b = new StringBuilder("(SELECT v.basisartikelid ");
            b.Append("FROM varianten v ");
            b.Append("JOIN fremdleistungtechposzuo fltpz ON v.aartikelnummer = fltpz.aartikelnummer ");
            b.Append("JOIN techposition pos ON fltpz.techposid=pos.positionid ");
            b.Append("JOIN technologie tech ON tech.technologieid=pos.technologieid ");
            b.Append("LEFT JOIN fertigungsauftrag fa ON fa.technologieid=tech.technologieid ");
            b.Append("WHERE v.basisartikelid = ").Append(ID).Append(" AND fa.estatus<> ")
                .Append((int) FertigungsauftragStatus.Abgeschlossen).Append(")");

            b.Append(" UNION ");
            // Second part: any own-service assignment of a variant, whatever its order status.
            b.Append("(SELECT v.basisartikelid FROM eigenleistungbmzuo e JOIN varianten v ON e.variantenid = v.variantenid WHERE v.basisartikelid =")
                .Append(ID).Append(")");

            b.Append(" UNION ");
            // Third part: material assignments whose parent technology either has no production
            // order or one that is not closed.
            b.Append("(SELECT v.basisartikelid FROM varianten v ");
            b.Append("JOIN TechPosMatZuordnung tpmz ON v.variantenid = tpmz.variantenid AND v.basisartikelid = ")
                .Append(ID).Append(" JOIN technologie tech ON tpmz.obertechnologieid=tech.technologieid ");
            b.Append("LEFT JOIN fertigungsauftrag fa ON fa.technologieid=tech.technologieid ");
            b.Append("WHERE ");
            b.Append("(fa.estatus IS NULL OR fa.estatus <> ").Append((int)FertigungsauftragStatus.Abgeschlossen).Append(") AND ");
            b.Append("((tpmz.technologieid IS NOT NULL) OR ");
            b.Append("(tpmz.technologieid IS NULL AND fa.technologieid = tpmz.obertechnologieid)))");

            // Production articles also match technologies whose number equals a variant's article
            // number, used as material or as the basis of an open production order.
            if (artikelTyp == ArtikelTyp.Produktionsartikel)
            {
                b.Append(" UNION ");
                b.Append("(SELECT v.basisartikelid ");
                b.Append("FROM techposmatzuordnung t ");
                b.Append("JOIN technologie tech ON t.TechnologieID = tech.TechnologieID ");
                b.Append("JOIN varianten v ON v.aartikelnummer = tech.atechnologienummer ");
                b.Append("WHERE v.basisartikelid = ").Append(ID).Append(") ");

                b.Append(" UNION ");
                b.Append("(SELECT v.basisartikelid FROM fertigungsauftrag fa ");
                b.Append("JOIN technologie tech ON fa.originaltechnologieid=tech.technologieid ");
                b.Append("JOIN varianten v ON v.aartikelnummer = tech.atechnologienummer ");
                b.Append("WHERE v.basisartikelid = ").Append(ID).Append(" AND fa.estatus<> ")
                    .Append((int)FertigungsauftragStatus.Abgeschlossen).Append(" OR fa.estatus IS NULL)");
            }

            // The first row with a non-null article ID returns true. No rows, or only null rows,
            // return false.
            using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(b.ToString()))
            {
                while (dr.Read())
                {
                    if (!dr.IsDBNull("basisartikelid"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Frage nach dem Existieren von Lagerobjekten zu diesem Artikel (alle Varianten, alle Lager).
        /// </summary>
        /// <param name="BaID"></param>
        /// <param name="NullSummenAlsVorhanden">Soll eine Nullsumme also das Löschflag als vorhanden erachtet werden?</param>
        /// <returns></returns>
        public static bool LagerobjekteSindVorhanden(int BaID, bool NullSummenAlsVorhanden)
        {
            // With true, counts the single objects whose xNullMengeFlag is 0. With false, adds up
            // the quantities of those objects instead.
            if (NullSummenAlsVorhanden)
            {
                return Convert.ToInt32(DbConnection.Current.getScalar(
                    "SELECT COUNT(*) FROM lagereinzelobjekte leo JOIN varianten va ON leo.variantenID=va.variantenID " +
                    "WHERE leo.xNullMengeFlag=0 AND va.basisartikelID=" + BaID)) > 0;
            }
            else
            {
                // Quantities that cancel out count as no stock. For example, objects with +5 and
                // -5 give a sum of 0, which returns false.
                return Convert.ToDecimal(DbConnection.Current.getScalar(
                    "SELECT SUM(leo.fpMenge) AS Summe FROM lagereinzelobjekte leo JOIN varianten v " +
                    "ON v.variantenid=leo.variantenid AND leo.xNullmengeFlag=0 WHERE v.basisartikelID=" + BaID +
                    " ORDER BY leo.LagerplatzID,leo.VariantenID"))!=0;
            }
        }

        public bool ExistiertFremdleistung(int BasisArtikelID)
        {
            // Checks the given ID, not this object's own ID.
            return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM arbeitsgang ag JOIN varianten v ON ag.fremdleistungArtikelID = v.VariantenID WHERE v.BasisArtikelID=" + BasisArtikelID)) > 0;
        }

        public static int VarianteExists(int BasisartikelID, string AddOn)
        {
            // LIKE makes % and _ in AddOn act as wildcards. The first matching variant's ID is
            // returned, or 0 when there is none.
            object obj = DbConnection.Current.getScalar("SELECT VariantenID FROM Varianten WHERE BasisartikelID=" + BasisartikelID +
                                                         " AND aAddon LIKE " + DbTools.ValueToDBValue(AddOn));
            return (obj == null) ? 0 : Convert.ToInt32(obj);
        }

        public bool bEkFaktorBezugGeändert
        {
            get { return bekFaktorBezugGeändert; }
            set { bekFaktorBezugGeändert = value; }
        }

        public void Set_EKFaktor(EinkaufsFaktor Ekf)
        {
            // Replaces the factor directly, without a history entry and without the stock check.
            ekf = Ekf;
        }

        /// <summary>
        /// Diese Funktion liefert die Fertigungskosten der Standardvariante.
        /// </summary>
        /// <returns></returns>
        public Fertigungskosten[] GetKostenHerstellung()
        {
            // Loads the manufacturing costs for the default variant's ID.
            return Fertigungskosten.Load(this.DefaultVariante.ID);
        }

        public bool MLFührung
        {
            get { return mlführung; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Mehrlagerführung", mlführung, value);
                mlführung = value;
            }
        }

        public bool MHD
        {
            get { return mhd; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Mindesthaltbarkeitsdatum", mhd, value);
                mhd = value;
            }
        }

        public bool Negativbestandwarnung
        {
            get { return negativbestandwarnung; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Negativbestandwarnung", negativbestandwarnung, value);
                negativbestandwarnung = value;
            }
        }

        public bool NegativbestandZulassen
        {
            get { return negativbestandzulassen; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Negativbestand zulassen", negativbestandzulassen, value);
                negativbestandzulassen = value;
            }
        }

        public bool VerfügtbestandüberschreitenZulassen
        {
            get { return verfügtbestandüberschreitenzulassen; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Bestand - Verfügbar < Minimum Bestand", verfügtbestandüberschreitenzulassen, value);
                verfügtbestandüberschreitenzulassen = value;
            }
        }

        public bool PositionsRabatt
        {
            get { return positionsrabatt; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Positionsrabatt", positionsrabatt, value);
                positionsrabatt = value;
            }
        }

        public bool KonditionenVerwenden
        {
            get { return konditionenVerwenden; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Kondition Verwenden", konditionenVerwenden, value);
                konditionenVerwenden = value;
            }
        }

        public bool Kalkulationssperre
        {
            get { return kalkulationssperre; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Kalkulationssperre", kalkulationssperre, value);
                kalkulationssperre = value;
            }
        }

        public bool Webshop
        {
            get { return webshop; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Webshop", webshop, value);
                webshop = value;
            }
        }

        public bool VerkaufKonsignation
        {
            get { return verkaufkonsignation; }
            set { verkaufkonsignation = value; }
        }

        public bool EinkaufKonsignation
        {
            get { return einkaufkonsignation; }
            set { einkaufkonsignation = value; }
        }

        public bool Bestandführung
        {
            get { return bestandführung; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Bestandsführung", bestandführung, value);
                // Turning off stock keeping also turns off storage place keeping, without a
                // separate history entry.
                bestandführung = value;
                if (!value)
                    lagerplatzführung = false;
            }
        }

        public bool LagerplatzFührung
        {
            get { return lagerplatzführung; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Lagerplatzführung", lagerplatzführung, value);
                lagerplatzführung = value;
            }
        }

        /// <summary>
        /// Liefert true falls der Artikel archiviert ist.
        /// </summary>
        public bool Archiv
        {
            get { return bArchiv; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Archiv", bArchiv, value);
                bArchiv = value;
            }
        }

        /// <summary>
        /// Artikel archivieren, Dearchivieren bzw. Hinweismeldung ausgeben ob FLK archiviert werden soll.
        /// </summary>
        /// <param name="PerKontextmenüAufgerufen"></param>
        public void ArtikelArchivieren(bool PerKontextmenüAufgerufen)
        {
            // From the context menu, the flag is toggled and saved at once.
            if (PerKontextmenüAufgerufen)
            {
                if (Editiermodus)
                {
                    // Already in edit mode: the lock is kept after saving.
                    Archiv = !Archiv;
                    Save();
                }
                else
                {
                    // The lock and reload happen before the toggle, so the toggle applies to the
                    // state reloaded from the database; the lock is then released.
                    QueryEditmode();
                    Archiv = !Archiv;
                    Save();
                    LeaveEditmode();
                }
            }

            // From the context menu the new flag decides the branch; otherwise the current flag is
            // inverted. For example, a call without the menu on an unarchived article offers to
            // archive its catalogue articles.
            if (PerKontextmenüAufgerufen ? Archiv : !Archiv)
            {
                // Counts only the unarchived catalogue articles of the default variant.
                int lieferantenArtikel = Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(*) FROM lieferantenartikelstamm WHERE bArchiv=0 AND VariantenID=" + DefaultVariante.ID));
                if (lieferantenArtikel > 0)
                {
                    if (VerweisManager.SendMessage_OBSOLETE(lieferantenArtikel == 1 ? Sprachtools.Translate("Zum Artikel {0} existiert auch noch 1 nicht archivierter Lieferantenkatalogartikel.\nMöchten Sie diesen auch archivieren?", DefaultVariante.Nummer) :
                                                                      Sprachtools.Translate("Zum Artikel {0} existieren auch noch {1} nicht archivierte Lieferantenkatalogartikel.\nMöchten Sie diese auch archivieren?", DefaultVariante.Nummer, lieferantenArtikel), Sprachtools.Translate("Archivieren"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        string WelcheKatalogartikelNichArchiviert = "";
                        int anzahlNichtArchiviert = 0;

                        // Each catalogue article is locked, changed, saved and unlocked. One that
                        // fails adds its order number to the list and does not stop the loop.
                        foreach (Lieferantenkatalog.Lieferantenkatalog kata in Lieferantenkatalog.Lieferantenkatalog.KatalogartikelFürArtikelLaden(DefaultVariante.ID))
                        {
                            try
                            {
                                kata.QueryEditmode();
                                kata.Archiviert = true;
                                kata.Save();
                                kata.LeaveEditmode();
                            }
                            catch
                            {
                                WelcheKatalogartikelNichArchiviert += kata.Bestellnummer + ",";
                                anzahlNichtArchiviert += 1;
                            }
                        }

                        // Lists the failed order numbers without the trailing comma. The text is
                        // singular or plural depending on the count.
                        if (WelcheKatalogartikelNichArchiviert != "")
                            VerweisManager.SendMessage_OBSOLETE(anzahlNichtArchiviert == 1 ?
                                Sprachtools.Translate("Der Katalogartikel ({0}) konnte  nicht archiviert werden, weil er noch im Bearbeiten-Modus ist.",
                                                      WelcheKatalogartikelNichArchiviert.TrimEnd(',')) :
                                Sprachtools.Translate("Die Katalogartikel ({0}) konnten  nicht archiviert werden, weil sie noch im Bearbeiten-Modus sind.",
                                                      WelcheKatalogartikelNichArchiviert.TrimEnd(',')), Sprachtools.S_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            else
            {
                // Reverse case: counts archived catalogue articles and offers to unarchive them,
                // with the same failure handling.
                int lieferantenArtikel = Convert.ToInt32(DbConnection.Current.getScalar(
                    "SELECT COUNT(*) FROM lieferantenartikelstamm WHERE bArchiv=1 AND VariantenID=" + DefaultVariante.ID));
                if (lieferantenArtikel > 0)
                {
                    if (VerweisManager.SendMessage_OBSOLETE(lieferantenArtikel == 1 ? Sprachtools.Translate("Zum Artikel {0} existiert auch noch 1 archivierter Lieferantenkatalogartikel.\nMöchten sie diesen auch dearchivieren?", DefaultVariante.Nummer) :
                                                                      Sprachtools.Translate("Zum Artikel {0} existieren auch noch {1} archivierte Lieferantenkatalogartikel.\nMöchten sie diese auch dearchivieren?", DefaultVariante.Nummer, lieferantenArtikel), Sprachtools.Translate("Archivierung rückgängig machen"), MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        string WelcheKatalogartikelNichArchiviert = "";
                        int anzahlNichtArchiviert = 0;

                        foreach (Lieferantenkatalog.Lieferantenkatalog kata in Lieferantenkatalog.Lieferantenkatalog.KatalogartikelFürArtikelLaden(DefaultVariante.ID))
                        {
                            try
                            {
                                kata.QueryEditmode();
                                kata.Archiviert = false;
                                kata.Save();
                                kata.LeaveEditmode();
                            }
                            catch
                            {
                                WelcheKatalogartikelNichArchiviert += kata.Bestellnummer + ",";
                                anzahlNichtArchiviert += 1;
                            }
                        }

                        if (WelcheKatalogartikelNichArchiviert != "")
                            VerweisManager.SendMessage_OBSOLETE(anzahlNichtArchiviert == 1 ?
                                Sprachtools.Translate("Der Katalogartikel ({0}) konnte  nicht dearchiviert werden, weil er noch im Bearbeiten-Modus ist.",
                                                      WelcheKatalogartikelNichArchiviert.TrimEnd(',')) :
                                Sprachtools.Translate("Die Katalogartikel ({0}) konnten  nicht dearchiviert werden, weil sie noch im Bearbeiten-Modus sind.",
                                                      WelcheKatalogartikelNichArchiviert.TrimEnd(',')), Sprachtools.S_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Wenn dieser Artikel gesperrt ist, bedeutet das dass
        /// entweder der EK oder der VK im Artikelstamm gesperrt ist.
        /// </summary>
        public bool ArtikelSperre
        {
            // The non-short-circuit OR evaluates both flags.
            get { return artikelsperreEK | artikelsperreVK; }
        }

        /// <summary>
        /// Das Pendant vom Datenstand
        /// </summary>
        public bool ArtikelSperreDB
        {
            get
            {
                using (DataReaderEx dr = dbConn.getResultReaderEx("SELECT bArtikelsperreEK,bArtikelsperreVK FROM basisartikel WHERE BasisArtikelID=" + artikelID))
                {
                    if (!dr.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der von Ihnen gesuchte Basisartikel existiert nicht."));
                    }
                    else
                    {
                        artikelsperreEK = dr.GetBoolean(0) || dr.GetBoolean(1);
                    }
                }
                return artikelsperreEK;
            }
        }

        /// <summary>
        /// Artikelsperre Einkauf
        /// </summary>
        public bool ArtikelSperreEK
        {
            get { return artikelsperreEK; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Artikelsperre EK", artikelsperreEK, value);
                artikelsperreEK = value;
            }
        }

        /// <summary>
        /// Das Pendant vom Datenstand.
        /// </summary>
        public bool ArtikelSperreEK_DB
        {
            get
            {
                using (DataReaderEx dr = dbConn.getResultReaderEx("SELECT bArtikelsperreEK FROM basisartikel WHERE BasisArtikelID=" + artikelID))
                {
                    if (!dr.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der von Ihnen gesuchte Basisartikel existiert nicht."));
                    }
                    else
                    {
                        // Overwrites the in-memory flag with the database value, so an unsaved
                        // change to it is lost.
                        artikelsperreEK = dr.GetBoolean("bArtikelsperreEK");
                    }
                }
                return artikelsperreEK;
            }
        }

        /// <summary>
        /// Artikelsperre Verkauf
        /// </summary>
        public bool ArtikelSperreVK
        {
            get { return artikelsperreVK; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Artikelsperre VK", artikelsperreVK, value);
                artikelsperreVK = value;
            }
        }

        /// <summary>
        /// Das Pendant vom Datenstand
        /// </summary>
        public bool ArtikelSperreVK_DB
        {
            get
            {
                using (DataReaderEx dr = dbConn.getResultReaderEx("SELECT bArtikelsperreVK FROM basisartikel WHERE BasisArtikelID=" + artikelID))
                {
                    if (!dr.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Der von Ihnen gesuchte Basisartikel existiert nicht."));
                    }
                    else
                    {
                        // Refreshes the VK lock from the database the same way.
                        artikelsperreVK = dr.GetBoolean("bArtikelsperreVK");
                    }
                }
                return artikelsperreVK;
            }
        }

        /// <summary>
        /// Die Änderungssperre, wenn gesetzt kann dieser Datensatz nicht mehr verändert werden.
        /// </summary>
        public bool Änderungssperre
        {
            get { return änderungssperre; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Änderungssperre", änderungssperre, value);
                änderungssperre = value;
            }
        }

        public bool Lebenslauf
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Die Löschmarke des Datensatzes
        /// </summary>
        public bool Löschmarke
        {
            get { return löschmarke; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Löschmarke", löschmarke, value);
                löschmarke = value;
            }
        }

        /// <summary>
        /// Die Löschsperre des Datensatzes
        /// </summary>
        public bool Löschsperre
        {
            get { return löschsperre; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Löschsperre", löschsperre, value);
                löschsperre = value;
            }
        }

        /// <summary>
        /// Der vom Benutzer eingestellt Datum der letzten Versionsänderung.
        /// </summary>
        public ZephirDate VersionVon
        {
            get { return versionVon; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Datum Versionsänderung", versionVon, value);
                versionVon = value;
            }
        }

        /// <summary>
        /// Zeichnungsnummer.
        /// </summary>
        public string Zeichnungsnummer
        {
            get { return zeichnungsnummer; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Zeichnungsnummer", zeichnungsnummer, value);
                zeichnungsnummer = value;
            }
        }

        /// <summary>
        /// Artikelversion
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                if (varianten != null && varianten.Count > 0)
                    this.DefaultVariante.History.OnUpdateValue("Version", version, value);
                version = value;
            }
        }

        /// <summary>
        /// Der Datensatz wurde gelöscht.
        /// </summary>
        [ZephirNonSerialisable]
        public bool Deleted
        {
            get { return deleted; }
        }

        /// <summary>
        /// Mit IsNew wird abgefragt, ob der Datensatz neu angelegt wurde und noch nicht gespeichert wurde.
        /// </summary>
        [ZephirNonSerialisable]
        public bool IsNew
        {
            get { return isnew; }
        }

        /// <summary>
        /// Diese Funktion gibt true zurück, falls dieser Datensatz im Editiermodus ist, ansonsten false.
        /// </summary>
        [ZephirNonSerialisable]
        public bool Editiermodus
        {
            // Without a locker the record is never in edit mode.
            get { return (rowLocker == null) ? false : rowLocker.Editiermodus; }
        }

        /// <summary>
        /// Diese Funktion fragt den Datenbankserver ob der Datensatz im Bearbeiten-Modus geöffnet werden kann.
        /// Dies muss immer vor dem Editieren geschehen. Ist der Datensatz bereits von anderen Benutzern im Bearbeiten-
        /// Modus geöffnet wird ein entsprechendter Rückgabewert gesetzt.
        /// </summary>
        /// <returns></returns>
        public bool QueryEditmode()
        {
            try
            {
                // After a successful lock, the row and every variant are reloaded, which discards
                // unsaved in-memory changes. Returns false without reloading when the lock is
                // refused.
                if (rowLocker.QueryEditmode())
                {
                    Load(artikelID, false);
                    foreach (Variante var in Varianten)
                    {
                        var.Load(true);
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (EditmodeFailedException ex)
            {
                // A lock held by another user becomes an ApplicationException that names that
                // user.
                throw new ApplicationException(
                    Sprachtools.Translate("Der Artikel kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird",
                                          ex.User.VollName));
            }
        }

        /// <summary>
        /// Mit dieser Funktion wird der Bearbeiten-Modus verlassen.
        /// Damit ist es möglich, dass jeder andere Benutzer nun in den Bearbeiten-Modus wechseln kann.
        /// </summary>
        public void LeaveEditmode()
        {
            // Does nothing when no locker exists.
            if (rowLocker != null)
                rowLocker.LeaveEditmode();
        }

        private DataRowLocker CreateDataRowLocker()
        {
            // A locker without a version hash, used for rows that were just inserted.
            return new DataRowLocker(User, "basisartikel", "BasisartikelID", artikelID);
        }

        private DataRowLocker CreateDataRowLocker(ulong VersionHash)
        {
            return new DataRowLocker(User, "basisartikel", "BasisartikelID", artikelID, VersionHash);
        }

        /// <summary>
        /// Gibt die Artikelnummer der Standardvariante zurück.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Needs a default variant, like DefaultLager.
            return DefaultVariante.Artikelnummer;
        }

        /// <summary>
        /// Kommagetrennte Liste der IDs aller Varianten.
        /// </summary>
        public string VariantenIDs
        {
            get
            {
                // The IDs are joined with commas. For example, variants 12 and 15 give "12,15",
                // and no variants give an empty string.
                string temp = "";
                foreach (Variante var in Varianten)
                {
                    temp += var.ID.ToString() + ",";
                }
                return temp.TrimEnd(',');
            }
        }

        /// <summary>
        /// Löscht diesen Datensatz in der Datenbank.
        /// </summary>
        public void Delete()
        {
            // Deletes without the supplier catalogue dialog.
            Delete(false);
        }

        /// <summary>
        /// Löscht diesen Datensatz in der Datenbank. Wenn QueryLieferantenkatalog=TRUE wird abgefragt, wie mit den zugehörigen Lieferantenkatalogartikeln verfahren werden soll.
        /// </summary>
        public void Delete(bool QueryLieferantenkatalog)
        {
            #region Rollepermission für den Artikel
            // A missing right shows a message and returns, as in the static Delete.
            try
            {
                User.Current.RollePermissionEx(Rolle.WaWi_Lager_Artikel, RolleAccess.Delete);
            }
            catch (SecurityException)
            {
                VerweisManager.SendMessage(Sprachtools.Translate("Keine Berechtigung zum Löschen dieses Artikels."));
                return;
            }
            #endregion

            if (Deleted)
            {
                throw new ApplicationException(Sprachtools.Translate("Artikel bereits gelöscht."));
            }

            List<int> varIDsFürFLCheck = new List<int>();
            List<int> varIDsFürFLRabattCheck = new List<int>();
            if (QueryLieferantenkatalog)
            {
                (List<int> varIDsFürFLCheck, List<int> varIDsFürFLRabattCheck)? varInfosFürLöschung = Daten.Wawi.VerweisManager.Instanz.ShowLieferantenartikelMitStammartikelLöschenDlg(this.varianten, true);
                // A null result means the dialog was cancelled, and nothing is deleted.
                if (varInfosFürLöschung == null)
                    return;

                varIDsFürFLCheck = varInfosFürLöschung.Value.Item1;
                varIDsFürFLRabattCheck = varInfosFürLöschung.Value.Item2;
            }

            // The article is locked before the transaction starts, so a lock failure throws before
            // anything changes.
            QueryEditmode();

            try
            {
                // Tells the Varianten getter not to create a replacement variant while the list
                // empties.
                deleting = true;
                dbConn.BeginTransaction_OBSOLETE();

                //zuerst inventurvariante
                if (!string.IsNullOrEmpty(VariantenIDs))
                {
                    // Inventory rows keep their data but lose the variant reference.
                    string sql = "UPDATE inventurvariante SET variantenid = NULL WHERE variantenid IN (" + VariantenIDs + ")";
                    dbConn.nonquery(sql);
                }

                //dann Lieferantenkatalog
                if (varIDsFürFLCheck.Count > 0)
                    Lieferantenkatalog.Lieferantenkatalog.SetStammartikelNull(varIDsFürFLCheck, Varianten);

                if (varIDsFürFLRabattCheck.Count > 0)
                    Lieferantenkatalog.Lieferantenkatalog.SichereFLRabatteVormLöschen(varIDsFürFLRabattCheck, Varianten);

                //und dann alles weitere.
                Basisartikel.Delete(artikelID);
                // The loop ends only because each Variante.Delete takes its entry out of the
                // collection. Without a licence, the deleting flag stops Varianten from creating a
                // new default variant once the count reaches zero.
                while (this.Varianten.Count>0)
                {
                    this.Varianten[0].Delete();
                }

                dbConn.Commit_OBSOLETE();
                // Marks the object deleted and clears the change flags, but only after the commit.
                deleted = true;
                modified = false;
                bEkFaktorBezugGeändert = false;
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                dbConn.Rollback_OBSOLETE();
                throw;
            }
            finally
            {
                // Cleared in every case so that the Varianten getter works normally again.
                deleting = false;
            }
        }

        public decimal EkEinheitZuVkEinheit(decimal Menge)
        {
            // For example, 3 EK units with a calculation factor of 12 give 36 VK units.
            return Menge * FaktorEkZuLagerZurBerechnung;
        }

        /// <summary>
        /// Setzt die EkpSchema abhängig vom Artikeltyp.
        /// </summary>
        private void EkpSchemasetzen()
        {
            // Keeps production costs as a price scheme only for production articles.
            if (ArtikelTyp != ArtikelTyp.Produktionsartikel && ekpSchema == EkpSchema.ImmerHerstellungskosten)
            {
                ekpSchema = EkpSchema.EkpManuell;
            }
        }

        private int ÜbernahmeLager(int VarianteID, int BasisartikelID)
        {
            int LagerplatzID = 0;
            // Replaces the instance connection with the current one.
            dbConn = DbConnection.Current;
            try
            {
                // Reads the stock limits of the given article's default storage place for the
                // default variant. Only the first row is copied.
                string cmd =
                    "SELECT l.LagerplatzID,l.fpMinbestand,l.fpMaxbestand,l.fpNormbestand FROM basisartikel b JOIN varianten v " +
                    "ON b.BasisartikelID=v.BasisartikelID JOIN lagervariante l ON v.VariantenID=l.VariantenID " +
                    "AND l.LagerplatzID = v.DefaultLagerplatzID  WHERE b.BasisartikelID=" + BasisartikelID;
                using (DataReaderEx dr = dbConn.getResultReaderEx(cmd))
                {
                    if (dr.Read())
                    {
                        LagerplatzID = dr.GetInt32("LagerplatzID");
                        dbConn.InsertValues("lagervariante", new Parameter("VariantenID", VarianteID), new Parameter("LagerplatzID", LagerplatzID), new Parameter("fpMinbestand", dr.GetDecimal("fpMinbestand")), new Parameter("fpMaxbestand", dr.GetDecimal("fpMaxbestand")), new Parameter("fpNormbestand", dr.GetDecimal("fpNormbestand")));
                    }
                }
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                throw;
            }
            return LagerplatzID;
        }

        public decimal PpsEinheitZuEkEinheit(decimal Menge)
        {
            // Divides by both factors. For example, 20000 PPS units with a stock-to-PPS factor of
            // 1000 and an EK factor of 10 give 2 EK units.
            return Menge / (faktorLagerZuPPS * FaktorEkZuLagerZurBerechnung);
        }

        public decimal PpsEinheitZuVkEinheit(decimal Menge)
        {
            // For example, 2500 PPS units with a factor of 1000 give 2.5 VK units.
            return Menge / FaktorLagerZuPPS;
        }

        public decimal VkEinheitZuPpsEinheit(decimal Menge)
        {
            return Menge * FaktorLagerZuPPS;
        }

        public decimal[] VKPreisNeuKalkFürProdArtikel(decimal Menge, int Preislistenindex, long Belegnr,
                                                      ref bool Durchgeführt, Kalkulationsschema Schema)
        {
            decimal[] retval = new decimal[2];
            // Not a production article: returns null and leaves Durchgeführt unchanged.
            if (artikelTyp != ArtikelTyp.Produktionsartikel)
                return null;
            try
            {
                // Gets the costs from the PPS module through reflection. Null from it means no
                // price is calculated.
                Fertigungskosten frg = (Fertigungskosten)ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Produktionsartikel.Produktionsartikel", "VerkaufsPreisKalkulation", new object[] { this, Menge });
                if (frg == null)
                    return null;

                if (Schema == null)
                {
                    VerweisManager.SendMessage(
                        Sprachtools.Translate(
                        "Weder im Artikel noch in der Lagereinrichtung ist ein Kalkulationsschema für die Produktion hinterlegt."),
                        Sprachtools.Translate("Kalkulation fehlgeschlagen"));
                    return null;
                }

                // Loads the sales graduated prices through a fresh variant object for the default
                // variant's ID.
                RabattCollection Staffelpreise = RabattCollection.VerkaufArtikelStaffelpreise(new Variante(this, DefaultVariante.ID));

                Rabatt Erster = null;
                // The loop keeps the last discount whose price source is neither 0 nor -1, and
                // that one is deleted before the new price is added.
                foreach (Rabatt Rab in Staffelpreise.Rabatte)
                {
                    if (Rab.PreisQuelle != 0L && Rab.PreisQuelle != -1L)
                        Erster = Rab;
                }
                Erster?.Delete();
                // The minimum quantity is converted from PPS to VK units and rounded to two
                // places. For example, 2500 with a factor of 1000 gives 2.50.
                decimal m = FMath.Round(PpsEinheitZuVkEinheit(frg.MengeAb), 2);
                Rabatt rab = new Rabatt(Staffelpreise);
                rab.Menge = m;
                rab.PreisQuelle = Belegnr;
                rab.DateVon = new ZephirDate(DateTime.Now);
                // Copies one scheme value for each price list slot, so Schema.Werte must have at
                // least as many entries as the price list.
                decimal[] Werte = new decimal[rab.Preisliste.Length];
                for (int i = 0; i < rab.Preisliste.Length; ++i)
                    Werte[i] = Schema.Werte[i];
                // Cost price times factor. For example, 4.20 × 10 gives 42.00 as the EK price.
                decimal EKPreis = frg.Selbstkostenpreis * frg.Faktor;
                Schema.KalkulationsArt.Anwenden(this, Werte, EKPreis, rab.Preisliste, SelbstkostenpreisQuelle.Herstellkosten).CopyTo(rab.Preisliste, 0);
                rab.KalkulationsschemaID = Schema.ID;
                rab.Save();
                retval[0] = frg.Selbstkostenpreis * frg.Faktor;

                // Returns the EK price and the price at the requested index. Any exception in the
                // try is reported and turned into null.
                retval[1] = rab.Preisliste[Preislistenindex];
                Durchgeführt = true;
                return retval;
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                return null;
            }
        }

        private void VoreinstellungenÜbertragen(Variante Voreinstellungen, Variante NeueVariante)
        {
            // Copies the presets into the new variant, including the variant ID.
            NeueVariante.Artikelnummer = Voreinstellungen.Artikelnummer;
            NeueVariante.Bezeichnung = Voreinstellungen.Bezeichnung;
            NeueVariante.Tendenz = Voreinstellungen.Tendenz;
            NeueVariante.DateLetzterEKP = Voreinstellungen.DateLetzterEKP;
            NeueVariante.DateSchema = Voreinstellungen.DateSchema;
            NeueVariante.Inventurwert = Voreinstellungen.Inventurwert;
            NeueVariante.DateLetzterEKP = Voreinstellungen.DateLetzterEKP;
            NeueVariante.SetVariantenID(Voreinstellungen.VariantenID);
        }

        internal void AddVariante(Variante Artikel)
        {
            // On first use, the list is built from the database in ID order, reusing the passed
            // object for its own ID and constructing the others.
            if (varianten == null)
            {
                varianten = new VariantenCollection();
                foreach (string i in dbConn.getSingleColumn("SELECT DISTINCT VariantenID FROM varianten WHERE BasisArtikelID=" + artikelID + " ORDER BY VariantenID ASC"))
                {
                    int j = int.Parse(i);
                    if (j == Artikel.ID)
                    {
                        varianten.Add(Artikel);
                    }
                    else
                    {
                        new Variante(this, j);
                    }
                }
            }
            // Contains prevents the same object from being added twice.
            if (!varianten.Contains(Artikel))
                varianten.Add(Artikel);

        }

        internal void ResetModified()
        {
            modified = false;
        }

        /// <summary>
        /// Setzt ohne extra SaveMethodenaufruf einen BasisArtikel als Geändert.
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Mit diesem Flag wird abgefragt, ob der Datensatz seit dem letzten Speichern verändert wurde.
        /// </summary>
        [ZephirNonSerialisable]
        public bool Modified { get { return modified; } }

        /// <summary>
        /// Diese Funktion speichert den Status von diesem Datensatz in der Datenbank.
        /// In einer Transaktion werden auch Beschreibungen, Bild, Optionen und Varianten mit gespeichert.
        /// </summary>
        public void Save()
        {
            // Saving requires the lock from QueryEditmode.
            if (!Editiermodus)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Artikel kann nicht gespeichert werden da er nicht im Bearbeitungsmodus ist."));
            }
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // The texts are saved first, in the same transaction as the row that refers to
                // them.
                LangBeschreibung.Save();
                KurzBeschreibung.Save();
                // The change date uses the database server's time.
                ÄnderungsDatum = new ZephirDate(dbConn.GetDateTime(false));

                // Every editable column is written. Lohnminuten goes in as tenths, so 12.5 becomes
                // 125.
                dbConn.UpdateValues("basisartikel", "BasisArtikelID=" + artikelID,
                                    new Parameter("eBruttoNetto", bruttoNetto),
                                    new Parameter("aMatchCode", matchcode), new Parameter("eArtikelTyp", artikelTyp),
                                    new Parameter("DefaultHerstellerID", Hersteller),
                                    new Parameter("DefaultLieferantID", Lieferant),
                                    new Parameter("dateVersionVon", versionVon),
                                    new Parameter("aversion", version),
                                    new Parameter("aZeichnungsnummer", zeichnungsnummer),
                                    new Parameter("kurzBeschrID", KurzBeschreibung),
                                    new Parameter("langBeschrID", LangBeschreibung),
                                    new Parameter("kostenkontoID", Kostenkonto),
                                    new Parameter("ErloeskontoID", Erlöskonto),
                            new Parameter("SammelkontoEK", DbTools.NullSafeID(SammelkontoEK.ID)),
                            new Parameter("SammelkontoVK", DbTools.NullSafeID(SammelkontoVK.ID)),
                            new Parameter("stSchlEkID", SteuerschlüsselEK),
                            new Parameter("stSchlVkID", SteuerschlüsselVK),
                            new Parameter("QStGewinnNatPersID", DbConnection.NullsafeInt(qStGewinnNatPersonID)),
                            new Parameter("QStGewinnJurPersID", DbConnection.NullsafeInt(qSTGewinnJurPersonID)),
                            new Parameter("stSchlEkID", SteuerschlüsselEK), new Parameter("stSchlVkID", SteuerschlüsselVK),
                            new Parameter("KostenstelleID", Kostenstelle), new Parameter("KostentraegerID", Kostenträger),
                            new Parameter("eSerienNrVerw", serienNrVerw),
                            new Parameter("eChargenNrVerw", chargenNrVerw),
                            new Parameter("eZeichnungsNrVerw", zeichnungsNrVerw),
                            new Parameter("bLoeschmarke", löschmarke), new Parameter("bLoeschsperre", löschsperre),
                            new Parameter("bMLFuehrung", mlführung), new Parameter("bMHD", mhd),
                            new Parameter("bAendersperre", änderungssperre), new Parameter("bArchiv", bArchiv),
                            new Parameter("bLebenslauf", Lebenslauf), new Parameter("bBestandfuehrung", bestandführung),
                            new Parameter("bLagerplatzfuehrung", lagerplatzführung),
                            new Parameter("bVerkaufKonsignation", verkaufkonsignation),
                            new Parameter("bEinkaufKonsignation", einkaufkonsignation),
                            new Parameter("bNegativbestandwarnung", negativbestandwarnung),
                            new Parameter("bNegativbestandZulassen", negativbestandzulassen),
                            new Parameter("bVerfuegtbestandueberschreitenZulassen", verfügtbestandüberschreitenzulassen),
                            new Parameter("eEKPSchema", ekpSchema), new Parameter("EkFaktorID", ekf.ID),
                            new Parameter("eEkEinheitModus", ekEinheit.Modus), new Parameter("fpVKMenge", VKMenge),
                            new Parameter("VkEinheitID", vkEinheit.ID), new Parameter("eVkEinheitModus", vkEinheit.Modus),
                            new Parameter("deziLohnminuten", Convert.ToInt32(lohnminuten * 10)),
                            new Parameter("bArtikelSperreEK", artikelsperreEK),
                            new Parameter("bArtikelSperreVK", artikelsperreVK), new Parameter("bProvision", provision),
                            new Parameter("bROHS", rohs), new Parameter("bSkonto", skonto),
                            new Parameter("bPositionsRabatt", positionsrabatt),
                            new Parameter("bKondition", konditionenVerwenden), new Parameter("aFakturahinweis", fakturahinweis),
                            new Parameter("garantieEK", garantieek), new Parameter("garantieVK", garantievk),
                            new Parameter("bDruckUnterdruecken", druckUnterdrücken),
                            new Parameter("PPSEinheitID", ppsEinheit), new Parameter("fpFaktorVKzuPPS", FaktorLagerZuPPS),
                            new Parameter("bFaktorPPSzuVK", bFaktorPPSzuVK),
                            new Parameter("IntraLandID", DbConnection.NullsafeInt(intralandid)),
                            new Parameter("IntraRegionID", DbConnection.NullsafeInt(intraregionid)),
                            new Parameter("aWarenNr", warennummer),
                                    new Parameter("aLetztesKalkulationsschema", letztesKalkulationsschema),
                            new Parameter("aLetztesKalkulationsschemaHerstellkosten", letztesKalkulationsschemaHerstellkosten),
                            new Parameter("aLetztesKalkulationsschemaEinkaufsstaffeln", letztesKalkulationsschemaEinkaufsstaffeln),
                            new Parameter("aBauform", bauform), new Parameter("dateGeaendert", ÄnderungsDatum),
                            new Parameter("bKalksperre", kalkulationssperre), new Parameter("bWebshop", webshop),
                            new Parameter("aInfofeld", Infofeld),
                            new Parameter("bKeinePreiseSpeichernVK", keinePreisespeichernVK)
                                    );

                // The locker is updated after the row update, in the same transaction.
                rowLocker.Modify();
                if (image != null) image.Save();
                // Options and variants are saved after the row. A failure in any step rolls back
                // the whole save and leaves the modified flag set.
                OptionenSpeichern();
                VariantenSpeichern();
                dbConn.Commit_OBSOLETE();
                // The flags are reset only after a successful commit.
                modified = false;
                isnew = false;
                bEkFaktorBezugGeändert = false;
            }
            catch (Exception ex)
            {
                VerweisManager.SendException(ex);
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Diese Funktion setzt alle bisherigen Inhalte zurück, falls dieser Datensatz neu angelegt wurde,
        /// wird dieser gelöscht.
        /// </summary>
        public void Discard()
        {
            // A new record is deleted through Delete(), so it also needs the delete right. An
            // existing record only has its flags reset; its fields are not reloaded.
            if (isnew == true)
            {
                this.Delete();
            }
            modified = false;
            bEkFaktorBezugGeändert = false;
        }

        private void VariantenSpeichern()
        {
            // Loads the variants if needed, then saves each one.
            foreach (Variante var in this.Varianten)
            {
                var.Save();
            }

        }

        /// <summary>
        /// Überträgt das Cache-Kennzeichen für den EKP auf alle Varianten.
        /// </summary>
        public bool CacheEKP
        {
            get
            {
                // Reads the default variant's value as the article's value.
                return DefaultVariante.CacheEKP;
            }
            set
            {
                // Loads the variants if needed and sets the flag on each one.
                foreach (Variante v in this.Varianten)
                    v.CacheEKP = value;
            }
        }

        private void CopyArtikeloptionen(Basisartikel CopyValue)
        {
            #region Artikeloptionen dupilzieren

            // The capacity matches the source's option count.
            optionen = new SortedList<int, ArtikelOption2>(CopyValue.Optionen.Count);

            if (  CopyValue.Optionen.Count > 0)
            {
                foreach (KeyValuePair<int, ArtikelOption2> item in CopyValue.Optionen)
                {
                    // Each option keeps its key and is cloned with this article as its owner.
                    optionen.Add(  item.Key, new ArtikelOption2( this, item.Value ) );
                }
            }
            #endregion

        }

        private void CopyVarianten(Basisartikel CopyValue, bool AuchRabatteKopieren)
        {
            if ( this.varianten == null)
                this.varianten = new VariantenCollection();

            // The default variant is copied first so that it stays at index 0; the others follow
            // in source order.
            this.varianten.Add(new Variante(CopyValue.DefaultVariante, this,AuchRabatteKopieren ));
            if (CopyValue.Varianten.Count > 1)
                for (int i = 1; i < CopyValue.Varianten.Count; i++)
                    this.varianten.Add(new Variante(CopyValue.Varianten[i], this, AuchRabatteKopieren));
        }

        private void QuellenSteuerschlüsselGwStkopieren(FiBuParameter FibuParam)
        {
            // Runs only when FiBu allows withholding tax and a load has requested the copy. The
            // flag is cleared first, so repeated calls do nothing.
            if (FibuParam.Quellensteuermöglich && quellensteuerkopieren)
            {
                quellensteuerkopieren = false;

                if (qStSchlüsselListe != null)
                {
                    foreach (Steuerschlüssel qStSchlüssel in qStSchlüsselListe)
                    {
                        // Assigns each key from the list to the current artikelID.
                        Steuerschlüssel.ArtikelzuordnungSpeichern(qStSchlüssel.ID, artikelID);
                    }
                }
            }
        }
    }
}
