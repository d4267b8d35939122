/*
 * Parses one MySQL key clause into a key type, an optional name and its column list, and writes it
 * back as create, add, drop or modify clauses. The script methods share a static StringBuilder.
 * Modifiziere_Skript depends on Lösche_Script leaving its DROP clause in that buffer before the
 * ADD clause is appended. Update_FeldeRef links each column to the matching FieldDef of the owning
 * table.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace UpdateLibrary
{
	#region Auswertung [KEY]
/*
zu erkennen:
{PRIMARY|UNIQUE|FULLTEXT} KEY [<key_name>] (<cols>)		Primary:=PRIMARY, Unique:=UNIQUE, Fulltext:=FULLTEXT
KEY [<key_name>] (<cols>)									Alternate:=KEY
INDEX [<key_name>] (<cols>)									Index:=INDEX
*/
	#endregion
	[Serializable]
	public class KeyDef
	{
		public readonly string   Name;
		public readonly string[] Columns;
		public readonly string   Columns_Str;

		public KeyType   KeyType;
		[NonSerialized] public StatusTag Tag;

		[NonSerialized] internal TableDef   tabdef;
		[NonSerialized] internal FieldDef[] ref_fields;

		/// <summary>
		/// Definition has the form [PRIMARY|UNIQUE|FULLTEXT] KEY|INDEX [name] (cols). Only the
		/// first three letters are compared case-insensitively, and a definition shorter than three
		/// characters throws.
		/// </summary>
		public KeyDef(TableDef Tabellen_def, string Definition)
		{
			tabdef = Tabellen_def;

			string s;
			int i;
			string[] slist = new string[64];

			s = Definition.Trim();

			string cmp = s.Substring(0,3).ToUpper();
			switch (cmp)
			{
				// The three letters choose the type, and the whole word is cut off, so "PRIMARY
				// KEY (id)" leaves "KEY (id)".
				case "PRI":	KeyType = KeyType.Primary; s = s.Remove(0, 7).TrimStart( Array.Empty<char>() ); break;
				case "UNI":	KeyType = KeyType.Unique; s = s.Remove(0, 6).TrimStart( Array.Empty<char>() ); break;
				case "FUL":	KeyType = KeyType.Fulltext; s = s.Remove(0, 8).TrimStart( Array.Empty<char>() ); break;
			}

			if (s.IndexOf("KEY") == 0)
			{
				// KEY and INDEX set the type only when no leading word did, so PRIMARY KEY stays
				// Primary.
				if (KeyType == KeyType.Unknown)
					KeyType = KeyType.Alternate;
				s = s.Remove(0, 3).TrimStart( Array.Empty<char>() );
			}
			else if (s.IndexOf("INDEX") == 0)
			{
				if (KeyType == KeyType.Unknown)
					KeyType = KeyType.Index;
				s = s.Remove(0, 5).TrimStart( Array.Empty<char>() );
			}

			if ((i = s.IndexOf('(')) == -1)	// keine Felder angegeben !
				throw new Exception("KEY error #1.");	// Fehlerhafte Definition

			// Anything between the keyword and '(' is the key name. When '(' comes first, as in
			// PRIMARY KEY (id), the name stays empty.
			if ( i > 0)
			{
				Name = Toolz.Säuberer( s.Substring(0, i).Trim() );
				s = s.Remove(0, i);
			}
			else
				Name = "";

			if ((i=s.IndexOf(')')) == -1)	// keine Felder angegeben !
				throw new Exception("KEY error #2.");	// Fehlerhafte Definition

			// Strips only the outer parentheses.
			s = s.Substring(1, s.Length - (s.EndsWith(")") ? 2 : 1));


			// Splits the column text at commas into slist, which holds at most 64 entries. Only
			// the part before a prefix length goes through Toolz.Säuberer.
			int ci=0;

			do
			{
				i = s.IndexOf(',');
				if (i > -1)
				{
					cmp = s.Substring(0, i);
					s = s.Remove(0, i+1 );
				}
				else
					cmp = s;
				// A prefix length stays behind the cleaned name: "`c`(10)" gives "c(10)".
				int klammer = cmp.IndexOf('(');
				slist[ci] = klammer > 0 ? Toolz.Säuberer(cmp.Substring(0, klammer)) + cmp.Substring(klammer) : Toolz.Säuberer(cmp);
				ci++;
			}while (i > -1);
	
			Columns = new string[ci];
			Array.Copy(slist, Columns, ci);
	
	
			// Each column is followed by a dot: columns a and b(10) give "a.b(10).".
			Columns_Str="";
			foreach (string c in Columns)
			{
				Columns_Str = Columns_Str + c + ".";
			}
		}

		[NonSerialized]
		private static StringBuilder sb = new StringBuilder(128);

		public string Erstelle_Skript()
		{
			sb.Length = 0;

			sb.Append("  ");

			return Gen_Skript();
		}

		public string FügeHinzu_Skript()
		{
			sb.Length = 0;

			sb.Append("  ADD ");

			return Gen_Skript();
		}

		/// <summary>
		/// Writes the type word, KEY, the optional quoted name and the quoted columns, then turns
		/// the last ',' into ')'. Alternate and Index keys both come out as plain KEY. Unique key u
		/// on a and b(10) gives "UNIQUE KEY `u` (`a`,`b`(10)),\r\n".
		/// </summary>
		private string Gen_Skript()
		{
			if (KeyType == KeyType.Primary)
				sb.Append("PRIMARY ");
			else if (KeyType == KeyType.Unique)
				sb.Append("UNIQUE ");
			else if (KeyType == KeyType.Fulltext)
				sb.Append("FULLTEXT ");

			sb.Append("KEY ");
			if (Name != "")
				sb.Append("`"+Name+"` ");

			sb.Append('(');

			foreach (string s in Columns)
			{
				// A prefix length stays outside the quotes: "c(10)" gives `c`(10).
				sb.Append(s.IndexOf('(') > 0 ? "`" + s.Insert(s.IndexOf('('), "`") + "," : "`"+s+"`,");
			}

			sb[sb.Length-1] = ')';
			sb.Append(",\r\n");

			return sb.ToString();
		}

		public string Lösche_Script()
		{
			sb.Length=0;
			if (Tag == StatusTag.Modify)
				sb.Append("  /* M */ DROP ");
			else
				sb.Append("  DROP ");

			if (KeyType == KeyType.Primary)
				sb.Append("PRIMARY ");

			sb.Append("KEY");
			if (Name != "")
				sb.Append(" `"+Name+"`");
			sb.Append(",\r\n");

			return sb.ToString();
		}

		public string Modifiziere_Skript()
		{
			Lösche_Script();

			sb.Append("  ADD ");

			return Gen_Skript();
		}

		/// <summary>
		/// Needs tabdef, which the constructor sets and serialization skips. Columns are looked up
		/// without their prefix length. A missing column fails a Trace assertion and is skipped, so
		/// later matches move forward and the array's tail stays null.
		/// </summary>
		internal void Update_FeldeRef()
		{
			ref_fields = new FieldDef[Columns.Length];

			int s_i=0;
			int i;

			foreach (string c in Columns)
			{
				i = tabdef.sl_fielddef.IndexOfKey(c.Split('(')[0]);
				if (i > -1)
				{
					ref_fields[s_i] = tabdef.sl_fielddef.Values[i];
					s_i++;
				}
				else
				{
					Trace.Assert(false, "KeyDef.Update_FieldRef: RefField "+c+" not found !");
				}
			}
		}

	}
}
