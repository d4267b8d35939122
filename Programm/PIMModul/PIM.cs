using System;
using System.Collections.Generic;

using DatabaseLibrary;

namespace PIMModul
{
    /// <summary>
    /// Verwaltet die Termine eines Benutzers.
    /// </summary>
    public class TerminEinträge
    {
        private List<Termin> termine = new List<Termin>();

        public List<Termin> Termine
        {
            get { return termine; }
        }

        public int UserID { get; }

        public DateTime Datum { get; }

        public TerminEinträge(int UserID, DateTime Datum)
        {
            this.UserID = UserID;
            this.Datum = Datum;
        }

        /// <summary>
        /// Lädt die Termin-Einträge im übergebenen Zeitraum. 
        /// </summary>
        public static TerminEinträge LoadEinträge(int UserID, DateTime DatumVon, DateTime DatumBis, bool NurNichtErledigteTermine = false, bool NurÖffentlicheMitarbeiterTermine = false)
        {
            //Termineinträge laden
            TerminEinträge list = new TerminEinträge(UserID, DatumVon);
            // Matches appointments that start inside the range, or that start on or before
            // DatumVon and end on or after DatumVon. The second condition catches appointments
            // that begin before the range and reach into it.
            string query = "SELECT terminID from termine where bDeleted=0"
                  + String.Format(" and userID={0}", UserID)
                  + " and (dateDatum >= '" + DbConnection.DateTimeToDBString(DatumVon.Date) + "' and datedatum <='" + DbConnection.DateTimeToDBString(DatumBis.Date) + "'"
                  + "OR dateDatum <= '" + DbConnection.DateTimeToDBString(DatumVon.Date) + "' and dateDatumBis >= '" + DbConnection.DateTimeToDBString(DatumVon.Date) + "')";
            if (NurNichtErledigteTermine)
            {
                query += " AND bErledigt=0";
            }
            if (NurÖffentlicheMitarbeiterTermine)
            {
                // Keeps only non-private appointments with eTeilnehmerTyp 3 and a participant set.
                query += " AND eTeilnehmerTyp=3 AND TeilnehmerID>0";
                query += " AND bArt=0";
            }
            query += " order by dateDatum, bOhneUhrzeit DESC, dateuhrzeit, ePrioritaet";
            foreach (object item in DbConnection.Current.getSingleColumn(query))
            {
                // The IDs are parsed from strings, so this expects getSingleColumn to return them
                // as text.
                Termin TeminEintrag = new Termin(int.Parse((string)item));
                list.Termine.Add(TeminEintrag);
            }
            return list;
        }
    }
}
