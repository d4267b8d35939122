/*
 * Holds one yearly cost plan of a project: planned material and personnel costs for one year,
 * mapped to one row of projektPlanung. The constructors either create a new row for the current
 * year, copy an existing plan into a new row, or load the row for a given project and year,
 * creating it if it is absent. Cost changes through the properties are written to the project
 * history and reach the database only when Save is called. Delete removes the row by its ID.
 */
using System;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace ProjektModul
{
	/// <summary>
	/// Zusammenfassende Beschreibung für ProjektPlanung.
	/// </summary>
	public class ProjektPlanung
	{
		Projekt projekt;
		WindowsControlLibrary.Benutzerverwaltung.User user;
		DbConnection dbConn;
		decimal materialkosten;
		decimal personalkosten;
		int jahr;
		int planungsID;


		//Constructoren für ProjektPlanung 
		public ProjektPlanung(Projekt Projekt)
		{
			//-----------Neue Planung erzeugen - mit dem aktuellen Jahr 
			projekt = Projekt;
			// A new plan always starts with the current calendar year and zero costs.
			jahr = DateTime.Now.Year;

			user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			dbConn = DbConnection.Current;

			try
			{
				// Fetching the next ID and inserting the row happen in one transaction, so a
				// failure rolls both back and the original exception is rethrown.
				dbConn.BeginTransaction_OBSOLETE();

				planungsID = dbConn.NextAvailableID("projektPlanung", "projektPlanungID");

				dbConn.InsertValues("projektPlanung", new Parameter("projektPlanungID",planungsID),
					new Parameter("jahr",jahr),new Parameter("projektID",projekt.ID));

				dbConn.Commit_OBSOLETE();
			}
			catch(Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		public ProjektPlanung(ProjektPlanung Planung)
		{
			//-----------Duplizieren-----------
			user = Planung.user;
			dbConn = Planung.dbConn;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// The copy gets its own new ID. Only projektID and the ID are inserted. Year and
				// costs are copied into memory and are stored only by a later Save.
				planungsID = dbConn.NextAvailableID("projektPlanung", "projektPlanungID");

				dbConn.InsertValues("projektPlanung", new Parameter("projektID",Planung.projekt.ID),
                    new Parameter("projektPlanungID", planungsID));

				projekt = Planung.projekt;
				jahr = Planung.jahr;
				materialkosten = Planung.materialkosten;
				personalkosten = Planung.personalkosten;

				dbConn.Commit_OBSOLETE();
			}
			catch(Exception e)
			{
				dbConn.Rollback_OBSOLETE();
				// Only the message is kept; the original exception is replaced by an
				// ApplicationException.
				throw new ApplicationException(e.Message);
			}
		}

		public ProjektPlanung(Projekt Projekt, int Jahr)
		{
			//------------bestimmte Planungsdaten laden--------
			projekt = Projekt;
			jahr = Jahr;

			user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			dbConn = DbConnection.Current;

			try
			{
				string sql="SELECT * FROM projektplanung WHERE projektID = "+projekt.ID.ToString()+" AND Jahr = "+jahr.ToString();
				using (IDataReaderEx reader = dbConn.getResultReaderEx(sql))
				{

					// No row exists for this project and year. The first constructor inserts a row
					// for the current year, its ID is taken over, the requested year is set, and
					// Save writes that year with zero costs to the new row.
					if (!reader.Read())
					{
						//Planung nicht gefunden, also neu anlegen
						this.planungsID = new ProjektPlanung(projekt).planungsID;
						this.jahr = Jahr;

						this.Save();
					}
					else
					{
						//Planung gefunden
						planungsID = reader.GetInt32("projektplanungID");
						// Costs are read only when a row was found. A new plan keeps 0 for both.
						materialkosten = reader.GetDecimal("fpMaterialkosten");
						personalkosten = reader.GetDecimal("fpPersonalkosten");
					}
				}
			}
			catch(Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}
		//Eigenschaften
		public decimal Materialkosten
		{
			get
			{
				return this.materialkosten;
			}
			set
			{
				// The history entry is written before the field changes, so it receives the old
				// and the new value. Without a project, the value changes without any history
				// entry.
				if(projekt!=null)
					projekt.History.OnUpdateValue(Sprachtools.Translate("Materialkosten"),this.materialkosten, value);
				materialkosten=value;
			}
		}

		public decimal Personalkosten
		{
			get
			{
				return this.personalkosten;
			}
			set
			{
				if(projekt!=null)
					projekt.History.OnUpdateValue(Sprachtools.Translate("Personalkosten"),this.personalkosten, value);
				personalkosten=value;
			}
		}

		/// <summary>
		/// Read-only. The year is fixed at construction and written back on every Save.
		/// </summary>
		public int Planungsjahr
		{
			get
			{
				return this.jahr;
			}
		}

		//Projektplanung löschen
		public void Delete()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				dbConn.DeleteRow("ProjektPlanung", "ProjektPlanungID="+planungsID.ToString());

				dbConn.Commit_OBSOLETE();
			}
			catch(DatabaseLibrary.ZephirConstraintException e)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message);
			}
		}

		//Projektplanung speichern
		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// All four columns are written on each call, whether they changed or not.
				dbConn.UpdateValues("projektplanung", "projektplanungID = "+planungsID.ToString(), new Parameter("projektID", projekt.ID),
											  new Parameter("jahr", jahr), 
											  new Parameter("fpMaterialkosten", materialkosten), 
											  new Parameter("fpPersonalkosten", personalkosten));

				dbConn.Commit_OBSOLETE();
			}
			catch (Exception e)
			{
				// Failures are reported through VerweisManager and rolled back, but they are not
				// rethrown, so the caller sees no error.
				Daten.VerweisManager.SendException(e, null, Sprachtools.Translate("Speicherfehler"));
				dbConn.Rollback_OBSOLETE();
			}
		}
	}
}
