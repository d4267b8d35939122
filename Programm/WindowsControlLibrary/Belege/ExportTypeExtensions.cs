/*
 * Maps each ExportType value to a translated display label through a switch, where each case
 * returns a fixed text passed through Translate.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
namespace WindowsControlLibrary.Belege
{
	public static class ExportTypeExtensions
	{
		/// <summary>
		/// An ExportType member with no case here reaches the default branch and throws instead of
		/// returning a label, so a new member needs a matching case.
		/// </summary>
		public static string GetBezeichnung(this ExportType Type)
		{
			switch (Type)
			{
				case ExportType.Artikel:
					return "Artikel".Translate();
				case ExportType.ArtikelTextzeilen:
					return "Artikel und Textzeilen".Translate();
				case ExportType.Textzeilen:
					return "Textzeilen".Translate();
				case ExportType.MarkierteArtikel:
					return "Markierte Artikel".Translate();
				case ExportType.MarkierteArtikelUndTextzeilen:
					return "Markierte Artikel und Textzeilen".Translate();
				case ExportType.OhnePositionen:
					return "Ohne Positionen".Translate();
				default:
					// Only values outside the declared members get here, for example an integer
					// cast to ExportType.
					throw new Exception();
			}
		}
	}
}
