/*
 * Static formulas for a resource hourly rate, computed in two variants: kalkulatorisch from
 * replacement cost and bilanziell from acquisition cost. Setup and processing hours per year are
 * summed into a usage time. That usage time divides each yearly fixed cost (depreciation,
 * interest, maintenance, room, other) into a per-hour share. The shares are summed, the per-hour
 * variable cost of setup or processing (energy plus other) is added, and dividing by 60 gives the
 * minute rate. Negative inputs raise ArgumentException with translated messages, and a zero cost
 * or period makes depreciation and interest return 0. The class holds no state.
 */
using System;

using CallaTia;
using CallaTia.Basis;

using WindowsControlLibrary.Globalization;

namespace PPS.Ressourcen.Ressourcenstundensatzrechnung
{
    public class RessourcenstundensatzrechnungFormeln
    {
        private static bool HatAbu
        {
            get { return Lizenzen.GetLicenseCount(LizenzTyp.PPS_Abu_Base) > 0; }
        }

        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private RessourcenstundensatzrechnungFormeln()
        {
        }

        #region Kalkulation

        /// <summary>
        /// Setup hours per year, e.g. 220 days × 1.5 h = 330. Zero is allowed; the day count is
        /// checked before the hours.
        /// </summary>
        public static decimal GetRüstzeit(decimal laufzeitTageProJahr, decimal rüststundenProTag)
        {
            if (laufzeitTageProJahr < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            if (rüststundenProTag < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            return laufzeitTageProJahr * rüststundenProTag;
        }

        /// <summary>
        /// Processing hours per year, e.g. 220 days × 6 h = 1320.
        /// </summary>
        public static decimal GetBearbeitungszeit(decimal laufzeitTageProJahr, decimal bearbeitungsstundenProTag)
        {
            if (laufzeitTageProJahr < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            if (bearbeitungsstundenProTag < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            return laufzeitTageProJahr * bearbeitungsstundenProTag;
        }

        /// <summary>
        /// Zero is rejected here because every per-hour share below divides by this value. Example:
        /// 330 + 1320 = 1650 usage hours per year.
        /// </summary>
        public static decimal GetNutzungszeit(decimal rüstzeit, decimal bearbeitungszeit)
        {
            decimal summe = rüstzeit + bearbeitungszeit;
            if (summe == 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte etwas in die Felder der Rüstzeit oder in die Felder der Bearbeitungszeit ein."));
            }
            return summe;
        }

        /// <summary>
        /// Straight-line depreciation per usage hour. The checks run in order: zero cost returns 0
        /// before the scrap value is checked, and a zero period returns 0 after it. Example:
        /// (100000 − 10000) / 9 years = 10000 per year, / 1650 ≈ 6.06 per hour.
        /// </summary>
        public static decimal GetAbschreibungKalkulatorisch(decimal wiederbeschaffungskosten, decimal schrottwert, int nutzungsdauerKalkulatorisch, decimal nutzungszeit)
        {
            if (wiederbeschaffungskosten == 0)
            {
                return 0;
            }
            if (wiederbeschaffungskosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte Wiederbeschaffungskosten im positiven Bereich ein."));
            }

            if (schrottwert > wiederbeschaffungskosten)
            {
                throw new ArgumentException(Sprachtools.Translate("Ihr Schrottwert ist höher als Ihre Wiederbeschaffungskosten."));
            }
            if (schrottwert < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen Schrottwert im positiven Bereich ein."));
            }

            if (nutzungsdauerKalkulatorisch == 0)
            {
                return 0;
            }
            if (nutzungsdauerKalkulatorisch < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte die kalkulatorische Nutzungsdauer im positiven Bereich ein."));
            }

            // Decimal division, so a usage time of 0 would throw DivideByZeroException;
            // GetNutzungszeit never returns 0.
            decimal result = ((wiederbeschaffungskosten - schrottwert) / nutzungsdauerKalkulatorisch) / nutzungszeit;
            return result;
        }

        /// <summary>
        /// Yearly interest on half the replacement cost, with the rate in percent, spread over
        /// usage hours. Example: 0.5 × 100000 × 6 / 100 = 3000, / 1650 ≈ 1.82. A zero rate gives 0.
        /// </summary>
        public static decimal GetZinskostenKalkulatorisch(decimal wiederbeschaffungskosten, decimal zinssatz, decimal nutzungszeit)
        {
            if (wiederbeschaffungskosten == 0)
            {
                return 0;
            }
            if (wiederbeschaffungskosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte Wiederbeschaffungskosten im positiven Bereich ein."));
            }

            if (zinssatz < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen Zinssatz im positiven Bereich ein."));
            }
            return (0.5m * wiederbeschaffungskosten * zinssatz / 100) / nutzungszeit;
        }

        /// <summary>
        /// Example: 3300 per year / 1650 hours = 2 per hour; no zero shortcut, so the division
        /// always runs.
        /// </summary>
        public static decimal GetInstandhaltungskosten(decimal instandhaltungskostenProJahr, decimal nutzungszeit)
        {
            if (instandhaltungskostenProJahr < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte Instandhaltungskosten im positiven Bereich ein."));
            }
            return instandhaltungskostenProJahr / nutzungszeit;
        }

        /// <summary>
        /// The rate is multiplied by 12 to get a yearly room cost. Example: 20 m² × 8 × 12 = 1920,
        /// / 1650 ≈ 1.16 per hour.
        /// </summary>
        public static decimal GetRaumkosten(decimal flächenbedarf, decimal raumkostensatz, decimal nutzungszeit)
        {
            if (flächenbedarf < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen Flächenbedarf im positiven Bereich ein."));
            }
            if (raumkostensatz < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte den Raumkostensatz im positiven Bereich ein."));
            }
            return (flächenbedarf * raumkostensatz * 12) / nutzungszeit;
        }

        /// <summary>
        /// Yearly other fixed costs per usage hour, e.g. 825 / 1650 = 0.5.
        /// </summary>
        public static decimal GetSonstigeKostenFixeKosten(decimal sonstigeKostenProJahrFixeKosten, decimal nutzungszeit)
        {
            if (sonstigeKostenProJahrFixeKosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte sonstige Kosten im positiven Bereich ein."));
            }
            return sonstigeKostenProJahrFixeKosten / nutzungszeit;
        }

        /// <summary>
        /// Adds the five per-hour fixed shares without further checks. Example: 6.06 + 1.82 + 2 +
        /// 1.16 + 0.5 = 11.54.
        /// </summary>
        public static decimal GetSummeKalkulatorisch(decimal abschreibungKalkulatorisch, decimal zinskostenKalkulatorisch,
            decimal instandhaltungskosten, decimal raumkosten, decimal sonstigeKostenFixeKosten)
        {
            return abschreibungKalkulatorisch + zinskostenKalkulatorisch + instandhaltungskosten + raumkosten + sonstigeKostenFixeKosten;
        }

        #endregion

        #region Bilanzen

        /// <summary>
        /// Remaining balance-sheet years: the period minus the years elapsed since acquisition,
        /// floored at 0. An acquisition year after the current year gives the full period. Example:
        /// period 8 with the current year 3 after acquisition gives 5, and 8 or more elapsed years
        /// give 0.
        /// </summary>
        public static int GetRestnutzungsdauer(int nutzungsdauerBilanziell, int aktuellesJahr, int anschaffungsjahr)
        {
            if (nutzungsdauerBilanziell == 0)
            {
                return 0;
            }
            if (nutzungsdauerBilanziell < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte die bilanzielle Nutzungsdauer im positiven Bereich ein."));
            }

            if (anschaffungsjahr > aktuellesJahr)
            {
                return nutzungsdauerBilanziell;
            }

            if (aktuellesJahr - anschaffungsjahr > nutzungsdauerBilanziell)
            {
                return 0;
            }
            return nutzungsdauerBilanziell - (aktuellesJahr - anschaffungsjahr);
        }

        /// <summary>
        /// The period is checked before the cost, so a zero period returns 0 even for a negative
        /// cost. Example: 82500 / 10 years = 8250, / 1650 = 5 per hour.
        /// </summary>
        public static decimal GetAbschreibungBilanziell(decimal anschaffungskosten, decimal nutzungsdauerBilanziell, decimal nutzungszeit)
        {
            if (nutzungsdauerBilanziell == 0)
            {
                return 0;
            }
            if (nutzungsdauerBilanziell < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte die bilanzielle Nutzungsdauer im positiven Bereich ein."));
            }

            if (anschaffungskosten == 0)
            {
                return 0;
            }
            if (anschaffungskosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte Anschaffungskosten im positiven Bereich ein."));
            }

            return (anschaffungskosten / nutzungsdauerBilanziell) / nutzungszeit;
        }

        /// <summary>
        /// Same interest formula as the kalkulatorisch variant, but on acquisition cost. Example:
        /// 0.5 × 82500 × 6 / 100 = 2475, / 1650 = 1.5.
        /// </summary>
        public static decimal GetZinskostenBilanziell(decimal anschaffungskosten, decimal zinssatz, decimal nutzungszeit)
        {
            if (anschaffungskosten == 0)
            {
                return 0;
            }
            if (anschaffungskosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte Anschaffungskosten im positiven Bereich ein."));
            }
            if (zinssatz < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen Zinssatz im positiven Bereich ein."));
            }

            return (0.5m * anschaffungskosten * zinssatz / 100) / nutzungszeit;
        }

        /// <summary>
        /// Same summation as GetSummeKalkulatorisch, with the balance-sheet depreciation and
        /// interest in place of the kalkulatorisch values.
        /// </summary>
        public static decimal GetSummeBilanziell(decimal abschreibungBilanziell, decimal zinskostenBilanziell,
            decimal raumkosten,
            decimal instandhaltungskosten, decimal sonstigeKostenFixeKosten)
        {
            return abschreibungBilanziell + zinskostenBilanziell + raumkosten + instandhaltungskosten + sonstigeKostenFixeKosten;
        }

        #endregion

        #region Energie und sonstige Kosten bei Rüstzeit / Bearbeitungszeit

        /// <summary>
        /// Per-hour consumption times the price per kilowatt hour, e.g. 12 × 0.25 = 3 per setup
        /// hour.
        /// </summary>
        public static decimal GetEnergiekostenRüstzeit(decimal stromverbrauchRüstzeit, decimal stromkosten)
        {
            if (stromverbrauchRüstzeit < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }
            if (stromkosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            return stromverbrauchRüstzeit * stromkosten;
        }

        public static decimal GetEnergiekostenBearbeitungszeit(decimal stromverbrauchBearbeitungszeit, decimal stromkosten)
        {
            if (stromverbrauchBearbeitungszeit < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }
            if (stromkosten < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            return stromverbrauchBearbeitungszeit * stromkosten;
        }

        /// <summary>
        /// Only the other costs are checked here, since the energy value was already checked in
        /// GetEnergiekostenRüstzeit. Example: 3 + 1.5 = 4.5 per setup hour.
        /// </summary>
        public static decimal GetVariableKostenRüstzeit(decimal energiekostenRüstzeit, decimal sonstigeKostenRüstzeit)
        {
            if (sonstigeKostenRüstzeit < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }

            return energiekostenRüstzeit + sonstigeKostenRüstzeit;
        }

        public static decimal GetVariableKostenBearbeitungszeit(decimal energiekostenBearbeitungszeit, decimal sonstigeKostenBearbeitungszeit)
        {
            if (sonstigeKostenBearbeitungszeit < 0)
            {
                throw new ArgumentException(Sprachtools.Translate("Tragen Sie bitte einen positiven Wert ein."));
            }
            return energiekostenBearbeitungszeit + sonstigeKostenBearbeitungszeit;
        }

        #endregion

        #region Ressourcenstundensatz

        /// <summary>
        /// The same fixed-cost sum feeds both the setup and processing rates; only the variable
        /// part differs. Example: 11.54 + 4.5 = 16.04 per setup hour.
        /// </summary>
        public static decimal GetRessourcenstundensatzRüstzeitKalkulatorisch(decimal summeKalkulatorisch, decimal variableKostenRüstzeit)
        {
            return summeKalkulatorisch + variableKostenRüstzeit;
        }

        public static decimal GetRessourcenstundensatzRüstzeitBilanziell(decimal summeBilanziell, decimal variableKostenRüstzeit)
        {
            return summeBilanziell + variableKostenRüstzeit;
        }

        public static decimal GetRessourcenstundensatzBearbeitungszeitKalkulatorisch(decimal summeKalkulatorisch, decimal variableKostenBearbeitungszeit)
        {
            return summeKalkulatorisch + variableKostenBearbeitungszeit;
        }

        public static decimal GetRessourcenstundensatzBearbeitungszeitBilanziell(decimal summeBilanziell, decimal variableKostenBearbeitungszeit)
        {
            return summeBilanziell + variableKostenBearbeitungszeit;
        }

        #endregion

        #region Ressourcenminutensatz

        /// <summary>
        /// Converts the hourly rate to a per-minute rate, e.g. 16.04 / 60 ≈ 0.267.
        /// </summary>
        public static decimal GetRessourcenminutensatzRüstzeitKalkulatorisch(decimal ressourcenstundensatzRüstzeitKalkulatorisch)
        {
            return ressourcenstundensatzRüstzeitKalkulatorisch / 60;
        }

        public static decimal GetRessourcenminutensatzRüstzeitBilanziell(decimal ressourcenstundensatzRüstzeitBilanziell)
        {
            return ressourcenstundensatzRüstzeitBilanziell / 60;
        }

        public static decimal GetRessourcenminutensatzBearbeitungszeitKalkulatorisch(decimal ressourcenstundensatzBearbeitungszeitKalkulatorisch)
        {
            return ressourcenstundensatzBearbeitungszeitKalkulatorisch / 60;
        }

        public static decimal GetRessourcenminutensatzBearbeitungszeitBilanziell(decimal ressourcenstundensatzBearbeitungszeitBilanziell)
        {
            return ressourcenstundensatzBearbeitungszeitBilanziell / 60;
        }

        #endregion
    }
}
