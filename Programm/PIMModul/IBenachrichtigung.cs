/*
 * Read-only data of a notification: type, priority, due time, sound flag, ID and title.
 */
using System;

namespace PIMModul
{
    public interface IBenachrichtigung
    {
        ProjektModul.Aufgaben.Benachrichtigungstyp Benachrichtigungstyp { get; }
        WaWi.Geschäftspartner.TermineControl.Priorität Priorität { get; }
        DateTime Termin { get; }
        Boolean Sound { get; }
        int ID { get;}
        String Titel { get; }
    }
}
