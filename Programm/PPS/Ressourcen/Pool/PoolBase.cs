/*
 * Represents a pool of labour or machine resources, stored as a RessourcenHeader row joined to a
 * PoolRessourcen row, with members linked through poolZuo rows. An instance is loaded by PoolID or
 * by number, or is created as new rows inside one transaction and locked for editing straight
 * away. Setters write old and new values to a lazily created HistoryLogHelper. The pool's cost is
 * derived from its members, which subclasses supply through MemberList, using the chosen
 * PoolKostenBerechnung. Save and Delete run in transactions and depend on rowLocker, which every
 * constructor path sets. Two comparers sort BestFitMember values by earliest start or by cost.
 */
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Konstanten;
using PPS.Planung;
using PPS.Planung.Technologien.Logging;
using PPS.Ressourcen;
using PPS.Ressourcen.Pool;
using PPS.Enumerations;
using WindowsControlLibrary;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using Parameter = DatabaseLibrary.Parameter;

namespace PPS.Ressourcen.Pool
{
	/// <summary>
	/// Basisklasse für Pool und Lohnpool
	/// </summary>
	public abstract class PoolBase : Ressource, ILockableDatensatz, ITechnologiePositionInterface, IExpandable
	{
		#region Inherits from _Pool

		#region Felder

		/// <summary>
		/// Only the creating constructor takes this user from its caller; the other constructors
		/// use User.Current.
		/// </summary>
		private User user;
		/// <summary>
		/// Connection for all loads, saves and deletes. The ID constructor takes
		/// DbConnection.Current, and the other two take the user's Datenbankverbindung.
		/// </summary>
		private DbConnection dbConn;
		/// <summary>
		/// Lock for the RessourcenHeader row. QueryEditmode, LeaveEditmode, Editiermodus and Save
		/// all dereference it, so it must be set first, either by Load or by the creating
		/// constructor.
		/// </summary>
		protected DataRowLocker rowLocker;
		/// <summary>
		/// KostenBerechnung compares this by reference against the three static
		/// PoolKostenBerechnung instances, so any other value, null included, yields an empty
		/// Kostenobjekt.
		/// </summary>
		private PoolKostenBerechnung berechnungsmethode;
		private Planungsmethode planungMethode;

		private LaufnummerAlpha lfdnr;

		/// <summary>
		/// Decides FapTyp, and through it the TypID used in queries and in new header rows.
		/// </summary>
		private PoolTyp poolTyp;

		/// <summary>
		/// Holds the latest result of the Kostenobjekt getter, which recomputes on every read.
		/// </summary>
		private Kostenobjekt k;

		/// <summary>
		/// gibt an, ob sich die Zuordnungsmenge geändert hat
		/// </summary>
		public bool ZuordnMengeGeändert = false;

		#endregion


		/// <summary>
		/// Datenbank-ID des Pools
		/// </summary>
		public int PoolID { get { return base.ID; } }


		/// <summary>
		/// Lädt die <see cref="Werkbereich"/>IDs, in welche der Pool eingeplant werden kann. 
		/// Dies basiert auf den Zuordnungen der Ress. 
		/// </summary>
		public List<int> LoadWerkbereichIDs()
		{
			// Reads the distinct werkbereichID of every header row linked to this pool in poolZuo.
			// A pool with no member rows returns an empty list.
			List<int> werkbereichIDs = new List<int> ();
			using (IDataReaderEx reader = dbConn.getResultReaderEx (
				$"SELECT DISTINCT h.werkbereichID FROM poolZuo pz JOIN ressourcenHeader h ON h.ressourcenHeaderID=pz.ressourcenHeaderID AND pz.poolid={base.ID}"))
			{
				while (reader.Read ())
				{
					werkbereichIDs.Add (reader.GetInt32 ("werkbereichid"));
				}
			}
			return werkbereichIDs;
		}


		/// <summary>
		/// Each read runs KostenBerechnung again, which also refreshes KostenintensivsteRess and
		/// GünstigsteRessource as a side effect.
		/// </summary>
		public override Kostenobjekt Kostenobjekt { get { return k = KostenBerechnung (); } }

