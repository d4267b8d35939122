/*
 * Reconciles the temporary target-quantity tables of a stock consistency check (tmp_bestellt,
 * tmp_verfuegt, tmp_retoure) with the storage locations recorded on order-item objects.
 * _Bestellt_Verfügt_abgleichen first moves each amount into the table that owns its column, so
 * tmp_bestellt keeps ordered amounts and tmp_verfuegt allocated amounts. _update_TmpBestellt and
 * _update_TmpRetoure then walk the temp rows, sum the item objects of each order position per
 * LagerplatzID, and either relabel a row with the matching location or split it into one row per
 * location. All methods share the connection taken in the constructor and expect the temp tables
 * to exist on it; setting ArtikelID restricts the object queries to one article.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Tools;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;

using Daten;
using Daten._Verweise.ProgressManager;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
	public partial class Lagerkonsistenz
	{
		#region Vars
		private User user;
		/// <summary>
		/// Captured from DbConnection.Current in the constructor; all SQL in this class, including
		/// the temporary tables, runs on this one connection.
		/// </summary>
		private DbConnection dbConn;
		#region Strings
		/// <summary>
		/// Display labels pairing a short code with a description in parentheses.
		/// </summary>
		public static string LK_X				= "X (Inkonsistenzen)";
		public static string LK_LP				= "LP (Lagerplanung)";
		public static string LK_LP2				= "LP2 (Lagerplanung)";
		public static string LK_LP3				= "LP3 (Lg.plng. o. Beleg)";
		public static string LK_LB				= "LB (Lagerbewegung)";
		public static string LK_LV				= "LV (Lagervariante)";
		public static string LK_LEO				= "LEO (Lagereinzelobjekt)";
		public static string LK_ART				= "ART (Artikel)";

		/// <summary>
		/// Comma-joined integer values of the NORMAL, INTERN and RUECKGABE position types, built
		/// once at type initialisation; verfügtPosTypen below holds the same three types.
		/// </summary>
		private static string bestelltPosTypen	= ((int)BestellungArtikelPosition.PosTypen.NORMAL).ToString()+","+
			((int)BestellungArtikelPosition.PosTypen.INTERN).ToString()+","+
			((int)BestellungArtikelPosition.PosTypen.RUECKGABE).ToString();

		private static string verfügtPosTypen	= ((int)BestellungArtikelPosition.PosTypen.NORMAL).ToString()+","+
			((int)BestellungArtikelPosition.PosTypen.INTERN).ToString()+","+
			((int)BestellungArtikelPosition.PosTypen.RUECKGABE).ToString();

		/// <summary>
		/// The SQL keyword with a trailing space, so it can be concatenated straight in front of
		/// the next SQL word.
		/// </summary>
		private static string tmpTable	= "TEMPORARY ";
		#endregion

		#region Strings(für Dialoge)
		/// <summary>
		/// When true, _Bestellt_Verfügt_abgleichen loads tmp_bestellt and tmp_verfuegt into local
		/// tables before and after its transfer.
		/// </summary>
		private bool debug						= true;
		public bool PROGRESS_DLG_HAS_OWN_THREAD	= true;

		public static  IWarteWin_OBSOLETE wawi = null;
		public IProgressDialog4_OBSOLETE ipd;
		#endregion

		private int artikelID = -1;

		private ZephirDataTable zdtLVDiff;

		public List<LagerInkonsistenzAnzeigeObjekt> LBW
			= new List<LagerInkonsistenzAnzeigeObjekt>();

		public List<BezeichnungObjekt> LEO
			= new List<BezeichnungObjekt>();

		public List<BezeichnungObjekt> LV
			= new List<BezeichnungObjekt>();

		/// <summary>
		/// Names of the check's scratch tables, among them tmp_bestellt, tmp_verfuegt and
		/// tmp_retoure and the staging tables tmp_bestellt2 and tmp_retoure2 used by the methods
		/// below.
		/// </summary>
		private string[] tmpTables	= new string[]{
			"tmp_retoure","tmp_retoure2",
			"tmp_bestellt","tmp_bestellt2",
			"tmp_verfuegt","tmp_verfuegt2",
			"tmp_reserviert","tmp_reserviert2",
			"tmp_lagerplanung","tmp_diff_lagerplanung",
			"tmp_bestellt_wo_beleg",
			"tmp_verfuegt_wo_beleg",
			"tmp_retoureek_wo_beleg",
			"tmp_retourevk_wo_beleg",
			"tmp_reserviert_wo_beleg",
			"tmp_inproduktion",
			"tmp_lagervariante",
			"tmp_zuo_lp","tmp_zuo_lv"
		};

		private bool ArtikelAnalyse;
		public bool IsInventur;
		public string SelektionsName = "";

		private bool tmpBestellt;
		private bool tmpBVwoBeleg;
		private bool tmpInProduktion;
		private bool tmpReserviert;
		private bool tmpVerfügt;

		private const int anzahlTmpEinkauffaktorTabelle = 1;
		public int maxBestellungArtikelPositionenID = 0;
		public int stepBestellungArtikelPositionenID = 0;

		/// <summary>
		/// SQL fragment that begins with * so it multiplies whatever expression precedes it; it
		/// needs the aliases la, ek and ba in the enclosing query. The factor is ek.fpFaktorEkZuVk,
		/// except 1 when la.LieferantenArtikelstammID is set and ba.PPSEinheitID equals
		/// ek.EkEinheitID; a NULL result falls back to 1.
		/// </summary>
		private static string einkaufsfaktorabfrage = "*IFNULL(IF(la.LieferantenArtikelstammID IS NULL,ek.fpFaktorEkZuVk,IF(ba.PPSEinheitID = ek.EkEinheitID,1,ek.fpFaktorEkZuVk)),1)";
		#endregion

		/// <summary>
		/// Binds the instance to the current user and connection at construction time; later
		/// changes to User.Current or DbConnection.Current do not reach an existing instance.
		/// </summary>
		public Lagerkonsistenz()
		{
			user = User.Current;
			dbConn = DbConnection.Current;
		}

		/// <summary>
		/// Write-only: a valid ID switches ArtikelAnalyse on and stores the ID, anything else
		/// resets it to -1 with analysis off. Only when ArtikelAnalyse is true do the object
		/// queries append an article filter.
		/// </summary>
		private int ArtikelID
		{
			set
			{
				if (value.IsValidID())
				{
					ArtikelAnalyse = true;
					artikelID = value;
				}
				else
				{
					ArtikelAnalyse = false;
					artikelID = -1;
				}
			}
		}

		private string sqlNurAbgeschlosseneBelege = "";

		private static string zuIgnorierendeLager = null;

		/// <summary>
		/// The getter returns null on every call.
		/// </summary>
		public static string ZuIgnorierendeLager
		{
			get
			{
				return null;
			}
		}

		#region Bestellt- / Verfügt-Abgleich
		/// <summary>
		/// Separates mixed rows: a tmp_verfuegt row with an ordered amount gets a copy in
		/// tmp_bestellt, a tmp_bestellt row with an allocated amount gets a copy in tmp_verfuegt,
		/// then each table zeroes the other table's column and drops rows with nothing left.
		/// Afterwards tmp_bestellt has fpVerfuegt_Soll 0 throughout and tmp_verfuegt has
		/// fpBestellt_Soll 0 throughout.
		/// </summary>
		private void _Bestellt_Verfügt_abgleichen()
		{
			if (debug)
			{
				// KOPIE BESTELLT UND VERFÜGT
				ZephirDataTable xbestellt = new ZephirDataTable(dbConn,"SELECT * FROM tmp_bestellt");
				ZephirDataTable xverfuegt = new ZephirDataTable(dbConn,"SELECT * FROM tmp_verfuegt");
			}

			// VERFÜGT --> BESTELLT
			string sql = "INSERT INTO tmp_bestellt"
				+" (PIdx,BestellungID,BestellungArtikelPositionenID,VariantenID,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll"
				+",StklstPosID,StklstPosID2, LagerplatzID, RefLagerplanungID)"
				+"\nSELECT NULL,BestellungID,BestellungArtikelPositionenID,VariantenID,fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll"
				+",StklstPosID,StklstPosID2,LagerplatzID,0 AS RefLagerplanungID"
				+"\nFROM tmp_verfuegt WHERE fpBestellt_Soll<>0";

			// Copies carry only the ordered amount, with verfügt and Leih at 0 and
			// RefLagerplanungID 0, so a Leih amount stays with the source row.
			dbConn.nonquery(sql);

			// BESTELLT --> VERFÜGT
			sql = "INSERT INTO tmp_verfuegt"
				+" (PIdx,BestellungID,BestellungArtikelPositionenID,VariantenID,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll"
				+",StklstPosID,StklstPosID2, LagerplatzID, RefLagerplanungID)"
				+"\nSELECT NULL,BestellungID,BestellungArtikelPositionenID,VariantenID,0 AS fpBestellt_Soll,fpVerfuegt_Soll,0 AS fpLeih_Soll"
				+",StklstPosID,StklstPosID2,LagerplatzID,0 AS RefLagerplanungID"
				+"\nFROM tmp_bestellt WHERE fpVerfuegt_Soll<>0";

			// Runs after the first INSERT, so tmp_bestellt already holds the copies from
			// tmp_verfuegt; those have fpVerfuegt_Soll 0 and are excluded by the WHERE, so nothing
			// is copied back.
			dbConn.nonquery(sql);


			if (debug)
			{
				// KOPIE BESTELLT UND VERFÜGT
				ZephirDataTable xbestellt = new ZephirDataTable(dbConn,"SELECT * FROM tmp_bestellt");
				ZephirDataTable xverfuegt = new ZephirDataTable(dbConn,"SELECT * FROM tmp_verfuegt");
			}

			// Zeroing must follow both INSERTs; done earlier, the amounts to be transferred would
			// be lost. Example: a tmp_bestellt row with 5 bestellt and 3 verfügt ends as a 5/0 row
			// in tmp_bestellt plus a 0/3 copy in tmp_verfuegt.
			dbConn.nonquery("UPDATE tmp_bestellt SET fpVerfuegt_Soll=0 WHERE fpVerfuegt_Soll<>0");
			dbConn.nonquery("UPDATE tmp_verfuegt SET fpBestellt_Soll=0 WHERE fpBestellt_Soll<>0");
			// Rows whose three amounts are all zero, such as a pure verfügt row left in
			// tmp_bestellt after zeroing, are removed.
			dbConn.nonquery("DELETE FROM tmp_bestellt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0 AND fpLeih_Soll=0");
			dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0 AND fpLeih_Soll=0");
		}
		#endregion

		#region _update_tmpBestellt / _update_tmpVerfügt
		/// <summary>
		/// Checks each tmp_bestellt row against the item objects of its order position. Axz names
		/// the SQL alias for the per-location sum of positive object quantities; Bxz is the column
		/// of the temp row being compared, and whether it is fpBestellt_Soll or fpLeih_Soll decides
		/// which amount a split row receives. A second pass does the same for bill-of-material
		/// component rows, using the open quantity of the position.
		/// </summary>
		private void _update_TmpBestellt(string Axz, string Bxz)
		{
			// Bestellung / Verfügt
			string sql1	= "SELECT bao.LagerplatzID,bap.fpMenge,"
				+"\nSUM(IF(bao.fpMenge>0,bao.fpMenge,0))"+((char)32)+"AS {0},"
				+"-SUM(IF(bao.fpMenge<0,bao.fpMenge,0))"+((char)32)+"AS fpObjVerfuegt_Leih"
				+"\n FROM bestellungartikelpositionen bap"
				+"\n JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID"
				+"\n JOIN bestellungartikelobjekt bao ON bap.BestellungArtikelPositionenID=bao.BestellungArtikelPositionenID"
				+"\n LEFT JOIN einkaufartikelobjekt eao ON bao.BestellungArtikelObjektID=eao.BestellungArtikelObjektID"
				+"\n WHERE bap.BestellungArtikelPositionenID={1} AND eao.EinkaufArtikelObjektID IS NULL "
				+(ArtikelAnalyse ? " AND bap.ArtikelID = " + artikelID : " ")
				+" GROUP BY bao.LagerplatzID";

			// tmp_bestellt FEHLERKORREKTUR  <-->  tmp_verfuegt
			ZephirDataTable zdt	= new ZephirDataTable(dbConn,"tmp_bestellt"
				, "SELECT * FROM tmp_bestellt", null, new string[1]{"PIdx"});

			// zdt is loaded once with PIdx as key; edits and DeleteRow calls go back through
			// zdt.Update after the loop, while rows added by a split are inserted directly into
			// tmp_bestellt, outside this loaded set.
			while (!zdt.EOF)
			{
				// One result row per LagerplatzID, summing only objects without a linked
				// einkaufartikelobjekt; an empty result leaves the temp row unchanged.
				ZephirDataTable zdt2	= new ZephirDataTable(dbConn,string.Format(sql1,Axz,zdt.GetInt32("BestellungArtikelPositionenID")));
				if (zdt2.RowCount > 0)
				{
					zdt2.First();
					decimal x_wert_1	= zdt2.GetDecimal(Axz);
					decimal y_wert_1	= zdt.GetDecimal(Bxz);
					bool tmp_OffsetZeile = x_wert_1 > y_wert_1;

					// Rows with a zero or negative amount are not redistributed.
					if (y_wert_1 <= decimal.Zero)
					{
						zdt.Next();
						continue;
					}

					// A NULL location is compared as 0, the same default used for the groups.
					int lnid			= zdt.GetNullsafeInt("LagerplatzID", 0);

					// kumuliert1 sums what has already been moved to other locations; the
					// same-location branch subtracts it from the row's original amount.
					decimal kumuliert1;
					kumuliert1			= decimal.Zero;
					zdt2.First();
					while (!zdt2.EOF)
					{
						decimal x_Wert2	= zdt2.GetDecimal(Axz);
						int lnid2		= zdt2.GetNullsafeInt("LagerplatzID", 0);
						// A group at another location either takes over the whole row or is split
						// off. Example: row 10 at location 5 with a single group 7→10: 10+0 equals
						// 10, so the row is relabelled to location 7. With groups 7→6 and 5→4 and
						// group 7 read first, 6 is split off as a new row at location 7 and this
						// row drops to 4.
						if (lnid2 != lnid)
						{
							//FEHLER, Update oder Insert
							if (zdt2.RowCount == 1 &&
								x_Wert2 + kumuliert1 == y_wert_1)
							{
								zdt[Bxz]			= x_Wert2;
								zdt["LagerplatzID"] = zdt2.GetNullsafeInt("LagerplatzID", 0);
							}
							else
							{
								// Overrides for the copy: the group's LagerplatzID and x_Wert2 in
								// the Bxz column, with the other quantity columns at 0; if Bxz is
								// neither fpBestellt_Soll nor fpLeih_Soll, no amount override is
								// added.
								ParameterArray values
									= new ParameterArray();
								values.Add(new Parameter("BestellungID",null));
								values.Add(new Parameter("BestellungArtikelPositionenID",null));
								values.Add(new Parameter("VariantenID",null));
								values.Add(new Parameter("fpVerfuegt_Soll",0));
								values.Add(new Parameter("StklstPosID",null));
								values.Add(new Parameter("StklstPosID2",null));
								values.Add(new Parameter("bBestandfuehrung",null));
								values.Add(new Parameter("LagerplatzID",zdt2["LagerplatzID"]));
								values.Add(new Parameter("RefLagerplanungID",null));

								if (Bxz == "fpBestellt_Soll")
								{
									values.Add(new Parameter(Bxz,x_Wert2));
									values.Add(new Parameter("fpLeih_Soll",0));
								}
								else if (Bxz == "fpLeih_Soll")
								{
									values.Add(new Parameter("fpBestellt_Soll",0));
									values.Add(new Parameter(Bxz,x_Wert2));
								}


								// sicherheitshalber als temporäre tabeller nach zweitabgleich, da zuvor gelöscht werden könnte
								dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_bestellt2 SELECT * FROM tmp_bestellt WHERE FALSE");

								// jetzt diese daten in die neue Tabelle schreiben
								dbConn.nonquery("TRUNCATE tmp_bestellt2");
								// The current row is staged in tmp_bestellt2 instead of being
								// copied from tmp_bestellt into itself; the preceding TRUNCATE
								// ensures only this one row is inserted back, otherwise copies
								// from earlier splits would be added again.
								dbConn.InsertSelect("tmp_bestellt2","tmp_bestellt",
									"PIdx="+zdt.GetString("PIdx"), values.ToArray());

								// Nun die in die Ursprungstabelle reinschreiben
								dbConn.InsertSelect("tmp_bestellt","tmp_bestellt2",
									null, values.ToArray());

								// The row keeps the remainder, so the original plus its split rows
								// still add up to the original amount.
								zdt[Bxz]= zdt.GetDecimal(Bxz) - x_Wert2;
							}

							// Was bereits abgeglichen wurde, wird gesammelt
							kumuliert1			+= x_Wert2;

							// Das markieren wir in zdt2 als gelöscht
							zdt2.RemoveRow();

						}
						else
						{
							/* jetzt können bloß eindeutige Insertions oder Updates übrig sein, in Zeilenzahl ' 1 ' */
							if (zdt2.RowCount == 1)
							{
								//der gelöschte Lagerbestand gehört zur gleichen Lagerhausnr wie der der Bestellung
								if (kumuliert1 < y_wert_1)
								{
									// The group is at the row's own location: the row keeps its
									// original amount minus what was split off, e.g. 10−6=4. If
									// nothing was split off, update equals y_wert_1 and the row is
									// left as it is.
									decimal update	= y_wert_1 - kumuliert1;
									if (update	!= y_wert_1)
									{
										zdt[Bxz]	= update;
									}
								}
								else
								{
									// The other locations already took the whole amount, so the
									// original row is dropped.
									zdt.DeleteRow();
								}

								zdt2.RemoveRow();
							}

							zdt2.Next();
						}
					}//while

					if (zdt2.RowCount == 0)
					{ zdt.Next(); continue; }
					else
					{ zdt.Next(); continue; }
				}
				else
					//exisiert nicht
				{ zdt.Next(); continue; }
			}

			// Applies the collected edits and deletions to tmp_bestellt before the second pass
			// reloads it.
			zdt.Update();



			// zweiter Abgleich übert Stklst
			sql1	= "SELECT COALESCE(so1.LagerplatzID,sp1.LagerplatzID,{3}) AS LagerplatzID,(bap.fpMenge-bap.fpAbgerufeneMenge)*sp1.fpMenge,"
				+"\nSUM(IF(so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge)>0,so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge),0))"+((char)32)+"AS {0},"
				+"\n-SUM(IF(so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge)<0,so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge),0))"+((char)32)+"AS fpObjVerfuegt_Leih"
				+"\n FROM bestellungartikelpositionen bap"
				+"\n JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID"
				+"\n JOIN stklst_positionen sp1 ON bap.StuecklisteID=sp1.StuecklistenID AND sp1.Stklst_PosID={2}"
				+"\n LEFT JOIN stklst_posobj so1 ON sp1.Stklst_PosID=so1.StklstPosID"
				+"\n JOIN varianten v ON sp1.ArtikelID=v.VariantenID"
				+"\n JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID"
				+"\n WHERE bap.BestellungArtikelPositionenID={1} AND b.bBestandfuehrung=1 AND StuecklisteID IS NOT NULL AND"
				+"\n ABS(bap.fpMenge-bap.fpAbgerufeneMenge)>=1E-4\n"
				+(ArtikelAnalyse ? " AND v.VariantenID = " + artikelID : " ")
				+" GROUP BY sp1.Stklst_PosID,so1.LagerplatzID";

			// Standard storage ID, used as the {3} fallback when neither the component object nor
			// the BOM position has a LagerplatzID, and as the location of temp rows without one.
			int lealok				= LagerEinrichtung.GetEinrichtung().Standardlager.ID;

			// Covers rows tied to a first-level BOM position (StklstPosID set, StklstPosID2 NULL).
			// The query sums, per object location, the object quantity times the open amount
			// fpMenge − fpAbgerufeneMenge, only for stock-managed components and open amounts of
			// at least 1E-4. Example: 5 ordered, 2 called off, object quantity 2 at location 4
			// gives 6 for location 4.
			zdt			= new ZephirDataTable(dbConn,"tmp_bestellt"
				, "SELECT * FROM tmp_bestellt WHERE StklstPosID IS NOT NULL AND StklstPosID2 IS NULL", null, new string[1]{"PIdx"});
			while (!zdt.EOF)
			{
				ZephirDataTable zdt2			= new ZephirDataTable(dbConn,string.Format(sql1,Axz
					,zdt.GetInt32("BestellungArtikelPositionenID")
					,zdt.GetString("StklstPosID"),lealok));
				if (zdt2.RowCount > 0)
				{
					zdt2.First();
					decimal x_wert_1	= zdt2.GetDecimal(Axz);
					decimal y_wert_1	= zdt.GetDecimal(Bxz);
					bool tmp_OffsetZeile = x_wert_1 > y_wert_1;

					// A missing location falls back to the standard storage, matching the query's
					// COALESCE, and this pass has no skip for non-positive amounts.
					int lnid			= zdt.IsDBNull("LagerplatzID") ? lealok : zdt.GetInt32("LagerplatzID");

					decimal kumuliert1;
					kumuliert1			= decimal.Zero;
					zdt2.First();
					while (!zdt2.EOF)
					{
						decimal x_Wert2	= zdt2.GetDecimal(Axz);
						int lnid2		= zdt2.GetNullsafeInt("LagerplatzID", 0);
						if (lnid2 != lnid)
						{
							// kumuliert1 already includes x_Wert2 here, so the y_wert_1 ==
							// kumuliert1 test below is the same condition as the first pass's
							// x_Wert2 + kumuliert1 check.
							kumuliert1			+= x_Wert2;

							if (zdt2.RowCount == 1 &&
								y_wert_1 == kumuliert1)
							{
								zdt[Bxz]			= x_Wert2;
								zdt["LagerplatzID"] = zdt2.GetNullsafeInt("LagerplatzID", 0);
							}
							else
							{
								// FEHLER, Update
								ParameterArray values
									= new ParameterArray();
								// Overrides as in the first pass, except that fpVerfuegt_Soll is
								// passed as null instead of 0.
								values.Add(new Parameter("BestellungID",null));
								values.Add(new Parameter("BestellungArtikelPositionenID",null));
								values.Add(new Parameter("VariantenID",null));
								values.Add(new Parameter("fpVerfuegt_Soll",null));
								values.Add(new Parameter("StklstPosID",null));
								values.Add(new Parameter("StklstPosID2",null));
								values.Add(new Parameter("bBestandfuehrung",null));
								values.Add(new Parameter("LagerplatzID",zdt2["LagerplatzID"]));
								values.Add(new Parameter("RefLagerplanungID",null));

								if (Bxz == "fpBestellt_Soll")
								{
									values.Add(new Parameter(Bxz,x_Wert2));
									values.Add(new Parameter("fpLeih_Soll",0));
								}
								else if (Bxz == "fpLeih_Soll")
								{
									values.Add(new Parameter("fpBestellt_Soll",0));
									values.Add(new Parameter(Bxz,x_Wert2));
								}


								// sicherheitshalber als temporäre tabeller nach zweitabgleich, da zuvor gelöscht werden könnte
								dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_bestellt2 SELECT * FROM tmp_bestellt WHERE FALSE");

								// jetzt diese daten in die neue Tabelle schreiben
								dbConn.nonquery("TRUNCATE tmp_bestellt2");
								dbConn.InsertSelect("tmp_bestellt2","tmp_bestellt",
									"PIdx="+zdt.GetString("PIdx"), values.ToArray());

								// Nun die in die Ursprungstabelle reinschreiben
								dbConn.InsertSelect("tmp_bestellt","tmp_bestellt2",
									null, values.ToArray());

								zdt[Bxz]= zdt.GetDecimal(Bxz) - x_Wert2;
							}

							zdt2.RemoveRow();
						}
						else
						{
							if (zdt2.RowCount == 1)
							{
								//der gelöschte Lagerbestand gehört zur gleichen Lagerhausnr wie der der Bestellung
								if (kumuliert1 < y_wert_1)
								{
									decimal update	= y_wert_1 - kumuliert1;
									if (update	!= y_wert_1)
									{
										zdt[Bxz]	= update;
									}
								}
								else
								{
									zdt.DeleteRow();
								}

								zdt2.RemoveRow();
							}
							zdt2.Next();
						}
					}//while

					if (zdt2.RowCount == 0)
					{ zdt.Next(); continue; }
					else
					{ zdt.Next(); continue; }
				}
				else
					//exisiert nicht
				{ zdt.Next(); continue; }
			}

			// Writes the second pass's edits and deletions to tmp_bestellt.
			zdt.Update();
		}

		/// <summary>
		/// Same redistribution for tmp_retoure rows, compared on Bxz (fpBestellt_Soll or
		/// fpVerfuegt_Soll). Only object groups with a positive sum of at least 1E-4 are returned,
		/// and when a single group at another location covers the whole amount, only LagerplatzID
		/// is changed.
		/// </summary>
		private void _update_TmpRetoure(string Axz, string Bxz)
		{
			// Retoure
			string sql1	= "SELECT bao.LagerplatzID,bap.fpMenge,SUM(IF(bao.fpMenge>0,bao.fpMenge,0))"+((char)32)+"AS {0}"
				+"\n FROM bestellungartikelpositionen bap"
				+"\n JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID"
				+"\n JOIN bestellungartikelobjekt bao ON bap.BestellungArtikelPositionenID=bao.BestellungArtikelPositionenID"
				+"\n LEFT JOIN einkaufartikelobjekt eao ON bao.BestellungArtikelObjektID=eao.BestellungArtikelObjektID"
				+"\n WHERE bap.BestellungArtikelPositionenID={1} AND eao.EinkaufArtikelObjektID IS NULL "
				+(ArtikelAnalyse ? " AND bap.ArtikelID = " + artikelID : " ")
				+" GROUP BY bao.LagerplatzID"
				+"\n HAVING {0}>=1E-4";

			// Loads only rows with a nonzero Bxz whose BestellungID matches that of their order
			// position.
			ZephirDataTable zdt			= new ZephirDataTable(dbConn,"tmp_retoure"
				 , "SELECT tr.*"
				 + "\n FROM tmp_retoure tr"
				 + "\n JOIN bestellungartikelpositionen bap ON bap.BestellungArtikelPositionenID=tr.BestellungArtikelPositionenID"
				 + "\n WHERE " + Bxz + "<>0 AND bap.BestellungID=tr.BestellungID"
				 ,null,new string[1]{"PIdx"});
			while (!zdt.EOF)
			{
				ZephirDataTable zdt2			= new ZephirDataTable(dbConn,string.Format(sql1,Axz,zdt.GetInt32("BestellungArtikelPositionenID")));
				if (zdt2.RowCount > 0)
				{
					zdt2.First();
					decimal x_wert_1	= zdt2.GetDecimal(Axz);
					decimal y_wert_1	= zdt.GetDecimal(Bxz);
					bool tmp_OffsetZeile = x_wert_1 > y_wert_1;

					// As in _update_TmpBestellt, non-positive amounts are not redistributed.
					if (y_wert_1 <= decimal.Zero)
					{
						zdt.Next();
						continue;
					}

					int lnid			= zdt.GetNullsafeInt("LagerplatzID", 0);

					decimal kumuliert1;
					kumuliert1			= decimal.Zero;
					zdt2.First();
					while (!zdt2.EOF)
					{
						decimal x_Wert2	= zdt2.GetDecimal(Axz);
						int lnid2		= zdt2.GetNullsafeInt("LagerplatzID", 0);

						if (lnid2 != lnid)
						{
							// Example: row 8 at location 3 with one group 6→8: the amounts are
							// equal, so only LagerplatzID becomes 6. Any other case splits x_Wert2
							// off into a new tmp_retoure row.
							if (zdt2.RowCount == 1 &&
								x_Wert2 == y_wert_1)
								zdt["LagerplatzID"]		= zdt2.GetNullsafeInt("LagerplatzID", 0);
							else
							{
								//FEHLER, Update
								ParameterArray values
									= new ParameterArray();
								values.Add(new Parameter("BestellungID",null));
								values.Add(new Parameter("BestellungArtikelPositionenID",null));
								values.Add(new Parameter("VariantenID",null));
								values.Add(new Parameter("fpLeih_Soll",0));
								values.Add(new Parameter("StklstPosID",null));
								values.Add(new Parameter("StklstPosID2",null));
								values.Add(new Parameter("bBestandfuehrung",null));
								values.Add(new Parameter("LagerplatzID",zdt2["LagerplatzID"]));
								values.Add(new Parameter("RefLagerplanungID",null));

								if (Bxz == "fpBestellt_Soll")
								{
									values.Add(new Parameter(Bxz,x_Wert2));
									values.Add(new Parameter("fpVerfuegt_Soll",0));
								}
								else if (Bxz == "fpVerfuegt_Soll")
								{
									values.Add(new Parameter("fpBestellt_Soll",0));
									values.Add(new Parameter(Bxz,x_Wert2));
								}

								// sicherheitshalber als temporäre tabeller nach zweitabgleich, da zuvor gelöscht werden könnte
								dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_retoure2 SELECT * FROM tmp_bestellt WHERE FALSE");

								// jetzt diese daten in die neue Tabelle schreiben
								dbConn.nonquery("TRUNCATE tmp_retoure2");
								// tmp_retoure2 is created with tmp_bestellt's columns and
								// truncated first, so exactly the current row is staged and copied
								// back with the overrides.
								dbConn.InsertSelect("tmp_retoure2","tmp_retoure",
									"PIdx="+zdt.GetString("PIdx"), values.ToArray());

								// Nun die in die Ursprungstabelle reinschreiben
								dbConn.InsertSelect("tmp_retoure","tmp_retoure2",
									null, values.ToArray());

								zdt[Bxz]= zdt.GetDecimal(Bxz) - x_Wert2;


							}

							// Counted after the split, as in the first pass of
							// _update_TmpBestellt.
							kumuliert1			+= x_Wert2;

							zdt2.RemoveRow();
						}
						else
						{
							// With RowCount 1 at the group matching the row's location, the row
							// keeps its amount minus what went elsewhere, or is deleted when the
							// other locations already covered it.
							if (zdt2.RowCount == 1)
							{
								if (kumuliert1 < y_wert_1)
								{
									decimal update	= y_wert_1 - kumuliert1;
									if (update != y_wert_1)
										zdt[Bxz]	= update;
								}
								else
									zdt.DeleteRow();

								zdt2.RemoveRow();
							}

							zdt2.Next();
						}
					}

					if (zdt2.RowCount == 0)
					{ zdt.Next(); continue; }
					else
					{ zdt.Next(); continue; }
				}
				else
					//exisiert nicht
				{ zdt.Next(); continue; }
			}

			// Writes back the relabelled, reduced and deleted tmp_retoure rows.
			zdt.Update();
		}
		#endregion
	}
}
