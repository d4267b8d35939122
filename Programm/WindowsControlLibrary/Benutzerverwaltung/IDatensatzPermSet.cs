/*
 * Lets a record expose its DatensatzPermSet through one read-only property.
 */
namespace WindowsControlLibrary.Benutzerverwaltung
{
	public interface IDatensatzPermSet
	{
		DatensatzPermSet PermSet { get; }		
	}
}
