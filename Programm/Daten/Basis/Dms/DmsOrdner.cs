/*
 * Defines the fixed set of document-management folders as static instances of an EnumWrapper
 * subclass. Each carries a translated display name, an internal folder name, an optional document
 * path ID with its table name, and the roles it is tied to. The constructor resolves the table
 * names once, through DocPfad.DocTabellenZuordnung, while the static fields are initialised.
 * LadeDmsOrdner finds a folder by its numeric value, LadeDmsOrdnerDatenbank joins a folder to its
 * stored row in the DmsOrdnerListe cache, and GebeIDAus maps a folder back to its DocPfad index.
 */
using System.Collections.Generic;
using System.Linq;

using DatabaseLibrary;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;

namespace Daten.Basis.Dms
{
    public class DmsOrdner : EnumWrapper
    {
        /// <summary>
        /// Role names attached to the folder; Planung is the one folder with an empty list.
        /// </summary>
        public IList<string> Rollen { get; }
        /// <summary>
        /// Null for the eight folders that have no document path: Belege, Notizbuch,
        /// Standardbuchung, Kalkulation, Kassenbuchung, Zahlungsbuchung, Inventur and Stückliste.
        /// For those, DokTabelle is also null.
        /// </summary>
        public int? DokPfadID { get; }
        public string DmsOrdnerName { get; }
        public string? DokTabelle { get; }
        /// <summary>
        /// Set only when a second path ID is passed, and among the static folders only Verträge
        /// passes one (21).
        /// </summary>
        public string? DokTabelleVertragVerkauf { get; }

        /// <summary>
        /// Val and Bez go to EnumWrapper as the numeric value and the display text, and the third
        /// base argument is null. The constructor is private, so no code outside this class can
        /// create further instances beyond the static fields below.
        /// </summary>
        private DmsOrdner(int Val, string Bez, string DmsOrdnerName, int? DokPfadID, IList<string> Rollen, int DokPfadeIDVertragVerkauf = 0) : base(Val, Bez, null)
        {
            this.DmsOrdnerName = DmsOrdnerName;
            this.DokPfadID = DokPfadID;
            this.Rollen = Rollen;

            if (this.DokPfadID.HasValue)
            {
                // Runs during DmsOrdner's static initialisation, so DocPfad.DocTabellenZuordnung
                // must already resolve every non-null path ID. An exception thrown here surfaces
                // as a TypeInitializationException on the first use of DmsOrdner.
                DokTabelle = DocPfad.DocTabellenZuordnung[this.DokPfadID.Value];

                // The default 0, or any value not above 0, leaves DokTabelleVertragVerkauf null.
                if (DokPfadeIDVertragVerkauf > 0)
                {
                    DokTabelleVertragVerkauf = DocPfad.DocTabellenZuordnung[DokPfadeIDVertragVerkauf];
                }
            }
        }

        /// <summary>
        /// Searches the cached row list, which is loaded from the database on first access, for the
        /// row whose ZephirordnerID equals this folder's ID. SingleOrDefault returns null when no
        /// row matches and throws InvalidOperationException when two or more rows share the ID.
        /// </summary>
        public DmsOrdnerDatenbank LadeDmsOrdnerDatenbank()
        {
            return (from o in DmsOrdnerListe.Dmsordnerliste
                    where o.ZephirordnerID == this.ID
                    select o).SingleOrDefault();
        }

        /// <summary>
        /// Delegates to EnumWrapper.GetByID, and the as cast yields null if the returned instance
        /// is not a DmsOrdner.
        /// </summary>
        public static DmsOrdner? LadeDmsOrdner(int DmsOrdnerID)
        {
            DmsOrdner? Ergebnis = EnumWrapper.GetByID(typeof(DmsOrdner), DmsOrdnerID) as DmsOrdner;

            return Ergebnis;
        }

