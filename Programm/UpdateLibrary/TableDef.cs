/*
 * Reads a table's CREATE TABLE text, either passed in or fetched with SHOW CREATE TABLE, into
 * field, key and constraint definitions plus engine, charset and collation. It then writes CREATE,
 * ALTER, DROP and RENAME scripts from them. Baue sorts each line by its first word and builds the
 * field lookup before the keys resolve their columns against it. Lookups, back-references and
 * status data are not serialized: PostDeserialisiere rebuilds them after loading, and Reset clears
 * status tags. Script methods share one static builder, so each result must be taken before the
 * next call.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UpdateLibrary
{
    /// <summary>
    /// Unknown, the first member, is the default a key holds until its line is classified.
    /// </summary>
    public enum SchlüsselTyp
    {

        Unknown,
        Primary,
        Alternate,
        Foreign,
        Reference,

        Unique,
        Fulltext,
        Index

    }

    public enum BedTyp
    {

        Check,
        Foreign,
        Primary,
        Unique

    }

    public enum Integrität
    {

        None,
        Restrict,
        Cascade,
        SetNull,
        SetDefault

    }


    [Serializable]
    public class TabellenDef
    {

        /// <summary>
        /// Table name returned by Baue from the CREATE line.
        /// </summary>
        public readonly string Name = "";

        private FeldDef[] felder;
        private IndexDef[] indizes;
        private SchlüsselDef[] schlüssel;
        private BedingungDef[] bedingungen;

        public string Charset = "";
        public string Collation = "";
        public Engine motor;

        /// <summary>
        /// Field lookup by name, built by Baue and rebuilt by PostDeserialisiere.
        /// </summary>
        [NonSerialized]
        public SortedList<string, FeldDef> sl_fielddef;
        [NonSerialized]
        private static StringBuilder sb = new StringBuilder(512);
        [NonSerialized]
        public char stat = 'u';
        [NonSerialized]
        private FeldDef autoinc;
        [NonSerialized]
        private SchlüsselDef primär;

        [NonSerialized]
        public List<string> bedingungenNamen = new List<string>();

        [NonSerialized]
        public SortedList<string, string> Feld_Mapping;

        [NonSerialized]
        public StatusTag Tag;

        [NonSerialized]
        public string Alter_Name = "";

        public SchlüsselDef Primär
        {
            get { return primär; }
        }

        public FeldDef AutoInc
        {
            get { return autoinc; }
        }

        public SchlüsselDef[] Schlüssel
        {
            get { return schlüssel; }
        }

        public IndexDef[] Indizes
        {
            get { return indizes; }
        }

        public BedingungDef[] Bedingungen
        {
            get { return bedingungen; }
        }

        public FeldDef[] Felder
        {
            get { return felder; }
        }


        /// <summary>
        /// Parses a CREATE TABLE text passed in directly.
        /// </summary>
        public TabellenDef(string ErstelleDef)
        {

            Feld_Mapping = new SortedList<string, string>( new StringIComparer<string>() );

            Name = Baue( ErstelleDef );

        }

        public TabellenDef(DatabaseLibrary.DbConnection DBC, string Name)
        {

            Feld_Mapping = new SortedList<string, string>( new StringIComparer<string>() );

            // Backticks in the name are doubled so it stays one quoted identifier; a null name
            // becomes an empty one.
            IList rowList = DBC.getSingleRow_Raw( "SHOW CREATE TABLE `" + ( Name ?? "" ).Replace( "`", "``" ) + "`" );


            // The statement in column 1 can arrive as bytes, which are decoded with the system
            // default encoding.
            if( rowList[1] is byte[] )
            {

                byte[] bcsdl = (byte[])rowList[1];

                using( StreamReader reader = new StreamReader( new MemoryStream( bcsdl ), Encoding.Default ) )
                    this.Name = Baue( reader.ReadToEnd() );

            }
            else
                this.Name = Baue( rowList[1].ToString() );

        }

        public string Alter_Skript()
        {

            sb.Length = 0;

            sb.Append("ALTER TABLE `" + Name + "`");

            sb.Append( Gen_Skript() );

            return sb.ToString();

        }

        /// <summary>
        /// Returns the table name from the CREATE line, or "" when there is none; lines are read
        /// one at a time, so each column, key or constraint must be on its own line.
        /// </summary>
        private string Baue(string SQL)
        {

            // Room for up to 256 each of keys, fields and constraints; indexes are not read here
            // and stay an empty array.
            SchlüsselDef[] sl = new SchlüsselDef[256];
            IndexDef[] il = new IndexDef[0];
            FeldDef[] fl = new FeldDef[256];
            BedingungDef[] cl = new BedingungDef[256];
            int i = 0;
            int j = 0;
            int k = 0;

            string[] lines = SQL.Split( '\n' );
            char[] trmLine = new char[] { ',', '\r' };

            string token,create_key = "";

            for( int l=0; l<lines.Length; l++ )
            {

                // Trailing commas and CR characters are cut so the last word of a line is clean.
                lines[l] = lines[l].Trim().TrimEnd(trmLine);

                if( lines[l] == "" )
                    continue;

                string[] fieldlst = lines[l].Split( ' ' );
                token = fieldlst[0].ToUpper();

                switch( token )
                {

                    case "CHECK":
                        continue;

                    case "":
                        continue;

                    case "CREATE":

                        // The third word of "CREATE TABLE `t` (" is the name, with a trailing "("
                        // removed.
                        create_key = Toolz.Säuberer( fieldlst[2].TrimEnd(new char[]{'('}) );
                        continue;

                    // The closing line carries the table options, read in a fixed order: ENGINE or
                    // TYPE, AUTO_INCREMENT, DEFAULT, CHARSET or CHARACTER SET, then COLLATE. E.g.
                    // ") ENGINE=X AUTO_INCREMENT=5 DEFAULT CHARSET=utf8" skips the counter and
                    // DEFAULT and sets Charset to "utf8".
                    case ")":

                        int fln = 1;
                        string ucstr = fieldlst[fln].ToUpper();

                        if( ucstr.StartsWith("ENGINE") || ucstr.StartsWith("TYPE") )
                        {

                            ucstr = ucstr.Remove(0,ucstr.IndexOf('=')+1).Trim();

                            try {

                                // Matched by name, ignoring case; an unknown engine becomes "TABLE
                                // error #2".
                                motor = (Engine) Enum.Parse(typeof(Engine), ucstr, true );

                            } catch {

                                throw new Exception("TABLE error #2.(" + ucstr + ")");

                            }


                            // Moving on only while a word remains keeps fln inside the array at
                            // the last option.
                            if( fieldlst.Length - 1 > fln )
                                fln++;

                            ucstr = fieldlst[fln].ToUpper();

                        }

                        if( ucstr.StartsWith("AUTO_INCREMENT") )
                        {

                            fln++;
                            ucstr = fieldlst[fln].ToUpper();

                        }

                        if( ucstr.StartsWith("DEFAULT") )
                        {

                            fln++;
                            ucstr = fieldlst[fln].ToUpper();

                        }

                        if( ucstr.StartsWith("CHARSET") )
                        {

                            // The upper-case copy has the same length, so its '=' position also
                            // cuts the original-case word correctly.
                            Charset = fieldlst[fln].Remove( 0, ucstr.IndexOf('=')+1).Trim();

                            if( fieldlst.Length - 1 > fln )
                                fln++;

                            ucstr = fieldlst[fln].ToUpper();

                        }
                        else if( ucstr.StartsWith("CHARACTER") )
                        {

                            // For the form "CHARACTER SET=x" the value is in the following word.
                            fln++;
                            Charset = fieldlst[fln].Remove( 0, fieldlst[fln].IndexOf('=')+1).Trim();

                            if( fieldlst.Length - 1 > fln )
                                fln++;

                            ucstr = fieldlst[fln].ToUpper();

                        }

                        if( ucstr.StartsWith("COLLATE") )
                        {

                            Collation = fieldlst[fln].Remove( 0, ucstr.IndexOf('=')+1).Trim();

                            if( fieldlst.Length - 1 > fln )
                                fln++;

                            ucstr = fieldlst[fln].ToUpper();

                        }

                        break;

                    case "INDEX":

                        // A line starting with INDEX is rejected.
                        throw new Exception("TABLE error #3.");

                    case "UNIQUE":
                    case "PRIMARY":
                    case "KEY":
                    case "FULLTEXT":

                        // The whole line goes to SchlüsselDef; a second primary key throws "TABLE
                        // error #1".
                        sl[i] = new SchlüsselDef( this, lines[l] );
                        if( sl[i].SchlüsselTyp == SchlüsselTyp.Primary )
                        {

                            if( primär != null )
                                throw new Exception("TABLE error #1.");

                            primär = sl[i];

                        }

                        i++;

                        break;

                    case "FOREIGN":
                    case "CONSTRAINT":

                        cl[k] = new BedingungDef( this, fieldlst );
                        k++;

                        break;

                    default:

                        // Any other first word starts a column; if several columns are
                        // auto-increment, the last one is kept.
                        fl[j] = new FeldDef( fieldlst );
                        if( fl[j].Auto_Inc )
                            autoinc = fl[j];

                        j++;

                        break;

                }

            }


            felder = new FeldDef[j];
            Array.Copy( fl, felder, j );

            // Add throws on names that are equal under the comparer; the lookup must exist before
            // the keys resolve their columns below.
            sl_fielddef = new SortedList<string, FeldDef>( felder.Length, new StringIComparer<string>() );
            foreach( FeldDef f in felder )
                sl_fielddef.Add( f.Name, f );


            indizes = il;

            schlüssel = new SchlüsselDef[i];
            Array.Copy( sl, schlüssel, i );

            // Must run after sl_fielddef is filled above.
            foreach( SchlüsselDef sdef in schlüssel )
                sdef.Update_FeldeRef();

            bedingungen = new BedingungDef[k];
            Array.Copy( cl, bedingungen, k );

            return create_key;

        }

        public string Drop_Skript()
        {

            return "DROP TABLE `" + Name + "`;";

        }

        /// <summary>
        /// Writes the fields, then the keys, and tags each key Checked as it is written.
        /// </summary>
        public string Erstelle_Skript()
        {

            sb.Length = 0;

            sb.Append("CREATE TABLE `" + Name + "` (\r\n");

            foreach( FeldDef f in Felder )
                sb.Append( f.Erstelle_Skript() );

            foreach( SchlüsselDef sd in Schlüssel)
            {

                sb.Append( sd.Erstelle_Skript() );
                sd.Tag = StatusTag.Checked;

            }

            // Removes the character three places from the end, which is the comma before the final
            // "\r\n" when the last entry ends in ",\r\n", as key clauses do.
            sb.Remove( sb.Length-3, 1 );
            sb.Append(')');

            sb.Append( Gen_Skript() );

            return sb.ToString();

        }

        /// <summary>
        /// Table options, e.g. " ENGINE=" plus the enum name, then " DEFAULT CHARACTER SET=utf8
        /// COLLATE=utf8_bin;"; empty charset or collation is left out.
        /// </summary>
        public string Gen_Skript()
        {

            string rv = " ENGINE=" + motor.ToString();

            if( Charset != "" )
                rv += " DEFAULT CHARACTER SET=" + Charset;

            if( Collation != "" )
                rv += " COLLATE=" + Collation;

            rv += ";";

            return rv;

        }

        /// <summary>
        /// Clears only the given flag bits, e.g. Modify|Checked with Checked leaves Modify.
        /// </summary>
        public void LöschStatus(StatusTag ST)
        {

            Tag &= ~ST;

        }

        /// <summary>
        /// Rebuilds every member that is not serialized after loading; sl_fielddef is filled before
        /// the keys resolve their columns.
        /// </summary>
        internal void PostDeserialisiere()
        {

            stat = 'u';
            Alter_Name = "";

            Feld_Mapping = new SortedList<string, string>( new StringIComparer<string>() );
            sl_fielddef = new SortedList<string, FeldDef>( felder.Length, new StringIComparer<string>() );
            foreach( FeldDef f in felder )
            {

                f.stat = 'u';

                sl_fielddef.Add( f.Name, f );
                if( f.Auto_Inc )
                    autoinc = f;

            }

            foreach( SchlüsselDef s in schlüssel )
            {

                s.tabdef = this;

                // If several keys are primary, the last one found is kept.
                if( s.SchlüsselTyp == SchlüsselTyp.Primary )
                    primär = s;

            }

            foreach( SchlüsselDef s in schlüssel )
                s.Update_FeldeRef();

            foreach( BedingungDef c in bedingungen )
                c.tabdef = this;

            bedingungenNamen = new List<string>();

        }

        /// <summary>
        /// Clears the tags and rename data of the table and all its parts; null arrays are skipped.
        /// </summary>
        public void Reset()
        {

            Alter_Name = "";
            Tag = StatusTag.None;

            if( primär != null )
                primär.Tag = StatusTag.None;

            if( autoinc != null )
                autoinc.Tag = StatusTag.None;


            if( felder != null )
                foreach( FeldDef f in felder )
                {

                    f.Tag = StatusTag.None;
                    f.Old_Name = "";
                    f.stat = 'u';

                }

            if( schlüssel != null )
                foreach( SchlüsselDef s in schlüssel )
                    s.Tag = StatusTag.None;

            if( indizes != null )
                foreach( IndexDef i in indizes )
                    i.Tag = StatusTag.None;

            if( bedingungen != null )
                foreach( BedingungDef c in bedingungen )
                    c.Tag = StatusTag.None;

        }

        public string Umbenennen_Skript()
        {

            // Gives an empty script when the old name equals the current one.
            if( Alter_Name == Name )
                return "";

            return "RENAME TABLE `" + Alter_Name + "` TO `" + Name + "`;";

        }

    }

}
