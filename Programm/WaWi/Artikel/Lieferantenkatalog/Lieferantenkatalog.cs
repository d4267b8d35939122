/*
 * Represents one supplier catalog article, one row of the lieferantenartikelstamm table, in
 * memory, together with static helpers that query and update such rows directly with SQL. An
 * instance is filled either by Reload, which selects the row by ID, or by Load, which reads an
 * already fetched record. Save writes it back inside a transaction together with its image, its
 * history and the linked discount rows. Many setters pass old and new values to a lazily created
 * DatensatzHistory, which Save persists. Editing is guarded by a DataRowLocker built from the
 * row's VersionHash, and the purchase-unit conversion is held in the EinkaufsFaktor ekf, which
 * setters swap for a looked-up factor.
 */
using System;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Daten.Wawi;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Misc;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Rabatte;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using CallaTia;

namespace WaWi.Artikel.Lieferantenkatalog
{
	/// <summary>
	/// A record created with the parameterless constructor starts with isnew and modified set and
	/// no row locker, so it counts as editable until Save inserts it and attaches a locker.
	/// </summary>
	public class Lieferantenkatalog: ILockableDatensatz
	{
		private DbConnection dbConn;

		private bool bArchiviert;

		/// <summary>
		/// Only the public bEkFaktorBezugGeändert setter turns this on. Save, Delete, Discard,
		/// Reload and Load all reset it to false.
		/// </summary>
		private bool bekFaktorBezugGeändert = false;

		/// <summary>
		/// Cache for the linked variant. The Artikel getter fills it on demand from variantenID,
		/// and the Artikel setter replaces it.
		/// </summary>
		private Variante artikel;

		private Lieferant lieferant;

		/// <summary>
		/// Stays null until a row exists: Reload and Load create it from the stored VersionHash,
		/// and Save creates it right after inserting. While it is null, Editiermodus reports true
		/// and QueryEditmode returns false.
		/// </summary>
		private DataRowLocker rowLocker;

		private bool deleted;

		private bool einkaufkonsignation;

		/// <summary>
		/// Holds the EK quantity, the EK unit, the EK-to-stock factor and its direction as one
		/// object. Setters that change any of these replace the whole object with the result of
		/// EinkaufsFaktor.GetEinkaufsFaktor instead of editing fields.
		/// </summary>
		private EinkaufsFaktor ekf;

		private bool isnew;

		private bool modified;

		private Kupfermerker kupfermerker = Kupfermerker.KeineVerarbeitung;

		private bool preisVorschlagen = true;

		private bool verkaufkonsignation;

		private decimal einkaufspreis;

		private decimal evp;

		/// <summary>
		/// Defaults to 1. The Gebinde getter also reads a stored 0 as 1.
		/// </summary>
		private decimal gebinde = 1;

		private decimal kupferaufschlag;

		private decimal kupfergewicht;

		private decimal kupferzahl;

		private decimal lohnminuten;

		private decimal minBestellmenge = 1;

		private decimal rabattgruppe;

		private int garantieEK;

		private int lieferantenkatalogID;

		/// <summary>
		/// -1 marks "no supplier". The Lieferant getter only loads a supplier when
		/// DatensatzToolkit.IsValidID accepts this value.
		/// </summary>
		private int lieferantenID = -1;

		private const int maxSqlIdsInQuery = 50000;

		private int rohstoffID;

		private int variantenID;

		/// <summary>
		/// Starts as the int value of KategorieTyp.Artikel. Reload and Load overwrite it from the
		/// row, with 0 when the column is NULL.
		/// </summary>
		private int warengruppenID = (int)KategorieTyp.Artikel;

		/// <summary>
		/// Static multi-unit flag, shared by all instances and first taken from the licence check.
		/// The static constructor can switch it on but never off. Reload uses it to decide whether
		/// a caller-supplied EK factor ID applies.
		/// </summary>
		private static bool pelsaviaEinheitenModus = Lizenzen.CheckExtendedFeature(8);

		/// <summary>
		/// Static cache of EK-to-stock factors keyed by catalog article ID for GetFaktorEkZuLager.
		/// Null means caching is off. Entries are only dropped all at once, by switching
		/// GetFaktorEkZuLager_Cache off.
		/// </summary>
		private static ZDictionary<int, decimal> ht_cacheFaktor;

		private string barcode = "";

		private string bemerkungen = "";

		private string bestellnummer = "";

		private string bezeichnung1 = "";

		private string bezeichnung2 = "";

		private string hersteller = "";

		private string herstellernummer = "";

		private string matchcode = "";

		private string url = "";

		private string version = "";

		private string zeichnungsnummer = "";

		private WaWiEinheit einheit;

		private WertEinheit lieferzeit;

		private LieferantenArtikelImage image;

		private Währung währung;

		private ZephirDate preisVom;

		private ZephirDate gueltigkeit;

		private ZephirDate ltzEinkauf;

		private ZephirDate ltzVerkauf;

		private DatensatzHistory history;

		private KategorieListe kategorienListe;

		static Lieferantenkatalog()
		{
			// Reads the per-user registry value "Multi-Einheiten". "1" or "true" in any letter
			// case turns the multi-unit flag on. A missing key or value leaves the licence result
			// unchanged, because the default 0 becomes "0". Any exception is swallowed, so the
			// type still initialises.
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Valnefen\\ZEPHIR\\Anpassungen\\Pelsavia"))
				{
					if (key != null)
					{
						string value = key.GetValue("Multi-Einheiten", 0).ToString();
						pelsaviaEinheitenModus = (pelsaviaEinheitenModus || value == "1" || value.ToLower() == "true");
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds an unsaved record: isnew and modified are true, and the currency, unit and EK
		/// factor come from the current client's and the standard defaults. The delivery time
		/// starts with the unit that EinheitenTabelle returns for ID 14.
		/// </summary>
		public Lieferantenkatalog()
		{
			dbConn = DbConnection.Current;
			isnew = true;
			modified = true;
			image = new LieferantenArtikelImage();
			währung = Mandant.Current.Währung;
			einheit = WaWiEinheit.StandardEinheit;
			ekf = EinkaufsFaktor.StandardEinkaufsFaktor;
			lieferzeit = new WertEinheit(EinheitenTabelle.GetEinheitByID(14));

		}

		/// <summary>
		/// Loads an existing row through Reload and throws ZephirRecordNotFoundException when the
		/// ID has no row. The currency cache switch is static, so it stays on for every later
		/// Währung lookup.
		/// </summary>
		public Lieferantenkatalog(int LieferantenkatalogID)
		{
			dbConn = DbConnection.Current;
			lieferantenkatalogID = LieferantenkatalogID;
			Währung.CacheDataFromDB_Währung = true;
			Reload(LieferantenkatalogID, null);
		}

		/// <summary>
		/// Like the single-ID constructor, but it also passes EKFaktorID, which Reload applies only
		/// when the multi-unit flag is on. Otherwise the factor stored in the row is used.
		/// </summary>
		public Lieferantenkatalog(int LieferantenkatalogID, int EKFaktorID)
		{
			dbConn = DbConnection.Current;
			lieferantenkatalogID = LieferantenkatalogID;
			Währung.CacheDataFromDB_Währung = true;
			Reload(lieferantenkatalogID, EKFaktorID);
		}

		public ZephirDate LtzEinkauf
		{
			get
			{
				return ltzEinkauf;
			}
			set
			{
				ltzEinkauf = value;
			}
		}

		public ZephirDate LtzVerkauf
		{
			get
			{
				return ltzVerkauf;
			}
			set
			{
				ltzVerkauf = value;
			}
		}

		public ZephirDate PreisGültigBis
		{
			get
			{
				return gueltigkeit;
			}
			set
			{
				gueltigkeit = value;
			}
		}

		public WaWiEinheit WaWiEinheit
		{
			get
			{
				return einheit;
			}
			// Besides storing the unit, the setter keeps ekf consistent. When ekf's EK unit
			// differs from value.Einheit, a factor is looked up with the same EK quantity,
			// displayed factor and direction but the new unit's ID.
			set
			{
				einheit = value;
				UpdateHistory("Einheit", einheit.Bezeichnung, value.Bezeichnung);
				if (ekf.EkEinheit != value.Einheit)
				{
					ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, ekf.FaktorEkZuLagerZurAnzeige, value.Einheit.ID, ekf.bFaktorLagerZuEk);
				}
			}
		}

		public WertEinheit Lieferzeit
		{
			get
			{
				return lieferzeit;
			}
			set
			{
				lieferzeit = value;
			}
		}

		/// <summary>
		/// Created on first access, and every UpdateHistory call goes through it. Save persists
		/// whatever it has collected.
		/// </summary>
		public DatensatzHistory History => history ?? (history = new DatensatzHistory(HistoryModul.Lieferantenkatalog, this));

		public Variante Artikel
		{
			// Returns the cached variant when there is one. Otherwise it loads the variant only
			// when VariantenID is a valid ID, and the loaded object is kept for later calls. The
			// result is null for -1 or 0.
			get
			{
				if (artikel != null)
				{
					return artikel;
				}
				if (DatensatzToolkit.IsValidID(VariantenID))
				{
					artikel = Variante.Load(VariantenID);
					return artikel;
				}
				return null;
			}
			set
			{
				// The history sees the previous cached object, which is null if the getter never
				// ran. variantenID then follows the new value through GetNullSafeID.
				UpdateHistory("Stammartikel", artikel, value);
				artikel = value;
				variantenID = DatensatzToolkit.GetNullSafeID(value);
			}
		}

		public Kupfermerker Kupfermerker
		{
			get
			{
				return kupfermerker;
			}
			set
			{
				kupfermerker = value;
			}
		}

		public Währung Währung
		{
			get
			{
				return währung;
			}
			set
			{
				UpdateHistory("Währung", währung, value);
				währung = value;
			}
		}

		public KategorieListe KategorienListe
		{
			get
			{
				if (kategorienListe == null)
				{
					// Built only once and bound to the ID current at first access. For an unsaved
					// record that is the default 0.
					kategorienListe = new KategorieListe(ID, "LieferantenartikelKategorienZuordnung", "LieferantenArtikelstammID", KategorieTyp.Artikel, null, true);
				}
				return kategorienListe;
			}
		}

		public Lieferant Lieferant
		{
			get
			{
				if (lieferant == null && DatensatzToolkit.IsValidID(lieferantenID))
				{
					lieferant = new Lieferant(lieferantenID);
				}
				return lieferant;
			}
			// LieferantenID is set first so its setter can log the old and new company names. It
			// clears and reloads the cached supplier, so value is stored afterwards to keep the
			// caller's object as the cache.
			set
			{
				LieferantenID = DatensatzToolkit.GetNullSafeID(value);
				lieferant = value;
			}
		}

		public ZephirDate PreisVom
		{
			get
			{
				return preisVom;
			}
			set
			{
				UpdateHistory("Preis vom", preisVom, value);
				preisVom = value;
			}
		}

		public bool Archiviert
		{
			get
			{
				return bArchiviert;
			}
			set
			{
				UpdateHistory("Archiv", Archiviert, value);
				bArchiviert = value;
			}
		}

		public bool bEkFaktorBezugGeändert
		{
			get
			{
				return bekFaktorBezugGeändert;
			}
			set
			{
				bekFaktorBezugGeändert = value;
			}
		}

		public bool bFaktorLagerZuEk
		{
			get
			{
				return ekf.bFaktorLagerZuEk;
			}
			set
			{
				// Unlike the other factor setters, this one takes the unit ID from the current
				// WaWiEinheit rather than from ekf. It keeps ekf's EK quantity and displayed
				// factor.
				ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, ekf.FaktorEkZuLagerZurAnzeige, einheit.ID, value);
			}
		}

		[ZephirNonSerialisable]
		public bool Deleted => deleted;

		[ZephirNonSerialisable]
		public bool Editiermodus
		{
			// With no locker, which is the case for a record never saved, the record counts as
			// being in edit mode. Save relies on this to insert new records.
			get
			{
				if (rowLocker != null)
				{
					return rowLocker.Editiermodus;
				}
				return true;
			}
		}

		public bool EinkaufKonsignation
		{
			get
			{
				return einkaufkonsignation;
			}
			set
			{
				einkaufkonsignation = value;
			}
		}

		public static bool GetFaktorEkZuLager_Cache
		{
			get
			{
				return ht_cacheFaktor != null;
			}
			// Setting true creates an empty cache only if none exists. Setting false discards the
			// whole cache. Setting the state it already has changes nothing.
			set
			{
				if (value && ht_cacheFaktor == null)
				{
					ht_cacheFaktor = new ZDictionary<int, decimal>();
				}
				else if (!value && ht_cacheFaktor != null)
				{
					ht_cacheFaktor = null;
				}
			}
		}

		[ZephirNonSerialisable]
		public bool IsNew
		{
			get
			{
				return isnew;
			}
			set
			{
				isnew = value;
			}
		}

		[ZephirNonSerialisable]
		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		public bool Preisvorschlagen
		{
			get
			{
				return preisVorschlagen;
			}
			set
			{
				preisVorschlagen = value;
			}
		}

		public bool VerkaufKonsignation
		{
			get
			{
				return verkaufkonsignation;
			}
			set
			{
				verkaufkonsignation = value;
			}
		}

		public byte[] ImageData
		{
			get
			{
				return image.ImageData;
			}
			set
			{
				image.ImageData = value;
			}
		}

		public decimal Einkaufspreis
		{
			get
			{
				return einkaufspreis;
			}
			set
			{
				UpdateHistory("Einkaufspreis", einkaufspreis, value);
				einkaufspreis = value;
			}
		}

		public decimal EVP
		{
			get
			{
				return evp;
			}
			set
			{
				UpdateHistory("EVP", evp, value);
				evp = value;
			}
		}

		public decimal FaktorEkZuLager
		{
			// Write-only. It looks up the EinkaufsFaktor for the new factor value and keeps ekf's
			// EK quantity, unit ID and direction.
			set
			{
				ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, value, ekf.EkEinheitID, ekf.bFaktorLagerZuEk);
			}
		}

