/*
 * Enum-like set of three letter access levels, each registered by its number in a shared hashtable
 * so GetByID can map a stored number back to its instance.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Interfaces;

public class BriefRechte : EnumWrapper
{
	/// <summary>
	/// Declared before the instances so it exists when their constructors register in it.
	/// </summary>
	private static System.Collections.Hashtable table = new System.Collections.Hashtable();

	public static BriefRechte PublicReadWrite = new BriefRechte(0, Sprachtools.Translate("öffentlich lesen+schreiben"));

	public static BriefRechte PublicRead = new BriefRechte(1, Sprachtools.Translate("öffentlich lesen"));

	public static BriefRechte Private = new BriefRechte(2, Sprachtools.Translate("privat"));

	private BriefRechte(int Val, string Name)
		: base(Val, Name, null)
	{
		table[Val] = this;
	}

	public static BriefRechte GetByID(int Val)
	{
		// Returns null for a number with no instance.
		return (BriefRechte)table[Val];
	}

	public static BriefRechte[] GetValues()
	{
		BriefRechte[] result = new BriefRechte[table.Count];
		table.Values.CopyTo(result, 0);
		return result;
	}
}
