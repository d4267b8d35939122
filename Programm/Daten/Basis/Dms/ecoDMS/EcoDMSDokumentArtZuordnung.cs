/*
 * Represents one row of ecodmsdokartenzuordnung, linking a document type to a DMS folder and a
 * receipt type. Rows come from EcoDMSDokumentArtZuordnungen or are created with IstNeu set; Save
 * then inserts once and updates afterwards, each inside a transaction that is rolled back and
 * rethrown on failure. The folder object is loaded lazily from the stored folder ID.
 */
using System;


using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;


namespace Daten.Basis.Dms.ecoDMS
{
	public class EcoDMSDokumentArtZuordnung : IDatensatz, IDatabaseRow
	{
		private EcoDmsDokumentArt dokumentart;
		private BelegTyp belegtyp;
		private DmsOrdnerEnum dmsOrdner;
		/// <summary>
		/// Taken when the instance is created, so Save and Delete use the connection current at
		/// that moment.
		/// </summary>
		private DbConnection dbConn = DbConnection.Current;
		private bool isNew = false;
		private bool modified = false;
		private int dokPfadID;
		private string belegtypbez = "";
		private int id;

		/// <summary>
		/// Rows with this folder ID are left out when EcoDMSDokumentArtZuordnungen loads mappings.
		/// </summary>
		public static int VertragVerkaufID = 18;


		public EcoDMSDokumentArtZuordnung(bool IstNeu = false)
		{
			isNew = IstNeu;
		}

		public EcoDmsDokumentArt Dokumentart
		{
			get { return dokumentart; }
			set { dokumentart = value; }
		}

		/// <summary>
		/// Loads the folder from dokPfadID on first read and keeps it; setting a folder also copies
		/// its ID into dokPfadID, so assigning null throws.
		/// </summary>
		public DmsOrdnerEnum DmsOrdner
		{
			get
			{
				if (dmsOrdner == null)
				{
					dmsOrdner = DmsOrdnerEnum.LadeDmsOrdner(dokPfadID);
				}
				return dmsOrdner;
			}
			set
			{
				dmsOrdner = value;
				dokPfadID = dmsOrdner.ID;
			}
		}

		public int DokPfadID
		{
			get { return dokPfadID; }
			set { dokPfadID = value; }
		}

		public BelegTyp Belegtyp
		{
			get { return belegtyp; }
			set { belegtyp = value; }
		}

		public bool IsNew => isNew;

		public bool Modified => modified;

		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		public string Belegtypbez
		{
			get { return belegtypbez; }
			set { belegtypbez = value; }
		}

		public void Delete()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("ecodmsdokartenzuordnung", "dokZuoID = " + ID);
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		public void Discard()
		{ }

		/// <summary>
		/// Dokumentart must be set before saving, since its ID is written in both branches.
		/// </summary>
		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// New rows store every column. Existing rows update every column as well, so changes
				// to the folder or receipt kind are persisted.
				if (isNew)
				{
					id = dbConn.InsertValues("ecodmsdokartenzuordnung",
					new Parameter("dokArtID", dokumentart.ID),
					new Parameter("dokPfadID", dokPfadID),
					new Parameter("BelegTyp", DbConnection.NullsafeInt(belegtyp == 0 ? 0 : (int)belegtyp)),
					new Parameter("aBelegTypBez", DbConnection.NullsafeString(belegtypbez))
					);
					// The insert has assigned the new ID, so later calls to Save update this row
					// instead of inserting again.
					isNew = false;
				}
				else
				{
					dbConn.UpdateValues("ecodmsdokartenzuordnung", "dokZuoID = " + ID,
					new Parameter("dokArtID", dokumentart.ID),
					new Parameter("dokPfadID", dokPfadID),
					new Parameter("BelegTyp", DbConnection.NullsafeInt(belegtyp == 0 ? 0 : (int)belegtyp)),
					new Parameter("aBelegTypBez", DbConnection.NullsafeString(belegtypbez))
					);
				}

				modified = false;
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		public void SetModified()
		{
			modified = true;
		}
	}
}
