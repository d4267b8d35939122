/*
 * Exercises logic services of the program with xUnit: placeholder checks on imported translations,
 * reading XML whose namespace the target type lacks, the Excel XML export, the REST client's retry
 * and circuit breaker, TAPI line registration, a single-message queue and the TLS settings of a
 * named HTTP client. The REST tests run tiny HTTP servers on a loopback TcpListener bound to port
 * 0, with a background thread that accepts connections and counts them. The Excel tests write to a
 * temporary file and delete it in a finally block. Process-wide state such as ServicePointManager
 * settings is saved first and restored afterwards.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
using Logik.Import.Xml.TextReaders;
using Logik.Web.REST;
using Mehrsprachigkeit;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Export.Excel;
using Xunit;

namespace Tests.Dienste
{
    public class LogikTests
    {
        /// <summary>
        /// Public settable properties let XmlSerializer fill the object; because the type declares
        /// no XML namespace, the serializer expects elements without one.
        /// </summary>
        public class Lieferung { public string Artikel { get; set; } public int Menge { get; set; } }

        [Fact]
        public void Sprachimport_verlangt_jeden_Platzhalter_und_gleicht_Umbrueche_und_Raender_an()
        {
            string übersetzung = " Customer {0} of {1}\n ";
            // A null result means the translation passed; the same call trims the leading space
            // and the trailing newline and blanks from the ref argument, as the next assertion
            // shows.
            Assert.Null(SprachImport.Plausi_Scanner_POST("Kunde {0} von {1}", ref übersetzung));
            Assert.Equal("Customer {0} of {1}", übersetzung);
            string lückenhaft = "Customer {0}";
            // The translation lacks {1}, so the result is not null and its hint names the missing
            // placeholder.
            Assert.Contains("{1}", SprachImport.Plausi_Scanner_POST("Kunde {0} von {1}", ref lückenhaft).Hinweis);
        }

        [Fact]
        public void Xml_mit_fremdem_Namespace_wird_ohne_Namespace_gelesen()
        {
            const string xml = "<Lieferung xmlns=\"urn:lieferant:2024\"><Artikel>Schraube M8</Artikel><Menge>250</Menge></Lieferung>";
            var serializer = new XmlSerializer(typeof(Lieferung));
            using (var roh = XmlReader.Create(new StringReader(xml)))
                Assert.Throws<System.InvalidOperationException>(() => serializer.Deserialize(roh));

            using var reader = new NamespaceIgnoringXmlReader(new StringReader(xml), new XmlReaderSettings());
            var l = (Lieferung)serializer.Deserialize(reader);
            Assert.Equal(("Schraube M8", 250), (l.Artikel, l.Menge));
        }
    

        [Fact]
        public void Excel_XML_Export_schreibt_Kopf_Typen_und_Datumsstil()
        {
            var dt = new DataTable("Lager");
            dt.Columns.Add("Artikel", typeof(string));
            dt.Columns.Add("Menge", typeof(int));
            // The date subtype in ExtendedProperties sets Eingang apart from Gebucht, which has
            // none; the two then get different style prefixes, ShortDate and DateTime.
            dt.Columns.Add("Eingang", typeof(DateTime)).ExtendedProperties["SubTyp"] = ZephirColumnTypes.DATE;
            dt.Columns.Add("Gebucht", typeof(DateTime));
            dt.Rows.Add("Schraube M8", 250, new DateTime(2024, 5, 6), new DateTime(2024, 5, 6, 7, 8, 9));
            var ds = new DataSet();
            ds.Tables.Add(dt);
            string datei = Path.GetTempFileName();
            try
            {
                ExcelExportXml.DatenexportExcelXML(ds, datei, false);
                XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
                // Row 0 holds the column names and row 1 holds the data of the single table row.
                var zeilen = XDocument.Load(datei).Descendants(ss + "Worksheet").Single(w => (string)w.Attribute(ss + "Name") == "Lager").Descendants(ss + "Row").ToList();
                Assert.Equal(new[] { "Artikel", "Menge", "Eingang", "Gebucht" }, zeilen[0].Descendants(ss + "Data").Select(d => d.Value));
                var zellen = zeilen[1].Elements(ss + "Cell").ToList();
                Assert.Equal(new[] { "String", "Number", "DateTime", "DateTime" }, zellen.Select(c => (string)c.Element(ss + "Data").Attribute(ss + "Type")));
                Assert.StartsWith("ShortDate", (string)zellen[2].Attribute(ss + "StyleID"));
                Assert.StartsWith("DateTime", (string)zellen[3].Attribute(ss + "StyleID"));
            }
            finally { File.Delete(datei); }
        }
        /// <summary>
        /// Opens the base constructor to the tests so each can hand in its own retry policy and
        /// circuit breaker.
        /// </summary>
        class RestClient : ApiBaseClient
        {
            public RestClient(RetryPolicy r, CircuitBreaker k) : base(new HttpClient(), null, r, k) { }
        }

        [Fact]
        public void REST_Wiederholung_und_Kreisbrecher_oeffnen_nach_wiederholten_Fehlern()
        {
            // Ein Server, der jede Verbindung sofort schließt: jede Anfrage scheitert.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int versuche = 0;
            // Each accepted connection is counted and closed at once, so every request fails.
            // tcp.Stop makes AcceptTcpClient throw a SocketException, which ends the loop; being a
            // background thread, it cannot keep the test process alive.
            var annahme = new Thread(() => { try { while (true) { var c = tcp.AcceptTcpClient(); Interlocked.Increment(ref versuche); c.Close(); } } catch (SocketException) { } }) { IsBackground = true };
            annahme.Start();
            try
            {
                // The 10 ms retry delay keeps the test short, and the one-minute breaker time
                // keeps the breaker open until the assertion runs.
                var client = new RestClient(new RetryPolicy(TimeSpan.FromMilliseconds(10)), new CircuitBreaker(TimeSpan.FromMinutes(1)));
                Assert.Throws<CircuitBreakerOpenException>(() => client.GetString($"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/api/status"));
                // drei Wiederholungen zu je drei Versuchen des Kreisbrechers
                Assert.Equal(9, versuche);
            }
            finally { tcp.Stop(); }
        }

        private sealed class Leitung : TAPI3Lib.ITAddress
        {
            /// <summary>
            /// The class exists only to fill the array passed to RegisterLines; its CreateCall is
            /// never used in this test.
            /// </summary>
            public TAPI3Lib.ITBasicCallControl CreateCall(string pDestAddress, int lAddressType, int lMediaTypes) => null;
        }

        [Fact]
        public void TAPI_ohne_Telefonieanlage_zaehlt_keine_Leitung_und_lehnt_die_Anmeldung_ab()
        {
            Assert.Empty(WindowsControlLibrary.TAPI.ZephirTapi.AvailableAddresses);
            // RegisterLines is private and static, so it is reached by reflection; Invoke wraps
            // any exception it throws in a TargetInvocationException, and the message is therefore
            // read from InnerException.
            var anmelden = typeof(WindowsControlLibrary.TAPI.ZephirTapi).GetMethod("RegisterLines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var ex = Assert.Throws<System.Reflection.TargetInvocationException>(() => anmelden.Invoke(null, new object[] { new TAPI3Lib.ITAddress[] { new Leitung() } }));
            Assert.Equal("Stand-in: kein TAPI-Dienst vorhanden.", ex.InnerException.Message);
        }

        [Fact]
        public void REST_Post_wiederholt_mit_vollem_Inhalt_und_behaelt_Wiederholungen_nach_Abbruch()
        {
            // Ein Server, der die erste Verbindung sofort schließt und danach den empfangenen Inhalt zurückgibt.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int versuche = 0;
            var annahme = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using var c = tcp.AcceptTcpClient();
                        // When the counter reaches 1, continue ends the iteration and the using
                        // declaration closes the socket, so only the first request fails and each
                        // later connection gets an answer.
                        if (Interlocked.Increment(ref versuche) == 1) continue;
                        var s = c.GetStream();
                        var kopf = new System.Text.StringBuilder();
                        // Reads the request head byte by byte until the blank line that ends it; a
                        // closed stream (-1) stops the loop early.
                        while (!kopf.ToString().EndsWith("\r\n\r\n")) { int b = s.ReadByte(); if (b < 0) break; kopf.Append((char)b); }
                        var zeile = kopf.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None).FirstOrDefault(z => z.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                        // Substring(15) skips the 15 characters of "Content-Length:", so
                        // "Content-Length: 37" yields 37; with no such header the body is empty.
                        var inhalt = new byte[zeile == null ? 0 : int.Parse(zeile.Substring(15).Trim())];
                        // Read may return fewer bytes than asked for, so the loop keeps reading
                        // until the whole body has arrived or the stream ends.
                        for (int n = 0; n < inhalt.Length;) { int r = s.Read(inhalt, n, inhalt.Length - n); if (r <= 0) break; n += r; }
                        // The answer returns the received body unchanged, so the assertion sees
                        // the JSON exactly as the client sent it on the retry.
                        var antwort = System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {inhalt.Length}\r\nConnection: close\r\n\r\n");
                        s.Write(antwort, 0, antwort.Length);
                        s.Write(inhalt, 0, inhalt.Length);
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true };
            annahme.Start();
            try
            {
                string url = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/api/upload";
                var client = new RestClient(new RetryPolicy(TimeSpan.FromMilliseconds(10)), new CircuitBreaker(TimeSpan.FromMinutes(1)));
                // die Wiederholung nach dem ersten Verbindungsabbruch sendet den vollen Inhalt
                Assert.Equal("{\"Artikel\":\"Schraube M8\",\"Menge\":250}", client.PostObjektAlsJson(url, new Lieferung { Artikel = "Schraube M8", Menge = 250 }));

                // ein abgebrochenes Senden nimmt späteren Aufrufen ihre Wiederholungen nicht
                Assert.ThrowsAny<OperationCanceledException>(() => client.Post(url, new StringContent("{}"), new CancellationToken(true)));
                tcp.Stop();
                // A new server that closes every connection checks that the same client still
                // makes its full nine attempts after the cancelled call.
                var fehler = new TcpListener(IPAddress.Loopback, 0);
                fehler.Start();
                int fehlversuche = 0;
                new Thread(() => { try { while (true) { var c = fehler.AcceptTcpClient(); Interlocked.Increment(ref fehlversuche); c.Close(); } } catch (SocketException) { } }) { IsBackground = true }.Start();
                try
                {
                    Assert.Throws<CircuitBreakerOpenException>(() => client.GetString($"http://127.0.0.1:{((IPEndPoint)fehler.LocalEndpoint).Port}/api/status"));
                    Assert.Equal(9, fehlversuche);
                }
                finally { fehler.Stop(); }
            }
            finally { tcp.Stop(); }
        }

        [Fact]
        public void Warteschlange_stellt_rasch_folgende_Nachrichten_alle_zu()
        {
            // Server and client share this one queue; both must be running before the first text
            // is pushed.
            var queue = new ConcurrentMessageQueue.ConcurrentSingleMessageQueue<string>();
            var server = new ConcurrentMessageQueue.ConcurrentSingleMessageQueueServer(queue);
            var client = new ConcurrentMessageQueue.ConcurrentSingleMessageQueueClient(queue);
            server.Run();
            client.Run();
            try
            {
                var gesendet = Enumerable.Range(1, 12).Select(i => "Buchung " + i).ToArray();
                foreach (var text in gesendet)
                    client.PushText(text);
                // erst lesen, wenn der Server alles angenommen hat
                SpinWait.SpinUntil(() => server.QueueTxt.Count == gesendet.Length, 5000);
                Assert.Equal(gesendet, server.QueueTxt.ToArray());
                // Each message also releases the server's semaphore once, so one successful Wait
                // is expected per message, with a 5-second limit each.
                foreach (var _ in gesendet)
                    Assert.True(server.QueueSema.Wait(5000));
            }
            finally { queue.Clear(); }
        }

        [Fact]
        public void Excel_XML_Export_schreibt_Kommazahlen_als_Zahl()
        {
            var dt = new DataTable("Messwerte");
            dt.Columns.Add("Gewicht", typeof(double));
            dt.Rows.Add(2.5);
            var ds = new DataSet();
            ds.Tables.Add(dt);
            string datei = Path.GetTempFileName();
            try
            {
                ExcelExportXml.DatenexportExcelXML(ds, datei, false);
                XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
                var zelle = XDocument.Load(datei).Descendants(ss + "Row").ElementAt(1).Element(ss + "Cell");
                Assert.Equal("Number", (string)zelle.Element(ss + "Data").Attribute(ss + "Type"));
                // The cell text is parsed with the invariant culture, so the test requires the
                // export to write 2.5 with a dot, whatever the current culture is.
                Assert.Equal(2.5, double.Parse(zelle.Element(ss + "Data").Value, System.Globalization.CultureInfo.InvariantCulture));
                Assert.StartsWith("Decimal", (string)zelle.Attribute(ss + "StyleID"));
            }
            finally { File.Delete(datei); }
        }

        [Fact]
        public void Benannter_Client_mit_Zertifikatspruefung_laesst_kein_altes_TLS_zu()
        {
            // GetNamedClient changes process-wide settings, so the protocols and the certificate
            // callback are saved here and restored in finally for later tests.
            var protokolle = ServicePointManager.SecurityProtocol;
            var prüfung = ServicePointManager.ServerCertificateValidationCallback;
            try
            {
                HttpClientProvider.GetNamedClient("Zertifikat", "https://127.0.0.1:8443/api/", true);
                // ANDing with Tls | Tls11 gives zero only if neither old protocol is still
                // enabled.
                Assert.Equal((SecurityProtocolType)0, ServicePointManager.SecurityProtocol & (SecurityProtocolType.Tls | SecurityProtocolType.Tls11));
            }
            finally
            {
                // Removing the named client keeps it from remaining registered for other tests
                // that use the same name and address.
                HttpClientProvider.EntferneNamedClient("Zertifikat", "https://127.0.0.1:8443/api/");
                ServicePointManager.SecurityProtocol = protokolle;
                ServicePointManager.ServerCertificateValidationCallback = prüfung;
            }
        }
}
}