        /// <summary>
        /// Ignores the instance it is called on; only the argument matters. Each branch returns the
        /// same DocPfad index that the matching static field passes as its DokPfadID. For the
        /// declared folders the result therefore equals Ordner.DokPfadID, or -1 when that is null.
        /// A new folder with a path needs its own branch here, or it yields -1.
        /// </summary>
        public int GebeIDAus(DmsOrdner Ordner)
        {
            // Stays -1 for any folder without a branch, which covers the eight folders that have
            // no document path.
            int Ergebnis = -1;

            // PPS_Ressourcen, PPS_Ressourcen_Maschinen and PPS_Ressourcen_Werkzeuge all map to
            // IndexPPS_ressourcen, so the result does not tell these three apart. Verträge maps to
            // IndexVerträgeEinkauf.
            if (Ordner == Aktionen) { Ergebnis = DocPfad.IndexAktionen; }
            else if (Ordner == Anlagengut) { Ergebnis = DocPfad.IndexAnlagengut; }
            else if (Ordner == Artikel) { Ergebnis = DocPfad.IndexArtikel; }
            else if (Ordner == Briefe) { Ergebnis = DocPfad.IndexBriefe; }
            else if (Ordner == Import) { Ergebnis = DocPfad.IndexImport; }
            else if (Ordner == Fuhrpark) { Ergebnis = DocPfad.IndexFahrzeug; }
            else if (Ordner == Kunde) { Ergebnis = DocPfad.IndexKunde; }
            else if (Ordner == Leihpersonal) { Ergebnis = DocPfad.IndexLeihpersonal; }
            else if (Ordner == Lieferanten) { Ergebnis = DocPfad.IndexLieferanten; }
            else if (Ordner == Mandanten) { Ergebnis = DocPfad.IndexMandanten; }
            else if (Ordner == Personal) { Ergebnis = DocPfad.IndexPersonal; }
            else if (Ordner == Planung) { Ergebnis = DocPfad.IndexPlanung; }
            else if (Ordner == Postbuch) { Ergebnis = DocPfad.IndexPostbuch; }
            else if (Ordner == PPS_AG) { Ergebnis = DocPfad.IndexPPS_AG; }
            else if (Ordner == PPS_Fertigung) { Ergebnis = DocPfad.IndexPPS_Fertigung; }
            else if (Ordner == PPS_Ressourcen) { Ergebnis = DocPfad.IndexPPS_ressourcen; }
            else if (Ordner == PPS_Ressourcen_Maschinen) { Ergebnis = DocPfad.IndexPPS_ressourcen; }
            else if (Ordner == PPS_Ressourcen_Werkzeuge) { Ergebnis = DocPfad.IndexPPS_ressourcen; }
            else if (Ordner == Projekte) { Ergebnis = DocPfad.IndexProjekte; }
            else if (Ordner == Pruefauftraege) { Ergebnis = DocPfad.IndexPruefauftraege; }
            else if (Ordner == Pruefplaene) { Ergebnis = DocPfad.IndexPruefplaene; }
            else if (Ordner == Rechnungswesen) { Ergebnis = DocPfad.IndexRechnungswesen; }
            else if (Ordner == Technologien) { Ergebnis = DocPfad.IndexTechnologie; }
            else if (Ordner == Verträge) { Ergebnis = DocPfad.IndexVerträgeEinkauf; }
            else if (Ordner == Belegeinrichtung) { Ergebnis = DocPfad.IndexBelegeinrichtung; }

            return Ergebnis;
        }

