/*
 * Holds a personnel record that subclasses bind to their own table, PPS column and resource types
 * through the abstract members. LoadFieldsRaw reads one joined row, whose query text comes from
 * GetSelectFromJoin, and GetSaveParameter writes it back. The address, area, cost centres,
 * qualifications, categories, work history and picture are loaded on first access and cached in
 * fields. Saving runs SavePrä (the address), then the base save, then SavePost, which creates or
 * updates the linked PPS Arbeitskraft row, writes a changed picture and books the running number.
 * Deleting detaches contacts, appointments and tasks before the row is removed and deletes the
 * address afterwards, while Entlassen and Reaktivieren change the active state after asking the
 * user.
 */
using PersonalModul.PersonalEinrichtung.Personalabschluss;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using DatabaseLibrary.JSON;
using FiBuModul.Kostenstelle;
using Mgmt.EinsatzPlanung;
using Mgmt.Kalender;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BaseControls.PlantafelControl;
using PersonalModul.Arbeitszeiterfassung;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Interfaces.Personen;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using CallaTia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Änderungsverfolgung;

namespace PersonalModul
{
	/// <summary>
	/// Zusammenfassung für PersonalBase.
	/// </summary>
	public abstract class PersonalBase : LockableDatensatz, IPerson
	{
		/// <summary>
		/// Status value that UpdatePpsArbeitskraft writes into the Ressourcenheader when PPS is
		/// switched on and the header currently has the inactive status.
		/// </summary>
		private const int RessourcenStatusVerfügbar = 0;
		/// <summary>
		/// Header status that CheckPpsArbeitskraft reports as not active, and that
		/// UpdatePpsArbeitskraft replaces with the available status.
		/// </summary>
		private const int RessourcenStatusInaktiv = 3;
		/// <summary>
		/// typID filter that restricts the Ressourcenheader joins in UpdatePpsArbeitskraft to
		/// Arbeitskraft headers.
		/// </summary>
		private const int RessourcenHeaderTypArbeitskraft = 4;

