/*
 * Models one node of a shipment's packing tree. Each node is a typed position, and the code checks
 * the type against Artikel, Verpackung and Packhilfsmittel. A node holds its own ordered child
 * nodes, hangs under either a Sendung3 or another position, and is stored as one row of the
 * sendung3position table. Quantities flow down the tree: a package's Einzelmenge multiplies into
 * FaktorUnterposition, and article positions derive their per-unit quantity from their stored
 * total by dividing by that factor. The static LadePositionen builds the tree for a Verladung and
 * attaches document assignments. Setters mark changes, and Save writes the row before walking into
 * every child. Label printing, the VDA 4913 export, splitting and joining all recurse through the
 * same child lists and read order data from the first document assignment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System.Windows.Forms;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Globalization;

namespace WaWi.Pakete
{
	/// <summary>
	/// Identity is the database ID: IsNew means ID 0, and duplicate and parent checks compare IDs.
	/// A position built with the internal constructor gets its ID at once, because that constructor
	/// saves immediately.
	/// </summary>
	public class Sendung3Position : IDatensatz, IDatabaseRow, IVersendungPosition
	{
		private DbConnection dbConn;
		/// <summary>
		/// Either the Sendung3 for top-level positions or the enclosing Sendung3Position. Sendung,
		/// Level, Multiplikator, VollePositionsnummer and both quantity conversions go through it,
		/// so it has to be set before any of them is read.
		/// </summary>
		private IVersendungPosition parent;
		/// <summary>
		/// Cache for the variant behind variantenID. The VariantenID setter clears it, and the
		/// Artikel getter fills it lazily.
		/// </summary>
		private Variante artikel;
		private Verladung aktVerladung;
		private Sendung3Lieferschein lieferschein;
		private Sendung3PositionTyp typ;
		private EnumLabelkennung label;
		/// <summary>
		/// Direct children, kept sorted by Positionsnummer by InsertIntoPositionen. Every recursive
		/// walk in the class descends through this list.
		/// </summary>
		private List<Sendung3Position> positionen = new List<Sendung3Position>();
		/// <summary>
		/// Defaults for the VDA keys. On load they are overwritten by decoding the packed vdaschl
		/// column through the VDAschlüssel setter.
		/// </summary>
		private VDAverwendungsschlüssel verwendungsschlüssel = VDAverwendungsschlüssel.Serie;
		private VDApräferenzschlüssel präferenzschlüssel = VDApräferenzschlüssel.G;
		private VDAlabelkennung labelkennung = VDAlabelkennung.automatisch;
		private VDApackkennung packkennung = VDApackkennung.kein;
		/// <summary>
		/// Manual label kennung, used only while bLabelAuto is false. LabelKennungDB writes 99
		/// instead of this value when detection is automatic.
		/// </summary>
		private EnumLabelkennung eLabel = EnumLabelkennung.S;
		/// <summary>
		/// Serial or charge numbers assigned to this position, each with a quantity.
		/// ColChargennummer shows only the first entry. Verbinde and WerteÜbernehmenZumTeilen merge
		/// and split these entries by quantity.
		/// </summary>
		public List<Sendung3Position2Nummer> sczNummern = new List<Sendung3Position2Nummer>();
		/// <summary>
		/// Links to purchase document positions. Every document-derived property reads the entry
		/// with the smallest key. When the list is empty, those properties fall back to 0, an empty
		/// string, BelegTyp.Unknown or the translated "kein".
		/// </summary>
		private SortedList<int, BelegPositionSendungPositionZuo> zuordnungen = new SortedList<int, BelegPositionSendungPositionZuo>();
		private bool ausbuchen;
		/// <summary>
		/// Set by the internal constructor, because the row already exists when the position is
		/// created. SpeichernAbschließen clears it again.
		/// </summary>
		public bool BeimVerwerfenLöschen = false;
		/// <summary>
		/// Lets ID_FürVda4913 be assigned once. FlacheKopie reopens it on every copy.
		/// </summary>
		private bool bid_FürVda4913Änderbar = true;
		private bool bid_FürVda4913Benutzen = false;
		private bool bLabelAuto = true;
		private bool deleted;
		/// <summary>
		/// False on loaded and constructed positions. As a result, the Einzelmenge setter ignores
		/// article positions unless they are copies made by FlacheKopie.
		/// </summary>
		private bool einzelmengeÄnderbar;
		/// <summary>
		/// modified covers content changes and modifiedPosition covers renumbering only. Either one
		/// makes Save write the full row. SavePosNum writes just the numbers and clears only
		/// modifiedPosition.
		/// </summary>
		private bool modified;
		private bool modifiedPosition;
		private bool zollpflicht;
		/// <summary>
		/// DateTime.MinValue means there is no best-before date, and Save writes it as NULL.
		/// </summary>
		private DateTime mhd = DateTime.MinValue;
		/// <summary>
		/// For article positions, mengeInSendungPosition is the stored value and this one is
		/// derived from it. For every other type, this is the stored value and the total is derived
		/// from it.
		/// </summary>
		private decimal einzelmenge;
		private decimal masse_kg;
		private int ursprungsland = VDAländerschlüssel.Deutschland.ID;
		/// <summary>
		/// Set when a quantity setter receives a value different from the current one. Save then
		/// writes the raw fields instead of recomputing them. Save also copies the flag to every
		/// child, so their quantities are rewritten as well.
		/// </summary>
		private bool mengeGeändert;
		private decimal mengeInSendungPosition;
		public decimal TagOffeneMenge; 
		private int ekpID;
		private int id;
		private int id_FürVda4913;
		private int lagerplatzID;
		private int lieferscheinID;
		private int parentID;
		private int positionsnummer;
		/// <summary>
		/// Packstück number range. Save writes 0 for both ends when labelkennung is keine.
		/// Verbinde, WerteÜbernehmenZumTeilen and the VDA 4913 copies all move this range.
		/// </summary>
		private int psnBis;
		private int psnVon;
		private int sendung3ID;
		private int variantenID;
		/// <summary>
		/// Free text in general. For packages and packing aids, however, SetMaße stores the
		/// dimensions and stacking factor here as one decimal number, which GetMaße and
		/// Stapelfaktor parse back.
		/// </summary>
		private string änderungsgrund = "";
		private string artikelnummer = "";
		private string artikelnummer2 = "";
		private string bestellnummer = "";
		private string bezeichnung = "";
		private string bezeichnung2 = "";
		private string kommentar = "";
		/// <summary>
		/// Numeric format string built from the configured number of quantity decimals; for
		/// example, 3 decimals give "n3". It is built once when the instance is created.
		/// </summary>
		private string nks = "n" + ZephirEinrichtung.GetEinrichtung().MengenangabenNKS;
		/// <summary>
		/// sachnr is the standard customer part number from the variant mapping. sachnrLokal is an
		/// override that wins whenever it is not empty.
		/// </summary>
		private string sachnr = "";
		private string sachnrLokal = "";
		private string herstellernummer = "";

		/// <summary>
		/// Used by the internal constructor and by Load. It captures the connection that is current
		/// at creation and keeps it for all later saves and deletes of this instance.
		/// </summary>
		private Sendung3Position()
		{
			dbConn = DbConnection.Current;
		}

		/// <summary>
		/// Creates and persists a child in one step. The row is inserted with einzelmenge 1 so the
		/// position has an ID before InsertIntoPositionen uses it for duplicate checks.
		/// BeimVerwerfenLöschen is set last because SpeichernAbschließen, called just before,
		/// clears it.
		/// </summary>
		internal Sendung3Position(IVersendungPosition Parent, int Positionsnummer, Sendung3PositionTyp Typ) : this()
		{
			sendung3ID = Parent.Sendung.ID;
			// 0 when the parent is the shipment itself; Save writes 0 as NULL.
			parentID = Parent is Sendung3Position ? ((Sendung3Position)Parent).ID : 0;
			parent = Parent;
			positionsnummer = Positionsnummer;
			typ = Typ;
			einzelmenge = 1;
			SetModified();
			Save();
			SpeichernAbschließen();
			BeimVerwerfenLöschen = true;
		}

		#region Properties

		/// <summary>
		/// Gibt alle Verschachtelten Positionen zurück.
		/// </summary>
		public List<Sendung3Position> AllePositionen
		{
			// Depth-first pre-order: each child is followed directly by all its descendants. For
			// example, children A (holding B and C) and D give A, B, C, D.
			get
			{
				List<Sendung3Position> List = new List<Sendung3Position>();
				foreach (Sendung3Position Position in positionen)
				{
					List.Add(Position);
					if (Position.positionen.Count > 0){
                        List.AddRange(Position.AllePositionen);
					}
				}
				return List;
			}
		}

		/// <summary>
		/// Gibt alle Artikelpositionen unterhalb dieser Position zurück
		/// </summary>
		public List<Sendung3Position> ArtikelPositionen
		{
			// Descends only into Verpackung children, so articles under a Packhilfsmittel are not
			// returned.
			get
			{
				List<Sendung3Position> List = new List<Sendung3Position>();
				foreach (Sendung3Position Position in positionen)
				{
                    if (Position.PositionTyp == Sendung3PositionTyp.Artikel)
					{
						List.Add(Position);
					}
                    else if (Position.PositionTyp == Sendung3PositionTyp.Verpackung)
					{
						List.AddRange(Position.ArtikelPositionen);
					}
				}
				return List;
			}
		}

		/// <summary>
        /// Gibt alle Direkten Packhilfsmittel dieser Sendung3Position zurück
		/// </summary>
		public List<Sendung3Position> DirektePackhilfsmittelPositionen
		{
			get
			{
				List<Sendung3Position> List = new List<Sendung3Position>();
				foreach (Sendung3Position Position in positionen)
				{
                    if (Position.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
					{
						List.Add(Position);
					}
				}
				return List;
			}
		}

        /// <summary>
        /// Gibt alle Direkten Verpackungen dieser Sendung3Position zurück
        /// </summary>
        public List<Sendung3Position> DirekteVerpackungPositionen
        {
            get
            {
                List<Sendung3Position> List = new List<Sendung3Position>();
                foreach (Sendung3Position Position in positionen)
                {
                    if (Position.PositionTyp == Sendung3PositionTyp.Verpackung)
                    {
                        List.Add(Position);
                    }
                }
                return List;
            }
        }

        /// <summary>
        /// Gibt alle Packhilfsmittel dieser Sendung3Position zurück
        /// </summary>
        public List<Sendung3Position> PackhilfsmittelPositionen
        {
            // Recurses into every child regardless of type, so packing aids at any depth are
            // found.
            get
            {
                List<Sendung3Position> List = new List<Sendung3Position>();
                foreach (Sendung3Position Position in positionen)
                {
                    if (Position.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
                    {
                        List.Add(Position);
                    }
                    List.AddRange(Position.PackhilfsmittelPositionen);
                }
                return List;
            }
        }

        public IList<Sendung3Position> Positionen
        { 
			get 
            { 
			    // A read-only wrapper over the live list. Callers see later inserts and removals,
			    // but changes must go through methods such as AddPosition or RemovePosition.
			    return positionen.AsReadOnly();
    		} 
        }

        /// <summary>
        /// Gibt alle Verpackungen dieser Sendung3Position zurück
        /// </summary>
        public List<Sendung3Position> VerpackungPositionen
        {
            // Like PackhilfsmittelPositionen, this recurses into every child. A nested package
            // therefore appears directly after the package that contains it.
            get
            {
                List<Sendung3Position> List = new List<Sendung3Position>();
                foreach (Sendung3Position Position in positionen)
                {
                    if (Position.PositionTyp == Sendung3PositionTyp.Verpackung)
                    {
                        List.Add(Position);
                    }
                    List.AddRange(Position.VerpackungPositionen);
                }
                return List;
            }
        }

        /// <summary>
        /// Gibt den Typ dieser Position zurück
        /// </summary>
        public Sendung3PositionTyp PositionTyp => typ;

        public IVersendungPosition Parent => parent;

		public Verladung Verladung
		{
			get
			{
				// Resolved from the shipment once and cached. FlacheKopie replaces this cache on
				// copies with a new Verladung built from the same ID.
				if (aktVerladung == null){ aktVerladung = Sendung.Verladung; }
				return aktVerladung;
			}
		}

		/// <summary>
		/// Resolved through the parent on every read, so the position needs a parent to reach its
		/// shipment.
		/// </summary>
		public Sendung3 Sendung => parent.Sendung;

        /// <summary>
        /// Ruft den Lagerplatz mit der LagerplatzID auf.
        /// </summary>
        public LagerPlatz Lagerplatz
        {
            get 
            { 
                try
                {
                    // An ID of 0 means no storage location. Any exception while loading also
                    // yields null.
                    return lagerplatzID == 0 ? null : LagerManager.GetLagerPlatz(lagerplatzID); 
                }
                catch
                {
                    return null;
                }
            }
        }

        public EnumLabelkennung Label => label;

        /// <summary>
        /// Gibt die Variante dieser Position oder null zurück, wenn keine ID gesetzt ist.
        /// </summary>
        public Variante Artikel
        {
            get
            {
                // Clearing the cache here keeps an old variant object from surviving after the ID
                // was set to 0.
                if (variantenID == 0) { return artikel = null; }
                if (artikel == null)
                {
                    try
                    {
                        // Load failures are swallowed. The getter then returns null and tries
                        // again on the next read.
                        artikel = Variante.Load(variantenID);
                    }
                    catch
                    {
                    }
                }
                return artikel;
            }
            set
            {
                // When the ID stays the same, only the cached object and article number are
                // refreshed, without marking the position modified. A null value sets the article
                // number to "*".
                if ((value == null && variantenID == 0) || (value != null && variantenID == value.ID))
                {
                    artikel = value;
                    variantenID = value == null ? 0 : value.ID;
                    artikelnummer = artikel == null ? "*" : artikel.Artikelnummer;
                }
                else
                {
                    variantenID = value == null ? 0 : value.ID;
                    artikel = value;
                    modified = true;
                    artikelnummer = artikel == null ? "*" : artikel.Artikelnummer;
                }
            }
        }

        public VDApräferenzschlüssel Präferenzschlüssel
        {
            get { return präferenzschlüssel; }
            set 
            {
                if (value != präferenzschlüssel)
                {
                    präferenzschlüssel = value;
                    modified = true;
                }
            }
        }

        public VDAlabelkennung Labelkennung
        {
            get { return labelkennung; }
            set 
            {
                if (value != labelkennung)
                {
                    labelkennung = value;
                    modified = true;
                }
            }
        }

        public VDApackkennung Packkennung
        {
            get { return packkennung; }
            set 
            {
                if (value != packkennung)
                {
                    packkennung = value;
                    modified = true;
                }
            }
        }

		public Sendung3Lieferschein Lieferschein
		{
			set
			{
				lieferschein = value;
				// Only a change of ID counts as a modification; another object with the same ID
				// does not.
				int neu = lieferschein == null ? 0 : lieferschein.ID;
				if (neu != lieferscheinID)
				{
					lieferscheinID = neu;
					modified = true;
				}
			}
			get
			{
				return lieferschein;
			}
		}

		/// <summary>
        /// Gibt die nächste übergeordnete Verpackung mit Masterlabel zurück, sonst die oberste übergeordnete Position.
		/// </summary>
        public Sendung3Position Master
		{
			get
			{
				// Starts with the direct parent, so the position itself is returned only when its
				// parent is the shipment. Example: an article in a box (S) in a pallet (M) returns
				// the pallet. With no M on the way up, the topmost package is returned.
				Sendung3Position Cursor = this;
				while (Cursor != null && Cursor.Parent != null && Cursor.Parent is Sendung3Position)
				{
					Cursor = (Sendung3Position)Cursor.Parent;
                    if (Cursor.GetEnumLabelkennung(Cursor.bLabelAuto) == EnumLabelkennung.M)
					{
						break;
					}
				}
				return Cursor;
			}
		}

        public VDAverwendungsschlüssel Verwendungsschlüssel
        {
            get { return verwendungsschlüssel; }
            set 
            {
                if (value != verwendungsschlüssel)
                {
                    verwendungsschlüssel = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Returns the same list object as the public sczNummern field, not a copy.
        /// </summary>
        public List<Sendung3Position2Nummer> Nummern => sczNummern;

        /// <summary>
        /// Both document types come from the first assignment. Without assignments, both are
        /// BelegTyp.Unknown.
        /// </summary>
        public BelegTyp FolgebelegTyp => zuordnungen.Count > 0 ? zuordnungen.Values[0].FolgebelegTyp : BelegTyp.Unknown;

        public BelegTyp HauptbelegTyp => zuordnungen.Count > 0 ? zuordnungen.Values[0].HauptbelegTyp : BelegTyp.Unknown;

        public DateTime MHD
        {
            get { return mhd; }
            set 
            {
                if (value != mhd)
                {
                    mhd = value;
                    modified = true;
                }
            }
        }

        public bool Ausbuchen
        {
            get { return ausbuchen; }
            set
            {
                if (value != ausbuchen)
                {
                    ausbuchen = value;
                    modified = true;
                }
            }
        }

        public bool bID_FürVda4913Benutzen => bid_FürVda4913Benutzen;
        public bool Deleted => deleted;
        public bool EnumLabelkennungAuto => bLabelAuto;
        public bool IsContainer => typ == Sendung3PositionTyp.Verpackung;
        public bool IsNew => id == 0;
        /// <summary>
        /// Runs automatic label detection on every read, which walks the whole subtree when
        /// bLabelAuto is set.
        /// </summary>
        public bool IstMasterVerpackungsPosition => typ == Sendung3PositionTyp.Verpackung && GetEnumLabelkennung(bLabelAuto) == EnumLabelkennung.M;

        /// <summary>
        /// Gibt an ob ein Packmittel aktuell ausgebucht werden kann.
        /// </summary>
        public bool PackmittelAusbuchbar
        {
            get 
            {
                // Only packages and packing aids can be taken out of stock. This also requires
                // Ausbuchen to be set and a variant with an ID above 1 to load. The answer then
                // follows the stock-keeping flag of that variant's base article.
                if (typ == Sendung3PositionTyp.Verpackung || typ == Sendung3PositionTyp.Packhilfsmittel)
                {
                    // Artikel is read first so its lazy load fills the artikel field used right
                    // after it.
                    if (ausbuchen && Artikel != null && artikel.ID > 1)
                    {
                        return artikel.BasisArtikel.Bestandführung;
                    }
                }
                return false;
            }
        }

        public bool MengeGeändert => mengeGeändert;
        public bool Modified => modified;
        public bool Zollpflicht { 
			set 
			{
				if (value != zollpflicht)
				{
					zollpflicht = value;
					modified = true;
				}
			} 
			get
			{
				return zollpflicht;
			}
		}

        public decimal Einzelmenge
        {
            get 
            {
                // For articles, the per-unit quantity is derived and cached. For example, a total
                // of 600 under a parent factor of 30 gives 20. A factor of 0 or below is treated
                // as 1, so the division always has a positive divisor.
                if (typ == Sendung3PositionTyp.Artikel)
                {
                    return einzelmenge = mengeInSendungPosition / (parent.FaktorUnterposition <= 0 ? 1 : parent.FaktorUnterposition);
                }
                return einzelmenge;
            }
            set 
            {
                // Article positions accept a new Einzelmenge only on copies from FlacheKopie;
                // otherwise the value is silently dropped.
                if (typ != Sendung3PositionTyp.Artikel || einzelmengeÄnderbar)
                {
                    // modified is only ever raised here. mengeGeändert follows the latest call, so
                    // setting the same value twice clears it again.
                    modified |= value != einzelmenge;
                    mengeGeändert = value != einzelmenge;
                    einzelmenge = value;
                    // Keeps the derived total in step; for example, Einzelmenge 4 under a factor
                    // of 3 stores 12.
                    mengeInSendungPosition = einzelmenge * (parent.FaktorUnterposition <= 0 ? 1 : parent.FaktorUnterposition);
                }
            }
        }

        /// <summary>
        /// Ruft den Faktor für die Unterpositionen ab. Der Faktor wird durch alle Hierarchieebenen rekursiv ermittelt (z.B. 3 Paletten x 10 Packstücke = Faktor 30)
        /// </summary>
        public decimal FaktorUnterposition => parent.FaktorUnterposition * einzelmenge;

		public decimal Masse_kg
		{
			get
			{
				return masse_kg;
			}
			set
			{
				if (value != masse_kg)
				{
					masse_kg = value;
					modified = true;
				}
			}
		}

		/// <summary>
        /// Gibt die Summe der Mengen dieser Position in allen anderen 'Sendung3Position'-en zurück, welche der Gleichen 'FolgebelegPositionID' zugeordnet sind.
		/// </summary>
		public decimal MengeInAnderenSendung3Positionen
		{
			get
			{
				// Without a purchase position link there is nothing to compare, so the result is
				// 0.
				if (ekpID == 0){ return 0M; }
				decimal ret = 0;
				// Sums the assignments that belong to other positions. For example, assignments of
				// 5 (this position), 3 and 2 give 5.
				foreach (BelegPositionSendungPositionZuo zz in zuordnungen.Values)
				{
					if (zz.Sendung3PositionID != id)
					{
						ret += zz.MengeInSendungPosition;
					}
				}
				return ret;
			}
		}

        /// <summary>
        /// Menge der zugeordneten Folgebelegposition
        /// </summary>
        public decimal MengeInFolgeBeleg => zuordnungen.Count == 0 || ekpID == 0 ? 0M : zuordnungen.Values[0].MengeInFolgebeleg;

        /// <summary>
        /// Die LieferMengen dieser Position im Bezug auf die Artikeleinheiten des Artikels
        /// </summary>
        public decimal MengeInSendungPosition
        {
            get
            {
                // For articles, the stored total is returned as is. For other types, the total is
                // recomputed as Einzelmenge times the parent's factor and cached.
                if (typ == Sendung3PositionTyp.Artikel)
                {
                    return mengeInSendungPosition;
                }
                return mengeInSendungPosition = einzelmenge * (parent.FaktorUnterposition <= 0 ? 1 : parent.FaktorUnterposition);
            }
            set 
            {
                // Only article positions accept a total. For other types the setter does nothing,
                // and Einzelmenge has to be set instead.
                if (typ == Sendung3PositionTyp.Artikel)
                {
                    modified |= value != mengeInSendungPosition;
                    mengeGeändert = value != mengeInSendungPosition;
                    mengeInSendungPosition = value;
                    einzelmenge = mengeInSendungPosition / (parent.FaktorUnterposition <= 0 ? 1 : parent.FaktorUnterposition);
                }
            }
        }

        /// <summary>
        /// Restmenge der zugeordneten Folgebelegposition
        /// </summary>
        public decimal MengeWarenrestInBeleg => zuordnungen.Count == 0 || ekpID == 0 ? 0M : zuordnungen.Values[0].MengeRestInFolgebeleg;

        /// <summary>
        /// Gibt den Multiplikatiosfaktor zurück<br></br><inheritdoc cref="FaktorUnterposition"/>
        /// </summary>
        public decimal Multiplikator => parent.FaktorUnterposition;

        public decimal RekursiveMasse
        {
            get
            {
                // Adds this node's mass per unit times its total to the recursive mass of every
                // child of any type. GetGewicht, by contrast, descends only into packages.
                decimal ret = masse_kg * mengeInSendungPosition;
                foreach (Sendung3Position pos in positionen)
                {
                    ret += pos.RekursiveMasse;
                }
                return ret;
            }
        }

        public int FolgebelegID => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].FolgebelegID;

        public int FolgebelegPositionID
		{
			get { return ekpID; }
			// Changes only the stored link. The assignment list is not refreshed here;
			// LadePositionen, Verbinde and WerteÜbernehmenZumTeilen rebuild it.
			set
			{
				if (value != ekpID)
				{
					ekpID = value;
					modified = true;
				}
				return;
			}
		}

        public int FolgebelegPositionNummerInt
        {
            get
            {
                // Keeps only digits and starts from "0", so an empty or digit-free number parses
                // as 0. At most nine digits are appended, so int.Parse stays within range. For
                // example, "10-A23" gives 1023, and the result is then clamped to 99999999.
                string Nummer = "0";
                string Nr = FolgebelegPositionNummer;
                for (int i = 0; i < Nr.Length; i++)
                {
                    char C = Nr[i];
                    if (Nummer.Length < 10 && C >= '0' && C <= '9')
                    {
                        Nummer += C.ToString();
                    }
                }
                return Math.Max(0, Math.Min(99999999, int.Parse(Nummer)));
            }
        }

        public int HauptbelegID => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].HauptbelegID;

        public int HauptbelegPositionID => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].HauptbelegPositionID;

        public int ID => id;

        /// <summary>
        /// ID für den VDA-4913-Export; kann nur einmal gesetzt werden.
        /// </summary>
        public int ID_FürVda4913
        {
            get { return id_FürVda4913; }
            set
            {
                // Later assignments are ignored until FlacheKopie produces a copy with the flag
                // reset.
                if (!bid_FürVda4913Änderbar) { return; }
                id_FürVda4913 = value;
                bid_FürVda4913Änderbar = false;
            }
        }

        public int Länderschlüssel
        {
            get
            {
                return ursprungsland;
            }
            // The value is packed into three decimal digits of VDAschlüssel, so only 0 to 999
            // survive a save and reload.
            set
            {
                if (value != ursprungsland)
                {
                    ursprungsland = value;
                    modified = true;
                }
            }
        }

        public int KundeIDinBeleg => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].KundeIDinBeleg;

        /// <summary>
        /// Eindeutige ID des Lagerplatzes
        /// </summary>
        public int LagerplatzID
        { 
            get => lagerplatzID; 
            set
            {
                if (value != lagerplatzID)
                {
                    lagerplatzID = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Gibt das aktuelle Level dieser Position zurück
        /// </summary>
        public int Level => 1 + parent.Level;

        public int LieferscheinID => lieferscheinID;

        public int PackstücknummerBis
		{
			get { return psnBis; }
			set
			{
				if (value != psnBis)
				{
					psnBis = value;
					modified = true;
				}
				return;
			}
		}

		public int PackstücknummerVon
		{
			get { return psnVon; }
			set
			{
				if (value != psnVon)
				{
					psnVon = value;
					modified = true;
				}
			}
		}

		public int Positionsnummer
		{
			get
			{
				return positionsnummer;
			}
			// Renumbering sets only modifiedPosition, but that still makes Save write the whole
			// row.
			set
			{
				if (value != positionsnummer)
				{
					positionsnummer = value;
					modifiedPosition = true;
				}
			}
		}
		
		/// <summary>
		/// ID der Sendung, zu der diese Position gehört
		/// </summary>
		public int SendungID => sendung3ID;

        /// <summary>
        /// Bei Behälter: Der Stapelfaktor werde auch 'Tragfähigkeitsfaktor', 'maximalerStapel' oder 'OkayToStackUpTo' genannt. Sofern die Angaben zur drucklosen Stapelbarkeit vorhanden sind, gestattet ein Stapelfaktor im Bereich von 0 bis 9 einen Rückschluss auf die Beladehöhe des Behälters, wenn geschachtelt geladen wird.
        /// <para>
        /// Beispiel: Ein Rollbehälter hat einen Stapelfaktor von 3. Dieser Rollbehälter kann bis zu 3 mal drucklos gestapelt werden. Wird er beladen, so können bis zu 4 Rollbehälter geschachtelt werden.
        /// </para>
        /// <para>
        /// Bei Lademittel: Freifeld für den Tragfähigkeitsfaktor (stackability)
        /// Anzugeben ist, der wievielte Rollbehälter oder Lademittel auf einen auf einen eben stehenden Rollbehälter bzw. ein eben stehendes Lademittel geschachtelt werden kann, wenn alle Lademittel mit der glechen Ware beladen sind (Kennziffer)
        /// </para>
        /// </summary>
        public int Stapelfaktor
        {
            get
            {
                long Maße;
                if (long.TryParse(änderungsgrund, out Maße))
                {
                    // Takes the digits above the twelfth place of the number written by SetMaße
                    // and clamps them to 0..9. Text that is not a whole number gives 0.
                    return Math.Min(9, Math.Max(0, (int)(Maße / 1000000000000)));
                }
                return 0;
            }
        }

        public int VariantenID
        { 
            get => variantenID;
            set
            { 
                if (value != variantenID)
                {
                    variantenID = value;
                    artikel = null;
                    modified = true;
                }
            }
        }

        public long Auftragsnummer => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].Auftragsnummer;

        public long FolgebelegNummer => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].FolgebelegNummer;

        public long HauptbelegNummer => zuordnungen.Count == 0 ? 0 : zuordnungen.Values[0].HauptbelegNummer;

        /// <summary>
        /// Gibt alles in der für die Datenbank nötigen Form zurück oder setzt diese zurück wieder in eine verarbeitbare Form um.
        /// </summary>
        private int VDAschlüssel
		{
			get
			{
				// Packs all keys and flags into decimal digit fields. Example: usage ID 1,
				// preference ID 2, country 4, pack ID 0, label ID 1 and Zollpflicht set give 1 +
				// 200 + 40000 + 0 + 100000000 + 500000000 = 600040201. With every part in range,
				// the sum stays below 2000000000 and fits in an int.
				int ret = verwendungsschlüssel.ID + (100 * präferenzschlüssel.ID) + (10000 * ursprungsland) + (10000000 * packkennung.ID) + (100000000 * labelkennung.ID);
				if (zollpflicht) { ret += 500000000; }
				if (ausbuchen) { ret += 1000000000; }
				return ret;
			}
			set
			{                
				// Decoding reverses the packing. With 600040201 the steps yield 1, then 201/100 =
				// 2, then 40201/10000 = 4, then 0, then 100040201/100000000 = 1, and the
				// Zollpflicht step yields 1, so the flag is true. Label IDs must stay below 5 and
				// pack IDs below 10 to round-trip.
				verwendungsschlüssel = VDAverwendungsschlüssel.GetByID(value % 100);
				präferenzschlüssel = VDApräferenzschlüssel.GetByID((value % (100 * 100)) / 100);
				ursprungsland = (value % (100 * 100 * 1000)) / (100 * 100);
				packkennung = VDApackkennung.GetByID((value % 100000000) / 10000000);
                labelkennung = VDAlabelkennung.GetByID((value % 500000000) / 100000000);
				zollpflicht = (value % 1000000000) / 500000000 == 1;
				// Any value at or above 1000000000 counts as Ausbuchen, so this flag has to remain
				// the highest field of the encoding.
				ausbuchen = value >= 1000000000;
			}
		}

		private short LabelKennungDB
		{
			get
			{
                // 99 marks automatic detection in the database. Manual kennungs are stored as the
                // enum's underlying number.
                if (!bLabelAuto)
                {
                    return (short)eLabel;
                }
				return 99;
			}
			set
			{
                // Only 0 to 2 are taken as manual values. Any other stored number, including 99,
                // switches back to automatic detection and leaves eLabel as it was.
                if (value >= 0 && value <= 2)
				{
					bLabelAuto = false;
                    eLabel = (EnumLabelkennung)value;
					return;
				}
                bLabelAuto = true;
			}
		}
		#endregion
		#region Normale Properties
        /// <summary>
        /// Eventuelle Änderung der Werte
        /// </summary>
        public string Änderungsgrund
        { 
            get => änderungsgrund; 
            set
            {
                if (value != änderungsgrund)
                {
                    änderungsgrund = value;
                    modified = true;
                }
            }
        }
        public string Artikelnummer => artikelnummer;
        public string Artikelnummer2
        { 
            get => artikelnummer2; 
            set
            {
                if (value != artikelnummer2)
                {
                    artikelnummer2 = value;
                    modified = true;
                }
            }
        }

        public string Bestellnummer
        { 
            get => bestellnummer; 
            set
            { 
                if (value != bestellnummer)
                {
                    bestellnummer = value; 
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Bezeichnung1 and Bezeichnung2 are write-only; their values are read through
        /// ColBezeichnung and ColBezeichnung2.
        /// </summary>
        public string Bezeichnung1
        {
            set
            {
                if (value != bezeichnung)
                {
                    bezeichnung = value;
                    modified = true;
                }
            }
        }
        public string Bezeichnung2
        {
            set
            {
                if (value != bezeichnung2)
                {
                    bezeichnung2 = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Nachbau der 'Belegposition2'
        /// </summary>
        public string ColBelegposition => ekpID <= 0 ? "" : BelegeToolkit.BelegTypKurzzeichen(FolgebelegTyp) + FolgebelegNummer.ToString() + " - " + FolgebelegPositionNummer;
        public string ColBezeichnung => bezeichnung;
        public string ColBezeichnung2 => bezeichnung2;
        /// <summary>
        /// Shows the charge of the first assigned number only, or an empty string when none is
        /// assigned. The matching and joining methods compare this same value.
        /// </summary>
        public string ColChargennummer => sczNummern.Count == 0 ? "" : sczNummern[0].ChargenNr;
        public string ColEinzelmenge => Einzelmenge.ToString(nks);

        /// <summary>
        /// Gibt die Auftragsnummer zurück oder einen leeren String.
        /// </summary>
        public string ColKundenauftrag => ekpID <= 0 || Auftragsnummer <= 0 ? "" : Auftragsnummer.ToString();
        /// <summary>
        /// Shows the stored total without recomputing it, unlike ColEinzelmenge, which goes through
        /// the Einzelmenge getter.
        /// </summary>
        public string ColMengeInSendung => mengeInSendungPosition.ToString(nks);
        public string ColNummer => artikelnummer;
        public string ColNummer2 => artikelnummer2;
        public string ColVDAschlüssel
        {
            get
            {
                // Articles show usage key and preference letter, and packages show the detected
                // label text. Packing aids and any other type show an empty string.
                if (typ == Sendung3PositionTyp.Artikel)
                {
                    return verwendungsschlüssel.Bezeichnung + "; " + präferenzschlüssel.Buchstabe;
                }
                else if (typ == Sendung3PositionTyp.Verpackung)
                {
                    EnumLabelkennung El = GetEnumLabelkennung(bLabelAuto);
                    // Side effect: the Label property reflects the kennung only after this column
                    // has been read.
                    label = El;
                    if (El == EnumLabelkennung.S)
                    {
                        return Sprachtools.Translate("Single");
                    }
                    else if (El == EnumLabelkennung.M)
                    {
                        return Sprachtools.Translate("Master");
                    }
                    else
                    {
                        return Sprachtools.Translate("Gemischtes Packstück");
                    }
                }
                return "";
            }
        }

        public string FolgebelegPositionNummer => zuordnungen.Count == 0 ? "" : zuordnungen.Values[0].FolgebelegPositionNummer;
        public string HauptbelegPositionNummer => zuordnungen.Count == 0 ? "" : zuordnungen.Values[0].HauptbelegPositionNummer;

        /// <summary>
        /// Kommentar
        /// </summary>
        public string Kommentar
        { 
            get => kommentar; 
            set
            {
                if (value != kommentar)
                {
                    kommentar = value;
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Ruft den Kunden aus dem zugeordneten Beleg ab oder 'kein', wenn keine Zuordnung besteht.
        /// </summary>
        public string KundeInBeleg => zuordnungen.Count > 0 ? zuordnungen.Values[0].KundeInBeleg : Sprachtools.Translate("kein");

        /// <summary>
        /// Sachnummer die vom VDA-Standard empfohlen wird verwendet wird. Unterhalb dieser Variable der Namen gibt es immer eine Konstruktion, in der entweder die lokale (frei wählbare) oder die Standardsachnummer ausgelesen werden kann.
        /// </summary>
        public string Sachnummer
        {
            get
            {
                // An empty override falls back to the standard number.
                return sachnrLokal == "" ? sachnr : sachnrLokal;
            }
            set
            {
                // Setting the standard number clears the override; any other value becomes the
                // override. For example, with standard "A1" and override "B2", setting "A1" leaves
                // Sachnummer "A1" with no override.
                if (value == sachnr)
                {
					if (sachnrLokal != "")
                    {
						modified = true;
						sachnrLokal = "";
                    }
                }
                else if (sachnrLokal != value)
                {
                    modified = true;
                    sachnrLokal = value;
                }
            }
        }

        /// <summary>
        /// Ruft ab:
        /// <para>
        /// 1 bis 8-stellige numerische Abladestelle, die im Mitteilungsumfang vom Versender für eine Sendung mit dem Empfänger bzw Werksteil vereinbart wurde.
        /// </para>
        /// </summary>
        public string VDAabladestelle => zuordnungen.Count == 0 ? "" : zuordnungen.Values[0].VDAabladestelle;

        /// <summary>
        /// Ruft ab:
        /// <para>
        /// Werk. 2-stellige numerische oder alphanumerische Angabe des Eingangswerks bei mehreren Werken unter der gleichen Adresse.
        /// </para>
        /// </summary>
        public string VDAwerk => zuordnungen.Count == 0 ? "" : zuordnungen.Values[0].VDAwerk;

        /// <summary>
        /// Appends to the parent's full number; for example, "1-2" and number 3 give "1-2-3".
        /// </summary>
        public string VollePositionsnummer => parent.VollePositionsnummer + "-" + positionsnummer.ToString();

        public string ColHerstellerNr => herstellernummer;
        #endregion
        #region Methoden
        public void AddPosition(Sendung3Position Position, int PositionsNummer)
        {
            // A negative number appends after the current count. The number is set before
            // InsertIntoPositionen because the insert sorts by it. The child is then re-parented,
            // which can reassign delivery notes when it changes shipment. Finally its quantities
            // are recomputed against the new parent's factor.
            Position.Positionsnummer = PositionsNummer < 0 ? positionen.Count + 1 : PositionsNummer;
            InsertIntoPositionen(Position);
            Position.SetNewParent(this);
            Position.AktualisiereMengen();
        }

        /// <summary>
        /// Appends ancestors from nearest to furthest, optionally preceded at each level by sibling
        /// packing aids.
        /// </summary>
        private void AddToParentTree(List<Sendung3Position> Liste, bool MitPackhilfsmitteln)
        {
            // The walk stops at shipment level; only Sendung3Position ancestors are collected.
            if (!(parent is Sendung3Position Parent))
            {
                return;
            }
            if (MitPackhilfsmitteln)
            {
                // Siblings are scanned from last to first and each ancestor follows its own
                // packing aids, so the list runs from the inside outward until ParentTree reverses
                // it.
                for (int idx = Parent.positionen.Count - 1; idx >= 0; idx--)
                {
                    if (Parent.positionen[idx].typ == Sendung3PositionTyp.Packhilfsmittel || (Parent.positionen[idx].typ == Sendung3PositionTyp.Verpackung && Parent.positionen.Count == 0))
                    {
                        // The position that started this level is not listed as its own sibling.
                        if (Parent.positionen[idx] != this)
                        {
                            Liste.Add(Parent.positionen[idx]);
                        }
                    }
                }
            }
            Liste.Add(Parent);
            Parent.AddToParentTree(Liste, MitPackhilfsmitteln);
        }

        internal void AddVDAwerkAblCodes(SortedList<string, int> List)
        {
            // Packages pass the call to their children; packing aids contribute nothing.
            if (typ == Sendung3PositionTyp.Verpackung)
            {
                foreach (Sendung3Position P in positionen)
                {
                    P.AddVDAwerkAblCodes(List);
                }
            }
            else if (typ == Sendung3PositionTyp.Artikel)
            {
                // The key joins plant and unloading point. A key of "-" means both are empty and
                // is skipped, and keys already present are kept only once.
                string C = VDAwerk + "-" + VDAabladestelle;
                if (C != "-" && !List.ContainsKey(C))
                {
                    List.Add(C, 0);
                }
            }
        }

        /// <summary>
        /// Aktualisiert die Einzel/Sendungslieferungsmengen
        /// </summary>
        public void AktualisiereMengen()
        {
            // Reading the derived property stores its result, so this refreshes whichever quantity
            // is derived for the type, for example after a parent's factor changed. The same is
            // then done for every descendant.
            if (typ == Sendung3PositionTyp.Artikel)
            {
                einzelmenge = Einzelmenge;
            }
            else
            {
                mengeInSendungPosition = MengeInSendungPosition;
            }
            foreach (Sendung3Position pos in positionen)
            {
                pos.AktualisiereMengen();
            }
        }

		public void Delete()
		{
			// The flag stays true unless both the delete and the commit ran. Any exception
			// therefore triggers the rollback in finally and is then passed on. Only after success
			// is the position marked deleted with ID 0.
			bool DatabaseEx = true;
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("sendung3position", "sendung3positionid=" + ID.ToString());
				dbConn.Commit_OBSOLETE();
				DatabaseEx = false;
				id = 0;
				deleted = true;
			}
			finally
			{
				if (DatabaseEx)
				{
					dbConn.Rollback_OBSOLETE();
				}
			}
		}

        public bool EntsprichtArtikelStand(Sendung3Position Vergleich)
        {
            // Compares the trimmed part number, order number, first charge number and change
            // reason, plus the exact best-before date.
            return Sachnummer.Trim() == Vergleich.Sachnummer.Trim() &&
                    Bestellnummer.Trim() == Vergleich.Bestellnummer.Trim() &&
                    ColChargennummer.Trim() == Vergleich.ColChargennummer.Trim() &&
                    Änderungsgrund.Trim() == Vergleich.Änderungsgrund.Trim() &&
                    mhd == Vergleich.mhd;
        }

        public bool EntsprichtPackartikelHierarchie(Sendung3Position Vergeich)
        {
            // While both positions have package parents, only the parents' variants are compared,
            // level by level up the tree. Own variants are compared only directly under the
            // shipment. Example: articles in boxes of variant 7 on pallets of variant 9 match when
            // both chains read 7, then 9.
            if (Parent != null && Vergeich.Parent != null && Parent is Sendung3Position && Vergeich.Parent is Sendung3Position)
            {
                Sendung3Position parent = (Sendung3Position)Parent;
                Sendung3Position parentVergleich = (Sendung3Position)Vergeich.Parent;
                return parent.Artikel != null && parentVergleich.Artikel != null && parent.Artikel.ID == parentVergleich.Artikel.ID && parent.EntsprichtPackartikelHierarchie(parentVergleich);
            }
            else
            {
                return Artikel != null && Vergeich.Artikel != null && Artikel.ID == Vergeich.Artikel.ID;
            }
        }

        public bool EntsprichtPackartikelHierarchieMitMenge(Sendung3Position Vergleich)
        {
            // The extra check depends on the parent kind. Under packages the Einzelmengen must
            // also match; under shipments the shipment IDs must match. With mixed or missing
            // parents only type and hierarchy count.
            bool ret = PositionTyp == Vergleich.PositionTyp && EntsprichtPackartikelHierarchie(Vergleich);
            if (Parent != null && Vergleich.Parent != null && Parent is Sendung3Position && Vergleich.Parent is Sendung3Position)
            {
                ret = ret && EntsprichtÜbergeordneterSendungMitMenge(Vergleich);
            }
            else if (Parent != null && Vergleich.Parent != null && Parent is Sendung3 && Vergleich.Parent is Sendung3)
            {
                ret = ret && EntsprichtÜbergeordneterSendung(Vergleich);
            }
            return ret;
        }

        public bool EntsprichtÜbergeordneterPackposition(Sendung3Position Vergleich)
        {
            // Parents match when their IDs are equal or when both parents are null.
            return EntsprichtArtikelStand(Vergleich) &&
                    (Parent != null && Vergleich.Parent != null && Parent.ID == Vergleich.Parent.ID || Parent == null && Vergleich.Parent == null);
        }

        public bool EntsprichtÜbergeordneterPackpositionMitMenge(Sendung3Position Vergleich)
        {
            // Adds an exact comparison of the totals, which for packages are recomputed from their
            // Einzelmenge.
            return EntsprichtÜbergeordneterPackposition(Vergleich) && MengeInSendungPosition == Vergleich.MengeInSendungPosition;
        }

        public bool EntsprichtÜbergeordneterSendung(Sendung3Position Vergleich)
        {
            // Both shipments must resolve to objects with the same ID.
            return EntsprichtArtikelStand(Vergleich) &&
                    Sendung != null && Vergleich.Sendung != null && Sendung.ID == Vergleich.Sendung.ID;
        }

        public bool EntsprichtÜbergeordneterSendungMitMenge(Sendung3Position Vergleich)
        {
            // Compares per-unit quantities, which for articles are derived from the total and the
            // parent's factor.
            return EntsprichtÜbergeordneterSendung(Vergleich) && Einzelmenge == Vergleich.Einzelmenge;
        }

        /// <summary>
        /// Zeigt an, ob die ausgelesenen Werte in dieser Instanz zu einem Gemischten Packstück führen oder nicht
        /// </summary>
        private void ErmittleLabeltypFürDruck(ref int Artikel_ID, ref string DirektartikelBezeichnung, ref Sendung3Position ArtikelPosition, ref bool GemischtesPackstück, ref string ChargenNr, ref string Änderung, ref ZephirDate MHD)
        {
            //Ermittle den Labeltyp ausgehend von der der Position.
            bool GMixWennDurchSubVergleichMenge = Sendung.SendungKunde.VDA_GemischtLabel;
            // Walks articles and nested packages depth first. The first article found sets the
            // reference (variant or description, charge, change reason and position), and later
            // articles are compared with it. Packing aids are not examined.
            foreach (Sendung3Position pos in positionen)
            {
                // Once mixed content is found, the loop at every level stops.
                if (GemischtesPackstück)
                {
                    break;
                }
                if (pos.typ == Sendung3PositionTyp.Artikel)
                {
                    // The best-before date is overwritten by every article visited, so the last
                    // one wins.
                    MHD = (ZephirDate)pos.MHD;
                    // Variant IDs of 1 or below count as no variant; such articles are identified
                    // by their description instead.
                    if (pos.variantenID > 1)
                    {
                        if (Artikel_ID <= 1 && DirektartikelBezeichnung == "")
                        {
                            Artikel_ID = pos.variantenID;
                            ArtikelPosition = pos;
                            ChargenNr = pos.ColChargennummer;
                            Änderung = pos.änderungsgrund;
                        }
                        else if (Artikel_ID != pos.variantenID)
                        {
                            // A second variant always makes the package mixed.
                            GemischtesPackstück = true;
                        }
                        else
                        {
                            // The same variant with another charge clears the charge shown on the
                            // label. The package becomes mixed only when the shipment customer's
                            // VDA_GemischtLabel is set.
                            if (pos.ColChargennummer != ChargenNr)
                            {
                                ChargenNr = "";
                                if (GMixWennDurchSubVergleichMenge)
                                {
                                    GemischtesPackstück = true;
                                }
                            }
                            // The first non-empty change reason is kept.
                            if (Änderung == "")
                            {
                                Änderung = pos.änderungsgrund;
                            }
                        }
                    }
                    else if (pos.bezeichnung != "")
                    {
                        // A described article becomes the reference only while none exists. A
                        // later one with the same description is checked by charge like a variant
                        // article. A different description, or any described article after a
                        // variant reference, is left out of the comparison.
                        if (Artikel_ID <= 1 && DirektartikelBezeichnung == "")
                        {
                            DirektartikelBezeichnung = pos.bezeichnung;
                            ArtikelPosition = pos;
                            ChargenNr = pos.ColChargennummer;
                            Änderung = pos.änderungsgrund;
                        }
                        else if (DirektartikelBezeichnung == pos.bezeichnung && Artikel_ID <= 1)
                        {
                            if (pos.ColChargennummer != ChargenNr)
                            {
                                ChargenNr = "";
                                if (GMixWennDurchSubVergleichMenge)
                                {
                                    GemischtesPackstück = true;
                                }
                            }
                            if (Änderung == "")
                            {
                                Änderung = pos.änderungsgrund;
                            }
                        }
                    }                    
                }
                else if (pos.typ == Sendung3PositionTyp.Verpackung)
                {
                    pos.ErmittleLabeltypFürDruck(ref Artikel_ID, ref DirektartikelBezeichnung, ref ArtikelPosition, ref GemischtesPackstück, ref ChargenNr, ref Änderung, ref MHD);
                }
            }
        }

        /// <summary>
        /// Ermittelt ob der Verpackungstyp Single oder Master ist.
        /// </summary>
        private EnumLabelkennung ErmittleLabelSingleOderMaster()
        {
            // Returns M as soon as any direct child is a package, otherwise S; deeper nesting is
            // not examined.
            foreach (Sendung3Position pos in positionen)
            {
                if (pos.typ == Sendung3PositionTyp.Verpackung)
                {
                    return EnumLabelkennung.M;
                }
            }
            return EnumLabelkennung.S;
        }

        /// <summary>
        /// Ersetzt den alten Lieferschein durch den neuen
        /// </summary>
        public void ErsetzeLieferschein(Sendung3Lieferschein Neu, Sendung3Lieferschein Alt)
        {
            // Compares IDs, so Alt must not be null. Positions on other notes keep theirs, and the
            // whole subtree is visited.
            if (lieferscheinID == Alt.ID){
				Lieferschein = Neu;
			}
			foreach (Sendung3Position pos in positionen)
			{
                pos.ErsetzeLieferschein(Neu, Alt);
			}
		}

        /// <summary>
        /// The constructor already inserts the row inside this transaction. If the child cannot be
        /// added to the list, everything is rolled back and null is returned. An exception also
        /// rolls back and is passed on.
        /// </summary>
        public Sendung3Position ErzeugePosition(Sendung3PositionTyp Typ)
        {
            Sendung3Position ret = null;
            bool DatabaseEx = false;
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Takes the next number after the highest one; for example, children numbered 1, 2
                // and 5 give 6.
                ret = new Sendung3Position(this, GetHöchstePositionsnummer() + 1, Typ);
                DatabaseEx = InsertIntoPositionen(ret);
            }
			finally
			{
				if (DatabaseEx)
				{
					dbConn.Commit_OBSOLETE();
				}
				else
				{
					dbConn.Rollback_OBSOLETE();
				}
			}
			if (!DatabaseEx) { return null; }
            return ret;
        }

        /// <summary>
        /// Findet gleiche Sendungspositionen in der Parameterliste.
        /// </summary>
        public List<Sendung3Position> FindeGleicheSendungsPositionen(List<Sendung3Position> List)
        {
            // Returns the entries of the given list that have the same article state and the same
            // parent ID. The list itself is not changed.
            List<Sendung3Position> Ret = new List<Sendung3Position>();
            foreach (Sendung3Position pos in List)
            {
                if (EntsprichtÜbergeordneterPackposition(pos))
                {
                    Ret.Add(pos);
                }
            }
            return Ret;
        }

        /// <summary>
        /// Findet gleiche Sendungspositionen mit gleicher VDA-4913-ID in der Parameterliste.
        /// </summary>
        public List<Sendung3Position> FindeGleicheSendungsPositionenMitVdaID(List<Sendung3Position> List)
        {
            List<Sendung3Position> Ret = new List<Sendung3Position>();
            foreach (Sendung3Position pos in List)
            {
                if (EntsprichtÜbergeordneterPackposition(pos) && pos.id_FürVda4913 == id_FürVda4913)
                {
                    Ret.Add(pos);
                }
            }
            return Ret;
        }

        /// <summary>
        /// Gibt Sendungspositionen zurück mit der der gleichen ID zurück.
        /// </summary>
        public List<Sendung3Position> FindeGleicheSendungsPositionenMitID(List<Sendung3Position> List)
        {
            List<Sendung3Position> Ret = new List<Sendung3Position>();
            foreach (Sendung3Position pos in List)
            {
                if (EntsprichtÜbergeordneterPackposition(pos) && pos.ID == ID)
                {
                    Ret.Add(pos);
                }
            }
            return Ret;
        }

        public List<Sendung3Position> FindeGleicheSendungsPositionenMitIDundVdaID(List<Sendung3Position> List)
        {
            List<Sendung3Position> Ret = new List<Sendung3Position>();
            Ret = FindeGleicheSendungsPositionenMitVdaID(List);
            // Filters twice, so each result matches on both VDA 4913 ID and database ID.
            Ret = FindeGleicheSendungsPositionenMitID(Ret);
            return Ret;
        }

        /// <summary>
        /// Erzeugt eine flache Kopie dieser Instanz
		/// </summary>
        public Sendung3Position FlacheKopie(bool Idvda4913benutzen)
        {
			// MemberwiseClone copies field references, so the copy shares the child list, number
			// list and assignment list with the original and keeps its ID. Only the Verladung
			// cache is replaced.
			Sendung3Position ret = (Sendung3Position)MemberwiseClone();
			ret.aktVerladung = new Verladung(Verladung.ID);
			// Lets the copy's Einzelmenge be set even for articles, and lets the copy receive its
			// own VDA 4913 ID once.
			ret.einzelmengeÄnderbar = true;
			ret.bid_FürVda4913Änderbar = true;
			ret.bid_FürVda4913Benutzen = Idvda4913benutzen;
			return ret;
        }

        /// <summary>
        /// Ermittelt die Labelkennung. Bei automatischer Ermittlung für Verpackungen wird sie aus den enthaltenen Positionen abgeleitet.
        /// </summary>
        public EnumLabelkennung GetEnumLabelkennung(bool Auto)
        {
            // Automatic detection applies only to packages. Every other type, and packages with a
            // manual kennung, return eLabel.
            if (Auto && typ == Sendung3PositionTyp.Verpackung)
            {
                bool G;
                int Artikel_ID = 0;
                string DirektartikelBezeichnung = "";
                Sendung3Position ArtikelPosition = null;
                string ChargenNr;
                string Änderung;
                ZephirDate MHD;
                G = false;
                ChargenNr = "";
                Änderung = "";
                MHD = null;
                // The static cache flag is switched on for the walk and off in finally, even when
                // the walk throws.
                Variante.CacheDataFromDB = true;
                try
                {
                    ErmittleLabeltypFürDruck(ref Artikel_ID, ref DirektartikelBezeichnung, ref ArtikelPosition, ref G, ref ChargenNr, ref Änderung, ref MHD);
                }
                finally
                {
                    Variante.CacheDataFromDB = false;
                }
                // Mixed content wins over nesting: G first, otherwise M if a package is nested
                // directly, otherwise S.
                if (G)
                {
                    return EnumLabelkennung.G;
                }
                return ErmittleLabelSingleOderMaster();
            }
            else
            {
                return eLabel;
            }
        }

        /// <summary>
        /// Gibt die laut Packplan noch freie Menge zurück, abzüglich der Einzelmengen gleicher Verpackungen in der übergeordneten Position.
        /// </summary>
        public decimal GetFreieVerpackungsRestMenge(List<PackplanPosition> PackHierarchie, int Tiefe)
        {
            // An empty plan yields 0; otherwise Tiefe has to be a valid index into it.
            if (PackHierarchie.Count == 0)
            {
                return 0;
            }
			decimal Ret = PackHierarchie[Tiefe].Menge;
            if (Parent is Sendung3Position)
            {
                // Subtracts every package sibling of the same variant, this one included. For
                // example, a plan of 10 with siblings of 3 and 4 of that variant leaves 3.
                foreach (Sendung3Position pos in ((Sendung3Position)Parent).Positionen)
                {
                    if (pos.PositionTyp == Sendung3PositionTyp.Verpackung && pos.VariantenID == VariantenID)
                    {
						Ret -= pos.Einzelmenge;
					}
				}
			}
			else
			{
				// Pack plans apply only to positions inside packages; at shipment level the call
				// throws.
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Für die Verwendung von Packplänen wurde eine unpassende Sendungsposition übergeben.\r\n\r\nErwartete Verpackung laut Packplan: {0}\r\nErhaltene Verpackung: {1}", this.Artikel.Artikelnummer + " (" + this.Artikel.Bezeichnung + ")", Sprachtools.Translate("Keine gültige Verpackung gefunden")));
			}
            return Ret;
        }

        /// <summary>
        /// Zerlegt den Änderungsgrund in die Maße und den Stapelfaktor
        /// </summary>
        public void GetMaße(ref int Länge, ref int Breite, ref int Höhe, ref int Stapelfaktor)
        {
            long Maße;
            if (long.TryParse(änderungsgrund, out Maße))
            {
                // Example: "3120008001000" gives Höhe 1000, Breite 800, Länge 1200 and
                // Stapelfaktor 3, each part clamped. When the text is not a whole number, all four
                // arguments keep their incoming values.
                Höhe = Math.Min(9999, Math.Max(0, (int)(Maße % 10000)));
                Länge = Math.Min(9999, Math.Max(0, (int)((Maße % 1000000000000) / 100000000)));
                Breite = Math.Min(9999, Math.Max(0, (int)((Maße % (10000 * 10000)) / 10000)));
                Stapelfaktor = Math.Min(9, Math.Max(0, (int)(Maße / 1000000000000)));
            }
        }

        /// <summary>
        /// Adds to the running sums passed in. Every node adds its weight to Brutto, and articles
        /// also add to Netto. Packages add their total as Packstücke and recurse; packing aids
        /// count toward Brutto only and are not descended into.
        /// </summary>
        public void GetGewicht(ref decimal Brutto, ref decimal Netto, ref int AnzahlPackstücke)
        {
            Brutto = Brutto + (masse_kg * mengeInSendungPosition);
            if (typ == Sendung3PositionTyp.Artikel)
            {
                Netto = Netto + (masse_kg * mengeInSendungPosition);
            }
            else if (typ == Sendung3PositionTyp.Verpackung)
            {
                AnzahlPackstücke = AnzahlPackstücke + (int)mengeInSendungPosition;
                foreach (Sendung3Position pos in positionen)
                {
                    pos.GetGewicht(ref Brutto, ref Netto, ref AnzahlPackstücke);
                }
            }
        }

        /// <summary>
        /// Gibt die höchste Positionsnummer unterhalb dieser Position zurück.
        /// </summary>
        public int GetHöchstePositionsnummer()
        {
            // Returns 0 when there are no children, so the first new child gets number 1.
            if (positionen == null)
            {
                return 0;
            }
            int Ret = 0;
            foreach (Sendung3Position pos in positionen)
            {
                if (pos.Positionsnummer > Ret)
                {
                    Ret = pos.Positionsnummer;
                }
            }
            return Ret;
        }

        /// <summary>
        /// Gibt die Sendung3Position nach dieser in der Liste zurück.
        /// </summary>
        public Sendung3Position GetNächstePosition(Sendung3Position Pos)
        {
            if (positionen.Count == 0)
            {
                return null;
            }
            // Returns Pos itself when it is the last child or not a child at all. Null is returned
            // only when there are no children.
            for (int idx = 0; idx < positionen.Count - 1; idx++)
            {
                if (positionen[idx] == Pos)
                {
                    return positionen[idx + 1];
                }
            }
            return Pos;
        }

        /// <summary>
        /// Gibt die Sendung3Position vor dieser in der Liste zurück.
        /// </summary>
        public Sendung3Position GetVorherigePosition(Sendung3Position Pos)
        {
            if (positionen.Count == 0)
            {
                return null;
            }
            // Mirrors GetNächstePosition: the first child and unknown positions return themselves.
            for (int idx = positionen.Count - 1; idx > 0; idx--)
            {
                if (positionen[idx] == Pos)
                {
                    return positionen[idx - 1];
                }
            }
            return Pos;
        }

        public bool InsertIntoPositionen(Sendung3Position Position)
        {
            // Refuses a position whose ID equals this position's ID or any ancestor's, since that
            // would close a cycle.
            if (InTree(Position.id))
            {
                return false;
            }
            foreach (Sendung3Position pos in positionen)
            {
                // Duplicates are detected by ID, so two positions that both still have ID 0 count
                // as the same.
                if (pos.ID == Position.ID)
                {
                    return false;
                }
            }
            // Inserts after the last child with a smaller number, so a new entry goes in front of
            // existing equal numbers. For example, [1,2,2,3] plus a 2 becomes [1,2(new),2,2,3].
            for (int idx = positionen.Count - 1; idx >= 0; idx--)
            {
                if (positionen[idx].Positionsnummer < Position.Positionsnummer)
                {
                    positionen.Insert(idx + 1, Position);
                    return true;
                }
            }
            positionen.Insert(0, Position);
            return true;
        }

        /// <summary>
        /// Prüft, ob die angegebene ID zu dieser oder einer übergeordneten Position gehört
        /// </summary>
        public bool InTree(int Sendung3PositionID)
        {
            // Walks up through package parents; the shipment ends the chain.
            return Sendung3PositionID == id || parent is Sendung3Position && ((Sendung3Position)parent).InTree(Sendung3PositionID);
        }

        /// <summary>
        /// Prüft, ob diese Position teilbar ist
        /// </summary>
        public bool IstTeilbar()
        {
            if (typ == Sendung3PositionTyp.Artikel)
            {
                return true;
            }
            // A package is divisible only with more than one unit and no nested package, because
            // splitting shares out its direct children.
            if (typ == Sendung3PositionTyp.Verpackung && einzelmenge > 1)
            {
                foreach (Sendung3Position pos in positionen)
                {
                    if (pos.typ == Sendung3PositionTyp.Verpackung)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prüft, ob die Position verbunden werden kann.
        /// </summary>
        public bool IstVerbindbar(Sendung3Position Pos)
        {
            return IstVerbindbar(Pos, true);
        }
        private bool IstVerbindbar(Sendung3Position Pos, bool GleicheParents)
        {
            // The public overload also requires the same parent. Verbinde and the recursive child
            // check skip that test.
            if (typ != Pos.typ || variantenID != Pos.variantenID || ColChargennummer != Pos.ColChargennummer ||
                lieferscheinID != Pos.lieferscheinID || sendung3ID != Pos.sendung3ID || ekpID != Pos.ekpID || (GleicheParents && parentID != Pos.parentID))
            {
                return false;
            }
            int NKS = ZephirEinrichtung.GetEinrichtung().MengenangabenNKS;
            // Children are compared pairwise by index, so both packages must hold them in the same
            // order. Any nested package blocks the join, and Einzelmengen are compared after
            // rounding to the configured decimals.
            if (typ == Sendung3PositionTyp.Verpackung && positionen.Count == Pos.positionen.Count)
            {
                for (int idx = 0; idx < positionen.Count; idx++)
                {
					if (positionen[idx].typ == Sendung3PositionTyp.Verpackung || Math.Round(positionen[idx].Einzelmenge, NKS) != Math.Round(Pos.positionen[idx].Einzelmenge, NKS) || !positionen[idx].IstVerbindbar(Pos.positionen[idx], false))
					{
						return false;
					}
                }
            }
            // Child counts must match for every type, so packages with differing counts return
            // false without the pairwise loop.
            return positionen.Count == Pos.positionen.Count;
        }

        /// <summary>
        /// Lädt die zugehörige Beleg-PositionSendungsPosition zuo
        /// </summary>
        public void LadePositionen(FolgeArtikelPosition BelegPosition)
		{
			zuordnungen = BelegPositionSendungPositionZuo.GetZuordnungen(this, BelegPosition.ID);
		}

        /// <summary>
        /// Ruft die Sachnummerdes Kunden aus der varianten und VDA4905zuordnungsDB d.h. aus den relevanten Systemparametern ab.
        /// </summary>
        public string LadeSachnummer()
        {
            // Without a variant, only the override is available. Otherwise the standard number is
            // reloaded for the Verladung's master customer and the effective number is returned.
            if (variantenID == 0)
            {
                return sachnrLokal;
            }
            sachnr = Variante.GetVDAsachnummerAusVariantenID(Verladung.MasterKundenID, variantenID, true);
            return Sachnummer;
        }

        public void LieferscheinZuweisen()
        {
            // Only article positions with a purchase link and no delivery note get one; the rest
            // of the subtree is still visited.
            if (typ == Sendung3PositionTyp.Artikel && lieferscheinID == 0 && ekpID > 0)
            {
                Sendung3 S = Sendung;
                // Reads the document number, address, VDA code and extra data of the purchase
                // position. Two further note fields come from the out values of
                // VDAdatenAusKundenposition.
                string Command = "SELECT fb.belegnummer,la.avdacode,p.akundenpositionsnummer,l.akrzzeichen,a.apostfach,a.astrasse,a.aplz,a.aort, ansp.aVDAzusatzdaten " +
                                "FROM einkaufartikelpositionen e " +
                                    "JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=e.bestellungartikelpositionenid AND e.einkaufartikelpositionenid=" + ekpID.ToString() + " " +
                                    "LEFT JOIN bestellunglieferanschriften la ON la.bestellunglieferanschriftenid=p.lieferanschriftid " +
                                    "LEFT JOIN anschrift a ON la.anschriftid=a.anschriftid " +
                                    "LEFT JOIN einkaufbeleg fb ON e.belegid=fb.belegid " +
                                    "LEFT JOIN Ansprechpartner ansp ON fb.AnspID = ansp.AnspID " +
                                    "LEFT JOIN land l ON l.landid=a.landid";
                using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(Command))
                {
                    if (reader.Read())
                    {
                        VDAverwendungsschlüssel dummy;
                        string dummy1, dummy2;
						BasisArtikelPosition.VDAdatenAusKundenposition(reader.GetNullsafeString("akundenpositionsnummer"), out dummy2, out dummy1, out dummy);
						lieferschein = Sendung3Lieferschein.LadeLieferschein(reader.GetInt64("belegnummer").ToString(), reader.GetNullsafeString("apostfach"), reader.GetNullsafeString("astrasse"), reader.GetNullsafeString("aplz"), reader.GetNullsafeString("aort"), dummy1, dummy2, reader.GetNullsafeString("aVDAzusatzdaten"), reader.GetNullsafeString("avdacode"), VDAversandart.Kein, S.ID, true);
                    }
                    else
                    {
                        // With no matching row, an empty note for this shipment is loaded instead,
                        // so the position still receives a note ID.
                        lieferschein = Sendung3Lieferschein.LadeLieferschein("", "", "", "", "", "", "", "", "", VDAversandart.Kein, S.ID, true);
                    }
                }
                // The note is registered with the shipment and the row is saved straight away.
                lieferscheinID = lieferschein.ID;
                SetModified();
                S.AddLieferschein(lieferschein);
                Save();
            }
            foreach (Sendung3Position pos in positionen)
            {
                pos.LieferscheinZuweisen();
            }
        }

        public List<Sendung3Position> ParentTree(bool MitPackhilfsmitteln, bool PackHilfsmittelVorVerpackung)
        {
            List<Sendung3Position> list = new List<Sendung3Position>();
            // AddToParentTree yields innermost-first order; reversing it puts the outermost
            // package first.
            AddToParentTree(list, MitPackhilfsmitteln);
            List<Sendung3Position> ReversedList = new List<Sendung3Position>(list.Count);
            for (int idx = list.Count - 1; idx >= 0; idx--)
            {
                ReversedList.Add(list[idx]);
            }
            if (MitPackhilfsmitteln)
            {
                if (PackHilfsmittelVorVerpackung)
                {
                    // Moves every packing aid after the first entry to the front while keeping
                    // everything else in order.
                    for (int idx = 1; ReversedList.Count > idx; idx++)
                    {
                        if (ReversedList[idx].typ == Sendung3PositionTyp.Packhilfsmittel)
                        {
                            Sendung3Position pos = ReversedList[idx];
                            ReversedList.RemoveAt(idx);
                            ReversedList.Insert(0, pos);
                        }
                    }
                }
                else
                {
                    if (ReversedList.Count > 1)
                    {
                        // Moves the run of packing aids just before the last entry behind it. For
                        // example, [V, H1, H2, P] becomes [V, P, H1, H2], and the run stops at the
                        // first non-packing aid.
                        for (int idx = ReversedList.Count - 2; idx >= 0; idx--)
                        {
                            if (ReversedList[idx].typ != Sendung3PositionTyp.Packhilfsmittel)
                            {
                                break;
                            }
                            Sendung3Position pos = ReversedList[idx];
                            ReversedList.RemoveAt(idx);
                            ReversedList.Insert(idx + 1, pos);                            
                        }
                    }
                }
            }
            return ReversedList;
        }
        /// <summary>
        /// Ermittelt die übergeordneten Positionen für den VDA-4913-Export und teilt dabei Masterverpackungen in einzelne Packstücke auf.
        /// </summary>
        public List<Sendung3Position> ParentTreeFür_VDA4913_Export(IntWrapper Wrapper, List<Sendung3Position> Packpositionen)
        {
            //Get list with all relevant parents
            List<Sendung3Position> list = ParentTree(true, false);
            List<Sendung3Position> newList = new List<Sendung3Position>();
            //Split the first master-Packstück into single Packstücke, if there is any
            for (int idx = 0; idx < list.Count; idx++)
            {
                // Only the outermost master package is split; everything below it is handled by
                // the recursive helper. A list without a master is returned unchanged.
                if (list[idx].IstMasterVerpackungsPosition)
                {
                    newList.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export(list[idx], list, Wrapper, Packpositionen));
                    break;
                }
            }
            if (newList.Count == 0){ newList = list; }
            return newList;
        }

        /// <summary>
        /// Vergibt die Positionsnummern unterhalb dieser Position neu.
        /// </summary>
        public void PositionsnummernNeuVergeben()
        {
            // Numbers become 1..n in list order at every level, closing gaps and removing
            // duplicates.
            for (int idx = 0; idx < positionen.Count; idx++)
            {
                positionen[idx].Positionsnummer = idx + 1;
                if (positionen[idx].positionen.Count > 0)
                {
                    positionen[idx].PositionsnummernNeuVergeben();
                }
            }
        }

        public void Discard()
        {
            // New positions are deleted from the database. Saved ones reload their numbers and
            // discard their children, dropping those that ended up deleted. Field values are not
            // reloaded here.
            if (IsNew)
            {
                Delete();
            }
            else
            {
                ReloadZugeordneteNummern();
                for (int idx = positionen.Count - 1; idx >= 0; idx--)
                {
                    Sendung3Position pos = positionen[idx];
                    pos.Discard();
                    if (pos.Deleted)
                    {
                        positionen.RemoveAt(idx);
                    }
                }
            }
            modified = false;
        }

        public void ReloadZugeordneteNummern()
        {
            SortedList<int, Sendung3Position> Liste = new SortedList<int, Sendung3Position>();
            // Uses a single-entry list keyed by ID, so the shared loader fills sczNummern for this
            // position only.
            Liste.Add(id, this);
            sczNummern.Clear();
            Sendung3Position2Nummer.LadeNummern(Liste);
        }

        public void RemovePosition(Sendung3Position Position)
        {
            // Removes the position from the list only; the database row remains.
            for (int idx = 0; idx < positionen.Count; idx++)
            {
                if (positionen[idx] == Position)
                {
                    positionen.RemoveAt(idx);
                }
            }
        }

        public void RequestPosNum(int PosNum)
        {
            // Renumbering first makes every index equal its number minus 1. For example, moving
            // number 4 to 2 among 1..5 shifts index 3 to index 1, and the second renumbering gives
            // the moved child 2.
            if (PosNum != positionsnummer)
            {
                parent.PositionsnummernNeuVergeben();
                parent.VerschiebePositionIndex(positionsnummer - 1, PosNum - 1);
                parent.PositionsnummernNeuVergeben();
            }
        }

        public void Save()
        {
            // Nothing is written without a parent, without a change, or after deletion, but the
            // children are saved in every case.
            if (parent != null && (modified || modifiedPosition) && !deleted)
            {
                // The old ID is restored if the write fails, so a failed insert leaves the
                // position still counting as new.
                int AlteID = id;
                try
                {
                    dbConn.BeginTransaction_OBSOLETE();
                    sachnrLokal = sachnrLokal.Trim();
                    // Positions without a label store an empty Packstück range.
                    bool OhneLabel = labelkennung == VDAlabelkennung.keine;
                    Parameter[] Werte = new Parameter[]
                    {
                        new Parameter("parentid", parentID > 0 ? parentID : null),
                        new Parameter("variantenid", variantenID > 0 ? variantenID : null),
                        new Parameter("einkaufartikelpositionenid", ekpID > 0 ? ekpID : null),
                        new Parameter("sendung3lsid", lieferscheinID > 0 ? lieferscheinID : null),
                        new Parameter("lagerplatzid", lagerplatzID > 0 ? lagerplatzID : null),
                        new Parameter("datehaltbar", mhd == DateTime.MinValue ? null : mhd),
                        new Parameter("fpmenge", mengeGeändert ? einzelmenge : Einzelmenge),
                        new Parameter("fpmengeinsendung", mengeGeändert ? mengeInSendungPosition : MengeInSendungPosition),
                        new Parameter("psnVon", OhneLabel ? 0 : psnVon),
                        new Parameter("psnBis", OhneLabel ? 0 : psnBis),
                        new Parameter("sendung3id", sendung3ID),
                        new Parameter("vdaschl", VDAschlüssel),
                        new Parameter("elabelkennung", LabelKennungDB),
                        new Parameter("aaenderung", änderungsgrund),
                        new Parameter("etyp", typ.ID),
                        new Parameter("position", positionsnummer),
                        new Parameter("avolleposition", VollePositionsnummer),
                        new Parameter("barchiv", Verladung.Archiviert),
                        new Parameter("aartikelnummer", artikelnummer),
                        new Parameter("aartikelnummer2", artikelnummer2),
                        new Parameter("abez1", bezeichnung),
                        new Parameter("abez2", bezeichnung2),
                        new Parameter("aBestellnummer", Bestellnummer),
                        new Parameter("fpmasse", masse_kg),
                        new Parameter("asachnummerbackup", sachnrLokal),
                        new Parameter("akommentar", kommentar)
                    };
                    // InsertValues_ID returns the new key, which becomes the position's ID.
                    if (IsNew)
                    {
                        id = dbConn.InsertValues_ID("sendung3position", Werte);
                    }
                    else
                    {
                        dbConn.UpdateValues("sendung3position", "sendung3positionid=" + id.ToString(), Werte);
                    }
                    dbConn.Commit_OBSOLETE();
                }
                catch
                {
                    dbConn.Rollback_OBSOLETE();
                    id = AlteID;
                    throw;
                }
            }
            foreach (Sendung3Position pos in positionen)
            {
                // A changed quantity here changes the totals below, so children are forced to
                // rewrite their quantities.
                if (mengeGeändert)
                {
                    pos.mengeGeändert = true;
                    pos.modified = true;
                }
                pos.Save();
                // Children have their flags reset right after saving. This position's own flags
                // stay set until SpeichernAbschließen is called on it.
                pos.SpeichernAbschließen();
            }
        }

        public void SavePosNum()
        {
            // Writes the position number and full number unconditionally and outside a
            // transaction, then recurses. Children are rewritten too because their full numbers
            // include this one.
            Parameter[] Werte = new Parameter[]
            {
                new Parameter("position", positionsnummer),
                new Parameter("avolleposition", VollePositionsnummer)
            };
            dbConn.UpdateValues("sendung3position", "sendung3positionid=" + id.ToString(), Werte);
            modifiedPosition = false;
            foreach (Sendung3Position pos in positionen)
            {
                pos.SavePosNum();
            }
        }

        /// <summary>
        /// Legt die Maße und den Stapelfaktor im Änderungsgrund ab
        /// </summary>
        public void SetMaße(int Länge, int Breite, int Höhe, int Stapelfaktor)
        {
            // Only packages and packing aids store dimensions, and modified is not set. Example:
            // 1200 x 800 x 1000 with factor 3 gives "3120008001000". Each dimension must stay
            // within 0..9999 to parse back unchanged.
            if (typ == Sendung3PositionTyp.Verpackung || typ == Sendung3PositionTyp.Packhilfsmittel)
            {
                änderungsgrund = (1000000000000L * Stapelfaktor + 100000000L * Länge + 10000L * Breite + Höhe).ToString();
            }
        }

        public void SetEnumLabelkennung(EnumLabelkennung K, bool Auto)
        {
            // Requesting automatic when already automatic, or the same manual value again, does
            // nothing. Switching to automatic still stores K in eLabel.
            if ((Auto && bLabelAuto) || (Auto == bLabelAuto && K == eLabel))
            {
                return;
            }
            eLabel = K;
            bLabelAuto = Auto;
            SetModified();
        }

        public void SetLieferscheinBeimLaden(SortedList<int, Sendung3Lieferschein> List)
        {
            // Resolves the stored ID to a loaded note object. Packing aids and their subtrees are
            // skipped.
            if (lieferscheinID != 0 && List.ContainsKey(lieferscheinID))
            {
                lieferschein = List[lieferscheinID];
            }
            foreach (Sendung3Position pos in positionen)
            {
                if (pos.typ != Sendung3PositionTyp.Packhilfsmittel)
                {
                    pos.SetLieferscheinBeimLaden(List);
                }
            }
        }

        public void SetModified()
        {
            modified = true;
        }

        internal void SetNewParent(IVersendungPosition NewParent)
        {
            // parentID is updated before LieferscheinZuweisen can save the row, so that save
            // writes the new parent.
            parent = NewParent;
            parentID = NewParent is Sendung3Position ? ((Sendung3Position)NewParent).ID : 0;
            modified = true;
            Sendung3 S = Sendung;
            // Only a move to another shipment reassigns delivery notes and re-parents the children
            // to carry the new shipment ID. Within the same shipment, children are left as they
            // are.
            if (sendung3ID != S.ID)
            {
                sendung3ID = S.ID;
                SetModified();
                if (typ == Sendung3PositionTyp.Artikel)
                {
                    // Without a note, one is derived from the purchase data. With a note, an
                    // equivalent note is loaded for the new shipment from the old note's fields.
                    if (lieferschein == null)
                    {
                        lieferscheinID = 0;
                        LieferscheinZuweisen();
                    }
                    else
                    {
                        lieferschein = Sendung3Lieferschein.LadeLieferschein(lieferschein.LieferscheinNr, lieferschein.Postfach, lieferschein.Straße, lieferschein.PLZ, lieferschein.Ort, lieferschein.LagerKunde, lieferschein.ZeichenKunde, lieferschein.Zusatzdaten, lieferschein.VDAcode, lieferschein.Versandart, sendung3ID, true);
                        lieferscheinID = lieferschein.ID;
                        S.AddLieferschein(lieferschein);
                    }
                }
                foreach (Sendung3Position pos in positionen)
                {
                    pos.SetNewParent(this);
                }
            }
        }

        public void SetSachnummerAusArtikel(string Sachnummer, bool Aktivieren)
        {
            // Changes the standard number only; modified is not set. Aktivieren drops the override
            // so the standard number takes effect.
            sachnr = Sachnummer;
            if (Aktivieren)
            {
                sachnrLokal = "";
            }
        }

        public void SpeichernAbschließen()
        {
            // Marks the in-memory state as saved. The constructor and Save's child loop call it
            // after writing.
            BeimVerwerfenLöschen = false;
            modified = false;
            modifiedPosition = false;
        }

        public void SofortLöschen(Sendung3Position Position)
        {
            // Removes the position from the list and deletes its row at once, outside any save.
            for (int idx = 0; idx < positionen.Count; idx++)
            {
                if (positionen[idx] == Position)
                {
                    positionen.RemoveAt(idx);
                    Position.Delete();
                }
            }
        }

        /// <summary>
        /// Verbindet die übergebene Position mit dieser Position.
        /// </summary>
        public bool Verbinde(Sendung3Position Pos)
        {
            if (!IstVerbindbar(Pos, false))
            {
                return false;
            }
            // Combined total before the merge, used to size the Packstück range below.
            decimal GesamtMenge = mengeInSendungPosition + Pos.mengeInSendungPosition;
            if (typ == Sendung3PositionTyp.Verpackung)
            {
                // Adjacent ranges are joined: 1..3 with 4..5 becomes 1..5. Otherwise the range
                // starts at the higher start and is sized to the total; for example, 1..3 and
                // 10..11 give 10..14.
                if (psnBis + 1 == Pos.psnVon)
                {
                    psnBis = Pos.psnBis;
                }
                else if (Pos.psnBis + 1 == psnVon)
                {
                    psnVon = Pos.psnVon;
                }
                else
                {
                    if (psnVon < Pos.psnVon)
                    {
                        psnVon = Pos.psnVon;
                    }
                    psnBis = psnVon - 1 + (int)GesamtMenge;
                }
            }
            Sendung.SetModified();
            // The other position's numbers are added onto matching entries or appended, then all
            // numbers are saved for this position. The other position itself is not removed here.
            foreach (Sendung3Position2Nummer nummer in Pos.sczNummern)
            {
                bool Gefunden = false;
                foreach (Sendung3Position2Nummer eigene in sczNummern)
                {
                    if (eigene.IsNummernGleich(nummer))
                    {
                        eigene.Menge += nummer.Menge;
                        Gefunden = true;
                        break;
                    }
                }
                if (!Gefunden)
                {
                    sczNummern.Add(nummer);
                }
            }
            Sendung3Position2Nummer.Save(this);
            // Articles add their totals. Packages add their units and join their children pairwise
            // by index.
            if (typ == Sendung3PositionTyp.Artikel)
            {
                MengeInSendungPosition += Pos.MengeInSendungPosition;
            }
            else
            {
                Einzelmenge += Pos.Einzelmenge;
                for (int idx = 0; idx < positionen.Count && idx < Pos.positionen.Count; idx++)
                {
                    positionen[idx].Verbinde(Pos.positionen[idx]);
                }
            }
            PackmittelLagerverwaltung.ÄnderePositionID(Pos.id, id);
            modified = true;
            zuordnungen = BelegPositionSendungPositionZuo.GetZuordnungen(this, FolgebelegPositionID);
            return true;
        }

        private List<Sendung3Position> VerpackungsMasterAufteilenFür_VDA4913_Export(Sendung3Position Master, List<Sendung3Position> Liste, IntWrapper IDwrapper, List<Sendung3Position> Packpositionen)
        {
            List<Sendung3Position> ret = new List<Sendung3Position>();
            SortedList<int, IntWrapper> Packstücknummern = new SortedList<int, IntWrapper>();
            IntWrapper Current;
            List<Sendung3Position> FindeGleiche;
            // If the master already appears in the export list (same ID and article state), those
            // entries and their subtrees are reused instead of copied again.
            FindeGleiche = Master.FindeGleicheSendungsPositionenMitID(Packpositionen);
            if (FindeGleiche.Count == 0)
            {
                // Otherwise one copy is made per unit. A counter per source ID gives the copies
                // consecutive Packstück numbers; for example, psnVon 5 with three units gives 5, 6
                // and 7.
                for (int i = 0; i < Master.einzelmenge; i++)
                {
                    // Copies of a multi-unit master pass this flag on, so copies of their
                    // non-master children are matched by VDA 4913 ID.
                    bool Mittlere = Master.einzelmenge > 1;
                    Sendung3Position flach = Master.FlacheKopie(Mittlere);
                    // Pre-increments the shared counter here, as the recursive path does, so
                    // every copy gets its own ID.
                    flach.ID_FürVda4913 = ++IDwrapper.Value;
                    if (!Packstücknummern.TryGetValue(Master.ID, out Current))
                    {
                        Current = new IntWrapper();
                        Packstücknummern.Add(Master.ID, Current);
                    }
                    flach.psnVon += Current.Value;
                    flach.psnBis = flach.psnVon;
                    flach.Einzelmenge = 1;
                    ret.Add(flach);
                    Current.Value++;
                    // The copy keeps the original's ID, so entries whose parent is the original
                    // are recursed with the copy as their new parent.
                    foreach (Sendung3Position pos in Liste)
                    {
                        if (pos.Parent is Sendung3Position && pos.Parent.ID == Master.ID)
                        {
                            ret.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(flach, pos, Liste, Packstücknummern, IDwrapper, Packpositionen));
                        }
                    }
                }
            }
            else
            {
                foreach (Sendung3Position pos in FindeGleiche)
                {
                    ret.Add(pos);
                    foreach (Sendung3Position pos2 in Liste)
                    {
                        if (pos2.Parent.ID == pos.ID)
                        {
                            ret.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(pos, pos2, Liste, Packstücknummern, IDwrapper, Packpositionen));
                        }
                    }
                }
            }
            return ret;
        }

        private List<Sendung3Position> VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(Sendung3Position Parent, Sendung3Position Position, List<Sendung3Position> Liste, SortedList<int, IntWrapper> Packstücknummern, IntWrapper IDwrapper, List<Sendung3Position> Packpositionen)
        {
            IntWrapper Current = null;
            List<Sendung3Position> ret = new List<Sendung3Position>();
            List<Sendung3Position> FindeGleiche = new List<Sendung3Position>();
            // Nested masters are split like the outer one, each copy hanging under the given
            // parent.
            if (Position.IstMasterVerpackungsPosition)
            {
                FindeGleiche = Position.FindeGleicheSendungsPositionenMitID(Packpositionen);
                if (FindeGleiche.Count == 0)
                {
                    for (int i = 0; i < Position.Einzelmenge; i++)
                    {
                        bool Mittlere = Position.einzelmenge > 1;
                        Sendung3Position flach = Position.FlacheKopie(Mittlere);
                        flach.ID_FürVda4913 = ++IDwrapper.Value;
                        if (!Packstücknummern.TryGetValue(Position.ID, out Current))
                        {
                            Current = new IntWrapper();
                            Packstücknummern.Add(Position.ID, Current);
                        }
                        flach.psnVon += Current.Value;
                        flach.psnBis = flach.psnVon;
                        flach.parent = Parent;
                        flach.Einzelmenge = 1;
                        ret.Add(flach);
                        foreach (Sendung3Position pos in Liste)
                        {
                            if (pos.Parent.ID == flach.ID)
                            {
                                ret.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(flach, pos, Liste, Packstücknummern, IDwrapper, Packpositionen));
                            }
                        }
                        Current.Value++;
                    }
                }
                else
                {
                    foreach (Sendung3Position pos in FindeGleiche)
                    {
                        ret.Add(pos);
                        foreach (Sendung3Position pos2 in Liste)
                        {
                            if (pos2.Parent.ID == pos.ID)
                            {
                                ret.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(pos, pos2, Liste, Packstücknummern, IDwrapper, Packpositionen));
                            }
                        }
                    }
                }
            }
            else
            {
                // Other positions are matched by VDA 4913 ID when flagged, otherwise by database
                // ID; existing matches are reused with their subtrees.
                FindeGleiche = Position.bID_FürVda4913Benutzen ? Position.FindeGleicheSendungsPositionenMitVdaID(Packpositionen) : Position.FindeGleicheSendungsPositionenMitID(Packpositionen);
                if (FindeGleiche.Count == 0)
                {
                    // Articles without a match produce no entry.
                    if (Position.typ != Sendung3PositionTyp.Artikel)
                    {
                        Sendung3Position flach = Position.FlacheKopie(Parent.bID_FürVda4913Benutzen);
                        // Non-master copies share the VDA 4913 ID of the copy they hang under.
                        flach.ID_FürVda4913 = Parent.ID_FürVda4913;
                        if (flach.typ == Sendung3PositionTyp.Verpackung)
                        {
                            if (!Packstücknummern.TryGetValue(Position.ID, out Current))
                            {
                                Current = new IntWrapper();
                                Packstücknummern.Add(Position.ID, Current);
                            }
                            flach.psnVon += Current.Value;
                            // A package copy keeps all its units in one range. For example, offset
                            // 2 and Einzelmenge 3 on psnVon 1 give 3..5, and the counter then
                            // advances by 3.
                            flach.psnBis = flach.psnVon + (((int)Math.Round(flach.Einzelmenge)) - 1);
                        }
                        flach.parent = Parent;
                        ret.Add(flach);
                        foreach (Sendung3Position pos in Liste)
                        {
                            if (pos.Parent.ID == flach.ID)
                            {
                                ret.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(flach, pos, Liste, Packstücknummern, IDwrapper, Packpositionen));
                            }
                        }
                        if (Current != null)
                        {
                            Current.Value += (int)Math.Round(flach.Einzelmenge);
                        }
                    }
                }
                else
                {
                    foreach (Sendung3Position pos in FindeGleiche)
                    {
                        ret.Add(pos);
                        foreach (Sendung3Position pos2 in Liste)
                        {
                            if (pos2.Parent.ID == pos.ID)
                            {
                                ret.AddRange(VerpackungsMasterAufteilenFür_VDA4913_Export_Rekursiv(pos, pos2, Liste, Packstücknummern, IDwrapper, Packpositionen));
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Vewrschiebt die Position im Level unterhalb der aktuellen Position.
        /// </summary>
        public void VerschiebePositionIndex(int IndexAlt, int IndexNeu)
        {
            // An invalid old index is ignored; the new index is clamped to the list bounds.
            if (positionen.Count <= IndexAlt || IndexAlt < 0)
            {
                return;
            }
            IndexNeu = Math.Max(0, Math.Min(positionen.Count - 1, IndexNeu));
            Sendung3Position tmp = positionen[IndexAlt];
            positionen.RemoveAt(IndexAlt);
            positionen.Insert(IndexNeu, tmp);
        }

        /// <summary>
        /// Erstellt die Daten für den Warenanhänger dieser Verpackung.
        /// </summary>
        public Druck_Warenanhänger WarenanhängerErstellen(string LieferantBezeichnung, string LieferantAdresse)
        {
            // Only packages with content produce a label; a package without any identifiable
            // article also yields null.
            if (typ != Sendung3PositionTyp.Verpackung || positionen.Count == 0)
            {
                return null;
            }
            bool GemischtesPackstück;
            int Artikel_ID = 0;
            string DirektartikelBezeichnung = "";
            Sendung3Position ArtikelPosition = null;
            string ChargenNr;
            string Änderung;
            decimal Füllmenge;
            ZephirDate MHD;
            GemischtesPackstück = false;
            ChargenNr = "";
            Änderung = "";
            MHD = null;
            Variante.CacheDataFromDB = true;
            try
            {
                ErmittleLabeltypFürDruck(ref Artikel_ID, ref DirektartikelBezeichnung, ref ArtikelPosition, ref GemischtesPackstück, ref ChargenNr, ref Änderung, ref MHD);
            }
            finally
            {
                Variante.CacheDataFromDB = false;
            }
            if (ArtikelPosition == null)
            {
                return null;
            }
            // With an override set, the standard number is reloaded first; the printed part number
            // is the effective one either way.
            if (sachnrLokal != "")
            {
                LadeSachnummer();
            }
            Druck_Warenanhänger LabelClass = new Druck_Warenanhänger();
            LabelClass.Labelkennung = labelkennung;
            string ls = Sendung3Lieferschein.KundenNrBezAusLieferschein(ArtikelPosition.HauptbelegPositionID);
            // Takes the second CRLF-separated line as the receiver, falling back to the shipment
            // customer's name when that line is empty.
            string vKunde = ls.Split(new string[] {"\r\n"}, StringSplitOptions.None)[1];
            LabelClass.Empfänger = vKunde != string.Empty ? vKunde : this.Sendung.SendungKundeBez;
            // Street and town are printed only when the article's note carries a plant code.
            if (ArtikelPosition.Lieferschein != null && ArtikelPosition.Lieferschein.VDAwerk != "")
            {
                LabelClass.EmpfängerStrasse = ArtikelPosition.Lieferschein.Straße;
                LabelClass.EmpfängerOrt = ArtikelPosition.Lieferschein.PLZ + " " + ArtikelPosition.Lieferschein.Ort;
            }
            LabelClass.Lieferant1 = LieferantBezeichnung;
            LabelClass.Lieferant2 = LieferantAdresse;
            LabelClass.Abladestelle = ArtikelPosition.Lieferschein?.VDAabladestelle ?? "";
            LabelClass.PackmittelNummer = Sachnummer;
            LabelClass.LieferantenNr = Verladung.Sendernummer;
            LabelClass.HerstellerNummer = ArtikelPosition.artikel == null ? ArtikelPosition.ColHerstellerNr : ArtikelPosition.artikel.Herstellernummer;
            // Adds the units of nested packages with content at any depth. Without nested
            // packages, the label counts one Packstück.
            if (VerpackungPositionen.Count > 0)            
            {
                foreach (Sendung3Position vPosition in VerpackungPositionen)
                {
                    if (vPosition.positionen.Count > 0)
                    {
                        LabelClass.AnzahlPackstücke += (int)vPosition.einzelmenge;
                    }
                }
            }
            else
            {
                LabelClass.AnzahlPackstücke = 1;
            }
            // Mixed packages, and a manual kennung with underlying value 0, print "Mischsendung"
            // and no article details.
            if (GemischtesPackstück || (int)eLabel == 0 && !bLabelAuto)
            {
                LabelClass.SachnummerKunde = "Mischsendung";
                // Automatic mode forces G; a manual kennung is printed as set.
                LabelClass.LabelkennungCode = bLabelAuto ? EnumLabelkennung.G : eLabel;
                LabelClass.LieferscheinNummer = ArtikelPosition.FolgebelegNummer.ToString();
            }
            else
            {
                if (ArtikelPosition.sachnrLokal != "")
                {
                    ArtikelPosition.LadeSachnummer();
                }
                EnumLabelkennung Labelkennung = ErmittleLabelSingleOderMaster();
                // The fill quantity is per unit of this package; for example, 600 article units
                // over a total of 3 give 200.
                Füllmenge = FüllMengeBestimmen(this, true);
                LabelClass.LabelkennungCode = Labelkennung;
                // A manual kennung overrides the detected S or M.
                if (!bLabelAuto)
                {
                    LabelClass.LabelkennungCode = eLabel;
                }
                if (mengeInSendungPosition > 0)
                {
                    Füllmenge /= mengeInSendungPosition;
                }
                
                LabelClass.Verwschl = ArtikelPosition.verwendungsschlüssel.Code.ToString();
                LabelClass.LieferscheinNummer = ArtikelPosition.FolgebelegNummer.ToString();
                LabelClass.SachnummerKunde = ArtikelPosition.Sachnummer.Trim();
                LabelClass.Füllmenge = Füllmenge;
                LabelClass.ArtikelBezeichnung = ArtikelPosition.bezeichnung;
                LabelClass.SachnummerLieferant = ArtikelPosition.Artikelnummer;
                LabelClass.ChargenNr = ChargenNr;
                LabelClass.MHD = MHD;
                LabelClass.Änderung = Änderung;
                LabelClass.Lagerort = ArtikelPosition.Lieferschein?.LagerKunde ?? "";
                LabelClass.Zeichenkunde = ArtikelPosition.Lieferschein?.ZeichenKunde ?? "";     
            }

			decimal Brutto = 0;
			decimal Netto = 0;
			int AnzahlPakstücke = 0;
            GetGewicht(ref Brutto, ref Netto, ref AnzahlPakstücke);
            // Weights are printed only when the gross weight rounds above 0.0 at one decimal.
            if (Math.Round(Brutto, 1) > 0)
            {
                LabelClass.MasseBrutto = Brutto.ToString("n1");
                LabelClass.MasseNetto = Netto.ToString("n1");
            }
			return LabelClass;
        }

        /// <summary>
        /// Übernimmt Werte aus P und überschreibt this
        /// </summary>
        public bool WerteÜbernehmenZumTeilen(Sendung3Position P, decimal MengeInPositionP, decimal MengeInPositionThis)
        {
            return WerteÜbernehmenZumTeilen(P, MengeInPositionP, MengeInPositionThis, false);
        }
        private bool WerteÜbernehmenZumTeilen(Sendung3Position P, decimal MengeInPositionP, decimal MengeInPositionThis, bool Rekursiv)
        {
            // Shares of the whole for each side, used for the children below; for example, 6
            // staying and 4 moving give 0.6 and 0.4.
            decimal AT = MengeInPositionP / (MengeInPositionP + MengeInPositionThis);
            decimal AH = MengeInPositionThis / (MengeInPositionP + MengeInPositionThis);
            // this receives the split-off part of P, so both must have the same type and P must be
            // divisible.
            if (typ != P.typ || !P.IstTeilbar())
            {
                return false;
            }
            if (typ == Sendung3PositionTyp.Verpackung)
            {
                // P keeps the first Packstück numbers and this takes the rest; for example, P
                // 1..10 keeping 6 leaves P 1..6 and this 7..10.
                psnBis = P.psnBis;
                psnVon = (int)Math.Round(MengeInPositionP) + P.psnVon;
                P.psnBis = psnVon - 1;
            }
            // At top level the new part sits beside P. In recursion it stays under the new parent
            // part that ErzeugePosition created.
            if (!Rekursiv){ parent = P.parent; }
            artikel = P.artikel;
            aktVerladung = P.aktVerladung;
            lieferschein = P.lieferschein;
            sendung3ID = P.sendung3ID;
            variantenID = P.variantenID;
            ekpID = P.ekpID;
            // The packed keys and label mode are copied by passing through their encoded forms.
            VDAschlüssel = P.VDAschlüssel;
            LabelKennungDB = P.LabelKennungDB;
            // Setting through the property after the field updates lieferscheinID and marks the
            // row modified when the ID differs.
            Lieferschein = P.lieferschein;
            artikelnummer = P.artikelnummer;
            artikelnummer2 = P.artikelnummer2;
            bezeichnung = P.bezeichnung;
            bezeichnung2 = P.bezeichnung2;
			bestellnummer = P.bestellnummer;
            änderungsgrund = P.änderungsgrund;
            sachnrLokal = P.sachnrLokal;
            sachnr = P.sachnr;
            herstellernummer = P.herstellernummer;
			// The shipment is saved at this point, before numbers and quantities are moved.
			Sendung.SetModified();
			Sendung.Save();
			decimal M = 0;
            // Moves numbers from the end of P's list until this part's quantity is reached,
            // splitting the entry that crosses the limit. For example, [A 5, B 3, C 2] moving 4
            // gives this C 2 and 2 of B, while B keeps 1 in P.
            for (int idx = P.sczNummern.Count - 1; idx >= 0; idx--)
            {
                Sendung3Position2Nummer pos = P.sczNummern[idx];
                M += pos.Menge;
                if (M <= MengeInPositionThis)
                {
                    sczNummern.Insert(0, pos);
                    P.sczNummern.RemoveAt(idx);
                }
                else
                {
                    decimal UeberMenge = M - MengeInPositionThis;
                    decimal DieseMenge = pos.Menge - UeberMenge;
                    pos.Menge = UeberMenge;
                    if (DieseMenge > 0)
                    {
                        Sendung3Position2Nummer neu = new Sendung3Position2Nummer(pos);
                        neu.Menge = DieseMenge;
                        sczNummern.Insert(0, neu);
                    }
                    break;
                }
            }
            Sendung3Position2Nummer.Save(P);
            Sendung3Position2Nummer.Save(this);
            if (typ == Sendung3PositionTyp.Artikel)
            {
                MengeInSendungPosition = MengeInPositionThis;
				P.MengeInSendungPosition = MengeInPositionP;
            }
			else
			{
				// Packages divide by the parent's factor to get units. Each of P's children then
				// gets a new counterpart under this, sized by the shares; for example, a child
				// with 20 moves 8 at shares 0.6 and 0.4.
				Einzelmenge = MengeInPositionThis / parent.FaktorUnterposition;
				P.Einzelmenge = MengeInPositionP / parent.FaktorUnterposition;
				foreach (Sendung3Position DingsPos in P.positionen)
				{
					ErzeugePosition(DingsPos.PositionTyp).WerteÜbernehmenZumTeilen(DingsPos, DingsPos.MengeInSendungPosition * AT, DingsPos.MengeInSendungPosition * AH, true);
				}
			}
			modified = true;
			P.modified = true;
			// Both sides reload their assignments for P's purchase link.
			zuordnungen = BelegPositionSendungPositionZuo.GetZuordnungen(this, P.FolgebelegPositionID);
			P.zuordnungen = BelegPositionSendungPositionZuo.GetZuordnungen(P, P.FolgebelegPositionID);
			return true;
		}

		/// <summary>
		/// Summiert die Liefermengen der Artikelpositionen. Beim Labeldruck werden bei Masterlabels die Mengen untergeordneter Verpackungen mitgezählt; ohne Labeldruck ergibt sich nur bei Singlelabels eine Menge.
        /// </summary>
        public static decimal FüllMengeBestimmen(Sendung3Position Position, bool Labeldruck)
        {
            decimal Füllmenge = 0;
            foreach (Sendung3Position p in Position.Positionen)
            {
                if (p.typ == Sendung3PositionTyp.Artikel)
                {
                    // Articles always count. Sub-packages count only when printing labels and this
                    // package's label is "M".
                    Füllmenge += p.mengeInSendungPosition;
                }
                else if (p.typ == Sendung3PositionTyp.Verpackung & Labeldruck)
                {
                    if (Position.GetEnumLabelkennung(Position.bLabelAuto) == EnumLabelkennung.M)
                    {
                        Füllmenge += FüllMengeBestimmen(p, Labeldruck);
                    }
                }
            }
            // Without label printing, packages detected as M or G return 0 after summing; only S
            // keeps its sum.
            if (!Labeldruck)
            {
                if (Position.GetEnumLabelkennung(Position.bLabelAuto) != EnumLabelkennung.S)
                {
                    Füllmenge = 0;
                }
            }
            return Füllmenge;
        }
        /// <summary>
        /// Lädt alle Positionen der Verladung und ordnet sie ihren Sendungen bzw. übergeordneten Positionen zu
        /// </summary>
        public static void LadePositionen(Verladung Verl)
		{
            // Load returns positions keyed by ID. The loop attaches each one to its shipment or
            // parent, and a position whose parent was not loaded stays unattached.
            SortedList<int, Sendung3Position> Liste = Load(Verl);
			SortedList<int, SortedList<int, BelegPositionSendungPositionZuo>> Zuordnungen = BelegPositionSendungPositionZuo.GetZuordnungen(Verl);
			foreach (Sendung3Position pos in Liste.Values)
			{
				if (pos.parentID == 0)
				{
                        Sendung3 S = Verl.GetSendung(pos.sendung3ID);
						if (S != null)
						{
							// Sorting by Positionsnummer happens on insert, so the ID order of
							// this loop does not matter.
							S.InsertIntoPositionen(pos);
							pos.parent = S;
						}
				}
				else if (Liste.ContainsKey(pos.parentID))
				{
					Liste[pos.parentID].InsertIntoPositionen(pos);
					pos.parent = Liste[pos.parentID];
				}
			}
			// Assignments arrive grouped by position ID; groups for positions that were not loaded
			// are ignored.
			foreach (KeyValuePair<int, SortedList<int, BelegPositionSendungPositionZuo>> pos in Zuordnungen)
			{
				if (Liste.ContainsKey(pos.Key))
				{
					Liste[pos.Key].zuordnungen = pos.Value;
				}
			}
        }

        /// <summary>
        /// Lädt die Sendungpositionen für den Versand
        /// </summary>
        private static SortedList<int, Sendung3Position> Load(Verladung Verl)
        {
            SortedList<int, Sendung3Position> Ret = new SortedList<int, Sendung3Position>();
            // Yields one row per position. The variant and customer part-number joins are
            // optional, and only shipments of this Verladung are read.
            string Command = "SELECT sp.*,v.aartikelnummer AS aan,v.aartikelnummer2 AS aan2,v.abez AS aabez,v.abeschr AS aabeschr,v.aHerstellernummer,z.aSachnummerKunde \n" +
                                "FROM sendung3position sp \n" +
                                "LEFT JOIN varianten v ON v.variantenid=sp.variantenid \n" +
                                "LEFT JOIN VDA4905artikelzuordnung z ON z.variantenID=v.variantenid AND z.kundenID=" + Verl.MasterKundenID.ToString() + " \n" +
                                "JOIN sendung3 s ON sp.sendung3id=s.sendung3id AND s.verladungid=" + Verl.ID.ToString() + " \n" +
                                "GROUP BY sendung3positionid ORDER BY sp.position";
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(Command))
            {
                while (reader.Read())
                {
                    Sendung3Position neu = new Sendung3Position();
                    neu.id = reader.GetInt32("sendung3positionid");
                    neu.parentID = reader.GetNullsafeInt("parentid", 0);
                    neu.variantenID = reader.GetNullsafeInt("variantenid", 0);
                    neu.lagerplatzID = reader.GetNullsafeInt("lagerplatzid", 0);
                    neu.sendung3ID = reader.GetInt32("sendung3id");
                    neu.ekpID = reader.GetNullsafeInt("einkaufartikelpositionenid", 0);
                    neu.lieferscheinID = reader.GetNullsafeInt("sendung3lsid", 0);
                    // Both quantities are taken as stored; the derived one is recomputed the next
                    // time its property is read.
                    neu.einzelmenge = reader.GetDecimal("fpmenge");
                    neu.mengeInSendungPosition = reader.GetDecimal("fpmengeinsendung");
                    neu.typ = Sendung3PositionTyp.GetByID(reader.GetInt16("etyp"));
                    neu.positionsnummer = reader.GetInt32("position");
                    // Unpacks VDA keys and label mode from their packed columns through the
                    // private setters.
                    neu.VDAschlüssel = reader.GetInt32("vdaschl");
					neu.LabelKennungDB = reader.GetInt16("elabelkennung");
                    neu.änderungsgrund = reader.GetString("aaenderung");
                    neu.psnVon = reader.GetInt32("psnVon");
                    neu.psnBis = reader.GetInt32("psnBis");
                    neu.masse_kg = reader.GetDecimal("fpmasse");
                    neu.sachnrLokal = reader.GetString("asachnummerbackup");
                    neu.sachnr = reader.GetNullsafeString("aSachnummerKunde");
                    neu.mhd = reader.IsDBNull("datehaltbar") ? DateTime.MinValue : reader.GetDateTime("datehaltbar");
                    neu.kommentar = reader.GetString("akommentar");
					// Variant IDs of 1 or below mean a free-text article, whose numbers come from
					// the row, with an empty article number becoming "*". Otherwise the numbers
					// come from the variant.
					neu.artikelnummer = neu.variantenID <= 1 ? (reader.GetString("aartikelnummer") == "" ? "*" : reader.GetString("aartikelnummer")) : reader.GetNullsafeString("aan");
					neu.artikelnummer2 = neu.variantenID <= 1 ? reader.GetString("aartikelnummer2") : reader.GetNullsafeString("aan2");
                    neu.herstellernummer = neu.variantenID <= 1 ? "" : reader.GetNullsafeString("aHerstellernummer");
                    string Neu = reader.GetString("abez1");
                    // For variant articles, a stored description overrides the variant's text only
                    // when it is not empty.
                    neu.bezeichnung = neu.variantenID <= 1 || Neu != "" ? Neu : reader.GetNullsafeString("aabez");
                    Neu = reader.GetString("abez2");
                    neu.bezeichnung2 = neu.variantenID <= 1 || Neu != "" ? Neu : reader.GetNullsafeString("aabeschr");
					neu.bestellnummer = reader.GetString("aBestellnummer");
                    // Loading does not count as a change.
                    neu.modified = false;
                    Ret.Add(neu.id, neu);
                }
            }
            // Numbers for all loaded positions are fetched in a single call.
            Sendung3Position2Nummer.LadeNummern(Ret);
            return Ret;
        }
		#endregion
	}
}
