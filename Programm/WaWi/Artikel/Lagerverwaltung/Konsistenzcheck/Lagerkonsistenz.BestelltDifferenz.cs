/*
 * Builds the temporary tables that the stock consistency check compares. The two fill helpers
 * write open ordered quantities into tmp_bestellt. First they insert them in ID chunks straight
 * from order positions, then they expand parts-list positions two levels into their components,
 * and finally they reset reference markers and move negative amounts to the disposed side. One
 * helper handles the order document types passed in; the other handles sales-consignment
 * positions, all booked to the customer consignment default place. Make_TmpDiffLagerplanung then
 * sums these target (Soll) figures and those in tmp_verfuegt, tmp_reserviert, tmp_inproduktion and
 * tmp_retoure against the actual (Ist) figures in lagerplanung, keeping only mismatching groups.
 * ArtikelAnalyse narrows every query to artikelID.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using Tools;
using WindowsControlLibrary;
using BelegType = WindowsControlLibrary.Belege.BelegTyp;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{ 
    public partial class Lagerkonsistenz
    { 
		/// Befüllung der tmp_bestellt
		private void Make_TmpBestellt_HELPER_BS(string PosTypen, string BelegTypen)
		{
			// Walks BestellungArtikelPositionenID in windows of stepBestellungArtikelPositionenID
			// IDs starting at 1, with one INSERT per window, so no single statement scans all
			// positions, and PerformStep advances once per window. PosTypen and BelegTypen are
			// spliced verbatim into IN(...) lists, so they must be comma-separated SQL literals.
			// Example: with step 500 and max 1200 the windows are 1–500, 501–1000 and 1001–1500; i
			// is then 1501 and the loop ends.
			int i = 1;
			int GROUPstep = stepBestellungArtikelPositionenID;
			while (i < maxBestellungArtikelPositionenID)
			{
				// The open quantity is the ordered amount minus the called-off amount, extended by
				// the SQL fragment einkaufsfaktorabfrage and rounded to the configured
				// MengenangabenNKS decimals. Only documents with bWareErhalten=0 count, and
				// variants join only for position type 70. Positions that carry a StuecklisteID
				// get RefLagerplanungID -1 so the later steps expand them; plain positions get 0.
				// HAVING drops quantities below 1E-4 in absolute value and rows with neither a
				// variant nor a parts list.
				dbConn.nonquery("INSERT INTO tmp_bestellt (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,\n" +
				                "fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)\n" +
				                "SELECT eb.BelegID AS BestellungID,bap.BestellungArtikelPositionenID,v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,\n" +
				                "ROUND((bap.fpMenge-bap.fpAbgerufeneMenge) \n" +
				                einkaufsfaktorabfrage +
				                "," + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenangabenNKS + ") AS fpBestellt_Soll,\n" +
				                "0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,bap.StuecklisteID AS StklstPosID,\n" +
				                "bap.LagerplatzID,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID,bap.bPositionReservieren AS eTag\n" +
				                " FROM einkaufbeleg eb\n" +
				                " JOIN bestellungartikelpositionen bap ON eb.BelegID=bap.BestellungID\n" +
				                " LEFT JOIN varianten v ON (v.VariantenID=bap.ArtikelID AND bap.ePositionsTyp=70)\n" +
				                " LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID\n" +
				                " LEFT JOIN lieferantenartikelstamm la ON la.LieferantenArtikelstammID=bap.LieferantenArtikelstammID\n" +
				                " LEFT JOIN tmp_einkauffaktor ek ON bap.EKFaktorID=ek.EKFaktorID\n" +
				                " WHERE bap.ePositionsTyp IN("+PosTypen+") AND eb.bWareErhalten=0 AND eb.BelegTyp IN("+BelegTypen+")"+sqlNurAbgeschlosseneBelege+" AND\n" +
				                " bap.BestellungArtikelPositionenID BETWEEN "+i.ToString()+" AND "+(i+GROUPstep-1).ToString()+"\n" + 
				                (ArtikelAnalyse ? " AND (v.VariantenID = " + artikelID.ToString() + " OR bap.StuecklisteID IS NOT NULL)"
				                 : " ") + 
				                " HAVING ABS(fpBestellt_Soll)>=1E-4 AND (VariantenID IS NOT NULL OR StklstPosID IS NOT NULL)");
				
				i = i + GROUPstep;
				PerformStep();
			}
			
			// WHERE FALSE creates tmp_bestellt2 as an empty copy of tmp_bestellt's columns, and
			// TRUNCATE empties it if it survives from an earlier call. Expanded rows are staged
			// there so that each expansion reads tmp_bestellt while writing to a different table.
			dbConn.nonquery(@"CREATE TEMPORARY TABLE IF NOT EXISTS tmp_bestellt2 SELECT * FROM tmp_bestellt WHERE FALSE");
			dbConn.nonquery(@"TRUNCATE tmp_bestellt2");			
			
			// First level: each row marked -1 gets one row per component, with quantity component
			// fpMenge times the parent's open quantity (parent 5, component 2 gives 10). A
			// component of Art 20 is itself a parts list, so its ArtikelID becomes StklstPosID and
			// it is marked -3 for a second pass; other components are marked -2. Components with
			// fpMenge 0, or with ArtikelID -1 or NULL, are skipped, and variants resolve only for
			// Art 70.
			dbConn.nonquery("INSERT INTO tmp_bestellt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)\n" +
			                "SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,\n" +
			                "v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,\n" +
			                "(sp1.fpMenge * tv.fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,\n" +
			                "IF(sp1.Art=20,sp1.ArtikelID,sp1.Stklst_PosID) AS StklstPosID,\n" +
			                "sp1.LagerplatzID,IF(sp1.Art=20,-3,-2) AS RefLagerplanungID,tv.eTag\n" +
			                " FROM tmp_bestellt tv\n" +
			                " JOIN stklst_positionen sp1 ON tv.StklstPosID=sp1.StuecklistenID AND sp1.fpMenge<>0 AND sp1.ArtikelID<>-1 AND sp1.ArtikelID IS NOT NULL AND sp1.Art IN("+PosTypen+")\n" +
			                " LEFT JOIN varianten v ON (v.VariantenID=sp1.ArtikelID AND sp1.Art=70)\n" +
			                " LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID\n" +
			                " WHERE tv.RefLagerplanungID=-1\n" +
			                (ArtikelAnalyse
			                 ? " AND (v.VariantenID = " + artikelID.ToString() + " OR sp1.Art=20)"
			                 : " ") +
			                " HAVING (StklstPosID IS NOT NULL OR VariantenID IS NOT NULL)");

			// Appends the staged rows and empties the staging table before the second level, so
			// that level sees the new -3 rows.
			dbConn.nonquery("INSERT INTO tmp_bestellt SELECT * FROM tmp_bestellt2");
			dbConn.nonquery("TRUNCATE tmp_bestellt2");
			
			// Second level: rows marked -3 are expanded once more with the same multiplication and
			// marked -4; with ArtikelAnalyse only components of the chosen variant pass. No
			// further pass follows, so a parts list found at this level stays unresolved.
			dbConn.nonquery("INSERT INTO tmp_bestellt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)\n" +
			                "SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,\n" +
			                "v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,\n" +
			                "(sp2.fpMenge * tv.fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,\n" +
			                "sp2.Stklst_PosID AS StklstPosID,\n" +
			                "sp2.LagerplatzID,-4 AS RefLagerplanungID,tv.eTag\n" +
			                " FROM tmp_bestellt tv\n" +
			                " JOIN stklst_positionen sp2 ON tv.StklstPosID=sp2.StuecklistenID AND sp2.fpMenge<>0 AND sp2.ArtikelID<>-1 AND sp2.ArtikelID IS NOT NULL AND sp2.Art IN("+PosTypen+")\n" +
			                " LEFT JOIN varianten v ON (v.VariantenID=sp2.ArtikelID AND sp2.Art=70)\n" +
			                " LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID\n" +
			                " WHERE tv.RefLagerplanungID=-3 AND (sp2.StuecklistenID IS NOT NULL OR v.VariantenID IS NOT NULL) " +
			                (ArtikelAnalyse
			                 ? " AND v.VariantenID = " + artikelID.ToString()
			                 : " "));
			
			dbConn.nonquery("INSERT INTO tmp_bestellt SELECT * FROM tmp_bestellt2");
			dbConn.nonquery("TRUNCATE tmp_bestellt2");
			
			// Order matters: the list rows -1 and -3, now represented by their components, are
			// deleted first. Only then are the component markers -2 and -4 reset to 0; resetting
			// first would also turn -1 and -3 into 0 and keep the list rows.
			dbConn.nonquery("DELETE FROM tmp_bestellt WHERE RefLagerplanungID IN(-1,-3)");
			dbConn.nonquery("UPDATE tmp_bestellt SET RefLagerplanungID=0 WHERE RefLagerplanungID<>0");
			// Removes rows whose ordered and disposed quantities are both exactly 0; no 1E-4
			// tolerance applies here, unlike in the inserts.
			dbConn.nonquery("DELETE FROM tmp_bestellt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0");
			// A negative ordered amount moves to the disposed side as a positive value and loses
			// its eTag. For example, fpBestellt_Soll -3 becomes fpBestellt_Soll 0 and
			// fpVerfuegt_Soll 3.
			dbConn.nonquery("UPDATE tmp_bestellt SET fpVerfuegt_Soll=-fpBestellt_Soll,fpBestellt_Soll=0,eTag=0 WHERE fpBestellt_Soll<0");
		}

		/// Befüllung der tmp_bestellt
		private void Make_TmpBestellt_HELPER_Verkaufskonsignation(string PosTypen)
		{
			// Same chunked fill as the BS helper, but for positions with bVerkaufKonsignation 1
			// and bEinkaufKonsignation 0. Every row gets eTag 0 and the same storage place. There
			// is no document-type parameter because the qualifying types are fixed in the WHERE
			// clause.
			int i = 1;
			int GROUPstep = stepBestellungArtikelPositionenID;
			// Looked up once before the loop; its ID is written as a quoted literal into every
			// chunk's SELECT as LagerplatzID.
			LagerPlatz kundenkonsignationslagerplatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);

			while (i < maxBestellungArtikelPositionenID)
			{
				// When a follow-up position in einkaufartikelpositionen points back to this order
				// position, its open quantity replaces the order position's own. A row qualifies
				// through its own document, if that is an unreceived consignment delivery note
				// with LagerbelegeErzeugen 0 or 2. It also qualifies through the follow-up
				// document, if that is an unreceived order, a delivery note with
				// LagerbelegeErzeugen 0, or an outgoing invoice with LagerbelegeErzeugen 2. The
				// variant join here is not limited by position type.
				dbConn.nonquery("INSERT INTO tmp_bestellt (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,\n" +
				                "fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)\n" +
				                "SELECT eb.BelegID AS BestellungID,bap.BestellungArtikelPositionenID,v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,\n" +
				                "ROUND(IF(eap.BestellungArtikelPositionenID IS NULL,(bap.fpMenge-bap.fpAbgerufeneMenge),(eap.fpMenge-eap.fpAbgerufeneMenge)) \n" +
				                einkaufsfaktorabfrage +
				                "," + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenangabenNKS + ") AS fpBestellt_Soll,\n" +
				                "0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,bap.StuecklisteID AS StklstPosID,\n" +
				                "\""+kundenkonsignationslagerplatz.ID+"\" AS LagerplatzID,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID,0 AS eTag\n" +
				                " FROM einkaufbeleg eb\n" +
				                " JOIN bestellungartikelpositionen bap ON eb.BelegID=bap.BestellungID\n" +
				                " LEFT JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID\n" +
				                " LEFT JOIN einkaufbeleg ebf ON ebf.BelegID=eap.BelegID\n" +
				                " LEFT JOIN varianten v ON v.VariantenID=bap.ArtikelID\n" +
				                " LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID\n" +
				                " LEFT JOIN lieferantenartikelstamm la ON la.LieferantenArtikelstammID=bap.LieferantenArtikelstammID\n" +
				                " LEFT JOIN tmp_einkauffaktor ek ON bap.EKFaktorID=ek.EKFaktorID\n" +
				                " WHERE bap.ePositionsTyp IN("+PosTypen+") AND bap.bVerkaufKonsignation = 1 AND bap.bEinkaufKonsignation = 0 AND" +
				                " (( eb.BelegTyp ="+BelegType.LieferscheinKonsi.ToString("d")+" AND bap.LagerbelegeErzeugen IN (0,2) AND eb.bWareErhalten=0)" +
				                " OR (ebf.BelegTyp ="+BelegType.Auftrag.ToString("d")+" AND ebf.bWareErhalten=0)" +
				                " OR ( ebf.BelegTyp ="+BelegType.Lieferschein.ToString("d")+" AND bap.LagerbelegeErzeugen = 0 AND ebf.bWareErhalten=0)" +
				                " OR ( ebf.BelegTyp ="+BelegType.Ausgangsrechnung.ToString("d")+" AND bap.LagerbelegeErzeugen = 2 AND ebf.bWareErhalten=0))"+sqlNurAbgeschlosseneBelege+" AND\n" +
				                " bap.BestellungArtikelPositionenID BETWEEN "+i.ToString()+" AND "+(i+GROUPstep-1).ToString()+"\n" +
				                (ArtikelAnalyse
				                  ? " AND (v.VariantenID = " + artikelID.ToString() + " OR bap.StuecklisteID IS NOT NULL)"
				                 : " ") +
				                " HAVING ABS(fpBestellt_Soll)>=1E-4 AND (VariantenID IS NOT NULL OR StklstPosID IS NOT NULL) ");
				
				i = i + GROUPstep ;
				PerformStep();
			}


			// Only when debug is set, loads the current tmp_bestellt rows into a ZephirDataTable
			// that is not kept.
			if (debug)
				new ZephirDataTable(dbConn, "SELECT * FROM tmp_bestellt");

			// From here on, the staging table, the two expansion levels and the cleanup follow the
			// same steps as in the BS helper.
			dbConn.nonquery(@"CREATE TEMPORARY TABLE IF NOT EXISTS tmp_bestellt2 SELECT * FROM tmp_bestellt WHERE FALSE");
			dbConn.nonquery(@"TRUNCATE tmp_bestellt2");			
			
			// Unlike the BS helper, a component resolves to a variant directly for Art 10, or for
			// Art 50 through the VariantenID of the matching lieferantenartikelstamm row.
			dbConn.nonquery("INSERT INTO tmp_bestellt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)\n" +
			                "SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,\n" +
			                "v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,\n" +
			                "(sp1.fpMenge * tv.fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,\n" +
			                "IF(sp1.Art=20,sp1.ArtikelID,sp1.Stklst_PosID) AS StklstPosID,\n" +
			                "sp1.LagerplatzID,IF(sp1.Art=20,-3,-2) AS RefLagerplanungID,tv.eTag\n" +
			                " FROM tmp_bestellt tv\n" +
			                " JOIN stklst_positionen sp1 ON tv.StklstPosID=sp1.StuecklistenID AND sp1.fpMenge<>0 AND sp1.ArtikelID<>-1 AND sp1.ArtikelID IS NOT NULL AND sp1.Art IN("+PosTypen+")\n" +
			                " LEFT JOIN lieferantenartikelstamm lk ON sp1.ArtikelID=lk.LieferantenArtikelstammID AND sp1.Art=50\n" +
			                " LEFT JOIN varianten v ON (v.VariantenID=sp1.ArtikelID AND sp1.Art=10)OR(lk.VariantenID=v.VariantenID AND sp1.Art=50)\n" +
			                " LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID\n" +
			                " WHERE tv.RefLagerplanungID=-1\n" +
			                (ArtikelAnalyse
			                 ? " AND (v.VariantenID = " + artikelID.ToString() + " OR sp1.Art=20)"
			                 : " ") + 
			                " HAVING (StklstPosID IS NOT NULL OR VariantenID IS NOT NULL)");

			dbConn.nonquery("INSERT INTO tmp_bestellt SELECT * FROM tmp_bestellt2");
			dbConn.nonquery("TRUNCATE tmp_bestellt2");
			
			dbConn.nonquery("INSERT INTO tmp_bestellt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)\n" +
			                "SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,\n" +
			                "v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,\n" +
			                "(sp2.fpMenge * tv.fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,\n" +
			                "sp2.Stklst_PosID AS StklstPosID,\n" +
			                "sp2.LagerplatzID,-4 AS RefLagerplanungID,tv.eTag\n" +
			                " FROM tmp_bestellt tv\n" +
			                " JOIN stklst_positionen sp2 ON tv.StklstPosID=sp2.StuecklistenID AND sp2.fpMenge<>0 AND sp2.ArtikelID<>-1 AND sp2.ArtikelID IS NOT NULL AND sp2.Art IN("+PosTypen+")\n" +
			                " LEFT JOIN lieferantenartikelstamm lk ON sp2.ArtikelID=lk.LieferantenArtikelstammID AND sp2.Art=50\n" +
			                " LEFT JOIN varianten v ON (v.VariantenID=sp2.ArtikelID AND sp2.Art=10)OR(lk.VariantenID=v.VariantenID AND sp2.Art=50)\n" +
			                " LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID\n" +
			                " WHERE tv.RefLagerplanungID=-3 AND (sp2.StuecklistenID IS NOT NULL OR v.VariantenID IS NOT NULL)" +
			                (ArtikelAnalyse
			                 ? " AND v.VariantenID = " + artikelID.ToString()
			                 : " "));
			
			dbConn.nonquery("INSERT INTO tmp_bestellt SELECT * FROM tmp_bestellt2");
			dbConn.nonquery("TRUNCATE tmp_bestellt2");
			
			// As above, the -1/-3 list rows are deleted before the -2/-4 markers are reset; then
			// zero rows are dropped and negative ordered amounts become disposed ones.
			dbConn.nonquery("DELETE FROM tmp_bestellt WHERE RefLagerplanungID IN(-1,-3)");
			dbConn.nonquery("UPDATE tmp_bestellt SET RefLagerplanungID=0 WHERE RefLagerplanungID<>0");
			dbConn.nonquery("DELETE FROM tmp_bestellt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0");
			dbConn.nonquery("UPDATE tmp_bestellt SET fpVerfuegt_Soll=-fpBestellt_Soll,fpBestellt_Soll=0,eTag=0 WHERE fpBestellt_Soll<0");
		}
		/// Befüllung der tmp_bestellt ENDE
		
		/// einzelnen Artikel aus offenen Belegen rausrechnen
		private void Make_Tmp_BV_ohne_offene_Belege()
		{
			// Calls Prepare_BestelltVerfügtAbweichnung once per quantity kind. Both return kinds
			// pass retoure as the second argument, with the EK side paired with Bestellt and the
			// VK side with Verfuegt; reserviert is paired with Verfuegt. tmpBVwoBeleg is set only
			// after all five calls return, so an exception in any call leaves it unchanged.
			Prepare_BestelltVerfügtAbweichnung("bestellt","bestellt","Bestellt","Bestellt","");
			Prepare_BestelltVerfügtAbweichnung("verfuegt","verfuegt","Verfuegt","Verfuegt","");
			Prepare_BestelltVerfügtAbweichnung("retoureek","retoure","RetoureEK","Bestellt","");
			Prepare_BestelltVerfügtAbweichnung("retourevk","retoure","RetoureVK","Verfuegt","");
			Prepare_BestelltVerfügtAbweichnung("reserviert","reserviert","Reserviert","Verfuegt","");
			
			tmpBVwoBeleg= true;
		}
		/// einzelnen Artikel aus offenen Belegen rausrechnen ENDE

		/// lagerplanung um WawiBelegPosID erweitern
		void Make_TmpDiffLagerplanung()
		{
			// tmpTable is spliced before TABLE in both DROP and CREATE, so both act on the same
			// kind of table. The result is rebuilt from scratch on every call.
			dbConn.nonquery("DROP " + tmpTable +"TABLE IF EXISTS tmp_diff_lagerplanung");
			// Each UNION ALL branch fills exactly one Soll or Ist column and puts 0 in the others,
			// in the same column order, because UNION matches columns by position. Ist sums come
			// from lagerplanung, one branch per ePlanungsTyp. Soll sums come from the temp tables:
			// tmp_reserviert and tmp_inproduktion supply their fpVerfuegt_Soll column, and
			// tmp_retoure splits into EK from fpBestellt_Soll and VK from fpVerfuegt_Soll. With
			// ArtikelAnalyse, every branch and the outer query are limited to artikelID.
			string sql = "CREATE " + tmpTable +"TABLE tmp_diff_lagerplanung ENGINE=MYISAM (\n" +
				"SELECT a.VariantenID,LagerplatzID,v.aArtikelNummer,v.aBez,\n" +
				"SUM(a.fpBestellt_Soll) AS fpBestellt_Soll,SUM(a.fpBestellt_Ist) AS fpBestellt_Ist,\n" +
				"SUM(a.fpVerfuegt_Soll) AS fpVerfuegt_Soll,SUM(a.fpVerfuegt_Ist) AS fpVerfuegt_Ist,\n" +
				"SUM(a.fpRetoureEK_Soll) AS fpRetoureEK_Soll,SUM(a.fpRetoureEK_Ist) AS fpRetoureEK_Ist,\n" +
				"SUM(a.fpRetoureVK_Soll) AS fpRetoureVK_Soll,SUM(a.fpRetoureVK_Ist) AS fpRetoureVK_Ist,\n" +
				"SUM(a.fpReserviert_Soll) AS fpReserviert_Soll,SUM(a.fpReserviert_Ist) AS fpReserviert_Ist,\n" +
				"SUM(a.fpInProduktion_Soll) AS fpInProduktion_Soll,SUM(a.fpInProduktion_Ist) AS fpInProduktion_Ist,\n" +
				"SUM(a.fpLeih_Soll) AS fpLeih_Soll,\n" +
				"WawiBelegPosID\n" +
				"FROM\n" +
				"(SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,SUM(fpMenge) AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n"+
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"WawiBelegPosID\n" +
				"FROM lagerplanung\n" +
				"WHERE ePlanungsTyp="+Buchungsart.Bestellung.ToString("d")+"\n" +
				(ArtikelAnalyse
				 ? " AND lagerplanung.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,WawiBelegPosID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,SUM(fpMenge) AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"WawiBelegPosID\n" +
				"FROM lagerplanung\n" +
				"WHERE ePlanungsTyp="+Buchungsart.Lieferung.ToString("d")+"\n" +
				(ArtikelAnalyse
				 ? " AND lagerplanung.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,WawiBelegPosID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,SUM(fpMenge) AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"WawiBelegPosID\n" +
				"FROM lagerplanung\n" +
				"WHERE ePlanungsTyp="+Buchungsart.Reservierung.ToString("d")+"\n" +
				(ArtikelAnalyse
				 ? " AND lagerplanung.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,WawiBelegPosID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,SUM(fpMenge) AS fpInProduktion_Ist,\n" +
				"WawiBelegPosID\n" +
				"FROM lagerplanung\n" +
				"WHERE ePlanungsTyp="+Buchungsart.Produktion.ToString("d")+"\n" +
				(ArtikelAnalyse
				 ? " AND lagerplanung.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,WawiBelegPosID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,SUM(fpMenge) AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"WawiBelegPosID\n" +
				"FROM lagerplanung\n" +
				"WHERE ePlanungsTyp="+Buchungsart.RetoureVK.ToString("d")+"\n" +
				(ArtikelAnalyse
				 ? " AND lagerplanung.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,WawiBelegPosID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,SUM(fpMenge) AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"WawiBelegPosID\n" +
				"FROM lagerplanung\n" +
				"WHERE ePlanungsTyp="+Buchungsart.RetoureEK.ToString("d")+"\n" +
				(ArtikelAnalyse
				 ? " AND lagerplanung.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,WawiBelegPosID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"SUM(fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"IF(BestellungArtikelPositionenID = 0,FolgePositionsID,BestellungArtikelPositionenID) AS WawiBelegPosID\n" +
				"FROM tmp_bestellt\n" +
				(ArtikelAnalyse
				 ? " WHERE tmp_bestellt.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,BestellungArtikelPositionenID,FolgePositionsID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"SUM(fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"IF(BestellungArtikelPositionenID = 0,FolgePositionsID,BestellungArtikelPositionenID) AS WawiBelegPosID\n" +
				"FROM tmp_verfuegt\n" +
				(ArtikelAnalyse
				 ? " WHERE tmp_verfuegt.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,BestellungArtikelPositionenID,FolgePositionsID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"SUM(fpVerfuegt_Soll) AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"IF(BestellungArtikelPositionenID = 0,FolgePositionsID,BestellungArtikelPositionenID) AS WawiBelegPosID\n" +
				"FROM tmp_reserviert\n" +
				(ArtikelAnalyse
				 ? " WHERE tmp_reserviert.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,BestellungArtikelPositionenID,FolgePositionsID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"0 AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"0 AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"SUM(fpVerfuegt_Soll) AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"IF(BestellungArtikelPositionenID = 0,FolgePositionsID,BestellungArtikelPositionenID) AS WawiBelegPosID\n" +
				"FROM tmp_inproduktion\n" +
				(ArtikelAnalyse
				 ? " WHERE tmp_inproduktion.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,BestellungArtikelPositionenID,FolgePositionsID\n" +
				"UNION ALL\n" +
				"SELECT VariantenID,LagerplatzID,\n" +
				"0 AS fpBestellt_Soll,0 AS fpBestellt_Ist,\n" +
				"0 AS fpVerfuegt_Soll,0 AS fpVerfuegt_Ist,\n" +
				"0 AS fpLeih_Soll,\n" +
				"0 AS fpReserviert_Soll,0 AS fpReserviert_Ist,\n" +
				"SUM(fpBestellt_Soll) AS fpRetoureEK_Soll,0 AS fpRetoureEK_Ist,\n" +
				"SUM(fpVerfuegt_Soll) AS fpRetoureVK_Soll,0 AS fpRetoureVK_Ist,\n" +
				"0 AS fpInProduktion_Soll,0 AS fpInProduktion_Ist,\n" +
				"IF(BestellungArtikelPositionenID = 0,FolgePositionsID,BestellungArtikelPositionenID) AS WawiBelegPosID\n" +
				"FROM tmp_retoure\n" +
				(ArtikelAnalyse
				 ? " WHERE tmp_retoure.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				"GROUP BY VariantenID,LagerplatzID,BestellungArtikelPositionenID,FolgePositionsID\n" +
				") a\n" +
				"JOIN varianten v ON v.VariantenID=a.VariantenID\n" +
				(ArtikelAnalyse
				 ? " WHERE v.VariantenID = " + artikelID.ToString() + " \n"
				 : " ") +
				" GROUP BY a.VariantenID,a.LagerplatzID,WawiBelegPosID\n" +
				"HAVING (ABS(fpBestellt_Soll-fpBestellt_Ist-fpLeih_Soll)>=1E-4)OR\n" +
				"(ABS(fpVerfuegt_Soll-fpVerfuegt_Ist)>=1E-4)OR\n" +
				"(ABS(fpRetoureEK_Soll-fpRetoureEK_Ist)>=1E-4)OR\n" +
				"(ABS(fpRetoureVK_Soll-fpRetoureVK_Ist)>=1E-4)OR\n" +
				"(ABS(fpReserviert_Soll-fpReserviert_Ist)>=1E-4)OR\n" +
				"(ABS(fpInProduktion_Soll-fpInProduktion_Ist)>=1E-4))";
			// Groups by variant, storage place and WawiBelegPosID. For temp-table rows,
			// WawiBelegPosID is BestellungArtikelPositionenID, or FolgePositionsID when that is 0
			// (0 and 812 give 812). The inner join to varianten drops rows whose variant is
			// missing and adds article number and name. HAVING keeps a group if any Soll/Ist pair
			// differs by at least 1E-4: Bestellt_Soll 10 against Ist 8 is kept, 10 against
			// 10.00005 is not.
			dbConn.nonquery(sql);
			// Only when debug is set, loads the result and tmp_verfuegt into ZephirDataTable
			// objects that are not kept.
			if (debug)
			{
				new ZephirDataTable(dbConn, "SELECT * FROM tmp_diff_lagerplanung");
				new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
			}
			// One progress step for the whole comparison, unlike the per-window steps of the fill
			// helpers.
			PerformStep();
		}
		/// lagerplanung um WawiBelegPosID erweitern ENDE
    }
}
