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
            return new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", db.Name, 3306, "test", "")
            { DbConn = db.Db.Datenbankverbindung, SkipLoginChecks = true, UserID = 1 });
        }
    }
}
