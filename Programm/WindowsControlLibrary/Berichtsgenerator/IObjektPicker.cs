/*
 * Describes a picker holding the chosen object's field type and ID.
 */
namespace WindowsControlLibrary.Berichtsgenerator
{
	public interface IObjektPicker
	{
		FeldTyp ObjektTyp { get; set; }

		int ObjektID { get; set; }
	}
}
