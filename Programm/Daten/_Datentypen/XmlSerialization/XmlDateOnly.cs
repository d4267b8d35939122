/*
 * Wraps a DateTime that XML serialization writes and reads as a date only, in the fixed dd.MM.yyyy
 * form with invariant culture.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daten._Datentypen.XmlSerialization {
   public class XmlDateOnly : IXmlSerializable {
      private const string _format = "dd.MM.yyyy";

      public DateTime Value { get; set; }

      public XmlSchema GetSchema() => null;
      public void ReadXml(XmlReader reader) {
         var s = reader.ReadElementContentAsString();
         if (!DateTime.TryParseExact(s, _format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) {
            // Text that does not match the format exactly, including an empty element, gives
            // DateTime.MinValue instead of an error.
            Value = new DateTime(1, 1, 1, 0, 0, 0);
         } else {
            Value = new DateTime(d.Year, d.Month, d.Day, 0, 0, 0);
         }
      }
      public void WriteXml(XmlWriter writer) {
         // The time part is dropped on writing, so a value assigned with a time only loses it
         // after a round trip.
         writer.WriteString(Value.ToString(_format));
      }
      public static implicit operator DateTime(XmlDateOnly xmlDateOnly) {
         return xmlDateOnly.Value;
      }
      public static implicit operator XmlDateOnly(DateTime value) {
         var d = new XmlDateOnly() {Value = value};
         return d;
      }
   }
}