		public decimal FaktorEkZuLagerZurAnzeige => ekf.FaktorEkZuLagerZurAnzeige;

		public decimal FaktorEkZuLagerZurBerechnung => ekf.FaktorEkZuLagerZurBerechnung;

		public decimal Gebinde
		{
			get
			{
				// A stored 0 reads as 1, so Save, which writes through this getter, stores 1 for a
				// zero Gebinde.
				if (gebinde != decimal.Zero)
				{
					return gebinde;
				}
				return 1m;
			}
			set
			{
				gebinde = value;
			}
		}

		public decimal Kupferaufschlag
		{
			get
			{
				return kupferaufschlag;
			}
			set
			{
				kupferaufschlag = value;
			}
		}

		public decimal Kupfergewicht
		{
			get
			{
				return kupfergewicht;
			}
			set
			{
				kupfergewicht = value;
			}
		}

		public decimal Kupferzahl
		{
			get
			{
				return kupferzahl;
			}
			set
			{
				kupferzahl = value;
			}
		}

		public decimal Listenpreis
		{
			// Preisvorschlagen picks which stored price is the entered list price: EVP when it is
			// true, Einkaufspreis when it is false.
			get
			{
				if (!Preisvorschlagen)
				{
					return einkaufspreis;
				}
				return EVP;
			}
			set
			{
				// Rounds to the larger of the single-price decimals configured in
				// ZephirEinrichtung and the client currency's decimals. With 4 and 2, for example,
				// results are rounded to 4 places.
				int nachkommastellen = (ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS >= Mandant.Current.Währung.Nachkommastellen) ? ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS : Mandant.Current.Währung.Nachkommastellen;
				// The entered value goes into one price and the other is derived from Rabattgruppe
				// in percent. With Preisvorschlagen false, value 80 and Rabattgruppe 20, EVP = 80
				// / 0.8 = 100. With Preisvorschlagen true, value 100 and Rabattgruppe 20,
				// Einkaufspreis = 100 - 20 = 80. In the first branch a Rabattgruppe of 100 makes
				// the divisor 0, and decimal division then throws DivideByZeroException.
				if (!Preisvorschlagen)
				{
					Einkaufspreis = value;
					EVP = FMath.Round(Einkaufspreis / (1m - Rabattgruppe / 100m), nachkommastellen);
				}
				else
				{
					EVP = value;
					Einkaufspreis = FMath.Round(EVP - EVP * (Rabattgruppe / 100m), nachkommastellen);
				}
			}
		}

		public decimal Lohnminuten
		{
			get
			{
				return lohnminuten;
			}
			set
			{
				// Rounded to one decimal because Save stores the minutes as whole tenths in
				// deziLohnminuten. For example, 12.34 becomes 12.3 and is stored as 123.
				lohnminuten = Math.Round(value, 1);
			}
		}

		public decimal MinBestellmenge
		{
			get
			{
				// Same rule as Gebinde: a stored 0 reads as 1, and Save writes through this
				// getter.
				if (minBestellmenge != decimal.Zero)
				{
					return minBestellmenge;
				}
				return 1m;
			}
			set
			{
				minBestellmenge = value;
			}
		}

		public decimal MengeProPreis
		{
			get
			{
				return ekf.EKMenge;
			}
			set
			{
				// ekf is only replaced when the quantity really changes. The new factor keeps the
				// displayed factor, the unit ID and the direction.
				if (ekf.EKMenge != value)
				{
					ekf = EinkaufsFaktor.GetEinkaufsFaktor(value, ekf.FaktorEkZuLagerZurAnzeige, ekf.EkEinheitID, ekf.bFaktorLagerZuEk);
				}
			}
		}

		public decimal Rabattgruppe
		{
			get
			{
				return rabattgruppe;
			}
			set
			{
				UpdateHistory("Rabattgruppe", rabattgruppe, value);
				rabattgruppe = value;
			}
		}

		/// <summary>
		/// The purchase price reduced by Rabattgruppe percent, for example 80 * (100 - 20) / 100 =
		/// 64.
		/// </summary>
		public decimal ZielEKP => Einkaufspreis * (100m - Rabattgruppe) / 100m;

		public int EKFaktorID => ekf.ID;

		public int GarantieEK
		{
			get
			{
				return garantieEK;
			}
			set
			{
				garantieEK = value;
			}
		}

		/// <summary>
		/// 0 for a record not yet inserted. Save assigns the generated key.
		/// </summary>
		public int ID => lieferantenkatalogID;

		public int LieferantenID
		{
			get
			{
				return lieferantenID;
			}
			set
			{
				// Setting the current ID again changes nothing. Otherwise the old company name is
				// read through the Lieferant getter, which may load the supplier. The cache is
				// then cleared so the getter loads the new supplier, and both names, or "" when no
				// supplier is valid, go to the history.
				if (value != lieferantenID)
				{
					string oldValue = (Lieferant == null) ? "" : Lieferant.Firmenname;
					lieferantenID = value;
					lieferant = null;
					string newValue = (Lieferant == null) ? "" : Lieferant.Firmenname;
					UpdateHistory("Lieferant", oldValue, newValue);
				}
			}
		}

		public int RohstoffID
		{
			get
			{
				return rohstoffID;
			}
			set
			{
				rohstoffID = value;
			}
		}

		public int StammartikelID
		{
			get
			{
				// Any invalid variantenID, including the -1 kept after a load, reads as 0.
				if (!DatensatzToolkit.IsValidID(variantenID))
				{
					return 0;
				}
				return variantenID;
			}
		}

		public int VariantenID
		{
			get
			{
				return variantenID;
			}
			set
			{
				variantenID = value;
			}
		}

		public int WarengruppenID
		{
			get
			{
				return warengruppenID;
			}
			set
			{
				warengruppenID = value;
			}
		}

		public string ArtikelBezeichnung
		{
			get
			{
				// Uses the cached variant when present. Otherwise it reads only the aBez column by
				// a direct query instead of loading the whole Variante.
				if (artikel != null)
				{
					return artikel.Bezeichnung;
				}
				if (DatensatzToolkit.IsValidID(variantenID))
				{
					return dbConn.gettext("SELECT aBez FROM varianten WHERE VariantenID=" + variantenID);
				}
				return "";
			}
		}

		public string Barcode
		{
			get
			{
				return barcode;
			}
			set
			{
				UpdateHistory("Barcode", barcode, value);
				barcode = value;
			}
		}

