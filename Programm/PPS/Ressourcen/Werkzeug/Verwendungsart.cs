using System;
using WindowsControlLibrary.Globalization;

namespace PPS.Ressourcen.Werkzeug;
#pragma warning disable

/// <summary>
/// 
/// Verwendungsart des Werkzeuges
/// 
/// </summary>
[Serializable]
public class Verwendungsart : WindowsControlLibrary.Base.EnumWrapper
{
	/// <summary>
	/// The constructor is private, so the static fields below are the only values; GetValues and
	/// GetByID find them by type.
	/// </summary>
	private Verwendungsart(int val, string Bezeichnung) : base(val, Bezeichnung, null)
	{
	}

	/// <summary>
	/// Gibt alle möglichen Werte zurück
	/// </summary>
	/// <returns></returns>
	public static Verwendungsart[] GetValues()
	{
		// The result lists the static instances Ohne, Fachzahl and Gestellzahl; GetByID maps the
		// stored IDs 0, 1 and 2 back to them.
		return (Verwendungsart[])GetValues(typeof(Verwendungsart));
	}

	/// <summary>
	/// Liefert den entsprechenden Wert der ID
	/// </summary>
	/// <param name="ID"></param>
	/// <returns></returns>
	public static new Verwendungsart GetByID(int ID)
	{
		return (Verwendungsart)GetByID(typeof(Verwendungsart), ID);
	}

	//Enums
	/// <summary>
	/// Ohne
	/// </summary>
	public static Verwendungsart Ohne = new Verwendungsart(0, Sprachtools.Translate("Ohne"));

	/// <summary>
	/// Fachzahl
	/// </summary>
	public static Verwendungsart Fachzahl = new Verwendungsart(1, Sprachtools.Translate("Fachzahl"));

	/// <summary>
	/// Gestellzahl
	/// </summary>
	public static Verwendungsart Gestellzahl = new Verwendungsart(2, Sprachtools.Translate("Gestellzahl"));
}
#pragma warning restore
