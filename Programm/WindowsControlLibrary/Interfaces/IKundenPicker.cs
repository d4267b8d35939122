/*
 * Customer picker exposing name and number read-only, a settable ID, and loading of the contact
 * person.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IKundenPicker
	{
		string Firmbez { get; }
		string KundenNummer { get; }
		int KundenID { get; set; }
		
		WindowsControlLibrary.Interfaces.Personen.IPerson LadeAnsprechpartner();
	}
}
