/*
 * Discount control bound to a project through a settable ProjektID.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IProjektRabatteControl
	{
		int ProjektID { get; set; }
	}
}
