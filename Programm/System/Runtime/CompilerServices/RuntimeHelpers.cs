using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Slices an array by a Range (renamed from RuntimeHelpers so that the framework type stays visible; the tree slices no arrays).
	/// </summary>
	public static class SubArrayHelper
	{
		[SuppressMessage( "Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "T" )]
		public static T[] GetSubArray<T>( T[] array, Range range )
		{
			if( array == null )
			{
				throw new ArgumentNullException( nameof( array ) );
			}

			(int offset, int length) = range.GetOffsetAndLength( array.Length );

			// For value types default(T) is non-null, so the element type is exactly T. Otherwise
			// the array's runtime type must equal T[].
			if( default( T ) != null || typeof( T[] ) == array.GetType() )
			{
				// We know the return type is precisely T[] because either
				// a) we don't have to worry about the array element type being null
				// b) or the array was typed as T[] (and not as derived[])
				// In these cases, we can take the fast path of allocating via "new T[length]"

				if( length == 0 )
				{
					// Returns a shared empty instance instead of allocating a new array.
					return Array.Empty<T>();
				}

				T[] dest = new T[length];
				Array.Copy( array, offset, dest, 0, length );
				return dest;
			}
			else
			{
				// We don't know that assigning of the incoming array element
				// type is compatible with the outgoing array element type. This can
				// happen due to array co-variance, e.g. passing an A[] as a B[] where
				// B derives from A. It can also happen with string->object conversions.
				// Therefore, we must perform a check of the resulting array.

				Array dest = Array.CreateInstance( array.GetType().GetElementType(), length );
				// Creates an array of the same runtime element type, so the returned array keeps
				// the source's covariant type.
				Array.Copy( array, offset, dest, 0, length );
				return (T[])dest;
			}
		}
	}
}
