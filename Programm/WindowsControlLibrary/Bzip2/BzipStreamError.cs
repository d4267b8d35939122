using System;

namespace WindowsControlLibrary.Bzip2
{
	/// <summary>
	/// Fehlercodes von BzipStream.GetLastError (die Werte von libbz2) und ihr Text.
	/// </summary>
	public static class BzipStreamError
	{
		public const int Ok = 0;
		public const int DataError = -4;
		public const int ConfigError = -9;

		public static string GetErrorText(int Fehler)
		{
			switch (Fehler)
			{
				case Ok: return "OK";
				case DataError: return "Daten fehlerhaft";
				case ConfigError: return "Komprimierung fehlgeschlagen";
				default: return "Fehler " + Fehler;
			}
		}
	}
}
