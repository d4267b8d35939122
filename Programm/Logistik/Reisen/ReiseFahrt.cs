/*
 * Represents one leg of a trip stored in fahrtenbuchreisezuordnung: from and to addresses, travel
 * time, distance, optional route, remarks, usage ID and its sequence within the trip. A new leg
 * gets the next sequence number for its trip, and an existing leg is read by ID through Laden.
 * Save first saves both addresses so their IDs can be written, then inserts or updates the row
 * inside a transaction. Failures in Save and Delete are rolled back and shown as a message instead
 * of being thrown. Übernehmen fills a leg from a logbook entry.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Logistik.Fahrtenbücher;
using Logistik.Tools;
using System;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Benutzerverwaltung;
using static Daten.VerweisManager;

namespace Logistik.Reisen
{
    public class ReiseFahrt : IDatensatz, IDatabaseRow
    {
        #region variable

        private Anschrift anschriftNach;
        private Anschrift anschriftVon;
        private string bemerkungen = "";
        private DbConnection dbConn;
        private decimal entfernung;
        private ZephirDate fahrtzeit;
        private ZephirDate abfahrt;
        private ZephirDate ankunft;
        private bool isNew;
        private bool modified;
        private int nutzungsid;
        private int reiseID;
        private int reiszuordnungsID;
        private int routenID;
        private Route route;
        private int sequence;
        private User user;

        #endregion variable

        #region konstruktor/destruktor

        public ReiseFahrt(Reise Reise)
        {
            anschriftVon = new Anschrift(true);
            anschriftNach = new Anschrift(true);
            // The sequence number is fixed when the object is built, not when it is saved.
            sequence = FBToolkit.GetNextSequence(Reise.ID);
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            isNew = true;
            reiseID = Reise.ID;
        }

        /// <summary>
        /// reiseID is set from the trip here but is overwritten by the stored ReiseID when Laden
        /// reads the row.
        /// </summary>
        public ReiseFahrt(Reise Reise, int ID)
        {
            reiseID = Reise.ID;
            reiszuordnungsID = ID;
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            Laden();
        }

        #endregion konstruktor/destruktor

        #region eigenschaften

        public Anschrift AnschriftVon => anschriftVon;

        public Anschrift AnschriftNach => anschriftNach;

        public ZephirDate Abfahrt
        {
            get { return abfahrt; }
            set { abfahrt = value; }
        }

        public ZephirDate Ankunft
        {
            get { return ankunft; }
            set { ankunft = value; }
        }

        public ZephirDate Fahrtzeit
        {
            get { return fahrtzeit; }
            set { fahrtzeit = value; }
        }

        public Route Route
        {
            get
            {
                // The route is loaded on first access, and only for a valid routenID. It is then
                // cached until RoutenID changes it.
                if (route == null && DatensatzToolkit.IsValidID(routenID))
                {
                    route = new Route(user, routenID);
                }
                return route;
            }
        }

        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        public decimal Entfernung
        {
            get { return entfernung; }
            set { entfernung = value; }
        }

        public int ID
        {
            get { return reiszuordnungsID; }
        }

        public int Nutzungsid
        {
            get { return nutzungsid; }
            set { nutzungsid = value; }
        }

        public int ReiseID
        {
            get { return reiseID; }
            set { reiseID = value; }
        }

        public int RoutenID
        {
            get { return routenID; }
            set
            {
                routenID = value;
                // Only a cached route is swapped or cleared. When none is cached, the getter loads
                // the matching one lazily.
                if (route != null && route.ID != routenID)
                {
                    route = DatensatzToolkit.IsValidID(routenID) ? new Route(user, routenID) : null;
                }
            }
        }

        public int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public string Bemerkungen
        {
            get { return bemerkungen; }
            set { bemerkungen = value; }
        }

        #endregion eigenschaften

        #region methoden

        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // No deleted flag is kept; only isNew and modified are reset.
                dbConn.DeleteRow("fahrtenbuchreisezuordnung", "FahrtenbuchReiseZuordnungID = " + ID.ToString());
                modified = false;
                isNew = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                // The error is shown and swallowed, so callers cannot tell from an exception that
                // the delete failed.
                SendMessage(ex.Message);
            }
        }

        protected void Laden()
        {
            using (var IDR = dbConn.getResultReaderEx("Select * FROM fahrtenbuchreisezuordnung WHERE FahrtenbuchReiseZuordnungID= " + ID.ToString()))
            {
                // When no row matches, every field keeps its default and both addresses stay null.
                while (IDR.Read())
                {
                    nutzungsid = IDR.GetInt32("NutzungsID");
                    fahrtzeit = IDR.GetZephirDate("datetimeFahrtzeit");
                    entfernung = IDR.GetDecimal("fpEntfernung");
                    // A missing route is read as 0, which the Route getter treats by the IsValidID
                    // check.
                    routenID = IDR.GetNullsafeInt("FahrzeugRouteID", 0);
                    bemerkungen = IDR.GetString("aBemerkungen");
                    anschriftVon = new Anschrift(IDR.GetInt32("AnschriftVonID"), null);
                    anschriftNach = new Anschrift(IDR.GetInt32("AnschriftNachID"), null);
                    reiseID = IDR.GetInt32("ReiseID");
                    sequence = IDR.GetInt32("Sequence");
                }
            }
        }


        public void Discard() { modified = false; }
        public void SetModified() { modified = true; }

        public void Save()
        {
            try
            {
                // The addresses are saved before the transaction starts, so a rollback of the row
                // write leaves them saved.
                anschriftVon.Save();
                anschriftNach.Save();
                dbConn.BeginTransaction_OBSOLETE();
                string where = "";
                var para = new Parameter[]
                {
                    new Parameter("NutzungsID", nutzungsid),
                    new Parameter("AnschriftVonID", anschriftVon.ID),
                    new Parameter("AnschriftNachID", anschriftNach.ID),
                    new Parameter("datetimeFahrtzeit", fahrtzeit),
                    new Parameter("fpEntfernung",entfernung),
                    new Parameter("FahrzeugRouteID", DbConnection.NullsafeInt(routenID)),
                    new Parameter("aBemerkungen", bemerkungen),
                    new Parameter("ReiseID", reiseID),
                    new Parameter("Sequence", sequence)
                };
                // An insert stores the new key as this leg's ID, so the next Save updates the row.
                if (isNew)
                    reiszuordnungsID = dbConn.InsertValues_ID("fahrtenbuchreisezuordnung", para);
                else
                {
                    where = "FahrtenbuchReiseZuordnungID = " + reiszuordnungsID.ToString();
                    dbConn.UpdateValues("fahrtenbuchreisezuordnung", where, para);
                }
                modified = false;
                isNew = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                // Because the error is only shown, a failed save can only be seen afterwards from
                // isNew and modified keeping their old values.
                SendMessage(ex.Message);
            }
        }

        public void Übernehmen(Fahrtenbuch FB)
        {
            anschriftNach.Übernehmen(FB.AnschriftNach);
            anschriftVon.Übernehmen(FB.AnschriftVon);
            bemerkungen = FB.Bemerkungen;
            entfernung = FB.Entfernung;
            // Only the hours, minutes and seconds of the difference are used, on today's date. For
            // example, departure 08:15 and arrival 10:45 give today at 02:30:00, while a 26-hour
            // trip gives 02:00. A negative difference makes the DateTime constructor throw.
            Fahrtzeit = new ZephirDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, (FB.Ankunft - FB.Abfahrt).Hours, (FB.Ankunft - FB.Abfahrt).Minutes, (FB.Ankunft - FB.Abfahrt).Seconds));
            Nutzungsid = FB.Nutzungsid;
            // Going through the property refreshes a cached route that no longer matches the new
            // ID.
            RoutenID = FB.RoutenID;
        }

        #endregion methoden
    }
}