		/// <summary>
		/// SavePost books this after every save when it is not null. Nothing in this class assigns
		/// it, so it stays null unless a subclass sets it.
		/// </summary>
		protected FreieLaufendeNummer laufnummer;
		/// <summary>
		/// ID der Anschriftendaten
		/// </summary>
		public int AnschriftID { get; protected set; }
		/// <summary>
		/// ID des Schichtplan-Sets
		/// </summary>
		public int SchichtplanSetID { get; protected set; }
        /// <summary>
        /// Die Anschriftendaten.
        /// </summary>
        protected Anschrift anschrift;
        /// <summary>
        /// Gibt die Anschriftendaten zurück.
        /// </summary>
        public Anschrift Anschrift
		{
			get
			{
				// Loads the address once, on the first read. An AnschriftID of 0 means no address,
				// so the getter returns null instead of loading.
				if (anschrift == null && AnschriftID != 0)
				{
					anschrift = new Anschrift(this.AnschriftID);
				}
				return anschrift;
			}
			set
			{
				this.anschrift = value;
				// Assigning null clears the cached object but keeps the old AnschriftID, so the
				// next read of the getter loads that address again.
				if (value != null)
				{
					this.AnschriftID = this.anschrift.ID;
				}
			}
		}
		/// <summary>
		/// Die Bereichnsdaten.
		/// </summary>
		protected Unternehmensstruktur.Bereich bereich;
		/// <summary>
		/// Only the Bereich setter and LoadFieldsRaw write this. GetSaveParameter and
		/// SaveWerkbereich persist it through NullsafeInt.
		/// </summary>
		protected int BereichID {
			get; private set;
		}
		/// <summary>
		/// Gibt die Bereichsdaten zurück.
		/// </summary>
		public Unternehmensstruktur.Bereich Bereich
		{
			get
			{
				// Validity is judged by DatensatzToolkit.IsValidID rather than a plain non-zero
				// test. An invalid ID leaves the area null.
				if (bereich == null && DatensatzToolkit.IsValidID(BereichID))
				{
					bereich = new Unternehmensstruktur.Bereich(BereichID);
				}
				return bereich;
			}
			set
			{
				bereich = value;
				// Clearing the area stores 0, which the save paths turn into a null-safe value.
				BereichID = value == null ? 0 : bereich.ID;
			}
		}
		/// <summary>
		/// Ausprägung PPS-Arbeitskraft ein/aus
		/// </summary>
		public bool AktiveArbeitskraftPPS { get; set; }
		/// <summary>
		/// Konstruktor
		/// </summary>
		protected PersonalBase()
		{
			// New records start active and dated today by the database clock. The month and year
			// closings come from that date, and the record gets an empty new address and a fresh
			// shift plan set.
			this.NochAktiv = true;
			this.EintrittsDatum = (ZephirDate)dbConn.GetDate();
			this.SetPeriodenabschluss(this.EintrittsDatum.Datum);
			Anschrift = new Anschrift(true);
			this.SchichtplanSetID = SchichtplanZuordnung.CreateSchichtplanSet();
			try
			{   //hier passiert die Kopie der Schichtpläne vom eingestellten Schichtmodell beim Personalanlegen
				// Copies the shift plans stored on the record with primary key 1 (the standard
				// record that Entlassen and Reaktivieren refuse to change) into the new set,
				// starting at the entry date. A failure is only reported, so the object is still
				// built with an empty set.
				SchichtplanZuordnung.CreateCopies(Convert.ToInt32(dbConn.getScalar("SELECT SchichtmodellsetID FROM " + this.TableDefinition.TableName + " WHERE " + this.TableDefinition.PrimaryColumnName + "=" + 1.ToString())), this.SchichtplanSetID, EintrittsDatum.Datum, true);
			}
			catch (Exception exep)
			{
				Daten.VerweisManager.SendException(exep, null, Sprachtools.Translate("Schichtplanung kopieren"));
			}
		}
		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="ID">ID</param>
		/// <param name="Load">Soll automatisch geladen werden?</param>
		protected PersonalBase(int ID, bool Load = true) : base(ID, Load)
		{
		}
		private List<Arbeitshistorie> arbeitshistorie;
		/// <summary>
		/// Historie der Arbeitskraft
		/// </summary>
		public List<Arbeitshistorie> Arbeitshistorie
		{
			// Loaded once per instance from PersonalTable and ID. Entlassen appends its new entry
			// to this cached list, so callers see the entry without a reload.
			get { return arbeitshistorie ?? (arbeitshistorie = PersonalModul.Arbeitshistorie.Load(PersonalTable, this.ID)); }
		}
		/// <summary>
		/// Spaltenname der Personal-ID in der Arbeitskraft-Tabelle des PPS-Systems.
		/// </summary>
		public abstract string ArbeitskraftColumnIdBezeichnung { get; }
		/// <summary>
		/// Kürzel, das der Nummer im PPS-System vorangestellt wird
		/// </summary>
		public abstract string NummerKürzel { get; }
		/// <summary>
		/// Kontaktdaten der Person
		/// </summary>
		public abstract Kontaktdaten Kontaktdaten { get; }
		/// <summary>
		/// Titel-ID
		/// </summary>
		public int TitelID
		{
			// TitelID and Titel both read and write the same titel mapping object declared further
			// down.
			get { return titel.ID; }
			set { titel.ID = value; }
		}
		/// <summary>
		/// Anrede-ID
		/// </summary>
		public int AnredeID
		{
			// AnredeID and Anrede share the anrede mapping. LoadFieldsRaw sets only the IDs of
			// title and salutation.
			get { return anrede.ID; }
			set { anrede.ID = value; }
		}
		/// <summary>
		/// Bezeichnung
		/// </summary>
		public string Anrede
		{
			get { return anrede.Name; }
			set { anrede.Name = value; }
		}
		/// <summary>
		/// Brief-Anredetext
		/// </summary>
		public string Briefanrede
		{
			// Briefanrede and Textanrede use their own mapping objects. These are built with the
			// same first two arguments as anrede but a different third one.
			get { return briefanrede.Name; }
			set { briefanrede.Name = value; }
		}
		/// <summary>
		/// Mitarbeiter-Kürzel
		/// </summary>
		public string Matchcode { get; set; }
		private string name;
		private string vorname;
		/// <summary>
		/// Mitarbeiter-Nachname
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				// Reports the old and new value to History before assigning, while the old value
				// still exists. LoadFieldsRaw also goes through this setter, so loading passes the
				// stored name to OnUpdateValue as well.
				History.OnUpdateValue(Sprachtools.Translate("Nachname"), name, value);
				name = value;
			}
		}
		/// <summary>
		/// Mitarbeiter-Vorname
		/// </summary>
		public string Vorname
		{
			get { return vorname; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Vorname"), vorname, value);
				vorname = value;
			}
		}
		/// <summary>
		/// Brief-Anrede
		/// </summary>
		public string Textanrede
		{
			get { return textanrede.Name; }
			set
			{ textanrede.Name = value; }
		}
		/// <summary>
		/// Bezeichnung
		/// </summary>
		public string Titel
		{
			get { return titel.Name; }
			set { titel.Name = value; }
		}
		/// <summary>
		/// Vollständiger Name 'Vorname Nachname'
		/// </summary>
		public string VollName
		{
			// Joins with a single space, so a missing first name gives a leading space, e.g. null
			// and "Meier" become " Meier". ToString returns this value.
			get { return Vorname + " " + Name; }
		}
		/// <summary>
		/// ID des letzten Periodenabschlusses für die Jahresstatistiken
		/// </summary>
		public int JahresabschlussID { get; protected internal set; }
		/// <summary>
		/// ID des letzten Periodenabschlusses für die Monatsstatistiken
		/// </summary>
		public int MonatsabschlussID { get; protected internal set; }
		/// <summary>
		/// Letzter Monat des letzten Abschlusses
		/// </summary>
		public DateTime? Abschlussmonat { get; protected internal set; }
		/// <summary>
		/// Letztes Jahr des letzten Abschlusses
		/// </summary>
		public int? Abschlussjahr { get; protected internal set; }
		/// <summary>
		/// Anzahl der Stunden beim Vortrag
		/// </summary>
		protected decimal stundenVortrag;
		/// <summary>
		/// LoadFieldsRaw writes the backing field directly, so only later edits through this setter
		/// reach History.
		/// </summary>
		public decimal StundenVortrag
		{
			get { return stundenVortrag; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Stundenvortrag"), stundenVortrag, value);
				stundenVortrag = value;
			}
		}
		/// <summary>
		/// Maximale Überstunden (je Monat)
		/// </summary>
		protected decimal? maxÜberstunden = null;
		/// <summary>
		/// The value may be null. LoadFieldsRaw fills the field from a nullable column without
		/// going through History.
		/// </summary>
		public decimal? MaxÜberstunden
		{
			get { return maxÜberstunden; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Max. Überstunden"), maxÜberstunden, value);
				maxÜberstunden = value;
			}
		}
		/// <summary>
		/// Maximale Minusstunden (je Monat)
		/// </summary>
		protected decimal? maxMinusstunden = null;
		/// <summary>
		/// Same pattern as MaxÜberstunden: the value is nullable, and loading writes the field
		/// directly.
		/// </summary>
		public decimal? MaxMinusstunden
		{
			get { return maxMinusstunden; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Max. Minusstunden"), maxMinusstunden, value);
				maxMinusstunden = value;
			}
		}
		/// <summary>
		/// ID des ausgewählten Austrittsgrunds
		/// </summary>
		public int AustrittsGrundID { get; set; }
		/// <summary>
		/// ID der Funktion
		/// </summary>
		public int FunktionID { get; set; }
		/// <summary>
		/// ID der Kostenstelle.
		/// </summary>
		public int KostenstelleID { get; set; }
		/// <summary>
		/// ID des Kostenträgers.
		/// </summary>
		public int KostenträgerID { get; set; }
		/// <summary>
		/// Mitarbeiternummer
		/// </summary>
		private int nummer;
		/// <summary>
		/// UpdatePpsArbeitskraft appends this number to NummerKürzel to build the PPS number.
		/// </summary>
		public int Nummer
		{
			get { return nummer; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Nummer"), nummer, value);
				nummer = value;
			}
		}
		/// <summary>
		/// ID der dazugehörigen Personenguppe
		/// </summary>
		public int PersonengruppeID { get; set; }
		/// <summary>
		/// Eintrittsdatum
		/// </summary>
		public ZephirDate EintrittsDatum { get; set; }
		/// <summary>
		/// Austrittsdatum
		/// </summary>
		public ZephirDate AustrittsDatum { get; set; }

		/// <summary>
		/// Cache behind AktKostenstelle. Changing KostenstelleID does not clear it, so a cached
		/// object wins over a newer ID until this is set to null.
		/// </summary>
		public FiBuModul.Kostenstelle.Kostenstelle aktKostenstelle { get; set; } = null;

		/// <summary>
		/// Cache behind AktKostenträger. It keeps the same rule as aktKostenstelle with respect to
		/// KostenträgerID.
		/// </summary>
		public FiBuModul.Kostenstelle.Kostenstelle aktKostenträger { get; set; } = null;

		/// <summary>
		/// Gibt die Kostenstelle zurück (wird bei Bedarf geladen)
		/// </summary>
		public FiBuModul.Kostenstelle.Kostenstelle AktKostenstelle
		{
			get
			{
				// The cached object comes first. Otherwise a non-zero ID is loaded, else the
				// result is null. GetSaveParameter saves this object rather than KostenstelleID,
				// so the stored value comes from here.
				if (aktKostenstelle != null)
				{
					return aktKostenstelle;
				}
				if (KostenstelleID != 0)
				{
					aktKostenstelle = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, KostenstelleID);
					return aktKostenstelle;
				}
				return null;
			}
			set { aktKostenstelle = value; }
		}

		/// <summary>
		/// Gibt den Kostenträger zurück (wird bei Bedarf geladen)
		/// </summary>
		public FiBuModul.Kostenstelle.Kostenstelle AktKostenträger
		{
			get
			{
				// Same order as AktKostenstelle: cache, then load by a non-zero KostenträgerID,
				// then null. GetSaveParameter passes this object for KostentraegerID.
				if (aktKostenträger != null)
				{
					return aktKostenträger;
				}
				if (KostenträgerID != 0)
				{
					aktKostenträger = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, KostenträgerID);
					return aktKostenträger;
				}
				return null;
			}
			set { aktKostenträger = value; }
		}

		private QualifikationsListe qualifikationen;
		/// <summary>
		/// Qualifikationen der Person
		/// </summary>
		public QualifikationsListe Qualifikationen
		{
			// Created once and bound to this record instance.
			get { return qualifikationen ?? (qualifikationen = new QualifikationsListe(this)); }
		}

		/// <summary>
		/// Gibt die Personalart zurück
		/// </summary>
		public abstract PersonalArt PersonalArt { get; }
		/// <summary>
		/// Gibt den TeilnehmerTyp zurück
		/// </summary>
		public abstract TeilnehmerTyp TeilnehmerTyp { get; }
		/// <summary>
		/// Gibt den RessourceTyp zurück
		/// </summary>
		public abstract RessourceTyp RessourceTyp { get; }
		/// <summary>
		/// Gibt die Personaltabelle zurück
		/// </summary>
		public abstract PersonalTable PersonalTable { get; }
		private KategorieListe kategorienListe;
		public KategorieListe KategorienListe
		{
			// Built on the first read with the ID at that moment and never rebuilt, so the list
			// keeps that ID afterwards.
			get { return kategorienListe = kategorienListe ?? new KategorieListe(this.ID, "PersonalKategorienZuordnung", this.TableDefinition.PrimaryColumnName, KategorieTyp.Personal, null, true); }
		}
		public string Abteilung { get; set; } = null;
		public string AustrittsGrund { get; set; } = null;
		public string FiBuKonto { get; set; } = null;
		/// <summary>
		/// Funktion im Auswertungstext
		/// </summary>
		private string funktion = null;
		public string Funktion
		{
			get { return funktion; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Funktion"), funktion, value);
				funktion = value;
			}
		}
		/// <summary>
		/// Personengruppe für den Auswertungstext
		/// </summary>
		private string personengruppe = null;
		public string Personengruppe
		{
			get { return personengruppe; }
			set
			{
				History.OnUpdateValue(Sprachtools.Translate("Personengruppe"), personengruppe, value);
				personengruppe = value;
			}
		}
		/// <summary>
		/// Sozialversicherungsnummer
		/// </summary>
		public string SozialversNr { get; set; } = null;
		public string SteuerID { get; set; } = null;
		public Guid? RalvenorUserGuid { get; set; } = null;
		public int? RalvenorLfdNummer { get; set; } = null;
		public bool RalvenorPerApp { get; set; } = true;
		public bool RalvenorPerAvenue { get; set; } = true;
		/// <summary>
		/// GGf. untergliederte Personalart im Fenvito-Host
		/// </summary>
		public DokArt Dokart { get; set; } = null;
		public string DokumentNR { get; set; } = null;
		/// <summary>
		/// oldImageData keeps the array last read from or written to the database. SavePost
		/// compares it with imageData to decide whether to write.
		/// </summary>
		protected byte[] imageData;//Bilddaten im PNG-Format (max. 100*100px)
		protected byte[] oldImageData;//Bilddaten im PNG-Format (max. 100*100px)
		/// <summary>
		/// Shows whether imageData has been read or assigned. Until then SavePost leaves the
		/// picture alone.
		/// </summary>
		protected bool bildGeladen = false;//Image wurde geladen
		public byte[] ImageData
		{//Bilddaten im PNG-Format (max. 100*100px)
			get
			{
				if (!bildGeladen)
				{
					// Reads the picture blob by primary key on the first access and remembers the
					// same array in oldImageData, so a later save writes nothing unless a new
					// array is assigned.
					imageData = dbConn.ReadBlob("pers_bild", "blobPassbild", this.TableDefinition.PrimaryColumnName, ID);
					oldImageData = imageData;
					bildGeladen = true;
				}
				return imageData;
			}
			set
			{
				// Setting the picture before it was ever read marks it loaded without reading the
				// old blob. oldImageData stays null, so SavePost writes any non-null value.
				imageData = value;
				bildGeladen = true;
			}
		}
		/// <summary>
		/// Zusatzinformationen frei
		/// </summary>
		protected string text;
		public bool IsNew { get; protected set; }
		/// <summary>
		/// True when the entry date is missing or not after the database date, and the exit date is
		/// missing or after it. An exit date equal to the database date therefore counts as not
		/// active.
		/// </summary>
		public bool AktivLautDatum => (this.EintrittsDatum == null || this.EintrittsDatum.Datum <= dbConn.GetDate()) && (this.AustrittsDatum == null || this.AustrittsDatum.Datum > dbConn.GetDate());
		/// <summary>
		/// Darf die Person noch aktiv sein?
		/// </summary>
		public bool NochAktiv { get; set; }
		/// <summary>
		/// Anredenübersetzung (Spezielle Storage-Tabelle)
		/// </summary>
		protected TabellenZuordnung titel = new("titel", "TitelID", "aTitel");
		/// <summary>
		/// anrede uses the ZJson variant of the mapping, unlike the other three.
		/// </summary>
		protected ZJsonTabellenZuordnung anrede = new("anrede", "AnredeID", "aAnrede");
		protected TabellenZuordnung briefanrede = new("anrede", "AnredeID", "aBriefAnrede");
		protected TabellenZuordnung textanrede = new("anrede", "AnredeID", "aTextAnrede");
		public string Web { get; set; } = null;
		public string Email { get; set; } = null;
		public string Fax { get; set; } = null;
		public string FaxVorw { get; set; } = null;
		public string Handy { get; set; } = null;
		public string HandyVorw { get; set; } = null;
		public string Pager { get; set; } = null;
		public string PagerVorw { get; set; } = null;
		public string PrivEmail { get; set; } = null;
		public string PrivFax { get; set; } = null;
		public string PrivFaxVorw { get; set; } = null;
		public string PrivHandy { get; set; } = null;
		public string PrivHandyVorw { get; set; } = null;
		public string PrivPager { get; set; } = null;
		public string PrivPagerVorw { get; set; } = null;
		public string PrivTel { get; set; } = null;
		public string PrivVorw { get; set; } = null;
		public string Tel { get; set; } = null;
		public string Vorw { get; set; } = null;


		/// <summary>
		/// Datensatz löschen
		/// </summary>
		public override void Discard()
		{
			// A record that is still marked new is deleted outright; otherwise the base class
			// discards the changes. This class only ever clears IsNew, in SavePost.
			if (this.IsNew)
			{
				this.Delete();
			}
			else
			{
				base.Discard();
			}
		}
		/// <summary>
		/// Datensatzfelder laden.
		/// </summary>
		/// <param name="rd">zu verarbeitender DataReader</param>
		protected override void LoadFieldsRaw(IDataReaderEx rd)
		{
			int eOptionen = rd.GetInt32("eOptionen");
			// Determined from the PPS tables rather than from a column of this row. The flag is
			// true only when an Arbeitskraft row exists for this ID and its header status is not
			// inactive.
			AktiveArbeitskraftPPS = CheckPpsArbeitskraft(out int _, out int _, out bool IsAktiv);
			AktiveArbeitskraftPPS &= IsAktiv;
			this.DokumentNR = rd.GetString("DokNr");
			this.Dokart = DokArt.GetByID(rd.GetInt32("eDokArt"));
			this.stundenVortrag = rd.GetDecimal("fpStundenvortrag");
			this.maxÜberstunden = rd.GetNullableDecimal("fpMaxUeberstunden");
			this.maxMinusstunden = rd.GetNullableDecimal("fpMaxMinusstunden");
			this.SchichtplanSetID = rd.GetNullsafeInt("SchichtModellSetID");
			// A null column and unparsable text both give null.
			this.RalvenorUserGuid = rd.IsDBNull("RalvenorUserGuid") ? null : Guid.TryParse(rd.GetString("RalvenorUserGuid"), out Guid tempGuid) ? tempGuid : null;
			this.RalvenorLfdNummer = rd.GetNullableInt("RalvenorLfdNummer");
			// Bit 1 of eOptionen is RalvenorPerApp and bit 2 is RalvenorPerAvenue. GetSaveParameter packs
			// the two flags back the same way.
			this.RalvenorPerApp = Util.HasFlag(eOptionen, 1);
			this.RalvenorPerAvenue = Util.HasFlag(eOptionen, 2);
			// From here on, setters with History are fed through their properties, while the hour
			// fields above were written to their backing fields.
			this.Nummer = rd.GetInt32("Nummer");
			this.Name = rd.GetString("aName");
			this.Vorname = rd.GetString("aVName");
			this.Matchcode = rd.GetString("Matchcode");
			this.TitelID = rd.GetInt32("TitelID");
			this.AnredeID = rd.GetInt32("AnredeID");
			this.Vorw = rd.GetString("aVorw");
			this.Tel = rd.GetString("aTel");
			this.FaxVorw = rd.GetString("aFaxVorw");
			this.Fax = rd.GetString("aFax");
			this.HandyVorw = rd.GetString("aHandyVorw");
			this.Handy = rd.GetString("aHandy");
			this.PagerVorw = rd.GetString("aPagerVorw");
			this.Pager = rd.GetString("aPager");
			this.Email = rd.GetString("aEmail");
			this.PrivVorw = rd.GetString("aPrivTelVorw");
			this.PrivTel = rd.GetString("aPrivTel");
			this.PrivFaxVorw = rd.GetString("aPrivFaxVorw");
			this.PrivFax = rd.GetString("aPrivFax");
			this.PrivHandyVorw = rd.GetString("aPrivHandyVorw");
			this.PrivHandy = rd.GetString("aPrivHandy");
			this.PrivPagerVorw = rd.GetString("aPrivPagerVorw");
			this.PrivPager = rd.GetString("aPrivPager");
			this.PrivEmail = rd.GetString("aPrivEmail");
			this.Web = rd.GetString("aWeb");
			// Missing IDs are read null-safe here, unlike Nummer, TitelID and AnredeID above.
			this.KostenstelleID = rd.GetNullsafeInt("KostenstelleID");
			this.KostenträgerID = rd.GetNullsafeInt("KostentraegerID");
			this.SozialversNr = rd.GetString("sozialvers_nr");
			this.SteuerID = rd.GetNullsafeString("SteuerID");
			this.EintrittsDatum = rd.GetZephirDate("dateEintritt");
			this.AustrittsDatum = rd.GetZephirDate("dateAustritt");
			this.AnschriftID = rd.GetNullsafeInt("AnschriftID");
			this.BereichID = rd.GetNullsafeInt("BereichID");
			this.AustrittsGrundID = rd.GetNullsafeInt("AusGrundId");
			// The joined text columns hold ZJson content, which is resolved to the current user's
			// language.
			this.AustrittsGrund = new ZJson(this.user.IsoCode, rd.GetNullsafeString("aAustrittsgrund")).GetString();
			this.FunktionID = rd.GetNullsafeInt("FunkID");
			this.Funktion = new ZJson(this.user.IsoCode, rd.GetNullsafeString("aFunktion")).GetString();
			this.PersonengruppeID = rd.GetNullsafeInt("PersGrupID");
			this.Personengruppe = new ZJson(this.user.IsoCode, rd.GetNullsafeString("aPersGrup")).GetString();
			// Only the department name is kept. GetSaveParameter maps it back to AbtID.
			this.Abteilung = rd.GetNullsafeString("aAbtName");
			this.JahresabschlussID = rd.GetInt32("PJahresabschlussID");
			this.MonatsabschlussID = rd.GetInt32("PMonatsabschlussID");
			// A year of 0 maps to null, and so does an unlinked closing, since the LEFT JOINs in
			// GetSelectFromJoin leave its columns empty. Otherwise the month becomes day 1 of
			// pm_eMonat in pm_jahr, e.g. month 4 gives the first of April of that year.
			this.Abschlussjahr = rd.GetInt32("pj_jahr") != 0 ? rd.GetInt32("pj_jahr") : null;
			this.Abschlussmonat = rd.GetInt32("pm_jahr") != 0 ? new DateTime(rd.GetInt32("pm_jahr"), rd.GetInt32("pm_eMonat"), 1) : null;
		}
		/// <summary>
		/// String-Repräsentation
		/// </summary>
		/// <returns>Name</returns>
		public override string ToString()
		{
			// Returns VollName, so a record without a first name prints with a leading space.
			return this.VollName;
		}
		/// <summary>
		/// Pre-Delete
		/// </summary>
		protected override void DeletePrä()
		{
			try
			{
				// The PPS Arbeitskraft is removed first through an implementation loaded at
				// runtime. Any failure aborts the delete with a translated message wrapping the
				// cause, before the shift plan set or the links are touched.
				if (CheckPpsArbeitskraft(out int ArbeitskraftID, out int RessourcenHeaderID, out bool _))
				{
					IPersonalArbeitskraft PersArbeitskraft = (IPersonalArbeitskraft)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Ressourcen.Mitarbeiter.Arbeitskraft");
					PersArbeitskraft.DeletePpsArbeitskraft(ArbeitskraftID);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(Sprachtools.Translate("Die Arbeitskraft kann nicht gelöscht werden. {0}", ex.Message), ex);
			}

			// The shift plan set belongs to this record alone, so it is deleted with it.
			SchichtplanZuordnung.DeleteSchichtplanSet(this.SchichtplanSetID);

			// Contacts and appointments of this participant are kept but detached. Their type
			// becomes Kein and TeilnehmerID the null-safe form of 0.
			DbConnection.Current.UpdateValues("Kontakte", " eTeilnehmerTyp = " + this.TeilnehmerTyp.ID.ToString() + " and TeilnehmerID=" + this.ID.ToString(), new Parameter("eTeilnehmerTyp", TeilnehmerTyp.Kein), new Parameter("TeilnehmerID", DbConnection.NullsafeInt(0)));
			DbConnection.Current.UpdateValues("Termine", " eTeilnehmerTyp = " + this.TeilnehmerTyp.ID.ToString() + " and TeilnehmerID=" + this.ID.ToString(), new Parameter("eTeilnehmerTyp", TeilnehmerTyp.Kein), new Parameter("TeilnehmerID", DbConnection.NullsafeInt(0)));

			// Both task columns are compared with this ID whatever the subclass, so tasks lose a
			// matching employee or external-staff assignee.
			dbConn.nonquery("UPDATE Aufgaben SET BearbeiterID=NULL WHERE BearbeiterID=" + this.ID.ToString());
			dbConn.nonquery("UPDATE Aufgaben SET BearbeiterFremdpersonalID=NULL WHERE BearbeiterFremdpersonalID=" + this.ID.ToString());
		}
		/// <summary>
		/// Post-Delete
		/// </summary>
		protected override void DeletePost()
		{
			// Runs after the base delete. The address is deleted only when one is cached or can be
			// loaded through AnschriftID.
			this.Anschrift?.Delete();
		}

		/// <summary>
		/// Interne Verarbeitung vor dem Speichern.
		/// </summary>
		/// <param name="OnlyIfModified"></param>
		protected override void SavePrä(bool OnlyIfModified)
		{
			// The address is saved before the base save writes this row.
			this.Anschrift?.Save();
		}

		/// <summary>
		/// Interne Verarbeitung nach dem Speichern.
		/// </summary>
		/// <param name="OnlyIfModified"></param>
		protected override void SavePost(bool OnlyIfModified)
		{
			// Acts only while PPS is switched on. It updates an existing Arbeitskraft row or
			// creates one. Switching PPS off leaves an existing row untouched here, and an
			// inactive row counts as existing.
			if (this.AktiveArbeitskraftPPS)
			{
				if (CheckPpsArbeitskraft(out _, out _, out _))
				{
					this.UpdatePpsArbeitskraft();
				}
				else
				{
					IPersonalArbeitskraft PersArbeitskraft = (IPersonalArbeitskraft)ObjectSupport.ObjectLoader(Dlls.Daten_Pps, "PPS.Ressourcen.Mitarbeiter.Arbeitskraft");
					PersArbeitskraft.CreatePpsArbeitskraft(this.ID, this.PersonalTable);
				}
			}
			if (bildGeladen)
			{
				// Compares array references, so a new array is written but changes made in place
				// to the same array are not.
				if (oldImageData != imageData)
				{
					oldImageData = imageData;
					dbConn.WriteBlob("pers_bild", "blobPassbild", this.TableDefinition.PrimaryColumnName, ID, imageData);
				}
			}
			// The running number is booked only after the row was saved. The record then stops
			// counting as new for Discard.
			laufnummer?.Save();//Laufnummer umbuchen
			this.IsNew = false;
		}
		/// <summary>
		/// Datenbankparameter beim Speichern.
		/// </summary>
		/// <returns>Parameter</returns>
		protected override Parameter[] GetSaveParameter()
		{
			// Turns the department name into its ID through a lookup map.
			int AbtID = new DataTableMap("Abteilung", "AbtID", "aAbtname").GetID(Abteilung);
			// Column names here must match the ones LoadFieldsRaw reads. Dokart has to be set
			// before saving, because its ID is read without a null check.
			return new Parameter[] {
				new Parameter("AnschriftID", this.AnschriftID),
				new Parameter("SchichtModellSetID", this.SchichtplanSetID),
				new Parameter("KostenstelleID", AktKostenstelle),
				new Parameter("KostentraegerID", AktKostenträger),
				new Parameter("SteuerID", DbConnection.NullsafeString(this.SteuerID)),
				new Parameter("sozialvers_nr",this.SozialversNr??""),
				new Parameter("dateEintritt", this.EintrittsDatum),
				new Parameter("dateAustritt",this.AustrittsDatum),
				new Parameter("aVName", this.Vorname??""),
				new Parameter("aName", this.Name??""),
				new Parameter("Matchcode", this.Matchcode??""),
				new Parameter("Nummer", this.Nummer),
				new Parameter("AusGrundId", this.AustrittsGrundID),
				new Parameter("AnredeID", this.AnredeID),
				new Parameter("TitelID", this.TitelID),
				new Parameter("AbtID", AbtID),
				new Parameter("FunkID", this.FunktionID),
				new Parameter("PersGrupID", this.PersonengruppeID),
				new Parameter("aVorw", this.Vorw??""),
				new Parameter("aTel", this.Tel??""),
				new Parameter("aFaxVorw", this.FaxVorw??""),
				new Parameter("aFax", this.Fax??""),
				new Parameter("aHandyVorw", this.HandyVorw??""),
				new Parameter("aHandy", this.Handy??""),
				new Parameter("aPagerVorw", this.PagerVorw??""),
				new Parameter("aPager", this.Pager??""),
				new Parameter("aEmail", this.Email??""),
				new Parameter("aWeb", this.Web??""),
				new Parameter("aPrivTelVorw", this.PrivVorw??""),
				new Parameter("aPrivTel", this.PrivTel??""),
				new Parameter("aPrivFaxVorw", this.PrivFaxVorw??""),
				new Parameter("aPrivFax", this.PrivFax??""),
				new Parameter("aPrivHandyVorw", this.PrivHandyVorw??""),
				new Parameter("aPrivHandy", this.PrivHandy??""),
				new Parameter("aPrivPagerVorw", this.PrivPagerVorw??""),
				new Parameter("aPrivPager", this.PrivPager??""),
				new Parameter("aPrivEmail", this.PrivEmail??""),
				new Parameter("bPPS", this.AktiveArbeitskraftPPS),
				new Parameter("eDokArt", this.Dokart.ID),
				new Parameter("DokNr", this.DokumentNR),
				new Parameter("BereichID", DbConnection.NullsafeInt(this.BereichID)),
				new Parameter("aText", this.text??""),
				new Parameter("PMonatsabschlussID", this.MonatsabschlussID),
				new Parameter("pJahresabschlussID", this.JahresabschlussID),
				new Parameter("fpStundenvortrag",this.stundenVortrag),
				new Parameter("fpMaxUeberstunden",this.maxÜberstunden),
				new Parameter("fpMaxMinusstunden",this.maxMinusstunden),
				new Parameter("RalvenorUserGuid",RalvenorUserGuid?.ToString()),
				new Parameter("RalvenorLfdNummer",RalvenorLfdNummer),
				new Parameter("eOptionen",(this.RalvenorPerApp?1:0)|(this.RalvenorPerAvenue?2:0))
			};
		}
		/// <summary>
		/// Mitarbeiter entlassen
		/// </summary>
		/// <returns>Erfolg</returns>
		public virtual bool Entlassen()
		{
			// Mit Standard-Datensatz soll nichts gemacht werden
			if (ID == 1)
			{
				// The record with primary key 1 is the standard record that the constructor and
				// CopyKategorienListe copy from, so it may not be dismissed.
				throw new ApplicationException(Sprachtools.Translate("Der Standard-Datensatz kann an dieser Stelle nicht geändert werden."));
			}

			// Both dates are checked against the database date. A missing exit date then means
			// dismissal as of that database date, while a missing entry date is rejected.
			if (this.EintrittsDatum > dbConn.GetDate())
			{
				throw new Exception(Sprachtools.Translate("Das Eintrittsdatum darf beim Entlassen nicht in der Zukunft liegen."));
			}

			if (this.AustrittsDatum > dbConn.GetDate())
			{
				throw new Exception(Sprachtools.Translate("Das Austrittsdatum darf beim Entlassen nicht in der Zukunft liegen."));
			}
			DateTime eintrittsDatum = this.EintrittsDatum?.Datum ?? throw new Exception(Sprachtools.Translate("Bitte geben Sie das Eintrittsdatum an."));
			DateTime austrittsDatum = this.AustrittsDatum?.Datum ?? dbConn.GetDate();

			// An exit on the entry day itself is allowed; only an earlier exit is rejected.
			if (austrittsDatum < eintrittsDatum)
			{
				throw new Exception(Sprachtools.Translate("Das Austrittsdatum muss nach dem Eintrittsdatum liegen."));
			}
			// Applicants are asked about deactivation, everyone else about dismissal. Anything but
			// Yes ends the call without changes.
			if (VerweisManager.SendMessage(this.PersonalArt == PersonalArt.Bewerber ? Sprachtools.Translate("Möchten Sie den Bewerber '{0}' zum {1} deaktivieren?", this.VollName, austrittsDatum.ToString("dd.MM.yyyy")) : Sprachtools.Translate("Möchten Sie '{0}' zum {1} entlassen?", this.VollName, austrittsDatum.ToString("dd.MM.yyyy")), null, MessageType.Question, MessageOptions.NoYes) != MessageOption.Yes) return false;

			/*--------------------------------------------------------------------------------
			 * Zusatzprüfungen
			 *--------------------------------------------------------------------------------*/
			IList AusleihenArray = dbConn.getSingleColumn("select AusleiheID from Ausleihe where " + this.TableDefinition.PrimaryColumnName + "=" + this.ID + " and fpRestmenge>0");
			// Open loans are those with a remaining quantity above 0. The user may still continue.
			if (AusleihenArray.Count > 0)
			{
				if (VerweisManager.SendMessage(Sprachtools.Translate("Es sind noch {0} Ausleihen offen. Fortfahren?", AusleihenArray.Count), null, MessageType.Question, MessageOptions.NoYes) == MessageOption.No)
				{
					return false;
				}
			}
			bool resetUserAccounts = false;
			// Extra checks for Mitarbeiter only: today's planned status of leave, sick note or
			// absence, remaining vacation days, and vacation already taken in advance (Item3). The
			// user can stop at each warning.
			if (this is Mitarbeiter)
			{
				var einsatzHeute = GetEinsatzplanungHeute();
				if (einsatzHeute.Soll.Status == SollStatus.Urlaub || einsatzHeute.Soll.Status == SollStatus.Krankmeldung || einsatzHeute.Soll.Status == SollStatus.FehlzeitEntschuldigt || einsatzHeute.Soll.Status == SollStatus.FehlzeitStundenabbau)
				{
					if (VerweisManager.SendMessage(Sprachtools.Translate("{0} hat derzeit den SOLL-Status '{1}'. Fortfahren?", PersonalArt.BezeichnungMitArtikel, einsatzHeute.Soll.Status), null, MessageType.Question, MessageOptions.NoYes) == MessageOption.No)
					{
						return false;
					}
				}
				Urlaubskonto url = new((Mitarbeiter)this);

				if (url.Rest > 0)
				{
					if (VerweisManager.SendMessage(Sprachtools.Translate("{0} hat noch {1} Urlaubstage zur Verfügung. Fortfahren?", this.PersonalArt.BezeichnungMitArtikel, url.Rest), null, MessageType.Question, MessageOptions.NoYes) == MessageOption.No)
					{
						return false;
					}
				}
				if (url.BeanspruchteTage.Item3 > 0)
				{
					if (VerweisManager.SendMessage(Sprachtools.Translate("{0} hat bereits {1} Tage Urlaubsvorschuss erhalten. Fortfahren?", this.PersonalArt.BezeichnungMitArtikel, url.BeanspruchteTage.Item3), null, MessageType.Question, MessageOptions.NoYes) == MessageOption.No)
					{
						return false;
					}
				}
			}
			// Counts user accounts tied to this ID whose type matches Mitarbeiter, or Leiharbeiter
			// for any other subclass.
			int UserCount = Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(*) FROM user"
				+ string.Format(" WHERE PersID = {0}", ID)
				+ string.Format(" AND eTyp = {0}", (this is Mitarbeiter) ? Benutzertyp.Mitarbeiter.ID : Benutzertyp.Leiharbeiter.ID)));
			if (UserCount > 0)
			{
				// Yes locks the accounts, No continues without locking them, and Cancel ends the
				// call.
				MessageOption option = VerweisManager.SendMessage(UserCount == 1 ? Sprachtools.Translate("{0} ist einem Benutzer zugeordnet. Soll der Benutzer gesperrt werden?", this.PersonalArt.BezeichnungMitArtikel) : Sprachtools.Translate("{0} ist {1} Benutzern zugeordnet. Sollen die Benutzer gesperrt werden?", this.PersonalArt.BezeichnungMitArtikel, UserCount), null, MessageType.Question, MessageOptions.CancelYesNo);
				if (option == MessageOption.Yes) resetUserAccounts = true;
				else if (option == MessageOption.Cancel) return false;
			}

			// All writes share one transaction. Any exception rolls them back and is rethrown to
			// the caller.
			using (Transaction t = Transaction.Wrap(this.dbConn))
			{
				try
				{
					if (resetUserAccounts)
					{//gefundene Benutzer sperren
						this.dbConn.UpdateValues("user", string.Format("PersID = {0} AND eTyp = {1}", this.ID, (this is Mitarbeiter) ? Benutzertyp.Mitarbeiter.ID : Benutzertyp.Leiharbeiter.ID), new Parameter("bGesperrt", true));
					}
					// Clears the workstation of every assignment in the set, then closes
					// open-ended ones at the local clock time, not the database date.
					this.dbConn.UpdateValues("schichtplanZuordnung", string.Format("SchichtplanSetID = {0}", this.SchichtplanSetID), new Parameter("ArbeitsplatzID", null));
					this.dbConn.UpdateValues("schichtplanZuordnung", string.Format("SchichtplanSetID = {0} AND dateGueltigBis IS NULL", this.SchichtplanSetID), new Parameter("dateGueltigBis", DateTime.Now));

					// Writes the checked local dates back, which fills a missing exit date before
					// Save runs.
					NochAktiv = false;
					EintrittsDatum = (ZephirDate)eintrittsDatum;
					AustrittsDatum = (ZephirDate)austrittsDatum;
					Save();
					// A history entry for the finished employment is saved and appended to the
					// cached list.
					Arbeitshistorie ah = new Arbeitshistorie(ID, this.PersonalArt, eintrittsDatum, austrittsDatum);
					ah.Save();
					this.Arbeitshistorie.Add(ah);

					// Hides the PPS row on the planning board. An error here is only reported, so
					// it neither rolls back nor fails the dismissal.
					if (CheckPpsArbeitskraft(out int _, out int RessourcenheaderID, out bool _))
					{
						try
						{
							var einstellungen = new PlantafelElementEinstellungen(PlantafelDimension.FlsRessourceBeauftragt, RessourcenheaderID.ToString());
							einstellungen.SetModified();
							einstellungen.ZeileIsAusgeblendet = true;
							einstellungen.Save();
						}
						catch (Exception ex)
						{
							VerweisManager.SendException(ex);
						}
					}
					return true;
				}
				catch
				{
					t.Rollback();
					throw;
				}
			}
		}
		/// <summary>
		/// Kontakt reaktivieren
		/// </summary>
		/// <returns>Erfolg</returns>
		public virtual bool Reaktivieren()
		{
			// Mit Standard-Datensatz soll nichts gemacht werden
			if (ID == 1)
			{
				// Same guard for the standard record as in Entlassen.
				throw new ApplicationException(Sprachtools.Translate("Der Standard-Datensatz kann an dieser Stelle nicht geändert werden."));
			}
			if (VerweisManager.SendMessage(Sprachtools.Translate("Möchten Sie '{0}' reaktivieren?", this.VollName), null, MessageType.Question, MessageOptions.NoYes) != MessageOption.Yes) return false;
			// Starts a new period from the database date and clears the exit date and reason. No
			// further checks or explicit transaction are used, and any PPS update happens through
			// SavePost.
			NochAktiv = true;
			EintrittsDatum = (ZephirDate)dbConn.GetDate();
			AustrittsDatum = null;
			AustrittsGrund = "";
			AustrittsGrundID = 0;
			Save();
			return true;
		}

		public EinsatzplanungTag GetEinsatzplanungHeute(EinsatzplanungRessource Cache = null)
		{
			// Today's planning day for this resource type and ID. The optional Cache is passed
			// through unchanged.
			return EinsatzplanungTag.Get(this.RessourceTyp, this.ID, DbConnection.Current.GetDate(), Cache);
		}

		public int GetAnzahlKontakte()
		{
			// Counts every contact linked to this participant type and ID.
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kontakte WHERE eTeilnehmerTyp=" + this.TeilnehmerTyp.ID.ToString() + " AND TeilnehmerID=" + this.ID));
		}

		public int GetAnzahlTermine()
		{//nicht erledigte Termine existieren und haben ein Datum
			// Only appointments that have a date, are not done and are not deleted are counted.
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM termine WHERE dateDatum IS NOT NULL and bErledigt=0 AND bDeleted =0 AND eTeilnehmerTyp=" + this.TeilnehmerTyp.ID + " AND TeilnehmerID=" + this.ID));
		}

		public int GetAnzahlAusleihen()
		{
			// The same open-loan condition that Entlassen warns about, returned as a count.
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM ausleihe WHERE " + this.TableDefinition.PrimaryColumnName + "=" + this.ID + " AND fpRestmenge>0"));
		}

		public void SetPeriodenabschluss(DateTime Datum)
		{

			// Month closing for the month before Datum, or the last loaded one when none matches.
			// For a date in January of year Y it looks for December of Y-1.
			List<Monatsabschluss> mas = Monatsabschluss.Load(1, 9999);
			var ma = mas.Where(w => w.Jahr == Datum.AddMonths(-1).Year && w.Monat.ID == Datum.AddMonths(-1).Month).FirstOrDefault() ?? mas.LastOrDefault();
			// With no closings at all, the IDs and dates keep their previous values.
			if (ma != null)
			{
				MonatsabschlussID = ma.ID;
				Abschlussmonat = new DateTime(ma.Jahr, ma.Monat.ID, 1);
			}

			List<Jahresabschluss> jas = Jahresabschluss.Load(1, 9999);
			// Year closing for the year before Datum, with the same fallback to the last loaded
			// entry.
			var ja = jas.Where(w => w.Jahr == Datum.Year - 1).FirstOrDefault() ?? jas.LastOrDefault();
			if (ja != null)
			{
				JahresabschlussID = ja.ID;
				Abschlussjahr = ja.Jahr;
			}
		}

		protected void CopyKategorienListe()
		{
			using Transaction t = Transaction.Wrap(this.dbConn);
			try
			{
				// Copies the category links of the record with primary key 1 to this ID.
				IList BelegIDs = dbConn.getSingleColumn("SELECT KategorienID FROM personalkategorienzuordnung WHERE " + this.TableDefinition.PrimaryColumnName + "=" + 1);
				// Each value is cast to string and parsed, so the column must come back as text.
				foreach (string s in BelegIDs)
				{
					dbConn.InsertValues_ID("PersonalKategorienZuordnung", new Parameter("KategorienID", int.Parse(s)), new Parameter(this.TableDefinition.PrimaryColumnName, ID));
				}
			}
			catch (Exception exep)
			{
				// A failure rolls back all inserts and is reported instead of thrown.
				t.Rollback();
				Daten.VerweisManager.SendException(exep, null, Sprachtools.Translate("Kategorien kopieren"));
			}
		}

		/// <summary>
		/// Speichert den aktuellen Werkbereich beim direkten Zuweisen
		/// </summary>
		public void SaveWerkbereich()
		{
			// Only saved records (ID > 0) are written. Just BereichID is updated, without a full
			// Save and its side effects.
			if (this.ID > 0)
			{
				this.dbConn.UpdateValues(this.TableDefinition.TableName, this.TableDefinition.PrimaryColumnName + "=" + this.ID.ToString(), new Parameter("BereichID", DbConnection.NullsafeInt(this.BereichID)));
			}
		}

		protected bool CheckPpsArbeitskraft(out int ArbeitskraftID, out int RessourcenHeaderID, out bool IsAktiv)
		{
			using DataReaderEx rd = this.dbConn.getResultReaderEx(" SELECT a.ArbeitskraftID, a.RessourcenHeaderID, h.eStatus FROM arbeitskraft a JOIN ressourcenheader h on h.RessourcenheaderID = a.RessourcenheaderID WHERE " + this.ArbeitskraftColumnIdBezeichnung + "=" + this.ID.ToString());
			if (rd.Read())
			{
				ArbeitskraftID = rd.GetInt32("ArbeitskraftID");
				RessourcenHeaderID = rd.GetInt32("RessourcenHeaderID");
				// Any status other than the inactive value counts as active.
				IsAktiv = (rd.GetInt32("eStatus") != RessourcenStatusInaktiv);
				return true;
			}
			// With no matching row, all outputs are zero or false and the method returns false.
			ArbeitskraftID = 0;
			RessourcenHeaderID = 0;
			IsAktiv = false;
			return false;
		}

		protected void UpdatePpsArbeitskraft()
		{
			try
			{
				bool ÜbernehmeWerkbereich = false;
				// Offers to take over the area's Werkbereich only when exactly one Arbeitskraft
				// header exists for this record and its Werkbereich differs.
				if (this.Bereich != null && this.Bereich.Werkbereich != null)
				{
					var data = DbConnection.Current.getSingleColumn_Raw("SELECT rh.WerkbereichID FROM ressourcenheader rh JOIN arbeitskraft ak ON ak.ressourcenHeaderID=rh.ressourcenHeaderID JOIN " + this.TableDefinition.TableName + " pers ON pers." + this.TableDefinition.PrimaryColumnName + "=ak." + this.ArbeitskraftColumnIdBezeichnung + " WHERE pers." + this.TableDefinition.PrimaryColumnName + "=" + this.ID.ToString() + " AND rh.typID=" + RessourcenHeaderTypArbeitskraft + " ");
					if (data != null && data.Count == 1 && (int)data[0] != this.Bereich.Werkbereich.ID)
					{
						if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Soll der Werkbereich für den Arbeitsplatz übernommen werden?"), Sprachtools.S_Hinweis, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.Yes) ÜbernehmeWerkbereich = true;
					}
				}

				string SQL = "";
				// The three positional placeholders are bound in the order aNummer, aBezeichnung,
				// aMatchCode, so the SET clauses must keep that order.
				SQL += "UPDATE ressourcenheader rh, arbeitskraft ak, " + this.TableDefinition.TableName + " pers SET ";
				SQL += "rh.aNummer=?, ";
				SQL += "rh.aBezeichnung=?, ";
				SQL += "rh.aMatchCode=? ";
				if (this.AktiveArbeitskraftPPS)
				{
					SQL += $", rh.eStatus = CASE WHEN eStatus = {RessourcenStatusInaktiv} THEN {RessourcenStatusVerfügbar} ELSE eStatus END ";//wenn Status inaktiv ist, den Status auf verfügbar setzen (im PPS Helper wird der Status auf inaktiv gesetzt, wenn das AustrittsDatum in der Vergangenheit liegt)
				}
				if (ÜbernehmeWerkbereich)
				{
					SQL += ", rh.WerkbereichID = " + this.Bereich.Werkbereich.ID.ToString() + " ";
				}
				SQL += "WHERE ak.ressourcenHeaderID=rh.ressourcenHeaderID ";
				SQL += "AND pers." + this.TableDefinition.PrimaryColumnName + "=ak." + this.ArbeitskraftColumnIdBezeichnung + " ";
				SQL += "AND pers." + this.TableDefinition.PrimaryColumnName + "=" + this.ID.ToString() + " ";
				SQL += "AND rh.typID=" + RessourcenHeaderTypArbeitskraft + " ";
				// The number is the prefix followed by Nummer, e.g. NummerKürzel "MA" and 42 give
				// "MA42". The label is "Name, Vorname".
				DbConnection.Current.nonquery(SQL, new Parameter[] {
					new Parameter("aNummer", string.Format("{0}{1}", this.NummerKürzel, this.Nummer)),
					new Parameter("aBezeichnung", this.Name + ", " + this.Vorname),
					new Parameter("aMatchCode", this.Matchcode ?? "")
				});
			}
			catch (Exception) { }
		}
		/// <summary>
		/// Prüft, ob eine Kombination von Vor- und Nachname vorhanden ist
		/// </summary>
		/// <param name="Name">zu prüfender Name</param>
		/// <param name="Vorname">zu prüfender Vorname</param>
		/// <returns>true - Name nicht vorhanden / bereits diese ID</returns>
		public bool CheckVollname(string Name, string Vorname)
		{
			// True when no row has this exact name pair, or when one of the matches is this
			// record, e.g. matches 5 and 9 give true for ID 9 and false for ID 7.
			IList dt = this.dbConn.getSingleColumn_Raw("SELECT " + this.TableDefinition.PrimaryColumnName + " FROM " + this.TableDefinition.TableName + " WHERE aName=? AND aVName=?", new Parameter("aName", Name), new Parameter("aVName", Vorname));

			if (dt.Count == 0)
			{//Länge 0 - keine Treffer
				return true;
			}
			foreach (object o in dt)
			{
				if (this.ID == Convert.ToInt32(o)) return true;
			}
			return false;
		}
		/// <summary>
		/// Prüft, ob in der Demoversion weitere Mitarbeiter angelegt werden dürfen.
		/// </summary>
		/// <returns>true - Höchstzahl der Demoversion erreicht</returns>
		public static bool CheckDemoConstraints()
		{
			if (Lizenzen.IsDemoDongle)
			{
				// Rows of personal and leiharbeiter are counted together against this limit.
				int maxPers = 10;
				string TableName = "Personal/Fremdpersonal/Bewerber";
				object o = DbConnection.Current.getScalar("SELECT (SELECT COUNT(*) FROM personal)+(SELECT COUNT(*) FROM leiharbeiter)");
				Trace.WriteLine(o, "Neu: " + TableName);
				// At 10 or more rows it warns and returns true, so the caller should not create
				// another record.
				if (Convert.ToInt32(o) >= maxPers)
				{
					VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", maxPers, TableName), Sprachtools.Translate("FENVITO Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Prüft, ob noch eine Person mit dieser Nummer gespeichert ist (Ist es eine neue PersID?)
		/// </summary>
		/// <param name="AktNummer">zu prüfende Personalnummer</param>
		/// <returns>true - Personalnummer nicht vorhanden</returns>
		public bool CheckNummer(string AktNummer, bool Bewerber = false)
		{
			// For Mitarbeiter, only rows with the same bBewerber flag are compared, so an
			// applicant and an employee may share a number. A match on this record's own ID still
			// counts as free.
			IList dt = this.dbConn.getSingleColumn_Raw("SELECT " + this.TableDefinition.PrimaryColumnName + " FROM " + this.TableDefinition.TableName + " WHERE Nummer=?" + ((this is Mitarbeiter) ? " AND bBewerber=" + (Bewerber ? '1' : '0') : ""), new Parameter("Nummer", AktNummer));

			if (dt.Count == 0)
			{//Länge 0 - keine Treffer
				return true;
			}
			foreach (object o in dt)
			{
				if (this.ID == Convert.ToInt32(o)) return true;
			}
			return false;
		}

		protected static string GetSelectFromJoin(string TableName)
		{
			// The aliases pj_jahr, pm_jahr and pm_eMonat and the joined text columns are the names
			// LoadFieldsRaw reads. The LEFT JOINs keep the person row when a link is missing.
			return "SELECT pers.*,pj.jahr AS pj_jahr,pm.jahr AS pm_jahr,pm.eMonat AS pm_eMonat,a.aAustrittsgrund,ab.aAbtName,f.aFunktion,g.aPersGrup FROM " + TableName + " pers LEFT JOIN pjahresabschluss pj ON pj.pJahresabschlussID=pers.pJahresabschlussID LEFT JOIN pmonatsabschluss pm ON pm.pMonatsabschlussID=pers.pMonatsabschlussID LEFT JOIN austrittsgrund a ON a.AusGrundID=pers.AusGrundID LEFT JOIN abteilung ab ON ab.AbtID=pers.AbtID LEFT JOIN funktion f ON f.FunkID=pers.FunkID LEFT JOIN personengruppe g ON g.PersGrupID=pers.PersGrupID";
		}
	}
}
