/*
 * Defines a closed set of 33 typed status values on top of EnumWrapper, with static predicates
 * that turn a status into yes/no answers. The status families are the name prefixes AG_, MAT_, FL_
 * and BG_. Every predicate compares the argument with == against fixed groups of these shared
 * instances. Every predicate except Einbeziehen accepts only one or more families and throws an
 * ApplicationException with a translated message for any other status. GetValues and GetByID hand
 * out the same instances declared here, so callers can compare results directly against the static
 * fields.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Enumerations
{
    /// <summary>
    /// Instances can only be created inside this class, so the static fields below are the complete
    /// set of values a caller can obtain.
    /// </summary>
    public class KalkulationStatus : EnumWrapper
    {
        /// <summary>
        /// The int becomes the value that GetByID looks up. The third base argument is always null
        /// here.
        /// </summary>
        private KalkulationStatus(int val, String bez) : base(val, bez, null)
        {
        }

        /// <summary>
        /// Hides the base GetValues and casts the array the base builds for this type, so callers
        /// get KalkulationStatus[] and need no cast of their own.
        /// </summary>
        public new static KalkulationStatus[] GetValues()
        {
            return (KalkulationStatus[])GetValues(typeof(KalkulationStatus));
        }

        /// <summary>
        /// Hides the base lookup and casts the result. The val argument is matched against the ints
        /// passed to the constructor below, for example GetByID(13) for MAT_nonOptional.
        /// </summary>
        public new static KalkulationStatus GetByID(int val)
        {
            return (KalkulationStatus)GetByID(typeof(KalkulationStatus), val);
        }

        /// <summary>
        /// Ids run 0 to 32 without gaps. Names follow a pattern: the family prefix, then optional
        /// or nonOptional, then selected or nonSelected for optional items, then the available
        /// el/fl or el/ek parts, and finally which part is marked Selected. The three Variante
        /// values (30–32) are absent from every predicate list, so most methods throw for them.
        /// </summary>
        public static KalkulationStatus
            AG_nonOptional_el_elSelected = new KalkulationStatus(0, ""),
            AG_nonOptional_fl_flSelected = new KalkulationStatus(1, ""),
            AG_nonOptional_el_fl = new KalkulationStatus(2, ""),
            AG_nonOptional_el_fl_elSelected = new KalkulationStatus(3, ""),
            AG_nonOptional_el_fl_flSelected = new KalkulationStatus(4, ""),
            AG_optional_nonSelected_el = new KalkulationStatus(5, ""),
            AG_optional_nonSelected_fl = new KalkulationStatus(6, ""),
            AG_optional_selected_el_elSelected = new KalkulationStatus(7, ""),
            AG_optional_selected_fl_flSelected = new KalkulationStatus(8, ""),
            AG_optional_nonSelected_el_fl = new KalkulationStatus(9, ""),
            AG_optional_selected_el_fl = new KalkulationStatus(10, ""),
            AG_optional_selected_el_fl_elSelected = new KalkulationStatus(11, ""),
            AG_optional_selected_el_fl_flSelected = new KalkulationStatus(12, ""),
            MAT_nonOptional = new KalkulationStatus(13, ""),
            MAT_optional_nonSelected = new KalkulationStatus(14, ""),
            MAT_optional_selected = new KalkulationStatus(15, ""),
            FL_selected = new KalkulationStatus(16, ""),
            BG_nonOptional_el_elSelected = new KalkulationStatus(17, ""),
            BG_nonOptional_ek_ekSelected = new KalkulationStatus(18, ""),
            BG_nonOptional_el_ek = new KalkulationStatus(19, ""),
            BG_nonOptional_el_ek_elSelected = new KalkulationStatus(20, ""),
            BG_nonOptional_el_ek_ekSelected = new KalkulationStatus(21, ""),
            BG_optional_nonSelected_el = new KalkulationStatus(22, ""),
            BG_optional_nonSelected_ek = new KalkulationStatus(23, ""),
            BG_optional_nonSelected_el_ek = new KalkulationStatus(24, ""),
            BG_optional_selected_el_elSelected = new KalkulationStatus(25, ""),
            BG_optional_selected_ek_ekSelected = new KalkulationStatus(26, ""),
            BG_optional_selected_el_ek = new KalkulationStatus(27, ""),
            BG_optional_selected_el_ek_elSelected = new KalkulationStatus(28, ""),
            BG_optional_selected_el_ek_ekSelected = new KalkulationStatus(29, ""),
            MAT_optional_nonSelectedVariante = new KalkulationStatus(30, ""),
            BG_optional_nonSelectedVariante = new KalkulationStatus(31, ""),
            AG_optional_nonselectedVariante = new KalkulationStatus(32, "");

        /// <summary>
        /// Gives false only for the seven optional_nonSelected statuses of the AG, MAT and BG
        /// families. It never throws, and everything else gives true, including FL_selected and the
        /// three Variante values. Example: MAT_optional_nonSelected gives false, but
        /// MAT_optional_nonSelectedVariante falls through to the else branch and gives true.
        /// </summary>
        public static bool Einbeziehen(KalkulationStatus ks)
        {
            if (ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl ||
                ks == MAT_optional_nonSelected ||
                ks == BG_optional_nonSelected_el ||
                ks == BG_optional_nonSelected_ek ||
                ks == BG_optional_nonSelected_el_ek)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Accepts the thirteen AG statuses other than AG_optional_nonselectedVariante. The result
        /// is true only for the four whose name ends in el_elSelected or el_fl_elSelected, and
        /// false for the other nine. Its true and false groups are identical to those of
        /// IsTechPosEigenOrFremd, so a change to one list usually needs the same change in the
        /// other.
        /// </summary>
        public static bool MustShowMaterialUndBaugruppen(KalkulationStatus ks)
        {
            if (ks == AG_nonOptional_el_elSelected ||
                ks == AG_nonOptional_el_fl_elSelected ||
                ks == AG_optional_selected_el_elSelected ||
                ks == AG_optional_selected_el_fl_elSelected)
            {
                return true;
            }
            else if (ks == AG_nonOptional_fl_flSelected ||
                ks == AG_nonOptional_el_fl ||
                ks == AG_nonOptional_el_fl_flSelected ||
                ks == AG_optional_selected_fl_flSelected ||
                ks == AG_optional_selected_el_fl ||
                ks == AG_optional_selected_el_fl_flSelected ||
                ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl)
            {
                return false;
            }
            else
            {
                // Reached for any status outside the thirteen AG values listed above, including
                // AG_optional_nonselectedVariante and every MAT_, FL_ or BG_ status.
                throw new ApplicationException(Sprachtools.Translate("Nur AG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// The mirror of MustShowMaterialUndBaugruppen for the fl side. It gives true only for the
        /// four AG statuses ending in flSelected. The nine other accepted AG statuses give false,
        /// including AG_nonOptional_el_fl and AG_optional_selected_el_fl, where neither part is
        /// marked selected. Any status outside these thirteen throws.
        /// </summary>
        public static bool MustShowFremdleistung(KalkulationStatus ks)
        {
            if (ks == AG_nonOptional_fl_flSelected ||
                ks == AG_nonOptional_el_fl_flSelected ||
                ks == AG_optional_selected_fl_flSelected ||
                ks == AG_optional_selected_el_fl_flSelected)
            {
                return true;
            }
            else if (ks == AG_nonOptional_el_elSelected ||
                ks == AG_nonOptional_el_fl_elSelected ||
                ks == AG_optional_selected_el_elSelected ||
                ks == AG_optional_selected_el_fl_elSelected ||
                ks == AG_nonOptional_el_fl ||
                ks == AG_optional_selected_el_fl ||
                ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur AG_? - Stati für diese Methode verwenden!"));
            }

        }

        /// <summary>
        /// Splits the BG statuses the same way MustShowMaterialUndBaugruppen splits AG. True for
        /// the four ending in el_elSelected or el_ek_elSelected, false for the other nine BG
        /// statuses. BG_optional_nonSelectedVariante and all non-BG statuses throw. The groups
        /// match IsBgPosEigenOrLager exactly.
        /// </summary>
        public static bool MustShowBaugruppenPositionen(KalkulationStatus ks)
        {
            if (ks == BG_nonOptional_el_elSelected ||
                ks == BG_nonOptional_el_ek_elSelected ||
                ks == BG_optional_selected_el_elSelected ||
                ks == BG_optional_selected_el_ek_elSelected)
            {
                return true;
            }
            else if (ks == BG_nonOptional_ek_ekSelected ||
                ks == BG_nonOptional_el_ek ||
                ks == BG_nonOptional_el_ek_ekSelected ||
                ks == BG_optional_selected_ek_ekSelected ||
                ks == BG_optional_selected_el_ek ||
                ks == BG_optional_selected_el_ek_ekSelected ||
                ks == BG_optional_nonSelected_el ||
                ks == BG_optional_nonSelected_ek ||
                ks == BG_optional_nonSelected_el_ek)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur BG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// Uses the same thirteen accepted AG statuses and the same four true cases (those marked
        /// elSelected) as MustShowMaterialUndBaugruppen, so both methods always agree for any AG
        /// input.
        /// </summary>
        public static bool IsTechPosEigenOrFremd(KalkulationStatus ks)
        {
            if (ks == AG_nonOptional_el_elSelected ||
                ks == AG_nonOptional_el_fl_elSelected ||
                ks == AG_optional_selected_el_elSelected ||
                ks == AG_optional_selected_el_fl_elSelected)
            {
                return true;
            }
            else if (ks == AG_nonOptional_fl_flSelected ||
                ks == AG_nonOptional_el_fl ||
                ks == AG_nonOptional_el_fl_flSelected ||
                ks == AG_optional_selected_fl_flSelected ||
                ks == AG_optional_selected_el_fl ||
                ks == AG_optional_selected_el_fl_flSelected ||
                ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur AG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// Gives the same answers as MustShowBaugruppenPositionen. True only for the four BG
        /// statuses marked elSelected, false for the other nine BG statuses, and an exception for
        /// anything else.
        /// </summary>
        public static bool IsBgPosEigenOrLager(KalkulationStatus ks)
        {
            if (ks == BG_nonOptional_el_elSelected ||
                ks == BG_nonOptional_el_ek_elSelected ||
                ks == BG_optional_selected_el_elSelected ||
                ks == BG_optional_selected_el_ek_elSelected)
            {
                return true;
            }
            else if (ks == BG_nonOptional_ek_ekSelected ||
                ks == BG_nonOptional_el_ek ||
                ks == BG_nonOptional_el_ek_ekSelected ||
                ks == BG_optional_selected_ek_ekSelected ||
                ks == BG_optional_selected_el_ek ||
                ks == BG_optional_selected_el_ek_ekSelected ||
                ks == BG_optional_nonSelected_el ||
                ks == BG_optional_nonSelected_ek ||
                ks == BG_optional_nonSelected_el_ek)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur BG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// Gives false only for AG_nonOptional_el_fl and AG_optional_selected_el_fl. These two
        /// carry both el and fl but no Selected marker and are not nonSelected, so no part has been
        /// chosen for an item that needs one. The other eleven AG statuses give true, including the
        /// nonSelected ones. AG_optional_nonselectedVariante throws.
        /// </summary>
        public static bool HasTechPosKonsistentStatus(KalkulationStatus ks)
        {
            if (ks == AG_nonOptional_el_elSelected ||
                ks == AG_nonOptional_fl_flSelected ||
                ks == AG_nonOptional_el_fl_elSelected ||
                ks == AG_nonOptional_el_fl_flSelected ||
                ks == AG_optional_selected_el_elSelected ||
                ks == AG_optional_selected_fl_flSelected ||
                ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl ||
                ks == AG_optional_selected_el_fl_elSelected ||
                ks == AG_optional_selected_el_fl_flSelected)
            {
                return true;
            }
            else if (ks == AG_nonOptional_el_fl ||
                ks == AG_optional_selected_el_fl)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur AG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// Has no false branch. Each of the three plain MAT statuses gives true, and anything else,
        /// including MAT_optional_nonSelectedVariante, throws. The method therefore works as a
        /// family check rather than a real yes/no test.
        /// </summary>
        public static bool HasMatPosKonsitentStatus(KalkulationStatus ks)
        {
            if (ks == MAT_nonOptional ||
                ks == MAT_optional_nonSelected ||
                ks == MAT_optional_selected)
            {
                return true;
            }

            // Reached for every non-MAT status and for MAT_optional_nonSelectedVariante, because
            // that value is not in the list above.
            throw new ApplicationException(Sprachtools.Translate("Nur MAT_? - Stati für diese Methode verwenden!"));
        }

        /// <summary>
        /// FL has a single status, so this gives true for FL_selected and throws for everything
        /// else. It never returns false.
        /// </summary>
        public static bool HasFremdleistungKonsitentStatus(KalkulationStatus ks)
        {
            if (ks == FL_selected)
            {
                return true;
            }
            throw new ApplicationException(Sprachtools.Translate("Nur FL_? - Stati für diese Methode verwenden!"));
        }

        /// <summary>
        /// The BG counterpart of HasTechPosKonsistentStatus. It gives false only for
        /// BG_nonOptional_el_ek and BG_optional_selected_el_ek, where both el and ek are present
        /// and neither is marked selected. It gives true for the other eleven BG statuses, and
        /// BG_optional_nonSelectedVariante throws.
        /// </summary>
        public static bool HasBaugruppeKonsitentStatus(KalkulationStatus ks)
        {
            if (ks == BG_nonOptional_el_elSelected ||
                ks == BG_nonOptional_ek_ekSelected ||
                ks == BG_nonOptional_el_ek_elSelected ||
                ks == BG_nonOptional_el_ek_ekSelected ||
                ks == BG_optional_selected_el_elSelected ||
                ks == BG_optional_selected_ek_ekSelected ||
                ks == BG_optional_nonSelected_el ||
                ks == BG_optional_nonSelected_ek ||
                ks == BG_optional_nonSelected_el_ek ||
                ks == BG_optional_selected_el_ek_elSelected ||
                ks == BG_optional_selected_el_ek_ekSelected)
            {
                return true;
            }
            else if (ks == BG_nonOptional_el_ek ||
                ks == BG_optional_selected_el_ek)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur BG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// A nonOptional material counts as selected, so both MAT_nonOptional and
        /// MAT_optional_selected give true and only MAT_optional_nonSelected gives false. The
        /// Variante material status throws.
        /// </summary>
        public static bool IsMatPosSelected(KalkulationStatus ks)
        {
            if (ks == MAT_nonOptional ||
                ks == MAT_optional_selected)
            {
                return true;
            }
            else if (ks == MAT_optional_nonSelected)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur MAT_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// True for all ten AG statuses that are not nonSelected, whether or not a part is marked.
        /// For example, AG_nonOptional_el_fl gives true here even though HasTechPosKonsistentStatus
        /// gives false for it. Only the three AG_optional_nonSelected statuses give false, and
        /// AG_optional_nonselectedVariante throws.
        /// </summary>
        public static bool IsTechPosSelected(KalkulationStatus ks)
        {
            if (ks == AG_nonOptional_el_elSelected ||
                ks == AG_nonOptional_fl_flSelected ||
                ks == AG_nonOptional_el_fl_elSelected ||
                ks == AG_nonOptional_el_fl_flSelected ||
                ks == AG_optional_selected_el_elSelected ||
                ks == AG_optional_selected_fl_flSelected ||
                ks == AG_optional_selected_el_fl_elSelected ||
                ks == AG_optional_selected_el_fl_flSelected ||
                ks == AG_nonOptional_el_fl ||
                ks == AG_optional_selected_el_fl)
            {
                return true;
            }
            else if (ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur AG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// Same rule as IsTechPosSelected for the BG family. The ten BG statuses that are not
        /// nonSelected give true, including the unmarked el_ek ones. The three
        /// BG_optional_nonSelected statuses give false, and the Variante value throws.
        /// </summary>
        public static bool IsBgPosSelected(KalkulationStatus ks)
        {
            if (ks == BG_nonOptional_el_elSelected ||
                ks == BG_nonOptional_ek_ekSelected ||
                ks == BG_nonOptional_el_ek_elSelected ||
                ks == BG_nonOptional_el_ek_ekSelected ||
                ks == BG_optional_selected_el_elSelected ||
                ks == BG_optional_selected_ek_ekSelected ||
                ks == BG_optional_selected_el_ek_elSelected ||
                ks == BG_optional_selected_el_ek_ekSelected ||
                ks == BG_nonOptional_el_ek ||
                ks == BG_optional_selected_el_ek)
            {
                return true;
            }
            else if (ks == BG_optional_nonSelected_el ||
                ks == BG_optional_nonSelected_ek ||
                ks == BG_optional_nonSelected_el_ek)
            {
                return false;
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Nur BG_? - Stati für diese Methode verwenden!"));
            }
        }

        /// <summary>
        /// The only predicate that accepts all four families. It gives true for twelve statuses:
        /// the six AG and BG optional_nonSelected ones, both optional MAT statuses, and the four
        /// el_fl or el_ek statuses with no part marked. It gives false for eighteen: every status
        /// with a Selected marker, plus MAT_nonOptional and FL_selected.
        /// </summary>
        public static bool HasItemMorePossibilities(KalkulationStatus ks)
        {
            // In effect, true means the optional choice or the el/fl or el/ek choice is still
            // open. For example, AG_optional_selected_el_fl gives true, while
            // AG_optional_selected_el_fl_elSelected gives false.
            if (ks == AG_nonOptional_el_fl ||
                ks == AG_optional_nonSelected_el ||
                ks == AG_optional_nonSelected_fl ||
                ks == AG_optional_nonSelected_el_fl ||
                ks == AG_optional_selected_el_fl ||
                ks == MAT_optional_nonSelected ||
                ks == MAT_optional_selected ||
                ks == BG_nonOptional_el_ek ||
                ks == BG_optional_nonSelected_el ||
                ks == BG_optional_nonSelected_ek ||
                ks == BG_optional_nonSelected_el_ek ||
                ks == BG_optional_selected_el_ek)
            {
                return true;
            }
            else if (ks == AG_nonOptional_el_elSelected ||
                ks == AG_nonOptional_fl_flSelected ||
                ks == AG_nonOptional_el_fl_elSelected ||
                ks == AG_nonOptional_el_fl_flSelected ||
                ks == AG_optional_selected_el_elSelected ||
                ks == AG_optional_selected_fl_flSelected ||
                ks == AG_optional_selected_el_fl_elSelected ||
                ks == AG_optional_selected_el_fl_flSelected ||
                ks == MAT_nonOptional ||
                ks == FL_selected ||
                ks == BG_nonOptional_el_elSelected ||
                ks == BG_nonOptional_ek_ekSelected ||
                ks == BG_nonOptional_el_ek_elSelected ||
                ks == BG_nonOptional_el_ek_ekSelected ||
                ks == BG_optional_selected_el_elSelected ||
                ks == BG_optional_selected_ek_ekSelected ||
                ks == BG_optional_selected_el_ek_elSelected ||
                ks == BG_optional_selected_el_ek_ekSelected)
            {
                return false;
            }
            else
            {
                // Reached only by the three Variante statuses (ids 30–32), since the two lists
                // above cover the other thirty values between them. It uses a different message
                // from the family-specific methods.
                throw new ApplicationException(Sprachtools.Translate("Unbekannter KalkulationStatus!"));
            }
        }
    }
}
