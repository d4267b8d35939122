/*
 * Handles what a standard booking does after posting and on reloading or removal. It creates the
 * automatic tax follow-up booking, runs consistency checks, posts cost centres and cost objects,
 * and loads a booking row with its tax keys. It also renumbers later bookings, handles the linked
 * open item and collects open items before the payment posting. All of these work on the partial
 * class's shared fields, such as the account kinds, the tax key arrays, Betrag and dbConn.
 * Folgebuchung posts a second Standardbuchung with StandardBuchungVerbuchen, checks it, and only
 * then links it back through EUBuchungID and saves this booking.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using WaWi.Belege;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BankenControls.KontenControls;
using FiBuModul.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace ReWeModul.Buchung.Data
{
    public partial class Standardbuchung : ILockableDatensatz, WindowsControlLibrary.Interfaces.IStandardbuchung
    {
        /// <summary>
        /// Erstellt eine Folgebuchung für einen umzubuchenden Betrag, wenn der Steuerschlüssel dies im Konto vorgibt
        /// </summary>
        private void Folgebuchung()
        {
            // Collects the tax amount. If no account or tax key qualifies it stays 0, and the
            // final check then creates no follow-up booking at all.
            decimal steuerbetrag = 0;
            FiBuModul.Base.IKontoInterface aktKonto = null;
            FiBuModul.Base.IKontoInterface aktMwStKonto = null;

            // verbucheEK and verbucheVK start at 0 and become -1 once a qualifying expense or
            // revenue key has been seen. The matching ID variables keep that key's account ID, so
            // later keys only add tax when they point to the same account.
            int verbucheEK = 0;
            int verbucheEKID = 0;
            int verbucheVK = 0;
            int verbucheVKID = 0;
            decimal steuerSatz = 0;
            // The default rate is the Steuersatz19 parameter divided by 100 to get a fraction, so
            // a parameter value of 20 gives 0.20.
            decimal spezielleSteuersatz = FiBuModul.FiBuEinrichtung.FiBuParameter.Steuersatz19 / 100;
            var belegdatum = Belegdatum;
            // Inside a fixed date window, the Steuersatz16 parameter replaces the default. Without
            // a LeistungsDatum the window is tested against the Belegdatum; otherwise only the
            // LeistungsDatum counts, and it must also lie above DateTime.MinValue.
            if ((belegdatum.Date > new DateTime(2020, 6, 30, 23, 59, 59) && belegdatum.Date < new DateTime(2021, 1, 1) && LeistungsDatum == null) ||
                (LeistungsDatum != null && LeistungsDatum.Datum > new DateTime(2020, 6, 30, 23, 59, 59) && LeistungsDatum.Datum < new DateTime(2021, 1, 1) && LeistungsDatum.Datum > DateTime.MinValue))
            {
                spezielleSteuersatz = FiBuModul.FiBuEinrichtung.FiBuParameter.Steuersatz16 / 100;
            }

            // vorsteuer stays true unless the chosen key is of another kind or a revenue key
            // matches. It later decides whether the amount's sign is flipped.
            bool vorsteuer = true;
            bool gefunden = false;
            // The Haben account takes precedence. It is used if it is a SachKonto with a tax key,
            // the Folgebuchung flag and both MwStKonto and VstKonto set; otherwise the Soll
            // account is tested the same way; otherwise konto is null and the fallback loop runs.
            FiBuModul.Base.IKontoInterface konto = KontoHaben is  FiBuModul.Sachkonto.SachKonto konto2 &&
                konto2.Steuerschlüssel != null && konto2.Folgebuchung && konto2.MwStKonto != null && konto2.VstKonto != null
                ? KontoHaben
                : KontoSoll is FiBuModul.Sachkonto.SachKonto asKonto && asKonto.Steuerschlüssel != null && asKonto.Folgebuchung && asKonto.MwStKonto != null &&
                  asKonto.VstKonto != null
                    ? KontoSoll
                    : null;

            // Looks in the booking's own key array for an entry whose Schlüsselart equals that of
            // the chosen account's key. Null entries are skipped, and the first match ends the
            // search.
            if (konto != null && Steuerschlüssel != null)
            {
                for (var i = 0; i < Steuerschlüssel.Length; i++)
                {
                    if (Steuerschlüssel[i] != null && Steuerschlüssel[i].Schlüsselart == konto.Steuerschlüssel.Schlüsselart)
                    {
                        gefunden = true;
                        break;
                    }
                }
            }

            if (gefunden)
            {
                // The rate is the key's Steuersatz2 as a fraction, or the date-dependent default
                // when Steuersatz2 is 0. Example: Betrag 200 with Steuersatz2 7 gives steuerbetrag
                // 200 * 0.07 = 14.
                steuerSatz = Convert.ToDecimal(konto.Steuerschlüssel.Steuersatz2 != 0 ? konto.Steuerschlüssel.Steuersatz2 / 100 : spezielleSteuersatz);
                vorsteuer = konto.Steuerschlüssel.Schlüsselart == SchlüsselArt.Vorsteuer;
                steuerbetrag += Betrag * steuerSatz;
                // The follow-up booking will debit the account's VstKonto and credit its
                // MwStKonto.
                aktKonto = ((FiBuModul.Sachkonto.SachKonto)konto).VstKonto;
                aktMwStKonto = ((FiBuModul.Sachkonto.SachKonto)konto).MwStKonto;
            }
            else
            {
                // Fallback when the account's key is not among the booking's keys. Each non-null
                // key is tried in order, but once a non-zero amount has been added, the
                // steuerbetrag == 0 guard skips all later keys.
                if (Steuerschlüssel != null)
                {
                    for (int i = 0; i < Steuerschlüssel.Length; i++)
                    {
                        if (steuerbetrag == 0 && Steuerschlüssel[i] != null)
                        {
                            {
                                // Same rate rule as above. steuerSatz is assigned even when this
                                // key then fails the account conditions.
                                steuerSatz = Convert.ToDecimal(Steuerschlüssel[i].Steuersatz2 != 0 ? Steuerschlüssel[i].Steuersatz2 / 100 : spezielleSteuersatz);
                                if (Steuerschlüssel[i].Schlüsselart == SchlüsselArt.Vorsteuer)
                                {
                                    // For an input-tax key, its Kostenkonto must exist, carry the
                                    // Folgebuchung flag and have both tax accounts set. The casts
                                    // assume it is a SachKonto and would throw
                                    // InvalidCastException otherwise.
                                    if (Steuerschlüssel[i] != null && Steuerschlüssel[i].Kostenkonto != null &&
                                        ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Kostenkonto).Folgebuchung && ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Kostenkonto).MwStKonto != null &&
                                        ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Kostenkonto).VstKonto != null)
                                    {
                                        // Adds tax only for the first qualifying expense key, or
                                        // for a later one with the same Kostenkonto ID. The flag
                                        // is set to -1 after every qualifying key, even one whose
                                        // amount was not added.
                                        if (verbucheEK == 0 ||
                                            verbucheEKID == Steuerschlüssel[i].Kostenkonto.ID)
                                        {
                                            steuerbetrag += Betrag * steuerSatz;
                                            aktKonto = ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Kostenkonto).VstKonto;
                                            aktMwStKonto = ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Kostenkonto).MwStKonto;
                                            verbucheEKID = Steuerschlüssel[i].Kostenkonto.ID;
                                        }

                                        verbucheEK = -1;
                                    }
                                }
                                else
                                {
                                    // Output-tax keys follow the same rules through their
                                    // Erlöskonto. A match also clears vorsteuer, so the later sign
                                    // test uses the Mehrwertst case.
                                    if (Steuerschlüssel[i].Schlüsselart == SchlüsselArt.Mehrwertsteuer &&
                                        Steuerschlüssel[i] != null && Steuerschlüssel[i].Erlöskonto != null &&
                                        ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Erlöskonto).Folgebuchung && ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Erlöskonto).MwStKonto != null &&
                                        ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Erlöskonto).VstKonto != null)
                                    {
                                        if (verbucheVK == 0 ||
                                            verbucheVKID == Steuerschlüssel[i].Erlöskonto.ID)
                                        {
                                            steuerbetrag += Betrag * steuerSatz;
                                            aktKonto = ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Erlöskonto).VstKonto;
                                            aktMwStKonto = ((FiBuModul.Sachkonto.SachKonto)Steuerschlüssel[i].Erlöskonto).MwStKonto;
                                            verbucheVKID = Steuerschlüssel[i].Erlöskonto.ID;
                                            vorsteuer = false;
                                        }

                                        verbucheVK = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only a non-zero amount produces a follow-up booking; a Betrag of 0 or a rate of 0
            // ends the method here.
            if (steuerbetrag != 0)
            {
                // && binds tighter than ||, so there are three cases: Sachkonto to Lieferant,
                // Kunde to Sachkonto, or Sachkonto on both sides. In the last case the sign flips
                // when the Haben account has the Vorst function for input tax, or the Soll account
                // has the Mehrwertst function for output tax. Example: 14 becomes -14, reversing
                // the direction of the follow-up booking.
                if (kontoArtHaben == KontoArt.Sachkonto && kontoArtSoll == KontoArt.Lieferant ||
                    kontoArtHaben == KontoArt.Kunde && kontoArtSoll == KontoArt.Sachkonto ||
                    kontoArtHaben == KontoArt.Sachkonto && kontoArtSoll == KontoArt.Sachkonto &&
                    ((vorsteuer && kontoHaben.Funktion == KontoFunktion.Vorst) ||
                    (!vorsteuer && kontoSoll.Funktion == KontoFunktion.Mehrwertst)))
                {
                    steuerbetrag *= -1;
                }

                // The follow-up booking is created for the current user, not for this booking's
                // user field.
                Standardbuchung steuerbuchung = new Standardbuchung(User.Current);
                steuerbuchung.KontoSoll = aktKonto;
                steuerbuchung.KontoHaben = aktMwStKonto;
                // Cancellation data is only carried over for cancelled bookings. The original
                // reference is taken from the predecessor's EUBuchungID, and only when that
                // predecessor has an EUBuchung.
                if (Storniert)
                {
                    steuerbuchung.Storniert = Storniert;
                    steuerbuchung.StornoDatum = StornoDatum;
                    steuerbuchung.Herkunft = Herkunft;
                    if (VorgängerBuchung != null && VorgängerBuchung.EUBuchung != null)
                    {
                        steuerbuchung.StornierungsUrBuchungID = VorgängerBuchung.EUBuchungID;
                    }
                }

                steuerbuchung.Belegnummer1 = Belegnummer1.ToString();
                steuerbuchung.Belegnummer2 = Belegnummer2.ToString();
                steuerbuchung.Belegdatum = Belegdatum;
                // The booking date comes from the database server's clock, with the time cut off,
                // rather than from this booking.
                steuerbuchung.BuchungDatum = DbConnection.Current.GetDateTime(false).Date;
                steuerbuchung.Betrag = steuerbetrag;
                steuerbuchung.Kurs = Kurs;
                steuerbuchung.Währung = Währung;
                steuerbuchung.Zahlungsbedingung = Zahlungsbedingung;
                steuerbuchung.BuchungText = BuchungText;
                steuerbuchung.Fakturahinweis = Fakturahinweis;
                // Every follow-up booking gets Herkunft.Automatik; this replaces any value copied
                // in the cancellation branch above.
                steuerbuchung.Herkunft = Herkunft.Automatik;
                steuerbuchung.Anzahlungsart = Anzahlungsart;

                // The follow-up booking itself carries no tax. It gets the null tax key, zeroed
                // tax and withholding amounts, DATEV turned off and DATEV key 0.
                steuerbuchung.AktSitzung = AktSitzung;
                steuerbuchung.DatevAktiv = false;
                steuerbuchung.AktStSchl = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel;
                steuerbuchung.SteuerBetrag[0] = 0;
                steuerbuchung.qStGewinnBetrag = 0;
                steuerbuchung.qStMwStBetrag = 0;
                steuerbuchung.qStGwStBetrag = 0;
                steuerbuchung.DatevSchl = 0;

                // The flag is set before posting. StandardBuchungVerbuchen has to run before the
                // checks and before steuerbuchung.ID is read below.
                steuerbuchung.NeueErsteEUBuchung = true;
                steuerbuchung.StandardBuchungVerbuchen();

                // Both checks run on the freshly posted follow-up booking. A failure throws the
                // matching warning text, so this booking is neither linked nor saved and no
                // message is shown.
                if (!steuerbuchung.KonsistenzPrüfungSumme())
                {
                    throw new ZephirIllegalOperationException(KonsistenzWarnung_Summe);
                }

                if (!steuerbuchung.KonsistenzPrüfungOPSumme())
                {
                    throw new ZephirIllegalOperationException(KonsistenzWarnung_OPSumme);
                }

                // Links this booking to the follow-up booking, marks it and adds it to
                // Buchungsliste before SaveEULieferung stores the link.
                EUBuchungID = steuerbuchung.ID;
                NeueErsteEUBuchung = true;
                Buchungsliste.Add(this);
                this.SaveEULieferung();

                // The message shows the debit and credit tax accounts, the signed amount and the
                // session name of the follow-up booking.
                MeldungFolgebuchungAusgeben(Sprachtools.Translate("Steuer"),
                    aktKonto.KontoNr.ToString(),
                    aktKonto.Bezeichnung,
                    aktMwStKonto.KontoNr.ToString(),
                    aktMwStKonto.Bezeichnung,
                    steuerbetrag,
                    steuerbuchung.AktSitzung.Bezeichnung);
            }
        }


        private void IstVersteuerung()
        {
        }

        /// <summary>
        /// Compares a person account's current balance with its open-item total. The Soll side is
        /// checked first; if it is a PersonKonto, the Haben side is never looked at. If neither
        /// side is a PersonKonto, there is nothing to compare and the result is true.
        /// </summary>
        public bool KonsistenzPrüfungOPSumme()
        {
            if (KontoSoll is FiBuModul.Base.PersonKonto personKonto)
            {
                decimal SaldoAkt = personKonto.SaldoAktuell;
                decimal OP = personKonto.OffenePosten;
                return SaldoAkt == OP;
            }
            else if (KontoHaben is FiBuModul.Base.PersonKonto personKonto2)
            {
                decimal SaldoAkt = personKonto2.SaldoAktuell;
                decimal OP = personKonto2.OffenePosten;
                return SaldoAkt == OP;
            }
            else
            {
                return true;
            }
        }

        public bool KonsistenzPrüfungSumme()
        {
            // Konsistenz für diese BuchungID  prüfen
            string strSQL = "SELECT SUM(fpUmsatzhaben-fpUmsatzsoll)\r\n" +
                                                "FROM buchungsvorgang\r\n" +
                                                "WHERE eKontoArtKonto = ?\r\n" +
                                                "\tAND BuchungID = ?;";

            // Sums Haben minus Soll turnover over the Sachkonto rows of this booking in
            // buchungsvorgang. A balanced booking gives 0 and returns true; for example, Haben 114
            // and Soll 114 give 0, while Haben 114 and Soll 100 give 14 and return false.
            decimal summe = Convert.ToDecimal(dbConn.getScalar(strSQL,
                                                           new Parameter("eKontoArtKonto", KontoArt.Sachkonto.ID),
                                                           new Parameter("BuchungID", ID)));
            if (summe == 0)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Each cost centre or cost object is posted with the net amount Betrag - SteuerBetrag[0],
        /// and only when its side's account is a Sachkonto. Soll amounts go in the second argument
        /// and Haben amounts in the third. Example: Betrag 119 with SteuerBetrag[0] 19 posts 100.
        /// Cost objects also go through the Kostenstelle class, using their own IDs.
        /// </summary>
        public void KostenstellenVerbuchen()
        {
            if (kstHaben != null)                                  // Kostenstelle Haben prüfen und verbuchen
            {
                if (KontoHaben.KontoArt == KontoArt.Sachkonto)
                    new FiBuModul.Kostenstelle.Kostenstelle(user, kstHaben.ID).UmsatzBuchen((FiBuModul.Sachkonto.SachKonto)KontoHaben, 0, Betrag - SteuerBetrag[0], AktPeriode);
            }
            if (kstSoll != null)                                  // Kostenstelle Soll prüfen und verbuchen
            {
                if (KontoSoll.KontoArt == KontoArt.Sachkonto)
                    new FiBuModul.Kostenstelle.Kostenstelle(user, kstSoll.ID).UmsatzBuchen((FiBuModul.Sachkonto.SachKonto)KontoSoll, (Betrag - SteuerBetrag[0]), 0, AktPeriode);
            }
            if (ktrSoll != null)                                  // Kostentraeger Soll prüfen und verbuchen
            {
                if (KontoSoll.KontoArt == KontoArt.Sachkonto)
                    new FiBuModul.Kostenstelle.Kostenstelle(user, ktrSoll.ID).UmsatzBuchen((FiBuModul.Sachkonto.SachKonto)KontoSoll, (Betrag - SteuerBetrag[0]), 0, AktPeriode);
            }
            if (ktrHaben != null)                                  // Kostentraeger Haben prüfen und verbuchen
            {
                if (KontoHaben.KontoArt == KontoArt.Sachkonto)
                    new FiBuModul.Kostenstelle.Kostenstelle(user, ktrHaben.ID).UmsatzBuchen((FiBuModul.Sachkonto.SachKonto)KontoHaben, 0, (Betrag - SteuerBetrag[0]), AktPeriode);
            }
        }

        public void LeaveEditmode()
        {
            // Delegates only when version tracking info exists; otherwise nothing happens.
            if (rowVersionInfo != null)
                rowVersionInfo.LeaveEditmode();
        }

        protected virtual void Load()
        {
            string strSQL;
            // Reads one booking row by BuchungID. The inner joins need a matching period, session
            // and first tax key, or no row comes back; the DATEV key is optional through the left
            // join. Both key numbers are aliased so they do not clash with the booking's own
            // Nummer column.
            strSQL = "SELECT *, ss.Nummer AS StNummer, ds.Nummer AS DatevNummer "
                + "FROM buchung bu "
                + "INNER JOIN buchungsperiode p ON p.PeriodeID=bu.PeriodeID "
                + "INNER JOIN sitzung si ON si.SitzungID=bu.SitzungID "
                + "INNER JOIN steuerschluessel ss ON ss.SteuerschluesselID = bu.SteuerschluesselID1 "
                + "LEFT JOIN datevsteuerschluessel ds ON bu.DatevSteuerschluessel = ds.DatevStSchlID "
                + "WHERE bu.BuchungID= " + BuchungID.ToString();

            using (IDataReaderEx rdr = dbConn.getResultReaderEx(strSQL))
            {
                // A missing row, including one dropped by the inner joins, ends loading with a
                // translated ApplicationException.
                if (!rdr.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Der Datensatz konnte nicht gefunden werden"));
                }

                //Auslesen der Daten und Zuweisung an die Variablen

                euBuchungID = rdr.GetNullsafeInt("EUBuchungID");
                BuchungText = rdr.GetString("aBuchungText");
                Fakturahinweis = rdr.GetNullsafeString("aFakturaNotizen");
                Herkunft = (FiBuModul.Base.Herkunft)rdr.GetInt32("eHerkunft");
                BuchungDatum = rdr.GetDateTime("dateaktDatum");
                Belegdatum = rdr.GetDateTime("dateBelegDatum");
                LeistungsDatum = rdr.GetZephirDate("dateLeistungsDatum");
                StornoDatum = rdr.GetZephirDate("dateStornierung");
                Storniert = rdr.GetBoolean("bStorniert");
                StornierungsUrBuchungID = rdr.GetNullsafeInt("StornierungsUrBuchungID");
                Belegnummer1 = rdr.GetString("aBelegnr1");
                UrsprungsBelegnummer1 = rdr.GetString("aUrsprungsBelegnr1");
                Belegnummer2 = rdr.GetString("aBelegnr2");
                kontoHabenNr = rdr.GetInt32("KontoHaben");
                kontoHabenID = rdr.GetNullsafeInt("KontoHabenID");
                kontoSollNr = rdr.GetInt32("KontoSoll");
                kontoSollID = rdr.GetNullsafeInt("KontoSollID");
                sammelkontoEKID = rdr.GetNullsafeInt("SammelkontoEK");
                sammelkontoVKID = rdr.GetNullsafeInt("SammelkontoVK");
                kostenstelle = rdr.GetString("Kostenstelle");
                kostenträger = rdr.GetString("Kostentraeger");

                KSTSollID = rdr.GetNullsafeInt("KostenstelleSollID");
                KSTHabenID = rdr.GetNullsafeInt("KostenstelleHabenID");
                KTRSollID = rdr.GetNullsafeInt("KostentraegerSollID");
                KTRHabenID = rdr.GetNullsafeInt("KostentraegerHabenID");
                bearbeiterID = rdr.GetInt32("BearbeiterID");
                DatevSchl = rdr.GetInt32("DatevSteuerschluessel");
                Betrag = rdr.GetDecimal("fpBetrag");
                SkontoBetrag = rdr.GetDecimal("fpSkonto");
                periodeID = rdr.GetInt32("PeriodeID");
                SitzungID = rdr.GetInt32("sitzungID");
                PeriodischVerbuchen = rdr.GetBoolean("bPeriodischVerbuchen");
                datevAktiv = rdr.GetBoolean("bDatevAktiv");
                BuchungID = rdr.GetInt32("BuchungID");
                kontoArtHaben = KontoArt.GetByID(rdr.GetInt32("eKontoArtHaben"));
                kontoArtSoll = KontoArt.GetByID(rdr.GetInt32("eKontoArtSoll"));
                Anzahlungsart = (FiBuModul.Base.Anzahlungsart)rdr.GetInt32("eAnzahlungsArt");
                stapelKennzeichen = (FiBuModul.Base.StapelKennzeichenTyp)rdr.GetInt32("eStapelKennzeichen");
                urBelegID = rdr.GetNullsafeInt("urBelegID");
                kassenbelegID = rdr.GetNullsafeInt("KassenbelegID");
                nummer = rdr.GetInt32("Nummer");
                kurs = rdr.GetDecimal("fpKurs");
                währungID = rdr.GetInt32("waehrungID");
                // With no joined DATEV key, the DATEV number becomes an empty string instead of
                // being read from a NULL column.
                if (rdr.IsDBNull("DatevNummer"))
                    datevStSchlNummer = "";
                else
                    datevStSchlNummer = rdr.GetString("DatevNummer");
                stSchlNummer = rdr.GetInt32("StNummer");
                ZahlungID = rdr.GetNullsafeInt("ZahlungID");
                OPBuchungID = rdr.GetNullsafeInt("OPBuchungID");
                WiederkehrendeBuchungID = rdr.GetNullsafeInt("WiederkehrendeBuchungID");
                Aufteilen = rdr.GetBoolean("bAufgeteilt");

                // The booking counts as foreign-currency whenever its currency ID differs from the
                // current client's currency.
                isFremdwährung = !(währungID == WindowsControlLibrary.Mandanten.Mandant.Current.WährungID);

                qStGewinnBetrag = rdr.GetNullsafeDecimal("fpBetragQStGewinn");
                qStMwStBetrag = rdr.GetNullsafeDecimal("fpBetragQStMwSt");
                qStGwStBetrag = rdr.GetNullsafeDecimal("fpBetragQStGwSt");

                // The tax columns carry suffixes from 1 up to the array length, so index 0 reads
                // SteuerschluesselID1, fpSteuerBetrag1 and so on. SteuerBetrag, Steuersatz and
                // StSchlWert must be at least as long as stSchlIDs.
                for (int iloop = 0; iloop < stSchlIDs.Length; iloop++)
                {
                    string s = (iloop + 1).ToString();
                    stSchlIDs[iloop] = DbConnection.DBToInt(rdr.GetValue("SteuerschluesselID" + s));
                    SteuerBetrag[iloop] = rdr.GetDecimal("fpSteuerBetrag" + s);
                    Steuersatz[iloop] = rdr.GetDecimal("fpSteuersatz" + s);
                    StSchlWert[iloop] = rdr.GetDecimal("fpStSchlWert" + s);
                }
            }

            // Key objects are built after the reader is closed. An ID of -1 leaves that slot null,
            // and later code checks for such null entries.
            for (int iloop = 0; iloop < stSchlIDs.Length; iloop++)
            {
                stSchl[iloop] = stSchlIDs[iloop] == -1 ? null : new FiBuModul.Steuerschlüssel.Steuerschlüssel(user, stSchlIDs[iloop]);
            }

            // Split accounts are loaded last, once all the booking fields are set.
            AufgeteilteKontenLaden();
        }

        /// <summary>
        /// Renummeriert die Buchungen
        /// </summary>
        private void NummernAktualisieren()
        {
            // This finds the highest BuchungID of the same fiscal year after this booking. If
            // there is none, the result is null and nothing is renumbered.
            string _olderThen = dbConn.gettext("SELECT MAX(BuchungID) FROM buchung b LEFT JOIN buchungsperiode bp USING(PeriodeID) WHERE BuchungID>" + ID.ToString() + " AND JahrID=" + AktPeriode.JahrID.ToString() + " GROUP BY JahrID");
            // If a later booking exists in the same year, every booking with an ID above this one,
            // up to that maximum, has its Nummer lowered by one. Example: ID 50 and a maximum of
            // 60 renumber IDs 51 to 60. The UPDATE itself limits only by the ID range.
            if (!string.IsNullOrEmpty(_olderThen))
            dbConn.nonquery("UPDATE buchung SET Nummer=Nummer-1 WHERE BuchungID>" + ID.ToString() + (_olderThen == null ? "" : " AND BuchungID<=" + _olderThen));
        }

        public OffenePosten OffenePostenLaden()
        {
            OffenePosten offenePosten = null;
            // Uses the first OPID returned for this booking; with no row the scalar is null and
            // the method returns null.
            object scalar = dbConn.getScalar("SELECT OPID FROM offene_posten WHERE BuchungID=" + BuchungID.ToString());
            if (scalar != null)
            {
                offenePosten = new OffenePosten(user, Convert.ToInt32(scalar));
            }
            return offenePosten;
        }

        public void OffenePostenLöschen()
        {
            // Open items only exist when at least one side is not a Sachkonto, so bookings between
            // two Sachkonten skip this entirely.
            if ((kontoArtSoll != KontoArt.Sachkonto) || (kontoArtHaben != KontoArt.Sachkonto))
            {
                try
                {
                    OffenePosten openitem = null;
                    // A payment booking does not own the open item. It is loaded through the
                    // predecessor, which is built from StornierungsUrBuchungID when not already
                    // set.
                    if (Herkunft == Herkunft.Zahlung)
                    {
                        if (VorgängerBuchung == null)
                        {
                            VorgängerBuchung = new Standardbuchung(user, StornierungsUrBuchungID);
                        }
                        openitem = VorgängerBuchung.OffenePostenLaden();
                    }
                    else
                    {
                        openitem = OffenePostenLaden();
                    }
                    if (openitem != null)
                    {
                        // Only an open item with status offen is deleted. Any other status means
                        // follow-up bookings exist, and deletion is refused below.
                        if (openitem.OPStatus == OPStatus.offen)
                        {
                            openitem.OPLöschen(this);
                            // An urBelegID of 0 means no source document, so there is no Verbucht
                            // flag to reset.
                            if (openitem.AktBuchung.urBelegID != 0)
                            {
                                IBeleg beleg = new Beleg_aus_DB(openitem.AktBuchung.urBelegID);
                                try
                                {
                                    // The document is put into edit mode before it is changed and
                                    // saved. The finally block releases edit mode even when saving
                                    // throws.
                                    beleg.QueryEditmode();
                                    beleg.Verbucht = false;
                                    beleg.Save();
                                }
                                catch (ApplicationException ex)
                                {
                                    throw ex;
                                }
                                finally
                                {
                                    beleg.LeaveEditmode();
                                }
                            }
                        }
                        else
                        {
                            // Collects every booking whose OPBuchungID points to this booking.
                            // Their details are listed in the exception, so the caller learns
                            // which bookings block the removal.
                            string strSQL = "SELECT BuchungID \n" +
                                                                "FROM buchung \n" +
                                                                "WHERE OPBuchungID=" + BuchungID.ToString();
                            List<Standardbuchung> buchungen = new List<Standardbuchung>();
                            using (IDataReaderEx rdr = dbConn.getResultReaderEx(strSQL))
                            {
                                while (rdr.Read())
                                {
                                    buchungen.Add(new Standardbuchung(user, rdr.GetInt32("BuchungID")));
                                }
                            }

                            StringBuilder meldung = new StringBuilder();
                            foreach (Standardbuchung buchung in buchungen)
                            {
                                meldung = MeldungBuchungAusgeben(buchung, meldung);
                            }

                            throw new ApplicationException(Sprachtools.Translate("Es sind bereits Folgebuchungen vorhanden:") + "\n" + meldung.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Erstellt die OP-Buchung. Wenn das OP mit mehr als einem Zahlungseingang ausgeglichen wurde, wird von den OPs, die Fremdwährungen enthalten, für den Geldeingang der nötigen Rest abgezogen.
        /// </summary>
        /// <param name="restbetrag">Info über den Umgang mit einem Restbetrag</param>
        /// <param name="zahlungsart">Zahlungsart der Zahlung</param>
        /// <param name="OPrestbetrag">Der zu übernehmende Restbetrag</param>
        /// <param name="bezahlt">true, wenn das geprüfte OP durch die Zahlung ausgeglichen wurde</param>
        /// <param name="bankverbindung">Bankverbindung mit der alle im Dialog getätigten Zahlungen auszuführen sind</param>
        public bool OPBuchung(RestbetragDialogResult restbetrag, ZahlungsArt zahlungsart, decimal OPrestbetrag, bool bezahlt, Bankverbindung bankverbindung = null)
        {
            // Overload with no cash journal document; it passes null as the document.
            return OPBuchung(restbetrag, zahlungsart, OPrestbetrag, bezahlt, null, bankverbindung);
        }

        /// <summary>
        /// BuchungsUmgebung
        /// </summary>
        /// <param name="restbetrag">Info über den Umgang mit einem Restbetrag</param>
        /// <param name="zahlungsart">Zahlungsart der Zahlung</param>
        /// <param name="OPrestbetrag">Der zu übernehmende Restbetrag</param>
        /// <param name="bezahlt">true, wenn das geprüfte OP durch die Zahlung ausgeglichen wurde</param>
        /// <param name="Beleg">der Beleg aus dem Kassenjournal</param>
        /// <param name="Bankverbindung">Bankverbindung mit der alle im Dialog getätigten Zahlungen auszuführen sind</param>
        public bool OPBuchung(RestbetragDialogResult restbetrag, ZahlungsArt zahlungsart, decimal OPrestbetrag, bool bezahlt, IBeleg Beleg, Bankverbindung Bankverbindung = null)
        {
            List<OffenePosten> opListe = new List<OffenePosten>();

            try
            {
                // For a Sammelzahlung no open items are collected, so OPDatevBuchung receives an
                // empty list.
                if (restbetrag != RestbetragDialogResult.Sammelzahlung)
                {
                    // IDs in OPs take precedence over OPListe; when OPs has entries, each open
                    // item is loaded fresh from its ID.
                    if (OPs != null && OPs.Count > 0)
                    {
                        foreach (int OP in OPs)
                        {
                            OffenePosten TempOP = new OffenePosten(user, OP);
                            // Open items that do not come from an incoming or outgoing invoice get
                            // their booking's tax key looked up through SteuerschlüsselSuche.
                            // Invoice items keep their own key.
                            if (TempOP.AktBuchung.Herkunft != Herkunft.Eingangsrechnung &&
                                TempOP.AktBuchung.Herkunft != Herkunft.Ausgangsrechnung)
                            {
                                TempOP.AktBuchung.AktStSchl = this.SteuerschlüsselSuche(TempOP);
                            }
                            opListe.Add(TempOP);
                        }
                    }
                    else if (OPListe != null && OPListe.Count > 0)
                    {
                        foreach (OffenePosten TempOP in OPListe)
                        {
                            if (TempOP.AktBuchung.Herkunft != Herkunft.Eingangsrechnung &&
                                TempOP.AktBuchung.Herkunft != Herkunft.Ausgangsrechnung)
                            {
                                TempOP.AktBuchung.AktStSchl = this.SteuerschlüsselSuche(TempOP);
                            }
                            opListe.Add(TempOP);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // The actual posting, with the document and the chosen bank details, happens in
            // OPDatevBuchung.
            return OPDatevBuchung(restbetrag, zahlungsart, OPrestbetrag, bezahlt, Beleg, opListe, Bankverbindung);
        }

        private void OPDatenZurückSetzen()
        {
            // Resets the payment references to 0 and the related objects to null, so the booking
            // no longer points to a payment or open-item booking.
            ZahlungID = 0;
            OPBuchungID = 0;

            aktZahlung = null;
            aktPosition = null;
            opZahlungZuordnung = null;
            aktZahlung = null;
        }
    }
}
