using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace WindowsControlLibrary.Bzip2
{
	/// <summary>
	/// bzip2 im Speicher (über SharpZipLib statt libbz2.dll). Fehler werden nicht geworfen, sondern
	/// über GetLastError gemeldet: 0 = in Ordnung, sonst ein Code aus BzipStreamError.
	/// </summary>
	public static class BzipStream
	{
		[ThreadStatic]
		static int lastError;

		public static int GetLastError() => lastError;

		public static byte[] Compress(byte[] Daten, int Blockgröße)
		{
			lastError = BzipStreamError.Ok;
			try
			{
				using (var ziel = new MemoryStream())
				{
					using (var bz = new BZip2OutputStream(ziel, Math.Max(1, Math.Min(9, Blockgröße))))
					{
						bz.IsStreamOwner = false;
						bz.Write(Daten, 0, Daten.Length);
					}
					return ziel.ToArray();
				}
			}
			catch (Exception)
			{
				lastError = BzipStreamError.ConfigError;
				return null;
			}
		}

		public static byte[] Decompress(byte[] Daten)
		{
			lastError = BzipStreamError.Ok;
			try
			{
				using (var quelle = new BZip2InputStream(new MemoryStream(Daten)))
				using (var ziel = new MemoryStream())
				{
					quelle.CopyTo(ziel);
					return ziel.ToArray();
				}
			}
			catch (Exception)
			{
				lastError = BzipStreamError.DataError;
				return null;
			}
		}
	}
}
