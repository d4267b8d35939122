using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using System.Collections.Generic;
using System;
using System.Data;

using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Belege;
using WaWi.Geschäftspartner;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using System.Linq;
using WindowsControlLibrary.Misc;

namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
    /// <summary>
    /// Positionen für die PPS-Bedarfe
    /// </summary>
    public class ProduktionsvorschlagPPS : IDatabaseRow
    {
        #region variables
        readonly User user;
        readonly DbConnection dbConn;
        /// <summary>
        ///  Der Lagerbestand der Artikel
        /// </summary>
        public LagerInfo LagerInfo;
        /// <summary>
        ///  Der für die PPS-Einplanung relevante Bestand an Anforderungen.
        /// </summary>
        readonly List<ArtikelBestandsbedingung> artikelBestandsbedingungen = new List<ArtikelBestandsbedingung>();
        /// <summary>
        ///  Bestellungen des Artikels die noch nicht in die Produktion eingeplant wurden.
        /// </summary>
        readonly List<ArtikelBestandsbedingung> bestellungen = new List<ArtikelBestandsbedingung>();

        PPSArtikelBedarfsAlgorithmus ppsArtikelBedarfsAlgorithmus = PPSArtikelBedarfsAlgorithmus.NullBestand;

        /// <summary>
        /// Das Kunde für den dieser Bedarf erzeugt wurde oder null, wenn der Bedarf nicht kundenspezifisch ist.
        /// </summary>
        public Kunde Kunde;

        /// <summary>
        ///  Die Lieferfrist des Vorschlags, die bei PO übergeben wird
        /// </summary>
        public ZephirDate Lieferfrist;

        /// <summary>
        ///  Der Lagerplatz des Artikels
        /// </summary>
        public LagerPlatz Lager;

        /// <summary>
        /// Der Lieferant selbst
        /// </summary>
        Lieferant lieferant;

        Variante artikel;

        /// <summary>
        ///  Der dem Artikel zugehörige Lieferantenartikel
        /// </summary>
        Lieferantenkatalog lieferantenartikel;

        /// <summary>
        ///  Die Lagereinheit des Artikels
        /// </summary>
        public Einheit Einheit;
        Einheit ppsEinheit;

        /// <summary>
        ///  Die Produktionsmenge
        /// </summary>
        public WertEinheit InProduktion;
        /// <summary>
        ///  Die Menge in Produktion an eingesteuerter Menge
        /// </summary>
        public WertEinheit InProduktionEingesteuert;
        /// <summary>
        ///  Der Nettobestand ist der Bestand
        /// </summary>
        public WertEinheit NettoBestand;
        public WertEinheit ProduktionMenge;

        bool artikelEinheitGeladen;

        /// <summary>
        ///  Die Menge an zu produzierenden Artikeln
        /// </summary>
        public decimal Menge = 1;

        /// <summary>
        /// Bezeichner (Beschreibung) für den Bedarf
        /// </summary>
        public string BgBelegBezeichner = "";

        /// <summary>
        ///  Kundenbezeichner für den Bedarf (anstelle des Lieferantenbezeichners)
        /// </summary>
        public string BgKundenBezeichner = "";

        public bool Ausgegraut;

        /// <summary>
        ///  Der letzte Bestand
        /// </summary>
        public decimal Bestand;
        /// <summary>
        ///  Die Bestellmenge
        /// </summary>
        public decimal Bestellt;
        /// <summary>
        ///  Der erzielte Einkaufspreis
        /// </summary>
        public decimal EKP;
        /// <summary>
        ///  Der Faktor zwischen Lagereinheit und PPS-Einheit
        /// </summary>
        decimal faktorLagerZuPPS = 1; // Menge (Lager) * FaktorLagerzuPPS = Menge (PPS)
        /// <summary>
        /// Der Maximalbestand
        /// </summary>
        public decimal MaxBestand;
        public decimal MinBestand;
        public decimal NormBestand;
        /// <summary>
        /// Die Menge an im Fertigungsauftrag produzierten Artikeln
        /// </summary>
        public decimal Produziert;
        /// <summary>
        /// Der Rabatt für die Auftragsposition
        /// </summary>
        public decimal Rabatt;
        /// <summary>
        /// Der Reserviert-Bestand
        /// </summary>
        public decimal Reserviert;
        /// <summary>
        /// Das Verfügt des Artikels
        /// </summary>
        public decimal Verfügt;
        public int ArtikelID;
        /// <summary>
        /// Die ID des Lieferantenartikels
        /// </summary>
        public int LieferantenartikelID;
        /// <summary>
        ///  ID des Lieferanten
        /// </summary>
        public int LieferantID;
        /// <summary>
        ///  Die Artikelnummer des Lieferanten
        /// </summary>
        public string Artikelnummer;
        /// <summary>
        ///  Bemerkungen
        /// </summary>
        public string Bemerkungen;
        /// <summary>
        ///  Bezeichnung 1
        /// </summary>
        public string Bez1;
        /// <summary>
        ///  Bezeichnung 2
        /// </summary>
        public string Bez2;
        /// <summary>
        ///  Der Name des Lieferanten
        /// </summary>
        public string Lieferantenbez;
        /// <summary>
        ///  Die Versionsnummer des Artikels
        /// </summary>
        public string Versionsnummer;
        /// <summary>
        ///  Die Zeichnungsnummer des Artikels
        /// </summary>
        public string Zeichnungsnummer;

        bool inDbAngelegt, isnew;

        /// <summary>
        /// Zeigt an, ob für diesen Artikel bereits eine Anfrage an einen Lieferanten gestellt wurde
        /// </summary>
        public bool PreisanfrageErstellt;

        #endregion

        #region constructors
        /// <summary>
        /// </summary>
        /// <param name="Permanent">Gibt bei setzen des Wertes true an, daas diese Position in die Datenbank einer persistenten Quelle eingetragen werden soll</param>
        public ProduktionsvorschlagPPS(bool Permanent)
        {
            this.user = User.Current;
            this.dbConn = this.user.Datenbankverbindung;
            this.Permanent = Permanent;
            Ausgegraut = false;
            isnew = true;
            LagerEinrichtung einrichtung = LagerEinrichtung.GetEinrichtung();
            // New proposals start on the default warehouse of the stock setup.
            Lager = einrichtung.Standardlager; ;
        }
        /// <summary>
        /// Lädt die Position anhand der ID
        /// </summary>
        /// <param name="ID">ID der persistenten Position</param>
        public ProduktionsvorschlagPPS(int ID)
        {
            this.user = User.Current;
            this.dbConn = this.user.Datenbankverbindung;
            this.Permanent = true;
            this.ID = ID;
            int lieferantenID, artikelID, kundenID;
            using (IDataReaderEx rd = dbConn.getResultReaderEx(
                "SELECT * FROM bedarfsliste WHERE BedarfsListeID=" + this.ID.ToString()))
            {
                // An ID with no row is an error, so the object is never built half-empty.
                if (!rd.Read()) throw new InvalidOperationException(Sprachtools.Translate("Position nicht in Datenbank vorhanden"));
                artikelID = DbConnection.DBToInt(rd["VariantenID"]);
                lieferantenID = DbConnection.DBToInt(rd["LieferantID"]);
                LieferantenartikelID = rd.GetNullsafeInt("LieferantenartikelstammID", 0);
                kundenID = DbConnection.DBToInt(rd["KundenID"]);
                Menge = rd.GetDecimal("fpMenge");
                EKP = rd.GetDecimal("fpEKP");
                Rabatt = rd.GetDecimal("fpRabatt");
                Bemerkungen = rd.GetString("aBemerkungen");
                Lieferfrist = rd.GetZephirDate("dateLieferfrist");
                Lager = LagerManager.GetLagerPlatz(rd.GetInt32("LagerplatzID"));
                PreisanfrageErstellt = rd.GetBoolean("bPreisanfrageErstellt");
                Bez1 = rd.GetString("aBez1");
                Bez2 = rd.GetString("aBez2");
            }
            // -1 stands for no reference in these columns. Setting the properties also fills
            // LieferantID and ArtikelID, and the article setter takes over the PPS unit and
            // factor.
            if (lieferantenID != -1) Lieferant = new Lieferant(lieferantenID);
            if (artikelID != -1) Artikel = Variante.Load(artikelID);
            if (kundenID != -1) Kunde = new Kunde(kundenID);

            // The stock figures are filled only when an article exists. Without one they keep
            // their default of 0, which BestellMengenVorschlag then uses.
            if (Artikel != null) UpdateLagerInformationen();
            // Both IDs are checked against the fields and not the reader. ArtikelID is set only
            // through the Artikel setter, so the "*" marker appears only when neither an article
            // nor a supplier article was loaded.
            if (!DatensatzToolkit.IsValidID(LieferantenartikelID) && !DatensatzToolkit.IsValidID(ArtikelID))
            {
                Artikelnummer = "*";
            }
            inDbAngelegt = true;
            Ausgegraut = false;
        }
        #endregion

        public List<ArtikelBestandsbedingung> ArtikelBestandsbedingungen { get { return artikelBestandsbedingungen; } }

        public List<ArtikelBestandsbedingung> Bestellungen { get { return bestellungen; } }

        public PPSArtikelBedarfsAlgorithmus PPSArtikelBedarfsAlgorithmus
        {
            get { return ppsArtikelBedarfsAlgorithmus; }
            set { ppsArtikelBedarfsAlgorithmus = value; }
        }

        /// <summary>
        ///  Das dem Artikel zugehörige Lieferant
        /// </summary>
        public Lieferant Lieferant
        {
            get
            {
                // The supplier is loaded lazily on first access, and Lieferantenbez is filled only
                // on that load. A supplier handed to the setter leaves Lieferantenbez as it was.
                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(LieferantID) && lieferant == null)
                {
                    lieferant = new Lieferant(LieferantID);
                    Lieferantenbez = lieferant.FirmBez1;
                }
                return lieferant;
            }
            set
            {
                LieferantID = DatensatzToolkit.GetNullSafeID(value);
                lieferant = value;
            }
        }

        /// <summary>
        ///  Die Einheit des Artikels
        /// </summary>
        public Einheit PPSEinheit
        {
            get
            {
                if (!artikelEinheitGeladen) ArtikelEinheitLaden();
                return ppsEinheit;
            }
        }

        /// <summary>
        ///  Der im Auftrag angegebene Artikel
        /// </summary>
        public Variante Artikel
        {
            get
            {
                // Loading the article also takes over its PPS unit and factor, so
                // ArtikelEinheitLaden does not query them again.
                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ArtikelID) && artikel == null)
                {
                    artikel = Variante.Load(ArtikelID);
                    artikelEinheitGeladen = true;
                    ppsEinheit = artikel.BasisArtikel.PPSEinheit;
                    faktorLagerZuPPS = artikel.BasisArtikel.FaktorLagerZuPPS;
                }
                return artikel;
            }
            set
            {
                ArtikelID = DatensatzToolkit.GetNullSafeID(value);
                artikel = value;
                if (value != null)
                {
                    Artikelnummer = value.Artikelnummer;
                    artikelEinheitGeladen = true;
                    ppsEinheit = artikel.BasisArtikel.PPSEinheit;
                    faktorLagerZuPPS = artikel.BasisArtikel.FaktorLagerZuPPS;
                }
                else
                    artikelEinheitGeladen = false;
            }
        }

        /// <summary>
        ///  Der dem Artikel zugehörige Lieferantenartikel
        /// </summary>
        public Lieferantenkatalog Lieferantenartikel
        {
            get
            {
                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(LieferantenartikelID) && lieferantenartikel == null)
                {
                    lieferantenartikel = new Lieferantenkatalog(LieferantenartikelID);
                }
                return lieferantenartikel;
            }
            set
            {
                LieferantenartikelID = DatensatzToolkit.GetNullSafeID(value);
                lieferantenartikel = value;
                if (value != null) Artikelnummer = value.Bestellnummer;
            }
        }

        /// <summary>
        ///  Gibt an, ob die Daten persistent (in der Datenbank) liegen.
        /// </summary>
        public bool Permanent { get; set; }

        /// <summary>
        ///  Die Restmenge aus allen Bestellungen
        /// </summary>
        public decimal BestelltMenge
        {
            get
            {
                decimal m = 0;
                foreach (ArtikelBestandsbedingung abst in Bestellungen)
                    m += abst.Menge;
                return m;
            }
        }
        /// <summary>
        ///  Der Mengenvorschlag aus Anforderungen, Bestellungen und Lagerbestand
        /// </summary>
        public decimal BestellMengenVorschlag
        {
            get
            {
                decimal bestand = 0;
                decimal bestellung = 0;
                foreach (ArtikelBestandsbedingung abst in ArtikelBestandsbedingungen)
                {
                    bestand += abst.Menge;
                }
                foreach (ArtikelBestandsbedingung abst in Bestellungen)
                {
                    bestellung += abst.Menge;
                }
                // The proposal is the open requests minus the open orders, topped up to the target
                // stock set by the chosen rule and less the current stock. For example, requests
                // 10, orders 4, Bestand 3 and MinBestand 5 under MinBestand give 10 - 4 + 5 - 3 =
                // 8.
                decimal sum = bestand - bestellung;
                if (PPSArtikelBedarfsAlgorithmus == PPSArtikelBedarfsAlgorithmus.MinBestand)
                {
                    // Bestand comes from UpdateLagerInformationen and stays 0 until that runs or
                    // when the article has no stock keeping, so the proposal then ignores stock.
                    sum += MinBestand - Bestand;
                }
                else if (PPSArtikelBedarfsAlgorithmus == PPSArtikelBedarfsAlgorithmus.NormBestand)
                {
                    // The target is never below MinBestand, even when NormBestand is set lower.
                    // With Min 5 and Norm 2 the target is 5.
                    sum += Math.Max(MinBestand, NormBestand) - Bestand;
                }
                else
                {
                    // For NullBestand and any other rule the target stock is zero, so the whole
                    // current stock counts against the demand. The result can be negative when
                    // stock and orders exceed the requests.
                    sum += -Bestand;
                }
                return sum;
            }
        }
        /// <summary>
        ///  Der Faktor zwischen Lagereinheit und PPS-Einheit
        /// </summary>
        public decimal FaktorLagerZuPPS
        {
            get
            {
                if (!artikelEinheitGeladen) ArtikelEinheitLaden();
                return faktorLagerZuPPS;
            }
        }
        /// <summary>
        ///  Gesamtwert der Position
        /// </summary>
        public decimal Gesamtwert
        {
            get
            {
                // The value is EKP times Menge reduced by the discount percentage. For example, 10
                // × 2 with 10 % gives 18, assuming ProzentAbschlagen takes the percentage off.
                return FMath.ProzentAbschlagen(EKP * Menge, Rabatt);
            }
        }
        /// <summary>
        /// Die Summe aller Verfügbarkeiten
        /// </summary>
        public decimal VerfügtMenge
        {
            get
            {
                decimal m = 0;
                foreach (ArtikelBestandsbedingung abst in ArtikelBestandsbedingungen)
                    m += abst.Menge;
                return m;
            }
        }
        /// <summary>
        ///  Die ID innerhalb des Systems des Auftrags
        /// </summary>
        public int ID { get; private set; }
        /// <summary>
        ///  Lädt die Einheit
        /// </summary>
        void ArtikelEinheitLaden()
        {
            // The flag is set first so that the fallback path also counts as loaded and the query
            // is not repeated.
            artikelEinheitGeladen = true;
            // With no article the lookup is skipped and the neutral defaults below apply. The same
            // defaults apply when no row is found.
            if (ArtikelID != 0)
            {
                using (IDataReaderEx rd = dbConn.getResultReaderEx("SELECT b.fpFaktorVKzuPPS, b.PPSEinheitID FROM basisartikel b JOIN varianten v ON b.BasisartikelID=v.BasisartikelID WHERE VariantenID=" + ArtikelID.ToString()))
                {
                    if (rd.Read())
                    {
                        faktorLagerZuPPS = rd.GetDecimal("fpFaktorVKzuPPS");
                        ppsEinheit = EinheitenTabelle.GetEinheitByID(rd.GetNullsafeInt("PPSEinheitID", 0));
                        return;
                    }
                }
            }
            faktorLagerZuPPS = 1;
            ppsEinheit = null;
        }

        /// <summary>
        ///  Entfernt den Datensatz aus der Datenbank
        /// </summary>
        public void Delete()
        {
            if (inDbAngelegt)
            {
                try
                {
                    dbConn.DeleteRow("BedarfsListe", "BedarfsListeID=" + ID.ToString());
                    inDbAngelegt = false;
                }
                catch (DatabaseLibrary.ZephirConstraintException)
                {
                    // A constraint violation means other records still refer to this row. The row
                    // then stays, and inDbAngelegt stays true.
                    throw new System.ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gelöscht werden"));
                }
            }
        }
        /// <summary>
        ///  Gibt zurück, ob das Objekt gleich dem Parameter Obj ist.
        /// </summary>
        /// <param name="Obj">Objekt mit dem verglichen wird</param>
        /// <returns>true, wenn das Objekt gleich ist</returns>
        public override bool Equals(object Obj)
        {
            // Throws when Obj is not a ProduktionsvorschlagPPS or is null. Two proposals count as
            // equal when they have the same article and the same storage place, regardless of
            // quantity or supplier.
            ProduktionsvorschlagPPS b = (ProduktionsvorschlagPPS)Obj;
            return
                DatensatzToolkit.Vergleich(Artikel, b.Artikel)
                && DatensatzToolkit.Vergleich(Lager, b.Lager);
        }
        /// <summary>
        ///  Erzeugt einen Hash für den Auftrag
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses the same two keys as Equals, so equal proposals get equal hash codes.
            return ArtikelID ^ DatensatzToolkit.GetNullSafeID(Lager);
        }
        /// <summary>
        /// Allokiert eine neue ID
        /// </summary>
        void Insert()
        {
            // The new ID is taken inside the transaction opened in Save, and only an empty row is
            // inserted. UpdateValues writes all columns afterwards.
            ID = dbConn.NextAvailableID("BedarfsListe", "BedarfsListeID");
            dbConn.nonquery(
                "insert into BedarfsListe (BedarfsListeID) " +
                "values(" + ID.ToString() + ")");
        }
        /// <summary>
        ///  Speichert die Daten
        /// </summary>
        public void Save()
        {
            if (Permanent)
            {
                try
                {
                    // Insert and update run in one transaction, so a failing update does not leave
                    // an empty row behind.
                    user.Datenbankverbindung.BeginTransaction_OBSOLETE();
                    if (isnew)
                    {
                        Insert();
                    }
                    dbConn.UpdateValues("BedarfsListe", "BedarfsListeID=" + ID.ToString(),
                        new Parameter("VariantenID", Artikel),
                        new Parameter("LieferantenartikelstammID", Lieferantenartikel),
                        new Parameter("aBemerkungen", Bemerkungen),
                        new Parameter("fpMenge", Menge),
                        new Parameter("fpEKP", EKP),
                        new Parameter("fpRabatt", Rabatt),
                        new Parameter("LieferantID", Lieferant),
                        new Parameter("dateLieferfrist", Lieferfrist),
                        new Parameter("LagerplatzID", Lager),
                        new Parameter("bPreisanfrageErstellt", PreisanfrageErstellt),
                        new Parameter("aBez1", Bez1),
                        new Parameter("aBez2", Bez2));
                    user.Datenbankverbindung.Commit_OBSOLETE();
                    // isnew is reset only after the commit, so a rolled-back first save inserts again.
                    isnew = false;
                    inDbAngelegt = true;
                }
                catch (Exception)
                {
                    user.Datenbankverbindung.Rollback_OBSOLETE();
                    throw;
                }
            }
            else
            {
                // A proposal that is not permanent is removed from the database if it was stored
                // before, so switching Permanent off and saving deletes the row.
                if (inDbAngelegt) Delete();
            }
        }
        /// <summary>
        ///  Setzt das Artikelbezogene Einheiten-Zeug
        /// </summary>
        public void SetArtikelEinheit(Einheit PPSEinheit, decimal FaktorLagerZuPPS)
        {
            faktorLagerZuPPS = FaktorLagerZuPPS;
            ppsEinheit = PPSEinheit;
            artikelEinheitGeladen = true;
        }

        /// <summary>
        /// Lädt den Bestand des Lagers des Artikels
        /// </summary>
        public void UpdateLagerInformationen()
        {
            // Stock figures are read only for articles with stock keeping. All other cases are set
            // to 0 so that old values from a previous article do not remain.
            if (Lager != null && Artikel != null && Artikel.BasisArtikel.Bestandführung)
            {
                LagerVariante info = new LagerVariante(Artikel, Lager);
                this.Bestand = info.Bestand;
                this.Bestellt = info.Bestellt;
                this.Verfügt = info.Verfügt;
                this.Reserviert = info.Reserviert;
                this.Produziert = info.InProduktion;
                this.NormBestand = info.Norm;
                this.MinBestand = info.Min;
                this.MaxBestand = info.Max;
            }
            else
            {
                this.Bestand = 0;
                this.Bestellt = 0;
                this.Verfügt = 0;
                this.Produziert = 0;
                this.Reserviert = 0;
                this.NormBestand = 0;
                this.MinBestand = 0;
                this.MaxBestand = 0;
            }
        }

        /// <summary>
        ///  Rechnet die Menge in VK-Einheit in die Anzahl der PPS-Einheiten um. 
        /// </summary>
        /// <param name="MengeVkEinheit"></param>
        /// <returns></returns>
        public decimal VkEinheitZuPpsEinheit(decimal MengeVkEinheit)
        {
            // Menge (Lager) * FaktorLagerZuPPS = Menge (PPS). For example, a factor of 0.5 turns
            // 10 sales units into 5 PPS units. The factor is loaded on first use.
            return MengeVkEinheit * FaktorLagerZuPPS;
        }
    }
    public class ArtikelBestandsbedingung
    {
        public int BelegID
        {
            get
            {
                DatenLaden();
                return this.belegID;
            }
        }


        public Geschäftspartner Geschäftspartner
        {
            get
            {
                DatenLaden();
                // DatenLaden may fill GeschäftspartnerID first, so it has to run before the ID is
                // checked.
                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(GeschäftspartnerID) && gp == null)
                {
                    gp = Geschäftspartner.GeschäftspartnerLaden(GeschäftspartnerID);
                }
                return gp;
            }
        }

        public int GeschäftspartnerID { get; private set; }

        public Variante Artikel
        {
            get
            {
                if (artikel == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ArtikelID))
                    artikel = Variante.Load(ArtikelID);
                return artikel;
            }
        }

        public int ArtikelID { get; private set; }

        public decimal Menge => ProduktionMenge?.Wert ?? 0;
        public WertEinheit ProduktionMenge { get; set; }
        public WertEinheit Restmenge { get; set; }

        public IBeleg Beleg
        {
            get
            {
                DatenLaden();
                // Returns null without loading when neither a document nor a document ID is known.
                // Otherwise the loaded document is cached for later calls.
                if (beleg == null && belegID == 0) return null;
                return beleg ?? (beleg = BelegController.BelegLaden(belegID, false));
            }
            set
            {
                beleg = value;
            }
        }

        public ZephirDate Lieferfrist { get; }
        public ZephirDate Lieferfrist2 { get; }
        public bool IstFix { get; }
        public ZephirDate Belegdatum { get; }
        public bool Abrufauftrag { get; set; }
        public string Bezeichnung
        {
            get
            {
                DatenLaden();
                return bezeichnung;
            }
        }
        /// <summary>
        /// Die Kundenbestellung/,Fertigungsauftragsnummer und der aktuelle Lagerbestand
        /// </summary>
        public string BelegPosBezeichnung { get;  }
        /// <summary>
        /// Beleg-Typ des Belegs, welcher den Bedarf bedingt
        /// </summary>
        public BelegTyp BelegTyp;
        /// <summary>
        /// Gibt die Chance an, dass Bestand verfügbar wird
        /// </summary>
        public int Chance { get; set; }
        /// <summary>
        /// Gibt an, für welche Lagerplanung die Anforderung generiert wurde
        /// </summary>
        public int LagerplanungID { get; set; }
        /// <summary>
        /// Die BestellungArtikelPositionenID der Bestellung, welche angeforderten Bestand dekt.
        /// 0 falls das noch nicht geschehen ist.
        /// </summary>
        public int BestellungArtikelPositionenID { get; private set; }
        public long BelegNummer;

        private WaWi.Geschäftspartner.Geschäftspartner gp;
        public int GeschäftspartnerNummer;
        public string GeschäftspartnerToString;
        private Variante artikel;
        private IBeleg beleg;
        private int belegID;
        private string bezeichnung;
        public ArtikelBestandsbedingung(int gpID, int gpNummer, string gpBez, int artikelID, WertEinheit menge, ZephirDate BelegDatum, ZephirDate lieferfrist, ZephirDate lieferfrist2, bool isFix, int belegID, long belegNummer, BelegTyp belegTyp, int bestellungArtikelPositionenID, string BelegPosBezeichnung)
        {
            GeschäftspartnerID = gpID;
            GeschäftspartnerNummer = gpNummer;
            GeschäftspartnerToString = gpBez;
			ArtikelID = artikelID;
            ProduktionMenge = menge;
            this.Belegdatum = BelegDatum;
            this.Lieferfrist = lieferfrist;
            this.Lieferfrist2 = lieferfrist2;
            IstFix = isFix;
            this.belegID = belegID;
            BelegNummer = belegNummer;
            this.BelegTyp = belegTyp;
            // Restmenge starts equal to the requested quantity and is the same WertEinheit object
            // as ProduktionMenge until one of the two is reassigned.
            Restmenge = menge;
            
            BestellungArtikelPositionenID = bestellungArtikelPositionenID;

            this.BelegPosBezeichnung = BelegPosBezeichnung;
        }

        /// <summary>
        /// Lädt Geschäftspartner, Beleg und Bezeichnung zur Lagerplanung aus den Einkaufsbelegen nach.
        /// </summary>
        public void DatenLaden()
        {
            // Loads only for demands that come from a stock planning and whose business partner is
            // not yet known. Once a partner ID is set, every later call returns here, so the query
            // runs at most once per successful load.
            if (!DatabaseLibrary.Base.DatensatzToolkit.IsValidID(LagerplanungID) ||
                DatabaseLibrary.Base.DatensatzToolkit.IsValidID(this.GeschäftspartnerID))
                return;
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("(select BelegID, b.GeschaeftspartnerID, aLieferantenBez\r\n\t\t\t\tfrom einkaufbeleg b,bestellungartikelpositionen bap\r\n\t\t\t\twhere bap.BestellungID=b.BelegID and bap.lagerplanungID=" + LagerplanungID.ToString() + ")" +
                                                                                                                                                         "union" +
                                                                                                                                                         "(\r\n\r\n\t\t\t\tselect BelegID, b.GeschaeftspartnerID, aLieferantenBez\r\n\t\t\t\tfrom einkaufbeleg b,bestellungartikelpositionen bap,stklst_positionen spos\r\n\t\t\t\twhere spos.StuecklistenID=bap.StuecklisteID and bap.BestellungID=b.BelegID \r\n\t\t\t\tand spos.art=" + ((int)WindowsControlLibrary.Belege.PositionsTyp.Stückliste).ToString() + " and spos.lagerplanungID=" + LagerplanungID.ToString() + ")" +
                                                                                                                                                         "union" +
                                                                                                                                                         "(\r\n\r\n\t\t\t\tselect BelegID, b.GeschaeftspartnerID, aLieferantenBez\r\n\t\t\t\tfrom (einkaufbeleg b, bestellungartikelpositionen bap)\t\r\n\t\t\t\tjoin stklst_positionen sp1 on sp1.StuecklistenID=bap.StuecklisteID and sp1.art=" + ((int)WindowsControlLibrary.Belege.PositionsTyp.Artikelgruppenstückliste).ToString() + " join stklst_positionen sp2 on sp2.StuecklistenID=sp1.artikelID and sp2.art=" + ((int)WindowsControlLibrary.Belege.PositionsTyp.Stückliste).ToString() + " where bap.BestellungID=b.BelegID and sp2.lagerplanungID=" + LagerplanungID.ToString() + ")" +
                                                                                                                                                         "union" +
                                                                                                                                                         "(\r\n\r\n\t\t\t\tselect BelegID, b.GeschaeftspartnerID, aLieferantenBez from \r\n\t\t\t\teinkaufbeleg b\r\n\t\t\t\tleft join FeAuftragBelegZuordnung fabz on b.belegID=fabz.wawiBelegID\r\n\t\t\t\tjoin fertigungsauftrag feau on feau.auftragID=fabz.feAuftragID\r\n\t\t\t\tjoin fertigungsauftragsposition fap on fap.barchiv=0 AND fap.AuftragID=feau.AuftragID and fap.fapgeloeschtid IS NULL\r\n\t\t\t\tjoin Entnahmevorschlag ev on ev.fapID=fap.PositionID and reservID = " + LagerplanungID.ToString() + ")"))
            {
                // When several purchase documents cover the same planning, no single partner or
                // document can be chosen. Only the description is set, so the partner ID stays
                // invalid and the query runs again on the next access.
                if (rd.Rows > 1)
                {
                    bezeichnung = WaWi.Belege.Bedarfsliste.ArtikelBestandsbedingung.MehrereKunden;
                    return;
                }
                if (rd.Read())
                {
                    GeschäftspartnerID = rd.GetInt32("GeschaeftspartnerID");
                    this.belegID = rd.GetInt32("BelegID");
                    this.bezeichnung = rd.GetString("aLieferantenBez");
                    return;
                }
                // No purchase document covers the planning, so the demand is shown as a stock
                // order. The partner ID stays unset here as well, so the lookup repeats on each
                // access.
                bezeichnung = Sprachtools.Translate("Lagerauftrag");
            }
        }
    }
}
