using Newtonsoft.Json;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
  /// <summary>
  /// Class Referenz Artikel Preis erweitert.
  /// </summary>
  public class ShopwareErweiterterArtikelpreis : ShopwareProzente_Hilfsklasse
  {
    // Currency
    /// <summary>
    /// Currency ID.
    /// </summary>
    [JsonProperty("currencyId")]
    [JsonConverter(typeof(CompressedGuidConverter))]
    public Guid WährungId;

    /// <summary>
    /// Between Net and Gross
    /// </summary>
    [JsonProperty("linked")]
    public bool BruttoNettoVerknüpft = true;

    // ListPrice
    /// <summary>
    /// Listen-Preis / alter Preis.
    /// </summary>
    [JsonProperty("listPrice")]
    public ShopwareErweiterterArtikelpreis? ListPrice;

    /// <summary>
    /// Prozentuale ermittlung.
    /// </summary>
    [JsonProperty("percentage")]
    public ShopwareProzente_Hilfsklasse? ProzentualerAufpreis;

    // RegulationPrice
    /// <summary>
    /// "Gemeldeter Preis", was auch immer das auch heißen soll.
    /// </summary>
    [JsonProperty("regulationPrice")]
    public ShopwareErweiterterArtikelpreis? RegulationPrice;

    /// <summary>
    /// Prüft die Preisdaten.
    /// </summary>
    /// <returns>0 wenn gültig, sonst Fehlercode.</returns>
    public int Check()
    {

      // A price without a currency is invalid. Code 1 is returned before the nested prices are
      // looked at.
      if (this.WährungId == default)
        return 1;

      // Only one nested price is checked, and ListPrice comes first. Nested codes are scaled: a
      // ListPrice without a currency gives 1 * 1000 = 1000, and a RegulationPrice without one
      // gives 2000. Deeper nesting multiplies again, for example 1000 * 1000 = 1000000.
      if (this.ListPrice != null)
        return this.ListPrice.Check() * 1000;
      else if (this.RegulationPrice != null)
        return this.RegulationPrice.Check() * 2000;
      else
        return 0;
    }
  }
}
