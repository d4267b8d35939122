/*
 * Defines fixed sets of named values for tasks on top of EnumWrapper: assignment kinds,
 * priorities, target groups and search fields. Each value is a static instance with a number and a
 * name passed through Sprachtools.Translate. Zielgruppe adds behaviour. It walks a task's node
 * tree to find the persons in a group. It checks whether a user is among those persons. It also
 * turns a bitfield into groups and their marker characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace ProjektModul.Aufgaben
{
    public class ZuordnungTyp : EnumWrapper
    {
        /// <summary>
        /// The private constructor makes the static fields below the only instances, so the numbers
        /// 1 to 8 are the full set of values.
        /// </summary>
        private ZuordnungTyp (int Val, string Name) : base(Val, Name){}

        /// <summary>
        /// Names are translated once, during static initialization, so they keep the language that
        /// was active at that moment.
        /// </summary>
        public static readonly ZuordnungTyp Einkaufsbeleg = new ZuordnungTyp(1, Sprachtools.Translate("Einkaufsbeleg"));
        public static readonly ZuordnungTyp Verkaufsbeleg = new ZuordnungTyp(2, Sprachtools.Translate("Verkaufsbeleg"));
        public static readonly ZuordnungTyp Kunde = new ZuordnungTyp(3, Sprachtools.Translate("Kunde"));
        public static readonly ZuordnungTyp Fertigungsauftrag = new ZuordnungTyp(4, Sprachtools.Translate("Fertigungsauftrag"));
        public static readonly ZuordnungTyp Artikel = new ZuordnungTyp(5, Sprachtools.Translate("Artikel"));
        public static readonly ZuordnungTyp Technologie = new ZuordnungTyp(6, Sprachtools.Translate("Technologie"));
        public static readonly ZuordnungTyp Stückliste = new ZuordnungTyp(7, Sprachtools.Translate("Stückliste"));
        public static readonly ZuordnungTyp AlsProjektvorlage =
            new ZuordnungTyp(8, Sprachtools.Translate("Vorlage für Projekt"));
    }

    public class AufgabenPriorität : EnumWrapper
    {
        private AufgabenPriorität(int Val, string Name) : base(Val, Name){}
        public static readonly AufgabenPriorität Niedrig = new AufgabenPriorität(0, Sprachtools.Translate("Niedrig"));
        public static readonly AufgabenPriorität Normal = new AufgabenPriorität(1, Sprachtools.Translate("Normal"));
        public static readonly AufgabenPriorität Hoch = new AufgabenPriorität(2, Sprachtools.Translate("Hoch"));
    }

    public class Zielgruppe : EnumWrapper
    {
        private Zielgruppe(int val, string bez, string Kennung):base(val, bez)
        {
            // FirstOrDefault keeps only the first character of the translated marker, or '\0' when
            // the translation is empty.
            this.Kennung = Kennung.FirstOrDefault();
        }

        public static readonly Zielgruppe Verantwortlicher = new Zielgruppe(0, Sprachtools.Translate("Verantwortlicher"), Sprachtools.TranslateDom(Domain.Marketing, "V"));
        public static readonly Zielgruppe OberaufgabeVerantwortlicher = new Zielgruppe(1, Sprachtools.Translate("Oberaufgabe-Verantwortlicher"), Sprachtools.TranslateDom(Domain.Marketing, "O"));
        public static readonly Zielgruppe ProjektVerantwortlicher = new Zielgruppe(2, Sprachtools.Translate("Projekt-Verantwortlicher"), Sprachtools.TranslateDom(Domain.Marketing, "P"));
        public static readonly Zielgruppe AlleÜbergeordneteVerantwortliche = new Zielgruppe(3, Sprachtools.Translate("Alle übergeordneten Verantwortlichen"), Sprachtools.TranslateDom(Domain.Marketing, "Ü"));
        public static readonly Zielgruppe Ressourcen = new Zielgruppe(4, Sprachtools.Translate("Zugewiesene Ressourcen"), Sprachtools.TranslateDom(Domain.Marketing, "R"));

        public char Kennung { get; }

        /// <summary>
        /// Maps the user's type to a personnel table. It then checks whether an entry with that
        /// table and the user's PersonID is among this group's persons for the task.
        /// </summary>
        public bool UserInZielgruppe(Aufgabe Aufgabe, User User)
        {
            // Any user type other than Mitarbeiter or Leiharbeiter yields null, so such a user can
            // match only entries whose Table is also null.
            var t =(User.Benutzertyp == Benutzertyp.Mitarbeiter)
                    ? PersonalModul.PersonalTable.Mitarbeiter
                    : ((User.Benutzertyp == Benutzertyp.Leiharbeiter) ? PersonalModul.PersonalTable.Leiharbeiter : null);

            return GetPersonen(Aufgabe)
                .Any(a => a.Table == t && a.PersonID == User.PersonID);
        }

        public IEnumerable<(PersonalModul.PersonalTable Table, int PersonID, string Kuerzel)> GetPersonen(Aufgabe Aufgabe)
        {
            // Yields exactly one entry, the task's own responsible person, whatever its value.
            if (this == Verantwortlicher) return new[] { Aufgabe.VerantwortlicherLight };
            if (this == OberaufgabeVerantwortlicher)
            {
                // A task without a parent node has no parent responsible person, so the result is
                // empty.
                if (Aufgabe.Node.Parent != null) return Verantwortlicher.GetPersonen(Aufgabe.Node.Parent.Aufgabe);
                else return Array.Empty<(PersonalModul.PersonalTable Table, int PersonID, string Kuerzel)>();
            }
            if (this == ProjektVerantwortlicher)
            {
                if (Aufgabe.Node.ProjektElement != null) return Verantwortlicher.GetPersonen(Aufgabe.Node.ProjektElement.Aufgabe);
                else return Array.Empty<(PersonalModul.PersonalTable Table, int PersonID, string Kuerzel)>();
            }
            // Walks up the whole parent chain. For task C under B under A, it returns B's and A's
            // responsible persons, and Distinct drops repeats.
            if (this == AlleÜbergeordneteVerantwortliche)
            {
                // getP2 is a plain local function, not an iterator, so calling it inside Concat
                // recurses up the whole chain right away.
                IEnumerable<(PersonalModul.PersonalTable Table, int PersonID, string Kuerzel)> getP2()
                {
                    if (Aufgabe.Node.Parent != null) return AlleÜbergeordneteVerantwortliche.GetPersonen(Aufgabe.Node.Parent.Aufgabe);
                    else return Array.Empty<(PersonalModul.PersonalTable Table, int PersonID, string Kuerzel)>();
                }

                var p = OberaufgabeVerantwortlicher.GetPersonen(Aufgabe);
                return p.Concat(getP2()).Distinct();
            }
            // Reached for Ressourcen and for any value not handled above; resources without a
            // PersonalLight value are skipped.
            return Aufgabe.Ressourcen.Where(s => s.PersonalLight.HasValue).Select(s => s.PersonalLight.Value).Distinct();
        }

        /// <summary>
        /// Keeps each group for which Util.HasFlag reports the group's Bit in the bitfield, in the
        /// order GetValues returns them.
        /// </summary>
        public static IEnumerable<Zielgruppe> GetZielgruppen(int ZielgruppenBitfeld)
            => GetValues<Zielgruppe>().Where(w=>Util.HasFlag(ZielgruppenBitfeld, w.Bit));

        /// <summary>
        /// Joins the Kennung characters of the selected groups into one string, in the order
        /// GetZielgruppen yields them.
        /// </summary>
        public static string GetKennungen(int ZielgruppenBitfeld)
            =>string.Concat(GetZielgruppen(ZielgruppenBitfeld).Select(s=>s.Kennung));

    }

    public class AufgabenSuchfelder : EnumWrapper
    {
        private AufgabenSuchfelder(int Val, string Bez) : base(Val, Bez)
        {
        }

        /// <summary>
        /// The casts turn the base class's untyped lookups into AufgabenSuchfelder results.
        /// </summary>
        public static AufgabenSuchfelder[] GetValues()
            => (AufgabenSuchfelder[])GetValues(typeof(AufgabenSuchfelder));

        public static AufgabenSuchfelder GetByID(int Val)
            => (AufgabenSuchfelder)GetByID(typeof(AufgabenSuchfelder), Val);

        public static readonly AufgabenSuchfelder AlleFelder = new AufgabenSuchfelder(0, Sprachtools.Translate("Alle Felder"));
        public static readonly AufgabenSuchfelder Nummer = new AufgabenSuchfelder(1, Sprachtools.Translate("Nummer"));
        public static readonly AufgabenSuchfelder Bezeichnung = new AufgabenSuchfelder(2, Sprachtools.Translate("Bezeichnung"));
        public static readonly AufgabenSuchfelder Beschreibung = new AufgabenSuchfelder(3, Sprachtools.Translate("Beschreibung"));
        public static readonly AufgabenSuchfelder Bearbeiter = new AufgabenSuchfelder(4, Sprachtools.Translate("Bearbeiter"));
        public static readonly AufgabenSuchfelder Ticket = new AufgabenSuchfelder(5, Sprachtools.Translate("Ticket"));
    }
}
