/*
 * Defines the period kinds and the per-period record used by the depreciation schedule.
 * PeriodenTyp is an enum-like wrapper with exactly two instances, yearly and monthly, each
 * carrying a translated label. AbschreibungsPeriode only stores the amounts of one year and month,
 * plus two helpers that match the period against a reference year or date.
 */
using System;

using AnlagenBuchhaltung.AnlagenGüter;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace AnlagenBuchhaltung.Abschreibungsplan
{
    public class PeriodenTyp : WindowsControlLibrary.Base.EnumWrapper
    {
        public static readonly PeriodenTyp Jährlich = new PeriodenTyp(0, Sprachtools.Translate("Jährlich"));
        public static readonly PeriodenTyp Monatlich = new PeriodenTyp(1, Sprachtools.Translate("Monatlich"));
        /// <summary>
        /// Private, so the two static fields above are the only instances; their ids 0 and 1 are
        /// what GetByID resolves.
        /// </summary>
        PeriodenTyp(int id, string bez) : base(id, bez)
        {
        }

        /// <summary>
        /// Hides the base lookup and casts its result, so callers get a typed PeriodenTyp without
        /// casting themselves.
        /// </summary>
        public new static PeriodenTyp GetByID(int val)
        {
            return (PeriodenTyp)WindowsControlLibrary.Base.EnumWrapper.GetByID(typeof(PeriodenTyp), val);
        }
        public static new PeriodenTyp[] GetValues()
        {
            return (PeriodenTyp[])WindowsControlLibrary.Base.EnumWrapper.GetValues(typeof(PeriodenTyp));
        }
    }
    public class AbschreibungsPeriode
    {
        public AbschreibungsPeriode()
        {
        }
        public AnlagenGüter.AbschreibungsMethode Methode { get; set; }
        public int Jahr { get; set; }
        public int Monat { get; set; }
        public decimal Abgänge { get; set; }
        public decimal Abschreibungsbetrag { get; set; }
        public decimal Anschaffungskosten { get; set; }
        public decimal AußerplanmäßgigeAbschreibungen { get; set; }
        public decimal Buchwert { get; set; }
        public decimal Sonderabschreibungen { get; set; }
        public decimal Verkauf { get; set; }
        public decimal Verschrottung { get; set; }
        public decimal Zugänge { get; set; }
        public decimal Zuschreibungen { get; set; }
        /// <summary>
        /// For ReferenzJahr N this is true only for Jahr N-1 with Monat 12, i.e. the closing period
        /// of the previous year.
        /// </summary>
        public bool GleichVorjahrDez(int ReferenzJahr)
        {
            return ((Jahr == ReferenzJahr - 1) && (Monat == 12));
        }
        /// <summary>
        /// Only year and month are compared; the day and time of DT play no part.
        /// </summary>
        public bool Zeitgleich(DateTime DT)
        {
            return ((Jahr == DT.Year) && (Monat == DT.Month));
        }
    }
}
