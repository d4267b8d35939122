using System;
using System.Collections;
using System.Data;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WaWi.Geschäftspartner;


namespace ReWeModul.Buchung.Data
{

    /**
	 * Soll zu "alten" Kassenbuchung äquivalent sein, d. h. ist momentan noch
	 * datenbankverwaltet. Soll mal die veralteten Kassenbuchungen ersetzen.
	 */
    public class Zahlungsposition
    {

        /** gehöritger Benutzer */
        private User user;

        /** Datenbank */
        private DbConnection dbConn;

        //beim Import speichern wir die interne KundenNr in aKundenNummer
        //dieser Wert wird ganz normale in der Datenbank abgelegt.
        //Damit wir die Kunden immmer ueber die lesenbare Nummer beim laden finden
        //bauen wir an die Kundennummer ein "K" auf dieser Weise wird
        //aus 10001 =>K10001 so ist es bereits in den Verkaufsbuchungen zu finden

        //Kunden (falls Kundenbean in dieser Zahlungsposition)
        private Kunde kunde;

        /** Offene Posten, die ausgeglichen werden sollen */
        private IList opList;

        /** Offene ZahlungPositionen */
        private IList positionList;

        /** Kontoinhaber beim Zahlungsverkehr */
        private Geschäftspartner kontoinhaberGeschäftspartner;

        /** Zahlungsbetrag (Brutto) der Zahlung */
        public decimal Betrag;

        /** Offener Posten Betrag der Zahlung */
        public decimal OPBetrag;

        /** Skontobetrag (falls vorhanden) der Zahlung */
        public decimal SkontoBetrag;

        /** Verknüpfte Zahlung */
        private int zahlungID;

        /** ID der Zahlungsposition */
        private int zahlungspositionID;

        /* --- Zahlungsgegenseite ---*/

        /* Belegnummer von Zahlungsgpos zu den OPS, ID, die von der Gegenseite zum Abgleich mitgeliefert wird */
        private string belegNr1;

        /* IBAN der Gegenpartei */
        private string iban;

        /** Kontoinhaber beim Zahlungsverkehr */
        public string Kontoinhaber = "";

        /* optional:Kundennummer, falls keine IBAN aus der Zahlung hervorgeht*/
        public string KundenNummer;

        /* optional:Ort, falls keine IBAN aus der Zahlung hervorgeht */
        public string KundenOrt;

        /* optional Strasse, falls keine IBAN aus der Zahlung hervorgeht */
        public string KundenStrasse;

        /*Firma der Gegenpartei */
        private string name;

        /*Firma 2der Gegenpartei */
        private string name2;

        /*Firma 3 der Gegenpatei */
        private string name3;

        /**SWIFT/BIK der Gegenpartei*/
        private string swift;

        /** Verwendungszweck der Zahlung */
        public string VZweck1 = "";

        public string VZweck2 = "";
        public string VZweck3 = "";
        public string VZweck4 = "";

        /**
		 * KOnstruktor zur Neuanlage
		 * @param User Benuter
		 * @param Zahlung Zahlung
		 */
        public Zahlungsposition(User User, Zahlung Zahlung)
        {
            // All database work of this position uses the user's connection.
            user = User;
            dbConn = user.Datenbankverbindung;
            zahlungID = Zahlung.ID;
            // The row is inserted as soon as the object is built, so ID is valid from here on.
            // Only ZahlungID is written now; every other column keeps its database default until
            // Save is called.
            zahlungspositionID = dbConn.InsertValues_ID("zahlungsposition",
                new Parameter("ZahlungID", zahlungID)
                );
        }

