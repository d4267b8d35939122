/*
 * Area picker with a settable area ID and a protection flag.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IBereichPicker
	{
		bool Protected { get; set; }
		int BereichsID { get; set; }
	}
}
