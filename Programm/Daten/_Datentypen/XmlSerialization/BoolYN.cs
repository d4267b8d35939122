/*
 * Wraps a bool that XML serialization writes and reads as the element text Y or N.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daten._Datentypen.XmlSerialization {

   public class BoolYN : IXmlSerializable {
      public bool Value { get; set; }

      public XmlSchema GetSchema() => null;
      public void ReadXml(XmlReader reader) {
         var s = reader.ReadElementContentAsString();
         // Only the exact texts Y, y, N and n are accepted. Surrounding whitespace, an empty
         // element or words like yes raise SerializationException.
         switch(s) {
            case "Y":
            case "y":
               Value = true;
               break;
            case "N":
            case "n":
               Value = false;
               break;
            default:
               throw new SerializationException();
         }
      }
      public void WriteXml(XmlWriter writer) {
         // Always writes upper case, so a y that was read comes back as Y.
         writer.WriteString(Value ? "Y" : "N");
      }
      /// <summary>
      /// Converting a null BoolYN throws NullReferenceException.
      /// </summary>
      public static implicit operator bool(BoolYN boolYn) {
         return boolYn.Value;
      }
      public static implicit operator BoolYN(bool b) {
         var boolYN = new BoolYN() {Value = b};
         return boolYN;
      }
   }
}