		/// <summary>
		/// Liefert/setzt die Methode zur Einplanung
		/// </summary>
		public Planungsmethode PlanungMethode
		{
			get
			{
				return planungMethode;
			}
			set
			{
				// A null on either side is logged as an empty string. Changing null to null logs
				// nothing, but the value is still assigned below.
				if (planungMethode == null && value != null)
				{
					History.AddEntry (new HistoryCheckEntry ("", value.Bezeichnung, PoolKonstanten.PROPERTYNAME_RESSEINPLANEN));
				}
				else if (planungMethode != null && value == null)
				{
					History.AddEntry (new HistoryCheckEntry (planungMethode.Bezeichnung, "", PoolKonstanten.PROPERTYNAME_RESSEINPLANEN));
				}
				else if (planungMethode != null && value != null)
				{
					History.AddEntry (new HistoryCheckEntry (planungMethode.Bezeichnung, value.Bezeichnung, PoolKonstanten.PROPERTYNAME_RESSEINPLANEN));
				}
				planungMethode = value;
			}
		}

		/// <summary>
		/// Methode zur Ermittlung der Kostensätze
		/// </summary>
		internal PoolKostenBerechnung KostenBerechnungsmethode
		{
			get
			{
				return berechnungsmethode;
			}
			set
			{
				// Logs under PROPERTYNAME_KALKNACH by the same null rules as PlanungMethode.
				if (berechnungsmethode == null && value != null)
				{
					History.AddEntry (new HistoryCheckEntry ("", value.Bezeichnung, PoolKonstanten.PROPERTYNAME_KALKNACH));
				}
				else if (berechnungsmethode != null && value == null)
				{
					History.AddEntry (new HistoryCheckEntry (berechnungsmethode.Bezeichnung, "", PoolKonstanten.PROPERTYNAME_KALKNACH));
				}
				else if (berechnungsmethode != null && value != null)
				{
					History.AddEntry (new HistoryCheckEntry (berechnungsmethode.Bezeichnung, value.Bezeichnung, PoolKonstanten.PROPERTYNAME_KALKNACH));
				}
				berechnungsmethode = value;
			}
		}


		#endregion
		#region Properties (Bezeichnung, BeschreibungRTF, MatchCode, Kategorie, Nummer
		#region Properties
		/// <summary>
		/// Title/Bezeichnung des Pools
		/// </summary>
		public override string Bezeichnung
		{
			get
			{
				return base.Bezeichnung;
			}
			set
			{
				// The entry is added before the assignment so that base.Bezeichnung still holds
				// the old value; Load turns History.Enabled off while it assigns through these
				// setters.
				History.AddEntry (new HistoryCheckEntry (base.Bezeichnung, value, Konstanten.Konstanten.BEZ_PROPNAME));
				base.Bezeichnung = value;
			}
		}

		/// <summary>
		/// RTF-Beschreibung des Pools
		/// </summary>
		public override string BeschreibungRTF
		{
			get
			{
				return base.BeschreibungRTF;
			}
			set
			{
				History.AddEntry (new HistoryCheckEntry (base.BeschreibungRTF, value, Konstanten.Konstanten.BEMERK_PROPNAME));
				base.BeschreibungRTF = value;
			}
		}

		/// <summary>
		/// Kurzbezeichnung des Pools
		/// </summary>
		public override string MatchCode
		{
			get
			{
				return base.MatchCode;
			}
			set
			{
				History.AddEntry (new HistoryCheckEntry (base.MatchCode, value, Konstanten.Konstanten.MATCHCODE_PROPNAME));
				base.MatchCode = value;
			}
		}

		/// <summary>
		/// Kategorie, in der der Pool liegt
		/// </summary>
		public override WindowsControlLibrary.KategorienControls.Kategorie Kategorie
		{
			get
			{
				return base.Kategorie;
			}
			set
			{
				// Unlike the other overridden properties, a category change adds no History entry.
				base.Kategorie = value;
			}
		}

		/// <summary>
		/// Nummer des Pools (automaitsch vergeben)
		/// </summary>
		public override string Nummer
		{
			get
			{
				return base.Nummer;
			}
			set
			{
				// Number changes go through History.AendereNummer instead of a HistoryCheckEntry.
				History.AendereNummer (base.Nummer, value);
				base.Nummer = value;
			}
		}

