/*
 * Models one side of a booking whose account, tax key, cost centre and cost unit are held as IDs
 * and loaded on demand through the instance's User, and whose amount is held either gross or net,
 * with the tax amount derived when the amount is set. Callers must set the tax key and BruttoNetto
 * before Betrag; SteuerdatenSetzen and Kopieren both do so in that order. Kontenvalidierung lets
 * an administrator recompute the turnover and carry-forward totals of ledger and personal accounts
 * from the bookings, then writes back those that differ. Saldenvortragausgeben sums one ledger
 * account's bookings for one fiscal year into a credit-positive balance.
 */
using System;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Sachkonto;
using FiBuModul.FiBuEinrichtung;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using Daten;

namespace ReWeModul.Buchung.Data
{
    /// <summary>
    /// Each instance pairs public ID fields with private cached objects. The properties load an
    /// object from its ID on first read and update the ID when an object is assigned, so the ID
    /// fields are what Kopieren moves between instances.
    /// </summary>
    public class Hilfskonto
    {
        /// <summary>
        /// Cache behind Konto; only the Konto getter reloads it, using KontoID and Kontoart.
        /// </summary>
        private FiBuModul.Base.IKontoInterface konto;
        /// <summary>
        /// Same storage as the KontoArt property; together with KontoID it tells the Konto getter
        /// which factory call to use.
        /// </summary>
        public KontoArt Kontoart;
        /// <summary>
        /// Plain value behind LeistungsDatum, copied by Kopieren.
        /// </summary>
        private DatabaseLibrary.ZephirDate leistungsDatum;
        /// <summary>
        /// Set to the current user in the constructor and replaced in Kopieren. It is passed when
        /// loading ledger accounts, tax keys, cost centres and cost units.
        /// </summary>
        public User User;
        private int id;
        /// <summary>
        /// 0 means no account; the Konto setter writes it and the Konto getter reads it.
        /// </summary>
        public int KontoID;
        /// <summary>
        /// Cached cost centre; it stays cached after KostenStellenID changes, as the Kostenstelle
        /// getter only loads while it is null.
        /// </summary>
        private Kostenstelle kostenstelle;
        /// <summary>
        /// 0 or an invalid ID means no cost centre; the Kostenstelle setter keeps it in line with
        /// the cached object.
        /// </summary>
        public int KostenStellenID;
        /// <summary>
        /// Cost unit, held in the same Kostenstelle type as the cost centre but under its own ID
        /// and cache.
        /// </summary>
        private Kostenstelle kostenträger;
        public int KostenträgerID;
        private FiBuModul.Base.KontoSeite kontoSeite;
        /// <summary>
        /// Null until the Steuerschlüssel getter first runs or the setter assigns a key.
        /// </summary>
        private Steuerschlüssel aktSteuerschlüssel;
        /// <summary>
        /// Read by the Steuerschlüssel getter only while no key is cached.
        /// </summary>
        public int SteuerschlüsselID;
        /// <summary>
        /// New instances treat Betrag as a net amount until BruttoNetto is changed.
        /// </summary>
        public BruttoNetto bruttoNetto = BruttoNetto.Netto;
        /// <summary>
        /// Held in the mode given by bruttoNetto; BruttoBetrag and NettoBetrag convert from it on
        /// each read.
        /// </summary>
        private decimal betrag;
        /// <summary>
        /// Written by the Betrag setter and by the SteuerBetrag setter; whichever runs last decides
        /// the value.
        /// </summary>
        private decimal steuerBetrag;
        public decimal Steuersatz;
        public decimal StSchlWert;
        public int WiederKehrendeBuchungID;
        private string buchungText;

        /// <summary>
        /// Objects loaded later use the user who was logged in when the instance was built, unless
        /// Kopieren replaces User.
        /// </summary>
        public Hilfskonto() : base()
        {
            User = User.Current;
        }

        public FiBuModul.Base.IKontoInterface Konto
        {
            get
            {
                // The account is loaded lazily from KontoID and Kontoart. It is reloaded when none
                // is cached yet or when the cached record's row version has changed, so a stale
                // copy is not returned.
                if (KontoID != 0 || konto is object && DatensatzToolkit.IsValidID(konto.ID) && Kontoart != null)
                {
                    // Reached when KontoID is non-zero or, because && binds tighter than ||, when
                    // a cached account with a valid ID and a set Kontoart exists. A cached account
                    // that is neither SachKonto nor PersonKonto is never reloaded, since only
                    // those two types report a changed row version.
                    if (konto is null || konto is SachKonto && (konto as SachKonto).RowLockerVersionChanged || konto is PersonKonto && (konto as PersonKonto).RowLockerVersionChanged)
                    {
                        if (Kontoart == KontoArt.Sachkonto)
                        {
                            // Ledger accounts are created through the factory with this instance's
                            // User.
                            konto = KontoFactory.CreateKonto(User, KontoID, Kontoart);
                        }
                        else if (Kontoart == KontoArt.Kunde || Kontoart == KontoArt.Lieferant)
                        {
                            // Customer and supplier accounts are built without the user, unlike
                            // ledger accounts.
                            konto = KontoFactory.CreateKonto(KontoID, Kontoart);
                        }
                        else
                        {
                            // For any other account type the cached account is dropped and null is
                            // returned.
                            konto = null;
                        }
                    }
                }

                // Null when KontoID is 0 and nothing was cached, or after a reload for any account
                // kind other than ledger, customer and supplier.
                return konto;
            }

            // Keeps KontoID and Kontoart in line with the assigned account; null clears both to 0
            // and null, so the getter won't try to reload.
            set
            {
                konto = value;
                if (konto is object)
                {
                    // Taking the kind and ID from the assigned object means a later reload fetches
                    // the same account.
                    Kontoart = konto.KontoArt;
                    KontoID = konto.ID;
                }
                else
                {
                    Kontoart = null;
                    KontoID = 0;
                }
            }
        }

        /// <summary>
        /// Changing the mode alone does not touch SteuerBetrag; only the Betrag setter recomputes
        /// it, so the mode has to be set first.
        /// </summary>
        public BruttoNetto BruttoNetto
        {
            get
            {
                return bruttoNetto;
            }

            set
            {
                bruttoNetto = value;
            }
        }

        /// <summary>
        /// Plain wrapper over kontoSeite, copied by Kopieren.
        /// </summary>
        public KontoSeite KontoSeite
        {
            get
            {
                return kontoSeite;
            }

            set
            {
                kontoSeite = value;
            }
        }

        /// <summary>
        /// Same storage as the public Kontoart field. Setting it does not clear the cached konto,
        /// so Konto keeps returning the cached account until that one is null or its row version
        /// changes.
        /// </summary>
        public KontoArt KontoArt
        {
            get
            {
                return Kontoart;
            }

            set
            {
                Kontoart = value;
            }
        }

