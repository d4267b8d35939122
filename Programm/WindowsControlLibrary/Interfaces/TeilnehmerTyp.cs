using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Gibt an, welchen Typ der Empfänger hat. 
	/// </summary>
	public class TeilnehmerTyp : EnumWrapper
	{
		/// <summary>
		/// Bitte verwenden Sie GetValues().
		/// </summary>
		private TeilnehmerTyp( int ID, string Bez ): base( ID, Bez, null ){}


		public static TeilnehmerTyp[] GetValues()
		{
			return (TeilnehmerTyp[])GetValues( typeof( TeilnehmerTyp ) );
		}

		public static TeilnehmerTyp GetByID( int Val )
		{
			return (TeilnehmerTyp)GetByID( typeof( TeilnehmerTyp ), Val );
		}

        /// <summary>
        /// Infotext: Kennzeichnet den Leer-Eintrag.
        /// </summary>
        public readonly static TeilnehmerTyp Kein = new TeilnehmerTyp(0, "");

        /// <summary>
        /// Infotext: Verweist auf einen Projektteilnehmer vom Typ "Kunde/Interessent".
        /// </summary>
        public readonly static TeilnehmerTyp KundeInteressent = new TeilnehmerTyp(1, Translate("Kunde/Interessent") );

        /// <summary>
        /// Infotext: Verweis auf einen Projektteilnehmer vom Typ "Lieferant/Hersteller".
        /// </summary>
        public readonly static TeilnehmerTyp LieferantHersteller = new TeilnehmerTyp(2, Translate("Lieferant/Hersteller") );
        
        /// <summary>
        /// Infotext: Verweist auf einen Projektteilnehmer vom Typ "Mitarbeiter/Bewerber".
        /// </summary>
        public readonly static TeilnehmerTyp MitarbeiterBewerber = new TeilnehmerTyp(3, Translate("Mitarbeiter/Bewerber") );
        

        /// <summary>
        /// Infotext: Verweist auf einen Projektteilnehmer vom Typ "Leiharbeiter".
        /// </summary>
        public readonly static TeilnehmerTyp Leiharbeiter = new TeilnehmerTyp(4, Translate("Fremdpersonal") );

		/// <summary>
		/// Infotext: Verweist auf einen manuell eingegebenen Projektteilnehmer.
		/// </summary>
		public readonly static TeilnehmerTyp Manuell = new TeilnehmerTyp( 5, Translate( "manuell" ) );

        /// <summary>
        /// Infotext: Verweist auf einen manuell eingegebenen Projektteilnehmer.
        /// </summary>
        public readonly static TeilnehmerTyp ManuellPersonal = new TeilnehmerTyp(6, Translate("manuell"));
    }
}
