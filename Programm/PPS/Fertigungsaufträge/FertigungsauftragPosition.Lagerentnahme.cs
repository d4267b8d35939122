/*
 * Looks up the number and label of a production order position's resource or technology, books
 * material out of stock for the position, and writes production data (BDE) history entries. It
 * also reconciles actual against target quantities, moves stored quantities to the main position,
 * archives withdrawal records and reloads quantities from the database. Stock bookings raise
 * Entnahme and IstMenge and then call SichereLagerstand. Reconciliation walks the sub-positions
 * recursively. Pushing quantities to the main position runs inside a database transaction and
 * restores the in-memory values if any step throws.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using PPS.Fertigungsaufträge;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Fertigungsaufträge.Enum;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Ressourcen.Maschinen;
using PPS.Ressourcen.Mitarbeiter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Geschäftspartner;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
namespace PPS.Fertigungsaufträge
{
    public partial class FertigungsauftragPosition : ILockableDatensatz, IDatensatz, IDatabaseRow, IFertigungsauftragPosition, IFertigungsauftragPositionLight, IFertigungsauftragPositionWCL
    {
        #region Properties

        /// <summary>
        /// Reads the resource header ID for this position's type ID and component ID. A missing row
        /// or any exception both yield 0, so callers see 0 as "not found".
        /// </summary>
        internal int GetRessourcenHeaderID()
        {
            object ro;
            int retval;

            try
            {
                ro = dbConn.getScalar("SELECT RessourcenheaderID FROM ressourcenheader WHERE TypID=" + Typ.ID.ToString() + " AND RessourcenID=" + komponentenID.ToString());
                // A null scalar maps to 0. A DBNull value makes Convert.ToInt32 throw, which the
                // catch also turns into 0.
                retval = ro == null ? 0 : Convert.ToInt32(ro);
            }
            catch
            {
                retval = 0;
            }
            return retval;
        }

        /// <summary>
        /// Sucht für Maschinen/Personal/Werkzeug/Pool/Arbeitskraftgruppe die Nummer + Bezeichnung
        /// </summary>
        public void GetRessourcenPositionDaten()
        {
                // Each branch builds a query that returns the number in column 0 and the label in
                // column 1; the worker query also returns the first name in column 2. Any other
                // position type returns here without changing number or label.
                string sql = "";

                // Both pool kinds use the same query, filtered by PoolID through the
                // PoolRessourcen table.
                if (Typ == FapTyp.Arbeitskraftpool || Typ == FapTyp.Maschinenpool)
                {
                    sql = "SELECT rh.aNummer AS Nummer, rh.aBezeichnung AS Bezeichnung FROM PoolRessourcen pr, RessourcenHeader rh WHERE pr.RessourcenHeaderID=rh.RessourcenHeaderID AND pr.PoolID=" + KomponentenID.ToString();
                }
                else if (Typ == FapTyp.Maschine)
                {
                    sql = "SELECT rh.aNummer AS Nummer, rh.aBezeichnung AS Bezeichnung FROM Maschine m, RessourcenHeader rh WHERE m.RessourcenHeaderID=rh.RessourcenHeaderID AND m.MaschinenID=" + KomponentenID.ToString();
                }
                else if (Typ == FapTyp.Arbeitskraft)
                {
                    sql = "Select p.Nummer AS Nummer, p.aName as Bezeichnung, p.aVName as Vorname from Arbeitskraft a, Personal p where a.ARBEITSKRAFTID = " + KomponentenID.ToString() + " and p.PersID = a.PersID";
                }
                else if (Typ == FapTyp.Werkzeug)
                {
                    sql = "SELECT rh.aNummer AS Nummer, rh.aBezeichnung AS Bezeichnung FROM Werkzeug w, RessourcenHeader rh WHERE w.RessourcenHeaderID=rh.RessourcenHeaderID AND w.WerkzeugID=" + KomponentenID.ToString();
                }
                else if (Typ == FapTyp.Arbeitskraftgruppe)
                {
                    sql = "SELECT rh.aNummer AS Nummer, rh.aBezeichnung AS Bezeichnung FROM Arbeitskraftgruppe akg, RessourcenHeader rh WHERE akg.RessourcenHeaderID=rh.RessourcenHeaderID AND akg.ArbeitskraftgruppenID=" + KomponentenID.ToString();
                }
                else
                {
                    return;
                }

                // With no row, a hidden position falls back to the GelöschteFAPDaten snapshot. A
                // visible position keeps its current number and label.
                IList row = this.dbConn.getSingleRow(sql);
                if (row != null)
                {
                    KomponentenNummer = (string)row[0];
                    if (Typ == FapTyp.Arbeitskraft)
                    {
                        // Worker labels take the form "Name, Vorname", built from columns 1 and 2.
                        Bezeichnung = (string)row[1] + ", " + (string)row[2];
                    }
                    else if (Typ == FapTyp.Maschine)
                    {
                        // The machine label is stored as ZJson text and is rendered for the
                        // current user's ISO code.
                        ZJson ZBezeichnung = new ZJson(User.Current.IsoCode, (string)row[1]);
                        Bezeichnung = ZBezeichnung.ToString();
                    }
                    else
                    {
                        Bezeichnung = (string)row[1];
                    }
                }
                else if (this.IsHidden)
                {
                    KomponentenNummer = GelöschteFAPDaten.Nummer;
                    Bezeichnung = GelöschteFAPDaten.Bezeichnung1;
                }
        }
        #endregion

        #region Entnahmevorschlag Methoden
        /// <summary>
        /// Reduces a set of withdrawal proposals to one entry per material or technology
        /// sub-position. If the helper finds as many variant IDs as there are proposals, the input
        /// is returned unchanged.
        /// </summary>
        private EntnahmevorschlagCollection GetRichtigeEntnahmevorschlagCollection(EntnahmevorschlagCollection Ent)
        {
            List<int> vorschlag = new List<int>();
            List<int> ents = GetAlleVariantenIDsFromEntnahmeVorschlag(Ent);
            List<Entnahmevorschlag> retval = new List<Entnahmevorschlag>();
            List<WertEinheit> sollMenge = new List<WertEinheit>();
            // Zero start value. Each chosen sub-position overwrites it, so after the loop it holds
            // the open quantity of the last one chosen.
            WertEinheit gesamtEntnahme = WertEinheit.GetWertEinheit(0m, 32);
            if (Ent.Count == ents.Count)
            { return Ent; }

            if (Ent.Count > 0)
            {
                foreach (FertigungsauftragPosition fp in UnterPositionen)
                {
                    if (fp.Typ == FapTyp.Material || fp.Typ == FapTyp.Technologie)
                    {
                        if (fp.WaWiArtikel != null)
                        {
                            // && binds tighter than ||, so a sub-position whose VariantenID is 1
                            // is taken whatever the other two conditions say. Other sub-positions
                            // need a matching variant and a TechPosMatZuordnungID not yet
                            // recorded. Example: Soll 10, Ist 4 adds 6 to sollMenge.
                            if (ents.Contains(fp.wawiArtikel.VariantenID) && !vorschlag.Contains(fp.TechPosMatZuordnungID) || fp.wawiArtikel.VariantenID == 1)
                            {
                                gesamtEntnahme = fp.SollGesamtmenge - fp.IstMenge;
                                sollMenge.Add(gesamtEntnahme);
                                vorschlag.Add(fp.TechPosMatZuordnungID);
                            }
                        }
                    }
                }
            }
            else { gesamtEntnahme = SollGesamtmenge - IstMenge; }
            // With an empty input, gesamtEntnahme becomes this position's own open quantity, but
            // vorschlag stays empty, so neither branch below runs and the empty collection is
            // returned.
            if (vorschlag.Count == 1)//Wenn Entnahmevorschlag 1 ist prüfen ob man die Entnahmemenge zusammenrechnen muss oder die Einzelentnahme raussuchen
            {
                List<Entnahmevorschlag> list = new List<Entnahmevorschlag>();
                foreach (Entnahmevorschlag eV in Ent)
                {
                    // The first proposal whose quantity exactly equals the open quantity wins.
                    // Without one, the first proposal for the single assignment ID is used
                    // instead.
                    if (eV.Menge == gesamtEntnahme)
                    {
                        list.Add(eV);
                    }
                }

                if (list.Count > 0)
                {
                    Ent = new EntnahmevorschlagCollection();
                    Ent.Add(list[0]);
                }
                else if (Ent.Count > 0)
                {
                    Entnahmevorschlag eV = GetFirstArtikelAtMatPos(Ent, vorschlag[0]);
                    Ent = new EntnahmevorschlagCollection();
                    Ent.Add(eV);
                }
            }
            else if (vorschlag.Count > 1)
            {
                // sollMenge and vorschlag are filled together, so index i pairs each assignment ID
                // with its open quantity. A proposal matching that quantity is preferred,
                // otherwise the first proposal for that assignment.
                for (int i = 0; i < vorschlag.Count; i++)
                {
                    Entnahmevorschlag eV = GetArtikelAtMatPos(Ent, sollMenge[i], vorschlag[i]);
                    if (eV == null)
                    {
                        Entnahmevorschlag eW = GetFirstArtikelAtMatPos(Ent, vorschlag[i]);
                        retval.Add(eW);
                    }
                    else
                    {
                        retval.Add(eV);
                    }
                }
                // The result is rebuilt with one entry per chosen assignment, in the order of
                // UnterPositionen.
                Ent = new EntnahmevorschlagCollection();

                foreach (Entnahmevorschlag rEV in retval)
                {
                    Ent.Add(rEV);
                }
            }
            return Ent;
        }
        #endregion

        #region Additive Methoden

        /// <summary>
        /// Lade die Positionsdaten für Technologie und Gestelle.
        /// </summary>
        public void GetTechnologiePositionDaten()
        {
            // The query prefix is completed with a technology ID. Hidden positions use the
            // snapshot's TechnologieID and fall back to the snapshot's number and label if the
            // technology row is gone. Visible positions use komponentenID and keep their values
            // when no row exists.
            string sql = "SELECT aTechnologieNummer AS Nummer, aBezeichnung as Bezeichnung FROM technologie WHERE technologieID = ";
            if(this.IsHidden)
            {
                using (IDataReaderEx DataReader = this.dbConn.getResultReaderEx(sql + GelöschteFAPDaten.TechnologieID.ToString()))
                {
                    if (DataReader.Read())
                    {
                        KomponentenNummer = DataReader.GetString("Nummer");
                        Bezeichnung = DataReader.GetString("Bezeichnung");
                    }
                    else
                    {
                        KomponentenNummer = GelöschteFAPDaten.Nummer;
                        Bezeichnung = GelöschteFAPDaten.Bezeichnung1;
                    }
                }
            }
            else
            {
                IList row = dbConn.getSingleRow(sql + komponentenID.ToString());
                if (row != null)
                {
                    KomponentenNummer = (string)row[0];
                    Bezeichnung = (string)row[1];
                }
            }
        }

        /// <summary>
        /// Bei automatische Einlagern aus BDE, wird der Hauptposition die entsprechende Menge hinzugefügt
        /// </summary>
        private void HauptposMengenSetzen()
        {
            // Moves the good quantity of this position, IstMenge plus IstMehrmenge, to the order's
            // main position. The five old values are copied first so the catch block can restore
            // the in-memory state after a rollback.
            FertigungsauftragPosition hauptPosition = Auftrag.HauptPosition;

            WertEinheit alteEingelagert = new WertEinheit(hauptPosition.Eingelagert);
            WertEinheit alterAusschuss = new WertEinheit(hauptPosition.IstAusschuss);
            WertEinheit alteNacharbeit = new WertEinheit(hauptPosition.Nacharbeit);
            WertEinheit alteIstmenge = new WertEinheit(hauptPosition.IstMenge);
            WertEinheit alteIstmehrmenge = new WertEinheit(hauptPosition.IstMehrmenge);
            try
            {
                // All writes below share one transaction. Commit runs only after Auftrag.Save has
                // succeeded.
                dbConn.BeginTransaction_OBSOLETE();
                WertEinheit Eingelagert = IstMenge + IstMehrmenge;

                //alle Hauptpositioninfos Updaten
                //Hauptposition.EinheitID herauszufinden
                WertEinheit anteilAn1 = new WertEinheit(1, hauptPosition.SollGesamtmenge.AktEinheit);
                WertEinheit anteilAn2 = new WertEinheit(1, Auftrag.LetztePosition.SollGesamtmenge.AktEinheit);
                decimal AnteilAn = new WertEinheit(anteilAn2 / anteilAn1).Wert;

                // Scrap and rework are taken over from this position as they are.
                hauptPosition.IstAusschuss = IstAusschuss;
                hauptPosition.Nacharbeit = Nacharbeit;

                // Converting into the main position's unit lets the subtraction below compare like
                // with like.
                Eingelagert.ConvertTo(hauptPosition.IstMenge.AktEinheit);
                hauptPosition.IstAusschuss.ConvertTo(hauptPosition.IstAusschuss.AktEinheit);
                hauptPosition.Nacharbeit.ConvertTo(hauptPosition.Nacharbeit.AktEinheit);

                int AGID = hauptPosition.AusschussgrundID;

                // Rounds to 8 decimal places through double, e.g. 2.123456789 becomes 2.12345679.
                Eingelagert.Wert = (decimal)Math.Round((double)Eingelagert.Wert, 8);
                hauptPosition.IstAusschuss.Wert = (decimal)Math.Round((double)hauptPosition.IstAusschuss.Wert, 8);
                hauptPosition.Nacharbeit.Wert = (decimal)Math.Round((double)hauptPosition.Nacharbeit.Wert, 8);

                // Only the difference is added. Example: this position has Ist 8 and Mehr 2, the
                // main position has Ist 6 and Mehr 0, so 4 is added. A negative difference is
                // clamped to 0, and a zero difference saves nothing but still commits.
                Eingelagert = Eingelagert - hauptPosition.IstMenge - hauptPosition.IstMehrmenge;

                //die neuen Mengen speichen & überprüfen ob die Mengen noch in den Soll-Gesamtmengen sind - wenn nein auf soll kürzen

                if (Eingelagert.Wert < decimal.Zero)
                { Eingelagert.Wert = decimal.Zero; }
                else if (Eingelagert.Wert != 0.0m)
                {
                    // Stock is booked only when the BDE auto-store setting is on and the article
                    // keeps stock. Otherwise the quantity is counted without a stock booking.
                    if (ppseinrichtung.AutomatischEinlagernBDE && hauptPosition.WaWiArtikel.BasisArtikel.Bestandführung)
                    {
                        hauptPosition.EinlagerVorschlag = Eingelagert;
                        // Serial-numbered goods with a positive serial quantity, and lot-numbered
                        // goods, get a numbering dialog. Each returned unit is stored separately,
                        // and EmArt is true only for the first call.
                        if ((hauptPosition.IstSeriennummerpflichtig && hauptPosition.SeriennrMenge != null && hauptPosition.SeriennrMenge.Wert > 0)
                            || (hauptPosition.IstChargennummerpflichtig))
                        {
                            Daten.VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                            List<NummernvergabeMenge> Einlagerungseinheiten = Daten.Pps.VerweisManager.Instanz.ShowNummernvergabeDialog(hauptPosition);
                            if (Einlagerungseinheiten != null)
                            {
                                bool EmArt = true;
                                foreach (NummernvergabeMenge Eint in Einlagerungseinheiten)
                                {
                                    WertEinheit Wert = new WertEinheit(Eint.Menge, hauptPosition.SollGesamtmenge.AktEinheit);
                                    hauptPosition.ProduktEinlagern(Wert, Eint.Serial, Eint.Charge, Eint.Zeichnungsnummer, Eint.Version, EmArt, Eint.MHD);
                                    EmArt = false;
                                }
                            }
                        }
                        else
                        {
                            // Without serial or lot numbers, the whole proposal is stored in one
                            // step at the main position's storage place.
                            hauptPosition.Einlagern(hauptPosition.EinlagerVorschlag, hauptPosition.Lagerplatz);
                        }
                    }
                    // IstMenge grows whether or not stock was booked. KorrigiereIstUndMehrMenge
                    // then splits the total into Ist and Mehr using the corrected properties.
                    hauptPosition.IstMenge += Eingelagert;

                    hauptPosition.KorrigiereIstUndMehrMenge();

                    hauptPosition.SetModified();
                    Auftrag.SetModified();
                    Auftrag.Save();
                }
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                // The in-memory values are restored before the rollback. The error is rethrown as
                // a plain Exception that carries only the translated message text.
                hauptPosition.Eingelagert = alteEingelagert;
                hauptPosition.IstAusschuss = alterAusschuss;
                hauptPosition.Nacharbeit = alteNacharbeit;
                hauptPosition.IstMenge = alteIstmenge;
                hauptPosition.IstMehrmenge = alteIstmehrmenge;
                dbConn.Rollback_OBSOLETE();
                throw new Exception(Sprachtools.Translate("Fehler beim automatischen Einlagern: {0}", e.Message));
            }
        }
        /// <summary>
        /// Creates, appends to History and saves a BDE entry at once. A missing worker or machine
        /// is stored as ID 0. For the four quantity-related statuses, the position's current
        /// rework, scrap and extra quantity are copied. The scrap reason is always 0 in this
        /// overload.
        /// </summary>
        private BdeHistorie HistoryeintragAnlegen(Arbeitskraft Arbeitskraft, Maschine Maschine, BdeHistorieArt Status, WertEinheit Menge, WertEinheit WESollmenge, WertEinheit WEIstmenge, int PoolGröße = 1, bool BDEEingabe = true)
        {
            int AKID = Arbeitskraft == null ? 0 : Arbeitskraft.ID;
            int MAID = Maschine == null ? 0 : Maschine.ID;
            BdeHistorie historieEintrag = new BdeHistorie(this.ID, AKID, MAID, Status, Menge, PoolGröße, BDEEingabe) { Fap = this };

            if (WESollmenge != null)
            {
                historieEintrag.Sollmenge = WESollmenge;
            }

            if (WEIstmenge != null)
            {
                historieEintrag.Istmenge = WEIstmenge;
            }

            if (Arbeitskraft != null)
            {
                historieEintrag.ArbeitskraftName = Arbeitskraft.Bezeichnung;
            }

            if (Maschine != null)
            {
                historieEintrag.Maschinenbezeichung = Maschine.Bezeichnung;
            }
            if (Status.ID == BdeHistorieArt.Ausschuss.ID || Status.ID == BdeHistorieArt.Nacharbeit.ID || Status.ID == BdeHistorieArt.Mengenerfassung.ID || Status.ID == BdeHistorieArt.Mehrarbeit.ID)
            {
                historieEintrag.Nacharbeit = Nacharbeit;
                historieEintrag.Ausschuss = IstAusschuss;
                historieEintrag.Mehrarbeit = IstMehrmenge;
            }
            historieEintrag.AusschussgrundID = 0;
            History.Add(historieEintrag);
            historieEintrag.Save();

            return historieEintrag;
        }

        /// <summary>
        /// legt einen HistoryEintrag an.
        /// </summary>
        private BdeHistorie HistoryeintragAnlegen(Arbeitskraft Arbeitskraft, Maschine Maschine, BdeHistorieArt Status, WertEinheit Menge, WertEinheit WeSollmenge, WertEinheit WeIstmenge, int AGID, int PoolGröße, bool BDEEingabe)
        {
            // Unlike the overload above, rework and scrap are filled only while the entry's value
            // has no unit and the status is not Mengenerfassung. A non-zero AGID is stored as the
            // scrap reason.
            int AKID = Arbeitskraft == null ? 0 : Arbeitskraft.ID;
            int MAID = Maschine == null ? 0 : Maschine.ID;

            BdeHistorie historieEintrag = new BdeHistorie(this.ID, AKID, MAID, Status, Menge, PoolGröße, BDEEingabe) { Fap = this };

            if (WeSollmenge != null)
            {
                historieEintrag.Sollmenge = WeSollmenge;
            }

            if (WeIstmenge != null)
            {
                historieEintrag.Istmenge = WeIstmenge;
            }

            if (Arbeitskraft != null)
            {
                historieEintrag.ArbeitskraftName = Arbeitskraft.Bezeichnung;
            }

            if (Maschine != null)
            {
                historieEintrag.Maschinenbezeichung = Maschine.Bezeichnung;
            }
            if (Status.ID == BdeHistorieArt.Ausschuss.ID || Status.ID == BdeHistorieArt.Nacharbeit.ID || Status.ID == BdeHistorieArt.Mengenerfassung.ID || Status.ID == BdeHistorieArt.Mehrarbeit.ID)
            {
                // The status's own quantity gets the position's value, and the other one gets 0 in
                // the same unit. Example: status Ausschuss sets rework 0 and scrap to
                // IstAusschuss.
                if (historieEintrag.Nacharbeit.AktEinheit == null && Status.ID != BdeHistorieArt.Mengenerfassung.ID)
                {
                    WertEinheit Nacharbeit = new WertEinheit();
                    WertEinheit weNacharbeit = this.Nacharbeit;
                    if (Status.ID != BdeHistorieArt.Nacharbeit.ID)
                    {
                        // A new value 0 in the position's unit, so the position's own rework
                        // value stays as it is.
                        weNacharbeit = new WertEinheit(0, weNacharbeit.AktEinheit);
                        historieEintrag.Nacharbeit = weNacharbeit;
                    }
                    else
                        historieEintrag.Nacharbeit = this.Nacharbeit;
                }

                if (historieEintrag.Ausschuss.AktEinheit == null && Status.ID != BdeHistorieArt.Mengenerfassung.ID)
                {
                    WertEinheit Ausschuss = new WertEinheit();
                    WertEinheit weAusschuss = this.IstAusschuss;
                    if (Status.ID != BdeHistorieArt.Ausschuss.ID)
                    {
                        // As with rework, a new value 0, so the position's own scrap value
                        // stays as it is.
                        weAusschuss = new WertEinheit(0, weAusschuss.AktEinheit);
                        historieEintrag.Ausschuss = weAusschuss;
                    }
                    else
                        historieEintrag.Ausschuss = this.IstAusschuss;
                }

                if (IstMehrmenge.AktEinheit == null && Status.ID != BdeHistorieArt.Mengenerfassung.ID)
                {
                    WertEinheit weMehrarbeit = this.IstMehrmenge;
                    historieEintrag.Mehrarbeit = weMehrarbeit;
                }
                // AGID 0 means no reason is given, so the entry keeps the value set by its
                // constructor.
                if (AGID != 0)
                {
                    historieEintrag.AusschussgrundID = AGID;
                }
            }
            // The entry is appended to History before it is saved.
            History.Add(historieEintrag);
            historieEintrag.Save();

            return historieEintrag;


        }

        /// <summary>
        /// Gleicht Ist- und Sollmengen der Position ab.
        /// </summary>
        /// <param name="UnterPositionenAbgleichen">Unterpositionen abgleichen</param>
        /// <param name="Meldungen">Meldungen</param>
        /// <param name="Materialentnehmen">Nur bei Materialarbeitsgangkombinationen, ob die Materialpositionen entnommen werden.</param>
        public void IstSollAbgleich(bool UnterPositionenAbgleichen, ArrayList Meldungen, WertEinheit ZuProduzierendeMenge, bool Materialentnehmen, bool SollIst, bool MitVorhandenenBDEDaten, bool BereitsEntnommenBerücksichtigen, bool VonMaterialEntnahme)
        {
            
            // An open working-step position with positive SollMengeEF is reconciled as a working
            // step. Material and technology positions are reconciled only when Materialentnehmen
            // is set. Every other case returns from the method here, so its sub-positions are not
            // reconciled either.
            try
            {
                if (Typ == FapTyp.Arbeitsgang && SollMengeEF.Wert > 0 && Status != FapStatus.Abgeschlossen)
                {//ArbeitsgangPosition zu Soll angleichen
                    AbgleichenArbeitsgangPosition(SollIst, ZuProduzierendeMenge);
                }
                else if (Materialentnehmen && (Typ == FapTyp.Material || Typ == FapTyp.Technologie))
                {//Materialposition zu soll angleichen
                    if (IstMenge <= SollGesamtmenge)
                    { AbgleichenMaterialBaugruppenPosition(ZuProduzierendeMenge, Materialentnehmen, SollIst, MitVorhandenenBDEDaten, BereitsEntnommenBerücksichtigen, VonMaterialEntnahme); }
                    else
                    { AbgleichenMaterialBaugruppenPosition(ZuProduzierendeMenge, Materialentnehmen, SollIst, MitVorhandenenBDEDaten, BereitsEntnommenBerücksichtigen, VonMaterialEntnahme); }
                }
                else
                { return; }

                this.SetModified();
            }
            catch (ApplicationException ae)
            {
                // An ApplicationException message is collected in Meldungen if a list is given,
                // otherwise it is dropped. SetModified is skipped, but sub-position reconciliation
                // still runs. Other exception types propagate.
                if (Meldungen != null)
                {
                    Meldungen.Add(ae.Message);
                }
            }
            //gegebenenfalls die Unterpositionen abgleichen.
            if (UnterPositionenAbgleichen)
            {
                // Scrap is converted into the target unit before the sub-positions are processed.
                IstAusschuss.ConvertTo(SollGesamtmenge.AktEinheit);
                // Sub-positions are walked back to front. Each passes its own SollGesamtmenge as
                // the quantity to produce, with the same flags, so the recursion reaches every
                // level.
                for (int i = UnterPositionen.Count - 1; i >= 0; i--)
                {
                    FertigungsauftragPosition up = UnterPositionen[i];
                    up.IstSollAbgleich(UnterPositionenAbgleichen, Meldungen, up.SollGesamtmenge, Materialentnehmen, SollIst, MitVorhandenenBDEDaten, BereitsEntnommenBerücksichtigen, VonMaterialEntnahme);
                }
            }


        }
        /// <summary>
        /// Outsourced positions stay unchanged. Both corrected values are read before either
        /// property is assigned.
        /// </summary>
        internal void KorrigiereIstUndMehrMenge()
        {
            if (IstFremdfertigung)
                return;

            WertEinheit istmenge = IstMengeKorrigiert;

            WertEinheit mehrmenge = IstMehrmengeKorrigiert;

            IstMenge = istmenge;
            IstMehrmenge = mehrmenge;
        }
        /// <summary>
        /// Does nothing for a null quantity, a missing Ist value, outsourced work or a different
        /// unit category. Ist is capped at Soll and the rest goes to Mehr: with Soll 100, a good
        /// quantity of 120 gives Ist 100 and Mehr 20, while 80 gives Ist 80 and Mehr 0. The backing
        /// fields are written directly.
        /// </summary>
        internal void KorrigiereIstUndMehrMenge(WertEinheit GutMenge)
        {
            if (GutMenge == null || fpIstMenge == null || IstFremdfertigung || GutMenge.AktEinheit.Kategorie != fpIstMenge.AktEinheit.Kategorie)
                return;

            if (GutMenge > SollGesamtmenge)
            {
                fpIstMenge = SollGesamtmenge;
                fpIstMehrmenge = GutMenge - fpIstMenge;
            }
            else
            {
                fpIstMenge = GutMenge;
                fpIstMehrmenge = new WertEinheit(0.0m, GutMenge.AktEinheit);
            }
        }

        #endregion


        #region Material Entnahme

        /// <summary>
        /// Bucht BEIM LIEFERANTEN Artikel ein
        /// </summary>
        /// <param name="MengeWE">Menge/Einheiten</param>
        /// <param name="Lagerplatz">Lagerplatz zu dem BEIMLIEFERANTEN eingelagert wird.</param>
        /// <param name="GP">Geschäftspartner zu dem BEIMLIEFERANTEN eingelagert wird.</param>
        /// <param name="ZUO">Beschreibungsobjekt eines EinlagerungsVorgangs.</param>
        /// <returns>true wenn eine Lagerbuchung erfolgte.</returns>
        public bool Lagerentnahme(WertEinheit MengeWE, LagerPlatz Lagerplatz, Geschäftspartner GP, EntnahmeEinlagerungZuo ZUO)
        {
            // The movement record names the order number, the order ID and this position's ID, in
            // the production area.
            Bewegungsobjekt L_BWO = new Bewegungsobjekt(Bewegungsobjekt.FEAUFTRAG, this.feAuftrag.AuftragNummer.ToString(), this.feAuftrag.ID, this.ID, Bewegungsbereich.Produktion);

            // The stock booking uses the sales unit, reached through the article's PPS unit.
            // Entnahme and IstMenge stay in MengeWE's own unit.
            Decimal Menge = this.WaWiArtikel.BasisArtikel.PpsEinheitZuVkEinheit(MengeWE.Convert(this.WaWiArtikel.BasisArtikel.PPSEinheit).Wert);
            // The counters change and SichereLagerstand runs only if the booking reports success;
            // on false nothing is changed. ZUO.MHD is read, so ZUO must not be null.
            if (WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.AuslagernBeistellung_2ndFnkt(this.WaWiArtikel, Lagerplatz, L_BWO, Menge, GP, ZUO, true, false, ZUO.MHD, this.ppseinrichtung.Lagerhaltungsstrategie))
            {
                this.Entnahme += MengeWE;
                this.IstMenge += MengeWE;
                this.SichereLagerstand();
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Bucht VORHANDENEN Artikel aus.
        /// </summary>
        public void Lagerentnahme(WertEinheit Menge, LagerEinzelobjekt LeoEntnahme, LagerEinzelobjekt LeoLager, Materialentnahmeschein MS, int EntnahmeVorschlagID, LEOTyp LeoTyp)
        {
            Bewegungsobjekt L_BWO = new Bewegungsobjekt(Bewegungsobjekt.FEAUFTRAG, this.feAuftrag.AuftragNummer.ToString(), this.feAuftrag.ID, this.ID, Bewegungsbereich.Produktion);
            //Zu deponierende Einheit umrechnen.
            Decimal FAMenge = Math.Round(this.WaWiArtikel.BasisArtikel.PpsEinheitZuVkEinheit(Menge.Convert(this.WaWiArtikel.BasisArtikel.PPSEinheit).Wert), 4, MidpointRounding.AwayFromZero);

            // The quantity is rounded to 4 decimals away from zero, e.g. 1.23455 becomes 1.2346.
            // The result of Auslagern_PPS is not checked, and the record below is written in any
            // case.
            WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Auslagern_PPS(Variante.Load(LeoEntnahme.VariantenID), LagerManager.GetLagerPlatz(LeoEntnahme.LagerplatzID), FAMenge, L_BWO, LeoEntnahme, LeoTyp, ppseinrichtung.Lagerhaltungsstrategie, false);


            // Records the withdrawal with the stock object's serial, lot and best-before date,
            // marked as done, with the time taken from dbConn.GetDateTime.
            EntnahmeEinlagerungZuo entZuo = new EntnahmeEinlagerungZuo(
              this,
              this.AuftragID,
              LeoEntnahme.LagerplatzID,
              Menge)
            {
                Serial = LeoEntnahme.Serial,
                Charge = LeoEntnahme.Charge,
                MHD = LeoEntnahme.MHD,

                IstEntnahme = true,
                Materialschein = MS,
                WurdeDurchgeführt = true,
                EntnahmeVorschlagID = EntnahmeVorschlagID,
                Eintrag = dbConn.GetDateTime(false)
            };
            // LeoLager is optional, and its ID is stored only when one is given.
            if (LeoLager != null)
                entZuo.LagerEinzelobjektID = LeoLager.ID;
            entZuo.Save();

            // The counters grow by the unconverted Menge, not by the rounded stock quantity.
            Entnahme += Menge;
            IstMenge += Menge;

            this.SichereLagerstand();
        }



        /// <summary>
        /// alle Nummern(entnahmen/einlagerungen) und Einlagerungsvorschläge werden ins archiv verschoben. (Für Materiarbeitsgang)
        /// </summary>
        internal void LagerentnahmeArchivieren()
        {
            // Proposals are archived only for technology positions, or for material positions
            // whose komponentenID is above 1. The live records are then cleared and the archived
            // ones loaded.
            if (Typ == FapTyp.Technologie || (Typ == FapTyp.Material && komponentenID > 1))
            {
                //EntnahmeVorschlag in archiv umwandeln
                Entnahmevorschlag.InArchiviertenEintragUmwandeln(this.ID);
            }
            nummern.Clear();
            NummernArchiv = EntnahmeEinlagerungZuoArchiviert.Load(this);
        }

        /// <summary>
        /// alle Nummern(entnahmen/einlagerungen) und Einlagerungsvorschläge werden wieder aus dem Archiv geholt. 
        /// Hinweis: Ist notwendig falls der vorherige Arbeitsgang gelöscht wird. (für Materiarbeitsgang)
        /// </summary>
        internal void LagerentnahmeWiederherstellen()
        {
            // Mirrors the archiving step: the same type check decides whether proposals are
            // restored, live records are reloaded, and the in-memory archive list is emptied.
            if (Typ == FapTyp.Technologie || (Typ == FapTyp.Material && komponentenID > 1))
            {
                Entnahmevorschlag.EintragAusArchivWiederherstellen(this, TechPosMatZuordnungID, (Typ == FapTyp.Technologie), SollGesamtmenge.AktEinheit);
            }
            nummern = EntnahmeEinlagerungZuo.Load(this);
            NummernArchiv.Clear();
        }
        #endregion
        /// <summary>
        /// Does nothing when no row version information exists.
        /// </summary>
        public void LeaveEditmode()
        {
            if (rowVersionInfo != null)
            {
                rowVersionInfo.LeaveEditmode();
            }
        }

        /// <summary>
        /// Lädt auftragsübergreifend die Mengen
        /// </summary>
        private void LadeMengen()
        {
            // Loads the quantities of every position of the order in one call, keyed by position
            // ID. Only this position and its chain of parents through OberPosition are updated,
            // and a position missing from the result keeps its values.
            Dictionary<int, MengenObjekt> mengen = LoadMengen("AuftragID=" + this.Auftrag.ID.ToString());

            FertigungsauftragPosition pos = this;
            while (pos != null)
            {
                MengenObjekt m;
                if (mengen.TryGetValue(pos.ID, out m))
                {
                    pos.IstMenge = m.IstMenge;
                    pos.Nacharbeit = m.Nacharbeit;
                    pos.IstAusschuss = m.Ausschuss;
                    pos.IstMehrmenge = m.Mehrarbeit;
                    pos.IstzeitTWP = m.IstZeit;
                    pos.IstzeitTMP = m.IstZeitMaschine;
                    pos.IstzeitTS = m.RüstzeitIst;
                    pos.IstKosten = m.IstKosten;
                    pos.Status = m.Status;
                    pos.AusschussgrundID = m.AusschussgrundID;
                }
                pos = pos.OberPosition;
            }
        }
    }
}
