/*
 * Parses one key line of a CREATE TABLE statement into a key type, an optional name and a column
 * list, and writes it back as a CREATE, ADD, DROP or DROP-plus-ADD clause. The constructor strips
 * the type word, then KEY or INDEX, then the name, and splits the columns inside the parentheses,
 * keeping any prefix length after the column name. Update_FeldeRef links the columns to the owning
 * table's field definitions, so the table's field lookup must be built first. All script methods
 * share one static builder; each clears it except Gen_Skript, which appends to what the caller
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UpdateLibrary
{
    [Serializable]
    public class SchlüsselDef
    {

        /// <summary>
        /// Stays Unknown only when the line starts with neither a type word nor KEY or INDEX.
        /// </summary>
        public SchlüsselTyp SchlüsselTyp;
        public readonly string Name;
        public readonly string[] Spalten;
        /// <summary>
        /// Every column followed by a dot, e.g. "a.b(10).".
        /// </summary>
        public readonly string Spalten_Str;

        /// <summary>
        /// Tag, tabdef and ref_felder are not serialized; TabellenDef.PostDeserialisiere restores
        /// tabdef and ref_felder.
        /// </summary>
        [NonSerialized]
        public StatusTag Tag;

        [NonSerialized]
        internal TabellenDef tabdef;
        [NonSerialized]
        internal FeldDef[] ref_felder;


        public SchlüsselDef(TabellenDef Tabellen_def, string Definition)
        {

            tabdef = Tabellen_def;

            string def = Definition.Trim();
            // Needs at least three characters after trimming; this check ignores case, while KEY
            // and INDEX below are matched case-sensitively.
            string token = def.Substring(0,3).ToUpper();

            switch( token )
            {

                case "PRI":
                    SchlüsselTyp = SchlüsselTyp.Primary;
                    // Removes the 7 letters of PRIMARY; UNIQUE and FULLTEXT below remove 6 and 8.
                    def = def.Remove( 0, 7 ).TrimStart();
                    break;

                case "UNI":
                    SchlüsselTyp = SchlüsselTyp.Unique;
                    def = def.Remove( 0, 6 ).TrimStart();
                    break;

                case "FUL":
                    SchlüsselTyp = SchlüsselTyp.Fulltext;
                    def = def.Remove( 0, 8 ).TrimStart();
                    break;

            }


            if( def.IndexOf( "KEY" ) == 0 )
            {

                // KEY without a preceding type word gives Alternate and INDEX gives Index; a type
                // already set by PRIMARY, UNIQUE or FULLTEXT is kept.
                if( SchlüsselTyp == SchlüsselTyp.Unknown )
                    SchlüsselTyp = SchlüsselTyp.Alternate;

                def = def.Remove( 0, 3 ).TrimStart();

            }
            else if( def.IndexOf( "INDEX" ) == 0 )
            {

                if( SchlüsselTyp == SchlüsselTyp.Unknown )
                    SchlüsselTyp = SchlüsselTyp.Index;

                def = def.Remove( 0, 5 ).TrimStart();

            }


            int pos;

            // Text before '(' is the name; a '(' at position 0 means an unnamed key.
            pos = def.IndexOf( '(' );
            if( pos == -1 )
                throw new Exception("KEY error #1.");
            else if( pos > 0 )
            {

                Name = Toolz.Säuberer( def.Substring( 0, pos ).Trim() );
                def = def.Remove( 0, pos );

            }
            else
                Name = "";


            pos = def.IndexOf( ')' );
            if( pos == -1 )
                throw new Exception("KEY error #2.");

            // Only the outer pair of parentheses is removed, so a column with a prefix length
            // such as "c(10)" keeps its parentheses balanced in its token.
            def = def.Substring( 1, def.LastIndexOf( ')' ) - 1 );

            // Holds up to 64 columns.
            string[] spalten = new string[64];
            int cols = 0;

            // Splits on commas and ends after the last piece, which has no comma. E.g.
            // "`a`,`b`(10)" gives "`a`" and "`b`(10)" before cleaning.
            do {

                pos = def.IndexOf(',');

                if( pos > -1 )
                {

                    token = def.Substring( 0, pos );
                    def = def.Remove( 0, pos + 1 );

                }
                else
                    token = def;

                // A prefix length stays behind the cleaned name: "`c`(10)" gives "c(10)".
                int klammer = token.IndexOf( '(' );
                spalten[cols] = klammer > 0 ? Toolz.Säuberer( token.Substring( 0, klammer ) ) + token.Substring( klammer ) : Toolz.Säuberer( token );
                cols++;

            } while( pos > -1 );

            // Copies the filled part into an array of exact size.
            Spalten = new string[cols];
            Array.Copy(spalten, Spalten, cols);

            Spalten_Str = "";
            foreach( string s in Spalten )
                Spalten_Str += s + ".";

        }

        /// <summary>
        /// Clause for the body of a CREATE TABLE script, indented by two spaces.
        /// </summary>
        public string Erstelle_Skript()
        {

            sb.Length = 0;
            sb.Append( "  " );

            return Gen_Skript();

        }

        public string FügeHinzu_Skript()
        {

            sb.Length = 0;
            sb.Append( "  ADD " );

            return Gen_Skript();

        }

        /// <summary>
        /// Appends the type word, KEY, the name and the columns, then ",\r\n"; Alternate and Index
        /// both write plain KEY. E.g. Unique "u" on a and b(10) gives "UNIQUE KEY `u`
        /// (`a`,`b`(10)),".
        /// </summary>
        private string Gen_Skript()
        {

            if( SchlüsselTyp == SchlüsselTyp.Primary )
                sb.Append( "PRIMARY " );
            else if( SchlüsselTyp == SchlüsselTyp.Unique )
                sb.Append( "UNIQUE " );
            else if( SchlüsselTyp == SchlüsselTyp.Fulltext )
                sb.Append( "FULLTEXT " );

            sb.Append( "KEY " );

            if( Name != "" )
                sb.Append( "`" + Name + "` " );


            sb.Append('(');

            foreach( string i in Spalten )
                // A prefix length stays outside the quotes: "c(10)" gives `c`(10).
                sb.Append( i.IndexOf( '(' ) > 0 ? "`" + i.Insert( i.IndexOf( '(' ), "`" ) + "," : "`" + i + "`," );

            // Replaces the comma after the last column with the closing parenthesis.
            sb[sb.Length-1] = ')';


            sb.Append( ",\r\n" );

            return sb.ToString();

        }

        public string Lösche_Script()
        {

            sb.Length = 0;

            if( Tag == StatusTag.Modify )
                sb.Append( "  /* M */ DROP " );
            else
                sb.Append( "  DROP " );

            if( SchlüsselTyp == SchlüsselTyp.Primary )
                sb.Append( "PRIMARY " );

            sb.Append( "KEY" );

            if( Name != "" )
                sb.Append( " `" + Name + "`" );

            sb.Append( ",\r\n" );

            return sb.ToString();

        }

        /// <summary>
        /// The DROP text stays in the shared builder and the ADD clause is appended to it, so the
        /// result holds both lines.
        /// </summary>
        public string Modifiziere_Skript()
        {

            Lösche_Script();
            sb.Append( "  ADD " );

            return Gen_Skript();

        }

        /// <summary>
        /// Looks up each column in tabdef.sl_fielddef with its prefix length cut off; found fields
        /// are packed at the front, so a missing one leaves a trailing null and fails a trace
        /// assertion.
        /// </summary>
        internal void Update_FeldeRef()
        {

            ref_felder = new FeldDef[Spalten.Length];
            int b = 0;

            foreach( string n in Spalten )
            {

                int j = tabdef.sl_fielddef.IndexOfKey( n.Split( '(' )[0] );
                if( j > -1 )
                {

                    ref_felder[b] = tabdef.sl_fielddef.Values[j];
                    b++;

                }
                else
                    System.Diagnostics.Trace.Assert( false, "KeyDef.Update_FieldRef: RefField " + n + " not found !" );

            }

        }


        /// <summary>
        /// One builder shared by every key definition.
        /// </summary>
        [NonSerialized]
        static StringBuilder sb = new StringBuilder(128);

    }
}
