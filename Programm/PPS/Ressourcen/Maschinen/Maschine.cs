/*
 * Models one machine resource and keeps it in step with four database rows: the machine row, a
 * detail row, a shared resource header row and a maintenance row. The parameterless constructor
 * creates all of these in one transaction and takes the edit lock. The other constructors find an
 * existing machine and fill it through Load, which also builds the row locker from the header's
 * version hash. Property setters write old and new values to the History helper, and Load switches
 * that helper off while it fills fields. Save, Delete and MaschineStillegen write through the same
 * connection inside transactions, and QueryEditmode reloads the data whenever the lock is granted.
 * An optional static cache lets GetMaschine hand out one shared instance per machine ID.
 */
using FiBuModul.Kostenstelle;
using DatabaseLibrary;
using AnlagenBuchhaltung.AnlagenGüter;
using Mgmt.Kalender;
using Mgmt.EinsatzPlanung;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using PPS.Fertigungsaufträge.BDE;
using PPS.Konstanten;
using PPS.Organisationseinheiten;
using PPS.Planung;
using PPS.Planung.Technologien.Logging;
using PPS.Ressourcen.Meldungen;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using IsoCode = WindowsControlLibrary.Globalization.IsoCode;
using CallaTia;
using CallaTia.Basis;
using PPS.Enumerations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace PPS.Ressourcen.Maschinen
{
        /// <summary>
        /// Its values are split over the Maschine, Ressourcendetaildatensatz and RessourcenHeader
        /// tables. The Maschine row links to the other rows through DetailID, RessourcenHeaderID
        /// and WartungID.
        /// </summary>
        public class Maschine : Ressource, IMeldung, ILockableDatensatz, PPS.Ressourcen.IKostenRessource, PPS.Planung.IPPSKostenobjekt
	{
		#region Fields 

		/// <summary>
		/// The constructors take user and dbConn from User.Current. Every database call in the
		/// class goes through dbConn.
		/// </summary>
		private User user;
		private DbConnection dbConn;
		/// <summary>
		/// This is set by the parameterless constructor, or by Load when it is still null.
		/// QueryEditmode, LeaveEditmode, Editiermodus and Save dereference it.
		/// </summary>
		private DataRowLocker rowLocker;

		private string serienNummer;
		/// <summary>
		/// This is the key of the Wartungsdaten row. A value of 0 makes the Wartung property return
		/// null.
		/// </summary>
		private int wartungID;
		private Wartung wartung;
		/// <summary>
		/// Null means "not loaded yet". The AlleMeldungen getter loads it on first use, and the
		/// setter can replace it.
		/// </summary>
		private List<Maschinenmeldung> alleMeldungen;
		private List<Abwesenheit> abwesenheiten;

		/// <summary>
		/// This is read lazily by LoadBild. It is written by Savebild only when bildGeladen is
		/// true.
		/// </summary>
		private byte[] imageData;
		private int langtextID;

		/// <summary>
		/// This is assigned only by the parameterless constructor, which takes the new machine's
		/// number from it. Loaded machines leave it null.
		/// </summary>
		private readonly LaufnummerAlpha lfdnr;
		
		private MehrsprachenText langBeschr;

		private WertEinheit laufzeitTageProJahr;
		private WertEinheit rüstenStundenProTag;
		private WertEinheit bearbeitenStundenProTag;
		private WertEinheit flächenBedarfQm;
		private int schichtplanSetID;
		
		private decimal stromRüsten;
		private decimal stromBearbeiten;
		private decimal sonstigeKostenStundeRüsten;
		private decimal sonstigeKostenStundeBearbeiten;
		private decimal sonstigeKostenJahr;
		private decimal instandhaltungKostenJahr;

		/// <summary>
		/// These two fields hold the stored dateStillgelegt and bArchiv columns. Load reads them
		/// and Save writes them back.
		/// </summary>
		private DatabaseLibrary.ZephirDate datumStillegung;
		private bool maschineStillgelegt;

		private Anlagengut anlagenGut;

		/// <summary>
		/// This stays false until the image has been read or assigned. It stops LoadBild from
		/// running twice, and it stops Savebild from overwriting an image that was never read.
		/// </summary>
		private bool bildGeladen;

		#endregion

		#region Properties

		public bool MaschineStillgelegt
		{
			get { return maschineStillgelegt; }
			set { maschineStillgelegt = value; }
		}

		public DatabaseLibrary.ZephirDate DatumStillegung
		{
			get { return datumStillegung; }
			set { datumStillegung = value; }
		}

		private PPS.Planung.Technologien.Logging.HistoryLogHelper histLogHelper;

		public Anlagengut AnlagenGut
		{
			get { return anlagenGut; }
			set
			{
				// Only the change from one asset to another logs both names. Assigning an asset
				// when none was set, or clearing it, logs empty strings and passes false as the
				// second argument. Null to null logs nothing.
				if( anlagenGut != null && value != null )  History.AddEntry( new HistoryCheckEntry( AnlagenGut.Bezeichnung, value.Bezeichnung, MaschinenKonstanten.ANLAGENGUT_PROPNAME ) );
				else if( anlagenGut == null && value != null ) History.AddEntry( new HistoryCheckEntry( "", value.Bezeichnung, MaschinenKonstanten.ANLAGENGUT_PROPNAME ), false );
				else if( anlagenGut != null && value == null ) History.AddEntry( new HistoryCheckEntry( "", "", MaschinenKonstanten.ANLAGENGUT_PROPNAME ), false );
				anlagenGut = value;
			}
		}

		public WertEinheit LaufzeitTageProJahr
		{
			get { return laufzeitTageProJahr; }
			set
			{
				// Every history-tracked setter follows this pattern: it logs the old value against
				// the new one under a property-name constant, then stores the new value. Load
				// assigns most of these fields directly, so loading does not create entries.
				History.AddEntry( new HistoryCheckEntry( laufzeitTageProJahr, value, MaschinenKonstanten.LAUFZEIT_PROPNAME ) );
				laufzeitTageProJahr = value;
			}
		}

		public WertEinheit RüstenStundenProTag
		{
			get { return rüstenStundenProTag; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( rüstenStundenProTag, value, MaschinenKonstanten.RUESTZEIT_PROPNAME ) );
				rüstenStundenProTag = value;
			}
		}

		public WertEinheit BearbeitenStundenProTag
		{
			get { return bearbeitenStundenProTag; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( bearbeitenStundenProTag, value, MaschinenKonstanten.BEARBZEIT_PROPNAME ) );
				bearbeitenStundenProTag = value;
			}
		}

		public WertEinheit FlächenBedarfQm
		{
			get { return flächenBedarfQm; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( flächenBedarfQm, value, MaschinenKonstanten.FBEDARF_PROPNAME ) );
				flächenBedarfQm = value;
			}
		}

		public decimal StromRüsten
		{
			get { return stromRüsten; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( stromRüsten, value, MaschinenKonstanten.STROMRUESTEN_PROPNAME ) );
				stromRüsten = value;
			}
		}

		public decimal StromBearbeiten
		{
			get { return stromBearbeiten; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( stromBearbeiten, value, MaschinenKonstanten.STROMBEARB_PROPNAME ) );
				stromBearbeiten = value;
			}
		}

		public decimal SonstigeKostenStundeRüsten
		{
			get { return sonstigeKostenStundeRüsten; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( sonstigeKostenStundeRüsten, value, MaschinenKonstanten.SONSTKOSTEN_RUESTEN_PROPNAME ) );
				sonstigeKostenStundeRüsten = value;
			}
		}

		public decimal SonstigeKostenStundeBearbeiten
		{
			get { return sonstigeKostenStundeBearbeiten; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( SonstigeKostenStundeBearbeiten, value, MaschinenKonstanten.SONSTKOSTEN_BEARB_PROPNAME ) );
				sonstigeKostenStundeBearbeiten = value;
			}
		}

		public decimal SonstigeKostenJahr
		{
			get { return sonstigeKostenJahr; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( sonstigeKostenJahr, value, MaschinenKonstanten.SONSTKOSTEN_FIX_PROPNAME ) );
				sonstigeKostenJahr = value;
			}
		}

		public decimal InstandhaltungKostenJahr
		{
			get { return instandhaltungKostenJahr; }
			set
			{
				History.AddEntry( new HistoryCheckEntry( instandhaltungKostenJahr, value, MaschinenKonstanten.INSTANDKOSTEN_PROPNAME ) );
				instandhaltungKostenJahr = value;
			}
		}

		/// <summary>
		/// The auto-properties below are not written to History. Load fills them and Save persists
		/// them like the other columns.
		/// </summary>
		public int NutzungsdauerKalkulatorisch { get; set; }

		public int NutzungsdauerBilanziell { get; set; }

		public int Anschaffungsjahr { get; set; }

		public decimal Anschaffungskosten { get; set; }

		public decimal Wiederbeschaffungskosten { get; set; }

		public decimal Schrottwert { get; set; }

		public decimal Zinssatz { get; set; }
		#endregion


		#region Ressource Implementierung

		public override FapTyp FapTyp => FapTyp.Maschine;

		public MehrsprachenText LangBeschreibung
		{
			get
			{
				// A machine loaded with LangtextID 0 gets null here. A new machine already has an
				// empty text from the constructor, so it is not built lazily.
				if( langBeschr == null && langtextID != 0 )
					langBeschr = new MehrsprachenText( langtextID );

				return langBeschr;
			}
		}

		public override RessourcenStatus RessourcenStatus
		{
			get
			{
				// The previous value is kept so that the header row is only written when the
				// derived status actually changes.
				var vorher = ressourcenStatus;
				var now = DbConnection.Current.GetDateTime( false );

				// A message blocks the machine while Von is before now and Bis is either open or
				// still in the future. Example: Von at 08:00, Bis empty, now 10:00 gives Gesperrt.
				// Because both comparisons are strict, the machine is not blocked at the exact
				// instant Von.
				if( AlleMeldungen.Where( w => now > w.Von && ( !w.Bis.HasValue || now < w.Bis.Value ) ).Any() )
				{
					ressourcenStatus = RessourcenStatus.Gesperrt;
				}
				else
				{
					// Without an active message, the status comes from the running time recording:
					// InProduktion if it reports the machine as producing at this moment,
					// otherwise Frei.
					ressourcenStatus = LfdZeiterfassung.InProduktion( now, this ) ? RessourcenStatus.InProduktion : RessourcenStatus.Frei;
				}
	
				if( vorher != ressourcenStatus )
				{
					// Reading this property can therefore write eStatus to RessourcenHeader
					// straight away, outside any Save transaction. It also loads AlleMeldungen on
					// first use.
					dbConn.UpdateValues( "RessourcenHeader", "RessourcenHeaderID = " + RessourcenHeaderID,
						new Parameter( "eStatus", ressourcenStatus.ID ) );
				}
				return ressourcenStatus;
			}
		}

		public string MaschinenNummer
		{
			get { return Nummer; }
			set
			{
				// The renumbering goes through History.AendereNummer rather than a
				// HistoryCheckEntry. The setter then writes the field nummer, while the getter
				// reads it back through Nummer.
				History.AendereNummer( Nummer, value );
				nummer = value;
			}
		}

		public string SerienNummer
		{ 
			get { return serienNummer; }
			set 
			{
				History.AddEntry( new HistoryCheckEntry( serienNummer, value, PPS.Konstanten.Konstanten.SERIENNUMMER_PROPNAME ) );
				serienNummer = value;
			}
		}

		public override string BeschreibungRTF
		{
			get { return base.BeschreibungRTF; }
			set
			{ 
				// Load assigns this property (not the field), so it relies on History.Enabled
				// being false while loading.
				History.AddEntry( new HistoryCheckEntry( base.BeschreibungRTF, value, PPS.Konstanten.Konstanten.BEMERK_PROPNAME ) );
				base.BeschreibungRTF = value;
			}
		}

		public override string BeschreibungHistoryRTF
		{
			get { return base.BeschreibungHistoryRTF; }
			set
			{ 
				History.AddEntry( new HistoryCheckEntry( base.BeschreibungHistoryRTF, value, PPS.Konstanten.Konstanten.BEMERKHIST_PROPNAME ) );
				base.BeschreibungHistoryRTF = value;
			}
		}

		public byte[] ImageData
		{
			get
			{
				// The first read fetches the blob from Maschine_Bild. Afterwards the cached array
				// is returned, even if it is null.
				if( !bildGeladen )
					LoadBild();

				return imageData;
			}
			set
			{
				imageData = value;
				// Assigning a value, null included, marks the image as loaded, so the next Save
				// writes exactly this value to the blob.
				bildGeladen = true;
			}
		}
		public override int SchichtplanSetID => schichtplanSetID;
		public List<Maschinenmeldung> AlleMeldungen
		{
			// Messages are loaded by RessourcenHeaderID, not by machine ID, and cached until
			// replaced through the setter.
			get { return alleMeldungen ?? ( alleMeldungen = Maschinenmeldung.Load( RessourcenHeaderID ) ); }
			set { alleMeldungen = value; }
		}
		/// <summary>
		/// The maintenance data is created once from wartungID and then reused. IMeldung.Wartung
		/// reads and writes the same field.
		/// </summary>
		public override Wartung Wartung =>	wartung ?? ( wartungID == 0 ? null : wartung = new Wartung( wartungID ) );
		/// <summary>
		/// All absences of this machine are loaded once over the full DateTime range and then
		/// cached.
		/// </summary>
		public override List<Abwesenheit> Abwesenheiten => abwesenheiten ?? ( abwesenheiten = Abwesenheit.LoadAbwesenheiten( RessourceTyp.Maschine, RessourcenHeaderID, DateTime.MinValue, DateTime.MaxValue ) );
		#endregion
		#region PPS.Ressource override

		/// <summary>
		/// This is set to true only after Delete has removed the rows.
		/// </summary>
		public bool Deleted { get; private set; }
		public override string Bezeichnung
		{
			get
			{
				return base.Bezeichnung;
			}
			set 
			{
				History.AddEntry( new HistoryCheckEntry( base.Bezeichnung, value, PPS.Konstanten.Konstanten.BEZ_PROPNAME ) );
				base.Bezeichnung = value;
			}
		}

		public override string MatchCode
		{
			get
			{
				return base.MatchCode;
			}
			set 
			{
				History.AddEntry( new HistoryCheckEntry( base.MatchCode, value, PPS.Konstanten.Konstanten.MATCHCODE_PROPNAME ) );
				base.MatchCode = value;
			}
		}

		public override Kostenstelle KST
		{
			get
			{
				return base.KST;
			}
			set 
			{

				// This mirrors the AnlagenGut setter. Only a change between two cost centres logs
				// both names, and assigning or clearing passes false.
				if( kst != null && value == null ) History.AddEntry( new HistoryCheckEntry( "", "", MaschinenKonstanten.KST_PROPNAME ), false );
				else if( kst == null && value != null ) History.AddEntry( new HistoryCheckEntry( "", value.Bezeichnung, MaschinenKonstanten.KST_PROPNAME ), false );
				else if( kst != null && value != null ) History.AddEntry( new HistoryCheckEntry( kst.Bezeichnung, value.Bezeichnung, MaschinenKonstanten.KST_PROPNAME ) );
				
				base.KST = value;
			}
		}

		public override HistoryLogHelper History
		{
			get
			{
				// The helper is created on first access. Load and Save both reach it through this
				// property.
				if( histLogHelper == null ) histLogHelper = new HistoryLogHelper( this, HistoryTables.Maschine );
				return histLogHelper;
			}
		}
		#endregion

              /// <summary>
              /// The rows are created in dependency order. First the detail and machine rows, whose
              /// IDs are needed later. Then the number and the shift plan set. Then the header row
              /// referencing the machine. Then the maintenance row. Finally the machine row is
              /// updated with all foreign keys. IsNew stays true, so Discard removes these rows
              /// again.
              /// </summary>
              public Maschine()
		{
			bildGeladen = false;

			user = User.Current;
			dbConn = user.Datenbankverbindung;
			IsNew = true;
			Modified = true;
			Kostenobjekt = new Kostenobjekt();

			// The four quantities start at zero with fixed unit IDs. Load rebuilds them with the
			// same IDs, and Save stores only Wert, so the unit itself is never persisted.
			laufzeitTageProJahr = new WertEinheit( 0.0M, EinheitenTabelle.GetEinheitByID( 14 ) );
			rüstenStundenProTag = new WertEinheit(0.0M, EinheitenTabelle.GetEinheitByID(13));
			bearbeitenStundenProTag = new WertEinheit(0.0M, EinheitenTabelle.GetEinheitByID(13));
			flächenBedarfQm = new WertEinheit( 0.0M, EinheitenTabelle.GetEinheitByID( 23 ) );
			

			langBeschr = new MehrsprachenText( true );
			
			// If no standard plant area exists, the header insert stores DbTools.NullSafeID(0) for
			// WerkbereichID.
			Werkbereich = Werkbereich.GetStandardwerkbereich();
			
			var iso = User.Current.IsoCode;
			zjBezeichnung = new ZJson( iso );
			zjMatchCode = new ZJson( iso );
			try
			{
				dbConn.BeginTransaction_OBSOLETE();
				AngelegtAm = dbConn.GetDateTime( false );

				DetailDatensatzID = dbConn.InsertValues_ID( "RessourcenDetailDatensatz" );
				ID = dbConn.InsertValues_ID( "Maschine" );

				// The running number is drawn from aNummer of the RessourcenHeader rows whose
				// TypID equals the machine type.
				lfdnr = new LaufnummerAlpha( NummerTyp.Maschine, "RessourcenHeader", "aNummer",
					"TypID = " + ((int)FapTyp).ToString(), true );
				nummer = lfdnr.Nummer;
				schichtplanSetID = SchichtplanZuordnung.CreateSchichtplanSet();

				RessourcenHeaderID = dbConn.InsertValues_ID( "RessourcenHeader",
					new Parameter( "dateAngelegtAm", AngelegtAm ),
					new Parameter( "RessourcenID",  ID ),
					new Parameter("aNummer", nummer),
					new Parameter("TypID", FapTyp.ID),
					new Parameter("WerkbereichID", Werkbereich != null ? Werkbereich.ID : DbTools.NullSafeID(0))
					);

				wartungID = dbConn.InsertValues_ID("Wartungsdaten");

				dbConn.UpdateValues( "Maschine", "MaschinenID =" + ID,
					new Parameter( "WartungID", wartungID ),
					new Parameter( "DetailID", DetailDatensatzID ),
					new Parameter( "RessourcenHeaderID", RessourcenHeaderID ),
					new Parameter("SchichtModellSetID", schichtplanSetID)
				);

				// The locker is keyed on RessourcenHeaderID, so it can only be created after the
				// header insert. QueryEditmode then reloads the freshly inserted rows through
				// Load, which keeps this locker because it is no longer null.
				rowLocker  = CreateDataRowLocker(); 
				QueryEditmode();
				dbConn.Commit_OBSOLETE();
			}
			catch( Exception ex )
			{
				dbConn.Rollback_OBSOLETE();
				// Any failure rolls back every insert. It is rethrown as an ApplicationException
				// that carries only the message of the original exception.
				throw new ApplicationException( ex.Message );
			}
		}

		/// <summary>
		/// Load throws the not-found exception if no machine-type header row matches this ID.
		/// </summary>
		public Maschine( int id )
		{
			bildGeladen = false;

			user = User.Current;
			dbConn = user.Datenbankverbindung;
			ID = id;
			Load( id );
		}

		public Maschine(string maschinenNummer)
		{
			bildGeladen = false;

			user = User.Current;
			dbConn = user.Datenbankverbindung;
			// A null number is treated as an empty string, and single quotes are doubled before
			// the value is embedded in the SQL text.
			var nummerSql = ( maschinenNummer ?? string.Empty ).Replace( "'", "''" );
			using( var r = dbConn.getResultReaderEx( "SELECT MaschinenID from Maschine a left join Ressourcenheader h on h.RessourcenHeaderID = a.ressourcenheaderId where aNummer='" + nummerSql + "'" ) )
			{
				// Throws ZephirRecordNotFoundException if no machine has this number. If several
				// match, the first row read wins.
				if( !r.Read() )
					throw new ZephirRecordNotFoundException( Sprachtools.Translate( "Die Maschine wurde nicht gefunden." ) );

				ID = r.GetInt32( "MaschinenID" );
			}
			Load( ID );
		}

		#region CAche
		/// <summary>
		/// This is keyed by MaschinenID and is null while caching is off.
		/// </summary>
		private static Dictionary<int, Maschine> ht_cacheMaschine;

		public static bool CacheDataFromDB
		{
			get { return ht_cacheMaschine != null; }
			set
			{
				// Switching the cache off drops every cached instance. Switching it on while it is
				// already on keeps the existing entries.
				if( !value && ht_cacheMaschine != null )
					ht_cacheMaschine = null;

				else if( value && ht_cacheMaschine == null )
					ht_cacheMaschine = new Dictionary<int, Maschine>();
			}
		}

		/// <summary>
		/// With the cache off, each call loads a new instance. With it on, the first call for an ID
		/// loads and stores the instance, and later calls return that same object. Example:
		/// GetMaschine(5) twice with caching on gives one shared instance, so edits made through
		/// one reference are visible through the other.
		/// </summary>
		public static Maschine GetMaschine( int id )
		{
			if( ht_cacheMaschine == null ) return new Maschine( id );
			if( ht_cacheMaschine.ContainsKey( id ) ) return ht_cacheMaschine[id];

			var m = new Maschine( id );

			if( ht_cacheMaschine != null && !ht_cacheMaschine.ContainsKey( id ) )
			{
			    ht_cacheMaschine.Add(id, m);
			}

			return m;
		}
		#endregion

		/// <summary>
		/// This is called by the ID and number constructors and again by QueryEditmode whenever
		/// edit mode is granted. Any unsaved in-memory changes are therefore replaced by the stored
		/// values.
		/// </summary>
		private void Load( int id )
		{
			var iso = User.Current.IsoCode;
			zjBezeichnung = new ZJson( iso );
			zjMatchCode = new ZJson( iso );
			Kostenobjekt = new Kostenobjekt();

			ulong versionHash = 0;
			// The TypID filter means that an ID belonging to a header of another resource type is
			// reported as not found.
			var sql = new StringBuilder( "Select m.*, d.*, h.*, h.RessourcenHeaderID as HeaderID, " )
				.Append( "h.VersionHash as vh, h.estatus as Status, h.werkbereichid as werkbereichID " )
				.Append( "from Maschine m, Ressourcendetaildatensatz d, RessourcenHeader h " )
				.Append( "where MaschinenID=" )
				.Append( id )
				.Append( " and m.detailID = d.RessourcendetailID" )
				.Append( " and h.RessourcenHeaderID = m.RessourcenHeaderID" )
				.Append( " and h.TypID =" )
				.Append( ( (int)FapTyp.Maschine ).ToString() );

			using( var r = dbConn.getResultReaderEx( sql.ToString() ) )
			{
				if( !r.Read() )
					throw new ZephirRecordNotFoundException( Sprachtools.Translate( "Die Maschine wurde nicht gefunden." ) );

				zjBezeichnung.JSON = r.GetString( "aBezeichnung" );
				zjMatchCode.JSON = r.GetString( "aMatchCode" );

				// History is switched off so that assigning stored values through history-tracking
				// setters, such as BeschreibungRTF, is not logged as a user change. It is switched
				// back on before the reader is closed.
				History.Enabled = false;
				RessourcenHeaderID = r.GetInt32( "HeaderID" );
				nummer = r.GetString( "aNummer" );
				BeschreibungRTF = r.GetString( "aBemerkung" );
				BeschreibungHistoryRTF = r.GetString( "aBemerkungHistory" );
				serienNummer = r.GetString( "aSeriennummer" );
				AngelegtAm = r.GetDateTime( "dateAngelegtAm" );

				LetzteÄnderung = r.GetZephirDate( "dateLetzteAenderung" );

				DetailDatensatzID = r.GetInt32( "DetailID" );
				// Optional keys are read through GetNullsafeInt. The value 0 is what Wartung and
				// LangBeschreibung test for as "none".
				langtextID = r.GetNullsafeInt( "LangtextID" );
				kategorieID = r.GetNullsafeInt( "UnterTypID" );
				kstID = r.GetNullsafeInt( "KostenstelleID" );
				ktrID = r.GetNullsafeInt( "KostentraegerID" );

				Kostenobjekt.KostenTS = r.GetDecimal( "fpRuestkosten" );
				Kostenobjekt.KostenTMP = r.GetDecimal( "fpStueckkosten" );
				Kostenobjekt.KostenFix = r.GetDecimal( "fpKostenFIX" );

				// The status cached here is the baseline that the RessourcenStatus getter compares
				// against before it writes to the header.
				ressourcenStatus = RessourcenStatus.GetByID( r.GetInt32( "Status" ) );
				wartungID = r.GetNullsafeInt( "WartungID" );
				schichtplanSetID= r.GetNullsafeInt("SchichtModellSetID");
				WerkbereichID = r.GetNullsafeInt("werkbereichID");

				laufzeitTageProJahr = new WertEinheit( r.GetDecimal( "fpLaufzeitTageProJahr" ), EinheitenTabelle.GetEinheitByID( 14 ) );
				rüstenStundenProTag = new WertEinheit(r.GetDecimal( "fpRuestenStundenProTag" ), EinheitenTabelle.GetEinheitByID(13));
				bearbeitenStundenProTag = new WertEinheit(r.GetDecimal("fpBearbeitenStundenProTag"), EinheitenTabelle.GetEinheitByID(13));
				flächenBedarfQm = new WertEinheit( r.GetDecimal( "fpFlaechenBedarf" ), EinheitenTabelle.GetEinheitByID( 23 ) );
				stromRüsten = r.GetDecimal( "fpStromRuesten" );
				stromBearbeiten = r.GetDecimal( "fpStromBearbeiten" );
				sonstigeKostenStundeRüsten = r.GetDecimal( "fpSonstKostenStundeRuesten" );
				sonstigeKostenStundeBearbeiten = r.GetDecimal( "fpSonstKostenStundeBearbeiten" );
				sonstigeKostenJahr = r.GetDecimal( "fpSonstKostenJahr" );
				instandhaltungKostenJahr = r.GetDecimal( "fpInstandhaltungKostenJahr" );
				datumStillegung = r.GetZephirDate( "dateStillgelegt" );
				maschineStillgelegt = r.GetBoolean( "bArchiv" );

				var agId = r.GetNullsafeInt( "anlagenGutID" );
				// When the ID is 0, or the licence count is not above zero, anlagenGut is not set
				// here.
				if( agId != 0 && Lizenzen.GetLicenseCount( (LizenzTyp)33781154 ) > 0 ) // AnlagenBuchhaltung
					anlagenGut = new Anlagengut( agId );

				Anschaffungsjahr = r.GetInt32( "Anschaffungsjahr" );
				Anschaffungskosten = r.GetDecimal( "fpAnschaffungskosten" );
				Wiederbeschaffungskosten = r.GetDecimal( "fpWiederbeschaffungskosten" );
				NutzungsdauerKalkulatorisch = r.GetInt32( "NutzungsdauerKalkulatorisch" );
				NutzungsdauerBilanziell = r.GetInt32("NutzungsdauerBilanziell");
				Schrottwert = r.GetDecimal( "fpSchrottwert" );
				Zinssatz = r.GetDecimal( "fpZinssatz" );

				History.Enabled = true;
				// The header's version hash seeds the row locker that Load creates when none
				// exists yet.
				versionHash = (ulong)r.GetInt64( "vh" );
			}
			// A reload after QueryEditmode keeps the locker that holds the lock.
			if( rowLocker == null )
				rowLocker = CreateRowVersionInfo( versionHash );
		}

		private void LoadBild()
		{
			var data = dbConn.ReadBlob( "Maschine_Bild", "blobBild", "MaschineID", ID );
			// The image is marked as loaded even when no blob exists, so a missing image is not
			// queried again on every access.
			bildGeladen = true;

			if( data == null )
			{
				imageData = null;
				return;
			}

			imageData = data;
		}

		/// <summary>
		/// This only builds the SQL text; the caller runs it. The first branch lists machine
		/// positions of the order whose machine is archived with a stop date in the past. The
		/// second branch lists positions whose machine header has eStatus 2 and an open message
		/// that started before now. Both branches skip deleted positions and add the parent work
		/// step's name and number. Because of UNION ALL, a position matching both branches appears
		/// twice.
		/// </summary>
		public static string GetSqlInaktiveRessourcen( int fertigungsauftragsID )
		{
				var sqlQuery = "SELECT rh.ressourcenheaderid, m.maschinenid AS ressourcenid, rh.anummer, rh.abezeichnung, fap.apositionsnummer AS positionsnummer, rh.typid, ag.abezeichnung AS agbez, ag.aarbeitsgangnummer " +
				"FROM fertigungsauftragsposition fap " +
				"JOIN maschine m ON fap.etyp=" + FapTyp.Maschine.ID.ToString() + " AND m.maschinenid = fap.komponentenid AND m.datestillgelegt < NOW() AND m.bArchiv=1 " +
				"JOIN ressourcenheader rh on rh.ressourcenheaderid=m.ressourcenheaderid " +
				"JOIN fertigungsauftragsposition o ON o.positionid=fap.oberpositionid AND o.etyp=" +FapTyp.Arbeitsgang.ID.ToString() +" " +
				"JOIN arbeitsgang ag ON ag.arbeitsgangid=o.komponentenid " +
				"WHERE fap.fapgeloeschtid IS NULL AND fap.auftragid=" + fertigungsauftragsID + " "+
				"UNION ALL " +
				"SELECT rh.ressourcenheaderid, m.maschinenid AS ressourcenid, rh.anummer, rh.abezeichnung, fap.apositionsnummer AS positionsnummer, rh.typid, ag.abezeichnung AS agbez, ag.aarbeitsgangnummer " +
				"FROM fertigungsauftragsposition fap " +
				"JOIN maschine m ON fap.etyp="+ FapTyp.Maschine.ID.ToString() +" AND m.maschinenid = fap.komponentenid " +
				"JOIN ressourcenheader rh on rh.ressourcenheaderid=m.ressourcenheaderid AND rh.eStatus=2 " +
				"JOIN Maschinenmeldung mm ON mm.RessourcenheaderID=rh.ressourcenheaderid AND mm.datetimeVon<Now() AND mm.datetimeBis IS NULL "+
				"JOIN fertigungsauftragsposition o ON o.positionid=fap.oberpositionid AND o.etyp=" + FapTyp.Arbeitsgang.ID.ToString() +" " +
				"JOIN arbeitsgang ag ON ag.arbeitsgangid=o.komponentenid " +
				"WHERE fap.fapgeloeschtid IS NULL AND fap.auftragid=" + fertigungsauftragsID;

			return sqlQuery;
	
		}

		public static string GetMaschinenMitMeldungen( int faid )
		{
			var sql = "SELECT ";
			return sql;
		}

		/// <summary>
		/// Values are copied into an existing target. The target keeps its own IDs, number and
		/// database rows, and nothing is saved except the long text. WertEinheit values and the
		/// image bytes are duplicated, so the two machines share no mutable instances of those.
		/// Werkbereich, category and asset are shared by reference.
		/// </summary>
		public void Copy( Maschine zielMaschine )
		{
			zielMaschine.bezeichnung = Sprachtools.Translate( "Kopie von " ) + bezeichnung;
			zielMaschine.AngelegtAm = dbConn.GetDateTime( false );
			zielMaschine.Anschaffungsjahr = Anschaffungsjahr;
			zielMaschine.Anschaffungskosten = Anschaffungskosten;
			zielMaschine.bearbeitenStundenProTag = new WertEinheit( bearbeitenStundenProTag );
			zielMaschine.beschreibungHistoryRTF = beschreibungHistoryRTF;
			zielMaschine.beschreibungRTF = beschreibungRTF;
			// Unlike the field assignments around it, this goes through the setter and so adds a
			// history entry on the target.
			zielMaschine.FlächenBedarfQm = new WertEinheit( flächenBedarfQm );
			// Reading ImageData first loads the source image, so the field cloned here is filled.
			zielMaschine.ImageData = ImageData != null ? (byte[])imageData.Clone() : null;
			zielMaschine.instandhaltungKostenJahr = instandhaltungKostenJahr;
			zielMaschine.Kostenobjekt = Kostenobjekt.Copy( Kostenobjekt );
			zielMaschine.laufzeitTageProJahr = new WertEinheit( laufzeitTageProJahr );
			zielMaschine.LetzteÄnderung = new ZephirDate( dbConn.GetDate() );
			zielMaschine.matchCode = matchCode;
			zielMaschine.NutzungsdauerKalkulatorisch = NutzungsdauerKalkulatorisch;
			zielMaschine.rüstenStundenProTag = new WertEinheit( rüstenStundenProTag );
			zielMaschine.Schrottwert = Schrottwert;
			zielMaschine.sonstigeKostenJahr = sonstigeKostenJahr;
			zielMaschine.sonstigeKostenStundeBearbeiten = sonstigeKostenStundeBearbeiten;
			zielMaschine.sonstigeKostenStundeRüsten = sonstigeKostenStundeRüsten;
			zielMaschine.stromBearbeiten = stromBearbeiten;
			zielMaschine.stromRüsten = stromRüsten;
			zielMaschine.kategorie = kategorie;
			zielMaschine.user = User.Current;
			zielMaschine.Werkbereich = Werkbereich;
			zielMaschine.Wiederbeschaffungskosten = Wiederbeschaffungskosten;
			zielMaschine.Zinssatz = Zinssatz;
			zielMaschine.langBeschr = new MehrsprachenText( LangBeschreibung );
			// The copied long text is saved immediately to obtain its own ID, independent of any
			// later Save of the target.
			zielMaschine.langBeschr.Save();

			zielMaschine.anlagenGut = anlagenGut;
		}

		/// <summary>
		/// Everything except History is written in one transaction: the machine row, the plan board
		/// settings, the detail row, the header row, the maintenance data, the lock version and the
		/// image. History is saved only after the commit. Each exception type is rolled back and
		/// mapped to an ApplicationException with a user-facing message.
		/// </summary>
		public override void Save()
		{
			try
			{
				var iso = User.Current.IsoCode;
				dbConn.BeginTransaction_OBSOLETE();

				if( string.IsNullOrEmpty( nummer ) )
					throw new ApplicationException( Sprachtools.Translate( "Nummer darf nicht leer sein." ) );


				// The long text is saved before the parameter list is built, so that its ID can be
				// written as LangtextID below.
				langBeschr?.Save();

				var p = new ArrayList()
				{
					new Parameter("aSerienNummer", serienNummer)
				};
				if( Kategorie != null )
					p.Add( new Parameter( "UnterTypID", Kategorie.ID ) );

				p.Add( new Parameter("KostenstelleID", kst ) );

				// rtf
				p.Add( new Parameter("aBemerkungHistory", BeschreibungHistoryRTF) );
				p.Add(new Parameter("aBemerkung", BeschreibungRTF));

				p.Add( new Parameter("aSerienNummer", serienNummer));

				// einheiten
				p.Add(new Parameter("fpLaufzeitTageProJahr", laufzeitTageProJahr.Wert ) );
				p.Add(new Parameter("fpRuestenStundenProTag", rüstenStundenProTag.Wert ) );
				p.Add(new Parameter("fpBearbeitenStundenProTag", bearbeitenStundenProTag.Wert ) );
				p.Add(new Parameter("fpFlaechenBedarf", flächenBedarfQm.Wert ) );

				p.Add( new Parameter( "fpStromRuesten", stromRüsten ) );
				p.Add( new Parameter( "fpStromBearbeiten", stromBearbeiten ) );
				p.Add( new Parameter( "fpSonstKostenStundeRuesten", sonstigeKostenStundeRüsten ) );
				p.Add( new Parameter( "fpSonstKostenStundeBearbeiten", sonstigeKostenStundeBearbeiten ) );
				p.Add( new Parameter( "fpSonstKostenJahr", sonstigeKostenJahr ) );
				p.Add( new Parameter( "fpInstandhaltungKostenJahr", instandhaltungKostenJahr ) );

				p.Add( new Parameter( "anlagenGutID", anlagenGut ) );

				p.Add( new Parameter( "bArchiv" , maschineStillgelegt ) );
				p.Add( new Parameter( "dateStillgelegt" , datumStillegung ) );

				p.Add( new Parameter( "NutzungsdauerKalkulatorisch", NutzungsdauerKalkulatorisch ) );
				p.Add( new Parameter( "NutzungsdauerBilanziell", NutzungsdauerBilanziell ) );
				p.Add( new Parameter( "Anschaffungsjahr", Anschaffungsjahr ) );
				p.Add( new Parameter( "fpAnschaffungskosten", Anschaffungskosten ) );
				p.Add( new Parameter( "fpWiederbeschaffungskosten", Wiederbeschaffungskosten ) );
				p.Add( new Parameter( "fpSchrottwert", Schrottwert ) );
				p.Add( new Parameter( "fpZinssatz", Zinssatz ) );

				// The getter may first create the text from langtextID. The ID that follows is
				// then the one saved above, or the one it was loaded with.
				if( LangBeschreibung != null )
					p.Add(new Parameter( "LangtextID", langBeschr.ID ));

				Parameter[] para = new Parameter[p.Count];
				p.CopyTo( para );

				dbConn.UpdateValues( "maschine", "MaschinenID=" + ID, para);

				// Plan board settings are written only if something has loaded them. Otherwise the
				// stored settings stay untouched.
				if(PlantafelElementEinstellungenLoaded)
					PlantafelElementEinstellungen.Save();

				dbConn.UpdateValues( "ressourcendetaildatensatz", "RessourcenDetailID=" + DetailDatensatzID,
					new Parameter( "eStatus", ressourcenStatus ),
					new Parameter( "fpKostenFix", Kostenobjekt.KostenFix ),
					new Parameter( "fpRuestkosten", Kostenobjekt.KostenTS ),
					new Parameter( "fpStueckkosten", Kostenobjekt.KostenTMP )
				);

				dbConn.UpdateValues( "ressourcenheader", "RessourcenHeaderID=" + RessourcenHeaderID, 
					new Parameter( "RessourcenID", ID ), 
					new Parameter( "aBezeichnung", zjBezeichnung.JSON ),
					new Parameter( "aMatchCode", zjMatchCode.JSON ),
					new Parameter("aNummer", Nummer),
					new Parameter( "eStatus", ressourcenStatus ),
					new Parameter( "TypID", FapTyp.ID ),
					new Parameter("WerkbereichID", Werkbereich != null ? Werkbereich.ID : DbTools.NullSafeID(0)) );

				wartung?.Save();
				// The row locker is updated inside the same transaction as the data, so a rollback
				// also discards the lock version change.
				rowLocker.Modify();
				Savebild();
				dbConn.Commit_OBSOLETE();
				
				History.Save();
				// Clearing IsNew means that a later Discard only leaves edit mode instead of
				// deleting the machine.
				IsNew = false;
				Modified = false;
			}
			catch( ZephirDuplicateEntryException )
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( Sprachtools.Translate( "Die Maschinennummer ist bereits vergeben.\nBitte wählen Sie eine andere aus." ) );
			}
			catch( ZephirIllegalOperationException ex )
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( ex.Message );
			}
			catch( ApplicationException )
			{
				dbConn.Rollback_OBSOLETE();
				// ApplicationExceptions, including the empty-number check above, keep their own
				// message.
				throw;
			}
			catch( Exception )
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( Sprachtools.Translate( "Fehler beim Speichern aufgetreten." ) );
			}
		}

		private void Savebild()
		{
			// Without a prior read or assignment, the stored blob is left as it is.
			if( bildGeladen ) dbConn.WriteBlob( "Maschine_Bild", "blobBild", "MaschineID", ID, imageData );
		}

		public override string ToString()
		{
			return Bezeichnung;
		}

		public override void Delete()
		{
			// wenn nicht im Editiermodus, in dem Fall
			// explizit wieder Editiermodus wieder verlassen
			bool leaveEditmode = !Editiermodus;
			// QueryEditmode reloads the machine and throws an ApplicationException if another user
			// holds the lock, so no check or delete runs on data locked elsewhere.
			QueryEditmode();

			try
			{
				// Usage checks run before any row is deleted. If a machine pool, a work step or
				// order, or the BDE history still refers to the machine, deletion is refused with
				// a ZephirConstraintException.
				if( Convert.ToInt32(dbConn.gettext("SELECT COUNT(*) FROM poolZuo WHERE ressourcenHeaderID = " + RessourcenHeaderID ) ) > 0 )
					throw new ZephirConstraintException( Sprachtools.Translate("Die Maschine wird noch in einem Maschinenpool verwendet.") );

				if( Convert.ToInt32( dbConn.gettext( "SELECT COUNT(*) FROM eigenleistungresszuo WHERE RessourcenHeaderID = " + RessourcenHeaderID ) ) > 0 )
					throw new ZephirConstraintException( Sprachtools.Translate( "Die Maschine wird noch in einem Arbeitsgang oder Fertigungsauftrag verwendet." ) );
				
				if( Convert.ToInt32( dbConn.gettext( "SELECT COUNT(*) FROM arbeitsgangstatus WHERE MaschinenID = " + ID ) ) > 0 )
					throw new ZephirConstraintException( Sprachtools.Translate( "Die Maschine wird noch in der BDE-Historie verwendet." ) );

				// reihenfolge wichtig
				using( var dbTrans = Transaction.Wrap( dbConn ) )
				{
					try
					{
						// The machine row is deleted first because it references the detail,
						// maintenance and header rows. Those rows can then be removed without a
						// dangling reference.
						dbConn.DeleteRow( "Maschine", "MaschinenID=" + ID );
						dbConn.DeleteRow( "Ressourcendetaildatensatz", "RessourcenDetailID=" + DetailDatensatzID );
						dbConn.DeleteRow( "Wartungsdaten", "WartungID=" + wartungID );
						dbConn.DeleteRow( "RessourcenHeader", "RessourcenHeaderID=" + RessourcenHeaderID );
						SchichtplanZuordnung.DeleteSchichtplanSet( SchichtplanSetID );
						History.Delete();
						Deleted = true;
						IsNew = false;
						Modified = false;
					}
					catch( ZephirConstraintException ex )
					{
						// A constraint violation raised by one of the deletes, beyond the checks
						// above, is rolled back and reported as a general "still in use" message.
						dbTrans.Rollback();
						throw new ApplicationException( Sprachtools.Translate( "Die Maschine kann nicht gelöscht werden, da sie noch verwendet wird (z. B. in Arbeitsgängen, BDE-Historie etc.).", ex ) );
					}
					catch
					{
						dbTrans.Rollback();
						throw;
					}
				}
			}
			finally
			{
				// Edit mode is left only if Delete itself entered it. A caller that was already
				// editing keeps its lock, even after a failure.
				if( leaveEditmode )
					LeaveEditmode();
			}
		}

		public void MaschineStillegen()
		{
			// The date is saved beforehand because QueryEditmode reloads the machine and would
			// replace an unsaved DatumStillegung with the stored value.
			var datum = DatumStillegung;
			QueryEditmode();
			DatumStillegung = datum;

			try
			{
				dbConn.BeginTransaction_OBSOLETE();

				// This writes the two columns directly, without going through Save or History.
				dbConn.UpdateValues( "Maschine", "MaschinenID = " + ID, new Parameter( "bArchiv", true ), new Parameter( "dateStillgelegt", DatumStillegung.Datum ) );

				dbConn.Commit_OBSOLETE();
			}
			catch( Exception )
			{
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException( "Die Maschine konnte nicht stillgelegt werden." );
			}
		}

        /// <summary>
        /// Maintenance is due only when maintenance data exists and the last maintenance message is
        /// closed, and its end plus the configured weeks has passed. An open message means
        /// maintenance is running, so the result is false; no message at all also gives false.
        /// Example: WartungNachWochen 4 makes the machine due 28 days after the message's Bis.
        /// </summary>
        public bool WartungFällig()
        {
	        if(Wartung != null)
	        {
		        Maschinenmeldung meldung = Maschinenmeldung.GetLastMeldung(MaschinenmeldungTyp.Wartung, RessourcenHeaderID);

		        if(meldung != null && !meldung.Bis.HasValue)
			        return false;

				if( meldung != null &&
				    meldung.Bis.Value.AddDays( 7 * Wartung.WartungNachWochen ) <= DbConnection.Current.GetDateTime( false ) )
					return true;
	        }

			return false;
        }

		/// <summary>
		/// This is the same rule as WartungFällig, applied to inspection messages and
		/// InspektionNachWochen.
		/// </summary>
		public bool InspektionFällig()
		{
			if( Wartung != null )
			{
				Maschinenmeldung meldung = Maschinenmeldung.GetLastMeldung( MaschinenmeldungTyp.Inspektion, RessourcenHeaderID );

				if( meldung != null && !meldung.Bis.HasValue )
					return false;

				if( meldung != null &&
				    meldung.Bis.Value.AddDays( 7 * Wartung.InspektionNachWochen ) <= DbConnection.Current.GetDateTime( false ) )
					return true;
			}

			return false;
		}

		/// <summary>
		/// This is the same rule as WartungFällig, applied to test run messages and
		/// PrüflaufNachWochen.
		/// </summary>
		public bool PrüflaufFällig()
		{
			if( Wartung != null )
			{
				Maschinenmeldung meldung = Maschinenmeldung.GetLastMeldung( MaschinenmeldungTyp.Prüflauf, RessourcenHeaderID );

				if( meldung != null && !meldung.Bis.HasValue )
					return false;

				if( meldung != null &&
				    meldung.Bis.Value.AddDays( 7 * Wartung.PrüflaufNachWochen ) <= DbConnection.Current.GetDateTime( false ) )
					return true;
			}

			return false;
		}

		/// <summary>
		/// The three cost values are reread from the detail row into the existing Kostenobjekt,
		/// which is changed in place and returned. Callers holding that object see the new values.
		/// A missing row raises an ApplicationException.
		/// </summary>
		public override Kostenobjekt GetNeueKostenAusStamm()
		{
			if( dbConn == null )
				dbConn = DbConnection.Current;

			string sqlQuery = "select * from Ressourcendetaildatensatz where RESSOURCENDETAILID = " + DetailDatensatzID;

			using( var r = dbConn.getResultReaderEx( sqlQuery ) )
			{
				if( !r.Read() )
					throw new ApplicationException( Sprachtools.Translate( "Daten konnten nicht erneut abgerufen werden." ) );

				Kostenobjekt.KostenTS = r.GetDecimal( "fpRuestkosten" );
				Kostenobjekt.KostenTMP = r.GetDecimal( "fpStueckkosten" );
				Kostenobjekt.KostenFix = r.GetDecimal( "fpKostenFIX" );
			}

			return Kostenobjekt;

		}
		/// <summary>
		/// For a machine that was never saved, the rows created by the constructor are deleted.
		/// Otherwise only the edit lock is released. In both cases the pending history entries are
		/// rejected.
		/// </summary>
		public override void Discard()
		{
			if( IsNew )
			{
				Delete();
			}
			else
			{
				LeaveEditmode();
				Modified = false;
			}
			History.Reject();
		}
		private DataRowLocker CreateRowVersionInfo()
		{
			return new DataRowLocker( User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID );
		}

		private DataRowLocker CreateDataRowLocker()
		{
			return new DataRowLocker( User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID );
		}

		/// <summary>
		/// Load passes the header's VersionHash here, so that the locker starts from the stored
		/// version of the row.
		/// </summary>
		private DataRowLocker CreateRowVersionInfo( ulong versionHash )
		{
			return new DataRowLocker( User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID, versionHash );
		}

		/// <summary>
		/// When the locker grants edit mode, the machine is reloaded so that editing starts from
		/// current data, and true is returned. Otherwise false is returned. If another user holds
		/// the lock, the result is an ApplicationException naming that user.
		/// </summary>
		public bool QueryEditmode()
		{
			try
			{
				if( rowLocker.QueryEditmode() )
				{
					Load( ID );
					return true;
				}
				return false;
			}
			catch( EditmodeFailedException ex )
			{
				throw new ApplicationException( Sprachtools.Translate( "Die Maschine kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", ex.User.VollName ) );
			}
		}


		public void LeaveEditmode()
		{
			rowLocker.LeaveEditmode();
		}

		public bool Editiermodus
		{
			// This reports the locker's state. It does not query the database for the lock.
			get { return rowLocker.Editiermodus; }
		}

		/// <summary>
		/// Unlike the public Wartung property, this returns the field without loading it. It stays
		/// null until the maintenance data has been loaded or assigned, and Save persists whatever
		/// object was assigned here.
		/// </summary>
		Wartung IMeldung.Wartung
		{
			get { return wartung; }
			set { wartung = value; }
		}

	}
}
