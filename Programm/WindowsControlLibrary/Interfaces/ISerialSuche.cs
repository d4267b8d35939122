/*
 * Serial-number search offering a stock search by article and identifiers, setup for single or
 * multiple selection, and the chosen objects.
 */
using System.Collections.Generic;

namespace WindowsControlLibrary.Interfaces
{
	public interface ISerialSuche
	{
		void LagerSuche(object Artikel, string Seriennummer, string Charge, string Zeichnungsnummer);

		void InitFormFürSV(string Snr, bool MultiSelect);

		List<object> AusgewählteObjekte { get; }
	}
}
