using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary;
using WaWi;
using WaWi.Artikel;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Rabatte;
using System.Windows.Forms;
using WaWi.Stückliste;
using WeWi = WaWi;
using FiBu = FiBuModul;
using PPS.Enumerations;
using PPS.Planung.Arbeitsgänge.Interface;

namespace PPS.Planung.Arbeitsgänge
{
	/// <summary>
	/// Zuordnungsobjekt für das Verhältnis von <see cref="PPS.Planung.Arbeitsgänge.Eigenleistung"/> und den verknüpften
	/// Artikeln.
	/// </summary>
	[Serializable]
	public class EigenleistungMaterial : IFolgeartikelZuordnung
	{
		#region Statische Member
			/// <summary>
			/// DB-Tabelle
			/// </summary>
			public const string TableName = "EigenLeistungBmZuO";
		#endregion

		#region private Variablen
			/// <summary>
			/// Fields marked NonSerialized are null after deserialization. Artikel reloads lazily
			/// from variantenID, but dbConn, bemerkung and lieferant stay null until they are set
			/// again; lieferantID is serialized and survives.
			/// </summary>
			[NonSerialized]
			DbConnection dbConn;
			[NonSerialized]
			User user;
			[NonSerialized]
			string bemerkung;
			[NonSerialized]
			Variante artikel;
			int eigenleistungID;
			int zuordnungsID;
			int variantenID = 1;
			WertEinheit mengeFix;
			WertEinheit mengeVar;
			int position;
			bool isOptional;
			bool isDirektArtikel;
			MatBgBezug materialBezug = MatBgBezug.BezugAufAusbringgröße;
			string artikelBezeichnung;
			int lieferantID;
			[NonSerialized]
			Lieferant lieferant;
			WertEinheit lieferzeit;
			decimal eKP;
			decimal materialfaktor;
			int lagerplatzID;
			bool isKundenbeistellung;
		#endregion	
		
		#region Konstruktoren
			/// <summary>
			/// Erstellt ein neues EigenleistungMaterial-Objekt
			/// </summary>
			public EigenleistungMaterial()
			{
				// A new object starts with the current user's connection. Save and Update replace
				// it with DbConnection.Current before writing.
				user = User.Current;
				dbConn = user.Datenbankverbindung;
			}
		#endregion

		#region Properties
			#region Artikel
				/// <summary>
				/// Liefert den verknüpften Artikel.
				/// </summary>
				public Variante Artikel
				{
					get
					{
						if (artikel != null) return artikel;
						// A variant ID of 0 falls back to variant 1, so this getter never yields
						// an object for ID 0. The loaded result is cached until VariantenID is set
						// again.
						if (variantenID != 0) return artikel = Variante.Load(VariantenID);
						return artikel = Variante.Load(1);
					}
				}
				/// <summary>
				/// Setzt oder liefert die Bemerkung aus der Materialpostition.
				/// </summary>
				public string Bemerkung
				{
					get { return bemerkung; }
					set { bemerkung = value; }
				}
				/// <summary>
				/// Setzt oder liefert die Artikelbezeichnung des Direktartikel.
				/// </summary>
				public string DirektArtikelBezeichnung
				{
					get { return artikelBezeichnung == null ? "" : artikelBezeichnung; }
					set { artikelBezeichnung = value; }
				}
				/// <summary>
				/// Setzt oder liefert einen Wert, der bestimmt, ob die Materialposition von einem Artikel oder nur eine
				/// Direktartikel ist.
				/// </summary>
				public bool IsDirektArtikel
				{
					get { return isDirektArtikel; }
					set { isDirektArtikel = value; }
				}
				/// <summary>
				/// Setzt oder liefert einen Wert, der bestimmt, ob die Materialposition von einem Artikel oder nur eine
				/// Kundenbeistellung ist.
				/// </summary>
				public bool IsKundenbeistellung
				{
					get { return isKundenbeistellung; }
					set { isKundenbeistellung = value; }
				}
				/// <summary>
				/// Setzt oder liefert einen Wert, der bestimmt, ob die Materialposition optional ist.
				/// </summary>
				public bool IsOptional
				{
					get { return isOptional; }
					set { isOptional = value; }
				}
				/// <summary>
				/// Setzt oder liefert den Bezug der Materialposition.
				/// </summary>
				public MatBgBezug MaterialBaugruppenBezug
				{
					get { return materialBezug; }
					set { materialBezug = value; }
				}
				/// <summary>
				/// Setzt oder liefert die fixe Menge des Materials.
				/// </summary>
				public WertEinheit MengeFix
				{
					get { return mengeFix; }
					set { mengeFix = value; }
				}
				/// <summary>
				/// Setzt oder liefert die variable Menge des Materials.
				/// </summary>
				public WertEinheit MengeVar
				{
					get { return mengeVar; }
					set { mengeVar = value; }
				}
			#endregion
			#region andere / Obsolete
				/// <summary>
				/// Setzt oder liefert die Eigenleistungs-ID zu der diese Zuordnung gehört.
				/// </summary>
				public int EigenleistungID
				{
					get { return eigenleistungID; }
					set { eigenleistungID = value; }
				}
				/// <summary>
				/// Setzt oder liefert die VariantenID des Artikels.
				/// </summary>
				public int VariantenID
				{
					set {
						// Clearing the cache makes the next read of Artikel load the newly set
						// variant instead of returning the previous one.
						artikel = null;
						variantenID = value;
					}
					get { return variantenID; }
				}
				/// <summary>
				/// Setzt oder liefert die Zuordnungs-ID dieser Zuordnung
				/// </summary>
				public int ZuordnungsID
				{
					get { return zuordnungsID; }
					set { zuordnungsID = value; }
				}
			#endregion
		#endregion

