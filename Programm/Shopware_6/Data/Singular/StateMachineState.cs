/*
 * Holds the fixed lookup tables for order, delivery and payment (transaction) states: enums for
 * states and transitions, one letter code per state, and maps between transitions, the states they
 * lead to and the steps allowed next. The static constructor fills each table once before first
 * use. The nested classes OrderState2 and OrderDeliveryState2 add two more kinds of table: one
 * keyed by technical-name strings and one keyed by (from, to) state pairs. A typical path turns a
 * technical name into a state with DictTnSms. It then finds the transition to a target state in
 * the pair table, or lists the transitions allowed from that state with DictOrderStateFlow2.
 */
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System.Collections.Generic;

namespace Shopware_6.Data.Singular {
  /// <summary>
  /// Collection of enumerations related to the Stateflow.
  /// </summary>
  public class StateMachineState {
 
    #region StateMachine
    /// <summary>
    /// Machine name strings. A letter code below only has meaning together with its machine: 'P' is
    /// In_Progress for orders but Paid for transactions, and 'R' is Returned for deliveries but
    /// Refunded for transactions.
    /// </summary>
    public const string OrderState = "order";
    public const string OrderDeliveryState = "order_delivery";
    public const string OrderReturnState = "order_return";
    public const string OrderTransactionState = "order_transaction";
    #endregion

    #region OrderStateMachine
    /// <summary>
    /// Each order state has its own letter. The letters must stay distinct, because the static
    /// constructor inverts this code table with Dictionary.Add, which throws on a repeated key.
    /// </summary>
    public const char OrderStateMachine_Cancelled = 'C';
    public const char OrderStateMachine_Done = 'D';
    public const char OrderStateMachine_In_Progress = 'P';
    public const char OrderStateMachine_Open = 'O';
    #endregion OrderStateMachine

    #region OrderTransactionStateMachine
    /// <summary>
    /// Full and partial outcomes differ only by letter case ('P' Paid, 'p' Paid_partially; 'R'
    /// Refunded, 'r' Refunded_partially), so any comparison of these chars must stay
    /// case-sensitive.
    /// </summary>
    public const char OrderTransactionStateMachine_Authorized = 'A';
    public const char OrderTransactionStateMachine_Cancelled = 'C';
    public const char OrderTransactionStateMachine_Chargeback = 'B';
    public const char OrderTransactionStateMachine_Failed = 'F';
    public const char OrderTransactionStateMachine_In_Progress = 'I';
    public const char OrderTransactionStateMachine_Open = 'O';
    public const char OrderTransactionStateMachine_Paid_partially = 'p';
    public const char OrderTransactionStateMachine_Paid = 'P';
    public const char OrderTransactionStateMachine_Refunded_partially = 'r';
    public const char OrderTransactionStateMachine_Refunded = 'R';
    public const char OrderTransactionStateMachine_Reminded = 'M';
    public const char OrderTransactionStateMachine_Unconfirmed = 'U';

    public const int Bias_OrderTransactionTransition = 4352;
    #endregion

    #region OrderDeliveryStateMachine
    /// <summary>
    /// Delivery codes follow the same case rule: 'S' and 's' for shipped and shipped partially, 'R'
    /// and 'r' for returned and returned partially.
    /// </summary>
    public const char OrderDeliveryStateMachine_Canceled = 'C';
    public const char OrderDeliveryStateMachine_Open = 'O';
    public const char OrderDeliveryStateMachine_Returned = 'R';
    public const char OrderDeliveryStateMachine_Returned_partially = 'r';
    public const char OrderDeliveryStateMachine_Shipped = 'S';
    public const char OrderDeliveryStateMachine_Shipped_partially = 's';
    #endregion OrderDeliveryStateMachine

