using System;

namespace WindowsControlLibrary.Mandanten
{
	/// <summary>
	/// Meldet, welche Stufe (ParserEventArgs) der Generator gerade ausführt.
	/// </summary>
	public delegate void ParserEventHandler(object sender, ParserEventArgs e);
}
