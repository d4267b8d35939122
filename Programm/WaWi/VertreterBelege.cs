using System;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
namespace WaWi {
	namespace Geschäftspartner.ProvisionsgruppenModul {
		/// <summary>
		/// Class VertreterBelege
		/// Wrapper für Vertreterbelege
		/// Gehört man zu mehrerenGruppen kann es zu Konflikten mit dem Löschen (In einer Instanz RollBack !!!) kommen
		/// </summary>
		public class VertreterBelege:IDatabaseRow {
			/// <summary>
			/// Datenbankverbindung.
			/// </summary>
			public readonly DbConnection dbConn;

			#region Private Felder ---------------------------------

			/// <summary>
			/// System-Benutzer
			/// </summary>
			private User user = null;
			/// <summary>
			/// Belegnummer
			/// </summary>
			private int belegnummer = 0;
			/// <summary>
			/// Kundennummer
			/// </summary>
			private int kundennummer = 0;
			/// <summary>
			/// Kundenname
			/// </summary>
			private string kundenname = null;
			/// <summary>
			/// Positionsnummer
			/// </summary>
			private int positionsnummer = 0;
			/// <summary>
			///Positionstyp
			/// </summary>
			private PositionTyp positionTyp = null;
			/// <summary>
			/// Herkunft
			/// </summary>
			private ZuweisungsHerkunft herkunft = null;
			/// <summary>
			/// Betrag
			/// </summary>
			private decimal umsatz = 0.00m;
			/// <summary>
			/// Rohgewinn
			/// </summary>
			private decimal rohgewinn = 0.00m;
			/// <summary>
			/// Marge
			/// </summary>
			private decimal marge = 0.00m;
			/// <summary>
			/// Buchungsdatum
			/// </summary>
			private ZephirDate datebuchung = null;
			/// <summary>
			/// Zahlungsdatum
			/// </summary>
			private ZephirDate zahlungsdatum = null;
			/// <summary>
			/// bereits abgeschlossen
			/// </summary>
			private bool abgeschlossen = false;
			/// <summary>
			/// Objekt
			/// </summary>
			private string objekt = null;
			/// <summary>
			/// Vertreteranteil
			/// </summary>
			private int anteil = 0;
			/// <summary>
			/// ID des Vertreters
			/// </summary>
			private int vertreterID = 0;
			/// <summary>
			/// ID des Vertreterbelegs
			/// </summary>
			private int vertreterbelegeID = 0;
			/// <summary>
			/// Id in der Fremddatenbank
			/// </summary>
			private int fremdID = 0;
			/// <summary>
			/// ID des Urspungsbelegs
			/// </summary>
			private int ursprBelegID = 0;
			/// <summary>
			/// IST-Marge wurde verbucht - Spalte wurde später hinzugefügt
			/// Falsche Belege können bei neuer Verteilung im ersten Durchgang zurückgestellt werden
			/// </summary>
			private bool verbucht = false;
			/// <summary>
			/// ID der Statistikkondition, die zur Belegzuweisung geführt hat
			/// </summary>
			private VertreterKonditionen kondition = null;
			/// <summary>
			/// ID der anzuwendenden Vertreterkondition
			/// </summary>
			private int vertreterKonditionID = 0;
			/// <summary>
			/// Belege die gerade neu sind
			/// </summary>
			private bool isnew = false;
			/// <summary>
			/// Belege die modifiziert wurden
			/// </summary>
			private bool modified = false;
			/// <summary>
			/// Belege die gelöscht wurden
			/// </summary>
			private bool deleted = false;

			#endregion

			#region Konstruktoren ----------------------------------

