/*
 * Holds one commission calculation period (name plus start and end month and year) stored as a row
 * in vertreterprovisionberechnungperiode, with flags for new, modified and deleted. One
 * constructor starts an unsaved record; the other loads a row by ID and raises out-of-range months
 * and years to minimums. Save inserts a placeholder row for new records, then writes all fields
 * with an update. Static helpers find the lowest and highest period IDs other than the setup's
 * current calculation period and format their start as month / year.
 */
using System;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
	public class ProvisionBerechnungPeriode : IDatabaseRow, IDatensatz
	{
		private readonly DbConnection dbConn;
		private User user;
		private bool deleted;
		private bool isnew;
		private bool modified;
	
		private int jahrAnfang;
		private int jahrEnde;
		private int monatAnfang;
		private int monatEnde;
		private int provisionberechnungperiodeID;
		private string name;

		#region Constuctor	
		public ProvisionBerechnungPeriode(User User)
		{
			try
			{
				this.user = User;
				this.dbConn = User.Datenbankverbindung;
				// A new record counts as modified until Save clears both flags.
				this.isnew= true;
				this.modified=true;

			}
			catch (Exception err)
			{
				throw err; 
			}
		}
		public ProvisionBerechnungPeriode(User User,int ProvisionberechnungperiodeID)		
		{
			this.user = User;
			dbConn = User.Datenbankverbindung;
			this.provisionberechnungperiodeID= ProvisionberechnungperiodeID;

			try
			{ 
				using(IDataReaderEx sqlResult = dbConn.getResultReaderEx("SELECT * FROM vertreterprovisionberechnungperiode WHERE provisionberechnungperiodeID = "+ 
					provisionberechnungperiodeID.ToString()))
				{
					// This missing-row exception is caught below like any other error and replaced
					// by the generic load-failure message.
					if(sqlResult.Read() == false)
					{
						throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate(
							"Der Datensatz \"{0}\" konnte nicht gefunden werden!",provisionberechnungperiodeID));
					}

					this.name = sqlResult.GetString("aBezeichnung");
					this.monatAnfang =sqlResult.GetInt32("monatAnfang");
					this.monatEnde =sqlResult.GetInt32("monatEnde");
					this.jahrAnfang =sqlResult.GetInt32("jahrAnfang");
					this.jahrEnde=sqlResult.GetInt32("jahrEnde");
						
					// Stored values below the minimums are raised: month 0 becomes 1 and year 0
					// becomes 1900. Larger values are kept, so month 13 passes through unchanged.
					if(this.MonatAnfang <1)
						this.MonatAnfang=1;
					if(this.MonatEnde <1)
						this.MonatEnde =1;
					if(this.JahrAnfang<1900)
						this.JahrAnfang = 1900;
					if(this.JahrEnde <1900)
						this.JahrEnde = 1900;
				}
			}
			catch(Exception)
			{
				throw new ApplicationException (WindowsControlLibrary.Globalization.Sprachtools.Translate(
					"Fehler beim Laden der Provisionsberechnungsperiode #{0}\" aufgetreten!",provisionberechnungperiodeID));
			}
		}
		#endregion Constuctor

		#region Properties

		public User User
		{
			get{ return user; }
		}
		public bool Deleted
		{
			get { return deleted; }
		}
		public bool IsNew
		{
			get { return isnew;}
		}
		public bool Modified
		{
			get { return modified; }
		}
		public int ID
		{
			get { return provisionberechnungperiodeID; }
			set { provisionberechnungperiodeID = value; }
		}
		public int JahrAnfang
		{
			get { return this.jahrAnfang; }
			set { this.jahrAnfang = value; }
		}
		public int JahrEnde
		{
			get { return this.jahrEnde;}
			set { this.jahrEnde = value;}
		}
		public int MonatAnfang
		{
			get { return this.monatAnfang; }
			set { monatAnfang = value; }
		}
		public int MonatEnde
		{
			get { return this.monatEnde; }
			set { this.monatEnde = value; }
		}
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		#endregion Properties

		#region IDatabaseRow Members

		public void Delete()
		{
			try
			{
				// deleted becomes true only after the DELETE returns; on an exception it is reset
				// to false and rethrown.
				dbConn.nonquery("DELETE FROM vertreterprovisionberechnungperiode WHERE ProvisionberechnungperiodeID="+provisionberechnungperiodeID.ToString());
				this.deleted=true;
			}
			catch(Exception err)
			{
				this.deleted=false;
				throw err; 
			}
		}
		public void Discard()
		{
			// Only a record still flagged as new is deleted from the table; for a loaded one only
			// the modified flag is cleared, and the field values in memory stay as changed.
			if(isnew)
				this.Delete();
			modified=false;
		}
		public void Save()
		{	
			try
			{
				if(this.IsNew)
				{
					// A new record first gets a row with only an empty name so the database
					// assigns the ID; the update below then writes all fields by that ID, so new
					// and existing records share one write path.
					this.provisionberechnungperiodeID = this.dbConn.InsertValues_ID("vertreterprovisionberechnungperiode", 
						new Parameter("aBezeichnung", ""));
				}
				this.dbConn.UpdateValues("Vertreterprovisionberechnungperiode", "provisionberechnungperiodeID = "+ 
					this.provisionberechnungperiodeID.ToString(),
					new Parameter("aBezeichnung", this.name),
					new Parameter("monatAnfang",this.monatAnfang),
					new Parameter("monatEnde",this.monatEnde),
					new Parameter("jahrAnfang",this.jahrAnfang),
					new Parameter("jahrEnde",this.jahrEnde));

				// The flags are cleared only after both the insert and the update succeed.
				modified = false;
				isnew=false;
			}
			catch(ApplicationException err)
			{
				throw err;
			}
		}
		public void SetModified()
		{
			this.modified = true;
		}

		#endregion

		#region statische Methoden
		/// <summary>
		/// Gibt die PeriodenID des ersten erfassten Monats wieder
		/// </summary>
		public static int ErstePeriodeID()
		{
			// Without a current calculation period in the setup, the helper returns 0 without
			// querying.
			if(WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode==null)
				return 0;

			// Excludes the current calculation period, so only earlier recorded periods count; MIN
			// over no rows may come back as DBNull, which is returned as 0.
			object x =	DbConnection.Current.getScalar("SELECT MIN(ProvisionberechnungperiodeID) "+
														"FROM vertreterprovisionberechnungperiode " +
														" WHERE ProvisionberechnungperiodeID<>"+
														WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode.ID.ToString());
			if(x!=null && x!=DBNull.Value)
				return Convert.ToInt32(x);

			return 0;
		}
		/// <summary>
		/// Gibt die Periode des ersten erfassten Monats wieder
		/// </summary>
		public static string ErstePeriode()
		{
			if(WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode==null)
				return "";

			// Formats the start of the lowest period, e.g. monatAnfang 3 and jahrAnfang 1999 give
			// the text 3 / 1999; a null result is returned as an empty string.
			string x = DbConnection.Current.gettext("SELECT CONCAT(monatAnfang ,' / ', jahrAnfang ) " + 
													" FROM vertreterprovisionberechnungperiode"+ 
													" WHERE ProvisionberechnungperiodeID="+ 
													ProvisionBerechnungPeriode.ErstePeriodeID().ToString());
			if(x==null)
				return "";
			return x;
		}
		/// <summary>
		/// Gibt die PeriodenID des letzten erfassten Monats wieder
		/// </summary>
		public static int LetztePeriodeID()
		{
			if(WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode==null)
				return 0;

			// Same as ErstePeriodeID but with MAX: the highest ID other than the current period,
			// or 0 when the scalar is null or DBNull.
			object x = DbConnection.Current.getScalar("SELECT MAX(ProvisionberechnungperiodeID) " +
														" FROM vertreterprovisionberechnungperiode " +
														" WHERE ProvisionberechnungperiodeID<>"+
														WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode.ID.ToString());
			if(x!=null && x!=DBNull.Value)
				return Convert.ToInt32(x);

			return 0;
		}
		/// <summary>
		/// Gibt die Periode des letzten erfassten Monats wieder
		/// </summary>
		public static string LetztePeriode()
		{
			if(WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().AktBerechnungPeriode==null)
				return "";

			// Same month / year text as ErstePeriode, but for the period found by LetztePeriodeID.
			string x = DbConnection.Current.gettext(
				"SELECT CONCAT(monatAnfang ,' / ', jahrAnfang ) " + 
				" FROM vertreterprovisionberechnungperiode"+ 
				" WHERE ProvisionberechnungperiodeID="+ 
				ProvisionBerechnungPeriode.LetztePeriodeID().ToString());
			if(x==null)
				return "";
			return x;
		}
		#endregion
	}
}
