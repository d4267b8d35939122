/*
 * Event argument classes that carry either an integer value or a text line to event handlers.
 */
using System;

namespace WindowsControlLibrary.Mandanten
{
	public class ParserEventArgs : EventArgs
	{
		public readonly int Wert;
		public ParserEventArgs(int wert)
		{
			Wert = wert;
		}
	}

	public class TabStructChangedEventArgs : EventArgs
	{
		public readonly string Zeile;
		public TabStructChangedEventArgs(string Zeile)
		{
			this.Zeile = Zeile;
		}
	}
}
