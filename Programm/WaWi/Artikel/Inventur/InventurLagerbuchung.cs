/*
 * Records one inventory stock transfer as a row in the inventurlagerbuchung table and later
 * carries that transfer out. The two constructors that take an Inventur and a variant list gather
 * article texts, storage names and the current database time, then insert the row at once. The
 * constructor with a user and an ID reloads an existing row instead. Umbuchen moves the single
 * storage object from the source slot to the target slot when leoID is nonzero, then marks the row
 * booked, stamps the receipt time and writes those columns back through Save.
 */
using System;
using System.Collections;
using System.Data;
using DatabaseLibrary;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WaWi.Belege.WaWiEinrichtung;


namespace WaWi.Artikel.Inventur
{
    public class InventurLagerbuchung
    {
        #region member variables
        /// <summary>
        /// Taken from the user's data; after the parameterless constructor alone it stays null, so
        /// every database method needs one of the other constructors to have run first.
        /// </summary>
        private DbConnection    dbConn;
        /// <summary>
        /// Primary key of the row, set either by Insert from the generated key or by Laden; Save
        /// uses it to find the row to update.
        /// </summary>
        private int             inventurLagerbuchungID;
        private int             variantenID;
        /// <summary>
        /// Source and target are each a triple of storage location, area and slot IDs; all six
        /// start at 0 and are filled from Variante positions 3 to 8 or from the stored row.
        /// </summary>
        private int             ausgangsLagerOrtID=0;
        private int             ausgangsLOBereichID=0;
        private int             ausgangsLOPlatzID=0;
        private int             zielLagerOrtID=0;
        private int             zielLOBereichID=0;
        private int             zielLOPlatzID=0;
        /// <summary>
        /// Name of the storage that owns the source area, kept in the row so reading it back needs
        /// no further lookup; zielLOBezeichnung does the same for the target.
        /// </summary>
        private string          ausgangsLOBezeichnung="";
        private DateTime        dateAusgang;
        private string          chargennummer="";
        private string          herstellernummer="";
        private string          kommentar= "";
        private decimal         mengeAusgangslager;
        private decimal         mengeZiellager;
        private string          seriennummer="";
        private string          varBezeichnung="";
        private string          varBezeichnung2="";
        private string          varNummer="";
        private string          zeichnungsnummer="";
        private string          zeichnungsnummerstamm="";
        private string          zielLOBezeichnung="";
        private DateTime        dateEingang;
        /// <summary>
        /// True once the transfer counts as booked; the single-object constructor can already set
        /// it on creation, and Umbuchen always sets it.
        /// </summary>
        private bool            gebucht=false;
        /// <summary>
        /// ID of the single storage object; 0 means the row has no such object, and Umbuchen then
        /// skips the physical transfer. Laden turns a NULL column into 0.
        /// </summary>
        private int             leoID;
        /// <summary>
        /// Quantity that UmbuchenLEO moves; the bulk constructor leaves it at 0.
        /// </summary>
        private decimal         umlagerungsmenge;
        public User             user;
        /// <summary>
        /// Insert reads InventurID from this object, so it must be set before inserting; the user
        /// and ID constructors never set it.
        /// </summary>
        public Inventur         aktInventur;      

        /// <summary>
        /// Warehouse settings, read here for the storage strategy that UmbuchenLEO passes on.
        /// </summary>
        private WaWiEinrichtung wawieinrichtung;
        #endregion

