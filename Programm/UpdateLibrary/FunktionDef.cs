/*
 * Parses a CREATE FUNCTION statement into a function definition and writes a CREATE script back
 * from it. Baue walks the token list in three stages: it skips to CREATE, reads the header
 * (definer, name, parameters, return type, AGGREGATE), and then reads characteristics and finally
 * the body, which takes all remaining tokens. Parts shared with procedures, such as definer,
 * language, comment, security type, characteristic, label and body, go into inherited fields. The
 * four public fields here hold the parts only a function has. Erstelle_Skript assembles the header
 * in the base class's static builder and passes it to the inherited Gen_Skript.
 */
using System;

namespace UpdateLibrary
{
    [Serializable]
    public class FunktionDef : Basis_FP_Def
    {

        /// <summary>
        /// Set when AGGREGATE appears in the header; stays false otherwise.
        /// </summary>
        public bool aggregiere = false;
        /// <summary>
        /// Parameter list as written, with its parentheses and with newlines removed; stays empty
        /// when the token after the name does not start with "(".
        /// </summary>
        public string funk_param = "";
        /// <summary>
        /// Return type made of every token after RETURNS up to the first keyword in the stop list
        /// in Baue, joined by spaces.
        /// </summary>
        public string funk_ergebnis = "";
        /// <summary>
        /// Library name read after SONAME; when it is set, Erstelle_Skript writes SONAME after the
        /// return type instead of a line break.
        /// </summary>
        public string soname = "";

        /// <summary>
        /// Builds the definition from a full CREATE FUNCTION statement; Baue fills the fields and
        /// returns the name, which is stored again here.
        /// </summary>
        public FunktionDef(string ErstelleDef)
        {

            name = Baue( ErstelleDef );

        }

        /// <summary>
        /// Hands the connection, the object kind and the name to the base constructor; the fields
        /// of this class keep their initial values.
        /// </summary>
        public FunktionDef(DatabaseLibrary.DbConnection DBC, string ObjName) : base( DBC, "FUNCTION", ObjName )
        {

        }

        public string Alter_Script()
        {

            return "";

        }

