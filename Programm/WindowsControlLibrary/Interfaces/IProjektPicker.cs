/*
 * Project picker exposing the chosen project and a protection flag.
 */
namespace WindowsControlLibrary.Interfaces
{
	public interface IProjektPicker
	{
		IProjekt Projekt { get; }		
		bool Protected { get; set; }
	}
}
