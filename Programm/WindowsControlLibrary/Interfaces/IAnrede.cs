/*
 * Describes a salutation record with state flags, gender as both number and text, salutation
 * texts, and load, delete, edit-mode and discard operations. It inherits Data from
 * ICustomizedRecord.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IAnrede : ICustomizedRecord
	{
		bool Deleted { get; }
		bool IsNew { get; }
		bool Modified { get; }

		int ID { get; }

		int IntGeschlecht { get; set; }
		string AllgemeineAnrede { get; set; }
		string Briefanrede { get; set; }
		string StringGeschlecht { get; }
		string Textanrede { get; set; }
		
		bool QueryEditmode();
		string[] GeschlechterListing();
		void Laden();
		void Delete();
		void LeaveEditmode();
		void Discard();
	}
}
