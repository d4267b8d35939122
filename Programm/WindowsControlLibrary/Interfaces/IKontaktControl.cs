/*
 * Contact list control bound to a participant and project. It returns the selected contact ID and
 * raises an event when the list selection changes.
 */
using System;

namespace WindowsControlLibrary.Interfaces
{
	public interface IKontaktControl
	{		
		TeilnehmerTyp TeilnehmerTyp { get; set; }
		Daten.Wawi._Enumerationen.Kontaktart KontaktArt { get; set; }
		bool MarketingLizenzAbfragen { get; set; }
		int ProjektID { get; set; }
		int TeilnehmerID { get; set; }
		
		int LadeKontaktID();
		event EventHandler LvKontakteSelectedIndexChanged;
	}
}
