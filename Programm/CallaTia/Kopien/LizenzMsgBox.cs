/*
 * Builds the translated no-license text for a license type and returns it, showing it first in an
 * exclamation box unless ShowMessage is false.
 */
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;
using Tools;
using Daten;

namespace CallaTia
{
  public class LizenzMsgBox
  {
    public static string KeineLizenz_MsgBox(LizenzTyp Lztp, string Code, bool ShowMessage = true)
    {
      string lt = Lizenzen.Lizenzbezeichnung_übersetzen(Lztp);
      // A count of zero means no license was bought at all; any other count means licenses exist
      // but none is currently free.
      string sMeldung = Lizenzen.GetLicenseCount(Lztp) == 0 ?
        Sprachtools.Translate("Sie haben keine Lizenz für das {0} erworben.\r\n\r\nBitte wenden sie sich an ihren Fachhändler.", lt) :
        Sprachtools.Translate("Es konnte keine freie Lizenz für das {0} gefunden werden.\r\n\r\nBitte prüfen sie, ob sie eventuell zusätzliche Lizenzen benötigen.", lt);
      // The code is appended only when it is non-empty.
      if (!string.IsNullOrEmpty(Code))
        sMeldung += "\r\n\n\n" + Sprachtools.Translate("Code") + ": " + Code;

      if (ShowMessage)
      {
        VerweisManager.SendMessage_OBSOLETE(sMeldung, Sprachtools.Translate("Lizenzfehler"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
      return sMeldung;
    }

  }
}
