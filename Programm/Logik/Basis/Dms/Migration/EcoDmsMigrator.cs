using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DatabaseLibrary;
using Daten;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDMS.Ordner;
using Logik.Basis.Dms.ecoDMS;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;

namespace Logik.Basis.Dms.Migration
{
    /// <summary>
    /// Überträgt die Dokumente der lokalen Dokumentenverwaltung nach ecoDMS (Mandanteneinrichtung, "Migration").
    /// Je Bereich mit eigener Dokumententabelle (DocPfad.DocTabellenZuordnung, ohne die Import-Dokumente) wird jede
    /// Datei (aPfad) hochgeladen, im ecoDMS-Ordner des Bereichs klassifiziert und als DMS-Dokument ihres Datensatzes
    /// (dokumentenid) vermerkt; Beschreibung und Gültigkeit gehen mit. Die Unterordner unter dem Datensatzordner
    /// (aZielVerzeichnis "4711/Verträge/2024") werden als DMS-Ordner des Datensatzes angelegt, so bleiben Ordnerstruktur
    /// und Hierarchie erhalten. Teilen sich Bereiche eine Tabelle (Kunde und Lieferanten, die PPS-Ressourcen), wird jede
    /// Datei einmal hochgeladen und mit ihrem Datensatz in jedem dieser Bereiche verknüpft.
    /// </summary>
    public class EcoDmsMigrator
    {
        private readonly EcoDmsClient client;
        private readonly DbConnection dbConn;
        private readonly bool löscheLokaleVerweise;

        /// <param name="LöscheLokaleVerweise">Die Zeile der lokalen Dokumententabelle wird nach der Übertragung gelöscht (die Datei bleibt).</param>
        public EcoDmsMigrator(EcoDmsClient Client, DbConnection DbConn, bool LöscheLokaleVerweise)
        {
            client = Client;
            dbConn = DbConn;
            löscheLokaleVerweise = LöscheLokaleVerweise;
        }

        /// <summary>Die Anzahl der übertragenen Dateien.</summary>
        public int Übertragen { get; private set; }

        /// <summary>Die Dateien, die nicht übertragen wurden, je mit dem Grund.</summary>
        public List<string> Fehler { get; } = new List<string>();

        /// <summary>
        /// Überträgt alle Bereiche; legt vorher die DMS-Struktur an, wo sie fehlt. Dateien, die fehlen oder nicht
        /// übertragen werden können, bleiben lokal verzeichnet und werden am Ende gemeldet (als Ausnahme).
        /// </summary>
        public void MigriereDokumentenpfade(IProgressDialog Progress)
        {
            Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult();

            var bereiche = EnumWrapper.GetValues<DmsOrdnerEnum>().ToList();
            var tabellen = bereiche.SelectMany(o => new[] { o.DokTabelle, o.DokTabelleVertragVerkauf })
                .Where(t => !string.IsNullOrEmpty(t) && t != DocPfad.ImportDokumente).Distinct();
            foreach (string tabelle in tabellen)
            {
                var mit = bereiche.Where(o => o.DokTabelle == tabelle || o.DokTabelleVertragVerkauf == tabelle).ToList();
                MigriereTabelle(Progress, tabelle, mit[0], mit.Skip(1).ToList());
                if (Progress != null && Progress.HasAborted)
                    return;
            }

            if (Fehler.Count > 0)
                throw new Exception(Sprachtools.Translate("{0} Dokumente wurden übertragen, {1} nicht:", Übertragen, Fehler.Count)
                    + "\n" + string.Join("\n", Fehler));
        }

        private void MigriereTabelle(IProgressDialog Progress, string Tabelle, DmsOrdnerEnum Bereich, List<DmsOrdnerEnum> WeitereBereiche)
        {
            var zeilen = new List<(int ID, int? DatensatzID, string Unterordner, string Pfad, EcoDmsDokument Angaben)>();
            using (var dr = dbConn.getResultReaderEx("SELECT * FROM " + Tabelle + " ORDER BY ID"))
                while (dr.Read())
                {
                    int datensatz = dr.GetNullsafeInt("dokumentenid", 0);
                    var angaben = new EcoDmsDokument
                    {
                        Beschreibung = dr.GetNullsafeString("aBeschreibung", null),
                        GültigAbDatum = dr.IsDBNull(dr.GetOrdinal("dateRunAt")) ? null : dr.GetDateTime(dr.GetOrdinal("dateRunAt")),
                        GültigBisDatum = dr.IsDBNull(dr.GetOrdinal("dateRunTo")) ? null : dr.GetDateTime(dr.GetOrdinal("dateRunTo")),
                    };
                    zeilen.Add((dr.GetInt32(dr.GetOrdinal("ID")), datensatz == 0 ? null : datensatz,
                        dr.GetNullsafeString("aZielVerzeichnis", ""), dr.GetNullsafeString("aPfad", ""), angaben));
                }
            if (zeilen.Count == 0)
                return;

            var (zephirOrdner, ecoOrdner, dokumentTyp) = client.ArchivZiel(Bereich, default);
            using (var schritt = Progress?.UseIncrement(zeilen.Count, Sprachtools.Translate("Dokumente"), Sprachtools.Translate("Übertrage {0}", Bereich.Bezeichnung)))
                foreach (var zeile in zeilen)
                {
                    if (Progress != null && Progress.HasAborted)
                        return;
                    schritt?.BeginIncrement(Path.GetFileName(zeile.Pfad));
                    try
                    {
                        if (!File.Exists(zeile.Pfad))
                            throw new FileNotFoundException(Sprachtools.Translate("Die Datei fehlt."));
                        int unterordner = zeile.DatensatzID.HasValue ? Unterordner(Bereich, zeile.DatensatzID.Value, zeile.Unterordner) : 0;
                        var synchro = zeile.DatensatzID.HasValue && WeitereBereiche.Count > 0
                            ? WeitereBereiche.ToDictionary(b => b, b => new List<int> { zeile.DatensatzID.Value }) : null;
                        client.ArchiviereDokument(Tuple.Create(unterordner, zeile.Pfad), zephirOrdner, ecoOrdner, dokumentTyp, Bereich,
                            zeile.DatensatzID, null, null, null, false, synchro, false, zeile.Angaben);
                        if (löscheLokaleVerweise)
                            dbConn.nonquery("DELETE FROM " + Tabelle + " WHERE ID = @ID", new Parameter("ID", zeile.ID));
                        Übertragen++;
                    }
                    catch (Exception ex)
                    {
                        Fehler.Add(zeile.Pfad + ": " + ex.Message);
                    }
                }
        }

        /// <summary>
        /// Der DMS-Ordner des Datensatzes zum lokalen Zielverzeichnis (erstes Glied: der Datensatzordner, die weiteren:
        /// die Unterordner, fehlende werden angelegt); 0, wenn die Datei direkt im Datensatzordner liegt.
        /// </summary>
        private static int Unterordner(DmsOrdnerEnum Bereich, int DatensatzID, string Zielverzeichnis)
        {
            var glieder = Zielverzeichnis.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToList();
            if (glieder.Count == 0)
                return 0;
            var struktur = new EcoDmsOrdnerStruktur(Bereich, DatensatzID);
            TreeNode knoten = struktur.OrdnerWurzel;
            foreach (string name in glieder)
            {
                TreeNode kind = knoten.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name);
                if (kind == null)
                {
                    struktur.OrdnerErstellen(name, knoten);
                    kind = knoten.Nodes.Cast<TreeNode>().First(n => n.Text == name);
                }
                knoten = kind;
            }
            return ((EcoDmsOrdner)knoten.Tag).ID;
        }
    }
}
