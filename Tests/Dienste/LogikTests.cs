using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Logik.Import.Xml.TextReaders;
using Xunit;

namespace Tests.Dienste
{
    public class LogikTests
    {
        public class Lieferung { public string Artikel { get; set; } public int Menge { get; set; } }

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
    }
}
