/*
 * Exposes one read-only default menu name.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IMenuSynapse
	{
		string DefaultMenuName { get; }
	}
}
