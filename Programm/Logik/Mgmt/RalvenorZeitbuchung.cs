using System;
using Daten.Basis.RALVENOR;

namespace Logik.Mgmt
{
    /// <summary>
    /// Eine Zeitbuchung des Zeiterfassungs-Servers (Kommen, Gehen, Pause, …), wie sie der Import der Anwesenheiten liest.
    /// </summary>
    public class RalvenorZeitbuchung
    {
        /// <summary>Laufende Nummer beim Server; der Import merkt sich die letzte je Person.</summary>
        public int LfdNr { get; set; }
        /// <summary>Zeitpunkt der Buchung am Terminal.</summary>
        public DateTime ZeitstempelRs { get; set; }
        public Guid EreignissGuid { get; set; }
        public string EreignissText { get; set; }
        public ZeitRecordTyp Typ { get; set; }
    }
}
