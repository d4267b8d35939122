/*
 * Carries one recipient for a document: document and recipient kind, IDs for address, contact
 * person, document, contact and post book, the names, and the e-mail address. It also has an
 * attachment-saving flag and a ToString member.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IKontaktObjekt
	{
		DokumentTyp DokumentTyp { get; set; }
		EmpfängerTyp EmpfängerTyp { get; set; }

		bool AnhangSpeichern { get; set; }
		int AnschriftID { get; set; }
		int AnsprechpartnerID { get; set; }
		int BelegID { get; set; }
		int EmpfängerPrimaryKey { get; set; }
		int KontaktID { get; set; }
		int PostbuchID { get; set; }
		string AnsprechpartnerVollName { get; set; }
		string EMail { get; set; }
		string VollName { get; set; }

		string ToString();
	}
}
