// Ersatz-Server für die Shopware-6-Admin-API (Stand-in, kein echter Shop): ein HttpListener auf 127.0.0.1,
// Port als Einstellung. Er kann: OAuth2-Token (client_credentials), _info/version, Listen, Einzelabruf,
// Suche (ids, equals-Filter, limit/page), Anlegen, Ändern, Löschen für beliebige Entitäten, die
// Zustandsübergänge von Bestellung, Lieferung und Zahlung, _action/sync und das Hochladen von Medien.
// Alles liegt nur im Speicher. Start: new ShopwareErsatz(port, clientId, clientSecret).Start() oder das
// Konsolenprogramm daneben (Programm.cs).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs.Shopware6
{
	public class ShopwareErsatz : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string clientId, clientSecret;
		private readonly HashSet<string> tokens = new HashSet<string>();
		private readonly Dictionary<string, Dictionary<string, JObject>> daten = new Dictionary<string, Dictionary<string, JObject>>();
		private readonly object sperre = new object();
		private Thread thread;

		public int Port { get; }
		public string HostUri => $"http://127.0.0.1:{Port}/";
		public Dictionary<string, byte[]> Uploads { get; } = new Dictionary<string, byte[]>();

		// Übergang → Ziel-Zustand je Zustandsautomat
		private static readonly Dictionary<string, Dictionary<string, string>> übergänge = new Dictionary<string, Dictionary<string, string>>
		{
			["order.state"] = new Dictionary<string, string> { ["open"] = "open", ["reopen"] = "open", ["process"] = "in_progress", ["complete"] = "completed", ["cancel"] = "cancelled" },
			["order_delivery.state"] = new Dictionary<string, string> { ["open"] = "open", ["reopen"] = "open", ["ship"] = "shipped", ["ship_partially"] = "shipped_partially", ["cancel"] = "cancelled", ["retour"] = "returned", ["retour_partially"] = "returned_partially" },
			["order_transaction.state"] = new Dictionary<string, string> { ["open"] = "open", ["reopen"] = "open", ["fail"] = "failed", ["authorize"] = "authorized", ["refund_partially"] = "refunded_partially", ["refund"] = "refunded", ["do_pay"] = "in_progress", ["paid"] = "paid", ["paid_partially"] = "paid_partially", ["remind"] = "reminded", ["cancel"] = "cancelled" },
		};

		public ShopwareErsatz(int port, string clientId, string clientSecret)
		{
			Port = port;
			this.clientId = clientId;
			this.clientSecret = clientSecret;
			listener.Prefixes.Add(HostUri);
			Grunddaten();
		}

		public static string NeueId() => Guid.NewGuid().ToString("N");

		/// <summary>Legt eine Entität direkt im Speicher an (ohne HTTP) und gibt ihre ID zurück.</summary>
		public string Hinzufügen(string entität, JObject obj)
		{
			lock (sperre)
			{
				var id = (string)obj["id"] ?? NeueId();
				obj["id"] = id;
				obj["apiAlias"] ??= entität.Replace('-', '_');
				obj["createdAt"] ??= DateTime.UtcNow.ToString("o");
				Tabelle(entität)[id] = obj;
				return id;
			}
		}

		public JObject Holen(string entität, string id)
		{
			lock (sperre)
				return Tabelle(entität).TryGetValue(id, out var o) ? o : null;
		}

		public IEnumerable<JObject> Alle(string entität)
		{
			lock (sperre)
				return Tabelle(entität).Values.ToList();
		}

		public ShopwareErsatz Start()
		{
			listener.Start();
			thread = new Thread(Schleife) { IsBackground = true, Name = "ShopwareErsatz" };
			thread.Start();
			return this;
		}

		public void Dispose()
		{
			try { listener.Stop(); listener.Close(); } catch { }
		}

		private Dictionary<string, JObject> Tabelle(string entität)
		{
			if (!daten.TryGetValue(entität, out var t))
				daten[entität] = t = new Dictionary<string, JObject>();
			return t;
		}

		private void Grunddaten()
		{
			var de = Hinzufügen("locale", new JObject { ["code"] = "de-DE", ["name"] = "Deutsch" });
			var en = Hinzufügen("locale", new JObject { ["code"] = "en-GB", ["name"] = "English" });
			Hinzufügen("language", new JObject { ["name"] = "Deutsch", ["localeId"] = de, ["locale"] = Holen("locale", de) });
			Hinzufügen("language", new JObject { ["name"] = "English", ["localeId"] = en, ["locale"] = Holen("locale", en) });
			Hinzufügen("tax", new JObject { ["name"] = "Standard", ["taxRate"] = 19m });
			Hinzufügen("tax", new JObject { ["name"] = "Ermäßigt", ["taxRate"] = 7m });
			Hinzufügen("country", new JObject { ["name"] = "Deutschland", ["iso"] = "DE", ["iso3"] = "DEU", ["active"] = true });
			Hinzufügen("salutation", new JObject { ["salutationKey"] = "mr", ["displayName"] = "Herr", ["letterName"] = "Sehr geehrter Herr" });
			Hinzufügen("salutation", new JObject { ["salutationKey"] = "mrs", ["displayName"] = "Frau", ["letterName"] = "Sehr geehrte Frau" });
			Hinzufügen("media-folder", new JObject { ["name"] = "Produktmedien" });
			Hinzufügen("media-default-folder", new JObject { ["entity"] = "product" });
			Hinzufügen("number-range", new JObject { ["name"] = "Bestellungen", ["global"] = true, ["pattern"] = "{n}", ["start"] = 10000 });
			Hinzufügen("sales-channel", new JObject { ["name"] = "Storefront", ["active"] = true });
			Hinzufügen("system-config", new JObject { ["configurationKey"] = "core.basicInformation.shopName", ["configurationValue"] = new JObject { ["_value"] = "Testshop" } });
			Hinzufügen("country-state", new JObject { ["name"] = "Bayern", ["shortCode"] = "DE-BY", ["active"] = true });
			Hinzufügen("unit", new JObject { ["name"] = "Stück", ["shortCode"] = "Stk" });
			Hinzufügen("category", new JObject { ["name"] = "Katalog", ["type"] = "page", ["productAssignmentType"] = "product", ["active"] = true, ["visible"] = true, ["level"] = 1 });
			Hinzufügen("currency", new JObject { ["name"] = "Euro", ["isoCode"] = "EUR", ["symbol"] = "€", ["factor"] = 1m });
			Hinzufügen("payment-method", new JObject { ["name"] = "Vorkasse", ["active"] = true });
			Hinzufügen("shipping-method", new JObject { ["name"] = "Standard", ["active"] = true });
			foreach (var sm in übergänge)
			{
				var smId = Hinzufügen("state-machine", new JObject { ["technicalName"] = sm.Key, ["name"] = sm.Key });
				foreach (var ziel in sm.Value.Values.Distinct())
					Hinzufügen("state-machine-state", new JObject { ["stateMachineId"] = smId, ["technicalName"] = ziel, ["name"] = ziel });
			}
		}

		/// <summary>ID des Zustands "technicalName" im Automaten "maschine" (z.B. "order.state", "open").</summary>
		public string ZustandId(string maschine, string technicalName)
		{
			var sm = Alle("state-machine").First(m => (string)m["technicalName"] == maschine);
			return (string)Alle("state-machine-state").First(s => (string)s["stateMachineId"] == (string)sm["id"] && (string)s["technicalName"] == technicalName)["id"];
		}

		private void Schleife()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch { return; }
				try { Bearbeiten(ctx); }
				catch (Exception ex) { Antworten(ctx, 500, Fehler("500", ex.Message)); }
			}
		}

		private static JObject Fehler(string status, string detail)
			=> new JObject { ["errors"] = new JArray(new JObject { ["status"] = status, ["code"] = status, ["title"] = status, ["detail"] = detail }) };

		private static void Antworten(HttpListenerContext ctx, int status, JToken inhalt)
		{
			ctx.Response.StatusCode = status;
			if (inhalt != null)
			{
				var bytes = Encoding.UTF8.GetBytes(inhalt.ToString(Formatting.None));
				// Every answer is plain application/json here, while Shopware's Admin API answers
				// in application/vnd.api+json unless the Accept header asks for plain JSON.
				ctx.Response.ContentType = "application/json";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			ctx.Response.Close();
		}

		private void Bearbeiten(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			var pfad = req.Url.AbsolutePath.Trim('/');
			byte[] roh;
			using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); roh = ms.ToArray(); }
			var text = Encoding.UTF8.GetString(roh);

			if (!pfad.StartsWith("api/")) { Antworten(ctx, 404, Fehler("404", "not found")); return; }
			pfad = pfad.Substring(4);

			if (pfad == "oauth/token" && req.HttpMethod == "POST")
			{
				var b = JObject.Parse(text);
				// Only the client_credentials grant is accepted here, whereas Shopware's token
				// endpoint also handles the password and refresh_token grants.
				if ((string)b["grant_type"] != "client_credentials" || (string)b["client_id"] != clientId || (string)b["client_secret"] != clientSecret)
				{
					Antworten(ctx, 401, Fehler("401", "Client authentication failed"));
					return;
				}
				// The token is a random string that stays valid until the server stops, although
				// expires_in says 600 seconds, while Shopware issues a signed token and refuses it
				// once it has expired.
				var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
				lock (sperre) tokens.Add(token);
				Antworten(ctx, 200, new JObject { ["token_type"] = "Bearer", ["expires_in"] = 600, ["access_token"] = token });
				return;
			}

			var auth = req.Headers["Authorization"] ?? "";
			bool gültig;
			lock (sperre) gültig = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
			if (!gültig) { Antworten(ctx, 401, Fehler("401", "The resource owner or authorization server denied the request.")); return; }

			var teile = pfad.Split('/');
			var basic = req.QueryString["_response"] != null;
			JObject body = text.Trim().StartsWith("{") ? JObject.Parse(text) : null;

			lock (sperre)
			{
				// The version is fixed here, whereas a real shop reports the version it runs.
				if (pfad == "_info/version") { Antworten(ctx, 200, new JObject { ["version"] = "6.5.8.0" }); return; }
				if (teile[0] == "_action") { Aktion(ctx, teile, body, roh); return; }
				if (teile[0] == "search" && teile.Length == 2 && req.HttpMethod == "POST") { Antworten(ctx, 200, Suchen(teile[1], body ?? new JObject())); return; }

				var entität = teile[0];
				// Any first path segment becomes an entity table, created on first use, while
				// Shopware answers an unknown entity name with an error.
				var tabelle = Tabelle(entität);
				switch (req.HttpMethod)
				{
					case "GET" when teile.Length == 1:
						var limit = int.TryParse(req.QueryString["limit"], out var l) ? l : 500;
						var page = int.TryParse(req.QueryString["page"], out var p) ? p : 1;
						var liste = tabelle.Values.Skip((page - 1) * limit).Take(limit).ToList();
						Antworten(ctx, 200, new JObject { ["total"] = liste.Count, ["data"] = new JArray(liste) });
						return;
					case "GET" when teile.Length == 2:
						if (tabelle.TryGetValue(teile[1], out var o)) Antworten(ctx, 200, new JObject { ["data"] = o });
						else Antworten(ctx, 404, Fehler("404", $"{entität} {teile[1]} not found"));
						return;
					case "POST" when teile.Length == 1:
						if (body == null) { Antworten(ctx, 400, Fehler("400", "no body")); return; }
						// Nothing is validated here, while Shopware rejects writes that lack
						// required fields or use unknown ones.
						var neu = Holen(entität, Hinzufügen(entität, body));
						// Without _response the answer is an empty 204 with no Location header,
						// while Shopware's 204 carries a Location header pointing to the new
						// entity.
						Antworten(ctx, basic ? 200 : 204, basic ? new JObject { ["data"] = neu } : null);
						return;
					case "PATCH" when teile.Length == 2:
						if (!tabelle.TryGetValue(teile[1], out var alt)) { Antworten(ctx, 404, Fehler("404", $"{entität} {teile[1]} not found")); return; }
						alt.Merge(body, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
						alt["id"] = teile[1];
						alt["updatedAt"] = DateTime.UtcNow.ToString("o");
						Antworten(ctx, basic ? 200 : 204, basic ? new JObject { ["data"] = alt } : null);
						return;
					case "DELETE" when teile.Length == 2:
						Antworten(ctx, tabelle.Remove(teile[1]) ? 204 : 404, null);
						return;
				}
			}
			Antworten(ctx, 404, Fehler("404", "route not found"));
		}

		private JObject Suchen(string entität, JObject b)
		{
			IEnumerable<JObject> treffer = Tabelle(entität).Values;
			if (b["ids"] is JArray ids)
			{
				var menge = new HashSet<string>(ids.Select(i => (string)i));
				treffer = treffer.Where(t => menge.Contains((string)t["id"]));
			}
			// Only ids, equals filters and limit/page are applied here, and other filter types,
			// sorting, associations and aggregations are silently ignored, while Shopware
			// evaluates all of them.
			if (b["filter"] is JArray filter)
				foreach (var f in filter.OfType<JObject>().Where(f => (string)f["type"] == "equals"))
					treffer = treffer.Where(t => JToken.DeepEquals(t.SelectToken((string)f["field"]), f["value"]));
			var limit = (int?)b["limit"] ?? 500;
			var page = (int?)b["page"] ?? 1;
			var liste = treffer.Skip((page - 1) * limit).Take(limit).ToList();
			return new JObject { ["total"] = liste.Count, ["data"] = new JArray(liste) };
		}

		private void Aktion(HttpListenerContext ctx, string[] teile, JObject body, byte[] roh)
		{
			// _action/{order|order_delivery|order_transaction}/{id}/state/{übergang}
			if (teile.Length == 5 && teile[3] == "state")
			{
				var entität = teile[1].Replace('_', '-');
				var maschine = teile[1] + ".state";
				var obj = Holen(entität, teile[2]);
				if (obj == null) { Antworten(ctx, 404, Fehler("404", $"{entität} {teile[2]} not found")); return; }
				// The transition is looked up without regard to the entity's current state, so any
				// named transition succeeds from any state, whereas Shopware allows only the
				// transitions defined from the current state.
				if (!übergänge[maschine].TryGetValue(teile[4], out var ziel)) { Antworten(ctx, 400, Fehler("400", $"illegal transition {teile[4]}")); return; }
				var zid = ZustandId(maschine, ziel);
				obj["stateId"] = zid;
				Antworten(ctx, 200, Holen("state-machine-state", zid));
				return;
			}
			// _action/media/{id}/upload?extension=&fileName=
			if (teile.Length == 4 && teile[1] == "media" && teile[3] == "upload")
			{
				var m = Holen("media", teile[2]);
				if (m == null) { Antworten(ctx, 404, Fehler("404", "media not found")); return; }
				// The body is always stored as the file's bytes, while Shopware also accepts a
				// JSON body with a url to fetch the file from.
				Uploads[teile[2]] = roh;
				m["fileName"] = ctx.Request.QueryString["fileName"];
				m["fileExtension"] = ctx.Request.QueryString["extension"];
				m["fileSize"] = roh.Length;
				m["mimeType"] = ctx.Request.ContentType;
				Antworten(ctx, 204, null);
				return;
			}
			// _action/sync: [{"entity":…,"action":"upsert","payload":[…]}] oder {"schlüssel":{…}}
			if (teile.Length == 2 && teile[1] == "sync")
			{
				var anfrage = JToken.Parse(Encoding.UTF8.GetString(roh));
				foreach (JObject op in anfrage is JArray a ? a.Children<JObject>() : ((JObject)anfrage).PropertyValues().Cast<JObject>())
				{
					var entität = ((string)op["entity"]).Replace('_', '-');
					foreach (JObject satz in op["payload"])
						if ((string)op["action"] == "delete") Tabelle(entität).Remove((string)satz["id"]);
						else if (satz["id"] != null && Tabelle(entität).TryGetValue((string)satz["id"], out var alt)) alt.Merge(satz, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
						else Hinzufügen(entität, satz);
				}
				Antworten(ctx, 200, new JObject { ["success"] = true });
				return;
			}
			Antworten(ctx, 404, Fehler("404", "action not found"));
		}
	}
}
