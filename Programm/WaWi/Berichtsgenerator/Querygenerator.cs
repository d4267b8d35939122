/*
 * Builds one SQL SELECT statement for a user-defined report (BenutzerReport) in the constructor
 * and exposes it through QueryString. The constructor chains the helpers on one StringBuilder in a
 * fixed order: the selected columns, with CASE texts for enum fields and the main table key;
 * FromAndWhere's FROM list and JOIN chain, ordered so each join follows its target; WhereBuilder's
 * grouped filter conditions; and an ORDER BY by column position. Temporary tables among the joins
 * are created and put in query mode only with the GenerateTemp flag, and every temporary table in
 * the joins is set back to design mode once the statement is built. The static helpers
 * GetBedingung, ValueToDBValue and WhereBuilder turn filter conditions into SQL text. Abs2RelDate
 * and Rel2AbsDate convert between absolute dates and dates relative to a year-1000 origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Berichtsgenerator;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Globalization;
using System.Windows.Forms;
using Fenvito.Dal;
using Schema = Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using SortOrder = System.Windows.Forms.SortOrder;

namespace WaWi.Berichtsgenerator
{
    public class Querygenerator
    {
        readonly BenutzerReport benutzerreport;
        readonly List<BoundBenutzerlistenFeld> resultColumns;
        readonly string query;
        /// <summary>
        /// Ticks of the origin of the relative date axis: Abs2RelDate maps DateBasis onto this
        /// point, and Rel2AbsDate maps it back.
        /// </summary>
        readonly static long ticksYear1000 = new DateTime(1000, 1, 1).Ticks;
        /// <summary>
        /// Filled by the constructor only when Flags equals GenerateTemp, and then holds each
        /// temporary table it created, in join order.
        /// </summary>
        public List<TmpTable> UsedTmpTables = new List<TmpTable>();
		/// <summary>
		/// Builds the complete statement at once. The order is SELECT fields, then FROM/JOIN text
		/// ending in WHERE, then conditions, then ORDER BY, because each helper appends to the same
		/// builder.
		/// </summary>
		public Querygenerator(BenutzerReport Benutzerreport, List<BoundBenutzerlistenFeld> ResultColumns,
			List<string> GroupByFields, int SortColumn, SortOrder SortOrder, int Flags)
        {
            resultColumns = ResultColumns;
            benutzerreport = Benutzerreport;
            FilterConditionCollection filter = benutzerreport.Suchbedingungen;
            TableJoinCollection tables;
            StringBuilder SB;
            #region appende generate join in temporary table...
            // This is an equality test, not a bit test, so GenerateTemp combined with NoKey skips
            // this block.
            if (Flags == (int)ToolFlags.GenerateTemp)
            {
                tables = benutzerreport.TableJoins;
                for (int i = 0; i < tables.Count; i++)
                    if (tables[i].Tabelle.IsTemporär)
                    {
                        TmpTable tmp = tables[i].Tabelle.Table as TmpTable;
                        // Each temporary table is filled from the report's own filter conditions
                        // before it is queried.
                        tmp.Create(filter);
                        tmp.opmode = OpMode.Query;
                        UsedTmpTables.Add(tmp);
                    }
                for (int i = 0; i < UsedTmpTables.Count; i++)
                {
                    if (UsedTmpTables[i].opmode != OpMode.Query)
                        UsedTmpTables[i].opmode = OpMode.Query;
                }
            }
            #endregion

            // Article reports and reports flagged for unique records get DISTINCT, so rows
            // duplicated by the joins collapse to one.
            if (benutzerreport.Modul == Modul.Artikel || benutzerreport.EindeutigeDatensätze)
                SB = new StringBuilder("SELECT DISTINCT ");
            else
                SB = new StringBuilder("SELECT ");
            // NoKey is tested as a bit. When it is set, the main table key is left out unless no
            // result columns are given.
            AppendSelectionFields(SB, resultColumns, (Flags & (int)ToolFlags.NoKey) == (int)ToolFlags.NoKey);
            SB.Append(' ');
            // FromAndWhere ends with " WHERE", so the filter text appended next completes the
            // clause.
            SB.Append(FromAndWhere());
            SB.Append(' ');
            // Appends " TRUE" when no active conditions exist, keeping the WHERE clause valid.
            WhereBuilder(benutzerreport.Suchbedingungen, ref SB);
            AppendOrderByClause(SB, SortColumn, SortOrder);
            query = SB.ToString();
            // Every temporary table in the joins is returned to design mode, whether or not this
            // call created it.
            tables = benutzerreport.TableJoins;
            for (int i = 0; i < tables.Count; i++)
                if (tables[i].Tabelle.IsTemporär)
                    (tables[i].Tabelle.Table as TmpTable).opmode = OpMode.Design;
        }
		/// <summary>
		/// Same as the full constructor with no flags: no temporary tables are created and the key
		/// column is selected.
		/// </summary>
		public Querygenerator(BenutzerReport Benutzerreport, List<BoundBenutzerlistenFeld> ResultColumns,
			List<string> GroupByFields, int SortColumn, SortOrder SortOrder):
			this(Benutzerreport, ResultColumns, GroupByFields, SortColumn, SortOrder, (int)ToolFlags.None)
		{
		}
        #region Properties

			List<BoundBenutzerlistenFeld> ResultColumns { get { return resultColumns; } }
			/// <summary>
			/// The SQL text built by the constructor; nothing in this class changes it afterwards.
			/// </summary>
			public string QueryString { get { return query; } }

        #endregion
        #region Methoden
			void AppendGroupByClause(StringBuilder SB, List<string> GroupByFields)
			{
				if(GroupByFields.Count == 0) return;
				SB.Append(" GROUP BY ");
				foreach(string s in GroupByFields) SB.Append(s.Replace('_', '.')).Append(",");
				SB.Remove(SB.Length - 1, 1);
			}

			/// <summary>
			/// SortColumn is a 1-based position in the select list, as a numeric SQL ORDER BY uses
			/// it, and 0 or SortOrder.None adds nothing. Example: SortColumn 3 with Descending
			/// gives " ORDER BY 3 DESC".
			/// </summary>
			void AppendOrderByClause(StringBuilder SB, int SortColumn, SortOrder SortOrder)
			{
				if(SortOrder == SortOrder.None || SortColumn == 0) return;
				SB.Append(string.Format(" ORDER BY {0} {1}", SortColumn, (SortOrder == SortOrder.Ascending ? "ASC" : "DESC")));
			}
			
			/// <summary>
			/// Writes "expr AS alias" pairs separated by commas. The main table key from
			/// GetPrimaryKey is appended under its alias with '.' replaced by '_', unless it is
			/// excluded or already selected under that alias. For example, key k.ID is appended as
			/// "k.ID AS k_ID" unless some column already has alias k_ID. With an empty column list
			/// the key is always added, so the select list is not empty.
			/// </summary>
			void AppendSelectionFields(StringBuilder SB, List<BoundBenutzerlistenFeld> ResultColumns, bool ExclPrimaryKey)
			{
				string PK = GetPrimaryKey().Replace('.', '_');
				bool AppendPK = !ExclPrimaryKey || ResultColumns == null || ResultColumns.Count == 0;
				bool AppendAbschlagsmengeOnce = false;
				foreach(BoundBenutzerlistenFeld f in ResultColumns)
				{
					// Enum fields are rendered as a CASE over their stored numbers, so the report
					// shows text instead of codes.
					if (f.Typ.ID >= FeldTyp.MinEnumType && f.Typ.ID <= FeldTyp.MaxEnumType)
					{
						//This block turns a SELECT xy AS Xyz into something like:
						//  CASE WHEN `xy`=1 THEN 'X' WHEN `xy`=2 THEN 'Y' ... ELSE 'Z' END AS Xyz
						//  -1=NULL
						Type enumType = FeldTypConverter.GetEnumByFeldTyp(f.Typ);
						SB.Append(FeldTypConverter.CreateEnumCase(f, enumType));

						// Once a BelegTypenEnum column has been seen, later amount columns are
						// sign-flipped for credit notes. Columns listed before it are not
						// affected, so column order matters.
						if(enumType != null && enumType.Equals(typeof(BelegTypenEnum)))
						{
							AppendAbschlagsmengeOnce = true;
						}
					}
					else
					{
                        string qualifiedName = f.Qualified;
                        if (f.Qualified == "bap.fpAbschlagMenge" || f.Qualified == "eap.fpAbschlagMenge")
                        { 
                            // {1,0} is a zero-width alignment, so it prints 0. NULL quantities
                            // therefore show as 0 instead of empty.
                            qualifiedName = String.Format("IF({0} IS NULL, {1,0}, {2})", f.Qualified, 0, f.Qualified); //WawiZephir-577 - Bericht mit Lieferungsbelege mit Abschlagsmenge. In den Zeilen Normale lieferung wird als Abschlagsmenge nur "leer" angezeigt
                        }
                        if (AppendAbschlagsmengeOnce)
                        {
                            // Example: fbp.fpRohertrag becomes IF(b.BelegTyp = GutschriftVK OR
                            // b.BelegTyp = GutschriftEK,-fbp.fpRohertrag,fbp.fpRohertrag), with
                            // the enum values as numbers. This relies on a joined table with alias
                            // b.
                            if ((f.Qualified == "fbp.fpRohertrag") || (f.Qualified == "hbp.fpRohertrag") || (f.Qualified == "hbp.fpGesamtPreis") || f.Qualified == "fbp.fpGesamtpreis")
                                qualifiedName = String.Format("IF(b.BelegTyp = {0} OR b.BelegTyp = {1},-{2},{3})", (int)BelegTyp.GutschriftVK, (int)BelegTyp.GutschriftEK, qualifiedName, qualifiedName);
                        }

                        SB.Append(qualifiedName);
					}

					// Every column ends with a comma; either the key column below or the trim in
					// the else branch consumes the last one.
					SB.Append(" AS ").Append(f.Alias).Append(",");

					if (f.Alias == PK) AppendPK = false;
				}
				if (AppendPK)
				{
					SB.Append(GetPrimaryKey()).Append(" AS ").Append(GetPrimaryKey().Replace('.', '_'));
				}
                else
                {
                    // Removes the trailing comma left by the last column.
                    if (SB[SB.Length - 1] == ',') SB.Length--;
                }
			}


			/// <summary>
			/// Validates the joins and orders them so each join comes after the table it refers to.
			/// It returns "FROM (roots) JOIN ... ON ... WHERE", with the root tables as a comma
			/// list. It throws a translated ZephirIllegalOperationException when no Disjoint table
			/// exists, or when a linked table lacks its target table or target column.
			/// </summary>
			string FromAndWhere()
			{
                int validtables = 0;
                foreach (TableJoin tj in benutzerreport.TableJoins)
                    if (tj.JoinType == JoinType.Disjoint) { validtables++; break; }
				if (validtables == 0) throw new ZephirIllegalOperationException(Sprachtools.Translate("Es ist keine Haupttabelle (nicht verknüpfte Tabelle) vorhanden."));

				foreach (TableJoin tj in benutzerreport.TableJoins)
				{
					if (tj.JoinType == JoinType.Disjoint) continue;
					if (tj.JoinTabelle == null)
					{
						// Building the label can itself fail; "?" is used then, and the real error
						// is still thrown.
						string tabl; try { tabl = tj.Tabelle.ToString() + " (" + tj.Tabelle.Table.Alias + ")"; }
						catch { tabl = "?"; }

						throw new ZephirIllegalOperationException
							(Sprachtools.Translate("Der Tabelle '{0}' wurde ein Verknüpfungstyp, aber kein Verweis auf die Zieltabelle zugewiesen.\rGeben Sie diese Information auf der Registerkarte 'Tabellen' an.", tabl));
					}
					if (tj.JoinColumn == null)
					{
						string tabl; try { tabl = tj.Tabelle.ToString() + " (" + tj.Tabelle.Table.Alias + ")"; }
						catch { tabl = "?"; }

						throw new ZephirIllegalOperationException
							(Sprachtools.Translate("Der Tabelle '{0}' wurde ein Verknüpfungstyp, aber kein Verweis auf die Zielspalte zugewiesen.\rGeben Sie diese Information auf der Registerkarte 'Tabellen' an.", tabl));
					}
				}

                //Build dependancy tree 
                List<TableJoin> pattern = new List<TableJoin>();
                // Each outer pass adds joins without a join column, plus joins whose target is
                // already placed. Repeating the pass Count times resolves chains regardless of
                // list order. Example: for the list C→B, B→A, A, pass 1 adds A, pass 2 adds B and
                // pass 3 adds C. A join whose target is never placed is not added.
                for (int i = 0; i < benutzerreport.TableJoins.Count; i++)
                    foreach (TableJoin tj in benutzerreport.TableJoins)
                    {
                        if (tj.JoinColumn == null)
                        {
                            if (!pattern.Contains(tj)) pattern.Add(tj);
                        }
                        else
                        {
                            foreach (TableJoin check in pattern)
                                if (!pattern.Contains(tj) && check == tj.JoinTabelle)
                                {
                                    pattern.Add(tj); break;
                                }
                        }
                    }

                //Create the statement from the dependancy tree.
                StringBuilder joinSB = new StringBuilder("FROM (");
                // Tables without a join column form the parenthesised, comma-separated FROM list.
                // Several of them are combined as a cross product that only the WHERE narrows.
                foreach (TableJoin tj in pattern)
                    if (tj.JoinColumn == null)
                        joinSB.Append(tj.Tabelle.Table.TableName + " " + tj.Tabelle.Table.Alias + ",");
                // Drops the last comma of the FROM list.
                joinSB.Length--;
                joinSB.Append(") ");

                foreach (TableJoin tj in pattern)
                    if (tj.JoinColumn != null)
                    {
                        // The ON clause pairs the join column with the primary key of the other
                        // side. If the column belongs to this join's own table, it is compared
                        // with the target table's key; otherwise it is compared with this table's
                        // key. Example: joining x onto y via x.RefID, a column of x, gives "ON
                        // x.RefID=" followed by y's key.
                        string pk = tj.Tabelle.ID == tj.JoinColumn.Tabelle.ID
                                     ? tj.JoinTabelle.Tabelle.Table.PrimaryKey.QualifiedName
                                     : tj.Tabelle.Table.PrimaryKey.QualifiedName;
                        // LeftJoin gives LEFT JOIN; any other join type gives an inner JOIN.
                        joinSB.AppendFormat("{0} {1} {2} ON {3}={4} ",
                                           tj.JoinType == JoinType.LeftJoin ? "LEFT JOIN" : "JOIN",
                                           tj.Tabelle.Table.TableName, tj.Tabelle.Table.Alias, tj.JoinColumn.TableColumn.QualifiedName, pk);
                    }
                return joinSB.Append(" WHERE").ToString();
            }
				/// <summary>
				/// Returns the key of the first join without a target table, which is the main
				/// table. If every join has a target, it uses the first join's table, so an empty
				/// join list makes the index throw.
				/// </summary>
				public string GetPrimaryKey()
				{
					foreach (TableJoin tj in benutzerreport.TableJoins)
						if (tj.JoinTabelle == null) return tj.Tabelle.Table.PrimaryKey.QualifiedName;
					return benutzerreport.TableJoins[0].Tabelle.Table.PrimaryKey.QualifiedName;
				}
			
				/// <summary>
				/// Wandelt ein absolutes Datum in ein relatives Datum (auf der Datumsachse) um
				/// </summary>
				public static DateTime Abs2RelDate(DateTime DateBasis, DateTime DateBezug)
				{
					// Years before 1900 are taken as already relative and returned unchanged.
					if (DateBezug.Year < 1900) return DateBezug;
					// Shifts the date by the distance to the origin: a date ten days after
					// DateBasis becomes ten days after the year-1000 origin.
					return DateBezug.AddTicks(ticksYear1000 - (DateBasis).Ticks);
				}

				/// <summary>
				/// Returns one condition as "(…)", or "NOT(…)" when negated, for WhereBuilder to
				/// combine. How Von and Bis are read depends on the field type. Booleans ignore
				/// them, and categories and enum or object types read Von as a number. All other
				/// types go through ValueToDBValue and are then shaped by ConditionType.
				/// </summary>
				public static string GetBedingung(FilterCondition FilterCondition)
				{
				    StringBuilder ConditionString = new StringBuilder();
				    FeldTyp type = FilterCondition.BenutzerlistenFeld.Typ;
				    string fieldName = FilterCondition.BenutzerlistenFeld.Qualified;

                    if (type == FeldTyp.Boolean || type == FeldTyp.BooleanEx)
                    {
                        // Booleans test for true only; false is expressed through Negierung, which
                        // gives NOT(field<>0).
                        ConditionString.Append(fieldName + "<>0");
                    }
                    else if (type == FeldTyp.Kategorie)
                    {
                        // Von holds the category ID, and int.Parse throws if it is not a number.
                        var kat = new Kategorie(int.Parse(FilterCondition.Von));

						if (FilterCondition.BenutzerlistenFeld.TableJoin.Tabelle.Table.TableName == Schema.Tables.Kategorien.TableName)
						{
							// On the category table itself, the nested-set bounds select the
							// category and all its subcategories within the same root type. For
							// example, lft 10 and rgt 20 match every node with lft>=10 and
							// rgt<=20.
							ConditionString.AppendFormat("{0}.lft>={1} AND {0}.rgt<={2} AND {0}.root={3}", FilterCondition.BenutzerlistenFeld.TableJoin.Tabelle.Table.Alias, kat.Left, kat.Right, kat.KategorieTyp.ID);
						}
						else
						{
							// Any other table stores a single category ID, so only an exact match
							// is found.
							ConditionString.Append(string.Format("{0}={1}", fieldName, kat.ID));
						}
							//WawiZephir-418 - kategoriebericht - wenn man nach einer Kategorie ("/Artikelbroschüre/Retouren") filtert und in dieser Kategorie keine Artikel vorhanden sind, aber in einer Unterkategorie (wie z.B. "/Artikelbroschüre/Retouren/Closeout"), so bringt die Suche die Artikel in der Unterkategorie (gewünscht)
                    }
                    else if ((type.ID >= FeldTyp.MinEnumType && type.ID <= FeldTyp.MaxEnumType) ||
                        (type.ID >= FeldTyp.MinObjectType && type.ID <= FeldTyp.MaxObjectType) ||
                        (type.ID >= FeldTyp.MinObjectListType && type.ID <= FeldTyp.MaxObjectListType))
                    {
                        // An empty Von, or the text NULL in any case, searches for missing values.
                        if (FilterCondition.Von == "" || FilterCondition.Von.ToUpper() == "NULL")
                        {
                            ConditionString.Append(fieldName + " IS NULL");
                        }
                        else
                        {
							int value;
                            if (int.TryParse(FilterCondition.Von, out value))
                            {
                                // Enum values are converted directly, while object references pass
                                // through DbConnection.NullsafeInt first. The result can come back
                                // as the text NULL, which is checked next.
                                var FromDB = (type.ID >= FeldTyp.MinEnumType && type.ID <= FeldTyp.MaxEnumType)
								   ? DbTools.ValueToDBValue(value)
								   : DbTools.ValueToDBValue(DbConnection.NullsafeInt(value));

                                if (FromDB.ToUpper() == "NULL")
                                    ConditionString.Append(fieldName + " IS NULL");
                                else
                                {
                                    // For the Belegtyp field, two specific values also match a
                                    // second document type through IN, and 0 searches for NULL.
                                    if (FilterCondition.BenutzerlistenFeld.FriendlyName == "Belegtyp")
                                    {
                                        if (FromDB == "-1073741815") //NL Belege sollen auch Avisos haben.
                                            ConditionString.Append(string.Format("{0} IN({1},{2})", fieldName, (int)BelegTyp.RückgabeauftragFB, FromDB));
                                        else if (FromDB == "-2147483639")
                                            ConditionString.Append(string.Format("{0} IN({1},{2})", fieldName, (int)BelegTyp.RücknahmeauftragFB, FromDB));
                                        else if (FromDB == "0")
                                            ConditionString.Append(fieldName + " IS NULL");
                                        else
                                            ConditionString.Append(fieldName + "=" + FromDB);
                                    }
                                    else
                                         ConditionString.Append(fieldName + "=" + FromDB);
                                }
                            }
                        }
                    }
				    else
				    {
				        string FromDB, ToDB;
				        // Literals come back already quoted or as the text NULL, so the tests
				        // below compare with "NULL".
				        ValueToDBValue(FilterCondition, out FromDB, out ToDB);
				        bool is_rdn_date = false;

                        // For dateAusgang fields, the literal is edited just before its closing
                        // character. Von alone becomes a prefix pattern compared with LIKE, for
                        // example 'X' becomes 'X%'. Von with Bis gets start and end times, so the
                        // whole last day is included.
                        if (FilterCondition.BenutzerlistenFeld.Qualified.Contains("dateAusgang"))
                        {
                            if (ToDB == "NULL" && FromDB != "NULL")
                            {
                                is_rdn_date = true;
                                FromDB = FromDB.Insert(FromDB.Length - 1, "%");
                            }
                            else if (FromDB != "NULL" && ToDB != "NULL")
                            {
                                FromDB = FromDB.Insert(FromDB.Length - 1, " 00:00:00");
                                ToDB = ToDB.Insert(ToDB.Length - 1, " 23:59:59");
                            }
                        }

                        // Converts user wildcards to SQL. Literal _ and % are escaped first,
                        // except a % added for a dateAusgang prefix; then ? becomes _ and *
                        // becomes %. Example: 'A_B*' becomes 'A\_B%'.
                        if (FilterCondition.ConditionType == ConditionType.WildcardEx)
                        {
                            FromDB = FromDB.Replace("_", "\\_");
                            if (!is_rdn_date)
                                FromDB = FromDB.Replace("%", "\\%");
                            FromDB = FromDB.Replace('?', '_');
                            FromDB = FromDB.Replace('*', '%');
                            ConditionString.Append(String.Format("{0} {1} {2}", fieldName, DbConnection.Current.Functions.Like_CI, FromDB));
                        }
                        else if (FilterCondition.ConditionType == ConditionType.SoundEx)
                            ConditionString.Append(fieldName + " SOUNDS LIKE " + FromDB);
                        else if (FilterCondition.ConditionType == ConditionType.RegEx)
                            ConditionString.Append(fieldName + " REGEXP " + FromDB);
                        else if (FilterCondition.ConditionType == ConditionType.Gleich)
                        {
                            // A NULL literal needs IS NULL, because "=" never matches NULL in SQL.
                            if (FromDB.ToUpper() == "NULL")
                                ConditionString.Append(fieldName + " IS NULL");
                            else
                                ConditionString.Append(fieldName + (is_rdn_date ? " LIKE " : "=") + FromDB);
                        }
                        else if (FilterCondition.ConditionType == ConditionType.GrößerAls)
                            ConditionString.Append(fieldName + ">" + FromDB);
                        else if (FilterCondition.ConditionType == ConditionType.KleinerAls)
                            ConditionString.Append(fieldName + "<" + FromDB);
                        else if (FilterCondition.ConditionType == ConditionType.ImBereich)
                            ConditionString.Append(fieldName + " BETWEEN " + FromDB + " AND " + ToDB);
                        else
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Bedingung '{0}' nicht unterstützt.", FilterCondition.ConditionType.ToString()));
                    }
				    return (FilterCondition.Negierung ? "NOT" : "") + "(" + ConditionString.ToString() + ")";
				}
			
				/// <summary>
				/// Wandelt ein relatives Datum (auf der Datumsachse) in ein absolutes Datum um
				/// </summary>
				public static DateTime Rel2AbsDate(DateTime DateBasis, DateTime DateBezug)
				{
					// Years from 1900 on are already absolute and returned unchanged.
					if (DateBezug.Year >= 1900) return DateBezug;
					// Inverse of Abs2RelDate: the distance from the year-1000 origin is added to
					// DateBasis.
					return (DateBasis).AddTicks(DateBezug.Ticks - ticksYear1000);
				}

				/// <summary>
				/// überführt die Zwei Ausdrücke <paramref name="FilterCondition.Von"/> und <paramref name="To"/> in die To-String-Funktion des Datentypen FeldTyp.
				/// </summary>
				public static void ValueToDBValue(FilterCondition Bed, out String From, out String To)
				{
					// Converts Von and Bis into SQL literals according to the field type; any
					// other field type throws InvalidOperationException.
					FeldTyp Typ = Bed.BenutzerlistenFeld.Typ;

					From = "";
					To   = "";

					// An empty or null value gives the text NULL; otherwise the string is parsed
					// as a date and written as a date literal.
					if(Typ == FeldTyp.Datum || Typ == FeldTyp.DatumEx)
					{
						 // #'08/02/2007 00:00:00'#
						From = Bed.Von == "" || Bed.Von == null ? "NULL" : DbTools.DateToDBValue(DbConnection.DBStringToDate(Bed.Von));
						To   = Bed.Bis == "" || Bed.Bis == null ? "NULL" : DbTools.DateToDBValue(DbConnection.DBStringToDate(Bed.Bis));

						return;
					}
					else if(Typ == FeldTyp.String || Typ == FeldTyp.StringEx)
					{
						// Only the exact text \NULL means NULL here. An empty value becomes an
						// empty quoted string, and all other values are escaped before quoting.
						From = Bed.Von == "\\NULL" ? "NULL" : "'" + DbTools.Escape(Bed.Von) + "'";
						To   = Bed.Bis == "\\NULL" ? "NULL" : "'" + DbTools.Escape(Bed.Bis) + "'";

						return;
					}
					else if(Typ == FeldTyp.Decimal || Typ == FeldTyp.DecimalEx)
					{
						// 3,35E-010 oder 3,35E+010
						From = Bed.Von == "" ? "NULL" : DbTools.ValueToDBValue(decimal.Parse(Bed.Von));
						// An empty value gives NULL. Other values are parsed with decimal.Parse in
						// the current culture and throw if malformed.
						To   = Bed.Bis == "" ? "NULL" : DbTools.ValueToDBValue(decimal.Parse(Bed.Bis));

						return;
					}
					else if(Typ == FeldTyp.Integer || Typ == FeldTyp.IntegerEx)
					{
						// -2147483648 bis 2147483647		
						From = Bed.Von == "" ? "NULL" : DbTools.ValueToDBValue(int.Parse(Bed.Von));
						// Works like the decimal case but parses with int.Parse, so values outside
						// the Int32 range throw.
						To   = Bed.Bis == "" ? "NULL" : DbTools.ValueToDBValue(int.Parse(Bed.Bis));

						return;
					}

				    throw new InvalidOperationException();
				}

				/// <summary>
				/// Justiert die solange, bis in keiner Filterbedingung das selbe Feld betroffen ist.
				/// </summary>
                public static void WhereBuilder(IEnumerable<FilterCondition> FilterConditions, ref StringBuilder SB)
				{
                    //Hole alle verschiedenen Felder
                    Dictionary<string, List<FilterCondition>> agrp = FilterConditions
                        .Where(w => w.Aktiv && w.BenutzerlistenFeld != null)
                        .GroupBy(g => g.BenutzerlistenFeld.Qualified)
                        .ToDictionary(k => k.Key, v => v.ToList());

                    // Conditions that are inactive or lack a field are dropped, and the rest are
                    // grouped by qualified field name. With nothing left, the clause is " TRUE",
                    // so "WHERE TRUE" stays valid.
                    if (agrp.Count == 0)
                    {
                        SB.Append(" TRUE");
                        return;
                    }



                    //WawiZephir-731 - Bericht mit Vertreter1 und Vertreter2 lieferte keine Treffer, da AND verknüpft wird.
                    //Vertreterfelder sind die einzigen Felder, bei denen im Query angegeben wird, dass diese Felder immer per OR verknüpft werden müssen (VZNR 1.2 in Abstimmung)
                    List<FilterCondition> vts = new List<FilterCondition>();
                    string vqualified = "";
                    // Iterates over copies, so entries can be removed from the dictionary and its
                    // lists inside the loop.
                    foreach (var l in agrp.ToList()) //<- ToList um die Col während des Iterierens zu manipulieren.
                    {
                        foreach (var fc in l.Value.ToList())
                        {
                            // Vertreter 1 and Vertreter 2 conditions that are neither negated nor
                            // AND-marked are pulled out of their own groups. This lets them be
                            // ORed together in one group instead of ANDed as separate fields.
                            if ((fc.BenutzerlistenFeld.FriendlyName == "Vertreter 1") || (fc.BenutzerlistenFeld.FriendlyName == "Vertreter 2"))
                            {
                                if (fc.Negierung == false && fc.GleicheFelderUndVerknüpfen == false)
                                {
                                    vts.Add(fc);
                                    vqualified = fc.BenutzerlistenFeld.Qualified;
                                    l.Value.Remove(fc);
                                    if (l.Value.Count == 0)
                                        agrp.Remove(vqualified);
                                }
                            }
                        }
                    }
                    // The collected conditions join the group of the last Vertreter field seen. If
                    // that group survived, they merge with its remaining AND-marked or negated
                    // conditions.
                    if (vts.Count > 0)
                    {
                        List<FilterCondition> rest;
                        if (agrp.TryGetValue(vqualified, out rest))
                            rest.AddRange(vts);
                        else
                            agrp.Add(vqualified, vts);
                    }



                    string mainappendum = " AND ";
                    string subappendum = " OR ";

                    bool fst = true;
				    // Groups are joined with AND. Inside a group, conditions without
				    // GleicheFelderUndVerknüpfen are ORed, and the flagged ones are ANDed in their
				    // own parentheses, with that block ORed to the rest. Example: on one field,
				    // unflagged A and B with flagged C and D give "(A OR B OR (C AND D))"; a
				    // second field adds " AND (…)".
				    foreach (var l in agrp.Values)
				    {
				        if (!fst)
				            SB.Append(mainappendum);
				        fst = false;

				        var orwh = l.Where(w => !w.GleicheFelderUndVerknüpfen).ToList();
				        var andwh = l.Where(w => w.GleicheFelderUndVerknüpfen).ToList();

				        SB.Append("(");

				        if (orwh.Count > 0)
				            SB.Append(String.Join(subappendum, orwh.Select(s => GetBedingung(s)).ToArray()));
				        if (orwh.Count > 0 && andwh.Count > 0)
				            SB.Append(subappendum);
				        if (andwh.Count > 0)
				            SB.Append("(" + String.Join(mainappendum, andwh.Select(s => GetBedingung(s)).ToArray()) + ")");
				        SB.Append(')');
				    }
				}
        #endregion
    }
}
