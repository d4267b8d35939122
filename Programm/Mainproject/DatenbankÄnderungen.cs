/*
 * Brings the database schema and the stored list-view column settings into an expected shape. Each
 * column helper asks MySQL with SHOW COLUMNS whether a column exists or has the right type, and
 * issues ALTER TABLE only if not, so repeated runs skip finished steps.
 * SpaltenVirtualIndexKorrektur rebuilds the whole listviewcolumnindices table in one transaction,
 * so each group's virtual indices run 0, 1, 2 without gaps.
 */
using System;
using System.Text;
using DatabaseLibrary;
using Tools;
using System.Data;
using System.Collections.Generic;
using Daten;
using WindowsControlLibrary.Misc;

namespace Mainproject
{
	public class DatenbankÄnderungen
	{
		public DatenbankÄnderungen()
		{
		}

		public static void Tabellenanlegen()
		{
		}	

		private static void Konditionsartikeländerungen()
		{
			DbConnection conn	=	DbConnection.Current;

			// getScalar yields null when SHOW COLUMNS returns no row, meaning the column is
			// missing; an existing column is left untouched.
			if (conn.getScalar("SHOW COLUMNS FROM bestellungartikelpositionen WHERE FIELD = \"bKonditionsartikel\"",
				new Parameter[]{})==null)
			{
				// A failing ALTER is handed to VerweisManager.SendeAusnahme rather than rethrown,
				// so the check on kundenkonditionen below still runs.
				try
				{
					conn.EnableExceptions();
					conn.nonquery("ALTER TABLE bestellungartikelpositionen ADD COLUMN `bKonditionsartikel` TINYINT(4) NOT NULL DEFAULT 0.0000",new Parameter[]{});
				}
				catch(Exception ex)
				{
					VerweisManager.SendeAusnahme(ex);
				}
			}
			if (conn.getScalar("SHOW COLUMNS FROM kundenkonditionen WHERE FIELD = \"ePreislistenTyp\"",
				new Parameter[]{})==null)
			{
				try
				{
					conn.EnableExceptions();
					conn.nonquery("ALTER TABLE kundenkonditionen ADD COLUMN ePreislistenTyp TINYINT NOT NULL DEFAULT 0",new Parameter[]{});
				}
				catch(Exception ex)
				{
					VerweisManager.SendeAusnahme(ex);
				}
			}
		}

		private static void BelegGAEBÄnderungen()
		{
			DbConnection conn = DbConnection.Current;
			if (conn.getScalar("SHOW Columns FROM einkaufbeleg WHERE FIELD = \"aGaebFormat\"",
				new Parameter[] { }) == null)
			{
				try
				{
					conn.EnableExceptions();
					conn.nonquery("ALTER TABLE einkaufbeleg ADD COLUMN `aGaebFormat` ENUM('90','2000','xml') DEFAULT NULL", new Parameter[] { });
				}
				catch (Exception ex)
				{
					VerweisManager.SendeAusnahme(ex);
				}
			}
		}

		private static void EmailSignaturÄnderungen()
		{
			DbConnection conn = DbConnection.Current;
			String sqlText = "SHOW COLUMNS FROM PROFILES WHERE FIELD = 'aEmailSignatur'";
			using (IDataReaderEx rdr = conn.getResultReaderEx(sqlText, new Parameter[] { }))
			{
				while (rdr.Read())
				{
					// Only a column whose reported type differs from mediumtext is altered; CHANGE
					// COLUMN keeps the name and sets MEDIUMTEXT with a NULL default.
					if (rdr.GetString("Type") != "mediumtext")
					{
						conn.nonquery("ALTER TABLE `profiles` CHANGE COLUMN aEmailSignatur aEmailSignatur MEDIUMTEXT DEFAULT NULL", new Parameter[0]{
						});

					}
				}
			}
		}

