using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace SyneLin
{
	/// <summary>
	/// Zugriff auf den Update-Server: Ordner auflisten (Verzeichnisliste mit Zeitstempel, wie sie
	/// stubs/UpdateServer liefert), Dateien laden. Die Adressen der Pakete im Code werden auf den
	/// Server aus der Einstellung HKCU\SOFTWARE\Valnefen\DB_Update "UpdateServer" umgelenkt;
	/// die Pfade von mysql/mysqldump stehen im selben Schlüssel.
	/// </summary>
	public static class UpdHelper
	{
		const string EinstellungenSchlüssel = @"SOFTWARE\Valnefen\DB_Update";

		static readonly string[] PlatzhalterServer = { "https://updates.example/", "https://upd.example/" };

		public static readonly Encoding win1252Encoding = Encoding.GetEncoding(1252);

		/// <summary>
		/// Eintrag einer Verzeichnisliste: Link, dann Datum "yyyy-MM-dd HH:mm".
		/// </summary>
		static readonly Regex Listeneintrag = new Regex(@"<a href=""(?<href>[^""?]+)"">[^<]*</a>\s*(?<zeit>\d{4}-\d{2}-\d{2} \d{2}:\d{2})", RegexOptions.IgnoreCase);
		static readonly Regex Link = new Regex(@"href=""(?<href>[^""]+)""", RegexOptions.IgnoreCase);

		static string Einstellung(string Name, string Vorgabe)
		{
			using (var K = Registry.CurrentUser.CreateSubKey(EinstellungenSchlüssel))
				return K.GetValue(Name, Vorgabe).ToString();
		}

		/// <summary>
		/// Adresse des Update-Servers (Einstellung "UpdateServer").
		/// </summary>
		public static string Server => Einstellung("UpdateServer", "http://127.0.0.1:8765/").TrimEnd('/') + "/";

		/// <summary>
		/// Ob diese Station Pakete des Test-Kanals abrufen darf (Einstellung "TestKanalZugriff" = 1).
		/// </summary>
		public static bool TestKanalZugriff => Einstellung("TestKanalZugriff", "0") == "1";

		/// <summary>
		/// Pfad eines Datenbank-Werkzeugs (mysql.exe, mysqldump.exe): die Einstellung gleichen Namens
		/// (z.B. /usr/bin/mysql), sonst die Datei im Ordner BinaryOrdner.
		/// </summary>
		public static string LadeProgrammPfad(string BinaryOrdner, string Programm)
			=> Einstellung(Programm, Path.Combine(BinaryOrdner, Programm));

		/// <summary>
		/// Lenkt die Platzhalter-Adressen des Codes auf den eingestellten Server um.
		/// </summary>
		public static string LadeUrl(string Url)
		{
			foreach (var p in PlatzhalterServer)
				if (Url.StartsWith(p, StringComparison.OrdinalIgnoreCase))
					return Server + Url.Substring(p.Length);
			return Url;
		}

		public static HttpWebResponse LadeWebAnwort(string Url)
		{
			var anfrage = (HttpWebRequest)WebRequest.Create(LadeUrl(Url));
			return (HttpWebResponse)anfrage.GetResponse();
		}

		static string LadeText(string Url)
		{
			using (var antwort = LadeWebAnwort(Url))
			using (var sr = new StreamReader(antwort.GetResponseStream(), Encoding.UTF8))
				return sr.ReadToEnd();
		}

		public static void DownloadDatei(string Url, string ZielDatei)
		{
			using (var antwort = LadeWebAnwort(Url))
			using (var quelle = antwort.GetResponseStream())
			using (var ziel = File.Create(ZielDatei))
				quelle.CopyTo(ziel);
		}

		/// <summary>
		/// Die Elemente eines Server-Ordners, deren Name auf Muster passt.
		/// </summary>
		public static List<UpdElement> SucheOrdner(string Url, string Muster, bool IstAdminConsole)
		{
			var ergebnis = new List<UpdElement>();
			var regex = new Regex(Muster);
			foreach (Match m in Listeneintrag.Matches(LadeText(Url.TrimEnd('/') + "/")))
			{
				var name = WebUtility.UrlDecode(m.Groups["href"].Value).TrimEnd('/');
				if (!regex.IsMatch(name))
					continue;
				var zeit = DateTime.ParseExact(m.Groups["zeit"].Value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
				ergebnis.Add(new UpdElement(Url.TrimEnd('/'), name, zeit, Muster));
			}
			return ergebnis;
		}

		/// <summary>
		/// Wie SucheOrdner für eine fremde Seite: Links, deren Name auf Muster passt, werden
		/// Elemente; Links, die auf eines der UrlErgänzen-Muster passen (geprüft am Link, wie er in
		/// der Liste steht: href="name/", mit Anführungszeichen), werden eine Ebene tief mit durchsucht.
		/// </summary>
		public static List<UpdElement> SucheExternenOrdner(string Url, string Muster, bool IstAdminConsole, List<Regex> UrlErgänzen)
		{
			var ergebnis = new List<UpdElement>();
			var seiten = new List<string> { Url.TrimEnd('/') };
			var regex = new Regex(Muster);
			for (int i = 0; i < seiten.Count; i++)
			{
				foreach (Match m in Link.Matches(LadeText(seiten[i] + "/")))
				{
					var name = WebUtility.UrlDecode(m.Groups["href"].Value).TrimEnd('/');
					if (regex.IsMatch(name))
						ergebnis.Add(new UpdElement(seiten[i], name, DateTime.Now, Muster));
					else if (i == 0 && UrlErgänzen != null && UrlErgänzen.Any(r => r.IsMatch(m.Value)))
						seiten.Add(seiten[0] + "/" + name);
				}
			}
			return ergebnis;
		}

		/// <summary>
		/// Ein Name, dessen UTF-8-Bytes als Windows-1252 gelesen wurden ("Ã¤"), wird zurück
		/// gewandelt ("ä"); ein richtiger Name bleibt, wie er ist.
		/// </summary>
		public static string KorrigiereUtf8IndexZeile(string Zeile)
		{
			if (string.IsNullOrEmpty(Zeile) || !Zeile.Any(c => c == 'Ã' || c == 'Â'))
				return Zeile;
			var utf8 = new UTF8Encoding(false, true);
			try
			{
				return utf8.GetString(win1252Encoding.GetBytes(Zeile));
			}
			catch (DecoderFallbackException)
			{
				return Zeile;
			}
		}
	}
}