		public string Bemerkungen
		{
			get
			{
				return bemerkungen;
			}
			set
			{
				bemerkungen = value;
			}
		}

		public string Bestellnummer
		{
			get
			{
				return bestellnummer;
			}
			set
			{
				UpdateHistory("Bestellnummer", bestellnummer, value);
				bestellnummer = value;
			}
		}

		public string Bezeichnung1
		{
			get
			{
				return bezeichnung1;
			}
			set
			{
				UpdateHistory("Bezeichnung1", bezeichnung1, value);
				bezeichnung1 = value;
			}
		}

		public string Bezeichnung2
		{
			get
			{
				return bezeichnung2;
			}
			set
			{
				UpdateHistory("Bezeichnung2", bezeichnung2, value);
				bezeichnung2 = value;
			}
		}

		public string Hersteller
		{
			get
			{
				return hersteller;
			}
			set
			{
				UpdateHistory("Hersteller", hersteller, value);
				hersteller = value;
			}
		}

		public string Herstellernummer
		{
			get
			{
				return herstellernummer;
			}
			set
			{
				UpdateHistory("Herstellernummer", herstellernummer, value);
				herstellernummer = value;
			}
		}

		public string Matchcode
		{
			get
			{
				return matchcode;
			}
			set
			{
				matchcode = value;
			}
		}

