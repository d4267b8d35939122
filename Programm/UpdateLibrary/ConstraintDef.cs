/*
 * Models one foreign key constraint of a table, parsed from the tokens of its definition, and
 * produces the clauses that add or drop it. The constructor fills foreignKey, referenceKey and the
 * two integrity rules. Afterwards Update_R_Tabellen runs with the full table list to set
 * ref_f_key, ref_r_table and ref_r_key to matching keys of the own and the referenced table. Those
 * links are not serialized, so after deserialization they stay empty until Update_R_Tabellen runs
 * again. FügeHinzu_Skript shares a list of used constraint names across calls to keep generated
 * names unique.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Tools;

namespace UpdateLibrary
{
    [Serializable]
    public class ConstraintDef
    {
        internal KeyDef foreignKey;
        internal KeyDef referenceKey;
        internal Integrity Delete;
        internal Integrity Update;

        [NonSerialized]
        internal StatusTag Tag;

        [NonSerialized]
        internal TableDef ref_r_table;
        [NonSerialized]
        internal TableDef tabdef;
        [NonSerialized]
        internal List<KeyDef> ref_f_key;
        [NonSerialized]
        internal List<KeyDef> ref_r_key;

        internal ConType type = ConType.Foreign;
        internal string Name = "";

        #region Construktoren

        /// <summary>
        /// Def is the definition split into tokens. Example: CONSTRAINT `fk1` FOREIGN KEY (`a`,
        /// `b`) REFERENCES `t2` (`x`,`y`) ON DELETE CASCADE gives 12 tokens. The name becomes fk1,
        /// tokens 4 and 5 are joined into the foreign key text and tokens 7 and 8 into the
        /// reference text. The ON clause ends with i at 12, which equals the length, so no error is
        /// raised.
        /// </summary>
        public ConstraintDef(TableDef Tabellen_def, string[] Def)
        {
            int i = 0;
            int l = Def.Length;

            tabdef = Tabellen_def;

            if (Def[i].ToUpper() == "CONSTRAINT")
            {
                i++;
                Name = Toolz.Säuberer(Def[i]);
                i++;
            }

            if (Def[i].ToUpper() != "FOREIGN" || Def[i + 1].ToUpper() != "KEY")
                throw new Exception("FK error #1.");

            // i now points at KEY. The loop first advances, then joins tokens without separators
            // up to and including the first one that holds a closing parenthesis.
            i++;

            string t = "";
            do
            {
                i++;
                t += Def[i];
            }

            while (Def[i].IndexOf(')') == -1);

            foreignKey = new KeyDef(Tabellen_def, t);
            foreignKey.KeyType = KeyType.Foreign;

            i++;

            if (Def[i].ToUpper() != "REFERENCES")
                throw new Exception("FK error #3.");

            // The reference text takes the table token plus the column list. RefTable later reads
            // referenceKey.Name, and Update_R_Tabellen looks that value up as a table name.
            t = "";
            do
            {
                i++;
                t += Def[i];
            }
            while (Def[i].IndexOf(')') == -1);

            referenceKey = new KeyDef(Tabellen_def, t);
            referenceKey.KeyType = KeyType.Reference;

            i++;

            // Each ON clause needs at least three tokens. Restriktion_Lader leaves i on the last
            // token of the action, so the loop's increment steps past it. The check after the loop
            // rejects any leftover token.
            for (; i + 3 <= l; i++)
            {
                if (Def[i].ToUpper() == "ON")
                {
                    i++;
                    if (Def[i].ToUpper() == "DELETE")
                    {
                        i++;
                        Restriktion_Lader(Def, ref i, ref Delete);
                    }
                    else if (Def[i].ToUpper() == "UPDATE")
                    {
                        i++;
                        Restriktion_Lader(Def, ref i, ref Update);
                    }
                }
                else
                {
                    throw new Exception("Unbekanntes Token (#3): " + Def[i]);
                }
            }

            if (i != l)
                throw new Exception("Unbekanntes Token (#4): " + Def[i]);
        }

        #endregion

        #region Properties

        public string[] ForKeyColumns
        {
            get { return foreignKey.Columns; }
        }

        public string[] RefColumns
        {
            get { return referenceKey.Columns; }
        }

        public string ForKeyName
        {
            get { return foreignKey.Name; }
        }

        public string RefColumns_Str
        {
            get { return referenceKey.Columns_Str; }
        }

        public string RefTable
        {
            get { return referenceKey.Name; }
        }

        #endregion

        #region Methods

        [NonSerialized]
        static System.Text.StringBuilder sb = new System.Text.StringBuilder(128);

        /// <summary>
        /// Baut die Foreign Key Angabe auf
        /// </summary>
        /// <returns></returns>
        public string FügeHinzu_Skript(ref List<string> BedingungenNamen)
        {
            // An empty Name writes no name and leaves BedingungenNamen untouched. A taken name is
            // replaced by table name + "_ibfk_" + n, with n counted up from 1 until free. Example:
            // with fk1 and orders_ibfk_1 already listed, table orders gets orders_ibfk_2. The
            // chosen name is added to the list so later calls skip it.
            sb.Length = 0;
            sb.Append("  ADD CONSTRAINT ");
            
            // Vergebene Namen Prüfen
            if (Name != "")
            {
                string t = Name;
                if (BedingungenNamen.Contains(t))
                {
                    // template
                    string p = tabdef.Name + "_ibfk_";
                    int i = 0;
                    do
                    {
                        i++;
                        t = p + i.ToString();
                    }
                    while (BedingungenNamen.Contains(t));
                }
                sb.Append(" `" + t + "`");
                BedingungenNamen.Add(t);
            }

            sb.Append(" FOREIGN KEY");
            sb.Append(" (");
            foreach (string s in foreignKey.Columns)
                sb.Append("`" + s + "`,");
            // Each column is written with a trailing comma, and that last comma is overwritten
            // with the closing parenthesis.
            sb[sb.Length - 1] = ')';

            sb.Append(" REFERENCES `" + RefTable + "` (");
            foreach (string s in referenceKey.Columns)
                sb.Append("`" + s + "`,");
            sb[sb.Length - 1] = ')';

            // Rules left at Integrity.None are omitted from the clause.
            if (Delete != Integrity.None)
                sb.Append(" ON DELETE " + Restriktionzuweisen(Delete));

            if (Update != Integrity.None)
                sb.Append(" ON UPDATE " + Restriktionzuweisen(Update));
            
            // The clause ends with a comma and a line break so callers can chain several clauses.
            return sb.Append(",\r\n").ToString();
        }

        public string Lösch_Skript()
        {
            if (Tag != StatusTag.Modify)
                return "  DROP FOREIGN KEY `" + Name + "`,\r\n";
            else
                return "  /* M */ DROP FOREIGN KEY `" + Name + "`,\r\n";
        }

        /// <summary>
        /// Collects keys of the own table whose column text starts, ignoring case, with the foreign
        /// key's column text. Exact-length matches go to the front and longer ones to the end, so
        /// ref_f_key[0] is an exact match whenever one exists. Because the test compares
        /// characters, a key whose column text merely begins with the same characters also counts.
        /// </summary>
        private void Update_F_SchlüsselRef()
        {
            int l = foreignKey.Columns_Str.Length;

            ref_f_key = new List<KeyDef>(tabdef.Keys.Length);

            foreach (KeyDef k in tabdef.Keys)
            {
                if (l <= k.Columns_Str.Length)
                {
                    if (string.Compare(foreignKey.Columns_Str, 0, k.Columns_Str, 0, l, true) == 0)
                    {
                        if (l == k.Columns_Str.Length)
                            ref_f_key.Insert(0, k);
                        else
                            ref_f_key.Add(k);
                    }
                }
            }

            ref_f_key.TrimExcess();

            if (ref_f_key.Count == 0)
                Trace.Assert(false, "Kein FrgnKey für FKey " + tabdef.Name);
        }

        /// <summary>
        /// Uses the same matching as Update_F_SchlüsselRef, but against the referenced table's
        /// keys, so ref_r_table must be set first. More than one match is only logged.
        /// </summary>
        private void Update_R_SchlüsselRef()
        {
            int l = referenceKey.Columns_Str.Length;

            ref_r_key = new List<KeyDef>(ref_r_table.Keys.Length);

            foreach (KeyDef k in ref_r_table.Keys)
            {
                if (l <= k.Columns_Str.Length)
                {
                    if (string.Compare(referenceKey.Columns_Str, 0, k.Columns_Str, 0, l, true) == 0)
                    {
                        if (l == k.Columns_Str.Length)
                            ref_r_key.Insert(0, k);
                        else
                            ref_r_key.Add(k);
                    }
                }
            }

            ref_r_key.TrimExcess();

            if (ref_r_key.Count == 0)
                Trace.Assert(false, "Kein RefKey für FKey " + tabdef.Name);

            if (ref_r_key.Count > 1)
                Trace.WriteLine(tabdef.Name + ": " + ref_r_key.Count, "FKEYCNT_R: ");
        }


        /// <summary>
        /// Links the own table's keys first, then finds the referenced table by RefTable using the
        /// list's comparer and links its keys. If that table is missing, ref_r_table and ref_r_key
        /// keep their previous values and Trace.Assert reports it.
        /// </summary>
        internal void Update_R_Tabellen(SortedList<string, TableDef> Tabellen)
        {
            Update_F_SchlüsselRef();

            int i = Tabellen.IndexOfKey(RefTable);
            if (i >= 0)
            {
                ref_r_table = Tabellen.Values[i];
                Update_R_SchlüsselRef();
            }
            else
                Trace.Assert(false, "ConstraintDef.Update_R_Table: RefTable " + RefTable + " not found !");
        }

        private static void Restriktion_Lader(string[] SL, ref int I, ref Integrity Upd_Lös)
        {
            switch (SL[I].ToUpper())
            {
                case "NO":
                    I++;
                    break;
                case "CASCADE":
                    Upd_Lös = Integrity.Cascade;
                    break;
                case "RESTRICT":
                    Upd_Lös = Integrity.Restrict;
                    break;
                case "SET":
                    I++;
                    switch (SL[I].ToUpper())
                    {
                        case "NULL":
                            Upd_Lös = Integrity.SetNull;
                            break;
                        case "DEFAULT":
                            Upd_Lös = Integrity.SetDefault;
                            break;
                        default:
                            throw new Exception("Unbekanntes Token (#1): " + SL[I]);
                    }

                    break;
                default:
                    throw new Exception("Unbekanntes Token (#2): " + SL[I]);
            }
        }

        /// <summary>
        /// Integrity.None and any value not listed fall back to NO ACTION.
        /// </summary>
        private static string Restriktionzuweisen(Integrity Upd_Del)
        {
            if (Upd_Del == Integrity.Cascade) return "CASCADE";
            if (Upd_Del == Integrity.Restrict) return "RESTRICT";
            if (Upd_Del == Integrity.SetDefault) return "SET DEFAULT";
            if (Upd_Del == Integrity.SetNull) return "SET NULL";
            return "NO ACTION";
        }

        #endregion
    }
}