		public static void SpaltenVirtualIndexKorrektur()
		{
			DbConnection conn = DbConnection.Current;
			try
			{
				// Everything up to Commit, including per-group deletes, shares one transaction, so
				// the rebuild applies completely or not at all.
				conn.BeginTransaction();
				List<KeyValuePair<int, KeyValuePair<int, int>>> liste = new List<KeyValuePair<int, KeyValuePair<int, int>>>();
				// liste holds one entry per ProfileID/ListviewID group with its row count; the
				// walk below relies on rdr1 listing each group's rows contiguously and in this
				// same group order.
				using (IDataReaderEx rdr = conn.getResultReaderEx("SELECT ProfileID,ListviewID, COUNT(ListviewID) AS Spaltenanzahl FROM listviewcolumnindices  GROUP BY ProfileID, ListviewID"))
				{
					while (rdr.Read())
					{
						liste.Add(new KeyValuePair<int, KeyValuePair<int, int>>(rdr.GetInt32("ProfileID"), new KeyValuePair<int, int>(rdr.GetInt32("ListViewID"), rdr.GetInt32("Spaltenanzahl"))));
					}
				}
				ZephirDataTable rdr1 = new ZephirDataTable(conn, "listviewcolumnindices", "SELECT * FROM listviewcolumnindices", new DatabaseLibrary.ColumnDescriptor[] { new ColumnDescriptor("Index", "int") }, new string[] { "ProfileID", "ListViewID", "PhysicalIndex" });
				int proIDOrdinal = rdr1.GetOrdinal("ProfileID");
				int listIDOrdinal = rdr1.GetOrdinal("ListViewID");
				int PhysIndexOrdinal = rdr1.GetOrdinal("PhysicalIndex");
				int virtIndexOrdinal = rdr1.GetOrdinal("VirtualIndex");
				int visibleOrdinal = rdr1.GetOrdinal("bVisible");
				int widthOrdinal = rdr1.GetOrdinal("Width");
				int nameOrdinal = rdr1.GetOrdinal("aName");
				ZephirDataTable tmpListe = rdr1.CreateTemplate(conn);
				// Being sorted, werte yields a group's virtual indices in ascending order; schnitt
				// marks the current group's first row.
				SortedDictionary<int, int> werte = new SortedDictionary<int, int>();
				int schnitt = 0;				
				int PhysIndex = 0;
				foreach (KeyValuePair<int, KeyValuePair<int, int>> pair in liste)
				{
					while (rdr1.GetInt32(listIDOrdinal) == pair.Value.Key && rdr1.GetInt32(proIDOrdinal) == pair.Key)
					{
						bool found = false;
						for (int i = 0; i < pair.Value.Value; i++)
						{
							try
							{
								// A repeated VirtualIndex makes Add throw; the whole group is then
								// deleted and none of its rows reach tmpListe, and schnitt skips
								// past it, e.g. a group of 4 starting at row 10 resumes at row 14.
								werte.Add(rdr1.GetInt32(virtIndexOrdinal), i);
							}
							catch (Exception)
							{
								conn.nonquery("delete from listviewcolumnindices where ListviewID=" + pair.Value.Key.ToString() + " and ProfileID=" + pair.Key.ToString());
								schnitt += pair.Value.Value;
								found = true;
								break;
							}
							rdr1.Next();
						}
						if (found)
						{
							werte.Clear();
							rdr1.MoveTo(schnitt);
							PhysIndex = schnitt;
							break;
						}
						schnitt = rdr1.Cursor;
						int rang = 0;
						// For each virtual index in ascending order the group is rescanned from
						// its first row and the matching row is copied with rang as its new
						// VirtualIndex, so 0, 3, 7 become 0, 1, 2.
						foreach (KeyValuePair<int, int> pair2 in werte)
						{
							rdr1.MoveTo(PhysIndex);
							for (int k = 0; k < pair.Value.Value; k++)
							{
								int tmp = rdr1.GetInt32(virtIndexOrdinal);
								if (pair2.Key == tmp)
								{
									tmpListe.AddRow();
									tmpListe[PhysIndexOrdinal] = rdr1.GetInt32(PhysIndexOrdinal);
									tmpListe[virtIndexOrdinal] = rang;
									tmpListe[visibleOrdinal] = rdr1.GetInt32(visibleOrdinal);
									tmpListe[widthOrdinal] = rdr1.GetInt32(widthOrdinal);
									tmpListe[nameOrdinal] = rdr1.GetString(nameOrdinal);
									tmpListe[listIDOrdinal] = rdr1.GetInt32(listIDOrdinal);
									tmpListe[proIDOrdinal] = rdr1.GetInt32(proIDOrdinal);
								}
								rdr1.Next();
							}
							rang++;
						}
						werte.Clear();
						// Stops after the last row so the cursor is not moved beyond the table.
						if (schnitt >= rdr1.RowCount)
						{
							break;
						}
						rdr1.MoveTo(schnitt);
						PhysIndex = rdr1.Cursor;
					}
				}
				// The table is emptied and refilled only from tmpListe, so dropped groups stay
				// gone.
				conn.DeleteMultipleRows("listviewcolumnindices", "true");
				tmpListe.Update(TransMode.None);
				conn.Commit();
			}
			catch (Exception ex)
			{
				// On any failure all changes are rolled back and the exception text is sent as a
				// message instead of being rethrown.
				conn.Rollback();
				VerweisManager.SendeNachricht(ExceptionHelper.GetExceptionInfo(ex));
			}
		}


	}
}