		/// <summary>
		/// Liefert die Artikelnummer der Materialposition.
		/// </summary>
		public string Nummer
		{
			get
			{
				// A direct article shows "*" instead of an article number and never loads the
				// article for it.
				return IsDirektArtikel ? "*" : Artikel.Artikelnummer;
			}
		}
		/// <summary>
		/// Liefert die Artikelbezeichnung der Materialposition.
		/// </summary>
		public string Bezeichnung
		{
			get
			{
				// A stored name takes precedence even for normal articles. InitArtikel fills it
				// from the variant, so later renames of the article are not shown here.
				return DirektArtikelBezeichnung.Length > 0 ? DirektArtikelBezeichnung : Artikel.Bezeichnung;
			}
		}
		/// <summary>
		/// Setzt oder liefert den Lieferanten.
		/// </summary>
		public Lieferant Lieferant
		{
			get { return lieferant; }
			set
			{
				lieferant = value;
				// The stored ID is kept in line with the object, and clearing the supplier writes
				// ID 0.
				if (value != null)
					lieferantID = value.ID;
				else
					lieferantID = 0;
			}
		}
		/// <summary>
		/// Setzt oder liefert den EKP.
		/// </summary>
		public decimal EKP
		{
			get { return eKP; }
			set { eKP = value; }
		}
		/// <summary>
		/// Setzt oder liefert die Lieferzeit.
		/// </summary>
		public WertEinheit Lieferzeit
		{
			get
			{
				//Wenn die Lieferzeit einen Wert besitzt und eine Einheit, dann gebe diese zurück, ansonsten gebe
				//eine Lieferzeit von 0 in der Standard-Zeiteinheit zurück.
				return lieferzeit != null && lieferzeit.AktEinheit != null ? lieferzeit :
					new WertEinheit(0.0m, EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Zeit));
			}
			set { lieferzeit = value; }
		}
		/// <summary>
		/// Setzt oder liefert den Materialfaktor.
		/// </summary>
		public decimal MaterialFaktor
		{
			get { return materialfaktor; }
			set { materialfaktor = value; }
		}
		/// <summary>
		/// Setzt oder liefert den Lagerplatz.
		/// </summary>
		public int LagerplatzID
		{
			get { return lagerplatzID; }
			set { lagerplatzID = value; }
		}

