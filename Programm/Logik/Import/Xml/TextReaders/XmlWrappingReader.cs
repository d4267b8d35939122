/*
 * Decorator over XmlReader that forwards every abstract member, and the common virtual ones, to
 * the wrapped reader. A subclass can change one aspect, such as the namespace it reports, and
 * inherit everything else. Position and state exist only in the inner reader; the wrapper keeps
 * none of its own. Moving through the wrapper therefore moves the inner reader as well.
 */
using System.Xml;

namespace Logik.Import.Xml.TextReaders
{
    /// <summary>
    /// XmlReader, der alle Aufrufe an einen inneren Reader weitergibt; abgeleitete Reader überschreiben nur,
    /// was sie anders liefern (z. B. den Namespace).
    /// </summary>
    public class XmlWrappingReader : XmlReader
    {
        /// <summary>
        /// Protected so subclasses can read the inner reader's real values while overriding what
        /// they expose.
        /// </summary>
        protected XmlReader reader;

        public XmlWrappingReader(XmlReader BaseReader)
        {
            reader = BaseReader;
        }

        /// <summary>
        /// Settings come from the inner reader, so the wrapper applies no settings of its own.
        /// </summary>
        public override XmlReaderSettings Settings => reader.Settings;
        public override XmlNodeType NodeType => reader.NodeType;
        public override string Name => reader.Name;
        public override string LocalName => reader.LocalName;
        /// <summary>
        /// Returns the inner reader's value unchanged. A subclass that reports a different
        /// namespace overrides this member.
        /// </summary>
        public override string NamespaceURI => reader.NamespaceURI;
        public override string Prefix => reader.Prefix;
        public override bool HasValue => reader.HasValue;
        public override string Value => reader.Value;
        public override int Depth => reader.Depth;
        public override string BaseURI => reader.BaseURI;
        public override bool IsEmptyElement => reader.IsEmptyElement;
        public override bool IsDefault => reader.IsDefault;
        public override XmlSpace XmlSpace => reader.XmlSpace;
        public override string XmlLang => reader.XmlLang;
        public override int AttributeCount => reader.AttributeCount;
        public override bool EOF => reader.EOF;
        public override ReadState ReadState => reader.ReadState;
        public override XmlNameTable NameTable => reader.NameTable;
        public override bool CanResolveEntity => reader.CanResolveEntity;

        public override string GetAttribute(string Name) => reader.GetAttribute(Name);
        public override string GetAttribute(string Name, string NamespaceURI) => reader.GetAttribute(Name, NamespaceURI);
        public override string GetAttribute(int I) => reader.GetAttribute(I);
        public override bool MoveToAttribute(string Name) => reader.MoveToAttribute(Name);
        public override bool MoveToAttribute(string Name, string Ns) => reader.MoveToAttribute(Name, Ns);
        public override void MoveToAttribute(int I) => reader.MoveToAttribute(I);
        public override bool MoveToFirstAttribute() => reader.MoveToFirstAttribute();
        public override bool MoveToNextAttribute() => reader.MoveToNextAttribute();
        public override bool MoveToElement() => reader.MoveToElement();
        /// <summary>
        /// Advances the inner reader. All the properties above then describe the inner reader's new
        /// node.
        /// </summary>
        public override bool Read() => reader.Read();
        public override void Close() => reader.Close();
        /// <summary>
        /// Skip and Close also act on the inner reader, so a subclass sees their effect only
        /// through the forwarded properties.
        /// </summary>
        public override void Skip() => reader.Skip();
        public override string LookupNamespace(string Prefix) => reader.LookupNamespace(Prefix);
        public override void ResolveEntity() => reader.ResolveEntity();
        public override bool ReadAttributeValue() => reader.ReadAttributeValue();

        protected override void Dispose(bool Disposing)
        {
            // The wrapper owns the inner reader and disposes it with itself, so the inner reader
            // must not be used after the wrapper is disposed.
            if (Disposing) ((System.IDisposable)reader).Dispose();
            base.Dispose(Disposing);
        }
    }
}