        #region constructor(s)
        /// <summary>
        /// zur Anzeige ihrer Werte in einem Formular wird mindestens ein leerer Konstruktor benötigt
        /// </summary>
        public InventurLagerbuchung()
        {
            // Every other constructor chains to this one, so the settings are loaded for every
            // instance.
            wawieinrichtung = Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();

        }
        /// <summary>
        ///  legt ein neues Objekt der Klasse InventurLagerbuchung an.
        /// </summary>
        /// <param name="User">
        ///  Benutzerdaten
        /// </param>
        public InventurLagerbuchung(User User) : this()
        {
            user    = User;
            // The connection comes from the user, so all queries and transactions of this instance
            // run on that user's connection.
            dbConn  = user.Datenbankverbindung;
        }
        /// <summary>
        ///  legt ein neues Objekt der Klasse InventurLagerbuchung an.
        /// </summary>
        /// <param name="User">
        ///  Benutzerdaten
        /// </param>
        /// <param name="InventurLagerbuchungID">
        /// ID des Inventurlagerbuchungsdatensatzes
        /// </param>
        public InventurLagerbuchung(User User, int InventurLagerbuchungID) : this(User)
        {
            // Laden overwrites every stored field from the row; aktInventur stays null, so Save
            // and Umbuchen work on such an instance but Insert would not.
            Laden(InventurLagerbuchungID);
        }
        /// <summary>
        /// Konstruktor zur Erstellung einer Lagerbuchung bei ohne Einzelobjekt (Schüttgut)
        /// </summary>
        /// <param name="Variante">
        /// IList der Artikel
        /// </param>
        public InventurLagerbuchung(Inventur AktInventur, IList Variante) : this()
        {
            user                    = AktInventur.user;
            dbConn                  = user.Datenbankverbindung;
            aktInventur             = AktInventur;

            // Variante list positions read here: 0 is the variant ID, 3 to 5 are the source
            // location, area and slot, and 6 to 8 are the target ones; positions 1 and 2 are not
            // read.
            variantenID             = Convert.ToInt32(Variante[0]);
            ausgangsLagerOrtID      = Convert.ToInt32(Variante[3]);
            ausgangsLOBereichID     = Convert.ToInt32(Variante[4]);
            ausgangsLOPlatzID       = Convert.ToInt32(Variante[5]);
            zielLagerOrtID          = Convert.ToInt32(Variante[6]);
            zielLOBereichID         = Convert.ToInt32(Variante[7]);
            zielLOPlatzID           = Convert.ToInt32(Variante[8]);

            kommentar               = "";
            // A bulk row starts with both quantities and the transfer quantity at 0 and is not
            // booked.
            mengeAusgangslager      = 0;
            mengeZiellager          = 0;
            // Runs only after variantenID is set, because its query filters on VariantenID.
            ErmittleArtikelDaten();
            
            // Looked up by area ID, which yields the name of the storage that owns the area, not
            // the area's own name.
            ausgangsLOBezeichnung   = ErmittleBezeichnung(this.ausgangsLOBereichID);
            zielLOBezeichnung	    = ErmittleBezeichnung(this.zielLOBereichID);
            seriennummer            = "";
            chargennummer           = "";
            zeichnungsnummer        = "";
            zeichnungsnummerstamm   = "";
            
            // One database time stamps both the issue and the receipt date; Umbuchen later
            // replaces the receipt date with the time of the actual transfer.
            dateAusgang             = dbConn.GetDateTime(false);
            dateEingang             = dateAusgang;
            // Constructing the object therefore writes a new row at once; an exception here leaves
            // no row, because Insert rolls back.
            Insert();
        }
        /// <summary>
        /// Konstruktor zur Erstellung einer Lagerbuchung bei Einzelobjekt
        /// </summary>
        /// <param name="Leo">
        /// Lagerobjekt
        /// </param>
        /// <param name="Variante">
        /// IList der Variante
        /// </param>
        public InventurLagerbuchung(Inventur AktInventur, Artikel.Lagerverwaltung.LagerEinzelobjekt Leo, IList Variante, decimal Umlagerungsmenge, decimal MengeAusgangslager, decimal MengeZiellager) : this()
        {
            user                    = AktInventur.user;
            dbConn                  = user.Datenbankverbindung;
            aktInventur             = AktInventur;

            // The variant comes from the storage object, not from Variante[0].
            variantenID             = Leo.VariantenID;
            ausgangsLagerOrtID      = Convert.ToInt32(Variante[3]);
            ausgangsLOBereichID     = Convert.ToInt32(Variante[4]);
            ausgangsLOPlatzID       = Convert.ToInt32(Variante[5]);
            zielLagerOrtID          = Convert.ToInt32(Variante[6]);
            zielLOBereichID         = Convert.ToInt32(Variante[7]);
            zielLOPlatzID           = Convert.ToInt32(Variante[8]);

            kommentar               = "";
            mengeAusgangslager      = MengeAusgangslager;
            mengeZiellager          = MengeZiellager;
            umlagerungsmenge        = Umlagerungsmenge;
            leoID                   = Leo.ID;
            ErmittleArtikelDaten();
            
            ausgangsLOBezeichnung   = ErmittleBezeichnung(this.ausgangsLOBereichID);
            zielLOBezeichnung	    = ErmittleBezeichnung(this.zielLOBereichID);
            seriennummer            = Leo.Serial;
            chargennummer           = Leo.Charge;
            zeichnungsnummer        = Leo.Zeichnungsnummer;
            // Taken from the base article of the variant, so it can differ from the object's own
            // drawing number.
            zeichnungsnummerstamm   = ErmittleStammZeichnungsnummer(Leo.VariantenID);
            
            dateAusgang             = dbConn.GetDateTime(false);
            dateEingang             = dateAusgang;
            // A nonzero transfer quantity already marks the row as booked on insert, although no
            // transfer runs here; for example, 5 gives true and 0 gives false.
            gebucht                 = umlagerungsmenge != 0;

            Insert();
        }
        #endregion

