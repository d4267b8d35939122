/*
 * Maps a set of database tables to typed column handles built on the shared Table base. Each
 * sealed class passes its lower-case table name and a caller-chosen alias to the Table
 * constructor. It then builds one TableColumn per column, handing it the table instance and the
 * column name as spelled in the database. Where a table has a key, the constructor assigns the key
 * column to PrimaryKey right after creating it, and for some tables also sets AutoIncrement. The
 * public readonly fields let other code refer to columns by member instead of by string; they are
 * filled only inside the constructors, so a table object is complete once construction returns.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using Tools;
using DatabaseLibrary;
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for the lieferantenartikelstamm table, whose constructor makes
	/// LieferantenArtikelstammID the key and sets AutoIncrement.
	/// </summary>
	public sealed class LieferantenartikelstammTable
	 : Table
	{

		/// <summary>
		/// Key column; like every field here it stays null until the constructor creates it, which
		/// is why PrimaryKey is only assigned afterwards.
		/// </summary>
		public readonly TableColumn LieferantenArtikelstammID;
		
		public readonly TableColumn LieferantID;
		
		public readonly TableColumn VariantenID;
		
		public readonly TableColumn WarengruppenID;
		
		public readonly TableColumn dateGueltig;
		
		public readonly TableColumn dateVon;
		
		public readonly TableColumn bSpezifischerPreis;
		
		public readonly TableColumn fpLieferzeit;
		
		public readonly TableColumn fpLieferzeitWE;
		
		public readonly TableColumn aBezeichnung1;
		
		public readonly TableColumn aBezeichnung2;
		
		public readonly TableColumn aLiefMatchcode;
		
		public readonly TableColumn WaehrungID;
		
		public readonly TableColumn aBestellnummer;
		
		public readonly TableColumn aZeichnungsnummer;
		
		public readonly TableColumn aBarcode;
		
		public readonly TableColumn aHerstellernummer;
		
		public readonly TableColumn aHersteller;
		
		public readonly TableColumn fpPreis;
		
		public readonly TableColumn fpEVP;
		
		public readonly TableColumn fpGebinde;
		
		public readonly TableColumn fpRabatt;
		
		public readonly TableColumn fpGewicht;
		
		public readonly TableColumn fpKupferpreis;
		
		public readonly TableColumn fpKupferzahl;

		public readonly TableColumn eKupfermerker;

		public readonly TableColumn GarantieEK;
		
		public readonly TableColumn aBemerkung;
		
		public readonly TableColumn aURL;
		
		public readonly TableColumn fpMinBestellmenge;
		
		public readonly TableColumn DeziLohnminuten;
		
		public readonly TableColumn Versionhash;

		public readonly TableColumn RohstoffID;

		public readonly TableColumn EKFaktorID;

		public readonly TableColumn aVersion;
		
		public readonly TableColumn bVerkaufKonsignation;
		
		public readonly TableColumn bEinkaufKonsignation;
		
		public readonly TableColumn bArchiv;
		
		public readonly TableColumn dateGeaendert;
		
		public readonly TableColumn dateLtzEinkauf;
		
		public readonly TableColumn dateLtzVerkauf;
		
		public readonly TableColumn eEkEinheitModus;
		
		
		/// <summary>
		/// The alias goes to Table unchanged alongside the fixed name "lieferantenartikelstamm".
		/// Every call builds a fresh set of TableColumn objects bound to this instance, so two
		/// instances with different aliases do not share column objects.
		/// </summary>
		public LieferantenartikelstammTable( string alias )
			:
			base( "lieferantenartikelstamm", alias )
		{
			
			LieferantenArtikelstammID = new TableColumn( this, "LieferantenArtikelstammID" );
			// Must follow the column's creation: before the previous statement runs the readonly
			// field is still null, so swapping the two would hand Table a null key.
			this.PrimaryKey = LieferantenArtikelstammID;
			// AutoIncrement is set right after the key. In this document LiefererfahrungTable,
			// ListviewcolumnindicesTable, ListviewcolumnsortTable, LockedtablesTable and
			// LohngruppeTable assign a key without setting it, and LogistikeinrichtungTable sets
			// neither.
			this.AutoIncrement = true;
			
			LieferantID = new TableColumn( this, "LieferantID" );
			
			VariantenID = new TableColumn( this, "VariantenID" );
			
			WarengruppenID = new TableColumn( this, "WarengruppenID" );
			
			dateGueltig = new TableColumn( this, "dateGueltig" );
			
			dateVon = new TableColumn( this, "dateVon" );
			
			bSpezifischerPreis = new TableColumn( this, "bSpezifischerPreis" );
			
			fpLieferzeit = new TableColumn( this, "fpLieferzeit" );
			
			fpLieferzeitWE = new TableColumn( this, "fpLieferzeitWE" );
			
			aBezeichnung1 = new TableColumn( this, "aBezeichnung1" );
			
			aBezeichnung2 = new TableColumn( this, "aBezeichnung2" );
			
			aLiefMatchcode = new TableColumn( this, "aLiefMatchcode" );
			
			WaehrungID = new TableColumn( this, "WaehrungID" );
			
			aBestellnummer = new TableColumn( this, "aBestellnummer" );
			
			aZeichnungsnummer = new TableColumn( this, "aZeichnungsnummer" );
			
			aBarcode = new TableColumn( this, "aBarcode" );
			
			aHerstellernummer = new TableColumn( this, "aHerstellernummer" );
			
			aHersteller = new TableColumn( this, "aHersteller" );
			
			fpPreis = new TableColumn( this, "fpPreis" );
			
			fpEVP = new TableColumn( this, "fpEVP" );
			
			fpGebinde = new TableColumn( this, "fpGebinde" );
			
			fpRabatt = new TableColumn( this, "fpRabatt" );
			
			fpGewicht = new TableColumn( this, "fpGewicht" );
			
			fpKupferpreis = new TableColumn( this, "fpKupferpreis" );
			
			fpKupferzahl = new TableColumn( this, "fpKupferzahl" );
			
			eKupfermerker = new TableColumn( this, "eKupfermerker" );
			
			GarantieEK = new TableColumn( this, "GarantieEK" );
			
			aBemerkung = new TableColumn( this, "aBemerkung" );
			
			aURL = new TableColumn( this, "aURL" );
			
			fpMinBestellmenge = new TableColumn( this, "fpMinBestellmenge" );
			
			// The database name passed here starts with a lower-case d while the field is
			// DeziLohnminuten; only the string reaches TableColumn, so renaming the field leaves
			// the column name untouched.
			DeziLohnminuten = new TableColumn( this, "deziLohnminuten" );
			
			// Same split between field and column name: the field is Versionhash and the string is
			// "versionhash", whereas the other tables in this document pass "VersionHash".
			Versionhash = new TableColumn( this, "versionhash" );
			
			RohstoffID = new TableColumn( this, "RohstoffID" );
			
			EKFaktorID = new TableColumn( this, "EKFaktorID" );
			
			aVersion = new TableColumn( this, "aVersion" );
			
			bVerkaufKonsignation = new TableColumn( this, "bVerkaufKonsignation" );
			
			bEinkaufKonsignation = new TableColumn( this, "bEinkaufKonsignation" );
			
			bArchiv = new TableColumn( this, "bArchiv" );
			
			dateGeaendert = new TableColumn( this, "dateGeaendert" );
			
			dateLtzEinkauf = new TableColumn( this, "dateLtzEinkauf" );
			
			dateLtzVerkauf = new TableColumn( this, "dateLtzVerkauf" );
			
			eEkEinheitModus = new TableColumn( this, "eEkEinheitModus" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for lieferbedingung, keyed and auto-incremented on LieferbedingungID,
	/// following the same create-then-assign order as above.
	/// </summary>
	public sealed class LieferbedingungTable
	 : Table
	{

		public readonly TableColumn LieferbedingungID;
		
		public readonly TableColumn aCode;
		
		public readonly TableColumn aBeschreibung;
		
		public readonly TableColumn TexteID;
		
		
		public LieferbedingungTable( string alias )
			:
			base( "lieferbedingung", alias )
		{
			
			LieferbedingungID = new TableColumn( this, "LieferbedingungID" );
			this.PrimaryKey = LieferbedingungID;
			this.AutoIncrement = true;
			
			aCode = new TableColumn( this, "aCode" );
			
			aBeschreibung = new TableColumn( this, "aBeschreibung" );
			
			TexteID = new TableColumn( this, "TexteID" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Two-column table keyed on LiefererfahrungID; AutoIncrement is not touched here, so it keeps
	/// whatever value Table gives it.
	/// </summary>
	public sealed class LiefererfahrungTable
	 : Table
	{

		public readonly TableColumn LiefererfahrungID;
		
		public readonly TableColumn aBez;
		
		
		public LiefererfahrungTable( string alias )
			:
			base( "liefererfahrung", alias )
		{
			
			LiefererfahrungID = new TableColumn( this, "LiefererfahrungID" );
			this.PrimaryKey = LiefererfahrungID;
			
			aBez = new TableColumn( this, "aBez" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for listviewcolumnindices, whose constructor assigns PrimaryKey three times.
	/// </summary>
	public sealed class ListviewcolumnindicesTable
	 : Table
	{

		public readonly TableColumn ListViewID;
		
		public readonly TableColumn PhysicalIndex;
		
		public readonly TableColumn Virtualindex;
		
		public readonly TableColumn Width;
		
		public readonly TableColumn bVisible;
		
		public readonly TableColumn aName;
		
		public readonly TableColumn ProfileID;
		
		
		public ListviewcolumnindicesTable( string alias )
			:
			base( "listviewcolumnindices", alias )
		{
			
			ListViewID = new TableColumn( this, "ListViewID" );
			// PrimaryKey is assigned right after each key column is created, in the order
			// ListViewID, PhysicalIndex, ProfileID. What the repeated assignments leave behind is
			// decided by Table's PrimaryKey setter, so reordering these statements can change the
			// result.
			this.PrimaryKey = ListViewID;
			
			PhysicalIndex = new TableColumn( this, "PhysicalIndex" );
			this.PrimaryKey = PhysicalIndex;
			
			Virtualindex = new TableColumn( this, "Virtualindex" );
			
			Width = new TableColumn( this, "Width" );
			
			bVisible = new TableColumn( this, "bVisible" );
			
			aName = new TableColumn( this, "aName" );
			
			ProfileID = new TableColumn( this, "ProfileID" );
			this.PrimaryKey = ProfileID;
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Same key pattern as ListviewcolumnindicesTable: PrimaryKey receives ListViewID,
	/// SortColumnIdx and ProfileID in that order, and AutoIncrement is not set.
	/// </summary>
	public sealed class ListviewcolumnsortTable
	 : Table
	{

		public readonly TableColumn ListViewID;
		
		public readonly TableColumn SortColumnIdx;
		
		public readonly TableColumn bAsc;
		
		public readonly TableColumn ProfileID;
		
		
		public ListviewcolumnsortTable( string alias )
			:
			base( "listviewcolumnsort", alias )
		{
			
			ListViewID = new TableColumn( this, "ListViewID" );
			this.PrimaryKey = ListViewID;
			
			SortColumnIdx = new TableColumn( this, "SortColumnIdx" );
			this.PrimaryKey = SortColumnIdx;
			
			bAsc = new TableColumn( this, "bAsc" );
			
			ProfileID = new TableColumn( this, "ProfileID" );
			this.PrimaryKey = ProfileID;
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for listviews, keyed and auto-incremented on ListViewID.
	/// </summary>
	public sealed class ListviewsTable
	 : Table
	{

		public readonly TableColumn ListViewID;
		
		public readonly TableColumn aName;
		
		
		public ListviewsTable( string alias )
			:
			base( "listviews", alias )
		{
			
			ListViewID = new TableColumn( this, "ListViewID" );
			this.PrimaryKey = ListViewID;
			this.AutoIncrement = true;
			
			aName = new TableColumn( this, "aName" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for lizenzverwaltung, keyed and auto-incremented on LizenzID.
	/// </summary>
	public sealed class LizenzverwaltungTable
	 : Table
	{

		public readonly TableColumn LizenzID;
		
		public readonly TableColumn KundenID;
		
		public readonly TableColumn WaWi;
		
		public readonly TableColumn WaWiPers;
		
		public readonly TableColumn WaWiCRM;
		
		public readonly TableColumn Rw;
		
		public readonly TableColumn RWAlgBh;
		
		public readonly TableColumn RWCtrl;
		
		public readonly TableColumn Pps;
		
		public readonly TableColumn PPSKpzPln;
		
		public readonly TableColumn Terminal;
		
		public readonly TableColumn aZPVersion;
		
		public readonly TableColumn dateDatum;
		
		public readonly TableColumn aBemerkung;
		
		
		public LizenzverwaltungTable( string alias )
			:
			base( "lizenzverwaltung", alias )
		{
			
			LizenzID = new TableColumn( this, "LizenzID" );
			this.PrimaryKey = LizenzID;
			this.AutoIncrement = true;
			
			KundenID = new TableColumn( this, "KundenID" );
			
			WaWi = new TableColumn( this, "WaWi" );
			
			// Several field names here differ from the database spelling, for example WaWiPers for
			// "WaWi_Pers", Rw for "RW" and Pps for "PPS"; the string passed to TableColumn is the
			// name that counts, not the field name.
			WaWiPers = new TableColumn( this, "WaWi_Pers" );
			
			WaWiCRM = new TableColumn( this, "WaWi_CRM" );
			
			Rw = new TableColumn( this, "RW" );
			
			RWAlgBh = new TableColumn( this, "RW_AlgBh" );
			
			RWCtrl = new TableColumn( this, "RW_Ctrl" );
			
			Pps = new TableColumn( this, "PPS" );
			
			PPSKpzPln = new TableColumn( this, "PPS_KpzPln" );
			
			Terminal = new TableColumn( this, "Terminal" );
			
			aZPVersion = new TableColumn( this, "aZPVersion" );
			
			dateDatum = new TableColumn( this, "dateDatum" );
			
			aBemerkung = new TableColumn( this, "aBemerkung" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for lockedtables, keyed on LockedTableID without setting AutoIncrement.
	/// </summary>
	public sealed class LockedtablesTable
	 : Table
	{

		public readonly TableColumn LockedTableID;
		
		public readonly TableColumn aTabelle;
		
		public readonly TableColumn UserID;
		
		public readonly TableColumn Version;
		
		
		public LockedtablesTable( string alias )
			:
			base( "lockedtables", alias )
		{
			
			LockedTableID = new TableColumn( this, "LockedTableID" );
			this.PrimaryKey = LockedTableID;
			
			aTabelle = new TableColumn( this, "aTabelle" );
			
			UserID = new TableColumn( this, "UserID" );
			
			Version = new TableColumn( this, "Version" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for loggingtabelle, keyed and auto-incremented on LogID.
	/// </summary>
	public sealed class LoggingtabelleTable
	 : Table
	{

		public readonly TableColumn LogID;
		
		public readonly TableColumn aUserName;
		
		public readonly TableColumn dateDatum;
		
		public readonly TableColumn TabellenID;
		
		public readonly TableColumn DatensatzID;
		
		public readonly TableColumn aBemerkung;
		
		
		public LoggingtabelleTable( string alias )
			:
			base( "loggingtabelle", alias )
		{
			
			LogID = new TableColumn( this, "LogID" );
			this.PrimaryKey = LogID;
			this.AutoIncrement = true;
			
			aUserName = new TableColumn( this, "aUserName" );
			
			dateDatum = new TableColumn( this, "dateDatum" );
			
			TabellenID = new TableColumn( this, "TabellenID" );
			
			DatensatzID = new TableColumn( this, "DatensatzID" );
			
			aBemerkung = new TableColumn( this, "aBemerkung" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for logistikeinrichtung.
	/// </summary>
	public sealed class LogistikeinrichtungTable
	 : Table
	{

		public readonly TableColumn TransportDienstID;
		
		public readonly TableColumn TransportArtID;
		
		public readonly TableColumn WrTransportArtID;
		
		public readonly TableColumn PackerID;
		
		public readonly TableColumn aDatenbank;
		
		public readonly TableColumn Direktversand;
		
		public readonly TableColumn VersionHash;
		
		public readonly TableColumn aLieferabrufArchivPfad;
		
		
		public LogistikeinrichtungTable( string alias )
			:
			base( "logistikeinrichtung", alias )
		{
			
			// Unlike the other constructors in this document, none of these columns is assigned to
			// PrimaryKey and AutoIncrement is not set, so both keep whatever value Table gives
			// them.
			TransportDienstID = new TableColumn( this, "TransportDienstID" );
			
			TransportArtID = new TableColumn( this, "TransportArtID" );
			
			WrTransportArtID = new TableColumn( this, "WrTransportArtID" );
			
			PackerID = new TableColumn( this, "PackerID" );
			
			aDatenbank = new TableColumn( this, "aDatenbank" );
			
			Direktversand = new TableColumn( this, "Direktversand" );
			
			VersionHash = new TableColumn( this, "VersionHash" );
			
			aLieferabrufArchivPfad = new TableColumn( this, "aLieferabrufArchivPfad" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for lohngruppe, keyed on LohngruppeID without setting AutoIncrement.
	/// </summary>
	public sealed class LohngruppeTable
	 : Table
	{

		public readonly TableColumn LohngruppeID;
		
		public readonly TableColumn aLohngruppe;
		
		
		public LohngruppeTable( string alias )
			:
			base( "lohngruppe", alias )
		{
			
			LohngruppeID = new TableColumn( this, "LohngruppeID" );
			this.PrimaryKey = LohngruppeID;
			
			aLohngruppe = new TableColumn( this, "aLohngruppe" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for mahnstufe, keyed and auto-incremented on MahnStufeID.
	/// </summary>
	public sealed class MahnstufeTable
	 : Table
	{

		public readonly TableColumn MahnStufeID;
		
		public readonly TableColumn MahntextID;
		
		public readonly TableColumn KulanzTage;
		
		public readonly TableColumn fpZinssatz;
		
		public readonly TableColumn fpGebuehr;
		
		public readonly TableColumn bMaxMahnStufe;
		
		public readonly TableColumn Nummer;
		
		public readonly TableColumn MahnstufentextID;
		
		
		public MahnstufeTable( string alias )
			:
			base( "mahnstufe", alias )
		{
			
			MahnStufeID = new TableColumn( this, "MahnStufeID" );
			this.PrimaryKey = MahnStufeID;
			this.AutoIncrement = true;
			
			MahntextID = new TableColumn( this, "MahntextID" );
			
			KulanzTage = new TableColumn( this, "KulanzTage" );
			
			fpZinssatz = new TableColumn( this, "fpZinssatz" );
			
			fpGebuehr = new TableColumn( this, "fpGebuehr" );
			
			bMaxMahnStufe = new TableColumn( this, "bMaxMahnStufe" );
			
			Nummer = new TableColumn( this, "Nummer" );
			
			MahnstufentextID = new TableColumn( this, "MahnstufentextID" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for mahnvorschlag, keyed and auto-incremented on MVorschlagID.
	/// </summary>
	public sealed class MahnvorschlagTable
	 : Table
	{

		public readonly TableColumn MVorschlagID;
		
		public readonly TableColumn KundenID;
		
		public readonly TableColumn dateAktMahn;
		
		public readonly TableColumn dateZahlungsziel;
		
		public readonly TableColumn fpGebuehr;
		
		public readonly TableColumn AnspID;
		
		public readonly TableColumn AnschriftID;
		
		public readonly TableColumn fpBetrag;
		
		public readonly TableColumn fpZinsen;
		
		public readonly TableColumn AnzahlOP;
		
		public readonly TableColumn dateLtzBuch;
		
		public readonly TableColumn bMahnStatus;
		
		public readonly TableColumn aFirma;
		
		public readonly TableColumn Mahnstufe;
		
		public readonly TableColumn aText;
		
		public readonly TableColumn VersionHash;
		
		public readonly TableColumn bSeitenumbruch;
		
		
		public MahnvorschlagTable( string alias )
			:
			base( "mahnvorschlag", alias )
		{
			
			MVorschlagID = new TableColumn( this, "MVorschlagID" );
			this.PrimaryKey = MVorschlagID;
			this.AutoIncrement = true;
			
			KundenID = new TableColumn( this, "KundenID" );
			
			dateAktMahn = new TableColumn( this, "dateAktMahn" );
			
			dateZahlungsziel = new TableColumn( this, "dateZahlungsziel" );
			
			fpGebuehr = new TableColumn( this, "fpGebuehr" );
			
			AnspID = new TableColumn( this, "AnspID" );
			
			AnschriftID = new TableColumn( this, "AnschriftID" );
			
			fpBetrag = new TableColumn( this, "fpBetrag" );
			
			fpZinsen = new TableColumn( this, "fpZinsen" );
			
			AnzahlOP = new TableColumn( this, "AnzahlOP" );
			
			dateLtzBuch = new TableColumn( this, "dateLtzBuch" );
			
			bMahnStatus = new TableColumn( this, "bMahnStatus" );
			
			aFirma = new TableColumn( this, "aFirma" );
			
			Mahnstufe = new TableColumn( this, "Mahnstufe" );
			
			aText = new TableColumn( this, "aText" );
			
			VersionHash = new TableColumn( this, "VersionHash" );
			
			bSeitenumbruch = new TableColumn( this, "bSeitenumbruch" );
			
		}
	}
}
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Column handles for mahnweseneinrichtung, keyed and auto-incremented on EinrichtungID.
	/// </summary>
	public sealed class MahnweseneinrichtungTable
	 : Table
	{

		public readonly TableColumn EinrichtungID;
		
		public readonly TableColumn bAutomatischArchivieren;
		
		public readonly TableColumn ArchivierenAb;
		
		public readonly TableColumn VersionHash;
		
		
		public MahnweseneinrichtungTable( string alias )
			:
			base( "mahnweseneinrichtung", alias )
		{
			
			EinrichtungID = new TableColumn( this, "EinrichtungID" );
			this.PrimaryKey = EinrichtungID;
			this.AutoIncrement = true;
			
			bAutomatischArchivieren = new TableColumn( this, "bAutomatischArchivieren" );
			
			ArchivierenAb = new TableColumn( this, "ArchivierenAb" );

			VersionHash = new TableColumn( this, "VersionHash" );

		}
	}
}
