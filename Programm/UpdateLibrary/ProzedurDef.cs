/*
 * Parses a CREATE PROCEDURE statement into a procedure definition and writes a CREATE script back
 * from it. Baue uses the same three stages as the function parser: it skips to CREATE, reads
 * definer, name and parameter list, and then reads characteristics until the body, which takes the
 * rest. Unlike the function parser, it ignores unknown header tokens and has no return type or
 * SONAME. It also appends the body straight to the inherited definition string. Erstelle_Skript
 * puts name and parameters in the base class's static builder and passes them to the inherited
 * Gen_Skript.
 */
using System;

namespace UpdateLibrary
{
    [Serializable]
    public class ProzedurDef : Basis_FP_Def
    {

        /// <summary>
        /// Parameter list as written, with its parentheses and with newlines removed.
        /// </summary>
        public string prok_param = "";

        /// <summary>
        /// Parses the full statement; the name returned by Baue is stored again here.
        /// </summary>
        public ProzedurDef(string ErstellDef)
        {

            name = Baue( ErstellDef );

        }

        /// <summary>
        /// Hands the connection, the object kind and the name to the base constructor; prok_param
        /// stays empty.
        /// </summary>
        public ProzedurDef(DatabaseLibrary.DbConnection DBC, string ObjName) : base( DBC, "PROCEDURE", ObjName )
        {

        }

        public string Alter_Script()
        {

            return "";

        }

