/*
 * Wraps the single LagerEinrichtung row with ID 1 together with the Laufnummer objects edited
 * alongside it. The constructor takes the connection from User.Current, creates a DataRowLocker
 * for that row and loads; QueryEditmode takes the lock and reloads, and Save writes each
 * Laufnummer in one transaction. GetEinrichtung reuses a cached instance, while
 * GetAktuelleEinrichtung always builds a new one and replaces the cache.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace Mainproject.Stammdaten
{
	#region Einrichtung
	public class StammEinrichtung : IDatensatz
	{
		private static StammEinrichtung einrichtung = null;    

		private const int EINRICHTUNG_ID = 1;
		DbConnection dbConn;        
        private User user;
		private Laufnummer[] laufendeNummern;

		private DataRowLocker rowVersionInfo;
		bool modified = false;


		#region Konstruktor/Destruktor
		private StammEinrichtung()
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

            rowVersionInfo = CreateRowVersionInfo();

            Load();
        }
		#endregion

		#region Properties
		public Laufnummer[] LaufendeNummern
		{
			get
			{
				return laufendeNummern;
			}
		}
	#endregion

		#region IDatensatz Member
		
        /// <summary>
        /// The record can never be deleted or new: Deleted and IsNew are constant false and Delete
        /// throws.
        /// </summary>
        public bool Deleted { get { return false;} }
        public bool Editiermodus { get { return rowVersionInfo.Editiermodus; }}
        public bool IsNew { get { return false; }}
		public bool Modified { get { return modified; } }
        public int ID {get{ return EINRICHTUNG_ID; }		}
        #endregion

        #region Helper-Methods
        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(user, "lagereinrichtung", "LagerEinrichtungID", ID);
        }

        public void Delete()
		{
			throw new ZephirIllegalOperationException();        
		}
		
		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}
		
		/// <summary>
		/// Reads the row only to confirm it exists, throwing if ID 1 is missing, then replaces
		/// laufendeNummern with Laufnummer.GetAll().
		/// </summary>
		private void Load()
		{
			// Daten laden
			using(IDataReaderEx rdr = dbConn.getResultReaderEx("select * from LagerEinrichtung where LagerEinrichtungID=" + EINRICHTUNG_ID.ToString()))
			{
				if (!rdr.Read())
					throw new System.ApplicationException(Sprachtools.Translate("Der Datensatz der Einkaufeinrichtung konnte nicht gefunden werden"));
			}

			laufendeNummern = Laufnummer.GetAll();
		}
		
		public bool QueryEditmode()
		{
			try
			{
				// Reloading once the lock is granted makes editing start from stored values; a
				// lock held by another user becomes an ApplicationException naming that user.
				if (rowVersionInfo.QueryEditmode())
				{
					Load();
					return true;
				}
				else
				{
					return false;
				}		
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Tabelle 'Lagereinrichtung' kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.",ex.User.VollName));
			}
		}

		/// <summary>
		/// Nothing is reloaded, so edited Laufnummer objects keep their changes until Load runs
		/// again.
		/// </summary>
		public void Discard()
		{
			modified = false;
		}
		
		public void Save()
		{
			try
			{
				// Daten einfügen/update		
				dbConn.BeginTransaction();

				// LaufendeNummern
				foreach (Laufnummer nr in laufendeNummern)
					nr.Save(false);
				
				dbConn.Commit();

				modified = false;
			}
			catch (Exception ex)
			{
				// A failing Laufnummer save rolls back the earlier saves of the loop before the
				// exception reaches the caller.
				dbConn.Rollback();
				throw ex;
			}
		}

		public void SetModified()
		{
			modified = true;
		}

        #endregion
        public static StammEinrichtung GetAktuelleEinrichtung()
        {
            einrichtung = new StammEinrichtung();
            return einrichtung;
        }

        #region Statische Methoden auf einzelnen Eigenschafte
        public static StammEinrichtung GetEinrichtung()
		{
			if (einrichtung == null)
			{
				einrichtung	=	new StammEinrichtung();
			}
			return einrichtung;
		}
		#endregion
	}
	#endregion
}
