/*
 * Describes a contact entry with date, participant type and IDs, text fields, an attachment flag
 * and save. AnspID is write-only, so the contact person ID can be set but not read back through
 * this interface.
 */
using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
	public interface IKontakt
	{
		ZephirDate Date { get; set; }
		TeilnehmerTyp TeilnehmerTyp { get; set; }

		int AnspID { set; }
		int ID { get; }
		int PosteintragID { get; set; }
		int TeilnehmerID { get; set; }

		string AnsprechpartnerName { get; set; }
		string Beleg { get; set; }
		string Bemerkungen { get; set; }
		string Betreff { get; set; }
		bool AnhangVonEmailForm { get; set; }
		string Firma { get; set; }
		string Kontaktart { get; set; }
		string Uhrzeit { get; set; }


		void SpeichereDatensatz();
	}
}
