/*
 * Defines the address types, each naming the database table an address points to. It keeps its own
 * Hashtable registry keyed by ID, which GetByID and GetValues read.
 */
using System.Collections;
using System.Linq;
using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Adresstyp. Legt fest, auf welche Tabelle in der Datenbank die Adresse verweist.
	/// </summary>
	public class PostAdresstyp : EnumWrapper
	{
		/// <summary>
		/// This field must stay declared above the instance fields. Static initializers run in
		/// textual order, and every constructor writes into this table.
		/// </summary>
		static Hashtable table = new Hashtable();

		public static PostAdresstyp KundeInteressent = new PostAdresstyp( 0, Translate( "Kunde / Interessent" ) );
		public static PostAdresstyp LieferantHersteller = new PostAdresstyp( 1, Translate( "Lieferant / Hersteller" ) );
		public static PostAdresstyp Personal = new PostAdresstyp( 2, Translate( "Personal" ) );
		public static PostAdresstyp Leiharbeiter = new PostAdresstyp(3, Translate("Fremdpersonal"));
		public static PostAdresstyp Sonstige = new PostAdresstyp( 4, Translate( "Manuell" ) );
		public static PostAdresstyp Ansprechpartner = new PostAdresstyp( 5, Translate( "Ansprechpartner" ) );


		PostAdresstyp( int Val, string Name )
			: base( Val, Name, null )
		{
			// Each constructed instance registers itself under its ID, and a repeated ID replaces
			// the earlier entry.
			table[Val] = this;
		}

		/// <summary>
		/// Holt den Adresstyp anhand einer einer ID.
		/// </summary>
		/// <param name="Val">ID</param>
		/// <returns>AdresstypObj</returns>
		public static PostAdresstyp GetByID( int Val )
		{
			// An unknown ID returns null, because the Hashtable indexer gives null for a missing
			// key.
			return (PostAdresstyp)table[Val];
		}

		public static PostAdresstyp[] GetValues()
		{
			// The order of the returned array follows Hashtable enumeration, not the IDs.
			return table.Values.Cast<PostAdresstyp>().ToArray();
		}

	}
}
