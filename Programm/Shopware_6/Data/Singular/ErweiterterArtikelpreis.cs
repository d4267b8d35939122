/*
 * Models the price block of a product price: gross and net amounts per currency, optional list and
 * regulation prices nested as the same type, a percentage markup and a flag linking gross to net.
 * Prozente_Hilfsklasse carries the gross/net pair and can derive one side from the other using a
 * tax factor and rounding.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Plural;
using Shopware_6.Data.Singular;
using Shopware_6.Json;
using System;
using System.Data.Common;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Policy;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Shopware;
using System.Windows.Forms;
using System.CodeDom;
using Shopware_API_Base;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Preisinformationen eines Artikels <see cref="Artikelpreis"/>
    /// </summary>
    public class ErweiterterArtikelpreis : Prozente_Hilfsklasse
    {
        [JsonProperty("currencyId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid WährungId;

        /// <summary>
        /// Garantiert zurückkehrende IDs 
        /// </summary>
        /// <returns>Char1 Wohin es gesetzt ist bzw. nicht gesetzt ist. Char2 nichts, Price/Preise (, Listenpreise, Preisstaffeln???)</returns>
        public int Check() => WährungId == System.Guid.Empty ? 1 : ListPrice != null ? ListPrice.Check() * 1000 : RegulationPrice != null ? RegulationPrice.Check() * 2000 : 0;
        /// <summary>
        /// Preisangabe in Listenpreis bezogen auf Brutto bzw. Netto
        /// </summary>
        [JsonProperty("listPrice")]
        public ErweiterterArtikelpreis ListPrice;
        /// <summary>
        /// Defaults to true when the JSON omits linked or the object is created in code.
        /// </summary>
        [JsonProperty("linked")]
        public bool BruttoNettoVerknüpft = true;

        [JsonProperty("percentage")]
        public Prozente_Hilfsklasse ProzentualerAufpreis;

        /// <summary>
        /// Nested price of the same type; Check looks at it only when ListPrice is null.
        /// </summary>
        [JsonProperty("regulationPrice")]
        public ErweiterterArtikelpreis RegulationPrice;
    }

    public class Prozente_Hilfsklasse
    {
        [JsonProperty("gross")]
        public decimal Brutto;

        [JsonProperty("net")]
        public decimal Netto;
        /// <summary>
        /// Derives net by dividing by Tax and rounding to Decimals. For example, 11.90 with the
        /// default 1.19 gives 10.00, and 10.00 gives 8.40 (from 8.4033…). A Tax of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public void SetBrutto_Netto(decimal Brutto, decimal Tax = 1.19M, int Decimals = 2)
        {
            this.Brutto = Brutto;
            Netto = System.Math.Round(Brutto / Tax, Decimals);
        }
        /// <summary>
        /// Multiplies instead of dividing: 8.40 gives 9.996, rounded to 10.00. A
        /// gross-to-net-to-gross round trip therefore need not return the starting gross.
        /// </summary>
        public void SetNetto_Brutto(decimal Netto, decimal Tax = 1.19M, int Decimals = 2)
        {
            this.Netto = Netto;
            Brutto = System.Math.Round(Netto * Tax, Decimals);
        }
    }
}