			/// <summary>
			/// Konstruktor zum Anlegen einer neuen Instanz
			/// </summary>
			/// <param name="Vertreter">Vertreter</param>
			public VertreterBelege(Vertreter Vertreter) {
				// This constructor inserts a row straight away, so an unsaved new instance already
				// exists in the database until Save or Reject is called.
				this.user = Vertreter.User;
				this.vertreterID = Vertreter.ID;
				this.dbConn = Vertreter.dbConn;

				// Defaultwerte eintragen
				this.vertreterbelegeID = this.dbConn.InsertValues_ID("vertreterbelege",
					new Parameter("VertreterID", Vertreter.ID));

				// Both flags are set so that Reject deletes the inserted row and callers see the
				// instance as not yet saved.
				isnew = true;
				modified = true;
			}
			/// <summary>
			/// Konstruktor zum laden eines existenten Vertreterbelegs
			/// </summary>
			/// <param name="Vertreter">Vertreter</param>
			/// <param name="VertreterbelegeID">Id des zu ladenden Vertreterbeleges</param>
			public VertreterBelege(Vertreter Vertreter, int VertreterbelegeID) {
				// Instances loaded here have no user, so code relying on User must set it before
				// use.
				this.user = null;
				this.vertreterID = Vertreter.ID;
				this.dbConn = Vertreter.dbConn;
				this.vertreterbelegeID = VertreterbelegeID;

				// Load overwrites vertreterID with the value stored in the row, so the passed
				// Vertreter only supplies the connection when the two differ.
				Load();
			}
			/// <summary>
			/// Konstruktor zum laden eines existenten Vertreterbelegs.
			/// </summary>
			/// <param name="User">Aktueller Benutzer.</param>
			/// <param name="VertreterbelegeID">ID des zu ladenden Vertreterbelegs.</param>
			public VertreterBelege(User User, int VertreterbelegeID) {
				// No Vertreter is given here; vertreterID comes only from the loaded row.
				this.user = User;
				this.dbConn = User.Datenbankverbindung;
				this.vertreterbelegeID = VertreterbelegeID;

				Load();
			}
			/// <summary>
			/// Konstruktor zum laden eines existenten Vertreterbelegs
			/// </summary>
			/// <param name="Vertreter">Vertreter</param>
			/// <param name="ZdrVertreterbeleg">Die Datenzeile des zu ladenden Vertreterbelegs</param>
			public VertreterBelege(Vertreter Vertreter, ZephirDataRow ZdrVertreterbeleg) {
				// user stays null here as well; vertreterbelegeID is taken from the row inside
				// Load.
				this.vertreterID = Vertreter.ID;
				this.dbConn = Vertreter.dbConn;

				// A null row throws with ID 0 in the message, because vertreterbelegeID has not
				// been set yet.
				Load(ZdrVertreterbeleg);
			}

			#endregion

			#region Properties -------------------------------------