		public override HistoryLogHelper History
		{
			get
			{
				// The helper is created on first use. Maschinenpool instances log to
				// HistoryTables.MaschinenPool, and every other pool logs to ArbeitskraftPool.
				if (histLogHelper == null)
				{
					HistoryTables histTable;
					if (this is Maschinenpool)
					{
						histTable = HistoryTables.MaschinenPool;
					}
					else
					{
						histTable = HistoryTables.ArbeitskraftPool;
					}
					histLogHelper = new HistoryLogHelper (this, histTable);
				}
				return histLogHelper;
			}
		}

		#endregion
		#endregion
		#region Konstruktoren
		/// <summary>
		/// Erzeugt ein neues Ressourcenpool-Objekt.
		/// </summary>
		public PoolBase (int id)
		{
			user = User.Current;
			dbConn = DbConnection.Current;

			// Load throws ZephirRecordNotFoundException when no pool row has this ID.
			Load (id);
		}

		/// <summary>
		/// Erzeugt ein neues Ressourcen-Objekt anhand der Nummer.
		/// </summary>
		/// <param name="nummer">Nummer des Pools</param>
		public PoolBase (string nummer, PoolTyp pt)
		{
			user = User.Current;
			dbConn = user.Datenbankverbindung;

			// This assignment goes through the logging setter, and Load later overwrites it with
			// the stored number.
			Nummer = nummer;
			poolTyp = pt;
			// The match needs the number, the header TypID and the pool eTyp all to fit pt. For
			// example, pt = Arbeitskraftpool demands TypID = FapTyp.Arbeitskraftpool and eTyp =
			// (int)PoolTyp.Arbeitskraftpool.
			using (IDataReaderEx reader = dbConn.getResultReaderEx (@"SELECT p.PoolID from PoolRessourcen p join RessourcenHeader rh on rh.RessourcenHeaderID = p.RessourcenHeaderID where rh.aNummer=@nummer and rh.TypID = " + (pt == PoolTyp.Arbeitskraftpool ? (int)FapTyp.Arbeitskraftpool : (int)FapTyp.Maschinenpool).ToString () + " and p.eTyp = " + ((int)pt).ToString (), new Parameter ("nummer", Nummer)))
			{
				if (!reader.Read ())
				{
					throw new ZephirRecordNotFoundException (Sprachtools.Translate ("Der Pool wurde nicht gefunden!"));
				}
				// The PoolID found here is passed to Load, which reads the full record.
				ID = reader.GetInt32 ("PoolID");
			}
			Load (ID);
		}

