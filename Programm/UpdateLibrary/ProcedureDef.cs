/*
 * Parses a MySQL CREATE PROCEDURE text into the name, definer, parameter list, characteristics and
 * body, and writes a CREATE header back from them. Baue tokenizes with ViewDef.Spliddor and uses
 * three states like the function parser. In state 1, however, unknown words are ignored and the
 * PROCEDURE keyword moves straight to state 2. The string constructor runs Baue. The other
 * constructor passes a connection, the word PROCEDURE and the name to the base class.
 */
using System;
using DatabaseLibrary;

namespace UpdateLibrary
{
	[Serializable]
	public class ProcedureDef : Base_FP_Def
	{
		// 'PROCEDURE' 'SIMPEL' '(' 'FELD' int )

		public string proc_param = "";

		public ProcedureDef(string ErstellDef)
		{
			name = Baue(ErstellDef);
		}

		public ProcedureDef(DbConnection DBC, string ObjName)
			:base(DBC, "PROCEDURE", ObjName)
		{ }

		public string Alter_Script()
		{
			return "";
		}

		protected override string Baue(string SQL)
		{
			// An example of the text this parser accepts; the incoming SQL itself is what gets
			// parsed.
			string beispiel = "CREATE DEFINER=`root`@`localhost` PROCEDURE `simpleproc`(OUT param1 INT)\n"+
					"LANGUAGE SQL\n"+
					"NOT DETERMINISTIC\n\n\r"+
					"\r\n"+
					"\r\n\n"+
					"\n"+
					"CONTAINS SQL\n"+
					"SQL SECURITY INVOKER\n"+
					"COMMENT 'string'\n"+
					"BEGIN          SELECT COUNT(*) INTO param1\nFROM test;\n"+
					"         SELECT COUNT(*) INTO param1\nFROM test;\n"+
					"END ";

			int i;
			char[] crlf = new char[] {'\r', '\n'};
			// tok keeps the original text for the name, parameters, comment and body words. _tok,
			// upper-cased and without trailing newlines, serves all keyword tests.
			string[] tok = ViewDef.Spliddor(SQL,0);
			string[] _tok = new string[tok.Length];
			for (i=0; i<tok.Length; i++)
			{
				_tok[i] = tok[i].TrimEnd('\n').ToUpper();
			}

			#region Auswertung [PROCEDURE]
	/*
		erlaubte Tokens:

		CREATE DEFINER={user | CURRENT_USER }
		PROCEDURE sp_name ([proc_parameter[,...]])
			[characteristic ...] routine_body

		proc_parameter :
			[ IN | OUT | INOUT ] param_name type

		type :
			Any valid MySQL data type

		characteristic :
			COMMENT 'string'
		  | LANGUAGE SQL
		  | [NOT] DETERMINISTIC
		  | { CONTAINS SQL | NO SQL | READS SQL DATA | MODIFIES SQL DATA }
		  | SQL SECURITY { DEFINER | INVOKER }

		routine_body :
			Valid SQL routine statement
	*/
			#endregion

			string t;
			string[] dt;

	#region Status-Maschinerie
			int status = 0;
			#endregion

			for (i=0; i<tok.Length; i++)
			{
				if (_tok[i] == "")	// null Element überspringen
					continue;

				// Only the part before '=' is tested, so a DEFINER=... token reaches its case.
				dt = _tok[i].Split('=');
				t = dt[0].ToUpper();

	#region status 0 : Header
				// Everything up to and including CREATE is dropped.
				if (status == 0)
				{
					if (t == "CREATE")
						status = 1;
					continue;
				}
	#endregion
	#region status 1 : Name und Parameter

				else if (status == 1)
				{
					switch (t)
					{
						case "DEFINER"		: if (dt.Length != 2) throw new Exception("Fehler bei Token 'DEFINER': "+_tok[i]);
							definer = tok[i].Split('=')[1].TrimEnd('\n');
							continue;

						// A name token must follow PROCEDURE. The token after the name is taken as
						// the start of the parameter list without checking for '('.
						case "PROCEDURE"	: if (_tok.Length <= i+1) throw new Exception("Fehler bei Token 'PROCEDURE'");
							i++;
							name = Toolz.Säuberer(tok[i]).TrimEnd('\n');

							i++;
							// Parameters run up to and including the first token holding ')',
							// joined by spaces with newlines removed: tokens "(OUT", "param1",
							// "INT)" give "(OUT param1 INT)".
							for (int pindex=i; pindex<_tok.Length; pindex++)
							{
								if (pindex == i)
									proc_param = tok[pindex];
								else
									proc_param = proc_param + " " + tok[pindex];

								if (tok[pindex].IndexOf(')') != -1)
								{
									i = pindex;
									break;
								}
							}
							proc_param = proc_param.Replace("\n","");
							// Reading the parameter list ends state 1 at once; no RETURNS clause
							// is expected.
							status = 2;
							continue;
					}
					continue;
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

						 // NOT consumes the next token in every case; only DETERMINISTIC there
						 // clears deterministic.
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

						 // Accepted only as SQL SECURITY DEFINER or INVOKER, stored upper-cased;
						 // any other use throws.
						 case "SQL" :
							 if (_tok.Length > i+2 && _tok[i+1] == "SECURITY")
							 {
								//SQL SECURITY { DEFINER | INVOKER }

								 if (_tok[i+2] == "DEFINER" || _tok[i+2] == "INVOKER")
								 {
									 i +=2;
									 security_type = _tok[i];
									 continue;
								 }
							 }
							 throw new Exception("Fehler bei Token 'SQL'");

						 // CONTAINS and NO need SQL next, and MODIFIES and READS need SQL DATA; a
						 // later clause overwrites an earlier one.
						 case "CONTAINS" : // | NO SQL | READS SQL DATA | MODIFIES SQL DATA
						 case "NO" :
							 if (_tok.Length > i+1 && _tok[i+1] == "SQL")
							 {
								 characteristic = t + " SQL";
								 i ++;
								 continue;
							 }

							 throw new Exception("Fehler bei Token '" + t + "'");

						 case "MODIFIES" : // | NO SQL | READS SQL DATA | MODIFIES SQL DATA
						 case "READS" :
							 if ( (_tok.Length > (i+2)) && (_tok[i+1] == "SQL") && (_tok[i+2] == "DATA") )
							 {
								 characteristic = t + " SQL DATA";
								 i +=2;
								 continue;
							 }
							 throw new Exception("Fehler bei Token 'SQL'");

						 case "BEGIN" : // Rumpf der Prozedur
						 case "SELECT" :
						 case "UPDATE" :
						 case "DELETE" :
							 // The body is appended to definition from this keyword to the end of
							 // the text. The first token and every BEGIN end a line, END starts
							 // one, and other tokens follow a space in original case. Tokens
							 // BEGIN, SELECT, 1;, END give "BEGIN\n SELECT 1;\nEND".
							 for (int z=i; z<_tok.Length;z++)
							 {
								 if (z==i || _tok[z] == "BEGIN")	// 1. Eintrag oder BEGIN ?
									definition = definition + _tok[z] + "\n";
								else if (_tok[z] == "END")	// END oder END ;
							 	{
									 if (!definition.EndsWith("\n"))
										definition = definition + "\n";
									 definition = definition + _tok[z];
								}
								else
									definition = definition + " " + tok[z];
							}

							// Line breaks become CRLF and trailing ones go. Setting i past the end
							// stops the outer loop, so the body always takes the rest of the text.
							definition = definition.Replace("\n","\r\n").TrimEnd(crlf);
							i = tok.Length;
							continue;

	#region Definer-Label-Search
						 default :

							 // Words without a trailing ':' are ignored. A word ending in ':' is a
							 // begin label, and only one is allowed.
							 if (!t.EndsWith(":"))
								continue;

							 //
							 // Definer-Label-Implementierung
							 //

							 if (proc_label != "")
								throw new Exception("Fehler bei Token '"+t+"', es existiert bereits ein Label.");
							 proc_label = tok[i].TrimEnd('\n').TrimEnd(':');

							 int k=0;
							 string s = t.TrimEnd(':');
							 // The end label, compared upper-cased, must exist and must be the
							 // last token.
							 for (k=i+1;k<_tok.Length;k++)
								 if (_tok[k] == s)
									 break;

							 if (k==_tok.Length)
								 throw new Exception("Fehler: das Ende-Label ist nicht vorhanden ("+s+").");
							 if (k < _tok.Length-1)
								throw new Exception("Fehler: nach dem Ende-Label kommen noch Code.");

							 // Shifts the token before the end label into its place and blanks the
							 // old slot, so the label does not become part of the body.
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

		/// <summary>
		/// For name simpleproc and parameters (OUT param1 INT), this passes " PROCEDURE
		/// `simpleproc`(OUT param1 INT)\r\n" with "CREATE" to Gen_Skript.
		/// </summary>
		public string Erstelle_Skript()
		{
			sb.Length = 0;
			sb.AppendFormat(" PROCEDURE `{0}`", name);
			if (proc_param != "")
			{
				// proc_param already holds its own parentheses.
				sb.Append(proc_param);
			}

			return Gen_Skript("CREATE", sb.Append("\r\n").ToString());
		}
	}
}
