using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using DatabaseLibrary;
using PPS.Enumerations;
using PPS.Ressourcen;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Pool;
using PPS.Ressourcen.Werkzeug;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Geschäftspartner;

namespace PPS.Planung.Arbeitsgänge
{
	/// <summary>Clase que representa la entidad eigenleistung</summary>
	[Serializable]
	public class Eigenleistung : ISerializable
	{
		#region Klassenbeschreibung

		#region Tabellen-Felder

		/// <summary>Name der Tabelle "eigenleistung"</summary>
		public const string TABLENAME = "eigenleistung";

		#region Eigenleistung

		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string EIGENLEISTUNGID = "EIGENLEISTUNGID";
		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string RUESTZEITWERT = "RRUESTZEITWERTID";
		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string DURCHLAUFZEITWERT = "DURCHLAUFZEITWERTID";
		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string WARTEZEITWERT = "WARTEZEITWERTID";
		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string TRANSPORTZEITWERT = "TRANSPORTZEITWERTID";
		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string AUSSCHUSSFAKTORWERT = "AUSSCHUSSFAKTORWERTID";
		/// <summary>Eigenschaft von Eigenleistung</summary>
		public const string AUSSCHUSSFIXWERT = "AUSSCHUSSFIXWERTID";

		#endregion

		#region EigenleisungRessourcenZuordnung

		/// <summary>Eigenschaft von EigenleisungRessourcenZuordnung</summary>
		public const string ZUORDNUNGID = "EigenLeistZUOID";
		/// <summary>Name der Tabelle "EigenLeistungRessZuO"</summary>
		public const string EigenleistZUOResTab = "EigenLeistungRessZuO";

		#endregion

		#endregion

		#endregion

		#region Felddeklaration

		private Arbeitsgang parent;
		private int eigenleistungID;
		private Zeitobjekt zeitobjekt;
		private AusschussObjekt ausschussObjekt;

		/// <summary>
		/// Liste der Ressourcen, die an dieser Eigenleistung referenziert sind.
		/// </summary>
		private List<EigenleistungRessourcen> ressourcen;

		/// <summary>
		/// Verbrauchsmaterialien, die für diese Eigenleistung benötigt werden.
		/// </summary>
		private List<EigenleistungMaterial> material;

		/// <summary>
		/// Baugruppen, die bei der Durchführung dieser Eigenleistung benötigt werden.
		/// </summary>
		private List<EigenleistungBaugruppe> baugruppen;

		private bool isNew;
		private bool isModified;

		#endregion

		#region Funktionen

		#region öffentliche Funktionen

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("rüstzeit", zeitobjekt.TS);
			info.AddValue("tsLohn", zeitobjekt.TWP);
			info.AddValue("tsMasch", zeitobjekt.TMP);
			info.AddValue("wartezeit", zeitobjekt.TQ);
			info.AddValue("transportzeit", zeitobjekt.TT);
			info.AddValue("ressourcen", ressourcen);
			info.AddValue("betriebsmittel", material);
			info.AddValue("baugruppen", baugruppen);
		}

		/// <summary>
		/// Gibt an, ob es sich um eine neue Zuordnung handelt, oder nicht
		/// </summary>
		public bool IsNew { get { return isNew; } }

		/// <summary>
		/// True, wenn die Eigenleistung geändert wurde. False, wenn nicht.
		/// </summary>
		public bool Modified { get { return isModified; } set { isModified = value; } }

		/// <summary>
		/// Liefert die ID der Eigenleistung
		/// </summary>
		public int EigenleistungID { get { return eigenleistungID; } }

		#region Get-/Set - Methoden

		/// <summary>
		/// Gibt die Zeitobjekt dieser Eigenleistung an oder setzt sie.
		/// </summary>
		public Zeitobjekt Zeitobjekt
		{
			set { zeitobjekt = value; }
			get { return zeitobjekt; }
		}

		/// <summary>
		/// Gibt die Ausschussobjekt dieser Eigenleistung an oder setzt sie.
		/// </summary>
		public AusschussObjekt AusschussObjekt
		{
			set { ausschussObjekt = value; }
			get { return ausschussObjekt; }
		}

        
        /// <summary>
        /// Liste der Ressourcen dieser Eigenleistung
        /// </summary>
        public List<EigenleistungRessourcen> Ressourcen
        {
            get
            {
                SetRessourcenZuordnung();
                return ressourcen;
            }
        }

