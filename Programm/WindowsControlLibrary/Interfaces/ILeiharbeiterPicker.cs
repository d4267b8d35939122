/*
 * Picker for a temporary worker exposing read-only address, image bytes, area ID and contact data,
 * with two settable IDs, DatensatzID and LeihArbID. Tel, Fax and Handy each have a separate Vorw
 * property.
 */
using WindowsControlLibrary.AnschriftControls;

namespace WindowsControlLibrary.Interfaces
{
	public interface ILeiharbeiterPicker
	{
		Anschrift Anschrift { get; }
		byte[] Image { get; }
		int BereichID { get; }
		int DatensatzID { get; set; }
		int LeihArbID { get; set; }
		string Abteilung { get; }
		string Email { get; }
		string Fax { get; }
		string FaxVorw { get; }
		string Funktion { get; }
		string Handy { get; }
		string HandyVorw { get; }
		string Nachname { get; }
		string Tel { get; }
		string VollerName { get; }
		string Vorname { get; }
		string Vorw { get; }
	}
}
