/*
 * Saves a production order and its dependent data inside one database transaction, and rebuilds
 * orders from their technology. Save optionally rebuilds a technology copy first, then writes the
 * order row, its positions and document assignments, optionally its sub-orders, and the technology
 * flags, and commits. Only after that does it reload and notify VerweisManager. Synchronisieren
 * and SynchronisiereUnterauftrag replace an order's content with a technology through
 * TechnologieÜbernehmen and UebernahmeBaugruppe. SchreibeHistoryEintragBeiÄnderung compares the
 * snapshot lists oldRes, oldMat, oldBau and oldAG with a position's current state and logs the
 * differences.
 */
using System;
using System.Collections.Generic;
using WindowsControlLibrary.Interfaces;
using DatabaseLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Globalization;
using Daten;
using System.Data;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using DatabaseLibrary.Tools;
using PPS.Konstanten;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel.Lagerverwaltung;
using Fenvito.Dal.Schema;
using History = PPS.Planung.Technologien.Logging.History;

namespace PPS.Fertigungsaufträge
{
    public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
    {
        /// <summary>
        /// Reload calls Load(true) after commit. Saveua saves every sub-order recursively. SavePos
        /// forces PositionenSichern for existing orders. FaListAktualisieren is passed on to
        /// HandleFaFormular_ReturnForm. Any failure rolls the transaction back and is rethrown as
        /// an ApplicationException with a translated message.
        /// </summary>
        public void Save(bool Reload, bool Saveua, bool SavePos, bool FaListAktualisieren)
        {
            // The span covers the whole save, including the reload and the notification after
            // commit; the lambda only builds the detail text with the ID and the four flags.
            using (Measure.UsingSpan("Fertigungsauftrag.Save", () => $@"ID: {this.ID}, Reload: {Reload}, Saveua: {Saveua}, SavePos: {SavePos}, FaListAktualisieren: {FaListAktualisieren}"))
            {
                try
                {
                    // Reset to false in the finally block, so it stays true only while this save
                    // runs, whether it succeeds or fails.
                    CacheEigenleistungen = true;
                    LagerPlatz hlagerplatz = null;
                    // Art is captured before CreateFertigungsauftrag may rebuild the order, so it
                    // can be put back below when VorSynchronisation is set.
                    FertigungsauftragArt AltArt = Art;
                    // Opened before the rebuild and all writes, so the catch blocks can roll back
                    // everything. Commit happens only after the technology flags are saved.
                    dbConn.BeginTransaction_OBSOLETE();
                    // Technology copies: a new order keeps its main position's storage place
                    // across the save, and an existing one is rebuilt from the original technology
                    // first.
                    if (TechKopie)
                    {
                        if (IsNew)
                            hlagerplatz = HauptPosition.Lagerplatz;
                        else
                        {
                            try
                            {
                                // Counts Technologie rows with the same TechnologieNummer and
                                // KopieNummer 0. A count above zero means the original still
                                // exists, so the rebuild can go ahead.
                                if (int.Parse(dbConn.gettext(string.Concat("SELECT COUNT(*) FROM ", Tables.Technologie.TableName, " WHERE ", Tables.Technologie.aTechnologieNummer.ColumnName, " = @TechnologieNummer", " AND ", Tables.Technologie.KopieNummer.ColumnName, " = 0"), new Parameter("TechnologieNummer", Technologie.TechnologieNummer))) > 0)
                                {
                                    // Rebuilds without a progress bar and with the remaining flags
                                    // false. The rebuild runs inside the open transaction, so a
                                    // later failure rolls its writes back too.
                                    CreateFertigungsauftrag(new Technologie(OriginalTechnologieID), false, false, false);
                                }
                                else
                                {
                                    // Rethrown by the inner catch, then caught by the outer
                                    // general catch, which rolls back and wraps it in the "Fehler
                                    // beim Sichern" message.
                                    throw new ApplicationException(Sprachtools.Translate("Synchronisieren ist nicht möglich. Die Originaltechnologie existiert nicht mehr."));
                                }
                            }
                            catch (ApplicationException)
                            {
                                throw;
                            }
                        }
                    }
                    // Restores the type captured before the rebuild, then clears the flag so later
                    // saves do not restore it again.
                    if (VorSynchronisation)
                        Art = AltArt;
                    VorSynchronisation = false;
                    if (IsNew)
                    {
                        // The creation date comes from the connection's GetDateTime, not from the
                        // local clock.
                        AngelegtAm = new ZephirDate(dbConn.GetDateTime());
                        // Puts back the storage place captured before the rebuild.
                        if (TechKopie)
                            HauptPosition.Lagerplatz = hlagerplatz;
                    }
                    // The language text must exist and be saved before the row is written, because
                    // its ID goes into the LangtextID column.
                    if (langText == null)
                    {
                        langText = new MehrsprachenText(true);
                    }
                    langText.Save();
                    langtextID = langText.ID;
                    // If saving did not persist the text, a fresh text replaces it. The row then
                    // gets the replacement's ID, because the parameter below reads langText.ID.
                    if (!langText.IsSaved())
                    {
                        langText = new MehrsprachenText(true);
                        langtextID = langText.ID;
                    }
                    // Archiving runs before the parameters are built, so the bArchiv value written
                    // reflects it.
                    if (bArchiv) Archivieren();
                    // Scrap defaults to the target quantity's unit, so fpAusschussWE below always
                    // has a unit to read. For example, a target in kg with no scrap object gives a
                    // scrap object in kg.
                    if (mAusschuss == null) mAusschuss = new WertEinheit(Sollmenge.AktEinheit);
                    if (mAusschuss.AktEinheit == null) mAusschuss.AktEinheit = Sollmenge.AktEinheit;
                    // One parameter set serves both insert and update. Parent IDs of 0 or less are
                    // written as DBNull: ParentFaID 0 gives a NULL Root column, 17 gives 17. An
                    // OriginalTechnologieID of 0 is written as null.
                    Parameter[] ob = new Parameter[]
                    {
                        new Parameter(Tables.Fertigungsauftrag.TechnologieID.ColumnName, technologieID),
                        new Parameter(Tables.Fertigungsauftrag.WerkbereichID.ColumnName, DbTools.NullSafeID(werkbereichID)),
                        new Parameter(Tables.Fertigungsauftrag.fpSollmenge.ColumnName, Sollmenge.Wert),
                        new Parameter(Tables.Fertigungsauftrag.fpSollmengeWE.ColumnName, Sollmenge.AktEinheit.ID),
                        new Parameter(Tables.Fertigungsauftrag.fpZusatzmenge.ColumnName, Zusatzmenge.Wert),
                        new Parameter(Tables.Fertigungsauftrag.fpZusatzmengeWE.ColumnName, Zusatzmenge.AktEinheit.ID),
                        new Parameter(Tables.Fertigungsauftrag.eArt.ColumnName, Art),
                        new Parameter(Tables.Fertigungsauftrag.eStatus.ColumnName, eStatus),
                        new Parameter(Tables.Fertigungsauftrag.aAuftragNummer.ColumnName, auftragNummer),
                        new Parameter(Tables.Fertigungsauftrag.dateAngelegt.ColumnName, AngelegtAm),
                        new Parameter(Tables.Fertigungsauftrag.dateEinzusteuernBis.ColumnName, EinzusteuernBis),
                        new Parameter(Tables.Fertigungsauftrag.dateEingesteuert.ColumnName, EingesteuertAm),
                        new Parameter(Tables.Fertigungsauftrag.dateFaEnde.ColumnName, FaEnde),
                        new Parameter(Tables.Fertigungsauftrag.dateFaStart.ColumnName, FaStart),
                        new Parameter(Tables.Fertigungsauftrag.dateMHD.ColumnName, MHD),
                        new Parameter(Tables.Fertigungsauftrag.dateWunschStart.ColumnName, WunschStart),
                        new Parameter(Tables.Fertigungsauftrag.dateWunschFertig.ColumnName, WunschEnde),
                        new Parameter(Tables.Fertigungsauftrag.dtLiefertermin.ColumnName, LieferFrist),
                        new Parameter(Tables.Fertigungsauftrag.dateFertiggestellt.ColumnName, FertiggestelltAm),
                        new Parameter(Tables.Fertigungsauftrag.bLohnschein.ColumnName, bLohnschein),
                        new Parameter(Tables.Fertigungsauftrag.bMaterialschein.ColumnName, bMaterialschein),
                        new Parameter(Tables.Fertigungsauftrag.bKooperation.ColumnName, bKooperation),
                        new Parameter(Tables.Fertigungsauftrag.bDurchlauf.ColumnName, bDurchlauf),
                        new Parameter(Tables.Fertigungsauftrag.bPackanweisung.ColumnName, bPackanweisung),
                        new Parameter(Tables.Fertigungsauftrag.Bearbeiter.ColumnName, bearbeiter.ID),
                        new Parameter(Tables.Fertigungsauftrag.ErstelltVon.ColumnName, erstelltVonID),
                        new Parameter(Tables.Fertigungsauftrag.bArchiv.ColumnName, bArchiv),
                        new Parameter(Tables.Fertigungsauftrag.bMuster.ColumnName, bMuster),
                        new Parameter(Tables.Fertigungsauftrag.bFix.ColumnName, bLieferTerminFix),
                        new Parameter(Tables.Fertigungsauftrag.bRestriktiveBDE.ColumnName, restriktiveBDE),
                        new Parameter(Tables.Fertigungsauftrag.bFertigungsauftragTyp.ColumnName, (int)FertigungsauftragTyp),
                        new Parameter(Tables.Fertigungsauftrag.dateVersionVon.ColumnName, VersionVon),
                        new Parameter(Tables.Fertigungsauftrag.aVersion.ColumnName, version),
                        new Parameter(Tables.Fertigungsauftrag.aBez2.ColumnName, bez2),
                        new Parameter(Tables.Fertigungsauftrag.aZeichnungsNummer.ColumnName, zeichnungsNummer),
                        new Parameter(Tables.Fertigungsauftrag.VorkalkulationID.ColumnName, vorkalkulationID),
                        new Parameter(Tables.Fertigungsauftrag.LangtextID.ColumnName, langText.ID),
                        new Parameter(Tables.Fertigungsauftrag.eAusschussStrategie.ColumnName, AusschussStrategie),
                        new Parameter(Tables.Fertigungsauftrag.xDruckoption.ColumnName, iDruckoption),
                        new Parameter(Tables.Fertigungsauftrag.Optionen.ColumnName, iOptionen),
                        new WertParameter(Tables.Fertigungsauftrag.fpMinSollmenge.ColumnName, MinSollmenge),
                        new Parameter(Tables.Fertigungsauftrag.FAZeit.ColumnName, FAZeit.Wert),
                        new Parameter(Tables.Fertigungsauftrag.MaschZeit.ColumnName, MaschZeit.Wert),
                        new Parameter(Tables.Fertigungsauftrag.LohnZeit.ColumnName, AKZeit.Wert),
                        new Parameter(Tables.Fertigungsauftrag.fpAusschuss.ColumnName, mAusschuss.Wert),
                        new Parameter(Tables.Fertigungsauftrag.fpAusschussWE.ColumnName, mAusschuss.AktEinheit.ID),
                        new Parameter(Tables.Fertigungsauftrag.ParentFAPID.ColumnName, (ParentMatPosID > 0) ? ParentMatPosID : DBNull.Value),
                        new Parameter(Tables.Fertigungsauftrag.ParentFAP.ColumnName, (ParentFapID > 0) ? ParentFapID : DBNull.Value),
                        new Parameter(Tables.Fertigungsauftrag.Root.ColumnName, (ParentFaID > 0) ? ParentFaID : DBNull.Value),
                        new Parameter("OriginalTechnologieID", (OriginalTechnologieID != 0) ? OriginalTechnologieID : null),
                    };
                    // New orders are inserted and receive their generated auftragID. The row
                    // locker and the running number are saved only after the insert succeeds.
                    // Every position gets the new ID before PositionenSichern writes it. Existing
                    // orders are updated by AuftragID.
                    if (neu)
                    {
                        auftragID = dbConn.InsertValues_ID(Tables.Fertigungsauftrag.TableName, ob);
                        rowVersionInfo = CreateDataRowLocker();
                        laufendeNummer.Save();
                        foreach (FertigungsauftragPosition pos in GetAllePositionen())
                            pos.AuftragID = auftragID;
                    }
                    else
                        dbConn.UpdateValues(Tables.Fertigungsauftrag.TableName, Tables.Fertigungsauftrag.AuftragID.ColumnName + "=" + auftragID, ob);

                    // Both operands are evaluated, and the result is the same as a logical OR. New
                    // orders always write their positions; existing ones do so only when SavePos
                    // is true.
                    if (neu | SavePos)
                        PositionenSichern();

                    // Runs on every save, whatever the flags.
                    BelegZuordnungSichern();

                    // Each sub-order is saved with Saveua true, so the whole tree below is
                    // written. Reload and FaListAktualisieren are false, so only this outer call
                    // reloads and refreshes the list. Each nested Save still calls
                    // BeginTransaction_OBSOLETE and HandleFaFormular_ReturnForm itself.
                    if (Saveua)
                    {
                        foreach (Fertigungsauftrag ua in UnterAufträge)
                        {
                            ua.Save(false, true, SavePos, false);
                        }
                    }

                    // Keeps the technology's archive flag equal to the order's. Lot size, name and
                    // both descriptions are written in the same transaction.
                    if (Technologie != null)
                    {
                        Technologie.IstArchiviert = bArchiv;
                        Technologie.SaveArchiviertFlag();
                        Technologie.SaveLosgroesseUndBezeichnung();
                        Technologie.KurzBeschreibung.Save();
                        Technologie.LangBeschreibung.Save();
                    }
                    // The history entry for a new order is written after commit, but before the
                    // state flags below are reset.
                    dbConn.Commit_OBSOLETE();
                    if (IsNew)
                        History.SaveLogInfo(FertigungsauftragKonstanten.PROPERTYNAME_FERTIGUNGERSTELLT + " " + Sprachtools.Translate(" Auftragnr.: ") + VolleNummer, this, HistoryTables.Fertigungsauftrag);
                    // Reached only on success. After a failure the flags keep their values, so a
                    // retry still takes the insert path for a new order.
                    neu = false;
                    geaendert = false;
                    techKopie = false;
                }
                catch (ZephirDuplicateEntryException ex)
                {
                    // A duplicate number gets its own message; the original exception is kept as
                    // the inner exception.
                    dbConn.Rollback_OBSOLETE();
                    throw new ApplicationException(Sprachtools.Translate("Ein Datensatz mit der gleichen Nummer existiert bereits. Bitte prüfen Sie Ihre Eingabe."), ex);
                }
                catch (Exception ex)
                {
                    // Also handles the "Originaltechnologie existiert nicht mehr" exception from
                    // above, so that message arrives with this prefix.
                    dbConn.Rollback_OBSOLETE();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Sichern des Fertigungsauftrages: {0}", ex.Message), ex);
                }
                finally
                {
                    CacheEigenleistungen = false;
                }

                // Runs only after a successful save, because both catch blocks rethrow.
                VorSynchronisation = false;
                // Reload and notification happen outside the committed transaction, so their
                // failures do not undo the save.
                if (Reload)
                    this.Load(true);
                Daten.Pps.VerweisManager.Instanz.HandleFaFormular_ReturnForm(auftragID, FaListAktualisieren);
            }
        }

        /// <summary>
        /// Does nothing if the position or any of the four snapshots is null, and it then also
        /// skips LeereÄnderungsHistory. Comparisons use only Bezeichnung and Nummer, so a changed
        /// PosNr alone is not reported.
        /// </summary>
        private void SchreibeHistoryEintragBeiÄnderung(FertigungsauftragPosition Fap)
        {
            if (Fap == null || oldAG == null || oldBau == null || oldMat == null || oldRes == null)
                return;
            bool hatArbeitsgangGeäendert = false;
            List<Unterpositionen> newMat = new List<Unterpositionen>();
            List<Unterpositionen> newBau = new List<Unterpositionen>();
            List<Unterpositionen> neuRes = new List<Unterpositionen>();
            // The current lists are filled only for in-house production. Resources come from the
            // work step and use the position's own number as PosNr. Material sub-positions go to
            // newMat, Technologie ones to newBau, and other types are ignored.
            if (Fap.IstEigenfertigung)
            {
                Arbeitsgang ag = Fap.TechPosition.Arbeitsgang;
                for (int i = 0; i < ag.Eigenleistung.Ressourcen.Count; i++)
                {
                    EigenleistungRessourcen newRes = ag.Eigenleistung.Ressourcen[i];
                    unterpos = new Unterpositionen();
                    unterpos.Bezeichnung = newRes.Ressource.Bezeichnung;
                    unterpos.Nummer = newRes.Ressource.Nummer;
                    unterpos.PosNr = Fap.PositionsNummer;
                    unterpos.Typ = PosTyp.Ressourcen;
                    neuRes.Add(unterpos);
                }
                for (int i = 0; i < Fap.UnterPositionen.Count; i++)
                {
                    FertigungsauftragPosition sau = Fap.UnterPositionen[i];
                    if (sau.Typ == FapTyp.Material)
                    {
                        unterpos = new Unterpositionen();
                        unterpos.Bezeichnung = sau.Bezeichnung;
                        unterpos.Nummer = sau.KomponentenNummer;
                        unterpos.PosNr = sau.PositionsNummer;
                        unterpos.Typ = PosTyp.Material;
                        newMat.Add(unterpos);
                    }
                    else
                    {
                        if (sau.Typ == FapTyp.Technologie)
                        {
                            unterpos = new Unterpositionen();
                            unterpos.Bezeichnung = sau.Bezeichnung;
                            unterpos.Nummer = sau.KomponentenNummer;
                            unterpos.PosNr = sau.PositionsNummer;
                            unterpos.Typ = PosTyp.Technologie;
                            newBau.Add(unterpos);
                        }
                    }
                }
            }

            if (Fap.IstEigenfertigung)
            {
                // Each match removes one item from both lists. Then i and io are set to -1, and
                // break lets the outer i++ restart the scan at 0. For example, old [A,B] and new
                // [B,C] leave old [A] and new [C], which are logged as deleted and added.
                // Duplicates are paired one-for-one. oldRes is changed in place.
                for (int i = 0; i < oldRes.Count; i++)
                {
                    Unterpositionen janes = oldRes[i];
                    for (int io = 0; io < neuRes.Count; io++)
                    {
                        Unterpositionen hallo = neuRes[io];
                        if (janes.Bezeichnung == hallo.Bezeichnung && janes.Nummer == hallo.Nummer)
                        {
                            oldRes.RemoveAt(i);
                            neuRes.RemoveAt(io);
                            i = -1;
                            io = -1;
                            break;
                        }
                    }
                }
                // Items still in the old list had no partner, so each is logged as deleted.
                for (int i = 0; i < oldRes.Count; i++)
                {
                    Unterpositionen janes = oldRes[i];
                    History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG + " " + FertigungsauftragKonstanten.PROPERTYNAME_RESSOURCE + " wurde gelöscht. Res.Nr.: " + janes.Nummer + " Bezeichnung: " + "\"" + janes.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                    hatArbeitsgangGeäendert = true;
                }
                // Items still in the new list are logged as added.
                for (int i = 0; i < neuRes.Count; i++)
                {
                    Unterpositionen janes = neuRes[i];
                    if (janes != null)
                    {
                        History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG + " " + FertigungsauftragKonstanten.PROPERTYNAME_RESSOURCE + " wurde hinzugefügt. Res.Nr.: " + janes.Nummer + " Bezeichnung: " + "\"" + janes.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                        hatArbeitsgangGeäendert = true;
                    }
                }

                // Same pairing for material, using the oldMat snapshot, which is also changed in
                // place.
                for (int i = 0; i < oldMat.Count; i++)
                {
                    Unterpositionen janes = oldMat[i];
                    for (int io = 0; io < newMat.Count; io++)
                    {
                        Unterpositionen hallo = newMat[io];
                        if (janes.Bezeichnung == hallo.Bezeichnung && janes.Nummer == hallo.Nummer)
                        {
                            oldMat.RemoveAt(i);
                            newMat.RemoveAt(io);
                            i = -1;
                            io = -1;
                            break;
                        }
                    }
                }
                for (int i = 0; i < oldMat.Count; i++)
                {
                    Unterpositionen janes = oldMat[i];
                    // Material entries also record the position number from the snapshot.
                    History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG + " " + FertigungsauftragKonstanten.PROPERTYNAME_MATERIAL + " wurde gelöscht. Mat.Nr.: " + janes.Nummer + " Pos.Nr.: " + janes.PosNr + " Bezeichnung: " + "\"" + janes.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                    hatArbeitsgangGeäendert = true;
                }
                for (int i = 0; i < newMat.Count; i++)
                {
                    Unterpositionen janes = newMat[i];
                    if (janes != null)
                    {
                        History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG + " " + FertigungsauftragKonstanten.PROPERTYNAME_MATERIAL + " wurde hinzugefügt. Mat.Nr.: " + janes.Nummer + " Pos.Nr.: " + janes.PosNr + " Bezeichnung: " + "\"" + janes.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                        hatArbeitsgangGeäendert = true;
                    }
                }

                // Same pairing for assemblies; null entries in newBau are skipped rather than
                // compared.
                for (int i = 0; i < oldBau.Count; i++)
                {
                    Unterpositionen janes = oldBau[i];
                    for (int io = 0; io < newBau.Count; io++)
                    {
                        Unterpositionen hallo = newBau[io];
                        if (hallo != null)
                            if (janes.Nummer == hallo.Nummer && janes.Bezeichnung == hallo.Bezeichnung)
                            {
                                oldBau.RemoveAt(i);
                                newBau.RemoveAt(io);
                                i = -1;
                                io = -1;
                                break;
                            }
                    }
                }
                for (int i = 0; i < oldBau.Count; i++)
                {
                    Unterpositionen janes = oldBau[i];
                    History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG + " " + FertigungsauftragKonstanten.PROPERTYNAME_BAUGRUPPE + " wurde gelöscht. Bau.Nr.: " + janes.Nummer + " Pos.Nr.: " + janes.PosNr + " Bezeichnung: " + "\"" + janes.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                    hatArbeitsgangGeäendert = true;
                }
                for (int i = 0; i < newBau.Count; i++)
                {
                    Unterpositionen janes = newBau[i];
                    if (janes != null)
                    {
                        History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_EIGENLEISTUNG + " " + FertigungsauftragKonstanten.PROPERTYNAME_BAUGRUPPE + " wurde hinzugefügt. Bau.Nr.: " + janes.Nummer + " Pos.Nr.: " + janes.PosNr + " Bezeichnung: " + "\"" + janes.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
                        hatArbeitsgangGeäendert = true;
                    }
                }
            }
            else
            {
                hatArbeitsgangGeäendert = false;
            }
            // The general "work step changed" entry, using the old work step's number, is written
            // only when no resource, material or assembly difference was logged. That includes
            // every position that is not in-house production.
            if (!hatArbeitsgangGeäendert)
                History.SaveLogInfo(VolleNummer + "   " + FertigungsauftragKonstanten.PROPERTYNAME_ARBEITSGANGGEÄNDERT + Sprachtools.Translate("wurde geändert. AG-Nr.: ") + oldAG.Nummer + Sprachtools.Translate(" Pos.Nr.: ") + oldAG.PosNr + Sprachtools.Translate(" Bezeichnung: \"") + oldAG.Bezeichnung + "\"", this, HistoryTables.Fertigungsauftrag);
            // Reached on every path except the early return above.
            LeereÄnderungsHistory();
        }

        /// <summary>
        /// Checks Technologie positions that are the main position or extra production and need
        /// serial numbers. The serial quantity must be non-zero and divide SollMengeEF evenly: 12
        /// and 4 pass, 10 and 4 fail with remainder 2. A serial quantity of 0 fails before the
        /// modulo is evaluated. The check stops at the first failure.
        /// </summary>
        public bool SeriennrMengenÜberprüfen()
        {
            bool ok = true;
            List<FapTyp> TechTypen = new List<FapTyp>();
            TechTypen.Add(FapTyp.Technologie);
            foreach (FertigungsauftragPosition fa in this.GetAllePositionen(TechTypen))
            {
                if (fa.Zusatzproduktion || fa.IstHauptPosition)
                {
                    if (fa.IstSeriennummerpflichtig)
                    {
                        if (fa.SeriennrMenge.Wert == 0 || fa.SollMengeEF.Wert % fa.SeriennrMenge.Wert != 0)
                        {
                            ok = false;
                            break;
                        }
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// Only sets the modified flag; Save clears it after a successful commit.
        /// </summary>
        public void SetModified()
        {
            this.geaendert = true;
        }

        /// <summary>
        /// With neu set, the next Save takes the insert path and writes all positions.
        /// </summary>
        internal void SetNew()
        {
            this.neu = true;
        }

        /// <summary>
        /// Rebuilds from the original technology, passing UaSynchronisieren on, then saves without
        /// reload or sub-order save. SavePos is true, so the rebuilt positions are written, and the
        /// order list is refreshed.
        /// </summary>
        public void Synchronisieren(bool ShowProgressBar, bool UaSynchronisieren)
        {
            CreateFertigungsauftrag(new Technologie(this.OriginalTechnologieID), ShowProgressBar, true, UaSynchronisieren);
            this.Save(false, false, true, true);
        }

        /// <summary>
        /// Returns false and shows a message when the sub-order's status is neither Ausgesteuert
        /// nor Erstellt, when the user cancels the dialog, or when the order cannot enter edit
        /// mode. The progress bar is suspended around every message and dialog.
        /// </summary>
        private bool SynchronisiereUnterauftrag(Fertigungsauftrag Ua, Technologie NeueTechnologie)
        {
            if (Ua.Status != FertigungsauftragStatus.Ausgesteuert && Ua.Status != FertigungsauftragStatus.Erstellt)
            {
                VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Auftrag {0} ist vom Status {1} und kann deshalb nicht synchronisert werden.", Ua.VolleNummer, Ua.Status.ToString()), Sprachtools.Translate("Synchronisation"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(null);
                return false;
            }
            // imEditmode becomes true only after QueryEditmode succeeds, so the catch filter
            // handles only an ApplicationException from QueryEditmode itself. Later
            // ApplicationExceptions propagate. LeaveEditmode runs in the finally block in every
            // case, even when QueryEditmode failed.
            bool imEditmode = false;
            try
            {
                Ua.QueryEditmode();
                imEditmode = true;
                VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                if (!Daten.Pps.VerweisManager.Instanz.ShowFertigungsauftragSynchronisierenDlg(Ua, NeueTechnologie))
                {
                    VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(null, Sprachtools.Translate("Fertigungsauftrag {0} wird synchronisiert...", Ua.VolleNummer));
                    return false;
                }
                VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(null, Sprachtools.Translate("Fertigungsauftrag {0} wird synchronisiert...", Ua.VolleNummer));
                // Disposition and scheduling are removed before the positions they were built on
                // are changed.
                Ua.DispositionManager.DispositionLöschen(false, false, false);

                Ua.TerminierungManager.TerminierungLöschen(ProgressDialogNone.Instanz, false, false);
                // Iterates backwards so deletions do not shift the indexes still to be visited.
                // Positions with SynchronisierenMitTechPos 0 are removed entirely; the others are
                // kept but lose all their children.
                for (int i = Ua.HauptPosition.UnterPositionen.Count - 1; i >= 0; i--)
                {
                    FertigungsauftragPosition pos = Ua.HauptPosition.UnterPositionen[i];
                    if (pos.SynchronisierenMitTechPos == 0)
                    {
                        Ua.PositionLöschen(pos, false);
                    }
                    else
                    {
                        for (int j = pos.UnterPositionen.Count - 1; j >= 0; j--)
                            Ua.PositionLöschen(pos.UnterPositionen[j], false);
                    }
                }
                // Must run before the assignments below, while Ua.technologie still holds the old
                // ID.
                Kalkulation.ChangeTechID(Ua.technologie.ID, NeueTechnologie.ID);
                Ua.Technologie = NeueTechnologie;
                Ua.technologieID = NeueTechnologie.ID;
                // The new technology's content is copied in and saved before the sub-orders are
                // recreated from it.
                Ua.TechnologieÜbernehmen();
                Ua.Save();
                Ua.CreateUnteraufträge(true, true);
            }
            catch (ApplicationException) when (!imEditmode)
            {
                VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Auftrag {0} wird bereits bearbeitet und kann deshalb nicht synchronisert werden.", Ua.VolleNummer), Sprachtools.Translate("Synchronisation"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                VerweisManager.Instanz.ResumeProgressbar_OBSOLETE(null);
                return false;
            }
            finally
            {
                Ua.LeaveEditmode();
            }
            return true;
        }

        /// <summary>
        /// If the main position points to a different technology, the new TechnologieID is written
        /// to the order row directly, and the old technology is then removed through
        /// DeleteFromFertigungsauftrag.
        /// </summary>
        internal void TechnologieÜbernehmen()
        {
            if (HauptPosition != null)
            {
                if (technologie.ID != HauptPosition.KomponentenID)
                {
                    Parameter FaTec = new Parameter(Tables.Fertigungsauftrag.TechnologieID.ColumnName, Technologie.ID);
                    dbConn.UpdateValues(Tables.Fertigungsauftrag.TableName, Tables.Fertigungsauftrag.AuftragID.ColumnName + " = " + ID, FaTec);

                    Technologie LTec = new Technologie(HauptPosition.KomponentenID);
                    LTec.DeleteFromFertigungsauftrag();
                }
            }
            // Drawing number, version and second description are taken from the technology's base
            // article.
            zeichnungsNummer = Technologie.BasisArtikel.Zeichnungsnummer;
            version = Technologie.BasisArtikel.Version;
            VersionVon = Technologie.BasisArtikel.VersionVon;
            bez2 = Technologie.BasisArtikel.DefaultVariante.Beschreibung;
            // The main position becomes the root: no parent, an empty position number, type
            // Technologie, and MengeGesamt as both quantities.
            if (HauptPosition == null) HauptPosition = new FertigungsauftragPosition(this);
            HauptPosition.Bezeichnung = Technologie.Bezeichnung;
            HauptPosition.KomponentenID = Technologie.ID;
            HauptPosition.SollMengeEF = MengeGesamt;
            HauptPosition.SollGesamtmenge = MengeGesamt;
            HauptPosition.OberPosition = null;
            HauptPosition.PositionsNummer = "";
            HauptPosition.Typ = FapTyp.Technologie;
            HauptPosition.DefaultLagerbereichÜbernehmen();
            // A serial quantity of 1 in the lot size's unit.
            HauptPosition.SeriennrMenge = new WertEinheit(1, Technologie.Losgröße.AktEinheit);
            TechnologieÜbernehmen(HauptPosition);
        }

        /// <summary>
        /// Positions are copied first, then quantities are calculated on them; NICHT_SPEICHERN is
        /// passed to MengenVerrechnen.
        /// </summary>
        private void TechnologieÜbernehmen(FertigungsauftragPosition OberPosition)
        {
            PositionenÜbernehmen(OberPosition);
            MengenVerrechnen(OberPosition, NICHT_SPEICHERN);
        }

        /// <summary>
        /// The text form of an order is its full number.
        /// </summary>
        public override string ToString()
        {
            return this.VolleNummer;
        }

        /// <summary>
        /// For each assembly in the parent's technology position, it first reuses a matching
        /// visible sub-position, then tries to restore a hidden deleted one, and otherwise creates
        /// a new one. Numbers step by 10 from LetzteNummer, and the last number used is returned.
        /// For example, LetzteNummer 20, parent "10" and two assemblies give "10-30" and "10-40"
        /// and return 40. A parent with an empty number gives "-30".
        /// </summary>
        private int UebernahmeBaugruppe(int LetzteNummer, FertigungsauftragPosition FapParent)
        {
            int DefaultPosNummer = LetzteNummer;
            foreach (BaugruppenPosition bauTechObj in FapParent.TechPosition.BaugruppenCollection)
            {
                DefaultPosNummer += 10;
                FertigungsauftragPosition bauFap = null;
                FapTyp FapType = FapTyp.Technologie;
                int TechID = bauTechObj.TechnologieID;
                int StammTechID = bauTechObj.StammtechnologieID;
                foreach (FertigungsauftragPosition fap in FapParent.UnterPositionen)
                {
                    // A visible sub-position matches when it has type Technologie, the same
                    // technology or the same base technology, and a unit of the same category. It
                    // loses its deletion mark and takes over the assembly's IDs; its actual
                    // quantity is converted to the assembly's unit.
                    if (fap.Typ == FapType)
                    {
                        if (fap.KomponentenID == TechID || fap.StammtechnologieID == StammTechID)
                        {
                            if (fap.SollGesamtmenge.AktEinheit.Kategorie == bauTechObj.MengeVar.AktEinheit.Kategorie)
                            {
                                fap.ZumLöschenVormerken = false;
                                if (fap.IstMenge.AktEinheit != bauTechObj.MengeVar.AktEinheit)
                                    fap.IstMenge.ConvertTo(bauTechObj.MengeVar.AktEinheit);
                                bauFap = fap;
                                bauFap.KomponentenID = TechID;
                                bauFap.StammtechnologieID = StammTechID;
                                break;
                            }
                        }
                    }
                }
                if (bauFap == null)
                {
                    // A hidden position is reused only when its deleted data points to the base
                    // technology, its unit category matches, and LöschenRückgängigTechMat
                    // succeeds. Its target quantity is converted to the assembly's unit before the
                    // restore is tried.
                    foreach (FertigungsauftragPosition fap in FapParent.VerdeckteUnterPositionen)
                    {
                        if (fap.Typ == FapType)
                        {
                            if (fap.GelöschteFAPDaten.TechnologieID == StammTechID && fap.SollGesamtmenge.AktEinheit.Kategorie == bauTechObj.MengeVar.AktEinheit.Kategorie)
                            {
                                if (fap.SollGesamtmenge.AktEinheit != bauTechObj.MengeVar.AktEinheit)
                                    fap.SollGesamtmenge.ConvertTo(bauTechObj.MengeVar.AktEinheit);
                                if (fap.LöschenRückgängigTechMat(bauTechObj))
                                {
                                    fap.ZumLöschenVormerken = false;
                                    if (fap.IstMenge.AktEinheit != bauTechObj.MengeVar.AktEinheit)
                                        fap.IstMenge.ConvertTo(bauTechObj.MengeVar.AktEinheit);
                                    bauFap = fap;
                                    bauFap.StammtechnologieID = StammTechID;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (bauFap == null)
                {
                    // No reusable position was found, so a new one is created from the assembly
                    // under the parent.
                    bauFap = new FertigungsauftragPosition(this, bauTechObj, FapParent);
                }
                // Whatever the source, the position gets the assembly's material assignment ID and
                // its new number, and is marked modified so it is saved.
                bauFap.TechPosMatZuordnungID = bauTechObj.MatZuOrdnungID;
                bauFap.PositionsNummer = FapParent.PositionsNummer + "-" + DefaultPosNummer;
                bauFap.SetModified();
            }
            return DefaultPosNummer;
        }
    }
}
