/*
 * WertEinheit pairs a decimal number with an optional Einheit and converts between units of one
 * category by scaling with their Faktor values: new value = value × old Faktor ÷ new Faktor. The
 * conversion methods, the equality and comparison operators and the binary arithmetic operators
 * all rest on that rule. Binary arithmetic first converts the operand whose unit has the larger
 * Faktor into the other operand's unit, so results carry the unit with the smaller Faktor. Static
 * helpers build instances from text or unit IDs, move time values into larger units, format second
 * counts as text using units loaded by ID from EinheitenTabelle, and step a value up into larger
 * units until it fits the database range. The file also holds the exception for values too large
 * to store and the EinheitKategorie set of unit categories.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary;

namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    /// <summary>
    /// Fungiert als Klasse für Größenangaben.
    /// </summary>
    /// <remarks>
    /// Zusätzlich die Einheit der Größenangabe.
    /// </remarks>
    [Serializable()]
    public class WertEinheit : System.IComparable<WertEinheit>, System.IComparable
    {
        /// <summary>
        /// Marked NonSerialized, so only wert travels through serialization and a deserialized
        /// instance has a null unit until one is assigned again.
        /// </summary>
        [NonSerialized]
        private Einheit aktEinheit;
        /// <summary>
        /// The number expressed in aktEinheit; it only has meaning together with that unit's
        /// Faktor.
        /// </summary>
        private decimal wert;

        #region Konstruktoren
        /// <summary>
        /// Leaves wert at 0 and aktEinheit null, giving a unitless zero.
        /// </summary>
        public WertEinheit()
        {
        }

        /// <summary>
        /// Copies the number and the reference to the same Einheit object; WE must not be null.
        /// </summary>
        public WertEinheit(WertEinheit WE)
        {
            this.aktEinheit = WE.aktEinheit;
            this.wert = WE.wert;
        }

        /// <summary>
        /// Creates a zero in the given unit through the two-argument constructor.
        /// </summary>
        public WertEinheit(Einheit Einheit)
            : this(0, Einheit)
        {
        }

        public WertEinheit(decimal Wert, Einheit Einheit)
        {
            this.wert = Wert;
            // A null Einheit leaves aktEinheit null, which the rest of the class treats as a
            // unitless figure.
            if (Einheit != null)
            {
                this.aktEinheit = Einheit;
            }
        }
        #endregion Konstruktoren

        #region Instanzeigenschaften
        /// <summary>
        /// Assigning a unit here does not convert wert; the number is simply relabelled. Use
        /// ConvertTo or GetConverted to rescale.
        /// </summary>
        public Einheit AktEinheit
        {
            get
            {
                return this.aktEinheit;
            }
            set
            {
                this.aktEinheit = value;
            }
        }
        public decimal Wert
        {
            get
            {
                return this.wert;
            }
            set
            {
                this.wert = value;
            }
        }

        /// <summary>
        /// Reads the ID without a null check, so it throws on a unitless instance;
        /// ValidateWerteinheitForDB relies on it to detect whether a step to a larger unit changed
        /// anything.
        /// </summary>
        private int EinheitID
        {
            get
            {
                return aktEinheit.ID;
            }
        }

        #endregion Instanzeigenschaften



        #region Instanzmethoden
        /// <summary>
        /// Builds the ordering from the converting == and &lt; operators. A null Andere makes both
        /// checks false, so it returns 1, which sorts null values first.
        /// </summary>
        public int CompareTo(WertEinheit Andere)
        {
            if (this == Andere)
                return 0;

            if (this < Andere)
                return -1;

            return 1;
        }
        /// <summary>
        /// Any object that is not a WertEinheit becomes null through the as-cast and therefore
        /// compares as 1.
        /// </summary>
        public int CompareTo(object Objekt)
        {
            return this.CompareTo(Objekt as WertEinheit);
        }

        /// <summary>
        /// Returns a new instance and leaves this one untouched. Null target with a unit throws,
        /// null target on a unitless value returns null, and a unitless value or a unit of another
        /// category throws InvalidOperationException.
        /// </summary>
        public WertEinheit Convert(Einheit E)
        {
            try
            {
                if (E == null)
                {
                    if (this.aktEinheit != null)
                    {
                        // Konvertieren in [einheitenlose Kennzahl] ist nicht vorgesehen
                        throw new InvalidOperationException(Sprachtools.Translate("Es ist keine Umrechnung in einheitenlose Größen vorgesehen (Übergabe von null als Einheit nicht zulässig)."));
                    }
                    else
                    {
                        // Konvertieren von [einheitenlose Kennzahl] in [einheitenlose Kennzahl] macht ja wohl keinen Sinn :-)
                        return null;
                    }
                }
                else if (this.aktEinheit != null && this.aktEinheit.Kategorie.Equals(E.Kategorie))
                {
                    // When both factors are equal the number is reused without arithmetic.
                    // Example: 2 in a unit with Faktor 1000 converted to a unit with Faktor 1
                    // gives 2 × 1000 ÷ 1 = 2000.
                    return new WertEinheit(E.Faktor == this.aktEinheit.Faktor ? this.wert : this.wert * this.aktEinheit.Faktor / E.Faktor, E);
                }

                // Reached when E is set but this value is unitless or belongs to another category
                // than E.
                if (this.aktEinheit == null)
                {
                    // Einheitenlose Kennzahl soll in Einheitenlose Kennzahl umgewandelt werden.
                    throw new InvalidOperationException(Sprachtools.Translate("Einheitenlose Größen können nicht umgerechnet werden."));
                }
                else
                {
                    throw new InvalidOperationException(Sprachtools.Translate("Es ist nicht ohne weiteres möglich, in eine Einheit einer anderen Kategorie umzurechnen ({0} in {1}).", new object[] { this.aktEinheit.Kategorie.Bezeichnung, E.Kategorie.Bezeichnung }));
                }

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts in place. A null target is only accepted for a unitless value, where it does
        /// nothing; a target with the same ID returns early without arithmetic.
        /// </summary>
        public void ConvertTo(Einheit E)
        {
            if (E == null)
            {
                if (aktEinheit != null)
                {
                    // Konvertieren in [einheitenlose Kennzahl] ist nicht vorgesehen
                    throw new InvalidOperationException(Sprachtools.Translate("Es ist keine Umrechnung in einheitenlose Größen vorgesehen (Übergabe von null als Einheit nicht zulässig)."));
                }
                else
                {
                    return;
                }
            }

            if (this.aktEinheit != null && this.aktEinheit.ID == E.ID)
            {
                return;
            }

            if (aktEinheit != null && aktEinheit.Kategorie.Equals(E.Kategorie))
            {
                // wert must be rescaled before aktEinheit is replaced, because the old unit's
                // Faktor is needed for the ratio. Example: 120 with Faktor 1 to Faktor 60 becomes
                // 120 × (1 ÷ 60) = 2.
                wert *= aktEinheit.Faktor / E.Faktor;
                aktEinheit = E;

            }
            else
            {
                // Same error split as in Convert: a unitless source and a cross-category target
                // are reported with different messages.
                if (aktEinheit == null)
                {
                    // Einheitenlose Kennzahl soll in Einheitenlose Kennzahl umgewandelt werden.
                    throw new InvalidOperationException(Sprachtools.Translate("Einheitenlose Größen können nicht umgerechnet werden."));
                }
                else
                {
                    throw new InvalidOperationException(Sprachtools.Translate("Es ist nicht ohne weiteres möglich, in eine Einheit einer anderen Kategorie umzurechnen ({0} in {1}).", new object[] { aktEinheit.Kategorie.Bezeichnung, E.Kategorie.Bezeichnung }));
                }
            }
        }

        /// <summary>
        /// Macht das gleiche wie ConvertTo aber ohne Ausnahme.
        /// </summary>
        /// <remarks>
        /// Ich weiß das das dumm ist einfach aktiv zu ignorieren aber ich brauch es sehr oft.
        /// </remarks>
        public void ConvertToNoException(Einheit E)
        {
            // Any failure of ConvertTo is absorbed by relabelling the unit with E and keeping the
            // number unchanged.
            try
            {
                this.ConvertTo(E);
            }
            catch
            {
                // Examples: a unitless 5 becomes 5 in E; a value in another category keeps its
                // number under E's label; E = null on a value with a unit leaves that value
                // unitless.
                aktEinheit = E;
            }
        }

        public override bool Equals(object Obj)
        {
            // Delegates to the == operator, so values in different units of one category count as
            // equal after conversion, for example 1 at Faktor 1000 and 1000 at Faktor 1.
            if (Obj as WertEinheit == this)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Gibt Wahr zurück falls der Faktor dieser WertEinheit größer ist, als der der übergebenen.
        /// </summary>
        public bool FaktorGrößerAls(WertEinheit W)
        {
            // Dereferences both units without null checks, so both values must carry a unit. The
            // arithmetic operators use it to decide which operand is converted into the other's
            // unit.
            return this.AktEinheit.Faktor > W.AktEinheit.Faktor;
        }


        /// <summary>
        /// Like Convert, but converting a unitless value to null returns a unitless copy instead of
        /// null, and the ratio is always computed even when factors match.
        /// </summary>
        public WertEinheit GetConverted(Einheit E)
        {
            if (E == null)
            {
                if (aktEinheit != null)
                {
                    // Konvertieren in [einheitenlose Kennzahl] ist nicht vorgesehen
                    throw new InvalidOperationException(Sprachtools.Translate("Es ist keine Umrechnung in einheitenlose Größen vorgesehen (Übergabe von null als Einheit nicht zulässig)."));
                }
                else
                {
                    // Konvertieren von [einheitenlose Kennzahl] in [einheitenlose Kennzahl] macht ja wohl keinen Sinn :-)
                    return new WertEinheit(this.wert, this.aktEinheit);
                }
            }

            if (aktEinheit != null && aktEinheit.Kategorie.Equals(E.Kategorie))
            {
                // Same formula as Convert: number × current Faktor ÷ target Faktor, wrapped in a
                // new instance carrying E.
                return new WertEinheit(wert * aktEinheit.Faktor / E.Faktor, E);
            }
            else
            {
                if (aktEinheit == null)
                {
                    // Einheitenlose Kennzahl soll in Einheitenlose Kennzahl umgewandelt werden.
                    throw new InvalidOperationException(Sprachtools.Translate("Einheitenlose Größen können nicht umgerechnet werden."));
                }
                else
                {
                    throw new InvalidOperationException(Sprachtools.Translate("Es ist nicht ohne weiteres möglich in eine Einheit einer anderen Kategorie umzurechnen ({0} in {1}).", new object[] { aktEinheit.Kategorie.Bezeichnung, E.Kategorie.Bezeichnung }));
                }
            }
        }

        /// <summary>
        /// The hash is the object's identity hash and is not derived from wert or the unit.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// Gives the unit ID for storing, or null for a unitless value so a nullable column can
        /// hold it.
        /// </summary>
        public int? GetSaveEinheitID()
        {
            if (this.aktEinheit != null)
            {
                return this.aktEinheit.ID;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Strict comparison: the units must have the same ID and the raw values must match, with
        /// no conversion. If this has a unit but WE has none, the values are not identical.
        /// </summary>
        public bool IsIdentical(WertEinheit WE)
        {
            if (WE == null)
            {
                return false;
            }

            // Two unitless values fall through to the plain number comparison below.
            if (this.aktEinheit == null)
            {
                if (WE.aktEinheit != null)
                {
                    return false;
                }
            }
            else if (WE.aktEinheit == null || WE.aktEinheit.ID != this.aktEinheit.ID)
            {
                return false;
            }

            return WE.wert == this.wert;
        }

        /// <summary>
        /// Writes nothing for a unitless value. The statement is built by concatenation; Condition
        /// is appended after one space directly behind the SET clause, so it has to bring its own
        /// WHERE keyword.
        /// </summary>
        public void SaveWerteinheit(string Table, string Condition, string NameSpalte, string NameSpalteWE)
        {
            if (this.AktEinheit != null)
            {
                // The number goes through DbConnection.DecimalToDBDecimal for the SQL text, and
                // the unit is stored by its ID in the column named by NameSpalteWE.
                DbConnection.Current.nonquery("UPDATE " + Table + string.Format(" SET {0}={1},{2}={3}", NameSpalte, DbConnection.DecimalToDBDecimal(this.Wert), NameSpalteWE, this.AktEinheit.ID) + " " + Condition);
            }
        }

        /// <summary>
        /// Passing null as format uses the default decimal formatting.
        /// </summary>
        public override string ToString()
        {
            return this.ToString(null);
        }

        public string ToString(string Format)
        {
            // A unitless value renders as an empty string even when its number is not zero.
            if (this.aktEinheit != null)
            {
                // Number and unit sign are joined by one space, the same layout Parse splits on.
                return this.wert.ToString(Format) + " " + this.aktEinheit.Einheitenzeichen;
            }
            else
            {
                return "";
            }
        }
        #endregion Instanzmethoden


        #region Operatoren
        /// <summary>
        /// Null checks go through object casts so they don't call this operator recursively. Two
        /// nulls are equal; one null or one missing unit means not equal.
        /// </summary>
        public static bool operator ==(WertEinheit W1, WertEinheit W2)
        {
            if (W1 as object == null && W2 as object == null)
                return true;

            if (W1 as object == null || W2 as object == null)
                return false;

            if (W1.AktEinheit == null && W2.aktEinheit != null || (W1.AktEinheit != null && W2.aktEinheit == null))
                return false;

            // && binds tighter than ||, so this reads: both unitless, or both units share an ID;
            // in either case the raw numbers are compared.
            if (W1.AktEinheit == null && W2.aktEinheit == null || (W1.AktEinheit.ID == W2.aktEinheit.ID))
                return W1.Wert == W2.Wert;
            else
            {
                // Units of different categories are never equal, which also keeps GetConverted
                // from throwing on the next line.
                if (W1.AktEinheit.Kategorie.ID != W2.AktEinheit.Kategorie.ID)
                    return false;

                // W1 is converted into W2's unit and compared exactly. Example: 1 at Faktor 1000
                // equals 1000 at Faktor 1, since 1 × 1000 ÷ 1 = 1000.
                return W1.GetConverted(W2.aktEinheit).Wert == W2.Wert;
            }

        }
        /// <summary>
        /// Plain negation of ==, so every rule of == applies inverted.
        /// </summary>
        public static bool operator !=(WertEinheit W1, WertEinheit W2)
        {
            return !(W1 == W2);
        }


        #region Numerische Operatoren

        #region +
        /// <summary>
        /// A null operand makes the result the other operand itself, not a copy.
        /// </summary>
        public static WertEinheit operator +(WertEinheit W1, WertEinheit W2)
        {
            if (W1 as object != null && W2 as object != null)
            {
                // A unitless operand is dropped and the operand with a unit is returned as the
                // same instance, its number unchanged.
                if (W1.aktEinheit == null && W2.aktEinheit != null)
                    return W2;
                if (W2.aktEinheit == null && W1.aktEinheit != null)
                    return W1;
                if (W1.aktEinheit == null && W2.aktEinheit == null)
                    return new WertEinheit(W1.Wert + W2.Wert, null);

                // The operand with the larger Faktor is converted into the other's unit. Example:
                // 2 at Faktor 60 plus 30 at Faktor 1 gives 2 × 60 = 120, then 150 at Faktor 1.
                // Units of different categories make GetConverted throw.
                if (W1.FaktorGrößerAls(W2))
                {
                    // The converted value is a fresh instance, so adding into it leaves both
                    // operands unchanged.
                    WertEinheit SummandeMittlererFaktor = W1.GetConverted(W2.aktEinheit);
                    SummandeMittlererFaktor.wert += W2.wert;
                    return SummandeMittlererFaktor;
                }
                else
                {
                    // Equal factors also land here, where W2 is converted into W1's unit.
                    WertEinheit SummandeMittlererFaktor = W2.GetConverted(W1.aktEinheit);
                    SummandeMittlererFaktor.wert += W1.wert;
                    return SummandeMittlererFaktor;
                }
            }
            else
                return W1 ?? W2;
        }
        #endregion +

        #region -
        /// <summary>
        /// Same case split as +. A unitless operand is dropped, so a unitless W1 yields W2 as it
        /// is, not negated.
        /// </summary>
        public static WertEinheit operator -(WertEinheit W1, WertEinheit W2)
        {
            if (W1 as object != null && W2 as object != null)
            {
                if (W1.aktEinheit == null && W2.aktEinheit != null)
                    return W2;
                if (W2.aktEinheit == null && W1.aktEinheit != null)
                    return W1;
                if (W1.aktEinheit == null && W2.aktEinheit == null)
                    return new WertEinheit(W1.Wert - W2.Wert, null);

                // W1 is the converted side here, so subtracting W2 from it keeps the order W1 −
                // W2.
                if (W1.FaktorGrößerAls(W2))
                {
                    WertEinheit SummandeMittlererFaktor = W1.GetConverted(W2.aktEinheit);
                    SummandeMittlererFaktor.wert -= W2.wert;
                    return SummandeMittlererFaktor;
                }
                else
                {
                    WertEinheit SummandeMittlererFaktor = W2.GetConverted(W1.aktEinheit);
                    // Here W2 was converted, so the difference is written as W1 minus the
                    // converted value to keep the operand order. Example: 30 at Faktor 1 minus 2
                    // at Faktor 60 gives 30 − 120 = −90 at Faktor 1.
                    SummandeMittlererFaktor.wert = W1.wert - SummandeMittlererFaktor.wert;
                    return SummandeMittlererFaktor;
                }
            }
            else
                return W1 ?? W2;
        }
        #endregion -

        #region *
        /// <summary>
        /// Has no unitless branch: FaktorGrößerAls needs both units, so a unitless operand throws.
        /// The product keeps a single unit rather than a combined one.
        /// </summary>
        public static WertEinheit operator *(WertEinheit W1, WertEinheit W2)
        {
            if (W1 as object != null && W2 as object != null)
            {
                // Example: 2 at Faktor 60 times 3 at Faktor 1 converts the 2 to 120 and yields 360
                // at Faktor 1.
                if (W1.FaktorGrößerAls(W2))
                {
                    WertEinheit	MultiplikandMittlererFaktor = W1.GetConverted(W2.aktEinheit);
                    MultiplikandMittlererFaktor.wert *= W2.wert;
                    return MultiplikandMittlererFaktor;
                }
                else
                {
                    WertEinheit	MultiplikandMittlererFaktor = W2.GetConverted(W1.aktEinheit);
                    MultiplikandMittlererFaktor.wert *= W1.wert;
                    return MultiplikandMittlererFaktor;
                }
            }
            else
                return W1 ?? W2;
        }
        #endregion *

        #region Division (/)
        /// <summary>
        /// Two nulls give null. A single null is replaced with a zero in the other operand's unit,
        /// so null / x gives 0 and x / null divides by zero and throws DivideByZeroException.
        /// </summary>
        public static WertEinheit operator /(WertEinheit W1, WertEinheit W2)
        {
            if (W1 as object == null && W2 as object == null)
            {
                return null;
            }
            else
            {
                if (W1 as object == null)
                    W1 = new WertEinheit(W2.AktEinheit);
                else if (W2 as object == null)
                    W2 = new WertEinheit(W1.AktEinheit);
            }

            // The result keeps a unit even though it is a ratio. Example: 120 at Faktor 1 divided
            // by 2 at Faktor 60 converts the 2 to 120 and gives 1 at Faktor 1.
            if (W1.FaktorGrößerAls(W2))
            {
                WertEinheit Dividend = W1.GetConverted(W2.aktEinheit);
                Dividend.wert = Dividend.wert / W2.wert;
                return Dividend;
            }
            else
            {
                WertEinheit	Divisor = W2.GetConverted(W1.aktEinheit);
                Divisor.wert = W1.wert / Divisor.wert;
                return Divisor;
            }
        }
        #endregion

        #region *
        /// <summary>
        /// Dieser Operator garantiert, daß der einheitslose Wert als Multiplikand fungiert.
        /// </summary>
        public static WertEinheit operator *(WertEinheit W1, decimal D)
        {
            // Returns a new instance with the scaled number and the same unit; a null W1 gives
            // null.
            if (W1 as object != null)
                return new WertEinheit(W1.wert * D, W1.aktEinheit);
            else
                return null;
        }
        /// <summary>
        /// Mirror of the previous operator, so a decimal can stand on either side.
        /// </summary>
        public static WertEinheit operator *(decimal D, WertEinheit W1)
        {
            if (W1 as object != null)
                return new WertEinheit(W1.wert * D, W1.aktEinheit);
            else
                return null;
        }
        #endregion *

        #region /
        /// <summary>
        /// W1 must not be null. The unit is kept and only the number is divided; D = 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static WertEinheit operator /(WertEinheit W1, decimal D)
        {
            return new WertEinheit(W1.wert / D, W1.aktEinheit);
        }
        #endregion /

        #region *
        /// <summary>
        /// W1 must not be null; the number is scaled and the unit kept.
        /// </summary>
        public static WertEinheit operator *(WertEinheit W1, int I)
        {
            return new WertEinheit(W1.wert * I, W1.aktEinheit);
        }
        #endregion *
        #region /
        /// <summary>
        /// decimal divided by int is a decimal division, so 7 ÷ 2 gives 3.5, not 3. GetAverage
        /// relies on this.
        /// </summary>
        public static WertEinheit operator /(WertEinheit W1, int I)
        {
            return new WertEinheit(W1.wert / I, W1.aktEinheit);
        }
        #endregion /

        #endregion numerische Operatoren



        #region Vergleichsoperatoren
        public static bool operator >(WertEinheit W1, WertEinheit W2)
        {
            // A null on either side makes both > and < false.
            if (W1 as Object == null || W2 as Object == null)
                return false;

            try
            {
                // W1 is converted into W2's unit first, so 1 at Faktor 60 is greater than 59 at
                // Faktor 1.
                return W1.GetConverted(W2.aktEinheit).wert > W2.wert;
            }
            catch
            {
                // When conversion fails because of different categories or a missing unit, the raw
                // numbers are compared without regard to their units.
                return W1.wert > W2.wert;
            }
        }
        public static bool operator <(WertEinheit W1, WertEinheit W2)
        {
            if (W1 as Object == null || W2 as Object == null)
                return false;

            try
            {
                return W1.GetConverted(W2.aktEinheit).wert < W2.wert;
            }
            catch
            {
                // Same fallback as in >: raw numbers decide when no conversion is possible.
                return W1.wert < W2.wert;
            }
        }



        /// <summary>
        /// Defined as the negation of &lt;, so with a null operand both &gt;= and &lt;= return true
        /// while &gt; and &lt; return false.
        /// </summary>
        public static bool operator >=(WertEinheit W1, WertEinheit W2)
        {
            return !(W1 < W2);
        }
        public static bool operator <=(WertEinheit W1, WertEinheit W2)
        {
            return !(W1 > W2);
        }
        #endregion Vergleichsoperatoren

        #endregion Operatoren

        #region Statische Methoden
        public static WertEinheit Parse(string Werteinheit)
        {
            // Expects text in the form produced by ToString: the number, one space, then the
            // unit's match code; tokens after the second are ignored.
            string[] Parameter = Werteinheit.Split(new char[]{' '});
            decimal Wert;
            Einheit E;
            try
            {
                // decimal.Parse uses the current culture's number format.
                Wert = decimal.Parse(Parameter[0]);
                E = EinheitenTabelle.LadeEinheitDurchMatchCode(Parameter[1]);
            }
            catch(System.Exception exc)
            {
                // Every failure, such as a missing second token or an unparsable number, is
                // reported as one InvalidCastException.
                throw new InvalidCastException(Sprachtools.Translate("Der übergebene Wert ist ungültig und kann nicht zu WertEinheit umgewandelt werden."));
            }

            return new WertEinheit(Wert, E);
        }


        /// <summary>
        /// Quotient zweier Werteinheiten derselben Kategorie als Kommazahl (ohne Runden).
        /// </summary>
        public static decimal Dividieren(WertEinheit W1, WertEinheit W2) => Dividieren(W1, W2, false, false);

        /// <summary>
        /// Diese Funktion dividiert die eine Werteinheit durch die andere.
        /// Wird als Operator '/' verwendet, so entsteht immer ein Wert mit Kommazahl.
        /// Dieser Funktion gibt eine Ganzzahl zurück, die entsprechend aufgerundet oder abgerundet werden kann.
        /// </summary>
        /// <param name="Aufrunden">True, wenn eine AUfrundung erfolgen soll.</param>
        public static decimal Dividieren(WertEinheit W1, WertEinheit W2,
            bool GanzzahlZurück, bool Aufrunden)
        {
            // A null operand throws ArithmeticException even though no zero value is involved.
            if (W1 as object == null || W2 as object == null)
            {
                throw new ArithmeticException(Sprachtools.Translate("Division durch Null ist auch für Werteinheiten nicht erlaubt."));
            }
            // Both values need a unit; the categories are compared with ==.
            if (W1.AktEinheit.Kategorie == W2.AktEinheit.Kategorie)
            {
                // Uses the / operator, whose result number is the ratio of the two values in a
                // common unit.
                WertEinheit WE = W1 / W2;
                // Rounding goes through double. Example: 150 at Faktor 1 divided by 1 at Faktor 60
                // gives 150 ÷ 60 = 2.5, returned as 3 when rounding up and 2 when rounding down.
                if (GanzzahlZurück)
                    WE.Wert = (decimal)(Aufrunden ? Math.Ceiling((double)WE.Wert) : Math.Floor((double)WE.Wert));

                return WE.Wert;
            }
            else
                throw new ArithmeticException(Sprachtools.Translate("Unterschiedliche Kategorien können nicht dividiert werden."));
        }

        public static WertEinheit GetAverage(params WertEinheit[] Werte)
        {
            // An empty array yields null; a null array throws.
            if (Werte.Length < 1)
                return null;

            // The running sum uses +, so entries in other units are converted, unitless entries
            // are dropped from the sum but still counted, and null entries are skipped by + but
            // also counted.
            WertEinheit Average = Werte[0];
            for (int i = 1; i < Werte.Length; ++i)
            {
                Average += Werte[i];
            }
            // Divides by the entry count through the int operator. Example: 60 at Faktor 1 and 2
            // at Faktor 60 sum to 180 at Faktor 1, and the average is 90 at Faktor 1.
            return Average / Werte.Length;
        }



        /// <summary>
        /// Gibt eine Kopie der Werteinheit zurück, die bei gleicher Kategorie in die angegebene Einheit umgerechnet wird.
        /// Ist keine Werteinheit vorhanden, wird eine mit dem Wert 0 in der angegebenen Einheit erzeugt.
        /// </summary>
        public static WertEinheit GetNullsafeWerteinheit(WertEinheit WE, Einheit E)
        {
            // Both null gives null; a missing value with a unit becomes a zero in that unit.
            if (WE == null)
            {
                if (E == null)
                {
                    return null;
                }
                return new WertEinheit(E);
            }

            // Works on a copy so the caller's instance keeps its unit and number.
            WertEinheit We = new WertEinheit(WE);
            if (E != null)
            {
                // A WE without a unit is left unconverted. Units of another category are left
                // unconverted instead of throwing.
                if (We.aktEinheit != null && We.aktEinheit.ID != E.ID && We.aktEinheit.Kategorie.ID == E.Kategorie.ID)
                    We.ConvertTo(E);
            }

            return We;
        }

        /// <summary>
        /// Gibt eine Kopie der Werteinheit zurück, die bei gleicher Kategorie in die Einheit mit der angegebenen ID umgerechnet wird.
        /// </summary>
        public static WertEinheit GetNullsafeWerteinheit(WertEinheit WE, int EinheitID)
        {
            // Loads the unit by ID and applies the rules of the Einheit overload.
            return GetNullsafeWerteinheit(WE, EinheitenTabelle.LadeEinheitDurchID(EinheitID, true));
        }

        public static WertEinheit GetWertEinheit(decimal Val, int EinheitID)
        {
            // The loaded unit is used as is; if the loader returns null, the result is unitless.
            Einheit e = EinheitenTabelle.LadeEinheitDurchID(EinheitID);
            return new WertEinheit(Val, e);
        }

        /// <summary>
        /// Vergleicht 2 Werteinheiten miteinander und gibt das größere Objekt zurück.
        /// </summary>
        public static WertEinheit Max(WertEinheit W1, WertEinheit W2)
        {
            // Because > is false when either side is null, Max returns W2 whenever one operand is
            // null, so Max(x, null) gives null.
            return W1 > W2 ? W1 : W2;
        }


        /// <summary>
        /// Vergleicht 2 Werteinheiten miteinander und gibt das kleinere Objekt zurück.
        /// </summary>
        public static WertEinheit Min(WertEinheit W1, WertEinheit W2)
        {
            // Same null behaviour as Max: Min(x, null) returns null because < is false.
            return W1 < W2 ? W1 : W2;
        }

        /// <summary>
        /// Gibt eine Zeiteinheit mit der größten rangierenden Einheit am Stück zurück.
        /// </summary>
        public static WertEinheit MinimierteZeitEinheit(decimal Sekunden)
        {
            // The fraction of the seconds is dropped by the int cast, and the sign is kept apart
            // and reapplied at the end. ID 11 is the unit the seconds are taken in.
            int Vorzeichen = Math.Sign(Sekunden);
            decimal rgb = (int)Math.Abs(Sekunden);
            Einheit e = EinheitenTabelle.LadeEinheitDurchID(11);

            // Moves to ID 12 by dividing by 60 when above 3600 or a whole multiple of 60. Example:
            // 90 stays 90 in ID 11, while 0 passes this test and ends as 0 in ID 12.
            if (rgb > new decimal(3600) || (int)rgb % 60 == 0)
            {
                e = EinheitenTabelle.LadeEinheitDurchID(12);
                rgb = rgb / new decimal(60);
                // Moves on to ID 13 when above 119 or a positive multiple of 60. Example: 7200
                // seconds give 120, which is above 119, so the result is 2 in ID 13.
                if (rgb > new decimal(119) || (rgb > decimal.Zero && (int)rgb % 60 == 0))
                {
                    e = EinheitenTabelle.LadeEinheitDurchID(13);
                    rgb = rgb / new decimal(60);
                    // Moves on to ID 14 when above 47 or a positive multiple of 24. Example:
                    // 172800 seconds give 2880, then 48, then 2 in ID 14.
                    if (rgb > new decimal(47) || (rgb > decimal.Zero && (int)rgb % 24 == 0))
                    {
                        e = EinheitenTabelle.LadeEinheitDurchID(14);
                        rgb = rgb / new decimal(24);
                    }
                }
            }
            // Non-whole quotients are kept; 4000 seconds give 66.666… in ID 12, since 66 is
            // neither above 119 nor a multiple of 60.
            return new WertEinheit(Vorzeichen == -1 ? decimal.Negate(rgb) : rgb, e);
        }

        public static WertEinheit MinimierteZeitEinheit(WertEinheit Zeiteinheit)
        {
            // Copies before converting so the caller's value is not changed; a unitless value or
            // another category makes ConvertTo throw.
            WertEinheit WE = new WertEinheit(Zeiteinheit);
            WE.ConvertTo(EinheitenTabelle.LadeEinheitDurchID(11));
            return MinimierteZeitEinheit(WE.Wert);
        }

        /// <summary>
        /// Diese Funktion multipliziert die eine Werteinheit mit der anderen
        /// und kann zusätzlich umrechnen.
        /// Alle Einheiten müssen der selben Kategorie angehören, einen Einzelwert mit Einheit
        /// oder einen Einheitsbezug angeben.
        /// </summary>
        /// <param name="UrsprungsBezug">Muss mit der gleichen Einheit wie die Einheit hinterlegt sein, die umgerechnet werden soll.</param>
        public static WertEinheit Multiplizieren(WertEinheit W1, WertEinheit W2,
            WertEinheit UrsprungsBezug)
        {
            // If any of the three values is null, the result is W1 ?? W2, so a missing
            // UrsprungsBezug returns W1 unchanged.
            if (W1 as object != null && W2 as object != null && UrsprungsBezug as object != null)
            {
                // Same category: plain multiplication through the * operator, keeping the unit
                // with the smaller Faktor.
                if (W1.AktEinheit.Kategorie.ID == W2.AktEinheit.Kategorie.ID)
                {
                    return W1 * W2;
                }
                else if (W1.AktEinheit.Kategorie.ID == UrsprungsBezug.AktEinheit.Kategorie.ID)
                {
                    // Otherwise W1 is multiplied with the reference value of its own category, and
                    // that number scales W2 in W2's unit.
                    WertEinheit Zeit = W1 * UrsprungsBezug;
                    if (Zeit as object != null)
                        return W2 * Zeit.Wert;
                    else
                        return null;
                }
                else
                    throw new ApplicationException(Sprachtools.Translate("Keine Umrechnung möglich da die umzurechnende Einheit nicht die selbe Kategorie\nwie die Ursprungseinheit verwendet."));
            }
            else
                return W1 ?? W2;
        }

        /// <summary>
        /// Konvertiert die angegebene Zeit in Umsetzungszeit.
        /// </summary>
        public static string Time2String(WertEinheit Zeit, int MaxEinheit)
        {
            // Works on a copy and formats the absolute value; the sign is restored as a "- "
            // prefix at the end.
            WertEinheit WE = new WertEinheit(Zeit);
            bool negativ = false;
            #region Negativ?
            if (WE.Wert < decimal.Zero) {
                negativ = true;
                WE.Wert = decimal.Zero - WE.Wert;
            }
            #endregion Negativ?

            #region Erg
            string Erg = "";
            try
            {
                WE.ConvertTo(EinheitenTabelle.LadeEinheitDurchID(11));
                // Converts to ID 11 and truncates to whole seconds through the uint cast, then
                // formats with no fraction.
                Erg = Time2String((uint)WE.Wert, MaxEinheit);
            }
            catch
            {
            }
            #endregion

            #region Negativ?
            // Any failure leaves Erg empty, so a failing negative input still returns "- ".
            if (negativ)
                return "- " + Erg;
            else
            #endregion Negativ?
            
                return Erg;
        }

        public static string Time2String(uint Zeit_in_sec, int MaxEinheit)
        {
            return Time2String(Zeit_in_sec, 0, MaxEinheit);
        }

        public static string Time2String(decimal Zeit_in_sec, int MaxEinheit)
        {
            // The sign is dropped here and not added back; −90.5 is formatted like 90.5.
            decimal Betrag = Zeit_in_sec < decimal.Zero ? decimal.Zero - Zeit_in_sec : Zeit_in_sec;
            decimal Ganzzahl = System.Math.Truncate(Betrag);
            try
            {
                // Splits into whole seconds and fraction, for example 90.5 into 90 and 0.5. A
                // whole part beyond the uint range throws OverflowException and is caught, giving
                // an empty string.
                return Time2String(((uint)Ganzzahl), Betrag - Ganzzahl, MaxEinheit);
            }
            catch
            {
                return "";
            }
        }

        public static string Time2String(WertEinheit Zeit, bool NKS, int MaxEinheit)
        {
            WertEinheit WE = new WertEinheit(Zeit);
            bool negativ = false;
            #region Negativ?
            if (WE.Wert < decimal.Zero) {
                negativ = true;
                WE.Wert = decimal.Zero - WE.Wert;
            }
            #endregion Negativ?

            #region Erg
            try
            {
                WE.ConvertTo(EinheitenTabelle.LadeEinheitDurchID(11));
                // With NKS the fraction of the seconds goes through the decimal overload; without
                // it the value is truncated to whole seconds.
                if (NKS)
                    return negativ ? "- " + Time2String(WE.Wert, MaxEinheit) : Time2String(WE.Wert, MaxEinheit);

                return negativ ? "- " + Time2String((uint)WE.Wert, MaxEinheit) : Time2String((uint)WE.Wert, MaxEinheit);
            }
            catch
            {
                // Any failure, including a unitless input or a unit of another category, gives an
                // empty string, even for negative input.
                return "";
            }
            #endregion Erg
        }

        /// <summary>
        /// MaxEinheit is not read and days are not split off, so large values show only hours,
        /// minutes and seconds.
        /// </summary>
        public static string Time2String2(long Zeit_in_sec, decimal NK, int MaxEinheit)
        {
            string erg = "";
            int stunden = 0, minuten = 0, sekunden = 0;

            // The limits are inclusive: 60 is shown as 60 seconds and 3600 as 60 minutes. Negative
            // input lands here and shows as negative seconds.
            if (Zeit_in_sec <= 60)
            {
                sekunden = (int)Zeit_in_sec;
            }
            else if (Zeit_in_sec <= 3600)
            {
                minuten = (int)(Zeit_in_sec / 60);
                sekunden = (int)(Zeit_in_sec % 60);
            }
            else //ne richtig Gebuchte Std + Min
            {
                // Example: 3725 gives 1 hour, (3725 % 3600) / 60 = 2 minutes and 5 seconds.
                stunden = (int)(Zeit_in_sec / 3600);
                minuten = (int)((Zeit_in_sec % 3600) / 60);
                sekunden = (int)(Zeit_in_sec % 3600 % 60);
            }

            // Each part ends with a space and the result is not trimmed, so 120 yields two minutes
            // followed by a trailing space.
            if (stunden > 0)
                erg += string.Format("{0} {1} ", stunden, EinheitenTabelle.LadeEinheitDurchID(13));
            if (minuten > 0)
                erg += string.Format("{0} {1} ", minuten, EinheitenTabelle.LadeEinheitDurchID(12));
            // The seconds part is written when nothing else was, when seconds are set, or when a
            // fraction is present, so 0 still shows as 0 seconds.
            if (erg.Length == 0 || sekunden > 0 || NK > decimal.Zero)
            {
                string Sekunden = sekunden.ToString();
                if (NK > decimal.Zero)
                {
                    // Rounds the seconds plus fraction to the configured MengenAngabenNKS_PPS
                    // decimal places. Example: 5 seconds plus 0.004 at two places gives 5.00,
                    // which equals 5, so the integer text is kept.
                    decimal NKSummiert = decimal.Round(
                        NK + sekunden, ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS);
                    if (NKSummiert != sekunden)
                    {
                        Sekunden = NKSummiert.ToString();
                    }
                }
                erg += string.Format("{0} {1}", Sekunden, EinheitenTabelle.LadeEinheitDurchID(11));
            }

            return erg;
        }

        public static string Time2String(uint Zeit_in_sec, decimal NK, int MaxEinheit)
        {
            // The uint is cast to int for the TimeSpan, which splits the total into days, hours,
            // minutes and seconds.
            TimeSpan ts = new TimeSpan(0, 0, (int)Zeit_in_sec);
            string erg = "";
            int tage = ts.Days;
            int stunden = ts.Hours;
            int minuten = ts.Minutes;
            int sekunden = ts.Seconds;
            // Years are counted as whole blocks of 365 days, for example 800 days give 2 years.
            int jahre = (int)System.Math.Floor(ts.Days / (new decimal(365)));

            // Only MaxEinheit 15 splits off years and reduces the days by 365 per year; 800 days
            // then show as 2 years and 70 days.
            if (MaxEinheit == 15 && jahre > 0)
            {
                erg = erg + jahre.ToString() + " " + EinheitenTabelle.LadeEinheitDurchID(15)?.ToString() + " ";
                tage = tage - jahre * 365;
            }
            else if (MaxEinheit == 14)
            {
                if (jahre > 0)
                {
                    // The days in ts.Days already include the full years, so the total days are
                    // shown as they are.
                    tage = ts.Days;
                }
                // TAGE
            }
            else if (MaxEinheit == 13)
            {
                // MaxEinheit 13 folds days into hours. Example: 90061 seconds are 1 day 1 hour 1
                // minute 1 second and show as 25 hours 1 minute 1 second.
                stunden = stunden + (tage * 24);
                tage = 0;
            }
            else if (MaxEinheit == 12)
            {
                // Minuten darstellen
                stunden = stunden + (tage * 24);
                tage = 0;
                // MaxEinheit 12 folds hours, including former days, into minutes: 90061 seconds
                // show as 1501 minutes 1 second.
                minuten = minuten + (stunden * 60);
                stunden = 0;
            }
            else if (MaxEinheit == 11)
            {
                // Sekunden darstellen
                stunden = stunden + (tage * 24);
                tage = 0;
                minuten = minuten + (stunden * 60);
                stunden = 0;
                // MaxEinheit 11 folds everything into seconds. Any MaxEinheit not handled here
                // shows days, hours, minutes and seconds, like 14.
                sekunden = sekunden + (minuten * 60);
                minuten = 0;
            }

            // Zero parts are skipped, and each unit is written through its string form as loaded
            // by ID.
            if (tage > 0)
                erg += string.Format("{0} {1} ", tage, EinheitenTabelle.LadeEinheitDurchID(14));
            if (stunden > 0)
                erg += string.Format("{0} {1} ", stunden, EinheitenTabelle.LadeEinheitDurchID(13));
            if (minuten > 0)
                erg += string.Format("{0} {1} ", minuten, EinheitenTabelle.LadeEinheitDurchID(12));
            // As in Time2String2, the seconds part appears when the text is still empty, so 0
            // gives 0 seconds.
            if (erg.Length == 0 || sekunden > 0 || NK > decimal.Zero)
            {
                string Sekunden = sekunden.ToString();
                if (NK > decimal.Zero)
                {
                    decimal NKSummiert = decimal.Round(
                        NK + sekunden, ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS);
                    if (NKSummiert != sekunden)
                    {
                        Sekunden = NKSummiert.ToString();
                    }
                }
                erg += string.Format("{0} {1}", Sekunden, EinheitenTabelle.LadeEinheitDurchID(11));
            }
            
            // Trim removes the trailing space left when the last part written was not the seconds.
            return erg.Trim();
        }


        public static WertEinheit UmrechnenGrößereEinheit(WertEinheit WE)
        {
            // A null input gives null; an input without a unit throws when its category is read
            // below.
            if (WE == null)
                return null;

            Einheit eAlt = WE.AktEinheit;

            Einheit Neu = null;

            // Ziehe alle Einheiten zur Selben Kategorie heran
            System.Collections.Generic.List<Einheit> Einheiten = EinheitenTabelle.LadeEinheitenDurchKategorie(eAlt.Kategorie);

            decimal	wert = WE.Wert;
            
            // Ermittle Standardeinheit zur Kategorie
            Einheit StandardEinheit = EinheitenTabelle.LadeStandardEinheit(eAlt.Kategorie);
            
            int	Lizenz = 0;
            // With Lizenz at 0 this returns the input itself when its category has at most one
            // unit.
            if (Einheiten.Count <= Lizenz+1)
                return WE;

            // Gehe jede Einheit durch.
            for (int pos = 0; pos < Einheiten.Count; pos ++)
            {
                // Wenn diese Einheit größer ist, als die alte, die aktuell genommen wird
                if (Einheiten[pos].Faktor > eAlt.Faktor)
                {
                    // Wenn Größte Einheit noch nicht zugewiesen ist, so ist die diese einfach größten Einheit
                    if (Neu == null)
                        Neu = Einheiten[pos];
                    // Gilt diese Einheit jedoch als kleiner, als die vorherige, so wird diese vorherige am Ende wieder als
                    // Einheit genommen.
                    if (Einheiten[pos].Faktor < Neu.Faktor)
                        Neu = Einheiten[pos];
                }
            }

            // wenn von einer kleinen Einheit in große gerechnet wird

            if (Neu != null)
            {
                // Neu is the unit of the same category with the smallest Faktor that is still
                // larger than the current one. Example: with factors 1, 60 and 3600, a value at
                // Faktor 1 moves to Faktor 60.
                decimal	d;
                // In both cases the value is divided by the ratio of the factors.
                if (eAlt.Faktor >= StandardEinheit.Faktor)
                {
                    // The value is divided by the ratio of the factors: 7200 at Faktor 1 with Neu
                    // at Faktor 60 gives 7200 ÷ 60 = 120.
                    d = Neu.Faktor / eAlt.Faktor;
                    wert /= d;
                    eAlt = Neu;
                }
                
                // wenn von groß nach klein gerechnet wird
                else
                {
                    d = Neu.Faktor / eAlt.Faktor;
                    wert /= d;
                    eAlt = Neu;
                }
                // Rounded to six decimal places so repeated steps don't keep long fractions.
                wert = System.Math.Round(wert, 6);
                return new WertEinheit(wert, eAlt);
            }
            else
            {
                // No larger unit exists, so the same instance comes back; ValidateWerteinheitForDB
                // detects this through the unchanged unit ID.
                return WE;
            }
        }

        public static WertEinheit ValidateWerteinheitForDB(WertEinheit Einheit)
        {
            if (Einheit != null)
            {
                // Works on a copy, so the caller's value keeps its unit even when a larger one is
                // chosen.
                WertEinheit Erg = new WertEinheit(Einheit);
                decimal wert = System.Math.Truncate(Erg.wert);
                // The accepted whole-number range is −9999999999 to 99999999999. Each pass moves
                // one unit up, so a value may climb several units before it fits.
                while (wert > new decimal(99999999999) || wert < new decimal(-9999999999))
                {
                    // A unitless value that is out of range throws here, since EinheitID
                    // dereferences the unit.
                    int id = Erg.EinheitID;
                    Erg = UmrechnenGrößereEinheit(Erg);
                    // An unchanged unit ID means no larger unit exists, so the value cannot be
                    // made to fit and WertEinheitNotValidDBException is thrown.
                    if (Erg.EinheitID == id)
                        throw new WertEinheitNotValidDBException();
                    wert = System.Math.Truncate(Erg.wert);
                }
                // Even a value that needed no step is rounded to six decimal places before it is
                // returned.
                Erg.wert = System.Math.Round(Erg.wert, 6);
                return Erg;
            }
            return null;
        }
        #endregion Statische Methoden

    }

    /// <summary>
    /// Diese Ausnahme wird generiert, wenn die aktuelle Werteinheit
    /// nicht in der Datenbankablage angelegt werden kann.
    /// </summary>
    public class WertEinheitNotValidDBException : System.ApplicationException
    {
        /// <summary>
        /// Default message, translated through Sprachtools, stating that the value is too large and
        /// no larger unit is available.
        /// </summary>
        public WertEinheitNotValidDBException() : base(Sprachtools.Translate("Die Werteinheit kann nicht in der Datenbank gespeichert werden, da deren Wert zu groß ist. Auch ein Umrechnen in eine größere Einheit ist nicht möglich."))
        {
        }

        /// <summary>
        /// Lets the caller supply its own message text.
        /// </summary>
        public WertEinheitNotValidDBException(string MSG)
            : base(MSG)
        {
        }
    }

    /// <summary>
    /// Fungiert als Enumeration für die Art einer Einheit.
    /// </summary>
    public class EinheitKategorie : EnumWrapper
    {

        /// <summary>
        /// Each category is a public static instance with a fixed ID from 1 to 9 and a name
        /// translated when the type is initialised; these fields are not read-only.
        /// </summary>
        public static EinheitKategorie Länge = new EinheitKategorie(1, Sprachtools.Translate("Länge"));
        public static EinheitKategorie Zeit = new EinheitKategorie(2, Sprachtools.Translate("Zeit"));
        public static EinheitKategorie Gewicht = new EinheitKategorie(3, Sprachtools.Translate("Masse (Gewicht)"));
        public static EinheitKategorie Fläche = new EinheitKategorie(4, Sprachtools.Translate("Fläche"));
        public static EinheitKategorie Volumen = new EinheitKategorie(5, Sprachtools.Translate("Volumen"));
        public static EinheitKategorie Menge = new EinheitKategorie(6, Sprachtools.Translate("Menge"));
        public static EinheitKategorie Sonstige = new EinheitKategorie(7, Sprachtools.Translate("Sonstige"));
        public static EinheitKategorie Zeitraum = new EinheitKategorie(8, Sprachtools.Translate("Zeitraum"));
        public static EinheitKategorie Verpackung = new EinheitKategorie(9, Sprachtools.Translate("Verpackung (Behälter)"));
        /// <summary>
        /// A list that holds only the Sonstige category.
        /// </summary>
        public static System.Collections.Generic.List<EinheitKategorie> LeereEinheitZulässig = new System.Collections.Generic.List<EinheitKategorie>() { EinheitKategorie.Sonstige };

        /// <summary>
        /// The constructor is private, so the instances declared above are the only ones.
        /// </summary>
        private EinheitKategorie(int Val, string Name)
            : base(Val, Name, null)
        {
        }


        /// <summary>
        /// Gibt einen String zur Kennzeichnung der Einheitskategorie zurück.
        /// </summary>
        public string Bezeichnung
        {
            get
            {
                // Returns the base class's Bezeichnung.
                return base.Bezeichnung;
            }
            // The setter discards any value assigned.
            set
            {
            }
        }

        public static new EinheitKategorie GetByID(int Val)
        {
            // Looks the ID up through EnumWrapper; the as-cast yields null when the lookup gives
            // nothing of this type.
            return EnumWrapper.GetByID(typeof(EinheitKategorie), Val) as EinheitKategorie;
        }

        public static new EinheitKategorie[] GetValues()
        {
            // The as-cast returns null if EnumWrapper's result is not an EinheitKategorie array.
            return EnumWrapper.GetValues(typeof(EinheitKategorie)) as EinheitKategorie[];
        }


        /// <summary>
        /// Gibt wahr zurück, falls es sich bei angegebenen Instanzen um den gleichen Wert handelt. Null-safe.
        /// </summary>
        public static bool SindGleich(EinheitKategorie A, EinheitKategorie B)
        {
            // Two nulls or A == B count as equal; otherwise two non-null instances are equal when
            // their IDs match, and a single null is never equal.
            if ((A == null && B == null) || A == B)
            {
                return true;
            }
            else if (A != null && B != null && A.ID == B.ID)
            {
                return true;
            }
            return false;
        }
    }

}
