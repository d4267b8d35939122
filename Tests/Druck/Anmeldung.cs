using System;
using DatabaseLibrary;
using Tests.Datenbank;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Tests.Druck
{
    // Meldet einen Benutzer an der Testdatenbank an, wie es das Programm nach der Lizenzprüfung tut
    // (die Prüfung selbst lehnt mit dem Dongle-Stand-in immer ab).
    internal static class Anmeldung
    {
        private static DatenbankFixture angemeldet;

        public static User Anmelden(DatenbankFixture db)
        {
            DbConnection.Current.ReplaceMainConnection(db.Db.Datenbankverbindung);
            if (angemeldet == db && User.Current != null)
                return User.Current;
            angemeldet = db;
            // der erste Anwender, wie Datenbank/Erster_Benutzer.sql ihn anlegt
            if (Convert.ToInt32(db.Db.getScalar("SELECT COUNT(*) FROM mandant")) == 0)
                db.Db.nonquery("INSERT INTO mandant (aFirm1, aZephirVersion) VALUES ('Testfirma', '1.0.0')");
            if (Convert.ToInt32(db.Db.getScalar("SELECT COUNT(*) FROM mandant WHERE WaehrungID IS NULL")) > 0)
            {
                int euro = db.Db.InsertValues_ID("waehrung", new Parameter("aKuerzel", "EUR"), new Parameter("aBezeichnung", "Euro"),
                    new Parameter("fpKurs", 1m), new Parameter("bStandard", true), new Parameter("aWaehrung", "Euro"), new Parameter("aWKZ", "EUR"),
                    new Parameter("dateRefDatum", new DateTime(2026, 1, 1)), new Parameter("dateAktDatum", new DateTime(2026, 1, 1)));
                db.Db.UpdateValues("mandant", "WaehrungID IS NULL", new Parameter("WaehrungID", euro));
            }
            if (Convert.ToInt32(db.Db.getScalar("SELECT COUNT(*) FROM user WHERE UserID = 1")) == 0)
            {
                int anschrift = db.Db.InsertValues_ID("anschrift", new Parameter("aOrt", ""));
                db.Db.InsertValues("user", new Parameter("UserID", 1), new Parameter("aUserName", "admin"), new Parameter("logins", 0),
                    new Parameter("eTyp", 1), new Parameter("AnschriftID", anschrift));
            }
            return new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", db.Name, 3306, "test", "")
            { DbConn = db.Db.Datenbankverbindung, SkipLoginChecks = true, UserID = 1 });
        }
    }
}
