using System;
using System.Collections.Generic;
using System.IO;
using DatabaseLibrary;
using Daten;
using UpdateLibrary;
using WindowsControlLibrary.Mandanten;
using Xunit;

namespace Tests.Update
{
    // Datenbank-Aktualisierung: Skript-Generator und Strukturvergleich Referenz -> Mandant.
    // Jeder Test arbeitet in eigenen Datenbanken (upd_<lauf>_...), die er am Ende löscht.
    public class AktualisierungTests
    {
        /// <summary>
        /// Eight hex digits of a fresh GUID give each run its own prefix, such as upd_ followed by
        /// eight characters. The prefix is used both for database names and as the MySQL account
        /// name.
        /// </summary>
        static readonly string Lauf = "upd_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Random 32-character password of the per-run account, used by every connection the tests
        /// open.
        /// </summary>
        static readonly string Passwort = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Creates the database Name and grants the run's account all rights on that database only.
        /// It then connects as that account and runs each statement of Sql in the given order.
        /// CREATE USER IF NOT EXISTS lets two calls within one test share the account, while CREATE
        /// DATABASE without IF NOT EXISTS expects Name not to exist yet.
        /// </summary>
        static DbConnection NeueDatenbank(string Name, params string[] Sql)
        {
            Tests.Fenvito.MandantFixture.Mysql($"CREATE DATABASE `{Name}`; CREATE USER IF NOT EXISTS '{Lauf}'@'127.0.0.1' IDENTIFIED BY '{Passwort}'; " +
                  $"GRANT ALL ON `{Name}`.* TO '{Lauf}'@'127.0.0.1';");
            var dbc = new DbConnection(new DbConnectionRaw(Name, "127.0.0.1", 3306, Lauf, Passwort));
            foreach (var s in Sql)
                dbc.nonquery(s);
            return dbc;
        }

        /// <summary>
        /// Drops each named database if present and then the run's account. Because the account is
        /// dropped as well, the next test gets it recreated by NeueDatenbank.
        /// </summary>
        static void Lösche(params string[] Namen)
        {
            foreach (var n in Namen)
                Tests.Fenvito.MandantFixture.Mysql($"DROP DATABASE IF EXISTS `{n}`;");
            Tests.Fenvito.MandantFixture.Mysql($"DROP USER IF EXISTS '{Lauf}'@'127.0.0.1';");
        }

        [Fact]
        public void SkriptMitVariablenBisExitScript()
        {
            string db = Lauf + "_gen";
            var skript = Path.GetTempFileName();
            try
            {
                var dbc = NeueDatenbank(db);
                // Substitution is switched on only around the CREATE and the first INSERT, and
                // $EXIT_SCRIPT$ ends the script. The INSERT of row 2 after it must never run,
                // which the COUNT(*) of 1 below checks.
                File.WriteAllText(skript,
                    "$VAR_ON$\r\n" +
                    "CREATE TABLE $TABELLE$ (ID INT NOT NULL PRIMARY KEY, aName VARCHAR(20));\r\n" +
                    "INSERT INTO $TABELLE$ VALUES ($NR$, '$NAME$');\r\n" +
                    "$VAR_OFF$\r\n" +
                    "$EXIT_SCRIPT$;\r\n" +
                    "INSERT INTO t1 VALUES (2, 'zwei');\r\n");

                // Keys carry the dollar delimiters exactly as they appear in the script. $NAME$
                // has a value too, so the check below shows that a placeholder inside a quoted
                // literal stays untouched while $TABELLE$ and $NR$ outside quotes are replaced.
                var sl = new SortedList<string, string> { { "$TABELLE$", "t1" }, { "$NR$", "1" }, { "$NAME$", "eins" } };
                // Passes an empty array as the second argument and the single script path as the
                // third.
                int ergebnis = new Generator(dbc).Start_Update(sl, new string[0], new[] { skript });

                Assert.Equal(1, ergebnis); // $EXIT_SCRIPT$ beendet das Skript
                Assert.Equal("$NAME$", dbc.gettext("SELECT aName FROM t1 WHERE ID=1")); // in Texten wird nichts ersetzt
                Assert.Equal("1", dbc.gettext("SELECT COUNT(*) FROM t1"));
            }
            finally
            {
                File.Delete(skript);
                Lösche(db);
            }
        }

