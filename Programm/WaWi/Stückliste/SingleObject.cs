using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Serials;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Misc;

namespace WaWi.Stückliste
{
	/// <summary>
	/// Ein Einzelobjekt (Serien-, Chargen- oder Zeichnungsnummer mit Menge) einer Stücklistenposition, gespeichert in
	/// stklst_posobj. Bemerkungen, MHD, Towerauslagerung und Verkaufskonsignationskunde hat die Tabelle nicht: sie gelten
	/// nur, solange das Objekt lebt (etwa beim Übernehmen in eine Lagerbewegung).
	/// </summary>
	public class SingleObject : ILagerObjektEx
	{
		private readonly SingleObjects parent;

		private Lieferant lieferant;

		private Lieferant hersteller;

		private Geschäftspartner.Geschäftspartner geschäftspartner;

		private Kunde verkaufskonsignationskunde;

		private int lieferantID;

		private int herstellerID;

		/// <summary>
		/// Neues, noch nicht gespeichertes Objekt der Position.
		/// </summary>
		internal SingleObject(SingleObjects Parent)
		{
			parent = Parent;
			Serial = "";
			Charge = "";
			Zeichnungsnummer = "";
			Version = "";
			Bezeichnung = "";
			Bemerkungen = "";
		}

		/// <summary>
		/// Objekt aus einer Zeile von stklst_posobj.
		/// </summary>
		internal SingleObject(SingleObjects Parent, ZephirDataRow Row)
		{
			parent = Parent;
			ObjID = Row.GetInt32("ObjID");
			Serial = Row.GetNullsafeString("aSerial");
			Charge = Row.GetNullsafeString("aCharge");
			Zeichnungsnummer = Row.GetNullsafeString("aZeichnungsnummer");
			Version = Row.GetNullsafeString("aVersion");
			Bezeichnung = Row.GetNullsafeString("aBezeichnung");
			Menge = Row.GetNullsafeDecimal("fpMenge");
			EKP = Row.GetNullsafeDecimal("fpEKP");
			LagerplatzID = Row.GetNullsafeInt("LagerplatzID");
			EinkaufsDatum = Row.GetZephirDate("dateEinkauf");
			HerstellungsDatum = Row.GetZephirDate("dateHerstellung");
			VerfallsDatum = Row.GetZephirDate("dateVerfall");
			herstellerID = Row.GetNullsafeInt("HerstellerID");
			lieferantID = Row.GetNullsafeInt("LieferantID");
			EKFaktorID = Row.GetNullsafeInt("EKFaktorID");
			EtikettenProCharge = Row.GetNullsafeInt("EtikettenProCharge");
		}

		/// <summary>
		/// ID in stklst_posobj; 0, solange das Objekt nicht gespeichert ist.
		/// </summary>
		public int ObjID { get; private set; }

		/// <summary>
		/// Die Objekte der Position, zu der dieses gehört.
		/// </summary>
		public SingleObjects Parent => parent;

		public int EKFaktorID { get; set; }

		/// <summary>
		/// Artikel des Objekts; wird beim Buchen der Stückliste gesetzt (nicht in stklst_posobj gespeichert).
		/// </summary>
		public WaWi.Artikel.Artikelstamm.Variante Artikel { get; set; }

		public string Serial { get; set; }
		public string Charge { get; set; }
		public string Zeichnungsnummer { get; set; }
		public string Version { get; set; }
		public string Bezeichnung { get; set; }
		public string Bemerkungen { get; set; }

		public decimal Menge { get; set; }
		public decimal EKP { get; set; }
		public int EtikettenProCharge { get; set; }

		public ZephirDate EinkaufsDatum { get; set; }
		public ZephirDate HerstellungsDatum { get; set; }
		public ZephirDate MHD { get; set; }
		public ZephirDate VerfallsDatum { get; set; }

		public bool Towerausgelagert { get; set; }

		public int LagerplatzID { get; set; }

		public LagerPlatz Lagerplatz
		{
			get { return DatensatzToolkit.IsValidID(LagerplatzID) ? LagerManager.GetLagerPlatz(LagerplatzID) : null; }
			set { LagerplatzID = value == null ? 0 : value.ID; }
		}

