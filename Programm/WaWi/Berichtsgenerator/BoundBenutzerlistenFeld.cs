/*
 * Represents one selectable report column bound to a specific table join. It derives SQL-safe
 * aliases from the join's table alias and the field name, and turns technical names such as
 * table_FieldID2 into display text. Only the field part of such a name is translated; the table
 * prefix and the ID suffix are kept as they are.
 */
using System.Text.RegularExpressions;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Berichtsgenerator;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
    /// <summary>
    /// Listenfeld für einen Benutzerreport. Da es eine aktive Report-Komponente immer ein
    /// Original des Features in der Datenbank gibt, wird eine Referenz auf die
    /// Join-Table mitgeführt.
    /// </summary>
    public class BoundBenutzerlistenFeld : BenutzerlistenFeld
    {
        #region Properties

        /// <summary>
        /// Binds the field to a join without choosing a column.
        /// </summary>
        public BoundBenutzerlistenFeld(TableJoin TableJoin)
        {
            tableJoin = TableJoin;
        }

        /// <summary>
        /// Binds a join and a column, and uses the column name as the initial friendly name.
        /// </summary>
        public BoundBenutzerlistenFeld(TableJoin TableJoin, TableColumn Col)
        {
            tableJoin = TableJoin;
            column = Col;
            friendlyName = Col.ColumnName;
        }

        public TableJoin TableJoin
        {
            get
            {
                return tableJoin;
            }
        }

        /// <summary>
        /// Reportübergreifend sicherer inoffizieller Name des Feldes
        /// </summary>
        public string Alias
        {
            // Builds the table alias, an underscore, and the sanitized friendly name, for example
            // Kunde plus "Straße Nr." gives Kunde_Strasse_Nr_. When UseOldAlias is set, the
            // column's own alias is used instead.
            get
            {
                if (UseOldAlias)
                {
                    return Alias2;
                }
                return this.TableJoin.Tabelle.Table.Alias + "_" + SafeName(FriendlyName);
            }
        }

        public string AliasÜbersetzt { get
            {
                if (UseOldAlias)
                {
                    return Alias2;
                }
                // Same form as Alias, but built from the translated friendly name, so the result
                // depends on the user's language.
                return this.TableJoin.Tabelle.Table.Alias + "_" + SafeName(FriendlyNameÜbersetzt);
            }
        }

        public string Alias2 { get { return TableColumn.Alias; } }

        /// <summary>
        /// Liefert den qualifizierten Namen für bedingungen
        /// </summary>
        public string Qualified { get { return TableColumn.QualifiedName; } }

        /// <summary>
        /// Dots become underscores so that Übersetzen treats the part before the first dot as the
        /// table prefix.
        /// </summary>
        public string Qualifiedübersetzt { get { return Übersetzen(TableColumn.QualifiedName.Replace('.', '_')); } }

        /// <summary>
        /// Signalisiert, dass statt des berechneten Alias der Alias der Tabellenspalte verwendet wird.
        /// </summary>
        public bool UseOldAlias;
        #endregion

        #region Eigene Methoden

        public override string ToString()
        {
            return BoundBenutzerlistenFeld.Übersetzen(Alias);
        }

        /// <summary>
        /// Replaces lowercase umlauts and ß with their two-letter forms, then turns every remaining
        /// non-ASCII-alphanumeric character into an underscore. Uppercase umlauts are not mapped,
        /// so "Übersicht" becomes "_bersicht".
        /// </summary>
        public static string SafeName(string S)
        {
            S = S.Replace("ä", "ae");
            S = S.Replace("ö", "oe");
            S = S.Replace("ü", "ue");
            S = S.Replace("ß", "ss");

            return Regex.Replace(S, @"[^a-zA-Z0-9]", "_");
        }

        #endregion

        #region Statische Methoden

        /// <summary>
        /// Splits the name into a table prefix (up to and including the first underscore), a field
        /// part, and an ID suffix. Only the field part is translated. Example: "art_KundeID2" gives
        /// "art_", "Kunde" and "ID2", and the result is "art_" plus the translation of "Kunde" plus
        /// "ID2".
        /// </summary>
        public static string Übersetzen(string Unübersetzt)
        {
            var retVal = Unübersetzt;
            var tableIdent = "";
            var fieldIdent = "";
            var idIdent = "";

            // An underscore at position 0 does not count as a separator, so "_x" is treated
            // entirely as a field name.
            if (retVal.IndexOf('_') > 0)
            {
                tableIdent = retVal.Substring(0, retVal.IndexOf('_') + 1);
                fieldIdent = retVal.Substring(retVal.IndexOf('_') + 1, retVal.Length - retVal.IndexOf('_') - 1);
            }
            else
            {
                fieldIdent = retVal;
            }

            // ID1, ID2 and ID3 are checked before plain ID, so the digit stays in the suffix. A
            // match at position 0 is ignored, so a field named "ID" stays whole and is translated.
            if (fieldIdent.IndexOf("ID1") > 0)
            {
                idIdent = fieldIdent.Substring(fieldIdent.IndexOf("ID1"), fieldIdent.Length - fieldIdent.IndexOf("ID1"));
                fieldIdent = fieldIdent.Substring(0, fieldIdent.IndexOf("ID1"));
            }
            else if (fieldIdent.IndexOf("ID2") > 0)
            {
                idIdent = fieldIdent.Substring(fieldIdent.IndexOf("ID2"), fieldIdent.Length - fieldIdent.IndexOf("ID2"));
                fieldIdent = fieldIdent.Substring(0, fieldIdent.IndexOf("ID2"));
            }
            else if (fieldIdent.IndexOf("ID3") > 0)
            {
                idIdent = fieldIdent.Substring(fieldIdent.IndexOf("ID3"), fieldIdent.Length - fieldIdent.IndexOf("ID3"));
                fieldIdent = fieldIdent.Substring(0, fieldIdent.IndexOf("ID3"));
            }
            else if (fieldIdent.IndexOf("ID") > 0)
            {
                idIdent = fieldIdent.Substring(fieldIdent.IndexOf("ID"), fieldIdent.Length - fieldIdent.IndexOf("ID"));
                fieldIdent = fieldIdent.Substring(0, fieldIdent.IndexOf("ID"));
            }

            fieldIdent = Sprachtools.TranslateVar(fieldIdent);
            retVal = tableIdent + fieldIdent + idIdent;
            return retVal;
        }

        #endregion

        private TableJoin tableJoin;
    }
}