    #region transitions
    /// <summary>
    /// Keyed by the transition last performed on an order; the value lists the transitions allowed
    /// next, e.g. after process only cancel or complete.
    /// </summary>
    private static readonly Dictionary<OrderStateTransition, List<OrderStateTransition>> dictOrderStateFlow = new Dictionary<OrderStateTransition, List<OrderStateTransition>>();
    /// <summary>
    /// Holds the same order graph keyed by the current state: Open allows process or cancel,
    /// In_Progress allows complete or cancel, and Cancelled and Done allow only reopen. Its lists
    /// hold the same sets as the transition-keyed table, but in a different order.
    /// </summary>
    public static readonly Dictionary<OrderStateMachine, List<OrderStateTransition>> DictOrderStateFlow2 = new Dictionary<OrderStateMachine, List<OrderStateTransition>>();
    /// <summary>
    /// Maps each of the five order transitions to the state it leads to. Both open and reopen lead
    /// to Open, so this map cannot be inverted into a unique transition.
    /// </summary>
    public static readonly Dictionary<OrderStateTransition, OrderStateMachine> DictOstOsm = new Dictionary<OrderStateTransition, OrderStateMachine>();
    /// <summary>
    /// Maps each of the seven delivery transitions to the delivery state it leads to, e.g.
    /// ship_partially to Shipped_partially.
    /// </summary>
    public static readonly Dictionary<OrderDeliveryStateTransition, OrderDeliveryStateMachine> DictOdstOdsm = new Dictionary<OrderDeliveryStateTransition, OrderDeliveryStateMachine>();
    private static readonly Dictionary<OrderStateTransition, List<OrderStateTransition>> dictOrderPayFlow = new Dictionary<OrderStateTransition, List<OrderStateTransition>>();
    private static readonly Dictionary<OrderDeliveryStateTransition, List<OrderDeliveryStateTransition>> dictOrderDeliveryFlow = new Dictionary<OrderDeliveryStateTransition, List<OrderDeliveryStateTransition>>();
    #endregion

    #region Dictionaries
    /// <summary>
    /// Forward map from order state to letter. DictOrderStateMachineRev is built from it and turns
    /// a stored letter back into a state, e.g. 'O' to Open.
    /// </summary>
    private static readonly Dictionary<OrderStateMachine, char> dictOrderStateMachine = new Dictionary<OrderStateMachine, char>();
    public static readonly Dictionary<char, OrderStateMachine> DictOrderStateMachineRev = new Dictionary<char, OrderStateMachine>();
    /// <summary>
    /// Only the forward direction, state to letter, is built for delivery and transaction states.
    /// </summary>
    private static readonly Dictionary<OrderDeliveryStateMachine, char> dictOrderDeliveryStateMachine = new Dictionary<OrderDeliveryStateMachine, char>();
    private static readonly Dictionary<OrderTransactionStateMachine, char> dictOrderTransactionStateMachine = new Dictionary<OrderTransactionStateMachine, char>();

    public const int Bias_OrderDeliveryStateTransition = 4096;
    public const int Bias_OrderStateTransition = 256;

    /// <summary>
    /// Read-only views over the private tables. They expose the same instances the static
    /// constructor fills, so callers see its entries but cannot add through the interface.
    /// </summary>
    public static IReadOnlyDictionary<OrderStateTransition, List<OrderStateTransition>> DictOrderStateFlow => dictOrderStateFlow;
    public static IReadOnlyDictionary<OrderStateMachine, char> DictOrderStateMachine => dictOrderStateMachine;
    public static IReadOnlyDictionary<OrderDeliveryStateMachine, char> DictOrderDeliveryStateMachine => dictOrderDeliveryStateMachine;
    public static IReadOnlyDictionary<OrderTransactionStateMachine, char> DictOrderTransactionStateMachine => dictOrderTransactionStateMachine;
    #endregion

    /// <summary>
    /// static constructor initializes member
    /// </summary>

