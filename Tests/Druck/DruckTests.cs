using System;
using DatabaseLibrary;
using FormularModul;
using Tests.Datenbank;
using Xunit;

namespace Tests.Druck
{
    // Formulare und Druck (019/022): Vorlagen in der Tabelle formulare
    public class DruckTests : IClassFixture<DatenbankFixture>
    {
        private readonly DatenbankFixture db;

        public DruckTests(DatenbankFixture f) => db = f;

        [Fact]
        public void FormularWirdNeuAngelegtUndDanachGeändert()
        {
            var alt = DbConnection.Current.ReplaceMainConnection(db.Db.Datenbankverbindung);
            try
            {
                var neu = new Formular(4711);
                Assert.True(neu.IstNeu);
                neu.Dateiname = "Rechnung.rpt";
                neu.Daten = new byte[] { 0x42, 0x5A, 0x68 };
                neu.Änderungsdatum = new DateTime(2026, 1, 2, 3, 4, 0);
                neu.Version = 1;
                neu.SpeichereDatensatz();

                var geladen = new Formular(4711);
                Assert.False(geladen.IstNeu);
                Assert.Equal("Rechnung.rpt", geladen.Dateiname);
                Assert.Equal(new byte[] { 0x42, 0x5A, 0x68 }, geladen.Daten);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 0), geladen.Änderungsdatum.Datum);
                geladen.Version++;
                geladen.SpeichereDatensatz();

                Assert.Equal(2, new Formular(4711).Version);
                Assert.Equal(1L, Convert.ToInt64(db.Db.getScalar("SELECT COUNT(*) FROM formulare")));
            }
            finally
            {
                DbConnection.Current.ReplaceMainConnection(alt);
            }
        }
    }
}