		/// <summary>
		/// Erzeugt einen neuen Pool. Es handelt sich hierbei um
		/// einen absoluten "Wurzeldatensatz", dieser wird auch gleich in die
		/// Datenbank geschrieben.
		/// </summary>
		public PoolBase (User user, PoolTyp pt)
		{
			this.user = user;
			dbConn = user.Datenbankverbindung;

			IsNew = true;
			Modified = true;
			// poolTyp must be set before the numbering below, because FapTyp is derived from it.
			poolTyp = pt;
			// a new pool calculates with its cheapest resource and plans it first, as its row starts
			berechnungsmethode = PoolKostenBerechnung.Niedrigster;
			planungMethode = Planungsmethode.Billigst;
			try
			{
				// The header insert, pool insert and back-reference update share one transaction,
				// so any failure rolls back all three.
				dbConn.BeginTransaction_OBSOLETE ();

				AngelegtAm = dbConn.GetDateTime (false);
				// The generator gets the table RessourcenHeader, the column aNummer and a TypID
				// condition for this pool's FapTyp. NummerTyp.Maschine is passed for both pool
				// kinds.
				lfdnr = new LaufnummerAlpha (WindowsControlLibrary.LaufendeNummern.NummerTyp.Maschine
					 , "RessourcenHeader"
					 , "aNummer"
					 , "TypID = " + FapTyp.ID.ToString ()
					 , true);
				nummer = lfdnr.Nummer;
				// The header row is inserted first, then a pool row pointing at it, then the
				// header is updated with the new PoolID, because each row needs the other's
				// generated ID.
				RessourcenHeaderID = dbConn.InsertValues_ID ("RessourcenHeader", new Parameter ("dateAngelegtAm", AngelegtAm), new Parameter ("aNummer", nummer), new Parameter ("TypID", FapTyp));
				ID = dbConn.InsertValues_ID ("PoolRessourcen", new Parameter ("RessourcenHeaderID", RessourcenHeaderID), new Parameter ("eTyp", (int)poolTyp));
				dbConn.UpdateValues ("RessourcenHeader", "RessourcenHeaderID =" + RessourcenHeaderID.ToString (), new Parameter ("RessourcenID", ID));
				// The row is locked and put into edit mode before commit, so a new pool is always
				// returned ready for editing.
				rowLocker = CreateDataRowLocker ();
				QueryEditmode ();

				dbConn.Commit_OBSOLETE ();
			}
			catch (ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE ();
				throw new System.ApplicationException (Sprachtools.Translate ("Die Poolnummer ist bereits vergeben!\nBitte wählen Sie eine andere aus!"));
			}
			catch (System.Exception ee)
			{
				dbConn.Rollback_OBSOLETE ();
				throw new System.ApplicationException (ee.ToString ());
			}
		}
		#endregion
		#region Load
		/// <summary>
		/// Lädt die Daten.
		/// </summary>
		private void Load (int id)
		{
			// The header's VersionHash is selected as vh and later seeds the row lock.
			string sql = " SELECT res.*, pool.*,res.VersionHash as vh FROM poolRessourcen pool JOIN ressourcenHeader res WHERE pool.poolID = " + id.ToString () + " AND res.ressourcenHeaderID = pool.ressourcenHeaderID";
			ulong versionHash = 0uL;
			using (IDataReaderEx reader = dbConn.getResultReaderEx (sql))
			{
				if (!reader.Read ())
				{
					throw new ZephirRecordNotFoundException (Sprachtools.Translate ("Der Pool wurde nicht gefunden!"));
				}
				// History is switched off so that assigning the loaded values through the logging
				// setters does not show up as user changes.
				History.Enabled = false;
				ID = id;
				RessourcenHeaderID = reader.GetInt32 ("RessourcenHeaderID");
				Bezeichnung = reader.GetString ("aBezeichnung");
				MatchCode = reader.GetString ("aMatchCode");
				Nummer = reader.GetString ("aNummer");
				AngelegtAm = reader.GetDateTime ("dateAngelegtAm");
				LetzteÄnderung = reader.GetZephirDate ("dateletzteAenderung");
				BeschreibungRTF = reader.GetString ("aBemerkung");
				poolTyp = (PoolTyp)reader.GetInt32 ("eTyp");
				// Status, cost rule, planning method and category are written to fields directly,
				// so they never touch History.
				this.ressourcenStatus = RessourcenStatus.GetByID (reader.GetInt32 ("eStatus"));
				berechnungsmethode = PoolKostenBerechnung.GetByID (reader.GetInt32 ("eBerechnung"));
				planungMethode = Planungsmethode.GetByID (reader.GetInt32 ("ePlanung"));
				kategorieID = reader.GetNullsafeInt ("eResUnterTyp", 0);
				History.Enabled = true;

				// The signed column value is cast to ulong, so a negative stored value wraps into
				// the upper ulong range.
				versionHash = (ulong)reader.GetInt64 ("vh");
			}
			// SetRessourcen enumerates MemberList, which throws in this base class, so loading
			// works only through subclasses that override it. Because Load runs from the base
			// constructor, that override runs before the subclass constructor body.
			SetRessourcen ();
			// The lock is built with the version hash that was just read, tying edits to the
			// loaded row state.
			rowLocker = CreateRowVersionInfo (versionHash);
		}

		protected void SavePoolMemberZuordnung (Ressource iri)
		{
			// Adds one poolZuo link row using DbConnection.Current rather than dbConn.
			DbConnection.Current.InsertValues ("poolZuo"
				, new Parameter ("ressourcenHeaderID", iri.RessourcenHeaderID)
				, new Parameter ("poolID", ID));
		}

		protected void RemovePoolMemberZuordnung (Ressource iri)
		{
			// Deletes the link between this member's header row and this pool.
			DbConnection.Current.DeleteRow ("poolZuo", "ressourcenHeaderID = " + iri.RessourcenHeaderID.ToString () + " AND poolID = " + ID.ToString ());
		}

