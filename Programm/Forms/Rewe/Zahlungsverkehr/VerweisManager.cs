using System;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Forms.Rewe.Zahlungsverkehr
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen des Zahlungsverkehrs; das Programm setzt sie beim Start als Instanz.
    /// Einen eigenen Dialog zum Berichtigen einer Zeichenkette (SEPA-Verwendungszweck) enthält der Baum nicht:
    /// berichtigt wird im allgemeinen Texteingabedialog; Abbrechen wirft, wie es die Aufrufer (SepaXML) abfangen.
    /// </summary>
    public class VerweisManager : Daten.Rewe.Zahlungsverkehr.VerweisManager
    {
        public override string ShowZeichenkettenDialog(string Zeichenkette)
        {
            return Frage(Sprachtools.Translate("Verwendungszweck für {0}", Zeichenkette), "");
        }

        public override string ShowZeichenkettenDialog(string Zeichenkette, string Sonderzeichen)
        {
            return Frage(string.IsNullOrEmpty(Sonderzeichen)
                ? Sprachtools.Translate("Der Text enthält Zeichen, die SEPA nicht zulässt.")
                : Sprachtools.Translate("Der Text enthält das unzulässige Zeichen {0}.", Sonderzeichen), Zeichenkette);
        }

        private static string Frage(string Label, string Text)
        {
            using (var dlg = new ZephirTextEingabeDialog(Label, Sprachtools.Translate("Zeichenkette berichtigen"), Text))
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                    throw new ApplicationException(Sprachtools.Translate("Die Eingabe wurde abgebrochen."));
                return dlg.Verzeichnis;
            }
        }
    }
}
