/*
 * Holds the times of one work operation (setup, labour and machine piece time, queue and transport
 * time) as WertEinheit values that may be null, plus settings for a net machine time. A time
 * setter stores null or unit-less values as given, and otherwise requires a time unit and a
 * non-negative value. Getters return a new WertEinheit built from value and unit, and the Nullsafe
 * getters turn null into zero. The per-day net ratios are clamped to 0..1 and only count while
 * NettoEnabledTMP is set.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Planung
{
    /// <summary>
    /// Zeiten eines Arbeitsvorgangs (Rüst-, Lohn-, Maschinen-, Warte- und Transportzeit).
    /// </summary>
    public sealed class Zeitobjekt
    {
        /// <summary>
        /// Null means the time is not set. The Nullsafe getters report such a time as zero.
        /// </summary>
        private WertEinheit rüstzeit = null;
        private WertEinheit tpLohn = null;               // Stückzeit Einfachbearbeitung - Lohnarbeit
        private WertEinheit tpMasch = null;              // gibt die Maschinen-Stückzeit im Einfachbetrieb an.
        /// <summary>
        /// Within this class only the copy constructor and the TMP setter write this field, and no
        /// property exposes it.
        /// </summary>
        private WertEinheit tpMaschNetto = null;         // Nur intern wird die Nettozeit TS*x + TMaschN*n fpr die Terminierung verwendet.
        private WertEinheit wartezeit = null;
        private WertEinheit transportzeit = null;
        /// <summary>
        /// Defaults to false, so GetTPmaschNettoRating returns 1 until NettoEnabledTMP is switched
        /// on.
        /// </summary>
        private bool tsMaschNettoEnabled;
        /// <summary>
        /// Default ratios are 0.6667 for weekdays, 0.3333 for Saturdays and 0 for Sundays and
        /// holidays. The Netto*TMP setters replace them with clamped values.
        /// </summary>
        private decimal tsMaschNettoRatioWerktag = 0.6667m;
        private decimal tsMaschNettoRatioSamstag = 0.3333m;
        private decimal tsMaschNettoRatioSonntag = 0.0000m;
        private decimal tsMaschNettoRatioFeiertag = 0.0000m;
        private int faktorLohnTS = 0;

        public Zeitobjekt() 
        {
        }

        /// <summary>
        /// Faktor für die gleichmäßige Verteilung der gebundenen Arbeitszeit
        /// zur Nettodurchlaufzeit; Mögliche Werte zwischen 0 und 100 %
        /// </summary>
        public int FaktorLohnTS
        {
            get
            {
                return this.faktorLohnTS;
            }
            set
            {
                // Values below 0 or above 999 throw an ApplicationException and leave the stored
                // factor unchanged.
                if (value < 0 || value > 999)
                    throw new ApplicationException(Sprachtools.Translate("Der Wert für die Zuweisung der Arbeitskräfte zur Nettodurchlaufzeit muss im Bereich von '0' bis '100' liegen!"));
                else
                    this.faktorLohnTS = value;
            }
        }

        /// <summary>
        /// The netto flags must match first. Because the flags are equal, the four ratios are
        /// compared only when both sides have netto enabled, so differing ratios behind a disabled
        /// flag still count as identical. tpMaschNetto and FaktorLohnTS take no part in the
        /// comparison.
        /// </summary>
        public bool IsIdentical(Zeitobjekt zo)
        {
            if (zo == null)
                return false;

            if (this.tsMaschNettoEnabled != zo.tsMaschNettoEnabled)
                return false;

            if (this.tsMaschNettoEnabled)
            {
                if (this.tsMaschNettoRatioFeiertag != zo.tsMaschNettoRatioFeiertag
                    || this.tsMaschNettoRatioSamstag != zo.tsMaschNettoRatioSamstag
                    || this.tsMaschNettoRatioSonntag != zo.tsMaschNettoRatioSonntag
                    || this.tsMaschNettoRatioWerktag != zo.tsMaschNettoRatioWerktag)
                    return false;
            }

            // Each time matches only if both are null, or if the stored value reports IsIdentical
            // with the other's value, which may itself be null.
            if (this.rüstzeit == null)
            {
                if (zo.rüstzeit != null)
                    return false;
            }
            else if (!this.rüstzeit.IsIdentical(zo.rüstzeit))
                return false;

            if (this.tpLohn == null)
            {
                if (zo.tpLohn != null)
                    return false;
            }
            else if (!this.tpLohn.IsIdentical(zo.tpLohn))
                return false;

            if (this.tpMasch == null)
            {
                if (zo.tpMasch != null)
                    return false;
            }
            else if (!this.tpMasch.IsIdentical(zo.tpMasch))
                return false;

            if (this.wartezeit == null)
            {
                if (zo.wartezeit != null)
                    return false;
            }
            else if (!this.wartezeit.IsIdentical(zo.wartezeit))
                return false;

            // Every earlier check has passed by this point, so the transport time alone decides
            // the result.
            if (this.transportzeit == null)
                return (zo.transportzeit == null);
            else
                return (this.transportzeit.IsIdentical(zo.transportzeit));
        }


        /// <summary>
        /// Copy-Konstruktor.
        /// </summary>
        /// <param name="zo">zu kopierendes Objekt.</param>
        public Zeitobjekt(Zeitobjekt zo)
        {
            // Each non-null time is rebuilt through the WertEinheit copy constructor, so the copy
            // holds no WertEinheit instance of zo, and null times stay null. A null zo throws a
            // NullReferenceException here.
            if (zo.rüstzeit != null)
                this.rüstzeit = new WertEinheit(zo.rüstzeit);
            if (zo.tpLohn != null)
                this.tpLohn = new WertEinheit(zo.tpLohn);
            if (zo.tpMasch != null)
                this.tpMasch = new WertEinheit(zo.tpMasch);
            if (zo.tpMaschNetto != null)
                this.tpMaschNetto = new WertEinheit(zo.tpMaschNetto);
            if (zo.wartezeit != null)
                this.wartezeit = new WertEinheit(zo.wartezeit);
            if (zo.transportzeit != null)
                this.transportzeit = new WertEinheit(zo.transportzeit);
            // The four netto ratios and FaktorLohnTS are copied together with the netto flag.
            this.tsMaschNettoEnabled = zo.tsMaschNettoEnabled;
            this.tsMaschNettoRatioWerktag = zo.tsMaschNettoRatioWerktag;
            this.tsMaschNettoRatioSamstag = zo.tsMaschNettoRatioSamstag;
            this.tsMaschNettoRatioSonntag = zo.tsMaschNettoRatioSonntag;
            this.tsMaschNettoRatioFeiertag = zo.tsMaschNettoRatioFeiertag;
            this.faktorLohnTS = zo.faktorLohnTS;
        }


        /// <summary>
        /// Getter/Setter for set up times in time unit.
        /// </summary>
        public WertEinheit TS
        {
            get
            {
                if (this.rüstzeit == null)
                    return null;
                // Returns a new WertEinheit from value and unit rather than the stored object, so
                // changing the result does not alter rüstzeit.
                return new WertEinheit(this.rüstzeit.Wert, this.rüstzeit.AktEinheit);
            }
            set
            {
                // A null value, or one without a unit, is stored as given and skips both the unit
                // check and the sign check.
                if (value == null || value.AktEinheit == null)
                {
                    this.rüstzeit = value;
                    return;
                }
                // The unit category is checked before the sign, so a negative value with a
                // non-time unit gets the unit message. On first assignment a new copy is stored.
                // Once a time exists, the passed object itself is kept. Example: -5 minutes throws
                // the negative-time message and leaves rüstzeit unchanged.
                if (value.AktEinheit.Kategorie != EinheitKategorie.Zeit)
                    throw new ApplicationException(Sprachtools.Translate("Die Einheit ist ungültig. Die Rüstzeit muss eine Einheit der Kategorie Zeit besitzen."));
                else if (this.rüstzeit == null && value.Wert >= 0.0m)
                    this.rüstzeit = new WertEinheit(value.Wert, value.AktEinheit);
                else if (this.rüstzeit != null && value.Wert >= 0.0m)
                    this.rüstzeit = value;
                else
                    throw new ApplicationException(Sprachtools.Translate("Es sind keine negativen Zeiten erlaubt."));
            }
        }


        /// <summary>
        /// Getter for set up times in time unit, never null.
        /// </summary>
        public WertEinheit NullsafeTS
        {
            get
            {
                WertEinheit result = this.TS;
                if (result == null)
                {
                    // EinheitenTabelle unit ID 12 is the fallback unit that every Nullsafe getter
                    // uses for a missing time.
                    result = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(12));
                }

                return result;
            }
        }


        /// <summary>
        /// Getter/Setter for work power times in time unit.
        /// </summary>
        public WertEinheit TWP
        {
            get
            {
                if (this.tpLohn == null)
                    return null;
                return new WertEinheit(this.tpLohn.Wert, this.tpLohn.AktEinheit);
            }
            set
            {
                if (value == null || value.AktEinheit == null)
                {
                    this.tpLohn = value;
                    return;
                }
                // Same rules as the TS setter, applied to tpLohn.
                if (value.AktEinheit.Kategorie != EinheitKategorie.Zeit)
                    throw new ApplicationException(Sprachtools.Translate("Die Einheit ist ungültig. Die Durchlaufzeit muss eine Einheit der Kategorie Zeit besitzen."));
                else if (this.tpLohn == null && value.Wert >= 0.0m)
                    this.tpLohn = new WertEinheit(value.Wert, value.AktEinheit);
                else if (this.tpLohn != null && value.Wert >= 0.0m)
                    this.tpLohn = value;
                else
                    throw new ApplicationException(Sprachtools.Translate("Es sind keine negativen Zeiten erlaubt."));
            }
        }

        /// <summary>
        /// Getter for work power times in time unit, never null.
        /// </summary>
        public WertEinheit NullsafeTWP
        {
            get
            {
                WertEinheit result = this.TWP;
                if (result == null)
                {
                    result = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(12));
                }

                return result;
            }
        }
        /// <summary>
        /// Getter for the larger of work power and machine times in time unit.
        /// </summary>
        public WertEinheit TPMax
        {
            // If one time is missing, the other is returned, and null comes back if both are
            // missing. Otherwise the WertEinheit > operator decides, and a tie yields the machine
            // time. Example: labour 5 min against machine 3 min gives a copy of TWP.
            get
            {
                if (this.tpMasch == null)
                    return this.TWP;
                if (this.tpLohn == null)
                    return this.TMP;
                if (this.tpLohn > this.tpMasch)
                    return this.TWP;
                return TMP;
            }
        }

        /// <summary>
        /// Getter for the larger of work power and machine times in time unit, never null.
        /// </summary>
        public WertEinheit NullsafeTPMax
        {
            get
            {
                WertEinheit result = this.TPMax;
                if (result == null)
                {
                    // Covers the case where both labour and machine time are null.
                    result = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(12));
                }

                return result;
            }
        }

        /// <summary>
        /// Getter/Setter for work machine times in time unit.
        /// </summary>
        public WertEinheit TMP
        {
            get
            {
                if (this.tpMasch == null)
                    return null;
                return new WertEinheit(this.tpMasch.Wert, this.tpMasch.AktEinheit);
            }
            set
            {
                // The null or unit-less path returns early, so the net adjustment below is
                // skipped.
                if (value == null || value.AktEinheit == null)
                {
                    this.tpMasch = value;
                    return;
                }
                if (value.AktEinheit.Kategorie != EinheitKategorie.Zeit)
                    throw new ApplicationException(Sprachtools.Translate("Die Einheit ist ungültig. Die Durchlaufzeit muss eine Einheit der Kategorie Zeit besitzen."));
                else if (this.tpMasch == null && value.Wert >= 0.0m)
                    this.tpMasch = new WertEinheit(value.Wert, value.AktEinheit);
                else if (this.tpMasch != null && value.Wert >= 0.0m)
                    this.tpMasch = value;
                else
                    throw new ApplicationException(Sprachtools.Translate("Es sind keine negativen Zeiten erlaubt."));
                // Keeps the net machine time no larger than the gross one. Example: net 10 min and
                // a new machine time of 8 min makes tpMaschNetto the same object as the new
                // 8-minute tpMasch.
                if (this.tpMaschNetto != null && this.tpMasch != null && this.tpMasch < this.tpMaschNetto)
                    this.tpMaschNetto = this.tpMasch;
            }
        }

        /// <summary>
        /// Getter for work machine times in time unit, never null.
        /// </summary>
        public WertEinheit NullsafeTMP
        {
            get
            {
                WertEinheit result = this.TMP;
                if (result == null)
                {
                    result = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(12));
                }

                return result;
            }
        }

        public decimal NettoRatioWerktagTMP 
        {
            get { return tsMaschNettoRatioWerktag; }
            // Clamped to 0..1, so 1.5 is stored as 1 and -0.2 as 0. The same holds for the other
            // three ratio setters.
            set { tsMaschNettoRatioWerktag = Math.Max(0.0000m, Math.Min(1.0000m, value)); }
        }

        public decimal NettoRatioSamstagTMP 
        {
            get { return tsMaschNettoRatioSamstag; }
            set { tsMaschNettoRatioSamstag = Math.Max(0.0000m, Math.Min(1.0000m, value)); }
        }

        public decimal NettoRatioSonntagTMP 
        {
            get { return tsMaschNettoRatioSonntag; }
            set { tsMaschNettoRatioSonntag = Math.Max(0.0000m, Math.Min(1.0000m, value)); }
        }

        public decimal NettoRatioFeiertagTMP 
        {
            get { return tsMaschNettoRatioFeiertag; }
            set { tsMaschNettoRatioFeiertag = Math.Max(0.0000m, Math.Min(1.0000m, value)); }
        }

        /// <summary>
        /// Returns 1 while netto is disabled, so the full machine time counts. Otherwise it returns
        /// the ratio for the day type, with UNDEFINIERT treated as a weekday and any other type
        /// giving 0. Example: enabled with default ratios, SAMSTAG yields 0.3333.
        /// </summary>
        public decimal GetTPmaschNettoRating(LEFzeitmodellTyp tag)
        {
            if (!tsMaschNettoEnabled)
                return 1.0000m;

            if ((tag == LEFzeitmodellTyp.WOCHENTAG) || (tag == LEFzeitmodellTyp.UNDEFINIERT))
                return tsMaschNettoRatioWerktag;
            else if (tag == LEFzeitmodellTyp.SAMSTAG)
                return tsMaschNettoRatioSamstag;
            else if (tag == LEFzeitmodellTyp.SONNTAG)
                return tsMaschNettoRatioSonntag;
            else if (tag == LEFzeitmodellTyp.FEIERTAG)
                return tsMaschNettoRatioFeiertag;
            else
                return 0.0000m;
        }

        /// <summary>
        /// Getter/Setter for queue times in time unit.
        /// </summary>
        public WertEinheit TQ
        {
            get
            {
                if (this.wartezeit == null)
                    return null;
                return new WertEinheit(this.wartezeit.Wert, this.wartezeit.AktEinheit);
            }
            set
            {
                if (value == null || value.AktEinheit == null)
                {
                    this.wartezeit = value;
                    return;
                }
                // Same checks as TS, applied to wartezeit with its own error text.
                if (value.AktEinheit.Kategorie != EinheitKategorie.Zeit)
                    throw new ApplicationException(Sprachtools.Translate("Die Einheit ist ungültig. Die Wartezeit muss eine Einheit der Kategorie Zeit besitzen."));
                else if (this.wartezeit == null && value.Wert >= 0.0m)
                    this.wartezeit = new WertEinheit(value.Wert, value.AktEinheit);
                else if (this.wartezeit != null && value.Wert >= 0.0m)
                    this.wartezeit = value;
                else
                    throw new ApplicationException(Sprachtools.Translate("Es sind keine negativen Zeiten erlaubt."));
            }
        }

        /// <summary>
        /// Getter for queue times in time unit, never null.
        /// </summary>
        public WertEinheit NullsafeTQ
        {
            get
            {
                WertEinheit result = this.TQ;
                if (result == null)
                {
                    result = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(12));
                }

                return result;
            }
        }

        /// <summary>
        /// Getter/Setter for transport times in time unit.
        /// </summary>
        public WertEinheit TT
        {
            get
            {
                if (this.transportzeit == null)
                    return null;
                return new WertEinheit(this.transportzeit.Wert, this.transportzeit.AktEinheit);
            }
            set
            {
                if (value == null || value.AktEinheit == null)
                {
                    this.transportzeit = value;
                    return;
                }
                // Same checks as TS, applied to transportzeit.
                if (value.AktEinheit.Kategorie != EinheitKategorie.Zeit)
                    throw new ApplicationException(Sprachtools.Translate("Die Einheit ist ungültig. Die Transportzeit muss eine Einheit der Kategorie Zeit besitzen."));
                else if (this.transportzeit == null && value.Wert >= 0.0m)
                    this.transportzeit = new WertEinheit(value.Wert, value.AktEinheit);
                else if (this.transportzeit != null && value.Wert >= 0.0m)
                    this.transportzeit = value;
                else
                    throw new ApplicationException(Sprachtools.Translate("Es sind keine negativen Zeiten erlaubt."));
            }
        }

        /// <summary>
        /// Getter for transport times in time unit, never null.
        /// </summary>
        public WertEinheit NullsafeTT
        {
            get
            {
                WertEinheit result = this.TT;
                if (result == null)
                {
                    result = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(12));
                }

                return result;
            }
        }

        /// <summary>
        /// Switching netto off does not reset the four ratios. They keep their values and take
        /// effect again once it is switched back on.
        /// </summary>
        public bool NettoEnabledTMP
        {
            get { return this.tsMaschNettoEnabled; }
            set { this.tsMaschNettoEnabled = value; }
        }
    }
}
