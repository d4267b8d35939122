using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
	/// <summary>
	/// Kleine Symbole der Dateien in der Dokumentenliste, je Dateiendung einmal in <see cref="SmallImageList"/> abgelegt.
	/// Für eine vorhandene Datei wird das ihr zugeordnete Symbol genommen, für ein Muster "*.ext" (Datei nicht
	/// vorhanden) oder wo das System keines liefert ein leeres Symbol.
	/// </summary>
	public class FileIcons
	{
		private readonly Dictionary<string, int> indexJeEndung = new Dictionary<string, int>();

		public ImageList SmallImageList { get; } = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };

		public int GetIconIndex(string Datei)
		{
			string endung = Path.GetExtension(Datei).ToLowerInvariant();
			if (indexJeEndung.TryGetValue(endung, out int index))
				return index;

			Image bild = null;
			if (!Datei.Contains("*") && File.Exists(Datei))
			{
				try
				{
					using (Icon symbol = Icon.ExtractAssociatedIcon(Datei))
						bild = symbol?.ToBitmap();
				}
				catch (System.Exception)
				{
					// kein zugeordnetes Symbol: leeres Symbol
				}
			}
			SmallImageList.Images.Add(bild ?? new Bitmap(16, 16));
			index = SmallImageList.Images.Count - 1;
			indexJeEndung[endung] = index;
			return index;
		}
	}
}
