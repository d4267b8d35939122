namespace WaWi.Artikel.Artikelstamm
{
	using Daten;
	using Daten.Wawi.Artikel.Artikelstamm;
	using DatabaseLibrary;
	using DatabaseLibrary.Base;
	using DatabaseLibrary.Dal;
	using DatabaseLibrary.Misc;
	using System;
	using System.Collections;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Tools;
	using WaWi.Artikel.Auswertung;
	using WaWi.Artikel.Gebindeverwaltung;
	using WaWi.Artikel.Lagerverwaltung;
	using Lagerplanung = WaWi.Artikel.Lagerverwaltung.Lagerplanung;
	using WaWi.Artikel.Lieferantenkatalog;
	using WaWi.Artikel.Optionen;
	using WaWi.Artikel.Rabatte;
	using WaWi.Belege;
	using WaWi.Belege.Base;
	using WaWi.Belege.Interfaces;
	using WaWi.Geschäftspartner;
	using WindowsControlLibrary;
	using WindowsControlLibrary.Änderungsverfolgung;
	using WindowsControlLibrary.Base;
	using WindowsControlLibrary.Belege;
	using WindowsControlLibrary.Benutzerverwaltung;
	using WindowsControlLibrary.Globalization;
	using WindowsControlLibrary.Interfaces;
	using WindowsControlLibrary.LaufendeNummern;
	using WindowsControlLibrary.Mandanten;
	using WindowsControlLibrary.Misc;
	using WindowsControlLibrary.SpecialControls;
	using WindowsControlLibrary.SpecialControls.Einheiten;
	using WindowsControlLibrary.ZephirEinrichtung;
	using Fenvito.Dal.Schema;

	/// <summary>
	/// PrüflingTypID always reports 0 for this type; ID and VariantenID both return the same
	/// variantenID field.
	/// </summary>
	public class Variante : IDatensatz, IDatabaseRow, IPrüfling
	{
		#region Constants

		/// <summary>
		/// These codes match the tri-state values kept in the *_Effizient fields: 0 means numbers
		/// were found, 1 means none were found, 2 means not queried yet. Those fields use the
		/// literal numbers rather than these names.
		/// </summary>
		private const int JA = 0;
		private const int NEIN = 1;
		private const int WEISNICHT = 2;
		/// <summary>
		/// Return values of GetZuordnung. SetZuordung writes a produktionsartikelzuordnung row only
		/// for the first two values, so PRODUKTIONSARTIKEL_NICHT_ZUGEWIESEN corresponds to the
		/// absence of a row.
		/// </summary>
		public const int PRODUKTIONSARTIKEL_IN_BEDARFSSLISTE = 0;
		public const int PRODUKTIONSARTIKEL_IN_PRODUKTIONSLISTE = 1;
		public const int PRODUKTIONSARTIKEL_NICHT_ZUGEWIESEN = 2;

		/// <summary>
		/// Die DirektArtikelNummer steht im Artikelstamm für einen einmalverbrauchsartikel. Dieser ist aber bei der Bestellung als DirektArtikelnummer
		/// zu führen und im Eistellungsfenster des PPMA auch
		/// </summary>
		public const string DirektartikelNummer = "*";
		/// <summary>
		/// AddonFüllZeichen separates the option codes when Addon builds a code and is trimmed from
		/// its end; VariantenNummerSeparator joins the default variant's number and the Addon in
		/// QualifizierteNummer.
		/// </summary>
		public const char AddonFüllZeichen = ' ';
		public const char VariantenNummerSeparator = '-';
		#endregion

		#region Fields

		protected List<LagerVariante> lagerVarianten;
		protected User User;
		protected WaWi.Artikel.Auswertung.DispositionsAbcAnalyse.Dispositionsart disposTyp = WaWi.Artikel.Auswertung.DispositionsAbcAnalyse.Dispositionsart.NichtDefiniert;
		protected DbConnection dbConn;
		protected Basisartikel basisartikel;
		protected int technologieID;
		protected int werkzeugID;

		/// <summary>
		/// Summe der verfügbaren Artikel
		/// </summary>
		protected decimal verfügbarerBestand;
		/// <summary>
		/// Set once VerfügbarerLagerbestand has computed verfügbarerBestand; nothing in this class
		/// resets it, so the figure is computed at most once per instance.
		/// </summary>
		protected bool verfügbarerBestandGeladen = false;
		/// <summary>
		/// Each cached price has a flag and a value. A getter stores its result and sets its flag
		/// to the current CacheEKP, so a stored value is reused only if it was computed while
		/// caching was on and caching is still on.
		/// </summary>
		protected bool cacheEKP;
		protected bool DurchschnittAllerEKP_Cached_Set;
		protected decimal DurchschnittAllerEKP_Cached;
		protected bool DurchschnittEKP_Cached_Set;
		protected decimal DurchschnittEKP_Cached;
		protected bool GetLetzterEKP_Cached_Set;
		protected decimal GetLetzterEKP_Cached;
		protected bool GetLetzterEKPHauptlief_Cached_Set;
		protected decimal GetLetzterEKPHauptlief_Cached;
		/// <summary>
		/// True wenn VKOptionen nicht gesetzt sind.
		/// </summary>
		protected bool isDefault;
		protected bool isnew;
		protected bool löschsperre;
		protected bool modified = false;
		protected bool negativbestandprüfen = true;
		/// <summary>
		/// Tri-state caches for the *_Effizient checks, starting at 2 (not queried);
		/// SindNummernVorhanden fills all three at once and
		/// NummernvorhandenAbfrage_Effizient_CacheLöschen sets them back to 2.
		/// </summary>
		protected int chargennummernSindVorhanden_Effizient = 2;
		protected int seriennummernSindVorhanden_Effizient = 2;
		protected int zeichnungsnummernSindVorhanden_Effizient = 2;
		protected int artikelbezeichnung2ID;
		protected int artikelbezeichnungID;
		protected int kundenArtikelstammID;
		protected int prüfplanID;
		protected int standardLagerID;
		protected string kundenartikelnummer;
		protected string abc = "";
		protected string abcTypDisposition = "";
		protected string addon; //manuelle Addnzuweisung
		protected string artikelnummer = "";
		protected string artikelnummer2 = "";
		protected string barcode = "";
		protected string beschreibung = "";
		/// <summary>
		/// New objects start with the translated default name until Load or a setter replaces it.
		/// </summary>
		protected string bezeichnung = Sprachtools.Translate("Neuer Artikel");
		protected string herstellernummer = "";
		protected int variantenID;
		protected bool einkaufkonsignation;
		protected bool gebindeverwaltung;
		protected bool verkaufkonsignation;

		protected ZephirDate aktionspreisGültigBis;
		protected ZephirDate aktionspreisGültigVon;
		protected ZephirDate dateLetzterEKP;
		protected ZephirDate dateSchema;
		protected ZephirDate dateTendenz;
		protected ZephirDate gültigAb;
		protected ZephirDate gültigBis;
		protected ZephirDate inventurAbschuluss;

		/// <summary>
		/// Cached by GetLetztesBestelldatum once it holds a value; it is public, so callers can set
		/// it to null to force a new query.
		/// </summary>
		public ZephirDate LetztesBestelldatum;

		/// <summary>
		/// Filled by GetLetzterEKP(true) with the price date of the catalog entry whose price was
		/// used, when that entry has one.
		/// </summary>
		public ZephirDate LetztesHauptlieferantdatum;

		// folgende Werte empfangen wir schon beim Laden der Basisartikel
		protected decimal bestand;

		protected decimal bestellt;

		protected decimal ekpmanuell;

		protected decimal ekzuschlag;
		protected decimal inventurwert;
		protected decimal letzterekp;
		protected decimal letzterekphauptlief;
		/// <summary>
		/// The six price list values; stays null until PreisListe reads them from the row, except
		/// that the creating constructors allocate six zeros.
		/// </summary>
		protected decimal[] PL = null;
		protected decimal produziert;
		protected decimal reserviert;
		protected decimal retoureEK;
		protected decimal retoureVK;
		protected decimal tendenz;
		protected decimal verfügt;
		protected decimal aktionspreis;

		// Prüfmittelparameter
		protected WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit breite;

		protected WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit höhe;
		protected WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit gewichtEinzel;
		protected WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit länge;
		// ende der Prüfmittelparameter
		protected WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit vorlaufBestellung;

		/// <summary>
		/// Keyed by the index of the base article's option; a null value means this variant has no
		/// value for that option.
		/// </summary>
		protected SortedList<int, VariantenOptionsWert2> variantenOptionsWerte;

		protected MehrsprachenText artikelbezeichnung2Sprachvarianten;
		protected MehrsprachenText artikelbezeichnungSprachvarianten;
		protected LagerPlatz defaultLager;
		protected WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt[] folgeverarbeitungsObjekte;
		protected WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt[] gebindeträger;
		protected DatensatzHistory history;
		/// <summary>
		/// Shared by all instances; null means the cache is off. A null value under an ID records
		/// that the ID was looked up and not found.
		/// </summary>
		static ZDictionary<int, Variante> dictCacheArtikel;

		/// <summary>
		/// Only the creating constructors fill lfdnr. Save uses it just for a default variant that
		/// is still new, which only those constructors produce.
		/// </summary>
		protected LaufnummerAlpha lfdnr;
		/// <summary>
		/// Starts empty, and the Gebindedefinitionen getter treats an empty list as not yet loaded.
		/// </summary>
		protected List<WaWi.Artikel.Gebindeverwaltung.Gebindedefinition> gebindedefinitionen = new List<WaWi.Artikel.Gebindeverwaltung.Gebindedefinition>();
		/// <summary>
		/// True while CacheDataFromDBmitPreisen is on; CacheDataFromDB reads it when switching off
		/// to reset CacheEKP on the cached base articles.
		/// </summary>
		private static bool cacheDataFromDBmitPreisen = false;

		#endregion

		#region Constructors

		public Variante()
		{
		}

		/// <summary>
		/// Lädt die erste Variante aus Basisartikel sofern vorhanden. Ansonsten wird ein leeres Objekt erstellt
		/// </summary>
		/// <param name="Basisartikel"></param>
		public Variante(Basisartikel Basisartikel)
		{
			User = User.Current;
			dbConn = User.Datenbankverbindung;
			basisartikel = Basisartikel;
			// Load(true) picks the base article's variant with the lowest VariantenID and returns
			// that ID; it throws if the base article has none.
			variantenID = Load(true);
		}

		public Variante(Basisartikel Basisartikel, int VariantenID)
		{
			User = User.Current;
			dbConn = User.Datenbankverbindung;
			basisartikel = Basisartikel;
			variantenID = VariantenID;
			// Load's return value is not needed here because the ID is already known.
			Load(false);
		}

		/// <summary>
		/// Zum Neuanlegen eines Artikels und einer im Basisartikel-Dialog angelegten Variante
		/// </summary>
		/// <param name="Basisartikel"></param>
		/// <param name="ISDefault"></param>
		public Variante(Basisartikel Basisartikel, bool ISDefault)
		{
			isDefault = ISDefault;
			// A base article without options can receive only its default variant.
			if (Basisartikel.Optionen.Count == 0 && !isDefault)
			{
				throw new ApplicationException(Sprachtools.Translate("Der Basisartikel muss Optionen haben damit Varianten angelegt werden können"));
			}

			User = User.Current;
			dbConn = User.Datenbankverbindung;
			basisartikel = Basisartikel;

			// The new variant registers itself in the base article's list before its row exists.
			basisartikel.Varianten.Add(this);
			variantenOptionsWerte = new SortedList<int, VariantenOptionsWert2>();

			// One empty slot per option index, so SetOption can later replace slot i; with three
			// options the keys are 0, 1 and 2, all null.
			for (int i = 0; i < basisartikel.Optionen.Count; i++)
			{
				variantenOptionsWerte.Add(i, null);
			}

			PL = new decimal[6];

			if (IsDefault)
			{
				// A new default variant takes the next running number and reserves it at once. An
				// empty suggestion leaves Artikelnummer empty, which Save later rejects with a
				// message.
				lfdnr = ArtikelNummerVorschlagen();
				Artikelnummer = lfdnr.Nummer;
				if (lfdnr.Nummer != "")
				{
					lfdnr.Save(Artikelnummer);
				}
			}
			else
			{
				// Non-default variants start with the default variant's number; Save replaces it
				// with QualifizierteNummer.
				Artikelnummer = basisartikel.DefaultVariante.Artikelnummer;
			}

			// Insert creates the row now and marks the object as new, so Discard deletes the row
			// again if the object is never saved.
			Insert();

			History.LogDatensatzErstellt(null);
		}

		public Variante(Variante Variante, Basisartikel Basisartikel, bool AuchRabatteKopieren) : this(Variante, Basisartikel, AuchRabatteKopieren, false)
		{
		}

		/// <summary>
		/// Der Konstruktor liest die Variante aus der DB aus und erzeugt daraus eine neue Variante entsprechend dem Basisartikel, zu welcher sie addiert werden soll.
		/// Es wir geprüft ob Optionen übereinstimmen.
		/// </summary>
		/// <param name="Variante"></param>
		/// <param name="Basisartikel">Basisartikel zu welchem die neue Variante addiert werden soll</param>
		/// <param name="AuchRabatteKopieren"></param>
		public Variante(Variante Variante, Basisartikel Basisartikel, bool AuchRabatteKopieren, bool DefaultAusVoreinstellungen)
		{
			// For production articles the PPS assembly's static Technologie.CheckDemoConstraints
			// is called by reflection; a true result switches the target base article to
			// Warenartikel before anything is copied.
			if (Basisartikel.ArtikelTyp == ArtikelTyp.Produktionsartikel)
			{
				if ((bool)ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Planung.Technologien.Technologie", "CheckDemoConstraints", Sprachtools.Translate("\r\n\r\nDer Artikel wird nun auf Warenartikel umgestellt.")))
				{
					Basisartikel.ArtikelTyp = ArtikelTyp.Warenartikel;
				}
			}

			User = User.Current;
			dbConn = User.Datenbankverbindung;
			basisartikel = Basisartikel;

			isDefault = Variante.IsDefault;
			// Creation is logged with the source's number before History is switched off, so the
			// individual field copies below leave no entries.
			History.LogDatensatzErstellt(Variante.artikelnummer);

			try
			{
				History.Enabled = false;

				if (!DefaultAusVoreinstellungen)
				{
					Bezeichnung = Variante.Bezeichnung;
				}

				Beschreibung = Variante.Beschreibung;
				Herstellernummer = Variante.Herstellernummer;
				Löschsperre = Variante.Löschsperre;
				lfdnr = ArtikelNummerVorschlagen();
				// The source's number is kept only when the running number scheme IsAlpha and
				// defaults are not taken from presets; otherwise the next running number is taken
				// and reserved, unless it is empty.
				if (lfdnr.IsAlpha && !DefaultAusVoreinstellungen)
				{
					Artikelnummer = Variante.Artikelnummer;
				}
				else
				{
					Artikelnummer = lfdnr.Nummer;
					if (lfdnr.Nummer != "")
					{
						lfdnr.Save(Artikelnummer);
					}
				}

				Artikelnummer2 = Variante.Artikelnummer2;
				tendenz = Variante.tendenz;
				dateTendenz = Variante.DateTendenz;
				// tendenz and barcode are written to the fields directly, without going through
				// the setters.
				barcode = Variante.Barcode;

				// manueller Addon? dann nehmen wir diesen
				Addon = Variante.Addon;

				Gebindeverwaltung = Variante.Gebindeverwaltung;

				// The copy gets its own text ID from MehrsprachenText.Duplicate instead of
				// pointing at the source's ID, and then loads the texts for that new ID.
				if (Variante.ArtikelbezeichnungID.IsValidID())
				{
					ArtikelbezeichnungID = MehrsprachenText.Duplicate(dbConn, Variante.ArtikelbezeichnungID);
					ArtikelbezeichnungSprachvarianten = new MehrsprachenText(ArtikelbezeichnungID);
				}
				if (Variante.Artikelbezeichnung2ID.IsValidID())
				{
					Artikelbezeichnung2ID = MehrsprachenText.Duplicate(dbConn, Variante.Artikelbezeichnung2ID);
					Artikelbezeichnung2Sprachvarianten = new MehrsprachenText(Artikelbezeichnung2ID);
				}
				EKPmanuell = Variante.EKPmanuell;
				EkZuschlag = Variante.EkZuschlag;
				PL = new decimal[6];
				// Reading Variante.PreisListe loads the source's six prices first if needed;
				// Array.Copy then copies the decimals into this variant's own array.
				Array.Copy(Variante.PreisListe, 0, PL, 0, 6);
				// Each dimension is wrapped in a new WertEinheit, so the copy holds its own
				// instance rather than the source's.
				if (Variante.Länge != null)
				{
					Länge = new WertEinheit(Variante.Länge);
				}
				if (Variante.Breite != null)
				{
					Breite = new WertEinheit(Variante.Breite);
				}
				if (Variante.Höhe != null)
				{
					Höhe = new WertEinheit(Variante.Höhe);
				}
				if (Variante.GewichtEinzel != null)
				{
					GewichtEinzel = new WertEinheit(Variante.GewichtEinzel);
				}

				// The technology is copied only for a default variant of a production article and
				// only when presets are not used; the PPS Copy result becomes technologieID, which
				// Insert then writes.
				if (basisartikel.ArtikelTyp == ArtikelTyp.Produktionsartikel && Variante.IsDefault && !DefaultAusVoreinstellungen)
				{
					technologieID = (int)ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Planung.Technologien.Technologie", "Copy", Variante, this);
				}
				// Insert runs after the fields above are set, so the row starts with this copy's
				// Addon, technologieID and werkzeugID; the rebates below need the ID that Insert
				// assigns.
				Insert();

				variantenOptionsWerte = new SortedList<int, VariantenOptionsWert2>();

				for (int i = 0; i < Variante.OptionsWerte.Count; i++)
				{
					// Null slots in the source stay null slots in the copy.
					VariantenOptionsWert2 vorlageVOW = Variante.OptionsWerte[i];
					if (vorlageVOW == null)
					{
						variantenOptionsWerte.Add(i, null);
						continue;
					}

					// The source's option value is swapped for the value with the same AddOn code
					// in the target base article, the copy is built from it, and the finally block
					// restores the original, so the source variant keeps its own option value even
					// if construction throws.
					var vorlageAOW = vorlageVOW.ArtikelOptionsWert;
					try
					{
						vorlageVOW.ArtikelOptionsWert = GetNewOptionWert(vorlageAOW.AddOn, basisartikel);
						variantenOptionsWerte.Add(i, new VariantenOptionsWert2(this, vorlageVOW));
					}
					finally
					{
						vorlageVOW.ArtikelOptionsWert = vorlageAOW;
					}
				}

				if (AuchRabatteKopieren)
				{
					// Copies the rebates from the source ID to the new ID, which exists only after
					// Insert.
					RabattCollection.ArtikelRabatteKopieren(Variante.ID, ID);
				}

				List<WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt> temp = new List<WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt>();
				// Only RohstoffZuschlag entries are duplicated. When there are none the field
				// stays null, and the FolgeverarbeitungsObjekte getter later loads entries from
				// the database for this variant.
				foreach (WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt fo in Variante.FolgeverarbeitungsObjekte)
				{
					if (fo is WaWi.Artikel.Artikelstamm.Folgeverarbeitung.RohstoffZuschlag rzu)
					{
						temp.Add((WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt)rzu.Duplizierung(this));
					}
				}

				if (temp.Count > 0)
				{
					folgeverarbeitungsObjekte = temp.ToArray();
				}
			}
			finally
			{
				// History is switched back on even when copying throws.
				History.Enabled = true;
			}

			// Returns the first option value, across all options of the given base article, whose
			// AddOn equals the code, or null when none does; in that case the copied
			// VariantenOptionsWert2 is built around a null ArtikelOptionsWert.
			WaWi.Artikel.Optionen.ArtikelOptionsWert2 GetNewOptionWert(string addon, Basisartikel i)
			{
				foreach (ArtikelOption2 j in i.Optionen.Values)
				{
					for (int l = 0; l < j.optionsWerte.Count; l++)
					{
						if (((ArtikelOptionsWert2)j.optionsWerte[l]).AddOn == addon)
						{
							return (WaWi.Artikel.Optionen.ArtikelOptionsWert2)j.OptionsWerte[l];
						}
					}
				}

				return null;
			}
		}

		#endregion

		#region Properties

		public WaWi.Artikel.Auswertung.DispositionsAbcAnalyse.Dispositionsart DisposTyp
		{
			set
			{
				// Like most setters here, the old and new value go to UpdateHistory before the
				// field changes, so the history sees the previous value.
				UpdateHistory("Dispositionsart", disposTyp, value);
				disposTyp = value;
			}
			get
			{
				return disposTyp;
			}
		}

		public ZephirDate AktionspreisGültigBis
		{
			set
			{
				UpdateHistory("Aktionspreis gültig bis", aktionspreisGültigBis, value);
				aktionspreisGültigBis = value;
			}
			get
			{
				return aktionspreisGültigBis;
			}
		}

		public ZephirDate AktionspreisGültigVon
		{
			set
			{
				UpdateHistory("Aktionspreis gültig ab", aktionspreisGültigVon, value);
				aktionspreisGültigVon = value;
			}
			get
			{
				return aktionspreisGültigVon;
			}
		}

		public ZephirDate DateLetzterEKP
		{
			set
			{
				UpdateHistory("Datum letzter EK-Preis", dateLetzterEKP, value);
				dateLetzterEKP = value;
			}
			get
			{
				return dateLetzterEKP;
			}
		}

		public ZephirDate DateSchema
		{
			set
			{
				UpdateHistory("Datum EK-Preis-Schema", dateSchema, value);
				dateSchema = value;
			}
			get
			{
				return dateSchema;
			}
		}

		public ZephirDate DateTendenz
		{
			set
			{
				UpdateHistory("Datum Tendenz", dateTendenz, value);
				dateTendenz = value;
			}
			get
			{
				return dateTendenz;
			}
		}

		public ZephirDate GültigAb
		{
			set
			{
				UpdateHistory("Artikel gültig ab", gültigAb, value);
				gültigAb = value;
			}
			get
			{
				return gültigAb;
			}
		}

		public ZephirDate GültigBis
		{
			set
			{
				UpdateHistory("Artikel gültig bis", gültigBis, value);
				gültigBis = value;
			}
			get
			{
				return gültigBis;
			}
		}

		public ZephirDate InventurAbschluss
		{
			set
			{
				// Unlike the other date setters, InventurAbschluss records nothing in the history.
				inventurAbschuluss = value;
			}
			get
			{
				return inventurAbschuluss;
			}
		}

		public WertEinheit Breite
		{
			set
			{
				UpdateHistory("Breite", breite, value);
				breite = value;
			}
			get
			{
				return breite;
			}
		}

		public WertEinheit Höhe
		{
			set
			{
				UpdateHistory("Höhe", höhe, value);
				höhe = value;
			}
			get
			{
				return höhe;
			}
		}

		public WertEinheit GewichtEinzel
		{
			set
			{
				UpdateHistory("Gewicht", gewichtEinzel, value);
				gewichtEinzel = value;
			}
			get
			{
				return gewichtEinzel;
			}
		}

		public WertEinheit Länge
		{
			set
			{
				UpdateHistory("Länge", länge, value);
				länge = value;
			}
			get
			{
				return länge;
			}
		}

		/// <summary>
		/// Gibt den verfügbaren Lagerbestand in PPS-Einheiten zurück
		/// </summary>
		public WertEinheit VerfügbarerLagerbestand
		{
			get
			{
				// Computed only for production articles and only once. Example: Bestand 100,
				// Bestellt 20, InProduktionGesamt 30, Verfügt 40, Reserviert 10 gives 100 + 20 +
				// 30 − 40 − 10 = 100. For other article types nothing in this class fills the
				// field, so the result is zero.
				if (!verfügbarerBestandGeladen && BasisArtikel.ArtikelTyp == ArtikelTyp.Produktionsartikel)
				{
					ProduktionsartikelLagerInfo plagi = new ProduktionsartikelLagerInfo(ID);
					verfügbarerBestand = plagi.Bestand + plagi.Bestellt + plagi.InProduktionGesamt - plagi.Verfügt - plagi.Reserviert;
					verfügbarerBestandGeladen = true;
				}
				// The stored sum is in sales units and is converted to PPS units on every read.
				return new WertEinheit(BasisArtikel.VkEinheitZuPpsEinheit(verfügbarerBestand), BasisArtikel.PPSEinheit);
			}
		}

		public WertEinheit VorlaufBestellung
		{
			set
			{
				UpdateHistory("Vorlauf Bestellung", vorlaufBestellung, value);
				vorlaufBestellung = value;
			}
			get
			{
				return vorlaufBestellung;
			}
		}

		public MehrsprachenText Artikelbezeichnung2Sprachvarianten
		{
			set
			{
				artikelbezeichnung2Sprachvarianten = value;
			}
			get
			{
				// Texts are loaded only for a nonzero ID, so a variant without texts keeps
				// returning null; Save and Delete check for that null.
				if (artikelbezeichnung2Sprachvarianten == null
					&& Artikelbezeichnung2ID != 0)
				{
					artikelbezeichnung2Sprachvarianten = new MehrsprachenText(Artikelbezeichnung2ID);
				}

				return artikelbezeichnung2Sprachvarianten;
			}
		}

		public MehrsprachenText ArtikelbezeichnungSprachvarianten
		{
			set
			{
				artikelbezeichnungSprachvarianten = value;
			}
			get
			{
				if (artikelbezeichnungSprachvarianten == null
					&& ArtikelbezeichnungID != 0)
				{
					artikelbezeichnungSprachvarianten = new MehrsprachenText(ArtikelbezeichnungID);
				}

				return artikelbezeichnungSprachvarianten;
			}
		}

		public LagerPlatz DefaultLager
		{
			set
			{
				UpdateHistory("Standardlager", defaultLager, value);
				defaultLager = value;
				// The setter keeps standardLagerID in step with the object; Save writes only the
				// ID, and a null place gives the null-safe ID.
				standardLagerID = DatensatzToolkit.GetNullSafeID(defaultLager);
			}
			get
			{
				// Loaded lazily from standardLagerID, so a variant read by Load only resolves the
				// place on first access.
				if (defaultLager == null)
				{
					if (standardLagerID != 0)
					{
						defaultLager = LagerManager.GetLagerPlatz(standardLagerID);
					}
				}

				return defaultLager;
			}
		}

		public LagerPlatz TempDefaultLager
		{
			get
			{
				LagerPlatz temp = DefaultLager;
				if (temp == null)
				{
					// With no default place set, a place is looked up from the stock. The union
					// lists, in order, the setup's standard place when this variant has positive
					// stock there, then the variant's other place with the highest stock, then the
					// standard place stored in lagereinrichtung. Only locations whose eTyp is not
					// 0 count for the first two parts, and the first value returned by getScalar
					// is used.
					var elp = LagerEinrichtung.GetEinrichtung().Standardlager;
					var result = dbConn.getScalar($"SELECT p.LagerplatzID FROM ((SELECT p.LagerplatzID FROM lagervariante v JOIN lagerplatz p ON v.LagerplatzID=p.LagerplatzID JOIN lagerort o ON p.LagerortID=o.LagerortID WHERE o.eTyp<>0 AND v.fpBestand>0 AND v.VariantenID={variantenID}  AND v.LagerplatzID={elp.ID})\r\nUNION ALL\r\n(SELECT p.LagerplatzID FROM lagervariante v JOIN lagerplatz p ON v.LagerplatzID=p.LagerplatzID JOIN lagerort o ON p.LagerortID=o.LagerortID WHERE o.eTyp<>0 AND v.VariantenID={variantenID}  AND v.LagerplatzID<>{elp.ID} ORDER BY v.fpBestand DESC LIMIT 1)\r\nUNION ALL\r\n(SELECT e.StandardLagerID AS LagerplatzID FROM lagereinrichtung e)) p");
					temp = result == null ? null : LagerManager.GetLagerPlatz(Convert.ToInt32(result));
					// The setup's standard place is returned when nothing was found or when the
					// found place lies in an auxiliary location (IstHilfslagerOrt).
					return (temp?.Lager.IstHilfslagerOrt ?? true) ? elp : temp;
				}

				return temp;
			}
		}

		public List<LagerVariante> LagerVarianten
		{
			get
			{
				if (lagerVarianten == null)
				{
					// Loaded once per instance; LagerführungLöschen clears the list after deleting
					// the rows.
					lagerVarianten = LagerVariante.GetByArtikel(this);
				}

				return lagerVarianten;
			}
		}

		public List<Gebinde> Gebindeliste
		{
			get
			{
				List<Gebinde> returnValue = new List<Gebinde>();
				// Every access runs a new query and loads each container by ID; only containers
				// without a FapID are listed, oldest ID first.
				IDataReaderEx reader = dbConn.getResultReaderEx(string.Format("SELECT GebindeID, VariantenID FROM gebinde WHERE VariantenID={0} AND FapID IS NULL ORDER BY GebindeID ASC", variantenID));
				while (reader.Read())
				{
					returnValue.Add(Gebinde.LadenMitGebindeID(reader.GetInt32("GebindeID")));
				}
				return returnValue;
			}
		}

		public List<Gebindedefinition> Gebindedefinitionen
		{
			get
			{
				// An empty list means not yet loaded, so a variant without definitions queries
				// again on each access.
				if (gebindedefinitionen.Count < 1)
				{
					IDataReaderEx reader = dbConn.getResultReaderEx(string.Format("SELECT GebindedefinitionID FROM gebindedefinition WHERE VariantenID={0}", variantenID));
					while (reader.Read())
					{
						Gebindedefinition gebindedefinition = Gebindedefinition.GetGebindedefinition(reader.GetInt32("GebindedefinitionID"), dbConn);
						gebindedefinitionen.Add(gebindedefinition);
					}
				}
				return gebindedefinitionen;
			}
			set
			{
				// Only null clears the list so that the next read reloads it; any other value is
				// ignored.
				if (value == null)
				{
					gebindedefinitionen.Clear();
				}
			}
		}

		public LaufnummerAlpha LaufendeNummer
		{
			get
			{
				return lfdnr;
			}
		}

		public ReadOnlyCollection<LagerEinzelobjekt> LagerEinzelObjekte
		{
			get
			{
				List<LagerEinzelobjekt> returnList = new List<LagerEinzelobjekt>();
				// Each access queries the stock objects of type Bestand again and returns a fresh
				// read-only copy.
				returnList.AddRange(LagerEinzelobjekt.GetLagereinzelobjekte(variantenID, LEOTyp.Bestand, Lagerhaltungsstrategien.Unbekannt));
				return returnList.AsReadOnly();
			}
		}

		public Basisartikel BasisArtikel
		{
			get
			{
				return basisartikel;
			}
		}

		public WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt[] FolgeverarbeitungsObjekte
		{
			get
			{
				if (folgeverarbeitungsObjekte == null)
				{
					// FolgeverarbeitungsObjekte and FolgeverarbeitungsObjekte1 share the same
					// field, so whichever getter fills it first decides what both return until the
					// field is set again.
					folgeverarbeitungsObjekte = WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte(this);
				}

				return folgeverarbeitungsObjekte;
			}
			set
			{
				folgeverarbeitungsObjekte = value;
			}
		}

		public WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt[] FolgeverarbeitungsObjekte1
		{
			get
			{
				if (folgeverarbeitungsObjekte == null)
				{
					folgeverarbeitungsObjekte = WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte1(this);
				}

				return folgeverarbeitungsObjekte;
			}
			set
			{
				folgeverarbeitungsObjekte = value;
			}
		}

		public WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt[] Gebindeträger
		{
			get
			{
				// Reloaded whenever the array is null or empty, so a variant without carriers
				// queries on every access.
				if (gebindeträger == null || gebindeträger.Length == 0)
				{
					gebindeträger = WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsObjekt.GetGebindeträger(this);
				}

				return gebindeträger;
			}
			set
			{
				gebindeträger = value;
			}
		}

		public SortedList<int, VariantenOptionsWert2> OptionsWerte
		{
			get
			{
				if (variantenOptionsWerte == null)
				{
					// Loaded lazily for variants read from the database; the creating constructors
					// fill the list themselves.
					variantenOptionsWerte = VariantenOptionsWert2.AlleVariantenWerte(this);
				}
				return variantenOptionsWerte;
			}
		}

		public Einheit EKeinheit
		{
			get { return basisartikel.EkEinheit.Einheit; }
		}

		public Einheit VKeinheit
		{
			get { return basisartikel.VkEinheit.Einheit; }
		}

		public EkpEintrag[] GetLetzteEKPs()
		{
			return GetLetzteEKPs(ID);
		}

		/// <summary>
		/// Created on first use, so setters called before anything else create the history object
		/// too.
		/// </summary>
		public DatensatzHistory History => history ?? (history = new DatensatzHistory(HistoryModul.Artikel, this));

		/// <summary>
		/// Speichert die Varianten anhand der ID in einer shared Variable. Wenn die Varianten schon verwendet werden kann die Verbindung zur Datenbank
		/// gekappt werden. Die Artikel stehen dann trotzdem weiterhin zur Verfügung.
		/// </summary>
		/// <remarks>Load erst aufrufen, wenn das Objekt benötigt wird. Ansonsten kann nicht mehr nach Artikel gefiltert werden.</remarks>
		public static bool CacheDataFromDB
		{
			set
			{
				// Switching off resets CacheEKP on the base articles of all cached variants when
				// prices were cached, then drops the whole dictionary; switching on keeps an
				// existing dictionary.
				if (value == false)
				{
					if (dictCacheArtikel != null)
					{
						if (cacheDataFromDBmitPreisen)
						{
							foreach (Variante v in dictCacheArtikel.Values)
							{
								if (v.basisartikel != null)
								{
									v.basisartikel.CacheEKP = false;
								}
							}
						}
						cacheDataFromDBmitPreisen = value;
						dictCacheArtikel = null;
					}
				}
				else
				{
					if (dictCacheArtikel == null)
					{
						dictCacheArtikel = new ZDictionary<int, Variante>();
					}
				}
			}
			get
			{
				return dictCacheArtikel != null;
			}
		}

		/// <summary>
		/// Speichert die Varianten anhand der ID in einer shared Variable. Wenn die Varianten schon verwendet werden kann die Verbindung zur Datenbank
		/// gekappt werden. Die Artikel stehen dann trotzdem weiterhin zur Verfügung.
		/// </summary>
		/// <remarks>Load erst aufrufen, wenn das Objekt benötigt wird. Ansonsten kann nicht mehr nach Artikel gefiltert werden.</remarks>
		public static bool CacheDataFromDBmitPreisen
		{
			set
			{
				// CacheDataFromDB is set first because, when switching off, it still needs the old
				// price flag to reset CacheEKP on the cached base articles; only then is the flag
				// updated.
				CacheDataFromDB = value;
				cacheDataFromDBmitPreisen = value;
			}
			get
			{
				return dictCacheArtikel != null && cacheDataFromDBmitPreisen;
			}
		}

		internal bool CacheEKP
		{
			set
			{
				// Turning caching on from off clears all four cached-value flags, so values
				// computed before the switch are never reused; setting the same value again while
				// on keeps them.
				if (!cacheEKP)
				{
					DurchschnittEKP_Cached_Set = false;
					DurchschnittAllerEKP_Cached_Set = false;
					GetLetzterEKP_Cached_Set = false;
					GetLetzterEKPHauptlief_Cached_Set = false;
				}
				cacheEKP = value;
			}
			get
			{
				return cacheEKP;
			}
		}


		public bool ChargennummernSindVorhanden_Effizient()
		{
			// The first call runs one query for all three number kinds; later calls answer from
			// the tri-state field until NummernvorhandenAbfrage_Effizient_CacheLöschen resets it.
			if (chargennummernSindVorhanden_Effizient == 2)
			{
				SindNummernVorhanden();
			}
			return chargennummernSindVorhanden_Effizient == 0;
		}

		public bool EinkaufKonsignation
		{
			set
			{
				einkaufkonsignation = value;
			}
			get
			{
				return einkaufkonsignation;
			}
		}

		public bool EinmalArtikel
		{
			get { return basisartikel.ArtikelTyp == ArtikelTyp.EinmalArtikel; }
		}

		public bool Gebindeverwaltung
		{
			set
			{
				gebindeverwaltung = value;
			}
			get
			{
				return gebindeverwaltung;
			}
		}

		/// <summary>
		/// Nach dem Laden wird geprüft, ob die aktuelle Variante die Basisvariante herstellt.
		/// </summary>
		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		public bool IsNew
		{
			get
			{
				return isnew;
			}
		}

		public bool Löschsperre
		{
			set
			{
				UpdateHistory("Löschsperre", löschsperre, value);
				löschsperre = value;
			}
			get
			{
				return löschsperre;
			}
		}

		public bool Modified
		{
			get
			{
				return modified;
			}
		}

		public bool Negativbestandprüfen
		{
			set
			{
				negativbestandprüfen = value;
			}
			get
			{
				return negativbestandprüfen;
			}
		}

		public bool NummernverwaltungInLager
		{
			get
			{
				// True as soon as any one of serial, batch or drawing number management is set to
				// LagerPlusVerkauf on the base article.
				return basisartikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf ||
						basisartikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf ||
						basisartikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf;
			}
		}

		public bool SeriennummernSindVorhanden_Effizient()
		{
			if (seriennummernSindVorhanden_Effizient == 2)
			{
				SindNummernVorhanden();
			}
			return seriennummernSindVorhanden_Effizient == 0;
		}

		public bool VerkaufKonsignation
		{
			set
			{
				verkaufkonsignation = value;
			}
			get
			{
				return verkaufkonsignation;
			}
		}

		public bool ZeichnungsnummernSindVorhanden_Effizient()
		{
			if (zeichnungsnummernSindVorhanden_Effizient == 2)
			{
				SindNummernVorhanden();
			}
			return zeichnungsnummernSindVorhanden_Effizient == 0;
		}

		public decimal[] PreisListe
		{
			get
			{
				if (PL == null)
				{
					// Loaded once from the row; each of the six columns is converted with
					// Convert.ToDecimal.
					IList temp = dbConn.getSingleRow_Raw(string.Format("SELECT fpPL1,fpPL2,fpPL3,fpPL4,fpPL5,fpPL6 FROM varianten WHERE VariantenID={0}", VariantenID));
					PL = new decimal[6];
					for (int i = 0; i < 6; i++)
					{
						PL[i] = Convert.ToDecimal(temp[i]);
					}
				}
				return PL;
			}
		}

		public decimal Aktionspreis
		{
			set
			{
				UpdateHistory("Aktionspreis", aktionspreis, value);
				aktionspreis = value;
			}
			get
			{
				return aktionspreis;
			}
		}

		public decimal Bestand
		{
			get
			{
				return bestand;
			}
		}

		public decimal Bezugspreis
		{
			// EKP raised by the percentage surcharge: EKP 20 and EkZuschlag 5 give 20 × 1.05 = 21.
			get { return EKP * (decimal.One + EkZuschlag / 100); }
		}

		public decimal Bestellt
		{
			get
			{
				return bestellt;
			}
		}

		public decimal DurchschnittAllerEKP
		{
			get
			{
				// Quantity-weighted average over all purchase invoice entries from GetLetzteEKPs.
				if (CacheEKP && DurchschnittAllerEKP_Cached_Set) { return DurchschnittAllerEKP_Cached; }

				decimal durchschnittsMenge = 0, summeAllerPreise = 0;

				foreach (EkpEintrag e in GetLetzteEKPs())
				{
					// Durchschnitt berechnen:
					// Summe aller EK-Preise pro EK-Einheit multipliziert mit der EK-Menge /
					// Summe aller bestellten Mengen umgerechnet in Lager-Einheiten

					summeAllerPreise += e.Preis * e.Menge / e.EKMengeProEKP;

					// Quantities from catalog entries are converted with the entry's factor
					// relative to the base article's calculation factor; other quantities are used
					// as they are.
					if (e.LieferantenkatalogID > 0)
					{
						durchschnittsMenge += e.Menge * e.FaktorEkZuLager / basisartikel.FaktorEkZuLagerZurBerechnung;
					}
					else
					{
						durchschnittsMenge += e.Menge;
					}
				}

				DurchschnittAllerEKP_Cached_Set = CacheEKP;
				// Example: one entry with price 10 per 100 units (EKMengeProEKP 100) and quantity
				// 500, no catalog, gives a price sum of 10 × 500 / 100 = 50 and a quantity of 500;
				// with EKMenge 100 the result is 50 × 100 / 500 = 10. No entries give 0.
				DurchschnittAllerEKP_Cached = durchschnittsMenge == 0 ? 0 : summeAllerPreise * BasisArtikel.EKMenge / durchschnittsMenge;

				return DurchschnittAllerEKP_Cached;
			}
		}

		/// <summary>
		/// Durchschnittlicher EK bezogen auf die Mengen, welche noch im Lager vorhanden sind.
		/// </summary>
		public decimal DurchschnittEKP
		{
			get
			{
				if (CacheEKP && DurchschnittEKP_Cached_Set) return DurchschnittEKP_Cached;

				// Weighted by the stock objects' quantities: 10 units at 2 and 30 units at 4 give
				// (20 + 120) / 40 = 3.5.
				LagereinzelobjekteTable leo = Tables.Lagereinzelobjekte;
				SelectQuery qry = new SelectQuery();
				qry.Select(qry.Functions.Sum(leo.fpEKP * leo.fpMenge) / qry.Functions.Sum(leo.fpMenge));
				qry.From(leo);
				qry.Where(leo.VariantenID == ID);
				IList sr = DbConnection.Current.getSingleRow_Raw(qry.QueryString);
				DurchschnittEKP_Cached_Set = CacheEKP;
				// The SQL division returns NULL when no stock objects exist; that and an empty row map
				// to 0 so EKP can fall back to the last purchase price.
				return DurchschnittEKP_Cached = (sr == null || sr.Count == 0 || sr[0] is DBNull) ? 0 : Convert.ToDecimal(sr[0]);
			}
		}

		public decimal EKP
		{
			get
			{
				decimal ekp = 0m;

				// The base article's EkpSchema chooses the source. The two average schemes fall
				// back to the last purchase price and then to the manual price when the previous
				// value is 0.
				if (BasisArtikel.EkpSchema == EkpSchema.ImmerLetzter)
				{
					ekp = LetzterEKP;
				}
				else if (BasisArtikel.EkpSchema == EkpSchema.EkpManuell)
				{
					ekp = EKPmanuell;
				}
				else if (BasisArtikel.EkpSchema == EkpSchema.ImmerEkpHauptlieferant)
				{
					ekp = LetzterEKPHauptlief;
				}
				else if (BasisArtikel.EkpSchema == EkpSchema.ImmerDurchschnitt)
				{
					ekp = DurchschnittEKP;
					if (ekp == 0) { ekp = LetzterEKP; }
					if (ekp == 0) { ekp = EKPmanuell; }
				}
				else if (BasisArtikel.EkpSchema == EkpSchema.ImmerDurchschnittAllerEKP)
				{
					ekp = DurchschnittAllerEKP;
					if (ekp == 0) { ekp = LetzterEKP; }
					if (ekp == 0) { ekp = EKPmanuell; }
				}
				else if (BasisArtikel.EkpSchema == EkpSchema.ImmerHerstellungskosten)
				{
					// The production cost tier is read for a quantity of 1.
					ekp = GetHerstellungskosten(1);
				}
				else if (BasisArtikel.EkpSchema == EkpSchema.EkpNeu)
				{
					// EkpNeu and unknown schemes throw, so Bezugspreis, EP, GetKosten,
					// TechPosAbgleich and Save's fpEP parameter throw as well for such articles.
					throw new NotImplementedException(Sprachtools.Translate("EKP Schema 'Neu nach Abverkauf' nicht unterstützt"));
				}
				else
				{
					throw new NotImplementedException(Sprachtools.Translate("Unbekanntes EKP Schema"));
				}

				return ekp;
			}
		}

		public decimal EKPmanuell
		{
			set
			{
				UpdateHistory("EK-Preis Manuell", ekpmanuell, value);
				ekpmanuell = value;
			}
			get
			{
				return ekpmanuell;
			}
		}

		public decimal EkZuschlag
		{
			set
			{
				UpdateHistory("EK-Preis Zuschlag", ekzuschlag, value);
				ekzuschlag = value;
			}
			get
			{
				return ekzuschlag;
			}
		}

		public decimal EP
		{
			get
			{
				// Bezugspreis raised by the overhead surcharge from the stock setup: Bezugspreis
				// 21 and GemeinkostenZuschlag 10 give 21 × 1.1 = 23.1.
				return (Bezugspreis * (decimal.One + LagerEinrichtung.GetEinrichtung().GemeinkostenZuschlag / 100));
			}
		}

		public decimal Inventurwert
		{
			set
			{
				UpdateHistory("Inventurwert", inventurwert, value);
				inventurwert = value;
			}
			get
			{
				return inventurwert;
			}
		}

		/// <summary>
		/// Both values are computed by GetLetzterEKP from documents or the catalog, using the
		/// per-instance cache only while CacheEKP is on.
		/// </summary>
		public decimal LetzterEKP => GetLetzterEKP(false);

		public decimal LetzterEKPHauptlief => GetLetzterEKP(true);

		public decimal Produziert
		{
			get
			{
				return produziert;
			}
		}

		public decimal Reserviert
		{
			get { return reserviert; }
		}

		public decimal RetoureEK
		{
			get
			{
				return retoureEK;
			}
		}

		public decimal RetoureVK
		{
			get
			{
				return retoureVK;
			}
		}

		public decimal Tendenz
		{
			set
			{
				UpdateHistory("EK-Preis Tendenz", tendenz, value);
				tendenz = value;
			}
			get
			{
				return tendenz;
			}
		}

		public decimal Verfügt
		{
			get
			{
				return verfügt;
			}
		}

		public int Artikelbezeichnung2ID
		{
			set
			{
				artikelbezeichnung2ID = value;
			}
			get
			{
				return artikelbezeichnung2ID;
			}
		}

		public int ArtikelbezeichnungID
		{
			set
			{
				artikelbezeichnungID = value;
			}
			get
			{
				return artikelbezeichnungID;
			}
		}

		public int ID
		{
			get
			{
				return variantenID;
			}
		}

		public int KundenArtikelstammID
		{
			set
			{
				kundenArtikelstammID = value;
			}
			get
			{
				return kundenArtikelstammID;
			}
		}

		public int PrüflingTypID
		{
			get { return 0; }
		}

		public int PrüfplanID
		{
			set
			{
				prüfplanID = value;
			}
			get
			{
				return prüfplanID;
			}
		}

		public int TechnologieID
		{
			set
			{
				technologieID = value;
			}
			get
			{
				return technologieID;
			}
		}

		public int VariantenID
		{
			get
			{
				return variantenID;
			}
		}

		public int WerkzeugID
		{
			set
			{
				werkzeugID = value;
			}
			get
			{
				return werkzeugID;
			}
		}

		[ZephirLocalizable("ABC-Kennzahl")]
		public string ABC
		{
			set
			{
				UpdateHistory("ABC-Kennzahl für Umsatzanalyse", abc, value);
				abc = value;
			}
			get
			{
				return abc;
			}
		}

		public string ABCTypDisposition
		{
			set
			{
				abcTypDisposition = value;
			}
			get
			{
				return abcTypDisposition;
			}
		}

		public string Addon
		{
			get
			{
				// The default variant has no code. A manually assigned code wins; otherwise the
				// option codes are joined with spaces and unset options become 'X', e.g. values
				// "RT", unset and "L" give "RT X L".
				if (IsDefault) return "";
				if (!string.IsNullOrWhiteSpace(addon)) return addon;

				//vorher nicht ausgefüllte mit einem Platzhalter belegen
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i != OptionsWerte.Count; ++i)
				{
					VariantenOptionsWert2 vow = OptionsWerte[i];
					if (vow == null)
						sb.Append('X');
					else
						sb.Append(vow.ArtikelOptionsWert.AddOn);
					sb.Append(AddonFüllZeichen);
				}
				return sb.ToString().TrimEnd(AddonFüllZeichen);
			}
			set
			{
				addon = value;
			}
		}

		public string Artikelnummer
		{
			set
			{
				// A change is logged only for a row that exists and has been saved once, so the
				// numbers set by the constructors and by Load before that leave no history entry.
				if (variantenID > 0)
				{
					if (!IsNew)
					{
						UpdateHistory("Artikelnummer", artikelnummer, value);
					}
				}
				artikelnummer = value;
			}
			get
			{
				return artikelnummer;
			}
		}

		public string Artikelnummer2
		{
			set
			{
				UpdateHistory("Artikelnummer 2", artikelnummer2, value);
				artikelnummer2 = value;
			}
			get
			{
				return artikelnummer2;
			}
		}

		public string Barcode
		{
			set
			{
				UpdateHistory("Barcode", barcode, value);
				barcode = value;
			}
			get
			{
				return barcode;
			}
		}

		public string Beschreibung
		{
			set
			{
				UpdateHistory("Beschreibung", beschreibung, value);
				beschreibung = value;
				// The text of the client's current language in the second description texts is
				// rewritten as RTF when its plain text differs, so both stay the same. The getter
				// may load the texts from the database first.
				if (Artikelbezeichnung2Sprachvarianten != null)
				{
					foreach (SprachText st in Artikelbezeichnung2Sprachvarianten.Texte)
					{
						if (st.SprachID == Mandant.Current.SprachID
							&& RichTextConverter.ConvertRtfToText(st.Rtf) != beschreibung)
						{
							st.Rtf = RichTextConverter.ConvertTextToRtf(beschreibung);
						}
					}
				}
			}
			get
			{
				return beschreibung;
			}
		}

		public string Bezeichnung
		{
			set
			{
				UpdateHistory("Bezeichnung", bezeichnung, value);
				bezeichnung = value;
				// As with Beschreibung, the current-language entry of the name texts follows the
				// new name; Load reads the text IDs before the name so this check finds them.
				if (ArtikelbezeichnungSprachvarianten != null)
				{
					foreach (SprachText st in ArtikelbezeichnungSprachvarianten.Texte)
					{
						if (st.SprachID == Mandant.Current.SprachID
							&& RichTextConverter.ConvertRtfToText(st.Rtf) != bezeichnung)
						{
							st.Rtf = RichTextConverter.ConvertTextToRtf(bezeichnung);
						}
					}
				}
			}
			get
			{
				return bezeichnung;
			}
		}

		public string Herstellernummer
		{
			set
			{
				UpdateHistory("Hersteller Artikelnummer", herstellernummer, value);
				herstellernummer = value;
			}
			get
			{
				return herstellernummer;
			}
		}

		public string Kundenartikelnummer
		{
			set
			{
				kundenartikelnummer = value;
			}
			get
			{
				return kundenartikelnummer;
			}
		}

		public string Nummer
		{
			set
			{
				Artikelnummer = value;
			}
			get
			{
				return artikelnummer;
			}
		}

		public string QualifizierteNummer
		{
			get
			{
				// Without options, or for the default variant, this is the default variant's
				// number; otherwise number, separator and Addon, e.g. "1000-RT X L".
				if (basisartikel.Optionen.Count == 0 || IsDefault)
				{
					return basisartikel.DefaultVariante.Artikelnummer;
				}
				else
				{
					return basisartikel.DefaultVariante.Artikelnummer + VariantenNummerSeparator + Addon;
				}
			}
		}

		public string Zeichnungsnummer
		{
			set
			{
				// Stored on the base article, so all its variants share one drawing number.
				basisartikel.Zeichnungsnummer = value;
			}
			get
			{
				return basisartikel.Zeichnungsnummer;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Prüft, ob es eine Variante mit der angegebenen AddOnFolge gibt
		/// </summary>
		/// <param name="Addon"></param>
		/// <returns></returns>
		public bool AddOnVorhanden(string Addon)
		{
			// Compares the given code with the AddOn of each option value that is set on this
			// variant.
			return OptionsWerte.Einige(vow => vow.Value != null && vow.Value.ArtikelOptionsWert.AddOn == Addon);
		}

		public void ChargennummernLöschen()
		{
			// Clears the batch number on every stock object of this variant.
			dbConn.nonquery(string.Format("UPDATE lagereinzelobjekte SET aChargennummer='' WHERE VariantenID={0}", variantenID));
		}
		public bool ChargennummernSindVorhanden()
		{
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM lagereinzelobjekte WHERE aChargennummer<>'' AND VariantenID=" + variantenID)) > 0;
		}

		public bool ChargennummernSindNichtVorhanden()
		{
			// True when at least one stock object of this variant has no batch number.
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM lagereinzelobjekte WHERE aChargennummer='' AND VariantenID=" + variantenID)) > 0;
		}

		public void Delete()
		{
			try
			{
				// All deletions run in one transaction; a ZephirConstraintException is turned into
				// a message naming the article, and any other error is rolled back and rethrown.
				dbConn.BeginTransaction_OBSOLETE();

				History.Delete();

				// Only stock objects flagged as zero-quantity are removed before the variant row.
				dbConn.nonquery(string.Format("DELETE FROM lagereinzelobjekte WHERE xNullMengeFlag=1 AND VariantenID={0}", ID));
				dbConn.nonquery(string.Format("DELETE FROM varianten WHERE VariantenID={0}", VariantenID));

				if (BasisArtikel.ArtikelTyp == ArtikelTyp.Produktionsartikel)
				{
					// Technology and production assignment rows are removed only for production
					// articles whose base article has UpdateTechnologie set.
					if (BasisArtikel.UpdateTechnologie)
					{
						if (technologieID != 0)
						{
							ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Planung.Technologien.Technologie", "DeleteTechnologieFromBasisArtikel", technologieID);
						}
						dbConn.nonquery(string.Format("DELETE FROM produktionsartikelzuordnung WHERE VariantenID={0}", VariantenID));
						dbConn.nonquery(string.Format("DELETE FROM produktionsartikelzuordnunghistorie WHERE VariantenID={0}", VariantenID));
					}
				}

				if (ArtikelbezeichnungSprachvarianten != null)
				{
					ArtikelbezeichnungSprachvarianten.Delete();
				}

				if (Artikelbezeichnung2Sprachvarianten != null)
				{
					Artikelbezeichnung2Sprachvarianten.Delete();
				}

				// The running number is released only when the article number is digits only
				// (NumberStyles.None allows no sign, spaces or separators): "10045" is released,
				// "A-10045" is not.
				if (double.TryParse(Artikelnummer, NumberStyles.None, null, out double nummer))
				{
					Laufnummer.LöscheNummer("aArtikelNr", (long)nummer);
				}

				dbConn.Commit_OBSOLETE();
				// The variant leaves the base article's list only after the commit, so a failed
				// delete keeps the list unchanged.
				basisartikel.Varianten.Remove(this);
			}
			catch (ZephirConstraintException)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Der Artikel '{0}' konnte nicht gelöscht werden da er noch verwendet wird.", Artikelnummer + "-" + Bezeichnung));
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}


		public bool EinOptionswertIstGesetzt()
		{
			// Reads the field directly, so the option list must already have been created by a
			// constructor or by the OptionsWerte getter.
			return variantenOptionsWerte.Einige(vow => vow.Value != null);
		}

		public void EkpAktualisieren(Lieferant Lieferant, decimal Menge, decimal Gesamtpreis, decimal PreisproMenge)
		{
			// The unit price is the total scaled to the price quantity: a total of 50 for 100
			// units with a price per 10 units gives 50 × 10 / 100 = 5.
			decimal ekp = FMath.Round(Gesamtpreis * PreisproMenge / Menge);
			// When the supplier is the base article's main supplier, both last-price columns are
			// updated; otherwise only the general one.
			if (DatensatzToolkit.Vergleich(Lieferant, BasisArtikel.Lieferant))
			{
				dbConn.nonquery("UPDATE varianten SET fpLetzterEKP=?,fpLetzterEKPHauptlief=? where VariantenID=?", new Parameter("fpLetzterEKP", ekp), new Parameter("fpLetzterEKPHauptlief", ekp), new Parameter("VariantenID", ID));
			}
			else
			{
				dbConn.nonquery("UPDATE varianten SET fpLetzterEKP=? where VariantenID=?", new Parameter("fpLetzterEKP", ekp), new Parameter("VariantenID", ID));
			}
		}

		public WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel[] GetAlternativArtikel()
		{
			List<WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel> returnValue = new List<WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel>();
			// Alternative articles are rows of folgeartikel for this ID with the AlternativArtikel
			// type, each built from the reader row.
			using (IDataReaderEx reader = User.Datenbankverbindung.getResultReaderEx("SELECT * FROM folgeartikel WHERE ArtikelID=" + ID + " AND eTyp=" + ((int)WaWi.Artikel.Artikelstamm.Folgeverarbeitung.FolgeverarbeitungsTyp.AlternativArtikel)))
			{
				while (reader.Read())
				{
					returnValue.Add(new WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel(this, reader));
				}
			}
			return returnValue.ToArray();
		}

		public Rabatt GetEinkaufspreisFürMenge(decimal Menge)
		{
			RabattCollection rc = RabattCollection.EinkaufArtikelStaffelpreise(this, Menge);

			// Starts from a sentinel of decimal.MaxValue, so any valid scale price found is lower
			// and replaces it.
			Rabatt returnValue = new Rabatt
			{
				Wert = decimal.MaxValue,
				WaWiBereich = FiBuModul.Base.WaWiBereich.Einkauf,
				RabattTyp = RabattTyp.FestpreisAbMenge,
				Menge = decimal.Zero,
				Lieferant = basisartikel.Lieferant
			};

			foreach (Rabatt r in rc.Rabatte)
			{
				if (r.IsGültig() && r.Wert < returnValue.Wert)
				{
					returnValue = r;
				}
			}

			// With no valid scale price the sentinel object is returned carrying EKP, type
			// FestpreisAbMenge, quantity 0 and the base article's supplier.
			if (returnValue.Wert == decimal.MaxValue)
			{
				// Ist wohl noch kein Rabatt da, dann nehmen wir den EK-Preis
				returnValue.Wert = EKP;
			}
			return returnValue;
		}

		public decimal GetEK(decimal BasisEK, BruttoNetto ZielBezug)
		{
			decimal ek;
			// Only a request for Brutto adds the purchase tax rate; any other target returns the
			// base value unchanged.
			if (ZielBezug == BruttoNetto.Brutto)
			{
				ek = FMath.NettoSteuernAufschlagen(BasisEK, basisartikel.SteuerschlüsselEK.Steuersatz);
			}
			else
			{
				ek = BasisEK;
			}
			return ek;
		}

		public decimal GetHerstellungskosten(decimal Menge)
		{
			Fertigungskosten[] kosten = BasisArtikel.GetKostenHerstellung();
			if (kosten.Length == 0)
			{
				return 0;
			}
			else
			{
				// After the reversal the loop returns the first tier whose MengeAb is at most the
				// quantity, e.g. if the tiers arrive as 1, 100, 500, a quantity of 250 takes the
				// 100 tier. A quantity below every tier gives 0.
				Array.Reverse(kosten); //rückwärts iterieren
				foreach (Fertigungskosten fk in kosten)
				{
					if (Menge >= fk.MengeAb)
					{
						return fk.KostenHerstellungStückMitFaktor;
					}
				}
			}
			return 0;
		}

		public decimal GetKosten(decimal Menge)
		{
			if (BasisArtikel == null)
			{
				throw new ApplicationException(Sprachtools.Translate("Für Variante {0} konnte kein Basisartikel für die Kostenermittlung gefunden werden.", Artikelnummer + "-" + Bezeichnung));
			}

			// Production articles costed by ImmerHerstellungskosten use the tier for the requested
			// quantity; all other cases return EKP, which ignores the quantity.
			if (BasisArtikel.ArtikelTyp == ArtikelTyp.Produktionsartikel)
			{
				if (BasisArtikel.EkpSchema == EkpSchema.ImmerHerstellungskosten)
				{
					return GetHerstellungskosten(Menge);
				}
			}

			return EKP;
		}


        /// <summary>
        /// Gibt das letztes Bestelldatum des Artikels aus den Einkaufbelegen zurück. 
        /// Die Werte werden auf eine lokale Variable LetztesBestelldatum geschrieben falls sie noch null ist. 
		/// Ansonsten wird der Wert einfach zurückgegeben sofern er noch gültig ist.
        /// </summary>
        /// <param name="NurHauptlieferant"></param>
        /// <returns></returns>
        public ZephirDate GetLetztesBestelldatum(bool NurHauptlieferant)
		{
			// A date already found is returned without a query; when none is found the field stays
			// null and the next call queries again.
			if (LetztesBestelldatum != null)
			{
				return LetztesBestelldatum;
			}
			// Only Bestellung documents with a positive position quantity count, newest by date
			// and then by document number.
			string query = "SELECT eb.dateAusgang " +
			"FROM bestellungartikelpositionen p " +
			" JOIN einkaufbeleg eb ON eb.BelegID=p.BestellungID " +
			"WHERE p.fpMenge>0 AND p.ArtikelID=" + ID +
			" AND eb.BelegTyp=" + (int)BelegTyp.Bestellung +
			" ORDER BY eb.dateAusgang DESC,eb.BelegNummer DESC LIMIT 1";

			using (IDataReaderEx reader = dbConn.getResultReaderEx(query))
			{
				if (reader.Read())
				{
					LetztesBestelldatum = reader.GetZephirDate("dateAusgang");
				}
				return LetztesBestelldatum;
			}
		}

		#region NurHauptLieferant
		private decimal GetLetzterEKP(bool NurHauptlieferant)
		{
			// LetzterEKP and LetzterEKPHauptlief each have their own cache slot while caching is on.
			if (CacheEKP && (NurHauptlieferant ? GetLetzterEKPHauptlief_Cached_Set : GetLetzterEKP_Cached_Set)) return NurHauptlieferant ? GetLetzterEKPHauptlief_Cached : GetLetzterEKP_Cached;

			if (NurHauptlieferant)
			{
				// Main-supplier path: the catalog entries for this article are checked, and only
				// those of the base article's supplier are used.
				Lieferantenkatalog[] katalog = Lieferantenkatalog.KatalogartikelFürArtikelLaden(ID);
				ZephirEinrichtung einrichtung = ZephirEinrichtung.GetEinrichtung();

				// The flag is set before the search, so a zero result at the end is also kept
				// while caching is on.
				GetLetzterEKPHauptlief_Cached_Set = CacheEKP;
				if (NurHauptlieferant && katalog.Length > 0)
				{
					foreach (Lieferantenkatalog lk in katalog)
					{
						// A base article without supplier matches no entry, and the result is 0.
						if (BasisArtikel.Lieferant != null && lk.Lieferant.ID == BasisArtikel.Lieferant.ID)
						{
							// The catalog's target price is used when it is nonzero and today lies
							// within its optional from/until window.
							if (lk.ZielEKP != 0
								&& (lk.PreisVom == null || lk.PreisVom <= dbConn.GetDate())
								&& (lk.PreisGültigBis == null || lk.PreisGültigBis >= dbConn.GetDate()))
							{
								if (lk.PreisVom != null)
								{
									LetztesHauptlieferantdatum = lk.PreisVom;
								}

								// List price converted to the article's purchase quantity and
								// unit: list price 12 per 10 units, EKMenge 1, both factors 1
								// gives 12 × 1 × 1 / (10 × 1) = 1.2, rounded to EinzelpreiseNKS
								// decimals.
								return GetLetzterEKPHauptlief_Cached = FMath.Round(lk.Listenpreis * BasisArtikel.EKMenge * BasisArtikel.FaktorEkZuLagerZurBerechnung
									   / (lk.MengeProPreis * WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog.GetFaktorEkZuLager(lk.ID)), einrichtung.EinzelpreiseNKS);
							}
							else
							{
								// Otherwise the catalog's scale prices are scanned from the last
								// to the first, and the first fixed-price entry valid today is
								// converted the same way.
								RabattCollection rc = RabattCollection.EinkaufKatalogartikelStaffelpreise(lk);
								if (rc.Rabatte.Length > 0)
								{
									for (int i = rc.Rabatte.Length - 1; i >= 0; i--)
									{
										if (rc.Rabatte[i].RabattTyp == RabattTyp.FestpreisAbMenge || rc.Rabatte[i].RabattTyp == RabattTyp.FestpreisBisMenge)
										{
											if (rc.Rabatte[i].IsGültig(dbConn.GetDate()))
											{
												if (lk.PreisVom != null)
												{
													LetztesHauptlieferantdatum = lk.PreisVom;
												}

												return GetLetzterEKPHauptlief_Cached = FMath.Round(rc.Rabatte[i].Wert * BasisArtikel.EKMenge * BasisArtikel.FaktorEkZuLagerZurBerechnung
													   / (rc.Rabatte[0].MengeProPreis * WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog.GetFaktorEkZuLager(lk.ID)), einrichtung.EinzelpreiseNKS);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// General path: the newest purchase invoice position with positive quantity for
				// this article, by date and then by document number.
				string query = "SELECT e.EinkaufArtikelPositionenID AS PosID,e.fpGesamtpreis,eb.BelegID AS BelegID,p.LieferantenArtikelstammID " +
				"FROM einkaufartikelpositionen e " +
				"JOIN bestellungartikelpositionen p ON e.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID " +
				"JOIN einkaufbeleg eb ON eb.BelegID=e.BelegID " +
				"WHERE e.fpMenge>0 AND p.ArtikelID=" + ID +
				" AND eb.BelegTyp=" + (int)BelegTyp.Eingangsrechnung +
				" ORDER BY eb.dateAusgang DESC,eb.BelegNummer DESC LIMIT 1";

				using (IDataReaderEx reader = dbConn.getResultReaderEx(query))
				{
					GetLetzterEKP_Cached_Set = CacheEKP;
					if (reader.Read() && !reader.IsDBNull("fpGesamtpreis"))
					{
						ZephirEinrichtung einrichtung = ZephirEinrichtung.GetEinrichtung();
						int belegID = reader.GetInt32("BelegID");
						int posID = reader.GetInt32("PosID");
						// The price comes from the position as loaded through its document head,
						// rounded to EinzelpreiseNKS decimals.
						FolgeArtikelPosition fap = new FolgeArtikelPosition(BelegController.BelegKopfLaden(belegID, null), posID);
						decimal epr = fap.VKpreis;
						return GetLetzterEKP_Cached = FMath.Round(epr, einrichtung.EinzelpreiseNKS);
					}
				}
			}

			// Nothing found yields 0, stored in the slot of the path taken.
			return NurHauptlieferant ? (GetLetzterEKPHauptlief_Cached = 0) : (GetLetzterEKP_Cached = 0);
		}
		#endregion

		public decimal GetMengeInLager(int LagerOrtID)
		{
			object result = dbConn.getScalar(
				"SELECT SUM(leo.fpMenge) FROM lagerplatz lp JOIN lagereinzelobjekte leo ON lp.LagerplatzID=leo.LagerplatzID" +
				" WHERE lp.LagerOrtID=" + LagerOrtID + " AND leo.VariantenID=" + variantenID);
			// A null result from getScalar gives 0.
			return (result != null ? Convert.ToDecimal(result) : 0);
		}

		public DateTime GetNächstenBestätigtenLiefertermin()
		{
			try
			{
				// Errors are reported through VerweisManager, and the method then returns an empty
				// DateTime, the same value as when no date exists.
				dbConn.EnableExceptions();
				//Nach vorgezogenen Lieferterminen suchen
				string sql = "SELECT MIN(bap.dateFaellig2) AS BestFaellig FROM lagerplanung lp " +
				"JOIN bestellungartikelpositionen bap ON bap.BestellungartikelPositionenID=lp.WaWiBelegPosID " +
				"WHERE lp.VariantenID=" + variantenID.ToString() + " AND lp.ePlanungstyp=" +
				((int)(Lagerplanung.LagerplanungsTyp.Bestellt))
				+ " AND bap.dateFaellig2>=" + DbTools.DateToDBValue(dbConn.GetDate().AddDays(-56));

				// Only planned orders with a confirmed date no more than 56 days before the
				// database date are considered; the earliest such date is returned.
				object o = dbConn.getScalar(sql);
				return o != null ? Convert.ToDateTime(o) : new DateTime();
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex);
			}

			return new DateTime();
		}

		public decimal GetSelbstkostenpreis(decimal EKP)
		{
			// EkZuschlag is applied first and the overhead surcharge from the stock setup to that
			// result.
			return FMath.ProzentAufschlagen(FMath.ProzentAufschlagen(EKP, EkZuschlag),
			   LagerEinrichtung.GetEinrichtung().GemeinkostenZuschlag);
		}

		public decimal GetVK(decimal BasisVK, BruttoNetto ZielBezug)
		{
			return GetVK(BasisVK, BasisArtikel.BruttoNetto, ZielBezug);
		}

		public decimal GetVK(decimal BasisVK, BruttoNetto BasisBezug, BruttoNetto ZielBezug)
		{
			// Equal bases return the value unchanged; otherwise the sales tax rate is removed or
			// added and the result rounded to EinzelpreiseNKS_VK decimals.
			if (BasisBezug == ZielBezug)
			{
				return BasisVK;
			}
			else
			{
				if (BasisBezug == BruttoNetto.Brutto
					&& ZielBezug == BruttoNetto.Netto)
				{
					return FMath.Round(
						FMath.BruttoSteuernAbschlagen(BasisVK, basisartikel.SteuerschlüsselVK.Steuersatz),
						ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK);
				}
				else
				{
					return FMath.Round(
						FMath.NettoSteuernAufschlagen(BasisVK, basisartikel.SteuerschlüsselVK.Steuersatz),
						ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK);
				}
			}
		}

		public int GetZuordnung()
		{
			// A nonzero column means production list, zero means demand list, and no row means not
			// assigned.
			IDataReaderEx reader = dbConn.getResultReaderEx(
				"SELECT bPPSArtikelInProduktionsliste FROM produktionsartikelzuordnung WHERE VariantenID=" + variantenID);
			if (reader.Read())
			{
				return reader.GetInt32("bPPSArtikelInProduktionsliste") != 0 ? PRODUKTIONSARTIKEL_IN_PRODUKTIONSLISTE : PRODUKTIONSARTIKEL_IN_BEDARFSSLISTE;
			}
			return PRODUKTIONSARTIKEL_NICHT_ZUGEWIESEN;
		}

		public List<ProduktionsartikelLagerInfo> GetZuordnungshistorie()
		{
			List<ProduktionsartikelLagerInfo> returnValue = new List<ProduktionsartikelLagerInfo>();

			// At most the 50 newest history entries, highest position first.
			IDataReaderEx reader = dbConn.getResultReaderEx(string.Format("SELECT * FROM produktionsartikelzuordnunghistorie WHERE VariantenID={0} ORDER BY Position DESC LIMIT 50", ID));
			while (reader.Read())
			{
				ProduktionsartikelLagerInfo p = new ProduktionsartikelLagerInfo();

				// aEditiergrund holds the assignment digit followed by the reason, as written by
				// SetZuordung: "1Engpass" gives Zuordnung 1 and reason "Engpass"; any first
				// character other than '0' or '1' maps to 2.
				string editgrund = reader.GetString("aEditiergrund");
				if (editgrund.Length > 0)
				{
					if (editgrund[0] == '0')
					{
						p.Zuordnung = 0;
					}
					else if (editgrund[0] == '1')
					{
						p.Zuordnung = 1;
					}
					else
					{
						p.Zuordnung = 2;
					}
					p.Begründung = editgrund.Substring(1);
				}
				p.Nutzer = reader.GetString("aUsername");
				p.DateErstellt = reader.GetDateTime("dateErstellt");

				p.Min = reader.GetDecimal("fpMinbestand");
				p.Max = reader.GetDecimal("fpMaxbestand");
				p.Norm = reader.GetDecimal("fpNormbestand");
				p.Bestand = reader.GetDecimal("fpBestand");
				p.Bestellt = reader.GetDecimal("fpBestellt");
				p.BestelltAbruf = reader.GetDecimal("fpAbrufBestellungen");
				p.Verfügt = reader.GetDecimal("fpVerfuegt");
				p.VerfügtAbruf = reader.GetDecimal("fpAbrufAuftraege");
				p.InProduktionGesamt = reader.GetDecimal("fpInProduktion");
				p.Reserviert = reader.GetDecimal("fpReserviert");
				p.PPSEinheitString = reader.GetString("aPPSEinheit");
				p.VKEinheitString = reader.GetString("aVKEinheit");
				p.FaktorLagerZuPPS = reader.GetDecimal("fpFaktorVKzuPPS");

				returnValue.Add(p);
			}
			return returnValue;
		}

		private void Insert()
		{
			// A new GUID serves as placeholder article number until Save writes the real one; the
			// generated ID becomes this variant's ID and a zero technology or tool ID is stored as
			// NULL.
			variantenID = dbConn.InsertValues_ID("varianten",
			   new Parameter("BasisArtikelID", basisartikel.ID),
			   new Parameter("aArtikelnummer", Guid.NewGuid().ToString()),
			   new Parameter("aAddon", Addon),
			   new Parameter("technologieID", DbConnection.NullsafeInt(technologieID)),
			   new Parameter("werkzeugID", DbConnection.NullsafeInt(werkzeugID)));

			isnew = true;
		}

		public void InventurwertBerechnen()
		{
			// Multiplies the current value each time it is called, so two calls apply the factors
			// twice: 2 × VKMenge 10 × factor 1 gives 20, and a second call 200.
			Inventurwert = Inventurwert * BasisArtikel.VKMenge * BasisArtikel.FaktorLagerZuPPS;
		}

		public void LagerführungLöschen()
		{
			try
			{
				// Stock objects and stock variants are deleted, planning entries lose their place
				// and the stored stock becomes 0, all in one transaction.
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteMultipleRows("lagereinzelobjekte", "VariantenID=" + variantenID);
				dbConn.DeleteMultipleRows("lagervariante", "VariantenID=" + variantenID);
				dbConn.nonquery(string.Format("UPDATE lagerplanung SET LagerplatzID=NULL WHERE VariantenID={0}", variantenID));
				LagerVarianten.Clear();
				// Stock is reset to 0 for this variant only.
				dbConn.UpdateValues("varianten", "VariantenID=" + variantenID, new Parameter(Fenvito.Dal.Schema.Tables.Varianten.fpBestand, 0));
				// Net movement per place, counting movement type 0 as negative and others as
				// positive; places that already net to zero are left out.
				DatabaseLibrary.ZephirDataTable dt = new DatabaseLibrary.ZephirDataTable(dbConn, @"SELECT SUM(fpMenge*(IF(bBewegungTyp=0,-1,1))) AS fpMenge,LagerPlatzID
 FROM lagerbewegung WHERE VariantenID=" + variantenID + @"
 GROUP BY LagerPlatzID
 HAVING fpMenge<>0");
				string sVollName = User.Current.VollName;
				dt.First();
				while (!dt.EOF)
				{
					decimal f_Bestand = dt.GetDecimal("fpMenge");
					int n_LagerPlatzID = dt.GetInt32("LagerplatzID");
					// A counter-movement brings each place to zero: a net of +5 is answered with
					// type 0 and quantity 5, a net of −3 with type 1 and quantity 3.
					dbConn.InsertValues("lagerbewegung",
						new Parameter("aArtikelnummer", artikelnummer),
						new Parameter("VariantenID", variantenID),
						new Parameter("LagerplatzID", n_LagerPlatzID),
						new Parameter("aLagerBez", LagerManager.GetLagerPlatz(n_LagerPlatzID).FullName),
						new Parameter("aBelegTyp", "Lagerbewegungskorrektur"),
						new Parameter("aText", "Lagerführung wurde deaktiviert"),
						new Parameter("bBewegungTyp", (f_Bestand > 0) ? 0 : 1),
						new Parameter("fpMenge", Math.Abs(f_Bestand)),
						new Parameter("eBewegungsBereich", 4),
						new Parameter("aUsername", sVollName));

					dt.Next();
				}

				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				// Errors are rolled back and reported but not rethrown, so the caller sees a
				// normal return.
				dbConn.Rollback_OBSOLETE();
				VerweisManager.SendException(ex);
			}
		}

		public bool LagerobjekteSindVorhanden()
		{
			// Counts stock objects with a nonzero quantity that are neither zero-flagged nor tied
			// to a FAPID.
			object o = dbConn.getScalar("SELECT COUNT(*) FROM lagereinzelobjekte WHERE xNullMengeFlag=0 AND fpMenge<>0 AND FAPID IS NULL AND VariantenID=" + ID);
			return o != null && Convert.ToInt32(o) != 0;
		}

		public void Load()
		{
			Load(false);
		}

		/// <param name="UnknownVarID">Wenn dieser Param true ist wird die VarianteID nicht aus der Datenbank gelesen. Vielmehr wird die VarianteID dazu verwendet einen Ladevorgang einzuleiten, nach dem erfolgreichen Ladevorgang wird die VariantenID aus der Datenbank gelesen.</param>
		internal int Load(bool UnknownVarID)
		{
			// The variant registers with the base article first, and the connection is switched to
			// the current one.
			basisartikel.AddVariante(this);
			dbConn = DbConnection.Current;

			try
			{
				// Loading goes through many setters; with History off they record nothing.
				History.Enabled = false;

				//Wenn die Variante unbekannt ist, wird über den Basisartikel nach aVerkaufKonsignation / aEinkaufKonsignation gesucht
				string query = UnknownVarID ?
					"SELECT v.*,b.bVerkaufKonsignation,b.bEinkaufKonsignation" +
					" FROM varianten v,basisartikel b WHERE v.BasisArtikelID=" + basisartikel.ID + " AND v.BasisArtikelID=b.BasisArtikelID" +
					" ORDER BY v.VariantenID ASC LIMIT 1"
					: "SELECT *,b.bVerkaufKonsignation,b.bEinkaufKonsignation FROM varianten v" +
					" JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID WHERE VariantenID=" + variantenID;

				// The known-ID query reads the row by VariantenID; both queries join basisartikel
				// only for the consignment flags.
				using (IDataReaderEx reader = dbConn.getResultReaderEx(query))
				{
					if (!reader.Read())
					{
						// A missing row raises ZephirRecordNotFoundException, which the catch
						// below wraps in an ApplicationException.
						throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Artikel '{0}' wurde nicht gefunden", QualifizierteNummer));
					}

					if (UnknownVarID)
					{
						variantenID = reader.GetInt32("VariantenID");
						Trace.WriteLine(variantenID, "VariantenID");
					}

					VerkaufKonsignation = reader.GetBoolean("bVerkaufKonsignation");
					EinkaufKonsignation = reader.GetBoolean("bEinkaufKonsignation");

					Artikelnummer = reader.GetString("aArtikelnummer");
					Artikelnummer2 = reader.GetString("aArtikelnummer2");
					ArtikelbezeichnungID = reader.GetNullsafeInt("ArtikelbezeichnungID", 0);
					Artikelbezeichnung2ID = reader.GetNullsafeInt("Artikelbezeichnung2ID", 0);
					Herstellernummer = reader.GetString("aHerstellernummer");
					Bezeichnung = reader.GetString("aBez");
					Beschreibung = reader.GetString("aBeschr");
					Löschsperre = reader.GetBoolean("bLoeschsperre");
					standardLagerID = reader.GetNullsafeInt("DefaultLagerplatzID", 0);

					EkZuschlag = reader.GetDecimal("fpZuschlag");
					letzterekp = reader.GetDecimal("fpLetzterEKP");
					letzterekphauptlief = reader.GetDecimal("fpLetzterEKPHauptlief");
					DateLetzterEKP = reader.GetZephirDate("dateLetzterEKP");
					EKPmanuell = reader.GetDecimal("fpEKPmanuell");
					Tendenz = reader.GetDecimal("fpTendenz");
					DateTendenz = reader.GetZephirDate("dateTendenz");
					DateSchema = reader.GetZephirDate("dateSchema");
					Inventurwert = reader.GetDecimal("fpInventurWert");
					InventurAbschluss = reader.GetZephirDate("dateInventurAbschluss");
					Aktionspreis = reader.GetDecimal("fpAktionspreis");
					AktionspreisGültigVon = reader.GetZephirDate("dateAPGueltigVon");
					AktionspreisGültigBis = reader.GetZephirDate("dateAPGueltigBis");
					GültigAb = reader.GetZephirDate("dateGueltigVon");
					GültigBis = reader.GetZephirDate("dateGueltigBis");
					barcode = reader.GetString("aBarcode");
					höhe = reader.GetWertEinheit("fpHoehe");
					länge = reader.GetWertEinheit("fpLaenge");
					breite = reader.GetWertEinheit("fpBreite");
					gewichtEinzel = reader.GetWertEinheit("fpGewicht");
					string tempAddOn = reader.GetString("aAddon");
					// Only an empty stored Addon marks the default variant.
					isDefault = tempAddOn == "";
					VorlaufBestellung = reader.GetWertEinheit("fpOffsetBestell");
					abcTypDisposition = reader.GetString("eABCTyp");
					disposTyp = WaWi.Artikel.Auswertung.DispositionsAbcAnalyse.Dispositionsart.GetByID(reader.GetInt32("eDispositionsTyp"));
					abc = reader.GetString("aABC");
					technologieID = reader.GetNullsafeInt("technologieID", 0);
					werkzeugID = reader.GetNullsafeInt("werkzeugID", 0);
					Gebindeverwaltung = reader.GetBoolean("bGebinde");

					// With a NULL test plan the field keeps its previous value, 0 for a fresh
					// object.
					if (!reader.IsDBNull("pruefplanID"))
					{
						prüfplanID = reader.GetInt32("PruefplanID");
					}

					bestand = reader.GetDecimal("fpBestand");
					verfügt = reader.GetDecimal("fpVerfuegt");
					bestellt = reader.GetDecimal("fpBestellt");
					produziert = reader.GetDecimal("fpProduziert");
					retoureEK = reader.GetNullsafeDecimal("fpRetoureEK");
					retoureVK = reader.GetNullsafeDecimal("fpRetoureVK");
					reserviert = reader.GetNullsafeDecimal("fpReserviert");
				}
			}
			catch (Exception e)
			{
				// Every loading error, including a missing row, reaches the caller as an
				// ApplicationException with the original as inner exception.
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Artikels #{0}\" aufgetreten", QualifizierteNummer), e);
			}
			finally
			{
				History.Enabled = true;
			}

			return variantenID;
		}

		public void LoadWerkzeugID()
		{
			if (ID > 0)
			{
				string query = string.Format("SELECT WerkzeugID FROM varianten WHERE VariantenID={0}", ID);
				using (IDataReaderEx reader = dbConn.getResultReaderEx(query))
				{
					// No row leaves WerkzeugID at 0; the value goes through the setter and so is
					// not logged.
					WerkzeugID = reader.Read() ? reader.GetNullsafeInt("WerkzeugID", 0) : 0;
				}
			}
		}

		public void NummernvorhandenAbfrage_Effizient_CacheLöschen()
		{
			// The next *_Effizient call queries the database again.
			seriennummernSindVorhanden_Effizient = 2;
			chargennummernSindVorhanden_Effizient = 2;
			zeichnungsnummernSindVorhanden_Effizient = 2;
		}

		public void Discard()
		{
			// A row that was inserted but never saved is deleted; the history is dropped in every
			// case.
			if (isnew)
			{
				Delete();
			}
			History.Delete();
		}

		public void Save()
		{
			// Only a new default variant keeps its running number and reserves it; every other
			// variant gets QualifizierteNummer before writing.
			if (IsDefault)
			{
				if (IsNew)
				{
					lfdnr.Save(Artikelnummer);
				}
				else
				{
					Artikelnummer = QualifizierteNummer;
				}
			}
			else
			{
				Artikelnummer = QualifizierteNummer;
			}

			bool cacheEKPtemp = CacheEKP;
			bool success = true;
			try
			{
				// Caching is forced on so LetzterEKP, LetzterEKPHauptlief and EP, which reach the
				// database, are computed at most once each while the parameters are built.
				CacheEKP = true;

				dbConn.BeginTransaction_OBSOLETE();
				// A test plan ID of 0 or less is stored as NULL.
				Parameter prüfplanParameter = prüfplanID <= 0 ? new Parameter("PruefplanID", null) :
					new Parameter("PruefplanID", prüfplanID);

				// An empty article number is rejected as a duplicate entry, and the catch below
				// turns it into the message that the number must not be empty.
				if (Artikelnummer == "")
				{
					throw new ZephirDuplicateEntryException();
				}

				// The multilingual texts are saved first, inside the same transaction as the row.
				if (ArtikelbezeichnungSprachvarianten != null)
				{
					ArtikelbezeichnungSprachvarianten.Save();
				}
				if (Artikelbezeichnung2Sprachvarianten != null)
				{
					Artikelbezeichnung2Sprachvarianten.Save();
				}

				// PreisListe[0] is read before PL[1] to PL[5], so the array is loaded when it was
				// still null. fpEP goes through EKP and throws for EkpNeu or unknown schemes.
				List<Parameter> parameter = new List<Parameter>
				{
					new Parameter("aArtikelnummer", Artikelnummer),
					new Parameter("aArtikelnummer2", Artikelnummer2),
					new Parameter("ArtikelbezeichnungID", ArtikelbezeichnungSprachvarianten),
					new Parameter("Artikelbezeichnung2ID", Artikelbezeichnung2Sprachvarianten),
					new Parameter("aHerstellernummer", Herstellernummer),
					new Parameter("aAddon", Addon),
					new Parameter("aBez", Bezeichnung),
					new Parameter("aBeschr", Beschreibung),
					new Parameter("fpAktionspreis", Aktionspreis),
					new Parameter("dateAPGueltigVon", AktionspreisGültigVon),
					new Parameter("dateAPGueltigBis", AktionspreisGültigBis),
					new Parameter("fpLetzterEKP", LetzterEKP),
					new Parameter("fpLetzterEKPHauptlief", LetzterEKPHauptlief),
					new Parameter("dateSchema", DateSchema),
					new Parameter("dateTendenz", DateTendenz),
					new Parameter("DefaultLagerplatzID", DbConnection.NullsafeInt(standardLagerID)),
					new Parameter("fpInventurWert", Inventurwert),
					new Parameter("dateInventurAbschluss", InventurAbschluss),
					new Parameter("fpTendenz", Tendenz),
					new Parameter("fpEKPmanuell", EKPmanuell),
					new Parameter("bLoeschsperre", Löschsperre),
					new Parameter("aBarcode", barcode),
					new Parameter("dateGueltigVon", GültigAb),
					new Parameter("dateGueltigBis", GültigBis),
					new Parameter("fpZuschlag", EkZuschlag),
					new Parameter("fpEP", EP),
					new Parameter("fpPL1", PreisListe[0]),
					new Parameter("fpPL2", PL[1]),
					new Parameter("fpPL3", PL[2]),
					new Parameter("fpPL4", PL[3]),
					new Parameter("fpPL5", PL[4]),
					new Parameter("fpPL6", PL[5]),
					new WertParameter("fpOffsetBestell", VorlaufBestellung),
					new EinheitParameter("fpOffsetBestellWE", VorlaufBestellung),
					new Parameter("eDispositionsTyp", disposTyp),
					new Parameter("aABC", abc),
					new Parameter("eABCTyp", abcTypDisposition),
					new Parameter("technologieID", DbConnection.NullsafeInt(technologieID)),
					new Parameter("werkzeugID", DbConnection.NullsafeInt(werkzeugID)),
					new Parameter("bGebinde", Gebindeverwaltung),
					new Parameter("aBasisartikelArtikelnummer", basisartikel.DefaultVariante.Artikelnummer),
					prüfplanParameter
				};

				// Each dimension expands into several parameters for value and unit.
				parameter.AddRange(WertEinheitParameter.ParameterArray("fpHoehe", höhe));
				parameter.AddRange(WertEinheitParameter.ParameterArray("fpLaenge", länge));
				parameter.AddRange(WertEinheitParameter.ParameterArray("fpBreite", breite));
				parameter.AddRange(WertEinheitParameter.ParameterArray("fpGewicht", gewichtEinzel));

				dbConn.UpdateValues("varianten", "VariantenID=" + variantenID, parameter.ToArray());

				// Each set option value saves itself; null slots are skipped.
				foreach (VariantenOptionsWert2 w in OptionsWerte.Values)
				{
					if (w != null)
					{
						w.Save();
					}
				}

				// The technology follows the base article only for a default production variant
				// whose base article has UpdateTechnologie set.
				if (IsDefault
					&& BasisArtikel.ArtikelTyp == ArtikelTyp.Produktionsartikel
					&& BasisArtikel.UpdateTechnologie)
				{
					ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pps, "PPS.Planung.Technologien.Technologie", "UpdateTechnologieFromBasisArtikel", technologieID, BasisArtikel);
				}

				// The object stops counting as new before the history is saved and the transaction
				// committed.
				isnew = false;
				History.Save();
				dbConn.Commit_OBSOLETE();
			}
			catch (ZephirDuplicateEntryException ex)
			{
				dbConn.Rollback_OBSOLETE();
				// The message depends on the cause: an empty number or a number that already
				// exists.
				throw Artikelnummer == "" ? new ZephirDuplicateEntryException(Sprachtools.Translate("Die Artikelnummer darf nicht leer sein."), ex) : new ZephirDuplicateEntryException(Sprachtools.Translate("Ein Artikel mit dieser Nummer existiert bereits."), ex);
			}
			catch (Exception e)
			{
				// Other errors are rolled back and reported through VerweisManager, and Save then
				// returns normally.
				dbConn.Rollback_OBSOLETE();
				if (success)
				{
					VerweisManager.SendException(e);
				}
			}
			finally
			{
				// Caching is restored and the modified flag cleared even when Save failed.
				CacheEKP = cacheEKPtemp;
				modified = false;
			}
		}

		public void SaveTechnologieID(int TechID)
		{
			if (ID > 0)
			{
				// Updates only saved variants; an ID of 0 is written as NULL, and the field
				// changes only after the update.
				dbConn.nonquery(string.Format("UPDATE varianten SET TechnologieID={0} WHERE VariantenID={1}",
					TechID == 0 ? "NULL" : TechID.ToString(), variantenID));
				technologieID = TechID;
			}
		}

		public void SaveWerkzeugID(int WZID)
		{
			if (ID > 0)
			{
				dbConn.nonquery(string.Format("UPDATE varianten SET WerkzeugID={0} WHERE VariantenID={1}",
					WZID == 0 ? "NULL" : WZID.ToString(), variantenID));
				werkzeugID = WZID;
			}
		}

		public void SeriennummernLöschen()
		{
			dbConn.nonquery(string.Format("UPDATE lagereinzelobjekte SET aSeriennummer='' WHERE VariantenID={0}", variantenID));
		}

		public bool SeriennummernSindVorhanden()
		{
			return Convert.ToInt32(dbConn.getScalar(string.Format("SELECT COUNT(*) FROM lagereinzelobjekte WHERE aSeriennummer<>'' AND VariantenID={0}", variantenID))) > 0;
		}

		public void SetModified()
		{
			modified = true;
		}

		public void SetOption(int Index, ArtikelOptionsWert2 AOW)
		{
			// Index must already be a key in the list, because reading a missing key of a
			// SortedList throws; the previous value is deleted before it is replaced.
			if (variantenOptionsWerte[Index] != null)
			{
				variantenOptionsWerte[Index].Delete();
			}
			variantenOptionsWerte[Index] = new VariantenOptionsWert2(User, this, AOW);
		}

		internal void SetVariantenID(int VariantenID)
		{
			// Changes only the in-memory ID; the row is not touched.
			variantenID = VariantenID;
		}

		public void SetZuordung(ProduktionsartikelLagerInfo Pali)
		{
			// The current assignment is replaced: the old row is deleted and a new one written
			// only for Zuordnung 0 or 1.
			dbConn.nonquery(string.Format("DELETE FROM produktionsartikelzuordnung WHERE VariantenID={0}", ID));
			if (Pali.Zuordnung == 1 || Pali.Zuordnung == 0)
			{
				dbConn.nonquery(string.Format("INSERT INTO produktionsartikelzuordnung (VariantenID,bPPSArtikelInProduktionsliste) VALUES ({0},{1})", ID, Pali.Zuordnung));
			}
			int tempPosition = 1;
			// The history position continues from the highest existing one, or starts at 1 when
			// there is none.
			IDataReaderEx reader = dbConn.getResultReaderEx(string.Format("SELECT MAX(Position) AS Position FROM produktionsartikelzuordnunghistorie WHERE VariantenID={0}", ID));
			if (reader.Read() && !reader.IsDBNull("Position"))
			{
				tempPosition = 1 + reader.GetInt32("Position");
			}
			// The assignment digit is stored in front of the reason, e.g. Zuordnung 1 and reason
			// "Engpass" give "1Engpass", which GetZuordnungshistorie splits again.
			dbConn.InsertValues_ID("produktionsartikelzuordnunghistorie",
			   new Parameter("VariantenID", ID),
			   new Parameter("Position", tempPosition),
			   new Parameter("aUsername", Pali.Nutzer),
			   new Parameter("aEditiergrund", Pali.Zuordnung + Pali.Begründung),
			   new Parameter("dateErstellt", DateTime.Now),
			   new Parameter("fpMinbestand", Pali.Min),
			   new Parameter("fpNormbestand", Pali.Norm),
			   new Parameter("fpMaxbestand", Pali.Max),
			   new Parameter("fpBestand", Pali.Bestand),
			   new Parameter("fpBestellt", Pali.Bestellt),
			   new Parameter("fpVerfuegt", Pali.Verfügt),
			   new Parameter("fpAbrufBestellungen", Pali.BestelltAbruf),
			   new Parameter("fpAbrufAuftraege", Pali.VerfügtAbruf),
			   new Parameter("fpReserviert", Pali.Reserviert),
			   new Parameter("fpInProduktion", Pali.InProduktionGesamt),
			   new Parameter("fpFaktorVKzuPPS", Pali.FaktorLagerZuPPS),
			   new Parameter("aPPSEinheit", Pali.PPSEinheitString),
			   new Parameter("aVKEinheit", Pali.VKEinheitString));
		}

		private void SindNummernVorhanden()
		{
			// One query returns three counts as the columns s, c and z: serial numbers, batch
			// numbers, and drawing numbers or versions.
			string Query = "SELECT s.s,c.c,z.z FROM " +
			   string.Format("(SELECT COUNT(*) AS s FROM lagereinzelobjekte WHERE aSeriennummer<>'' AND VariantenID={0}) AS s,",
			   variantenID) +
			   string.Format("(SELECT COUNT(*) AS c FROM lagereinzelobjekte WHERE aChargennummer<>'' AND VariantenID={0}) AS c,",
			   variantenID) +
			   string.Format("(SELECT COUNT(*) AS z FROM lagereinzelobjekte WHERE (aZeichnungsnummer<>'' OR aVersion<>'') AND VariantenID={0}) AS z",
			   variantenID);

			IDataReaderEx reader = dbConn.getResultReaderEx(Query);

			if (reader.Read())
			{
				// A count of 0 stores 1 (none), anything else 0 (present); with no result row all
				// three become 1.
				seriennummernSindVorhanden_Effizient = reader.GetInt32("s") == 0 ? 1 : 0;
				chargennummernSindVorhanden_Effizient = reader.GetInt32("c") == 0 ? 1 : 0;
				zeichnungsnummernSindVorhanden_Effizient = reader.GetInt32("z") == 0 ? 1 : 0;
			}
			else
			{
				seriennummernSindVorhanden_Effizient = 1;
				chargennummernSindVorhanden_Effizient = 1;
				zeichnungsnummernSindVorhanden_Effizient = 1;
			}
		}

		public bool TechPosAbgleich()
		{
			// For VariantenID 1 nothing is updated and the method returns true.
			if (variantenID != 1)
			{
				int lieferantID = 0; // 0 entspricht NULL.
				// Lead time defaults to 0 minutes; VorlaufBestellung replaces it only when its
				// unit belongs to the same category as minutes.
				WertEinheit lieferzeit = new WertEinheit(0, EinheitenTabelle.GetEinheitByID((int)agTimeUnit.Minutes));

				if (basisartikel.Lieferant != null)
				{
					lieferantID = basisartikel.Lieferant.ID;
				}

				if (VorlaufBestellung != null)
				{
					if (VorlaufBestellung.AktEinheit.Kategorie == lieferzeit.AktEinheit.Kategorie)
					{
						lieferzeit = VorlaufBestellung;
					}
				}


                List<int> lTechIDs = new List<int>();
				// Parent technologies whose positions use this variant as material.
				string w = @"SELECT ObertechnologieID FROM techposmatzuordnung WHERE VariantenID=" + VariantenID;
                using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(w))
                {
                    while (dr.Read())
                    {
						lTechIDs.Add(dr.GetInt32("obertechnologieid"));
                    }
                }
                // Only parents whose top technology has Kopienummer 0 remain; with none left the
                // method returns false without writing.
                lTechIDs = GetNichtFATechnologien(lTechIDs);



				if (lTechIDs.Count == 0)
                {
					return false;
                }

				// EKP, lead time and supplier ID are written; a base article without supplier
				// gives LieferantID 0.
				string query = "UPDATE techposmatzuordnung SET " +
									" fpEKP=" + DbTools.ValueToDBValue(EKP) +
									",fpLieferzeit=" + DbTools.ValueToDBValue(lieferzeit.Wert) +
									",fpLieferzeitWE=" + lieferzeit.AktEinheit.ID +
									",LieferantID=" + lieferantID;

				// The list starts with 0 so the IN clause is never empty.
				string w2 = string.Format(" WHERE VariantenID={0} AND ObertechnologieID IN (0", variantenID);
                foreach (int i in lTechIDs)
                {
					w2 += "," + i;
                }

				dbConn.nonquery(query + w2 + ")");


				// When the variant has its own technology, that technology's stock withdrawal
				// positions within the same parents are updated as well.
				if (technologieID != 0)
				{

					w2 = string.Format(" WHERE TechnologieID={0} AND bLagerentnahme=1 AND ObertechnologieID IN (0", technologieID);
					foreach (int i in lTechIDs)
					{
						w2 += "," + i;
					}
					dbConn.nonquery(query + w2 + ")");
				}
			}
			return true;
		}

		public override string ToString()
		{
			// Second number and description appear only when not empty, e.g.
			// "1000/A-77-Schraube/M4" or "1000-Schraube".
			return Artikelnummer + (Artikelnummer2 != "" ? "/" + Artikelnummer2 : "") + "-" + Bezeichnung + (Beschreibung != "" ? "/" + Beschreibung : "");
		}

		private void UpdateHistory(string Feld, object OldValue, object NewValue)
		{
			History.OnUpdateValue(Feld, OldValue, NewValue);
		}

		public void VerwerfenGebinde()
		{
			// Containers and their definitions are deleted only when container management is off
			// on this variant, containers first.
			if (this.Gebindeverwaltung == false)
			{
				if (!(Gebindedefinitionen == null && Gebindeliste == null))
				{
					if (Gebindeliste != null && Gebindeliste.Count > 0)
					{
						foreach (Gebinde gebinde in Gebindeliste)
						{
							gebinde.Delete();
						}
					}
					if (Gebindedefinitionen != null && Gebindedefinitionen.Count > 0)
					{
						foreach (Gebindedefinition gd in Gebindedefinitionen)
						{
							gd.Löschen(dbConn);
						}
					}
				}
			}
		}

		public bool WerkzeugSchonZugeordnet(int WZID, ref string Artikelnummer, ref string Artikelbezeichnung)
		{
			// Only the first row for this tool is checked; when it belongs to another variant, its
			// number and name are returned through the ref parameters.
			string query = string.Format("SELECT VariantenID,aArtikelnummer,aBez FROM varianten WHERE WerkzeugID={0}", WZID);
			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(query))
			{
				if (reader.Read() && reader.GetInt32("VariantenID") != ID)
				{
					Artikelnummer = reader.GetString("aArtikelnummer");
					Artikelbezeichnung = reader.GetString("aBez");
					return true;
				}
			}
			return false;
		}

		public void ZeichnungsnummernLöschen()
		{
			// Clears drawing number and version on every stock object of this variant.
			dbConn.nonquery("UPDATE lagereinzelobjekte SET aZeichnungsnummer='',aVersion='' WHERE VariantenID=" + variantenID);
		}

		public bool ZeichnungsnummernSindVorhanden()
		{
			return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM lagereinzelobjekte WHERE (aZeichnungsnummer<>'' OR aVersion<>'') AND VariantenID=" + variantenID)) > 0;
		}

		public static LaufnummerAlpha ArtikelNummerVorschlagen()
		{
			// Suggests the next article number for varianten.aArtikelnummer; callers reserve it
			// with Save on the returned object.
			return new LaufnummerAlpha(NummerTyp.Artikelnummer, "varianten", "aArtikelnummer", null, true);
		}

		public static decimal FaktorBerechnen(decimal EK, decimal VK)
		{
			// Ratio of purchase to sales price, e.g. 30 / 60 = 0.5; a sales price of 0 gives 0.
			if (VK == 0)
			{
				return 0;
			}
			else
			{
				return EK / VK;
			}
		}

		public static string GetArtikelnummer(int VariantenID)
		{
			// An empty string when no row exists.
			object o = DbConnection.Current.getScalar(string.Format("SELECT aArtikelnummer FROM varianten WHERE VariantenID={0}", VariantenID));
			return o != null ? o.ToString() : "";
		}

		public static string GetBezeichnung(int VariantenID)
		{
			object result = DbConnection.Current.getScalar(string.Format("SELECT aBez FROM varianten WHERE VariantenID={0}", VariantenID));
			return result != null ? result.ToString() : "";
		}

		public static string GetBezeichnung2(string ArtikelNummer)
		{
			// Returns the description column, looked up by article number.
			object result = DbConnection.Current.getScalar("SELECT aBeschr FROM varianten WHERE aArtikelnummer=?", new Parameter("aArtikelnummer", ArtikelNummer));
			return result != null ? result.ToString() : "";
		}

		/// <summary>
		/// Gibt die KalkmengenstaffelID der Produktionsartikel benötigten Staffelkalkuliationen wieder.
		/// </summary>
		/// <returns></returns>
		public int[] GetKalkmengenstaffelIDs(WertEinheit Menge, ref bool TechZertifiziert)
		{
			List<int> mengenstaffelIDs = new List<int>();

			// Only production articles have scales; other types return an empty array and leave
			// TechZertifiziert unchanged.
			if (basisartikel.ArtikelTyp == ArtikelTyp.Produktionsartikel)
			{
				//Gibt die zu verwendeten Mengenstaffeln des aktuellen Standards zurück.
				using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT MengeAb,MengeAbWE,KalkmengenstaffelID FROM kalkmengenstaffel ks JOIN kalkulation k ON ks.KalkulationsID=k.KalkulationsID AND k.bAktuell=1 JOIN varianten v ON k.TechnologieID=v.TechnologieID AND VariantenID=" + variantenID + " ORDER BY KalkmengenstaffelID"))
				{
					while (reader.Read())
					{
						if (Menge == null)
						{
							mengenstaffelIDs.Add(reader.GetInt32("KalkmengenstaffelID"));
						}
						else
						{
							WertEinheit akt = reader.GetWertEinheit("MengeAb");
							try
							{
								// A scale is kept when its MengeAb equals the requested quantity
								// after rounding the difference to 8 decimals; an error in the
								// subtraction is reported and that scale skipped. A null quantity
								// keeps all scales of the current calculation.
								akt = akt - Menge;
								if (Math.Round(akt.Wert, 8) == 0)
								{
									mengenstaffelIDs.Add(reader.GetInt32("KalkmengenstaffelID"));
								}
							}
							catch (Exception ex)
							{
								VerweisManager.SendException(ex);
							}

						}
					}
				}

				// The technology's status converted to a boolean becomes the certification flag.
				TechZertifiziert = Convert.ToBoolean(dbConn.getScalar(string.Format("SELECT eStatus FROM technologie WHERE TechnologieID={0}", technologieID)));
			}

			return mengenstaffelIDs.ToArray();
		}
		public static EkpEintrag[] GetLetzteEKPs(int VariantenID)
		{
			// The net unit price applies the position and document discounts one after the other:
			// 100 with 10% and 5% gives 100 × 0.9 × 0.95 = 85.5. Rows are ordered newest first,
			// smaller quantities first within a date.
			string query = "SELECT e.fpEinzelpreis*(1-e.fpRabatt*0.01)*(1-eb.fpRabatt*0.01) AS fpEinzelpreis" +
				",e.fpMenge,eb.aLieferantenBez,eb.dateAusgang,ekf.fpEKMenge,ekf.EkEinheitID,p.eEinheitModus,ekf.fpFaktorEkZuVk,ekf.bFaktorVkZuEk,p.LieferantenartikelstammID " +
			"FROM einkaufartikelpositionen e " +
			"JOIN bestellungartikelpositionen p ON e.BestellungArtikelPositionenID=p.BestellungArtikelPositionenID AND p.ArtikelID=" + VariantenID +
			" JOIN einkaufbeleg eb ON eb.BelegID=e.BelegID AND eb.BelegTyp=" + (int)BelegTyp.Eingangsrechnung +
			" JOIN einkauffaktor ekf ON p.EKFaktorID=ekf.EKFaktorID " +
			"WHERE e.fpMenge>0 " +
			"ORDER BY eb.dateAusgang DESC,e.fpMenge ASC";
			List<EkpEintrag> returnValue = new List<EkpEintrag>();
			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(query))
			{
				while (reader.Read())
				{
					// fpFaktorEkZuVk becomes FaktorEkZuLager, LieferantenartikelstammID the
					// catalog ID (0 for NULL), and bFaktorVkZuEk the boolean flag.
					EkpEintrag eintrag = new EkpEintrag(
						reader.GetDateTime("dateAusgang"),
						reader.GetString("aLieferantenBez"),
						reader.GetDecimal("fpEinzelpreis"),
						reader.GetDecimal("fpMenge"),
						reader.GetDecimal("fpEKMenge"),
						new WaWiEinheit(EinheitenTabelle.GetEinheitByID(reader.GetInt32("EkEinheitID")),
							(WaWiEinheitModus)reader.GetInt32("eEinheitModus")),
						reader.GetDecimal("fpFaktorEkZuVk"),
						reader.GetNullsafeInt("LieferantenartikelstammID", 0),
						reader.GetBoolean("bFaktorVkZuEk"));

					returnValue.Add(eintrag);
				}
			}

			return returnValue.ToArray();
		}

		public static decimal GetMengeInLagerAusDB(int ArtikelID, int LagerOrtID)
		{
			object result = DbConnection.Current.getScalar(
				"SELECT SUM(leo.fpMenge) FROM lagerplatz lp JOIN lagereinzelobjekte leo ON lp.LagerplatzID=leo.LagerplatzID" +
				string.Format(" WHERE lp.LagerOrtID={0} AND leo.VariantenID={1}", LagerOrtID, ArtikelID));

			return result != null ? Convert.ToDecimal(result) : 0;
		}

		private static List<int> GetNichtFATechnologien(List<int> QuellIDs)
		{
			// Maps each given technology ID to its top technology and returns the given IDs whose
			// top technology has Kopienummer 0; an empty input returns an empty list without
			// queries.
			if (QuellIDs == null || QuellIDs.Count == 0)
			{
				return new List<int>();
			}
			Dictionary<int, int> dict = new Dictionary<int, int>();
			List<int> lWorkerIDs = new List<int>();
			List<int> lResult = new List<int>();
			for (int i = 0; i < QuellIDs.Count; i++)
			{
				lWorkerIDs.Add(QuellIDs[i]);
			}

			// Lösung 1 während mehr als 50 Ergebnisse (Baumtiefe)
			for (int j = 0; j < 50 && lWorkerIDs.Count > 0; j++)
			{
				// Each round looks up the parents of the current IDs and makes them the next
				// round's IDs, for at most 50 levels; the leading 0 keeps the IN list valid.
				string query = "SELECT DISTINCT tpmz.OberTechnologieID, t.TechnologieID FROM technologie t JOIN techposmatzuordnung tpmz ON tpmz.TechnologieID = t.TechnologieID WHERE t.TechnologieID IN (0";
				foreach (int i in lWorkerIDs)
				{
					query += "," + i;
				}
				query += ")";
				using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(query))
				{
					lWorkerIDs.Clear();
					while (reader.Read())
					{
						int curid = reader.GetInt32("TechnologieID");
						// Child-to-parent links; for a technology with several parents the last
						// one read wins.
						if (curid != 0)
						{
							if (!dict.ContainsKey(curid))
							{
								dict.Add(curid, reader.GetInt32("OberTechnologieID"));
							}
							else
							{
								dict[curid] = reader.GetInt32("OberTechnologieID");
							}
							lWorkerIDs.Add(reader.GetInt32("OberTechnologieID"));
						}
					}
				}
			}

			// Lösung 1.1 nachbearbeiten
			Dictionary<int, int> Test = new Dictionary<int, int>();
			for (int i = 0; i < QuellIDs.Count; i++)
			{
				int cur = QuellIDs[i];
				// Follows the links upward until an ID has no parent, e.g. 7 → 3 → 1 yields 1 for
				// source 7.
				while (dict.TryGetValue(cur, out int next))
				{
					cur = next;
				}
				if (!Test.ContainsKey(QuellIDs[i]))
				{
					Test.Add(QuellIDs[i], cur);
				}
			}

			// Lösung 1.2 nachbearbeiten
			string Query = "SELECT DISTINCT t.TechnologieID FROM Technologie t WHERE t.Kopienummer=0 AND t.TechnologieID IN (0";
			foreach (KeyValuePair<int, int> kvp in Test)
			{
				Query += ", " + kvp.Value;
			}
			Query += ")";
			// The top IDs that have Kopienummer 0 are collected here.
			List<int> ErledigtStatus = new List<int>();
			using (IDataReaderEx ResultReader = DbConnection.Current.getResultReaderEx(Query))
			{
				while (ResultReader.Read())
				{
					ErledigtStatus.Add(ResultReader.GetInt32("TechnologieID"));
				}
			}
			// Every source ID whose top ID is among them is returned, in the order the top IDs
			// came back.
			for (int i = 0; i < ErledigtStatus.Count; i++)
			{
				foreach (int k in Test.Keys)
				{
					if (ErledigtStatus[i] == Test[k])
					{
						lResult.Add(k);
					}
				}
			}

			return lResult;
		}

		public static int GetVariantenIDausVDAsachnummer(int MasterKundenID, string Sachnummer)
		{
			// Returns 0 when the customer has no variant for this part number.
			string Where = string.Format(" WHERE aSachnummerKunde='{0}' AND KundenID={1}", DbTools.Escape(Sachnummer), MasterKundenID);
			using (DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT variantenID FROM VDA4905artikelzuordnung" + Where))
			{
				if (dr.Read())
				{
					return dr.GetInt32("VariantenID");
				}
			}
			return 0;
		}

		public static string GetVDAsachnummerAusVariantenID(int MasterKundenID, int VariantenID, bool TryCreate)
		{
			// IDs below 2 return an empty string at once.
			if (VariantenID < 2)
			{
				return "";
			}

			string nummer, nummer2, sachnummer;

			using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(string.Format("SELECT aArtikelnummer,aArtikelnummer2 FROM varianten WHERE variantenid={0}", VariantenID)))
			{
				if (dr.Read())
				{
					nummer = dr.GetString("aArtikelnummer");
					nummer2 = dr.GetString("aArtikelnummer2");
				}
				else
				{
					return "";
				}
			}

			// The second article number is preferred when it is set.
			sachnummer = nummer2 == "" ? nummer : nummer2;

			string where = string.Format(" WHERE variantenID={0} AND kundenID={1}", VariantenID, MasterKundenID);
			using (DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT aSachnummerKunde FROM VDA4905artikelzuordnung" + where))
			{
				if (dr.Read())
				{
					string sachnummerKunde = dr.GetNullsafeString("aSachnummerKunde");
					string vergleichsnummer = sachnummer;
					// An existing mapping is accepted only if it equals the candidate number cut
					// to 22 characters with trailing white space removed (TrimEnd with an empty
					// array trims white space).
					if (vergleichsnummer.Length > 22)
					{
						vergleichsnummer = vergleichsnummer.Substring(0, 22);
						vergleichsnummer = vergleichsnummer.TrimEnd(Array.Empty<char>());
					}
					if (sachnummerKunde == vergleichsnummer && sachnummerKunde != "")
					{
						return sachnummerKunde;
					}
				}
				// Without TryCreate an unmatched or missing mapping gives an empty string.
				if (!TryCreate)
				{
					return "";
				}
			}
			sachnummer = sachnummer.Trim();
			if (sachnummer.Length > 22)
			{
				sachnummer = sachnummer.Substring(0, 22);
				sachnummer = sachnummer.TrimEnd(Array.Empty<char>());
			}
			// A new number is refused when it already maps to any variant of this customer;
			// otherwise it is stored and returned.
			if (GetVariantenIDausVDAsachnummer(MasterKundenID, sachnummer) != 0)
			{
				return "";
			}
			SetVDAsachnummer(VariantenID, MasterKundenID, sachnummer);
			return sachnummer;

		}

		public static Einheit GetVKeinheit(int VariantenID, string VKEinheit, int FallbackEinheitID)
		{
			// Resolution order: matching unit code, then the base article's sales unit, then the
			// fallback when it is greater than 0; null if none applies.
			Einheit ew = EinheitenTabelle.GetEinheitByMatchCode(VKEinheit);
			if (ew == null)
			{
				using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(string.Format("SELECT b.VkEinheitID FROM varianten v JOIN basisartikel b ON v.BasisartikelID=b.BasisartikelID WHERE v.VariantenID={0}", VariantenID)))
				{
					if (dr.Read())
					{
						ew = EinheitenTabelle.GetEinheitByID(dr.GetInt32(0));
					}
				}
				if (ew == null && FallbackEinheitID > 0)
				{
					ew = EinheitenTabelle.GetEinheitByID(FallbackEinheitID);
				}
			}
			return ew;
		}

		/// <param name="ArtikelNummer"></param>
		/// <returns></returns>
		public static string GetZeichnungsnummer(string ArtikelNummer)
		{
			// The drawing number lives on the base article and is found through the variant's
			// article number.
			object o = DbConnection.Current.getScalar("SELECT b.aZeichnungsnummer FROM basisartikel b JOIN varianten v ON v.BasisartikelID=b.BasisartikelID WHERE v.aArtikelnummer=?", new Parameter("aArtikelnummer", ArtikelNummer));
			return o != null ? o.ToString() : "";
		}

		/// <summary>
		/// Lädt einen Artikel aus der DB mit seiner VariantenID. 
		/// Die Artikel werden anhand der ID in einer shared Variable gespeicher. 
		/// Es können nur Artikel aus dem Cache verwendet werden die schon einmal geladen wurde und das Cache muss aktiv sein.
		/// Sofern das Cahce aktiviert ist wird der gesuchte Artikel inklusive seiner Varianten in den Cache übernommen.
		/// </summary>
		/// <param name="VariantenID"></param>
		/// <returns>Nach Erfolg die Variante ansonsten null</returns>
		public static Variante Load(int VariantenID)
		{
			Basisartikel temp = null;
			// With the cache on, a known ID is answered from the dictionary, and a cached null
			// makes a repeated lookup throw without touching the database.
			if (CacheDataFromDB)
			{
				if (dictCacheArtikel.ContainsKey(VariantenID))
				{
					Variante v = dictCacheArtikel[VariantenID];
					if (v == null)
					{
						throw new DatabaseLibrary.ZephirRecordNotFoundException(Sprachtools.Translate("Der von Ihnen gesuchte Basisartikel existiert nicht."));
					}
					else
					{
						return v;
					}
				}
				try
				{
					temp = Basisartikel.GetBasisArtikelByVariantenID(VariantenID);
				}
				catch (ZephirRecordNotFoundException)
				{
					// The missing ID is remembered before rethrowing.
					dictCacheArtikel.Add(VariantenID, null);
					throw;
				}
			}
			else
			{
				temp = Basisartikel.GetBasisArtikelByVariantenID(VariantenID);
			}

			// With the cache on, the base article's price caching is switched on as well.
			if (CacheDataFromDB && temp != null) temp.CacheEKP = true;
			// Only the requested variant is added to the cache; null is returned when the base
			// article does not list it.
			foreach (Variante v in temp.Varianten)
			{
				if (v.ID == VariantenID)
				{
					if (CacheDataFromDB)
					{
						dictCacheArtikel.Add(VariantenID, v);
					}

					return v;
				}
			}

			return null;
		}

		/// <summary>
		/// Lädt einen Artikel aus der DB mit seiner Artikelnummer. 
		/// Die Artikel werden anhand der ID in einer shared Variable gespeicher. 
		/// Es können nur Artikel aus dem Cache verwendet werden die schon einmal geladen wurde und das Cache muss aktiv sein.
		/// Sofern das Cahce aktiviert ist wird der gesuchte Artikel inklusive seiner Varianten in den Cache übernommen.
		/// </summary>
		/// <param name="Artikelnummer"></param>
		/// <returns>Nach Erfolg die Variante, ansonsten wird eine Ausnahme ausgelöst</returns>
		public static Variante Load(string Artikelnummer)
		{
			// Unlike Load(int), a missing variant always throws.
			Variante v = TryLoad(Artikelnummer);
			if (v == null)
			{
				throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der von Ihnen gesuchte Basisartikel existiert nicht."));
			}
			else return v;
		}

		public static string[] LoadArtikelnummerUndBezeichnung1(int ArtikelID)
		{
			string[] returnValue = new string[] { "", "" };
			// Two empty strings are returned when no row is found.
			IList r = DbConnection.Current.getSingleRow("SELECT aArtikelnummer,aBez FROM varianten WHERE VariantenID=" + ArtikelID);
			if (r != null)
			{
				returnValue[0] = r[0].ToString();
				returnValue[1] = r[1].ToString();
			}
			return returnValue;
		}

		public static Variante LoadNoCache(int VariantenID)
		{
			// Always loads the base article from the database and ignores the shared cache.
			foreach (Variante v in Basisartikel.GetBasisArtikelByVariantenID(VariantenID).Varianten)
			{
				if (v.ID == VariantenID) { return v; }
			}
			return null;
		}

		/// <summary>
		/// Gibt die Einstellung aus der PPSEinrichtung wieder ob die zugeordneten Produktionsartikel direkt beim PPMA oder in die Liste ringestellt werden sollen.
		/// </summary>
		/// <returns></returns>
		public static bool PPSEinrichtungProduktionsartikelInProduktionsliste()
		{
			using (IDataReaderEx ResultReader = DbConnection.Current.getResultReaderEx("SELECT Optionen FROM ppseinrichtung LIMIT 1"))
			{
				if (ResultReader.Read())
				{
					// True when the option bit is not set, and also when no setup row exists.
					return (ResultReader.GetInt32("optionen") & (int)WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.engZephirEinrichtungOption.PPSMAintern_ProduktionsartikelinProduktionsliste) == 0;
				}
			}
			return true;
		}

		public static void RemoveVDAsachnummer(int VariantenID, int MasterKundenID, string Sachnummer)
		{
			// Removes only the mapping that matches variant, customer and part number together.
			string Where = string.Format(" WHERE VariantenID={0}", VariantenID) + string.Format(" AND aSachnummerKunde='{0}' AND kundenID={1}", DbTools.Escape(Sachnummer), MasterKundenID);
			DbConnection.Current.nonquery("DELETE FROM VDA4905artikelzuordnung" + Where);
		}

		public static bool SetVDAsachnummer(int VariantenID, int KundenID, string Sachnummer)
		{
			// A customer ID of 0, an empty number or VariantenID 1 returns false; a VariantenID of
			// 0 is stored as NULL.
			if (KundenID == 0 || Sachnummer == null || Sachnummer == "" || VariantenID == 1)
			{
				return false;
			}

			Sachnummer = Sachnummer.Trim();

			string VarID = VariantenID == 0 ? "NULL" : VariantenID.ToString();

			string Where2 = string.Format(" WHERE aSachnummerKunde='{0}' AND kundenID={1}", DbTools.Escape(Sachnummer), KundenID);

			DbConnection.Current.BeginTransaction_OBSOLETE();

			try
			{
				// Both deletions make sure that after the insert the variant has one number for
				// this customer and the number belongs to one variant only; an error rolls back,
				// is reported and gives false.
				DbConnection.Current.nonquery(string.Format("DELETE FROM VDA4905artikelzuordnung WHERE kundenID={0} AND variantenID={1}",
					KundenID, VariantenID));
				DbConnection.Current.nonquery("DELETE FROM VDA4905artikelzuordnung" + Where2);
				DbConnection.Current.nonquery("INSERT INTO VDA4905artikelzuordnung (variantenID,kundenID,letzterAbruf,dateLetzterAbruf,aSachnummerKunde) VALUES (" + VarID + "," + KundenID + ",0," + DbTools.DateToDBValue(DateTime.MinValue) + ",'" + DbTools.Escape(Sachnummer) + "')");
				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				VerweisManager.SendException(ex);
				return false;
			}

			return true;
		}
		public static Variante TryLoad(string Artikelnummer)
		{
			object o = null;
			// Input of exactly 13 characters is matched against both article number and barcode. A
			// barcode match counts only when it is the single row returned; otherwise an exact
			// article number match is needed.
			if (Artikelnummer.Length == 13)
			{
				ZephirDataTable dt = new ZephirDataTable(DbConnection.Current, string.Format("SELECT VariantenID,aArtikelNummer,aBarcode FROM varianten WHERE aArtikelNummer={0} OR aBarcode={0}", DbTools.ValueToDBValue(Artikelnummer)));
				dt.First();
				while (!dt.EOF)
				{
					if (dt.RowCount == 1 && dt.GetString(2) == Artikelnummer)
					{
						o = dt.GetValue(0);
						break;
					}
					if (dt.GetString(1) == Artikelnummer)
					{
						o = dt.GetValue(0);
						break;
					}
					dt.Next();
				}
			}
			else
			{
				o = DbConnection.Current.getScalar("SELECT VariantenID FROM varianten WHERE aArtikelNummer=" + DbTools.ValueToDBValue(Artikelnummer));
			}

			if (o != null)
			{
				// The found ID goes through Load(int), so the shared cache applies here too.
				return Load(Convert.ToInt32(o));
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Führt eine Direktupdate des Inventurwertes aus.
		/// </summary>
		/// <param name="Variantenid"></param>
		/// <param name="Wert"></param>
		public static void UpdateInventurwert(int Variantenid, decimal Wert)
		{
			// Writes the database directly; the in-memory object and its history stay unchanged.
			DbConnection.Current.nonquery(string.Format("UPDATE varianten SET fpInventurWert={0} WHERE VariantenID={1}",
				DbTools.ValueToDBValue(Wert), Variantenid));
		}

		#endregion

		/// <summary>
		/// One purchase invoice entry as read by GetLetzteEKPs and used by DurchschnittAllerEKP.
		/// </summary>
		public class EkpEintrag
		{
			#region Fields

			DateTime datum;
			WaWiEinheit ekeinheit;
			bool bfaktorLagerZuEk;
			decimal ekmenge;
			decimal faktorekzulager;
			decimal menge;
			decimal preis;
			int lieferantenkatalogID;
			string lieferantenBez;

			#endregion

			#region Constructors

			public EkpEintrag(DateTime Datum, string LieferantenBez, decimal Preis, decimal Menge, decimal EKmenge, WaWiEinheit EKeinheit, decimal FaktorEkZuLager, int LieferantenkatalogID, bool BfaktorLagerZuEk)
			{
				this.datum = Datum;
				this.lieferantenBez = LieferantenBez;
				this.preis = Preis;
				this.menge = Menge;
				this.ekmenge = EKmenge;
				this.ekeinheit = EKeinheit;
				this.faktorekzulager = FaktorEkZuLager;
				this.lieferantenkatalogID = LieferantenkatalogID;
				this.bfaktorLagerZuEk = BfaktorLagerZuEk;
			}

			#endregion

			#region Properties

			public DateTime Datum
			{
				get
				{
					return datum;
				}
			}

			public WaWiEinheit EkEinheit
			{
				get
				{
					return ekeinheit;
				}
			}

			public bool bFaktorLagerZuEk
			{
				get
				{
					return bfaktorLagerZuEk;
				}
			}
			public decimal EKMengeProEKP
			{
				get
				{
					return ekmenge;
				}
			}

			public decimal FaktorEkZuLager
			{
				[DebuggerStepThrough()]
				get
				{
					// A factor of 0 or below is replaced by 1 and kept, so the averaging never
					// multiplies a quantity by zero or a negative factor.
					if (faktorekzulager <= 0)
					{
						faktorekzulager = 1;
					}
					return faktorekzulager;
				}
			}

			public decimal Preis
			{
				get
				{
					return preis;
				}
			}

			public decimal Menge
			{
				get
				{
					return menge;
				}
			}

			public int LieferantenkatalogID
			{
				get
				{
					return lieferantenkatalogID;
				}
			}

			public string LieferantenBez
			{
				get
				{
					return lieferantenBez;
				}
			}

			#endregion
		}
	}
}
