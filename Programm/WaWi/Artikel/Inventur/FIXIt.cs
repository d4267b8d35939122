/*
 * Runs inventory and stock maintenance directly as SQL on a DbConnection. LockRows(int) takes a
 * named lock for the current client database, opens a transaction, fills the temporary table
 * tmp_var with the inventory's variants and row-locks their stock tables. LB_Korr_Liste reads
 * tmp_var, so it must run after LockRows(int); ReleaseLock frees the lock and drops tmp_var.
 * Movement quantities are signed as fpMenge*(bBewegungtyp*2-1), so type 1 counts as inflow and
 * type 0 as outflow. The two Reset methods wipe stock or purchasing documents inside one
 * transaction and log the action to dbwartung.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace WaWi.Artikel.Inventur
{
	/// <summary>
	/// Stateless helpers; every method works only through the connection passed in and the
	/// temporary tables it creates on that session.
	/// </summary>
	public static class FIXIt
	{
		/// <summary>
		/// Returns the net signed movement of one inventory variant since its inventory's start
		/// date. For example, an inflow of 10 (type 1) and an outflow of 3 (type 0) give 10*1 +
		/// 3*(-1) = 7.
		/// </summary>
		internal static decimal FindLEOinLagerbewegungen(DbConnection DBConn, InventurVariante IV)
		{
			string A = "SELECT SUM(fpMenge*(bBewegungtyp*2-1)) AS Menge FROM lagerbewegung" +
				string.Format(" WHERE VariantenID={0}", IV.VariantenID) +
				" AND dateBewegdatum>=" + DbTools.ValueToDBValue(IV.aktInventur.start, System.Data.Odbc.OdbcType.DateTime);
			// Lot, serial and drawing number filters are added only when the variant is managed by
			// that number, so unmanaged variants sum over all their movements.
			if (IV.ChargennrVerw) A += " AND aChargenNummer=" + DbTools.ValueToDBValue(IV.Chargennummer);
			if (IV.SeriennrVerw) A += " AND aSerienNummer=" + DbTools.ValueToDBValue(IV.Seriennummer);
			if (IV.ZeichnungsnrVerw) A += " AND aZeichnungsNummer=" + DbTools.ValueToDBValue(IV.Zeichnungsnummer);
			object O = DBConn.getScalar(A);
			// A null scalar from the query is turned into zero, so callers always get a number.
			if (O != null)
				return DbTools.ToNullsafeDecimal(O);
			else
				return decimal.Zero;
		}

		/// <summary>
		/// Maps each distinct variant of the inventory to the inventory ID; DISTINCT matters
		/// because Dictionary.Add throws on a duplicate key.
		/// </summary>
		internal static Dictionary<int, int> GetVariantenIDs(DbConnection DBConn, int InventurID)
		{
			Dictionary<int, int> VariantenIDs = new Dictionary<int, int>();
			using (DataReaderEx DR = DBConn.getResultReaderEx("SELECT DISTINCT VariantenID FROM inventurvariante WHERE InventurID=" +
					InventurID.ToString() + " ORDER BY 1"))
				while (DR.Read())
					VariantenIDs.Add(DR.GetInt32(0), InventurID);
			return VariantenIDs;
		}

		/// <summary>
		/// Lists the signed net movement per variant booked since the inventory start, leaving out
		/// places in the goods-in and goods-out areas. Only variants that belong to the inventory
		/// and whose net is not zero are returned, sorted by article number.
		/// </summary>
		internal static ZephirDataTable LB_Diff_Liste(DbConnection DBConn, int InventurID, DateTime InventurStart)
		{
			return new ZephirDataTable(DBConn, "SELECT b.VariantenID,b.aArtikelnummer,SUM(b.fpMenge*(b.bBewegungtyp*2-1)) AS Menge,b.LagerplatzID FROM lagerbewegung b JOIN lagerplatz p ON p.LagerplatzID=b.LagerplatzID LEFT JOIN einkaufbeleg eb ON eb.BelegID = b.BelegID " +
					" WHERE b.dateBewegDatum >= " + DbTools.ValueToDBValue(InventurStart) +
					" AND p.LagerbereichID NOT IN (" + Lager.WareneingangsLagerBereichID.ToString() + "," +
					Lager.WarenausgangsLagerBereichID.ToString() +
					") AND b.VariantenID IN (SELECT DISTINCT VariantenID FROM inventurvariante WHERE InventurID=" +
					InventurID.ToString() + ") GROUP BY VariantenID HAVING Menge<>0 ORDER BY b.aArtikelnummer");
		}

		/// <summary>
		/// Books correction movements so that the movement history matches the stock held in
		/// lagervariante. Requires tmp_var from LockRows(int) on the same connection.
		/// </summary>
		internal static void LB_Korr_Liste(DbConnection DBConn, int InventurID, string InventurNr)
		{
			DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_var2");
			// A copy is needed because the query below reads the variant list twice in one
			// statement, and MySQL cannot open the same temporary table twice in one query.
			DBConn.nonquery("CREATE TEMPORARY TABLE tmp_var2 SELECT VariantenID FROM tmp_var");
			// Per place and variant, the negated net movement plus lagervariante.fpBestand gives
			// the gap. Example: stock 10 and net movements 7 give -7 + 10 = 3, so 3 units are
			// missing from the history.
			ZephirDataTable ZDTLKollisions = new ZephirDataTable(DBConn, @"SELECT a.LagerplatzID,SUM(a.Menge) AS Menge,v.VariantenID,v.aArtikelNummer FROM
(SELECT LagerplatzID,SUM(-fpMenge*(bBewegungtyp*2-1)) AS Menge,l.VariantenID FROM lagerbewegung l JOIN tmp_var t ON t.VariantenID=l.VariantenID WHERE fpMenge<>0 GROUP BY LagerplatzID,VariantenID HAVING Menge<>0
 UNION ALL
 SELECT LagerplatzID,fpBestand AS Menge,v.VariantenID FROM lagervariante v JOIN tmp_var2 t2 ON t2.VariantenID=v.VariantenID WHERE fpBestand<>0) a
 JOIN varianten v ON v.VariantenID=a.VariantenID GROUP BY LagerplatzID,VariantenID HAVING Menge<>0 ORDER BY LagerplatzID,VariantenID");
			if (ZDTLKollisions.RowCount > 0)
			{
				DateTime DT = DateTime.Now;
				String user = User.Current.VollName;
				ZDTLKollisions.First();
				while (!ZDTLKollisions.EOF)
				{
					Decimal LKollisionsMenge = ZDTLKollisions.GetDecimal(1);
					// A positive gap is booked as an inflow and a negative one as an outflow, each
					// with the absolute amount.
					bool bZugang = LKollisionsMenge > decimal.Zero;
					LKollisionsMenge = Math.Abs(LKollisionsMenge);
					// Gaps below 0.0001 are treated as rounding noise and skipped; the cursor
					// still moves on.
					if (LKollisionsMenge >= 0.0001M)
					{
						int AktLagerPlatzID = ZDTLKollisions.GetInt32(0);
						Lagerbewegung.LagerBewegungBuchen(DBConn, LKollisionsMenge, decimal.Zero, LagerManager.GetLagerPlatz(AktLagerPlatzID).FullName, AktLagerPlatzID, new Bewegungsobjekt("Lagerkorrektur", InventurNr, 0, 0, Bewegungsbereich.Lagerkorrektur),
							ZDTLKollisions.GetString(3), ZDTLKollisions.GetInt32(2), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, bZugang);
					}
					ZDTLKollisions.Next();
				}
			}
			// Only tmp_var2 is dropped here; tmp_var stays until ReleaseLock.
			DBConn.nonquery("DROP TEMPORARY TABLE tmp_var2");
		}

		/// <summary>
		/// Returns null for a missing or empty difference list, otherwise the counted quantities
		/// per variant and place for those variants. Only articles that do not allow negative stock
		/// are included, and goods-in and goods-out areas are left out. Reading the list leaves its
		/// cursor at EOF.
		/// </summary>
		internal static ZephirDataTable LB_Negativ_Liste(DbConnection DBConn, int InventurID, ZephirDataTable ZDTdiffListe)
		{
			if (ZDTdiffListe == null || ZDTdiffListe.RowCount == 0)
				return null;
			StringBuilder VarIDs = new StringBuilder();
			ZDTdiffListe.First();
			while (!ZDTdiffListe.EOF)
			{
				VarIDs.Append(ZDTdiffListe.GetString("VariantenID")).Append(',');
				ZDTdiffListe.Next();
			}
			// Drops the trailing comma so the IN list stays valid.
			if (VarIDs.Length > 0)
				VarIDs.Length--;
			return new ZephirDataTable(DBConn, @"SELECT iv.VariantenID,iv.LagerplatzID,SUM(iv.fpIstMenge) AS IstMenge FROM inventurvariante iv JOIN lagerplatz p ON p.LagerplatzID=iv.LagerplatzID JOIN varianten v ON iv.VariantenID=v.VariantenID JOIN basisartikel b USING (BasisArtikelID) WHERE iv.InventurID=" +
					 InventurID.ToString() + " AND b.bNegativbestandZulassen=0 AND p.LagerbereichID NOT IN (" + Lager.WareneingangsLagerBereichID.ToString() + "," +
					Lager.WarenausgangsLagerBereichID.ToString() +
					") AND iv.VariantenID IN (" + VarIDs.ToString() +
					") GROUP BY iv.VariantenID,iv.LagerPlatzID");
		}

		/// <summary>
		/// Returns false without opening a transaction if the named lock cannot be taken within 3
		/// seconds; GET_LOCK returns 1 only on success.
		/// </summary>
		internal static bool LockRows(DbConnection DBConn, int InventurID)
		{
			if (DBConn.gettext("SELECT GET_LOCK('Inventur_" + Mandant.Current.Datenbank + "',3)") != "1")
			{
				return false;
			}
			// The FOR UPDATE reads below hold their row locks only inside this transaction, so it
			// must begin first.
			DBConn.BeginTransaction_OBSOLETE();
			DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_var");
			DBConn.nonquery(@"CREATE TEMPORARY TABLE tmp_var
 SELECT DISTINCT b.BasisartikelID,v.VariantenID FROM inventurvariante i JOIN varianten v ON v.VariantenID=i.VariantenID JOIN basisartikel b ON b.BasisartikelID=v.BasisartikelID WHERE InventurID=" + InventurID.ToString());
			// Locks the base articles, variants, single objects, place stocks and movements of
			// every variant in tmp_var; the result sets are discarded.
			DBConn.getSingleColumn_Raw("SELECT DISTINCT b.BasisartikelID FROM basisartikel b JOIN tmp_var t ON t.BasisartikelID=b.BasisartikelID FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT v.VariantenID FROM varianten v JOIN tmp_var t ON t.VariantenID=v.VariantenID FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT o.VariantenID FROM lagereinzelobjekte o JOIN tmp_var t ON t.VariantenID=o.VariantenID FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT l.VariantenID FROM lagervariante l JOIN tmp_var t ON t.VariantenID=l.VariantenID FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT l.VariantenID FROM lagerbewegung l JOIN tmp_var t ON t.VariantenID=l.VariantenID FOR UPDATE");
			return true;
		}

		/// <summary>
		/// The string is inserted directly after IN, so it must already be a parenthesized,
		/// comma-separated list of variant IDs. It takes no named lock and opens no transaction of
		/// its own.
		/// </summary>
		internal static void LockRows(DbConnection DBConn, string InventurIDList)
		{
			DBConn.getSingleColumn_Raw("SELECT DISTINCT v.VariantenID FROM varianten v WHERE v.VariantenID IN " + InventurIDList + " FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT o.VariantenID FROM lagereinzelobjekte o WHERE o.VariantenID IN " + InventurIDList + " FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT l.VariantenID FROM lagervariante l WHERE l.VariantenID IN " + InventurIDList + " FOR UPDATE");
			DBConn.getSingleColumn_Raw("SELECT DISTINCT l.VariantenID FROM lagerbewegung l WHERE l.VariantenID IN " + InventurIDList + " FOR UPDATE");
		}

		/// <summary>
		/// Writes a dbwartung entry of type 3 with the remark, the OS user, the program user, the
		/// machine and the connection ID.
		/// </summary>
		private static void LogUser(DbConnection DBConn, string Bemerkung)
		{
			User CurUser = User.Current;
			string Machine = "";
			string UserName = "";
			// Failures reading the environment leave the user or machine name empty instead of
			// stopping the log entry.
			try
			{
				UserName = Environment.UserName;
				Machine = Environment.MachineName;
			}
			catch { }
			DBConn.InsertValues("dbwartung", new Parameter("Zeitpunkt", DBConn.GetDateTime(false)),
				new Parameter("eTyp", 3),
				new Parameter("aVersion", Mandant.Current.ZephirVersion),
				new Parameter("aBemerkung", Bemerkung +
				" / Benutzer: " + UserName +
				" / User: " + CurUser.Username +
				" / Station: " + Machine +
				" / VerbID: " + CurUser.VerbindungsID.ToString()));
		}

		internal static void ReleaseLock(DbConnection DBConn)
		{
			// Frees the lock taken by LockRows(int) and drops tmp_var. DO runs the call without
			// returning a result.
			DBConn.nonquery("DO RELEASE_LOCK('Inventur_" + Mandant.Current.Datenbank + "')");
			DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_var");
		}

		public static bool ResetLagerbestände(DbConnection DBConn)
		{
			// Only the users boss and admin may reset; anyone else gets false and nothing changes.
			if (User.Current.Username != "boss" && User.Current.Username != "admin")
				return false;
			System.Data.IDbTransaction trans = null;
			try
			{
				trans = DBConn.BeginTransaction_OBSOLETE();
				DBConn.nonquery("UPDATE varianten SET fpBestand=0");
				DBConn.nonquery("UPDATE lagervariante SET fpBestand=0");
				DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS lb");
				// Per variant and place, builds one counter-movement that cancels the net history:
				// outflow 10 and inflow 3 give a type 1 movement of 7. Nets of 1E-20 or less are
				// skipped.
				DBConn.nonquery(@"CREATE TEMPORARY TABLE lb SELECT VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,ROUND(ABS(fpMengeAUS-fpMengeEIN),4) AS fpMenge,IF(fpMengeAUS>fpMengeEIN,1,0) AS bBewegungtyp FROM ( SELECT VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,SUM(fpMenge*IF(bBewegungtyp=0,1,0)) AS fpMengeAUS,SUM(fpMenge*bBewegungtyp) AS fpMengeEIN FROM lagerbewegung GROUP BY VariantenID,LagerplatzID HAVING ABS(fpMengeAUS-fpMengeEIN)>1E-20) a");
				DBConn.nonquery(@"INSERT INTO lagerbewegung (VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,fpMenge,fpMengeBefore,bBewegungTyp,aBelegTyp,aUserName,eBewegungsBereich,dateBewegDatum) SELECT VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,fpMenge,fpMenge,bBewegungtyp,'Lager-Reset','Boss',1,NOW() FROM lb");
				// Zeroing single objects and flagging them first means only rows the update
				// touched are removed; IGNORE lets rows that cannot be deleted stay.
				DBConn.nonquery("UPDATE lagereinzelobjekte SET fpMenge=0,xNullMengeFlag=1");
				DBConn.nonquery("DELETE IGNORE FROM lagereinzelobjekte WHERE fpMenge=0 AND xNullMengeFlag=1");
				LogUser(DBConn, "Lager-Reset");
				trans.Commit();
				return true;
			}
			catch (Exception E) { if (trans != null) trans.Rollback(); Trace.WriteLine(E, "ResetLagerbestände"); return false; }
		}

		public static bool ResetWaWiBelege(DbConnection DBConn)
		{
			System.Data.IDbTransaction trans = null;
			try
			{
				trans = DBConn.BeginTransaction_OBSOLETE();
				// Foreign key checks are switched off on MySQL so the tables can be emptied in any
				// order.
				if (DBConn.DbType == DatabaseLibrary.DB_TYPE.MYSQL)
					DBConn.nonquery("SET FOREIGN_KEY_CHECKS=0");

				// Deletes the delivery addresses linked to orders, except the client's own
				// address. This has to run before bestellunglieferanschriften is emptied because
				// the join needs those rows.
				DBConn.nonquery("DELETE a FROM anschrift AS a, bestellunglieferanschriften AS b WHERE b.AnschriftID=a.AnschriftID AND a.AnschriftID<>" + Mandant.Current.AnschriftID.ToString());
				DBConn.nonquery("DELETE FROM bestellunglieferanschriften");
				DBConn.nonquery("DELETE FROM bestellungartikelobjekt");
				DBConn.nonquery("DELETE FROM bestellungartikelpositionen");
				DBConn.nonquery("DELETE FROM bestellungtextpositionen");

				DBConn.nonquery("DELETE FROM einkaufbeleg");
				DBConn.nonquery("DELETE FROM einkaufartikelpositionen");
				DBConn.nonquery("DELETE FROM einkaufartikelobjekt");
				DBConn.nonquery("DELETE FROM einkauftextpositionen");

				// Only planning rows tied to neither a production order nor a material position
				// are removed.
				DBConn.nonquery("DELETE FROM lagerplanung WHERE (FertigungsAuftragID IS NULL) AND (MatPosID IS NULL)");
				DBConn.nonquery("UPDATE varianten SET fpBestellt=0,fpVerfuegt=0");
				DBConn.nonquery("UPDATE lagervariante SET fpBestellt=0,fpVerfuegt=0");
				DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_lb");
				// Collapses the movement history into one movement per variant and place with the
				// same net: inflow 10 and outflow 3 give a type 1 movement of 7.
				DBConn.nonquery(@"CREATE TEMPORARY TABLE tmp_lb
				SELECT VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,ROUND(ABS(fpMengeAUS-fpMengeEIN),4) AS fpMenge,IF(fpMengeAUS>fpMengeEIN,0,1) AS bBewegungtyp
				FROM (
				SELECT VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,SUM(fpMenge*IF(bBewegungtyp=0,1,0)) AS fpMengeAUS,SUM(fpMenge*bBewegungtyp) AS fpMengeEIN
				FROM lagerbewegung 
				GROUP BY VariantenID,LagerplatzID 
				HAVING ABS(fpMengeAUS-fpMengeEIN) > 1E-20) a");
				DBConn.nonquery("DELETE FROM lagerbewegung");
				// SELECT * supplies the six columns of tmp_lb in the listed order; fpMengeBefore
				// is set to 0.
				DBConn.nonquery("INSERT INTO lagerbewegung (VariantenID,aArtikelNummer,aLagerBez,LagerplatzID,fpMenge,bBewegungtyp,fpMengeBefore,aBelegTyp,dateBewegDatum)\r\n\t\t\t\tSELECT *,0,'Beleg-Reset',NOW() FROM tmp_lb");
				DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS tmp_lb");
				LogUser(DBConn, "Beleg-Reset");
				trans.Commit();
				return true;
			}
			catch (Exception E) { if (trans != null) trans.Rollback(); Trace.WriteLine(E, "ResetWaWiBelege"); return false; }
			finally
			{
				// Runs on success and on failure, so foreign key checks are switched back on even
				// after a rollback.
				if (DBConn.DbType == DatabaseLibrary.DB_TYPE.MYSQL)
					DBConn.nonquery("SET FOREIGN_KEY_CHECKS=1");
			}
		}

		/// <summary>
		/// Rebuilds stock from single objects in batches of 10 variant IDs; the dictionary values
		/// are ignored. With 23 IDs, batches run after the 10th, 20th and 23rd ID. An empty
		/// dictionary does nothing.
		/// </summary>
		internal static void UpdateBestand_LV_BA(DbConnection DBConn, Dictionary<int, int> DictVID)
		{
			int Zaehler = 0, Total = DictVID.Count;
			StringBuilder VarIDs = new StringBuilder();
			foreach (int i in DictVID.Keys)
			{
				VarIDs.Append(i.ToString());
				VarIDs.Append(',');
				Zaehler++;
				if (Zaehler % 10 == 0 || Zaehler == Total)
				{
					if (VarIDs.Length > 0)
					{
						// Replacing the trailing comma with ')' closes the IN list that the
						// queries open.
						VarIDs[VarIDs.Length - 1] = ')';
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS leo_lv");
						// Per variant and place, compares the summed quantity of single objects
						// with no fapid against lagervariante.fpBestand and keeps only pairs that
						// differ.
						DBConn.nonquery(@"CREATE TEMPORARY TABLE leo_lv
 SELECT SUM(Menge) AS Menge,SUM(fpBestand) AS Bestand,VariantenID,LagerplatzID FROM (
 SELECT SUM(fpMenge) AS Menge,0 as fpBestand,VariantenID,LagerplatzID FROM lagereinzelobjekte WHERE fapid IS NULL AND VariantenID IN (" + VarIDs.ToString() + @"
 GROUP BY VariantenID,LagerplatzID
 UNION ALL
 SELECT 0 AS Menge,fpBestand,VariantenID,LagerplatzID FROM lagervariante WHERE VariantenID IN (" + VarIDs.ToString() + @") a
 GROUP BY VariantenID,LagerplatzID HAVING Menge<>Bestand");
						DBConn.nonquery("UPDATE lagervariante v,leo_lv o SET v.fpBestand=o.Menge WHERE v.VariantenID=o.VariantenID AND v.LagerplatzID=o.LagerplatzID");
						// Pairs that already have a lagervariante row have just been updated.
						// Removing them leaves only places that have objects but no row, and those
						// are inserted below.
						DBConn.nonquery("DELETE FROM leo_lv USING lagervariante,leo_lv WHERE lagervariante.VariantenID=leo_lv.VariantenID AND lagervariante.LagerplatzID=leo_lv.LagerplatzID");
						ZephirDataTable leo_lv_list = new ZephirDataTable(DBConn, "SELECT VariantenID,LagerplatzID,Menge FROM leo_lv");
						leo_lv_list.First();
						while (!leo_lv_list.EOF)
						{
							DBConn.InsertValues_ID("lagervariante", new Parameter("VariantenID", leo_lv_list.GetInt32(0)),
								 new Parameter("LagerplatzID", leo_lv_list.GetInt32(1)),
								 new Parameter("fpBestand", leo_lv_list.GetDecimal(2)));
							leo_lv_list.Next();
						}
						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS leo_lv");

						DBConn.nonquery("DROP TEMPORARY TABLE IF EXISTS lv");
						// Then sets each variant's total stock to the sum of its place stocks
						// where the two differ.
						DBConn.nonquery(@"CREATE TEMPORARY TABLE lv SELECT SUM(l.fpBestand) AS Menge,v.VariantenID,v.fpBestand FROM lagervariante l JOIN varianten v ON v.VariantenID=l.VariantenID WHERE l.VariantenID IN (" +
							 VarIDs.ToString() + " GROUP BY v.VariantenID HAVING Menge<>fpBestand");
						DBConn.nonquery("UPDATE varianten v,lv SET v.fpBestand=lv.Menge WHERE v.VariantenID=lv.VariantenID");
						DBConn.nonquery("DROP TEMPORARY TABLE lv");

						// Clears the builder so the next batch starts a new list.
						VarIDs.Length = 0;
					}
				}
			}
		}
	}
}
namespace WaWi.Artikel.Inventur
{
	/// <summary>
	/// Auswahlart für die Erstellung von Zähllisten
	/// </summary>
	public class ZähllistenAuswahlArt : WindowsControlLibrary.Base.EnumWrapper
	{
		/// <summary>
		/// The constructor is private, so only the five static instances below exist.
		/// </summary>
		private ZähllistenAuswahlArt(int i, string bez)
			: base(i, bez) { }
		/// <summary>
		/// Anzahl Zählisten ausgeben
		/// </summary>
		public static readonly ZähllistenAuswahlArt Anzahl = new ZähllistenAuswahlArt(0, Sprachtools.Translate("Anzahl Zähllisten"));
		/// <summary>
		/// Artikelweise
		/// </summary>
		public static readonly ZähllistenAuswahlArt Artikel = new ZähllistenAuswahlArt(1, Sprachtools.Translate("Artikel"));
		/// <summary>
		/// Lager
		/// </summary>
		public static readonly ZähllistenAuswahlArt Lager = new ZähllistenAuswahlArt(2, Sprachtools.Translate("Lager"));
		/// <summary>
		/// Lagerbereich
		/// </summary>
		public static readonly ZähllistenAuswahlArt Lagerbereich = new ZähllistenAuswahlArt(3, Sprachtools.Translate("Lagerbereich"));
		/// <summary>
		/// Lagerplatz
		/// </summary>
		public static readonly ZähllistenAuswahlArt Lagerplatz = new ZähllistenAuswahlArt(4, Sprachtools.Translate("Lagerplatz"));



		/// <summary>
		/// Wraps the base lookup for this type; the as cast yields null if the result is not of
		/// this type.
		/// </summary>
		public static new ZähllistenAuswahlArt GetByID(int val)
		{
			return (ZähllistenAuswahlArt.GetByID(typeof(ZähllistenAuswahlArt), val) as ZähllistenAuswahlArt);
		}
		/// <summary>
		/// Returns the registered instances of this wrapper as a typed array.
		/// </summary>
		public new static ZähllistenAuswahlArt[] GetValues()
		{
			return (EnumWrapper.GetValues(typeof(ZähllistenAuswahlArt)) as ZähllistenAuswahlArt[]);
		}
	}
}
