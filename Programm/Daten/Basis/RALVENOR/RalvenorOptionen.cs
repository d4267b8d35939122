using System;

namespace Daten.Basis.RALVENOR
{
	/// <summary>
	/// Bits im Feld eOptionen von personal und leiharbeiter (PersonalBase packt Bit 1 als "per App melden").
	/// </summary>
	[Flags]
	public enum RalvenorOptionen
	{
		/// <summary>Der Mitarbeiter darf sich per ZEPHIR App beim Zeitserver melden.</summary>
		ZEPHIR_Meldung_anzeigen = 1,
	}
}
