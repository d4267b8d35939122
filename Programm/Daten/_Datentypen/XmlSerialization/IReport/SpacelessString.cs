/*
 * Wraps a string from which XML reading strips every space character.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daten._Datentypen.XmlSerialization.IReport {

   public class SpacelessString : IXmlSerializable {
      public string Value { get; set; }

      #region Implementierung von IXmlSerializable

      public XmlSchema GetSchema() => null;

      public void ReadXml(XmlReader reader) {
         var s = reader.ReadElementContentAsString();
         // Removes only the plain space character, not tabs or line breaks, so "A B  C" becomes
         // "ABC".
         Value = s.Replace(" ", "");
      }

      public void WriteXml(XmlWriter writer) {
         // Writes Value unchanged, so a string assigned through the implicit conversion keeps its
         // spaces until it is read back.
         writer.WriteString(Value);
      }

      #endregion

      public static implicit operator string(SpacelessString spacelessString) {
         return spacelessString.Value;
      }

      public static implicit operator SpacelessString(string str) {
         var ss = new SpacelessString() {Value = str};
         return ss;
      }
   }
}
