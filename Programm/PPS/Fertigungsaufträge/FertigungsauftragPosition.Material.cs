/*
 * Handles deletion and undeletion, quantity loading, material withdrawal and return, and quantity
 * feedback for a production-order position. The three undo methods share one pattern: open a
 * transaction, delete the stored deletion data, reattach the position where needed, unhide it
 * under OberPosition, clear Deleted, mark the position modified and commit; any exception rolls
 * back and yields false. LöschenVorbereiten caches costs and texts before deletion and recurses
 * from a work step into its material and technology children. MengenMelden splits a report into
 * regular quantity, extra quantity, scrap and rework against the target quantity, writes history
 * entries, triggers AutoAuslagernBeiBDE and then updates the running totals. Materialrückgabe
 * books material back to stock one individual stock object at a time through the order's material
 * slip.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Fertigungsaufträge.Enum;
using PPS.Fertigungsaufträge.Fremdleistung;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Ressourcen.Mitarbeiter;
using PPS.Ressourcen.Maschinen;
using System;
using System.Collections.Generic;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge
{
    public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition, IFertigungsauftragPositionLight, IFertigungsauftragPositionWCL
    {
        #region Eigene Zugriffsmethoden (Aufträge, PPS-Einheiten)
        /// <summary>
        /// Restores a deleted work step under technology position TechPos. It returns false without
        /// changes only when the position is neither hidden nor of type Arbeitsgang.
        /// </summary>
        internal bool LöschenRückgängigAG(TechnologiePosition TechPos)
        {
            if (!IsHidden && Typ != FapTyp.Arbeitsgang)
                return false;

            dbConn.BeginTransaction_OBSOLETE();
            try
            {
                // The stored deletion snapshot is removed first; the reference to it is cleared
                // further down, after all steps have run without an exception.
                GelöschteFAPDaten.Delete();
                TechnologiePositionZuweisen(TechPos);
                OberPosition.UnterpositionVerdeckenRückgängig(this);

                // Each hidden child takes the restored technology position's number as prefix, so
                // its numbering follows the parent again, and it is saved at once under this
                // order's ID.
                foreach (var item in VerdeckteUnterPositionen)
                {
                    item.PositionsNummerSetPrefix(TechPos.PositionsNummer);
                    item.Save(feAuftrag.ID, false);
                }

                this.Deleted = false;
                this.GelöschteFAPDaten = null;

                // The position number string is copied from TechPos so that it matches the
                // technology position the step was just reattached to.
                aPositionsNummer = TechPos.PositionsNummer.ToString();

                SetModified();
                dbConn.Commit_OBSOLETE();
            }
            catch
            {
                dbConn.Rollback_OBSOLETE();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Resource variant of the undo: no reassignment and no renumbering, only the deletion
        /// data, the unhiding and the flags. It returns false only when the position is not hidden
        /// and its type is none of the five worker or machine types.
        /// </summary>
        internal bool LöschenRückgängigRess()
        {
            if (!IsHidden && Typ != FapTyp.Arbeitskraftgruppe && Typ != FapTyp.Arbeitskraftpool && Typ != FapTyp.Arbeitskraft && Typ != FapTyp.Maschine && Typ != FapTyp.Maschinenpool)
                return false;
            dbConn.BeginTransaction_OBSOLETE();
            try
            {
                GelöschteFAPDaten.Delete();
                OberPosition.UnterpositionVerdeckenRückgängig(this);
                this.Deleted = false;
                this.GelöschteFAPDaten = null;
                SetModified();
                dbConn.Commit_OBSOLETE();
            }
            catch
            {
                dbConn.Rollback_OBSOLETE();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Material and technology variant: besides unhiding, it reattaches the material assignment
        /// MBasis and then calls LagerentnahmeWiederherstellen. Every other position type returns
        /// false at once.
        /// </summary>
        internal bool LöschenRückgängigTechMat(PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MatZuordnungBase MBasis)
        {
            if (Typ != FapTyp.Material && Typ != FapTyp.Technologie)
                return false;
            dbConn.BeginTransaction_OBSOLETE();
            try
            {
                GelöschteFAPDaten.Delete();
                MaterialZuordnungZuweisen(MBasis);
                LagerentnahmeWiederherstellen();

                OberPosition.UnterpositionVerdeckenRückgängig(this);
                this.Deleted = false;
                this.GelöschteFAPDaten = null;
                SetModified();
                dbConn.Commit_OBSOLETE();
            }
            catch
            {
                dbConn.Rollback_OBSOLETE();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Caches values that are needed once the position is deleted. Material and technology
        /// positions read the purchase price and remark of their assignment row; technology
        /// positions then take the price from the sub-technology's base article. Work steps end
        /// their running time recordings, cache their description and discounts, and prepare their
        /// material and technology children the same way.
        /// </summary>
        internal void LöschenVorbereiten()
        {
            if (this.Typ == FapTyp.Material || this.Typ == FapTyp.Technologie)
            {
                // The assignment ID is an integer, so the query text holds only digits for it.
                string query = @"SELECT fpEKP, aBemerkung FROM techposmatzuordnung WHERE techposmatzuordnungID = " + TechPosMatZuordnungID.ToString();
                var Result = dbConn.getResultReaderEx(query);
                // Without a matching row both caches keep their previous values.
                if (Result.Read())
                {
                    // The purchase price from the row is only taken for a material position whose
                    // komponentenID is exactly 1.
                    if (this.komponentenID == 1 && this.Typ == FapTyp.Material)
                        KostenCacheEKP = Result.GetDecimal("fpEKP");
                    KurzTextCache = Result.GetNullsafeString("aBemerkung");
                }

                if (this.Typ == FapTyp.Technologie)
                {
                    Technologie Subtechnologie = new Technologie(this.KomponentenID);
                    if (Subtechnologie != null && Subtechnologie.BasisArtikel != null)
                    {
                        // Price per PPS unit: with a default variant EKP of 2.50 and
                        // FaktorLagerZuPPS of 4, the cached value is 10.00. This overwrites any
                        // price read above.
                        KostenCacheEKP = Subtechnologie.BasisArtikel.DefaultVariante.EKP * Subtechnologie.BasisArtikel.FaktorLagerZuPPS;
                        StammtechnologieID = PPS.Planung.Technologien.Technologie.StammtechnologieID_DBCached(this.KomponentenID);
                    }
                }
            }
            else if (this.Typ == FapTyp.Arbeitsgang)
            {
                //Zeiterfassungen schließen
                BDE.LfdZeiterfassung.ZeiterfassungenBeenden(this);

                //KurzTextCache
                KurzTextCache = TechPosition.BeschreibungRTF;

                //FL-Rabatte
                FlRabattCache = FLRabattCache.GetRabattDaten(this.ID, this.TechPosition) ?? new List<FLRabattCache>();

                // Only direct children of material or technology type are prepared; they take the
                // first branch of this method.
                foreach (FertigungsauftragPosition Item in UnterPositionen)
                {
                    if (Item.Typ == FapTyp.Material || Item.Typ == FapTyp.Technologie)
                        Item.LöschenVorbereiten();
                }
            }

        }

        #endregion

        #region Eigene Zugriffsmethoden (normale Funktionalität)

        /// <summary>
        /// Reloads actual costs, status, quantities and times through the filtered overload, which
        /// returns a dictionary keyed by position ID. A loading exception is swallowed and, like a
        /// missing entry, ends in an ApplicationException that names the position number; the
        /// fields are only assigned after a successful load, so on failure none of them changes.
        /// </summary>
        public void LoadMengen()
        {
            MengenObjekt foo = null;
            try
            {
                Dictionary<int, MengenObjekt> mengen = LoadMengen("PositionID = " + this.ID.ToString());
                if (mengen.TryGetValue(this.ID, out MengenObjekt mengenObjekt))
                {
                    foo = mengenObjekt;
                }
                else
                {
                    foo = null;
                }
            }
            catch { }
            if (foo == null)
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Mengen der FertigungsauftragsPosition: '{0}'.", this.PositionsNummer));

            this.IstKosten = foo.IstKosten;
            this.Status = foo.Status;
            this.fpIstMenge = foo.IstMenge;
            this.Nacharbeit = foo.Nacharbeit;
            this.fpIstMehrmenge = foo.Mehrarbeit;
            this.IstAusschuss = foo.Ausschuss;
            this.IstzeitTWP = foo.IstZeit;
            this.IstzeitTMP = foo.IstZeitMaschine;
            this.IstzeitTS = foo.RüstzeitIst;
        }
        /// <summary>
        /// Catches up on material withdrawal for a work step whose order is completed, started or
        /// stopped and whose IsDisponiert is not false. For completed orders the second argument is
        /// true and the order's reservations are reset afterwards.
        /// </summary>
        public void MaterialentnahmeNachholen()
        {
            if (this.Typ == FapTyp.Arbeitsgang && this.feAuftrag != null && this.feAuftrag.DispositionManager.IsDisponiert != false &&
                    (this.feAuftrag.Status == FertigungsauftragStatus.Abgeschlossen ||
                    this.feAuftrag.Status == FertigungsauftragStatus.Eingesteuert ||
                    this.feAuftrag.Status == FertigungsauftragStatus.Ausgesteuert))
            {
                this.AutoAuslagernBeiBDE(new WertEinheit(this.SollGesamtmenge.AktEinheit), this.feAuftrag.Status == FertigungsauftragStatus.Abgeschlossen, false, 0, null);

                if (this.feAuftrag.Status == FertigungsauftragStatus.Abgeschlossen)
                    FAStatiChanger.ReservierungRücksetzen(feAuftrag);
            }
        }
        /// <summary>
        /// Catches up on withdrawal for a single material position MatPosID with EntnahmeMenge and
        /// returns a text for the user, or null when there was no warning. The static
        /// Lagerverwaltung flags suppress stock warnings and still request exceptions during the
        /// call; they are reset on both the success and the error path, because they are shared by
        /// all other stock bookings.
        /// </summary>
        public string MaterialentnahmeNachholen(int MatPosID, WertEinheit EntnahmeMenge)
        {
            if (this.Typ == FapTyp.Arbeitsgang && this.feAuftrag != null && (this.feAuftrag.Status == FertigungsauftragStatus.Abgeschlossen ||
                    this.feAuftrag.Status == FertigungsauftragStatus.Eingesteuert ||
                    this.feAuftrag.Status == FertigungsauftragStatus.Ausgesteuert))
            {
                try
                {
                    WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.LagerbestandsWarnungIgnorieren = true;
                    WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.TrotzdemAusnahmeWerfen = true;
                    this.AutoAuslagernBeiBDE(new WertEinheit(this.SollGesamtmenge.AktEinheit), true, false, MatPosID, EntnahmeMenge);
                    // The prefix is built right after the withdrawal so that LetzterArtikel still
                    // names the article just processed.
                    string foo = this.feAuftrag.VolleNummer + ", Artikel " + WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.LetzterArtikel + ": ";
                    WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.LagerbestandsWarnungIgnorieren = false;
                    WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.TrotzdemAusnahmeWerfen = false;
                    if (this.feAuftrag.Status == FertigungsauftragStatus.Abgeschlossen)
                        FAStatiChanger.ReservierungRücksetzen(feAuftrag);
                    // The last warning recorded by Lagerverwaltung picks the message; warning
                    // kinds not listed give null.
                    switch (WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.LetzteWarnung)
                    {
                        case WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Warnungart.LagerbestandNull:
                            return foo + "Lagerbestand 0, Material nicht entnommen.";
                        case WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Warnungart.LagerbestandTeilentnahme:
                            return foo + "Lagerbestand 0, Material unvollständig entnommen.";
                        case WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Warnungart.Mindestbestand:
                            return foo + "Mindestbestand unterschritten";
                        case WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.Warnungart.NegativerLagerbestand:
                            return foo + "Negativer Lagerbestand";
                        default:
                            return null;
                    }
                }
                catch (Exception e)
                {
                    WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.LagerbestandsWarnungIgnorieren = false;
                    WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.TrotzdemAusnahmeWerfen = false;
                    return this.feAuftrag.VolleNummer + ": " + e.Message;
                }
            }
            // Reached for a wrong position type or a wrong order status; the text uses Auftrag
            // instead of feAuftrag.
            return this.Auftrag.VolleNummer + ": " + Sprachtools.Translate("interner Fehler: falscher Positionstyp");
        }
        /// <summary>
        /// Material positions, and technology positions other than the order's main position, count
        /// as withdrawn when IstMenge is positive. The main position and work steps check visible
        /// and then hidden children recursively and stop at the first hit. All other cases return
        /// false.
        /// </summary>
        public bool MaterialEntnommen()
        {
            if (this.Typ == FapTyp.Material || (this.Typ == FapTyp.Technologie && this.feAuftrag.HauptPosition != this))
                return this.IstMenge.Wert > 0;
            else if (this.feAuftrag.HauptPosition == this || this.Typ == FapTyp.Arbeitsgang)
            {
                foreach (FertigungsauftragPosition foo in this.UnterPositionen)
                {
                    if (foo.MaterialEntnommen())
                        return true;
                }
                foreach (FertigungsauftragPosition foo in this.VerdeckteUnterPositionen)
                {
                    if (foo.MaterialEntnommen())
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Books MengeMaterial back to stock at LagerPlatz. When the Kardex setup is complete,
        /// syncs automatically, uses the same storage location and LagerBuchen is off, the method
        /// returns without booking anything.
        /// </summary>
        private void Materialrückgabe(WertEinheit MengeMaterial, int GebindeID, LagerPlatz LagerPlatz)
        {
            //Abgleich mit Kardex
            bool foo = false;

            if (WaWi.ImportExport.Kardex.MsSQLEinrichtung.KardexMöglich)
            {
                WaWi.ImportExport.Kardex.MsSQLEinrichtung Kardex = new WaWi.ImportExport.Kardex.MsSQLEinrichtung(WindowsControlLibrary.Benutzerverwaltung.User.Current);
                foo = Kardex.Vollständig;
                foo = foo && Kardex.AutomatischerAbgleich;
                foo = foo && Kardex.Lagerplatz == Lagerplatz;
                foo = foo && !WaWi.ImportExport.Kardex.MsSQLEinrichtung.LagerBuchen;
            }
            if (foo)
            {
                return;
            }

            //Mengeneinheitenumrechung
            Basisartikel BA = this.wawiArtikel.BasisArtikel;
            // The quantity is converted to the PPS unit and then to the sales unit; the loop below
            // counts in sales units.
            decimal MengeVK = BA.PpsEinheitZuVkEinheit(MengeMaterial.Convert(this.wawiArtikel.BasisArtikel.PPSEinheit).Wert);

            //ArtikelObjekt für Zugänge an Lager
            ArtikelObjekt ao = new ArtikelObjekt() { Artikel = this.WaWiArtikel };

            //Bewegungsobjekt für Lagerbewegung
            Bewegungsobjekt bw = new Bewegungsobjekt(Bewegungsobjekt.FEAUFTRAG, this.Auftrag.AuftragNummer.ToString(), this.Auftrag.ID, this.ID, Bewegungsbereich.Produktion);

            //Entnahme-Einlagerungs-Und-Zuo-Infos verarbeiten
            List<int> LagerEinzelobjektIDs = new List<int>();
            // Collects the distinct positive stock object IDs of slip entries that belong to this
            // position at the given location.
            foreach (EntnahmeEinlagerungZuo eez in this.Auftrag.MaterialEntnahmeSchein.Positionen)
            {
                if (eez.PositionID == this.ID && eez.Lagerplatz == LagerPlatz && !LagerEinzelobjektIDs.Contains(eez.LagerEinzelobjektID) && eez.LagerEinzelobjektID > 0)
                    LagerEinzelobjektIDs.Add(eez.LagerEinzelobjektID);
            }

            // Each pass books the share of one stock object, taking the last collected ID first;
            // the loop ends once MengeVK has reached 0.
            decimal MengeVKLeo = 0;
            while (LagerEinzelobjektIDs.Count >= 0 && MengeVK > 0)
            {
                int LagerEinzelobjektID = 0;
                if (LagerEinzelobjektIDs.Count > 0)
                {
                    LagerEinzelobjektID = LagerEinzelobjektIDs[LagerEinzelobjektIDs.Count - 1];
                    // Sums the slip entries of every position that use this stock object,
                    // converted to sales units.
                    foreach (EntnahmeEinlagerungZuo position in this.Auftrag.MaterialEntnahmeSchein.Positionen)
                    {
                        if (position.LagerEinzelobjektID == LagerEinzelobjektID)
                            MengeVKLeo += BA.PpsEinheitZuVkEinheit(position.Menge.Convert(this.wawiArtikel.BasisArtikel.PPSEinheit).Wert);
                    }

                    // A stock object with nothing left is dropped; the next ID is tried, or, when
                    // none is left, ID 0 stands for a new stock object.
                    if (MengeVKLeo <= 0)
                    {
                        LagerEinzelobjektIDs.Remove(LagerEinzelobjektID);
                        if (LagerEinzelobjektIDs.Count > 0)
                            continue;
                        LagerEinzelobjektID = 0;
                    }
                }

                // Example: returning 10 with a stock object holding 4 books 4 and leaves MengeVK
                // at 6 for the next pass; one holding 12 takes all 10. With ID 0 the whole
                // remainder is booked at once.
                if (MengeVKLeo >= MengeVK || LagerEinzelobjektID == 0) //letzte für den DPE verwendbare LEO, kleine Hack-Fehlerquelle, da sie sowohl bei letztem DPE durch funktion also auch bei normaler Nichtverwaltung durch WaWi erreicht wird
                {
                    MengeVKLeo = MengeVK;
                    MengeVK = 0;
                }
                else
                {
                    MengeVK -= MengeVKLeo;
                }

                LagerEinzelobjekt leo;
                try
                {
                    // An existing stock object is loaded by ID; otherwise a new zero-quantity
                    // object for the article at the position's stock location is saved, with the
                    // customer set for customer-supplied material.
                    if (LagerEinzelobjektID != 0)
                    {
                        leo = new LagerEinzelobjekt(LagerEinzelobjektID);
                    }
                    else
                    {
                        // es kann sehr gut sein, daß eine bereits erfasste fremdbezogene Bewegung bereits ein Lagerobjekt angelegt hat.
                        // Das nehmen wir dann eben statt des neuen
                        leo = new LagerEinzelobjekt(this.wawiArtikel.ID, this.lagerPlatzID) { SetIsNew = true, Bezeichnung = this.wawiArtikel.Bezeichnung, EKFaktorID = BA.EKFaktorID };
                        leo.SetNullMengeSperrFlag(true);
                        leo.Menge = 0;//Mengeneinheitenhack
                        leo.DB = this.dbConn;

                        if (this.IsKundenbeistellung)
                        {
                            leo.BeistellKunde = new Kunde(LieferantenID);
                        }

                        leo.Save();
                    }
                }
                catch (DatabaseLibrary.ZephirRecordNotFoundException)
                {
                    // es kann sehr gut sein, daß eine bereits erfasste fremdbezogene Bewegung bereits ein Lagerobjekt angelegt hat.
                    // Das nehmen wir dann eben statt des neuen
                    leo = new LagerEinzelobjekt(this.wawiArtikel.ID, this.lagerPlatzID) { SetIsNew = true, Bezeichnung = this.wawiArtikel.Bezeichnung, EKFaktorID = BA.EKFaktorID };
                    leo.SetNullMengeSperrFlag(true);
                    leo.Menge = 0;//Mengeneinheitenhack
                    leo.DB = this.dbConn;

                    if (this.IsKundenbeistellung)
                    {
                        leo.BeistellKunde = new Kunde(LieferantenID);
                    }

                    leo.Save();
                }

                ao.LagerObjekt = leo;

                //Entnahmevorschläge erstellen
                PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MatZuordnungBase techZO = this.TechPosMatzuordnung;
                // The slip entry records the share as a negative quantity in the PPS unit, so a
                // return is a negative withdrawal; a share of 4 in the sales unit becomes minus
                // the converted 4.
                EntnahmeEinlagerungZuo eez = new EntnahmeEinlagerungZuo(this, this.Auftrag.ID, leo.LagerplatzID, new WertEinheit(-BA.VkEinheitZuPpsEinheit(MengeVKLeo), BA.PPSEinheit)) { Eintrag = new ZephirDate(dbConn.GetDateTime()), MHD = leo.MHD };
                {
                    // A zero-quantity withdrawal proposal is created only to link this entry to
                    // the article, location, position and material assignment.
                    eez.EntnahmeVorschlagID = new Entnahmevorschlag(WaWiArtikel.ID, eez.LagerplatzID, ID, new WertEinheit(Wert: 0, eez.Menge.AktEinheit), techZO.MatZuOrdnungID).ID;
                    eez.Materialschein = this.Auftrag.MaterialEntnahmeSchein;
                    eez.GebindeID = GebindeID;
                    eez.LagerEinzelobjektID = leo.ID;
                    eez.WurdeDurchgeführt = true;
                    eez.IstEntnahme = true;
                    eez.Save();
                }
                ao.LagerPlatz = eez.Lagerplatz;

                //Menge setzen (etwas tricky, weil wir hier die Gesamtmenge auf einmal verbuchen und nicht mit den einzelnen EEZO Teilmengen
                this.IstMenge += eez.Menge;
                this.Entnahme += eez.Menge;
                this.SichereLagerstand();

                // The actual stock movement uses the share in sales units, the stock object's
                // best-before date and the container ID.
                WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.MaterialRückgabe(ao, bw, MengeVKLeo, GebindeID, leo.MHD);
                // The share is reset and its ID removed, so the next pass starts with the next
                // stock object or ID 0.
                MengeVKLeo = 0;
                LagerEinzelobjektIDs.Remove(LagerEinzelobjektID);
            }
            return;
        }
        /// <summary>
        /// Copies type, component, assignment ID, description and number from MBasis. A
        /// MaterialPosition also supplies the supplier when the article has one; any other MBasis
        /// is read as a BaugruppenPosition, so it must be one.
        /// </summary>
        internal void MaterialZuordnungZuweisen(PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MatZuordnungBase MBasis)
        {
            this.TechPosMatZuordnungID = MBasis.MatZuOrdnungID;
            this.TechPosID = MBasis.TechPosID;
            if (MBasis is MaterialPosition)
            {
                MaterialPosition MatPos = MBasis as MaterialPosition;
                this.Typ = FapTyp.Material;
                this.komponentenID = MatPos.Artikel.ID;
                this.TechPosMatZuordnungID = MatPos.MatZuOrdnungID;
                this.bezeichnung = MatPos.PrintBezeichnung;
                this.komponentenNummer = MatPos.PrintNummer;
                if (MatPos.Artikel.BasisArtikel.Lieferant != null)
                {
                    this.LieferantenID = MatPos.Artikel.BasisArtikel.Lieferant.ID;
                    this.Lieferant = MatPos.Artikel.BasisArtikel.Lieferant.Firmenname;
                }
            }
            else
            {
                BaugruppenPosition BGPos = MBasis as BaugruppenPosition;
                this.Typ = FapTyp.Technologie;
                this.komponentenID = BGPos.TechnologieID;
                this.TechPosMatZuordnungID = BGPos.MatZuOrdnungID;
                this.bezeichnung = MBasis.Bezeichnung;
                this.komponentenNummer = MBasis.Nummer;
            }
        }

        /// <summary>
        /// Books a quantity report. Miss is reported minus scrap, the quantity counted toward the
        /// target; Istmenge starts as the reported extra quantity. An all-zero report does nothing,
        /// and negative cumulative rework, scrap or total quantity throws an ArgumentException
        /// before anything is changed.
        /// </summary>
        public void MengenMelden(WertEinheit Zurückgemeldet, WertEinheit Ausschuss, WertEinheit Mehrmenge, WertEinheit Nacharbeit, PPS.Ressourcen.Mitarbeiter.Arbeitskraft Arbeitskraft, Maschine Maschine)
        {
            if ((Zurückgemeldet.Wert == 0) && (Ausschuss.Wert == 0) && (Mehrmenge.Wert == 0) && (Nacharbeit.Wert == 0))
                return;
            WertEinheit Miss = Zurückgemeldet - Ausschuss;
            WertEinheit Istmenge = Mehrmenge;
            WertEinheit Temp = Nacharbeit + this.Nacharbeit;
            if (Temp.Wert < 0)
                throw new ArgumentException(Sprachtools.Translate("Summierte Nacharbeit kann nicht negativ sein.", Temp.ToString()));
            Temp = Ausschuss + this.IstAusschuss;
            if (Temp.Wert < 0)
                throw new ArgumentException(Sprachtools.Translate("Summierter Ausschuss kann nicht negativ sein.", Temp.ToString()));
            Temp = Miss + Istmenge + this.IstMenge + this.IstMehrmenge;
            if (Temp.Wert < 0)
                throw new ArgumentException(Sprachtools.Translate("Summierte zurückgemeldete Menge kann nicht negativ sein.", Temp.ToString()));

            // Anything above the target moves from Miss to the extra quantity. Example: target
            // 100, IstMenge 90, report 20 without scrap gives Temp 10, so Miss becomes 10 and
            // extra 10.
            Temp = Miss + IstMenge - SollGesamtmenge;
            if (Temp.Wert > 0)
            {
                Miss -= Temp;
                Istmenge += Temp;
            }

            // If the target is still not reached, reported extra quantity fills the gap. Example:
            // target 100, IstMenge 90, Miss 5, extra 8: gap 5, so Miss becomes 10 and extra 3.
            Temp = Miss + IstMenge - SollGesamtmenge;
            if ((Temp.Wert < 0) && (Istmenge.Wert > 0))
            {
                WertEinheit WieVielMehr = new WertEinheit(0 - Temp.Wert, Temp.AktEinheit);
                if (WieVielMehr > Istmenge)
                    WieVielMehr = Istmenge;
                Miss += WieVielMehr;
                Istmenge -= WieVielMehr;
            }

            // A negative Miss is first taken from the existing extra quantity. Example: Miss -4
            // with IstMehrmenge 3 gives Miss -1 and Istmenge -3, which lowers IstMehrmenge later.
            if ((Miss.Wert < 0) && (this.IstMehrmenge.Wert > 0))
            {
                WertEinheit WieVielMehr = new WertEinheit(0 - Miss.Wert, Miss.AktEinheit);
                if (WieVielMehr > this.IstMehrmenge)
                    WieVielMehr = this.IstMehrmenge;
                Miss += WieVielMehr;
                Istmenge -= WieVielMehr;
            }

            // One history entry is written for each nonzero part, each with the running quantity
            // that would result after that part.
            WertEinheit Total = Miss + Ausschuss;
            GutmengenWrapper GMW = new GutmengenWrapper(this.SollGesamtmenge, this.IstMenge + this.IstMehrmenge);
            if (Total.Wert != 0)
            {
                GMW.Gutmenge += Zurückgemeldet;
                this.HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Mengenerfassung, Total, this.SollGesamtmenge, GMW.Istmenge, 1, true);
            }
            if (Istmenge.Wert != 0)
            {
                GMW.Gutmenge += Istmenge;
                this.HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Mehrarbeit, Istmenge, this.SollGesamtmenge, this.IstMenge + Total + Istmenge, 1, true);
            }
            if (Ausschuss.Wert != 0)
            {
                GMW.Gutmenge += Ausschuss;
                this.HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Ausschuss, Ausschuss, this.SollGesamtmenge, this.IstMenge + Total + Istmenge - Ausschuss, 1, true);
            }
            if (Nacharbeit.Wert != 0)
            {
                this.HistoryeintragAnlegen(Arbeitskraft, Maschine, BdeHistorieArt.Nacharbeit, Nacharbeit, this.SollGesamtmenge, this.IstMenge + Total + Istmenge - Ausschuss, 1, true);
            }

            // Withdrawal follows the net change; CacheDataFromDB is switched on only for this call
            // and restored in finally even when the withdrawal throws.
            Temp = Miss + Ausschuss + Istmenge;
            if (Temp.Wert != 0)
            {
                var cdfdb = Variante.CacheDataFromDB;
                try
                {
                    Variante.CacheDataFromDB = true;
                    this.AutoAuslagernBeiBDE(Temp, false, true, 0, null);
                }
                finally
                {
                    Variante.CacheDataFromDB = cdfdb;
                }
            }

            // For external work on an order that is not completed, every part goes to
            // IstMehrmenge; otherwise Miss goes to IstMenge and only the extra quantity to
            // IstMehrmenge.
            if (this.Fremdleistung != null && this.Auftrag.Status != FertigungsauftragStatus.Abgeschlossen)
                this.IstMehrmenge += Miss + Istmenge + Ausschuss;
            else
            {
                this.IstMehrmenge += Istmenge;
                this.IstMenge += Miss;
            }
            this.IstAusschuss += Ausschuss;
            this.Nacharbeit += Nacharbeit;
            SpeichereFertigungsauftragAusschuss(Ausschuss);
            // Reports on the order's last position also update the main position's quantities.
            if (this.ID == this.Auftrag.LetztePosition.ID)
                HauptposMengenSetzen();
        }
        #endregion
    }
}