        [Fact]
        public void NeueSpalteDerReferenzKommtInDenMandanten()
        {
            string refDb = Lauf + "_ref", mandDb = Lauf + "_mand";
            try
            {
                // The reference at 1.0.1 has fpPreis and aWaehrung with a non-ASCII default that
                // the client at 1.0.0 lacks. The client holds one row that must survive the
                // update.
                var referenz = NeueDatenbank(refDb,
                    "CREATE TABLE mandant (MandantID INT NOT NULL PRIMARY KEY, aZephirVersion VARCHAR(20)) ENGINE=InnoDB",
                    "INSERT INTO mandant VALUES (1, '1.0.1')",
                    "CREATE TABLE artikel (ArtikelID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, aName VARCHAR(40), fpPreis DECIMAL(12,2), aWaehrung VARCHAR(5) DEFAULT '£') ENGINE=InnoDB");
                var mandant = NeueDatenbank(mandDb,
                    "CREATE TABLE mandant (MandantID INT NOT NULL PRIMARY KEY, aZephirVersion VARCHAR(20)) ENGINE=InnoDB",
                    "INSERT INTO mandant VALUES (1, '1.0.0')",
                    "CREATE TABLE artikel (ArtikelID INT NOT NULL AUTO_INCREMENT PRIMARY KEY, aName VARCHAR(40)) ENGINE=InnoDB",
                    "INSERT INTO artikel (aName) VALUES ('Schraube')");

                // Reference and client connection, no update database, target version 1.0.1, and
                // all five flags false.
                var paar = new DatenbankPaar(referenz, mandant, null, new Version(1, 0, 1), false, false, false, false, false);
                // The test expects TabulaRasa to answer false for this pair before it applies the
                // update with TueUpdateDatenbank.
                Assert.False(paar.TabulaRasa(ProgressDialogNone.Instanz, true));
                paar.TueUpdateDatenbank(ProgressDialogNone.Instanz);

                Assert.Equal("1", mandant.gettext("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA='" + mandDb + "' AND TABLE_NAME='artikel' AND COLUMN_NAME='fpPreis'"));
                Assert.Equal("Schraube", mandant.gettext("SELECT aName FROM artikel"));
                // Text des Skripts (Vorgabe '£') und spätere Texte der Verbindung kommen an, wie sie geschrieben sind
                mandant.nonquery("INSERT INTO artikel (aName) VALUES ('Mutter ä')");
                // A second connection opens a separate session, so the '£' default and 'Mutter ä'
                // are checked as the server stored them, not as the updating connection sees them.
                var neu = new DbConnection(new DbConnectionRaw(mandDb, "127.0.0.1", 3306, Lauf, Passwort));
                Assert.Equal("£", neu.gettext("SELECT aWaehrung FROM artikel WHERE ArtikelID=1"));
                Assert.Equal("Mutter ä", neu.gettext("SELECT aName FROM artikel WHERE ArtikelID=2"));
            }
            finally
            {
                Lösche(refDb, mandDb);
            }
        }

        [Fact]
        public void SkriptEinesViewsLaeuftAufDemServer()
        {
            string db = Lauf + "_view";
            try
            {
                var dbc = NeueDatenbank(db,
                    "CREATE TABLE artikel (ArtikelID INT NOT NULL PRIMARY KEY, aName VARCHAR(40)) ENGINE=InnoDB",
                    "CREATE VIEW v_artikel AS SELECT ArtikelID, aName FROM artikel");

                // The script that Alter_Skript writes for an existing view is executed unchanged.
                // The view must still exist afterwards.
                dbc.nonquery(new ViewDef(dbc, "v_artikel").Alter_Skript());

                Assert.Equal("1", dbc.gettext("SELECT COUNT(*) FROM information_schema.VIEWS WHERE TABLE_SCHEMA='" + db + "' AND TABLE_NAME='v_artikel'"));
            }
            finally
            {
                Lösche(db);
            }
        }

