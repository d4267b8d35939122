/*
 * Declares a nested enum of named order-document transitions, numbered from zero in declaration
 * order.
 */
namespace Daten.WebShop {
   public class Importer {

      #region ZpAv_Beleg_Transition

      public enum ZpAvBelegTransition {
         Neu_zu_InBearbeitung         = 0,
         InBearbeitung_Zahlungseingang,
         InBearbeitung_Lieferung,
         Done_Lieferung,
         Lieferung_Rechnung
      }

      #endregion
   }
}