		/// <summary>
		/// Ein Stücklistenobjekt kommt aus keiner Vorgängerposition.
		/// </summary>
		public LagerPlatz LagerplatzVgPos => null;

		public int LieferantID
		{
			get { return lieferantID; }
			set
			{
				if (value != lieferantID)
				{
					lieferant = null;
					geschäftspartner = null;
				}
				lieferantID = value;
			}
		}

		public Lieferant Lieferant
		{
			get
			{
				if (lieferant == null && DatensatzToolkit.IsValidID(lieferantID))
					lieferant = new Lieferant(lieferantID);
				return lieferant;
			}
			set
			{
				lieferant = value;
				geschäftspartner = null;
				lieferantID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public int HerstellerID
		{
			get { return herstellerID; }
			set
			{
				if (value != herstellerID)
					hersteller = null;
				herstellerID = value;
			}
		}

		public Lieferant Hersteller
		{
			get
			{
				if (hersteller == null && DatensatzToolkit.IsValidID(herstellerID))
					hersteller = new Lieferant(herstellerID);
				return hersteller;
			}
			set
			{
				hersteller = value;
				herstellerID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		/// <summary>
		/// Der Geschäftspartner hinter der LieferantID (Lieferant oder Kunde).
		/// </summary>
		public Geschäftspartner.Geschäftspartner Geschäftspartner
		{
			get
			{
				if (geschäftspartner == null && DatensatzToolkit.IsValidID(lieferantID))
					geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(lieferantID);
				return geschäftspartner;
			}
		}

		public int VerkaufskonsignationskundeID { get; set; }

		public Kunde Verkaufskonsignationskunde
		{
			get
			{
				if (verkaufskonsignationskunde == null && DatensatzToolkit.IsValidID(VerkaufskonsignationskundeID))
					verkaufskonsignationskunde = new Kunde(VerkaufskonsignationskundeID);
				return verkaufskonsignationskunde;
			}
			set
			{
				verkaufskonsignationskunde = value;
				VerkaufskonsignationskundeID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		/// <summary>
		/// Stücklistenobjekte führen ihre Menge nur in der Lagereinheit; die Anzeigen geben sie ohne Umrechnung aus.
		/// </summary>
		public string MengeEinkaufseinheitAnzeige => Format.NKSMinAnzeige(Menge);

		public string MengeLagereinheitAnzeige => Format.NKSMinAnzeige(Menge);

		public string MengePPSeinheitAnzeige => Format.NKSMinAnzeige(Menge);

		/// <summary>
		/// Schreibt das Objekt unter Stückliste und Position seiner Objekte nach stklst_posobj (neu oder geändert).
		/// </summary>
		public void Save()
		{
			Parameter[] para =
			{
				new Parameter("StklstPosID", parent.PosID),
				new Parameter("StuecklistenID", parent.StücklistenID),
				new Parameter("aSerial", Serial ?? ""),
				new Parameter("aCharge", Charge ?? ""),
				new Parameter("aZeichnungsnummer", Zeichnungsnummer ?? ""),
				new Parameter("aVersion", Version ?? ""),
				new Parameter("aBezeichnung", Bezeichnung ?? ""),
				new Parameter("fpMenge", Menge),
				new Parameter("fpEKP", EKP),
				new Parameter("LagerplatzID", IDoderNull(LagerplatzID)),
				new Parameter("dateEinkauf", EinkaufsDatum),
				new Parameter("dateHerstellung", HerstellungsDatum),
				new Parameter("dateVerfall", VerfallsDatum),
				new Parameter("HerstellerID", IDoderNull(herstellerID)),
				new Parameter("LieferantID", IDoderNull(lieferantID)),
				new Parameter("EKFaktorID", IDoderNull(EKFaktorID)),
				new Parameter("EtikettenProCharge", EtikettenProCharge)
			};
			if (ObjID == 0)
				ObjID = DbConnection.Current.InsertValues_ID("stklst_posobj", para);
			else
				DbConnection.Current.UpdateValues("stklst_posobj", "ObjID=" + ObjID, para);
		}

		/// <summary>
		/// Nicht gesetzte Verweise (ID 0) werden als NULL gespeichert.
		/// </summary>
		private static object IDoderNull(int ID)
		{
			return ID > 0 ? ID : null;
		}
	}
}
