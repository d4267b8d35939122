/*
 * Parses the text of a MySQL CREATE FUNCTION statement into the name, definer, parameters, return
 * type, characteristics and body, and writes a CREATE header back from them. Baue splits the text
 * with ViewDef.Spliddor and walks the tokens through three states. It skips to CREATE, reads the
 * header up to RETURNS, then reads characteristics until the body takes the rest. The string
 * constructor runs Baue. The other constructor hands a connection, the word FUNCTION and the
 * object name to the base class. Erstelle_Skript formats the header and passes it with "CREATE" to
 * Gen_Skript.
 */
using System;
using DatabaseLibrary;

namespace UpdateLibrary
{
	[Serializable]
	public class FunctionDef : Base_FP_Def
	{
		// 'FUNCTION' 'SIMPEL' '(' 'FELD' int )
		// 'RETURNS' 'int'

		public bool   aggregate;
		/// <summary>
		/// Holds the surrounding parentheses as parsed, e.g. "(s CHAR(20))". It stays empty when
		/// the name is not followed by a token starting with '('.
		/// </summary>
		public string func_param = "";
		/// <summary>
		/// Everything between RETURNS and the first stop word, e.g. "char(50) CHARSET latin1".
		/// </summary>
		public string func_result = "";
		/// <summary>
		/// Library name read after SONAME; when set, Erstelle_Skript ends the header with it
		/// instead of a line break.
		/// </summary>
		public string soname = "";

		public FunctionDef(string ErstelleDef)
		{
			name = Baue(ErstelleDef);
		}

		public FunctionDef(DbConnection DBC, string ObjName)
			:base(DBC, "FUNCTION", ObjName)
		{ }

		public string Alter_Script()
		{
			return "";
		}

