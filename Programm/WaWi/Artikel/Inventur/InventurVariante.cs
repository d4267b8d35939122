/*
 * Holds one line of a stock count: an article variant at a storage place, with expected (Soll) and
 * counted (Ist) quantity and value, optional serial, batch and drawing numbers, and an optional
 * customer. Constructors build a line from a storage object, from a stock record, as a copy, or by
 * reloading a row. ErmittleWertbasis prices the line by the inventory's Wertbasis,
 * ErmittleLagerdaten or ErmittleLagerdaten2 fill the location fields, and Insert writes the row.
 * Setters raise a modified flag that Insert clears. When a count is booked, AktualisiereLEO or
 * LagerbestandAktualisieren turns Soll minus Ist into a removal or an addition through
 * Lagerverwaltung.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Daten;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;

using Parameter = DatabaseLibrary.Parameter;
using System.Diagnostics;
using DatabaseLibrary;

namespace WaWi.Artikel.Inventur {
    /// <summary>
    /// Artikelvariante einer Inventur
    /// </summary>
    public class InventurVariante {
        /// <summary>
        /// Shared by all instances in the process: the customer consignment default place, loaded
        /// on first use of Kundenkonsignationslagerplatz and reused after that.
        /// </summary>
        private static LagerPlatz kundenkonsignationslagerplatz;
        /// <summary>
        /// Same caching, for the customer beistell default place behind Kundenbeistelllagerplatz.
        /// </summary>
        private static LagerPlatz kundenbeistelllagerplatz;

        private ZephirEinrichtung zephireinrichtung;
        private WaWiEinrichtung wawiEinrichtung;

        /// <summary>
        /// Units per price. It starts at 1 and is replaced by the base article's fpVkMenge whenever
        /// getData, GetLetzterEKP, GenerateInvVar or the NiederstwertPrinzip branch reads it; the
        /// manual EKP is scaled by it.
        /// </summary>
        private decimal preisPro = 1;

        private DbConnection dbConn;

        public User user;

        public Inventur aktInventur;
        public PosFehlmengenauswahl PosFehlmengenauswahl;

        private LagerBereich lagerbereich;

        private Variante artikel;
        /// <summary>
        /// Per-process sequence number from the private constructor: the first object gets 1, the
        /// next 2, and so on, independent of the database ID.
        /// </summary>
        public readonly int uid;

        private LagerPlatz lagerplatz;
        public bool ChargennrVerw;
        /// <summary>
        /// Set by GetLetzterEKP when it finds a priced purchase order position; in the
        /// NiederstwertPrinzip comparison it lets a last EKP of zero still count.
        /// </summary>
        private bool existierenBelege = false;
        public bool gelöscht = false;
        public bool geändert = false;
        private bool kundegeändert = false;
        /// <summary>
        /// Raised by most setters; only a successful Insert clears it.
        /// </summary>
        private bool modified;

        public bool NegativbestandPrüfen;
        public bool SeriennrVerw;
        public bool ZeichnungsnrInventurPflicht;
        public bool ZeichnungsnrVerw;
        private decimal istMenge = decimal.Zero;

        private decimal istWert = decimal.Zero;
        /// <summary>
        /// ID of the linked storage object (LagerEinzelobjekt). It is -1 until a constructor sets
        /// it and 0 when there is none; stock additions replace it with the ID that Ein_lagern
        /// returns.
        /// </summary>
        public int leoID = -1;
        private decimal sollMenge = decimal.Zero;
        private decimal sollWert = decimal.Zero;
        /// <summary>
        /// Counter behind uid, shared by all instances. It is advanced with Interlocked.Increment,
        /// which returns the new value, so objects built on parallel threads still get distinct
        /// numbers.
        /// </summary>
        private static int cnt;
        private int inventurID = 0;
        private int inventurVarianteID = 0;
        private int kundenID = 0;
        private int lagerBereichID = 0;

        private int lagerOrtID = 0;
        private int lagerPlatzID = 0;
        private int lagerPlatzNummer = 0;
        private int variantenID = 0;
        /// <summary>
        /// Count list ID; -1 means no list. Insert writes NULL for any value of 0 or below.
        /// </summary>
        private int zähllisteID = -1;

        private string chargennummer = "";
        private string herstellernummer = "";
        private string kommentar = "";
        private string kundenBezeichnung = "";

        private string lagerBereichBezeichnung = "";
        private string lagerBereichNummer = "";

        private string lagerOrtBezeichnung = "";
        private string lagerOrtNummer = "";
        private string lagerPlatzBezeichnung = "";
        private string seriennummer = "";
        private string varBezeichnung = "";
        private string varBezeichnung2 = "";
        private string variantenNummer = "";
        public string VKEinheit;
        private string zeichnungsnummer = "";
        private string zeichnungsnummerArtikel = "";

        /// <summary>
        /// Leerer Konstruktor
        /// </summary>
        private InventurVariante() {
            // Einrichtungen laden
            zephireinrichtung = ZephirEinrichtung.GetEinrichtung();
            // Both settings objects are fetched for every instance: zephireinrichtung supplies
            // EinzelpreiseNKS for rounding prices, and wawiEinrichtung supplies the storage
            // strategy passed to Ein_lagern.
            wawiEinrichtung = WaWiEinrichtung.GetEinrichtung();
            uid = Interlocked.Increment(ref cnt);
        }

        /// <summary>
        /// Bare object used by GenerateInvVar, which then fills the fields straight from a reader;
        /// only the user and its connection are set here.
        /// </summary>
        public InventurVariante(User User) : this() {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        /// <summary>
        /// Copy that resets batch and drawing numbers instead of taking them over; the copying
        /// rules are those of the four-argument copy constructor.
        /// </summary>
        public InventurVariante(InventurVariante IV, bool Lagerplatzprüfung) : this(IV, false, false, Lagerplatzprüfung) { }

        /// <summary>
        /// Konstruktor für die Inventurvariante aus einen Lagereinzelobjekt
        /// </summary>
        /// <param name="AktInventur">die Inventur</param>
        /// <param name="Leo">das Lagereinzelobjekt</param>
        public InventurVariante(Inventur AktInventur, LagerEinzelobjekt Leo) : this() {
            user = AktInventur.user;
            inventurID = AktInventur.InventurID;
            variantenID = Leo.VariantenID;

            // A consignment customer is taken only when the object lies on the customer
            // consignment default place. Otherwise a beistell customer wins if one is present;
            // with neither, kundenID stays 0 and the name stays empty.
            if (Leo.Verkaufskonsignationskunde != null && Kundenkonsignationslagerplatz.ID == Leo.LagerplatzID) {
                kundenID = Leo.VerkaufskonsignationskundeID;
                kundenBezeichnung = Leo.Verkaufskonsignationskunde.FirmBez1;
            } else if (Leo.BeistellKunde != null) {
                kundenID = Leo.BeistellKunde.ID;
                kundenBezeichnung = Leo.BeistellKunde.FirmBez1;
            }
            // The counted quantity starts equal to the object's quantity, so an untouched line
            // books no difference.
            SollMenge = Leo.Menge;
            IstMenge = SollMenge;

            lagerPlatzID = Leo.LagerplatzID;
            Seriennummer = Leo.Serial;
            Chargennummer = Leo.Charge;
            Zeichnungsnummer = Leo.Zeichnungsnummer;
            leoID = Leo.ID;
            aktInventur = AktInventur;
            // Order matters: this constructor never sets dbConn itself. ErmittleWertbasis and
            // ErmittleLagerdaten assign it from the user, and Insert below depends on that.
            ErmittleWertbasis(true);
            ErmittleLagerdaten();
            // The row is written without opening its own transaction.
            Insert(false);
        }

        /// <summary>
        /// Konstruktor für die Inventurvariante des Artikels
        /// </summary>
        public InventurVariante(Inventur AktInventur, int VariantenID, int LagerVarianteID) : this() {
            user = AktInventur.user;
            aktInventur = AktInventur;
            inventurID = aktInventur.InventurID;
            variantenID = VariantenID;
            leoID = 0;
            lagerOrtNummer = "";
            lagerOrtBezeichnung = "";
            lagerBereichNummer = "";
            lagerBereichBezeichnung = "";
            lagerPlatzBezeichnung = "";
            // ErmittleWertbasis(true) must run first, because its getData call sets SeriennrVerw,
            // ChargennrVerw and ZeichnungsnrVerw, which the checks below read.
            ErmittleWertbasis(true);
            // ErmittleLagerdaten2 sets sollMenge from the stock record's fpBestand or from the
            // fallback place, so IstMenge can only be copied afterwards.
            ErmittleLagerdaten2(LagerVarianteID);
            IstMenge = SollMenge;
            // For each kind of number the article tracks, the line starts with
            // Inventur.LeerObjektBezeichnung instead of an empty string.
            if (SeriennrVerw) {
                seriennummer = Inventur.LeerObjektBezeichnung;
            }
            if (ChargennrVerw) {
                chargennummer = Inventur.LeerObjektBezeichnung;
            }
            if (ZeichnungsnrVerw) {
                zeichnungsnummer = Inventur.LeerObjektBezeichnung;
            }
            Insert(false);
        }

        public InventurVariante(InventurVariante IV, bool ChargennummerKopieren, bool ZeichnungsnummerKopieren,
            bool Lagerplatzprüfung) : this() {
            dbConn = IV.dbConn;
            user = IV.user;
            inventurID = IV.InventurID;
            aktInventur = IV.aktInventur;
            // The copy carries the source's inventurVarianteID, so Save on the copy updates that
            // row instead of inserting a new one.
            inventurVarianteID = IV.InventurVarianteID;
            variantenID = IV.VariantenID;
            kundenID = IV.kundenID;
            kundenBezeichnung = IV.kundenBezeichnung;
            zähllisteID = IV.ZähllisteID;
            lagerOrtID = IV.LagerOrtID;
            lagerBereichID = IV.LagerBereichID;
            // With Lagerplatzprüfung, the place number, ID and name come from the default place of
            // the source's storage area, while site and area stay the source's. For example, a
            // source on place 7 in an area whose default place is 1 yields a copy on place 1.
            lagerPlatzNummer = Lagerplatzprüfung ? IV.Lagerbereich.DefaultLagerPlatz.Nummer : IV.LagerplatzNummer;
            lagerPlatzID = Lagerplatzprüfung ? IV.Lagerbereich.DefaultLagerPlatz.ID : IV.LagerplatzID;
            sollWert = IV.SollWert;
            istWert = IV.IstWert;
            sollMenge = IV.SollMenge;
            istMenge = IV.IstMenge;
            kommentar = IV.Kommentar;
            varBezeichnung = IV.VarBezeichnung;
            varBezeichnung2 = IV.VarBezeichnung2;
            lagerOrtNummer = IV.LagerOrtNummer;
            lagerOrtBezeichnung = IV.LagerOrtBezeichnung;
            lagerBereichNummer = IV.LagerBereichNummer;
            lagerBereichBezeichnung = IV.LagerBereichBezeichnung;
            lagerPlatzBezeichnung = Lagerplatzprüfung ? IV.Lagerbereich.DefaultLagerPlatz.Bezeichnung : IV.lagerPlatzBezeichnung;
            variantenNummer = IV.VariantenNummer;
            herstellernummer = IV.Herstellernummer;
            zeichnungsnummerArtikel = IV.ZeichnungsnummerArtikel;
            // The serial number is never copied. It is reset to the placeholder when the article's
            // setting, read fresh from the database, is LagerPlusVerkauf, and to empty otherwise.
            if (SerienNrVerw(user, VariantenID) == WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf) {
                seriennummer = Inventur.LeerObjektBezeichnung;
            } else {
                seriennummer = "";
            }
            // The batch number is copied on request; otherwise it is reset the same way as the
            // serial number.
            if (ChargennummerKopieren) {
                chargennummer = IV.chargennummer;
            } else {
                if (ChargenNrVerw(user, VariantenID) == WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf) {
                    chargennummer = Inventur.LeerObjektBezeichnung;
                } else {
                    chargennummer = "";
                }
            }

            // The drawing number follows the same rule, controlled by ZeichnungsnummerKopieren.
            if (ZeichnungsnummerKopieren) {
                zeichnungsnummer = IV.zeichnungsnummer;
            } else {
                if (ZeichnungsNrVerw(user, VariantenID) == WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf) {
                    zeichnungsnummer = Inventur.LeerObjektBezeichnung;
                } else {
                    zeichnungsnummer = "";
                }
            }

            PosFehlmengenauswahl = IV.PosFehlmengenauswahl;
            // With leoID 0, AktualisiereLEO does not load a storage object for the copy.
            leoID = 0;
            // The tracking flags come from the source object, not from the settings read above for
            // the numbers.
            SeriennrVerw = IV.SeriennrVerw;
            ChargennrVerw = IV.ChargennrVerw;
            ZeichnungsnrVerw = IV.ZeichnungsnrVerw;
            ZeichnungsnrInventurPflicht = IV.ZeichnungsnrInventurPflicht;
            VKEinheit = IV.VKEinheit;
        }

        /// <summary>
        /// Reload path: LadenIV reads only the row ID, IstWert and site ID, and every other field
        /// keeps its default. If no row matches, the ID stays 0.
        /// </summary>
        public InventurVariante(User User, int InventurID, int Zähllistenid, int Variantenid) : this() {
            user = User;
            dbConn = user.Datenbankverbindung;
            inventurID = InventurID;
            zähllisteID = Zähllistenid;
            variantenID = Variantenid;
            LadenIV();
        }

        /// <summary>
        /// Link zur Lagerplatz für Kundenkonsignation, welcher verwendet werden soll.
        /// </summary>
        public static LagerPlatz Kundenkonsignationslagerplatz {
            get {
                // Looked up only while the cache is null; the default place for
                // LagerTyp.Kundenkonsignationslager is then kept for the life of the process.
                if (kundenkonsignationslagerplatz == null) {
                    kundenkonsignationslagerplatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                }
                return kundenkonsignationslagerplatz;
            }
        }

        public static LagerPlatz Kundenbeistelllagerplatz {
            get {
                // Same one-time lookup, for LagerTyp.Kundenbeistelllager.
                if (kundenbeistelllagerplatz == null) {
                    kundenbeistelllagerplatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenbeistelllager);
                }
                return kundenbeistelllagerplatz;
            }
        }

        public LagerBereich Lagerbereich {
            get {
                // Reloads the area when the ID is valid and either nothing is cached or the cached
                // area has another ID. It clears the cache when the ID is no longer valid, so the
                // getter follows lagerBereichID; otherwise the cached value, possibly null, is
                // returned.
                if ((DatensatzToolkit.IsValidID(lagerBereichID) && (lagerbereich == null)) ||
                   ((lagerbereich != null) && (DatensatzToolkit.IsValidID(lagerBereichID) && (lagerbereich.ID != lagerBereichID)))) {
                    lagerbereich = LagerManager.GetLagerBereich(lagerBereichID);
                } else if ((lagerbereich != null) && (!DatensatzToolkit.IsValidID(lagerBereichID))) {
                    lagerbereich = null;
                }
                return lagerbereich;
            }
        }


        public Variante Artikel {
            get {
                // Loaded once on first access; later changes through VariantenID do not reload it.
                if (artikel == null && DatensatzToolkit.IsValidID(variantenID)) {
                    artikel = Variante.Load(variantenID);
                }

                return artikel;
            }
        }

        public LagerPlatz Lagerplatz {
            get {
                // Same one-time caching, keyed to LagerplatzID at first access. AktualisiereLEO
                // compares this object with the default places of special stores.
                if (lagerplatz == null && DatensatzToolkit.IsValidID(LagerplatzID)) {
                    lagerplatz = LagerManager.GetLagerPlatz(LagerplatzID);
                }

                return lagerplatz;
            }
        }

        public bool Kundegeändert {
            get {
                return kundegeändert;
            }
            set {
                kundegeändert = value;
            }
        }

        /// <summary>
        /// Gibt an ob die Daten verändert wurden
        /// </summary>
        public bool Modified {
            get {
                return modified;
            }
        }

        public decimal IstMenge {
            get {
                return istMenge;
            }
            set {
                // Assigning the value it already has leaves modified unchanged; the other setters
                // raise the flag on every assignment.
                if (istMenge != value) {
                    istMenge = value;
                    modified = true;
                }
            }
        }

        public decimal IstWert {
            get {
                return istWert;
            }
            set {
                istWert = value;
                modified = true;
            }
        }

        public decimal SollMenge {
            get {
                return sollMenge;
            }
            set {
                sollMenge = value;
                modified = true;
            }
        }

        public decimal SollWert {
            get {
                return sollWert;
            }
            // ErmittleWertbasis writes the field directly. Unlike the SollMenge setter, this one
            // leaves modified alone.
            internal set {
                sollWert = value;
            }
        }
        public decimal PreisPro {
            get {
                return preisPro;
            }
        }

        public int InventurID {
            get {
                return inventurID;
            }
            set {
                inventurID = value;
            }
        }

        public int InventurVarianteID {
            get {
                return inventurVarianteID;
            }
        }

        public int KundenID {
            get {
                return kundenID;
            }
            set {
                // Changing the customer here does not touch Kundegeändert or KundenBezeichnung;
                // those are set separately.
                kundenID = value;
                modified = true;
            }
        }

        public int LagerBereichID {
            get {
                return lagerBereichID;
            }
        }

        public int LagerOrtID {
            get {
                return lagerOrtID;
            }
        }

        public int LagerplatzID {
            get {
                return lagerPlatzID;
            }
            set {
                lagerPlatzID = value;
                modified = true;
            }
        }

        public int LagerplatzNummer {
            get {
                return lagerPlatzNummer;
            }
            set {
                lagerPlatzNummer = value;
                modified = true;
            }
        }

        /// <summary>
        /// Liefert das Lagereinzelobjekt
        /// </summary>
        public int LEOID {
            get {
                return leoID;
            }
        }

        public int VariantenID {
            get {
                return variantenID;
            }
            set {
                variantenID = value;
            }
        }

        public int ZähllisteID {
            get {
                return zähllisteID;
            }
            set {
                zähllisteID = value;
                modified = true;
            }
        }

        public string Chargennummer {
            get {
                // The string getters map null to empty; Kommentar returns its field as is, without
                // that mapping.
                return chargennummer ?? "";
            }
            set {
                chargennummer = value;
                modified = true;
            }
        }

        public string Herstellernummer {
            get {
                return herstellernummer ?? "";
            }
            set {
                herstellernummer = value;
            }
        }

        public string Kommentar {
            get {
                return kommentar;
            }
            set {
                kommentar = value;
                modified = true;
            }
        }

        public string KundenBezeichnung {
            get {
                return kundenBezeichnung ?? "";
            }
            set {
                kundenBezeichnung = value;
            }
        }

        public string LagerBereichBezeichnung {
            get {
                return lagerBereichBezeichnung ?? "";
            }
        }

        public string LagerBereichNummer {
            get {
                return lagerBereichNummer ?? "";
            }
        }

        public string LagerOrtBezeichnung {
            get {
                return lagerOrtBezeichnung ?? "";
            }
        }

        public string LagerOrtNummer {
            get {
                return lagerOrtNummer ?? "";
            }
        }

        public string LagerPlatzBezeichnung {
            get {
                return lagerPlatzBezeichnung ?? "";
            }
        }

        public string Seriennummer {
            get {
                return seriennummer ?? "";
            }
            set {
                seriennummer = value;
                modified = true;
            }
        }

        public string VarBezeichnung {
            get {
                return varBezeichnung ?? "";
            }
            set {
                varBezeichnung = value;
            }
        }

        public string VarBezeichnung2 {
            get {
                return varBezeichnung2 ?? "";
            }
            set {
                varBezeichnung2 = value;
            }
        }

        public string VariantenNummer {
            get {
                return variantenNummer ?? "";
            }
            set {
                variantenNummer = value;
            }
        }

        public string Zeichnungsnummer {
            get {
                return zeichnungsnummer ?? "";
            }
            set {
                zeichnungsnummer = value;
                modified = true;
            }
        }

        public string ZeichnungsnummerArtikel {
            get {
                return zeichnungsnummerArtikel ?? "";
            }
            set {
                zeichnungsnummerArtikel = value;
                modified = true;
            }
        }

        /// <summary>
        /// Aktualisiert den zum LEO-Record Lagerbestand,
        /// Ein- bzw Auslagern um die benötigte Difference auszugleichen.
        /// </summary>
        public void AktualisiereLEO() {
            // keine Lagervariante angeschlossen.
            if (!DatensatzToolkit.IsValidID(lagerPlatzID)) {
                // Without a valid place, the line is moved onto the inventory's place for
                // unassigned articles, or else onto the global inventory place
                // Lager.InventurLagerPlatzID. Default areas and places get an empty name and
                // number (0 for the place number), as in ErmittleLagerdaten.
                if (aktInventur.LagerFürNichtZugeordneteArtikel != null) {
                    lagerOrtID = aktInventur.LagerFürNichtZugeordneteArtikel.Lager.ID;
                    lagerOrtNummer = aktInventur.LagerFürNichtZugeordneteArtikel.Lager.Nummer;
                    lagerOrtBezeichnung = aktInventur.LagerFürNichtZugeordneteArtikel.Lager.Bezeichnung;
                    lagerBereichID = aktInventur.LagerFürNichtZugeordneteArtikel.LagerBereich.ID;
                    lagerBereichNummer = aktInventur.LagerFürNichtZugeordneteArtikel.LagerBereich.IsDefault
                        ? ""
                        : aktInventur.LagerFürNichtZugeordneteArtikel.LagerBereich.Nummer;
                    lagerBereichBezeichnung = aktInventur.LagerFürNichtZugeordneteArtikel.LagerBereich.IsDefault
                        ? ""
                        : aktInventur.LagerFürNichtZugeordneteArtikel.LagerBereich.Bezeichnung;
                    lagerPlatzID = aktInventur.LagerFürNichtZugeordneteArtikel.ID;
                    lagerPlatzNummer = aktInventur.LagerFürNichtZugeordneteArtikel.IsDefault
                        ? 0
                        : aktInventur.LagerFürNichtZugeordneteArtikel.Nummer;
                    lagerPlatzBezeichnung = aktInventur.LagerFürNichtZugeordneteArtikel.IsDefault
                        ? ""
                        : aktInventur.LagerFürNichtZugeordneteArtikel.Bezeichnung;
                } else {
                    LagerPlatz Lp = LagerManager.GetLagerPlatz(Lager.InventurLagerPlatzID);
                    lagerOrtID = Lp.Lager.ID;
                    lagerOrtNummer = Lp.Lager.Nummer;
                    lagerOrtBezeichnung = Lp.Lager.Bezeichnung;
                    lagerBereichID = Lp.LagerBereich.ID;
                    lagerBereichNummer = Lp.LagerBereich.IsDefault ? "" : Lp.LagerBereich.Nummer;
                    lagerBereichBezeichnung = Lp.LagerBereich.IsDefault ? "" : Lp.LagerBereich.Bezeichnung;
                    lagerPlatzID = Lp.ID;
                    lagerPlatzNummer = Lp.IsDefault ? 0 : Lp.Nummer;
                    lagerPlatzBezeichnung = Lp.IsDefault ? "" : Lp.Bezeichnung;
                }
            }

            // A positive value means fewer items were counted than expected and leads to a
            // removal; a negative value leads to an addition, and zero to neither. Example: Soll
            // 10 and Ist 7 give 3 to remove; Soll 5 and Ist 8 give -3, so 3 are stored.
            decimal Differenz = sollMenge - istMenge;

            LagerEinzelobjekt Leo = null;
            if (leoID != 0) {
                // Any exception while loading or saving the object is swallowed. If the load
                // itself fails, Leo stays null and the addition path below works without its data.
                try {
                    Leo = new LagerEinzelobjekt(leoID);
                    // On the place returned by GetKBSLagerDefaultPlatz, the customer is kept as
                    // the object's LieferantID; it is rewritten and saved only when it differs.
                    if (Lagerplatz == LagerManager.GetKBSLagerDefaultPlatz() && kundenID != Leo.LieferantID) {
                        Leo.LieferantID = kundenID;
                        Leo.Save();
                    }
                } catch {
                    // do nothing...
                }
            }

            if (Differenz > decimal.Zero) { // Auslagern.
                Variante V = Variante.Load(VariantenID);
                LagerPlatz Lp1 = LagerManager.GetLagerPlatz(LagerplatzID);

                // The line's NegativbestandPrüfen value is passed to the freshly loaded variant
                // before booking.
                V.Negativbestandprüfen = NegativbestandPrüfen;
                // Tracked numbers, or a linked object with a customer, require the exact object
                // leoID, so Auslagern_Inventur is used; when it reports false,
                // FIXIt.FindLEOinLagerbewegungen is called with this line. Plain quantity stock
                // goes through Auslagern_Inv2, which chooses objects by strategy.
                if (ChargennrVerw || SeriennrVerw || ZeichnungsnrVerw || (leoID != 0 && kundenID > 0)) {
                    try {
                        if (!Lagerverwaltung.Lagerverwaltung.Auslagern_Inventur(V, Lp1, leoID, Differenz, aktInventur.GetBewegungsObjekt(null), true)) {
                            FIXIt.FindLEOinLagerbewegungen(dbConn, this);
                        }
                    } catch (ZephirRecordNotFoundException dne) {
                        // A missing record is reported through VerweisManager and not rethrown, so
                        // the method continues to SerienChargenNrAktualisieren.
                        VerweisManager.SendException(dne);
                    }
                } else {
                    // Only Fehlmengenbasis.KleinsterEKP maps to
                    // Lagerhaltungsstrategien.KleinsterEKP; every other basis selects GrößterEKP.
                    Lagerverwaltung.Lagerverwaltung.Auslagern_Inv2(V, Lp1,
                        aktInventur.Fehlmengenbasis == Fehlmengenbasis.KleinsterEKP ?
                            Lagerhaltungsstrategien.KleinsterEKP : Lagerhaltungsstrategien.GrößterEKP,
                        Differenz, aktInventur.GetBewegungsObjekt(null));
                }
            } else if (Differenz < decimal.Zero) { // Einlagern
                Variante V = Variante.Load(VariantenID);
                V.Negativbestandprüfen = NegativbestandPrüfen;
                Basisartikel B = V.BasisArtikel;
                // Unit cost of the new stock, derived from the Soll value. Example: sollWert 2,
                // EKMenge 10, FaktorEkZuLagerZurBerechnung 1 and VKMenge 5 give 2 * 10 * 1 / 5 =
                // 4. A VKMenge of 0 throws DivideByZeroException, which this method does not
                // catch.
                decimal EKP = sollWert * B.EKMenge * B.FaktorEkZuLagerZurBerechnung / B.VKMenge;
                LagerPlatz Lp2 = LagerManager.GetLagerPlatz(LagerplatzID);
                if (V.BasisArtikel.LagerplatzFührung && Lp2 != null && !Lp2.IsDefault) {
                    decimal gesbestand = decimal.Zero;
                    foreach (LagerVariante lv in V.LagerVarianten) {
                        if (lv.LagerPlatz.ID == Lp2.ID) {
                            gesbestand += lv.Bestand;
                        }
                    }
                }

                // Before storing on a regular place (not a Hilfslager), that place may become the
                // article's default store; see DefaultLagerCheck.
                if (Lp2 != null && !(Lp2.IsHilfslager)) {
                    DefaultLagerCheck(V, Lp2);
                }
                const Option option = Option.Normal;
                const LEOTyp leoTyp = LEOTyp.Bestand;

                // The new object's data start out from the line and the base article. If a storage
                // object was loaded, its dates, texts, price and consignment customer replace
                // these values below.
                LagerArtikelObjekt lao = new LagerArtikelObjekt();
                lao.EKP = EKP;
                lao.Menge = decimal.Negate(Differenz);
                lao.Bemerkungen = "";
                lao.Bezeichnung = V.Bezeichnung;
                lao.Hersteller = B.Hersteller;
                lao.Lieferant = B.Lieferant;
                lao.Charge = chargennummer;
                lao.Serial = seriennummer;
                lao.Zeichnungsnummer = Zeichnungsnummer;
                lao.Version = "";

                // The customer goes into VerkaufskonsignationskundeID on the supplier consignment
                // default place and into LieferantID on the KBS default place; on any other place
                // it is not attached.
                if (Lagerplatz == LagerManager.GetLieferantenKonsignationsLagerDefaultPlatz()) {
                    lao.VerkaufskonsignationskundeID = kundenID;
                } else if (Lagerplatz == LagerManager.GetKBSLagerDefaultPlatz()) {
                    lao.LieferantID = kundenID;
                }

                if (Leo != null) {
                    try {
                        // Copying from Leo overwrites the EKP derived from sollWert and any
                        // consignment customer set above. A failure part-way is only traced, and
                        // the fields already copied keep their values.
                        lao.Verkaufskonsignationskunde = Leo.Verkaufskonsignationskunde;
                        lao.VerkaufskonsignationskundeID = Leo.VerkaufskonsignationskundeID;
                        lao.EKP = Leo.EKP;
                        lao.Bezeichnung = Leo.Bezeichnung;
                        lao.Bemerkungen = Leo.Bemerkungen;
                        lao.Version = Leo.Version;
                        lao.Hersteller = Leo.Hersteller;
                        lao.HerstellerID = Leo.HerstellerID;
                        lao.HerstellungsDatum = Leo.HerstellungsDatum;
                        lao.MHD = Leo.MHD;
                        lao.EinkaufsDatum = Leo.EinkaufsDatum;
                        lao.VerfallsDatum = Leo.VerfallsDatum;
                    } catch (Exception e) {
                        Trace.WriteLine(e.Message, "AktualisiereLEO()");
                    }
                }

                // The purchase data carry the derived EKP; when an object was loaded, its
                // EKFaktorID and the purchase date copied into lao are taken over as well.
                EinkaufDaten ekDaten = new EinkaufDaten(EKP, 0);
                if (Leo != null) {
                    ekDaten.EKFaktorID = Leo.EKFaktorID;
                    ekDaten.EinkaufDatum = lao.EinkaufsDatum;
                }

                // The returned ID replaces leoID, so the line now points at the stored object. On
                // the KBS default place the position type is KBSLager, and a Kunde built from
                // LieferantID is passed if that ID is valid; elsewhere the type is Inventur and no
                // customer is passed.
                leoID = Lagerverwaltung.Lagerverwaltung.Ein_lagern(V, Lp2, lao,
                    Lagerplatz == LagerManager.GetKBSLagerDefaultPlatz() ? PositionsTyp.KBSLager : PositionsTyp.Inventur,
                    ekDaten, aktInventur.GetBewegungsObjekt(null), lao.Menge,
                    Lagerplatz == LagerManager.GetKBSLagerDefaultPlatz() && DatensatzToolkit.IsValidID(lao.LieferantID) ? new Kunde(lao.LieferantID) : null,
                    option, leoTyp, false, false,
                    Leo != null ? Leo.MHD : null, wawiEinrichtung.Lagerhaltungsstrategie, false);
            }
            // Runs in all three cases, including a zero difference. It writes the line's serial,
            // batch and drawing numbers onto leoID for each kind that is tracked.
            SerienChargenNrAktualisieren();
        }

        private void DefaultLagerCheck(Variante Artikel, LagerPlatz Lagerplatz) {
            // Sets Lagerplatz as the article's default store only when the article has none and no
            // LagerVariante exists yet. The base article must enter edit mode first; if that
            // throws EditmodeFailedException, nothing changes and no error reaches the caller.
            if (Artikel.DefaultLager == null && LagerVariante.GetByArtikel(Artikel).Count == 0) {
                try {
                    Basisartikel BA = Artikel.BasisArtikel;
                    BA.QueryEditmode();
                    Artikel.DefaultLager = Lagerplatz;
                    Artikel.Save();
                    BA.LeaveEditmode();
                } catch (EditmodeFailedException) { }
            }
        }

        /// <summary>
        /// Löscht die Inventurvariante in der Datenbank
        /// </summary>
        public void Delete() {
            // The storage object is removed only when its quantity is 0, so stock already booked
            // onto it survives; the line's own row is deleted in any case.
            if (leoID > 0) {
                dbConn.nonquery("DELETE FROM lagereinzelobjekte WHERE LagerobjektID = " + leoID.ToString() + " AND fpMenge = 0");
            }
            dbConn.nonquery("DELETE FROM InventurVariante where InventurVarianteID=" + InventurVarianteID.ToString());
        }

        private void ErmittleLagerdaten() {
            dbConn = user.Datenbankverbindung;
            bool DefBereich = false;
            bool DefPlatz = false;
            try {
                // Resolves place, area and site from lagerPlatzID in one join. A missing row
                // throws, and every failure, including that one, surfaces as the same translated
                // ApplicationException without an inner exception.
                using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT lb.LagerbereichID, lb.aNummer AS LagerBereichNummer, " +
                        "lb.aBez AS LagerBereichBez, lb.bDefault as Standardlagerbereich, " +
                        " lo.LagerortID, lo.aNummer AS LagerOrtNummer, lo.aBez AS LagerOrtBez," +
                        "lp.LagerPlatzID, lp.Nummer AS Nummer, lp.bDefault AS Standardlagerplatz," +
                        "lp.aBez AS Lagerplatzbezeichnung FROM lagerplatz lp " +
                        "JOIN lagerbereich lb ON lb.LagerBereichID=lp.LagerBereichID " +
                        "JOIN lagerort lo ON lo.LagerOrtID=lb.LagerOrtID WHERE lp.LagerPlatzID=" + lagerPlatzID.ToString())) {
                    if (!RD.Read()) {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Lagerdaten aufgetreten."));
                    } else {
                        lagerBereichID = RD.GetInt32("LagerbereichID");
                        lagerOrtID = RD.GetInt32("LagerortID");
                        // For the default area and the default place, number and name are left
                        // blank, with 0 for the place number.
                        DefBereich = RD.GetBoolean("Standardlagerbereich");
                        lagerBereichNummer = DefBereich ? "" : RD.GetString("LagerBereichNummer");
                        lagerBereichBezeichnung = DefBereich ? "" : RD.GetString("LagerBereichBez");
                        lagerOrtNummer = RD.GetString("LagerOrtNummer");
                        lagerOrtBezeichnung = RD.GetString("LagerOrtBez");
                        lagerPlatzID = RD.GetInt32("LagerplatzID");
                        DefPlatz = RD.GetBoolean("Standardlagerplatz");
                        lagerPlatzNummer = DefPlatz ? 0 : RD.GetInt32("Nummer");
                        lagerPlatzBezeichnung = DefPlatz ? "" : RD.GetString("Lagerplatzbezeichnung");
                    }
                }
            } catch (Exception) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Lagerdaten aufgetreten."));
            }
        }

        private void ErmittleLagerdaten2(int LagerVarianteID) {
            dbConn = user.Datenbankverbindung;
            try {
                bool inv = false;
                bool DefBereich = false;
                bool DefPlatz = false;
                // The inventory default place is fetched up front, because it decides below
                // whether the stock record counts as empty.
                LagerPlatz Lp = LagerManager.GetInventurLagerDefaultPlatz();
                using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT lv.fpBestand,lb.LagerbereichID, " +
                        "lb.aNummer AS LagerBereichNummer, lb.aBez as LagerBereichBez, lo.LagerortID, lo.aNummer AS LagerOrtNummer, lo.aBez as LagerOrtBez," +
                        "lb.bDefault as Standardlagerbereich, lp.LagerPlatzID, lp.Nummer AS Nummer, lp.bDefault AS Standardlagerplatz, " +
                        "lp.aBez AS Lagerplatzbezeichnung FROM lagervariante lv JOIN lagerplatz lp ON lp.LagerPlatzID=lv.LagerPlatzID " +
                        "JOIN lagerbereich lb ON lb.LagerBereichID=lp.LagerBereichID " +
                        "JOIN lagerort lo ON lo.LagerOrtID=lb.LagerOrtID WHERE lv.LagerVarianteID=" + LagerVarianteID.ToString())) {
                    if (RD.Read()) {
                        lagerBereichID = RD.GetInt32("LagerbereichID");
                        lagerOrtID = RD.GetInt32("LagerortID");
                        DefBereich = RD.GetBoolean("Standardlagerbereich");
                        lagerBereichNummer = DefBereich ? "" : RD.GetString("LagerBereichNummer");
                        lagerBereichBezeichnung = DefBereich ? "" : RD.GetString("LagerBereichBez");
                        lagerOrtNummer = RD.GetString("LagerOrtNummer");
                        lagerOrtBezeichnung = RD.GetString("LagerOrtBez");
                        // The stock is read as a decimal.
                        sollMenge = RD.GetDecimal("fpBestand");
                        lagerPlatzID = RD.GetInt32("LagerplatzID");
                        DefPlatz = RD.GetBoolean("Standardlagerplatz");
                        lagerPlatzNummer = DefPlatz ? 0 : RD.GetInt32("Nummer");
                        lagerPlatzBezeichnung = DefPlatz ? "" : RD.GetString("Lagerplatzbezeichnung");
                        // A stock record on the inventory default place with zero stock is treated
                        // the same as no record at all.
                        if ((sollMenge == decimal.Zero) && (lagerPlatzID == Lp.ID)) {
                            inv = true;
                        }
                    } else {
                        inv = true;
                    }
                }

                // Fallback: the inventory's place for unassigned articles if one is set, else the
                // inventory default place. The location fields are then taken from that place, and
                // sollMenge is set to the place's Bestand.
                if (inv) {
                    LagerPlatz NP = null;
                    if (aktInventur.LagerFürNichtZugeordneteArtikel != null) {
                        NP = aktInventur.LagerFürNichtZugeordneteArtikel;
                    } else {
                        NP = Lp;

                    }

                    // A LagerVariante is constructed for the article and the fallback place;
                    // Artikel loads the variant on first use.
                    LagerVariante LV = new LagerVariante(Artikel, NP);
                    lagerBereichID = NP.LagerBereich.ID;
                    lagerOrtID = NP.Lager.ID;
                    lagerBereichNummer = NP.LagerBereich.IsDefault ? "" : NP.LagerBereich.Nummer;
                    lagerBereichBezeichnung = NP.LagerBereich.IsDefault ? "" : NP.LagerBereich.Bezeichnung;
                    lagerOrtNummer = NP.Lager.Nummer;
                    lagerOrtBezeichnung = NP.Lager.Bezeichnung;
                    sollMenge = NP.Bestand;
                    lagerPlatzID = NP.ID;
                    lagerPlatzNummer = NP.IsDefault ? 0 : NP.Nummer;
                    lagerPlatzBezeichnung = NP.IsDefault ? "" : NP.Bezeichnung;
                }
            } catch (Exception) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Lagerdaten aufgetreten."));
            }
        }

        internal void ErmittleWertbasis(bool NichtNurSollWert) {
            // Shared query template: {0} receives the value columns a case needs, and the
            // remaining columns feed getData. ELT picks the unit symbol, name or plural name for
            // eVkEinheitModus 1, 2 or 3; any other mode yields NULL, and IFNULL falls back to the
            // symbol. Because of the inner joins, a variant without a purchase factor or unit
            // returns no row.
            string Start = "SELECT {0},v.aBez,v.aBeschr,v.aArtikelnummer,v.aHerstellernummer,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,b.eSerienNrVerw,b.eChargenNrVerw,b.eZeichnungsNrVerw,b.aZeichnungsnummer,fpEkMenge,fpVkMenge,ekf.fpFaktorEkZuVk,ekf.bFaktorVkZuEk " +
                           "FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN einkauffaktor ekf ON b.EKFaktorID=ekf.EKFaktorID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID WHERE v.VariantenID=" + VariantenID.ToString();
            dbConn = user.Datenbankverbindung;
            try {
                // Each case sets sollWert; with NichtNurSollWert, the article texts, unit,
                // PreisPro and tracking flags are loaded as well. Every exception, including those
                // thrown inside the cases, is rewrapped at the end with the variant ID and the
                // inner exception's text.
                var x = aktInventur.Wertbasis;
                switch (x) {
                    case Wertbasis.Inventurwert:
                        // Inventurwert: the variant's stored inventory value is used as it is.
                        using (IDataReaderEx RD = dbConn.getResultReaderEx(String.Format(Start, "fpInventurwert"))) {
                            if (!RD.Read()) {
                                throw new ApplicationException(Sprachtools.Translate(
                                    "Fehler beim Laden des Inventurwerts zur Variante#'{0}' aufgetreten.", new object[] { VariantenID }));
                            } else {
                                sollWert = RD.GetDecimal("fpInventurwert");
                                if (NichtNurSollWert) {
                                    getData(RD);
                                }
                            }
                        }
                        break;

                    case Wertbasis.EKPmanuell:
                        using (IDataReaderEx RD = dbConn.getResultReaderEx(String.Format(Start, "fpEKPManuell,fpEkmenge,fpFaktorEkZuVk,bFaktorVkZuEk"))) {
                            if (!RD.Read()) {
                                throw new ApplicationException(Sprachtools.Translate(
                                    "Fehler beim Laden des manuellen EKP zur Variante#'{0}' aufgetreten.", new object[] { VariantenID }));
                            } else {
                                // Manual EKP per sale unit. A NULL or zero factor becomes 1, and
                                // bFaktorVkZuEk inverts it. Example: fpEKPManuell 50, fpEkmenge
                                // 10, PreisPro 1 and factor 2 give 50 / 10 * 1 / 2 = 2.5;
                                // inverted, the factor is 0.5 and the result 10. The result is
                                // rounded to EinzelpreiseNKS decimals, and an fpEkmenge of 0
                                // throws and is rewrapped.
                                decimal Menge = RD.GetNullsafeDecimal("fpEkmenge");
                                decimal Faktor = RD.GetNullsafeDecimal("fpFaktorEkZuVk");
                                bool Faktorrichtung = false;
                                if (!RD.IsDBNull("bFaktorVkZuEk"))
                                    Faktorrichtung = RD.GetBoolean("bFaktorVkZuEk");
                                if (Faktor == decimal.Zero)
                                    Faktor = decimal.One;
                                if (Faktorrichtung)
                                    Faktor = decimal.One / Faktor;
                                sollWert = FMath.Round(RD.GetDecimal("fpEKPManuell") / Menge * PreisPro / Faktor, zephireinrichtung.EinzelpreiseNKS);
                                if (NichtNurSollWert) {
                                    getData(RD);
                                }
                            }
                        }
                        break;

                    case Wertbasis.LetzterEKP:
                        // LetzterEKP: GetLetzterEKP loads the article data itself when
                        // NichtNurSollWert is set, so getData is not called here.
                        sollWert = GetLetzterEKP(NichtNurSollWert);
                        break;

                    case Wertbasis.DurchEKP:
                        decimal Menge1 = decimal.Zero;
                        decimal EKP = decimal.Zero;
                        // DurchEKP: the query only confirms that the variant exists and loads
                        // article data. The value is the quantity-weighted mean of
                        // Variante.GetLetzteEKPs: 2 at 10 and 3 at 20 give 80 / 5 = 16. With a
                        // total quantity of 0, the summed products are used directly, which is 0
                        // for an empty list.
                        using (IDataReaderEx RD = dbConn.getResultReaderEx(String.Format(Start, "fpGesamtmenge"))) {
                            if (!RD.Read()) {
                                throw new ApplicationException(Sprachtools.Translate(
                                    "Fehler beim Laden des durchschnittlichen EKP zur Variante#'{0}' aufgetreten.", new object[] { variantenID }));
                            } else if (NichtNurSollWert) {
                                getData(RD);
                            }
                        }
                        foreach (var Eintrag in Variante.GetLetzteEKPs(variantenID)) {
                            Menge1 += Eintrag.Menge;
                            EKP += Eintrag.Menge * Eintrag.Preis;
                        }
                        if (Menge1 != decimal.Zero) {
                            sollWert = EKP / Menge1;
                        } else {
                            sollWert = EKP;
                        }
                        break;

                    case Wertbasis.NiederstwertPrinzip:
                        using (IDataReaderEx RD = dbConn.getResultReaderEx(String.Format(Start, "fpEKPManuell,fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6,fpinventurwert,fpEkmenge,fpFaktorEkZuVk,bFaktorVkZuEk"))) {
                            if (!RD.Read()) {
                                throw new ApplicationException(Sprachtools.Translate(
                                    "Fehler beim Laden der Wertbasis zur Variante#'{0}' aufgetreten.", new object[] { VariantenID }));
                            } else {
                                // NiederstwertPrinzip picks the lowest of several candidate
                                // prices. Quantity and factor are read with GetDecimal rather than
                                // GetNullsafeDecimal; the zero and direction handling of the
                                // factor matches the manual-EKP case.
                                decimal Menge = RD.GetDecimal("fpEkmenge");
                                decimal Faktor = RD.GetDecimal("fpFaktorEkZuVk");
                                decimal LetzterEkp = 0;
                                bool Faktorrichtung = false;
                                if (!RD.IsDBNull("bFaktorVkZuEk"))
                                    Faktorrichtung = RD.GetBoolean("bFaktorVkZuEk");
                                if (Faktor == decimal.Zero)
                                    Faktor = decimal.One;
                                if (Faktorrichtung)
                                    Faktor = decimal.One / Faktor;
                                // Without NichtNurSollWert, getData does not run, so PreisPro is
                                // taken from fpVkMenge here and the last-EKP candidate stays 0.
                                // With it, GetLetzterEKP supplies the last EKP and sets PreisPro.
                                // Either way, PreisPro is current before the manual EKP below is
                                // scaled by it.
                                if (NichtNurSollWert) {
                                    LetzterEkp = GetLetzterEKP(NichtNurSollWert);
                                } else {
                                    preisPro = RD.GetDecimal("fpVkMenge");
                                }

                                // Start value of the minimum search: three -1 words with scale 0
                                // make decimal.MaxValue, so any real price is smaller.
                                decimal erg = new decimal(-1, -1, -1, false, 0);
                                List<decimal> foo = new List<decimal>();
                                // Candidates, in order: manual EKP per sale unit, last EKP, price
                                // lists fpPL1 to fpPL6, and the inventory value. The last EKP sits
                                // at index 1.
                                foo.Add(FMath.Round(RD.GetDecimal("fpEKPManuell") / Menge * PreisPro / Faktor, zephireinrichtung.EinzelpreiseNKS));
                                foo.Add(LetzterEkp);
                                foo.Add(RD.GetDecimal("fpPL1"));
                                foo.Add(RD.GetDecimal("fpPL2"));
                                foo.Add(RD.GetDecimal("fpPL3"));
                                foo.Add(RD.GetDecimal("fpPL4"));
                                foo.Add(RD.GetDecimal("fpPL5"));
                                foo.Add(RD.GetDecimal("fpPL6"));
                                foo.Add(RD.GetDecimal("fpInventurwert"));

                                int cnt = 0;
                                // Zero candidates are skipped, except the last EKP at index 1 when
                                // existierenBelege is set. Example: 12, 0, 15, 0, 0, 0, 0, 0, 10
                                // without documents yields 10; with documents found, the 0 at
                                // index 1 wins. If every candidate is skipped, the sentinel
                                // remains and becomes 0.
                                foreach (var fookey in foo) {
                                    if (fookey != decimal.Zero && fookey < erg)
                                        erg = fookey;
                                    else
                                        if (cnt == 1 && existierenBelege && fookey < erg)
                                        erg = fookey;
                                    cnt++;
                                }
                                if (erg == new decimal(-1, -1, -1, false, 0))
                                    erg = 0;
                                sollWert = erg;
                            }
                        }
                        break;

                    case Wertbasis.DurchLager:
                        // DurchLager: cmd joins the variant's storage objects that have no FapID,
                        // so it finds a row only if such stock exists. cmd2 then sums quantity,
                        // and quantity times EKP, over those objects.
                        string cmd = "SELECT {0},v.aBez,v.aBeschr,v.aArtikelnummer,v.aHerstellernummer,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,b.eSerienNrVerw,b.eChargenNrVerw,b.eZeichnungsNrVerw,b.aZeichnungsnummer,fpEkMenge,fpVkMenge,fpFaktorEkZuVk,bFaktorVkZuEk FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID JOIN lagereinzelobjekte leo ON leo.VariantenID=v.VariantenID AND leo.FapID IS NULL LEFT JOIN einkauffaktor ekf ON b.EKFaktorID=ekf.EKFaktorID WHERE v.VariantenId=" + VariantenID.ToString();
                        string cmd2 = "SELECT SUM(leo.fpMenge) AS SumMenge,SUM(leo.fpMenge * leo.fpEKP) AS SumEKP  FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN lagereinzelobjekte leo ON leo.VariantenID=v.VariantenID AND leo.FapID IS NULL LEFT JOIN einkauffaktor ekf ON b.EKFaktorID=ekf.EKFaktorID WHERE v.VariantenId=" + VariantenID.ToString();
                        decimal Bestand = decimal.Zero;
                        decimal Bestandswert = decimal.Zero;
                        bool bestand = true;
                        using (IDataReaderEx RD = dbConn.getResultReaderEx(String.Format(cmd, "leo.fpMenge, leo.fpEKP"))) {
                            if (!RD.Read()) {
                                bestand = false;
                            } else if (NichtNurSollWert) {
                                getData(RD);
                            }
                        }

                        // Without stock objects, only the article data are loaded through cmd3,
                        // and the value ends as 0 because Bestand stays 0.
                        if (!bestand) {
                            string cmd3 = "Select v.aBez,v.aArtikelnummer,v.aBeschr,fpVkMenge,v.aHerstellernummer,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,b.eSerienNrVerw,b.eChargenNrVerw,b.eZeichnungsNrVerw, b.aZeichnungsnummer FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID WHERE v.VariantenId=" + VariantenID.ToString();
                            using (IDataReaderEx RD2 = dbConn.getResultReaderEx(cmd3)) {
                                if (!RD2.Read()) {
                                    throw new ApplicationException(Sprachtools.Translate(
                                        "Fehler beim Laden des durchschnittlichen Lagerwertes zur Variante#'{0}' aufgetreten.", new object[] { VariantenID }));
                                } else if (NichtNurSollWert) {
                                    getData(RD2);
                                }
                            }
                        } else {
                            using (IDataReaderEx RD = dbConn.getResultReaderEx(cmd2)) {
                                while (RD.Read()) {
                                    Bestand += RD.GetDecimal("SumMenge");
                                    Bestandswert += RD.GetDecimal("SumEKP");
                                }
                            }
                        }
                        // Mean storage value. Example: 4 units at 5 and 6 units at 10 give (20 +
                        // 60) / 10 = 8; a total quantity of 0 gives 0 instead of a division.
                        if (Bestand != decimal.Zero) {
                            sollWert = Bestandswert / Bestand;
                        } else {
                            sollWert = decimal.Zero;
                        }
                        break;

                    case Wertbasis.Herstellungskosten:
                        string cmd4 = "SELECT b.eArtikelTyp FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID WHERE v.VariantenID=" + VariantenID.ToString();
                        // Herstellungskosten apply only to production articles; any other type
                        // falls back to the stored inventory value, as in the Inventurwert case.
                        if (ArtikelTyp.GetByID(Convert.ToInt32(dbConn.getSingleColumn(cmd4)[0])) == ArtikelTyp.Produktionsartikel) {
                            // First choice: a current calculation with at least one
                            // KalkMengenStaffel, reached through a position with eTyp 2 of the
                            // most recently finished production order whose technology number
                            // matches the variant's technology. This query runs on
                            // DbConnection.Current, not on dbConn.
                            string cmd5 = "SELECT COUNT(ks.KalkMengenStaffelID) AS anzahl, k.Kalkulationsid FROM Kalkulation k LEFT JOIN KalkMengenStaffel ks ON k.KalkulationsID = ks.KalkulationsID JOIN fertigungsauftragsposition fap ON k.TechnologieID = fap.KomponentenID JOIN fertigungsauftrag f ON f.auftragid = fap.auftragid JOIN technologie t2 ON t2.TechnologieID = fap.KomponentenID JOIN technologie t1 ON t1.aTechnologienummer = t2.aTechnologienummer JOIN varianten v ON  v.technologieID = t1.technologieid WHERE v.VariantenID =" + VariantenID.ToString() + " AND fap.eTyp =2 AND  k.bAktuell = 1 GROUP BY k.KalkulationsID HAVING COUNT(ks.KalkMengenStaffelID) >0 ORDER BY f.datefertiggestellt DESC LIMIT 1";
                            IList row = DbConnection.Current.getSingleRow_Raw(cmd5);
                            if (row != null && row.Count != 0) {
                                int KalkID = Convert.ToInt32(row[1]);
                                IKalkulation Kalkulation = (IKalkulation)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Planung.Technologien.Kalkulation.Kalkulation", new object[] { KalkID });
                                IKalkulator IKalkulator = (IKalkulator)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Planung.Technologien.Kalkulation.Kalkulator", new object[] { });
                                // The calculation and the calculator are created by type name from
                                // Dlls.Daten_Pps. Unit cost is the first basis's Kosten divided by
                                // MengeAb of entry "0" of IKalkulationCollection, with 0 treated
                                // as 1; Kosten 300 and MengeAb 50 give 6. If the collection is
                                // empty, KalkulierenOptional returns false, or there is no basis,
                                // sollWert keeps its earlier value.
                                if (Kalkulation.IKalkulationCollection.Count != 0 && IKalkulator.KalkulierenOptional(Kalkulation.IKalkulationCollection["0"], Kalkulation, false, null, null, true))
                                    if (Kalkulation.KalkulationsGrundlagen.Count != 0)
                                        sollWert = ((IKalkAGGrundlagen)Kalkulation.KalkulationsGrundlagen[0]).Kosten / (Kalkulation.IKalkulationCollection["0"].MengeAb.Wert == decimal.Zero ? decimal.One : Kalkulation.IKalkulationCollection["0"].MengeAb.Wert);
                            } else {
                                row = null;
                                // Fallback: any current calculation with KalkMengenStaffel entries
                                // on the variant's own technology, evaluated the same way; if
                                // there is none, the value is 0.
                                string cmd7 = "SELECT COUNT(ks.KalkMengenStaffelID) AS anzahl, k.Kalkulationsid FROM Kalkulation k LEFT JOIN KalkMengenStaffel ks ON k.KalkulationsID = ks.KalkulationsID JOIN technologie t ON t.technologieID = k.TechnologieID  JOIN varianten v ON  v.technologieID = t.technologieid  WHERE v.VariantenID =" + VariantenID.ToString() + " AND  k.bAktuell = 1 GROUP BY k.KalkulationsID HAVING COUNT(ks.KalkMengenStaffelID) >0 LIMIT 1";
                                row = DbConnection.Current.getSingleRow_Raw(cmd7);
                                if (row != null && row.Count != 0) {
                                    int KalkID = Convert.ToInt32(row[1]);
                                    IKalkulation Kalkulation = (IKalkulation)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Planung.Technologien.Kalkulation.Kalkulation", new object[] { KalkID });
                                    IKalkulator IKalkulator = (IKalkulator)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Planung.Technologien.Kalkulation.Kalkulator", new object[] { });
                                    if (Kalkulation.IKalkulationCollection.Count != 0 && IKalkulator.KalkulierenOptional(Kalkulation.IKalkulationCollection["0"], Kalkulation, false, null, null, true))
                                        if (Kalkulation.KalkulationsGrundlagen.Count != 0)
                                            sollWert = ((IKalkAGGrundlagen)Kalkulation.KalkulationsGrundlagen[0]).Kosten / (Kalkulation.IKalkulationCollection["0"].MengeAb.Wert == decimal.Zero ? decimal.One : Kalkulation.IKalkulationCollection["0"].MengeAb.Wert);
                                } else {
                                    sollWert = decimal.Zero;
                                }
                            }
                            // The article data come from a separate query here, because the
                            // calculation path reads none.
                            if (NichtNurSollWert) {
                                string cmd6 = "SELECT v.aBez,v.aBeschr,v.aArtikelnummer,v.aHerstellernummer,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,b.eSerienNrVerw,b.eChargenNrVerw,b.eZeichnungsNrVerw,b.aZeichnungsnummer,fpVkMenge FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID WHERE v.VariantenID=" + VariantenID.ToString();
                                using (IDataReaderEx RD = dbConn.getResultReaderEx(cmd6)) {
                                    if (!RD.Read()) {
                                        throw new ApplicationException(Sprachtools.Translate(
                                            "Die Artikeldaten konnten nicht geladen werden.", new object[] { VariantenID }));
                                    } else {
                                        getData(RD);
                                    }
                                }
                            }
                        } else {
                            using (IDataReaderEx RD = dbConn.getResultReaderEx(String.Format(Start, "fpInventurwert"))) {
                                if (!RD.Read()) {
                                    throw new ApplicationException(Sprachtools.Translate(
                                        "Fehler beim Laden des Inventurwerts zur Variante#'{0}' aufgetreten.", new object[] { VariantenID }));
                                } else {
                                    sollWert = RD.GetDecimal("fpInventurwert");
                                    if (NichtNurSollWert) {
                                        getData(RD);
                                    }
                                }
                            }
                        }
                        break;

                }
            } catch (Exception e) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Wertbasis zur Artikelvariante #{0} aufgetreten.\r\n{1}", new object[] { VariantenID, e }));
            }
        }

        private void getData(IDataReaderEx RD) {
            // Copies article texts, manufacturer number, sale unit, PreisPro and the master
            // drawing number from the current reader row, so the row must carry all those columns,
            // as the ErmittleWertbasis queries do. Tracking flags are true only for
            // LagerPlusVerkauf, and drawing numbers are mandatory exactly when they are tracked.
            varBezeichnung = RD.GetString("aBez");
            varBezeichnung2 = RD.GetString("aBeschr");
            variantenNummer = RD.GetString("aArtikelNummer");
            herstellernummer = RD.GetString("aHerstellernummer");
            // The unit text is resolved through ZJson for the current user's IsoCode, not for the
            // line's own user.
            VKEinheit = new ZJson(User.Current.IsoCode, RD.GetString("aVKEinheit")).GetString();
            preisPro = RD.GetDecimal("fpVkMenge");
            zeichnungsnummerArtikel = RD.GetString("aZeichnungsnummer");
            int sernrverw = RD.GetInt32("eSerienNrVerw");
            int chargennrverw = RD.GetInt32("eChargenNrVerw");
            int zeichnungsnrverw = RD.GetInt32("eZeichnungsNrVerw");
            SeriennrVerw = (sernrverw == (int)WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf);
            ChargennrVerw = (chargennrverw == (int)WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf);
            ZeichnungsnrVerw = (zeichnungsnrverw == (int)WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf);
            ZeichnungsnrInventurPflicht = (zeichnungsnrverw == (int)WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf);
        }

        private decimal GetLetzterEKP(bool Weiteredatenladen) {
            IsoCode ISO = User.Current.IsoCode;
            string cmd = string.Empty;
            // With Weiteredatenladen, the same article data as in getData are first loaded through
            // a separate query; if no row is found, they stay unchanged.
            if (Weiteredatenladen) {
                cmd = "SELECT v.aBez,v.aBeschr,v.aArtikelnummer,v.aHerstellernummer,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,b.fpVkMenge,b.eSerienNrVerw,b.eChargenNrVerw,b.eZeichnungsNrVerw, b.aZeichnungsnummer " +
                "FROM varianten v JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID JOIN einkauffaktor ekf ON b.EKFaktorID=ekf.EKFaktorID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID WHERE v.VariantenID=" + VariantenID.ToString();
                using (IDataReaderEx RD = dbConn.getResultReaderEx(cmd)) {
                    if (RD.Read()) {
                        varBezeichnung = RD.GetString("aBez");
                        varBezeichnung2 = RD.GetString("aBeschr");
                        variantenNummer = RD.GetString("aArtikelNummer");
                        herstellernummer = RD.GetString("aHerstellernummer");
                        VKEinheit = new ZJson(ISO, RD.GetString("aVKEinheit")).GetString();
                        preisPro = RD.GetDecimal("fpVkMenge");
                        zeichnungsnummerArtikel = RD.GetString("aZeichnungsnummer");
                        int sernrverw = RD.GetInt32("eSerienNrVerw");
                        int chargennrverw = RD.GetInt32("eChargenNrVerw");
                        int zeichnungsnrverw = RD.GetInt32("eZeichnungsNrVerw");
                        SeriennrVerw = (sernrverw == (int)WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf);
                        ChargennrVerw = (chargennrverw == (int)WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf);
                        ZeichnungsnrVerw = (zeichnungsnrverw == (int)WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf);
                        ZeichnungsnrInventurPflicht = (zeichnungsnrverw == (int)WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf);
                    }
                }
            }

            // Reset on every call; set again only when a priced purchase order position is found.
            existierenBelege = false;
            // Finds the latest purchase order position of the variant with a positive quantity,
            // newest by dateAusgang and then BelegNummer. The price is net of the document's
            // discount and energy surcharge: 100 with 10 % discount and 2 % surcharge gives 100 *
            // 0.9 * 1.02 = 91.8. The factor set ekf comes from the position, and ekf2 (faktor2,
            // faktorrichtung, EKmenge) from the base article.
            cmd = "SELECT e.fpGesamtpreis*(1-eb.fpRabatt*0.01) *(1+eb.fpEnergieZuschlag*0.01) AS fpGesamtpreis,e.fpMenge,ekf.fpEKMenge,p.LieferantenartikelstammID,ekf.fpFaktorEkZuVk,ekf.bFaktorVkZuEk, ekf2.fpFaktorEkZuVk AS faktor2,ekf2.bFaktorVkZuEk AS faktorrichtung, ekf2.fpEKMenge AS EKmenge FROM einkaufartikelpositionen e JOIN bestellungartikelpositionen p ON e.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID JOIN varianten v ON p.ArtikelID = v.VariantenID JOIN basisartikel b ON b.BasisArtikelID = v.BasisArtikelID JOIN einkauffaktor ekf2 ON b.EKFaktorID=ekf2.EKFaktorID  JOIN einkaufbeleg eb ON eb.BelegID=e.BelegID JOIN einkauffaktor ekf ON p.EKFaktorID=ekf.EKFaktorID WHERE e.fpMenge>0 AND p.ArtikelID=" + variantenID.ToString() + " AND eb.BelegTyp=" + ((int)BelegTyp.Bestellung).ToString() + " ORDER BY eb.dateAusgang DESC,eb.BelegNummer DESC LIMIT 1";
            using (IDataReaderEx RD = dbConn.getResultReaderEx(cmd)) {
                if (RD.Read()) {
                    if (!RD.IsDBNull("fpGesamtpreis")) {
                        existierenBelege = true;
                        ZephirEinrichtung ptk = ZephirEinrichtung.GetEinrichtung();
                        // Price per purchase quantity: 91.8 * fpEKMenge 1 / fpMenge 10 gives 9.18.
                        // A zero fpMenge cannot occur here, because the WHERE clause requires a
                        // quantity above 0.
                        decimal EKP1 = RD.GetDecimal("fpGesamtpreis") * RD.GetDecimal("fpEKMenge") / RD.GetDecimal("fpMenge");
                        decimal Faktorkorr1 = RD.GetNullsafeDecimal("fpFaktorEkZuVk");
                        bool Faktorrichtung;
                        Faktorrichtung = Faktorrichtung = RD.GetBoolean("bFaktorVkZuEk");
                        decimal Faktor2 = RD.GetNullsafeDecimal("faktor2");
                        bool Faktorrichtung2 = RD.GetBoolean("faktorrichtung");
                        // Faktorrichtung is overwritten here with the base article's direction, so
                        // that flag, not the position's bFaktorVkZuEk, decides below whether the
                        // position factor is inverted.
                        Faktorrichtung = Faktorrichtung2;
                        decimal EKMenge = RD.GetDecimal("EKmenge"); //Menge korrigiert nach Faktor
                        // A base factor of 0 or less becomes 1; with faktorrichtung set, it is
                        // inverted.
                        if (Faktor2 <= decimal.Zero)
                            Faktor2 = decimal.One;
                        if (Faktorrichtung2)
                            Faktor2 = decimal.One / Faktor2;
                        // Without a position factor, or without a supplier article record, the
                        // price is returned as computed, only rounded.
                        if (Faktorkorr1 == decimal.Zero || RD.IsDBNull("LieferantenartikelstammID")) {
                            return FMath.Round(EKP1, ptk.EinzelpreiseNKS);
                        }

                        if (Faktorrichtung) {
                            Faktorkorr1 = decimal.One / Faktorkorr1;
                        }
                        // Converts from the position's factor to the base article's. Example: 9.18
                        // / fpEKMenge 1 / position factor 2 * base factor 1 * EKmenge 1 gives
                        // 4.59, rounded to EinzelpreiseNKS decimals.
                        return FMath.Round(EKP1 / RD.GetDecimal("fpEKMenge") / Faktorkorr1 * Faktor2 * EKMenge, ptk.EinzelpreiseNKS);
                    }
                    // A row with a NULL price returns 0 and leaves existierenBelege false.
                    return decimal.Zero;
                } else {
                    return decimal.Zero;
                }
            }
        }

        /// <summary>
        /// Fügt die Artikelvariante in die Datenbank ein
        /// </summary>
        public void Insert(bool Transaction) {
            // An IstWert of 0 is replaced by sollWert before the row is written.
            if (istWert == 0) {
                istWert = sollWert;
            }
            try {
                if (Transaction) {
                    dbConn.BeginTransaction_OBSOLETE();
                }
                // The generated ID becomes inventurVarianteID, which Save, Delete and
                // PruefeLagervariante rely on later. A count list ID of 0 or below is stored as
                // NULL. Every location, article and number field is written here, whereas Save
                // updates only a subset.
                inventurVarianteID = dbConn.InsertValues_ID("InventurVariante",
                    new Parameter("InventurID", inventurID),
                    new Parameter("ZaehllisteID", zähllisteID <= 0 ? null : zähllisteID),
                    new Parameter("fpSollwert", sollWert),
                    new Parameter("fpSollMenge", sollMenge),
                    new Parameter("fpIstMenge", istMenge),
                    new Parameter("fpIstWert", istWert),
                    new Parameter("VariantenID", variantenID),
                    new Parameter("GeschaeftspartnerID", DbConnection.NullsafeInt(kundenID)),
                    new Parameter("aGeschaefstpartnerBezeichnung", kundenBezeichnung),
                    new Parameter("aVariantenBezeichnung", varBezeichnung),
                    new Parameter("aVariantenBezeichnung2", varBezeichnung2),
                    new Parameter("aVariantenNummer", variantenNummer),
                    new Parameter("aHerstellernummer", herstellernummer),
                    new Parameter("LagerOrtID", lagerOrtID),
                    new Parameter("aLagerOrtBezeichnung", lagerOrtBezeichnung),
                    new Parameter("aLagerortNummer", lagerOrtNummer),
                    new Parameter("LagerBereichID", lagerBereichID),
                    new Parameter("aLagerbereich", lagerBereichBezeichnung),
                    new Parameter("aLagerbereichNummer", lagerBereichNummer),
                    new Parameter("LagerplatzID", lagerPlatzID),
                    new Parameter("LagerplatzNummer", lagerPlatzNummer),
                    new Parameter("aLagerplatzBezeichnung", lagerPlatzBezeichnung),
                    new Parameter("aSeriennummer", seriennummer),
                    new Parameter("aChargennummer", chargennummer),
                    new Parameter("aZeichnungsnummer", zeichnungsnummer),
                    new Parameter("aZeichnungsnummerStamm", zeichnungsnummerArtikel),
                    new Parameter("aKommentar", Kommentar),
                    new Parameter("LagerObjektID", DbConnection.NullsafeInt(leoID))
                    );
                if (Transaction) {
                    dbConn.Commit_OBSOLETE();
                }
                // Reached only after a successful write, so a failed insert leaves the object
                // marked modified.
                modified = false;
            } catch (Exception Exc) {
                // On any failure, a rollback is requested on the connection and the exception is
                // rethrown.
                dbConn.Rollback_OBSOLETE();
                throw Exc;
            }
        }

        private void LadenIV() {
            try {
                // Reads only the first match of count list, inventory and variant, and from it
                // only the ID, IstWert and site ID. A failure is reported with the current
                // InventurVarianteID, which may still be 0.
                string DBCmnd = "SELECT iv.* FROM inventurvariante iv WHERE iv.ZaehllisteID=" + zähllisteID.ToString() + " AND iv.inventurID=" + inventurID.ToString() + " AND iv.VariantenID=" + variantenID.ToString() + " LIMIT 1";
                using (IDataReaderEx RD = dbConn.getResultReaderEx(DBCmnd)) {
                    if (RD.Read()) {
                        inventurVarianteID = RD.GetInt32("InventurVarianteID");
                        istWert = RD.GetDecimal("fpIstWert");
                        lagerOrtID = RD.GetInt32("LagerOrtID");
                    }
                }
            } catch (Exception) {
                throw new ApplicationException(Sprachtools.Translate(
                    "Fehler beim Laden der Inventurvariante #{0} aufgetreten", new object[] { InventurVarianteID }));
            }
        }

        /// <summary>
        /// Aktualisiert den Lagerbestand bei freier Inventur
        /// </summary>
        public void LagerbestandAktualisieren() {
            // PruefeLagervariante looks for any LagerVariante of the variant, on any place. Only
            // when there is none at all is one created on the inventory store, before the
            // difference is booked.
            if (!PruefeLagervariante())// wenn keine Lagervariante vorhanden ist, wird eine angelegt
                new LagerVariante(Variante.Load(VariantenID), Lager.GetInventurlager());

            // Same sign rule as in AktualisiereLEO: positive removes, negative adds, zero books
            // nothing. Lines with serial, batch or drawing numbers go through the exact storage
            // object; all others go through a choice among the place's objects.
            decimal Differenz = SollMenge - IstMenge;
            if (Differenz != decimal.Zero) {
                if (SeriennrVerw || ChargennrVerw || ZeichnungsnrVerw) {
                    LagerbestandEinzelobjekt(Differenz);
                } else {
                    LagerbestandMengeObjekte(Differenz);
                }
            }
        }

        private void LagerbestandEinzelobjekt(decimal Differenz) {
            // A removal takes the difference from the linked object leoID. An addition stores it
            // as a new object priced at SollWert * EKMenge * FaktorEkZuLagerZurBerechnung /
            // VKMenge, makes that object the linked one, and writes the numbers onto it; a removal
            // leaves the numbers untouched.
            if (Differenz > 0) {
                var V = Variante.Load(VariantenID);
                var Lp1 = LagerManager.GetLagerPlatz(LagerplatzID);
                Lagerverwaltung.Lagerverwaltung.Auslagern_Inventur(V, Lp1, leoID, Differenz, aktInventur.GetBewegungsObjekt(null), false);
            } else if (Differenz < 0) {
                var V = Variante.Load(VariantenID);
                Basisartikel B = V.BasisArtikel;
                leoID = Lagerverwaltung.Lagerverwaltung.Ein_lagern(V, LagerManager.GetLagerPlatz(LagerplatzID), null,
                    PositionsTyp.Inventur, new EinkaufDaten(SollWert * B.EKMenge * B.FaktorEkZuLagerZurBerechnung / B.VKMenge, 0),
                    aktInventur.GetBewegungsObjekt(null), decimal.Negate(Differenz), null, Option.Normal,
                    LEOTyp.Bestand, false, false, null, wawiEinrichtung.Lagerhaltungsstrategie, false);
                SerienChargenNrAktualisieren();
            }
        }

        private void LagerbestandMengeObjekte(decimal Differenz) {
            List<int> nIDs = new List<int>();
            try {
                // Collects the IDs of the variant's objects on this place that have no FapID; each
                // object's EKP is then read with a query of its own.
                using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT LagerObjektID FROM lagereinzelobjekte WHERE FapID IS NULL AND VariantenID=" + VariantenID.ToString() + " AND LagerplatzID=" + LagerplatzID.ToString())) {
                    while (RD.Read()) {
                        nIDs.Add(RD.GetInt32(0));
                    }
                }
            } catch (Exception) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Aktuallisieren des Lagerbestands aufgetreten."));
            }

            // Lagereinzelobjekt ermitteln für Aus- bzw. Einlagerung
            int LossagObjektId = -1;
            // Picks the object with the largest or smallest EKP according to the inventory's
            // Fehlmengenbasis, keeping the first one read on ties; EKPs 3, 5 and 4 with
            // GroessterEKP pick the object priced 5. With no objects, or any other
            // Fehlmengenbasis, LossagObjektId stays -1, and that value is passed to
            // Auslagern_Inventur.
            decimal GrößterEKP = decimal.MinValue;
            decimal KleinsterEKP = decimal.MaxValue;
            foreach (int ID in nIDs) {
                decimal EKP = 0;
                try {
                    using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT fpEKP FROM lagereinzelobjekte WHERE LagerObjektID=" + ID.ToString())) {
                        if (!RD.Read()) {
                            throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden aus dem Lagereinzelobjekt aufgetreten."));
                        } else {
                            EKP = RD.GetDecimal(0);
                        }
                    }
                } catch (Exception) {
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden aus dem Lagereinzelobjekt aufgetreten."));
                }

                if (aktInventur.Fehlmengenbasis == Fehlmengenbasis.GroessterEKP) {
                    if (EKP > GrößterEKP) {
                        GrößterEKP = EKP;
                        LossagObjektId = ID;
                    }
                }
                if (aktInventur.Fehlmengenbasis == Fehlmengenbasis.KleinsterEKP) {
                    if (EKP < KleinsterEKP) {
                        KleinsterEKP = EKP;
                        LossagObjektId = ID;
                    }
                }
            }

            if (Differenz > 0) { // Auslagern
                var V = Variante.Load(VariantenID);
                var Lp1 = LagerManager.GetLagerPlatz(LagerplatzID);
                Lagerverwaltung.Lagerverwaltung.Auslagern_Inventur(V, Lp1, LossagObjektId, Differenz, aktInventur.GetBewegungsObjekt(null), false);
            } else if (Differenz < 0) { // Einlagern
                // The addition ignores the chosen object and stores a new one, priced as in
                // LagerbestandEinzelobjekt, whose ID replaces leoID. Serial and batch numbers are
                // not written on this path.
                var V = Variante.Load(VariantenID);
                Basisartikel B = V.BasisArtikel;
                leoID = Lagerverwaltung.Lagerverwaltung.Ein_lagern(V, LagerManager.GetLagerPlatz(LagerplatzID), null,
                    PositionsTyp.Inventur, new EinkaufDaten(SollWert * B.EKMenge * B.FaktorEkZuLagerZurBerechnung / B.VKMenge, 0),
                    aktInventur.GetBewegungsObjekt(null), -Differenz, null, Option.Normal,
                    LEOTyp.Bestand, false, false, null, wawiEinrichtung.Lagerhaltungsstrategie, false);
            }
        }

        /// <summary>
        /// The method body is empty; calling it has no effect.
        /// </summary>
        [Obsolete]
        public void LagerBewegungenAktualisieren() {
        }

        private bool PruefeLagervariante() {
            try {
                // True when the variant has any LagerVariante, provided this line's row exists;
                // with inventurVarianteID 0 the join finds nothing and the result is false. Errors
                // are rewrapped with the line ID.
                string cmd = "SELECT lv.LagerVarianteID FROM inventurvariante iv JOIN lagervariante lv ON iv.VariantenID=lv.VariantenID WHERE iv.InventurVarianteID=" + InventurVarianteID.ToString() + " AND iv.VariantenID=" + VariantenID.ToString();
                using (IDataReaderEx RD = dbConn.getResultReaderEx(cmd)) {
                    return RD.Read();
                }
            } catch (Exception) {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Lesen der Inventurvariante#{0} aufgetreten.", new object[] { InventurVarianteID }));
            }
        }

        /// <summary>
        /// Speichert die Artikelvariante in der Datenbank
        /// </summary>
        public void Save(bool Transaction) {
            // The transaction is opened, committed or rolled back only when Transaction is true,
            // and the exception is rethrown. A line without an ID is inserted instead, inside the
            // same optional transaction. Unlike Insert, the update path leaves modified set.
            try {
                if (Transaction) {
                    dbConn.BeginTransaction_OBSOLETE();
                }
                if (inventurVarianteID != 0) {
                    // Updates only quantities, values, numbers, storage object, count list,
                    // comment and customer; location and article fields stay as inserted.
                    // ZaehllisteID is written as is, so -1 is stored, while Insert stores NULL for
                    // 0 or below.
                    dbConn.UpdateValues("InventurVariante", "InventurVarianteID=" + inventurVarianteID.ToString(),
                        new Parameter("fpIstWert", istWert),
                        new Parameter("fpIstMenge", istMenge),
                        new Parameter("fpSollWert", sollWert),
                        new Parameter("fpSollMenge", sollMenge),
                        new Parameter("aSeriennummer", seriennummer),
                        new Parameter("aChargennummer", chargennummer),
                        new Parameter("aZeichnungsnummer", zeichnungsnummer),
                        new Parameter("LagerObjektID", DbConnection.NullsafeInt(leoID)),
                        new Parameter("ZaehllisteID", zähllisteID),
                        new Parameter("aKommentar", kommentar),
                        new Parameter("GeschaeftspartnerID", DbConnection.NullsafeInt(kundenID)),
                        new Parameter("aGeschaefstpartnerBezeichnung", kundenBezeichnung)
                        );
                } else {
                    Insert(false);
                }
                if (Transaction) {
                    dbConn.Commit_OBSOLETE();
                }
            } catch (Exception e) {
                if (Transaction) {
                    dbConn.Rollback_OBSOLETE();
                }
                throw e;
            }
        }

        public void SerienChargenNrAktualisieren() {
            // Writes each number only when its kind is tracked, always onto the object leoID. The
            // shown callers run it after Ein_lagern or loading has set leoID.
            if (SeriennrVerw) {
                LagerEinzelobjekt.UpdateSeriennummer(user, leoID, seriennummer);
            }
            if (ChargennrVerw) {
                LagerEinzelobjekt.UpdateChargennummer(user, leoID, chargennummer);
            }
            if (ZeichnungsnrVerw) {
                LagerEinzelobjekt.UpdateZeichnungsnummer(user, leoID, zeichnungsnummer);
            }
        }

        /// <summary>
        /// Listet alle Inventurvarianten innerhalb der übergebenen Zähl aus
        /// </summary>
        /// <param name="ZL">die Zählliste</param>
        /// <returns>gibt eine Liste der Inventurvarianten zurück</returns>
        public static List<InventurVariante> Auflisten(User User, Zählliste ZL) {
            List<InventurVariante> cIV = new List<InventurVariante>();
            try {
                // Returns every line of the count list with its article settings. Site and area
                // are LEFT JOINed, so lines without them still appear. Any error is swallowed and
                // an empty list is returned; GenerateInvVar receives no inventory and loads it
                // from the first row.
                using (IDataReaderEx RD = User.Datenbankverbindung.getResultReaderEx("SELECT iv.*,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit" +
                        ",b.eSerienNrVerw,b.eChargenNrVerw,b.eZeichnungsNrVerw,b.aZeichnungsnummer AS ZNr,fpEkMenge,fpVkMenge,fpFaktorEkZuVk,bFaktorVkZuEk" +
                        ", lo.aNummer AS LagerOrtNummer, lb.aNummer AS LagerBereichNummer" +
                        " FROM inventurvariante iv JOIN varianten v ON v.VariantenID=iv.VariantenID JOIN basisartikel b ON b.BasisartikelID=v.BasisartikelID" +
                        " JOIN einkauffaktor ekf ON b.EKFaktorID=ekf.EKFaktorID JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID" +
                        " LEFT JOIN lagerort lo ON iv.LagerOrtID=lo.LagerOrtID LEFT JOIN lagerbereich lb ON iv.LagerBereichID=lb.LagerBereichID" +
                        " WHERE ZaehllisteID=" + ZL.ZähllisteID.ToString())) {
                    cIV = GenerateInvVar(User, RD, null);
                }
            } catch (Exception) {

            }
            return cIV;
        }

        public static List<InventurVariante> Auflisten(User User, Inventur Inv, string Sorting) {
            DbConnection dbCon = User.Datenbankverbindung;
            List<InventurVariante> cIV = new List<InventurVariante>();
            // Sorting is a column caption mapped by GetOrder; when it is empty or maps to nothing,
            // the list is ordered by variant name. Site and area are inner-joined here, so lines
            // with a missing site or area are left out. Errors propagate to the caller.
            if (!String.IsNullOrEmpty(Sorting))
                Sorting = GetOrder(Sorting);
            using (IDataReaderEx RD = dbCon.getResultReaderEx("SELECT iv.*,IFNULL(ELT(b.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit" +
                    ",b.eSerienNrVerw,b.eChargenNrVerw, b.eZeichnungsNrVerw,b.aZeichnungsnummer AS ZNr,b.fpVKMenge, lo.aNummer AS LagerOrtNummer, lb.aNummer AS LagerBereichNummer" +
                    " FROM inventurvariante iv JOIN varianten v ON v.VariantenID=iv.VariantenID JOIN basisartikel b ON b.BasisartikelID=v.BasisartikelID" +
                    " JOIN ppseinheit eh ON eh.EinheitID=b.VkEinheitID JOIN lagerort lo ON iv.LagerOrtID=lo.LagerOrtID JOIN lagerbereich lb ON iv.LagerBereichID=lb.LagerBereichID" +
                    " WHERE InventurID=" + Inv.InventurID.ToString() + " ORDER BY " + (String.IsNullOrEmpty(Sorting) ? "aVariantenBezeichnung ASC" : Sorting))) {
                cIV = GenerateInvVar(User, RD, Inv);
            }
            return cIV;
        }

        public static void AutoDelete(User User, int InvID) {
            DbConnection dbCon = User.Datenbankverbindung;
            try {
                // Removes every line of the inventory in one transaction; storage objects are not
                // touched, which LeosLöschen handles.
                dbCon.BeginTransaction_OBSOLETE();
                dbCon.nonquery("DELETE FROM inventurvariante WHERE InventurID=" + InvID.ToString());
                dbCon.Commit_OBSOLETE();
            } catch (Exception Exc) {
                dbCon.Rollback_OBSOLETE();
                throw Exc;
            }
        }

        public static ChargenNrVerw ChargenNrVerw(User User, int VariantenID) {
            try {
                // Reads the base article's batch setting. A null result gives Keine, and any error
                // becomes an ApplicationException with an empty message.
                object obj = User.Datenbankverbindung.getScalar("SELECT b.eChargenNrVerw FROM varianten v, basisartikel b WHERE v.BasisArtikelID=b.BasisArtikelID AND v.VariantenID=" + VariantenID.ToString());
                return (obj == null) ? WaWi.Artikel.Artikelstamm.ChargenNrVerw.Keine : WaWi.Artikel.Artikelstamm.ChargenNrVerw.GetByID(Convert.ToInt32(obj));
            }
            catch (Exception) {
                throw new ApplicationException("");
            }
        }

        public static void Delete(User User, int IVid) {
            // Removes only the row; unlike the instance Delete, it leaves the linked storage
            // object alone.
            User.Datenbankverbindung.nonquery("DELETE FROM inventurvariante WHERE InventurVarianteID=" + IVid.ToString());
        }

        private static List<InventurVariante> GenerateInvVar(User User, IDataReaderEx DR, Inventur Inv) {
            // Builds one bare line per reader row, filled field by field. The reader must supply
            // the inventurvariante columns plus unit, settings, ZNr, fpVkmenge, and the site and
            // area numbers; the unit is resolved for the current user's IsoCode.
            IsoCode ISO = WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode;
            List<InventurVariante> frueckgabeInvVarList = new List<InventurVariante>();
            while (DR.Read()) {
                InventurVariante cInventurVariante = new InventurVariante(User);
                cInventurVariante.inventurVarianteID = DR.GetInt32("InventurVarianteID");
                cInventurVariante.inventurID = DR.GetInt32("InventurID");
                cInventurVariante.zähllisteID = DR.GetInt32("ZaehllisteID");
                cInventurVariante.variantenID = DR.GetInt32("VariantenID");
                cInventurVariante.kundenID = DR.GetNullsafeInt("GeschaeftspartnerID", 0);
                cInventurVariante.kundenBezeichnung = DR.GetString("aGeschaefstpartnerBezeichnung");
                cInventurVariante.lagerOrtID = DR.GetInt32("LagerOrtID");
                cInventurVariante.istWert = DR.GetDecimal("fpIstWert");
                cInventurVariante.sollWert = DR.GetDecimal("fpSollWert");
                cInventurVariante.sollMenge = DR.GetDecimal("fpSollMenge");
                cInventurVariante.istMenge = DR.GetDecimal("fpIstMenge");
                cInventurVariante.kommentar = DR.GetString("aKommentar");
                cInventurVariante.varBezeichnung = DR.GetString("aVariantenBezeichnung");
                cInventurVariante.varBezeichnung2 = DR.GetString("aVariantenBezeichnung2");
                cInventurVariante.herstellernummer = DR.GetString("aHerstellernummer");
                cInventurVariante.lagerOrtNummer = DR.GetString("LagerOrtNummer");
                cInventurVariante.lagerOrtBezeichnung = DR.GetString("aLagerortBezeichnung");
                cInventurVariante.variantenNummer = DR.GetString("aVariantenNummer");
                cInventurVariante.lagerBereichNummer = DR.GetString("LagerBereichNummer");
                cInventurVariante.lagerBereichBezeichnung = DR.GetString("aLagerbereich");
                cInventurVariante.lagerBereichID = DR.GetInt32("LagerBereichID");
                cInventurVariante.lagerPlatzID = DR.GetInt32("LagerplatzID");
                cInventurVariante.lagerPlatzNummer = DR.GetInt32("LagerplatzNummer");
                cInventurVariante.lagerPlatzBezeichnung = DR.GetString("aLagerplatzBezeichnung");
                cInventurVariante.seriennummer = DR.GetString("aSeriennummer");
                cInventurVariante.chargennummer = DR.GetString("aChargennummer");
                cInventurVariante.zeichnungsnummer = DR.GetString("aZeichnungsnummer");
                cInventurVariante.zeichnungsnummerArtikel = DR.GetString("ZNr");
                cInventurVariante.leoID = DR.GetNullsafeInt("LagerObjektID", 0);
                cInventurVariante.VKEinheit = new ZJson(ISO, DR.GetString("aVKEinheit")).GetString();
                cInventurVariante.SeriennrVerw = (DR.GetInt32("eSerienNrVerw") == (int)WaWi.Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf);
                cInventurVariante.ChargennrVerw = (DR.GetInt32("eChargenNrVerw") == (int)WaWi.Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf);
                cInventurVariante.ZeichnungsnrVerw = (DR.GetInt32("eZeichnungsNrVerw") == (int)WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf);
                cInventurVariante.ZeichnungsnrInventurPflicht = (DR.GetInt32("eZeichnungsNrVerw") == (int)WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf);
                cInventurVariante.preisPro = DR.GetDecimal("fpVkmenge");
                // A row that already carries a serial, batch or drawing number (on the line or in
                // the master) gets the matching tracking flag set, whatever the article setting
                // says.
                if (!cInventurVariante.SeriennrVerw && cInventurVariante.seriennummer != "")
                    cInventurVariante.SeriennrVerw = true;
                if (!cInventurVariante.ChargennrVerw && cInventurVariante.chargennummer != "")
                    cInventurVariante.ChargennrVerw = true;
                string test = DR.GetString("ZNr");
                if (!cInventurVariante.ZeichnungsnrVerw && (cInventurVariante.zeichnungsnummer != "" || cInventurVariante.zeichnungsnummerArtikel != ""))
                    cInventurVariante.ZeichnungsnrVerw = true;
                // Without a given inventory, the first row's InventurID is loaded once, and that
                // object is shared by every line of the list, even if later rows name another
                // inventory.
                if (Inv == null)
                    Inv = new Inventur(User, cInventurVariante.inventurID);
                cInventurVariante.aktInventur = Inv;
                frueckgabeInvVarList.Add(cInventurVariante);
            }
            return frueckgabeInvVarList;
        }

        private static string GetOrder(string Sorting) {
            // Maps a caption to an ORDER BY clause by case-insensitive substring tests, checked in
            // order: artbez2 and stamm-zeichnungsnummer come before artbez and zeichnungsnummer,
            // which they contain. "desc" anywhere in the caption switches the direction. "ArtNr
            // DESC" gives "aVariantenNummer DESC", and "Lager" gives site, area and place numbers
            // ascending; no match gives an empty string.
            string Frueckgabe = Sorting.ToLower();
            string Richtung = " ASC";
            if (Frueckgabe.IndexOf("desc") != -1)
                Richtung = " DESC";

            if (Frueckgabe.IndexOf("artnr") != -1 || Frueckgabe.IndexOf("art.-nr.") != -1)
                return "aVariantenNummer" + Richtung;
            else if (Frueckgabe.IndexOf("artbez2") != -1 || Frueckgabe.IndexOf("artikelbezeichnung 2") != -1)
                return "aVariantenBezeichnung2" + Richtung;
            else if (Frueckgabe.IndexOf("artbez") != -1 || Frueckgabe.IndexOf("artikelbezeichnung") != -1)
                return "aVariantenBezeichnung" + Richtung;
            else if (Frueckgabe.IndexOf("seriennummer") != -1)
                return "aSeriennummer" + Richtung;
            else if (Frueckgabe.IndexOf("chargennummer") != -1)
                return "aChargennummer" + Richtung;
            else if (Frueckgabe.IndexOf("stamm-zeichnungsnummer") != -1)
                return "b.aZeichnungsnummer" + Richtung;
            else if (Frueckgabe.IndexOf("zeichnungsnummer") != -1)
                return "aZeichnungsnummer" + Richtung;
            else if (Frueckgabe.IndexOf("einheit") != -1)
                return "aVKEinheit" + Richtung;
            else if (Frueckgabe.IndexOf("Lager-Nr.") != -1)
                return "LagerNummer" + Richtung;
            else if (Frueckgabe.IndexOf("lager") != -1)
                return "LagerOrtNummer" + Richtung + ",LagerBereichNummer" + Richtung + ",Lagerplatznummer" + Richtung;
            else if (Frueckgabe.IndexOf("sollwert") != -1)
                return "fpSollWert" + Richtung;
            else if (Frueckgabe.IndexOf("istwert") != -1)
                return "fpIstWert" + Richtung;
            else
                return "";
        }

        public static void LeosLöschen(int InventurID) {
            try {
                // Deletes every storage object with quantity 0 that a line of the inventory points
                // to, inside a transaction on the current user's connection. A failure rolls back
                // and is rethrown wrapped, with the cause as the inner exception.
                User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
                string cmd = "SELECT leo.LagerObjektID \n" +
                    "FROM lagereinzelobjekte leo \n" +
                    "JOIN inventurvariante iv ON iv.LagerobjektID = leo.LagerobjektID \n" +
                    "WHERE iv.InventurID=" + InventurID.ToString() + " AND leo.fpMenge=0";
                using (IDataReaderEx RD = User.Current.Datenbankverbindung.getResultReaderEx(cmd)) {
                    while (RD.Read()) {
                        int LeoId = RD.GetInt32("LagerObjektID");
                        LagerEinzelobjekt.Delete(User.Current, LeoId);
                    }
                }
                User.Current.Datenbankverbindung.Commit_OBSOLETE();
            } catch (Exception exp) {
                User.Current.Datenbankverbindung.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Löschen der Lagereinzelobjekte aufgetreten."), exp);
            }
        }

        public static SerienNrVerw SerienNrVerw(User User, int VariantenID) {
            try {
                // Reads the base article's serial setting. A null result gives Keine, and any
                // error becomes an ApplicationException with an empty message.
                object wert = User.Datenbankverbindung.getScalar("SELECT b.eSerienNrVerw FROM varianten v, basisartikel b WHERE v.BasisArtikelID=b.BasisArtikelID AND v.VariantenID=" + VariantenID.ToString());
                return (wert == null) ? WaWi.Artikel.Artikelstamm.SerienNrVerw.Keine : WaWi.Artikel.Artikelstamm.SerienNrVerw.GetByID(Convert.ToInt32(wert));
            } catch (Exception) {
                throw new ApplicationException("");
            }
        }

        public static void UpdateZähllistenID(User User, int InventurVarianteID, int ZähllisteID) {
            DbConnection dbCon = User.Datenbankverbindung;
            try {
                // Sets only the count list of one row; any object already in memory is not
                // updated.
                dbCon.UpdateValues("inventurvariante", "InventurVarianteID=" + InventurVarianteID.ToString(),
                    new Parameter("ZaehllisteID", ZähllisteID));
            } catch (Exception Exc) {
                throw Exc;
            }
        }

        public static ZeichnungsNrVerw ZeichnungsNrVerw(User User, int VariantenID) {
            try {
                // Reads the base article's drawing-number setting, with the same null and error
                // handling as the batch and serial lookups.
                object obj = User.Datenbankverbindung.getScalar("SELECT b.eZeichnungsNrVerw FROM varianten v, basisartikel b WHERE v.BasisArtikelID=b.BasisArtikelID AND v.VariantenID=" + VariantenID.ToString());
                return (obj == null) ? WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.Keine : WaWi.Artikel.Artikelstamm.ZeichnungsNrVerw.GetByID(Convert.ToInt32(obj));
            }
            catch (Exception) {
                throw new ApplicationException("");
            }
        }
    }
}
