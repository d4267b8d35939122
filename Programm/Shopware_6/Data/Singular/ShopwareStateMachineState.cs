/*
 * Holds fixed lookup tables for the order, order delivery and order transaction state machines.
 * They cover one-letter codes per state, state names as strings, which transitions may follow one
 * another, and which state a transition leads to. The outer static constructor fills the outer
 * tables once, before the class is first used. The nested classes ShopwareOrderState2 and
 * ShopwareOrderDeliveryState2 fill their own tables in their own static constructors. Lookups can
 * be chained: a state name gives a state through DictTnSms, DictOrderStateFlow2 gives the
 * transitions allowed from that state, and DictOstOsm gives the state a transition reaches. The
 * reverse step, from a pair of states to a transition, goes through DictOsm2Ost or DictOdsm2Odst.
 */
using System.Collections.Generic;

namespace Shopware_6.Data.Singular;

public class ShopwareStateMachineState
{
    /// <summary>
    /// One string constant per kind of state machine. OrderReturnState has no char table or
    /// transition table in this class.
    /// </summary>
    public const string OrderDeliveryState = "order_delivery";
    public const string OrderReturnState = "order_return";
    public const string OrderState = "order";
    public const string OrderTransactionState = "order_transaction";

    /// <summary>
    /// Delivery state codes. Case matters: 'R' and 'r' are two different states, and so are 'S' and
    /// 's'. The same letters are reused in the order and transaction tables, so a code only has
    /// meaning together with the machine it belongs to.
    /// </summary>
    public const char OrderDeliveryStateMachine_Canceled            = 'C';
    public const char OrderDeliveryStateMachine_Open                = 'O';
    public const char OrderDeliveryStateMachine_Returned            = 'R';
    public const char OrderDeliveryStateMachine_Returned_partially = 'r';
    public const char OrderDeliveryStateMachine_Shipped             = 'S';
    public const char OrderDeliveryStateMachine_Shipped_partially   = 's';

    /// <summary>
    /// Order state codes. 'C' and 'O' are also used by the delivery and transaction codes, and 'P'
    /// means In_Progress here but Paid in the transaction codes.
    /// </summary>
    public const char OrderStateMachine_Cancelled   = 'C';
    public const char OrderStateMachine_Done        = 'D';
    public const char OrderStateMachine_In_Progress = 'P';
    public const char OrderStateMachine_Open        = 'O';

    /// <summary>
    /// Transaction state codes. All twelve are distinct within this group: 'P'/'p' and 'R'/'r'
    /// differ only by case, and Chargeback uses 'B' and Reminded uses 'M'.
    /// </summary>
    public const char OrderTransactionStateMachine_Authorized          = 'A';
    public const char OrderTransactionStateMachine_Cancelled           = 'C';
    public const char OrderTransactionStateMachine_Chargeback          = 'B';
    public const char OrderTransactionStateMachine_Failed              = 'F';
    public const char OrderTransactionStateMachine_In_Progress         = 'I';
    public const char OrderTransactionStateMachine_Open                = 'O';
    public const char OrderTransactionStateMachine_Paid                = 'P';
    public const char OrderTransactionStateMachine_Paid_partially      = 'p';
    public const char OrderTransactionStateMachine_Refunded            = 'R';
    public const char OrderTransactionStateMachine_Refunded_partially  = 'r';
    public const char OrderTransactionStateMachine_Reminded           = 'M';
    public const char OrderTransactionStateMachine_Unconfirmed         = 'U';

    /// <summary>
    /// Keyed by the last order transition taken; the value lists the transitions allowed next. For
    /// example, after process the next step may be cancel or complete. The field is private and is
    /// exposed only through DictOrderStateFlow.
    /// </summary>
    private static readonly Dictionary<ShopwareOrderStateTransition, List<ShopwareOrderStateTransition>>
        dictOrderStateFlow
            = new Dictionary<ShopwareOrderStateTransition, List<ShopwareOrderStateTransition>>();

