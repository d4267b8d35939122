/*
 * Gives booking code one view onto an account through get-only properties. The only members that
 * change anything are the four booking methods and the edit-mode pair. Each booking method takes
 * an amount, the side as KontoSeite and the BuchungPeriode, so the same call shape serves sales
 * and carried-forward balances.
 */
using DatabaseLibrary.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Zahlungsbedingungen;

namespace FiBuModul.Base
{
    /// <summary>
    /// Gemeinsame Sicht auf ein Sachkonto oder Personenkonto (Debitor/Kreditor), auf das gebucht wird;
    /// hergestellt über <see cref="KontoFactory"/>.
    /// </summary>
    public interface IKontoInterface : ILockableDatensatz3
    {
        /// <summary>die Nummer des Kontos</summary>
        int KontoNr { get; }

        string Bezeichnung { get; }

        KontoArt KontoArt { get; }

        KontoFunktion Funktion { get; }

        /// <summary>KundenID des Personenkontos (0 beim Sachkonto)</summary>
        int KundenID { get; }

        /// <summary>Kontenrahmen des Sachkontos (0 beim Personenkonto)</summary>
        int SKRNummer { get; }

        int WährungID { get; }

        Steuerschlüssel.Steuerschlüssel Steuerschlüssel { get; }

        Zahlungsbedingung Zahlungsbedingung { get; }

        FiBuParameter FibuParam { get; }

        bool Automatikkonto { get; }

        bool KSTRechnung { get; }

        bool KontoBebucht { get; }

        bool Kontoexistiert { get; }

        bool IstSaldenVortragskontoEinrichtung { get; }

        bool Saldoübernahme { get; }

        /// <summary>
        /// All balance and turnover figures are read-only through this interface. They change only
        /// through the booking methods below or inside the implementing class.
        /// </summary>
        decimal SaldoAktuell { get; }

        decimal SaldoAktPeriode { get; }

        decimal SaldoVorJahr { get; }

        decimal LtzUmsatz { get; }

        decimal Vortrag { get; }

        decimal VortragVorJahr { get; }

        decimal Vortrag2VorJahr { get; }

        decimal UmsatzSollGesamt { get; }

        decimal UmsatzHabenGesamt { get; }

        decimal UmsatzSoll2VorJahr { get; }

        decimal UmsatzHaben2VorJahr { get; }

        bool RowLockerVersionChanged { get; }

        /// <summary>Anzahl der Buchungen im Geschäftsjahr ohne Saldenvorträge</summary>
        int AnzahlNichtVortragsbuchungenAktjahr(GeschaeftsJahr AktJahr);

        /// <summary>
        /// UmsatzBuchen and UmsatzLöschen take identical arguments, as do SaldenvortragBuchen and
        /// SaldenvortragLöschen. KontoSeite is either Soll (ID 0) or Haben (ID 1).
        /// </summary>
        void UmsatzBuchen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode);

        void UmsatzLöschen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode);

        void SaldenvortragBuchen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode);

        void SaldenvortragLöschen(decimal Betrag, KontoSeite KontoSeite, BuchungPeriode BuchPeriode);

        bool TryQueryEditmode();

        void Save_and_LeaveEditmode();
    }
}
