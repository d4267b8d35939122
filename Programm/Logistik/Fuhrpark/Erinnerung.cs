/*
 * Maps one row of the fahrzeugerinnerung table to a reminder linked to a vehicle through
 * fahrzeugID. The constructor that takes an ID loads the row at once through Laden, and the other
 * one starts an unsaved record. Save writes the row in one transaction. In a second transaction it
 * keeps rows in the termine table in step with the anzeigen flag, creating an appointment through
 * the PIM module when needed. Save and Delete roll back on failure and hand the exception to
 * Daten.VerweisManager.SendException instead of rethrowing it here.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using Daten.Mgmt.Projekt;
using DatabaseLibrary;
using Logistik.Tools;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Daten;
using Fenvito.Dal.Schema;

namespace Logistik.Fuhrpark
{
	public class Erinnerung : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow
	{
		public ZephirDate datum;

		private DbConnection dbConn;

		private User user;

		/// <summary>
		/// Save reads art.ID whenever anzeigen is true, so art must be set before such a Save; if
		/// it is not, the error ends in the catch block.
		/// </summary>
		public ErinnerungsArt art;

		public string erinnerung = "";

		private Fahrzeug fahrzeug;

		/// <summary>
		/// When true, Save makes sure a termine row exists for date-based kinds; when false, Save
		/// deletes every termine row linked to this reminder.
		/// </summary>
		public bool anzeigen;

		public decimal kmStand;

		/// <summary>
		/// Stays zero until the ID constructor sets it or an insert in Save returns the new key.
		/// </summary>
		private int erinnerungID;

		public int fahrzeugID;

		private bool isNew;

		private bool modified;

		public Fahrzeug Fahrzeug
		{
			get
			{
				// Loads the vehicle on first access and caches it; returns null while fahrzeugID
				// is not a valid ID.
				if (fahrzeug == null && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(fahrzeugID))
				{
					fahrzeug = new Fahrzeug(User.Current, fahrzeugID);
				}
				return fahrzeug;
			}
		}

		public bool IsNew
		{
			get
			{
				return isNew;
			}
			set
			{
				isNew = value;
			}
		}

		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		public int ID
		{
			get
			{
				return erinnerungID;
			}
		}

		public Erinnerung(Logistik.Fuhrpark.Fahrzeug Fahr)
		{
			fahrzeugID = Fahr.ID;
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			isNew = true;
		}

		/// <summary>
		/// fahrzeugID from Fahr is only a start value; Laden replaces it with the stored FahrzeugID
		/// when the row is found.
		/// </summary>
		public Erinnerung(Logistik.Fuhrpark.Fahrzeug Fahr, int ID)
		{
			fahrzeugID = Fahr.ID;
			erinnerungID = ID;
			user = User.Current;
			dbConn = user.Datenbankverbindung;
			Laden();
		}

		public void Delete()
		{
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.DeleteRow("fahrzeugerinnerung", "FahrzeugErinnerungID = " + ID.ToString());
                modified = false;
                isNew = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                Daten.VerweisManager.SendException(exc);
            }
        }

		protected void Laden()
		{
			// If no row matches, the loop body never runs and every field keeps its default, so
			// art stays null.
			using (IDataReaderEx iDataReaderEx = dbConn.getResultReaderEx("Select * FROM fahrzeugerinnerung WHERE FahrzeugErinnerungID= " + ID.ToString()))
			{
				while (iDataReaderEx.Read())
				{
					fahrzeugID = iDataReaderEx.GetInt32("FahrzeugID");
					erinnerung = iDataReaderEx.GetString("aErinnerung");
					datum = iDataReaderEx.GetZephirDate("dateErinnerungsdatum");
					kmStand = iDataReaderEx.GetDecimal("fpKmStand");
					anzeigen = iDataReaderEx.GetBoolean("eAnzeigen");
					art = ErinnerungsArt.GetByID(iDataReaderEx.GetInt16("eArt"));
				}
			}
		}

		public void Discard()
		{
			// Only the flag is cleared; fields are not reloaded, so edits stay in memory.
			modified = false;
		}

        public void Save()
        {
            // Captured before the first transaction, because that transaction sets isNew to false
            // and the appointment step still has to know that an insert happened.
            bool warNeu = isNew;

            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                if (isNew)
                {
                    // The returned key is what the appointment step below uses to link termine
                    // rows to this reminder.
                    erinnerungID = dbConn.InsertValues_ID("fahrzeugerinnerung", 
                        new Parameter("FahrzeugID", fahrzeugID), 
                        new Parameter("aErinnerung", erinnerung), 
                        new Parameter("dateErinnerungsdatum", datum), 
                        new Parameter("fpKmStand", kmStand), 
                        new Parameter("eAnzeigen", anzeigen), 
                        new Parameter("eArt", art));
                }
                else
                {
                    dbConn.UpdateValues("fahrzeugerinnerung", "FahrzeugErinnerungID = " + erinnerungID.ToString(), 
                        new Parameter("FahrzeugID", fahrzeugID), 
                        new Parameter("aErinnerung", erinnerung), 
                        new Parameter("dateErinnerungsdatum", datum), 
                        new Parameter("fpKmStand", kmStand), 
                        new Parameter("eAnzeigen", anzeigen), 
                        new Parameter("eArt", art));
                }
                modified = false;
                isNew = false;
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                Daten.VerweisManager.SendException(exc);
            }

            // The appointment step is its own transaction, so a failure here rolls back only the
            // termine changes and not the reminder row already committed.
            try
            {
                bool terminErstellen = false;
                dbConn.BeginTransaction_OBSOLETE();
                if (anzeigen)
                {
                    // Only the kinds Datum and DatumODERKmStand get an appointment; any other kind
                    // gets none.
                    if (art.ID == ErinnerungsArt.Datum.ID || art.ID == ErinnerungsArt.DatumODERKmStand.ID)
                    {
                        if (warNeu)
                        {
                            terminErstellen = true;
                        }
                        else
                        {
                            // For an existing reminder an appointment is made only when the linked
                            // count is below one, so a repeated Save adds no second appointment.
                            IList terminAnzahl = dbConn.getSingleColumn("SELECT COUNT(*) FROM termine WHERE FahrzeugErinnerungID =" + erinnerungID.ToString());
                            if (terminAnzahl != null && terminAnzahl.Count > 0 && Convert.ToInt32(terminAnzahl[0]) < 1)
                            {
                                terminErstellen = true;
                            }
                        }
                    }
                }
                if (!anzeigen)
                {
                    IList terminAnzahl = dbConn.getSingleColumn("SELECT COUNT(*) FROM termine WHERE FahrzeugErinnerungID =" + erinnerungID.ToString());
                    // The delete runs only when the count shows at least one linked appointment.
                    if (terminAnzahl != null && terminAnzahl.Count > 0 && Convert.ToInt32(terminAnzahl[0]) > 0)
                    {
                        dbConn.nonquery("DELETE FROM termine WHERE FahrzeugErinnerungID =" + erinnerungID.ToString());
                    }
                }
                if (terminErstellen)
                {
                    // Calls PIMModul.Termin.TerminErstellen by name in the Daten_Pim assembly with
                    // a translated title from the vehicle's number, make, type and plate, the
                    // reminder date, its text and the reminder ID as link.
                    ObjectSupport.InvokeStaticMethod
                        (
                        Dlls.Daten_Pim, "PIMModul.Termin", "TerminErstellen", 
                        Sprachtools.Translate("Erinnerung: Fahrzeug {0}, {1}, {2}, {3}", 
                            Fahrzeug.Fahrzeugnr, Fahrzeug.Marke, Fahrzeug.Typ, Fahrzeug.Kennzeichen), 
                        datum.Datum, erinnerung, erinnerungID
                        );
                }
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                Daten.VerweisManager.SendException(exc);
            }
        }

        public void SetModified()
		{
			modified = true;
		}
	}
}
