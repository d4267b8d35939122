/*
 * Defines a fixed set of search modes as static Suchart instances, each pairing a numeric id with
 * a display label passed through Sprachtools.Translate when the type is initialized. Lookup by id
 * and listing of all values are routed through the EnumWrapper base, keyed by typeof(Suchart).
 */
using System;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using System.Windows.Forms;

namespace WaWi.Belege.Allgemein
{
    public sealed class Suchart : WindowsControlLibrary.Base.EnumWrapper
    {
        /// <summary>
        /// Private, so the static readonly fields below are the only instances that can exist; the
        /// third base argument is passed as null.
        /// </summary>
        private Suchart(int id, string bez) : base(id, bez, null)
        {
        }

        #region STANDARD

        /// <summary>
        /// Delegates to the base lookup for this type and casts the result, so an id such as 9
        /// resolves to Kundennummer.
        /// </summary>
        public static Suchart GetByID(int val)
        {
            return (Suchart)EnumWrapper.GetByID(typeof(Suchart), val);
        }

        public static Suchart[] GetValues()
        {
            // The base result is cast to a Suchart array for typed callers.
            return (Suchart[])EnumWrapper.GetValues(typeof(Suchart));
        }

        //3) Statische Felder als Enum-Ersatz für anzuzeigende Werte 
        public static readonly Suchart AlleFelder = new Suchart(1, Sprachtools.Translate("Alle Felder"));
        public static readonly Suchart Nummer = new Suchart(2, Sprachtools.Translate("Belegnummer"));
        public static readonly Suchart Nummer2 = new Suchart(3, Sprachtools.Translate("Belegnummer 2"));
        public static readonly Suchart Objekt = new Suchart(4, Sprachtools.Translate("Objektbez."));
        /// <summary>
        /// The ids are not contiguous: none of these fields uses 5.
        /// </summary>
        public static readonly Suchart Bemerkung = new Suchart(6, Sprachtools.Translate("Bemerkung"));
        public static readonly Suchart Lieferort = new Suchart(7, Sprachtools.Translate("Adresse"));
        public static readonly Suchart FirmBez = new Suchart(8, Sprachtools.Translate("Firma"));
        public static readonly Suchart Kundennummer = new Suchart(9, Sprachtools.Translate("GP-Nummer"));
        public static readonly Suchart Vertrag = new Suchart(10, Sprachtools.Translate("Vertrag"));
        public static readonly Suchart Vertreter = new Suchart(11, Sprachtools.Translate("Vertreter"));

        #endregion
    }
}
