/*
 * Loads, edits and stores one record of table inventur, keyed by invID, through a database
 * connection. The user-only constructor inserts a row at once to get its ID and marks the object
 * new, while the ID constructors read the row through Load. Save writes the header fields and then
 * deletes assignments queued in LoeschZuordList, while RahmenwerteSpeichern writes the other
 * settings, so both are needed to persist every field. Discard and Verwerfen remove the inserted
 * row only while the object is new, and Zuruecksetzen clears counting data and resets the status.
 * Static helpers delete closed inventories and read the latest kind and value basis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DatabaseLibrary;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;

namespace WaWi.Artikel.Inventur
{
	public class Inventur : DatabaseLibrary.Base.IDatensatz, ILagerbewegung
	{

		#region Public ReadWrite
		/// <summary>
		/// Written by Save to dateStart and dateAbschluss; the completion date also decides which
		/// inventories AutoDelete removes and which one the LetzeInventur queries treat as the
		/// latest.
		/// </summary>
		public DateTime start;
		public DateTime abschluss;	
		public StatusTyp Status;
		public Art Art;
		public Fehlmengenbasis Fehlmengenbasis;
		public Wertbasis Wertbasis;
		public DbConnection dbConn;
		public global::WindowsControlLibrary.Benutzerverwaltung.User user;
		/// <summary>
		/// Created on the first read of History and reused afterwards.
		/// </summary>
		private global::WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory history;
		/// <summary>
		/// Storage place for articles not otherwise assigned: the new-record constructor takes the
		/// configured standard storage place, Load looks it up from StandardLagerplatzID, and Save
		/// writes its ID back through GetNullSafeID and NullsafeInt.
		/// </summary>
		private global::WaWi.Artikel.Lagerverwaltung.LagerPlatz lagerFürNichtZugeordneteArtikel = null;

		public bool ChargennummerVerwaltung;
		public bool InventurBeiNullbestand;
		/// <summary>
		/// True only from the inserting constructor until a successful Save; while it is true,
		/// Discard and Verwerfen also delete the inventur row itself.
		/// </summary>
		private bool isnew;
		/// <summary>
		/// Set by SetModified and cleared by Save, Delete and Discard; nothing else in this class
		/// changes it.
		/// </summary>
		public bool modified;
		/// <summary>
		/// Becomes true only after a successful Save and is exposed through NoDate.
		/// </summary>
		private bool nodate;
		public bool SeriennummerVerwaltung;
		public bool Sollvorgabe;
		public bool ZeichnungsnummerVerwaltung;
		public int ArtikelID;
		private int bearbeiterID;
		public int InventurNr;
		public const int InventurNummerLänge = 30;
		/// <summary>
		/// Primary key placed in every WHERE clause of this class; ID and InventurID both return
		/// it.
		/// </summary>
		private int invID;
		public string Bezeichnung;
		public string Info;
		#endregion
		#region Public ReadOnly

		/// <summary>
		/// Rebuilt by ErmittleZuordnung: it holds ZuordnungSelektionsvorgabe objects for a normal
		/// inventory and ZuordnungLagerbuchungselektion objects for a stock booking.
		/// </summary>
		public System.Collections.IList ZuordList = new System.Collections.ArrayList();
		/// <summary>
		/// Assignments queued for removal; Save calls DeleteZuordnungEinzeln on each only after its
		/// own commit and then empties the list.
		/// </summary>
		public System.Collections.IList LoeschZuordList = new System.Collections.ArrayList();

		#endregion
		#region Constructors
		/// <summary>
		/// Neuanlage
		/// </summary>
		/// <param name="User"></param>
		public Inventur(WindowsControlLibrary.Benutzerverwaltung.User User)
		{			
			// The row is inserted before any field is set, so a new inventory already exists in
			// the database with its ID; if it is never saved, Discard or Verwerfen has to remove
			// it.
			try
			{
				user = User;
				dbConn = user.Datenbankverbindung;
				invID = dbConn.InsertValues_ID("Inventur");
				isnew = true;
			}
			catch (Exception ex)
			{
                // On failure the connection's transaction is rolled back and the exception is
                // passed on, so none of the defaults below are set.
                dbConn.Rollback_OBSOLETE();
                throw ex;
			}

			//Beschreibendes		
			Art = WaWi.Artikel.Inventur.Art.Normalinventur;
			// New records start in Bearbeitung, the only status in which Verwerfen deletes
			// anything.
			Status = StatusTyp.Bearbeitung;
			//Einstellungen
			InventurBeiNullbestand = false;	//Standardmäßig werden Artikel mit 0 als Sollbestand nicht in die Inventur übernommen
			SeriennummerVerwaltung = false;
			ChargennummerVerwaltung = false;
			ZeichnungsnummerVerwaltung = false;
			//Vorgabe (1) = Sollvorgabe; (2) = Exportoption
			Sollvorgabe = true;
            //Lagerplatz für nichtZugeordneteArtikel
            WaWi.Artikel.Lagerverwaltung.LagerEinrichtung lagerEinstellungen = WaWi.Artikel.Lagerverwaltung.LagerEinrichtung.GetEinrichtung();
            // Without lager settings or a configured standard storage place, the field stays null.
            if (lagerEinstellungen != null && lagerEinstellungen.Standardlager != null)
            {
                lagerFürNichtZugeordneteArtikel = lagerEinstellungen.Standardlager; 
            }
		}
		/// <summary>
		/// Ohne  User-Object;   Verbindung + User werden aus User-Klasse benutzt
		/// </summary>
		/// <param name="InventurID"></param>
		public Inventur(int InventurID)
		{
			// The connection comes from DbConnection.Current and the user stays null while Load
			// runs; only afterwards is the user taken from User.Current.
			user = null;
			dbConn = DatabaseLibrary.DbConnection.Current;
			invID = InventurID;
			// Load throws an ApplicationException when the row cannot be read, so no object is
			// built for an unknown ID.
			Load();
			user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		}
		/// <summary>
		/// Mit User-Object
		/// </summary>
		/// <param name="User"></param>
		/// <param name="InventurID"></param>
		public Inventur(WindowsControlLibrary.Benutzerverwaltung.User User, int InventurID)
		{
			user = User;
			// Here both the user and its connection come from the caller, unlike the ID-only
			// constructor.
			dbConn = user.Datenbankverbindung;
			invID = InventurID;
			Load();
		}
		

		#endregion
		#region Properties RW
        public global::WaWi.Artikel.Lagerverwaltung.LagerPlatz LagerFürNichtZugeordneteArtikel
        {
            get { return lagerFürNichtZugeordneteArtikel; } set { lagerFürNichtZugeordneteArtikel = value; }
        }
		#endregion

		#region Properties R
		public WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory History
		{
			get
			{
				// Created on first access with module Inventur and this record, then cached in the
				// field.
				if (history == null)
					history = new WindowsControlLibrary.Änderungsverfolgung.DatensatzHistory
						(WindowsControlLibrary.Änderungsverfolgung.HistoryModul.Inventur, this);
				return history;
			}
		}

		public bool IsNew
		{
			get
			{
				return isnew;
			}
		}

		public bool NoDate
		{
			get
			{
				return nodate;
			}
		}

		#endregion
		#region Properties R/W

		public int BearbeiterID
		{
			get { return bearbeiterID; }
			set { bearbeiterID = value; }
		}

		#endregion
		#region Properties R/O

		/// <summary>
		/// Returns the same key as InventurID.
		/// </summary>
		public int ID
		{
			get { return invID; }
		}
		
		public int InventurID
		{
			get { return invID; }
		}

		public bool Modified
		{
			get { return modified; }
		}

        public static string LeerObjektBezeichnung
        {
            // Translated anew on every read.
            get { return global::WindowsControlLibrary.Globalization.Sprachtools.Translate("-leer-"); }

        }
		#endregion
		#region Methods
			
		/// <summary>
		/// Bisher nur im NEUEN Business-Modus!
		/// </summary>
		public void Delete()
		{
			try
			{
				// Only the inventur row is deleted here; assignment, variant and count rows are
				// left alone, and isnew is not changed.
				dbConn.BeginTransaction_OBSOLETE();
				dbConn.nonquery("DELETE FROM inventur WHERE InventurID="+ invID.ToString());
				modified = false;
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}

        public void ErmittleZuordnung()
        {
			// Cleared first so that repeated calls rebuild the list instead of appending to it.
			ZuordList.Clear();
			// Only kinds 0 (Normalinventur) and 3 (Lagerbuchung) load assignments; for
			// Nullinventur and Bewertungsinventur the list stays empty.
			switch ((int)this.Art)
            {
                case 0://InventurArt.Normalinventur:
                    int zuordID;
                    List<int> zuordnungen = new List<int>();
                    // IDs are collected and the reader is disposed before any assignment object is
                    // constructed, so no object is built while the reader is open.
                    try
                    {
                        using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT ZuordnungID FROM zuordnungselektionsvorgabe WHERE InventurID="+ invID.ToString()))
                        {
                            //Sicheres Einlesen in einzelne Listen (flexibel)						
                            while (reader.Read())
                            {
                                zuordID = reader.GetInt32("ZuordnungID");
                                zuordnungen.Add(zuordID);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any read error is replaced by this translated message, and the original
                        // exception is not kept.
                        throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionen zu dieser Inventur aufgetreten."));
                    }
                    foreach (int zuordnung in zuordnungen)
                    {
                        Daten.Wawi.Artikel.Inventur.ZuordnungSelektionsvorgabe zuordnungsobj = new Daten.Wawi.Artikel.Inventur.ZuordnungSelektionsvorgabe(
                            this.user, zuordnung);
						ZuordList.Add(zuordnungsobj);
                    }
                    break;
                case 3://InventurArt.Lagerbuchung:
                    int zuordnLagerbuchungID;
                    List<int> zuordnungenLagerbuchung = new List<int>();
                    try
                    {
                        // Same pattern as the normal inventory, but stock-booking selections are
                        // read from their own table.
                        using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT ZuordnungLagerbuchungSelektionID FROM zuordnunglagerbuchungselektion WHERE InventurID="+ invID.ToString()))
                        {
                            //Sicheres Einlesen in einzelne Listen (flexibel)						
                            while (reader.Read())
                            {
                                zuordnLagerbuchungID = reader.GetInt32("ZuordnungLagerbuchungSelektionID");
                                zuordnungenLagerbuchung.Add(zuordnLagerbuchungID);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionen zu dieser Inventur aufgetreten."));
                    }
                    foreach (int zuordnLagerbuchung in zuordnungenLagerbuchung)
                    {
                        Daten.Wawi.Artikel.Inventur.ZuordnungLagerbuchungselektion zuordnungLagerbuchungsobj = new Daten.Wawi.Artikel.Inventur.ZuordnungLagerbuchungselektion(
                            this.user, zuordnLagerbuchung);
						ZuordList.Add(zuordnungLagerbuchungsobj);
                    }
                    break;           
            }  
        }

        #region LagerBewegungsMethoden
        public Bewegungsobjekt GetBewegungsObjekt(Bewegungsbereich bereich)
        {
            // The bereich argument is ignored: the movement object always carries
            // Bewegungsbereich.Inventur, the kind's text, the inventory number as a string and
            // invID.
            return new Bewegungsobjekt(this.Art.ToString(),this.InventurNr.ToString(),this.invID,0,Bewegungsbereich.Inventur);

        }

        #endregion

        /// <summary>
		/// Bisher nur im NEUEN Business-Modus!
		/// </summary>
		private void Load()
		{	
			
			// Declared outside the try so that the storage place lookup after the reader block can
			// use it.
			int lagerPlatzIDfürNichtZugeordneteArtikel;
			try
			{
				// Every column is read, plus eArt aliased as ArtIndex; the fields below read eArt
				// by its own name.
				using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT *,eArt AS ArtIndex FROM inventur WHERE InventurID="+ invID.ToString()))
				{
					// A missing row throws here, but the catch below turns it into the general
					// load error.
					if (!reader.Read())
                        throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Inventur #{0}\" wurde nicht gefunden", invID));
				
					BearbeiterID = DatabaseLibrary.DbConnection.DBToInt(reader["BearbeiterID"]);
					Bezeichnung = reader.GetString("aBezeichnung");
					InventurNr = reader.GetInt32("aNummer");
					Info = reader.GetString("aInfo");
					start = reader.GetDateTime("dateStart");
					abschluss = reader.GetDateTime("dateAbschluss");
					// eArt is read as int and eStatus and eWertbasis by name or number through
					// Enum.Parse; eFehlmengenwert is read as int and kept as it was when null.
					Art = WaWi.Artikel.Inventur.Art.GetByID(reader.GetInt32("eArt"));
					Fehlmengenbasis = (Fehlmengenbasis)reader.GetNullsafeInt("eFehlmengenwert", (int)Fehlmengenbasis);
					Status = (StatusTyp)Enum.Parse(typeof(StatusTyp), reader.GetString("eStatus"));
					Wertbasis = (Wertbasis)Enum.Parse(typeof(Wertbasis), reader["eWertbasis"].ToString());
					SeriennummerVerwaltung = reader.GetBoolean("bSeriennummer");
					ChargennummerVerwaltung = reader.GetBoolean("bChargennummer");
					ZeichnungsnummerVerwaltung = reader.GetBoolean("bZeichnungsnummer");
					InventurBeiNullbestand = reader.GetBoolean("bInventurBeiNull");
					// A null column gives 0, and IsValidID below decides on that value before any
					// lookup.
					lagerPlatzIDfürNichtZugeordneteArtikel = reader.GetNullsafeInt("StandardLagerplatzID", 0);
					Sollvorgabe = reader.GetBoolean("bSollvorgabe");
				}
			}
			catch (Exception)
			{				
                // Any failure while reading ends here with the same message and the inventory
                // number, including a missing row or an unparsable status.
                throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der Inventur #{0} aufgetreten.", invID));
			}
            // The lookup runs outside the try, so errors from GetLagerPlatz reach the caller
            // unwrapped; for an invalid ID the field keeps its previous value, which is null on a
            // freshly built object.
            if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(lagerPlatzIDfürNichtZugeordneteArtikel))
            {
                lagerFürNichtZugeordneteArtikel = WaWi.Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(lagerPlatzIDfürNichtZugeordneteArtikel);
            }

		}
		public void RahmenwerteSpeichern()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Writes only the settings, with booleans as 1 or 0 and enums as ints. Save writes
				// none of bSollvorgabe, eFehlmengenwert, eWertbasis and bInventurBeiNull, so these
				// reach the database only through this method.
				dbConn.UpdateValues("inventur", "InventurID=" + invID.ToString(), 
                    new Parameter("bSollvorgabe",this.Sollvorgabe ? 1 : 0),
                    new Parameter("eFehlmengenwert",(int)Fehlmengenbasis),
					new Parameter("eWertbasis",(int)Wertbasis),
					new Parameter("bSeriennummer",SeriennummerVerwaltung ? 1 : 0),
					new Parameter("bChargennummer",ChargennummerVerwaltung ? 1 : 0),
					new Parameter("bZeichnungsnummer",ZeichnungsnummerVerwaltung ? 1 : 0),
					new Parameter("bInventurBeiNull",InventurBeiNullbestand ? 1 : 0)
				);			
				dbConn.Commit_OBSOLETE();
				
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}


		public void Discard()
		{
			// For a new record the row inserted by the constructor is deleted; for a loaded record
			// only the modified flag is cleared.
			if (isnew) Delete();
			modified = false;
		}
		public void Save()
		{
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				// Header fields and the storage place ID are written in one transaction; the
				// boolean settings are passed as bool here, while RahmenwerteSpeichern passes 1 or
				// 0.
				dbConn.UpdateValues("Inventur", "InventurID=" + invID.ToString(), 
					new Parameter("aBezeichnung",Bezeichnung),
					new Parameter("dateStart",start),
					new Parameter("dateAbschluss",abschluss),
					new Parameter("eArt",(int)Art),
					new Parameter("eStatus",(int)Status),
					new Parameter("BearbeiterID",BearbeiterID),					
					new Parameter("aInfo",Info),
					new Parameter("aNummer",InventurNr),
					new Parameter("bSeriennummer",SeriennummerVerwaltung),
					new Parameter("bChargennummer",ChargennummerVerwaltung),
					new Parameter("bZeichnungsnummer",ZeichnungsnummerVerwaltung),
                    new Parameter("StandardlagerplatzID", DbConnection.NullsafeInt(DatabaseLibrary.Base.DatensatzToolkit.GetNullSafeID(LagerFürNichtZugeordneteArtikel)))
				);
				dbConn.Commit_OBSOLETE();
				// The flags change only after a successful commit; on failure the object stays new
				// and keeps its modified state.
				isnew = false;
				nodate = true;
				modified = false;
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}

			// Queued deletions run after the commit and outside its transaction; if one throws,
			// the rest stay queued because Clear is not reached.
			foreach (Daten.Wawi.Artikel.Inventur.IZuordnungSelektion deleteobj in LoeschZuordList)
			{
				deleteobj.DeleteZuordnungEinzeln(user, deleteobj.ZuordnungsID, true);
			}
            LoeschZuordList.Clear();
		}

		public void SetModified()
		{
			modified = true;
		}

		public void SollvorgabeWertbasisAbfrage()
		{
			try
			{
				// Reloads just these two settings and overwrites the in-memory values, discarding
				// unsaved edits to them.
				using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT bSollvorgabe,eWertbasis FROM inventur WHERE InventurID="+ invID.ToString()))
				{
					if (!reader.Read())
                        throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Die von Ihnen gesuchte Sollvorgabe/Wertbasis existiert nicht."));
				
					this.Sollvorgabe = reader.GetBoolean("bSollvorgabe");
					// Enum.Parse accepts the stored number as text as well as a name, which
					// matches the int written by RahmenwerteSpeichern.
					this.Wertbasis = (Wertbasis)Enum.Parse(typeof(Wertbasis), reader.GetString("eWertbasis"));				
				}
			}
			catch (Exception)
			{				
                throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden des Sollvorgabe/Wertbasis für die Inventur."));
			}
		}

		public void Verwerfen()
		{
			// Outside Bearbeitung nothing is deleted.
			if (Status == StatusTyp.Bearbeitung)
			{
				if (Art == WaWi.Artikel.Inventur.Art.Normalinventur)
				{
					// Removes the selection rows of a normal inventory; the inventur row goes only
					// while the record is new, and no transaction wraps these deletes.
					dbConn.DeleteMultipleRows("zuordnungselektionsvorgabe", "InventurID=" + invID.ToString());
					if (isnew)
						dbConn.DeleteMultipleRows("inventur", "InventurID=" + invID.ToString());
				}
				// Stock bookings use their own selection table; Nullinventur and
				// Bewertungsinventur delete nothing here.
				if (Art == WaWi.Artikel.Inventur.Art.Lagerbuchung)
				{
					dbConn.DeleteMultipleRows("zuordnunglagerbuchungselektion", "InventurID=" + invID.ToString());
					if (isnew)
						dbConn.DeleteMultipleRows("inventur", "InventurID=" + invID.ToString());
				}
			}
		}

		public void Zuruecksetzen(bool Lagerbuchung)
		{
			try
			{
				// Flag clearing, the variant and count-list deletions and the status update share
				// one transaction on this connection.
				dbConn.BeginTransaction_OBSOLETE();
				// The argument chooses which selection flags are cleared: inventory selection
				// flags when false, stock-booking flags when true.
				if (Lagerbuchung == false)
				{
					InventurAuswahl.LöschenFlags(InventurID);
				}
				else
				{
					LagerbuchungAuswahl.LöschenFlag(InventurID);
				}
				InventurVariante.LeosLöschen(InventurID);
				dbConn.DeleteMultipleRows("Inventurvariante", "InventurID=" + invID.ToString());
				dbConn.DeleteMultipleRows("Zaehlliste", "InventurID=" + invID.ToString());
				// Status is set in memory before the update; after a rollback the object keeps
				// Bearbeitung even though the database row does not.
				Status = StatusTyp.Bearbeitung;
				dbConn.UpdateValues("Inventur", "InventurID=" + invID.ToString(), 
					new Parameter("eStatus",(int)Status)
				);
				dbConn.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				dbConn.Rollback_OBSOLETE();
				throw ex;
			}
		}		
		#endregion
		#region Static Methods
        /// <summary>
        /// Translated once, when the class is first initialized.
        /// </summary>
        public static string unendlich = global::WindowsControlLibrary.Globalization.Sprachtools.Translate("unendlich");

		public static void AutoDelete(WindowsControlLibrary.Benutzerverwaltung.User User, DateTime DeleteDate)
		{
			DatabaseLibrary.DbConnection dbConn = User.Datenbankverbindung;
			int invid;
			List<int> invids = new List<int>();
			try
			{
				// Collects every inventory whose completion date is on or before DeleteDate, and
				// closes the reader before any deletion starts.
				using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT InventurID FROM Inventur WHERE dateAbschluss<=" + DbTools.DateToDBValue(DeleteDate)))
				{
					//Sicheres Einlesen in einzelne Listen (flexibel)						
					while (reader.Read())
					{
						invid = reader.GetInt32("InventurID");
						invids.Add(invid);
					}
				}
			}
			catch (Exception)
			{
                throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Ermitteln der automatisch zu löschenden Inventuren aufgetreten."));
			}

			foreach (int id in invids)
			{
				//Zu löschende Invs aus db entfernen
				try
				{
					// Each inventory is deleted in its own transaction; a failure stops the loop,
					// and inventories deleted before it stay deleted.
					dbConn.BeginTransaction_OBSOLETE();
					dbConn.nonquery("DELETE FROM inventur WHERE InventurID="+ id.ToString());
					dbConn.Commit_OBSOLETE();
				}
				catch (Exception ex)
				{
					dbConn.Rollback_OBSOLETE();
					throw ex;
				}
				#region Varianten und Zählliste löschen
				// Variants, count lists and selection defaults are removed after the row's commit,
				// outside its transaction.
				InventurVariante.AutoDelete(User, id);
				#endregion
				#region Vorgabe löschen
				Daten.Wawi.Artikel.Inventur.ZuordnungSelektionsvorgabe.DeleteZuordnung(User, id);
				#endregion
			}
		}

		#region TEMP
		public static bool CheckIFUserID(int Cid)
		{
			int Cr = 0;
			// Uses DbConnection.Current rather than a user's connection. When the query yields no
			// value, Cr stays 0 and the result is false; for example, Cid 0 or a missing ID
			// returns false.
			object o = DatabaseLibrary.DbConnection.Current.getScalar("SELECT UserID FROM user WHERE UserID=" + Cid.ToString());			
					
			if (o != null)
			{
				Cr = Convert.ToInt32(o);				
			}

			return (Cr > 0);
		}

		public static Art LetzeInventurArt(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			try
			{
				// Picks the inventory with the latest completion date; an empty result comes back
				// as null and defaults to Normalinventur.
				object art = User.Datenbankverbindung.getScalar("SELECT eArt FROM inventur ORDER BY dateAbschluss DESC LIMIT 1");
				
				if (art == null)
                    return Art.Normalinventur;				
				else
					return Art.GetByID(Convert.ToInt32(art));
			}
			catch (Exception)
			{				
                throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der letzten Inventur aufgetreten."));
			}
		}

		public static Wertbasis LetzeNormalinventurWertbasis(WindowsControlLibrary.Benutzerverwaltung.User User)
		{
			try
			{
				// Only normal inventories count, and the kind's int value is formatted into the
				// SQL. With no match the value basis defaults to Inventurwert; otherwise the
				// stored value is parsed by name or number.
				object art = User.Datenbankverbindung.getScalar(
                    string.Format("SELECT eWertbasis FROM inventur WHERE eArt = {0} ORDER BY dateAbschluss DESC LIMIT 1", (int)WaWi.Artikel.Inventur.Art.Normalinventur)
				  );
				
				if (art == null)
					return Wertbasis.Inventurwert; 				
				else
                    return (Wertbasis)Enum.Parse(typeof(Wertbasis), art.ToString());
			}
			catch (Exception)
			{				
                throw new ApplicationException(
                            global::WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der letzten Normalinventur aufgetreten."));
			}
		}

		#endregion
		#endregion
	}
}
