using System;
using System.Windows.Forms;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Ein Fenster, in dem ein Benutzer ausgewählt wird (die schlichte Benutzerauswahl oder die
	/// Benutzerverwaltung im Suchmodus); nach OK steht die Wahl in AusgewählterUser.
	/// </summary>
	public interface IBenutzerauswahl : IDisposable
	{
		User AusgewählterUser { get; }

		DialogResult ShowDialog(IWin32Window owner);
	}
}
