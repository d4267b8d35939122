/*
 * Represents a transport service record with contact fields, an address, an optional transport
 * software and its transport types, built on a lockable record base class. Loading fills the
 * fields from a data reader and creates the address and software from their stored IDs. It then
 * queries the related transport type IDs and constructs each one. Saving sends field parameters
 * for the main row, then saves each transport type, its multilingual text and the address. A
 * static lookup finds a service by its match code.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Änderungsverfolgung;
using Fenvito.Dal.Schema;

namespace Logistik.Transportdienste;

public class Transportdienst : LockableDatensatz
{
	private TransportSoftware tranportSoftware;

	private Anschrift anschrift;

	private List<Transportart> transportarten = new List<Transportart>();

	/// <summary>
	/// LoadFieldsRaw uses these column definitions to look up column names.
	/// </summary>
	private TransportdiensteTable table = Tables.Transportdienste;

	/// <summary>
	/// New records start with a translated default label, and the other text fields start as empty
	/// strings rather than null.
	/// </summary>
	private string bezeichnung = Sprachtools.Translate("Neuer Transportdienst");

	private string email = "";

	private string fax = "";

	private string faxvorw = "";

	private string homepage = "";

	private string matchcode = "";

	private string notizen = "";

	private string postTrack = "";

	private string präTrack = "";

	private string tel = "";

	private string vorw = "";

	public override TableDefinition TableDefinition { get; } = new TableDefinition(Tables.Transportdienste, Sprachtools.Translate("Transportdienst"));

	public Anschrift Anschrift => anschrift;

	public List<Transportart> Transportarten => transportarten;

    public TransportSoftware TransportSoftware
	{
		get
		{
			return tranportSoftware;
		}
		set
		{
			tranportSoftware = value;
		}
	}

	public int TransportDienstID
	{
		get
		{
			return base.ID;
		}
	}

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

	public string Email
	{
		get
		{
			return email;
		}
		set
		{
			email = value;
		}
	}

	public string Fax
	{
		get
		{
			return fax;
		}
		set
		{
			fax = value;
		}
	}

	public string FaxVorw
	{
		get
		{
			return faxvorw;
		}
		set
		{
			faxvorw = value;
		}
	}

	public string Hompage
	{
		get
		{
			return homepage;
		}
		set
		{
			homepage = value;
		}
	}

	public string MatchCode
	{
		get
		{
			return matchcode;
		}
		set
		{
			matchcode = value;
		}
	}

	public string Notizen
	{
		get
		{
			return notizen;
		}
		set
		{
			notizen = value;
		}
	}

	public string PräTrack
	{
		get
		{
			return präTrack;
		}
		set
		{
			präTrack = value;
		}
	}

	public string PostTrack
	{
		get
		{
			return postTrack;
		}
		set
		{
			postTrack = value;
		}
	}
	public string Tel
	{
		get
		{
			return tel;
		}
		set
		{
			tel = value;
		}
	}

	public string Vorw
	{
		get
		{
			return vorw;
		}
		set
		{
			vorw = value;
		}
	}

	/// <summary>
	/// A new service gets a fresh address object and one Transportart built against this instance;
	/// this line does not store the returned object.
	/// </summary>
	public Transportdienst()
	{
		anschrift = new Anschrift(true);
		new Transportart(this);
	}

	public Transportdienst(int TransportdienstID)
		: base(TransportdienstID)
	{
	}

	protected override Parameter[] GetSaveParameter()
	{
		// Without software, the software ID is saved as null and the two tracking fields are left
		// out of the parameters. For example, a PräTrack value set on such a record is not
		// written.
		if (TransportSoftware == null)
		{
			return new Parameter[11]
			{
				new Parameter("aBezeichnung", Bezeichnung),
				new Parameter("aNotizen", Notizen),
				new Parameter("aHomepage", Hompage),
				new Parameter("aMatchCode", MatchCode),
				new Parameter("aVorw", Vorw),
				new Parameter("aTel", Tel),
				new Parameter("aEmail", Email),
				new Parameter("aFaxVorw", FaxVorw),
				new Parameter("aFax", Fax),
				new Parameter("glanschriftID", Anschrift.ID),
				new Parameter("TransportSoftwareID", null)
			};
		}
		// With software set, its ID is saved along with the pre and post tracking fields, making
		// 13 parameters in all.
		return new Parameter[13]
		{
			new Parameter("aBezeichnung", Bezeichnung),
			new Parameter("aNotizen", Notizen),
			new Parameter("aHomepage", Hompage),
			new Parameter("aMatchCode", MatchCode),
			new Parameter("aVorw", Vorw),
			new Parameter("aTel", Tel),
			new Parameter("aEmail", Email),
			new Parameter("aFaxVorw", FaxVorw),
			new Parameter("aFax", Fax),
			new Parameter("glanschriftID", Anschrift.ID),
			new Parameter("aPreTrack", PräTrack),
			new Parameter("aPostTrack", PostTrack),
			new Parameter("TransportSoftwareID", tranportSoftware.ID)
		};
	}

	protected override void LoadFieldsRaw(IDataReaderEx RD)
	{
		Bezeichnung = RD.GetString(table.aBezeichnung.ColumnName);
		Notizen = RD.GetString(table.aNotizen.ColumnName);
		Hompage = RD.GetString(table.aHomepage.ColumnName);
		MatchCode = RD.GetString(table.aMatchcode.ColumnName);
		Vorw = RD.GetString(table.aVorw.ColumnName);
		Tel = RD.GetString(table.aTel.ColumnName);
		Email = RD.GetString(table.aEmail.ColumnName);
		FaxVorw = RD.GetString(table.aFaxVorw.ColumnName);
		Fax = RD.GetString(table.aFax.ColumnName);
		PräTrack = RD.GetString("aPreTrack");
		PostTrack = RD.GetString("aPostTrack");
		
        // A null software column leaves tranportSoftware as it was instead of loading a record.
        if(!RD.IsDBNull("TransportSoftwareID"))
            tranportSoftware = new TransportSoftware(RD.GetInt32("TransportSoftwareID"));
		
        anschrift = new Anschrift(RD.GetInt32(table.GlAnschriftID.ColumnName));
		// Each returned ID is parsed and used to construct a Transportart tied to this service. A
		// value that is not an integer makes int.Parse throw.
		var singleColumn = dbConn.getSingleColumn("select glTransportartenID from transportarten where gltransportdienstID=" + base.ID);
		foreach (string item in singleColumn)
		{
			new Transportart(this, int.Parse(item));
		}
	}

	protected override void SavePost(bool OnlyIfModified)
	{
		// For each transport type, the multilingual text is saved before the type itself, and the
		// address is saved after all types.
		foreach (Transportart transportart in Transportarten)
		{
			transportart.MehrsprachenText.Save();
			transportart.Save();
		}
		Anschrift.Save();
	}

	public static Transportdienst LadenFromMatchcode(User User, string Matchcode)
	{
		string a = User.Datenbankverbindung.gettext("SELECT glTransportdienstID FROM transportdienste WHERE aMatchcode=@Matchcode", new Parameter("Matchcode", Matchcode));
		// No match yields null; otherwise the found ID loads the service through the ID
		// constructor.
		if (a == null)
		{
			return null;
		}
		return new Transportdienst(int.Parse(a));
	}
}
