/*
 * Holds the single row of dunning settings. Construction loads it and creates it with defaults
 * when the table is empty. The static field aktEinrichtung keeps the most recently loaded or saved
 * instance. Edit locking goes through a DataRowLocker keyed on EinrichtungID 1, and a lock held by
 * another user surfaces as FormFailedException. ArchiviereMahnungen sets or clears the archive
 * flag of printed dunning letters within a date range.
 */
using System;
using DatabaseLibrary.Base;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base.Helper;

namespace FiBuModul.FiBuEinrichtung
{
	public class MahnwesenEinrichtung : ILockableDatensatz
	{
		private User user;
		private DbConnection dbConn;
		private DataRowLocker rowVersionInfo;
		/// <summary>
		/// Replaced by every Load, Save and GetMahnwesenEinrichtung call.
		/// </summary>
		private static MahnwesenEinrichtung aktEinrichtung;
		public bool AutomatischArchivieren;
		/// <summary>
		/// Only SetModified and Discard change this flag; Save leaves it as it is.
		/// </summary>
		private bool modified;
		public int ArchivierenAb;

		public MahnwesenEinrichtung(User User)
		{
			user=User;
			dbConn = User.Datenbankverbindung;
			Load();
		}

		public bool Deleted
		{
			get {return false;}
		}

		public bool Editiermodus
		{
			get{return rowVersionInfo.Editiermodus;}
		}

		public bool IsNew
		{
			get{return false;}
		}

		public bool Modified
		{
			get{return this.modified;}
		}

		public int ID
		{
			get{return 1;}
		}

		//archiviert alle zwischen Von-Bis archivierbaren Mahnungen
		//falls Archiv==false wird der archivierte Status zurückgesetzt.
		public int ArchiviereMahnungen(bool Archiv, ZephirDate Von, ZephirDate Bis)
		{
			if(dbConn==null)
				dbConn=DbConnection.Current;

			int retValue=0;
			string subSQL;
			// Starting with 1=1 lets every following condition be appended with a leading AND.
			string whereClause=" WHERE 1=1 ";
			string bArchiv=Archiv? "1":"0";
			string sSQL="UPDATE gedrucktemahn gm SET bArchiv="+bArchiv;

			if(Von!=null)
			{
				subSQL=" AND dateMahnung>="+DbTools.DateToDBValue(Von.Datum);
				whereClause+=subSQL;
			}

			if(Bis !=null)
			{
				subSQL=" AND dateMahnung<="+DbTools.DateToDBValue(Bis.Datum);
				whereClause+=subSQL;
			}

			// A letter is archived only if none of its linked open items has eStatus 1: with two
			// linked items, one of them at status 1, the count is 1 and the letter is skipped.
			// Unarchiving has no such condition.
			if(Archiv)//Mahnungen archivieren
			{
				subSQL="AND (SELECT COUNT(op.OPID) \r\n						"+
					"FROM opmahnungzuordnung om \r\n						"+
					"LEFT JOIN offene_posten op ON op.OPID=om.OPID \r\n						"+
					"WHERE om.MahnungID=gm.MahnungID AND op.eStatus=1)=0";
				whereClause+=subSQL;
			}
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				retValue+=dbConn.nonquery(sSQL+whereClause,null);

				dbConn.Commit_OBSOLETE();
			
				return retValue;
			}
			catch(Exception e)
			{
				// Any failure rolls back and is rethrown as a translated ApplicationException with
				// the original as inner exception.
				dbConn.Rollback_OBSOLETE();

				throw new ApplicationException(Sprachtools.Translate("Fehler beim Archivieren der Mahnungen aufgetreten!"),e);
			}
		}

		private DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker(this.user, "MahnwesenEinrichtung", "EinrichtungID", this.ID);
		}

		public void Delete()
		{
			throw new ZephirIllegalOperationException();
		}

		public void LeaveEditmode()
		{
			this.rowVersionInfo.LeaveEditmode();
		}

		/// <summary>
		/// When the table has no row, the defaults ArchivierenAb 10 and no automatic archiving are
		/// inserted. The locker and static instance are set only after the values are read.
		/// </summary>
		private void Load()
		{
			using(IDataReaderEx dr = dbConn.getResultReaderEx("select * from MahnwesenEinrichtung",null))
			{
				if(!dr.Read())
				{
					this.ArchivierenAb=10;
					this.AutomatischArchivieren=false;
					this.dbConn.InsertValues("MahnwesenEinrichtung",
						new DatabaseLibrary.Parameter("ArchivierenAb",ArchivierenAb),
						new DatabaseLibrary.Parameter("bAutomatischArchivieren",AutomatischArchivieren));
				}
				else
				{
					this.ArchivierenAb=dr.GetInt32("ArchivierenAb");
					this.AutomatischArchivieren=dr.GetBoolean("bAutomatischArchivieren");
				}
			}

			rowVersionInfo = this.CreateRowVersionInfo();
			MahnwesenEinrichtung.aktEinrichtung = this;
		}

		public bool QueryEditmode()
		{
			try
			{
				// After the lock is acquired the values are reloaded, so editing starts from what
				// is currently stored.
				if(rowVersionInfo.QueryEditmode())
				{
					this.Load();
					return true;
				}
				else
					return false;
			}
			catch(EditmodeFailedException e)
			{
				throw new FormFailedException(e.User);
			}
		}

		public void Discard()
		{
			this.modified=false;
		}

		public void Save()
		{
			try
			{
				// The 1=1 condition updates every row, relying on Load keeping the table at a
				// single row; exceptions are rethrown with only their message.
				dbConn.UpdateValues("MahnwesenEinrichtung","1=1" ,
					new DatabaseLibrary.Parameter("ArchivierenAb",ArchivierenAb),
					new DatabaseLibrary.Parameter("bAutomatischArchivieren",AutomatischArchivieren)
					);
				MahnwesenEinrichtung.aktEinrichtung = this;
			}
			catch(Exception e)
			{
				throw new ApplicationException(e.Message);
			}
		}

		public void SetModified()
		{
			this.modified=true;
		}

		/// <summary>
		/// Always builds a fresh instance for User.Current, so the settings are read from the
		/// database again.
		/// </summary>
		public static FiBuModul.FiBuEinrichtung.MahnwesenEinrichtung GetMahnwesenEinrichtung()
		{
			aktEinrichtung = new MahnwesenEinrichtung(User.Current);
			return aktEinrichtung;
		}
	}

	public class FormFailedException : System.ApplicationException
	{
		public readonly User User;
		/// <summary>
		/// The message names the lock holder's user name and first and last name.
		/// </summary>
		public FormFailedException(User User) : base(Sprachtools.Translate("Das Mahnwesen wird bereits vom Benutzer {0} ({1} {2}) bearbeitet und ist somit gesperrt.",User.Username,User.Vorname,User.Nachname))
		{
			this.User = User;
		}
	}
}
