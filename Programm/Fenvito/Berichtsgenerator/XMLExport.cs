/*
 * Exports one user report, with the table, field, join and condition rows it refers to, into an
 * XML file that carries its schema, and imports such XML back into the database under new IDs.
 * ErstelleDatenTabellen builds the shared DataSet ds with five related tables, and both
 * ExportBericht and ImportBericht fill it, so one instance keeps ds, ds2 and both file dialogs
 * between calls. On import, table and field IDs from the file are matched by name to IDs of the
 * target database. Join rows are inserted first to obtain their new TableJoinIDs, and then join
 * references and conditions are rewritten through these maps inside one transaction. Both methods
 * return 1 on success, 0 when the dialog is cancelled and -1 on error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using System.Windows.Forms;
using System.IO;

using Fenvito.Dal.Schema;

namespace Fenvito.Berichtsgenerator
{

	/// <summary>
	/// Export und Import von Benutzerberichten im XML-Format.
	/// </summary>
	public class XMLExport
	{
		#region Konstanten+Variable

		/// <summary>
		/// FenvitoTable für Tabelle 'tabelle'
		/// </summary>
		TabelleTable       tbt = new TabelleTable("t");
		/// <summary>
		/// Column names for queries and row lookups are taken from these descriptors; the
		/// constructor argument is the table alias.
		/// </summary>
		TablejoinTable     tjt = new TablejoinTable("tj");
		BenutzerreportTable brt = new BenutzerreportTable("br");
		DatenbankfelderTable dft = new DatenbankfelderTable("df");
		FilterconditionTable fct = new FilterconditionTable("fc");

		/// <summary>
		/// ds holds the export and import schema; ds2 is only used during import to read the header
		/// before ds is rebuilt.
		/// </summary>
		DataSet ds, ds2;
		DataTable dtBedingungen, dtKopf, dtFelder, dtJoinTabellen, dtTabellen;
		/// <summary>
		/// Key columns are kept in fields because primary keys, relations and the import's row
		/// lookups refer to them.
		/// </summary>
		DataColumn dc, dcCnd_FldID, dcCnd_TblJnID, dcFld_FldID, dcFld_TblID, dcJnTbl_JnClmID, dcJnTbl_JnTblID, dcJnTbl_TblID, dcJnTbl_TblJnID,
				   dcTbl_TblID;
		/// <summary>
		/// Both dialogs are created on first use and then kept, so the save dialog's proposed file
		/// name comes from the first report exported with this instance.
		/// </summary>
		OpenFileDialog öffneDateiDlg = null;
		SaveFileDialog speicherDateiDlg = null;
		/// <summary>
		/// Holds the exception message when reading the header in ImportBericht fails; it is reset
		/// at the start of every import.
		/// </summary>
		string fehlerNac = "";

		/// <summary>
		/// Version des akutellen XML-Formats
		/// </summary>
		public const int FormatVersion = 1;
		#endregion

		public string FehlerNac
		{
			get { return fehlerNac; }
		}

		#region Konstruktor/Destruktor
		/// <summary>
		/// Konstruktor
		/// </summary>
		public XMLExport()
		{
		}

		#endregion

		/// <summary>
		/// Doubles backslashes and single quotes so the value can sit inside a single-quoted SQL
		/// literal, e.g. O'Neil\x becomes O''Neil\\x; null becomes an empty string.
		/// </summary>
		static string SqlText(object Wert)
		{
			return Convert.ToString(Wert).Replace("\\", "\\\\").Replace("'", "''");
		}

		/// <summary>
		/// Replaces ds with a new set of five tables. Attribute-mapped columns become XML
		/// attributes of each row element, and the others become child elements.
		/// </summary>
		void ErstelleDatenTabellen(int Version)
		{
			ds = new DataSet("CustomReport");
			dtKopf = ds.Tables.Add("Header");

			// Spalten für dtKopf
			dc = dtKopf.Columns.Add("FormatVersion", typeof(int));
			dc.ColumnMapping = MappingType.Attribute;
			dc.AllowDBNull = false;
			dc = dtKopf.Columns.Add("Name");
			dc.ColumnMapping = MappingType.Attribute;
			dc.AllowDBNull = false;
			dc = dtKopf.Columns.Add("Comment");
			dc = dtKopf.Columns.Add("ModulID", typeof(int));
			dc.AllowDBNull = false;
			dc = dtKopf.Columns.Add("FormName");
			dc = dtKopf.Columns.Add("FormID", typeof(int));
			dc = dtKopf.Columns.Add("FENVITO_Version");
			dc.ColumnMapping = MappingType.Attribute;
			dc.AllowDBNull = false;
			dc = dtKopf.Columns.Add("Optimize", typeof(bool));
			dc.AllowDBNull = false;

			dtTabellen = ds.Tables.Add("Tables");
			// Spalten für dtTabellen
			dc = dtTabellen.Columns.Add("Name");
			dc.AllowDBNull = false;
			dcTbl_TblID = dtTabellen.Columns.Add("TableID", typeof(int));
			dcTbl_TblID.ColumnMapping = MappingType.Attribute;
			dcTbl_TblID.AllowDBNull = false;
			dtTabellen.PrimaryKey = new DataColumn[] { dcTbl_TblID };

			dtFelder = ds.Tables.Add("Fields");
			// Spalten für dtFelder
			dc = dtFelder.Columns.Add("Name");
			dc.AllowDBNull = false;
			dcFld_FldID = dtFelder.Columns.Add("FieldID", typeof(int));
			dcFld_FldID.ColumnMapping = MappingType.Attribute;
			dcFld_FldID.AllowDBNull = false;
			dcFld_TblID = dtFelder.Columns.Add("TableID", typeof(int));
			dcFld_TblID.ColumnMapping = MappingType.Attribute;
			dcFld_TblID.AllowDBNull = false;
			dc = dtFelder.Columns.Add("Descr");
			dc.AllowDBNull = false;
			dc = dtFelder.Columns.Add("Type", typeof(int));
			dc.AllowDBNull = false;
			dtFelder.PrimaryKey = new DataColumn[] { dcFld_FldID };

			dtJoinTabellen = ds.Tables.Add("JoinTables");
			// Spalten für dtJoinTabellen
			dcJnTbl_TblJnID = dtJoinTabellen.Columns.Add("TableJoinID", typeof(int));
			dcJnTbl_TblJnID.ColumnMapping = MappingType.Attribute;
			dcJnTbl_TblJnID.AllowDBNull = false;
			dcJnTbl_TblID = dtJoinTabellen.Columns.Add("TableID", typeof(int));
			dcJnTbl_TblID.ColumnMapping = MappingType.Attribute;
			dcJnTbl_TblID.AllowDBNull = false;
			dc = dtJoinTabellen.Columns.Add("Alias");
			dc.ColumnMapping = MappingType.Attribute;
			dc.AllowDBNull = false;
			dc = dtJoinTabellen.Columns.Add("JoinType", typeof(byte));
			dc.AllowDBNull = false;
			dcJnTbl_JnTblID = dtJoinTabellen.Columns.Add("JoinTableID", typeof(int));
			dcJnTbl_JnClmID = dtJoinTabellen.Columns.Add("JoinColumnID", typeof(int));
			dtJoinTabellen.PrimaryKey = new DataColumn[] { dcJnTbl_TblJnID };

			dtBedingungen = ds.Tables.Add("Conditions");
			// Spalten für dtBedinhungen
			dcCnd_TblJnID = dtBedingungen.Columns.Add("TableJoinID", typeof(int));
			dcCnd_TblJnID.ColumnMapping = MappingType.Attribute;
			dcCnd_TblJnID.AllowDBNull = false;
			dcCnd_FldID = dtBedingungen.Columns.Add("FieldID", typeof(int));
			dcCnd_FldID.ColumnMapping = MappingType.Attribute;
			dcCnd_FldID.AllowDBNull = false;
			dc = dtBedingungen.Columns.Add("Condition", typeof(sbyte));
			dc.AllowDBNull = false;
			dc = dtBedingungen.Columns.Add("Value1");
			dc.AllowDBNull = false;
			dc = dtBedingungen.Columns.Add("DisplayValue1");
			dc.AllowDBNull = false;
			dc = dtBedingungen.Columns.Add("Value2");
			dc = dtBedingungen.Columns.Add("DisplayValue2");

			// Each relation adds a foreign key on the child column. With EnforceConstraints on, a
			// child row whose key has no parent row throws when it is added or read. Tables must
			// therefore be filled before Fields, Fields before JoinTables and JoinTables before
			// Conditions, and a join row may only follow the join row it references.
			ds.Relations.Add("Tables_Fields", dcTbl_TblID, dcFld_TblID).ParentKeyConstraint.ConstraintName = "PK_Tables_TableID";
			ds.Relations.Add("Tables_JoinTable", dcTbl_TblID, dcJnTbl_TblID);
			ds.Relations.Add("JoinTables_JoinTables", dcJnTbl_TblJnID, dcJnTbl_JnTblID).ParentKeyConstraint.ConstraintName = "PK_JoinTables_TableJoinID";
			ds.Relations.Add("JoinTables_Condition", dcJnTbl_TblJnID, dcCnd_TblJnID);
			ds.Relations.Add("Fields_JoinColumnID", dcFld_FldID, dcJnTbl_JnClmID).ParentKeyConstraint.ConstraintName = "PK_Fields_FieldID";
			ds.Relations.Add("Fields_CondFieldID", dcFld_FldID, dcCnd_FldID);
			ds.EnforceConstraints = true;
		}


		/// <summary>
		/// Export eines Benutzerberichts in eine XML-Datei
		/// </summary>
		/// <param name="Dbc">Verbindung zur Datenbank</param>
		/// <param name="ReportTableID">ID des Benutzerberichts</param>
		/// <returns>1 bei Erfolg, 0 bei Abbruch, -1 bei Fehler</returns>
		public int ExportBericht(DbConnection Dbc, int ReportTableID)
		{
			#region Query-Deklaration

			// Reads the report row together with its form name; an unknown report ID returns -1
			// before any dialog opens.
			ZephirDataTable brtable = new ZephirDataTable(Dbc,
														"SELECT b.*, f.aName AS aFormularName FROM benutzerreport b LEFT JOIN formulare f ON f.FormularID=b.FormularID WHERE " +
															"BenutzerReportID=" + ReportTableID.ToString());
			if (brtable.RowCount == 0)
				return -1;

			#endregion

			// Every character invalid in file names is replaced by a space, e.g. "Umsatz 1/2"
			// becomes "Umsatz 1 2".
			if (speicherDateiDlg == null)
			{
				speicherDateiDlg = new SaveFileDialog();
				string fn = brtable.GetString(brt.aBezeichnung.ColumnName);
				char[] chars = Path.GetInvalidFileNameChars();
				foreach (char c in chars)
					fn = fn.Replace(c, ' ');
				speicherDateiDlg.FileName = fn;
				speicherDateiDlg.Filter = "FENVITO Report (*.xbr)|*.xbr";
			}
			if (speicherDateiDlg.ShowDialog() != DialogResult.OK)
				return 0;

			// On later exports the schema is kept and only the rows are cleared.
			if (ds == null)
				ErstelleDatenTabellen(FormatVersion);
			else
				ds.Clear();

			#region Query-Definition

			// Collects each distinct table used by the report's joins or conditions, ordered by
			// ID.
			SelectQuery TabellenQuery = new SelectQuery();
			TabellenQuery.Distinct();
			TabellenQuery.Select(tbt.aTabellenName, tbt.TabelleID);
			TabellenQuery.From(tbt);
			TabellenQuery.LeftJoin(tjt, (tjt.TabelleID == tbt.TabelleID));
			TabellenQuery.LeftJoin(fct, (fct.TableID == tjt.TabelleID));
			TabellenQuery.Where((tjt.BenutzerReportID == ReportTableID) | (fct.BenutzerReportID == ReportTableID));
			TabellenQuery.OrderBy(tbt.TabelleID, DatabaseLibrary.Dal.SortOrder.Ascending);

			ZephirDataTable Tables = new ZephirDataTable(Dbc,TabellenQuery.QueryString);

			// UNION DISTINCT merges fields used in conditions with fields used as join columns, so
			// a field used in both appears once and the FieldID primary key is not violated.
			ZephirDataTable Fields = new ZephirDataTable(Dbc, "(" +
														"SELECT d.* FROM datenbankfelder d JOIN filtercondition f ON f." + fct.FieldID.ColumnName + 
														"=d." + dft.DatenbankfeldID.ColumnName + " WHERE f." + fct.BenutzerReportID.ColumnName + "=" + ReportTableID.ToString() + 
														") UNION DISTINCT (" +
														"SELECT d.* FROM datenbankfelder d JOIN tablejoin j ON d." + dft.DatenbankfeldID.ColumnName + "=j." + tjt.JoinColumnID.ColumnName +
														" WHERE j." + tjt.BenutzerReportID.ColumnName + "=" + ReportTableID.ToString() +
														") ORDER BY " + dft.DatenbankfeldID.ColumnName);
			ZephirDataTable JoinTables = new ZephirDataTable(Dbc, "SELECT j.* FROM tablejoin j WHERE " + tjt.BenutzerReportID.ColumnName + "=" +
												ReportTableID.ToString() + " ORDER BY " + tjt.eJoinType.ColumnName + "," + tjt.TableJoinID.ColumnName + "," + tjt.JoinTableID.ColumnName);
			ZephirDataTable Conditions = new ZephirDataTable(Dbc, "SELECT f.* FROM filtercondition f WHERE " + fct.BenutzerReportID.ColumnName + "=" + ReportTableID);
			#endregion

			Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			string ver = string.Format("{0}.{1}.{2:D2}.{3:D2}", v.Major, v.Minor, v.Build, v.Revision);

			brtable.First();
			// Values follow the column order of Header; Optimize is always written as true.
			dtKopf.Rows.Add(FormatVersion, brtable[brt.aBezeichnung.ColumnName], brtable[brt.aBemerkungen.ColumnName], brtable[brt.ModulID.ColumnName],
							brtable["aFormularName"], brtable[brt.FormularID.ColumnName], ver, true);

			Tables.First();
			while (!Tables.EOF)
			{
				dtTabellen.Rows.Add(Tables[tbt.aTabellenName.ColumnName], Tables[tbt.TabelleID.ColumnName]);
				Tables.Next();
			}

			Fields.First();
			while (!Fields.EOF)
			{
				dtFelder.Rows.Add(Fields[dft.aFeld.ColumnName], Fields[dft.DatenbankfeldID.ColumnName],
												Fields[dft.TabelleID.ColumnName], Fields[dft.aBezeichnung.ColumnName], Fields[dft.eTyp.ColumnName]);
				Fields.Next();
			}

			// Reorders join rows so a row appears after the row named by its JoinTableID. Each
			// pass moves at most one row to the end and then starts again, with at most 20 passes.
			// Example: A(ID 5, JoinTableID 7) before B(ID 7) gives B, A after one pass, and the
			// next pass finds nothing to move.
			int iidx = JoinTables.GetOrdinal(tjt.JoinTableID.ColumnName);
			for (int LoopCounter = 0; LoopCounter < 20; LoopCounter++)
			{
				ZephirDataRow dr;
				int cur;
				int id;
				bool alldone = true;
				JoinTables.First();
				while (!JoinTables.EOF)
				{
					cur = JoinTables.Cursor;
					id = JoinTables.GetNullsafeInt(iidx, 0);
					if (id != 0)
					{
						// Locate moves the cursor, so both branches return to the row being
						// checked before continuing.
						if (JoinTables.Locate("TableJoinID", id.ToString()) && JoinTables.Cursor > cur)
						{
							JoinTables.MoveTo(cur);
							dr = JoinTables.CurrentDataRow;			// ZDR retten
							JoinTables.AddDataRow(dr);				// Kopie anhängen
							JoinTables.DeleteRow(cur);				// alten Eintrag löschem
							alldone = false;
							break;
						}
						else
							JoinTables.MoveTo(cur);
					}
					JoinTables.Next();
				}
				if (alldone == true)
					break;
			}
			JoinTables.First();
			while (!JoinTables.EOF)
			{
				// JoinType is read as a byte to match the byte column in JoinTables.
				dtJoinTabellen.Rows.Add(JoinTables[tjt.TableJoinID.ColumnName], JoinTables[tjt.TabelleID.ColumnName], JoinTables[tjt.aAlias.ColumnName],
						JoinTables.GetByte(tjt.eJoinType.ColumnName), JoinTables[tjt.JoinTableID.ColumnName], JoinTables[tjt.JoinColumnID.ColumnName]);
				JoinTables.Next();
			}

			string s;
			Conditions.First();
			while (!Conditions.EOF)
			{
				// An empty second value is stored as DBNull, so its elements are left out of the
				// XML; the import turns DBNull back into an empty string.
				s = Conditions.GetString(fct.aWert2.ColumnName);
				// The filter condition's TableID goes into the TableJoinID column, so it must
				// match an exported join row to satisfy the JoinTables_Condition relation.
				dtBedingungen.Rows.Add(Conditions[fct.TableID.ColumnName], Conditions[fct.FieldID.ColumnName], Conditions[fct.eConditionType.ColumnName],
					Conditions[fct.aWert1.ColumnName], Conditions[fct.aAnzeigeWert1.ColumnName], s == "" ? System.DBNull.Value : Conditions[fct.aWert2.ColumnName],
					s == "" ? System.DBNull.Value : Conditions[fct.aAnzeigeWert2.ColumnName]);
				Conditions.Next();
			}

			// Only errors while writing the file are caught here. WriteSchema embeds the schema so
			// the file can be read without ErstelleDatenTabellen.
			try
			{
				string fn = speicherDateiDlg.FileName;
				if (!fn.EndsWith(".xbr"))
					fn += ".xbr";
				ds.WriteXml(fn,XmlWriteMode.WriteSchema);
				return 1;
			}
			catch
			{
				return -1;
			}
		}


		/// <summary>
		/// Reads from XMLString, or from a file chosen in a dialog when XMLString is null. Returns
		/// 1 on success, 0 on cancel and -1 on a read or database error.
		/// </summary>
		public int ImportBericht(DbConnection Dbc,string XMLString)
		{
			fehlerNac = "";
			if (XMLString == null)
			{
				if (öffneDateiDlg == null)
				{
					öffneDateiDlg = new OpenFileDialog();
					öffneDateiDlg.Filter = "FENVITO Report (*.xbr)|*.xbr";
				}
				if (öffneDateiDlg.ShowDialog() != DialogResult.OK)
					return 0;
			}

			if (ds2 == null)
				ds2 = new DataSet();
			else
				ds2.Tables.Clear();
			// Reads only the Header table first to learn FormatVersion before ds is built; it
			// assumes at least one header row.
			DataTable dthead = ds2.Tables.Add("Header");
			try
			{
				if (XMLString != null)
					dthead.ReadXml(new StringReader(XMLString));
				else
					dthead.ReadXml(öffneDateiDlg.FileName);
			}
			catch (Exception Ex)
			{
				fehlerNac = Ex.Message;
				System.Diagnostics.Trace.WriteLine(fehlerNac);
				return -1;
			}

			int fv = Convert.ToInt32(dthead.Rows[0]["FormatVersion"]);
			ErstelleDatenTabellen(fv);

			try
			{
				// IgnoreSchema reads into the schema just built, and data that does not fit it is
				// discarded. A constraint violation throws and ends the import with -1.
				if (XMLString != null)
					ds.ReadXml(new StringReader(XMLString), XmlReadMode.IgnoreSchema);
				else
					ds.ReadXml(öffneDateiDlg.FileName, XmlReadMode.IgnoreSchema);
			}
			catch (Exception Ex)
			{
				Daten.VerweisManager.SendeAusnahme(Ex);
				return -1;
			}

			dthead = ds.Tables["Header"];
			DataTable dt = ds.Tables["Tables"];
			// TID and FID hold the matching IDs in the target database.
			dt.Columns.Add("TID", typeof(int));
			DataTable dtf = ds.Tables["Fields"];
			dtf.Columns.Add("FID", typeof(int));
			dtf.Columns.Add("TID", typeof(int));
			DataTable dtj = ds.Tables["JoinTables"];
			DataTable dtc = ds.Tables["Conditions"];

			ZephirDataTable vztr;
			// Builds the IN list, e.g. tables kunde and auftrag give ('kunde','auftrag'); with no
			// tables it becomes (NULL), which keeps the SQL valid and matches nothing.
			System.Text.StringBuilder sb = new System.Text.StringBuilder("(");
			foreach (DataRow dr in dt.Rows)
				sb.AppendFormat("'{0}',", SqlText(dr["Name"]));
			if (sb.Length > 1)
				sb[sb.Length - 1] = ')';
			else
				sb.Append("NULL)");

			int TableID;
			vztr = new ZephirDataTable(Dbc, "SELECT " + tbt.TabelleID.ColumnName + ", " + tbt.aTabellenName.ColumnName + 
												" FROM tabelle WHERE " + tbt.aTabellenName.ColumnName + " IN " + sb.ToString());
			// tabmap maps file TableID to database TabelleID; tables not found get TID -1 and no
			// map entry.
			Dictionary<int,int> tabmap = new Dictionary<int,int>(dt.Rows.Count);
			foreach (DataRow dr in dt.Rows)
			{
				if (vztr.Locate("aTabellenName", dr["Name"].ToString()) == true)
				{
					TableID = vztr.GetInt32("TabelleID");
					dr["TID"] = TableID;
					tabmap.Add((int)dr[dcTbl_TblID], TableID);
				}
				else
					dr["TID"] = -1;
			}
			int Fehler = 0;
			Dictionary<int, int> fldmap = new Dictionary<int, int>(dtf.Rows.Count);
			// Fields are matched by name within the already mapped table, and the first row
			// returned wins. LIKE treats % and _ in the name as wildcards. Unmatched fields count
			// into Fehler.
			foreach (DataRow dr in dtf.Rows)
			{
				if (tabmap.TryGetValue((int)dr[dcFld_TblID], out TableID) == true)
				{
					// warum nun exakte Feldzuordnung? Weil es passieren kann, dass ein Feld in zwei verschiedenen Tabellen vorkommt!
					using (DataReaderEx dr1 = Dbc.getResultReaderEx("SELECT " + dft.DatenbankfeldID.ColumnName + "," + dft.TabelleID.ColumnName +
							" FROM datenbankfelder WHERE " + dft.aFeld.ColumnName + " LIKE '" + SqlText(dr["Name"]) + "' AND " + dft.TabelleID.ColumnName + "=" +
								TableID.ToString()))
					{
						if (dr1.Read())
						{
							fldmap.Add((int)dr[dcFld_FldID], dr1.GetInt32(0));
							dr["FID"] = dr1.GetInt32(0);        // Feld-ID
							dr["TID"] = dr1.GetInt32(1);    // Tabellen-ID
							continue;
						}
					}
				}
				Fehler++;
			}
			// Field rows still lacking FID or TID are counted once more.
			if (Fehler > 0)
			{
				// also auch nach Verweisen differenzieren, die nicht gefunden wurden!
				foreach (DataRow dr in dtf.Rows)
				{
					if (dr["FID"].Equals(DBNull.Value) || dr["TID"].Equals(DBNull.Value))
						Fehler++;
				}
			}


			try
			{
				// Every step up to Commit runs in one transaction; any exception rolls everything
				// back and returns -1.
				Dbc.BeginTransaction();

				DataRow dr1 = dthead.Rows[0];
				// Creates the new report row; its returned ID links all join and condition rows
				// inserted below.
				int VorlageID = Dbc.InsertValues_ID("benutzerreport", new Parameter[] { new Parameter(brt.aBezeichnung.ColumnName,dr1["Name"]),
							new Parameter(brt.aBemerkungen.ColumnName,dr1["Comment"].ToString()),new Parameter(brt.FormularID.ColumnName,dr1["FormID"]),
							new Parameter(brt.ModulID.ColumnName, dr1["ModulID"]),new Parameter(brt.Versionhash.ColumnName,DBDefaultValue.Value)});

				bool fdone = false;
				// The query returns no rows but gives the tablejoin column layout, with
				// TableJoinID as key, for appending new rows.
				ZephirDataTable jtab = new ZephirDataTable(Dbc, "tablejoin", "SELECT * FROM tablejoin WHERE FALSE", null,
						new string[] { tjt.TableJoinID.ColumnName });
				// One new join row per file row. TabelleID comes from the TID of the Tables row
				// with the same file TableID, which is -1 if that table was not found.
				foreach (DataRow dr in dtj.Rows)
				{
					jtab.AddRow();
					jtab[tjt.BenutzerReportID.ColumnName] = VorlageID;
					fdone = false;
					foreach (DataRow dr2 in dt.Rows)
					{
						if (dr["TableID"].Equals(dr2["TableID"]))
						{
							jtab[tjt.TabelleID.ColumnName] = dr2["TID"];
							fdone = true;
							break;
						}
					}
					if (fdone == false)
						jtab[tjt.TabelleID.ColumnName] = null;
					jtab[tjt.aAlias.ColumnName] = dr["Alias"];
					jtab[tjt.eJoinType.ColumnName] = dr["JoinType"];
				}
				// The first update inserts the join rows so the database assigns TableJoinIDs.
				// JoinTableID and JoinColumnID are still empty because they need these new IDs.
				jtab.Update(DatabaseLibrary.TransMode.DontApply);

				// New rows are paired with file rows by Alias, so aliases must be unique within a
				// report; a repeated alias adds the same key twice, throws and rolls back.
				Dictionary<int, int> jidmap = new Dictionary<int, int>(jtab.RowCount);
				jtab.First();
				string als;
				int tmp;
				while (!jtab.EOF)
				{
					als = jtab.GetString(tjt.aAlias.ColumnName);
					fdone = false;
					foreach (DataRow dr in dtj.Rows)
					{
						if (dr["Alias"].ToString() == als)
						{
							tmp = jtab.GetInt32(tjt.TableJoinID.ColumnName);
							jidmap.Add((int)dr["TableJoinID"], tmp);
							fdone = true;
							break;
						}
					}
					if (fdone == false)
						jtab[tjt.TabelleID.ColumnName] = null;
					jtab.Next();
				}
				// The second pass rewrites JoinTableID through jidmap and JoinColumnID through
				// fldmap; a value missing from its map leaves the column unset.
				jtab.First();
				while (!jtab.EOF)
				{
					als = jtab.GetString(tjt.aAlias.ColumnName);
					fdone = false;
					foreach (DataRow dr in dtj.Rows)
					{
						if (dr["Alias"].ToString() == als)
						{
							object jtn = dr[tjt.JoinTableID.ColumnName];
							if (jtn is System.DBNull == false)
							{
								if (jidmap.TryGetValue((int)jtn, out tmp))
									jtab[tjt.JoinTableID.ColumnName] = tmp;
								else
									tmp = -1;	// Fehler
							}
							jtn = dr[tjt.JoinColumnID.ColumnName];
							if (jtn is System.DBNull == false)
							{
								if (fldmap.TryGetValue((int)jtn, out tmp))
									jtab[tjt.JoinColumnID.ColumnName] = tmp;
								else
									tmp = -1;	// Fehler
							}
							fdone = true;
							break;
						}
					}
					if (fdone == false)
						jtab[tjt.TabelleID.ColumnName] = null;
					jtab.Next();
				}
				jtab.Update(DatabaseLibrary.TransMode.DontApply);

				fdone = false;

				// A condition is inserted only if both its join and its field were mapped,
				// otherwise Fehler grows; missing second values are written as empty strings.
				foreach (DataRow dr in dtc.Rows)
				{
					fdone = false;
					// nur übernehmen, wenn myDbSchema-Verweise gelungen sind!
					if (jidmap.TryGetValue((int)dr[dcCnd_TblJnID], out TableID) == true && fldmap.TryGetValue((int)dr[dcCnd_FldID], out tmp) == true)
					{
						Dbc.InsertValues("filtercondition",new Parameter[] { new Parameter(fct.BenutzerReportID.ColumnName,VorlageID),
								new Parameter(fct.TableID.ColumnName,TableID),new Parameter(fct.FieldID.ColumnName,tmp),
								new Parameter(fct.eConditionType.ColumnName,dr["Condition"]),new Parameter(fct.aWert1.ColumnName,dr["Value1"]),
								new Parameter(fct.aAnzeigeWert1.ColumnName,dr["DisplayValue1"]),
								new Parameter(fct.aWert2.ColumnName,Equals(dr["Value2"], DBNull.Value) ? "" : dr["Value2"]),
								new Parameter(fct.aAnzeigeWert2.ColumnName,Equals(dr["DisplayValue2"], DBNull.Value) ? "" : dr["DisplayValue2"]) });
					}
					else
						Fehler++;
				}

				Dbc.Commit();
			}
			catch
			{
				Dbc.Rollback();
				return -1;
			}

			return 1;
		}
	}
}
