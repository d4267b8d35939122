/*
 * Posts bookings to the ledger and answers payment queries for receipts and open items.
 * AufteilenVerbuchen runs one transaction around the whole split posting. It first sums tax per
 * tax key across the helper accounts. It then calls BuchungVerbuchen to write the header row and
 * OPVerbuchen for the open item. Next it creates one Buchungsvorgang per posting line against a
 * collective account, and commits only if both consistency checks pass. BelegBezahlt and
 * BereitsBezahlt read summed amounts from the open-item tables, and BuchungenLaden sets flags
 * telling whether linked EU and non-EU bookings exist.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using ReWeModul;
using ReWeModul.Buchung.Data;
using System;
using System.Collections.Generic;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Währungen;
using System.Linq;
using WindowsControlLibrary.Interfaces;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base.Helper;

namespace ReWeModul.Buchung.Data
{
    public partial class Standardbuchung : IStandardbuchung
    {
        /// <summary>
        /// Splits one booking over the helper accounts in Konten and posts everything in a single
        /// transaction. On success it clears isnew and modified. On any exception it rolls back and
        /// rethrows, wrapping ApplicationException messages in a translated error text.
        /// </summary>
        public void AufteilenVerbuchen(FiBuModul.Steuerschlüssel.Steuerschlüssel[] Steuerschlüssel, List<Hilfskonto> Konten)
        {
            KontoSoll = KontoSoll;
            KontoHaben = KontoHaben;
            Splitkonten = Konten;
            stSchl = Steuerschlüssel;
            // Looks up the Sachkonto with Nummer 0 in the configured account chart (SKR), taking
            // the newest year. It is the counter account for every Buchungsvorgang created below.
            int sammelkontoNr = Convert.ToInt32(dbConn.getScalar("SELECT SachkontoID FROM sachkonto WHERE Nummer=0 AND SKRNummer=" + (int)FiBuParameter.GetFibuParameter().SKR + " ORDER BY Jahr DESC LIMIT 1"));

            FiBuModul.Base.IKontoInterface sammelkonto = FiBuModul.Base.KontoFactory.CreateKonto(user, sammelkontoNr, FiBuModul.Base.KontoArt.Sachkonto);
            try
            {
                // The transaction covers the header row, the open item, all posting lines and both
                // consistency checks, so a failure at any step undoes all of them.
                dbConn.BeginTransaction_OBSOLETE();
                // Clears the rate and amount slot of every tax key before summing. The Steuersatz
                // and SteuerBetrag arrays need at least as many slots as this.Steuerschlüssel has
                // entries.
                for(int x = 0; x < this.Steuerschlüssel.Length; x++)
                {
                    Steuersatz[x] = 0;
                    SteuerBetrag[x] = 0;
                }
                // Gathers tax per key for the header row. Each helper account whose key matches
                // slot x adds its gross minus net to that slot and sets the slot's rate.
                foreach(Hilfskonto hkon in Konten)
                {
                    for(int x = 0; x < this.Steuerschlüssel.Length; x++)
                    {
                        // Example: helper accounts with gross 119 / net 100 and gross 238 / net
                        // 200 under the same key both match slot x. SteuerBetrag[x] becomes 19 +
                        // 38 = 57, and Steuersatz[x] takes that key's rate.
                        if(DatensatzToolkit.Vergleich(hkon.Steuerschlüssel, Steuerschlüssel[x]))
                        {
                            Steuersatz[x] = hkon.Steuerschlüssel.Steuersatz;
                            SteuerBetrag[x] = SteuerBetrag[x] + (hkon.BruttoBetrag - hkon.NettoBetrag);
                        }
                    }

                    // LeistungsDatum ends up as the value of the last helper account. With an
                    // empty list it keeps its previous value.
                    LeistungsDatum = hkon.LeistungsDatum;
                }
                // Haupt-Buchung
                BuchungVerbuchen();

                // Runs after BuchungVerbuchen has written the header row and set BuchungID, and
                // before any posting lines are created.
                OPVerbuchen(null); //immer zuerst op-Buchung verbuchen

                foreach(Hilfskonto hkon in Konten)
                {
                    // Customer, supplier and collective accounts get the outgoing booking text.
                    // All other accounts use their own line text.
                    if(hkon.Konto.KontoArt == FiBuModul.Base.KontoArt.Kunde || hkon.Konto.KontoArt == FiBuModul.Base.KontoArt.Lieferant || hkon.Konto.Funktion == FiBuModul.Base.KontoFunktion.Sammelkonto)
                    {
                        BuchungText = AusgangBuchText;
                    }
                    else
                    {
                        BuchungText = hkon.BuchungText;
                    }
                    // Each helper account leads to up to three postings on its side: the amount
                    // itself, a tax line and an open-item line. Each new Buchungsvorgang replaces
                    // the one held in aktBuchVorgang.
                    if(hkon.KontoSeite == FiBuModul.Base.KontoSeite.Soll)
                    {
                        // The turnover goes to cost centre and cost object only when they are set.
                        // The "as SachKonto" cast passes null when the account is not a Sachkonto.
                        hkon.Kostenstelle?.UmsatzBuchen(hkon.Konto as SachKonto, hkon.Betrag, decimal.Zero, AktPeriode);
                        hkon.Kostenträger?.UmsatzBuchen(hkon.Konto as SachKonto, hkon.Betrag, decimal.Zero, AktPeriode);

                        // Soll-Buchung
                        if(hkon.Steuerschlüssel.ID != FiBuParameter.NullSteuerschlüssel.ID)
                            aktBuchVorgang = new Buchungsvorgang(this, hkon.Konto, sammelkonto, hkon.NettoBetrag, FiBuModul.Base.KontoSeite.Soll, hkon.Kostenstelle, hkon.Kostenträger, hkon.Steuerschlüssel, BuchungText);
                        else
                            aktBuchVorgang = new Buchungsvorgang(this, hkon.Konto, sammelkonto, hkon.BruttoBetrag, FiBuModul.Base.KontoSeite.Soll, hkon.Kostenstelle, hkon.Kostenträger, hkon.Steuerschlüssel, BuchungText);
                        // Buchung Steuer
                        decimal SteuerBetr = hkon.BruttoBetrag - hkon.NettoBetrag;
                        // A tax line is created only when the account's function is Mehrwertst or
                        // Vorst and the key is not the null key. Example: gross 119, net 100 posts
                        // 19 to the key's MwSt or VSt account.
                        if(hkon.Konto.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst)
                        {
                            if(hkon.Steuerschlüssel.ID != FiBuParameter.NullSteuerschlüssel.ID)
                                aktBuchVorgang = new Buchungsvorgang(this, hkon.Steuerschlüssel.MwStKonto, sammelkonto, SteuerBetr, FiBuModul.Base.KontoSeite.Soll, null, null, hkon.Steuerschlüssel, "MwSt. " + hkon.BuchungText);
                        }
                        else if(hkon.Konto.Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                        {
                            if(hkon.Steuerschlüssel.ID != FiBuParameter.NullSteuerschlüssel.ID)
                                aktBuchVorgang = new Buchungsvorgang(this, hkon.Steuerschlüssel.VstKonto, sammelkonto, SteuerBetr, FiBuModul.Base.KontoSeite.Soll, null, null, hkon.Steuerschlüssel, "VorSt. " + hkon.BuchungText);
                        }
                        // Buchung Op-Buchung
                        if(hkon.Konto is PersonKonto)
                        {
                            // An open-item line goes to a collective account only when the
                            // booking's Soll or Haben side is a customer or supplier.
                            if(kontoArtHaben == FiBuModul.Base.KontoArt.Kunde || kontoArtHaben == FiBuModul.Base.KontoArt.Lieferant || kontoArtSoll == FiBuModul.Base.KontoArt.Kunde || kontoArtSoll == FiBuModul.Base.KontoArt.Lieferant)
                            {
                                // If either side is a supplier, the purchase collective account
                                // SammelkontoEK is used; otherwise the sales one, SammelkontoVK.
                                // The gross amount is posted.
                                aktBuchVorgang = new Buchungsvorgang(this, kontoArtSoll == FiBuModul.Base.KontoArt.Lieferant || kontoArtHaben == FiBuModul.Base.KontoArt.Lieferant ? SammelkontoEK : SammelkontoVK, sammelkonto, hkon.BruttoBetrag, FiBuModul.Base.KontoSeite.Soll, null, null, hkon.Steuerschlüssel, BuchungText);
                            }
                        }
                    }
                    else if(hkon.KontoSeite == FiBuModul.Base.KontoSeite.Haben)
                    {
                        // Mirrors the Soll branch with KontoSeite.Haben. One difference follows
                        // below: the tax lines here first overwrite BuchungText with the line's
                        // own text and translate the prefix.
                        hkon.Kostenstelle?.UmsatzBuchen(hkon.Konto as SachKonto, hkon.Betrag, decimal.Zero, AktPeriode);
                        hkon.Kostenträger?.UmsatzBuchen(hkon.Konto as SachKonto, hkon.Betrag, decimal.Zero, AktPeriode);

                        // Haben-Buchung
                        if(hkon.Steuerschlüssel.ID != FiBuParameter.NullSteuerschlüssel.ID)
                            aktBuchVorgang = new Buchungsvorgang(this, hkon.Konto, sammelkonto, hkon.NettoBetrag, FiBuModul.Base.KontoSeite.Haben,
                                hkon.Kostenstelle, hkon.Kostenträger, hkon.Steuerschlüssel, BuchungText);
                        else
                            aktBuchVorgang = new Buchungsvorgang(this, hkon.Konto, sammelkonto, hkon.BruttoBetrag, FiBuModul.Base.KontoSeite.Haben,
                                hkon.Kostenstelle, hkon.Kostenträger, hkon.Steuerschlüssel, BuchungText);
                        // Buchung Steuer
                        decimal SteuerBetr = hkon.BruttoBetrag - hkon.NettoBetrag;
                        // In this branch BuchungText is replaced by the helper account's text. The
                        // open-item line further down then also carries that text instead of the
                        // outgoing text.
                        if(hkon.Konto.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst)
                        {
                            BuchungText = hkon.BuchungText;
                            if(hkon.Steuerschlüssel.ID != FiBuParameter.NullSteuerschlüssel.ID)
                                aktBuchVorgang = new Buchungsvorgang(this, hkon.Steuerschlüssel.MwStKonto, sammelkonto, SteuerBetr,
                                    FiBuModul.Base.KontoSeite.Haben, null, null, hkon.Steuerschlüssel, Sprachtools.Translate("MwSt. ") + BuchungText);
                        }
                        else if(hkon.Konto.Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                        {
                            BuchungText = hkon.BuchungText;
                            if(hkon.Steuerschlüssel.ID != FiBuParameter.NullSteuerschlüssel.ID)
                                aktBuchVorgang = new Buchungsvorgang(this, hkon.Steuerschlüssel.VstKonto, sammelkonto, SteuerBetr,
                                    FiBuModul.Base.KontoSeite.Haben, null, null, hkon.Steuerschlüssel, Sprachtools.Translate("VorSt. ") + BuchungText);
                        }
                        // Buchung Op-Buchung
                        if(hkon.Konto is PersonKonto)
                        {
                            if(kontoArtHaben == FiBuModul.Base.KontoArt.Kunde || kontoArtHaben == FiBuModul.Base.KontoArt.Lieferant || kontoArtSoll == FiBuModul.Base.KontoArt.Kunde || kontoArtSoll == FiBuModul.Base.KontoArt.Lieferant)
                            {
                                aktBuchVorgang = new Buchungsvorgang(this, kontoArtSoll == FiBuModul.Base.KontoArt.Lieferant || kontoArtHaben == FiBuModul.Base.KontoArt.Lieferant ? SammelkontoEK : SammelkontoVK,
                                    sammelkonto, hkon.BruttoBetrag, FiBuModul.Base.KontoSeite.Haben, null, null, hkon.Steuerschlüssel, BuchungText);
                            }
                        }
                    }
                }
                // Both sums are checked only after all postings exist. A thrown exception reaches
                // one of the catch blocks below, which roll back the whole transaction.
                if(!KonsistenzPrüfungSumme())
                    throw new ZephirIllegalOperationException(KonsistenzWarnung_Summe);
                if(!KonsistenzPrüfungOPSumme())
                    throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
                dbConn.Commit_OBSOLETE();
                // The flags are cleared only after a successful commit, so a failed posting leaves
                // the object marked new or modified.
                isnew = false;
                modified = false;
            }
            catch(ApplicationException ex)
            {
                // Message example: an ApplicationException with message "Konto Soll ist nicht
                // definiert" is rethrown as the translated error text followed by a line break and
                // that message.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler in der Buchung aufgetreten!\n{0}", ex.Message));
            }
            catch(Exception ex)
            {
                // Other exceptions are also rolled back, then rethrown without wrapping.
                dbConn.Rollback_OBSOLETE();
                throw (ex);
            }
        }
        /// <summary>
        /// Returns how much of the receipt is settled in open items. It sums remaining Haben minus
        /// remaining Soll over all open items whose booking refers to the receipt as urBelegID.
        /// </summary>
        public decimal BelegBezahlt(IBeleg beleg)
        {
            try
            {
                decimal zahlung = decimal.Zero;
                // GROUP BY urBelegID yields at most one row. If the query returns null, the method
                // returns zero.
                var val = dbConn.getScalar("SELECT SUM(fpRestbetragHaben-fpRestbetragSoll) FROM offene_posten op LEFT JOIN buchung b USING(BuchungID) " +
                    "WHERE urBelegID=" + beleg.ID + " GROUP BY urBelegID");
                if(val != null)
                {
                    zahlung = Convert.ToDecimal(val);
                    // For suppliers the sign is reversed. Example: remaining Haben 0 and remaining
                    // Soll 50 give -50, which becomes 50 for a supplier.
                    if(beleg.Geschäftspartner.Typ == GeschäftspartnerTyp.Lieferant)
                        return -zahlung;
                }
                return zahlung;
            }
            catch(Exception ex)
            {
                // Rolls back the connection's current transaction before rethrowing the query
                // error.
                dbConn.Rollback_OBSOLETE();
                throw (ex);
            }
        }

        /// <summary>
        /// Returns the absolute sum of all payment amounts assigned to the open item. If getScalar
        /// returns null, Convert.ToDecimal yields 0. Example: assignments of -30 and -20 return 50.
        /// </summary>
        public decimal BereitsBezahlt(OffenePosten aktOP)
        {
            return Math.Abs(Convert.ToDecimal(dbConn.getScalar("SELECT SUM(fpZahlungsbetrag) FROM opzahlungzuordnung " +
                "WHERE opID=" + aktOP.ID.ToString() + " GROUP BY opID")));
        }

        /// <summary>
        /// Finds bookings linked to this one and records only whether any exist, split into EU and
        /// non-EU. The lists themselves are discarded.
        /// </summary>
        public void BuchungenLaden()
        {
            verknüpfteBuchungenGeladen = true;

            List<int> urBelege, stornos, urEUBelege;
            List<int> stornoEU;
            VerknüpfteBuchungenFinden(user, this, out urBelege, out urEUBelege, out stornos, out stornoEU);
            // Non-EU links count if there are original receipts or cancellations. The EU flag
            // below follows the same rule for the EU lists.
            verknüpfteNichtEUBuchungenExistieren = urBelege.Count > 0 || stornos.Count > 0;
            verknüpfteEUBuchungenExistieren = urEUBelege.Count > 0 || stornoEU.Count > 0;
        }

        /// <summary>
        /// Eine Buchung ohne Steuer. Gilt nur für die HauptBuchung, nicht für die Nebenbuchungen, falls aufteilt = true ist.
        /// </summary>
        public void BuchungVerbuchen()
        {
            // Writes the header row of the booking. It opens no transaction of its own; in
            // AufteilenVerbuchen it runs inside the caller's transaction.
            try
            {
                // Prüfe ob die Konten gesetzt sind
                if(KontoSoll == null)
                    throw new ApplicationException(Sprachtools.Translate("Konto Soll ist nicht definiert"));
                // Both accounts are checked first because their numbers, IDs and account types are
                // written into the row below.
                if(KontoHaben == null)
                    throw new ApplicationException(Sprachtools.Translate("Konto Haben ist nicht definiert"));
                //  Steuerbetrag aus dem Bruttobetrag herausrechnen (wenn gewünscht)
                if(!SteuerNichtAusrechnen)
                    SteuernErmitteln(betrag);
                // Withholding tax amounts are computed before the row is built, so the three
                // fpBetragQSt parameters carry current values.
                if(Quellensteuerbuchen)
                    QuellenSteuernErmitteln(true, false);

                // Correction mode keeps the existing number and ID. Delete removes the old
                // balances, and resetting Deleted keeps the object in use for the rewrite. New
                // bookings instead take the next number of the fiscal year.
                if(Korrekturmodus)
                {
                    // von der vorhandenen Buchung die Salden löschen.
                    Delete();

                    Deleted = false;
                }
                else
                    nummer = Laufnummer.GetBuchungsnummer(AktPeriode.JahrID);
                if(MRL_Base.MRLVerwenden)
                {
                    // Records each drawn number as "number;JahrID" in the MRL pool. The catch
                    // block resets that pool when posting fails.
                    MRL_Base.mrlBuchungsnummern.Add(nummer.ToString() + ";" + AktPeriode.JahrID.ToString());
                }

                // Column values for the buchung row. Nullable IDs, integers and strings go through
                // the NullSafe helpers.
                List<Parameter> parameters = new List<Parameter>();
                parameters.Add(new Parameter("PeriodeID", AktPeriode.ID));
                parameters.Add(new Parameter("SitzungID", SitzungID));
                parameters.Add(new Parameter("Nummer", nummer));
                parameters.Add(new Parameter("KontoSoll", KontoSoll.KontoNr));
                parameters.Add(new Parameter("KontoSollID", DbTools.NullSafeID(KontoSoll.ID)));
                parameters.Add(new Parameter("KontoHaben", KontoHaben.KontoNr));
                parameters.Add(new Parameter("KontoHabenID", DbTools.NullSafeID(KontoHaben.ID)));
                parameters.Add(new Parameter("SammelkontoEK", DbTools.NullSafeID(SammelkontoEK.ID)));
                parameters.Add(new Parameter("SammelkontoVK", DbTools.NullSafeID(SammelkontoVK.ID)));
                parameters.Add(new Parameter("fpBetrag", Betrag));
                // Tax data is stored in three fixed columns, so stSchl, Steuersatz, SteuerBetrag
                // and StSchlWert each need at least three entries.
                parameters.Add(new Parameter("SteuerschluesselID1", stSchl[0]));
                parameters.Add(new Parameter("SteuerschluesselID2", stSchl[1]));
                parameters.Add(new Parameter("SteuerschluesselID3", stSchl[2]));
                parameters.Add(new Parameter("fpSteuersatz1", Steuersatz[0]));
                parameters.Add(new Parameter("fpSteuersatz2", Steuersatz[1]));
                parameters.Add(new Parameter("fpSteuersatz3", Steuersatz[2]));
                parameters.Add(new Parameter("fpSteuerBetrag1", SteuerBetrag[0]));
                parameters.Add(new Parameter("fpSteuerBetrag2", SteuerBetrag[1]));
                parameters.Add(new Parameter("fpSteuerBetrag3", SteuerBetrag[2]));
                parameters.Add(new Parameter("fpStSchlWert1", StSchlWert[0]));
                parameters.Add(new Parameter("fpStSchlWert2", StSchlWert[1]));
                parameters.Add(new Parameter("fpStSchlWert3", StSchlWert[2]));

                parameters.Add(new Parameter("fpBetragQStGewinn", DbTools.NullSafeDecimal(qStGewinnBetrag)));
                parameters.Add(new Parameter("fpBetragQStMwSt", DbTools.NullSafeDecimal(qStMwStBetrag)));
                parameters.Add(new Parameter("fpBetragQStGwSt", DbTools.NullSafeDecimal(qStGwStBetrag)));

                parameters.Add(new Parameter("dateAktDatum", BuchungDatum));
                parameters.Add(new Parameter("dateBelegdatum", Belegdatum));
                parameters.Add(new Parameter("dateLeistungsDatum", LeistungsDatum));
                parameters.Add(new Parameter("dateStornierung", StornoDatum));

                parameters.Add(new Parameter("bStorniert", Storniert));
                parameters.Add(new Parameter("StornierungsUrBuchungID", DbConnection.NullsafeInt(StornierungsUrBuchungID)));
                parameters.Add(new Parameter("aBuchungText", BuchungText));
                parameters.Add(new Parameter("aFakturaNotizen", DbConnection.NullsafeString(Fakturahinweis)));
                parameters.Add(new Parameter("eHerkunft", Herkunft));
                parameters.Add(new Parameter("eAnzahlungsArt", Anzahlungsart));
                parameters.Add(new Parameter("UrBelegID", DbConnection.NullsafeInt(UrBelegID)));
                parameters.Add(new Parameter("KassenbelegID", DbConnection.NullsafeInt(KassenbelegID)));
                parameters.Add(new Parameter("aBelegnr1", Belegnummer1));
                parameters.Add(new Parameter("aUrsprungsBelegnr1", UrsprungsBelegnummer1));
                parameters.Add(new Parameter("aBelegnr2", Belegnummer2));
                parameters.Add(new Parameter("eKontoArtSoll", KontoSoll.KontoArt));
                parameters.Add(new Parameter("eKontoArtHaben", KontoHaben.KontoArt));

                parameters.Add(new Parameter("eStapelKennzeichen", StapelKennzeichenTyp.unverändert));
                parameters.Add(new Parameter("BearbeiterID", user.ID));

                parameters.Add(new Parameter("bPeriodischVerbuchen", PeriodischVerbuchen));
                parameters.Add(new Parameter("KostenstelleSollID", DbTools.NullSafeID(KSTSollID)));
                parameters.Add(new Parameter("KostenstelleHabenID", DbTools.NullSafeID(KSTHabenID)));
                parameters.Add(new Parameter("KostentraegerSollID", DbTools.NullSafeID(KTRSollID)));
                parameters.Add(new Parameter("KostentraegerHabenID", DbTools.NullSafeID(KTRHabenID)));

                parameters.Add(new Parameter("DatevSteuerSchluessel", DatevSchl));
                parameters.Add(new Parameter("fpSkonto", SkontoBetrag));
                // The DATEV flag is stored as set only when the DATEV interface is configured for
                // all bookings; otherwise false is written.
                parameters.Add(new Parameter("bDatevAktiv", fibuParameter.DatevSchnittstelle == FiBuModul.FiBuEinrichtung.DatevSchnittstelle.alleBuchungen ? DatevAktiv : false));
                parameters.Add(new Parameter("bSollbesteuerung", fibuParameter.SollBesteuerung));

                parameters.Add(new Parameter("fpKurs", Kurs));
                parameters.Add(new Parameter("WaehrungID", Währung));

                parameters.Add(new Parameter("ZahlungID", DbConnection.NullsafeInt(ZahlungID)));
                parameters.Add(new Parameter("OPBuchungID", DbConnection.NullsafeInt(OPBuchungID)));
                parameters.Add(new Parameter("WiederkehrendeBuchungID", DbConnection.NullsafeInt(WiederkehrendeBuchungID)));

                parameters.Add(new Parameter("bAufgeteilt", Aufteilen));

                if(Korrekturmodus)
                {
                    // In correction mode the row is written with the existing BuchungID instead of
                    // receiving a new ID.
                    parameters.Add(new Parameter("BuchungID", ID));
                }
                // BuchungID takes the ID returned by the insert. AufgeteilteKontenSpeichern runs
                // after it, once that ID is set.
                BuchungID = dbConn.InsertValues_ID("buchung", parameters.ToArray());
                AufgeteilteKontenSpeichern();
            }
            catch(Exception ex)
            {
                // Any failure resets the MRL number pool, which drops the number recorded above,
                // before the exception is rethrown.
                MRL_Base.BuchungsNummernPoolZurücksetzen();
                throw (ex);
            }
        }
    }
}