			/// <summary>
			/// Liefert den Positionstypen des Belegs.
			/// </summary>
			public PositionTyp PositionTyp {
				get {
					return positionTyp;
				}
				set {
					positionTyp = value;
				}
			}
			/// <summary>
			/// Liefert die Bedingung, die die Zuweisungsherkunft der Position persistiert.
			/// </summary>
			public VertreterKonditionen Kondition {
				get {
					// The condition is created on first access with User.Current rather than this
					// instance's user, and stays null while VertreterKonditionID is 0.
					if (kondition == null && this.VertreterKonditionID != 0) kondition = new VertreterKonditionen(User.Current,
						this.VertreterKonditionID);
					return kondition;
				}
			}
			/// <summary>
			/// Liefert die Beschreibung, wie dieser Position zugewiesen wurde.
			/// </summary>
			public ZuweisungsHerkunft Herkunft {
				get {
					return herkunft;
				}
				set {
					herkunft = value;
				}
			}
			/// <summary>
			/// System-Benutzer.
			/// </summary>
			public User User {
				get {
					return user;
				}
				set {
					user = value;
				}
			}
			/// <summary>
			/// Buchungsdatum.
			/// </summary>
			public ZephirDate Datebuchung {
				get {
					return datebuchung;
				}
				set {
					datebuchung = value;
				}
			}
			/// <summary>
			/// Zahlungsdatum.
			/// </summary>
			public ZephirDate Zahlungsdatum {
				get {
					return zahlungsdatum;
				}
				set {
					zahlungsdatum = value;
				}
			}
			/// <summary>
			/// Abgeschlossen
			/// </summary>
			public bool Abgeschlossen {
				get {
					return abgeschlossen;
				}
				set {
					abgeschlossen = value;
				}
			}
			/// <summary>
			/// Ist der Vertreterbeleg neu?
			/// </summary>
			public bool IsNew {
				get {
					return isnew;
				}
			}
			/// <summary>
			/// Ist der Vertreterbeleg gelöscht?
			/// </summary>
			public bool Deleted {
				get {
					return deleted;
				}
			}
			/// <summary>
			/// Sind Werte des Vertreterbelegs geändert, aber noch nicht gespeichert worden?
			/// </summary>
			public bool Modified {
				get {
					return modified;
				}
				set {
					modified = value;
				}
			}
			/// <summary>
			/// IST-Marge wurde verbucht
			/// </summary>
			public bool Verbucht {
				get {
					return verbucht;
				}
				set {
					verbucht = value;
				}
			}
			/// <summary>
			/// IST-Marge
			/// </summary>
			public decimal Marge {
				get {
					return marge;
				}
				set {
					marge = value;
				}
			}
			/// <summary>
			/// IST-Rohgewinn.
			/// </summary>
			public decimal Rohgewinn {
				get {
					return rohgewinn;
				}
				set {
					rohgewinn = value;
				}
			}
			/// <summary>
			/// IST-Umsatz.
			/// </summary>
			public decimal Umsatz {
				get {
					return umsatz;
				}
				set {
					umsatz = value;
				}
			}
			/// <summary>
			/// Vertreteranteil.
			/// </summary>
			public int Anteil {
				get {
					return anteil;
				}
				set {
					anteil = value;
				}
			}
			/// <summary>
			/// Belegnummer.
			/// </summary>
			public int Belegnummer {
				get {
					return belegnummer;
				}
				set {
					belegnummer = value;
				}
			}
			/// <summary>
			/// Id in der Fremddatenbank.
			/// </summary>
			public int FremdID {
				get {
					return fremdID;
				}
				set {
					fremdID = value;
				}
			}
			/// <summary>
			/// Vertreterbeleg-Id.
			/// </summary>
			public int ID {
				get {
					return vertreterbelegeID;
				}
			}
			/// <summary>
			/// Kundennummer.
			/// </summary>
			public int Kundennummer {
				get {
					return kundennummer;
				}
				set {
					kundennummer = value;
				}
			}
			/// <summary>
			/// Positionsnummer.
			/// </summary>
			public int Positionsnummer {
				get {
					return positionsnummer;
				}
				set {
					positionsnummer = value;
				}
			}
			/// <summary>
			/// ID des Urspungsbelegs
			/// </summary>
			public int UrsprBelegID {
				get {
					return ursprBelegID;
				}
				set {
					ursprBelegID = value;
				}
			}
			/// <summary>
			/// Vertreter-Id.
			/// </summary>
			public int VertreterID {
				get {
					return vertreterID;
				}
				set {
					vertreterID = value;
				}
			}
			/// <summary>
			/// Vertreterkonditions-Id.
			/// </summary>
			public int VertreterKonditionID {
				get {
					return vertreterKonditionID;
				}
				set {
					vertreterKonditionID = value;
				}
			}
			/// <summary>
			/// Kundenname.
			/// </summary>
			public string Kundenname {
				get {
					return kundenname;
				}
				set {
					kundenname = value;
				}
			}
			/// <summary>
			/// Zugeordnetes Objekt.
			/// </summary>
			public string Objekt {
				get {
					return objekt;
				}
				set {
					objekt = value;
				}
			}
			#endregion

			#region Public Methods ---------------------------------

			/// <summary>
			/// Löscht einen bestehenden Vertreterbeleg in der Datenbank.
			/// </summary>
			public void Delete() {
				try {
					// The transaction is opened on DbConnection.Current, but the delete runs on
					// this.dbConn; both must be the same connection for the rollback to cover it.
					DbConnection.Current.BeginTransaction_OBSOLETE();

					this.dbConn.nonquery("DELETE FROM vertreterbelege WHERE BelegeID=" + vertreterbelegeID);

					DbConnection.Current.Commit_OBSOLETE();
					// deleted is set only after the commit succeeds, so a failed delete leaves the
					// flag false.
					deleted = true;
				} catch (Exception) {
					DbConnection.Current.Rollback_OBSOLETE();
					// The original exception is replaced, so its cause does not reach the caller.
					throw new ApplicationException(Sprachtools.Translate("Die Belegposition kann nicht gelöscht werden!"));
				}
			}

