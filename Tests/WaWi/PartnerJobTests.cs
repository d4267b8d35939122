using System.Collections.Generic;
using System.Linq;
using WaWi.Berichtsgenerator;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Issue 11: Berichtsgenerator, GDPdU-Export und die übrigen Jobs der Partner/Logistik hinter der Anmeldung.
    public class PartnerJobTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public PartnerJobTests(WaWiMandant f) => m = f;

        // Job 8: ein Benutzerbericht "Kunden mit Ansprechpartnern" (innere Verknüpfung über ansprechpartner.KundenID,
        // Bedingung Name wie "Mu*") liefert nur die passenden Zeilen; Kunden ohne Ansprechpartner fallen heraus.
        [Fact]
        public void BenutzerberichtMitVerknuepfungLiefertDieErwartetenZeilen()
        {
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (601, 30001, 'Muster GmbH', 1), (602, 30002, 'Ohne AP KG', 1), (603, 30003, 'Mueller OHG', 1);\n" +
                  "INSERT INTO ansprechpartner (KundenID, Nummer, aVName, aName) VALUES (601, 1, 'Erika', 'Muster'), (601, 2, 'Hans', 'Huber'), (603, 1, 'Max', 'Mustermann');\n" +
                  "INSERT INTO tabelle (TabelleID, aTabellenName, aBezeichnung, aAlias) VALUES (1, 'kunden', 'Kunden', 'k'), (2, 'ansprechpartner', 'Ansprechpartner', 'ap');\n" +
                  "INSERT INTO datenbankfelder (DatenbankfeldID, TabelleID, eTyp, aFeld, aBezeichnung) VALUES (1, 1, 1, 'aFirm1', 'Firma'), (2, 2, 1, 'aName', 'Name'), (3, 2, 5, 'KundenID', 'Kunde');\n" +
                  "INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID, eZugriffsflag) VALUES (1, 'Kunden mit Ansprechpartnern', 3, 1);\n" +
                  "INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (1, 1, 1, 'k', 0, NULL, NULL), (2, 1, 2, 'ap', 1, 1, 3);\n" +
                  "INSERT INTO filtercondition (BenutzerReportID, TableID, FieldID, eConditionType, aWert1, aAnzeigeWert1, aWert2, aAnzeigeWert2) VALUES (1, 2, 2, 4, 'Mu*', 'Mu*', '', '');");
            User u = m.Anmelden();
            try
            {
                var bericht = new BenutzerReport(1);
                // die Felder, wie die Feldauswahl sie anbietet (datenbankfelder der Tabelle, an den Join gebunden)
                BoundBenutzerlistenFeld Feld(string alias, string name) =>
                    BenutzerlistenFeld.ListBoundFields(bericht.TableJoins[alias]).Cast<BoundBenutzerlistenFeld>().Single(f => f.FriendlyName == name);
                var felder = new List<BoundBenutzerlistenFeld> { Feld("k", "Firma"), Feld("ap", "Name") };
                string sql = new Querygenerator(bericht, felder, new List<string>(), 2, System.Windows.Forms.SortOrder.Ascending).QueryString;
                var zeilen = new List<string>();
                using (var rd = u.Datenbankverbindung.getResultReaderEx(sql))
                    while (rd.Read()) zeilen.Add(rd.GetString("k_Firma") + "|" + rd.GetString("ap_Name"));
                Assert.Equal(new[] { "Muster GmbH|Muster", "Mueller OHG|Mustermann" }, zeilen);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