        /**
		 * KOnstruktor zum Laden
		 * @param User Benuter
		 *  @param ID ID der Zahlungsposition
		 */
        public Zahlungsposition(User User, int ID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            zahlungspositionID = ID;
            using IDataReaderEx r = dbConn.getResultReaderEx("SELECT * FROM zahlungsposition WHERE ZahlungspositionID=" + ID);
            // An unknown ID fails here with a translated message, instead of leaving a half-filled
            // object.
            if (!r.Read())
                throw new ApplicationException(Sprachtools.Translate("Die Zahlungsposition konnte nicht gefunden werden."));

            // A NULL zahlungID is read through the null-safe accessor rather than failing.
            zahlungID = r.GetNullsafeInt("zahlungID");

            iban = r.GetString("aIBAN");
            swift = r.GetString("aSWIFT");
            name = r.GetString("aFirmenname");
            name2 = r.GetString("aFirmenname2");
            name3 = r.GetString("aFirmenname3");

            Betrag = r.GetDecimal("fpBetrag");
            OPBetrag = r.GetDecimal("fpOPBetrag");
            SkontoBetrag = r.GetDecimal("fpSkonto");
            // These columns are read as string; a NULL column yields null.
            KundenNummer = r["aKundenNummer"] as string;
            KundenOrt = r["aOrt"] as string;

            VZweck1 = r["aVerwZweck1"] as string;
            VZweck2 = r["aVerwZweck2"] as string;
            VZweck3 = r["aVerwZweck3"] as string;
            VZweck4 = r["aVerwZweck4"] as string;
            Kontoinhaber = r["aKontoinhaber"] as string;
            // The reader is closed explicitly. The using declaration still disposes it if an
            // exception is thrown above.
            r.Close();
        }

        /**
		 * Ruft bei Bedarf den Kunden zu dieser Zahlung aus der Datenbank ab.
		 * Nur sinnvoll, wenn vorher geprüft wird, ob Kunde ermittelt werden kann
		 * (normalerweise mit EmpfängerIDBestimmen für die Zahlungsposition)
		 *
		 * @return gefundenen Kunde
		 */

        public Kunde Kunde
        {
            get {
                if (kunde == null)
                    //führendes "K" entfernen
                {
                    // Strips the leading "K" added at import, so "K10001" becomes "10001" and
                    // loads customer 10001. KundenNummer must be non-null, at least one character
                    // long, and numeric after the first character, or Convert.ToInt32 throws. The
                    // result is cached, so later changes to KundenNummer do not reload the
                    // customer.
                    string kdNrString = KundenNummer.Substring(1, KundenNummer.Length - 1);
                    kunde = Kunde.KundeLaden(Convert.ToInt32(kdNrString));
                }
                return kunde;
            }
        }

        /**
		 * Kontoinhaber-ID
		 */

        public int KontoinhaberID { get; set; }

        public Geschäftspartner KontoinhaberGeschäftspartner
        {
            get {
                // The account holder is created only for a valid KontoinhaberID. Otherwise null is
                // returned, and the lookup is tried again on the next access, so setting
                // KontoinhaberID later still takes effect.
                if (kontoinhaberGeschäftspartner == null && KontoinhaberID.IsValidID())
                {
                    kontoinhaberGeschäftspartner = Geschäftspartner.CreateGeschäftspartner(KontoinhaberID);
                }
                return kontoinhaberGeschäftspartner;
            }
        }

        /**
		 * Liefert Liste mit allen zugeordneten Offenen Posten aus der
		 * OPZahlungZuordnung.
		 * @return Liste mit Offenen Posten
		 */
        public IList OffenePosten
        {
            get {
                if (opList == null)
                {
                    opList = new ArrayList();
                    // The list is built on first access and then cached, so allocations added in
                    // the database afterwards are not seen by this instance. With no matching
                    // rows, the list is empty rather than null.
                    foreach (string i in dbConn.getSingleColumn("SELECT OPID FROM opzahlungzuordnung WHERE ZahlungspositionID=" + ID))
                    {
                        OffenePosten op = new OffenePosten(user, int.Parse(i));
                        opList.Add(op);
                    }
                }
                return opList;
            }
        }

