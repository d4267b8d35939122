using System.Collections.Generic;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BankenControls
{
    /// <summary>
    /// IBAN-Prüfung und -Bildung: eine eingegebene IBAN wird auf Ländercode, Länge und Prüfziffer (ISO 13616,
    /// Modulo 97) geprüft; aus Bankleitzahl, Kontonummer und Ländercode wird die IBAN mit Prüfziffer gebildet.
    /// </summary>
    public class IBANFunktionen
    {
        // Länge der IBAN je Land (SEPA-Raum)
        private static readonly Dictionary<string, int> Laengen = new Dictionary<string, int>
        {
            { "AD", 24 }, { "AT", 20 }, { "BE", 16 }, { "BG", 22 }, { "CH", 21 }, { "CY", 28 }, { "CZ", 24 },
            { "DE", 22 }, { "DK", 18 }, { "EE", 20 }, { "ES", 24 }, { "FI", 18 }, { "FR", 27 }, { "GB", 22 },
            { "GI", 23 }, { "GR", 27 }, { "HR", 21 }, { "HU", 28 }, { "IE", 22 }, { "IS", 26 }, { "IT", 27 },
            { "LI", 21 }, { "LT", 20 }, { "LU", 20 }, { "LV", 21 }, { "MC", 27 }, { "MT", 31 }, { "NL", 18 },
            { "NO", 15 }, { "PL", 28 }, { "PT", 25 }, { "RO", 24 }, { "SE", 24 }, { "SI", 19 }, { "SK", 24 },
            { "SM", 27 }, { "VA", 22 },
        };

        /// <summary>Die IBAN ohne Leerzeichen, in Großbuchstaben</summary>
        public string IBAN { get; private set; }

        /// <summary>Grund, aus dem ISIBAN() zuletzt false ergab</summary>
        public string Fehler { get; private set; } = "";

        /// <summary>Zum Prüfen einer eingegebenen IBAN</summary>
        public IBANFunktionen(string IBAN)
        {
            this.IBAN = (IBAN ?? "").Replace(" ", "").ToUpperInvariant();
        }

        /// <summary>Bildet die IBAN aus Bankleitzahl und Kontonummer (BBAN = BLZ + Kontonummer) des Landes</summary>
        public IBANFunktionen(string BLZ, string Kontonummer, string Laendercode)
        {
            string land = (Laendercode ?? "").Trim().ToUpperInvariant();
            string bban = ((BLZ ?? "") + (Kontonummer ?? "")).Replace(" ", "").ToUpperInvariant();
            int pruefziffer = 98 - Rest97(bban + land + "00");
            IBAN = land + pruefziffer.ToString("00") + bban;
        }

        /// <summary>True, wenn der Ländercode ein Land mit IBAN bezeichnet</summary>
        public static bool IstLaendercode(string Laendercode)
        {
            return Laendercode != null && Laengen.ContainsKey(Laendercode);
        }

        /// <summary>Prüft Ländercode, Länge, Zeichen und Prüfziffer; bei false steht der Grund in Fehler</summary>
        public bool ISIBAN()
        {
            Fehler = "";
            if (IBAN.Length < 4 || !IstLaendercode(IBAN.Substring(0, 2)))
                Fehler = Sprachtools.Translate("Die IBAN beginnt nicht mit einem gültigen Ländercode.");
            else if (IBAN.Length != Laengen[IBAN.Substring(0, 2)])
                Fehler = Sprachtools.Translate("Die IBAN muss für {0} {1} Stellen haben.", IBAN.Substring(0, 2), Laengen[IBAN.Substring(0, 2)].ToString());
            else if (!IstAlphanumerisch(IBAN) || Rest97(IBAN.Substring(4) + IBAN.Substring(0, 4)) != 1)
                Fehler = Sprachtools.Translate("Die Prüfziffer der IBAN stimmt nicht.");
            return Fehler == "";
        }

        private static bool IstAlphanumerisch(string s)
        {
            foreach (char c in s)
                if (!(c >= '0' && c <= '9') && !(c >= 'A' && c <= 'Z'))
                    return false;
            return true;
        }

        // Buchstaben werden zu Zahlen (A = 10 ... Z = 35), dann der Rest der ganzen Zahl durch 97
        private static int Rest97(string s)
        {
            int rest = 0;
            foreach (char c in s)
            {
                // Ziffer für Ziffer: rest = (rest * 10^Stellen + Wert) mod 97
                int wert = c >= 'A' && c <= 'Z' ? c - 'A' + 10 : c - '0';
                rest = (rest * (wert >= 10 ? 100 : 10) + wert) % 97;
            }
            return rest;
        }
    }
}
