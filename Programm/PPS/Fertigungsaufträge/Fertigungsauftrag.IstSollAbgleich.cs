/*
 * Holds the quantity reconciliation, checks and loading logic of a production order, which is a
 * tree of positions under one main position (HauptPosition) and a tree of sub-orders. Load reads
 * the order row plus delivery dates from linked purchase positions and then loads the positions.
 * IstSollAbgleichUnterpositionen runs three passes in a fixed order: work steps, scrap
 * back-calculation, then materials and assemblies, each saving the main position. MengenVerrechnen
 * recalculates quantities, then creates, updates or deletes sub-orders to match the technology
 * positions. The cache flags and IsLoading it sets are shared process state that it resets at the
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using static DatabaseLibrary.Tools.Measure;
using Daten.Basis;
using Daten.Mgmt.Personal;
using Daten.Pps;
using Daten.Rewe.Fibu;
using Daten.Wawi;
using Tools;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Fertigungsaufträge.Enum;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen;
using PPS.Einrichtung;
using VerweisManager = Daten.Pps.VerweisManager;

namespace PPS.Fertigungsaufträge
{
    public partial class Fertigungsauftrag : ILockableDatensatz, IDatensatz, IDatabaseRow, ICustomizedRecord
    {
        #region Properties / Mitgliedsvariablen

        /// <summary>
        /// Depth-first, pre-order walk over all sub-orders: each child is added before its own
        /// descendants. For example, if A has children B and C and B has child D, A returns [B, D,
        /// C]. An order without sub-orders gives an empty list.
        /// </summary>
        public List<Fertigungsauftrag> GetUnteraufträgeRekursiv()
        {
            List<Fertigungsauftrag> ret = new List<Fertigungsauftrag>();

            foreach(Fertigungsauftrag oUnterauftrag in UnterAufträge)
            {
                ret.Add(oUnterauftrag);
                ret.AddRange(oUnterauftrag.GetUnteraufträgeRekursiv());
            }
            return ret;
        }

        /// <summary>
        /// ergibt true, wenn diese FA-Position Material enthält
        /// </summary>
        internal bool HasMaterial()
        {
            // Stays false only when no technology position has any material entry and no assembly
            // entry has CanEigenleistung set.
            bool hasMaterial = false;
            foreach (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition techPosition in Technologie.Positioncollection) {
                foreach(var objmat in techPosition.MaterialCollection) {
                    MaterialPosition mat = (MaterialPosition) objmat;
                    // Any single material entry on any technology position is enough, so the
                    // method returns at the first one found without looking further.
                    return true;
                }
                
                foreach (var objbau in techPosition.BaugruppenCollection) {
                    BaugruppenPosition bau = (BaugruppenPosition) objbau;
                    // Assemblies count only when they can be produced in-house; assemblies that
                    // cannot are ignored.
                    if (bau.CanEigenleistung) {
                        return true;
                    }
                }
            }
            return hasMaterial;
        }

        internal bool HasUnteraufträge()
        {
            // A filled in-memory list answers without a database round trip; only a null or empty
            // list falls through to the query.
            if (unterAufträge.IstNullOderEmpty() == false)
                return true;
            // Sub-orders point to their top order through the root column; the order's own row is
            // excluded because it may carry its own ID as root.
            string strSql = "SELECT AuftragID FROM Fertigungsauftrag " +
                "WHERE root=" + ID.ToString() + " AND auftragid != " + ID.ToString();
            using var dr = dbConn.getResultReaderEx(strSql);
            // True as soon as one matching row exists; the rows themselves are not read.
            return dr.Read();
        }

        /// <summary>
        /// Überprüft die Menge der HauptPosition eines Fertigungsauftrags.
        /// </summary>
        /// <returns>
        /// true, wenn die Hauptposition vollständig ist. Ansonsten false.
        /// </returns>
        public bool HauptPositionVollständig() {

            // Complete means the actual quantity has reached at least the planned total. For
            // example, actual 95 against planned 100 gives false, and 100 or 120 gives true.
            if (HauptPosition.IstMenge < HauptPosition.SollGesamtmenge)
                return false;

            return true;
        }

        #endregion


        #region Methoden

        /// <summary>
        /// Takes a snapshot of a work step and its resources, materials and assembly sub-positions
        /// into the old* fields before an edit, so the change history can compare against it later.
        /// LeereÄnderungsHistory clears the snapshot again.
        /// </summary>
        private void InitHistoryEintragBeiÄnderung(FertigungsauftragPosition Fap)
        {
            // Only work-step positions are recorded. For other types the earlier snapshot fields
            // are left untouched.
            if (Fap.Typ != FapTyp.Arbeitsgang)
                return;
            oldMat = new List<Unterpositionen>();
            oldBau = new List<Unterpositionen>();
            oldRes = new List<Unterpositionen>();
            // The work step itself is always recorded, even when it is not produced in-house and
            // its sub-lists stay empty.
            oldAG = new Unterpositionen {
                                     Bezeichnung = Fap.Bezeichnung,
                                     Nummer = Fap.KomponentenNummer,
                                     PosNr = Fap.PositionsNummer,
                                     Typ = PosTyp.Arbeitsgang
                                 };

            // Resources, materials and assemblies are recorded only for in-house work steps. Each
            // entry carries the work step's position number, not its own.
            if (Fap.IstEigenfertigung)
            {
                Arbeitsgang ag = Fap.TechPosition.Arbeitsgang;
                //Änderungshistory zwischen speichern
                //Ressourcen
                for (int j = 0; j < ag.Eigenleistung.Ressourcen.Count; j++)
                {
                    EigenleistungRessourcen eRes = ag.Eigenleistung.Ressourcen[j];
                    // The shared unterpos field is reused as a scratch variable for every entry
                    // added below.
                    unterpos = new Unterpositionen {
                                                 Bezeichnung = eRes.Ressource.Bezeichnung,
                                                 Nummer = eRes.Ressource.Nummer,
                                                 PosNr = Fap.PositionsNummer,
                                                 Typ = PosTyp.Ressourcen
                                             };
                    oldRes.Add(unterpos);
                }

                for (int j = 0; j < Fap.UnterPositionen.Count; j++)
                {
                    FertigungsauftragPosition oFAP = Fap.UnterPositionen[j];
                    if (oFAP.Typ == FapTyp.Material)
                    {
                        unterpos = new Unterpositionen {
                                                     Bezeichnung = oFAP.Bezeichnung,
                                                     Nummer = oFAP.KomponentenNummer,
                                                     PosNr = oFAP.PositionsNummer,
                                                     Typ = PosTyp.Material
                                                 };
                        oldMat.Add(unterpos);
                    }
                    else if(oFAP.Typ == FapTyp.Technologie)
                    {
                        unterpos = new Unterpositionen {
                                                     Bezeichnung = oFAP.Bezeichnung,
                                                     Nummer = oFAP.KomponentenNummer,
                                                     PosNr = oFAP.PositionsNummer,
                                                     Typ = PosTyp.Technologie
                                                 };
                        oldBau.Add(unterpos);
                    }
                }
            }
            // Runs for every work step once the snapshot has been taken, whether or not it is
            // in-house.
            Fap.StammtechnnologieIDauslesen();
        }

        /// <summary>
        /// Passt die Menge der Unterpositionen an.
        /// </summary>
        /// <param name="Meldungen">Liste mit Meldungen.</param>
        /// <param name="ZuProduzierendeMenge">Zu produzierende Menge.</param>
        /// <param name="Sollist">Bestimmt, ob Soll- oder Istmenge verrechnet werden soll.</param>
        /// <param name="Mitvorhandenenbdedaten">Bestimmt, ob auch vorhandene BDE-daten mit verrechnet werden sollen.</param>
        /// <param name="Bereitentnommenberücksichtigen">Bestimmt, ob Material, was schon bereitgestellt oder entnommen berücksichtigt werden soll oder nicht.</param>
        private void IstSollAbgleichArbeitsgänge(ArrayList Meldungen, WertEinheit ZuProduzierendeMenge, bool Sollist,
                                                 bool Mitvorhandenenbdedaten,
                                                 bool Bereitentnommenberücksichtigen)
        {
            //Position IstSollAbgleich - Arbeitsgang
            for (int i = 0; i < HauptPosition.UnterPositionen.Count; i++)
            {
                FertigungsauftragPosition oFertigungsauftragPosition = HauptPosition.UnterPositionen[i];
                if (oFertigungsauftragPosition.Typ == FapTyp.Arbeitsgang)
                {
                    // Only direct children of the main position of type work step are reconciled
                    // here. Their materials are handled later in
                    // IstSollAbgleichMaterialBaugruppen.
                    oFertigungsauftragPosition.IstSollAbgleich(false, Meldungen, ZuProduzierendeMenge, false, Sollist,
                                                               Mitvorhandenenbdedaten,
                                                               Bereitentnommenberücksichtigen, false);
                }
            }
            // All changes are saved once, after the whole loop, instead of per position.
            HauptPosition.Save(ID, true);
        }
        
        /// <summary>
        /// Rechnet den Schrott zurück. Sollte der Ausschuss genauso groß sein wie die Menge können die restlichen Positionen nicht mehr produziert werden.
        /// Deswegen ist es nötig den Ausschuss dann entsprechend zu verteilen. Dies passiert hier. Die FAP werden anschließend gespeichert.
        /// </summary>
        /// <param name="Sollist">Bestimmt, ob Soll- oder Istmenge verrechnet werden soll.</param>
        private void IstSollAbgleichAusschussRückrechnen(bool Sollist)
        {
            // Scrap is pushed back only when planned quantities are reconciled; with Sollist false
            // the method does nothing and saves nothing.
            if (Sollist == false)
                return;
            // Collects the work steps in the order GetPositionen yields them. Earlier indexes are
            // treated as the steps that come before later ones.
            List<FertigungsauftragPosition> arbeitsGänge = new List<FertigungsauftragPosition>();
            IEnumerator enumFap = HauptPosition.GetPositionen().GetEnumerator();
            while (enumFap.MoveNext())
            {
                if (enumFap.Current is FertigungsauftragPosition)
                {
                    FertigungsauftragPosition tmp = (FertigungsauftragPosition)enumFap.Current;
                    if (tmp.Typ == FapTyp.Arbeitsgang)
                        arbeitsGänge.Add(tmp);
                }
            }

            // Walks from the last work step back to the second. The first step is never a source
            // of scrap, because no step comes before it.
            for (int n = arbeitsGänge.Count - 1; n > 0; n--)
            {
                FertigungsauftragPosition tmp = arbeitsGänge[n];
                if (tmp.IstAusschuss.Wert <= 0)
                    continue;
                for (int k = n-1; k >= 0; k--)
                {
                    FertigungsauftragPosition tmpsub = arbeitsGänge[k];
                    // Scales the later step's scrap by the ratio of planned totals. Example: the
                    // later step plans 100 with 5 scrapped and the earlier step plans 200, giving
                    // 200 / 100 * 5 = 10.
                    WertEinheit newMenge =  tmpsub.SollGesamtmenge.Wert / tmp.SollGesamtmenge.Wert * tmp.IstAusschuss;
                    // Rounds up, so fractional scrap always needs one more whole unit. For
                    // example, 2.5 becomes 3.
                    newMenge.Wert = Math.Ceiling(newMenge.Wert);
                    // The added amount is planned + scrap − current actual, so the actual quantity
                    // ends at planned + scrap. In the example that is 200 + 10 = 210. Because the
                    // value is set rather than accumulated, the nearest later step with scrap,
                    // handled last, decides the final value.
                    tmpsub.IstMenge += new WertEinheit(tmpsub.SollGesamtmenge.Wert + newMenge.Wert - tmpsub.IstMenge.Wert, tmpsub.IstMenge.AktEinheit);
                    // Marks the position as changed so the following Save writes it.
                    tmpsub.SetModified();
                }
            }
            HauptPosition.Save(ID, true);
        }


        /// <summary>
        /// Passt die Menge der Unterpositionen der Hauptposition an. Speichern der FAP erfolgt auch.
        /// </summary>
        public void IstSollAbgleichHauptPosition()
        {
            // Reconciles the main position and its subtree with no message list and no quantity.
            // It passes the same argument positions the other callers here use for the Soll/Ist,
            // BDE and provided-material flags, all set to true.
            HauptPosition.IstSollAbgleich(false, default, null, false, true, true, true, false);
            HauptPosition.Save(ID, true);
        }

        /// <summary>
        /// Passt die Material/Baugruppen-Positionen an.
        /// </summary>
        /// <param name="Meldungen">Liste mit Meldungen.</param>
        /// <param name="ZuProduzierendeMenge">Zu produzierende Menge.</param>
        /// <param name="Sollist">Bestimmt, ob Soll- oder Istmenge verrechnet werden soll.</param>
        /// <param name="Mitvorhandenenbdedaten">Bestimmt, ob auch vorhandene BDE-daten mit verrechnet werden sollen.</param>
        /// <param name="Bereitentnommenberücksichtigen">Bestimmt, ob Material, was schon bereitgestellt oder entnommen berücksichtigt werden soll oder nicht.</param>
        private void IstSollAbgleichMaterialBaugruppen(ArrayList Meldungen, WertEinheit ZuProduzierendeMenge, bool Sollist, bool Mitvorhandenenbdedaten,
                                                       bool Bereitentnommenberücksichtigen)
        {
            // Visits the grandchildren of the main position, meaning the material and assembly
            // positions hanging under each work step.
            for (int i = 0; i < HauptPosition.UnterPositionen.Count; i++)
            {
                FertigungsauftragPosition oFertigungsauftragPosition = HauptPosition.UnterPositionen[i];
                foreach (FertigungsauftragPosition SubPosition in oFertigungsauftragPosition.GetPositionen())
                {
                    // Sub-positions of a work step that is already closed keep their quantities.
                    // The status checked is the parent work step's, not the sub-position's own.
                    if (oFertigungsauftragPosition.Status != FapStatus.Abgeschlossen)
                    {
                        // Only materials and assemblies (technology type) are reconciled; other
                        // sub-position types are skipped.
                        if (SubPosition.Typ == FapTyp.Material ||
                            SubPosition.Typ == FapTyp.Technologie)
                            SubPosition.IstSollAbgleich(false, Meldungen, ZuProduzierendeMenge,
                                                        PPSEinrichtung.GetEinrichtung().AutomatischAuslagernBeiBDE,
                                                        Sollist,
                                                        Mitvorhandenenbdedaten,
                                                        Bereitentnommenberücksichtigen, false);
                    }


                }
            }
            // Saves everything once after the loop, as the other passes do.
            HauptPosition.Save(ID, true);
        }
        
        /// <summary>
        /// Passt die Menge der Unterpositionen an.
        /// </summary>
        /// <param name="Meldungen">Liste mit Meldungen.</param>
        /// <param name="ZuProduzierendeMenge">Zu produzierende Menge.</param>
        /// <param name="Sollist">Bestimmt, ob Soll- oder Istmenge verrechnet werden soll.</param>
        /// <param name="Mitvorhandenenbdedaten">Bestimmt, ob auch vorhandene BDE-daten mit verrechnet werden sollen.</param>
        /// <param name="Bereitentnommenberücksichtigen">Bestimmt, ob Material, was schon bereitgestellt oder entnommen berücksichtigt werden soll oder nicht.</param>
        /// <param name="Materialmengenabgleichen">Bestimmt, ob Material- und Baugruppenmengen abgeglichen werden sollen.</param>
        public void IstSollAbgleichUnterpositionen(ArrayList Meldungen, WertEinheit ZuProduzierendeMenge, bool Sollist, bool Mitvorhandenenbdedaten,
                                                   bool Bereitentnommenberücksichtigen, bool Materialmengenabgleichen)
        {
            // Work steps first, so their quantities are current before the scrap pass reads them.
            IstSollAbgleichArbeitsgänge(Meldungen, ZuProduzierendeMenge, Sollist, Mitvorhandenenbdedaten,
                                        Bereitentnommenberücksichtigen);
            // The scrap pass depends on the reconciled work-step quantities, and the material pass
            // below depends on its result.
            IstSollAbgleichAusschussRückrechnen(Sollist);
            if (Materialmengenabgleichen)
            {
                // Materials get a null production quantity here, even when the caller passed one
                // for the work steps.
                IstSollAbgleichMaterialBaugruppen(Meldungen, null, Sollist, Mitvorhandenenbdedaten,
                                                  Bereitentnommenberücksichtigen);
            }
        }
        
        /// <summary>
        /// Überprüft, ob das Lagerplatz-Attribut der Haupt- und Zusatzproduktion gesetzt ist.
        /// </summary>
        /// <returns>true: Das Attribut jeder FAP wurde gesetzt. Ansonsten false.</returns>
        public bool LagerbereicheÜberprüfen()
        {
            // Without a storage location on the main position the check fails straight away,
            // regardless of the other positions.
            if (HauptPosition.Lagerplatz == null)
                return false;

            bool wurdeGesetzt = true;
            List<FapTyp> lstTyp = new List<FapTyp>();
            lstTyp.Add(FapTyp.Technologie);

            // Only technology positions are inspected, and only those flagged as additional
            // production must carry a storage location; the first one without it ends the check
            // with false.
            foreach (FertigungsauftragPosition fap in GetAllePositionen(lstTyp))
            {
                if (fap.Zusatzproduktion && fap.Lagerplatz == null)
                {
                    wurdeGesetzt = false;
                    break;
                }
            }
            return wurdeGesetzt;
        }
        /// <summary>
        /// Überprüft die vorhandenen Aufträge auf ihren Lagerbestand der Baugruppen mit modul NUR_EINKAUFSTEIL gesetzt ist.
        /// Sollte die Differenz über Null liegen wird ein Unterauftrag für die restliche Menge angelegt.
        /// </summary>
        public void LagerBestandPrüfenUndUnterauftragErstellen()
        {
            // Looks for technology positions whose assembly entry refers to the same article
            // variant and can be bought. For each one with no sub-order yet, it checks stock and
            // offers to produce the shortfall.
            foreach (FertigungsauftragPosition HAuPos in HauptPosition.GetPositionen())
            {
                TechnologiePosition techno = HAuPos.TechPosition;
                if (HAuPos.Typ == FapTyp.Technologie && techno != null)
                    foreach (BaugruppenPosition pos in techno.BaugruppenCollection)
                        if (HAuPos.WaWiArtikel != null &&
                            pos.VariantenID == HAuPos.WaWiArtikel.VariantenID &&
                            pos.CanEinkauf)
                        {
                            LagerPlatz lagerplatz = null;
                            // A position that already has a sub-order is skipped, so repeated
                            // calls do not create a second sub-order for it.
                            if (this.GetUnterAuftrag(HAuPos)==null)
                            {
                                // Storage location priority: the assembly's own location (also
                                // written onto the position), then the article's default store,
                                // then the standard store from the stock setup.
                                if (pos.LagerplatzID != 0)
                                {
                                    lagerplatz = LagerManager.GetLagerPlatz(pos.LagerplatzID);
                                    HAuPos.Lagerplatz = lagerplatz;
                                }
                                else if (HAuPos.WaWiArtikel.DefaultLager != null)
                                    lagerplatz = HAuPos.WaWiArtikel.DefaultLager;
                                else
                                    lagerplatz = LagerEinrichtung.GetEinrichtung().Standardlager;

                                List<Lagerplanung> lagerPlanungen = Lagerplanung.LoadLagerplanungen(HAuPos.WaWiArtikel.ID, HAuPos.ID);
                                Variante variante = new Variante(HAuPos.WaWiArtikel.BasisArtikel, HAuPos.WaWiArtikel.ID);
                                decimal bestand = Lagerplanung.VerfügbarerLagerbestandAnDatum(HAuPos.WaWiArtikel.ID, lagerplatz, dbConn.GetDateTime(false), 0, true, lagerPlanungen, null, true, true, true, true);
                                // Shortfall = planned total − available stock, capped at the
                                // planned total. Example with planned 50: stock 30 gives 20, stock
                                // 60 gives −10 (nothing to do), and stock −10 gives 60, capped to
                                // 50.
                                decimal bestellMenge = HAuPos.SollGesamtmenge.Wert - bestand;
                                bestellMenge = bestellMenge > HAuPos.SollGesamtmenge.Wert ? HAuPos.SollGesamtmenge.Wert : bestellMenge;
                                if (bestellMenge > 0)
                                {
                                    // The message shows the shortfall with two decimals and the
                                    // unit of the planned total.
                                    string message = Sprachtools.Translate("Die Menge von \"{0}\" im Lager: {1} reicht für die Produktion nicht aus."
                                                               + "{2}Möchten Sie die Differenz {3} {4} produzieren?", variante.Bezeichnung, lagerplatz.FullName, Environment.NewLine, bestellMenge.ToString("n2"), HAuPos.SollGesamtmenge.AktEinheit.ToString());
                                    // The dialog returns the quantity to produce; a null result
                                    // creates nothing for this position.
                                    decimal? prüfBestand = VerweisManager.Instanz.ShowPruefBestandDlg(lagerplatz, message, bestellMenge, HAuPos);
                                    if (prüfBestand != null)
                                    {
                                        // The in-house planned quantity is set to the full planned
                                        // total before the sub-order is created. The sub-order
                                        // itself gets the quantity returned by the dialog.
                                        HAuPos.SollMengeEF = HAuPos.SollGesamtmenge;
                                        Fertigungsauftrag fertigung =
                                            CreateUnterauftrag(
                                                ID,
                                                HAuPos,
                                                prüfBestand.Value,
                                                pos,
                                                AusschussNachProduktionsmenge,
                                                (int)FertigungsauftragTyp);

                                        if (fertigung != null)
                                        {
                                            fertigung.Druckoptionen = PPSEinrichtung.GetEinrichtung().FAPrintOptions.ID;
                                            // The new order must be saved before quantities are
                                            // recalculated and its own sub-orders are created, in
                                            // this order.
                                            fertigung.Save();
                                            fertigung.MengenVerrechnen(fertigung.HauptPosition, NUR_POSITIONEN_SPEICHERN);
                                            fertigung.CreateUnteraufträge(false, false);

                                            // Empties this order's in-memory sub-order list.
                                            // Afterwards HasUnteraufträge answers from the
                                            // database instead of from the list.
                                            unterAufträge?.RemoveRange(0, unterAufträge.Count);
                                        }
                                    }
                                }
                            }
                        }
            }
        }

        public void LeaveEditmode()
        {
            // The row version leaves edit mode only when the order was not loaded inside an edit
            // form; the technology leaves edit mode in both cases, if present.
            if(rowVersionInfo != null && !inEditFormGeladen)
                rowVersionInfo.LeaveEditmode();
            Technologie?.LeaveEditmode(false);
        }

        private void LeereÄnderungsHistory()
        {
            // Drops the snapshot taken by InitHistoryEintragBeiÄnderung.
            oldMat = null;
            oldBau = null;
            oldRes = null;
            oldAG = null;
        }

        /// <summary>
        /// Checks materials under work steps, and under material positions with a nonzero
        /// outside-production quantity. Each needs a supplier and at least one stock variant of its
        /// article. The first failure ends the check with false and a message; otherwise the result
        /// is true with an empty message.
        /// </summary>
        public bool LieferantenUndLagerÜberprüfen(out string Message)
        {
            List<FapTyp> lstTyp = new List<FapTyp>();
            lstTyp.Add(FapTyp.Material);
            lstTyp.Add(FapTyp.Arbeitsgang);
            Message = "";
            bool artikelOk = true;
            foreach (FertigungsauftragPosition fap in GetAllePositionen(lstTyp))
            {
                // Work steps are always checked. Material positions only when they carry an
                // outside-production quantity, otherwise their sub-materials are skipped.
                if (fap.Typ == FapTyp.Arbeitsgang || fap.SollMengeFF.Wert != 0.0M)
                {
                    foreach (FertigungsauftragPosition subfap in fap.UnterPositionen)
                    {
                        if (subfap.Typ == FapTyp.Material)
                        {
                            // A missing supplier is reported before a missing store, so a material
                            // lacking both gets only the supplier message.
                            if (string.IsNullOrEmpty(subfap.Lieferant))
                            {
                                Message = "Bitte geben Sie einen Lieferanten für " + subfap.Bezeichnung + " an.";
                                return false;
                            }

                            if (subfap.Typ != FapTyp.Arbeitsgang && subfap.WaWiArtikel.LagerVarianten.Count == 0)
                            {
                                Message = "Bitte legen Sie einen Lagerbereich für " + subfap.Bezeichnung + " an.";
                                return false;
                            }
                        }
                    }
                }
            }
            return artikelOk;
        }

        /// <summary>
        /// Lädt die FertigungsauftragPositionen in "Unterpositionen" und die automatisch vorhandenen Technologien und
        /// Arbeitsgängen in die Mitgliedsvariablen.
        /// </summary>
        /// <param name="IsDBID">Bestimmt, ob über die DB-ID (true) oder die Auftragsnummer (false) geladen wird.</param>
        private void Load(bool IsDBID)
        {
            using (UsingSpan("Fertigungsauftrag.Load", () => $"FaID {ID}")) {
                // Joins the order to its purchase document assignments so the earliest delivery
                // and due dates over all linked order lines come back on the same row.
                string strSql =
                    " SELECT f.*, min(bap.dateLieferfrist) as minDateLieferfrist, min(bap.dateFaellig2) as minDateFaellig2 " +
                    " FROM Fertigungsauftrag f " +
                    " LEFT JOIN FeAuftragBelegzuordnung fabz ON fabz.FeAuftragID = f.AuftragID " +
                    " Left JOIN einkaufbeleg e ON e.belegid=fabz.wawibelegid " +
                    " LEFT JOIN BestellungArtikelPositionen bap ON bap.BestellungArtikelPositionenID = fabz.BestellungArtikelPositionenID " +
                    " WHERE ";
                // IsDBID selects the key: the database ID, or the order number, which must already
                // be set on the object.
                if (IsDBID)
                    strSql += "f.AuftragID=" + ID.ToString();
                else
                    strSql += "f.aAuftragNummer=" + AuftragNummer.ToString();
                // Grouping by the order ID folds the joined purchase lines into one row, so the
                // MIN columns give the earliest dates. An order without linked purchase lines
                // still yields one row with null dates because of the left joins.
                strSql     += " GROUP BY f.AuftragID";
                using (var dr = dbConn.getResultReaderEx(strSql)) {
                    // No row means the order does not exist under the chosen key; the exception
                    // stops loading before any field is set.
                    if (!dr.Read()) {
                        throw new ZephirRecordNotFoundException(Sprachtools
                            .Translate("Der Fertigungsauftrag konnte nicht gefunden werden!"));
                    }

                    auftragID = dr.GetInt32("AuftragID");
                    werkbereichID = dr.GetNullsafeInt("WerkbereichID");
                    technologieID = dr.GetInt32("TechnologieID");
                    OriginalTechnologieID = dr.GetNullsafeInt("OriginalTechnologieID");

                    Sollmenge = WE.GetWertEinheit(dr, "fpSollmenge");
                    Zusatzmenge = WE.GetWertEinheit(dr, "fpZusatzmenge");
                    Art = FertigungsauftragArt.GetByID(dr.GetInt32("eArt"));
                    eStatus = FertigungsauftragStatus.GetByID(dr.GetInt32("eStatus"));
                    auftragNummer = dr.GetInt32("aAuftragNummer");
                    AngelegtAm = dr.GetZephirDate("dateAngelegt");
                    EinzusteuernBis = dr.GetZephirDate("dateEinzusteuernBis");
                    EingesteuertAm = dr.GetZephirDate("dateEingesteuert");
                    MHD = dr.GetZephirDate("dateMHD");
                    // Start and end from the scheduling lookup take precedence; the stored columns
                    // are used only when that lookup returns nothing.
                    var flsFaWennTerminiert = Daten.Pps.VerweisManager.Instanz.GetFlsFaWennTerminiert(ID);
                    if (flsFaWennTerminiert != null)
                    {
                        FaStart = flsFaWennTerminiert.FaStart;
                        FaEnde = flsFaWennTerminiert.FaEnde;
                    }
                    else
                    {
                        FaStart = !dr.IsDBNull("dateFaStart") ? dr.GetDateTime("dateFaStart") : null;
                        FaEnde = !dr.IsDBNull("dateFaEnde") ? dr.GetDateTime("dateFaEnde") : null;
                    }

                    WunschStart = dr.GetZephirDate("dateWunschStart");
                    WunschEnde = dr.GetZephirDate("dateWunschFertig");
                    FertiggestelltAm = dr.GetZephirDate("dateFertiggestellt");
                    bLohnschein = dr.GetBoolean("bLohnschein");
                    bMaterialschein = dr.GetBoolean("bMaterialschein");
                    bKooperation = dr.GetBoolean("bKooperation");
                    bDurchlauf = dr.GetBoolean("bDurchlauf");
                    bPackanweisung = dr.GetBoolean("bPackanweisung");
                    ParentFaID = dr.GetNullsafeInt("root");
                    // The tree bounds of the order are read from the lft and rgt columns.
                    left = dr.GetInt32("lft");
                    right = dr.GetInt32("rgt");
                    bArchiv = dr.GetBoolean("bArchiv");
                    bMuster = dr.GetBoolean("bMuster");
                    bLieferTerminFix = dr.GetBoolean("bFix");
                    FertigungsauftragTyp =
                        EnumWrapper.GetByID<FertigungsauftragTyp>(dr.GetInt32("bFertigungsauftragTyp"));
                    zeichnungsNummer = dr.GetString("aZeichnungsNummer");
                    vorkalkulationID = dr.GetNullsafeInt("vorkalkulationID");
                    
                    langtextID = dr.GetNullsafeInt("LangtextID");


                    AusschussStrategie = Planung.AusschussStrategie.GetByID(dr.GetInt32("eAusschussStrategie"));
                    MinSollmenge = WE.GetWertEinheit(dr, "fpMinSollmenge");

                    ParentMatPosID = dr.GetNullsafeInt("ParentFAPID");
                    ParentFapID = dr.GetNullsafeInt("ParentFAP");

                    version = dr.GetString("aVersion");
                    VersionVon = dr.GetZephirDate("dateVersionVon");

                    bez2 = dr.GetNullsafeString("aBez2");

                    iOptionen = dr.GetInt32("Optionen");
                    restriktiveBDE = dr.GetBoolean("bRestriktiveBDE");
                    mAusschuss = WE.GetWertEinheit(dr, Fenvito.Dal.Schema.Tables.Fertigungsauftrag.fpAusschuss.ColumnName);
                    // Needs the minDateLieferfrist and minDateFaellig2 aliases produced by the
                    // query above.
                    LoadLiefertermin(dr, out DateTime? lt, out DateTime? af);
                    LieferFrist = lt;
                    AngebotsFrist = af;

                    langText = new MehrsprachenText(langtextID);
                    bearbeiter = new User(dr.GetInt32("Bearbeiter"),false);
                    erstelltVonID = dr.GetInt32("ErstelltVon");
                    iDruckoption = dr.GetInt32("xDruckoption");


                }

                // Positions are loaded after the reader's using block has ended, so the reader is
                // already disposed at this point.
                PositionenLaden();
            }
        }

        /// <summary>
        /// Wenn dieser Fertigungsauftrag eine Angebotsfertigung ist werden Angebotsfrist und Liefertermin über diese Methode geladen
        /// ansonsten ist liefert dieser Methode den Liefertermin
        /// </summary>
        public static void LoadLiefertermin(IDataReaderEx Dr, out DateTime? Liefertermin, out DateTime? Angebotsfrist)
        {
            // Offer orders keep both dates apart: the earliest delivery deadline becomes the offer
            // deadline and the earliest due date becomes the delivery date, which may be null.
            if (Dr.GetInt32("bFertigungsauftragTyp") == FertigungsauftragTyp.Angebot.ID)
            {
                Angebotsfrist = Dr.GetNullableDateTime("minDateLieferfrist");
                Liefertermin = Dr.GetNullableDateTime("minDateFaellig2");
                return;
            }
            else
                Angebotsfrist = null;
            // For all other types the offer deadline is null, and the delivery date is the
            // earliest due date, or the earliest delivery deadline when no due date exists.
            Liefertermin = !Dr.IsDBNull("minDateFaellig2") ? Dr.GetNullableDateTime("minDateFaellig2") : Dr.GetNullableDateTime("minDateLieferfrist");
        }

        /// <summary>
        /// Erstellt einen vernünftig formatierten String für die Kommunikation mit der Datenbankklasse.
        /// </summary>
        /// <param name="Zeit">Erzeugt aus einem DateTime-Objekt einen für die DB si.geigneten String.</param>
        public string MakeDBDateString(DateTime Zeit)
        {
            string ret;
            // The components are joined with dashes and no zero padding. A single-digit month or
            // minute therefore stays one digit, and the string length varies.
            ret = Zeit.Year.ToString() + "-" + Zeit.Month.ToString() + "-" + Zeit.Day.ToString() + "-" +
                  Zeit.Hour.ToString() + "-" + Zeit.Minute.ToString() + "-" + Zeit.Second.ToString();
            return ret;
        }

        #region Materialentnahme

        public string MaterialentnahmeNachholen(int FapAGID, int Matposid, WertEinheit EntnahmeMenge)
        {
            // Only direct children of the main position are searched for the work step ID; deeper
            // positions are never matched.
            foreach (FertigungsauftragPosition ag in HauptPosition.UnterPositionen)
            {
                if (ag.ID == FapAGID)
                {
                    return ag.MaterialentnahmeNachholen(Matposid, EntnahmeMenge);
                }
            }
            // An ID with no matching work step gives an error text prefixed with the order's full
            // number instead of throwing.
            return VolleNummer + ": " + Sprachtools.Translate("interner Fehler: Arbeitsgang nicht gefunden");
        }

        #endregion

        /// <summary>
        /// Rechnet die Mengreneinheiten aller Positionen um. Je nach der im Vater und Kind eingestellten Mengeneinheit werden die Mengen entweder
        /// 1:1 verrechnet oder die Mengen des Kindes werden dem des Vaters angeglichen.
        /// </summary>
        /// <param name="FapParent">Der Parent der Fertigungsposition.</param>
        /// <param name="SaveArt">Bestimmt, ob die Positionen auch gespeichert werden sollen.</param>
        public void MengenVerrechnen(FertigungsauftragPosition FapParent, int SaveArt)
        {
            // Saves the previous IsLoading state so the finally block can restore it, including
            // when this call is nested inside another load.
            bool saved = IsLoading;
            try {
                IsLoading = true;
                // Turns on the database caches for work steps, variants and resources for the
                // duration of the recalculation.
                Arbeitsgang.CacheDataFromDB_Arbeitsgänge = true;
                Variante.CacheDataFromDB = true;
                RessourcenFactory.CacheDataFromDB = true;
                // Every SaveArt other than NICHT_SPEICHERN lets the internal recalculation save
                // the positions.
                MengenVerrechnenIntern(FapParent, (SaveArt != NICHT_SPEICHERN));

                
                // After recalculation, each non-main technology position is brought in line with
                // its sub-order: hidden positions lose it, existing ones are updated, and missing
                // ones are created when a quantity is needed.
                foreach (FertigungsauftragPosition currentFAP in GetAllePositionen())
                {
                    if (!currentFAP.IstHauptPosition && currentFAP.Typ == FapTyp.Technologie)
                    {
                        
                        Fertigungsauftrag auftrag = GetUnterAuftrag(currentFAP);

                        // A hidden position removes its existing sub-order, and the sub-order list
                        // is reset.
                        if (auftrag != null && currentFAP.IsHidden) //Wenn der Unterauftrag ausgeblendet ist, wird er gelöscht
                        {
                            DeleteUnteraufträge(auftrag, currentFAP);
                            ResetUnteraufträge();
                        }
                        else
                        {
                            // Sub-orders that are already released (Eingesteuert) or have no main
                            // position are left unchanged.
                            if (auftrag != null && auftrag.Status != FertigungsauftragStatus.Eingesteuert && auftrag.HauptPosition != null)
                            {
                                if (auftrag.HauptPosition != null)
                                {
                                    // The sub-order's main position takes the parent's in-house
                                    // quantity as its total and in-house quantity, with outside
                                    // production set to zero in the parent's unit. For example,
                                    // in-house 40 gives total 40, in-house 40 and outside 0.
                                    auftrag.HauptPosition.SollGesamtmenge = currentFAP.SollMengeEF;
                                    auftrag.HauptPosition.SollMengeEF = currentFAP.SollMengeEF;
                                    auftrag.HauptPosition.SollMengeFF =
                                     new WertEinheit(0.0m, currentFAP.SollGesamtmenge.AktEinheit);
                                }

                                auftrag.Sollmenge = currentFAP.SollMengeEF;
                                auftrag.MinSollmenge = currentFAP.SollMengeEF;
                                // Recurses into the sub-order with the same SaveArt, so the whole
                                // sub-order tree is recalculated.
                                auftrag.MengenVerrechnen(auftrag.HauptPosition, SaveArt);
                                // The sub-order's desired finish is set to the parent's desired
                                // start.
                                auftrag.WunschEnde = WunschStart;
                                auftrag.TechnologieGeändertWarnung = vorkalkulation != null;
                                // A sub-order whose quantity has dropped to zero is deleted
                                // instead of saved, and the loop moves to the next position.
                                if (auftrag.Sollmenge.Wert == 0.0m)
                                {
                                    DeleteUnteraufträge(auftrag, currentFAP);
                                    ResetUnteraufträge();
                                    continue;
                                }
                                auftrag.Save();
                            }
                            // A missing sub-order is created only when the position needs a
                            // nonzero in-house quantity.
                            if (auftrag == null && currentFAP.SollMengeEF.Wert != 0.0m)
                            {
                                BaugruppenPosition pos = null;


                                // Picks the assembly entry whose technology matches the position's
                                // component. If none matches, pos stays null and is passed on as
                                // null.
                                foreach (BaugruppenPosition tmppos in currentFAP.TechPosition.BaugruppenCollection)
                                {
                                    if (currentFAP.KomponentenID == tmppos.TechnologieID)
                                    {
                                        pos = tmppos;
                                        break;
                                    }
                                }
                                Fertigungsauftrag unterAuftrag = CreateUnterauftrag(ID ,currentFAP, currentFAP.SollMengeEF.Wert,
                                                          pos,
                                                          AusschussNachProduktionsmenge,
                                                          (int)FertigungsauftragTyp);

                                if (unterAuftrag != null)
                                {
                                    unterAuftrag.Druckoptionen = PPSEinrichtung.GetEinrichtung().FAPrintOptions.ID;
                                    unterAuftrag.Save();
                                    // The new sub-order is saved, recalculated and given its own
                                    // sub-orders, in this order.
                                    unterAuftrag.MengenVerrechnen(unterAuftrag.HauptPosition, SaveArt);
                                    
                                    unterAuftrag.CreateUnteraufträge(false, false);

                                    // Empties this order's in-memory sub-order list after the
                                    // creation.
                                    unterAufträge?.RemoveRange(0, unterAufträge.Count);
                                }
                            }
                        }
                    }
                }
      
            } finally {        
                // IsLoading gets its earlier value back, while the three cache flags are always
                // left false afterwards, also after the nested calls on sub-orders above.
                IsLoading = saved;
                RessourcenFactory.CacheDataFromDB = false;
                Variante.CacheDataFromDB = false;
                Arbeitsgang.CacheDataFromDB_Arbeitsgänge = false;
            }
        }

        #endregion
    }
}