        public Steuerschlüssel Steuerschlüssel
        {
            get
            {
                // A valid ID loads the tax key once; without one the global null tax key is used,
                // so the getter never returns null unless that parameter is null.
                if (aktSteuerschlüssel is null && DatensatzToolkit.IsValidID(SteuerschlüsselID))
                {
                    // Loaded with this instance's User. Once a key is cached, a later change to
                    // SteuerschlüsselID alone is not picked up.
                    aktSteuerschlüssel = new Steuerschlüssel(User, SteuerschlüsselID);
                }
                else if (aktSteuerschlüssel is null)
                {
                    // Cached like a loaded key, so after a read with no valid ID, assigning
                    // SteuerschlüsselID directly no longer takes effect; only the property setter
                    // replaces it.
                    aktSteuerschlüssel = FiBuParameter.NullSteuerschlüssel;
                }

                return aktSteuerschlüssel;
            }

            // Keeps SteuerschlüsselID in line; the cached key wins over the ID in the getter.
            set
            {
                aktSteuerschlüssel = value;
                // A null key stores ID 0, and the next read then falls back to the null tax key.
                SteuerschlüsselID = aktSteuerschlüssel is null ? 0 : aktSteuerschlüssel.ID;
            }
        }

        public Kostenstelle Kostenstelle
        {
            get
            {
                // Loaded once on first access; changing KostenStellenID directly afterwards does
                // not reload the cached object.
                if (kostenstelle is null && DatensatzToolkit.IsValidID(KostenStellenID))
                {
                    // Loaded with this instance's User; a zero or invalid ID leaves the getter
                    // returning null.
                    kostenstelle = new Kostenstelle(User, KostenStellenID);
                }

                return kostenstelle;
            }

            set
            {
                kostenstelle = value;
                // Assigning null sets the ID to 0, so the next read returns null instead of
                // loading.
                KostenStellenID = kostenstelle is null ? 0 : kostenstelle.ID;
            }
        }

        /// <summary>
        /// Works like Kostenstelle, with its own cache and KostenträgerID.
        /// </summary>
        public Kostenstelle Kostenträger
        {
            get
            {
                if (kostenträger is null && DatensatzToolkit.IsValidID(KostenträgerID))
                {
                    // Loaded with this instance's User on the first read that finds a valid ID.
                    kostenträger = new Kostenstelle(User, KostenträgerID);
                }

                return kostenträger;
            }

            set
            {
                kostenträger = value;
                // Null stores ID 0, so the getter returns null rather than loading.
                KostenträgerID = kostenträger is null ? 0 : kostenträger.ID;
            }
        }

        public DatabaseLibrary.ZephirDate LeistungsDatum
        {
            get
            {
                return leistungsDatum;
            }

            set
            {
                leistungsDatum = value;
            }
        }

        public decimal Betrag
        {
            get
            {
                return betrag;
            }

            // The tax amount is derived at once from the new amount, the current gross/net mode
            // and tax key, so set those before Betrag. Example at 19%: net 100 gives gross 119 and
            // tax 19; gross 119 gives net 100 and tax 19.
            set
            {
                betrag = value;
                if (BruttoNetto == BruttoNetto.Brutto)
                {
                    // betrag is assigned first because NettoBetrag reads Betrag; in gross mode it
                    // returns the net part of the new value, and the difference is the tax.
                    SteuerBetrag = betrag - NettoBetrag;
                }
                else
                {
                    // In net mode BruttoBetrag adds tax to the new value, so the tax is the gross
                    // figure minus the net one.
                    SteuerBetrag = BruttoBetrag - betrag;
                }
            }
        }

        /// <summary>
        /// Recomputed on every read, never stored. The key comes from the Steuerschlüssel getter,
        /// which may load it from the database on first use.
        /// </summary>
        public decimal BruttoBetrag
        {
            get
            {
                if (BruttoNetto == BruttoNetto.Brutto)
                {
                    return Betrag;
                }
                else
                {
                    // Net mode: gross is the net amount plus tax at the key's rate, rounded.
                    return FMath.Round(FMath.NettoSteuernAufschlagen(Betrag, Steuerschlüssel is null ? 0M : Steuerschlüssel.Steuersatz));
                }
            }
        }

        /// <summary>
        /// Counterpart of BruttoBetrag; in net mode it is Betrag itself.
        /// </summary>
        public decimal NettoBetrag
        {
            get
            {
                if (BruttoNetto == BruttoNetto.Netto)
                {
                    return Betrag;
                }
                else
                {
                    // Gross mode: net is the gross amount less the tax contained in it, rounded.
                    return FMath.Round(FMath.BruttoSteuernAbschlagen(Betrag, Steuerschlüssel is null ? 0M : Steuerschlüssel.Steuersatz));
                }
            }
        }

        /// <summary>
        /// Assigning directly overrides the derived tax until the next Betrag assignment recomputes
        /// it.
        /// </summary>
        public decimal SteuerBetrag
        {
            get
            {
                return steuerBetrag;
            }

            set
            {
                steuerBetrag = value;
            }
        }

        public int ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string BuchungText
        {
            get
            {
                return buchungText;
            }

            set
            {
                buchungText = value;
            }
        }

        /// <summary>
        /// The order matters: the tax key and mode must be in place before Betrag, whose setter
        /// computes SteuerBetrag from them.
        /// </summary>
        public void SteuerdatenSetzen(Steuerschlüssel Steuerschlüssel, BruttoNetto BruttoNetto, decimal Betrag)
        {
            // Assigning the key through the property also updates SteuerschlüsselID.
            this.Steuerschlüssel = Steuerschlüssel;
            this.BruttoNetto = BruttoNetto;
            // Goes last, so the Betrag setter computes SteuerBetrag from the key and mode just
            // set.
            this.Betrag = Betrag;
        }

        /// <summary>
        /// Copies another posting side field by field; the account, cost centre and cost unit
        /// objects are not copied, only their IDs, and are loaded again on access. Tax data go last
        /// through SteuerdatenSetzen so the tax amount is computed afresh.
        /// </summary>
        public void Kopieren(Hilfskonto Konto)
        {
            // Written to the field directly; this stores the same value the BuchungText setter
            // would.
            buchungText = Konto.BuchungText;
            ID = Konto.ID;
            KontoArt = Konto.KontoArt;
            // The public ID fields are written directly, so the Konto, Kostenstelle and
            // Kostenträger setters are not called.
            KontoID = Konto.KontoID;
            KontoSeite = Konto.KontoSeite;
            KostenStellenID = Konto.KostenStellenID;
            KostenträgerID = Konto.KostenträgerID;
            LeistungsDatum = Konto.LeistungsDatum;
            // User is copied before SteuerdatenSetzen, so any later lazy load on this instance
            // uses the source's user.
            User = Konto.User;
            Steuersatz = Konto.Steuersatz;
            StSchlWert = Konto.StSchlWert;
            WiederKehrendeBuchungID = Konto.WiederKehrendeBuchungID;
            // Reading Konto.Steuerschlüssel runs the source's getter. The source may load its key
            // at this point, and this instance receives either that object or the null tax key
            // when the source has no valid ID.
            SteuerdatenSetzen(Konto.Steuerschlüssel, Konto.BruttoNetto, Konto.Betrag);
        }

