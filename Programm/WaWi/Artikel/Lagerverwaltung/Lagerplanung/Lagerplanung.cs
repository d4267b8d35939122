/*
 * Represents one row of the lagerplanung table: a planned stock movement of a LagerplanungsTyp
 * such as Bestellt, Verfügt, Reserviert or Produziert, for an article variant at a storage place.
 * It also offers static queries over those rows. Instances load lazily by ID and track changes
 * through TestDirty. Save inserts or updates the row inside a transaction. After a save or delete,
 * Update_Lagervariante_Basisartikel recomputes the per-place totals in lagervariante and the
 * per-variant totals in varianten. Available stock is the on-hand quantity from lagereinzelobjekte
 * (Bestand) plus the signed planning sum from GetBestandsplanung, and static dictionaries can
 * cache loaded rows and per-location query results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Linq;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using Daten.Basis.Dms;
using Daten.Basis.Formulare;
using Daten.Mgmt.Personal;

using WaWi.Artikel.Artikelstamm;
using WaWi.Belege;
using WaWi.Belege.Interfaces;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Artikel.Lagerverwaltung.Lagerplanung
{
	/// <summary>
	/// Each instance maps to one lagerplanung row keyed by ID, and an ID of 0 means the row isn't
	/// stored yet. Most getters call EnsureInited first, so an object created with only its ID is
	/// read from the database on first access.
	/// </summary>
	public class Lagerplanung : IDatabaseRow
	{
		/// <summary>
		/// Taken from DbConnection.Current at construction and used by Save and Delete; the static
		/// methods fetch DbConnection.Current themselves.
		/// </summary>
		readonly DbConnection dbConn;

		Variante artikel;
		LagerPlatz lagerPlatz;
		DateTime erstellt;
		DateTime termin;

		#region Caching

		/// <summary>
		/// This and the next dictionary hold the results of LoadBestelltUndVerfügtNachLager and
		/// LoadBestelltUndVerfügtNachLagerbereich, keyed first by VariantenID and then by warehouse
		/// or area ID. They are created on the first cached call. They are dropped when
		/// CacheDataFromDB is set to false while the row cache exists.
		/// </summary>
		static Dictionary<int, Dictionary<int, List<Lagerplanung>>> dictCacheBestelltUndVerfügtNachLager;
		static Dictionary<int, Dictionary<int, List<Lagerplanung>>> dictCacheBestelltUndVerfügtNachLagerbereich;
		/// <summary>
		/// Row cache used by Load(int); it is non-null exactly when CacheDataFromDB reports true.
		/// Cached instances are shared, so an edit made through one caller is seen by every caller
		/// that loads the same ID.
		/// </summary>
		static Dictionary<int, Lagerplanung> dictCacheLagerplanung;

		/// <summary>
		/// Filled only by LoadLagerplanungen when LoadFaBelegZuordnungen is set. It gets one entry
		/// per joined result row with a BelegID, holding that ID, a text of type code, number and
		/// position, and a quantity converted with FaktorLagerZuPPS.
		/// </summary>
		public List<(int BelegID, string Belegposition, decimal MengePPS)> FaBelegZuordnungen { get; } = new List<(int, string, decimal)>();

		#endregion

		#region Internals

		/// <summary>
		/// Starts as None; Save refuses a row whose type is still None once its quantity is
		/// positive.
		/// </summary>
		LagerplanungsTyp typ = LagerplanungsTyp.None;

		string belegnummer = "";
		string geschäftspartner = "";
		string mengeEinkaufseinheitAnzeige = "";
		string mengeLagereinheitAnzeige = "";
		string mengePPSeinheitAnzeige = "";

		WaWiEinheit ekEinheit;
		WaWiEinheit vkEinheit;
		Einheit ppsEinheit;

		/// <summary>
		/// Unit symbols stored by the EkEinheit, PPSEinheit and VkEinheit setters and appended by
		/// the display properties; each is empty while its unit is null.
		/// </summary>
		string ekEinheitBez = "";
		string ppsEinheitBez = "";
		string vkEinheitBez = "";
		/// <summary>
		/// Set by TestDirty when a tracked setter receives a different value and cleared after a
		/// successful Save; Save writes nothing while it is false.
		/// </summary>
		bool dirty = false;
		bool Negiert = false;
		decimal mengelagereinheit;

		int artikelID;
		int fertigungsauftragID;
		int matPosID;
		int priorität;
		int stklstPosID;
		int wawiBelegID;
		int wawiBelegPosID;
		int dm;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates an unsaved row with ID 0 of the given type, stamping the creation date from the
		/// database server clock.
		/// </summary>
		public Lagerplanung( LagerplanungsTyp Typ )
		{
			dbConn = DbConnection.Current;
			erstellt = dbConn.GetDate();
			typ = Typ;
		}

		/// <summary>
		/// Wraps a stored row. With Load true and a nonzero ID the row is read at once; with Load
		/// false it is read by the first getter that calls EnsureInited.
		/// </summary>
		public Lagerplanung( int ID, bool Load = true )
		{
			dbConn = DbConnection.Current;

			this.ID = ID;

			if( ID != 0 & Load )
				EnsureInited();
		}

		#endregion

		#region Eigenschaften

		public LagerplanungsTyp LagerplanungsTyp
		{
			get
			{
				EnsureInited();
				return typ;
			}
			set
			{
				TestDirty( typ, value );
				typ = value;
			}
		}

		/// <summary>
		/// The getter reloads the variant only when artikelID no longer matches the cached object's
		/// ID, then copies its EK, VK and PPS units. It doesn't call EnsureInited, so on an
		/// unloaded row it reflects whatever artikelID currently holds.
		/// </summary>
		public Variante Artikel
		{
			get
			{
				if( artikelID != DatensatzToolkit.GetNullSafeID( artikel ) )
				{
					artikel = Variante.Load( artikelID );
					if( artikel != null )
					{
						EkEinheit = artikel.BasisArtikel.EkEinheit;
						VkEinheit = artikel.BasisArtikel.VkEinheit;
						PPSEinheit = artikel.BasisArtikel.PPSEinheit;
					}
				}
				return artikel;
			}
			set
			{
				// Dirtiness is judged by variant ID, so assigning another object for the same
				// variant doesn't mark the row changed.
				TestDirty( DatensatzToolkit.GetNullSafeID( artikel ), DatensatzToolkit.GetNullSafeID( value ) );
				artikel = value;
				artikelID = DatensatzToolkit.GetNullSafeID( value );

				if( artikel != null )
				{
					EkEinheit = artikel.BasisArtikel.EkEinheit;
					VkEinheit = artikel.BasisArtikel.VkEinheit;
					PPSEinheit = artikel.BasisArtikel.PPSEinheit;
				}
			}
		}

		public LagerPlatz LagerPlatz
		{
			get
			{
				EnsureInited();
				return lagerPlatz;
			}
			set
			{
				TestDirty( lagerPlatz, value );
				lagerPlatz = value;
			}
		}

		public WaWiEinheit EkEinheit
		{
			get { return ekEinheit; }
			set
			{
				ekEinheit = value;
				ekEinheitBez = ( ekEinheit == null ? "" : ekEinheit.Einheitenzeichen );
			}
		}

		public WaWiEinheit VkEinheit
		{
			get { return vkEinheit; }
			set
			{
				vkEinheit = value;
				vkEinheitBez = ( vkEinheit == null ? "" : vkEinheit.Einheitenzeichen );
			}
		}

		public Einheit PPSEinheit
		{
			get { return ppsEinheit; }
			set
			{
				ppsEinheit = value;
				ppsEinheitBez = ( ppsEinheit == null ? "" : ppsEinheit.Einheitenzeichen );
			}
		}

		public DateTime DatumErstellt
		{
			get
			{
				EnsureInited();
				return erstellt;
			}
			set
			{
				TestDirty( erstellt, value );
				erstellt = value;
			}
		}

		public DateTime DatumBenötigt
		{
			get
			{
				EnsureInited();
				return termin;
			}
			set
			{
				TestDirty( termin, value );
				termin = value;
			}
		}

		/// <summary>
		/// Filled by Load from dateFaellig2 of the joined order position; Save doesn't write it
		/// back.
		/// </summary>
		public ZephirDate DatumBestätigt { get; set; }

		/// <summary>
		/// Setting true creates the row cache if it is missing. Setting false drops it and both
		/// location caches, but only when the row cache existed. The getter reports whether the row
		/// cache exists.
		/// </summary>
		public static bool CacheDataFromDB
		{
			get { return dictCacheLagerplanung != null; }
			set
			{
				if( !value && dictCacheLagerplanung != null )
				{
					dictCacheLagerplanung = null;
					dictCacheBestelltUndVerfügtNachLager = null;
					dictCacheBestelltUndVerfügtNachLagerbereich = null;
				}
				else if( value && dictCacheLagerplanung == null )
					dictCacheLagerplanung = new Dictionary<int, Lagerplanung>();
			}
		}

		public decimal Menge
		{
			get
			{
				EnsureInited();
				return mengelagereinheit;
			}
			set
			{
				TestDirty( mengeLagereinheitAnzeige, value );

				mengelagereinheit = value;

				// The EK and PPS quantities follow the stock quantity. EK uses
				// FaktorEkZuLagerZurAnzeige, and PPS uses the reciprocal of FaktorLagerZuPPS, so a
				// factor of 4 passes 0.25. Reading Artikel here may load the variant, and without
				// a variant both values stay as they were.
				if( this.Artikel != null )
				{
					MengeEKEinheit = WaWiEinheit.MengeUmrechnenMitFaktor( mengelagereinheit, artikel.BasisArtikel.FaktorEkZuLagerZurAnzeige );
					MengePPSEinheit = WaWiEinheit.MengeUmrechnenMitFaktor( mengelagereinheit, 1 / artikel.BasisArtikel.FaktorLagerZuPPS );
				}
			}
		}

		/// <summary>
		/// Normally derived by the Menge setter; Save writes only fpMenge, so values set here
		/// aren't stored.
		/// </summary>
		public decimal MengeEKEinheit { get; set; }

		public decimal MengePPSEinheit { get; set; }

		public int ArtikelID
		{
			get
			{
				EnsureInited();
				return artikelID;
			}
			set
			{
				TestDirty( artikelID, value );
				artikelID = value;
			}
		}

		/// <summary>
		/// This setter, like those of MatPosID, StklstPosID, WaWiBelegID, WaWiBelegPosID,
		/// Belegnummer and Geschäftspartner, doesn't call TestDirty. Changing only such values
		/// therefore doesn't make Save write.
		/// </summary>
		public int FertigungsauftragID
		{
			get
			{
				EnsureInited();
				return fertigungsauftragID;
			}
			set
			{
				fertigungsauftragID = value;
			}
		}

		/// <summary>
		/// Backed by dm. After construction, only Save changes it (to the generated key), and only
		/// Delete and DeleteMultipleDatasets change it (back to 0).
		/// </summary>
		public int ID
		{
			[DebuggerStepThrough]
			get
			{
				return dm;
			}
			private set
			{
				dm = value;
			}
		}

		public int MatPosID
		{
			get { EnsureInited(); return matPosID; }
			set { matPosID = value; }
		}

		public int Priorität
		{
			get
			{
				EnsureInited();
				return priorität;
			}
			set
			{
				TestDirty( priorität, value );
				priorität = value;
			}
		}

		public int StklstPosID
		{
			get { EnsureInited(); return stklstPosID; }
			set { stklstPosID = value; }
		}

		public int WaWiBelegID
		{
			get { EnsureInited(); return wawiBelegID; }
			set { wawiBelegID = value; }
		}

		public int WaWiBelegPosID
		{
			get { EnsureInited(); return wawiBelegPosID; }
			set { wawiBelegPosID = value; }
		}

		public string Belegnummer
		{
			get { EnsureInited(); return belegnummer; }
			set { belegnummer = value; }
		}

		public string Geschäftspartner
		{
			get { EnsureInited(); return geschäftspartner; }
			set { geschäftspartner = value; }
		}

		public string MengeEinkaufseinheitAnzeige
		{
			get
			{
				// Rebuilt on every read: the EK quantity formatted by NKSMinAnzeige, plus a space
				// and the EK unit symbol when the variant is available.
				mengeEinkaufseinheitAnzeige = Format.NKSMinAnzeige( MengeEKEinheit )
				                              + ( this.Artikel == null ? "" : " " + ekEinheitBez );
				return mengeEinkaufseinheitAnzeige;
			}
		}

		/// <summary>
		/// Lagereinheit
		/// </summary>
		public string MengeLagereinheitAnzeige
		{
			get
			{
				// Formats Menge and appends the symbol stored from VkEinheit.
				mengeLagereinheitAnzeige = Format.NKSMinAnzeige( Menge ) + ( this.Artikel == null ? "" : " " + vkEinheitBez );
				return mengeLagereinheitAnzeige;
			}
		}

		public string MengePPSeinheitAnzeige
		{
			get
			{
				mengePPSeinheitAnzeige = Format.NKSMinAnzeige( MengePPSEinheit ) + ( this.Artikel == null ? "" : " " + ppsEinheitBez );
				return mengePPSeinheitAnzeige;
			}
		}

		#endregion

		#region Methoden

		/// <summary>
		/// Removes the stored row only when it has a valid ID and its type equals LgplnTyp;
		/// otherwise it returns false without touching the database. The totals are recomputed
		/// after the commit, outside the delete's transaction.
		/// </summary>
		public bool Delete( LagerplanungsTyp LgplnTyp )
		{
			if( DatensatzToolkit.IsValidID( ID ) && LagerplanungsTyp == LgplnTyp )
			{
				// tran starts as DummyTransaction.Instance, so the catch block can call Rollback
				// even if BeginTransaction_OBSOLETE itself failed.
				IDbTransaction tran = DummyTransaction.Instance;
				try
				{
					// Loads the row first, so artikelID is known for the totals update once the
					// row is gone.
					EnsureInited();

					tran = dbConn.BeginTransaction_OBSOLETE();

					dbConn.DeleteRow( "lagerplanung", "LagerplanungID=" + ID );
					tran.Commit();

					Update_Lagervariante_Basisartikel( artikelID );

					// Returns the object to the unsaved state; setting Menge to 0 also zeroes the
					// derived EK and PPS quantities when the variant is known.
					ID = 0;
					Menge = 0;
					return true;
				}
				catch( Exception )
				{
					tran.Rollback();
					throw;
				}
			}
			else
			{
				return false;
			}
		}

		void EnsureInited()
		{
			// artikelID doubles as the loaded marker: a stored row is read only while artikelID is
			// 0, so setting ArtikelID on an unloaded row stops later lazy loading. The join fills
			// DatumBestätigt, and if no row matches, the fields keep their defaults.
			if( artikelID == 0 && ID != 0 )
				using( IDataReaderEx rd = DbConnection.Current.getResultReaderEx( "SELECT lp.*,bap.dateFaellig2 FROM lagerplanung lp LEFT JOIN bestellungartikelpositionen bap ON lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID WHERE LagerplanungID=" + ID.ToString() ) )
				{
					if( rd.Read() )
						Load( rd );
				}
		}

		/// <summary>
		/// Writes the row when it is dirty. It validates the values, inserts or updates, calls
		/// EnsureLagerVarianteExist and recomputes the totals, all in one transaction that is
		/// rolled back and rethrown on any error.
		/// </summary>
		public void Save()
		{
			if( !dirty )
				return;

			IDbTransaction tran = DummyTransaction.Instance;
			try
			{
				ZephirEinrichtung zEinrichtung = ZephirEinrichtung.GetEinrichtung();
				// Any exception from the installation's quantity check reaches the catch below and
				// propagates.
				zEinrichtung.TestMengenangabe( Menge );

				EnsureInited();

				// A zero or negative quantity turns the save into a delete of the stored row,
				// which happens only when the type still matches.
				if( Menge <= 0 )
				{
					Delete( typ );
					return;
				}

				// && binds tighter than ||, so the first test is type None with a nonzero
				// quantity; since Menge is positive here, any None type fails. Articles with
				// Bestandführung also need a storage place.
				if( LagerplanungsTyp == LagerplanungsTyp.None && Menge != 0 ||
				    artikelID == 0 ||
				    DatumBenötigt == default ||
				    ( Artikel.BasisArtikel.Bestandführung && LagerPlatz == null ) )
					throw new ZephirIllegalOperationException( Sprachtools.Translate( "Die Lagerplanung kann nicht übernommen werden, da ein kritischer Parameterwert fehlt." ) );

				tran = dbConn.BeginTransaction_OBSOLETE();

				ParameterArray paraA = new ParameterArray
				{
					new Parameter( "VariantenID", DbConnection.NullsafeInt( artikelID ) ),
					new Parameter( "StklstPosID", DbConnection.NullsafeInt( StklstPosID ) ),
					new Parameter( "WaWiBelegID", DbConnection.NullsafeInt( WaWiBelegID ) ),
					new Parameter( "WaWiBelegPosID", DbConnection.NullsafeInt( WaWiBelegPosID ) ),
					new Parameter( "fpMenge", Menge ),
					new Parameter( "dateTermin", DatumBenötigt ),
					new Parameter( "ePrioritaet", Priorität ),
					new Parameter( "lagerplatzID", LagerPlatz ),
					new Parameter( "aBelegnummer", Belegnummer ),
					new Parameter( "ePlanungsTyp", LagerplanungsTyp ),
					new Parameter( "aGeschaeftspartner", Geschäftspartner ),
					new Parameter( "MatPosID", DbConnection.NullsafeInt( MatPosID ) ),
					new Parameter( "FertigungsauftragID", DbConnection.NullsafeInt( this.FertigungsauftragID ) )
				};

				// A set creation date is always written. Without one, a new row gets the server
				// date and a stored row keeps its current value.
				if( DatumErstellt != DateTime.MinValue )
					paraA.Add( new Parameter( "dateErstellt", DatumErstellt ) );
				else
				{
					if( ID == 0 )
						paraA.Add( new Parameter( "dateErstellt", dbConn.GetDate() ) );
				}

				// ID 0 means insert and take the generated key; otherwise the row is updated by
				// its key, and dirty is always true at this point.
				if( ID == 0 )
					ID = dbConn.InsertValues_ID( "lagerplanung", paraA );
				else if( dirty )
					dbConn.UpdateValues( "lagerplanung", "LagerplanungID=" + ID, paraA );

				try
				{
					// A ZephirConstraintException from EnsureLagerVarianteExist is only logged, so
					// the save still recomputes totals and commits.
					LagerVariante.EnsureLagerVarianteExist( artikelID, lagerPlatz );
				}
				catch( ZephirConstraintException cx )
				{
					Logger.Log( "Lagervariante nicht gefunden, Artikel gelöscht?\r\n" + cx );
				}

				// Runs before the commit, so the totals and the row change are committed together.
				Update_Lagervariante_Basisartikel( artikelID );

				tran.Commit();
				dirty = false;
			}
			catch( Exception )
			{
				tran.Rollback();
				throw;
			}
		}

		void TestDirty( object Oldval, object Newval )
		{
			// object.Equals compares boxed values by value and accepts nulls, so reassigning an
			// equal value leaves dirty unchanged; this method never clears the flag.
			if( !Equals( Oldval, Newval ) )
				dirty = true;
		}

		/// <summary>
		/// Reads the current record of a reader whose result has the lagerplanung columns and
		/// dateFaellig2. Most fields are set directly, bypassing TestDirty.
		/// </summary>
		void Load( IDataReaderEx rd )
		{
			typ = LagerplanungsTyp.GetByID( rd.GetInt32( "ePlanungsTyp" ) );
			termin = rd.GetDateTime( "dateTermin" );
			erstellt = rd.GetDateTime( "dateErstellt" );
			// artikelID must be assigned before Menge, so that the Menge setter can resolve the
			// variant and compute the EK and PPS quantities.
			artikelID = rd.GetInt32( "VariantenID" );

			lagerPlatz = LagerManager.GetLagerPlatz( rd.GetNullsafeInt( "LagerplatzID", 0 ) );
			wawiBelegID = rd.GetNullsafeInt( "WaWiBelegID", 0 );
			wawiBelegPosID = rd.GetNullsafeInt( "WaWiBelegPosID", 0 );
			stklstPosID = rd.GetNullsafeInt( "StklstPosID", 0 );
			belegnummer = rd.GetString( "aBelegnummer" );
			geschäftspartner = rd.GetString( "aGeschaeftspartner" );

			fertigungsauftragID = rd.GetNullsafeInt( "FertigungsauftragID", 0 );
			matPosID = rd.GetNullsafeInt( "MatPosID", 0 );

			// Assigned through the property so the derived EK and PPS quantities are filled as
			// well.
			Menge = rd.GetDecimal( "fpMenge" );
			DatumBestätigt = rd.GetZephirDate( "dateFaellig2" );
		}

		#endregion

		#region static

		/// <summary>
		/// Sums single-object quantities for an article. A null place means all places. Without
		/// Gesperrte, blocked areas and warehouses are left out. SUM over no rows is DBNull, which
		/// gives zero.
		/// </summary>
		public static decimal Bestand( int ArtikelID, LagerPlatz LagerPlatz, bool Gesperrte, int[] LieferantIDs,
			LEOTyp Typ )
		{
			StringBuilder whereClause = new StringBuilder( " WHERE leo.VariantenID=" + ArtikelID );

			if( LagerPlatz != null )
				whereClause.Append( " AND leo.LagerplatzID=" + LagerPlatz.ID );

			// LEOTyp.Bestand counts objects without FAPID, and EntnahmeFürFA counts only those
			// with one; any other type adds no FAPID filter.
			if( Typ == LEOTyp.Bestand )
				whereClause.Append( " AND leo.FAPID IS NULL" );
			else if( Typ == LEOTyp.EntnahmeFürFA )
				whereClause.Append( " AND leo.FAPID IS NOT NULL" );

			if( LieferantIDs != null && LieferantIDs.Length > 0 )
			{
				whereClause.Append( " AND LieferantID IN (" );
				foreach( int lieferant in LieferantIDs )
					whereClause.Append( lieferant ).Append( ',' );
				// Each supplier ID is appended followed by a comma, then the last comma is
				// overwritten with the closing parenthesis: {3, 7} gives " AND LieferantID IN
				// (3,7)".
				whereClause[whereClause.Length - 1] = ')';
			}

			StringBuilder query = new StringBuilder( "SELECT SUM(fpMenge) FROM lagereinzelobjekte leo" );
			if( !Gesperrte )
			{
				 // The joins from place to area to warehouse are needed only to read the two block
				 // flags.
				 query.Append(
					" JOIN lagerplatz lp ON leo.LagerplatzID=lp.LagerplatzID JOIN lagerbereich lb ON lp.LagerbereichID=lb.LagerbereichID JOIN lagerort lo ON lb.LagerortID=lo.LagerortID" );
				whereClause.Append( " AND lb.bBereichSperre=0 AND lo.bLagerSperre=0" );
			}

			object scalarResultObj = DbConnection.Current.getScalar( query.Append( whereClause ).ToString() );

			if( scalarResultObj != null && scalarResultObj != DBNull.Value )
				return Convert.ToDecimal( scalarResultObj );
			return 0;
		}

		/// <summary>
		/// Deletes all given rows with one statement and recomputes totals once per distinct
		/// article, all in one transaction. The objects are reset to ID 0 only after the commit.
		/// </summary>
		public static void DeleteMultipleDatasets( List<Lagerplanung> Lagerplanungen )
		{
			if( Lagerplanungen == null || Lagerplanungen.Count == 0 )
				return;
			Dictionary<int, int> artikelIDs = new Dictionary<int, int>();
			// The leading 0 keeps the IN list valid whatever follows: rows with IDs 12 and 15 give
			// "IN (0,12,15)".
			string query = "DELETE FROM lagerplanung WHERE lagerplanungid IN (0";
			foreach( Lagerplanung lgpln in Lagerplanungen )
			{
				query += ( "," + lgpln.ID );
				if( !artikelIDs.ContainsKey( lgpln.artikelID ) ) artikelIDs.Add( lgpln.artikelID, lgpln.artikelID );
			}

			IDbTransaction tran = DummyTransaction.Instance;
			try
			{
				DbConnection dbConn1 = DbConnection.Current;
				tran = dbConn1.BeginTransaction_OBSOLETE();
				dbConn1.nonquery( query + ")" );

				foreach( int artikelID1 in artikelIDs.Keys )
				{
					Update_Lagervariante_Basisartikel( artikelID1 );
				}

				tran.Commit();

				foreach( Lagerplanung lgpln in Lagerplanungen )
				{
					lgpln.ID = 0;
					lgpln.Menge = 0;
				}
			}
			catch
			{
				tran.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Returns the signed planning balance for an article. Bestellt and Produziert add, Verfügt
		/// and Reserviert subtract, and each counts only when its flag is set. Example: ordered 50,
		/// allocated 20, reserved 5 and produced 10 give 50 - 20 - 5 + 10 = 35.
		/// </summary>
		public static decimal GetBestandsplanung( int ArtikelID, LagerPlatz LagerPlatz, DateTime Termin,
			int Priorität,
			bool KundenGleicherPrioritätIgnorieren, IList<Lagerplanung> FilterLagerplanung,
			int[] LieferantIDs,
			bool Bestellt,
			bool Verfügt,
			bool Reserviert,
			bool Produziert )
		{
			if( !( Bestellt || Verfügt || Reserviert || Produziert ) )
				return 0;
			// When Termin falls on the server's current day or earlier, Bestellt and Produziert
			// are turned off and only Verfügt and Reserviert can contribute. With neither of them
			// set, the result is 0.
			if( Termin.Date <= DbConnection.Current.GetDateTime( false ).Date )
			{
				Bestellt = false;
				Produziert = false;
				if( !( Verfügt || Reserviert ) )
					return 0;
			}

			string platzWhere = "";
			string joinclause = "";

			if( LagerPlatz != null )
			{
				// The location filter uses the most specific non-default level: the place itself,
				// else its area, else the whole warehouse.
				if( !LagerPlatz.IsDefault )
					platzWhere = " AND platz.LagerplatzID=" + LagerPlatz.ID;
				else if( !LagerPlatz.LagerBereich.IsDefault )
					platzWhere = " AND platz.LagerbereichID=" + LagerPlatz.LagerBereich.ID;
				else
					platzWhere = " AND platz.LagerortID=" + LagerPlatz.LagerBereich.Lager.ID;
			}

			if( FilterLagerplanung != null && FilterLagerplanung.Count > 0 )
				platzWhere += " AND plan.LagerplanungID NOT IN" + DbTools.Tuple2String( FilterLagerplanung );

			// Supplier filtering joins each row's purchase document, so rows without a matching
			// einkaufbeleg drop out of every sum.
			if( LieferantIDs != null && LieferantIDs.Length > 0 )
			{
				joinclause = " JOIN einkaufbeleg bel ON bel.BelegID=plan.WaWiBelegID ";
				platzWhere += " AND bel.GeschaeftspartnerID IN" + DbTools.Tuple2String( LieferantIDs );
			}

			// Each selected sum becomes a one-row derived table (t1 to t4) cross-joined in the
			// FROM list, so the reader gets a single row with one column per sum. The lines
			// starting with # are comment lines inside the SQL text.
			string query = "SELECT * FROM ";
			ParameterArray paras = new ParameterArray();

			if( Bestellt )
			{
				query += @"
				# bestellt +
				(SELECT SUM(plan.fpMenge) AS fpBestellt FROM lagerplanung plan JOIN lagerplatz platz ON plan.lagerplatzID=platz.lagerplatzID " + joinclause + @"
				WHERE plan.VariantenID=? " + platzWhere + @"
				AND dateTermin<=? and ePlanungsTyp=?) AS t1, ";

				// Parameters must be added in the order the ? placeholders appear. Each subquery
				// takes the variant, then the date or priority, then the type.
				paras.AddRange( new Parameter[]
				{
					new Parameter( "VariantenID", ArtikelID ), new Parameter( "dateTermin", Termin ),
					new Parameter( "ePlanungsTyp", LagerplanungsTyp.Bestellt )
				} );
			}

			// Verfügt and Reserviert count rows with a priority at or above Priorität, or strictly
			// above it when KundenGleicherPrioritätIgnorieren is set, and have no date limit.
			// Bestellt and Produziert count rows due up to Termin.
			string op = ( KundenGleicherPrioritätIgnorieren ? ">" : ">=" );
			if( Verfügt )
			{
				query += @"
				# verfuegt -
				(SELECT SUM(plan.fpMenge) AS fpVerfuegt FROM lagerplanung plan JOIN lagerplatz platz ON plan.LagerplatzID=platz.LagerplatzID " + joinclause + @"
				WHERE plan.variantenID=? " + platzWhere + @"
				AND ePrioritaet" + op + @"? AND ePlanungsTyp=?) AS t2, ";
				paras.AddRange( new Parameter[]
				{
					new Parameter( "VariantenID", ArtikelID ), new Parameter( "ePrioritaet", Priorität ),
					new Parameter( "ePlanungsTyp", LagerplanungsTyp.Verfügt )
				} );
			}

			if( Reserviert )
			{
				query += @"
				# reserviert -
				(SELECT SUM(plan.fpMenge) AS fpReserviert FROM lagerplanung plan JOIN lagerplatz platz ON plan.LagerplatzID=platz.lagerplatzID " + joinclause + @"
				WHERE plan.VariantenID=? " + platzWhere + @"
				AND ePrioritaet" + op + @"? AND ePlanungsTyp=?) as t3,";
				paras.AddRange( new Parameter[]
				{
					new Parameter( "VariantenID", ArtikelID ), new Parameter( "ePrioritaet", Priorität ),
					new Parameter( "ePlanungsTyp", LagerplanungsTyp.Reserviert )
				} );
			}

			if( Produziert )
			{
				query += @"
				# produziert +
				(SELECT SUM(plan.fpMenge) AS fpProduziert FROM lagerplanung plan JOIN lagerplatz platz ON plan.LagerplatzID=platz.LagerplatzID " + joinclause + @"
				WHERE plan.variantenID=? " + platzWhere + @"
				AND dateTermin<=? AND ePlanungsTyp=?) AS t4";
				paras.AddRange( new Parameter[]
				{
					new Parameter( "VariantenID", ArtikelID ), new Parameter( "dateTermin", Termin ),
					new Parameter( "ePlanungsTyp", LagerplanungsTyp.Produziert )
				} );
			}

			// Removes the separator left after the last included subquery, such as ", " after t2
			// or "," after t3.
			query = query.TrimEnd( ',', ' ' );
			decimal summe = 0;
			using( IDataReaderEx rd = DbConnection.Current.getResultReaderEx( query, paras ) )
				if( rd.Read() )
				{
					// Each flag reads only its own column, since columns of subqueries that
					// weren't included don't exist in the result.
					if( Bestellt ) summe += rd.GetNullsafeDecimal( "fpBestellt" );
					if( Verfügt ) summe -= rd.GetNullsafeDecimal( "fpVerfuegt" );
					if( Reserviert ) summe -= rd.GetNullsafeDecimal( "fpReserviert" );
					if( Produziert ) summe += rd.GetNullsafeDecimal( "fpProduziert" );
				}
			return summe;
		}

		/// <summary>
		/// Loads the rows of a production order, optionally limited to one variant and, unless
		/// MatPosID is -1, to one material position. Each row is read by its own query through the
		/// constructor, bypassing the row cache.
		/// </summary>
		public static Lagerplanung[] GetLagerPlanung( int FaID, Variante Artikel, int MatPosID = -1 )
		{
			try
			{
				List<Lagerplanung> lPlanung = new List<Lagerplanung>();

				string strSql = "SELECT LagerplanungID FROM lagerplanung WHERE FertigungsAuftragID=" + FaID;

				if( Artikel != null )
					strSql += " AND VariantenID=" + Artikel.VariantenID;

				if( MatPosID != -1 )
					strSql += " AND MatPosID=" + MatPosID;

				foreach( int lid in DbConnection.Current.getSingleColumn_Raw( strSql ) )
				{
					lPlanung.Add( new Lagerplanung( lid ) );
				}

				return lPlanung.ToArray();
			}
			catch
			{
				// Any error yields null instead of an exception, so callers have to check for
				// null.
				return null;
			}
		}

		public static Lagerplanung[] GetLagerplanungen( Variante Artikel, bool VollständigLaden )
		{
			// VollständigLaden reads all rows of the variant with one joined query. Otherwise the
			// IDs are fetched first and each row comes from Load(int), which uses the row cache
			// when enabled.
			if( VollständigLaden )
				return LoadLagerplanungen( @"SELECT lp.*,bap.dateFaellig2 
FROM lagerplanung lp
LEFT JOIN bestellungartikelpositionen bap
 ON lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID
WHERE VariantenID=" + Artikel.ID ).ToArray();
			else
			{
				List<Lagerplanung> lPlanung = new List<Lagerplanung>();
				foreach( int lid in
					DbConnection.Current.getSingleColumn_Raw( "SELECT LagerplanungID FROM lagerplanung WHERE VariantenID=" + Artikel.ID ) )
					lPlanung.Add( Lagerplanung.Load( lid ) );

				return lPlanung.ToArray();
			}
		}

		/// <summary>
		/// Works like GetLagerplanungen but selects by order position. IDListe is inserted verbatim
		/// into IN(...), so it must be a comma-separated list of integer IDs.
		/// </summary>
		public static List<Lagerplanung> GetLagerplanungen2( string IDListe, bool VollständigLaden = false )
		{
			if( VollständigLaden )
				return LoadLagerplanungen( @"SELECT lp.*,bap.dateFaellig2 
FROM lagerplanung lp
LEFT JOIN bestellungartikelpositionen bap
 ON lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID
WHERE WaWiBelegPosID IN(" + IDListe + ")", false );
			else
			{
				List<Lagerplanung> lPlanung = new List<Lagerplanung>();
				foreach( int lid in
					DbConnection.Current.getSingleColumn_Raw( "SELECT LagerplanungID FROM lagerplanung WHERE WaWiBelegPosID IN(" + IDListe + ")" ) )
					lPlanung.Add( Lagerplanung.Load( lid ) );

				return lPlanung;
			}
		}

		/// <summary>
		/// Moves eligible positions of a document to NeuerLagerplatz in one transaction and returns
		/// how many positions changed. On any exception the error is reported, the transaction is
		/// rolled back and 0 is returned, the same value as when nothing was eligible.
		/// </summary>
		public static int Lager_austauschen( IBeleg Beleg, LagerPlatz NeuerLagerplatz, bool StandardlagerUmtauschen )
		{
			List<int> neubewertungen = new List<int>();
			DbConnection dbConn = DbConnection.Current;
			int Standardlager = NeuerLagerplatz.ID;
			int anzahl = 0;
			IDbTransaction tran = null;

			try
			{
				tran = dbConn.BeginTransaction_OBSOLETE();
				foreach( IArtikelPosition pos in Beleg.ArtikelPositionen )
				{
					bool hatTransaktion = false;
					// Only basis positions qualify, plus follow-up positions on
					// BedarfsanforderungLagerfertigung documents; positions without a target place
					// are skipped.
					IArtikelPosition basisPos = pos as Belege.Base.BasisArtikelPosition;
					if( basisPos == null && Beleg.BelegTyp == BelegTyp.BedarfsanforderungLagerfertigung )
						basisPos = pos as Belege.Base.FolgeArtikelPosition;
					if( basisPos == null || basisPos.ZielLager == null ) continue;

					// Supplier consignment areas are kept unless the article has MLFührung;
					// customer consignment areas are always kept.
					if( basisPos.ZielLager.LagerBereich.LagerTyp == LagerTyp.Lieferantenkonsignationslager &&
					    !basisPos.BasisArtikel.MLFührung )
						continue;

					if( basisPos.ZielLager.LagerBereich.LagerTyp == LagerTyp.Kundenkonsignationslager )
						continue;

					// Positions are skipped if they have single objects, a called-off quantity, no
					// article or no Bestandführung. They are also skipped if their type is not one
					// of the three Smart types below.
					if( pos.EinzelObjekte.Count > 0 || basisPos.AbgerufeneMenge != 0 ||
					    pos.Artikel == null || pos.Artikel.BasisArtikel == null || !pos.Artikel.BasisArtikel.Bestandführung )
						continue;

					if( pos.PositionsTyp != PositionsTyp.SmartFreiPosition &&
					    pos.PositionsTyp != PositionsTyp.SmartErsatzPosition &&
					    pos.PositionsTyp != PositionsTyp.SmartArtikelOhneBestandsführung )
						continue;

					if( ( BelegTypen.IstEinkaufbeleg( Beleg.BelegTyp ) && !BelegTypen.IstRetourebelegEK( Beleg.BelegTyp ) ) ||
					    ( BelegTypen.IstVerkaufbeleg( Beleg.BelegTyp ) && BelegTypen.IstRetourebelegVK( Beleg.BelegTyp ) ) )
					{
						if( pos.Artikel.BasisArtikel.Objektverwaltung )
							foreach( Belege.Serials.PositionsEinzelObjekt peo in pos.EinzelObjekte )
							{
								hatTransaktion = true;
								peo.Lagerplatz = NeuerLagerplatz;
								peo.Save();
							}
					}

					// | is the non-short-circuit OR and binds tighter than &&. Main documents
					// therefore qualify when the article has no default place or when
					// StandardlagerUmtauschen is set, and the position's planning is then rebooked
					// through LagerplanungUmbuchung.
					if( BelegTypen.IstHauptbeleg( Beleg.BelegTyp ) && pos.Artikel.DefaultLager == null | StandardlagerUmtauschen )
					{
						basisPos.ZielLager = NeuerLagerplatz;
						basisPos.Save();
						hatTransaktion = true;
						LagerplanungHelper.LagerplanungUmbuchung( pos );
					}

					if( hatTransaktion )
						anzahl++;
				}

				foreach( int artikelID in neubewertungen ) Update_Lagervariante_Basisartikel( artikelID );

				tran.Commit();
			}
			catch( Exception ex )
			{
				Daten.VerweisManager.SendException( ex );
				if( tran != null ) tran.Rollback();
				anzahl = 0;
			}

			return anzahl;
		}

		/// <summary>
		/// Writes the new partner name into every planning row of the document; the name is passed
		/// as a parameter and the document ID is concatenated.
		/// </summary>
		public static void LieferantGeändert( string Lieferant, int BelegID )
		{
			DbConnection.Current.nonquery( "UPDATE lagerplanung SET aGeschaeftspartner=? WHERE WaWiBelegID=" + BelegID,
			                               new Parameter( "aGeschaeftspartner", Lieferant ) );
		}

		/// <summary>
		/// With caching on, returns the shared cached instance for the ID, or creates, loads and
		/// caches a new one. Without caching, each call builds a fresh instance that reads the row
		/// immediately.
		/// </summary>
		public static Lagerplanung Load( int LagerplanungID )
		{
			if( CacheDataFromDB && dictCacheLagerplanung.ContainsKey( LagerplanungID ) )
				return dictCacheLagerplanung[LagerplanungID];

			Lagerplanung lplan = new Lagerplanung( LagerplanungID );
			if( CacheDataFromDB )
				dictCacheLagerplanung.Add( LagerplanungID, lplan );
			return lplan;
		}

		/// <summary>
		/// Returns the Bestellt and Verfügt rows of a variant due between Von and Bis, both
		/// inclusive through BETWEEN, ordered by type and then date. With Cache set, the list is
		/// stored per variant and LagerID. The key ignores Von and Bis, so a later cached call for
		/// the same pair returns the first list whatever its dates.
		/// </summary>
		public static List<Lagerplanung> LoadBestelltUndVerfügtNachLager( int VariantenID, int LagerID, DateTime Von,
			DateTime Bis, bool Cache )
		{
			if( Cache && dictCacheBestelltUndVerfügtNachLager == null )
				dictCacheBestelltUndVerfügtNachLager = new Dictionary<int, Dictionary<int, List<Lagerplanung>>>();

			if( Cache && dictCacheBestelltUndVerfügtNachLager.ContainsKey( VariantenID ) )
			{
				Dictionary<int, List<Lagerplanung>> dict = dictCacheBestelltUndVerfügtNachLager[VariantenID];
				if( dict.ContainsKey( LagerID ) )
					return dict[LagerID];
			}

			// LagerID 0 adds no join and covers every place. Otherwise a place counts when its
			// area lies in that warehouse or when the area ID equals the ID returned by
			// GetManuelleLagerwahlLager().
			string query = @"SELECT lp.*,bap.dateFaellig2
FROM lagerplanung lp
 LEFT JOIN bestellungartikelpositionen bap
 ON lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID" +
			               ( LagerID == 0
				               ? ""
				               : " JOIN lagerplatz pl ON pl.lagerplatzid=lp.lagerplatzID JOIN lagerbereich be ON be.lagerbereichid=pl.lagerbereichid AND (be.lagerortid=" +
				                 LagerID + " OR be.lagerbereichid=" + Lager.GetManuelleLagerwahlLager().ID + ")" ) + @"
WHERE lp.datetermin BETWEEN " + DbTools.DateToDBValue( Von ) + " AND " + DbTools.DateToDBValue( Bis ) +
			               " AND lp.ePlanungstyp IN(" + LagerplanungsTyp.Bestellt.ID + "," + LagerplanungsTyp.Verfügt.ID +
			               ") AND lp.VariantenID=" + VariantenID + @"
ORDER BY lp.ePlanungstyp,lp.dateTermin";

			List<Lagerplanung> list = LoadLagerplanungen( query, false );

			if( Cache )
			{
				Dictionary<int, List<Lagerplanung>> dict;
				if( dictCacheBestelltUndVerfügtNachLager.ContainsKey( VariantenID ) )
					dict = dictCacheBestelltUndVerfügtNachLager[VariantenID];
				else
				{
					dict = new Dictionary<int, List<Lagerplanung>>();
					dictCacheBestelltUndVerfügtNachLager.Add( VariantenID, dict );
				}

				if( !dict.ContainsKey( LagerID ) )
					dict.Add( LagerID, list );
			}

			return list;
		}

		/// <summary>
		/// Works like the warehouse variant but filters to places of one area, with LagerbereichID
		/// 0 meaning all places; its cache key likewise ignores the dates.
		/// </summary>
		public static List<Lagerplanung> LoadBestelltUndVerfügtNachLagerbereich( int VariantenID, int LagerbereichID,
			DateTime Von, DateTime Bis, bool Cache )
		{
			if( Cache && dictCacheBestelltUndVerfügtNachLagerbereich == null )
				dictCacheBestelltUndVerfügtNachLagerbereich = new Dictionary<int, Dictionary<int, List<Lagerplanung>>>();

			if( Cache && dictCacheBestelltUndVerfügtNachLagerbereich.ContainsKey( VariantenID ) )
			{
				Dictionary<int, List<Lagerplanung>> dict =
					dictCacheBestelltUndVerfügtNachLagerbereich[VariantenID];
				if( dict.ContainsKey( LagerbereichID ) )
					return dict[LagerbereichID];
			}

			string query = @"SELECT lp.*,bap.dateFaellig2
FROM lagerplanung lp 
LEFT JOIN bestellungartikelpositionen bap
 ON lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID" +
			               ( LagerbereichID == 0
				               ? ""
				               : " JOIN lagerplatz pl ON pl.LagerplatzID=lp.LagerplatzID AND pl.LagerbereichID=" +
				                 LagerbereichID ) + @"
WHERE lp.dateTermin BETWEEN " + DbTools.DateToDBValue( Von ) + " AND " + DbTools.DateToDBValue( Bis ) +
			               " AND lp.ePlanungstyp IN(" + LagerplanungsTyp.Bestellt.ID + "," + LagerplanungsTyp.Verfügt.ID +
			               ") AND lp.VariantenID=" + VariantenID + @"
ORDER BY lp.ePlanungstyp,lp.dateTermin";
			List<Lagerplanung> list = LoadLagerplanungen( query, false );

			if( Cache )
			{
				Dictionary<int, List<Lagerplanung>> dict;
				if( dictCacheBestelltUndVerfügtNachLagerbereich.ContainsKey( VariantenID ) )
					dict = dictCacheBestelltUndVerfügtNachLagerbereich[VariantenID];
				else
				{
					dict = new Dictionary<int, List<Lagerplanung>>();
					dictCacheBestelltUndVerfügtNachLagerbereich.Add( VariantenID, dict );
				}

				if( !dict.ContainsKey( LagerbereichID ) )
					dict.Add( LagerbereichID, list );
			}

			return list;
		}

		/// <summary>
		/// Returns the Reserviert rows of a variant linked through entnahmevorschlag.ReservID to
		/// the given FapID, earliest date first.
		/// </summary>
		public static List<Lagerplanung> LoadLagerplanungen( int VariantenID, int FapID )
		{
			string query =
				@"SELECT lp.*,bap.dateFaellig2
FROM lagerplanung lp 
JOIN entnahmevorschlag ev ON ev.ReservID=lp.LagerplanungID AND ev.FapID=" + FapID +
				@"
LEFT JOIN bestellungartikelpositionen bap
 ON lp.WaWiBelegPosID=bap.BestellungArtikelPositionenID
WHERE lp.ePlanungstyp=" + LagerplanungsTyp.Reserviert.ID + @"
AND lp.VariantenID=" + VariantenID + @"
ORDER BY dateTermin ASC";

			return LoadLagerplanungen( query, false );
		}

		/// <summary>
		/// Builds one object per distinct LagerplanungID, because joins can return several records
		/// per planning. Query must supply the lagerplanung columns and dateFaellig2. With
		/// LoadFaBelegZuordnungen it must also supply BelegPosition, BelegID, BelegTyp, BelegNummer
		/// and MengePPSEinheit.
		/// </summary>
		public static List<Lagerplanung> LoadLagerplanungen( string Query, bool LoadFaBelegZuordnungen = false )
		{
			Dictionary<int, Lagerplanung> dict = new Dictionary<int, Lagerplanung>();
			using( IDataReaderEx rd = DbConnection.Current.getResultReaderEx( Query ) )
				while( rd.Read() )
				{
					if( !dict.TryGetValue( rd.GetInt32( "LagerplanungID" ), out var lp ) )
					{
						lp = new Lagerplanung( rd.GetInt32( "LagerplanungID" ) );
						lp.Load( rd );
						dict.Add( lp.ID, lp );
						// Only the first record of a planning extends Belegnummer, so "4711" with
						// position "3" becomes "4711/3" once.
						if( LoadFaBelegZuordnungen && lp.WaWiBelegID != 0 && !string.IsNullOrWhiteSpace( rd.GetString( "BelegPosition" ) ) )
							lp.Belegnummer += "/" + rd.GetString( "BelegPosition" );
					}

					// Every record, the first included, adds one document reference: BelegNummer
					// 1234 and position 2 give the type code, a space and "1234/2". lp.artikel is
					// already set, because Load assigned Menge, whose setter resolves the variant.
					if( LoadFaBelegZuordnungen && !rd.IsDBNull( "BelegID" ) )
						lp.FaBelegZuordnungen.Add((
							rd.GetInt32( "BelegID" ),
							BelegeToolkit.BelegTypKurzzeichen( (BelegTyp)rd.GetInt32( "BelegTyp" ) ) + " " +
							rd.GetInt64( "BelegNummer" ) + "/" +  rd.GetString( "BelegPosition" ), // keine Leerzeichen in Positionsangabe, sonst bricht der Export im EntnahmevorschlägeV2-Report am Weiterumbruch ab!
							WaWiEinheit.MengeUmrechnenMitFaktor( rd.GetDecimal( "MengePPSEinheit" ), lp.artikel.BasisArtikel.FaktorLagerZuPPS) ));
				}

			return dict.Values.ToList();
		}

		/// <summary>
		/// Recomputes the planning totals of one variant: first every lagervariante row per place,
		/// then the varianten row. Each column is the fpMenge sum of one LagerplanungsTyp. Save
		/// calls this before its commit, Delete after its commit.
		/// </summary>
		public static void Update_Lagervariante_Basisartikel( int ArtikelID )
		{
			DbConnection dbConn = DbConnection.Current;

			// qsum1 wraps the sum in IFNULL, so Bestellt, Verfügt and Produziert become 0 when no
			// rows match. qsum2 doesn't, so Reserviert, Rückgabe and Rücknahme become NULL in that
			// case.
			string qsum1 =
				" {0}=(SELECT IFNULL(SUM(fpMenge),0) FROM lagerplanung pl WHERE pl.ePlanungsTyp={1} AND pl.LagerplatzID=lv.LagerplatzID AND pl.VariantenID=lv.VariantenID)";
			string qsum2 =
				" {0}=(SELECT SUM(fpMenge) FROM lagerplanung pl WHERE pl.ePlanungsTyp={1} AND pl.LagerplatzID=lv.LagerplatzID AND pl.VariantenID=lv.VariantenID)";

			StringBuilder sb = new StringBuilder();
			sb.AppendLine( "UPDATE lagervariante lv SET" );
			sb.AppendFormat( qsum1, "fpBestellt", LagerplanungsTyp.Bestellt ).AppendLine( "," );
			sb.AppendFormat( qsum1, "fpVerfuegt", LagerplanungsTyp.Verfügt ).AppendLine( "," );
			sb.AppendFormat( qsum1, "fpInProduktion", LagerplanungsTyp.Produziert ).AppendLine( "," );
			sb.AppendFormat( qsum2, "fpReserviert", LagerplanungsTyp.Reserviert ).AppendLine( "," );
			sb.AppendFormat( qsum2, "fpRetoureEK", LagerplanungsTyp.Rückgabe ).AppendLine( "," );
			sb.AppendFormat( qsum2, "fpRetoureVK", LagerplanungsTyp.Rücknahme ).AppendLine();
			sb.AppendFormat( @" WHERE lv.VariantenID={0}", ArtikelID );

			dbConn.nonquery( sb.ToString() );

			// The same pattern for the varianten row, summed over all places of the variant.
			qsum1 =
				" v.{0}=(SELECT IFNULL(SUM(fpMenge),0) FROM lagerplanung lp WHERE v.VariantenID=lp.VariantenID AND lp.ePlanungsTyp={1})";
			qsum2 =
				" v.{0}=(SELECT SUM(lp.fpMenge) FROM lagerplanung lp WHERE v.VariantenID=lp.VariantenID AND lp.ePlanungsTyp={1})";

			sb.Length = 0;
			sb.AppendLine( "UPDATE varianten v SET" );
			sb.AppendFormat( qsum1, "fpBestellt", LagerplanungsTyp.Bestellt ).AppendLine( "," );
			sb.AppendFormat( qsum1, "fpVerfuegt", LagerplanungsTyp.Verfügt ).AppendLine( "," );
			sb.AppendFormat( qsum1, "fpProduziert", LagerplanungsTyp.Produziert ).AppendLine( "," );
			sb.AppendFormat( qsum2, "fpReserviert", LagerplanungsTyp.Reserviert ).AppendLine( "," );
			sb.AppendFormat( qsum2, "fpRetoureEK", LagerplanungsTyp.Rückgabe ).AppendLine( "," );
			sb.AppendFormat( qsum2, "fpRetoureVK", LagerplanungsTyp.Rücknahme ).AppendLine();
			sb.AppendFormat( " WHERE v.VariantenID={0}", ArtikelID );

			dbConn.nonquery( sb.ToString() );
		}

		/// <summary>
		/// Gives the current available stock: unblocked on-hand stock minus reservations with a
		/// priority above 0, while ordered, allocated and produced quantities don't count. Example:
		/// 100 on hand and 30 reserved at priority 2 give 70.
		/// </summary>
		public static decimal VerfügbarerLagerbestand( int ArtikelID, LagerPlatz LagerPlatz,
			IList<Lagerplanung> FilterLagerplanung = null )
		{
			return VerfügbarerLagerbestandAnDatum( ArtikelID, LagerPlatz, DateTime.Now, 0, true, FilterLagerplanung, null,
				false,
				false,
				true,
				false );
		}

		/// <summary>
		/// Includes all four planning types. With a future Termin, the result is on-hand stock plus
		/// ordered and produced rows due by then, minus allocations and reservations at or above
		/// the priority.
		/// </summary>
		public static decimal VerfügbarerLagerbestandAnDatum( int ArtikelID, LagerPlatz LagerPlatz, DateTime Termin,
			int Priorität, bool KundenGleicherPrioritätIgnorieren, IList<Lagerplanung> FilterLagerplanung,
			int[] LieferantIDs = null )
		{
			return VerfügbarerLagerbestandAnDatum( ArtikelID, LagerPlatz, Termin, Priorität,
				KundenGleicherPrioritätIgnorieren, FilterLagerplanung, LieferantIDs, true, true, true, true );
		}

		/// <summary>
		/// Adds the signed planning balance to the unblocked on-hand stock of objects without
		/// FAPID. Example: 40 on hand and a balance of -15 give 25.
		/// </summary>
		public static decimal VerfügbarerLagerbestandAnDatum( int ArtikelID, LagerPlatz LagerPlatz, DateTime Termin,
			int Priorität, bool KundenGleicherPrioritätIgnorieren, IList<Lagerplanung> FilterLagerplanung,
			int[] LieferantIDs,
			bool Bestellt,
			bool Verfügt,
			bool Reserviert,
			bool Produziert )
		{
			decimal hand = Bestand( ArtikelID, LagerPlatz, false, LieferantIDs, LEOTyp.Bestand );
			// LieferantIDs restricts only the on-hand part; the planning part receives null and so
			// spans all suppliers.
			decimal geplant = GetBestandsplanung( ArtikelID, LagerPlatz, Termin, Priorität,
				KundenGleicherPrioritätIgnorieren, FilterLagerplanung, null, Bestellt, Verfügt, Reserviert, Produziert );
			return hand + geplant;
		}

		#endregion
	}
}
