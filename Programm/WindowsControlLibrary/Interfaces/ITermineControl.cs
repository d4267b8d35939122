/*
 * Appointment control bound to a list of task IDs and a participant type and ID.
 */
using System.Collections.Generic;
namespace WindowsControlLibrary.Interfaces
{
	public interface ITermineControl
	{
		List<int> AufgabenIDs { get; set; }
		TeilnehmerTyp TeilnehmerTyp { get; set; }		
		int TeilnehmerID { get; set; }
	}
}
