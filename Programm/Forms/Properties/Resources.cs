/*
 * Gives typed, lazily loaded access to the program icon and the images stored in the assembly's
 * embedded resources. Every property goes through one shared ResourceManager, created on first
 * use, and passes the Culture override on. Setting Culture therefore changes which localized entry
 * each later lookup returns, and null means the current UI culture.
 */
namespace Forms.Properties
{
	/// <summary>
	/// Stark typisierter Zugriff auf die Bilder und Symbole der Oberfläche (Resources.resx; die Bilder sind leere Platzhalter).
	/// </summary>
	internal class Resources
	{
		/// <summary>
		/// Created on the first access through ResourceManager and reused for every later lookup.
		/// </summary>
		private static System.Resources.ResourceManager resourceMan;
		/// <summary>
		/// Stays null until assigned through Culture. Every getter passes it to GetObject.
		/// </summary>
		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Builds the manager for the base name Forms.Properties.Resources in this assembly on the
		/// first call. Later calls return the same instance.
		/// </summary>
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Forms.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>Das Programmsymbol.</summary>
		internal static System.Drawing.Icon ZephirIcon
		{
			// GetObject returns null when the resources hold no entry with this name, and the cast
			// then yields null. An entry of another type makes the cast throw
			// InvalidCastException.
			get { return (System.Drawing.Icon)ResourceManager.GetObject("ZephirIcon", resourceCulture); }
		}

		/// <summary>
		/// Each image property repeats the same lookup under its own string key. Renaming the
		/// property alone keeps the lookup working, but changing the key without the matching resx
		/// entry makes the property return null.
		/// </summary>
		internal static System.Drawing.Bitmap Diskette_grau
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Diskette_grau", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Fernglas
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Fernglas", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Haken
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Haken", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Historie
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Historie", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Lupe
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Lupe", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Löschen2
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Löschen2", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Search2
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Search2", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Search3
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Search3", resourceCulture); }
		}

		/// <summary>
		/// Keys are compared case-sensitively by default, so the lowercase key must match the resx
		/// entry exactly.
		/// </summary>
		internal static System.Drawing.Bitmap abbrechen
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("abbrechen", resourceCulture); }
		}

		internal static System.Drawing.Bitmap bearbeiten1
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("bearbeiten1", resourceCulture); }
		}

		internal static System.Drawing.Bitmap currency1
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("currency1", resourceCulture); }
		}

		internal static System.Drawing.Bitmap drucker
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("drucker", resourceCulture); }
		}

		internal static System.Drawing.Bitmap exit
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("exit", resourceCulture); }
		}

		internal static System.Drawing.Bitmap export
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("export", resourceCulture); }
		}

		internal static System.Drawing.Bitmap gruenerpfeil
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("gruenerpfeil", resourceCulture); }
		}

		internal static System.Drawing.Bitmap help
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("help", resourceCulture); }
		}

		internal static System.Drawing.Bitmap import
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("import", resourceCulture); }
		}

		internal static System.Drawing.Bitmap kopieren2
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("kopieren2", resourceCulture); }
		}

		internal static System.Drawing.Bitmap neu2
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("neu2", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ok
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ok", resourceCulture); }
		}

		internal static System.Drawing.Bitmap pdf_30x29
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pdf_30x29", resourceCulture); }
		}

		internal static System.Drawing.Bitmap reload
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("reload", resourceCulture); }
		}

		internal static System.Drawing.Bitmap telefone
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("telefone", resourceCulture); }
		}
	}
}