		/// <summary>
		/// Liste der zugeordneten Eigenleistung Materialien dieser Eigenleistung
		/// </summary>
		public List<EigenleistungMaterial> Materialien
		{
			get
			{
				SetMaterialZuordnung();
				return material;
			}
		}
		/// <summary>
		/// Gibt die Eigenleistung Baugruppen Zuordnungen zurück
		/// </summary>
		public List<EigenleistungBaugruppe> Baugruppen
		{
			get
			{
				SetBaugruppenZuordnung();
				return baugruppen;
			}
		}

		/// <summary>
		/// Liefert die Parentinstanz von Eigenleistung
		/// </summary>
		public Arbeitsgang Parent { get { return parent; } }

		/// <summary>
		/// Durchlaufzeit aus Rüstzeit, Laufzeit, Transport- und Liegezeit
		/// </summary>
        public WertEinheit GesamtDurchlaufzeit
		{
		    get
		    {
                // This uses the machine run time TMP, not the labour time TWP. Any of the four
                // parts may be null after baseInit, so this sum relies on how the WertEinheit +
                // operator handles null.
                return Zeitobjekt.TS + Zeitobjekt.TMP + Zeitobjekt.TT + Zeitobjekt.TQ;
            }
		}

		#endregion

		#endregion

		#region Konstructor

		/// <summary>
		/// Eigenleistung Konstructor
		/// </summary>
		/// <param name="parent">Instanz derer dieser Arbeitsgang zugeordnet ist</param>
		/// <param name="neu">wenn true, wird eine neue Eigenleistung angelegt, sonst wird die 1. Eigenleistung genommen.
		/// Im Fehlerfall wird eine neue Eigenleistung angelegt</param>
		public Eigenleistung(Arbeitsgang parent, bool neu)
		{
			this.parent = parent;
			// baseInit must run before Load because Load writes into the Zeitobjekt and
			// AusschussObjekt instances it creates. baseInit reads Parent.Bearbeitungsmenge, so
			// parent must be set first.
			baseInit();
			Load();
			// Wenn es sich um eine neue Eigenleistung handelt, soll sie gleich angelegt werden.
			if (isNew) InsertNew();
		}

		/// <summary>
		/// Eigenleistung Konstructor
		/// </summary>
		/// <param name="parent">Instanz des Arbeitsgang, das dieser Eigenleistung zugeordnet ist</param>
		public Eigenleistung(Arbeitsgang parent)
		{
			// baseInit and Load both dereference Parent, so a null parent would fail later with a
			// less clear error.
			if (parent == null)
				throw new ApplicationException(Sprachtools.Translate("Es muss ein referenziertes Arbeitsgangsobjekt übergeben werden! Sonst kann keine Eigenleistung angelegt oder gefunden werden!"));
			this.parent = parent;
			baseInit();
			Load();
		}

        #endregion Konstructor

        #region DB-Handling

        /// <summary>
		/// Inserts a new Eigenleistung
		/// </summary>
		private void InsertNew()
		{
			// Only the arbeitsgangID is written; all time and scrap columns stay at their database
			// defaults until Save is called.
			eigenleistungID = DbConnection.Current.InsertValues_ID(
				TABLENAME,
				new Parameter("arbeitsgangID", parent.ID)
				);
		}

