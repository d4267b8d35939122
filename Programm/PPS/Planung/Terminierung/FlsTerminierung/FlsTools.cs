/*
 * Provides a display label for RessourcenSyncModus and helpers that build a plain-text log string
 * passed by ref. Headings and merged logs are separated from earlier text by a blank line, and
 * each message starts on a new line with "> ", which ProtokollContainsMeldungen looks for.
 */
using WindowsControlLibrary.Globalization;
using System;
using System.Linq;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;

namespace PPS.Planung.Terminierung.FlsTerminierung
{
    public static class FlsTools
    {
        /// <summary>
        /// Values not listed fall back to the enum member name.
        /// </summary>
        public static string Bezeichnung(this RessourcenSyncModus RessourcenSyncModus)
        {
            switch (RessourcenSyncModus)
            {
                case RessourcenSyncModus.None:
                    return Sprachtools.TranslateDom(Domain.PPS, "Keine Synchronisation");

                case RessourcenSyncModus.Bearbeitungstyp:
                    return Sprachtools.TranslateDom(Domain.PPS, "Arbeitsschritt-Ebene (Rüsten bzw. Bearbeiten)");

                case RessourcenSyncModus.Arbeitsgang:
                    return Sprachtools.TranslateDom(Domain.PPS, "Arbeitsgang-Ebene");

                default:
                    return RessourcenSyncModus.ToString();
            }
        }

        /// <summary>
        /// A null log gets the heading with no leading blank line, but an empty string still gets
        /// one.
        /// </summary>
        public static void ProtokollAddÜberschrift(ref string Protokoll, string Überschrift)
        {
            Protokoll += (Protokoll == null ? null : "\r\n\r\n") + Überschrift + "\r\n" + "===================================";
        }

        public static void ProtokollAddMeldung(ref string Protokoll, FlsFertigungsauftrag FlsFa, string Meldung)
        {
            ProtokollAddMeldung(ref Protokoll, FlsFa.FaVolleNummer + ": " + Meldung);
        }

        public static void ProtokollAddMeldung(ref string Protokoll, FlsFertigungsauftrag FlsFa, string FapPositionsnummer, string Meldung)
        {
            // The prefix is the full order number, the position abbreviation of the order type and
            // the position number, separated by spaces, followed by a colon and the message.
            ProtokollAddMeldung(ref Protokoll, FlsFa.FaVolleNummer + " " + FlsFa.FaArt.KürzelPosition + " " + FapPositionsnummer + ": " + Meldung);
        }

        public static void ProtokollAddMeldung(ref string Protokoll, string Meldung)
        {
            Protokoll += "\r\n> " + Meldung;
        }

        public static void ProtokollMerge(ref string Protokoll, string ProtokollToMerge)
        {
            Protokoll += (Protokoll == null ? null : "\r\n\r\n") + ProtokollToMerge;
        }

        /// <summary>
        /// Protokoll must not be null. Headings alone do not count, since their underline contains
        /// no "&gt; ".
        /// </summary>
        public static bool ProtokollContainsMeldungen(string Protokoll)
        {
            return Protokoll.Contains("\r\n" + "> ");
        }
    }
}
