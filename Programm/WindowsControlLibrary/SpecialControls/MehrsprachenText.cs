using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Misc;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.SpecialControls
	{
	public class UnknownFontObjekt
		{
		public UnknownFontObjekt()
			{
			}

		/// <summary>
		/// The collection is kept by reference; later changes to it show through.
		/// </summary>
		public UnknownFontObjekt(ICollection<string> UnbekannteFonts)
			{
			this.UnbekannteFonts = UnbekannteFonts;
			}

		public ICollection<string> UnbekannteFonts { get; set; }

		/// <summary>
		/// True only for a non-null collection with at least one entry.
		/// </summary>
		public bool HasUnknownFonts => UnbekannteFonts != null && UnbekannteFonts.Count() > 0;
		}

	/// <summary>
	///     Die Klasse bildet einen unterstützung der Mehrsprachigkeit für Textfelder.
	/// </summary>
	public class MehrsprachenText: IDatenbankZeile
		{
		[ZephirNonSerialisable()]
		private readonly User user;

		// Layer 2
		public readonly List<SprachText> Texte;
		internal ZephirDataTable zdt;
		/// <summary>
		/// Shared template whose schema is queried once per process; Init clones it so each
		/// instance gets an empty table of its own.
		/// </summary>
		private static ZephirDataTable base_zdt;

		// Felder
		private eMehrsprachenTextModus mehrsprachenTextModus;
		private int id;

		private bool mandantenspracheModus = true;

		/// <summary>
		///     Instanziiert einen Parameterlosenkonstruktor. Es wird davon ausgegangen, daß der Text neu erstellt wurde.
		/// </summary>
		/// <remarks>
		///     Der Arbeitsplatzbenutzer ist nicht verfügbar.
		/// </remarks>
		public MehrsprachenText(bool MandantenspracheModus = true)
			{
			// In the designer no database is available, so the object stays uninitialised and
			// Texte stays null.
			if(CurrentAnwendung.DesignMode == true)
				return;
			user = User.Current;
			this.MandantenspracheModus = MandantenspracheModus;
			Init();
			this.Texte = new List<SprachText>();
			// The new SprachText adds itself to Texte; the returned reference is not needed.
			new SprachText(this, this.PreferedSpracheID);
			}
		/// <summary>
		///     Neuer Text eines Benutzers mit einem leeren Eintrag in dessen Sprache (Benutzerspracheintrag der Einheiten-Sprachvarianten).
		/// </summary>
		/// <param name="User">Der Arbeitsplatzbenutzer</param>
		/// <param name="Typ">Die Art des Textes</param>
		public MehrsprachenText(User User, MehrsprachenTextType Typ)
			{
			if (CurrentAnwendung.DesignMode == true)
				return;
			user = User;
			this.MandantenspracheModus = false;
			Init();
			this.Texte = new List<SprachText>();
			new SprachText(this, this.PreferedSpracheID);
			}
		/// <summary>
		/// Copyconstructor
		/// </summary>
		/// <param name="MehrsprachenText"></param>
		public MehrsprachenText(MehrsprachenText MehrsprachenText)
			{
			if (CurrentAnwendung.DesignMode == true)
				return;
			this.user = MehrsprachenText.user;
			this.MandantenspracheModus = MehrsprachenText.MandantenspracheModus;
			this.mehrsprachenTextModus = MehrsprachenText.mehrsprachenTextModus;
			Init();
			this.Texte = new List<SprachText>(MehrsprachenText.Texte.Count);
			foreach (SprachText spr in MehrsprachenText.Texte)
				new SprachText(this, spr);
			// The copy gets a new ID on save, so both texts can be changed independently
			// afterwards.
			Save();
			}

		/// <summary>
		///     Ruft einen simplen Text aus der Datenbank zu sich ab und stellt diesen zur Verfügung.
		/// </summary>
		/// <param name="ID">Die ID</param>
		public MehrsprachenText(int ID) : this(User.Current, ID)
			{
			}

		/// <summary>
		///     Ruft einen simplen Text aus der Datenbank zu sich ab und stellt diesen zur Verfügung.
		/// </summary>
		/// <param name="User">Der Arbeitsplatzbenutzer</param>
		/// <param name="ID">Die ID</param>
		/// <param name="MandantenspracheModus">True: Mandantensprache wird verwendet, False: Benutzersprache wird verwendet.</param>
		public MehrsprachenText(User User, int ID, bool MandantenspracheModus = true) : this(User, ID, MandantenspracheModus ? eMehrsprachenTextModus.Rtf : eMehrsprachenTextModus.Text)
			{
			}

		/// <summary>
		///     Ruft einen simplen Text aus der Datenbank zu sich ab und stellt diesen zur Verfügung.
		/// </summary>
		/// <param name="User">Der Arbeitsplatzbenutzer</param>
		/// <param name="ID">Die ID</param>
		/// <param name="MehrsprachenTextModus">Der Modus des Textes.</param>
		public MehrsprachenText(User User, int ID, eMehrsprachenTextModus MehrsprachenTextModus)
			{
			if(CurrentAnwendung.DesignMode == true)
				return;
			this.user = User;
			// This assigns the property to its own current value (true by default); the
			// MandantenspracheModus argument of the other overload only selects the text mode.
			this.MandantenspracheModus = MandantenspracheModus;
			this.Texte = new List<SprachText>();
			int PrefferedSpracheID = this.PreferedSpracheID;
			// ID 0 means no stored text yet: start with an empty table and one empty entry in the
			// preferred language.
			if(ID == 0)
				{
				Init();
				this.mehrsprachenTextModus = MehrsprachenTextModus;
				new SprachText(this, PrefferedSpracheID);
				return;
				}
			this.id = ID;
			this.zdt = new ZephirDataTable(DbConnection.Current, "sprachtext",
				string.Format("SELECT TexteID,SprachID,aText,eMehrsprachentextmodus FROM sprachtext WHERE TexteID={0}", this.id), null, new[] { "TexteID", "SprachID" })
				{
				AutoInc = false
				};
			// Row count is taken before the preferred-language row may be appended, so the loops
			// below walk only rows loaded from the database.
			int rc = this.zdt.RowCount;
			if (this.zdt.Locate("SprachID", PrefferedSpracheID.ToString()))
				new SprachText(this, this.zdt.CurrentDataRow);
			else
				new SprachText(this, PrefferedSpracheID);

			//convert text
			bool textChanged = false;
			this.zdt.First();
			// Each row's stored mode is read in turn, then compared with the mode guessed from the
			// content of a non-preferred row; the first mismatch decides the mode for the whole
			// text.
			for (int i = 0; i < rc; i++)
				{
				if (!textChanged)
					this.mehrsprachenTextModus = (eMehrsprachenTextModus)this.zdt.GetInt32("eMehrsprachentextmodus");
				if (this.zdt.GetInt32("SprachID") != PrefferedSpracheID)
					{
					SprachText st = new SprachText(this, this.zdt.CurrentDataRow);
					if (!textChanged)
						{
						// Content is treated as RTF if it contains "rtf1", as JSON if ZJson
						// recognises it, otherwise as plain text; empty content keeps RTF.
						eMehrsprachenTextModus mehrsprachenTextModus = eMehrsprachenTextModus.Rtf;
						if (!string.IsNullOrEmpty(st.Rtf))
							{
							if (st.Rtf.Contains("rtf1") == false)
								{
								if (ZJson.IsJSON(st.Rtf))
									mehrsprachenTextModus = eMehrsprachenTextModus.Json;
								else
									mehrsprachenTextModus = eMehrsprachenTextModus.Text;
								}
							}
						else if (!string.IsNullOrEmpty(st.JSON))
							{
							if (st.JSON.Contains("rtf1") == false)
								{
								if (ZJson.IsJSON(st.JSON))
									mehrsprachenTextModus = eMehrsprachenTextModus.Json;
								else
									mehrsprachenTextModus = eMehrsprachenTextModus.Text;
								}
							}
						if (mehrsprachenTextModus != this.MehrsprachenTextModus)
							{
							textChanged = true;
							this.mehrsprachenTextModus = mehrsprachenTextModus;
							}
						}
					}
				this.zdt.Next();
				}
			// After a mismatch the detected mode is written into every loaded row so all languages
			// share one mode.
			if (textChanged)
				{
				this.zdt.First();
				for (int i = 0; i < rc; i++)
					{
					// The mode is written straight into the row, so Texte keeps one entry per
					// loaded row.
					this.zdt.CurrentDataRow["eMehrsprachentextmodus"] = (int)this.MehrsprachenTextModus;
					this.zdt.Next();
					}
				}
			}

		public bool MandantenspracheModus
			{
			get
				{
				return mandantenspracheModus;
				}
			set
				{
				this.mandantenspracheModus = value;
				}
			}

		/// <summary>
		///     Gibt an oder setzt weiche Formatierung verwendet werden soll.
		/// </summary>
		[DefaultValue(eMehrsprachenTextModus.Rtf)]
		public eMehrsprachenTextModus MehrsprachenTextModus
			{
			get { return this.mehrsprachenTextModus; }
			set
				{
				// Changing the mode rewrites the mode column of every row in the table, so all
				// languages stay in the same mode.
				if (value != this.mehrsprachenTextModus)
					{
					if (this.zdt != null)
						{
						int rc = this.zdt.RowCount;
						this.zdt.First();
						for (int i = 0; i < rc; i++)
							{
							ZephirDataRow row = this.zdt.CurrentDataRow;
							if ((eMehrsprachenTextModus)row["eMehrsprachentextmodus"] != value)
								row["eMehrsprachentextmodus"] = (int)value;
							this.zdt.Next();
							}
						}
					}
				this.mehrsprachenTextModus = value;
				}
			}

		/// <summary>
		///     Gibt an oder setzt weiche Formatierung verwendet werden soll.
		/// </summary>
		[DefaultValue(false)]
		public bool JsonModus
			{
			get
				{ return this.mehrsprachenTextModus == eMehrsprachenTextModus.Json; }
			set
				{ this.mehrsprachenTextModus = value ?eMehrsprachenTextModus.Json : eMehrsprachenTextModus.Rtf; }
			}

		/// <summary>
		///     Gibt an oder setzt weiche Formatierung verwendet werden soll.
		/// </summary>
		[DefaultValue(true)]
		public bool RtfModus
			{
			get
				{ return this.mehrsprachenTextModus == eMehrsprachenTextModus.Rtf; }
			set
				{
				// While in JSON mode this setter does nothing.
				if (this.mehrsprachenTextModus != eMehrsprachenTextModus.Json)
					this.mehrsprachenTextModus = value ?eMehrsprachenTextModus.Rtf : eMehrsprachenTextModus.Text;
				}
			}

		/// <summary>
		///     Gibt an, ob die Daten verändert wurden.
		/// </summary>
		public bool Modified =>
			(zdt.RowCount == 0) ? false : zdt.IsTableModified();

		/// <summary>
		///     Gibt die ID zurück.
		/// </summary>
		public int ID
			{
			get
			{
			// Until a row exists the text counts as unsaved and reports ID 0, whatever id holds.
			if((this.zdt == null) || (this.zdt.RowCount == 0))
				return 0;
			else
				return this.id;
			}
			}

		private int PreferedSpracheID
			{
			get
				{
				// Company language or the user's base language, depending on the mode; with
				// neither available, German is used.
				int? SprachID = this.MandantenspracheModus ? Mandant.Current?.SprachID : this.user?.Sprache.BasisSprachID;
				if (SprachID == null)
					{
					return Sprache.GetSprachId(IsoCode.GER);
					}
				return SprachID.GetValueOrDefault();
				}
			}

		public string DefaultText
			{
			get
				{
				// Falls back to the first entry's text when the company language has no text or
				// its text is empty.
				string rt = this[Mandant.Current.SprachID];
				if (rt == "" && this.Texte.Count > 0)
					rt = this.Texte[0].Rtf;
				return rt;
				}
			}

		/// <summary>
		///     Gibt den Text in der angegebenen Sprache zurück oder setzt denselbigen in die Liste
		///     ein.
		/// </summary>
		/// <param name="SprachID">Gibt die gewünschte Sprache an.</param>
		/// <returns></returns>
		public string this[int SprachID]
			{
			get
				{
				foreach (SprachText vertext in Texte)
					if (vertext.SprachID == SprachID)
						return vertext.Rtf;
				return "";
				}
			set
				{
				foreach (SprachText vertext in Texte)
					if (vertext.SprachID == SprachID)
						{
						vertext.Rtf = value;
						return;
						}
				// An unknown language gets a new entry instead of being ignored.
				SprachText neu = new SprachText(this, SprachID);
				neu.Rtf = value;
				}
			}

		public string JSON_String
			{
			get
				{
				// Merges the JSON objects of all languages into one by stripping each object's
				// outer braces; only the first object per first ISO key is taken. Example:
				// {"de":"A"} and {"en":"B"} give {"de":"A","en":"B"}.
				StringBuilder sb = new StringBuilder("{");
				Dictionary<IsoCode, object> codes = new Dictionary<IsoCode, object>();
				foreach (SprachText vertext in this.Texte)
					{
					string json = vertext.JSON;
					// Skips "" and "{}", which would add no members.
					if (json?.Length > 2)
						{
						ZJson vjson = new ZJson(IsoCode.GER, json);
						if (!codes.ContainsKey(vjson.IsoCodeKeys[0]))
							{
							sb.Append(json.Substring(1, json.Length - 2)).Append(',');
							codes.Add(vjson.IsoCodeKeys[0], null);
							}
						}
					}
				// Only the opening brace means nothing was added, and "" is returned instead of
				// "{}".
				if (sb.Length == 1)
					return "";
				// Replaces the trailing comma with the closing brace.
				sb[sb.Length - 1] = '}';
				return sb.ToString();
				}
			}

		public string JSON_String_Text()
			{
				return new ZJson(User.Current.IsoCode, this.JSON_String).GetString();
			}
		public string JSON_String_Text(IsoCode IC)
			{
			return new ZJson(User.Current.IsoCode, this.JSON_String).GetString(IC);
			}

		/// <summary>
		///     Löscht den Text aus der Datenbank, wenn er gespeichert war.
		/// </summary>
		public void Delete()
			{
			// The assignment row is deleted first; each SprachText.Delete removes itself from
			// Texte, so the loop ends when the list is empty.
			DbConnection.Current.DeleteRow("textzuordnung", "TextzuordnungID=" + this.ID.ToString());
			while (Texte.Count != 0)
				Texte[0].Delete();
			}

		/// <summary>
		/// Init data or reset all data.
		/// </summary>
		private void Init()
			{
			DbConnection DbConn = DbConnection.Current;
			id = 0;
			// The WHERE clause matches no row, so only the schema is loaded.
			if (base_zdt == null)
				base_zdt =
					new ZephirDataTable(DbConn, "sprachtext",
						"SELECT TexteID,SprachID,aText,eMehrsprachentextmodus FROM sprachtext WHERE TexteID=0 AND SprachID=0", null, new[] { "TexteID", "SprachID" })
					{
						AutoInc = false
					};
			zdt = base_zdt.CreateTemplate(DbConn);
			}

		public bool IsSaved()
			{
			if (this.ID == 0)
				return false;
			using (IDataReaderEx IDRx = DbConnection.Current.getResultReaderEx(string.Format("SELECT TextzuordnungID FROM textzuordnung WHERE TextzuordnungID={0}", this.ID)))
				{
				return IDRx.Read();
				}
			}

		public void Reset()
			{
			Init();
			this.Texte.Clear();
			}

		/// <summary>
		///     Stellt die Änderungen in der Datenbank bereit.
		/// </summary>
		public void Save()
			{
			// Nothing is written for an empty or unmodified table, nor in JSON mode.
			if ((zdt.RowCount == 0) || (zdt.IsTableModified() == false) || this.mehrsprachenTextModus == eMehrsprachenTextModus.Json)
				return;
			try
				{
				// A new text takes its ID from a textzuordnung row, and every language row gets
				// that ID before the update.
				if (this.id == 0)
					{
					// A failure in GenerateID is passed on to the caller.
					this.id = GenerateID(DbConnection.Current);
					zdt.First();
					while (zdt.EOF == false)
						{
						zdt[0] = this.id;
						zdt.Next();
						}
					}
				zdt.Update();
				}
			catch (Exception e)
				{
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern des Textes."), e);
				}
			}

		/// <summary>
		///     Gibt zurück, ob eine der Sprachen im Text vorhanden sind.
		/// </summary>
		public bool SpracheVorhanden(
			int SprachID)
			{
			foreach (SprachText vertext in Texte)
				if (vertext.SprachID == SprachID)
					return true;
			return false;
			}

		public bool SprachelISTEVorhanden(
			List<int> SpracheiD,
			out int ID)
			{
			foreach (SprachText vertext in Texte)
				foreach (int i in SpracheiD)
					if (vertext.SprachID == i)
						{
						ID = i;
						return true;
						}
			ID = 0;
			return false;
			}

		/// <summary>
		///     Gibt zurück, ob 4stellige ISO code und csvDefaultCultureNames vorhanden sind.
		/// </summary>

		public int GrundSprache(string SprachkürzelISO,
			string csvDefaultCultureNames)
			{
			// Only the part before the first hyphen is used, e.g. "de-DE,de-AT" gives "de".
			string[] CultureName = csvDefaultCultureNames.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
			if (CultureName.Length == 0 || CultureName[0] == null)
				return 0;

			string str = CultureName[0];
			return Convert.ToInt32(
				DbConnection.Current.getScalar("SELECT " + DbConnection.Current.Functions.SQL_Cache.ExpressionString + " glSprachID FROM Sprache WHERE ISO639_2B=" +
														DbTools.ValueToDBValue(SprachkürzelISO) + " AND csvDefaultCultureNames=" + DbTools.ValueToDBValue(str)));
			}


		/// <summary>
		///     Gibt die nächst Sprache zurück, ISO code mit csvDefaultCultureNames nicht gleich ist wie Grundsprache.
		/// </summary>
		public List<int> Naehesprache(string SprachkürzelISO,
			string csvDefaultCultureNames)
			{
			List<int> Naheiso = new List<int>();
			string[] CultureName = csvDefaultCultureNames.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

			if (CultureName.Length == 0 || CultureName[0] == null)
				return Naheiso;

			int grundisosprachid;
			string str = CultureName[0];

			// Unlike GrundSprache this matches by prefix, so every language whose culture list
			// starts with that part is returned.
			using (IDataReaderEx IDRx = DbConnection.Current.getResultReaderEx(
				"SELECT glSprachID FROM sprache WHERE ISO639_2B=" + DbTools.ValueToDBValue(SprachkürzelISO) + " AND csvDefaultCultureNames LIKE "
				+ DbTools.ValueToDBValue(str + "%")))
				{
				while (IDRx.Read())
					{
					grundisosprachid = IDRx.GetNullsafeInt("glSprachID");
					Naheiso.Add(grundisosprachid);
					}
				}
			return Naheiso;
			}

		/// <summary>
		/// Copies all language rows of TexteID under a new ID in one transaction and returns the
		/// new ID.
		/// </summary>
		public static int Duplicate(DbConnection DbConn, int TexteID)
			{
			DbConn.BeginTransaction();
			try
				{
				int NewTexteID = GenerateID(DbConn);
				DbConn.InsertSelect("sprachtext", "sprachtext", string.Format("TexteID={0}", TexteID), new Parameter("TexteID", NewTexteID), new Parameter("SprachID", null), new Parameter("aText", null));
				DbConn.Commit();
				return NewTexteID;
				}
			catch
				{
				DbConn.Rollback();
				throw;
				}
			}

		private static int GenerateID(DbConnection DbConn)
			{
			try
				{
				return DbConn.InsertValues_ID("Textzuordnung");
				}
			catch { throw; }
			}
		}

	/// <summary>
	///     Die Klasse stellt den mehrsprachigen Text in einer bestimmte Sprache zur Verfügung.
	/// </summary>
	public class SprachText
		{
		// Layer 1
		private MehrsprachenText mst;
		internal ZephirDataRow zdr;

		/// <summary>
		/// Wraps an existing row; the text field stays null until Text or Rtf is set.
		/// </summary>
		public SprachText(MehrsprachenText Mst, ZephirDataRow Zdr)
			{
			this.mst = Mst;
			// Texte.Contains uses reference equality here, so for a fresh object this never
			// matches.
			if (mst.Texte.Contains(this))
				throw new InvalidOperationException(Sprachtools.Translate("Ein Sprachtext darf nur einmal existieren!"));
			mst.Texte.Add(this);
			zdr = Zdr;
			}

		public SprachText(MehrsprachenText Mst, int SprachID)
			{
			mst = Mst;
			if (mst.Texte.Contains(this))
				throw new InvalidOperationException(Sprachtools.Translate("Ein SprachText darf nur einmal existieren!"));
			mst.Texte.Add(this);
			this.zdr = mst.zdt.AddDataRow();
			// Takes the owner's current ID, which is 0 until the owner is saved; Save then fills
			// in the real ID.
			this.TexteID = mst.ID;
			this.SprachID = SprachID;
			// Goes through Text so that aText gets valid empty RTF rather than null.
			this.Text = "";
			this.MehrsprachenTextModus = mst.MehrsprachenTextModus;
			}

		public SprachText(MehrsprachenText Mst, int SprachID, string Sprache) : this(Mst, SprachID)
			{
			this.sprache = Sprache;
			}

		public SprachText(MehrsprachenText Mst, SprachText SprachText)
			{
			mst = Mst;
			if (mst.Texte.Contains(this))
				throw new InvalidOperationException(Sprachtools.Translate("Ein SprachText darf nur einmal existieren!"));
			mst.Texte.Add(this);
			this.zdr = mst.zdt.AddDataRow();
			this.TexteID = SprachText.TexteID;
			this.SprachID = SprachText.SprachID;
			this.Rtf = SprachText.Rtf;
			MehrsprachenTextModus = mst.MehrsprachenTextModus;
			Save();
			}

		#region Properties

		// Layer2

		// Felder
		private string sprache;
		private string text;
		private IsoCode isoCode = IsoCode.Invalid;

		/// <summary>
		///     Gibt den nationalen Sprachcode der momentan verwendeten Sprache zurück. Wenn kein Code
		///     gefunden wird, wird nichts zurückgegeben.
		/// </summary>
		public IsoCode ISOcode => this.isoCode;

		public eMehrsprachenTextModus MehrsprachenTextModus
			{
			// Reads the mode per row; the owner's mode is kept in line by its setter.
			get { return (eMehrsprachenTextModus)zdr["eMehrsprachentextmodus"]; }
			set { zdr["eMehrsprachentextmodus"] = (int)value; }
			}

		/// <summary>
		///     Gibt an oder setzt weiche Formatierung verwendet werden soll.
		/// </summary>
		public bool RtfModus
			{
			get { return this.mst.RtfModus; }
			}

		/// <summary>
		///     Gibt die Sprache zurück oder setzt diese.
		/// </summary>
		public int SprachID
			{
			get
				{
				int ID = zdr.GetInt32("SprachID");

				// The ISO code is looked up on first access and cached; an ID of 0 or below, or an
				// unknown language, leaves it Invalid and triggers a new lookup next time.
				if (this.isoCode == IsoCode.Invalid)
					ISOcode_laden(ID);
				return ID;
				}
			set
				{
				zdr["SprachID"] = value;
				ISOcode_laden(value);
				}
			}

		public int TexteID
			{
			get
				{ return zdr.GetInt32("TexteID"); }
			set
				{ zdr["TexteID"] = value; }
			}

		public string JSON
			{
			get
				{
				string text = zdr.GetString("aText");
				// RTF content is never returned as JSON.
				if (string.IsNullOrEmpty(text) || (Rtf != null && Rtf.Contains("rtf1")))
					return "";
				return new ZJson(text, isoCode).JSON;
				}
			}

		/// <summary>
		///     Gibt den rtf text zurück oder setzt diesen in der Datenbank.
		/// </summary>
		public string Rtf
			{
			get
				{ return zdr.GetString("aText"); }
			set
				{ 
					this.text = RichTextConverter.ConvertRtfToText(value);
				// In RTF mode the value is stored as given, with null becoming empty RTF; in other
				// modes the plain text from the conversion is stored, and null becomes "".
				zdr["aText"] = this.mst.RtfModus ? value ?? RichTextConverter.ConvertTextToRtf("") : value == null ? "" : this.text;
				}
			}

		/// <summary>
		///     Gibt den Sprach-Manager des Textes zurück oder setzt diesen.
		/// </summary>
		public string Sprache
			{
			get
				{ return sprache; }
			set
				{ sprache = value; }
			}

		/// <summary>
		///     Gibt den Text als einfachen Text zurück oder setzt diesen in der Datenbank.
		/// </summary>
		public string Text
			{
			get
				{ return this.text; }
			set
				{ if (this.text != value)
					{
					this.text = value;
					this.Rtf = RichTextConverter.ConvertTextToRtf(value);
					}
				}
			}
		#endregion Properties

		public void Delete()
			{
			// Removes the database row immediately, then drops the entry from its owner and marks
			// the row deleted.
			DbConnection.Current.nonquery(string.Format("DELETE FROM sprachtext WHERE TexteID={0} AND SprachID={1}", this.TexteID, this.SprachID));
			mst.Texte.Remove(this);
			zdr.Delete();
			}

		/// <summary>
		///     Ruft mittels der übergebenen ID den nationalen Sprachcode ab und speichert diesen.
		/// </summary>
		/// <param name="ID">Die ID des nationalen Sprachcodes.</param>
		private void ISOcode_laden(
			int ID)
			{
			if (ID <= 0)
				{
				this.isoCode = IsoCode.Invalid;
				return;
				}
			string shortISO = DbConnection.Current.gettext("SELECT " + DbConnection.Current.Functions.SQL_Cache.ExpressionString + " ISO639_2B FROM sprache WHERE glSprachID=" +
				ID);
			// Only a three-letter code is accepted; anything else leaves Invalid.
			this.isoCode = shortISO == null || shortISO.Length != 3 ? IsoCode.Invalid : IsoCode.GetByCode(shortISO, true);
			}


		/// <summary>
		/// Save data or modified data.
		/// </summary>
		public void Save()
			{
			if (zdr.IsModified)
				{
				// The update matches only rows with the owner's current mode, so a row stored in
				// another mode is left unchanged.
				DbConnection.Current.nonquery(string.Format("UPDATE sprachtext SET aText=? WHERE TexteID={0} AND SprachID={1} AND eMehrsprachentextmodus = {2}",
						this.TexteID, this.SprachID, (int)this.mst.MehrsprachenTextModus), new Parameter("aText", this.mst.RtfModus ? this.Rtf : this.text));
				}
			}
		}
	}
