/*
 * Abstract hook for opening the Personalabschluss dialog for a monthly or yearly closing through
 * the implementation assigned to the static Instanz. Instanz has no initializer, so it must be set
 * before use.
 */
using System.Collections.Generic;
using Mgmt.Kalender;
using PersonalModul;
using PersonalModul.PersonalEinrichtung.Personalabschluss;

namespace Daten.Mgmt.Personal
{
    public abstract class VerweisManager
    {
        public static VerweisManager Instanz { get; set; }

        public abstract bool ShowPersonalabschlussDialog(Monatsabschluss Monatsabschluss, List<PersonalModul.PersonalEinrichtung.Personalabschluss.Personalabschluss> Personalabschlüsse, PersonalBase SelectedPerson = null, List<ZeitwirtschaftMeldung> LfdMeldungen = null);
        public abstract bool ShowPersonalabschlussDialog(Jahresabschluss Jahresabschluss, List<PersonalModul.PersonalEinrichtung.Personalabschluss.Personalabschluss> Personalabschlüsse, PersonalBase SelectedPerson = null, List<ZeitwirtschaftMeldung> LfdMeldungen = null);
    }
}
