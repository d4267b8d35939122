/*
 * Models a packaging carrier that is linked to a parent article variant as a row of the
 * folgeartikel table, and maps document positions back to such links. A Gebindeträger is filled
 * from an open reader, by loading its row by key, or by copying another instance. Save writes it
 * back, inserting when new and updating by its id otherwise. The eVorschlagen column packs the
 * FolgeartikelAnwendung value and the KBS and LBS flags into one integer, which the loading
 * constructors unpack and Save packs again. FolgeartikelBelegzuordnung joins
 * folgeartikelbelegzuordnung with folgeartikel to find the carrier positions that belong to one
 * base position in the same document.
 */
namespace WaWi.Artikel.Gebindeverwaltung
{
using System;
using System.Collections.Generic;
using System.Data;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using static DatabaseLibrary.Base.DatensatzToolkit;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;

using WindowsControlLibrary.Globalization;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Base;

using FiBuModul.Base;

public class Gebindeträger : FolgeverarbeitungsObjekt
	{
	private Variante gebindeträgerArtikel;
	private DbConnection dbConn;
	private FolgeartikelAnwendung fbaa;
	private bool kbs;
	private bool lbs;
	private bool mengeFixiert;
	private bool skontierbar;
	private decimal einzelpreis;
	private int gebindeträgerartikelID;

	private WaWiBereich gültigkeitsBereich = WaWiBereich.EinkaufUndVerkauf;
	private bool listenpreis = true;
	private decimal menge = decimal.One;

	#region Objektmethoden und -eigenschaften

	/// <summary>
	/// Copies through the properties, so the carrier may be loaded lazily. When Listenpreis is set,
	/// the copy stores the carrier's current list price as its Einzelpreis rather than the source's
	/// raw field.
	/// </summary>
	public Gebindeträger(Gebindeträger GT) : base(GT)
	{ 
	gebindeträgerArtikel = GT.GebindeträgerArtikel;
	fbaa = GT.FolgeartikelAnwendung;
	gültigkeitsBereich = GT.GültigkeitsBereich;
	dbConn = GT.DbConnection;

	kbs = GT.KBS;
	lbs = GT.LBS;
	listenpreis = GT.Listenpreis;
	mengeFixiert = GT.MengeFixiert;
	skontierbar = GT.Skontierbar;
	einzelpreis = GT.Einzelpreis;
	menge = GT.Menge;
	gebindeträgerartikelID = GT.GebindeträgerArtikel.GetNullSafeID();
	}

	public Gebindeträger(Variante Artikel): base(Artikel,FolgeverarbeitungsTyp.Gebindeträger)
	{
	}

	/// <summary>
	/// Reads the current row of a reader that the caller has already advanced with Read, and passes
	/// the row key FolgeArtikel to the base.
	/// </summary>
	public Gebindeträger(Variante Artikel, IDataReaderEx RD) : base(Artikel, FolgeverarbeitungsTyp.Gebindeträger, RD.GetInt32("FolgeArtikel"))
		{
		int eVorschlagen = RD.GetInt32("eVorschlagen");
		listenpreis = RD.GetBoolean("bListenpreis");
		skontierbar = RD.GetBoolean("bSkontierbar");
		mengeFixiert = RD.GetBoolean("bMengeFixiert");
		gültigkeitsBereich = WaWiBereich.GetByID(RD.GetInt32("eWaWiBereich"));
		// The low two bits of eVorschlagen give the FolgeartikelAnwendung, 4 sets KBS and 8 sets
		// LBS. For example, 13 = 8 + 4 + 1 yields value 1 with both flags true.
		try
			{ fbaa = (FolgeartikelAnwendung)(eVorschlagen % 4); }
		catch
			{ }
		kbs = (eVorschlagen & 4) == 4;
		lbs = (eVorschlagen & 8) == 8;
		menge = RD.GetDecimal("fpMenge");
		einzelpreis = RD.GetDecimal("fpEinzelpreis");
		gebindeträgerartikelID = RD.GetInt32("FolgeArtikelID");
		}

	/// <summary>
	/// Loads the row by its key with its own query. If no row matches, every field keeps its
	/// default and ID stays unset.
	/// </summary>
	public Gebindeträger(int GebindeträgerID, Variante ElterArtikel)
		{
		dbConn = DbConnection.Current;
		using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT * FROM folgeartikel WHERE FolgeArtikel=" + GebindeträgerID.ToString()))
			{
			if (RD.Read())
				{
				int eVorschlagen = RD.GetInt32("eVorschlagen");
				gebindeträgerartikelID = RD.GetInt32("FolgeArtikelID");
				listenpreis = RD.GetBoolean("bListenpreis");
				skontierbar = RD.GetBoolean("bSkontierbar");
				mengeFixiert = RD.GetBoolean("bMengeFixiert");
				gültigkeitsBereich = WaWiBereich.GetByID(RD.GetInt32("eWaWiBereich"));
				try
					{ fbaa = (FolgeartikelAnwendung)(eVorschlagen % 4); }
				catch
					{ }
				kbs = (eVorschlagen & 4) == 4;
				lbs = (eVorschlagen & 8) == 8;
				menge = RD.GetDecimal("fpMenge");
				einzelpreis = RD.GetDecimal("fpEinzelpreis");
				// A null ElterArtikel makes the parent load from the row's ArtikelID, so callers
				// that already hold the parent can avoid a second load.
				if(ElterArtikel == null)
					{
					this.ElterArtikel = Variante.Load(RD.GetInt32("ArtikelID"));
					}
				else
					{
					this.ElterArtikel = ElterArtikel;
					}
				this.ID = GebindeträgerID;
				this.FolgeverarbeitungsTyp = FolgeverarbeitungsTyp.Gebindeträger;
				}
			}
		}

