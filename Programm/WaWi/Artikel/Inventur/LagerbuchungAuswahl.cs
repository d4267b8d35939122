/*
 * Builds and saves stock transfer bookings for an inventory. Selektion is called once per chosen
 * variant, source place and target place. It fills two structures inherited from the base class:
 * ArtikelIDList, one data row per storage variant, and dictVariantenIDDict, the quantity to move
 * per variant, storage variant and target place. Save walks those structures inside a single
 * transaction, checks each variant's stock consistency first, and creates an InventurLagerbuchung
 * per single stock object up to the requested quantity, calling Inventursperre for the storage
 * variant. Auflisten reloads saved bookings, Delete removes them, and LöschenFlag clears the
 * inventory flag of the affected storage variants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Daten.Wawi.Artikel.Inventur;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Konsistenzcheck;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;

namespace WaWi.Artikel.Inventur
{
    public class LagerbuchungAuswahl : InventurAuswahl
    {
        #region  "Lagerbuchung"

        # region "Attribute"

        /// <summary>
        /// Input of the next Selektion call: the quantity to move, the variant, and the source and
        /// target location, area and place IDs. Callers set these fields before each call.
        /// </summary>
        public decimal umlagerungsmenge;
        public int ausgangsLagerOrtID;
        public int ausgangsLOBereichID;
        public int ausgangsLOPlatzID;
        public int ziellagerOrtID;
        public int zielLOBereichID;
        public int zielLOPlatzID;
        public int varianteID;
        /// <summary>
        /// Selections for numbered articles. In Save, only entries whose artikelID equals the
        /// variant and whose target place matches add their per-object quantities to what is taken
        /// from each single stock object.
        /// </summary>
        public List<ZuordnungLagerbuchungselektion> lagerbuchungsselektionsliste = new List<ZuordnungLagerbuchungselektion>();
        #endregion

        #region  "Konstruktoren"

        public LagerbuchungAuswahl()
        { }

        public LagerbuchungAuswahl(Inventur AktInventur)
          : base(AktInventur)
        { }

        #endregion

        #region  "Funktionen"

        /// <summary>
        /// Returns article number and description joined by ' / ' for the variant; used in the
        /// error message of Save when the total quantities differ.
        /// </summary>
        private string ArtikelName(Int32 VariantenID)
        {
            String Artikel = dbConn.gettext("SELECT CONCAT(aArtikelnummer, ' / ', aBez) FROM varianten WHERE VariantenID=" + VariantenID);
            return Artikel;
        }

        /// <summary>
        /// Sets the user and the connection that the other instance methods query through. Then it
        /// loads every saved booking of the inventory and appends it to inventurVarianteList, which
        /// is not cleared first.
        /// </summary>
        public void Auflisten(User User, Int32 InventurID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;

            IList ids = dbConn.getSingleColumn_Raw("SELECT InventurLagerbuchungID FROM inventurlagerbuchung WHERE InventurID=" + InventurID);
            foreach (object idValue in ids)
            {
                InventurLagerbuchung il = new InventurLagerbuchung(user, int.Parse(idValue.ToString()));
                inventurVarianteList.Add(il);
            }
        }

        /// <summary>
        /// Removes all saved bookings of the current inventory in one transaction and clears the
        /// modified flag; on failure the transaction is rolled back and the exception is thrown on.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.nonquery("DELETE FROM inventurlagerbuchung WHERE InventurID=" + AktInventur.InventurID);
                dbConn.Commit_OBSOLETE();
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Beim Löschen der Inventur müssen alle Artikel, deren Bestand in Lagervarianten und nicht inventurgesperrt sind entsperrt werden
        /// </summary>
        public static void LöschenFlag(int InvID)
        {
            // First collects the storage variants that match each booking's variant and source
            // place. After that read transaction is committed, it resets their inventory flag one
            // by one, so the updates run outside it.
            List<int> vIDs = new List<int>();
            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();
                using (IDataReaderEx odr = DbConnection.Current.getResultReaderEx("SELECT lv.LagerVarianteID FROM inventurlagerbuchung il JOIN lagervariante lv ON lv.VariantenID=il.VariantenID AND lv.LagerplatzID=il.AusgangsLOPlatzID WHERE il.InventurID=" + InvID))
                {
                    while (odr.Read())
                    {
                        vIDs.Add(odr.GetInt32("LagerVarianteID"));
                    }
                }
                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                // A read error rolls back and is reported with the inventory number; the original
                // exception is not attached to the new one.
                DbConnection.Current.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der LagerVariantenID's zur Inventur#{0} aufgetreten.", InvID));
            }

            foreach (int id in vIDs)
            {
                DbConnection.Current.UpdateValues("lagervariante", "LagerVarianteID=" + id,
                                                  new Parameter("bInventur", false));
            }
        }

        /// <summary>
        /// Returns false when the run stopped on an inconsistency or an abort, and true only after
        /// the commit.
        /// </summary>
        public bool Save(IZephirBackgroundWorker_OBSOLETE IPD)
        {
            return SaveLagerbuchung(IPD);
        }

        private bool SaveLagerbuchung(IZephirBackgroundWorker_OBSOLETE IPD)
        {
            // A progress object is required: it carries the messages, the cancel flag and the
            // result for the caller.
            if (IPD == null)
            {
                throw new ArgumentNullException("Es wurde kein ProgressDialog übergeben.");
            }
            IPD.SetMaximum(ArtikelIDList.Count);
            Int32 i = 0;          

            // Variants already reported with per-place differences between single stock objects
            // and storage variants, and variants already checked for a total difference.
            Dictionary<int, Dictionary<int, decimal>> fehlerhafteLagerungen = new Dictionary<int, Dictionary<int, decimal>>();
            List<Int32> vIDs = new List<Int32>();

            dbConn.BeginTransaction_OBSOLETE();

            // Every variant collected by Selektion is handled in turn. All bookings run in the one
            // transaction begun above, so any early return with false also discards the bookings
            // of earlier variants.
            foreach (Int32 vID in dictVariantenIDDict.Keys)
            {
                IList rowValues = null;
                Dictionary<int, Dictionary<int, decimal>> kte = dictVariantenIDDict[vID];
                Dictionary<int, decimal> lpList;
                // Numbered articles take their quantities from lagerbuchungsselektionsliste; other
                // articles are filled from the single stock objects in order.
                bool serialPflicht = Variante.Load(vID).BasisArtikel.NummernLagerpflicht;

                #region Lagerkonsistenzprüfung
                if (!vIDs.Contains(vID))
                {
                    vIDs.Add(vID);

                    // A total difference above 0.0001 stops the whole run before anything is
                    // corrected.
                    decimal mengendifferenz = Lagerkonsistenz.LEO_LV_MengenChecker(vID);
                    if (mengendifferenz > 0.0001M)
                    {
                        IPD.HideMe();
                        string artikel = ArtikelName(vID);
                        IPD.ShowMessageBox("Die Mengen in LEO und LV für VariantenID=" + vID + " sind inkonsistent!\r\n" +
                                           "Bitte starten sie zur Fehlerkorrektur die Lageranalyse (Menü: Datei/Dienste).\r\n\r\n" +
                                           "Artikel: " + artikel + "\r\nDifferenz: " + mengendifferenz.ToString("N4")
                                           , " Fehler", MessageBoxIcon.Error);
                        IPD.Cancel = true;
                        dbConn.Rollback_OBSOLETE();
                        return false;
                    }
                }
                // A per-place difference is not only reported: the run is rolled back,
                // LEO_LV_Cleaner is tried, and the run ends with false either way, so the user
                // must start the save again.
                Dictionary<int, decimal> lpDifferenzen = Lagerkonsistenz.LEO_LV_Checker(vID, 0.0001M);
                if (lpDifferenzen.Count > 0 && !fehlerhafteLagerungen.ContainsKey(vID))
                {
                    fehlerhafteLagerungen.Add(vID, lpDifferenzen);
                    IPD.HideMe();
                    string str = "";
                    foreach (KeyValuePair<int, decimal> kvp in fehlerhafteLagerungen[vID])
                    {
                        str += "\r\nLP: " + kvp.Key + " / Diff: " + kvp.Value.ToString("N4");
                    }
                    String artikel = ArtikelName(vID);
                    // The bookings already written in this run are discarded first, so the
                    // cleanup runs and is committed in a transaction of its own.
                    dbConn.Rollback_OBSOLETE();
                    if (Lagerkonsistenz.LEO_LV_Cleaner(vID) == 0)
                    {
                        IPD.ShowMessageBox("Die automatische Lagerkorrektur (LEO/LV) hat die Lagerkonsistenz erfolgreich wieder hergestellt.\r\n" +
                                           "Bitte überprüfen sie nun, ob die gewünschten Umbuchungsmengen noch zur Verfügung stehen,\r\n" +
                                           "da sich ggf. die Lagerbestände verschoben haben\r\n\r\n" +
                                           "Artikel: " + artikel + str , "Lagerkonsistenz", MessageBoxIcon.Information);
                        IPD.Cancel = true;
                        // The cleanup has committed its own transaction; any level still open is
                        // committed as well.
                        while (dbConn.InTransaction)
                        {
                            dbConn.Commit_OBSOLETE();
                        }
                    }
                    else
                    {
                        IPD.ShowMessageBox("Die automatische Lagerkorrektur (LEO/LV) konnte die Lagerkonsistenz nicht wieder herstellen.\r\n" +
                                           "Bitte starten sie zur Korrektur den Dienst 'Lageranalyse'.\r\n\r\n" +
                                           "Artikel: " + artikel + str, "Lagerkonsistenz", MessageBoxIcon.Error);
                        IPD.Cancel = true;
                        dbConn.Rollback_OBSOLETE();
                    }
                    return false;

                }
                #endregion

                decimal lbdmenge = 0.0M;
                decimal lpid_max = 0.0M;
                decimal umlagmg_max = 0.0M;
                decimal fpbestand = 0.0M;
                // The outer keys are storage variant IDs from Selektion; the inner keys are target
                // place IDs, each with the summed quantity to move there.
                foreach (int lpid in kte.Keys)
                {
                    lpList = kte[lpid];
                    if (ArtikelIDList.TryGetValue(lpid, out rowValues))
                    {
                        foreach (int i2 in lpList.Keys)
                        {                            
                            umlagmg_max = lpList[i2];
                            lbdmenge = 0.0M;
                            
                            // Columns 6 to 9 of the row from Selektion are overwritten per target
                            // with target location, area, place and quantity, so one row serves
                            // several targets. Columns 10 and 11 hold the source and the target
                            // stock.
                            rowValues[6] = LagerManager.GetLagerBereichByLagerplatzID(i2).Lager.ID;
                            rowValues[7] = LagerManager.GetLagerBereichByLagerplatzID(i2).ID;
                            rowValues[8] = i2;
                            rowValues[9] = umlagmg_max;
                            fpbestand = Convert.ToDecimal(rowValues[10]);
                            lpid_max = Convert.ToDecimal(rowValues[11]);                                                       
                            // Fills LEOList with the single stock objects of this storage variant.
                            ErmittleLEOList(lpid);
                            if (LEOList.Count > 0)
                            {
                                foreach (LagerEinzelobjekt lo in LEOList)
                                {
                                    decimal gewlmen = 0.0M;
                                    if (serialPflicht)
                                    {
                                        foreach (ZuordnungLagerbuchungselektion ll in lagerbuchungsselektionsliste)
                                        {
                                            if (ll.artikelID == vID)
                                            {
                                                foreach (ZuordnungLagerbuchungLeo ll2 in ll.leoobjektliste)
                                                {
                                                    if (ll2.LeoID == lo.ID && ll.zielLOPlatzID == i2)
                                                    {
                                                        gewlmen += ll2.Umlagerungsmenge;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Objects with zero quantity are booked only when the
                                    // inventory allows booking at zero stock.
                                    if (AktInventur.InventurBeiNullbestand || lo.Menge != 0.0M)
                                    {
                                        //Bei Nullbestand auch inventieren
                                        if (!serialPflicht || gewlmen != 0.0M)
                                        {
                                            if (!serialPflicht)
                                            {
                                                // Takes the whole object while it fits, and only the
                                                // rest otherwise. Example: moving 10 from objects of
                                                // 4, 5 and 3 books 4, 5 and 1. Once 10 are booked, a
                                                // fourth object hits the break, which also skips the
                                                // remaining objects and their progress steps.
                                                decimal liefermenge = lbdmenge + lo.Menge <= umlagmg_max ? lo.Menge : umlagmg_max - lbdmenge;
                                                if (umlagmg_max == lbdmenge)
                                                {
                                                    break;
                                                }
                                                lbdmenge += liefermenge;

                                                Inventursperre(lpid);

                                                new InventurLagerbuchung(AktInventur, lo, rowValues, liefermenge, fpbestand, lpid_max);
                                            }
                                            else
                                            {
                                                // Books the selected quantity when the object holds
                                                // at least that much (or, for negative stock, at
                                                // most that much), otherwise the object's quantity.
                                                // Example: object 5, selected 3 gives 3; object 2,
                                                // selected 3 gives 2.
                                                decimal liefmen = lo.Menge >= gewlmen && lo.Menge >= 0.0M || lo.Menge <= gewlmen && lo.Menge < 0.0M ? gewlmen : lo.Menge;

                                                Inventursperre(lpid);

                                                new InventurLagerbuchung(AktInventur, lo, rowValues, liefmen, fpbestand, lpid_max);
                                            }
                                        }
                                    }
                                    IPD.Increment(1);
                                    ++i;
                                }
                            }
                            else
                            {
                                // Without single stock objects, a booking is made from the row
                                // alone, and only when zero stock may be booked.
                                if (AktInventur.InventurBeiNullbestand)
                                {
                                    Inventursperre(lpid);

                                    new InventurLagerbuchung(AktInventur, rowValues);
                                }
                                IPD.Increment(1);
                                ++i;
                            }
                        }
                    }
                }
                // An abort is checked after each variant, so the bookings of the current and all
                // earlier variants are rolled back together.
                if (IPD.Aborted)
                {
                    dbConn.Rollback_OBSOLETE();
                    return false;
                }
            }
            dbConn.Commit_OBSOLETE();
            IPD.Result = true; //weitere Info an Callingclass
            return true;
        }

        /// <summary>
        /// When the source place is -1, the default place of the source area is used instead.
        /// </summary>
        public void Selektion()
        {
            if (ausgangsLOPlatzID == -1)
            {
                LagerBereich ausgLB = new LagerBereich(new Lager(ausgangsLagerOrtID), ausgangsLOBereichID);
                ausgangsLOPlatzID = ausgLB.DefaultLagerPlatz.ID;
            }                
            IList resultLV = new ArrayList();
            // Storage variants already flagged for an inventory are excluded, so such a variant
            // yields no row and only triggers the message below.
            resultLV = dbConn.getmore("SELECT v.VariantenID,lv.LagervarianteID, lv.fpBestand "
                                                      + "FROM lagervariante lv JOIN varianten v ON v.VariantenID=lv.VariantenID "
                                                      + "JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID "
                                                      + "WHERE lv.bInventur=0 AND lv.VariantenID=" + varianteID + " AND lp.LagerplatzID=" + ausgangsLOPlatzID);

            // Stock at the target place; it is stored only when exactly one row is found,
            // otherwise 0 is stored.
            IList resultLV2 = dbConn.getSingleColumn_Raw("SELECT lv.fpBestand "
                                                       + "FROM lagervariante lv JOIN varianten v ON v.VariantenID=lv.VariantenID "
                                                       + "JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID "
                                                       + "WHERE lv.bInventur=0 AND lv.VariantenID=" + varianteID + " AND lp.LagerplatzID=" + zielLOPlatzID);

            // The message names the last entry of lagerbuchungsselektionsliste, or nothing when
            // that list is empty.
            if (resultLV == null || resultLV.Count == 0)
            {
                //Keine Artikel auf der Selektion vorhanden
                Daten.VerweisManager.SendMessage(Sprachtools.Translate("Der Artikel '{0}' ist bereits in anderen Inventuren vorhanden.", lagerbuchungsselektionsliste != null && lagerbuchungsselektionsliste.Count > 0 ? lagerbuchungsselektionsliste[lagerbuchungsselektionsliste.Count - 1].artikelNummer + "-" + lagerbuchungsselektionsliste[lagerbuchungsselektionsliste.Count - 1].artikelBez : ""),
                                                  Sprachtools.S_Hinweis);
            }
            // Query columns are 0 variant, 1 storage variant, 2 stock. Appended are 3 to 5 source
            // location, area and place, 6 to 8 target location, area and place, 9 quantity, 10
            // stock as decimal and 11 target stock.
            foreach (IList rowList in resultLV)
            {
                int i = Convert.ToInt32(rowList[1]);
                // Only the first selection for a storage variant stores its row; later ones keep
                // that row, whose target columns Save overwrites per target anyway.
                if (!ArtikelIDList.ContainsKey(i))
                {
                    rowList.Add(ausgangsLagerOrtID);
                    rowList.Add(ausgangsLOBereichID);
                    rowList.Add(ausgangsLOPlatzID);
                    rowList.Add(ziellagerOrtID);
                    rowList.Add(zielLOBereichID);
                    rowList.Add(zielLOPlatzID);
                    rowList.Add(umlagerungsmenge);
                    rowList.Add(Convert.ToDecimal(rowList[2]));
                    if (resultLV2 != null && resultLV2.Count == 1)
                    {
                        rowList.Add(Convert.ToDecimal(resultLV2[0]));
                    }
                    else
                    {
                        rowList.Add(0);
                    }               

                    ArtikelIDList.Add(i, rowList);
                }

                // Adds the quantity under variant, storage variant and target place, summing
                // repeated selections. Example: 5 and then 3 to the same target give 8; a second
                // target place gets its own entry.
                if (dictVariantenIDDict.TryGetValue(varianteID, out Dictionary<int, Dictionary<int, decimal>> lagerPlatzIDsResDictDic))
                {
                    if (lagerPlatzIDsResDictDic.TryGetValue(i, out Dictionary<int, decimal> lagerPlatzIDsResDict))
                    {
                        if (lagerPlatzIDsResDict.TryGetValue(zielLOPlatzID, out decimal rMenge))
                        {
                            lagerPlatzIDsResDict[zielLOPlatzID] = rMenge + umlagerungsmenge;
                        }
                        else
                        {
                            lagerPlatzIDsResDict.Add(zielLOPlatzID, umlagerungsmenge);
                        }
                    }
                    else
                    {
                        lagerPlatzIDsResDict = new Dictionary<int, decimal>();
                        lagerPlatzIDsResDict.Add(zielLOPlatzID, umlagerungsmenge);
                        lagerPlatzIDsResDictDic.Add(i, lagerPlatzIDsResDict);
                    }
                }
                else
                {
                    Dictionary<int, decimal> lagerPlatzIDsResDict = new Dictionary<int, decimal>();
                    lagerPlatzIDsResDict.Add(zielLOPlatzID, umlagerungsmenge);
                    lagerPlatzIDsResDictDic = new Dictionary<int, Dictionary<int, decimal>>();
                    lagerPlatzIDsResDictDic.Add(i, lagerPlatzIDsResDict);
                    dictVariantenIDDict.Add(varianteID, lagerPlatzIDsResDictDic);
                }
            }
        }
        #endregion

        #endregion

    }
}
