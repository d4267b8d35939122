// Ersatz-Server für die ecoDMS-REST-API (Stand-in, kein echtes Archiv): ein HttpListener auf 127.0.0.1,
// Port als Einstellung, HTTP-Basic-Anmeldung bei jedem Aufruf. Er hält Ordner, Dokumentarten, Stati,
// Dokumente mit ihren Versionen, Klassifizierungen und Verknüpfungen im Speicher und antwortet unter
// http://127.0.0.1:{port}/api/ genau mit den JSON-Feldern, die die DTOs des Clients (Daten.Basis.Dms.ecoDms.DTOs) kennen.
// Jede Klassifizierung führt alle Klassifizierungsfelder (leer, wenn nicht gesetzt) und den Änderungszeitpunkt
// ctimestamp; dazu die eigenen Felder (dyn_*) eines für das Programm eingerichteten Archivs (ZA-GültigAb, ...).
// Start: new EcoDmsErsatz(port, benutzer, passwort).Start() oder das Konsolenprogramm daneben (Programm.cs).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs.EcoDms
{
	public class EcoDmsErsatz : IDisposable
	{
		public class Dokument
		{
			public int DocId;
			public string Dateiname;
			public List<byte[]> Versionen = new List<byte[]>();
		}

		public class Klassifizierung
		{
			public int ClDocId, DocId;
			public JObject Attribute = new JObject();
			public bool ImPapierkorb;
			public HashSet<int> Verknüpft = new HashSet<int>();
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly string benutzer, passwort;
		private readonly object sperre = new object();
		private Thread thread;
		private int nächsteId = 1;

		public int Port { get; }
		public string BasisUri => $"http://127.0.0.1:{Port}/api/";
		public List<JObject> Ordner { get; } = new List<JObject>();
		public List<JObject> Typen { get; } = new List<JObject>();
		public List<JObject> Stati { get; } = new List<JObject>();
		public Dictionary<int, Dokument> Dokumente { get; } = new Dictionary<int, Dokument>();
		public Dictionary<int, Klassifizierung> Klassifizierungen { get; } = new Dictionary<int, Klassifizierung>();
		public int Uploads { get; private set; }
		public int Downloads { get; private set; }

		public EcoDmsErsatz(int port, string benutzer, string passwort)
		{
			Port = port;
			this.benutzer = benutzer;
			this.passwort = passwort;
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			Typen.Add(new JObject { ["id"] = 1, ["name"] = "Dokument", ["frist"] = Frist(0, "N") });
			Typen.Add(new JObject { ["id"] = 2, ["name"] = "Rechnung", ["frist"] = Frist(10, "P") });
			Stati.Add(new JObject { ["id"] = 1, ["name"] = "Zu bearbeiten" });
			Stati.Add(new JObject { ["id"] = 2, ["name"] = "Erledigt" });
		}

		// die Klassifizierungsfelder (classifyAttributes/detailInformation)
		private static readonly (string Id, string Name, string Typ)[] Felder =
		{
			("docart", "Dokumentart", "eco_ComboBox"), ("status", "Status", "eco_ComboBox"), ("bemerkung", "Bemerkung", "eco_TextField"),
			("cdate", "Datum", "eco_DateField"), ("defdate", "Wiedervorlage am", "eco_DateField"),
			("dyn_0", "ZA-GültigAb", "eco_DateField"), ("dyn_1", "ZA-GültigBis", "eco_DateField"), ("dyn_2", "ZA-Hauptbeleg", "eco_TextField"),
		};

		// nicht gesetzte Felder leer, der Änderungszeitpunkt neu
		private static void Geändert(Klassifizierung k)
		{
			foreach (var f in Felder)
				if (k.Attribute[f.Id] == null) k.Attribute[f.Id] = "";
			k.Attribute["ctimestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		private static JObject Frist(int jahre, string typ) => new JObject { ["jahre"] = jahre, ["monate"] = 0, ["tage"] = 0, ["type"] = typ };

		public EcoDmsErsatz Start()
		{
			listener.Start();
			thread = new Thread(Schleife) { IsBackground = true, Name = "EcoDmsErsatz" };
			thread.Start();
			return this;
		}

		public void Dispose()
		{
			try { listener.Stop(); listener.Close(); } catch { }
		}

		private void Schleife()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch { return; }
				ThreadPool.QueueUserWorkItem(_ => Bearbeiten(ctx));
			}
		}

		private bool Angemeldet(HttpListenerRequest r)
		{
			var kopf = r.Headers["Authorization"];
			if (kopf == null || !kopf.StartsWith("Basic ")) return false;
			string paar;
			try { paar = Encoding.UTF8.GetString(Convert.FromBase64String(kopf.Substring(6).Trim())); }
			catch { return false; }
			return paar == benutzer + ":" + passwort;
		}

		private void Bearbeiten(HttpListenerContext ctx)
		{
			var antwort = ctx.Response;
			try
			{
				if (!Angemeldet(ctx.Request))
				{
					antwort.StatusCode = 401;
					antwort.AddHeader("WWW-Authenticate", "Basic realm=\"ecoDMS\"");
					Senden(antwort, "text/plain", Encoding.UTF8.GetBytes("Unauthorized"));
					return;
				}
				string pfad = ctx.Request.Url.AbsolutePath;
				if (!pfad.StartsWith("/api/")) { Fehler(antwort, 404, "Not Found"); return; }
				string[] t = pfad.Substring(5).Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
				byte[] körper;
				using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); körper = ms.ToArray(); }
				lock (sperre)
				{
					if (ctx.Request.HttpMethod == "GET") Get(t, antwort);
					else if (ctx.Request.HttpMethod == "POST") Post(t, ctx.Request, körper, antwort);
					else Fehler(antwort, 405, "Method Not Allowed");
				}
			}
			catch (Exception ex)
			{
				try { Fehler(antwort, 500, ex.Message); } catch { }
			}
		}

		private void Get(string[] t, HttpListenerResponse a)
		{
			switch (t[0])
			{
				case "test": Text(a, "true"); return;
				// The licence text is fixed here, while a real ecoDMS server reports its own
				// licence.
				case "licenseInfo": Json(a, new JArray("Ersatz-Server", "Benutzer: 1")); return;
				// The version is fixed here, whereas a real server reports the version it runs.
				case "dmsServerVersion": Json(a, new JObject { ["version"] = "24", ["revision"] = "1", ["patchLevel"] = "0", ["fullVersion"] = "24.01.0" }); return;
				// maxCount is fixed at 10000 here, while a real server reports the limit its
				// licence allows.
				case "apiStatistics": Json(a, new JObject { ["downloadCount"] = Downloads, ["maxCount"] = 10000, ["uploadCount"] = Uploads }); return;
				// Only the one archive "1" exists here, while a real server lists every archive
				// set up on it.
				case "archives": Json(a, new JObject { ["1"] = "Archiv" }); return;
				case "userRoles": Json(a, new JArray("ecoSIMSUSER", "ecoSIMSADMIN")); return;
				// The role asked for is ignored, and the logged-in user is always the only member,
				// whereas a real server answers from its user administration for that role.
				case "usersForRole": Json(a, new JArray(benutzer)); return;
				case "folderRoles": Json(a, new JArray("ecoSIMSUSER")); return;
				case "types": Json(a, new JArray(Typen)); return;
				case "status": Json(a, new JArray(Stati)); return;
				case "folders": Json(a, new JArray(Ordner)); return;
				case "classifyAttributes":
					// The field list is fixed here, while a real server lists the classification
					// fields set up for its archive.
					Json(a, new JObject(Felder.Select(f => new JProperty(f.Id, Feld(f.Id, f.Name, f.Typ)))));
					return;
				case "documentInfo":
					{
						int docId = int.Parse(t[1]);
						Json(a, new JArray(Klassifizierungen.Values.Where(k => k.DocId == docId && !k.ImPapierkorb).Select(Info)));
						return;
					}
				case "document" when t.Length >= 3 && t[2] == "moveToTrash":
					{
						bool da = Klassifizierungen.TryGetValue(int.Parse(t[1]), out var k) && !k.ImPapierkorb;
						if (da) k.ImPapierkorb = true;
						Text(a, da ? "true" : "false");
						return;
					}
				case "document":
					{
						if (!Dokumente.TryGetValue(int.Parse(t[1]), out var d)) { Fehler(a, 404, "Dokument nicht gefunden"); return; }
						int v = t.Length >= 4 && t[2] == "version" ? int.Parse(t[3].Split('.')[0]) : d.Versionen.Count;
						if (v < 1 || v > d.Versionen.Count) { Fehler(a, 404, "Version nicht gefunden"); return; }
						Downloads++;
						a.AddHeader("Content-Disposition", "attachment; filename=" + d.Dateiname);
						Senden(a, "application/octet-stream", d.Versionen[v - 1]);
						return;
					}
				case "thumbnail":
					{
						if (!Dokumente.ContainsKey(int.Parse(t[1]))) { Fehler(a, 404, "Dokument nicht gefunden"); return; }
						// 1×1-Pixel-GIF als Vorschau
						Senden(a, "image/gif", Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs="));
						return;
					}
			}
			Fehler(a, 404, "Not Found");
		}

		private static JObject Feld(string id, string name, string typ) =>
			new JObject { ["fieldID"] = id, ["fieldName"] = name, ["fieldType"] = typ, ["fieldValue"] = "", ["classificationContent"] = new JArray() };

		private static JObject Info(Klassifizierung k) => new JObject
		{
			["docId"] = k.DocId,
			["clDocId"] = k.ClDocId,
			["archiveName"] = "1",
			["classifyAttributes"] = k.Attribute,
			["editRoles"] = new JArray("ecoSIMSUSER"),
			["readRoles"] = new JArray("ecoSIMSUSER"),
		};

		private void Post(string[] t, HttpListenerRequest r, byte[] körper, HttpListenerResponse a)
		{
			switch (t[0])
			{
				case "uploadFile":
					{
						var (name, daten) = Multipart(r.ContentType, körper);
						if (daten == null) { Fehler(a, 400, "Keine Datei"); return; }
						var d = new Dokument { DocId = nächsteId++, Dateiname = name };
						d.Versionen.Add(daten);
						Dokumente[d.DocId] = d;
						// ein neues Dokument bekommt gleich seine erste Klassifizierung (Status 1, heutiges Datum)
						var k = new Klassifizierung { ClDocId = nächsteId++, DocId = d.DocId };
						k.Attribute["docid"] = d.DocId.ToString();
						k.Attribute["docart"] = "1";
						k.Attribute["status"] = "1";
						k.Attribute["revision"] = "1.0";
						k.Attribute["cdate"] = DateTime.Today.ToString("yyyy-MM-dd");
						k.Attribute["bemerkung"] = name;
						Geändert(k);
						Klassifizierungen[k.ClDocId] = k;
						Uploads++;
						Text(a, d.DocId.ToString());
						return;
					}
				case "classifyDocument":
				case "createNewClassify":
					{
						var info = JObject.Parse(Encoding.UTF8.GetString(körper));
						int docId = (int)info["docId"];
						if (!Dokumente.ContainsKey(docId)) { Fehler(a, 404, "Dokument nicht gefunden"); return; }
						Klassifizierung k;
						if (t[0] == "classifyDocument" && Klassifizierungen.TryGetValue((int?)info["clDocId"] ?? 0, out k) && k.DocId == docId) { }
						else
						{
							k = new Klassifizierung { ClDocId = nächsteId++, DocId = docId };
							Klassifizierungen[k.ClDocId] = k;
						}
						if (info["classifyAttributes"] is JObject attr)
							foreach (var p in attr.Properties()) k.Attribute[p.Name] = p.Value is JValue v ? new JValue(v.Value?.ToString()) : p.Value;
						k.Attribute["docid"] = docId.ToString();
						if (k.Attribute["revision"] == null) k.Attribute["revision"] = "1.0";
						Geändert(k);
						Text(a, t[0] == "createNewClassify" ? k.ClDocId.ToString() : "true");
						return;
					}
				case "searchDocumentsExtv2":
					{
						var anfrage = JObject.Parse(Encoding.UTF8.GetString(körper));
						bool papierkorb = (bool?)anfrage["trashedDocuments"] ?? false;
						IEnumerable<Klassifizierung> treffer = Klassifizierungen.Values.Where(k => k.ImPapierkorb == papierkorb);
						foreach (JObject f in (anfrage["filter"] as JArray ?? new JArray()).OfType<JObject>())
						{
							string attr = (string)f["classifyAttribut"], op = (string)f["searchOperator"], wert = (string)f["searchValue"];
							treffer = treffer.Where(k => Passt((string)k.Attribute[attr], op, wert)).ToList();
						}
						foreach (JObject s in (anfrage["sortOrder"] as JArray ?? new JArray()).OfType<JObject>().Reverse())
						{
							string attr = (string)s["classifyAttribut"];
							Func<Klassifizierung, IComparable> schlüssel = k => int.TryParse((string)k.Attribute[attr], out int n) ? (IComparable)n : (string)k.Attribute[attr] ?? "";
							treffer = (string)s["sortDirection"] == "desc" ? treffer.OrderByDescending(schlüssel).ToList() : treffer.OrderBy(schlüssel).ToList();
						}
						int max = (int?)anfrage["maxDocumentCount"] ?? 0;
						if (max > 0) treffer = treffer.Take(max);
						Json(a, new JArray(treffer.Select(Info)));
						return;
					}
				case "createFolder":
					{
						var o = JObject.Parse(Encoding.UTF8.GetString(körper));
						string parent = t.Length >= 3 && t[1] == "parent" ? t[2] : null;
						if (parent != null && !Ordner.Any(x => (string)x["oId"] == parent)) { Fehler(a, 404, "Ordner nicht gefunden"); return; }
						string oId = parent == null ? (nächsteId++).ToString() : parent + "." + (Ordner.Count(x => ((string)x["oId"]).StartsWith(parent + ".")) + 1);
						Ordner.Add(new JObject
						{
							["oId"] = oId,
							["foldername"] = (string)o["foldername"],
							["externalKey"] = (string)o["externalKey"] ?? "",
							["mainFolder"] = parent == null,
							["active"] = true,
							["dataString"] = (string)o["dataString"] ?? "",
							["buzzwords"] = (string)o["buzzwords"] ?? "",
						});
						Text(a, oId);
						return;
					}
				case "editFolder":
					{
						var o = JObject.Parse(Encoding.UTF8.GetString(körper));
						var alt = Ordner.FirstOrDefault(x => (string)x["oId"] == (string)o["oId"]);
						if (alt == null) { Fehler(a, 404, "Ordner nicht gefunden"); return; }
						foreach (var name in new[] { "foldername", "externalKey", "active", "dataString", "buzzwords" })
							if (o[name] != null) alt[name] = o[name];
						Text(a, "true");
						return;
					}
				case "document" when t.Length >= 3 && t[2] == "linkDocuments":
					{
						if (!Klassifizierungen.TryGetValue(int.Parse(t[1]), out var k)) { Text(a, "false"); return; }
						// der Körper ist ein JSON-String, der ein JSON-Feld von IDs enthält
						var wert = JToken.Parse(Encoding.UTF8.GetString(körper));
						var ids = wert.Type == JTokenType.String ? JArray.Parse((string)wert) : (JArray)wert;
						foreach (int id in ids.Select(x => (int)x))
						{
							if (!Klassifizierungen.TryGetValue(id, out var andere)) { Text(a, "false"); return; }
							k.Verknüpft.Add(id);
							andere.Verknüpft.Add(k.ClDocId);
						}
						Text(a, "true");
						return;
					}
			}
			Fehler(a, 404, "Not Found");
		}

		private static bool Passt(string wert, string op, string suchwert)
		{
			wert ??= "";
			switch (op)
			{
				case "=": return wert == suchwert;
				case "!=": return wert != suchwert;
				case "like": return wert.IndexOf((suchwert ?? "").Trim('%'), StringComparison.OrdinalIgnoreCase) >= 0;
				case ">": case "<": case ">=": case "<=":
					int c = int.TryParse(wert, out int a) && int.TryParse(suchwert, out int b) ? a.CompareTo(b) : string.CompareOrdinal(wert, suchwert);
					return op == ">" ? c > 0 : op == "<" ? c < 0 : op == ">=" ? c >= 0 : c <= 0;
			}
			return false;
		}

		/// <summary>Liest das Feld "file" aus einem multipart/form-data-Körper (Dateiname und Bytes).</summary>
		private static (string, byte[]) Multipart(string contentType, byte[] körper)
		{
			int b = contentType?.IndexOf("boundary=") ?? -1;
			if (b < 0) return (null, null);
			string grenze = "--" + contentType.Substring(b + 9).Trim('"');
			var latin = Encoding.GetEncoding(28591);
			string text = latin.GetString(körper);
			foreach (var teil in text.Split(new[] { grenze }, StringSplitOptions.None))
			{
				int kopfEnde = teil.IndexOf("\r\n\r\n");
				if (kopfEnde < 0) continue;
				string kopf = teil.Substring(0, kopfEnde);
				if (kopf.IndexOf("name=file", StringComparison.OrdinalIgnoreCase) < 0 && kopf.IndexOf("name=\"file\"", StringComparison.OrdinalIgnoreCase) < 0) continue;
				string name = "datei";
				int f = kopf.IndexOf("filename=");
				if (f >= 0) name = kopf.Substring(f + 9).Split(';', '\r')[0].Trim().Trim('"');
				string inhalt = teil.Substring(kopfEnde + 4);
				if (inhalt.EndsWith("\r\n")) inhalt = inhalt.Substring(0, inhalt.Length - 2);
				return (name, latin.GetBytes(inhalt));
			}
			return (null, null);
		}

		private static void Json(HttpListenerResponse a, JToken j) => Senden(a, "application/json", Encoding.UTF8.GetBytes(j.ToString(Formatting.None)));
		private static void Text(HttpListenerResponse a, string s) => Senden(a, "text/plain", Encoding.UTF8.GetBytes(s));

		private static void Fehler(HttpListenerResponse a, int code, string text)
		{
			a.StatusCode = code;
			Senden(a, "text/html", Encoding.UTF8.GetBytes($"<html><head><title>{WebUtility.HtmlEncode(text)}</title></head></html>"));
		}

		private static void Senden(HttpListenerResponse a, string typ, byte[] daten)
		{
			a.ContentType = typ;
			a.ContentLength64 = daten.Length;
			a.OutputStream.Write(daten, 0, daten.Length);
			a.Close();
		}
	}
}
