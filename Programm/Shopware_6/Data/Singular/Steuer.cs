/*
 * Represents a tax record read from JSON, with a rate and a name. Laden loads it through the
 * cache, and all save and delete overrides return false.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using System;

namespace Shopware_6.Data.Singular {
  public class Steuer : Timestamps_CU, IObjectLoaderSupport, ICacher {
    #region Eigenschaften
    #region props
    [JsonProperty("taxrate")]
    public decimal Steuersatz;

    [JsonProperty("name")]
    public string Name = "";
    #endregion props

    #region Static
    [JsonIgnore] public const string className = "Steuer";
    public const string StaticOid = "taxId";
    public const string StaticApiAlias = "tax";

    /// <summary>
    /// Cache settings come from static values of Steuern, shared by every tax instance.
    /// </summary>
    [JsonIgnore] public int CacheRefresh => Steuern.CacheRefresh;

    [JsonIgnore] public override CacheMode Cache => Steuern.CacheMode;
    [JsonIgnore] public override string ApiAlias => StaticApiAlias;
    [JsonIgnore] public string UrlTerm => StaticApiAlias;
    #endregion Static
    #endregion

    #region Methoden
    #region override
    public override bool Löschen() {
      return false;
    }

    public override bool Speichern() {
      return false;
    }

    protected override bool Speichern_Modifizieren() {
      return false;
    }

    protected override bool Speichern_Neu() {
      return false;
    }

    /// <summary>
    /// Formats the rate with two decimals in the current culture: name Standard with rate 19 gives
    /// "Standard / 19.00 %" or "Standard / 19,00 %", depending on the culture.
    /// </summary>
    public override string ToString() {
      return $"{Name} / {Steuersatz:N2} %";
    }
    #endregion override
    #endregion

    #region Static
    public static Steuer Laden(Guid? ID) {
      return Cacher<Steuer>.GetCachedValue_or_Reload(ID, Steuern.CacheRefresh);
    }
    #endregion Static
  }
}
