/*
 * Keeps the last known order, delivery and transaction state of a Shopware 6 order, each as a
 * state enum plus a UTC timestamp, and converts the whole set to compact JSON and back. Each
 * sub-object stores its timestamp under "D" and its state as a single character under "S". That
 * character is mapped both ways through the dictionaries of ShopwareStateMachineState. The outer
 * keys are OS, ODS and OTS, in that order. SendState2Db and Deleted are JsonIgnore, so they never
 * survive a round trip.
 */
using System;
using System.Linq;
using Daten._Interfaces.Wawi;
using Newtonsoft.Json;
using Shopware_6.Data.Singular;
using static Shopware_6.Data.Singular.ShopwareStateMachineState;

namespace Daten.WebShop {

   public class Shopware6Data : IShopware6Data {
      [JsonIgnore]
      public bool SendState2Db { get; set; } = true;

      /// <summary>
      /// Json.NET and plain new calls pick this parameterless overload. Each instance therefore
      /// starts with all three sub-objects created and set to Open before any JSON values are
      /// filled in.
      /// </summary>
      public Shopware6Data() : this(true) { }

      /// <summary>
      /// With Init false the three sub-objects are created but not initialised, so their State
      /// keeps the enum's default value instead of Open.
      /// </summary>
      public Shopware6Data(bool Init = true) {
         if(Init)
            this.Init();
         else {
            orderStateJson = new OrderStateData();
            orderDeliveryStateJson = new OrderDeliveryStateData();
            orderTransactionStateJson = new OrderTransactionStateData();
         }
      }

      #region Haupt-Eigenschaften

      [JsonIgnore]
      private OrderDeliveryStateData orderDeliveryStateJson { get; set; }
      [JsonProperty("ODS", Order = 2)]
      public IOrderDeliveryStateData Order_DeliveryState {
         get { return orderDeliveryStateJson; }
         // The cast makes the setter accept only OrderDeliveryStateData. Any other implementation
         // of the interface throws InvalidCastException, and null is stored as null.
         set { orderDeliveryStateJson = (OrderDeliveryStateData)value; }
      }

      [JsonIgnore]
      private OrderStateData orderStateJson { get; set; }
      [JsonProperty("OS", Order = 1)]
      public IOrderStateData Order_State {
         get { return orderStateJson; }
         // Same concrete-type cast as Order_DeliveryState, here for OrderStateData.
         set { orderStateJson = (OrderStateData)value; }
      }

      [JsonIgnore]
      private OrderTransactionStateData orderTransactionStateJson { get; set; }
      [JsonProperty("OTS", Order = 3)]
      public IOrderTransactionStateData Order_TransactionState {
         get { return orderTransactionStateJson; }
         set { orderTransactionStateJson = (OrderTransactionStateData)value; }
      }

      [JsonIgnore]
      public bool Deleted {get; set;}

      /// <summary>
      /// Replaces all three sub-objects with new ones rather than resetting the existing ones, so
      /// references obtained earlier through the interface properties keep their old values.
      /// </summary>
      public void Init() {
         orderStateJson = new OrderStateData();
         orderStateJson.Init();
         orderDeliveryStateJson = new OrderDeliveryStateData();
         orderDeliveryStateJson.Init();
         orderTransactionStateJson = new OrderTransactionStateData();
         orderTransactionStateJson.Init();
      }

      #endregion

      #region Serialisierung / Deserialisierung

      /// <summary>
      /// Formatting.None writes everything on one line, shaped like
      /// {"OS":{...},"ODS":{...},"OTS":{...}}, following the Order values of the properties.
      /// </summary>
      public string Serialize() {
         return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None);
      }

      /// <summary>
      /// Returns null for the JSON text null and lets Json.NET throw on malformed input. A
      /// sub-object missing from the text keeps the Open state set by the constructor.
      /// </summary>
      public static Shopware6Data Deserialize(string value) {
         return JsonConvert.DeserializeObject<Shopware6Data>(value);
      }

      #endregion

      #region Unter-Klassen

      #region Unter-Klasse OrderDeliveryStateData

      public class OrderDeliveryStateData : IOrderDeliveryStateData {
         #region Eigenschaften