		/// <summary>
		/// Speichert die EigenleistungMaterial-Klasse in der Datenbank.
		/// </summary>
		public void Save()
		{
			// A position needs either its own name or a variant other than 1, otherwise saving is
			// refused before any transaction is opened.
			if ((artikelBezeichnung == null || artikelBezeichnung == "") && (variantenID == 1 || Artikel == null))
				throw new System.ApplicationException(Sprachtools.Translate("Kein Artikel gewählt!"));

			dbConn = DbConnection.Current;
			// A storage place of 0 is written as NULL, not as the number 0.
			Parameter lpid = lagerplatzID == 0 ? new Parameter("lagerplatzid", null) : new Parameter("lagerplatzid", lagerplatzID);

			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// The insert returns the new key, and Update and Delete later address the row
				// through zuordnungsID. Save always inserts, so calling it twice creates two rows.
				zuordnungsID = dbConn.InsertValues_ID(TableName,
					new Parameter("EigenleistungID", eigenleistungID),
					new WertParameter("fpMengeVar", MengeVar),
					new EinheitParameter("fpMengeVarWE", MengeVar),
					new WertParameter("fpMengeFix", MengeFix),
					new EinheitParameter("fpMengeFixWE", MengeFix),
					new Parameter("VariantenID", VariantenID),
					new Parameter("aBemerkung", Bemerkung),
					new Parameter("bIsOptional", IsOptional),
					new Parameter("eBezug", MaterialBaugruppenBezug),
					new Parameter("bDirektArtikel", IsDirektArtikel),
					new Parameter("aArtikelbezeichnung", DirektArtikelBezeichnung),
					new Parameter("LieferantID", Lieferant != null ? Lieferant.ID : 0),
					new WertParameter("fpLieferzeit", Lieferzeit),
					new EinheitParameter("fpLieferzeitWE", Lieferzeit),
					new Parameter("fpEKP", EKP),
					new Parameter("bKundenbeistellung", isKundenbeistellung ? 1 : 0),
					lpid,
					new Parameter("fpMaterialfaktor", MaterialFaktor)
				);
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				// Callers only receive an ApplicationException carrying the original message,
				// after the rollback.
				throw new ApplicationException(ex.Message);
			}
		}
		/// <summary>
		/// Kopiert eine <see cref="PPS.Planung.Arbeitsgänge.EigenleistungMaterial "/>.
		/// </summary>
		/// <param name="elbm"><see cref="PPS.Planung.Arbeitsgänge.EigenleistungMaterial "/> die kopiert werden soll.</param>
		/// <param name="eigenleistungID">ID der <see cref="PPS.Planung.Arbeitsgänge.Eigenleistung "/>.</param>
		/// <returns>Eine neue <see cref="PPS.Planung.Arbeitsgänge.EigenleistungMaterial "/></returns>
		public EigenleistungMaterial Copy(EigenleistungMaterial elbm, int eigenleistungID)
		{
			// Values are taken from elbm, not from this instance. The copy is saved immediately
			// and gets its own zuordnungsID from that insert.
			EigenleistungMaterial copy = new EigenleistungMaterial();

			copy.user = User.Current;
			copy.eigenleistungID = eigenleistungID;
			copy.bemerkung = elbm.bemerkung;
			copy.artikel = elbm.artikel;
			copy.variantenID = elbm.VariantenID;
			copy.dbConn = elbm.dbConn;
			copy.mengeFix = elbm.mengeFix;
			copy.mengeVar = elbm.mengeVar;
			copy.position = elbm.position;
			copy.isOptional = elbm.isOptional;
			copy.materialBezug = elbm.materialBezug;
			copy.artikelBezeichnung = elbm.artikelBezeichnung;
			copy.lieferant = elbm.lieferant;
			// This recomputes the ID from the supplier object, so a copy of a deserialized source
			// whose lieferant is null gets ID 0.
			copy.lieferantID = elbm.Lieferant != null ? elbm.Lieferant.ID : 0;
			// The Lieferzeit getter is used here, so a missing lead time is copied as 0 in the
			// standard time unit.
			copy.lieferzeit = elbm.Lieferzeit;
			copy.eKP = elbm.eKP;
			copy.isDirektArtikel = elbm.isDirektArtikel;

			copy.materialfaktor = elbm.materialfaktor;
			copy.isKundenbeistellung = elbm.isKundenbeistellung;
			copy.lagerplatzID = elbm.lagerplatzID;
			copy.Save();

			return copy;
		}
		/// <summary>
		/// Addiert die variable und fixe Menge zweier Artikel und ändert zusätzlich den Status der
		/// optional-Einstellungs.
		/// </summary>
		/// <param name="am">Neue Artikelmenge.</param>
		/// <param name="bezug">Materialbezug (Ursprung der Artikelmenge = <see cref="WaWi.Stückliste.ArtikelMenge"/>).</param>
		/// <param name="ausbringAG">Ausbringgröße des Arbeitsganges auf dem das Material im Stücklisten-Modul
		/// basierte.</param>
		/// <param name="optional">Optional-Einstellung (Ursprung des <paramref name="optional"/>-Parameters =
		/// <see cref="WaWi.Stückliste.ArtikelMenge"/>).</param>
		/// <param name="meldung">Überprüfungsergebnis der Methode.</param>
		/// <returns>False falls ein Fehler innerhalb der Addition aufgetreten ist (im <paramref name="meldung"/>-Parameter
		/// kann das Ergebnis geprüft werden)</returns>
		public bool AddiereArtikelMenge(ArtikelMenge am, MatBgBezug bezug, decimal ausbringAG, bool optional,
			out string meldung)
		{
			meldung = "";

			// The customer-supplied flag must match on both sides. Adding a customer-supplied
			// quantity to a normal position, or the reverse, is rejected with no change to the
			// quantities.
			if (!isKundenbeistellung && am.IstKundenbeistellung)
			{
				meldung = am.Meldungspräfix + Sprachtools.Translate("Fehler beim Ändern einer Position: Artikel ist in Stückliste Kundenbeistellung") + "\r\n";
				return false;
			}

			if (isKundenbeistellung && !am.IstKundenbeistellung)
			{
				meldung = am.Meldungspräfix + Sprachtools.Translate("Fehler beim Ändern einer Position: Artikel ist in Stückliste keine Kundenbeistellung") + "\r\n";
				return false;
			}

			try
			{
				// This stays 1 when the references match or when ausbringAG is 0 or negative.
				// Example: this position refers to the output quantity, the incoming one does not,
				// and ausbringAG is 4, so the multiplier is 0.25 and an incoming variable quantity
				// of 8 adds 2. In the opposite case the multiplier is 4 and 8 adds 32.
				decimal multiplikator = 1;

				//Wenn die Bezüge nicht gleich sind, muss eine andere größe als 0 sein.
				if (bezug != materialBezug && ausbringAG > 0)
				{
					//Die Formel stimmt nur wenn eine der beiden Ausbringgrößen 1 ist, also wenn der eigene Bezug
					//auf den Fix-Teil der Eigenleistung zugreift, wird also die Ausbringgröße benötigt, dann wird die
					//Ausbringgröße des anderen Arbeitsganges genutzt um die Variable Menge zu Berechnen.
					//Natürlich funktioniert dies auch andersherum.
					if(materialBezug == MatBgBezug.BezugAufAusbringgröße)
						multiplikator /= ausbringAG;
					else
						multiplikator = ausbringAG;
				}
					

				// MengeVar is assigned before MengeFix. If the fixed addition fails on a unit
				// mismatch, the variable quantity has already been increased.
				MengeVar += am.MengeVarPPS * multiplikator;
				MengeFix += am.MengeFixPPS * multiplikator;	//neue Mengen in Eigenleistung addiert
			}
			catch 
			{
				meldung = am.Meldungspräfix + Sprachtools.Translate("Fehler beim Ändern einer Position: falsche Einheit") + "\r\n";
				return false;
			}
			
			//Alter Wert war nicht optional aber neuer Wert
			if (!isOptional & optional)
				meldung = am.Meldungspräfix + Sprachtools.Translate("Geänderte Materialposition ist nicht optional") + "\r\n";
			
			//Position ist optional
			else if (isOptional)
				meldung = am.Meldungspräfix + Sprachtools.Translate("Optionale Materialposition geändert") + "\r\n";

			// True only means the quantities were added. meldung can still hold a note about the
			// optional state.
			return true;
		}
		/// <summary>
		/// Initialisiert ein neues <see cref="PPS.Planung.Arbeitsgänge.EigenleistungMaterial "/>-Objekt aufgrund einer
		/// <see cref="WaWi.Stückliste.ArtikelMenge"/>.
		/// </summary>
		/// <param name="am"><see cref="WaWi.Stückliste.ArtikelMenge"/>, auf der das 
		/// <see cref="PPS.Planung.Arbeitsgänge.EigenleistungMaterial "/>-Objekt basieren soll.</param>
		/// <param name="bezug">Materialbezug der Materialposition.</param>
		/// <param name="optional">Optional-Einstellung der Materialposition.</param>
		public void InitArtikel(ArtikelMenge am, MatBgBezug bezug, bool optional)
		{
			//Artikelvariante der am bestimmen und Bezeichnung der Artikelvariante bestimmen
			Variante a = am.Artikel;
			// Setting through the property clears the cached article, so Artikel matches the new
			// ID.
			VariantenID = a.ID;
			DirektArtikelBezeichnung = a.Bezeichnung;
			// Variant 1 marks a direct article, the same rule that FolgeArtikel and
			// CreateFolgeartikelEigenleistungMaterial use.
			IsDirektArtikel = VariantenID == 1;
			//Vorlaufbestellung
			Lieferzeit = a.VorlaufBestellung;
			Lieferant = a.BasisArtikel.Lieferant;
			EKP = a.EKP;
			MaterialFaktor = 0;
			isOptional = optional;
			MaterialBaugruppenBezug = bezug;
			// Both quantities start at zero in the BOM's PPS unit, so later calls to
			// AddiereArtikelMenge add values in a compatible unit.
			MengeVar = new WertEinheit(0, am.EinheitPPS);
			MengeFix = new WertEinheit(0, am.EinheitPPS);
			LagerplatzID = 0;
		}

		/// <summary>
		/// Ändert die Zuordnung in der Datenbank.
		/// </summary>
		public void Update()
		{
			//Wenn die Position kein Direktartikel ist und kein Artikel vorhanden ist,
			//dann wird sie nicht gespeichert
			if (!isDirektArtikel && Artikel == null)
				return;

			dbConn = DbConnection.Current;
			// The transaction is opened before the try block, so a failure while opening is not
			// followed by a rollback.
			dbConn.BeginTransaction_OBSOLETE();
			Parameter lpid = lagerplatzID == 0 ? new Parameter("lagerplatzid", null) : new Parameter("lagerplatzid", lagerplatzID);
			
			try
			{
				// zuordnungsID must come from an earlier Save or be set by the caller. With 0 the
				// condition matches whatever row has that key.
				dbConn.UpdateValues(TableName, "betriebsmittelZuOID = " + zuordnungsID,
					new Parameter("EigenleistungID", eigenleistungID),
					new WertParameter("fpMengeVar", MengeVar),
					new EinheitParameter("fpMengeVarWE", MengeVar),
					new WertParameter("fpMengeFix", MengeFix),
					new EinheitParameter("fpMengeFixWE", MengeFix),
					new Parameter("VariantenID", VariantenID),
					new Parameter("aBemerkung", Bemerkung),
					new Parameter("bIsOptional", IsOptional),
					new Parameter("eBezug", MaterialBaugruppenBezug),
					new Parameter("bDirektArtikel", IsDirektArtikel),
					new Parameter("aArtikelbezeichnung", DirektArtikelBezeichnung),
					new Parameter("LieferantID", Lieferant != null ? Lieferant.ID : 0),
					new WertParameter("fpLieferzeit", Lieferzeit),
					new EinheitParameter("fpLieferzeitWE", Lieferzeit),
					new Parameter("fpEKP", EKP),
					new Parameter("bKundenbeistellung", isKundenbeistellung ? 1 : 0),
					lpid,
					new Parameter("fpMaterialfaktor", MaterialFaktor)
				);

				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}
		/// <summary>
		/// Löscht die Zuordnung.
		/// </summary>
		public void Delete()
		{
			// dbConn is null after deserialization, so Delete needs the object to have been
			// constructed or saved in this process.
			if (dbConn == null)
				throw new ApplicationException(Sprachtools.Translate("Keine DB_Verbindung!"));

			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// The position row and its surcharges are removed in one transaction.
				dbConn.nonquery("DELETE FROM EigenLeistungBmZuO WHERE betriebsmittelZuOID = " + zuordnungsID);

				//Zugehörige Zuschläge löschen
				//	RABATT/materialTyp = 3 (Eigenleistung)
				//	RABATT/materialId = 3 (eigenleistungId)
				//	RABATT/materialZusatzId = Artikelbezeichnung - die Name ist für diese Tabelle ausserhalb bedeutungslos
				RabattCollection.MatPositionRabatteLöschen(EigenleistungID, variantenID, artikelBezeichnung);

				dbConn.Commit_OBSOLETE();				
			}
			catch (ApplicationException ex)
			{
				dbConn.Rollback_OBSOLETE();
				// Only ApplicationException leads to a rollback and this wrapped message. Other
				// exceptions pass through unchanged.
				throw new ApplicationException(Sprachtools.Translate("Die Zuordnung konnte nicht gelöscht werden! {0}", ex.Message));
			}
		}

		#region IFolgeartikelZuordnung Members
			/// <summary>
			/// Ermittelt die relevanten Folgeartikelinformationen (aufgrund der Folgeverarbeitung des Artikels)
			/// </summary>
			/// <param name="zuo">Zuordnungsobjekt der Ausgangsartikel, von dem die Folgeartikel ermittelt
			/// werden sollen.</param>
			/// <returns>Liefert eine Liste von Folgeartikeln.</returns>
			public static List<Folgeartikel> FolgeArtikel(IFolgeartikelZuordnung zuo)
			{
				//Wenn kein Zuordnungsobjekt übergeben wurde, wird eine ArgumentNullException geworfen.
				if (zuo == null)
					throw new ArgumentNullException(Sprachtools.Translate("FolgeArtikel wurde aufgerufen, ohne ein gültiges Zuordnungsobjekt zu übergeben."));

				List<Folgeartikel> foa = new List<Folgeartikel>();

				//Übergebenen Artikel ermitteln
				Variante v = zuo.Artikel;
				// A direct article has no follow-up processing, so the result is an empty list,
				// not an exception.
				if (v.ID == 1)
					return foa;	//Folgeverarbeitungen eines Direktartikels gibt es nicht

				Basisartikel ba = v.BasisArtikel;
				//Mengenberechnungen
				//Fixe Menge
				WertEinheit mfix = zuo.MengeFix.Convert(ba.PPSEinheit);
				//Variable Menge
				WertEinheit mvar = zuo.MengeVar.Convert(ba.PPSEinheit);
				//Wandlung in VK-Einheit für die Bestimmung der Schwellenwerte
				decimal mfix_schwell = ba.PpsEinheitZuVkEinheit(mfix.Wert);
				// Thresholds are defined in the sales unit, so both PPS quantities are converted
				// first.
				decimal mvar_schwell = ba.PpsEinheitZuVkEinheit(mvar.Wert);
				//Gesamtmenge für Grenzwertüberschreitungsbestimmung: fix + variabel
				decimal gesamtmenge = mfix_schwell + mvar_schwell;

				// A threshold of 0 disables only its own bound; the other bound is still checked.
				// Example: lower 10 and upper 50,
				// with fixed 5 and variable 8 in sales units, gives a total of 13, so the article
				// is added.
				foreach (FolgeverarbeitungsObjekt o in v.FolgeverarbeitungsObjekte)
				{
					if (o.FolgeverarbeitungsTyp == FolgeverarbeitungsTyp.FolgeArtikel)
					{
						Folgeartikel f = (Folgeartikel) o;
						//Wenn der Gültigkeitsbereich nicht stimmt, wird die Position nicht weiter geprüft
						if (f.GültigkeitsBereich != FiBu.Base.WaWiBereich.Verkauf &&
							f.GültigkeitsBereich != FiBu.Base.WaWiBereich.EinkaufUndVerkauf)
							continue;
						//Wenn die Menge in den Grenzwerten liegt, liefere einen Folgeartikel zurück
						if ((f.UnterSchwellenwert == 0 || gesamtmenge >= f.UnterSchwellenwert) &&
							(f.OberSchwellenwert == 0 || gesamtmenge <= f.OberSchwellenwert))
							foa.Add(f);
					}
				}
				
				return foa;
			}
			/// <summary>
			/// Erstellt ein neues EigenleistungMaterial-Objekt mit den Mengenwerten des alten Materials + des übergebenen
			/// Folgeartikels.
			/// </summary>
			/// <param name="zuo">EigenleistungMaterial-Objekt mit den Mengenwerten für den alten Artikel.</param>
			/// <param name="fa">Folgeartikel-Objekt des neuen Artikels für den das neue EigenleistungMaterial-Objekte
			/// erstellt werden soll.</param>
			/// <returns>Ein neues EigenleistungMaterial-Objekt mit den Folgeartikeldaten.</returns>
			public static EigenleistungMaterial CreateFolgeartikelEigenleistungMaterial(IFolgeartikelZuordnung zuo, Folgeartikel fa)
			{
				if (zuo == null)
					throw new ArgumentNullException(Sprachtools.Translate("Fehler beim Erstellen einer Folgeartikelmaterialposition: Kein Zuordnungsobjekt übergeben."));
				if (fa == null)
					throw new ArgumentNullException(Sprachtools.Translate("Fehler beim Erstellen einer Folgeartikelmaterialposition: Kein Folgeartikel übergeben."));

				//Übergebenen Artikel ermitteln
				Variante v = zuo.Artikel;
				// Unlike FolgeArtikel, this method throws for a direct article instead of
				// returning nothing.
				if (v.ID == 1)
					throw new ArgumentNullException(Sprachtools.Translate("Fehler beim Erstellen einer Folgeartikelmaterialposition: Für Direktartikel können keine Folgeartikel existieren."));
				//Übergebenen Folgeartikel ermitteln
				Variante fav = fa.FolgeArtikel;
				EigenleistungMaterial elbm = new EigenleistungMaterial();
				elbm.EigenleistungID = zuo.EigenleistungID;
				//Fix, Var auf 0
				decimal mvar = 0, mfix = 0;

				//Mengenberechnung:
				WertEinheit mfix_we = zuo.MengeFix.Convert(v.BasisArtikel.PPSEinheit);
				WertEinheit mvar_we = zuo.MengeVar.Convert(v.BasisArtikel.PPSEinheit);
				// Here the thresholds are checked separately against the fixed and the variable
				// part, not against their sum as in FolgeArtikel. A part that fails its check
				// stays 0.
				decimal mfix_schwell = v.BasisArtikel.PpsEinheitZuVkEinheit(mfix_we.Wert);
				// Example: Menge 2 and a fixed part of 3 sales units. A fixed quantity gives 2
				// sales units, and a non-fixed one gives 3 * 2 = 6, each converted to PPS units of
				// the follow-up article.
				decimal mvar_schwell = v.BasisArtikel.PpsEinheitZuVkEinheit(mvar_we.Wert);

				//Fixe Menge
				//Untere Schwelle ist 0 oder wurde erreicht
				if (fa.UnterSchwellenwert == 0 || mfix_schwell >= fa.UnterSchwellenwert)
				{
					//Obere Schwelle ist 0 oder wurde nicht überschritten
					if (fa.OberSchwellenwert == 0 || mfix_schwell <= fa.OberSchwellenwert)
					{
						//Wenn die Menge fixiert ist, muss sie aus Sicht des Folgeartikels nicht angepasst werden
						//Sicherstellen, dass die fix-Menge nur angenommen wird, wenn die Eigenleistungs-fix-Menge > 0 ist,
						//sonst entstehen u.U. fehlerhafte Mengen
						if (fa.MengeFixiert)
							mfix = fa.FolgeArtikel.BasisArtikel.VkEinheitZuPpsEinheit(mfix_schwell > 0 ? fa.Menge : 0);
						//Wenn die Menge nicht fixiert ist, muss der Wert umgerechnet werden
						else
							mfix = fa.FolgeArtikel.BasisArtikel.VkEinheitZuPpsEinheit(mfix_schwell * fa.Menge);
					}
				}

				//Variable Menge
				//Untere Schwelle ist 0 oder wurde erreicht
				if (fa.UnterSchwellenwert == 0 || mvar_schwell >= fa.UnterSchwellenwert)
				{
					//Obere Schwelle ist 0 oder wurde nicht überschritten
					if (fa.OberSchwellenwert == 0 || mvar_schwell <= fa.OberSchwellenwert)
					{
						//Wenn die Menge fixiert ist, muss sie aus Sicht des Folgeartikels nicht angepasst werden
						//Sicherstellen, dass die fix-Menge nur angenommen wird, wenn die Eigenleistungs-var-Menge > 0 ist,
						//sonst entstehen u.U. fehlerhafte Mengen
						if (fa.MengeFixiert)
							mvar = fa.FolgeArtikel.BasisArtikel.VkEinheitZuPpsEinheit(mvar_schwell > 0 ? fa.Menge : 0);
						//Wenn die Menge nicht fixiert ist, muss der Wert umgerechnet werden
						else
							mvar = fa.FolgeArtikel.BasisArtikel.VkEinheitZuPpsEinheit(mvar_schwell * fa.Menge);
					}
				}

				//Übernahme
				elbm.MengeFix = new WertEinheit(mfix, fav.BasisArtikel.PPSEinheit);
				// Both quantities are expressed in the follow-up article's PPS unit, not the unit
				// of the source position.
				elbm.MengeVar = new WertEinheit(mvar, fav.BasisArtikel.PPSEinheit);

				//EKP
				elbm.EKP = fa.Einzelpreis;
				elbm.MaterialBaugruppenBezug = zuo.MaterialBaugruppenBezug;
				elbm.IsOptional = zuo.IsOptional;

				// Setting through the property clears the cached article of the new object.
				elbm.VariantenID = fav.VariantenID;
				//Artikelvariante in Eigenleistung-Material übernehmen
				elbm.IsDirektArtikel = false;
				// fav is fa.FolgeArtikel, so the null check and the copied value refer to the same
				// default variant. A missing lead time becomes 0 in the standard time unit.
				elbm.Lieferzeit = fa.FolgeArtikel.BasisArtikel.DefaultVariante.VorlaufBestellung != null ?
					new WertEinheit(fav.BasisArtikel.DefaultVariante.VorlaufBestellung) :
					new WertEinheit(0.0m, EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Zeit));

				//Lieferant
				elbm.Lieferant = fav.BasisArtikel.Lieferant;

				//Kundenbeistellung
				elbm.IsKundenbeistellung = fa.KBS;

				//Nummer des Lagerplatzes, dem der neue alternative Artikel zugeordnet ist.
				elbm.LagerplatzID = elbm.IsKundenbeistellung ? 0 : (fav.TempDefaultLager.ID);

				return elbm;
			}
		#endregion
		
		#region Prüfungsmethoden
			/// <summary>
			/// Prüft den Lieferanten auf "Gültigkeit", falls die ID größer 2 ist, dann ist der Lieferant gültig.
			/// </summary>
			/// <param name="lieferant">Lieferant, der geprüft werden soll.</param>
			/// <returns>True = ID des Lieferanten ist größer 2, ansonsten False</returns>
			public static bool ValidLieferant(Lieferant lieferant)
			{
				// Only IDs above 2 count as valid, so null and IDs 0 to 2 return false.
				return lieferant != null && lieferant.ID > 2;
			}
		 	/// <summary>
			/// Prüft den Artikel auf "Gültigkeit", falls die ID größer 2 ist, dann ist der Artikel gültig.
			/// </summary>
			/// <param name="artikel">Artikel, der geprüft werden soll.</param>
			/// <returns>True = ID des Artikels ist größer 2, ansonsten False</returns>
			public static bool ValidArtikel(Variante artikel)
			{
				// Same rule as for suppliers: null and IDs up to 2, including the direct-article
				// variant 1, are not valid articles.
				return artikel != null && artikel.ID > 2;
			}
		#endregion
	}
}
