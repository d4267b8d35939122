/*
 * Holds one row of ecodmsdokumentarten with its ID, name and standard flag, using the connection
 * current at construction.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;

namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDmsDokumentArt : IDatensatz, IDatabaseRow
	{

		public EcoDmsDokumentArt()
		{
		}

		private DbConnection dbConn = DbConnection.Current;

		public bool IsNew => isNew;

		public bool Modified => modified;

		public bool Standard
		{
			get { return standard; }
			set { standard = value; }
		}
		private bool isNew = false;
		private bool modified = false;

		private bool standard;


		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		public string Bezeichnung
		{
			get { return bezeichnung; }
			set { bezeichnung = value; }
		}

		/// <summary>
		/// Deletes by ID and opens no transaction itself.
		/// </summary>
		public void Delete()
		{
			dbConn.DeleteRow("ecodmsdokumentarten", "dokArtID =" + ID);
		}

		public void Discard()
		{ }

		/// <summary>
		/// Always inserts a new row with only the name and takes the returned ID; the standard flag
		/// is not written and no update branch exists.
		/// </summary>
		public void Save()
		{
			ID = dbConn.InsertValues_ID("ecodmsdokumentarten",
				new Parameter("aBezeichnung", bezeichnung));
		}

		public void SetModified()
		{ }

		private int id;
		private string bezeichnung;
	}
}
