/*
 * Builds the localized text telling the user that a license is missing, optionally shows it, and
 * returns it. Callers such as MainLizenz.Init use the returned text as an exception message.
 */
using CallaTia;
using CallaTia.Basis;
using Daten;
using System;
using WindowsControlLibrary.Globalization;

namespace CallaTia
{
    public class LizenzMsgBox
    {
        /// <summary>
        /// Informiert den Benutzer / Anwender über fehlende Lizenzen. Wenn <paramref name="ShowMessage"/> false ist wird nur der Meldungstext zurückgegeben. 
        /// </summary>
        /// <param name="Lztp">Die fehlende Lizenzoption.</param>
        /// <param name="Code">(Optional) Zusatzcode.</param>
        /// <param name="ShowMessage">(Optional) Meldungsbox zeigen.</param>
        /// <returns>Die Mitteilung an den Anwender.</returns>
        public static string KeineLizenz_MsgBox(LizenzTyp Lztp, System.String Code, bool ShowMessage = true)
        {
            // The translated license name fills the {0} placeholder of each message template.
            string lz_name = Lizenzen.Lizenzbezeichnung_übersetzen(Lztp);
            String Msg = "";
            // A count of zero means no license of this type was bought; otherwise licenses exist
            // but none of them was free.
            if (Lizenzen.GetLicenseCount(Lztp) == 0)
            {
                // Names beginning with "Schnittstelle" take the German article "die", all others
                // "das".
                if (lz_name.StartsWith("Schnittstelle"))
                    Msg = Sprachtools.Translate("Sie haben keine Lizenz für die {0} erworben.\n" +
                        "Bitte, wenden Sie sich an Ihren Fachhändler.", lz_name);
                else
                    Msg = Sprachtools.Translate("Sie haben keine Lizenz für das {0} erworben.\n" +
                        "Bitte, wenden Sie sich an Ihren Fachhändler.", lz_name);
            }
            else
            {
                if (lz_name.StartsWith("Schnittstelle"))
                    Msg = Sprachtools.Translate("Es konnte keine freie Lizenz für die {0} gefunden werden.\n" +
                        "Bitte prüfen sie, ob sie eventuell zusätzliche Lizenzen benötigen.", lz_name);
                else
                    Msg = Sprachtools.Translate("Es konnte keine freie Lizenz für das {0} gefunden werden.\n" +
                        "Bitte prüfen sie, ob sie eventuell zusätzliche Lizenzen benötigen.", lz_name);
            }
            // A null or empty code adds nothing. Otherwise the code follows after blank lines, as
            // in "...\r\n\n\nCode: X1".
            if (!string.IsNullOrEmpty(Code))
                Msg += "\r\n\n\n" + Sprachtools.Translate("Code") + ": " + Code;
            if (ShowMessage)
                VerweisManager.SendeNachricht(Msg, Sprachtools.Translate("Fehlende Lizenz"));
            return Msg;
        }
    }
}
