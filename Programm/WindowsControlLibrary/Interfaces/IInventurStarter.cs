/*
 * Single entry point that starts the inventory form.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IInventurStarter
	{
		void InventurFormularStarten();
	}
}
