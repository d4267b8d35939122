/*
 * Builds the fixed-width text records of a foreign payment file: a T record for one payment
 * position, followed by one V or W record per row in its reporting table, and a Z trailer record.
 * Every field goes through DatensatzHelper, which pads, truncates or zero-fills to the field width
 * and throws ApplicationException on characters or numbers that do not fit. That exception leaves
 * the constructor, so no half-built record object is returned. DatensatzT does all its work in its
 * constructor and exposes the result through Satz. Its private builder methods share the
 * tmpDatensatz field, and each one starts a fresh StringBuilder in it.
 */
using System;
using System.Text;
using ReWeModul.Buchung.Data;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using Zahlungsverkehr.Bearbeiten;

namespace Zahlungsverkehr.DTAZV
{
    /// <summary>
    /// Erstellt den Datensatz - vom Typ T - für Zahlungsverkehrsdateien
    /// </summary>
    public class DatensatzT
    {
        #region Conostants

        /// <summary>
        /// Single-character yes/no values written into the flag fields of the V record.
        /// </summary>
        private const string Ja = "J";
        private const string Nein = "N";
        /// <summary>
        /// Seven zeros that fill the reserve areas of the V record.
        /// </summary>
        private const string NULL_V = "0000000";
        /// <summary>
        /// Record type letters, written directly after the four-digit declared length.
        /// </summary>
        private const string SATZ_ART_T = "T";
        private const string SATZ_ART_V = "V";
        private const string SATZ_ART_W = "W";
        #endregion

        #region Members

        //Der T-String
        private StringBuilder T_Datensatz;
        /// <summary>
        /// Shared by Datensatz_T, Datensatz_V and Datensatz_W; each assigns a new builder before
        /// appending, so a builder already returned to the caller is not changed by the next call.
        /// </summary>
        private StringBuilder tmpDatensatz;
        /// <summary>
        /// Supplies the due date and the conversion currency code for the T record.
        /// </summary>
        private Zahlung aktZahlung;
        /// <summary>
        /// Source of nearly every field: bank details, business partner, amount, purpose lines,
        /// instruction keys and the reporting rows.
        /// </summary>
        private OffenePosten aktPosition;
        /// <summary>
        /// Currency of the payment; its short code is written twice in the T record, and its ID is
        /// compared with the client currency to choose how the amount is computed.
        /// </summary>
        private WindowsControlLibrary.Währungen.Währung währung;
        /// <summary>
        /// Compared by value with the translated DatensatzHelper.Allgemein text; any other value
        /// selects the EU bank layout.
        /// </summary>
        private string überweisungsArt;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// The whole output is built here, T record first, then V/W records in table order;
        /// afterwards the object only hands out the result.
        /// </summary>
        public DatensatzT(Zahlung AktZahlung, OffenePosten AktPosition, string Art, WindowsControlLibrary.Währungen.Währung Währung)
        {
            aktZahlung = AktZahlung;
            aktPosition = AktPosition;
            überweisungsArt = Art;
            währung = Währung;
            T_Datensatz = new StringBuilder();

            //Datensatz T erstellen
            T_Datensatz.Append(Datensatz_T());

            //Meldedatensätze V bzw. W anhängen
            if (aktPosition.AuslandsZV.Meldedatensätze.RowCount > 0)
            {
                // When the position has no reporting rows, the output is the T record alone.
                T_Datensatz.Append(Datensatz_V_W());
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gibt den Datensatz T zurück
        /// </summary>
        public StringBuilder Satz
        {
            // Returns the live builder, not a copy, so appending to it changes this object's
            // result.
            get { return T_Datensatz; }
        }

        #endregion

        #region Hilfsmethoden

        /// <summary>
        /// Erstellt den Datensatz T
        /// </summary>
        private StringBuilder Datensatz_T()
        {
            // Replaced in both branches below; the start value is never written out.
            decimal Betrag = 0.00M;

            tmpDatensatz = new StringBuilder();

            //Satzlänge
            tmpDatensatz.Append("0768");

            //Satzart
            tmpDatensatz.Append(SATZ_ART_T);

            //Währung des Zahlungsvorgangs
            DatensatzHelper.StringFormatieren(tmpDatensatz, währung.Kurzbez, 3);

            //Buchungs-/Valutatag
            tmpDatensatz.Append(aktZahlung.DatumFällig.Datum.ToString("yyMMdd"));

            //Umrechnungswährung - leerlassen wenn es die gleiche ist wie oben
            if (aktZahlung.Währung_A != währung.Kurzbez)
                DatensatzHelper.StringFormatieren(tmpDatensatz, aktZahlung.Währung_A, 3);
            else
                DatensatzHelper.LeerString(tmpDatensatz, 3);

            //Bankleitzahl bzw. SWIFT-adr (Empfängerbank)
            if (überweisungsArt == DatensatzHelper.Allgemein)
            {
                // Both bank layouts produce 154 characters (11+3+140 here, 11+3+4×35 in the EU
                // branch), so the fields after this point sit at the same offsets in either case.
                if (!String.IsNullOrEmpty(aktPosition.Bankverbindung.SWIFT))
                {
                    DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.SWIFT, 11);
                }
                else
                {
                    // Without a SWIFT code the bank code gets a "///" prefix; an 8-digit BLZ such
                    // as 12345678 gives exactly 11 characters. The '/' passes StringFormatieren's
                    // list of allowed characters.
                    DatensatzHelper.StringFormatieren(tmpDatensatz, "///" + aktPosition.Bankverbindung.Bank.BLZ, 11);
                }
                //Ländercode
                DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.Bank.Anschrift.Ländercode, 3);

                //Leer lassen (da nicht gefordert)
                //Name/Anschrift
                //Ort
                DatensatzHelper.LeerString(tmpDatensatz, 140);
            }
            else    //EU-Überweisung
            {
                //SWIFT-Code
                DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.SWIFT, 11);

                //Ländercode
                DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.Bank.Anschrift.Ländercode, 3);

