/*
 * Holds the single settings row of the AbuParameter table: AfaDegressiv, BetragGwG,
 * Erinnerungswert and KalkulatorischerZinssatz. Callers normally get one shared instance through
 * GetAbuParameter, which caches it in staticParameter. The private constructor either loads the
 * first row of the table or, for first setup, empties the table and inserts a fresh row. Save
 * writes the fields back and makes the saved instance the cached one, while Discard clears the
 * cache so the next GetAbuParameter builds a new instance. Editing goes through a DataRowLocker
 * that only Load or first setup creates.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;

namespace AnlagenBuchhaltung.AbuEinrichtung
{
	public class AbuParameter : ILockableDatensatz
	{
        #region Konstruktoren
        /// <summary>
        /// Sets neither user nor locker. QueryEditmode and LeaveEditmode dereference the locker,
        /// which only the private constructor's paths create.
        /// </summary>
        public AbuParameter()
        {
            this.dbConn = DbConnection.Current;
            this.ID = 0;
            this.IsNew = true;
        }
        private AbuParameter(WindowsControlLibrary.Benutzerverwaltung.User User, bool ErsteEinrichtung)
        {
            this.user = User;
            this.dbConn = this.user.Datenbankverbindung;
            // These defaults are overwritten by Load. After first setup they remain and are what
            // Save later writes, while KalkulatorischerZinssatz stays 0.
            this.AfaDegressiv = 20;
			this.BetragGwG = 410;
            this.Erinnerungswert = false;
            if(ErsteEinrichtung)
                this.ErsteAbuEinrichtung();
            else
                this.Load();
        }
        #endregion
        #region Properties

		public bool Editiermodus
		{
            get { return this.rowVersionInfo != null && this.rowVersionInfo.Editiermodus; }
		}

		public bool Erinnerungswert { get; set; }

		public bool IsNew { get; set; }

		public bool Modified { get; set; }

		public decimal AfaDegressiv { get; set; }

		public decimal BetragGwG { get; set; }

		public decimal KalkulatorischerZinssatz { get; set; }
		
		public int ID { get; set; }
		#endregion
		#region Methoden
        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(this.user, "AbuParameter", "AbuParameterID", this.ID);
        }
        public void Delete()
        {
        }
		private void ErsteAbuEinrichtung()
		{
			try
			{
				this.IsNew = true;
				// Delete has an empty body; the actual removal is the DELETE statement inside the
				// transaction below.
				this.Delete();
				this.dbConn.BeginTransaction_OBSOLETE();
                // Removes every row, so after first setup the table holds only the row inserted
                // next.
                this.dbConn.nonquery("DELETE FROM abuparameter", new Parameter[] { });
				
				// The insert passes no columns, so the new row gets whatever the database
				// supplies. Its ID is kept for later updates and for the locker.
				this.ID = this.dbConn.InsertValues_ID("AbuParameter", new Parameter[] {
				});
		        this.rowVersionInfo = this.CreateRowVersionInfo();
				this.IsNew = true;
				// Modified is set so the caller knows the default values set in the constructor
				// have not been written yet.
				this.Modified = true;
				this.dbConn.Commit_OBSOLETE();	
			}
			catch(Exception)
			{
				this.dbConn.Rollback_OBSOLETE();
				// Any failure rolls back the delete and the insert and throws a plain Exception;
				// the original error is discarded.
				throw new Exception( WindowsControlLibrary.Globalization.Sprachtools.Translate("Das Rücksetzen der Anlagenbuchhaltung ist fehlgeschlagen", new object[] {}));
			}
		}
        public void LeaveEditmode()
        {
            this.rowVersionInfo.LeaveEditmode();
        }
		private void Load()
		{
		    // The query has no ORDER BY, and only the first row returned is read.
		    using (IDataReaderEx reader = this.dbConn.getResultReaderEx (" select * from AbuParameter ", new Parameter[]{} ))
			{
				// An empty table throws, asking the user to set the module up.
				if(!reader.Read())
					throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Richten Sie bitte die Anlagenbuchhaltung ein!", new object[] {}));

				this.IsNew = false;
                this.ID = reader.GetInt32("AbuParameterID");
				this.AfaDegressiv = reader.GetDecimal("fpAfaDegressiv");
                this.Erinnerungswert = reader.GetBoolean("bErinnerungswert");
				this.BetragGwG = reader.GetDecimal("fpBetragGwg");
                this.KalkulatorischerZinssatz = reader.GetDecimal("fpKalkulatorischerZinssatz");
            }
            // The locker is created once, so the reload in QueryEditmode keeps the locker that
            // holds the lock.
            if (this.rowVersionInfo == null)
                this.rowVersionInfo = CreateRowVersionInfo();
		}
        public bool QueryEditmode()
        {
            try
            {
                // Throws a NullReferenceException when no locker exists, for example on an
                // instance from the public constructor.
                if (this.rowVersionInfo.QueryEditmode())
                {
                    this.Load();
                    return true;
                }
                else
                    return false;
            }
            catch (EditmodeFailedException eEx)
            {
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Abu - Einrichtung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", new object[] { eEx.User.VollName }));
            }

        }
		public void Discard()
		{
			// Only the cached instance clears the cache; calling Discard on any other instance has
			// no effect.
			if (staticParameter == this)
				staticParameter = null;
		}
		public void Save()
		{
            // Update only, with no transaction and no insert. The row with this ID must already
            // exist, as first setup or Load ensures.
            this.dbConn.UpdateValues("AbuParameter",
                "AbuParameterID = " + this.ID.ToString(),
                new Parameter[] {
                    new Parameter("fpAfaDegressiv", this.AfaDegressiv),
                    new Parameter("bErinnerungswert", this.Erinnerungswert),
                    new Parameter("fpBetragGwg", this.BetragGwG),
                    new Parameter("fpKalkulatorischerZinssatz", this.KalkulatorischerZinssatz)							  
                });
            this.Modified = false;
            this.IsNew = false;
            // The saved instance replaces any previously cached one, so later GetAbuParameter
            // calls return it.
            staticParameter = this;	
		}
        public void SetModified()
        {
            this.Modified = true;
        }
        #endregion
        #region StaticMembers
        private static AbuParameter staticParameter = null;
        public static AbuParameter GetAbuParameter()
        {
            return GetAbuParameter(User.Current , false);
        }
        public static AbuParameter GetAbuParameter(User User)
        {
            return GetAbuParameter(User, false);
        }
        /// <summary>
        /// Only the first call or a call with ErsteEinrichtung creates the instance. Otherwise User
        /// is ignored until staticParameter is replaced.
        /// </summary>
        public static AbuParameter GetAbuParameter(User User, bool ErsteEinrichtung)
        {
            // Passing ErsteEinrichtung as true empties and recreates the table on every call, even
            // when a cached instance exists.
            if(staticParameter == null || ErsteEinrichtung)
                staticParameter = new AbuParameter(User, ErsteEinrichtung);
            return staticParameter;
        }
        #endregion
		#region Felder
        /// <summary>
        /// Comes from the user's Datenbankverbindung in the private constructor, and from
        /// DbConnection.Current in the public one.
        /// </summary>
        private DbConnection dbConn;
        private readonly WindowsControlLibrary.Benutzerverwaltung.User user;
        private DataRowLocker rowVersionInfo;
		#endregion
	}
}
