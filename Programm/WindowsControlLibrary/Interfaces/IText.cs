/*
 * Supplies a text rendition for Excel through the read-only TextToExcel.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IText
	{
		string TextToExcel { get; }
	}
}
