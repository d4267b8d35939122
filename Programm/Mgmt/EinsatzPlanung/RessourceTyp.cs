/*
 * Defines the fixed set of resource types as EnumWrapper instances, each with a numeric value and
 * a translated label; the private constructor allows no other instances, so callers compare them
 * by reference.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Mgmt.EinsatzPlanung
{
    /// <summary>
    /// Type des Ressourceobjekts
    /// </summary>
    public class RessourceTyp : EnumWrapper
    {
        private RessourceTyp(int val, string bez) : base(val, bez)
        {
        }
        /// <summary>
        /// Values 0 to 4 are distinct, and each label is translated once, when the static fields
        /// are initialized.
        /// </summary>
        public static readonly RessourceTyp Mitarbeiter = new RessourceTyp(0, Sprachtools.Translate("Mitarbeiter"));
        public static readonly RessourceTyp Maschine = new RessourceTyp(1, Sprachtools.Translate("Maschinen"));
        public static readonly RessourceTyp Arbeitsplatz = new RessourceTyp(2, Sprachtools.Translate("Arbeitsplätze"));
        public static readonly RessourceTyp Arbeitskraft = new RessourceTyp(3, Sprachtools.Translate("Arbeitskräfte"));
        public static readonly RessourceTyp Leiharbeiter = new RessourceTyp(4, Sprachtools.Translate("Fremdpersonal"));
    }
}
