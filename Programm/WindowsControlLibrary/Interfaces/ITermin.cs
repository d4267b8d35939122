/*
 * Appointment with start and end times, an optional reminder time, reminder and date-only flags,
 * participant and user IDs, and subject and remarks.
 */
using System;

namespace WindowsControlLibrary.Interfaces
{
	public interface ITermin
	{
		DateTime TerminBeginn { get; set; }
		DateTime TerminEnde { get; set; }
		DateTime? TerminErinnerung { get; set; }
		bool Erinnerung { get; set; }
		bool OhneUhrzeit { get; set; }
		
		int ID { get; }
		int TeilnehmerID { get; set; }
		int UserID { get; set; }
		
		string Bemerkungen { get; set; }
		string Betreff { get; set; }
	}
}
