/*
 * Holds two string-to-bool tables, one for properties and one for fields; the constructor leaves
 * both empty, so any entries are added by callers.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Shopware_6.Data.Singular
{
    public class ShopwareReflektor2
    {
        public readonly Dictionary<string, bool> dictJsonProp = new Dictionary<string, bool>();
        public readonly Dictionary<string, bool> dictJsonField = new Dictionary<string, bool>();

        public ShopwareReflektor2()
        {
        }
    }
}
