using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.TermineControl;
using ProjektModul.Aufgaben;
using WindowsControlLibrary.Globalization;

namespace PIMModul
{
    public class Terminversand : IBenachrichtigung
    {
        /// <summary>Programm-interne ID des Terminversands.</summary>
        public int ID { get; }

        /// <summary>Flag zum signalisieren das angeschaut wurde</summary>
        public bool Angeschaut { get; set; }

        /// <summary>Flag zum signalisieren das angenommen wurde</summary>
        public bool Angenommen { get; set; }

        /// <summary>UserID des Absenders</summary>
        public int VonUserID { get; }

        /// <summary>UserID des Empfängers</summary>
        public int AnUserID { get; }

        /// <summary>Termin-ID des neuen Termins</summary>
        public int NeueTerminID { get; set; }

        /// <summary>Name des Absenders</summary>
        public string AbsenderName => absenderName ?? (absenderName =
            dbConn.gettext("SELECT CONCAT(aVName,' ',aName) FROM user WHERE UserID=" + (Angeschaut ? AnUserID : VonUserID).ToString()).Trim());

        /// <summary>Der versendete Termin.</summary>
        public Termin Termin { get; }




        /// <summary>
        /// No flags set means a fresh invitation; viewed but not accepted means declined; accepted
        /// wins regardless of the viewed flag.
        /// </summary>
        Benachrichtigungstyp IBenachrichtigung.Benachrichtigungstyp => !Angenommen ?
                (Angeschaut ? Benachrichtigungstyp.EinladungAbgelehnt : Benachrichtigungstyp.Einladung) : Benachrichtigungstyp.EinladungAngenommen;


        /// <summary>
        /// Invitations never play a sound, whatever the underlying appointment says.
        /// </summary>
        bool IBenachrichtigung.Sound => false;

        /// <summary>
        /// Date and priority come from the sent appointment, so the notification sorts like the
        /// appointment itself.
        /// </summary>
        DateTime IBenachrichtigung.Termin => ((IBenachrichtigung)Termin).Termin;

        Priorität IBenachrichtigung.Priorität => ((IBenachrichtigung)Termin).Priorität;

        /// <summary>
        /// The title mirrors the three states of the notification type and must be kept in step
        /// with it.
        /// </summary>
        string IBenachrichtigung.Titel => !Angenommen ?
            (!Angeschaut ? Sprachtools.Translate("Einladung von {0}: {1}", AbsenderName, Termin.Betreff)
            : Sprachtools.Translate("Einladung abgelehnt von {0}: {1}", AbsenderName, Termin.Betreff))
            : Sprachtools.Translate("Einladung angenommen von {0}: {1}", AbsenderName, Termin.Betreff);

        readonly DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;

        string absenderName = null;


        /// <summary>Konstruktor, der zu einer bestehenden Einladung die Daten aus der Datenbank lädt.</summary>
        /// <param name="ID">Die ID des Terminversands.</param>
        public Terminversand(int ID)
        {
            this.ID = ID;

            // Loads every column of the one invitation row; a missing row raises a not-found
            // exception instead of returning an empty object.
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM termineversendung WHERE SendeID=" + this.ID.ToString()))
            {
                if (reader.Read() == false)
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Termin konnte nicht gefunden werden!"));

                VonUserID = reader.GetInt32("UserID");
                Termin = new Termin(reader.GetInt32("TerminID"));
                AnUserID = reader.GetInt32("AnUserID");
                Angenommen = reader.GetBoolean("bbestatigt");
                Angeschaut = reader.GetBoolean("bangeschaut");
                // A missing new appointment ID is read as 0.
                NeueTerminID = reader.GetNullsafeInt("neueterminID", 0);
            }
        }

        /// <summary>Konstruktor, der eine neue Einladung erzeugt und in der Datenbank anlegt.</summary>
        /// <param name="Termin">Der zu versendende Termin.</param>
        /// <param name="VonUserID">Der Absender.</param>
        /// <param name="AnUserID">Der Empfänger.</param>
        public Terminversand(Termin Termin, int VonUserID, int AnUserID)
        {
            this.Termin = Termin;
            this.VonUserID = VonUserID;
            this.AnUserID = AnUserID;

            // Only sender, recipient and appointment are inserted; the generated SendeID becomes
            // the ID that Save, Delete and reload key on.
            ID = dbConn.InsertValues_ID("termineversendung", new Parameter("UserID", this.VonUserID),
                new Parameter("AnUserID", this.AnUserID), new Parameter("TerminID", this.Termin.ID));
        }