	public DbConnection DbConnection { get { return dbConn; } }

	public Variante GebindeträgerArtikel
		{
		get
			{
			// Loads the carrier variant on first access, and only when a valid ID is known. After
			// that, the cached object is returned.
			if (gebindeträgerartikelID.IsValidID() && gebindeträgerArtikel == null)
				{
				gebindeträgerArtikel = Variante.Load(gebindeträgerartikelID);
				}
			return gebindeträgerArtikel;
			}
		set
			{
			gebindeträgerArtikel = value;
			gebindeträgerartikelID = value.GetNullSafeID();
			}
		}
	public FolgeartikelAnwendung FolgeartikelAnwendung {get{return fbaa;}set{fbaa=value;}}
	public WaWiBereich GültigkeitsBereich { get { return gültigkeitsBereich; } set { gültigkeitsBereich = value; } }
	public override string Beschreibung
		{
		get
			{
			// For Menge 6 this gives "6", the translated " mal " and the carrier's Bezeichnung. It
			// can trigger the lazy carrier load.
			return Menge.ToString() + Sprachtools.Translate(" mal ") + GebindeträgerArtikel.Bezeichnung;
			}
		}
	public bool KBS {get{return kbs;}set{kbs=value;}}
	public bool LBS { get { return lbs; } set { lbs = value; } }
	public bool Listenpreis {get{return listenpreis;}  set {listenpreis=value;}}
	public bool MengeFixiert { get { return mengeFixiert; } set { mengeFixiert = value; } }
	public bool Skontierbar {get{return skontierbar;}set{skontierbar=value;}}
	public decimal Einzelpreis
		{
		get
			{
			// With Listenpreis set, the first entry of the carrier's price list replaces the
			// stored price. The setter's value therefore shows only when Listenpreis is off or no
			// carrier is known.
			if(Listenpreis && GebindeträgerArtikel != null)
				{
				return GebindeträgerArtikel.PreisListe[0];
				}
			return einzelpreis;
			}
		set { einzelpreis = value; }
		}
	public decimal Menge { get { return menge; } set { menge = value; } }

	public override void Delete()
		{
		// Removes the row by the current id and leaves the object itself unchanged.
		DbConnection.Current.DeleteRow("folgeartikel","FolgeArtikel="+id.ToString());
		}
	
	public override void Save()
		{
		// The parent supplies the row's ArtikelID, so saving without one is refused with an
		// exception.
		if(ElterArtikel == null)
			{
			throw new ZephirIllegalOperationException();
			}
		// fpEinzelpreis takes the getter's value, so with Listenpreis set the current list price
		// is stored. eVorschlagen is packed exactly as the constructors unpack it: fbaa plus 4 for
		// KBS plus 8 for LBS.
		Parameter[] P = new Parameter[]
			{
			new Parameter("eTyp", FolgeverarbeitungsTyp.Gebindeträger.ID),
			new Parameter("bListenpreis",Listenpreis),
			new Parameter("bSkontierbar",Skontierbar),
			new Parameter("bMengeFixiert",MengeFixiert),
			new Parameter("fpEinzelpreis", Einzelpreis),
			new Parameter("eWaWiBereich", GültigkeitsBereich),
			new Parameter("eVorschlagen",(int)fbaa+(kbs?4:0)+(lbs?8:0)),
			new Parameter("fpMenge",Menge),
			new Parameter("FolgeArtikelID",GebindeträgerArtikel),
			new Parameter("ArtikelID",ElterArtikel)
			};

		if(IsNew)
			{
			// The insert returns the new key, which becomes id, so a later Save updates this same
			// row instead of inserting again.
			id = DbConnection.Current.InsertValues_ID("folgeartikel", P);
			}
		else
			{
			DbConnection.Current.UpdateValues("folgeartikel","FolgeArtikel=" + id.ToString(),P);
			}
		}

