using System.Windows.Forms;
using Tests.Fenvito;
using Tests.Steuerelemente;
using WindowsControlLibrary.BankenControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.SpecialControls;
using Xunit;

namespace Tests.Fenster
{
    // Fenster und Steuerelemente des Fenster-Rahmens (018) hinter der Anmeldung
    public class FensterTests : IClassFixture<XvfbAnzeige>, IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public FensterTests(XvfbAnzeige x, MandantFixture f) => m = f;

        [Fact]
        public void DezimalfeldNimmtNurWerteImBereichUndZeigtSieImFormat()
        {
            using (var träger = new Form())
            using (var tb = new DecimalTextBox { MinValue = 0, MaxValue = 100, Format = "n2" })
            {
                tb.ErrorProviderHost = tb;
                träger.Controls.Add(tb);
                tb.Value = 12.5m;
                Assert.Equal(12.5m.ToString("n2"), tb.Text);
                tb.Value = 150m;                      // außerhalb: bleibt beim alten Wert
                Assert.Equal(12.5m.ToString("n2"), tb.Text);
                tb.Text = "kein Wert";
                Assert.Equal(0m, tb.Value);
            }
        }

        [Fact]
        public void BankensucheFindetBankUeberDieBLZ()
        {
            MandantFixture.Mysql($"USE `{m.Name}`; INSERT INTO anschrift (LandID, aOrt) VALUES (1, 'Köln');" +
                "INSERT INTO bank (aBankname, aBLZ, aSWIFT, AnschriftID) VALUES ('Testbank', '37040044', 'COBADEFFXXX', LAST_INSERT_ID()), ('Andere Bank', '10010010', 'PBNKDEFF', NULL);");
            m.Anmelden();
            using (var träger = new Form())
            using (var panel = new BankSuchPanel())
            {
                träger.Controls.Add(panel);
                träger.Show();
                panel.Initialisierung = false;
                panel.VorauswahlSetzen("37040044", "BLZ");
                Assert.Single(panel.BankListView.VirtuelleItems);
                Assert.Equal("Testbank", panel.BankListView.FindByTag(panel.BankListView.VirtuelleItems[0].DatensatzID.Value).SubItems[panel.chName.Index].Text);
                panel.VorauswahlSetzen("bank", null);  // alle Felder: beide Banken
                Assert.Equal(2, panel.BankListView.VirtuelleItems.Count);
            }
        }

        // Spaltenziehen im Kopf endet in OnHeaderEndDrag; das Schließen des Fensters speichert die Ansicht
        private class Liste : BaseListView
        {
            public void SpalteGezogen() => OnHeaderEndDrag();
        }

        private static Liste ListeÖffnen(Form träger)
        {
            var lv = new Liste { Name = "lvAnsicht", View = View.Details };
            lv.Columns.Add("Nummer", 50);
            lv.Columns.Add("Name", 60);
            lv.Columns.Add("Ort", 70);
            träger.Controls.Add(lv);
            träger.Show();
            return lv;
        }

        [Fact]
        public void ListenansichtBehaeltSpaltenfolgeUndBreite()
        {
            m.Anmelden();
            using (var träger = new Form())
            {
                var lv = ListeÖffnen(träger);
                lv.Columns[2].DisplayIndex = 0;
                lv.Columns[1].Width = 90;
                lv.SpalteGezogen();
            }
            using (var träger = new Form())
            {
                var lv = ListeÖffnen(träger);
                Assert.Equal(new[] { 2, 0, 1 }, lv.GetColumnOrder());
                Assert.Equal(90, lv.Columns[1].Width);
            }
        }
    }
}