        #region public properties
        public DateTime DateAusgang
        {
            get{return this.dateAusgang;}	
        }
        public DateTime DateEingang
        {
            get{return this.dateEingang;}	
        }
        public bool Gebucht
        {
            get{return this.gebucht;}
            // Changes only the in-memory value; Save writes it to the row.
            set{this.gebucht = value;}
        }
        public decimal MengeAusgangslager
        {
            get{return this.mengeAusgangslager;}
        }
        public decimal MengeZiellager
        {
            get{return this.mengeZiellager;}	
        }
        public decimal Umlagerungsmenge
        {
            get{return this.umlagerungsmenge;}
            // Changes only the in-memory value; Save writes it, and UmbuchenLEO moves this
            // quantity.
            set{this.umlagerungsmenge = value;}
        }
        public int AusgangsLagerOrtID
        {
            get{return this.ausgangsLagerOrtID;}	
        }
        public int AusgangsLOBereichID
        {
            get{return this.ausgangsLOBereichID;}	
        }
        public int AusgangsLOPlatzID
        {
            get{return this.ausgangsLOPlatzID;}	
        }
        public int VariantenID
        {
            get{return this.variantenID;}	
        }
        public int ZielLagerOrtID
        {
            get{return this.zielLagerOrtID;}	
        }
        public int ZielLOBereichID
        {
            get{return this.zielLOBereichID;}	
        }
        public int ZielLOPlatzID
        {
            get{return this.zielLOPlatzID;}	
        }
        public string AusgangsLOBezeichnung
        {
            get{return this.ausgangsLOBezeichnung;}	
        }
        public string Chargennummer
        {
            get{return this.chargennummer;}	
        }
        public string Herstellernummer
        {
            get{return this.herstellernummer;}	
        }
        public string Kommentar
        {
            get{return this.kommentar;}	
        }
        public string Seriennummer
        {
            get{return this.seriennummer;}	
        }
        public string VarBezeichnung
        {
            get{return this.varBezeichnung;}	
        }
        public string VarBezeichnung2
        {
            get{return this.varBezeichnung2;}	
        }
        public string VarNummer
        {
            get{return this.varNummer;}	
        }
        public string Zeichnungsnummer
        {
            get{return this.zeichnungsnummer;}	
        }
        public string Zeichnungsnummerstamm
        {
            get{return this.zeichnungsnummerstamm;}	
        }
        public string ZielLOBezeichnung
        {
            get{return this.zielLOBezeichnung;}
        }
        #endregion
		