	/// <summary>
	/// Resolves the parent by ID and the carrier by article number, then searches for a
	/// folgeartikel row that links both with the Gebindeträger type. A carrier that cannot be
	/// loaded surfaces as a record-not-found exception that includes the original error text.
	/// </summary>
	public static Gebindeträger Gebindeträgerladen(string Artikelnummer,int ArtikelID)
		{
		Gebindeträger result = null;

		Variante Artikel = Variante.Load(ArtikelID);
		Variante Gebindeträger = null;
		try
			{
			Gebindeträger = Variante.Load(Artikelnummer);
			}
		catch (Exception ex)
			{
			throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der von Ihnen gesuchte Gebindeträger existiert nicht.") + "\r\n" + ex);
			}
		if (Gebindeträger != null)
			{
			int FolgeverarbeitungsID =
				Convert.ToInt32(DbConnection.Current.gettext("SELECT FolgeArtikel FROM folgeartikel WHERE ArtikelID = " + Artikel.ID.ToString() +
					 " AND FolgeArtikelID = " + Gebindeträger.ID.ToString() + " AND eTyp = " + FolgeverarbeitungsTyp.Gebindeträger.ID.ToString()));
			// A lookup that gives no positive key leaves the result null, so callers must handle a
			// missing link.
			if (FolgeverarbeitungsID > 0)
				result = new Gebindeträger(FolgeverarbeitungsID, Artikel);
			}
		return result;
		}

	#endregion
	}

/// <summary>
/// Verknüpft Gebindeträger mit der ursprünglichen Basisartikelposition.
/// Erforderlich für Lagerbestandsermittlung
/// </summary>
public class FolgeartikelBelegzuordnung
	{
	WaWi.Belege.Base.BasisArtikelPosition belegposition;
	bool fix;
	bool listenpreis;
	decimal menge;
	int artikelID;
	int belegpositionID;


	/// <summary>
	/// Instances come only from GetGebindeträgerPositionen, which fills the fields directly.
	/// </summary>
	private FolgeartikelBelegzuordnung()
		{
		//Konstruktor ist privat
		}
	public WaWi.Belege.Base.BasisArtikelPosition Belegposition { get { return belegposition; } }
	public bool Fix { get { return fix; } }
	public bool Listenpreis { get { return listenpreis; } }
	public decimal Menge { get { return menge; } }
	public int ArtikelID { get { return artikelID; } }

	/// <summary>
	/// Collects the link rows for the given base position, restricted to eParam=1 when NurAktive is
	/// set, and keys them by FolgeartikelPosID. It then pairs each row with the matching position
	/// object of the same document.
	/// </summary>
	public static List<FolgeartikelBelegzuordnung> GetGebindeträgerPositionen(BasisArtikelPosition Basisartikelposition, bool NurAktive)
		{
		SortedList<int, FolgeartikelBelegzuordnung> idlist = new SortedList<int, FolgeartikelBelegzuordnung>();
		List<FolgeartikelBelegzuordnung> result = new List<FolgeartikelBelegzuordnung>();
		FolgeartikelBelegzuordnung FZO;

		using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx("SELECT DISTINCT z.FolgeartikelPosID,f.Folgeartikel,f.FolgeartikelID,f.fpMenge,f.bMengeFixiert,f.bListenpreis" +
			" FROM folgeartikelbelegzuordnung z" +
			" JOIN folgeartikel f ON f.Folgeartikel=z.FolgeartikelID" +
			" WHERE z.BestellposID=" + Basisartikelposition.ID.ToString() + (NurAktive ? " AND z.eParam=1" : "") + " ORDER BY f.folgeartikel"))
			{
			while (RD.Read())
				{
				FZO = new FolgeartikelBelegzuordnung();
				FZO.belegpositionID = RD.GetInt32("FolgeartikelposID");
				FZO.artikelID = RD.GetInt32("FolgeartikelID");
				FZO.menge = RD.GetDecimal("fpMenge");
				FZO.fix = RD.GetInt16("bMengeFixiert") == 1;
				FZO.listenpreis = RD.GetBoolean("bListenpreis");
				// SortedList.Add throws on a duplicate key, so a position ID that appears in two
				// distinct result rows aborts the load.
				idlist.Add(RD.GetInt32("FolgeartikelPosID"), FZO);
				}
			}

		// The result follows the document's position order rather than the query order. Link rows
		// whose position is not in the document, or is not a BasisArtikelPosition, are dropped.
		foreach (IArtikelPosition belegPosition in Basisartikelposition.Beleg.ArtikelPositionen)
			{
			if (belegPosition is BasisArtikelPosition)
				{
				if(idlist.TryGetValue(belegPosition.ID,out FZO))
					{
					FZO.belegposition = belegPosition as BasisArtikelPosition;
					result.Add(FZO);
					}
				}
			}
		return result;
		}

	/// <summary>
	/// Returns the FolgeartikelID of the first linked row, or 0 when the position has no link. With
	/// several links, the query sets no order, so the reader decides which one is returned.
	/// </summary>
	public static int LoadVariantenIDinGebindeträger(BasisArtikelPosition Pos)
		{
		using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx("SELECT DISTINCT f.FolgeartikelID" +
			" FROM folgeartikelbelegzuordnung z" +
			" JOIN folgeartikel f ON f.Folgeartikel=z.FolgeartikelID" +
			" WHERE z.BestellposID=" + Pos.ID.ToString()))
			{
			if (RD.Read())
				return RD.GetInt32("FolgeartikelID");
			}
		return 0;
		}
	}
}
