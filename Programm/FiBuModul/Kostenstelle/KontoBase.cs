/*
 * Keeps the cost-center and cost-carrier turnover, balance and plan figures of one record as a
 * loaded base value plus a pending delta, so that saving sends only the change. Load fills the
 * base fields from a reader and zeroes the deltas. Each property getter returns base plus delta,
 * and each setter stores the new value minus the base as the delta. PreSave appends an SQL
 * assignment of the form column=column+delta for each non-zero delta to the caller's UPDATE
 * builder, and PostSave, called once that statement has run, folds the deltas into the bases.
 * KontoBase2 adds plan, opening and overall totals by overriding all three steps and calling the
 * base first, and KstKtrTyp supplies the two record types.
 */
using System.Data;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

#nullable enable

namespace FiBuModul.Kostenstelle
{
    /// <summary>
    /// Kostenstellentypen.
    /// </summary>
    public class KstKtrTyp : EnumWrapper
    {
        /// <summary>
        /// Kostenstelle.
        /// </summary>
        public static readonly KstKtrTyp Kostenstelle = new KstKtrTyp(0, Sprachtools.Translate("Kostenstelle"), "Kostenstelle");

        /// <summary>
        ///	Kostenträger.
        /// </summary>
        public static readonly KstKtrTyp Kostenträger = new KstKtrTyp(1, Sprachtools.Translate("Kostenträger"), "Kostenträger");

        /// <summary>
        /// Konstruktor.
        /// </summary>
        private KstKtrTyp(int id, string bez, string GenericName) : base(id, bez, true, GenericName) { }

        /// <summary>
        /// Gibt einen bestimmten Wert zurück.
        /// </summary>
        /// <param name="val">Der ID-Wert</param>
        public static KstKtrTyp GetByID(int val) => (KstKtrTyp)EnumWrapper.GetByID(typeof(KstKtrTyp), val);

        /// <summary>Gibt alle (vordefinierten) Kostenstellentypen zurück.</summary>
        public static KstKtrTyp[] GetValues() => (KstKtrTyp[])EnumWrapper.GetValues(typeof(KstKtrTyp));
    }

    /// <summary>
    /// Basisklasse zu Kosten- und Kostenträgerstellen.
    /// </summary>
    public abstract class KontoBase1
    {
        /// <summary>
        /// Each figure is a pair: the Base field holds the value last read from or written to the
        /// database, and the Diff field holds the change made in memory since then; the public
        /// property combines them.
        /// </summary>
        protected decimal saldo2VorJahrBase;
        protected decimal saldo2VorJahrDiff;

        protected decimal umsatzHabenAktPeriodeBase;
        protected decimal umsatzHabenAktPeriodeDiff;

        protected decimal umsatzHabenFolgePeriodeBase;
        protected decimal umsatzHabenFolgePeriodeDiff;

        protected decimal umsatzHabenJahrBase;
        protected decimal umsatzHabenJahrDiff;

        protected decimal umsatzHabenLMVorJahrBase;
        protected decimal umsatzHabenLMVorJahrDiff;

        protected decimal umsatzHabenVorJahrBase;
        protected decimal umsatzHabenVorJahrDiff;

        protected decimal umsatzHabenVorPeriodeBase;
        protected decimal umsatzHabenVorPeriodeDiff;

        protected decimal umsatzSollAktPeriodeBase;
        protected decimal umsatzSollAktPeriodeDiff;

        protected decimal umsatzSollFolgePeriodeBase;
        protected decimal umsatzSollFolgePeriodeDiff;

        protected decimal umsatzSollJahrBase;
        protected decimal umsatzSollJahrDiff;

        protected decimal umsatzSollLMVorJahrBase;
        protected decimal umsatzSollLMVorJahrDiff;

        protected decimal umsatzSollVorJahrBase;
        protected decimal umsatzSollVorJahrDiff;

        protected decimal umsatzSollVorPeriodeBase;
        protected decimal umsatzSollVorPeriodeDiff;

