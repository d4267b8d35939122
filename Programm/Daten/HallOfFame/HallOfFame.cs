/*
 * Builds a fixed list of people, each with a title, an activity, a photo file name, a start date
 * and an optional end date, and returns it in random order. The constructor fills Personen at once
 * through Laden, which calls GetAllHallOfFamePeople. Each call to that method builds a fresh list
 * and shuffles it again. Only the title and the activity go through Sprachtools.Translate; names
 * and photo file names are stored as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Globalization;

namespace Daten.HallOfFame
{
    public class HallOfFame
    {
        /// <summary>
        /// The empty initial list is replaced by the shuffled list during construction, so readers
        /// never see it empty.
        /// </summary>
        private List<HallOfFamePerson> personen = new List<HallOfFamePerson>();

        public HallOfFame()
        {
            Laden();
        }

        /// <summary>
        /// Assigning a list here replaces the loaded one; nothing reloads or reshuffles it
        /// afterwards.
        /// </summary>
        public List<HallOfFamePerson> Personen { get => personen; set => personen = value; }

        private void Laden()
        {
            Personen = GetAllHallOfFamePeople();
        }

        internal List<HallOfFamePerson> GetAllHallOfFamePeople()
        {
            // This local shadows the field. AddPerson captures this local, so the field changes
            // only when Laden assigns the returned list.
            List<HallOfFamePerson> personen = new List<HallOfFamePerson>();

            AddPerson("Jonas", "Feldmann", "Team Softwareentwicklung", "Warenwirtschaft, System, Schnittstellen", "Jonas_Feldmann_413x531x150.jpg", new DateTime(1993, 11, 1), null);
            AddPerson("Peter", "Lindner", "Leiter Geschäftsbereich Computersysteme", "Beratung, Konzeption, Testing", "Peter_Lindner_413x531x150.jpg", new DateTime(1993, 2, 10), null);
            AddPerson("Stefan", "Kramer", "Team Softwareentwicklung", "Warenwirtschaft (Konzept, Software)", "Stefan_Kramer_413x531x150.jpg", new DateTime(2004, 4, 1), new DateTime(2006, 1, 31));
            AddPerson("Lukas", "Brandt", "Team Softwareentwicklung", "Warenwirtschaft", "Lukas_Brandt_413x531x150.jpg", new DateTime(2003, 2, 24), new DateTime(2007, 12, 31));
            AddPerson("Julia", "Hofmann", "Team Softwareentwicklung", "Rechnungswesen (Konzept, Software)", "Julia_Hofmann_413x531x150.jpg", new DateTime(2003, 7, 7), new DateTime(2006, 11, 7));
            AddPerson("Sabine", "Richter", "Supportteam", "Support und Konzepte Rechnungswesen", "Sabine_Richter_413x531x150.jpg", new DateTime(1990, 12, 1), null);
            AddPerson("Felix", "Wendt", "Team Softwareentwicklung", "Produktion, Leitstand", "Felix_Wendt_413x531x150.jpg", new DateTime(2008, 5, 1), new DateTime(2011, 12, 31));
            AddPerson("Claudia", "Berger", "Leiterin Supportteam", "Konzepte, Testing, Support, Schulungen", "Claudia_Berger_413x531x150.jpg", new DateTime(2002, 10, 1), null);
            AddPerson("Karl-Heinz", "Vogel", "Leiter Geschäftsbereich Business Software", "Konzepte, Support, Dokumentation", "Karl-Heinz_Vogel_413x531x150.jpg", new DateTime(1990, 12, 1), null);
            AddPerson("Tobias", "Engel", "Team Softwareentwicklung", "Flex Leitstand, Projekte, Personalzeiterfassung", "Tobias_Engel_413x531x150.jpg", new DateTime(2020, 4, 14), new DateTime(2024, 3, 31));
            AddPerson("Markus", "Keller", "Team Softwareentwicklung", "Produktion, Leitstand", "Markus_Keller_413x531x150.jpg", new DateTime(2009, 11, 1), new DateTime(2020, 6, 30));
            AddPerson("Ralf", "Neumann", "Leiter Vertrieb", "Händlervertrieb, Konzepte", "Ralf_Neumann_413x531x150.jpg", new DateTime(2005, 7, 1), new DateTime(2009, 2, 28));
            AddPerson("Samir", "Haddad", "Team Softwareentwicklung", "Produktion, Leitstand", "Samir_Haddad_413x531x150.jpg", new DateTime(2013, 6, 3), new DateTime(2019, 9, 15));
            AddPerson("Oliver", "Busch", "Leiter Softwareentwicklung", "Warenwirtschaft, Rechnungswesen", "Oliver_Busch_413x531x150.jpg", new DateTime(2012, 6, 1), null);
            AddPerson("Karim", "Nasser", "Supportteam", "Support, Konzepte, Schulungen", "Karim_Nasser_413x531x150.jpg", new DateTime(2021, 4, 1), new DateTime(2025, 12, 31));
            AddPerson("Dieter", "Lang", "Fachhandelspartner", "Konzeption, Beratung", "Dieter_Lang_413x531x150.jpg", new DateTime(2001, 1, 1), null);
            AddPerson("Yusuf", "Demir", "Team Softwareentwicklung", "Modul HR, Zeiterfassung, Projektmanagement", "Yusuf_Demir_413x531x150.jpg", new DateTime(2021, 9, 8), null);

            // Arguments are positional: first name, last name, title, activity, photo file, start
            // date, end date. A null end date means no end date is recorded.
            void AddPerson(string vorname, string nachname, string titel, string tätigkeit, string foto, DateTime hiertätigKeit, DateTime? wirktätigKeit)
            {
                personen.Add(new HallOfFamePerson(vorname, nachname, Sprachtools.Translate(titel), Sprachtools.Translate(tätigkeit), foto, hiertätigKeit, wirktätigKeit));
            }

            // A new generator is created on every call, so each load gives an independent order.
            Random rnd = new Random();

            // OrderBy evaluates the key once per element and sorts by those random numbers, which
            // shuffles the list. It is stable, so two equal keys keep their insertion order.
            return personen.OrderBy(x => rnd.Next()).ToList();
        }

    }
}
