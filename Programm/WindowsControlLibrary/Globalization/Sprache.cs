/*
 * Holds one tenant language record, a mandantensprache row joined with its sprache row, which
 * LockableDatensatz loads through LoadFieldsRaw and saves through GetSaveParameter. It also
 * translates UI keys: GetSprachString converts the key, looks it up in a key-to-text dictionary
 * loaded once per instance, restores escape sequences and the key's edge spaces, and falls back to
 * the key itself. Static helpers resolve language IDs through a chain of fallbacks, load language
 * lists, and map German language names to web translation codes. They also fetch machine
 * translations by cutting the result out of the translation page's HTML. Temporary table names are
 * cached in a static map shared by all instances and keyed by record ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Dal;
using Daten;

namespace WindowsControlLibrary.Globalization
{
	public class Sprache : LockableDatensatz
	{
		/// <summary>
		/// Maps a record ID to the temporary table that SprachListeTabelle built for it, so each
		/// ID's table is created only once per process; nothing in this class removes entries.
		/// </summary>
		private static ZDictionary<int, string> tmpTableDict = new ZDictionary<int, string>();

		public static string overrideMandSprachTerm = "";

		public static int overrideMandSprachID = -1;

		/// <summary>
		/// Guards the one-time load of _dictStrings so that concurrent first reads build the
		/// dictionary only once.
		/// </summary>
		private object lockObject = new object();

		/// <summary>
		/// Null until DictStrings is first read; after that, SetSprachString and
		/// Upsert_SprachString change it in memory only.
		/// </summary>
		private ZDictionary<string, string> _dictStrings;

		private CultureInfo ci;

		private int basisSprachID;

		private string csvkürzel;

		private SpracheTable st = Tables.Sprache;

		/// <summary>
		/// Multilingual name stored as JSON, read and written in the current user's ISO code; its
		/// JSON is what GetSaveParameter saves.
		/// </summary>
		private ZJson zjBezeichnung = new ZJson(User.Current.IsoCode);

		/// <summary>
		/// Second reader over the same JSON, used only to read the German text of the name.
		/// </summary>
		private ZJson zjBezeichnungDeutsch = new ZJson(IsoCode.GER);

		private MandantenspracheTable mst = Tables.Mandantensprache;

		/// <summary>
		/// Double-checked locking: the unlocked fast path returns an already built dictionary, and
		/// the null test is repeated inside the lock so a second waiting thread does not load
		/// again. The first query counts rows to presize the dictionary; the second reads key/text
		/// pairs of this record's ID, skipping empty keys.
		/// </summary>
		private ZDictionary<string, string> DictStrings
		{
			get
			{
				if (_dictStrings != null)
				{
					return _dictStrings;
				}
				lock (lockObject)
				{
					if (_dictStrings == null)
					{
						SprachstringTable tabelle = Tables.Sprachstring;
						StringkeyTable tabelle2 = Tables.Stringkey;
						DbConnection current = DbConnection.Current;
						SelectQuery selectQuery = new SelectQuery().Select(current.Functions.Count()).From(tabelle, tabelle2).Where(tabelle2.StringKeyID == tabelle.StringKeyID & tabelle.MandantenspracheID == (object)ID & tabelle2.aKey != "");
						ZDictionary<string, string> zDictionary = new ZDictionary<string, string>(Convert.ToInt32(current.gettext(selectQuery.QueryString, new Parameter[0])));
						selectQuery = new SelectQuery().Select(tabelle2.aKey, tabelle.aText).From(tabelle, tabelle2).Where(tabelle2.StringKeyID == tabelle.StringKeyID & tabelle.MandantenspracheID == (object)ID & tabelle2.aKey != "");
						using (IDataReaderEx dataReaderEx = current.getResultReaderEx(selectQuery.QueryString, new Parameter[0]))
						{
							while (dataReaderEx.Read())
							{
								zDictionary.Add(dataReaderEx.GetString(tabelle2.aKey.Alias), dataReaderEx.GetString(tabelle.aText.Alias));
							}
						}
						// Published only after the reader loop finishes, so the unlocked fast path
						// never sees a half-filled dictionary.
						_dictStrings = zDictionary;
					}
					return _dictStrings;
				}
			}
		}

		public IsoCode IsoCode
		{
			get;
			set;
		}

		/// <summary>
		/// True when the current IsoCode's Code equals the Code of one of the values EnumWrapper
		/// lists for IsoCode.
		/// </summary>
		public bool IsoCode_Ready => EnumWrapper.GetValues<IsoCode>().Where((IsoCode w) => w.Code == this.IsoCode.Code).Any();

		public int BasisSprachID
		{
			get
			{
				return basisSprachID;
			}
			set
			{
				// Only IDs that IsValidID accepts are stored; an invalid value throws and leaves
				// the old base language in place.
				if (!DatabaseLibrary.Base.DatensatzToolkit.IsValidID(value))
				{
					throw new ArgumentException(Sprachtools.Translate("BasisSprachID muss eine gültige SprachID sein"));
				}
				basisSprachID = value;
			}
		}

		public string Bezeichnung
		{
			get
			{
				return zjBezeichnung.GetString();
			}
			set
			{
				// Null, empty and whitespace-only names are rejected, so the stored JSON always
				// gets a non-blank text in the user's language.
				if (value == null || value.Trim() == "")
				{
					throw new ArgumentException(Sprachtools.Translate("Bezeichnung darf nicht null oder leer sein"));
				}
				zjBezeichnung.SetString(value);
			}
		}

		public string BezeichnungDeutsch
		{
			get
			{
				// The current JSON is copied in on every read, so the German text follows edits
				// made through Bezeichnung since the last call.
				zjBezeichnungDeutsch.JSON = zjBezeichnung.JSON;
				return zjBezeichnungDeutsch.GetString();
			}
		}

		public string CSVkürzel
		{
			get
			{
				// Both null and "" count as missing here.
				if (string.IsNullOrEmpty(csvkürzel))
				{
					// An empty value is replaced by the current user's language's CSVkürzel and
					// kept. If that language is this same instance, the value stays empty.
					Sprache userSprache = User.Current.Sprache;
					if (!ReferenceEquals(userSprache, this))
					{
						csvkürzel = userSprache.CSVkürzel;
					}
				}
				return csvkürzel;
			}
			set
			{
				csvkürzel = value;
			}
		}

		/// <summary>
		/// Returns the name of a table that lists languages with names in this language. German
		/// uses the base table "sprache" directly. For other languages, the first call per ID
		/// builds a temporary table, and later calls reuse its cached name. Any exception on the
		/// way returns "sprache" instead.
		/// </summary>
		public string SprachListeTabelle
		{
			get
			{
				string value;
				try
				{
					if (IsoCode == IsoCode.GER)
					{
						return "sprache";
					}
					if (!tmpTableDict.TryGetValue(ID, out value))
					{
						SpracheTable spracheTable = new SpracheTable("s");
						// GUID format "N" gives 32 hex digits without hyphens, so the name needs
						// no quoting in SQL.
						value = "TEMP_" + Guid.NewGuid().ToString("N");
						dbConn.nonquery("DROP TEMPORARY TABLE IF EXISTS " + value);
						// For each language name found as a string key from matching source files,
						// this takes the translation of this record's ID when it is non-null and
						// non-empty. Otherwise it takes the text of MandantenspracheID 1, which is
						// also joined to sprache by name to get the ID and ISO code.
						dbConn.nonquery("CREATE TEMPORARY TABLE " + value + " SELECT sp.glSprachID,IF((ISNULL(spst2.aText) OR spst2.aText=''),spst1.aText,spst2.aText) AS aSprache, sp.ISO639_2B FROM stringkeysourcefiles sksf JOIN sprachstringfile ssf ON ssf.FileID=sksf.FileID JOIN stringkey sk ON ssf.StringKeyID=sk.StringKeyID JOIN sprachstring spst1 ON sk.StringKeyID=spst1.StringKeyID AND spst1.MandantenspracheID=1 LEFT JOIN sprachstring spst2 ON sk.StringKeyID=spst2.StringKeyID AND spst2.MandantenspracheID=" + ID + " JOIN sprache sp ON sp.aSprache=spst1.aText WHERE sksf.Filepath LIKE" + DbTools.ValueToDBValue(("datenbank%" + spracheTable.TableName + "%" + spracheTable.aSprache.ColumnName)));
						// Adds the glSprachID 0 row from the base table unchanged, since the join
						// above cannot produce it.
						dbConn.nonquery("INSERT INTO " + value + " SELECT glSprachID, aSprache,ISO639_2B FROM sprache WHERE glSprachID=0");
						// Cached only after all three statements succeed; if one throws, no entry
						// is added and the next call tries again.
						tmpTableDict.Add(ID, value);
					}
				}
				catch
				{
					value = "sprache";
				}
				return value;
			}
		}

		/// <summary>
		/// Joins sprache onto mandantensprache so that LoadFieldsRaw can read the ISO column and
		/// aCultureName next to the record's own columns.
		/// </summary>
		public override TableDefinition TableDefinition { get; } = new TableDefinition(Tables.Mandantensprache, "Sprache", null, "SELECT * FROM mandantensprache LEFT JOIN sprache ON sprache.glSprachID = mandantensprache.SprachID");

		/// <summary>
		/// New, unsaved record: its base language is taken from the user's profile, it gets a
		/// default translated name, and the culture comes from the user's culture name.
		/// </summary>
		public Sprache()
		{
			basisSprachID = User.Current.Profile.MandSprachID;
			Bezeichnung = Sprachtools.Translate("Neue Sprache");
			ci = DatabaseLibrary.DbTools.GetCurrentCulture(User.Current.CultureName, "");
		}

		public Sprache(int sprachID)
			: base(sprachID, true)
		{
			// Uses IsoCode and csvkürzel, which only LoadFieldsRaw sets in this class, so this
			// relies on the record having been read during the base constructor call.
			ci = DatabaseLibrary.DbTools.GetCurrentCulture(IsoCode.Code, csvkürzel);
		}

		/// <summary>
		/// Plain lookup of an already converted key, without GetSprachString's key conversion,
		/// unescaping or fallback to the key.
		/// </summary>
		public string GetMasterStringFromKey(string Key)
		{
			return DictStrings[Key];
		}

		/// <summary>
		/// Saves only the base language ID and the name JSON; IsoCode and the culture name are not
		/// written back.
		/// </summary>
		protected override Parameter[] GetSaveParameter()
		{
			return new Parameter[2]
			{
				new Parameter(mst.SprachID, basisSprachID),
				new Parameter(mst.aBezeichnung, zjBezeichnung.JSON)
			};
		}

		/// <summary>
		/// Returns the ISO 639-2/B code and the default culture names of a base language as a
		/// two-element array, or two empty strings when no row exists.
		/// </summary>
		public static string[] GetSprachKürzel(int SprachID)
		{
			IList singleRow = DatabaseLibrary.DbConnection.Current.getSingleRow("SELECT ISO639_2B,csvDefaultCultureNames FROM sprache WHERE glSprachID=" + SprachID);
			if (singleRow != null)
			{
				return new string[2]
				{
					singleRow[0].ToString(),
					singleRow[1].ToString()
				};
			}
			return new string[2] { "", "" };
		}

		/// <summary>
		/// Null gives "", blank keys and record ID 1 return the key unchanged, and keys wrapped in
		/// angle brackets are passed through untranslated. Because blank keys return early, the key
		/// has at least one character by the time of the bracket check.
		/// </summary>
		public string GetSprachString(string Key, Domain D)
		{
			if (Key == null)
			{
				return "";
			}
			if (ID == 1 || Key.Trim() == "")
			{
				return Key;
			}
			if (Key[0] == '<' && Key[Key.Length - 1] == '>')
			{
				return Key;
			}
			// Counts spaces only, not tabs. For key "  Name: " the counts are 2 leading and 1
			// trailing, so a stored translation "Name:" comes back as "  Name: ".
			string linksGekürzt = Key.TrimStart(' ');
			int führendeLeerzeichen = Key.Length - linksGekürzt.Length;
			string rechtsGekürzt = Key.TrimEnd(' ');
			int folgendeLeerzeichen = Key.Length - rechtsGekürzt.Length;
			// Dictionary keys hold tabs as a literal backslash-t, so real tabs in the converted
			// key are rewritten before the lookup.
			string value = DictStrings[Sprachtools.KeyKonvertieren_V3(Key, D).Replace("\t", "\\t")];
			// A missing text becomes "", and the stored escape sequences \n, \r and \t become real
			// control characters.
			value = ((value == null) ? "" : value.Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\t", "\t"));
			// The translation's own edge spaces are replaced by the key's count only where the key
			// has some; otherwise they are kept as stored.
			if (führendeLeerzeichen > 0)
			{
				value = value.TrimStart(' ');
				value = value.PadLeft(value.Length + führendeLeerzeichen);
			}
			if (folgendeLeerzeichen > 0)
			{
				value = value.TrimEnd(' ');
				value = value.PadRight(value.Length + folgendeLeerzeichen);
			}
			// An empty or blank translation falls back to the original key, including its spaces.
			if (value.Trim() == "")
			{
				return Key;
			}
			return value;
		}

		/// <summary>
		/// The translation is used as a string.Format pattern, so literal braces in stored texts
		/// must be doubled, or string.Format throws a FormatException.
		/// </summary>
		public string GetSprachString(string Key, params object[] Variablen)
		{
			return string.Format(GetSprachString(Key, Domain.Frei), Variablen);
		}

		public string GetSprachString(string Key, Domain D, params object[] Variablen)
		{
			return string.Format(GetSprachString(Key, D), Variablen);
		}

		/// <summary>
		/// If the ISO code cannot be read or resolved, the catch sets German with culture name
		/// "de". This overwrites the culture name read just before.
		/// </summary>
		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			basisSprachID = RD.GetInt32(mst.SprachID.ColumnName);
			zjBezeichnung.JSON = RD.GetString(mst.aBezeichnung.ColumnName);
			csvkürzel = RD.GetNullsafeString("aCultureName");
			try
			{
				IsoCode = IsoCode.GetByCode(RD.GetString(st.Iso6392b.ColumnName), true);
			}
			catch
			{
				IsoCode = IsoCode.GER;
				csvkürzel = "de";
			}
		}

		/// <summary>
		/// Changes only the in-memory dictionary and only for keys that already exist; reading
		/// DictStrings first makes sure the dictionary is loaded. Returns whether the key was
		/// found.
		/// </summary>
		public bool SetSprachString(string Key, string Value)
		{
			if (DictStrings.ContainsKey(Key))
			{
				_dictStrings[Key] = Value;
				return true;
			}
			return false;
		}

		public string ToShortDateString(DateTime DT)
		{
			// Formats with the culture set in the constructor, using that culture's own short date
			// pattern.
			return DT.ToString(ci.DateTimeFormat.ShortDatePattern, ci);
		}

		public string ToShortTimeString(DateTime DT)
		{
			return DT.ToString(ci.DateTimeFormat.ShortTimePattern, ci);
		}

		/// <summary>
		/// The return value means "inserted": it is false when an existing key was overwritten and
		/// true for a new key. That is the reverse of SetSprachString's meaning for a hit.
		/// </summary>
		public bool Upsert_SprachString(string Key, string Value)
		{
			if (DictStrings.ContainsKey(Key))
			{
				_dictStrings[Key] = Value;
				return false;
			}
			try
			{
				// An exception from Add is swallowed, and the method still returns true.
				_dictStrings.Add(Key, Value);
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// Sends a GET request and decodes the body with the response's declared charset. When no
		/// charset is given, or Encoding.GetEncoding rejects it with an ArgumentException, the body
		/// is decoded as UTF-8.
		/// </summary>
		private static string getHTML(string URL)
		{
			HttpWebResponse obj = (HttpWebResponse)WebRequest.Create(URL).GetResponse();
			Encoding encoding = Encoding.UTF8;
			try
			{
				if (obj != null && !string.IsNullOrEmpty(((HttpWebResponse)(object)obj).CharacterSet))
				{
					encoding = Encoding.GetEncoding(((HttpWebResponse)(object)obj).CharacterSet);
				}
			}
			catch (ArgumentException)
			{
			}
			StreamReader streamReader = new StreamReader(((WebResponse)(object)obj).GetResponseStream(), encoding);
			string result = streamReader.ReadToEnd();
			streamReader.Close();
			((WebResponse)(object)obj).Close();
			return result;
		}

		/// <summary>
		/// The name is first mapped to its string key by SprachnameAufDe and then upper-cased
		/// before matching. For example, a name whose key is "Englisch" becomes "ENGLISCH" and then
		/// "en". Unknown names give "de". String.ToUpper leaves ß unchanged, which is why the case
		/// label keeps ß.
		/// </summary>
		public static string SpracheFuerGoogleUebersetzer(string Sprache)
		{
			switch (SprachnameAufDe(Sprache).ToUpper())
			{
			case "AFRIKAANS":
				Sprache = "af";
				break;
			case "ALBANISCH":
				Sprache = "sq";
				break;
			case "AMHARISCH":
				Sprache = "am";
				break;
			case "ARABISCH":
				Sprache = "ar";
				break;
			case "ARMENISCH":
				Sprache = "hy";
				break;
			case "ASERBAIDSCHANISCH (AZERI)":
				Sprache = "az";
				break;
			case "BASKISCH":
				Sprache = "eu";
				break;
			case "BENGALISCH":
				Sprache = "bn";
				break;
			case "BIRMANISCH":
				Sprache = "my";
				break;
			case "BOSNISCH":
				Sprache = "bs";
				break;
			case "BULGARISCH":
				Sprache = "bg";
				break;
			case "CEBUANO":
				Sprache = "ceb";
				break;
			case "CHICHEWA":
				Sprache = "ny";
				break;
			case "CHINESISCH":
				Sprache = "zh-TW";
				break;
			case "DÄNISCH":
				Sprache = "da";
				break;
			case "DEUTSCH":
				Sprache = "de";
				break;
			case "ENGLISCH":
				Sprache = "en";
				break;
			case "ESPERANTO":
				Sprache = "eo";
				break;
			case "ESTNISCH":
				Sprache = "et";
				break;
			case "FILIPINO":
				Sprache = "tl";
				break;
			case "FINNISCH":
				Sprache = "fi";
				break;
			case "FRANZÖSISCH":
				Sprache = "fr";
				break;
			case "FRIESISCH":
				Sprache = "fy";
				break;
			case "GALIZISCH":
				Sprache = "gl";
				break;
			case "GEORGISCH":
				Sprache = "ka";
				break;
			case "GRIECHISCH":
				Sprache = "el";
				break;
			case "GUJARATI":
				Sprache = "gu";
				break;
			case "HAITIANISCH":
				Sprache = "ht";
				break;
			case "HAUSA":
				Sprache = "ha";
				break;
			case "HAWAIISCH":
				Sprache = "haw";
				break;
			case "HEBRÄISCH":
				Sprache = "iw";
				break;
			case "HINDI":
				Sprache = "hi";
				break;
			case "HMONG":
				Sprache = "hmn";
				break;
			case "IGBO":
				Sprache = "ig";
				break;
			case "INDONESISCH":
				Sprache = "id";
				break;
			case "IRISCH":
				Sprache = "ga";
				break;
			case "ISLÄNDISCH":
				Sprache = "is";
				break;
			case "ITALIENISCH":
				Sprache = "it";
				break;
			case "JAPANISCH":
				Sprache = "ja";
				break;
			case "JAVANISCH":
				Sprache = "jw";
				break;
			case "JIDDISCH":
				Sprache = "yi";
				break;
			case "KANNADA":
				Sprache = "kn";
				break;
			case "KASACHISCH":
				Sprache = "kk";
				break;
			case "KATALANISCH":
				Sprache = "ca";
				break;
			case "KHMER":
				Sprache = "km";
				break;
			case "KIRGISISCH":
				Sprache = "ky";
				break;
			case "KOREANISCH":
				Sprache = "ko";
				break;
			case "KORSISCH":
				Sprache = "co";
				break;
			case "KROATISCH":
				Sprache = "hr";
				break;
			case "KURDISCH":
				Sprache = "ku";
				break;
			case "LAO":
				Sprache = "lo";
				break;
			case "LATEINISCH":
				Sprache = "la";
				break;
			case "LETTISCH":
				Sprache = "lv";
				break;
			case "LITAUISCH":
				Sprache = "lt";
				break;
			case "LUXEMBURGISCH":
				Sprache = "lb";
				break;
			case "MALAGASY":
				Sprache = "mg";
				break;
			case "MALAYALAM":
				Sprache = "ml";
				break;
			case "MALAYSISCH":
				Sprache = "ms";
				break;
			case "MALTESISCH":
				Sprache = "mt";
				break;
			case "MAORI":
				Sprache = "mi";
				break;
			case "MARATHI":
				Sprache = "mr";
				break;
			case "MAZEDONISCH":
				Sprache = "mk";
				break;
			case "MONGOLISCH":
				Sprache = "mn";
				break;
			case "NEPALESISCH":
				Sprache = "ne";
				break;
			case "NIEDERLÄNDISCH":
				Sprache = "nl";
				break;
			case "NORWEGISCH":
				Sprache = "no";
				break;
			case "PASCHTU":
				Sprache = "ps";
				break;
			case "PERSISCH":
				Sprache = "fa";
				break;
			case "POLNISCH":
				Sprache = "pl";
				break;
			case "PORTUGIESISCH":
				Sprache = "pt";
				break;
			case "PUNJABI":
				Sprache = "pa";
				break;
			case "RUMÄNISCH":
				Sprache = "ro";
				break;
			case "RUSSISCH":
				Sprache = "ru";
				break;
			case "SAMOANISCH":
				Sprache = "sm";
				break;
			case "SCHOTTISCH-GÄLISCH":
				Sprache = "gd";
				break;
			case "SCHWEDISCH":
				Sprache = "sv";
				break;
			case "SERBISCH":
				Sprache = "sr";
				break;
			case "SESOTHO":
				Sprache = "st";
				break;
			case "SHONA":
				Sprache = "sn";
				break;
			case "SINDHI":
				Sprache = "sd";
				break;
			case "SINGHALESISCH":
				Sprache = "si";
				break;
			case "SLOWAKISCH":
				Sprache = "sk";
				break;
			case "SLOWENISCH":
				Sprache = "sl";
				break;
			case "SOMALI":
				Sprache = "so";
				break;
			case "SPANISCH":
				Sprache = "es";
				break;
			case "SUAHELI":
				Sprache = "sw";
				break;
			case "SUNDANESISCH":
				Sprache = "su";
				break;
			case "TADSCHIKISCH":
				Sprache = "tg";
				break;
			case "TAMIL":
				Sprache = "ta";
				break;
			case "TELUGU":
				Sprache = "te";
				break;
			case "THAILÄNDISCH":
				Sprache = "th";
				break;
			case "TSCHECHISCH":
				Sprache = "cs";
				break;
			case "TÜRKISCH":
				Sprache = "tr";
				break;
			case "UKRAINISCH":
				Sprache = "uk";
				break;
			case "UNGARISCH":
				Sprache = "hu";
				break;
			case "URDU":
				Sprache = "ur";
				break;
			case "USBEKISCH":
				Sprache = "uz";
				break;
			case "VIETNAMESISCH":
				Sprache = "vi";
				break;
			case "WALISISCH":
				Sprache = "cy";
				break;
			case "WEIßRUSSISCH":
				Sprache = "be";
				break;
			case "XHOSA":
				Sprache = "xh";
				break;
			case "YORUBA":
				Sprache = "yo";
				break;
			case "ZULU":
				Sprache = "zu";
				break;
			default:
				Sprache = "de";
				break;
			}
			return Sprache;
		}

		/// <summary>
		/// Walks a fallback chain: the given language or ISO code, then the country's language,
		/// then the installation's alternative language, then the tenant's language, then the
		/// user's profile language, and last a fixed value. With Unterspracheausgeben set, the
		/// first hit returns a base language ID. Without it, nothing returns early, so the result
		/// is the first non-zero ID found, mostly a MandantenspracheID. Example: SprachID 5 with a
		/// tenant row 12 returns 5 with the flag and 12 without it.
		/// </summary>
		public static int SpracheSuchen(int LandID, int SprachID, string SprachkürzelISO = "", ZephirEinrichtung.ZephirEinrichtung Einrichtung = null, bool Unterspracheausgeben = true, bool MeldungAusgeben = false)
		{
			int gefundeneSprachID = SprachID;
			int ergebnisID = 0;
			string iso = SprachkürzelISO;
			ZephirEinrichtung.ZephirEinrichtung zephirEinrichtung = Einrichtung;
			DbConnection current = DbConnection.Current;
			if (zephirEinrichtung == null)
			{
				zephirEinrichtung = ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung();
			}
			if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(SprachID))
			{
				string sql = "SELECT " + current.Functions.SQL_Cache.ExpressionString + " MandantenspracheID \nFROM mandantensprache \nWHERE SprachID=" + SprachID + ((string.IsNullOrEmpty(iso) ? "" : (" OR ISO639_2B=" + DatabaseLibrary.DbTools.ValueToDBValue(iso))));
				// When getScalar yields null, Convert.ToInt32 gives 0, which the later steps treat
				// as "not found".
				ergebnisID = Convert.ToInt32(current.getScalar(sql));
				if (Unterspracheausgeben && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ergebnisID))
				{
					return gefundeneSprachID;
				}
			}
			// The country lookup runs whenever no tenant language was found. This includes the
			// case where SprachID was invalid and ergebnisID is still 0.
			if (ergebnisID == 0)
			{
				// If the country has no row, gefundeneSprachID and iso keep their input values,
				// and the query below then searches SprachID 0 or the caller's ISO code.
				IList landZeile = current.getSingleRow("SELECT " + current.Functions.SQL_Cache.ExpressionString + " SprachID,ISO639_2B FROM land LEFT JOIN sprache ON sprache.glSprachID=land.SprachID WHERE LandID=" + LandID);
				if (landZeile != null && landZeile.Count != 0)
				{
					ergebnisID = Convert.ToInt32(landZeile[0]);
					iso = ((landZeile[1] == null) ? "" : landZeile[1].ToString());
					gefundeneSprachID = ergebnisID;
				}
				ergebnisID = Convert.ToInt32(current.getScalar("SELECT " + current.Functions.SQL_Cache.ExpressionString + " MandantenspracheID FROM mandantensprache WHERE SprachID=" + ergebnisID + ((string.IsNullOrEmpty(iso) ? "" : (" OR ISO639_2B=" + DatabaseLibrary.DbTools.ValueToDBValue(iso))))));
				if (Unterspracheausgeben && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ergebnisID))
				{
					return gefundeneSprachID;
				}
			}
			// On this path the return value is the base language of the alternative language
			// object, not gefundeneSprachID.
			if (ergebnisID == 0 && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(zephirEinrichtung.AlternativSprachID))
			{
				ergebnisID = zephirEinrichtung.AlternativSprachID;
				if (Unterspracheausgeben && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ergebnisID))
				{
					return zephirEinrichtung.Alternativsprache.BasisSprachID;
				}
			}
			if (ergebnisID == 0)
			{
				ergebnisID = Mandant.Current.SprachID;
				// Only the first matching row is used; it gives the tenant language's
				// MandantenspracheID and its base glSprachID.
				IList mandantZeile = current.getSingleRow("SELECT " + current.Functions.SQL_Cache.ExpressionString + " m.MandantenspracheID,s.glSprachID FROM mandantensprache m JOIN sprache s ON s.glSprachID=m.SprachID WHERE m.SprachID=" + ergebnisID + " Limit 1");
				if (mandantZeile != null && mandantZeile.Count > 0)
				{
					ergebnisID = Convert.ToInt32(mandantZeile[0]);
					gefundeneSprachID = Convert.ToInt32(mandantZeile[1]);
				}
				if (Unterspracheausgeben && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ergebnisID))
				{
					// The user is notified only on this tenant-language path and only when the
					// caller asks for it.
					if (MeldungAusgeben)
					{
						VerweisManager.SendeNachricht(Sprachtools.Translate("Die Sprache wurde nicht gefunden.\nEs werden die Formulare der Mandantensprache oder keiner Sprache geladen."));
					}
					return gefundeneSprachID;
				}
			}
			Sprache sprache = User.Current.Profile.Sprache;
			if (ergebnisID == 0 && sprache != null)
			{
				ergebnisID = sprache.ID;
				if (Unterspracheausgeben && DatabaseLibrary.Base.DatensatzToolkit.IsValidID(ergebnisID))
				{
					return sprache.BasisSprachID;
				}
			}
			if (ergebnisID == 0)
			{
				// Last resort: MandantenspracheID 1, or with Unterspracheausgeben the fixed base
				// ID 17.
				ergebnisID = 1;
				if (Unterspracheausgeben)
				{
					gefundeneSprachID = 17;
					return 17;
				}
			}
			return ergebnisID;
		}

		/// <summary>
		/// Returns the aKey of a string key whose translated text in any tenant language equals the
		/// given name, so localized names resolve to the same key.
		/// </summary>
		public static string SprachnameAufDe(string JeweiligerName)
		{
			string queryString = "SELECT aKey FROM stringkey INNER JOIN sprachstring ON stringkey.StringKeyID=sprachstring.StringKeyID WHERE sprachstring.aText=" + DatabaseLibrary.DbTools.ValueToDBValue(JeweiligerName);
			return DatabaseLibrary.DbConnection.Current.getScalar(queryString).ToString();
		}

		/// <summary>
		/// Translates in two steps through "englisch", which costs two web requests. The
		/// intermediate name is resolved through SprachnameAufDe just like the caller's names.
		/// </summary>
		public static string umwegUebersetzer(string Text, string OrigSprache, string FRSprache)
		{
			return WebTranslateMulti(WebTranslateMulti(Text, OrigSprache, "englisch"), "englisch", FRSprache);
		}

		/// <summary>
		/// Text goes into the query string URL-encoded. The result is cut out of the returned HTML between markers chosen by
		/// the target language's script direction and page layout.
		/// </summary>
		public static string WebTranslateMulti(string Text, string OrigSprache, string FRSprache)
		{
			// Null text is sent as an empty query, but only exactly "" skips the parsing below, so
			// null text goes on to parsing.
			string html = getHTML("https://translate.google.com/m?hl=de&sl=" + SpracheFuerGoogleUebersetzer(OrigSprache) + "&tl=" + SpracheFuerGoogleUebersetzer(FRSprache) + "&ie=UTF-8&prev=_m&q=" + Uri.EscapeDataString(Text ?? ""));
			string ergebnis = "";
			int start = 26;
			int ende = 26;
			if (Text == "")
			{
				ergebnis = "";
			}
			else
			{
				// Picks the markers around the result by the target language's text direction and
				// by what follows the result block on the page. Both opening markers are 26
				// characters long, which is the offset added at the Substring below.
				switch (SprachnameAufDe(FRSprache).ToUpper())
				{
				case "AFRIKAANS":
				case "ASERBAIDSCHANISCH (AZERI)":
				case "BASKISCH":
				case "BOSNISCH":
				case "CEBUANO":
				case "CHICHEWA":
				case "CHINESISCH":
				case "DÄNISCH":
				case "DEUTSCH":
				case "ENGLISCH":
				case "ESPERANTO":
				case "ESTNISCH":
				case "FILIPINO":
				case "FINNISCH":
				case "FRANZÖSISCH":
				case "FRIESISCH":
				case "GALIZISCH":
				case "HAITIANISCH":
				case "HAUSA":
				case "HAWAIISCH":
				case "HMONG":
				case "IGBO":
				case "INDONESISCH":
				case "IRISCH":
				case "ISLÄNDISCH":
				case "ITALIENISCH":
				case "JAVANISCH":
				case "KATALANISCH":
				case "KORSISCH":
				case "KROATISCH":
				case "LATEINISCH":
				case "LETTISCH":
				case "LITAUISCH":
				case "LUXEMBURGISCH":
				case "MALAGASY":
				case "MALAYSISCH":
				case "MALTESISCH":
				case "MAORI":
				case "NIEDERLÄNDISCH":
				case "NORWEGISCH":
				case "POLNISCH":
				case "PORTUGIESISCH":
				case "RUMÄNISCH":
				case "SAMOANISCH":
				case "SCHOTTISCH-GÄLISCH":
				case "SCHWEDISCH":
				case "SESOTHO":
				case "SHONA":
				case "SLOWAKISCH":
				case "SLOWENISCH":
				case "SOMALI":
				case "SPANISCH":
				case "SUAHELI":
				case "SUNDANESISCH":
				case "TSCHECHISCH":
				case "TÜRKISCH":
				case "UNGARISCH":
				case "VIETNAMESISCH":
				case "WALISISCH":
				case "XHOSA":
				case "YORUBA":
				case "ZULU":
				case "ALBANISCH":
				case "USBEKISCH":
					start = html.IndexOf("<div dir=\"ltr\" class=\"t0\">");
					ende = html.LastIndexOf("</div><form action=\"/m?hl=de&amp;");
					break;
				case "JAPANISCH":
				case "AMHARISCH":
				case "ARMENISCH":
				case "BENGALISCH":
				case "BIRMANISCH":
				case "BULGARISCH":
				case "GEORGISCH":
				case "GRIECHISCH":
				case "GUJARATI":
				case "HINDI":
				case "KANNADA":
				case "KASACHISCH":
				case "KHMER":
				case "KIRGISISCH":
				case "KOREANISCH":
				case "LAO":
				case "MALAYALAM":
				case "MARATHI":
				case "MAZEDONISCH":
				case "MONGOLISCH":
				case "NEPALESISCH":
				case "PUNJABI":
				case "RUSSISCH":
				case "SERBISCH":
				case "SINGHALESISCH":
				case "TADSCHIKISCH":
				case "TAMIL":
				case "TELUGU":
				case "THAILÄNDISCH":
				case "UKRAINISCH":
				case "WEIßRUSSISCH":
					start = html.IndexOf("<div dir=\"ltr\" class=\"t0\">");
					ende = html.LastIndexOf("</div><div dir=\"ltr\" class=\"o1\">");
					break;
				case "ARABISCH":
				case "JIDDISCH":
					start = html.IndexOf("<div dir=\"rtl\" class=\"t0\">");
					ende = html.LastIndexOf("</div><div dir=\"rtl\" class=\"o1\">");
					break;
				case "HEBRÄISCH":
				case "KURDISCH":
				case "PASCHTU":
				case "PERSISCH":
				case "SINDHI":
				case "URDU":
					start = html.IndexOf("<div dir=\"rtl\" class=\"t0\">");
					ende = html.LastIndexOf("</div><form action=\"/m?hl=de&amp;");
					break;
				// For an unsupported target, a synthetic page with one space between the markers
				// is parsed instead, so the result is " ".
				default:
					Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Die Übersetzung auf die genannte Sprache wird von Google nicht angeboten"));
					html = "<div dir=\"ltr\" class=\"t0\"> </div><form action=\"/m?hl=de&amp;";
					start = html.IndexOf("<div dir=\"ltr\" class=\"t0\">");
					ende = html.LastIndexOf("</div><form action=\"/m?hl=de&amp;");
					break;
				}
				try
				{
					bool ergebnisGefunden = false;
					// If the direction marker is missing, the result-container block is tried; 30
					// is the length of that opening tag.
					if (start == -1)
					{
						start = html.IndexOf("<div class=\"result-container\">");
						if (start > -1)
						{
							start += 30;
							ende = html.IndexOf("</div>", start);
							ergebnis = html.Substring(start, ende - start);
							ergebnisGefunden = true;
						}
					}
					if (!ergebnisGefunden)
					{
						// If a marker is missing or the end lies before the start, Substring
						// throws ArgumentOutOfRangeException, and the catch below handles it.
						ergebnis = html.Substring(start + 26, ende - start - 26);
					}
					// Only this fixed set of entities is decoded. Braces are swapped for
					// placeholder words and restored after the first letter is upper-cased, so
					// they come through unchanged.
					ergebnis = ergebnis.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
						.Replace("&#39;", "'")
						.Replace("&#8226;", "•")
						.Replace("&#216;", "Ø")
						.Replace("&#1740;", "ی")
						.Replace("&#601;", "ə")
						.Replace("&#7897;", "ộ")
						.Replace("&#7909;", "ụ")
						.Replace("{", "geschweifteklammerersatz1")
						.Replace("}", "geschweifteklammerersatz2");
					// An empty extracted text makes ergebnis[0] throw IndexOutOfRangeException,
					// which also ends in the catch.
					ergebnis = ergebnis[0].ToString().ToUpper() + ergebnis.Substring(1);
					ergebnis = ergebnis.Replace("geschweifteklammerersatz1", "{").Replace("geschweifteklammerersatz2", "}");
				}
				catch (Exception ex)
				{
					// Every parsing failure tells the user to enter the translation by hand and
					// returns "".
					Daten.VerweisManager.SendeNachricht(Sprachtools.Translate("Geben Sie bitte eine Übersetzung für diesen Text selbst ein. Der Text enthält eine Zeichenfolge, deren automatische Übersetzung einen Programmfehler verursachen könnte."));
					Console.WriteLine("Geben Sie bitte eine Übersetzung für diesen Text selbst ein. Der Text enthält eine Zeichenfolge, deren automatische Übersetzung einen Programmfehler verursachen könnte.", ex);
					ergebnis = "";
				}
			}
			return ergebnis;
		}

		/// <summary>
		/// Ordered by ID; when an ID appears more than once, the first name read is kept.
		/// </summary>
		public static SortedList<int, string> LadeSprachbezeichner()
		{
			SortedList<int, string> sortedList = new SortedList<int, string>();
			using (DataReaderEx dataReaderEx = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT glSprachID,aSprache FROM sprache", new Parameter[0]))
			{
				while (((IDataReader)dataReaderEx).Read())
				{
					if (!sortedList.ContainsKey(dataReaderEx.GetInt32("glSprachID")))
					{
						sortedList.Add(dataReaderEx.GetInt32("glSprachID"), dataReaderEx.GetString("aSprache"));
					}
				}
			}
			return sortedList;
		}

		/// <summary>
		/// Ordered by name with the default string comparer; when a name appears more than once,
		/// the first ID read is kept.
		/// </summary>
		public static SortedList<string, int> LadeSprachIDs()
		{
			SortedList<string, int> sortedList = new SortedList<string, int>();
			using (DataReaderEx dataReaderEx = DatabaseLibrary.DbConnection.Current.getResultReaderEx("SELECT glSprachID,aSprache FROM sprache", new Parameter[0]))
			{
				while (((IDataReader)dataReaderEx).Read())
				{
					if (!sortedList.ContainsKey(dataReaderEx.GetString("aSprache")))
					{
						sortedList.Add(dataReaderEx.GetString("aSprache"), dataReaderEx.GetInt32("glSprachID"));
					}
				}
			}
			return sortedList;
		}

		public static int GetSprachId(IsoCode IsoCode)
		{
			// Matches case-insensitively by upper-casing both sides; a null scalar becomes 0
			// through Convert.ToInt32.
			return Convert.ToInt32(DatabaseLibrary.DbConnection.Current.getScalar("SELECT glSprachID FROM sprache WHERE UPPER(ISO639_2B) = '" + IsoCode.CodeUpper + "'"));
		}

		public static IsoCode GetIsoCode(int MandantspracheID)
		{
			// No row gives null text. SingleOrDefault then returns null when nothing matches and
			// throws when more than one IsoCode has the same upper-cased code.
			string text = DatabaseLibrary.DbConnection.Current.getScalar(string.Format("SELECT ISO639_2B FROM mandantensprache WHERE MandantenspracheID = {0}", MandantspracheID))?.ToString();
			return EnumWrapper.GetValues<IsoCode>().Where((IsoCode w) => w.CodeUpper == text?.ToUpper()).SingleOrDefault();
		}

		public static IsoCode GetIsoCodeBySprachID(int SprachID)
		{
			// Searches mandantensprache by its base SprachID and returns null when no row is
			// found.
			object scalar = DatabaseLibrary.DbConnection.Current.getScalar(string.Format("SELECT ISO639_2B FROM mandantensprache WHERE sprachID = {0}", SprachID));
			if (scalar == null)
			{
				return null;
			}
			return IsoCode.GetByCode(scalar.ToString(), true);
		}
	}
}
