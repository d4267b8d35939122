using DatabaseLibrary;
using Daten.WebShop;
using Newtonsoft.Json.Linq;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using Stubs.Shopware6;
using Tests.Datenbank;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests.Shop
{
    // Startet den Shopware-Ersatz auf 127.0.0.1 (freier Port), meldet sich an und lädt die Nachschlagelisten.
    public class ShopFixture : IDisposable
    {
        public const string ClientId = "SWIAERSATZ", Secret = "ersatz-geheim";
        public ShopwareErsatz Server { get; }

        public ShopFixture()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Server = new ShopwareErsatz(port, ClientId, Secret).Start();
            Anmelden();
            Basics.Init();
        }

        /// <summary>
        /// Only the constructor's effect is used and the instance is discarded. Tests that log in
        /// with other settings call this again in finally to put the fixture's login back.
        /// </summary>
        public void Anmelden() => new ShopwareService(Server.HostUri, ClientId, Secret);

        public void Dispose() => Server.Dispose();
    }

    // Shop-Anbindung gegen den Ersatz-Server
    public class ShopTests : IClassFixture<ShopFixture>, IClassFixture<DatenbankFixture>
    {
        private readonly ShopFixture fx;
        private readonly DatenbankFixture dbf;
        /// <summary>
        /// This is the connection of the database fixture, used only by the test that stores
        /// Shopware fields in a table.
        /// </summary>
        private readonly DbConnection db;

        public ShopTests(ShopFixture fx, DatenbankFixture dbf)
        {
            this.fx = fx;
            this.dbf = dbf;
            db = dbf.Db;
        }

        // ERP-Datensatz mit den Shopware-Feldern (SwGuid, SwTimestamp, SwJson)
        private class Beleg : Daten._Interfaces.Wawi.IShopware
        {
            /// <summary>
            /// The id and timestamp are nullable, so a freshly created record carries no Shopware
            /// values until they are loaded.
            /// </summary>
            public Guid? ShopwareId { get; set; }
            public DateTime? ShopwareTsUTC { get; set; }
            public string ShopwareJson { get; set; }
        }

        [Fact]
        public void AnmeldungLädtNachschlagelisten()
        {
            Assert.Equal("6.5.8.0", Basics.ShopwareVersion);
            Assert.Equal("de-DE", Basics.Deutsch.LoCaLe.IetfLanguageTag);
            Assert.Equal(2, Basics.Taxes.Length);
            Assert.Equal(Basics.Currencies.Single().Id, Basics.EuroId);
            Assert.Equal(3, Basics.StateMchn.Length);
            // die fehlenden Preisregeln legt Init im Shop an
            Assert.Contains(fx.Server.Alle("rule"), r => (string)r["name"] == "eBay-Preisliste");
            Assert.True(Basics.StandardPreisregel.Gültig);
        }

        [Fact]
        public void BestellungLesenUndZustandÄndern()
        {
            var s = fx.Server;
            // Delivery and transaction are stored as entities of their own with their own state
            // ids. The transaction change below is checked on that stored entity, not on the
            // order.
            var lieferId = s.Hinzufügen("order-delivery", new JObject { ["stateId"] = s.ZustandId("order_delivery.state", "open") });
            var zahlungId = s.Hinzufügen("order-transaction", new JObject { ["stateId"] = s.ZustandId("order_transaction.state", "open") });
            // The order id is created before the order because the delivery address and the
            // delivery entry must reference it through orderId.
            var id = ShopwareErsatz.NeueId();
            // The delivery address is stored separately and linked from the delivery through
            // shippingOrderAddressId. The billing address, in contrast, is embedded in the order.
            var lieferAdresse = s.Hinzufügen("order-address", new JObject { ["orderId"] = id, ["firstName"] = "Anna", ["lastName"] = "Muster", ["street"] = "Lagerweg 5", ["zipcode"] = "85748", ["city"] = "Garching" });
            // Only the quantities 10 and 20, the order number, the billing street and the delivery
            // city are read back by the assertions. The prices are not checked.
            s.Hinzufügen("order", new JObject
            {
                ["id"] = id,
                ["billingAddress"] = new JObject { ["id"] = ShopwareErsatz.NeueId(), ["firstName"] = "Anna", ["lastName"] = "Muster", ["street"] = "Hauptstr. 1", ["zipcode"] = "80331", ["city"] = "München" },
                ["deliveries"] = new JArray(new JObject { ["id"] = lieferId, ["orderId"] = id, ["shippingOrderAddressId"] = lieferAdresse }),
                ["orderNumber"] = "10001",
                ["orderDateTime"] = "2024-05-02T10:00:00.000+00:00",
                ["stateId"] = s.ZustandId("order.state", "open"),
                ["currencyId"] = Basics.EuroId.ToString("N"),
                ["amountTotal"] = 35.70m,
                ["primaryOrderDeliveryId"] = lieferId,
                ["primaryOrderTransactionId"] = zahlungId,
                ["lineItems"] = new JArray(
                    new JObject { ["id"] = ShopwareErsatz.NeueId(), ["label"] = "Schraube", ["quantity"] = 10, ["unitPrice"] = 1.5m, ["totalPrice"] = 15m, ["position"] = 1 },
                    new JObject { ["id"] = ShopwareErsatz.NeueId(), ["label"] = "Mutter", ["quantity"] = 20, ["unitPrice"] = 0.75m, ["totalPrice"] = 15m, ["position"] = 2 })
            });

            var b = ShopwareBestellung.GetOrder(Guid.Parse(id));

            Assert.Equal("10001", b.Bestellnummer);
            Assert.Equal(new[] { 10m, 20m }, b.Bestellpositionen.Select(p => (decimal)p.Menge));
            // The street comes from the embedded billing address and the city from the separately
            // stored delivery address, so both ways of resolving an address are covered.
            Assert.Equal(("Hauptstr. 1", "Garching"), (b.StandardRechnungsAdresse.Strasse, b.StandardLieferadresse.Stadt));
            Assert.Equal("in_progress", b.SetOrderState(ShopwareStateMachineState.ShopwareOrderStateTransition.process).TechnicalName);
            Assert.Equal("paid", b.SetOrderTransactionState(ShopwareStateMachineState.ShopwareOrderTransactionTransition.paid).TechnicalName);
            Assert.Equal(s.ZustandId("order.state", "in_progress"), (string)s.Holen("order", id)["stateId"]);
            Assert.Equal(s.ZustandId("order_transaction.state", "paid"), (string)s.Holen("order-transaction", zahlungId)["stateId"]);
            // The delivery goes from open to shipped through the ship transition.
            Assert.Equal("shipped", b.SetOrderDeliveryState(ShopwareStateMachineState.ShopwareOrderDeliveryStateTransition.ship).TechnicalName);
        }

        [Fact]
        public void BestellzustandAmBelegSpeichern()
        {
            var s = fx.Server;
            // A bare order with only a number and a state is enough to change and store its state.
            var id = s.Hinzufügen("order", new JObject { ["orderNumber"] = "10002", ["stateId"] = s.ZustandId("order.state", "open") });
            var b = ShopwareBestellung.GetOrder(Guid.Parse(id));
            var zustand = b.SetOrderState(ShopwareStateMachineState.ShopwareOrderStateTransition.process);

            var daten = new Shopware6Data();
            // DictTnSms maps the technical name in_progress to the state-machine value. The final
            // assertion expects In_Progress again after the JSON round trip.
            daten.Order_State.State = ShopwareStateMachineState.ShopwareOrderState2.DictTnSms[zustand.TechnicalName];
            // A fixed UTC time keeps the deviation check after reading back deterministic.
            daten.Order_State.TimestampUtc = new DateTime(2024, 5, 2, 10, 0, 0, DateTimeKind.Utc);
            // The record carries the three values the helper stores: the order id, the timestamp
            // and the serialized data.
            var beleg = new Beleg { ShopwareId = b.Id, ShopwareTsUTC = daten.Order_State.TimestampUtc, ShopwareJson = daten.Serialize() };
            // SwGuid binär (16 Bytes), wie in den Tabellen des Mandanten
            db.nonquery("CREATE TABLE IF NOT EXISTS sw_beleg (ID INT AUTO_INCREMENT PRIMARY KEY, SwGuid BINARY(16), SwTimestamp VARCHAR(30), SwJson TEXT)");
            var pa = new ParameterArray();
            // The fields are appended to the parameter list with the same true flag that
            // LoadShopwareFields receives when reading. InsertValues_ID returns the new
            // auto-increment ID used for reading back.
            ShopwareHelper.AppendFields4Shopware(beleg, ref pa, true);
            int nr = db.InsertValues_ID("sw_beleg", pa.ToArray());

            var gelesen = new Beleg();
            using (var rd = db.getResultReaderEx("SELECT * FROM sw_beleg WHERE ID=?", new Parameter("ID", nr)))
            {
                // Read must position the reader on the row before fields can be loaded from it.
                Assert.True(rd.Read());
                ShopwareHelper.LoadShopwareFields(gelesen, rd, true);
            }

            Assert.Equal(b.Id, gelesen.ShopwareId);
            // HatZeitabweichung must be false because the timestamp read back from the VARCHAR(30)
            // column matches the one written.
            Assert.False(ShopwareHelper.HatZeitabweichung(gelesen, beleg.ShopwareTsUTC.Value));
            Assert.Equal(ShopwareStateMachineState.ShopwareOrderStateMachine.In_Progress, Shopware6Data.Deserialize(gelesen.ShopwareJson).Order_State.State);
        }

        // die Shop-ID eines Landes (SwGuid) kommt mit allen Bytes zurück, auch denen ab 0x80
        [Fact]
        public void LandWirdUeberSeineShopIdGefundenUndLiestSieZurueck()
        {
            // Logs in on the database fixture before the country record is edited.
            Tests.Druck.Anmeldung.Anmelden(dbf);
            // The id is fixed rather than random so that it certainly contains the high bytes this
            // test is about.
            var id = Guid.Parse("2566f42f-83f6-4a9e-b0ff-8091e2b3c4d5");
            // Country 4 is put into edit mode, given the id, saved, and then left out of edit
            // mode.
            var land = new Stammdaten.Länder.Land(4);
            land.QueryEditmode();
            land.ShopwareId = id;
            land.Save();
            land.LeaveEditmode();

            // LandLaden finds the country by this id, and the id read back must equal the original
            // in every byte.
            Assert.Equal(id, Stammdaten.Länder.Land.LandLaden(id).ShopwareId);
        }

        // _action/sync (HttpHelper.Action_Sync) legt an, ändert und löscht im Shop
        [Fact]
        public void SyncLegtAnAendertUndLoescht()
        {
            var s = fx.Server;
            string weg = s.Hinzufügen("product-manufacturer", new JObject { ["name"] = "Alt" }), bleibt = s.Hinzufügen("product-manufacturer", new JObject { ["name"] = "Schraubenwerk" });
            // This id does not exist yet, so the upsert must create it.
            var neu = ShopwareErsatz.NeueId();
            // A single batch holds an upsert with one new id and one existing id, plus a delete.
            // One call therefore covers creating, updating and deleting.
            var inhalt = new JArray(
                new JObject { ["entity"] = "product_manufacturer", ["action"] = "upsert", ["payload"] = new JArray(new JObject { ["id"] = neu, ["name"] = "Mutternfabrik" }, new JObject { ["id"] = bleibt, ["name"] = "Schraubenwerk AG" }) },
                new JObject { ["entity"] = "product_manufacturer", ["action"] = "delete", ["payload"] = new JArray(new JObject { ["id"] = weg }) });

            // Any result other than Error counts as success, and both out values are ignored.
            Assert.NotEqual(Shopware_6.Base.HttpHelper.ResultCode.Error, Shopware_6.Base.HttpHelper.Action_Sync(inhalt.ToString(), out _, out _));
            Assert.Equal("Mutternfabrik", Shopware_6.Base.AdminApi_Loader.Load<ShopwareHersteller>(Guid.Parse(neu)).Name);
            Assert.Equal("Schraubenwerk AG", Shopware_6.Base.AdminApi_Loader.Load<ShopwareHersteller>(Guid.Parse(bleibt)).Name);
            Assert.Null(s.Holen("product-manufacturer", weg));
        }

        [Fact]
        public void KategorieSchreibenUndZurücklesen()
        {
            var katalog = Basics.Categories.Single();
            var neu = ShopwareKategorie.Neue_Produktkategorie("Schrauben", katalog.Id);

            // The rename is written to the shop and then checked by loading the category afresh,
            // not by reading the local object.
            neu.Update_AfterCategoryId("Schrauben und Muttern");
            var gelesen = Shopware_6.Base.AdminApi_Loader.Load<ShopwareKategorie>(neu.Id);

            Assert.Equal("Schrauben und Muttern", gelesen.Bezeichnung);
            Assert.Equal(katalog.Id, gelesen.ParentId);
            // A new product category is expected to be read back as a page.
            Assert.True(gelesen.IsPage);
        }

        [Fact]
        public void KundeMitAdressenLesen()
        {
            var s = fx.Server;
            var land = Basics.Counties.Single();
            var kundeId = ShopwareErsatz.NeueId();
            // Both addresses reference the customer id before the customer exists. The customer
            // then points to them through defaultBillingAddressId and defaultShippingAddressId,
            // and Laden follows those ids.
            var re = s.Hinzufügen("customer-address", new JObject { ["customerId"] = kundeId, ["countryId"] = land.Id.ToString("N"), ["firstName"] = "Anna", ["lastName"] = "Muster", ["street"] = "Hauptstr. 1", ["zipcode"] = "80331", ["city"] = "München" });
            var vs = s.Hinzufügen("customer-address", new JObject { ["customerId"] = kundeId, ["countryId"] = land.Id.ToString("N"), ["firstName"] = "Anna", ["lastName"] = "Muster", ["street"] = "Lagerweg 5", ["zipcode"] = "85748", ["city"] = "Garching", ["company"] = "Muster GmbH" });
            s.Hinzufügen("customer", new JObject { ["id"] = kundeId, ["customerNumber"] = "K-1000", ["firstName"] = "Anna", ["lastName"] = "Muster", ["accountType"] = "business", ["defaultBillingAddressId"] = re, ["defaultShippingAddressId"] = vs });

            var k = ShopwareKunde.Laden(Guid.Parse(kundeId));

            Assert.Equal("K-1000", k.Kundennummer);
            // Gewerblich is expected to be true for accountType business.
            Assert.True(k.Gewerblich);
            Assert.Equal("Hauptstr. 1", k.RechnungsAdresse.Strasse);
            Assert.Equal("Garching", k.VersandAdresse.Stadt);
            Assert.Equal("Muster GmbH", k.VersandAdresse.Firma);
            // The country is resolved from countryId to the only lookup entry, whose ISO code is
            // DE.
            Assert.Equal("DE", k.VersandAdresse.Land.IsoCode);
        }

        [Fact]
        public void HerstellerUndMediumSchreibenUndZurücklesen()
        {
            var s = fx.Server;
            var h = ShopwareHersteller.Neu("Schraubenwerk");
            var übersetzung = s.Alle("product-manufacturer-translation").Single(t => (string)t["productManufacturerId"] == h.Id.ToString("N"));
            Assert.Equal("Schraubenwerk", (string)übersetzung["name"]);
            Assert.Equal(Basics.Deutsch.Id.ToString("N"), (string)übersetzung["languageId"]);
            Assert.Equal("Schraubenwerk", Shopware_6.Base.AdminApi_Loader.Load<ShopwareHersteller>(h.Id).Name);

            // The file name carries an upper-case extension. Reading back yields the base name and
            // the extension in lower case.
            var m = ShopwareMedium.Neu("Logo.PNG", Basics.MediaFolders.Single().Id);
            var bild = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            // The upload receives the raw bytes and the extension the created medium reports.
            Assert.True(Shopware_6.Base.HttpHelper.MediumHochladen(m.Id, bild, m.Dateierweiterung, "Logo.png"));
            var gelesen = ShopwareMedium.Laden(m.Id);

            Assert.Equal("Logo", gelesen.Dateiname);
            Assert.Equal("png", gelesen.Dateierweiterung);
            // The stored size equals the number of uploaded bytes, which is 7.
            Assert.Equal(bild.Length, gelesen.Dateigröße);
            Assert.Equal(bild, s.Uploads[m.Id.ToString("N")]);
        }

        [Fact]
        public void EinheitPreisUndSichtbarkeitSchreibenUndZurücklesen()
        {
            var einheit = ShopwareProdukteinheit.Neu("Karton", "Ktn");
            var einheitGelesen = Shopware_6.Base.AdminApi_Loader.Load<ShopwareProdukteinheit>(einheit.Id);
            Assert.Equal(("Karton", "Ktn"), (einheitGelesen.Bezeichnung, einheitGelesen.Kurzzeichen));

            var produkt = Guid.Parse(fx.Server.Hinzufügen("product", new JObject { ["productNumber"] = "SW-1", ["name"] = "Schraube" }));
            // The price applies from quantity 10 under the standard rule, with one euro entry of
            // gross 1.19 and net 1.
            var preis = new ShopwareArtikelpreis { ArtikelId = produkt, RegelId = Basics.StandardPreisregel.Id, PreisAb = 10,
                Preise = new[] { new ShopwareErweiterterArtikelpreis { WährungId = Basics.EuroId, Brutto = 1.19m, Netto = 1m } } };
            Assert.True(preis.Speichern());
            // Single requires that the product has exactly this one price after saving.
            var gelesen = Shopware_6.Data.Plural.ShopwareProduktpreise.GetAllProductPricesById(produkt).Single();
            Assert.Equal(10, gelesen.PreisAb);
            Assert.Equal(1.19m, gelesen.Preise.Single().Brutto);

            // The visibility is written as the Sichtbar value and must be read back as the Visible
            // flag.
            var sicht = new ShopwareProduktSichtbarkeit { ProduktID = produkt, VerkaufskanalID = Basics.SaleChannels.First().Id, Visibility = ShopwareProduktSichtbarkeit.Sichtbar };
            Assert.True(sicht.Speichern());
            Assert.Equal(ShopwareProduktSichtbarkeit.ShopwareSichtbarkeitsFlags.Visible, ShopwareProduktSichtbarkeit.Laden(sicht.Id).Sichtbarkeit);
        }

        // der Verbindungstest der Mandanteneinrichtung (MandantEinrichtungFormular.ShopwareVerbindungstest,
        // buShopwareVerbindungstest_Click) in seinen Schritten; das Fenster öffnet nur mit Lizenz (LizenzTyp.Mandant).
        [Fact]
        public void VerbindungstestDerMandanteneinrichtungLiefertDieServerversion()
        {
            try
            {
                // A trailing slash is appended when missing, so that ClearCache and the service
                // receive the same URL string.
                string url = fx.Server.HostUri.EndsWith("/") ? fx.Server.HostUri : fx.Server.HostUri + "/";
                // The OAuth2 cache for this URL is cleared first, so that the following login does
                // not reuse state left by the fixture's login.
                Shopware_6.OAuth2.OAuth2Security.ClearCache(url, null);
                new ShopwareService(url, ShopFixture.ClientId, ShopFixture.Secret);
                (_, object antwort) = Shopware_6.Base.HttpHelper2<string>.AllObjects(@"_info/version", (Shopware_6.Base.ShopwareDeliveryRangeUrl)null);
                Assert.Equal("6.5.8.0", ((JValue)((JObject)antwort).GetValue("version")).Value.ToString());
            }
            finally
            {
                // Restores the fixture's login, which this test replaced with a login on the
                // slash-terminated URL.
                fx.Anmelden();
            }
        }

        [Fact]
        public void FalschesGeheimnisWirdAbgewiesen()
        {
            try
            {
                // The constructor rejects the wrong secret with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => new ShopwareService(fx.Server.HostUri, ShopFixture.ClientId, "falsch"));
            }
            finally
            {
                // Logs in again afterwards, so that later tests do not depend on what the failed
                // attempt left behind.
                fx.Anmelden();
            }
        }
    }
}
