/*
 * Routes accounting dialogs through an abstract service reached by the static Instanz, which must
 * be set to a concrete subclass before any call. It opens receipt forms and consistency warnings,
 * offers pickers for ledger accounts and tax keys, and returns an invoice number from a dialog.
 */
namespace Daten.Rewe
{
    public abstract class VerweisManager
    {
        public static VerweisManager Instanz { get; set; }

        public abstract WaWi.Belege.Interfaces.IBelegFormular GetKassenBelegEditForm(WaWi.Belege.Base.BelegBase Beleg, ReWeModul.Kassenbuch.Kassenblatt Kassenblatt);

        public abstract void ShowKonsistenzwarnungDlg(WaWi.Belege.Interfaces.IBeleg Beleg);

        public abstract FiBuModul.Sachkonto.SachKonto ShowSachkontoDialog(FiBuModul.Base.KontoFunktion Funktion);

        /// <summary>
        /// Steuerschlüssel auswählen
        /// </summary>
        public abstract FiBuModul.Steuerschlüssel.Steuerschlüssel ShowSteuerschlüsselDialog(WindowsControlLibrary.Belege.SchlüsselArt SchlüsselArt, bool NurWennFolgebuchung);

        public abstract int ShowRechnungsNummerDlg();
    }
}
