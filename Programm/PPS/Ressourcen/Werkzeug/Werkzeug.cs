/*
 * Represents a tool as a planning resource whose data spans four linked rows: RessourcenHeader,
 * RessourcenDetailDatensatz, Wartungsdaten and Werkzeug. The constructors either insert all four
 * rows in one transaction and lock the new tool, or read an existing tool through Load by ID or by
 * number. Most setters pass old and new values to the lazily created History helper. Load switches
 * that helper off while it fills the fields, and Save writes every table, the picture and then the
 * history. Changes depend on rowLocker: QueryEditmode locks and reloads, and LeaveEditmode
 * releases the lock. Static helpers keep tools aligned with article variants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using AnlagenBuchhaltung.AnlagenGüter;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using FiBuModul.Kostenstelle;

using PPS.Einrichtung;
using PPS.Konstanten;
using PPS.Organisationseinheiten;
using PPS.Planung;
using PPS.Ressourcen.Meldungen;
using PPS.Ressourcen.Werkzeug;

using Tools;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;

using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;

using Benutzerverwaltung = WindowsControlLibrary.Benutzerverwaltung;
using Logging = PPS.Planung.Technologien.Logging;

namespace PPS.Ressourcen.Werkzeug
{
	/// <summary>
	/// Its identity is four keys: ID for the Werkzeug row, plus RessourcenHeaderID,
	/// DetailDatensatzID and wartungID. Save updates rows by those keys, so all four must be set
	/// before it runs.
	/// </summary>
	public class Werkzeug : Ressource, ILockableDatensatz, ITechnologiePositionInterface, Meldungen.IMeldung, IKostenRessource
	{
		Benutzerverwaltung.User user;
		DbConnection dbConn;
		/// <summary>
		/// Lock on this tool's RessourcenHeader row, created by the creating constructors or by the
		/// first Load. Editiermodus, QueryEditmode, LeaveEditmode and Save all use it.
		/// </summary>
		DataRowLocker rowLocker;
		/// <summary>
		/// Filled lazily from wartungID by the Wartung getter. Save writes it only once it has been
		/// loaded or set.
		/// </summary>
		Maschinen.Wartung wartung;
		LaufnummerAlpha lfdnr;
		Logging.HistoryLogHelper histLogHelper;
		/// <summary>
		/// Cached object for lagerPlatzID, fetched on first read. Save persists lagerPlatzID, not
		/// this field.
		/// </summary>
		LagerPlatz lagerPlatz;

		/// <summary>
		/// Cached on first read of AlleMeldungen. Setting it to null makes the next read query the
		/// messages again.
		/// </summary>
		List<Maschinenmeldung> alleMeldungen;
		Anlagengut anlagengut;
		WertEinheit bearbeitenStundenProTag;
		WertEinheit flächenBedarfQm;
		WertEinheit laufzeitTageProJahr;
		WertEinheit rüstenStundenProTag;
		/// <summary>
		/// DateTime.MinValue stands for "no shutdown date"; Save stores it as NULL.
		/// </summary>
		public ZephirDate DateStillgelegt { get; set; } = DateTime.MinValue;
		private Basisartikel ba;
		/// <summary>
		/// True once the picture has been read or assigned. Savebild writes the blob only then, so
		/// a picture that was never read is not overwritten.
		/// </summary>
		private bool bildGeladen;
		public int Fachzahl { get; set; } = 1;
		private byte[] imageData;
		private decimal instandhaltungKostenJahr;
		private decimal sonstigeKostenJahr;
		private decimal sonstigeKostenStundeBearbeiten;
		private decimal sonstigeKostenStundeRüsten;
		private decimal stromBearbeiten;
		private decimal stromRüsten;
		private Verwendungsart verwendungsart = Verwendungsart.Ohne;

		int lagerPlatzID;
		int wartungID;
		string serienNummer;
		bool updateBasisartikel = true;

		/// <summary>
		/// Creates a brand-new tool inside one transaction. It draws the next tool number, inserts
		/// the header, detail, maintenance and tool rows, links the header back to the tool, and
		/// locks the row. Any failure rolls the transaction back and rethrows an
		/// ApplicationException that keeps only the original message.
		/// </summary>
		public Werkzeug()
		{
			bildGeladen = false;
			user      = Benutzerverwaltung.User.Current;
			dbConn    = user.Datenbankverbindung;
			// IsNew stays true until the first successful Save, so Discard on an unsaved tool
			// deletes the inserted rows.
			IsNew     = true;
			Modified  = true;
			Werkbereich = Werkbereich.GetStandardwerkbereich();
			kategorie = new Kategorie((int)KategorieTyp.Werkzeuge);
			Kostenobjekt = new Planung.Kostenobjekt();
			// Default quantities use the same fixed unit IDs that Load applies to these fields.
			VorlaufBereitstellung = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
			VorlaufBestellung = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
			laufzeitTageProJahr = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
			rüstenStundenProTag = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(13));
			bearbeitenStundenProTag = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(13));
			flächenBedarfQm = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(23));


			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				AngelegtAm = dbConn.GetDateTime();
				lfdnr = new LaufnummerAlpha(NummerTyp.Werkzeug, "Ressourcenheader", "aNummer", "TypID = " + FapTyp.Werkzeug.ID, true);
				nummer = lfdnr.Nummer;
				// The header is inserted first because the tool row stores its ID. The tool ID
				// only exists after its own insert, so the header's RessourcenID is filled in
				// afterwards by the update below.
				RessourcenHeaderID = dbConn.InsertValues_ID("RessourcenHeader", new Parameter("dateAngelegtAm", AngelegtAm), new Parameter("aNummer", nummer), new Parameter("TypID", FapTyp.ID));
				DetailDatensatzID = dbConn.InsertValues_ID("RessourcenDetailDatensatz");
				wartungID = dbConn.InsertValues_ID("Wartungsdaten");
				ID = dbConn.InsertValues_ID("Werkzeug", new Parameter("WartungID", wartungID), new Parameter("DetailID", DetailDatensatzID), new Parameter("RessourcenHeaderID", RessourcenHeaderID));
				dbConn.UpdateValues("RessourcenHeader", "RessourcenHeaderID =" + RessourcenHeaderID.ToString(), new Parameter("RessourcenID", ID));
				// QueryEditmode locks the header row and, on success, reloads the freshly inserted
				// rows through Load.
				rowLocker = CreateDataRowLocker();
				QueryEditmode();
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Reads an existing tool by its primary key without locking it; call QueryEditmode before
		/// changing it. Load throws ZephirRecordNotFoundException if the tool, detail or header row
		/// is missing.
		/// </summary>
		public Werkzeug(int ID)
		{
			bildGeladen = false;
			user      = Benutzerverwaltung.User.Current;
			dbConn    = user.Datenbankverbindung;
			this.ID   = ID;
			Load(ID);
		}

		/// <summary>
		/// Finds a tool by its number, considering only header rows whose TypID is the tool type. A
		/// null number is searched as an empty string, and no match throws
		/// ZephirRecordNotFoundException.
		/// </summary>
		public Werkzeug(string WerkzeugNummer)
		{
			bildGeladen = false;
			user = Benutzerverwaltung.User.Current;
			dbConn = user.Datenbankverbindung;
			using (IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT WerkzeugID from Werkzeug a left join Ressourcenheader h on h.RessourcenHeaderID = a.ressourcenheaderId where aNummer = '" + DbTools.Escape(WerkzeugNummer ?? "") + "' and h.TypID =" + FapTyp.Werkzeug.ID))
			{
				if (!rdr.Read())
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Das Werkzeug wurde nicht gefunden!"));

				ID = rdr.GetInt32("WerkzeugID");
			}
			Load(ID);
		}

		/// <summary>
		/// Creates a tool for an article variant. The tool either takes over the article number or
		/// draws a new one, copies name, validity, match code and optionally the short text, is
		/// saved, and the new tool ID is written back to the variant. All of this runs inside one
		/// transaction, which is rolled back on any error.
		/// </summary>
		public Werkzeug(Variante Artikel, bool Nummerübernehmen)
		{
			updateBasisartikel = false;
			bildGeladen = false;
			user = Benutzerverwaltung.User.Current;
			dbConn = user.Datenbankverbindung;
			IsNew = true;
			Modified = true;
			Deleted = false;
			Werkbereich = Werkbereich.GetStandardwerkbereich();
			kategorie = new Kategorie((int)KategorieTyp.Werkzeuge);
			Kostenobjekt = new Planung.Kostenobjekt();
			VorlaufBereitstellung = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
			VorlaufBestellung = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
			laufzeitTageProJahr = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(14));
			rüstenStundenProTag = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(13));
			bearbeitenStundenProTag = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(13));
			flächenBedarfQm = new WertEinheit(0.0m, EinheitenTabelle.GetEinheitByID(23));
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				AngelegtAm = dbConn.GetDateTime();
				if (Nummerübernehmen)
				{
					nummer = Artikel.Artikelnummer;
				}
				else
				{
					lfdnr = new LaufnummerAlpha(NummerTyp.Werkzeug, "Ressourcenheader", "aNummer", "TypID = " + FapTyp.Werkzeug.ID, true);
					nummer = lfdnr.Nummer;
				}
				RessourcenHeaderID = dbConn.InsertValues_ID("RessourcenHeader", new Parameter("dateAngelegtAm", AngelegtAm), new Parameter("aNummer", nummer), new Parameter("TypID", FapTyp.ID));
				DetailDatensatzID = dbConn.InsertValues_ID("RessourcenDetailDatensatz");
				wartungID=dbConn.InsertValues_ID("Wartungsdaten");
				ID = dbConn.InsertValues_ID("Werkzeug", new Parameter("WartungID", wartungID), new Parameter("DetailID", DetailDatensatzID), new Parameter("RessourcenHeaderID", RessourcenHeaderID));
				dbConn.UpdateValues("RessourcenHeader", "RessourcenHeaderID =" + RessourcenHeaderID.ToString(), new Parameter("RessourcenID", ID));
				// The article is cached only until ResetBasisartikel below, so the next
				// BasisArtikel read looks it up again through the variant link.
				ba = Artikel.BasisArtikel;
				bezeichnung = Artikel.Bezeichnung;
				GültigVon = Artikel.GültigAb;
				GültigBis = Artikel.GültigBis;
				// The short text is copied only when the article has one and the PPS setup asks
				// for it. The current client's language selects the text.
				if (Artikel.BasisArtikel.KurzBeschreibung != null&& Einrichtung.PPSEinrichtung.GetEinrichtung().KurztextAutomatischÜbernehmen)
					BeschreibungRTF = Artikel.BasisArtikel.KurzBeschreibung[Mandant.Current.SprachID];
				MatchCode = Artikel.BasisArtikel.Matchcode;
				Werkbereich= Werkbereich.GetStandardwerkbereich();
				rowLocker = CreateDataRowLocker();
				QueryEditmode();
				Save();
				// The link is set both in memory and in the database, so later lookups by variant
				// find this tool.
				Artikel.WerkzeugID = ID;
				Artikel.SaveWerkzeugID(ID);
				ResetBasisartikel();
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		public WertEinheit VorlaufBereitstellung { get; set; }

		public WertEinheit VorlaufBestellung { get; set; }

		public int Version { get; set; }

		/// <summary>
		/// Messages are loaded by header ID on first access and then reused, including by
		/// RessourcenStatus.
		/// </summary>
		public List<Maschinenmeldung> AlleMeldungen
		{
			get
			{
				if (alleMeldungen == null)
				{
					alleMeldungen = Maschinenmeldung.Load(RessourcenHeaderID);
				}
				return alleMeldungen;
			}

			set => alleMeldungen = value;
		}

		/// <summary>
		/// Written as TypID into RessourcenHeader and used to filter header queries to tools.
		/// </summary>
		public override FapTyp FapTyp
		{
			get { return FapTyp.Werkzeug; }
		}

		public override Kategorie Kategorie
		{
			get { return base.Kategorie; }
			// A history entry is written only when a previous category exists; in that case value
			// must not be null, because its name is read.
			set
			{
				if (base.Kategorie != null)
					History.AddEntry(new Logging.HistoryCheckEntry(base.Kategorie.Bezeichnung, value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME));
				base.Kategorie = value;
			}
		}

		/// <summary>
		/// Returns null while wartungID is 0. Save reads Wartung.ID, so saving needs a nonzero
		/// wartungID.
		/// </summary>
		public override Maschinen.Wartung Wartung
		{
			get
			{
				if (wartung == null)
				{
					if (wartungID == 0)
						return null;
					wartung = new Maschinen.Wartung(wartungID);
				}
				return wartung;
			}
		}

		public override Kostenstelle KST
		{
			get
			{
				return base.KST;
			}
			// Removing a cost centre or setting the first one is logged with empty old text and
			// the extra false argument. Replacing one logs both names, and going from null to null
			// logs nothing.
			set
			{
				if (kst != null && value == null)
					History.AddEntry(new Logging.HistoryCheckEntry("", "", WerkzeugKonstanten.KST_PROPNAME), false);
				else if (kst == null && value != null)
					History.AddEntry(new Logging.HistoryCheckEntry("", value.Bezeichnung, WerkzeugKonstanten.KST_PROPNAME), false);
				else if (kst != null && value != null)
					History.AddEntry(new Logging.HistoryCheckEntry(kst.Bezeichnung, value.Bezeichnung, WerkzeugKonstanten.KST_PROPNAME));
				base.KST = value;
			}
		}

		public override Enumerations.RessourcenStatus RessourcenStatus
		{
			// Recomputes the status on each read. The tool is Gesperrt if any message started
			// strictly before now and has no end or ends after now; otherwise it is Frei. For
			// example, a message from yesterday with no Bis gives Gesperrt, while one that starts
			// exactly now does not yet count. A changed status is written to the header right
			// away, outside any Save.
			get
			{
				Enumerations.RessourcenStatus oldStatus = ressourcenStatus;
				DateTime now = dbConn.GetDateTime();

				if (AlleMeldungen.Where(w => now > w.Von && (!w.Bis.HasValue || now < w.Bis.Value)).Any())
					ressourcenStatus = Enumerations.RessourcenStatus.Gesperrt;
				else
					ressourcenStatus = Enumerations.RessourcenStatus.Frei;
				if (ressourcenStatus != oldStatus)
				{
					dbConn.UpdateValues("RessourcenHeader", "RessourcenHeaderID = " + RessourcenHeaderID.ToString(), new Parameter("eStatus", ressourcenStatus.ID));
				}
				return ressourcenStatus;
			}
		}

		public Verwendungsart Verwendungsart
		{
			get
			{
				return verwendungsart;
			}
			// History is written only when the value actually changes.
			set
			{
				if (value != verwendungsart)
				{
					History.AddEntry(new Logging.HistoryCheckEntry(verwendungsart.Bezeichnung, value.Bezeichnung, Sprachtools.Translate("Verwendungsart")));
					verwendungsart = value;
				}
			}
		}

		public Basisartikel BasisArtikel
		{
			// Looked up through the tool-article link. When no variant is linked it returns null
			// without caching, so each read queries again until a link exists.
			get
			{
				if (ba == null)
				{
					if (PPS.Werkzeugartikel.Werkzeugartikel.HasWerkzeugVariantenZuO(this))
						return ba = PPS.Werkzeugartikel.Werkzeugartikel.LoadBasisArtikelByWerkzeug(this);
					else
						return null;
				}
				return ba;
			}
		}

		public Anlagengut AnlagenGut
		{
			get { return anlagengut; }
			// Uses the same three-case logging as KST: replace, first assignment, removal.
			set
			{
				if (anlagengut != null && value != null)
					History.AddEntry(new Logging.HistoryCheckEntry(AnlagenGut.Bezeichnung, value.Bezeichnung, WerkzeugKonstanten.ANLAGENGUT_PROPNAME));
				else if (anlagengut == null && value != null)
					History.AddEntry(new Logging.HistoryCheckEntry("", value.Bezeichnung, WerkzeugKonstanten.ANLAGENGUT_PROPNAME), false);
				else if (anlagengut != null && value == null)
					History.AddEntry(new Logging.HistoryCheckEntry("", "", WerkzeugKonstanten.ANLAGENGUT_PROPNAME), false);
				anlagengut = value;
			}
		}

		/// <summary>
		/// Each set of the four quantity properties hands old and new value to History.
		/// </summary>
		public WertEinheit BearbeitenStundenProTag
		{
			get { return bearbeitenStundenProTag; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(bearbeitenStundenProTag, value, WerkzeugKonstanten.BEARBZEIT_PROPNAME));
				bearbeitenStundenProTag = value;
			}
		}

		public WertEinheit FlächenBedarfQm
		{
			get { return flächenBedarfQm; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(flächenBedarfQm, value, WerkzeugKonstanten.FBEDARF_PROPNAME));
				flächenBedarfQm = value;
			}
		}

		public WertEinheit LaufzeitTageProJahr
		{
			get { return laufzeitTageProJahr; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(laufzeitTageProJahr, value, WerkzeugKonstanten.LAUFZEIT_PROPNAME));
				laufzeitTageProJahr = value;
			}
		}

		public WertEinheit RüstenStundenProTag
		{
			get { return rüstenStundenProTag; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(rüstenStundenProTag, value, WerkzeugKonstanten.RUESTZEIT_PROPNAME));
				rüstenStundenProTag = value;
			}
		}

		public LagerPlatz Lagerplatz
		{
			// An ID of 0 means no storage place, and then no lookup is made.
			get
			{
				if (lagerPlatz == null && lagerPlatzID != 0)
					lagerPlatz = LagerManager.GetLagerPlatz(lagerPlatzID);
				return lagerPlatz;
			}
			// The ID is updated before any logging. Clearing the place to null records no history
			// entry.
			set
			{
				lagerPlatzID = value == null ? 0 : value.ID;
				if (lagerPlatz == null && value != null)
					History.AddEntry(new Logging.HistoryCheckEntry("", value.FullName, WerkzeugKonstanten.LAGERPLATZ_PROPNAME));
				else if (lagerPlatz != null && value != null)
					History.AddEntry(new Logging.HistoryCheckEntry(lagerPlatz.FullName, value.FullName, WerkzeugKonstanten.LAGERPLATZ_PROPNAME));
				lagerPlatz = value;
			}
		}
		/// <summary>
		/// Created on first use and bound to the tool history table. Load disables it while it
		/// fills the fields.
		/// </summary>
		public override Logging.HistoryLogHelper History
		{
			get
			{
				if (histLogHelper == null)
					histLogHelper = new Logging.HistoryLogHelper(this, Logging.HistoryTables.Werkzeug);
				return histLogHelper;
			}
		}

		/// <summary>
		/// Reads the field directly without lazy loading, so it can return null even when wartungID
		/// is set.
		/// </summary>
		Maschinen.Wartung Meldungen.IMeldung.Wartung { get => wartung; set => wartung = value; }

		public bool Deleted { get; private set; }

		public bool Editiermodus
		{
			get { return rowLocker.Editiermodus; }
		}
		/// <summary>
		/// Always true, so Load, Save and GetSqlInaktiveRessourcen always take the branch that uses
		/// the shutdown-date column.
		/// </summary>
		public static bool HatDateStillgelegt
		{
			get
			{
				return true;
			}
		}
		public bool Stillgelegt { get; set; }

		/// <summary>
		/// The getter reads the blob once. The setter marks the picture as loaded, so Savebild
		/// writes even a null assignment.
		/// </summary>
		public byte[] ImageData
		{
			get
			{
				if (!bildGeladen)
					LoadBild();
				return imageData;
			}
			set
			{
				imageData = value;
				bildGeladen = true;
			}
		}

		public decimal Anschaffungskosten { get; set; }

		public decimal InstandhaltungKostenJahr
		{
			get
			{
				return instandhaltungKostenJahr;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(instandhaltungKostenJahr, value, WerkzeugKonstanten.INSTANDKOSTEN_PROPNAME));
				instandhaltungKostenJahr = value;
			}
		}

		public decimal Schrottwert { get; set; }

		public decimal SonstigeKostenJahr
		{
			get
			{
				return sonstigeKostenJahr;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(sonstigeKostenJahr, value, WerkzeugKonstanten.SONSTKOSTEN_FIX_PROPNAME));
				sonstigeKostenJahr = value;
			}
		}

		public decimal SonstigeKostenStundeBearbeiten
		{
			get { return sonstigeKostenStundeBearbeiten; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(SonstigeKostenStundeBearbeiten, value, WerkzeugKonstanten.SONSTKOSTEN_BEARB_PROPNAME));
				sonstigeKostenStundeBearbeiten = value;
			}
		}

		public decimal SonstigeKostenStundeRüsten
		{
			get
			{
				return sonstigeKostenStundeRüsten;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(sonstigeKostenStundeRüsten, value, WerkzeugKonstanten.SONSTKOSTEN_RUESTEN_PROPNAME));
				sonstigeKostenStundeRüsten = value;
			}
		}

		public decimal StromBearbeiten
		{
			get
			{
				return stromBearbeiten;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(stromBearbeiten, value, WerkzeugKonstanten.STROMBEARB_PROPNAME));
				stromBearbeiten = value;
			}
		}

		public decimal StromRüsten
		{
			get
			{
				return stromRüsten;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(stromRüsten, value, WerkzeugKonstanten.STROMRUESTEN_PROPNAME));
				stromRüsten = value;
			}
		}

		public decimal Wiederbeschaffungskosten { get; set; }

		public decimal Zinssatz { get; set; }

		public int Anschaffungsjahr { get; set; }

		public int NutzungsdauerBilanziell { get; set; }

		public int NutzungsdauerKalkulatorisch { get; set; }

		public override string BeschreibungHistoryRTF
		{
			get
			{
				return base.BeschreibungHistoryRTF;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(base.BeschreibungHistoryRTF, value, Konstanten.Konstanten.BEMERKHIST_PROPNAME));
				base.BeschreibungHistoryRTF = value;
			}
		}

		public override string BeschreibungRTF
		{
			get
			{
				return base.BeschreibungRTF;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(base.BeschreibungRTF, value, Konstanten.Konstanten.BEMERK_PROPNAME));
				base.BeschreibungRTF = value;
			}
		}

		public override string Bezeichnung
		{
			get { return base.Bezeichnung; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(base.Bezeichnung, value, Konstanten.Konstanten.BEZ_PROPNAME));
				base.Bezeichnung = value;
			}
		}

		public override string MatchCode
		{
			get { return base.MatchCode; }
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(base.MatchCode, value, Konstanten.Konstanten.MATCHCODE_PROPNAME));
				base.MatchCode = value;
			}
		}

		public override string Nummer
		{
			get { return base.Nummer; }
			set
			{
				History.AendereNummer(base.Nummer, value);
				base.Nummer = value;
			}
		}

		public string SerienNummer
		{
			get
			{
				return serienNummer;
			}
			set
			{
				History.AddEntry(new Logging.HistoryCheckEntry(serienNummer, value, Konstanten.Konstanten.SERIENNUMMER_PROPNAME));
				serienNummer = value;
			}
		}

		/// <summary>
		/// Replaces the tool's article link with a newly created article of type tool article. The
		/// current link is detached first, then the article gets this tool's name, validity, short
		/// text, match code and optionally its number. The article is saved and its default variant
		/// is linked to this tool. Any error rolls back and is rethrown with a translated prefix.
		/// </summary>
		public Basisartikel ArtikelErstellen(bool Nummerübernehmen)
		{
			dbConn.BeginTransaction_OBSOLETE();
			Basisartikel artikel;
			try
			{
				LöseArtikelZuordnung();
				artikel = new Basisartikel(Benutzerverwaltung.User.Current);
				Variante artikelvar = artikel.DefaultVariante;
				artikel.ArtikelTyp = ArtikelTyp.Werkzeugartikel;
				if (Nummerübernehmen)
				{
					artikelvar.Artikelnummer = Nummer;
				}
				artikelvar.Bezeichnung = Bezeichnung;
				ba = artikel;
				artikelvar.GültigAb = GültigVon;
				artikelvar.GültigBis = GültigBis;
				artikel.KurzBeschreibung[Mandant.Current.SprachID] = BeschreibungRTF;
				artikel.Matchcode = MatchCode;
				artikel.Save();
				artikel.DefaultVariante.SaveWerkzeugID(ID);
				artikel.DefaultVariante.WerkzeugID = ID;
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Anlegen eines neuen Werkzeugartikels: ") + "\r\n" + ex.Message);
			}
			dbConn.Commit_OBSOLETE();
			return artikel;
		}

		/// <summary>
		/// Looks up the variant by ID. It returns true and fills the ref number and name only when
		/// the variant is linked to a different tool. For an unknown variant, an unlinked one or
		/// one linked to this tool it returns false and leaves the refs untouched.
		/// </summary>
		public bool ArtikelSchonZugeordnet(int ArtikelID, ref string Werkzeugnummer, ref string Werkzeugbezeichnung)
		{
			string sql = @"SELECT va.WerkzeugID, rh.aNummer, rh.aBezeichnung FROM Werkzeug wz ";
			sql += "JOIN Ressourcenheader rh ON wz.RessourcenheaderID = rh.RessourcenheaderID ";
			sql += "JOIN Varianten va ON va.WerkzeugID = wz.WerkzeugID ";
			sql += @"WHERE VariantenID =" + ArtikelID.ToString();
			using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(sql))
			{
				if (rdr.Read())
				{
					if (rdr.GetInt32("WerkzeugID") != this.ID)
					{
						Werkzeugnummer = rdr.GetString("aNummer");
						Werkzeugbezeichnung = rdr.GetString("aBezeichnung");
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The parameterless constructor inserts and locks new rows first. The initializer then
		/// copies the values: private fields are assigned directly and bypass History, while
		/// properties such as Bezeichnung log. Reading RessourcenStatus here may also update the
		/// source tool's stored status. After saving, Modified and IsNew are set back to true, so
		/// discarding the copy deletes it again.
		/// </summary>
		public Werkzeug Copy(bool CreateNewBasisArtikel)
		{
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();
				Werkzeug cp = new Werkzeug
				{
					Bezeichnung = Sprachtools.Translate("Kopie von ") + Bezeichnung,
					DateStillgelegt = DateStillgelegt,
					GültigBis = GültigBis,
					GültigVon = GültigVon,
					ImageData = ImageData,
					Kostenobjekt = Kostenobjekt.Copy(Kostenobjekt),
					KST = KST,
					KTR = KTR,
					Lagerplatz = Lagerplatz,
					MatchCode = MatchCode,
					SerienNummer = SerienNummer,
					ressourcenStatus = RessourcenStatus,
					Kategorie = Kategorie,
					Version = Version,
					VorlaufBereitstellung = VorlaufBereitstellung,
					VorlaufBestellung = VorlaufBestellung,
					Werkbereich = Werkbereich,
					Fachzahl = Fachzahl,
					verwendungsart = this.Verwendungsart,
					flächenBedarfQm = FlächenBedarfQm,
					Wiederbeschaffungskosten = Wiederbeschaffungskosten,
					Zinssatz = Zinssatz,
					stromRüsten = StromRüsten,
					stromBearbeiten = StromBearbeiten,
					sonstigeKostenStundeRüsten = SonstigeKostenStundeRüsten,
					sonstigeKostenStundeBearbeiten = SonstigeKostenStundeBearbeiten,
					sonstigeKostenJahr = SonstigeKostenJahr,
					Schrottwert = Schrottwert,
					rüstenStundenProTag = RüstenStundenProTag,
					NutzungsdauerKalkulatorisch = NutzungsdauerKalkulatorisch,
					NutzungsdauerBilanziell = NutzungsdauerBilanziell,
					laufzeitTageProJahr = LaufzeitTageProJahr,
					bearbeitenStundenProTag = BearbeitenStundenProTag,
					Anschaffungskosten = Anschaffungskosten,
					updateBasisartikel = false
				};
				cp.Save();
				cp.Savebild();
				cp.Modified = true;
				cp.IsNew = true;

				DbConnection.Current.Commit_OBSOLETE();
				return cp;
			}
			catch (Exception ex)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Kopieren des Werkzeugs fehlgeschlagen! {0}", ex.Message));
			}
		}

		/// <summary>
		/// The lock is keyed on the header row, so RessourcenHeaderID must already be set.
		/// </summary>
		DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(Benutzerverwaltung.User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID);
		}

		DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker(Benutzerverwaltung.User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID);
		}

		/// <summary>
		/// Locks first, which throws if another user is editing the tool. It then deletes the tool,
		/// maintenance and header rows in one transaction. A constraint violation, meaning the tool
		/// is still referenced, rolls back and reports the tool as in use.
		/// </summary>
		public override void Delete()
		{
			QueryEditmode();

			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("Werkzeug", "WerkzeugID=" + ID.ToString());
				dbConn.DeleteRow("Wartungsdaten", "WartungID=" + wartungID.ToString());
				dbConn.DeleteRow("RessourcenHeader", "RessourcenHeaderID=" + RessourcenHeaderID.ToString());
				dbConn.Commit_OBSOLETE();
				// In-memory flags and the history are cleared only after the commit succeeds.
				Deleted = true;
				IsNew = false;
				Modified = false;
				History.Delete();
			}
			catch (ZephirConstraintException)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Das Werkzeug kann nicht gelöscht werden, da es noch verwendet wird"));
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}
		/// <summary>
		/// Remembers whether the article was already in edit mode and locks it if needed, then
		/// deletes it without updating technologies. On failure it releases the lock only if it
		/// took that lock itself.
		/// </summary>
		void DeleteBasisArtikel()
		{
			bool editmode;
			if (BasisArtikel != null)
			{
				editmode = ba.Editiermodus;
				if (!editmode)
					ba.QueryEditmode();
				try
				{
					BasisArtikel.QueryEditmode();
					ba.UpdateTechnologie = false;
					BasisArtikel.Delete();
				}
				catch (Exception)
				{
					if (!editmode)
						ba.LeaveEditmode();
					throw;
				}
			}
		}

		/// <summary>
		/// Re-reads set-up, unit and fixed costs from the detail row into the existing Kostenobjekt
		/// and returns that same instance. It throws if the detail row no longer exists.
		/// </summary>
		public override Planung.Kostenobjekt GetNeueKostenAusStamm()
		{
			if (dbConn == null)
				dbConn = DbConnection.Current;

			string sql = "select * from Ressourcendetaildatensatz where RESSOURCENDETAILID = " + DetailDatensatzID.ToString();
			using (IDataReaderEx rdr = dbConn.getResultReaderEx(sql))
			{
				if (!rdr.Read())
				{
					throw new ApplicationException(Sprachtools.Translate("Daten konnten nicht erneut abgerufen werden!"));
				}
				Kostenobjekt.KostenTS = rdr.GetDecimal("fpRuestkosten");
				Kostenobjekt.KostenTMP = rdr.GetDecimal("fpStueckkosten");
				Kostenobjekt.KostenFix = rdr.GetDecimal("fpKostenFIX");
			}

			return Kostenobjekt;
		}

		/// <summary>
		/// Reads the stored shutdown date directly and returns DateTime.MinValue when the row is
		/// missing or the column is NULL.
		/// </summary>
		public DateTime GetStillgelegtDB()
		{
			using (IDataReaderEx rdr = dbConn.getResultReaderEx("SELECT datestillgelegt FROM werkzeug WHERE werkzeugid=" + ID.ToString()))
			{
				if (rdr.Read() && !rdr.IsDBNull("datestillgelegt"))
					return rdr.GetDateTime("datestillgelegt");
			}
			return DateTime.MinValue;
		}

		public void LeaveEditmode()
		{
			rowLocker.LeaveEditmode();
		}

		/// <summary>
		/// Clears the variant's tool link in the database and in memory, then drops the cached
		/// article. Does nothing when no article is linked.
		/// </summary>
		public void LöseArtikelZuordnung()
		{
			if (BasisArtikel != null)
			{
				BasisArtikel.DefaultVariante.SaveWerkzeugID(0);
				BasisArtikel.DefaultVariante.WerkzeugID = 0;
				ResetBasisartikel();
			}
		}

		/// <summary>
		/// Fills the tool from one joined read of its tool, detail and header rows. If any of the
		/// three rows is missing the join returns nothing, and the tool is reported as not found.
		/// History is disabled during the assignments, so property setters such as Nummer and
		/// BeschreibungRTF do not log the loaded values.
		/// </summary>
		private void Load(int ID)
		{
			string sql;
			// A fresh cost object is created on every load, so references taken from an earlier
			// Kostenobjekt no longer reflect this tool.
			Kostenobjekt = new Planung.Kostenobjekt();

			sql = @"Select w.*,d.* ,h.*,h.RessourcenHeaderID as HeaderID, h.werkbereichID as werkbereichID 
			from Werkzeug w, Ressourcendetaildatensatz d,RessourcenHeader h 
			where w.WerkzeugID=" + ID.ToString() + @" and w.detailID = d.RessourcendetailID 
			and h.ressourcenHeaderID = w.RessourcenHeaderID";

			using (IDataReaderEx rdr = dbConn.getResultReaderEx(sql))
			{
				if (!rdr.Read())
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Das Werkzeug wurde nicht gefunden!"));

				History.Enabled = false;
				RessourcenHeaderID = rdr.GetInt32("HeaderID");
				bezeichnung = rdr.GetString("aBezeichnung");
				matchCode = rdr.GetString("aMatchCode");
				Nummer = rdr.GetString("aNummer");
				AngelegtAm = rdr.GetDateTime("dateAngelegtAm");
				LetzteÄnderung = rdr.GetZephirDate("dateLetzteAenderung");
				DetailDatensatzID = rdr.GetInt32("DetailID");
				lagerPlatzID = rdr.GetNullsafeInt("LagerplatzID", 0);
				BeschreibungRTF = rdr.GetString("aBemerkung");
				BeschreibungHistoryRTF = rdr.GetString("aBemerkungHistory");
				serienNummer = rdr.GetString("aSeriennummer");
				ressourcenStatus = Enumerations.RessourcenStatus.GetByID(rdr.GetInt32("eStatus"));
				Version = rdr.GetInt32("Version");
				GültigVon = rdr.GetZephirDate("dateGueltigVon");
				GültigBis = rdr.GetZephirDate("dateGueltigBis");
				kategorieID = rdr.GetNullsafeInt("UntertypID", 0);
				Fachzahl = rdr.GetInt32("FachZahl");
				verwendungsart = Verwendungsart.GetByID(rdr.GetInt16("eVerwendungsart"));
				Kostenobjekt.KostenTMP = rdr.GetDecimal("fpStueckKosten");
				Kostenobjekt.KostenFix = rdr.GetDecimal("fpKostenFIX");
				Kostenobjekt.KostenTS = rdr.GetDecimal("fpRuestkosten");
				wartungID = rdr.GetNullsafeInt("WartungID", 0);
				kstID = rdr.GetNullsafeInt("KostenstelleID", 0);
				ktrID = rdr.GetNullsafeInt("KostentraegerID", 0);
				// A NULL shutdown date becomes DateTime.MinValue, the value Save writes back as
				// NULL.
				DateStillgelegt = HatDateStillgelegt && !rdr.IsDBNull("dateStillgelegt") ? rdr.GetDateTime("dateStillgelegt") : DateTime.MinValue;
				try
				{
					// A missing work area is tolerated and leaves Werkbereich null; Save then
					// stores no work area.
					Werkbereich = Werkbereich.GetWerkbereich(rdr.GetNullsafeInt("werkbereichID", 0));
				}
				catch (ZephirRecordNotFoundException)
				{
					Werkbereich = null;
				}
				// The lead times are replaced only when a unit ID is stored; otherwise the current
				// values, such as constructor defaults, are kept.
				if (rdr.GetNullsafeInt("VORLAUFBEREITSTELLUNGZeitEID", 0) != 0)
				{
					VorlaufBereitstellung = new WertEinheit(rdr.GetDecimal("fpVorlaufBereitstellungZeit"), EinheitenTabelle.GetEinheitByID(rdr.GetNullsafeInt("VORLAUFBEREITSTELLUNGZeitEID", 0)));
				}
				if (rdr.GetNullsafeInt("VORLAUFBESTELLUNGZeitEID", 0) != 0)
				{
					VorlaufBestellung = new WertEinheit(rdr.GetDecimal("fpVorlaufBestellungZeit"), EinheitenTabelle.GetEinheitByID(rdr.GetNullsafeInt("VORLAUFBESTELLUNGZeitEID", 0)));
				}
				Stillgelegt = rdr.GetBoolean("bStillgelegt");
				int anlageID = rdr.GetNullsafeInt("AnlagegutID", 0);
				// The fixed asset is loaded only when one is linked and the asset-accounting
				// licence count is above zero; otherwise the field is left as it was.
				if (anlageID != 0 && CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.AnlagenBuchhaltungundVersicherungsverwaltung) > 0)
				{
					anlagengut = new Anlagengut(anlageID);
				}
				Anschaffungsjahr = rdr.GetInt32("Anschaffungsjahr");
				Anschaffungskosten = rdr.GetDecimal("fpAnschaffungskosten");
				Wiederbeschaffungskosten = rdr.GetDecimal("fpWiederbeschaffungskosten");
				NutzungsdauerKalkulatorisch = rdr.GetInt32("NutzungsdauerKalkulatorisch");
				NutzungsdauerBilanziell = rdr.GetInt32("NutzungsdauerBilanziell");
				Schrottwert = rdr.GetDecimal("fpSchrottwert");
				Zinssatz = rdr.GetDecimal("fpZinssatz");
				// Only the numbers of these four quantities are stored; their units are fixed IDs
				// applied on every load.
				laufzeitTageProJahr = new WertEinheit(rdr.GetDecimal("fpLaufzeitTageProJahr"), EinheitenTabelle.GetEinheitByID(14));
				rüstenStundenProTag = new WertEinheit(rdr.GetDecimal("fpRuestenStundenProTag"), EinheitenTabelle.GetEinheitByID(13));
				bearbeitenStundenProTag = new WertEinheit(rdr.GetDecimal("fpBearbeitenStundenProTag"), EinheitenTabelle.GetEinheitByID(13));
				flächenBedarfQm = new WertEinheit(rdr.GetDecimal("fpFlaechenBedarf"), EinheitenTabelle.GetEinheitByID(23));
				stromRüsten = rdr.GetDecimal("fpStromRuesten");
				stromBearbeiten = rdr.GetDecimal("fpStromBearbeiten");
				sonstigeKostenStundeRüsten = rdr.GetDecimal("fpSonstKostenStundeRuesten");
				sonstigeKostenStundeBearbeiten = rdr.GetDecimal("fpSonstKostenStundeBearbeiten");
				sonstigeKostenJahr = rdr.GetDecimal("fpSonstKostenJahr");
				instandhaltungKostenJahr = rdr.GetDecimal("fpInstandhaltungKostenJahr");

				History.Enabled = true;
			}
			// The locker is created on the first load only; a reload after QueryEditmode keeps the
			// locker that holds the lock.
			if (rowLocker == null)
				rowLocker = CreateRowVersionInfo();
		}

		/// <summary>
		/// Marks the picture as loaded even when no blob exists, so later reads do not query again.
		/// </summary>
		private void LoadBild()
		{
			byte[] bytes = dbConn.ReadBlob("Werkzeug_Bild", "blobBild", "WerkzeugID", ID);
			bildGeladen = true;
			if (bytes == null)
			{
				imageData = null;
				return;
			}
			imageData = bytes;
		}

		/// <summary>
		/// Returns true after taking the lock and reloading from the database, which discards
		/// unsaved in-memory changes. It returns false when the locker refuses without an
		/// exception. A lock held by another user becomes an ApplicationException naming that user.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if (rowLocker.QueryEditmode())
				{
					Load(ID);
					return true;
				}
				else
					return false;
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate(@"Das Werkzeug kann nicht bearbeitet werden, da es bereits von {0} bearbeitet wird.", ex.User.VollName), ex);
			}
		}

		/// <summary>
		/// For a tool that was never saved, Discard deletes all its rows. Otherwise it releases the
		/// lock, clears Modified and rejects pending history entries; in-memory values are not
		/// reloaded.
		/// </summary>
		public override void Discard()
		{
			if (IsNew)
			{
				Delete();
				return;
			}
			LeaveEditmode();
			Modified = false;
			History.Reject();
		}

		public void ResetBasisartikel()
		{
			ba = null;
		}

		public void ResetModified()
		{
			Modified = false;
		}

		/// <summary>
		/// Writes the tool, detail and header rows, then the maintenance data if loaded, the
		/// locker's change mark and the picture, all in one transaction. History is saved only
		/// after the commit. A duplicate entry is reported as a taken number, and an
		/// ApplicationException, such as the empty-number check, is rolled back and rethrown.
		/// </summary>
		public override void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				if (nummer == null || nummer == "")
					throw new ApplicationException(Sprachtools.Translate("Nummer darf nicht leer sein!"));
				ArrayList list = new ArrayList();
				list.Add(new Parameter("UnterTypID", Kategorie.ID));
				list.Add(new Parameter("aBemerkung", BeschreibungRTF));
				list.Add(new Parameter("aBemerkungHistory", BeschreibungHistoryRTF));
				list.Add(new Parameter("aSeriennummer", serienNummer));
				// Going through the getter loads the maintenance data when wartungID is nonzero.
				list.Add(new Parameter("WartungID", Wartung.ID));
				if (VorlaufBestellung != null)
				{
					list.Add(new Parameter("VORLAUFBESTELLUNGZeitEID", VorlaufBestellung.AktEinheit));
					list.Add(new Parameter("fpVorlaufBestellungZeit", DbConnection.DecimalToDBDecimal(VorlaufBestellung.Wert)));
				}
				if (VorlaufBereitstellung != null)
				{
					list.Add(new Parameter("VORLAUFBEREITSTELLUNGZeitEID", VorlaufBereitstellung.AktEinheit));
					list.Add(new Parameter("fpVorlaufBereitstellungZeit", DbConnection.DecimalToDBDecimal(VorlaufBereitstellung.Wert)));
				}
				list.Add(new Parameter("Version", Version));
				list.Add(new Parameter("LagerplatzID", DbConnection.NullsafeInt(lagerPlatzID)));
				// A shutdown date of DateTime.MinValue is stored as NULL, matching how Load reads
				// it.
				if (HatDateStillgelegt)
				{
					if (DateStillgelegt > DateTime.MinValue)
						list.Add(new Parameter("dateStillgelegt", DateStillgelegt));
					else
						list.Add(new Parameter("dateStillgelegt", null));
				}
				list.Add(new Parameter("bStillgelegt", Stillgelegt));
				list.Add(new Parameter("FachZahl", Fachzahl));
				list.Add(new Parameter("eVerwendungsart", this.Verwendungsart));
				list.Add(new Parameter("AnlagegutID", anlagengut));
				list.Add(new Parameter("fpInstandhaltungKostenJahr", instandhaltungKostenJahr));
				list.Add(new Parameter("NutzungsdauerKalkulatorisch", NutzungsdauerKalkulatorisch));
				list.Add(new Parameter("NutzungsdauerBilanziell", NutzungsdauerBilanziell));
				list.Add(new Parameter("Anschaffungsjahr", Anschaffungsjahr));
				list.Add(new Parameter("fpAnschaffungskosten", Anschaffungskosten));
				list.Add(new Parameter("fpWiederbeschaffungskosten", Wiederbeschaffungskosten));
				list.Add(new Parameter("fpSchrottwert", Schrottwert));
				list.Add(new Parameter("fpZinssatz", Zinssatz));
				list.Add(new Parameter("fpLaufzeitTageProJahr", laufzeitTageProJahr.Wert));
				list.Add(new Parameter("fpRuestenStundenProTag", rüstenStundenProTag.Wert));
				list.Add(new Parameter("fpBearbeitenStundenProTag", bearbeitenStundenProTag.Wert));
				list.Add(new Parameter("fpFlaechenBedarf", flächenBedarfQm.Wert));
				list.Add(new Parameter("fpStromRuesten", stromRüsten));
				list.Add(new Parameter("fpStromBearbeiten", stromBearbeiten));
				list.Add(new Parameter("fpSonstKostenStundeRuesten", sonstigeKostenStundeRüsten));
				list.Add(new Parameter("fpSonstKostenStundeBearbeiten", sonstigeKostenStundeBearbeiten));
				list.Add(new Parameter("fpSonstKostenJahr", sonstigeKostenJahr));
				list.Add(new Parameter("fpInstandhaltungKostenJahr", instandhaltungKostenJahr));

				// The untyped list is copied into the array form that UpdateValues takes.
				Parameter[] pars = new Parameter[list.Count];
				list.CopyTo(pars);
				dbConn.UpdateValues("Werkzeug", "WerkzeugID = " + ID.ToString(), pars);

				// The detail row holds validity, cost centre and cost unit, status and the three
				// cost values that GetNeueKostenAusStamm reads back.
				dbConn.UpdateValues("RessourcenDetailDatensatz", "RessourcenDetailID = " + DetailDatensatzID.ToString(), new Parameter("dateGueltigVon", GültigVon), new Parameter("dateGueltigBis", GültigBis), new Parameter("eStatus", ressourcenStatus), new Parameter("KostenstelleID", kst), new Parameter("KostentraegerID", ktr), new Parameter("fpKostenFix", Kostenobjekt.KostenFix), new Parameter("fpRuestkosten", Kostenobjekt.KostenTS), new Parameter("fpStueckkosten", Kostenobjekt.KostenTMP));
				dbConn.UpdateValues("RessourcenHeader", "RessourcenHeaderID = " + RessourcenHeaderID.ToString(), new Parameter("RessourcenID", ID), new Parameter("aBezeichnung", bezeichnung), new Parameter("amatchCode", matchCode), new Parameter("aNummer", Nummer), new Parameter("eStatus", ressourcenStatus),
					 new Parameter("TypID", FapTyp), new Parameter("WerkbereichID", Werkbereich?.ID));
				// Maintenance data is saved only if it was loaded or set.
				wartung?.Save();
				rowLocker.Modify();
				Savebild();
				dbConn.Commit_OBSOLETE();
				// Runs after the commit, so history entries are not stored when the transaction
				// fails.
				History.Save();
				IsNew = false;
				Modified = false;
			}
			catch (ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Das Werkzeug ist bereits vergeben.\nBitte wählen Sie eine andere Nummer aus."));
			}
			catch (ApplicationException ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Werkzeuges! {0}", ex.Message));
			}
		}
		/// <summary>
		/// Writes the blob only after the picture has been read or assigned.
		/// </summary>
		void Savebild()
		{
			if (bildGeladen)
				dbConn.WriteBlob("Werkzeug_Bild", "blobBild", "WerkzeugID", ID, imageData);
		}
		/// <summary>
		/// Locks the tool, then writes the shutdown flag and date directly to the tool row,
		/// bypassing Save and History. The lock is not released here.
		/// </summary>
		public void WerkzeugStillegen()
		{
			QueryEditmode();
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.UpdateValues("Werkzeug", "Werkzeugid = " + ID.ToString(), new Parameter("bStillgelegt", true), new Parameter("dateStillgelegt", DateStillgelegt.Datum));
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(@"Das Werkzeug konnte nicht stillgelegt werden.");
			}
		}

		/// <summary>
		/// Returns the ID of the first variant with this article number, or 0 when there is none.
		/// Null is searched as an empty string.
		/// </summary>
		public static int ArtikelSchonVorhandenID(string Artikelnummer)
		{
			try
			{
				int iID = 0;
				string sql = "SELECT VariantenID FROM Varianten WHERE aArtikelnummer = '" + DbTools.Escape(Artikelnummer ?? "") + "'";
				using (IDataReaderEx rdr = DbConnection.Current.getResultReaderEx(sql))
				{
					if (rdr.Read())
					{
						iID = rdr.GetInt32("VariantenID");
					}
				}
				return iID;
			}
			catch (ZephirRecordNotFoundException ex)
			{
				global::Daten.VerweisManager.SendException(ex);
				return 0;
			}
		}

		/// <summary>
		/// Copies the tool linked to Source and gives the copy Destination's name, validity, match
		/// code and article. It then saves the copy, releases its lock and returns its ID. Any
		/// error, including a missing source tool, is rethrown as an ApplicationException with the
		/// original message.
		/// </summary>
		public static int Copy(Variante Source, Variante Destination)
		{
			try
			{
				Werkzeug helper = new Werkzeug(Source.WerkzeugID);
				Werkzeug copyWerkzeug = helper.Copy(false);
				if (copyWerkzeug == null)
					return 0;
				copyWerkzeug.Bezeichnung = Destination.Bezeichnung;
				copyWerkzeug.GültigVon = Destination.GültigAb;
				copyWerkzeug.GültigBis = Destination.GültigBis;
				copyWerkzeug.MatchCode = Destination.BasisArtikel.Matchcode;
				copyWerkzeug.ba = Destination.BasisArtikel;
				copyWerkzeug.updateBasisartikel = false;
				copyWerkzeug.Save();
				copyWerkzeug.LeaveEditmode();
				return copyWerkzeug.ID;
			}
			catch (Exception ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Kopieren des zugehörigen Werkzeugs: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Loads the tool, locks it and deletes its rows. Delete takes the lock again itself.
		/// </summary>
		public static void DeleteWerkzeugFromBasisArtikel(int WerkzeugID)
		{
			Werkzeug werkzeug = new Werkzeug(WerkzeugID);
			werkzeug.QueryEditmode();
			werkzeug.updateBasisartikel = false;
			werkzeug.Delete();
		}

		/// <summary>
		/// Builds, but does not run, SQL listing the tool positions of one production order that
		/// are inactive. A tool counts as inactive if its shutdown flag is set with a past date, or
		/// if its header status is 2 and it has an open-ended message started before now. Each row
		/// carries the parent work step's name and number, and deleted positions are excluded.
		/// Because of UNION ALL, a tool matching both conditions appears twice.
		/// </summary>
		public static string GetSqlInaktiveRessourcen(int FertigungsauftragsID)
		{
			string sql;

			// Werkzeug ist inaktiv wenn Stilllegungsdatum überschritten ist und Stillgelegt-Flag gesetzt ist
			sql = @"SELECT rh.ressourcenheaderid, w.werkzeugid AS ressourcenid, rh.anummer, rh.abezeichnung, " +
					@"fap.apositionsnummer AS positionsnummer, rh.typid, ag.abezeichnung AS agbez, ag.aarbeitsgangnummer " +
					@"FROM fertigungsauftragsposition fap " +
					 "JOIN werkzeug w ON fap.etyp=" + FapTyp.Werkzeug.ID + " AND w.werkzeugid = fap.komponentenid " +
					@"AND " + (HatDateStillgelegt ? "w.datestillgelegt < NOW() AND w.bStillgelegt=1 " : "w.werkzeugid = 0 ") +
					"JOIN ressourcenheader rh on rh.ressourcenheaderid = w.ressourcenheaderid " +
					"JOIN fertigungsauftragsposition o ON o.positionid = fap.oberpositionid AND o.etyp=" + FapTyp.Arbeitsgang.ID + " " +
					"JOIN arbeitsgang ag ON ag.arbeitsgangid = o.komponentenid " +
					"WHERE fap.fapgeloeschtid IS NULL AND fap.auftragid=" + FertigungsauftragsID.ToString() +

					// Werkzeug ist inaktiv wenn aktive Meldung vorhanden ist
					" UNION ALL " +
					@"SELECT rh.ressourcenheaderid, w.werkzeugid AS ressourcenid, rh.anummer, rh.abezeichnung, " +
					@"fap.apositionsnummer AS positionsnummer, rh.typid, ag.abezeichnung AS agbez, ag.aarbeitsgangnummer " +
					@"FROM fertigungsauftragsposition fap " +
					 "JOIN werkzeug w ON fap.etyp=" + FapTyp.Werkzeug.ID + " AND w.werkzeugid = fap.komponentenid " +
					"JOIN ressourcenheader rh on rh.ressourcenheaderid = w.ressourcenheaderid AND rh.eStatus=2 " +
					@"JOIN Maschinenmeldung mm ON mm.ressourcenheaderid=rh.ressourcenheaderid AND mm.datetimeVon<Now() AND mm.datetimeBis IS NULL " +
					"JOIN fertigungsauftragsposition o ON o.positionid = fap.oberpositionid AND o.etyp=" + FapTyp.Arbeitsgang.ID + " " +
					"JOIN arbeitsgang ag ON ag.arbeitsgangid = o.komponentenid " +
					"WHERE fap.fapgeloeschtid IS NULL AND fap.auftragid=" + FertigungsauftragsID.ToString();

			return sql;
		}

		/// <summary>
		/// Takes name, number and match code from the article's default variant. A WerkzeugID of 0
		/// does nothing.
		/// </summary>
		public static void UpdateWerkzeugFromBasisArtikel(int WerkzeugID, Basisartikel Ba)
		{
			if (WerkzeugID == 0)
				return;
			Werkzeug werkzeug = new Werkzeug(WerkzeugID);
			werkzeug.QueryEditmode();

			//jetzt werden die Werte in das Werkzeug zugeordnet, die überschrieben werden dürfen.
			werkzeug.Bezeichnung = Ba.DefaultVariante.Bezeichnung;
			werkzeug.Nummer = Ba.DefaultVariante.Artikelnummer;
			werkzeug.MatchCode = Ba.Matchcode;
			//die Beschreibung wird hier nicht geändert
			werkzeug.updateBasisartikel = false;
			// Only the header row is written, through a direct UPDATE keyed by tool ID and tool
			// type; Save and History.Save are not called here.
			string sql = @"UPDATE ressourcenheader SET abezeichnung = '" + DbTools.Escape(werkzeug.Bezeichnung) +
				@"', anummer = '" + DbTools.Escape(werkzeug.Nummer) + @"', amatchcode = '" + DbTools.Escape(werkzeug.MatchCode) +
				@"' WHERE ressourcenid = " + werkzeug.ID.ToString() + @" AND TypID = " + FapTyp.Werkzeug.ID.ToString();
			DbConnection.Current.nonquery(sql);
			werkzeug.LeaveEditmode();
		}

		/// <summary>
		/// Returns the ID of the tool with this number. When none exists, the not-found exception
		/// is passed to VerweisManager and 0 is returned.
		/// </summary>
		public static int WerkzeugSchonVorhandenID(string Werkzeugnummer)
		{
			try
			{
				Werkzeug werkzeug = new Werkzeug(Werkzeugnummer);
				return werkzeug != null ? werkzeug.ID : 0;
			}
			catch (ZephirRecordNotFoundException ex)
			{
				global::Daten.VerweisManager.SendException(ex);
				return 0;
			}
		}
	}
}
