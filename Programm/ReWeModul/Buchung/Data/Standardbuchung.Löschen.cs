/*
 * Loads a booking's Buchungsvorgang rows, copies one booking's data into a new one, recalculates
 * document and due dates, and deletes a booking together with everything tied to it. Delete is the
 * core: it checks session state, deletes related storno bookings, then opens one transaction.
 * Inside it, it removes the other bookings of the same payment, EU tax follow-up bookings, the
 * Buchungsvorgang rows, open items or payments, and the buchung row itself, then recalculates
 * carry-forward, checks open-item consistency, renumbers and reopens the cash receipt. Recursive
 * Delete calls on freshly loaded instances set the flags Sammelzahlungbuchung, SucheStornierungen
 * or WeitereBuchungenLöschen so that the child does not repeat the parent's cascade.
 * GelöschteBuchungenIDs collects every removed ID for callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Währungen;

using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;

using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Zahlungsbedingungen;

using ReWeModul.Kassenbuch;
using ReWeModul.Sitzung;

using Stammdaten.Orte;

namespace ReWeModul.Buchung.Data {
    public partial class Standardbuchung : ILockableDatensatz, IStandardbuchung {

        #region Konstruktoren
        #region Protected Methoden
        /// <summary> Lädt die Buchungsvorgänge der Buchung </summary>
        private void Buchungvorgängeladen() {
            // LEFT JOIN keeps Buchungsvorgang rows that have no OrtID; aOrt and o.OrtID are then
            // null.
            const string Sql = @"SELECT bv.*, o.aOrt, o.OrtID
FROM buchungsvorgang bv
LEFT JOIN ort o ON o.OrtID=bv.OrtID
WHERE bv.BuchungID = ?;";

            // Each row found for this booking's ID becomes a Buchungsvorgang appended to
            // buchungsvorgänge; the list is not cleared first.
            using(var rd = dbConn.getResultReaderEx(Sql, new Parameter("BuchungID", ID))) {
                while(rd.Read()) {
                    var bv = new Buchungsvorgang(user);
                    bv.ID =	rd.GetInt32("BuchungVorgangID");
                    bv.BuchungID = ID;
                    // Optional key columns are read with GetNullsafeInt, while the row ID and both
                    // KontoArt columns are read with GetInt32.
                    bv.KstID = rd.GetNullsafeInt("KostenstelleID");
                    bv.KtrID = rd.GetNullsafeInt("KostentraegerID");
                    bv.nummer = new LaufendeNummer(rd["Nummer"].ToString());
                    bv.KontoID = rd.GetNullsafeInt("KontoID");
                    bv.GegenKontoID = rd.GetNullsafeInt("GegenKontoID");
                    bv.Kontonr = rd.GetNullsafeInt("Konto");
                    bv.GegenKontonr = rd.GetNullsafeInt("GegenKonto");
                    bv.UmsatzSoll = rd.GetDecimal("fpUmsatzSoll");
                    bv.UmsatzHaben = rd.GetDecimal("fpUmsatzHaben");
                    bv.Steuersatz = rd.GetDecimal("fpSteuersatz");
                    bv.StSchlID = DbConnection.DBToInt(rd["SteuerschluesselID"]);
                    bv.QStGewinnID = rd.GetNullsafeInt("QStGewinnID");
                    bv.QStMwStID = rd.GetNullsafeInt("QStMwStID");
                    bv.QStGwStID = rd.GetNullsafeInt("QStGwStID");
                    bv.OrtID = rd.GetNullsafeInt("OrtID");
                    bv.OrtName = rd.GetNullsafeString("aOrt");
                    // The stored integer is resolved to a KontoArt for the account side and, in
                    // the next line, for the counter-account side.
                    bv.KontoArtKonto = KontoArt.GetByID(rd.GetInt32("eKontoArtKonto"));
                    bv.KontoArtGKonto = KontoArt.GetByID(rd.GetInt32("eKontoArtGegenKonto"));
                    bv.Belegnummer1 = rd.GetString("aBelegnr1");
                    bv.Belegnummer2 = rd.GetString("aBelegnr2");
                    bv.BuchungText = rd.GetString("aBuchungstext");

                    buchungsvorgänge.Add(bv);
                }
            }
        }
        #endregion

        #region IDatensatz Members
        /// <summary>
        /// Both overloads hand the check to rowVersionInfo; the second checks the given BuchungID
        /// instead of this instance.
        /// </summary>
        public sbyte CheckEditmode() { return rowVersionInfo.CheckEditmode(); }
        public sbyte CheckEditmode(int BuchungID) { return rowVersionInfo.CheckEditmode(BuchungID); }

        /// <summary>
        /// Locks the row of table buchung whose BuchungID column equals this booking's BuchungID;
        /// virtual, so derived types can return another locker.
        /// </summary>
        protected virtual DataRowLocker CreateDataRowLocker() { return new DataRowLocker(user, "buchung", "BuchungID", BuchungID); }
        /// <summary> Kopiert die Daten (Datum, Konten, Bearbeiter, KST usw) der aktuellen Buchung zur neuen Buchung </summary>
        /// <param name="AktBuchung">Aktuelle Buchung, von der die Informationen entnommen werden</param>
        /// <param name="BearbeiterNeusetzen">Bei Vortrag muß der Bearbeiter neu gesetzt werden, bei normalem kopieren nicht</param>
        public void Datenkopieren(Standardbuchung AktBuchung, bool BearbeiterNeusetzen, bool DatumAktualsieren = true) {
            // Most fields are taken over one to one from AktBuchung; a few below are forced or
            // recalculated instead of copied.
            this.KontoSoll = AktBuchung.KontoSoll;
            this.KontoHaben = AktBuchung.KontoHaben;
            this.Betrag = AktBuchung.Betrag;
            this.Belegdatum = AktBuchung.Belegdatum;
            this.LeistungsDatum = AktBuchung.LeistungsDatum;
            this.DatumOhneSkonto = AktBuchung.DatumOhneSkonto;
            this.DatumMitSkonto1 = AktBuchung.DatumMitSkonto1;
            this.DatumMitSkonto2 = AktBuchung.DatumMitSkonto2;
            this.BuchungText = AktBuchung.BuchungText;
            // The copy is always marked with origin Kopieren, whatever the source's origin was.
            this.Herkunft = Herkunft.Kopieren;
            this.Anzahlungsart = AktBuchung.Anzahlungsart;
            this.Belegnummer1 = AktBuchung.Belegnummer1;
            this.Belegnummer2 = AktBuchung.Belegnummer2;
            this.Aufteilen = AktBuchung.Aufteilen;
            this.Splitkonten = AktBuchung.Splitkonten;
            this.Zahlungsbedingung = AktBuchung.Zahlungsbedingung;
            // The stack flag is reset to Buchung, so a copy of a booking from a closed session is
            // not itself marked closed.
            this.StapelKennzeichen = StapelKennzeichenTyp.Buchung;
            this.Steuerschlüssel = AktBuchung.Steuerschlüssel;
            this.SteuerBetrag = AktBuchung.SteuerBetrag;
            this.Steuersatz = AktBuchung.Steuersatz;
            this.StSchlWert = AktBuchung.StSchlWert;
            this.KSTSoll = AktBuchung.KSTSoll;
            this.KSTHaben = AktBuchung.KSTHaben;
            this.KTRSoll = AktBuchung.KTRSoll;
            this.KTRHaben = AktBuchung.KTRHaben;
            this.AktSitzung = AktBuchung.AktSitzung;
            this.DatevAktiv = AktBuchung.DatevAktiv;
            this.DatevSchl = AktBuchung.DatevSchl;
            this.SkontoBetrag = AktBuchung.SkontoBetrag;
            this.SkontoEin = AktBuchung.SkontoEin;
            this.SkontoSteuer = AktBuchung.SkontoSteuer;
            this.Währung = AktBuchung.Währung;
            this.Kurs = AktBuchung.Kurs;
            this.UrsprungsBelegnummer1 = AktBuchung.UrsprungsBelegnummer1;
            this.SammelkontoEK = AktBuchung.SammelkontoEK;
            this.SammelkontoVK = AktBuchung.SammelkontoVK;
            this.Fakturahinweis = AktBuchung.Fakturahinweis;
            // Example: for a carry-forward (BearbeiterNeusetzen true) the current user becomes
            // editor; for a plain copy the source's editor is kept.
            this.Bearbeiter = BearbeiterNeusetzen ? user : AktBuchung.Bearbeiter;
            this.fibuParameter = AktBuchung.fibuParameter;
            // Booking date comes from the database server clock with the time part cut off.
            this.BuchungDatum = user.Datenbankverbindung.GetDate().Date;

            this.IsNew = true;

            // Belegdatum and LeistungsDatum were copied above; this call either writes the same
            // source values again or replaces them with today and recomputes due dates.
            DatumAktualisieren(DatumAktualsieren, AktBuchung.Belegdatum, AktBuchung.LeistungsDatum);
        }

        /// <summary>
        /// Entscheidet ob das Datum für die Buchung so bleibt oder ob es auf das heutige aktualisiert wird
        /// </summary>
        public void DatumAktualisieren(bool DatumAktualisieren, DateTime Belegdatum, ZephirDate Leistungsdatum) {
            // False keeps the passed dates unchanged. True sets Belegdatum to the server's current
            // date and time (time not stripped, unlike BuchungDatum), clears LeistungsDatum and
            // recomputes the due dates.
            if(!DatumAktualisieren) {
                this.Belegdatum = Belegdatum;
                this.LeistungsDatum = Leistungsdatum;
            }
            else {
                this.Belegdatum = user.Datenbankverbindung.GetDate();
                this.LeistungsDatum = null;
                // Must run after Belegdatum is set, because the due dates are computed from it.
                FälligkeitsDatenSetzen();
            }
        }

        /// <summary> Liefert das Datum zum Jahr passend für die Buchungen des Zeitpunkts. </summary>
        /// <param name="Jahr">4-stelliges Jahr</param>
        /// <returns>1.1.Jahr 00:00:00</returns>
        public DateTime Datumholen(int Jahr) {
            // Example: 2024 gives 1 Jan 2024 00:00:00; a year outside 1 to 9999 makes the DateTime
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime(Jahr, 1, 1);
        }

        #endregion

        /// <summary>
        /// Damit die einzelnen ReWe-Buchungen auch ohne Hauptbuchung synchronisiert werden können, muss dies auf Ebene 
        /// der ReWe-Buchungsliste gemacht werden. Wird die Buchung allerdings aus einem anderen Modul (z.B. Daten.Lager)
        /// gelöscht und im Datenbestand ist keine Buchungsliste unterstützt diese Funktion auf diese Weise von Haus aus nicht.
        /// Damit doch keine andere Buchung mit der falschen ReWe-Nr. durchs Programm herumgeistert, wird hier ok eine Nummern-
        /// synchronisation durchgeführt, falls in der FiBuEinrichtung NeuNummerierung gesetzt ist.
        /// </summary>
        public virtual void Delete() {
            // The message buffer is discarded; session status is enforced and the open-item check
            // is on.
            var buf = new StringBuilder();
            this.Delete(false, ref buf, true);
        }
        /// <summary> Löscht den Datensatz in der Datenbank. </summary>
        public virtual void Delete(bool BuchungsstatusIgnorieren, ref StringBuilder Meldung, bool PrüfungOP = true) {
            // The stack flag is re-read from the database rather than taken from memory, so a
            // session closed after this instance was loaded is still detected.
            stapelKennzeichen = (StapelKennzeichenTyp)Convert.ToInt32(dbConn.getScalar("SELECT eStapelKennzeichen FROM buchung WHERE BuchungID = ?", new Parameter("BuchungID", ID)));
            if(stapelKennzeichen == StapelKennzeichenTyp.Naechstes && !BuchungsstatusIgnorieren) throw new ApplicationException(Sprachtools.Translate("Die Sitzung ist abgeschlossen."));
            // deleted is set near the end of a successful delete, so a second call on the same
            // instance is refused.
            if(deleted) throw new ApplicationException(Sprachtools.Translate("Die Buchung ist bereits gelöscht."));

            Meldung = MeldungBuchungAusgeben(this, Meldung);

            // Only carry-forward bookings look for their stornos. Each storno is deleted through
            // its own Delete call, before this booking's transaction begins, with
            // SucheStornierungen false so it does not search again and with the open-item check
            // off.
            if(Herkunft == Herkunft.Vortrag && SucheStornierungen) {
                // Suche alle Stornobuchungen und lösche diese gleich mit
                List<int> IDListe = new List<int>();
                IDListe = SucheStornobuchungen(ID, IDListe);
                if(IDListe.Count > 0) {
                    foreach(int StornoID in IDListe) {
                        Standardbuchung StBuchung = new Standardbuchung(user, StornoID);
                        StBuchung.SucheStornierungen = false;
                        StBuchung.Delete(BuchungsstatusIgnorieren, ref Meldung, false);
                    }
                }
            }

            // Bei einer Zahlung müssen alle Buchungen der Zahlung ermittelt werden
            var AlleBuchungen = new ArrayList();
            // Bookings that are themselves part of a payment cascade skip this. For a payment or
            // SEPA direct debit with a valid ZahlungID, all bookings sharing that payment are
            // collected, this one included, so a count above one means a collective payment.
            if(!Sammelzahlungbuchung && DatensatzToolkit.IsValidID(ZahlungID) && (Herkunft == Herkunft.Zahlung || Herkunft == Herkunft.SEPALasten)) {
                using(var rd = dbConn.getResultReaderEx("SELECT bu.BuchungID FROM buchung bu WHERE bu.ZahlungID = ?", new Parameter("ZahlungID", ZahlungID))) {
                    while(rd.Read()) {
                        AlleBuchungen.Add(rd.GetInt32("BuchungID"));
                    }
                }
                // Frage nach allen zugehörigen Buchungen zu löschen
                if(AlleBuchungen.Count > 1 && Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es liegt eine Sammelzahlung vor. Möchten Sie alle dazugehörigen Buchungen löschen?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    throw new ApplicationException(Sprachtools.Translate("Löschung abgebrochen."));
            }

            // The edit lock is taken before the transaction; the catch block releases it again on
            // failure.
            QueryEditmode();
            try {

                dbConn.BeginTransaction_OBSOLETE();

                ArrayList Buchungen = new ArrayList();
                if(!Sammelzahlungbuchung) {
                    // Only the top-level call resets the list; siblings deleted below add their
                    // IDs to their own instance, and this instance records them here.
                    GelöschteBuchungenIDs.Clear();
                    foreach(int SammelBuchungID in AlleBuchungen) {
                        if(SammelBuchungID != ID) {
                            // Each sibling is flagged Sammelzahlungbuchung, so its own Delete
                            // skips the payment lookup, open-item or payment removal and the
                            // consistency checks. It is kept in Buchungen so it can be checked
                            // after this booking is gone.
                            var AlleBuchung = new Standardbuchung(user, SammelBuchungID);
                            AlleBuchung.Sammelzahlungbuchung = true;
                            AlleBuchung.Delete();
                            Buchungen.Add(AlleBuchung);
                            GelöschteBuchungenIDs.Add(SammelBuchungID);
                            // An attached EU tax booking is deleted as well and reported under the
                            // heading "Steuer".
                            if(AlleBuchung.EUBuchung != null) {
                                AlleBuchung.EUBuchung.Delete();
                                Buchungen.Add(AlleBuchung.EUBuchung);
                                GelöschteBuchungenIDs.Add(AlleBuchung.EUBuchungID);
                                string SubMeldung = Sprachtools.Translate("Steuer");
                                MeldungFolgebuchungAusgeben(SubMeldung, AlleBuchung.EUBuchung.KontoSoll.KontoNr.ToString(), AlleBuchung.EUBuchung.KontoSoll.Bezeichnung, AlleBuchung.EUBuchung.KontoHaben.KontoNr.ToString(), AlleBuchung.EUBuchung.KontoHaben.Bezeichnung, AlleBuchung.EUBuchung.Betrag, AlleBuchung.AktSitzung.Bezeichnung, true);
                            }
                        }
                    }
                    GelöschteBuchungenIDs.Add(ID);
                    if(EUBuchung != null) {
                        EUBuchung.Delete();
                        Buchungen.Add(EUBuchung);
                        GelöschteBuchungenIDs.Add(EUBuchungID);
                        string SubMeldung = Sprachtools.Translate("Steuer");
                        MeldungFolgebuchungAusgeben(SubMeldung, EUBuchung.KontoSoll.KontoNr.ToString(), EUBuchung.KontoSoll.Bezeichnung, EUBuchung.KontoHaben.KontoNr.ToString(), EUBuchung.KontoHaben.Bezeichnung, EUBuchung.Betrag, EUBuchung.AktSitzung.Bezeichnung, true);
                    }
                }

                BuchungsvorgängeLöschen();

                // Cleanup depends on origin. Kasse, Vortrag, Nachtrag, Umbuchung, or SQL without a
                // predecessor or with a predecessor not from Zahlung or SEPALasten remove open
                // items. Zahlung, SEPALasten, or SQL whose predecessor is Zahlung or SEPALasten
                // remove the payment. Any other origin removes neither.
                if(!Sammelzahlungbuchung) {
                    // Vorgängerbezogene Saldenvortragbuchungen richten sich nach der Herkunft der Vorgängerbuchung
                    if(Herkunft == Herkunft.Kasse || Herkunft == Herkunft.Vortrag
                        || (Herkunft == Herkunft.SQL && (VorgängerBuchung == null || (VorgängerBuchung.Herkunft != Herkunft.Zahlung && VorgängerBuchung.Herkunft != Herkunft.SEPALasten)))) {
                        OffenePostenLöschen();
                    }
                    else if(Herkunft == Herkunft.Zahlung || Herkunft == Herkunft.SEPALasten
                        || (Herkunft == Herkunft.SQL && VorgängerBuchung != null && (VorgängerBuchung.Herkunft == Herkunft.Zahlung || VorgängerBuchung.Herkunft == Herkunft.SEPALasten))) {
                        ZahlungLöschen();
                    }
                    else if(Herkunft == Herkunft.Nachtrag || Herkunft == Herkunft.Umbuchung) {
                        OffenePostenLöschen();
                    }
                }
                dbConn.nonquery("DELETE FROM buchung WHERE BuchungID = ?", new Parameter("BuchungID", ID));

                // For every origin except Vortrag the carry-forward is recalculated right after
                // the row is gone; a Vortrag booking is recalculated only in the repair branch
                // below.
                if(Herkunft != Herkunft.Vortrag) {
                    Vortragsbuchung.VortragsBuchungManuell(this, AktPeriode.Geschäftsjahr, fibuParameter, true, false);
                }

                // Collective-payment siblings and SQL-origin bookings skip all consistency checks.
                // PrüfungOP false skips only this booking's own check; the bookings in Buchungen
                // are still checked.
                if(!Sammelzahlungbuchung && Herkunft != Herkunft.SQL) {
                    if(PrüfungOP && !KonsistenzPrüfungOPSumme()) {
                        // For a carry-forward, a second recalculation with its last flag set is
                        // tried first, and the delete fails only if the sums still do not match.
                        if(Herkunft == Herkunft.Vortrag) {// Sonderfall Saldenvortrag, OP kann nach Entfernen des Vortrages durch direkten Abgleich der Kontostände wieder hergestellt werden.
                            Vortragsbuchung.VortragsBuchungManuell(this, AktPeriode.Geschäftsjahr, fibuParameter, true, true);
                            if(!KonsistenzPrüfungOPSumme()) throw new ZephirIllegalOperationException(KonsistenzWarnung_Saldenvortrag);
                        } else {
                            throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
                        }
                    }

                    // Buchungen holds the deleted siblings and EU bookings; any mismatch there
                    // aborts and rolls back the whole delete.
                    foreach(Standardbuchung AlleBuchung in Buchungen) {
                        if(!AlleBuchung.KonsistenzPrüfungOPSumme()) throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
                    }
                }

                // Renumbering runs only outside Korrekturmodus and only when NeuNummerierung is
                // set in the parameters.
                if(!Korrekturmodus && fibuParameter.NeuNummerierung) NummernAktualisieren();

                deleted = true;

                // Falls es eine Kassenbuchung ist, muss der Kassenbeleg auf unverbucht gesetzt werden
                if(WeitereBuchungenLöschen && kassenbelegID > 0) {
                    // Den Kassenbeleg auf unverbucht setzen
                    var AktKassenbeleg = new Kassenbeleg(user, kassenbelegID);
                    try {
                        // Marks the receipt as not booked so it can be booked again.
                        AktKassenbeleg.Verbucht = false;
                        AktKassenbeleg.Save();
                    }
                    catch(ApplicationException Ex) { throw Ex; }

                    // Das Kassenblatt wieder öffnen
                    var AktKassenblatt = new Kassenblatt(user, AktKassenbeleg.KassenblattID);
                    // The sheet is reopened only when it is closed or booked.
                    if(AktKassenblatt.Abgeschlossen || AktKassenblatt.Verbucht) AktKassenblatt.WiederÖffnen();

                    // Mehrere Buchungen normal löschen
                    foreach(int BuchungsID in dbConn.getSingleColumn_Int32("SELECT BuchungID FROM buchung WHERE KassenbelegID = ?", new Parameter("KassenbelegID", kassenbelegID))) {
                        if(BuchungsID != ID) {
                            var WeitereBuchung = new Standardbuchung(user, BuchungsID);
                            WeitereBuchung.WeitereBuchungenLöschen = false;
                            WeitereBuchung.Delete();
                            GelöschteBuchungenIDs.Add(BuchungsID);
                        }
                    }

                    // Releases the edit locks on the sheet and its cash book.
                    AktKassenblatt.LeaveEditmode(); AktKassenblatt.Kassenbuch.LeaveEditmode();
                }

                // Everything above, including nested deletes and the receipt changes, becomes
                // permanent only here.
                dbConn.Commit_OBSOLETE();

            }
            catch(Exception ex) {
                // On any failure the transaction is rolled back and the lock released. Constraint
                // errors become the "follow-up documents exist" message, lock and
                // illegal-operation errors are wrapped with their own text, and other exceptions
                // are rethrown unchanged.
                dbConn.Rollback_OBSOLETE();
                LeaveEditmode();
                if(ex is ZephirConstraintException)
                    throw new ApplicationException(Sprachtools.Translate("Die Buchung Nr.{0} in Sitzung {1} {2} kann nicht gelöscht werden.\nEs sind bereits Folgebelege (Mahnung, Zahlung usw.) vorhanden!", nummer, AktSitzung.Nummer, AktSitzung.Bezeichnung));
                else if(ex is EditmodeFailedException)
                    throw new ApplicationException(Sprachtools.Translate("Die Buchung Nr.{0} in Sitzung {1} {2} kann nicht gelöscht werden.\n{3}", nummer, AktSitzung.Nummer, AktSitzung.Bezeichnung, ex.Message));
                else if(ex is ZephirIllegalOperationException)
                    throw new ApplicationException(Sprachtools.Translate("Die Buchung Nr.{0} in Sitzung {1} {2} kann nicht gelöscht werden.\n{3}", nummer, AktSitzung.Nummer, AktSitzung.Bezeichnung, ex.Message));
                else
                    throw ex;
            }
        }
        /// <summary>
        /// Only clears the modified and new flags; field values are not reloaded.
        /// </summary>
        public virtual void Discard() {
            modified = false;
            if(isnew) isnew = false;
        }
        /// <summary>
        /// Lädt die Anhänge mit diesem Datensatz verlinkt.
        /// </summary>
        public List<IEcoDmsDokument> EcodmsDokumenteLaden(int BuchungID) {
            // Without an ecoDMS setup an empty list is returned. Otherwise the result holds
            // documents of the Standardbuchung table linked to the given ID whose FolgeDmsID is
            // null.
            var Anhänge = new List<IEcoDmsDokument>();
            if(VerweisManager.Instanz.EcoDMSEingestellt) {
                Anhänge = EcoDmsDokument.DokumenteLaden($"WHERE eTabellenname = {DmsOrdnerEnum.Standardbuchung.ID} AND DatensatzID = {BuchungID} AND FolgeDmsID IS NULL");
            }
            return Anhänge;
        }
        /// <summary>
        /// Without payment terms all three due dates are cleared.
        /// </summary>
        private void FälligkeitsDatenSetzen() {
            if(Zahlungsbedingung != null) {
                DatumOhneSkonto = Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat).Datum;
                // A zero discount rate falls back to the net-days date. Example: NettoTage 30,
                // SkontoTage 10, SkontoSatz 2, SkontoSatz2 0 gives DatumMitSkonto1 from 10 days,
                // while DatumMitSkonto2 equals DatumOhneSkonto from 30 days; fixed terms and
                // next-month handling are applied by Fälligkeitsdatumausrechnen.
                DatumMitSkonto1 = (Zahlungsbedingung.SkontoSatz > 0M) ? Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.SkontoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat).Datum : Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat).Datum;
                DatumMitSkonto2 = (Zahlungsbedingung.SkontoSatz2 > 0M) ? Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.SkontoTage2, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat).Datum : Zahlungsbedingung.Fälligkeitsdatumausrechnen(Belegdatum, Zahlungsbedingung.NettoTage, Zahlungsbedingung.FixeTermine, Zahlungsbedingung.Folgemonat).Datum;
            } else {
                DatumOhneSkonto = null;
                DatumMitSkonto1 = null;
                DatumMitSkonto2 = null;
            }
        }
        #endregion
    }
}
