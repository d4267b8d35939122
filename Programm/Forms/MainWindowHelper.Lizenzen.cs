using System.Linq;
using System.Windows.Forms;
using CallaTia.Basis;

namespace Forms
{
	public static partial class MainWindowHelper
	{
		/// <summary>
		/// Nimmt ein geschlossenes Fenster aus der Fensterliste des Hauptfensters (alle Einträge, deren Tag das
		/// Fenster ist). LizenzTypen sind die Lizenzen, unter denen das Fenster geöffnet war.
		/// </summary>
		public static void RemoveAllInstances(Form Form, LizenzTyp[] LizenzTypen)
		{
			foreach (Control eintrag in mainFensterlistePanel.Controls.Cast<Control>().Where(c => c.Tag == Form).ToList())
			{
				mainFensterlistePanel.Controls.Remove(eintrag);
				eintrag.Dispose();
			}
		}
	}
}
