using System.IO;
using System.Xml;

namespace Logik.Import.Xml.TextReaders
{
    /// <summary>
    /// XmlReader, der Namespace ignoriert. Hilfreich bei XML-Daten ohne prefixes oder mit unterschiedlichen Namespaces.
    /// </summary>
    public class NamespaceIgnoringXmlReader : XmlWrappingReader
    {
        /// <summary>
        /// Initialisiert den Reader.
        /// </summary>
        /// <param name="Reader">Das Textreader-Objekt mit den XML-Daten, die verarbeitet werden sollen.</param>
        /// <param name="Settings">Die XmlReaderSettings-Objekt mit den Einstellungen, die verwendet werden sollen.</param>
        public NamespaceIgnoringXmlReader(TextReader Reader, XmlReaderSettings Settings) : base(XmlReader.Create(Reader, Settings))
        { }

        /// <inheritdoc />
        public override string NamespaceURI => string.Empty;
    }
}
