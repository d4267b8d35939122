using DatabaseLibrary;

namespace Tests.Personal
{
    // Der Mandant von Tests.Fenvito.MandantFixture, seine Anschrift im Bundesland 9 (Feiertage der Schichtplanung)
    public sealed class PersonalFixture : Tests.Fenvito.MandantFixture
    {
        public const int MandantBundesland = 9;

        public PersonalFixture()
        {
            Mysql($"USE `{Name}`; UPDATE anschrift SET BundeslandID={MandantBundesland} WHERE AnschriftID IN (SELECT AnschriftID FROM mandant);");
        }

        // Mitarbeiter als Zeile in personal mit Anschrift (aktiv, kein Bewerber, eingetreten 2020)
        public static int NeuerMitarbeiter(string Name, string Vorname)
        {
            var db = DbConnection.Current;
            db.nonquery("INSERT INTO anschrift (LandID) VALUES (4)");
            db.nonquery("INSERT INTO personal (aName, aVName, Nummer, dateEintritt, bMitarbeiternochaktiv, AnschriftID) VALUES (?, ?, 1, '2020-01-01', 1, LAST_INSERT_ID())", new Parameter("n", Name), new Parameter("v", Vorname));
            return db.getScalar("SELECT LAST_INSERT_ID()").ToNullsafeInt();
        }
    }
}
