using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Zeitspanne
    /// </summary>
    public struct Spanne
    {
        #region Fields

        /// <summary>
        /// Beginn (enthalten)
        /// </summary>
        public int Von;

        /// <summary>
        /// Ende (nicht enthalten)
        /// </summary>
        public int Bis;

        #endregion Fields


        #region Constructors

        /// <summary>Initialisiert die Instance.</summary>
        public Spanne(int Von, int Bis)
        {
            this.Von = Von;
            this.Bis = Bis;
        }


        /// <summary>Initialisiert die Instance.</summary>
        public Spanne(TimeSpan Von, TimeSpan Bis)
        {
            // The cast cuts off seconds. Example: 1:30:59 becomes 90.
            this.Von = (int)Von.TotalMinutes;
            this.Bis = (int)Bis.TotalMinutes;
        }

        #endregion Constructors


        #region Properties

        /// <summary>
        /// Dauer der Spanne in Minuten
        /// </summary>
        public int Dauer { get => Math.Max(0, Bis - Von); }

        #endregion Properties


        #region Methods

        /// <summary>
        /// <see cref="SpanneCollection"/> beginnend mit dieser Instanz
        /// </summary>
        public SpanneCollection ToCollection()
        {
            return new SpanneCollection(this);
        }


        /// <summary>
        /// Spanne als Text in Form von Minuten-Werten
        /// </summary>
        public string ToMinutenString(StringFormat StringFormat = StringFormat.StundenMinuten)
        {
            return GetMinutenString(Von, StringFormat) + "-" + GetMinutenString(Bis, StringFormat);
        }


        /// <summary>
        /// Text für die Spanne, bezogen auf ein bestimmtes Datum
        /// </summary>
        public string ToZeitspanneString(DateTime Datum)
        {
            return GetZeitspanneString(Datum, Von, Bis);
        }


        public Zeitspanne ToZeitspanne(DateTime Datum, string Bezeichnung = null)
        {
            // Minutes are counted from midnight of Datum. Values of 1440 or more land on the next
            // day, and negative values on the day before.
            return new Zeitspanne(Datum.Date.AddMinutes(Von), Datum.Date.AddMinutes(Bis), Bezeichnung);
        }

        /// <summary>
        /// Gibt die Instanz als Zeichenkette zurück.
        /// </summary>
        public override string ToString()
        {
            return ToMinutenString();
        }


        /// <summary>
        /// Gibt an, ob der Wert in der Spanne liegt (Bis ist enthalten)
        /// </summary>
        public bool Contains(int Wert, int? VonShift = null)
        {
            // Unlike the half-open Von/Bis fields, Bis counts as inside here. VonShift moves the
            // lower limit only. An empty or inverted span never contains a value.
            return (Von < Bis && Von + VonShift.GetValueOrDefault() <= Wert && Bis >= Wert);
        }

        #endregion Methods

        #region static Methods

        /// <summary>
        /// Gibt einen Minuutenwert als Zeichenkette zurück
        /// </summary>
        public static string GetMinutenString(int Minuten, StringFormat StringFormat = StringFormat.StundenMinuten)
        {
            switch (StringFormat)
            {
                case StringFormat.Minuten:
                    return Minuten.ToString("n0") + " " + Sprachtools.Translate("min");

                case StringFormat.StundenMinuten:
                    {
                        // The sign is written once in front. Example: -75 gives "-1:15".
                        int h = Math.Abs(Minuten) / 60;
                        int m = Math.Abs(Minuten) % 60;
                        return (Minuten < 0 ? "-" : null) + h.ToString() + ":" + m.ToString("00");
                    }
                case StringFormat.Uhrzeit:
                    {
                        // Values outside 0-1439 wrap around to a time of another day, with no note
                        // that the day changed. Example: 1500 gives "01:00".
                        var datum = DateTime.Today.AddMinutes(Minuten);
                        return datum.ToString("HH:mm");
                    }

                case StringFormat.UhrzeitTag:
                default:
                    {
                        var heute = DateTime.Today;
                        var datum = heute.AddMinutes(Minuten);
                        // Adds "Vortag" or "Folgetag" when the time falls one day before or after.
                        // Example: -30 gives "23:30 Vortag".
                        return datum.ToString("HH:mm") + (datum.Date == heute ? null : (datum.Date == heute.AddDays(-1)) ? " " + Sprachtools.Translate("Vortag") : (datum.Date == heute.AddDays(1)) ? " " + Sprachtools.Translate("Folgetag") : " " + Sprachtools.Translate("Anderer Tag"));
                    }
            }
        }


        /// <summary>
        /// Gibt einen Zeitpunkt als Zeichenkette zurück
        /// </summary>
        public static string GetZeitpunktString(DateTime Datum, int? Minuten)
        {
            // Minutes are counted from midnight, so any time part of Datum is dropped first.
            Datum = Datum.Date;
            if (Minuten == null) return Sprachtools.Translate("(offen)");
            var datum = Datum.AddMinutes(Minuten.Value);
            // Times more than one day away show the full date instead of a day note.
            return datum.ToString("HH:mm") + (datum.Date == Datum ? null : (datum.Date == Datum.AddDays(-1)) ? " " + Sprachtools.Translate("Vortag") : (datum.Date == Datum.AddDays(1)) ? " " + Sprachtools.Translate("Folgetag") : " " + datum.ToString("dd.MM.yyyy"));
        }


        /// <summary>
        /// Gibt eine Zeitspanne als Zeichenkette zurück
        /// </summary>
        public static string GetZeitspanneString(DateTime Datum, int? VonMinuten, int? BisMinuten)
        {

            // null stands for an open end. With both ends open the text is "immer".
            if (VonMinuten == null && BisMinuten == null) return Sprachtools.Translate("immer");
            if (VonMinuten != null && BisMinuten != null) return GetZeitpunktString(Datum, VonMinuten) + "-" + GetZeitpunktString(Datum, BisMinuten);
            if (BisMinuten != null) return Sprachtools.Translate("bis ") + GetZeitpunktString(Datum, BisMinuten);
            return Sprachtools.Translate("ab ") + GetZeitpunktString(Datum, VonMinuten);
        }


        /// <summary>
        /// Schnittmenge zweier Spannen bilden
        /// </summary>
        public static Spanne GetSchnittmenge(Spanne Spanne1, Spanne Spanne2)
        {
            var s = new Spanne(Math.Max(Spanne1.Von, Spanne2.Von), Math.Min(Spanne1.Bis, Spanne2.Bis));
            // Spans that do not overlap, or only touch, give default (0-0).
            return s.Von < s.Bis ? s : default;
        }

        #endregion static Methods

        #region Operators

        /// <summary>
        /// Fügt zwei Spannen zu einer Collection zusammen
        /// </summary>
        public static SpanneCollection operator +(Spanne a, Spanne b)
        {
            return a.ToCollection() + b.ToCollection();
        }

        /// <summary>
        /// Setzt eine Collection ans Ende einer Spanne
        /// </summary>
        public static SpanneCollection operator +(SpanneCollection a, Spanne b)
        {
            return a + b.ToCollection();
        }

        /// <summary>
        /// Setzt das Ende einer Spanne an den Anfang einer Collection
        /// </summary>
        public static SpanneCollection operator +(Spanne a, SpanneCollection b)
        {
            return a.ToCollection() + b;
        }

        /// <summary>
        /// Entfernt eine Spanne aus einer anderen
        /// </summary>
        public static SpanneCollection operator -(Spanne a, Spanne b)
        {
            return a.ToCollection() - b.ToCollection();
        }

        /// <summary>
        /// Substrahiert eine Spanne von einer Collection
        /// </summary>
        public static SpanneCollection operator -(SpanneCollection a, Spanne b)
        {
            return a - b.ToCollection();
        }

        /// <summary>
        /// Substrahiert eine Collection von einer Spanne
        /// </summary>
        public static SpanneCollection operator -(Spanne a, SpanneCollection b)
        {
            return a.ToCollection() - b;
        }

        /// <summary>
        /// Vergleicht zwei Spannen
        /// </summary>
        public static bool operator ==(Spanne c1, Spanne c2)
        { return c1.Equals(c2); }

        /// <summary>
        /// Vergleicht zwei Spannen
        /// </summary>
        public static bool operator !=(Spanne c1, Spanne c2)
        { return !(c1.Equals(c2)); }

        #endregion Operators

        #region Enums

        /// <summary>
        /// Format des Textes für Einzelspannen-Texte
        /// </summary>
        public enum StringFormat
        { StundenMinuten, Minuten, Uhrzeit, UhrzeitTag }

        #endregion Enums

    }
}