        /// <summary>
        /// The setter works against the current base, so compound assignments accumulate: with base
        /// 100 and delta 0, Saldo2VorJahr += 30 reads 130 and stores delta 30; a further -= 10
        /// reads 130, stores delta 20, and the getter then returns 120.
        /// </summary>
        public decimal Saldo2VorJahr { get => saldo2VorJahrBase + saldo2VorJahrDiff; set => saldo2VorJahrDiff = value - this.saldo2VorJahrBase; }

        /// <summary>
        /// Same base-plus-delta pattern; assigning a value equal to the base sets the delta back to
        /// 0, so PreSave then emits nothing for that column.
        /// </summary>
        public decimal UmsatzHabenAktPeriode { get => umsatzHabenAktPeriodeBase + umsatzHabenAktPeriodeDiff; set => umsatzHabenAktPeriodeDiff = value - this.umsatzHabenAktPeriodeBase; }

        public decimal UmsatzHabenFolgePeriode { get => umsatzHabenFolgePeriodeBase + umsatzHabenFolgePeriodeDiff; set => umsatzHabenFolgePeriodeDiff = value - this.umsatzHabenFolgePeriodeBase; }

        public decimal UmsatzHabenJahr { get => umsatzHabenJahrBase + umsatzHabenJahrDiff; set => umsatzHabenJahrDiff = value - this.umsatzHabenJahrBase; }

        public decimal UmsatzHabenLMVorJahr { get => umsatzHabenLMVorJahrBase + umsatzHabenLMVorJahrDiff; set => umsatzHabenLMVorJahrDiff = value - this.umsatzHabenLMVorJahrBase; }

        public decimal UmsatzHabenVorJahr { get => umsatzHabenVorJahrBase + umsatzHabenVorJahrDiff; set => umsatzHabenVorJahrDiff = value - this.umsatzHabenVorJahrBase; }

        public decimal UmsatzHabenVorPeriode { get => umsatzHabenVorPeriodeBase + umsatzHabenVorPeriodeDiff; set => umsatzHabenVorPeriodeDiff = value - this.umsatzHabenVorPeriodeBase; }

        public decimal UmsatzSollAktPeriode { get => umsatzSollAktPeriodeBase + umsatzSollAktPeriodeDiff; set => umsatzSollAktPeriodeDiff = value - this.umsatzSollAktPeriodeBase; }

        public decimal UmsatzSollFolgePeriode { get => umsatzSollFolgePeriodeBase + umsatzSollFolgePeriodeDiff; set => umsatzSollFolgePeriodeDiff = value - this.umsatzSollFolgePeriodeBase; }

        public decimal UmsatzSollJahr { get => umsatzSollJahrBase + umsatzSollJahrDiff; set => umsatzSollJahrDiff = value - this.umsatzSollJahrBase; }

        public decimal UmsatzSollLMVorJahr { get => umsatzSollLMVorJahrBase + umsatzSollLMVorJahrDiff; set => umsatzSollLMVorJahrDiff = value - this.umsatzSollLMVorJahrBase; }

        public decimal UmsatzSollVorJahr { get => umsatzSollVorJahrBase + umsatzSollVorJahrDiff; set => umsatzSollVorJahrDiff = value - this.umsatzSollVorJahrBase; }

        public decimal UmsatzSollVorPeriode { get => umsatzSollVorPeriodeBase + umsatzSollVorPeriodeDiff; set => umsatzSollVorPeriodeDiff = value - this.umsatzSollVorPeriodeBase; }

