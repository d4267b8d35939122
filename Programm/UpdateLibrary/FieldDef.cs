/*
 * Turns one MySQL column definition, already split into tokens, into a type, option flags and
 * strings, and writes it back as column clauses for CREATE, ADD COLUMN, MODIFY COLUMN, CHANGE
 * COLUMN and DROP COLUMN. The create, add, modify and rename methods clear a static StringBuilder
 * shared by all instances and write their own prefix. Gen_Script then appends the options and
 * returns the text. FeldDef_Surrogate fills a FieldDef during deserialization by matching each
 * stored member name to a field through reflection.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace UpdateLibrary
{
	#region Auswertung [FIELD]
/*
 erlaubte Tokens:
			 <rname> <type> [NATIONAL] [BINARY] [UNSIGNED] [ZEROFILL] [CHARACTER SET <charset>] [COLLATE <collation>] [NOT NULL] [AUTO_INCREMENT] [DEFAULT <sdefault> ...],
*/
	#endregion

	[Serializable]
	public class FieldDef
	{
		public readonly string Name;
		public          string Type;
		[NonSerialized] public char   stat = 'u';

		public bool Auto_Inc;
		public bool Binary;
		public bool Not_Null;
		public bool Unsigned;
		public bool Zerofill;

		public string Default     = "";
		public string Charset     = "";
		public string Collation   = "";
		[NonSerialized] public StatusTag Tag;
		[NonSerialized] public string Old_Name = "";

		/// <summary>
		/// Def[0] is the column name, and the first non-empty token after it is the type. Every
		/// later token must be one of the keywords below or a value one of them consumes; a
		/// definition with no type token fails with an index error.
		/// </summary>
		public FieldDef(string[] Def)
		{
			int i = Def.Length-1;

			// A trailing comma on the last token is dropped so it cannot end up in the type, a
			// default or a keyword test.
			Def[i] = Def[i].TrimEnd(',');

			Name = Toolz.Säuberer(Def[0]);

			int idef = 1;
			for (;Def[idef]=="";idef++);
			Type = Def[idef];
			idef++;

			string keyword;

			// Set by NOT and never reset, so NULL counts as NOT NULL only after a NOT; a bare NULL
			// is accepted and ignored.
			bool nk=false;

			for (;idef<=i;idef++)
			{
				keyword = Def[idef].ToUpper();
				switch (keyword)
				{
					case ""			: continue;	// null Element überspringen
					case "NATIONAL"	: continue;
					case "UNSIGNED"	: Unsigned=true; continue;
					case "BINARY"	: Binary=true; continue;
					case "ZEROFILL"	: Zerofill=true; continue;
					// DEFAULT takes every remaining token, joined by single spaces: DEFAULT
					// followed by 'x and y' gives the default 'x y'. Any option written after
					// DEFAULT becomes part of the default value.
					case "DEFAULT"	: idef++; Default = Def[idef];
						while (idef < i)
							Default = Default + " " + Def[++idef];
						continue;
					case "NOT"		: nk=true; continue;
					case "NULL"		: if (!nk) continue; Not_Null=true; continue;
					case "AUTO_INCREMENT" : Auto_Inc=true; continue;
					// CHARACTER without SET after it is passed over alone; otherwise both words
					// are skipped and the token after SET becomes Charset.
					case "CHARACTER": if (Def[idef+1].ToUpper() != "SET") continue;
						idef+=2; Charset = Def[idef]; continue;
					case "COLLATE"	: Collation = Def[++idef]; continue;
			
					// Any other word, including a second type token, rejects the whole definition.
					default :	throw new Exception("FIELD error #1. [Token:"+keyword+"]");	// Fehlerhafte Definition
				}
			}


			// Requires that the loop ended exactly one past the last token.
			if (idef != i+1)
				throw new Exception("FIELD error #2.");	// Fehlerhafte Definition
		}

		/// <summary>
		/// One buffer for all instances, so script calls must not interleave.
		/// </summary>
		[NonSerialized]
		private static StringBuilder sb = new StringBuilder(128);

		public string Erstelle_Skript()
		{
			sb.Length=0;

			sb.Append("  `").Append(Name).Append("` ").Append(Type);

			return Gen_Script();
		}


		public string FügeHinzu_Skript()
		{
			sb.Length=0;

			sb.Append("  ADD COLUMN `").Append(Name).Append("` ").Append(Type);

			return Gen_Script();
		}

		/// <summary>
		/// Appends options in a fixed order after the caller's prefix: UNSIGNED, BINARY, ZEROFILL,
		/// CHARACTER SET, COLLATE, NOT NULL, DEFAULT, AUTO_INCREMENT, then a comma and CRLF. Empty
		/// strings mean unset. For name id, type int(11), Unsigned, Not_Null and Auto_Inc,
		/// Erstelle_Skript returns "  `id` int(11) UNSIGNED NOT NULL AUTO_INCREMENT,\r\n".
		/// </summary>
		private string Gen_Script()
		{
			if (Unsigned)		sb.Append(" UNSIGNED");
			if (Binary)			sb.Append(" BINARY");
			if (Zerofill)		sb.Append(" ZEROFILL");

			if (Charset != "")	sb.Append(" CHARACTER SET ").Append(Charset);
			if (Collation != "")sb.Append(" COLLATE ").Append(Collation);

			if (Not_Null)		sb.Append(" NOT NULL");

			if (Default != "")	sb.Append(" DEFAULT ").Append(Default);

			if (Auto_Inc)		sb.Append(" AUTO_INCREMENT");

			sb.Append(",\r\n");

			return sb.ToString();
		}

		public string Lösche_Skript()
		{
			return "  DROP COLUMN `"+Name+"`,\r\n";
		}

		public string Modifiziere_Skript()
		{
			sb.Length=0;

			sb.Append("  MODIFY COLUMN `").Append(Name).Append("` ").Append(Type);

			return Gen_Script();
		}

		public string Umbennen_Skript()
		{
			sb.Length=0;

			// An unchanged name yields an empty string. Old_Name is not set anywhere in this
			// class, so it must be filled before the call.
			if (Old_Name==Name)
				return "";

			sb.Append("  CHANGE COLUMN `").Append(Old_Name).Append("` `").Append(Name).Append("` ").Append(Type);

			return Gen_Script();
		}

	}

	/// <summary>
	/// Version is 0 unless set, and it selects the extra checks for old data.
	/// </summary>
	public class FeldDef_Surrogate : ISerializationSurrogate
	{
		public void GetObjectData(Object Obj, SerializationInfo Info, StreamingContext Context)
		{
		}

		System.Reflection.FieldInfo[]    a_fi;
		System.Collections.Hashtable     ht;
		FieldDef  fd;
		internal int Version;

		public Object SetObjectData (Object Obj, SerializationInfo Info, StreamingContext Context, ISurrogateSelector Selector)
		{
			fd = Obj as FieldDef;
			// The field list and the name-to-field cache are built on the first call and reused
			// for every later object.
			if (a_fi == null)
				a_fi = typeof(FieldDef).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			if (ht == null)
				ht = new System.Collections.Hashtable(a_fi.Length);

			// Version 0 data must carry exactly 9 members, one fewer than the 10 serializable
			// fields of FieldDef.
			if (Version == 0 && Info.MemberCount != 9)
				throw new SerializationException("FieldDef V0: 9 Member erwartet und "+Info.MemberCount.ToString()+" Member übergeben.");

			System.Reflection.FieldInfo fi;
			foreach (SerializationEntry se in Info)
			{
				if (ht.ContainsKey(se.Name))
					fi = (System.Reflection.FieldInfo)ht[se.Name];
				else
				{
					fi = null;
					for (int i=0; i<a_fi.Length; i++)
					{
						// Member and field names must match exactly, case included.
						if ( string.CompareOrdinal(se.Name, a_fi[i].Name) != 0)	// keine Ähnlichkeit
							continue;

						ht.Add (se.Name, a_fi[i]);	// Feld in die HashTable aufnehmen
						fi = a_fi[i];
						break;
					}

					if (fi == null)
						throw new SerializationException("FieldDef V0: der Member '"+se.Name+"' ist nicht vorhanden.");

				}
				// Reflection also writes the readonly Name.
				fi.SetValue(fd, se.Value);
			}

			// For Version 0, Collation is forced to "", so Gen_Script's empty-string test treats
			// it as unset.
			if (Version == 0)
				fd.Collation = "";

			// Returning null makes the formatter keep the object passed in as Obj.
			return null;
		}
	}
}
