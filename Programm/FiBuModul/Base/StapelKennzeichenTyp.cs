namespace FiBuModul.Base
{
    /// <summary>
    /// Stand einer Buchung zwischen Stapel und Journal (Spalte eStapelKennzeichen: 0 Stapel, 1 Journal).
    /// </summary>
    public enum StapelKennzeichenTyp
    {
        /// <summary>im Stapel, noch nicht verbucht</summary>
        unverändert = 0,
        /// <summary>ins Journal verbucht</summary>
        Buchung = 1,
        /// <summary>Sitzung abgeschlossen</summary>
        Naechstes = 2,
        /// <summary>von Hand ausgelöste Buchung (wiederkehrende Buchung)</summary>
        Manuell_Buchung = 3
    }
}
