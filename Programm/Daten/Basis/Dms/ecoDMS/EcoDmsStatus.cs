/*
 * Represents one row of ecodmsStati, holding an ID, a name and the Standard flag.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDmsStatus : IDatensatz, IDatabaseRow
	{
		private bool isNew;

		private bool modified;

		private bool standard;

		private int id;

		private string bezeichnung;

		/// <summary>
		/// Captured from DbConnection.Current when the object is created.
		/// </summary>
		private DbConnection dbConn = DbConnection.Current;

		public bool IsNew
		{
			get
			{
				return this.isNew;
			}
		}

		public bool Modified
		{
			get
			{
				return this.modified;
			}
		}

		public bool Standard
		{
			get
			{
				return this.standard;
			}
			set
			{
				this.standard = value;
			}
		}

		public int ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string Bezeichnung
		{
			get
			{
				return this.bezeichnung;
			}
			set
			{
				this.bezeichnung = value;
			}
		}

		public EcoDmsStatus()
		{
		}

		public void Delete()
		{
			// Deletes the row matching the current ID.
			this.dbConn.DeleteRow("ecodmsStati", "dokStatusID =" + this.ID.ToString());
		}

		public void Discard()
		{
		}

		/// <summary>
		/// Always inserts a new row, using the preset ID as dokStatusID.
		/// </summary>
		public void Save()
		{
			this.dbConn.InsertValues("ecodmsStati", new Parameter("dokStatusID", this.ID), new Parameter("aBezeichnung", this.bezeichnung), new Parameter("bStandard", this.Standard));
		}

		public void SetModified()
		{
		}
	}
}
