/*
 * Parses one column definition, already split into tokens, into a name, a type and option flags.
 * It then writes that definition back as a MySQL-style column clause for CREATE TABLE or for ALTER
 * TABLE ADD, MODIFY, CHANGE or DROP. The constructor takes the name from the first token and the
 * type from the first non-empty token after it, and throws on any token it does not know. Each
 * script method clears a static StringBuilder shared by all instances and writes the clause head.
 * Gen_Script then appends the options and a trailing ",\r\n", so one script call must finish
 * before the next begins.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace UpdateLibrary
{
    [Serializable()]
    public class FeldDef
    {
        readonly public string Name = null;
        public string Typ = null;
        /// <summary>
        /// stat, Tag and Old_Name are runtime bookkeeping and are left out of serialisation; only
        /// the parsed definition is stored.
        /// </summary>
        [NonSerialized()]
        public char stat = 'u';
        public bool Unsigned = false, Binary = false, Zerofill = false, Not_Null = false;
        public string Default = "";
        public bool Auto_Inc = false;
        public string Charset = "";
        public string Collation = "";
        [NonSerialized()]
        public StatusTag Tag;  // not for serialisation
        [NonSerialized()]
        public string Old_Name = "";

        public FeldDef(string[] Def)
        {
            int EL = Def.Length - 1;
            // Without this, a last token such as "NULL," would not match its switch case and would
            // throw FIELD error #1.
            Def[EL] = Def[EL].TrimEnd(new char[] { ',' }); // letztes ',' löschen

            Name = Toolz.Säuberer(Def[0]);
            Debug.Assert(Name != null);

            // Typ ermitteln
            int i = 1;
            // Skips empty tokens left by repeated spaces between the name and the type.
            for (; Def[i] == ""; i++) { }

            Typ = Def[i];
            Debug.Assert(Typ != null);
            i++;

            string cToken;

            bool NotFlag = false;
            for (; i <= EL; i++)
            {
                cToken = Def[i].ToUpper();
                switch (cToken)
                {
                    case "NATIONAL":
                        continue;

                    case "":
                        continue;

                    case "UNSIGNED":
                        Unsigned = true;
                        continue;

                    case "BINARY":
                        Binary = true;
                        continue;

                    case "ZEROFILL":
                        Zerofill = true;
                        continue;

                    // Default
                    case "DEFAULT":
                        // DEFAULT takes every remaining token, so any option after it becomes part
                        // of the value; for example, tokens DEFAULT, 'a and b' give Default "'a
                        // b'". The loop leaves i at EL, and continue moves it to EL+1.
                        ++i;
                        Default = Def[i];
                        while (i < EL)
                        {
                            ++i;
                            Default += " " + Def[i];
                        }
                        continue;

                    // NOT only sets a flag; Not_Null becomes true only when a later NULL token
                    // follows, and a plain NULL leaves it false.
                    case "NOT":
                        NotFlag = true;
                        continue;

                    case "NULL":
                        if (NotFlag)
                            Not_Null = true;
                        continue;

                    case "AUTO_INCREMENT":
                        Auto_Inc = true;
                        continue;

                    // CHARACTER SET
                    case "CHARACTER":
                        if (Def[i + 1].ToUpper() == "SET")
                        {
                            // Steps over both SET and the charset name, so that the name is not
                            // read again as an option.
                            i += 2;
                            Charset = Def[i];
                            continue;
                        }
                        continue;

                    case "COLLATE":
                        Collation = Def[++i];
                        continue;

                    default:
                        throw new Exception("FIELD error #1. [Token:" + cToken + "]");
                }
            }

            // The token walk must stop exactly one past the last token.
            if (i != EL + 1)
                throw new Exception("FIELD error #2.");
        }

        [NonSerialized()] private static StringBuilder sb = new StringBuilder(128);

        public string Erstelle_Skript()
        {
            sb.Length = 0;
            sb.Append("  `").Append(Name).Append("` ").Append(Typ);
            return Gen_Script();
        }

        public string FügeHinzu_Skript()
        {
            sb.Length = 0;
            sb.Append("  ADD COLUMN `").Append(Name).Append("` ").Append(Typ);
            return Gen_Script();
        }

        /// <summary>
        /// Expects sb to already hold the clause head, and appends the options in a fixed order.
        /// Default is written exactly as it was parsed, including any quotes.
        /// </summary>
        private string Gen_Script()
        {
            if (Unsigned)
                sb.Append(" UNSIGNED");

            if (Binary)
                sb.Append(" BINARY");

            if (Zerofill)
                sb.Append(" ZEROFILL");

            if (Charset != "")
                sb.Append(" CHARACTER SET ").Append(Charset);

            if (Collation != "")
                sb.Append(" COLLATE ").Append(Collation);

            if (Not_Null)
                sb.Append(" NOT NULL");

            if (Default != "")
                sb.Append(" DEFAULT ").Append(Default);

            if (Auto_Inc)
                sb.Append(" AUTO_INCREMENT");

            return sb.Append(",\r\n").ToString();
        }

        public string Lösche_Skript()
        {
            // A drop needs only the column name, so it does not use the shared builder.
            return "  DROP COLUMN `" + Name + "`,\r\n";
        }

        public string Modifiziere_Skript()
        {
            sb.Length = 0;
            sb.Append("  MODIFY COLUMN `").Append(Name).Append("` ").Append(Typ);
            return Gen_Script();
        }

        public string Umbennen_Skript()
        {
            sb.Length = 0;
            // Returns an empty string when the name has not changed, so no CHANGE clause is
            // produced.
            if (Old_Name == Name)
                return "";
            sb.Append("  CHANGE COLUMN `").Append(Old_Name).Append("` `").Append(Name).Append("` ").Append(Typ);
            return Gen_Script();
        }
    }
}
