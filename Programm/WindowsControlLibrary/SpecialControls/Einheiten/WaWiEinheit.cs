/*
 * Pairs a unit from EinheitenTabelle with a display mode that decides whether it shows as its
 * symbol, its singular name or its plural name. The constructors resolve the unit through the
 * table's static lookups by symbol or name, by ID or from a given object, and use the table's
 * empty unit for null or empty input. Equality has two levels: == compares only unit IDs, while
 * Equals and KomplettGleich also require the same mode. Static helpers convert quantities between
 * units through their factors.
 */
using System;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WindowsControlLibrary.SpecialControls.Einheiten
    {
    [Serializable()]
    public class WaWiEinheit
        {
        /// <summary>
        /// These cached instances are built on first access and keep the Einheit resolved then,
        /// even after EinheitenTabelle.Neuladen replaces the table.
        /// </summary>
        private static WaWiEinheit leereWE;
        private static WaWiEinheit stückWE;
        private static WaWiEinheit stdWE;
        public WaWiEinheit(string Einheit)
            {
            if (string.IsNullOrEmpty(Einheit)) //wenn es leer ist, dann liefert EinheitenTabelle.LadeEinheitDurchMatchCode() ein leeres zurueck
                {
                this.einheit = EinheitenTabelle.LeereEinheit;
                this.modus = WaWiEinheitModus.Einheitenzeichen;
                }
            else
                {
                // The out mode records which text matched: the symbol is compared case-sensitively
                // and wins first, then the name and the plural case-insensitively. If nothing
                // matches, an ArgumentException is thrown.
                this.einheit = EinheitenTabelle.LadeEinheitDurchMatchCode(Einheit, out this.modus);
                }
            }
        public WaWiEinheit(Einheit Einheit)
            {
            if (Einheit == null)
                {
                this.einheit = EinheitenTabelle.LeereEinheit;
                }
            else
                {

                this.einheit = Einheit;
                }
            // A unit passed as an object always gets symbol mode, whatever it is.
            this.modus = WaWiEinheitModus.Einheitenzeichen;
            }
        public WaWiEinheit(string Einheit, WaWiEinheitModus Modus)
            {
            // Unlike the one-argument string constructor, this lookup returns null instead of
            // throwing when nothing matches, and the given mode is kept as it is.
            this.einheit = String.IsNullOrEmpty(Einheit) ? EinheitenTabelle.LeereEinheit : EinheitenTabelle.LadeEinheitDurchMatchCode(Einheit);
            this.modus = Modus;
            }
        public WaWiEinheit(int EinheitID, WaWiEinheitModus Modus)
            {
            // Throws ArgumentException when the ID is valid per DatensatzToolkit.IsValidID but has
            // no unit in the table.
            this.einheit = EinheitenTabelle.LadeEinheitDurchID(EinheitID);
            this.modus = Modus;
            }
        public WaWiEinheit(Einheit Einheit, WaWiEinheitModus Modus)
            {
            this.einheit = Einheit == null ? EinheitenTabelle.LeereEinheit : Einheit;
            this.modus = Modus;
            }
        private Einheit einheit;
        private WaWiEinheitModus modus;
        public Einheit Einheit
            {
            get
                {
                return this.einheit;
                }
            }
        public WaWiEinheitModus Modus
            {
            get
                {
                return this.modus;
                }
            set
                {
                this.modus = value;
                }
            }
        public static WaWiEinheit LeereEinheit => leereWE ?? (leereWE = new WaWiEinheit(EinheitenTabelle.LeereEinheit, WaWiEinheitModus.Einheitenzeichen));

        /// <summary>
        /// Resolves to the piece unit, the same unit as StückEinheit, but cached as a separate
        /// instance.
        /// </summary>
        public static WaWiEinheit StandardEinheit => stdWE ?? (stdWE = new WaWiEinheit(EinheitenTabelle.StückEinheit, WaWiEinheitModus.Einheitenzeichen));

        public static WaWiEinheit StückEinheit => stückWE ?? (stückWE = new WaWiEinheit(EinheitenTabelle.StückEinheit, WaWiEinheitModus.Einheitenzeichen));

        public int ID
            {
            get
                {
                return this.einheit.ID;
                }
            }
        public string Bezeichnung
            {
            get
                {
                // Any mode other than the two name modes falls back to the symbol.
                switch (this.modus)
                    {
                    case WaWiEinheitModus.Bezeichnung:
                        return this.einheit.Bezeichnung;
                    case WaWiEinheitModus.Bezeichnung_MZ:
                        return this.einheit.Bezeichnung_Mehrzahl;
                    default:
                        return this.einheit.Einheitenzeichen;
                    }
                }
            }
        public string Einheitenzeichen
            {
            get
                {
                return this.einheit.Einheitenzeichen;
                }
            }
        public string Bezeichnung_ML(WindowsControlLibrary.Globalization.IsoCode Iso)
            {
            string Rückgabewert;
            switch (this.modus)
                {
                case WaWiEinheitModus.Bezeichnung:
                    Rückgabewert = this.einheit.Bezeichnung_ML(Iso);
                    break;
                case WaWiEinheitModus.Bezeichnung_MZ:
                    Rückgabewert = this.einheit.Bezeichnung_Mehrzahl_ML(Iso);
                    break;
                default:
                    Rückgabewert = this.einheit.Einheitenzeichen_ML(Iso);
                    break;
                }
            // For example, with plural mode and no plural text for the ISO code, the localized
            // symbol is returned instead; symbol mode gets no further fallback.
            if (string.IsNullOrEmpty(Rückgabewert) && modus != WaWiEinheitModus.Einheitenzeichen)// Wenn es keine Bezeichnung gibt, dann nehmen wir die Einheitenzeichen_ML
                {
                Rückgabewert = this.einheit.Einheitenzeichen_ML(Iso);
                }
            return Rückgabewert;
            }
        public override bool Equals(object WE)
            {
            if (!(WE is WaWiEinheit wE))
                {
                return false;
                }
            // Uses the overloaded == for the ID test, so Equals is stricter than ==: the same unit
            // in a different mode is equal by == but not by Equals.
            return wE == this && wE.modus == this.modus;
            }
        public override int GetHashCode()
            {
            // Hashes by unit ID, which stays consistent with both == and Equals, because objects
            // equal under either one share an ID.
            return this.einheit == null ? base.GetHashCode() : this.einheit.ID;
            }
        public static bool operator ==(WaWiEinheit A, WaWiEinheit B)
            {
            // Two nulls are equal, one null is not; otherwise only the unit IDs count.
            return B is null ? A is null : !(A is null) && A.einheit.ID == B.einheit.ID;
            }
        public static bool operator !=(WaWiEinheit A, WaWiEinheit B)
            {
            return !(A == B);
            }
        public static WaWiEinheitModus GetModus(Einheit E, string Wert)
            {
            // An exact, case-sensitive comparison; the singular name is checked before the plural,
            // and any other text yields symbol mode.
            if (E.Bezeichnung == Wert)
                {
                return WaWiEinheitModus.Bezeichnung;
                }
            else if (E.Bezeichnung_Mehrzahl == Wert)
                {
                return WaWiEinheitModus.Bezeichnung_MZ;
                }
            return WaWiEinheitModus.Einheitenzeichen;
            }
        public static bool KomplettGleich(WaWiEinheit A, WaWiEinheit B)
            {
            // Both the null test and the B == null case go through the overloaded operator.
            return A != null ? A.Equals(B) : B == null;
            }

        public static decimal MengeUmrechnen(decimal MengeAlt, WaWiEinheit VonEinheit, WaWiEinheit ZuEinheit)
            {
            if (VonEinheit == null || ZuEinheit == null)
                {
                throw new ApplicationException(Globalization.Sprachtools.Translate("Fehler beim Berechnen der Menge. Mindestens eine Einheit ist nicht gegeben", null));
                }
            // Factors share a common base, so the quantity is scaled by the ratio of source to
            // target factor. For example, 5 in a unit with factor 1000 converted to one with
            // factor 1 gives 5000. A target factor of zero throws DivideByZeroException.
            decimal menge = decimal.Multiply(MengeAlt, VonEinheit.Einheit.Faktor / ZuEinheit.Einheit.Faktor);
            return menge;
            }

        public static decimal MengeUmrechnenMitFaktor(decimal MengeAlt, decimal Faktor)
            {
            // Divides rather than multiplies, so Faktor must be the target-to-source ratio.
            return MengeAlt / Faktor;
            }
        }
    }