    static StateMachineState() {
      // Runs once, before the first access to any static member of the class. Each Add throws
      // ArgumentException on a repeated key, so none of these tables ends up holding a key twice.
      dictOrderStateMachine.Add(OrderStateMachine.Open, OrderStateMachine_Open);
      dictOrderStateMachine.Add(OrderStateMachine.Done, OrderStateMachine_Done);
      dictOrderStateMachine.Add(OrderStateMachine.Cancelled, OrderStateMachine_Cancelled);
      dictOrderStateMachine.Add(OrderStateMachine.In_Progress, OrderStateMachine_In_Progress);
      // Must follow the four Adds above, because the reverse map copies whatever the forward map
      // holds at this moment; a state added to the forward map later would get no reverse entry.
      foreach (var v in dictOrderStateMachine) DictOrderStateMachineRev.Add(v.Value, v.Key);

      dictOrderDeliveryStateMachine.Add(OrderDeliveryStateMachine.Open, OrderDeliveryStateMachine_Open);
      dictOrderDeliveryStateMachine.Add(OrderDeliveryStateMachine.Cancelled, OrderDeliveryStateMachine_Canceled);
      dictOrderDeliveryStateMachine.Add(OrderDeliveryStateMachine.Returned, OrderDeliveryStateMachine_Returned);
      dictOrderDeliveryStateMachine.Add(OrderDeliveryStateMachine.Returned_partially, OrderDeliveryStateMachine_Returned_partially);
      dictOrderDeliveryStateMachine.Add(OrderDeliveryStateMachine.Shipped, OrderDeliveryStateMachine_Shipped);
      dictOrderDeliveryStateMachine.Add(OrderDeliveryStateMachine.Shipped_partially, OrderDeliveryStateMachine_Shipped_partially);

      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Authorized, OrderTransactionStateMachine_Authorized);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Cancelled, OrderTransactionStateMachine_Cancelled);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Chargeback, OrderTransactionStateMachine_Chargeback);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Failed, OrderTransactionStateMachine_Failed);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.In_Progress, OrderTransactionStateMachine_In_Progress);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Open, OrderTransactionStateMachine_Open);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Paid, OrderTransactionStateMachine_Paid);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Paid_partially, OrderTransactionStateMachine_Paid_partially);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Refunded, OrderTransactionStateMachine_Refunded);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Refunded_partially, OrderTransactionStateMachine_Refunded_partially);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Reminded, OrderTransactionStateMachine_Reminded);
      dictOrderTransactionStateMachine.Add(OrderTransactionStateMachine.Unconfirmed, OrderTransactionStateMachine_Unconfirmed);

      // Order flow keyed by last transition: open and reopen share the same successors because
      // both leave the order in Open.
      dictOrderStateFlow.Add(OrderStateTransition.open, new List<OrderStateTransition>(2) { OrderStateTransition.cancel, OrderStateTransition.process });
      dictOrderStateFlow.Add(OrderStateTransition.reopen, new List<OrderStateTransition>(2) { OrderStateTransition.cancel, OrderStateTransition.process });
      dictOrderStateFlow.Add(OrderStateTransition.process, new List<OrderStateTransition>(2) { OrderStateTransition.cancel, OrderStateTransition.complete });
      dictOrderStateFlow.Add(OrderStateTransition.complete, new List<OrderStateTransition>(1) { OrderStateTransition.reopen });
      dictOrderStateFlow.Add(OrderStateTransition.cancel, new List<OrderStateTransition>(1) { OrderStateTransition.reopen });

      // Consistent with DictOstOsm: for each transition t, DictOrderStateFlow2[DictOstOsm[t]]
      // holds the same transitions as DictOrderStateFlow[t]. For example, process leads to
      // In_Progress, which allows cancel and complete.
      DictOrderStateFlow2.Add(OrderStateMachine.Open, new List<OrderStateTransition>(2) { OrderStateTransition.process, OrderStateTransition.cancel });
      DictOrderStateFlow2.Add(OrderStateMachine.In_Progress, new List<OrderStateTransition>(2) { OrderStateTransition.complete, OrderStateTransition.cancel });
      DictOrderStateFlow2.Add(OrderStateMachine.Cancelled, new List<OrderStateTransition>(1) { OrderStateTransition.reopen });
      DictOrderStateFlow2.Add(OrderStateMachine.Done, new List<OrderStateTransition>(1) { OrderStateTransition.reopen });

      DictOstOsm.Add(OrderStateTransition.open, OrderStateMachine.Open);
      DictOstOsm.Add(OrderStateTransition.reopen, OrderStateMachine.Open);
      DictOstOsm.Add(OrderStateTransition.process, OrderStateMachine.In_Progress);
      DictOstOsm.Add(OrderStateTransition.cancel, OrderStateMachine.Cancelled);
      DictOstOsm.Add(OrderStateTransition.complete, OrderStateMachine.Done);

      // Pairs with the (from, to) table in OrderDeliveryState2: the transition found there for
      // (from, to) leads to "to" in this map. For example, (Shipped_partially, Shipped) gives
      // ship, and ship leads to Shipped.
      DictOdstOdsm.Add(OrderDeliveryStateTransition.open, OrderDeliveryStateMachine.Open);
      DictOdstOdsm.Add(OrderDeliveryStateTransition.reopen, OrderDeliveryStateMachine.Open);
      DictOdstOdsm.Add(OrderDeliveryStateTransition.ship, OrderDeliveryStateMachine.Shipped);
      DictOdstOdsm.Add(OrderDeliveryStateTransition.ship_partially, OrderDeliveryStateMachine.Shipped_partially);
      DictOdstOdsm.Add(OrderDeliveryStateTransition.retour, OrderDeliveryStateMachine.Returned);
      DictOdstOdsm.Add(OrderDeliveryStateTransition.retour_partially, OrderDeliveryStateMachine.Returned_partially);
      DictOdstOdsm.Add(OrderDeliveryStateTransition.cancel, OrderDeliveryStateMachine.Cancelled);

      dictOrderDeliveryFlow.Add(OrderDeliveryStateTransition.open, new List<OrderDeliveryStateTransition>(2) { OrderDeliveryStateTransition.ship, OrderDeliveryStateTransition.cancel });
      dictOrderDeliveryFlow.Add(OrderDeliveryStateTransition.reopen, new List<OrderDeliveryStateTransition>(2) { OrderDeliveryStateTransition.ship, OrderDeliveryStateTransition.cancel });
      dictOrderDeliveryFlow.Add(OrderDeliveryStateTransition.ship, new List<OrderDeliveryStateTransition>(2) { OrderDeliveryStateTransition.cancel, OrderDeliveryStateTransition.retour });
      dictOrderDeliveryFlow.Add(OrderDeliveryStateTransition.retour, new List<OrderDeliveryStateTransition>(2) { OrderDeliveryStateTransition.cancel, OrderDeliveryStateTransition.retour });
    }

    /// <summary>
    /// Tables for moving an order between states named by strings. As a separate type, its static
    /// constructor runs on first use of OrderState2, not of the outer class.
    /// </summary>
    public class OrderState2 {
      /// <summary>
      /// Maps a technical-name string to an order state. Keys match case-sensitively with the
      /// default comparer, and "completed" maps to Done, so names and enum members do not line up
      /// one to one.
      /// </summary>
      public static readonly Dictionary<string, OrderStateMachine> DictTnSms = new Dictionary<string, OrderStateMachine>();
      /// <summary>
      /// Maps a (from, to) pair to the transition that performs the move; it holds exactly the six
      /// moves allowed by DictOrderStateFlow2. Pairs with no direct move, such as (Open, Done) or
      /// (Open, Open), have no entry, so TryGetValue is the way to detect an impossible move
      /// without an exception.
      /// </summary>
      public static readonly Dictionary<(OrderStateMachine FromState, OrderStateMachine ToState), OrderStateTransition> DictOsm2Ost = new Dictionary<(OrderStateMachine FromState, OrderStateMachine ToState), OrderStateTransition>();

      static OrderState2() {
        DictTnSms.Add("open", OrderStateMachine.Open);
        DictTnSms.Add("in_progress", OrderStateMachine.In_Progress);
        DictTnSms.Add("cancelled", OrderStateMachine.Cancelled);
        DictTnSms.Add("completed", OrderStateMachine.Done);

        DictOsm2Ost.Add((OrderStateMachine.Open, OrderStateMachine.In_Progress), OrderStateTransition.process);
        DictOsm2Ost.Add((OrderStateMachine.Open, OrderStateMachine.Cancelled), OrderStateTransition.cancel);
        DictOsm2Ost.Add((OrderStateMachine.In_Progress, OrderStateMachine.Done), OrderStateTransition.complete);
        DictOsm2Ost.Add((OrderStateMachine.In_Progress, OrderStateMachine.Cancelled), OrderStateTransition.cancel);
        DictOsm2Ost.Add((OrderStateMachine.Cancelled, OrderStateMachine.Open), OrderStateTransition.reopen);
        DictOsm2Ost.Add((OrderStateMachine.Done, OrderStateMachine.Open), OrderStateTransition.reopen);
      }
    }

    /// <summary>
    /// Follows the same pattern for deliveries: a technical-name table plus a (from, to) table,
    /// filled on first use of this nested class.
    /// </summary>
    public class OrderDeliveryState2 {
      /// <summary>
      /// Technical names match the enum members apart from casing, e.g. "shipped_partially" to
      /// Shipped_partially; lookup is case-sensitive.
      /// </summary>
      public static readonly Dictionary<string, OrderDeliveryStateMachine> DictTnSms = new Dictionary<string, OrderDeliveryStateMachine>();
      /// <summary>
      /// Sixteen allowed delivery moves. The target state fixes the transition name, but the source
      /// does not: reopen is used from five states, and cancel from Open, Shipped and
      /// Shipped_partially.
      /// </summary>
      public static readonly Dictionary<(OrderDeliveryStateMachine FromState, OrderDeliveryStateMachine ToState), OrderDeliveryStateTransition> DictOdsm2Odst = new Dictionary<(OrderDeliveryStateMachine FromState, OrderDeliveryStateMachine ToState), OrderDeliveryStateTransition>();

      static OrderDeliveryState2() {
        DictTnSms.Add("open", OrderDeliveryStateMachine.Open);
        DictTnSms.Add("shipped", OrderDeliveryStateMachine.Shipped);
        DictTnSms.Add("shipped_partially", OrderDeliveryStateMachine.Shipped_partially);
        DictTnSms.Add("returned_partially", OrderDeliveryStateMachine.Returned_partially);
        DictTnSms.Add("returned", OrderDeliveryStateMachine.Returned);
        DictTnSms.Add("cancelled", OrderDeliveryStateMachine.Cancelled);

        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Open, OrderDeliveryStateMachine.Shipped), OrderDeliveryStateTransition.ship);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Open, OrderDeliveryStateMachine.Shipped_partially), OrderDeliveryStateTransition.ship_partially);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Open, OrderDeliveryStateMachine.Cancelled), OrderDeliveryStateTransition.cancel);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped, OrderDeliveryStateMachine.Open), OrderDeliveryStateTransition.reopen);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped, OrderDeliveryStateMachine.Returned), OrderDeliveryStateTransition.retour);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped, OrderDeliveryStateMachine.Returned_partially), OrderDeliveryStateTransition.retour_partially);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped, OrderDeliveryStateMachine.Cancelled), OrderDeliveryStateTransition.cancel);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped_partially, OrderDeliveryStateMachine.Open), OrderDeliveryStateTransition.reopen);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped_partially, OrderDeliveryStateMachine.Shipped), OrderDeliveryStateTransition.ship);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped_partially, OrderDeliveryStateMachine.Returned), OrderDeliveryStateTransition.retour);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped_partially, OrderDeliveryStateMachine.Returned_partially), OrderDeliveryStateTransition.retour_partially);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Shipped_partially, OrderDeliveryStateMachine.Cancelled), OrderDeliveryStateTransition.cancel);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Returned, OrderDeliveryStateMachine.Open), OrderDeliveryStateTransition.reopen);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Returned_partially, OrderDeliveryStateMachine.Open), OrderDeliveryStateTransition.reopen);
        // A partial return can be completed to Returned with retour, but this table has no move
        // from Returned_partially back to a shipped state.
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Returned_partially, OrderDeliveryStateMachine.Returned), OrderDeliveryStateTransition.retour);
        DictOdsm2Odst.Add((OrderDeliveryStateMachine.Cancelled, OrderDeliveryStateMachine.Open), OrderDeliveryStateTransition.reopen);
      }
    }

    #region OrderDeliveryState
    /// <summary>
    /// _Invalid is value 0 and so the default of an uninitialized field. _Start_State and
    /// _Final_State are keys in none of the tables here, so indexing a table with them throws
    /// KeyNotFoundException.
    /// </summary>
    public enum OrderDeliveryStateMachine {
      _Invalid,
      _Start_State, Open, Shipped, Shipped_partially, Cancelled, Returned, Returned_partially,
      _Final_State,
    }
    /// <summary>
    /// ship_partially appears in the pair table only as a move from Open.
    /// </summary>
    public enum OrderDeliveryStateTransition {
      open, reopen, ship, ship_partially, cancel, retour, retour_partially,
    }
    #endregion

    #region OrderReturnItemState
    public enum OrderReturnItemStateTransition {
      open, shipped, shipped_partially, return_requested, returned, returned_partially, cancelled
    }
    #endregion

    #region OrderReturnState
    public enum OrderReturnStateTransition {
      open, cancelled, in_progress, done,
    }
    #endregion OrderReturnState

    #region OrderState
    /// <summary>
    /// Follows the same layout as the delivery enum: _Invalid is 0, and _Start_State and
    /// _Final_State have no entries in the order tables.
    /// </summary>
    public enum OrderStateMachine {
      _Invalid,
      _Start_State, Open, In_Progress, Cancelled, Done, 
      _Final_State,
    }
    /// <summary>
    /// Transition names used by the order tables. open has a resulting state in DictOstOsm but
    /// never appears as an allowed successor, so it only starts a flow.
    /// </summary>
    public enum OrderStateTransition {
      open, cancel, reopen, process, complete
    }
    #endregion OrderState

    #region OrderTransactionStateMachine
    /// <summary>
    /// Follows the same layout, with _Invalid as 0; each state between the markers has a letter in
    /// dictOrderTransactionStateMachine.
    /// </summary>
    public enum OrderTransactionStateMachine {
      _Invalid,
      _Start_State, Open, Paid, Paid_partially, In_Progress, Reminded, Cancelled, Authorized, Unconfirmed, Failed, Chargeback, Refunded, Refunded_partially,
      _Final_State,
    }
    public enum OrderTransactionTransition {
      open, fail, authorize, refund_partially, refund, do_pay, paid, paid_partially, remind, cancel,
    }
    #endregion
  }
}