		#endregion


		#region abstract/virtual

		/// <summary>
		/// Legt fest welche Klasse literal im PoolMemberarray erlaubt sind. Bekommt der PoolMemberarray z.B. ein Objekt vom Typ Mitarbeiter in der Klasse Maschinenpool, 
		/// wird eine InvalidClassCast-Exception ausgelöst.
		/// </summary>
		public virtual void PoolMemberHinzufügen (Ressource ress)
		{
			// Subclasses must override this, because the base implementation always throws.
			throw new System.NotImplementedException ("Basisklasse implementiert 'PoolMemberHinzufügen_ nicht!");
		}

		/// <summary>
		/// Entfernt einen Poolmember aus der Memberliste.
		/// </summary>
		public virtual void PoolMemberEntfernen (Ressource ress)
		{
			throw new System.NotImplementedException ("Basisklasse implementiert 'PoolMemberEntfernen' nicht!");
		}
		/// <summary>
		/// Every cost method and SetRessourcen enumerates this list, so subclasses must override
		/// it.
		/// </summary>
		public virtual List<Ressource> MemberList
		{
			get
			{
				throw new System.NotImplementedException ("Basisklasse die Memberlist nicht!");
			}
		}

		/// <summary>
		/// Schmeißt alle angegebenen Members aus dem aktuellen Pool. 
		/// </summary>
		public virtual void KickMembers (IEnumerable<int> ressourcenHeaderIDs)
		{ }

		/// <summary>
		/// Entfernt alle Mitarbeiter, die nach dem angegebenen Datum nicht mehr angestellt sind.
		/// </summary>
		public virtual void KickInaktiveMembers (System.DateTime nach)
		{ }

		#endregion


		/// <summary>
		/// Liefert die Anzahl der zugeordneten Arbeitskräfte.
		/// </summary>
		public int AnzahlMember
		{
			get
			{
				// Counts poolZuo rows in the database, independently of the in-memory MemberList.
				return int.Parse (dbConn.gettext ("SELECT COUNT(*) FROM poolZuo WHERE poolID = " + ID.ToString ()));
			}
		}

		/// <summary>
		/// Cached average for DurchschnittlicheKosten.
		/// </summary>
		private Kostenobjekt durchko;

		/// <summary>
		/// Ermittelt die durchschnittlichen Kosten im Mitarbeiterpool
		/// </summary>
		public Kostenobjekt DurchschnittlicheKosten
		{
			get
			{
				// The average is recomputed when nothing is cached yet or when Modified or
				// ZuordnMengeGeändert is true; otherwise the cached object is returned.
				if (durchko == null || Modified || ZuordnMengeGeändert)
					return durchko = GetKostenDurchschnitt ();

				return durchko;
			}
		}

		#region Kosten

		/// <summary>
		/// Erzeugt ein Kostenobjekt dessen Daten sich nach der Zuordnungen der Ressourcen
		/// und der Kostenrechnung richtet.
		/// </summary>
		public Kostenobjekt KostenBerechnung ()
		{
			// A null MemberList gives an empty Kostenobjekt. Otherwise SetRessourcen first
			// refreshes the cheapest and most expensive member.
			if (MemberList != null)
			{
				SetRessourcen ();

				if (KostenBerechnungsmethode == PoolKostenBerechnung.Höchste)
					return GetKostenobjektHöchst ();
				else if (KostenBerechnungsmethode == PoolKostenBerechnung.Niedrigster)
					return GetKostenobjektNiedrigst ();
				else if (KostenBerechnungsmethode == PoolKostenBerechnung.Durchschnitt)
					return GetKostenDurchschnitt ();
				else
					return new Kostenobjekt ();
			}
			else
				return new Kostenobjekt ();
		}

		private Kostenobjekt GetKostenobjektHöchst ()
		{
			// The first member seeds k, and a later member replaces it only when strictly greater
			// by Kostenobjekt's > operator, so ties keep the earlier member. An empty list returns
			// a new Kostenobjekt.
			Kostenobjekt k = null;
			foreach (Ressource res in MemberList)
			{
				if (k == null)
					k = res.Kostenobjekt;

				if (res.Kostenobjekt > k)
					k = res.Kostenobjekt;
			}
			if (k == null)
				return new Kostenobjekt ();
			else
				return k;
		}

