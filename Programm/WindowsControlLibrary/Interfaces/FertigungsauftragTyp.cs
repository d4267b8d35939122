using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Stellt dar, ob der FA für ein Angebot oder einen Auftrag steht.
	/// Von der Bedeutung nicht unterschiedlich, aber vom Dialog durch andere Preisbezeichnung/ -eingabe
	/// </summary>
	public class FertigungsauftragTyp : EnumWrapper
    {
        /// <summary>
        /// The two instances differ only in their name, and no lookup methods are defined here.
        /// </summary>
        private FertigungsauftragTyp( int val, string bez ) : base( val, bez, null ) { }

        public static readonly FertigungsauftragTyp Angebot = new FertigungsauftragTyp( 0, Translate( "Angebot" ) );
        public static readonly FertigungsauftragTyp Auftrag = new FertigungsauftragTyp( 1, Translate( "Auftrag" ) );
    }
}