        #region public methods
        /// <summary>
        /// ermittelt die Artikelbezeichnung usw
        /// </summary>
        private void		ErmittleArtikelDaten()
        {
            // Any failure, including a missing variant row, ends in the same ApplicationException
            // from the catch block, which replaces the original exception.
            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT v.aBez,v.aBeschr,v.aArtikelNummer, v.aHerstellernummer " +
                    "FROM varianten v WHERE v.VariantenID=" + this.VariantenID.ToString()))
                {
                    if (!reader.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden aus der Variante#'{0}' aufgetreten.", this.VariantenID));
                    }
                    this.varBezeichnung = reader.GetString("aBez");
                    this.varBezeichnung2 = reader.GetString("aBeschr");
                    this.varNummer = reader.GetString("aArtikelNummer");
                    // Only the manufacturer number is read null-safe; the other three columns are
                    // read with GetString.
                    this.herstellernummer = reader.GetNullsafeString("aHerstellernummer");
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden aus der Variante#'{0}' aufgetreten.", this.VariantenID));
            }
        }

        /// <summary>
        /// ermittelt die Lagerbezeichnung
        /// </summary>
        /// <param name="LagerBereichID">
        /// ID des LagerBereichs
        /// </param>
        private string		ErmittleBezeichnung(int LagerBereichID)
        {
            // Goes from the area to its owning storage and returns that storage's name.
            return Artikel.Lagerverwaltung.LagerManager.GetLagerBereich(LagerBereichID).Lager.Bezeichnung;
        }

        /// <summary>
        /// ermittelt die Stammzeichnungsnummer aus der Variante
        /// </summary>
        private string		ErmittleStammZeichnungsnummer(int VariantenID)
        {
            // Joins the variant to its base article and returns the base article's drawing number.
            string ZNR = dbConn.gettext("SELECT b.aZeichnungsnummer AS ZeichnungsnummerStamm FROM varianten v JOIN basisartikel b ON v.BasisArtikelID = b.BasisArtikelID WHERE v.variantenID = " + VariantenID.ToString());
            // A null result, such as no matching row, becomes an empty string so the stored column
            // is never null from here.
            if (ZNR == null)
            {
                ZNR = "";
            }
            return ZNR;
        }

        /// <summary>
        /// Insert
        /// </summary>
        private void		Insert()
        {
            try
            {
                // The insert runs in its own transaction so a failure can be rolled back before
                // the exception is passed on.
                dbConn.BeginTransaction_OBSOLETE();
                // Returns the generated key of the new row, which Save needs later.
                this.inventurLagerbuchungID = dbConn.InsertValues_ID ("inventurlagerbuchung", 
                    new Parameter("InventurID",             this.aktInventur.InventurID),
                    new Parameter("VariantenID", 	        this.variantenID),
                    new Parameter("AusgangsLagerOrtID",     this.ausgangsLagerOrtID),
                    new Parameter("AusgangsLOBereichID",    this.ausgangsLOBereichID),
                    new Parameter("AusgangsLOPlatzID",      this.ausgangsLOPlatzID),
                    new Parameter("ZielLagerOrtID",         this.zielLagerOrtID),
                    new Parameter("ZielLOBereichID",        this.zielLOBereichID),
                    new Parameter("ZielLOPlatzID",          this.zielLOPlatzID),
                    new Parameter("aVariantenBezeichnung",  this.varBezeichnung),
                    new Parameter("aVariantenBezeichnung2", this.varBezeichnung2),
                    new Parameter("aVariantenNummer",       this.varNummer),
                    new Parameter("aHerstellernummer",      this.herstellernummer),
                    new Parameter("aKommentar",             this.kommentar),
                    new Parameter("aAusgangsLagerBezeichnung",this.ausgangsLOBezeichnung),
                    new Parameter("aZielLagerBezeichnung",   this.zielLOBezeichnung),
                    new Parameter("aSeriennummer",          this.seriennummer),
                    new Parameter("aChargennummer",         this.chargennummer),
                    new Parameter("aZeichnungsnummer",      this.zeichnungsnummer),
                    new Parameter("aZeichnungsnummerStamm", this.zeichnungsnummerstamm),
                    new Parameter("fpMengeAusgangslager",   this.mengeAusgangslager),
                    new Parameter("fpMengeZiellager",       this.mengeZiellager),
                    new Parameter("fpUmlagerungsmenge",     this.umlagerungsmenge),
                    new Parameter("dateAusgang",            this.dateAusgang),
                    new Parameter("dateEingang",            this.dateEingang),
                    new Parameter("LeoID",                  this.leoID),
                    new Parameter("bGebucht",               this.gebucht));
                // The row is committed before the constructor returns.
                dbConn.Commit_OBSOLETE();
            }
            catch(Exception e)
            {
                // Rolls back the open transaction and then passes the failure on to the caller, so
                // the constructor fails too.
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Lädt die Daten aus der Datenbank
        /// </summary>
        /// <param name="InventurLagerbuchungID">
        /// ID des InventurLagerbuchung-Datensatzes
        /// </param>
        private void		Laden(int InventurLagerbuchungID)
        {
            try
            {
                // Reads the whole row by its key; the columns are then picked by name.
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT ib.* FROM inventurlagerbuchung ib " +
                    "WHERE InventurLagerbuchungID=" + InventurLagerbuchungID.ToString()))
                {
                    // A missing row throws here, but the catch block below replaces that message
                    // with its own.
                    if (reader.Read() == false)
                    {
                        throw new ApplicationException(Sprachtools.Translate("Die Daten der InventurLagerbuchung #{0} konnten nicht gelesen werden!", InventurLagerbuchungID));
                    }
                    this.inventurLagerbuchungID     = reader.GetInt32("InventurLagerbuchungID");
                    this.variantenID                = reader.GetInt32("VariantenID");
                    this.ausgangsLagerOrtID         = reader.GetInt32("AusgangsLagerOrtID");
                    this.ausgangsLOBereichID        = reader.GetInt32("AusgangsLOBereichID");
                    this.ausgangsLOPlatzID          = reader.GetInt32("AusgangsLOPlatzID");
                    this.zielLagerOrtID             = reader.GetInt32("ZielLagerOrtID");
                    this.zielLOBereichID            = reader.GetInt32("ZielLOBereichID");
                    this.zielLOPlatzID              = reader.GetInt32("ZielLOPlatzID");
                    this.kommentar                  = reader.GetString("aKommentar");
                    this.mengeAusgangslager         = reader.GetDecimal("fpMengeAusgangslager");
                    this.mengeZiellager             = reader.GetDecimal("fpMengeZiellager");
                    this.varBezeichnung             = reader.GetString("aVariantenBezeichnung");
                    this.varBezeichnung2            = reader.GetString("aVariantenBezeichnung2");
                    this.varNummer                  = reader.GetString("aVariantenNummer");
                    this.herstellernummer           = reader.GetString("aHerstellernummer");
                    this.ausgangsLOBezeichnung      = reader.GetString("aAusgangsLagerBezeichnung");
                    this.seriennummer               = reader.GetString("aSeriennummer");
                    this.chargennummer              = reader.GetString("aChargennummer");
                    this.zeichnungsnummer           = reader.GetString("aZeichnungsnummer");
                    this.zeichnungsnummerstamm      = reader.GetString("aZeichnungsnummerStamm");
                    this.zielLOBezeichnung          = reader.GetString("aZielLagerBezeichnung");
                    this.dateAusgang                = reader.GetDateTime("dateAusgang");
                    this.dateEingang                = reader.GetDateTime("dateEingang");
                    // Read null-safe with 0 as default, so a row without a storage object is
                    // treated as having none.
                    this.leoID                      = reader.GetNullsafeInt("leoID",0);
                    this.gebucht                    = reader.GetBoolean("bGebucht");
                    this.umlagerungsmenge           = reader.GetDecimal("fpUmlagerungsmenge");
                }
            }
            catch (Exception)
            {
                // Any failure while reading, including a missing or mistyped column, is reported
                // only with the requested ID.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Inventurvariante #{0} aufgetreten", InventurLagerbuchungID));
            }
        }

        /// <summary>
        /// Save
        /// </summary>
        public void		Save()
        {
            try 
            {
                this.dbConn.BeginTransaction_OBSOLETE();
                // Updates only the receipt date, the booked flag and the transfer quantity; all
                // other columns stay as they were inserted.
                this.dbConn.UpdateValues ("inventurlagerbuchung", "InventurLagerbuchungID=" +inventurLagerbuchungID.ToString(),
                    new Parameter("dateEingang",      this.dateEingang),
                    new Parameter("bGebucht",         this.gebucht),
                    new Parameter("fpUmlagerungsmenge", this.umlagerungsmenge));
                this.dbConn.Commit_OBSOLETE();
            }
            catch(Exception e)
            {
                this.dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// führt die tatsächliche Umbuchung vom Ausgangs- auf das Zielobjekt, bzw Zielbereich
        /// </summary>
        public void         Umbuchen(Inventur AktInventur)
        {
            // A leoID of 0 marks a row without a single storage object; it is only marked booked,
            // and no stock moves.
            if (leoID != 0)
            {
                UmbuchenLEO(leoID, AktInventur);
            }
            // Reached only when UmbuchenLEO returns normally; if it throws, the flag, the date and
            // the row stay unchanged.
            gebucht = true;
            // The receipt date becomes the database time of the transfer, replacing the creation
            // time.
            dateEingang = dbConn.GetDateTime(false);
            Save();
        }

        /// <summary>
        /// Umbuchen für Einzelobjekt
        /// </summary>
        private void         UmbuchenLEO(int LeoID, Inventur AktInventur)
        {
            // The passed inventory replaces the stored one before the movement object is taken
            // from it.
            aktInventur = AktInventur;
            Artikel.Artikelstamm.Variante Var = Artikel.Artikelstamm.Variante.Load(VariantenID);
            // Without an inventory the movement object is null and is passed on as null.
            Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt BewObj = aktInventur == null ? null : aktInventur.GetBewegungsObjekt(null);
            // Source and target slots are resolved from the stored slot IDs; the area and location
            // IDs are not used for the move.
            Artikel.Lagerverwaltung.LagerPlatz Platz = Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(ausgangsLOPlatzID);
            Artikel.Lagerverwaltung.LagerPlatz Zielplatz = Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(zielLOPlatzID);
            // The storage object is loaded fresh by its ID rather than taken from the constructor
            // argument.
            Artikel.Lagerverwaltung.LagerEinzelobjekt LEO = new Artikel.Lagerverwaltung.LagerEinzelobjekt(LeoID);
            decimal AusgebuchteMenge;
            // Moves umlagerungsmenge of the object from the source slot to the target slot,
            // passing the object's best-before date and the storage strategy from the warehouse
            // settings.
            Artikel.Lagerverwaltung.Lagerverwaltung.Aus_Um_lagern(Var, Platz, Zielplatz, LEO, null, PositionsTyp.Unbekannt, BewObj, this.umlagerungsmenge, null, Artikel.Lagerverwaltung.Option.Normal, out AusgebuchteMenge, Artikel.Lagerverwaltung.LEOTyp.Bestand, false, false, LEO == null ? null : LEO.MHD, wawieinrichtung.Lagerhaltungsstrategie, false, true);

        }
        #endregion
    }
}
