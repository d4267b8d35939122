/*
 * Creates a PersonalBase as either a Mitarbeiter or a Leiharbeiter, chosen by an explicit
 * PersonalTable value or by which of two IDs passes DatensatzToolkit.IsValidID.
 */
using System;
using WindowsControlLibrary.Globalization;

namespace PersonalModul.Person
{
    public static class PersonalHelper
    {
        /// <summary>
        /// Lädt Personal
        /// </summary>
        /// <param name="PersonalTable">Die Tabelle, in der das Personal geführt wird.</param>
        /// <param name="PersonalID">Die ID des Personals.</param>
        /// <returns>Das geladene Personal.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Die Tabelle ist unbekannt.</exception>
        public static PersonalBase Laden(PersonalTable PersonalTable, int PersonalID)
        {
            if (PersonalTable == PersonalTable.Mitarbeiter)
            {
                return new Mitarbeiter(PersonalID, false, true);
            }
            if (PersonalTable == PersonalModul.PersonalTable.Leiharbeiter)
            {
                return new Leiharbeiter.Leiharbeiter(PersonalID, true);
            }

            // Any PersonalTable value other than Mitarbeiter or Leiharbeiter ends here.
            throw new ArgumentOutOfRangeException("PersonalTable");
        }

        /// <summary>
        /// Exactly one of the two IDs should be valid; PersID is checked before LeiharbeiterID, so
        /// the branches below never see both.
        /// </summary>
        public static PersonalBase Laden(int PersID, int LeiharbeiterID)
        {
            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(PersID) && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(LeiharbeiterID))
            {
                // Both IDs being valid makes the person ambiguous, so it is rejected instead of
                // picking one.
                throw new ArgumentException(Sprachtools.Translate("Das Personal oder Fremdpersonal konnte nicht gefunden werden."));
            }
            else if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(PersID))
            {
                return new Mitarbeiter(PersID, false, true);
            }
            else if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(LeiharbeiterID))
            {
                return new Leiharbeiter.Leiharbeiter(LeiharbeiterID, true);
            }

            // Neither ID valid yields null rather than an exception, so callers must check the
            // result.
            return null;
        }
    }
}
