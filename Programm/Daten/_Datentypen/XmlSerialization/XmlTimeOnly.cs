/*
 * Wraps a DateTime that XML serialization treats as a time of day in H:mm form. After reading, the
 * date part is always the day of DateTime.MinValue.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daten._Datentypen.XmlSerialization {

   public class XmlTimeOnly : IXmlSerializable {
      private const string _format = "H:mm";

      public DateTime Value { get; set; }

      public XmlSchema GetSchema() => null;
      public void ReadXml(XmlReader reader) {
         var s = reader.ReadElementContentAsString();
         if (!DateTime.TryParseExact(s, _format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) {
            // Unparsable text, including an empty element, yields midnight on that minimum day,
            // which cannot be told apart from a real 0:00.
            Value = new DateTime(1, 1, 1, 0, 0, 0);
         } else {
            // The format has no seconds, so d.Second is always 0, and "7:05" becomes 07:05:00 on
            // the minimum day.
            Value = new DateTime(1, 1, 1, d.Hour, d.Minute, d.Second);
         }
      }
      public void WriteXml(XmlWriter writer) {
         // Seconds and the date are dropped, so 07:05:30 is written as "7:05".
         writer.WriteString(Value.ToString(_format));
      }
      public override string ToString() {
         return Value.ToString(_format);
      }
      public static implicit operator DateTime(XmlTimeOnly xmlTimeOnly) {
         return xmlTimeOnly.Value;
      }
      public static implicit operator XmlTimeOnly(DateTime value) {
         var d = new XmlTimeOnly() {Value = value};
         return d;
      }
   }
}
