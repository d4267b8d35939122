/*
 * Describes MySQL schema objects so a database can be compared and updated. Each *_Paar or *_Pair
 * struct holds two definitions, N and A, of one kind plus a StatusTag, and the enums list column
 * types, engines, key and constraint kinds and comparison states. TableDef parses SHOW CREATE
 * TABLE text into field, key and constraint objects and writes CREATE, ALTER, DROP and RENAME
 * scripts back out. ViewDef does the same for views, cutting the text into tokens with Spliddor.
 * TabellenDef_Sur fills a TableDef from serialized data by reflection, after which
 * PostDeserialisiere rebuilds the members that are not serialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.Serialization;

namespace UpdateLibrary
{
	public struct Bedingung_Paar
	{
		public ConstraintDef N, A;
		public StatusTag Tag;
	}

	public enum ConType
	{
		Check = 0, Foreign = 1, Primary = 2, Unique = 3
	}


	public enum Datentyp
	{
		TinyInt = 0, SmallInt = 1, MediumInt = 2, Int = 3, BigInt = 4,
		Float = 5, Double = 6, Decimal = 7,
		Date = 8, Time = 9, DateTime = 10, TimeStamp = 11, Year = 12,
		Char = 13, VarChar = 14,
		TinyText = 15, Text = 16, MediumText = 17, LongText = 18,
		TinyBlob = 19, Blob = 20, MediumBlob = 21, LongBlob = 22,
	}


	public enum Engine
	{
		InnoDB, MyISAM, BDB, HEAP, ISAM, MERGE, MRG_MyISAM, ARCHIVE
	}


	public struct Feld_Paar
	{
		public FieldDef N, A;
		public StatusTag Tag;
	}


	public struct Funktion_Paar
	{
		public FunctionDef N, A;
		public StatusTag Tag;
	}


	public struct Index_Pair
	{
		public IndexDef N, A;
		public StatusTag Tag;
	}


	public enum Integrity
	{
		None = 0, Restrict = 1, Cascade = 2, SetNull = 3, SetDefault = 4
	}


	public enum KeyType
	{
		Unknown = 0, Primary = 1, Alternate = 2, Foreign = 3, Reference = 4, Unique = 5, Fulltext = 6, Index = 7
	}


	/// <summary>
	/// Values combine by OR: KeyIdx is 2|4 = 6 and Full is 1|2|4|8|16 = 31, so one value can mark
	/// several parts of a table.
	/// </summary>
	[Flags]
		public enum PaarStatus
	{
		None = 0, Fields = 1, Keys = 2, Indices = 4, Constr = 8, KeyIdx = Keys | Indices,
		Table = 16, Full = Fields | Keys | Indices | Constr | Table,
	}


	public struct Prozedur_Paar
	{
		public ProcedureDef N, A;
		public StatusTag Tag;
	}


	public enum Row_Format
	{
		Default = 0, Compressed = 1, Dynamic = 2, Fixed = 3
	}


	public struct Schlüssel_Paar
	{
		public KeyDef N, A;
		public StatusTag Tag;
	}

	public struct Sequence_Pair
	{
		public SequenceDef N, A;
		public StatusTag Tag;
	}

	/// <summary>
	/// Plain numbered values, not flags; LöschStatus still clears them bitwise, so Ren_Mdfy (7)
	/// with Modify (6) removed leaves 1, Checked.
	/// </summary>
	public enum StatusTag
	{
		None = 0, Checked = 1, Equal = 2, Not_Equal = 3, Add = 4, Drop = 5, Modify = 6, Ren_Mdfy = 7, Rename = 8, Updated = 9, Ignore = 10, Cstm = 11
	}

	[Serializable]
	public class TableDef
	{
		/// <summary>
		/// Static, so one builder is shared by every TableDef; Alter_Skript and Erstelle_Skript
		/// empty it first, so no text carries over between calls.
		/// </summary>
		[NonSerialized]
		static StringBuilder sb = new StringBuilder(512);

		/// <summary>
		/// These four arrays, engine, Charset, Collation and Name are the eight serialized members
		/// that TabellenDef_Sur expects for version 1; version 0 data lacks Collation.
		/// </summary>
		FieldDef[] fields;
		IndexDef[] indices;
		KeyDef[] keys;
		ConstraintDef[] constraints;

		public Engine engine;

		/// <summary>
		/// The non-serialized members below are derived from the arrays and are rebuilt by
		/// PostDeserialisiere.
		/// </summary>
		[NonSerialized]
		public SortedList<string, FieldDef> sl_fielddef;
		[NonSerialized]
		FieldDef autoinc;
		[NonSerialized]
		KeyDef primary;

		[NonSerialized]
		public SortedList<string, string> Field_Mapping;

		[NonSerialized]
		public List<string> constraintNames = new List<string>();

		[NonSerialized]
		public StatusTag Tag;

		[NonSerialized]
		public char stat = 'u';


		public string Charset   = "";
		public string Collation = "";
		public readonly string Name = "";
		[NonSerialized]
		public string Old_Name = "";

		public TableDef(string ErstelleDef)
		{
			Field_Mapping = new SortedList<string, string>(new StringIComparer<string>());
			Name = Baue(ErstelleDef);
		}


		public TableDef(DatabaseLibrary.DbConnection DBC, string Name)
		{
			System.Collections.IList liste;

			Field_Mapping = new SortedList<string, string>(new StringIComparer<string>());
			// Backticks in the name are doubled so it stays one quoted identifier, and a null name
			// becomes empty. Column 1 holds the CREATE statement, which may arrive as bytes and is
			// then decoded with the system default encoding.
			liste = DBC.getSingleRow_Raw("SHOW CREATE TABLE `" + (Name ?? "").Replace("`", "``") + "`");
			if (liste[1] is byte[])
			{
				using (StreamReader sr = new StreamReader(new MemoryStream((byte[])liste[1]), Encoding.Default))
				{
					this.Name = Baue(sr.ReadToEnd());
				}
			}
			else
				this.Name = Baue(liste[1].ToString());
		}

		public KeyDef Primary { get { return primary; } }
		public FieldDef AutoInc { get { return autoinc; } }
		public KeyDef[] Keys { get { return keys; } }
		public IndexDef[] Indices { get { return indices; } }
		public ConstraintDef[] Constraints { get { return constraints; } }
		public FieldDef[] Fields { get { return fields; } }


		/// <summary>
		/// Emits only the table options, e.g. "ALTER TABLE `t` ENGINE=InnoDB;", no column or key
		/// changes.
		/// </summary>
		public string Alter_Skript()
		{
			sb.Length = 0;
			sb.Append("ALTER TABLE `" + Name + "`");
			sb.Append(Gen_Skript());
			return sb.ToString();
		}


		/// <summary>
		/// Chooses by the upper-cased first word of each line; columns, keys and constraints gather
		/// in buffers of 256 entries and are then copied into arrays of exact size. Returns the
		/// name from the CREATE line. An unknown engine (#2), an INDEX line (#3) or a second
		/// primary key (#1) throws.
		/// </summary>
		string Baue(string SQL)
		{
			KeyDef[] i_key = new KeyDef[256];
			// No line produces an IndexDef, so indices is always empty after parsing.
			IndexDef[] i_idx = new IndexDef[0];
			FieldDef[] i_fld = new FieldDef[256];
			ConstraintDef[] i_knstr = new ConstraintDef[256];

			int i_key_cnt = 0;
			int i_fld_cnt = 0;
			int i_knstr_cnt = 0;

			string[] temp = SQL.Split('\n');
			char[] fieldjunk = new char[] { ',', '\r' };
			string one_or_two;
			string p_name = "";

			for (int i = 0; i < temp.Length; i++)
			{
				// Removes the comma that ends column and key lines, and any '\r'.
				temp[i] = temp[i].Trim().TrimEnd(fieldjunk);
				if (temp[i] == "")
					continue;

				string[] communique = temp[i].Split(' ');
				one_or_two = communique[0].ToUpper();

				switch (one_or_two)
				{
					case "CHECK":
						continue;
					case "":
						continue;
					case "CREATE":
						// For "CREATE TABLE `t` (" the third word "`t`" is the name; a '(' stuck
						// to it is trimmed.
						p_name = Toolz.Säuberer(communique[2].TrimEnd('('));
						continue;
					// For ") ENGINE=InnoDB AUTO_INCREMENT=5 DEFAULT CHARSET=utf8 COLLATE=utf8_bin"
					// x walks the words in this fixed order: the engine is InnoDB, AUTO_INCREMENT
					// and DEFAULT are skipped, Charset becomes utf8 and Collation utf8_bin, both
					// cut from the word in its original case. The spelling "CHARACTER SET=utf8"
					// skips one extra word.
					case ")":
						// Der noch verbliebene Rest sind Tabellenoptionen.
						int x = 1;
						string temp2 = communique[x].ToUpper();
						if (temp2.StartsWith("ENGINE") || temp2.StartsWith("TYPE"))
						{
							temp2 = temp2.Remove(0, temp2.IndexOf('=') + 1).Trim();
							try
							{
								// Parsing ignores case, so "INNODB" gives Engine.InnoDB; a name
								// not in Engine throws TABLE error #2.
								engine = (Engine)Enum.Parse(typeof(Engine), temp2, true);
							}
							catch { throw new Exception("TABLE error #2.(" + temp2 + ")"); }
							// x only advances when another word follows, so on the last word temp2
							// stays unchanged and the later tests find no match.
							if (communique.Length - 1 > x)
								x++;
							temp2 = communique[x].ToUpper();
						}
						if (temp2.StartsWith("AUTO_INCREMENT"))
						{
							x++;
							temp2 = communique[x].ToUpper();
						}
						if (temp2.StartsWith("DEFAULT"))
						{
							x++;
							temp2 = communique[x].ToUpper();
						}
						if (temp2.StartsWith("CHARSET"))
						{
							Charset = communique[x].Remove(0, temp2.IndexOf('=') + 1).Trim();
							if (communique.Length - 1 > x)
								x++;
							temp2 = communique[x].ToUpper();
						}
						else if (temp2.StartsWith("CHARACTER"))
						{
							x++;
							Charset = communique[x].Remove(0, communique[x].IndexOf('=') + 1).Trim();
							if (communique.Length - 1 > x)
								x++;
							temp2 = communique[x].ToUpper();
						}
						if (temp2.StartsWith("COLLATE"))
						{
							Collation = communique[x].Remove(0, temp2.IndexOf('=') + 1).Trim();
							if (communique.Length - 1 > x)
								x++;
							temp2 = communique[x].ToUpper();
						}
						break;
					case "INDEX":
						throw new Exception("TABLE error #3.");
					case "UNIQUE":
					case "PRIMARY":
					case "KEY":
					case "FULLTEXT":
						// KeyDef reads the whole line; the first primary key is kept in primary, a
						// second aborts the parse.
						i_key[i_key_cnt] = new KeyDef(this, temp[i]);
						if (i_key[i_key_cnt].KeyType == KeyType.Primary)
							if (primary == null)
								primary = i_key[i_key_cnt];
							else
								throw new Exception("TABLE error #1.");
						i_key_cnt++;
						break;
					case "FOREIGN":
					case "CONSTRAINT":
						// ConstraintDef gets the words of the line rather than the joined text.
						i_knstr[i_knstr_cnt] = new ConstraintDef(this, communique);
						i_knstr_cnt++;
						break;
					default:
						// Any other first word is taken as a column; if several report Auto_Inc,
						// the last one is kept.
						i_fld[i_fld_cnt] = new FieldDef(communique);
						if (i_fld[i_fld_cnt].Auto_Inc)
							autoinc = i_fld[i_fld_cnt];
						i_fld_cnt++;
						break;
				}
			}

			fields = new FieldDef[i_fld_cnt];
			Array.Copy(i_fld, fields, i_fld_cnt);
			// SortedList.Add throws on a duplicate key, so two columns with equal names under
			// StringIComparer make the parse fail.
			sl_fielddef = new SortedList<string, FieldDef>(fields.Length, new StringIComparer<string>());
			foreach (FieldDef fd in fields)
				sl_fielddef.Add(fd.Name, fd);
			indices = i_idx;
			keys = new KeyDef[i_key_cnt];
			Array.Copy(i_key, keys, i_key_cnt);
			// Update_FeldeRef runs only after sl_fielddef is filled; PostDeserialisiere keeps the
			// same order.
			foreach (KeyDef ke in keys)
				ke.Update_FeldeRef();
			constraints = new ConstraintDef[i_knstr_cnt];
			Array.Copy(i_knstr, constraints, i_knstr_cnt);
			return p_name;
		}


		public string Drop_Skript()
		{
			return ("DROP TABLE `" + Name + "`;");
		}


		/// <summary>
		/// Each field and key script is taken to end with ",\r\n", which is why the character three
		/// from the end is the comma to drop before ')'. Keys are marked Checked as they are
		/// written.
		/// </summary>
		public string Erstelle_Skript()
		{
			sb.Length = 0;
			sb.Append("CREATE TABLE `" + Name + "` (\r\n");
			foreach (FieldDef fd in Fields)
				sb.Append(fd.Erstelle_Skript());
			foreach (KeyDef key in Keys)
			{
				sb.Append(key.Erstelle_Skript());
				key.Tag = StatusTag.Checked;
			}
			sb.Remove(sb.Length - 3, 1);    // Remove the last ',' from the key listing.
			sb.Append(')');

			sb.Append(Gen_Skript());
			return sb.ToString();
		}


		/// <summary>
		/// E.g. " ENGINE=InnoDB DEFAULT CHARACTER SET=utf8 COLLATE=utf8_bin;"; an empty Charset or
		/// Collation leaves its clause out.
		/// </summary>
		public string Gen_Skript()
		{
			string theSkript = " ENGINE=" + engine.ToString();
			if (Charset != "")
				theSkript += " DEFAULT CHARACTER SET=" + Charset;
			if (Collation != "")
				theSkript += " COLLATE=" + Collation;
			theSkript += ';';
			return theSkript;
		}


		/// <summary>
		/// Löscht bitweise alle relevanten Eintragungen im Status Tag
		/// </summary>
		/// <param name="ST">»StatusTag«<br />
		/// das explizit behandelt gelöscht werden soll.</param>
		public void LöschStatus(StatusTag ST)
		{
			Tag &= ~ST;
		}


		/// <summary>
		/// Deserialization runs no constructors or field initializers, so every [NonSerialized]
		/// member, constraintNames included, is null here. They are recreated: the lookup lists,
		/// autoinc, primary and the tabdef back references of keys and constraints.
		/// </summary>
		internal void PostDeserialisiere()
		{
			Old_Name = "";
			stat = 'u';

			Field_Mapping = new SortedList<string, string>(new StringIComparer<string>());
			sl_fielddef = new SortedList<string, FieldDef>(fields.Length, new StringIComparer<string>());
			foreach (FieldDef fd in fields)
			{
				fd.stat = 'u';
				sl_fielddef.Add(fd.Name, fd);
				if (fd.Auto_Inc)
					autoinc = fd;
			}
			foreach (KeyDef key in keys)
			{
				key.tabdef = this;
				if (key.KeyType == KeyType.Primary)
					primary = key;
			}
			foreach (KeyDef key in keys)
				key.Update_FeldeRef();
			foreach (ConstraintDef cd in constraints)
				cd.tabdef = this;
			constraintNames = new List<string>();
		}


		/// <summary>
		/// Clears comparison state on the table and every member so the definitions can be compared
		/// again; the null checks allow arrays that were never filled.
		/// </summary>
		public void Reset()
		{
			Old_Name = "";
			Tag = StatusTag.None;
			if (primary != null) primary.Tag = StatusTag.None;
			if (autoinc != null) autoinc.Tag = StatusTag.None;
			if (fields != null)
				foreach (FieldDef fld in fields)
				{
					fld.Tag = StatusTag.None;
					fld.Old_Name = "";
					fld.stat = 'u';
				}
			if (keys != null)
				foreach (KeyDef key in keys)
					key.Tag = StatusTag.None;
			if (indices != null)
				foreach (IndexDef i in indices)
					i.Tag = StatusTag.None;
			if (constraints != null)
				foreach (ConstraintDef cd in constraints)
					cd.Tag = StatusTag.None;
		}


		/// <summary>
		/// Returns "" when Old_Name equals Name, otherwise e.g. "RENAME TABLE `a` TO `b`;".
		/// </summary>
		public string Umbenennen_Skript()
		{
			if (Old_Name == Name)
				return "";
			return "RENAME TABLE `" + Old_Name + "` TO `" + Name + "`;";
		}
	}



	/// <summary>
	/// Surrogate that sets a TableDef's fields by name from serialized entries; Version sets how
	/// many entries are required.
	/// </summary>
	public class TabellenDef_Sur : ISerializationSurrogate
	{
		/// <summary>
		/// a_fi and ht are built on first use and kept, so later objects reuse the name lookup.
		/// </summary>
		System.Reflection.FieldInfo[] a_fi;
		Dictionary<string, System.Reflection.FieldInfo> ht;
		TableDef td;

		internal byte Version;

		public TabellenDef_Sur(byte Version)
		{
			this.Version = Version;
		}


		public void GetObjectData(object Obj, SerializationInfo Info, StreamingContext Context)
		{ }


		public object SetObjectData(object Obj, SerializationInfo Info, StreamingContext Context, ISurrogateSelector Selector)
		{
			// Weist die gespeicherten Werte den entsprechenden Feldern des Objekts zu.
			SerializationInfoEnumerator e;
			SerializationEntry se;
			System.Reflection.FieldInfo fi;
			int i;

			td = Obj as TableDef;
			if (a_fi == null)
				a_fi = typeof(TableDef).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (ht == null)
				ht = new Dictionary<string, System.Reflection.FieldInfo>(a_fi.Length);

			// Version 0 data has 7 entries and version 1 has 8; any other Version skips the count
			// check. No initializer runs, so version 0 would leave Collation null and Gen_Skript
			// would append " COLLATE="; that is why it is set to "" after the loop.
			if (Version == 0)
			{
				//look if there's a sufficient number of serialised pieces of information in the file
				if (Info.MemberCount != 7)
					throw new SerializationException("TableDef V0: 7 Member erwartet und " + Info.MemberCount.ToString() + " Member übergeben.");
			}
			else if (Version == 1)
			{
				if (Info.MemberCount != 8)
					throw new SerializationException("TableDef V1: 8 Member erwartet und " + Info.MemberCount.ToString() + " Member übergeben.");
			}

			// Each entry name is matched ordinally against TableDef's fields once, then cached; an
			// unknown name aborts. Reflection also assigns readonly fields such as Name.
			e = Info.GetEnumerator();
			while (e.MoveNext())
			{
				se = e.Current;

				// Das `FieldInfo'-setzen des TableDef mit passendem Namen.
				if (!ht.TryGetValue(se.Name, out fi))
				{
					fi = null;
					for (i = 0; i < a_fi.Length; i++)
						if (string.CompareOrdinal(se.Name, a_fi[i].Name) == 0)
						{
							ht.Add(se.Name, a_fi[i]);
							fi = a_fi[i];
							break;
						}
					if (fi == null)
						throw new SerializationException("TableDef V0: der Member '" + se.Name + "' ist nicht vorhanden.");
				}

				// Das Objekt kennt das Feld, die Daten können also zugewiesen werden.
				fi.SetValue(td, se.Value);
			}

			// "Version 0" has no collation.
			if (Version == 0)
				td.Collation = "";

			return null;
		}
	}


	[Serializable]
	public class ViewDef
	{
		/// <summary>
		/// Shared by all ViewDef instances; Erstelle_Skript empties it before each use.
		/// </summary>
		[NonSerialized]
		static StringBuilder sb = new StringBuilder(512);

		public string algorithm = "";
		public string check_option = "";
		public string definer = "";
		public string definition = "";
		public readonly string Name = "";
		public string security_type = "";
		[NonSerialized]
		public StatusTag Tag;


		public ViewDef(string ErstelleDef)
		{
			Name = Baue(ErstelleDef);
		}


		public ViewDef(DatabaseLibrary.DbConnection DBC, string Name)
		{
			System.Collections.IList liste;

			// As for tables: backticks doubled, and column 1 holds the CREATE VIEW text, possibly
			// as bytes in the default encoding.
			liste = DBC.getSingleRow_Raw("SHOW CREATE VIEW `" + (Name ?? "").Replace("`", "``") + "`");
			if (liste[1] is byte[])
			{
				MemoryStream ms = new MemoryStream((byte[])liste[1]);
				StreamReader sr = new StreamReader(ms, Encoding.Default);
				this.Name = Baue(sr.ReadToEnd());
				sr.Close();
				ms.Close();
			}
			else
				this.Name = Baue(liste[1].ToString());
		}


		public string Alter_Skript()
		{
			return Erstelle_Skript("ALTER");
		}


		/// <summary>
		/// Works on Spliddor tokens and splits each at '='. E.g. CREATE ALGORITHM=UNDEFINED
		/// DEFINER=`u`@`%` SQL SECURITY DEFINER VIEW `v` AS select 1 gives algorithm UNDEFINED,
		/// definer `u`@`%`, security_type DEFINER, the name from `v` via Säuberer, and definition
		/// "select 1".
		/// </summary>
		string Baue(string SQL)
		{
			int mode = 0;
			string[] temp = Spliddor(SQL, 0);
			string[] communique;
			string one_or_two;
			string p_name = "";

			for (int i = 0; i < temp.Length; i++)
			{
				communique = temp[i].Split('=');
				one_or_two = communique[0].ToUpper();
				switch (one_or_two)
				{
					case "CREATE":
						continue;
					case "ALGORITHM":
						algorithm = communique[1].ToUpper();
						continue;
					case "DEFINER":
						definer = communique[1];
						continue;
					case "SQL":
						// Skips SECURITY and takes the word after it, e.g. DEFINER or INVOKER.
						i += 2;
						security_type = temp[i].ToUpper();
						continue;
					case "VIEW":
						i++;
						p_name = Toolz.Säuberer(temp[i]);
						continue;
					case "AS":
						int der;
						i++;
						// When WITH stands three or four tokens from the end, the token after it
						// becomes check_option and the trailing tokens stay out of the definition;
						// "... WITH CASCADED CHECK OPTION" gives CASCADED.
						if (string.Compare(temp[temp.Length - 3], "WITH", true) == 0)        //"LOCAL CHECK OPTION"
							der = 3;
						else if (string.Compare(temp[temp.Length - 4], "WITH", true) == 0)        //"CASCADED CHECK OPTION"
							der = 4;
						else
							der = 0;
						if (der != 0)
							check_option = temp[temp.Length - der + 1].ToUpper();

						for (int j = i; j < temp.Length - der; j++)
							if (j == i)
								definition = temp[j];
							else
								definition += ' ' + temp[j];
						// Everything after AS has been used, so the outer loop ends here.
						i = temp.Length;
						break;
					default:
						mode++;
						break;
				}
			}
			return p_name;
		}


		/// <summary>
		/// Writes one clause per line; DEFINER, SQL SECURITY and the CHECK OPTION clause are left
		/// out when empty. Modus is the leading keyword, CREATE or ALTER.
		/// </summary>
		public string Erstelle_Skript(string Modus)
		{
			sb.Length = 0;
			sb.Append(Modus + "\r\n");
			sb.Append("  ALGORITHM=" + algorithm + "\r\n");
			if (definer != "")
				sb.Append("  DEFINER=" + definer + "\r\n");
			if (security_type != "")
				sb.Append("  SQL SECURITY " + security_type + "\r\n");
			sb.Append("  VIEW `" + Name + "` AS\r\n");
			sb.Append("  " + definition + "\r\n");
			if (check_option != "")
				sb.Append("  WITH " + check_option + " CHECK OPTION");
			return sb.Append(';').ToString();
		}


		public string ErstelleSkript()
		{
			return Erstelle_Skript("CREATE");
		}


		public string Lösch_Skript()
		{
			return "DROP VIEW `" + Name + "`;";
		}


		/// <summary>
		/// Löscht bitweise alle relevanten Eintragungen im Status Tag
		/// </summary>
		/// <param name="ST">»StatusTag«<br />
		/// das explizit behandelt gelöscht werden soll.</param>
		public void LöschStatus(StatusTag ST)
		{
			Tag &= ~ST;
		}


		public void Reset()
		{
			Tag = StatusTag.None;
		}

		/// <summary>
		/// <p>Teilt MSQL-Statements in einzelne Teile auf.</p>
		/// <p>Regelsätze:</p>
		/// <ol>
		///   <li>Trennung durch ';' und '\n', aber nur außerhalb von Anführungszeichen.</li>
		///   <li>Trennung durch ' ' und '\t', aber nur außerhalb von Anführungszeichen und tiefer geschachtelten Klammern.</li>
		///   <li>Klammern, die tiefer als »Klammern« geschachtelt sind, bleiben mit ihrem Inhalt ein Element.</li>
		///   <li>Es dürfen keine geleeren Elemente in die Kollektion eingesetzt werden.</li>
		///   <li>Mehrere aufeinanderfolgende '\n' werden in ein Einzelnes umgewandelt.</li>
		/// </ol>
		/// </summary>
		/// <param name="S">String</param>
		/// <param name="Klammern">Int32<br />
		/// Die Menge an Klammern innerhalb dieser Zeichenfolge.</param>
		public static string[] Spliddor(string S, int Klammern)
		{
			// weiche is true inside quotes, one flag for `, ' and "; epigrammatisch is the current
			// bracket depth.
			bool weiche = false;
			int epigrammatisch = 0;
			System.Collections.ArrayList ärayList = new System.Collections.ArrayList();
			StringBuilder akkumuliere = new StringBuilder(S.Length);

			// Dropping '\r' and collapsing repeated '\n' leaves single newlines: "a\r\n\r\nb"
			// becomes "a\nb".
			S = S.Replace("\r", "");
			int vorSäuberung;
			do
			{
				vorSäuberung = S.Length;
				S = S.Replace("\n\n", "\n");
			} while (vorSäuberung != S.Length);
			for (int piñata = 0; piñata < S.Length; piñata++)
			{
				char molekül = S[piñata];
				// A backslash and the next character are copied unchanged, so an escaped quote
				// does not toggle weiche and an escaped separator does not split.
				if (molekül == '\\')
				{// Schutz von Sonderzeichen.
					akkumuliere.Append(molekül);
					piñata++;
					akkumuliere.Append(S[piñata]);
				}
				else if (molekül == '\n' || molekül == ';')
				{// Trennung in Grundblöcke.
					// A newline or ';' ends the current element and stays at its end; with an
					// empty accumulator it falls through and is appended, starting the next
					// element.
					if (!weiche
						&& akkumuliere.Length > 0)
					{
						akkumuliere.Append(molekül);
						ärayList.Add(akkumuliere.ToString());
						akkumuliere.Length = 0;
						continue;
					}
				}
				// With Klammern 0, "a (b c) d" yields "a", "(b c)" and "d": the '(' takes the
				// depth above the limit, so it and all up to the matching ')' accumulate into one
				// element.
				if (molekül == '(' && !weiche)
				{// Kein Text UND Öffner.
					if (epigrammatisch <= Klammern && akkumuliere.Length > 0)
					{// Wenn zuvor ein Element vorhanden ist.
						ärayList.Add(akkumuliere.ToString());
						akkumuliere.Length = 0;
					}
					epigrammatisch++;
					if (epigrammatisch <= Klammern)
						ärayList.Add(molekül.ToString());
					else
						akkumuliere.Append(molekül);
				}
				else if (molekül == ')' && !weiche)
				{// Kein Text UND Schliesser.
					if (epigrammatisch <= Klammern)
					{// Eigene Klammern und Wortblöcke.
						if (akkumuliere.Length > 0)
							ärayList.Add(akkumuliere.ToString());
						ärayList.Add(molekül.ToString());
					}
					else
					{
						akkumuliere.Append(molekül);
						// The ')' that brings the depth back to the limit completes the grouped
						// element.
						if (epigrammatisch - 1 <= Klammern)
						{// Reinen Wortblock.
							ärayList.Add(akkumuliere.ToString());
							akkumuliere.Length = 0;
						}
					}
					epigrammatisch--;
				}
				else if (molekül == ' ' || molekül == '\t')
				{
					if (weiche
						|| epigrammatisch > Klammern)
						akkumuliere.Append(molekül);
					else if (akkumuliere.Length > 0)
					{
						ärayList.Add(akkumuliere.ToString());
						akkumuliere.Length = 0;
					}
				}
				else
				{
					if ((molekül == '`') || (molekül == '\'') || (molekül == '\"'))
						weiche = !weiche;
					akkumuliere.Append(molekül);
				}
			}
			if (akkumuliere.Length > 0)
				ärayList.Add(akkumuliere.ToString());

			// An element starting with '\n' hands that newline to the element before it, and
			// elements left empty are dropped.
			int i = 0;
			string[] t = new string[ärayList.Count];
			for (int l = 0; l < ärayList.Count; l++)
			{
				string s = (string)ärayList[l];
				if (s.StartsWith("\n"))
				{
					if (i > 0)
						t[i - 1] += '\n';
					s = s.TrimStart(new char[] { '\n' });
				}
				if (s != "")
				{
					t[i] = s;
					i++;
				}
			}
			// A shorter copy is made only when elements were dropped.
			if (ärayList.Count == i)
				return t;

			string[] q = new string[i];
			Array.Copy(t, 0, q, 0, i);
			return q;
		}
	}
}
