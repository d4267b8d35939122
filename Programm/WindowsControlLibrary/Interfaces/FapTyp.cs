using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
    /// <summary>
    /// Bestimmt Ressourcentypen.
    /// </summary>
	public class FapTyp: EnumWrapper
	{
        /// <summary>
        /// Privater Konstruktor. Aufrufer müssen auf die statischen Instanzen innerhalb der Klasse zugreifen.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="bez"></param>
		private FapTyp( int val, string bez, string Kürzel = null, string BezeichnungPlural = null ): base( val, bez, null )
		{
			// Without a separate short form or plural, the name is used for both.
			this.Kürzel = Kürzel ?? bez;
			this.BezeichnungPlural = BezeichnungPlural ?? bez;
		}

		public string Kürzel { get; }
		public string BezeichnungPlural { get; }

		public bool IsRessource {
			get {
				// Groups count as resources but are neither elementary nor pool resources.
				return this.IsElementarRessource || this.IsPoolRessource || this == Arbeitskraftgruppe;
			}
		}

		public bool IsElementarRessource {
			get {
                return this == Maschine || this == Arbeitskraft || this == Werkzeug;
			}
		}

		public bool IsPoolRessource {
			get {
                return this == Arbeitskraftpool || this == Maschinenpool;
			}
		}

		public bool IsHumanRessource {
			get {
                // Any type other than the three workforce kinds gives false if it is a resource.
                // Every non-resource type throws, for example Material.
                if (this != Arbeitskraft && this != Arbeitskraftpool && this != Arbeitskraftgruppe)
					if( this.IsRessource ) return false;
					else throw new ApplicationException( Translate( "Unbekannter Ressourcentyp!" ) );

				return true;
			}
		}

        /// <summary>
        /// Gibt den echten Typen (also was definitiv einzuplanen ist) zurück, durchsucht Pools.
        /// </summary>
		public FapTyp ElementarTyp {
			get {
                // Maps pools and groups to what is actually scheduled: a machine pool gives
                // Maschine, and a workforce pool or group gives Arbeitskraft. Non-resources return
                // themselves.
                return
                    this == Maschine || this == Maschinenpool ? Maschine :
                    this == Arbeitskraft || this == Arbeitskraftpool || this == Arbeitskraftgruppe ? Arbeitskraft :
                    this == Werkzeug ? Werkzeug :
                    this;
			}
		}

		public static FapTyp[] GetValues()
		{
			return (FapTyp[])GetValues( typeof( FapTyp ) );
		}

		public static FapTyp GetByID( int val )
		{
			return (FapTyp)GetByID( typeof( FapTyp ), val );
		}
        
        /// <summary>
        /// Wenn die Ressource nicht dem Fertigungsauftrag zugeordnet ist.
        /// </summary>
		public static FapTyp Unbekannt = new FapTyp( 0, Translate( "Unbekannt" ) );
        /// <summary>
        /// Wenn die Ressource einem Arbeitsgang zugeordnet ist.
        /// </summary>
		public static FapTyp Arbeitsgang = new FapTyp( 1, Translate( "Arbeitsgang" ), TranslateDom( Domain.PPS, "AG" ) );
        /// <summary>
        /// Wenn die Ressource einer Technologie zugeordnet ist.
        /// </summary>
		public static FapTyp Technologie = new FapTyp( 2, Translate( "Technologie" ), TranslateDom( Domain.PPS, "TN" ) );
        /// <summary>
        /// Wenn die Ressource einer Maschine zugeordnet ist.
        /// </summary>
		public static FapTyp Maschine = new FapTyp( 3, Translate( "Maschine" ), TranslateDom( Domain.PPS, "MS" ), Translate("Maschinen") );
        /// <summary>
        /// Wenn die Ressource einer Mitarbeiter zugeordnet ist.
        /// </summary>
		public static FapTyp Arbeitskraft = new FapTyp( 4, Translate( "Arbeitskraft" ), TranslateDom( Domain.PPS, "AK" ), Translate( "Arbeitskräfte" ) );
        /// <summary>
        /// Wenn die Ressource einem Werkzeug zugeordnet ist.
        /// </summary>
		public static FapTyp Werkzeug = new FapTyp( 5, Translate( "Werkzeug" ), TranslateDom( Domain.PPS, "WZ" ), Translate( "Werkzeuge" ) );
        /// <summary>
        /// Wenn die Ressource einem Material zugeordnet ist.
        /// </summary>
		public static FapTyp Material = new FapTyp( 6, Translate( "Material" ), null, Translate( "Materialien" ) );
        /// <summary>
        /// Wenn die Ressource einer Fremdleistung zugeordnet ist.
        /// </summary>
		public static FapTyp Fremdleistung = new FapTyp( 8, Translate( "Fremdleistung" ) );

        /// <summary>
        /// Wenn die Ressource einem Meilenstein zugeordnet ist.
        /// </summary>
		public static FapTyp Meilenstein = new FapTyp( 9, Translate( "Meilenstein" ) );
        /// <summary>
        /// Wenn die Ressource einer Textzeile zugeordnet ist.
        /// </summary>
		public static FapTyp Textzeile = new FapTyp( 10, Translate( "Textzeile" ) );

        /// <summary>
        /// Wenn die Ressource einem Arbeitskraftpool zugeordnet ist.
        /// </summary>
        public static FapTyp Arbeitskraftpool = new FapTyp(11, Translate("Arbeitskraftpool"), TranslateDom( Domain.PPS, "AKP" ), Translate("Arbeitskraftpools"));
        /// <summary>
        /// Wenn die Ressource einem Maschinenpool zugeordnet ist.
        /// </summary>
		public static FapTyp Maschinenpool = new FapTyp( 12, Translate( "Maschinenpool" ), TranslateDom( Domain.PPS, "MSP" ), Translate( "Maschinenpools" ) );

        /// <summary>
        /// Wenn die Ressource einer Arbeitskraftgruppe zugeordnet ist.
        /// </summary>
		public static FapTyp Arbeitskraftgruppe = new FapTyp( 13, Translate( "Arbeitskraftgruppe" ), TranslateDom( Domain.PPS, "AKG" ), Translate( "Arbeitskraftgruppen" ) );


    }
}
