/*
 * User control that is told of record changes and returns a bool from SaveRecord.
 */
using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{
	public interface IUserControl
	{		
		void RecordChanged(object Record);
		
		bool SaveRecord();
	}
}
