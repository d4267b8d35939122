/*
 * Posts carry-forward bookings (Vortragsbuchung) into a business year and removes them again.
 * VortragsBuchungJahresabschluss does the posting. It nets the open items (offene_posten) of each
 * business partner and Sachkonto, and it takes the balances of Sachkonten flagged
 * bSaldouebernahme. Each result is booked against the configured SaldenvortragKukonto,
 * SaldenvortragLikonto or SaldenvortragSKkonto inside one new Sitzung. VortragsBuchungKorrektur
 * chains three steps in this order: delete the year's Herkunft.Bo bookings, re-create them, then
 * post a correction for every collected person account whose SaldoAktuell differs from
 * OffenePosten. The Dictionary of PersonKonto passed by ref is the state shared across those
 * steps. VortragsBuchungManuell separately replicates one booking into the later business years.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Sachkonto;
using ReWeModul.Sitzung;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using WaWi.Artikel;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace ReWeModul.Buchung.Data
{
    /// <summary>
    /// This class is used to calculate offsetting item.
    /// </summary>
    public class Vortragsbuchung
    {
        /// <summary>
        /// Method to add offsetting item.
        /// </summary>
        /// <param name="GeschäftsjahrID">The business year.</param>
        /// <param name="Meldungkomplett">The notification.</param>
        /// <param name="FibuParam">The configuration.</param>
        /// <param name="Personenkonten">The person accounts.</param>
        /// <returns>The notification.</returns>
        public static StringBuilder VortragsbuchungenErstellen(int GeschäftsjahrID, StringBuilder Meldungkomplett, FiBuParameter FibuParam, ref Dictionary<int, PersonKonto> Personenkonten)
        {
            try
            {
                // The previous year's ID is taken as the given ID minus one, e.g. 7 gives 6. If
                // IsValidID rejects it, no transaction is opened and Meldungkomplett comes back
                // unchanged.
                var VorGeschäftsjahrID = GeschäftsjahrID - 1;
                if (DatensatzToolkit.IsValidID(VorGeschäftsjahrID))
                {
                    // The creation runs in its own transaction, nested in any transaction the caller
                    // holds, so that a rollback also undoes the caller's pending work.
                    User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
                    // ORDER BY PeriodeID ASC LIMIT 1 selects the lowest period ID of the target
                    // year, and that period receives the new bookings.
                    string sql = @"SELECT PeriodeID
FROM buchungsperiode
" + string.Format("WHERE jahrid ={0} ORDER BY PeriodeID ASC LIMIT 1", GeschäftsjahrID);
                    System.Collections.IList listPeriode = DbConnection.Current.getSingleColumn_Int32(sql);
                    // A year without any period posts nothing, but the transaction opened above is
                    // still committed.
                    if (listPeriode != null && listPeriode.Count > 0)
                    {
                        int PeriodeID = Convert.ToInt32(listPeriode[0]);
                        BuchungPeriode AktPeriode = new BuchungPeriode(User.Current, PeriodeID);
                        GeschaeftsJahr GeschfjahrID = new GeschaeftsJahr(User.Current, VorGeschäftsjahrID);
                        GeschaeftsJahr AktjahrBuchung = new GeschaeftsJahr(User.Current, GeschäftsjahrID);
                        // Passing false selects the prior-year open-item filter and the Hilfskonto
                        // balance path in VortragsBuchungJahresabschluss. Meldungkomplett goes by
                        // ref, so a builder created there for a null argument is the one returned
                        // below.
                        VortragsBuchungJahresabschluss(User.Current, AktPeriode, FibuParam, false, ref Meldungkomplett, GeschfjahrID, AktjahrBuchung, ref Personenkonten);
                    }
                    User.Current.Datenbankverbindung.Commit_OBSOLETE();
                }
                return Meldungkomplett;
            }
            catch (Exception ex)
            {
                // The rollback ends this method's transaction before the exception is rethrown
                // with its original stack trace.
                User.Current.Datenbankverbindung.Rollback_OBSOLETE();
                throw;
            }
        }
        /// <summary>
        /// Method to delete offsetting item.
        /// </summary>
        /// <param name="GeschäftsjahrID">The business year.</param>
        /// <param name="Meldungkomplett">The notification.</param>
        /// <param name="Personenkonten">The person accounts.</param>
        /// <returns>The notification.</returns>
        public static StringBuilder VortragsbuchungenLöschen(int GeschäftsjahrID, StringBuilder Meldungkomplett, ref Dictionary<int, PersonKonto> Personenkonten)
        {
            try
            {
                // Herkunft.Bo is the origin that every booking created in this class is given, so
                // this query finds all carry-forward bookings of the year. Rows come ordered by
                // the booking referenced through StornierungsUrBuchungID, highest first.
                string sql = @"SELECT b.BuchungID 
FROM buchung b
LEFT JOIN buchung s ON s.buchungid = b.StornierungsUrBuchungID
JOIN buchungsperiode bp ON b.PeriodeID = bp.PeriodeID
" + string.Format("WHERE bp.jahrid ={0} AND b.eHerkunft = {1} \r\n", GeschäftsjahrID, (int)Herkunft.Bo) +
"ORDER BY s.buchungid DESC";
                User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
                // The reader stays open on the same connection while each booking is loaded and
                // deleted inside the loop.
                using (IDataReaderEx dr = User.Current.Datenbankverbindung.getResultReaderEx(sql))
                {
                    while (dr.Read())
                    {
                        // Each booking is loaded in full so that its accounts can be inspected
                        // before it is deleted.
                        Standardbuchung aktBuchung = new Standardbuchung(User.Current, dr.GetInt32("BuchungID"));
                        // Person accounts on either side are collected so that
                        // VortragsBuchungKorrekturPersonenkonten can later re-check their balance.
                        // The ContainsKey test keeps Dictionary.Add from throwing when the same
                        // account appears on several bookings.
                        if (aktBuchung.KontoSoll is PersonKonto && !Personenkonten.ContainsKey(aktBuchung.KontoSoll.ID))
                        {
                            Personenkonten.Add(aktBuchung.KontoSoll.ID, (PersonKonto)aktBuchung.KontoSoll);
                        }
                        if (aktBuchung.KontoHaben is PersonKonto && !Personenkonten.ContainsKey(aktBuchung.KontoHaben.ID))
                        {
                            Personenkonten.Add(aktBuchung.KontoHaben.ID, (PersonKonto)aktBuchung.KontoHaben);
                        }
                        // Delete takes Meldungkomplett by ref, so its messages go into the builder
                        // returned to the caller.
                        aktBuchung.Delete(true, ref Meldungkomplett, false);
                    }
                }
                // The commit comes only after the reader is disposed, so every row has been
                // deleted or an exception has already reached the rollback.
                User.Current.Datenbankverbindung.Commit_OBSOLETE();
                return Meldungkomplett;
            }
            catch (Exception ex)
            {
                User.Current.Datenbankverbindung.Rollback_OBSOLETE();
                throw;
            }
        }
        /// <summary>
        /// Method to book the offsetting items of a manual booking into the following business years.
        /// </summary>
        /// <param name="AktBuchung">The current booking.</param>
        /// <param name="AktjahrBuchung">The current business year.</param>
        /// <param name="FibuParameter">The configuration.</param>
        /// <param name="Korrektur">Flag to verify if the booking is a adjustment.</param>
        /// <param name="Vortrag">Flag to verify if the booking is a offsetting item.</param>
        /// <returns>True if no error occurred.</returns>
        public static bool VortragsBuchungManuell(Standardbuchung AktBuchung, GeschaeftsJahr AktjahrBuchung, FiBuParameter FibuParameter, bool Korrektur = false, bool Vortrag = false)
        {
            // Work starts only if automatic carry-forward for earlier years is configured, or
            // Vortrag is set, or the booking pairs a PersonKonto with a SachKonto that is not the
            // carry-forward setup account, in either direction. Otherwise the method falls through
            // to return true.
            if (FibuParameter.AutomatikSaldenVortragVorjahre || Vortrag || (AktBuchung.KontoSoll is PersonKonto && AktBuchung.KontoHaben is SachKonto && !AktBuchung.KontoHaben.IstSaldenVortragskontoEinrichtung)
            || (AktBuchung.KontoHaben is PersonKonto && AktBuchung.KontoSoll is SachKonto && !AktBuchung.KontoSoll.IstSaldenVortragskontoEinrichtung))
            {
                // The booking must lie in a period marked LtzMonVorjahr, or in a period whose
                // year-end closing is Vorläufig or Endgültig.
                if (AktBuchung.AktPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr || AktBuchung.AktPeriode.Jahresabschluss == Jahresabschluss.Vorläufig || AktBuchung.AktPeriode.Jahresabschluss == Jahresabschluss.Endgültig)
                {
                    // At least one of the two accounts must have Saldoübernahme set; otherwise
                    // nothing is replicated.
                    if (AktBuchung.KontoSoll.Saldoübernahme || AktBuchung.KontoHaben.Saldoübernahme)
                    {
                        try
                        {
                            // Vorjahre is the distance between the configured FiBu year and the
                            // booking's year; zero or a negative value skips the loop.
                            int Vorjahre = GeschaeftsJahr.DifferenzZwischenZweiJahren(FiBuParameter.GetFibuParameter().Jahr, AktjahrBuchung);
                            if (Vorjahre > 0)
                            {
                                for (int i = Vorjahre; i > 0; i--)
                                {
                                    // Counting i down walks the years oldest first. With Vorjahre
                                    // = 2, i = 2 looks for the year starting one year before the
                                    // configured year's start, and i = 1 looks for the configured
                                    // year itself.
                                    DateTime da = FiBuParameter.GetFibuParameter().Jahr.DateBeginn.Date.AddYears((-i + 1));
                                    string sql = @"SELECT JahrID
FROM geschaeftsjahr
WHERE dateBeginn = " + DbTools.DateToDBValue(da.Date);
                                    // If no geschaeftsjahr row starts exactly on that date, that
                                    // year is skipped without any message.
                                    System.Collections.IList listAktJahr = DbConnection.Current.getSingleColumn_Int32(sql);
                                    if (listAktJahr != null && listAktJahr.Count > 0)
                                    {
                                        // Despite its name, PeriodeID holds the JahrID read from
                                        // geschaeftsjahr and is used to load the year.
                                        int PeriodeID = Convert.ToInt32(listAktJahr[0]);
                                        GeschaeftsJahr GeschfjahrID = new GeschaeftsJahr(User.Current, PeriodeID);
                                        IKontoInterface sollkonto = null;
                                        // This copy goes into the looked-up year with the original
                                        // accounts. The constructor may set sollkonto through ref,
                                        // and the second booking below depends on that value.
                                        Standardbuchung Buchung = new Standardbuchung(AktBuchung, GeschfjahrID, AktBuchung.KontoSoll, AktBuchung.KontoHaben, true, ref sollkonto, Korrektur);
                                        // BuchungVerbuchen runs before BuchungsvorgängeBuchen, the
                                        // same order used for every booking in this class.
                                        Buchung.BuchungVerbuchen();
                                        Buchung.BuchungsvorgängeBuchen();
                                        // A second booking follows only when neither original
                                        // account is the carry-forward setup account and the side
                                        // opposite the PersonKonto has Saldoübernahme.
                                        if (!AktBuchung.KontoSoll.IstSaldenVortragskontoEinrichtung && !AktBuchung.KontoHaben.IstSaldenVortragskontoEinrichtung)
                                        {
                                            if ((AktBuchung.KontoSoll is PersonKonto && AktBuchung.KontoHaben.Saldoübernahme)
                                            || (AktBuchung.KontoHaben is PersonKonto && AktBuchung.KontoSoll.Saldoübernahme))
                                            {
                                                IKontoInterface SollKonto = null;
                                                IKontoInterface HabenKonto = null;
                                                // The second booking mirrors the first: if the
                                                // copy's KontoSoll is the carry-forward setup
                                                // account, sollkonto goes to KontoSoll and the
                                                // matching carry-forward account to KontoHaben;
                                                // otherwise the sides swap.
                                                if (Buchung.KontoSoll.IstSaldenVortragskontoEinrichtung)
                                                {
                                                    SollKonto = sollkonto;
                                                    // The carry-forward account follows sollkonto's
                                                    // KontoArt: Sachkonto gives SaldenvortragSKkonto,
                                                    // Kunde gives SaldenvortragKukonto, and any other
                                                    // kind gives SaldenvortragLikonto.
                                                    if (sollkonto.KontoArt == KontoArt.Sachkonto)
                                                    {
                                                        HabenKonto = AktBuchung.fibuParameter.SaldenvortragSKkonto;
                                                    }
                                                    else if (sollkonto.KontoArt == KontoArt.Kunde)
                                                    {
                                                        HabenKonto = AktBuchung.fibuParameter.SaldenvortragKukonto;
                                                    }
                                                    else
                                                    {
                                                        HabenKonto = AktBuchung.fibuParameter.SaldenvortragLikonto;
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch is the mirror case: sollkonto is
                                                    // credited and the carry-forward account chosen by
                                                    // the same KontoArt rule is debited.
                                                    HabenKonto = sollkonto;
                                                    if (sollkonto.KontoArt == KontoArt.Sachkonto)
                                                    {
                                                        SollKonto = AktBuchung.fibuParameter.SaldenvortragSKkonto;
                                                    }
                                                    else if (sollkonto.KontoArt == KontoArt.Kunde)
                                                    {
                                                        SollKonto = AktBuchung.fibuParameter.SaldenvortragKukonto;
                                                    }
                                                    else
                                                    {
                                                        SollKonto = AktBuchung.fibuParameter.SaldenvortragLikonto;
                                                    }
                                                }
                                                // The fifth argument is false here, while the first
                                                // copy above passed true.
                                                Standardbuchung Buchung2 = new Standardbuchung(AktBuchung, GeschfjahrID, SollKonto, HabenKonto, false, ref sollkonto, Korrektur);
                                                Buchung2.BuchungVerbuchen();
                                                Buchung2.BuchungsvorgängeBuchen();
                                            }
                                        }
                                    }
                                }
                            }
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // This method opens no transaction of its own, so any rollback is left
                            // to the caller.
                            throw;
                        }
                    }
                }
            }
            // Every path that does not throw returns true, including the cases where nothing was
            // posted.
            return true;
        }
        /// <summary>
        /// Method to create the offsetting items for the business year.
        /// </summary>
        /// <param name="User">The current user.</param>
        /// <param name="AktPeriode">The current period.</param>
        /// <param name="FibuParameter">The configuration.</param>
        /// <param name="Jahresabschluss">Flag to check if it's a final business report.</param>
        /// <param name="Meldungkomplett">The notification.</param>
        /// <param name="VorJahr">The previous business year.</param>
        /// <param name="AktJahr">The current business year.</param>
        /// <param name="Personenkonten">The person accounts.</param>
        /// <returns>True if no error occurred.</returns>
        public static bool VortragsBuchungJahresabschluss(User User, BuchungPeriode AktPeriode, FiBuParameter FibuParameter, bool Jahresabschluss, ref StringBuilder Meldungkomplett, GeschaeftsJahr VorJahr, GeschaeftsJahr AktJahr, ref Dictionary<int, PersonKonto> Personenkonten)
        {
            // This method uses the connection of the User passed in, while the other methods here
            // use User.Current.
            DbConnection DB = User.Datenbankverbindung;
            try
            {
                DB.BeginTransaction_OBSOLETE();

                // With Jahresabschluss set, the preliminary year-end closing of the period runs
                // first, inside the same transaction.
                if (Jahresabschluss)
                {
                    AktPeriode.VorlJahresAbschluss(FibuParameter);
                }

                // Meldungkomplett is a ref parameter, so a builder created here replaces the
                // caller's null.
                if (Meldungkomplett == null)
                {
                    Meldungkomplett = new StringBuilder();
                }

                Meldungkomplett.AppendLine("");
                Meldungkomplett.AppendLine(WindowsControlLibrary.Globalization.Sprachtools.Translate("Neu erstellte Vortragsbuchungen:"));
                Meldungkomplett.AppendLine("");
                // Every booking below is attached to this one Sitzung, which is named after the
                // period's year and ended just before the commit. In the Jahresabschluss case it
                // is created without a period.
                ReWeModul.Sitzung.Sitzung akt_sitzung = new ReWeModul.Sitzung.Sitzung(User, Jahresabschluss ? null : AktPeriode);
                akt_sitzung.QueryEditmode();
                akt_sitzung.Bezeichnung = WindowsControlLibrary.Globalization.Sprachtools.Translate("Vortragsbuchung {0}", AktPeriode.Jahr);
                akt_sitzung.Save();
                akt_sitzung.LeaveEditmode();
                // Each row is one distinct pair of business partner and Sachkonto among the open
                // items; every pair gets at most one carry-forward booking.
                string sql = @"SELECT DISTINCT op.KundenID,sk.sachkontoid 
 FROM offene_posten op 
JOIN buchung b ON b.buchungid = op.buchungid 
JOIN buchungsperiode bp ON bp.PeriodeID = b.PeriodeID 
 LEFT JOIN sachkonto sk ON sk.SachkontoID=op.SachKontoID 
";
                string where = "";
                // With Jahresabschluss, every open item not marked Beglichen is included, whatever
                // its year. Otherwise only items from years before AktJahr are included, and only
                // those still open at AktJahr's start: never settled, settled on or after that
                // start, or not marked Beglichen.
                if (Jahresabschluss)
                {
                    where = " WHERE op.eStatus<>" + ((int)OPStatus.Beglichen).ToString();
                }
                else
                {
                    where = string.Format(" WHERE bp.JahrID <{0} AND (dateAusgleich IS NULL OR dateAusgleich >= '{1}' OR op.eStatus<>{2})", AktJahr.ID, DbTools.DateTimeToDBValue(AktJahr.DateBeginn), (int)OPStatus.Beglichen);
                }
                // The same where string is reused in the count and amount queries below, so a
                // change to it changes all of them.
                sql += where;
                // Sorting by kundenid keeps one partner's rows together, which the partner-change
                // test in the loop relies on.
                sql += " ORDER BY op.eKontoArt,op.kundenid,op.dateBelegDatum";
                // z counts the bookings already posted for the current partner, starting at 1;
                // maxCount holds the number of distinct Sachkonten among that partner's open
                // items.
                int z = 1;
                int KundenID = -1;
                int maxCount = 0;
                using (IDataReaderEx dr = DB.getResultReaderEx(sql))
                {
                    while (dr.Read())
                    {
                        // The partner is loaded from the open item's KundenID, and its Typ and
                        // PersonKonto decide the booking below.
                        Geschäftspartner Geschäftspartner = Geschäftspartner.GeschäftspartnerLaden(dr.GetInt32("KundenID"));
                        IKontoInterface sachKonto = new SachKonto(dr.GetInt32("sachkontoid"));
                        // A new partner resets both counters, so the Sachkonto count is fetched
                        // again for that partner.
                        if (KundenID != Geschäftspartner.ID)
                        {
                            KundenID = Geschäftspartner.ID;
                            maxCount = 0;
                            z = 1;
                        }
                        if (z == 1)
                        {
                            // The count query runs whenever z is still 1. Because z only increases
                            // after a booking is posted, it repeats on each row until the
                            // partner's first nonzero booking.
                            maxCount = Convert.ToInt32(DB.getScalar(@" SELECT COUNT(*) 
 FROM (
 SELECT DISTINCT SachkontoID 
 FROM offene_posten op 
JOIN buchung b ON b.buchungid = op.buchungid 
JOIN buchungsperiode bp ON bp.PeriodeID = b.PeriodeID 
" + where + " AND op.KundenID=" + KundenID.ToString() + ") AS Y"));
                        }
                        // restBetrag accumulates the net open amount of this partner on this
                        // Sachkonto.
                        Decimal restBetrag;
                        restBetrag = 0;
                        /**
                         * saldo Vortrag aller zusammengehörenden offenen Posten.
                         * fpRestbetragHaben und fpRestbetragSoll ist immer 0,00 bei Bezahlung offener Posten!!
                         */
                        Standardbuchung AktBuchung;
                        // At year-end closing the rest amounts are summed directly in SQL; IFNULL
                        // turns an empty set into 0.
                        if (Jahresabschluss)
                        {
                            string sql_restHabenSumme = @"SELECT IFNULL(SUM(fpRestbetragHaben-fpRestbetragSoll),0.0) AS Betrag 
 FROM offene_posten op 
JOIN buchung b ON b.buchungid = op.buchungid 
JOIN buchungsperiode bp ON bp.PeriodeID = b.PeriodeID 
" + where + " AND KundenID = " + Geschäftspartner.ID.ToString()
                                + " AND op.Sachkontoid = " + sachKonto.ID.ToString();
                            System.Collections.IList listrestHabenSumme = DB.getSingleColumn_Raw(sql_restHabenSumme);
                            if (listrestHabenSumme != null && listrestHabenSumme.Count > 0)
                            {
                                restBetrag = Convert.ToDecimal(listrestHabenSumme[0]);
                            }
                        }
                        else
                        {
                            // Outside year-end closing, each open item is evaluated one by one,
                            // because for settled items the stored rest amounts cannot be used.
                            string sql_restHaben = @"SELECT b.BuchungID,op.eStatus,dateAusgleich,fpRestbetragHaben,fpRestbetragSoll,fpUmsatzHaben,fpUmsatzSoll,fpSkontoabzug 
 FROM offene_posten op 
JOIN buchung b ON b.buchungid = op.buchungid 
JOIN buchungsperiode bp ON bp.PeriodeID = b.PeriodeID 
" + where + " AND KundenID = " + Geschäftspartner.ID.ToString()
                                + " AND op.Sachkontoid = " + sachKonto.ID.ToString();
                            using (IDataReaderEx dr1 = DB.getResultReaderEx(sql_restHaben))
                            {
                                while (dr1.Read())
                                {
                                    ZephirDate dateAusgleich = dr1.GetZephirDate("dateAusgleich");
                                    int ostatus = dr1.GetInt32("eStatus");
                                    int BuchungID = dr1.GetNullsafeInt("BuchungID", 0);
                                    decimal fpRestbetragHaben = dr1.GetDecimal("fpRestbetragHaben");
                                    decimal fpRestbetragSoll = dr1.GetDecimal("fpRestbetragSoll");
                                    decimal fpUmsatzSoll = dr1.GetDecimal("fpUmsatzSoll");
                                    decimal fpUmsatzHaben = dr1.GetDecimal("fpUmsatzHaben");
                                    decimal fpSkontoabzug = dr1.GetDecimal("fpSkontoabzug");
                                    decimal restBetrag1;
                                    // Items with eStatus 1 or without a settlement date use their
                                    // stored rest, Haben minus Soll. Settled items start from the
                                    // turnover difference plus the cash discount and are then
                                    // corrected by the bookings that settled them.
                                    if (ostatus == 1 || dateAusgleich == null || dateAusgleich.Datum == DateTime.MinValue)
                                    {
                                        restBetrag1 = fpRestbetragHaben - fpRestbetragSoll;
                                    }
                                    else
                                    {
                                        /**
                                         * fpRestbetragHaben und fpRestbetragSoll ist immer 0,00 bei Bezahlung offener Posten!!
                                         */
                                        restBetrag1 = fpUmsatzHaben - fpUmsatzSoll + fpSkontoabzug;
                                        bool Flag = false;
                                        // This finds the bookings that reference the item through
                                        // opbuchungid in years before AktJahr, leaving out booking
                                        // texts containing Anzahlung.
                                        string sql_ab = @"SELECT fpBetrag,KontoHabenID,KontoSollID 
FROM buchung b
JOIN buchungsperiode bp ON bp.PeriodeID = b.PeriodeID
" + string.Format("WHERE opbuchungid = {0} AND bp.JahrID <{1} AND aBuchungtext NOT LIKE ('%Anzahlung%')", BuchungID, AktJahr.ID);

                                        using (IDataReaderEx dr2 = DB.getResultReaderEx(sql_ab))
                                        {
                                            while (dr2.Read())
                                            {
                                                Flag = true;
                                                int KontoHaben = dr2.GetNullsafeInt("KontoHabenID", 0);
                                                int KontoSoll = dr2.GetNullsafeInt("KontoSollID", 0); ;
                                                decimal Betrag = dr2.GetDecimal("fpBetrag");
                                                // The amount is added when the partner's account
                                                // sits on the side that offsets the current sign.
                                                // Example: for a Kunde with UmsatzSoll 100,
                                                // UmsatzHaben 0 and no discount, restBetrag1 is
                                                // -100. A booking of 100 with the partner on
                                                // KontoHaben matches the negative-Kunde case, so it
                                                // is added and the item nets to 0. Any other booking
                                                // is subtracted.
                                                if ((KontoSoll == Geschäftspartner.PersonKonto.ID && Geschäftspartner is Lieferant && restBetrag1 < 0)
                                                || (KontoHaben == Geschäftspartner.PersonKonto.ID && Geschäftspartner is Lieferant && restBetrag1 > 0
                                                || (KontoHaben == Geschäftspartner.PersonKonto.ID && Geschäftspartner is Kunde && restBetrag1 < 0)
                                                || (KontoSoll == Geschäftspartner.PersonKonto.ID && Geschäftspartner is Kunde && restBetrag1 > 0)))
                                                {
                                                    restBetrag1 += Betrag;
                                                }
                                                else
                                                {
                                                    restBetrag1 -= Betrag;
                                                }
                                            }
                                        }
                                        // Without any matching booking the discount is taken back
                                        // out again, e.g. -100 + 3 becomes -100, leaving the plain
                                        // turnover difference.
                                        if (Flag == false)
                                        {
                                            restBetrag1 = restBetrag1 - fpSkontoabzug;
                                        }
                                    }
                                    // Each item's net value adds to the total for this partner and
                                    // Sachkonto.
                                    restBetrag += restBetrag1;
                                }
                            }
                        }
                        // A total of zero posts nothing and leaves z unchanged, so for such a
                        // partner z may never reach maxCount.
                        if (restBetrag != 0)
                        {
                            AktBuchung = new Standardbuchung(User);
                            AktBuchung.AktSitzung = akt_sitzung;
                            // Betrag is always positive; the sign of restBetrag only chooses which
                            // side the accounts take.
                            AktBuchung.Betrag = Math.Abs(restBetrag);
                            // Both branches put the partner's PersonKonto on KontoSoll when
                            // restBetrag is negative and on KontoHaben when it is positive. For
                            // example, -250 books 250 with the partner on KontoSoll. They differ
                            // only in using the customer or the supplier carry-forward account.
                            if (Geschäftspartner.Typ == GeschäftspartnerTyp.Kunde)
                            {
                                if (restBetrag < 0)
                                {
                                    AktBuchung.KontoSoll = Geschäftspartner.PersonKonto;
                                    AktBuchung.KontoHaben = AktBuchung.fibuParameter.SaldenvortragKukonto;
                                }
                                else
                                {
                                    AktBuchung.KontoSoll = AktBuchung.fibuParameter.SaldenvortragKukonto;
                                    AktBuchung.KontoHaben = Geschäftspartner.PersonKonto;
                                }
                            }
                            else
                            {
                                if (restBetrag > 0)
                                {
                                    AktBuchung.KontoSoll = AktBuchung.fibuParameter.SaldenvortragLikonto;
                                    AktBuchung.KontoHaben = Geschäftspartner.PersonKonto;
                                }
                                else
                                {
                                    AktBuchung.KontoSoll = Geschäftspartner.PersonKonto;
                                    AktBuchung.KontoHaben = AktBuchung.fibuParameter.SaldenvortragLikonto;
                                }
                            }
                            // Partners that received a carry-forward booking are recorded for the
                            // later balance correction in VortragsBuchungKorrekturPersonenkonten.
                            if (!Personenkonten.ContainsKey(Geschäftspartner.PersonKonto.ID))
                            {
                                Personenkonten.Add(Geschäftspartner.PersonKonto.ID, Geschäftspartner.PersonKonto);
                            }
                            // The open item's Sachkonto becomes the booking's Sammelkonto, so the
                            // carry-forward is kept apart for each Sachkonto.
                            AktBuchung.Sammelkonto = sachKonto;
                            AktBuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
                            AktBuchung.BuchungDatum = User.Datenbankverbindung.GetDate();
                            // The document date is derived from the year after VorJahr ends, i.e.
                            // the year receiving the carry-forward.
                            AktBuchung.Belegdatum = AktBuchung.Datumholen(VorJahr.DateEnde.Year + 1);
                            AktBuchung.LeistungsDatum = AktBuchung.Belegdatum;
                            AktBuchung.BuchungText = WindowsControlLibrary.Globalization.Sprachtools.Translate("Vortragsbuchung");
                            AktBuchung.VortragBuchung = true;
                            AktBuchung.Herkunft = Herkunft.Bo;
                            AktBuchung.UrBelegID = -1;
                            // Belegnummer1 joins the translated SV prefix with the account number,
                            // here the partner's PersonKonto.
                            AktBuchung.Belegnummer1 = WindowsControlLibrary.Globalization.Sprachtools.Translate("SV ") + Geschäftspartner.PersonKonto.KontoNr.ToString();
                            AktBuchung.Belegnummer2 = "";
                            AktBuchung.BuchungVerbuchen();
                            AktBuchung.BuchungsvorgängeBuchen();
                            Meldungkomplett = Standardbuchung.MeldungBuchungAusgeben(AktBuchung, Meldungkomplett);
                            // A failed consistency check throws, and the catch below rolls back
                            // every booking of this run, including the Sitzung.
                            if (!AktBuchung.KonsistenzPrüfungSumme())
                            {
                                throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_Summe);
                            }
                            // The open-item sum check runs once per partner, after the booking
                            // that makes z equal maxCount. Example: with two Sachkonten and both
                            // totals nonzero, it runs after the second booking.
                            if (z == maxCount)
                            {
                                if (!AktBuchung.KonsistenzPrüfungOPSumme())
                                {
                                    throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_OPSumme);
                                }
                            }
                            // z only advances for posted bookings, which keeps it aligned with the
                            // count of bookings made for this partner.
                            z++;
                        }
                    }
                }
                // The second pass covers every Sachkonto of the configured SKR that has
                // bSaldouebernahme set.
                foreach (object sachkontoID in DB.getSingleColumn_Raw(@"SELECT DISTINCT SachkontoID 
 FROM sachkonto 
 WHERE SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString() + " AND bSaldouebernahme=1"))
                {
                    IKontoInterface AktSachkonto = KontoFactory.CreateKonto(User, Convert.ToInt32(sachkontoID), KontoArt.Sachkonto);
                    Standardbuchung AktBuchung = new Standardbuchung(User);
                    AktBuchung.AktSitzung = akt_sitzung;
                    // At year-end closing the balance is the account's SaldoVorJahr. Otherwise it
                    // is recomputed through Hilfskonto.Saldenvortragausgeben for VorJahr.
                    decimal Saldo = AktSachkonto.SaldoVorJahr;
                    if (Jahresabschluss)
                    {
                        Saldo = AktSachkonto.SaldoVorJahr;
                    }
                    else
                    {
                        Saldo = Hilfskonto.Saldenvortragausgeben(AktSachkonto, VorJahr.ID, FibuParameter);
                    }
                    AktBuchung.Betrag = Math.Abs(Saldo);
                    // Accounts with a zero balance, the configured receivables and payables
                    // accounts, and accounts whose Funktion is Sammelkonto get no booking in this
                    // pass.
                    if (AktBuchung.Betrag != 0 && AktSachkonto != AktBuchung.fibuParameter.Forderungenkonto
                        && AktSachkonto != AktBuchung.fibuParameter.Verbindlichkeitenkonto
                        && AktSachkonto.Funktion.ID != KontoFunktion.Sammelkonto.ID)
                    {
                        // A negative balance puts the account on KontoSoll against
                        // SaldenvortragSKkonto, e.g. -500 books 500; a positive balance swaps the
                        // sides.
                        if (Saldo < 0)
                        {
                            AktBuchung.KontoSoll = AktSachkonto;
                            AktBuchung.KontoHaben = AktBuchung.fibuParameter.SaldenvortragSKkonto;
                        }
                        else
                        {
                            AktBuchung.KontoSoll = AktBuchung.fibuParameter.SaldenvortragSKkonto;
                            AktBuchung.KontoHaben = AktSachkonto;
                        }
                        AktBuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
                        AktBuchung.BuchungDatum = User.Datenbankverbindung.GetDate();
                        AktBuchung.Belegdatum = AktBuchung.Datumholen(VorJahr.DateEnde.Year + 1);
                        AktBuchung.LeistungsDatum = AktBuchung.Belegdatum;
                        AktBuchung.BuchungText = WindowsControlLibrary.Globalization.Sprachtools.Translate("Vortragsbuchung");
                        AktBuchung.VortragBuchung = true;
                        AktBuchung.Herkunft = Herkunft.Bo;
                        AktBuchung.UrBelegID = -1;
                        AktBuchung.Belegnummer1 = WindowsControlLibrary.Globalization.Sprachtools.Translate("SV ") + AktSachkonto.KontoNr.ToString();
                        AktBuchung.Belegnummer2 = "";
                        AktBuchung.BuchungVerbuchen();
                        AktBuchung.BuchungsvorgängeBuchen();
                        // Unlike the partner pass, only the sum check runs here; there is no
                        // open-item check.
                        Meldungkomplett = Standardbuchung.MeldungBuchungAusgeben(AktBuchung, Meldungkomplett);
                        if (!AktBuchung.KonsistenzPrüfungSumme())
                        {
                            throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_Summe);
                        }
                    }
                }
                // The Sitzung is ended before the commit, so a failure at this point still
                // triggers the rollback below.
                ReWeModul.Sitzung.Sitzung.SitzungBeenden(User, akt_sitzung);
                DB.Commit_OBSOLETE();
                return true;
            }
            catch (Exception e1)
            {
                // The rollback also drops the Sitzung created above, then the exception is
                // rethrown.
                DB.Rollback_OBSOLETE();
                throw;
            }
        }
        /// <summary>
        /// Method to adjust an offsetting item.
        /// </summary>
        /// <param name="GeschäftsjahrID">The business year.</param>
        /// <param name="FibuParam">The configuration.</param>
        /// <returns>The notification with the deleted and created offsetting items.</returns>
        public static StringBuilder VortragsBuchungKorrektur(int GeschäftsjahrID, FiBuParameter FibuParam)
        {
            // The header goes in first, so the messages appended by the deletions that follow
            // appear under it.
            StringBuilder Meldungkomplett = new StringBuilder();
            Meldungkomplett.AppendLine(WindowsControlLibrary.Globalization.Sprachtools.Translate("Gelöschte Vortragsbuchungen:"));
            Meldungkomplett.AppendLine("");
            try
            {
                User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
                // versionhash is set to 0 on every row of buchung, not only on the target year's
                // rows, inside this transaction.
                User.Current.Datenbankverbindung.nonquery("UPDATE buchung SET versionhash = 0");
                // The dictionary is filled with the person accounts of the deleted bookings, then
                // with the partners that receive new ones. The correction step then goes through
                // all of them.
                Dictionary<int, PersonKonto> Personenkonten = new Dictionary<int, PersonKonto>();
                // Deletion must come first: the re-created bookings carry Herkunft.Bo in the same
                // year, so deleting afterwards would remove them as well.
                Meldungkomplett = VortragsbuchungenLöschen(GeschäftsjahrID, Meldungkomplett, ref Personenkonten);
                Meldungkomplett = VortragsbuchungenErstellen(GeschäftsjahrID, Meldungkomplett, FibuParam, ref Personenkonten);
                // The correction runs last, once the re-created bookings have changed the person
                // account balances.
                Meldungkomplett = VortragsBuchungKorrekturPersonenkonten(Personenkonten, Meldungkomplett);
                User.Current.Datenbankverbindung.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                // A failure in any of the three steps rolls back this outer transaction and
                // rethrows.
                User.Current.Datenbankverbindung.Rollback_OBSOLETE();
                throw;
            }
            return Meldungkomplett;
        }
        /// <summary>
        /// Method to adjust the offsetting item for the person accounts.
        /// </summary>
        /// <param name="Personenkonten">The person accounts.</param>
        /// <param name="Meldungkomplett">The notification.</param>
        /// <returns>The notification.</returns>
        public static StringBuilder VortragsBuchungKorrekturPersonenkonten(Dictionary<int, PersonKonto> Personenkonten, StringBuilder Meldungkomplett)
        {
            ReWeModul.Sitzung.Sitzung AktVortragSitzung;
            Standardbuchung aktBuchung;
            try
            {
                User.Current.Datenbankverbindung.BeginTransaction_OBSOLETE();
                foreach (PersonKonto AktPersKonto in Personenkonten.Values)
                {
                    Decimal SaldoAktuell = AktPersKonto.SaldoAktuell;
                    Decimal OffenePosten = AktPersKonto.OffenePosten;
                    // The difference between the account's current balance and its open items is
                    // posted as a correction. Example: 1200 - 1000 = 200 books 200 with the
                    // carry-forward account on KontoSoll; a negative difference puts the person
                    // account on KontoSoll.
                    Decimal aktSaldo = SaldoAktuell - OffenePosten;
                    if (aktSaldo != 0)
                    {
                        // Kunde accounts use SaldenvortragKukonto and every other kind uses
                        // SaldenvortragLikonto.
                        IKontoInterface VortragsKonto = (AktPersKonto.KontoArt == KontoArt.Kunde) ?
                        FiBuParameter.GetFibuParameter().SaldenvortragKukonto : FiBuParameter.GetFibuParameter().SaldenvortragLikonto;
                        // The correction goes into the configured FiBu year, not the year passed
                        // to VortragsBuchungKorrektur.
                        GeschaeftsJahr aktGeschäftsjahr = new GeschaeftsJahr(User.Current, FiBuParameter.GetFibuParameter().Jahr.ID);
                        string Meldung = WindowsControlLibrary.Globalization.Sprachtools.Translate("Vortragsbuchung: Korrektur {0}", aktGeschäftsjahr.DateBeginn.Year);
                        // An existing Sitzung for the year with this label is reused. Otherwise a
                        // new one is created on the year's period, and having no period throws.
                        AktVortragSitzung = ReWeModul.Sitzung.Sitzung.SitzungGeschäftsjahr(aktGeschäftsjahr, Meldung);
                        if (AktVortragSitzung == null)
                        {
                            BuchungPeriode aktBuchungsperiode = BuchungPeriode.BuchungsperiodeGeschäftsjahr(aktGeschäftsjahr);
                            if (aktBuchungsperiode == null)
                            {
                                throw new Exception(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es wurde keine Buchungsperiode für das Geschäftsjahr {0} gefunden.", aktGeschäftsjahr.DateBeginn.ToShortDateString()));
                            }
                            AktVortragSitzung = new ReWeModul.Sitzung.Sitzung(User.Current, aktBuchungsperiode);
                        }
                        // The Sitzung is saved only when it is active, has a different label or is
                        // new; each of these cases ends with it inactive and labelled with
                        // Meldung.
                        if (AktVortragSitzung.Aktiv || AktVortragSitzung.Bezeichnung != Meldung || AktVortragSitzung.IsNew)
                        {
                            AktVortragSitzung.QueryEditmode();
                            AktVortragSitzung.Aktiv = false;
                            AktVortragSitzung.Bezeichnung = Meldung;
                            AktVortragSitzung.Save();
                            AktVortragSitzung.LeaveEditmode();
                        }
                        // A locked period is unlocked and saved so the booking can be posted; this
                        // method does not lock it again.
                        if (AktVortragSitzung.AktPeriode.Gesperrt)
                        {
                            AktVortragSitzung.AktPeriode.Gesperrt = false;
                            AktVortragSitzung.AktPeriode.Save();
                        }
                        aktBuchung = new Standardbuchung(User.Current);
                        aktBuchung.AktSitzung = AktVortragSitzung;
                        aktBuchung.Anzahlungsart = Anzahlungsart.Keine;
                        aktBuchung.Herkunft = Herkunft.Bo;
                        aktBuchung.UrBelegID = -1;
                        aktBuchung.VortragBuchung = true;
                        aktBuchung.BuchungText = WindowsControlLibrary.Globalization.Sprachtools.Translate("Vortragsbuchung: Korrektur");
                        // Betrag is the absolute difference; its sign was used above only to pick
                        // the sides.
                        aktBuchung.Betrag = Math.Abs(aktSaldo);
                        if (aktSaldo < 0)
                        {
                            aktBuchung.KontoSoll = AktPersKonto;
                            aktBuchung.KontoHaben = VortragsKonto;
                        }
                        else
                        {
                            aktBuchung.KontoSoll = VortragsKonto;
                            aktBuchung.KontoHaben = AktPersKonto;
                        }
                        aktBuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
                        aktBuchung.BuchungDatum = User.Current.Datenbankverbindung.GetDate();
                        // The document date is derived from the end year of the configured year,
                        // unlike the carry-forward bookings, which use the year after VorJahr.
                        aktBuchung.Belegdatum = aktBuchung.Datumholen(aktGeschäftsjahr.DateEnde.Year);
                        // The SVK prefix marks correction bookings, apart from the SV prefix of
                        // ordinary carry-forward bookings.
                        aktBuchung.Belegnummer1 = WindowsControlLibrary.Globalization.Sprachtools.Translate("SVK ") + AktPersKonto.KontoNr.ToString();
                        aktBuchung.AktStSchl = FiBuParameter.NullSteuerschlüssel;
                        aktBuchung.BuchungVerbuchen();
                        aktBuchung.BuchungsvorgängeBuchen();
                        Meldungkomplett = Standardbuchung.MeldungBuchungAusgeben(aktBuchung, Meldungkomplett);
                        // Only the open-item sum check runs for corrections; a failure rolls back
                        // every correction of this call.
                        if (!aktBuchung.KonsistenzPrüfungOPSumme())
                        {
                            throw new ZephirIllegalOperationException(Standardbuchung.KonsistenzWarnung_OPSumme);
                        }
                    }
                }
                User.Current.Datenbankverbindung.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                // A failure for any account rolls back the corrections of all accounts and
                // rethrows.
                User.Current.Datenbankverbindung.Rollback_OBSOLETE();
                throw;
            }
            return Meldungkomplett;
        }
    }
}