		public string URL
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				UpdateHistory("Version", version, value);
				version = value;
			}
		}

		public string Zeichnungsnummer
		{
			get
			{
				return zeichnungsnummer;
			}
			set
			{
				UpdateHistory("Zeichnungsnummer", zeichnungsnummer, value);
				zeichnungsnummer = value;
			}
		}

		public Lieferantenkatalog CreateCopy(bool StaffelpreiseKopieren, string Bestellnummer, Variante Variante)
		{
			// Copies to another variant while keeping the current supplier.
			return CreateCopy(StaffelpreiseKopieren, Bestellnummer, Variante, Lieferant);
		}

		public Lieferantenkatalog CreateCopy(bool StaffelpreiseKopieren, string Bestellnummer, Lieferant Lieferant)
		{
			// Copies to another supplier while keeping the article. Reading Artikel here fills the
			// artikel field, which the tiered-price copy below depends on.
			return CreateCopy(StaffelpreiseKopieren, Bestellnummer, Artikel, Lieferant);
		}

		/// <summary>
		/// Runs in one transaction, and any exception rolls back and is rethrown. The copy is built
		/// with public setters, so its history records every value. Bezeichnung1 gets the
		/// translated "Kopie von " prefix.
		/// </summary>
		private Lieferantenkatalog CreateCopy(bool StaffelpreiseKopieren, string Bestellnummer, Variante Variante, Lieferant Lieferant)
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				Lieferantenkatalog lieferantenkatalog = new Lieferantenkatalog();
				// The supplier is set before SetEindeutigeBestellnummer, so the uniqueness check
				// runs against the target supplier's numbers.
				lieferantenkatalog.Lieferant = Lieferant;
				lieferantenkatalog.Artikel = Variante;
				lieferantenkatalog.Barcode = Barcode;
				lieferantenkatalog.Bestellnummer = Bestellnummer;
				lieferantenkatalog.Bezeichnung1 = Sprachtools.Translate("Kopie von ") + Bezeichnung1;
				lieferantenkatalog.Bezeichnung2 = Bezeichnung2;
				lieferantenkatalog.WaWiEinheit = WaWiEinheit;
				lieferantenkatalog.Einkaufspreis = Einkaufspreis;
				lieferantenkatalog.EVP = EVP;
				lieferantenkatalog.Gebinde = Gebinde;
				lieferantenkatalog.Hersteller = Hersteller;
				lieferantenkatalog.Herstellernummer = Herstellernummer;
				lieferantenkatalog.ImageData = ImageData;
				lieferantenkatalog.Kupferaufschlag = Kupferaufschlag;
				lieferantenkatalog.Kupfermerker = Kupfermerker;
				lieferantenkatalog.Kupfergewicht = Kupfergewicht;
				lieferantenkatalog.Kupferzahl = Kupferzahl;
				lieferantenkatalog.Matchcode = Matchcode;
				lieferantenkatalog.MengeProPreis = MengeProPreis;
				lieferantenkatalog.MinBestellmenge = MinBestellmenge;
				lieferantenkatalog.Rabattgruppe = Rabattgruppe;
				lieferantenkatalog.WarengruppenID = WarengruppenID;
				lieferantenkatalog.Währung = währung;
				lieferantenkatalog.Zeichnungsnummer = Zeichnungsnummer;
				// version, preisVorschlagen and rohstoffID are written to the copy's fields
				// directly, so they produce no history entries.
				lieferantenkatalog.version = Version;
				lieferantenkatalog.Lieferzeit = Lieferzeit;
				lieferantenkatalog.VerkaufKonsignation = VerkaufKonsignation;
				lieferantenkatalog.EinkaufKonsignation = EinkaufKonsignation;
				lieferantenkatalog.Archiviert = Archiviert;
				lieferantenkatalog.Bemerkungen = Bemerkungen;
				lieferantenkatalog.URL = URL;
				lieferantenkatalog.PreisVom = PreisVom;
				lieferantenkatalog.PreisGültigBis = PreisGültigBis;
				lieferantenkatalog.GarantieEK = GarantieEK;
				lieferantenkatalog.preisVorschlagen = preisVorschlagen;
				lieferantenkatalog.Lohnminuten = lohnminuten;
				lieferantenkatalog.rohstoffID = rohstoffID;
				lieferantenkatalog.SetEindeutigeBestellnummer();
				// Assigned after the WaWiEinheit and MengeProPreis setters, so the source's factor
				// replaces whatever those setters looked up.
				lieferantenkatalog.ekf = ekf;
				// The new record has no locker, so Save passes its edit-mode check, inserts the
				// row and gives the copy its ID. The category rows and tiered prices below need
				// that ID.
				lieferantenkatalog.Save();
				foreach (Kategorie item in KategorienListe.Items)
				{
					DbConnection.Current.nonquery("INSERT INTO lieferantenartikelkategorienzuordnung (KategorienID, LieferantenArtikelstammID) VALUES (" + item.ID + "," + lieferantenkatalog.ID + ")");
				}
				// Tiered prices are copied only when the source's artikel field is filled, either
				// set or already read through Artikel. A variant that was never loaded skips this
				// step.
				if (StaffelpreiseKopieren && artikel != null)
				{
					RabattCollection.KatalogartikelRabatteKopieren(ID, lieferantenkatalog.ID, artikel.ID);
				}
				dbConn.Commit_OBSOLETE();
				return lieferantenkatalog;
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		private DataRowLocker CreateDataRowLocker()
		{
			// Used right after an insert, when no VersionHash has been read from the row yet.
			return new DataRowLocker(User.Current, "LieferantenArtikelstamm", "LieferantenArtikelstammID", ID);
		}

		private DataRowLocker CreateDataRowLocker(ulong VersionHash)
		{
			// Used after loading, with the VersionHash read from the row.
			return new DataRowLocker(User.Current, "LieferantenArtikelstamm", "LieferantenArtikelstammID", ID, VersionHash);
		}

		public void Delete()
		{
			// Takes the edit lock first, which reloads the data. If another user holds the lock it
			// throws before the transaction starts. Its boolean result is not checked.
			QueryEditmode();
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				Delete(ID);
				dbConn.Commit_OBSOLETE();
				deleted = true;
				bEkFaktorBezugGeändert = false;
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		/// <summary>
		/// Moves the discounts tied to a tech position off this catalog article before deleting the
		/// row. Varianten is null, so the article-number clearing in SichereFLRabatteVormLöschen is
		/// skipped.
		/// </summary>
		public static void Delete(int ID)
		{
			List<int> obj = new List<int> { ID };
			VariantenCollection Varianten = null;
			SichereFLRabatteVormLöschen(obj, Varianten);
			DbConnection.Current.DeleteRow("lieferantenartikelstamm", "LieferantenArtikelstammID = " + ID);
		}

		/// <summary>
		/// Returns false for a null or empty number, so an empty Bestellnummer never counts as
		/// unique. The record's own row is excluded by its ID, so saving a record with its
		/// unchanged number is not a clash.
		/// </summary>
		public bool IstEindeutig(string Bestellnummer, int Lieferantid)
		{
			if (string.IsNullOrEmpty(Bestellnummer))
			{
				return false;
			}
			string text = "SELECT COUNT(LieferantenartikelstammID) AS cnt FROM lieferantenartikelstamm WHERE aBestellnummer='" + DbTools.EscapeFullText(Bestellnummer) + "' AND LieferantID=" + Lieferantid;
			text = text + " AND LieferantenartikelstammID != " + lieferantenkatalogID;
			using (IDataReaderEx iDataReaderEx = dbConn.getResultReaderEx(text))
			{
				if (!iDataReaderEx.Read())
				{
					return false;
				}
				return iDataReaderEx.GetInt32("cnt") == 0;
			}
		}

		public void LeaveEditmode()
		{
			rowLocker?.LeaveEditmode();
		}

		public bool QueryEditmode()
		{
			// A record that was never saved has no locker, and this returns false without locking.
			if (rowLocker == null)
			{
				return false;
			}
			try
			{
				// When the lock is granted, the data is reloaded so the object reflects the row as
				// it is stored now, not a stale copy.
				if (rowLocker.QueryEditmode())
				{
					Reload(lieferantenkatalogID, null);
					return true;
				}
				return false;
			}
			catch (EditmodeFailedException ex)
			{
				// A lock held by someone else becomes an ApplicationException that carries the
				// holder's full name, with the original exception attached.
				throw new ApplicationException(Sprachtools.Translate("Der Artikel kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird.", ex.User.VollName), ex);
			}
		}

		private void Reload(int LieferantenkatalogID, int? NeueEKFaktorID)
		{
			// Most columns go to fields directly. Some, such as WaWiEinheit, Lieferzeit, Gebinde
			// and MinBestellmenge, go through property setters. An ID without a row throws
			// ZephirRecordNotFoundException.
			using (IDataReaderEx iDataReaderEx = dbConn.getResultReaderEx("SELECT * FROM lieferantenartikelstamm WHERE LieferantenArtikelstammID=" + LieferantenkatalogID))
			{
				if (!iDataReaderEx.Read())
				{
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Lieferantenkatalogartikel konnte nicht gefunden werden."));
				}
				bestellnummer = iDataReaderEx.GetString("aBestellnummer");
				bezeichnung1 = iDataReaderEx.GetString("aBezeichnung1");
				bezeichnung2 = iDataReaderEx.GetString("aBezeichnung2");
				Matchcode = iDataReaderEx.GetString("aLiefMatchcode");
				währung = Währung.GetByID(iDataReaderEx.GetInt32("WaehrungID"));
				zeichnungsnummer = iDataReaderEx.GetString("aZeichnungsnummer");
				version = iDataReaderEx.GetString("aVersion");
				barcode = iDataReaderEx.GetString("aBarcode");
				hersteller = iDataReaderEx.GetString("aHersteller");
				herstellernummer = iDataReaderEx.GetString("aHerstellernummer");
				einkaufspreis = iDataReaderEx.GetDecimal("fpPreis");
				evp = iDataReaderEx.GetDecimal("fpEVP");
				rabattgruppe = iDataReaderEx.GetDecimal("fpRabatt");
				// The column holds tenths of a minute, so 125 becomes 12.5.
				lohnminuten = iDataReaderEx.GetDecimal("deziLohnminuten") / 10m;
				kupferzahl = iDataReaderEx.GetDecimal("fpKupferzahl");
				kupfergewicht = iDataReaderEx.GetDecimal("fpGewicht");
				kupferaufschlag = iDataReaderEx.GetDecimal("fpKupferpreis");
				kupfermerker = Kupfermerker.GetByID(iDataReaderEx.GetInt32("eKupfermerker"));
				// Outside the multi-unit mode, the EK factor passed in by the caller is discarded.
				// Otherwise a passed factor replaces the one stored in the row.
				if (!pelsaviaEinheitenModus)
				{
					NeueEKFaktorID = null;
				}
				SetEkFaktorID(NeueEKFaktorID ?? iDataReaderEx.GetNullsafeInt("EKFaktorID", 0));
				// Must come after SetEkFaktorID because the unit is built from ekf.EkEinheit. This
				// also means the unit setter finds the units already equal and keeps that factor.
				WaWiEinheit = new WaWiEinheit(ekf.EkEinheit, (WaWiEinheitModus)iDataReaderEx.GetInt32("eEkEinheitModus"));
				warengruppenID = iDataReaderEx.GetNullsafeInt("WarengruppenID", 0);
				variantenID = iDataReaderEx.GetNullsafeInt("VariantenID", 0);
				// A missing variant, read as 0, is kept as -1. The Artikel getter and
				// StammartikelID both treat -1 as no article.
				if (variantenID == 0)
				{
					variantenID = -1;
				}
				lieferantenID = iDataReaderEx.GetInt32("LieferantID");
				preisVom = iDataReaderEx.GetZephirDate("dateVon");
				Lieferzeit = WE.GetWertEinheit(iDataReaderEx, "fpLieferzeit");
				Gebinde = iDataReaderEx.GetDecimal("fpGebinde");
				PreisGültigBis = iDataReaderEx.GetZephirDate("dateGueltig");
				Preisvorschlagen = iDataReaderEx.GetBoolean("bSpezifischerPreis");
				ltzEinkauf = iDataReaderEx.GetZephirDate("dateLtzEinkauf");
				ltzVerkauf = iDataReaderEx.GetZephirDate("dateLtzVerkauf");
				GarantieEK = iDataReaderEx.GetInt32("GarantieEK");
				Bemerkungen = iDataReaderEx.GetString("aBemerkung");
				MinBestellmenge = iDataReaderEx.GetDecimal("fpMinBestellmenge");
				URL = iDataReaderEx.GetString("aURL");
				rohstoffID = iDataReaderEx.GetNullsafeInt("RohstoffID", 0);
				// Replaces the locker with one bound to the version hash just read.
				// Convert.ToUInt64 throws OverflowException for a negative stored value.
				rowLocker = CreateDataRowLocker(Convert.ToUInt64(iDataReaderEx.GetInt64("VersionHash")));
				bEkFaktorBezugGeändert = false;
				VerkaufKonsignation = iDataReaderEx.GetBoolean("bVerkaufKonsignation");
				EinkaufKonsignation = iDataReaderEx.GetBoolean("bEinkaufKonsignation");
				bArchiviert = iDataReaderEx.GetBoolean("bArchiv");
			}
			// Loaded after the reader is closed, keyed by the record ID.
			image = new LieferantenArtikelImage(ID);
		}

		/// <summary>
		/// Fills the object from an already fetched record, for example from a bulk query, with the
		/// same columns as Reload. Unlike Reload, it always uses the stored EKFaktorID, reads the
		/// delivery time and its unit as two columns, and reads strings null-safely. A null record
		/// throws ArgumentException.
		/// </summary>
		public void Load(DataRecordEx RD)
		{
			if (RD == null)
			{
				throw new ArgumentException(Sprachtools.Translate("Der Lieferantenkatalogartikel konnte nicht aufgebaut werden."));
			}
			lieferantenkatalogID = RD.GetInt32("LieferantenArtikelstammID");
			lieferantenID = RD.GetNullsafeInt("LieferantID", 0);

			variantenID = RD.GetNullsafeInt("VariantenID", 0);
			if (variantenID == 0)
			{
				variantenID = -1;
			}
			warengruppenID = RD.GetNullsafeInt("WarengruppenID", 0);
			PreisGültigBis = RD.GetZephirDate("dateGueltig");
			preisVom = RD.GetZephirDate("dateVon");
			preisVorschlagen = RD.GetBoolean("bSpezifischerPreis");
			bezeichnung1 = RD.GetNullsafeString("aBezeichnung1");
			bezeichnung2 = RD.GetNullsafeString("aBezeichnung2");
			matchcode = RD.GetNullsafeString("aLiefMatchcode");
			währung = Währung.GetByID(RD.GetNullsafeInt("WaehrungID", 0));
			bestellnummer = RD.GetNullsafeString("aBestellnummer");
			zeichnungsnummer = RD.GetNullsafeString("aZeichnungsnummer");
			barcode = RD.GetNullsafeString("aBarcode");
			herstellernummer = RD.GetNullsafeString("aHerstellernummer");
			hersteller = RD.GetNullsafeString("aHersteller");
			einkaufspreis = RD.GetDecimal("fpPreis");
			evp = RD.GetDecimal("fpEVP");
			Gebinde = RD.GetDecimal("fpGebinde");
			rabattgruppe = RD.GetDecimal("fpRabatt");
			kupfergewicht = RD.GetDecimal("fpGewicht");
			kupferaufschlag = RD.GetDecimal("fpKupferpreis");
			kupferzahl = RD.GetDecimal("fpKupferzahl");
			garantieEK = RD.GetInt32("GarantieEK");
			bemerkungen = RD.GetString("aBemerkung");
			minBestellmenge = RD.GetDecimal("fpMinBestellmenge");
			url = RD.GetString("aURL");
			rowLocker = CreateDataRowLocker(RD.GetUInt64("versionhash"));
			kupfermerker = Kupfermerker.GetByID(RD.GetInt32("eKupfermerker"));
			lieferzeit = new WertEinheit(RD.GetDecimal("fpLieferzeit"), EinheitenTabelle.GetEinheitByID(RD.GetInt32("fpLieferzeitWE")));
			rohstoffID = RD.GetNullsafeInt("RohstoffID", 0);
			lohnminuten = RD.GetDecimal("deziLohnminuten") / 10m;
			// Set before WaWiEinheit for the same reason as in Reload: the unit is derived from
			// ekf.EkEinheit.
			SetEkFaktorID(RD.GetInt32("EKFaktorID"));
			version = RD.GetString("aVersion");
			verkaufkonsignation = RD.GetBoolean("bVerkaufKonsignation");
			einkaufkonsignation = RD.GetBoolean("bEinkaufKonsignation");
			bArchiviert = RD.GetBoolean("bArchiv");
			ltzEinkauf = RD.GetZephirDate("dateLtzEinkauf");
			ltzVerkauf = RD.GetZephirDate("dateLtzVerkauf");
			WaWiEinheit = new WaWiEinheit(ekf.EkEinheit, (WaWiEinheitModus)RD.GetInt32("eEkEinheitModus"));
			bEkFaktorBezugGeändert = false;
			image = new LieferantenArtikelImage(ID);
		}

		public void Discard()
		{
			// For a new record this runs Delete with the current ID, which takes no lock because
			// there is no locker yet.
			if (isnew)
			{
				Delete();
			}
			modified = false;
			bEkFaktorBezugGeändert = false;
		}

		public void Save()
		{
			// Requires edit mode, which a new record without a locker always has. For loaded
			// records, QueryEditmode must have succeeded first.
			if (!Editiermodus)
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Katalogartikel war nicht im Bearbeitungsmodus"));
			}
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Values are written through the public getters in several places, so Gebinde and
				// MinBestellmenge store 1 instead of 0. LieferantID takes the Lieferant object
				// itself, and deziLohnminuten stores tenths of minutes: 12.3 is stored as 123.
				// Convert.ToUInt16 throws OverflowException outside 0 to 6553.5 minutes.
				Parameter[] column_values = new Parameter[]
				{
					new Parameter("fpPreis",Einkaufspreis),
					new Parameter("fpEVP",EVP),
					new Parameter("fpKupferpreis",Kupferaufschlag),
					new Parameter("fpGewicht",Kupfergewicht),
					new Parameter("fpKupferzahl",kupferzahl),
					new Parameter("eKupfermerker",Kupfermerker),
					new Parameter("dateVon",preisVom),
					new Parameter("aBestellnummer",bestellnummer),
					new Parameter("EKFaktorID",ekf.ID),
					new Parameter("eEkEinheitModus",einheit.Modus),
					new Parameter("bVerkaufKonsignation",verkaufkonsignation),
					new Parameter("bEinkaufKonsignation",einkaufkonsignation),
					new Parameter("bArchiv",bArchiviert),
					new Parameter("WaehrungID",währung.ID),
					new Parameter("aBarcode",barcode),
					new Parameter("aBezeichnung1",bezeichnung1),
					new Parameter("aBezeichnung2",bezeichnung2),
					new Parameter("aLiefMatchcode",Matchcode),
					new Parameter("aZeichnungsnummer",zeichnungsnummer),
					new Parameter("aVersion",version),
					new Parameter("aHersteller",hersteller),
					new Parameter("aHerstellernummer",herstellernummer),
					new Parameter("WarengruppenID",DbConnection.NullsafeInt(warengruppenID)),
					new Parameter("VariantenID",DbConnection.NullsafeInt(variantenID)),
					new Parameter("LieferantID",Lieferant),
					new Parameter("fpRabatt",rabattgruppe),
					new WertParameter("fpLieferzeit",Lieferzeit),
					new EinheitParameter("fpLieferzeitWE",Lieferzeit),
					new Parameter("fpGebinde",Gebinde),
					new Parameter("dateGueltig",PreisGültigBis),
					new Parameter("bSpezifischerPreis",Preisvorschlagen),
					new Parameter("GarantieEK",GarantieEK),
					new Parameter("aBemerkung",Bemerkungen),
					new Parameter("aURL",URL),
					new Parameter("fpMinBestellmenge",MinBestellmenge),
					new Parameter("deziLohnminuten",Convert.ToUInt16(lohnminuten*new decimal(10))),
					new Parameter("RohstoffID",DbConnection.NullsafeInt(rohstoffID))
				};
				// Inserts only when the record is new and has no valid ID yet. The generated key
				// then gets a fresh locker, and QueryEditmode locks and reloads the just-inserted
				// row.
				if (isnew && !DatensatzToolkit.IsValidID(lieferantenkatalogID))
				{
					lieferantenkatalogID = dbConn.InsertValues_ID("lieferantenartikelstamm", column_values);
					rowLocker = CreateDataRowLocker();
					QueryEditmode();
				}
				else
				{
					dbConn.UpdateValues("lieferantenartikelstamm", "LieferantenArtikelstammID=" + lieferantenkatalogID, column_values);
				}
				// Any variantenID that is not a valid ID counts as no article here, including the
				// -1 kept after a load.
				if (!DatensatzToolkit.IsValidID(variantenID))
				{
					DbConnection.Current.nonquery("DELETE FROM rabatte WHERE LieferantenartikelID=" + ID + " AND (eRabattTyp=" + RabattTyp.FestpreisAbMenge.ID + " OR eRabattTyp=" + RabattTyp.FestpreisBisMenge.ID + ")");
				}
				// Every discount row of this catalog article takes the record's currency and
				// variant. A missing currency, a currency ID of 0 or an invalid variant is written
				// as NULL.
				DbConnection.Current.nonquery("UPDATE rabatte SET WaehrungID=" + ((währung == null || währung.ID == 0) ? "NULL" : währung.ID.ToString()) + ",VariantenID=" + ((!DatensatzToolkit.IsValidID(variantenID)) ? "NULL" : variantenID.ToString()) + " WHERE LieferantenartikelID=" + ID);
				image.SetID(ID);
				image.Save();
				// Marks the locked row as modified. This comes after the image is saved under the
				// current ID.
				rowLocker.Modify();
				if (Lieferant != null)
				{
					RabattCollection.KatalogartikelLieferantSetzen(lieferantenkatalogID, Lieferant.ID);
				}
				History.Save();
				dbConn.Commit_OBSOLETE();
				// These flags are cleared only after the commit, so after a failed save the record
				// stays new and modified and can be saved again.
				modified = false;
				isnew = false;
				bEkFaktorBezugGeändert = false;
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		/// <summary>
		/// Changes only the field, so no history entry is written, and returns the resulting
		/// number. A number that is already unique is kept. An empty one returns "" and stays
		/// unchanged.
		/// </summary>
		public string SetEindeutigeBestellnummer()
		{
			if (IstEindeutig(bestellnummer, lieferantenID))
			{
				return bestellnummer;
			}
			if (string.IsNullOrEmpty(bestellnummer))
			{
				return "";
			}
			int j = 0;
			string str = "";
			// Tries suffixes with a counter that rises by one until a free number is found. If
			// Translate returns the text unchanged, "A-100" taken is followed by the candidate
			// "A-100 , Kopieversion 1", then "A-100 , Kopieversion 2", and so on.
			while (!IstEindeutig(bestellnummer + (string.IsNullOrEmpty(str) ? "" : (" " + str)), lieferantenID))
			{
				str = Sprachtools.Translate(", Kopieversion ") + ++j;
			}
			bestellnummer = bestellnummer + " " + str;
			return bestellnummer;
		}

		public void SetEkFaktorID(int EKFID)
		{
			// Looks up the factor by ID and leaves the unit alone. Reload and Load set WaWiEinheit
			// afterwards from the new factor.
			ekf = EinkaufsFaktor.GetEinkaufsFaktor(EKFID);
		}

		public void SetModified()
		{
			modified = true;
		}

		/// <summary>
		/// Creates a base article from this catalog entry and links its default variant through the
		/// Artikel setter. Only the link is changed in memory, so this catalog record still has to
		/// be saved. It returns null when the user cancels a dialog or an unexpected error occurs.
		/// </summary>
		public Basisartikel StammartikelAnlegen()
		{
			bool gespeichert = false;
			LaufnummerAlpha autoNrForArtikel = Variante.ArtikelNummerVorschlagen();
			string artikelnummer = "";
			string artikelnummer2 = "";
			artikelnummer = autoNrForArtikel.Nummer;
			artikelnummer2 = bestellnummer;
			// The dialog starts with the next proposed article number and the order number as the
			// second number, and may change both through ref.
			if (!VerweisManager.Instanz.ShowArtikelnummerEingabeDialog(ref artikelnummer, ref artikelnummer2, true))
			{
				return null;
			}
			try
			{
				Basisartikel basisartikel = null;
				// Each attempt runs in its own transaction. Duplicate or rejected numbers roll
				// back and ask again, with the order number proposed as the article number.
				while (!gespeichert)
				{
					try
					{
						DbConnection.Current.BeginTransaction_OBSOLETE();
						basisartikel = new Basisartikel(User.Current);
						basisartikel.QueryEditmode();
						basisartikel.DefaultVariante.Artikelnummer = artikelnummer;
						// The second number is left empty when the article number equals the order
						// number, so the same value is not stored twice.
						basisartikel.DefaultVariante.Artikelnummer2 = ((artikelnummer == Bestellnummer) ? "" : bestellnummer);
						basisartikel.DefaultVariante.Bezeichnung = Bezeichnung1;
						basisartikel.DefaultVariante.Beschreibung = Bezeichnung2;
						basisartikel.DefaultVariante.Herstellernummer = Herstellernummer;
						basisartikel.DefaultVariante.VorlaufBestellung = Lieferzeit;
						basisartikel.DefaultVariante.Barcode = Barcode;
						basisartikel.DefaultVariante.EKPmanuell = Einkaufspreis;
						basisartikel.DefaultVariante.BasisArtikel.Zeichnungsnummer = Zeichnungsnummer;
						basisartikel.DefaultVariante.BasisArtikel.Version = Version;
						basisartikel.GarantieEK = GarantieEK;
						basisartikel.Matchcode = Matchcode;
						basisartikel.EkEinheit = WaWiEinheit;
						basisartikel.VkEinheit = WaWiEinheit;
						basisartikel.EKMenge = MengeProPreis;
						basisartikel.EkpSchema = EkpSchema.EkpManuell;
						basisartikel.Zeichnungsnummer = zeichnungsnummer;
						basisartikel.Version = version;
						basisartikel.EinkaufKonsignation = einkaufkonsignation;
						basisartikel.VerkaufKonsignation = verkaufkonsignation;
						// The catalog's EVP goes into all six price-list slots, indexes 0 to 5.
						for (int i = 0; i < 6; i++)
						{
							basisartikel.DefaultVariante.PreisListe[i] = EVP;
						}
						basisartikel.Save();
						KategorieListe kategorieListe = basisartikel.KategorienListe;
						foreach (Kategorie item in KategorienListe.Items)
						{
							kategorieListe.Add(item.ID);
						}
						// The link is set only after the base article is saved, so the variant
						// already has its ID.
						Artikel = basisartikel.DefaultVariante;
						gespeichert = true;
					}
					catch (ZephirDuplicateEntryException)
					{
						// A duplicate article number allows the dialog to be edited again, with
						// true as its last argument.
						DbConnection.Current.Rollback_OBSOLETE();
						artikelnummer = Bestellnummer;
						if (!VerweisManager.Instanz.ShowArtikelnummerEingabeDialog(ref artikelnummer, ref artikelnummer2, true))
						{
							return null;
						}
					}
					catch (ZephirIllegalOperationException)
					{
						// Same retry as for duplicates, but the dialog is opened with false as its
						// last argument.
						DbConnection.Current.Rollback_OBSOLETE();
						artikelnummer = Bestellnummer;
						if (!VerweisManager.Instanz.ShowArtikelnummerEingabeDialog(ref artikelnummer, ref artikelnummer2, false))
						{
							return null;
						}
					}
				}
				DbConnection.Current.Commit_OBSOLETE();
				return basisartikel;
			}
			catch (Exception)
			{
				// Any other failure, including one raised while committing, rolls back and returns
				// null instead of throwing.
				DbConnection.Current.Rollback_OBSOLETE();
				return null;
			}
		}

		private void UpdateHistory(string Feld, object OldValue, object NewValue)
		{
			History.OnUpdateValue(Feld, OldValue, NewValue);
		}

		/// <summary>
		/// Converts each tiered price of this catalog article from its own currency to Neu and
		/// saves it. The factor is the old rate divided by the new rate: from 1.2 to 1.0 the factor
		/// is 1.2, so a price of 50 becomes 60. This record's own currency and prices are not
		/// changed here. A rate of 0 in Neu makes the division throw DivideByZeroException.
		/// </summary>
		public void WährungUmrechnenUndSpeichern(Währung Neu)
		{
			foreach (Rabatt rabatt in RabattCollection.EinkaufKatalogartikelStaffelpreise(this).Rabatte)
			{
				decimal kursFaktor = Währung.GetByID(rabatt.WährungID).FremdwährungsKurs / Neu.FremdwährungsKurs;
				rabatt.Preisliste[0] *= kursFaktor;
				rabatt.Preisliste[1] *= kursFaktor;
				rabatt.Preisliste[2] *= kursFaktor;
				rabatt.Preisliste[3] *= kursFaktor;
				rabatt.Preisliste[4] *= kursFaktor;
				rabatt.Preisliste[5] *= kursFaktor;
				rabatt.Save();
			}
		}

		/// <summary>
		/// Collects the factors, quantities, prices, units and currency for the catalog article
		/// and, when it is linked to a variant, for that variant's base article, all with one
		/// query. IDs below 1, or a row without a matching EK factor or unit (inner joins), return
		/// null.
		/// </summary>
		public static ArtikelfaktorenInfo ArtikelfaktorenInfoLaden(int LieferantenkatalogID)
		{
			if (LieferantenkatalogID < 1)
			{
				return null;
			}
			ArtikelfaktorenInfo artikelfaktorenInfo = new ArtikelfaktorenInfo();
			IsoCode isoCode = User.Current.IsoCode;
			// ELT picks the unit text by EinheitModus: 1 gives the unit symbol, 2 the designation
			// and 3 the plural designation. Any other mode makes ELT return NULL, and IFNULL falls
			// back to the symbol. The base-article columns come through LEFT JOINs and are NULL
			// when there is no variant.
			string text = "SELECT el.fpfaktorekzuvk AS FaktorEkZuVkKat, el.bFaktorVkZuEk AS bFaktorVkZuEkKat,eb.fpfaktorekzuvk AS FaktorEkZuVkStamm, eb.bFaktorVkZuEk AS bFaktorVkZuEkStamm,b.fpFaktorVKzuPPS,el.fpekmenge AS PreisProKat,eb.fpekmenge AS PreisProEkStamm,b.fpVKMenge,l.fpPreis,v.fpEKPmanuell,IFNULL(ELT(l.eEkEinheitModus,ehl.aEinheitenzeichen,ehl.aBez,ehl.aBezeichnungMZ),ehl.aEinheitenzeichen) AS EinheitKat,IFNULL(ELT(b.eEkEinheitModus,ehb.aEinheitenzeichen,ehb.aBez,ehb.aBezeichnungMZ),ehb.aEinheitenzeichen) AS EinheitEkStamm,IFNULL(ELT(b.eVkEinheitModus,ehbv.aEinheitenzeichen,ehbv.aBez,ehbv.aBezeichnungMZ),ehbv.aEinheitenzeichen) AS EinheitVkStamm,b.ppseinheitid,l.waehrungid,l.fplieferzeit,l.fplieferzeitWE,l.variantenid,l.abezeichnung1,l.abestellnummer FROM lieferantenartikelstamm l JOIN einkauffaktor el ON l.EkFaktorID=el.EkFaktorID JOIN ppseinheit ehl ON ehl.EinheitID=el.EkEinheitID LEFT JOIN varianten v ON v.VariantenID=l.VariantenID LEFT JOIN basisartikel b ON v.BasisartikelID=b.BasisartikelID LEFT JOIN einkauffaktor eb ON b.EkFaktorID=eb.EkFaktorID LEFT JOIN ppseinheit ehb ON ehb.EinheitID=eb.EkEinheitID LEFT JOIN ppseinheit ehbv ON ehbv.EinheitID=b.VkEinheitID WHERE l.LieferantenartikelstammID=" + LieferantenkatalogID;
			using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx(text))
			{
				if (!iDataReaderEx.Read())
				{
					return null;
				}
				artikelfaktorenInfo.FaktorEkZuLagerKatZurAnzeige = iDataReaderEx.GetNullsafeDecimal("FaktorEkZuVkKat");
				// When the direction flag is set, the factor for calculation is the reciprocal of
				// the displayed one: a displayed 4 gives 0.25. A displayed 0 with the flag set
				// makes the division throw DivideByZeroException.
				artikelfaktorenInfo.FaktorEkZuLagerKatZurBerechnung = (iDataReaderEx.GetBoolean("bFaktorVkZuEkKat") ? (1m / artikelfaktorenInfo.FaktorEkZuLagerKatZurAnzeige) : artikelfaktorenInfo.FaktorEkZuLagerKatZurAnzeige);
				artikelfaktorenInfo.FaktorEkZuLagerStammZurAnzeige = iDataReaderEx.GetNullsafeDecimal("FaktorEkZuVkStamm");
				artikelfaktorenInfo.FaktorEkZuLagerStammZurBerechnung = (iDataReaderEx.GetBoolean("bFaktorVkZuEkStamm") ? (1m / artikelfaktorenInfo.FaktorEkZuLagerStammZurAnzeige) : artikelfaktorenInfo.FaktorEkZuLagerStammZurAnzeige);
				artikelfaktorenInfo.FaktorLagerZuPPS = iDataReaderEx.GetNullsafeDecimal("fpFaktorVKzuPPS");
				artikelfaktorenInfo.PreisProKat = iDataReaderEx.GetNullsafeDecimal("PreisProKat");
				artikelfaktorenInfo.PreisProVkStamm = iDataReaderEx.GetNullsafeDecimal("fpVKMenge");
				artikelfaktorenInfo.PreisProEkStamm = iDataReaderEx.GetNullsafeDecimal("PreisProEkStamm");
				artikelfaktorenInfo.PreisEkStammInMW = iDataReaderEx.GetNullsafeDecimal("fpEKPmanuell");
				artikelfaktorenInfo.PreisEkKatInKW = iDataReaderEx.GetNullsafeDecimal("fpPreis");
				artikelfaktorenInfo.EinheitKat = new ZJson(isoCode, iDataReaderEx.GetString("EinheitKat")).GetString();
				// The base-article unit texts stay unset when there is no linked variant or base
				// article.
				if (!iDataReaderEx.IsDBNull("EinheitEkStamm"))
				{
					artikelfaktorenInfo.EinheitEkStamm = new ZJson(isoCode, iDataReaderEx.GetString("EinheitEkStamm")).GetString();
				}
				if (!iDataReaderEx.IsDBNull("EinheitVkStamm"))
				{
					artikelfaktorenInfo.EinheitVkStamm = new ZJson(isoCode, iDataReaderEx.GetString("EinheitVkStamm")).GetString();
				}
				if (!iDataReaderEx.IsDBNull("ppsEinheitID"))
				{
					artikelfaktorenInfo.EinheitPPS = EinheitenTabelle.GetEinheitByID(iDataReaderEx.GetInt32("ppsEinheitID"));
				}
				artikelfaktorenInfo.WährungKat = Währung.GetByIDnullSafe(iDataReaderEx.GetInt32("WaehrungID"));
				artikelfaktorenInfo.Lieferzeit = WE.GetWertEinheit(iDataReaderEx, "fpLieferzeit");
				artikelfaktorenInfo.VariantenID = iDataReaderEx.GetNullsafeInt("VariantenID", 0);
				artikelfaktorenInfo.KatalogartikelID = LieferantenkatalogID;
				artikelfaktorenInfo.NummerUndBezeichnung = (iDataReaderEx.GetNullsafeString("aBestellnummer") + " " + iDataReaderEx.GetNullsafeString("aBezeichnung1")).Trim();
			}
			return artikelfaktorenInfo;
		}

		/// <summary>
		/// Combines whichever criteria are given with AND. For example, Katartid 5, Variantenid 0
		/// and a supplier with ID 7 give "LieferantenartikelstammID=5 AND LieferantID=7". With no
		/// criteria it returns false without querying. Otherwise it returns the bSpezifischerPreis
		/// value of the row the scalar query returns.
		/// </summary>
		public static bool EinkaufspreisVorschlagen(Lieferant LF, int Variantenid, int Katartid)
		{
			string text = ((Katartid > 0) ? ("LieferantenartikelstammID=" + Katartid) : "");
			if (Variantenid > 0)
			{
				if (text == "")
				{
					text = "VariantenID=" + Variantenid;
				}
				else
				{
					text = text + " AND VariantenID=" + Variantenid;
				}
			}
			if (LF != null)
			{
				if (text == "")
				{
					text = "LieferantID=" + LF.ID;
				}
				else
				{
					text = text + " AND LieferantID=" + LF.ID;
				}
			}
			return text.Trim() != "" && Convert.ToBoolean(DbConnection.Current.getScalar("SELECT bSpezifischerPreis FROM Lieferantenartikelstamm WHERE " + text));
		}

		/// <summary>
		/// Returns the factor for converting EK to stock units. It is read from the cache when
		/// caching is on, otherwise from the catalog row's EK factor, and then cached.
		/// </summary>
		public static decimal GetFaktorEkZuLager(int ID)
		{
			decimal faktor = 1m;
			if (ht_cacheFaktor != null && ht_cacheFaktor.TryGetValue(ID, out faktor))
			{
				return faktor;
			}
			string cmd_text = "SELECT ekf.fpfaktorekzuvk,ekf.bFaktorVkZuEk FROM lieferantenartikelstamm las JOIN einkauffaktor ekf ON ekf.ekfaktorid=las.ekfaktorid AND lieferantenartikelstammid=" + ID;
			using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx(cmd_text))
			{
				if (iDataReaderEx.Read())
				{
					bool faktorUmgekehrt = false;
					if (!iDataReaderEx.IsDBNull("bFaktorVkZuEk"))
					{
						faktorUmgekehrt = iDataReaderEx.GetBoolean("bFaktorVkZuEk");
					}
					// A reversed factor is used as its reciprocal: a stored 4 gives 0.25. A stored
					// value of 0 or less gives 1 instead of a division by zero.
					if (faktorUmgekehrt)
					{
						faktor = ((iDataReaderEx.GetNullsafeDecimal("fpfaktorekzuvk") > decimal.Zero) ? (1m / iDataReaderEx.GetNullsafeDecimal("fpfaktorekzuvk")) : 1m);
					}
					else
					{
						faktor = iDataReaderEx.GetNullsafeDecimal("fpfaktorekzuvk");
					}
				}
			}
			// No matching row or a stored 0 yields the neutral factor 1, and that 1 is cached as
			// well.
			if (faktor == decimal.Zero)
			{
				faktor = 1m;
			}
			if (ht_cacheFaktor != null)
			{
				ht_cacheFaktor.Add(ID, faktor);
			}
			return faktor;
		}

		public static int[] GetLieferantenartikelIDs(int GeschäftspartnerID)
		{
			List<int> list = new List<int>();
			using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx("SELECT LieferantenartikelstammID FROM lieferantenartikelstamm WHERE LieferantID=" + GeschäftspartnerID))
			{
				while (iDataReaderEx.Read())
				{
					list.Add(iDataReaderEx.GetInt32("LieferantenartikelstammID"));
				}
			}
			return list.ToArray();
		}

		public static int[] GetLieferantenIDs(int VariantenID)
		{
			List<int> list = new List<int>();
			// Returns the distinct suppliers of a variant and leaves out rows whose LieferantID is
			// 2 or lower.
			using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx("SELECT DISTINCT LieferantID FROM lieferantenartikelstamm WHERE LieferantID>2 AND VariantenID=" + VariantenID))
			{
				while (iDataReaderEx.Read())
				{
					list.Add(iDataReaderEx.GetInt32("LieferantID"));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Falls back in steps: a delivery time of 0 in the unit with ID 14, then the catalog row's
		/// value, then the variant's order lead time. The last step applies only when the catalog
		/// value is 0, StammartikelPrüfen is set and the row's VariantenID is greater than 1.
		/// </summary>
		public static WertEinheit GetLieferzeit(int KatalogartikelID, bool StammartikelPrüfen)
		{
			WertEinheit wertEinheit = new WertEinheit(decimal.Zero, EinheitenTabelle.GetEinheitByID(14));
			WertEinheit gefundeneLieferzeit = null;
			int variantenID = 0;
			using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx("SELECT fpLieferzeit, fpLieferzeitWE,VariantenID FROM lieferantenartikelstamm WHERE LieferantenartikelstammID=" + KatalogartikelID))
			{
				if (iDataReaderEx.Read())
				{
					gefundeneLieferzeit = WE.GetWertEinheit(iDataReaderEx, "fpLieferzeit");
					variantenID = iDataReaderEx.GetNullsafeInt("Variantenid", 0);
				}
			}
			if (gefundeneLieferzeit != null)
			{
				wertEinheit = gefundeneLieferzeit;
			}
			if (wertEinheit.Wert == decimal.Zero && StammartikelPrüfen && variantenID > 1)
			{
				using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx("SELECT fpOffsetBestell, fpOffsetBestellWE FROM varianten WHERE variantenid = " + variantenID))
				{
					if (iDataReaderEx.Read())
					{
						gefundeneLieferzeit = WE.GetWertEinheit(iDataReaderEx, "fpOffsetBestell");
					}
				}
				if (gefundeneLieferzeit != null)
				{
					wertEinheit = gefundeneLieferzeit;
				}
			}
			return wertEinheit;
		}

		/// <summary>
		/// Unlike IstEindeutig, this does not exclude any record and accepts an empty number. It
		/// only reports whether at least one row of the supplier has this Bestellnummer.
		/// </summary>
		public static bool IstVorhanden(string Bestellnummer, int Lieferantid)
		{
			string sql = "SELECT COUNT(lieferantenartikelstammid) AS cnt FROM lieferantenartikelstamm WHERE aBestellnummer='" + DbTools.EscapeFullText(Bestellnummer) + "' AND LieferantID=" + Lieferantid;
			using (IDataReaderEx iDataReaderEx = DbConnection.Current.getResultReaderEx(sql))
			{
				if (iDataReaderEx.Read())
				{
					return iDataReaderEx.GetInt32("cnt") > 0;
				}
				return false;
			}
		}

		/// <summary>
		/// Creates and saves a catalog article from a document line for the given supplier, then
		/// releases the lock taken by the save and copies the base article's categories.
		/// </summary>
		public static Lieferantenkatalog KatalogartikelAnlegen(IArtikelPosition Pos, string Bestellnummer, string Bezeichnung1, string Bezeichnung2, Lieferant Lieferant, bool VerkaufsEinheitAusgewählt)
		{
			Variante artikel = Pos.Artikel;
			Basisartikel basisArtikel = artikel.BasisArtikel;
			Lieferantenkatalog lieferantenkatalog = new Lieferantenkatalog();
			// On a fresh record this returns false because there is no locker yet. The record is
			// still editable, so Save inserts it.
			lieferantenkatalog.QueryEditmode();
			lieferantenkatalog.Lieferant = Lieferant;
			lieferantenkatalog.Bezeichnung1 = Bezeichnung1;
			lieferantenkatalog.Bezeichnung2 = Bezeichnung2;
			lieferantenkatalog.Bestellnummer = Bestellnummer;
			// Runs after Lieferant is set, so the uniqueness check uses that supplier's numbers.
			lieferantenkatalog.SetEindeutigeBestellnummer();
			lieferantenkatalog.Matchcode = basisArtikel.Matchcode;
			lieferantenkatalog.Zeichnungsnummer = basisArtikel.Zeichnungsnummer;
			lieferantenkatalog.Version = basisArtikel.Version;
			lieferantenkatalog.VariantenID = artikel.ID;
			lieferantenkatalog.WaWiEinheit = (VerkaufsEinheitAusgewählt ? basisArtikel.EkEinheit : Pos.WaWiEinheit);
			// Comes after the WaWiEinheit setter, so the base article's EK factor replaces the
			// factor that setter looked up.
			lieferantenkatalog.SetEkFaktorID(basisArtikel.EKFaktorID);
			lieferantenkatalog.Rabattgruppe = Pos.Rabatt;
			// Set before Listenpreis, so the price below goes into EVP and Einkaufspreis is
			// derived from Rabattgruppe.
			lieferantenkatalog.Preisvorschlagen = true;
			lieferantenkatalog.MengeProPreis = Pos.MengeProPreis;
			lieferantenkatalog.PreisVom = new ZephirDate(DateTime.Now);
			// When the sales unit was chosen, the price per EK unit is scaled by the base
			// article's EK quantity. For example, 2.50 * 10 gives 25 as the list price.
			lieferantenkatalog.Listenpreis = (VerkaufsEinheitAusgewählt ? (Pos.EinzelPreisInEinkaufsEinheitNetto * Pos.BasisArtikel.EKMenge) : Pos.EinzelPreisInEinkaufsEinheitNetto);
			lieferantenkatalog.Save();
			lieferantenkatalog.LeaveEditmode();
			// Categories are added after Save because the list is bound to the ID at first access,
			// and only now is it the generated ID.
			KategorieListe kategorieListe = lieferantenkatalog.KategorienListe;
			foreach (Kategorie item in basisArtikel.KategorienListe.Items)
			{
				kategorieListe.Add(item.ID);
			}
			return lieferantenkatalog;
		}

		/// <summary>
		/// Each ID is loaded with its own constructor call, so every article costs one more query.
		/// </summary>
		public static Lieferantenkatalog[] KatalogartikelFürArtikelLaden(int ArtikelID)
		{
			IList ids = DbConnection.Current.getSingleColumn_Raw("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE VariantenID=" + ArtikelID);
			List<Lieferantenkatalog> list = new List<Lieferantenkatalog>(ids.Count);
			foreach (object id in ids)
			{
				list.Add(new Lieferantenkatalog((int)id));
			}
			return list.ToArray();
		}

		public static Lieferantenkatalog[] KatalogartikelFürArtikelLaden(int ArtikelID, CheckState ArchivStatus)
		{
			// Indeterminate applies no archive filter. Unchecked and Checked map through the clamp
			// to bArchiv=0 and bArchiv=1.
			string str = (ArchivStatus == CheckState.Indeterminate) ? "" : (" AND bArchiv=" + FMath.Clamp((int)ArchivStatus, 0, 1));
			IList ids = DbConnection.Current.getSingleColumn_Raw("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE VariantenID=" + ArtikelID + str);
			List<Lieferantenkatalog> list = new List<Lieferantenkatalog>(ids.Count);
			foreach (object id in ids)
			{
				list.Add(new Lieferantenkatalog((int)id));
			}
			return list.ToArray();
		}

		public static Lieferantenkatalog[] KatalogartikelFürArtikelLaden(int ArtikelID, int LieferantID)
		{
			IList ids = DbConnection.Current.getSingleColumn_Raw("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE VariantenID=" + ArtikelID + " AND LieferantID=" + LieferantID);
			List<Lieferantenkatalog> list = new List<Lieferantenkatalog>(ids.Count);
			foreach (object id in ids)
			{
				list.Add(new Lieferantenkatalog((int)id));
			}
			return list.ToArray();
		}

		/// <summary>
		/// Loads at most one matching article. More is true exactly when a row was found.
		/// </summary>
		public static Lieferantenkatalog KatalogartikelFürArtikelLaden(int ArtikelID, int LieferantID, out bool More)
		{
			IList ids = DbConnection.Current.getSingleColumn_Raw("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE VariantenID=" + ArtikelID + " AND LieferantID=" + LieferantID + " LIMIT 1");
			Lieferantenkatalog lieferantenkatalog = null;
			if (ids.Count > 0)
			{
				lieferantenkatalog = new Lieferantenkatalog((int)ids[0]);
			}
			More = ids.Count > 0;
			return lieferantenkatalog;
		}

		public static Lieferantenkatalog[] KatalogartikelLaden(Lieferant Lieferant, Variante Artikel)
		{
			// A null supplier gives an empty array without a query.
			if (Lieferant == null)
			{
				return new Lieferantenkatalog[0];
			}
			return KatalogartikelLaden(Lieferant.ID, Artikel.ID, "");
		}

		public static Lieferantenkatalog[] KatalogartikelLaden(int LieferantID, int ArtikelID, string Bestellnummer)
		{
			if (!DatensatzToolkit.IsValidID(LieferantID))
			{
				return new Lieferantenkatalog[0];
			}
			// An invalid ArtikelID searches rows without a variant (VariantenID IS NULL).
			// Bestellnummer is passed as a parameter only when it is given, and archived rows are
			// always left out.
			string text = "SELECT LieferantenArtikelstammID FROM LieferantenArtikelstamm " + $"WHERE LieferantID={LieferantID} AND VariantenID" + (DatensatzToolkit.IsValidID(ArtikelID) ? $" = {ArtikelID}" : " IS NULL") + (string.IsNullOrEmpty(Bestellnummer) ? "" : " AND aBestellnummer = ?") + " AND bArchiv = 0";
			Parameter[] parameter = string.IsNullOrEmpty(Bestellnummer) ? new Parameter[0] : new Parameter[] { new Parameter("aBestellnummer", Bestellnummer) };
			IList ids = DbConnection.Current.getSingleColumn_Raw(text, parameter);
			Lieferantenkatalog[] katalogartikel = new Lieferantenkatalog[ids.Count];
			int index = 0;
			foreach (int item in ids)
			{
				katalogartikel[index++] = new Lieferantenkatalog(item);
			}
			return katalogartikel;
		}

		public static Lieferantenkatalog Laden(Lieferant Lieferant, string Nummer)
		{
			// Without a supplier, the number is searched across all suppliers and the ID the
			// scalar query returns is used. No match throws ApplicationException.
			object scalar = (Lieferant == null) ? DbConnection.Current.getScalar("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE aBestellnummer=?", new Parameter("aBestellnummer", Nummer)) : DbConnection.Current.getScalar("SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE LieferantID=? AND aBestellnummer=?", new Parameter("LieferantID", Lieferant.ID), new Parameter("aBestellnummer", Nummer));
			if (scalar == null)
			{
				throw new ApplicationException(Sprachtools.Translate("Der Katalogartikel wurde nicht gefunden."));
			}
			return new Lieferantenkatalog(Convert.ToInt32(scalar));
		}

		/// <summary>
		/// Walks the document's article lines and skips lines with a bill of materials. It returns
		/// the catalog article IDs and adds the article IDs to the caller's BasisArtikelIDs list,
		/// so both lists can be passed to UpdateEKVK_Timestamp.
		/// </summary>
		public static ZList<int> PrepareEKVK_Timestamp(IBeleg Beleg, ZList<int> BasisArtikelIDs)
		{
			ZList<int> zList = new ZList<int>();
			foreach (IArtikelPosition artikelPosition in Beleg.ArtikelPositionen)
			{
				if (artikelPosition.Stückliste == null)
				{
					if (artikelPosition.LieferantenartikelID != 0)
					{
						zList.TryAdd(artikelPosition.LieferantenartikelID);
					}
					if (artikelPosition.ArtikelID != 0)
					{
						BasisArtikelIDs.TryAdd(artikelPosition.ArtikelID);
					}
				}
			}
			return zList;
		}

		/// <summary>
		/// Unlinks the given catalog articles from their variant, but only rows whose current
		/// VariantenID is in Varianten. A null or empty ID list does nothing.
		/// </summary>
		public static void SetStammartikelNull(List<int> LieferantenkatalogArtikel, VariantenCollection Varianten)
		{
			if (LieferantenkatalogArtikel == null || LieferantenkatalogArtikel.Count == 0)
			{
				return;
			}
			string text = "UPDATE LieferantenArtikelstamm SET VariantenID=NULL WHERE LieferantenArtikelstammID IN" + DbTools.Tuple2String(LieferantenkatalogArtikel);
			text = text + " AND VariantenID IN" + DbTools.Tuple2String(Varianten);
			DbConnection.Current.nonquery(text);
		}

		/// <summary>
		/// Keeps discounts tied to a tech position from pointing at catalog articles that are about
		/// to be removed by setting their catalog link to NULL. For the given variants it also
		/// clears the article number in fremdleistungtechposzuo. A null or empty ID list does
		/// nothing.
		/// </summary>
		public static void SichereFLRabatteVormLöschen(List<int> LieferantenkatalogArtikel, VariantenCollection Varianten)
		{
			if (LieferantenkatalogArtikel == null || LieferantenkatalogArtikel.Count == 0)
			{
				return;
			}
			string cmd_text = "UPDATE rabatte r SET r.lieferantenartikelid=NULL WHERE r.techposid IS NOT NULL AND r.lieferantenartikelid IN" + DbTools.Tuple2String(LieferantenkatalogArtikel);
			DbConnection.Current.nonquery(cmd_text);
			if (Varianten != null && Varianten.Count > 0)
			{
				cmd_text = "UPDATE fremdleistungtechposzuo f JOIN varianten v ON f.aArtikelnummer=v.aArtikelnummer SET f.aArtikelnummer='' WHERE v.VariantenID IN" + DbTools.Tuple2String(Varianten);
				DbConnection.Current.nonquery(cmd_text);
			}
		}

		/// <summary>
		/// Recomputes the last-purchase and last-sale dates from purchase documents for catalog
		/// articles and base articles. A null ID list means all rows, while an empty list skips
		/// that part. Document type Einkaufsangebot skips the purchase date and Einkaufsauftrag
		/// skips the sale date; any other type updates both.
		/// </summary>
		public static void UpdateEKVK_Timestamp(DbConnection DBConn, BelegTyp Belegtyp, ZList<int> LieferantenKatIDs, ZList<int> BasisArtikelIDs)
		{
			try
			{
				string sql;
				if (LieferantenKatIDs == null || LieferantenKatIDs.Count > 0)
				{
					// Makes failing statements throw so the sequence stops. The catch swallows the
					// error, and finally turns the setting off again.
					DBConn.EnableExceptionsPermanent = true;
					if (Belegtyp != BelegTyp.frmEinkaufsangebot)
					{
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
						// Each catalog article is joined to the documents of one fixed type. The
						// derived table sorts each article's dates newest first, with the LIMIT
						// attached, before the outer GROUP BY picks one row per article. Articles
						// without such documents get a row with a NULL date.
						sql = "CREATE TEMPORARY TABLE tmplas SELECT * FROM ( SELECT las.LieferantenArtikelstammID,eb.dateErstellung FROM lieferantenartikelstamm las LEFT JOIN bestellungartikelpositionen bap ON las.LieferantenArtikelstammID=bap.LieferantenArtikelstammID LEFT JOIN einkaufartikelpositionen eap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID LEFT JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID AND eb.BelegTyp=1610612741" + ((LieferantenKatIDs == null) ? "" : (" WHERE las.LieferantenArtikelstammID IN" + DbTools.Tuple2String(LieferantenKatIDs))) + " ORDER BY las.LieferantenArtikelstammID,eb.dateErstellung DESC LIMIT 18446744073709551615) a GROUP BY LieferantenArtikelstammID";
						DBConn.nonquery(sql);
						// Rows listed in tmplas take its date, and a NULL date clears the stored
						// value.
						DBConn.nonquery("UPDATE lieferantenartikelstamm,tmplas SET lieferantenartikelstamm.dateLtzEinkauf=tmplas.dateErstellung WHERE lieferantenartikelstamm.LieferantenArtikelstammID=tmplas.LieferantenArtikelstammID");
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
					}
					if (Belegtyp != BelegTyp.frmEinkaufsauftrag)
					{
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
						sql = "CREATE TEMPORARY TABLE tmplas SELECT * FROM ( SELECT las.LieferantenArtikelstammID,eb.dateErstellung FROM lieferantenartikelstamm las LEFT JOIN bestellungartikelpositionen bap ON las.LieferantenArtikelstammID=bap.LieferantenArtikelstammID LEFT JOIN einkaufartikelpositionen eap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID LEFT JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID AND eb.BelegTyp=536870917" + ((LieferantenKatIDs == null) ? "" : (" WHERE las.LieferantenArtikelstammID IN" + DbTools.Tuple2String(LieferantenKatIDs))) + " ORDER BY las.LieferantenArtikelstammID,eb.dateErstellung DESC LIMIT 18446744073709551615) a GROUP BY LieferantenArtikelstammID";
						DBConn.nonquery(sql);
						DBConn.nonquery("UPDATE lieferantenartikelstamm,tmplas SET lieferantenartikelstamm.dateLtzVerkauf=tmplas.dateErstellung WHERE lieferantenartikelstamm.LieferantenArtikelstammID=tmplas.LieferantenArtikelstammID");
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
					}
				}
				if (BasisArtikelIDs == null || BasisArtikelIDs.Count > 0)
				{
					DBConn.EnableExceptionsPermanent = true;
					if (Belegtyp != BelegTyp.frmEinkaufsangebot)
					{
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
						// For base articles, MAX picks the newest document date per variant
						// directly. A variant without matching documents gets NULL, which then
						// clears the date of its base article.
						sql = "CREATE TEMPORARY TABLE tmplas SELECT v.VariantenID,MAX(eb.dateErstellung) AS dateErstellung FROM varianten v LEFT JOIN bestellungartikelpositionen bap ON v.VariantenID=bap.ArtikelID LEFT JOIN einkaufartikelpositionen eap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID LEFT JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID AND eb.BelegTyp=1610612741" + ((BasisArtikelIDs == null) ? "" : (" WHERE v.VariantenID IN" + DbTools.Tuple2String(BasisArtikelIDs))) + " GROUP BY v.VariantenID LIMIT 18446744073709551615";
						DBConn.nonquery(sql);
						DBConn.nonquery("UPDATE basisartikel,varianten,tmplas SET basisartikel.dateLtzEinkauf=tmplas.dateErstellung WHERE basisartikel.BasisartikelID=varianten.BasisartikelID AND varianten.VariantenID=tmplas.VariantenID");
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
					}
					if (Belegtyp != BelegTyp.frmEinkaufsauftrag)
					{
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
						sql = "CREATE TEMPORARY TABLE tmplas SELECT v.VariantenID,MAX(eb.dateErstellung) AS dateErstellung FROM varianten v LEFT JOIN bestellungartikelpositionen bap ON v.VariantenID=bap.ArtikelID LEFT JOIN einkaufartikelpositionen eap ON bap.BestellungArtikelPositionenID=eap.BestellungArtikelPositionenID LEFT JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID AND eb.BelegTyp=536870917" + ((BasisArtikelIDs == null) ? "" : (" WHERE v.VariantenID IN" + DbTools.Tuple2String(BasisArtikelIDs))) + " GROUP BY v.VariantenID";
						DBConn.nonquery(sql);
						DBConn.nonquery("UPDATE basisartikel,varianten,tmplas SET basisartikel.dateLtzVerkauf=tmplas.dateErstellung WHERE basisartikel.BasisartikelID=varianten.BasisartikelID AND varianten.VariantenID=tmplas.VariantenID");
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmplas");
					}
				}
			}
			catch
			{
			}
			finally
			{
				// Always reset, even after an error, so later statements on the shared connection
				// are not affected.
				DBConn.EnableExceptionsPermanent = false;
			}
		}
	}
}
