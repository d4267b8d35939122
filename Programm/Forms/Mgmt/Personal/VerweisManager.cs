/*
 * Offers a monthly or yearly personnel closing through two overloads that share one helper: each
 * overload builds a title and a filter for due closings, then hands its record and its per-person
 * closing action to Abschließen. The helper gathers the people, asks for confirmation, saves the
 * closing record if it is new, and only then closes each person. LfdMeldungen is not used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daten;
using DatabaseLibrary.Base;
using Mgmt.EinsatzPlanung;
using Mgmt.Kalender;
using PersonalModul;
using PersonalModul.Person;
using PersonalModul.PersonalEinrichtung.Personalabschluss;
using WindowsControlLibrary.Globalization;

namespace Forms.Mgmt.Personal
{
    /// <summary>
    /// Die Oberfläche zu den Verweisen des Personalmoduls; das Programm setzt sie beim Start als Instanz.
    /// Einen eigenen Abschlussdialog enthält der Baum nicht: die fälligen Mitarbeiter (oder nur der gewählte)
    /// werden in einer Rückfrage genannt und nach der Bestätigung abgeschlossen.
    /// </summary>
    public class VerweisManager : Daten.Mgmt.Personal.VerweisManager
    {
        /// <summary>
        /// Due entries are those whose closing month lies before the record's month; the title
        /// shows the month as two-digit month, slash, four-digit year.
        /// </summary>
        public override bool ShowPersonalabschlussDialog(Monatsabschluss Monatsabschluss, List<Personalabschluss> Personalabschlüsse, PersonalBase SelectedPerson = null, List<ZeitwirtschaftMeldung> LfdMeldungen = null)
            => Abschließen(Monatsabschluss, Sprachtools.Translate("Monatsabschluss {0}", Monatsabschluss.JahrMonat.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)),
                Personalabschlüsse.Where(p => p.Abschlussmonat < Monatsabschluss.JahrMonat), SelectedPerson, Monatsabschluss.PersonAbschließen);

        /// <summary>
        /// Same as the monthly overload, but due means Abschlussjahr before Jahr.
        /// </summary>
        public override bool ShowPersonalabschlussDialog(Jahresabschluss Jahresabschluss, List<Personalabschluss> Personalabschlüsse, PersonalBase SelectedPerson = null, List<ZeitwirtschaftMeldung> LfdMeldungen = null)
            => Abschließen(Jahresabschluss, Sprachtools.Translate("Jahresabschluss {0}", Jahresabschluss.Jahr),
                Personalabschlüsse.Where(p => p.Abschlussjahr < Jahresabschluss.Jahr), SelectedPerson, Jahresabschluss.PersonAbschließen);

        private static bool Abschließen(Datensatz Abschluss, string Titel, IEnumerable<Personalabschluss> Fällige, PersonalBase SelectedPerson, Action<PersonalBase> PersonAbschließen)
        {
            // A selected person replaces the whole due list. Otherwise the PersonalID goes to the
            // first argument for Mitarbeiter and the second for Leiharbeiter, e.g. Leiharbeiter
            // with ID 7 gives Laden(0, 7).
            List<PersonalBase> personen = SelectedPerson != null ? new List<PersonalBase> { SelectedPerson }
                : Fällige.Select(p => PersonalHelper.Laden(p.RessourceTyp.ID == RessourceTyp.Mitarbeiter.ID ? p.PersonalID : 0,
                    p.RessourceTyp.ID == RessourceTyp.Leiharbeiter.ID ? p.PersonalID : 0)).ToList();
            // With nobody to close, nothing is saved or closed.
            if (personen.Count == 0)
            {
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Es gibt keine Mitarbeiter für den {0}.", Titel), Titel);
                return false;
            }
            // Any answer but Yes returns false before anything is saved.
            if (Daten.VerweisManager.SendMessage(Sprachtools.Translate("{0} durchführen für:\n{1}", Titel, string.Join("\n", personen.Select(p => p.VollName))),
                    Titel, MessageType.Question, MessageOptions.YesNo) != MessageOption.Yes)
                return false;
            if (Abschluss.IsNew)
                Abschluss.Save();
            // If a closing throws, earlier people stay closed and the record stays saved.
            foreach (PersonalBase person in personen)
                PersonAbschließen(person);
            return true;
        }
    }
}
