/*
 * Describes an area with its address, branch flag and ID, all read-only.
 */
using WindowsControlLibrary.AnschriftControls;

namespace WindowsControlLibrary.Interfaces
{
	public interface IBereich
	{
		Anschrift Anschrift { get; }
		bool IstNiederlassung { get; }
		int BereichID { get; }
	}	
}
