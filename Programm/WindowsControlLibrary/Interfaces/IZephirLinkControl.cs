using System.Windows.Forms;

namespace WindowsControlLibrary.Interfaces
{
	/// <summary>
	/// Beschriftung, die den Inhalt eines Textfelds als Verweis öffnet (E-Mail-Adresse oder Webseite);
	/// ersetzt zur Laufzeit das Label vor dem Feld.
	/// </summary>
	public interface IZephirLinkControl
	{
		/// <summary>Das Feld mit der Adresse.</summary>
		TextBox TextBox { get; set; }

		/// <summary>Der angezeigte Text der Beschriftung.</summary>
		string LabelText { get; set; }
	}
}
