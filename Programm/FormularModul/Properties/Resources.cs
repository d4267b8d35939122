/*
 * Gives typed access to the module's embedded bitmaps through one ResourceManager, created lazily.
 * Each property looks up its resource by name for the current Culture and casts the result to
 * Bitmap.
 */
namespace FormularModul.Properties
{
	/// <summary>
	/// Stark typisierter Zugriff auf die Bilder des Formularmoduls (Resources.resx; die Bilder sind leere Platzhalter).
	/// </summary>
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal Resources()
		{
		}

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// Created on first access from the resource base name and this assembly. Later
				// calls reuse it.
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("FormularModul.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// While this is null, ResourceManager.GetObject uses the thread's current UI culture.
		/// </summary>
		internal static System.Globalization.CultureInfo Culture { get; set; }

		internal static System.Drawing.Bitmap buNeu_Image_Dms
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("buNeu_Image_Dms", Culture); }
		}

		internal static System.Drawing.Bitmap Copy2Clipboard
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Copy2Clipboard", Culture); }
		}
	}
}
