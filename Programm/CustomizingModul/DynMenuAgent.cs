/*
 * Holds two record types, DynSynapse and DynMenu, each stored as one database row. Both follow the
 * same life cycle. The constructor that takes only a user reserves the next free ID and inserts a
 * bare row, and the one that takes an ID reads an existing row through Laden. QueryEditmode asks a
 * DataRowLocker for the row lock and reloads the fields when it gets it. Save writes every field
 * in one UPDATE inside a transaction and then clears the new and modified flags. Discard removes a
 * row that was never saved, and Delete removes a row after first requesting the lock.
 */
using System;
using System.Collections.Generic;
using WindowsControlLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;

namespace CustomizingModul
{
	/// <summary>
	/// Configurable link for a dynamic control. Creating one inserts a row straight away; the
	/// fields are written by SpeichereDatensatz.
	/// </summary>
	public class DynSynapse : IDatensatz
	{
		#region Private Felder
		private DbConnection dbConn;
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		/// <summary>
		/// Lock helper for this row. It is created only after the row exists or has been read, and
		/// Editiermodus, QueryEditmode and LeaveEditmode all go through it.
		/// </summary>
		private DataRowLocker rowVersionInfo;

		public int DynSynapseID;
		/// <summary>
		/// "Neu" exists only in memory until Save writes it, because the constructor inserts
		/// nothing but the ID.
		/// </summary>
		public string aModul = "Neu";
		public string aFormular = "";
		public string aKartei = "";
		public string aTyp = "";
		public string aDynControlModul = "";
		public string aDynControlPK = "";
		public string aDynControlDestination = "";
		public string aDynControlSource = "";
		public string aDynControlConfig = "";
		public int TabIndex = 0;
		/// <summary>
		/// Save stores this flag only when aPfad and aKlasse are both non-empty, and stores false
		/// otherwise.
		/// </summary>
		public bool bSynapseEnabled = false;
		public string aPfad = "";
		public string aKlasse = "";
		public string aBeschreibung = "";
		public string aBeschriftung = "";

		private bool gelöscht = false;
		private bool istneu = false;
		/// <summary>
		/// Public field assignments do not set this flag, so callers must use SetModified. Save and
		/// Discard clear it.
		/// </summary>
		private bool modifiziert = false;

		#endregion

		#region Konstruktoren

		public DynSynapse(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			try
			{
				this.user = User;
				dbConn = User.Datenbankverbindung;
				// The row is inserted at once to claim the ID, so a new record that is discarded
				// has to be deleted again (see Verwerfen).
				DynSynapseID = dbConn.NextAvailableID("DynSynapse", "DynSynapseID");
				dbConn.nonquery("insert into DynSynapse (DynSynapseID) values (" + DynSynapseID + ")");
				// Built after the insert, so the lock refers to a row that already exists.
				rowVersionInfo = ErstelleRowVersionInfo();
				// Both flags start true so that Discard knows to delete the inserted row if Save
				// never runs.
				istneu = true;
				modifiziert = true;
			}
			catch (Exception ex)
			{
				dbConn.Rollback();
				throw ex;
			}
		}

		/// <summary>
		/// The copy gets its own new ID and row and is saved at once.
		/// </summary>
		public DynSynapse(DynSynapse AktDynSynapse): this(AktDynSynapse.user)
		{
			this.aModul = AktDynSynapse.aModul;
			this.aFormular = AktDynSynapse.aFormular;
			this.aKartei = AktDynSynapse.aKartei;
			this.aTyp = AktDynSynapse.aTyp;
			this.aDynControlModul = AktDynSynapse.aDynControlModul;
			this.aDynControlPK = AktDynSynapse.aDynControlPK;
			this.aDynControlDestination = AktDynSynapse.aDynControlDestination;
			this.aDynControlSource = AktDynSynapse.aDynControlSource;
			this.aDynControlConfig = AktDynSynapse.aDynControlConfig;
			this.TabIndex = AktDynSynapse.TabIndex;
			this.bSynapseEnabled = AktDynSynapse.bSynapseEnabled;
			this.aPfad = AktDynSynapse.aPfad;
			this.aKlasse = AktDynSynapse.aKlasse;
			this.aBeschreibung = AktDynSynapse.aBeschreibung;
			this.aBeschriftung = AktDynSynapse.aBeschriftung;
			// Saving here clears istneu, so calling Discard on a copy leaves its row in place.
			Save();
		}

