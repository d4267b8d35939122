/*
 * Two sort directions, with ascending stored as 0 and descending as 1.
 */
namespace DatabaseLibrary.Dal
{
	public enum SortOrder
	{
		Ascending = 0,
		Descending = 1
	}
}