    /// <summary>
    /// Keyed by the current order state, not by a transition; the value lists the transitions
    /// allowed from that state. Readonly only fixes the field itself, so any caller can still
    /// change the dictionary and its lists.
    /// </summary>
    public static readonly Dictionary<ShopwareOrderStateMachine, List<ShopwareOrderStateTransition>>
        DictOrderStateFlow2 = new Dictionary<ShopwareOrderStateMachine, List<ShopwareOrderStateTransition>>();

    /// <summary>
    /// Gives callers the transition-keyed flow table as a read-only dictionary view. The lists
    /// stored in it are ordinary List instances.
    /// </summary>
    public static IReadOnlyDictionary<
        ShopwareOrderStateTransition,
        List<ShopwareOrderStateTransition>>
        DictOrderStateFlow { get { return dictOrderStateFlow; } }

    /// <summary>
    /// Maps each order transition to the state it leads to. Both open and reopen give Open. Every
    /// value of ShopwareOrderStateTransition has an entry here.
    /// </summary>
    public static readonly Dictionary<ShopwareOrderStateTransition, ShopwareOrderStateMachine> DictOstOsm
        = new Dictionary<ShopwareOrderStateTransition, ShopwareOrderStateMachine>();

    /// <summary>
    /// Maps each delivery transition to the state it leads to. All seven transition values have an
    /// entry, and open and reopen both give Open.
    /// </summary>
    public static readonly Dictionary<ShopwareOrderDeliveryStateTransition, ShopwareOrderDeliveryStateMachine>
        DictOdstOdsm = new Dictionary<ShopwareOrderDeliveryStateTransition, ShopwareOrderDeliveryStateMachine>();

    /// <summary>
    /// No entries are added to this table in this class, so it stays empty.
    /// </summary>
    private static readonly Dictionary<ShopwareOrderStateTransition, List<ShopwareOrderStateTransition>>
        dictOrderPayFlow
            = new Dictionary<ShopwareOrderStateTransition, List<ShopwareOrderStateTransition>>();

    /// <summary>
    /// Keyed by the last delivery transition taken; the value lists the transitions allowed next.
    /// Entries exist only for open, reopen, ship and retour, so a lookup with any other transition
    /// finds nothing.
    /// </summary>
    private static readonly Dictionary<ShopwareOrderDeliveryStateTransition, List<ShopwareOrderDeliveryStateTransition>>
        dictOrderDeliveryFlow
            = new Dictionary<ShopwareOrderDeliveryStateTransition, List<ShopwareOrderDeliveryStateTransition>>();

    /// <summary>
    /// Maps order states to their one-letter code. _Invalid, _Start_State and _Final_State have no
    /// entry, so the indexer throws KeyNotFoundException for them.
    /// </summary>
    private static readonly Dictionary<ShopwareOrderStateMachine, char> dictOrderStateMachine
        = new Dictionary<ShopwareOrderStateMachine, char>();

    /// <summary>
    /// The reverse of dictOrderStateMachine, built from it in the static constructor. This works
    /// because the four order codes O, D, C and P are distinct. A repeated code would make Add
    /// throw during type initialization.
    /// </summary>
    public static readonly Dictionary<char, ShopwareOrderStateMachine> DictOrderStateMachineRev
        = new Dictionary<char, ShopwareOrderStateMachine>();

    /// <summary>
    /// Read-only view of the order state to code table. There is a reverse table for order states
    /// only, not for delivery or transaction states.
    /// </summary>
    public static IReadOnlyDictionary<
        ShopwareOrderStateMachine, char> DictOrderStateMachine
    { get { return dictOrderStateMachine; } }


    /// <summary>
    /// Maps delivery states to codes; the three marker members of the enum are left out.
    /// </summary>
    private static readonly Dictionary<ShopwareOrderDeliveryStateMachine, char> dictOrderDeliveryStateMachine
        = new Dictionary<ShopwareOrderDeliveryStateMachine, char>();

