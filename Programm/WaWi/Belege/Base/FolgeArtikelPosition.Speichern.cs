/*
 * Persists a follow-up article position and its texts to the einkaufartikelpositionen table, and
 * answers a few rule questions about which follow-up documents it may feed. Writes go through
 * dbConn.UpdateValues, and when a write reports changed rows the parent Beleg is usually marked
 * with SetModifiedExt. Save is the full path: in one transaction it takes over quantities and
 * predecessor serial objects for a new row, records history, saves the single objects, rewrites
 * every column and then the texts, and flushes pending order-position changes queued by
 * Setze_BestellungsPosition before committing. QuickSave instead writes only chosen columns,
 * entering and leaving the document's edit mode itself when needed. Static helpers link packaging
 * service objects to article objects by walking predecessor assignments.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using System;
using System.Data;
using System.Linq;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Base {
    public partial class FolgeArtikelPosition : IArtikelPosition, IPosition, DatabaseLibrary.IDatabaseRow, ILagerplanung, IDisposable {
        #region Methods
        /// <summary>
        /// Returns true only when this position's document has TypSchlüssel Einkauf. For a sales
        /// document type the predecessor must sit on a Lieferschein; otherwise, with or without
        /// purchase consignment, the predecessor must sit on a Wareneingang. Pos.VorgängerPosition
        /// is dereferenced without a check once the Einkauf test passes, so it must be set then.
        /// </summary>
        public virtual bool Folgebeleg2ABR_(IArtikelPosition Pos) {
            bool ok = false;
            ok = this.Beleg.TypSchlüssel == TypSchlüssel.Einkauf;
            if (ok) {
                if (BelegTypen.IstVerkaufbeleg(this.Beleg.BelegTyp)) {
                    ok = Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Lieferschein;
                } else {
                    ok = (Pos.VorgängerPosition.EinkaufKonsignation && Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Wareneingang) || (!Pos.VorgängerPosition.EinkaufKonsignation && (Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Wareneingang || (Pos.VorgängerPosition.Beleg.BelegTyp == BelegTyp.Wareneingang && !this.Beleg.EinlagerungErzeugen)));
                }
            }
            return ok;
        }
        /// <summary>
        /// Convenience overload that always asks for the document version to be raised.
        /// </summary>
        public void SetPosition() {
            this.SetPosition(true);
        }
        /// <summary>
        /// Writes only the position order and position number columns. The update runs whether or
        /// not the flag is set; SetModifiedExt follows only when a row changed and the flag is
        /// true.
        /// </summary>
        public virtual void SetPosition(bool BelegversionErhöhen) {
            if (this.dbConn.UpdateValues("einkaufartikelpositionen", $"EinkaufartikelpositionenID={ID}", new Parameter("BelegPosition", this.belegPosition), new Parameter("aBelegPositionsNummer", this.belegPositionsNummer)) > 0 & BelegversionErhöhen) {
                this.beleg.SetModifiedExt();
            }
        }
        /// <summary>
        /// True only on a final invoice (Schlussrechnung) whose predecessor passes Folgebeleg2ABR_.
        /// </summary>
        public virtual bool Folgebeleg2ABR2SRE {
            get => this.Beleg.IstSchlussrechnung && this.Folgebeleg2ABR_(this.VorgängerPosition);
        }
        /// <summary>
        /// Remaining quantity for the partial-invoice chain. With Folgebelege2ABR it is invoiced
        /// minus ab2reMenge, e.g. InRechnung 10 and ab2reMenge 4 give 6. Otherwise with ABR2SRE it
        /// is quantity minus invoiced, e.g. menge 10 and InRechnung 7 give 3. In any other case it
        /// is 0.
        /// </summary>
        public virtual decimal Folge2ABR2SRE_Rest {
            get {
                if (this.Folgebelege2ABR) {
                    return this.InRechnung - ab2reMenge;
                } else if (this.ABR2SRE) {
                    return this.menge - InRechnung;
                } else { return 0; }
            }
        }
        /// <summary>
        /// Import hook. Each argument that has a value is handled on its own and written in its own
        /// update. The quantity arguments are deltas added to the current value and clamped to the
        /// range 0 to menge. Auxilary is not read here.
        /// </summary>
        public virtual void Only4Import_SetData(bool? Lagerbebucht, decimal? AbgerufeneMenge, decimal? InRechnung, decimal? Retoure, decimal? Auxilary) {
            if (Lagerbebucht.HasValue) {
                // The stock-booked flag is taken as given, not as a delta.
                this.lagerbebucht = Lagerbebucht.Value;
                if (this.dbConn.UpdateValues("einkaufartikelpositionen", "EinkaufArtikelPositionenID=" + ID.ToString(),
                  new Parameter("bLagerBebucht", lagerbebucht)) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            if (AbgerufeneMenge.HasValue) {
                // Example: current 8, delta 5 and menge 10 give 13, clamped to 10. A delta of -12
                // gives -4, clamped to 0.
                decimal newAbgerufene = AbgerufeneMenge.Value + this.abgerufeneMenge;
                this.abgerufeneMenge = newAbgerufene.Clamp<decimal>(0, this.menge);
                if (this.dbConn.UpdateValues("einkaufartikelpositionen", "EinkaufArtikelPositionenID=" + ID.ToString(),
                  new Parameter("fpAbgerufeneMenge", abgerufeneMenge)) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            if (InRechnung.HasValue) {
                // Same delta-and-clamp rule as the called-off quantity, so the invoiced quantity
                // never exceeds the position quantity.
                decimal newInRechnung = InRechnung.Value + this.inRechnung;

                this.inRechnung = newInRechnung.Clamp<decimal>(0, this.menge);
                if (this.dbConn.UpdateValues("einkaufartikelpositionen", "EinkaufArtikelPositionenID=" + ID.ToString(),
                  new Parameter("fpInRechnung", this.inRechnung)) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            if (Retoure.HasValue) {
                // Returns follow the same rule, bounded by 0 and menge.
                decimal newRetour = Retoure.Value + this.retoureMenge;

                this.retoureMenge = newRetour.Clamp<decimal>(0, this.menge);
                if (this.dbConn.UpdateValues("einkaufartikelpositionen", $"EinkaufArtikelPositionenID={ID}",
                  new Parameter("fpRetoureMenge", this.retoureMenge)) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
        }
        /// <summary>
        /// The in-memory flag is always set, but the row is written only for a saved position (id
        /// &gt; 0). The write goes through the user's connection rather than dbConn.
        /// </summary>
        public virtual void Only4Import_SetLagerBebucht(bool Lagerbebucht) {
            this.lagerbebucht = Lagerbebucht;
            if ((this.id > 0) && this.user.Datenbankverbindung.UpdateValues("einkaufartikelpositionen", $"EinkaufartikelPositionenID={ID}", new Parameter("bLagerbebucht", this.lagerbebucht)) > 0) {
                this.beleg.SetModifiedExt();
            }
        }

        /// <summary>
        /// Wraps the single flag so both overloads share one code path.
        /// </summary>
        public virtual void QuickSave(QuickSaveEnumPos Param, Token Token) {
            this.QuickSave(new QuickSaveEnumPos[] { Param }, Token);
        }

        /// <summary>
        /// A position that has never been saved cannot be partly updated, so it gets a full Save
        /// instead.
        /// </summary>
        public virtual void QuickSave(QuickSaveEnumPos[] Params, Token Token) {
            if (this.isnew) {
                this.Save();
                return;
            }

            // Records whether this call entered edit mode, so that the finally block leaves it
            // only in that case and leaves a caller's edit session alone.
            var EditmodeGesetzt = false;
            if (!this.beleg.Editiermodus) {
                // Tries to enter edit mode; if the document is still not editable afterwards,
                // saving is refused with an exception.
                this.beleg.QueryEditmode(false, Token);
                if (!this.beleg.Editiermodus) {
                    throw new ApplicationException(Sprachtools.Translate("Der Beleg kann nicht gespeichert werden, da er sich nicht im Bearbeitungsmodus befindet.", Array.Empty<object>()));
                }

                EditmodeGesetzt = true;
            }

            IDbTransaction Transaktion = null;
            try {
                // Without modify permission for the purchase or sales document role, the method
                // returns silently. No transaction has been started yet, and the finally block
                // still leaves any edit mode entered above.
                if (!User.Current.RollePermission(beleg.BelegTyp.IstEinkaufbeleg() ? Rolle.WaWi_Einkauf_Belege : Rolle.WaWi_Verkauf_Belege, RolleAccess.Modify)) {
                    return;
                }

                Transaktion = this.dbConn.BeginTransaction_OBSOLETE();
                var parameter = new ParameterArray();
                // Maps each requested flag to its column. Some column names differ from the flag
                // names, e.g. fpAbschlagsMenge writes fpAbschlagMenge and fpGesamtPreisGaeb writes
                // fpGesamtpreisSchlussrechnung. Unknown flags are ignored.
                foreach (var param in Params) {
                    switch (param) {
                        case QuickSaveEnumPos.fpAbgerufeneMenge:
                            parameter.Add(new Parameter("fpAbgerufeneMenge", this.AbgerufeneMenge));
                            break;
                        case QuickSaveEnumPos.fpAbschlagsMenge:
                            parameter.Add(new Parameter("fpAbschlagMenge", this.abschlagMenge.NullSafeDecimal()));
                            break;
                        case QuickSaveEnumPos.fpAb2ReMenge:
                            parameter.Add(new Parameter("fpAb2ReMenge", this.ab2reMenge.NullSafeDecimal()));
                            break;
                        case QuickSaveEnumPos.fpInRechnung:
                            parameter.Add(new Parameter("fpInRechnung", this.InRechnung));
                            break;
                        case QuickSaveEnumPos.fpRetoureMenge:
                            parameter.Add(new Parameter("fpRetoureMenge", this.retoureMenge));
                            break;
                        case QuickSaveEnumPos.fpGesamtPreisGaeb:
                            parameter.Add(new Parameter("fpGesamtpreisSchlussrechnung", this.GesamtPreisGaeb));
                            break;
                        case QuickSaveEnumPos.fpAbschlagswert:
                            parameter.Add(new Parameter("fpAbschlagswert", this.Abschlagswert));
                            break;
                        case QuickSaveEnumPos.fpÜberlieferungsmenge:
                            parameter.Add(new Parameter("fpueberlieferungmenge", this.überlieferungsmenge));
                            break;
                        case QuickSaveEnumPos.MHD:
                            parameter.Add(new Parameter("dateMHD", this.mhd));
                            break;
                        case QuickSaveEnumPos.fpRohertrag:
                            parameter.Add(new Parameter("fpRohertrag", this.Rohertrag_MW));
                            break;
                        default:
                            break;
                    }
                }

                // When no flag maps to a column, no update is sent, but SetModified and the commit
                // still run.
                if (parameter.Count > 0) {
                    this.dbConn.UpdateValues("einkaufartikelpositionen", $"EinkaufArtikelPositionenID={this.id}", parameter.ToArray());
                }
                // The document is marked modified inside the transaction and reset only after a
                // successful commit. If anything throws, the catch rolls back and ResetModified is
                // skipped.
                this.beleg.SetModified();
                Transaktion.Commit();
                this.beleg.ResetModified();
            } catch {
                // Transaktion may still be null when the failure happened before the transaction
                // began.
                Transaktion?.Rollback();
                throw;
            } finally {
                // Errors while leaving edit mode are swallowed so they neither mask an exception
                // being rethrown nor turn a successful save into a failure.
                if (EditmodeGesetzt) {
                    try {
                        this.beleg.LeaveEditmode(false, this.beleg);
                    } catch { }
                }
            }
        }
        public virtual void RefreshLagerplanungen() {
            // Delegates to the order position this follow-up position belongs to.
            this.BestellungsPosition.RefreshLagerplanungen();
        }
        public virtual void Reload() {
        }
        public virtual void Save() {
            // Temporarily cumulated positions are never written.
            if (this.IsTempKumuliert) {
                return;
            }
            // For articles without stock keeping the target storage place is cleared, so
            // LagerPlatzID is written as null below.
            if (this.Artikel != null && !this.BasisArtikel.Bestandführung) {
                this.zielLager = null;
            }

            IDbTransaction Transaktion = null;
            try {
                Transaktion = this.dbConn.BeginTransaction_OBSOLETE();
                // Eintrag in BelegHistorie, falls Position neu ist
                if (this.isnew) {
                    // For a new row, quantities are taken over from the predecessor before the
                    // insert, and serial objects are taken over right after it.
                    this.Mengenüberführung(true, true, false);

                    this.Insert();
                    this.SerialÜbernahme();
                    // History gets an added entry for new rows and a changed entry otherwise.
                    BelegHistorie.ItemHinzugefügt(this.beleg, this, false);
                } else {
                    // Position hat Änderung erfahren
                    BelegHistorie.ItemGeändert(this.beleg, this);
                }

                // The single objects are saved before the column update, still inside the same
                // transaction.
                this.EinzelObjekte.Save();

                this.beleg?.SetModified();

                // Rewrites every stored column of the row. For a new position this runs after
                // Insert, so ID refers to the inserted row.
                this.dbConn.UpdateValues("einkaufartikelpositionen", "EinkaufArtikelPositionenID=" + this.ID.ToString(),
                  new Parameter("BelegPosition", this.belegPosition),
                  new Parameter("fpMenge", this.menge),
                  new Parameter("fpMaxMenge", this.maxMenge),
                  new Parameter("bRechnungsrestGeandert", this.RechnungsrestGeändert),
                  new Parameter("fpInRechnung", this.InRechnung),
                  new Parameter("fpRetoureMenge", this.retoureMenge),
                  new Parameter("fpAbgerufeneMenge", this.AbgerufeneMenge),
                  new Parameter("fpAbschlagMenge", this.abschlagMenge.NullSafeDecimal()),
                  new Parameter("fpueberlieferungmenge", this.überlieferungsmenge.NullSafeDecimal()),
                  new Parameter("fpAb2ReMenge", this.ab2reMenge.NullSafeDecimal()),
                  new Parameter("steuerschluesselID", this.stSchlID.NullsafeInt()),
                  new Parameter("kostenkontoID", this.kostenkontoID.NullsafeInt()),
                  new Parameter("SammelkontoEK", this.SammelkontoEK.ID.NullSafeID()),
                  new Parameter("SammelkontoVK", this.SammelkontoVK.ID.NullSafeID()),
                  new Parameter("AusgangslagerplatzID", this.ausgangslager?.ID),
                  new Parameter("LagerPlatzID", this.zielLager?.ID),
                  new Parameter("fpEKRabatt", this.lieferantenrabatt),
                  new Parameter("fpVKPreis", this.VKpreis),
                  new Parameter("fpEkp", this.ekp),
                  new Parameter("fpRabatt", this.rabatt),
                  new Parameter("fpEinzelpreis", this.einzelpreis),
                  new Parameter("fpGesamtpreis", this.GesamtPreis),
                  new Parameter("fpAbschlagswert", this.Abschlagswert),
                  new Parameter("fpGesamtpreisSchlussrechnung", this.GesamtPreisGaeb),
                  new Parameter("fpRohertrag", this.Rohertrag_MW),
                  new Parameter("dateMHD", this.mhd),
                  new Parameter("VertreterID1", this.vertreterID1.NullsafeInt()),
                  new Parameter("VertreterID2", this.vertreterID2.NullsafeInt()),
                  new Parameter("ProzentfuerVertreter2", this.VertreterAnteil2),
                  new Parameter("xArtikelDruckAnsicht", this.artikelDruckAnsicht),
                  new Parameter("aBelegPositionsNummer", this.belegPositionsNummer),
                  new Parameter("bRetourePos", this.istRetourePos),
                  new Parameter("fpGesamtgewicht", this.gewichtGesamt.Wert),
                  new WertParameter("fpEinzelGewicht", this.gewichtEinzel),
                  new EinheitParameter("fpEinzelGewichtWE", this.gewichtEinzel),
                  new Parameter("dateFaellig1", this.FälligkeitsDatum),
                  new Parameter("dateFaellig2", this.FälligkeitsDatum2),
                  new Parameter("VerknuepfteEinkaufArtikelPositionID", this.VerknuepfteFolgeArtikelPositionID.NullsafeInt())
                    );
                // Texts go in a second update without raising the document version. If a text is
                // too long, SaveTexte writes the rest and then throws, and the catch below rolls
                // everything back.
                this.SaveTexte(false, false);
                // BestellungsPosition aktualisieren
                if (this.dictBestellungsPosition.Count > 0) {
                    var p = new ParameterArray();
                    foreach (var key in this.dictBestellungsPosition.Keys) {
                        p.Add(new Parameter(key.ColumnName, this.dictBestellungsPosition[key]));
                    }
                    if (this.dbConn.UpdateValues(hauptBelegTable.TableName, $"{hauptBelegTable.BestellungArtikelPositionenID.ColumnName}={this.bestellungsPositionID}", p.ToArray()) > 0) {
                        this.BestellungsPosition.Beleg.SetModifiedExt();
                    }
                    this.dictBestellungsPosition.Clear();
                }

                // isnew is cleared only after the commit, so a failed save leaves the position new
                // and a retry goes through the insert path again.
                this.beleg.RegisterArtikelPosition(this);
                Transaktion.Commit();
                this.isnew = false;
            } catch (Exception) {
                Transaktion?.Rollback();
                throw;
            }
        }
        public virtual void ResetVerknüpftePosition() {
            this.VerknuepfteFolgeArtikelPosition = null;
        }
        public virtual void SaveArtikelbezeichnung2Sprachvariante() {
            this.SaveArtikelbezeichnung2Sprachvariante(false);
        }
        /// <summary>
        /// With NurParameter true, returns the parameter and writes nothing; otherwise writes it
        /// and returns null. A null text returns null and writes nothing. Text longer than
        /// MaxPacketSize minus 64 throws, e.g. a 1000 packet size allows 936 characters.
        /// </summary>
        public virtual Parameter SaveArtikelbezeichnung2Sprachvariante(bool NurParameter) {
            if (this.artikelbezeichnung2Sprachvariante != null) {
                if (this.artikelbezeichnung2Sprachvariante.Length > (this.dbConn.MaxPacketSize - 64)) {
                    throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden.", Array.Empty<object>()));
                }
                var Param = new Parameter("aArtikelbezeichnung2Sprache", this.artikelbezeichnung2Sprachvariante);
                if (NurParameter) {
                    return Param;
                }
                if (this.dbConn.UpdateValues(
                  "einkaufartikelpositionen", $"EinkaufArtikelPositionenID={this.ID}",
                  Param
                ) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            return null;
        }

        public virtual void SaveArtikelbezeichnungSprachvariante() {
            this.SaveArtikelbezeichnungSprachvariante(false);
        }

        /// <summary>
        /// Same pattern as the second description variant, for column aArtikelbezeichnungSprache.
        /// </summary>
        public virtual Parameter SaveArtikelbezeichnungSprachvariante(bool NurParameter) {
            if (this.artikelbezeichnungSprachvariante != null) {
                if (this.artikelbezeichnungSprachvariante.Length > (this.dbConn.MaxPacketSize - 64)) {
                    throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden.", Array.Empty<object>()));
                }
                var Param = new Parameter("aArtikelbezeichnungSprache", this.artikelbezeichnungSprachvariante);
                if (NurParameter) {
                    return Param;
                }
                if (this.dbConn.UpdateValues(
                  "einkaufartikelpositionen", $"EinkaufArtikelPositionenID={this.ID}",
                  Param
                ) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            return null;
        }
        public virtual void SaveDatumsWerte() {

        }
        public virtual void SaveFLNotiz() {
        }
        public virtual void SaveKurzText() {
            this.SaveKurzText(false);
        }
        /// <summary>
        /// Same build-or-write pattern and length limit, for the short text column aKurzText.
        /// </summary>
        public virtual Parameter SaveKurzText(bool NurParameter) {
            if (this.kurzText != null) {
                if (this.kurzText.Length > (this.dbConn.MaxPacketSize - 64)) {
                    throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden.", Array.Empty<object>()));
                }

                var Param = new Parameter("aKurzText", this.kurzText);
                if (NurParameter) {
                    return Param;
                }

                if (this.dbConn.UpdateValues(
                  "einkaufartikelpositionen", $"EinkaufArtikelPositionenID={this.ID}",
                  Param
                ) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            return null;
        }
        public virtual void SaveLangText() {
            this.SaveLangText(false);
        }
        /// <summary>
        /// Same build-or-write pattern and length limit, for the long text column aLangText.
        /// </summary>
        public virtual Parameter SaveLangText(bool NurParameter) {
            if (this.langText != null) {
                if (this.langText.Length > (this.dbConn.MaxPacketSize - 64)) {
                    throw new ApplicationException(Sprachtools.Translate("Der Kurztext kann auf Grund seiner Länge nicht gespeichert werden.", Array.Empty<object>()));
                }
                var Param = new Parameter("aLangText", this.langText);
                if (NurParameter) {
                    return Param;
                }
                if (this.dbConn.UpdateValues(
                  "einkaufartikelpositionen", $"EinkaufArtikelPositionenID={this.ID}",
                  Param
                ) > 0) {
                    this.beleg.SetModifiedExt();
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the text parameters in NurParameter mode and writes them in one update. Each
        /// collector's exception is caught so the other texts are still gathered and written.
        /// NurSprachVarianten skips short and long text.
        /// </summary>
        public virtual void SaveTexte(bool NurSprachVarianten, bool BelegVersionErhöhen = false) {
            Exception lastEx = null;

            var parameters = new ParameterArray();

            if (!NurSprachVarianten) {
                try {
                    parameters.Add(this.SaveKurzText(true));
                } catch (Exception Ex) {
                    lastEx = Ex;
                }
                try {
                    parameters.Add(this.SaveLangText(true));
                } catch (Exception Ex) {
                    lastEx = Ex;
                }

            }
            try {
                parameters.Add(this.SaveArtikelbezeichnungSprachvariante(true));
            } catch (Exception Ex) {
                lastEx = Ex;
            }
            try {
                parameters.Add(this.SaveArtikelbezeichnung2Sprachvariante(true));
            } catch (Exception Ex) {
                lastEx = Ex;
            }

            // SetModifiedExt runs only when rows changed and the caller asked for a version
            // increase.
            if ((parameters.Count > 0) && (this.dbConn.UpdateValues("einkaufartikelpositionen", String.Format("EinkaufArtikelPositionenID={0}", this.ID), parameters.ToArray()) > 0) && BelegVersionErhöhen) {
                this.beleg.SetModifiedExt();
            }

            // Only the last captured exception is rethrown, after the update has already run.
            if (lastEx != null) {
                throw lastEx;
            }
        }
        /// <summary>
        /// Seriennummern werden in die Folgeposition überführt.
        /// </summary>
        private void SerialÜbernahme() {
            // Skips predecessor objects with zero transfer quantity. Others are checked by
            // absolute value against the maximum allowed for this document type, so negative
            // quantities are covered too: -2 against a maximum of 1 throws. A FolgePositionsObjekt
            // is then constructed from this position and the source object; the instance is not
            // kept here.
            foreach (IPositionsEinzelObjekt obj in this.VorgängerPosition.EinzelObjekte) {
                if (obj.ÜberführungsMenge != 0) { // Ignorieren von bereits volständig überführten Objekten
                    if (Math.Abs(obj.ÜberführungsMenge) > Math.Abs(PositionsEinzelObjekt.MaxÜberführungsmenge(obj, this.beleg.BelegTyp))) {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Diese Seriennummer wurde bereits überführt.", Array.Empty<object>()));
                    }
                    new FolgePositionsObjekt(this, obj);
                }
            }
        }
        /// <summary>
        /// Unlike Only4Import_SetLagerBebucht, this writes without checking whether the row exists
        /// yet.
        /// </summary>
        private void SetLagerBebucht_(bool Lagerbebucht) {
            this.lagerbebucht = Lagerbebucht;
            if (this.user.Datenbankverbindung.UpdateValues("einkaufartikelpositionen", $"EinkaufartikelPositionenID={ID}",
              new Parameter("bLagerbebucht", this.lagerbebucht)) > 0) {
                this.beleg.SetModifiedExt();
            }
        }
        /// <summary>
        /// Queues a column value for the order position; a repeated column overwrites the earlier
        /// value. Save writes and clears the queue.
        /// </summary>
        private void Setze_BestellungsPosition(TableColumn Column, object Value) {
            if (this.dictBestellungsPosition.ContainsKey(Column)) {
                this.dictBestellungsPosition[Column] = Value;
            } else {
                this.dictBestellungsPosition.Add(Column, Value);
            }
        }
        /// <summary>
        /// Copies the predecessor's row and document IDs. A null argument returns false and leaves
        /// the IDs unchanged.
        /// </summary>
        internal bool SetzeVorgängerPosition(FolgeArtikelPosition APos) {
            if (APos != null) {
                this.vorgängerPositionID = APos.id;
                this.vorgängerBelegID = APos.Beleg.ID;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reloads the fields from the reader and drops the positions cache so it is rebuilt from
        /// the new state.
        /// </summary>
        public virtual void Sync_mit_BelegController(IDataReaderEx RD) {
            this.Load(RD);
            positionsCache = false;
            list_PositionsCache.Clear();
        }
        /// <summary>
        /// Returns the distinct loading numbers reached through shipment positions and shipments,
        /// joined by commas, e.g. "V1,V2", or an empty string when there are none. The query has no
        /// ORDER BY, so the order is whatever the database returns.
        /// </summary>
        public virtual string VerladungsAbfrage() {
            var res = "";
            var count = 0;

            using var Rd = dbConn.getResultReaderEx("SELECT DISTINCT v.nummer FROM sendung3position p JOIN sendung3 s ON s.Sendung3ID=p.Sendung3ID JOIN verladung v ON v.VerladungID=s.VerladungID WHERE p.EinkaufArtikelPositionenID=" + ID.ToString(), Array.Empty<Parameter>());
            while (Rd.Read()) {
                if (++count > 1) {
                    res += "," + Rd.GetString("Nummer");
                } else
                    res += Rd.GetString("Nummer");
            }
            return res;
        }
        /// <summary>
        /// True when the target is a Lieferschein or Wareneingang, the document is not a GAEB
        /// document, neither consignment flag is set and Menge is not negative. QuellBelegtyp does
        /// not change the outcome.
        /// </summary>
        public bool ÜberlieferungMöglich(BelegTyp ZielBelegtyp, BelegTyp QuellBelegtyp) {
            return ((ZielBelegtyp == BelegTyp.Lieferschein && QuellBelegtyp != BelegTyp.Lieferschein ||
                ZielBelegtyp == BelegTyp.Lieferschein || ZielBelegtyp == BelegTyp.Wareneingang ||
                (ZielBelegtyp == BelegTyp.Wareneingang && QuellBelegtyp != BelegTyp.Wareneingang)) &&
                !this.beleg.IstGaebBeleg && !this.VerkaufKonsignation && !this.EinkaufKonsignation && Menge >= 0);
        }
        public virtual bool Vorgangabgeschlossen() {
            return this.BestellungsPosition.Vorgangabgeschlossen();
        }
        /// <summary>
        /// Links this position to the carrier only when the carrier is a FolgeArtikelPosition whose
        /// order position is of type Gebindeträger; otherwise the link is left unchanged. gebdef is
        /// not read.
        /// </summary>
        public virtual void SetzeParameterFürGebindePosition(IArtikelPosition GebindeträgerPosition, Gebindedefinition gebdef) {
            if (GebindeträgerPosition is FolgeArtikelPosition && GebindeträgerPosition is FolgeArtikelPosition gbtp && gbtp.BestellungsPosition.FolgeverarbeitungsTyp == FolgeverarbeitungsTyp.Gebindeträger) {
                this.VerknuepfteFolgeArtikelPosition = gbtp;
            }
        }
        public static void ÜberführeGebindePositionsObjekte(IArtikelPosition artikelposition, IArtikelPosition gebindeposition, Gebindedefinition gebdef) {
            // Acts only when both positions are FolgeArtikelPosition instances and gebdef is
            // present.
            if (artikelposition == null || gebindeposition == null || gebdef == null || !(gebindeposition is FolgeArtikelPosition) || !(artikelposition is FolgeArtikelPosition)) {
                return;
            }
            // Further requires an article position that is not a service and a packaging position
            // that is a service.
            if (artikelposition.PositionsTyp == PositionsTyp.Dienstleistung || gebindeposition.PositionsTyp != PositionsTyp.Dienstleistung) {
                return;
            }

            var VorgängerVerkaufArtikelPosition = artikelposition.VorgängerPosition;
            var vorgängerdienstleistung = gebindeposition.VorgängerPosition;

            // For every packaging object and every article object, searches the predecessor
            // packaging objects for the one this packaging object came from. Service predecessors
            // are matched by packaging object ID, others by article object ID.
            foreach (var einkaufdienstleistungObj in gebindeposition.EinzelObjekte) {

                foreach (var obj in artikelposition.EinzelObjekte) {
                    bool found = false;
                    foreach (var vorgängervkdienstleistung in vorgängerdienstleistung.EinzelObjekte) {
                        if (vorgängervkdienstleistung.Position.PositionsTyp == PositionsTyp.Dienstleistung) {
                            if (vorgängervkdienstleistung.BestellungGebindeObjektID != einkaufdienstleistungObj.VorgängerObjekt.BestellungGebindeObjektID) {
                                continue;
                            }
                        } else {
                            if (vorgängervkdienstleistung.BestellungArtikelObjektID != einkaufdienstleistungObj.VorgängerObjekt.BestellungArtikelObjektID) {
                                continue;
                            }
                        }

                        // Uses DbConnection.Current rather than this position's connection.
                        var gebindezuordnungen = GebindeBestellungArtikelObjektZuordnung.GetZugeordneteArtikelZuordnungen(vorgängervkdienstleistung.BestellungGebindeObjektID, DatabaseLibrary.DbConnection.Current);
                        foreach (var gebindezuordnung in gebindezuordnungen) {
                            foreach (var artikelObjektInKonsignation in VorgängerVerkaufArtikelPosition.EinzelObjekte) {
                                // A match needs the assignment, the predecessor article object and
                                // the current article object's predecessor all to agree on the
                                // order-level article object ID. The assignment must also belong
                                // to the matched packaging object.
                                if (gebindezuordnung.BestellungGebindeObjektID == vorgängervkdienstleistung.BestellungGebindeObjektID && gebindezuordnung.BestellungArtikelObjektID == artikelObjektInKonsignation.BestellungArtikelObjektID && artikelObjektInKonsignation.BestellungArtikelObjektID == obj.VorgängerObjekt.BestellungArtikelObjektID) {
                                    var gefundeneVorgängerGebindeklss = einkaufdienstleistungObj as FolgePositionsObjekt;
                                    var gefundeneVorgängerArtikelKlss = obj as FolgePositionsObjekt;
                                    // Saves a purchase-level assignment carrying the article
                                    // object's quantity.
                                    new GebindeEinkaufArtikelObjektZuordnung() {
                                        EinkaufGebindeObjektID = gefundeneVorgängerGebindeklss.EinkaufGebindeObjektID,
                                        EinkaufArtikelObjektID = gefundeneVorgängerArtikelKlss.EinkaufArtikelObjektID,
                                        Menge = obj.Menge
                                    }.Save();
                                    found = true;
                                    // found, together with the breaks below, ends the whole search
                                    // for this article object after its first match. It is reset
                                    // for the next article object.
                                    break;
                                }
                            }
                            if (found) {
                                break;
                            }
                        }
                        if (found) {
                            break;
                        }
                    }



                }
            }


        }
        public static void ÜberführeGebindeLagerObjekte(IArtikelPosition artikelposition, IArtikelPosition gebindeposition, Gebindedefinition gebdef) {

        }

        #endregion
    }
}
