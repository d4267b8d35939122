using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Stellt dar, wie der Auftrag in den Abteilungen F- und E-Auftrag geführt wird.
	/// Bei Eingang der Bestellung durch den Kunden, legt die Abteilung E-Auftrag den E-Auftrag auf Prio 1 oder 2.
	/// Über Unterauftrag wird aus dem Kundenauftrag heraus der Lagerauftrag angestoßen.
	/// Lagerauftrag und Unterauftrag gehen über in F-Auftrag.
	/// </summary>
	public class FertigungsauftragArt: EnumWrapper
	{
		/// <summary>
		/// Throws NullReferenceException for an unknown ID, because GetByID then returns null.
		/// </summary>
		public static string GetAuftragArtKürzel( int art )
        {
            return GetByID(art).Kürzel;
        }

		/// <summary>
		/// Kürzel der Auftragsart.
		/// </summary>
		public string Kürzel {
			get;
		}

        public string KürzelPosition {
			get;
		}

		/// <summary>
		/// The constructor is public, so instances can be created beyond the three below.
		/// </summary>
		public FertigungsauftragArt( int val, string bez, string kürzel, string kürzelPosition )
            : base( val, bez, null )
        {
            // Kürzel is the prefix for VolleNummer, for example "FA" or "LA".
            this.Kürzel = kürzel;
			this.KürzelPosition = kürzelPosition;
        }

		public static FertigungsauftragArt[] GetValues()
		{
			return (FertigungsauftragArt[])GetValues( typeof( FertigungsauftragArt ) );
		}

		public static FertigungsauftragArt GetByID( int val )
		{
			return (FertigungsauftragArt)GetByID( typeof( FertigungsauftragArt ), val );
		}

        /// <summary>
        /// Kundenauftrag sind Auftrage mit Kunden
        /// </summary>
		public static FertigungsauftragArt Kundenauftrag = new FertigungsauftragArt( 0, Translate( "Kundenauftrag" ), TranslateDom( Domain.PPS, "FA" ), TranslateDom( Domain.PPS, "Pos." ) );

        /// <summary>
        /// Lagerauftrag sind Aufträge für den Lagerbereich
        /// </summary>
        public static FertigungsauftragArt Lagerauftrag = new FertigungsauftragArt( 1, Translate( "Lagerauftrag" ), TranslateDom( Domain.PPS, "LA" ), TranslateDom( Domain.PPS, "Pos." ) );

        /// <summary>
        /// Unterauftrag sind Aufträge für neebenprozesse in Kundenaufträgen
        /// </summary>
		public static FertigungsauftragArt Unterauftrag = new FertigungsauftragArt( 2, Translate( "Unterauftrag" ), TranslateDom( Domain.PPS, "UA" ), TranslateDom( Domain.PPS, "Pos." ) );
	}
}
