/*
 * Collects document table names as compile-time constants that can be used without a DocPfad
 * instance; their values repeat names that DocPfad registers in DocTabellenZuordnung.
 */
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    public sealed class DocTables
    {
        public const string Aktionen = "aktionsdokumente";
        public const string Anlagengut = "anlagengutdokumente";
        public const string Artikel = "artikeldokumente";
        public const string Fahrzeuge = "fahrzeugdokumente";
        public const string Kunde = "kundendokumente";
        public const string Leihpersonal = "leiharbeiterdokumente";
        public const string Mandanten = "mandantendokumente";
        public const string Personal = "personaldokumente";
        public const string Postbuch = "postbuchdokumente";
        public const string PPS_AG = "arbeitsgangdokumente";
        public const string PPS_Fertigung = "fertigungsdokumente";
        public const string PPS_Ressourcen = "ppsressourcendokumente";
        public const string PPS_Technologien = "technologiedokumente";
        public const string Projekte = "projektdokumente";
        public const string Pruefauftraege = "pruefauftragdokumente";
        public const string Pruefplaene = "pruefplandokumente";
        public const string Rechnungswesen = "rechnungswesendokumente";
        public const string VerträgeEinkauf = "vertraege_einkauf_dokumente";
        public const string VerträgeVerkauf = "vertraege_verkauf_dokumente";


        /// <summary>
        /// The only constructor is private, so no instance can be created outside this class; its
        /// body reads User.Current and discards the value.
        /// </summary>
        private DocTables() { _ = User.Current; }
    }
}
