using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;

namespace Logistik.Transportdienste;

/// <summary>
/// Eine Transportart eines Transportdienstes (Tabelle transportarten) mit Bezeichnung und mehrsprachigem Text.
/// Sie trägt sich selbst in die Transportarten ihres Transportdienstes ein; gespeichert wird sie von dessen SavePost.
/// </summary>
public class Transportart : IDatensatz, IDatabaseRow
{
	private readonly Transportdienst transportdienst;

	private MehrsprachenText mehrsprachenText;

	private string bezeichnung = Sprachtools.Translate("Neue Transportart");

	private int id;

	private bool isnew;

	private bool modified;

	private bool deleted;

	public Transportart(Transportdienst Transportdienst)
	{
		transportdienst = Transportdienst;
		mehrsprachenText = new MehrsprachenText(true);
		isnew = true;
		transportdienst.Transportarten.Add(this);
	}

	/// <summary>
	/// Lädt die Transportart; wirft, wenn es sie nicht gibt.
	/// </summary>
	public Transportart(Transportdienst Transportdienst, int TransportartID)
	{
		transportdienst = Transportdienst;
		System.Collections.IList row = DbConnection.Current.getSingleRow("SELECT aBezeichnung,TexteID FROM transportarten WHERE glTransportartenID=@ID", new Parameter("ID", TransportartID));
		if (row == null)
			throw new System.ApplicationException(Sprachtools.Translate("Der Datensatz (ID={0}) konnte nicht gefunden werden.", TransportartID));
		id = TransportartID;
		bezeichnung = row[0].ToString();
		// getSingleRow liefert NULL als "": ohne TexteID gibt es einen neuen mehrsprachigen Text.
		mehrsprachenText = row[1].ToString() == "" ? new MehrsprachenText(true) : new MehrsprachenText(System.Convert.ToInt32(row[1]));
		transportdienst.Transportarten.Add(this);
	}

	public Transportdienst Transportdienst => transportdienst;

	public MehrsprachenText MehrsprachenText => mehrsprachenText;

	public int ID => id;

	public bool IsNew => isnew;

	public bool Modified => modified;

	public bool Deleted => deleted;

	public string Bezeichnung
	{
		get => bezeichnung;
		set
		{
			bezeichnung = value;
			modified = true;
		}
	}

	/// <summary>
	/// Lädt die Transportart mit ihrem Transportdienst; null, wenn es sie nicht (mehr) gibt.
	/// </summary>
	public static Transportart GetByID(int TransportartID)
	{
		object dienstID = DbConnection.Current.getScalar("SELECT glTransportdienstID FROM transportarten WHERE glTransportartenID=@ID", new Parameter("ID", TransportartID));
		if (dienstID == null)
			return null;
		Transportdienst dienst = new Transportdienst(System.Convert.ToInt32(dienstID));
		return dienst.Transportarten.Find(t => t.ID == TransportartID);
	}

	/// <summary>
	/// Ob es die Transportart (noch) gibt, z. B. nachdem das Speichern eines Verweises auf sie an einem Constraint scheiterte.
	/// </summary>
	public static bool ConfirmInDB(int ID)
	{
		return DbConnection.Current.getScalar("SELECT glTransportartenID FROM transportarten WHERE glTransportartenID=@ID", new Parameter("ID", ID)) != null;
	}

	public void Save()
	{
		Parameter[] para =
		{
			new Parameter("glTransportdienstID", transportdienst.ID),
			new Parameter("aBezeichnung", bezeichnung),
			new Parameter("TexteID", mehrsprachenText.ID)
		};
		if (isnew)
		{
			id = DbConnection.Current.InsertValues_ID("transportarten", para);
			isnew = false;
		}
		else
			DbConnection.Current.nonquery("UPDATE transportarten SET glTransportdienstID=@glTransportdienstID, aBezeichnung=@aBezeichnung, TexteID=@TexteID WHERE glTransportartenID=@ID",
				para[0], para[1], para[2], new Parameter("ID", id));
		modified = false;
	}

	public void Discard()
	{
		modified = false;
	}

	public void Delete()
	{
		if (!isnew)
			DbConnection.Current.nonquery("DELETE FROM transportarten WHERE glTransportartenID=@ID", new Parameter("ID", id));
		transportdienst.Transportarten.Remove(this);
		deleted = true;
	}

	public void SetModified()
	{
		modified = true;
	}

	public override string ToString()
	{
		return bezeichnung;
	}
}