    public static IReadOnlyDictionary<
        ShopwareOrderDeliveryStateMachine, char> DictOrderDeliveryStateMachine
    { get { return dictOrderDeliveryStateMachine; } }

    /// <summary>
    /// Maps the twelve real transaction states to codes. _Invalid, _Start_State and _Final_State
    /// are left out.
    /// </summary>
    private static readonly Dictionary<ShopwareOrderTransactionStateMachine, char> dictOrderTransactionStateMachine
        = new Dictionary<ShopwareOrderTransactionStateMachine, char>();

    public static IReadOnlyDictionary<
        ShopwareOrderTransactionStateMachine, char>
        DictOrderTransactionStateMachine
    { get { return dictOrderTransactionStateMachine; } }

    /// <summary>
    /// Tables for the order machine, keyed by state name strings and by pairs of states. This
    /// class's static constructor runs when the class is first used, separately from the outer
    /// class's constructor.
    /// </summary>
    public class ShopwareOrderState2
    {
        /// <summary>
        /// State name to order state. The default comparer is ordinal and case-sensitive, so "Open"
        /// or "done" find no entry.
        /// </summary>
        public static readonly Dictionary<string, ShopwareOrderStateMachine> DictTnSms
            = new Dictionary<string, ShopwareOrderStateMachine>();

        /// <summary>
        /// Turns a (from state, to state) pair into the transition that makes that move. For
        /// example, (Open, In_Progress) gives process. A pair not listed, such as (Open, Done), has
        /// no key, meaning there is no single transition for that move.
        /// </summary>
        public static readonly
            Dictionary<(ShopwareOrderStateMachine sms, ShopwareOrderStateMachine tnSms), ShopwareOrderStateTransition>
                DictOsm2Ost
                    = new Dictionary<(ShopwareOrderStateMachine sms, ShopwareOrderStateMachine tnSms),
                        ShopwareOrderStateTransition>();

        static ShopwareOrderState2()
        {
            DictTnSms.Add("open", ShopwareOrderStateMachine.Open);
            DictTnSms.Add("in_progress", ShopwareOrderStateMachine.In_Progress);
            DictTnSms.Add("cancelled", ShopwareOrderStateMachine.Cancelled);
            // The name "completed" is the one mapped to Done; the string "done" has no entry here.
            DictTnSms.Add("completed", ShopwareOrderStateMachine.Done);

            DictOsm2Ost.Add((ShopwareOrderStateMachine.Open, ShopwareOrderStateMachine.In_Progress),
                ShopwareOrderStateTransition.process);
            DictOsm2Ost.Add((ShopwareOrderStateMachine.Open, ShopwareOrderStateMachine.Cancelled),
                ShopwareOrderStateTransition.cancel);
            DictOsm2Ost.Add((ShopwareOrderStateMachine.In_Progress, ShopwareOrderStateMachine.Done),
                ShopwareOrderStateTransition.complete);
            DictOsm2Ost.Add((ShopwareOrderStateMachine.In_Progress, ShopwareOrderStateMachine.Cancelled),
                ShopwareOrderStateTransition.cancel);
            // Both Cancelled and Done lead back to Open through reopen. So reopen, like cancel, is
            // the value of two different pairs, and this table cannot be inverted one-to-one.
            DictOsm2Ost.Add((ShopwareOrderStateMachine.Cancelled, ShopwareOrderStateMachine.Open),
                ShopwareOrderStateTransition.reopen);
            DictOsm2Ost.Add((ShopwareOrderStateMachine.Done, ShopwareOrderStateMachine.Open),
                ShopwareOrderStateTransition.reopen);
            return;
        }
    }

