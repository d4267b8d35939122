/*
 * Task form exposing its project and task, plus a search without focus.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IAufgabenFormular
	{
		IProjekt Projekt { get; }
		IAufgabe Aufgabe { get; }

		void SuchOhneFokus();
	}
}
