/*
 * Parses one semicolon-separated supplier catalogue price line into an article number, a price
 * kind and a price. Instead of throwing, it records the problem it stopped at as a translated
 * message in Fehler. The constructor stores the line index and parses at once, so the object is
 * complete after construction, and an empty Fehler means the line was read. SatzTyp is a separate
 * holder for a record type, its definition and an occurrence flag.
 */
using System;
using WindowsControlLibrary.Globalization;

namespace Daten.Wawi.Artikel.Lieferantenkatalog
{
    public class Preisobjekt
    {
        bool isEinkaufpreis;
        decimal einkaufspreis;
        decimal verkaufspreis;
        int nr;

        string artikelnummer;
        /// <summary>
        /// The empty string means no error. Each failing parse step overwrites it.
        /// </summary>
        string fehler = "";

        public Preisobjekt(string Preiszeile, int Zeilennummer)
        {
            nr = Zeilennummer;
            Dateneinlesen(Preiszeile);
        }

        #region Eigenschaften
        public bool IsEinkaufpreis
        {
            get { return isEinkaufpreis; }
            set { isEinkaufpreis = value; }
        }

        public decimal Einkaufspreis
        {
            get { return einkaufspreis; }
            set { einkaufspreis = value; }
        }

        public decimal Verkaufspreis
        {
            get { return verkaufspreis; }
            set { verkaufspreis = value; }
        }

        public string Artikelnummer
        {
            get { return artikelnummer; }
            set { artikelnummer = value; }
        }

        public string Fehler
        {
            get { return fehler; }
            set { fehler = value; }
        }

        public int Nr
        {
            get { return nr; }
            set { nr = value; }
        }
        #endregion Eigenschaften
        #region Methoden
        private void Dateneinlesen(string Preiszeile)
        {
            if (Preiszeile.IndexOf(";") < 0)
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält weniger als 5 ; als Trennzeichen.", new object[] { (nr+1).ToString() });
                return;
            }
            string temp = Preiszeile.Substring(Preiszeile.IndexOf(";") + 1, Preiszeile.Length - Preiszeile.IndexOf(";") - 1); // Erste Spalte rausnh.
            if (temp.IndexOf(";") < 0)
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält weniger als 5 ; als Trennzeichen.", new object[] { (nr + 1).ToString() });
                return;
            }
            artikelnummer = temp.Substring(0, temp.IndexOf(";"));

            // An empty article number is recorded, but parsing goes on. A later error replaces
            // this message, and if none follows, the price is still read.
            if (string.IsNullOrEmpty(artikelnummer))
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält keine Angabe über die Artikelnummer.", new object[] { (nr + 1).ToString() });
            }

            temp = temp.Substring(temp.IndexOf(";") + 1, temp.Length - temp.IndexOf(";") - 1);
            if (temp.IndexOf(";") < 0)
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält weniger als 5 ; als Trennzeichen.", new object[] { (nr + 1).ToString() });
                return;
            }

            // Trimming ignores spaces before the kind digit. The string still contains a ';', so
            // it cannot be empty here. '1' marks a sales price and '2' a purchase price.
            temp = temp.Trim();
            if (temp.Substring(0, 1) == "1")
            {
                isEinkaufpreis = false;
            }
            else if (temp.Substring(0, 1) == "2")
            {
                isEinkaufpreis = true;
            }
            else
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält keine Angabe über die Preisart.", new object[] { (nr + 1).ToString() });
                return;
            }

            temp = temp.Substring(temp.IndexOf(";") + 1, temp.Length - temp.IndexOf(";") - 1);
            if (temp.IndexOf(";") < 0)
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält weniger als 5 ; als Trennzeichen", new object[] { (nr + 1).ToString() });
                return;
            }

            temp = temp.Substring(temp.IndexOf(";") + 1, temp.Length - temp.IndexOf(";") - 1);
            if (temp.IndexOf(";") < 0)
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält weniger als 5 ; als Trennzeichen", new object[] { (nr + 1).ToString() });
                return;
            }

            // temp is the rest of the line from column 5, including the following ';'. The price
            // is written in cents without a separator, and the last character, which is that ';'
            // when the line ends there, is dropped. For example, "1999;" gives 19 and 99, "50;"
            // gives 0 and 50, and "5;" gives 0 and 05. A lone ";" is rejected.
            if (temp.Length <= 1)
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält keinen Preis.", new object[] { (nr + 1).ToString() });
                return;
            }
            string Betrag;
            string Cent;

            if (temp.Length <= 3)
            {
                Betrag = "0";
                Cent = temp.Length == 3 ? temp.Substring(0, 2) : "0" + temp.Substring(0, 1);
            }
            else
            {
                Betrag = temp.Substring(0, temp.Length - 3);
                Cent = temp.Substring(temp.Length - 3, 2);
            }
            // A period is inserted as the decimal separator, and TryParse uses the invariant culture,
            // so the result does not depend on the machine's culture.
            string preisstring = Betrag + "." + Cent;

            // Only the field matching the price kind is filled; the other stays 0. Extra text
            // after the price lands in preisstring, for example "1999;x;" becomes "1999.;x", and
            // is reported as not a number.
            if (isEinkaufpreis)
            {
                if (!decimal.TryParse(preisstring, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out einkaufspreis))
                {
                    Fehler = Sprachtools.Translate("Zeile {0} enthält keine Zahl als Einkaufspreis.", new object[] { (nr + 1).ToString() });
                    return;
                }
            }
            else if (!decimal.TryParse(preisstring, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out verkaufspreis))
            {
                Fehler = Sprachtools.Translate("Zeile {0} enthält keine Zahl als Verkaufspreis.", new object[] { (nr + 1).ToString() });
                return;
            }
        }
        #endregion Methoden
    }

    public class SatzTyp
    {
        /// <summary>
        /// Copies the three values into settable properties without checks.
        /// </summary>
        public SatzTyp(string satzTyp, string satzDefinition, bool vorkommen)
        {
            Satztyp = satzTyp;
            SatzDefinition = satzDefinition;
            Vorkommen = vorkommen;
        }
        public bool Vorkommen { get; set; }
        public string SatzDefinition { get; set; }
        public string Satztyp { get; set; }
    }
}
