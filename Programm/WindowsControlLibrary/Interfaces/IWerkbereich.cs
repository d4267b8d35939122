/*
 * Describes a work area with creation and last-change dates, default flag, cost per square metre,
 * ID, RTF description, match code and number, plus delete, save and insert-save.
 */
using System;
using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
	public interface IWerkbereich
	{        
		DateTime AngelegtAm { get; }
		ZephirDate LetzteÄnderung { get; }
		
		bool Standardwerkbereich { get; set; }
		
		decimal FlächenKostenProQm { get; set; }
		
		int ID { get; }
		
		string BeschreibungRTF { get; set; }
		string MatchCode { get; set; }
		string Nummer { get; set; }

		void Delete();
		void Save();
		void SaveInsert();
	}
}
