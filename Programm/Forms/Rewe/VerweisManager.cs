using System;
using System.Windows.Forms;
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Forms.Rewe
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen des Rechnungswesens; das Programm setzt sie beim Start als Instanz.
    /// Die Auswahldialoge für Sachkonto, Steuerschlüssel und Rechnungsnummer enthält der Baum nicht: gefragt
    /// wird mit dem allgemeinen Texteingabedialog nach der Nummer. Ein Kassenbelegformular gibt es nicht.
    /// </summary>
    public class VerweisManager : Daten.Rewe.VerweisManager
    {
        public override WaWi.Belege.Interfaces.IBelegFormular GetKassenBelegEditForm(WaWi.Belege.Base.BelegBase Beleg, ReWeModul.Kassenbuch.Kassenblatt Kassenblatt)
        {
            throw new NotSupportedException(Sprachtools.Translate("Das Kassenbelegformular ist nicht vorhanden."));
        }

        public override void ShowKonsistenzwarnungDlg(WaWi.Belege.Interfaces.IBeleg Beleg)
        {
            Daten.VerweisManager.SendMessage(Beleg.WarningMessage, Sprachtools.Translate("Konsistenzwarnung"), Daten.MessageType.Warning);
        }

        /// <summary>
        /// Fragt die Nummer eines Sachkontos der Funktion (Vorschlag: das erste); null bei Abbruch oder
        /// wenn das Konto eine andere Funktion hat.
        /// </summary>
        public override SachKonto ShowSachkontoDialog(KontoFunktion Funktion)
        {
            object erstes = DbConnection.Current.getScalar("SELECT MIN(Nummer) FROM sachkonto WHERE eFunktion=@Funktion AND SKRNummer=@SKR AND SubSachKontoID IS NULL",
                new Parameter("@Funktion", Funktion.ID), new Parameter("@SKR", FiBuParameter.GetFibuParameter().SKR.ID));
            int? nummer = FrageNummer(Sprachtools.Translate("Nummer des Sachkontos ({0})", Funktion.ToString()), Sprachtools.Translate("Sachkontoauswahl"), erstes);
            if (nummer == null)
                return null;
            SachKonto konto = SachKonto.SachKontoLaden(nummer.Value);
            if (konto.Funktion != Funktion)
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Das Sachkonto {0} ist kein {1}.", nummer.Value, Funktion.ToString()), Sprachtools.Translate("Sachkontoauswahl"));
                return null;
            }
            return konto;
        }

        /// <summary>
        /// Fragt die Nummer eines Steuerschlüssels der Art (Vorschlag: der erste, mit NurWennFolgebuchung der
        /// erste mit Folgebuchung); null bei Abbruch oder wenn es ihn nicht gibt.
        /// </summary>
        public override Steuerschlüssel ShowSteuerschlüsselDialog(SchlüsselArt SchlüsselArt, bool NurWennFolgebuchung)
        {
            object erstes = DbConnection.Current.getScalar("SELECT MIN(s.Nummer) FROM steuerschluessel s JOIN fibuparameter fb ON s.SKRNummer=fb.eSKR AND fb.FiBuParameterID=1"
                + (NurWennFolgebuchung ? " JOIN sachkonto k ON k.SachKontoID=s." + (SchlüsselArt == SchlüsselArt.Mehrwertsteuer ? "ErloesKonto" : "KostenKonto") + " AND k.bFolgebuchung=1" : "")
                + " WHERE s.eSchluesselart=@Art", new Parameter("@Art", SchlüsselArt.ID));
            int? nummer = FrageNummer(Sprachtools.Translate("Nummer des Steuerschlüssels ({0})", SchlüsselArt.ToString()), Sprachtools.Translate("Steuerschlüsselauswahl"), erstes);
            if (nummer == null)
                return null;
            Steuerschlüssel schlüssel = Steuerschlüssel.SteuerschlüsselLaden(User.Current, nummer.Value, SchlüsselArt);
            if (schlüssel.ID <= 0 || (NurWennFolgebuchung && !schlüssel.Folgebuchung))
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Der Steuerschlüssel {0} passt nicht.", nummer.Value), Sprachtools.Translate("Steuerschlüsselauswahl"));
                return null;
            }
            return schlüssel;
        }

        /// <summary>Fragt eine Rechnungsnummer; 0 bei Abbruch.</summary>
        public override int ShowRechnungsNummerDlg()
        {
            return FrageNummer(Sprachtools.Translate("Rechnungsnummer"), Sprachtools.Translate("Rechnungsnummer"), null) ?? 0;
        }

        private static int? FrageNummer(string Label, string Titel, object Vorschlag)
        {
            string vorschlag = Vorschlag == null || Vorschlag is DBNull ? "" : Convert.ToString(Vorschlag);
            using (var dlg = new ZephirTextEingabeDialog(Label, Titel, vorschlag))
            {
                while (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (int.TryParse(dlg.Verzeichnis.Trim(), out int nummer))
                        return nummer;
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Bitte eine Nummer eingeben."), Titel);
                }
            }
            return null;
        }
    }
}
