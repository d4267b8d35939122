using System;
using System.Collections;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Fenvito.Dal.Schema;
using PPS.Einrichtung;
using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Planung.Technologien.Kalkulation
{
	/// <summary>
	/// Kalkulation einer Technologie (Tabelle kalkulation): Zuschlagsfaktoren, Losgröße, welche Kostenarten gerechnet
	/// werden, die Mengenstaffeln (<see cref="KalkulationCollection"/>) und die Kalkulationsgrundlagen je Arbeitsgang
	/// (<see cref="KalkAGGrundlagen"/>), aus denen der <see cref="Kalkulator"/> die Kosten rechnet.
	/// Je Technologie ist höchstens eine Kalkulation aktuell (bAktuell).
	/// </summary>
	public class Kalkulation : LockableDatensatz, IKalkulation
	{
		// Bits von KostenOptionen: dieselben wie in den PPS-Einstellungen, aus denen eine neue Kalkulation sie übernimmt.
		private const int MATERIALKOSTEN = 1;
		private const int LOHNKOSTEN = 2;
		private const int FREMDLEISTUNGSKOSTEN = 4;
		private const int MASCHINENKOSTEN = 8;
		private const int AUSSCHUSSNACHPRODMENGE = 512;

		private static readonly KalkulationTable tabelle = new KalkulationTable(null);

		private int technologieID;
		private Technologie technologie;
		private int bearbeiterID;
		private int kostenOptionen;
		private int langTextID;
		private MehrsprachenText langText;
		private KalkulationCollection kalkulationCollection;
		private ArrayList kalkulationsGrundlagen;
		private PPSEinrichtungKalkSchema kalkulationsSchema = PPSEinrichtungKalkSchema.Unbekannt;
		// neue Grundlagen mit ihrer Position: die Zeilen unter ihnen entstehen, sobald sie gespeichert sind (SavePost)
		private readonly System.Collections.Generic.Dictionary<KalkAGGrundlagen, TechnologiePosition> neueGrundlagen = new System.Collections.Generic.Dictionary<KalkAGGrundlagen, TechnologiePosition>();

		public override TableDefinition TableDefinition { get; } = new TableDefinition(tabelle, Sprachtools.Translate("Kalkulation"));

		/// <summary>
		/// Lädt die Kalkulation mit der ID.
		/// </summary>
		public Kalkulation(int ID) : base(ID)
		{
		}

		/// <summary>
		/// Lädt die aktuelle Kalkulation der Technologie. Hat sie keine, gibt es eine ApplicationException.
		/// </summary>
		public Kalkulation(Technologie Technologie) : base(AktuelleKalkulationID(Technologie))
		{
			technologie = Technologie;
		}

		/// <summary>
		/// Neue Kalkulation der Technologie mit den Vorgaben der PPS-Einstellungen; mit Speichern gleich als aktuelle gespeichert.
		/// </summary>
		public Kalkulation(Technologie Technologie, bool Speichern) : this(Technologie, User.Current)
		{
			if (!Speichern)
				return;
			Status = true;
			Save();
			SetAktuelleKalkulation(ID, technologieID);
		}

		/// <summary>
		/// Neue, noch nicht gespeicherte Kalkulation der Technologie für den Bearbeiter.
		/// </summary>
		public Kalkulation(Technologie Technologie, User Bearbeiter) : base()
		{
			var einrichtung = PPSEinrichtung.GetEinrichtung();
			technologie = Technologie;
			technologieID = Technologie.IsNew ? 0 : Technologie.ID;
			bearbeiterID = Bearbeiter?.ID ?? 0;
			Bezeichnung = string.Empty;
			Losgröße = Technologie.Losgröße;
			AusschussNachProduktionsmenge = Technologie.AusschussNachProduktionsmenge;
			MaterialKosten = einrichtung.MaterialKosten;
			LohnKosten = einrichtung.LohnKosten;
			MaschinenKosten = einrichtung.MaschinenKosten;
			FremdleistungsKosten = einrichtung.FremdleistungsKosten;
			kalkulationsSchema = einrichtung.GetPPSKalkulationsSchema();
			DruckFlags = einrichtung.KalkDruckOptionen.ID;
		}

		private static int AktuelleKalkulationID(Technologie Technologie)
		{
			object id = DbConnection.Current.getScalar("SELECT KalkulationsID FROM kalkulation WHERE TechnologieID = ? AND bAktuell = 1 ORDER BY dateLetzteKalk DESC, KalkulationsID DESC LIMIT 1",
				new Parameter("TechnologieID", Technologie.ID));
			if (id == null || id is DBNull)
				throw new ApplicationException(Sprachtools.Translate("Für die Technologie {0} ist keine aktuelle Kalkulation vorhanden.", Technologie.Nummer));
			return Convert.ToInt32(id);
		}

		#region Eigenschaften

		public int TechnologieID => technologieID;

		public Technologie AktuelleTechnologie
		{
			get
			{
				if (technologie == null && DatensatzToolkit.IsValidID(technologieID))
					technologie = new Technologie(technologieID);
				return technologie;
			}
		}

		public int Nummer { get; set; }
		public string Bezeichnung { get; set; }

		/// <summary>
		/// Aktuelle Kalkulation der Technologie (bAktuell).
		/// </summary>
		public bool Status { get; set; }

		public decimal FaktorPersonal { get; set; }
		public decimal FaktorMaterial { get; set; }
		public decimal FaktorRessourcen { get; set; }
		public decimal FaktorFremdleistung { get; set; }

		public WertEinheit Losgröße { get; set; }

		public ZephirDate ZuletztKalkAm { get; private set; }
		public ZephirDate ZuletztInWaWi { get; private set; }

		public User Bearbeiter => DatensatzToolkit.IsValidID(bearbeiterID) ? new User(bearbeiterID) : null;

		/// <summary>
		/// Druckoptionen (Bits von KalkPrintOptions).
		/// </summary>
		public int DruckFlags { get; set; }

		public int Staffelnummer { get; set; }

		public bool MitTechnologiePreisenKalkuliert { get; set; }

		public bool MaterialKosten { get => Bit(MATERIALKOSTEN); set => SetBit(MATERIALKOSTEN, value); }
		public bool LohnKosten { get => Bit(LOHNKOSTEN); set => SetBit(LOHNKOSTEN, value); }
		public bool MaschinenKosten { get => Bit(MASCHINENKOSTEN); set => SetBit(MASCHINENKOSTEN, value); }
		public bool FremdleistungsKosten { get => Bit(FREMDLEISTUNGSKOSTEN); set => SetBit(FREMDLEISTUNGSKOSTEN, value); }

		/// <summary>
		/// Ausschuss wird auf die Produktionsmenge statt auf die Bearbeitungsmenge gerechnet.
		/// </summary>
		public bool AusschussNachProduktionsmenge { get => Bit(AUSSCHUSSNACHPRODMENGE); set => SetBit(AUSSCHUSSNACHPRODMENGE, value); }

		private bool Bit(int Maske) => (kostenOptionen & Maske) == Maske;
		private void SetBit(int Maske, bool Wert) => kostenOptionen = Wert ? kostenOptionen | Maske : kostenOptionen & ~Maske;

		public MehrsprachenText LangText
		{
			get
			{
				if (langText == null)
					langText = DatensatzToolkit.IsValidID(langTextID) ? new MehrsprachenText(langTextID) : new MehrsprachenText();
				return langText;
			}
			set { langText = value; }
		}

		/// <summary>
		/// Mengenstaffeln der Kalkulation.
		/// </summary>
		public KalkulationCollection KalkulationCollection => kalkulationCollection ?? (kalkulationCollection = new KalkulationCollection(this));

		public IKalkulationCollection IKalkulationCollection => KalkulationCollection;

		/// <summary>
		/// Kalkulationsgrundlagen der Arbeitsgänge (KalkAGGrundlagen), in Positionsreihenfolge.
		/// </summary>
		public ArrayList KalkulationsGrundlagen
		{
			get
			{
				if (kalkulationsGrundlagen == null)
				{
					kalkulationsGrundlagen = new ArrayList();
					if (!IsNew)
						foreach (int agID in DbConnection.Current.getSingleColumn_Int32(
							"SELECT kalkAGGrundlagenID FROM kalkaggrundlagen WHERE kalkulationID = ? ORDER BY kalkAGGrundlagenID", new Parameter("kalkulationID", ID)))
							kalkulationsGrundlagen.Add(new KalkAGGrundlagen(this, agID));
				}
				return kalkulationsGrundlagen;
			}
		}

		/// <summary>
		/// Kalkulationsschema für Einkaufspreise, mit dem die Kalkulation rechnet.
		/// </summary>
		public PPSEinrichtungKalkSchema GetPPSKalkulationsSchema()
		{
			return kalkulationsSchema == PPSEinrichtungKalkSchema.Unbekannt ? PPSEinrichtung.GetEinrichtung().GetPPSKalkulationsSchema() : kalkulationsSchema;
		}

		/// <summary>
		/// Einkaufspreis je PPS-Einheit der Baugruppe (Materialzuordnung der Technologieposition) laut Kalkulation; 0, wenn sie nicht vorkommt.
		/// </summary>
		public decimal GetPreisBaugruppe(int TechPosMatZuordnungID)
		{
			foreach (KalkAGGrundlagen ag in KalkulationsGrundlagen)
				foreach (KalkBgGrundlagen bg in ag.KalkBaugruppen)
					if (bg.TechPosMatZuOrdnungID == TechPosMatZuordnungID)
						return bg.EK;
			return 0;
		}

		/// <summary>
		/// Einkaufspreis je PPS-Einheit des Materials (Variante) an der Technologieposition laut Kalkulation; 0, wenn es nicht vorkommt.
		/// </summary>
		public decimal GetPreisMaterial(int TechPosID, int VariantenID)
		{
			foreach (KalkAGGrundlagen ag in KalkulationsGrundlagen)
				if (ag.TechnologiePositionID == TechPosID)
					foreach (KalkMatGrundlagen mat in ag.KalkMaterialien)
						if (mat.VariantenID == VariantenID)
							return mat.EK;
			return 0;
		}

		#endregion

		#region Laden und Speichern

		protected override Parameter[] GetSaveParameter()
		{
			return new Parameter[]
			{
				new Parameter("TechnologieID", DbConnection.NullsafeInt(technologieID)),
				new Parameter("fpPersonalfaktor", FaktorPersonal),
				new Parameter("fpMaterialfaktor", FaktorMaterial),
				new Parameter("fpMaschinenfaktor", FaktorRessourcen),
				new Parameter("fpFremdfaktor", FaktorFremdleistung),
				new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID)),
				new Parameter("dateLetzteKalk", ZuletztKalkAm),
				new Parameter("Nummer", Nummer),
				new Parameter("aBezeichnung", Bezeichnung ?? string.Empty),
				new Parameter("bAktuell", Status),
				new Parameter("dateZuletztInWawI", ZuletztInWaWi),
				new WertParameter("losgroesse", Losgröße),
				new EinheitParameter("losgroesseWE", Losgröße),
				new Parameter("xDruckoption", DruckFlags),
				new Parameter("KostenOptionen", kostenOptionen),
				new Parameter("Staffelnummer", Staffelnummer),
				new Parameter("LangTextID", DbConnection.NullsafeInt(langTextID)),
				new Parameter("bMitTechnologiePreisenKalkulkuliert", MitTechnologiePreisenKalkuliert),
			};
		}

		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			technologieID = RD.GetNullsafeInt("TechnologieID", 0);
			FaktorPersonal = RD.GetDecimal("fpPersonalfaktor");
			FaktorMaterial = RD.GetDecimal("fpMaterialfaktor");
			FaktorRessourcen = RD.GetDecimal("fpMaschinenfaktor");
			FaktorFremdleistung = RD.GetDecimal("fpFremdfaktor");
			bearbeiterID = RD.GetNullsafeInt("BearbeiterID", 0);
			ZuletztKalkAm = RD.GetZephirDate("dateLetzteKalk");
			Nummer = RD.GetNullsafeInt("Nummer", 0);
			Bezeichnung = RD.GetString("aBezeichnung");
			Status = RD.GetBoolean("bAktuell");
			ZuletztInWaWi = RD.GetZephirDate("dateZuletztInWawI");
			Losgröße = WE.GetWertEinheit(RD, "losgroesse");
			DruckFlags = RD.GetNullsafeInt("xDruckoption", 0);
			kostenOptionen = RD.GetNullsafeInt("KostenOptionen", 0);
			Staffelnummer = RD.GetNullsafeInt("Staffelnummer", 0);
			langTextID = RD.GetNullsafeInt("LangTextID", 0);
			MitTechnologiePreisenKalkuliert = RD.GetBoolean("bMitTechnologiePreisenKalkulkuliert");
		}

		protected override void SavePrä(bool OnlyIfModified)
		{
			// Neue Kalkulationen bekommen die nächste Nummer ihrer Technologie; der Langtext wird vorher gespeichert.
			if (IsNew && Nummer == 0)
				Nummer = Convert.ToInt32(DbConnection.Current.getScalar("SELECT IFNULL(MAX(Nummer),0)+1 FROM kalkulation WHERE TechnologieID = ?",
					new Parameter("TechnologieID", technologieID)));
			if (langText != null && langText.Texte.Count > 0)
			{
				langText.Save();
				langTextID = langText.ID;
			}
		}

		protected override void SavePost(bool OnlyIfModified)
		{
			// Mengenstaffeln und Grundlagen hängen an der ID der Kalkulation.
			if (kalkulationCollection != null)
				foreach (KalkMengenStaffel staffel in kalkulationCollection)
					staffel.Save();
			if (kalkulationsGrundlagen != null)
				foreach (KalkAGGrundlagen ag in kalkulationsGrundlagen)
				{
					ag.KalkulationID = ID;
					ag.Save();
					if (neueGrundlagen.TryGetValue(ag, out var tp))
					{
						neueGrundlagen.Remove(ag);
						UnterGrundlagenAnlegen(ag, tp);
					}
				}
		}

		protected override void DeletePrä()
		{
			foreach (KalkAGGrundlagen ag in KalkulationsGrundlagen)
				GrundlageLöschen(ag);
			dbConn.nonquery("DELETE FROM kalkekp WHERE kalkMengenStaffelID IN (SELECT KalkMengenStaffelID FROM kalkmengenstaffel WHERE KalkulationsID = ?)", new Parameter("KalkulationsID", ID));
			dbConn.nonquery("DELETE FROM kalkmengenstaffel WHERE KalkulationsID = ?", new Parameter("KalkulationsID", ID));
		}

		/// <summary>
		/// Löscht die Grundlage eines Arbeitsgangs mit den Zeilen darunter (die Arbeitsgänge einer Baugruppe mit ihren).
		/// </summary>
		private static void GrundlageLöschen(KalkAGGrundlagen ag)
		{
			foreach (KalkResGrundlagen res in ag.KalkRessourcen)
				res.Delete();
			foreach (KalkMatGrundlagen mat in ag.KalkMaterialien)
				mat.Delete();
			foreach (KalkBgGrundlagen bg in ag.KalkBaugruppen)
			{
				foreach (KalkAGGrundlagen bgAg in bg.KalkArbeitsgänge)
					GrundlageLöschen(bgAg);
				bg.Delete();
			}
			ag.KalkFremdleistung?.Delete();
			ag.Delete();
		}

		/// <summary>
		/// Speichert den Zeitpunkt der letzten Kalkulation (jetzt) und den Bearbeiter.
		/// </summary>
		public void SaveDateLastKalk()
		{
			ZuletztKalkAm = new ZephirDate(DateTime.Now);
			bearbeiterID = User.Current?.ID ?? bearbeiterID;
			if (!IsNew)
				dbConn.UpdateValues("kalkulation", "KalkulationsID = " + ID,
					new Parameter("dateLetzteKalk", ZuletztKalkAm), new Parameter("BearbeiterID", DbConnection.NullsafeInt(bearbeiterID)));
		}

		/// <summary>
		/// Speichert den Zeitpunkt, zu dem die Kosten in die Warenwirtschaft übernommen wurden (jetzt).
		/// </summary>
		public void SaveDateLastWaWiÜbernahme()
		{
			ZuletztInWaWi = new ZephirDate(DateTime.Now);
			if (!IsNew)
				dbConn.UpdateValues("kalkulation", "KalkulationsID = " + ID, new Parameter("dateZuletztInWawI", ZuletztInWaWi));
		}

		/// <summary>
		/// Gleicht die Kalkulationsgrundlagen mit den Positionen der Technologie ab: Grundlagen von Positionen, die es
		/// nicht mehr gibt, fallen weg; Positionen ohne Grundlage bekommen eine (Menge und Sperre aus der Position,
		/// Nummer und Bezeichnung aus dem Arbeitsgang). Die Zeilen unter einer neuen Grundlage (Ressourcen, Material,
		/// Baugruppen, Fremdleistung) entstehen, wenn die Kalkulation sie speichert.
		/// </summary>
		public void CheckPositionZumKalkulieren()
		{
			var technologie = AktuelleTechnologie;
			if (technologie == null)
				return;
			var positionen = new System.Collections.Generic.Dictionary<int, TechnologiePosition>();
			foreach (TechnologiePosition tp in technologie.Positioncollection)
				positionen[tp.PosID] = tp;

			for (int i = KalkulationsGrundlagen.Count - 1; i >= 0; i--)
			{
				var ag = (KalkAGGrundlagen)KalkulationsGrundlagen[i];
				if (!positionen.Remove(ag.TechnologiePositionID))
				{
					if (!ag.IsNew)
						GrundlageLöschen(ag);
					KalkulationsGrundlagen.RemoveAt(i);
				}
			}
			foreach (TechnologiePosition tp in positionen.Values)
			{
				var ag = GrundlageAusPosition(new KalkAGGrundlagen(this), tp);
				neueGrundlagen[ag] = tp;
				KalkulationsGrundlagen.Add(ag);
			}
		}

		/// <summary>
		/// Füllt die Grundlage eines Arbeitsgangs aus der Position: Menge und Sperre aus der Position, Nummer, Bezeichnung,
		/// fixe Kosten je Durchlauf, Zeiten und Ausschuss aus dem Arbeitsgang.
		/// </summary>
		private static KalkAGGrundlagen GrundlageAusPosition(KalkAGGrundlagen ag, TechnologiePosition tp)
		{
			ag.TechnologiePositionID = tp.PosID;
			ag.MengeVar = tp.MengeVar;
			ag.MengeFix = tp.MengeFix;
			ag.Kalkulationssperre = tp.Kalkulationssperre;
			ag.AGPositionsnummer = tp.PositionsString;
			if (tp.Arbeitsgang != null)
			{
				ag.Nummer = tp.Arbeitsgang.Nummer;
				ag.Bezeichnung = tp.Arbeitsgang.Bezeichnung;
				ag.FixeKosten = tp.Arbeitsgang.FixeKosten;
				// Zeiten und Ausschuss aus der Eigenleistung des Arbeitsgangs (Rüsten, Bearbeiten Lohn/Maschine, Liegen, Transport)
				var eigen = tp.Arbeitsgang.Eigenleistung;
				ag.TA = eigen.Zeitobjekt.TS;
				ag.TSLohn = eigen.Zeitobjekt.TWP;
				ag.TSMaschine = eigen.Zeitobjekt.TMP;
				ag.Wartezeit = eigen.Zeitobjekt.TQ;
				ag.Transportzeit = eigen.Zeitobjekt.TT;
				ag.Ausschuss = eigen.AusschussObjekt.AusschussFix;
				ag.AusschussQuote = eigen.AusschussObjekt.AusschussQuote;
			}
			return ag;
		}

		/// <summary>
		/// Legt unter der gespeicherten Grundlage eines Arbeitsgangs die Zeilen an, die der Kalkulator rechnet: je Ressource
		/// des Arbeitsgangs ihre Sätze aus der Zuordnung (Rüsten, Bearbeiten Lohn bzw. Maschine, fix), je Material und je
		/// Baugruppe der Position eine Zeile (eine eigengefertigte Baugruppe mit den Grundlagen der Positionen ihrer
		/// Technologie) und für eine fremdgefertigte Position statt der Ressourcen die Fremdleistung.
		/// </summary>
		private static void UnterGrundlagenAnlegen(KalkAGGrundlagen ag, TechnologiePosition tp)
		{
			var fremd = tp.FLTechPos;
			if (fremd == null && tp.Arbeitsgang != null)
				foreach (EigenleistungRessourcen elr in tp.Arbeitsgang.Eigenleistung.Ressourcen)
				{
					var res = elr.Ressource;
					if (res == null)
						continue;
					new KalkResGrundlagen(ag)
					{
						KalkAGGrundlagenID = ag.ID,
						Nummer = res.Nummer ?? "",
						Bezeichnung = res.Bezeichnung ?? "",
						RessourcenTyp = res.FapTyp,
						IsRüster = elr.Einrichter,
						IsBearbeiter = elr.Bearbeiter,
						KostenTA = elr.KostenTAmin,
						KostenTS = PPSEinrichtung.IsLohnTS(res) ? elr.KostenTSminLohn : elr.KostenTSminMasch,
						KostenFix = elr.KostenFix,
						AnzahlRessourcen = elr.AnzahlRessourcen,
					}.Save();
				}
			foreach (MaterialPosition mat in tp.MaterialCollection)
				new KalkMatGrundlagen(ag)
				{
					KalkAGGrundlagenID = ag.ID,
					TechPosID = tp.PosID,
					MatPositionID = mat.MatZuOrdnungID,
					VariantenID = mat.VariantenID,
					Nummer = mat.Nummer ?? "",
					Bezeichnung = mat.PrintBezeichnung ?? "",
					MengeVar = mat.MengeVar,
					MengeFix = mat.MengeFix,
					MaterialBezug = mat.MaterialBaugruppenBezug,
					MaterialFaktor = mat.MaterialFaktor,
					EK = mat.EKP,
					LieferantID = mat.LieferantID,
				}.Save();
			foreach (BaugruppenPosition bgPos in tp.BaugruppenCollection)
			{
				var bg = new KalkBgGrundlagen(ag)
				{
					KalkAGGrundlagenID = ag.ID,
					TechPosMatZuOrdnungID = bgPos.MatZuOrdnungID,
					VariantenID = bgPos.VariantenID,
					Nummer = bgPos.Nummer ?? "",
					Bezeichnung = bgPos.Bezeichnung ?? "",
					MengeVar = bgPos.MengeVar,
					MengeFix = bgPos.MengeFix,
					BaugruppenBezug = bgPos.MaterialBaugruppenBezug,
					Losgroesse = bgPos.Technologie.Losgröße,
					Baugruppenbezugsart = bgPos.CanEigenleistung ? BaugruppenBezugsArt.Eigenfertigung : BaugruppenBezugsArt.Lagerentnahme,
				};
				bg.Save();
				if (bg.Baugruppenbezugsart == BaugruppenBezugsArt.Eigenfertigung)
					foreach (TechnologiePosition bgTp in bgPos.Technologie.Positioncollection)
					{
						var bgAg = GrundlageAusPosition(new KalkAGGrundlagen(bg), bgTp);
						bgAg.KalkulationBgGrundlagenID = bg.ID;
						bgAg.Save();
						UnterGrundlagenAnlegen(bgAg, bgTp);
					}
			}
			if (fremd != null)
				new KalkFLGrundlagen(ag)
				{
					KalkAGGrundlagenID = ag.ID,
					TechPosID = tp.PosID,
					ArtikelNummer = fremd.ArtikelNummer ?? "",
					ArtikelBezeichnung = fremd.ArtikelBezeichnung ?? "",
					WertBeistellungen = fremd.Beistellwert,
				}.Save();
		}

		#endregion

		#region Statische Methoden

		/// <summary>
		/// Macht die Kalkulation zur einzigen aktuellen ihrer Technologie.
		/// </summary>
		public static void SetAktuelleKalkulation(int KalkulationsID, int TechnologieID)
		{
			var db = DbConnection.Current;
			db.nonquery("UPDATE kalkulation SET bAktuell = 0 WHERE TechnologieID = ? AND KalkulationsID <> ?",
				new Parameter("TechnologieID", TechnologieID), new Parameter("KalkulationsID", KalkulationsID));
			db.nonquery("UPDATE kalkulation SET bAktuell = 1 WHERE KalkulationsID = ?", new Parameter("KalkulationsID", KalkulationsID));
		}

		/// <summary>
		/// Setzt alle Kalkulationen der Technologie auf nicht aktuell.
		/// </summary>
		public static void SetKalksNotActual(Technologie Technologie)
		{
			DbConnection.Current.nonquery("UPDATE kalkulation SET bAktuell = 0 WHERE TechnologieID = ?", new Parameter("TechnologieID", Technologie.ID));
		}

		/// <summary>
		/// Hängt die Kalkulationen einer Technologie an eine andere (beim Synchronisieren eines Auftrags mit einer neuen Technologie).
		/// </summary>
		public static void ChangeTechID(int AlteTechnologieID, int NeueTechnologieID)
		{
			DbConnection.Current.nonquery("UPDATE kalkulation SET TechnologieID = ? WHERE TechnologieID = ?",
				new Parameter("NeueTechnologieID", NeueTechnologieID), new Parameter("AlteTechnologieID", AlteTechnologieID));
		}

		#endregion
	}
}
