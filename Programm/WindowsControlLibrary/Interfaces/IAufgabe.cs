/*
 * Describes a lockable task record that exposes its name and number read-only.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Interfaces
{
	public interface IAufgabe :ILockableDatensatz
	{
		string Bezeichnung { get;}
		string Nummer { get; }
	}
}