        [Fact]
        public void AutoIncrementSpalteFaelltMitIhremPrimaerschluessel()
        {
            string refDb = Lauf + "_aref", mandDb = Lauf + "_amand";
            try
            {
                // The reference protokoll has no ProtokollID and no primary key. The client has an
                // AUTO_INCREMENT ProtokollID inside a composite key, and because MySQL requires an
                // AUTO_INCREMENT column to be part of a key, column and key can only go together.
                var referenz = NeueDatenbank(refDb,
                    "CREATE TABLE mandant (MandantID INT NOT NULL PRIMARY KEY, aZephirVersion VARCHAR(20)) ENGINE=InnoDB",
                    "INSERT INTO mandant VALUES (1, '1.0.1')",
                    "CREATE TABLE protokoll (Nr INT NOT NULL, aText VARCHAR(40)) ENGINE=InnoDB");
                var mandant = NeueDatenbank(mandDb,
                    "CREATE TABLE mandant (MandantID INT NOT NULL PRIMARY KEY, aZephirVersion VARCHAR(20)) ENGINE=InnoDB",
                    "INSERT INTO mandant VALUES (1, '1.0.0')",
                    "CREATE TABLE protokoll (ProtokollID INT NOT NULL AUTO_INCREMENT, Nr INT NOT NULL, aText VARCHAR(40), PRIMARY KEY (ProtokollID, Nr)) ENGINE=InnoDB",
                    "INSERT INTO protokoll (Nr, aText) VALUES (1, 'Start')");

                var paar = new DatenbankPaar(referenz, mandant, null, new Version(1, 0, 1), false, false, false, false, false);
                Assert.False(paar.TabulaRasa(ProgressDialogNone.Instanz, true));
                paar.TueUpdateDatenbank(ProgressDialogNone.Instanz);

                // die Spalte fällt samt Primärschlüssel, die Zeile bleibt
                Assert.Equal("0", mandant.gettext("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA='" + mandDb + "' AND TABLE_NAME='protokoll' AND COLUMN_NAME='ProtokollID'"));
                // No PRIMARY index remains at all, not even one on Nr alone.
                Assert.Equal("0", mandant.gettext("SELECT COUNT(*) FROM information_schema.STATISTICS WHERE TABLE_SCHEMA='" + mandDb + "' AND TABLE_NAME='protokoll' AND INDEX_NAME='PRIMARY'"));
                Assert.Equal("Start", mandant.gettext("SELECT aText FROM protokoll"));
            }
            finally
            {
                Lösche(refDb, mandDb);
            }
        }

        [Fact]
        public void SchluesselMitPraefixlaengeWirdWiederAngelegt()
        {
            string db = Lauf + "_key";
            try
            {
                // Key Text combines a whole INT column with a 20-character prefix of a TEXT
                // column. MySQL accepts a TEXT column in an index only with a prefix length, so
                // recreating the table works only if the (20) is written back.
                var dbc = NeueDatenbank(db,
                    "CREATE TABLE notiz (NotizID INT NOT NULL PRIMARY KEY, aText TEXT, KEY `Text` (`NotizID`,`aText`(20))) ENGINE=InnoDB");
                // td is built while the table still exists, and the same object supplies the drop
                // script and, after the drop, the create script.
                var td = new TableDef(dbc, "notiz");
                dbc.nonquery(td.Drop_Skript());

                dbc.nonquery(td.Erstelle_Skript());

                Assert.Equal("20", dbc.gettext("SELECT SUB_PART FROM information_schema.STATISTICS WHERE TABLE_SCHEMA='" + db + "' AND TABLE_NAME='notiz' AND INDEX_NAME='Text' AND COLUMN_NAME='aText'"));
            }
            finally
            {
                Lösche(db);
            }
        }
    }
}