                //Sonstige Bankangaben
                //Name
                DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.Bank.Name, 35);
                // A bank name longer than 35 characters continues into the second 35-character
                // field starting at index 35. StringFormatieren cuts anything past 70 characters.
                if (aktPosition.Bankverbindung.Bank.Name.Length > 35)
                    DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.Bank.Name.Substring(35), 35);
                else
                    DatensatzHelper.LeerString(tmpDatensatz, 35);

                //Ort bzw. PLZ
                string Ort = (aktPosition.Bankverbindung.Bank.Anschrift.Postfach != "" ? aktPosition.Bankverbindung.Bank.Anschrift.Postfach : aktPosition.Bankverbindung.Bank.Anschrift.Straße);
                // The post box is preferred over the street. If both are empty, the literal
                // "UNBEKANNT" is written, and the town field below does the same.
                if (Ort != "")
                    DatensatzHelper.StringFormatieren(tmpDatensatz, Ort, 35);
                else
                    DatensatzHelper.StringFormatieren(tmpDatensatz, "UNBEKANNT", 35);

                //Ort
                if (aktPosition.Bankverbindung.Bank.Anschrift.Ort != "")
                    DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Bankverbindung.Bank.Anschrift.Ort, 35);
                else
                    DatensatzHelper.StringFormatieren(tmpDatensatz, "UNBEKANNT", 35);
            }

            //Empfänger
            //Ländercode
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Geschäftspartner.Anschrift.Ländercode, 3);

            //Name/Anschrift
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Geschäftspartner.FirmBez1, 35);
            // Second and third name lines; a null value becomes 35 blanks through
            // StringFormatieren.
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Geschäftspartner.FirmBez2, 35);
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Geschäftspartner.FirmBez3, 35);
            // Same choice of post box over street as for the bank, but an empty result stays blank
            // here instead of becoming "UNBEKANNT".
            DatensatzHelper.StringFormatieren(tmpDatensatz, (aktPosition.Geschäftspartner.Anschrift.Postfach != "" ? aktPosition.Geschäftspartner.Anschrift.Postfach : aktPosition.Geschäftspartner.Anschrift.Straße), 35);

            //Ort
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.Geschäftspartner.Anschrift.Ort, 35);
            // 70 blank characters follow the 35-character town field.
            DatensatzHelper.LeerString(tmpDatensatz, 70);

            //Konto-/Kreditnummer
            if (aktPosition.Bankverbindung.IBAN != null && aktPosition.Bankverbindung.IBAN != "")
                DatensatzHelper.StringFormatieren(tmpDatensatz, "/" + aktPosition.Bankverbindung.IBAN, 35);
            else
                DatensatzHelper.StringFormatieren(tmpDatensatz, "/" + aktPosition.Bankverbindung.Kontonummer, 35);

            //Bezahlte Währung
            DatensatzHelper.StringFormatieren(tmpDatensatz, währung.Kurzbez, 3);

            //Ermittlung der DM-Gegenwert/ Produkt aus Rechnungsbetrag und Wechselkurs
            if (WindowsControlLibrary.Mandanten.Mandant.Current.WährungID != währung.ID && !aktPosition.AuslandsZV.EURO_Gegenwert)
                Betrag = aktPosition.WertAnzeigen(aktPosition.ZahlungsBetrag,
                    WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().WährungsangabenNKS, true);

            else
                Betrag = aktPosition.ZahlungsBetrag;
            
            // Betrag was converted with WertAnzeigen only when the client currency differs from
            // the payment currency and EURO_Gegenwert is not set. The integer part is
            // right-aligned in 14 digits: 1234.56 gives "00000000001234".
            DatensatzHelper.NummernFormatieren(tmpDatensatz, Decimal.Truncate(Betrag).ToString("F0"), 14, false);
            // The fraction is formatted as "0,560" for 0.56. Removing "0," leaves "560", which is
            // left-aligned in 3 digits. This requires a culture that writes ',' as decimal
            // separator; otherwise the string stays five characters long and NummernFormatieren
            // throws.
            DatensatzHelper.NummernFormatieren(tmpDatensatz, (Betrag - Decimal.Truncate(Betrag)).ToString("n3").Replace("0,", ""), 3, true);

            //Verwendungszweck
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.VerwZweck1, 35);
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.VerwZweck2, 35);
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.VerwZweck3, 35);
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.VerwZweck4, 35);

            //Weisungsschlüssel für besondere Zahlungsvorgänge
            string Ablage = "";
            // The stored value is treated as a bit set; each key's ID is the bit tested against
            // it.
            Weisungsschlüssel ws = (Weisungsschlüssel)aktPosition.AuslandsZV.Weisungsschlüssel;
            // Keys are visited in GetValues order, and the Nummer of each set key is concatenated.
            // StringFormatieren then cuts the result to 4 characters, so characters after the
            // fourth are dropped.
            foreach (Weisungsschlüssel item in Weisungsschlüssel.GetValues())
            {
                if (((int)ws & item.ID) != 0)
                {
                    // Keys 95 and 91 are left out of the 4-character field because each has its
                    // own 2-character field below.
                    if (item != Weisungsschlüssel.WS95 && item != Weisungsschlüssel.WS91)
                    {
                        Ablage += item.Nummer;
                    }
                }
            }
            // When no ordinary key is set, the field is filled with "0000" rather than blanks.
            if (Ablage.Length == 0)
                DatensatzHelper.LeerNullString(tmpDatensatz, 4);
            else
                DatensatzHelper.StringFormatieren(tmpDatensatz, Ablage, 4);

            //Schlüssel 95 - Sonderbehandlung aufgrund der Datenlage
            if (((int)ws & (int)Weisungsschlüssel.WS95) != 0)
                DatensatzHelper.StringFormatieren(tmpDatensatz, Weisungsschlüssel.WS95.Nummer, 2);
            else
                DatensatzHelper.LeerNullString(tmpDatensatz, 2);

            //Schlüssel 91 - Sonderbehandlung aufgrund der Datenlage
            if (((int)ws & (int)Weisungsschlüssel.WS91) != 0)
                DatensatzHelper.StringFormatieren(tmpDatensatz, Weisungsschlüssel.WS91.Nummer, 2);
            else
                DatensatzHelper.LeerNullString(tmpDatensatz, 2);

            //Zusätzliche Informationen
            DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.AuslandsZV.ZusatzInfo, 25);
            //Weitergabe der Kostenregelung für den Auftraggeber (vgl. §19 AWV)
            DatensatzHelper.NummernFormatieren(tmpDatensatz, aktPosition.AuslandsZV.Kostenverrechnung.Nummer, 2, false);

            // Zahlungsartschlüssel schreiben
            DatensatzHelper.NummernFormatieren(tmpDatensatz, aktPosition.AuslandsZV.Zahlungsartschlüssel, 2, false);
            // 27 blank characters follow the payment type key.
            DatensatzHelper.LeerString(tmpDatensatz, 27);

            //Name des Ansprechpartners
            if (aktPosition.AuslandsZV.IstZahlungspflichtig)
            {
                // Both branches fill 35 characters: either the full contact name, or 21 characters
                // of name plus INVF (4), Bundesland (2) and Firmennummer (8).
                DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.AuslandsZV.Ansprechpartner, 35);
			}
			else
			{
				// The contact name is cut to 21 characters to make room for the fields that
				// follow.
				DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.AuslandsZV.Ansprechpartner, 21);
				DatensatzHelper.StringFormatieren(tmpDatensatz, "INVF", 4);
				// Written as text, so a one-digit value is padded with a trailing blank, not a
				// leading zero.
				DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.AuslandsZV.Bundesland.ToString(), 2);
				// Left-aligned and blank-padded to 8 characters; longer values are cut to 8.
				DatensatzHelper.StringFormatieren(tmpDatensatz, aktPosition.AuslandsZV.Firmennummer.ToString(), 8);
			}
			//Zahlungsauftrag eingeschränkt?
			if (aktPosition.AuslandsZV.AngabenBeschränken)
                DatensatzHelper.StringFormatieren(tmpDatensatz, "1", 1);
            else
                DatensatzHelper.LeerNullString(tmpDatensatz, 1);

            //Reserve
            DatensatzHelper.LeerString(tmpDatensatz, 52);

            //Nummer der Datensätze im Zahlungsauftrag
            DatensatzHelper.NummernFormatieren(tmpDatensatz, aktPosition.AuslandsZV.AnzahlMeldedatensätze.ToString(), 2, false);

            // The fields add up to the declared 768 characters: 17 header, 154 bank, 248
            // recipient, 35 account, 3 currency, 17 amount, 140 purpose, 8 keys, 25 info, 4 codes,
            // 27 blanks, 35 contact, 1 flag, 52 reserve and 2 count.
            return tmpDatensatz;
        }
        /// <summary>
        /// Erstellt den Datensatz V (Angaben zu Transithandelsgeschäften)
        /// </summary>
        private StringBuilder Datensatz_V(Meldedatensatz Satz)
        {
            // V record for a transit trade row; its fields add up to the declared 256 characters.
            tmpDatensatz = new StringBuilder();

            //Satzlänge (immer gleich)
            tmpDatensatz.Append("0256");

            //Satzart
            tmpDatensatz.Append(SATZ_ART_V);

            //Bezeichnung Handelsgeschäft Einkauf (27 Stellen je Teil)
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.BezeichnungE, 27);

            // The chapter number is right-aligned and zero-padded to 2 digits; values above 99
            // throw.
            DatensatzHelper.NummernFormatieren(tmpDatensatz, Satz.KapitelNrE.ToString(), 2, false);
            //Reservebereich
            tmpDatensatz.Append(NULL_V);

            //Warenbeschreibung und Währung Einkauf
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Land1, 7);
            // Each country text and key pair fills 7 + 3 characters.
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Länderschlüssel1, 3);

            // Only the integer part of the purchase amount is written, in 12 digits; the decimals
            // are dropped.
            DatensatzHelper.NummernFormatieren(tmpDatensatz, Decimal.Truncate(Satz.Betrag).ToString("F0"), 12, false);

            //Verkauf an Fremde
            if (Satz.VerkaufAnFremde)
                tmpDatensatz.Append(Ja);
            else
                tmpDatensatz.Append(Nein);

            //Verkauf an Ansässige
            if (Satz.VerkaufAnAnsaessige)
                tmpDatensatz.Append(Ja);
            else
                tmpDatensatz.Append(Nein);
            // One blank separates the two sale flags from the foreign-warehouse flag.
            DatensatzHelper.LeerString(tmpDatensatz, 1);

            //Lager im Ausland vorhanden
            if (Satz.LagerAusland)
                tmpDatensatz.Append(Ja);
            else
                tmpDatensatz.Append(Nein);

            // Both branches write 62 characters (27+2+7+4+7+3+12), so the "Angaben" field keeps
            // its offset.
            if (Satz.VerkaufAnFremde)
            {
                // Sale-side description, filled only for a sale to non-residents.
                DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.BezeichnungV, 27);
                //Nummern der Kapitel in Normung im Verkauf an Fremde, sofern bekannt
                DatensatzHelper.NummernFormatieren(tmpDatensatz, Satz.KapitelNrV.ToString(), 2, false);

                //Reserve
                tmpDatensatz.Append(NULL_V);

                //Falligkeitsdatum der Rechnung
                if (Satz.Fällig != null)
                    tmpDatensatz.Append(Satz.Fällig.Datum.ToString("yyMM"));
                else
                    DatensatzHelper.LeerString(tmpDatensatz, 4);

                //Warenbeschreibung im Verkauf an Fremde, sofern bekannt
                DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Land2, 7);
                // Country text and key for the sale side, 7 + 3 characters.
                DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Länderschlüssel2, 3);

                //Kaufpreis im Kaufvertrag mit dem Gebietsfremden
                DatensatzHelper.NummernFormatieren(tmpDatensatz, Decimal.Truncate(Satz.Verkaufspreis).ToString("F0"), 12, false);
            }
            else
            {
                // Text positions get blanks and numeric positions get zeros, matching the widths
                // of the filled branch.
                DatensatzHelper.LeerString(tmpDatensatz, 27);
                DatensatzHelper.LeerNullString(tmpDatensatz, 2);
                tmpDatensatz.Append(NULL_V);
                DatensatzHelper.LeerString(tmpDatensatz, 4);
                DatensatzHelper.LeerString(tmpDatensatz, 7);
                DatensatzHelper.LeerString(tmpDatensatz, 3);
                DatensatzHelper.LeerNullString(tmpDatensatz, 12);
            }

            //Angaben zu einem weiteren Geschäft
            if (Satz.VerkaufAnAnsaessige)
                DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Angaben, 40);
            else
                DatensatzHelper.LeerString(tmpDatensatz, 40);
            
            // 87-character reserve that completes the 256-character record.
            DatensatzHelper.LeerString(tmpDatensatz, 87);

            // The builder is returned, and the field keeps pointing to it until the next builder
            // call replaces it.
            return tmpDatensatz;
        }

        /// <summary>
        /// Erstellt die Datensätze V und W von allen Meldesätzen
        /// </summary>
        private StringBuilder Datensatz_V_W()
        {
            // Collects every V and W record of the position in table order.
            StringBuilder tmp = new StringBuilder();
            // Holds the row currently being converted; it is replaced for each row.
            ReWeModul.Buchung.Data.Meldedatensatz aktMeldung;

            //V und W-Datensätze erstellen
            DatabaseLibrary.ZephirDataTable coll = aktPosition.AuslandsZV.Meldedatensätze;

            // Starts at the first row, so each construction runs over all reporting rows.
            coll.First();
            while (!coll.EOF)
            {
                // Each row only provides an ID; the full reporting record is loaded from it. The
                // Transithandel flag then decides between V and W.
                aktMeldung = new Meldedatensatz(coll.GetInt32("OPMeldedatensatzID"));
                //Prüfung, ob es sich bei dem Meldedatensatz um ein Transithandelsgeschäft handelt?
                //Wenn ja, ist der Datensatz als Satzart V auszugeben, ansonsten als W
                if (aktMeldung.Transithandel)
                    tmp.Append(Datensatz_V(aktMeldung));
                else
                    tmp.Append(Datensatz_W(aktMeldung));
                // Advances the cursor; without this step EOF is never reached.
                coll.Next();
            }
            // Holds zero or more 256-character records.
            return tmp;
        }

        /// <summary>
        /// Erstellt den Datensatz W
        /// </summary>
        private StringBuilder Datensatz_W(Meldedatensatz Satz)
        {
            // W record: the fixed fields add up to 255 characters, and the Belegart number is
            // appended unpadded, so a one-character number gives the declared 256.
            tmpDatensatz = new StringBuilder();

            //Satzlänge (immer gleich)
            tmpDatensatz.Append("0256");

            //Satzart
            tmpDatensatz.Append(SATZ_ART_W);

            //Leistungsart
            tmpDatensatz.Append(Satz.Belegart.Nummer);

            //Kennzahl
            DatensatzHelper.NummernFormatieren(tmpDatensatz, Satz.Kennzahl.ToString(), 3, false);

            //Warenbeschreibung
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Land1, 7);
            // Two country text and key pairs, 7 + 3 characters each.
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Länderschlüssel1, 3);
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Land2, 7);
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Länderschlüssel2, 3);

            // Integer part of the amount in 12 zero-padded digits; decimals are dropped.
            DatensatzHelper.NummernFormatieren(tmpDatensatz, Decimal.Truncate(Satz.Betrag).ToString("F0"), 12, false);

            //Weitere Angaben
            DatensatzHelper.StringFormatieren(tmpDatensatz, Satz.Angaben, 140);

            //Reserve
            DatensatzHelper.LeerString(tmpDatensatz, 75);

            // The 140-character info field and the 75-character reserve close the record.
            return tmpDatensatz;
        }

        #endregion
    }

    /// <summary>
    /// Erstellt den Datensatz - vom Typ Z - für Zahlungsverkehrsdateien
    /// </summary>
    public class DatensatzZ
    {
        #region Conostants

        /// <summary>
        /// Record type letter of the trailer record.
        /// </summary>
        private const string SATZ_ART = "Z";

        #endregion

        #region Members

        //Der Z-Satz
        private StringBuilder Z_Datensatz;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Trailer: 4 (length) + 1 (type) + 15 (total before the decimal point) + 15 (record count)
        /// + 221 blanks gives the declared 256 characters. Counts or totals with more than 15
        /// digits throw.
        /// </summary>
        public DatensatzZ(Zahlung AktZahlung)
        {
            Z_Datensatz = new StringBuilder();

            //Datensatzlänge
            Z_Datensatz.Append("0256");

            //Satzart
            Z_Datensatz.Append(SATZ_ART);

            //Gesamtbetrag der Datei
            DatensatzHelper.NummernFormatieren(Z_Datensatz, AktZahlung.GesamtBetragVorkommastellen.ToString("F0"), 15, false);

            //Anzahl der Datensätze
            DatensatzHelper.NummernFormatieren(Z_Datensatz, AktZahlung.AnzahlDatensätze.ToString(), 15, false);

            //Reserve
            DatensatzHelper.LeerString(Z_Datensatz, 221);
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gibt den Datensatz Z zurück
        /// </summary>
        public StringBuilder Satz
        {
            // Returns the live builder built in the constructor.
            get { return Z_Datensatz; }
        }

        #endregion
    }
}
