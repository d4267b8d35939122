/*
 * Describes a letter record with address type, rights, read-only creation and change dates,
 * recipient and contact IDs, subject, number and reference texts, plus delete and save.
 */
using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
	public interface IBriefdokument
	{
		PostAdresstyp Adresstyp { get; set; }
		BriefRechte Recht { get; set; }
		ZephirDate Erstellt { get; }
		ZephirDate Geändert { get; }

		int EmpfängerID { get; set; }
		int ID { get; }
		int KontaktID { get; set; }

		string Betreff { get; set; }
		string Briefnummer { get; set; }
		string IhrZeichen { get; set; }
		string UnserZeichen { get; set; }

		void Löschen();
		void SpeichereDatensatz();
	}
}
