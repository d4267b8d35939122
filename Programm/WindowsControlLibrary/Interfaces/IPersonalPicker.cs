/*
 * Personnel picker exposing read-only address, image bytes, area ID and contact data, with two
 * settable IDs, DatensatzID and PersID. Tel, Fax and Handy each have a separate Vorw property.
 */
using WindowsControlLibrary.AnschriftControls;

namespace WindowsControlLibrary.Interfaces
{
	public interface IPersonalPicker
	{
		Anschrift Anschrift { get; }

		byte[] Image { get; }
		int BereichID { get; }
		int DatensatzID { get; set; }		
		int PersID { get; set; }	

		string Fax { get; }
		string FaxVorw { get; }
		string Funktion { get; }
		string Handy { get; }
		string HandyVorw { get; }
		string Nachname { get; }
		string Tel { get; }
		string Vorname { get; }
		string Abteilung { get; }
		string Email { get; }
		string VollerName { get; }
		string Vorw { get; }
	}
}
