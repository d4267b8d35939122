/*
 * Describes fourteen database relations as C# objects, one sealed subclass of Table per relation,
 * so that other code can name columns through typed fields instead of raw strings. Each
 * constructor passes the fixed relation name and a caller-chosen alias to the base class. It then
 * creates one TableColumn per column, giving it the instance itself and the column's stored name.
 * Each constructor assigns its first column to PrimaryKey right after creating it, and most of
 * them also set AutoIncrement. The classes hold no state and no behaviour beyond their
 * constructors, so an instance is complete as soon as construction returns.
 */
using System;
using Tools;
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Represents the schema of the relation 'aufgabenanhang'.
	/// </summary>
	public sealed class AufgabenanhangTable : Table
	{
		/// <summary>
		/// The fields are readonly, so they can only be assigned inside the constructor. After
		/// construction each stays bound to the TableColumn created for this instance. The other
		/// classes in this file follow the same pattern.
		/// </summary>
		public readonly TableColumn AufgabenAnhangID;
		public readonly TableColumn AufgabeID;
		public readonly TableColumn eTyp;
		public readonly TableColumn ObjektID;
		public readonly TableColumn aBemerkungen;
		public readonly TableColumn eStatus;

		/// <summary>
		/// The alias is forwarded unchanged to the base constructor together with the fixed name
		/// "aufgabenanhang". The columns are created with this as their owner, so two instances
		/// built with different aliases get separate column objects.
		/// </summary>
		public AufgabenanhangTable(string alias) : base("aufgabenanhang", alias)
		{
			// The string passed here is the stored column name, and it is what TableColumn
			// receives. The C# field name is only the handle that other code uses.
			this.AufgabenAnhangID = new TableColumn(this, "AufgabenAnhangID");
			// PrimaryKey must be assigned after the key field is created. If this line came before
			// the previous one, it would receive the field's default value of null.
			this.PrimaryKey = this.AufgabenAnhangID;
			// AutoIncrement is set for this relation's key. AusleiheTable and AusstattungTable are
			// the two constructors in this file that leave it unassigned.
			this.AutoIncrement = true;
			this.AufgabeID = new TableColumn(this, "AufgabeID");
			this.eTyp = new TableColumn(this, "eTyp");
			this.ObjektID = new TableColumn(this, "ObjektID");
			this.aBemerkungen = new TableColumn(this, "aBemerkungen");
			this.eStatus = new TableColumn(this, "eStatus");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'ausleihe'.
	/// </summary>
	public sealed class AusleiheTable : Table
	{
		/// <summary>
		/// The 'ausleihe' relation has thirteen columns. The key comes first, and the constructor
		/// creates the rest in the same order as the declarations.
		/// </summary>
		public readonly TableColumn AusleiheID;
		public readonly TableColumn AusstattungsID;
		public readonly TableColumn PersID;
		public readonly TableColumn LeihArbID;
		public readonly TableColumn aNachname;
		public readonly TableColumn aVorname;
		public readonly TableColumn dateAusleihe;
		public readonly TableColumn dateRueckgabe;
		public readonly TableColumn dateRueckgabefrist;
		public readonly TableColumn aBemerkungen;
		public readonly TableColumn fpGesamtmenge;
		public readonly TableColumn fpAusgebucht;
		public readonly TableColumn fpRestmenge;

		public AusleiheTable(string alias) : base("ausleihe", alias)
		{
			this.AusleiheID = new TableColumn(this, "AusleiheID");
			// Unlike most constructors here, this one sets PrimaryKey but never assigns
			// AutoIncrement, so the base class's starting value for it stays in effect.
			this.PrimaryKey = this.AusleiheID;
			this.AusstattungsID = new TableColumn(this, "AusstattungsID");
			this.PersID = new TableColumn(this, "PersID");
			this.LeihArbID = new TableColumn(this, "LeihArbID");
			this.aNachname = new TableColumn(this, "aNachname");
			this.aVorname = new TableColumn(this, "aVorname");
			this.dateAusleihe = new TableColumn(this, "dateAusleihe");
			this.dateRueckgabe = new TableColumn(this, "dateRueckgabe");
			this.dateRueckgabefrist = new TableColumn(this, "dateRueckgabefrist");
			this.aBemerkungen = new TableColumn(this, "aBemerkungen");
			this.fpGesamtmenge = new TableColumn(this, "fpGesamtmenge");
			this.fpAusgebucht = new TableColumn(this, "fpAusgebucht");
			this.fpRestmenge = new TableColumn(this, "fpRestmenge");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'ausschussgrund'.
	/// </summary>
	public sealed class AusschussgrundTable : Table
	{
		public readonly TableColumn AusschussgrundID;
		public readonly TableColumn aCode;
		public readonly TableColumn SpAGTexteID;
		public readonly TableColumn TexteID;
		public readonly TableColumn aBez;
		public readonly TableColumn aText;

		/// <summary>
		/// The constructor follows the usual order for 'ausschussgrund': create the key column,
		/// make it PrimaryKey, set AutoIncrement, then create the remaining five columns.
		/// </summary>
		public AusschussgrundTable(string alias) : base("ausschussgrund", alias)
		{
			this.AusschussgrundID = new TableColumn(this, "AusschussgrundID");
			this.PrimaryKey = this.AusschussgrundID;
			this.AutoIncrement = true;
			this.aCode = new TableColumn(this, "aCode");
			// The stored name here starts with a lower-case s ("spAGTexteID"), while the field
			// SpAGTexteID starts with an upper-case S. Only the string reaches TableColumn.
			this.SpAGTexteID = new TableColumn(this, "spAGTexteID");
			this.TexteID = new TableColumn(this, "TexteID");
			this.aBez = new TableColumn(this, "aBez");
			this.aText = new TableColumn(this, "aText");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'ausstattung'.
	/// </summary>
	public sealed class AusstattungTable : Table
	{
		/// <summary>
		/// The 'ausstattung' relation has eight columns. The key is AusstattungID, and VersionHash
		/// is the last column.
		/// </summary>
		public readonly TableColumn AusstattungID;
		public readonly TableColumn  aInventarnummer;
		public readonly TableColumn aSeriennummer;
		public readonly TableColumn aBezeichnung;
		public readonly TableColumn fpGesamtmenge;
		public readonly TableColumn aBeschreibung;
		public readonly TableColumn dateKauf;
		public readonly TableColumn VersionHash;

		public AusstattungTable(string alias) : base("ausstattung", alias)
		{
			this.AusstattungID = new TableColumn(this, "AusstattungID");
			// As in AusleiheTable, AutoIncrement is not assigned here, so the key column keeps the
			// base class's setting.
			this.PrimaryKey = this.AusstattungID;
			this.aInventarnummer = new TableColumn(this, "aInventarnummer");
			this.aSeriennummer = new TableColumn(this, "aSeriennummer");
			this.aBezeichnung = new TableColumn(this, "aBezeichnung");
			this.fpGesamtmenge = new TableColumn(this, "fpGesamtmenge");
			this.aBeschreibung = new TableColumn(this, "aBeschreibung");
			this.dateKauf = new TableColumn(this, "dateKauf");
			// VersionHash also appears in auswertungeinrichtung, bank and barcode. Each of those
			// tables creates its own TableColumn for it, so no column object is shared between
			// tables.
			this.VersionHash = new TableColumn(this, "VersionHash");
		}		
	}

	/// <summary>
	/// Represents the schema of the relation 'austrittsgrund'.
	/// </summary>
	public sealed class AustrittsgrundTable : Table
	{
		/// <summary>
		/// AusGrundID is the key of 'austrittsgrund', which has only one other column.
		/// </summary>
		public readonly TableColumn AusGrundID;
		public readonly TableColumn aAustrittsgrund;

		public AustrittsgrundTable(string alias) : base("austrittsgrund", alias)
		{
			this.AusGrundID = new TableColumn(this, "AusGrundID");
			this.PrimaryKey = this.AusGrundID;
			this.AutoIncrement = true;
			this.aAustrittsgrund = new TableColumn(this, "aAustrittsgrund");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'auswertungeinrichtung'.
	/// </summary>
	public sealed class AuswertungeinrichtungTable : Table
	{
		/// <summary>
		/// This is the widest relation in the file, with thirty columns: the key, twenty-seven
		/// b-prefixed columns, two e-prefixed columns and VersionHash.
		/// </summary>
		public readonly TableColumn AuswertungEinrichtungID;
		public readonly TableColumn bDruckdatum;
		public readonly TableColumn bDruckzeit;
		public readonly TableColumn bNullUnterdruecken;
		public readonly TableColumn bFortlaufendeNummern;
		public readonly TableColumn eAuswertungsArt;
		public readonly TableColumn eAuswertungsBereich;
		public readonly TableColumn bSummenSaldenListe;
		public readonly TableColumn bOPListe;
		public readonly TableColumn bBWA;
		public readonly TableColumn bDeckblatt;
		public readonly TableColumn bSchlussbemerkung;
		public readonly TableColumn bUStVA;
		public readonly TableColumn bPersonenkonten;
		public readonly TableColumn bKontennachweis;
		public readonly TableColumn bBilanz;
		public readonly TableColumn bGuV;
		public readonly TableColumn bKstKtr;
		public readonly TableColumn bKumuliert;
		public readonly TableColumn bNullKonten;
		public readonly TableColumn bSeiteJeKonto;
		public readonly TableColumn bSortiertBelegdatumK;
		public readonly TableColumn bSortiertKontenNrK;
		public readonly TableColumn bSortiertKontenBezK;
		public readonly TableColumn bSeiteJeFirma;
		public readonly TableColumn bSortiertBelegdatumOP;
		public readonly TableColumn bSortiertKontenNrOP;
		public readonly TableColumn bSortiertKontenBezOP;
		public readonly TableColumn bBuchungsjournal;
		public readonly TableColumn VersionHash;

		/// <summary>
		/// The assignments below match the field declarations one for one. A new column needs both
		/// a field and an assignment here, because a readonly field that is never assigned stays
		/// null.
		/// </summary>
		public AuswertungeinrichtungTable(string alias) : base("auswertungeinrichtung", alias)
		{
			this.AuswertungEinrichtungID = new TableColumn(this, "AuswertungEinrichtungID");
			this.PrimaryKey = this.AuswertungEinrichtungID;
			this.AutoIncrement = true;
			this.bDruckdatum = new TableColumn(this, "bDruckdatum");
			this.bDruckzeit = new TableColumn(this, "bDruckzeit");
			this.bNullUnterdruecken = new TableColumn(this, "bNullUnterdruecken");
			this.bFortlaufendeNummern = new TableColumn(this, "bFortlaufendeNummern");
			this.eAuswertungsArt = new TableColumn(this, "eAuswertungsArt");
			this.eAuswertungsBereich = new TableColumn(this, "eAuswertungsBereich");
			this.bSummenSaldenListe = new TableColumn(this, "bSummenSaldenListe");
			this.bOPListe = new TableColumn(this, "bOPListe");
			this.bBWA = new TableColumn(this, "bBWA");
			this.bDeckblatt = new TableColumn(this, "bDeckblatt");
			this.bSchlussbemerkung = new TableColumn(this, "bSchlussbemerkung");
			this.bUStVA = new TableColumn(this, "bUStVA");
			this.bPersonenkonten = new TableColumn(this, "bPersonenkonten");
			this.bKontennachweis = new TableColumn(this, "bKontennachweis");
			this.bBilanz = new TableColumn(this, "bBilanz");
			this.bGuV = new TableColumn(this, "bGuV");
			this.bKstKtr = new TableColumn(this, "bKstKtr");
			this.bKumuliert = new TableColumn(this, "bKumuliert");
			this.bNullKonten = new TableColumn(this, "bNullKonten");
			this.bSeiteJeKonto = new TableColumn(this, "bSeiteJeKonto");
			this.bSortiertBelegdatumK = new TableColumn(this, "bSortiertBelegdatumK");
			this.bSortiertKontenNrK = new TableColumn(this, "bSortiertKontenNrK");
			this.bSortiertKontenBezK = new TableColumn(this, "bSortiertKontenBezK");
			this.bSeiteJeFirma = new TableColumn(this, "bSeiteJeFirma");
			this.bSortiertBelegdatumOP = new TableColumn(this, "bSortiertBelegdatumOP");
			this.bSortiertKontenNrOP = new TableColumn(this, "bSortiertKontenNrOP");
			this.bSortiertKontenBezOP = new TableColumn(this, "bSortiertKontenBezOP");
			this.bBuchungsjournal = new TableColumn(this, "bBuchungsjournal");
			this.VersionHash = new TableColumn(this, "VersionHash");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'awbereiche'.
	/// </summary>
	public sealed class AwbereicheTable : Table
	{
		public readonly TableColumn BereichID;
		public readonly TableColumn aName;
		/// <summary>
		/// ModulID has the same name as the key of AwmoduleTable. Nothing in these classes links
		/// the two; each is a separate TableColumn owned by its own table.
		/// </summary>
		public readonly TableColumn ModulID;
		public readonly TableColumn aEinstiegspunkt;
		public readonly TableColumn bIsExport;

		public AwbereicheTable(string alias) : base("awbereiche", alias)
		{
			this.BereichID = new TableColumn(this, "BereichID");
			this.PrimaryKey = this.BereichID;
			this.AutoIncrement = true;
			this.aName = new TableColumn(this, "aName");
			this.ModulID = new TableColumn(this, "ModulID");
			this.aEinstiegspunkt = new TableColumn(this, "aEinstiegspunkt");
			this.bIsExport = new TableColumn(this, "bIsExport");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'awmodule'.
	/// </summary>
	public sealed class AwmoduleTable : Table
	{
		public readonly TableColumn ModulID;
		public readonly TableColumn aModulName;
		public readonly TableColumn aDll;

		public AwmoduleTable(string alias) : base("awmodule", alias)
		{
			this.ModulID = new TableColumn(this, "ModulID");
			this.PrimaryKey = this.ModulID;
			this.AutoIncrement = true;
			this.aModulName = new TableColumn(this, "aModulName");
			this.aDll = new TableColumn(this, "aDll");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'bank'.
	/// </summary>
	public sealed class BankTable : Table
	{
		/// <summary>
		/// The 'bank' relation has eighteen columns. Besides the key, they include contact columns
		/// and the columns BbID, BBFlag, Status, YearQrt and aNeueBLZ, which BankUpdateTable
		/// repeats.
		/// </summary>
		public readonly TableColumn BankID;
		public readonly TableColumn aSWIFT;
		public readonly TableColumn aBankname;
		public readonly TableColumn aBLZ;
		public readonly TableColumn AnschriftID;
		public readonly TableColumn aVorwahl;
		public readonly TableColumn aTelefon;
		public readonly TableColumn aFax;
		public readonly TableColumn aEMail;
		public readonly TableColumn aWeb;
		public readonly TableColumn aNotizen;
		public readonly TableColumn aAnsprechpartner;
		public readonly TableColumn BbID;
		public readonly TableColumn BBFlag;
		public readonly TableColumn Status;
		public readonly TableColumn YearQrt;
		public readonly TableColumn VersionHash;
		public readonly TableColumn aNeueBLZ;

		public BankTable(string alias) : base("bank", alias)
		{
			this.BankID = new TableColumn(this, "BankID");
			this.PrimaryKey = this.BankID;
			this.AutoIncrement = true;
			this.aSWIFT = new TableColumn(this, "aSWIFT");
			this.aBankname = new TableColumn(this, "aBankname");
			this.aBLZ = new TableColumn(this, "aBLZ");
			this.AnschriftID = new TableColumn(this, "AnschriftID");
			this.aVorwahl = new TableColumn(this, "aVorwahl");
			this.aTelefon = new TableColumn(this, "aTelefon");
			this.aFax = new TableColumn(this, "aFax");
			this.aEMail = new TableColumn(this, "aEMail");
			this.aWeb = new TableColumn(this, "aWeb");
			this.aNotizen = new TableColumn(this, "aNotizen");
			this.aAnsprechpartner = new TableColumn(this, "aAnsprechpartner");
			// The field BbID maps to the stored name "BBID", written in upper case.
			// BankUpdateTable uses the same mapping.
			this.BbID = new TableColumn(this, "BBID");
			this.BBFlag = new TableColumn(this, "BBFlag");
			this.Status = new TableColumn(this, "Status");
			this.YearQrt = new TableColumn(this, "YearQrt");
			this.VersionHash = new TableColumn(this, "VersionHash");
			this.aNeueBLZ = new TableColumn(this, "aNeueBLZ");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'bank_aktualisierung'.
	/// </summary>
	public sealed class BankAktualisierungTable : Table
	{
		/// <summary>
		/// PIdx is the key of 'bank_aktualisierung'. YearQrt also appears as a column of 'bank' and
		/// 'bank_update', each with its own TableColumn object.
		/// </summary>
		public readonly TableColumn PIdx;
		public readonly TableColumn YearQrt;
		public readonly TableColumn dateAktualisierung;

		public BankAktualisierungTable(string alias) : base("bank_aktualisierung", alias)
		{
			this.PIdx = new TableColumn(this, "PIdx");
			this.PrimaryKey = this.PIdx;
			this.AutoIncrement = true;
			this.YearQrt = new TableColumn(this, "YearQrt");
			this.dateAktualisierung = new TableColumn(this, "dateAktualisierung");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'bank_update'.
	/// </summary>
	public sealed class BankUpdateTable : Table
	{
		/// <summary>
		/// The 'bank_update' relation repeats several column names from 'bank' (aBLZ, aBankname,
		/// aSWIFT, aNeueBLZ, BbID, BBFlag, Status, YearQrt). It adds aPLZ, aOrt and aSPARE and has
		/// none of the contact columns. The two classes share no column objects.
		/// </summary>
		public readonly TableColumn BankUpdID;
		public readonly TableColumn aBLZ;
		public readonly TableColumn aBankname;
		public readonly TableColumn aPLZ;
		public readonly TableColumn aOrt;
		public readonly TableColumn aSWIFT;
		public readonly TableColumn aNeueBLZ;
		public readonly TableColumn BbID;
		public readonly TableColumn BBFlag;
		public readonly TableColumn Status;
		public readonly TableColumn YearQrt;
		public readonly TableColumn aSPARE;

		/// <summary>
		/// The fixed relation name "bank_update" contains an underscore, while the class name
		/// BankUpdateTable does not. Only the string reaches the base class.
		/// </summary>
		public BankUpdateTable(string alias) : base("bank_update", alias)
		{
			this.BankUpdID = new TableColumn(this, "BankUpdID");
			this.PrimaryKey = this.BankUpdID;
			this.AutoIncrement = true;
			this.aBLZ = new TableColumn(this, "aBLZ");
			this.aBankname = new TableColumn(this, "aBankname");
			this.aPLZ = new TableColumn(this, "aPLZ");
			this.aOrt = new TableColumn(this, "aOrt");
			this.aSWIFT = new TableColumn(this, "aSWIFT");
			this.aNeueBLZ = new TableColumn(this, "aNeueBLZ");
			// This is the same field-to-string mapping as in BankTable: the field BbID, the stored
			// name "BBID".
			this.BbID = new TableColumn(this, "BBID");
			this.BBFlag = new TableColumn(this, "BBFlag");
			this.Status = new TableColumn(this, "Status");
			this.YearQrt = new TableColumn(this, "YearQrt");
			this.aSPARE = new TableColumn(this, "aSPARE");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'bankverbindung'.
	/// </summary>
	public sealed class BankverbindungTable : Table
	{
		/// <summary>
		/// BankVerbindungID is this relation's own key. BankVerbindungenID, with the extra "en",
		/// has the same name as the single column of BankverbindungenTable.
		/// </summary>
		public readonly TableColumn BankVerbindungID;
		public readonly TableColumn BankID;
		public readonly TableColumn BankVerbindungenID;
		public readonly TableColumn aKontonummer;
		public readonly TableColumn bStandard;
		public readonly TableColumn aBemerkung;
		public readonly TableColumn aIBAN;
		public readonly TableColumn aSWIFT;
		public readonly TableColumn BlobIBAN;
		public readonly TableColumn bIBANgeprueft;
		public readonly TableColumn bIBANverifiziertOP;
		public readonly TableColumn eKontotyp;

		/// <summary>
		/// The key is created, made PrimaryKey and marked AutoIncrement before the eleven other
		/// columns, which matches the order in the other auto-increment tables.
		/// </summary>
		public BankverbindungTable(string alias) : base("bankverbindung", alias)
		{
			this.BankVerbindungID = new TableColumn(this, "BankVerbindungID");
			this.PrimaryKey = this.BankVerbindungID;
			this.AutoIncrement = true;
			this.BankID = new TableColumn(this, "BankID");
			this.BankVerbindungenID = new TableColumn(this, "BankVerbindungenID");
			this.aKontonummer = new TableColumn(this, "aKontonummer");
			this.bStandard = new TableColumn(this, "bStandard");
			this.aBemerkung = new TableColumn(this, "aBemerkung");
			this.aIBAN = new TableColumn(this, "aIBAN");
			this.aSWIFT = new TableColumn(this, "aSWIFT");
			// The field BlobIBAN maps to the stored name "blobIBAN", which starts with a
			// lower-case b.
			this.BlobIBAN = new TableColumn(this, "blobIBAN");
			this.bIBANgeprueft = new TableColumn(this, "bIBANgeprueft");
			this.bIBANverifiziertOP = new TableColumn(this, "bIBANverifiziertOP");
			this.eKontotyp = new TableColumn(this, "eKontotyp");
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'bankverbindungen'.
	/// </summary>
	public sealed class BankverbindungenTable : Table
	{
		/// <summary>
		/// BankverbindungenTable has exactly one column, which is also its key.
		/// </summary>
		public readonly TableColumn BankVerbindungenID;

		/// <summary>
		/// With only the key to create, the constructor sets PrimaryKey and AutoIncrement and
		/// declares nothing else.
		/// </summary>
		public BankverbindungenTable(string alias) : base("bankverbindungen", alias)
		{
			this.BankVerbindungenID = new TableColumn(this, "BankVerbindungenID");
			this.PrimaryKey = this.BankVerbindungenID;
			this.AutoIncrement = true;
		}
	}

	/// <summary>
	/// Represents the schema of the relation 'barcode'.
	/// </summary>
	public sealed class BarcodeTable : Table
	{
		/// <summary>
		/// The 'barcode' relation has eleven columns, including BasisartikelID, KundenID and
		/// HerstellerID next to its own key BarcodeID.
		/// </summary>
		public readonly TableColumn BarcodeID;
		public readonly TableColumn BasisartikelID;
		public readonly TableColumn KundenID;
		public readonly TableColumn CodeUnique;
		public readonly TableColumn Code;
		public readonly TableColumn eTyp;
		public readonly TableColumn Flags;
		public readonly TableColumn VersionHash;
		public readonly TableColumn HerstellerID;
		public readonly TableColumn bMandant;
		public readonly TableColumn bNutzer;

		public BarcodeTable(string alias) : base("barcode", alias)
		{
			this.BarcodeID = new TableColumn(this, "BarcodeID");
			this.PrimaryKey = this.BarcodeID;
			this.AutoIncrement = true;
			this.BasisartikelID = new TableColumn(this, "BasisartikelID");
			this.KundenID = new TableColumn(this, "KundenID");
			// The field CodeUnique maps to "Code_Unique", with an underscore, while the next
			// field, Code, maps to "Code". These are two distinct columns.
			this.CodeUnique = new TableColumn(this, "Code_Unique");
			this.Code = new TableColumn(this, "Code");
			this.eTyp = new TableColumn(this, "eTyp");
			this.Flags = new TableColumn(this, "Flags");
			this.VersionHash = new TableColumn(this, "VersionHash");
			this.HerstellerID = new TableColumn(this, "HerstellerID");
			this.bMandant = new TableColumn(this, "bMandant");
			this.bNutzer = new TableColumn(this, "bNutzer");
		}
	}
}
