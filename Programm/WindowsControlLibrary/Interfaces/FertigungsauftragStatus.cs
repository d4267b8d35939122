/*
 * Defines the status values of a manufacturing order as EnumWrapper instances with translated
 * display names, looked up by numeric ID through GetByID.
 */
using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Repräsentiert einen Auftragsstatus.
	/// </summary>
    public class FertigungsauftragStatus : EnumWrapper
    {
        /// <summary>
        /// The constructor is public, so other code can create status instances beyond the fields
        /// below.
        /// </summary>
        public FertigungsauftragStatus( int val, string bez )
            : base( val, bez, null )
        {
        }

        public static FertigungsauftragStatus[] GetValues()
        {
            return (FertigungsauftragStatus[])GetValues( typeof( FertigungsauftragStatus ) );
        }

        public static FertigungsauftragStatus GetByID( int val )
        {
            return (FertigungsauftragStatus)GetByID( typeof( FertigungsauftragStatus ), val );
        }

        /// <summary>
        /// The IDs are 0–3, 5, 6 and 7, so 4 is unused.
        /// </summary>
        public static FertigungsauftragStatus Erstellt = new FertigungsauftragStatus( 0, Translate( "Erstellt" ) );
        public static FertigungsauftragStatus Terminiert = new FertigungsauftragStatus( 1, Translate( "Terminiert" ) );
        public static FertigungsauftragStatus Disponiert = new FertigungsauftragStatus( 2, Translate( "Disponiert" ) );
        public static FertigungsauftragStatus Eingesteuert = new FertigungsauftragStatus( 3, Translate( "Eingesteuert" ) );
		public static FertigungsauftragStatus Ausgesteuert = new FertigungsauftragStatus( 5, Translate( "Ausgesteuert" ) );
        /// <summary>
        /// Archiviert (7) is declared before Abgeschlossen (6), so the order of these fields does
        /// not match the order of their IDs.
        /// </summary>
        public static FertigungsauftragStatus Archiviert = new FertigungsauftragStatus( 7, Translate( "Archiviert" ) );
        public static FertigungsauftragStatus Abgeschlossen = new FertigungsauftragStatus( 6, Translate( "Abgeschlossen" ) );
    }
}
