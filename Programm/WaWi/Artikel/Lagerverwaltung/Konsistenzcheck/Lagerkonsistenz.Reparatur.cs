/*
 * Checks and repairs stock data for article variants, both by asking the user and by booking
 * corrections. A correction of ordered and available quantities runs inside one transaction.
 * LagerbeständeReparieren walks groups of repair options and applies each chosen repair in a fixed
 * order: stock objects, storage variants, base article, then stock movements. The stock-object and
 * storage-variant repairs go through user popups, and a cancelled popup stops the whole run.
 * Make_TmpBestellt and its helper build the temporary table tmp_bestellt from open purchase
 * positions, expand bill-of-materials positions, and in a second pass link those rows to
 * lagerplanung entries. LV_Vergleich and Make_BestelltVerfügtAbweichnung read the temporary tables
 * back as differences, and all members share dbConn and report progress through PerformStep.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using System.Diagnostics;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary;
using WaWi.Geschäftspartner;
using Tools;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public partial class Lagerkonsistenz
    {
        /// <summary>
        /// Runs Korrektur_BestelltVerfügtAbweichungen in a transaction of its own. The success flag
        /// is set only after Commit, so the finally block rolls back only when an exception
        /// escapes. No catch is present, so that exception still reaches the caller after the
        /// rollback.
        /// </summary>
        public void KorrigiereBestelltVerfügtAbweichnungen()
        {
            bool success = false;
            System.Data.IDbTransaction transaktion = dbConn.BeginTransaction_OBSOLETE();
            try
            {
                Korrektur_BestelltVerfügtAbweichungen();

                transaktion.Commit();
                success = true;
            }
            finally
            {
                if (!success)
                    transaktion.Rollback();
            }
        }

        /// <summary>
        /// Books correction movements for one variant when the movement history does not add up.
        /// First, article, stock-object and storage-variant quantities must agree. Then the
        /// expected correction must equal the sum of the deviating movements within 0.0001. Only
        /// then is one movement per deviating row booked, all in one transaction. Returns true only
        /// after a commit; every refusal is written to the trace.
        /// </summary>
        private bool KorrigiereLagerbewegung(Lagerkonsistenz.LagerRepairOptions LRO)
        {
            LagerInkonsistenzAnzeigeObjekt liao = LRO.liao;
            // Expected correction is Einlagerungen minus (Auslagerungen plus MengeArtikel).
            // Example: Einlagerungen 10, Auslagerungen 3 and MengeArtikel 5 give restBestand 8 and
            // korrektur 2.
            decimal restBestand = liao.Auslagerungen + LRO.liao.MengeArtikel;
            decimal korrektur = liao.Einlagerungen - restBestand;
            // A repair based on movements is only attempted when the article quantity equals both
            // the stock-object quantity (LEO) and the storage-variant quantity (LV). Otherwise the
            // three values are traced and nothing is booked.
            if (liao.MengeArtikel != liao.MengeLEO || liao.MengeArtikel != liao.MengeLV)
            {
                Trace.WriteLine("BA=" + liao.MengeArtikel.ToString()
                    + " / LEO=" + liao.MengeLEO.ToString()
                    + " / LV=" + liao.MengeLV.ToString());
                return false;
            }
            // Restmenge keeps the signed correction, taken before the sign is removed on the next
            // lines, so it can be compared with the signed movement sums.
            decimal Restmenge = korrektur;
            bool Einlagerung = korrektur < 0;
            if (Einlagerung) korrektur = -korrektur;
            // Rows hold the deviating movement sums per storage place (fpSumMenge, LagerPlatzID).
            // With no rows there is nothing to book against, so the method returns false.
            DatabaseLibrary.ZephirDataTable dt = Lagerkonsistenz.AbweichendeLagerbewegungen(dbConn, liao.VariantenID);
            if (dt.RowCount == 0)
                return false;
            dt.First();
            while (!dt.EOF)
            {
                // Subtracts each row's sum from the expected correction. Example: korrektur 2 with
                // rows 1.5 and 0.5 leaves Restmenge 0, so booking goes ahead.
                Restmenge -= dt.GetDecimal("fpSumMenge");
                dt.Next();
            }
            // The tolerance 0.0001 matches the 1E-4 threshold used in the SQL comparisons of this
            // class.
            if (Math.Abs(Restmenge) >= 0.0001m)
            {
                Trace.WriteLine("Restmenge=" + Restmenge.ToString());
                return false;
            }

            try
            {
                // All bookings share this transaction. Any exception from a booking is caught
                // below, traced and rolled back, so either every row is booked or none.
                dbConn.BeginTransaction_OBSOLETE();
                int LPID;
                Lagerkonsistenz.ArtikelImLager AiL = GetArtikelZuVariante(liao.VariantenID);
                dt.First();
                while (!dt.EOF)
                {
                    // Direction and amount are taken again from each row rather than from the
                    // overall correction. A negative sum such as -3 books an Einlagerung of 3, and
                    // a positive one books an Auslagerung.
                    korrektur = dt.GetDecimal("fpSumMenge");
                    Einlagerung = korrektur < 0;
                    if (Einlagerung) korrektur = -korrektur;
                    // A missing storage place becomes 0, and that value is passed to both
                    // LagerManager.GetLagerPlatz and the booking.
                    LPID = dt.GetNullsafeInt("LagerPlatzID", 0);

                    // The remaining quantity is passed as 0m, and the movement is tagged with a
                    // Bewegungsobjekt of area Lagerkorrektur. Article number and variant come from
                    // the ArtikelImLager loaded once before the loop.
                    Lagerbewegung.LagerBewegungBuchen(
                        dbConn
                        , korrektur
                        , 0m                                            // Restmenge bei der Lagerkorrektur
                        , LagerManager.GetLagerPlatz(LPID).FullName     // Name des Lagerplatzes
                        , LPID
                        , new Bewegungsobjekt("Lagerkorrektur", "", 0, 0, Bewegungsbereich.Lagerkorrektur) // Änderungs-Quellmerkmal
                        , AiL.Artikelnummer
                        , AiL.VariantenID
                        , ""
                        , ""
                        , ""
                        , ""
                        , ""
                        , Einlagerung   // Einlagern / Auslagern
                        , null
                    );
                    dt.Next();
                }
                dbConn.Commit_OBSOLETE();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Lagerkonsistenz::KorrigiereLagerbewegung");
                dbConn.Rollback_OBSOLETE();
                return false;
            }
        }

        /// <summary>
        /// Handles each LagerRepairOptions in order. Several repair kinds in LRO.lr may apply to
        /// the same option, and they run in this order: LeoAnpassen, LvAnpassen,
        /// BasisartikelAnpassen, Lbwkorrigieren. When a popup returns true, ProzessAbbruch is set.
        /// The inner break leaves the current group, and the check after the inner loop then leaves
        /// the outer loop, so the remaining options are skipped.
        /// </summary>
        public void LagerbeständeReparieren(
            List<List<Lagerkonsistenz.LagerRepairOptions>> lro
            , List<LagerInkonsistenzAnzeigeObjekt> Lbw)
        {
            Variante V;
            bool ProzessAbbruch = false;
            LagerInkonsistenzAnzeigeObjekt liao;
            foreach (List<LagerRepairOptions> LROL in lro)
            {
                foreach (Lagerkonsistenz.LagerRepairOptions LRO in LROL)
                {
                    liao = LRO.liao;

                    if (CheckIfIncludes(LRO.lr, Lagerkonsistenz.Lagerreparaturart.LeoAnpassen))
                    {
                        V = Variante.Load(liao.VariantenID);

                        // Loads every stock object of type Bestand for the variant. The number
                        // found decides whether the user edits several objects, edits one object,
                        // or a new object is created automatically.
                        LEOList leol = LagerEinzelobjekt.Suchen(V, null, null, null, null, null, null, null, null, -1m, LEOTyp.Bestand);
                        // The branches for several objects and for exactly one object differ only
                        // in the popup text. Both pass MengeLBW formatted with four decimals as
                        // the reference quantity.
                        if (leol.Count > 1)
                        {
                            if (Daten.Wawi.VerweisManager.Instanz.ShowAuswahlPopup(leol
                                , "Lagerobjektauswahl"
                                , "Bitte tragen Sie die aktuellen Mengen in die Lagerobjekte ein, " +
                                  "die korrigiert werden sollen oder löschen Sie die nicht mehr vorhandenen Lagerobjekte!"
                                , liao.MengeLBW.ToString("n4")
                                , "Artikel: " + V.Artikelnummer + " / " + V.Bezeichnung))
                            {
                                ProzessAbbruch = true;
                                break;
                            }
                        }
                        else if (leol.Count == 1)
                        {
                            if (Daten.Wawi.VerweisManager.Instanz.ShowAuswahlPopup(leol
                                , "Lagerobjektauswahl"
                                , "Bitte tragen Sie die aktuelle Menge in das Lagerobjekt ein " +
                                  "oder löschen Sie es, wenn es nicht mehr vorhandenen ist!"
                                , liao.MengeLBW.ToString("n4"), "Artikel: " + V.Artikelnummer + " / " + V.Bezeichnung))
                            {
                                ProzessAbbruch = true;
                                break;
                            }
                        }
                        else
                        {
                            // Automatisch ein LEO mit der fehlenden Menge in der Standardlagerung anlegen
                            LagerPlatz LP = V.DefaultLager;
                            // Uses the variant's default storage place, or falls back to the
                            // Standardlager of LagerEinrichtung when the variant has none.
                            if (LP == null) LP = LagerEinrichtung.GetEinrichtung().Standardlager;

                            // Creates a stock object holding MengeArtikel at the variant's EKP.
                            // This path has no popup, so it can never set ProzessAbbruch.
                            new LagerEinzelobjekt(V, LP, liao.MengeArtikel, V.EKP, false, false);
                        }
                    }

                    if (CheckIfIncludes(LRO.lr, Lagerkonsistenz.Lagerreparaturart.LvAnpassen))
                    {
                        List<LagerVariantenAnzeigeObjekt> LVL =
                            GetLagerVarianten(liao.VariantenID);
                        string msg = "Bitte tragen Sie die aktuelle Menge in das zu korrigierende Lager ein!";
                        // The && short-circuits, so the popup appears only when the variant has at
                        // least one storage variant. With none, this repair kind does nothing.
                        if (LVL.Count > 0 &&
                            Daten.Wawi.VerweisManager.Instanz.ShowAuswahlPopup(LVL, "Lagerauswahl", msg, liao.MengeLBW.ToString("n4"), ""))
                        {
                            ProzessAbbruch = true;
                            break;
                        }
                    }

                    if (CheckIfIncludes(LRO.lr, Lagerkonsistenz.Lagerreparaturart.BasisartikelAnpassen))
                    {
                        V = Variante.Load(liao.VariantenID);
                        Lagerkonsistenz.ArtikelImLager a =
                            GetArtikelZuVariante(liao.VariantenID);
                        // Corrects the base article to the total quantity summed from the
                        // variant's storage variants.
                        KorrigiereBasisartikel(V.VariantenID,
                            GetLagerMengeSummeAusLV(LRO.liao.VariantenID));
                    }

                    if (CheckIfIncludes(LRO.lr, Lagerkonsistenz.Lagerreparaturart.Lbwkorrigieren))
                    {
                        // The boolean result is not evaluated here. Reasons for a false result
                        // appear only in the trace output written by KorrigiereLagerbewegung.
                        KorrigiereLagerbewegung(LRO);
                    }
                }
                if (ProzessAbbruch) break;
            }
        }

        /// <summary>
        /// Make_ZuoTab_LV builds tmp_zuo_lv first, because the query starts from it. Each pair of
        /// variant and storage place is joined to the actual storage variant (Ist, lagervariante)
        /// and to the computed one (Soll, tmp_lagervariante).
        /// </summary>
        private ZephirDataTable LV_Vergleich(bool AbweichungenFinden)
        {
            Make_ZuoTab_LV();
            // A row counts as deviating when either side is missing or any quantity differs by at
            // least 1E-4. Missing Reserviert and Retoure values on the Ist side count as 0. When
            // AbweichungenFinden is false, NOT turns the filter around and returns the matching
            // rows instead. A row with a NULL side makes the inner condition true, so it is left
            // out of that result.
            return new ZephirDataTable(
              dbConn,
              "SELECT zuo.VariantenID,zuo.LagerplatzID,v.aArtikelnummer,v.aBez,"
             + "\nlv.fpBestellt AS fpBestellt_Ist,tlv.fpBestellt AS fpBestellt_Soll,"
             + "\nlv.fpVerfuegt AS fpVerfuegt_Ist,tlv.fpVerfuegt AS fpVerfuegt_Soll,"
             + "\nlv.fpInProduktion AS fpInProduktion_Ist,tlv.fpInProduktion AS fpInProduktion_Soll,"
             + "\nIFNULL(lv.fpReserviert,0) AS fpReserviert_Ist,tlv.fpReserviert AS fpReserviert_Soll,"
             + "\nIFNULL(lv.fpRetoureEK,0) AS fpRetoureEK_Ist,tlv.fpRetoureEK AS fpRetoureEK_Soll,"
             + "\nIFNULL(lv.fpRetoureVK,0) AS fpRetoureVK_Ist,tlv.fpRetoureVK AS fpRetoureVK_Soll,"
             + "\nlv.LagerVarianteID,tlv.LagerVarianteID AS tempLagerVarianteID"
             + "\nFROM tmp_zuo_lv zuo"
             + "\nJOIN varianten v ON zuo.VariantenID=v.VariantenID"
             + "\nLEFT JOIN lagervariante lv ON zuo.VariantenID=lv.VariantenID AND zuo.LagerplatzID=lv.LagerplatzID"
             + "\nLEFT JOIN tmp_lagervariante tlv ON zuo.VariantenID=tlv.VariantenID AND zuo.LagerplatzID=tlv.LagerplatzID"
             + "\nWHERE \n" + (AbweichungenFinden ? "" : "NOT ") + "(lv.VariantenID IS NULL OR tlv.VariantenID IS NULL OR"
             + "\nABS(lv.fpBestellt-tlv.fpBestellt)>=" + "1E-4 OR"
             + "\nABS(lv.fpVerfuegt-tlv.fpVerfuegt)>=" + "1E-4 OR"
             + "\nABS(lv.fpInProduktion-tlv.fpInProduktion)>=" + "1E-4 OR"
             + "\nABS(IFNULL(lv.fpReserviert,0)-tlv.fpReserviert)>=" + "1E-4 OR"
             + "\nABS(IFNULL(lv.fpRetoureEK,0)-tlv.fpRetoureEK)>=" + "1E-4 OR"
             + "\nABS(IFNULL(lv.fpRetoureVK,0)-tlv.fpRetoureVK)>=" + "1E-4)"
            );
        }

        /// <summary>
        /// Reads table tmp_{S0}_wo_beleg and compares its columns S1 (Soll) and S2 (Ist) for each
        /// variant. S0, S1 and S2 are inserted into the SQL text as they are. Example: S0
        /// "bestellt" reads tmp_bestellt_wo_beleg.
        /// </summary>
        private void Make_BestelltVerfügtAbweichnung(
          string S0, string S1, string S2, int Key,
            ref System.Collections.Generic.List<BestelltVerfügtAbweichnung> Result)
        {
            using (DataReaderEx reader = dbConn.getResultReaderEx(string.Format
                ("SELECT v.VariantenID,v.aArtikelnummer,v.aBez,x.{1},x.{2}"
                + "\n FROM tmp_{0}_wo_beleg x"
                + "\n JOIN varianten v on x.VariantenID=v.VariantenID", S0, S1, S2)))
            {
                // Advances the progress once per call, before any rows are read.
                PerformStep();
                while (reader.Read())
                {
                    BestelltVerfügtAbweichnung bva = new BestelltVerfügtAbweichnung();
                    bva.ArtikelID = reader.GetInt32("VariantenID");
                    bva.Artikelnummer = reader.GetString("aArtikelnummer");
                    bva.Bezeichnung = reader.GetString("aBez");
                    // Key picks which pair of properties receives the two values. There is no case
                    // 5, so Key 5 or any unlisted value fills only the article data and bva.Key.
                    switch (Key)
                    {
                        case 1:
                            bva.BestelltSoll = reader.GetDecimal(S1);
                            bva.BestelltIst = reader.GetDecimal(S2);
                            break;
                        case 2:
                            bva.VerfügtSoll = reader.GetDecimal(S1);
                            bva.VerfügtIst = reader.GetDecimal(S2);
                            break;
                        case 3:
                            bva.ReserviertSoll = reader.GetDecimal(S1);
                            bva.ReserviertIst = reader.GetDecimal(S2);
                            break;
                        case 4:
                            bva.InProduktionSoll = reader.GetDecimal(S1);
                            bva.InProduktionIst = reader.GetDecimal(S2);
                            break;
                        case 6:
                            bva.RetoureVKSoll = reader.GetDecimal(S1);
                            bva.RetoureVKIst = reader.GetDecimal(S2);
                            break;
                        case 7:
                            bva.RetoureEKSoll = reader.GetDecimal(S1);
                            bva.RetoureEKIst = reader.GetDecimal(S2);
                            break;
                        case 8:
                            bva.LeihSoll1 = reader.GetDecimal(S1);
                            bva.LeihSoll2 = reader.GetDecimal(S2);
                            break;
                    }
                    // Marks the entry LK_LP3 when the two values are equal and LK_LP otherwise.
                    // This runs for every Key.
                    bva.Key = reader.GetDecimal(S1) == reader.GetDecimal(S2) ? LK_LP3 : LK_LP;
                    Result.Add(bva);
                }
            }
        }

        /// <summary>
        /// FirstRun fills tmp_bestellt from purchase documents and creates tmp_verfuegt, then
        /// matches the two tables. A later call links the existing rows to lagerplanung entries
        /// through CheckTag and CheckTag2. Both paths set tmpBestellt and advance the progress.
        /// </summary>
        private void Make_TmpBestellt(bool FirstRun)
        {
            if (FirstRun)
            {
                Make_TmpTable("tmp_bestellt");

                // The positive list allows order document types with non-negative quantities. The
                // second list is passed as the types for which the helper accepts only negative
                // quantities.
                string BelegTypen = (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung + "," + (int)WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung;
                string BelegTypenNegativ = (Int32.MinValue + 1) + "," + (Int32.MinValue + 2);

                //
                // Auftraege, Anfragen, Leihvorgänge, Stornos
                // minus Wareneingang
                //
                Make_TmpBestellt_HELPER(bestelltPosTypen, BelegTypen, BelegTypenNegativ);
                //
                // Auftragsbestätigungen
                //
                BelegTypen = (Int32.MinValue + 2) + "," + (Int32.MinValue + 11);
                // A second source of rows for the other document-type list, read by
                // Make_TmpBestellt_HELPER_BS.
                Make_TmpBestellt_HELPER_BS(70.ToString(), BelegTypen);

                ///
                /// Inventur: In Verkaufskonsignationslager
                ///
                Make_TmpBestellt_HELPER_Verkaufskonsignation(bestelltPosTypen);
                //
                // 3. Temporärtabelle für Verfügbarkeiten erstellen
                //
                Make_TmpTable("tmp_verfuegt");
                // identische Objekte in den tmp tabellen suchen und paarweise
                // auflösen
                _Bestellt_Verfügt_abgleichen();
                // Runs after the pairwise matching, so it sees the tmp tables as reduced by
                // _Bestellt_Verfügt_abgleichen.
                _update_TmpBestellt("fpObjBestellt_Soll", "fpBestellt_Soll");
            }
            else
            {
                // Rows without stock keeping lose their storage place. The condition built by
                // Format_LagerplatzID is then formed from NULL for them.
                dbConn.nonquery("UPDATE tmp_bestellt SET LagerplatzID=NULL WHERE bBestandfuehrung=0");
                object objLagerplanungID;
                ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT * FROM tmp_bestellt");
                while (!zdt.EOF)
                {
                    if (!zdt.IsDBNull("VariantenID"))
                    {
                        // Looks for a plan entry of type 1 with the same variant, quantity
                        // (fpBestellt_Soll), storage place, document and position. getScalar
                        // yields one value, used as the LagerplanungID.
                        objLagerplanungID = dbConn.getScalar(
                            "SELECT LagerplanungID,ePlanungsTyp "
                          + "FROM lagerplanung WHERE "
                          + "ePlanungsTyp=1 AND VariantenID=" + zdt.GetInt32("VariantenID")
                          + " AND fpMenge=" + DbTools.ValueToDBValue(zdt.GetDecimal("fpBestellt_Soll"))
                          + Format_LagerplatzID(zdt.GetValue("LagerplatzID"))
                          + " AND WaWiBelegID=" + zdt.GetInt32("BestellungID")
                          + " AND WaWiBelegPosID=" + zdt.GetInt32("BestellungArtikelPositionenID"));

                        // Tags the matched plan entry with CheckTag=1 and stores its ID in the tmp
                        // row, found through PIdx.
                        if (objLagerplanungID != null)
                        {
                            dbConn.nonquery(
                                "UPDATE lagerplanung SET CheckTag=1"
                              + " WHERE LagerplanungID=" + objLagerplanungID);
                            dbConn.nonquery(
                                "UPDATE tmp_bestellt SET RefLagerplanungID="
                              + objLagerplanungID + " WHERE PIdx=" + zdt.GetInt32("PIdx"));
                        }

                        // Same lookup for type 8 using fpLeih_Soll. If both lookups match, this
                        // second one overwrites RefLagerplanungID in the tmp row.
                        objLagerplanungID = dbConn.getScalar(
                            "SELECT LagerplanungID,ePlanungsTyp "
                          + "FROM lagerplanung WHERE "
                          + "ePlanungsTyp=8 AND VariantenID=" + zdt.GetInt32("VariantenID")
                          + " AND fpMenge=" + DbTools.ValueToDBValue(zdt.GetDecimal("fpLeih_Soll"))
                          + Format_LagerplatzID(zdt.GetValue("LagerplatzID"))
                          + " AND WaWiBelegID=" + zdt.GetInt32("BestellungID")
                          + " AND WaWiBelegPosID=" + zdt.GetInt32("BestellungArtikelPositionenID"));

                        if (objLagerplanungID != null)
                        {
                            dbConn.nonquery(
                                "UPDATE lagerplanung SET CheckTag=8"
                              + " WHERE LagerplanungID=" + objLagerplanungID);
                            dbConn.nonquery(
                                "UPDATE tmp_bestellt SET RefLagerplanungID="
                              + objLagerplanungID + " WHERE PIdx=" + zdt.GetInt32("PIdx"));
                        }
                    }
                    zdt.Next();
                }
                //
                // 5. CheckTag2=1 für Bestellte Artikel in der Lagerplanung setzen
                //
                dbConn.nonquery(
                    "UPDATE lagerplanung lp,tmp_bestellt tb"
                  + "\nSET lp.CheckTag2=1"
                  + "\nWHERE lp.LagerplanungID=tb.RefLagerplanungID AND tb.fpBestellt_Soll<>0 AND tb.bBestandfuehrung=1");
                dbConn.nonquery(
                    "UPDATE lagerplanung lp,tmp_bestellt tb"
                  + "\nSET lp.CheckTag2=8"
                  + "\nWHERE lp.LagerplanungID=tb.RefLagerplanungID AND tb.fpLeih_Soll<>0 AND tb.bBestandfuehrung=1");
            }
            tmpBestellt = true;
            PerformStep();
        }

        /// <summary>
        /// Inserts open purchase positions in chunks of position IDs. Each chunk covers i to
        /// i+step-1 while i is below maxBestellungArtikelPositionenID. Example: step 1000 and max
        /// 2500 give the ranges 1–1000, 1001–2000 and 2001–3000. Bill-of-materials rows are then
        /// expanded over two levels. Finally, negative ordered quantities are turned into available
        /// quantities.
        /// </summary>
        private void Make_TmpBestellt_HELPER(
            string PosTypen, string BelegTypen, string BelegTypenNegativ)
        {
            int i = 1;
            while (i < maxBestellungArtikelPositionenID)
            {
                // fpBestellt_Soll is the absolute open quantity (fpMenge minus fpAbgerufeneMenge)
                // with einkaufsfaktorabfrage appended, rounded to MengenangabenNKS decimals. Rows
                // with a StuecklisteID get RefLagerplanungID -1 so the expansion below finds them.
                // HAVING drops quantities below 1E-4 and rows with neither a variant nor a bill of
                // materials. In article analysis, bill-of-materials rows are kept even if they
                // belong to another variant.
                string Query = string.Format(
                  "INSERT INTO tmp_bestellt (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,"
                + "\nfpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)"
                + "\nSELECT eb.BelegID AS BestellungID,bap.BestellungArtikelPositionenID,"
                + // Jeder Eintrag in einer Bestellung ist auch potentiell verfügbar
                  "v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,"
                + // Alle Artikel mit Lagerhaltung
                  "\nROUND(IF((bap.fpMenge-bap.fpAbgerufeneMenge) <0, (bap.fpMenge-bap.fpAbgerufeneMenge) * -1, (bap.fpMenge-bap.fpAbgerufeneMenge)) \n"
                + einkaufsfaktorabfrage + "," + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenangabenNKS
                + ") AS fpBestellt_Soll,"
                + "\n0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,bap.StuecklisteID AS StklstPosID,"
                + "\nbap.LagerplatzID,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID,0 AS eTag"
                + "\n FROM einkaufbeleg eb"
                + "\n JOIN bestellungartikelpositionen bap ON eb.BelegID=bap.BestellungID"
                + "\n LEFT JOIN varianten v ON v.VariantenID=bap.ArtikelID"
                + "\n LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID"
                + "\n LEFT JOIN lieferantenartikelstamm la ON la.LieferantenArtikelstammID=bap.LieferantenArtikelstammID"
                + "\n LEFT JOIN tmp_einkauffaktor ek ON bap.EKFaktorID=ek.EKFaktorID"
                + "\n WHERE bap.ePositionsTyp IN({0})"
                + " AND eb.bWareErhalten=0"
                + " AND ((eb.BelegTyp IN({1}) AND bap.fpMenge >=0)"
                + " OR (eb.BelegTyp IN({2}) AND bap.fpMenge <0) )"
                + sqlNurAbgeschlosseneBelege + " AND\n bap.BestellungArtikelPositionenID BETWEEN {3} AND {4}"
                + "\n" + (ArtikelAnalyse ? " AND (v.VariantenID = " + artikelID + " OR bap.StuecklisteID IS NOT NULL)" : " ")
                + " HAVING ABS(fpBestellt_Soll)>=" + "1E-4"
                + " AND (VariantenID IS NOT NULL OR StklstPosID IS NOT NULL) ",
                  PosTypen
                  , BelegTypen
                  , BelegTypenNegativ
                  , i
                  , (i + stepBestellungArtikelPositionenID - 1));

                dbConn.nonquery(Query);
                i += stepBestellungArtikelPositionenID;
                PerformStep();
            }

            // In debug mode the table is only loaded. The result is not kept.
            if (debug)
            {
                new ZephirDataTable(dbConn, "SELECT * FROM tmp_bestellt");
            }

            // WHERE FALSE copies the structure of tmp_bestellt without rows. TRUNCATE empties the
            // table when it already exists from an earlier call.
            dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_bestellt2 SELECT * FROM tmp_bestellt WHERE FALSE");
            dbConn.nonquery("TRUNCATE tmp_bestellt2");
            //
            // Stücklistenauflösung 1. Ebene
            //
            dbConn.nonquery(string.Format(
            "INSERT INTO tmp_bestellt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)"
            + "\nSELECT tv.BestellungID,tv.BestellungArtikelPositionenID,"
            + "\nv.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,"
            + "\n(sp1.fpMenge * tv.fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,"
            + "\nIF(sp1.Art=20,sp1.ArtikelID,sp1.Stklst_PosID) AS StklstPosID,"
            + "\nsp1.LagerplatzID,IF(sp1.Art=20,-3,-2) AS RefLagerplanungID,tv.eTag"
            + "\n FROM tmp_bestellt tv"
            + "\n JOIN stklst_positionen sp1 ON tv.StklstPosID=sp1.StuecklistenID AND sp1.fpMenge<>0 AND sp1.ArtikelID<>-1 AND sp1.ArtikelID IS NOT NULL AND sp1.Art IN({0})"
            + "\n LEFT JOIN lieferantenartikelstamm lk ON sp1.ArtikelID=lk.LieferantenArtikelstammID AND sp1.Art=50"
            + "\n LEFT JOIN varianten v ON (v.VariantenID=sp1.ArtikelID AND sp1.Art=10)OR(lk.VariantenID=v.VariantenID AND sp1.Art=50)"
            + "\n LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID"
            + "\n WHERE tv.RefLagerplanungID=-1"
            + "\n" + (ArtikelAnalyse ? " AND (v.VariantenID = " + artikelID + " OR sp1.Art=20)" : " ")
            + " HAVING (StklstPosID IS NOT NULL OR VariantenID IS NOT NULL)"
            , PosTypen));

            // New rows are staged in tmp_bestellt2 and copied afterwards, so no INSERT selects
            // from the table it writes to.
            dbConn.nonquery("INSERT INTO tmp_bestellt SELECT * FROM tmp_bestellt2");
            dbConn.nonquery("TRUNCATE tmp_bestellt2");
            //
            // Stücklistenauflösung 2. Ebene
            //
            dbConn.nonquery(string.Format(
            "INSERT INTO tmp_bestellt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)"
            + "\nSELECT tv.BestellungID,tv.BestellungArtikelPositionenID,"
            + "\nv.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,"
            + "\n(sp2.fpMenge * tv.fpBestellt_Soll) AS fpBestellt_Soll,0 AS fpVerfuegt_Soll,0 AS fpLeih_Soll,"
            + "\nsp2.Stklst_PosID AS StklstPosID,"
            + "\nsp2.LagerplatzID,-4 AS RefLagerplanungID,tv.eTag"
            + "\n FROM tmp_bestellt tv"
            + "\n JOIN stklst_positionen sp2 ON tv.StklstPosID=sp2.StuecklistenID AND sp2.fpMenge<>0 AND sp2.ArtikelID<>-1 AND sp2.ArtikelID IS NOT NULL AND sp2.Art IN({0})"
            + "\n LEFT JOIN lieferantenartikelstamm lk ON sp2.ArtikelID=lk.LieferantenArtikelstammID AND sp2.Art=50"
            + "\n LEFT JOIN varianten v ON (v.VariantenID=sp2.ArtikelID AND sp2.Art=10)OR(lk.VariantenID=v.VariantenID AND sp2.Art=50)"
            + "\n LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID"
            + "\n WHERE tv.RefLagerplanungID=-3 AND (sp2.StuecklistenID IS NOT NULL OR v.VariantenID IS NOT NULL)"
            + (ArtikelAnalyse ? " AND v.VariantenID = " + artikelID : " ")
            , PosTypen));

            dbConn.nonquery("INSERT INTO tmp_bestellt SELECT * FROM tmp_bestellt2");
            dbConn.nonquery("TRUNCATE tmp_bestellt2");

            // Removes the header rows of bills of materials (-1 and -3), because their quantities
            // now live in the expanded component rows.
            dbConn.nonquery("DELETE FROM tmp_bestellt WHERE RefLagerplanungID IN(-1,-3)");

            // Resets the markers of expanded rows (-2, -4) to 0, so the later lagerplanung
            // matching treats every row alike.
            dbConn.nonquery("UPDATE tmp_bestellt SET RefLagerplanungID=0 WHERE RefLagerplanungID<>0");

            //
            // 4. Alle mit Bestellt=0 und Verfügt=0 entfernen
            //
            dbConn.nonquery(
                "DELETE FROM tmp_bestellt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0");

            // A negative ordered quantity becomes an available quantity. Example: fpBestellt_Soll
            // -5 becomes fpVerfuegt_Soll 5 with fpBestellt_Soll 0 and eTag 0.
            dbConn.nonquery(
                 "UPDATE tmp_bestellt SET fpVerfuegt_Soll=-fpBestellt_Soll,fpBestellt_Soll=0,eTag=0"
               + " WHERE fpBestellt_Soll<0");
        }
    }
}
