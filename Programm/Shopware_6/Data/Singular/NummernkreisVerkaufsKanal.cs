/*
 * Reuses every Nummernkreis field for a number range sales channel and only declares its own
 * alias, key and ID names.
 */
namespace Shopware_6.Data.Singular
{
    public class NummernkreisVerkaufsKanal : Nummernkreis
    {
        public new const string StaticApiAlias = "number-range-sales-channel";
        public new const string StaticKeyAlias = "numberRangeSalesChannels";
        public new const string StaticOid = "numberRangeSalesChannelId";
    }
}
