using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace WindowsControlLibrary.BaseControls
{
	/// <summary>Auswahl einer der auf dem Rechner installierten Schriftarten.</summary>
	public class FontsComboBox : ComboBox
	{
		public FontsComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Items.AddRange(ListFonts.ToArray<object>());
		}

		/// <summary>Die Namen der installierten Schriftarten.</summary>
		public List<string> ListFonts
		{
			get
			{
				using (var schriften = new InstalledFontCollection())
					return schriften.Families.Select(f => f.Name).ToList();
			}
		}
	}
}
