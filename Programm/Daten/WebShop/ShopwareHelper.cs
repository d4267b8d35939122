/*
 * Moves the Shopware link of a record (a Guid, a UTC timestamp and optionally a JSON text) between
 * an IShopware object and the database. GetPaForShopware and AppendFields4Shopware turn it into
 * SQL parameters named SwJson, SwGuid and SwTimestamp. LoadShopwareFields reads the same column
 * names back from a reader. The timestamp methods compare the stored timestamp with another one.
 */
using System;

using DatabaseLibrary;
using Daten.Basis;
using Daten._Interfaces.Wawi;
using Shopware_6.Base;

namespace Daten.WebShop {
   public class ShopwareHelper {
      public const string ShopwareTable1 = "shopware_bestellung";
      public const string ShopwareTable2 = "shopware6a";
      /// <summary>
      /// Millisecond precision, so a timestamp read back can differ from the original by less than
      /// one millisecond.
      /// </summary>
      public const string ZeitFormatStr  = "yyyy-MM-dd HH:mm:ss.fff";

      public static bool ShopwareV6_Modul_aktiv = true;

      #region Append SQL-Parameter

      public static void AppendFields4Shopware(IShopware ZpDataset, ref ParameterArray Pa, bool MitJson = false) {
         var pa = GetPaForShopware(ZpDataset, MitJson);
         // GetPaForShopware returns null when it added nothing, hence the null-conditional check.
         if(pa?.Count > 0)
            Pa.AddRange(pa);
      }
      public static ParameterArray GetPaForShopware(IShopware ZpDataset, bool MitJson = false) {
         // Created only when first needed, so the result is null when MitJson is false and both Id
         // and timestamp are empty.
         ParameterArray pa = null;
         if(MitJson) {
            pa ??= new ParameterArray();
            pa.Add(new Parameter("SwJson", ZpDataset.ShopwareJson));
         }
         if(ZpDataset.ShopwareId.HasValue) {
            pa ??= new ParameterArray();
            pa.Add(new Parameter("SwGuid", GuidHelper.ToByteArray(ZpDataset.ShopwareId.Value)));
         }
         if(ZpDataset.ShopwareTsUTC.HasValue) {
            pa ??= new ParameterArray();
            // ToUniversalTime leaves a Utc value unchanged but shifts Local or Unspecified ones by
            // the machine offset before formatting.
            pa.Add(new Parameter("SwTimestamp", ZpDataset.ShopwareTsUTC.Value.ToUniversalTime().ToString(ZeitFormatStr)));
         }
         return pa;
      }

      #endregion

      #region Vergleich zweier Shopware-Timestamps

      public static bool Check4Update(IShopware ZpDataset, DateTime SwTimestamp) {
         // No dataset or no stored timestamp means an update is always due. Otherwise any
         // difference, down to a single tick, counts.
         if(ZpDataset?.ShopwareTsUTC == null)
            return true;
         return DateTime.Compare(ZpDataset.ShopwareTsUTC.Value, SwTimestamp) != 0;
      }
      public static bool HatZeitabweichung(IShopware Dataset, DateTime Dt2, long MaxDiff = 0) {
         // The deviation is truncated to whole milliseconds before comparing, so 0.9 ms counts as
         // 0 and passes the default MaxDiff of 0.
         return ((long)Zeitabweichung(Dataset, Dt2).TotalMilliseconds) > MaxDiff;
      }
      public static bool KeineZeitabweichung(IShopware Dataset, DateTime Dt2, long MaxDiff = 0) {
         return ((long)Zeitabweichung(Dataset, Dt2).TotalMilliseconds) <= MaxDiff;
      }
      public static TimeSpan Zeitabweichung(IShopware Dataset, DateTime Dt2, bool Absolute = true) {
         // Throws InvalidOperationException when the dataset has no timestamp. The result is
         // positive when the stored timestamp is later than Dt2, unless Absolute folds it to its
         // magnitude.
         var ts = Dataset.ShopwareTsUTC.Value.Subtract(Dt2);
         if(Absolute && (ts.Ticks<0))
            ts = -ts;
         return ts;
      }

      #endregion

      #region Datensatz füllen

      public static void LoadShopwareFields(IShopware ZpDataset, IDataReaderEx Rd, bool MitJson = false) {
         ZpDataset.ShopwareId = Rd.GetString("SwGuid").FromBinaryAnsiString();
         // A missing date yields null through the null-conditional, leaving the record without a
         // timestamp.
         ZpDataset.ShopwareTsUTC = Rd.GetZephirDate("SwTimestamp")?.Datum;
         if(MitJson)
            ZpDataset.ShopwareJson = Rd.GetString("SwJson");
      }

      #endregion
   }
}