        /**
		 * Liefert Liste mit allen zugeordneten ZahlPosten aus der
		 * OpPosZahlungZuordnung
		 * @return Liste mit ZahlPosten
		 */
        public IList OPZahlungZuordnung
        {
            get {
                if (positionList == null)
                {
                    positionList = new ArrayList();
                    // This reads the same allocation table as OffenePosten, but takes the
                    // allocation IDs (opZahlungID) instead of the open-item IDs. It is cached in
                    // the same way.
                    foreach (string i in dbConn.getSingleColumn("SELECT opZahlungID FROM opzahlungzuordnung WHERE ZahlungspositionID=" + ID))
                    {
                        OPZahlungZuordnung zp = new OPZahlungZuordnung(user, int.Parse(i));
                        positionList.Add(zp);
                    }
                }
                return positionList;
            }
        }

        /**
		 * Liefert ZahlungspositionID nach außen
		 * @return ID der Zahlungsposition
		 */
        public int ID
        {
            get {
                return zahlungspositionID;
            }
        }

        /**
		 * Liefert ID der Zahlung nach außen
		 * @return ID der Zahlung
		 */
        public int ZahlungID
        {
            get {
                return zahlungID;
            }
        }

        /**
		 * @return belegnr1
		 */
        public string BelegNr1
        {
            get {
                return belegNr1;
            }

            set {
                belegNr1 = value;
            }
        }

        /**
		 * @return name
		 */
        public string Firmenname
        {
            get {
                return name;
            }

            set {
                name = value;
            }
        }

        /**
		 * @return name2
		 */
        public string Firmenname2
        {
            get {
                return name2;
            }

            set {
                name2 = value;
            }
        }

        /**
		 * @return name3
		 */
        public string Firmenname3
        {
            get {
                return name3;
            }

            set {
                name3 = value;
            }
        }

        /**
		 * @return iban
		 */
        public string IBAN
        {
            get {
                return iban;
            }

            set {
                iban = value;
            }
        }

        /**
		 * @return swift
		 */
        public string SWIFT
        {
            get {
                return swift;
            }

            set {
                swift = value;
            }
        }

        /**
		 * Löscht Zahlungsposition aus der Datenbank
		 */
        public void Delete()
        {
            // Allocations in opzahlungzuordnung are removed before the position row, so no
            // allocation is left pointing at a deleted ZahlungspositionID.
            dbConn.DeleteMultipleRows("opzahlungzuordnung", "ZahlungspositionID=" + ID);
            dbConn.DeleteRow("zahlungsposition", "ZahlungspositionID=" + ID);
        }

        /**
		 * Speichert alle Änderungen in der Datenbank
		 */
        public void Save()
        {
            // The row is found by its ID, so the constructor must have inserted or loaded it
            // first. ZahlungID goes through NullsafeInt, so an unset payment ID is stored in its
            // database form.
            dbConn.UpdateValues("zahlungsposition", "ZahlungspositionID=" + ID,
                new Parameter("ZahlungID", DbConnection.NullsafeInt(ZahlungID)),
                new Parameter("aIBAN", iban),
                new Parameter("aSWIFT", swift),

                new Parameter("fpBetrag", Betrag),
                new Parameter("fpOPBetrag", OPBetrag),
                new Parameter("fpSkonto", SkontoBetrag),
                new Parameter("aKundenNummer", KundenNummer),
                new Parameter("aOrt", KundenOrt),
                new Parameter("aKontoinhaber", Kontoinhaber),
                new Parameter("aFirmenname", name),
                new Parameter("aFirmenname2", name2),
                new Parameter("aFirmenname3", name3),
                new Parameter("aVerwZweck1", VZweck1),
                new Parameter("aVerwZweck2", VZweck2),
                new Parameter("aVerwZweck3", VZweck3),
                new Parameter("aVerwZweck4", VZweck4)                
            );
        }
    }

}
