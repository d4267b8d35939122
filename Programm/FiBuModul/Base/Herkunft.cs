/*
 * Lists the origins a booking can have, as integer constants. The numbers are the values kept in
 * the eHerkunft column, so each existing member must keep its number.
 */
namespace FiBuModul.Base
{
    /// <summary>
    /// Herkunft einer Buchung (Spalte eHerkunft der Tabelle buchung).
    /// </summary>
    public enum Herkunft
    {
        /// <summary>
        /// Kein is 0, the value default(Herkunft) takes, so an unassigned Herkunft reads as Kein.
        /// </summary>
        Kein = 0,
        Manuell = 1,
        Rewe = 2,
        Kasse = 3,
        /// <summary>Saldenvortrag (Eröffnungsbuchung)</summary>
        Bo = 4,
        /// <summary>Saldenvortrag</summary>
        Vortrag = Bo,
        /// <summary>
        /// Vortrag shares 4 with Bo, so numbering resumes at 5 here; an alias takes no number of
        /// its own.
        /// </summary>
        Storno = 5,
        /// <summary>automatische Steuerbuchung</summary>
        Automatik = 6,
        Kopieren = 7,
        Umbuchung = 8,
        Nachtrag = 9,
        Zahlung = 10,
        SEPALasten = 11,
        Zahlungsverkehr = 12,
        WaWi = 13,
        EinkaufBeleg = 14,
        VerkaufBeleg = 15,
        Eingangsrechnung = 16,
        Ausgangsrechnung = 17,
        AT_Rep = 18,
        Datev = 19,
        OPDatev = 20,
        OPManager = 21,
        Unbestimmt = 22,
        Uebernommen_Aus_Kassenbuch = 23,
        Reisekosten = 24,
        FB = 25,
        SQL = 26,
        Perioden_Geschäftsjahr_Abschluss = 27,
        /// <summary>
        /// Abschluss and Perioden_Geschäftsjahr_Abschluss are both 27. With two names on one value,
        /// Enum.ToString may return either, and a switch cannot list both as separate cases.
        /// </summary>
        Abschluss = Perioden_Geschäftsjahr_Abschluss
    }
}
