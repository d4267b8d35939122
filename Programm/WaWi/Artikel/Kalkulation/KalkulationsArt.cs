using System;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Artikel.Kalkulation
{
    /// <summary>
    /// Pricing methods for price lists: a margin or markup on cost price, or discounts on price
    /// list 1 or on every price list. IDs are stored, so they must stay stable even though the
    /// declaration order differs.
    /// </summary>
    public class KalkulationsArt : EnumWrapper
    {
        #region Initialisierung    
        public static readonly KalkulationsArt MargeAufEP
            = new KalkulationsArt(1, Sprachtools.Translate("Marge auf Selbstkostenpreis"));

        public static readonly KalkulationsArt AufschlagAufEP
            = new KalkulationsArt(4, Sprachtools.Translate("Aufschlag auf Selbstkostenpreis"));

        public static readonly KalkulationsArt PosRabattAufVK1
            = new KalkulationsArt(5, Sprachtools.Translate("Positionsrabatt auf Preisliste 1"));

        public static readonly KalkulationsArt RabattAufVK1
            = new KalkulationsArt(2, Sprachtools.Translate("Rabatt auf Preisliste 1"));

        public static readonly KalkulationsArt RabattAufVK
            = new KalkulationsArt(3, Sprachtools.Translate("Rabatt auf alle Preislisten"));

        #endregion

        private KalkulationsArt(int id, string bez) : base(id, bez) { }


        #region public Methoden
        /// <summary>
        /// Gibt die Instanz mit der angegebenen Index-ID zurück
        /// </summary>
        /// <param name="val">Index-ID des enums</param>
        /// <returns>Rabattart</returns>
        public static KalkulationsArt GetByID(int val) => (KalkulationsArt)GetByID(typeof(KalkulationsArt), val);


        /// <summary>
        /// Gibt alle Instanzen des Enums zurück
        /// </summary>
        /// <returns>Alle Werte in einem Array</returns>
        public static KalkulationsArt[] GetValues() => (KalkulationsArt[])GetValues(typeof(KalkulationsArt));

        /// <summary>
        /// Berechnet für die angegebene Anzahl an Rabatten anhand der Preise 
        /// </summary>
        /// <param name="basisartikel">Basisartikel dessen Rabatte berechnet werden sollen</param>
        /// <param name="werte">Rabattsätze die auf die Waren angewendet werden</param>
        /// <param name="selbstkostenpreis">Selbstkostenpreis der jeweiligen Variante</param>
        /// <param name="preisliste">Preisliste der jeweiligen Variante</param>
        /// <param name="quelle">Einkaufs- oder Herstellkosten</param>
        /// <returns>Neue Preise</returns>
        public decimal[] Anwenden(Basisartikel basisartikel, decimal[] werte, decimal selbstkostenpreis, decimal[] preisliste, SelbstkostenpreisQuelle quelle)
        {
            // Produces one price per entry in werte. For the VK discount method, preisliste must
            // be at least as long as werte.
            decimal[] result = new decimal[werte.Length];
            decimal multiplikatorFaktor;

            if (quelle == SelbstkostenpreisQuelle.Einkaufspreis)
            {
                // Purchase prices are converted to stock units and scaled by EKMenge. Production
                // costs are converted to PPS units with a factor of 1.
                selbstkostenpreis /= basisartikel.FaktorEkZuLagerZurBerechnung;                    // EK auf Lager-ME umrechnen
                multiplikatorFaktor = basisartikel.EKMenge;
            }
            else if (quelle == SelbstkostenpreisQuelle.Herstellkosten)
            {
                selbstkostenpreis *= basisartikel.FaktorLagerZuPPS;                                // EK auf PPS-ME umrechnen
                multiplikatorFaktor = decimal.One;
            }
            else throw new NotImplementedException(Sprachtools.Translate("SelbstkostenpreisQuelle noch nicht unterstützt: {0}", quelle));


            // Cost price after variant discounts and tax handling. It is computed for every method
            // but only used by the margin and markup branches.
            selbstkostenpreis = basisartikel.DefaultVariante.GetEK(selbstkostenpreis, basisartikel.BruttoNetto); // EK mit var-Rabatten und Steuersatz 

            if (this == RabattAufVK)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    // Each list gets its own discount, e.g. 200 with 10 gives 200 - 20 = 180.
                    result[i] = preisliste[i] - preisliste[i] * werte[i] / 100m;
                }
            }
            else if (this == RabattAufVK1 || this == PosRabattAufVK1)
            {
                for (int i = 0; i < result.Length; i++)

                {
                    // Every result is derived from price list 1, e.g. base 100 with rates {5, 10}
                    // gives {95, 90}.
                    result[i] = preisliste[0] - preisliste[0] * werte[i] / 100m;
                }
            }
            else if (this == MargeAufEP)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    Ertragswerte ret = Ertragswerte.VonMarge(selbstkostenpreis, werte[i], multiplikatorFaktor, basisartikel.VKMenge);
                    result[i] = ret.VK;
                }
            }
            else if (this == AufschlagAufEP)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    Ertragswerte ret = Ertragswerte.VonAufschlag(selbstkostenpreis, werte[i], multiplikatorFaktor, basisartikel.VKMenge);
                    result[i] = ret.VK;
                }
            }
            else throw new NotImplementedException(Sprachtools.Translate("Kalkulationsart nicht unterstützt."));

            // All results are rounded to the configured number of decimal places for unit prices.
            for (int i = 0; i < result.Length; i++)
                result[i] = FMath.Round(result[i], ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS);

            return result;
        }

        /// <summary>
        /// Anwendem der Rabattart auf die angegebenen Werte
        /// </summary>
        /// <param name="basisartikel"><see cref="Basisartikel"/>, für den die Rabatte neu berechnet werden sollen.</param>
        /// <param name="werte">Rabattsätze/Aufschläge</param>
        /// <returns>Die Rabattierten Preise/Aufschläge auf den Einkaufspreis</returns>
        /// <remarks>
        /// Verwendet den Default-EK als Selbstkostenpreis und verwendet die Preislisten im Basisartikel (KEINE(!) Preislisten aus der Datenbank -> für Varianten geändert)
        /// </remarks>
        public decimal[] Anwenden(Basisartikel basisartikel, decimal[] werte)
        {
            // Uses the default variant's purchase price and the in-memory price lists, always
            // treating the cost source as the purchase price.
            return Anwenden(basisartikel, werte, basisartikel.DefaultVariante.EP, basisartikel.DefaultVariante.PreisListe, SelbstkostenpreisQuelle.Einkaufspreis);
        }
        #endregion
    }
}
