/*
 * Describes a group of database tables as objects. Each sealed class derives from Table and hands
 * its fixed table name and a caller-supplied alias to the base constructor. It then builds one
 * TableColumn per column, passing this so each column is bound to the instance that owns it, and
 * the readonly field is how callers reach that column. After creating the key column, each
 * constructor assigns it to PrimaryKey, and several also set AutoIncrement. The classes share no
 * state, and every construction produces a fresh set of column objects.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Maps the lagervariante table; every field name here matches its column string exactly, so
	/// fields and columns can be read one for one.
	/// </summary>
	public sealed class LagervarianteTable : Table
	{
		public readonly TableColumn LagerVarianteID;
		public readonly TableColumn VariantenID;
		public readonly TableColumn LagerplatzID;
		public readonly TableColumn fpMinbestand;
		public readonly TableColumn fpNormbestand;
		public readonly TableColumn fpMaxbestand;
		public readonly TableColumn fpBestand;
		public readonly TableColumn aBemerkung;
		public readonly TableColumn bInventur;
		public readonly TableColumn fpBestellt;
		public readonly TableColumn fpVerfuegt;
		public readonly TableColumn fpInProduktion;
		public readonly TableColumn fpReserviert;
		public readonly TableColumn bGesperrt;
		public readonly TableColumn fpRetoureEK;
		public readonly TableColumn fpRetoureVK;

		/// <summary>
		/// The alias is passed to the base unchanged. Every column created below names this
		/// instance as its table, so two instances built with different aliases hold entirely
		/// separate column objects.
		/// </summary>
		public LagervarianteTable(string alias)
			: base("lagervariante", alias)
		{
			LagerVarianteID = new TableColumn(this, "LagerVarianteID");
			// PrimaryKey must be assigned after LagerVarianteID is created: moved above the
			// previous line it would store null, because a readonly field holds null until its
			// assignment in the constructor runs.
			PrimaryKey = LagerVarianteID;
			// This sets the base Table flag for this class. LandartTable, LandregionTable,
			// LaufendenummernTable and LieferantenartikelkategorienzuordnungTable leave it
			// untouched.
			AutoIncrement = true;
			VariantenID = new TableColumn(this, "VariantenID");
			LagerplatzID = new TableColumn(this, "LagerplatzID");
			fpMinbestand = new TableColumn(this, "fpMinbestand");
			fpNormbestand = new TableColumn(this, "fpNormbestand");
			fpMaxbestand = new TableColumn(this, "fpMaxbestand");
			fpBestand = new TableColumn(this, "fpBestand");
			aBemerkung = new TableColumn(this, "aBemerkung");
			bInventur = new TableColumn(this, "bInventur");
			fpBestellt = new TableColumn(this, "fpBestellt");
			fpVerfuegt = new TableColumn(this, "fpVerfuegt");
			fpInProduktion = new TableColumn(this, "fpInProduktion");
			fpReserviert = new TableColumn(this, "fpReserviert");
			bGesperrt = new TableColumn(this, "bGesperrt");
			fpRetoureEK = new TableColumn(this, "fpRetoureEK");
			fpRetoureVK = new TableColumn(this, "fpRetoureVK");
		}
	}

	/// <summary>
	/// Maps the land table with the same key-then-columns pattern. Most fields match their column
	/// strings; the few that differ are noted where they are created.
	/// </summary>
	public sealed class LandTable : Table
	{
		public readonly TableColumn LandID;
		public readonly TableColumn SprachID;
		public readonly TableColumn aLandname;
		public readonly TableColumn aVorwahl;
		public readonly TableColumn aKrzZeichen;
		public readonly TableColumn WaehrungID;
		public readonly TableColumn LandArtID;
		public readonly TableColumn LandRegionID;
		public readonly TableColumn BundeslandBezeichnungID;
		public readonly TableColumn VersionHash;
		public readonly TableColumn BlobFlagge;
		public readonly TableColumn aIntrastatKrzZeichen;
		public readonly TableColumn Druckflags;
		public readonly TableColumn aLandnameENG;
		public readonly TableColumn aLandnameSPA;
		public readonly TableColumn aLandnameFRE;
		public readonly TableColumn CsvLangTags;
		public readonly TableColumn aISO3166A3;
		public readonly TableColumn SwGuid;
		public readonly TableColumn SwTimestamp;

		public LandTable(string alias)
			: base("land", alias)
		{
			// LandID is created first so that it is non-null when assigned to PrimaryKey on the
			// next line.
			LandID = new TableColumn(this, "LandID");
			PrimaryKey = LandID;
			AutoIncrement = true;
			SprachID = new TableColumn(this, "SprachID");
			aLandname = new TableColumn(this, "aLandname");
			aVorwahl = new TableColumn(this, "aVorwahl");
			aKrzZeichen = new TableColumn(this, "aKrzZeichen");
			WaehrungID = new TableColumn(this, "WaehrungID");
			LandArtID = new TableColumn(this, "LandArtID");
			LandRegionID = new TableColumn(this, "LandRegionID");
			BundeslandBezeichnungID = new TableColumn(this, "BundeslandBezeichnungID");
			VersionHash = new TableColumn(this, "VersionHash");
			// The string argument, not the field name, is the column name handed to TableColumn.
			// Here the field BlobFlagge refers to blobFlagge, so renaming the field leaves the
			// referenced column unchanged.
			BlobFlagge = new TableColumn(this, "blobFlagge");
			aIntrastatKrzZeichen = new TableColumn(this, "aIntrastatKrzZeichen");
			Druckflags = new TableColumn(this, "Druckflags");
			aLandnameENG = new TableColumn(this, "aLandnameENG");
			aLandnameSPA = new TableColumn(this, "aLandnameSPA");
			aLandnameFRE = new TableColumn(this, "aLandnameFRE");
			// CsvLangTags refers to csvLangTags, which starts with a lowercase letter.
			CsvLangTags = new TableColumn(this, "csvLangTags");
			// Field and column differ by an underscore: aISO3166A3 refers to aISO3166_A3, so the
			// string must keep the underscore even though the field cannot show it.
			aISO3166A3 = new TableColumn(this, "aISO3166_A3");
			SwGuid = new TableColumn(this, "SwGuid");
			SwTimestamp = new TableColumn(this, "SwTimestamp");
		}
	}

	/// <summary>
	/// Two columns with LandArtID as PrimaryKey. AutoIncrement is not set here, so nothing in this
	/// class marks the key as generated.
	/// </summary>
	public sealed class LandartTable : Table
	{
		public readonly TableColumn LandArtID;
		public readonly TableColumn aBezeichnung;

		public LandartTable(string alias)
			: base("landart", alias)
		{
			LandArtID = new TableColumn(this, "LandArtID");
			PrimaryKey = LandArtID;
			aBezeichnung = new TableColumn(this, "aBezeichnung");
		}
	}

	/// <summary>
	/// Same two-column shape as LandartTable, with an ID key and aBezeichnung, and again without
	/// AutoIncrement.
	/// </summary>
	public sealed class LandregionTable : Table
	{
		public readonly TableColumn LandRegionID;
		public readonly TableColumn aBezeichnung;

		public LandregionTable(string alias)
			: base("landregion", alias)
		{
			LandRegionID = new TableColumn(this, "LandRegionID");
			PrimaryKey = LandRegionID;
			aBezeichnung = new TableColumn(this, "aBezeichnung");
		}
	}

	/// <summary>
	/// Keyed by the text column aBez rather than by a numeric ID column, and AutoIncrement is not
	/// set. A row is therefore identified by the value stored in aBez.
	/// </summary>
	public sealed class LaufendenummernTable : Table
	{
		public readonly TableColumn aBez;
		public readonly TableColumn aBeschreibung;
		public readonly TableColumn aWert;
		public readonly TableColumn bAlpha;
		public readonly TableColumn bAllowAlpha;
		public readonly TableColumn Maxlen;
		public readonly TableColumn eTyp;
		public readonly TableColumn eKategorie;
		public readonly TableColumn Nummernindex;

		public LaufendenummernTable(string alias)
			: base("laufendenummern", alias)
		{
			aBez = new TableColumn(this, "aBez");
			// The assignment comes directly after aBez is created, while the other columns are
			// still null; only the key needs to exist at this point.
			PrimaryKey = aBez;
			aBeschreibung = new TableColumn(this, "aBeschreibung");
			aWert = new TableColumn(this, "aWert");
			bAlpha = new TableColumn(this, "bAlpha");
			bAllowAlpha = new TableColumn(this, "bAllowAlpha");
			// Maxlen and Nummernindex are capitalised as fields, but the strings maxlen and
			// nummernindex are what TableColumn receives.
			Maxlen = new TableColumn(this, "maxlen");
			eTyp = new TableColumn(this, "eTyp");
			eKategorie = new TableColumn(this, "eKategorie");
			Nummernindex = new TableColumn(this, "nummernindex");
		}
	}

	/// <summary>
	/// Maps the leiharbeiter table, the widest class in this group, with an auto-increment key and
	/// one field per column in creation order.
	/// </summary>
	public sealed class LeiharbeiterTable : Table
	{
		public readonly TableColumn LeihArbID;
		public readonly TableColumn Nummer;
		public readonly TableColumn PersBildID;
		public readonly TableColumn TitelID;
		public readonly TableColumn AnredeID;
		public readonly TableColumn PersGrupID;
		public readonly TableColumn AnschriftID;
		public readonly TableColumn AusGrundID;
		public readonly TableColumn FunkID;
		public readonly TableColumn AbtID;
		public readonly TableColumn SprachID;
		public readonly TableColumn KostenstelleID;
		public readonly TableColumn KostentraegerID;
		public readonly TableColumn SchichtModellSetID;
		public readonly TableColumn KSatzEinheitID;
		public readonly TableColumn LieferantID;
		public readonly TableColumn PMonatsabschlussID;
		public readonly TableColumn pJahresabschlussID;
		public readonly TableColumn aLieferantNummer;
		public readonly TableColumn aVName;
		public readonly TableColumn aName;
		public readonly TableColumn Matchcode;
		public readonly TableColumn aVorw;
		public readonly TableColumn aTel;
		public readonly TableColumn aFaxVorw;
		public readonly TableColumn aFax;
		public readonly TableColumn aPagerVorw;
		public readonly TableColumn aPager;
		public readonly TableColumn aHandyVorw;
		public readonly TableColumn aHandy;
		public readonly TableColumn aEMail;
		public readonly TableColumn aWeb;
		public readonly TableColumn aPrivTelVorw;
		public readonly TableColumn aPrivTel;
		public readonly TableColumn aPrivFaxVorw;
		public readonly TableColumn aPrivFax;
		public readonly TableColumn aPrivHandyVorw;
		public readonly TableColumn aPrivHandy;
		public readonly TableColumn aPrivPagerVorw;
		public readonly TableColumn aPrivPager;
		public readonly TableColumn aPrivEMail;
		public readonly TableColumn SozialversNr;
		public readonly TableColumn aText;
		public readonly TableColumn dateAustritt;
		public readonly TableColumn dateEintritt;
		public readonly TableColumn fpKostensatz;
		public readonly TableColumn bNochaktiv;
		public readonly TableColumn VersionHash;
		public readonly TableColumn BereichID;
		public readonly TableColumn eDokArt;
		public readonly TableColumn DokNr;
		public readonly TableColumn SteuerID;

		public LeiharbeiterTable(string alias)
			: base("leiharbeiter", alias)
		{
			LeihArbID = new TableColumn(this, "LeihArbID");
			// LeihArbID becomes the key right after it is built, before any of the remaining
			// columns are created.
			PrimaryKey = LeihArbID;
			AutoIncrement = true;
			Nummer = new TableColumn(this, "Nummer");
			PersBildID = new TableColumn(this, "PersBildID");
			TitelID = new TableColumn(this, "TitelID");
			AnredeID = new TableColumn(this, "AnredeID");
			PersGrupID = new TableColumn(this, "PersGrupID");
			AnschriftID = new TableColumn(this, "AnschriftID");
			AusGrundID = new TableColumn(this, "AusGrundID");
			FunkID = new TableColumn(this, "FunkID");
			AbtID = new TableColumn(this, "AbtID");
			SprachID = new TableColumn(this, "SprachID");
			KostenstelleID = new TableColumn(this, "KostenstelleID");
			KostentraegerID = new TableColumn(this, "KostentraegerID");
			SchichtModellSetID = new TableColumn(this, "SchichtModellSetID");
			KSatzEinheitID = new TableColumn(this, "KSatzEinheitID");
			LieferantID = new TableColumn(this, "LieferantID");
			PMonatsabschlussID = new TableColumn(this, "PMonatsabschlussID");
			pJahresabschlussID = new TableColumn(this, "pJahresabschlussID");
			aLieferantNummer = new TableColumn(this, "aLieferantNummer");
			aVName = new TableColumn(this, "aVName");
			aName = new TableColumn(this, "aName");
			Matchcode = new TableColumn(this, "Matchcode");
			aVorw = new TableColumn(this, "aVorw");
			aTel = new TableColumn(this, "aTel");
			aFaxVorw = new TableColumn(this, "aFaxVorw");
			aFax = new TableColumn(this, "aFax");
			aPagerVorw = new TableColumn(this, "aPagerVorw");
			aPager = new TableColumn(this, "aPager");
			aHandyVorw = new TableColumn(this, "aHandyVorw");
			aHandy = new TableColumn(this, "aHandy");
			aEMail = new TableColumn(this, "aEMail");
			aWeb = new TableColumn(this, "aWeb");
			aPrivTelVorw = new TableColumn(this, "aPrivTelVorw");
			aPrivTel = new TableColumn(this, "aPrivTel");
			aPrivFaxVorw = new TableColumn(this, "aPrivFaxVorw");
			aPrivFax = new TableColumn(this, "aPrivFax");
			aPrivHandyVorw = new TableColumn(this, "aPrivHandyVorw");
			aPrivHandy = new TableColumn(this, "aPrivHandy");
			aPrivPagerVorw = new TableColumn(this, "aPrivPagerVorw");
			aPrivPager = new TableColumn(this, "aPrivPager");
			aPrivEMail = new TableColumn(this, "aPrivEMail");
			// SozialversNr is the only field in this class whose column string differs from its
			// name: it refers to sozialvers_nr, so a search by field name will not find the column
			// name.
			SozialversNr = new TableColumn(this, "sozialvers_nr");
			aText = new TableColumn(this, "aText");
			dateAustritt = new TableColumn(this, "dateAustritt");
			dateEintritt = new TableColumn(this, "dateEintritt");
			fpKostensatz = new TableColumn(this, "fpKostensatz");
			bNochaktiv = new TableColumn(this, "bNochaktiv");
			VersionHash = new TableColumn(this, "VersionHash");
			BereichID = new TableColumn(this, "BereichID");
			eDokArt = new TableColumn(this, "eDokArt");
			DokNr = new TableColumn(this, "DokNr");
			SteuerID = new TableColumn(this, "SteuerID");
		}
	}

	/// <summary>
	/// Most column strings in this table are upper case, such as ID, DOKUMENTENID and APFAD. The
	/// last three, aZielVerzeichnis, aPcName and aUser, keep mixed case. The strings are passed
	/// exactly as written, so the fields' mixed-case names do not reflect the case that TableColumn
	/// receives.
	/// </summary>
	public sealed class LeiharbeiterdokumenteTable : Table
	{
		public readonly TableColumn Id;
		public readonly TableColumn DokumentenID;
		public readonly TableColumn aPfad;
		public readonly TableColumn aDateiname;
		public readonly TableColumn aVerzeichnis;
		public readonly TableColumn aTyp;
		public readonly TableColumn dateErstellt;
		public readonly TableColumn dateGeaendert;
		public readonly TableColumn fpGroesse;
		public readonly TableColumn bMove;
		public readonly TableColumn aQuelle;
		public readonly TableColumn aBeschreibung;
		public readonly TableColumn dateRunat;
		public readonly TableColumn dateRunto;
		public readonly TableColumn aZielVerzeichnis;
		public readonly TableColumn aPcName;
		public readonly TableColumn aUser;

		public LeiharbeiterdokumenteTable(string alias)
			: base("leiharbeiterdokumente", alias)
		{
			// The key field is named Id, but the string passed is ID.
			Id = new TableColumn(this, "ID");
			PrimaryKey = Id;
			AutoIncrement = true;
			// From here through DATERUNTO, each field's name is the upper-cased string with its
			// own capitalisation; for example, aDateiname refers to ADATEINAME.
			DokumentenID = new TableColumn(this, "DOKUMENTENID");
			aPfad = new TableColumn(this, "APFAD");
			aDateiname = new TableColumn(this, "ADATEINAME");
			aVerzeichnis = new TableColumn(this, "AVERZEICHNIS");
			aTyp = new TableColumn(this, "ATYP");
			dateErstellt = new TableColumn(this, "DATEERSTELLT");
			dateGeaendert = new TableColumn(this, "DATEGEAENDERT");
			fpGroesse = new TableColumn(this, "FPGROESSE");
			bMove = new TableColumn(this, "BMOVE");
			aQuelle = new TableColumn(this, "AQUELLE");
			aBeschreibung = new TableColumn(this, "ABESCHREIBUNG");
			dateRunat = new TableColumn(this, "DATERUNAT");
			dateRunto = new TableColumn(this, "DATERUNTO");
			// The upper-case run ends here: these three strings match their field names letter for
			// letter.
			aZielVerzeichnis = new TableColumn(this, "aZielVerzeichnis");
			aPcName = new TableColumn(this, "aPcName");
			aUser = new TableColumn(this, "aUser");
		}
	}

	/// <summary>
	/// The class name has no separator, but the table name passed below contains an underscore.
	/// </summary>
	public sealed class LieferantenartikelBilderTable : Table
	{
		public readonly TableColumn LieferantenartikelBildID;
		public readonly TableColumn LieferantenartikelID;
		public readonly TableColumn BlobBild;

		/// <summary>
		/// lieferantenartikel_bilder is the name the base constructor receives, together with the
		/// alias.
		/// </summary>
		public LieferantenartikelBilderTable(string alias)
			: base("lieferantenartikel_bilder", alias)
		{
			LieferantenartikelBildID = new TableColumn(this, "LieferantenartikelBildID");
			PrimaryKey = LieferantenartikelBildID;
			AutoIncrement = true;
			LieferantenartikelID = new TableColumn(this, "LieferantenartikelID");
			// BlobBild refers to blobBild, which starts with a lowercase letter, the same
			// convention as BlobFlagge in LandTable.
			BlobBild = new TableColumn(this, "blobBild");
		}
	}

	/// <summary>
	/// Holds two ID columns, KategorienID and LieferantenArtikelstammID, and no other data.
	/// AutoIncrement is not set.
	/// </summary>
	public sealed class LieferantenartikelkategorienzuordnungTable : Table
	{
		public readonly TableColumn KategorienID;
		public readonly TableColumn LieferantenArtikelstammID;

		public LieferantenartikelkategorienzuordnungTable(string alias)
			: base("lieferantenartikelkategorienzuordnung", alias)
		{
			KategorienID = new TableColumn(this, "KategorienID");
			PrimaryKey = KategorienID;
			LieferantenArtikelstammID = new TableColumn(this, "LieferantenArtikelstammID");
			PrimaryKey = LieferantenArtikelstammID;
		}
	}

}
