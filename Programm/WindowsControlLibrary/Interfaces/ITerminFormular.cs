/*
 * Appointment form that deletes an appointment by ID or edits one.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface ITerminFormular
	{
		void ITerminLöschen(int ID);
		void TerminBearbeiten();
	}
}
