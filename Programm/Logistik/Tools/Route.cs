/*
 * Holds one stored vehicle route (start and destination place, postcode and street, a route name
 * and a distance) and reads and writes it to the fahrzeugroute table through the user's database
 * connection. One constructor creates an unsaved record, the other loads a row by its id. Property
 * setters raise a modified flag, which Discard checks before reloading. Save inserts or updates
 * depending on the new flag. Save and Delete run inside a transaction, and errors in Save, Delete
 * and Discard are reported through VerweisManager.SendMessage instead of being thrown.
 */
using System;
using System.Text;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using Daten;

namespace Logistik.Tools
{
	public class Route:DatabaseLibrary.Base.IDatensatz, IDatabaseRow
	{
		private User user;
		private DbConnection dbConn;
		private bool isnew;
		private bool modified;

		private decimal entfernung;
		private int id;
		private string aroute;
		private string nachOrt;
		private string nachPLZ;
		private string nachStrasse;
		private string vonOrt;
		private string vonPLZ;
		private string vonStrasse;
				
		public Route(User User)
		{
			user=User;
			// The connection is taken once from the user and used for every later load, save and
			// delete.
			dbConn=user.Datenbankverbindung;
			
			id=0;

			vonOrt="";
			vonPLZ="";
			vonStrasse="";

			nachOrt="";
			nachPLZ="";
			nachStrasse="";
			aroute="";
			// A new route starts with empty strings and zero distance, so Save never sends null
			// text for an untouched field.
			entfernung=0.0M;
			isnew=true;
			modified=false;
		}
		
		public Route(User User,int ID)
		{
			user=User;
			dbConn=user.Datenbankverbindung;
			
			isnew=false;
			modified=false;

			// If several rows match, the last one read wins. If none match, the fields keep their
			// defaults: id 0 and null strings, while IsNew is false.
			using(IDataReaderEx reader= dbConn.getResultReaderEx("SELECT * FROM fahrzeugroute WHERE FahrzeugRouteID ="+ID.ToString()))
			{
				while(reader.Read())
				{
					id = reader.GetInt32("FahrzeugRouteID");
					entfernung = reader.GetDecimal("fpEntfernung");
					aroute = reader.GetString("aRoute");

					vonOrt= reader.GetString("aVonOrt");
					vonPLZ= reader.GetString("aVonPLZ");
					vonStrasse= reader.GetString("aVonStrasse");

					nachOrt= reader.GetString("aNachOrt");
					nachPLZ= reader.GetString("aNachPLZ");
					nachStrasse= reader.GetString("aNachStrasse");
				}
			}
		}

		#region Allgemeine Methoden	

		public bool IsNew
		{
			get{return isnew;}
		}

		public bool Modified
		{
			get{return modified;}
		}

		#endregion
		#region Eigenschaften

		public decimal Entfernung
		{
			get{return entfernung;}
			// Every setter marks the record modified, even when the value assigned equals the
			// current one.
			set
			{
				modified=true;
				entfernung=value;
			}
		}

		/// <summary>
		/// Read-only; it changes only through loading, Discard or the insert in Save.
		/// </summary>
		public int ID
		{
			get{return id;	}
		}

		public string aRoute
		{
			get{return aroute;}
			set
			{
				modified=true;
				aroute=value;
			}
		}

		public string NachOrt
		{
			get{return nachOrt;}
			set
			{
				modified=true;
				nachOrt=value;
			}
		}

		public string NachPLZ
		{
			get{return nachPLZ;}
			set
			{
				modified=true;
				nachPLZ=value;
			}
		}

		public string NachStrasse
		{
			get{return nachStrasse;}
			set
			{
				modified=true;
				nachStrasse=value;
			}
		}

		public string VonOrt
		{
			get{return vonOrt;}
			set
			{
				modified=true;
				vonOrt=value;
			}
		}

		public string VonPLZ
		{
			get{return vonPLZ;}
			set
			{
				modified=true;
				vonPLZ=value;
			}
		}

		public string VonStrasse
		{
			get{return vonStrasse;}
			set
			{
				modified=true;
				vonStrasse=value;
			}
		}

		#endregion
		#region Methoden

		/// <summary>
		/// The in-memory flags are left untouched, so a deleted route still reports IsNew false and
		/// keeps its values.
		/// </summary>
		public void Delete()
		{
			try
			{
                dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("DELETE FROM fahrzeugroute WHERE FahrzeugRouteID = "+id.ToString());
				dbConn.Commit_OBSOLETE();
			}
			catch(Exception exp)
			{
				dbConn.Rollback_OBSOLETE();
				VerweisManager.SendMessage(exp.Message);
			}
		}