        /// <summary>
        /// Reads all thirteen figures of this level from the current reader row by column name and
        /// then drops pending changes; the reader must already be positioned on a row.
        /// </summary>
        protected virtual void Load(IDataReaderEx Reader)
        {
            umsatzSollJahrBase = Reader.GetDecimal("fpUmsatzSollJahr");
            umsatzSollVorJahrBase = Reader.GetDecimal("fpUmsatzSollVorJahr");
            umsatzSollLMVorJahrBase = Reader.GetDecimal("fpUmsatzSollLMVorJahr");
            umsatzSollVorPeriodeBase = Reader.GetDecimal("fpUmsatzSollVorPeriode");
            umsatzSollAktPeriodeBase = Reader.GetDecimal("fpUmsatzSollAktPeriode");
            umsatzSollFolgePeriodeBase = Reader.GetDecimal("fpUmsatzSollFolgePeriode");
            umsatzHabenJahrBase = Reader.GetDecimal("fpUmsatzHabenJahr");
            umsatzHabenVorJahrBase = Reader.GetDecimal("fpUmsatzHabenVorJahr");
            umsatzHabenLMVorJahrBase = Reader.GetDecimal("fpUmsatzHabenLMVorJahr");
            umsatzHabenVorPeriodeBase = Reader.GetDecimal("fpUmsatzHabenVorPeriode");
            umsatzHabenAktPeriodeBase = Reader.GetDecimal("fpUmsatzHabenAktPeriode");
            umsatzHabenFolgePeriodeBase = Reader.GetDecimal("fpUmsatzHabenFolgePeriode");
            saldo2VorJahrBase = Reader.GetDecimal("fpSaldo2Vorjahr");
            // Runs after the bases are set so the object starts without pending deltas; this
            // private ResetDiff clears only the fields declared in KontoBase1.
            ResetDiff();
        }