    /// <summary>
    /// Delivery counterpart of ShopwareOrderState2: state names and state pairs for the delivery
    /// machine, filled in its own static constructor.
    /// </summary>
    public class ShopwareOrderDeliveryState2
    {
        /// <summary>
        /// Delivery state name to state, case-sensitive. Each name matches the lowercase form of
        /// its enum member.
        /// </summary>
        public static readonly Dictionary<string, ShopwareOrderDeliveryStateMachine> DictTnSms
            = new Dictionary<string, ShopwareOrderDeliveryStateMachine>();

        /// <summary>
        /// Turns a (from state, to state) delivery pair into its transition. For example,
        /// (Shipped_partially, Returned) gives retour, and (Returned, Shipped) has no entry.
        /// </summary>
        public static readonly
            Dictionary<(ShopwareOrderDeliveryStateMachine sms, ShopwareOrderDeliveryStateMachine tnSms),
                ShopwareOrderDeliveryStateTransition> DictOdsm2Odst
                    = new Dictionary<(ShopwareOrderDeliveryStateMachine sms, ShopwareOrderDeliveryStateMachine tnSms),
                        ShopwareOrderDeliveryStateTransition>();

        /// <summary>
        /// Each pair may be added only once. Adding a duplicate key would throw here and make the
        /// nested class unusable.
        /// </summary>
        static ShopwareOrderDeliveryState2()
        {
            DictTnSms.Add("open", ShopwareOrderDeliveryStateMachine.Open);
            DictTnSms.Add("shipped", ShopwareOrderDeliveryStateMachine.Shipped);
            DictTnSms.Add("shipped_partially", ShopwareOrderDeliveryStateMachine.Shipped_partially);
            DictTnSms.Add("returned_partially", ShopwareOrderDeliveryStateMachine.Returned_partially);
            DictTnSms.Add("returned", ShopwareOrderDeliveryStateMachine.Returned);
            DictTnSms.Add("cancelled", ShopwareOrderDeliveryStateMachine.Cancelled);

            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Open, ShopwareOrderDeliveryStateMachine.Shipped),
                ShopwareOrderDeliveryStateTransition.ship);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Open, ShopwareOrderDeliveryStateMachine.Shipped_partially),
                ShopwareOrderDeliveryStateTransition.ship_partially);

            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Open, ShopwareOrderDeliveryStateMachine.Cancelled),
                ShopwareOrderDeliveryStateTransition.cancel);

            // Every non-Open state has a pair back to Open with reopen, so a delivery can always
            // be reset to Open.
            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Shipped, ShopwareOrderDeliveryStateMachine.Open),
                ShopwareOrderDeliveryStateTransition.reopen);

            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Shipped, ShopwareOrderDeliveryStateMachine.Returned),
                ShopwareOrderDeliveryStateTransition.retour);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Shipped, ShopwareOrderDeliveryStateMachine.Returned_partially),
                ShopwareOrderDeliveryStateTransition.retour_partially);

            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Shipped, ShopwareOrderDeliveryStateMachine.Cancelled),
                ShopwareOrderDeliveryStateTransition.cancel);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Shipped_partially, ShopwareOrderDeliveryStateMachine.Open),
                ShopwareOrderDeliveryStateTransition.reopen);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Shipped_partially, ShopwareOrderDeliveryStateMachine.Shipped),
                ShopwareOrderDeliveryStateTransition.ship);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Shipped_partially, ShopwareOrderDeliveryStateMachine.Returned),
                ShopwareOrderDeliveryStateTransition.retour);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Shipped_partially, ShopwareOrderDeliveryStateMachine.Returned_partially),
                ShopwareOrderDeliveryStateTransition.retour_partially);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Shipped_partially, ShopwareOrderDeliveryStateMachine.Cancelled),
                ShopwareOrderDeliveryStateTransition.cancel);

            // Returned has only one way out, reopen to Open. Returned_partially can also move on
            // to Returned.
            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Returned, ShopwareOrderDeliveryStateMachine.Open),
                ShopwareOrderDeliveryStateTransition.reopen);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Returned_partially, ShopwareOrderDeliveryStateMachine.Open),
                ShopwareOrderDeliveryStateTransition.reopen);

            DictOdsm2Odst.Add(
                (ShopwareOrderDeliveryStateMachine.Returned_partially, ShopwareOrderDeliveryStateMachine.Returned),
                ShopwareOrderDeliveryStateTransition.retour);

            DictOdsm2Odst.Add((ShopwareOrderDeliveryStateMachine.Cancelled, ShopwareOrderDeliveryStateMachine.Open),
                ShopwareOrderDeliveryStateTransition.reopen);
            return;
        }
    }

    /// <summary>
    /// Default numbering starts at zero, so open = 0 and an unset ShopwareOrderStateTransition
    /// reads as open.
    /// </summary>
    public enum ShopwareOrderStateTransition
    {
        open,
        cancel,
        reopen,
        process,
        complete
    }

    /// <summary>
    /// Delivery transitions; retour and retour_partially lead to Returned and Returned_partially
    /// through DictOdstOdsm.
    /// </summary>
    public enum ShopwareOrderDeliveryStateTransition
    {
        open,
        reopen,
        ship,
        ship_partially,
        cancel,
        retour,
        retour_partially
    }

    /// <summary>
    /// Members are numbered 0 to 6 in the order listed. No table in this class uses this enum as a
    /// key or a value.
    /// </summary>
    public enum ShopwareOrderReturnItemStateTransition
    {
        open,
        shipped,
        shipped_partially,
        return_requested,
        returned,
        returned_partially,
        cancelled
    }

    /// <summary>
    /// Numbered 0 to 3; this enum is not used as a key or a value by any table in this class.
    /// </summary>
    public enum ShopwareOrderReturnStateTransition
    {
        open,
        cancelled,
        in_progress,
        done
    }

    /// <summary>
    /// Real states sit between two marker members: Open = 2, In_Progress = 3, Cancelled = 4, Done =
    /// 5, and _Final_State = 6. None of the markers appears in any table.
    /// </summary>
    public enum ShopwareOrderStateMachine
    {
        /// <summary>
        /// Set to 0 explicitly, so default(ShopwareOrderStateMachine) and any unset field read as
        /// _Invalid rather than as a real state.
        /// </summary>
        _Invalid = 0,
        _Start_State,
        Open,
        In_Progress,
        Cancelled,
        Done,
        _Final_State
    }

    public enum ShopwareOrderDeliveryStateMachine
    {
        _Invalid = 0,
        _Start_State,
        Open,
        Shipped,
        Shipped_partially,
        Cancelled,
        Returned,
        Returned_partially,
        _Final_State
    }

    /// <summary>
    /// Real transaction states run from Open = 2 to Refunded_partially = 13, with _Final_State =
    /// 14.
    /// </summary>
    public enum ShopwareOrderTransactionStateMachine
    {
        _Invalid = 0,
        _Start_State,
        Open,
        Paid,
        Paid_partially,
        In_Progress,
        Reminded,
        Cancelled,
        Authorized,
        Unconfirmed,
        Failed,
        Chargeback,
        Refunded,
        Refunded_partially,
        _Final_State
    }

    /// <summary>
    /// Transaction transitions, numbered 0 to 9. No table in this class refers to them.
    /// </summary>
    public enum ShopwareOrderTransactionTransition
    {
        open,
        fail,
        authorize,
        refund_partially,
        refund,
        do_pay,
        paid,
        paid_partially,
        remind,
        cancel
    }

    /// <summary>
    /// Runs once, before the first use of any static member of the outer class. Static field
    /// initializers run first, so every dictionary already exists here. A duplicate key in any Add
    /// throws, and the type then fails to initialize.
    /// </summary>
    static ShopwareStateMachineState()
    {
        dictOrderStateMachine.Add(ShopwareOrderStateMachine.Open, OrderStateMachine_Open);
        dictOrderStateMachine.Add(ShopwareOrderStateMachine.Done, OrderStateMachine_Done);
        dictOrderStateMachine.Add(ShopwareOrderStateMachine.Cancelled, OrderStateMachine_Cancelled);
        dictOrderStateMachine.Add(ShopwareOrderStateMachine.In_Progress, OrderStateMachine_In_Progress);
        // Must come after the four Adds above: the reverse table copies whatever
        // dictOrderStateMachine holds at this point.
        foreach (var item in dictOrderStateMachine)
        {
            DictOrderStateMachineRev.Add(item.Value, item.Key);
        }

        // The delivery codes get no reverse table, so a code is turned back into a delivery state
        // only by searching the values.
        dictOrderDeliveryStateMachine.Add(ShopwareOrderDeliveryStateMachine.Open,
            OrderDeliveryStateMachine_Open);
        dictOrderDeliveryStateMachine.Add(ShopwareOrderDeliveryStateMachine.Cancelled,
            OrderDeliveryStateMachine_Canceled);
        dictOrderDeliveryStateMachine.Add(ShopwareOrderDeliveryStateMachine.Returned,
            OrderDeliveryStateMachine_Returned);
        dictOrderDeliveryStateMachine.Add(ShopwareOrderDeliveryStateMachine.Returned_partially,
            OrderDeliveryStateMachine_Returned_partially);
        dictOrderDeliveryStateMachine.Add(ShopwareOrderDeliveryStateMachine.Shipped,
            OrderDeliveryStateMachine_Shipped);
        dictOrderDeliveryStateMachine.Add(ShopwareOrderDeliveryStateMachine.Shipped_partially,
            OrderDeliveryStateMachine_Shipped_partially);
        // All twelve transaction states receive a code, but no flow table or transition-to-state
        // table is built for transactions.
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Authorized,
            OrderTransactionStateMachine_Authorized);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Cancelled,
            OrderTransactionStateMachine_Cancelled);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Chargeback,
            OrderTransactionStateMachine_Chargeback);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Failed,
            OrderTransactionStateMachine_Failed);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.In_Progress,
            OrderTransactionStateMachine_In_Progress);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Open,
            OrderTransactionStateMachine_Open);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Paid,
            OrderTransactionStateMachine_Paid);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Paid_partially,
            OrderTransactionStateMachine_Paid_partially);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Refunded,
            OrderTransactionStateMachine_Refunded);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Refunded_partially,
            OrderTransactionStateMachine_Refunded_partially);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Reminded,
            OrderTransactionStateMachine_Reminded);
        dictOrderTransactionStateMachine.Add(ShopwareOrderTransactionStateMachine.Unconfirmed,
            OrderTransactionStateMachine_Unconfirmed);

        // open and reopen get the same successors, because both leave the order in Open. This
        // matches DictOrderStateFlow2[Open], which lists the same two transitions.
        dictOrderStateFlow.Add(ShopwareOrderStateTransition.open,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.cancel,
                ShopwareOrderStateTransition.process
            });
        dictOrderStateFlow.Add(ShopwareOrderStateTransition.reopen,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.cancel,
                ShopwareOrderStateTransition.process
            });
        dictOrderStateFlow.Add(ShopwareOrderStateTransition.process,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.cancel,
                ShopwareOrderStateTransition.complete
            });
        dictOrderStateFlow.Add(ShopwareOrderStateTransition.complete,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.reopen
            });
        dictOrderStateFlow.Add(ShopwareOrderStateTransition.cancel,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.reopen
            });

        // Same rules as dictOrderStateFlow, but keyed by state. For example, Done allows only
        // reopen, and reopen leads through DictOstOsm back to Open.
        DictOrderStateFlow2.Add(ShopwareOrderStateMachine.Open,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.process,
                ShopwareOrderStateTransition.cancel
            });
        DictOrderStateFlow2.Add(ShopwareOrderStateMachine.In_Progress,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.complete,
                ShopwareOrderStateTransition.cancel
            });
        DictOrderStateFlow2.Add(ShopwareOrderStateMachine.Cancelled,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.reopen
            });
        DictOrderStateFlow2.Add(ShopwareOrderStateMachine.Done,
            new List<ShopwareOrderStateTransition>()
            {
                ShopwareOrderStateTransition.reopen
            });

        // Five entries, one per transition. Trace: from In_Progress, DictOrderStateFlow2 allows
        // complete, and this table turns complete into Done.
        DictOstOsm.Add(ShopwareOrderStateTransition.open, ShopwareOrderStateMachine.Open);
        DictOstOsm.Add(ShopwareOrderStateTransition.reopen, ShopwareOrderStateMachine.Open);
        DictOstOsm.Add(ShopwareOrderStateTransition.process, ShopwareOrderStateMachine.In_Progress);
        DictOstOsm.Add(ShopwareOrderStateTransition.cancel, ShopwareOrderStateMachine.Cancelled);
        DictOstOsm.Add(ShopwareOrderStateTransition.complete, ShopwareOrderStateMachine.Done);

        // ship_partially and retour_partially lead to the partial states, not to Shipped or
        // Returned.
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.open, ShopwareOrderDeliveryStateMachine.Open);
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.reopen, ShopwareOrderDeliveryStateMachine.Open);
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.ship, ShopwareOrderDeliveryStateMachine.Shipped);
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.ship_partially,
            ShopwareOrderDeliveryStateMachine.Shipped_partially);
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.retour, ShopwareOrderDeliveryStateMachine.Returned);
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.retour_partially,
            ShopwareOrderDeliveryStateMachine.Returned_partially);
        DictOdstOdsm.Add(ShopwareOrderDeliveryStateTransition.cancel,
            ShopwareOrderDeliveryStateMachine.Cancelled);

        // open and reopen share the same successor list, ship or cancel, because both leave the
        // delivery in Open.
        dictOrderDeliveryFlow.Add(ShopwareOrderDeliveryStateTransition.open,
            new List<ShopwareOrderDeliveryStateTransition>()
            {
                ShopwareOrderDeliveryStateTransition.ship,
                ShopwareOrderDeliveryStateTransition.cancel
            });
        dictOrderDeliveryFlow.Add(ShopwareOrderDeliveryStateTransition.reopen,
            new List<ShopwareOrderDeliveryStateTransition>()
            {
                ShopwareOrderDeliveryStateTransition.ship,
                ShopwareOrderDeliveryStateTransition.cancel
            });
        dictOrderDeliveryFlow.Add(ShopwareOrderDeliveryStateTransition.ship,
            new List<ShopwareOrderDeliveryStateTransition>()
            {
                ShopwareOrderDeliveryStateTransition.cancel,
                ShopwareOrderDeliveryStateTransition.retour
            });
        // The list after retour includes retour itself, so a second retour is allowed from this
        // table.
        dictOrderDeliveryFlow.Add(ShopwareOrderDeliveryStateTransition.retour,
            new List<ShopwareOrderDeliveryStateTransition>()
            {
                ShopwareOrderDeliveryStateTransition.cancel,
                ShopwareOrderDeliveryStateTransition.retour
            });
    }

    /// <summary>
    /// Bit 12, that is 4096. It does not overlap the 256 of the next constant, so the two can be
    /// combined and tested separately.
    /// </summary>
    public const int Regelabweichung_OrderDeliveryStateTransition = 1 << 12;

    public const int Regelabweichung_OrderStateTransition = 1 << 8;

    /// <summary>
    /// Both bits set: 4096 | 256 = 4352. A value that has both flags equals this constant exactly.
    /// </summary>
    public const int Regelabweichung_OrderTransactionTransition = Regelabweichung_OrderDeliveryStateTransition | Regelabweichung_OrderStateTransition;
}