		protected override string Baue(string SQL)
		{
			// An example of the text this parser accepts; the incoming SQL itself is what gets
			// parsed.
			string beispiel = "CREATE DEFINER=`root`@`localhost` FUNCTION `simplefunc`(s CHAR(20)) RETURNS char(50) CHARSET latin1\n"+
					"LANGUAGE SQL\n"+
					"NOT DETERMINISTIC\n\n\r"+
					"\r\n"+
					"\r\n\n"+
					"\n"+
					"CONTAINS SQL\n"+
					"SQL SECURITY INVOKER\n"+
					"COMMENT 'string'\n"+
					"BEGIN   RETURN CONCAT('Hello, ',s,'!');\n"+
					"END ";

			int i;
			char[] crlf = new char[] {'\r', '\n'};
			string[] tok = ViewDef.Spliddor(SQL,0);
			// _tok mirrors tok upper-cased and without trailing newlines and is used for keyword
			// tests. tok keeps the original case for the name, parameters, return type, comment
			// and body words.
			string[] _tok = new string[tok.Length];
			for (i=0; i<tok.Length; i++)
			{
				_tok[i] = tok[i].TrimEnd('\n').ToUpper();
			}

			#region Auswertung [FUNCTION]
	/*
		erlaubte Tokens:

		CREATE DEFINER = user_name@host
		FUNCTION sp_name ([func_parameter[,...]])
		RETURNS type
		[characteristic..]
		routine_body

		user_name :
			`user`@`host`

		func_parameter :
			[ IN | OUT | INOUT ] param_name type

		type :
			Any valid MySQL data type

		characteristic :
			LANGUAGE SQL
		  | [NOT] DETERMINISTIC
		  | { CONTAINS SQL | NO SQL | READS SQL DATA | MODIFIES SQL DATA }
		  | SQL SECURITY { DEFINER | INVOKER }
		  | COMMENT 'string'

		routine_body :
			Valid SQL routine statement
	*/
			#endregion
			string[] tok_tokens = new string[]
				{
				#region Tokens
					"LANGUAGE",
					 "NOT",
					 "DETERMINISTIC",
					 "CONTAINS",
					 "NO",
					 "READS",
					 "MODIFIES",
					 "SQL",
					 "COMMENT",
					 "BEGIN",
					 "RETURN",
					 "SONAME"
				#endregion
				};

			string t;
			string[] dt;

	#region Status-Maschinerie
			int status = 0;
			// Stop words that end the return type collected after RETURNS.
			System.Collections.ArrayList tok_list = new System.Collections.ArrayList(tok_tokens);
			#endregion

			for (i=0; i<tok.Length; i++)
			{
				if (_tok[i] == "") // null Element überspringen
					continue;

				// DEFINER=value arrives as one token; splitting at '=' lets the switch test only
				// the keyword part.
				dt = _tok[i].Split('=');
				t = dt[0].ToUpper();

	#region status 0 : Header
				// State 0 drops every token up to and including CREATE.
				if (status == 0)
				{
					if (t == "CREATE")
						status = 1;
					continue;
				}
	#endregion
	#region status 1 : Name, Parameter und Rückgabetyp

				else if (status == 1)
				{
					switch (t)
					{
						case "DEFINER"		: if (dt.Length != 2) throw new Exception("Fehler bei Token 'DEFINER': "+_tok[i]);
							definer = tok[i].Split('=')[1].TrimEnd('\n');
							continue;

						// The name must not be the last token. The token after the name decides
						// whether a parameter list is read.
						case "FUNCTION"	: if (_tok.Length <= i+1) throw new Exception("Fehler bei Token 'FUNCTION'");
							i++;
							name = Toolz.Säuberer(tok[i]).TrimEnd('\n');
							if (!_tok[i+1].StartsWith("("))
								continue;
							i++;
							// Joins tokens with spaces up to and including the first one
							// containing ')', then removes newlines: tokens "(s" and "CHAR(20))"
							// give "(s CHAR(20))".
							for (int pindex=i; pindex<_tok.Length; pindex++)
							{
								if (pindex == i)
									func_param = tok[pindex];
								else
									func_param = func_param + " " + tok[pindex];

								if (tok[pindex].IndexOf(')') != -1)
								{
									i = pindex;
									break;
								}
							}
							func_param = func_param.Replace("\n","");
							continue;

						// Collects the return type until a stop word, and throws if the text ends
						// first. i is left just before the stop word so the next pass handles it
						// in state 2.
						case "RETURNS"		:
							int j = i+1;
							while (j < _tok.Length && !tok_list.Contains(_tok[j]))
							{
								func_result = func_result + tok[j] + " ";
								j++;
							}
							if ( j == _tok.Length)
								throw new Exception("Fehler bei Token 'RETURNS'");
							func_result = func_result.TrimEnd(' ').TrimEnd('\n');
							i = j-1;
							status = 2;
							continue;

						// AGGREGATE may appear anywhere in state 1; any other unexpected word
						// there throws.
						case "AGGREGATE" : aggregate = true; continue;

						default : throw new Exception("Unbekannter Token '"+_tok[i]+"'");
					}
				}
	#endregion
	#region status 2 : Eigenschaften und Rumpf
				 else if (status == 2)
				 {
					 switch (t)
					 {
						 case "LANGUAGE"	:
							 if (_tok.Length > i+1)
							 {
								language  = _tok[++i];
								continue;
							 }
							 else
								 throw new Exception("Fehler bei Token 'LANGUAGE'");

						 // NOT always consumes the next token, but only NOT DETERMINISTIC clears
						 // deterministic.
						 case "NOT"	:
							 if (_tok.Length > i+1)
							 {
								 if ( _tok[++i] != "DETERMINISTIC")
									 continue;
								 deterministic = false;
								 continue;
							 }
							 throw new Exception("Fehler bei Token 'NOT'");

						 case "DETERMINISTIC"	:
								 deterministic = true;
							continue;

						 case "COMMENT"	:
							 if (_tok.Length > i+1)
							 {
								 comment = tok[++i].TrimEnd('\n');
								 continue;
							 }
							 throw new Exception("Fehler bei Token 'COMMENT'");

						 // SQL is valid here only as SQL SECURITY DEFINER or INVOKER, and the
						 // security type is stored upper-cased.
						 case "SQL" :
							 if (_tok.Length > i+2 && _tok[i+1] == "SECURITY")
							 {
								//SQL SECURITY { DEFINER | INVOKER }

								 if (_tok[i+2] == "DEFINER" || _tok[i+2] == "INVOKER")
								{
									i+=2;
									security_type = _tok[i];
									continue;
								}
							 }
							 throw new Exception("Fehler bei Token 'SQL'");

						 // CONTAINS and NO need SQL next, and MODIFIES and READS need SQL DATA;
						 // the last such clause seen is the one kept.
						 case "CONTAINS" : // | NO SQL | READS SQL DATA | MODIFIES SQL DATA
						 case "NO" :
							 if (_tok.Length > i+1 && _tok[i+1] == "SQL")
							 {
								 characteristic = t + " SQL";
								 i++;
								 continue;
							 }

							 throw new Exception("Fehler bei Token '" + t + "'");

						 case "MODIFIES" : // | NO SQL | READS SQL DATA | MODIFIES SQL DATA
						 case "READS" :
							 if ( (_tok.Length > (i+2)) && (_tok[i+1] == "SQL") && (_tok[i+2] == "DATA") )
							 {
								 characteristic = t + " SQL DATA";
								 i+=2;
								 continue;
							 }
							 throw new Exception("Fehler bei Token 'SQL'");

						 case "BEGIN" : // Rumpf der Funktion
						 case "SELECT" :
						 case "UPDATE" :
						 case "DELETE" :
							 // The body runs from this keyword to the end of the text. The first
							 // token and every BEGIN end a line, END starts one, and a lone ';'
							 // replaces a trailing space. Other tokens follow a space in their
							 // original case. Tokens BEGIN, RETURN, x;, END give "BEGIN\n RETURN
							 // x;\nEND".
							 sb.Length=0;
							 for (int z=i; z<_tok.Length;z++)
							 {
								if (z==i || _tok[z] == "BEGIN")	// 1. Eintrag oder BEGIN ?
									sb.Append(_tok[z]).Append('\n');
								else if (_tok[z] == "END")	// END oder END ;
								{
									if (sb.Length > 0 && sb[sb.Length-1] != '\n')
										sb.Append('\n');
									sb.Append(_tok[z]);
								}
								else if (_tok[z] == ";")
								{
									if (sb.Length > 0 && sb[sb.Length-1] == ' ')	// durch \n unterspülter Befehl ?
										sb[sb.Length-1] = ';';
									else
										sb.Append(_tok[z]);
								}
								else
									sb.Append(' ').Append(tok[z]);
							}

							// Line breaks become CRLF and trailing ones are trimmed. Setting i to
							// tok.Length ends the outer loop, so nothing after the body is parsed.
							definition = sb.ToString().Replace("\n","\r\n").TrimEnd(crlf);
							i = tok.Length;
							continue;

						 case "SONAME" :
							 if (_tok.Length > i+1)
							 {
								 soname = Toolz.Säuberer(tok[++i]);
								 continue;
							 }
							 throw new Exception("Fehler bei Token 'SONAME'");

	#region Definer-Label-Search
						 default :

							 // In state 2, unknown words without a trailing ':' are ignored, while
							 // a word ending in ':' is taken as a begin label.
							 if (!t.EndsWith(":"))
								 continue;

							 //
							 // Definer-Label-Implementierung
							 //

							 if (proc_label != "")
								throw new Exception("Fehler bei Token '"+t+"', es existiert bereits ein Label.");
							 proc_label = tok[i].TrimEnd('\n').TrimEnd(':');

							 int k;
							 string s = t.TrimEnd(':');
							 // The matching end label, compared upper-cased, must exist and be the
							 // last token.
							 for (k=i+1;k<_tok.Length;k++)
								 if (_tok[k] == s)
									 break;

							 if (k==_tok.Length)
								 throw new Exception("Fehler: das Ende-Label ist nicht vorhanden ("+s+").");
							 if (k < _tok.Length-1)
								throw new Exception("Fehler: nach dem Ende-Label kommen noch Code.");

							 // Moves the token before the end label into its slot and blanks the
							 // old one, so "END lbl" leaves END last and keeps the label out of
							 // the body.
							 _tok[k] = _tok[k-1]; _tok[k-1] = "";
							 tok[k] = tok[k-1]; tok[k-1] = "";
							 continue;
	#endregion
					}
				}
				else
					throw new Exception("Unbekannter Token: '"+t+"' Stage: "+status.ToString()+")");
	#endregion
			}

			return name;
		}

		public string Erstelle_Skript()
		{
			sb.Length = 0;
			sb.AppendFormat(" FUNCTION `{0}`", name);
			if (func_param != "")
			{
				sb.AppendFormat("{0}", func_param);
			}
			// For the sample values this yields " FUNCTION `simplefunc`(s CHAR(20))\r\n  RETURNS
			// char(50) CHARSET latin1\r\n". With a SONAME, the header ends in " SONAME '...'"
			// without a line break.
			sb.Append("\r\n  RETURNS ").Append(func_result);
			if (soname != "")
				sb.AppendFormat(" SONAME '{0}'", soname);
			else
				sb.Append("\r\n");

			return Gen_Skript("CREATE", sb.ToString());
		}
	}
}
