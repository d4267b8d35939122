/*
 * Static helpers on documents that read positions and the database to derive figures: total
 * weight, ecoDMS archive metadata, linked pro-forma invoices, production-order constraint messages
 * and upper quantity limits for down payments, transfers and returns. KomplettPrüfung counts open
 * quantities with SQL on the document's positions and their linked order positions, and turns the
 * counts into the goods, invoice and closed flags. It writes those flags only when one differs
 * from the stored value, entering and leaving edit mode around the save if needed.
 * HauptBelege_KomplettPrüfung repeats that check for each linked main document through the shared
 * belegController field. The quantity helpers chain into one another and into PositionsToolkit,
 * each call narrowing the allowed quantity further.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten.Basis.Dms.ecoDMS;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary;
using WindowsControlLibrary.Misc;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using WaWi.Geschäftspartner;
using WaWi.Artikel;
using WaWi.Belege.WaWiEinrichtung;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Basisklasse für alle Belege (nicht-interface, nicht-enum)
    /// </summary>
    public abstract partial class BelegBase : BelegExt, IBeleg, IDatensatzExt, IDatensatz, IDatabaseRow, ILockableDatensatz2, ILockableDatensatz, ILagerbewegung, IDisposable
    {
        /// <summary>
        /// Returns the weight of all article positions in the given unit, or in the unit whose ID
        /// comes from the document's Wawieinrichtung when Einheit is null. Each position adds its
        /// stored total weight, its bill-of-materials weight, or a weight computed by
        /// Belege.PositionsGewichtBerechnen, in that order of preference.
        /// </summary>
        public static WertEinheit BerechneGesamtGewicht(
            IBeleg Beleg,
            Einheit Einheit)
        {
            Einheit einheit = EinheitenTabelle.GetEinheitByID(Einheit?.ID ?? Beleg.Wawieinrichtung.GewichtseinheitID);
            // Converting the document's own total and then zeroing it gives an accumulator that is
            // already in the target unit, so each addition below lands in that unit.
            WertEinheit gesamtGewicht = new WertEinheit(Beleg.Gesamtgewicht).Convert(einheit);
            gesamtGewicht.Wert = Decimal.Zero;
            foreach (IArtikelPosition artikelPosition in (IEnumerable<IArtikelPosition>)Beleg.ArtikelPositionen)
            {
                // A stored total weight is used only when it is present and not zero; a zero
                // weight falls through to the Stückliste or computed branch.
                if (artikelPosition.GewichtGesamt != null && artikelPosition.GewichtGesamt.Wert != Decimal.Zero)
                {
                    WertEinheit gewichtGesamt = artikelPosition.GewichtGesamt;
                    // Conversion happens only when the unit IDs differ, e.g. a 500 g position
                    // added to a kg total is converted to 0.5 first.
                    if (artikelPosition.GewichtGesamt.AktEinheit.ID != gesamtGewicht.AktEinheit.ID)
                        gewichtGesamt = artikelPosition.GewichtGesamt.Convert(gesamtGewicht.AktEinheit);
                    gesamtGewicht += gewichtGesamt;
                }
                else if (artikelPosition.PositionsTyp == PositionsTyp.Stückliste)
                    gesamtGewicht += artikelPosition.BerechneStücklistenGewicht(artikelPosition.Stückliste, artikelPosition.Menge);
                else
                {
                    // The computed position weight is converted to einheit before adding, with the
                    // position's own quantity as input.
                    WertEinheit positionsGewicht = Belege.PositionsGewichtBerechnen(artikelPosition, Beleg, artikelPosition.Menge).Convert(einheit);
                    gesamtGewicht += positionsGewicht;
                }
            }
            return gesamtGewicht;
        }

        /// <summary>
        /// Fills an EcoDmsDokument with the numbers, names and dates used to file this document in
        /// ecoDMS; the ERechnung flag is copied through unchanged.
        /// </summary>
        public static EcoDmsDokument EcoDokumentErstellen(IBeleg Beleg, bool ERechnung)
        {
            EcoDmsDokument ecoDmsDokument = new EcoDmsDokument();
            long? hauptbelegnummer = new long?();
            // A main document uses its own number. Any other document uses the number of the main
            // document behind its first position. With no positions, or a first position without
            // an order position, the field is left empty.
            if (BelegTypen.IstHauptbeleg(Beleg.BelegTyp))
                hauptbelegnummer = new long?(Beleg.BelegNummer);
            else if (Beleg.ArtikelPositionen != null && Beleg.ArtikelPositionen.Count > 0 && Beleg.ArtikelPositionen[0].BestellungsPosition?.Beleg != null)
                hauptbelegnummer = new long?(Beleg.ArtikelPositionen[0].BestellungsPosition.Beleg.BelegNummer);
            // The description carries the current local time, the document type name and the
            // document number, and is passed through Sprachtools.Translate with those three
            // values.
            string beschreibung = Sprachtools.Translate("[{0}] Dokument <ecodms> zu {1} {2} zugeordnet.", DateTime.Now.ToString(), Beleg.BelegTyp.ToString(), Beleg.BelegNummer);
            string ansprechpartnername = Beleg.Ansprechpartner?.VollName ?? string.Empty;
            string firma = Beleg.Geschäftspartner?.FirmBez1 ?? string.Empty;
            WaWi.Geschäftspartner.Geschäftspartner geschäftspartner = Beleg.Geschäftspartner;
            // Kundennummer is the business partner's number as text, or an empty string when the
            // document has no business partner.
            string nummer;
            if (geschäftspartner == null)
            {
                nummer = null;
            }
            else
            {
                nummer = geschäftspartner.Nummer.ToString();
            }
            if (nummer == null)
                nummer = string.Empty;
            string kundennummer = nummer;
            // Only invoice-type documents fill Rechnungsnummer; every other type leaves it empty.
            string rechnungsnummer = BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp) ? Beleg.BelegNummer.ToString() : string.Empty;
            // A missing main document number is stored as an empty string, not as null.
            ecoDmsDokument.Hauptbelegnummer = hauptbelegnummer.HasValue ? hauptbelegnummer.ToString() : "";
            ecoDmsDokument.Beschreibung = beschreibung;
            ecoDmsDokument.Ansprechpartnername = ansprechpartnername;
            ecoDmsDokument.Firma = firma;
            ecoDmsDokument.Kundennummer = kundennummer;
            ecoDmsDokument.Rechnungsnummer = rechnungsnummer;
            ecoDmsDokument.Belegnummer = Beleg.BelegNummer.ToString();
            ecoDmsDokument.BelegDatum = new DateTime?(Beleg.BelegDatum.Datum);
            ecoDmsDokument.ERechnung = ERechnung;
            return ecoDmsDokument;
        }

        /// <summary>
        /// Sucht die Proformarechnungen zum Beleg und ermittelt,
        /// ob alle bezahlt sind und welcher Betrag bezahlt wurde.
        /// </summary>
        public static bool Finde_Proformarechnungen(
          IBeleg Beleg,
          out bool IstBezahlt,
          out Decimal GezahlterBetrag,
          out List<ProformaRechnungen> ProformaRechnung)
        {
            if (BelegTypen.IstProformarechnung(Beleg.BelegTyp))
                ProformaRechnung = new List<ProformaRechnungen>();
            // The out list is a new, possibly empty list before any return, so callers can always
            // enumerate it.
            ProformaRechnung = new List<ProformaRechnungen>();
            // A main document finds pro-forma invoices through its order positions by
            // BestellungID; any other document joins its own positions to pro-forma positions
            // through the shared BestellungArtikelPositionenID. Both forms accept only the two
            // pro-forma types and group by pro-forma BelegID, so each pro-forma invoice appears
            // once.
            string command = BelegTypen.IstHauptbeleg(Beleg.BelegTyp) ? "SELECT pr.fpBezahlt,pr.BelegID AS ID,pr.bBezahlt,pr.bBezahlt,pr.BelegNummer,pr.BelegTyp,pr.dateAusgang,pr.fpProformarechnungsbetrag FROM bestellungartikelpositionen rpos,einkaufartikelpositionen prpos,einkaufbeleg pr WHERE rpos.BestellungID=? AND rpos.BestellungArtikelPositionenID=prpos.BestellungArtikelPositionenID AND (pr.BelegTyp=? OR pr.BelegTyp=?) AND prpos.BelegID=pr.BelegID GROUP by pr.BelegID" : "SELECT pr.fpBezahlt,pr.BelegID AS ID,pr.bBezahlt,pr.BelegNummer,pr.BelegTyp,pr.dateAusgang,pr.fpProformarechnungsbetrag  FROM einkaufartikelpositionen rpos,einkaufartikelpositionen prpos,einkaufbeleg pr WHERE rpos.BelegID=? AND rpos.BestellungArtikelPositionenID=prpos.BestellungArtikelPositionenID AND (pr.BelegTyp=? OR pr.BelegTyp=?) AND prpos.BelegID=pr.BelegID GROUP by pr.BelegID";
            // The parameters fill the "?" placeholders by position: document ID first, then the
            // two pro-forma types, so their order must match the query.
            using (IDataReaderEx resultReaderEx = DbConnection.Current.getResultReaderEx(command, new Parameter("BelegID", Beleg.ID), new Parameter("BelegTyp", BelegTyp.ProformarechnungVK), new Parameter("BelegTyp", BelegTyp.ProformarechnungAusgangsrechnung)))
            {
                // The first row sets IstBezahlt and GezahlterBetrag; later rows can only clear
                // IstBezahlt and add their paid amount. E.g. rows paid 100 (bBezahlt true) and 50
                // (false) give IstBezahlt false and GezahlterBetrag 150.
                if (resultReaderEx.Read())
                {
                    IstBezahlt = resultReaderEx.GetBoolean("bBezahlt");
                    GezahlterBetrag = resultReaderEx.GetNullsafeDecimal("fpBezahlt");
                    ProformaRechnungen proformaRechnungen = new ProformaRechnungen()
                    {
                        BelegNummer = resultReaderEx.GetNullsafeString("BelegNummer"),
                        BelegTyp = (BelegTyp)resultReaderEx.GetInt32("BelegTyp"),
                        BelegDatum = resultReaderEx.GetDateTime("dateAusgang").ToShortDateString(),
                        ProformaRechnungBetrag = resultReaderEx.GetNullsafeDecimal("fpProformarechnungsbetrag"),
                        BezahlterBetrag = resultReaderEx.GetNullsafeDecimal("fpBezahlt")
                    };
                    ProformaRechnung.Add(proformaRechnungen);
                    while (resultReaderEx.Read())
                    {
                        if (!resultReaderEx.GetBoolean("bBezahlt"))
                            IstBezahlt = false;
                        ProformaRechnungen weitereProformaRechnung = new ProformaRechnungen()
                        {
                            BelegNummer = resultReaderEx.GetNullsafeString("BelegNummer"),
                            BelegTyp = (BelegTyp)resultReaderEx.GetInt32("BelegTyp"),
                            BelegDatum = resultReaderEx.GetDateTime("dateAusgang").ToShortDateString(),
                            ProformaRechnungBetrag = resultReaderEx.GetNullsafeDecimal("fpProformarechnungsbetrag"),
                            BezahlterBetrag = resultReaderEx.GetNullsafeDecimal("fpBezahlt")
                        };
                        ProformaRechnung.Add(weitereProformaRechnung);
                        GezahlterBetrag += resultReaderEx.GetNullsafeDecimal("fpBezahlt");
                    }
                    return true;
                }
                // With no rows the method reports unpaid, zero paid and false, and the list stays
                // empty.
                IstBezahlt = false;
                GezahlterBetrag = new Decimal();
                return false;
            }
        }

        /// <summary>
        /// Reads the type of a document by ID straight from einkaufbeleg; when getScalar yields
        /// null, the enum value 0 is returned.
        /// </summary>
        public static BelegTyp GetBelegTyp(DbConnection DBConn, int BelegID)
        {
            object wert = DBConn.getScalar("SELECT BelegTyp FROM einkaufbeleg WHERE BelegID=" + BelegID.ToString());
            return wert != null ? (BelegTyp)Convert.ToInt32(wert) : 0;
        }

        /// <summary>
        /// Builds one translated message per link between a position and a production order, found
        /// either through FeAuftragBelegZuordnung IDs or through an outside-service ID. Any
        /// exception ends the loop and the messages collected up to then are returned.
        /// </summary>
        public static List<string> GetPPSconstraints(IList<IArtikelPosition> PosList)
        {
            List<string> meldungen = new List<string>();
            try
            {
                foreach (IArtikelPosition pos in (IEnumerable<IArtikelPosition>)PosList)
                {
                    // A null array means the position has no such assignments; an assignment ID
                    // whose production order is not found adds nothing.
                    int[] zuordnungIDs = pos.ConstraintFeAuftragBelegZuordnungIDs();
                    if (zuordnungIDs != null)
                    {
                        foreach (int idFeAuftragBelegZuordnung in zuordnungIDs)
                        {
                            LightweightFertigungsauftrag byFeAuftragBelegZuordnung = LightweightFertigungsauftrag.GetByFeAuftragBelegZuordnung(idFeAuftragBelegZuordnung);
                            if (byFeAuftragBelegZuordnung != null)
                                meldungen.Add(Sprachtools.Translate("Position {0} ist Fertigungsauftrag {1} zugeordnet.", pos.BelegPositionsNummer, byFeAuftragBelegZuordnung.VolleNummer));
                        }
                    }
                    int fremdleistungId = pos.ConstraintFremdleistungID();
                    // An ID of 0 means the position is not tied to an outside service.
                    if (fremdleistungId != 0)
                    {
                        LightweightFertigungsauftrag byFremdleistung = LightweightFertigungsauftrag.GetByFremdleistung(fremdleistungId);
                        if (byFremdleistung != null)
                        {
                            if (pos != null)
                                meldungen.Add(Sprachtools.Translate("Position {0} ist einer Fremdleistung in Fertigungsauftrag {1} zugeordnet.", pos.BelegPositionsNummer, byFremdleistung.VolleNummer));
                            else
                                meldungen.Add(Sprachtools.Translate("Eine Textposition ist einer Fremdleistung in Fertigungsauftrag {0} zugeordnet.", byFremdleistung.VolleNummer));
                        }
                    }
                }
            }
            catch
            {
            }
            return meldungen;
        }

        /// <summary>
        /// Für diesen Belegtyp muss für alle verknüpften HB der Status geprüft werden
        /// </summary>
        public void HauptBelege_KomplettPrüfung()
        {
            // Runs KomplettPrüfung for every linked main document ID in turn. When the shared
            // belegController has been disposed, a new strong controller replaces it before
            // loading, and the field keeps that new controller afterwards.
            foreach (int bestellungID in HauptBelege.BelegIDs)
            {
                if (belegController.IsDisposed)
                    belegController = BelegController.CreateBelegControllerStrong();
                KomplettPrüfung(belegController.Lade_Beleg(bestellungID, false));
            }
        }

        public static bool IsAbschlagsrechnung(IBeleg Beleg)
        {
            // True for outgoing or incoming invoices whose TypSchlüssel is Abschlagsforderung, and
            // for every pro-forma type regardless of key, since && binds tighter than ||.
            return ((Beleg.BelegTyp == BelegTyp.Ausgangsrechnung || Beleg.BelegTyp == BelegTyp.Eingangsrechnung) && Beleg.TypSchlüssel == TypSchlüssel.Abschlagsforderung || BelegTypen.IstProformarechnung(Beleg.BelegTyp));
        }

        /// <summary>
        /// Komplettprüfung:
        /// Prüft in Datenbank, ob ein Beleg abgeschlossen ist
        /// Abgeschlossen heißt:
        /// - Mindestens eine Position angegeben
        /// - Alle Positionen vollständig abgerufen
        /// </summary>
        public static void KomplettPrüfung(BelegBase Beleg)
        {
            if (Beleg == null)
                throw new ArgumentNullException();
            // All four flags start true; for cancellation, invoice, credit-note, Retoure and
            // EingangAbnahmeschein documents the checks below are skipped, so those documents are
            // stored as complete and closed.
            bool wareKomplett = true;
            bool wareKomplettMitEinl = true;
            bool vorgangAbgeschlossen = true;
            bool rechnungKomplett = true;
            BelegTyp belegTyp = Beleg.belegTyp;
            if (!BelegTypen.IstStornobeleg(belegTyp) && !BelegTypen.IstRechnungsbeleg(belegTyp) && !BelegTypen.IstGutschriftbeleg(belegTyp) && belegTyp != BelegTyp.Retoure && belegTyp != BelegTyp.EingangAbnahmeschein)
            {
                DbConnection current = DbConnection.Current;
                int ID = Beleg.ID;
                int anzahlHauptbelegPositionen = 0;
                int anzahlPositionen = 0;
                // Template documents never count as having goods or invoice complete.
                if (BelegTypen.IstVorlagebeleg(Beleg.BelegTyp))
                {
                    wareKomplett = false;
                    rechnungKomplett = false;
                }
                else if (BelegTypen.IstHauptbeleg(belegTyp))
                {
                    // Counts the main document's positions and how many still differ between
                    // called-off and ordered quantity, and between invoiced and ordered quantity.
                    // E.g. 3 positions, one with 5 of 10 called off, give NichtKomplett 1, so
                    // wareKomplett becomes false.
                    using (IDataReaderEx resultReaderEx = current.getResultReaderEx("SELECT COUNT(*) AS Cnt,IFNULL(SUM(IF(fpAbgerufeneMenge<>fpMenge,1,0)),0) AS NichtKomplett,IFNULL(SUM(IF(fpInRechnung<>fpMenge,1,0)),0) AS NichtInRechnung FROM bestellungartikelpositionen WHERE BestellungID=" + ID.ToString()))
                    {
                        if (resultReaderEx.Read())
                        {
                            anzahlHauptbelegPositionen = resultReaderEx.GetNullsafeInt("Cnt", 0);
                            if (anzahlHauptbelegPositionen > 0)
                            {
                                if (resultReaderEx.GetInt32("NichtKomplett") > 0)
                                    wareKomplett = false;
                                if (resultReaderEx.GetInt32("NichtInRechnung") > 0)
                                    rechnungKomplett = false;
                            }
                            else
                            {
                                // A main document without positions is treated as neither
                                // delivered nor invoiced.
                                wareKomplett = false;
                                rechnungKomplett = false;
                            }
                        }
                    }
                }
                else
                {
                    string abfrageAbrufMengeUngleich = " eap.fpAbgerufeneMenge <> eap.fpMenge";
                    string abfrageAbrufMengeGleich = " eap.fpAbgerufeneMenge = eap.fpMenge";
                    // Base query counting this document's positions joined to their order
                    // positions; each branch appends its own WHERE condition.
                    string query = "SELECT COUNT(*) FROM einkaufartikelpositionen eap JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID AND eap.BelegID = " + ID.ToString() + " WHERE ";
                    // Inquiries compare only called-off against ordered quantity, and the storage
                    // flag simply mirrors the goods flag.
                    if (belegTyp == BelegTyp.AusgangAnfrage || belegTyp == BelegTyp.EingangAnfrage)
                    {
                        if (Convert.ToInt32(current.getScalar(query + abfrageAbrufMengeUngleich)) != 0)
                            wareKomplett = false;
                        wareKomplettMitEinl = wareKomplett;
                    }
                    else
                    {
                        string gleich = "=";
                        string ungleich = "<>";
                        // The {0} is left open and filled later with "=" or "<>", testing whether
                        // flag value 2 is set in bap.LagerbelegeErzeugen.
                        string format = " (bap.LagerbelegeErzeugen&" + 2.ToString() + " {0} 0)";
                        // For an Auftrag, return positions are kept out of the goods count.
                        string ohneRetourePos = belegTyp == BelegTyp.Auftrag ? " eap.bRetourePos<>1 AND " : "";
                        // The {0} in the condition built by teilabfrageKomplettprüfung is filled
                        // with "=" for the goods count and "<>" for the storage count. A nonzero
                        // count clears the matching flag.
                        string teilabfrageWare = teilabfrageKomplettprüfung(belegTyp, false, format, abfrageAbrufMengeUngleich, abfrageAbrufMengeGleich);
                        string command = string.Format(query + ohneRetourePos + teilabfrageWare, gleich);
                        if (Convert.ToInt32(current.getScalar(command)) != 0)
                            wareKomplett = false;
                        string teilabfrageEinlagerung = teilabfrageKomplettprüfung(belegTyp, true, format, abfrageAbrufMengeUngleich, abfrageAbrufMengeGleich);
                        string commandEinlagerung = string.Format(query + teilabfrageEinlagerung, ungleich);
                        if (Convert.ToInt32(current.getScalar(commandEinlagerung)) != 0)
                            wareKomplettMitEinl = false;
                    }
                    string einkaufAlias = "e";
                    // Counts this document's own positions and those whose quantity differs from
                    // the invoiced quantity; a single such position clears rechnungKomplett.
                    using (IDataReaderEx resultReaderEx = current.getResultReaderEx("SELECT COUNT(*) AS Cnt,IFNULL(SUM(IF(" + einkaufAlias + ".fpMenge<>" + einkaufAlias + ".fpInRechnung,1,0)),0) AS NichtKomplett FROM einkaufartikelpositionen e WHERE e.BelegID=" + ID.ToString()))
                    {
                        if (resultReaderEx.Read())
                        {
                            anzahlPositionen = resultReaderEx.GetInt32("Cnt");
                            if (resultReaderEx.GetInt32("NichtKomplett") > 0)
                                rechnungKomplett = false;
                        }
                    }
                    // These five types get a second invoice check on the joined order positions.
                    bool bestellPositionenPrüfen = Beleg.BelegTyp == BelegTyp.Auftrag | Beleg.BelegTyp == BelegTyp.Lieferschein | Beleg.BelegTyp == BelegTyp.Warenrückgabe | Beleg.BelegTyp == BelegTyp.Lieferscheinstorno | Beleg.BelegTyp == BelegTyp.GutschriftVK;
                    // For these types, an open invoice quantity is checked again on the linked
                    // order positions while ignoring their return positions. The result then
                    // replaces rechnungKomplett and the position count.
                    if (!rechnungKomplett & bestellPositionenPrüfen)
                    {
                        string bestellAlias = "b";
                        using (IDataReaderEx resultReaderEx = current.getResultReaderEx("SELECT COUNT(*) AS Cnt,IFNULL(SUM(IF(" + bestellAlias + ".fpMenge<>" + bestellAlias + ".fpInRechnung AND " + bestellAlias + ".bRetourePos = 0,1,0)),0) AS NichtKomplett FROM einkaufartikelpositionen e JOIN bestellungartikelpositionen b ON b.BestellungartikelpositionenID=e.BestellungartikelpositionenID WHERE e.BelegID=" + ID.ToString()))
                        {
                            if (resultReaderEx.Read())
                            {
                                // The joined count includes only positions that have an order
                                // position, and it overwrites the earlier count used for the
                                // closed decision below.
                                anzahlPositionen = resultReaderEx.GetInt32("Cnt");
                                rechnungKomplett = resultReaderEx.GetInt32("NichtKomplett") == 0;
                            }
                        }
                    }
                }
                int anzahlRetourePositionen = 0;
                int anzahlAnderePositionen = 0;
                // Counts return positions up to the first non-return position, then stops, so anzahlAnderePositionen
                // is at most 1. It only tells whether every position is a return position.
                foreach (IArtikelPosition artikelPosition in (IEnumerable<IArtikelPosition>)Beleg.ArtikelPositionen)
                {
                    if (artikelPosition.IstRetourePos)
                        ++anzahlRetourePositionen;
                    else
                    {
                        ++anzahlAnderePositionen;
                        break;
                    }
                }
                // Status is false whenever neither query found a position (anzahlHauptbelegPositionen and anzahlPositionen both 0).
                // A Retoure, or an Auftragsbestätigung whose goods are complete and whose
                // positions are only return positions, counts as closed. Everything else is
                // decided by Belege.VorgangIsAbgeschlossen from the goods, invoice and delivery
                // flags.
                vorgangAbgeschlossen = anzahlHauptbelegPositionen != 0 || anzahlPositionen != 0 ? (belegTyp != BelegTyp.Retoure ? (!(wareKomplett && belegTyp == BelegTyp.Auftrag && (anzahlAnderePositionen == 0 && anzahlRetourePositionen > 0)) ? Belege.VorgangIsAbgeschlossen(belegTyp, wareKomplett, rechnungKomplett, wareKomplettMitEinl) : true) : true) : false;
            }
            // If all stored flags already match, nothing is written; WareErhalten is stored as
            // goods complete AND storage complete.
            if (Beleg.RechnungErhalten == rechnungKomplett && Beleg.VorgangAbgeschlossen == vorgangAbgeschlossen && Beleg.WareErhalten == (wareKomplett & wareKomplettMitEinl))
                return;
            // tempEditiermodus records whether this method entered edit mode itself, so only that
            // edit mode is left at the end and a caller's edit mode stays open.
            bool tempEditiermodus = false;
            if (!Beleg.Editiermodus)
            {
                Beleg.SetTempEditiermodus(Beleg, true);
                tempEditiermodus = true;
            }
            Beleg.RechnungErhalten = rechnungKomplett;
            Beleg.VorgangAbgeschlossen = vorgangAbgeschlossen;
            Beleg.WareErhalten = wareKomplett & wareKomplettMitEinl;
            // Saves through QuickSave with the StatusFlags selector after the three flags are set.
            Beleg.QuickSave(QuickSaveEnumBeleg.StatusFlags);
            if (!tempEditiermodus)
                return;
            Beleg.LeaveEditmode(false, null);
        }

        /// <summary>
        /// Upper quantity limit for taking a position into a down-payment or follow-up document. An
        /// already partly invoiced position starts from its open invoice quantity, bounded by zero
        /// and the not yet called-off quantity: Menge 10, InRechnung 4, AbgerufeneMenge 3 gives
        /// Clamp(6, 0, 7).
        /// </summary>
        public static Decimal MaxAbschlagsMenge(BelegTyp QuellBelegTyp, TypSchlüssel QbTypSchlüssel, BelegTyp ZielBelegTyp, TypSchlüssel ZbTypSchlüssel, IArtikelPosition Pos, bool WarnungenAnzeigen)
        {
            Decimal abschlagsmenge = new Decimal();
            Decimal maxMenge;
            if (Pos.InRechnung > Decimal.Zero)
            {
                maxMenge = FMath.Clamp(Pos.Menge - Pos.InRechnung, Decimal.Zero, Pos.Menge - Pos.AbgerufeneMenge);
            }
            else
            {
                // For a position not yet invoiced, the down-payment quantities of the position and
                // of its order position decide the starting limit.
                Decimal abschlagsmengePos = Pos.Abschlagsmenge;
                Decimal abschlagsmengeBestellung = Pos.BestellungsPosition.Abschlagsmenge;
                Decimal offenBestellung = Pos.BestellungsPosition.Menge - abschlagsmengeBestellung;
                Decimal offenPosition = Pos.Menge - abschlagsmengePos;
                // From a main document, the order position's down-payment quantity is taken off
                // the position quantity.
                if (BelegTypen.IstHauptbeleg(QuellBelegTyp))
                {
                    abschlagsmenge = abschlagsmengeBestellung;
                    maxMenge = FMath.Clamp(Pos.Menge - abschlagsmenge, Decimal.Zero, Pos.Menge - Pos.AbgerufeneMenge);
                }
                else if (Pos.BestellungsPosition.Menge - abschlagsmengeBestellung - offenPosition < Decimal.Zero)
                    maxMenge = FMath.Clamp(Math.Min(offenBestellung, offenPosition), Decimal.Zero, Pos.Menge - Pos.AbgerufeneMenge);
                else
                {
                    abschlagsmenge = abschlagsmengePos;
                    maxMenge = FMath.Clamp(Pos.Menge - abschlagsmenge, Decimal.Zero, Pos.Menge - Pos.AbgerufeneMenge);
                }
            }
            // For these source and target types, quantity already placed in order-acceptance
            // documents that refer to this position ID is subtracted; sales targets look at
            // Bestellannahme, purchase targets at EingangBestellannahme.
            if (QuellBelegTyp == BelegTyp.Ausgangsrechnung || QuellBelegTyp == BelegTyp.GutschriftEK || BelegTypen.IstProformarechnung(ZielBelegTyp))
            {
                BelegTyp belegTyp = !BelegTypen.IstEinkaufbeleg(ZielBelegTyp) ? BelegTyp.Bestellannahme : BelegTyp.EingangBestellannahme;
                string query = "SELECT SUM(fpMenge) \r\nFROM einkaufartikelpositionen eap \r\nLEFT JOIN einkaufbeleg eb ON eb.BelegID = eap.BelegID \r\n" + string.Format("WHERE BestellungArtikelPositionenID = {0} AND eb.BelegTyp = {1}", Pos.ID, (int)belegTyp);
                IList singleColumn = DbConnection.Current.getSingleColumn(query);
                Decimal bestellannahmeMenge = new Decimal();
                // An empty or null sum subtracts nothing.
                if (singleColumn != null && singleColumn.Count > 0 && singleColumn[0] != null)
                    bestellannahmeMenge = Convert.ToDecimal(singleColumn[0]);
                return maxMenge - bestellannahmeMenge;
            }
            bool überführungBegrenzen;
            // A sales source is limited when the position's own document is an Auftrag. Otherwise
            // consignment positions are limited for GutschriftVK, and other positions for
            // Lieferscheinstorno or for a Lieferschein that creates no storage documents.
            if (BelegTypen.IstVerkaufbeleg(QuellBelegTyp))
            {
                überführungBegrenzen = Pos.Beleg.BelegTyp == BelegTyp.Auftrag;
            }
            else
            {
                überführungBegrenzen = Pos.EinkaufKonsignation && QuellBelegTyp == BelegTyp.GutschriftVK || !Pos.EinkaufKonsignation && (QuellBelegTyp == BelegTyp.Lieferscheinstorno || QuellBelegTyp == BelegTyp.Lieferschein && !Pos.Beleg.EinlagerungErzeugen);
            }
            if (überführungBegrenzen)
            {
                // The result is the smaller of the down-payment limit and the transfer limit from
                // PositionsToolkit.
                Decimal maxÜberführungsMenge = PositionsToolkit.MaxÜberführungsMenge(Pos, ZielBelegTyp, ZbTypSchlüssel, false);
                return Math.Min(maxMenge, maxÜberführungsMenge);
            }
            if (QuellBelegTyp == BelegTyp.Ausgangsrechnung || QuellBelegTyp == BelegTyp.Eingangsrechnung)
            {
                if (QbTypSchlüssel == TypSchlüssel.Abschlagsforderung && (ZielBelegTyp == BelegTyp.Ausgangsrechnung || QuellBelegTyp == BelegTyp.Eingangsrechnung) && ZbTypSchlüssel == TypSchlüssel.Abschlagsforderung)
                    return Pos.Menge - Pos.InRechnung;
            }
            // Every combination not handled above allows no quantity.
            return 0M;
        }

        public Decimal MaxRückführungsmenge(IArtikelPosition Pos)
        {
            // Quantity that can still be taken back: MaxMenge minus the invoiced quantity for
            // invoice-type documents, or minus the called-off quantity otherwise. E.g. MaxMenge 10
            // with 4 called off gives 6.
            return Pos.MaxMenge - (BelegTypen.IstRechnungsbeleg(this.belegTyp) ? Pos.InRechnung : Pos.AbgerufeneMenge);
        }

        public static Decimal MaxÜberführungsMenge(BelegTyp QuellBeleg, BelegTyp ZielBeleg, TypSchlüssel ZB_TypSchlüssel, IArtikelPosition Pos, bool WarnungenAnzeigen)
        {
            // For a GAEB document being cancelled, the first main document ID is used to look up
            // GAEB positions; more than one entry, or a single entry with a valid ID key, blocks
            // the transfer with 0.
            if (BelegTypen.IstStornobeleg(ZielBeleg) && Pos.Beleg.IstGaebBeleg)
            {
                int[] hauptbelegIds = Belegdruck.GetHautbelegIDs(Pos.Beleg);
                if (hauptbelegIds != null && hauptbelegIds.Length != 0)
                {
                    Dictionary<int, GaebPosition> gaebPositionen = GaebSupport.ABRUndStornobelege(Pos.Beleg.ID, Pos.Beleg.BelegDatum, hauptbelegIds[0], out ZephirDataTable _, "0", "0", true, false, true, true, false);
                    if (gaebPositionen != null && (gaebPositionen.Count == 1 && DatensatzToolkit.IsValidID(gaebPositionen.Keys.First()) || gaebPositionen.Count > 1))
                        return 0M;
                }
            }
            // The toolkit limit for the source type is the start value; return targets replace it
            // with quantity minus already returned quantity.
            Decimal maxMenge = PositionsToolkit.MaxÜberführungsMenge(Pos, QuellBeleg, ZB_TypSchlüssel, false);
            if (BelegTypen.IstRetoureauftrag(ZielBeleg))
                maxMenge = Pos.Menge - Pos.RetoureMenge;
            else if (BelegTyp.Warenrückgabe == ZielBeleg)
                maxMenge = Pos.Menge - Pos.RetoureMenge;
            bool hauptbelegübergabe = BelegTypen.IstHauptbeleg(Pos.Beleg.BelegTyp);
            // Each document type in the transfer chain from the position's document to the target
            // lowers the limit further, as Clamp takes that type's maximum as its upper bound.
            foreach (BelegTyp Typ in Überführungskette(Pos.Beleg, ZielBeleg))
            {
                Decimal maxMengeTyp = MaxÜberführungsmenge(Typ, Pos, WarnungenAnzeigen, hauptbelegübergabe, ZB_TypSchlüssel);
                maxMenge = FMath.Clamp(maxMenge, Decimal.Zero, maxMengeTyp);
            }
            return maxMenge;
        }

        public static Decimal MaxÜberführungsmenge(BelegTyp Typ, IArtikelPosition Pos, bool WarnungenAnzeigen, bool Hautpbelegübergabe, TypSchlüssel ZB_TypSchlüssel = TypSchlüssel.Unknown)
        {
            // The toolkit handles every type except Kommissionierliste and Auftrag, an Auftrag
            // that creates a preparation slip, and both of these when the position is goods that
            // create storage documents. Only the remaining picking-list and order cases fall
            // through below.
            if ((Typ == BelegTyp.Kommissionierliste | Typ == BelegTyp.Auftrag) && (Pos.EinlagerungErzeugen && Pos.PositionsTyp == PositionsTyp.Ware) || Typ != BelegTyp.Kommissionierliste && (Typ != BelegTyp.Auftrag || Pos.RüstscheinErzeugen))
                return PositionsToolkit.MaxÜberführungsMenge(Pos, Typ, ZB_TypSchlüssel, Hautpbelegübergabe);
            // A down-payment target allows the quantity not yet covered by down payments.
            if (ZB_TypSchlüssel == TypSchlüssel.Abschlagsforderung)
                return Pos.Menge - Pos.Abschlagsmenge;
            Decimal offeneMenge = Pos.Menge - Pos.AbgerufeneMenge;
            Decimal lieferMenge = Pos.GetMaxLieferMenge(LieferbarkeitsTyp.Total, WarnungenAnzeigen, true);
            // The deliverable quantity is capped by the open quantity by absolute value: open 5
            // with deliverable 8 or -8 returns 5, while deliverable 3 returns 3.
            if (Math.Abs(lieferMenge) > offeneMenge)
                return offeneMenge;
            return lieferMenge;
        }

        public static bool Prüfe_ob_EinlagerungsscheinErzeugen(IBeleg B)
        {
            // True at the first article position that creates storage documents and is not an
            // ArtikelLager_Abholung position; other position kinds are skipped, and an empty
            // document gives false.
            if (B.Positionen.Count > 0)
            {
                foreach (IPosition position in (IEnumerable<IPosition>)B.Positionen)
                {
                    if (position is IArtikelPosition artikelPosition && (artikelPosition.EinlagerungErzeugen && artikelPosition.PositionsTyp != PositionsTyp.ArtikelLager_Abholung))
                        return true;
                }
            }
            return false;
        }

        public static bool Prüfe_ob_RüstscheinErzeugen(IBeleg B)
        {
            // True at the first article position that creates a preparation slip; non-article
            // positions are skipped and an empty document gives false.
            if (B.Positionen.Count > 0)
            {
                foreach (IPosition position in (IEnumerable<IPosition>)B.Positionen)
                {
                    if (position is IArtikelPosition artikelPosition && artikelPosition.RüstscheinErzeugen)
                        return true;
                }
            }
            return false;
        }

        public static void SetKonsistenzprüfungstoleranz(Decimal Toleranz)
        {
            // The tolerance is given as a percentage and stored as a fraction, e.g. 5 becomes
            // 0.05; the static field is shared by all documents.
            konsistenzprüfungstoleranz = Toleranz / 100M;
        }
    }
}
