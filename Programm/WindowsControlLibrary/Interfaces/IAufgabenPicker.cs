/*
 * Task picker with a nullable ID, so no task can be selected, and a protection flag.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IAufgabenPicker
	{
		IAufgabe Aufgabe { get; }		

		bool Protected { get; set; }
		int? AufgabenID { set; get; }
	}
}