        /// <summary>
        /// Appends, for every non-zero delta, a line of the form column=column+delta ending in a
        /// comma that the caller must remove before adding WHERE. Because the database adds the
        /// delta to the stored value instead of overwriting it with the in-memory total, a change
        /// written elsewhere after this object was loaded is kept. Example: base 500 and delta -40
        /// give the clause fpUmsatzSollJahr=fpUmsatzSollJahr+ followed by -40 as formatted by
        /// ValueToDBValue.
        /// </summary>
        protected virtual void PreSave(ref StringBuilder SB)
        {
            string repstr = "\r\n {0}={0}+{1},";

            // A zero delta is skipped, so an unchanged figure does not appear in the UPDATE; if
            // nothing changed, nothing is appended.
            if (umsatzHabenVorPeriodeDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenVorPeriode", DbTools.ValueToDBValue(umsatzHabenVorPeriodeDiff));
            if (umsatzSollVorPeriodeDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollVorPeriode", DbTools.ValueToDBValue(umsatzSollVorPeriodeDiff));

            if (umsatzHabenAktPeriodeDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenAktPeriode", DbTools.ValueToDBValue(umsatzHabenAktPeriodeDiff));
            if (umsatzSollAktPeriodeDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollAktPeriode", DbTools.ValueToDBValue(umsatzSollAktPeriodeDiff));

            if (umsatzHabenFolgePeriodeDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenFolgePeriode", DbTools.ValueToDBValue(umsatzHabenFolgePeriodeDiff));
            if (umsatzSollFolgePeriodeDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollFolgePeriode", DbTools.ValueToDBValue(umsatzSollFolgePeriodeDiff));

            if (umsatzHabenJahrDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenJahr", DbTools.ValueToDBValue(umsatzHabenJahrDiff));
            if (umsatzSollJahrDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollJahr", DbTools.ValueToDBValue(umsatzSollJahrDiff));

            if (umsatzHabenVorJahrDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenVorJahr", DbTools.ValueToDBValue(umsatzHabenVorJahrDiff));
            if (umsatzSollVorJahrDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollVorJahr", DbTools.ValueToDBValue(umsatzSollVorJahrDiff));

            if (umsatzHabenLMVorJahrDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenLMVorJahr", DbTools.ValueToDBValue(umsatzHabenLMVorJahrDiff));
            if (umsatzSollLMVorJahrDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollLMVorJahr", DbTools.ValueToDBValue(umsatzSollLMVorJahrDiff));

            if (saldo2VorJahrDiff != 0) SB.AppendFormat(repstr, "fpSaldo2Vorjahr", DbTools.ValueToDBValue(saldo2VorJahrDiff));
        }

        /// <summary>
        /// Must run only after the UPDATE built from PreSave has been executed. It moves each delta
        /// into its base, so the properties keep their values and a second Save does not add the
        /// same delta again; base 500 with delta -40 becomes base 460 with delta 0.
        /// </summary>
        protected virtual void PostSave()
        {
            umsatzSollJahrBase += umsatzSollJahrDiff;
            umsatzSollVorJahrBase += umsatzSollVorJahrDiff;
            umsatzSollLMVorJahrBase += umsatzSollLMVorJahrDiff;
            umsatzSollVorPeriodeBase += umsatzSollVorPeriodeDiff;
            umsatzSollAktPeriodeBase += umsatzSollAktPeriodeDiff;
            umsatzSollFolgePeriodeBase += umsatzSollFolgePeriodeDiff;
            umsatzHabenJahrBase += umsatzHabenJahrDiff;
            umsatzHabenVorJahrBase += umsatzHabenVorJahrDiff;
            umsatzHabenLMVorJahrBase += umsatzHabenLMVorJahrDiff;
            umsatzHabenVorPeriodeBase += umsatzHabenVorPeriodeDiff;
            umsatzHabenAktPeriodeBase += umsatzHabenAktPeriodeDiff;
            umsatzHabenFolgePeriodeBase += umsatzHabenFolgePeriodeDiff;
            saldo2VorJahrBase += saldo2VorJahrDiff;
            ResetDiff();
        }

        /// <summary>
        /// Private, so KontoBase2's method of the same name does not replace it; each level's Load
        /// and PostSave clears its own deltas.
        /// </summary>
        private void ResetDiff()
        {
            umsatzSollJahrDiff = 0;
            umsatzSollVorJahrDiff = 0;
            umsatzSollLMVorJahrDiff = 0;
            umsatzSollVorPeriodeDiff = 0;
            umsatzSollAktPeriodeDiff = 0;
            umsatzSollFolgePeriodeDiff = 0;
            umsatzHabenJahrDiff = 0;
            umsatzHabenVorJahrDiff = 0;
            umsatzHabenLMVorJahrDiff = 0;
            umsatzHabenVorPeriodeDiff = 0;
            umsatzHabenAktPeriodeDiff = 0;
            umsatzHabenFolgePeriodeDiff = 0;
            saldo2VorJahrDiff = 0;
        }
    }

    /// <summary>
    /// Extends the figure set with plan values, the opening value and overall Soll/Haben totals,
    /// using the same base/delta pairs, and chains Load, PreSave and PostSave to KontoBase1 before
    /// handling its own fields.
    /// </summary>
    public abstract class KontoBase2 : KontoBase1
    {
        protected decimal eröffnungswertBase;

        protected decimal eröffnungswertDiff;

        protected decimal planAktJahrBase;
        protected decimal planAktJahrDiff;

        protected decimal planGesamtBase;
        protected decimal planGesamtDiff;

        protected decimal planVorjahrBase;
        protected decimal planVorjahrDiff;

        protected decimal umsatzHabenGesamtBase;
        protected decimal umsatzHabenGesamtDiff;

        protected decimal umsatzSollGesamtBase;
        protected decimal umsatzSollGesamtDiff;

        /// <summary>
        /// Same pattern as the inherited figures: the getter adds the pending delta to the loaded
        /// base, and the setter records the difference from the base.
        /// </summary>
        public decimal Eröffnungswert { get => eröffnungswertBase + eröffnungswertDiff; set => eröffnungswertDiff = value - this.eröffnungswertBase; }

        public decimal PlanAktJahr { get => planAktJahrBase + planAktJahrDiff; set => planAktJahrDiff = value - this.planAktJahrBase; }

        public decimal PlanGesamt { get => planGesamtBase + planGesamtDiff; set => planGesamtDiff = value - this.planGesamtBase; }

        public decimal PlanVorjahr { get => planVorjahrBase + planVorjahrDiff; set => planVorjahrDiff = value - this.planVorjahrBase; }

        public decimal UmsatzHabenGesamt { get => umsatzHabenGesamtBase + umsatzHabenGesamtDiff; set => umsatzHabenGesamtDiff = value - this.umsatzHabenGesamtBase; }

        public decimal UmsatzSollGesamt { get => umsatzSollGesamtBase + umsatzSollGesamtDiff; set => umsatzSollGesamtDiff = value - this.umsatzSollGesamtBase; }

        /// <summary>
        /// base.Load reads the inherited figures and clears their deltas first. This level then
        /// reads its six fields, reads fpSaldo2Vorjahr again, and clears its own deltas.
        /// </summary>
        protected override void Load(IDataReaderEx Reader)
        {
            base.Load(Reader);
            planGesamtBase = Reader.GetDecimal("fpPlanGesamt");
            planVorjahrBase = Reader.GetDecimal("fpPlanVorjahr");
            planAktJahrBase = Reader.GetDecimal("fpPlanAktjahr");
            saldo2VorJahrBase = Reader.GetDecimal("fpSaldo2Vorjahr");
            eröffnungswertBase = Reader.GetDecimal("fpEroeffnungsWert");
            umsatzSollGesamtBase = Reader.GetDecimal("fpUmsatzSollGesamt");
            umsatzHabenGesamtBase = Reader.GetDecimal("fpUmsatzHabenGesamt");
            ResetDiff();
        }

        /// <summary>
        /// The inherited clauses come first, then those of this level, all in the same
        /// column=column+delta form with trailing commas; the caller trims the last comma.
        /// </summary>
        protected override void PreSave(ref StringBuilder SB)
        {
            base.PreSave(ref SB);
            string repstr = "\r\n {0}={0}+{1},";

            if (planGesamtDiff != 0) SB.AppendFormat(repstr, "fpPlanGesamt", DbTools.ValueToDBValue(planGesamtDiff));
            if (planVorjahrDiff != 0) SB.AppendFormat(repstr, "fpPlanVorjahr", DbTools.ValueToDBValue(planVorjahrDiff));
            if (planAktJahrDiff != 0) SB.AppendFormat(repstr, "fpPlanAktJahr", DbTools.ValueToDBValue(planAktJahrDiff));
            if (eröffnungswertDiff != 0) SB.AppendFormat(repstr, "fpEroeffnungsWert", DbTools.ValueToDBValue(eröffnungswertDiff));
            if (umsatzSollGesamtDiff != 0) SB.AppendFormat(repstr, "fpUmsatzSollGesamt", DbTools.ValueToDBValue(umsatzSollGesamtDiff));
            if (umsatzHabenGesamtDiff != 0) SB.AppendFormat(repstr, "fpUmsatzHabenGesamt", DbTools.ValueToDBValue(umsatzHabenGesamtDiff));
        }

        /// <summary>
        /// base.PostSave folds and clears the inherited deltas, and this level's deltas are folded
        /// next, so afterwards no delta of either level remains.
        /// </summary>
        protected override void PostSave()
        {
            base.PostSave();

            planGesamtBase += planGesamtDiff;
            planVorjahrBase += planVorjahrDiff;
            planAktJahrBase += planAktJahrDiff;
            eröffnungswertBase += eröffnungswertDiff;
            umsatzSollGesamtBase += umsatzSollGesamtDiff;
            umsatzHabenGesamtBase += umsatzHabenGesamtDiff;
            ResetDiff();
        }

        /// <summary>
        /// Clears only the six deltas declared in this class, by chained assignment.
        /// </summary>
        private void ResetDiff()
        {
            planGesamtDiff =
            planVorjahrDiff =
            planAktJahrDiff =
            eröffnungswertDiff =
            umsatzSollGesamtDiff =
            umsatzHabenGesamtDiff = 0;
        }
    }
}
