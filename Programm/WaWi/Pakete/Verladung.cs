/*
 * Represents one loading record (table verladung) that groups several Sendung3 shipments for one
 * master customer, and moves it between the object and the database. A record is either inserted
 * at once by a constructor, so it has an ID and a row locker, or loaded together with its
 * shipments, positions and row locker. Edits go through QueryEditmode, then setters that mark the
 * record modified, then Save, which writes the row and its shipments in one transaction.
 * Per-customer shipment-number prefixes and the running record number are reserved in the
 * database, and Delete releases them again; Discard calls Delete for a freshly created record.
 * Withdrawals and returns of single storage objects, shipment ordering and delivery-note print
 * data are handled here as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FormularModul;
using Logistik.Transportdienste;
using WaWi.Artikel.Lagerverwaltung;
using Lagerhistory = WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner;
using WaWi.Pakete;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using Fenvito.Dal.Schema;


namespace WaWi.Pakete
{
	//WICHTIG: Die Verladung kann keinem Kunden zugewiesen werden, sondern es wird der Masterkunde einer Versandadresse, bzw des Kunden ermittelt
	public class Verladung : ILockableDatensatz, IDatabaseRow
	{
		/// <summary>
		/// Key under which the running record number is drawn, set and released in Laufnummer; it
		/// is also translated as the label in KonkurrierendeBelegeErmitteln.
		/// </summary>
		private const string lfdNrBez = "Verladung";
		private bool archiviert;
		/// <summary>
		/// Delivery notes keyed first by shipment ID and then by position ID, as filled by
		/// LadeLieferscheine.
		/// </summary>
		private SortedList<int, System.Collections.Generic.SortedList<int, Sendung3Lieferschein>> lieferscheine = new SortedList<int, System.Collections.Generic.SortedList<int, Sendung3Lieferschein>>();
		private DbConnection dbConn;
		private Belege.WaWiEinrichtung.WaWiEinrichtung wawieinrichtung;

		/// <summary>
		/// dbJahr, dbKundeID, dbNummPrä and dbNummer hold the values last read from or written to
		/// the row; Delete releases the reservations made under these values, not under the
		/// possibly edited current ones.
		/// </summary>
		private int dbJahr;
		private int dbKundeID;
		private int dbNummPrä;
		private long dbNummer;
		private string empfängernummer = "";
		private string frachtführerNr = "";
		private bool geliefert;
		private int id;
		public bool IstGelöscht;
		private int jahr;
		/// <summary>
		/// lieferKennung and lhSchlüssel share the single eschluessel column; see Load and Save for
		/// the bit layout.
		/// </summary>
		private VDAlieferungskennung lieferKennung = VDAlieferungskennung.Standard;
		private VDAlagerhalterSchlüssel lhSchlüssel = VDAlagerhalterSchlüssel.DurchLieferant;
		private Kunde masterKunde;
		private string masterKundeFirmBez = "";
		private int masterKundeID;
		private int masterKundeNummer;
		/// <summary>
		/// Set through SetModified by the setters; Save writes an existing record only while this
		/// is set.
		/// </summary>
		private bool modified;
		private long nummer;
		private string notiz = "";
		private string sendernummer = "";
		private int sendungsnummerPräfix;
		private List<Sendung3> sendungen = new List<Sendung3>();
		private Hashtable artikelCache = new Hashtable();
		private int transportdienstID;
		private Transportdienst transportdienst;
		private DataRowLocker rowLocker;
		private string transportdienstBez = "";
		private string transportdienstMatch = "";
		private int übertragungsnummer;
		private DateTime übertragungsdatum = DateTime.MinValue;
		/// <summary>
		/// Shipments that the next successful Save deletes inside its transaction; the list is
		/// cleared only after commit.
		/// </summary>
		private List<Sendung3> zuLöschendeSendungen = new List<Sendung3>();
		private bool gedruckt;
		/// <summary>
		/// True for a record that a constructor inserted at once; while it is set, Discard deletes
		/// the whole row instead of reverting it.
		/// </summary>
		private bool neuErzeugt;


		#region Konstruktoren

		/// <summary>
		/// All constructors and GetBySendung3ID pass through here to bind the current user's
		/// database connection and the WaWi settings used for stock withdrawal.
		/// </summary>
		private Verladung()
		{
			dbConn = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;
			wawieinrichtung = Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
		}

		/// <summary>
		/// Year comes from the database server's date. Save runs first so the row gets an ID and a
		/// row locker before the first shipment is created; the parameter value itself is not read.
		/// </summary>
		public Verladung(bool neu) : this()
		{
			//Paket erzeugen und direkt als neu speichern
			jahr = dbConn.GetDate().Year;
			Save();
			neuErzeugt = true;

			ErzeugeSendung();
		}

		public Verladung(Kunde MasterKunde) : this()
		{
			jahr = dbConn.GetDate().Year;
			// Setting the master customer before Save stores its ID with the insert; Save passes
			// its edit-mode check because the record is still new.
			this.MasterKunde = MasterKunde;
			Save();
			neuErzeugt = true;
		}

		/// <summary>
		/// Load fills the fields and shipments, and Init loads positions, creates the row locker
		/// and renumbers; each shipment then runs its consistency check. An unknown ID ends in an
		/// ApplicationException from Load.
		/// </summary>
		public Verladung(int ID) : this()
		{
			Load(ID, 0);
			Init();

			foreach (var sendung in sendungen)
				sendung.Konsistenzcheck();
		}

		#endregion

		#region Eigenschaften

		public VDAlagerhalterSchlüssel LagerhalterSchlüssel
		{
			get => lhSchlüssel;
			set
			{
				// Only a real change marks the record modified, so assigning the current value
				// gives Save nothing to write; the other setters follow the same pattern.
				if (value != lhSchlüssel)
				{
					lhSchlüssel = value;
					SetModified();

					return;
				}
			}
		}


		public VDAlieferungskennung Lieferungskennung
		{
			get => lieferKennung;
			set
			{
				if (value != lieferKennung)
				{
					lieferKennung = value;
					SetModified();

					return;
				}
			}
		}
		
		public Kunde MasterKunde
		{
			get
			{
				// Loaded lazily from the stored ID; a failed load leaves the cache null, so the
				// load is tried again on the next read.
				if (masterKunde == null && masterKundeID > 0)
					try
					{
						masterKunde = new Kunde(masterKundeID);
					}
					catch
					{
						masterKunde = null;
					}

				return masterKunde;
			}
			set
			{
				//Master löschen falls null übergeben wird
				if (masterKundeID != 0 && value == null)
				{
					masterKundeID = 0;
					masterKunde = null;
					masterKundeFirmBez = "";
					masterKundeNummer = 0;
					SetModified();

					return;
				}

				if (value != null)
				{
					// Only a change of ID marks the record modified, but the cached name and
					// number are refreshed from the passed object on every assignment.
					if (masterKundeID != value.ID)
					{
						masterKundeID = value.ID;
						SetModified();
					}

					masterKunde = value;
					masterKundeFirmBez = value.FirmBez1;
					masterKundeNummer = value.Nummer;
				}
			}
		}

		public DateTime Übertragungsdatum
		{
			get => übertragungsdatum;
			set
			{
				if (value != übertragungsdatum)
				{
					übertragungsdatum = value;
					SetModified();
				}
			}
		}
		/// <summary>
		/// Same pattern as MasterKunde: lazy load that is retried after a failure, null clears the
		/// ID with cached name and match code, and only an ID change marks the record modified.
		/// </summary>
		public Transportdienst Transportdienst
		{
			get
			{
				if (transportdienst == null && transportdienstID > 0)
					try
					{
						transportdienst = new Transportdienst(transportdienstID);
					}
					catch
					{
						transportdienst = null;
					}

				return transportdienst;
			}
			set
			{
				//Transportdienst löschen falls null übergeben wird
				if (transportdienstID != 0 && value == null)
				{
					transportdienstID = 0;
					transportdienst = null;
					transportdienstBez = "";
					transportdienstMatch = "";
					SetModified();

					return;
				}

				if (value != null)
				{
					if (transportdienstID != value.ID)
					{
						transportdienstID = value.ID;
						SetModified();
					}

					transportdienst = value;
					transportdienstBez = value.Bezeichnung;
					transportdienstMatch = value.MatchCode;
				}
			}
		}

		/// <summary>
		/// Read-only view; shipments are added through ErzeugeSendung or InsertIntoSendungen and
		/// removed through SofortLöschen or Discard.
		/// </summary>
		public IList<Sendung3> Sendungen => sendungen.AsReadOnly();
		internal SortedList<int, System.Collections.Generic.SortedList<int, Sendung3Lieferschein>> Lieferscheine => lieferscheine;

		/// <summary>
		///     Gibt an ob die Versanddomain archiviert ist
		/// </summary>
		public bool Archiviert
		{
			get => archiviert;
			set
			{
				if (value != archiviert)
				{
					archiviert = value;
					SetModified();
				}
			}
		}

		/// <summary>
		/// Reads the row locker, which exists only after Init or after the insert in Save.
		/// </summary>
		public bool Editiermodus => rowLocker.Editiermodus;

		/// <summary>
		///     Ist die Versanddomain gedruckt worden
		/// </summary>
		public bool Gedruckt
		{
			get => gedruckt;
			set
			{
				if (value != gedruckt)
				{
					gedruckt = value;
					SetModified();
				}
			}
		}

		public bool Geliefert
		{
			get => geliefert;
			set
			{
				if (value != geliefert)
				{
					geliefert = value;
					SetModified();
				}
			}
		}

		public bool IsNew => id == 0;
		public bool Modified => modified;

		public int ID => id;

		/// <summary>
		///     Jahr der Sendung. Für Sendungsnummern, usw.
		///     Jahr für den Tourenplan, LFS, usw. wird aus dem Übertragungsdatum abgeleitet.
		/// </summary>
		public int Jahr
		{
			get => jahr;
			set
			{
				if (value != jahr)
				{
					jahr = value;
					SetModified();
				}
			}
		}

		public int MasterKundenID
		{
			get => masterKundeID;
			set
			{
				// Unlike MasterKunde, this setter does not mark the record modified; it only drops
				// the cached name, number and object. KonsistenzcheckMasterKundeSpeichern and
				// LoadKundenIDneu rely on that.
				if (value != masterKundeID)
				{
					masterKundeID = value;
					masterKundeFirmBez = "";
					masterKundeNummer = 0;
					masterKunde = null;
				}
			}
		}

		public int MasterKundeNummer => masterKundeNummer;

		/// <summary>
		///     Nummernpräfix der Sendungen
		/// </summary>
		public int SendungsnummerPräfix
		{
			get => sendungsnummerPräfix;
			set
			{
				if (value != sendungsnummerPräfix)
				{
					sendungsnummerPräfix = value;
					SetModified();
				}
			}
		}

		public int TransportdienstID
		{
			get => transportdienstID;
			set
			{
				// Does not mark the record modified either; only the cached carrier data is
				// dropped.
				if (value != transportdienstID)
				{
					transportdienstID = value;
					transportdienstBez = "";
					transportdienstMatch = "";
					transportdienst = null;
				}
			}
		}
		
		public int Übertragungsnummer
		{
			get => übertragungsnummer;
			set
			{
				if (value != übertragungsnummer)
				{
					übertragungsnummer = value;
					SetModified();
				}
			}
		}

		/// <summary>
		///     laufende Sendungsnummer
		/// </summary>
		public long Nummer
		{
			get => nummer;
			set
			{
				if (value != nummer)
				{
					nummer = value;
					SetModified();
				}
			}
		}

		public string Empfängernummer
		{
			get => empfängernummer;
			set
			{
				if (value != empfängernummer)
				{
					empfängernummer = value;
					SetModified();
				}
			}
		}

		public string FrachtführerNr
		{
			get => frachtführerNr;
			set
			{
				if (value != frachtführerNr)
				{
					frachtführerNr = value;
					SetModified();
				}
			}
		}

		public string MasterKundeBez => masterKundeFirmBez;

		/// <summary>
		///     Im Feld Notiz kann z.B der Lieferschein des Kunden eingetragen werden, für den Master ist aber der Status im Register,
		///     bzw. das Archivieren von Bedeutung
		/// </summary>
		public string Notiz
		{
			get => notiz;
			set
			{
				if (value != notiz)
				{
					notiz = value;
					SetModified();
				}
			}
		}

		public string Sendernummer
		{
			get => sendernummer;
			set
			{
				if (value != sendernummer)
				{
					sendernummer = value;
					SetModified();
				}
			}
		}

		public string TransportdienstBez => transportdienstBez;
		public string TransportdienstMatchCode => transportdienstMatch;

		#endregion

		#region Methoden

		public void AktualisiereSendungenModified()
		{
			// Lifts a change in any shipment up to the record so Save does not skip it; the scan
			// stops at the first modified shipment.
			if (Modified)
				return;

			foreach (var sendung in sendungen)
				if (sendung.Modified)
				{
					SetModified();

					return;
				}
		}

		private void AusbuchbarePackmittelZuListe(Sendung3Position Pos, List<Sendung3Position> Liste)
		{
			// Adds Pos itself, then recurses only into children flagged PackmittelAusbuchbar;
			// children below an unflagged child are not visited.
			Liste.Add(Pos);

			foreach (var pos in Pos.Positionen)
				if (pos.PackmittelAusbuchbar)
					AusbuchbarePackmittelZuListe(pos, Liste);
		}

		/// <summary>
		///     Wird nur zum Speichern benötigt, liefert einmalig einen gültigen Präfix, der in der Datenbank reserviert wird
		/// </summary>
		public bool CheckSendungsnummer()
		{
			// Without a master customer there is no per-customer number range, so the check
			// passes.
			if (masterKundeID == 0)
				return true;

			if (sendungsnummerPräfix == 0)
			{
				// First tries the number after the one stored for this customer and year. For
				// example, a stored 41 gives 42 if no other record of that customer uses 42;
				// otherwise the gap search in GetNächsteSendungsnummer decides.
				var aktuellePräfixnummer = VDAhelper.LadeGPSendungsnummer(masterKundeID, jahr);

				if (IstSendungsnummerFrei(aktuellePräfixnummer + 1, masterKundeID, jahr))
					sendungsnummerPräfix = aktuellePräfixnummer + 1;
				else
					sendungsnummerPräfix = GetNächsteSendungsnummer(masterKundeID, jahr);

				// Keeps the prefix within 1..999999, so 0 becomes 1 and 1000000 becomes 999999.
				sendungsnummerPräfix = Math.Max(1, Math.Min(999999, sendungsnummerPräfix));

				var res = VDAhelper.SpeichereGPSendungsnummer(sendungsnummerPräfix, masterKundeID, jahr);

				// Only a stored reservation updates the db* fields, so that Delete later releases
				// this prefix.
				if (res)
				{
					dbNummPrä = sendungsnummerPräfix;
					dbJahr = jahr;
					dbKundeID = masterKundeID;
				}

				return res;
			}

			// An existing prefix is only checked for collisions, not reserved again.
			return IstSendungsnummerFrei(sendungsnummerPräfix, masterKundeID, jahr);
		}

		public void ClearArtikelCache() => artikelCache.Clear();

		public void Delete()
		{
			// The flag means a rollback is still due; it is cleared right after commit, so an
			// exception in any of the deletes rolls the transaction back.
			var erfolg = true;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.DeleteRow("verladung", "verladungid=" + ID);
				
				// Releases the prefix and running number under the values last stored; see
				// dbNummPrä.
				VDAhelper.LöscheGPSendungsnummer(dbNummPrä, dbKundeID, dbJahr);
				Laufnummer.LöscheNummer(lfdNrBez, dbNummer);

				dbConn.Commit_OBSOLETE();
				erfolg = false;
				// Resetting the ID makes IsNew true again, and IstGelöscht tells callers that the
				// row is gone.
				id = 0;
				IstGelöscht = true;
			}
			finally
			{
				if (erfolg)
					dbConn.Rollback_OBSOLETE();
			}
		}

		public void EinzelobjektEntnehmen(LagerEinzelobjekt Leo, decimal Menge, string VerladungNummer)
		{
			// Both branches clear the production-order link, so the withdrawn stock is no longer
			// tied to an order position.
			Leo.FertigungsauftragpositionID = 0;
			
			// A partial quantity splits the object. For example, Leo.Menge 10 and Menge 4 saves a
			// new object holding 4, which is withdrawn, and leaves 6 in Leo. Otherwise the whole
			// object is withdrawn with its full quantity.
			if (Menge < Leo.Menge)
			{
				var leoNeuesEntnahme = new LagerEinzelobjekt(Leo);

				leoNeuesEntnahme.Menge = Menge;
				Leo.Menge -= Menge;

				leoNeuesEntnahme.Save();
				Leo.Save();

				EinzelobjektEntnehmenIntern(Menge, leoNeuesEntnahme, Leo, VerladungNummer);
			}
			else
			{
				Leo.FertigungsauftragpositionID = 0;

				EinzelobjektEntnehmenIntern(Leo.Menge, Leo, null, VerladungNummer);
			}
		}

		private void EinzelobjektEntnehmenIntern(decimal Menge, LagerEinzelobjekt LeoEntnahme,
			LagerEinzelobjekt leoLager,
			string VerladungNummer)
		{
			// Books the movement as a loading in the shipping area under the given record number,
			// then takes the quantity out of the object's variant and storage place using the
			// configured storage strategy.
			var Bewegungsobjekt = new Lagerhistory.Bewegungsobjekt(Lagerhistory.Bewegungsobjekt.VERLADUNG,
				VerladungNummer, 0, 0, Lagerhistory.Bewegungsbereich.Versand);

			Lagerverwaltung.Auslagern_PPS(Artikel.Artikelstamm.Variante.Load(LeoEntnahme.VariantenID), LagerManager.GetLagerPlatz(LeoEntnahme.LagerplatzID),
				Menge, Bewegungsobjekt, LeoEntnahme, LEOTyp.Bestand, wawieinrichtung.Lagerhaltungsstrategie, true);
		}

		private void EinzelobjektZurückgeben(LagerEinzelobjekt RückgabeLEO,
			LagerEinzelobjekt EinlagerLEO, decimal Menge,
			WindowsControlLibrary.SpecialControls.Einheiten.Einheit LagerEinheit)
		{
			RückgabeLEO.FertigungsauftragpositionID = 0;

			// A partial return moves Menge from RückgabeLEO to EinlagerLEO, which is created as a
			// copy with quantity 0 when none is given. For example, 10 and Menge 3 leaves 7 and
			// puts 3 into the other object. Otherwise only RückgabeLEO is saved with its link
			// cleared.
			if (Menge < RückgabeLEO.Menge)
			{
				if (EinlagerLEO == null)
				{
					EinlagerLEO = new LagerEinzelobjekt(RückgabeLEO);
					EinlagerLEO.Menge = 0;
				}

				EinlagerLEO.FertigungsauftragpositionID = 0;

				RückgabeLEO.Menge -= Menge;
				EinlagerLEO.Menge += Menge;

				RückgabeLEO.Save();
				EinlagerLEO.Save();
			}
			else
			{
				RückgabeLEO.Save();
			}
		}

		/// <summary>
		/// Lock on this record's row for the current user; it needs the ID, so it is created in
		/// Init or right after the insert in Save.
		/// </summary>
		private DataRowLocker ErzeugeDataRowLocker() => new DataRowLocker(User.Current, "verladung", "verladungid", id);

		public Sendung3 ErzeugeSendung()

		{
			Sendung3 sendung = null;
			var erfolg = false;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// The new shipment gets the postfix after the highest one and the position after
				// the last. For example, postfixes 1, 2 and 5 on three shipments give postfix 6
				// and position 4.
				sendung = new Sendung3(this, GetHöchsteSendungsnummer() + 1, sendungen.Count + 1);
				erfolg = InsertIntoSendungen(sendung);
			}
			finally
			{
				// Commits only when the shipment went into the list; a duplicate ID or an
				// exception rolls back, and null is returned.
				if (erfolg)
					dbConn.Commit_OBSOLETE();
				else
					dbConn.Rollback_OBSOLETE();
			}

			return erfolg ? sendung : null;
		}

		/// <summary>
		///     Gibt Positionen zurück die Packmittel sind, sie sich nicht im Einbauzustand befinden, Stamm sind und noch nicht
		///     entpackt sind
		///     P A C K M I T T E L - S T A M M R E C H N U N G
		/// </summary>
		public List<Sendung3Position> GetAusbuchbarePackmittel()
		{
			var res = new List<Sendung3Position>();

			// Starts from top-level positions flagged PackmittelAusbuchbar and collects their
			// flagged descendants below them.
			foreach (var sendung in Sendungen)
				foreach (var pos in sendung.Positionen)
					if (pos.PackmittelAusbuchbar)
						AusbuchbarePackmittelZuListe(pos, res);

			return res;
		}

		public int GetHöchsteSendungsnummer()
		{
			// Returns 0 when there are no shipments, so the first shipment gets postfix 1.
			if (sendungen == null)
				return 0;

			var max = 0;

			foreach (var sendung in sendungen)
				if (sendung.NummerPostfix > max)
					max = sendung.NummerPostfix;

			return max;
		}

		/// <summary>
		///     Versucht eine neue, noch nie gebrauchte Sendungsnummer zu finden, wenn dies nicht gelingt, wird die nächste
		///     freigewordene Nummer verwendet..
		/// </summary>
		public int GetNächsteSendungsnummer(int GPid, int Jahr)
		{
			// A number counts as used if its record is in this year, or in the previous year with
			// a shipment handed over within the last 366 days. A shipment not yet handed over
			// (minimum date) counts if it was changed within that window.
			var tagangezogen = DbConnection.Current.GetDate().AddDays(-366);

			var SqlSendungen = "SELECT DISTINCT v.sendungsnummer " +
			                   "FROM verladung v " +
			                   "JOIN sendung3 s ON s.verladungid=v.verladungid " +
			                   $"WHERE v.kundeID = {GPid} AND (v.jahr ={Jahr}" +
			                   $" OR (v.jahr = {Jahr - 1} AND" +
			                   " (( s.dtuebergabe >='" + DbTools.DateTimeToDBValue(tagangezogen) +
			                   "' AND s.dtuebergabe <> '0001-01-01 00:00:00')" +
			                   "OR(s.dtuebergabe = '0001-01-01 00:00:00' AND s.dtgeaendert >='" + DbTools.DateTimeToDBValue(tagangezogen) + "'))))";

			var list = new List<int>();

			using (var r = DbConnection.Current.getResultReaderEx(SqlSendungen))
			{
				while (r.Read())
				{
					// NULL numbers are read as 0, and duplicates are skipped.
					var nr = r.GetNullsafeInt("sendungsnummer", 0);

					if (!list.Contains(nr))
						list.Add(nr);
				}
			}

			var neu = 0;

			list.Sort();

			// Candidates 1 to Count-1 are tested against the sorted list. For example, [1,2,4,5]
			// yields 3 and [5,7] yields 1, while [2] has no candidate and falls through to 3.
			for (var i = 1; i < list.Count; i++)
				if (!list.Contains(i))
				{
					neu = i;

					break;
				}

			// Without a gap the number after the highest used one is taken. With an empty list the
			// result is 1.
			if (neu == 0)
				if (list.Count > 0)
					neu = list[list.Count - 1] + 1;
				else
					neu = 1;

			return neu;
		}

		public Sendung3 GetSendung(int SendungID)
		{
			// An ID of 0 is treated as not found.
			if (sendungen == null || SendungID == 0)
				return null;

			foreach (var sendung in sendungen)
				if (sendung.ID == SendungID)
					return sendung;

			return null;
		}

		private void Init()
		{
			// Positions are loaded into the shipments that Load already read, and only then are
			// they renumbered.
			Sendung3Position.LadePositionen(this);

			rowLocker = ErzeugeDataRowLocker();
			PositionsnummernNeuVergeben();
		}

		public bool InsertIntoSendungen(Sendung3 Sendung)
		{
			// Rejects a shipment whose ID is already in the list.
			foreach (var sendung in sendungen)
				if (sendung.ID == Sendung.ID)
					return false;

			// Scans from the end and inserts after the last shipment with a smaller position
			// number, which keeps the list ordered. For example, positions [1,2,4] plus a new 3
			// give [1,2,3,4]; if no position is smaller, the shipment goes to the front.
			for (var i = sendungen.Count - 1; i >= 0; i--)

				if (sendungen[i].Positionsnummer < Sendung.Positionsnummer)
				{
					sendungen.Insert(i + 1, Sendung);

					return true;
				}

			sendungen.Insert(0, Sendung);

			return true;
		}

		public bool IstNummerEindeutig(long Nummer)
		{
			// Excludes this record itself, so a saved record does not collide with its own number.
			using (var r = dbConn.getResultReaderEx("SELECT verladungid FROM verladung WHERE nummer= " + Nummer
			                                        + " AND NOT verladungid=" + id))
				if (r.Read())
					return false;

			return true;
		}

		/// <summary>
		///     Gibt an, ob die Sendungsnummer beim Geschäftspartner im Jahr, bzw. in den letzten 366 Tagen des Vorjahres, noch frei ist
		/// </summary>
		/// <param name="Nummer">Sendung Nr.</param>
		public bool IstSendungsnummerFrei(int Nummer, int GPid, int Jahr)
		{
			var tagangezogen = DbConnection.Current.GetDate().AddDays(-366);

			// Uses the same time window as GetNächsteSendungsnummer, but restricted to the given
			// number and excluding this record; the number is free when no row matches.
			var SqlSendungen = "SELECT DISTINCT v.sendungsnummer " +
			                   "FROM verladung v " +
			                   "JOIN sendung3 s ON s.verladungid=v.verladungid " +
			                   $"WHERE v.kundeID = {GPid}  AND v.verladungid <> {id} AND v.sendungsnummer = {Nummer} AND (v.jahr ={Jahr}" +
			                   $" OR (v.jahr = {Jahr - 1} AND" +
			                   " ((s.dtuebergabe >='" + DbTools.DateTimeToDBValue(tagangezogen) +
			                   "' AND s.dtuebergabe <> '0001-01-01 00:00:00') OR (s.dtuebergabe = '0001-01-01 00:00:00' AND s.dtgeaendert >='" +
			                   DbTools.DateTimeToDBValue(tagangezogen) + "'))))";

			using (var r = DbConnection.Current.getResultReaderEx(SqlSendungen))
				return !r.Read();
		}

		internal void KonsistenzcheckMasterKundeSpeichern(int NeuMasterKundeID)
		{
			// The direct UPDATE below already stores the customer, so the previous modified state
			// is restored afterwards.
			var ok = modified; //wird in folge auf unnötig gesetzt

			MasterKundenID = NeuMasterKundeID;
			// The setter cleared the cached name and number; they are refilled from the business
			// partner, with the number returned by ref.
			masterKundeFirmBez = Geschäftspartner.Geschäftspartner.FirmenBezeichnung(NeuMasterKundeID, ref masterKundeNummer);

			// ID 0 is stored as NULL, the same way Save writes a record without a customer.
			if (NeuMasterKundeID == 0)
				dbConn.nonquery("UPDATE verladung SET kundeid=NULL WHERE verladungid=" + id);
			else
				dbConn.nonquery("UPDATE verladung SET kundeid=" + NeuMasterKundeID + " WHERE verladungid=" + id);

			modified = ok;
		}

		public void LadeLieferscheine()

		{
			// Replaces the whole map. Shipments with an entry are flagged as loaded with delivery
			// notes, and then every shipment assigns its notes.
			lieferscheine = Sendung3Lieferschein.GetLieferscheine(this);

			foreach (var sendung in sendungen)
			{
				if (lieferscheine.TryGetValue(sendung.ID, out var list)) //Liste ist nach PositionsID sortiert
					sendung.SetLieferscheinBeimLaden();

				sendung.LieferscheinZuweisen();
			}
		}

		/// <summary>
		///     Lädt die Sendungen
		/// </summary>
		/// <param name="Neuladen">wenn true wird immer aus der Datenbank geladen, ansonsten wird geprüft ob Sendungen null ist</param>
		public void LadeSendungen(bool Neuladen)
		{
			// Neuladen forces a reload; otherwise only a null list is loaded.
			if (Neuladen || sendungen == null)
				sendungen = Sendung3.LadeSendungen(this);
		}

		public void LeaveEditmode()
		{
			if (rowLocker != null)
			{
				rowLocker.LeaveEditmode();
			}
		}

		private void Load(int verladungID, int SendungID)
		{
			// val is either a WHERE clause on the record ID or, for a shipment ID, a JOIN that
			// selects the record owning that shipment. Both forms accept the extra AND condition
			// appended below.
			var val = verladungID > 0
				          ? "WHERE v.verladungid=" + verladungID
				          : "JOIN sendung3 s ON v.verladungid=s.verladungid AND s.sendung3id=" + SendungID;

			//Wegen einer alten Datenbankschemafehlers waren nicht alle Domains mit ihrem Kunden verknüpft
			//Prüfen ob alle passen!
			using (var r = dbConn.getResultReaderEx("SELECT v.kundeid,m.masterid " +
			                                        "FROM verladung v " +
			                                        "LEFT JOIN vdamasterkunde m ON m.kundeid=v.kundeid " +
			                                        val +
			                                        " AND v.kundeid IS NOT NULL"))
			{
				// A customer without a master entry is handed to VDAhelper.SetMaster, and a record
				// that points at a non-master customer is moved to its master; the following query
				// then reads the corrected kundeid.
				if (r.Read() && !r.IsDBNull("kundeid"))
				{
					if (r.IsDBNull("masterid"))
					{
						VDAhelper.SetMaster(new Kunde(r.GetInt32("kundeid")));
					}
					else if (r.GetInt32("masterid") != r.GetInt32("kundeid"))
					{
						// The UPDATE text follows the shape of val: with the WHERE clause SET
						// comes first, while with the JOIN the SET has to follow the join.
						if (verladungID > 0)
							dbConn.nonquery("UPDATE verladung v SET v.kundeid=" + r.GetInt32("masterid") + " " + val);
						else
							dbConn.nonquery("UPDATE verladung v " + val + " SET v.kundeid=" + r.GetInt32("masterid"));
					}
				}
			}

			using (var r = dbConn.getResultReaderEx("SELECT v.*, k.afirm1, k.nummer AS knummer, " +
			                                        "t.abezeichnung AS tbez, t.amatchcode AS tmatch " +
			                                        "FROM verladung v " +
			                                        "LEFT JOIN kunden k ON k.kundenid=v.kundeid " +
			                                        "LEFT JOIN transportdienste t ON t.gltransportdienstid=v.transportdienstid " +
			                                        val))
			{
				// An unknown ID, or a shipment without a record, ends in a translated
				// ApplicationException.
				if (!r.Read())
					throw new ApplicationException(Sprachtools.Translate("Verladung nicht gefunden", new object[0]));

				id = r.GetInt32("verladungid");
				masterKundeID = r.GetNullsafeInt("kundeid", 0);
				notiz = r.GetString("abeschreibung");
				nummer = r.GetInt64("nummer");
				empfängernummer = r.GetString("aempfnr");
				sendernummer = r.GetString("asendnr");
				geliefert = r.GetInt16("bgeliefert") == 1;
				übertragungsdatum = r.GetDateTime("dtuebertragung");
				übertragungsnummer = r.GetInt32("uebertragungsnummer");
				frachtführerNr = r.GetString("afrachtfnr");
				// eschluessel packs two keys: the low two bits are the storage-keeper key and the
				// remaining bits are the delivery code. For example, 6 gives storage key 2 and
				// delivery code 1; Save packs them back the same way.
				lhSchlüssel = VDAlagerhalterSchlüssel.GetByID(3 & r.GetInt16("eschluessel"));
				lieferKennung = VDAlieferungskennung.GetByID(r.GetInt16("eschluessel") >> 2);
				archiviert = r.GetInt16("barchiv") == 1;
				gedruckt = r.GetInt16("bgedruckt") == 1;
				masterKundeFirmBez = r.GetNullsafeString("afirm1");
				masterKundeNummer = r.GetNullsafeInt("knummer", 0);
				jahr = r.GetInt32("jahr");
				sendungsnummerPräfix = r.GetInt32("sendungsnummer");
				transportdienstID = r.GetNullsafeInt("transportdienstid", 0);
				transportdienstBez = r.GetNullsafeString("tbez");
				transportdienstMatch = r.GetNullsafeString("tmatch");

				//DB-Stand merken, um Reservierungen beim Löschen zurückzusetzen
				dbNummPrä = sendungsnummerPräfix;
				dbJahr = jahr;
				dbKundeID = masterKundeID;
				dbNummer = nummer;
			}

			// Shipments are loaded last because Sendung3.Load receives this record with its fields
			// already set.
			sendungen = Sendung3.Load(this);
		}

		/// <summary>
		///     Der MasterKunde kann nachträglich geändert werden, daher muss der KundenID auch neu geladen werden da
		///     das Laden des Masterkunden auf dieser Basis funktioniert
		/// </summary>
		public void LoadKundenIDneu()

		{
			var nID = 0;

			// A NULL kundeid counts as 0. Only a differing ID is applied, through the setter that
			// drops cached data without marking the record modified.
			using (var r = DbConnection.Current.getResultReaderEx("SELECT kundeid FROM verladung WHERE verladungid=" + id))
				if (r.Read() && !r.IsDBNull("kundeid"))
					nID = r.GetInt32("kundeid");

			if (nID != masterKundeID)
				MasterKundenID = nID;
		}

		/// <summary>
		///     Gibt an ob es in dieser Domain keine andere Sendung gibt deren Nummerpostfix gleich dem von Sendung ist
		/// </summary>
		/// <returns>true wenn eindeutig</returns>
		public bool NummerPostfixEindeutig(Sendung3 Sendung)
		{
			// Compares by reference so that the shipment itself is skipped.
			foreach (var sendung in sendungen)
				if (sendung != Sendung && sendung.NummerPostfix == Sendung.NummerPostfix)
					return false;

			return true;
		}

		public void PositionsnummernNeuVergeben()
		{
			// Numbers the shipments 1..n in list order and lets each renumber its own positions,
			// so moves made by VerschiebePositionIndex take effect here.
			for (var i = 0; i < sendungen.Count; i++)
			{
				sendungen[i].Positionsnummer = i + 1;
				sendungen[i].PositionsnummernNeuVergeben();
			}
		}

		public bool QueryEditmode()
		{
			// Returns false without a row locker; otherwise it requests the lock and reloads the
			// record on success.
			return rowLocker != null && QueryEditmode(true);
		}

		private bool QueryEditmode(bool Reload)
		{
			try
			{
				// After the lock is granted, the record is reloaded so edits start from the
				// current database state. Another user's lock becomes an ApplicationException
				// naming that user.
				if (rowLocker.QueryEditmode())
				{
					if (Reload)
						Load(ID, 0);

					return true;
				}
				else
					return false;
			}
			catch (EditmodeFailedException ex)
			{
				throw new ApplicationException(Sprachtools.Translate("Die Sendung, bzw. Verladung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird",
					ex.User.VollName));
			}
		}

		/// <summary>
		///     Verwirft alle Änderungen und lädt den Datensatz aus der Datenbank
		///     Wenn die Domain neu ist wird sie VOLLKOMMEN aus der Datenbank gelöscht
		/// </summary>
		public void Discard()

		{
			// A new or freshly created record is deleted completely together with its
			// reservations. Otherwise each shipment reverts itself, and those that report Deleted
			// are removed; iterating backwards keeps the indices valid while removing.
			if (IsNew || neuErzeugt)
				Delete();
			else
				for (var i = sendungen.Count - 1; i >= 0; i--)
				{
					var sendung = sendungen[i];

					sendung.Discard();

					if (sendung.Deleted)
						sendungen.RemoveAt(i);
				}

			modified = false;
		}

		public void Save()

		{
			// Existing records are saved only while in edit mode. Short-circuit evaluation means a
			// new record, which has no row locker yet, never reads Editiermodus.
			if (IsNew == false && Editiermodus == false)
				return;

			// A save with no changes ends the freshly created state, so a later Discard reverts
			// instead of deleting.
			if (!modified)
				neuErzeugt = false;

			// Remembers whether this call started with a new record, so the error path can tell
			// whether the insert had already assigned an ID.
			var isnew = IsNew;

			if (modified || IsNew)
			{
				try
				{
					dbConn.BeginTransaction_OBSOLETE();

					// Only existing records renumber and save their shipments; the insert path
					// writes the row alone.
					if (!IsNew)
						PositionsnummernNeuVergeben();

					// The running number is drawn only once. The number plus one is then stored
					// under the key, so 1200 stores 1201.
					if (nummer == 0)
					{
						nummer = long.Parse(Laufnummer.GetLaufendeNummer(lfdNrBez, Tables.Verladung,
							Tables.Verladung.Nummer));

						var aktuelleZählung = nummer + 1;
						Laufnummer.SetNummer(aktuelleZählung.ToString(), lfdNrBez); //damit beim Discard nicht auch der Zähler zurückgesetzt wird
					}

					var param = new Parameter[]
					{
						masterKundeID == 0
							? new Parameter("kundeid", null)
							: new Parameter("kundeid", masterKundeID),
						new("abeschreibung", notiz),
						new("nummer", nummer),
						new("aempfnr", empfängernummer),
						new("asendnr", sendernummer),
						new("bgeliefert", geliefert ? 1 : 0),
						new("dtuebertragung", übertragungsdatum),
						new("uebertragungsnummer", übertragungsnummer),
						new("afrachtfnr", frachtführerNr),
						new("eschluessel", ((int)lieferKennung << 2) | (int)lhSchlüssel),
						transportdienstID == 0
							? new Parameter("transportdienstid", null)
							: new Parameter("transportdienstid", transportdienstID),
						new("jahr", jahr),
						new("sendungsnummer", sendungsnummerPräfix),
						new("barchiv", archiviert ? 1 : 0),
						new("bgedruckt", gedruckt ? 1 : 0),
						new("dtgeaendert", DbConnection.Current.GetDateTime(false))
					};


					if (IsNew)
					{
						// The row locker needs the new ID, so it is created right after the
						// insert.
						id = dbConn.InsertValues_ID("verladung", param);
						rowLocker = ErzeugeDataRowLocker();
					}
					else
					{
						dbConn.UpdateValues("verladung", "verladungid=" + id, param);

						// Pending deletions run first, then every shipment is saved, all inside
						// the same transaction.
						foreach (var sendung in zuLöschendeSendungen)
							sendung.Delete();

						foreach (var sendung in sendungen)
							sendung.Save();
					}

					dbConn.Commit_OBSOLETE();

					modified = false;
					neuErzeugt = false;

					// After commit the db* fields follow the stored values, so Delete releases the
					// right reservations.
					dbNummPrä = sendungsnummerPräfix;
					dbJahr = jahr;
					dbKundeID = masterKundeID;
					dbNummer = nummer;
				}
				catch (Exception ex)
				{
					dbConn.Rollback_OBSOLETE();

					var msg = Sprachtools.Translate("Beim Speichern des Datensatzes ist ein Fehler aufgetreten.", new object[0]);

					// True only when this call inserted the row and the transaction was then
					// rolled back; the ID is reset so the next Save inserts again.
					if (!IsNew & isnew)
					{
						msg += "\r\n" + ex.Message;

						id = 0;
					}

					// The checks below add hints to the error message; customer, carrier and
					// number are reset only when the lookup finds them missing or already taken.
					if (masterKundeID > 0)
						using (var r = dbConn.getResultReaderEx("SELECT kundenid FROM kunden WHERE kundenid=" + masterKundeID))
						{
							if (r.Read() == false)
							{
								msg += "\r\n" + Sprachtools.Translate("Der Kunde konnte nicht gefunden werden.", new object[0]);

								masterKundeID = 0;
							}
						}

					if (transportdienstID > 0)
						using (var r = dbConn.getResultReaderEx("SELECT gltransportdienstid FROM transportdienste WHERE gltransportdienstid=" + transportdienstID))
						{
							if (r.Read() == false)
							{
								msg += "\r\n" + Sprachtools.Translate("Der Transportdienst konnte nicht gefunden werden.", new object[0]);

								transportdienstID = 0;
							}
						}

					// If another record now holds this number, a new running number is drawn for
					// the next attempt.
					using (var r = dbConn.getResultReaderEx("SELECT nummer FROM verladung WHERE nummer=" + nummer + " AND NOT verladungid=" + id))
					{
						if (r.Read())
						{
							msg += "\r\n" + Sprachtools.Translate("Die Nummer {0} ist bereits vergeben.", nummer.ToString());

							nummer = long.Parse(Laufnummer.GetLaufendeNummer(lfdNrBez, Tables.Verladung, Tables.Verladung.Nummer));
						}
					}

					// Every failure ends in an ApplicationException carrying the collected hints,
					// and the shipments are not finalised.
					throw new ApplicationException(msg);
				}

				// Reached only after commit: the pending deletions are done, and each shipment
				// finishes its save.
				zuLöschendeSendungen.Clear();

				foreach (var sendung in sendungen)
					sendung.SpeichernAbschließen();
			}
		}

		public void SavePosNum() //speichert explizit nur die Positionsnummer
		{
			foreach (var sendung in sendungen)
				sendung.SavePosNum();
		}

		public void SetModified() => modified = true;

		public void SofortLöschen(Sendung3 Sendung)
		{
			// Removes the shipment from the list and deletes it immediately, outside any Save.
			for (var i = 0; i < sendungen.Count; i++)
				if (sendungen[i] == Sendung)
				{
					sendungen.RemoveAt(i);
					Sendung.Delete();
				}
		}
		public void VerschiebePositionIndex(int IndexAlt, int IndexNeu)
		{
			// An out-of-range old index is ignored and the new index is clamped; with three
			// shipments, moving index 0 to 7 puts it at index 2. Position numbers change only at
			// the next renumbering.
			if (sendungen.Count <= IndexAlt || IndexAlt < 0)
				return;

			IndexNeu = Math.Max(0, Math.Min(sendungen.Count - 1, IndexNeu));

			var sendung = sendungen[IndexAlt];
			sendungen.RemoveAt(IndexAlt);
			sendungen.Insert(IndexNeu, sendung);
		}

		#endregion

		#region Statische Methoden

		internal static DataSet Get_VDA_DataSet_für_LS(string LSnummer)
		{
			var SenderNr = "";
			var lieferscheinListe = new SortedList<int, System.Collections.Generic.SortedList<int, Sendung3Lieferschein>>();
			var dictionarySendung = new Dictionary<int, Sendung3>();

			// Loads every record that has a shipment with this delivery-note number and collects
			// its shipments by ID and its delivery-note lists. SenderNr ends up as the value of
			// the last record read.
			using (var r = DbConnection.Current.getResultReaderEx("SELECT s3.VerladungID FROM sendung3 s3 " +
			                                                      "JOIN sendung3ls s3ls ON s3.Sendung3ID=s3ls.Sendung3ID AND s3ls.aLSnummer=@lsnummer " +
			                                                      "GROUP BY s3.VerladungID",
			                                                      new Parameter("@lsnummer", LSnummer)))
			{
				while (r.Read())
				{
					var domain = new Verladung(r.GetInt32("VerladungID"));

					SenderNr = domain.Sendernummer;

					foreach (var Sendung3 in domain.Sendungen)
						dictionarySendung.Add(Sendung3.ID, Sendung3);

					var currentlieferscheinListe = Sendung3Lieferschein.GetLieferscheine(domain);

					foreach (var key in currentlieferscheinListe.Keys)
						lieferscheinListe.Add(key, currentlieferscheinListe[key]);
				}
			}

			// No matching record gives null.
			if (lieferscheinListe.Count == 0)
				return null;

			var druckliste = new List<Druck_Lieferschein>();

			foreach (var key in lieferscheinListe.Keys)
			{
				var valueDict = lieferscheinListe[key];

				// Only entries with exactly this number are printed, each together with the
				// shipment it belongs to and a fresh count list.
				foreach (int key2 in valueDict.Keys)
					if (valueDict[key2].LieferscheinNr == LSnummer)
					{
						var druckLS = new Druck_Lieferschein();

						var dictanzahl = new SortedList<int, int>();

						druckLS.Init(valueDict[key2], dictionarySendung[key], dictanzahl);

						druckliste.Add(druckLS);
					}
			}

			PreviewForm p;
			// Null when no entry matched; otherwise the data set returned by the print routine.
			return druckliste.Count == 0
				       ? null
				       : Druck_Lieferschein.LieferscheineDrucken(druckliste, SenderNr, true, out p);
		}

		public static Verladung GetBySendung3ID(int Sendungid)
		{
			// Loads through the JOIN variant of Load with record ID 0; unlike the ID constructor,
			// the shipments do not run their consistency check here.
			var res = new Verladung();
			res.Load(0, Sendungid);
			res.Init();

			return res;
		}

		/// <summary>
		///     Liefert alle Einkaufsbelege die mit LFSs dieser Verladung verknüpft sind. Wird beim Löschen einer
		///     Lieferrungverkn. überprüft
		/// </summary>
		public static string KonkurrierendeBelegeErmitteln(IBeleg Beleg)
		{
			var res = "";

			if (Beleg != null)
			{
				// Follows the order positions of the given document to purchase positions of
				// documents of another type that are packed in shipments, and reports each of them
				// with its record number.
				var sql = "SELECT v.nummer,fb.belegnummer,fb.belegtyp,e2.abelegpositionsnummer " +
				          "FROM einkaufartikelpositionen e1 " +
				          "JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=e1.bestellungartikelpositionenid AND e1.belegid=" +
				          Beleg.ID + " " +
				          "JOIN einkaufartikelpositionen e2 ON p.bestellungartikelpositionenid=e2.bestellungartikelpositionenid " +
				          "JOIN einkaufbeleg fb ON e2.belegid=fb.belegid AND (NOT fb.belegtyp=" + (int)Beleg.BelegTyp + ") " +
				          "JOIN sendung3position sp ON e2.einkaufartikelpositionenid=sp.einkaufartikelpositionenid " +
				          "JOIN sendung3 s ON sp.sendung3id=s.sendung3id " +
				          "JOIN verladung v ON v.verladungid=s.verladungid";

				// Each hit becomes one line: type short sign, document number, the translated link
				// text and the record number. The result is empty when Beleg is null or nothing is
				// linked.
				using (var r = DbConnection.Current.getResultReaderEx(sql))
					while (r.Read())
						res += BelegeToolkit.BelegTypKurzzeichen((BelegTyp)r.GetInt32("belegtyp")) +
						       r.GetInt64("belegnummer") + " " +
						       Sprachtools.Translate("verknüpft mit", new object[0]) + " " + Sprachtools.Translate(lfdNrBez, new object[0]) + " " +
						       r.GetInt64("nummer") + "\r\n";
			}

			return res;
		}

		#endregion
	}
}
