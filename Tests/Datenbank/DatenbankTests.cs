/*
 * All tests of the class share one fixture database, so each one writes rows with distinctive
 * codes and filters on them instead of assuming an empty table.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using Fenvito.Dal.Schema;
using Xunit;

namespace Tests.Datenbank
{
    // Datenbankschicht auf MariaDB: Lesen, Schreiben, Transaktionen, Parameter, Abfragebaukasten, Datum
    public class DatenbankTests : IClassFixture<DatenbankFixture>
    {
        private readonly DbConnection db;

        public DatenbankTests(DatenbankFixture f) => db = f.Db;

        [Fact]
        public void LeserLiefertTypisierteUndNullsichereWerte()
        {
            int id = db.InsertValues_ID("waehrung", new Parameter("aKuerzel", "CHF"), new Parameter("fpKurs", 1.25m),
                new Parameter("bStandard", true), new Parameter("aBezeichnung", null));
            // The ? placeholder is bound by position; the Parameter's name "id" is not a column
            // name.
            using (IDataReaderEx rd = db.getResultReaderEx("SELECT * FROM waehrung WHERE WaehrungID=?", new Parameter("id", id)))
            {
                Assert.Equal(1, rd.Rows);
                Assert.True(rd.Read());
                Assert.Equal(id, rd.GetInt32("WaehrungID"));
                Assert.Equal("CHF", rd.GetString("aKuerzel"));
                Assert.Equal(1.25m, rd.GetDecimal("fpKurs"));
                Assert.True(rd.GetBoolean("bStandard"));
                Assert.True(rd.IsDBNull("aBezeichnung"));
                // GetNullsafeString turns NULL into an empty string or the given default, while
                // GetString returns null.
                Assert.Equal("", rd.GetNullsafeString("aBezeichnung"));
                Assert.Equal("-", rd.GetNullsafeString("aBezeichnung", "-"));
                Assert.Equal(1.25m, rd.GetNullsafeDecimal("fpKurs"));
                Assert.Null(rd.GetString("aBezeichnung"));
                Assert.False(rd.Read());
            }
            using (var rd = db.getResultReaderEx("SELECT NULL AS n, 7 AS s"))
            {
                rd.Read();
                Assert.Null(rd.GetNullableInt("n"));
                Assert.Equal(-1, rd.GetNullsafeInt("n", -1));
                Assert.Null(rd.GetZephirDate("n"));
                Assert.Equal(7, rd.GetNullableInt("s"));
                // Unlike GetNullableInt, GetInt32 yields 0 for NULL instead of throwing.
                Assert.Equal(0, rd.GetInt32("n"));
            }
        }

        [Fact]
        public void RollbackVerwirftAuchDieInnereTransaktion()
        {
            // Two levels are opened. Commit closes only the inner one, and the outer Rollback then
            // discards the row written inside it.
            db.BeginTransaction();
            db.BeginTransaction();
            db.InsertValues("waehrung", new Parameter("aKuerzel", "XRB"));
            db.Commit();
            Assert.Equal(1, db.TransactionLevel);
            db.Rollback();
            Assert.False(db.InTransaction);
            Assert.Equal(0L, Convert.ToInt64(db.getScalar("SELECT COUNT(*) FROM waehrung WHERE aKuerzel='XRB'")));

            // Leaving the Wrap block without an exception keeps the insert, as the read below
            // shows.
            using (var t = Transaction.Wrap(db))
                db.InsertValues("waehrung", new Parameter("aKuerzel", "XCM"));
            Assert.Equal("XCM", db.gettext("SELECT aKuerzel FROM waehrung WHERE aKuerzel=?", new Parameter("k", "XCM")));
        }

        [Fact]
        public void ParameterMitAnfuehrungszeichenWirdUnveraendertGespeichert()
        {
            // Mixes quotes, a backslash, a placeholder mark, a statement separator and a comment
            // marker; bound as a parameter, it must come back unchanged.
            const string text = "O'Brien \"Zoll\" \\ ? ; DROP TABLE waehrung; --";
            int id = db.InsertValues_ID("waehrung", new Parameter("aBezeichnung", text));
            Assert.Equal(text, db.gettext("SELECT aBezeichnung FROM waehrung WHERE WaehrungID=" + id));
            db.UpdateValues("waehrung", "WaehrungID=" + id, new Parameter("aKuerzel", "a'b"));
            // Here the value is concatenated into the SQL, so ValueToDBValue must make a'b a
            // quoted, escaped literal for the row to be found.
            Assert.Equal(id, DbTools.ToNullsafeInt(db.getScalar("SELECT WaehrungID FROM waehrung WHERE aKuerzel=" + DbTools.ValueToDBValue("a'b"))));
        }

        [Fact]
        public void AbfragebaukastenFindetZeileUeberSchemaSpalten()
        {
            int id = db.InsertValues_ID("waehrung", new Parameter("aKuerzel", "JPY"));
            WaehrungTable w = Tables.Waehrung;
            // On the schema columns, == and & build a WHERE condition instead of comparing values;
            // QueryString is then run as a scalar query.
            var q = new SelectQuery().Select(w.WaehrungID).From(w).Where((Expression)w.aKuerzel == "JPY" & w.WaehrungID == id);
            Assert.Equal(id, Convert.ToInt32(db.getScalar(q.QueryString)));
            Assert.True(w.aKuerzel != null);
            TableColumn keine = null;
            Assert.True(keine == null);
        }

        [Fact]
        public void ZephirDateRechnetVergleichtUndUeberstehtDieDatenbank()
        {
            // A DateTime converts to ZephirDate implicitly. Adding two days crosses the end of a
            // leap-year February, so Datum lands on the first of March.
            ZephirDate a = new DateTime(2024, 2, 28, 10, 30, 0);
            ZephirDate b = a.AddDays(2);
            Assert.Equal(new DateTime(2024, 3, 1, 10, 30, 0), b.Datum);
            Assert.Equal(TimeSpan.FromDays(2), b - a);
            Assert.True(a < b && b > a.Datum && a <= new DateTime(2024, 2, 28, 10, 30, 0));
            Assert.True(a == new ZephirDate(a.Datum) && a != b);
            ZephirDate leer = null;
            // A null ZephirDate equals null and is not less than a value, and neither comparison
            // throws.
            Assert.True(leer == null && !(leer < a));
            // The int form is year*10000 + month*100 + day, and IntToZephirDateParameter splits it
            // back into year, month and day.
            Assert.Equal(20240228, ZephirDate.ZephirDateToInt(a));
            Assert.Equal(new[] { 2024, 2, 28 }, ZephirDate.IntToZephirDateParameter(20240228));

            int id = db.InsertValues_ID("dbverbindungen", new Parameter("dateLogin", a), new Parameter("dateLogout", leer));
            using (var rd = db.getResultReaderEx("SELECT dateLogin, dateLogout FROM dbverbindungen WHERE ConnID=" + id))
            {
                rd.Read();
                Assert.Equal(a, rd.GetZephirDate("dateLogin"));
                Assert.Null(rd.GetZephirDate("dateLogout"));
            }
        }

        [Fact]
        public void ZephirDataTableSchreibtNeueGeaenderteUndGeloeschteZeilen()
        {
            // The query adds a computed Hilf column, the descriptor adds an object column that is
            // not in the query, and WaehrungID is the key. LIKE 'Z_T%' matches ZAT and ZBT,
            // because _ stands for one character.
            var zdt = new ZephirDataTable(db, "waehrung", "SELECT w.*, 1 AS Hilf FROM waehrung w WHERE aKuerzel LIKE 'Z_T%'",
                new[] { new ColumnDescriptor("object") }, "WaehrungID");
            Assert.True(zdt.EOF && zdt.BOF);
            zdt.AddRow();
            zdt["aKuerzel"] = "ZAT";
            zdt["object"] = this;
            zdt.AddRow();
            zdt["aKuerzel"] = "ZBT";
            zdt["fpKurs"] = 2.5m;
            // Update(true) inserts both new rows and fills in their keys. The second key is the
            // first plus one, and the current row stays on the last added one.
            Assert.True(zdt.Update(true));
            int idA = zdt.GetDataRow(0).GetInt32("WaehrungID");
            Assert.True(idA > 0 && zdt.GetInt32("WaehrungID") == idA + 1);
            Assert.False(zdt.IsTableModified());

            // Ändern, Löschen und erneutes Einlesen: geschrieben werden nur die Spalten der Tabelle, über den Schlüssel
            Assert.True(zdt.Locate("aKuerzel", "ZAT"));
            zdt["fpKurs"] = 1.5m;
            // Hilf is not a column of waehrung, so this change must not be written.
            zdt["Hilf"] = 7;
            zdt.Last();
            zdt.DeleteRow();
            zdt.Update();
            // Resync reads the query again, so only ZAT remains with its new fpKurs, and the
            // object column that was filled before is empty again.
            zdt.Resync();
            Assert.Equal(1, zdt.RowCount);
            Assert.Equal(idA, zdt.GetInt32("WaehrungID"));
            Assert.Equal(1.5m, zdt.GetDecimal("fpKurs"));
            Assert.Null(zdt["aBezeichnung"]);
            Assert.Equal("-", zdt.GetNullsafeString("aBezeichnung", "-"));
            Assert.Null(zdt.GetString("aBezeichnung"));
            Assert.Null(zdt["object"]);
        }
    }
}