        /// <summary>Löscht den Terminversand aus der Datenbank.</summary>
        public void Delete()
        {
            dbConn.nonquery("DELETE FROM termineversendung WHERE SendeID=" + ID.ToString());
        }

        /// <summary>Speichert die Terminversanddaten ab.</summary>
        public void Save()
        {
            // Writes all mutable fields back, keyed by SendeID, so the row must already exist.
            dbConn.UpdateValues("termineversendung", "SendeID=" + ID.ToString(),
                new Parameter("UserID", DbConnection.IntToDB(VonUserID)),
                new Parameter("AnUserID", DbConnection.IntToDB(AnUserID)),
                new Parameter("bBestatigt", Angenommen),
                new Parameter("bAngeschaut", Angeschaut),
                new Parameter("neueTerminID", DbConnection.NullsafeInt(NeueTerminID)));
        }

        /// <summary>Lädt alle offenen Terminversanddaten des aktuellen Users.</summary>
        /// <returns>Eine Liste mit den Terminversanddaten.</returns>
        public static List<Terminversand> Load()
        {
            // Returns unviewed invitations sent to the current user, plus invitations the current
            // user sent that the recipient has already viewed, so answers come back to the sender.
            // Each ID opens one more query through the loading constructor.
            return DbConnection.Current.getSingleColumn_Int32("SELECT SendeID FROM termineversendung WHERE (AnUserID=" +
                User.Current.ID.ToString() + " AND bAngeschaut=0) OR(UserID=" + User.Current.ID.ToString() +
                " AND bAngeschaut=1)").Select(s => new Terminversand(s)).ToList();
        }

        /// <summary>Versendet einen Termin an einen anderen User.</summary>
        /// <param name="TerminID">Die zu versendende TerminID</param>
        /// <param name="vonUserID">Die UserID des Absenders.</param>
        /// <param name="anUserID">Die UserID des Empfängers</param>
        public static bool TerminSenden(int TerminID, int vonUserID, int anUserID)
        {
            try
            {
                Termin t = new Termin(TerminID);
                // Only the recipient's entries on the same calendar day are checked; overlaps
                // across midnight go unnoticed.
                TerminEinträge terminEinträge = TerminEinträge.LoadEinträge(anUserID, t.Datum.Date, t.Datum.Date, false, false);
                User anUser = new User(anUserID, false);
                // All-day appointments skip the overlap check entirely.
                if (!t.OhneUhrzeit)
                {
                    foreach (Termin test in terminEinträge.Termine)
                    {
                        // Boundaries are inclusive, so an appointment starting exactly when
                        // another ends still counts as overlapping. The appointment itself is
                        // excluded from the check.
                        if (test.ID != t.ID && ((t.TerminBeginn >= test.TerminBeginn && t.TerminBeginn <= test.TerminEnde) ||
                            (t.TerminEnde >= test.TerminBeginn && t.TerminEnde <= test.TerminEnde) ||
                            (t.TerminBeginn <= test.TerminBeginn && t.TerminEnde >= test.TerminEnde)))
                            throw new ApplicationException(Sprachtools.Translate(
                                "Dieser Termin überschneidet sich mit Termin:\n\nDatum : {0}"
                                + "\nUhrzeit: {1} Uhr bis {2} Uhr\n\nDieser Termin kann nicht an Benutzer '{3}' gesendet werden.",
                                        test.Datum.Date.ToShortDateString(), test.TerminBeginn.ToShortTimeString(), test.TerminEnde.ToShortTimeString(), anUser.VollName));
                    }
                }

                // The constructor already inserts the row; Save then writes the remaining fields.
                Terminversand terminversand = new Terminversand(t, vonUserID, anUserID);
                terminversand.Save();
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including database errors, is reported under the overlap caption
                // and turned into false.
                Daten.VerweisManager.SendException(ex, null, Sprachtools.Translate("Terminüberschneidung"));
                return false;
            }
        }
    }
}
