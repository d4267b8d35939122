/*
 * Derives target quantities for production from a technology's lot size, the quantity to produce
 * and the quantity each step needs. The WertEinheit variants return null when an input is missing,
 * and the decimal variants throw. The decimal variants scale by two ratios, add a fixed amount and
 * round to whole units. Scrap is added as an absolute amount converted to the working unit and as
 * a percentage. ArbeitsgangSollMehrMengeBerechnen returns the scrap fraction actually contained
 * after rounding through its ref parameter.
 */
using System;
using PPS;
using PPS.Enumerations;
using PPS.Fertigungsaufträge;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace PPS.Planung.Technologien
{
	public abstract class MengenVerrechner
	{
        /// <summary>
		/// Berechnet eine origin SollMenge
		/// </summary>
		/// <returns></returns>
		public static WertEinheit OriginSollMengeBerechnen(WertEinheit TechLosgröße,
																WertEinheit MengeTechnologie,
																WertEinheit AGBenötigteMenge)
		{
			// Example: lot size 10, quantity 25 gives a factor of 2.5; a step needing 4 kg then
			// gets 10 kg. The result keeps the unit of AGBenötigteMenge.
			WertEinheit SollMenge = null; 
			WertEinheit Faktor = null;
			if (TechLosgröße != null && MengeTechnologie != null && AGBenötigteMenge != null)
			{
				Faktor = MengeTechnologie / TechLosgröße;
				SollMenge = AGBenötigteMenge * Faktor.Wert;
			}
			return SollMenge;
		}

		/// <summary>
		/// Berechnet eine origin SollMenge für einen Arbeitsgang
		/// </summary>
		/// <returns></returns>
		public static decimal OriginalArbeitsgangSollMengeBerechnen(WertEinheit TechLosgröße,
																WertEinheit MengeTechnologie,
                                                                WertEinheit AGBearbeitungsmenge,
                                                                WertEinheit AGBenötigteMenge,
                                                                decimal agMengeFix,
                                                                bool aufrunden)
		{
            if (TechLosgröße != null && MengeTechnologie != null && AGBearbeitungsmenge != null && AGBenötigteMenge != null)
			{
                // Only lot size and production quantity must share a category; the two step
                // quantities are not checked.
                if (TechLosgröße.AktEinheit.Kategorie != MengeTechnologie.AktEinheit.Kategorie)
				{
					throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));
				}

                // Example: quantity 25 over lot size 10 gives 2.5, need 3 over processing quantity
                // 2 gives 1.5, plus fix 1 gives 4.75, which is 5 rounded up and 4 rounded down.
                decimal faktor = WertEinheit.Dividieren(MengeTechnologie, TechLosgröße);
                decimal agFaktor = WertEinheit.Dividieren(AGBenötigteMenge, AGBearbeitungsmenge);

                decimal SollMenge = faktor * agFaktor + agMengeFix;
                // Rounding goes through double; the assignment to SollMenge has no effect beyond
                // the return.
                if (aufrunden)
                    return SollMenge = (decimal)Math.Ceiling((double)SollMenge);
                else
                    return SollMenge = (decimal)Math.Floor((double)SollMenge);
			}
			else
			{
				throw new ApplicationException(Sprachtools.Translate("Eine Werteinheit ist nicht initialisiert!"));
			}
		}

        /// <summary>
        /// Berechnet die Soll Menge aus einer übergebenen Menge und dem im Millilimeter angegebenen Ausschuss
        /// </summary>
        /// <param name="fap"></param>
        /// <param name="TechLosgröße"></param>
        /// <param name="MengeTechnologie"></param>
        /// <param name="AGBenötigteMenge"></param>
        /// <param name="Ausschuss"></param>
        /// <returns></returns>
        public static WertEinheit SollMengeBerechnen(FertigungsauftragPosition fap, WertEinheit TechLosgröße,
                                                                WertEinheit MengeTechnologie,
                                                                WertEinheit AGBenötigteMenge,
                                                                decimal AGSollmenge,
                                                                WertEinheit Ausschuss,
                                                                decimal ausschussQuote,
                                                                decimal ausschussBerechnet)
        {

            WertEinheit SollMenge = null;
            WertEinheit Faktor = null;
            if (fap != null && TechLosgröße != null && MengeTechnologie != null && AGBenötigteMenge != null)
            {
                // Under the restrictive concept the target is the step's target times the
                // position's processing quantity, and scrap is not added.
                if (fap.TechPosition.Arbeitsgang.Fertigungskonzept == Fertigungskonzept.Restriktiv)
                {
                    SollMenge = AGSollmenge * fap.TechPosition.BearbeitungsMenge;
                }
                else
                {
                    // Scales the production quantity by need over lot size, then CalcSollMenge
                    // adds scrap. Ausschuss is not null-checked and must be set on this branch.
                    Faktor = AGBenötigteMenge / TechLosgröße;
                    SollMenge = MengeTechnologie * Faktor.Wert;
                    WertEinheit zuschlag = Ausschuss.Convert(SollMenge.AktEinheit);
                    SollMenge.Wert = CalcSollMenge(fap, SollMenge.Wert, zuschlag.Wert, ausschussQuote, ausschussBerechnet);
                }
            }
            return SollMenge;
        }

        /// <summary>
        /// Berechnet eine brechnete Soll Menge für einen Arbeitsgang
        /// </summary>
        /// <returns></returns>
        public static decimal ArbeitsgangSollMengeBerechnen(WertEinheit TechLosgröße,
                                                                WertEinheit MengeTechnologie,
                                                                WertEinheit AGBearbeitungsmenge,
																WertEinheit AGBenötigteMenge,
                                                                decimal agMengeFix,
                                                                WertEinheit Ausschuss,
                                                                decimal ausschussQuote,
                                                                bool aufrunden)
        {
            if (TechLosgröße != null && MengeTechnologie != null && AGBearbeitungsmenge != null && AGBenötigteMenge != null)
			{
                if (TechLosgröße.AktEinheit.Kategorie != MengeTechnologie.AktEinheit.Kategorie)
				{
					throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));
				}

                // Same computation and rounding as OriginalArbeitsgangSollMengeBerechnen.
                decimal faktor = WertEinheit.Dividieren(MengeTechnologie, TechLosgröße);
                decimal agFaktor = WertEinheit.Dividieren(AGBenötigteMenge, AGBearbeitungsmenge);

                decimal SollMenge = faktor * agFaktor + agMengeFix;

                if (aufrunden)
                    return SollMenge = (decimal)Math.Ceiling((double)SollMenge);
                else
                    return SollMenge = (decimal)Math.Floor((double)SollMenge);
			}
			else
			{
                throw new ApplicationException(Sprachtools.Translate("Eine Werteinheit ist nicht initialisiert!"));
			}
		}

        public static decimal ArbeitsgangSollMehrMengeBerechnen(WertEinheit TechLosgröße,
                                                                WertEinheit MengeTechnologie,
                                                                WertEinheit AGBearbeitungsmenge,
                                                                WertEinheit AGBenötigteMenge,
                                                                decimal agMengeFix,
                                                                WertEinheit Ausschuss,
                                                                decimal ausschussQuote,
                                                                bool aufrunden,
                                                                bool ausschussNachProduktionsmenge,
                                                                ref decimal ausschussquoteBerechnet,
                                                                ref WertEinheit idealSollmenge    //Menge ohne Losgrößenrundung UND Ausschuss
            )
        {
            //hardrounding
            ausschussquoteBerechnet = FMath.TruncateLastDigits(ausschussquoteBerechnet, 16);
            // Truncated before the null checks, so the ref value is changed even when the method
            // throws.
            if (TechLosgröße != null && MengeTechnologie != null && AGBearbeitungsmenge != null && AGBenötigteMenge != null)
            {
                if (TechLosgröße.AktEinheit.Kategorie != MengeTechnologie.AktEinheit.Kategorie)
                {
                    throw new InvalidOperationException(
                        Sprachtools.Translate(
                            "Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));
                }

                decimal faktor = WertEinheit.Dividieren(MengeTechnologie, TechLosgröße);
                decimal agFaktor = WertEinheit.Dividieren(AGBenötigteMenge, AGBearbeitungsmenge);

                // bla is the ideal quantity without scrap or rounding and is handed back as
                // idealSollmenge.
                decimal bla = faktor * agFaktor;
                // The earlier scrap fraction (0..1) is applied by division. A fraction of 1 or
                // more leaves only the absolute scrap.
                decimal SollMenge = ausschussquoteBerechnet < decimal.One ? bla / (decimal.One - ausschussquoteBerechnet) : decimal.Zero; 
                WertEinheit ausschuss = Ausschuss.Convert(AGBenötigteMenge.AktEinheit);
                SollMenge += ausschuss.Wert;
             
                // ausschussQuote is a percentage. Example: ideal 9 with quota 10: after production
                // it is 9 / 0.9 = 10; otherwise 9 * 1.1 = 9.9, rounded up to 10.
                if (ausschussQuote > decimal.Zero)
                {
                    if (ausschussNachProduktionsmenge)
                    {
                        // A quota of exactly 100 skips the division that would divide by zero.
                        if (ausschussQuote != 100)
                        {
                            SollMenge /= (decimal.One - ausschussQuote/100);
                        }
                    }
                    else
                    {
                        SollMenge += SollMenge * ausschussQuote/100;
                    }
                }
                    

                if (aufrunden)
                    SollMenge = (decimal)Math.Ceiling((double)SollMenge);
                else
                    SollMenge = (decimal)Math.Floor((double)SollMenge);

                idealSollmenge = new WertEinheit(bla, AGBenötigteMenge.AktEinheit);
                // Scrap fraction contained in the rounded result, e.g. 1 - 9 / 10 = 0.1. It is fed
                // back as input on the next call.
                ausschussquoteBerechnet = SollMenge > decimal.Zero ? (decimal.One - bla / SollMenge) : decimal.Zero;

                return SollMenge;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Eine Werteinheit ist nicht initialisiert!"));
            }
        }

        public static decimal CalcSollMenge(FertigungsauftragPosition fap, decimal mengeAGSoll, decimal ausschuss, decimal ausschussQuote, decimal berechneterAusschuss)
        {
            // berechneterAusschuss is a fraction and ausschussQuote a percentage. Example: 100 *
            // 1.05 = 105, plus scrap 2 = 107, times 1.1 = 117.7, returned as 118.
            mengeAGSoll = (1.0m + berechneterAusschuss) * mengeAGSoll;
            mengeAGSoll += ausschuss;

            if (ausschussQuote > decimal.Zero)
            {
                mengeAGSoll = (1.0m + ausschussQuote / 100.0m) * mengeAGSoll;
            }
            // Always rounds up, so the target covers fractional scrap.
            return Math.Ceiling(mengeAGSoll);
        }





        /// <summary>
        /// Berechnet eine brechnete Soll Menge für eine fixe Position
        /// </summary>
        /// <returns></returns>
        public static WertEinheit RestMengeBerechnen(   WertEinheit TechLosgröße,
                                                        WertEinheit MengeTechnologie,
                                                        WertEinheit AGBenötigteMenge,
                                                        WertEinheit Ausschuss,
                                                        decimal ausschussQuote)
        {
            WertEinheit SollMenge = null;
            WertEinheit Faktor = null;
            if (TechLosgröße != null && MengeTechnologie != null && AGBenötigteMenge != null)
            {
                // Same scaling as OriginSollMengeBerechnen, after which scrap is subtracted
                // instead of added.
                Faktor = MengeTechnologie / TechLosgröße;
                SollMenge = AGBenötigteMenge * Faktor.Wert;
                WertEinheit zuschlag = Ausschuss.Convert(SollMenge.AktEinheit);
                SollMenge.Wert = CalcRestMenge(SollMenge.Wert, zuschlag.Wert, ausschussQuote);
            }
            return SollMenge;
        }

        public static decimal CalcRestMenge(decimal mengeAGSoll, decimal ausschuss, decimal ausschussQuote)
        {
            // Subtracts the absolute scrap and clamps at zero. Example: 50 - 3 = 47, quota 10
            // gives 42.3, floored to 42.
            if ((mengeAGSoll = mengeAGSoll - ausschuss) < decimal.Zero)
            {
                mengeAGSoll = decimal.Zero;
            }
            if (ausschussQuote > decimal.Zero)
            {
                // The quota reduces the remaining quantity, and the floor rounds the usable amount
                // down.
                mengeAGSoll = (1.0m - ausschussQuote / 100.0m) * mengeAGSoll;
            }
            return Math.Floor(mengeAGSoll);
        }
        
	}
}
