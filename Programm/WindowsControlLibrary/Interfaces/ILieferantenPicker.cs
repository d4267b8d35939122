/*
 * Supplier picker with read-only address, image and contact numbers, settable supplier and
 * VersichererID, a changed-selection check, and loading of the contact person. LieferantNummer is
 * an int, not a string.
 */
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Interfaces.Personen;

namespace WindowsControlLibrary.Interfaces
{
	public interface ILieferantenPicker
	{
		Anschrift Anschrift { get; }
		byte[] Image { get; }

		int LieferantID { get; set; }
		int LieferantNummer { get; }
		int VersichererID { get; set; }

		string Email { get; }
		string Fax { get; }
		string FaxVorw { get; }
		string LieferantString { get; }
		string Tel { get; }
		string Vorw { get; }
	    
		bool auswahlGeändert();

	    IPerson LadeAnsprechpartner();
	}
}