		private Kostenobjekt GetKostenobjektNiedrigst ()
		{
			// This mirrors GetKostenobjektHöchst with the < operator, so ties again keep the
			// earlier member.
			Kostenobjekt k = null;
			foreach (Ressource res in MemberList)
			{
				if (k == null)
					k = res.Kostenobjekt;

				if (res.Kostenobjekt < k)
					k = res.Kostenobjekt;
			}
			if (k == null)
				return new Kostenobjekt ();
			else
				return k;
		}

		private Kostenobjekt GetKostenDurchschnitt ()
		{
			// Each cost component is averaged separately. For example, two members with KostenFix
			// 10 and 30 and KostenTS 4 and 6 give KostenFix 20 and KostenTS 5. An empty list
			// returns kKo untouched.
			Kostenobjekt kKo = new Kostenobjekt ();
			Kostenobjekt gesamtKosten = new Kostenobjekt ();
			foreach (Ressource res in MemberList)
			{
				gesamtKosten += res.Kostenobjekt;
			}
			if (MemberList.Count > 0)
			{
				kKo.KostenFix = gesamtKosten.KostenFix / MemberList.Count;
				kKo.KostenTS = gesamtKosten.KostenTS / MemberList.Count;
				kKo.KostenTWP = gesamtKosten.KostenTWP / MemberList.Count;
				kKo.KostenTMP = gesamtKosten.KostenTMP / MemberList.Count;
			}
			return kKo;

		}

		/// <summary>
		/// Pairs a member with its earliest start date and a cost. Both comparers below unbox their
		/// arguments to this struct.
		/// </summary>
		internal struct BestFitMember
		{
			public Ressource Ressource { get; set; }
			public System.DateTime FrühestAnfangsdatum { get; set; }
			public Kostenobjekt Kostenobjekt { get; set; }
		}

		#endregion

		#region Einplanung

		/// <summary>
		/// Most expensive member, set by SetRessourcen.
		/// </summary>
		private Ressource kiRess;

		/// <summary>
		/// Cheapest member, set by SetRessourcen.
		/// </summary>
		private Ressource güRess;

		private void SetRessourcen ()
		{
			// kiRess and güRess are cleared first, so only current members of the pool can be
			// reported as most expensive or cheapest.
			kiRess = null;
			güRess = null;
			// Both fields start at the first member. For each member, kiRess is replaced on a
			// strictly greater cost and güRess on a strictly smaller one, so with an empty list
			// both stay null.
			foreach (Ressource res in MemberList)
			{
				if (kiRess == null)
					kiRess = res;

				if (güRess == null)
					güRess = res;

				if (res.Kostenobjekt > kiRess.Kostenobjekt)
					kiRess = res;

				if (res.Kostenobjekt < güRess.Kostenobjekt)
					güRess = res;
			}
		}

		#endregion

		public PPS.Ressourcen.Ressource KostenintensivsteRess { get { return kiRess; } }
		public PPS.Ressourcen.Ressource GünstigsteRessource { get { return güRess; } }

		/// <summary>
		/// Verwirft alle Änderungen an diesem Objekt.
		/// </summary>
		public override void Discard ()
		{
			// A never-saved pool is deleted from the database entirely, while an existing one only
			// leaves edit mode. History is rejected in both cases.
			if (IsNew)
			{
				Delete ();
			}
			else
			{
				LeaveEditmode ();
				Modified = false;
			}

			History.Reject ();
		}



