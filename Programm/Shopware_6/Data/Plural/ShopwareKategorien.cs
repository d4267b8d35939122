using Newtonsoft.Json.Linq;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Shopware_6.Data.Plural
{
    public class ShopwareKategorien
         : Cacher<ShopwareKategorie>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareKategorien()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareKategorie), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Kategorien.
        /// </summary>
        public static ShopwareKategorie[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareKategorie>.AllObjects("category"));
        }

        /// <summary>
        /// Liefert alle Notwendigen Informationen für ein TreeViewControl, wo sich Produkte zuordnen lassen.
        /// Berücksichtigt werden nur Seiten-Kategorien mit Produktzuordnung unterhalb der Wurzelkategorie.
        /// Als Keys werden alle Pfade mit dem Separator getrennt in einem SortedDictionary zurückgegeben. Als Value wird das Objekt an der Stelle zurückgegeben.
        /// </summary>
        /// <param name="WurzelKat">Die Kategorie, unterhalb der gesucht wird.</param>
        /// <param name="DictKategorienIDs">Alle gefundenen Kategorien nach ihrer ID.</param>
        /// <param name="Separator">Trennzeichen zwischen den Pfadteilen.</param>
        public static SortedDictionary<string, ShopwareKategorie> Aufdroeselei(
            ShopwareKategorie WurzelKat,
            out Dictionary<Guid, ShopwareKategorie> DictKategorienIDs,
            char Separator = '/')
        {
            // Keys are sorted ordinally by the SortedDictionary, so parents come before their
            // children, e.g. "A" sorts before "A/B".
            var ret = new SortedDictionary<string, ShopwareKategorie>();
            DictKategorienIDs = new Dictionary<Guid, ShopwareKategorie>();

            // Alle Elemente als Kategorien rausholen, die wirklich welche sind
            // Die anderen Objekte (Elemente vom Typ folder interessieren ja nicht so sehr.)

            var katsBesserBekanntAlsShop
                = Basics.Categories
                            .Where(
                                    x => x.IsPage
                                    && x.ProductAssignmentType == "product"
                                   );

            // Only descendants are matched: their Path begins with the root's own path plus its
            // hex id and a closing "|". A root without a Path is treated as "|".
            var prefix = $"{WurzelKat.Path ?? "|"}{GuidHelper.ToHexString(WurzelKat.Id)}|";
            var startLevel = WurzelKat.Level;

            var seperatorString = Separator.ToString();

            foreach (var ka in katsBesserBekanntAlsShop)
            {
                // The null-safe comparison skips categories that have no Path.
                if (ka.Path?.StartsWith(prefix) == true)    // eine Kat.-ID muss im PathArray enthalten sein. 
                {
                    // Add throws on a duplicate id.
                    DictKategorienIDs.Add(ka.Id, ka);

                    var level_joined_Strings
                        = ka.Breadcrumb
                              .Values<string>()
                              .ToList();

                    // Drops the breadcrumb entries above the root's level, so keys are relative to
                    // the root. Example: with level 2 and the breadcrumb [Shop, Main, Shoes, Men],
                    // the key is "Shoes/Men". This throws if the breadcrumb has fewer entries than
                    // startLevel.
                    level_joined_Strings.RemoveRange(0, startLevel);

                    var key = "";
                    try
                    {
                        key = string.Join(seperatorString,
                                    level_joined_Strings
                                     .Select(bezeichnung => bezeichnung.Trim())
                                     );

                        // Two categories with the same trimmed breadcrumb give the same key, and
                        // Add then throws. The key is traced before the exception is rethrown.
                        ret.Add(key, ka);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Key={key} / Exc.={ex.Message}");
                        throw;
                    }
                }
            }
            return ret;
        }

        public static ShopwareKategorie? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareKategorie>(ID: ID);
        }
    }
}
