using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Planung
{
    /// <summary>
    /// Kosten und Preise der Kalkulation.
    /// </summary>
    public sealed class Kostenobjekt
    {
        private decimal kostenTPLohn;          // Summe Einzelkosten fix aller Vorgänge selbst
        private decimal kostenTPMasch;         // Summe Gemeinkosten fix aller Vorgänge selbst
        private decimal kostenTS;              // Summe Rüstkosten aller Vorgänge selbst
        private decimal kostenFix;             // Summe fixer Kosten aller Vorgänge selbst
        private decimal ekp;                   // EKP aus dem Kalkulationsschema

        private decimal selbstkosten;          // Selbstkosten , intern berechnet
        private decimal verkaufspreis;         // Verkaufspreis, intern berechnet
        private decimal typFaktor;             // aus dem auslösendem Artikel
        private decimal kalkFaktor;            // aus dem auslösendem Artikel

        // Sonstige Variablen
        public bool Modified = false;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public Kostenobjekt()
        {
        }

        /// <summary>
        /// Getter/Setter for fixed costs.
        /// </summary>
        public decimal KostenFix
        {
            get
            {
                return this.kostenFix;
            }
            set
            {
                this.kostenFix = value;
            }
        }


        /// <summary>
        /// Getter/Setter for set up costs.
        /// </summary>
        public decimal KostenTS
        {
            get
            {
                return this.kostenTS;
            }
            set
            {
                this.kostenTS = value;
            }
        }

        /// <summary>
        /// Getter/Setter for work power costs.
        /// </summary>
        public decimal KostenTWP
        {
            get
            {
                return this.kostenTPLohn;
            }
            set
            {
                this.kostenTPLohn = value;
            }
        }


        /// <summary>
        /// Getter/Setter for machine costs.
        /// </summary>
        public decimal KostenTMP
        {
            get
            {
                return this.kostenTPMasch;
            }
            set
            {
                this.kostenTPMasch = value;
            }
        }

        /// <summary>
        /// Getter/Setter for calculation-factor.
        /// </summary>
        public decimal TypFaktor
        {
            get
            {
                return this.typFaktor;
            }
            set
            {
                this.typFaktor = value;
            }
        }

        /// <summary>
        /// Getter/Setter for calculation-factor.
        /// </summary>
        public decimal KalkFaktor
        {
            get
            {
                return this.kalkFaktor;
            }
            set
            {
                this.kalkFaktor = value;
            }
        }

        /// <summary>
        /// Getter/Setter for selfcosts.
        /// </summary>
        public decimal Selbstkosten
        {
            get
            {
                return this.selbstkosten;
            }
            set
            {
                this.selbstkosten = value;
            }
        }

        /// <summary>
        /// Getter/Setter for sales-price.
        /// </summary>
        public decimal Verkaufspreis
        {
            get
            {
                return this.verkaufspreis;
            }
            set
            {
                this.verkaufspreis = value;
            }
        }

        /// <summary>
        /// Getter/Setter for EKP.
        /// </summary>
        public decimal EKP
        {
            get
            {
                return this.ekp;
            }
            set
            {
                this.ekp = value;
            }
        }

        /// <summary>
        /// Operator + zur Addition zweier Kostenobjekt-Instanzen.
        /// </summary>
        public static Kostenobjekt operator +(Kostenobjekt k1, Kostenobjekt k2)
        {
            // If either operand is null the result is an all-zero object rather than the other
            // operand.
            Kostenobjekt result = new Kostenobjekt();

            if (k1 != null && k2 != null)
            {
                // Only the base costs are summed; Selbstkosten, Verkaufspreis, TypFaktor,
                // KalkFaktor and Modified stay at their defaults.
                result.KostenFix = k1.KostenFix + k2.KostenFix;
                result.KostenTS = k1.KostenTS + k2.KostenTS;
                result.KostenTWP = k1.KostenTWP + k2.KostenTWP;
                result.KostenTMP = k1.KostenTMP + k2.KostenTMP;
                result.EKP = k1.EKP + k2.EKP;
            }

            return result;
        }

        /// <summary>
        /// Operator > zum Vergleich zweier Kostenobjekt-Instanzen.
        /// </summary>
        public static bool operator >(Kostenobjekt k1, Kostenobjekt k2)
        {
            decimal k2Kosten = 0.0m;

            if (k1 != null && k2 != null)
            {
                // Comparison uses fixed, labour and machine costs only; setup costs and EKP are
                // ignored. Example: 10 + 5 + 5 = 20 is greater than 8 + 6 + 4 = 18.
                decimal k1Kosten = k1.KostenFix + k1.KostenTWP + k1.KostenTMP;
                k2Kosten = k2.KostenFix + k2.KostenTWP + k2.KostenTMP;

                if (k1Kosten > k2Kosten)
                    return true;
                else
                    return false;
            }

            // A null on either side makes both > and < return false.
            return false;
        }

        /// <summary>
        /// Operator &lt; zum Vergleich zweier Kostenobjekt-Instanzen.
        /// </summary>
        public static bool operator <(Kostenobjekt k1, Kostenobjekt k2)
        {
            decimal k2Kosten = 0.0m;

            if (k1 != null && k2 != null)
            {
                decimal k1Kosten = k1.KostenFix + k1.KostenTWP + k1.KostenTMP;
                k2Kosten = k2.KostenFix + k2.KostenTWP + k2.KostenTMP;

                if (k1Kosten < k2Kosten)
                    return true;
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Copies from the argument, not from this instance; Modified is not copied and stays
        /// false.
        /// </summary>
        public Kostenobjekt Copy(Kostenobjekt oldValue)
        {
            return new Kostenobjekt()
            {
                KalkFaktor = oldValue.KalkFaktor,
                EKP = oldValue.EKP,
                KostenFix = oldValue.KostenFix,
                KostenTS = oldValue.KostenTS,
                KostenTWP = oldValue.KostenTWP,
                KostenTMP = oldValue.KostenTMP,
                Selbstkosten = oldValue.Selbstkosten,
                TypFaktor = oldValue.TypFaktor,
                Verkaufspreis = oldValue.Verkaufspreis
            };
        }
    }
}