			/// <summary>
			/// Lädt diesenVertreterbeleg aus der Datenbank.
			/// </summary>
			/// <exception cref="ApplicationException">Wird ausgeworfen, wenn der
			/// Vertreterbeleg nicht gefunden wird.</exception>
			private void Load() {
				// The ID is an int, so concatenating it into the SQL cannot inject text.
				using(IDataReader reader = this.dbConn.getResultReaderEx("SELECT * FROM vertreterbelege WHERE BelegeID=" + vertreterbelegeID)) {

					// A missing row throws instead of leaving the instance with default values.
					if(!reader.Read()) {
						throw new ApplicationException(Sprachtools.Translate("Der Vertreterbeleg Nr. \"{0}\" konnte nicht gefunden werden.",vertreterbelegeID));
					}

					belegnummer = (reader as IDataRecordEx).GetInt32("Belegnummer");
					kundennummer = (reader as IDataRecordEx).GetInt32("kundennummer");
					kundenname = (reader as IDataRecordEx).GetString("kundenname");
					positionsnummer = (reader as IDataRecordEx).GetInt32("Positionsnummer");
					positionTyp = PositionTyp.GetByID((reader as IDataRecordEx).GetInt32("ePositionTyp"));
					herkunft = ZuweisungsHerkunft.GetByID((reader as IDataRecordEx).GetInt32("eHerkunft"));
					umsatz = (reader as IDataRecordEx).GetDecimal("fpUmsatz");
					rohgewinn = (reader as IDataRecordEx).GetDecimal("fpRohgewinn");
					marge = (reader as IDataRecordEx).GetDecimal("fpMarge");
					datebuchung = (reader as IDataRecordEx).GetZephirDate("dateBuchung");
					zahlungsdatum = (reader as IDataRecordEx).GetZephirDate("datezahlung");
					abgeschlossen = (reader as IDataRecordEx).GetBoolean("bAbgeschlossen");
					verbucht = (reader as IDataRecordEx).GetBoolean("bVerbucht");
					objekt = (reader as IDataRecordEx).GetString("aObjekt");
					anteil = (reader as IDataRecordEx).GetInt32("Anteil");
					// FremdID, UrsprBelegID and VertreterKonditionID may be NULL in the database;
					// NULL is read as 0, and 0 means "none" throughout this class.
					fremdID = (reader as IDataRecordEx).GetNullsafeInt("FremdID", 0);
					vertreterID = (reader as IDataRecordEx).GetInt32("VertreterID");
					// The ID is reread from the row, so it must match the ID used in the query.
					vertreterbelegeID = (reader as IDataRecordEx).GetInt32("BelegeID");
					ursprBelegID = (reader as IDataRecordEx).GetNullsafeInt("UrsprBelegID", 0);
					vertreterKonditionID = (reader as IDataRecordEx).GetNullsafeInt("VertreterKonditionID", 0);
				}
			}

