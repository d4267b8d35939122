using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using PPS.Enumerations;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Technologien.Verantwortungsbereich;
using PPS.Produktionsartikel;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Pool;
using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
using WindowsControlLibrary.ZephirEinrichtung;
using CallaTia;
using WaWi.Artikel.Rabatte;
using WindowsControlLibrary;
using PPS.Organisationseinheiten;
using PPS.Einrichtung;
using PPS.Konstanten;
using PPS.Ressourcen;
using History = PPS.Planung.Technologien.Logging.History;

namespace PPS.Planung.Technologien
{
	/// <summary>
	/// Zusammenfassung für Technologie.
	/// </summary>
	public class Technologie : ILockableDatensatz, ITechnologiePositionInterface, ITechnologie
	{
		private PropertyHistoryEntry technologienummerHistory;
		private PropertyHistoryEntry bezeichnungHistory;
		private PropertyHistoryEntry suchbegriffHistory;
		private PropertyHistoryEntry beschreibungHistory;
		private PropertyHistoryEntry endproduktHistory;
		private PropertyHistoryEntry statusHistory;
		private PropertyHistoryEntry losgrößeHistory;

		private string bezeichnung = String.Empty;
		private string suchbegriff =String.Empty;
		private bool bGehörtZuFa = false;
		private bool bArchiv = false;
		private bool bArchivVorSpeichern = false;
		private string beschreibungRTF = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1031{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}} \\viewkind4\\uc1\\pard\\tx720\\tx1440\\tx2160\\tx2880\\tx3600\\tx4320\\tx5040\\tx5760\\tx6480\\tx7200\\tx7920\\tx8640\\tx9360\\tx10080\\tx10800\\tx11520\\tx12240\\tx12960\\tx13680\\tx14400\\tx15120\\f0\\fs17\\par }";
		private ZephirDate gültigBis;
		private User bearbeiter;
		public DateTime aktDatum;
		private bool updateBasisartikel = true;

		private WaWi.Artikel.Artikelstamm.Basisartikel ba;
		private TechnologiepositionCollection techposCollection;
		private int id;
		private Kalkulation.Kalkulation aktKalk;
		private WertEinheit losgröße;
		private DataRowLocker rowLocker;
		private int langtextID;
		private static string messagesFürAuftragKopieren=string.Empty;
		private MehrsprachenText langBeschr;
		private int kurztextID;
		private MehrsprachenText kurzBeschr;
		private Werkbereich werkbereich;
		private VerantwortungsBereichCollection verantwortBereiche;
		private WertEinheit bearbeitungsmenge;
		private WaWi.Artikel.Artikelstamm.Variante variante;
		private bool createBasisArtikel;
		private static Dictionary<int, int> ht_cacheStammtechnologieID = null;

		private int stammtechnologieID;

		/// <summary>
		/// Zugriff auf das Kürzel (Addon) der Technologie
		/// </summary>
		public string Kürzel
		{
			get;
			set;
		} = string.Empty;

		/// <summary>
		/// Zugriff auf die Strategie der Ausschussberechnung
		/// </summary>
		public AusschussStrategie AusschussStrategie
		{
			get;
			set;
		} = AusschussStrategie.SimpleBottomUp;

		/// <summary>
		/// Zugriff auf die Nummer der Technologie
		/// </summary>
		public string Nummer
		{
			get;
			set;
		} = string.Empty;

		public DateTime AktDatum
		{
			get
			{
				// Each read queries the database time and stores it in aktDatum.
				aktDatum = DbConnection.Current.GetDate();
				return aktDatum;
			}
		}

		public bool MengeTeilbar
		{
			get;set;
		}

		/// <summary>
		/// Gibt die ausgewählten Druckoptionen an.
		/// </summary>
		public int Druckoptionen
		{
			get;set;
		}

		/// <summary>
		/// Gibt die ausgewählten Überführungsoptionen für die Technologie an.
		/// </summary>
		public int ÜberführungsFlag
		{
			get;set;
		}

		#region Werkbereich

		public int WerkbereichID
		{
			get;set;
		}

		public Werkbereich Werkbereich
		{
			get
			{
				// A missing plant area is represented by ID 0 and returns null.
				if (WerkbereichID == 0)
					return null;

				if (werkbereich == null)
					werkbereich = new Werkbereich(WerkbereichID);
				return werkbereich;
			}
			set
			{
				werkbereich = value;
			}
		}

		#endregion Werkbereich

		public bool RestriktiveBDE
		{
			get;set;
		}

		/// <summary>
		/// Liefert bzw. setzt die aktuelle Kalkulation,
		/// falls der Datensatz neu ist, wird null zurückgegeben.
		/// </summary>
		public Kalkulation.Kalkulation AktKalkulation
		{
			get
			{
				if (aktKalk == null)
				{
					// A new record has no calculation. If loading fails, a fresh calculation is
					// created instead of surfacing the error.
					if (!IsNew)
					{
						try
						{
							aktKalk = new Kalkulation.Kalkulation(this);
						}
						catch (ApplicationException)
						{
							//Falls ich unerwarteter Weise keine Kalkulation hole, wird automatisch eine erzeugt!
							aktKalk = new Kalkulation.Kalkulation(this, true);	 //neue erstellen
						}
					}
					else
						return null;
				}
				return aktKalk;
			}
			set
			{
				aktKalk = value;
			}
		}

		public HistoryObjekt HistoryObjekt
		{
			get
			{
				int id = this.ID;
				if (0 == id)
					return null;
				return new HistoryObjekt(this, HistoryTables.Technologie);
			}
		}

		/// <summary>
		/// Gibt einzelnde Änderungen an der Technologie als String zurück
		/// </summary>
		public string SystemHistoryString
		{
			get
			{
				// New and modified records take precedence over the deleted text. The change text
				// lists only entries whose value differs from the baseline.
				if (this.IsNew)
					return "Technologie angelegt";
				else if (Modified)
				{
					List<string> protokollNachrichten = new List<string>();
					if (technologienummerHistory != null && technologienummerHistory.HasMessage)
						protokollNachrichten.Add(technologienummerHistory.ToString());
					if (bezeichnungHistory != null && bezeichnungHistory.HasMessage)
						protokollNachrichten.Add(bezeichnungHistory.ToString());
					if (suchbegriffHistory != null && suchbegriffHistory.HasMessage)
						protokollNachrichten.Add(suchbegriffHistory.ToString());
					if (beschreibungHistory != null && beschreibungHistory.HasMessage)
						protokollNachrichten.Add(beschreibungHistory.ToString());
					if (endproduktHistory != null && endproduktHistory.HasMessage)
						protokollNachrichten.Add(endproduktHistory.ToString());
					if (statusHistory != null && statusHistory.HasMessage)
						protokollNachrichten.Add(statusHistory.ToString());
					if (losgrößeHistory != null && losgrößeHistory.HasMessage)
						protokollNachrichten.Add(losgrößeHistory.ToString());

					return string.Join("\n", protokollNachrichten.ToArray());
				}
				else if (this.IsDeleted)
					return "Technologie gelöscht";
				return string.Empty;
			}
		}

		/// <summary>
		/// Zugriff auf die Versionsnummer des Datensatzes.
		/// </summary>
		public int Version
		{
			get;
			set;
		}

		/// <summary>
		/// Zeigt an, ob der Datensatz bereits gelöscht wurde.
		/// </summary>
		public bool IsDeleted
		{
			get;
			private set;
		}

		#region ILockableDatensatz-Implementierung

		/// <summary>
		/// Zugriff auf den DataRowLocker-Sperrmechanismus.
		/// </summary>
		public DataRowLocker RowLocker
		{
			get
			{
				if (rowLocker == null)
					rowLocker = CreateDataRowLocker();
				return rowLocker;
			}
		}

		#endregion

		/// <summary>
		/// Liefert bzw. setzt die Artikelnummer der Technologie
		/// </summary>
		public string TechnologieNummer
		{
			get
			{
				return this.Nummer;
			}
			set
			{
				if (value.Length > 100)
					throw new ApplicationException(Sprachtools.Translate("Die Technologienummer ist zu lang. Sie darf maximal 100 Zeichen beinhalten."));
				if (!value.Equals(this.Nummer))
				{
					this.Nummer = value;
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Zugriff auf die Kopienummer
		/// </summary>
		public int KopieNummer
		{
			get;
			set;
		}

		/// <summary>
		/// Liefert die volle Technologienummer (+ Kopienummer)
		/// </summary>
		public string VolleNummer
		{
			get
			{
				// For example, number "4711" with copy 2 gives "4711-2".
				return TechnologieNummer + "-" + KopieNummer.ToString();
			}
		}

		/// <summary>
		/// Liefert bzw. setzt die Bezeichnung der Technologie
		/// </summary>
		public string Bezeichnung
		{
			get
			{
				return this.bezeichnung;
			}
			set
			{
				if (value.Length > 100)
					throw new ApplicationException(Sprachtools.Translate("Die Bezeichnung ist zu lang. Sie darf maximal 100 Zeichen beinhalten."));
				if (!value.Equals(this.bezeichnung))
				{
					this.bezeichnung = value;
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Liefert bzw. setzt die Beschreibung der Technologie im RTF-Format
		/// </summary>
		public string BeschreibungRTF
		{
			get
			{
				return RichTextConverter.ConvertToRtfIfNot(this.beschreibungRTF);
			}
			set
			{
				if (value.Length > 65535)
					throw new ApplicationException(Sprachtools.Translate("Die Beschreibung ist zu lang. Sie darf maximal 65535 Zeichen enthalten."));
				if (!value.Equals(this.beschreibungRTF))
				{
					this.beschreibungRTF = value;
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Liefert bzw. setzt den Suchbegriff für die Technologie
		/// </summary>
		public string Suchbegriff
		{
			get
			{
				return suchbegriff;
			}
			set
			{
				if (value.Length > 100)
					throw new ApplicationException(Sprachtools.Translate("Der Suchbegriff ist zu lang. Er darf maximal 100 Zeichen enthalten."));
				if (!value.Equals(this.suchbegriff))
				{
					this.suchbegriff = value;
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Die TechnologieNummer wird auch für den Artikelstamm verwendet.
		/// </summary>
		public WaWi.Artikel.Artikelstamm.Basisartikel BasisArtikel
		{
			get
			{
				// The base article is looked up lazily, only when variant assignments exist, and
				// the result is then kept.
				if (ba == null && Produktionsartikel.Produktionsartikel.HasTechVariantenZuO(this))
					return ba = Produktionsartikel.Produktionsartikel.LoadBasisArtikelByTech(this);
				return ba;
			}
		}

		/// <summary>
		/// Liefert die Materialvariante zur Technologie
		/// </summary>
		public WaWi.Artikel.Artikelstamm.Variante Variante
		{
			get
			{
				if (variante == null)
					variante = Produktionsartikel.Produktionsartikel.LoadVarianteByTech(this);
				return variante;
			}
		}

		/// <summary>
		/// Liefert bzw. setzt die Losgröße mit der gearbeitet werden soll
		/// </summary>
		public WertEinheit Losgröße
		{
			get
			{
				return this.losgröße;
			}
			set
			{
				if (value == null || value.AktEinheit == null)
					throw new ApplicationException(Sprachtools.Translate("Geben Sie bitte eine Losgröße ein."));
				if (value.Wert < 0)
					throw new ApplicationException(Sprachtools.Translate("Es sind keine negativen Mengen erlaubt."));

				// The value is copied so later changes to the caller's object do not affect this
				// routing.
				if (this.losgröße == null || value != this.losgröße)
				{
					this.losgröße = new WertEinheit(value.Wert, value.AktEinheit);
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Bestimmt, ob der Ausschuss auf die Bearbeitungsmenge oder die Produktionsmenge gerechnet wird
		/// </summary>
		public bool AusschussNachProduktionsmenge
		{
			get
			{
				return this.AusschussStrategie == AusschussStrategie.AbsoluteTopDown
					|| this.AusschussStrategie == AusschussStrategie.AbsoluteBottomUp;
			}
			set
			{
				// The two flags describe one strategy. This setter switches between Simple and
				// Absolute and keeps the direction; the TopDown and BottomUp setters switch the
				// direction and keep the kind.
				if (value)
				{
					if (this.AusschussStrategie == AusschussStrategie.SimpleTopDown)
						this.AusschussStrategie = AusschussStrategie.AbsoluteTopDown;
					else if (this.AusschussStrategie == AusschussStrategie.SimpleBottomUp)
						this.AusschussStrategie = AusschussStrategie.AbsoluteBottomUp;
				}
				else
				{
					if (this.AusschussStrategie == AusschussStrategie.AbsoluteTopDown)
						this.AusschussStrategie = AusschussStrategie.SimpleTopDown;
					else if (this.AusschussStrategie == AusschussStrategie.AbsoluteBottomUp)
						this.AusschussStrategie = AusschussStrategie.SimpleBottomUp;
				}
			}
		}

		/// <summary>
		/// Bestimmt, ob der Ausschuss Top-Down berechnet wird
		/// </summary>
		public bool TopDown
		{
			get
			{
				return this.AusschussStrategie == AusschussStrategie.SimpleTopDown
					|| this.AusschussStrategie == AusschussStrategie.AbsoluteTopDown;
			}
			set
			{
				if (value)
				{
					if (this.AusschussStrategie == AusschussStrategie.SimpleBottomUp)
						this.AusschussStrategie = AusschussStrategie.SimpleTopDown;
					else if (this.AusschussStrategie == AusschussStrategie.AbsoluteBottomUp)
						this.AusschussStrategie = AusschussStrategie.AbsoluteTopDown;
				}
				else
				{
					if (this.AusschussStrategie == AusschussStrategie.SimpleTopDown)
						this.AusschussStrategie = AusschussStrategie.SimpleBottomUp;
					else if (this.AusschussStrategie == AusschussStrategie.AbsoluteTopDown)
						this.AusschussStrategie = AusschussStrategie.AbsoluteBottomUp;
				}
			}
		}

		/// <summary>
		/// Bestimmt, ob der Ausschuss Bottom-Up berechnet wird
		/// </summary>
		public bool BottomUp
		{
			get
			{
				return this.AusschussStrategie == AusschussStrategie.SimpleBottomUp
					|| this.AusschussStrategie == AusschussStrategie.AbsoluteBottomUp;
			}
			set
			{
				if (value)
				{
					if (this.AusschussStrategie == AusschussStrategie.SimpleTopDown)
						this.AusschussStrategie = AusschussStrategie.SimpleBottomUp;
					else if (this.AusschussStrategie == AusschussStrategie.AbsoluteTopDown)
						this.AusschussStrategie = AusschussStrategie.AbsoluteBottomUp;
				}
				else
				{
					if (this.AusschussStrategie == AusschussStrategie.SimpleBottomUp)
						this.AusschussStrategie = AusschussStrategie.SimpleTopDown;
					else if (this.AusschussStrategie == AusschussStrategie.AbsoluteBottomUp)
						this.AusschussStrategie = AusschussStrategie.AbsoluteTopDown;
				}
			}
		}

		/// <summary>
		/// Liefert bzw. setzt die tatsächliche Bearbeitungsmenge für dieses Produkt
		/// </summary>
		public WertEinheit Bearbeitungsmenge
		{
			get
			{
				// Without its own value, the processing quantity falls back to the lot size object
				// itself, not a copy.
				if (bearbeitungsmenge == null)
					bearbeitungsmenge = Losgröße;
				return bearbeitungsmenge;
			}
			set
			{
				bearbeitungsmenge = value;
			}
		}

		/// <summary>
		/// Liefert bzw. setzt das Gültigkeitsdatum der Technologie
		/// </summary>
		public ZephirDate GültigAb
		{
			get;
			set;
		}

		/// <summary>
		/// Liefert bzw. setzt das Ablaufdatum der Technologie
		/// </summary>
		public ZephirDate GültigBis
		{
			get
			{
				return gültigBis;
			}
			set
			{
				// A new end date is accepted only if it lies after GültigAb. Otherwise the user is
				// warned and the old value stays. A date is also ignored when GültigAb is null.
				// Null always clears the date.
				if (value != null)
				{
					if (GültigAb != null)
					{
						if (GültigAb.Datum < value)
						{
							gültigBis = value;
						}
						else
							VerweisManager.SendMessage(Sprachtools.Translate("Das Datum liegt vor dem Anfangsdatum bitte prüfen Sie Ihre Eingabe!"), null, null, null, null, MessageOutput.ToUser);
					}
				}
				else
				{
					gültigBis = value;
				}
			}
		}

		/// <summary>
		/// Liefert das Datum der Technologie
		/// </summary>
		public DateTime AngelegtAm
		{
			get;
			private set;
		}

		/// <summary>
		/// Liefert das Änderungsdatum der Technologie
		/// </summary>
		public DateTime GeändertAm
		{
			get;
			private set;
		}

		/// <summary>
		/// Zugriff auf den Technologiestatus
		/// </summary>
		public TechnologieStatus Status
		{
			get;
			set;
		}

		/// <summary>
		/// Zugriff auf die Einstellung Übernahme des Status von der Stammtechnologie
		/// </summary>
		public bool StatusVonStammtechnologieÜbernehmen
		{
			get;
			private set;
		}

		private KalkulationsEinstellungen mKalkulationsEinstellungen;
		/// <summary>
		/// Zugriff auf die Kalkulationseinstellungen der Technologie.
		/// </summary>
		public KalkulationsEinstellungen KalkulationsEinstellungen
		{
			get
			{
				if (mKalkulationsEinstellungen == null)
					LadeKalkulationsEinstellungen();
				return mKalkulationsEinstellungen;
			}
			set
			{
				mKalkulationsEinstellungen = value;
			}
		}

		/// <summary>
		/// Ermittelt die direkt unterhalb der Technologie liegenden BaugruppenPositionen.
		/// Bei einer originalen Unterbaugruppe handelt es sich i.d.R. genau um eine BaugruppenPosition.
		/// Natürlich kann eine Unterbaugruppe aber auch mehrfach ausgewählt worden sein.
		/// </summary>
		public List<BaugruppenPosition> UnterBaugruppenDirekt
		{
			get
			{
				List<BaugruppenPosition> bgps = new List<BaugruppenPosition>();
				// Modules are collected only one level deep, across all positions.
				foreach (TechnologiePosition tp in Positioncollection)
					foreach (BaugruppenPosition bgp in tp.BaugruppenCollection)
						bgps.Add(bgp);
				return bgps;
			}
		}

		/// <summary>
		/// Schreibt Einstellungen in die Kalkulation und speichert sie in der Datenbank.
		/// </summary>
		public void SetKalkulationsEinstellungen(KalkulationsEinstellungen kalkEinstellungen)
		{
			// Passing null deletes the stored settings. Any other value is stored immediately.
			if (kalkEinstellungen == null)
			{
				if (mKalkulationsEinstellungen != null)
					mKalkulationsEinstellungen.Löschen();
			}

			mKalkulationsEinstellungen = kalkEinstellungen;
			if (mKalkulationsEinstellungen != null)
				mKalkulationsEinstellungen.Speichern();
		}

		/// <summary>
		/// Wenn das Flag gesetzt ist wird der aktuelle Status immer von der Stammtechnologie übernommen.
		/// </summary>
		public void SetStatusVonStammtechnologieÜbernehmen(bool übernehmen)
		{
			// A change is ignored for unsaved records or when the value is unchanged. A master
			// routing only keeps the flag, while a copy reloads its status right away.
			if (ID == 0 || übernehmen == StatusVonStammtechnologieÜbernehmen)
				return;

			StatusVonStammtechnologieÜbernehmen = übernehmen;
			if (KopieNummer == 0)
				return;

			LoadStatus();
		}

		/// <summary>
		/// Aktuellisiert die Kosten im Arbeitsgang der Eigenleistung mit den Ressourcenkosten, 
		/// falls bei den Ressourcen das entsprechende Flag gesetzt ist.
		/// </summary>
		public void UpdateKostenEigenleistungRessourcen(bool mitUnterBaugruppen)
		{
			using (Transaction tx = Transaction.Wrap(DbConnection.Current))
			{
				try
				{
					// The resource lookups are cached during the cost update and reset in finally.
					// Modules are updated recursively inside the same transaction wrapper, and a
					// module without a routing aborts everything.
					bool bolRF = RessourcenFactory.CacheDataFromDB;
					bool bolAK = Arbeitskraft.CacheDataFromDB;
					bool bolMA = Maschine.CacheDataFromDB;
					bool bolWB = Werkbereich.CacheDataFromDB;
					bool bolLI = Lieferant.CacheDataFromDB_Lieferanten;

					RessourcenFactory.CacheDataFromDB = true;
					Arbeitskraft.CacheDataFromDB = true;
					Maschine.CacheDataFromDB = true;
					Werkbereich.CacheDataFromDB = true;
					Lieferant.CacheDataFromDB_Lieferanten = true;

					try
					{
						foreach (TechnologiePosition tp in Positioncollection)
							if (tp.Arbeitsgang != null && tp.Arbeitsgang.WerteAusStamm)
								tp.Arbeitsgang.UpdateKostenEigenleistungRessourcen();
					}
					finally
					{
						RessourcenFactory.CacheDataFromDB = bolRF;
						Arbeitskraft.CacheDataFromDB = false;
						Maschine.CacheDataFromDB = false;
						Werkbereich.CacheDataFromDB = false;
						Lieferant.CacheDataFromDB_Lieferanten = bolLI;
					}

					if (mitUnterBaugruppen)
						foreach (BaugruppenPosition bgp in UnterBaugruppenDirekt)
						{
							if (bgp.Technologie == null)
								throw new ApplicationException(Sprachtools.Translate("Fehler beim Aktualisieren der Ressourcenkosten aus dem Stamm:\r\n" + @"Baugruppenposition {0} ist mit keiner Technologie verknüpft.", bgp.Nummer));
							bgp.Technologie.UpdateKostenEigenleistungRessourcen(mitUnterBaugruppen);
						}
				}
				catch
				{
					tx.Rollback();
					throw;
				}
			}
		}

        #region Methoden

        	/// <summary>
		/// Prüft alle Materialien der Technologie auf Sperrung und bietet ggf. Ersatzartikel an
		/// </summary>
		/// <param name="techpos">Betroffene TechPos. Ist null wenn Technologie kein Material mit Sperre enthält</param>
		/// <returns>True wenn Abbruch gewählt wurde</returns>
		public bool AbbruchBeiArtikelSperre(out TechnologiePosition techpos)
		{
			bool abbruch = false;
			techpos = null;
			foreach (TechnologiePosition tp in this.Positioncollection)
			{
				Dictionary<int,MatZuordnungBaseDaten> ersetzteMats=new Dictionary<int,MatZuordnungBaseDaten>();
				foreach (MaterialPosition matpos in tp.MaterialCollection)
				{
					// For each locked material, the user may keep it, cancel, or replace it with
					// an alternative article. A replacement creates a new material position with
					// the quantities multiplied by the alternative's quantity. It leaves the inner
					// loop, so only one replacement per position is made per call.
					if (matpos.Artikel.BasisArtikel.ArtikelSperre)
					{
						if (matpos.Artikel.GetAlternativArtikel().Length == 0)
						{
							if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Artikel '{0}-{1}' ist gesperrt.\nMöchten Sie ihn trotzdem verwenden.", matpos.Nummer, matpos.Artikel.Bezeichnung), Sprachtools.Translate("Artikelsperre"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
							{
								abbruch = true;
								techpos = tp;
							}
						}
						else
						{
							DialogResult dr = VerweisManager.SendMessage_OBSOLETE(
								Sprachtools.Translate("Der Artikel '{0}-{1}' ist gesperrt.\nMöchten Sie stattdessen einen Alternativartikel verwenden.",
													matpos.Artikel.Nummer, matpos.Artikel.Bezeichnung),
													Sprachtools.Translate("Artikelsperre"),
													MessageBoxButtons.YesNoCancel,
													MessageBoxIcon.Warning);
							if (dr == DialogResult.Yes)
							{
								WaWi.Artikel.Artikelstamm.Folgeverarbeitung.Alternativartikel ersatzArtikel = Daten.Pps.VerweisManager.Instanz.ShowPPSAlternativArtikelDlg(matpos.Artikel);
								if (ersatzArtikel == null)
									break;

								var matRow = matpos.DatenObjekt;

								if (matpos.VariantenID != ersatzArtikel.FolgeArtikel.VariantenID)
								{
									MaterialPosition newMP = new MaterialPosition(tp, ersatzArtikel.FolgeArtikel.VariantenID);
									newMP.PosNum = matpos.PosNum;
									newMP.DirektArtikelBezeichnung = ersatzArtikel.FolgeArtikel.Bezeichnung;
									newMP.EKP = ersatzArtikel.FolgeArtikel.EKP;
									newMP.LagerplatzID = ersatzArtikel.FolgeArtikel.TempDefaultLager.ID;
									newMP.Lieferant = ersatzArtikel.FolgeArtikel.BasisArtikel.Lieferant;
									newMP.Lieferzeit = ersatzArtikel.FolgeArtikel.VorlaufBestellung;
									newMP.MengeFix = new WertEinheit(matpos.MengeFix.Wert, ersatzArtikel.FolgeArtikel.BasisArtikel.PPSEinheit) * ersatzArtikel.Menge;
									newMP.MengeVar = new WertEinheit(matpos.MengeVar.Wert, ersatzArtikel.FolgeArtikel.BasisArtikel.PPSEinheit) * ersatzArtikel.Menge;
									newMP.IsDirektArtikel = false;
									newMP.MaterialFaktor = 0;
									newMP.IsKundenbeistellung = matpos.IsKundenbeistellung;
									newMP.OptionalSelected = matpos.OptionalSelected;
									newMP.Bemerkung = matpos.Bemerkung;

									//Neues MatPos was zum Löschen vormerken. NICHT das aktual in der Iteration enumierte!
									ersetzteMats.Add(matpos.MatZuOrdnungID, matpos.GetMatZuordnungBaseDaten());
									newMP.Update();
								}

								//Änderung an TP, anzeigen.
								techpos = tp;
								break;
							}

							if (dr == DialogResult.Cancel)
							{
								abbruch = true;
								techpos = tp;
							}
						}
					}
				}

				//Zu ersetzende MatPos löschen, aber Laufindex/Zeitmess nachziehen!
				if (ersetzteMats.Keys.Count > 0)
				{
					//Alten MatEintrag löschen, neue Laufindizes bilden!
					for (int i = techpos.MaterialCollection.Count - 1; i >= 0; i--)
					{
						MaterialPosition matpos = techpos.MaterialCollection[i];
						if (ersetzteMats.ContainsKey(matpos.MatZuOrdnungID))
							techpos.MaterialCollection.Remove(matpos, true);
					}
					//Sortieren der Collection in der Tabelle nach dem Entfernen der Datensätze
					techpos.MaterialCollection.TableNeuSortieren();
				}
			}
			return abbruch;
		}

		/// <summary>
		/// Gibt an, ob das aktuelle Arbeitsgang (= bei dem die Losgröße erstellt wird)
		/// immer noch die Einheitenkategorie hat die der der Losgröße entspricht.
		/// </summary>
		/// <returns></returns>
		public bool EinheitenkonfliktLosgrößeLetzterAG()
		{
			TechnologiepositionCollection c = this.Positioncollection;

			if (c.Count == 0)
				return false;

			// The last operation is the position with the highest position number, not the last
			// one in the collection.
			TechnologiePosition lastAgTP = c[0];
			for (int i = 1; i < c.Count; i++)
				if (c[i].PositionsNummer > lastAgTP.PositionsNummer)
					lastAgTP = c[i];

			// A conflict exists only if both quantities are set and their unit categories differ.
			return c.Count - 1 != -1 && this.Losgröße != null && lastAgTP.Arbeitsgang != null && lastAgTP.Arbeitsgang.Bearbeitungsmenge != null && lastAgTP.Arbeitsgang.Bearbeitungsmenge.AktEinheit.Kategorie != this.Losgröße.AktEinheit.Kategorie;
		}

		/// <summary>
		/// liefert bzw. setzt die techpositions-collection,
		/// falls noch keine existiert(=null) wird immet eine neue geliefert
		/// </summary>
		public TechnologiepositionCollection Positioncollection
		{
			get
			{
				if (techposCollection == null)
					techposCollection = new TechnologiepositionCollection(this);
				return techposCollection;
			}
			set
			{
				techposCollection = value;
			}
		}

		/// <summary>
		/// Liefert bzw. setzt den Bearbeiter des Datensatzes.
		/// </summary>
		public User Bearbeiter
		{
			get
			{
				return bearbeiter;
			}
			set
			{
				if (value == null)
					throw new ApplicationException(Sprachtools.Translate("Geben Sie bitte einen Bearbeiter ein."));
				bearbeiter = value;
			}
		}

		/// <summary>
		/// Liefert bzw. setzt die Verantwortlichkeitszuweisungen dieser Technologie.
		/// </summary>
		public VerantwortungsBereichCollection VerantwortBereiche
		{
			get
			{
				if (verantwortBereiche == null)
					verantwortBereiche = VerantwortungsBereichCollection.getVerantwortungsbereiche(this.ID);
				return verantwortBereiche;
			}
			set
			{
				verantwortBereiche = value;
			}
		}

		/// <summary>
		/// Zugriff auf das Archivierungsflg
		/// </summary>
		public bool IstArchiviert
		{
			get
			{
				return this.bArchiv;
			}
			set
			{
				if (ID == 0)
					return;

				if (this.bArchiv == value)
					return;

				this.bArchiv = value;

				// Archiving spreads to every routing embedded as a sub-module. It does nothing for
				// unsaved records (ID 0) or when the value is unchanged.
				foreach (TechnologiePosition tp in Positioncollection)
					foreach (BaugruppenPosition bgp in tp.BaugruppenCollection)
						bgp.Technologie.IstArchiviert = this.bArchiv;
			}
		}

	#endregion
		#region Konstruktoren, Initialisierung etc.

		/// <summary>
		/// Konstruktor von Technologie.
		/// </summary>
		public Technologie(bool createBasisArtikel, string quellTechNummer = "")
		{
			// In demo mode, when the limit is reached, the constructor returns early and leaves an
			// uninitialised object with ID 0.
			if (createBasisArtikel && CheckDemoConstraints(null))
			{
				return;
			}

			InitBase(createBasisArtikel, quellTechNummer);

			WerkbereichID = Werkbereich.GetStandardwerkbereichID();
			werkbereich = Werkbereich.GetStandardwerkbereich();
			this.langBeschr = new MehrsprachenText(true);
			this.kurzBeschr = new MehrsprachenText(true);

			this.Druckoptionen = (int)PPSEinrichtung.GetEinrichtung().TechPrintOptions;
			// The scrap flag is applied through AusschussNachProduktionsmenge. This maps it onto
			// the default strategy SimpleBottomUp, giving AbsoluteBottomUp when it is set.
			this.AusschussNachProduktionsmenge = PPSEinrichtung.GetEinrichtung().AusschussNachProduktionsmenge;

			this.IsNew = true;
			this.Modified = false;
			this.IsDeleted = false;
			this.MengeTeilbar = true;
			this.bArchiv = false;
			this.InitializeEmptyPropertyHistory();
		}

		/// <summary>
		/// Konstruktor für die Erstellung einer Technologie bei der Artikelstammerfassung
		/// </summary>
		/// <param name="artikel">Artikelstammobjekt</param>
		public Technologie(WaWi.Artikel.Artikelstamm.Variante artikel)
		{
			// Variant ID 1 is exempt from the demo limit check.
			if (artikel != null && artikel.ID != 1 && CheckDemoConstraints(null))
			{
				return;
			}

			//d.h. ich erzeuge eine Technologie und möchte danach eine neue Materialvariante zu diesem BasisArtikel speichern
			this.updateBasisartikel = false;

			this.AngelegtAm = DbConnection.Current.GetDateTime(false);

			this.GeändertAm = this.AngelegtAm;
			this.Druckoptionen = (int)PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().TechPrintOptions;
			this.AusschussNachProduktionsmenge = PPSEinrichtung.GetEinrichtung().AusschussNachProduktionsmenge;
			// The row is inserted first so that history, calculation and Save can refer to the ID.
			this.ID = DbConnection.Current.InsertValues_ID("Technologie", new Parameter[] {
				new Parameter("aTechnologienummer", Guid.NewGuid()),
				new Parameter("dateVeraendertAm", this.GeändertAm),
				new Parameter("dateAngelegtAm", this.AngelegtAm),new Parameter("ABESCHREIBUNG", "") });

			this.ba = artikel.BasisArtikel;
			this.Kürzel = artikel.Addon;
			this.bezeichnung = artikel.Bezeichnung;
			//Nummer ist sonst ein anderer Objekt! --> TechnologieNummer
			this.Nummer = artikel.Artikelnummer;
			this.GültigAb = artikel.GültigAb;
			this.gültigBis = artikel.GültigBis;

			// The base article's short text is taken over only when the setup enables it. A new
			// multilingual copy is made so the routing owns its own text ID.
			if (this.ba.KurzBeschreibung != null && PPSEinrichtung.GetEinrichtung().KurztextAutomatischÜbernehmen)
			{
				this.BeschreibungRTF = this.ba.KurzBeschreibung[Mandant.Current.SprachID];
				this.kurzBeschr = new MehrsprachenText(this.ba.KurzBeschreibung);
				this.kurztextID = this.kurzBeschr.ID;
			}
			this.Nummer = artikel.Artikelnummer;
			this.suchbegriff = artikel.BasisArtikel.Matchcode;
			this.Bearbeiter = User.Current;
			this.Status = PPSEinrichtung.GetEinrichtung().TechnologieStartStatus;
			this.Losgröße = new WertEinheit(1, artikel.BasisArtikel.PPSEinheit);
			this.IsNew = true;
			this.Modified = true;
			this.IsDeleted = false;
			this.bArchiv = false;

			this.WerkbereichID = Werkbereich.GetStandardwerkbereichID();
			this.werkbereich = Werkbereich.GetStandardwerkbereich();
			this.RestriktiveBDE = false;


			HistoryObjekt hObj = new HistoryObjekt(this, HistoryTables.Technologie);
			hObj.LogReason = LogReason.wurdeAngelegt;
			hObj.SaveNrBez = false;
			hObj.Save();
			this.aktKalk = new Kalkulation.Kalkulation(this, User.Current);
			aktKalk.AusschussNachProduktionsmenge = this.AusschussNachProduktionsmenge;

			// Save requires edit mode. IsNew is true here, which Editiermodus counts as editable.
			this.Save();

			// The variant is linked to the routing only after the routing has been saved
			// successfully.
			artikel.SaveTechnologieID(this.ID);
		}

		/// <summary>
		/// Konstruktor für Technologie.
		/// </summary>
		/// <param name="id">ID der Technologie, die geladen werden soll (ist eindeutig)</param>
		public Technologie(int id)
		{
			// An ID of 0 yields an unloaded object with ID 0, and nothing is read.
			if (id == 0)
				return;

			Load(id);
			IsNew = false;
			Modified = false;
			IsDeleted = false;
		}

		/// <summary>
		/// Konstruktor für Technologie.
		/// </summary>
		/// <param name="id">ID der Technologie</param>
		/// <param name="basisartikel">Basisartikel wenn schon im der Materialanzeige vorhanden</param>
		public Technologie(int id, WaWi.Artikel.Artikelstamm.Basisartikel basisartikel)
		{
			// The base article must not be null, because its default variant is read right away.
			ba = basisartikel;
			//Um die schon bekannte DefaultVariante im Basisartikel nutzen zu können.
			variante = ba.DefaultVariante;

			Load(id);
			IsNew = false;
			Modified = false;
			IsDeleted = false;			
		}

		/// <summary>
		/// Konstruktor für Technologie.
		/// </summary>
		/// <param name="nummer">Nummer der Technologie, die geladen werden soll</param>
		/// <param name="kopienummer">Die gesuchte Kopienummer</param>
		public Technologie(string nummer, int kopienummer = 0)
		{
			Load(nummer, kopienummer);
			IsNew = false;
			Modified = false;
			IsDeleted = false;
			// A filled history records the loaded values as the baseline for change messages in
			// SystemHistoryString.
			this.InitializeFilledPropertyHistory();
		}

		/// <summary>
		/// Konstruktor für Technologie.
		/// </summary>
		/// <param name="nummer">Nummer der Technologie, die geladen werden soll</param>
		/// <param name="addon">Das gesuchte Addon</param>
		public Technologie(string nummer, string addon)
		{
			Load(nummer, addon);
			IsNew = false;
			Modified = false;
			IsDeleted = false;
			this.InitializeFilledPropertyHistory();
		}

		/// <summary>
		/// Prüft, ob die aktuelle Lizenz "Demo" ist und die maximale Menge an
		/// Datensätzen erreicht ist
		/// </summary>
		/// <returns></returns>
		public static bool CheckDemoConstraints(string ZusatzKommantar)
		{
			if (Lizenzen.IsZephirDemoDongle)
			{
				// Because maxCount is int.MaxValue, count >= maxCount is never reached at the row
				// counts Convert.ToInt32 can return.
				int maxCount = int.MaxValue;
				string datasetsName = "Technologien";
				string whereClause = "Kopienummer = 0"; // Anzahl der Stammtechnologien
				object oCount = DbConnection.Current.getScalar("SELECT COUNT(*) FROM technologie WHERE " + whereClause);
				System.Diagnostics.Trace.WriteLine(oCount, "Neue Technologie");
				int count = Convert.ToInt32(oCount);
				if (count >= maxCount)
				{
					VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", maxCount, datasetsName) + ZusatzKommantar, Sprachtools.Translate("ZEPHIR Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return true;
				}
			}
			return false;
		}

		private void InitBase(bool createBasisArtikel, string quellTechNummer)
		{
			// Creates the routing row first so an ID exists. The base article, row locker,
			// calculation and creation history all need that ID. Everything runs in one
			// transaction, and errors are rethrown as ApplicationException with the original
			// message.
			this.IsNew = true;
			this.Modified = true;
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();

				this.AngelegtAm = DbConnection.Current.GetDateTime(false);
				this.GeändertAm = this.AngelegtAm;

				//ID wird nötig um einen zugehörigen BA anzulegen
				this.ID = DbConnection.Current.InsertValues_ID("Technologie", new Parameter[] {
					new Parameter("aTechnologienummer", Guid.NewGuid()),
					new Parameter("dateVeraendertAm", this.GeändertAm),
					new Parameter("dateAngelegtAm", this.AngelegtAm) });
				//Falls die nachfolgend neu angelegte Technologie zu einem Artikel gehört (auch dann wenn der Artikel neu angelegt wird)
				this.createBasisArtikel = createBasisArtikel;
				if (createBasisArtikel)
				{
					this.ba = Produktionsartikel.Produktionsartikel.BasisArtikelAnlegen(this);
					this.variante = this.ba.DefaultVariante;
				}

				this.bezeichnung = String.Empty;
				this.suchbegriff = String.Empty;
				this.beschreibungRTF = RichTextConverter.ConvertTextToRtf(String.Empty, null);
				this.Status = PPSEinrichtung.GetEinrichtung().TechnologieStartStatus;
				this.losgröße = null;
				this.IsDeleted = false;
				// Modified is reset after defaults are set, so a freshly created routing counts as
				// unchanged until the user edits it.
				this.Modified = false;
				this.IsNew = true;
				this.rowLocker = CreateDataRowLocker();
				this.aktKalk = new Kalkulation.Kalkulation(this, User.Current);

				HistoryObjekt hObj = new HistoryObjekt(this, HistoryTables.Technologie);
				hObj.LogReason = LogReason.wurdeAngelegt;
				hObj.SaveNrBez = false;
				hObj.CopyFrom = quellTechNummer;
				hObj.Save();

				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (Exception e)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message, e);
			}
		}

		/// <summary>
		/// Kopiert technologie. Es wird eine Kopie erzeugt.
		/// </summary>
		/// <param name="createNewBasisArtikel">Soll neuer BA erstellt werden</param>
		/// <returns>neue Technologie</returns>
		private Technologie Copy(bool createNewBasisArtikel)
		{
			//Unnützer Einheitencheck, benötigt 8ms pro Einheit pro Copy!
			//Einheitenzugriff unabhängig von Material, Technologie und anderem immer nur aktuellen Mandanten
			//rursprünglicher Initialwert wird nicht benutzt
			WertEinheit newLosgröße = new WertEinheit(0, null);
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();
				// This runs inside a transaction. Any failure rolls back the new routing row, the
				// base article, the history and the positions together.
				Technologie newTech = new Technologie(createNewBasisArtikel);
				newTech.GültigAb = this.GültigAb;
				newTech.gültigBis = this.gültigBis;
				newTech.losgröße = this.losgröße;
				newTech.suchbegriff = this.suchbegriff;
				newTech.Status = PPSEinrichtung.GetEinrichtung().TechnologieStartStatus;
				newTech.beschreibungRTF = this.beschreibungRTF;
				newTech.Losgröße = this.Losgröße;
				newTech.MengeTeilbar = this.MengeTeilbar;
				newTech.ÜberführungsFlag = this.ÜberführungsFlag;
				newTech.LangBeschreibung.Reset();
				newTech.AusschussStrategie = this.AusschussStrategie;
				for (int i = 0; i < this.LangBeschreibung.Texte.Count; i++)
					new SprachText(newTech.LangBeschreibung, this.LangBeschreibung.Texte[i]);
				newTech.Bezeichnung = Sprachtools.Translate("Kopie von ") + this.bezeichnung;
				newTech.AngelegtAm = DbConnection.Current.GetDateTime(false);
				newTech.bearbeiter = User.Current;
				newTech.TechnologieNummer = Guid.NewGuid().ToString();
				newTech.WerkbereichID = this.WerkbereichID;
				newTech.werkbereich = werkbereich;
				newTech.RestriktiveBDE = this.RestriktiveBDE;
				newTech.Positioncollection = new TechnologiepositionCollection(newTech);
				newTech.updateBasisartikel = false;
				newTech.Save();

				foreach (TechnologiePosition techPos in this.Positioncollection)
				{
					techPos.Copy(techPos, newTech.Positioncollection, newTech, false, this.Variante);
				}
				// Conditions are remapped only after all positions are copied, because
				// TechPosIDCopyTable fills up during the copy loop.
				List<BedingungPosition> tmpList = new List<BedingungPosition>();
				foreach (BedingungPosition bdPos in newTech.Positioncollection.BedingungIDsTable.Keys)
				{
					BedingungPosition newBedPos = newTech.Positioncollection.BedingungIDsTable[bdPos];
					newBedPos.PositionID = newTech.Positioncollection.TechPosIDCopyTable[bdPos.PositionID];
					tmpList.Add(newBedPos);
				}

				foreach (BedingungPosition bed in tmpList)
					foreach (TechnologiePosition tp in newTech.Positioncollection)
						foreach (BedingungPosition tpb in tp.BedingungCollection)
							if (tpb.ID == bed.ID)
								bed.SaveUpdateZuordnung();

				// Calculation settings are copied only when their ID is greater than 1.
				if (this.KalkulationsEinstellungen != null && this.KalkulationsEinstellungen.ID > 1)
					this.KalkulationsEinstellungen.Copy(newTech);

				newTech.Modified = true;
				newTech.IsNew = true;

				DbConnection.Current.Commit_OBSOLETE();
				return newTech;
			}
			catch (Exception e)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Kopieren der Technologie fehlgeschlagen! {0}", e.Message), e);
			}
		}

		/// <summary>
		/// Kopiert technologie. Es wird eine Kopie erzeugt.
		/// </summary>
		/// <returns>neue Technologie</returns>
		public Technologie Copy(bool stammArtikelNichtAnlegen, bool fürAuftrag, IProgressDialog3_OBSOLETE pd, string neueNummer, WaWi.Artikel.Artikelstamm.Variante variante)
		{
			// The lookup caches for suppliers and variants are switched on for the whole copy. The
			// finally block restores the previous flags even when the copy fails.
			bool bolLI = Lieferant.CacheDataFromDB_Lieferanten;
			bool bolVA = WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB;

			Lieferant.CacheDataFromDB_Lieferanten = true;
			WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = true;

			//Unnützer Einheitencheck, benötigt 8ms pro Einheit pro Copy!
			//Einheitenzugriff unabhängig von Material, Technologie und anderem immer nur aktuellen Mandanten
			//rursprünglicher Initialwert wird nicht benutzt
			WertEinheit newLosgröße = new WertEinheit(0, null);

			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();

				// The negation maps stammArtikelNichtAnlegen to the createBasisArtikel flag of the
				// constructor.
				Technologie newTech = new Technologie(!stammArtikelNichtAnlegen);
				TechnologieKopierenNach(newTech, stammArtikelNichtAnlegen, pd, neueNummer, fürAuftrag, variante);

				DbConnection.Current.Commit_OBSOLETE();
				return newTech;
			}
			catch (Exception e)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Kopieren der Technologie fehlgeschlagen! {0}", e.Message));
			}
			finally
			{
				Lieferant.CacheDataFromDB_Lieferanten = bolLI;
				WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = bolVA;
			}
		}

		/// <summary>
		/// Es wird INHALT der als Parameter übergebenen Technologie kopiert, NICHT aber die Technologie-Id.
		/// Die aktuell mit der Kopie assoziierten Technologiepositionen werden ENTFERNT, dafür werden die
		/// aus technologie kopiert.
		/// </summary>
		/// <param name="tech"></param>
		public void CopyFrom(Technologie tech)
		{
			// Positions are removed from the end so that the indices still to be visited do not
			// shift. The removal is written with Update before the content is copied in.
			for (int i = this.Positioncollection.Count - 1; i >= 0; i--)
				this.Positioncollection.Remove(this.Positioncollection[i]);
			this.Positioncollection.Update();

			// Copying with stammArtikelNichtAnlegen set keeps this routing's number. As a result,
			// KopieNummer is set to the next free copy number for that number.
			tech.TechnologieKopierenNach(this, true, null, this.Nummer, false, this.Variante);
		}

		/// <summary>
		/// Übertrage die technologie in technologieKopie
		/// </summary>
		public void TechnologieKopierenNach(Technologie technologieKopie)
		{
			this.TechnologieKopierenNach(technologieKopie, true, null, technologieKopie.Nummer, false, this.Variante);

			technologieKopie.KurzBeschreibung.Reset();
			for (int i = 0; i < this.KurzBeschreibung.Texte.Count; i++)
				new SprachText(technologieKopie.KurzBeschreibung, this.KurzBeschreibung.Texte[i]);
		}

		public static void MessagesFürAuftragKopierenReset()
		{
			messagesFürAuftragKopieren = string.Empty;
		}
		public static string MessagesFürAuftragKopieren
		{
			get
			{
				return messagesFürAuftragKopieren;
			}
		}

		/// <summary>
		/// Übertrage die technologie in technologieKopie
		/// </summary>
		private void TechnologieKopierenNach(Technologie technologieKopie, bool stammArtikelNichtAnlegen, IProgressDialog3_OBSOLETE pd, string neueNummer, bool fürAuftrag, WaWi.Artikel.Artikelstamm.Variante variante)
		{
			technologieKopie.GültigAb = this.GültigAb;
			technologieKopie.gültigBis = this.gültigBis;
			technologieKopie.GültigAb = this.GültigAb;
			technologieKopie.losgröße = this.losgröße;
			technologieKopie.suchbegriff = this.suchbegriff;
			technologieKopie.beschreibungRTF = this.beschreibungRTF;
			technologieKopie.Losgröße = this.Losgröße;
			technologieKopie.MengeTeilbar = this.MengeTeilbar;
			technologieKopie.ÜberführungsFlag = this.ÜberführungsFlag;
			technologieKopie.AusschussStrategie = this.AusschussStrategie;
			//Kopierter Status für Fertigungsauftrag setzen
			if (this.KopieNummer == 0)
			{
				technologieKopie.Status = this.Status;
			}
			else
			{
				//Status soll von der Stammtechnologie genommen werden.
				const string sqlGetStammStatus = @"SELECT t2.eStatus
											FROM technologie t 
											JOIN technologie t2 ON t2.aTechnologienummer = t.aTechnologienummer AND t2.kopienummer = 0
											WHERE t.technologieID = ";
				string sqlStammStatus = sqlGetStammStatus + this.ID;
				using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sqlStammStatus))
				{
					if (r.Read())
					{
						technologieKopie.Status = TechnologieStatus.GetByID(r.GetInt32("eStatus"));
					}
					else
					{
						technologieKopie.Status = this.Status;
					}
				}
			}

			technologieKopie.LangBeschreibung.Reset();
			for (int i = 0; i < this.LangBeschreibung.Texte.Count; i++)
				new SprachText(technologieKopie.LangBeschreibung, this.LangBeschreibung.Texte[i]);
			technologieKopie.WerkbereichID = this.WerkbereichID;
			technologieKopie.werkbereich = werkbereich;
			technologieKopie.RestriktiveBDE = this.RestriktiveBDE;

			// When no new base article is created, the copy keeps the number, creation date and
			// editor, and takes the next free copy number. This makes it a numbered copy of the
			// same routing.
			if (stammArtikelNichtAnlegen)
			{
				technologieKopie.Bezeichnung = this.bezeichnung;
				technologieKopie.AngelegtAm = this.AngelegtAm;
				technologieKopie.Nummer = this.Nummer;
				technologieKopie.TechnologieNummer = this.TechnologieNummer;
				technologieKopie.KopieNummer = GetNextKopieNummer();
				technologieKopie.bearbeiter = this.bearbeiter;
				technologieKopie.Kürzel = variante.Addon;
			}
			else
			{
				// When a new base article is created, the copy becomes an independent routing. It
				// gets a "Kopie von" name, the start status and either the given number or a fresh
				// GUID.
				technologieKopie.Bezeichnung = Sprachtools.Translate("Kopie von ") + this.bezeichnung;
				technologieKopie.AngelegtAm = DbConnection.Current.GetDateTime(false);
				technologieKopie.bearbeiter = User.Current;
				technologieKopie.Status = PPSEinrichtung.GetEinrichtung().TechnologieStartStatus;
				//TechnologieNummer wird immer erzeugt (als Guid)
				if (neueNummer == String.Empty)
				{
					if (technologieKopie.Nummer == string.Empty)
						technologieKopie.Nummer = Guid.NewGuid().ToString();
				}
				else
					technologieKopie.Nummer = neueNummer;
			}
			// The target gets an empty position collection before saving. Positions are then
			// copied one by one from the source collection.
			technologieKopie.Positioncollection = new TechnologiepositionCollection(technologieKopie);
			technologieKopie.Save();

			if (pd != null)
			{
				pd.SetMinimum(0);
				pd.SetMaximum(this.Positioncollection.Count);
				pd.SetStep(1);
			}
			foreach (TechnologiePosition techPos in this.Positioncollection)
			{
				techPos.Copy(techPos, technologieKopie.Positioncollection, technologieKopie, fürAuftrag, variante);
				if (pd != null)
					pd.PerformStep();
			}

			// Condition positions still point at the source position IDs. TechPosIDCopyTable maps
			// each old position ID to its copied position ID, and this map is only complete after
			// every position has been copied.
			List<BedingungPosition> tmpList = new List<BedingungPosition>();
			foreach (BedingungPosition bdPos in technologieKopie.Positioncollection.BedingungIDsTable.Keys)
			{
				BedingungPosition newBedPos = technologieKopie.Positioncollection.BedingungIDsTable[bdPos];
				newBedPos.PositionID = technologieKopie.Positioncollection.TechPosIDCopyTable[bdPos.PositionID];
				tmpList.Add(newBedPos);
			}

			// Wenn eine Technologie für einen Fertigungsauftrag kopiert wird, dann müssen ausgeschiedene Mitarbeiter entfernt werden
			// Aufgrund eines Mitarbeiterwechsels kann es vorkommen, dass Technologien noch einen ausgeschiedenen Mitarbeiter enthalten
			// Technologien für andere Zwecke müssen nicht angepasst werden
			if (fürAuftrag)
			{
				// The IDs of departed staff are searched with BinSearchContains, which relies on
				// ascending order.
				int[] archMitarbeiter = Arbeitskraft.GetArchivierteArbeitskraftIDs().ToArray();
				if (archMitarbeiter.Length > 0)
				{
					foreach(TechnologiePosition techPos in technologieKopie.Positioncollection)
					{
						if (techPos.CanEigenleistung)
						{
							// When a resource is removed, i is decremented so that the element
							// that moved into slot i is examined next.
							for (int i = 0; i < techPos.Arbeitsgang.Eigenleistung.Ressourcen.Count; i++)
							{
								EigenleistungRessourcen ressource = techPos.Arbeitsgang.Eigenleistung.Ressourcen[i];
								if (ressource.Ressource.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraft && 
									BinSearchContains(archMitarbeiter, ressource.Ressource.ID))
								{
									// Messages build up in a static field across copies until
									// MessagesFürAuftragKopierenReset is called. Callers therefore
									// read and reset it around a batch of order copies.
									messagesFürAuftragKopieren += Sprachtools.Translate(@"Ausgeschiedener Mitarbeiter {0} kann nicht in Arbeitsgang '{1}' (Tech. {2}, Pos. {3}) verplant werden." + "\r\n",
										ressource.Ressource.Bezeichnung,
										techPos.Arbeitsgang.Bezeichnung,
										this.Nummer,
										techPos.PositionsNummer);
									techPos.Arbeitsgang.Eigenleistung.RemoveEigenleistungRessource(ressource);
									i--;
								}
								// A machine pool is removed when EsM() holds. The appended message
								// says the pool contains machines that have been shut down.
								if (ressource.Ressource.FapTyp == WindowsControlLibrary.Interfaces.FapTyp.Maschinenpool)
								{
									if (((Maschinenpool)ressource.Ressource).EsM())
									{
										messagesFürAuftragKopieren += Sprachtools.Translate(@"Maschinenpool {0} kann nicht in Arbeitsgang '{1}' (Tech. {2}, Pos. {3}) verplant werden, da er stillgelegte Maschinen enthält." + "\r\n",
											ressource.Ressource.Bezeichnung,
											techPos.Arbeitsgang.Bezeichnung,
											this.Nummer,
											techPos.PositionsNummer);
										techPos.Arbeitsgang.Eigenleistung.RemoveEigenleistungRessource(ressource);
										i--;
									}
								}
							}
						}
					}
				}
			}

			// Only conditions that still exist in a copied position are written back with their
			// remapped PositionID.
			foreach (BedingungPosition bed in tmpList)
				foreach (TechnologiePosition tp in technologieKopie.Positioncollection)
					foreach (BedingungPosition tpb in tp.BedingungCollection)
						if (tpb.ID == bed.ID)
							bed.SaveUpdateZuordnung();

			// A copy with a new base article is flagged as new and modified, so a later Save
			// treats it as freshly created.
			if (!stammArtikelNichtAnlegen)
			{
				technologieKopie.Modified = true;
				technologieKopie.IsNew = true;
			}
		}

		// assumes array is sorted
		// otherwise only works on a per chunk basis
		private bool BinSearchContains(int[] array, int search)
		{
			if (array == null) 
				return false;
			int left = 0;
			int right = array.Length - 1;
			// This is an iterative binary search over an ascending array. The final check covers
			// the case where left and right meet on one index.
			while (left < right)
			{
				int midIndex = (left + right) / 2;
				int mid = array[midIndex];
				if (mid == search)
					return true;
				else if (mid < search)
					left = midIndex + 1;
				else
					right = midIndex - 1;
			}
			if (left == right && array[left] == search)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Kopiert Bezeichnungsdaten und baut einen neuen BasisArtikel auf.
		/// </summary>
		public Technologie Copy(string neueNummer)
		{
			DbConnection.Current.BeginTransaction_OBSOLETE();
			try
			{
				// A copy of the base article is saved under the new number, and the routing is
				// then reloaded through the new default variant's TechnologieID. Any failure rolls
				// back and returns null instead of throwing.
				WaWi.Artikel.Artikelstamm.Basisartikel kopieBa = new WaWi.Artikel.Artikelstamm.Basisartikel(this.BasisArtikel, false, false);

				foreach (WaWi.Artikel.Artikelstamm.Variante variante in kopieBa.Varianten)
					variante.Artikelnummer = neueNummer;
				kopieBa.QueryEditmode();
				kopieBa.Save();
				kopieBa.LeaveEditmode();
				DbConnection.Current.Commit_OBSOLETE();
				return new Technologie(kopieBa.DefaultVariante.TechnologieID);
			}
			catch
			{
				DbConnection.Current.Rollback_OBSOLETE();
				return null;
			}
		}

		/// <summary>
		/// Kopiert alle Objekte für die Technologie für 
		///  Auf Bestellung-Technologien. <para></para>
		/// Verknüpft die Technologien. Muss im Editmodus aufgerufen werden.
		/// </summary>
		/// <returns>Kopie der Technologie</returns>
		public Technologie CopyForAuftrag(WaWi.Artikel.Artikelstamm.Variante variante)
		{
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();

				Technologie newTech = this.Copy(
					true, //stammArtikelNichtAnlegen
					true, //fürAuftrag 
					null, string.Empty, variante);
				// The number is set again after the copy so the order copy carries the master
				// number. The edit lock is released before the commit.
				newTech.TechnologieNummer = TechnologieNummer;
				newTech.LeaveEditmode();

				DbConnection.Current.Commit_OBSOLETE();
				return newTech;
			}
			catch (Exception e)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Kopieren der Technologie!\nDetails: {0}", e.Message));
			}
		}

		/// <summary>
		/// Kopiert alle Objekte für die Technologie
		/// </summary>
		/// <returns>Kopie der Technologie</returns>
		public Technologie CopyForTechnologie(bool fürAuftrag)
		{
			try
			{
				Technologie newTech = 
					this.Copy(
						true,  //stammArtikelNichtAnlegen
						fürAuftrag,  //fürAuftrag 
						null, //Progress-Dialog
						string.Empty, //Neue Nummer
						this.Variante);

				newTech.TechnologieNummer = TechnologieNummer;
				return newTech;
			}
			catch (Exception)
			{
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Kopieren der Technologie."));
			}
		}
		public Technologie CopyForVariante(WaWi.Artikel.Artikelstamm.Variante variante)
		{
			try
			{
				DbConnection.Current.BeginTransaction_OBSOLETE();

				// A new empty routing is created without a base article. It is linked only when
				// the variant has no routing yet.
				Technologie newTech = new Technologie(false);
				newTech.QueryEditmode();
				newTech.Save();
				if (variante.TechnologieID == 0)
					variante.SaveTechnologieID(newTech.ID);

				DbConnection.Current.Commit_OBSOLETE();
				return newTech;
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex,null,null,null,null,null,false,MessageOutput.Console);
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Kopieren der Technologie."));
			}
		}

		/// <summary>
		/// Kopiert die Technologie der Quellvariante für die Zielvariante
		/// und liefert die ID der Kopie.
		/// </summary>
		/// <param name="source">Quellhauptvariante</param>
		/// <param name="destination">Neue Hauptvariante</param>
		public static int Copy(WaWi.Artikel.Artikelstamm.Variante source, WaWi.Artikel.Artikelstamm.Variante destination)
		{
			try
			{
				Technologie quelltechnologie = new Technologie(source.TechnologieID);
				// Copy(false) creates the copy without a new base article. It is then tied to the
				// target variant's base article, name, validity and a lot size of 1 in its PPS
				// unit.
				Technologie copyTech = quelltechnologie.Copy(false);
				if (copyTech == null)
					return 0;

				copyTech.Bezeichnung = destination.Bezeichnung;
				//Die neue Technologie ist an die neuen Daten geknüpft und nicht an die alten Daten mehr
				copyTech.GültigAb = destination.GültigAb;
				copyTech.GültigBis = destination.GültigBis;
				copyTech.Suchbegriff = destination.BasisArtikel.Matchcode;
				copyTech.ba = destination.BasisArtikel;
				copyTech.Losgröße = new WertEinheit(1, destination.BasisArtikel.PPSEinheit);
				// With updateBasisartikel off, Save does not synchronise the target base article
				// back from this routing.
				copyTech.updateBasisartikel = false;
				copyTech.Save();
				copyTech.LeaveEditmode();

				return copyTech.ID;
			}
			catch (Exception ex)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Fehler beim Kopieren der zugehörigen Technologie! {0}", ex.Message), null, null, null, null, MessageOutput.ToUser);
				throw;
			}
		}

		/// <summary>
		/// Prüft ob eine Technologie mit der übergebenen Nummer bereits exisitiert
		/// </summary>
		/// <param name="techNummer">Die zu prüfende Technolgienummer</param>
		/// <returns>true, falls Nummer schon exisitiert</returns>
		public static bool ExistsTechNummer(string techNummer)
		{
			return (string)DbConnection.Current.getSingleColumn(@"SELECT COUNT(technologieid) FROM technologie WHERE atechnologienummer = '" + DbTools.Escape(techNummer) + "'")[0] != "0";
		}

		/// <summary>
		/// Prüft ob ein Basisartikel mit der übergebenen Nummer exisitiert
		/// </summary>
		/// <param name="techNummer">Die zu prüfende Artikelnummer</param>
		/// <returns>true, falls Nummer schon exisitiert</returns>
		public static bool ExistsBasisAertikelNummer(string techNummer)
		{
			return (string)DbConnection.Current.getSingleColumn(@"SELECT COUNT(variantenid) 
												  FROM varianten 
												  WHERE aartikelnummer = '" + DbTools.Escape(techNummer) + "'")[0] != "0";
		}

		/// <summary>
		/// Zur Technologie gehörender Basisartikel wird geupdated.
		/// </summary>
		/// <param name="technologieID">ID der Technologie</param>
		/// <param name="ba">zu aktualisierender BA</param>
		public static void UpdateTechnologieFromBasisArtikel(int technologieID, WaWi.Artikel.Artikelstamm.Basisartikel ba)
		{
			try
			{
				if (technologieID == 0)
					return;

				Technologie tech = new Technologie(technologieID);

				tech.RowLocker.QueryEditmode();

				string aTechnologienummer = tech.Nummer;
				// When the article number changes, every routing row with the old number,
				// including all copies, is renamed in one update. The user is asked first if rows
				// with the new number already exist. Declining throws, and the exception is
				// reported and rethrown.
				if (ba.DefaultVariante.Artikelnummer != aTechnologienummer)
				{
					using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT aTechnologieNummer FROM technologie WHERE aTechnologieNummer = '" + DbTools.Escape(ba.DefaultVariante.Artikelnummer) + "'"))
					{
						if (r.Read() && VerweisManager.SendMessage_OBSOLETE(
								Sprachtools.Translate("Es existieren bereits Kopien von Technologien mit der Artikelnummer {0}\n.Möchten Sie die Umbenennung dennoch durchführen?", ba.DefaultVariante.Artikelnummer),
								Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							throw new Exception(Sprachtools.Translate("Es existieren bereits Kopien von Technologien mit der Artikelnummer {0}.", ba.DefaultVariante.Artikelnummer));
						DbConnection.Current.nonquery("UPDATE technologie SET aTechnologieNummer = '" + DbTools.Escape(ba.DefaultVariante.Artikelnummer) + "' WHERE aTechnologieNummer = '" + DbTools.Escape(aTechnologienummer) + "'");
					}
				}
				tech.Bezeichnung = ba.DefaultVariante.Bezeichnung;
				tech.Nummer = ba.DefaultVariante.Artikelnummer;
				tech.Suchbegriff = ba.Matchcode;
				// Only the unit of the lot size follows the base article's PPS unit; the value
				// stays the same.
				tech.Losgröße.AktEinheit = ba.PPSEinheit;
				tech.updateBasisartikel = false;

				// The fields are written with direct SQL instead of Save, which skips version
				// counting, history and base article synchronisation.
				string sql_ = "UPDATE technologie SET abezeichnung = '" + DbTools.Escape(tech.Bezeichnung) + "', " +
														"atechnologienummer='" + DbTools.Escape(tech.Nummer) + "', " +
														"asuchbegriff = '" + DbTools.Escape(tech.Suchbegriff) + "', " +
														"fplosgroessewe = " + tech.Losgröße.AktEinheit.ID + " " +
														"WHERE technologieid=" + tech.ID;
				DbConnection.Current.nonquery(sql_);
				tech.RowLocker.LeaveEditmode();
			}
			catch (Exception e)
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Fehler beim Aktualisieren der zum Basisartikel gehörigen Technologie! {0}", e.Message), null, null, null, null, MessageOutput.ToUser);
				throw e;
			}
		}

		/// <summary>
		/// Zur Technologie gehörender Basisartikel wird gelöscht.
		/// </summary>
		/// <param name="technologieID">ID der Technologie</param>
		public static void DeleteTechnologieFromBasisArtikel(int technologieID)
		{
			Technologie tech = new Technologie(technologieID);
			tech.QueryEditmode();
			tech.updateBasisartikel = false;
			tech.Delete();
		}

		#endregion

		#region Datenbankzugriff

		/// <summary>
		/// Lädt die Technologie aus der Datenbank
		/// </summary>
		/// <param name="id">ID der Technologie, die geladen werden soll (ist eindeutig)</param>
		private void Load(int id)
		{
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT t.ATECHNOLOGIENUMMER, t.ASUCHBEGRIFF, t.FPLOSGROESSE, t.FPLOSGROESSEWE, t.ABESCHREIBUNG, t.ABEZEICHNUNG, t.eSTATUS, t.LangtextID, "
						+ "t.xDruckOption, t.xUeberfuehrungsFlag, t.Version, t.kurztextID, t.Bearbeiter, t.WerkbereichID, t.dateGueltigAb,t.dateGueltigBis,t.dateAngelegtAm,t.KopieNummer, "
						+ "t.bMengeTeilbar,t.eAusschussStrategie, t.dateVeraendertAm, t.bRestriktiveBDE, t.aAddon "
						+ "FROM technologie AS t WHERE t.TECHNOLOGIEID=" + id.ToString()))
			{
				if (r.Read())
				{
					this.ID = id;
					this.Nummer = r.GetString("ATECHNOLOGIENUMMER");
					this.suchbegriff = r.GetString("ASUCHBEGRIFF");
					this.losgröße = WE.GetWertEinheit(r, "FPLOSGROESSE");
					this.beschreibungRTF = r.GetString("ABESCHREIBUNG");
					kurztextID = r.GetNullsafeInt("KurztextID", 0);
					this.WerkbereichID = r.GetNullsafeInt("WerkbereichID", 0);
					RestriktiveBDE = r.GetBoolean("bRestriktiveBDE");
					// Descriptions stored as plain text are converted to RTF. If a short text
					// exists, its text in the client language replaces the description and is
					// written back to the row once, so later loads find RTF.
					if (!RichTextConverter.IsRichText(this.beschreibungRTF))
					{
						if (0 == kurztextID)
						{
							// bei alten Datenbeständen vor Einführung von Mehrsprachigkeit konvertieren
							this.beschreibungRTF = RichTextConverter.ConvertTextToRtf(this.beschreibungRTF, null);
						}
						else
						{
							using (IDataReaderEx depr = DbConnection.Current.getResultReaderEx(@"SELECT aText FROM sprachtext WHERE texteid = " + kurztextID + @" AND sprachid = "+Mandant.Current.SprachID+""))
							{
								if (depr.Read())
								{
									this.beschreibungRTF = RichTextConverter.ConvertToRtfIfNot(depr.GetNullsafeString("aText"));
									DbConnection.Current.nonquery("UPDATE technologie SET ABESCHREIBUNG = '" + DbTools.Escape(this.beschreibungRTF) + "' WHERE TECHNOLOGIEID=" + id);
								}
								else
									this.beschreibungRTF = RichTextConverter.ConvertTextToRtf(this.beschreibungRTF, null);
							}
						}
					}
					this.bezeichnung = r.GetString("ABEZEICHNUNG");
					this.Version = r.GetInt32("Version");
					this.AngelegtAm = r.GetDateTime("dateAngelegtAm");
					this.GeändertAm = r.GetDateTime("dateVeraendertAm");
					this.GültigAb = r.GetZephirDate("dateGueltigAb");
					this.gültigBis = r.GetZephirDate("dateGueltigBis");
					this.Status = TechnologieStatus.GetByID(r.GetInt32("eStatus"));
					this.bearbeiter = new User(r.GetInt32("Bearbeiter"), false);
					this.KopieNummer = r.GetInt32("KopieNummer");
					this.langtextID = r.GetNullsafeInt("LangtextID", 0);
					this.MengeTeilbar = r.GetBoolean("bMengeTeilbar");
					this.Druckoptionen = r.GetInt32("xDruckOption");
					this.ÜberführungsFlag = r.GetInt32("xUeberfuehrungsFlag");
					this.AusschussStrategie = AusschussStrategie.GetByID(r.GetInt32("eAusschussStrategie"));
					Kürzel = r.GetString("aAddon");
				}
				else
					throw new ApplicationException(Sprachtools.Translate("Die angegebene Technologie konnte nicht gefunden werden."));
			}
			this.langBeschr = new MehrsprachenText(this.langtextID);

			this.Modified = false;
			this.IsNew = false;
			this.IsDeleted = false;
			this.verantwortBereiche = null;
			this.techposCollection = null;
			// StatusVonStammtechnologieÜbernehmen always holds its default false right after
			// construction, because its setter is private and it is set only by
			// SetStatusVonStammtechnologieÜbernehmen.
			if (StatusVonStammtechnologieÜbernehmen)
				LoadStatus();
		}

		/// <summary>
		/// Lädt die Technologie aus der Datenbank
		/// </summary>
		/// <param name="nummer">Nummer der Technologie, die geladen werden soll</param>
		/// <param name="kopienummer">Die gesuchte Kopienummer</param>
		private void Load(string nummer, int kopienummer)
		{
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT  t.TECHNOLOGIEID, t.ASUCHBEGRIFF, t.FPLOSGROESSE, t.FPLOSGROESSEWE, t.ABESCHREIBUNG, t.ABEZEICHNUNG, "
						+ "t.eSTATUS, t.xDruckOption, t.xUeberfuehrungsFlag, t.Version, t.WerkbereichID, t.bRestriktiveBDE, t.bArchiv, "
						+ "t.LangtextID, t.Bearbeiter, t.kurztextID, t.dateGueltigAb,t.dateGueltigBis,t.dateAngelegtAm,t.KopieNummer, t.bMengeTeilbar, t.eAusschussStrategie, t.dateVeraendertAm, t.aAddon "
						+ "FROM technologie AS t WHERE t.ATECHNOLOGIENUMMER='" + DbTools.Escape(nummer) + "' AND t.KopieNummer=" + kopienummer.ToString()))
			{
				if (r.Read())
				{
					this.WerkbereichID = r.GetNullsafeInt("WerkbereichID", 0);
					this.ID = r.GetInt32("TECHNOLOGIEID");
					this.Nummer = nummer;
					this.suchbegriff = r.GetString("ASUCHBEGRIFF");
					this.losgröße = WE.GetWertEinheit(r, "FPLOSGROESSE");
					this.beschreibungRTF = r.GetString("ABESCHREIBUNG");
					this.bezeichnung = r.GetString("ABEZEICHNUNG");
					this.Version = r.GetInt32("Version");
					this.AngelegtAm = r.GetDateTime("dateAngelegtAm");
					this.GeändertAm = r.GetDateTime("dateVeraendertAm");
					this.GültigAb = r.GetZephirDate("dateGueltigAb");
					this.gültigBis = r.GetZephirDate("dateGueltigBis");
					this.Status = TechnologieStatus.GetByID(r.GetInt32("eStatus"));
					this.bearbeiter = new User(r.GetInt32("Bearbeiter"), false);
					this.KopieNummer = r.GetInt32("KopieNummer");
					this.kurztextID = r.GetNullsafeInt("KurztextID", 0);
					this.langtextID = r.GetNullsafeInt("LangtextID", 0);
					this.MengeTeilbar = r.GetBoolean("bMengeTeilbar");
					this.Druckoptionen = r.GetInt32("xDruckOption");
					this.ÜberführungsFlag = r.GetInt32("xUeberfuehrungsFlag");
					this.AusschussStrategie = AusschussStrategie.GetByID(r.GetInt32("eAusschussStrategie"));
					// bArchiv is read as a 16-bit value where 1 means archived. The ID-based Load
					// does not read it, so routings loaded by ID start as not archived.
					this.bArchiv = r.GetInt16("bArchiv") == 1 ? true : false;
					RestriktiveBDE = r.GetBoolean("bRestriktiveBDE");
					Kürzel = r.GetString("aAddon");
				}
				else
					throw new ApplicationException(Sprachtools.Translate("Die angegebene Technologie konnte nicht gefunden werden."));
			}
			// For a routing with a short text, the description is refreshed from the
			// client-language text. A missing language entry is ignored and the stored description
			// is kept.
			if (kurztextID != 0)
				try { this.BeschreibungRTF = this.KurzBeschreibung[Mandant.Current.SprachID]; }
				catch { }
			this.langBeschr = new MehrsprachenText(this.langtextID);

			this.Modified = false;
			this.IsNew = false;
			this.IsDeleted = false;
			this.verantwortBereiche = null;
			this.techposCollection = null;
			if (StatusVonStammtechnologieÜbernehmen)
				LoadStatus();
		}

		/// <summary>
		/// Lädt die Technologie aus der Datenbank
		/// </summary>
		/// <param name="nummer">Nummer der Technologie, die geladen werden soll</param>
		/// <param name="addon">Das gesuchte Addon</param>
		private void Load(string nummer, string addon)
		{
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT  t.TECHNOLOGIEID, t.ASUCHBEGRIFF, t.FPLOSGROESSE, t.FPLOSGROESSEWE, t.ABESCHREIBUNG, t.ABEZEICHNUNG, "
						+ "t.eSTATUS, t.xDruckOption, t.xUeberfuehrungsFlag, t.Version, t.WerkbereichID, t.bRestriktiveBDE, t.bArchiv, "
						+ "t.LangtextID, t.Bearbeiter, t.kurztextID, t.dateGueltigAb,t.dateGueltigBis,t.dateAngelegtAm,t.KopieNummer, t.bMengeTeilbar, t.eAusschussStrategie, t.dateVeraendertAm, t.aAddon "
						+ "FROM technologie AS t WHERE t.ATECHNOLOGIENUMMER='" + DbTools.Escape(nummer) + "' AND t.aaddon='" + DbTools.Escape(addon) + "'"))
			{
				if (r.Read())
				{
					this.WerkbereichID = r.GetNullsafeInt("WerkbereichID", 0);
					this.ID = r.GetInt32("TECHNOLOGIEID");
					this.Nummer = nummer;
					this.suchbegriff = r.GetString("ASUCHBEGRIFF");
					this.losgröße = WE.GetWertEinheit(r, "FPLOSGROESSE");
					this.beschreibungRTF = r.GetString("ABESCHREIBUNG");
					this.bezeichnung = r.GetString("ABEZEICHNUNG");
					this.Version = r.GetInt32("Version");
					this.AngelegtAm = r.GetDateTime("dateAngelegtAm");
					this.GeändertAm = r.GetDateTime("dateVeraendertAm");
					this.GültigAb = r.GetZephirDate("dateGueltigAb");
					this.gültigBis = r.GetZephirDate("dateGueltigBis");
					this.Status = TechnologieStatus.GetByID(r.GetInt32("eStatus"));
					this.bearbeiter = new User(r.GetInt32("Bearbeiter"), false);
					this.KopieNummer = r.GetInt32("KopieNummer");
					this.kurztextID = r.GetNullsafeInt("KurztextID", 0);
					this.langtextID = r.GetNullsafeInt("LangtextID", 0);
					this.MengeTeilbar = r.GetBoolean("bMengeTeilbar");
					this.Druckoptionen = r.GetInt32("xDruckOption");
					this.ÜberführungsFlag = r.GetInt32("xUeberfuehrungsFlag");
					this.AusschussStrategie = AusschussStrategie.GetByID(r.GetInt32("eAusschussStrategie"));
					this.bArchiv = r.GetInt16("bArchiv") == 1 ? true : false;
					RestriktiveBDE = r.GetBoolean("bRestriktiveBDE");
					Kürzel = r.GetString("aAddon");
				}
				else
					throw new ApplicationException(Sprachtools.Translate("Die angegebene Technologie konnte nicht gefunden werden."));
			}
			if (kurztextID != 0)
				try { this.BeschreibungRTF = this.KurzBeschreibung[Mandant.Current.SprachID]; }
				catch { }
			this.langBeschr = new MehrsprachenText(this.langtextID);

			this.Modified = false;
			this.IsNew = false;
			this.IsDeleted = false;
			this.verantwortBereiche = null;
			this.techposCollection = null;
			if (StatusVonStammtechnologieÜbernehmen)
				LoadStatus();
		}

		/// <summary>
		/// Lädt den Status aus Kopienummer 0
		/// </summary>
		private void LoadStatus()
		{
			// A master routing keeps its own status. Copies read either the master's status or
			// their own row, depending on the flag.
			if (KopieNummer == 0)
				return;

			string sql = "";
			if (StatusVonStammtechnologieÜbernehmen)
				sql = "SELECT t2.eStatus FROM technologie t JOIN technologie t2 ON t2.aTechnologienummer = t.aTechnologienummer AND t2.kopienummer = 0 WHERE t.technologieID = " + ID;
			else
				sql = "SELECT eStatus FROM technologie t WHERE technologieID = " + ID;
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sql))
			{
				if (r.Read())
					Status = TechnologieStatus.GetByID(r.GetInt32("eStatus"));
			}
		}

		/// <summary>
		/// Lädt die aktuellen Kalkulationsdaten aus der DB.
		/// Es muss sichergestellt sein dass ein Technologiedatensatz geladen ist
		/// </summary>
		private void LadeKalkulationsEinstellungen()
		{
			mKalkulationsEinstellungen = new KalkulationsEinstellungen(this.ID);
		}

		private void InitializeFilledPropertyHistory()
		{
			this.technologienummerHistory = this.Nummer == null
				? new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_NUMMER)
				: new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_NUMMER, this.Nummer);
			this.bezeichnungHistory = this.bezeichnung == null
				? new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_BEZEICHNUNG)
				: new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_BEZEICHNUNG, this.bezeichnung);
			this.suchbegriffHistory = this.suchbegriff == null
				? new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_SUCHBEGRIFF)
				: new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_SUCHBEGRIFF, this.suchbegriff);
			this.beschreibungHistory = this.beschreibungRTF == null
				? new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_BESCHREIBUNG)
				: new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_BESCHREIBUNG, this.beschreibungRTF);
			this.statusHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_STATUS, this.Status.ToString());
			this.losgrößeHistory = this.losgröße == null
				? new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_LOSGRÖßE)
				: new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_LOSGRÖßE, this.losgröße.ToString());
		}

		private void InitializeEmptyPropertyHistory()
		{
			this.technologienummerHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_NUMMER);
			this.bezeichnungHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_BEZEICHNUNG);
			this.suchbegriffHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_SUCHBEGRIFF);
			this.beschreibungHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_BESCHREIBUNG);
			this.endproduktHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_ENDPRODUKT);
			this.statusHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_STATUS);
			this.losgrößeHistory = new PropertyHistoryEntry(TechnologieKonstanten.PROPERTYNAME_LOSGRÖßE);
		}

		/// <summary>
		/// ermittelt die nächste Kopienummer des Datensatzes
		/// </summary>
		/// <returns>nächste Kopienummer</returns>
		private int GetNextKopieNummer()
		{
			// Returns one more than the highest copy number for this number, or 0 when there is no
			// row. For example, with copies 0, 1 and 2 it returns 3. This means "next > 1" implies
			// at least one copy besides the master.
			string sql = "SELECT COALESCE(MAX(KopieNummer)+1, 0) FROM Technologie WHERE aTechnologienummer='" + DbTools.Escape(this.TechnologieNummer) + "'";
			return int.Parse((string)DbConnection.Current.getSingleColumn(sql)[0]);
		}

		/// <summary>
		/// Fügt Bedingungen aller Positioncollections ein. Muss aus performancegründen nach dem Einfügen aller
		/// Positionen aufgerufen werden.
		/// </summary>
		public void UpdatePositionen()
		{
			foreach (TechnologiePosition tp in this.Positioncollection)
			{
				this.UpdateBedingungen(tp);
			}
			this.Positioncollection.Update();
		}

		/// <summary>
		/// Löscht alle Bedingungen auf Positionen mit höherer Positionsnummer.
		/// </summary>
		/// <param name="tp"></param>
		private void UpdateBedingungen(TechnologiePosition tp)
		{
			List<BedingungPosition> deleteBps = new List<BedingungPosition>();
			foreach (BedingungPosition bp in tp.BedingungCollection)
			{
				// A condition pointing at a position with a higher position number is removed, so
				// conditions only refer to earlier or equal positions.
				if (Positioncollection.PositionByID(bp.PositionID).PositionsNummer > tp.PositionsNummer)
					deleteBps.Add(bp);
			}

			foreach (BedingungPosition bp in deleteBps)
			{
				tp.BedingungCollection.RemoveVirtual(bp);
				tp.BedingungCollection.SaveVirtual(null, false);
			}
		}

		/// <summary>
		/// Sucht nach Bedingungen, deren PositionID schon da ist oder durch eine leere ID ersetzt wird.
		/// </summary>
		public void ÜbernehmeBedingungen()
		{
			List<BedingungPosition> updateBPs = new List<BedingungPosition>();
			List<BedingungPosition> deleteBPs = new List<BedingungPosition>();
			foreach (BedingungPosition bp in Positioncollection.BedingungIDsTable.Keys)
			{
				BedingungPosition newBP = Positioncollection.BedingungIDsTable[bp];
				int newValue;
				object returnValue;
				newValue = bp.PositionID;
				// A condition whose position exists in this collection is kept. Otherwise it is
				// mapped through the copy table, and it is deleted when no mapping exists. Both
				// helper tables are cleared at the end, so this may run only once per copy
				// operation.
				returnValue = (Positioncollection.PositionByID(newValue) != null) ? newValue : Positioncollection.TechPosIDCopyTable[bp.PositionID];
				if (returnValue == null)
				{
					deleteBPs.Add(newBP);
					continue;
				}
				newBP.PositionID = (int)returnValue;
				updateBPs.Add(newBP);
			}

			foreach (BedingungPosition bed in updateBPs)
				foreach (TechnologiePosition tp in Positioncollection)
					foreach (BedingungPosition tpb in tp.BedingungCollection)
						if (tpb.ID == bed.ID)
							bed.SaveUpdateZuordnung();
			foreach (BedingungPosition bed in deleteBPs)
				foreach (TechnologiePosition tp in Positioncollection)
					foreach (BedingungPosition tpb in tp.BedingungCollection)
						if (tpb.ID == bed.ID)
						{
							tp.BedingungCollection.RemoveVirtual(tpb);
							tp.BedingungCollection.SaveVirtual(null, false);
							break;
						}
			Positioncollection.BedingungIDsTable.Clear();
			Positioncollection.TechPosIDCopyTable.Clear();
		}

		#region Bullshit
		/// <summary>
		/// Prüft ob es sich bei strGUID um eine eGUID handelt
		/// </summary>
		/// <param name="strGUID">Prüfstring</param>
		/// <returns>True bei eGUID</returns>
		public static bool IsGUID(string strGUID)
		{
			try
			{
				// The pattern has no anchors, so a GUID-shaped part anywhere in the string
				// matches. Case is ignored by upper-casing first.
				Regex reg = new Regex(@"[A-Z0-9]{8}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{4}-[A-Z0-9]{12}");
				return reg.IsMatch(strGUID.ToUpper());
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Ermittelt den Einbaupfad der Baugruppe - SCHLECHT - zu langsam
		/// </summary>
		/// <param name="techid">Id der Technologie</param>
		/// <param name="TechnologiePfadEntries">'Technologiepfad'</param>
		public static bool GetPfad(int techid, ref List<TechnologiePfadEntry> TechnologiePfadEntries)
		{
			TechnologiePfadEntries = new List<TechnologiePfadEntry>();
			int iDurchgang = 0;

			// Walks up the embedding chain one level per query, inserting each parent at the front
			// of the list. It returns false as soon as a master routing is reached. It returns
			// true when the chain ends at a copy after at least one step. Without any parent row,
			// the routing's own copy number decides. More than 100 levels are treated as a
			// circular dependency.
			while (techid != 0)
			{
				//Übergeordnete Technologie
				using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT tpmz.obertechnologieid, tp.posnummer, t.aTechnologienummer, t.abezeichnung AS tbezeichnung, t.kopienummer, v.aartikelnummer2, a.abeschreibung, a.abezeichnung, a.aarbeitsgangnummer " +
															  "FROM techposmatzuordnung tpmz " +
															  "LEFT JOIN techposition tp ON tpmz.techposid = tp.positionId " +
															  "LEFT JOIN technologie t ON t.technologieid = tpmz.obertechnologieid " +
															  "JOIN varianten v ON v.aartikelnummer = t.atechnologienummer " +
															  "JOIN arbeitsgang a ON a.arbeitsgangid = tp.komponentid " +
															  "WHERE tpmz.technologieid = " + techid))
				{
					if (r.Read())
					{
						// Parents whose number still is a GUID placeholder stop the walk with an
						// exception.
						if (IsGUID(r.GetString("aTechnologienummer")))
							throw new ApplicationException("Ungültiger Technologiename (GUID)");

						TechnologiePfadEntry tpe = new TechnologiePfadEntry();
						TechnologiePfadEntries.Insert(0, tpe);
						tpe.AGNummer = r.GetString("aarbeitsgangnummer");
						tpe.AGBezeichnung1 = r.GetString("abezeichnung");
						tpe.AGBezeichnung2 = r.GetString("abeschreibung");
						tpe.Position = r.GetString("posnummer");
						tpe.TechnologieBezeichnung1 = r.GetString("tbezeichnung");
						tpe.TechnologieBezeichnung2 = r.GetString("aartikelnummer2");
						tpe.TechnologieID = r.GetInt32("obertechnologieid");
						tpe.TechnologieNummer = r.GetString("aTechnologienummer");
						techid = r.GetInt32("obertechnologieid");
						if (r.GetInt32("kopienummer") == 0)
							return false;
					}
					else
					{
						if (iDurchgang > 0)
							return true;

						using (IDataReaderEx r2 = DbConnection.Current.getResultReaderEx("SELECT kopienummer FROM technologie WHERE technologieid = " + techid))
						{
							if (!r2.Read())
							{
								throw new ApplicationException("Technologie existiert nicht");
							}
							else
							{
								return r2.GetInt32("kopienummer") == 0 ? false : true;
							}
						}
					}
				}
				iDurchgang++;
				if (iDurchgang > 100)
					throw new ApplicationException("Zirkuläre Abhängigkeit");
			}

			return false;

		}
		/// <summary>
		/// Ermittelt die im Materialfenster befindlichen Technologien (nicht Fertigungsauftrag!)
		/// </summary>
		/// <param name="variantenID">ID des Materials</param>
		/// <returns>Liste an Technologie ids</returns>
		public static int[] GetStammtechnologieIDsRekursivMaterial(int variantenID)
		{
			List<int> offeneBaugruppenPositionen = new List<int>();
			List<BaugruppenTechnologieEntry> buildTechnologieEntries = new List<BaugruppenTechnologieEntry>();
			List<BaugruppenTechnologieEntry> containingTechs = new List<BaugruppenTechnologieEntry>();

			//Baugruppen mit der geforderten VariantenID holen
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(
				"SELECT t.technologieid,t.dateVeraendertAm,t.kopienummer,f.estatus,tpmz.techposmatzuordnungid " +
				"FROM techposmatzuordnung tpmz " +
				"JOIN technologie t ON tpmz.obertechnologieid = t.technologieid " +
				"LEFT JOIN fertigungsauftrag f ON f.technologieid = t.technologieid " +
				"WHERE tpmz.variantenid = " + variantenID + " " +
				"ORDER BY tpmz.obertechnologieid"))
			{
				while (r.Read())
				{
					// Only rows without a production order status are followed. A routing that
					// belongs to a production order has an estatus through the left join and is
					// ignored here.
					if (r.IsDBNull("estatus"))
					{
						if (!offeneBaugruppenPositionen.Contains(r.GetInt32("techposmatzuordnungid")))
							offeneBaugruppenPositionen.Add(r.GetInt32("techposmatzuordnungid"));
						containingTechs.Add(new BaugruppenTechnologieEntry(r.GetInt32("technologieid"), r.GetDateTime("dateVeraendertAm")));
					}
				}
			}
			if (containingTechs.Count == 0)
				return new int[0];

			string sql = new StringBuilder()
					.Append("SELECT tpmz.obertechnologieid, tp.posnummer, t.aTechnologienummer, t.kopienummer, tpmz.technologieid ")
					.Append("FROM techposmatzuordnung tpmz ")
					.Append("JOIN technologie t on t.technologieid = tpmz.obertechnologieid AND t.barchiv = 0 ")
					.Append("AND tpmz.technologieid IN {0}")
					.Append(" JOIN techposition tp on tpmz.techposid = tp.positionId ORDER BY tpmz.technologieid").ToString();

			//Sollte nach mehr als 500 Durchgängen abbrechen
			//Um ggf. Selbstreferenz abzufangen
			//Eigentlich ist Zahl der Durchgänge genauso hoch wie Pfadlänge(nicht tief sondern "lang"), aber wer macht schon Arbeitgänge mit mehr als 500 Baugruppenpositionen
			for (int iMainLoop = 0; iMainLoop < 500; iMainLoop++)
			{
				bool bFound = false;
				using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(String.Format(sql, LetzteEinbettendeTechnologien(containingTechs))))
				{
					int iPos = 0;

					// Both the reader rows and containingTechs are ordered by ID, so a single
					// forward pass matches them like a merge. This only holds because
					// containingTechs is re-sorted by ComparerEinbettendeTechnologie after each
					// pass.
					while (r.Read() && iPos < containingTechs.Count)
					{
						int technologieid = r.GetInt32("technologieid");
						// This is the same merge walk as in GetVerwandeBaugruppen. Entries whose
						// embedding ID has no parent row in the result are removed.
						while (technologieid > containingTechs[iPos].LetzteEinbettendeTechnologie)
						{
							containingTechs.RemoveAt(iPos);

							if (iPos >= containingTechs.Count)
								break;
						}

						if (iPos >= containingTechs.Count)
							break;

						BaugruppenTechnologieEntry bte = containingTechs[iPos];

						if (technologieid >= bte.LetzteEinbettendeTechnologie)
						{
							string enthalten = "Tech. " + r.GetString("aTechnologienummer") + ", Pos. " + r.GetString("posnummer");
							bte.Pfad = bte.Pfad == string.Empty ? enthalten : enthalten + " / " + bte.Pfad;
							bte.LetzteEinbettendeTechnologie = r.GetInt32("obertechnologieid");
							if (r.GetInt32("kopienummer") == 0)
							{
								buildTechnologieEntries.Add(bte);
								containingTechs.RemoveAt(iPos);
							}
							else
								iPos++;
							bFound = true;
						}
					}
				}
				if (!bFound || containingTechs.Count == 0)
					break;

				//Hier muss die Liste wieder sortiert werden, ansonsten wird viele Technologie in mehreren Läufen abgelaufen
				containingTechs.Sort(BaugruppenTechnologieEntry.ComparerEinbettendeTechnologie);
			}

			// The result holds the IDs of the master routings reached, one per chain. The same
			// master can appear more than once when it embeds the material along several paths.
			int[] IDs = new int[buildTechnologieEntries.Count];
			for (int i = 0; i < buildTechnologieEntries.Count; i++)
				IDs[i] = buildTechnologieEntries[i].LetzteEinbettendeTechnologie;
			return IDs;
		}

		/// <summary>
		/// Ermittelt den Einbaupfad der Baugruppe - SCHLECHT - zu langsam
		/// </summary>
		/// <param name="techid">Id der Technologie</param>
		/// <param name="Pfad">'Technologiepfad'</param>
		public static bool GetPfad(int techid, ref string Pfad)
		{
			int iDurchgang = 0;
			string sql1 = "SELECT tpmz.obertechnologieid, tp.posnummer, t.aTechnologienummer, t.kopienummer, t1.kopienummer AS thiskopienummer " +
														  "FROM technologie t1 " +
														  "LEFT JOIN techposmatzuordnung tpmz ON tpmz.technologieid = t1.technologieid " +
														  "LEFT JOIN techposition tp on tpmz.techposid = tp.positionId " +
														  "LEFT JOIN technologie t on t.technologieid = tpmz.obertechnologieid " +
														  "WHERE t1.technologieid = ";
			string sql2 = "SELECT tpmz.obertechnologieid, tp.posnummer, t.aTechnologienummer, t.kopienummer " +
														  "FROM techposmatzuordnung tpmz " +
														  "LEFT JOIN techposition tp on tpmz.techposid = tp.positionId " +
														  "LEFT JOIN technologie t on t.technologieid = tpmz.obertechnologieid " +
														  "WHERE tpmz.technologieid = ";

			while (techid != 0)
			{
				// The first pass joins from the routing itself, so a routing without a parent
				// returns whether it is a copy instead of throwing. Later passes only follow
				// techposmatzuordnung.
				using (IDataReaderEx r = DbConnection.Current.getResultReaderEx((iDurchgang == 0 ? sql1 : sql2) + techid))
				{
					if (r.Read())
					{
						if (iDurchgang == 0 && r.IsDBNull("aTechnologienummer")) { return r.GetInt32("thiskopienummer") != 0; }
						if (IsGUID(r.GetString("aTechnologienummer")))
							throw new ApplicationException("Ungültiger Technologiename (GUID)");

						string enthalten = "Tech. " + r.GetString("aTechnologienummer") + ", Pos. " + r.GetString("posnummer");
						Pfad = Pfad == string.Empty ? enthalten : enthalten + " / " + Pfad;
						techid = r.GetInt32("obertechnologieid");
						if (r.GetInt32("kopienummer") == 0)
							return false;
					}
					else
					{
						if (iDurchgang > 0)
							return true;

						throw new ApplicationException("Technologie existiert nicht");
					}
				}
				iDurchgang++;
				if (iDurchgang > 100)
					throw new ApplicationException("Zirkuläre Abhängigkeit");
			}

			return false;

		}

		/// <summary>
		/// Prüft ob bei einer Stammtechnologie offene Fertigungsaufträge gefunden werden
		/// </summary>
		internal bool FertigungsaufträgeOffen
		{
			get
			{
				using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(
					"SELECT count(auftragid) AS cnt FROM fertigungsauftrag WHERE originaltechnologieid = " + GetStammtechnologieID() + " AND eStatus < 6"))
				{
					r.Read();
					return r.GetInt32("cnt") > 0;
				}
			}
		}

		/// <summary>
		/// Prüft ob Technologie in von Eigenleistungsbaugruppe verwendet wird
		/// </summary>
		/// <returns>Wahrheitswert</returns>
		public bool TechnologieInAGVerwendet()
		{
			if (this.IsNew)
				return false;

			// Looks for any non-archived routing with this number that is not the routing of a
			// production order and is used as a self-made module (Eigenleistungsbaugruppe).
			string sqlAG = "SELECT COUNT(*) FROM eigenleistungbgzuo WHERE technologieID IN ("
					+ "SELECT technologieid "
					+ "FROM technologie "
					+ "WHERE atechnologienummer = '" + DbTools.Escape(this.TechnologieNummer) + "' "
					+ "AND technologieid NOT IN (SELECT technologieid FROM fertigungsauftrag) "
					+ "AND barchiv = 0 "
					+ "ORDER BY technologieid)";

			return int.Parse(DbConnection.Current.gettext(sqlAG)) != 0;
		}

		/// <summary>
		/// Liefert alle Technologien (Vorfahren), in der diese Technologie verbaut ist.
		/// Liefert Baugruppen, die über Eigenleistungsbaugruppen in anderen Technologien enthalten
		/// sind.
		/// </summary>
		/// <returns>Vorfahren</returns>
		public List<BaugruppenTechnologieEntry> GetVerwandeBaugruppen()
		{
			var buildTechnologieEntries = new List<BaugruppenTechnologieEntry>();
			if (this.IsNew)
				return buildTechnologieEntries;

			var containingTechs = new List<BaugruppenTechnologieEntry>();

			//Baugruppen holen

			string sqlTech = "SELECT technologieid,dateVeraendertAm "
					+ "FROM technologie "
					+ "WHERE atechnologienummer = '" + DbTools.Escape(this.TechnologieNummer) + "' "
					+ "AND technologieid NOT IN (SELECT technologieid FROM fertigungsauftrag) "
					+ "AND kopienummer > 0 "
					+ "AND barchiv = 0 "
					+ "ORDER BY technologieid";
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sqlTech))
			{
				while (r.Read())
					containingTechs.Add(new BaugruppenTechnologieEntry(r.GetInt32("technologieid"), r.GetDateTime("dateVeraendertAm")));
			}
			if (containingTechs.Count == 0)
				return containingTechs;

			//Sollte nach mehr als 50 Durchgängen abbrechen
			//Um ggf. Selbstreferenz abzufangen
			//Eigentlich ist Zahl der Durchgänge genauso hoch wie Pfadlänge(nicht tief sondern "lang"), aber wer macht schon Arbeitgänge mit mehr als 50 Baugruppenpositionen
			for (int iMainLoop = 0; iMainLoop < 50; iMainLoop++)
			{
				string sql = "SELECT tpmz.obertechnologieid, tp.posnummer, t.aTechnologienummer, t.kopienummer, tpmz.technologieid "
						+ "FROM techposmatzuordnung tpmz "
						+ "JOIN technologie t on t.technologieid = tpmz.obertechnologieid AND t.barchiv = 0 "
						+ "AND tpmz.technologieid IN " + LetzteEinbettendeTechnologien(containingTechs)
						+ "JOIN techposition tp on tpmz.techposid = tp.positionId ORDER BY tpmz.technologieid";

				bool bFound = false;
				using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sql))
				{
					int iPos = 0;

					while (r.Read() && iPos < containingTechs.Count)
					{
						int technologieid = r.GetInt32("technologieid");
						// Entries whose current embedding ID is below the row's technologieid
						// found no parent row in this pass. They are dropped here, so only chains
						// that still climb survive to the next pass.
						while (technologieid > containingTechs[iPos].LetzteEinbettendeTechnologie)
						{
							containingTechs.RemoveAt(iPos);

							if (iPos >= containingTechs.Count)
								break;
						}

						if (iPos >= containingTechs.Count)
							break;

						BaugruppenTechnologieEntry bte = containingTechs[iPos];
						// A matching row moves the entry one level up. The position number is
						// prepended to Pfad and the parent becomes the next
						// LetzteEinbettendeTechnologie. For example, a path "Tech. A, Pos. 20"
						// followed by parent B at position 10 becomes "Tech. B, Pos. 10 / Tech. A,
						// Pos. 20".
						if (technologieid >= bte.LetzteEinbettendeTechnologie)
						{
							string enthalten = "Tech. " + r.GetString("aTechnologienummer") + ", Pos. " + r.GetString("posnummer");
							bte.Pfad = bte.Pfad == string.Empty ? enthalten : enthalten + " / " + bte.Pfad;
							bte.LetzteEinbettendeTechnologie = r.GetInt32("obertechnologieid");
							// Reaching a routing with KopieNummer 0 ends the climb for this entry.
							// Otherwise iPos advances and the entry waits for the next pass one
							// level higher.
							if (r.GetInt32("kopienummer") == 0)
							{
								buildTechnologieEntries.Add(bte);
								containingTechs.RemoveAt(iPos);
							}
							else
								iPos++;
							bFound = true;
						}
					}
				}
				// The loop stops when no row advanced any entry, or when every entry has either
				// reached a master routing or been dropped.
				if (!bFound || containingTechs.Count == 0)
					break;

				//Hier muss die Liste wieder sortiert werden, ansonsten wird viele Technologie in mehreren Läufen abgelaufen
				containingTechs.Sort(BaugruppenTechnologieEntry.ComparerEinbettendeTechnologie);
			}

			buildTechnologieEntries.Sort(BaugruppenTechnologieEntry.Comparer);
			return buildTechnologieEntries;
		}

		/// <summary>
		/// Builds an SQL IN list from the current embedding IDs. For example, IDs 5, 9 and 12 give
		/// "(5,9,12)". An empty or null list gives "(0)", so the IN clause stays valid and matches
		/// nothing.
		/// </summary>
		private static string LetzteEinbettendeTechnologien(List<BaugruppenTechnologieEntry> bgtes)
		{
			if (bgtes == null || bgtes.Count == 0)
				return "(0)";

			string temp = "(" + bgtes[0].LetzteEinbettendeTechnologie;
			for (int i = 1; i < bgtes.Count; i++)
			{
				temp += "," + bgtes[i].LetzteEinbettendeTechnologie;
			}
			return temp + ")";
		}

		/// <summary>
		/// Ermittelt die übergeordnete Technologie
		/// </summary>
		/// <returns>übergeordnete Technologie</returns>
		public Technologie GetParentTech(out string Pfad)
		{
			DbConnection conn = DbConnection.Current;
			string ParentTechID = this.ID.ToString();
			Pfad = string.Empty;
			IList row;
			try
			{
				// Follows parents until getSingleRow finds none. The path is built as
				// "Tech:X/AG:Y/…" from the top down, and the leading slash is removed. With more
				// than one parent row, a data inconsistency is reported and null is returned.
				while (ParentTechID != null)
				{
					conn.EnableExceptions();
					row = conn.getSingleRow(@"select tpmz.obertechnologieid, a.aarbeitsgangnummer, t.aTechnologienummer 
											  from techposmatzuordnung tpmz 
											  left join techposition tp on tpmz.techposid = tp.positionId 
											  left join arbeitsgang a on a.arbeitsgangid = tp.komponentid 
											  left join technologie t on t.technologieid = tp.technologieid 
											  where tpmz.technologieid = " + ParentTechID);
					if (row == null)
						break;
					ParentTechID = (string)row[0];

					Pfad = "/Tech:" + (string)row[2] + "/AG:" + (string)row[1] + Pfad;
				}
				if (Pfad.Length > 0) Pfad = Pfad.Remove(0, 1);
				return ParentTechID == this.ID.ToString() ? this : new Technologie(int.Parse(ParentTechID));
			}
			catch (Exception e)
			{
				if (e.Message.StartsWith("Es wurde mehr als ein"))
				{
					VerweisManager.SendException(e, null, "Datenbankfehler", null, null, "SQL: SELECT tpmz.ObertechnologieID,a.aArbeitsgangNummer,t.aTechnologienummer FROM techposmatzuordnung tpmz LEFT JOIN techposition tp ON tpmz.TechposID=tp.PositionID LEFT JOIN arbeitsgang a ON a.ArbeitsgangID=tp.KomponentID LEFT JOIN technologie t ON t.TechnologieID=tp.TechnologieID WHERE tpmz.technologieid=" + ParentTechID);
					row = conn.getSingleRow("SELECT aTechnologieNummer,aBezeichnung FROM technologie WHERE TechnologieID=" + ParentTechID);
					VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurde eine Inkonsistenz in der Datenbank festgestellt. Es wird empfohlen die Unterbaugruppe\n'{0} - {1}'\naus der aktuell bearbeiteten Technologie zu löschen und neu einzufügen, um den Konflikt aufzulösen.", row[0], row[1]), Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return null;
				}
				throw;
			}
		}

		/// <summary>
		/// Ermittelt die Stammtechnologie, auch wenn diese Technologie der Kopie 0 entspricht
		/// </summary>
		/// <returns>Stammtechnologie</returns>
		public Technologie GetStammtechnologie()
		{
			if (this.KopieNummer == 0)
				return this;

			return GetStammtechnologieID() <= 0 ? null : new Technologie(GetStammtechnologieID());
		}

		/// <summary>
		/// Ermittelt die ID der Stammtechnologie, auch wenn diese Technologie der Kopie 0 entspricht
		/// </summary>
		/// <returns>ID der Stammtechnologie</returns>
		public int GetStammtechnologieID()
		{
			// The master ID is cached after the first database hit. A result of 0 (new routing or
			// no master found) is not cached and is queried again next time.
			if (this.stammtechnologieID > 0)
				return stammtechnologieID;

			int stamm;

			if (IsNew)
				return 0;

			if (KopieNummer == 0)
				return ID;

			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(@"SELECT TechnologieID FROM technologie WHERE kopienummer = 0 AND aTechnologienummer = '" + DbTools.Escape(TechnologieNummer) + "'"))
			{
				// Chained assignment: the value read is cached in stammtechnologieID and also
				// returned.
				return r.Read() ? stammtechnologieID = stamm = r.GetInt32("TechnologieID") : 0;
			}
		}

		/// <summary>
		/// Ermittelt das Datum der letzten Aenderung der Stammtechnologie
		/// </summary>
		/// <returns>Ermittelte Zeit der letzten Aenderung</returns>
		public DateTime GetStammtechnologieGeändertAm()
		{
			if (this.IsNew)
				return new DateTime();

			if (KopieNummer == 0)
				return GeändertAm;

			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(@"SELECT dateVeraendertAm FROM technologie WHERE kopienummer = 0 AND aTechnologienummer = '" + DbTools.Escape(TechnologieNummer) + "'"))
			{
				return r.Read() ? r.GetDateTime("dateVeraendertAm") : new DateTime();
			}
		}

		/// <summary>
		/// Überprüft ob auf der Technologie Material  vom Typ Kundenbeistellung verwendet wird
		/// </summary>
		/// <returns></returns>
		public bool CheckTechaufKBS()
		{
			bool matKbs = false;
			foreach (TechnologiePosition tp in this.Positioncollection)
			{
				foreach (MaterialPosition mp in new TechPosMaterialCollection(tp))
				{
					if (mp.IsKundenbeistellung == true)
					{
						matKbs = true;
						return true; ;
					}
				}
				if (tp.BaugruppenCollection.Count > 0)
				{
					foreach (BaugruppenPosition bgp in tp.BaugruppenCollection)
					{
						if (bgp.Technologie.CheckTechaufKBS() == true)
						{
							matKbs = true;
							return  true; ;
						}

					}
				}
			}
			return matKbs;
		}

		/// <summary>
		/// Prüft, ob Serverside geladene DB-Daten vorhanden sind bzw. bekommt diese.
		/// </summary>
		public static bool CacheDataFromDB_StammtechnologieID
		{
			// The cache exists only while the flag is on. Turning it off discards all cached
			// entries, and turning it on starts with an empty dictionary.
			get
			{
				return ht_cacheStammtechnologieID != null;
			}
			set
			{
				if (!value && ht_cacheStammtechnologieID != null)
					ht_cacheStammtechnologieID = null;
				else if (value && ht_cacheStammtechnologieID == null)
					ht_cacheStammtechnologieID = new Dictionary<int, int>();
			}
		}

		/// <summary>
		/// Holt serverseitig die StammtechnologieID aus dem Cache bzw. aus der DB.
		/// </summary>
		public static int StammtechnologieID_DBCached(int technologieID)
		{
			if (null != ht_cacheStammtechnologieID && ht_cacheStammtechnologieID.ContainsKey(technologieID))
				return ht_cacheStammtechnologieID[technologieID];

			string sql = "SELECT s.technologieID FROM technologie s JOIN technologie t WHERE s.aTechnologienummer = t.aTechnologienummer AND s.kopienummer = 0 AND t.technologieID = " + technologieID;

			int stammTechnologieID = 0;
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sql))
			{
				if (r.Read())
					stammTechnologieID = r.GetInt32("technologieID");
			}
			// Misses are cached too, as 0, so a missing master is not queried again while caching
			// is on.
			if (null != ht_cacheStammtechnologieID && !ht_cacheStammtechnologieID.ContainsKey(technologieID))
				ht_cacheStammtechnologieID.Add(technologieID, stammTechnologieID);

			return stammTechnologieID;
		}

		#endregion

		#endregion //Datenbankzugriff

		#region ILockableDatensatz-Helferimplementierung

		/// <summary>
		/// Ermittelt den OrderLocker zu diesem Datensatz unter Nutzung der entsprechenden Spalte
		/// in der zu verwendenden Datenbank.
		/// Bei Bedarf kann diese Methode nach eigenen Bedürfnissen überschrieben werden.
		/// Die hier verwendete Information ist wichtig für die Editiermode-Verwaltung eines Datensatzes.
		/// <para/>
		/// ID holen falls notwendig!
		/// </summary>
		public DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker(User.Current, "technologie", "TECHNOLOGIEID", this.ID);
		}

		/// <summary>
		/// ITechnologie: Editiermodus der Technologie (und ggf. ihres Basisartikels) anfordern, wie QueryEditmode.
		/// </summary>
		public bool AktiviereEditiermodus() => QueryEditmode();

		/// <summary>
		/// Bringt den Datensatz in den Editiermodus, sofern dieses noch nicht getan wurde,
		/// und stoppt die Aktualisierungssensoren und -aktionen, so dass man das Objekt ungestört
		/// bearbeiten kann.
		///
		/// Eine DatenObjektCollection (z.B. eine DatenCollection aus der WaWi) soll in der Form
		/// verwendet werden, dass jede ihrer Änderungen (Datensätze, Filter) sofort in einen
		/// möglicherweise ebenfalls konfigurierten Editier-Modus (Sensoren nach Änderungen) gebracht
		/// wird bzw. im Editiermodus ist. Konkret bedeutet das, dass z.B. beim Bearbeiten
		/// der einzelnen Spalten eines Datensatzes dieser nicht plötzlich mit Daten des
		/// Datenbankeintrags des Datensatzes überschrieben wird, da dieser Sensoren hat.
		/// </summary>
		/// <returns></returns>
		public bool QueryEditmode()
		{
			//Probleme könenn hier aufgrund Sperrregel nichtzugriff geschehen und dies muss ganz gezielt nochmals abgedeckt  mit ZEPHIR-36
			//weitere Mechanismen hinzugefügt werden.
			try
			{
				//edit mode der eigenenen Technologie
				bool bBasis = RowLocker.QueryEditmode();

				//edit mode des (ggf. vorhandenen) zu dieser Technologie gehörigen Basisartikels
				if (this.KopieNummer == 0 && this.BasisArtikel != null)
					bBasis |= this.BasisArtikel.QueryEditmode();
				return bBasis;
			}
			catch (EditmodeFailedException eefe)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Technologie '{0}' kann nicht bearbeitet werden da sie bereits von {1} bearbeitet wird.", this.Nummer + " - " + this.bezeichnung, eefe.User.VollName));
			}
			catch (ApplicationException einidea)
			{
				//ggf die vorhandene Sperrung wieder freigeben
				RowLocker.LeaveEditmode();
				throw;
			}
		}

		/// <summary>
		///   Überprüft, ob der Datensatz mit der übergebenen ID des zugehörigen Arbeitsgangs im Editiermodus ist.
		/// </summary>
		/// <param name="techPosIDs">Die zu überprüfenden Technologiepositionen der Unterbaugruppen. Ist leer, wenn nur auf den Baugruppencontainer an sich geprüft werden soll.</param>
		/// <returns>leer falls keine der Sensordatenzeilen im Editiermodus ist.</returns>
		public string[] BaugruppenInEditMode(bool checkSelf, int[] techPosIDs)
		{
			List<string> baugruppenInEditmode = new List<string>();

			// Locks are only probed: each one is acquired and released right away. Holders are
			// collected as messages instead of keeping the records locked.
			if (checkSelf)
			{
				try
				{
					RowLocker.QueryEditmode();
				}
				catch (EditmodeFailedException eefe)
				{
					string path = string.Empty;
					Technologie.GetPfad(this.ID, ref path);
					baugruppenInEditmode.Add(Sprachtools.Translate("Technologie '{0}': ({1}) wird bereits von {2} bearbeitet.",
						this.Nummer + " - " + this.bezeichnung, path, eefe.User.VollName));
				}

				RowLocker.LeaveEditmode();
			}

			foreach (TechnologiePosition techPos in Positioncollection)
			{
				// An empty techPosIDs array means every position is checked. A non-empty array
				// limits the check to those position IDs.
				if (techPosIDs.Length > 0)
				{
					bool gefunden = false;
					foreach (int id in techPosIDs)
						if (id == techPos.ID)
						{
							gefunden = true;
							break;
						}
					if (!gefunden)
						continue;
				}

				foreach (BaugruppenPosition bgp in techPos.BaugruppenCollection)
				{
					Technologie tech = bgp.Technologie;
					try
					{
						tech.RowLocker.QueryEditmode();
					}
					catch (EditmodeFailedException eefe)
					{
						string path = string.Empty;
						Technologie.GetPfad(tech.ID, ref path);
						baugruppenInEditmode.Add(Sprachtools.Translate("Technologie '{0}': ({1}) wird bereits von {2} bearbeitet.",
							tech.Nummer + " - " + tech.bezeichnung, path, eefe.User.VollName));
					}

					tech.RowLocker.LeaveEditmode();
				}
			}
			return baugruppenInEditmode.ToArray();
		}

		/// <summary>
		/// Zeigt an ob sich dieser Datensatz im Editiermodus befindet.
		/// </summary>
		public bool Editiermodus
		{
			get
			{
				// A new record is always treated as being in edit mode, because its lock row is
				// created only on the first Save.
				return this.IsNew || (rowLocker != null && RowLocker.Editiermodus);
			}
		}

		/// <summary>
		/// Beendet den Editiermodus dieses Datensatzes. Voraussetzung ist, dessen erstmaliges Bringen
		/// in den Editiermodus durch die QueryEditmode-Funktion.
		/// Falls der Datensatz nicht im Editiermode ist, wird diese Aktion immer noch erlaubt.
		/// </summary>
		public void LeaveEditmode()
		{
			this.LeaveEditmode(true);
		}

		/// <summary>
		/// Beendet den Editiermodus dieses Datensatzes. Voraussetzung ist, dessen erstmaliges Bringen
		/// in den Editiermodus durch die QueryEditmode-Funktion.
		/// Falls der Datensatz nicht im Editiermode ist, wird diese Aktion immer noch erlaubt.
		/// </summary>
		public void LeaveEditmode(bool basisartikelLeaveEditmode)
		{
			if (rowLocker != null)
				RowLocker.LeaveEditmode();
			if (basisartikelLeaveEditmode)
			{
				if (this.BasisArtikel != null)
					this.BasisArtikel.LeaveEditmode();
			}
		}

		#endregion ILockheableErbe2-Implementierung

		#region ITechnologieInterface- Implementierung

		/// <summary>
		/// Synchronisiert Änderungen aus dem Stamm:
		/// Die die in selektierten Positionen verwendeten Arbeitsgänge werden durch solche ersetzt, in denen die aktuelle Kopienummer gesetzt ist.
		/// alle EF- und EL-Datensätze werden dabei zum jeweils aktuellen Stammdatensatz synchronisiert.
		/// Es handelt sich um die erweiterte Synchronisation wenn dieses Flag gesetzt ist wird auch das Material aktualisiert.
		/// </summary>
		/// <param name="techPosIDs">TechPos-IDs der Technologiepositionen, bei denen eine Synchronisation durchgeführt werden soll.</param>
		public void KomplettSynchronisation(int[] techPosIDs)
		{
			DbConnection.Current.BeginTransaction_OBSOLETE();
			int count = 0;
			bool bAeltererTechposDeleted = false;
			try
			{
				// For each selected position, all material, module and self-made items are
				// removed. The operation is then replaced by a fresh order copy of the master
				// operation, and its self-made material and modules are re-added. Everything runs
				// in one transaction. On error, the transaction is rolled back and the error is
				// shown instead of thrown.
				foreach (TechnologiePosition techPos in Positioncollection)
				{
					bool selected = false;
					foreach (int id in techPosIDs)
						if (id == techPos.ID)
						{
							selected = true;
							break;
						}
					if (!selected)
						continue;

					// Only the last selected position triggers a reload of the collection when it
					// is updated.
					bool reload = (++count) == techPosIDs.Length;

					//Favoriten für Rabatte aktualisieren.
					if (techPos.FLTechPos != null && DatensatzToolkit.IsValidID(techPos.FLTechPos.VariantenID))
						RabattCollection.ArtikelRabatteZuTechnologiePositionsRabattenKopieren(
																			techPos.FLTechPos.VariantenID,
																			techPos.ID,
																			true);

					//Material löschen
					for (int i = techPos.MaterialCollection.Count - 1; i >= 0; i--)
						techPos.MaterialCollection.Remove(techPos.MaterialCollection[i], true);

					//Baugruppenmaterial löschen
					for (int i = techPos.BaugruppenCollection.Count - 1; i >= 0; i--)
						techPos.BaugruppenCollection.Remove(techPos.BaugruppenCollection[i], true);

					//Eigenleistungs-Material löschen (löscht auch Anteile)
					for (int i = techPos.Arbeitsgang.Eigenleistung.Materialien.Count - 1; i >= 0; i--)
					{
						EigenleistungMaterial elm = techPos.Arbeitsgang.Eigenleistung.Materialien[i];
						techPos.Arbeitsgang.Eigenleistung.RemoveEigenleistungMaterial(elm);
						elm.Delete();
					}

					//Eigenleistungs-Baugruppen löschen
					for (int i = techPos.Arbeitsgang.Eigenleistung.Baugruppen.Count - 1; i >= 0; i--)
					{
						EigenleistungBaugruppe elbg = techPos.Arbeitsgang.Eigenleistung.Baugruppen[i];
						techPos.Arbeitsgang.Eigenleistung.RemoveEigenleistungBaugruppe(elbg);
						elbg.Delete();
					}
					Arbeitsgang ag = techPos.Arbeitsgang;

					Arbeitsgang agHash = ag;

					// A position is synchronised only if a master operation (KopieNummer 0) with
					// the same number exists. Otherwise the user is informed and the position is
					// left with its items already removed.
					string sql = @"SELECT agHash FROM arbeitsgang WHERE KopieNummer=0 AND aArbeitsgangnummer='" + DbTools.Escape(agHash.Nummer) + @"'";
					var xlHash = DbConnection.Current.gettext(sql);
					if (xlHash == null)
						VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Zur Technologieposition {0} konnte der zugehörige Stammarbeitsgang nicht gefunden werden. Somit besteht keine Möglichkeit eine Synchronisation durchzuführen.", techPos.PositionsNummer), Sprachtools.Translate("Synchronisieren"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					else
					{
						TechPosKomplettSynchronisieren(techPos, reload);

						//Material hinzufügen für dieses oder anderes Material nicht vergessen.
						for (int i = 0; i < techPos.Arbeitsgang.Eigenleistung.Materialien.Count; i++)
						{
							EigenleistungMaterial elm = techPos.Arbeitsgang.Eigenleistung.Materialien[i];
							MaterialPosition newMat;
							newMat = new MaterialPosition(techPos, elm);

							//Favoriten für Rabatte aktualisieren.
							RabattCollection.ArtikelRabatteZuMaterialPositionKopieren(
																	elm.IsDirektArtikel ? 0 : elm.VariantenID,
																	elm.DirektArtikelBezeichnung,
																	elm.EigenleistungID,
																	this.GetStammEigenleistungID(techPos.Arbeitsgang.ArbeitsgangNummer));
							newMat.Update();
						}
						for (int i = techPos.Arbeitsgang.Eigenleistung.Baugruppen.Count - 1; i >= 0; i--)
						{
							EigenleistungBaugruppe elbg = techPos.Arbeitsgang.Eigenleistung.Baugruppen[i];
							BaugruppenPosition newBgp = new BaugruppenPosition(techPos, elbg);
						}
						techPos.BaugruppenCollection.Update(techPos.ID, false);

						bAeltererTechposDeleted = true;
					}
				}
				// Setting the collection to null forces a reload from the database on next access.
				Positioncollection = null;
			}
			catch (Exception e)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
				VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es ist ein Fehler bei der Synchronisation aufgetreten!\r\n{0}", e.Message), Sprachtools.Translate("Fehler!"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			DbConnection.Current.Commit_OBSOLETE();
			if (bAeltererTechposDeleted)
				History.SaveLogInfo(Sprachtools.Translate("Synchronisation der Ressourcen wurde ausgeführt."), this, HistoryTables.Technologie);
		}

		private void TechPosKomplettSynchronisieren(TechnologiePosition tp, bool reload)
		{
			// The old operation copy is deleted only after the position has been switched to the
			// new copy and saved.
			int alterKomponentID = tp.KomponentID;

			Arbeitsgang agNeu = new Arbeitsgang(tp.Arbeitsgang.Nummer).CopyForAuftrag();
			tp.KomponentID = agNeu.ID;
			tp.Arbeitsgang = agNeu;

			//Dinge die von PositionenTab abhängen:
			tp.CanEigenleistung = agNeu.CanEigen;
			tp.CanFremdleistung = agNeu.CanFremd;
			if (tp.CanFremdleistung && tp.FLTechPos == null)
			{
				tp.FLTechPos = new FremdleistungTechPos(this);
				if (tp.Arbeitsgang.FremdleistungArtikel != null)
				{
					tp.FLTechPos.ArtikelNummer = tp.Arbeitsgang.FremdleistungArtikel.Artikelnummer;
					tp.FLTechPos.ArtikelBezeichnung = tp.Arbeitsgang.FremdleistungArtikel.Bezeichnung;
				}
			}

			tp.BeschreibungRTF = RichTextConverter.ConvertToRtfIfNot(agNeu.BeschreibungRTF);
			if (agNeu.Langtext != null)
				tp.Langtext = agNeu.Langtext[User.Current.Sprache.BasisSprachID];

			//Änderungen übernehmen
			Positioncollection.UpdateSinglePosition(tp, reload);
			new Arbeitsgang(alterKomponentID).Delete();
		}

		/// <summary>
		/// Ermittelt ID des AG Stammdatensatzes anhand der Bezeichnung
		/// </summary>
		/// <param name="AGBez">Bezeichnung AG</param>
		/// <returns></returns>
		private int GetStammEigenleistungID(string AGBez)
		{
			object val = DbConnection.Current.getScalar(
								"SELECT EIGENLEISTUNGID " +
								"FROM eigenleistung el LEFT JOIN `arbeitsgang`ag " +
								"ON ag.ARBEITSGANGID = el.ARBEITSGANGID " +
								"WHERE AARBEITSGANGNUMMER = \"" + DbTools.Escape(AGBez) + "\" " +
								"AND KopieNummer=0");
			// Returns -1 when no master self-made record exists for the operation number.
			return val != null ? Convert.ToInt32(val) : -1;
		}


		/// <summary>
		/// Liefert den zu überführenden Textinhalt
		/// </summary>
		/// <returns></returns>
		public string Überführen()
		{
			string textEnde = string.Empty;

			if (Lizenzen.CheckExtendedFeature(Lizenzmodul.Technologie_AG_Einstellung))
			{
				string Kurztext = Sprachtools.Translate("Kurztext");
				string Langtext = Sprachtools.Translate("Langtext");
				string Positionen = Sprachtools.Translate("Positionen");
				string Materialien = Sprachtools.Translate("Materialien");

				// Without the extended licence, only operation names are transferred. With it, the
				// routing flags and each position's flags select which texts are included.
				if ((this.ÜberführungsFlag & (int)PPS.Planung.Technologien.Druckoptionen.TechÜberführungsOptionen.TechKurzText) != 0)
					textEnde += Kurztext + ":\n" + RichTextConverter.ConvertToTextIfNot(beschreibungRTF) + "\n";

				if ((this.ÜberführungsFlag & (int)PPS.Planung.Technologien.Druckoptionen.TechÜberführungsOptionen.TechLangText) != 0)
					textEnde += Langtext + ":\n" + RichTextConverter.ConvertRtfToText(this.LangBeschreibung[Mandant.Current.SprachID]) + "\n";

				textEnde += Positionen + ":\n";

				foreach (TechnologiePosition tp in this.Positioncollection)
				{
					if ((tp.Überführungsflag & (int)PPS.Planung.Technologien.Druckoptionen.TechPosÜberführungsOptionen.TechPosBez) != 0)
						textEnde += tp.Arbeitsgang.Bezeichnung + "\n";

					if ((tp.Überführungsflag & (int)PPS.Planung.Technologien.Druckoptionen.TechPosÜberführungsOptionen.TechPosKurzText) != 0)
						textEnde += Kurztext + ":\n" + RichTextConverter.ConvertToTextIfNot(tp.BeschreibungRTF) + "\n";

					if ((tp.Überführungsflag & (int)PPS.Planung.Technologien.Druckoptionen.TechPosÜberführungsOptionen.TechPosLangText) != 0)
						textEnde += Langtext + ":\n" + RichTextConverter.ConvertRtfToText(tp.Langtext) + "\n";

					if ((tp.Überführungsflag & (int)PPS.Planung.Technologien.Druckoptionen.TechPosÜberführungsOptionen.MatPosition) != 0)
					{
						textEnde += Materialien + ":\n";
						foreach (MaterialPosition mp in tp.MaterialCollection)
						{
							textEnde += mp.Bezeichnung + "\n";
							if ((tp.Überführungsflag & (int)PPS.Planung.Technologien.Druckoptionen.TechPosÜberführungsOptionen.MatPositionKurzText) != 0)
								textEnde += " " + Kurztext + ":\n" + mp.Bemerkung + "\n";
						}
					}
				}
			}
			else
			{
				foreach (TechnologiePosition tp in this.Positioncollection)
				{
					textEnde += tp.Arbeitsgang.Bezeichnung + "\n";
				}
			}

			return textEnde;
		}

		/// <summary>
		/// Name der Arbeitsgänge werden als string zurückgegeben
		/// </summary>
		/// <returns></returns>
		public string AGNamen()
		{
			string Arbeitsgaenge = string.Empty;
			foreach (TechnologiePosition tp in this.Positioncollection)
			{
				Arbeitsgaenge += tp.Arbeitsgang.Bezeichnung + "\n";
			}

			return Arbeitsgaenge;
		}

		#endregion ITechnologieInterface- Implementierung

		#region Properties

		/// <summary>
		/// Gibt an ob ein neuer Datensatz angelegt wird
		/// </summary>
		public bool IsNew
		{
			get;
			set;
		}

		/// <summary>
		/// Zeigt an ob ein Datensatz geändert wurde
		/// </summary>
		public bool Modified
		{
			get;
			private set;
		}

		/// <summary>
		/// Setzt für das Datenobjekt das Modified-Flag, ist bei manuellem
		/// Setzen von Eigenschaften des Datenobjekts zu verwenden.
		/// </summary>
		public void SetModified()
		{
			Modified = true;
		}

		/// <summary>
		/// Setzt für das Datenobjekt das Modified-Flag zurück, ist bei abschließendem Sichern
		/// manueller Änderungen an Eigenschaften des Datenobjekts zu verwenden (in Kombination
		/// mit SetModified).
		/// </summary>
		public void SetModifiedFalse()
		{
			Modified = false;
		}

		/// <summary>
		/// Verwirft die Änderungen, mit denen der Datensatz bearbeitet wurde.
		/// </summary>
		public void Discard()
		{
			if (this.IsDeleted)
				throw new InvalidOperationException(Sprachtools.Translate("Ein bereits gelöschter Datensatz kann nicht wieder hergestellt werden."));
			if (IsNew)
			{
				// Discarding a new record deletes it from the database, because the row was
				// already inserted when it was created.
				this.Delete();
				rowLocker = null;
				return;
			}
			LeaveEditmode();
			Modified = false;
			verantwortBereiche = null;
		}
		/// <summary>
		/// löscht einen Datensatz Nachricht im Hintergrund
		/// </summary>
		/// <returns></returns>
		public int[] DeleteFromFertigungsauftrag()
		{
			List<int> ids = new List<int>();
			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx("SELECT techposmatzuordnungid FROM techposmatzuordnung WHERE technologieid = " + ID))
			{
				bool bOneFound = false;
				// If this routing is still embedded somewhere, the embedding IDs are returned and
				// nothing is deleted. Only an unembedded routing is deleted.
				while (r.Read())
				{
					ids.Add(r.GetInt32("techposmatzuordnungid"));
					bOneFound = true;
				}

				if (!bOneFound)
					Delete();
			}
			return ids.ToArray();
		}

		/// <summary>
		/// Prüft ob Unterbaugruppen nur noch für FAs eingearbeitet sind. Zerbröselt sonst die IDs.
		/// </summary>
		/// <returns></returns>
		public static void DeleteFromTechnologiebaum(List<int> ids)
		{
			if (ids == null || ids.Count == 0)
				return;

			string okIDs = ids[0].ToString();
			for (int i = 1; i < ids.Count; i++)
				okIDs += "," + ids[i];

			// Only copies (KopieNummer > 0) that are not the routing of a production order are
			// deleted.
			const string sqlTmpl = @"SELECT DISTINCT t.technologieid 
						FROM technologie t
							LEFT JOIN techposition p ON p.technologieid = t.technologieid
						WHERE t.technologieid IN ({0}) 
							AND t.KopieNummer > 0 
							AND t.technologieid NOT IN (SELECT technologieid FROM fertigungsauftrag WHERE technologieid IN ({0}))";
			string sql = string.Format(sqlTmpl, okIDs);

			using (IDataReaderEx r = DbConnection.Current.getResultReaderEx(sql))
			{
				while (r.Read())
				{
					Technologie tech = new Technologie(r.GetInt32("technologieid"));
					tech.Delete();
				}
			}
		}

		/// <summary>
		/// Löscht den Datensatz.
		/// </summary>
		public void Delete()
		{
			var cn = DbConnection.Current;

			try
			{
				//Falls dies die Stammtechnologie ist und KopienNummern existieren kann diese nicht gelöscht werden
				//wegen Relationalen Abhängigkeiten
				if (GetNextKopieNummer() > 1 && this.KopieNummer == 0)
					throw new ApplicationException(Sprachtools.Translate("Die Technologie kann nicht gelöscht werden da sie noch als Baugruppe oder in einem Fertigungsauftrag verwendet wird!"));

				//Aufgrund von Relationalen-Abhängigkeiten müssen zu erst alle Unterbaugruppen von den Positionen
				//abgehängt werden bevor sie zusammen mit den Positionen gelöscht werden.
				//Tritt das Problem auf wenn sich eine Technologie in einem FA befindet
				//deshalb wird wenn auch ein FA betreffend ist die Technologie nicht gelöscht

				//Array für die zu löschenden Unterbaugruppen
				List<int> bgpIDs = new List<int>();
				//Liste an Technologien von den Unterbaugruppen
				List<Technologie> banu = new List<Technologie>();

				foreach (TechnologiePosition tp in this.Positioncollection)
				{
					// KomponentID holds the operation copy of each position. These operations are
					// deleted in batches after the routing row.
					bgpIDs.Add(tp.KomponentID);
					foreach (BaugruppenPosition bgp in tp.BaugruppenCollection)
					{
						//prüfen ob Technologie zu einem FA gehört. Wenn nicht wird sie anschließend gelöscht
						if (Convert.ToInt32(cn.getScalar("SELECT COUNT(t.technologieid) FROM technologie t JOIN fertigungsauftrag f ON f.TechnologieID=t.TechnologieID WHERE t.TechnologieID=" + bgp.Technologie.ID)) == 0)
							banu.Add(bgp.Technologie);
					}
				}
				cn.BeginTransaction_OBSOLETE();

				//Falls dies die Stammtechnologie ist muss der Basisartikel gelöscht werden
				if (this.KopieNummer == 0)
				{
					if (this.updateBasisartikel)
						this.DeleteBasisArtikel();
				}

				cn.DeleteRow("technologie", "TECHNOLOGIEID=" + this.ID);

				if (bgpIDs.Count > 0)
				{
					// IDs are deleted in chunks of 200 so each IN list stays bounded. For example,
					// 450 IDs give three statements of 200, 200 and 50.
					const int MAX_BATCH = 200;

					int i = 0;
					do
					{
						string sqlDelete = "DELETE FROM arbeitsgang WHERE ArbeitsgangID IN(" + bgpIDs[i];
						for (int j = i + 1; j <= (bgpIDs.Count - 1) && j <= ((i + MAX_BATCH) - 1); j++)
							sqlDelete = sqlDelete + "," + bgpIDs[j];

						cn.nonquery(sqlDelete + ")");

						i += MAX_BATCH;
					} while (i < bgpIDs.Count);

					//löschen der Unterbaugruppe wenn diese nur in dieser Technologie erzeugt wurde.
					//Als dies die nicht die Stammtechnologie ist dann wird ungeachtet ob die Unterbaugruppe mehr als einmal
					//erzeugt wurde die Unterbaugruppe aus der Datenbank entfernt.
					//Aus diesem Grund muss bevor diese Technologie entfernt wird alle dazu gehörigen Kopien entfernt werden
					//bzw. Kopien die von anderen Baugruppen benutzt werden

					foreach (Technologie ba in banu)
						ba.Delete();
				}

				if (langBeschr != null)
					langBeschr.Delete();
				if (kurzBeschr != null)
					kurzBeschr.Delete();

				cn.Commit_OBSOLETE();

				IsNew = false;
				IsDeleted = true;
				Modified = false;
			}
			catch (ZephirConstraintException)
			{
				cn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Die Technologie kann nicht gelöscht werden da sie noch verwendet wird!"));
			}
			catch (Exception e)
			{
				cn.Rollback_OBSOLETE();
				throw new ApplicationException(e.Message);
			}
		}

		/// <summary>
		/// Technologie gelöscht löscht ebenso den Basisartikel
		/// </summary>
		private void DeleteBasisArtikel()
		{
			if (this.BasisArtikel != null)
			{
				// The base article lock is released on failure only if this method acquired it.
				bool bTest = ba.Editiermodus;
				if (!bTest)
					ba.QueryEditmode();
				try
				{
					this.BasisArtikel.QueryEditmode();
					this.ba.UpdateTechnologie = false;
					this.BasisArtikel.Delete();
				}
				catch (Exception ex)
				{
					if (!bTest)
						ba.LeaveEditmode();
					throw;
				}
			}
		}

		#region Events
		private void PositionNummerGeändert(object sender, TechnologiePosition pos)
		{
			if (pos != null) Positioncollection.UpdateSinglePosition(pos, true);
		}
		#endregion//Events

		/// <summary>
		/// Speichert den Kurztext.
		/// </summary>
		public void SaveKurztext()
		{
			if (this.KurzBeschreibung != null)
			{
				foreach (SprachText txt in this.kurzBeschr.Texte)
					if (txt.SprachID == Mandant.Current.SprachID)
					{
						this.beschreibungRTF = txt.Rtf;
						break;
					}
			}

			ParameterArray p = new ParameterArray(new Parameter("ATECHNOLOGIENUMMER", this.Nummer)
							, new Parameter("ABEZEICHNUNG", this.bezeichnung)
							, new Parameter("Version", ++this.Version), new Parameter("kurztextid", DbConnection.NullsafeInt(this.kurztextID)));
			DbConnection.Current.UpdateValues("technologie",
													"TECHNOLOGIEID = " + this.ID, p);
		}

		/// <summary>
		/// Speichert den Langtext.
		/// </summary>
		public void SaveLangtext()
		{
			if (this.LangBeschreibung != null)
			{
				foreach (SprachText txt in this.langBeschr.Texte)
					if (txt.SprachID == Mandant.Current.SprachID)
					{
						this.beschreibungRTF = txt.Rtf;
						break;
					}
			}

			ParameterArray p = new ParameterArray(new Parameter("ATECHNOLOGIENUMMER", this.Nummer)
							, new Parameter("ABEZEICHNUNG", this.bezeichnung)
							, new Parameter("Version", ++this.Version), new Parameter("LangtextID", this.langtextID));
			DbConnection.Current.UpdateValues("technologie",
													"TECHNOLOGIEID=" + this.ID, p);
		}

		/// <summary>
		/// Speichert die Technologie mit einer MessageBox um das Speichern zu sichern.
		/// Setzt voraus, dass der Datensatz im Editiermodus ist.
		/// </summary>
		public void Save()
		{
			Save(null, false);
		}

		/// <summary>
		/// Speichert die Überführungsflag ohne die Technologie zu speichern
		/// </summary>
		public void SaveÜberführungsFlag()
		{
			// nur speichern falls schon in DB vorhanden
			if (!(IsNew || IsDeleted))
				DbConnection.Current.nonquery("UPDATE technologie SET xUeberfuehrungsFlag=" + this.ÜberführungsFlag.ToString() + " WHERE technologieid=" + this.ID);
		}

		/// <summary>
		/// Speichert die Technologie.
		/// </summary>
		/// <param name="message">Die Nachricht die ausgegeben werden soll</param>
		/// <param name="schnellSpeichern">Überspringt den Abgleich mit Basisartikel und Verantwortungsbereichen</param>
		public void Save(string message, bool schnellSpeichern)
		{
			// Saving requires edit mode and a positive lot size. All fields are written in one
			// transaction. Version increases by one per save, and the property history is reset to
			// the saved values afterwards.
			if (string.IsNullOrEmpty(message))
				message = IsNew ? TechnologieKonstanten.ANGELEGT_MESSAGE : TechnologieKonstanten.GEÄNDERT_MESSAGE;;
			//Prüfen ob bereits gelöscht wurde
			if (this.IsDeleted)
				throw new ApplicationException(Sprachtools.Translate("Schwerer Fehler: Diese Technologie wurde bereits gelöscht. Diese Aktion ist demzufolge nicht möglich"));
			//Prüfen ob im Editiermodus
			if (!Editiermodus)
				throw new InvalidOperationException(Sprachtools.Translate("Sie können die Technologie nicht speichern da sie sich nicht im Editiermodus befinden."));
			//Prüfen ob Losgröße gesetzt wurde
			if (losgröße == null)
				throw new ApplicationException(Sprachtools.Translate("Sie müssen eine Losgröße festlegen bevor sie die Technologie speichern können."));
			if (losgröße.Wert <= 0)
				throw new ApplicationException(Sprachtools.Translate("Die Losgröße muss größer als '0' sein!"));

			DbConnection cn = DbConnection.Current;
			try
			{
				cn.BeginTransaction_OBSOLETE();
				//Systemlog
				string message2 = message + "\n\n" + this.SystemHistoryString;
				DateTime jetzt = cn.GetDateTime(false);

				//Langtext
				if (this.langBeschr != null)
					this.langBeschr.Save();

				//Kurztext
				if (this.KurzBeschreibung != null)
				{
					// The description column always mirrors the short text in the client language.
					foreach (SprachText txt in this.kurzBeschr.Texte)
						if (txt.SprachID == Mandant.Current.SprachID)
						{
							this.beschreibungRTF = txt.Rtf;
							break;
						}
				}
				//Speichern
				ParameterArray p = new ParameterArray(new Parameter("ATECHNOLOGIENUMMER", this.Nummer)
							, new Parameter("ASUCHBEGRIFF", this.suchbegriff)
							, new Parameter("ABESCHREIBUNG", this.beschreibungRTF)
							, new Parameter("ABEZEICHNUNG", this.bezeichnung)
							, new Parameter("FPLOSGROESSE", losgröße.Wert)
							, new Parameter("WerkbereichID", DbTools.NullSafeID(WerkbereichID))
							, new Parameter("bRestriktiveBDE", RestriktiveBDE)
							, new Parameter("fpLosgroesseWE", losgröße.AktEinheit)
							, new Parameter("Version",  ++this.Version)
							, new Parameter("dateGueltigAb", this.GültigAb)     //#ZEPHIR-103 [warten auf Werte aus der DB da AB und BIS von Technologie aus aktualisiert werden]
							, new Parameter("dateGueltigBis", this.gültigBis)   //#ZEPHIR-103 [siehe oben bei dating]
							, new Parameter("eStatus", this.Status.ID)
							, new Parameter("bMengeTeilbar", MengeTeilbar)
							, new Parameter("bearbeiter", bearbeiter.ID)
							, new Parameter("kurztextid", DbConnection.NullsafeInt(this.kurztextID))
							, new Parameter("kopienummer", this.KopieNummer)
							, new Parameter("xDruckOption", this.Druckoptionen)
							, new Parameter("dateAngelegtAm", this.AngelegtAm)
							, new Parameter("dateVeraendertAm", jetzt)
							, new Parameter("bArchiv", this.bArchiv ? "1" : "0")
							, new Parameter("xUeberfuehrungsFlag", this.ÜberführungsFlag)
							, new Parameter("eAusschussStrategie", this.AusschussStrategie.ID)
							, new Parameter("aAddon", Kürzel));
				if (this.langBeschr != null)
					p.Add(new Parameter("langTextID", this.langBeschr.ID));
				cn.UpdateValues("technologie", "TECHNOLOGIEID=" + this.ID, p);

				if (this.StatusVonStammtechnologieÜbernehmen)
					SaveStatus();

				if (!schnellSpeichern)
				{
					//Neuer Basisartikel?
					//FIX [2014/08/25] Hier noch wenn BA nicht angelegt wird kommt das Problem mit dem
					//nicht existenten DefaultVariante
					if (this.createBasisArtikel || this.updateBasisartikel)
					{
						//Neue Technologie, Kopienummer=0 und
						//es gibt noch keinen Basisartikel?
						if (this.KopieNummer == 0 && this.BasisArtikel == null)
						{
							//Basisartikel anlegen
							this.ba = Produktionsartikel.Produktionsartikel.BasisArtikelAnlegen(this);
						}
						//Gehört zu einen Basisartikel und
						//Es handelt sich NICHT um die Standardtechnologie (damit meine ich sie hat einen Artikelnamen)
						else if (this.KopieNummer == 0 && this.TechnologieNummer != String.Empty)
						{
							//Änderungen am Basisartikel übernehmen
							Produktionsartikel.Produktionsartikel.BasisArtikelMitTechAbgleichen(this.BasisArtikel, this);
						}
					}

					//Standard- bzw. BasisTechnologie
					if (this.KopieNummer == 0)
					{
						//Und Verantwortungsbereiche laden
						//Verantwortungsbereiche in Intterfaceform in DB übernehmen
						this.VerantwortBereiche.UpdateDB(this.ID);
					}
				}

				//Wenn es sich nicht um einen neuen Datensatz handelt, vollzieht das OR-Mapping die erkannten Änderungen an. Bei einem neuen Datensatz wird mit diesem
				//Aufruf der rowLocker aktiviert und somit ein Eintrag in der Zuordnungstabelle gemacht und der Zeitstempel des letzten Updates vermerkt.
				if (!IsNew)
					RowLocker.Modify();

				cn.Commit_OBSOLETE();

				IsNew = false;
				Modified = false;
				this.InitializeFilledPropertyHistory();
				this.GeändertAm = jetzt;
			}
			catch (ZephirDuplicateEntryException)
			{
				cn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Es existiert bereits eine Technologie bzw. ein Warenartikel mit der Nummer '{0}'.", this.Nummer));
			}
			catch (Exception e)
			{
				cn.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Datensatz konnte nicht gespeichert werden ({0})", e.Message), e);
			}
		}

		/// <summary>
		/// Speichert den Status im Falle dass von der Stammtechnologie übernommen wird
		/// </summary>
		private void SaveStatus()
		{
			// When the flag is set, a status change on a copy is written to the master row and
			// logged there; the copy row already holds its own status.
			if (!StatusVonStammtechnologieÜbernehmen || this.KopieNummer == 0)
				return;

			DbConnection cn = DbConnection.Current;
			string sqlSelect = @"SELECT t2.eStatus, t2.technologieID
							FROM technologie t 
							JOIN technologie t2 ON t2.aTechnologienummer=t.aTechnologienummer
								AND t2.Kopienummer=0
							WHERE t.TechnologieID=" + this.ID;
			using (IDataReaderEx r = cn.getResultReaderEx(sqlSelect))
			{
				if (r.Read())
				{
					int aktStatusID = r.GetInt32("eStatus");
					int techID = r.GetInt32("TechnologieID");
					if(aktStatusID==Status.ID)
						return;
					TechnologieStatus altStatus = TechnologieStatus.GetByID(aktStatusID);
					cn.nonquery("UPDATE technologie SET eStatus = " + this.Status.ID + " WHERE TechnologieID = " + techID);
					History.SaveLogInfo(Sprachtools.Translate("Technologiestatus von \"{0}\" in \"{1}\" geändert", altStatus.Bezeichnung, this.Status.Bezeichnung), techID, HistoryTables.Technologie);
				}
			}
		}

		/// <summary>
		/// Speichert das Archivierungsflag
		/// </summary>
		public void SaveArchiviertFlag()
		{
			// nur speichern falls sich geändert und schon in DB vorhanden
			if (bArchiv != bArchivVorSpeichern && !IsNew && ID > 0)
				DbConnection.Current.nonquery("UPDATE technologie SET bArchiv=" + (bArchiv ? "1" : "0") + " WHERE TechnologieID=" + this.ID);
			bArchivVorSpeichern = bArchiv;
		}
		/// <summary>
		/// Speichert Losgröße und die Bezeichnung ( bei Umbuchungen benutzt ).
		/// </summary>
		public void SaveLosgroesseUndBezeichnung()
		{
			if (this.ID > 0)
			{
				ParameterArray p = new ParameterArray(new Parameter("FPLOSGROESSE", this.Losgröße.Wert)
					, new Parameter("FPLOSGROESSEWE", this.Losgröße.AktEinheit)
					, new Parameter("ABEZEICHNUNG", this.Bezeichnung));
				DbConnection.Current.UpdateValues("technologie", "TECHNOLOGIEID = " + this.ID, p);
			}
		}
		/// <summary>
		/// Besagt Technologie gehört zu einem Fertigungsauftrag
		/// </summary>
		/// <returns> Technologie gehört zu einem Fertigungsauftrag</returns>
		public bool GehörtZuFertigungsauftrag()
		{
			return this.bGehörtZuFa;
		}

		/// <summary>
		/// Setzt das Flag, welches angibt, dass diese Technologie zu einem Fertigungsauftrag gehört.
		/// </summary>
		/// <param name="gehörtZuFertigungsauftrag">True, wenn diese Technologie zu einem FA gehört.</param>
		public void SaveGehörtZuFertigungsauftrag(bool gehörtZuFertigungsauftrag)
		{
			// The flag spreads recursively to all sub-module routings. The database is updated
			// only for records that already exist.
			if (ID == 0)
				return;

			if (bGehörtZuFa == gehörtZuFertigungsauftrag)
				return;

			// nur speichern falls sich geändert und schon in DB vorhanden
			if (!IsNew && ID > 0)
				DbConnection.Current.nonquery("UPDATE technologie SET bGehoertZuFA = " + (gehörtZuFertigungsauftrag ? "1" : "0") + " WHERE TechnologieID = " + this.ID);

			bGehörtZuFa = gehörtZuFertigungsauftrag;

			// Baugruppen mit FA-Flag versehen.
			foreach (TechnologiePosition tp in this.Positioncollection)
				foreach (BaugruppenPosition bgp in tp.BaugruppenCollection)
	{
		bgp.Technologie.SaveGehörtZuFertigungsauftrag(bGehörtZuFa);
	}
}

		public MehrsprachenText LangBeschreibung
		{
			get
			{
				//Sonst wird bei einer Kopie immer der aktuelle Langtext verändert
				if (this.langBeschr == null && this.langtextID != 0)
					this.langBeschr = new MehrsprachenText(this.langtextID);
				return this.langBeschr;
			}
			set
			{
				// Replacing or clearing the long text first removes the reference from the row,
				// then deletes the old text. Only after that is the new ID stored.
				if (this.LangBeschreibung != null)
				{ //#ZEPHIR-78, SQL-Statement davorgesetzt
					if ((value != null && value.ID != langBeschr.ID) || value == null)
					{
						DbConnection.Current.nonquery("UPDATE technologie SET LangtextID=NULL WHERE TechnologieID=" + this.ID);
						langBeschr.Delete();
					}
				}
				this.langBeschr = value;
				if (this.langBeschr == null)
					this.langtextID = 0;
				else
				{
					if (this.langBeschr.ID == 0)
						this.langBeschr.Save();
					this.langtextID = this.langBeschr.ID;
				}
				DbConnection.Current.nonquery("UPDATE technologie SET LangtextID=" + (this.langtextID == 0 ? "NULL" : this.langtextID.ToString()) + " WHERE TechnologieID=" + this.ID);
			}
		}

		public MehrsprachenText KurzBeschreibung
{
	get
	{
		// A routing without a short text gets one built from its current description in the client
		// language. It is saved right away and its ID is written to the row, so merely reading
		// this property can write to the database.
		if (this.kurzBeschr == null && this.kurztextID != 0)
			this.kurzBeschr = new MehrsprachenText(this.kurztextID);
		else if (this.kurztextID == 0)
		{
			this.kurzBeschr = new MehrsprachenText(true);
			bool spracheVorhanden = false;
			foreach (SprachText st in this.kurzBeschr.Texte)
				if (st.SprachID == Mandant.Current.SprachID)
				{
					spracheVorhanden = true;
					break;
				}
			if (!spracheVorhanden)
				new SprachText(this.kurzBeschr, Mandant.Current.SprachID);
			if (!this.beschreibungRTF.StartsWith(@"{\rtf"))
				this.beschreibungRTF = RichTextConverter.ConvertTextToRtf(this.beschreibungRTF, null);
			this.kurzBeschr[Mandant.Current.SprachID] = this.beschreibungRTF;
			this.kurzBeschr.Save();
			this.kurztextID = this.kurzBeschr.ID;
			DbConnection.Current.nonquery("UPDATE technologie SET KurztextID=" + (this.kurztextID == 0 ? "NULL" : this.kurztextID.ToString()) + " WHERE TechnologieID=" + this.ID);
		}
		return this.kurzBeschr;
	}
	set
	{
		// Replacing the short text deletes the old one unless it is the same record.
		if (this.KurzBeschreibung != null)
			if ((value != null && value.ID != kurzBeschr.ID) || value == null)
				this.kurzBeschr.Delete();
		this.kurzBeschr = value;
		this.kurztextID = this.kurzBeschr == null ? 0 : this.kurzBeschr.ID;
		DbConnection.Current.nonquery("UPDATE technologie SET KurztextID=" + (this.kurztextID == 0 ? "NULL" : this.kurztextID.ToString()) + " WHERE TechnologieID=" + this.ID);
	}
}

/// <summary>
/// Liefert die eindeutige ID des Datensatzes.
/// </summary>
public int ID
{
	get
	{
		return id;
	}
	private set
	{
		this.id = value;
	}
}
#endregion
}
}