         [JsonIgnore]
         public ShopwareOrderDeliveryStateMachine State { get; set; }
         [JsonProperty("D")]
         public DateTime TimestampUtc { get; set; } = DateTime.MinValue;
         /// <summary>
         /// MinValue marks "no timestamp" and is passed through unconverted. Any other value goes
         /// through ToLocalTime, which treats an Unspecified Kind as UTC, so 12:00 UTC becomes
         /// 14:00 on a machine at UTC+2.
         /// </summary>
         [JsonIgnore]
         public DateTime TimestampLocal {
            get { return TimestampUtc!=DateTime.MinValue ? TimestampUtc.ToLocalTime() : DateTime.MinValue; }
         }

         /// <summary>
         /// Only this char is serialised, not State itself. The setter scans the dictionary for the
         /// first entry whose value equals the char. A char with no entry sets State to _Invalid
         /// instead of throwing.
         /// </summary>
         [JsonProperty("S")]
         public char CState {
            get { return ShopwareStateMachineState.DictOrderDeliveryStateMachine[State]; }
            set {
               var kvps = ShopwareStateMachineState.DictOrderDeliveryStateMachine
                                                   .Where(kvp => kvp.Value == value);
               if(kvps.Any())
                  State = kvps.First().Key;
               else
                  State = ShopwareOrderDeliveryStateMachine._Invalid;
            }
         }

         #endregion

         /// <summary>
         /// Resets to Open with the MinValue timestamp, which is the marker TimestampLocal checks
         /// for.
         /// </summary>
         public void Init() {
            State = State = ShopwareOrderDeliveryStateMachine.Open;
            TimestampUtc = DateTime.MinValue;
         }
      }
      #endregion

      #region Unter-Klasse OrderState

      public class OrderStateData : IOrderStateData {
         #region Eigenschaften

         [JsonIgnore]
         public ShopwareOrderStateMachine State { get; set; }
         [JsonProperty("D")]
         public DateTime TimestampUtc { get; set; } = DateTime.MinValue;
         [JsonIgnore]
         public DateTime TimestampLocal {
            get { return TimestampUtc!=DateTime.MinValue ? TimestampUtc.ToLocalTime() : DateTime.MinValue; }
         }

         /// <summary>
         /// Same two-way char mapping as in OrderDeliveryStateData, over DictOrderStateMachine,
         /// falling back to _Invalid.
         /// </summary>
         [JsonProperty("S")]
         public char CState {
            get { return ShopwareStateMachineState.DictOrderStateMachine[State]; }
            set {
               var kvps = ShopwareStateMachineState.DictOrderStateMachine
                                                   .Where(kvp => kvp.Value == value);
               if(kvps.Any())
                  State = kvps.First().Key;
               else
                  State = ShopwareOrderStateMachine._Invalid;
            }
         }
         #endregion

         public void Init() {
            State = State = ShopwareOrderStateMachine.Open;
            TimestampUtc = DateTime.MinValue;
         }
      }
      #endregion

      #region Unter-Klasse OrderTransactionState

      public class OrderTransactionStateData : IOrderTransactionStateData {
         #region Eigenschaften

         [JsonIgnore]
         public ShopwareOrderTransactionStateMachine State { get; set; }
         [JsonProperty("D")]
         public DateTime TimestampUtc { get; set; } = DateTime.MinValue;
         [JsonIgnore]
         public DateTime TimestampLocal {
            get { return TimestampUtc!=DateTime.MinValue ? TimestampUtc.ToLocalTime() : DateTime.MinValue; }
         }

         /// <summary>
         /// Same two-way char mapping, over DictOrderTransactionStateMachine, falling back to
         /// _Invalid.
         /// </summary>
         [JsonProperty("S")]
         public char CState {
            get { return ShopwareStateMachineState.DictOrderTransactionStateMachine[State]; }
            set {
               var kvps = ShopwareStateMachineState.DictOrderTransactionStateMachine
                                                   .Where(kvp => kvp.Value == value);
               if(kvps.Any())
                  State = kvps.First().Key;
               else
                  State = ShopwareOrderTransactionStateMachine._Invalid;
            }
         }

         #endregion

         public void Init() {
            State = State = ShopwareOrderTransactionStateMachine.Open;
            TimestampUtc = DateTime.MinValue;
         }
      }
      #endregion

      #endregion
   }
}