        /// <summary>
        /// Static fields initialise in text order, and Translate runs once per field at that
        /// moment. The numeric values are not in field order. They are what LadeDmsOrdner receives,
        /// for example from a stored row's ZephirordnerID through DmsOrdnerDatenbank.DMSOrdner.
        /// </summary>
        public static readonly DmsOrdner Aktionen = new DmsOrdner(0, Sprachtools.Translate("Aktionen"), "Aktionen", DocPfad.IndexAktionen, new List<string> { "ZA-Verkauf" });
        public static readonly DmsOrdner Anlagengut = new DmsOrdner(1, Sprachtools.Translate("Anlagengut"), "Anlagengut", DocPfad.IndexAnlagengut, new List<string> { "ZA-Rechnungswesen" });
        public static readonly DmsOrdner Artikel = new DmsOrdner(3, Sprachtools.Translate("Artikel"), "Artikel", DocPfad.IndexArtikel, new List<string> { "ZA-Einkauf", "ZA-Verkauf" });
        public static readonly DmsOrdner Import = new DmsOrdner(4, Sprachtools.Translate("Import"), "Import", DocPfad.IndexImport, new List<string> { "ZA-Basis" });
        public static readonly DmsOrdner Kunde = new DmsOrdner(6, Sprachtools.Translate("Kunde"), "Kunde", DocPfad.IndexKunde, new List<string> { "ZA-Verkauf" });
        public static readonly DmsOrdner Leihpersonal = new DmsOrdner(7, Sprachtools.Translate("Fremdpersonal"), "Leihpersonal", DocPfad.IndexLeihpersonal, new List<string> { "ZA-Personal" });
        public static readonly DmsOrdner Lieferanten = new DmsOrdner(22, Sprachtools.Translate("Lieferanten"), "Lieferanten", DocPfad.IndexLieferanten, new List<string> { "ZA-Einkauf" });
        public static readonly DmsOrdner Mandanten = new DmsOrdner(8, Sprachtools.Translate("Mandanten"), "Mandanten", DocPfad.IndexMandanten, new List<string> { "ZA-Basis" });
        public static readonly DmsOrdner Personal = new DmsOrdner(9, Sprachtools.Translate("Personal"), "Personal", DocPfad.IndexPersonal, new List<string> { "ZA-Personal" });
        public static readonly DmsOrdner Postbuch = new DmsOrdner(10, Sprachtools.Translate("Postbuch"), "Postbuch", DocPfad.IndexPostbuch, new List<string> { "ZA-Basis" });
        /// <summary>
        /// The display text differs from the internal name here and in several other fields:
        /// Leihpersonal shows Fremdpersonal, Technologien uses PPS_Technologien, and
        /// Standardbuchung uses Buchung. Code that matches on DmsOrdnerName must use the internal
        /// string.
        /// </summary>
        public static readonly DmsOrdner PPS_AG = new DmsOrdner(2, Sprachtools.Translate("Arbeitsgänge"), "PPS_AG", DocPfad.IndexPPS_AG, new List<string> { "ZA-PPS" });
        public static readonly DmsOrdner PPS_Fertigung = new DmsOrdner(5, Sprachtools.Translate("Fertigungsaufträge"), "PPS_Fertigung", DocPfad.IndexPPS_Fertigung, new List<string> { "ZA-PPS" });
        /// <summary>
        /// These three folders share one path ID and therefore one DokTabelle.
        /// </summary>
        public static readonly DmsOrdner PPS_Ressourcen = new DmsOrdner(11, Sprachtools.Translate("PPS-Ressourcen"), "PPS_Ressourcen", DocPfad.IndexPPS_ressourcen, new List<string> { "ZA-PPS" });
        public static readonly DmsOrdner PPS_Ressourcen_Maschinen = new DmsOrdner(26, Sprachtools.Translate("PPS-Ressourcen-Maschinen"), "PPS_Ressourcen_Maschinen", DocPfad.IndexPPS_ressourcen, new List<string> { "ZA-PPS" });
        public static readonly DmsOrdner PPS_Ressourcen_Werkzeuge = new DmsOrdner(27, Sprachtools.Translate("PPS-Ressourcen-Werkzeuge"), "PPS_Ressourcen_Werkzeuge", DocPfad.IndexPPS_ressourcen, new List<string> { "ZA-PPS" });
        public static readonly DmsOrdner Projekte = new DmsOrdner(12, Sprachtools.Translate("Projekte"), "Projekte", DocPfad.IndexProjekte, new List<string> { "ZA-Einkauf", "ZA-Verkauf" });
        public static readonly DmsOrdner Pruefauftraege = new DmsOrdner(13, Sprachtools.Translate("Pruefauftraege"), "Pruefauftraege", DocPfad.IndexPruefauftraege, new List<string> { "ZA-QMS" });
        public static readonly DmsOrdner Pruefplaene = new DmsOrdner(14, Sprachtools.Translate("Pruefplaene"), "Pruefplaene", DocPfad.IndexPruefplaene, new List<string> { "ZA-QMS" });
        public static readonly DmsOrdner Rechnungswesen = new DmsOrdner(25, Sprachtools.Translate("Rechnungswesen"), "Rechnungswesen", DocPfad.IndexRechnungswesen, new List<string> { "ZA-Rechnungswesen" });
        public static readonly DmsOrdner Technologien = new DmsOrdner(16, Sprachtools.Translate("Technologien"), "PPS_Technologien", DocPfad.IndexTechnologie, new List<string> { "ZA-PPS" });
        /// <summary>
        /// The trailing 21 is a document path ID for DokTabelleVertragVerkauf, not a folder value,
        /// even though Notizbuch also uses 21 as its folder value.
        /// </summary>
        public static readonly DmsOrdner Verträge = new DmsOrdner(17, Sprachtools.Translate("Verträge"), "Verträge", DocPfad.IndexVerträgeEinkauf, new List<string> { "ZA-Einkauf" }, 21);
        public static readonly DmsOrdner Briefe = new DmsOrdner(23, Sprachtools.Translate("Briefe"), "Briefe", DocPfad.IndexBriefe, new List<string> { "ZA-Basis" });
        public static readonly DmsOrdner Fuhrpark = new DmsOrdner(24, Sprachtools.Translate("Fuhrpark"), "Fuhrpark", DocPfad.IndexFahrzeug, new List<string> { "ZA-Basis" });
        public static readonly DmsOrdner Planung = new DmsOrdner(19, Sprachtools.Translate("Planung"), "Planung", DocPfad.IndexPlanung, new List<string> { });
        /// <summary>
        /// Folders from here on are built with a null path, so they have no table names and map to
        /// -1 in GebeIDAus; Belegeinrichtung at the end has a path again.
        /// </summary>
        public static readonly DmsOrdner Belege = new DmsOrdner(20, Sprachtools.Translate("Belege"), "Belege", null, new List<string> { "ZA-Einkauf", "ZA-Verkauf" });
        public static readonly DmsOrdner Notizbuch = new DmsOrdner(21, Sprachtools.Translate("Notizbuch"), "Notizbuch", null, new List<string> { "ZA-Basis" });
        public static readonly DmsOrdner Standardbuchung = new DmsOrdner(15, Sprachtools.Translate("Buchung"), "Buchung", null, new List<string> { "ZA-Rechnungswesen" });
        public static readonly DmsOrdner Kalkulation = new DmsOrdner(28, Sprachtools.Translate("Kalkulation"), "Kalkulation", null, new List<string> { "ZA-PPS" });
        public static readonly DmsOrdner Kassenbuchung = new DmsOrdner(29, Sprachtools.Translate("Kassenbuchung"), "Kassenbuchung", null, new List<string> { "ZA-Rechnungswesen" });
        public static readonly DmsOrdner Zahlungsbuchung = new DmsOrdner(30, Sprachtools.Translate("Zahlungsbuchung"), "Zahlungsbuchung", null, new List<string> { "ZA-Rechnungswesen" });
        public static readonly DmsOrdner Inventur = new DmsOrdner(31, Sprachtools.Translate("Inventur"), "Inventur", null, new List<string> { "ZA-Einkauf" });
        public static readonly DmsOrdner Stückliste = new DmsOrdner(32, Sprachtools.Translate("Stückliste"), "Stückliste", null, new List<string> { "ZA-Einkauf" });
        public static readonly DmsOrdner Belegeinrichtung = new DmsOrdner(33, Sprachtools.Translate("Belegeinrichtung"), "Belegeinrichtung", DocPfad.IndexBelegeinrichtung, new List<string> { "ZA-Einkauf", "ZA-Verkauf" });
    }
}
