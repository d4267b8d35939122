using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	/// <summary>
	/// Hängt sich an das Kopfzeilenfenster einer Liste und zeigt über dem Spaltenkopf unter der Maus dessen
	/// vollen Text als Tooltip (bei schmalen Spalten ist er abgeschnitten). ReleaseHandle löst es wieder.
	/// </summary>
	public class SpaltenkopfFenster : NativeWindow
	{
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_MOUSELEAVE = 0x02A3;

		private readonly ListView liste;
		private readonly ToolTip toolTip;
		private int letzteSpalte = -1;

		public SpaltenkopfFenster(System.IntPtr Kopfzeile, ListView Liste, ToolTip ToolTip)
		{
			liste = Liste;
			toolTip = ToolTip;
			AssignHandle(Kopfzeile);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_MOUSEMOVE)
				SpalteZeigen((short)((long)m.LParam & 0xFFFF));
			else if (m.Msg == WM_MOUSELEAVE)
			{
				letzteSpalte = -1;
				toolTip.Hide(liste);
			}
			base.WndProc(ref m);
		}

		/// <summary>Die Spalte an der x-Position der Kopfzeile, in Anzeigereihenfolge.</summary>
		private void SpalteZeigen(int X)
		{
			int spalte = -1;
			foreach (ColumnHeader ch in liste.Columns)
			{
				// DisplayIndex: die Reihenfolge, in der der Benutzer die Spalten angeordnet hat.
				int links = 0;
				foreach (ColumnHeader vor in liste.Columns)
					if (vor.DisplayIndex < ch.DisplayIndex)
						links += vor.Width;
				if (X >= links && X < links + ch.Width)
				{
					spalte = ch.Index;
					break;
				}
			}
			if (spalte == letzteSpalte)
				return;
			letzteSpalte = spalte;
			if (spalte < 0)
				toolTip.Hide(liste);
			else
				toolTip.Show(liste.Columns[spalte].Text, liste, X, 0, 3000);
		}
	}
}
