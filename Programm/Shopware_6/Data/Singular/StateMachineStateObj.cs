/*
 * Models one state of a state machine as read from JSON: its machine id, display name and
 * technical name. It resolves the owning machine lazily through the cache. Laden loads instances
 * using the cache refresh setting of StateMachineStateObjs, and the save and delete overrides all
 * return false without doing anything. StateMachineStateX carries the same JSON fields with
 * caching switched off.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular {
  public class StateMachineStateObj : Timestamps_CU, IObjectLoaderSupport, ICacher {
    #region Eigenschaften
    #region  props
    [JsonProperty("stateMachineId"), JsonConverter(typeof(CompressedGuidConverter))]
    public Guid StateMachineId;

    [JsonIgnore] private StateMachineObj theStateMachine = null;
    [JsonIgnore] public object SmsObj = null;
    #endregion

    #region JsonProperties
    [JsonProperty("name")] public string Name = "";
    [JsonProperty("technicalName")] public string TechnischerName = "";
    #endregion JsonProperties

    #region StaticStuff

    [JsonIgnore] public const string className = "StateMachineStateObj";
    public const string StaticKeyAlias = "state_machine_state";
    public const string StaticApiAlias = "state-machine-state";
    public const string StaticOid = "stateMachineStateId";

    /// <summary>
    /// The refresh interval comes from a static setting of the plural collection, so all instances
    /// share one value.
    /// </summary>
    [JsonIgnore] public int CacheRefresh => StateMachineStateObjs.CacheRefresh;

    [JsonIgnore]
    public StateMachineObj TheStateMachine {
      get {
        // Resolves the machine on first read and keeps it. A null result is not stored, so the
        // next read tries again, and changing StateMachineId later does not replace a machine that
        // is already loaded.
        if (theStateMachine == null)
          theStateMachine = Cacher<StateMachineObj>.GetCachedValue(StateMachineId, true);
        return theStateMachine;
      }
    }

    [JsonIgnore] public override CacheMode Cache => StateMachineStateObjs.CacheMode;
    [JsonIgnore] public override string ApiAlias => StaticApiAlias;
    [JsonIgnore] public string UrlTerm => StaticApiAlias;
    #endregion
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
    /// Name starts as an empty string, so a state never filled from JSON prints as empty rather
    /// than null.
    /// </summary>
    public override string ToString() {
      return Name;
    }
    #endregion override
    #endregion
    #region Static Methoden
    public static StateMachineStateObj Laden(Guid? ID) {
      return Cacher<StateMachineStateObj>.GetCachedValue_or_Reload(ID, StateMachineStateObjs.CacheRefresh);
    }
    #endregion Static Methoden
  }

  /// <summary>
  /// Uses CacheMode.None and overrides only Löschen and the two protected save steps, leaving the
  /// public Speichern to the base class.
  /// </summary>
  public class StateMachineStateX : Timestamps_CU {
    #region Eigenschaften
    #region props
    [JsonProperty("stateMachineId"), JsonConverter(typeof(CompressedGuidConverter))]
    public Guid StateMachineId;

    [JsonProperty("name")]
    public string Name;

    [JsonProperty("technicalName")]
    public string TechnicalName;
    #endregion props

    #region Cache
    public override CacheMode Cache => CacheMode.None;
    #endregion Cache
    #endregion

    #region Methoden
    public override bool Löschen() {
      return false;
    }

    protected override bool Speichern_Modifizieren() {
      return false;
    }

    protected override bool Speichern_Neu() {
      return false;
    }
    #endregion
  }
}