        /// <summary>
        /// Returns the parsed name and throws on a malformed header or clause, with the offending
        /// token in the message.
        /// </summary>
        protected override string Baue(string SQL)
        {

            //////////////////////////////////////////////////// Test-SQL
            //SQL = "CREATE DEFINER=`root`@`localhost` FUNCTION `simplefunc`(s CHAR(20)) RETURNS char(50) CHARSET latin1\nLANGUAGE SQL\nNOT DETERMINISTIC\n\n\r\r\n\r\n\n\nCONTAINS SQL\nSQL SECURITY INVOKER\nCOMMENT 'string'\nBEGIN   RETURN CONCAT('Hello, ',s,'!');\nEND ";
            ////////////////////////////////////////////////////

            int i;
            char[] crlf = new char[] { '\r', '\n' };

            // ucLines is used for keyword checks and lines keeps the original case for names,
            // comments and body text; both arrays share indexes, so every skip of i applies to
            // both.
            string[] lines = ViewDef.Spliddor( SQL, 0 );
            string[] ucLines = new string[ lines.Length ];

            for( i=0; i<lines.Length; i++ )
                ucLines[i] = lines[i].TrimEnd(new char[] { '\n' }).ToUpper();

            string[] tlst;

            string tmpstr;

            // Stage 0 skips tokens before CREATE, stage 1 reads the header and stage 2 reads
            // characteristics and the body; stage only moves forward, on CREATE and on RETURNS.
            int stage = 0;
            int stage2 = 0;

            // Stop list for the return type: the first of these tokens after RETURNS ends it. E.g.
            // "char(50)", "CHARSET", "latin1", "LANGUAGE" gives "char(50) CHARSET latin1".
            System.Collections.ArrayList rohr = new System.Collections.ArrayList(new string[]{ "LANGUAGE", "NOT", "DETERMINISTIC", "CONTAINS", "NO",
                                                                                               "READS", "MODIFIES", "SQL", "COMMENT", "BEGIN",
                                                                                               "RETURN", "SONAME" });

            for( i=0; i<ucLines.Length; i++ )
	        {

                // Empty tokens are skipped, including those blanked by the label handling below.
                if( ucLines[i] != "" )
                {

                    // Splitting on '=' lets a token such as "DEFINER=`x`@`y`" be recognised by its
                    // first part.
                    tlst = ucLines[i].Split( '=' );
                    tmpstr = tlst[0].ToUpper();

                    if( stage == 0 )
                    {

                        if( tmpstr == "CREATE" )
                            stage = 1;

                        continue;

                    }


                    if( stage == 1 )
                    {

                        switch( tmpstr )
                        {

                            case "DEFINER":

                                // A definer containing a second '=' splits into more than two
                                // parts and is rejected.
                                if( tlst.Length != 2 )
                                    throw new Exception("Fehler bei Token 'DEFINER': " + ucLines[i] );

                                // Taken from the original-case token, so user and host keep their
                                // spelling.
                                defin = lines[i].Split( '=' )[1].TrimEnd(new char[] { '\n' });

                                break;

                            case "FUNCTION":

                                if( ucLines.Length <= i + 1 ) 
                                    throw new Exception("Fehler bei Token 'FUNCTION'");


                                // The token after FUNCTION is the name.
                                i++;
                                name = Toolz.Säuberer( lines[i] ).TrimEnd(new char[] { '\n' } );

                                if( ucLines[i+1].StartsWith("(") )
                                {

                                    i++;

                                    int ln;

                                    // Joins tokens with spaces until the first one containing ')',
                                    // then leaves i on that token so the outer loop continues
                                    // after the list.
                                    for( ln=i; ln<ucLines.Length; ln++ )
                                    {

                                        if( ln == i )
                                            funk_param = lines[ln];
                                        else
                                            funk_param += " " + lines[ln];


                                        if( lines[ln].IndexOf(')') != -1 )
                                        {

                                            i = ln;
                                            break;

                                        }

                                    }

                                    funk_param = funk_param.Replace( "\n", "" );

                                }

                                break;

                            case "RETURNS":

                                int t = 0;

                                // Collects tokens until one is a stop keyword, leaving t on that
                                // keyword.
                                for( t=i+1; t<ucLines.Length; t++ )
                                {

                                    if( rohr.Contains( ucLines[t] ) == false )
                                    {

                                        funk_ergebnis += lines[t] + " ";
                                        continue;

                                    }

                                    break;

                                }

                                // Without a stop keyword after RETURNS the return type never ends,
                                // so the statement is rejected.
                                if( t == ucLines.Length )
                                    throw new Exception("Fehler bei Token 'RETURNS'");

                                funk_ergebnis = funk_ergebnis.TrimEnd(' ').TrimEnd( '\n' );

                                // i = t-1 makes the loop's increment land on the stop keyword, so
                                // stage 2 sees it as its first token.
                                i = t-1;


                                stage = 2;

                                break;

                            case "AGGREGATE":

                                aggregiere = true;

                                break;


                            // In the header any token other than these four is an error, unlike
                            // the procedure parser, which ignores such tokens.
                            default:

                                throw new Exception("Unbekannter Token '" + ucLines[i] + "'");

                        }

                        continue;

                    }
                    
                    if( stage == 2 )
                    {

                        switch( tmpstr )
                        {

                            case "LANGUAGE":

                                if( ucLines.Length <= i + 1 )
                                    throw new Exception("Fehler bei Token 'LANGUAGE'");

                                i++;
                                // The language name is stored upper-cased.
                                sprache = ucLines[i];

                                break;

                            case "NOT":

                                if( ucLines.Length <= i + 1 )
                                    throw new Exception("Fehler bei Token 'NOT'");

                                i++;
                                // NOT followed by anything other than DETERMINISTIC is consumed
                                // without changing deterministic.
                                if( ucLines[i] == "DETERMINISTIC" )
                                    deterministic = false;

                                break;

                            case "DETERMINISTIC":

                                deterministic = true;

                                break;

                            case "COMMENT":

                                if( ucLines.Length <= i + 1 )
                                    throw new Exception("Fehler bei Token 'COMMENT'");

                                i++;
                                kommentar = lines[i].TrimEnd(new char[] { '\n' });

                                break;

                            case "SQL":

                                // Needs two more tokens, SECURITY and then DEFINER or INVOKER; the
                                // last one is stored.
                                if( ucLines.Length <= i + 2 || ucLines[i+1] != "SECURITY" || ( ucLines[i+2] != "DEFINER" && ucLines[i+2] != "INVOKER" ) )
                                    throw new Exception("Fehler bei Token 'SQL'");

                                i += 2;
                                sicherheits_typ = ucLines[i];
                                break;

                            case "CONTAINS":
                            case "NO":

                                if( ucLines.Length <= i + 1 || ucLines[i+1] != "SQL" )
                                    throw new Exception("Fehler bei Token '" + tmpstr + "'");

                                // Stored as "CONTAINS SQL" or "NO SQL"; MODIFIES and READS below
                                // add "DATA".
                                charakteristik = tmpstr + " SQL";

                                i++;
                                break;

                            case "MODIFIES":
                            case "READS":

                                if( ucLines.Length <= i + 2 || ucLines[i+1] != "SQL" || ucLines[i+2] != "DATA" )
                                    throw new Exception("Fehler bei Token 'SQL'");

                                charakteristik = tmpstr + " SQL DATA";

                                i += 2;
                                break;

                            // The body runs from this token to the last token, so nothing after it
                            // is read as a characteristic.
                            case "BEGIN":
                            case "SELECT":
                            case "UPDATE":
                            case "DELETE":

                                // sb is the inherited shared builder and may still hold earlier
                                // text, so it is cleared first.
                                sb.Length = 0;

                                int ln = i;
                                for( ln=i; ln<ucLines.Length; ln++ )
                                {

                                    // The first body token and every BEGIN are written upper-case
                                    // and followed by a line break, END goes on its own line, and
                                    // other tokens follow a space in original case. E.g. "BEGIN",
                                    // "RETURN", "1;", "END" gives "BEGIN\n RETURN 1;\nEND".
                                    if( ln == i || ucLines[ln] == "BEGIN" )
                                        sb.Append( ucLines[ln] ).Append( '\n' );
                                    else if( ucLines[ln] == "END" )
                                    {

                                        if( sb.Length > 0 && sb[sb.Length-1] != '\n' )
                                            sb.Append( '\n' );

                                        sb.Append( ucLines[ln] );

                                    }
                                    else if( ucLines[ln] == ";" )
                                    {

                                        // A lone ";" takes the place of a trailing space instead
                                        // of following it.
                                        if( sb.Length > 0 && sb[sb.Length-1] == ' ' )
                                            sb[sb.Length-1] = ';';
                                        else
                                            sb.Append( ucLines[ln] );

                                    }
                                    else
                                        sb.Append( ' ' ).Append( lines[ln] );

                                }

                                // Abschließen
                                definition = sb.ToString().Replace( "\n", "\r\n" ).TrimEnd( crlf );

                                // Setting i to the length ends the outer loop, so the body is
                                // always the last clause read.
                                i = ucLines.Length;
                                break;

                            case "SONAME":

                                if( ucLines.Length <= i + 1 )
                                    throw new Exception("Fehler bei Token 'SONAME'");

                                i++;
                                // Cleaned the same way as the function name.
                                soname = Toolz.Säuberer( lines[i] );

                                break;


                            default:

                                // A token ending in ':' starts a labelled body; a second label is
                                // rejected.
                                if( tmpstr.EndsWith( ":" ) )
                                {

                                    if( prok_label != "" )
                                        throw new Exception("Fehler bei Token '" + tmpstr + "', es existiert bereits ein Label.");

                                    prok_label = lines[i].TrimEnd(new char[] { '\n' }).TrimEnd( new char[] { ':' } );

                                    int tln = 0;
                                    string tln_str = tmpstr.TrimEnd( new char[] { ':' } );

                                    // Searches for the matching end label, which must then be the
                                    // last token.
                                    for( tln=i+1; tln<ucLines.Length; tln++ )
                                    {

                                        if( ucLines[tln] == tln_str )
                                            break;

                                    }

                                    if( tln == ucLines.Length )
                                        throw new Exception( "Fehler: das Ende-Label ist nicht vorhanden (" + tln_str + ")." );

                                    if( tln < ucLines.Length - 1 )
                                        throw new Exception( "Fehler: nach dem Ende-Label kommen noch Code." );


                                    // Moves the token before the end label, normally END, into the
                                    // last slot and blanks its old slot, so the end label is
                                    // dropped. E.g. [..., "END", "LBL"] becomes [..., "", "END"].
                                    ucLines[tln] = ucLines[tln-1];
                                    ucLines[tln-1] = "";

                                    lines[tln] = lines[tln-1];
                                    lines[tln-1] = "";

                                    // continue leaves stage2 unchanged for the label token.
                                    continue;

                                }


                                // Any other token is only counted.
                                stage2++;

                                break;


                        }

                        continue;

                    }


                    throw new Exception("Unbekannter Token: '" + tmpstr + "' Stage: " + stage + ")");

                }

	        }

            // Returns the name read after FUNCTION; without a FUNCTION token, name is returned as
            // it was.
            return name;

        }

        /// <summary>
        /// Builds " FUNCTION `name`" plus the parameters, then "\r\n  RETURNS type" plus SONAME or
        /// a line break, and passes that with "CREATE" to the inherited Gen_Skript.
        /// </summary>
        public string Erstelle_Skript()
        {

            // The builder is static on the base class and shared by every definition, so it is
            // cleared before use.
            Basis_FP_Def.sb.Length = 0;

            sb.AppendFormat( " FUNCTION `{0}`", name );

            // funk_param already holds its parentheses, so it is appended as is.
            if( funk_param != "" )
                sb.AppendFormat( "{0}", funk_param );

            sb.Append( "\r\n  RETURNS " + funk_ergebnis );


            if( soname != "" )
                sb.AppendFormat( " SONAME '{0}'", soname );
            else
                sb.Append( "\r\n" );


            return Gen_Skript( "CREATE", sb.ToString() );

        }

    }
}
