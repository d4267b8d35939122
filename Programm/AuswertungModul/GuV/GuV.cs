/*
 * Holds one record of a name and an amount for the guv table, plus a period and a date range for
 * the diagrammauswahl table. Creating an instance empties both tables. Save then inserts the
 * amount and name, and SaveGrafik inserts the period selection. Delete works through the child
 * records in GuVPositionenList before removing this record's own row by GuVID. The deleted, isNew
 * and modified flags track the record's edit state.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace AuswertungModul.GuV
{
	public class GuV : IDatensatz, IDatabaseRow
	{
		private DbConnection dbConn;
		private User user;
		private bool deleted;
		private bool isNew;
		private bool modified;
		public decimal Betrag;
		public int GuVID;
		public int GuVPositionID;
		public int Jahr;
		public int Periode;
		public int PeriodeID;
		public string Bezeichnung;
		public string dateBeginn;
		public string dateEnde;
		public List<GuV> GuVPositionenList = new List<GuV>();

		public GuV(User User)
		{
			this.user = User;
			this.dbConn = user.Datenbankverbindung;
			this.isNew = true;
			this.modified = true;
			// Every construction wipes both tables. Rows that earlier instances wrote through Save
			// or SaveGrafik are gone as soon as another GuV is created.
			dbConn.nonquery("DELETE FROM guv");
			dbConn.nonquery("DELETE FROM diagrammauswahl");
		}

		public bool Deleted { get { return this.deleted; } set { this.deleted = value; } }
		public bool IsNew { get { return this.isNew; } set { this.isNew = value; } }
		public bool Modified { get { return this.modified; } set { this.modified = value; } }
		public int ID { get { return this.GuVID; } }

		/// <summary>
		/// Children are deleted first, recursively through their own lists. On
		/// ApplicationException, deleted is set back to false, but rows removed before the
		/// exception are not restored here.
		/// </summary>
		public void Delete()
		{
			try
			{
				foreach (GuV g in GuVPositionenList)
				{
					g.Delete();
				}
				dbConn.nonquery("DELETE FROM guv WHERE GuVID=" + this.ID);
				this.deleted = true;
			}
			catch (ApplicationException)
			{
				this.deleted = false;
			}
		}

		public void Discard()
		{
			// Only a record still marked new has its row deleted on discard. isNew is cleared
			// before Delete runs.
			if (this.isNew)
			{
				this.isNew = false;
				this.Delete();
			}
			this.modified = false;
		}

		public void Save()
		{
			// Only Betrag and Bezeichnung go into the insert. GuVID, the period fields and the
			// child list are not written.
			this.dbConn.InsertValues("guv",
				new Parameter("fpBetrag", this.Betrag),
				new Parameter("aBezeichnung", this.Bezeichnung)
				);
		}

		public void SaveGrafik()
		{
			this.dbConn.InsertValues("diagrammauswahl",
				new Parameter("PeriodeID", this.PeriodeID),
				new Parameter("dateBeginn", this.dateBeginn),
				new Parameter("dateEnde", this.dateEnde)
			);
		}
		

		public void SetModified()
		{
			this.modified = true;
		}
	}
}