		/// <summary>
		/// This function changes a Eigenleistung object in database.
		/// </summary>
		public void Save()
		{
			try
			{
				ArrayList t  = new ArrayList
				{
					new WertParameter("fpruestzeit", Zeitobjekt.TS),
					new EinheitParameter("fpruestzeitWE", Zeitobjekt.TS),
					new WertParameter("fpdurchlaufzeit", Zeitobjekt.TWP),
					new EinheitParameter("fpdurchlaufzeitWE", Zeitobjekt.TWP),
					new WertParameter("fpDurchlaufzeitMasch", Zeitobjekt.TMP),
					new EinheitParameter("fpDurchlaufzeitMaschWE", Zeitobjekt.TMP),
					new WertParameter("fpLiegezeit", Zeitobjekt.TQ),
					new EinheitParameter("fpLiegezeitWE", Zeitobjekt.TQ),
					new WertParameter("fptransportzeit", Zeitobjekt.TT),
					new EinheitParameter("fptransportzeitWE", Zeitobjekt.TT),
					new Parameter("faktorLohnTS", Zeitobjekt.FaktorLohnTS),
					new Parameter("bTsMaschNetto", Zeitobjekt.NettoEnabledTMP ? 1 : 0),
					new Parameter("fpAusschussFaktor", AusschussObjekt.AusschussQuote),
					new Parameter("fpAusschuss", AusschussObjekt.AusschussFix.Wert),
					new Parameter("tsmaschNettoRatioWerktag", (int)decimal.Round(Zeitobjekt.NettoRatioWerktagTMP * 1000000)), // 6 ZS
					new Parameter("tsmaschNettoRatioSamstag", (int)decimal.Round(Zeitobjekt.NettoRatioSamstagTMP * 1000000)),
					new Parameter("tsmaschNettoRatioSonntag", (int)decimal.Round(Zeitobjekt.NettoRatioSonntagTMP * 1000000)),
					new Parameter("tsmaschNettoRatioFeiertag", (int)decimal.Round(Zeitobjekt.NettoRatioFeiertagTMP * 1000000)),
				};
				// The database layer takes Parameter[], so the mixed
				// WertParameter/EinheitParameter list is copied into a plain array.
				Parameter[] param = new Parameter[t.Count];     //back to regular Parameter[]
				t.CopyTo(param);
				// Only the single UPDATE runs inside this transaction. On any failure the
				// transaction is rolled back and the error is rethrown as ApplicationException,
				// carrying only the message.
				DbConnection.Current.BeginTransaction_OBSOLETE();
				DbConnection.Current.UpdateValues(
					"eigenleistung",
					"EIGENLEISTUNGID = " + eigenleistungID,
					param);
				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				// Save is also called from GleicheGeänderteRessourcenAb inside that method's own
				// transaction, so this rollback and the commit above act while the outer
				// transaction is open.
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// This function sets a Eigenleistung as complete and ready
		/// </summary>
		public void SetReady()
		{
			isNew = false;
			isModified = false;
		}

		/// <summary>
		/// This function initialize a Zeitobjekt from database.
		/// </summary>
		private void Load()
		{
			try
			{
				string sql = "SELECT e.* FROM eigenleistung e LEFT JOIN arbeitsgang a "+
					"ON e.arbeitsgangID = a.ArbeitsgangID WHERE a.ARBEITSGANGID = " + Parent.ID;
				using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(
					sql
					))
				{
					// No row for this Arbeitsgang: reset to defaults and mark as new, so the
					// constructor taking "neu" inserts a fresh row. Only the first row is read if
					// several exist.
					if (!reader.Read())
					{
						baseInit();
						isNew = true;
						return;
					}
					// Any read failure here falls into the catch, which calls baseInit and
					// rethrows, so a half-loaded object never keeps partial time values.
					eigenleistungID = reader.GetInt32(EIGENLEISTUNGID);
					Zeitobjekt.TMP = WE.GetWertEinheit(reader, "fpDurchlaufzeitMasch");
					Zeitobjekt.TWP = WE.GetWertEinheit(reader, "fpDurchlaufzeit");
					Zeitobjekt.TS = WE.GetWertEinheit(reader, "fpRuestzeit");
					Zeitobjekt.TQ = WE.GetWertEinheit(reader, "fpLiegezeit");
					Zeitobjekt.TT = WE.GetWertEinheit(reader, "fpTransportzeit");
					Zeitobjekt.FaktorLohnTS = reader.GetInt32("faktorLohnTS");
					Zeitobjekt.NettoEnabledTMP = reader.GetInt16("bTsMaschNetto")==1;
					// Ratios are stored as integers scaled by 1,000,000 (six decimal places). A
					// stored 875000 becomes 0.875m.
					Zeitobjekt.NettoRatioWerktagTMP = reader.GetInt32("tsmaschNettoRatioWerktag") / 1000000m; // 6 ZS
					Zeitobjekt.NettoRatioSamstagTMP = reader.GetInt32("tsmaschNettoRatioSamstag") / 1000000m;
					Zeitobjekt.NettoRatioSonntagTMP = reader.GetInt32("tsmaschNettoRatioSonntag") / 1000000m;
					Zeitobjekt.NettoRatioFeiertagTMP = reader.GetInt32("tsmaschNettoRatioFeiertag") / 1000000m;
					// The fixed scrap amount has no unit column of its own; it always takes the
					// current unit of the parent's Bearbeitungsmenge.
					ausschussObjekt.AusschussFix = new WertEinheit(reader.GetDecimal("fpAusschuss"), Parent.Bearbeitungsmenge.AktEinheit);
					ausschussObjekt.AusschussQuote = reader.GetDecimal("fpAusschussfaktor");
					isNew = false;
					// isNew is cleared before the lazy loaders run; they read with
					// eigenleistungID, which must already be set from the row above.
					SetRessourcenZuordnung();
					SetMaterialZuordnung();
					SetBaugruppenZuordnung();
				}
				isModified = false;
			}
			catch (Exception ex)
			{
				baseInit();
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Initialize some mandatory elements of a Eigenleistung object
		/// </summary>
		private void baseInit()
		{
			eigenleistungID = 0;
			Zeitobjekt = new Zeitobjekt();
			Zeitobjekt.TMP = null;
			Zeitobjekt.TWP = null;
			Zeitobjekt.TS = null;
			Zeitobjekt.TQ = null;
			Zeitobjekt.TT = null;
			Zeitobjekt.FaktorLohnTS = 100;
			AusschussObjekt = new AusschussObjekt();
			AusschussObjekt.AusschussFix = new WertEinheit(decimal.Zero, Parent.Bearbeitungsmenge.AktEinheit);
			AusschussObjekt.AusschussQuote = decimal.Zero;
			isNew = false;
			isModified = false;
		}

		/// <summary>
		/// Copies all properties and references from this Eigenleistung to another new created Eigenleistung object
		/// </summary>
		/// <param name="parent">The parent where the copy should be referenced</param>
		/// <returns>The copied Eigenleistungs object</returns>
		public Eigenleistung Copy(Arbeitsgang parent)
		{
			return Copy(parent, true);
		}

		/// <summary>
		/// Copies all properties and references from this Eigenleistung to another new created Eigenleistung object
		/// optional with all references to Ressources, Materials and Assemblies
		/// </summary>
		/// <param name="parent">The parent where the copy should be referenced</param>
		/// <param name="copyRessMatBm">If true, then also copies all referenced objects</param>
		/// <returns>The copied Eigenleistungs object</returns>
		public Eigenleistung Copy(Arbeitsgang parent, bool copyRessMatBm)
		{
			// The constructor loads or creates the row for the target parent, so if that
			// Arbeitsgang already owns an Eigenleistung, the copy reuses that row and its ID.
			Eigenleistung copiedEigl = new Eigenleistung(parent, true);
			copiedEigl.zeitobjekt.FaktorLohnTS = zeitobjekt.FaktorLohnTS;
			if (zeitobjekt.TS != null) copiedEigl.zeitobjekt.TS = new WertEinheit(zeitobjekt.TS);
			if (zeitobjekt.TWP != null) copiedEigl.zeitobjekt.TWP = new WertEinheit(zeitobjekt.TWP);
			if (zeitobjekt.TMP != null) copiedEigl.zeitobjekt.TMP = new WertEinheit(zeitobjekt.TMP);
			if (zeitobjekt.TQ != null) copiedEigl.zeitobjekt.TQ = new WertEinheit(zeitobjekt.TQ);
			if (zeitobjekt.TT != null) copiedEigl.zeitobjekt.TT = new WertEinheit(zeitobjekt.TT);
			if (AusschussObjekt.AusschussFix != null) copiedEigl.AusschussObjekt.AusschussFix = new WertEinheit(AusschussObjekt.AusschussFix);
			copiedEigl.zeitobjekt.NettoEnabledTMP = zeitobjekt.NettoEnabledTMP;
			copiedEigl.zeitobjekt.NettoRatioWerktagTMP = zeitobjekt.NettoRatioWerktagTMP;
			copiedEigl.zeitobjekt.NettoRatioSamstagTMP = zeitobjekt.NettoRatioSamstagTMP;
			copiedEigl.zeitobjekt.NettoRatioSonntagTMP = zeitobjekt.NettoRatioSonntagTMP;
			copiedEigl.zeitobjekt.NettoRatioFeiertagTMP = zeitobjekt.NettoRatioFeiertagTMP;
			copiedEigl.AusschussObjekt.AusschussQuote = AusschussObjekt.AusschussQuote;
			// Reading through the properties forces the lazy lists of the source to load before
			// they are copied.
			List<EigenleistungRessourcen> tempRessourcen = this.Ressourcen;
			List<EigenleistungMaterial> tempMat = Materialien;
			List<EigenleistungBaugruppe> tempBg = Baugruppen;

			// The copy's lists are replaced outright, so any assignments the constructor loaded
			// for an existing row are dropped from memory, though not from the database.
			copiedEigl.ressourcen = new List<EigenleistungRessourcen>();
			copiedEigl.material = new List<EigenleistungMaterial>();
			copiedEigl.baugruppen = new List<EigenleistungBaugruppe>();
			if (copyRessMatBm)
			{
				foreach (EigenleistungRessourcen er in tempRessourcen)
				{
					// Each child copy is bound to the new EigenleistungID, which InsertNew set
					// when no row existed yet.
					copiedEigl.ressourcen.Add(er.Copy(er, copiedEigl.EigenleistungID));
				}
				foreach (EigenleistungMaterial em in tempMat)
				{
					copiedEigl.material.Add(em.Copy(em, copiedEigl.EigenleistungID));
				}
				foreach (EigenleistungBaugruppe ebg in tempBg)
				{
					copiedEigl.baugruppen.Add(ebg.Copy(ebg, copiedEigl.EigenleistungID));
				}
			}
			// Modified is set true, so the next access to a list property reloads it from the
			// database and discards these in-memory copies unless they were saved.
			copiedEigl.Modified = true;
			return copiedEigl;
		}

		/// <summary>
		/// This function reject the current Eigenleistung, deletes all from database
		/// </summary>
		public void Reject()
		{
			try
			{
				// Child assignment rows are deleted before the eigenleistung row they reference.
				DbConnection.Current.BeginTransaction_OBSOLETE();

				DbConnection.Current.nonquery("Delete from eigenleistungRessZUO where EigenleistungID = " + eigenleistungID);
				DbConnection.Current.nonquery("Delete from EigenleistungBmZuO where EigenleistungID = " + eigenleistungID);
				DbConnection.Current.nonquery("Delete from EigenleistungbgZuO where EigenleistungID = " + eigenleistungID);
				DbConnection.Current.nonquery("Delete from eigenleistung where EigenleistungID =" + eigenleistungID);

				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (ApplicationException)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Die Eigenleistung konnte nicht gelöscht werden!"));
			}
		}

		#endregion

		#region Eigenleistung Ressourcen

		/// <summary>
		/// Methode zum Zugriff auf die Ressourcenliste der Arbeitsgänge, die die Datenbank 
		/// nur auf Anfrage nachläd.
		/// </summary>
		private void SetRessourcenZuordnung()
		{
			// Lists are cached. Setting Modified forces a reload from the database on the next
			// access, which discards any unsaved in-memory additions.
			if (ressourcen != null && !Modified) return;	// schon geladen...
			ressourcen = new List<EigenleistungRessourcen>();
			List<EigenleistungRessourcen> resL = EigenleistungRessourcen.LadeNachArbeitsgang(parent, eigenleistungID);
			foreach (EigenleistungRessourcen er in resL)
			{
				AddEigenleistungRessource(er);
			}
		}

		/// <summary>
		/// Returns false for a null resource or for elr.Ressource being null, and true when
		/// removing. When adding, it throws ArbeitsgangRessourceExistException if the same header
		/// ID is already assigned, either directly or through a member of an Arbeitskraftgruppe on
		/// either side. Pools are checked only by their own ID. This method reads the ressourcen
		/// field directly and fails if the list was never loaded.
		/// </summary>
		public bool ValidateRessourcen(EigenleistungRessourcen elr, bool hinzufügen)
		{
			if (hinzufügen)
			{
				if (elr != null && elr.Ressource != null)
				{
					foreach (EigenleistungRessourcen existerend in this.ressourcen)
					{
						// Identische Ressource??
						if (existerend.Ressource.RessourcenHeaderID == elr.Ressource.RessourcenHeaderID)
						{
							throw new ArbeitsgangRessourceExistException("Die Ressource " + elr.Ressource.Bezeichnung + " existiert bereits in diesem Arbeitsgang.");
						}
						// A pool matches only by its own header ID, which was already checked
						// above; its contents are not compared.
						if (elr.Ressource is PoolBase)
						{
							continue;
						}
						else if (elr.Ressource is ArbeitskraftGruppe)
						{
							if (existerend.Ressource is ArbeitskraftGruppe)
							{
								ArbeitskraftGruppe alteAKG = existerend.Ressource as ArbeitskraftGruppe;
								ArbeitskraftGruppe neueAKG = elr.Ressource as ArbeitskraftGruppe;
								// Two groups conflict if they share any member, compared by
								// RessourcenHeaderID.
								foreach (Ressource r in alteAKG.ReferenziertePositionen)
								{
									foreach (Ressource n in neueAKG.ReferenziertePositionen)
									{
										if (n.RessourcenHeaderID == r.RessourcenHeaderID)
										{
											throw new ArbeitsgangRessourceExistException("\tDie Ressource " + n.Bezeichnung +
												" existiert bereits in diesem Arbeitsgang (in Arbeitskraftgruppe: " + alteAKG.Bezeichnung + ")");
										}
									}
								}
								continue;
							}
							else if (existerend.Ressource is Arbeitskraft ||
								existerend.Ressource is Maschine ||
								existerend.Ressource is PPS.Ressourcen.Werkzeug.Werkzeug)
							{
								ArbeitskraftGruppe gr = elr.Ressource as ArbeitskraftGruppe;
								foreach (Ressource r in gr.ReferenziertePositionen)
								{
									if (existerend.Ressource.RessourcenHeaderID == r.RessourcenHeaderID)
									{
										throw new ArbeitsgangRessourceExistException("Die Ressource " + r.Bezeichnung + " existiert bereits in diesem Arbeitsgang");
									}
								}
								continue;
							}
						}
						else if (elr.Ressource is Arbeitskraft ||
							elr.Ressource is Maschine ||
							elr.Ressource is PPS.Ressourcen.Werkzeug.Werkzeug)
						{
							if (existerend.Ressource is ArbeitskraftGruppe)
							{
								ArbeitskraftGruppe gr = existerend.Ressource as ArbeitskraftGruppe;
								foreach (Ressource r in gr.ReferenziertePositionen)
								{
									if (r.RessourcenHeaderID == elr.Ressource.RessourcenHeaderID)
									{
										throw new ArbeitsgangRessourceExistException("Die Ressource " + elr.Ressource.Bezeichnung +
											" existiert bereits in diesem Arbeitsgang (in Arbeitskraftgruppe: " + gr.Bezeichnung + ")");
									}
								}
							}
							continue;
						}
					}
					return true;
				}
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Diese Funktion fügt eine zu einem Eigenleistung zugeordnete Ressourcen an die Ressourcenliste des Eigenleistungs an.
		/// </summary>
		/// <param name="elr">Eigenleistung-Ressourcenobjekt, die angefügt werden sollen</param>
		public void AddEigenleistungRessource(EigenleistungRessourcen elr)
		{
			if (elr != null && ressourcen != null)
			{
				try
				{
					// No duplicate check happens here; callers must use ValidateRessourcen first.
					ressourcen.Add(elr);
				}
				catch (ArbeitsgangRessourceExistException ex)
				{
					throw new ApplicationException(ex.Message);
				}
				catch (ApplicationException ex)
				{
					throw new ApplicationException(ex.Message);
				}
			}
		}

		/// <summary>
		/// Diese Funktion löscht einen Eigenleistung-Ressourcen Eintrag aus der Datenbank und aus der referenzierten Liste
		/// </summary>
		/// <param name="elr">Eigenleistung-Ressourcenobjekt, die gelöscht werden sollen</param>
		public void RemoveEigenleistungRessource(EigenleistungRessourcen elr)
		{
			if (elr != null && ressourcen != null)
			{
				// The database row is deleted before the list entry is removed, so a failing
				// Delete leaves the list unchanged.
				elr.Delete();
				ressourcen.Remove(elr);
			}
		}

		/// <summary>
		/// Updates all resources according to the AbgleichressourcenIDs array.
		/// Calls SetRessourcenZuordnung before.
		/// </summary>
		/// <param name="AbgleichressourcenIDs">An array of IDs which are the new list of resources.</param>
		public void GleicheGeänderteRessourcenAb(List<int> AbgleichressourcenIDs)
		{
			// The removals, the new resource rows and the final Save all share this one
			// transaction.
			DbConnection.Current.BeginTransaction_OBSOLETE();
			try
			{
				bool modified = false;

				// Snapshots the list, because RemoveEigenleistungRessource changes the live list
				// while this loop runs.
				ArrayList arr = new ArrayList(10);
				foreach (EigenleistungRessourcen o in this.Ressourcen)
				{
					arr.Add(o);
				}
				foreach (EigenleistungRessourcen er in arr)
				{
					// Resources whose header ID is not in the target list are removed, both from
					// the database and from the list.
					if (!AbgleichressourcenIDs.Contains(er.Ressource.RessourcenHeaderID))
					{
						RemoveEigenleistungRessource(er);
						modified = true;
					}
				}
				// now dann alle neu hinzufügen
				arr.Clear();
				foreach (EigenleistungRessourcen o in this.Ressourcen)
				{
					arr.Add(o);
				}
				// A duplicate ID in AbgleichressourcenIDs is added twice, because arr is not
				// refreshed inside this loop.
				foreach (int id in AbgleichressourcenIDs)
				{
					bool mazExisting = false;
					foreach (EigenleistungRessourcen o in arr)
					{
						if (id == o.Ressource.RessourcenHeaderID)
						{
							mazExisting = true;
							break;
						}
					}
					if (!mazExisting)
					{
						EigenleistungRessourcen newElr = new EigenleistungRessourcen(parent, eigenleistungID);
						Ressource newRess = RessourcenFactory.CreateRessource(id);
						newElr.Ressource = newRess;
						newElr.UpdateKosten();
						// The new assignment is saved before it is added to the list, so it
						// already exists in the database within the open transaction.
						newElr.Save();
						AddEigenleistungRessource(newElr);
						modified = true;
					}
				}
				if (modified) Save();
				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Abgleich der Eigenleistungsressourcen:\r\n\r\n{0}", ex.Message));
			}
		}

		#endregion

		#region Eigenleistung Material

		/// <summary>
		///  Methode zum Zugriff auf die Material- Eigenleistung - Zuordnung
		/// </summary>
		private void SetMaterialZuordnung()
		{
			if (material != null && !Modified) return; // schon geladen
			material = new List<EigenleistungMaterial>();
			// The supplier cache flag is switched on while rows are read, then restored in finally
			// to its previous value even if reading fails.
			bool lief = Lieferant.CacheDataFromDB_Lieferanten;
			Lieferant.CacheDataFromDB_Lieferanten = true;
			try
			{
				using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT * FROM EigenLeistungBmZuO WHERE EIGENLEISTUNGID="
					+ eigenleistungID))
				{
					while (reader.Read())
					{
						EigenleistungMaterial em = new EigenleistungMaterial();
						em.ZuordnungsID = reader.GetInt32("BetriebsmittelZuOID");
						em.EigenleistungID = reader.GetInt32("EigenleistungID");
						em.MengeFix = WE.GetWertEinheit(reader, "fpMengeFix");
						em.MengeVar = WE.GetWertEinheit(reader, "fpMengeVar");
						em.VariantenID = reader.GetInt32("VariantenID");
						// This overwrites the EigenleistungID read from the row just above with
						// this object's ID; the two are equal because the query filters by it.
						em.EigenleistungID = eigenleistungID;
						em.Bemerkung = reader.GetString("aBemerkung");
						em.IsOptional = reader.GetBoolean("bIsOptional");
						em.MaterialBaugruppenBezug = MatBgBezug.GetByID(reader.GetInt32("eBezug"));
						em.DirektArtikelBezeichnung = reader.GetString("aArtikelBezeichnung");
						// A null or zero LieferantID means no supplier.
						em.Lieferant = reader.GetNullsafeInt("LieferantID", 0) != 0 ? Lieferant.GetLieferant(reader.GetNullsafeInt("LieferantID", 0)) : null;
						em.Lieferzeit = WE.GetWertEinheit(reader, "fpLieferzeit");
						em.IsDirektArtikel = reader.GetBoolean("bDirektArtikel");
						em.LagerplatzID = reader.GetNullsafeInt("lagerplatzid", 0);
						// A null purchase price reads as 0.
						if (!reader.IsDBNull("fpEKP"))
						{
							em.EKP = reader.GetDecimal("fpEKP");
						}
						else
						{
							em.EKP = 0;
						}
						em.IsKundenbeistellung = reader.GetInt16("bKundenbeistellung") == 1;
						em.MaterialFaktor = reader.GetDecimal("fpMaterialfaktor");
						AddEigenleistungMaterial(em);
					}
				}
			}
			catch (ApplicationException)
			{
				throw;
			}
			finally
			{
				Lieferant.CacheDataFromDB_Lieferanten = lief;
			}
		}

		/// <summary>
		/// Diese Funktion fügt eine zu einem Eigenleistung zugeordnete Betriebsmittel Eigenleistung - Zuordnung an die Materialliste des Eigenleistungs an.
		/// </summary>
		/// <param name="ebm">Eigenleistung-Material-Zuordnungsobjekt, die angefügt werden sollen</param>
		public void AddEigenleistungMaterial(EigenleistungMaterial ebm)
		{
			if (ebm != null && material != null)
			{
				try
				{
					material.Add(ebm);
				}
				catch (ApplicationException ex)
				{
					throw new ApplicationException(ex.Message);
				}
			}
		}

		/// <summary>
		/// Diese Funktion entfernt ein Eigenleistung-Material-Zuordnungsobjekt aus der referenzierten Liste
		/// </summary>
		/// <param name="ebm">Eigenleistung-Material-Zuordnungsobjekt, die entfernt werden sollen</param>
		public void RemoveEigenleistungMaterial(EigenleistungMaterial ebm)
		{
			if (ebm != null && material != null) material.Remove(ebm);
		}

		/// <summary>
		/// Diese Funktion überprüft, ob für ein Variant eine Eigenleistung-Material -Zuordnung bereits vorhanden ist
		/// </summary>
		/// <param name="variantenID">Variatenobjekt, die überprüft werden sollen</param>
		/// <returns>gibt true oder false</returns>
		public bool ExistMaterialZuordnug(int variantenID)
		{
			// This reads the field without loading it first and throws if the material list was
			// never loaded.
			foreach (EigenleistungMaterial em in material)
			{
				if (em.VariantenID == variantenID)
					return true;
			}
			return false;
		}

		#endregion

		#region Eigenleistung Baugruppen

		/// <summary>
		///  Methode zum Zugriff auf die Eigenleistung Baugruppen - Zuordnung
		/// </summary>
		private void SetBaugruppenZuordnung()
		{
			if (baugruppen != null && !Modified) return; // schon geladen
			baugruppen = new List<EigenleistungBaugruppe>();
			try
			{
				using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(
					"SELECT baugruppenzuoid FROM EigenLeistungBgZuO WHERE eigenleistungID = "
					+ eigenleistungID))
				{
					while (reader.Read())
					{
						// Only the ID is read here; EigenleistungBaugruppe is built from the
						// baugruppenzuoid alone.
						EigenleistungBaugruppe ebg = new EigenleistungBaugruppe(reader.GetInt32("baugruppenzuoid"));
						AddEigenleistungBaugruppe(ebg);
					}
				}
			}
			catch (ApplicationException)
			{
				throw;
			}
		}

		/// <summary>
		/// Diese Funktion fügt eine zu einem Eigenleistung zugeordnete Baugruppenmaterial Eigenleistung - Zuordnung an die Baugruppenliste des Eigenleistungs an.
		/// </summary>
		/// <param name="ebg">Eigenleistung-Baugruppen-Zuordnungsobjekt, die angefügt werden sollen</param>
		public void AddEigenleistungBaugruppe(EigenleistungBaugruppe ebg)
		{
			if (ebg != null && baugruppen != null)
				baugruppen.Add(ebg);
		}

		/// <summary>
		/// Diese Funktion entfernt ein Eigenleistung-Baugruppen-Zuordnungsobjekt aus der referenzierten Liste
		/// </summary>
		/// <param name="ebg">Eigenleistung-Baugruppen-Zuordnungsobjekt, die entfernt werden sollen</param>
		public void RemoveEigenleistungBaugruppe(EigenleistungBaugruppe ebg)
		{
			if (ebg != null && baugruppen != null)
				baugruppen.Remove(ebg);
		}

		/// <summary>
		/// Diese Funktion überprüft, ob für ein Technologi eine Baugruppen-Eigenleistung -Zuordnung bereits vorhanden ist
		/// </summary>
		/// <param name="technologieID">Technologiobjekt, die überprüft werden sollen</param>
		/// <returns>gibt true oder false</returns>
		public bool ExistBaugruppenZuordnug(int technologieID)
		{
			// This reads the field without loading it first, and it assumes each Baugruppe and its
			// Technologie are set.
			foreach (EigenleistungBaugruppe ebg in baugruppen)
			{
				if (ebg.Baugruppe.Technologie.ID == technologieID)
					return true;
			}
			return false;
		}
		#endregion

		#endregion
	}

	/// <summary>
	/// Thrown by ValidateRessourcen when a resource would be assigned to the Arbeitsgang twice;
	/// ExceptionText holds the same text as Message.
	/// </summary>
	public class ArbeitsgangRessourceExistException: Exception
	{
		private string exText = "";
		public string ExceptionText
		{
			set { exText = value; }
			get	{ return exText; }
		}
		public ArbeitsgangRessourceExistException(string exText) : base(exText)
		{
			this.ExceptionText = exText;
		}
	}
}
