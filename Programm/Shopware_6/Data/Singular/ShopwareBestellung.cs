using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Class for Order.
    /// </summary>
    public class ShopwareBestellung: Timestamps_CU, IObjectLoaderSupport, IObjectLoaderPostSupport
    {
        /// <summary>
        /// Class Name for internal/simple Uses. (Reflection, etc.)
        /// </summary>
        [JsonIgnore]
        public const string className = "ShopwareBestellung";
        /// <summary>
        /// The Clean API Alias.
        /// </summary>
        public const string StaticApiAlias = "order";
        /// <summary>
        /// The Key Alias, if different as the Clean API Alias, we must switch it!
        /// e.g.: "country_state" as StaticKeyAlias & "country-state" as StaticApiAlias
        /// </summary>
        public const string StaticKeyAlias = "order";
        /// <summary>
        /// The ID/Oid of this Item.
        /// </summary>
        public const string StaticOid = "orderId";

        /// <summary>
        /// Order Cache Mode.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => ShopwareBestellungen.CacheMode;

        /// <summary>
        /// API-Alias...
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// URL-Ausdruck...
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        /// <summary>
        /// Customer as Obj.
        /// </summary>
        [JsonIgnore]
        public ShopwareKunde? Kunde
        {
            // Every read calls ShopwareKunde.Laden again; nothing is kept in a field here, so any
            // caching is up to that loader.
            get
            {
                // Without an orderCustomer block in the loaded JSON there is no customer id to
                // look up, so null is returned.
                if (Bestellung_Kunde is not null)
                    return ShopwareKunde.Laden(Bestellung_Kunde.KundeId);
                else return null;
            }
        }

        /// <summary>
        /// Order Number.
        /// </summary>
        [JsonProperty("orderNumber")]
        public string Bestellnummer = "";

        /// <summary>
        /// Ordered Date.
        /// </summary>
        [JsonProperty("orderDateTime")]
        public DateTime Bestellt;

        /// <summary>
        /// Order Customer.
        /// </summary>
        [JsonProperty("orderCustomer")]
        public ShopwareOrderCustomer? Bestellung_Kunde;

        /// <summary>
        /// Order Addresses.
        /// </summary>
        [JsonIgnore]
        private ShopwareUniversalAdresse[]? bestellungsAdressen;

        /// <summary>
        /// Standard Billing Adress of the Customer.
        /// </summary>
        [JsonProperty("billingAddress")]
        public ShopwareUniversalAdresse StandardRechnungsAdresse = new ShopwareUniversalAdresse();

        /// <summary>
        /// Deliveries of this Bill.
        /// </summary>
        [JsonProperty("deliveries")]
        public ShopwareLieferdaten[] Lieferungen_Daten = Array.Empty<ShopwareLieferdaten>();

        /// <summary>
        /// Order Items.
        /// </summary>
        [JsonProperty("lineItems")]
        public ShopwareBestellposition[] Bestellpositionen = Array.Empty<ShopwareBestellposition>();

        /// <summary>
        /// Order Delivery Object.
        /// </summary>
        [JsonIgnore]
        private ShopwareOrderDelivery? orderDeliveryObj;

        /// <summary>
        /// Order Transaction Object.
        /// </summary>
        [JsonProperty("lineItems")]
        [JsonIgnore]
        private ShopwareOrderTransaction? orderTransactionObj;

        /// <summary>
        /// All Prices of the Order.
        /// </summary>
        [JsonProperty("price")]
        public ShopwarePreis? Preis;

        /// <summary>
        /// Primary order Delivery ID.
        /// </summary>
        [JsonProperty("primaryOrderDeliveryId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? PrimaryOrderDeliveryId; // OrderDelivery.StateMachineState.ShopwareOrderDeliveryStateTransition = SetOrderDeliveryState

        /// <summary>
        /// Primary order Transaction ID.
        /// </summary>
        [JsonProperty("primaryOrderTransactionId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? PrimaryOrderTransactionId; // ShopwareOrderTransactionTransition = SetOrderTransactionState

        /// <summary>
        /// Order State as Plain Guid.
        /// </summary>
        [JsonProperty("stateId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateId; // ShopwareStateMachineStateObj State und SetOrderState

        /// <summary>
        /// Detailed Order State Object.
        /// </summary>
        [JsonIgnore]
        public ShopwareStateMachineStateObj? StateMachineStateObj => Cacher<ShopwareStateMachineStateObj>.GetCachedValue(StateId);

        /// <summary>
        /// Billing Address as Plain Guid.
        /// </summary>
        [JsonProperty("billingAddressId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid RechnungsAdresseId;

        /// <summary>
        /// Billing Address Version as Plain Guid.
        /// </summary>
        [JsonProperty("billingAddressVersionId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid RechnungsAdresseVersionId;

        /// <summary>
        /// Rule IDs for Payment etc.
        /// </summary>
        [JsonProperty("ruleIds")]
        public List<Guid>? RegelIds;

        /// <summary>
        /// Order Currency ID as Plain Guid.
        /// </summary>
        [JsonProperty("currencyId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid WährungId;

        /// <summary>
        /// Shipping Costs Object.
        /// </summary>
        [JsonProperty("shippingCosts")]
        public ShopwareVersandkosten? Versandkosten;

        /// <summary>
        /// Total Price of the Bill.
        /// </summary>
        [JsonProperty("amountTotal")]
        public decimal GesamtPreis;

        /// <summary>
        /// Total Net Price of the Bill.
        /// </summary>
        [JsonProperty("amountNet")]
        public decimal GesamtPreisNetto;

        /// <summary>
        /// Might be the Tax Status.
        /// </summary>
        [JsonProperty("taxStatus")]
        public string TaxStatus = "";

        /// <summary>
        /// Currency Factor of the Bill.
        /// </summary>
        [JsonProperty("currencyFactor")]
        public decimal UmrechnungsFaktor_Währung;

        /// <summary>
        /// Currency Object representation of the Currency Id.
        /// </summary>
        [JsonIgnore]
        public ShopwareWährung Währung => ShopwareWährung.Laden(WährungId);

        /// <summary>
        /// Customers Default Shipping Address as Object. (Incl. Cache using.)
        /// </summary>
        public ShopwareUniversalAdresse StandardLieferadresse
        {
            // The result is kept in stdLieferadresse, so the lookup, and any HTTP load of the
            // order addresses, happens at most once per instance. A failed lookup throws and
            // leaves the field null, so the next read tries again.
            get
            {
                // Only create once (field memory)...
                if (this.stdLieferadresse == null)
                {
                    // Init...
                    if (this.Lieferungen_Daten.Length < 1)
                        throw new ArgumentException(MethodNameHelper.CallerMemberName(className, nameof(StandardLieferadresse)), "Lieferungen_Daten ist leer.");

                    // Take First Item...
                    ShopwareLieferdaten ld = this.Lieferungen_Daten[0];
                    // Only the first delivery is used. If its address id equals the billing
                    // address id, the already deserialized billing address is reused and no
                    // request is sent.
                    ShopwareUniversalAdresse lwa_Rechnung = this.StandardRechnungsAdresse;

                    // If, it's the Same as Sending Address, Save Time...
                    if (lwa_Rechnung.Id == ld.LieferadresseId)
                        this.stdLieferadresse = lwa_Rechnung;
                    else // Load Addresses...
                    {
                        // The order addresses are fetched once and shared with later reads through
                        // bestellungsAdressen.
                        ShopwareUniversalAdresse[] addrs = this.bestellungsAdressen ?? ladeBestellungsAdressen();

                        if (addrs == null || addrs.Length < 0)
                            throw new ArgumentException(MethodNameHelper.CallerMemberName(className, nameof(StandardLieferadresse)), "Keine LS-Adresse gefunden!");

                        // If, we only need Rechnungsadresse...
                        var adr = addrs.FirstOrDefault(x => x.Id == ld.LieferadresseId);
                        // An address with the default Guid counts as not found, so a matching
                        // entry with an empty Id also leads to the exception below.
                        if (adr != null && adr.Id != default)
                            this.stdLieferadresse = adr;
                        else // If, we got nothing.
                            throw new ArgumentException(MethodNameHelper.CallerMemberName(className, nameof(StandardLieferadresse)), "Keine LS-Adresse gefunden!");
                    }
                }

                // Return Address...
                return this.stdLieferadresse ?? new ShopwareUniversalAdresse();
            }
        }

        /// <summary>
        /// Version of <see cref="StandardLieferadresse"/> in Backing Field.
        /// </summary>
        [JsonIgnore]
        private ShopwareUniversalAdresse? stdLieferadresse;

        /// <summary>
        /// Standard Transport Type.
        /// </summary>
        [JsonIgnore]
        public ShopwareVersandart? StandardVersandart => this.Lieferungen_Daten.Length > 0 ? this.Lieferungen_Daten[0].Versandart : null;

        /// <summary>
        /// Determine whether Delivery Address is the same as the Invoice Address.
        /// </summary>
        [JsonIgnore]
        public bool Rechnungsadresse_gleich_Lieferadresse
        {
            // This reads StandardLieferadresse, so it can throw when there are no deliveries or
            // the delivery address cannot be found. It can also trigger the address request.
            get => StandardRechnungsAdresse.Id == StandardLieferadresse.Id;
        }

        /// <summary>
        /// More Details about Payment.
        /// </summary>
        [JsonIgnore]
        public List<ShopwareRegel> Payments = new List<ShopwareRegel>();

        /// <summary>
        /// OrderDelivery Object.
        /// </summary>
        [JsonIgnore]
        public ShopwareOrderDelivery? OrderDeliveryObj => orderDeliveryObj ??= ShopwareOrderDelivery.Laden(PrimaryOrderDeliveryId);

        /// <summary>
        /// Determine what Order Transaction Object. (Payment Data etc.)
        /// </summary>
        [JsonIgnore]
        public ShopwareOrderTransaction OrderTransactionObj => orderTransactionObj ??= ShopwareOrderTransaction.Laden(PrimaryOrderTransactionId);

        /// <summary>
        /// Post Loading Action: Zahlungsbedingungen aktualisieren.
        /// </summary>
        [JsonIgnore]
        public PostLoading OnPostLoading => new PostLoading(ZahlungsbedingungenAktualisieren);

        /// <summary>
        /// Ladet die Bestellungsadressen.
        /// </summary>
        /// <returns>Die Bestellungsadressen.</returns>
        private ShopwareUniversalAdresse[] ladeBestellungsAdressen()
        {
            // Loads only while the field is still null. An empty array that has already been
            // stored is kept and never reloaded.
            if (this.bestellungsAdressen == null)
            {
                // The filter is the order id as a hex string under "orderId", so only addresses
                // that belong to this order are returned.
                string filter = JsonEqualsFilter.CreateFilterString(StaticOid, GuidHelper.ToHexString(this.Id));
                this.bestellungsAdressen = ShopwareUniversalAdresse.GetBestellungsAdressen(filter);
            }

            // The caller needs a non-null array, but it can be empty.
            return this.bestellungsAdressen;
        }

        /// <summary>
        /// This Endpoint does not support deletion, so we return "always" False.
        /// </summary>
        /// <returns>Alway False.</returns>
        public override bool Löschen() => false;

        /// <summary>
        /// Update Order Delivery State Machine State Object.
        /// </summary>
        /// <param name="State">New State.</param>
        /// <returns>Updated Object.</returns>
        public ShopwareStateMachineStateX? SetOrderDeliveryState(ShopwareStateMachineState.ShopwareOrderDeliveryStateTransition State)
        {
            // Without a primary delivery id there is nothing to address. Null is returned before
            // any request is sent, the same result as a failed call.
            if (!this.PrimaryOrderDeliveryId.HasValue)
                return null;

            // Call StateMachine with new StateTransition...
            HttpHelper.GetHttpResponseMessage_and_Object<ShopwareStateMachineStateX>(HttpHelper.CreateHttpRequestMessage(
                HttpRequest.POST,
                "_action/order_delivery/" + $"{GuidHelper.ToHexString(this.PrimaryOrderDeliveryId.Value)}/state/{State}",
                "",
                out HttpRequestMessage requestMessage),
                requestMessage,
                out ShopwareStateMachineStateX? stateObj,
                out string ret,
                out HttpStatusCode hsc,
                true);

            // If, we did something wrong
            if (hsc != HttpStatusCode.OK)
                return null;

            // Return StateObject
            return stateObj;
        }

        /// <summary>
        /// Update Order State Machine State Object.
        /// </summary>
        /// <param name="State">New State.</param>
        /// <returns>Updated Object.</returns>
        public ShopwareStateMachineStateX? SetOrderState(ShopwareStateMachineState.ShopwareOrderStateTransition State)
        {
            // Call StateMachine with new StateTransition...
            HttpHelper.GetHttpResponseMessage_and_Object<ShopwareStateMachineStateX>(HttpHelper.CreateHttpRequestMessage(
                HttpRequest.POST,
                $"_action/{StaticApiAlias}/{GuidHelper.ToHexString(this.Id)}/state/{State}",
                "",
                out HttpRequestMessage requestMessage),
                requestMessage,
                out ShopwareStateMachineStateX? stateObj,
                out string ret,
                out HttpStatusCode hsc,
                true);

            // If, we did something wrong
            if (hsc != HttpStatusCode.OK)
                return null;

            // Return StateObject
            return stateObj;
        }

        /// <summary>
        /// Update Order Transaction State Machine State Object.
        /// </summary>
        /// <param name="State">New State.</param>
        /// <returns>Updated Object.</returns>
        public ShopwareStateMachineStateX? SetOrderTransactionState(ShopwareStateMachineState.ShopwareOrderTransactionTransition State)
        {
            // Without a primary transaction id, null is returned without contacting the server. A
            // caller cannot tell this apart from a rejected transition.
            if (!this.PrimaryOrderTransactionId.HasValue)
                return null;

            // Call StateMachine with new StateTransition...
            HttpHelper.GetHttpResponseMessage_and_Object<ShopwareStateMachineStateX>(HttpHelper.CreateHttpRequestMessage(
                HttpRequest.POST,
                "_action/order_transaction/" + $"{GuidHelper.ToHexString(this.PrimaryOrderTransactionId.Value)}/state/{State}",
                "",
                out HttpRequestMessage requestMessage),
                requestMessage,
                out ShopwareStateMachineStateX? stateObj,
                out string ret,
                out HttpStatusCode hsc,
                true);

            // If, we did something wrong
            if (hsc != HttpStatusCode.OK)
                return null;

            // Return StateObject
            return stateObj;
        }

        /// <summary>
        /// Override because Shopware says "NO!".
        /// </summary>
        /// <returns>Immer False.</returns>
        public override bool Speichern() => false;

        /// <summary>
        /// Nothing allowed here.
        /// </summary>
        /// <returns></returns>
        protected override bool Speichern_Modifizieren() => false;

        /// <summary>
        /// Nothing allowed here.
        /// </summary>
        /// <returns></returns>
        protected override bool Speichern_Neu() => false;

        /// <summary>
        /// Zahlungsbedingungen aktualisieren.
        /// </summary>
        /// <returns>Enthalten: Ja/Nein.</returns>
        public bool ZahlungsbedingungenAktualisieren()
        {
            // Each call appends to Payments without clearing it first, so repeated calls add the
            // same rules again. A null or empty rule list returns false and leaves Payments as it
            // is.
            if (this.RegelIds != null && this.RegelIds.Count > 0)
            {
                foreach (Guid rguid in this.RegelIds)
                {
                    // One cached load per rule id. An id that cannot be loaded gives null and is
                    // skipped.
                    ShopwareRegel? regel = ShopwareRegel.Laden(rguid);

                    // Only rules whose Bereiche flags include Payment are kept. Rules for other
                    // areas are ignored.
                    if (regel != null)
                        if (regel.Bereiche.HasFlag(ShopwareRegel.ShopwareModulTyp.Payment))
                            this.Payments.Add(regel);
                }

                // True if Payments holds at least one entry. This includes entries left over from
                // an earlier call.
                return this.Payments.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Get an Order...
        /// </summary>
        /// <param name="ID">Order-ID</param>
        /// <returns>Order or Null.</returns>
        public static ShopwareBestellung? GetOrder(Guid ID) => Shopware_6.Base.AdminApi_Loader.Load<ShopwareBestellung>(ID);
    }
}