		/// <summary>
		/// Löscht das aktuelle Ressourcen-Objekt aus der Datenbank.
		/// </summary>
		/// <exception cref="System.ApplicationException" />
		public override void Delete ()
		{
			// The row must be in edit mode before deletion, and QueryEditmode throws if another
			// user holds it.
			QueryEditmode ();

			try
			{
				dbConn.BeginTransaction_OBSOLETE ();

				// Only the header row is deleted here. A ZephirConstraintException is reported as
				// the pool still being in use.
				dbConn.DeleteRow ("RessourcenHeader", "RessourcenHeaderID=" + RessourcenHeaderID.ToString ());

				dbConn.Commit_OBSOLETE ();

				// History is recorded as deleted only after the commit succeeded.
				History.Delete ();

				IsNew = false;
				Modified = false;
			}
			catch (ZephirConstraintException)
			{
				dbConn.Rollback_OBSOLETE ();
				throw new System.ApplicationException (Sprachtools.Translate ("Der Pool kann nicht gelöscht werden da er noch verwendet wird!"));
			}
			catch (System.Exception ee)
			{
				dbConn.Rollback_OBSOLETE ();

				throw new System.ApplicationException (ee.Message);
			}
		}

		/// <summary>
		/// Speichert die Daten in die Datenbank.
		/// </summary>
		public override void Save ()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE ();

				// Header and pool rows are updated in one transaction. The header update uses the
				// base fields bezeichnung and matchCode directly.
				dbConn.UpdateValues ("RessourcenHeader", "RessourcenHeaderID = " + RessourcenHeaderID.ToString (),
					 new Parameter ("aBezeichnung", bezeichnung),
					 new Parameter ("RessourcenID", ID),
					 new Parameter ("amatchCode", matchCode),
					 new Parameter ("aNummer", Nummer),
					 new Parameter ("eStatus", this.ressourcenStatus));
				dbConn.UpdateValues ("PoolRessourcen", "PoolID = " + ID.ToString (),
					 new Parameter ("aBemerkung", BeschreibungRTF),
					 new Parameter ("eBerechnung", berechnungsmethode),
					 new Parameter ("ePlanung", planungMethode),
					 new Parameter ("eTyp", (int)poolTyp),
					 new Parameter ("eResUnterTyp", kategorieID));

				// The row lock is marked modified before commit, and History.Save, IsNew and
				// Modified follow only after a successful commit.
				rowLocker.Modify ();

