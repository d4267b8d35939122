/*
 * Wraps a TimeSpan that XML serialization writes in TimeSpan's default text form and parses back.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daten._Datentypen.XmlSerialization {

   public class XmlTimeSpan : IXmlSerializable {
      public TimeSpan Value { get; set; }

      public XmlSchema GetSchema() => null;
      public void ReadXml(XmlReader reader) {
         var s = reader.ReadElementContentAsString();
         // TryParse uses the current culture. Text that fails, including an empty element, becomes
         // TimeSpan.Zero without an error.
         if (!TimeSpan.TryParse(s, out var ts)) {
            Value = TimeSpan.Zero;
         } else {
            Value = ts;
         }
      }
      public void WriteXml(XmlWriter writer) {
         // The default form, such as "1.02:03:04" for one day, two hours, three minutes and four
         // seconds, is one that TryParse reads back.
         writer.WriteString(Value.ToString());
      }
      public TimeSpan AsTimeSpan() {
         return Value;
      }
      public static implicit operator TimeSpan(XmlTimeSpan value) {
         return value.Value;
      }
      public static implicit operator XmlTimeSpan(TimeSpan ts) {
         var ts2 = new XmlTimeSpan() {Value = ts};
         return ts2;
      }
   }
}
