using System;
using System.Text;
using System.Linq;
using WindowsControlLibrary.Globalization;

namespace Zahlungsverkehr.Bearbeiten
{
    /// <summary>
    /// Field-formatting helpers for the fixed-width records. Every helper appends exactly the
    /// requested width or throws, so record lengths stay fixed.
    /// </summary>
    public class DatensatzHelper
    {
        #region Allgemeine Felder

        public const int MaxMeldeteile = 8;
        public const int MaxWeisungsschlüssel = 4;

        public const string ABSENDER_NAME = "01";
        public const string PARTNER_NAME = "03";
        public const string VERWENDUNGSZWECK = "02";

        /// <summary>
        /// Die Länge des Datensatzes beträgt 128 Zeichen
        /// </summary>
        public const string SATZ_LÄNGE_128 = "0128";
        /// <summary>
        /// Die Länge des Datensatzes beträgt 256 Zeichen
        /// </summary>
        public const string SATZ_LÄNGE_256 = "0256";
        /// <summary>
        /// Die Länge des Datensatzes beträgt 768 Zeichen
        /// </summary>
        public const string SATZ_LÄNGE_768 = "0768";

        public const string ZahlungsartAllgemein = "00";
        /// <summary>
        /// Die EU-Standardüberweisung
        /// </summary>
        public const string ZahlungsartEU_Standardüberweisung = "15";
        /// <summary>
        /// Die EUE-Überweisungen
        /// </summary>
        public const string ZahlungsartEUE_Überweisung = "11";

        #endregion

        #region Allgmeine Konstanten

        /// <summary>
        /// Translated at type initialisation. The transfer type is compared with these strings by
        /// equality, so callers must pass the same translated text.
        /// </summary>
        public static string Allgemein = Sprachtools.Translate("allgemeine Zahlungen");
        public static string EU_Standardüberweisung = Sprachtools.Translate("EU-Standardüberweisung");
        public static string EUE_Überweisung = Sprachtools.Translate("EUE-Überweisung");

        /// <summary>
        /// Der ISO-Währungscodes für den Euro-
        /// </summary>
        public const string ISO_EURO = "EUR";
        /// <summary>
        /// Eine Auflistung von Trennzeichen, die bei der Texterstellung nicht vorkommen dürfen, 
        /// weil sie als solches verwendet werden
        /// </summary>
        public static readonly char[] Separators = new char[] { '!', '"', '@', '€', '`' };
        /// <summary>
        /// Die Kennzahl für die Währung Euro
        /// </summary>
        public const string WÄHRUNG_EURO = "1";

        #endregion

        #region Konstruktoren

        #endregion

        #region Hilfsmethoden für Stringkonstruktion

        /// <summary>
        /// Formatiert einen Betrag auf die angegebene Stellenzahl
        /// </summary>
        public static void BetragToString(StringBuilder ZielString, int AnzahlZeichen, bool Linksbündig, decimal Betrag)
        {
            // Betrag formatieren
            string s = Betrag.ToString("n2");

            // Punkt und Komma entfernen
            s = s.Replace(",", "");
            // With "n2", removing both separators turns the amount into whole cents: 1234.56
            // becomes "123456".
            s = s.Replace(".", "");

            NummernFormatieren(ZielString, s, AnzahlZeichen, Linksbündig);
        }
        /// <summary>
        /// Füllt die angegebene Anzahl von Zeichen mit Nullen auf
        /// </summary>
        public static void LeerNullString(StringBuilder ZielString, int AnzahlZeichen)
        {
            // Used for numeric fields that must hold zeros instead of blanks when empty.
            ZielString.Append('0', AnzahlZeichen);
        }
        /// <summary>
        /// Füllt die angegebene Anzahl von Zeichen mit Leerzeichen auf
        /// </summary>
        public static void LeerString(StringBuilder ZielString, int AnzahlZeichen)
        {
            // Used for text fields and reserves that must hold blanks.
            ZielString.Append(' ', AnzahlZeichen);
        }
        /// <summary>
        /// Formatiert eine Zahl in einer bestimmten Länge
        /// </summary>
        public static void NummernFormatieren(StringBuilder ZielString, string Zahl, int AnzahlZeichen, bool Linksbündig)
        {
            // Never truncates: a number longer than the field throws instead of being cut.
            if (Zahl.Length == AnzahlZeichen)
                ZielString.Append(Zahl);
            else if (Zahl.Length < AnzahlZeichen)
            {
                // Left-aligned pads zeros on the right, as for decimal digits ("5" becomes "500");
                // otherwise zeros go on the left.
                if (Linksbündig)
                    ZielString.Append(Zahl.PadRight(AnzahlZeichen, '0'));
                else
                    ZielString.Append(Zahl.PadLeft(AnzahlZeichen, '0'));
            }
            else
            {
                // Aborts building the whole file instead of writing a shifted record.
                throw new ApplicationException(Sprachtools.Translate("Die Nummer '{0}' ist zu groß!",Zahl));
            }
        }
        /// <summary>
        /// Keine Umlaute!!!
        /// Überprüft, ob das Zeichen kein Separator ist und Länge auf Länge zurückschneiden
        /// bzw. mit " " füllen
        /// </summary>
        public static void StringFormatieren(StringBuilder ZielString, string Übergabestring, int Länge)
        {
            // Prüfung auf Separatoren
            if (Übergabestring != null && Übergabestring.IndexOfAny(Separators) != -1)
            {
                // The separator check runs before null is replaced and before truncation. A
                // forbidden character throws even if it would have been cut off.
                throw new ApplicationException(Sprachtools.Translate("Die Zeichenfolge\n{0}\ndarf keines der folgenden Zeichen enthalten:\n{1}", Übergabestring, new string(Separators)));
            }
            // Eventuelles null ersetzen
            if (Übergabestring == null)
                Übergabestring = "";
            // erweiterte Prüfung auf Umlaute, Sonderzeichen und Kleinbuchstaben
            if (Übergabestring != "")
            {
                // Zeichenfolge in Großbuchstaben wandeln
                // dabei UMLAUTE in 2 Buchstaben-Darstellung (!) wandeln
                // ß --> SS
                Übergabestring = Übergabestring.ToUpper().Replace("Ä", "AE").Replace("Ö", "OE").Replace("Ü", "UE").Replace("ß", "SS");
                //nun das UEBERGABEstring Zeichen für Zeichen analysieren
                foreach (char ch in Übergabestring)	// alle Zeichen prüfen
                {
                    // gültige Zeichen
                    string Gültig = " .,-/+&*$%";
                    // Wenn ungültiges Zeichen dann Fehler
                    if ((ch < 'A' || ch > 'Z') && (ch < '0' || ch > '9') && Gültig.IndexOf(ch) == -1)
                        throw new ApplicationException(Sprachtools.Translate("Das Zeichen '{0}' ist nicht zulässig.",ch));
                }
            }
            // Zeichen hinzufügen bzw. abschneiden
            int Länge_Übergabestring = Übergabestring.Length;
            // Umlaut expansion can lengthen the text ("Müller" becomes "MUELLER") before it is cut
            // to the field width. Text beyond the width is silently dropped.
            if (Länge_Übergabestring > Länge)
                ZielString.Append(Übergabestring.Substring(0, Länge));
            else if (Länge_Übergabestring < Länge)
                ZielString.Append(Übergabestring.PadRight(Länge, ' '));
            else // Länge_Übergabestring == Länge
                ZielString.Append(Übergabestring);
        }
        #endregion

    }
}
