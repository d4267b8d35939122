using System;

namespace UpdateLibrary
{
	/// <summary>
	/// Eine Tabelle der Referenzstruktur (N) und ihr Gegenstück in der Datenbank (A) mit den Paaren
	/// ihrer Felder, Schlüssel und Bedingungen; PStat sagt, welche Teile gleich sind.
	/// </summary>
	public struct Tabellen_Paar
	{
		public TableDef N, A;
		public StatusTag Tag;
		public PaarStatus PStat;
		public Feld_Paar[] FP;
		public Schlüssel_Paar[] KP;
		public Bedingung_Paar[] CP;
	}
}
