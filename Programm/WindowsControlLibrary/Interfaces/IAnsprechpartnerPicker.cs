/*
 * Picker holding a contact person by ID and object, plus the company object.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IAnsprechpartnerPicker
	{
		int AnspID { get; set; }
		object AnsprechpartnerObjekt { get; set; }
		object FirmaObjekt { get; set; }		
	}
}
