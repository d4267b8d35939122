/*
 * Represents one row of the Synapse table as an editable record: description, module, form, class,
 * method, path and an enabled flag. Creating an instance reserves the next free ID and inserts an
 * empty row at once. Save then fills that row with an update inside a transaction, and the ID
 * constructor reads an existing row back through Laden. Edit locking goes through a DataRowLocker
 * built for the row's ID. QueryEditmode acquires the lock and reloads the fields, and
 * LeaveEditmode releases it.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using DatabaseLibrary.Base;
using System.Collections;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;


namespace CustomizingModul
{

	public class Synapse : IDatensatz, IDatenbankZeile, ILockableDatensatz
	{
		public int SynapseID;
		public string aBeschreibung="";
        public string aModul = "Neu";
        public string aFormular = "";
        public string aKlasse = "";
        public string aMethode = "";
        public string aPfad = "";

		/// <summary>
		/// istneu and modifiziert start true for a new instance and are cleared by a successful
		/// Save; gelöscht is set only after a committed delete.
		/// </summary>
		private bool istneu, gelöscht, modifiziert;
		public bool bEnabled;

		private User user;
		private DbConnection dbConn;
		/// <summary>
		/// Lock helper tied to this row's ID; it must exist before Editiermodus, QueryEditmode or
		/// LeaveEditmode are used, and Laden rebuilds it on every load.
		/// </summary>
		private DataRowLocker rowVersionInfo;


		public Synapse(User User)
		{
			try
			{
				this.user=User;
				this.dbConn=user.Datenbankverbindung;

				// The row is inserted right away so Save can always use a plain update; until
				// Discard or Delete runs, the table holds this row even if it is never saved.
				SynapseID = dbConn.NextAvailableID("Synapse", "SynapseID");
				
				dbConn.nonquery("insert into Synapse (SynapseID) values (" + SynapseID.ToString() + ")");
				
				// Built only after SynapseID is set, because ErstelleRowVersionInfo reads it
				// through ID.
				rowVersionInfo = ErstelleRowVersionInfo();
				
				istneu = true;
				modifiziert = true;
			}
			catch(Exception ex)
			{
				dbConn.Rollback();
				throw ex;
			}
		}

        /// <summary>
        /// The copy runs the insert constructor first, so it gets its own new ID; the immediate
        /// Save writes the copied fields and clears the new flag.
        /// </summary>
        public Synapse(Synapse AktSynapse)
                : this(AktSynapse.user)
        {
            this.aModul = AktSynapse.aModul;
            this.aFormular = AktSynapse.aFormular;
            this.aMethode = AktSynapse.aMethode;
            this.aPfad = AktSynapse.aPfad;
            this.aKlasse = AktSynapse.aKlasse;
            this.aBeschreibung = AktSynapse.aBeschreibung;
            this.bEnabled = AktSynapse.bEnabled;
            Save();
        }

		public Synapse(User User, int SynapseID)
		{
			this.user=User;
			this.dbConn=user.Datenbankverbindung;
			this.SynapseID=SynapseID;

			// Laden throws ApplicationException when no row has this ID.
			Laden();
		}

		public bool Editiermodus
		{
			get{return rowVersionInfo.Editiermodus;}
		}

		public bool Gelöscht
		{
			get{return gelöscht;}
		}

		public bool IsNew
		{
			get{return istneu;}
		}

		public bool Modified
		{
			get{return modifiziert;}
		}

		/// <summary>
		/// Returns false without reloading when the locker refuses; when another user holds the
		/// lock, that user's full name goes into a translated message. On success the fields are
		/// reloaded, so edits start from the stored values.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if (rowVersionInfo.QueryEditmode())
				{
					Laden();
					return true;
				}
				else
					return false;
			}
			catch(EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Synapse kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));
			}
		}

		private DataRowLocker ErstelleRowVersionInfo()
		{
			return new DataRowLocker(user, "synapse", "SynapseID", ID);
		}

		private void Laden()
		{
            // The indexes read below follow this select list's column order.
            IList dataArray = dbConn.getSingleRow("select aModul, aFormular, aMethode, aPfad, aKlasse, aBeschreibung, bEnabled from Synapse where SynapseID=" + SynapseID.ToString());

			if (dataArray == null)
				throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", SynapseID));

            aModul = dataArray[0].ToString();
            aFormular = dataArray[1].ToString();
            aMethode = dataArray[2].ToString();
            aPfad = dataArray[3].ToString();
            aKlasse = dataArray[4].ToString();
            aBeschreibung = dataArray[5].ToString();
			// Only the text "1" counts as enabled; any other stored value gives false.
			bEnabled = dataArray[6].ToString() == "1" ? true : false;
			rowVersionInfo = ErstelleRowVersionInfo();
		}

		public void Delete()
		{
			// The result is ignored; the call reloads on success and throws if another user has
			// the row in edit mode.
			QueryEditmode();

			try
			{
				dbConn.BeginTransaction();

				dbConn.nonquery("delete from Synapse where SynapseID=" + SynapseID.ToString());

				dbConn.Commit();

				gelöscht = true;
			}
			catch(Exception)
			{
				dbConn.Rollback();

				// Every failure in the delete, such as a referencing row, is reported with this
				// same message, and the original exception is dropped.
				throw new ApplicationException(Sprachtools.Translate("Die Synapse kann nicht gelöscht werden. Sie wird bereits verwendet!"));
			}
		}

		public void SetModified()
		{
			this.modifiziert=true;
		}


		public void Save()
		{
			try
			{
				dbConn.BeginTransaction();

				// Text fields go through DbTools.Escape before concatenation; bEnabled is written
				// as the bool's ToString text.
				dbConn.nonquery("update Synapse set " + 
                    " aModul='" + DbTools.Escape(aModul) + "'" +
                    ",aFormular='" + DbTools.Escape(aFormular) + "'" +
                    ",aMethode='" + DbTools.Escape(aMethode) + "'" +
                    ",aPfad='" + DbTools.Escape(aPfad) + "'" +
                    ",aKlasse='" + DbTools.Escape(aKlasse) + "'" +
					",aBeschreibung='" + DbTools.Escape(aBeschreibung) + "'" +
					", bEnabled=" + (bEnabled?true:false).ToString() +
				    " where SynapseID=" + SynapseID.ToString());
				
				dbConn.Commit();

				istneu=false;
				modifiziert=false;			
                // Runs after the write: it only changes the in-memory path, turning each doubled
                // backslash into a single one, except the leading pair of a network path.
                aPfad = aPfad.StartsWith("\\\\") ? "\\" + aPfad.Substring(1).Replace("\\\\", "\\") : aPfad.Replace("\\\\", "\\");
			}
			catch(Exception ex)
			{
                dbConn.Rollback();
                throw ex;
			}
		}

		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}

		public void Discard()
		{
			// A never-saved instance is removed from the table, because the constructor already
			// inserted its row.
			if (IsNew)
			{
				this.Delete();
			}
			this.modifiziert=false;
		}

		public int ID
		{
			get
			{
				return SynapseID;
			}
		}
	}
}
