/*
 * Shows the standard color dialog over the main window. Its custom color slots are loaded from a
 * per-user registry value of semicolon-separated integers. The slots are written back only when
 * the user confirms. It returns the picked color, or null on cancel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Forms.Picker;

public static class ZephirColorDialog
{
	public static Color? Show(Color? Color)
	{
		using ColorDialog colorDialog = new ColorDialog();
		string[] source = WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.GetValueOrSet("CustomColors", User.Current.ID, GlobalGroup.Default, string.Empty).Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		colorDialog.CustomColors = source.Select(delegate(string s)
		{
			int result;
			// An entry that does not parse becomes 0 instead of being dropped, so the later
			// entries keep their slot positions.
			return (!int.TryParse(s, out result)) ? 0 : result;
		}).ToArray();
		colorDialog.FullOpen = true;
		if (Color.HasValue)
		{
			colorDialog.Color = Color.Value;
		}
		if (colorDialog.ShowDialog(MainWindowHelper.MainWindow) == DialogResult.OK)
		{
			WindowsControlLibrary.RegistryHelper.GlobalRegistryHelper.SetValue("CustomColors", User.Current.ID, GlobalGroup.Default, string.Join(";", colorDialog.CustomColors));
			return colorDialog.Color;
		}
		return null;
	}
}