			/// <summary>
			/// Lädt diesenVertreterbeleg anhand einer übergebenen Datenzeile.
			/// </summary>
			/// <exception cref="ApplicationException">Wird ausgeworfen, wenn keine
			/// Datenzeile übergeben wird.</exception>
			private void Load(ZephirDataRow Zdr) {
				// Besondere Behandlung falls keine Datenzeile übergeben wird
				if(Zdr == null) {
					throw new ApplicationException(Sprachtools.Translate("Der Vertreterbeleg Nr. \"{0}\" konnte nicht gefunden werden.",vertreterbelegeID));
				}

				// The column names must stay the same as in Load() so that both load paths fill
				// the fields alike.
				belegnummer = Zdr.GetInt32("Belegnummer");
				kundennummer = Zdr.GetInt32("kundennummer");
				kundenname = Zdr.GetString("kundenname");
				positionsnummer = Zdr.GetInt32("Positionsnummer");
				positionTyp = PositionTyp.GetByID(Zdr.GetInt32("ePositionTyp"));
				herkunft = ZuweisungsHerkunft.GetByID(Zdr.GetInt32("eHerkunft"));
				umsatz = Zdr.GetDecimal("fpUmsatz");
				marge = Zdr.GetDecimal("fpMarge");
				rohgewinn = Zdr.GetDecimal("fpRohgewinn");
				datebuchung = Zdr.GetZephirDate("dateBuchung");
				zahlungsdatum = Zdr.GetZephirDate("datezahlung");
				abgeschlossen = Zdr.GetBoolean("bAbgeschlossen");
				verbucht = Zdr.GetBoolean("bVerbucht");
				objekt = Zdr.GetString("aObjekt");
				anteil = Zdr.GetInt32("Anteil");
				fremdID = Zdr.GetNullsafeInt("FremdID", 0);
				vertreterID = Zdr.GetInt32("VertreterID");
				vertreterbelegeID = Zdr.GetInt32("BelegeID");
				ursprBelegID = Zdr.GetNullsafeInt("UrsprBelegID", 0);
				vertreterKonditionID = Zdr.GetNullsafeInt("VertreterKonditionID", 0);
			}
			/// <summary>
			/// Verwirft alle eventuell gemachten Änderungen an diesem Vertreterbeleg
			/// </summary>
			public void Reject() {
				// Only a new instance has its row deleted; changes to an existing one are
				// discarded in memory only, and the fields keep their edited values.
				if(this.isnew)
					Delete();
				modified = false;
			}
			/// <summary>
			/// Speichert alle getätigten Änderungen an diesem Vertreterbeleg in der Datenbank
			/// </summary>
			public void Save() {
				try {
					// Every column is written, so an instance missing fields that were never
					// loaded or set overwrites the stored values with defaults. The zero IDs go
					// through NullsafeInt so that they are stored in the same form Load reads back
					// as 0.
					this.dbConn.UpdateValues("vertreterbelege", "BelegeID=" + vertreterbelegeID,
					new Parameter("VertreterID", DbConnection.NullsafeInt(vertreterID)),
						new Parameter("Belegnummer", belegnummer),
						new Parameter("kundennummer", kundennummer),
						new Parameter("kundenname", kundenname),
						new Parameter("Positionsnummer", positionsnummer),
						new Parameter("ePositionTyp", (int)positionTyp),
						new Parameter("aObjekt", objekt),
						new Parameter("FremdID", DbConnection.NullsafeInt(fremdID)),
						new Parameter("UrsprBelegID", DbConnection.NullsafeInt(ursprBelegID)),
						new Parameter("VertreterKonditionID", DbConnection.NullsafeInt(vertreterKonditionID)),
						new Parameter("bVerbucht", verbucht),
						new Parameter("eHerkunft", herkunft),
						new Parameter("bAbgeschlossen", abgeschlossen),
						new Parameter("Anteil", this.Anteil),
						new Parameter("fpUmsatz", umsatz),
						new Parameter("fpMarge", marge),
						new Parameter("fpRohgewinn", rohgewinn),
						new Parameter("dateBuchung", datebuchung),
						new Parameter("datezahlung", zahlungsdatum));
					// The flags are reset only after the update succeeds.
					modified = false;
					isnew = false;
				} catch(Exception e) {
					// Rethrowing with throw e resets the stack trace of the original exception.
					throw e;
				}
			}
			/// <summary>
			/// Speichert den Abschlussstatus.
			/// </summary>
			public void Save_Abschluss() {
				// Only the closing flag is written, so other unsaved changes stay pending and
				// modified is left unchanged.
				this.dbConn.UpdateValues("vertreterbelege", "BelegeID=" + vertreterbelegeID,
					new Parameter("bAbgeschlossen", this.abgeschlossen));
			}

			/// <summary>
			/// Setzt den Status auf "Verbucht".
			/// </summary>
			public void Save_Verbucht() {
				try {
					// This writes true to the database and then sets the verbucht field in
					// memory to match.
					this.dbConn.UpdateValues("vertreterbelege", "BelegeID=" + vertreterbelegeID,
						new Parameter("bVerbucht", true));
					verbucht = true;
				} catch(Exception e) {
					throw e;
				}
			}
			/// <summary>
			/// Setzt den Vertreterbeleg auf "geändert"
			/// </summary>
			public void SetModified() {
				modified = true;
			}

			#endregion

		}
	}
}
