/*
 * Reads, for every active employee and every active agency worker, the last monthly and yearly
 * closing referenced by their own record. The query joins both kinds of person into one list with
 * a RessourceTyp column. It then turns each person's closing row IDs into a month date and a year.
 * The month closing logic uses the result to decide which month may be closed next.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using Mgmt.EinsatzPlanung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;

namespace PersonalModul.PersonalEinrichtung.Personalabschluss
{
    /// <summary>Stand der letzten Monats- und Jahresabschlüsse eines aktiven Mitarbeiters oder Leiharbeiters.</summary>
    public class Personalabschluss
    {
        /// <summary>Typ der Ressource (Mitarbeiter oder Leiharbeiter).</summary>
        public RessourceTyp RessourceTyp { get; set; }

        /// <summary>ID des Mitarbeiters bzw. Leiharbeiters.</summary>
        public int PersonalID { get; set; }

        /// <summary>Jahr des letzten Jahresabschlusses.</summary>
        public int Abschlussjahr { get; set; }

        /// <summary>
        /// This is the first day of the person's last closed month, derived in SQL from the row's
        /// year and eMonat.
        /// </summary>
        public DateTime Abschlussmonat { get; set; }

        /// <summary>Ruft für alle aktiven Mitarbeiter und Leiharbeiter den letzten Monats- und Jahresabschluss ab.</summary>
        public static List<Personalabschluss> GetPersonalabschlüsse()
        {
            List<Personalabschluss> result = new List<Personalabschluss>();
            // Only persons with an ID above 1 who are still active count, and applicants are
            // excluded. Both joins are inner joins, so a person without a matching monthly or
            // yearly closing row does not appear in the result.
            using (DataReaderEx rdr = DbConnection.Current.getResultReaderEx(
                  " SELECT p.RessourceID, p.RessourceTyp, DATE_ADD(MAKEDATE(pmonatsabschluss.Jahr, 1), INTERVAL pmonatsabschluss.eMonat-1 MONTH) AS Abschlussmonat, pjahresabschluss.Jahr AS Abschlussjahr FROM (" +
                  $" SELECT PersID AS RessourceID, {RessourceTyp.Mitarbeiter.ID} AS RessourceTyp, PMonatsabschlussID, PJahresabschlussID" +
                  $" FROM personal WHERE PersID>1 AND bmitarbeiternochaktiv=1 AND bBewerber=0 UNION" +
                  $" SELECT LeihArbID AS RessourceID, {RessourceTyp.Leiharbeiter.ID} AS RessourceTyp, PMonatsabschlussID, PJahresabschlussID" +
                  $" FROM leiharbeiter WHERE LeihArbID>1 AND bnochaktiv=1 ) p JOIN pmonatsabschluss" +
                  " ON pmonatsabschluss.PMonatsabschlussID = p.PMonatsabschlussID JOIN pjahresabschluss ON pjahresabschluss.PJahresabschlussID = p.PJahresabschlussID" +
                  "", Array.Empty<Parameter>()))
                while (rdr.Read())
                    result.Add(new PersonalModul.PersonalEinrichtung.Personalabschluss.Personalabschluss()
                    {
                        RessourceTyp = EnumWrapper.GetByID<RessourceTyp>(rdr.GetInt32("RessourceTyp")),
                        PersonalID = rdr.GetInt32("RessourceID"),
                        Abschlussjahr = rdr.GetInt32("Abschlussjahr"),
                        Abschlussmonat = rdr.GetDateTime("Abschlussmonat")
                    });
            return result;
        }
    }
}
