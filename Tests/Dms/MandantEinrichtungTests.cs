using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Shopware_6.Data.Singular;
using Stubs.Shopware6;
using Xunit;

namespace Tests.Dms
{
    // Der Shopware-Verbindungstest der Mandanteneinrichtung (018 MandantEinrichtungFormular.4) gegen den Ersatz-Server:
    // Anmeldung mit den eingegebenen Zugangsdaten (zwischengespeicherter OAuth-Stand vorher verworfen) und die
    // Versionsabfrage, deren "version" das Fenster anzeigt. Das Fenster selbst öffnet nur mit Lizenz (LizenzTyp.Mandant,
    // der Lizenz-Ersatz lehnt ab); der Test ruft die Schritte hinter der Prüfung, wie buShopwareVerbindungstest_Click.
    public class MandantEinrichtungTests
    {
        [Fact]
        public void ShopwareVerbindungstestLiefertDieServerversion()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            using (var shop = new ShopwareErsatz(port, "SWIAMANDANT", "shop-geheim").Start())
            {
                Shopware_6.OAuth2.OAuth2Security.ClearCache(shop.HostUri, null);
                new ShopwareService(shop.HostUri, "SWIAMANDANT", "shop-geheim");
                (_, object antwort) = Shopware_6.Base.HttpHelper2<string>.AllObjects(@"_info/version", (Shopware_6.Base.ShopwareDeliveryRangeUrl)null);
                Assert.Equal("6.5.8.0", ((JValue)((JObject)antwort).GetValue("version")).Value.ToString());
            }
        }
    }
}