        /// <summary>
        /// Admin tool that rebuilds the stored turnover totals of ledger and personal accounts from
        /// the posted bookings and writes back every field that differs. Ledger accounts and
        /// personal accounts are separate steps, each asked for and run in its own transaction.
        /// Differences found are gathered in nachrichten and shown at the end.
        /// </summary>
        public static void Kontenvalidierung()
        {
            // Set once a step starts, so the end can report completion even when no difference was
            // found.
            bool bChanged = false;
            // Stays at its default until the role check passes and the user's connection is taken.
            DatabaseLibrary.DbConnection dbconn = default;
            // Shared by both steps; whether it is empty at the end decides which closing message
            // is shown.
            StringBuilder nachrichten = new StringBuilder();
            // Ledger account sums, all reset for each account. The variables named Vortrag2 hold
            // turnover of the year before the prior year, while saVortragVorvorJahr holds that
            // year's carry-forward.
            decimal saUmsatzSollJahr = 0;
            decimal saUmsatzSollVorJahr = 0;
            decimal saVortrag2VorJahr = 0;
            decimal saUmsatzSollAktPeriode = 0;
            decimal saUmsatzSollVorPeriode = 0;
            decimal saUmsatzSollFolgePeriode = 0;
            decimal saUmsatzHabenJahr = 0;
            decimal saUmsatzHabenVorJahr = 0;
            decimal saVortrag2HabenVorJahr = 0;
            decimal saUmsatzHabenAktPeriode = 0;
            decimal saUmsatzHabenVorPeriode = 0;
            decimal saUmsatzHabenFolgePeriode = 0;
            decimal saVortrag = 0;
            decimal saVortragVorJahr = 0;
            decimal saVortragVorvorJahr = 0;
            // Personal account sums, reset for each account in the second step.
            decimal pkUmsatzSollJahr = 0;
            decimal pkUmsatzSollAktPeriode = 0;
            decimal pkUmsatzSollVorPeriode = 0;
            decimal pkUmsatzSollFolgePeriode = 0;
            decimal pkUmsatzHabenJahr = 0;
            decimal pkUmsatzHabenAktPeriode = 0;
            decimal pkUmsatzHabenVorPeriode = 0;
            decimal pkUmsatzHabenFolgePeriode = 0;
            // Values of the row being read; each row already holds a SUM over its group.
            decimal fpUmsatzSoll = 0;
            decimal fpUmsatzHaben = 0;
            // Status of the row's booking period; it decides which period bucket receives the row.
            BPStatus BuchungsperiodenStatus = BPStatus.Kein;
            // Year type of the row being read. In a current-year run it is never overwritten and
            // stays Aktuell.
            JahrTyp JahrTyp = JahrTyp.Aktuell;

            //VALIDIERUNG DES SACHKONTOS

            User usr = User.Current;
            // Other logged-in users could post while totals are rebuilt; the run goes on only if
            // the operator confirms anyway.
            if (usr.PrüfungAndereNutzerAngmeldet(null, true) == false)
            {
                // Shown when the check for other logged-in users returns false; any answer other
                // than Yes ends the method with nothing changed.
                if (VerweisManager.SendMessage(Sprachtools.Translate("Während der Validierung müssen ALLE anderen Nutzer das Programm verlassen. Möchten Sie trotzdem fortfahren?"), Sprachtools.S_Achtung, MessageType.Question, MessageOptions.YesNo) != MessageOption.Yes)
                {
                    return;
                }
            }

            // Only users with full System_Admin access get past here; all others just get a
            // message and nothing is changed.
            if (usr.IsInRolle_FullAccess(Rolle.System_Admin))
            {
                // Backup prompt; answering No ends the method before any connection is taken or
                // transaction begun.
                if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Haben Sie eine Datensicherung durchgeführt?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }

                // Both steps use this one connection and its transactions.
                dbconn = usr.Datenbankverbindung;
                // Answering No skips the ledger step and goes straight to the personal accounts
                // question.
                if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Möchten Sie die Sachkonten validieren?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    bool JahresReset = false;
                    // Yes limits the query to the current fiscal year's months and leaves every
                    // prior-year field out of the comparison and the update.
                    if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Soll nur das aktuelle Geschäftsjahr validiert werden?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        JahresReset = true;
                    try
                    {
                        // Set before the work starts, so even a run that finds no differences
                        // reports that it finished.
                        bChanged = true;
                        // Every UpdateValues call of this step runs inside this transaction.
                        dbconn.BeginTransaction_OBSOLETE();
                        VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("Validiere Konten..."));
                        // Ermitteln des Umsatzes in den einzelnen Perioden aus den Belegen.
                        foreach (object KtoIDobj in dbconn.getSingleColumn_Raw("SELECT SachKontoID FROM sachkonto WHERE SKRNummer=" + FiBuParameter.GetFibuParameter(usr).SKR.ID.ToString()))
                        {
                            // All sums are reset for each account; without this, totals of the
                            // previous account would be carried into the next one.
                            saUmsatzSollJahr = 0;
                            saUmsatzSollVorJahr = 0;
                            saVortrag2VorJahr = 0;
                            saUmsatzSollAktPeriode = 0;
                            saUmsatzSollVorPeriode = 0;
                            saUmsatzSollFolgePeriode = 0;
                            saUmsatzHabenJahr = 0;
                            saUmsatzHabenVorJahr = 0;
                            saVortrag2HabenVorJahr = 0;
                            saUmsatzHabenAktPeriode = 0;
                            saUmsatzHabenVorPeriode = 0;
                            saUmsatzHabenFolgePeriode = 0;
                            saVortrag = 0;
                            saVortragVorJahr = 0;
                            saVortragVorvorJahr = 0;
                            pkUmsatzSollJahr = 0;
                            pkUmsatzSollAktPeriode = 0;
                            pkUmsatzSollVorPeriode = 0;
                            pkUmsatzSollFolgePeriode = 0;
                            pkUmsatzHabenJahr = 0;
                            pkUmsatzHabenAktPeriode = 0;
                            pkUmsatzHabenVorPeriode = 0;
                            pkUmsatzHabenFolgePeriode = 0;
                            fpUmsatzSoll = 0;
                            fpUmsatzHaben = 0;
                            // The stored totals compared below are read from this object.
                            var sk = new SachKonto(Convert.ToInt32(KtoIDobj));
                            // Yields one row per account, period and origin. Rows whose period has
                            // no typed fiscal year are dropped by the final condition, so an
                            // account without bookings yields no rows and every sum stays 0. In a
                            // current-year run periods are compared as Jahr*100+Monat: a fiscal
                            // year from month 7 of year Y to month 6 of year Y+1 spans Y*100+7 to
                            // (Y+1)*100+6.
                            string sqlU = "SELECT SUM(bv.fpUmsatzSoll) AS Soll,SUM(bv.fpUmsatzHaben) AS Haben, bp.eStatus, bu.eHerkunft, gj.eJahrTyp\n"
                                                       + " FROM sachkonto sk\n"
                                                       + " LEFT JOIN buchungsvorgang bv ON sk.SachKontoID=bv.KontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID.ToString() + "\n"
                                                       + " LEFT JOIN buchung bu ON bv.BuchungID=bu.BuchungID\n"
                                                       + " LEFT JOIN buchungsperiode bp ON bp.PeriodeID=bu.PeriodeID\n"
                                                       + "LEFT JOIN geschaeftsjahr gj ON gj.JahrID = bp.JahrID\n"
                                                       + " WHERE sk.SachKontoID=" + sk.ID.ToString() + "\n"
                                                       + " AND sk.SKRNummer=" + FiBuParameter.GetFibuParameter(usr).SKR.ID.ToString() + "\n"
                                                       + (JahresReset ? " AND (bp.Jahr * 100 + bp.Monat) BETWEEN " + (FiBuParameter.GetFibuParameter(usr).DateBeginnJahr.Year * 100 + FiBuParameter.GetFibuParameter(usr).DateBeginnJahr.Month).ToString() + " AND " + (FiBuParameter.GetFibuParameter(usr).DateEndeJahr.Year * 100 + FiBuParameter.GetFibuParameter(usr).DateEndeJahr.Month).ToString() + "\n" : "")
                                                       + " AND gj.eJahrTyp IS NOT NULL GROUP BY bv.Konto, bp.PeriodeID, bu.eHerkunft";
                            // The using block disposes the reader before the next account's query
                            // runs.
                            using (IDataReaderEx VortragReader = dbconn.getResultReaderEx(sqlU))
                            {
                                while (VortragReader.Read())
                                {
                                    // Read per row because the query groups by origin, so
                                    // carry-forward rows arrive apart from ordinary turnover rows.
                                    var herkunftVortrag = VortragReader.GetInt32("eHerkunft");
                                    fpUmsatzSoll = VortragReader.GetDecimal("Soll");
                                    fpUmsatzHaben = VortragReader.GetDecimal("Haben");
                                    // Looked up per row; only Aktuell, Vorperiode and Folgeperiode
                                    // are told apart below.
                                    BuchungsperiodenStatus = BPStatus.GetByID(VortragReader.GetInt32("eStatus"));
                                    // In a current-year run JahrTyp keeps its start value Aktuell
                                    // and is never read from the row, so every row lands in the
                                    // current-year buckets.
                                    if (!JahresReset)
                                        JahrTyp = JahrTyp.GetByID(VortragReader.GetInt32("eJahrTyp"));
                                    // eHerkunft 4 rows are carry-forward bookings and feed the
                                    // Vortrag fields as Haben minus Soll; every other origin
                                    // counts as turnover of its year. Example: a carry-forward
                                    // with Soll 0 and Haben 250 raises saVortrag by 250.
                                    if (herkunftVortrag != 4)
                                    {
                                        // Only current-year turnover is split by period status; a
                                        // row whose status is none of Aktuell, Vorperiode or
                                        // Folgeperiode still counts in the year total but in no
                                        // period bucket.
                                        if (JahresReset || JahrTyp == JahrTyp.Aktuell)
                                        {
                                            saUmsatzSollJahr = saUmsatzSollJahr + fpUmsatzSoll;
                                            saUmsatzHabenJahr = saUmsatzHabenJahr + fpUmsatzHaben;
                                            if (BuchungsperiodenStatus.ID == BPStatus.Aktuell.ID)
                                            {
                                                // A row in the current period was already added to
                                                // the year sums above, so the year total includes
                                                // every period bucket.
                                                saUmsatzSollAktPeriode = saUmsatzSollAktPeriode + fpUmsatzSoll;
                                                saUmsatzHabenAktPeriode = saUmsatzHabenAktPeriode + fpUmsatzHaben;
                                            }
                                            else if (BuchungsperiodenStatus.ID == BPStatus.Vorperiode.ID)
                                            {
                                                saUmsatzSollVorPeriode = saUmsatzSollVorPeriode + fpUmsatzSoll;
                                                saUmsatzHabenVorPeriode = saUmsatzHabenVorPeriode + fpUmsatzHaben;

                                            }
                                            else if (BuchungsperiodenStatus.ID == BPStatus.Folgeperiode.ID)
                                            {
                                                saUmsatzSollFolgePeriode = saUmsatzSollFolgePeriode + fpUmsatzSoll;
                                                saUmsatzHabenFolgePeriode = saUmsatzHabenFolgePeriode + fpUmsatzHaben;
                                            }
                                        }
                                        else if (JahrTyp == JahrTyp.Vorjahr)
                                        {
                                            // Prior-year turnover, compared and written only in a
                                            // full run.
                                            saUmsatzSollVorJahr = saUmsatzSollVorJahr + fpUmsatzSoll;
                                            saUmsatzHabenVorJahr = saUmsatzHabenVorJahr + fpUmsatzHaben;
                                        }
                                        else if (JahrTyp == JahrTyp.Vorvorjahr)
                                        {
                                            // Turnover of the year before the prior year. It is
                                            // kept in the variables named Vortrag2 and later
                                            // compared with UmsatzSoll2VorJahr and
                                            // UmsatzHaben2VorJahr. A row of any other year type
                                            // falls through all branches and is ignored.
                                            saVortrag2VorJahr = saVortrag2VorJahr + fpUmsatzSoll;
                                            saVortrag2HabenVorJahr = saVortrag2HabenVorJahr + fpUmsatzHaben;
                                        }
                                    }
                                    else
                                    {
                                        if (JahresReset || JahrTyp == JahrTyp.Aktuell)
                                        {
                                            // Soll lowers and Haben raises the carry-forward,
                                            // giving the same credit-positive sign as
                                            // Saldenvortragausgeben.
                                            saVortrag -= fpUmsatzSoll;
                                            saVortrag += fpUmsatzHaben;
                                        }
                                        else if (JahrTyp == JahrTyp.Vorjahr)
                                        {
                                            saVortragVorJahr -= fpUmsatzSoll;
                                            saVortragVorJahr += fpUmsatzHaben;
                                        }
                                        else if (JahrTyp == JahrTyp.Vorvorjahr)
                                        {
                                            saVortragVorvorJahr -= fpUmsatzSoll;
                                            saVortragVorvorJahr += fpUmsatzHaben;
                                        }
                                    }
                                }

                            }

                            // Cleared after the reader closes; the next account also resets its
                            // sums at the start of the loop.
                            fpUmsatzSoll = 0;
                            fpUmsatzHaben = 0;
                            BuchungsperiodenStatus = BPStatus.Kein;

                            // Stored and recomputed totals are compared after rounding to two
                            // places, so differences below a cent are never reported or written
                            // back. The prior-year fields join the comparison only when all years
                            // are checked, because in the current-year run those sums stay zero
                            // and would wrongly flag every account.
                            if (Math.Round(sk.UmsatzSollJahr, 2) != Math.Round(saUmsatzSollJahr, 2) || Math.Round(sk.UmsatzHabenJahr, 2) != Math.Round(saUmsatzHabenJahr, 2) || Math.Round(sk.UmsatzSollAktPeriode, 2) != Math.Round(saUmsatzSollAktPeriode, 2) || Math.Round(sk.UmsatzHabenAktPeriode, 2) != Math.Round(saUmsatzHabenAktPeriode, 2) || Math.Round(sk.UmsatzSollVorPeriode, 2) != Math.Round(saUmsatzSollVorPeriode, 2) || Math.Round(sk.UmsatzHabenVorPeriode, 2) != Math.Round(saUmsatzHabenVorPeriode, 2) || Math.Round(sk.UmsatzSollFolgePeriode, 2) != Math.Round(saUmsatzSollFolgePeriode, 2) || Math.Round(sk.UmsatzHabenFolgePeriode, 2) != Math.Round(saUmsatzHabenFolgePeriode, 2) || Math.Round(sk.Vortrag, 2) != Math.Round(saVortrag, 2) || (!JahresReset && (Math.Round(sk.VortragVorJahr, 2) != Math.Round(saVortragVorJahr, 2) || Math.Round(sk.Vortrag2VorJahr, 2) != Math.Round(saVortragVorvorJahr, 2) || Math.Round(sk.UmsatzSollVorJahr, 2) != Math.Round(saUmsatzSollVorJahr, 2) || Math.Round(sk.UmsatzHabenVorJahr, 2) != Math.Round(saUmsatzHabenVorJahr, 2) || Math.Round(sk.UmsatzSoll2VorJahr, 2) != Math.Round(saVortrag2VorJahr, 2) || Math.Round(sk.UmsatzHaben2VorJahr, 2) != Math.Round(saVortrag2HabenVorJahr, 2))))
                            {
                                // Heading for each faulty account, showing the fiscal year's start
                                // date, the account number and the name. The lines below list each
                                // field that differs.
                                nachrichten.AppendLine(Sprachtools.Translate("Fehlerhafte Differenzen im aktuellen Jahr {0} in Sachkonto: {1} {2}", FiBuParameter.GetFibuParameter(usr).DateBeginnJahr.ToShortDateString(), sk.KontoNr, sk.Bezeichnung));
                                nachrichten.AppendLine();
                                // Collects only the columns that differ, so UpdateValues writes no
                                // column whose stored value already matches.
                                ParameterArray parametersSA = new ParameterArray();

                                // Example: stored 100.004 and recomputed 100.001 both round to
                                // 100.00, so nothing is reported. Stored 100.00 and recomputed
                                // 100.01 add a line and a parameter.
                                if (Math.Round(sk.UmsatzSollJahr, 2) != Math.Round(saUmsatzSollJahr, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Jahr Konto: {0}  Umsatz Soll Jahr real: {1}", sk.UmsatzSollJahr, saUmsatzSollJahr));
                                    // The unrounded recomputed sum is written, not the rounded one
                                    // used for the test.
                                    parametersSA.Add(new Parameter("fpumsatzsolljahr", saUmsatzSollJahr));
                                }

                                if (Math.Round(sk.UmsatzHabenJahr, 2) != Math.Round(saUmsatzHabenJahr, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Jahr Konto: {0}  Umsatz Haben Jahr real: {1}", sk.UmsatzHabenJahr, saUmsatzHabenJahr));
                                    parametersSA.Add(new Parameter("fpumsatzhabenjahr", saUmsatzHabenJahr));
                                }

                                if (Math.Round(sk.UmsatzSollAktPeriode, 2) != Math.Round(saUmsatzSollAktPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll aktuelle Periode Konto: {0}  Umsatz Soll aktuelle Periode real: {1}", sk.UmsatzSollAktPeriode, saUmsatzSollAktPeriode));
                                    parametersSA.Add(new Parameter("fpumsatzsollaktperiode", saUmsatzSollAktPeriode));
                                }

                                if (Math.Round(sk.UmsatzHabenAktPeriode, 2) != Math.Round(saUmsatzHabenAktPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben aktuelle Periode Konto: {0}  Umsatz Haben aktuelle Periode real: {1}", sk.UmsatzHabenAktPeriode, saUmsatzHabenAktPeriode));
                                    parametersSA.Add(new Parameter("fpumsatzhabenaktperiode", saUmsatzHabenAktPeriode));
                                }

                                if (Math.Round(sk.UmsatzSollVorPeriode, 2) != Math.Round(saUmsatzSollVorPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Vorperiode Konto: {0}  Umsatz Soll Vorperiode real: {1}", sk.UmsatzSollVorPeriode, saUmsatzSollVorPeriode));
                                    parametersSA.Add(new Parameter("fpumsatzsollvorperiode", saUmsatzSollVorPeriode));
                                }

                                if (Math.Round(sk.UmsatzHabenVorPeriode, 2) != Math.Round(saUmsatzHabenVorPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Vorperiode Konto: {0}  Umsatz Haben Vorperiode real: {1}", sk.UmsatzHabenVorPeriode, saUmsatzHabenVorPeriode));
                                    parametersSA.Add(new Parameter("fpumsatzhabenvorperiode", saUmsatzHabenVorPeriode));
                                }

                                if (Math.Round(sk.UmsatzSollFolgePeriode, 2) != Math.Round(saUmsatzSollFolgePeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Folgeperiode Konto: {0}  Umsatz Soll Folgeperiode real: {1}", sk.UmsatzSollFolgePeriode, saUmsatzSollFolgePeriode));
                                    parametersSA.Add(new Parameter("fpumsatzsollfolgeperiode", saUmsatzSollFolgePeriode));
                                }

                                if (Math.Round(sk.UmsatzHabenFolgePeriode, 2) != Math.Round(saUmsatzHabenFolgePeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Folgeperiode Konto: {0}  Umsatz Haben Folgeperiode real: {1}", sk.UmsatzHabenFolgePeriode, saUmsatzHabenFolgePeriode));
                                    parametersSA.Add(new Parameter("fpumsatzhabenfolgeperiode", saUmsatzHabenFolgePeriode));
                                }

                                if (Math.Round(sk.Vortrag, 2) != Math.Round(saVortrag, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Vortrag aktuelles Jahr Konto: {0}  Vortrag aktuelles Jahr real: {1}", sk.Vortrag, saVortrag));
                                    // Current-year carry-forward, compared and written in both run
                                    // modes.
                                    parametersSA.Add(new Parameter("fpVortrag", saVortrag));
                                }

                                // Prior-year columns are handled only in a full run, matching the
                                // outer test.
                                if (!JahresReset)
                                {
                                    if (Math.Round(sk.VortragVorJahr, 2) != Math.Round(saVortragVorJahr, 2))
                                    {
                                        nachrichten.AppendLine(Sprachtools.Translate("Vortrag Vorjahr Konto: {0}  Vortrag Vorjahr real: {1}", sk.VortragVorJahr, saVortragVorJahr));
                                        parametersSA.Add(new Parameter("fpVortragVorjahr", saVortragVorJahr));
                                    }

                                    if (Math.Round(sk.Vortrag2VorJahr, 2) != Math.Round(saVortragVorvorJahr, 2))
                                    {
                                        nachrichten.AppendLine(Sprachtools.Translate("Vortrag Vorvorjahr Konto: {0}  Vortrag Vorvorjahr real: {1}", sk.Vortrag2VorJahr, saVortragVorvorJahr));
                                        // The Vorvorjahr carry-forward sum is written to the
                                        // column fpVortrag2Vorjahr.
                                        parametersSA.Add(new Parameter("fpVortrag2Vorjahr", saVortragVorvorJahr));
                                    }

                                    if (Math.Round(sk.UmsatzSollVorJahr, 2) != Math.Round(saUmsatzSollVorJahr, 2))
                                    {
                                        nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Vorjahr Konto: {0}  Umsatz Soll Vorjahr real: {1}", sk.UmsatzSollVorJahr, saUmsatzSollVorJahr));
                                        parametersSA.Add(new Parameter("fpumsatzsollvorjahr", saUmsatzSollVorJahr));
                                    }

                                    if (Math.Round(sk.UmsatzHabenVorJahr, 2) != Math.Round(saUmsatzHabenVorJahr, 2))
                                    {
                                        nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Vorjahr Konto: {0}  Umsatz Haben Vorjahr real: {1}", sk.UmsatzHabenVorJahr, saUmsatzHabenVorJahr));
                                        parametersSA.Add(new Parameter("fpumsatzhabenvorjahr", saUmsatzHabenVorJahr));
                                    }

                                    if (Math.Round(sk.UmsatzSoll2VorJahr, 2) != Math.Round(saVortrag2VorJahr, 2))
                                    {
                                        nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Vorvorjahr Konto: {0}  Umsatz Soll Vorvorjahr real: {1}", sk.UmsatzSoll2VorJahr, saVortrag2VorJahr));
                                        // saVortrag2VorJahr, the Soll turnover of the year before
                                        // the prior year, goes to fpumsatzsoll2vorjahr.
                                        parametersSA.Add(new Parameter("fpumsatzsoll2vorjahr", saVortrag2VorJahr));
                                    }

                                    if (Math.Round(sk.UmsatzHaben2VorJahr, 2) != Math.Round(saVortrag2HabenVorJahr, 2))
                                    {
                                        nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Vorvorjahr Konto: {0}  Umsatz Haben Vorvorjahr real: {1}", sk.UmsatzHaben2VorJahr, saVortrag2HabenVorJahr));
                                        parametersSA.Add(new Parameter("fpumsatzhaben2vorjahr", saVortrag2HabenVorJahr));
                                    }
                                }

                                // The heading was appended above, so nachrichten is not empty
                                // here, and a blank line separates this account's block from the
                                // next.
                                if (!string.IsNullOrEmpty(nachrichten.ToString()) && !string.IsNullOrEmpty(nachrichten.ToString()))
                                {
                                    nachrichten.AppendLine("");
                                }
                                // Die einzelnen Konten berichtigen
                                dbconn.UpdateValues("sachkonto", "SachKontoID =" + sk.ID.ToString(), parametersSA);
                            }
                        }

                        VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();

                        // All ledger account corrections are committed together; an exception
                        // anywhere in the loop rolls back every account, not just the faulty one.
                        dbconn.Commit_OBSOLETE();
                    }
                    catch (Exception ex)
                    {
                        // Undoes all ledger updates of this step before the exception is reported.
                        dbconn.Rollback_OBSOLETE();
                        VerweisManager.SendException(ex);
                        // After a failure the method ends without asking about personal accounts
                        // and without showing the differences gathered so far.
                        return;
                    }
                    finally
                    {
                        // Runs after the commit or the rollback, so the progress bar is gone
                        // before any further question.
                        VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                    }
                }

                // Asked whatever happened in the ledger step, including when that step was
                // declined.
                if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Möchten Sie die Personenkonten validieren?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    bool JahresReset = false;
                    // Asked again for this step, independent of the earlier answer. Here it only
                    // decides whether the overall totals are checked.
                    if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Soll nur das aktuelle Geschäftsjahr validiert werden?"), Sprachtools.S_Achtung, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        JahresReset = true;
                    try
                    {
                        // A fresh transaction on the same connection, opened after the ledger
                        // step's commit.
                        dbconn.BeginTransaction_OBSOLETE();
                        bChanged = true;
                        VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("Validiere Konten..."));
                        // Ermitteln des Umsatzes in den einzelnen Perioden aus den Belegen.
                        pkUmsatzSollJahr = 0;
                        pkUmsatzSollAktPeriode = 0;
                        pkUmsatzSollVorPeriode = 0;
                        pkUmsatzSollFolgePeriode = 0;
                        pkUmsatzHabenJahr = 0;
                        pkUmsatzHabenAktPeriode = 0;
                        pkUmsatzHabenVorPeriode = 0;
                        pkUmsatzHabenFolgePeriode = 0;
                        fpUmsatzSoll = 0;
                        fpUmsatzHaben = 0;
                        BuchungsperiodenStatus = BPStatus.Kein;
                        // Overall turnover across all years, filled only in a full run.
                        decimal pkUmsatzSollGesamtCheck = 0;
                        decimal pkUmsatzHabenGesamtCheck = 0;

                        // Covers every personal account; unlike the ledger query, there is no SKR
                        // filter.
                        foreach (object KtoIDobj in dbconn.getSingleColumn_Raw("SELECT PersonenKontoID FROM personenkonto"))
                        {
                            pkUmsatzSollGesamtCheck = 0;
                            pkUmsatzHabenGesamtCheck = 0;
                            pkUmsatzSollJahr = 0;
                            pkUmsatzSollAktPeriode = 0;
                            pkUmsatzSollVorPeriode = 0;
                            pkUmsatzSollFolgePeriode = 0;
                            pkUmsatzHabenJahr = 0;
                            pkUmsatzHabenAktPeriode = 0;
                            pkUmsatzHabenVorPeriode = 0;
                            pkUmsatzHabenFolgePeriode = 0;
                            // An account that cannot be loaded is logged and skipped, so one bad
                            // record doesn't stop the run or roll back the other accounts.
                            PersonKonto pk = null;
                            try
                            {
                                // Construction may throw for a broken record; the catch below
                                // handles that case.
                                pk = new PersonKonto(Convert.ToInt32(KtoIDobj));
                            }
                            catch (Exception ex)
                            {
                                // Logged only, with no dialog, so the run continues without
                                // telling the operator.
                                VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.Log);
                                continue;
                            }

                            // The overall totals over all years are only summed when all years are
                            // checked; in a current-year run both stay zero and are not used.
                            if (!JahresReset)
                            {
                                // Overall totals leave out carry-forward bookings (eHerkunft 4)
                                // and are not limited by period or year.
                                string sqlCheck = "SELECT SUM(bv.fpUmsatzSoll) AS Soll,SUM(bv.fpUmsatzHaben) AS Haben FROM personenkonto pk LEFT JOIN buchungsvorgang bv ON pk.PersonenKontoID=bv.KontoID AND bv.eKontoArtKonto=" + pk.KontoArt.ID.ToString() + " LEFT JOIN buchung bu ON bv.BuchungID=bu.BuchungID WHERE pk.PersonenKontoID=" + pk.ID.ToString() + " AND bu.eHerkunft<>4 GROUP BY bv.Konto";
                                // Rows of all groups are added together, giving one overall Soll
                                // and one overall Haben for the account.
                                using (IDataReaderEx VortragReader = dbconn.getResultReaderEx(sqlCheck))
                                {
                                    while (VortragReader.Read())
                                    {
                                        pkUmsatzSollGesamtCheck += VortragReader.GetDecimal("Soll");
                                        pkUmsatzHabenGesamtCheck += VortragReader.GetDecimal("Haben");
                                    }
                                }
                            }

                            // Personal accounts are always checked only for the current fiscal
                            // year's periods, whatever was answered; their carry-forwards are
                            // excluded and not validated.
                            string sqlU = "SELECT SUM(bv.fpUmsatzSoll) AS Soll,SUM(bv.fpUmsatzHaben) AS Haben, bp.eStatus FROM personenkonto pk LEFT JOIN buchungsvorgang bv ON pk.PersonenKontoID=bv.KontoID AND bv.eKontoArtKonto=" + pk.KontoArt.ID.ToString() + " LEFT JOIN buchung bu ON bv.BuchungID=bu.BuchungID LEFT JOIN buchungsperiode bp ON bp.PeriodeID=bu.PeriodeID WHERE pk.PersonenKontoID=" + pk.ID.ToString() + " AND bu.eHerkunft<>4 AND (bp.Jahr * 100 + bp.Monat) BETWEEN " + (FiBuParameter.GetFibuParameter(usr).DateBeginnJahr.Year * 100 + FiBuParameter.GetFibuParameter(usr).DateBeginnJahr.Month).ToString() + " AND " + (FiBuParameter.GetFibuParameter(usr).DateEndeJahr.Year * 100 + FiBuParameter.GetFibuParameter(usr).DateEndeJahr.Month).ToString() + " GROUP BY bv.Konto, bp.PeriodeID";
                            using (IDataReaderEx VortragReader = dbconn.getResultReaderEx(sqlU))
                            {
                                while (VortragReader.Read())
                                {
                                    fpUmsatzSoll = VortragReader.GetDecimal("Soll");
                                    fpUmsatzHaben = VortragReader.GetDecimal("Haben");
                                    BuchungsperiodenStatus = BPStatus.GetByID(VortragReader.GetInt32("eStatus"));

                                    // Every row counts toward the year totals; its status then
                                    // adds it to at most one period bucket.
                                    pkUmsatzSollJahr = pkUmsatzSollJahr + fpUmsatzSoll;
                                    pkUmsatzHabenJahr = pkUmsatzHabenJahr + fpUmsatzHaben;
                                    if (BuchungsperiodenStatus.ID == BPStatus.Aktuell.ID)
                                    {
                                        pkUmsatzSollAktPeriode = pkUmsatzSollAktPeriode + fpUmsatzSoll;
                                        pkUmsatzHabenAktPeriode = pkUmsatzHabenAktPeriode + fpUmsatzHaben;
                                    }
                                    else if (BuchungsperiodenStatus.ID == BPStatus.Vorperiode.ID)
                                    {
                                        pkUmsatzSollVorPeriode = pkUmsatzSollVorPeriode + fpUmsatzSoll;
                                        pkUmsatzHabenVorPeriode = pkUmsatzHabenVorPeriode + fpUmsatzHaben;

                                    }
                                    else if (BuchungsperiodenStatus.ID == BPStatus.Folgeperiode.ID)
                                    {
                                        pkUmsatzSollFolgePeriode = pkUmsatzSollFolgePeriode + fpUmsatzSoll;
                                        pkUmsatzHabenFolgePeriode = pkUmsatzHabenFolgePeriode + fpUmsatzHaben;
                                    }

                                }

                            }

                            // Cleared after the reader closes; each account's sums are reset at
                            // the start of the loop as well.
                            fpUmsatzSoll = 0;
                            fpUmsatzHaben = 0;
                            BuchungsperiodenStatus = BPStatus.Kein;

                            // The operator precedence binds "&& !JahresReset" only to the two
                            // overall-total checks, so in a current-year run the overall totals
                            // are ignored while all year and period fields are still compared.
                            if (Math.Round(pk.UmsatzSollJahr, 2) != Math.Round(pkUmsatzSollJahr, 2) || Math.Round(pk.UmsatzHabenJahr, 2) != Math.Round(pkUmsatzHabenJahr, 2) || Math.Round(pk.UmsatzSollAktPeriode, 2) != Math.Round(pkUmsatzSollAktPeriode, 2) || Math.Round(pk.UmsatzHabenAktPeriode, 2) != Math.Round(pkUmsatzHabenAktPeriode, 2) || Math.Round(pk.UmsatzSollVorPeriode, 2) != Math.Round(pkUmsatzSollVorPeriode, 2) || Math.Round(pk.UmsatzHabenVorPeriode, 2) != Math.Round(pkUmsatzHabenVorPeriode, 2) || Math.Round(pk.UmsatzSollFolgePeriode, 2) != Math.Round(pkUmsatzSollFolgePeriode, 2) || Math.Round(pk.UmsatzHabenFolgePeriode, 2) != Math.Round(pkUmsatzHabenFolgePeriode, 2) || ((Math.Round(pk.UmsatzSollGesamt, 2) != Math.Round(pkUmsatzSollGesamtCheck, 2)) || (Math.Round(pk.UmsatzHabenGesamt, 2) != Math.Round(pkUmsatzHabenGesamtCheck, 2))) && !JahresReset)
                            {
                                // Same heading format as for ledger accounts, using the personal
                                // account's number and name.
                                nachrichten.AppendLine(Sprachtools.Translate("Fehlerhafte Differenzen im aktuellen Jahr {0} in Personenkonto: {1} {2}", FiBuParameter.GetFibuParameter(usr).DateBeginnJahr.ToShortDateString(), pk.KontoNr, pk.Bezeichnung));
                                nachrichten.AppendLine();
                                // Collects only the differing columns for this account's
                                // UpdateValues call.
                                ParameterArray parametersPK = new ParameterArray();
                                // The repeated !JahresReset keeps a current-year run, whose
                                // overall sums stay 0, from reporting or writing them.
                                if ((Math.Round(pk.UmsatzSollGesamt, 2) != Math.Round(pkUmsatzSollGesamtCheck, 2)) && !JahresReset)
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Gesamt Konto: {0}  Umsatz Soll Gesamt real: {1}", pk.UmsatzSollGesamt, pkUmsatzSollGesamtCheck));
                                    // Written unrounded, like every other corrected value.
                                    parametersPK.Add(new Parameter("fpUmsatzSollGesamt", pkUmsatzSollGesamtCheck));
                                }

                                if ((Math.Round(pk.UmsatzHabenGesamt, 2) != Math.Round(pkUmsatzHabenGesamtCheck, 2)) && !JahresReset)
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Gesamt Konto: {0}  Umsatz Haben Gesamt real: {1}", pk.UmsatzHabenGesamt, pkUmsatzHabenGesamtCheck));
                                    parametersPK.Add(new Parameter("fpUmsatzHabenGesamt", pkUmsatzHabenGesamtCheck));
                                }

                                // Example: stored UmsatzSollJahr 1200.00 and recomputed 1250.00
                                // add a message line and write 1250.00 to fpumsatzsolljahr.
                                if (Math.Round(pk.UmsatzSollJahr, 2) != Math.Round(pkUmsatzSollJahr, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Jahr Konto: {0}  Umsatz Soll Jahr real: {1}", pk.UmsatzSollJahr, pkUmsatzSollJahr));
                                    parametersPK.Add(new Parameter("fpumsatzsolljahr", pkUmsatzSollJahr));
                                }

                                if (Math.Round(pk.UmsatzHabenJahr, 2) != Math.Round(pkUmsatzHabenJahr, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Jahr Konto: {0}  Umsatz Haben Jahr real: {1}", pk.UmsatzHabenJahr, pkUmsatzHabenJahr));
                                    parametersPK.Add(new Parameter("fpumsatzhabenjahr", pkUmsatzHabenJahr));
                                }

                                if (Math.Round(pk.UmsatzSollAktPeriode, 2) != Math.Round(pkUmsatzSollAktPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll aktuelle Periode Konto: {0}  Umsatz Soll aktuelle Periode real: {1}", pk.UmsatzSollAktPeriode, pkUmsatzSollAktPeriode));
                                    parametersPK.Add(new Parameter("fpumsatzsollaktperiode", pkUmsatzSollAktPeriode));
                                }

                                if (Math.Round(pk.UmsatzHabenAktPeriode, 2) != Math.Round(pkUmsatzHabenAktPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben aktuelle Periode Konto: {0}  Umsatz Haben aktuelle Periode real: {1}", pk.UmsatzHabenAktPeriode, pkUmsatzHabenAktPeriode));
                                    parametersPK.Add(new Parameter("fpumsatzhabenaktperiode", pkUmsatzHabenAktPeriode));
                                }

                                if (Math.Round(pk.UmsatzSollVorPeriode, 2) != Math.Round(pkUmsatzSollVorPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Vorperiode Konto: {0}  Umsatz Soll Vorperiode real: {1}", pk.UmsatzSollVorPeriode, pkUmsatzSollVorPeriode));
                                    parametersPK.Add(new Parameter("fpumsatzsollvorperiode", pkUmsatzSollVorPeriode));
                                }

                                if (Math.Round(pk.UmsatzHabenVorPeriode, 2) != Math.Round(pkUmsatzHabenVorPeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Vorperiode Konto: {0}  Umsatz Haben Vorperiode real: {1}", pk.UmsatzHabenVorPeriode, pkUmsatzHabenVorPeriode));
                                    parametersPK.Add(new Parameter("fpumsatzhabenvorperiode", pkUmsatzHabenVorPeriode));
                                }

                                if (Math.Round(pk.UmsatzSollFolgePeriode, 2) != Math.Round(pkUmsatzSollFolgePeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Soll Folgeperiode Konto: {0}  Umsatz Soll Folgeperiode real: {1}", pk.UmsatzSollFolgePeriode, pkUmsatzSollFolgePeriode));
                                    parametersPK.Add(new Parameter("fpumsatzsollfolgeperiode", pkUmsatzSollFolgePeriode));
                                }

                                if (Math.Round(pk.UmsatzHabenFolgePeriode, 2) != Math.Round(pkUmsatzHabenFolgePeriode, 2))
                                {
                                    nachrichten.AppendLine(Sprachtools.Translate("Umsatz Haben Folgeperiode Konto: {0}  Umsatz Haben Folgeperiode real: {1}", pk.UmsatzHabenFolgePeriode, pkUmsatzHabenFolgePeriode));
                                    parametersPK.Add(new Parameter("fpumsatzhabenfolgeperiode", pkUmsatzHabenFolgePeriode));
                                }

                                // The same blank separator follows each account block as in the
                                // ledger step.
                                if (!string.IsNullOrEmpty(nachrichten.ToString()) && !string.IsNullOrEmpty(nachrichten.ToString()))
                                {
                                    nachrichten.AppendLine("");
                                }
                                // Die einzelnen Konten berichtigen
                                dbconn.UpdateValues("personenkonto", "PersonenKontoID =" + pk.ID.ToString(), parametersPK);
                            }
                        }
                        // The personal account corrections are committed as a second transaction,
                        // separate from the ledger accounts; a rollback here leaves the ledger
                        // corrections already committed.
                        dbconn.Commit_OBSOLETE();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back before reporting, then leaves without any closing message,
                        // even if nachrichten already holds ledger differences.
                        dbconn.Rollback_OBSOLETE();
                        VerweisManager.SendException(ex);
                        return;
                    }
                    finally
                    {
                        // Runs after the commit or the rollback in either case.
                        VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                    }
                }

                // Differences were found and written; the list is shown in a text window before
                // the completion message.
                if (!string.IsNullOrEmpty(nachrichten.ToString()))
                {
                    // Shown in a text window with a translated title, before the completion
                    // message.
                    VerweisManager.SendMessage(nachrichten.ToString(), Sprachtools.Translate("Fehlerhafte Konten"), null, null, null, MessageOutput.TextWindow);
                    VerweisManager.SendMessage(Sprachtools.Translate("Die Valdierung ist abgeschlossen. Die Konten sind aktualisiert."), null, null);
                    return;
                }
                else if (bChanged == true)
                {
                    // Reached when at least one step ran and nachrichten stayed empty. If both
                    // steps were declined, no message is shown at all.
                    VerweisManager.SendMessage(Sprachtools.Translate("Die Valdierung ist abgeschlossen. Es wurden keine fehlerhaften Differenzen gefunden."), null, null);
                    return;
                }
            }
            else
            {
                // Shown to users without full System_Admin access; the same text serves as title
                // and message.
                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Keine Rolle Admin für das Validieren der Sachkonten vorhanden!"), Sprachtools.Translate("Keine Rolle Admin für das Validieren der Sachkonten vorhanden!"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

        }

        /// <summary>
        /// Computes a ledger account's balance for the fiscal year JahrID from the posted bookings,
        /// credit side positive. Only the SKR given by FiBuParameter counts; Konto is treated as a
        /// ledger account even if it is a personal one, because the query joins sachkonto only.
        /// With no bookings the result is 0.
        /// </summary>
        public static decimal Saldenvortragausgeben(FiBuModul.Base.IKontoInterface Konto, int JahrID, FiBuParameter FiBuParameter)
        {

            // Values of the row being read; each is a SUM over its group.
            decimal fpUmsatzSoll = 0;
            decimal fpUmsatzHaben = 0;
            decimal erg = 0;
            // VortragSoll and VortragHaben collect the ordinary turnover, while fpVortrag holds
            // the carry-forward.
            decimal VortragSoll = 0;
            decimal VortragHaben = 0;
            decimal fpVortrag = 0;

            // Grouped by account, period and origin, so a year with bookings in twelve periods and
            // a single origin yields twelve rows for the loop to add up. Only periods of JahrID
            // count, and the fiscal year's type is not checked.
            string sql = "SELECT SUM(bv.fpUmsatzSoll) AS Soll,SUM(bv.fpUmsatzHaben) AS Haben, bu.eHerkunft\n"
                                + " FROM sachkonto sk\n"
                                + " LEFT JOIN buchungsvorgang bv ON sk.SachKontoID=bv.KontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID.ToString() + "\n"
                                + " LEFT JOIN buchung bu ON bv.BuchungID=bu.BuchungID\n"
                                + " LEFT JOIN buchungsperiode bp ON bp.PeriodeID=bu.PeriodeID\n"
                                + "LEFT JOIN geschaeftsjahr gj ON gj.JahrID = bp.JahrID\n"
                                + " WHERE sk.SachKontoID=" + Konto.ID.ToString() + "\n"
                                + " AND sk.SKRNummer=" + FiBuParameter.SKR.ID.ToString() + "\n"
                                + " AND bp.JahrID = " + JahrID.ToString() + "\n"
                                + " GROUP BY bv.Konto, bp.PeriodeID, bu.eHerkunft";
            // Runs on the current user's connection; FiBuParameter only supplies the SKR number.
            using (var Reader = User.Current.Datenbankverbindung.getResultReaderEx(sql))
            {
                while (Reader.Read())
                {
                    // The origin of each row decides which sum it goes into.
                    var herkunftVortrag = Reader.GetInt32("eHerkunft");
                    fpUmsatzSoll = Reader.GetDecimal("Soll");
                    fpUmsatzHaben = Reader.GetDecimal("Haben");
                    // eHerkunft 4 marks carry-forward bookings; they go into fpVortrag, all others
                    // into the ordinary turnover sums, so the two are never mixed.
                    if (herkunftVortrag != 4)
                    {
                        VortragSoll += fpUmsatzSoll;
                        VortragHaben += fpUmsatzHaben;
                    }
                    else
                    {
                        fpVortrag -= fpUmsatzSoll;
                        fpVortrag += fpUmsatzHaben;
                    }
                }
            }
            
            // Result is credit minus debit: carry-forward bookings (eHerkunft 4) net as Haben
            // minus Soll, plus the ordinary turnover Haben minus Soll. Example: carry-forward
            // Haben 500, ordinary Soll 300 and Haben 100 give 500 + (100 - 300) = 300. A positive
            // result therefore means a credit balance.
            erg = fpVortrag + (VortragHaben - VortragSoll);
            // Example: no carry-forward rows, with ordinary Soll 400 and Haben 0, give -400, a
            // debit balance.
            return erg;
        }

    }
}
