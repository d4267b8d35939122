/*
 * Represents one position of a Technologie as an object bound to a ZephirDataRow, and writes
 * itself into that row's object column so the row leads back to this instance. Most properties
 * read and write row columns directly. The Arbeitsgang, the Fremdleistung assignment and the
 * Bedingung, material and Baugruppen collections are loaded on first access and then kept in
 * fields. Copy creates a new position inside a transaction, writes it so its ID can key dependent
 * records, then copies the Arbeitsgang, Fremdleistung data, text, sub-collections and conditions,
 * and records old-to-new ID pairs on the target collection. MaterialAusAbgeschlossenenFAlöschen
 * checks upward through embedding technologies that an article is used only in copies with
 * finished or no orders, and only then rewrites the affected material assignments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using DatabaseLibrary;

using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Benutzerverwaltung;

using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;




using WindowsControlLibrary.Globalization;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
namespace PPS.Planung.Technologien.PositionenUndCollections{
	/// <summary>
	/// Summary description for TechnologiePosition.
	/// </summary>
	public class TechnologiePosition : IDatenbankZeile, ITechnologiePosition, ICustomizedRecord {
		/// <summary>
		/// isnew and ismodified are set to true by the new-row constructor and to false by the
		/// row-wrapping constructor; SaveText uses isnew to choose between insert and update.
		/// </summary>
		private bool isnew = false;
		private bool ismodified = false;
		private Arbeitsgänge.Arbeitsgang aktArbeitsgang;
		private string posString;
		/// <summary>
		/// Backing row for every column property; the new-row constructor creates it in the
		/// collection's table, the other constructor receives it.
		/// </summary>
		private ZephirDataRow zdr = null;
		private BedingungCollection bedingungCollection = null;
		private TechPosBaugruppenCollection bauGruppenCollection = null;
		private TechPosMaterialCollection materialCollection = null;
		private WindowsControlLibrary.Benutzerverwaltung.User user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		private DbConnection dbConn = DbConnection.Current;
		/// <summary>
		/// Cached Fremdleistung assignment and its ID; an ID of 0 means none is known yet, so
		/// FLTechPos looks it up again.
		/// </summary>
		private FremdleistungTechPos flTechPos = null;
		private int flTechPosID = 0;
		private Technologie tech;

		public Technologie Technologie
		{
			get { return tech; }
		}

		public int Überführungsflag
		{
			get { return zdr.GetInt32("xUeberfuehrungsflag"); }
			set { zdr["xUeberfuehrungsflag"] = value; }
		}

		/// <summary>
		/// Twenty public change flags that ResetIsModAttribs clears together; nothing in this class
		/// sets them to true.
		/// </summary>
		public bool IsModMengeFix;
		public bool IsModMengeVar;
		public bool IsModPositionsNummer;
		public bool IsModIsOptional;
		public bool IsModBeschreibungRTF;
		public bool IsModBenötigteMenge;
		public bool IsModCanEigenleistung;
		public bool IsModCanFremdleistung;
		public bool IsModKalkulationssperre;
		public bool IsModFremdleistung;
		public bool IsModArbeitsgang;
		public bool IsModBearbeitungsmenge;
		public bool IsModZeitobjekt;
		public bool IsModAusschuss;
		public bool IsModFixeKosten;
		public bool IsModRessourcen;
		public bool IsModMaterialzuordnung;
		public bool IsModBaugruppen;
		public bool IsModFremdleistungsartikel;
		public bool IsModFertigungskonzept;
		public void ResetIsModAttribs()
		{
			this.IsModMengeFix = false;
			this.IsModMengeVar = false;
			this.IsModPositionsNummer = false;
			this.IsModIsOptional = false;
			this.IsModBeschreibungRTF = false;
			this.IsModBenötigteMenge = false;
			this.IsModCanEigenleistung = false;
			this.IsModCanFremdleistung = false;
			this.IsModKalkulationssperre = false;
			this.IsModFremdleistung = false;
			this.IsModArbeitsgang = false;
			this.IsModBearbeitungsmenge = false;
			this.IsModZeitobjekt = false;
			this.IsModAusschuss = false;
			this.IsModFixeKosten = false;
			this.IsModRessourcen = false;
			this.IsModMaterialzuordnung = false;
			this.IsModBaugruppen = false;
			this.IsModFremdleistungsartikel = false;
			this.IsModFertigungskonzept  = false;
		}

		// Daten
		public FremdleistungTechPos FLTechPos
		{
			// Returns null whenever the position is not fremdfertigbar, even if a cached object
			// exists; otherwise it uses the cached object, then the known ID, then a database
			// lookup by PosID.
			get{
				if(!this.CanFremdleistung)
					return null;

				if(flTechPos != null)
					return flTechPos;
				
				if(this.flTechPosID != 0)
					return flTechPos = new FremdleistungTechPos(this.tech, this.flTechPosID);
				else
				{
					string query = "";
					query += "SELECT zuordnungID ";
					query += "FROM fremdleistungTechPosZuo ";
					query += "WHERE techPosID = " + this.PosID;
					flTechPosID = Convert.ToInt32(DbConnection.Current.gettext(query));

					// When the lookup yields 0, flTechPosID stays 0 and flTechPos stays null, so
					// every later read runs the query again.
					if(flTechPosID != 0)
						return flTechPos = new FremdleistungTechPos(this.tech, this.flTechPosID);
					else
						return flTechPos = null;
				}
			}
			set
			{
				// The setter keeps flTechPosID in step with the object: a null value resets the ID
				// to 0, so the getter queries the database again next time.
				if(!this.CanFremdleistung)
					throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Einer nicht fremdfertigbaren Technologieposition kann kein Fremdleistungszuordnung zugewiesen werden!"));

				flTechPos = value;
				
				if(flTechPos != null)
					flTechPosID = value.ID;
				else
					flTechPosID = 0;
			}
		}

		/// <summary>
		/// Unlike FLTechPos, this neither checks CanFremdleistung nor caches what it loads: each
		/// call without a cached object builds a fresh FremdleistungTechPos.
		/// </summary>
		public FremdleistungTechPos GetFLTechPosAusDB()
		{
			if(this.flTechPos != null)
				return flTechPos;

			int tempFLTechPosID = Convert.ToInt32(DbConnection.Current.gettext("SELECT zuordnungID FROM fremdleistungTechPosZuo WHERE techPosID = " + this.PosID));
			if(tempFLTechPosID != 0)
				return new FremdleistungTechPos(this.tech, tempFLTechPosID);
			else
				return null;
		}

		public int TextID
		{
			get{
				// A NULL TextID column reads as 0.
				return Row.GetNullsafeInt("TextID");
			}
		}

		public bool IsNew
		{
			get { return isnew; }
			set { isnew = value; }
		}
		
		public bool IsModified
		{
			get{return ismodified;}
			set{ismodified = value;}
		}
		
		public Arbeitsgänge.Arbeitsgang Arbeitsgang
		{
			// A loaded Arbeitsgang is cached, but a null result is not, so with KomponentID 0 or a
			// failed load every read tries again; any exception from the lookup is swallowed and
			// yields null.
			get
			{
				try
				{
					if(aktArbeitsgang != null)
						return aktArbeitsgang;
					if(KomponentID != 0)
						return aktArbeitsgang = Arbeitsgänge.Arbeitsgang.GetArbeitsgangCached(this.KomponentID);
				}
				catch(Exception)
				{
					return null;
				}
				return null;
			}
			set
			{
				// Assigning here does not update KomponentID; Copy sets both one after the other.
				aktArbeitsgang = value;
			}
		}

		public int PositionsNummer
		{
			get { return zdr.GetInt32("Posnummer"); }
			// With no row bound the setter does nothing, while the getter reads zdr directly.
			set
			{
				if(zdr != null)
					zdr["Posnummer"] = value;
			}
		}

		public bool IsOptional
		{
			// Only OptionalAndNonSelected counts as optional; OptionalAndSelected and
			// OptionalAndNonSelectedVariante both return false.
			get{ return this.OptionalSelected == OptionalSelected.OptionalAndNonSelected; }
		}

		public string PositionsString
		{
			get
			{
				// The string is built from PositionsNummer on first read only, so a later change
				// of PositionsNummer does not show here until the setter is called.
				if(posString == null)
					posString = PositionsNummer.ToString();
				return posString;
			}
			set
			{
				posString = value;
			}
		}

		public WertEinheit BenötigteMenge
		{
			// The number comes from the row and the unit from the Arbeitsgang's Bearbeitungsmenge;
			// without an Arbeitsgang the whole value is null.
			get
			{
				if(this.BearbeitungsMenge != null)
					return new WertEinheit(zdr.GetDecimal("fpBenoetigteMenge"), this.BearbeitungsMenge.AktEinheit);
				else
					return null;
			}
			set
			{
				// Only Wert is stored and the unit of value is dropped; null stores 0, and
				// negatives are rejected before anything is written.
				if(value != null && value.Wert < 0)
					throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es sind keine negativen Mengen zulässig."));

				if(value == null)
					zdr["fpBenoetigteMenge"] = 0m;
				else
					zdr["fpBenoetigteMenge"] = value.Wert;
			}
		}

		public WertEinheit BearbeitungsMenge
		{
			get
			{
				if(this.Arbeitsgang != null)
					return Arbeitsgang.Bearbeitungsmenge;
				else
					return null;
			}
		}

		public decimal MengeVar
		{
			get{ return Row.GetDecimal("fpMengeVar");}
			set
			{
				// Negative quantities throw before the row is touched, so the stored value stays
				// unchanged.
				if(value < 0)
					throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es sind keine negativen Mengen zulässig."));
				Row["fpMengeVar"] = value;
			}
		}
		
		public decimal MengeFix
		{
			get { return Row.GetDecimal("fpMengeFix");}
			set
			{
				if(value < 0)
					throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es sind keine negativen Mengen zulässig."));
				Row["fpMengeFix"] = value;
				
			}
		}
		
		public string BeschreibungRTF
		{
			get { return Row.GetString("Bemerkung");}
			set
			{
				// The text setters write only when a row is bound.
				if(zdr != null)
					Row["Bemerkung"] = value;
			}
		}

		public string Langtext
		{
			get { return Row.GetString("aLangtext");}
			set
			{
				if(zdr != null)
					Row["aLangtext"] = value;
			}
		}

		public string Kurztext
		{
			get { return Row.GetString("aKurztext"); }
			set
			{
				if(zdr != null)
					Row["aKurztext"] = value;
			}
		}	

		
		
		public int PosID{
			get{return Row.GetInt32("PositionID");}
		}
		
		public int KomponentID
		{
			// A NULL KomponentID reads as 0, which Arbeitsgang treats as having no Arbeitsgang.
			get{ return Row.GetNullsafeInt("KomponentID");}
			set{ Row["KomponentID"] = value;}
		}

		public bool Kalkulationssperre
		{
			get{return Row.GetBoolean("bKalksperre");}
			set{Row["bKalkSperre"] = value;}
		}

		public bool CanEigenleistung
		{
			get{return Row.GetBoolean("bCanEigen");}
			set{Row["bCanEigen"] = value;}
		}

		public bool CanFremdleistung
		{
			get{return Row.GetBoolean("bCanFremd");}
			set{Row["bCanFremd"] = value;}
		}

		public OptionalSelected OptionalSelected
		{
			// The enum is stored in the row as a 16-bit integer and cast back on read.
			get {return (OptionalSelected) Row.GetInt16("eOptional"); }
			set {Row["eOptional"] = value; }
		}

		public ZephirDataRow Row{
			get{return zdr;}
			set{zdr = value;}
		}
		public BedingungCollection BedingungCollection
		{
			get {
				// The collection is created on first read, with this position as its owner, and
				// reused after that; the setter replaces it outright.
				if(bedingungCollection != null)
					return bedingungCollection;
				return bedingungCollection = new BedingungCollection(this);
			}

			set {
				bedingungCollection = value;
			}
		}

		public TechPosMaterialCollection MaterialCollection
		{
			get
			{
				if(materialCollection != null)
					return materialCollection;

				return materialCollection = new TechPosMaterialCollection(this);
			}
			set
			{
				this.materialCollection = value;
			}
		}

		public TechPosBaugruppenCollection BaugruppenCollection
		{
			get
			{
				if(bauGruppenCollection != null)
					return bauGruppenCollection;

				return bauGruppenCollection = new TechPosBaugruppenCollection(this);
			}
			set
			{
				bauGruppenCollection = value;
			}
		}

		public int ParentTechnologieID
		{
			get { return Row.GetInt32("TechnologieID"); }
			set { Row["TechnologieID"] = value; }
		}

		/// <summary>
		/// Creates a new, unsaved position: a fresh row is added to the collection's table, linked
		/// to this object and to the parent technology, and filled with defaults (no Eigen- or
		/// Fremdleistung, quantities 0, not optional, empty RTF description).
		/// </summary>
		public TechnologiePosition(TechnologiepositionCollection techPosColl
			                       , Technologie tech)
		{
			dbConn = DbConnection.Current;
			this.tech = tech;

			// The row must exist before any property setter below runs, since they all write into
			// zdr.
			zdr = techPosColl.Table.AddDataRow();
			zdr[zdr.ObjektIndex] = this;

			ParentTechnologieID = tech.ID;
			
			this.isnew = true;
			this.ismodified = true;

			CanEigenleistung = false;
			CanFremdleistung = false;
			Row["fpMengeFix"] = 0.0m;
			Row["fpMengeVar"] = 0.0m;
			Row["fpBenoetigteMenge"] = 0;
			OptionalSelected = OptionalSelected.NonOptional;
			Kalkulationssperre = false;
			PositionsNummer = 0;
			// An empty string is converted to RTF so the Bemerkung column holds valid RTF rather
			// than plain empty text.
			BeschreibungRTF = WindowsControlLibrary.Misc.RichTextConverter.ConvertTextToRtf(String.Empty, null);
			Überführungsflag = 0;
		}

		/// <summary>
		/// Wraps an already loaded row and links it back to this object; the position counts as
		/// unchanged and not new.
		/// </summary>
		public TechnologiePosition(ZephirDataRow row
			,Technologie tech
			)
		{
			this.Row = row;
			this.Row[this.Row.ObjektIndex] = this;
			this.tech = tech;

			this.isnew  = false;
			this.ismodified = false;
		}

		/// <summary>
		/// Konstruktor für Kopie
		/// </summary>
		/// <param name="copyPos"></param>
		public TechnologiePosition(TechnologiePosition copyPos, Technologie tech)
			: this(tech.Positioncollection, tech)
		{
			// Copies only quantities, Arbeitsgang, description, flags and conditions onto the
			// freshly created row; position number, optional state and Kalkulationssperre keep the
			// new-row defaults.
			this.tech           = tech;
			MengeFix            = copyPos.MengeFix;
			MengeVar            = copyPos.MengeVar;
			Arbeitsgang         = copyPos.Arbeitsgang;
			BeschreibungRTF     = copyPos.BeschreibungRTF;
			// If copyPos has no Arbeitsgang its BenötigteMenge is null, which stores 0 here.
			BenötigteMenge      = copyPos.BenötigteMenge;
			CanEigenleistung    = copyPos.CanEigenleistung;
			CanFremdleistung    = copyPos.CanFremdleistung;
			BedingungCollection	= copyPos.BedingungCollection;
		}
		
		/// <summary>
		/// Holds the old position ID and old condition ID; neueTechPosID starts at 0.
		/// </summary>
		public class BedingungIDZuordnung
		{
			public int alteTechPosID;
			public int neueTechPosID;
			public int altBedID;
			
			public BedingungIDZuordnung(int alteTechPosID, int altBedID)
			{
				this.alteTechPosID = alteTechPosID;
				this.altBedID = altBedID;
				this.neueTechPosID = 0;
			}
		}

		/// <summary>
		/// With fürAuftrag false the row is deleted through the data row; with true the record is
		/// deleted by SQL directly. Either way the linked Arbeitsgang is then deleted inside the
		/// same transaction.
		/// </summary>
		public void Delete(bool fürAuftrag)
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Taken before the delete so the later Arbeitsgang removal does not have to read
				// from the removed row.
				int kompID = this.KomponentID;      // kompID merken
				if(!fürAuftrag) {
                    this.zdr.Delete();
                }
				else {
					DbConnection.Current.nonquery("DELETE FROM techPosition WHERE PositionID = " + this.PosID);
				}
				// KomponentID 0 means no Arbeitsgang is linked, so there is nothing more to
				// delete.
				if(kompID != 0)                   // Kind löschen
				{
					PPS.Planung.Arbeitsgänge.Arbeitsgang arbG = new PPS.Planung.Arbeitsgänge.Arbeitsgang(kompID);
					arbG.LeaveEditmode();
					arbG.Delete();
				}
				this.dbConn.Commit_OBSOLETE();
			}
			catch(Exception ex)
			{
				this.dbConn.Rollback_OBSOLETE();
				// Any failure rolls back both deletes and is rethrown as an ApplicationException
				// carrying only the original message.
				throw new ApplicationException(ex.Message);
			}
		}

		public void DeleteMaterialBaugruppenRessourcen()
		{
			// The i--, i++ pair leaves i at 0, so each pass removes the current first entry; the
			// loops end once Count reaches 0.
			for(int i = 0; i < BaugruppenCollection.Count; i--, i++)
			{
				BaugruppenPosition bagPos = BaugruppenCollection[i];
				BaugruppenCollection.Remove(bagPos, true);
			}

			for(int i = 0; i < MaterialCollection.Count; i--, i++)
			{
				MaterialPosition matPos = this.MaterialCollection[i];
				this.MaterialCollection.Remove(matPos, true);
			}

			// Requires an Arbeitsgang with an Eigenleistung, since the loop reads
			// Arbeitsgang.Eigenleistung without a null check.
			for(int i = 0; i < Arbeitsgang.Eigenleistung.Ressourcen.Count; i--, i++)
			{
				Arbeitsgänge.EigenleistungRessourcen res = Arbeitsgang.Eigenleistung.Ressourcen[i];
				Arbeitsgang.Eigenleistung.RemoveEigenleistungRessource(res);
			}
		}

		/// <summary>
		/// Copies oldTechPos into newCollection for newTech and returns the new position. If the
		/// variant is not the default one, optional parts are resolved against the new technology's
		/// variant add-ons.
		/// </summary>
		public TechnologiePosition Copy(TechnologiePosition oldTechPos
			                                , TechnologiepositionCollection newCollection
			                                , Technologie newTech
			                                , bool fürAuftrag
			                                , WaWi.Artikel.Artikelstamm.Variante variante)
		{
			// Any exception rolls the wrapped transaction back and is rethrown unchanged.
			using(Transaction t = Transaction.Wrap(DbConnection.Current))
			{
				try
				{
					TechnologiePosition tempTechPos = new TechnologiePosition(newCollection, newTech);

					tempTechPos.ParentTechnologieID = newTech.ID;

					// First copy Arbeitsgang
					PPS.Planung.Arbeitsgänge.Arbeitsgang.CacheDataFromDB_Arbeitsgänge = false;
					// The static flag set just before this line is not reset afterwards.
					// KomponentID is pointed at the copied Arbeitsgang so the row refers to it.
					tempTechPos.Arbeitsgang = oldTechPos.Arbeitsgang.CopyForAuftrag();
					tempTechPos.KomponentID = tempTechPos.Arbeitsgang.ID;
					tempTechPos.BeschreibungRTF = oldTechPos.BeschreibungRTF;
					tempTechPos.PositionsNummer = oldTechPos.PositionsNummer;
					tempTechPos.PositionsString = oldTechPos.PositionsString;
					tempTechPos.MengeFix = oldTechPos.MengeFix;
					tempTechPos.MengeVar = oldTechPos.MengeVar;
					tempTechPos.OptionalSelected = oldTechPos.OptionalSelected;
					tempTechPos.Kalkulationssperre = oldTechPos.Kalkulationssperre;
					tempTechPos.BenötigteMenge = oldTechPos.BenötigteMenge;
					tempTechPos.CanEigenleistung = oldTechPos.CanEigenleistung;
					tempTechPos.CanFremdleistung = oldTechPos.CanFremdleistung;
					tempTechPos.Überführungsflag = oldTechPos.Überführungsflag;

					// Runs only when the copied state is OptionalAndNonSelected: it becomes
					// OptionalAndSelected if the variant carries the add-on assigned to the old
					// position, else OptionalAndNonSelectedVariante.
					if(!variante.IsDefault
						&& tempTechPos.IsOptional)
					{
						WaWi.Artikel.Optionen.ArtikelOptionsWert2 artOptWert =
							WaWi.Artikel.Optionen.VariantenFertigungsZuordnungCollection
							.VariantenFertigungZuordnungVorhanden(oldTechPos.PosID, FapTyp.Arbeitsgang.ID);
						if(artOptWert != null && newTech.Variante.AddOnVorhanden(artOptWert.AddOn))
							tempTechPos.OptionalSelected = OptionalSelected.OptionalAndSelected;
						else
							tempTechPos.OptionalSelected = OptionalSelected.OptionalAndNonSelectedVariante;
					}

					// The position row is written here, before the later steps use
					// tempTechPos.PosID as the key for dependent records.
					newCollection.Update();

					// The Fremdleistung assignment is saved as a new record pointing at the new
					// position, and the position discounts are copied from old to new PosID.
					if(oldTechPos.CanFremdleistung && oldTechPos.FLTechPos != null)
					{
						new FremdleistungTechPos(newTech)
						{
							ArtikelNummer = oldTechPos.FLTechPos.ArtikelNummer
							,ArtikelBezeichnung = oldTechPos.FLTechPos.ArtikelBezeichnung
							,ArtikelBezeichnung2 = oldTechPos.FLTechPos.ArtikelBezeichnung2
							,ArtikelBemerkung = oldTechPos.FLTechPos.ArtikelBemerkung
							,Beistellwert = oldTechPos.FLTechPos.Beistellwert
							,TechPosID = tempTechPos.PosID
						}.Save();

						WaWi.Artikel.Rabatte.RabattCollection.TechnologiePositionsRabatteKopieren(oldTechPos.PosID, tempTechPos.PosID);
					}
					// The text record is inserted only when there is a Langtext; SaveText(true)
					// always inserts.
					if(oldTechPos.Langtext != String.Empty)
					{
						tempTechPos.Langtext = oldTechPos.Langtext;
						tempTechPos.SaveText(true);
					}

					// The table maps old to new position IDs. An existing entry is kept only if
					// its new ID is still one of newTech's positions; otherwise it is removed
					// before the new pair is added.
					bool hasOldKey = false;
					if(newCollection.TechPosIDCopyTable.ContainsKey(oldTechPos.PosID))
					{
						int oldNewPosID = newCollection.TechPosIDCopyTable[oldTechPos.PosID];
						foreach(TechnologiePosition pos in newTech.Positioncollection)
						{
							if(pos.PosID == oldNewPosID)
							{
								hasOldKey = true;
								break;
							}
						}
					}

					if(!hasOldKey)
						newCollection.TechPosIDCopyTable.Remove(oldTechPos.PosID);
					
					newCollection.TechPosIDCopyTable.Add(oldTechPos.PosID, tempTechPos.PosID);

					// Each Baugruppe is copied onto the new position. For a non-default variant an
					// optional one becomes NonOptional if the variant has its add-on, else
					// OptionalAndNonSelectedVariante.
					foreach(BaugruppenPosition bgPos in oldTechPos.BaugruppenCollection)
					{
						BaugruppenPosition baugruppen = new BaugruppenPosition(tempTechPos,
							tempTechPos.ParentTechnologieID,
							bgPos);

						if(!variante.IsDefault)
						{
							WaWi.Artikel.Optionen.ArtikelOptionsWert2 artOptWert =
								WaWi.Artikel.Optionen.VariantenFertigungsZuordnungCollection
								.VariantenFertigungZuordnungVorhanden(bgPos.MatZuOrdnungID, FapTyp.Material.ID);
							if(baugruppen.IsOptional)
							{
								if(artOptWert != null && newTech.Variante.AddOnVorhanden(artOptWert.AddOn))
									baugruppen.OptionalSelected = OptionalSelected.NonOptional;
								else
									baugruppen.OptionalSelected = OptionalSelected.OptionalAndNonSelectedVariante;
							}
						}
					}

					// The Baugruppen and material collections are written only after all their
					// entries have been created.
					tempTechPos.BaugruppenCollection.Update(tempTechPos.PosID, fürAuftrag);

					foreach(MaterialPosition matPos in oldTechPos.MaterialCollection)
					{
						// Materials follow the same variant rule as Baugruppen. Their discounts
						// move from the old to the new Eigenleistung, with variant ID 0 for direct
						// articles.
						MaterialPosition tempMatPos = new MaterialPosition(tempTechPos,
							tempTechPos.ParentTechnologieID,
							matPos);

						if(!variante.IsDefault)
						{
							WaWi.Artikel.Optionen.ArtikelOptionsWert2 artOptWert =
								WaWi.Artikel.Optionen.VariantenFertigungsZuordnungCollection
								.VariantenFertigungZuordnungVorhanden(matPos.MatZuOrdnungID, FapTyp.Material.ID);
							if(tempMatPos.IsOptional)
							{
								if(artOptWert != null && newTech.Variante.AddOnVorhanden(artOptWert.AddOn))
									tempMatPos.OptionalSelected = OptionalSelected.NonOptional;
								else
									tempMatPos.OptionalSelected = OptionalSelected.OptionalAndNonSelectedVariante;
							}
						}

						// Rabatt kopieren
						WaWi.Artikel.Rabatte.RabattCollection.ArtikelRabatteZuMaterialPositionKopieren(
							(matPos.IsDirektArtikel) ? 0 : tempMatPos.VariantenID
							, tempMatPos.DirektArtikelBezeichnung
							, tempTechPos.Arbeitsgang.Eigenleistung.EigenleistungID
							, oldTechPos.Arbeitsgang.Eigenleistung.EigenleistungID);

					}
					tempTechPos.MaterialCollection.Update(tempTechPos.PosID);
					// Each copied condition is paired with its source in BedingungIDsTable on the
					// target collection.
					foreach(BedingungPosition oldBedPos in oldTechPos.BedingungCollection)
					{
						BedingungPosition newBedPos = new BedingungPosition(oldBedPos, tempTechPos.BedingungCollection, tempTechPos.PosID);
						newCollection.BedingungIDsTable.Add(oldBedPos, newBedPos);
					}

					FremdleistungPreisanfrage.CopyTechposition(oldTechPos.ID, tempTechPos.ID);
					return tempTechPos;
				}
				catch
				{
					t.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Writes Langtext and Kurztext to TechPosText keyed by PosID. It inserts when copy is true
		/// or the position is new, and otherwise updates the existing record.
		/// </summary>
		public void SaveText(bool copy)
		{
			if(this.dbConn == null)
				this.dbConn = DbConnection.Current;

			try
			{
				this.dbConn.BeginTransaction_OBSOLETE();
                // Null texts are replaced by a single space before writing.
                if (this.Langtext == null)
                    this.Langtext = " ";
                if (this.Kurztext == null)
                    this.Kurztext = " ";
                if (copy || this.isnew)
                {
					dbConn.InsertValues_ID("TechPosText"
						,new Parameter("aLangtext", this.Langtext)
						,new Parameter("aKurzText", this.Kurztext)
						,new Parameter("PositionID", this.PosID)
						);
				}
				else
					dbConn.UpdateValues("TechPosText"
						,"PositionID =" + this.PosID
						,new Parameter("aLangtext", this.Langtext)
						,new Parameter("aKurzText", this.Kurztext)
						);
				this.dbConn.Commit_OBSOLETE();
			}
			catch(Exception ex)
			{
				this.dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Builds a multi-line summary: optional marker, then the four quantities, then
		/// Eigenleistung times and Fremdleistung data when those flags are set.
		/// </summary>
		public override string ToString ()
		{
			String strTemp = String.Empty;
			if (IsOptional)
				strTemp=strTemp+Sprachtools.Translate("OPTIONAL") + ", ";

			// Each number is formatted with "n" plus the configured decimals; with 2 decimals "n2"
			// turns 1234.5 into 1,234.50 under an English culture.
			strTemp = strTemp+Sprachtools.Translate("variable Menge: ")+MengeVar.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)+"; "
				+Sprachtools.Translate("fixe Menge")+": "+MengeFix.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)+"; "
				+Sprachtools.Translate("ben. Menge: ")+BenötigteMenge.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)+"; "
				+Sprachtools.Translate("Ausbr.Menge: ")+Arbeitsgang.Bearbeitungsmenge.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS);


			// Each time value is appended only when it is not null.
			if (this.CanEigenleistung)
			{
				strTemp = strTemp + "\n"+Sprachtools.Translate("EIGENLEISTUNG")+":\n";

				if(Arbeitsgang.Eigenleistung.Zeitobjekt.TS != null)
					strTemp = strTemp + Sprachtools.Translate("TS")+": "+Arbeitsgang.Eigenleistung.Zeitobjekt.TS.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)+"; ";
				if(Arbeitsgang.Eigenleistung.Zeitobjekt.TMP != null)
					strTemp = strTemp + Sprachtools.Translate("TMP-Masch: ")+Arbeitsgang.Eigenleistung.Zeitobjekt.TMP.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS)+"; ";
				if(Arbeitsgang.Eigenleistung.Zeitobjekt.TWP != null)
					strTemp = strTemp + Sprachtools.Translate("TWP-Lohn: ")+Arbeitsgang.Eigenleistung.Zeitobjekt.TWP.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS); 
			}
			if (this.CanFremdleistung && FLTechPos != null)
			{
				strTemp = strTemp + "\n"+Sprachtools.Translate("FREMDLEISTUNG")+":\n";
				strTemp = strTemp + Sprachtools.Translate("Nummer: ")+FLTechPos.ArtikelNummer + ", "+ Sprachtools.Translate("Bezeichnung: ")+ FLTechPos.ArtikelBezeichnung;

				// Bezeichnung 2 appears only if it is not blank after trimming, and the Bemerkung
				// only if its text form, after any RTF conversion, is not empty.
				if(!String.IsNullOrEmpty(FLTechPos.ArtikelBezeichnung2.Trim()))
					strTemp += ", " + Sprachtools.Translate("Bezeichnung 2: ") + FLTechPos.ArtikelBezeichnung2;

				string fremdBemerkung = RichTextConverter.ConvertToTextIfNot(FLTechPos.ArtikelBemerkung);

				if(fremdBemerkung != string.Empty)
					strTemp += "\n" + Sprachtools.Translate("Bemerkung: ") + fremdBemerkung;
			}

			return strTemp;
		}

		#region ICustomizedRecord Members		
		public int ID
		{
			get { return this.PosID; }
		}

		public WindowsControlLibrary.Interfaces.IDaten Data
		{
			get
			{
				// The customizing record is created on first access and then reused.
				if(_customizing == null)
					_customizing = new WindowsControlLibrary.Customizing.Datensatz(this, Fenvito.Dal.Schema.Tables.Techposition);
				return _customizing;
			}
		}

		private WindowsControlLibrary.Customizing.Datensatz _customizing = null;

		#endregion

		/// <summary>
		/// Returns an empty string when no position with this ID exists; otherwise it starts with
		/// "Tech. &lt;number&gt;, Pos. &lt;posnummer&gt;" and lets Technologie.GetPfad extend it
		/// through the ref parameter.
		/// </summary>
		public static string GetPfad(int techposID)
		{
			string retval = string.Empty;

			using(IDataReaderEx idr = DbConnection.Current.getResultReaderEx("SELECT t.technologieid, t.atechnologienummer, tp.posnummer FROM technologie t JOIN Techposition tp ON tp.technologieid = t.technologieid AND tp.positionid = " + techposID))
			{
				if(idr.Read())
				{
					retval +=
						Sprachtools.Translate("Tech. ")
						+ idr.GetString("aTechnologienummer") + ", "
						+ Sprachtools.Translate("Pos. ")
						+ idr.GetString("posnummer");
					Technologie.GetPfad(idr.GetInt32("technologieid"), ref retval);
				}
			}
			return retval;
		}

		/// <summary>
		/// Uses a newly built material collection rather than the cached MaterialCollection, and
		/// returns true as soon as one material is a Kundenbeistellung.
		/// </summary>
		public bool CheckTechPosaufKBS()
		{
			TechPosMaterialCollection tempColl = new TechPosMaterialCollection(this);
			foreach (MaterialPosition obj in tempColl)
				if(obj.IsKundenbeistellung)
					return true;

			return false;
		}

		/// <summary>
		/// Frees every material assignment that uses a variant of basisartikelID. Any throw below
		/// happens before either UPDATE runs, so a blocked article leaves both tables untouched.
		/// </summary>
		public static void MaterialAusAbgeschlossenenFAlöschen(int basisartikelID)
		{
			String strAbgeschlossenB = Sprachtools.Translate("Der Artikel wird noch von nicht abgeschlossenen Fertigungsaufträgen verwendet.");
			String strInTechnologieB = Sprachtools.Translate("Der Artikel wird noch in mindestens einer Technologie verwendet.");
			String strInBaugruppeB = Sprachtools.Translate("Der Artikel wird noch in mindestens einer Baugruppe verwendet.");

			List<int> techposmatids           = new List<int>();
			List<BaugruppenTechnologieEntry> bgtes = new List<BaugruppenTechnologieEntry>();

			using(var idr = DbConnection.Current.getResultReaderEx(@"
SELECT t.technologieid,t.dateVeraendertAm,t.kopienummer,f.estatus,tpmz.techposmatzuordnungid 
FROM techposmatzuordnung tpmz
 JOIN technologie t                   ON tpmz.obertechnologieid = t.technologieid
 LEFT JOIN fertigungsauftrag f        ON f.technologieid = t.technologieid
WHERE tpmz.variantenid IN (SELECT variantenid FROM varianten WHERE basisartikelid = " + basisartikelID + @") 
ORDER BY tpmz.obertechnologieid"))
			{
				while(idr.Read())
				{
					// Kopienummer 0 marks a technology that is not a copy; any such use blocks the
					// change.
					if(idr.GetInt32("kopienummer") == 0)
						throw new ApplicationException(strInTechnologieB);

					// A linked order whose status is not Abgeschlossen blocks the change; rows
					// with no order get through this check.
					if(!idr.IsDBNull("estatus") && idr.GetInt32("estatus") != (int)FertigungsauftragStatus.Abgeschlossen)
						throw new ApplicationException(strAbgeschlossenB);
  
					// Assignment IDs are collected without duplicates, since the order join can
					// repeat a row.
					if(!techposmatids.Contains(idr.GetInt32("techposmatzuordnungid")))
						techposmatids.Add(idr.GetInt32("techposmatzuordnungid"));
					
					// A copy without an order may be embedded elsewhere as a Baugruppe, so it is
					// queued for the upward search.
					if(idr.IsDBNull("estatus"))
						bgtes.Add(new BaugruppenTechnologieEntry(idr.GetInt32("technologieid")
							,idr.GetDateTime("dateVeraendertAm")
							));
				}
			}

			// No matching assignments means there is nothing to update.
			if(techposmatids.Count == 0)
				return;
			
			// Builds IN lists from the collected IDs; for IDs 5 and 9 both statements end in
			// "IN(5,9)".
			string updateTabMatZuo = "UPDATE techposmatzuordnung SET variantenid=1, bdirektartikel=1 WHERE techposmatzuordnungid IN(" + techposmatids[0];
			string postMatZuoBA   = "UPDATE fertigungsauftragsposition SET komponentenid = 1 WHERE etyp=6 AND techposmatid IN(" + techposmatids[0];
			for(int i = 1; i < techposmatids.Count; ++i)
			{
				updateTabMatZuo += "," + techposmatids[i];
				postMatZuoBA    += "," + techposmatids[i];
			}
			updateTabMatZuo += ")";
			postMatZuoBA    += ")";

			// Each pass climbs one level of embedding, for at most 50 levels. It stops when no
			// entry found a parent or when no entries are left.
			for(int i = 0; i < 50 && bgtes.Count > 0; ++i)
			{
				bool baugruppeGefunden = false;

					using(var idr = DbConnection.Current.getResultReaderEx(@"
SELECT DISTINCT tpmz.obertechnologieid, tp.posnummer, t.aTechnologienummer, t.kopienummer, tpmz.technologieid, f.estatus 
FROM techposmatzuordnung tpmz
 JOIN technologie t             on t.technologieid = tpmz.obertechnologieid AND tpmz.technologieid IN " + LetzteEinbettendeTechnologien(bgtes) + @"
 LEFT JOIN fertigungsauftrag f  ON f.technologieid = t.technologieid
 JOIN techposition tp           on tpmz.techposid = tp.positionId
ORDER BY tpmz.technologieid"))
				{
					int bgTechnopsIdx = 0;

					// The loop walks the result rows, sorted by embedded technology ID, in step
					// with bgtes, which must be sorted the same way by
					// LetzteEinbettendeTechnologie.
					while(idr.Read() && bgTechnopsIdx < bgtes.Count)
					{
						if(!idr.IsDBNull("estatus") && idr.GetInt32("estatus") != (int)FertigungsauftragStatus.Abgeschlossen)
							throw new ApplicationException(strAbgeschlossenB);

						int aktEinbettendeTechnologieID = idr.GetInt32("technologieid");

						// An entry whose ID is below the current row's will get no matching row,
						// so it is not embedded further and is dropped.
						while(aktEinbettendeTechnologieID > bgtes[bgTechnopsIdx].LetzteEinbettendeTechnologie)
						{
							bgtes.RemoveAt(bgTechnopsIdx);
							if(bgTechnopsIdx >= bgtes.Count)
								break;
						}

						if(bgTechnopsIdx >= bgtes.Count)
							break;

						BaugruppenTechnologieEntry bgte = bgtes[bgTechnopsIdx];

						// After the loop above, this holds only for equal IDs. A row with a lower
						// ID matches no entry and is skipped.
						if(aktEinbettendeTechnologieID >= bgte.LetzteEinbettendeTechnologie)
						{
							String aktPfadSegm =
								Sprachtools.Translate("Tech. ")
								+ idr.GetString("aTechnologienummer") + ", "
								+ Sprachtools.Translate("Pos. ")
								+ idr.GetString("posnummer");

							// Path segments are prepended, so the outermost technology ends up
							// first, joined by " / ".
							if(bgte.Pfad == string.Empty)
								bgte.Pfad = aktPfadSegm;
							else
								bgte.Pfad = aktPfadSegm + " / " + bgte.Pfad;

							// The entry moves up to the embedding technology for the next pass.
							bgte.LetzteEinbettendeTechnologie = idr.GetInt32("obertechnologieid");
							
							// The embedding technology is not a copy, so the article is still in
							// use through a Baugruppe.
							if(idr.GetInt32("kopienummer") == 0)
								throw new ApplicationException(strInBaugruppeB);

							++bgTechnopsIdx;
							baugruppeGefunden = true;
						}
					}
				}

				if(!baugruppeGefunden || bgtes.Count == 0)
					break;

				// Entries are re-sorted after their IDs changed, so the next pass can walk them in
				// step with the sorted rows again.
				bgtes.Sort(BaugruppenTechnologieEntry.ComparerEinbettendeTechnologie);
			}

			// The assignments become direct articles with variant 1, and order positions of type 6
			// referring to them get component 1.
			DbConnection.Current.nonquery(updateTabMatZuo);
			DbConnection.Current.nonquery(postMatZuoBA);
		}

		/// <summary>
		/// Builds a SQL IN list from the entries' current embedding IDs; [4, 7] gives "(4,7)".
		/// </summary>
		private static string LetzteEinbettendeTechnologien(List<BaugruppenTechnologieEntry> bgtes)
		{
			// An empty or null list yields "(0)" so the IN clause stays valid SQL.
			if(bgtes == null || bgtes.Count == 0)
				return "(0)";

			String retval = "(" + bgtes[0].LetzteEinbettendeTechnologie;
			for(int i = 1; i < bgtes.Count; ++i)
				retval += "," + bgtes[i].LetzteEinbettendeTechnologie;
			return retval + ")";
		}

	}
}