				dbConn.Commit_OBSOLETE ();
				History.Save ();
				IsNew = false;
				Modified = false;
			}
			catch (ZephirDuplicateEntryException)
			{
				dbConn.Rollback_OBSOLETE ();
				throw new System.ApplicationException (
					 Sprachtools.Translate ("Die Poolnummer ist bereits vergeben!\nBitte wählen Sie eine andere aus!"));
			}
			catch (ZephirIllegalOperationException ioe)
			{
				dbConn.Rollback_OBSOLETE ();
				throw new System.ApplicationException (ioe.Message);
			}
			catch (System.Exception ee)
			{
				dbConn.Rollback_OBSOLETE ();
				throw new System.ApplicationException (ee.Message);
			}
		}


		/// <summary>
		/// Sperrt die Zeile und überträgt den aktuellen DataRowVersionInfo-Wert
		/// vom Datensatz.
		/// </summary>
		/// <exception cref="WindowsControlLibrary.Base.EditmodeFailedException" />
		protected DataRowLocker CreateRowVersionInfo ()
		{
			// Builds a lock on the header row without a version hash, with the same arguments as
			// CreateDataRowLocker.
			return new DataRowLocker (User.Current, "RessourcenHeader", "RessourcenHeaderID", this.RessourcenHeaderID);
		}
		/// <summary>
		/// Sperrt die Zeile und verwendet den aktuellen Tabellenstand.
		/// </summary>
		/// <exception cref="WindowsControlLibrary.Base.EditmodeFailedException" />
		protected DataRowLocker CreateDataRowLocker ()
		{
			return new DataRowLocker (User.Current, "RessourcenHeader", "RessourcenHeaderID", this.RessourcenHeaderID);
		}
		/// <summary>
		/// Sperrt die Zeile und überträgt den angegebenen DataRowVersionInfo-Wert.
		/// </summary>
		/// <exception cref="WindowsControlLibrary.Base.EditmodeFailedException" />
		protected DataRowLocker CreateRowVersionInfo (ulong versionHash)
		{
			// Used by Load to pass the version hash read with the record.
			return new DataRowLocker (User.Current, "RessourcenHeader", "RessourcenHeaderID", this.RessourcenHeaderID, versionHash);
		}

		/// <summary>
		/// Versucht den Datensatz in den Bearbeitungsmodus zu versetzen. Sperrt
		/// den Datensatz für andere Nutzer.
		/// </summary>
		/// <exception cref="System.ApplicationException" />
		/// <seealso cref="DataLockingInfo" />
		public bool QueryEditmode ()
		{
			try
			{
				// Returns false when the locker declines without throwing. An
				// EditmodeFailedException becomes an ApplicationException naming the locking
				// user's full name.
				if (rowLocker.QueryEditmode ())
				{
					// After the lock succeeds, PoolManager.CreatePool is called for this ID before
					// true is returned.
					PoolManager.CreatePool (ID);
					return true;
				}
				else
					return false;
			}
			catch (WindowsControlLibrary.Base.EditmodeFailedException eme)
			{
				throw new System.ApplicationException (
					 Sprachtools.Translate ("Der Pool kann nicht bearbeitet werden da er bereits von {0} bearbeitet wird", eme.User.VollName)
					 );
			}
		}

		/// <summary>
		/// Entsperrt den Datensatz für andere Nutzer.
		/// </summary>
		/// <seealso cref="DataLockingInfo" />
		public void LeaveEditmode ()
		{
			rowLocker.LeaveEditmode ();
		}

		public bool Editiermodus
		{
			get
			{
				return rowLocker.Editiermodus;
			}
		}

		#region interface für ILockabledatensatz



		public virtual List<PPS.Ressourcen.Ressource> ReferenzierteObjekteLaden()
		{
			// The base class always throws, so subclasses must override this.
			throw new ZephirIllegalOperationException (Sprachtools.Translate ("Base kann nix nachladen!"));
		}

		public virtual List<PPS.Ressourcen.Ressource> ReferenziertePositionen {
			get 
			{
				throw new ZephirIllegalOperationException (Sprachtools.Translate ("Base kann nix nachladen!"));
			}
		}
		#endregion



		#region extended Properties

		/// <summary>
		/// Liefert den Typ des Pools als Enum.
		/// </summary>
		public PoolTyp PoolTyp
		{
			get
			{
				return poolTyp;
			}
		}

		#region FapObjekt

		public override FapTyp FapTyp
		{
			get
			{
				// Any PoolTyp other than Arbeitskraftpool maps to FapTyp.Maschinenpool.
				if (poolTyp != PoolTyp.Arbeitskraftpool)
					return FapTyp.Maschinenpool;
				else
					return FapTyp.Arbeitskraftpool;
			}
		}

		#endregion

		#endregion

		#region interface für IExpandable

		/// <summary>
		/// Rechnet die Kosten aus dem Stamm aus.
		/// </summary>
		public override Kostenobjekt GetNeueKostenAusStamm ()
		{
			// Goes through the Kostenobjekt getter, so each call recalculates from the current
			// members.
			return Kostenobjekt;
		}


		#endregion


		private PPS.Planung.Technologien.Logging.HistoryLogHelper histLogHelper;
	}

	public class PoolBaseEinplanungszeitComparer : System.Collections.IComparer
	{
		public int Compare (object x, object y)
		{
			// Sorts ascending by earliest start date. An argument that is not a boxed
			// BestFitMember makes the unboxing cast throw.
			return System.DateTime.Compare (((PoolBase.BestFitMember)x).FrühestAnfangsdatum, ((PoolBase.BestFitMember)y).FrühestAnfangsdatum);
		}
	}

	public class PoolBaseKostenObjektComparer : System.Collections.IComparer
	{
		public int Compare (object x, object y)
		{
			PoolBase.BestFitMember xMember = (PoolBase.BestFitMember)x;
			PoolBase.BestFitMember yMember = (PoolBase.BestFitMember)y;

			// Compares the cost of the member's resource rather than the struct's own Kostenobjekt
			// property. If either cost is null, the pair counts as equal; otherwise the cheaper
			// member sorts first.
			Kostenobjekt xKO = xMember.Ressource.Kostenobjekt;
			Kostenobjekt yKO = yMember.Ressource.Kostenobjekt;

			if (xKO == null || yKO == null)
				return 0;

			if (xKO < yKO)
				return -1;
			if (xKO > yKO)
				return 1;
			else
				return 0;
		}
	}
}
