/*
 * Exposes the picked business partner and contact person read-only, with names and e-mail. Both
 * IDs are nullable, so either can be absent, while the address ID is a plain int.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IGeschäftspartnerPicker
	{
		int GeschäftspartnerAnschriftID { get; }
		System.Nullable<int> GeschäftspartnerID { get; }
		string GeschäftspartnerVollerName { get; }
		string GeschäftspartnerEmail { get; }

		System.Nullable<int> AnsprechpartnerID { get; }
		string AnsprechpartnerVollerName { get; }
		string AnsprechpartnerEmail { get; }
	}
}
