/*
 * Holds one purchase suggestion row of the bedarfsliste table: an article variant or supplier
 * article, an optional supplier and customer, a storage place, prices, and stock figures used to
 * propose an order quantity. A position is either created empty, which picks the default storage
 * place, or loaded by ID from the table joined with supplier article, variant, supplier and
 * currency data. Related objects (variant, supplier article, supplier, customer) are kept as IDs
 * and loaded lazily on first property access, and reloaded when the ID changes. Price setters
 * recompute the discounted unit price through Belege.PositionsGesamtpreisBerechnen, and
 * UpdateLagerInformationen copies stock figures from LagerVariante.
 * BestellMengenVorschlagBerechnen then combines those figures with the Aufträge and Bestellungen
 * lists, optionally with dated lagerplanung rows. Save writes the row inside a transaction, and
 * Delete removes it.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Collections.Generic;
using System.Data;
using System;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Bedarfsliste
{
    /// <summary>
    /// Two suggestions are equal when their variant and storage place match, so a set or dictionary
    /// of suggestions holds at most one entry per article and storage place, whatever the supplier
    /// or price.
    /// </summary>
    public class Einkaufsvorschlag : IDatabaseRow
    {
        private DbConnection dbConn;
        public WaWiEinheit WaWiEinheit;
        public PositionsTyp postyp;
        private Variante artikel;
        private Kunde kunde;
        private Lieferant lieferant;

        private List<ExtendedLagerInfo> extendedLagerInfos = new List<ExtendedLagerInfo>();
        public List<ExtendedLagerInfo> ExtendedLagerInfos => extendedLagerInfos;

        /// <summary>
        /// Starts true; the Lager setter sets it to false, so after any assignment to Lager it says
        /// whether a storage place was set explicitly, not whether one exists.
        /// </summary>
        public Boolean LeeresLager = true;
        private Lieferantenkatalog lieferantenartikel;
        private ZephirDate letzteBestellung;
        private ZephirDate letztePreisanfrage;
        public ZephirDate Lieferfrist;
        private LagerPlatz lager;

        /// <summary>
        /// Chooses the base quantity in BestellMengenVorschlagBerechnen; with the default
        /// NullBestand that base stays 0 and only orders, assignments and planning entries count.
        /// </summary>
        private ArtikelBedarfsAlgorithmus alg = ArtikelBedarfsAlgorithmus.NullBestand;
        /// <summary>
        /// Filled by the caller; Aufträge raise the computed requirement and Bestellungen lower it,
        /// and the Beleg and production order IDs of both select the lagerplanung rows for the
        /// time-based calculation.
        /// </summary>
        private List<ArtikelBestandsbedingung> aufträge = new List<ArtikelBestandsbedingung>();

        private List<ArtikelBestandsbedingung> bestellungen = new List<ArtikelBestandsbedingung>();

        private List<ArtikelBestandsbedingung> fertigungsaufträge = new List<ArtikelBestandsbedingung>();

        public bool Ausgegraut;
        /// <summary>
        /// Set when the matching variant of BestellMengenVorschlagBerechnen has run; a call with
        /// Cached=true then returns the stored value without reading the lists or the database
        /// again.
        /// </summary>
        private bool bestellMengenVorschlag_mitNullSchranke_cached = false;
        private bool bestellMengenVorschlag_summiert_cached = false;
        public bool BestellungErstellt;
        /// <summary>
        /// True once a row exists in bedarfsliste; Delete does nothing while it is false, and Save
        /// sets it after a successful commit.
        /// </summary>
        private bool inDbAngelegt;
        /// <summary>
        /// When true, Save first reserves an ID and inserts a bare row before writing the columns.
        /// </summary>
        private bool isnew;
        public bool KonditionsArtikel;
        /// <summary>
        /// When set and Lager is not null, the last-order, last-price-inquiry and lagerplanung
        /// queries are restricted to this storage place.
        /// </summary>
        private bool lagersplitten;
        public bool LieferantenartikelkatalogGeprüft;
        /// <summary>
        /// A non-permanent position is never written: Save deletes any existing row for it instead.
        /// </summary>
        private bool permanent;
        private bool preisanfrageErstellt;
        public decimal Bestand;
        private decimal bestellMengenVorschlag_mitNullSchranke;
        private decimal bestellMengenVorschlag_summiert;
        public decimal Bestellt;
        private decimal ekp;
        private decimal einzelpreisRabattiert;
        public decimal InFAaberEingelagert;
        public decimal InProduktion;
        public decimal lieferantenrabatt;
        public decimal MaxBestand;
        public decimal MengeAU;
        public decimal MengeVK;

        public decimal MengeVKMitSchranke;
        public decimal MinBestand;
        public decimal NormBestand;
        public decimal Produziert;
        private decimal rabatt;
        public decimal Rückgabe;
        public decimal Rücknahme;
        public decimal Reserviert;
        public decimal Verfügt;
        public int ArtikelID;

        public int FremdleistungFAPID;
        private int bestellpositionID;
        private int id;

        public bool isBestellt;
        public bool isTeilBestellt;
        public int KundenID;
        public int LagerplanungID;
        public int LieferantenartikelID;
        public int LieferantID;

        /// <summary>
        ///   Liste aller in der Bedarfsliste vorhandenen und dieser Postion zugeordneten
        ///   Bestellungen.
        /// </summary>
        private List<Tuple<int, decimal, int>> bestellungpositionIDs = new List<Tuple<int, decimal, int>>();

        public String Artikelnummer = "";
        public String Bemerkungen = "";
        public String Bez1 = "";
        public String Bez2 = "";
        public String Einheit = "";
        private String lieferantenbez = "";
        private String bestellNr = "";
        public String währungskürzel = "";
        public int? ProjektID = 0;

        /// <summary>
        /// Builds a new, unsaved position on the default storage place from LagerEinrichtung; no ID
        /// is assigned until the first Save of a permanent position.
        /// </summary>
        public Einkaufsvorschlag(Boolean Permanent, Boolean Lagersplitten = false)
        {
            dbConn = DbConnection.Current;
            permanent = Permanent;
            Ausgegraut = false;
            isnew = true;
            var LagerEinrichtung = WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung();
            Lager = LagerEinrichtung.Standardlager;
            // The Lager setter above cleared LeeresLager; it is set back so the default storage
            // place does not count as explicitly chosen.
            LeeresLager = true;
            lagersplitten = Lagersplitten;
        }

        /// <summary>
        /// Loads an existing row by ID and throws InvalidOperationException when none exists.
        /// Several values go through property setters, so the order of assignments affects derived
        /// prices and lazy loading.
        /// </summary>
        public Einkaufsvorschlag(int ID, Boolean Lagersplitten = false)
        {
            dbConn = DbConnection.Current;
            // A loaded row already exists in the table, so it is treated as permanent and Save
            // updates it instead of deleting it.
            Permanent = true;
            id = ID;
            lagersplitten = Lagersplitten;

            // The supplier's firm name and currency come from the kunden table joined on
            // LieferantID, and the currency short name is read through that record's WaehrungID.
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT b.*," +
            "l.abestellnummer," +
            "v.aartikelnummer," +
            "k.aFirm1," +
            "w.aKuerzel " +
            "FROM " +
            "bedarfsliste b " +
            "LEFT JOIN lieferantenartikelstamm l ON l.lieferantenartikelstammid=b.lieferantenartikelstammid " +
            "LEFT JOIN varianten v ON v.variantenid=b.variantenid " +
            "LEFT JOIN kunden k ON k.KundenID = b.LieferantID " +
            "LEFT JOIN waehrung w ON w.waehrungID = k.WaehrungID " +
            "WHERE b.bedarfslisteid=" + ID))
            {
                if (!reader.Read())
                {
                    throw new InvalidOperationException(Sprachtools.Translate("Position nicht in Datenbank vorhanden"));
                }

                ArtikelID = reader.GetNullsafeInt("VariantenID");
                LieferantID = reader.GetNullsafeInt("LieferantID");
                Lieferantenbez = reader.GetNullsafeString("aFirm1");

                var kürzel = reader.GetNullsafeString("aKuerzel");
                // A supplier without a currency, or with an empty short name, falls back to the
                // current Mandant's currency.
                währungskürzel = kürzel == "" || kürzel == null ? Mandant.Current.Währung.Kurzbez : kürzel;
                LieferantenartikelID = reader.GetNullsafeInt("lieferantenartikelstammid");
                KundenID = reader.GetNullsafeInt("KundenID");
                MengeVK = reader.GetDecimal("fpMenge");
                // The EKP setter recomputes EinzelpreisRabattiert and may lazy-load the variant,
                // because ArtikelID is already set at this point.
                EKP = reader.GetDecimal("fpEKP");
                Rabatt = reader.GetDecimal("fpRabatt");
                EinzelpreisRabattiert = reader.GetDecimal("fpEinzelPreisRabattiert");
                // The Lieferantenrabatt setter recomputes EinzelpreisRabattiert from ekp, so after
                // loading, the value read from fpEinzelPreisRabattiert is replaced by the
                // recomputed one.
                Lieferantenrabatt = reader.GetDecimal("fpEKRabatt");
                Bemerkungen = reader.GetString("aBemerkungen");
                KonditionsArtikel = reader.GetBoolean("bKonditionsartikel");
                Lieferfrist = reader.GetZephirDate("dateLieferfrist");
                // A null storage place in the row means the default storage place, and assigning
                // through Lager clears LeeresLager.
                Lager = reader.IsDBNull("LagerplatzID")
                    ? LagerEinrichtung.GetEinrichtung().Standardlager
                    : LagerManager.GetLagerPlatz(reader.GetInt32("LagerplatzID"));
                PreisanfrageErstellt = reader.GetBoolean("bPreisanfrageErstellt");
                Bez1 = reader.GetString("aBez1");
                Bez2 = reader.GetString("aBez2");
                Einheit = reader.GetString("aEinheit");
                FremdleistungFAPID = reader.GetNullsafeInt("fremdleistungfapid");

                // The variant's article number takes priority; without a variant, the supplier
                // article's order number is shown, or "" when neither join matched.
                Artikelnummer = reader.IsDBNull("aArtikelnummer")
                    ? reader.GetNullsafeString("aBestellnummer")
                    : Artikelnummer = reader.GetString("aArtikelnummer");
            }

            // The Artikel getter lazy-loads the variant, so stock figures are read only for rows
            // with a loadable variant and otherwise keep their zero defaults.
            if (Artikel is not null)
            {
                UpdateLagerInformationen();
            }

            // A position with neither a supplier article nor a variant gets "*" instead of an
            // article number.
            if (!DatensatzToolkit.IsValidID(LieferantenartikelID) && !DatensatzToolkit.IsValidID(ArtikelID))
            {
                Artikelnummer = "*";
            }

            // isnew stays false for loaded rows, so Save goes straight to the update.
            inDbAngelegt = true;
            Ausgegraut = false;
        }

        /// <summary>
        /// Date of the most recent change of an einkaufbeleg of one fixed BelegTyp that contains
        /// this variant, optionally limited to the storage place. With ArtikelID 0 or no match it
        /// yields DateTime.MinValue.
        /// </summary>
        public ZephirDate LetzteBestellung
        {
            get
            {
                if (letzteBestellung == null && ArtikelID != 0)
                {
                    using (IDataReaderEx reader =
                        dbConn.getResultReaderEx("SELECT " +
                            "MAX(b.dateLetzteAenderung) AS dateLetzteAenderung " +
                            "FROM bestellungartikelpositionen p " +
                            "JOIN einkaufbeleg b ON p.BestellungID=b.BelegID " +
                            "WHERE b.BelegTyp=-1073741822 " +
                            "AND p.ArtikelID=" + ArtikelID +
                            (lagersplitten && Lager != null ? " AND p.LagerplatzID=" + Lager.ID : "")))
                    {
                        if (reader.Read() && !reader.IsDBNull("dateLetzteAenderung"))
                        {
                            letzteBestellung = new ZephirDate(reader.GetDateTime("dateLetzteAenderung"));
                        }
                    }
                }

                // The MinValue fallback is cached in the field, so a variant without such
                // documents is not queried again on later reads.
                return letzteBestellung ?? (letzteBestellung = new ZephirDate(DateTime.MinValue));
            }
            set => letzteBestellung = value;
        }

        /// <summary>
        /// Same lookup as LetzteBestellung but for a different BelegTyp; PreisanfrageErstellt
        /// compares the two dates.
        /// </summary>
        public ZephirDate LetztePreisanfrage
        {
            get
            {
                if (letztePreisanfrage == null && ArtikelID != 0)
                {
                    using (IDataReaderEx reader =
                        dbConn.getResultReaderEx("SELECT " +
                            "MAX(b.dateLetzteAenderung) AS dateLetzteAenderung " +
                            "FROM bestellungartikelpositionen p " +
                            "JOIN einkaufbeleg b ON p.BestellungID=b.BelegID" +
                            " WHERE b.BelegTyp=-1073741823" +
                            $" AND p.ArtikelID={ArtikelID}" +
                            (lagersplitten && Lager != null ? " AND p.LagerplatzID=" + Lager.ID : "")))
                    {
                        if (reader.Read() && !reader.IsDBNull("dateLetzteAenderung"))
                        {
                            letztePreisanfrage = new ZephirDate(reader.GetDateTime("dateLetzteAenderung"));
                        }
                    }
                }

                if (letztePreisanfrage == null)
                {
                    letztePreisanfrage = new ZephirDate(DateTime.MinValue);
                }

                return letztePreisanfrage;
            }
            set => letztePreisanfrage = value;
        }

        public List<ArtikelBestandsbedingung> Aufträge => aufträge;

        public List<ArtikelBestandsbedingung> Bestellungen => bestellungen;

        public List<ArtikelBestandsbedingung> Fertigungsaufträge => fertigungsaufträge;

        public ArtikelBedarfsAlgorithmus ArtikelBedarfsAlgorithmus
        {
            get => alg;
            set => alg = value;
        }

        /// <summary>
        /// Loads the supplier lazily from LieferantID. A failing first load is swallowed and leaves
        /// the property null, so the supplier name stays as loaded or last set.
        /// </summary>
        public Lieferant Lieferant
        {
            get
            {
                if (DatensatzToolkit.IsValidID(LieferantID) && lieferant == null)
                {
                    try
                    {
                        lieferant = new Lieferant(LieferantID);
                        Lieferantenbez = lieferant.FirmBez1;
                    }
                    catch
                    {
                    }
                }

                // Covers LieferantID being changed directly after a supplier was loaded: an ID of
                // 0 drops the object, any other ID reloads it, and here a failing load is not
                // swallowed.
                if (lieferant is not null && lieferant.ID != LieferantID)
                {
                    if (LieferantID == 0)
                    {
                        lieferant = null;
                    }
                    else
                    {
                        lieferant = new Lieferant(LieferantID);
                        Lieferantenbez = lieferant.FirmBez1;
                    }
                }

                return lieferant;
            }
            // Keeps LieferantID and the cached name in step with the assigned object; null gives
            // ID 0 through GetNullSafeID and an empty name.
            set
            {
                LieferantID = DatensatzToolkit.GetNullSafeID(value);
                lieferant = value;
                Lieferantenbez = lieferant == null ? "" : lieferant.FirmBez1;
            }
        }

        /// <summary>
        /// Same lazy pattern as Lieferant, keyed by KundenID; a failed load is not caught here.
        /// </summary>
        public Kunde Kunde
        {
            get
            {
                if (DatensatzToolkit.IsValidID(KundenID) && kunde is null)
                {
                    kunde = new Kunde(KundenID);
                }

                if (kunde is not null && kunde.ID != KundenID)
                {
                    kunde = KundenID == 0 ? null : new Kunde(KundenID);
                }

                return kunde;
            }
            set
            {
                KundenID = DatensatzToolkit.GetNullSafeID(value);
                kunde = value;
            }
        }

        public LagerPlatz Lager
        {
            get => lager;
            set
            {
                lager = value;
                LeeresLager = false;
            }
        }

        /// <summary>
        /// Lazy-loads the variant through Variante.Load. The setter also overwrites Artikelnummer,
        /// so whichever of Artikel or Lieferantenartikel is assigned last decides the displayed
        /// number.
        /// </summary>
        public Variante Artikel
        {
            get
            {
                if (DatensatzToolkit.IsValidID(ArtikelID) && artikel is null)
                {
                    artikel = Variante.Load(ArtikelID);
                }
                return artikel;
            }
            set
            {
                ArtikelID = DatensatzToolkit.GetNullSafeID(value);
                artikel = value;
                if (value is not null)
                {
                    Artikelnummer = value.Artikelnummer;
                }
            }
        }

        /// <summary>
        /// Lazy-loads the supplier catalogue entry; assigning one replaces Artikelnummer with its
        /// order number.
        /// </summary>
        public Lieferantenkatalog Lieferantenartikel
        {
            get
            {
                if (DatensatzToolkit.IsValidID(LieferantenartikelID) && lieferantenartikel == null)
                {
                    lieferantenartikel = new Lieferantenkatalog(LieferantenartikelID);
                }
                return lieferantenartikel;
            }
            set
            {
                LieferantenartikelID = DatensatzToolkit.GetNullSafeID(value);
                lieferantenartikel = value;
                if (value is not null)
                {
                    Artikelnummer = value.Bestellnummer;
                }
            }
        }

        /// <summary>
        /// A supplier article's order number wins over the stored bestellNr, so setting BestellNr
        /// has no visible effect while a supplier article is linked.
        /// </summary>
        public String BestellNr
        {
            get
            {
                if (Lieferantenartikel is not null)
                {
                    return lieferantenartikel.Bestellnummer;
                }
                return bestellNr;
            }
            set => bestellNr = value;
        }

        /// <summary>
        /// The purchasing unit comes from the supplier article first, then the variant's base
        /// article, else null.
        /// </summary>
        public WaWiEinheit EkEinheit
        {
            get
            {
                if (Lieferantenartikel is not null)
                {
                    return Lieferantenartikel.WaWiEinheit;
                }
                else if (Artikel is not null)
                {
                    return Artikel.BasisArtikel.EkEinheit;
                }
                else
                {
                    return null;
                }
            }
        }

        public Boolean IsFremdleistung => FremdleistungFAPID > 0;

        public Boolean Permanent
        {
            get => permanent;
            set => permanent = value;
        }

        /// <summary>
        /// True when the last price inquiry is later than the last order, or when the flag is set.
        /// For example, an inquiry dated the 5th and an order dated the 3rd give true. When both
        /// dates are MinValue, only the flag decides. Reading it may run both date queries.
        /// </summary>
        public Boolean PreisanfrageErstellt
        {
            get => LetztePreisanfrage.Datum > LetzteBestellung.Datum || preisanfrageErstellt;
            set => preisanfrageErstellt = value;
        }

        /// <summary>
        /// Setting the purchase price recomputes the discounted unit price for quantity 1. The
        /// supplier discount is ignored (0) when the base article does not allow position
        /// discounts, and the decimal places come from ZephirEinrichtung.
        /// </summary>
        public decimal EKP
        {
            get => ekp;
            set
            {
                ekp = value;
                EinzelpreisRabattiert = Belege.Base.Belege.PositionsGesamtpreisBerechnen(ekp, 1, 1,
                    Artikel is not null && !Artikel.BasisArtikel.PositionsRabatt ? 0 : Lieferantenrabatt,
                    ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS);
            }
        }

        public decimal EinzelpreisRabattiert
        {
            get
            {
                // Recomputes lazily when the stored value is 0 but a price exists; a 100% discount
                // is excluded because 0 is then the correct result. For example, ekp 10 with
                // discount 100 keeps 0 without recomputing.
                if (einzelpreisRabattiert == 0 && ekp != 0 && Lieferantenrabatt != 100)
                {
                    einzelpreisRabattiert =
                        Belege.Base.Belege.PositionsGesamtpreisBerechnen(ekp, 1, 1,
                            Artikel is not null && !Artikel.BasisArtikel.PositionsRabatt ? 0 : Lieferantenrabatt,
                            ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS);
                }

                return einzelpreisRabattiert;
            }
            set => einzelpreisRabattiert = value;
        }

        /// <summary>
        /// Purchase price per stock unit in the Mandant currency: ekp is divided by the supplier
        /// article's conversion factor and, for a foreign currency, by its exchange rate. For
        /// example, ekp 12, factor 12 and rate 1.1 give about 0.909. A factor of 0 raises
        /// DivideByZeroException.
        /// </summary>
        public decimal EKPvkEinheitInMW
        {
            get
            {
                if (Lieferantenartikel == null)
                {
                    return ekp;
                }

                decimal result = ekp /
                                 lieferantenartikel.FaktorEkZuLagerZurBerechnung;
                if (
                    lieferantenartikel.Währung is not null &&
                    lieferantenartikel.Währung.ID != Mandant.Current.WährungID)
                {
                    result /= lieferantenartikel.Währung.FremdwährungsKurs;
                }

                return result;
            }
        }

        /// <summary>
        /// Same conversion as EKPvkEinheitInMW applied to the discounted price; it reads the field
        /// directly, so the lazy recomputation in the EinzelpreisRabattiert getter does not run
        /// here.
        /// </summary>
        public decimal EKPRabattiertvkEinheitInMW
        {
            get
            {
                if (Lieferantenartikel == null)
                {
                    return einzelpreisRabattiert;
                }

                decimal result = einzelpreisRabattiert /
                                 lieferantenartikel.FaktorEkZuLagerZurBerechnung;
                if (
                    lieferantenartikel.Währung is not null &&
                    lieferantenartikel.Währung.ID != Mandant.Current.WährungID)
                {
                    result /= lieferantenartikel.Währung.FremdwährungsKurs;
                }

                return result;
            }
        }

        /// <summary>
        /// Falls back from the supplier article to the base article, and to 1 when neither is
        /// known, so callers can always multiply or divide by it.
        /// </summary>
        public decimal FaktorEkZuLagerZurAnzeige
        {
            get
            {
                if (Lieferantenartikel == null)
                {
                    return Artikel == null ? 1 : artikel.BasisArtikel.FaktorEkZuLagerZurAnzeige;
                }

                return lieferantenartikel.FaktorEkZuLagerZurAnzeige;
            }
        }

        public decimal FaktorEkZuLagerZurBerechnung
        {
            get
            {
                if (Lieferantenartikel == null)
                {
                    return Artikel == null ? 1 : Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung;
                }

                return Lieferantenartikel.FaktorEkZuLagerZurBerechnung;
            }
        }

        /// <summary>
        /// Like the EKP setter, assigning the discount recomputes EinzelpreisRabattiert from the
        /// current ekp.
        /// </summary>
        public decimal Lieferantenrabatt
        {
            get => lieferantenrabatt;
            set
            {
                lieferantenrabatt = value;
                EinzelpreisRabattiert = Belege.Base.Belege.PositionsGesamtpreisBerechnen(ekp, 1, 1,
                    Artikel is not null && !Artikel.BasisArtikel.PositionsRabatt ? 0 : lieferantenrabatt,
                    ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS);
            }
        }

        public decimal Rabatt
        {
            get => rabatt;
            set => rabatt = value;
        }

        /// <summary>
        /// Discounted per-stock-unit price in the Mandant currency times MengeVK.
        /// </summary>
        public decimal GesamtwertVkEinheitInMW => EKPRabattiertvkEinheitInMW * MengeVK;

        /// <summary>
        ///   Summiert die bereits verfügte Warenmenge.
        /// </summary>
        public decimal VerfügtMenge
        {
            // Adds up Menge over the Aufträge list; an empty list gives 0.
            get
            {
                decimal summeVerfügt = 0;
                foreach (ArtikelBestandsbedingung bed in Aufträge)
                {
                    summeVerfügt += bed.Menge;
                }

                return summeVerfügt;
            }
        }

        public int ID => id;

        public String EKEinheit
        {
            get
            {
                if (Lieferantenartikel == null)
                {
                    return Artikel == null ? "" : artikel.BasisArtikel.EKEinheit;
                }

                return lieferantenartikel.WaWiEinheit.Bezeichnung;
            }
        }

        public String Lieferantenbez
        {
            // Once a supplier object has been loaded, its name is read through the Lieferant
            // property, which may reload it if LieferantID changed; otherwise the stored name is
            // returned.
            get => lieferant != null ? Lieferant.FirmBez1 : lieferantenbez;
            set => lieferantenbez = value;
        }

        public int BestellungpositionID
        {
            get => bestellpositionID;
            set => bestellpositionID = value;
        }

        /// <summary>
        ///  Gibt die mit dieser EVorgeschlagenen Position verknüpften Bestellungen zurück.
        /// <br/> 0 = BestellungID 
        /// <br/> 1 = Menge
        /// <br/> 2 = BestellungpositionID
        /// </summary>
        public List<Tuple<int, decimal, int>> BestellungpositionIDs => bestellungpositionIDs;

        /// <summary>
        /// One dated quantity from lagerplanung. Amounts of planning type ID 1 are stored negated
        /// so that all entries can be summed into a running balance.
        /// </summary>
        private class Liefermenge
        {
            public DateTime Liefertermin;
            public LagerplanungsTyp Lagerplanungstyp;
            public decimal Menge;

            public Liefermenge(decimal Menge, DateTime Liefertermin, LagerplanungsTyp Typ)
            {
                this.Menge = Typ.ID == 1 ? -Menge : Menge;
                this.Liefertermin = Liefertermin;
                Lagerplanungstyp = Typ;
            }
            /// <summary>
            /// Sorts entries by Liefertermin ascending with a quicksort around the middle element's
            /// date and merges entries with equal dates into one by summing their Menge. For
            /// example, D1 +5, D2 -3, D1 +2 becomes D1 +7, D2 -3. The merged entry keeps the first
            /// entry's Lagerplanungstyp, and the input objects are modified. Lists with fewer than
            /// two entries are returned unchanged.
            /// </summary>
            public static List<Liefermenge> QuickSortAndMerge(List<Liefermenge> Liste)
            {

                List<Liefermenge> le, gr;
                List<Liefermenge> eq;
                DateTime pivot;

                // ist Liste sortierbar?
                if (Liste.Count < 2)
                {
                    return Liste;
                }
                // Capacities are only size hints; the lists grow as needed.
                le = new List<Liefermenge>(Liste.Count >> 1);
                gr = new List<Liefermenge>(Liste.Count >> 1);
                eq = new List<Liefermenge>(1);
                pivot = Liste[Liste.Count >> 1].Liefertermin;
                foreach (Liefermenge l in Liste)
                {
                    if (l.Liefertermin < pivot)
                    {
                        le.Add(l);
                    }
                    else if (l.Liefertermin > pivot)
                    {
                        gr.Add(l);

                    }
                    else if (eq.Count == 0)
                    {//l.Liefertermin == pivot
                        eq.Add(l);

                    }
                    else
                    {//es gibt bereits elemente, die so liefern und der pivot existiert bereits durch diese liste
                        // Adds to the first entry with the pivot date instead of keeping a second
                        // entry, so each date appears at most once in the result.
                        eq[0].Menge += l.Menge;
                    }
                }

                if (le.Count > 1)
                {
                    le = QuickSortAndMerge(le);
                }
                if (gr.Count > 1)
                {
                    gr = QuickSortAndMerge(gr);
                }

                le.AddRange(eq);
                if (gr.Count > 0)
                {
                    le.AddRange(gr);
                }

                return le;
            }
        }

        /// <summary>
        /// Proposes an order quantity in one of two ways. With MitNullSchranke and a positive
        /// ArtikelID, it walks dated lagerplanung entries and returns the highest future running
        /// balance, so the result is not below 0. Otherwise it sums Aufträge and Bestellungen into
        /// one figure that may be negative. Each way keeps its own cached result.
        /// </summary>
        public decimal BestellMengenVorschlagBerechnen(Boolean MitNullSchranke, Boolean Cached = false)
        {
            if (Cached)
            {
                if (bestellMengenVorschlag_summiert_cached && !MitNullSchranke)
                {
                    return bestellMengenVorschlag_summiert;
                }

                if (bestellMengenVorschlag_mitNullSchranke_cached && MitNullSchranke)
                {
                    return bestellMengenVorschlag_mitNullSchranke;
                }
            }

            // Starting balance: production already stored, minus quantity in production, minus
            // stock. For example, Bestand 10 with no production gives -10.
            decimal potBestand = InFAaberEingelagert - InProduktion - Bestand;
            decimal result = 0;
            decimal norm = -Bestand;

            // Base quantity by algorithm: MinBestand and MinMaxBestand use the minimum stock,
            // NormBestand uses the larger of minimum and norm stock, and any other algorithm keeps
            // 0.
            if (alg == ArtikelBedarfsAlgorithmus.MinBestand || alg == ArtikelBedarfsAlgorithmus.MinMaxBestand)
            {
                result = MinBestand;
            }
            else if (alg == ArtikelBedarfsAlgorithmus.NormBestand)
            {
                result = Math.Max(MinBestand, NormBestand);
            }

            decimal max = MaxBestand;

            // A MitNullSchranke call for a position without a variant falls through to the summed
            // calculation and stores its value in the summed cache.
            if (MitNullSchranke && ArtikelID > 0)
            {
                List<Liefermenge> lieferungen = new List<Liefermenge>();
                List<Liefermenge> ungewisseLieferungen = new List<Liefermenge>();
                // The statement deliberately ends with "AND " so that each batch query can append
                // its ID filter.
                String useSql = "SELECT dateTermin,ePlanungstyp,fpMenge FROM lagerplanung l WHERE VariantenID=" + ArtikelID + " AND ePlanungstyp IN(1,2,3) AND ";
                if (lagersplitten && Lager != null)
                {
                    useSql = useSql + "l.LagerplatzID =" + Lager.ID + " AND ";
                }

                String tmp = "";
                List<int> beleg_ids = new List<int>();
                List<int> fertigungs_ids = new List<int>();
                // Collects the Beleg and production order IDs referenced by the Bestellungen and
                // Aufträge lists into the two ID lists.
                ArtikelBestandsbedingung.GetBelegUndFAids(bestellungen, beleg_ids, fertigungs_ids);
                ArtikelBestandsbedingung.GetBelegUndFAids(aufträge, beleg_ids, fertigungs_ids);
                for (int i = 0; i < beleg_ids.Count; i++)
                {
                    tmp += "," + beleg_ids[i];
                    // Sends the IDs in batches of at most 500; Substring(1) drops the leading
                    // comma. For example, 1200 IDs produce queries after the 500th, 1000th and
                    // 1200th ID, and an empty list sends none.
                    if (i == beleg_ids.Count - 1 || i % 500 == 499)
                    {
                        using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(useSql + "l.wawibelegid IN (" + tmp.Substring(1) + ")"))
                        {
                            while (reader.Read())
                            {
                                LagerplanungsTyp typ = LagerplanungsTyp.GetByID(reader.GetInt16("ePlanungstyp"));
                                // Only under MinMaxBestand are Verfügt and Reserviert entries set
                                // aside as uncertain; with other algorithms every entry is a
                                // regular delivery.
                                if ((typ.ID != LagerplanungsTyp.Verfügt.ID && typ.ID != LagerplanungsTyp.Reserviert.ID) || alg != ArtikelBedarfsAlgorithmus.MinMaxBestand)
                                {
                                    lieferungen.Add(new Liefermenge(reader.GetDecimal("fpMenge"), reader.GetDateTime("dateTermin"), typ));
                                }
                                else
                                {
                                    ungewisseLieferungen.Add(new Liefermenge(reader.GetDecimal("fpMenge"), reader.GetDateTime("dateTermin"), typ));
                                }
                            }
                        }

                        tmp = "";
                    }
                }

                for (int i = 0; i < fertigungs_ids.Count; i++)
                {
                    tmp += "," + fertigungs_ids[i];
                    if (i == fertigungs_ids.Count - 1 || i % 500 == 499)
                    {
                        using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(useSql + "l.FertigungsauftragID IN(" + tmp.Substring(1) + ")"))
                        {
                            while (reader.Read())
                            {
                                LagerplanungsTyp typ = LagerplanungsTyp.GetByID(reader.GetInt16("ePlanungstyp"));
                                if ((typ.ID != LagerplanungsTyp.Verfügt.ID && typ.ID != LagerplanungsTyp.Reserviert.ID) || alg != ArtikelBedarfsAlgorithmus.MinMaxBestand)
                                {
                                    lieferungen.Add(new Liefermenge(reader.GetDecimal("fpMenge"), reader.GetDateTime("dateTermin"), typ));
                                }
                                else
                                {
                                    ungewisseLieferungen.Add(new Liefermenge(reader.GetDecimal("fpMenge"), reader.GetDateTime("dateTermin"), typ));
                                }
                            }
                        }

                        tmp = "";
                    }
                }

                lieferungen = Liefermenge.QuickSortAndMerge(lieferungen);
                ungewisseLieferungen = Liefermenge.QuickSortAndMerge(ungewisseLieferungen);
                // The base quantity is added once before the dated entries, so the running balance
                // starts from starting balance plus base.
                potBestand += result;
                decimal potMax = 0;
                // Running balance in date order; potMax starts at 0 and keeps the highest balance
                // reached by an entry dated after the database's current time.
                for (int i = 0; i < lieferungen.Count; i++)
                {
                    potBestand += lieferungen[i].Menge;
                    if (lieferungen[i].Liefertermin > DbConnection.Current.GetDateTime(false) &&
                        potMax < potBestand)
                    {
                        potMax = potBestand;
                    }

                    // Under MinMaxBestand each entry also feeds max for Verfügt or Reserviert
                    // types, or norm for all other types.
                    if (alg == ArtikelBedarfsAlgorithmus.MinMaxBestand)
                    {
                        if (lieferungen[i].Lagerplanungstyp.ID == LagerplanungsTyp.Verfügt.ID ||
                                          lieferungen[i].Lagerplanungstyp.ID == LagerplanungsTyp.Reserviert.ID)
                        {
                            max += lieferungen[i].Menge;
                        }
                        else
                        {
                            norm += lieferungen[i].Menge;
                        }
                    }
                }

                // Uncertain entries are added after all regular ones rather than merged by date,
                // and they raise max but never norm.
                if (alg == ArtikelBedarfsAlgorithmus.MinMaxBestand)
                {
                    for (int i = 0; i < ungewisseLieferungen.Count; i++)
                    {
                        potBestand += ungewisseLieferungen[i].Menge;
                        if (ungewisseLieferungen[i].Liefertermin > DbConnection.Current.GetDateTime(false) &&
                            potMax < potBestand)
                        {
                            potMax = potBestand;
                        }

                        if (ungewisseLieferungen[i].Lagerplanungstyp.ID == LagerplanungsTyp.Verfügt.ID ||
                            ungewisseLieferungen[i].Lagerplanungstyp.ID == LagerplanungsTyp.Reserviert.ID)
                        {
                            max += ungewisseLieferungen[i].Menge;
                        }
                    }
                }

                // The final balance counts even when the last entry lies in the past, so a
                // shortage that persists is not lost.
                if (potMax < potBestand)
                {
                    potMax = potBestand;
                }

                bestellMengenVorschlag_mitNullSchranke_cached = true;
                // MinMaxBestand override: when both max and potMax are nonzero, the proposal
                // becomes max plus norm, capped so that proposal plus stock does not exceed max.
                // For example, Bestand 4 and max 20 with no entries give norm -4 and a proposal of
                // 16.
                if (alg == ArtikelBedarfsAlgorithmus.MinMaxBestand && max != 0 && potMax != 0)
                {
                    potMax = max + norm;
                    if (potMax + Bestand > max)
                    {
                        potMax = max - Bestand;
                    }
                }

                return bestellMengenVorschlag_mitNullSchranke = potMax;
            }

            // Summed calculation from the in-memory lists only; no database access happens here.
            decimal target = 0;
            decimal ausserhalb_bedarf = 0;
            // Each order adds to the balance and to ausserhalb_bedarf, and under MinMaxBestand
            // also to max.
            foreach (ArtikelBestandsbedingung bed in Aufträge)
            {
                if (alg == ArtikelBedarfsAlgorithmus.MinMaxBestand)
                {
                    max += bed.Menge;
                    potBestand += bed.Menge;
                }
                else
                {
                    potBestand += bed.Menge;
                }

                ausserhalb_bedarf += bed.Menge;
            }

            // Each Bestellung lowers the balance and ausserhalb_bedarf, and under MinMaxBestand
            // also norm, which started at minus the stock.
            foreach (ArtikelBestandsbedingung bed in Bestellungen)
            {
                potBestand -= bed.Menge;
                ausserhalb_bedarf -= bed.Menge;
                if (alg == ArtikelBedarfsAlgorithmus.MinMaxBestand)
                {
                    norm -= bed.Menge;
                }
            }

            bestellMengenVorschlag_summiert_cached = true;
            ausserhalb_bedarf += result;
            target = potBestand + result;
            // With Bestand 10, MinBestand 15 under the MinBestand algorithm, one order of 8 and
            // one Bestellung of 3, target is -10 + 8 - 3 + 15 = 10. Under MinMaxBestand the
            // max-plus-norm override applies only when target is positive and ausserhalb_bedarf is
            // nonzero.
            if (alg == ArtikelBedarfsAlgorithmus.MinMaxBestand && max != 0 && ausserhalb_bedarf != 0 &&
                target > 0)
            {
                target = max + norm;
                if (target + Bestand > max)
                {
                    target = max - Bestand;
                }
            }

            return bestellMengenVorschlag_summiert = target;
        }

        /// <summary>
        /// Removes the row only if it was written. A constraint violation becomes an
        /// ApplicationException with a translated message, and the position then still counts as
        /// stored.
        /// </summary>
        public void Delete()
        {
            if (inDbAngelegt)
            {
                try
                {
                    dbConn.DeleteRow("BedarfsListe", "BedarfsListeID=" + ID);
                    inDbAngelegt = false;
                }
                catch (ZephirConstraintException)
                {
                    throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gelöscht werden"));
                }
            }
        }

        /// <summary>
        /// Obj must be an Einkaufsvorschlag: another type throws InvalidCastException and null
        /// throws NullReferenceException. Comparing Artikel may lazy-load both variants.
        /// </summary>
        public override Boolean Equals(Object Obj)
        {
            Einkaufsvorschlag v = (Einkaufsvorschlag)Obj;
            return DatensatzToolkit.Vergleich(Artikel, v.Artikel) && DatensatzToolkit.Vergleich(Lager, v.Lager);
        }

        public override int GetHashCode()
        {
            // Combines the same two keys Equals compares, so equal suggestions hash alike. For
            // example, ArtikelID 12 and storage place ID 5 give 12 ^ 5 = 9.
            return ArtikelID ^ DatensatzToolkit.GetNullSafeID(Lager);
        }

        private void Insert()
        {
            // Reserves the next free key and inserts a row holding only that key; Save fills the
            // other columns in the same transaction right afterwards.
            id = dbConn.NextAvailableID("bedarfsliste", "BedarfsListeID");
            dbConn.nonquery("INSERT INTO bedarfsliste (BedarfsListeID) VALUES(" + ID + ")");
        }

        /// <summary>
        /// Builds the production order label for FremdleistungFAPID as the order type's Kürzel
        /// followed by the order number; for example, Kürzel "K" and number 17 give "K17". Returns
        /// "" when no matching order exists.
        /// </summary>
        public String LoadFAnummer()
        {
            using (IDataReaderEx reader =
                dbConn.getResultReaderEx("SELECT eArt,aAuftragnummer FROM fertigungsauftrag " +
                                         "f JOIN fertigungsauftragsposition fap ON fap.AuftragID=f.AuftragID AND fap.PositionID=" +
                                         FremdleistungFAPID))
            {
                if (reader.Read())
                {
                    String kürzel = FertigungsauftragArt.GetByID(reader.GetInt32("eArt")).Kürzel;
                    int nr;
                    nr = reader.GetInt32("aAuftragnummer");
                    return kürzel + nr;
                }
            }

            return "";
        }

        /// <summary>
        /// Writes the whole position in one transaction, inserting first if it is new; a
        /// non-permanent position is instead deleted if it was stored and then left unsaved.
        /// </summary>
        public void Save()
        {
            if (!Permanent)
            {
                if (inDbAngelegt)
                {
                    Delete();
                }

                return;
            }

            bool eingefügt = false;
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                if (isnew)
                {
                    Insert();
                    isnew = false;
                    eingefügt = true;
                }

                // ID columns with value 0 are written as NULL, and reading EKP,
                // EinzelpreisRabattiert and PreisanfrageErstellt may trigger lazy loading or date
                // queries here.
                var parameters = new ParameterArray(new Parameter("LieferantenartikelstammID", Lieferantenartikel),
                    new Parameter("aBemerkungen", Bemerkungen),
                    new Parameter("bKonditionsartikel", KonditionsArtikel),
                    new Parameter("fpMenge", MengeVK),
                    new Parameter("fpEKP", EKP),
                    new Parameter("fpEinzelPreisRabattiert", EinzelpreisRabattiert),
                    new Parameter("fpRabatt", Rabatt),
                    new Parameter("fpEKRabatt", Lieferantenrabatt),
                    new Parameter("LagerplatzID", Lager),
                    new Parameter("bPreisanfrageErstellt", PreisanfrageErstellt),
                    new Parameter("aBez1", Bez1),
                    new Parameter("aBez2", Bez2),
                    new Parameter("aEinheit", Einheit),
                    new Parameter("VariantenID", ArtikelID == 0 ? null : ArtikelID),
                    new Parameter("LieferantID", LieferantID == 0 ? null : LieferantID),
                    new Parameter("KundenID", KundenID == 0 ? null : KundenID),
                    new Parameter("FremdleistungFapID", FremdleistungFAPID == 0 ? null : FremdleistungFAPID)
                );

                // Lieferfrist is only written when set, so a null value leaves the date already
                // stored in the row unchanged.
                if (Lieferfrist != null)
                {
                    parameters.Add(new Parameter("dateLieferfrist", Lieferfrist));
                }

                dbConn.UpdateValues("bedarfsliste", "BedarfsListeID=" + ID, parameters);
                dbConn.Commit_OBSOLETE();
                inDbAngelegt = true;
            }
            catch (Exception)
            {
                // Any failure rolls back the whole transaction, including a fresh insert, and the
                // exception is then rethrown. A rolled-back insert marks the position as new again.
                dbConn.Rollback_OBSOLETE();
                // Restoring isnew makes the next Save reserve a new ID and insert again, since the
                // bare row from Insert was rolled back.
                if (eingefügt)
                {
                    isnew = true;
                }
                throw;
            }
        }

        /// <summary>
        ///  Ermittelt die Bestandsinformationen.
        /// </summary>
        public void UpdateLagerInformationen()
        {
            // Stock figures are read only for a stock-managed variant on a known storage place;
            // otherwise all of them are reset to 0. The LagerVariante production figure goes to
            // Produziert, while InProduktion and InFAaberEingelagert, which
            // BestellMengenVorschlagBerechnen reads, are left unchanged.
            if (Lager != null && Artikel is not null && Artikel.BasisArtikel.Bestandführung)
            {
                var lagerVariante = new LagerVariante(Artikel, Lager);
                Bestand = lagerVariante.Bestand;
                Bestellt = lagerVariante.Bestellt;
                Verfügt = lagerVariante.Verfügt;
                Reserviert = lagerVariante.Reserviert;
                Produziert = lagerVariante.InProduktion;
                NormBestand = lagerVariante.Norm;
                MinBestand = lagerVariante.Min;
                MaxBestand = lagerVariante.Max;
            }
            else
            {
                Bestand = 0;
                Bestellt = 0;
                Verfügt = 0;
                Produziert = 0;
                Reserviert = 0;
                NormBestand = 0;
                MinBestand = 0;
                MaxBestand = 0;
            }
        }

        /// <summary>
        ///   Prüft, ob ein Fremdleistungsauftrag existiert.
        /// </summary>
        /// <param name="EvID">EVorg-Id </param>
        public static Boolean BelegExistiertIDinDB(int EvID)
        {
            // Non-null only when the bedarfsliste row is linked through its Fremdleistung FAP ID
            // to a fremdleistung row whose EinkaufvorschlagID is this same ID.
            return DbConnection.Current.getScalar("SELECT b.BedarfslisteID FROM bedarfsliste b " +
                                                  "JOIN fremdleistung f ON f.fapid=b.fremdleistungfapid WHERE b.BedarfslisteID=" +
                                                  EvID + " AND f.EinkaufvorschlagID=" + EvID) != null;
        }

        /// <summary>
        ///   Prüft auf die Existenz einer EVorgeschlag.
        /// </summary>
        /// <param name="EvID">EVorg-Id </param>
        public static Boolean ExistiertIDinDB(int EvID)
        {
            // Checks only that a bedarfsliste row with this key exists.
            return DbConnection.Current.getScalar(
                       "SELECT BedarfslisteID FROM bedarfsliste WHERE BedarfslisteID=" + EvID) != null;
        }

        /// <summary>
        ///   Löscht einen Fremdleistungsauftrag aus der Tabelle bedarfsliste heraus.
        /// </summary>
        /// <param name="Fapid">FAPPosition </param>
        public static void FremdleistungAusBedarfslisteLöschen(int Fapid)
        {
            // Deletes every suggestion linked to this FAP ID, not just one row; an unmatched ID
            // deletes nothing.
            DbConnection.Current.nonquery("DELETE FROM bedarfsliste WHERE FremdleistungFapID=" + Fapid);
        }

        /// <summary>
        ///   Prüft ob ein Fremdleistungsauftrag existiert.
        /// </summary>
        /// <param name="Fapid">FAPPosition </param>
        public static Boolean FremdleistungFAPIDinDB(int Fapid)
        {
            // True if at least one suggestion references this FAP ID.
            return DbConnection.Current.getScalar(
                       "SELECT FremdleistungFapID FROM bedarfsliste WHERE FremdleistungFapID=" + Fapid) != null;
        }
    }
}
