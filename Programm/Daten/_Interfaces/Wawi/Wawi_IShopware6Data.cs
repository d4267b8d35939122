/*
 * Interfaces for Shopware 6 order data. The order, delivery and transaction state records share
 * one shape: a state-machine value, UTC and local timestamps, a char code and Init. IShopware6Data
 * bundles them with deletion and database-send flags plus Serialize to a string. IShopware holds a
 * Shopware ID, a UTC timestamp and JSON text.
 */
using System;
using static Shopware_6.Data.Singular.ShopwareStateMachineState;

namespace Daten._Interfaces.Wawi
{
    public interface IOrderDeliveryStateData
    {
        ShopwareOrderDeliveryStateMachine State { get; set; }
        /// <summary>
        /// Only the UTC time is settable; the local time is read-only here.
        /// </summary>
        DateTime TimestampLocal { get; }
        DateTime TimestampUtc { get; set; }
        char CState { get; set; }

        void Init();

    }

    public interface IOrderStateData
    {
        ShopwareOrderStateMachine State { get; set; }
        DateTime TimestampLocal { get; }
        DateTime TimestampUtc { get; set; }
        char CState { get; set; }

        void Init();

    }

    public interface IOrderTransactionStateData
    {
        ShopwareOrderTransactionStateMachine State { get; set; }
        DateTime TimestampLocal { get; }
        DateTime TimestampUtc { get; set; }
        char CState { get; set; }

        void Init();

    }

    public interface IShopware
    {
        Guid? ShopwareId { get; set; }
        DateTime? ShopwareTsUTC { get; set; }
        String ShopwareJson { get; set; }
    }

    public interface IShopware6Data
    {
        IOrderStateData Order_State { get; set; }
        IOrderDeliveryStateData Order_DeliveryState { get; set; }
        IOrderTransactionStateData Order_TransactionState { get; set; }
        Boolean Deleted { get; set; }

        Boolean SendState2Db { get; set; }

        void Init();
        String Serialize();
    }

}