        /// <summary>
        /// Returns the procedure name and throws on malformed characteristics or labels.
        /// </summary>
        protected override string Baue(string SQL)
        {

            //////////////////////////////////////////////////// Test-SQL
            //SQL = "CREATE DEFINER=`root`@`localhost` PROCEDURE `simpleproc`(OUT param1 INT)\nLANGUAGE SQL\nNOT DETERMINISTIC\n\n\r\r\n\r\n\n\nCONTAINS SQL\nSQL SECURITY INVOKER\nCOMMENT 'string'\nBEGIN          SELECT COUNT(*) INTO param1\nFROM test;\n         SELECT COUNT(*) INTO param1\nFROM test;\nEND ";
            ////////////////////////////////////////////////////

            int i;
            char[] crlf = new char[] { '\r', '\n' };

            // Upper-case copies are used for keyword checks and lines keeps the original case for
            // names and text; both arrays share indexes.
            string[] lines = ViewDef.Spliddor( SQL, 0 );
            string[] ucLines = new string[ lines.Length ];

            for( i=0; i<lines.Length; i++ )
                ucLines[i] = lines[i].TrimEnd(new char[] { '\n' }).ToUpper();

            string[] tlst;

            string tmpstr;

            // Stage 0 lasts until CREATE, stage 1 until the parameter list is read, and stage 2
            // covers characteristics and the body.
            int stage = 0;
            int stage2 = 0;

            for( i=0; i<ucLines.Length; i++ )
	        {

                if( ucLines[i] != "" )
                {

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

                        // Header tokens other than DEFINER and PROCEDURE fall to default and are
                        // skipped.
                        switch( tmpstr )
                        {

                            case "DEFINER":

                                if( tlst.Length != 2 )
                                    throw new Exception("Fehler bei Token 'DEFINER': " + ucLines[i] );

                                defin = lines[i].Split( '=' )[1].TrimEnd(new char[] { '\n' });

                                break;

                            case "PROCEDURE":

                                if( ucLines.Length <= i + 1 ) 
                                    throw new Exception("Fehler bei Token 'PROCEDURE'");


                                // The token after PROCEDURE is the name; the parameter list starts
                                // right after it, whether or not that token begins with "(".
                                i++;
                                name = Toolz.Säuberer( lines[i] ).TrimEnd(new char[] { '\n' } );
                                int j;

                                i++;
                                // Joins tokens with spaces until the first one containing ')' and
                                // leaves i there. E.g. "(OUT", "param1", "INT)" gives "(OUT param1
                                // INT)".
                                for( j=i; j<ucLines.Length; j++ )
                                {

                                    if( j == i )
                                        prok_param = lines[j];
                                    else
                                        prok_param += " " + lines[j];


                                    if( lines[j].IndexOf(')') != -1 )
                                    {

                                        i = j;
                                        break;

                                    }

                                }

                                prok_param = prok_param.Replace( "\n", "" );

                                // Stage 2 starts directly after the parameter list.
                                stage = 2;

                                break;

                            default:

                                break;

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
                                sprache = ucLines[i];

                                break;

                            case "NOT":

                                if( ucLines.Length <= i + 1 )
                                    throw new Exception("Fehler bei Token 'NOT'");

                                i++;
                                // Only NOT DETERMINISTIC changes deterministic; the next token is
                                // consumed either way.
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

                                // Needs SECURITY and then DEFINER or INVOKER; the last one is
                                // stored.
                                if( ucLines.Length <= i + 2 || ucLines[i+1] != "SECURITY" || ( ucLines[i+2] != "DEFINER" && ucLines[i+2] != "INVOKER" ) )
                                    throw new Exception("Fehler bei Token 'SQL'");

                                i += 2;
                                sicherheits_typ = ucLines[i];
                                break;

                            case "CONTAINS":
                            case "NO":

                                if( ucLines.Length <= i + 1 || ucLines[i+1] != "SQL" )
                                    throw new Exception("Fehler bei Token '" + tmpstr + "'");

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

                            // The body runs to the last token and is appended to definition
                            // without clearing it first.
                            case "BEGIN":
                            case "SELECT":
                            case "UPDATE":
                            case "DELETE":

                                int ln = i;
                                for( ln=i; ln<ucLines.Length; ln++ )
                                {

                                    // The first token and each BEGIN are upper-case and followed
                                    // by a line break, END goes on its own line, and other tokens
                                    // follow a space in original case; ";" gets no special
                                    // handling here.
                                    if( ln == i || ucLines[ln] == "BEGIN" )
                                        definition += ucLines[ln] + "\n";
                                    else if( ucLines[ln] == "END" )
                                    {

                                        if( !definition.EndsWith("\n") )
                                            definition += "\n";

                                        definition += ucLines[ln];

                                    }
                                    else
                                        definition += " " + lines[ln];

                                }
                                // Line breaks become CRLF and trailing CR/LF characters are
                                // removed.
                                definition = definition.Replace( "\n", "\r\n" ).TrimEnd(crlf);

                                // Ends the outer loop, so the body is the last clause read.
                                i = ucLines.Length;
                                break;

                            default:

                                // A token ending in ':' starts a labelled body; only one label is
                                // accepted, and its end label must be the last token.
                                if( tmpstr.EndsWith( ":" ) )
                                {

                                    if( prok_label != "" )
                                        throw new Exception("Fehler bei Token '" + tmpstr + "', es existiert bereits ein Label.");

                                    prok_label = lines[i].TrimEnd(new char[] { '\n' }).TrimEnd( new char[] { ':' } );

                                    int tln = 0;
                                    string tln_str = tmpstr.TrimEnd( new char[] { ':' } );

                                    for( tln=i+1; tln<ucLines.Length; tln++ )
                                    {

                                        if( ucLines[tln] == tln_str )
                                            break;

                                    }

                                    if( tln == ucLines.Length )
                                        throw new Exception( "Fehler: das Ende-Label ist nicht vorhanden (" + tln_str + ")." );

                                    if( tln < ucLines.Length - 1 )
                                        throw new Exception( "Fehler: nach dem Ende-Label kommen noch Code." );


                                    // Moves the token before the end label into the last slot and
                                    // blanks its old slot, which is then skipped as empty.
                                    ucLines[tln] = ucLines[tln-1];
                                    ucLines[tln-1] = "";

                                    lines[tln] = lines[tln-1];
                                    lines[tln-1] = "";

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

            return name;

        }

        /// <summary>
        /// Builds " PROCEDURE `name`" plus the parameters and a line break, and passes that with
        /// "CREATE" to the inherited Gen_Skript.
        /// </summary>
        public string Erstelle_Skript()
        {

            // Static builder on the base class shared by all definitions, so it is cleared first.
            Basis_FP_Def.sb.Length = 0;

            sb.AppendFormat( " PROCEDURE `{0}`", name );

            // prok_param already contains its parentheses from parsing, so it is appended as is.
            if( prok_param != "" )
                sb.Append( prok_param );


            return Gen_Skript( "CREATE", sb.Append( "\r\n" ).ToString() );

        }

    }
}
