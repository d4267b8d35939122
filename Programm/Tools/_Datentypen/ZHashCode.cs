using System.Linq;

namespace Tools._Datentypen
{
	/// <summary>
	/// Combines hash codes with a polynomial rolling scheme.
	/// </summary>
	public static class ZHashCode
	{
		/// <summary>
		/// A null element throws NullReferenceException from GetHashCode.
		/// </summary>
		public static int Combine( params object[] objects )
		{
			// Wenn die Objekte direkt an CustomHash weitergegeben werden kommt ein falscher HashCode raus !
			return CustomHash( 0, 7, objects.Select( o => o.GetHashCode() ).ToArray() );
		}

		public static int CustomHash( int seed, int factor, params int[] vals )
		{
			int hash = seed;
			foreach( int i in vals )
			{
				// Overflow wraps in the default unchecked context. For example, seed 0, factor 7
				// and values 1, 2 give 0*7+1=1, then 1*7+2=9.
				hash = ( hash * factor ) + i;
			}
			return hash;
		}
	}
}