		public void Discard()
		{
			try
			{
				if(modified == true)
				{
					// The flag is cleared before the reload, so if the query throws, the record
					// still reports unmodified while keeping the edited values.
					modified=false;

					using(IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM fahrzeugroute WHERE FahrzeugRouteID ="+ID.ToString()))
					{
						while(reader.Read())
						{
							id = reader.GetInt32("FahrzeugRouteID");
							entfernung = reader.GetDecimal("fpEntfernung");
							aroute = reader.GetString("aRoute");

							vonOrt= reader.GetString("aVonOrt");
							vonPLZ= reader.GetString("aVonPLZ");
							vonStrasse= reader.GetString("aVonStrasse");

							nachOrt= reader.GetString("aNachOrt");
							nachPLZ= reader.GetString("aNachPLZ");
							nachStrasse= reader.GetString("aNachStrasse");
						}
					}

				}
			}
			catch(Exception exp)
			{
				VerweisManager.SendMessage(exp.Message);
			}
		}

		public void Save()
		{
			try
			{
                dbConn.BeginTransaction_OBSOLETE();
				
				// The new flag decides between insert and update. Both calls write the same eight
				// columns.
				if(isnew == true)
				{
					// The id returned by the insert replaces 0, so later updates and deletes
					// target the new row.
					id = dbConn.InsertValues_ID("fahrzeugroute",
						new Parameter("aNachOrt", NachOrt),
						new Parameter("aNachPLZ", NachPLZ),
						new Parameter("aRoute", aRoute),
						new Parameter("aVonOrt", VonOrt),
						new Parameter("aVonPLZ", VonPLZ),
						new Parameter("fpEntfernung", Entfernung),
						new Parameter("aVonStrasse", VonStrasse),
						new Parameter("aNachStrasse", NachStrasse));
				}
				else
				{
					dbConn.UpdateValues("fahrzeugroute", "FahrzeugRouteID =" + ID.ToString(),
						new Parameter("aNachOrt", NachOrt),
						new Parameter("aNachPLZ", NachPLZ),
						new Parameter("aRoute", aRoute),
						new Parameter("aVonOrt", VonOrt),
						new Parameter("aVonPLZ", VonPLZ),
						new Parameter("fpEntfernung", Entfernung),
						new Parameter("aVonStrasse", VonStrasse),
						new Parameter("aNachStrasse", NachStrasse));
				}
					
				// The flags are cleared only after the commit succeeds. After a failure IsNew
				// stays true, and the next Save inserts again.
				dbConn.Commit_OBSOLETE();
				modified = false;
				isnew = false;
			}
			catch(Exception exp)
			{
				dbConn.Rollback_OBSOLETE();
				VerweisManager.SendMessage(exp.Message);
			}
		}

		/// <summary>
		/// Lets callers force a Discard reload or mark the record changed without setting a
		/// property.
		/// </summary>
		public void SetModified()
		{
			modified=true;
		}
		#endregion
		#region Statische Methoden

		/// <summary>
		/// This static method uses DbConnection.Current rather than a user's connection. It returns
		/// true when at least one route row has exactly this name, so an empty list or a count of 0
		/// gives false.
		/// </summary>
		public static bool RouteVorhanden(string Name)
		{
			bool vorhanden=false;
			// A null name is sent as an empty string, so it counts routes whose name is empty.
			var list = DbConnection.Current.getSingleColumn_Int32("SELECT COUNT(*) FROM fahrzeugroute WHERE aRoute = @aRoute", new Parameter("aRoute", Name ?? ""));
			if (list != null && list.Count > 0)
				if (System.Convert.ToInt32(list[0]) > 0)
					vorhanden = true;

            return vorhanden;
		}
		#endregion
	}

	/// <summary>
	/// Plain holder for a driver's id and name, with no database access; new instances start with
	/// IsPersonal true, id 0 and an empty name.
	/// </summary>
	public class Fahrerdaten
	{
		private bool isPersonal;
		private int iD;
		private string name;

		public Fahrerdaten()
		{
			name ="";
			isPersonal = true;
			iD = 0;
		}

		public bool IsPersonal
		{
			get{return isPersonal;}
			set{isPersonal = value;}
		}

		public int ID
		{
			get{return iD;}
			set{iD = value;}
		}

		public string Name
		{
			get{return name;}
			set{name = value;}
		}
	}
}
