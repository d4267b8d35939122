/*
 * Holds one price or discount rule (a tiered fixed price, a discount or a surcharge, bounded by a
 * quantity) and saves it to the discount table. A rule can point to an article variant, a
 * catalogue article, an article or customer group, a customer, a supplier, a manufacturer and a
 * project. Instances are created from defaults, from another rule, from a data reader or from a
 * dictionary, and the constructors that take a collection register the new object in that
 * collection's list. Related objects are loaded lazily from their IDs. Save validates the rule,
 * checks for an equal rule already in the database, then inserts or updates inside a transaction.
 * Static helpers compute a hash, format quantities and values, and load unit factors for an
 * article.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using System.Data;

using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using KategorieControl = WindowsControlLibrary.KategorienControls.Kategorie;

using ProjektModul;

using WaWi.Geschäftspartner;
using WaWi.Artikel;
using WaWi.Belege.Interfaces;
using WaWi.Belege;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Artikelstamm;

using WaWi.Belege.WaWiEinrichtung;
using FiBuModul.Base;
using Logistik.Tools;

namespace WaWi.Artikel.Rabatte
{
	public class Rabatt : IRabatt, IDatabaseRow
	{
		#region Variablen
		/// <summary>
		/// Collection that owns this rule; Delete removes the rule from its list, and constructors
		/// copy its default values.
		/// </summary>
		private RabattCollection parent;
		/// <summary>
		/// Shared by every instance: each load from a reader, a reload or a dictionary overwrites
		/// it, so it holds the area of the rule loaded last.
		/// </summary>
		static FiBuModul.Base.WaWiBereich wawiBereichStatic;
		/// <summary>
		/// Currency object cached by the WährungID setter, which reads its number of decimal
		/// places.
		/// </summary>
		private WindowsControlLibrary.Währungen.Währung währungobjekt;
		/// <summary>
		/// The cache fields from here to projekt are filled lazily by their property getters, and
		/// only when the matching ID is valid; setting a property stores both the object and its
		/// ID.
		/// </summary>
		private WaWi.Artikel.Artikelstamm.Variante artikel;
		private WindowsControlLibrary.KategorienControls.Kategorie artikelgruppe;
		private WindowsControlLibrary.KategorienControls.Kategorie kundengruppe;
		private WaWi.Geschäftspartner.Kunde kunde;
		private WaWi.Geschäftspartner.Lieferant hersteller;
		private WaWi.Geschäftspartner.Lieferant lieferant;
		private WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog lieferantartikel;
		private ProjektModul.Projekt projekt;
		/// <summary>
		/// Cached by the instance ArtikelfaktorenInfo method until a reload is asked for.
		/// </summary>
		private ArtikelfaktorenInfo artikelfaktorenInfo;
		/// <summary>
		/// Decides whether ImportSave and Save insert a new row or update the row with this ID;
		/// both methods clear it after an insert.
		/// </summary>
		public bool isNew;

		/// <summary>
		/// Number of price-list columns in the table (fpPL1 to fpPL6); Preisliste, Wert and every
		/// load and save loop depend on it.
		/// </summary>
		private const int NUMBER_OF_PREISLISTE = 6;

		private decimal mMindestBestellwert;
		private int artikelgruppeID;
		private int herstellerID;
		private int id;
		private int kalkulationsschemaID;
		private int kundenID;
		private int kundengruppeID;
		public int lieferantenartikelID;
		private int lieferantID;
		private int matEigenlesitungID;
		private int projektID;
		private int techPosID;
		private int währung;
		private string kundenArtikelnummer;
		/// <summary>
		/// One value per price list. The array reference never changes; loads and copies overwrite
		/// its elements, so Preisliste hands out the live array.
		/// </summary>
		readonly decimal[] preisliste = new decimal[NUMBER_OF_PREISLISTE];

		/// <summary>
		/// Index into preisliste chosen by the customer; -1 means no customer price list, and Wert
		/// then falls back to index 0.
		/// </summary>
		private int kundenpreisliste = -1;
		/// <summary>
		/// Decimal places for purchase and sales prices; they stay 2 until WährungID is set, which
		/// recomputes both.
		/// </summary>
		private int nksEinkauf = 2;
		private int nksVerkauf = 2;
		/// <summary>
		/// Number of the source document the price came from; -1 stands for no source document.
		/// </summary>
		private long preisQuelle = -1;
		private FiBuModul.Base.WaWiBereich wawiBereich = FiBuModul.Base.WaWiBereich.EinkaufUndVerkauf;
		private RabattTyp rabattTyp = RabattTyp.FestpreisAbMenge;
		private string angebotNr = "";
		private string artikelbezeichnung = "";
		private string artikelkategorienbezeichnung = "";
		private string artikelnr = "";
		private string bemerkung = "";
		private string herstellerbezeichnung = "";
		private string kundenbezeichnung = "";
		private string kundenkategorienbezeichnung = "";
		private string lieferantenbezeichnung = "";
		private string projektbezeichnung = "";
		/// <summary>
		/// Translated once per instance, then used both as the duplicate-error message and, in
		/// SaveNoMultiWarning, to recognise that error by its text.
		/// </summary>
		readonly string RabattBereitsVorhanden = "Es ist bereits ein Preis/Rabatt mit diesen Werten vorhanden.".Translate();
		private string zeichnungsnr = "";
		#endregion


		#region Konstruktoren
		/// <summary>
		/// nur für den Fibukonvertierungsexport erlaubt
		/// Es wird ein von anderen nicht veränderbarer Rabatt erzeugt.
		/// </summary>
		internal Rabatt()
		{
			// This rule has no parent collection and counts as existing, so a later save updates
			// instead of inserting.
			this.isNew = false;
			// The delivery time starts with zero value in the unit the unit table returns for this
			// ID.
			this.Lieferzeit = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(14));
			this.DateVon = (ZephirDate)DbConnection.Current.GetDate();
		}

		public Rabatt(RabattCollection Parent)
		{
			// The rule joins the collection's list before its values are copied from the
			// collection defaults.
			Parent.liste.Add(this);
			this.parent = Parent;
			this.isNew = true;
			// DatenKopieren also copies the default's ID, but isNew stays true, so Save inserts
			// and replaces that ID with the new one.
			this.DatenKopieren(this.parent.DefaultWerte);
		}

		public Rabatt(Rabatt Original)
		{
			if (Original == null)
				throw new ArgumentNullException("original", "Bitte den richtigen Parameter übergeben");

			// The copy joins the original's collection, so the original must have a parent.
			this.parent = Original.parent;
			this.parent.liste.Add(this);

			this.isNew = true;
			// Only the values are copied; the copy is flagged new and gets its own row when it is
			// saved.
			this.DatenKopieren(Original);
		}

		public Rabatt(RabattCollection Parent, Rabatt Original)
		{
			Parent.liste.Add(this);
			this.parent = Parent;
			this.isNew = true;
			// A null original is allowed here and means "start from the collection defaults".
			if (Original == null)
			{
				this.DatenKopieren(this.parent.DefaultWerte);
			}
			else
			{
				this.DatenKopieren(Original);
			}
		}


		/// <summary>
		/// Erzeugt ein neues Objekt aus einer Datenbankabfrage
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="RD"></param>
		public Rabatt(RabattCollection Parent, IDataReaderEx RD) : this(Parent, RD, Parent.liste)
		{
		}
		/// <summary>
		/// Erzeugt ein neues Objekt aus einer Datenbankabfrage
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="RD"></param>
		internal Rabatt(RabattCollection Parent, IDataReaderEx RD, ImportModus Modus)
		{
			// Reads a reduced column set: no description texts, no currency, no calculation lock
			// and no offer number, so those keep their field defaults.
			this.ArtikelID = RD.GetNullsafeInt("VariantenID", 0);
			this.lieferantenartikelID = RD.GetNullsafeInt("lieferantenartikelID", 0);

			Parent.liste.Add(this);
			this.parent = Parent;

			// RabattID is read without a null check, so the reader must contain a non-null ID.
			this.id = RD.GetInt32("RabattID");
			this.techPosID = RD.GetNullsafeInt("TechPosID", 0);

			this.artikelgruppeID = RD.GetNullsafeInt("ArtikelKategorieID", 0);
			this.kundenID = RD.GetNullsafeInt("KundenID", 0);
			this.kundengruppeID = RD.GetNullsafeInt("KundenKategorieID", 0);
			this.lieferantID = RD.GetNullsafeInt("LieferantID", 0);
			this.herstellerID = RD.GetNullsafeInt("HerstellerID", 0);
			this.projektID = RD.GetNullsafeInt("ProjektID", 0);
			this.Menge = RD.GetDecimal("fpAbMenge");
			this.kundenArtikelnummer = RD.GetString("aKundenArtikelnummer");

			// Columns fpPL1 to fpPL6 fill indexes 0 to 5.
			for (int i = 0; i < NUMBER_OF_PREISLISTE; ++i)
			{
				this.preisliste[i] = RD.GetDecimal("fpPL" + (i + 1).ToString());
			}

			this.rabattTyp = RabattTyp.GetByID(RD.GetInt32("eRabattTyp"));
			this.wawiBereich = FiBuModul.Base.WaWiBereich.GetByID(RD.GetInt32("eWawiBereich"));
			// Also overwrites the area shared by all instances.
			wawiBereichStatic = this.wawiBereich;
			this.bemerkung = RD.GetString("aBemerkung");
			this.DateVon = RD.GetZephirDate("dateVon");
			this.DateBis = RD.GetZephirDate("dateBis");
			// A NULL document number becomes -1, the value meaning "no source document".
			this.preisQuelle = RD.IsDBNull("BelegNr") ? -1 : RD.GetInt64("BelegNr");
			this.QuellBelegTyp = (BelegTyp)RD.GetNullsafeInt("BelegTyp", 0);
			this.Lieferzeit = WE.GetWertEinheit(RD, "lieferzeit");
			this.kalkulationsschemaID = RD.GetInt32("kalkulationsschemaID");
			mMindestBestellwert = RD.GetDecimal(Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName);
			matEigenlesitungID = RD.GetNullsafeInt("MatEigenleistungID", 0);
		}

		/// <summary>
		/// Erzeugt ein neues Objekt aus einer Datenbankabfrage
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="RD"></param>
		internal Rabatt(RabattCollection Parent, IDataReaderEx RD, List<Rabatt> ParentListe)
		{
			// Goes into the list passed in, which need not be the collection's own list, while
			// parent is still set to the collection.
			ParentListe.Add(this);
			this.parent = Parent;

			this.id = RD.GetInt32("RabattID");
			this.techPosID = RD.GetNullsafeInt("techPosID", 0);
			this.ArtikelID = RD.GetNullsafeInt("variantenID", 0);
			this.artikelgruppeID = RD.GetNullsafeInt("ArtikelKategorieID", 0);
			this.kundenID = RD.GetNullsafeInt("KundenID", 0);
			this.kundengruppeID = RD.GetNullsafeInt("KundenKategorieID", 0);
			this.lieferantID = RD.GetNullsafeInt("LieferantID", 0);
			this.lieferantenartikelID = RD.GetNullsafeInt("lieferantenartikelID", 0);
			this.herstellerID = RD.GetNullsafeInt("HerstellerID", 0);
			this.projektID = RD.GetNullsafeInt("ProjektID", 0);
			this.Menge = RD.GetDecimal("fpAbMenge");
			this.kundenArtikelnummer = RD.GetNullsafeString("aKundenArtikelnummer");

			for (int i = 0; i < NUMBER_OF_PREISLISTE; ++i)
			{
				this.preisliste[i] = RD.GetDecimal("fpPL" + (i + 1).ToString());
			}

			this.rabattTyp = RabattTyp.GetByID(RD.GetInt32("eRabattTyp"));
			this.wawiBereich = FiBuModul.Base.WaWiBereich.GetByID(RD.GetInt32("eWawiBereich"));
			wawiBereichStatic = this.wawiBereich;
			this.bemerkung = RD.GetNullsafeString("aBemerkung");
			this.DateVon = RD.GetZephirDate("dateVon");
			this.DateBis = RD.GetZephirDate("dateBis");
			this.preisQuelle = RD.IsDBNull("BelegNr") ? -1 : RD.GetInt64("BelegNr");
			this.QuellBelegTyp = (BelegTyp)RD.GetNullsafeInt("BelegTyp", 0);
			// The stored description texts let the display properties answer without loading the
			// related objects.
			this.artikelbezeichnung = RD.GetNullsafeString("Artikelbez");
			this.zeichnungsnr = RD.GetNullsafeString("zeichnungsnr");
			this.artikelnr = RD.GetNullsafeString("artikelnr");
			this.artikelkategorienbezeichnung = RD.GetNullsafeString("artikelkategorienbezeichnung");
			this.kundenbezeichnung = RD.GetNullsafeString("kundenbez");
			this.kundenkategorienbezeichnung = RD.GetNullsafeString("kundenkategorienbezeichnung");
			this.lieferantenbezeichnung = RD.GetNullsafeString("lieferantenbez");
			this.herstellerbezeichnung = RD.GetNullsafeString("herstellerbez");
			// A NULL customer price list becomes 0, so Wert reads price list 1 for customer rules
			// without an explicit list.
			this.kundenpreisliste = RD.GetNullsafeInt("kundenpreisliste", 0);
			this.projektbezeichnung = RD.GetNullsafeString("projektbezeichnung");
			this.Lieferzeit = WE.GetWertEinheit(RD, "lieferzeit");
			this.kalkulationsschemaID = RD.GetInt32("kalkulationsschemaID");
			// Going through the setter here also sets the decimal places for sales and purchase
			// prices from the currency.
			this.WährungID = RD.GetNullsafeInt("WaehrungID", 0);
			mMindestBestellwert = RD.GetDecimal(Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName);
			this.KalkulationSperre = RD.GetBoolean("bKalkulationsSperre");
			this.Technologiespezifisch = RD.GetBoolean("bTechnologiespezifisch");
			this.angebotNr = RD.GetNullsafeString("aAngebotnummer");
			this.matEigenlesitungID = RD.GetNullsafeInt("MatEigenleistungID", 0);
		}

		#endregion


		#region Eigenschaften
		public WertEinheit Lieferzeit { get; set; }

		/// <summary>
		/// Unit in which the rule's quantity is meant: the catalogue article's unit comes first,
		/// then the article's unit, then the standard unit.
		/// </summary>
		public WaWiEinheit Einheit
		{
			get
			{
				// Reading Katalogartikel loads the catalogue article when only its ID is set, so
				// the field below is filled.
				if (Katalogartikel != null)
				{
					return this.lieferantartikel.WaWiEinheit;
				}

				if (this.Artikel != null)
				{
					// Every area other than purchasing, including the combined area, uses the
					// article's sales unit.
					if (this.wawiBereich != WaWiBereich.Einkauf)
					{
						return this.artikel.BasisArtikel.VkEinheit;
					}
					return this.artikel.BasisArtikel.EkEinheit;
				}

				return WaWiEinheit.StandardEinheit;
			}
		}

		public RabattTyp RabattTyp
		{
			get
			{
				return this.rabattTyp;
			}
			set
			{
				this.rabattTyp = value;
			}
		}

		public WaWi.Artikel.Artikelstamm.Variante Artikel
		{
			get
			{
				// Loads the variant on first access; when ArtikelID is 0 or not valid, null is
				// returned and nothing is loaded.
				if (this.artikel == null && DatensatzToolkit.IsValidID(this.ArtikelID))
				{
					this.artikel = WaWi.Artikel.Artikelstamm.Variante.Load(this.ArtikelID);
				}

				return this.artikel;
			}
			set
			{
				this.artikel = value;
				// Keeps ArtikelID in step with the object; a null value clears the ID.
				this.ArtikelID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public WaWi.Geschäftspartner.Kunde Kunde
		{
			get
			{
				if (this.kunde == null && DatensatzToolkit.IsValidID(this.kundenID))
				{
					this.kunde = new WaWi.Geschäftspartner.Kunde(this.kundenID);
				}

				return this.kunde;
			}
			set
			{
				this.kunde = value;
				this.kundenID = DatensatzToolkit.GetNullSafeID(value);
				// Setting a customer also takes over that customer's price list index, and
				// clearing it resets the index to -1, which changes what Wert returns.
				this.kundenpreisliste = this.kunde == null ? -1 : this.kunde.Preisliste;
			}
		}

		public WindowsControlLibrary.KategorienControls.Kategorie Artikelgruppe
		{
			get
			{
				if (this.artikelgruppe == null && DatensatzToolkit.IsValidID(this.artikelgruppeID))
				{
					this.artikelgruppe = new WindowsControlLibrary.KategorienControls.Kategorie(this.artikelgruppeID);
				}
				return this.artikelgruppe;
			}
			set
			{
				this.artikelgruppe = value;
				this.artikelgruppeID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public WindowsControlLibrary.KategorienControls.Kategorie Kundengruppe
		{
			get
			{
				if (this.kundengruppe == null && DatensatzToolkit.IsValidID(this.kundengruppeID))
				{
					this.kundengruppe = new WindowsControlLibrary.KategorienControls.Kategorie(this.kundengruppeID);
				}
				return this.kundengruppe;
			}
			set
			{
				this.kundengruppe = value;
				this.kundengruppeID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public WaWiBereich WaWiBereich
		{
			get
			{
				return this.wawiBereich;
			}
			set
			{
				wawiBereich = value;
			}
		}
		/// <summary>
		/// Static accessor for the area of the rule loaded last.
		/// </summary>
		static FiBuModul.Base.WaWiBereich WaWiBereichStatic
		{
			get
			{
				return wawiBereichStatic;
			}
		}
		public WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Katalogartikel
		{
			get
			{
				// Loads the catalogue article lazily in the same way as the other related objects.
				if (lieferantartikel == null && DatensatzToolkit.IsValidID(this.lieferantenartikelID))
				{
					this.lieferantartikel = new WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog(this.lieferantenartikelID);
				}
				return this.lieferantartikel;
			}
			set
			{
				this.lieferantartikel = value;
				this.lieferantenartikelID = DatensatzToolkit.GetNullSafeID(value);
			}

		}

		public WaWi.Geschäftspartner.Lieferant Hersteller
		{
			get
			{
				if (this.hersteller == null && DatensatzToolkit.IsValidID(this.herstellerID))
				{
					this.hersteller = new WaWi.Geschäftspartner.Lieferant(this.herstellerID);
				}
				return this.hersteller;
			}
			set
			{
				this.hersteller = value;
				this.herstellerID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public WaWi.Geschäftspartner.Lieferant Lieferant
		{
			get
			{
				if (this.lieferant == null && DatensatzToolkit.IsValidID(this.lieferantID))
				{
					this.lieferant = new WaWi.Geschäftspartner.Lieferant(this.lieferantID);
				}
				return this.lieferant;
			}
			set
			{
				this.lieferant = value;
				this.lieferantID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public ProjektModul.Projekt Projekt
		{
			get
			{
				if (this.projekt == null && DatensatzToolkit.IsValidID(this.projektID))
				{
					this.projekt = new ProjektModul.Projekt(this.projektID);
				}

				return this.projekt;
			}
			set
			{
				this.projekt = value;
				this.projektID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public ZephirDate DateBis { get; set; }
		public ZephirDate DateVon { get; set; }
		public long PreisQuelle
		{
			get
			{
				return this.preisQuelle;
			}
			set
			{
				this.preisQuelle = value;
			}
		}
		public WindowsControlLibrary.Belege.BelegTyp QuellBelegTyp { get; set; }
		/// <summary>
		/// Checks against the local clock, while the IsGültig method without parameters uses the
		/// database time.
		/// </summary>
		public bool Gültig
		{
			get
			{
				return IsGültig((ZephirDate)DateTime.Now);
			}
		}

		/// <summary>
		/// True only when the supplier object is already cached; reading it does not trigger a
		/// load.
		/// </summary>
		public bool IstLieferantGeladen
		{
			get
			{
				return this.lieferant != null;
			}
		}

		public bool KalkulationSperre { get; set; }

		/// <summary>
		/// True for the three "from quantity" types; the other types apply up to the quantity,
		/// which is how MengeFormat chooses its sign.
		/// </summary>
		public bool RabattTypMengeAb
		{
			get
			{
				return
					rabattTyp == RabattTyp.NachlassFestAbMenge ||
					rabattTyp == RabattTyp.RabattAbMenge ||
					rabattTyp == RabattTyp.FestpreisAbMenge;
			}
		}

		/// <summary>
		/// Gibt zurück, ob es sich um einen technologiespezifischen Rabatt handelt.
		/// </summary>
		/// <remarks>
		/// <para>Kundenspezifische Rabatte können auf einzelne Techniken bezogen sein.
		/// Sind sie dies, so gilt dieser Rabatt nicht für alle bei dem Artikel angegebenen Techniken automatisch.</para>
		/// <para>Zu einer Technik kann nur ein einziger Rabatt angegeben werden.</para>
		/// </remarks>
		public bool Technologiespezifisch { get; set; }
		public int MaximalNumberOfPreisliste { get { return NUMBER_OF_PREISLISTE; } }
		public decimal[] Preisliste
		{
			get
			{
				return this.preisliste;
			}
		}
		public decimal Menge { get; set; }
		/// <summary>
		/// Quantity converted with the purchase-to-stock factor. Example: a sales rule for a
		/// variant with ID greater than 1, Menge 10 and factor 12 gives 120; without a catalogue
		/// article in any other area, 10 is returned unchanged.
		/// </summary>
		public decimal MengeInVKE
		{
			get
			{
				if (Katalogartikel == null)
				{
					if (this.WaWiBereich == FiBuModul.Base.WaWiBereich.Verkauf && this.Artikel != null && this.Artikel.ID > 1)
					{
						// ID 1 and lower are excluded, so those rules return the plain Menge.
						return this.artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung * this.Menge;
					}
					return this.Menge;
				}
				else
				{
					// When a catalogue article is set, its own factor is used in every area.
					return this.Katalogartikel.FaktorEkZuLagerZurBerechnung * this.Menge;
				}
			}
		}
		public decimal MindestBestellwert
		{
			get
			{
				return this.mMindestBestellwert;
			}
			set
			{
				this.mMindestBestellwert = value;
			}
		}

		/// <summary>
		/// Quantity that one price refers to, taken from the catalogue article, otherwise from the
		/// article (the purchase quantity for every area except sales), otherwise 1.
		/// </summary>
		public decimal MengeProPreis
		{
			get
			{
				if (Katalogartikel != null)
				{
					return this.lieferantartikel.MengeProPreis;
				}
				else if (this.Artikel != null)
				{
					if (this.wawiBereich != FiBuModul.Base.WaWiBereich.Verkauf)
					{
						return this.artikel.BasisArtikel.EKMenge;
					}
					return this.artikel.BasisArtikel.VKMenge;
				}
				else
				{
					return decimal.One;
				}
			}
		}
		/// <summary>
		/// Reading returns the customer's price list when a customer ID and an index are set.
		/// Example: kundenpreisliste 2 returns preisliste[2], the fpPL3 value; otherwise fpPL1 is
		/// returned.
		/// </summary>
		public decimal Wert
		{
			get
			{
				if (DatensatzToolkit.IsValidID(this.kundenID) && this.kundenpreisliste != -1)
				{
					// An index outside 0 to 5 throws IndexOutOfRangeException here.
					return this.preisliste[this.kundenpreisliste];
				}
				else
				{
					return this.preisliste[0];
				}
			}
			// Writing sets all six price lists to the same value.
			set
			{
				for (int i = 0; i < preisliste.Length; ++i)
				{
					this.preisliste[i] = value;
				}
			}
		}

		public int ArtikelID { get; set; }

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
		public int KalkulationsschemaID
		{
			get
			{
				return this.kalkulationsschemaID;
			}
			set
			{
				this.kalkulationsschemaID = value;
			}
		}

		public int KatalogartikelID
		{
			get
			{
				return this.lieferantenartikelID;
			}
		}

		public int KundenID
		{
			get
			{
				return this.kundenID;
			}
		}

		public int LieferantID
		{
			get
			{
				return lieferantID;
			}
			set
			{
				lieferantID = value;
			}
		}
		public int MaterialEigenleistungID
		{
			get
			{
				return this.matEigenlesitungID;
			}
			set
			{
				this.matEigenlesitungID = value;
			}
		}

		public int NKSEinkauf
		{
			get
			{
				return this.nksEinkauf;
			}
		}

		public int NKSVerkauf
		{
			get
			{
				return this.nksVerkauf;
			}
		}

		public int TechnologiePositionsID
		{
			get
			{
				return this.techPosID;
			}
			set
			{
				this.techPosID = value;
			}
		}

		/// <summary>
		/// Write-only: changes the article ID and drops the cached variant, so the next Artikel
		/// read loads the new one.
		/// </summary>
		public int VariantenID
		{
			set
			{
				ArtikelID = value;
				artikel = null;
			}
		}

		/// <summary>
		/// Setting the currency also sets the decimal places for sales and purchase prices.
		/// </summary>
		public int WährungID
		{
			get
			{
				return this.währung;
			}
			set
			{
				int nksV = 0;
				// Setup values for the minimum decimal places of sales and purchase unit prices.
				int nksM = WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK;
				int nksE = WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS;
				this.währung = value;
				// For a currency ID that is not valid, the currency contributes 0 decimal places
				// and the setup values apply.
				if (DatensatzToolkit.IsValidID(this.währung))
				{
					this.währungobjekt = WindowsControlLibrary.Währungen.Währung.GetByID(this.währung);
					nksV = this.währungobjekt.Nachkommastellen;
				}

				// Each side takes the larger of the currency and setup values. Example: a currency
				// with 3 places and a setup with 2 gives 3 for sales, and a setup with 4 gives 4.
				this.nksVerkauf = nksV >= nksM ? nksV : nksM;
				this.nksEinkauf = nksV >= nksE ? nksV : nksE;
			}
		}
		public string AngebotNr
		{
			get
			{
				return angebotNr;
			}
			set
			{
				angebotNr = value;
			}
		}

		/// <summary>
		/// Uses the cached variant only when it has already been loaded; otherwise the description
		/// stored from the database row, so reading it never loads the article.
		/// </summary>
		public string Artikelbezeichnung
		{
			get
			{
				if (this.artikel == null)
				{
					return this.artikelbezeichnung;
				}
				else
				{
					return this.artikel.Bezeichnung;
				}
			}
			set
			{
				this.artikelbezeichnung = value;
			}

		}

		public string Artikelnummer
		{
			get
			{
				if (this.artikel == null)
				{
					return this.artikelnr;
				}
				else
				{
					return this.artikel.Artikelnummer;
				}
			}
		}
		public string Bemerkung
		{
			get
			{
				return this.bemerkung;
			}
			set
			{
				this.bemerkung = value;
			}
		}

		/// <summary>
		/// The display-name properties follow the same pattern: the loaded object's name, otherwise
		/// the text stored when the row was read.
		/// </summary>
		public string Herstellerbezeichnung
		{
			get
			{
				if (this.hersteller == null)
				{
					return this.herstellerbezeichnung;
				}
				else
				{
					return this.hersteller.FirmBez1;
				}
			}
		}

		public string KundenArtikelnummer
		{
			get
			{
				return this.kundenArtikelnummer;
			}
			set
			{
				this.kundenArtikelnummer = value;
			}
		}

		/// <summary>
		/// Order of choice: a loaded customer's name, then a loaded customer group unless it is the
		/// root, then the stored customer name when a customer ID is set, else the stored customer
		/// group name.
		/// </summary>
		public string Kundenbezeichnung
		{
			get
			{
				if (this.kunde == null)
				{
					if (this.kundengruppe != null && !this.kundengruppe.IsRoot)
					{
						return this.kundengruppe.Bezeichnung;
					}
					else
					{
						if (DatensatzToolkit.IsValidID(this.kundenID))
						{
							return this.kundenbezeichnung;
						}
						else
						{
							return this.kundenkategorienbezeichnung;
						}
					}
				}
				else
				{
					return this.kunde.FirmBez1;
				}
			}
		}

		public string Lieferantenbezeichnung
		{
			get
			{
				if (this.lieferant == null)
				{
					return this.lieferantenbezeichnung;
				}
				else
				{
					return this.lieferant.FirmBez1;
				}
			}
		}

		public string Projektbezeichnung
		{
			get
			{
				if (this.projekt == null)
				{
					return this.projektbezeichnung;
				}
				else
				{
					return this.projekt.Bezeichnung;
				}
			}
		}

		public string Zeichnungsnummer
		{
			get
			{
				if (this.artikel == null)
				{
					return this.zeichnungsnr;
				}
				else
				{
					return this.artikel.BasisArtikel.Zeichnungsnummer;
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns the cached unit factors unless NeuLaden is true or nothing has been loaded yet;
		/// loading goes through the static method of the same name.
		/// </summary>
		public ArtikelfaktorenInfo ArtikelfaktorenInfo(bool NeuLaden)
		{
			if (NeuLaden || this.artikelfaktorenInfo == null)
			{
				this.artikelfaktorenInfo = ArtikelfaktorenInfo(this.lieferantenartikelID, this.ArtikelID);
			}
			return artikelfaktorenInfo;
		}

		/// <summary>
		/// Copies all values of the original, its ID included. The related objects go through the
		/// property setters, so the IDs follow them; reading the original's properties may load
		/// those objects from the database.
		/// </summary>
		public void DatenKopieren(Rabatt Original)
		{
			this.id = Original.id;
			this.techPosID = Original.techPosID;
			this.matEigenlesitungID = Original.MaterialEigenleistungID;
			this.Artikel = Original.Artikel;
			this.artikelbezeichnung = Original.Artikelbezeichnung;
			this.Artikelgruppe = Original.Artikelgruppe;
			// The Kunde setter resets kundenpreisliste from the customer; the index is copied from
			// the original further below and so overrides that value.
			this.Kunde = Original.Kunde;
			this.Kundengruppe = Original.Kundengruppe;
			this.Lieferant = Original.Lieferant;
			this.Hersteller = Original.Hersteller;
			this.Projekt = Original.Projekt;
			this.Katalogartikel = Original.Katalogartikel;
			this.kalkulationsschemaID = Original.kalkulationsschemaID;
			// When the original has a catalogue article, the delivery time comes from that article
			// and not from the original's own value.
			this.Lieferzeit = Original.Katalogartikel == null ? Original.Lieferzeit : Original.Katalogartikel.Lieferzeit;
			this.Menge = Original.Menge;

			// Copies element by element, so the two rules never share a price array.
			for (int i = 0; i < NUMBER_OF_PREISLISTE; ++i)
			{
				this.preisliste[i] = Original.preisliste[i];
			}

			this.rabattTyp = Original.RabattTyp;
			this.wawiBereich = Original.WaWiBereich;
			this.bemerkung = Original.Bemerkung;
			// The setter recomputes the decimal places for the copied currency.
			this.WährungID = Original.WährungID;
			this.DateVon = Original.DateVon;
			this.DateBis = Original.DateBis;
			this.kundenpreisliste = Original.kundenpreisliste;
			this.mMindestBestellwert = Original.MindestBestellwert;
			this.KalkulationSperre = Original.KalkulationSperre;
			this.Technologiespezifisch = Original.Technologiespezifisch;
			this.angebotNr = Original.angebotNr;
			this.QuellBelegTyp = Original.QuellBelegTyp;
			this.preisQuelle = Original.preisQuelle;
		}

		/// <summary>
		/// Löst diese Instanz aus der Datenbank.
		/// </summary>
		public void Delete()
		{
			try
			{
                // Removes the row first and only then the object from the parent list; if the
                // delete throws, the rule stays in the list.
                DbConnection.Current.DeleteRow(Fenvito.Dal.Schema.Tables.Rabatte.TableName, "RabattID=" + this.id.ToString());
				this.parent.liste.Remove(this);
			}
			catch (Exception ex)
			{
				// The exception is handed to the reference manager and not rethrown, so callers
				// are not told that the delete failed.
				Daten.VerweisManager.SendException(ex);
			}
		}

		/// <summary>
		/// Built only from quantity, type, article, catalogue article, customer and supplier, so
		/// two rules that differ only in prices or dates get the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Rabatt.GetHash(Menge, rabattTyp, ArtikelID, lieferantenartikelID, kundenID, lieferantID);
		}
		/// <summary>
		/// Accepts the ID only when the lower-cased database name contains the given fragment; for
		/// any other name ArgumentException is thrown and the ID is left unchanged.
		/// </summary>
		public void ImportOnly_SetKatalogartikelID(int Value, string Datenbank)
		{
			if (Datenbank.ToLower().Contains("hema"))
			{
				lieferantenartikelID = Value;
			}
			else
			{
				throw new ArgumentException("Diese Methode ist nur für den Datenbankimport vorgesehen.");
			}
		}
		/// <summary>
		/// Writes the rule without validation, without the duplicate check and without a
		/// transaction. The column set differs from Save: currency, calculation lock, technology
		/// flag and offer number are not written, while notes and prices are.
		/// </summary>
		public void ImportSave()
		{
			Parameter[] ss =
				{
					new Parameter("TechPosID", DbConnection.NullsafeInt(this.techPosID)),
					new Parameter("VariantenID", DbConnection.NullsafeInt(this.ArtikelID)),
					new Parameter("ArtikelKategorieID", DbConnection.NullsafeInt(this.artikelgruppeID)),
					new Parameter("KundenID", DbConnection.NullsafeInt(this.kundenID)),
					new Parameter("KundenKategorieID", DbConnection.NullsafeInt(this.kundengruppeID)),
					new Parameter("LieferantID", DbConnection.NullsafeInt(this.lieferantID)),
					new Parameter("LieferantenartikelID", DbConnection.NullsafeInt(this.lieferantenartikelID)),
					new Parameter("HerstellerID", DbConnection.NullsafeInt(this.herstellerID)),
					new Parameter("ProjektID", DbConnection.NullsafeInt(this.projektID)),
					new Parameter("fpAbMenge", this.Menge),
					new Parameter("dateVon", this.DateVon),
					new Parameter("dateBis", this.DateBis),
					new Parameter("BelegNr", this.preisQuelle),
					new Parameter("BelegTyp", this.QuellBelegTyp),
					new Parameter("eWaWiBereich", this.WaWiBereich),
					new Parameter("eRabattTyp", this.rabattTyp),
					new Parameter("aKundenArtikelnummer", this.kundenArtikelnummer),
					new Parameter("KalkulationsschemaID", this.kalkulationsschemaID),
					new Parameter("aBemerkung", this.bemerkung),
					new Parameter("fpPL1", this.preisliste[0]),
					new Parameter("fpPL2", this.preisliste[1]),
					new Parameter("fpPL3", this.preisliste[2]),
					new Parameter("fpPL4", this.preisliste[3]),
					new Parameter("fpPL5", this.preisliste[4]),
					new Parameter("fpPL6", this.preisliste[5]),
					new Parameter("lieferzeit", this.Lieferzeit.Wert),
					new Parameter("lieferzeitWE", this.Lieferzeit.AktEinheit),
					new Parameter(Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName, this.mMindestBestellwert),
					new Parameter("MatEigenleistungID", DbConnection.NullsafeInt(this.matEigenlesitungID))
				};

			if (this.isNew)
			{
				// The new row's ID is taken over and the rule counts as existing from now on.
				this.id = DbConnection.Current.InsertValues_ID(Fenvito.Dal.Schema.Tables.Rabatte.TableName, ss);
				this.isNew = false;
			}
			else
			{
                DbConnection.Current.UpdateValues(Fenvito.Dal.Schema.Tables.Rabatte.TableName, "RabattID=" + this.id.ToString(), ss);
			}
		}

		public bool IsGültig()
		{
			return IsGültig(new ZephirDate(DbConnection.Current.GetDateTime(false)));
		}

		/// <summary>
		/// Both bounds are inclusive, and a null date leaves that side open. Example: from 1st to
		/// 31st is valid on the 31st but not on the day after.
		/// </summary>
		public bool IsGültig(ZephirDate Zeitpunkt)
		{
			return (DateBis == null || DateBis.Datum >= Zeitpunkt) && (DateVon == null || DateVon.Datum <= Zeitpunkt);
		}


		/// <summary>
		/// Saves with full validation.
		/// </summary>
		public void Save()
		{
			Save(true);
		}

		/// <summary>
		/// With Validierung false, the rule checks are skipped and an equal rule already in the
		/// database makes the method return silently without writing.
		/// </summary>
		public void Save(bool Validierung)
		{
			if (Validierung)
			{
				// The rule must belong to exactly one area, purchasing or sales; the combined area
				// is rejected.
				if (WaWiBereich == null || WaWiBereich == WaWiBereich.EinkaufUndVerkauf)
				{
					throw new ZephirIllegalOperationException();
				}

				// Reading Lieferant loads the supplier when only its ID is set, so a valid
				// supplier ID passes this check.
				if (WaWiBereich == WaWiBereich.Einkauf && Lieferant == null)
				{
					throw new ZephirIllegalOperationException("Bei Einkaufsstaffelpreisen/Rabatten muß ein Lieferant hinterlegt sein.".Translate());
				}

				if (Menge < decimal.Zero)
				{
					throw new ZephirIllegalOperationException("Staffelmenge darf nicht negativ sein.".Translate());
				}

				if (this.RabattTyp == null)
				{
					throw new ZephirIllegalOperationException("Bitte geben Sie den Typ des Rabatts/Staffelpreises an.".Translate());
				}

				// A root customer group counts as "no group", so it may be combined with a
				// customer.
				if (Kunde != null && Kundengruppe != null && !Kundengruppe.IsRoot)
				{
					throw new ZephirIllegalOperationException("Es dürfen nicht Kunde und Kundengruppe gleichzeitig festgelegt werden.".Translate());
				}

				if (this.Artikel != null && Artikelgruppe != null && !Artikelgruppe.IsRoot)
				{
					throw new ZephirIllegalOperationException("Es dürfen nicht Artikel und Artikelkategorie gleichzeitig festgelegt werden.".Translate());
				}

				if (MindestBestellwert < decimal.Zero)
				{
					throw new ZephirIllegalOperationException("Der Mindestbestellwert darf nicht negativ sein.".Translate());
				}

				// The checks below apply only to rules that belong neither to a technology
				// position nor to a material or own-work item.
				if (!DatensatzToolkit.IsValidID(TechnologiePositionsID) && !DatensatzToolkit.IsValidID(MaterialEigenleistungID))
				{
					if (this.Katalogartikel == null && this.Artikel == null)
					{
						if (this.RabattTyp == RabattTyp.FestpreisAbMenge || this.RabattTyp == RabattTyp.FestpreisBisMenge)
						{
							throw new ZephirIllegalOperationException("Festpreise dürfen nur für Artikel angegeben werden.".Translate());
						}
					}

					if (this.WaWiBereich == FiBuModul.Base.WaWiBereich.Einkauf)
					{
						// First case: supplier and article are set but no catalogue article.
						// Second case: a catalogue article without both supplier and article. Both
						// are rejected.
						if (!DatensatzToolkit.IsValidID(this.lieferantenartikelID)
							&& DatensatzToolkit.IsValidID(this.lieferantID)
							&& DatensatzToolkit.IsValidID(this.ArtikelID))
						{
							throw new ZephirIllegalOperationException("Einkaufsstaffelpreise müssen einem Katalogartikel zugeordnet sein.".Translate());
						}
						else if (DatensatzToolkit.IsValidID(this.lieferantenartikelID)
								 && !DatensatzToolkit.IsValidID(this.lieferantID)
								 && !DatensatzToolkit.IsValidID(this.ArtikelID))
						{
							throw new ZephirIllegalOperationException("Einem Katalogartikel zugeordnete Einkaufsstaffelpreise müssen einem Artikel und einem Lieferanten zugeordnet sein.".Translate());
						}

						if (!DatensatzToolkit.IsValidID(this.lieferantenartikelID)
							&& (this.RabattTyp == RabattTyp.FestpreisAbMenge || this.RabattTyp == RabattTyp.FestpreisBisMenge))
						{
							throw new ZephirIllegalOperationException("Festpreise müssen einem Katalogartikel zugeordnet werden.".Translate());
						}

						// The catalogue article must belong to this rule's article (when one is
						// set) and to its supplier.
						if (DatensatzToolkit.IsValidID(this.lieferantenartikelID)
							&& ((this.Artikel != null && DatensatzToolkit.Vergleich(this.Katalogartikel.Artikel, this.Artikel) == false) ||
								this.Katalogartikel.LieferantenID != this.lieferantID))
						{
							string stamm = "";
							string katalog = "";
							string lieferant = "";

							// Each part of the message is built separately and ignores its own
							// failure, so missing article or supplier data only drops that part of
							// the text.
							try
							{
								stamm = "\r\nStammartikel: {0} / {1}".Translate(this.Artikel.Artikelnummer, this.artikel.Bezeichnung);
							}
							catch
							{ }
							try
							{
								katalog = "\r\nKatalogartikel: {0} / {1}".Translate(this.Katalogartikel.Bestellnummer, this.Katalogartikel.Bezeichnung1);
							}
							catch
							{ }
							try
							{
								lieferant = "\r\nLieferant:  {0} / {1}".Translate(this.Katalogartikel.Lieferant.Nummer, this.Katalogartikel.Lieferant.Firmenname);
							}
							catch
							{ }

							throw new ZephirIllegalOperationException(
								"Der Staffelpreis ist ungültig. Es liegt eine fehlerhafte Zuordnung zum Katalogartikel oder dem Stammartikel vor.".Translate()
								+ "\r\n" + stamm + katalog + lieferant);
						}
					}
				}
			}

			try
			{
				// Parameterdateien, in denen NULL-Werte übergeben werden
				// müssen, bekommen solange noch keinen Wert, bis alle
				// Datenbank-Parameter gesetzt worden sind. Dadurch ist sicher-
				// gestellt, dass die Informationen in der für den Datenbank-
				// zugriff aufgebauten Tabelle in der richtigen Reihenfolge sind.
				ParameterArray parameter = new ParameterArray(
					new Parameter("techPosID", DbConnection.NullsafeInt(this.techPosID)),
					new Parameter("variantenID", DbConnection.NullsafeInt(this.ArtikelID)),
					new Parameter("ArtikelKategorieID", DbConnection.NullsafeInt(this.artikelgruppeID)),
					new Parameter("KundenID", DbConnection.NullsafeInt(this.kundenID)),
					new Parameter("KundenKategorieID", DbConnection.NullsafeInt(this.kundengruppeID)),
					new Parameter("LieferantID", DbConnection.NullsafeInt(this.lieferantID)),
					new Parameter("LieferantenartikelID", DbConnection.NullsafeInt(this.lieferantenartikelID)),
					new Parameter("HerstellerID", DbConnection.NullsafeInt(this.herstellerID)),
					new Parameter("ProjektID", DbConnection.NullsafeInt(this.projektID)),
					new Parameter("fpAbMenge", this.Menge),
					new Parameter("BelegNr", this.preisQuelle),
					new Parameter("BelegTyp", this.QuellBelegTyp),
					new Parameter("eWaWiBereich", this.WaWiBereich),
					new Parameter("eRabattTyp", this.rabattTyp),
					new Parameter("kalkulationsschemaID", this.kalkulationsschemaID),
					new Parameter("WaehrungID", this.währung),
					new Parameter(Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName, this.mMindestBestellwert),
					new Parameter("bTechnologiespezifisch", this.Technologiespezifisch),
					new Parameter("MatEigenleistungID", DbConnection.NullsafeInt(this.matEigenlesitungID)),
					new Parameter("aKundenArtikelnummer", this.kundenArtikelnummer ?? ""),
					new Parameter("aArtikelBez", this.Artikelbezeichnung));
                // The date parameters go last and are kept apart because the duplicate check
                // handles them differently from the others.
                Parameter dateVonParameterTemp = new Parameter("dateVon", this.DateVon);
				Parameter dateBisParameterTemp = new Parameter("dateBis", this.DateBis);
				parameter.Add(dateVonParameterTemp);
				parameter.Add(dateBisParameterTemp);

				// A date counts as missing when the parameter value is null or DBNull.
				bool dateVonNullTemp = dateVonParameterTemp.odbcparm.Value == null || dateVonParameterTemp.odbcparm.Value == System.DBNull.Value;
				bool dateBisNullTemp = dateBisParameterTemp.odbcparm.Value == null || dateBisParameterTemp.odbcparm.Value == System.DBNull.Value;

                // Builds a count query with one condition per parameter: NULL values become "IS
                // NULL" and other values become "=?" with a matching parameter in the same order.
                // With both dates set, a match needs a stored range that encloses this one
                // (dateVon <= new start and dateBis >= new end). With only one date set, only the
                // missing one is tested (IS NULL). With neither set, the dates play no part.
                string sql = "SELECT COUNT(*) FROM " + Fenvito.Dal.Schema.Tables.Rabatte.TableName + " WHERE ";
				List<Parameter> abfrageParameter = new List<Parameter>();

				foreach (Parameter item in parameter)
				{
					if (item.odbcparm.Value == null || item.odbcparm.Value == System.DBNull.Value)
					{
						// Missing dates become IS NULL only when the other date is present; when
						// both are missing neither is tested.
						if ((item.odbcparm.ParameterName != "dateVon" && item.odbcparm.ParameterName != "dateBis")
							|| !(dateVonNullTemp && dateBisNullTemp))
						{
							sql += item.odbcparm.ParameterName + " IS NULL AND ";
						}
					}
					else if (item.odbcparm.ParameterName == "dateVon")
					{
						if (!dateBisNullTemp)
						{
							sql += item.odbcparm.ParameterName + "<=" + DbTools.DateToDBValue(this.DateVon) + " AND ";
						}
					}
					else if (item.odbcparm.ParameterName == "dateBis")
					{
						if (!dateVonNullTemp)
						{
							sql += item.odbcparm.ParameterName + ">=" + DbTools.DateToDBValue(this.DateBis) + " AND ";
						}
					}
					else
					{
						sql += item.odbcparm.ParameterName + "=? AND ";
						abfrageParameter.Add(new Parameter(item.odbcparm.ParameterName, item.odbcparm.Value));
					}
				}

				// The query ends in "AND", so one more condition is always appended: existing
				// rules leave out their own row, and new rules add a condition that is always
				// true.
				if (!isNew)
				{
					sql += " RabattID!=" + ID.ToString();
				}
				else
				{
					sql += " (1=1)";
				}

				// The result is read as text, so any count other than "0" means an equal rule
				// exists.
				if (DbConnection.Current.gettext(sql, abfrageParameter.ToArray()) != "0")
				{
					if (Validierung)
					{
						throw new ZephirIllegalOperationException(RabattBereitsVorhanden);
					}
					return;
				}

				// These values are only written; two rules that differ only in prices, notes, lock
				// or delivery time count as duplicates.
				parameter.AddRange(
					new Parameter("bKalkulationsSperre", this.KalkulationSperre),
					new Parameter("aAngebotnummer", this.angebotNr ?? ""),
					new Parameter("aBemerkung", this.bemerkung),
					new Parameter("fpPL1", this.preisliste[0]),
					new Parameter("fpPL2", this.preisliste[1]),
					new Parameter("fpPL3", this.preisliste[2]),
					new Parameter("fpPL4", this.preisliste[3]),
					new Parameter("fpPL5", this.preisliste[4]),
					new Parameter("fpPL6", this.preisliste[5]),
					new Parameter("lieferzeit", this.Lieferzeit.Wert),
					new Parameter("lieferzeitWE", this.Lieferzeit.AktEinheit));
				// The insert or update runs in a transaction that is committed only after the
				// write succeeds.
				DbConnection.Current.BeginTransaction_OBSOLETE();
				try
				{
                if (this.isNew)
                {
                    this.id = DbConnection.Current.InsertValues_ID(Fenvito.Dal.Schema.Tables.Rabatte.TableName, (Parameter[])parameter);
                    this.isNew = false;
                }
                else
                {
                    DbConnection.Current.UpdateValues(Fenvito.Dal.Schema.Tables.Rabatte.TableName, "RabattID=" + this.id.ToString(), (Parameter[])parameter);
                }
				DbConnection.Current.Commit_OBSOLETE();
				}
				catch (ZephirDuplicateEntryException)
				{
					// A duplicate-key error passes straight through to the outer handler, which
					// does the rollback.
					throw;
				}
				catch
				{
					DbConnection.Current.Rollback_OBSOLETE();
					throw;
				}
			}
			catch (ZephirDuplicateEntryException ex)
			{
				// Only a duplicate-key error from the database is rolled back here. Other
				// database errors are rolled back where the transaction is opened.
				DbConnection.Current.Rollback_OBSOLETE();

				// Turns the duplicate-key error into an ApplicationException with a readable
				// message and the original as inner exception.
				throw new ApplicationException("Ein Rabatt mit diesen Werten ist bereits vorhanden.".Translate(), ex);
			}
		}

		/// <summary>
		/// Lädt den Rabatt neu aus der Datenbank.
		/// </summary>
		public void RabbatNeuLaden()
		{

			// Rules without a valid ID, such as unsaved ones, are not reloaded.
			if (!DatensatzToolkit.IsValidID(this.ID))
				return;
			// The joins add display columns that this method does not read back; only the discount
			// table's own columns are assigned below.
			string sql = @"SELECT DISTINCT 
					r.*,
					vd.aBez AS Artikelbez,
					vd.aArtikelNummer AS ArtikelNr,
					ba.aZeichnungsnummer AS ZeichnungsNr,
					ekef.fpEKmenge AS ekfEKmenge,
					ekef2.fpEKmenge AS ekfEKLAmenge,
					ba.fpFaktorVkZuPPS,
					ekef.fpFaktorekzuvk AS ekfEKzuVK,
					ekef.bFaktorVkZuEk AS ekfbFaktorVkZuEk,
					ekef2.fpFaktorekzuvk AS ekfEKLAzuVK,
					ekef2.bFaktorVkZuEk AS ekf2bFaktorVkZuEk,
					kd.aFirm1 AS Kundenbez,
					kd.Nummer AS KundenNr,
					kd.Preisliste AS Kundenpreisliste,
					hd.aFirm1 AS Herstellerbez,
					hd.Nummer AS HerstellerNr,
					ld.aFirm1 AS Lieferantenbez,
					ld.Nummer AS LieferantenNr,
					xkkat.aBez AS kundenkategorienbezeichnung,
					xakat.aBez AS Artikelkategorienbezeichnung,
					aufg.aBezeichnung AS Projektbezeichnung 
				FROM rabatte r 
				LEFT JOIN lieferantenartikelstamm katart 
					ON katart.LieferantenartikelstammID=r.LieferantenartikelID 
				LEFT JOIN einkauffaktor ekef2 
					ON katart.ekFaktorID=ekef2.ekFaktorID
				LEFT JOIN varianten vd 
					ON (r.VariantenID=vd.VariantenID 
					OR vd.VariantenID=katart.VariantenID)
				LEFT JOIN basisartikel ba 
					ON ba.BasisartikelID=vd.BasisartikelID
				LEFT JOIN einkauffaktor ekef 
					ON ba.ekFaktorID=ekef.ekFaktorID 
				LEFT JOIN kunden kd 
					ON r.KundenID=kd.KundenID 
				LEFT JOIN kunden hd 
					ON r.HerstellerID=hd.KundenID 
				LEFT JOIN kunden ld 
					ON r.LieferantID=ld.KundenID 
				LEFT JOIN kategorien xkkat 
					ON r.KundenKategorieID=xkkat.KategorienID 
				LEFT JOIN kategorien xakat 
					ON r.ArtikelKategorieID=xakat.KategorienID 
				LEFT JOIN projekte proj 
					ON r.ProjektID=proj.ProjektID 
				LEFT JOIN aufgaben aufg 
					ON aufg.AufgabenID=proj.HauptaufgabenID 
				WHERE r.RabattID=" + this.ID.ToString();

			using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(sql))
			{
				// With more than one row, the values of the last row remain.
				while (RD.Read())
				{
					this.ArtikelID = RD.GetNullsafeInt("VariantenID", 0);
					this.lieferantenartikelID = RD.GetNullsafeInt("LieferantenartikelID", 0);
					this.id = RD.GetInt32("RabattID");
					this.techPosID = RD.GetNullsafeInt("TechposID", 0);

					this.artikelgruppeID = RD.GetNullsafeInt("ArtikelKategorieID", 0);
					this.kundenID = RD.GetNullsafeInt("KundenID", 0);
					this.kundengruppeID = RD.GetNullsafeInt("KundenKategorieID", 0);
					this.lieferantID = RD.GetNullsafeInt("LieferantID", 0);
					this.herstellerID = RD.GetNullsafeInt("HerstellerID", 0);
					this.projektID = RD.GetNullsafeInt("ProjektID", 0);
					this.Menge = RD.GetDecimal("fpAbMenge");
					// Read with GetString, not the null-safe variant, so a NULL in this column, in
					// aBemerkung or in aAngebotNummer is not turned into an empty string here.
					this.kundenArtikelnummer = RD.GetString("aKundenArtikelnummer");

					for (int i = 0; i < NUMBER_OF_PREISLISTE; ++i)
					{
						this.preisliste[i] = RD.GetDecimal(String.Format("fpPL{0}", i + 1));
					}
					this.rabattTyp = RabattTyp.GetByID(RD.GetInt32("eRabattTyp"));
					this.wawiBereich = FiBuModul.Base.WaWiBereich.GetByID(RD.GetInt32("eWaWiBereich"));
					wawiBereichStatic = this.wawiBereich;
					this.bemerkung = RD.GetString("aBemerkung");
					// NULL dates become null here, which IsGültig treats as an open bound.
					this.DateVon = RD.IsDBNull("dateVon") ? null : RD.GetZephirDate("dateVon");
					this.DateBis = RD.IsDBNull("dateBis") ? null : RD.GetZephirDate("dateBis");
					// A missing document number becomes 0 here, whereas the reader constructors
					// use -1.
					this.preisQuelle = RD.GetNullsafeInt("BelegNr", 0);
					this.QuellBelegTyp = (BelegTyp)RD.GetNullsafeInt("BelegTyp", 0);
					this.kalkulationsschemaID = RD.GetNullsafeInt("kalkulationsschemaID", 0);
					mMindestBestellwert = RD.GetDecimal(Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName);
					matEigenlesitungID = RD.GetNullsafeInt("MatEigenleistungID", 0);
					this.angebotNr = RD.GetString("aAngebotNummer");
					this.KalkulationSperre = RD.GetBoolean("bKalkulationsSperre");
				}
			}
		}


		/// <summary>
		/// Saves with validation but ignores the "already exists" error, detected by its message
		/// text; every other validation error is thrown again.
		/// </summary>
		public void SaveNoMultiWarning()
		{
			try
			{
				Save(true);
			}
			catch (ZephirIllegalOperationException e)
			{
				if (e.Message != RabattBereitsVorhanden)
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Every key read here must be present in the dictionary, or the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		public void FromDictionary(Dictionary<string, object> values)
		{
			// Convert.ToInt32 turns a null value into 0, so missing IDs end up as "not set".
			this.ArtikelID = Convert.ToInt32(values["VariantenID"]);
			this.lieferantenartikelID = Convert.ToInt32(values["LieferantenartikelID"]);
			this.id = Convert.ToInt32(values["RabattID"]);
			this.techPosID = Convert.ToInt32(values["TechposID"]);

			this.artikelgruppeID = Convert.ToInt32(values["ArtikelKategorieID"]);
			this.kundenID = Convert.ToInt32(values["KundenID"]);
			this.kundengruppeID = Convert.ToInt32(values["KundenKategorieID"]);
			this.lieferantID = Convert.ToInt32(values["LieferantID"]);
			this.herstellerID = Convert.ToInt32(values["HerstellerID"]);
			this.projektID = Convert.ToInt32(values["ProjektID"]);
			this.Menge = Convert.ToDecimal(values["fpAbMenge"]);
			this.kundenArtikelnummer = values["aKundenArtikelnummer"].ToString();

			for (int i = 0; i < NUMBER_OF_PREISLISTE; ++i)
			{
				this.preisliste[i] = Convert.ToDecimal(values[String.Format("fpPL{0}", i + 1)]);
			}

			this.rabattTyp = RabattTyp.GetByID(Convert.ToInt32(values["eRabattTyp"]));
			this.wawiBereich = FiBuModul.Base.WaWiBereich.GetByID(Convert.ToInt32(values["eWaWiBereich"]));
			wawiBereichStatic = this.wawiBereich;
			this.bemerkung = values["aBemerkung"].ToString();
			// Null dates stay null and so leave the validity range open on that side.
			this.DateVon = values["dateVon"] == null ? null : new ZephirDate(Convert.ToDateTime(values["dateVon"]));
			this.DateBis = values["dateBis"] == null ? null : new ZephirDate(Convert.ToDateTime(values["dateBis"]));
			this.preisQuelle = values["BelegNr"] != null ? Convert.ToInt64(values["BelegNr"]) : -1;
			// A direct cast, so the value must already be a boxed BelegTyp.
			this.QuellBelegTyp = (BelegTyp)(values["BelegTyp"]);
			this.kalkulationsschemaID = Convert.ToInt32(values["kalkulationsschemaID"]);
			mMindestBestellwert = Convert.ToDecimal(values[Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName]);
			this.matEigenlesitungID = Convert.ToInt32(values["MatEigenleistungID"]);
			this.angebotNr = values["aAngebotNummer"].ToString();
		}

		/// <summary>
		/// Fills the rule from a document position: source document data for offers, orders and
		/// outgoing invoices, a default note, and the start date, currency and offer number from
		/// the document.
		/// </summary>
		public void SetFromArtikelPosition(IArtikelPosition Position)
		{
			BelegTyp belegTyp = Position.Beleg.BelegTyp;

			if (
				belegTyp == BelegTyp.Angebot ||
				belegTyp == BelegTyp.Auftrag ||
				belegTyp == BelegTyp.Ausgangsrechnung)
			{
				this.PreisQuelle = Position.Beleg.BelegNummer;
				this.QuellBelegTyp = Position.Beleg.BelegTyp;

				// Depending on the setup, customer prices taken from a document have no end date,
				// or they end on the position's due date.
				if (WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().KundenpreiseOhneAblaufdatumSpeichern == true)
				{
					this.DateBis = null;
				}
				else
				{
					this.DateBis = Position.FälligkeitsDatum;
				}
			}

			// A default note is set only when the note is empty or blank, and only for fixed-price
			// and percentage rules from a quantity.
			if ((this.rabattTyp == RabattTyp.FestpreisAbMenge) && string.IsNullOrWhiteSpace(this.Bemerkung))
			{
				this.Bemerkung = "Kundenspezifischer Staffelpreis".Translate();
			}
			else if ((this.rabattTyp == RabattTyp.RabattAbMenge) && string.IsNullOrWhiteSpace(this.Bemerkung))
			{
				this.Bemerkung = "Kundenspezifischer Rabatt".Translate();
			}
			// These three values are taken from the document for every document type, not only the
			// three types above.
			this.DateVon = Position.Beleg.BelegDatum;
			this.WährungID = Position.Beleg.Währung.ID;
			this.AngebotNr = Position.Beleg.BelegNummer2;
		}

		/// <summary>
		/// Loads the unit factors, first for the catalogue article; only when that gives null are
		/// they read from the article master, with defaults filled in.
		/// </summary>
		internal static ArtikelfaktorenInfo ArtikelfaktorenInfo(int LieferantenartikelID, int VariantenID)
		{
			ArtikelfaktorenInfo info = WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog.ArtikelfaktorenInfoLaden(LieferantenartikelID);

			if (info == null)
			{
				info = new ArtikelfaktorenInfo();

				// For variant IDs of 1 or lower, an empty info object is returned instead of null.
				if (VariantenID > 1)
				{
                    string sql = @"SELECT 
						eb.fpFaktorEkZuVk AS FaktorEkZuVkStamm,
						eb.bFaktorVkZuEk AS bFaktorLagerZuEkStamm,
						b.fpFaktorVKzuPPS,
						eb.fpEkMenge AS PreisProEkStamm,
						b.fpVKMenge,
						v.fpEKPmanuell,
						IFNULL(ELT(b.eEkEinheitModus,ee.aEinheitenzeichen,ee.aBez,ee.aBezeichnungMZ),ee.aEinheitenzeichen) AS EinheitEkStamm,
						IFNULL(ELT(b.eVkEinheitModus,ev.aEinheitenzeichen,ev.aBez,ev.aBezeichnungMZ),ev.aEinheitenzeichen) AS EinheitVkStamm,
						b.PpsEinheitID,
						v.fpOffsetBestell,
						v.fpOffsetBestellWE,
						v.aArtikelnummer,
						v.aBez
						FROM varianten v
						JOIN basisartikel b ON v.BasisartikelID=b.BasisartikelID
						JOIN einkauffaktor eb ON b.EkFaktorID=eb.EkFaktorID
						JOIN ppseinheit ee ON eb.EkEinheitID=ee.EinheitID
						JOIN ppseinheit ev ON b.VkEinheitID=ev.EinheitID
						WHERE v.VariantenID=" + VariantenID.ToString();
					using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sql))
					{
						// A variant without a matching base article, purchase factor or units
						// finds no row, and then null is returned.
						if (!r.Read())
						{
							return null;
						}
						info.FaktorEkZuLagerStammZurAnzeige = r.GetNullsafeDecimal("FaktorEkZuVkStamm");
						// A factor of 0 or NULL is replaced by 1, so the division below never
						// divides by zero.
						if (info.FaktorEkZuLagerStammZurAnzeige == decimal.Zero)
						{
							info.FaktorEkZuLagerStammZurAnzeige = decimal.One;
						}
						bool bFaktorLagerZuEkStamm = false;
						if (!r.IsDBNull("bFaktorLagerZuEkStamm"))
						{
							bFaktorLagerZuEkStamm = r.GetBoolean("bFaktorLagerZuEkStamm");
						}
						// When the flag is set, the factor is given the other way round and is
						// inverted. Example: a shown factor of 4 gives 0.25 for calculation;
						// without the flag both are 4.
						info.FaktorEkZuLagerStammZurBerechnung = bFaktorLagerZuEkStamm ? decimal.One / info.FaktorEkZuLagerStammZurAnzeige : info.FaktorEkZuLagerStammZurAnzeige;
						info.FaktorLagerZuPPS = r.GetNullsafeDecimal("fpFaktorVKzuPPS");
						// Zero or negative factors to the production unit become 1.
						if (info.FaktorLagerZuPPS <= decimal.Zero)
						{
							info.FaktorLagerZuPPS = decimal.One;
						}
						info.PreisProEkStamm = r.GetNullsafeDecimal("PreisProEkStamm");
						info.PreisProVkStamm = r.GetNullsafeDecimal("fpVKMenge");
						info.PreisEkStammInMW = r.GetNullsafeDecimal("fpEKPmanuell");
						// Unit names are stored as JSON text per language and are read in the
						// logged-on user's language.
						IsoCode NeutralerLogonIsoCode = User.Current.IsoCode;
						if (!r.IsDBNull("EinheitEkStamm"))
						{
							info.EinheitEkStamm = new ZJson(NeutralerLogonIsoCode, r.GetString("EinheitEkStamm")).GetString();
						}
						if (!r.IsDBNull("EinheitVkStamm"))
						{
							info.EinheitVkStamm = new ZJson(NeutralerLogonIsoCode, r.GetString("EinheitVkStamm")).GetString();
						}
						if (!r.IsDBNull("PpsEinheitID"))
						{
                            info.EinheitPPS = EinheitenTabelle.GetEinheitByID(r.GetInt32("PpsEinheitID"));
						}
						info.Lieferzeit = WE.GetWertEinheit(r, "fpOffsetBestell");
						info.VariantenID = VariantenID;
						info.NummerUndBezeichnung = (r.GetNullsafeString("aArtikelnummer") + " " + r.GetNullsafeString("aBez"));
						// Trim removes the separating space when number or description is empty.
						info.NummerUndBezeichnung = info.NummerUndBezeichnung.Trim();
					}
				}
			}
			return info;
		}



		#region Hilfsmethoden



		/// <summary>
		/// Combines the key values of a rule into one int: the scaled quantity XOR a weighted sum
		/// of the type and the IDs.
		/// </summary>
		internal static int GetHash(decimal Menge, RabattTyp Typ, int VariantenID, int LieferantenartikelID, int KundenID, int LieferantID)
		{
			// Example: quantity 1 gives 10007. Quantity 300000 gives 3002100000, which is above
			// the limit, so it is divided once by 571 to about 5257618.2, and the conversion
			// rounds it to 5257618.
			decimal amount = Menge * new decimal(10007);
			// The divisions keep the amount within the int range so that Convert.ToInt32 does not
			// throw OverflowException.
			while (amount > new decimal(2100000000))
			{
				amount = amount / new decimal(571);
			}
			while (amount < new decimal(-2100000000))
			{
				amount = amount / new decimal(571);
			}
			int a = Convert.ToInt32(amount);
			int b = (84067 * (Typ.ID + (VariantenID * 98663) + (LieferantenartikelID * 16477)) + (7 * KundenID) + (75133 * LieferantID));
			return a ^ b;
		}

		/// <summary>
		/// Quantities of the "from quantity" types get "&gt;= ", and all other types get "&lt;= ",
		/// matching RabattTypMengeAb.
		/// </summary>
		public static string MengeFormat(decimal Menge, RabattTyp Typ)
		{
			if (Typ == RabattTyp.NachlassFestAbMenge || Typ == RabattTyp.RabattAbMenge || Typ == RabattTyp.FestpreisAbMenge)
			{
				return ">= " + Format.Menge(Menge);
			}
			else
			{
				return "<= " + Format.Menge(Menge);
			}
		}

		/// <summary>
		/// Formats a value with purchase or sales decimal places chosen by EK. Fixed discounts and
		/// surcharges get a sign and the currency, percentages get a sign and "%", fixed prices get
		/// only the currency.
		/// </summary>
		public static string WertFormat(decimal Wert, RabattTyp Typ, bool EK, int NKSverkauf, int NKSeinkauf)
		{
			if (Typ == RabattTyp.NachlassFestAbMenge)
			{
				string preis = (EK ? Format.Einzelpreis(Wert, NKSeinkauf) : Format.EinzelpreisVK(Wert, NKSverkauf));
				return "-" + preis + " " + FBToolkit.GetWährung();
			}
			else if (Typ == RabattTyp.AufschlagFestBisMenge)
			{
				string preis = (EK ? Format.Einzelpreis(Wert, NKSeinkauf) : Format.EinzelpreisVK(Wert, NKSverkauf));
				return "+" + preis + " " + FBToolkit.GetWährung();
			}
			else if (Typ == RabattTyp.RabattAbMenge)
			{
				string preis = (EK ? Format.Einzelpreis(Wert, NKSeinkauf) : Format.EinzelpreisVK(Wert, NKSverkauf));
				return "-" + preis + " %";
			}
			else if (Typ == RabattTyp.AufschlagProzentBisMenge)
			{
				string preis = (EK ? Format.Einzelpreis(Wert, NKSeinkauf) : Format.EinzelpreisVK(Wert, NKSverkauf));
				return "+" + preis + " %";
			}
			else if (Typ == RabattTyp.FestpreisAbMenge || Typ == RabattTyp.FestpreisBisMenge)
			{
				String preis = (EK ? Format.Einzelpreis(Wert, NKSeinkauf) : Format.EinzelpreisVK(Wert, NKSverkauf));
				return preis + " " + FBToolkit.GetWährung();
			}
			else
			{
				// Any type not handled above throws ArgumentException.
				throw new ArgumentException("unbekannter Rabatttyp".Translate());
			}
		}

		/// <summary>
		/// Currency ID 0 falls back to the other overload with purchase formatting; otherwise it
		/// always uses the purchase decimal places and appends the currency symbol without a space.
		/// </summary>
		public static string WertFormat(decimal Wert, RabattTyp Typ, int Währungsid, int NKSVerkauf, int NKSEinkauf)
		{
			// The currency is looked up before the zero check, so the lookup also runs for ID 0.
			WindowsControlLibrary.Währungen.Währung w = WindowsControlLibrary.Währungen.Währung.GetByID(Währungsid);
			if (Währungsid == 0)
			{
				return WertFormat(Wert, Typ, true, NKSVerkauf, NKSEinkauf);
			}
			string preis = Format.Einzelpreis(Wert, NKSEinkauf);
			if (Typ == RabattTyp.FestpreisAbMenge || Typ == RabattTyp.FestpreisBisMenge || Typ == RabattTyp.NachlassFestAbMenge || Typ == RabattTyp.AufschlagFestBisMenge)
			{
				return preis + w.WKZ;
			}
			else if (Typ == RabattTyp.RabattAbMenge || Typ == RabattTyp.AufschlagProzentBisMenge)
			{
				return preis + "%";
			}
			else
			{
				throw new ArgumentException("unbekannter Rabatttyp".Translate());
			}
		}
		#endregion

	}
}
