using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Tools;

using Daten;
using DatabaseLibrary;
using WindowsControlLibrary;
using Fenvito.Berichtsgenerator;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace UpdateLibrary
{
	public class DatenbankPaar : DatabaseDef
	{
		#region variables
		public readonly string UpdatePfad = "";
		/// <summary>
		/// Splits a type such as "varchar(5)" into ["", "var", "5", ""] and "char(5)" into ["", "",
		/// "5", ""]. Only a single-digit length matches, so "varchar(10)" yields one element and
		/// VergleicheFelderEx falls back to exact type equality.
		/// </summary>
		private static Regex regexSTX = new Regex("^(var|)char\\((\\d{1})\\)");
		/// <summary>
		/// Code page used for every script and export file this class writes.
		/// </summary>
		public static System.Text.Encoding Encoding = System.Text.Encoding.GetEncoding(1252);
		/// <summary>
		/// Report lines from CheckDoppelteSchlüssel: two lines per duplicate key or constraint,
		/// plus an empty line after each table that had any.
		/// </summary>
		public List<string> aldup = new List<string>(512);
		public DbConnection dbConnectionAlt;
		public DbConnection dbConnectionNeu;
		public DbConnection dbConnectionUpdate;
		public DatabaseDef dbDefA;
		public DatabaseDef dbDefN;
		/// <summary>
		/// Matched table pairs from the last comparison. Entries are edited in place by the
		/// FügeHinzu and Lösche methods and read back by TabulaRasa and SpeichereZ.
		/// </summary>
		public Tabellen_Paar[] tab_pairs;
		public View_Paar[] view_pairs;
		public readonly Version Version;
		private Version version_alt;
		private Support support;
		public ZephirDataTable zdtScripts;
		public ZephirDataTable zdtTab;
		public ZephirDataTable zdtUpd;
		// leer, solange weder Update-Datenbank noch Definitionsdateien Umbenennungen liefern (Referenz aus einer lebenden Datenbank)
		public SortedList<string, SortedList<string, string>> Tab_Field_Map = new SortedList<string, SortedList<string, string>>(new StringIComparer<string>());
		/// <summary>
		/// Maps an old table name to its new name. VergleicheTabellen searches it by value to find
		/// the old table behind a new one.
		/// </summary>
		public SortedList<string, string> Table_Mapping = new SortedList<string, string>(new StringIComparer<string>());
		/// <summary>
		/// Statements and marker lines that TabulaRasa collects before writing them to the numbered
		/// temp files.
		/// </summary>
		private List<string> script = new List<string>();
		/// <summary>
		/// Names of tables the script removes, whether dropped or renamed away.
		/// </summary>
		public SortedList<string, object> slx_minus = new SortedList<string, object>(512, new StringIComparer<string>());
		/// <summary>
		/// Names of tables the script creates or alters. Names that also appear in slx_minus are
		/// removed at the end of TabulaRasa.
		/// </summary>
		public SortedList<string, object> slx_plus = new SortedList<string, object>(512, new StringIComparer<string>());
		/// <summary>
		/// Table names whose definitions Update_AlteDbStrukt re-read from the database.
		/// </summary>
		public SortedList<string, object> slx_optimized = new SortedList<string, object>(512, new StringIComparer<string>());

		/// <summary>
		/// When set, NeueDB_LadeStream fills in missing charsets and collations of the new
		/// definition before duplicates are checked and the definition is cached.
		/// </summary>
		public bool AutoCollation = false;
		private bool bAllEqual = false;
		public bool bAutopilot;
		public bool bDeserializeN = false;
		private bool bLoadStreamA = false;
		private bool bLoadStreamN = false;
		private bool bSaveStreamA = false;
		public bool bSaveStreamN = false;
		/// <summary>
		/// Extra statements indexed by DLLPosition value. Positions read from the update database
		/// are used directly as indices, so they must be below the array length of 7.
		/// </summary>
		public string[] scripts = new string[7];
		public readonly string[] tableNames;
		/// <summary>
		/// XML texts imported as reports after a successful update run.
		/// </summary>
		public string[] xbrFiles = new string[0];

		internal int last_percent = 0;

		/// <summary>
		/// Incremented once per table visited during comparison and script building.
		/// </summary>
		public int line_count = 0;

		/// <summary> Länge der Datenbankstruktur </summary>
		public int max_lines = 0;

		/// <summary> Maximale Anzahl an Script-Files </summary>
		public readonly int max_scripts;

		/// <summary> Datenbankname die aktualisiert wird </summary>
		private string db_alt;

		/// <summary> Datenbankname der zielstruktur </summary>
		private string db_neu;

		/// <summary> Abfrage für die Tabellennamen </summary>
		private string _SQL = "SHOW /*!50002 FULL*/ TABLES";
		/// <summary>
		/// Text from the FRM update file. When it is not empty, TueUpdateDatenbank writes it as one
		/// more script file after the generated ones.
		/// </summary>
		private string formulare = "";
		#endregion


		#region Konstruktoren

		public DatenbankPaar(DbConnection DbConnectionNeu, DbConnection DbConnectionAlt, DbConnection DbConnectionUpdate, Version Version, bool Autopilot, bool LoadStreamN, bool SaveStreamN, bool LoadStreamA, bool SaveStreamA)
		{
			dbConnectionNeu = DbConnectionNeu;
			dbConnectionAlt = DbConnectionAlt;
			dbConnectionUpdate = DbConnectionUpdate;
			this.Version = Version;
			bAutopilot = Autopilot;

			bLoadStreamN = LoadStreamN;
			bSaveStreamN = SaveStreamN;
			bLoadStreamA = LoadStreamA;
			bSaveStreamA = SaveStreamA;

			// Base path of the temp script files; TabulaRasa appends "_0.sql", "_1.sql" and so on.
			UpdatePfad = Path.GetTempPath() + "DBUpdate_" + Tools.VersionHelper.Format(Version, false, '-');

			max_scripts = 1;

			// Packs the version into one number for Support. For example, 3.2.1 gives 3*1000000000
			// + 2*1000000 + 1*1000 = 3002001000.
			Int64 njij = Convert.ToInt32(Version.Major) * 1000000000L + Convert.ToInt32(Version.Minor) * 1000000 + Convert.ToInt32(Version.Build) * 1000;
			support = new Support(njij);

			// The file count is one plus one per position that Support reports active in this
			// range. TabulaRasa switches to the next file at each "$DLL_n$" marker, so the number
			// of markers must stay below max_scripts.
			for (int j = (int)DLLPosition.BeforeStructural_Begin; j < (int)DLLPosition.After_FinishUpdate; j++)
			{
				if (support.Aktiv(j))
				{
					max_scripts++;
				}
			}

		}

		#endregion

		#region properties
		public Support Support
		{
			get { return support; }
		}

		public bool AlleGleich
		{
			get { return bAllEqual; }
		}

		#endregion

		#region manipulation methods

		/// <summary>
		/// Copies each old table's field map from Tab_Field_Map, or clears the table's own map when
		/// there is no entry. idx runs alongside the foreach so the write lands in the right array
		/// slot.
		/// </summary>
		public void Aktualisiere_FeldMapping()
		{
			int idx = 0;
			foreach (TableDef td in dbDefA.tblDef)
			{
				int idx_map;
				idx_map = Tab_Field_Map.IndexOfKey(td.Name);
				if (idx_map > -1)
					dbDefA.tblDef[idx].Field_Mapping = Tab_Field_Map.Values[idx_map];
				else
					dbDefA.tblDef[idx].Field_Mapping.Clear();

				idx++;
			}
		}

		/// <summary>
		/// Reads the old database's version from the mandant table, then builds its schema
		/// definition from the cached "A" stream or from the live connection. Returns the version
		/// found, which is null when the user chooses to continue without one.
		/// </summary>
		public Version AlterDB_LadeStream(IProgressDialog ProgressLevel, bool BLadeStream, bool BSpeichereStream)
		{
			Version Version_A = null;
			bool mitStream = false;

			db_alt = dbConnectionAlt.Database;

			try
			{
				// A missing row, a read error and an unparsable value all end in the same prompt.
				// Cancel aborts with ApplicationException; OK continues with Version_A left null.
				if ((Version_A = VersionHelper.TryParse(dbConnectionAlt.gettext("SELECT aZephirVersion FROM mandant"), false)) == null)
					throw (new Exception());
			}
			catch
			{
				if (VerweisManager.SendeNachricht_OBSOLETE("Keine alte Version gefunden", "Versionsfehler", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) ==
														DialogResult.Cancel)
					throw new ApplicationException("Versionsfehler");
			}
			
			dbDefA = new DatabaseDef();
			// The cache counts as loaded only when LadeStream returns 0. Otherwise the definition
			// is built from the database and the field mapping is applied; this step is skipped
			// for a cached definition.
			if (BLadeStream)
				mitStream = dbDefA.LadeStream(Version_A, "A") == 0;

			if (!mitStream)
			{
				dbDefA.Baue(ProgressLevel, dbConnectionAlt, _SQL);
				Aktualisiere_FeldMapping();
			}

			// Links each constraint to its referenced table definitions by name, for both cached
			// and freshly built definitions.
			foreach (TableDef td in dbDefA.tblDef)
				foreach (ConstraintDef cd in td.Constraints)
					cd.Update_R_Tabellen(dbDefA.sl_tblDef);

			// Only a freshly built definition is written back: the table array is serialized and
			// compressed into the "A" update file for Version_A. Errors are shown to the user and
			// otherwise ignored.
			if (!mitStream & BSpeichereStream)
			{
				try
				{
					BinaryFormatter formatter = new BinaryFormatter();
					MemoryStream stream = new MemoryStream();

					formatter.Serialize(stream, dbDefA.tblDef);

					Toolz.Komprimiere(stream, null, Toolz.LadeUpdateDatei(Version_A, "A", false));

					stream.Close();
				}
				catch (Exception e)
				{
					VerweisManager.SendeNachricht(e.Message);
				}
			}

			return Version_A;
		}

		/// <summary>
		/// For every table of the new definition, finds keys with the same column list and foreign
		/// keys with the same local columns, referenced table and referenced columns. Matching
		/// ignores case via StrIVergleicher. Each duplicate is appended to aldup together with the
		/// earlier entry it collides with.
		/// </summary>
		public void CheckDoppelteSchlüssel()
		{
			int i, idx, c;
			string name, str;
			SortedList<string, string> keys = new SortedList<string, string>(256, new StringIComparer<string>());

			foreach (TableDef td in dbDefN.tblDef)
			{
				foreach (ConstraintDef cd in td.Constraints)
					cd.Update_R_Tabellen(dbDefN.sl_tblDef);


				// The counter for generated names is shared by the keys and constraints of one
				// table. A table with two unnamed keys and one unnamed constraint therefore gets
				// KEY_GEN_1, KEY_GEN_2 and KEY_GEN_3.
				i = 1;
				c = 0;

				keys.Clear();
				foreach (KeyDef kd in td.Keys)
				{
					if (kd.Name == "")
					{
						if (kd.KeyType == KeyType.Primary)
							name = "PRIMARY";
						else
						{
							name = "KEY_GEN_" + i.ToString();
							i++;
						}
					}
					else
						name = kd.Name;

					// The search runs over the stored column strings, not the names. A duplicate
					// is not added, so a third identical key is reported against the first one
					// again.
					idx = StrIVergleicher(keys, kd.Columns_Str);
					if (idx == -1)
					{
						keys.Add(name, kd.Columns_Str);
					}
					else
					{
						aldup.Add(td.Name + ":  " + keys.Keys[idx].ToString() + "  ->  " + keys.Values[idx].ToString());
						aldup.Add(td.Name + ":  " + kd.Name										 + "  ->  " + kd.Columns_Str);

						c++;
					}
				}
				if (c > 0)
					aldup.Add("");

				c = 0;
				keys.Clear();
				foreach (ConstraintDef cd in td.Constraints)
				{
					if (cd.Name == "")
					{
						name = "KEY_GEN_" + i.ToString();
						i++;
					}
					else
						name = cd.Name;

					// A foreign key's signature is its local column string followed by
					// "Table.columns", so two constraints match only when both sides agree.
					str = cd.ref_f_key[0].Columns_Str + cd.RefTable + "." + cd.RefColumns_Str;
					idx = StrIVergleicher(keys, str);
					if (idx == -1)
					{
						keys.Add(name, str);
					}
					else
					{
						aldup.Add(td.Name + ":  " + keys.Keys[idx].ToString() + "  ->  " + keys.Values[idx].ToString());
						aldup.Add(td.Name + ":  " + cd.Name												+ "  ->  " + str);

						c++;
					}
				}
				if (c > 0)
					aldup.Add("");
			}
		}

		/// <summary>
		/// Füge die nötigen statements hinzu.
		/// </summary>
		/// <param name="Pos">Position</param>
		private void Erweitere_Skript(int Pos)
		{
			// The two outer positions never get a marker and so never start a new script file.
			// Every other active position adds a "$DLL_n$;" line, which TabulaRasa uses as a file
			// break.
			switch (Pos)
			{
				case (int)DLLPosition.BeforeStructural_CheckOut: // vor Struktur-Änderungen
					break;

				case (int)DLLPosition.After_FinishUpdate: // nach dem Updates
					break;

				default:
					if (support.Aktiv(Pos))
						script.Add("\r\n$DLL_" + Pos.ToString() + "$;");
					break;
			}

			// wenn automatisch
			if (bAutopilot)
			{
				// In autopilot the text comes from the scripts array, which is filled from the
				// update database or the SCR cache.
				if (scripts[Pos] != null)
				{
					script.Add("--");
					script.Add(scripts[Pos]);
				}
			}
			// wenn manuell (ohne Update-Datenbank gibt es keine zusätzlichen Skripte)
			else if (zdtScripts != null)
			{
				// The cursor position is remembered so it can be restored after a successful
				// Locate.
				int akt_pos = zdtScripts.Cursor;

				if (zdtScripts.Locate("Position", Pos.ToString()))
				{
					script.Add("--");
					script.Add(zdtScripts.GetString("Statements"));
					zdtScripts.MoveTo(akt_pos);
				}
			}
		}
		/// <summary>
		/// Writes a text report of all foreign keys in the new definition, grouped by the
		/// referenced "Table (columns)". Under each group it lists the referencing tables and their
		/// local columns.
		/// </summary>
		public void ExportFremdSchlüssel(string Dateiname)
		{
			SortedList<string, SortedList<string, List<string>>> lstOut = new SortedList<string, SortedList<string, List<string>>>(150, new StringIComparer<string>());

			string tmp, val;
			List<string> l;
			SortedList<string, List<string>> sl;

			foreach (TableDef tdn in dbDefN.tblDef)
			{
				foreach (ConstraintDef cd in tdn.Constraints)
				{
					tmp = "";
					foreach (string s in cd.RefColumns)
					{
						if (tmp == "")
							tmp = s;
						else
							tmp += "," + s;
					}

					tmp = cd.RefTable + " (" + tmp + ")";

					// The first constraint for a referenced key stores only its first local
					// column; later constraints for the same key go through the joining below.
					if (lstOut.ContainsKey(tmp))
					{
						sl = lstOut[tmp];

						if (sl.ContainsKey(tdn.Name))
							l = sl[tdn.Name];
						else
						{
							l = new List<string>(5);
							sl.Add(tdn.Name, l);
						}
						if (cd.ForKeyColumns.Length == 1)
							val = cd.ForKeyColumns[0];
						else
						{
							val = "(";

							foreach (string s in cd.ForKeyColumns)
							{
								if (val == "(")
									val = s;
								else
									val += "," + s;
							}
							val += ")";
						}
						l.Add(val);
					}
					else
					{
						l = new List<string>(5);
						l.Add(cd.ForKeyColumns[0]);

						sl = new SortedList<string, List<string>>(16, new StringIComparer<string>());
						sl.Add(tdn.Name, l);

						lstOut.Add(tmp, sl);
					}
				}
			}


			StreamWriter sw;
			try
			{
				// If the file cannot be opened, the failure is reported and the method returns
				// without writing anything.
				sw = new StreamWriter(Dateiname, false, Encoding, 1024);
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht("Die Datei '" + Dateiname + "' kann nicht zum Schreiben geöffnet werden.\r(" +
																			e.Message + ")");
				return;
			}

			int i;
			foreach (KeyValuePair<string, SortedList<string, List<string>>> kvpd in lstOut)
			{
				tmp = kvpd.Key.ToString() + ":";
				sw.WriteLine(tmp);

				foreach (KeyValuePair<string, List<string>> l2 in kvpd.Value)
				{
					// Each referenced key gets a header line. The first column of a referencing
					// table follows the table name and two spaces, and further columns are padded
					// to the same width. For table "auftrag", i becomes 9, so the next column is
					// written after nine spaces.
					i = 0;
					foreach (string s in l2.Value)
					{
						if (i == 0)
						{
							tmp = l2.Key.ToString() + "  ";
							i = tmp.Length;
							tmp += s;
							sw.WriteLine("\t\t" + tmp.PadLeft(tmp.Length, ' '));
						}
						else
						{
							tmp = s;
							sw.WriteLine("\t\t" + tmp.PadLeft(i + tmp.Length, ' '));
						}
					}
				}
				sw.WriteLine();
			}
			sw.Close();
		}

		/// <summary>
		/// Returns the index of the first constraint pair whose new side references TabellenName
		/// and lists SchlüsselName among its referenced columns, or -1.
		/// </summary>
		private int FindeBedingungSchlüssel(Bedingung_Paar[] C_paar, string TabellenName, string SchlüsselName)
		{
			int idx = 0;

			foreach (Bedingung_Paar cp in C_paar)
			{
				ConstraintDef cd = cp.N;
				if (cd.RefTable == TabellenName)
				{
					foreach (string s in cd.RefColumns)
					{
						if (s == SchlüsselName)
							return idx;
					}
				}
				idx++;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the next constraint pair after StartIdx whose new side references
		/// TabellenName with exactly that column string and whose referenced keys include none
		/// tagged Checked, or -1. Passing the last result back as StartIdx continues the search, as
		/// TabulaRasa's do-while loop does.
		/// </summary>
		private int FindeBedingungSchlüssel_Str(Bedingung_Paar[] C_paare, string TabellenName, string SchlüsselNamen_Str, bool bAlt, int StartIdx)
		{
			int idx = 0;

			foreach (Bedingung_Paar cp in C_paare)
			{
				if (idx <= StartIdx)
				{
					idx++;
					continue;
				}

				ConstraintDef cd = cp.N;
				if (cd.RefTable == TabellenName && SchlüsselNamen_Str == cd.RefColumns_Str)
				{
					bool geprüft = false;
					foreach (KeyDef kd in cd.ref_r_key)
					{
						if (kd.Tag == StatusTag.Checked)
						{
							geprüft = true;
							break;
						}
					}
					if (!geprüft)
						return idx;
				}
				idx++;
			}
			return -1;
		}

		/// <summary>
		/// Pairs an old field with a new one by hand. The rename goes into the old table's
		/// Field_Mapping and into Tab_Field_Map, both fields are tagged Modify, and a Not_Equal
		/// pair is appended to the table pair's FP array.
		/// </summary>
		public void FügeHinzu_FeldePaar(int TP_idx, FieldDef FDN, FieldDef FDA)
		{
			Tabellen_Paar tp = tab_pairs[TP_idx];

			// A conflicting mapping in Tab_Field_Map throws before anything is changed. An
			// existing mapping entry for the old field is left unchanged here.
			if (Tab_Field_Map.ContainsKey(tp.A.Name) && Tab_Field_Map[tp.A.Name].ContainsKey(FDA.Name) && Tab_Field_Map[tp.A.Name][FDA.Name] != FDN.Name)
				throw (new ArgumentException("Es existiert bereits ein Mapping: " + FDA.Name + " -> " + FDN.Name));

			if (!tp.A.Field_Mapping.ContainsKey(FDA.Name))
				tp.A.Field_Mapping.Add(FDA.Name, FDN.Name);

			// Old_Name is set only for a real rename, so two equally named fields keep whatever
			// Old_Name they had.
			if (FDN.Name != FDA.Name)
				FDN.Old_Name = FDA.Name;

			FDN.Tag = StatusTag.Modify;
			FDA.Tag = StatusTag.Modify;

			// Grows FP by one; the changed pair is then stored back into tab_pairs at TP_idx.
			int i = tp.FP.Length;
			Feld_Paar[] FP = new Feld_Paar[i + 1];
			Array.Copy(tp.FP, FP, i);

			FP[i].N = FDN;
			FP[i].A = FDA;
			FP[i].Tag = StatusTag.Not_Equal;

			tp.FP = FP;

			tab_pairs[TP_idx] = tp;


			SortedList<string, string> sl;

			if (Tab_Field_Map.ContainsKey(tp.A.Name))
				sl = Tab_Field_Map[tp.A.Name];
			else
			{
				sl = new SortedList<string, string>();
				Tab_Field_Map.Add(tp.A.Name, sl);
			}

			// A second conflict check, against the list just fetched or created. A newly created
			// table entry uses the default comparer, unlike the case-insensitive outer list.
			if (sl.ContainsKey(FDA.Name))
			{
				if (sl[FDA.Name].ToString() != FDN.Name)
					throw (new ArgumentException("Es existiert bereits ein Mapping: " + FDA.Name + " -> " + FDN.Name));
			}
			else
			{
				sl.Add(FDA.Name, FDN.Name);
			}
		}

		/// <summary>
		/// Pairs an old and a new table by hand and appends the pair, with field pairs from
		/// VergleicheFelder. SortedList.Add throws when the old table name is already in
		/// Table_Mapping. Only FP and PStat are filled in; the new pair's keys and constraints stay
		/// unset.
		/// </summary>
		public void FügeHinzu_TabellenPaar(TableDef TDN, TableDef TDA)
		{
			Table_Mapping.Add(TDA.Name, TDN.Name);

			// For a rename, each side's Old_Name holds the other side's name. The old table's
			// Old_Name is what the field-drop step in TabulaRasa uses as the ALTER target.
			if (TDN.Name != TDA.Name)
			{
				TDN.Old_Name = TDA.Name;
				TDA.Old_Name = TDN.Name;
			}

			TDN.Tag = StatusTag.Modify;
			TDA.Tag = StatusTag.Modify;

			int i = tab_pairs.Length;
			Tabellen_Paar[] TP = new Tabellen_Paar[i + 1];
			Array.Copy(tab_pairs, TP, i);

			TP[i].N = TDN;
			TP[i].A = TDA;
			TP[i].FP = VergleicheFelder(TDA, TDN.sl_fielddef, ref TP[i].PStat);

			tab_pairs = TP;
		}

		/// <summary>
		/// Removes the first field pair whose old field has FD's name; does nothing if there is
		/// none.
		/// </summary>
		public void Lösche_FeldPaar(int TP_idx, FieldDef FD)
		{

			Tabellen_Paar tp = tab_pairs[TP_idx];

			for (int i = 0; i < tp.FP.Length; i++)
			{
				if (tp.FP[i].A.Name == FD.Name)
				{
					LöscheFeldPaar(TP_idx, i);
					return;
				}
			}
		}

		/// <summary>
		/// Removes the first table pair whose old table has TD's name; does nothing if there is
		/// none.
		/// </summary>
		public void Lösche_TabellenPaar(TableDef TD)
		{
			for (int i = 0; i < tab_pairs.Length; i++)
			{
				if (tab_pairs[i].A.Name == TD.Name)
				{
					LöscheTabellenPaar(i);
					return;
				}
			}

		}

		/// <summary>
		/// Undoes a field pairing. It removes the mapping entries and retags the new field as added
		/// and the old one as dropped, or as Cstm when Toolz.IstCstm says so. The pair is removed
		/// by moving the last pair into its slot, so order changes: deleting index 0 of [a, b, c]
		/// leaves [c, b].
		/// </summary>
		public void LöscheFeldPaar(int TP_idx, int FP_idx)
		{
			Tabellen_Paar tp = tab_pairs[TP_idx];
			tp.A.Field_Mapping.Remove(tp.FP[FP_idx].A.Name);
			if (Tab_Field_Map.ContainsKey(tp.A.Name))
				Tab_Field_Map[tp.A.Name].Remove(tp.FP[FP_idx].A.Name);

			tp.FP[FP_idx].N.Old_Name = "";
			tp.FP[FP_idx].N.Tag = Toolz.IstCstm(tp.FP[FP_idx].N.Name) ? StatusTag.Cstm : StatusTag.Add;

			tp.FP[FP_idx].A.Tag =  Toolz.IstCstm(tp.FP[FP_idx].A.Name) ? StatusTag.Cstm : StatusTag.Drop;

			int i = tp.FP.Length - 1;

			if (FP_idx != i)
				tp.FP[FP_idx] = tp.FP[i];

			Feld_Paar[] FP = new Feld_Paar[i];
			if (i > 0)
				Array.Copy(tp.FP, FP, i);

			tp.FP = FP;

			tab_pairs[TP_idx] = tp;

			// The table's entry is removed from Tab_Field_Map once its field map is empty.
			if (Tab_Field_Map.ContainsKey(tp.A.Name) && Tab_Field_Map[tp.A.Name].Count == 0)
				Tab_Field_Map.Remove(tp.A.Name);
		}

		/// <summary>
		/// Undoes a table pairing the same way: it removes the Table_Mapping entry, retags both
		/// tables and swap-removes the pair, so the last pair takes its index. The new table's Tag
		/// becomes Add without an IstCstm check.
		/// </summary>
		public void LöscheTabellenPaar(int TP_idx)
		{
			Table_Mapping.Remove(tab_pairs[TP_idx].A.Name);

			tab_pairs[TP_idx].N.Old_Name = "";
			tab_pairs[TP_idx].N.Tag = StatusTag.Add;

			tab_pairs[TP_idx].A.Tag = Toolz.IstCstm(tab_pairs[TP_idx].A.Name) ? StatusTag.Cstm : StatusTag.Drop;

			int i = tab_pairs.Length - 1;

			if (TP_idx != i)
				tab_pairs[TP_idx] = tab_pairs[i];

			Tabellen_Paar[] TP = new Tabellen_Paar[i];
			if (i > 0)
				Array.Copy(tab_pairs, TP, i);

			tab_pairs = TP;
		}

		/// <summary>
		/// Writes Table_Mapping and Tab_Field_Map into the "TFM" update file. A header names
		/// sections 't' and 'f', each at format 2, which Skripts_n_Mapping_LadeStream checks; the
		/// two lists follow, serialized back to back and compressed. Errors are only shown as a
		/// message.
		/// </summary>
		private void Mapping_SpeichereStream()
		{
			try
			{
				MemoryStream stream = new MemoryStream();

				Toolz.SchreibeMagischenKopf(ref stream);
				stream.WriteByte((byte)'t');
				stream.WriteByte(2);
				stream.WriteByte((byte)'f');
				stream.WriteByte(2);

				Toolz.SchreibeKopfGröße(ref stream);

				byte[] header = stream.ToArray();

				stream = new MemoryStream();

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, Table_Mapping);
				formatter.Serialize(stream, Tab_Field_Map);

				Toolz.Komprimiere(stream, header, Toolz.LadeUpdateDatei(Version, "TFM", true));

				stream.Close();
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht(e.Message);
			}
		}

		/// <summary>
		/// Restricts which types the mapping, script and report caches may deserialize into. Any
		/// type name starting with "UpdateLibrary.StringIComparer" binds to the current
		/// StringIComparer&lt;string&gt;. Any other resolved type is accepted only if IstZulässig
		/// allows it; otherwise SerializationException is thrown.
		/// </summary>
		private sealed class UpdateDeserializationBinder : SerializationBinder
		{
		    public override Type BindToType(string AssemblyName, string TypName)
			{
				if (TypName.StartsWith("UpdateLibrary.StringIComparer"))
				{
					return typeof(StringIComparer<string>);
				}
				Type typ = Type.GetType(String.Format("{0}, {1}", TypName, AssemblyName));
				if (!IstZulässig(typ))
					throw new SerializationException("Unzulässiger Typ: " + TypName);
				return typ;
		    }

			/// <summary>
			/// Accepts arrays of allowed element types, primitives, string and
			/// StringIComparer&lt;string&gt;. It also accepts closed generics whose arguments are
			/// all allowed and that are SortedList&lt;,&gt; or nested in it, and types from the
			/// assembly of object in System.Collections, System.Collections.Generic or
			/// System.Globalization. A name Type.GetType cannot resolve arrives as null and is
			/// refused.
			/// </summary>
			private static bool IstZulässig(Type Typ)
			{
				if (Typ == null)
					return false;
				if (Typ.IsArray)
					return IstZulässig(Typ.GetElementType());
				if (Typ.IsPrimitive || Typ == typeof(string) || Typ == typeof(StringIComparer<string>))
					return true;
				// Generic arguments are checked first, then the check continues on the open
				// definition. SortedList<string,string> passes via the SortedList<,> test, while
				// Dictionary<string,string> passes via the namespace test.
				if (Typ.IsGenericType && !Typ.IsGenericTypeDefinition)
				{
					foreach (Type arg in Typ.GetGenericArguments())
						if (!IstZulässig(arg))
							return false;
					Typ = Typ.GetGenericTypeDefinition();
				}
				if (Typ == typeof(SortedList<,>) || Typ.DeclaringType == typeof(SortedList<,>))
					return true;
				return Typ.Assembly == typeof(object).Assembly &&
					(Typ.Namespace == "System.Collections" ||
					 Typ.Namespace == "System.Collections.Generic" ||
					 Typ.Namespace == "System.Globalization");
			}
		}

		/// <summary>
		/// Builds the target schema definition from the "N" cache or from dbConnectionNeu. It then
		/// adjusts collations if AutoCollation is set, runs the duplicate check and, for a freshly
		/// built definition, saves the cache.
		/// </summary>
		public void NeueDB_LadeStream(IProgressDialog ProgressLevel, bool BLadeStream, bool BSpeichereStream)
		{
			bool mitStream = false;

			if (!bAutopilot)
			{
				db_neu = dbConnectionNeu.Database;
				if (!BLadeStream)
				{
					Version Version_N;
					// Without autopilot and without a cache, the target database must carry
					// exactly the requested version. System.Version compares by value, and a
					// missing or unreadable version also throws.
					if ((Version_N = VersionHelper.TryParse(dbConnectionNeu.gettext("SELECT aZephirVersion FROM mandant"), false)) != Version)
						throw (new ApplicationException("Verschiedene Version:\r" +
														  "   DB = '" + (Version_N == null ? null : VersionHelper.Format(Version_N, false, '.')) + "'\r" +
														  "   Angefordert = '" + VersionHelper.Format(Version, false, '.') + "'"));
				}
			}

			dbDefN = new DatabaseDef();
			if (BLadeStream)
				mitStream = dbDefN.LadeStream(Version, "N") == 0;

			if (!mitStream)
			{
				dbDefN.Baue(ProgressLevel, dbConnectionNeu, _SQL);
			}

			if (AutoCollation)
			{
				UpdateCollation();
			}


			CheckDoppelteSchlüssel();

			if (!mitStream & BSpeichereStream)
				dbDefN.SpeicherStream(Version, "N");
		}

		public void Optimiere()
		{
		}

		/// <summary>
		/// Loads the extra scripts and the table and field rename mappings for Version: first from
		/// the update database if one is connected, then from the cached files when bLoadStreamN is
		/// set. The cache replaces the database values only if every part was read without error,
		/// which bDeserializeN records. If nothing came from the cache and saving is enabled, the
		/// caches are rewritten from the database values.
		/// </summary>
		public void Skripts_n_Mapping_LadeStream()
		{
			if (dbConnectionUpdate != null)
			{
				zdtUpd = new ZephirDataTable(dbConnectionUpdate, "updates",		"SELECT * FROM updates WHERE aVersion='" + VersionHelper.Format(Version, false, '.') + "'", null, new string[] { "UpdateID" });

				// A version without an updates row gets one inserted and re-read, so the UpdateID
				// used below exists.
				if (zdtUpd.RowCount == 0)
				{
					dbConnectionUpdate.nonquery("INSERT INTO updates (aVersion, aBearbeiter, dateAngelegt) VALUES ('" + VersionHelper.Format(Version, false, '.') + "', 'auto', CURRENT_TIMESTAMP)");
					zdtUpd = new ZephirDataTable(dbConnectionUpdate, "updates", "SELECT * FROM updates WHERE aVersion='" + VersionHelper.Format(Version, false, '.') + "'", null, new string[] { "UpdateID" });
				}

				zdtScripts = new ZephirDataTable(dbConnectionUpdate, "scripts",	"SELECT * FROM scripts WHERE UpdateID=" + zdtUpd.GetString("UpdateID"), null, new string[] { "ScriptID" });

				zdtScripts.First();
				while (zdtScripts.EOF == false)
				{
					scripts[zdtScripts.GetInt32("Position")] = zdtScripts.GetString("Statements");
					zdtScripts.Next();
				}

				// Exists is a client-side column that SpeichereZ uses to mark rows still in use.
				zdtTab = new ZephirDataTable(dbConnectionUpdate, "tabellen_zuo",	"SELECT * FROM tabellen_zuo WHERE UpdateID=" + zdtUpd.GetString("UpdateID"), new ColumnDescriptor[] { new ColumnDescriptor("Exists", "Byte") }, new string[] { "TabelleID" });

				Tab_Field_Map = new SortedList<string, SortedList<string, string>>(zdtTab.RowCount, new StringIComparer<string>());
				Table_Mapping = new SortedList<string, string>(new StringIComparer<string>());

				zdtTab.First();
				while (zdtTab.EOF == false)
				{
					string s = zdtTab.GetString("aName");
					string s1 = zdtTab.GetString("aName_Neu");
					// An empty new name means the table keeps its name but may still carry field
					// renames.
					if (s1 != "")
						Table_Mapping.Add(s, s1);


					int i = zdtTab.GetInt32(0);

					ZephirDataTable ztd2 = new ZephirDataTable(dbConnectionUpdate, "felder_zuo", "SELECT * FROM felder_zuo WHERE TabelleID=" + i.ToString(), null, new string[] { "FeldID" });
					SortedList<string, string> sl;
					if (ztd2.RowCount > 0)
					{
						sl = new SortedList<string, string>(ztd2.RowCount, new StringIComparer<string>());
						ztd2.First();
						while (ztd2.EOF == false)
						{
							sl.Add(ztd2.GetString("aName"), ztd2.GetString("aName_Neu"));
							ztd2.Next();
						}
						// A second row for the same table name is dropped silently, keeping the
						// first field list.
						try
						{
							Tab_Field_Map.Add(s, sl);
						}
						catch
						{ }
					}

					zdtTab.Next();
				}
			}

			if (bLoadStreamN)
			{
				SortedList<string, string> tm = null;
				SortedList<string, SortedList<string, string>> tfm = null;


				try
				{
					Dictionary<char, byte> header;

					IFormatter formatter = new BinaryFormatter();
					formatter.Binder = new UpdateDeserializationBinder();

					#region TMP
					// The header maps a section letter to a format number. For 't': if absent, the
					// list is empty; below 2, the old non-generic SortedList is copied into a
					// case-insensitive generic one; at 2, it is deserialized directly. Any higher
					// number leaves tm null.
					MemoryStream stream = Toolz.VorbereiteStream(Toolz.LadeUpdateDatei(Version, "TFM", false), out header);
					char c = 't';

					if (!header.ContainsKey(c))
						tm = new SortedList<string, string>(new StringIComparer<string>());
					// veralteten SortedList in StringIComparer-Liste umwandeln
					else if (2 > header[c])
					{
						SortedList tai_old = formatter.Deserialize(stream) as SortedList;
						tm = new SortedList<string, string>(tai_old.Count, new StringIComparer<string>());

						foreach (string s in tai_old.Keys)
							tm.Add(s, (string)tai_old[s]);
					}
					else if (2 == header[c])
						tm = formatter.Deserialize(stream) as SortedList<string, string>;
					#endregion

					#region TFM
					// The field map is the second section of the same file, read through a stream
					// derived from the first.
					MemoryStream stream1 = Toolz.VorbereiteStream(stream);
					c = 'f';
					if (!header.ContainsKey(c))
						tfm = new SortedList<string, SortedList<string, string>>();
					// veralteten SortedList in StringIComparer-Liste umwandeln
					else if (2 > header[c])
					{
						SortedList tfm_old = formatter.Deserialize(stream1) as SortedList;
						tfm = new SortedList<string, SortedList<string, string>>(tfm_old.Count, new StringIComparer<string>());

						foreach (string s in tfm_old.Keys)
						{

							SortedList sl = tfm_old[s] as SortedList;
							SortedList<string, string> t = new SortedList<string, string>(sl.Count);
							foreach (string s1 in sl.Keys)
								t.Add(s1, (string)sl[s1]);
							tfm.Add(s, t);
						}
					}
					else if (2 == header[c])
						tfm = formatter.Deserialize(stream1) as SortedList<string, SortedList<string, string>>;
					#endregion

					stream.Close();
					stream1.Close();

					MemoryStream stream2;
					using (stream2 = Toolz.Dekomprimiere(Toolz.LadeUpdateDatei(Version, "SCR", false), out header))
					{
						scripts = (string[])formatter.Deserialize(stream2);
					}

					// The forms text is used only when its header has 'o' at format 2; otherwise
					// it is empty.
					if (File.Exists(Toolz.LadeUpdateDatei(Version, "FRM", false)))
					{
						using (stream2 = Toolz.Dekomprimiere(Toolz.LadeUpdateDatei(Version, "FRM", false), out header))
						{
							c = 'o';
							if (!header.ContainsKey(c) || header.ContainsKey(c) && 2 != header[c])
								formulare = "";
							else
								formulare = Encoding.Default.GetString(stream2.ToArray());
						}
					}
					else
						formulare = "";

					// Report files are read when 'b' is missing or equals 1; any other format
					// gives an empty list.
					if (File.Exists(Toolz.LadeUpdateDatei(Version, "XBR", false)))
					{
						using (stream2 = Toolz.Dekomprimiere(Toolz.LadeUpdateDatei(Version, "XBR", false), out header))
						{
							c = 'b';
							if (!header.ContainsKey(c) || header.ContainsKey(c) && 1 == header[c])
								xbrFiles = (string[])formatter.Deserialize(stream2);
							else
								xbrFiles = new string[0];
						}
					}
					else
						xbrFiles = new string[0];

					bDeserializeN = true;
				}
				catch (Exception e)
				{
					VerweisManager.SendeNachricht(e.Message);
					bDeserializeN = false;
				}

				// Mappings are swapped in only after a complete read, so a failed read keeps the
				// values from the update database.
				if (bDeserializeN)
				{
					Table_Mapping = tm;
					Tab_Field_Map = tfm;
				}
			}

			// This branch reads the xbr table through zdtUpd, which is only set when an update
			// connection exists.
			if (!bDeserializeN && bSaveStreamN)
			{
				Mapping_SpeichereStream();
				Skript_SpeichereStream();

				ZephirDataTable ztd = new ZephirDataTable(dbConnectionUpdate, "xbr", "SELECT * FROM xbr WHERE UpdateID=" + zdtUpd.GetString("UpdateID"), null, new string[] { "XBRID" });
				xbrFiles = new string[ztd.RowCount];
				ztd.First();
				for (int i = 0; ztd.EOF == false; i++)
				{
					xbrFiles[i] = ztd.GetString("XML");
					ztd.Next();
				}

				XBR_SpeichereStream();
			}
		}

		/// <summary>
		/// Writes the scripts array to the "SCR" file under a header with section 's' at format 1;
		/// errors are shown and swallowed.
		/// </summary>
		private void Skript_SpeichereStream()
		{
			try
			{
				MemoryStream stream = new MemoryStream();

				Toolz.SchreibeMagischenKopf(ref stream);
				stream.WriteByte((byte)'s');
				stream.WriteByte(1);

				Toolz.SchreibeKopfGröße(ref stream);

				byte[] header = stream.ToArray();

				stream = new MemoryStream();

				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, scripts);

				Toolz.Komprimiere(stream, header, Toolz.LadeUpdateDatei(Version, "SCR", true));
				stream.Close();
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht(e.Message);
			}
		}

		/// <summary>
		/// Stores the user's edits in the update database. It saves the scripts table and reloads
		/// the scripts array from it, then upserts a tabellen_zuo row for each table pair with a
		/// table or field rename and a felder_zuo row for each field rename. Rows no longer backed
		/// by a mapping are deleted, and the caches are refreshed when they are being written.
		/// </summary>
		public void SpeichereZ()
		{
			try
			{
				zdtScripts.Update();


				// zdtScripts erneut in scripts laden
				int n;
				// The array is cleared first so that a position deleted from the table does not
				// keep its old text.
				for (n = 0; n < scripts.Length; n++)
					scripts[n] = null;

				zdtScripts.First();
				while (zdtScripts.EOF == false)
				{
					scripts[zdtScripts.GetInt32("Position")] = zdtScripts.GetString("Statements");
					zdtScripts.Next();
				}


				// erstellte/geänderte Tabellen
				int iUpdID = zdtTab.GetOrdinal("UpdateID");
				int iName = zdtTab.GetOrdinal("aName");
				int iName_Neu = zdtTab.GetOrdinal("aName_Neu");

				foreach (Tabellen_Paar tp in tab_pairs)
				{
					string key = tp.A.Name;
					int idx_map = Table_Mapping.IndexOfKey(key);
					// A pair needs a row when its old table has a table rename or any field
					// rename.
					if (idx_map > -1 || tp.A.Field_Mapping.Count > 0)
					{
						if (!zdtTab.LocateEx("aName", key))
						{
							zdtTab.AddRow();

							zdtTab[iName] = key;
							zdtTab[iName_Neu] = (idx_map == -1) ? "" : Table_Mapping[key];
							zdtTab[iUpdID] = zdtUpd.GetInt32("UpdateID");
						}
						else
						{
							if (zdtTab.GetString(iName) != key)
								zdtTab[iName] = key;

							if (idx_map > -1 && (zdtTab.GetString(iName_Neu) != Table_Mapping[key].ToString()))
								zdtTab[iName_Neu] = Table_Mapping[key];
						}
						// Marks the row as still in use; rows without the mark are deleted after
						// the loop.
						zdtTab["Exists"] = 1;

						if (tp.A.Field_Mapping.Count > 0)
						{
							if (zdtTab.IsNew()) // noetig fuer GetString des InsertIDs
								zdtTab.Update();

							#region erstellte/geänderte Felder in (FeldmappingTabelle)
							int TabID = zdtTab.GetInt32(0);

							ZephirDataTable ztd = new ZephirDataTable(dbConnectionUpdate, "felder_zuo", "SELECT * FROM felder_zuo WHERE TabelleID=" + TabID.ToString(), new ColumnDescriptor[] { new ColumnDescriptor("Exists", "Byte") }, new string[] { "FeldID" });
							foreach (string key2 in tp.A.Field_Mapping.Keys)
							{
								if (!ztd.LocateEx("aName", key2))
								{
									ztd.AddRow();

									ztd["TabelleID"] = TabID;
									ztd["aName"] = key2;
									ztd["aName_Neu"] = tp.A.Field_Mapping[key2];
								}
								else
								{
									if (ztd.GetString("aName") != key2)
										ztd["aName"] = key2;

									string s = tp.A.Field_Mapping[key2].ToString();
									if (ztd.GetString("aName_Neu") != s)
										ztd["aName_Neu"] = s;
								}
								ztd["Exists"] = 1;
							}
							ztd.Last();

							// Walks back from the last row: unmarked rows are deleted, and marked
							// ones are stepped over with Prior.
							while (ztd.BOF == false)
							{
								if (ztd.GetValue("Exists") == null)
									ztd.DeleteRow();
								else
									ztd.Prior();
							}

							if (ztd.IsTableModified())
								ztd.Update();
							#endregion
						}
					}
					else
					{
						// A pair without mappings loses its field rows; its table row is deleted
						// only if it has no new name.
						if (zdtTab.LocateEx("aName", key))
						{
							dbConnectionUpdate.nonquery("DELETE FROM felder_zuo WHERE TabelleID=" + zdtTab.GetString("TabelleID"));

							if (zdtTab.GetString("aName_Neu") == "")
								zdtTab.DeleteRow();
						}
					}
				}

				zdtTab.Last();
				
				while (zdtTab.BOF == false)
				{
					if (zdtTab.GetValue("Exists") == null)
						zdtTab.DeleteRow();
					else
						zdtTab.Prior();
				}
				if (zdtTab.IsTableModified())
					zdtTab.Update();

				// DB-Stream erneuern
				if (!bDeserializeN && bSaveStreamN)
				{
					// All four caches are refreshed only when this session did not load them from
					// cache.
					dbDefN.SpeicherStream(Version, "N");
					Mapping_SpeichereStream();
					Skript_SpeichereStream();
					XBR_SpeichereStream();
				}
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht(e.Message, "Fehler");
			}
		}

		/// <summary>
		/// Compares both schemas and writes the update script. Returns true when everything
		/// matches, after deleting any file at UpdatePfad. Otherwise it writes max_scripts files
		/// named UpdatePfad plus "_n.sql", counts their lines into max_lines and returns false. On
		/// later runs the existing definitions are reset and compared again without reloading.
		/// </summary>
		public bool TabulaRasa(IProgressDialog ProgressLevel, bool BFirstRun)
		{
			max_lines = 0;
			int i, idx_pls;
			StringBuilder sb = new StringBuilder(512);
			Dictionary<string, TableDef> delFKeyTabs, createFKeyTabs;

			// Strukturdaten laden
			if (BFirstRun)
			{
				// Autopilot asks for the cached target definition and never saves one.
				if (bAutopilot)
					NeueDB_LadeStream(ProgressLevel, true, false);
				else
					NeueDB_LadeStream(ProgressLevel, bLoadStreamN, bSaveStreamN);

				version_alt = AlterDB_LadeStream(ProgressLevel, bLoadStreamA, bSaveStreamA);

				i = 0;
			}
			else
			{
				foreach (TableDef TD in dbDefA.tblDef)
					TD.Reset();

				foreach (TableDef TD in dbDefN.tblDef)
					TD.Reset();


				i = 0;
			}

			if (dbDefN.tblDef != null && dbDefA.tblDef != null)
				tab_pairs = VergleicheTabellen(dbDefN.tblDef, dbDefA.tblDef, this);

			if (dbDefN.viewDef != null && dbDefA.viewDef != null)
				view_pairs = VergleicheViews(dbDefN.viewDef, dbDefA.viewDef, this);
			
			bAllEqual = true;

			// A table or view present in only one schema leaves fewer pairs than definitions,
			// which already counts as a difference.
			if (tab_pairs != null)
				bAllEqual &= (tab_pairs.Length == dbDefA.tblDef.Length) && (dbDefA.tblDef.Length == dbDefN.tblDef.Length);

			if (view_pairs != null)
				bAllEqual &= (view_pairs.Length == dbDefA.viewDef.Length) && (dbDefA.viewDef.Length == dbDefN.viewDef.Length);

			// mit dem folgenden näherungstest wird Rechenzeit gespart wenn es keine Änderungen gibt
			if (bAllEqual)
			{
				// Any table pair short of PaarStatus.Full, or any view not tagged Checked, counts
				// as a difference.
				foreach (Tabellen_Paar TP in tab_pairs)
				{
					if (TP.PStat != PaarStatus.Full)
					{
						bAllEqual = false;
						break;
					}
				}

				if (bAllEqual && view_pairs != null)
				{
					foreach (View_Paar VP in view_pairs)
					{
						if (VP.Tag != StatusTag.Checked)
						{
							bAllEqual = false;
							break;
						}
					}
				}

			}

			if (bAllEqual)
			{
				if (File.Exists(UpdatePfad))
				{
					try
					{
						File.SetAttributes(UpdatePfad, FileAttributes.Normal);
						File.Delete(UpdatePfad);
					}
					catch { }
				}

				return true;
			}


			// Finde alle Schlüssel die von Feldlöschungen/Typwechsel betroffen sind
			idx_pls = -1;
			// Each field pair that is not Equal flags every key pair whose new columns include
			// that field's name. FP_Pos runs in step with the inner foreach so it indexes KP, and
			// the table pair loses its KeyIdx bit.
			foreach (Tabellen_Paar TPaar in tab_pairs)
			{
				line_count++;
				idx_pls++;
				if (TPaar.PStat != PaarStatus.Full)
				{
					foreach (Feld_Paar FPaar in TPaar.FP)
					{
						if ((int)FPaar.Tag != (int)StatusTag.Equal)
						{
							#region Alle Schlüsselpaare bei denen der beinhaltete Feldname eines derjenigen Felder ist, welche in der Tabelle verändert werden
							int FP_Pos = 0;
							string FP_Col = FPaar.N.Name;

							foreach (Schlüssel_Paar SPaar in TPaar.KP)
							{
								#region Alle Spalten des Schlüssels
								foreach (string Name_Col in SPaar.N.Columns)
								{
									#region Wenn dieser Schlüssel von einer Änderung des Feldes betroffen ist
									if (Name_Col == FP_Col)
									{
										TPaar.KP[FP_Pos].Tag = StatusTag.Not_Equal;
										SPaar.N.Tag = StatusTag.Modify;
										SPaar.A.Tag = StatusTag.Modify;
										tab_pairs[idx_pls].PStat = tab_pairs[idx_pls].PStat & ~PaarStatus.KeyIdx;
									}
									#endregion
								}
								#endregion
								FP_Pos++;
							}
							#endregion
						}
					}
				}
			}

			// Finde alle Bedingungen die von Feldlöschungen/Typwechsel betroffen sind
			foreach (Tabellen_Paar TPaar in tab_pairs)
			{
				if (TPaar.PStat != PaarStatus.Full)
				{
					foreach (Schlüssel_Paar SPaar in TPaar.KP)
					{
						if ((int)SPaar.Tag != (int)StatusTag.Equal)
						{
							// A changed key can invalidate foreign keys in any table that
							// references it, so every table pair is searched. The do-while resumes
							// after each hit until FindeBedingungSchlüssel_Str returns -1.
							idx_pls = -1;
							int i2;
							string k_str = TPaar.N.Name;
							foreach (Tabellen_Paar TPaar1 in tab_pairs)
							{
								idx_pls++;

								i2 = -1;
								do
								{
									i2 = FindeBedingungSchlüssel_Str(TPaar1.CP, k_str, SPaar.N.Columns_Str, false, i2);
									if (i2 > -1)
									{
										TPaar1.CP[i2].N.Tag = StatusTag.Modify;
										TPaar1.CP[i2].A.Tag = StatusTag.Modify;
										TPaar1.CP[i2].Tag = StatusTag.Not_Equal;
										tab_pairs[idx_pls].PStat = tab_pairs[idx_pls].PStat & ~PaarStatus.Constr;
									}
								}
								while (i2 != -1);
							}
						}
					}

					#region ReferenceKeys die von Tabellenoperationen betroffen sind
					// Old keys that are dropped or modified force the first matching referencing
					// constraint in every table to be dropped and re-created.
					foreach (KeyDef kd in TPaar.A.Keys)
					{
						if (kd.Tag == StatusTag.Drop || kd.Tag == StatusTag.Modify)
						{
							idx_pls = -1;
							int c;
							string k_str = TPaar.N.Name;
							foreach (Tabellen_Paar TPaar1 in tab_pairs)
							{
								idx_pls++;

								c = FindeBedingungSchlüssel_Str(TPaar1.CP, k_str, kd.Columns_Str, true, -1);
								if (c > -1)
								{
									TPaar1.CP[c].A.Tag = StatusTag.Drop;
									TPaar1.CP[c].N.Tag = StatusTag.Add;
									TPaar1.CP[c].Tag = StatusTag.Not_Equal;

									tab_pairs[idx_pls].PStat = tab_pairs[idx_pls].PStat & ~PaarStatus.Constr;
								}
							}

							// An otherwise equal constraint of this table is also dropped and
							// re-added when its old foreign key has no checked key and it uses the
							// key's first column.
							foreach (Bedingung_Paar cp in TPaar.CP)
							{
								if (cp.Tag == StatusTag.Equal)
								{
									bool b = false;
									foreach (KeyDef kd1 in cp.A.ref_f_key)
									{
										if (kd1.Tag == StatusTag.Checked)
										{
											b = true;
											break;
										}
									}
									if (!b)
									{
										foreach (string s1 in cp.A.ForKeyColumns)
										{
											if (s1 == kd.Columns[0])
											{
												cp.A.Tag = StatusTag.Drop;
												cp.N.Tag = StatusTag.Add;
											}
										}
									}
								}
							}
						}
					}
				}
					#endregion
			}

			#region Erstellung des Updatescriptes 

			// From here on the script is assembled in execution order, while slx_plus and
			// slx_minus collect the affected table names.
			slx_plus.Clear();
			slx_minus.Clear();
			script.Clear();

			// aktuelle Schemaversion des Zauberers
			sb.Append("-- Updatescript: ");
			sb.Append(dbConnectionAlt.Database);
			sb.Append(" (V");
			sb.Append(version_alt == null ? null : VersionHelper.Format(version_alt, false, '.'));
			sb.Append(")  ->  ");
			if (!bAutopilot)
				sb.Append(dbConnectionNeu.Database);
			sb.Append(" (V");
			sb.Append(VersionHelper.Format(Version, false, '.'));
			sb.Append(')');
			script.Add(sb.ToString());
			script.Add("/*!40101 SET NAMES latin1 */;");

			sb.Length = 0;

			// Foreign keys and keys are removed before tables and fields change and rebuilt
			// afterwards, so the column changes in between do not collide with them.
			Erweitere_Skript((int)DLLPosition.BeforeStructural_CheckOut); // DLLPos.BeforeStructural_CheckOut

			// Fremdschlüssel löschen
			script.Add("\r\n-- delete (modified) foreign keys");
			delFKeyTabs = new Dictionary<string, TableDef>();
			createFKeyTabs = new Dictionary<string, TableDef>();

			// Dropped old tables lose all their constraints. For kept tables, constraintNames
			// starts with every current name and loses the names dropped here; FügeHinzu_Skript
			// receives that list later.
			foreach (TableDef tda in dbDefA.tblDef)  //löscht alle Fremdschlüssel wenn diese Tabelle entfernt werden soll
			{
				delFKeyTabs.Add(tda.Name, tda);

				line_count++;
				if ((int)tda.Tag == (int)StatusTag.Drop)
				{
					foreach (ConstraintDef cd in tda.Constraints)
						cd.Tag = StatusTag.Drop;
				}
				else
				{
					foreach (ConstraintDef cd in tda.Constraints)
						tda.constraintNames.Add(cd.Name);
				}

				sb.Length = 0;
				foreach (ConstraintDef cd in tda.Constraints)
				{
					if (cd.Tag == StatusTag.Drop)
					{
						sb.Append(cd.Lösch_Skript());
						tda.constraintNames.Remove(cd.Name);
					}
					else if (cd.Tag == StatusTag.Modify)
						sb.Append(cd.Lösch_Skript());
				}

				// The fragments are concatenated, the last two characters are cut off, and the new
				// last character becomes ';' to close the ALTER TABLE statement. Each ALTER block
				// below uses the same trimming.
				if (sb.Length > 0)
				{
					script.Add("ALTER TABLE `" + tda.Name + "`");

					sb.Length -= 2;
					sb[sb.Length - 1] = ';';
					script.Add(sb.ToString());
					if (!slx_plus.ContainsKey(tda.Name)) slx_plus.Add(tda.Name, "");
				}
			}
			Erweitere_Skript((int)DLLPosition.BeforeStructural_Begin); // DLLPos.BeforeStructural_Begin

			// autoinc-flags löschen
			script.Add("\r\n-- delete (modified) AUTO_INC's");
			// Auto-increment is removed from fields about to be dropped before keys are dropped,
			// because MySQL requires an AUTO_INCREMENT column to be part of a key.
			foreach (TableDef tda in dbDefA.tblDef)
			{
				if ((int)tda.Tag != (int)StatusTag.Drop)
				{
					sb.Length = 0;
					foreach (FieldDef fd in tda.Fields)
					{
						if (fd.Tag == StatusTag.Drop && fd.Auto_Inc)
						{
							fd.Auto_Inc = false;
							sb.Append(fd.Modifiziere_Skript());
						}
					}

					if (sb.Length > 0)
					{
						script.Add("ALTER TABLE `" + tda.Name + "`");

						sb.Length -= 2;
						sb[sb.Length - 1] = ';';
						script.Add(sb.ToString());
						if (!slx_plus.ContainsKey(tda.Name)) slx_plus.Add(tda.Name, "");
					}
				}
			}

			// Schlüssel löschen
			script.Add("\r\n-- delete (modified) keys");
			foreach (TableDef tda in dbDefA.tblDef)
			{
				sb.Length = 0;
				foreach (KeyDef kd in tda.Keys)
				{
					// Modified primary keys are not dropped here; they are handled in the table's
					// own ALTER during the create/rename step.
					if (kd.Tag == StatusTag.Drop || ((kd.Tag == StatusTag.Modify) && (kd.KeyType != KeyType.Primary)))
						sb.Append(kd.Lösche_Script());
				}

				if (sb.Length > 0)
				{
					script.Add("ALTER TABLE `" + tda.Name + "`");

					sb.Length -= 2;
					sb[sb.Length - 1] = ';';
					script.Add(sb.ToString());
					if (!slx_plus.ContainsKey(tda.Name)) slx_plus.Add(tda.Name, "");
				}
			}

			Erweitere_Skript((int)DLLPosition.BeforeStructural_End); // DLLPos.BeforeStructural_End

			// Tabellen/Felder umbenennen
			script.Add("\r\n-- create/rename tables/fields");
			// NO_AUTO_VALUE_ON_ZERO keeps zeros stored in auto-increment columns during the table
			// changes; the old mode is restored after the loop.
			script.Add("\r\n/*!40101 SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='NO_AUTO_VALUE_ON_ZERO' */;\r\n");

			foreach (TableDef tdn in dbDefN.tblDef)
			{
				createFKeyTabs.Add(tdn.Name, tdn);

				switch (tdn.Tag)
				{
					// A new table is created whole, so the key and field steps below are skipped
					// with continue.
					case StatusTag.Add:
						script.Add(tdn.Erstelle_Skript());
						if (!slx_plus.ContainsKey(tdn.Name)) slx_plus.Add(tdn.Name, "");
						continue;

					case StatusTag.Rename:
						if (!slx_minus.ContainsKey(tdn.Old_Name)) slx_minus.Add(tdn.Old_Name, "");
						if (!slx_plus.ContainsKey(tdn.Name)) slx_plus.Add(tdn.Name, "");

						script.Add(tdn.Umbenennen_Skript());
						break;

					case StatusTag.Ren_Mdfy:
						if (!slx_minus.ContainsKey(tdn.Old_Name)) slx_minus.Add(tdn.Old_Name, "");
						if (!slx_plus.ContainsKey(tdn.Name)) slx_plus.Add(tdn.Name, "");

						script.Add(tdn.Umbenennen_Skript());
						break;
				}

				// primaryKeys löschen ...
				sb.Length = 0;
				// Primary keys tagged Drop on the new side are dropped inside the table's own
				// ALTER.
				foreach (KeyDef kd in tdn.Keys)
				{
					if (kd.Tag == StatusTag.Drop && kd.KeyType == KeyType.Primary)
						sb.Append(kd.Lösche_Script());
				}

				//  wenn wenigstens eine Spalte in der Tabelle existiert
				if (tdn.Fields.Length != 0)
				{
					// ...keys in anderer reihenfolge neu erstellen
					foreach (KeyDef kd in tdn.Keys)
					{
						// An added or modified primary key is emitted after its own fields. Those
						// fields are set to Checked so the field loop below does not emit them
						// again.
						if (kd.KeyType == KeyType.Primary && (kd.Tag == StatusTag.Add || kd.Tag == StatusTag.Modify))
						{
							foreach (FieldDef fd in kd.ref_fields)
							{
								switch (fd.Tag)
								{
									case StatusTag.Add:
										sb.Append(fd.FügeHinzu_Skript());
										break;

									case StatusTag.Modify:
										sb.Append(fd.Modifiziere_Skript());
										break;

									case StatusTag.Rename:
										sb.Append(fd.Umbennen_Skript());
										break;
								}

								fd.Tag = StatusTag.Checked;
							}
							if (kd.Tag == StatusTag.Modify)
								sb.Append(kd.Modifiziere_Skript());
							else
								sb.Append(kd.FügeHinzu_Skript());

							kd.Tag = StatusTag.Checked;
						}
					}

					// ...felder umbennen/hinzufügen/modifizieren

					foreach (FieldDef fd in tdn.Fields)
					{
						switch (fd.Tag)
						{
							case StatusTag.Add:
								sb.Append(fd.FügeHinzu_Skript());
								break;
							case StatusTag.Modify:
								sb.Append(fd.Modifiziere_Skript());
								break;

							case StatusTag.Rename:
								sb.Append(fd.Umbennen_Skript());
								break;
						}
					}

					// wenn noetig
					if (sb.Length > 0 || tdn.Tag == StatusTag.Ren_Mdfy || tdn.Tag == StatusTag.Modify)
					{
						// The table gets an ALTER when fragments exist or its engine, charset or
						// collation changed. In the latter case Gen_Skript is appended instead of
						// trimming the fragment list.
						script.Add("ALTER TABLE `" + tdn.Name + "`");

						if (tdn.Tag == StatusTag.Ren_Mdfy || tdn.Tag == StatusTag.Modify)
							sb.Append(tdn.Gen_Skript());
						else
						{
							if (sb.Length > 0)
								sb.Length -= 2;

							sb[sb.Length - 1] = ';';
						}

						script.Add(sb.ToString());
						if (!slx_plus.ContainsKey(tdn.Name)) slx_plus.Add(tdn.Name, "");
					}
				}
			}
			script.Add("\r\n/*!40101 SET SQL_MODE=@OLD_SQL_MODE */;\r\n");

			// Felder löschen/Tabelle löschen

			Erweitere_Skript((int)DLLPosition.Structural_Finish); // DLLPos.Structural_Finish

			script.Add("\r\n-- delete tables/fields");
			// Drops come after all creates and renames. For a paired old table, Old_Name holds the
			// new name, which is the one to alter once the rename has run.
			foreach (TableDef tda in dbDefA.tblDef)
			{
				if (tda.Tag == StatusTag.Drop)
				{
					script.Add(tda.Drop_Skript());
					if (!slx_minus.ContainsKey(tda.Name)) slx_minus.Add(tda.Name, "");
				}
				else
				{
					// ... felder löschen 
					sb.Length = 0;
					foreach (FieldDef fd in tda.Fields)
					{
						if (fd.Tag == StatusTag.Drop)
						{
							sb.Append(fd.Lösche_Skript());
						}
					}

					if (sb.Length > 0)
					{
						string s = (tda.Old_Name == "" || tda.Old_Name == tda.Name) ? tda.Name : tda.Old_Name;
						script.Add("ALTER TABLE `" + s + "`");

						sb.Length -= 2;
						sb[sb.Length - 1] = ';';
						script.Add(sb.ToString());
						if (!slx_plus.ContainsKey(tda.Name)) slx_plus.Add(tda.Name, "");
					}
				}
			}


			Erweitere_Skript((int)DLLPosition.BeforeKeyCreation); // DLLPos.BeforeKeyCreation

			// Schlüssel erstellen
			script.Add("\r\n-- create keys");
			// Keys added or modified on the new side are created once the fields they use exist.
			foreach (TableDef tdn in dbDefN.tblDef)
			{
				sb.Length = 0;
				foreach (KeyDef kd in tdn.Keys)
				{
					if (kd.Tag == StatusTag.Add || kd.Tag == StatusTag.Modify)
						sb.Append(kd.FügeHinzu_Skript());
				}

				if (sb.Length > 0)
				{
					script.Add("ALTER TABLE `" + tdn.Name + "`");
					sb.Length -= 2;
					sb[sb.Length - 1] = ';';
					script.Add(sb.ToString());
					if (!slx_plus.ContainsKey(tdn.Name)) slx_plus.Add(tdn.Name, "");
				}
			}

			// Fremdschlüssel erstellen
			Erweitere_Skript((int)DLLPosition.BeforeKeys_n_FKeyCreation); // DLLPos.BeforeKeys_n_FKeyCreation

			script.Add("\r\n-- create foreign keys");
			foreach (TableDef tdn in dbDefN.tblDef)
			{
				sb.Length = 0;
				foreach (ConstraintDef cd in tdn.Constraints)
				{
					// For a table also present in the old schema, FügeHinzu_Skript gets that
					// table's remaining constraint names by ref; other tables get an empty list.
					if (cd.Tag == StatusTag.Add || cd.Tag == StatusTag.Modify)
					{
						// DateiQuotellTabelle -> andere Tabelle -> RefTabelle
						if (delFKeyTabs.ContainsKey(tdn.Name))
							sb.Append(cd.FügeHinzu_Skript(ref delFKeyTabs[tdn.Name].constraintNames));
						else
						{
							List<string> cList = new List<string>();
							// wird eigentlich nicht benötigt ist nur eine formsache
							sb.Append(cd.FügeHinzu_Skript(ref cList));
						}
					}
				}

				if (sb.Length > 0)
				{
					script.Add("ALTER TABLE `" + tdn.Name + "`");

					sb.Length -= 2;
					sb[sb.Length - 1] = ';';
					script.Add(sb.ToString());
					if (!slx_plus.ContainsKey(tdn.Name)) slx_plus.Add(tdn.Name, "");
				}
			}

			Erweitere_Skript((int)DLLPosition.After_FinishUpdate); // DLLPos.After_FinishUpdate

			// A table dropped or renamed away leaves slx_plus, so Update_AlteDbStrukt does not try
			// to read it.
			foreach (string tmp in slx_minus.Keys)
			{
				if (slx_plus.ContainsKey(tmp)) slx_plus.Remove(tmp);
			}

			slx_plus.TrimExcess();
			slx_minus.TrimExcess();


			// Script
			DateTime dt = dbConnectionNeu != null && dbConnectionNeu.State == ConnectionState.Open ? dbConnectionNeu.GetDateTime(false) : DateTime.Now;


			script.Add("\r\n");

			// ältere Logins löschen
			script.Add("SET @DT:=(SELECT DATE(dateLogin) FROM dbverbindungen ORDER BY 1 DESC LIMIT 1000,1);");
			// @DT becomes the date of the 1001st newest login, and older logins are deleted. With
			// 1000 or fewer rows, @DT is NULL and the fixed fallback date applies.
			script.Add("DELETE FROM dbverbindungen WHERE dateLogin<IFNULL(@DT,'2000-01-01');");

			// The maintenance row is added only when the new schema has a dbwartung table, matched
			// ignoring case. Its timestamp comes from the target server when that connection is
			// open, otherwise from the local clock.
			foreach (TableDef tdn in dbDefN.tblDef)
			{
				if (String.Compare(tdn.Name, "dbwartung", true) == 0)
				{
					script.Add(String.Format("INSERT INTO dbwartung (WartungID,Zeitpunkt,eTyp,aVersion,aBemerkung) VALUES (NULL,{0},1,'{1}','DB-Update');", DbTools.ValueToDBValue(dt), VersionHelper.Format(Version, false, '.')));
					break;
				}
			}

			script.Add("UPDATE mandant SET aZephirVersion=" + DbTools.ValueToDBValue(VersionHelper.Format(Version, false, '.')) + ";");

			#endregion

			// Schreibschutz alter Dateien aufheben
			try
			{
				// Clears the attributes of existing script files so they can be overwritten; a
				// failure is only reported.
				for (i = 0; i < max_scripts; i++)
				{
					string file = UpdatePfad + "_" + i.ToString() + ".sql";
					if (File.Exists(file))
						File.SetAttributes(file, FileAttributes.Normal);
				}
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht(e.Message, "tabula_rasa #2");
			}

			max_lines = 0;

			// tmp-script-dateien erstellen
			StreamWriter[] sw = new StreamWriter[max_scripts];
			
			for (i = 0; i < max_scripts; i++)
			{
				string file = UpdatePfad + "_" + i.ToString() + ".sql";
				sw[i] = new StreamWriter(file, false, Encoding, 1024);
			}

			// Each marker line is written at the end of the current file, which then switches to
			// the next. For other lines, every embedded '\n' plus one per written line counts
			// toward max_lines.
			int pos = 0;
			StreamWriter sw2 = sw[0];
			foreach (string p in script)
			{
				if (p.StartsWith("\r\n$DLL_"))
				{
					sw2.WriteLine(p);
					max_lines++;
					pos++;
					sw2 = sw[pos];
				}
				else
				{
					foreach (char c in p.ToCharArray())
					{
						if (c == '\n')
							max_lines++;
					}

					sw2.WriteLine(p);
					max_lines++;
				}
			}

			try
			{
				for (i = 0; i < max_scripts; i++)
				{
					sw[i].Close();
				}
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht(e.Message, "tabula_rasa #3");
			}

			return false;
		}
		
		/// <summary>
		/// Runs the script files written by TabulaRasa through Generator2 on the old database,
		/// adding the forms text as one extra file if present. Report files are imported after a
		/// non-negative result. For MySQL servers passing the version check, each old view is then
		/// queried once.
		/// </summary>
		public void TueUpdateDatenbank(IProgressDialog ProgressLevel)
		{
			// Updatedatei
			int _max_scripts = max_scripts;
			if (!String.IsNullOrEmpty(formulare))
			{
				StreamWriter sw = new StreamWriter(UpdatePfad + "_" + _max_scripts.ToString() + ".sql", false, Encoding, 1024);
				sw.Write(formulare);
				sw.Close();
				_max_scripts++;
			}

			string[] da = new string[_max_scripts];
			for (int i = 0; i < _max_scripts; i++)
			{
				da[i] = UpdatePfad + "_" + i.ToString() + ".sql";
			}


			// fahre Generator mit Scriptdateien an
			using (IProgressIncrement progress = ProgressLevel.UseIncrement(max_lines, "Zeilen",  "werden verarbeitet"))
			{
				Generator2 gen = new Generator2(dbConnectionAlt);
				gen.max_zeilen = max_lines;

				// Only events with null arguments advance the progress bar, which is sized by
				// max_lines.
				gen.Progress += delegate(object sender, EventArgs e)
				{
					if (e == null)
						progress.BeginIncrement();
				};
				gen.Parsing += new WindowsControlLibrary.Mandanten.ParserEventHandler(ParserEvent_Handler);

				// Support gets the old connection before the run; ParserEvent_Handler passes each
				// parser value to Support.TueAktion.
				support.Datenbankverbindung = dbConnectionAlt;

				// No mapping list and no extra names are passed, only the file list in da.
				if (gen.Start_Update(new SortedList<string, string>(0, new StringIComparer<string>()), new string[0], da) >= 0)
					if (xbrFiles.Length != 0)
					{
						XMLExport xe = new XMLExport();

						for (int i = 0; i < xbrFiles.Length; i++)
							xe.ImportBericht(dbConnectionAlt, xbrFiles[i]);
					}
			}

			// ViewDefiner prüfen
			if (dbConnectionAlt.DbType == DB_TYPE.MySql && dbConnectionAlt.ServerVers >= 5000000 &&
				dbDefA.viewDef != null)
			{
				// WHERE false returns no rows, but the server still has to resolve each view.
				foreach(ViewDef vd in dbDefA.viewDef)
				{
					string SQL = "SELECT COUNT(*) FROM `" + vd.Name + "` WHERE false";

					dbConnectionAlt.getSingleColumn(SQL);
				}
			}
		}

		/// <summary>
		/// Brings the old definition up to its post-update state. Tables in slx_minus are removed
		/// from it, tables in slx_plus are re-read from the database, the rest are kept, and any
		/// table of the new definition still missing is read as well. Returns the old table count
		/// minus the new one, which is positive when the refreshed definition holds tables the new
		/// one lacks.
		/// </summary>
		public int Update_AlteDbStrukt()
		{
			DbConnection db = dbConnectionAlt;
			if (db.State != ConnectionState.Open)
				db.Reconnect();

			TableDef[] TDefs = dbDefA.tblDef;
			List<TableDef> lTDefs = new List<TableDef>(TDefs.Length + 32);

			for (int i = 0; i < TDefs.Length; i++)
			{
				if (slx_minus.ContainsKey(TDefs[i].Name))
				{
					slx_minus.Remove(TDefs[i].Name);
					if (slx_optimized.ContainsKey(TDefs[i].Name))
						slx_optimized.Remove(TDefs[i].Name);
				}
				else
				{
					if (slx_plus.ContainsKey(TDefs[i].Name))
					{
						lTDefs.Add(new TableDef(db, TDefs[i].Name));
						if (!slx_optimized.ContainsKey(TDefs[i].Name))
							slx_optimized.Add(TDefs[i].Name, null);
					}
					else
						lTDefs.Add(TDefs[i]);
					
					// Removing each processed name leaves only tables absent from the old
					// definition, which are then read.
					slx_plus.Remove(TDefs[i].Name);
				}
			}
			
			foreach (string s in slx_plus.Keys)
			{
				lTDefs.Add(new TableDef(db, s));
				if (!slx_optimized.ContainsKey(s))
					slx_optimized.Add(s, null);
			}

			// slx_plus is reused as the set of new table names, to find any that the refreshed
			// list still lacks.
			slx_plus.Clear();
			foreach (TableDef tdn in dbDefN.tblDef)
				slx_plus.Add(tdn.Name, null);

			foreach (TableDef ad in lTDefs)
			{
				if (slx_plus.ContainsKey(ad.Name))
					slx_plus.Remove(ad.Name);
			}

			foreach (string s in slx_plus.Keys)
			{
				lTDefs.Add(new TableDef(db, s));
				if (!slx_optimized.ContainsKey(s))
					slx_optimized.Add(s, null);
			}

			TDefs = new TableDef[lTDefs.Count];
			lTDefs.CopyTo(TDefs);
			dbDefA.tblDef = TDefs;

			return TDefs.Length - dbDefN.tblDef.Length;
		}

		/// <summary>
		/// For MySQL, fills empty charsets of new tables and of their character and text fields
		/// with latin1 and the matching latin1_german2_ci collation. A field's Charset is then
		/// blanked when its charset and collation both equal the table's, so such a field carries
		/// only its collation.
		/// </summary>
		private void UpdateCollation()
		{
			if (dbConnectionAlt != null && dbConnectionAlt.DbType == DB_TYPE.MySql)
			{
				foreach (TableDef tdn in dbDefN.tblDef)
				{
					if (tdn.Charset == "")
						tdn.Charset = "latin1";
					
					if (tdn.Collation == "" && tdn.Charset == "latin1")
						tdn.Collation = "latin1_german2_ci";

					foreach (FieldDef fdn in tdn.Fields)
					{
						string type = fdn.Type.ToUpper();

						// CHAR and VARCHAR are matched by prefix, and every type containing TEXT,
						// such as TINYTEXT or MEDIUMTEXT, is included too.
						if (type.StartsWith("CHAR") ||
							type.StartsWith("VARCHAR") ||
							type.IndexOf("TEXT") != -1)
						{
							if (fdn.Charset == "")
								fdn.Charset = "latin1";
							
							if (fdn.Collation == "" && fdn.Charset == "latin1")
								fdn.Collation = "latin1_german2_ci";

							if (tdn.Charset == fdn.Charset && tdn.Collation == fdn.Collation)
								fdn.Charset = "";
						}
					}
						
				}
			}
		}

		/// <summary>
		/// Vergleiche die Bedingungen.
		/// </summary>
		/// <param name="TabellenName">Tabellenname</param>
		/// <param name="BedingungenN">Bedingungen (N)eue Struktur</param>
		/// <param name="BedingungenA">Bedingungen (A)lte Struktur</param>
		/// <param name="PS">Status des Paars</param>
		/// <returns>Array von Bedingungspaaren</returns>
		private Bedingung_Paar[] VergleicheBedingungen(string TabellenName, ConstraintDef[] BedingungenN, ConstraintDef[] BedingungenA, ref PaarStatus PS)
		{

			// Equal counts start the status at Constr; it drops to None if any new constraint
			// stays unmatched.
			PS = (BedingungenN.Length == BedingungenA.Length) ? PaarStatus.Constr : PaarStatus.None;

			int i2 = BedingungenN.Length;
			if (i2 < BedingungenA.Length)
				i2 = BedingungenA.Length;

			Bedingung_Paar[] Paare = new Bedingung_Paar[i2];

			i2 = 0;

			#region
			// Each new constraint claims the first unclaimed old one with the same referenced
			// table, equal foreign and referenced keys and the same ON DELETE and ON UPDATE rules.
			// Unmatched new constraints become Add, and unclaimed old ones become Drop.
			foreach (ConstraintDef cdn in BedingungenN)
			{
				foreach (ConstraintDef cda in BedingungenA)
				{
					if (cda.Tag != StatusTag.Checked)
						if ((cdn.RefTable == cda.RefTable) && VergleicheSchlüsselEx(cdn.foreignKey, cda.foreignKey) &&
															  VergleicheSchlüsselEx(cdn.referenceKey, cda.referenceKey) &&
															  (cdn.Delete == cda.Delete) && (cdn.Update == cda.Update))
						{
							cdn.Tag = StatusTag.Checked;
							cda.Tag = StatusTag.Checked;

							Paare[i2].N = cdn;
							Paare[i2].A = cda;
							Paare[i2].Tag = StatusTag.Equal;

							i2++;
							break;
						}
				}

				if (cdn.Tag != StatusTag.Checked)
					cdn.Tag = StatusTag.Add;
			}
			#endregion

			foreach (ConstraintDef cda in BedingungenA)
			{
				if (cda.Tag != StatusTag.Checked)
					cda.Tag = StatusTag.Drop;
			}

			if ((PS == PaarStatus.Constr) && (i2 != BedingungenN.Length))
				PS = PaarStatus.None;

			// The array is sized for the larger side and trimmed to the matched count; the other
			// comparison methods follow the same rule.
			if (Paare.Length == i2)
				return Paare;

			Bedingung_Paar[] Paare1 = new Bedingung_Paar[i2];
			Array.Copy(Paare, Paare1, i2);

			return Paare1;
		}

		/// <summary>
		/// Vergleiche die Felder.
		/// </summary>
		/// <param name="TabelleA">Tabelle (A)lt</param>
		/// <param name="FeldN">Felder (N)eue Feldstruktur</param>
		/// <param name="PS">Status des Feldpaars</param>
		/// <returns>Array von Feldpaaren</returns>
		private Feld_Paar[] VergleicheFelder(TableDef TabelleA, SortedList<string, FieldDef> FeldN, ref PaarStatus PS)
		{
			// Pairs each new field with an old one, preferring a mapped rename, then a case-only
			// rename, then the same name. Unpaired new fields become Add and unpaired old ones
			// Drop. Pairs where both fields are marked by Toolz.IstCstm count as equal, and PS
			// stays Fields only if nothing differs.
			SortedList<string, FieldDef> FeldA = TabelleA.sl_fielddef;

			PS = PaarStatus.Fields;

			int i2 = FeldN.Count;
			if (i2 < FeldA.Count)
				i2 = FeldA.Count;

			Feld_Paar[] Paare = new Feld_Paar[i2];

			i2 = 0;

			bool rename;
			string fa, an;
			int idx;

			#region
			foreach (FieldDef fdn in FeldN.Values)
			{
				fa = fdn.Name;

				// A mapping entry counts as a rename only if its old name differs from the new one
				// beyond case and still exists in the old table; otherwise the lookup falls back
				// to the plain name.
				idx = StrIVergleicher(TabelleA.Field_Mapping, fa);
				if (idx == -1)
				{
					an = "";
					rename = false;
					// Without a mapping, an exact name match stops the search, while a name equal
					// only when ignoring case, such as "Name" and "name", is taken as a rename.
					foreach (FieldDef fda in TabelleA.Fields)
					{
						if (fa == fda.Name) break;
						else if (String.Compare(fa, fda.Name, true) == 0)
						{
							an = fda.Name;
							rename = true;
							break;
						}
					}
				}
				else
				{
					an = TabelleA.Field_Mapping.Keys[idx];
					if ((String.Compare(fa, an, true) == 0) || !TabelleA.sl_fielddef.ContainsKey(an))
					{
						rename = false;
						an = "";
					}
					else
						rename = true;
				}

				idx = FeldA.IndexOfKey(an);

				if (idx == -1)
					idx = FeldA.IndexOfKey(fa);

				if (idx > -1)
				{
					FieldDef fda = FeldA.Values[idx];
					fda.Tag = StatusTag.Checked;
					
					Paare[i2].N = fdn;
					Paare[i2].A = fda;


					if (!rename && (VergleicheFelderEx(fdn, fda) || (Toolz.IstCstm(fdn.Name) && Toolz.IstCstm(fda.Name))))
					{
						fdn.Tag = StatusTag.Checked;
						Paare[i2].Tag = StatusTag.Equal;
					}
					else
					{
						if (rename)
						{
							fdn.Tag = StatusTag.Rename;
							fdn.Old_Name = fda.Name;
						}
						else
							fdn.Tag = StatusTag.Modify;

						Paare[i2].Tag = StatusTag.Not_Equal;

						fdn.stat = 'm';

						PS = PaarStatus.None;
					}

					i2++;
				}
				else
				{
					fdn.Tag = Toolz.IstCstm(fdn.Name) ? StatusTag.Cstm : StatusTag.Add;
					
					PS = PaarStatus.None;
				}
			}
			#endregion

			#region
			foreach (FieldDef fda in FeldA.Values)
			{
				// Old fields not paired above still have Tag None.
				if (fda.Tag == (int)StatusTag.None)
				{
					fda.Tag = Toolz.IstCstm(fda.Name) ? StatusTag.Cstm : StatusTag.Drop;

					PS = PaarStatus.None;
				}
			}
			#endregion

			if (Paare.Length == i2)
				return Paare;

			Feld_Paar[] Paare1 = new Feld_Paar[i2];
			Array.Copy(Paare, Paare1, i2);

			return Paare1;
		}

		/// <summary>
		/// Linear, case-insensitive search over the values, not the keys; returns the first
		/// matching index or -1. Callers use the index to read the key, such as the old name mapped
		/// to a new name.
		/// </summary>
		private static int StrIVergleicher(SortedList<string, string> L, string S)
		{
			object o;

			for (int i = 0; i < L.Count; i++)
			{
				o = L.Values[i];
				if (o != null && (String.Compare(o.ToString(), S, true) == 0))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Prüfe, ob die Felder gleich sind.
		/// </summary>
		/// <param name="FDN">Feld (N)eue Struktur</param>
		/// <param name="FDA">Feld (A)lte Struktur</param>
		/// <returns>true, wenn die Felder gleich sind</returns>
		private bool VergleicheFelderEx(FieldDef FDN, FieldDef FDA)
		{
			// Fields are equal when their types match, their defaults match, and their flags,
			// charset and collation agree, the last two ignoring case.
			bool b;
			string d_a = FDA.Default == null ? "" : FDA.Default.Trim().ToUpper().Replace("CURRENT_TIMESTAMP()", "CURRENT_TIMESTAMP");
			string d_n = FDN.Default == null ? "" : FDN.Default.Trim().ToUpper().Replace("CURRENT_TIMESTAMP()", "CURRENT_TIMESTAMP");

			// CHAR(n) and VARCHAR(n) with the same single-digit n count as the same type:
			// "varchar(5)" and "char(5)" both split into four parts with "5" at index 2.
			bool qtn = FDN.Type == FDA.Type;
			if(!qtn)
			{
				string[] a_tn = regexSTX.Split(FDN.Type.ToLower());
				if (a_tn.Length == 4)
				{
					string[] a_ta = regexSTX.Split(FDA.Type.ToLower());
					qtn = a_ta.Length == 4 && a_tn[2] == a_ta[2];
				}
			}

			// When the old default is the on-update timestamp form, only the normalized texts are
			// compared. Otherwise plain equality, equality after trimming single quotes, or "NULL"
			// against "" in either order is enough, so 'abc' and abc match.
			if (string.CompareOrdinal("CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP", d_a) == 0)
				b = string.CompareOrdinal(d_a, d_n) == 0;
			else
				b = (FDN.Default == FDA.Default) ||
				(FDN.Default != null && FDA.Default != null && FDN.Default.Trim(new Char[] { '\'' }) == FDA.Default.Trim(new Char[] { '\'' })) ||
				((FDN.Default == "NULL") && (FDA.Default == "")) ||
				((FDA.Default == "NULL") && (FDN.Default == ""));

			return qtn &&
				   b &&
				   FDN.Binary == FDA.Binary &&
				   FDN.Zerofill == FDA.Zerofill &&
				   FDN.Auto_Inc == FDA.Auto_Inc &&
				   FDN.Not_Null == FDA.Not_Null &&
				   FDN.Unsigned == FDA.Unsigned &&
				   String.Compare(FDN.Charset, FDA.Charset, true) == 0 &&
				   String.Compare(FDN.Collation, FDA.Collation, true) == 0;
		}

		/// <summary>
		/// Pairs keys by name, ignoring case. A pair is equal when type and column string agree
		/// ignoring case; otherwise both sides become Modify. Unmatched new keys become Add and
		/// untouched old keys Drop or Cstm; PS stays KeyIdx only if nothing differs.
		/// </summary>
		private Schlüssel_Paar[] VergleicheSchlüssel(string TabellenName, KeyDef[] SchlüsselN, KeyDef[] SchlüsselA, ref PaarStatus PS)
		{
			PS = PaarStatus.KeyIdx;

			int i2 = SchlüsselN.Length;
			if (i2 < SchlüsselA.Length)
				i2 = SchlüsselA.Length;

			Schlüssel_Paar[] Paare = new Schlüssel_Paar[i2];

			string sn;

			bool b;

			i2 = 0;

			#region
			foreach (KeyDef kdn in SchlüsselN)
			{
				sn = kdn.Name;

				b = false;
				foreach (KeyDef kda in SchlüsselA)
				{
					if (String.Compare(sn, kda.Name, true) == 0)
					{
						b = true;
						kda.Tag = StatusTag.Checked;

						Paare[i2].N = kdn;
						Paare[i2].A = kda;


						if (VergleicheSchlüsselEx(kdn, kda))
						{
							kdn.Tag = StatusTag.Checked;
							Paare[i2].Tag = StatusTag.Equal;
						}
						else
						{
							kda.Tag = StatusTag.Modify;
							kdn.Tag = StatusTag.Modify;
							Paare[i2].Tag = StatusTag.Not_Equal;

							PS = PaarStatus.None;
						}

						i2++;
						break;
					}
				}
				
				if (!b)
				{
					kdn.Tag = StatusTag.Add;
					PS = PaarStatus.None;
				}
			}
			#endregion

			#region
			foreach (KeyDef kda in SchlüsselA)
			{
				if (kda.Tag == (int)StatusTag.None)
				{
					kda.Tag = Toolz.IstCstm(kda.Name) ? StatusTag.Cstm : StatusTag.Drop;

					PS = PaarStatus.None;
				}
			}
			#endregion

			if (Paare.Length == i2)
				return Paare;

			Schlüssel_Paar[] Paare1 = new Schlüssel_Paar[i2];
			Array.Copy(Paare, Paare1, i2);

			return Paare1;
		}

		private bool VergleicheSchlüsselEx(KeyDef KeyN, KeyDef KeyA)
		{
			return (KeyN.KeyType == KeyA.KeyType) &&
				   String.Compare(KeyN.Columns_Str, KeyA.Columns_Str, true) == 0;
		}

		/// <summary>
		/// Pairs each new table with an old one, using Table_Mapping when the mapped old name
		/// exists and the plain name otherwise. For each pair it compares fields, keys and
		/// constraints and ORs their statuses into PStat. The Table bit is added only for an
		/// unrenamed table with the same engine, charset and collation; a difference in any of
		/// these turns the tag into Modify or Ren_Mdfy. Unpaired new tables, with all their keys
		/// and constraints, become Add; unpaired old ones become Drop or Cstm.
		/// </summary>
		private Tabellen_Paar[] VergleicheTabellen(TableDef[] TabellenN, TableDef[] TabellenA, DatenbankPaar DBdef)
		{
			string na;
			bool b, b1;
			int i = 0, _i;

			int i2 = TabellenN.Length;
			int i3 = TabellenA.Length;
			if (i2 < i3)
				i2 = i3;

			Tabellen_Paar[] Paare = new Tabellen_Paar[i2];
			Tabellen_Paar TP;
			PaarStatus PS = PaarStatus.None;

			foreach (TableDef tdn in TabellenN)
			{
				b1 = false;
				na = tdn.Name;
				DBdef.line_count++;

				_i = StrIVergleicher(Table_Mapping, na);
				if (_i > -1)
				{
					string ua = Table_Mapping.Keys[_i];
					if (dbDefA.sl_tblDef.ContainsKey(ua))
					{
						na = ua;
						b1 = true;
					}
				}

				b = false;
				_i = dbDefA.sl_tblDef.IndexOfKey(na);
				if (_i > -1)
				{
					TableDef tda = dbDefA.sl_tblDef.Values[_i];
					
					SortedList<string, string> sl;
					// The stored field map replaces the old table's own, so VergleicheFelder sees
					// the current renames.
					if (Tab_Field_Map.TryGetValue(tda.Name, out sl))
						tda.Field_Mapping = sl;

					b = true;
					if (b1)
					{
						tdn.Old_Name = tda.Name;
						tda.Old_Name = tdn.Name;
						tdn.Tag      = StatusTag.Rename;
					}
					else
						tdn.Tag = StatusTag.Checked;

					tda.Tag = StatusTag.Checked;

					TP = Paare[i];
					TP.N = tdn;
					TP.A = tda;
					TP.Tag = StatusTag.None;

					TP.FP = VergleicheFelder(tda, tdn.sl_fielddef, ref PS);
					TP.PStat |= PS;

					TP.KP = VergleicheSchlüssel(na, tdn.Keys, tda.Keys, ref PS);
					TP.PStat |= PS;

					TP.CP = VergleicheBedingungen(na, tdn.Constraints, tda.Constraints, ref PS);
					TP.PStat |= PS;

					if ((tdn.engine == tda.engine) &&
						(String.Compare(tdn.Charset, tda.Charset, true) == 0) &&
						(String.Compare(tdn.Collation, tda.Collation, true) == 0))
					{
						if (!b1)
							TP.PStat |= PaarStatus.Table;
					}
					else
						tdn.Tag = tdn.Tag == StatusTag.Rename ? StatusTag.Ren_Mdfy : StatusTag.Modify;

					Paare[i] = TP;
					i++;
				}

				if (!b)
				{
					tdn.Tag = StatusTag.Add;

					foreach (KeyDef kda in tdn.Keys)
						kda.Tag = StatusTag.Add;

					foreach (ConstraintDef cda in tdn.Constraints)
						cda.Tag = StatusTag.Add;
				}
			}


			foreach (TableDef tda in TabellenA)
			{
				if (tda.Tag == (int)StatusTag.None)
				{
					tda.Tag = Toolz.IstCstm(tda.Name) ? StatusTag.Cstm : StatusTag.Drop;
				}
			}

			if (Paare.Length == i)
				return Paare;

			Tabellen_Paar[] Paare1 = new Tabellen_Paar[i];
			Array.Copy(Paare, Paare1, i);

			return Paare1;
		}

		/// <summary>
		/// Pairs views by exact name. A pair counts as Checked only when algorithm, check option,
		/// security type and definition text all match; otherwise the new view becomes Modify.
		/// Unpaired new views become Add, unpaired old ones Drop or Cstm.
		/// </summary>
		private View_Paar[] VergleicheViews(ViewDef[] ViewsN, ViewDef[] ViewsA, DatenbankPaar DBdef)
		{
			string na;
			bool b;
			int i = 0, _i;

			int i2 = ViewsN.Length;
			int i3 = ViewsA.Length;
			if (i2 < i3)
				i2 = i3;

			View_Paar[] Paare = new View_Paar[i2];
			View_Paar VP;

			foreach (ViewDef vdn in ViewsN)
			{
				na = vdn.Name;
				DBdef.line_count++;

				b = false;
				_i = dbDefA.sl_viewDef.IndexOfKey(na);
				if (_i > -1)
				{
					ViewDef vda = dbDefA.sl_viewDef.Values[_i];
					b = true;

					vdn.Tag = StatusTag.Checked;
					vda.Tag = StatusTag.Checked;

					VP = Paare[i];
					VP.N = vdn;
					VP.A = vda;
					VP.Tag = StatusTag.None;

					if ((vdn.algorithm == vda.algorithm) &&
						(vdn.check_option == vda.check_option) &&
						(vdn.security_type == vda.security_type) &&
						(vdn.definition == vda.definition))
					{
						VP.Tag = StatusTag.Checked;
					}
					else
						vdn.Tag = StatusTag.Modify;

					Paare[i] = VP;
					i++;
				}

				if (!b)
				{
					vdn.Tag = StatusTag.Add;
				}
			}

			foreach (ViewDef vda in ViewsA)
			{
				if (vda.Tag == (int)StatusTag.None)
				{
					vda.Tag = Toolz.IstCstm(vda.Name) ? StatusTag.Cstm : StatusTag.Drop;
				}
			}

			if (Paare.Length == i)
				return Paare;

			View_Paar[] Paare1 = new View_Paar[i];
			Array.Copy(Paare, Paare1, i);

			return Paare1;
		}

		/// <summary>
		/// With no report files, an existing XBR cache is deleted only if the user agrees.
		/// Otherwise the list is written under section 'b' at format 1, which
		/// Skripts_n_Mapping_LadeStream accepts.
		/// </summary>
		private void XBR_SpeichereStream()
		{
			string file = Toolz.LadeUpdateDatei(Version, "XBR", true);
			if (xbrFiles.Length == 0)
			{
				if (File.Exists(file) && VerweisManager.SendeNachricht_OBSOLETE(
					"Für diese Version sind keine XBR-Dateien mehr auf den Server gespeichert.\r\n" +
					"Möchten sie die Datei '" + file + "' löschen?", "XBR", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					File.Delete(file);
				}
				return;
			}

			try
			{
				MemoryStream stream = new MemoryStream();

				Toolz.SchreibeMagischenKopf(ref stream);
				stream.WriteByte((byte)'b');
				stream.WriteByte(1);

				Toolz.SchreibeKopfGröße(ref stream);

				byte[] header = stream.ToArray();

				stream = new MemoryStream();

				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, xbrFiles);

				Toolz.Komprimiere(stream, header, file);
				stream.Close();
			}
			catch (Exception e)
			{
				VerweisManager.SendeNachricht(e.Message);
			}
		}
		/// <summary>
		/// Forwards each parser value from Generator2 to Support while the update runs.
		/// </summary>
		private void ParserEvent_Handler(object sender, WindowsControlLibrary.Mandanten.ParserEventArgs e)
		{
			support.TueAktion(e.Wert);
		}

		#endregion
	}
}
