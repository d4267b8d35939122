/*
 * Loads one transport software record by its ID from the TransportSoftware table and exposes its
 * program path, import directory, label and table name as settable properties. The constructor
 * takes the current connection and user, then reads the row once. Nothing here writes changes back
 * to the database.
 */
using System.Data;
using System.Data.SqlClient;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Logistik.Transportdienste;

public class TransportSoftware
{
	private DbConnection dbConn;

	private User user;

	private int softwareId;

	private string bezeichnung;

	private string importVerzeichnis;

	private string programmPfad;

	private string tableName;

	public int ID => softwareId;

	public string Bezeichnung
	{
		get
		{
			return bezeichnung;
		}
		set
		{
			bezeichnung = value;
		}
	}

	public string ImportVerzeichnis
	{
		get
		{
			return importVerzeichnis;
		}
		set
		{
			importVerzeichnis = value;
		}
	}

	public string ProgrammPfad
	{
		get
		{
			return programmPfad;
		}
		set
		{
			programmPfad = value;
		}
	}

	public string TableName
	{
		get
		{
			return tableName;
		}
		set
		{
			tableName = value;
		}
	}

	private void Load(int ID)
	{
		ZephirDataTable fenvitoDataTable = new ZephirDataTable(dbConn, "TransportSoftware", "select * from TransportSoftware where TransportSoftwareId = " + ID, null, new string[] { "TransportSoftwareId" });
		// With no matching row, every field keeps its default, so ID stays 0 and the strings stay
		// null.
		if (fenvitoDataTable.RowCount != 0)
		{
			programmPfad = fenvitoDataTable.GetString("aProgrammPfad");
			importVerzeichnis = fenvitoDataTable.GetString("aImportVerzeichnis");
			bezeichnung = fenvitoDataTable.GetString("aBezeichnung");
			softwareId = fenvitoDataTable.GetInt32("TransportSoftwareID");
			tableName = fenvitoDataTable.GetString("aTableName");
		}
	}

	public TransportSoftware(int ID)
	{
		user = User.Current;
		// dbConn must be set before Load runs, because Load queries through it.
		dbConn = DbConnection.Current;
		Load(ID);
	}

	public override string ToString()
	{
		// An unloaded or unnamed record displays as an empty string rather than null.
		if (bezeichnung == null)
		{
			return "";
		}
		return bezeichnung;
	}
}
