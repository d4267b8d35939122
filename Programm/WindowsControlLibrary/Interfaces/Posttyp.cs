using System.Linq;
using System.Collections;
using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Beschreibt die Art eines Postobjekt
	/// </summary>
	public class Posttyp : EnumWrapper
	{
		/// <summary>
		/// Must stay above the instances, because their constructors fill this table during static
		/// initialization.
		/// </summary>
		static Hashtable table = new Hashtable();

		public static Posttyp Posteingang = new Posttyp( 0, Translate( "Posteingang" ), Translate( "PE" ) );
		public static Posttyp Postausgang = new Posttyp( 1, Translate( "Postausgang" ), Translate( "PA" ) );

		Posttyp( int val, string Name, string Abkürzung )
			: base( val, Name, null )
		{
			// Registers the instance so GetByID and GetValues can find it.
			table[val] = this;
			this.abkürzung = Abkürzung;
		}

		string abkürzung;
		/// <summary>
		/// Die Abkürzung für einen Posttyp
		/// </summary>
		public string Abkürzung
		{
			get { return abkürzung; }
		}

		/// <summary>
		/// gibt einen Post-Typ anhand der ID zurück
		/// </summary>
		public static Posttyp GetByID( int Val )
		{
			// Returns null when no Posttyp has this ID.
			return (Posttyp)table[Val];
		}

		public static Posttyp[] GetValues()
		{
			// The order follows the Hashtable enumeration, not the ID.
			return table.Values.Cast<WindowsControlLibrary.Interfaces.Posttyp>().ToArray();
		}
	}
}