		public DynSynapse(WindowsControlLibrary.Benutzerverwaltung.User User, int DynSynapseID)
		{
			this.user = User;
			this.dbConn = User.Datenbankverbindung;
			this.DynSynapseID = DynSynapseID;
			// Laden throws when no row has this ID, and rowVersionInfo is then never assigned.
			Laden();
		}
		#endregion

		#region Öffentliche Eigenschaften

		public bool Editiermodus
		{
			get
			{
				return rowVersionInfo.Editiermodus;
			}
		}

		public bool Gelöscht
		{
			get
			{
				return gelöscht;
			}
		}

		public bool IsNew
		{
			get
			{
				return istneu;
			}
		}

		public bool Modified
		{
			get
			{
				return modifiziert;
			}
		}

		public int ID
		{
			get
			{
				return DynSynapseID;
			}
		}
		#endregion

		#region Öffentliche Methoden

		public bool QueryEditmode()
		{
			try
			{
				// When the lock is granted, the fields are reloaded from the row and unsaved
				// in-memory changes are dropped. When it is refused with false, nothing is
				// reloaded. A lock held by another user arrives as EditmodeFailedException and is
				// turned into a message that names that user.
				if (rowVersionInfo.QueryEditmode())
				{
					this.Laden();
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (EditmodeFailedException ex)
			{
				throw new System.ApplicationException(Sprachtools.Translate("Die DynSynapse kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird",ex.User.VollName));
			}
		}
		#endregion

		#region Private Methoden

		private DataRowLocker ErstelleRowVersionInfo()
		{
			// The row is identified by table name, key column name and the current ID.
			return new DataRowLocker(user, "DynSynapse", "DynSynapseID", ID);
		}

		private void Laden()
		{
			System.Collections.IList dr = dbConn.getSingleRow("select aModul, aFormular, aKartei, aTyp, aDynControlModul, aDynControlPK, aDynControlDestination, aDynControlSource, aDynControlConfig, TabIndex, bSynapseEnabled, aPfad, aKlasse, aBeschreibung, aBeschriftung  from DynSynapse where DynSynapseID=" + DynSynapseID.ToString());
			if (dr == null)
				throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", DynSynapseID));

			// Each read advances i, so the assignments below must follow the order of the select
			// list exactly.
			int i = 0;
			aModul = dr[i++].ToString();
			aFormular = dr[i++].ToString();
			aKartei = dr[i++].ToString();
			aTyp = dr[i++].ToString();
			aDynControlModul = dr[i++].ToString();
			aDynControlPK = dr[i++].ToString();
			aDynControlDestination = dr[i++].ToString();
			aDynControlSource = dr[i++].ToString();
			aDynControlConfig = dr[i++].ToString();
			TabIndex = Convert.ToInt32(dr[i++]);
			// The flag counts as true only when the stored value reads exactly "1".
			bSynapseEnabled = dr[i++].ToString() == "1" ? true : false;
			aPfad = dr[i++].ToString();
			aKlasse = dr[i++].ToString();
			aBeschreibung = dr[i++].ToString();
			aBeschriftung = dr[i++].ToString();

			rowVersionInfo = ErstelleRowVersionInfo();
		}

		/// <summary>
		/// Takes the edit lock first; if the delete fails, for example because the row is still
		/// referenced, the error shown says it is in use.
		/// </summary>
		public void Delete()
		{
			// When another user holds the lock, QueryEditmode throws and Delete ends before
			// anything is removed. The call also reloads the fields.
			this.QueryEditmode();
			// Wenn die synapse nirgends verwendet wird (in keiner Tabelle), dann darf sie gelöscht werden.
			try
			{
				dbConn.BeginTransaction();
				dbConn.nonquery("delete from DynSynapse where DynSynapseID=" + DynSynapseID.ToString());
				dbConn.Commit();

				// Set only after the commit, so a failed delete leaves Gelöscht false.
				gelöscht = true;
			}
			catch (Exception)
			{
				dbConn.Rollback();
				throw new ApplicationException(Sprachtools.Translate("Die DynSynapse kann nicht gelöscht werden sie wird bereits verwendet!"));
			}
		}

		public void SetModified()
		{
			// Marks unsaved changes made through the public fields, which set no flag by
			// themselves.
			modifiziert = true;
		}

		public void Save()
		{
			try
			{
				dbConn.BeginTransaction();
				// Strings are escaped with DbTools.Escape and TabIndex is written as a quoted
				// value. Example for the enabled flag: with bSynapseEnabled true, aPfad "x" and
				// aKlasse "", false is stored while the field in memory stays true.
				dbConn.nonquery("update DynSynapse set " +
					" aModul='" + DbTools.Escape(aModul) + "'" +
					",aFormular='" + DbTools.Escape(aFormular) + "'" +
					",aKartei='" + DbTools.Escape(aKartei) + "'" +
					",aTyp='" + DbTools.Escape(aTyp) + "'" +
					",aDynControlModul='" + DbTools.Escape(aDynControlModul) + "'" +
					",aDynControlPK='" + DbTools.Escape(aDynControlPK) + "'" +
					",aDynControlDestination='" + DbTools.Escape(aDynControlDestination) + "'" +
					",aDynControlSource='" + DbTools.Escape(aDynControlSource) + "'" +
					",aDynControlConfig='" + DbTools.Escape(aDynControlConfig) + "'" +
					",TabIndex='" + TabIndex.ToString() + "'" +
					",bSynapseEnabled=" + ((aPfad != "" && aKlasse != "") ? DbTools.ValueToDBValue(bSynapseEnabled) : DbTools.ValueToDBValue(false)) +
					",aPfad='" + DbTools.Escape(aPfad) + "'" +
					",aKlasse='" + DbTools.Escape(aKlasse) + "'" +
					",aBeschreibung='" + DbTools.Escape(aBeschreibung) + "'" +
					",aBeschriftung='" + DbTools.Escape(aBeschriftung) + "'" +
					" where DynSynapseID=" + DynSynapseID.ToString());
				dbConn.Commit();
				// The flags are cleared only after the commit succeeds. On failure they keep their
				// values, so the record still counts as new or modified.
				this.istneu = false;
				this.modifiziert = false;

				// Runs after the update, so it changes only the value in memory, not the stored
				// path.
				this.aPfad = this.aPfad.StartsWith("\\\\") ? "\\" + this.aPfad.Substring(1).Replace("\\\\", "\\") : this.aPfad.Replace("\\\\", "\\");
				
			}
			catch (Exception ex)
			{
				// The rollback undoes the open transaction before the exception is passed on to
				// the caller.
				dbConn.Rollback();
				throw ex;
			}
		}

		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// Discarding a record that was never saved removes the row that the constructor inserted.
		/// </summary>
		public void Discard()
		{
			// Delete requests the lock first. If it throws, the next line is not reached and
			// Modified stays true.
			if (istneu)
			{
				this.Delete();
			}
			modifiziert = false;
		}
		#endregion
	}

	/// <summary>
	/// Configurable menu entry. Follows the same insert-then-update life cycle as DynSynapse.
	/// </summary>
	public class DynMenu : IDatensatz
	{
		#region Private Felder
		private DbConnection dbConn;
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		/// <summary>
		/// Same role as in DynSynapse, bound to the DynMenu table and key.
		/// </summary>
		private DataRowLocker rowVersionInfo;

		public int DynMenuID;
		public string aMenuPfad = "";
		/// <summary>
		/// Stored in the bUnderneath column.
		/// </summary>
		public bool bAlignment = true;
		/// <summary>
		/// In memory only until Save writes it, like aModul in DynSynapse.
		/// </summary>
		public string aText = "Neu";
		public string aDll = "";
		public string aClass = "";
		private bool gelöscht = false;
		private bool istneu = false;
		private bool modifiziert = false;

		#endregion

		#region Konstruktoren

		public DynMenu(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			try
			{
				this.user = User;
				dbConn = User.Datenbankverbindung;
				DynMenuID = dbConn.NextAvailableID("DynMenu", "DynMenuID");
				// Claims the ID immediately, so discarding an unsaved menu entry has to delete
				// this row again.
				dbConn.nonquery("insert into DynMenu (DynMenuID) values (" + DynMenuID + ")");
				rowVersionInfo = ErstelleRowVersionInfo();
				// Together these flags make Discard remove the inserted row if Save never runs.
				istneu = true;
				modifiziert = true;
			}
			catch (Exception ex)
			{
				dbConn.Rollback();
				throw ex;
			}
		}

		public DynMenu(WindowsControlLibrary.Benutzerverwaltung.User User, int DynMenuID)
		{
			this.user = User;
			this.dbConn = User.Datenbankverbindung;
			this.DynMenuID = DynMenuID;
			Laden();
		}

		public DynMenu(DynMenu AktDynMenu)
			: this(AktDynMenu.user)
		{
			this.aMenuPfad = AktDynMenu.aMenuPfad;
			this.bAlignment = AktDynMenu.bAlignment;
			this.aText = AktDynMenu.aText;
			this.aDll = AktDynMenu.aDll;
			this.aClass = AktDynMenu.aClass;
			// Saving clears istneu, so the copy keeps its row even if Discard is called later.
			Save();
		}
		#endregion

		#region Öffentliche Eigenschaften

		public bool Editiermodus
		{
			get
			{
				return rowVersionInfo.Editiermodus;
			}
		}

		public bool Gelöscht
		{
			get
			{
				return gelöscht;
			}
		}

		public bool IsNew
		{
			get
			{
				return istneu;
			}
		}

		public bool Modified
		{
			get
			{
				return modifiziert;
			}
		}

		public int ID
		{
			get
			{
				return DynMenuID;
			}
		}
		#endregion

		#region Öffentliche Methoden

		public bool QueryEditmode()
		{
			try
			{
				if (rowVersionInfo.QueryEditmode())
				{
					// Reloads the row after the lock is granted, so fields edited afterwards start
					// from the stored values.
					this.Laden();
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (EditmodeFailedException ex)
			{
				throw new System.ApplicationException(Sprachtools.Translate("Die Synapse kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName));
			}
		}
		#endregion

		#region Private Methoden

		private DataRowLocker ErstelleRowVersionInfo()
		{
			return new DataRowLocker(user, "DynMenu", "DynMenuID", ID);
		}

		private void Laden()
		{
			// Column names differ from the field names: aMenuPath holds aMenuPfad and bUnderneath
			// holds bAlignment.
			System.Collections.IList dr = dbConn.getSingleRow("select aMenuPath, bUnderneath, aText, aDll, aClass from DynMenu where DynMenuID=" + DynMenuID.ToString());
			if (dr == null)
				throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", DynMenuID));

			aMenuPfad = dr[0].ToString();
			// Reads true only when the stored value is exactly "1". Save writes 1 or 0, which
			// keeps the round trip consistent.
			bAlignment = dr[1].ToString() == "1" ? true : false;
			aText = dr[2].ToString();
			aDll = dr[3].ToString();
			aClass = dr[4].ToString();

			rowVersionInfo = ErstelleRowVersionInfo();
		}

		public void Delete()
		{
			// Takes the lock and reloads before deleting. If another user holds the row, the
			// resulting exception stops the delete.
			this.QueryEditmode();
			// Wenn die Synapse nirgends verwendet wird (in keiner Tabelle), dann darf sie gelöscht werden.
			try
			{
				dbConn.BeginTransaction();
				dbConn.nonquery("delete from DynMenu where DynMenuID=" + DynMenuID.ToString());
				dbConn.Commit();

				gelöscht = true;
			}
			catch (Exception)
			{
				dbConn.Rollback();
				// Any failure in the delete, whatever its cause, produces this in-use message.
				throw new ApplicationException(Sprachtools.Translate("Die Synapse kann nicht gelöscht werden. Sie wird bereits verwendet!"));
			}
		}

		public void SetModified()
		{
			modifiziert = true;
		}

		public void Save()
		{
			try
			{
				dbConn.BeginTransaction();
				// bUnderneath is written as the literal 1 or 0, unlike the DbTools conversion
				// DynSynapse uses for its flag.
				dbConn.nonquery("update DynMenu set " +
					" aMenuPath='" + DbTools.Escape(aMenuPfad) + "'" +
					",bUnderneath=" + (bAlignment ? "1" : "0") +
					",aText='" + DbTools.Escape(aText) + "'" +
					",aDll='" + DbTools.Escape(aDll) + "'" +
					",aClass='" + DbTools.Escape(aClass) + "'" +
					" where DynMenuID=" + DynMenuID.ToString());
				dbConn.Commit();
				this.istneu = false;
				this.modifiziert = false;
				// Affects only the value in memory; the value already stored keeps its doubled
				// backslashes.
				aDll = aDll.StartsWith("\\\\") ? "\\" + aDll.Substring(1).Replace("\\\\", "\\") : aDll.Replace("\\\\", "\\");
			}
			catch (Exception ex)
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
			// Only an unsaved record loses its row here. A saved one just has its modified flag
			// cleared.
			if (istneu)
			{
				this.Delete();
			}
			modifiziert = false;
		}
		#endregion
	}
}
