/*
 * Loads the key columns of one manufacturing order from the database into public fields. The
 * constructor runs a single query by order ID. Both static methods first look up an order ID,
 * through a document assignment or through an external service and its order position, and then
 * call that constructor. They return null when nothing is found or when any step fails.
 */
using System.Data;

using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
	public class LightweightFertigungsauftrag
	{
		public FertigungsauftragArt Art;
		public int AuftragNummer;
		public int OriginalTechnologieID;
		public int ID;
		public int TechnologieID;
		public int VariantenID;

		public LightweightFertigungsauftrag( int AuftragID )
		{
			// The inner join to varianten means an order with no matching variant row returns no
			// row and throws. If several variants match, only the first row is read.
			string statement = "SELECT f.AuftragID, f.TechnologieID, f.OriginalTechnologieID, f.aAuftragnummer, f.eart, v.variantenid " +
				"FROM fertigungsauftrag f " +
				"JOIN varianten v ON v.technologieid = f.originaltechnologieid " +
				"WHERE f.auftragid=" + AuftragID;
			using( IDataReaderEx reader = DbConnection.Current.getResultReaderEx( statement ) )
			{
				if( !reader.Read() )
					throw new ZephirException( "Fertigungsauftrag nicht gefunden." );

				this.ID = reader.GetInt32( "AuftragID" );
				this.AuftragNummer = reader.GetInt32( "aAuftragNummer" );
				this.TechnologieID = reader.GetInt32( "TechnologieID" );
				// A NULL OriginalTechnologieID is read as 0, while the other columns are read as
				// plain integers.
				this.OriginalTechnologieID = reader.GetNullsafeInt( "OriginalTechnologieID", 0 );
				this.VariantenID = reader.GetInt32( "VariantenID" );

				// The stored eArt number is turned into a FertigungsauftragArt, which VolleNummer
				// then uses for its prefix.
				this.Art = FertigungsauftragArt.GetByID( reader.GetInt32( "eArt" ) );
			}
		}

		/// <summary>
		/// Prefixes the order number with the type's Kürzel. For example, Kürzel "FA" and
		/// AuftragNummer 123 give "FA123".
		/// </summary>
		public string VolleNummer
		{
			get { return this.Art.Kürzel + this.AuftragNummer.ToString(); }
		}

		/// <summary>
		/// Sucht nach einem Fertigungsauftrag anhand der Beleg-Zuordnung.
		/// </summary>
		/// <param name="FeAuftragBelegZuordnungID">Die ID der Zuordnung.</param>
		/// <returns>FA, falls ein Auftrag gefunden wurde, sonst null.</returns>
		public static LightweightFertigungsauftrag GetByFeAuftragBelegZuordnung( int FeAuftragBelegZuordnungID )
		{
			// The empty catch below also swallows the constructor's "not found" exception. Because
			// of this, a missing order and a database error both end in null.
			try
			{
				string statement = "SELECT feAuftragID FROM feauftragbelegzuordnung WHERE zuordnungid=" + FeAuftragBelegZuordnungID;
				using( IDataReaderEx reader = DbConnection.Current.getResultReaderEx( statement ) )
				{
					if( reader.Read() )
					{
						return new LightweightFertigungsauftrag( reader.GetInt32( "feAuftragID" ) );
					}
				}
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Sucht nach einem Fertigungsauftrag anhand der ID einer Fremdleistung.
		/// </summary>
		/// <param name="FremdleistungID">Die ID der Fremdleistung.</param>
		/// <returns>FA, falls ein Auftrag gefunden wurde, sonst null.</returns>
		public static LightweightFertigungsauftrag GetByFremdleistung( int FremdleistungID )
		{
			try
			{
				// This follows the external service through its position (fapid) to the position's
				// AuftragID.
				string statement = "SELECT fap.AuftragID FROM fremdleistung fl JOIN fertigungsauftragsposition fap ON fl.fapid = fap.positionid WHERE fl.flid=" + FremdleistungID;
				using( IDataReaderEx reader = DbConnection.Current.getResultReaderEx( statement ) )
				{
					if( reader.Read() )
					{
						return new LightweightFertigungsauftrag( reader.GetInt32( "AuftragID" ) );
					}
				}
			}
			catch { }
			return null;
		}
	}
}
