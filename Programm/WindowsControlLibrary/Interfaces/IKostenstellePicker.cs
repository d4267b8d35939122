/*
 * Cost-centre picker whose selection is read and set by ID.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IKostenstellePicker
	{
		int KostenstelleID { get; set; }
	}
}
