using CrystalDecisions.CrystalReports.Engine;
using FormularModul.CRXI_R2;
using MapiSupport.SmtpMail;
using WindowsControlLibrary.Interfaces;

namespace FormularModul
{
    public delegate void ReportDocumentErzeugtHandler(object sender, ReportDocumentErzeugtEventArgs args);

    /// <summary>
    /// Note that Immer and Nie have swapped values compared with PostbuchKontaktOption, so the two
    /// enums must not be cast into each other.
    /// </summary>
    public enum EmailKontaktOption
    {
        Fragen = 0,
        Nie = 1,
        Immer = 2
    }

    public enum PostbuchKontaktOption
    {
        Fragen = 0,
        Immer = 1,
        Nie = 2,

        // Namen, unter denen EMailFormular dieselbe Einstellung abfragt (jeder Empfänger / nachfragen / keiner)
        Abfrage = Fragen,
        Alle = Immer,
        Keine = Nie,

        // Namen, die der Belegdruck nach dem Ausdruck abfragt (PDF speichern und eintragen / nur bestätigen / sofort
        // eintragen); welchem gespeicherten Wert sie entsprechen, zeigt kein Aufrufer: eigene Werte, die keine Zeile
        // von postbuecher trägt, so dass der Belegdruck bis dahin nichts ins Postbuch schreibt.
        Pfad = -1,
        OptionenWerden = -2,
        Soforteintragen = -3
    }

}
