using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Shopware Steuern aus Datenbank auslesen
    /// </summary>
    public class ShopwareSteuern : Cacher<ShopwareSteuer>
    {
        #region Variablen
        /// <summary>
        /// Index from tax rate to tax groups, for example 19 to every group with a 19% rate; it is
        /// filled only by Alle().
        /// </summary>
        private static Dictionary<decimal, List<ShopwareSteuer>> _dictTaxes = [];

        /// <summary>
        /// Cache Mode des Datensatzes vorgeben
        /// </summary>
        public static CacheMode CacheMode;
        /// <summary>
        /// Aktualisierung des Cache Datensatz in Sekunden
        /// </summary>
        public static int CacheRefresh;
        #endregion

        #region Konstruktor
        static ShopwareSteuern()
        {
            CacheMode = CacheMode.Permanent;

            CacheRefresh = 600;
            LadeItemDlgt = dlgt4Laden;

            DictCacheTO.Add(typeof(ShopwareSteuer), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Steuergruppen aus Shopware
        /// </summary>
        /// <returns>Singular.ShopwareSteuer[]</returns>
        public static ShopwareSteuer[] Alle()
        {
            // The index is cleared and rebuilt on each call, so repeated calls do not add the
            // same groups again.
            ShopwareSteuer[] rückgabe= GetAllItems(HttpHelper2<ShopwareSteuer>.AllObjects(ShopwareSteuer.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
            _dictTaxes.Clear();

            foreach (var item in rückgabe)
			{
				// Rates are compared as decimals, so 19 and 19.00 fall under the same key.
				if (!_dictTaxes.TryGetValue(item.Steuersatz,out var v)) 
                {
                    v =
					[
						item
					];

					_dictTaxes.Add(item.Steuersatz, v);
				}
                else
                {
                    v.Add(item);
                }
			}


			return rückgabe;
        }
        #endregion

        #region Implementierung abstrakte Methode
        private static ShopwareSteuer dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareSteuer>(ID);
        }
        #endregion

        #region Public-Methoden 2
        /// <summary>
        /// schaut im Cache nach dem Steuersatz und gibt die passenden Steuergruppen zurück
        /// </summary>
        /// <param name="Tax"></param>
        /// <returns></returns>
        public static ShopwareSteuer[] GetPerTaxesRate(decimal Tax)
        {
            // Returns null, not an empty array, for a rate that is unknown or when Alle() has not
            // run yet.
            if (_dictTaxes.TryGetValue(Tax, out var v)) 
            {
                return v.ToArray();
            }

            return null;
		}
        /// <summary>
        /// schaut in Cache nach Standardsteuer
        /// </summary>
        /// <param name="Tax"></param>
        /// <returns></returns>
		public static ShopwareSteuer GetTaxPerRate(decimal Tax)
		{
			// Gives the first group stored for the rate, in the order in which Alle() added them.
			if (!_dictTaxes.TryGetValue(Tax, out var v)) 
                return null;

			if (v.Count>0)
            {
				return v[0];
			}

			return null;
		}
        #endregion
    }
}
