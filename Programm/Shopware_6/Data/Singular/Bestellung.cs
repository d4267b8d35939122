/*
 * Represents an order read from the Shopware admin API. JSON properties fill the fields, and
 * related records such as customer, state, currency, primary delivery, primary transaction and
 * delivery address are fetched on demand through their own loaders.
 * ZahlungsbedingungenAktualisieren is exposed as the OnPostLoading hook and collects the order's
 * payment rules into Payments. The default delivery address comes from the first delivery entry:
 * it reuses the billing address when the ids match, and otherwise queries all addresses of this
 * order by orderId. Changes go out only as state transitions posted to the _action endpoints; save
 * and delete return false without a request.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Plural;
using Shopware_6.Data.Shopware;
using Shopware_6.Enums;
using Shopware_6.IO;
using Shopware_6.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;
using Shopware_6.Data.Shopware.ExtensionMethods;
using Shopware_6.Data.Interfaces;
using static Shopware_6.Data.Singular.Regel.ModulTyp;

namespace Shopware_6.Data.Singular
{
    public class Bestellung : Timestamps_CU, IObjectLoaderSupport, IObjectLoaderPostSupport
    {
        [JsonIgnore]
        private UniversalAdresse[] bestellungsAdressen;
        [JsonIgnore]
        private UniversalAdresse stdLieferadresse;
        [JsonProperty("orderDateTime")]
        public DateTime Bestellt;
        [JsonProperty("orderCustomer")]
        public OrderCustomer Bestellung_Kunde;
        [JsonProperty("lineItems"), JsonIgnore]
        private OrderTransaction orderTransactionObj;
        [JsonIgnore]
        private OrderDelivery orderDeliveryObj;
        /// <summary>
        /// Initialized so that StandardLieferadresse can compare ids on a fresh object before any
        /// JSON fills it.
        /// </summary>
        [JsonProperty("billingAddress")]
        public UniversalAdresse StandardRechnungsAdresse = new UniversalAdresse();
        /// <summary>
        /// Starts as an empty array so the Length checks in StandardLieferadresse and
        /// StandardVersandart work on a fresh object.
        /// </summary>
        [JsonProperty("deliveries")]
        public Lieferdaten[] Lieferungen_Daten = System.Array.Empty<Lieferdaten>();
        [JsonProperty("price")]
        public Preis Preis;
        /// <summary>
        /// Null when the order has no primary delivery; SetOrderDeliveryState then returns null
        /// without sending a request.
        /// </summary>
        [JsonProperty("primaryOrderDeliveryId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? PrimaryOrderDeliveryId;
        [JsonProperty("primaryOrderTransactionId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? PrimaryOrderTransactionId;
        [JsonProperty("billingAddressId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid RechnungsAdresseId;
        [JsonProperty("billingAddressVersionId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid RechnungsAdresseVersionId;
        /// <summary>
        /// Read by ZahlungsbedingungenAktualisieren; null or empty leaves Payments unchanged.
        /// </summary>
        [JsonProperty("ruleIds")]
        public List<Guid> RegelIds;
        [JsonProperty("stateId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateId;
        [JsonProperty("currencyId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid WährungId;
        [JsonProperty("shippingCosts")]
        public Versandkosten Versandkosten;
        #region vormals in Preis
        /// <summary>
        /// Totals and the currency factor are top-level order fields in the JSON, not parts of
        /// Preis.
        /// </summary>
        [JsonProperty("amountTotal")]
        public decimal GesamtPreis;
        [JsonProperty("amountNet")]
        public decimal GesamtPreisNetto;
        [JsonProperty("currencyFactor")]
        public decimal UmrechnungsFaktor_Währung;
        #endregion

        public Bestellposition[] Bestellpositionen = System.Array.Empty<Bestellposition>();
        [JsonIgnore]
        public const string className = "Bestellung";
        /// <summary>
        /// Bestellnummer
        /// </summary>
        [JsonProperty("orderNumber")]
        public string Bestellnummer = "";
        [JsonProperty("taxStatus")]
        public string TaxStatus = "";
        [JsonIgnore]
        public Kunde_Sw Kunde => Bestellung_Kunde is null ? null : Kunde_Sw.Laden(Bestellung_Kunde.KundeId, true);

        [JsonIgnore]
        public StateMachineStateObj StateMachineStateObj => Cacher<StateMachineStateObj>.GetCachedValue(StateId, false);

        [JsonIgnore]
        public OrderDelivery OrderDeliveryObj => orderDeliveryObj ?? (orderDeliveryObj = OrderDelivery.Laden(PrimaryOrderDeliveryId));

        [JsonIgnore]
        public OrderTransaction OrderTransactionObj => orderTransactionObj ?? (orderTransactionObj = OrderTransaction.Laden(PrimaryOrderTransactionId));

        [JsonIgnore]
        public Währung_Sw Währung => Währung_Sw.Laden(WährungId);

        [JsonIgnore]
        public override CacheMode Cache => Bestellungen.CacheMode;

        [JsonIgnore]
        public Interfaces.PostLoading OnPostLoading => ZahlungsbedingungenAktualisieren;

        public const string StaticApiAlias = "order";
        public const string StaticKeyAlias = "order";
        /// <summary>
        /// Field name used in ladeBestellungsAdressen to filter addresses down to this order.
        /// </summary>
        public const string StaticOid = "orderId";

        public UniversalAdresse StandardLieferadresse
        {
            get
            {
                // Resolved once and kept in stdLieferadresse, so later reads skip both the lookup
                // and any request.
                if (stdLieferadresse == null)
                {
                    Lieferdaten[] lda = Lieferungen_Daten;
                    if(lda.Length == 0)
                        throw new ArgumentException(MethodNameHelper.CallerMemberName(className, nameof(StandardLieferadresse)), $"{nameof(Lieferungen_Daten)} ist leer.");///Es gibt immer ein Array mit min. einem Eintrag.
                    // Only the first delivery entry decides the default delivery address.
                    Lieferdaten ld = lda[0];
                    UniversalAdresse rgAdr = StandardRechnungsAdresse;
                    // Shortcut: when the delivery points at the billing address, the billing
                    // object is reused and no request is made.
                    if (rgAdr.Id == ld.LieferadresseId)
                    {
                        stdLieferadresse = rgAdr;
                    }
                    else
                    {
                        // Loads all addresses of this order on first need; because the result is
                        // kept in a field, this request runs at most once per object.
                        var bsAdr = bestellungsAdressen ?? ladeBestellungsAdressen();
                        if(bsAdr == null || bsAdr.Length == 0)
                            throw new ArgumentException(MethodNameHelper.CallerMemberName(className, nameof(StandardLieferadresse)), "Keine LS-Adresse gefunden!");///Es gibt immer ein Array mit min. einem Eintrag, welches die LieferungsAdresse enthantalen sollte.
                        // Picks the address whose Id matches the first delivery's LieferadresseId;
                        // no match, or a match with an empty Id, throws the same exception.
                        rgAdr = bsAdr.FirstOrDefault(x => x.Id == ld.LieferadresseId);
                        if(rgAdr == null || rgAdr.Id == Guid.Empty)
                            throw new ArgumentException(MethodNameHelper.CallerMemberName(className, nameof(StandardLieferadresse)), "Keine LS-Adresse gefunden!");
                        stdLieferadresse = rgAdr;
                    }
                }
                return stdLieferadresse ?? new UniversalAdresse();
            }
        }
        [JsonIgnore]
        public Versandart StandardVersandart
        {
            get
            {
                // An empty delivery list gives null here, whereas StandardLieferadresse throws in
                // that case.
                if (Lieferungen_Daten.Length > 0)
                    return Lieferungen_Daten[0].Versandart;
                return null;
            }
        }
        [JsonIgnore]
        public bool Rechnungsadresse_gleich_Lieferadresse {
            // Reading this resolves StandardLieferadresse, so it can trigger an address request
            // and throw the same ArgumentExceptions.
            get => StandardRechnungsAdresse.Id == StandardLieferadresse.Id;
        }

        private UniversalAdresse[] ladeBestellungsAdressen()//Muss von allen Bestellungsadressen in OrderDelivery ausgehen
        { 
            if (bestellungsAdressen == null)
            {
                // Builds an equals filter on orderId with this order's Id written as a hex string.
                var filter = JsonEqualsFilter.CreateFilterString(StaticOid, Id.ToHexString());
                bestellungsAdressen = UniversalAdresse.GetBestellungsAdressen(filter);
                var len = bestellungsAdressen.Length;
            }
            return bestellungsAdressen;
        }
        [JsonIgnore]
        public override string ApiAlias => "order";

        [JsonIgnore]
        public string UrlTerm { get => "order"; }

        /// <inheritdoc cref="Löschen"/>
        public override bool Löschen()
        {
            // Orders are not deleted through this class; the call returns false without a request.
            return false;
        }

        public StateMachineStateX SetOrderDeliveryState(StateMachineState.OrderDeliveryStateTransition State)
        {
            if (!PrimaryOrderDeliveryId.HasValue)
                return null;
            // The transition enum is interpolated by its member name into the URL path, and the
            // POST body is empty.
            var msg = HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, $"_action/order_delivery/{PrimaryOrderDeliveryId.Value.ToHexString()}/state/{State}", "", out HttpRequestMessage hrm);
            HttpHelper.GetHttpResponseMessage_and_Object<StateMachineStateX>(msg, hrm, out StateMachineStateX rückgabe, out string rückgabeJson, out HttpStatusCode httpStatus);
            // Any status other than 200 OK yields null, even if a response object was parsed.
            if (httpStatus == HttpStatusCode.OK)
                return rückgabe;
            return null;
        }
        public StateMachineStateX SetOrderState(StateMachineState.OrderStateTransition State)
        {
            // Uses the order's own Id, so unlike the delivery and transaction variants there is no
            // precondition to check.
            var msg = HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, $"_action/{ApiAlias}/{Id.ToHexString()}/state/{State}", "", out HttpRequestMessage hrm);
            HttpHelper.GetHttpResponseMessage_and_Object<StateMachineStateX>(msg, hrm, out StateMachineStateX rückgabe, out string rückgabeJson, out HttpStatusCode httpStatus);
            if (httpStatus == HttpStatusCode.OK)
                return rückgabe;
            return null;
        }
        public StateMachineStateX SetOrderTransactionState(StateMachineState.OrderTransactionTransition State)
        {
            if (!PrimaryOrderTransactionId.HasValue)
                return null;
            var msg = HttpHelper.CreateHttpRequestMessage(HttpRequest.POST, $"_action/order_transaction/{PrimaryOrderTransactionId.Value.ToHexString()}/state/{State}", "", out HttpRequestMessage hrm);
            HttpHelper.GetHttpResponseMessage_and_Object<StateMachineStateX>(msg, hrm, out StateMachineStateX rückgabe, out string rückgabeJson, out HttpStatusCode httpStatus);
            if (httpStatus == HttpStatusCode.OK)
                return rückgabe;
            return null;
        }
        /// <inheritdoc cref="Speichern"/>
        public override bool Speichern() => false;
        /// <inheritdoc cref="Speichern_Modifizieren"/>
        protected override bool Speichern_Modifizieren() { return false; }
        /// <inheritdoc cref="Speichern_Neu"/>
        protected override bool Speichern_Neu() { return false; }
        /// <summary>
        /// Appends matching rules to Payments without clearing it first, so each call adds them
        /// again. Returns true only when Payments holds at least one rule afterwards, and that
        /// count includes rules added by earlier calls.
        /// </summary>
        public bool ZahlungsbedingungenAktualisieren()
        {
            if(RegelIds?.Count > 0)
            {
                foreach(var item in RegelIds)
                {
                    // Rules that load as null are skipped; only rules whose Bereiche include the
                    // Payment flag are kept.
                    var regel = Regel.Laden(item, true);
                    if (regel != null && regel.Bereiche.HasFlag(Payment))
                        Payments.Add(regel);
                }
                if(Payments.Count > 0)
                    return true;
            }
            return false;
        }

        [JsonIgnore]
        public List<Regel> Payments = new List<Regel>();
        public static Bestellung GetOrder(Guid ID) => AdminApi_Loader.Load<Bestellung>(ID);
    }
}
