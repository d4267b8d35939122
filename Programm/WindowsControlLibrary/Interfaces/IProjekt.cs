/*
 * Project record based on IDatensatz, exposing its name and number read-only.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace WindowsControlLibrary.Interfaces
{
	public interface IProjekt : IDatensatz
	{
		string Bezeichnung { get;}
		string Nummer { get; }
	}
}
