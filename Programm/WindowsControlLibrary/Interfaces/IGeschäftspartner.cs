using System.Collections.Generic;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Belege;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Dieses Interface wird von allen Geschäftsparnern (Kunden, Lieferanten, GD-Mitarbeiter)
	/// implementiert. Es gibt Funtkionen und Eigenschaften vor, die es erlauben alle 
	/// Geschäftspartner gleich zu behandeln.
	/// </summary>
	public interface IGeschäftspartner
	{
		/// <summary>
		/// One exemption flag per entry; read by index, so order matters.
		/// </summary>
		List<bool> QStBefreiungsliste { get; }
		Steuerregelung Steuerregelung { get; }
		SteuerzahlerTyp SteuerzahlerTyp { get; }

		/// <summary>
		/// Address object and its ID are both exposed, and they should match.
		/// </summary>
		Anschrift Anschrift { get; }
		int AnschriftID { get;}
	}
}
