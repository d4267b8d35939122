/*
 * Minimal picker contract: a settable record ID and a read-only label.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IBasePicker
	{
		int DatensatzID { get; set; }
		string Bezeichnung { get;}
	}
}
