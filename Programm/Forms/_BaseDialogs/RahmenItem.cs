/*
 * Holds one entry with a nullable ID, a type, a name, and a width and height in pixels. ToString
 * returns the name, which is what list and combo boxes display for it.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace Forms._BaseDialogs;

public class RahmenItem
{
	public int? RahmenID { get; set; }

	public RahmenTyp Typ { get; set; }

	public string RahmenName { get; set; }

	public int BreitePx { get; set; }

	public int HoehePx { get; set; }

	public override string ToString()
	{
		return RahmenName;
	}
}
