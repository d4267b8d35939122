/*
 * Holds the parts of a stored procedure or function definition and turns them back into SQL
 * scripts. The second constructor asks the server for the object's SHOW CREATE text and hands it
 * to the virtual Baue. Derived classes override Baue to fill the public fields and return the
 * name; the base version returns an empty name. Gen_Skript and LöschSkript rebuild script text
 * from those fields through one static StringBuilder. Tag carries status flags that LöschStatus
 * and Wiederherstellen clear.
 */
using System.Collections;
using System.Text;
using System;
using System.IO;
using DatabaseLibrary;

namespace UpdateLibrary
{
    [Serializable]
    public class Base_FP_Def
    {
        [NonSerialized]
        public StatusTag Tag;
        [NonSerialized]
        protected static StringBuilder sb = new StringBuilder(512);

        public bool deterministic;

        public string characteristic = "";
        public string comment = "";
        public string definer = "";
        public string definition = "";
        public string result = "";

        protected string name = "";
        public string proc_label = "";
        public string security_type = "";
        public string language = "";


        #region Properties

        public string Name
        {
            get { return name; }
        }

        #endregion

        #region Constructors

        public Base_FP_Def()
        {
        }

        public Base_FP_Def(DbConnection DBC, string ObjType, string ObjName)
        {
            // Backticks in the name are doubled so it stays one quoted identifier, and a null name
            // becomes empty. The third column of the returned row holds the CREATE text.
            IList SL = DBC.getSingleRow_Raw("SHOW CREATE " + ObjType + " `" + (ObjName ?? "").Replace("`", "``") + "`");

            // The text can arrive as raw bytes or as a string; bytes are decoded with the system
            // default code page.
            if (SL[2] is byte[])
            {//MemoryStream:8MB, char:16MB, sting:32MB
                using (MemoryStream ms = new MemoryStream((byte[])SL[2]))
                {
                    using (StreamReader s = new StreamReader(ms, Encoding.Default))
                    {
                        name = Baue(s.ReadToEnd());
                        s.Close();
                        ms.Close();
                    }
                }
            }
            else
            {
                name = Baue(SL[2].ToString());
            }
        }

        #endregion

        #region Methods

        protected virtual string Baue(string SQL)
        {
            return "";
        }

        public string LöschSkript()
        {
            sb.Length = 0;
            sb.Append("DROP ");
            // ProcedureDef instances drop a PROCEDURE; every other instance drops a FUNCTION.
            sb.Append(((this is ProcedureDef) ? "PROCEDURE" : "FUNCTION"));
            sb.AppendFormat(" `{0}`;", name);

            return sb.ToString();
        }

        /// <summary>
        /// Clears only the given flag bits; the other flags in Tag stay set.
        /// </summary>
        public void LöschStatus(StatusTag ST)
        {
            Tag = Tag & ~ST;
        }

        /// <summary>
        /// Writes Modus, an optional DEFINER and Header, then one line for each non-empty
        /// characteristic and finally the body. Body lines are split on \n with a trailing \r
        /// removed. BEGIN and END get two spaces and all other lines three, joined by \r\n with
        /// none after the last. Example: definition "BEGIN\r\nSELECT 1;\r\nEND" becomes "
        /// BEGIN\r\n   SELECT 1;\r\n  END;".
        /// </summary>
        protected string Gen_Skript(string Modus, string Header)
        {
            sb.Length = 0;
            sb.Append(Modus);
            if (definer != "")
                sb.AppendFormat(" DEFINER={0}", definer);
            sb.Append(Header);

            if (language != "")
                sb.AppendFormat("  LANGUAGE {0}\r\n", language);
            if (characteristic != "")
                sb.AppendFormat("  {0}\r\n", characteristic);
            if (security_type != "")
                sb.AppendFormat("  SQL SECURITY {0}\r\n", security_type);
            if (comment != "")
                sb.AppendFormat("  COMMENT {0}\r\n", comment);
            if (proc_label != "")
                sb.AppendFormat("  {0}:\r\n", proc_label);
            if (definition != "")
            {
                var sl = definition.Split('\n');
                for (int u = 0; u < sl.Length; u++)
                {
                    string s = sl[u].TrimEnd('\r');
                    if (s == "BEGIN" || s == "END")
                        sb.Append("  ").Append(s);
                    else
                        sb.Append("   ").Append(s);
                    if (u < sl.Length - 1)
                        sb.Append("\r\n");
                }

                // A labelled body is closed by repeating the label after its last line, matching
                // the label line written before it.
                if (proc_label != "")
                    sb.AppendFormat("  {0}", proc_label);
            }

            sb.Append(';');
            return sb.ToString();
        }

        public void Wiederherstellen()
        {
            Tag = StatusTag.None;
        }

        #endregion
    }
}
