/*
 * Holds the PPS settings row as one in-memory object. It reads the row from the PPSEinrichtung
 * table, exposes each setting as a property, and writes everything back by deleting the table's
 * rows and inserting a single new one. Many boolean and enumerated settings are not separate
 * columns but bits packed into the two integers optionen and optionen2, which the properties test
 * and change with masks. GetEinrichtung caches one instance per process and rebuilds it when the
 * current database connection changes or ResetCache runs. Editing goes through a row locker:
 * QueryEditmode takes edit mode and reloads, Save writes and commits inside a transaction, and
 * LeaveEditmode ends edit mode through the same locker.
 */
using System;
using System.Data;
using System.Drawing;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Einrichtung
{
	/// <summary>
	/// Implements the record, database-row and lockable-record interfaces with a fixed ID of 0, so
	/// one instance stands for the whole settings table rather than one of several rows.
	/// </summary>
	public class PPSEinrichtung : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow, DatabaseLibrary.Base.ILockableDatensatz
	{
		/// <summary>
		/// User captured at construction; it supplies the database connection and stores the
		/// per-user values that Load reads and Save writes.
		/// </summary>
		private WindowsControlLibrary.Benutzerverwaltung.User user;
		/// <summary>
		/// Connection taken from the user; GetEinrichtung compares it with DbConnection.Current to
		/// decide whether the cached instance can still be used.
		/// </summary>
		private DatabaseLibrary.DbConnection dbConn;
		/// <summary>
		/// Locker for the settings row, used for edit mode, version checks and marking the row
		/// modified in Save; it stays null when the constructor finds no current user.
		/// </summary>
		private WindowsControlLibrary.Base.Helper.DataRowLocker rowVersionInfo;
		/// <summary>
		/// Filled on first use through the zephirEinrichtung property; only ReLoad reads it, for
		/// the two rounding values.
		/// </summary>
		private WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung zEinrichtung;
		/// <summary>
		/// Instance returned by GetEinrichtung; ResetCache sets it back to null.
		/// </summary>
		private static PPSEinrichtung einrichtung;

		#region Konstanten
		/// <summary>
		/// These are public static fields rather than constants, so they cannot serve as case
		/// labels; FaSchnellDruck uses FAD_LETZTES and FAD_FA as its clamp bounds.
		/// </summary>
		public static int AUTO = 0;
		public static int FAD_FA = 4;
		public static int FAD_LETZTES = 0;
		public static int FAD_LS = 2;
		public static int FAD_ML = 1;
		public static int FAD_PDLS = 3;
		public static int INVENTURMANUELL = 2;
		public static int INVENTURNACHKALKULATION = 0;
		public static int INVENTURVORKALKULATION = 1;
		public static int MANUAL = 1;
		public static string DocTableAG = "ArbeitsgangDokumente";
		public static int QUERY = 2;
		/// <summary>
		/// Cache for NotizInDB: -1 means not yet determined, 1 true and 0 false; it is static and
		/// ResetCache does not clear it.
		/// </summary>
		private static int notizInDB = -1;
		public const int	Zählschritte =			10;
		/// <summary>
		/// The private constants below are masks into optionen or optionen2. Only the property
		/// using a mask decides which field it belongs to, and the same value can mean different
		/// settings in the two fields: 2048 is ARTIKELTYP in optionen but
		/// RESSOURCEN_FIXIERUNG_NACH_TERMINIERUNG in optionen2.
		/// </summary>
		private const int	ARTIKELTYP =			2048;
		private const int	AUSSCHUSSGRUNDE =		128;
		private const int	AUSSCHUSSNACHPRODMENGE = 512;
		private const int	AUTO_UNTERAUFTRÄGEFERTIG = 4;
		private const int	AUTO_ZEITMELDEN =		2;
		private const int	BEDARF_IN_BEDARFSLISTE = 1024;
		private const int	BEI_MEHRARBEIT_WARNEN = 524288;
		private const int	BILLIGSTER_ANBIETER =	64;
		private const int	DISPOSITION_AKTUALISIEREN = 536870912;
		private const int	DURCHLAUFZEIT =			16;
		/// <summary>
		/// Calculation-schema values are combinations of the bits 64, 128 and 256 plus 16777216,
		/// not single bits: 384 is 256 | 128, and EKP_MANUELL 448 sets all three low bits.
		/// </summary>
		private const int	EKP_DURCHSCHNITT =		384;
		private const int	EKP_EINGESTELLT =		16777216;
		private const int	EKP_MANUELL =			448;
		private const int	FERTIGSTELLEN_GESAMT_GUT = 32;
		/// <summary>
		/// 48 is FERTIGSTELLEN_GESAMT_GUT | FERTIGSTELLEN_MANUELL, so strategy values must be
		/// compared as a whole masked value, never tested bit by bit.
		/// </summary>
		private const int	FERTIGSTELLEN_GUT = 48;
		private const int	FERTIGSTELLEN_MANUELL = 16;
		private const int	FERTIGSTELLEN_SOLLMENGE = 64;
		/// <summary>
		/// 368 is 256 | 64 | 32 | 16, the part of optionen2 the completion strategy occupies; bit
		/// 256 has no named strategy, so a stored value with it set reads back as MANUELL.
		/// </summary>
		private const int	FERTIGSTELLEN_STRATEGIE_BITS = 368;
		private const int	FESTER_ERANBIETER =		128;
		private const int	FIFO_STARTDATE =		32;
		private const int	FLS_PLANUNG_OHNE_RESERVIERUNG = 1024;
		private const int	FLS_PLANUNG_OHNE_SCHICHTEN = 512;
		private const int	FREMDLEISTUNGSKOSTEN =	4;
		private const int	HAUPT_LIEFERANT =		256;
		private const int	KALKSCHEMA_BG_DEFAULT_EINGESTELLT = 134217728;
		private const int	KALKSCHEMA_BG_DEFAULT_KALKULIERT =	268435456;
		private const int	KALKSCHEMA_BG_KALKULIERT =	67108864;
		private const int	KALKSCHEMA_DEFAULT_EINGESTELLT = 33554432;
		/// <summary>
		/// 16777664 is 16777216 | 256 | 128 | 64, covering every bit used by the calculation-schema
		/// values.
		/// </summary>
		private const int	KALKSCHEMAMASKE =		16777664;
		private const int	KURZTEXTABGLEICHEN =	1048576;
		private const int	LAGER_DURCHSCHNITT =	192;
		private const int	LOHNKOSTEN =			2;
		private const int	MASCHINENKOSTEN =		8;
		private const int	MAT_TERM1 =				4194304;
		private const int	MAT_TERM2 =				8388608;
		private const int	MATERIALKOSTEN =		1;
		private const int	MINIMALE_LIEFERZEIT =	320;
		private const int	PREISE_AUS_PPS =		8;
		private const int	RESSOURCEN_FIXIERUNG_NACH_TERMINIERUNG = 2048;
		private const int	RESTRIKTIVE_BDE =		1;
		private const int	UA_TERMINIEREN =		2097152;
		private const int	ZEIT_FIXIERUNG_NACH_TERMINIERUNG = 1073741824;
		#endregion

		#region Attribute
		#region NichtDBvariablen
		/// <summary>
		/// Initial scheduling direction; Load replaces it from eFlsPlanungModus when a row exists.
		/// </summary>
		public PPS.Planung.Terminierung.FlsTerminierung.PlanungModus DefaultPlanungModus { get; set; } = PPS.Planung.Terminierung.FlsTerminierung.PlanungModus.Vorwärts;
		private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit ablaufAngebotWE;
		private WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit ablaufWunschendeWE;
		private WaWi.Artikel.Lagerverwaltung.Lagerhaltungsstrategien lagerhaltungsstrategie;
		private bool automatischAuslagernBeiBDE;
		private bool automatischEinlagern;
		private bool automatischEinlagernBDE;
		private bool barchivtoartikelstamm;
		/// <summary>
		/// Per-user setting rather than a table column: Load reads it from the current user's
		/// stored values and Save writes it back there.
		/// </summary>
		public bool BearbBaugrupp;
		private bool billigFLA;
		private bool dispoDel;
		private bool grobterminierung;
		private bool kwTerminierung;
		private bool modified;
		private bool teilBestellungenZulassen;
		private bool termDel;
		private byte greenHigh;
		private byte greenMedium;
		private byte redLow;
		private byte redMedium;
		private decimal fremdleistungZuschlag;
		private decimal lohnZuschlag;
		private decimal maschineZuschlag;
		private decimal materialZuschlag;
		/// <summary>
		/// These initial enum values hold only until Load finds a row, which overwrites all four.
		/// </summary>
		private PPS.Enumerations.TechnologieStatus technologieStartStatus = PPS.Enumerations.TechnologieStatus.InEntwicklung;
		private PPS.Planung.Technologien.Druckoptionen.KalkPrintOptions kalkPrintOptions = PPS.Planung.Technologien.Druckoptionen.KalkPrintOptions.TechnologiePosition;
		private PPS.Planung.Technologien.Druckoptionen.TechPrintOptions techPrintOptions = PPS.Planung.Technologien.Druckoptionen.TechPrintOptions.TechPosition;
		private PPS.Fertigungsaufträge.Druckoptionen.FADruckOptionen faDruckOptionen = PPS.Fertigungsaufträge.Druckoptionen.FADruckOptionen.FALangtext;
		#endregion

		#region Datenbankvariablen
		private int dispositionSchema;
		private int farbeArb;
		private int farbeBG;
		private int farbeEntMat;
		private int farbeMat;
		private int farbeRes;
		private int farbeTech;
		private int faSchnellDruck;
		private int inventurSchema;
		private int kwVorlauf;
		/// <summary>
		/// Value used when the table has no row; Load otherwise overwrites it from MaxZeitEinheit.
		/// </summary>
		private int maxZeitEinheit = 14;
		/// <summary>
		/// 255 sets the bits 1 to 128, so without a stored row the four cost flags, Durchlaufzeit
		/// and DispositionPerFaStart read true, and the schema bits 64 | 128 give 192, which
		/// GetPPSKalkulationsSchema reports as Lagerdurchschnitt.
		/// </summary>
		private int optionen = 255;
		private int optionen2;
		private int produktionslistenAnzeigestart;
		/// <summary>
		/// ReLoad fills this from zephirEinrichtung.MengenAngabenNKS_PPS and RundungRechnung from
		/// zephirEinrichtung.MengenangabenNKS.
		/// </summary>
		private int RundungAnzeige;
		public int RundungRechnung;
		private int staffelnummer;
		private int terminierungSchema;
		/// <summary>
		/// RTF template with bracketed placeholders such as [FANr] and [AGNr]; its labels are
		/// translated once, when the instance is created, and Load falls back to it when a found
		/// row yields an empty note.
		/// </summary>
		private string defaultFLNotiz = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1031{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}{\\f1\\fswiss\\fcharset0 Arial;}}"
							+ "\\viewkind4\\uc1\\pard\\tx720\\tx1440\\tx2160\\tx2880\\tx3600\\tx4320\\tx5040\\tx5760\\tx6480\\tx7200\\tx7920\\tx8640\\tx9360\\tx10080"
							+ "\\tx10800\\tx11520\\tx12240\\tx12960\\tx13680\\tx14400\\tx15120\\fs18 " + Sprachtools.Translate("Bestellung laut Zeichnungsnummer:", Array.Empty<object>()) + "[ZNr] \\par " + Sprachtools.Translate("Fertigungsauftrag:", Array.Empty<object>()) + " [FANr] " + Sprachtools.Translate("Position", Array.Empty<object>()) + ": [FAP] " + Sprachtools.Translate("Fremdleistung", Array.Empty<object>()) + "\\par " + Sprachtools.Translate("Technologie:", Array.Empty<object>()) + " [TNr] [TBez]\\par " + Sprachtools.Translate("Arbeitsgang:", Array.Empty<object>()) + " [AGNr] [AGBez]\\f1\\fs20\\par}";
		/// <summary>
		/// Stays empty when the table has no row, because the fallback to defaultFLNotiz happens
		/// only inside the row-reading branch of Load.
		/// </summary>
		private string flNotiz = "";
		#endregion
		#endregion

		#region Eigenschaften

		#region Nicht-DB-Variablen
		#region öffentlich
		/// <summary>
		/// Without a current user the constructor returns at once, leaving dbConn and
		/// rowVersionInfo null, so the instance can then neither load nor save.
		/// </summary>
		public PPSEinrichtung()
		{
			this.user = WindowsControlLibrary.Benutzerverwaltung.User.Current;

			if (this.user == null)
				return;

			this.dbConn = this.user.Datenbankverbindung;

			bool newRow = false;

			// CreateRowVersionInfo fails with the record-not-found exception caught here when no
			// row exists; the locker is then built through the constructor overload with a
			// trailing 0, and the row is marked as new.
			try
			{
				this.rowVersionInfo = this.CreateRowVersionInfo();
			}
			catch (DatabaseLibrary.ZephirRecordNotFoundException)
			{
				//Datensatz nicht vorhanden
				this.rowVersionInfo = new WindowsControlLibrary.Base.Helper.DataRowLocker(this.user, "ppseinrichtung", "EinrichtungID", this.ID, 0);

				newRow = true;
			}

			// ReLoad runs before the first save, so a new row is written with the defaults that
			// Load and ReLoad put in place rather than with bare field values.
			this.ReLoad();

			if (newRow)
			{
				// Temporary edit mode wraps only this first Save of a new row; if Save throws, its
				// ApplicationException leaves the constructor and the closing call below is not
				// reached.
				this.rowVersionInfo.SetTempEditiermodus(true, 1);

				Save();

				this.rowVersionInfo.SetTempEditiermodus(false, 1);
			}
		}

		/// <summary>
		/// das BGkalkschema ist die Kombination der aktuell hier vorgegebenen tecknologie.kalkschemaid
		/// und der pps.zeilenbasierend der einrichtung fpschemaid ebnenfalls vorhanden (das was grad von keiner
		/// der beiden anderen datenquellen in definiert wird wird aus den defaultwerten versorgt.
		/// </summary>
		public BGKalkschema BGkalkschema
		{
			get
			{
				// Only an exact match counts: with KALKSCHEMA_BG_KALKULIERT also set, or with both
				// default bits set, the masked value equals neither constant and EKPManuell is
				// returned.
				int options = this.optionen & (KALKSCHEMA_BG_KALKULIERT | KALKSCHEMA_BG_DEFAULT_EINGESTELLT | KALKSCHEMA_BG_DEFAULT_KALKULIERT);

				if (options == KALKSCHEMA_BG_DEFAULT_EINGESTELLT)
					return BGKalkschema.EKPEingestellt;
				else if (options == KALKSCHEMA_BG_DEFAULT_KALKULIERT)
					return BGKalkschema.EKPKalkuliert;
				else
					return BGKalkschema.EKPManuell;
			}
			set
			{
				// Clearing all three bits also clears KALKSCHEMA_BG_KALKULIERT, the bit behind
				// KalkBGkalkuliert, so any assignment here resets that flag; EKPManuell and any
				// other value leave all three bits cleared.
				this.optionen = this.optionen & ~(KALKSCHEMA_BG_KALKULIERT | KALKSCHEMA_BG_DEFAULT_EINGESTELLT | KALKSCHEMA_BG_DEFAULT_KALKULIERT);
				if (value == BGKalkschema.EKPEingestellt)
					this.optionen |= KALKSCHEMA_BG_DEFAULT_EINGESTELLT;
				else if (value == BGKalkschema.EKPKalkuliert)
					this.optionen |= KALKSCHEMA_BG_DEFAULT_KALKULIERT;
			}
		}

		public PPS.Planung.Terminierung.Terminierungsart StandardTerminierung
		{
			get
			{
				// GrobTerminierung takes precedence: with both flags true the result is Grob, and
				// Fls is returned only when both are false.
				return this.GrobTerminierung ? PPS.Planung.Terminierung.Terminierungsart.Grob :
					(this.KwTerminierung ? PPS.Planung.Terminierung.Terminierungsart.Kw : PPS.Planung.Terminierung.Terminierungsart.Fls);
			}
		}

		public PPS.Planung.Terminierung.Materialplanungstyp DefaultMaterialplanungstyp
		{
			get
			{
				// Two bits encode four types: neither set gives Aus, only MAT_TERM2 gives Vorlauf,
				// only MAT_TERM1 gives Bestellungen, and both give BestellungenBestätigt.
				if ((this.optionen & MAT_TERM1) == MAT_TERM1)
				{
					if ((this.optionen & MAT_TERM2) == MAT_TERM2)
						return PPS.Planung.Terminierung.Materialplanungstyp.BestellungenBestätigt;
					else
						return PPS.Planung.Terminierung.Materialplanungstyp.Bestellungen;
				}
				else
				{
					if ((this.optionen & MAT_TERM2) == MAT_TERM2)
						return PPS.Planung.Terminierung.Materialplanungstyp.Vorlauf;
					else
						return PPS.Planung.Terminierung.Materialplanungstyp.Aus;
				}
			}
			set
			{
				if (value == PPS.Planung.Terminierung.Materialplanungstyp.Aus)
				{
					this.optionen &= ~MAT_TERM1;
					this.optionen &= ~MAT_TERM2;
				}
				else if (value == PPS.Planung.Terminierung.Materialplanungstyp.Vorlauf)
				{
					this.optionen &= ~MAT_TERM1;
					this.optionen |= MAT_TERM2;
				}
				else if (value == PPS.Planung.Terminierung.Materialplanungstyp.Bestellungen)
				{
					this.optionen |= MAT_TERM1;
					this.optionen &= ~MAT_TERM2;
				}
				else
				{
					// Every value other than the three named above, including
					// BestellungenBestätigt, sets both bits.
					this.optionen |= MAT_TERM1;
					this.optionen |= MAT_TERM2;
				}
			}
		}

		public Color FarbeArbeitsgang
		{
			get
			{
				// A stored 0 means unset and yields SystemColors.Control; because Save reads
				// colours through these getters, an unset colour is written as the ARGB value of
				// SystemColors.Control.
				if (this.farbeArb == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeArb);
			}
			set
			{
				this.farbeArb = value.ToArgb();
			}
		}

		/// <summary>
		/// Reads and writes farbeTech, the same field as FarbeTechnologie, so these two properties
		/// always return the same colour and setting either changes both.
		/// </summary>
		public Color FarbeBaugruppe
		{
			get
			{
				if (this.farbeTech == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeTech);
			}
			set
			{
				this.farbeTech = value.ToArgb();
			}
		}

		public Color FarbeEntBG
		{
			get
			{
				// Backed by farbeBG, which Load fills from column FarbeBG; the same 0-means-unset
				// rule as the other colours applies.
				if (this.farbeBG == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeBG);
			}
			set
			{
				this.farbeBG = value.ToArgb();
			}
		}

		public Color FarbeEntnommenesMaterial
		{
			get
			{
				if (this.farbeEntMat == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeEntMat);
			}
			set
			{
				this.farbeEntMat = value.ToArgb();
			}
		}

		public Color FarbeMaterial
		{
			get
			{
				if (this.farbeMat == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeMat);
			}
			set
			{
				this.farbeMat = value.ToArgb();
			}
		}

		public Color FarbeRessourcen
		{
			get
			{
				if (this.farbeRes == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeRes);
			}
			set
			{
				this.farbeRes = value.ToArgb();
			}
		}

		public Color FarbeTechnologie
		{
			get
			{
				if (this.farbeTech == 0)
					return SystemColors.Control;
				return Color.FromArgb(this.farbeTech);
			}
			set
			{
				this.farbeTech = value.ToArgb();
			}
		}

		public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit AblaufAngebotWE
		{
			get
			{
				return this.ablaufAngebotWE;
			}
			set
			{
				this.ablaufAngebotWE = value;
			}
		}

		public WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit AblaufWunschendeWE
		{
			get
			{
				return this.ablaufWunschendeWE;
			}
			set
			{
				this.ablaufWunschendeWE = value;
			}
		}

		public PPS.Enumerations.TechnologieStatus TechnologieStartStatus
		{
			get
			{
				return this.technologieStartStatus;
			}
			set
			{
				this.technologieStartStatus = value;
			}
		}

		public PPS.Planung.Technologien.Druckoptionen.KalkPrintOptions KalkDruckOptionen
		{
			get
			{
				return this.kalkPrintOptions;
			}
			set
			{
				this.kalkPrintOptions = value;
			}
		}

		public PPS.Fertigungsaufträge.Druckoptionen.FADruckOptionen FAPrintOptions
		{
			get
			{
				return this.faDruckOptionen;
			}
			set
			{
				this.faDruckOptionen = value;
			}
		}

		public PPS.Planung.Technologien.Druckoptionen.TechPrintOptions TechPrintOptions
		{
			get
			{
				return this.techPrintOptions;
			}
			set
			{
				this.techPrintOptions = value;
			}
		}

		public WaWi.Artikel.Lagerverwaltung.Lagerhaltungsstrategien Lagerhaltungsstrategie
		{
			get
			{
				// A null strategy reads as Unbekannt, and Save goes through this getter, so null
				// is stored as Unbekannt.
				return this.lagerhaltungsstrategie ?? WaWi.Artikel.Lagerverwaltung.Lagerhaltungsstrategien.Unbekannt;
			}
			set
			{
				this.lagerhaltungsstrategie = value;
			}
		}

		public AutoFertistellenStrategie PPSEinrichtungFertigstellenStrategie
		{
			get
			{
				// Masks optionen2 with the strategy bits: a stored 48 returns GUTMENGE, while 48 +
				// 256 = 304 matches no case and returns MANUELL.
				int eoptions = PPSEinrichtung.FERTIGSTELLEN_STRATEGIE_BITS & this.optionen2;

				switch (eoptions)
				{
					case FERTIGSTELLEN_MANUELL:
						return AutoFertistellenStrategie.MANUELL;

					case FERTIGSTELLEN_GUT:
						return AutoFertistellenStrategie.GUTMENGE;

					case FERTIGSTELLEN_GESAMT_GUT:
						return AutoFertistellenStrategie.GESAMT_GUTMENGE;

					case FERTIGSTELLEN_SOLLMENGE:
						return AutoFertistellenStrategie.SOLLMENGE;

					default:
						return AutoFertistellenStrategie.MANUELL;
				}
			}
			set
			{
				// The whole strategy area is cleared first so that values like 48 and 32 cannot
				// mix; an enum value without a case leaves the area at 0, which reads back as
				// MANUELL.
				this.optionen2 &= ~(PPSEinrichtung.FERTIGSTELLEN_STRATEGIE_BITS);

				switch (value)
				{
					case AutoFertistellenStrategie.MANUELL:
						this.optionen2 |= FERTIGSTELLEN_MANUELL;
						break;

					case AutoFertistellenStrategie.GUTMENGE:
						this.optionen2 |= FERTIGSTELLEN_GUT;
						break;

					case AutoFertistellenStrategie.GESAMT_GUTMENGE:
						this.optionen2 |= FERTIGSTELLEN_GESAMT_GUT;
						break;

					case AutoFertistellenStrategie.SOLLMENGE:
						this.optionen2 |= FERTIGSTELLEN_SOLLMENGE;
						break;

					default:
						break;
				}
			}
		}
		#endregion

		#region privat
		private WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung zephirEinrichtung
		{
			get
			{
				// Fetches the general settings object on the first call and keeps it for the life
				// of this instance.
				if (this.zEinrichtung == null)
					return this.zEinrichtung = WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung();
				else
					return this.zEinrichtung;
			}
		}
		#endregion
		#endregion

		#region Datenbankvariablen
		#region Öffentlich
		public bool ArchivToArtikelstamm
		{
			get
			{
				return this.barchivtoartikelstamm;
			}
			set
			{
				this.barchivtoartikelstamm = value;
			}
		}

		/// <summary>
		/// Ausschussgründe angeben bei BDE
		/// </summary>
		public bool Ausschussgruende
		{
			get
			{
				// Bit in optionen2, whereas AusschussNachProduktionsmenge below is a bit in
				// optionen.
				return (this.optionen2 & AUSSCHUSSGRUNDE) == AUSSCHUSSGRUNDE;
			}
			set
			{
				if (value)
					this.optionen2 |= AUSSCHUSSGRUNDE;
				else
					this.optionen2 &= ~AUSSCHUSSGRUNDE;
			}
		}

		/// <summary>
		/// Ausschuss auf Basis der realen Produktion
		/// Bei BDE
		/// </summary>
		public bool AusschussNachProduktionsmenge
		{
			get
			{
				return (this.optionen & AUSSCHUSSNACHPRODMENGE) == AUSSCHUSSNACHPRODMENGE;
			}
			set
			{
				if (value)
					this.optionen |= AUSSCHUSSNACHPRODMENGE;
				else
					this.optionen &= ~AUSSCHUSSNACHPRODMENGE;
			}
		}

		public bool AutomatischAuslagernBeiBDE
		{
			get
			{
				return this.automatischAuslagernBeiBDE;
			}
			set
			{
				this.automatischAuslagernBeiBDE = value;
			}
		}

		public bool AutomatischEinlagern
		{
			get
			{
				return this.automatischEinlagern;
			}
			set
			{
				this.automatischEinlagern = value;
			}
		}

		public bool AutomatischEinlagernBDE
		{
			get
			{
				return this.automatischEinlagernBDE;
			}
			set
			{
				this.automatischEinlagernBDE = value;
			}
		}

		public bool AutoZeitMelden
		{
			get
			{
				return (this.optionen2 & AUTO_ZEITMELDEN) == AUTO_ZEITMELDEN;
			}
			set
			{
				if (value)
					this.optionen2 |= AUTO_ZEITMELDEN;
				else
					this.optionen2 &= ~AUTO_ZEITMELDEN;
			}
		}

		public bool BedarfInProduktionsliste
		{
			get
			{
				// Stored inverted: a set BEDARF_IN_BEDARFSLISTE bit means false, so a cleared bit,
				// as in the initial 255, reads true.
				return (this.optionen & BEDARF_IN_BEDARFSLISTE) != BEDARF_IN_BEDARFSLISTE;
			}
			set
			{
				if (!value)
					this.optionen |= BEDARF_IN_BEDARFSLISTE;
				else
					this.optionen &= ~BEDARF_IN_BEDARFSLISTE;
			}
		}

		/// <summary>
		/// Ob bei Mehrarbeit eine Warnmeldung ausgegeben wird;
		/// </summary>
		public bool BeiMehrArbeitWarnen
		{
			get
			{
				// Also inverted: the warning is on while BEI_MEHRARBEIT_WARNEN is clear.
				return (this.optionen & BEI_MEHRARBEIT_WARNEN) != BEI_MEHRARBEIT_WARNEN;
			}
			set
			{
				if (!value)
					this.optionen |= BEI_MEHRARBEIT_WARNEN;
				else
					this.optionen &= ~BEI_MEHRARBEIT_WARNEN;
			}
		}

		//Billigsten-FLA-Rückgabe/FLA vorab auswählen in FLS:
		public bool BilligsterFremdleistungAnbieter
		{
			get
			{
				// There is no setter and ReLoad sets billigFLA to true on every load, so after
				// construction with a user this returns true.
				return this.billigFLA;
			}
		}

		public bool DefaultDispositionAktualisieren
		{
			get
			{
				// Load sets this to true before reading; a stored Optionen value replaces the
				// whole field, so that default survives only when the table has no row.
				return (this.optionen & DISPOSITION_AKTUALISIEREN) == DISPOSITION_AKTUALISIEREN;
			}
			set
			{
				if (value)
					this.optionen |= DISPOSITION_AKTUALISIEREN;
				else
					this.optionen &= ~DISPOSITION_AKTUALISIEREN;
			}
		}

		public bool DefaultRessourcenFixierungNachTerminierung
		{
			get
			{
				return (this.optionen2 & RESSOURCEN_FIXIERUNG_NACH_TERMINIERUNG) == RESSOURCEN_FIXIERUNG_NACH_TERMINIERUNG;
			}
			set
			{
				if (value)
					this.optionen2 |= RESSOURCEN_FIXIERUNG_NACH_TERMINIERUNG;
				else
					this.optionen2 &= ~RESSOURCEN_FIXIERUNG_NACH_TERMINIERUNG;
			}
		}

		public bool DefaultUnteraufträgeTerminieren
		{
			get
			{
				return (this.optionen & UA_TERMINIEREN) == UA_TERMINIEREN;
			}
			set
			{
				if (value)
					this.optionen |= UA_TERMINIEREN;
				else
					this.optionen &= ~UA_TERMINIEREN;
			}
		}

		public bool DefaultZeitFixierungNachTerminierung
		{
			get
			{
				return (this.optionen & ZEIT_FIXIERUNG_NACH_TERMINIERUNG) == ZEIT_FIXIERUNG_NACH_TERMINIERUNG;
			}
			set
			{
				if (value)
					this.optionen |= ZEIT_FIXIERUNG_NACH_TERMINIERUNG;
				else
					this.optionen &= ~ZEIT_FIXIERUNG_NACH_TERMINIERUNG;
			}
		}

		public bool DispoDel
		{
			get
			{
				return this.dispoDel;
			}
			set
			{
				this.dispoDel = value;
			}
		}

		/// <summary>
		/// Ob in der Technologie Dispositon per FA oder Termin hinterlegt ist
		/// </summary>
		public bool DispositionPerFaStart
		{
			get
			{
				return (this.optionen & FIFO_STARTDATE) == FIFO_STARTDATE;
			}
			set
			{
				if (value)
					this.optionen |= FIFO_STARTDATE;
				else
					this.optionen &= ~FIFO_STARTDATE;
			}
		}

		public bool Durchlaufzeit
		{
			get
			{
				return (this.optionen & DURCHLAUFZEIT) == DURCHLAUFZEIT;
			}
			set
			{
				if (value)
					this.optionen |= DURCHLAUFZEIT;
				else
					this.optionen &= ~DURCHLAUFZEIT;
			}
		}

		public bool Editiermodus
		{
			get
			{
				// Throws a NullReferenceException when rowVersionInfo is null, which is the case
				// after construction without a current user; VersionChanged guards against that.
				return this.rowVersionInfo.Editiermodus;
			}
		}

		public bool FLArtikelTyp
		{
			get
			{
				// Inverted bit: a set ARTIKELTYP means false.
				return (this.optionen & ARTIKELTYP) != ARTIKELTYP;
			}
			set
			{
				if (!value)
					this.optionen |= ARTIKELTYP;
				else
					this.optionen &= ~ARTIKELTYP;
			}
		}

		/// <summary>
		/// Aktuelle Fertigungssituation direkt nach einer FLS-Terminierung anzeigen.
		/// </summary>
		public bool FlsAnzeigenNachTerminierung { get; set; }

		public bool FlsPlanungMitReservierung
		{
			get
			{
				// Inverted bit in optionen2: planning uses reservations unless
				// FLS_PLANUNG_OHNE_RESERVIERUNG is set.
				return (this.optionen2 & FLS_PLANUNG_OHNE_RESERVIERUNG) != FLS_PLANUNG_OHNE_RESERVIERUNG;
			}
			set
			{
				if (!value)
					this.optionen2 |= FLS_PLANUNG_OHNE_RESERVIERUNG;
				else
					this.optionen2 &= ~FLS_PLANUNG_OHNE_RESERVIERUNG;
			}
		}

		public bool FlsPlanungMitSchichten
		{
			get
			{
				// Inverted bit in optionen2: planning uses shifts unless
				// FLS_PLANUNG_OHNE_SCHICHTEN is set.
				return (this.optionen2 & FLS_PLANUNG_OHNE_SCHICHTEN) != FLS_PLANUNG_OHNE_SCHICHTEN;
			}
			set
			{
				if (!value)
					this.optionen2 |= FLS_PLANUNG_OHNE_SCHICHTEN;
				else
					this.optionen2 &= ~FLS_PLANUNG_OHNE_SCHICHTEN;
			}
		}

		/// <summary>
		/// FremdleistungsKosten werden beim Terminieren verbucht
		/// </summary>
		public bool FremdleistungsKosten
		{
			get
			{
				return (this.optionen & FREMDLEISTUNGSKOSTEN) == FREMDLEISTUNGSKOSTEN;
			}
			set
			{
				if (value)
					this.optionen |= FREMDLEISTUNGSKOSTEN;
				else
					this.optionen &= ~FREMDLEISTUNGSKOSTEN;
			}
		}

		public bool GrobTerminierung
		{
			get
			{
				return this.grobterminierung;
			}
			set
			{
				this.grobterminierung = value;
			}
		}

		public bool IsNew
		{
			get
			{
				// Always false, also for a row that the constructor has just created and saved.
				return false;
			}
		}

		/// <summary>
		/// Bei Bestellungen wird der Positionsname anstatt des Artikelnamens gedruckt
		/// </summary>
		public bool IsPositionsnameStattArtikelname { get; set; }
		#region Kalkulationsschema für Fremdbearbeitung

		public bool KalkBGkalkuliert
		{
			get
			{
				return (this.optionen & KALKSCHEMA_BG_KALKULIERT) == KALKSCHEMA_BG_KALKULIERT;
			}
			set
			{
				if (value)
					this.optionen |= KALKSCHEMA_BG_KALKULIERT;
				else
					this.optionen &= ~KALKSCHEMA_BG_KALKULIERT;
			}
		}

		public bool KalkDefaultEinstellungen
		{
			get
			{
				return (this.optionen & KALKSCHEMA_DEFAULT_EINGESTELLT) == KALKSCHEMA_DEFAULT_EINGESTELLT;
			}
			set
			{
				if (value)
					this.optionen |= KALKSCHEMA_DEFAULT_EINGESTELLT;
				else
					this.optionen &= ~KALKSCHEMA_DEFAULT_EINGESTELLT;
			}
		}

		#endregion Kalkulationsschema für Fremdbearbeitung

		public bool KurztextAutomatischÜbernehmen
		{
			get
			{
				return (this.optionen & KURZTEXTABGLEICHEN) == KURZTEXTABGLEICHEN;
			}
			set
			{
				if (value)
					this.optionen |= KURZTEXTABGLEICHEN;
				else
					this.optionen &= ~KURZTEXTABGLEICHEN;
			}
		}

		public bool KwTerminierung
		{
			get
			{
				return this.kwTerminierung;
			}
			set
			{
				this.kwTerminierung = value;
			}
		}

		public bool LohnKosten
		{
			get
			{
				return (this.optionen & LOHNKOSTEN) == LOHNKOSTEN;
			}
			set
			{
				if (value)
					this.optionen |= LOHNKOSTEN;
				else
					this.optionen &= ~LOHNKOSTEN;
			}
		}

		public bool MaschinenKosten
		{
			get
			{
				return (this.optionen & MASCHINENKOSTEN) == MASCHINENKOSTEN;
			}
			set
			{
				if (value)
					this.optionen |= MASCHINENKOSTEN;
				else
					this.optionen &= ~MASCHINENKOSTEN;
			}
		}

		public bool MaterialKosten
		{
			get
			{
				return (this.optionen & MATERIALKOSTEN) == MATERIALKOSTEN;
			}
			set
			{
				if (value)
					this.optionen |= MATERIALKOSTEN;
				else
					this.optionen &= ~MATERIALKOSTEN;
			}
		}

		public bool Modified
		{
			get
			{
				return this.modified;
			}
		}

		public static bool NotizInDB
		{
			get
			{
				// Computed once per process from the current Mandant's version string split at
				// dots, as first part * 1000000 + second * 10000 + third * 100; the parts 3, 1 and
				// 2 give 3010200, which is at least 2021300 and yields true.
				if (notizInDB == -1)
				{
					// Fewer than three parts raise IndexOutOfRangeException and a non-numeric part
					// a FormatException; nothing is cached in that case, so the next call tries
					// again.
					string[] version = WindowsControlLibrary.Mandanten.Mandant.Current.ZephirVersion.Split('.');
					int mainVersion = Convert.ToInt32(version[0]) * 1000000 + Convert.ToInt32(version[1]) * 10000 + Convert.ToInt32(version[2]) * 100;
					notizInDB = mainVersion >= 2021300 ? 1 : 0;
				}
				return notizInDB == 1;
			}
		}

		/// <summary>
		/// Preis-Berechnung bei Fremdbearbeitung auf Basis der PPS-Preise
		/// </summary>
		public bool PreiseAusPPS
		{
			get
			{
				return (this.optionen2 & PREISE_AUS_PPS) == PREISE_AUS_PPS;
			}
			set
			{
				if (value)
					this.optionen2 |= PREISE_AUS_PPS;
				else
					this.optionen2 &= ~PREISE_AUS_PPS;
			}
		}

		/// <summary>
		/// restriktive BDE ein/aus
		/// </summary>
		public bool RestriktiveBDE
		{
			get
			{
				return (this.optionen2 & RESTRIKTIVE_BDE) == RESTRIKTIVE_BDE;
			}
			set
			{
				if (value)
					this.optionen2 |= RESTRIKTIVE_BDE;
				else
					this.optionen2 &= ~RESTRIKTIVE_BDE;
			}
		}

		public bool TeilBEzulassen
		{
			get
			{
				return this.teilBestellungenZulassen;
			}
			set
			{
				this.teilBestellungenZulassen = value;
			}
		}

		public bool TermDel
		{
			get
			{
				return this.termDel;
			}
			set
			{
				this.termDel = value;
			}
		}

		public bool UnteraufträgeAutoFertig
		{
			get
			{
				return (this.optionen2 & AUTO_UNTERAUFTRÄGEFERTIG) == AUTO_UNTERAUFTRÄGEFERTIG;
			}
			set
			{
				if (value)
					this.optionen2 |= AUTO_UNTERAUFTRÄGEFERTIG;
				else
					this.optionen2 &= ~AUTO_UNTERAUFTRÄGEFERTIG;
			}
		}

		public bool VersionChanged
		{
			get
			{
				// Unlike Editiermodus, this tolerates a missing locker and reports no change.
				if (rowVersionInfo == null)
					return false;

				return this.rowVersionInfo.VersionChanged;
			}
		}
		#endregion
		#region privat
		public byte GreenHigh
		{
			get
			{
				return this.greenHigh;
			}
			set
			{
				this.greenHigh = value;
			}
		}

		public byte GreenMedium
		{
			get
			{
				return this.greenMedium;
			}
			set
			{
				this.greenMedium = value;
			}
		}

		public byte RedLow
		{
			get
			{
				return this.redLow;
			}
		}

		public byte RedMedium
		{
			get
			{
				return this.redMedium;
			}
			set
			{
				this.redMedium = value;
				// RedLow is only derived here: RedMedium 25 gives 24, while RedMedium 0 gives 255
				// in the default unchecked context, which ReLoad overrides by resetting RedMedium
				// to 25.
				this.redLow = (byte)(this.redMedium - 1);
			}
		}

		public decimal FremdleistungZuschlag
		{
			get
			{
				return this.fremdleistungZuschlag;
			}
			set
			{
				this.fremdleistungZuschlag = value;
			}
		}

		public decimal LohnZuschlag
		{
			get
			{
				return this.lohnZuschlag;
			}
			set
			{
				this.lohnZuschlag = value;
			}
		}

		public decimal MaschineZuschlag
		{
			get
			{
				return this.maschineZuschlag;
			}
			set
			{
				this.maschineZuschlag = value;
			}
		}

		public decimal MaterialZuschlag
		{
			get
			{
				return this.materialZuschlag;
			}
			set
			{
				this.materialZuschlag = value;
			}
		}
		#endregion

		#region Öffentlich
		public int DispositionSchema
		{
			get
			{
				return this.dispositionSchema;
			}
			set
			{
				// Clamps to 0..2, so 5 becomes 2 and -1 becomes 0; Load assigns the field directly
				// and so bypasses this clamp.
				this.dispositionSchema = Math.Min(2, Math.Max(0, value));
			}
		}

		public int FaSchnellDruck
		{
			get
			{
				// Clamped on read, not on write: a stored 7 reads as 4 but is saved as 7, since
				// Save uses the field.
				return Math.Max(FAD_LETZTES, Math.Min(FAD_FA, this.faSchnellDruck));
			}
			set
			{
				this.faSchnellDruck = value;
			}
		}

		public int ID
		{
			get
			{
				// Fixed at 0; the row locker is keyed on EinrichtungID with this value.
				return 0;
			}
		}

		public int InventurSchema
		{
			get
			{
				return this.inventurSchema;
			}
			set
			{
				// Same 0..2 clamp as DispositionSchema, and Load bypasses it in the same way.
				this.inventurSchema = Math.Min(2, Math.Max(0, value));
			}
		}

		public int KwVorlauf
		{
			get
			{
				return this.kwVorlauf;
			}
			set
			{
				this.kwVorlauf = value;
			}
		}

		public int MaxZeitEinheit
		{
			get
			{
				return this.maxZeitEinheit;
			}
			set
			{
				this.maxZeitEinheit = value;
			}
		}

		public int ProduktionslistenAnzeigestart
		{
			get
			{
				return this.produktionslistenAnzeigestart;
			}
			set
			{
				this.produktionslistenAnzeigestart = value;
			}
		}

		public int StaffelNummer
		{
			get
			{
				return this.staffelnummer;
			}
			set
			{
				this.staffelnummer = value;
			}
		}

		public int TerminierungSchema
		{
			get
			{
				return this.terminierungSchema;
			}
			set
			{
				// Same 0..2 clamp, and Load bypasses it here as well by writing the field.
				this.terminierungSchema = Math.Min(2, Math.Max(0, value));
			}
		}

		public string FLnotiz
		{
			get
			{
				return this.flNotiz;
			}
			set
			{
				this.flNotiz = value;
			}
		}

		/// <summary>
		/// These property defaults hold until Load finds a row; this one is stored in the column
		/// FlsZustandAnzahlTage.
		/// </summary>
		public int FlsHistorieAnzahlTage { get; set; } = 35;

		/// <summary>
		/// Anzahl an Planungsvarianten die maximal für die Terminierung erstellt werden. Erst in dieser Anzahl an Varianten wird nach dem besten gesucht.
		/// </summary>
		public int FlsLimitPlanungsvarianten { get; set; } = 20;

		/// <summary>
		/// Null until loaded; at the end of Load a null or whitespace value is replaced by a list
		/// of three priority entries.
		/// </summary>
		public string FlsPrioritäten { get; set; }

		public int FlsPlanungAnzahlTage { get; set; } = 100;

		/// <summary>
		/// Wartezeit zwischen Terminierung und Neustart fuer den nächsten Service. (Background Service)
		/// </summary>
		public int FlsServiceIntervallMinuten { get; set; } = 30;
		#endregion
		#endregion
		#endregion

		#region public Funktionen

		public WindowsControlLibrary.Base.Helper.DataRowLocker CreateRowVersionInfo()
		{
			// The constructor relies on this failing with the record-not-found exception when no
			// row with EinrichtungID 0 exists.
			return new WindowsControlLibrary.Base.Helper.DataRowLocker(this.user, "ppseinrichtung", "EinrichtungID", this.ID);
		}

		public void Delete()
		{
			// Does nothing; the settings row is never removed through this object.
			return;
		}

		internal void DeleteModified()
		{
			// Clears the flag only; the data is left untouched.
			this.modified = false;
		}

		public void Discard()
		{
			// Only resets the modified flag; edited values stay in memory until the next Load.
			this.modified = false;
		}

		/// <summary>
		/// Legt anhand der vorhandenen Chance fest welches Icon dargestellt wird
		/// </summary>
		/// <param name="chance"></param>
		/// <returns></returns>
		public int GetImageIndexForChance(byte chance)
		{
			int retWert;
			// Thresholds are strict and checked from the top. With 75, 50 and 25, a chance of 80
			// gives 0, 75 gives 1, 50 gives 2 and 25 gives 3; this order assumes greenHigh >
			// greenMedium > redMedium, otherwise an earlier branch hides a later one.
			if (chance > this.greenHigh)
				retWert = 0;
			else if (chance > this.greenMedium)
				retWert = 1;
			else if (chance > this.redMedium)
				retWert = 2;
			else
				retWert = 3;

			return retWert;
		}

		public PPS.Einrichtung.PPSEinrichtungKalkSchema GetPPSKalkulationsSchema()
		{
			// Only the exact combinations listed are recognised: the initial 255 masks to 192 and
			// returns Lagerdurchschnitt, while EKP_EINGESTELLT together with any low schema bit
			// falls to Unbekannt.
			int eoptions = PPSEinrichtung.KALKSCHEMAMASKE & this.optionen;

			switch (eoptions)
			{
				case BILLIGSTER_ANBIETER:
					return PPSEinrichtungKalkSchema.BilligsterAnbieter;

				case FESTER_ERANBIETER:
					return PPSEinrichtungKalkSchema.FesterAnbieter;

				case LAGER_DURCHSCHNITT:
					return PPSEinrichtungKalkSchema.Lagerdurchschnitt;

				case HAUPT_LIEFERANT:
					return PPSEinrichtungKalkSchema.Hauptlieferant;

				case MINIMALE_LIEFERZEIT:
					return PPSEinrichtungKalkSchema.MinimaleLieferzeit;

				case EKP_DURCHSCHNITT:
					return PPSEinrichtungKalkSchema.EKPDurchschnitt;

				case EKP_MANUELL:
					return PPSEinrichtungKalkSchema.EKPManuell;

				case EKP_EINGESTELLT:
					return PPSEinrichtungKalkSchema.EKP;

				default:
					return PPSEinrichtungKalkSchema.Unbekannt;
			}
		}

		public void LeaveEditmode()
		{
			rowVersionInfo.LeaveEditmode();
		}

		private void Load()
		{
			// These defaults go in through the bit properties before reading; Optionen and
			// Optionen2 from a found row overwrite them wholesale, so they matter only when the
			// table is empty.
			this.DefaultDispositionAktualisieren = true;
			this.DefaultZeitFixierungNachTerminierung = false;
			this.DefaultRessourcenFixierungNachTerminierung = false;
			this.FlsAnzeigenNachTerminierung = false;
			this.FlsPlanungMitSchichten = true;
			this.FlsPlanungMitReservierung = true;
			this.DefaultUnteraufträgeTerminieren = true;
			// Reads only the first row; Save keeps the table at one row by deleting all rows
			// before inserting.
			using (DatabaseLibrary.IDataReaderEx rsExec = this.dbConn.getResultReaderEx("Select * from PPSEinrichtung"))
			{
				if (rsExec.Read())
				{
					// Colours pass through the setters, so the stored integer round-trips
					// unchanged, and a stored 0 later reads as SystemColors.Control.
					FarbeEntBG = Color.FromArgb(rsExec.GetInt32("FarbeBG"));
					FarbeRessourcen = Color.FromArgb(rsExec.GetInt32("FarbeRes"));
					FarbeMaterial = Color.FromArgb(rsExec.GetInt32("FarbeMat"));
					FarbeTechnologie = Color.FromArgb(rsExec.GetInt32("FarbeTech"));
					FarbeArbeitsgang = Color.FromArgb(rsExec.GetInt32("FarbeArb"));
					FarbeEntnommenesMaterial = Color.FromArgb(rsExec.GetInt32("FarbeEntMat"));

					AutomatischEinlagern = rsExec.GetBoolean("bautoEinlagern");
					AutomatischEinlagernBDE = rsExec.GetBoolean("bautoEinlagernBDE");
					AutomatischAuslagernBeiBDE = rsExec.GetBoolean("bautoAuslagern");
					GreenHigh = rsExec.GetByte("greenHigh");
					GreenMedium = rsExec.GetByte("greenMedium");
					// Setting RedMedium through its property also recomputes RedLow.
					RedMedium = rsExec.GetByte("redMedium");
					TermDel = rsExec.GetBoolean("bTermDel");
					DispoDel = rsExec.GetBoolean("bDispoDel");
					AblaufAngebotWE = WE.GetWertEinheit(rsExec, "ablaufAngebot");
					AblaufWunschendeWE = WE.GetWertEinheit(rsExec, "ablaufWunschende");
					TechnologieStartStatus = PPS.Enumerations.TechnologieStatus.GetByID(rsExec.GetInt32("technologieStartStatus"));
					produktionslistenAnzeigestart = rsExec.GetInt32("produktionslistenAnzeigestart");
					kalkPrintOptions = (PPS.Planung.Technologien.Druckoptionen.KalkPrintOptions)rsExec.GetInt32("xDruckOption");
					techPrintOptions = (PPS.Planung.Technologien.Druckoptionen.TechPrintOptions)rsExec.GetInt32("xTechDruckOption");
					MaterialZuschlag = rsExec.GetDecimal("fpMaterialZuschlag");
					MaschineZuschlag = rsExec.GetDecimal("fpMaschineZuschlag");
					LohnZuschlag = rsExec.GetDecimal("fpLohnZuschlag");
					FremdleistungZuschlag = rsExec.GetDecimal("fpFremdleistungZuschlag");
					ArchivToArtikelstamm = rsExec.GetBoolean("bArchivToArtikelstamm");
					StaffelNummer = rsExec.GetInt32("Staffelnummer");
					// From here both option fields are replaced entirely, discarding the bit
					// defaults set at the top of Load.
					optionen = rsExec.GetInt32("Optionen");
					optionen2 = rsExec.GetInt32("Optionen2");
					faDruckOptionen = (PPS.Fertigungsaufträge.Druckoptionen.FADruckOptionen)rsExec.GetInt32("xFADruckOption");
					MaxZeitEinheit = rsExec.GetInt32("MaxZeitEinheit");
					// The schemas are read with GetInt16 straight into the fields, skipping the
					// 0..2 clamp of their setters; FaSchnellDruck goes through its setter, which
					// does not clamp either.
					terminierungSchema = rsExec.GetInt16("eTerminierungSchema");
					dispositionSchema = rsExec.GetInt16("eDispositionSchema");
					inventurSchema = rsExec.GetInt16("eInventurSchema");
					FaSchnellDruck = rsExec.GetInt16("eFaSchnellDruck");
					// The note column is read only when NotizInDB holds; otherwise flNotiz keeps
					// its previous value, and an empty result falls back to the RTF template.
					if (NotizInDB)
						FLnotiz = rsExec.GetString("aFLnotiz");
					if (this.flNotiz == "")
						this.flNotiz = defaultFLNotiz;
					TeilBEzulassen = rsExec.GetBoolean("bTeilbestellungen");
					GrobTerminierung = rsExec.GetBoolean("bGrobterminierung");
					KwTerminierung = rsExec.GetBoolean("bKwTerminierung");
					KwVorlauf = rsExec.GetInt16("kwVorlauf");
					Lagerhaltungsstrategie = WaWi.Artikel.Lagerverwaltung.Lagerhaltungsstrategien.GetByID(rsExec.GetInt32("eLagerhaltungsstrategie"));
					FlsAnzeigenNachTerminierung = rsExec.GetBoolean("bLeitstandAnzeigen");
					FlsPlanungAnzahlTage = rsExec.GetInt32("FlsPlanungAnzahlTage");
					FlsHistorieAnzahlTage = rsExec.GetInt32("FlsZustandAnzahlTage");
					FlsLimitPlanungsvarianten = rsExec.GetInt32("FlsLimitPlanungsvarianten");
					FlsServiceIntervallMinuten = rsExec.GetInt32("FlsServiceIntervallMinuten");
					DefaultPlanungModus = WindowsControlLibrary.Base.EnumWrapper.GetByID<PPS.Planung.Terminierung.FlsTerminierung.PlanungModus>(rsExec.GetInt32("eFlsPlanungModus"));
					this.FlsPrioritäten = rsExec.GetString("aFlsPrioritaeten");
				}
				// Read from the current user's stored values whether or not a row exists,
				// defaulting to true and false respectively.
				BearbBaugrupp = WindowsControlLibrary.Benutzerverwaltung.User.Current.GetBoolValue("PPS.Planung.Technologien.TechnologieEditForm", "UBGtechSpeichernWarnung", true);
				IsPositionsnameStattArtikelname = WindowsControlLibrary.Benutzerverwaltung.User.Current.GetBoolValue("PPS.Fertigungsaufträge.ProduktionbedarfListen", "bPositionsnameStattArtikelname", false);
			}

			// Runs after the reader is closed, so it also supplies the priority list when the
			// table has no row.
			if (string.IsNullOrWhiteSpace(this.FlsPrioritäten))
				this.FlsPrioritäten = "-3:Niedrig; 0:Standard; 3:Hoch";
		}

		public bool QueryEditmode()
		{
			try
			{
				// Once edit mode is granted, the row is reloaded so that edits start from what is
				// currently stored.
				bool queried = this.rowVersionInfo.QueryEditmode();

				if (queried)
				{
					Load();
					return true;
				}
				else
					return false;
			}
			catch (WindowsControlLibrary.Base.EditmodeFailedException ex)
			{
				// The lock failure becomes an ApplicationException naming the full name of the
				// user who holds the row.
				throw new ApplicationException(Sprachtools.Translate("Die Einrichtung kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", new object[] { ex.User.VollName }));
			}
		}

		internal void ReLoad()
		{
			// Load runs first, then zero or null values are replaced with defaults, whether they
			// came from the row or from an empty table.
			this.Load();

			if (this.GreenHigh == 0)
				this.GreenHigh = 75;

			if (this.GreenMedium == 0)
				this.GreenMedium = 50;

			if (this.RedMedium == 0)
				this.RedMedium = 25;

			// The fallback for both expiry periods is 2 of the unit with ID 14.
			if (this.ablaufAngebotWE == null)
				this.ablaufAngebotWE = new WertEinheit(2m, EinheitenTabelle.GetEinheitByID(14));

			if (this.ablaufWunschendeWE == null)
				this.ablaufWunschendeWE = new WertEinheit(2m, EinheitenTabelle.GetEinheitByID(14));

			if (this.technologieStartStatus == null)
				this.technologieStartStatus = PPS.Enumerations.TechnologieStatus.InEntwicklung;

			// Set unconditionally on every reload, whatever was stored.
			this.billigFLA = true;

			// The first access here fetches the general settings through the lazy
			// zephirEinrichtung property.
			this.RundungAnzeige = this.zephirEinrichtung.MengenAngabenNKS_PPS;
			this.RundungRechnung = this.zephirEinrichtung.MengenangabenNKS;
		}

		public void Save()
		{
			try
			{
				// Delete, insert and the locker update share one transaction, so a failure rolls
				// back the delete together with the insert.
				this.dbConn.BeginTransaction_OBSOLETE();

				// Removes every row, not only EinrichtungID 0, so after commit the insert below
				// leaves exactly one row.
				this.dbConn.nonquery("delete from PPSEinrichtung");

				// Colours and Lagerhaltungsstrategie come from their getters and everything else
				// from fields, so unset colours are written as SystemColors.Control, a null
				// strategy as Unbekannt and FaSchnellDruck unclamped.
				global::System.Collections.Generic.List<DatabaseLibrary.Parameter> p = new System.Collections.Generic.List<DatabaseLibrary.Parameter>(){new DatabaseLibrary.Parameter("FarbeRes", this.FarbeRessourcen.ToArgb()),
					new DatabaseLibrary.Parameter("FarbeMat", this.FarbeMaterial.ToArgb()),
					new DatabaseLibrary.Parameter("FarbeBG", this.FarbeEntBG.ToArgb()),
					new DatabaseLibrary.Parameter("FarbeTech", this.FarbeTechnologie.ToArgb()),
					new DatabaseLibrary.Parameter("FarbeArb", this.FarbeArbeitsgang.ToArgb()),
					new DatabaseLibrary.Parameter("FarbeEntMat", this.FarbeEntnommenesMaterial.ToArgb()),
					new DatabaseLibrary.Parameter("bautoEinlagern", this.automatischEinlagern),
					new DatabaseLibrary.Parameter("bautoEinlagernBDE", this.automatischEinlagernBDE),
					new DatabaseLibrary.Parameter("greenHigh", this.greenHigh),
					new DatabaseLibrary.Parameter("greenMedium", this.greenMedium),
					new DatabaseLibrary.Parameter("redMedium", this.redMedium),
					new DatabaseLibrary.Parameter("bTermDel", this.termDel),
					new DatabaseLibrary.Parameter("bDispoDel", this.dispoDel),
					new WindowsControlLibrary.SpecialControls.Einheiten.WertParameter("ablaufAngebot", this.ablaufAngebotWE),
					new WindowsControlLibrary.SpecialControls.Einheiten.EinheitParameter("ablaufAngebotWE", this.ablaufAngebotWE),
					new WindowsControlLibrary.SpecialControls.Einheiten.WertParameter("ablaufWunschende", this.ablaufWunschendeWE),
					new WindowsControlLibrary.SpecialControls.Einheiten.EinheitParameter("ablaufWunschendeWE", this.ablaufWunschendeWE),
					new DatabaseLibrary.Parameter("technologieStartStatus", (int)this.technologieStartStatus),
					new DatabaseLibrary.Parameter("produktionslistenAnzeigestart", this.produktionslistenAnzeigestart),
					new DatabaseLibrary.Parameter("bAutoAuslagern", this.automatischAuslagernBeiBDE),
					new DatabaseLibrary.Parameter("xDruckOption", this.kalkPrintOptions),
					new DatabaseLibrary.Parameter("xTechDruckOption", this.techPrintOptions),
					new DatabaseLibrary.Parameter("fpMaterialZuschlag", this.materialZuschlag),
					new DatabaseLibrary.Parameter("fpMaschineZuschlag", this.maschineZuschlag),
					new DatabaseLibrary.Parameter("fpLohnZuschlag", this.lohnZuschlag),
					new DatabaseLibrary.Parameter("fpFremdleistungZuschlag", this.fremdleistungZuschlag),
					new DatabaseLibrary.Parameter("bArchivToArtikelstamm", this.barchivtoartikelstamm),
					new DatabaseLibrary.Parameter("Staffelnummer", this.staffelnummer),
					new DatabaseLibrary.Parameter("Optionen", this.optionen),
					new DatabaseLibrary.Parameter("Optionen2", this.optionen2),
					new DatabaseLibrary.Parameter("xFADruckOption", this.faDruckOptionen),
					new DatabaseLibrary.Parameter("MaxZeitEinheit", this.maxZeitEinheit),
					new DatabaseLibrary.Parameter("eTerminierungSchema", this.terminierungSchema),
					new DatabaseLibrary.Parameter("eDispositionSchema", this.dispositionSchema),
					new DatabaseLibrary.Parameter("eInventurSchema", this.inventurSchema),
					new DatabaseLibrary.Parameter("eFaSchnellDruck", this.faSchnellDruck),
					new DatabaseLibrary.Parameter("bTeilbestellungen", this.teilBestellungenZulassen),
					new DatabaseLibrary.Parameter("bGrobterminierung", this.grobterminierung),
					new DatabaseLibrary.Parameter("eLagerhaltungsstrategie", this.Lagerhaltungsstrategie),
					new DatabaseLibrary.Parameter("bKwTerminierung", this.kwTerminierung),
					new DatabaseLibrary.Parameter("kwVorlauf", this.kwVorlauf),
					new DatabaseLibrary.Parameter("bLeitstandAnzeigen", this.FlsAnzeigenNachTerminierung),
					new DatabaseLibrary.Parameter("eFlsPlanungModus", this.DefaultPlanungModus),
					new DatabaseLibrary.Parameter("aFlsPrioritaeten", this.FlsPrioritäten),
					new DatabaseLibrary.Parameter("FlsPlanungAnzahlTage", this.FlsPlanungAnzahlTage),
					new DatabaseLibrary.Parameter("FlsZustandAnzahlTage", this.FlsHistorieAnzahlTage),
					new DatabaseLibrary.Parameter("FlsLimitPlanungsvarianten", this.FlsLimitPlanungsvarianten),
					new DatabaseLibrary.Parameter("FlsServiceIntervallMinuten", this.FlsServiceIntervallMinuten)};
				// The note column is written only when NotizInDB holds, matching the condition in
				// Load.
				if (NotizInDB)
					p.Add(new DatabaseLibrary.Parameter("aFLnotiz", this.flNotiz));
				this.dbConn.InsertValues("PPSEinrichtung", p.ToArray());

				// These two values are stored with the user, not in the table.
				user.SetBoolValue("PPS.Planung.Technologien.TechnologieEditForm", "UBGtechSpeichernWarnung", BearbBaugrupp);
				user.SetBoolValue("PPS.Fertigungsaufträge.ProduktionbedarfListen", "bPositionsnameStattArtikelname", IsPositionsnameStattArtikelname);
				// Marks the row as changed in the locker before the commit.
				this.rowVersionInfo.Modify();
				this.dbConn.Commit_OBSOLETE();
				// The flag is cleared only after a successful commit; on failure it keeps its
				// value.
				this.modified = false;
			}
			catch (Exception ex)
			{
				// Only the message is carried into the new ApplicationException; the original
				// exception type and stack trace are not attached.
				this.dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		public void SetModified()
		{
			this.modified = true;
		}

		public void SetPPSKalkulationsSchema(PPSEinrichtungKalkSchema Schema)
		{
			// All schema bits are cleared first so the previous schema cannot combine with the new
			// one.
			this.optionen &= ~KALKSCHEMAMASKE;

			int eoptions;

			switch (Schema)
			{
				case PPSEinrichtungKalkSchema.BilligsterAnbieter:
					eoptions = BILLIGSTER_ANBIETER;
					break;

				case PPSEinrichtungKalkSchema.FesterAnbieter:
					eoptions = FESTER_ERANBIETER;
					break;

				case PPSEinrichtungKalkSchema.Lagerdurchschnitt:
					eoptions = LAGER_DURCHSCHNITT;
					break;

				case PPSEinrichtungKalkSchema.Hauptlieferant:
					eoptions = HAUPT_LIEFERANT;
					break;

				case PPSEinrichtungKalkSchema.MinimaleLieferzeit:
					eoptions = MINIMALE_LIEFERZEIT;
					break;

				case PPSEinrichtungKalkSchema.EKPDurchschnitt:
					eoptions = EKP_DURCHSCHNITT;
					break;

				case PPSEinrichtungKalkSchema.EKPManuell:
					eoptions = EKP_MANUELL;
					break;

				case PPSEinrichtungKalkSchema.EKP:
					eoptions = EKP_EINGESTELLT;
					break;

				default:
					// An unmatched value leaves no schema bits set, which GetPPSKalkulationsSchema
					// reads as Unbekannt.
					eoptions = 0;
					//Sollte nicht erreicht werden
					break;
			}
			this.optionen |= eoptions;
		}

		public static PPSEinrichtung GetEinrichtung()
		{
			// Rebuilt when nothing is cached or the cached instance was built on another
			// connection than DbConnection.Current; construction loads the row and may save it.
			if (einrichtung == null || einrichtung.dbConn != DatabaseLibrary.DbConnection.Current)
				einrichtung = new PPSEinrichtung();

			return einrichtung;
		}

		/// <summary>
		/// ermittelt ob eine RES lohnintensiv ist (um zeit-kosten verrechnen zu können
		/// </summary>
		/// <param name="Res"></param>
		/// <returns></returns>
		public static bool IsLohnTS(PPS.Ressourcen.Ressource Res)
		{
			// A null resource counts as labour-intensive; otherwise only the three labour FapTyp
			// values give true.
			if (Res != null)
			{
				if (Res.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraft ||
					Res.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftgruppe ||
					Res.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftpool)
					return true;
				else
					return false;
			}
			else
				return true;
		}

		public static string KalkulationsSchemaBezeichnung(PPSEinrichtungKalkSchema KalkulationsSchema)
		{
			// Each case passes a fixed German text to Sprachtools.Translate; Unbekannt and any
			// unlisted value get the text for unknown.
			switch (KalkulationsSchema)
			{
				case PPSEinrichtungKalkSchema.EKPDurchschnitt:
					return Sprachtools.Translate("EKP Durchschnitt");
				case PPSEinrichtungKalkSchema.EKPManuell:
					return Sprachtools.Translate("EKP manuell");
				case PPSEinrichtungKalkSchema.EKP:
					return Sprachtools.Translate("EKP aus Artikelstamm");
				case PPSEinrichtungKalkSchema.FesterAnbieter:
					return Sprachtools.Translate("frei gewählter Anbieter");
				case PPSEinrichtungKalkSchema.BilligsterAnbieter:
					return Sprachtools.Translate("günstigster Anbieter");
				case PPSEinrichtungKalkSchema.Hauptlieferant:
					return Sprachtools.Translate("Hauptlieferant");
				case PPSEinrichtungKalkSchema.Lagerdurchschnitt:
					return Sprachtools.Translate("Lagerdurchschnitt");
				case PPSEinrichtungKalkSchema.MinimaleLieferzeit:
					return Sprachtools.Translate("minimale Lieferzeit");
				default:
					return Sprachtools.Translate("unbekannt");
			}
		}

		public static void ResetCache()
		{
			// Makes the next GetEinrichtung call build and load a fresh instance; the NotizInDB
			// cache stays as it is.
			einrichtung = null;
		}
		#endregion
	}
}
