/*
 * Builds the depreciation schedule of one fixed asset, year by year and month by month, and turns
 * it into a list of AbschreibungsPeriode values. The constructor runs AfAListe_Neu once. That
 * method sorts the asset's write-up and write-down records per year and applies acquisition-cost
 * changes from GetÄnderungAHK. It computes a yearly planned amount per method, spreads it over
 * monthly entries with carried rounding remainders, and handles special depreciation through
 * KalkSonderAfA. A full disposal truncates the plan. Warnings collect in a static list shared by
 * all instances; the list is cleared at the start of every build and read through
 * GetNotifications.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using AnlagenBuchhaltung.AnlagenGüter;
using AnlagenBuchhaltung.AnlageTeile;
using AnlagenBuchhaltung.AbZuschreibungen;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;


namespace AnlagenBuchhaltung.Abschreibungsplan
{
    /// <summary>
    /// Holds the computed schedule of one asset. The result is fixed at construction; a changed
    /// asset needs a new instance to recompute the schedule.
    /// </summary>
    public class AbschreibungsplanListe
    {
        /// <summary>
        /// Static, so every instance writes into the same list; AfAListe_Neu clears it, so it only
        /// holds the messages of the most recent build on any instance.
        /// </summary>
        private static List<string> notifications = new List<string>();
        /// <summary>
        /// Output of the build: one period per month or one per year, depending on the PeriodenTyp
        /// passed to the constructor.
        /// </summary>
        private List<AbschreibungsPeriode> abschreibungsPerioden = new List<AbschreibungsPeriode>();

        private Anlagengut anlagengut;
        private PeriodenTyp periodenTyp; 
        private User user;

        /// <summary>
        /// One yearly entry per plan year, indexed by year minus start year; shortened to end at
        /// the disposal year when a full disposal is found.
        /// </summary>
        private AfAPlanEintragJ[] afaPlan;
        /// <summary>
        /// Twenty percent of the acquisition cost, the ceiling against which accumulated special
        /// depreciation is checked; set while building and reset by KalkSonderAfA.
        /// </summary>
        private decimal ahkSonder_AfA;
        /// <summary>
        /// Accumulated special depreciation of the plan, compared against ahkSonder_AfA for the
        /// warnings and for SonderAfAÜberschuss.
        /// </summary>
        private decimal sumSonder_AfA;
        /// <summary>
        /// End year and end month read by the per-month helper calculations to count the months
        /// left until the plan ends.
        /// </summary>
        private int EndeAbschrJahr;
        private int EndeAbschrMonat;

        #region AfAPlanEintrag
        /// <summary>
        /// Columns shared by yearly and monthly plan entries. Amounts are plain decimals; rounding
        /// happens in AfAListe_Neu, mostly to cents, while some yearly amounts go through AfARunden
        /// to whole units.
        /// </summary>
        private class AfAPlanEintrag
        {
            // Allgemeines       
            public int      Jahr;
            public int      Monate;
            public int      RND;
            public decimal  Abschreibung;
            public decimal  AHK;
            public decimal  AHKmehr;
            public decimal  AHKmind;
            public decimal  AuplanAbschr;
            public decimal  BWTeilabgang;
            public AbschreibungsMethode Methode = AbschreibungsMethode.linear;
            public decimal  Faktor;
            public bool     Degressiv = true;
            public decimal  Restbuchwert;
            public decimal  SonderAbschr;
            public decimal  Teilabgänge;
            public decimal  Teilwert;
            public decimal  Vollabgang;
            public decimal  Zugänge;
            public decimal  Zuschreibung;
        }

        /// <summary>
        /// Yearly entry; PEm has one slot per calendar month at index month minus one, and slots
        /// for months outside the plan in that year stay null.
        /// </summary>
        private class AfAPlanEintragJ : AfAPlanEintrag
        {
            // für W eintrag
            public AfAPlanEintragM[] PEm = new AfAPlanEintragM[12];
        }

        /// <summary>
        /// Monthly entry; Monat is the calendar month 1 to 12 matching its PEm slot.
        /// </summary>
        private class AfAPlanEintragM : AfAPlanEintrag
        {
            // für M Eintrag
            public int Monat = 1;
        }
        #endregion

        /// <summary>
        /// Stores the asset, the period type and the current user, then builds the whole schedule
        /// at once.
        /// </summary>
        public AbschreibungsplanListe(Anlagengut Anlagengut, PeriodenTyp PeriodenTyp)
        {
            // With zero useful life nothing is built: the fields keep their defaults,
            // AbschreibungsPerioden returns an empty array and the notifications of the last build
            // stay unchanged.
            if (Anlagengut.Nutzungsdauer == 0) return;

            user = User.Current;            
            anlagengut = Anlagengut;
            periodenTyp = PeriodenTyp;

            AfAListe_Neu(anlagengut, periodenTyp);

        }

        /// <summary>
        /// ToArray hands out a new array each call, so callers cannot add to or remove from the
        /// internal list.
        /// </summary>
        public AbschreibungsPeriode[] AbschreibungsPerioden
        {
            get
            {
                return this.abschreibungsPerioden.ToArray();
            }
        }

        /// <summary>
        /// Positive when the special depreciation used exceeds the twenty-percent ceiling, negative
        /// while headroom is left, zero when nothing has been computed.
        /// </summary>
        public decimal SonderAfAÜberschuss
        {
            get
            {
                return this.sumSonder_AfA - ahkSonder_AfA;
            }
        }

        /// <summary>
        /// Produces a user message about how much of the special-depreciation ceiling is used;
        /// empty when no ceiling was computed (ahkSonder_AfA is zero).
        /// </summary>
        public string SonderAfAFormatiert
        {
            get
            {
                string returnresult;
                if (ahkSonder_AfA != 0)
                {
                    // Share of the ceiling used, in percent with one decimal; for example a
                    // ceiling of 1000 and a sum of 750 gives 75.0, and the remainder is 250.00.
                    decimal percentage = Math.Round((sumSonder_AfA*100)/ahkSonder_AfA,1);
                    decimal restwert = Math.Round(ahkSonder_AfA - sumSonder_AfA, 2);
                    // Rounding can show 100% while a small amount is still free: a ceiling of 1000
                    // and a sum of 999.96 rounds to 100.0 with 0.04 left, so the display is forced
                    // down to 99.9.
                    if (percentage == 100 &&  restwert > 0) percentage = 99.9m;
                    // A negative remainder means the ceiling is exceeded; the overshoot is shown
                    // as a positive amount with the tenant's currency code, or its short name when
                    // the code is empty.
                    if (restwert < 0)
                        returnresult = Sprachtools.Translate("Der Anteil der Sonderabschreibung(en) überschreitet die\r\nzulässigen 20% der AHK um den Wert: {0:N2} {1}.", 
                            -restwert,
                            Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez);
                    else
                        returnresult = Sprachtools.Translate("Es wurden {0}% der möglichen Sonder-AfA genutzt,\r\nes stehen somit noch {1:N2} {2} zur Verfügung.", 
                            percentage,
                            restwert,
                            Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez);
                }
                else
                    returnresult = "";
                return returnresult;
            }
        }

        #region Abzuschreibungen

        /// <summary>
        /// Sorts the asset's records of one year, dated on or after the depreciation start, into
        /// three lists: unplanned and special write-downs together, sales and scrappings, and
        /// write-ups. Other kinds are ignored. The caller must pass empty lists.
        /// </summary>
        private void AbZuschreibungsListenProAbschreibungsjahr(IList Auso, IList vv, IList Zus, int Abschreibungsjahr)
        {
            foreach (AbZuschreibung azs in anlagengut.AbZuschreibungen)
            {
                DateTime zd = azs.dateAbZuschr.Datum;
                if (zd.Year == Abschreibungsjahr && azs.dateAbZuschr.Datum >= anlagengut.BeginnAbschreibung)
                {
                    if (azs.AbZuschrArt == AbZuschreibungsArt.Außerplanmäßig || azs.AbZuschrArt == AbZuschreibungsArt.Sonderabschreibung)
                    {
                        Auso.Add(azs);
                    }
                    else if (azs.AbZuschrArt == AbZuschreibungsArt.Zuschreibung)
                    {
                        Zus.Add(azs);
                    }
                    else if (azs.AbZuschrArt == AbZuschreibungsArt.Verschrottung || azs.AbZuschrArt == AbZuschreibungsArt.Verkauf)
                    {
                        vv.Add(azs);
                    }
                }
            }
        }

        /// <summary>
        /// Finer sorting used by AfAListe_Neu: unplanned and partial-value write-downs, special
        /// depreciation, write-ups, and sales or scrappings each go to their own list. Only records
        /// of the given year dated on or after the depreciation start are taken. Special
        /// depreciation is only kept up to SonderAfaEnde.
        /// </summary>
        private void AbZuschreibungsListenProAbschreibungsjahr(IList AU, IList SO, IList VV, IList Zus, int Abschreibungsjahr, int SonderAfaEnde)
        {
            foreach (AbZuschreibung azs in anlagengut.AbZuschreibungen)
            {
                DateTime zd = azs.dateAbZuschr.Datum;
                if (zd.Year == Abschreibungsjahr && azs.dateAbZuschr.Datum >= anlagengut.BeginnAbschreibung)
                {
                    if (azs.AbZuschrArt == AbZuschreibungsArt.Außerplanmäßig || azs.AbZuschrArt == AbZuschreibungsArt.Teilwert)
                    {
                        DateTime azszd = azs.dateAbZuschr.Datum;
                        // In a declining-balance year, unplanned and partial-value write-downs are
                        // moved to 31 December. This changes the date on the record object itself,
                        // so later code sees the moved date.
                        if (anlagengut.GetAbschreibungsMethode(Abschreibungsjahr) == AbschreibungsMethode.degressiv)
                        {
                            if (azszd.Month != 12 || azszd.Day != 31)
                                azs.dateAbZuschr = new ZephirDate(new DateTime(azszd.Year, 12, 31));

                        }
                        AU.Add(azs);
                    }
                    // This starts a separate if chain, so an unplanned or partial-value record
                    // added to AU above cannot also land in another list.
                    if (azs.AbZuschrArt == AbZuschreibungsArt.Sonderabschreibung)
                    {
                        zd = azs.dateAbZuschr.Datum;
                        if (zd.Year <= SonderAfaEnde)
                            SO.Add(azs);
                    }

                    else if (azs.AbZuschrArt == AbZuschreibungsArt.Zuschreibung)
                    {
                        Zus.Add(azs);
                    }

                    else if (azs.AbZuschrArt == AbZuschreibungsArt.Verschrottung || azs.AbZuschrArt == AbZuschreibungsArt.Verkauf)
                    {
                        VV.Add(azs);
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Computes the whole plan. The first loop runs over the years from start to end: it
        /// collects changes and records, sets up the monthly slots, computes the yearly planned
        /// amount, then walks the months to distribute it and apply extra write-downs. A full
        /// disposal stops it early. The second loop copies the entries into abschreibungsPerioden,
        /// either monthly or yearly.
        /// </summary>
        private void AfAListe_Neu(Anlagengut Anlagengut, PeriodenTyp PeriodenTyp)
        {
            Trace.WriteLine("AfAListe_Neu", "===>>");
            // Clears the static list shared by all instances; messages from earlier builds are
            // lost here.
            notifications.Clear();
            abschreibungsPerioden.Clear();

            // Resets Veränderungen on the asset before the year loop reads it again through
            // GetÄnderungAHK.
            anlagengut.Veränderungen = null;

            int planLength;
            int Abschreibungsjahr_start = Anlagengut.BeginnAbschreibung.Year;
            int Abschreibungsmonat_start = Anlagengut.BeginnAbschreibung.Month;

            int Abschreibungsjahr_ende = Anlagengut.EndeAbschreibung.Year;
            int Abschreibungsmonat_ende = Anlagengut.EndeAbschreibung.Month;
            
            // Special depreciation is only considered in a five-year window: the start year and
            // the four following years.
            int AbschreibungsjahrSA_ende = Abschreibungsjahr_start + 4;

            // Starting acquisition cost; after each year it is replaced by that year's AHK, so
            // cost changes carry into later years.
            decimal AnschKosten = Anlagengut.AnschaffungskostenBerechnen();

            decimal Summe;
            decimal RestkostenAbsch = 0; 
            decimal AbsachreibungRest = 0;
            decimal Absachreibung_m = 0;
            decimal RundungsRest = 0;
            decimal AnlageTeilJahrAHK = 0;
            decimal AfARest = 0;

            bool Jahresrest = true;

            decimal TWAT;
            decimal AusplA = 0;
            decimal TWAtJ;
            decimal TWAtM = 0;
            decimal SummeMonA = 0;

            bool erstesJahrNegativ = false;
            bool internalNotificationRestwertNeg = false;
            bool internalNotificationSARatenueberschritten = false;

            IList Liste_au = new ArrayList();
            IList Liste_vv = new ArrayList();
            IList Liste_aus = new ArrayList();
            IList Liste_zus= new ArrayList();

            AfAPlanEintragJ AfA_EW = null;
            AfAPlanEintragM AfA_Em = null;
            
            int Month_s,Month_e,Month;

            AbschreibungsMethode zwr  = Anlagengut.GetAbschreibungsMethode(Anlagengut.BeginnAbschreibung.Year);

            // For immediate write-off the end is pinned to December of the start year, so the
            // general branch below yields a one-year plan.
            if (zwr == AbschreibungsMethode.SofortabschreibungGWG)
            {
                Abschreibungsmonat_ende = 12;
                Abschreibungsjahr_ende = Abschreibungsjahr_start;
                Month = 13 - Abschreibungsmonat_start;
                planLength = 1;
            }
            // The pool method always spans five calendar years; Month counts the remaining months,
            // for example a start in April gives 9 + 48 = 57.
            if (zwr == AbschreibungsMethode.AbschreibungGWGseit2008)
            {
                Abschreibungsmonat_ende = 12;
                Abschreibungsjahr_ende = Abschreibungsjahr_start + 4;
                Month = 13 - Abschreibungsmonat_start + 48;
                planLength = 5;
            }
            else
            {
                // Remaining months of the plan, assuming it ends in the month before the start
                // month. Example: start April 2020 and end 2024 give (2024 − 2020) × 12 = 48,
                // which is 9 + 36 + 3 months. A January start counts the end year fully: 2020 to
                // 2024 gives 60.
                Month = Abschreibungsmonat_start == 1 ? (Abschreibungsjahr_ende - Abschreibungsjahr_start + 1) * 12 : (Abschreibungsjahr_ende - Abschreibungsjahr_start) * 12;
                planLength = Abschreibungsjahr_ende - Abschreibungsjahr_start + 1;
            }
            // One yearly entry per calendar year touched, counting start and end years.
            afaPlan = new AfAPlanEintragJ[planLength];

            // Reset here and only set again if a full disposal falls inside the plan.
            Anlagengut.Vollabgangwert = 0;

            DateTime dtAusplA = DateTime.MaxValue;
            AbZuschreibung AusplAzs = null;
            // Finds the earliest sale or scrapping; its date becomes dtAusplA and its record
            // AusplAzs. dtAusplA stays DateTime.MaxValue when there is none, so every later
            // "disposal year" test fails. Records without a date are skipped.
            foreach (AbZuschreibung azs in Anlagengut.AbZuschreibungen)
            {
                if (azs.dateAbZuschr != null)
                {
                    if (azs.AbZuschrArt == AbZuschreibungsArt.Verkauf || azs.AbZuschrArt == AbZuschreibungsArt.Verschrottung)
                    {
                        if (azs.dateAbZuschr < dtAusplA)
                        {
                            // The pool method allows no full disposal: the record is only reported
                            // and never becomes the disposal date.
                            if ( zwr == AbschreibungsMethode.AbschreibungGWGseit2008 )
                            {
                                notifications.Add(Sprachtools.Translate("Für Poolabschreibungen ist kein Vollabgang zulässig.", new object[] { }));
                            }
                            else
                            {
                                dtAusplA = azs.dateAbZuschr.Datum;
                                dtAusplA.AddDays((1 - dtAusplA.Day));
                                AusplAzs = azs;
                                AusplA = AusplAzs.AbZuschrBetrag;
                            }
                        }
                    }
                }
            }
            int h = 0;
            for (int z = Abschreibungsjahr_start; z <= Abschreibungsjahr_ende; z++)
            {
                Liste_au.Clear();
                Liste_vv.Clear();
                Liste_aus.Clear();
                Liste_zus.Clear();
                // By argument position Liste_vv receives the special depreciation (SO) and
                // Liste_aus the sales and scrappings (VV); the degressive branch below sums
                // Liste_vv as special depreciation.
                AbZuschreibungsListenProAbschreibungsjahr(Liste_au, Liste_vv, Liste_aus, Liste_zus, z, AbschreibungsjahrSA_ende);

                AfA_EW = new AfAPlanEintragJ();
                // The method is looked up per year, so a plan can change method between years.
                AfA_EW.Methode = Anlagengut.GetAbschreibungsMethode(z);

                // Factor per method: the declining rate is taken from the start year and used as
                // returned, while the straight-line rate of the year is divided by 100. The GWG
                // methods and no depreciation get fixed factors.
                if (AfA_EW.Methode == AbschreibungsMethode.degressiv)
                    AfA_EW.Faktor = Anlagengut.GetAfaSatz(Anlagengut.BeginnAbschreibung.Year); 
                else if (AfA_EW.Methode == AbschreibungsMethode.linear)
                    AfA_EW.Faktor = Anlagengut.GetAfaSatz(z)/100;
                else if (AfA_EW.Methode == AbschreibungsMethode.SofortabschreibungGWG)
                    AfA_EW.Faktor = 100;
                else if (AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008)
                    AfA_EW.Faktor = 20;
                else if (AfA_EW.Methode == AbschreibungsMethode.keineAbschreibung)
                    AfA_EW.Faktor = 1;

                AfA_EW.AHK = AnschKosten;
                AfA_EW.Jahr = z;

                // Phase 1: Ermittlung der Monatswerte für das Abschreibungsjahr

                // Anzahl der Monate pro Jahr 
                AfA_EW.Monate = z == Abschreibungsjahr_start ? 13 - Abschreibungsmonat_start : z == Abschreibungsjahr_ende ? Abschreibungsmonat_ende : 12;
                // RND is the number of months left at the start of this year. Subtracting this
                // year's months gives the next year's value, for example 57 then 48.
                AfA_EW.RND = Month;
                Month -= AfA_EW.Monate;

                // Änderung der AHK
                List<AnlageTeil> HatÄnderungAHK = GetÄnderungAHK(z);
                // Cost changes are applied only if no full disposal lies in an earlier year.
                // Additions and subsequent costs raise AHK, partial disposals, subsidies and cost
                // reductions lower it, and each is also summed into its own column. For the pool
                // method, changes after the first year only produce a warning.
                if (HatÄnderungAHK.Count > 0)
                {
                    foreach (AnlageTeil atl in HatÄnderungAHK)
                    {
                        if (dtAusplA.Year >= z)
                        {
                            if (AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008 && z > Abschreibungsjahr_start)
                            {
                                notifications.Add(Sprachtools.Translate("Für Poolabschreibungen sind Änderungen an den AHK nur im 1. Jahr zulässig.", new object[] { }));
                            }
                            else
                            {
                                AnlageTeilJahrAHK = atl.EffektiverPreis;
                                if (atl.AkVeränderung == AkVeränderung.Zugang)
                                {
                                    AfA_EW.AHK += AnlageTeilJahrAHK;
                                    AfA_EW.Zugänge += AnlageTeilJahrAHK;
                                }
                                if (atl.AkVeränderung == AkVeränderung.Teilabgang)
                                {
                                    AfA_EW.AHK -= AnlageTeilJahrAHK;
                                    AfA_EW.Teilabgänge += AnlageTeilJahrAHK;
                                }
                                if (atl.AkVeränderung == AkVeränderung.NachträglicheAk)
                                {
                                    AfA_EW.AHK += AnlageTeilJahrAHK;
                                    AfA_EW.AHKmehr += AnlageTeilJahrAHK;
                                }
                                else if (atl.AkVeränderung == AkVeränderung.Zuschuss || atl.AkVeränderung == AkVeränderung.AkMinderung)
                                {
                                    AfA_EW.AHK -= AnlageTeilJahrAHK;
                                    AfA_EW.AHKmind += AnlageTeilJahrAHK;
                                }
                                else if (atl.AkVeränderung == AkVeränderung.Teilabgang && AfA_EW.Methode == AbschreibungsMethode.SofortabschreibungGWG )
                                {
                                    if (dtAusplA.Month > atl.BeginnAbschreibung.Month)
                                    {
                                        AfA_EW.AHK -= AnlageTeilJahrAHK;
                                        AfA_EW.AHKmind += AnlageTeilJahrAHK;
                                    }
                                }
                            }
                        }
                    }
                }

                // Value limits for low-value assets are checked only in the first year, against
                // the AHK after this year's changes; the limit used depends on the start year.
                if (z == Abschreibungsjahr_start)
                {
                    //Sofortabschreibung nur bis max. € 410,00 (Neufassung EStG ab 01.01.1999)
                    if (AfA_EW.Methode == AbschreibungsMethode.SofortabschreibungGWG)
                    {
                        if (z < 2008 && AfA_EW.AHK > 410)
                        {
                            notifications.Add(Sprachtools.Translate("Die AHK überschreiten den Höchstwert von 410,00 {0}.", Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez));
                        }
                        else if (z < 2018 && AfA_EW.AHK > 150)
                        {
                            notifications.Add(Sprachtools.Translate("Die AHK überschreiten den Höchstwert von 150,00 {0}.", Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez));
                        }
                        else if (z >= 2018 && AfA_EW.AHK > 800)
                        {
                            notifications.Add(Sprachtools.Translate("Die AHK überschreiten den Höchstwert von 800,00 {0}.", Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez));
                        }
                    }
                    if (AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008)
                    {
                        if (AfA_EW.AHK <= 150)
                        {
                            notifications.Add(Sprachtools.Translate("Die AHK unterschreiten den Mindestwert von 150,01 {0}.", Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez));
                        }
                        else if (AfA_EW.AHK > 1000)
                        {
                            notifications.Add(Sprachtools.Translate("Die AHK überschreiten den Höchstwert von 1000,00 {0}.", Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez));
                        }
                    }
                }

                // Month range of the year: the end year of a multi-year plan runs from January to
                // its month count. Every other year, including a single-year plan, runs from the
                // start-complement to December; for example 9 months give 4 to 12.
                if (AfA_EW.Jahr == Abschreibungsjahr_ende && Abschreibungsjahr_start != Abschreibungsjahr_ende)
                {
                    Month_s = 1;
                    Month_e = AfA_EW.Monate;
                }
                else
                {
                    Month_s = 13 - AfA_EW.Monate;
                    Month_e = 12;
                }
                int nm_RND = 0;
                TWAtM = 0;
                // First pass over the months only creates the monthly entries and copies the
                // yearly values into them; amounts are filled in by the second pass below.
                for (int m = Month_s; m <= Month_e; m++)
                {
                    AfA_Em = new AfAPlanEintragM();
                    AfA_Em.Monat = m;
                    // Months left in this year counted from month m, for example 9 in April and 1
                    // in December of a full year.
                    AfA_Em.Monate = (z == Abschreibungsjahr_ende && z != Abschreibungsjahr_start) ? AfA_EW.Monate+1-m : 13 - m;
                    AfA_Em.Jahr = AfA_EW.Jahr;
                    // Monthly remaining life: the year's RND minus months already passed, for
                    // example 57 in April, 56 in May.
                    AfA_Em.RND = AfA_EW.RND - nm_RND;
                    AfA_Em.Methode = AfA_EW.Methode;
                    AfA_Em.AHK = AfA_EW.AHK;
                    AfA_Em.Faktor = AfA_EW.Faktor;

                    // All of the year's changes are booked in the first month of the year. Partial
                    // disposals and cost reductions count only if dated before the disposal date.
                    // A pool-method partial disposal only produces a warning, and partial
                    // disposals under immediate write-off are not counted here.
                    if (m == Month_s)
                    {
                        AfA_Em.Zugänge = AfA_EW.Zugänge + AfA_EW.AHKmehr;
                        if (HatÄnderungAHK.Count > 0)
                        {
                            AnlageTeilJahrAHK = 0;
                            decimal AHKRangeDown = 0;

                            foreach (AnlageTeil atl in HatÄnderungAHK)
                            {
                                if (atl.AkVeränderung == AkVeränderung.Teilabgang && atl.BeginnAbschreibung < dtAusplA)
                                {
                                    if ( AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008 )
                                    {
                                        notifications.Add(Sprachtools.Translate("Für Poolabschreibungen ist kein Teilabgang möglich.", new object[] { }));
                                    }
                                    else if (AfA_EW.Methode != AbschreibungsMethode.SofortabschreibungGWG )
                                    {
                                        AnlageTeilJahrAHK += atl.EffektiverPreis;
                                    }
                                }
                                if (atl.AkVeränderung == AkVeränderung.Zuschuss || atl.AkVeränderung == AkVeränderung.AkMinderung)
                                {
                                    if (atl.BeginnAbschreibung < dtAusplA)
                                    {
                                        AHKRangeDown = atl.EffektiverPreis;
                                        if (atl.AkVeränderung == AkVeränderung.Zuschuss || atl.AkVeränderung == AkVeränderung.AkMinderung)
                                        {
                                            AfA_Em.AHKmind += AHKRangeDown;
                                        }
                                    }
                                }
                            }
                            AfA_Em.Teilabgänge = AnlageTeilJahrAHK;
                            TWAtM += AnlageTeilJahrAHK;
                        }
                    }
                    AfA_EW.PEm[m - 1] = AfA_Em;
                    nm_RND++;
                }

                
                // Opening book value: AHK in the start year, otherwise the previous year's closing
                // value; for straight-line and declining methods this year's additions and cost
                // changes are then added.
                if (z == Abschreibungsjahr_start)
                {
                    AfA_EW.Restbuchwert = AfA_EW.AHK;
                }
                else
                {
                    AfA_EW.Restbuchwert = afaPlan[z - 1 - Abschreibungsjahr_start].Restbuchwert;
                }

                if(AfA_EW.Methode == AbschreibungsMethode.linear )
                    AfA_EW.Restbuchwert += AfA_EW.Zugänge + AfA_EW.AHKmehr - AfA_EW.Teilabgänge - AfA_EW.AHKmind;
                else if (AfA_EW.Methode == AbschreibungsMethode.degressiv)
                    AfA_EW.Restbuchwert += AfA_EW.Zugänge + AfA_EW.AHKmehr - AfA_EW.Teilabgänge - AfA_EW.AHKmind;

                // Write-ups of the year raise both the Zuschreibung column and the opening book
                // value before the planned amount is computed.
                if (Liste_zus.Count > 0)
                {
                    Summe = 0;
                    foreach (AbZuschreibung azs in Liste_zus)
                    {
                        if (azs.AbZuschrArt == AbZuschreibungsArt.Zuschreibung)
                        {
                            Summe += azs.AbZuschrBetrag;
                        }
                    }
                    AfA_EW.Zuschreibung += Summe;
                    AfA_EW.Restbuchwert += Summe;
                }
                

                // TWAT is the base for the planned amount; for every method handled here it equals
                // the opening book value.
                if (AfA_EW.Methode == AbschreibungsMethode.linear)
                    TWAT = AfA_EW.Restbuchwert;
                else if (AfA_EW.Methode == AbschreibungsMethode.degressiv)
                    TWAT = AfA_EW.Restbuchwert;
                else if (AfA_EW.Methode == AbschreibungsMethode.SofortabschreibungGWG
                    || AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008
                    || AfA_EW.Methode == AbschreibungsMethode.keineAbschreibung)
                    TWAT = AfA_EW.Restbuchwert;
                else
                    TWAT = AfA_EW.Restbuchwert - AfA_EW.AHKmind + AfA_EW.AHKmehr;

                RestkostenAbsch = 0;
                AbsachreibungRest = 0;
                AfARest = 0;
                Summe = 0;
                TWAtJ = 0;
                decimal TWAtJsd = 0;

                TWAtM = 0;
                decimal TWAtM_NutzDegr = 0;
               
                
                // Resets the running totals of this year before the method-specific planned amount
                // is computed.
                if (AfA_EW.Methode == AbschreibungsMethode.linear)
                {
                    // Straight-line yearly amount rounded up to whole units: book value 10000, 9
                    // months and 57 months left give 10000 × 9 / 57 = 1578.95, so 1579.
                    TWAtM = AfARunden((TWAT * AfA_EW.Monate / AfA_EW.RND));
                    AfA_EW.Abschreibung = TWAtM;
                }

                else if (AfA_EW.Methode == AbschreibungsMethode.SofortabschreibungGWG)
                {
                    TWAtM = TWAT;
                    AfA_EW.Abschreibung = TWAtM;
                }
                else if (AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008)
                {
                    // Pool amount: the book value is split evenly over the pool years left, for
                    // example 1000 in the first of five years gives 200, and in the second year
                    // 800 / 4 = 200.
                    TWAtM = AfARunden(TWAT / (Abschreibungsjahr_ende - z + 1));
                    AfA_EW.Abschreibung = TWAtM;
                }
                else if (AfA_EW.Methode == AbschreibungsMethode.degressiv)
                {
                    // Declining amount: book value times the factor, pro rata by months, rounded
                    // to cents. Special depreciation amounts of the year are summed into
                    // SonderAbschr here.
                    TWAtM_NutzDegr = Math.Round((TWAT * AfA_EW.Faktor * AfA_EW.Monate / 12), 2);
                    AfA_EW.Abschreibung = TWAtM_NutzDegr;
                    foreach (AbZuschreibung azs in Liste_vv)
                    {
                        AfA_EW.SonderAbschr += azs.AbZuschrBetrag;
                    }
                }
                // Second pass: distributes the yearly amount over the months. TWAT is carried from
                // month to month as the running book value, so each month starts from the previous
                // month's closing value.
                for (int m = Month_s; m <= Month_e; m++)
                {
                    AfA_Em = AfA_EW.PEm[m - 1];
                    // Any change in a month, or the first month after the special-depreciation
                    // window, forces the monthly rate to be recomputed from the current book
                    // value.
                    if (AfA_Em.Zugänge > 0 || AfA_Em.Teilabgänge > 0 || AfA_Em.AHKmind > 0 || z == AbschreibungsjahrSA_ende+1 && m == Month_s)
                        Jahresrest = true;

                    AfA_Em.Restbuchwert = TWAT;
                    // RestkostenAbsch holds partial disposals already booked this year, so later
                    // months show the reduced cost.
                    AfA_Em.AHK -= RestkostenAbsch;

                    if (m == Month_s)
                    {
                        AfA_Em.Zuschreibung = AfA_EW.Zuschreibung;
                        AfA_Em.AHKmind = AfA_EW.AHKmind;
                    }
                    else if (m == Month_e && AfA_EW.Methode == AbschreibungsMethode.degressiv)
                    {
                        AfA_Em.SonderAbschr = AfA_EW.SonderAbschr;
                    }

                    // Sums this month's unplanned or partial-value write-downs into AuplanAbschr.
                    // For the pool method, and for unplanned write-downs under the declining
                    // method, only warnings are added. In the start month of a declining year,
                    // partial-value write-downs dated in other months are also gathered so they
                    // can be spread over the year later.
                    if (Liste_au.Count > 0)
                    {
                        decimal TeilwertAbschrMonat=0;
                        Summe = 0;
                        foreach (AbZuschreibung azs in Liste_au)
                        {
                            DateTime zd = azs.dateAbZuschr.Datum;
                            if (zd.Month == m)
                            {
                                if (AfA_EW.Methode == AbschreibungsMethode.AbschreibungGWGseit2008)
                                {
                                    notifications.Add(Sprachtools.Translate("Für Poolabschreibungen ist keine AfaA möglich.", new object[] { }));
                                }
                                else if (AfA_EW.Methode == AbschreibungsMethode.degressiv && azs.AbZuschrArt == AbZuschreibungsArt.Außerplanmäßig)
                                {
                                    notifications.Add(Sprachtools.Translate("Für degressive Abschreibungen ist keine 'Außerplanmäßige Abschreibung' möglich,\r\nbitte wählen sie hierfür die Art 'Teilwertabschreibung'.", new object[] { }));
                                }
                                else
                                {
                                    Summe += azs.AbZuschrBetrag;
                                }
                            }
                            else if (AfA_EW.Methode == AbschreibungsMethode.degressiv && azs.AbZuschrArt == AbZuschreibungsArt.Teilwert && m == Abschreibungsmonat_start)
                            {
                                TeilwertAbschrMonat += azs.AbZuschrBetrag;
                            }
                        }
                        TWAtJ += Summe;
                        AfA_Em.AuplanAbschr = Summe;

                        TWAtJsd += TeilwertAbschrMonat;
                        AfA_Em.Teilwert = TeilwertAbschrMonat;
                    }

                    // In the month where one month of life is left the book value drops to the
                    // asset's residual value, and that difference becomes the month's amount.
                    if (AfA_Em.RND == 1) // letzter TWA
                    {
                        if (AfA_EW.Methode != AbschreibungsMethode.keineAbschreibung)
                        {
                            AfA_Em.Abschreibung = AfA_Em.Restbuchwert - Anlagengut.Restwert;
                            AfA_Em.Restbuchwert = Anlagengut.Restwert;
                        }
                    }

                    else
                    {
                        if (AfA_EW.Methode == AbschreibungsMethode.linear)
                        {
                            // A straight-line monthly rate is derived from the book value divided
                            // by the months left and rounded to cents. Later months add the
                            // accumulated rounding remainder, which is never reset, so the cents
                            // lost by rounding eventually surface in one month. Example: 1000 / 57
                            // = 17.5438 gives 17.54 with 0.0038 carried forward.
                            if (Jahresrest)
                            {
                                SummeMonA = (AfA_Em.Restbuchwert) / AfA_Em.RND;
                                Jahresrest = false;
                                Absachreibung_m = Math.Round(SummeMonA, 2);
                            }
                            else
                            {
                                Absachreibung_m = Math.Round(SummeMonA + RundungsRest, 2);
                            }

                            TWAtM -= Absachreibung_m;
                            AfA_Em.Abschreibung = Absachreibung_m;


                            AfA_Em.Restbuchwert -= Absachreibung_m;
                            AbsachreibungRest = SummeMonA - Absachreibung_m;
                            RundungsRest += AbsachreibungRest;

                            // An unplanned write-down is added to the month, and the rest of the
                            // year's straight-line amount is recomputed over the months left from
                            // the lowered book value.
                            if (AfA_Em.AuplanAbschr > 0)//5a ausserplanmäßig
                            {
                                AfA_Em.Abschreibung += AfA_Em.AuplanAbschr;
                                AfA_Em.Restbuchwert -= AfA_Em.AuplanAbschr;
                                if (AfA_Em.Monate > 1)
                                {
                                    TWAtM = AfARunden(AfA_Em.Restbuchwert * (AfA_Em.Monate - 1) / (AfA_Em.RND - 1));// Restbuchwert (AHK - Ausserplanm.Afa - hist. Afa)
                                }
                            }
                            if (AfA_Em.Teilwert > 0)
                            {
                                AfA_Em.Abschreibung += AfA_Em.Teilwert;
                                AfA_Em.Restbuchwert -= AfA_Em.Teilwert;
                                if (AfA_Em.Monate > 1)
                                {
                                    TWAtM = AfARunden(AfA_Em.Restbuchwert * (AfA_Em.Monate - 1) / (AfA_Em.RND - 1));// Restbuchwert (AHK - Ausserplanm.Afa - hist. Afa)
                                }
                            }
                        }
                        // The two GWG methods spread the yearly amount with a carried rounding
                        // remainder. The last month of the year takes whatever is left of TWAtM,
                        // so the months add up exactly to the yearly amount. Example: 200 over 9
                        // months gives 22.22 for most months, and December takes the rest.
                        if (AfA_Em.Methode == AbschreibungsMethode.SofortabschreibungGWG
                            || AfA_Em.Methode == AbschreibungsMethode.AbschreibungGWGseit2008 )
                        {

                            if (m == Month_e)
                            {
                                AfA_Em.Abschreibung = TWAtM;
                                AfA_Em.Restbuchwert -= TWAtM;
                            }
                            else
                            {


                                if (z == Abschreibungsjahr_start)
                                    SummeMonA = TWAtM / AfA_Em.Monate + AbsachreibungRest;
                                else
                                    SummeMonA = AfA_Em.Restbuchwert / AfA_Em.RND + AbsachreibungRest;
                            
                                Absachreibung_m = Math.Round(SummeMonA, 2);

                                TWAtM -= Absachreibung_m;
                                AfA_Em.Abschreibung = Absachreibung_m;
                                AfA_Em.Restbuchwert -= Absachreibung_m;
                                AbsachreibungRest = SummeMonA - Absachreibung_m;
                            }
                            SummeMonA = 0;
                        }
                        else if (AfA_EW.Methode == AbschreibungsMethode.degressiv)
                        {
                            // Declining monthly rate: the yearly amount is divided by the year's
                            // months plus the carried remainder. The flag is set again in the last
                            // month so the next year recomputes its rate.
                            if (Jahresrest)
                            {
                                SummeMonA = AfA_EW.Abschreibung / AfA_EW.Monate + AbsachreibungRest;

                                Jahresrest = false;
                                Absachreibung_m = Math.Round(SummeMonA, 2);

                            }
                            else
                            {
                                Absachreibung_m = Math.Round(SummeMonA + RundungsRest, 2);
                            }

                            TWAtM_NutzDegr -= Absachreibung_m;
                            AfA_Em.Abschreibung = Absachreibung_m;

                            AfA_Em.Restbuchwert -= Absachreibung_m;
                            AbsachreibungRest = SummeMonA - Absachreibung_m;
                            RundungsRest += AbsachreibungRest;

                            if (m == Month_e)
                                Jahresrest = true;

                            // Partial disposal under the declining method removes the same share
                            // of book value as of cost. Example: AHK 10000, disposal 2000, book
                            // value 6000 gives 1200. The yearly amount is then recomputed from the
                            // reduced value.
                            if (AfA_Em.Teilabgänge > 0)
                            {
                                RestkostenAbsch += AfA_Em.Teilabgänge;
                                AfA_Em.BWTeilabgang = Math.Round((AfA_Em.Teilabgänge / AfA_Em.AHK) * (AfA_Em.Restbuchwert + AbsachreibungRest),2);
                                Trace.WriteLine(AfA_Em.BWTeilabgang.ToString("N2"), "== TAeff == ");
                                if (AfA_Em.Monate > 1)
                                {
                                    AfA_EW.Abschreibung = Math.Round((AfA_Em.Restbuchwert + AbsachreibungRest - AfA_Em.BWTeilabgang) * AfA_EW.Faktor,2);
                                    TWAtM_NutzDegr = Math.Round((AfA_EW.Abschreibung * (AfA_Em.Monate - 1) / Month_e),2);
                                }
                                AfA_Em.Restbuchwert -= AfA_Em.BWTeilabgang;
                                AbsachreibungRest = 0;
                            }


                            // Special depreciation and spread partial-value write-downs are
                            // applied once, in the last month or in the disposal month. Years in
                            // which the full disposal happens are excluded.
                            if ((m == Month_e || (z == dtAusplA.Year && m == dtAusplA.Month)))
                            {
                                if (AfA_EW.SonderAbschr > 0 && AfA_EW.Jahr < dtAusplA.Year)
                                {
                                    decimal TWRestAbschr = 0; ;
                                    decimal TWA_Last = AfA_EW.SonderAbschr;
                                    // Each month but the last gets the rounded average, and the
                                    // last month takes what is left. For example 1000 over 12
                                    // months gives 83.33 eleven times and 83.37. Book values are
                                    // lowered by the running total. This inner loop leaves AfA_Em
                                    // pointing at the last month.
                                    Absachreibung_m = Math.Round(AfA_EW.SonderAbschr / AfA_EW.Monate, 2);

                                    for (int mc = Month_s; mc <= Month_e; mc++)
                                    {
                                        AfA_Em = AfA_EW.PEm[mc - 1];
                                        if (mc == Month_e)
                                        {
                                            Absachreibung_m = TWA_Last;
                                            TWRestAbschr = AfA_EW.SonderAbschr;
                                        }
                                        else
                                        {
                                            TWRestAbschr += Absachreibung_m;
                                            AfARest += Absachreibung_m;
                                        }

                                        AfA_Em.Abschreibung += Absachreibung_m;
                                        AfA_Em.Restbuchwert -= TWRestAbschr;
                                        TWA_Last -= Absachreibung_m;
                                    }

                                    // The ceiling is recomputed from the current AHK each time,
                                    // and only the first overshoot in a build produces a warning.
                                    ahkSonder_AfA = AfA_EW.AHK * new decimal(.2);
                                    sumSonder_AfA += AfA_EW.SonderAbschr;

                                    decimal u = sumSonder_AfA - ahkSonder_AfA;
                                    if (u > 0 && !internalNotificationSARatenueberschritten)
                                    {
                                        string s = Sprachtools.Translate("Der Anteil der Sonderabschreibung(en) für das Jahr {0} überscheitet die\r\nzulässigen {1}% der AHK um den Wert: {2:N2} {3}.", z, 20,u,
                                            Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez);
                                        notifications.Add(s);
                                        internalNotificationSARatenueberschritten = true;
                                    }
                                }
                                
                                // Partial-value write-downs collected in the start month are
                                // spread over the year in the same way as the special depreciation
                                // above.
                                if (TWAtJsd > 0 && AfA_EW.Jahr < dtAusplA.Year)
                                {
                                    AfA_EW.Teilwert = TWAtJsd;
                                    decimal TWRestAbschr = 0; ;
                                    decimal TWA_Last = AfA_EW.Teilwert;
                                    Absachreibung_m = Math.Round(AfA_EW.Teilwert / AfA_EW.Monate,2);

                                    for (int mc = Month_s; mc <= Month_e; mc++)
                                    {
                                        AfA_Em = AfA_EW.PEm[mc - 1];
                                        if (mc == Month_e)
                                        {
                                            Absachreibung_m = TWA_Last;
                                            TWRestAbschr = AfA_EW.Teilwert;
                                        }
                                        else
                                        {
                                            TWRestAbschr += Absachreibung_m;
                                            AfARest += Absachreibung_m;
                                        }

                                        AfA_Em.Abschreibung += Absachreibung_m;
                                        AfA_Em.Restbuchwert -= TWRestAbschr;
                                        TWA_Last -= Absachreibung_m;
                                    }
                                }

                            }
                        }
                    }
                    // AfARest sums the monthly amounts and becomes the yearly depreciation after
                    // the loop.
                    AfARest += AfA_Em.Abschreibung;
                    // In a disposal month before December the year's running total is rounded up
                    // to whole units, and the difference is added to this month and deducted from
                    // its book value.
                    if (dtAusplA.Year == z && dtAusplA.Month == m && m < Month_e)
                    {
                        AfARest = AfARunden(AfARest, ref AbsachreibungRest);
                        AfA_Em.Abschreibung += AbsachreibungRest;
                        AfA_Em.Restbuchwert -= AbsachreibungRest;
                    }

                    // The month's closing book value becomes the opening value of the next month
                    // and, after the loop, of the year.
                    TWAT = AfA_Em.Restbuchwert;

                    // Only the first negative monthly book value of a build is reported; this also
                    // suppresses the yearly negative warning below.
                    if (TWAT < 0 && !erstesJahrNegativ)
                    {
                        notifications.Add(Sprachtools.Translate("Der Restbuchwert für die Periode {0}/{1} ist negativ. Bitte erhöhen sie die AHK oder verringern sie die zusätzlichen Abschreibungen.", m.ToString("00"), z));
                        erstesJahrNegativ = true;
                    }

                    // Months after the disposal month are not computed, so their slots keep only
                    // the values from the first pass.
                    if (dtAusplA.Year == z && dtAusplA.Month == m)
                    {
                        break;
                    }
                }

                // Write-ups are netted out of the yearly depreciation amount.
                AfA_EW.Abschreibung = AfARest - AfA_EW.Zuschreibung;
                AfA_EW.AuplanAbschr = TWAtJ;
                AfA_EW.Teilwert = TWAtJsd;
                AfA_EW.Restbuchwert = TWAT;
                   
                afaPlan[z - Abschreibungsjahr_start] = AfA_EW;
                // The year's AHK including its changes becomes the base of the next year.
                AnschKosten = AfA_EW.AHK;

                // Straight-line plans rework special depreciation once the five-year window is
                // complete, changing entries already stored in afaPlan.
                if (AfA_EW.Methode == AbschreibungsMethode.linear && z == AbschreibungsjahrSA_ende)
                    KalkSonderAfA(z, Abschreibungsjahr_start, dtAusplA);

                // Disposal year: special depreciation is reworked if the window is still open. The
                // book value is written into the disposal record, which is saved only when its
                // amount changed. Book values are then set to zero and the plan is cut after this
                // year.
                if (dtAusplA.Year == z && AfA_EW.Methode != AbschreibungsMethode.keineAbschreibung)
                {
                    if (AfA_EW.Methode == AbschreibungsMethode.linear && z < AbschreibungsjahrSA_ende)
                    {
                        KalkSonderAfA(Abschreibungsjahr_start + 4, Abschreibungsjahr_start, dtAusplA);
                    }
                    
                    AusplAzs.AbZuschrBetrag = AfA_EW.Restbuchwert;
                    
                    if (AusplAzs.AbZuschrBetrag != AusplA)
                    {
                        AusplA = AfA_EW.Restbuchwert;
                        AusplAzs.Save();
                    }
                    // Immediate write-off books the remaining book value as depreciation in the
                    // disposal year.
                    if (AfA_EW.Methode == AbschreibungsMethode.SofortabschreibungGWG )
                    {
                        AfA_EW.Abschreibung += AfA_EW.Restbuchwert;
                        AfA_Em.Abschreibung += AfA_Em.Restbuchwert;
                        
                    }
                    AfA_EW.Restbuchwert = 0;
                    AfA_EW.Vollabgang = AfA_EW.Zugänge + AfA_EW.AHKmehr - AfA_EW.AHKmind - AfA_EW.AHK;

                    AfA_Em.Restbuchwert = 0;
                    AfA_Em.Vollabgang = AfA_Em.AHK;

                    Anlagengut.Vollabgangwert = AfA_Em.AHK;
                    Anlagengut.VollabgangDatum = (ZephirDate)dtAusplA;
                    // Keeps years up to the disposal year; when the plan already ends there no
                    // copy is needed.
                    int Size = z - Abschreibungsjahr_start + 1;
                    if (Size >= afaPlan.Length) 
                        break;
                    
                    AfAPlanEintragJ[] newArray = new AfAPlanEintragJ[Size];
                    Array.Copy(afaPlan, newArray, Size);
                    afaPlan = newArray;
                    break;
                }
                else if (Abschreibungsjahr_ende == z && Anlagengut.Restwert > 0 && dtAusplA.Year != z && AfA_EW.Methode != AbschreibungsMethode.keineAbschreibung)
                {
                    // If the closing value of the last year is below the residual value, it is
                    // raised to the residual value. The year and its last month give up the
                    // difference: book value 0.40 and residual value 1 lower the amount by 0.60.
                    AusplA = Anlagengut.Restwert - AfA_EW.Restbuchwert;
                    if (AusplA > 0)
                    {
                        AfA_EW.Restbuchwert = Anlagengut.Restwert;
                        AfA_EW.Abschreibung -= AusplA;

                        AfA_Em = AfA_EW.PEm[Abschreibungsmonat_ende - 1];
                        AfA_Em.Restbuchwert = AfA_EW.Restbuchwert;
                        AfA_Em.Abschreibung -= AusplA;
                    }
                }

                // Reported at most once per build and only if no monthly negative value was
                // reported first.
                if (AfA_EW.Restbuchwert < 0 && !erstesJahrNegativ && !internalNotificationRestwertNeg)
                {
                    notifications.Add(Sprachtools.Translate("Der Restbuchwert für das Jahr {0} ist negativ. Bitte erhöhen sie die AHK oder verringern sie die zusätzlichen Abschreibungen.", z));
                    internalNotificationRestwertNeg = true;
                }
                h++;
            }
            Summe = 0;
            // Copies the plan into AbschreibungsPeriode objects; a disposal ends the copying at
            // its month or year.
            for (int z = 0; z < afaPlan.Length; z++)
            {
                AfA_EW = afaPlan[z];
                if (AfA_EW == null)
                {
                    Debugger.Break();
                }

                // Monthly output uses the same month range rule as the year loop, so it reads only
                // the slots that were filled.
                if (PeriodenTyp == PeriodenTyp.Monatlich)
                {
                    if (AfA_EW.Jahr == Abschreibungsjahr_ende && Abschreibungsjahr_start != Abschreibungsjahr_ende)
                    {
                        Month_s = 1;
                        Month_e = AfA_EW.Monate;
                    }
                    else
                    {
                        Month_s = 13 - AfA_EW.Monate;
                        Month_e = 12;
                    }

                    for (int m = Month_s; m <= Month_e; m++)
                    {
                        AfAPlanEintragM am = AfA_EW.PEm[m-1];
                        AbschreibungsPeriode absPeri = new AbschreibungsPeriode();
                        absPeri.Jahr = am.Jahr;
                        absPeri.Monat = am.Monat;
                        absPeri.Methode = am.Methode;
                        // Monthly additions are net of cost reductions, and disposals combine the
                        // full and partial disposal values.
                        absPeri.Zugänge = am.Zugänge - am.AHKmind;
                        absPeri.Abgänge = am.Vollabgang + am.Teilabgänge;
                        absPeri.Zuschreibungen = am.Zuschreibung;
                        absPeri.Abschreibungsbetrag = (am.Abschreibung);
                        absPeri.Sonderabschreibungen = (am.SonderAbschr);
                        absPeri.AußerplanmäßgigeAbschreibungen = (am.AuplanAbschr);
                        absPeri.Anschaffungskosten = (am.AHK);
                        absPeri.Buchwert= (am.Restbuchwert);
                        // A negative monthly amount produces a warning naming that month and year.
                        if (absPeri.Abschreibungsbetrag < 0)
                        {
                            notifications.Add(Sprachtools.Translate("Der monatliche Abschreibungsbetrag für den Monat {1} und das Jahr {0} ist negativ. Bitte verwenden sie keine monatlichen Abschreibungen im  Jahr {0}.", absPeri.Jahr, absPeri.Monat));
                            internalNotificationRestwertNeg = true;
                        }

                        // Sales and scrappings show the full disposal value as a negative figure
                        // in their own column.
                        if (AusplAzs != null)
                        {
                            if (AusplAzs.AbZuschrArt == AbZuschreibungsArt.Verschrottung)
                            {
                                absPeri.Verschrottung = -am.Vollabgang;
                            }
                            else if (AusplAzs.AbZuschrArt == AbZuschreibungsArt.Verkauf)
                            {
                                absPeri.Verkauf = -am.Vollabgang;
                            }
                        }
                        abschreibungsPerioden.Add(absPeri);

                        // Setting z past the end also ends the outer loop, so no periods after the
                        // disposal month are produced.
                        if (dtAusplA.Year == am.Jahr && dtAusplA.Month == am.Monat)
                        {
                            z = afaPlan.Length;
                            break;
                        }
                    }
                }
                else
                {
                    AbschreibungsPeriode absPeri = new AbschreibungsPeriode();
                    absPeri.Jahr = AfA_EW.Jahr;

                    // Yearly periods are labelled December except the last plan year, which takes
                    // the end month.
                    absPeri.Monat = AfA_EW.Jahr == Abschreibungsjahr_ende ? Abschreibungsmonat_ende : 12;

                    absPeri.Methode = AfA_EW.Methode;
                    absPeri.Zugänge = AfA_EW.Zugänge + AfA_EW.AHKmehr - AfA_EW.AHKmind;
                    absPeri.Abgänge = AfA_EW.Teilabgänge;
                    absPeri.Zuschreibungen = AfA_EW.Zuschreibung;
                    absPeri.Abschreibungsbetrag = (AfA_EW.Abschreibung);
                    absPeri.Sonderabschreibungen = (AfA_EW.SonderAbschr);
                    absPeri.AußerplanmäßgigeAbschreibungen = (AfA_EW.AuplanAbschr);
                    absPeri.Anschaffungskosten = (AfA_EW.AHK);
 
                    absPeri.Buchwert = (AfA_EW.Restbuchwert);

                    abschreibungsPerioden.Add(absPeri);


                    // dtAusplA is only set together with AusplAzs, so AusplAzs holds a record
                    // here. The disposal year's period gets the disposal month, and the method
                    // returns because no later years exist.
                    if (dtAusplA.Year == AfA_EW.Jahr)
                    {
                        decimal a = AfA_EW.Zugänge + AfA_EW.AHKmehr - AfA_EW.AHKmind - AfA_EW.AHK;
                        if (AusplAzs.AbZuschrArt == AbZuschreibungsArt.Verschrottung)
                        {
                            absPeri.Verschrottung = a;
                        }
                        else if (AusplAzs.AbZuschrArt == AbZuschreibungsArt.Verkauf)
                        {
                            absPeri.Verkauf = a;
                        }
                        absPeri.Monat = dtAusplA.Month;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Estimates a monthly amount for a period after a cost change. The base is the previous
        /// December's book value, or the start-year acquisition cost. The list is scanned in order
        /// and the last matching period sets the base. Each method then has its own formula for
        /// start, end and middle years.
        /// </summary>
        private decimal AfANachAHKÄnderungMonatlichBerechnen(decimal Mehrung, decimal Minderung, AbschreibungsPeriode P)
        {
            decimal afaWert = 0;

            decimal AfALastYear = 0;

            AbschreibungsMethode AfAAbschreibungsMethode = anlagengut.GetAbschreibungsMethode(P.Jahr);
            foreach (AbschreibungsPeriode absPerieode in this.abschreibungsPerioden)
            {
                if (absPerieode.Jahr == P.Jahr - 1)
                {
                    if (P.Jahr > this.anlagengut.BeginnAbschreibung.Year && absPerieode.Monat == 12)
                    {
                        AfALastYear = absPerieode.Buchwert;
                        continue;
                    }
                }
                if (absPerieode.Jahr == this.anlagengut.BeginnAbschreibung.Year)
                {
                    AfALastYear = absPerieode.Anschaffungskosten;
                }
            }

            // Straight-line start year: cost plus increase minus decrease over the useful life in
            // years and 12, for example 12000 / 5 / 12 = 200 a month. End year: the remaining book
            // value above the residual value. Middle years divide by the months left to the end.
            if (AfAAbschreibungsMethode == AbschreibungsMethode.linear)
            {
                if (P.Jahr == anlagengut.BeginnAbschreibung.Year)
                {
                    afaWert = (P.Anschaffungskosten + Mehrung - Minderung) / anlagengut.Nutzungsdauer / 12;
                }
                else if (P.Jahr == anlagengut.EndeAbschreibung.Year)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else
                {
                    // Months left to the end: end year 2025 and end month 3 seen from 2023 give 2
                    // × 12 + 3 = 27.
                    afaWert = (AfALastYear + Mehrung - Minderung) / ((this.EndeAbschrJahr - P.Jahr) * 12 + this.EndeAbschrMonat);
                }
            }
            else if (AfAAbschreibungsMethode == AbschreibungsMethode.degressiv)
            {
                if (P.Jahr == anlagengut.EndeAbschreibung.Year)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else if (P.Jahr == anlagengut.BeginnAbschreibung.Year)
                {
                    // Declining first year: the base times the declining factor is divided by the
                    // months in the first year, for example 9 for an April start.
                    afaWert = (AfALastYear + Mehrung - Minderung) * anlagengut.AfaSatzFaktorDegressiv / (13 - anlagengut.BeginnAbschreibung.Month);
                }
                else
                {
                    afaWert = (AfALastYear + Mehrung - Minderung) * anlagengut.AfaSatzFaktorDegressiv / 12;
                }
            }
            else if (AfAAbschreibungsMethode == AbschreibungsMethode.SofortabschreibungGWG)
            {
                if (P.Jahr == anlagengut.BeginnAbschreibung.Year)
                {
                    afaWert = (P.Anschaffungskosten + Mehrung - Minderung) / anlagengut.NutzungsdauerMonate;
                }
                else if (P.Jahr == anlagengut.EndeAbschreibung.Year)
                {
                    afaWert = anlagengut.Buchwert;
                }
                else
                {
                    afaWert = (AfALastYear + Mehrung - Minderung - anlagengut.Restwert) / ((this.EndeAbschrJahr - P.Jahr) * 12 + this.EndeAbschrMonat);
                }
            }
            else if (AfAAbschreibungsMethode == AbschreibungsMethode.AbschreibungGWGseit2008)
            {
                if (P.Jahr == anlagengut.BeginnAbschreibung.Year)
                {
                    afaWert = (P.Anschaffungskosten + Mehrung - Minderung) / anlagengut.NutzungsdauerMonate;
                }
                else if (P.Jahr == anlagengut.EndeAbschreibung.Year)
                {
                    afaWert = anlagengut.Buchwert;
                }
                else
                {
                    afaWert = (AfALastYear + Mehrung - Minderung - anlagengut.Restwert) / ((this.EndeAbschrJahr - P.Jahr) * 12 + this.EndeAbschrMonat);
                }
            }

            return afaWert;
        }

        /// <summary>
        /// Rounds up to the next whole unit: 1578.95 becomes 1579, and negative values move towards
        /// zero, so −2.5 becomes −2.
        /// </summary>
        private decimal AfARunden(decimal AfAWert)
        {
            return Math.Ceiling(AfAWert);
        }
        /// <summary>
        /// Same rounding up; Rest receives the amount added, for example 1578.947 gives 1579 and
        /// Rest 0.053.
        /// </summary>
        private decimal AfARunden(decimal AfAWert, ref decimal Rest)
        {
            decimal AfALast = Math.Ceiling(AfAWert);
            Rest = AfALast - AfAWert;
            return AfALast;
        }

        /// <summary>
        /// Rounds down to a whole unit and returns the cut-off part in Rest: 12.75 gives 12 and
        /// Rest 0.75.
        /// </summary>
        private decimal BWRunden(decimal BWert, ref decimal Rest)
        {
            decimal AfALast = Math.Floor(BWert);
            Rest = BWert - AfALast;
            return AfALast;
        }

        /// <summary>
        /// Collects the asset's changes that take effect in the given year. Additions, subsidies
        /// and partial disposals dated before the asset's start year are pulled into the start
        /// year, so they are applied there.
        /// </summary>
        private List<AnlageTeil> GetÄnderungAHK(int Abschreibungsjahr)
        {
            List<AnlageTeil> Änderung = new List<AnlageTeil>();
            
            foreach (AnlageTeil atl in anlagengut.Veränderungen)
            {
                if (atl.BeginnAbschreibung.Year == Abschreibungsjahr)
                {
                    Änderung.Add( atl);
                }
                else if (atl.AkVeränderung == AkVeränderung.Zugang || atl.AkVeränderung == AkVeränderung.Zuschuss || atl.AkVeränderung == AkVeränderung.Teilabgang)
                {
                    // Only reached for changes from another year; older changes are taken only
                    // when the requested year is the asset's start year.
                    if (atl.BeginnAbschreibung.Year < Abschreibungsjahr)
                    {
                        if (anlagengut.BeginnAbschreibung.Year == Abschreibungsjahr)
                        {
                            Änderung.Add(atl);
                        }
                    }
                }
            }
            return Änderung;
        }

        #region NICHT linealMethodeNachDegressiv 

        /// <summary>
        /// Returns the year's cost increases at index 0 and decreases at index 1, using
        /// EffektiverPreis.
        /// </summary>
        private decimal[] jährlicheAHKÄnderungen(int AbschrJahr)
        {
            decimal reihe0 = 0, reihe1 = 0;
            foreach (AnlageTeil atl in anlagengut.Veränderungen)
            {
                // In the start year, changes from the start month onwards count by kind. Additions
                // dated earlier, in a previous year or before the start month, count as increases.
                // In later years only changes dated in that year count.
                if (AbschrJahr == anlagengut.BeginnAbschreibung.Year)
                {
                    if (atl.BeginnAbschreibung.Year == anlagengut.BeginnAbschreibung.Year)
                    {
                        if (atl.BeginnAbschreibung.Month >= anlagengut.BeginnAbschreibung.Month)
                        {
                            if (atl.AkVeränderung == AkVeränderung.Zugang || atl.AkVeränderung == AkVeränderung.NachträglicheAk)
                            {
                                reihe0 += atl.EffektiverPreis;
                            }
                            else if (atl.AkVeränderung == AkVeränderung.AkMinderung || atl.AkVeränderung == AkVeränderung.Zuschuss)
                            {
                                reihe1 += atl.EffektiverPreis;
                            }
                            continue;
                        }
                    }

                    if (atl.AkVeränderung == AkVeränderung.Zugang)
                    {
                        if (atl.BeginnAbschreibung.Year < anlagengut.BeginnAbschreibung.Year)
                        {
                            reihe0 += atl.EffektiverPreis;
                        }
                        else if (atl.BeginnAbschreibung.Year == anlagengut.BeginnAbschreibung.Year)
                        {
                            if (atl.BeginnAbschreibung.Month < anlagengut.BeginnAbschreibung.Month)
                            {
                                reihe0 += atl.EffektiverPreis;
                            }
                        }
                    }
                }
                else if (AbschrJahr > anlagengut.BeginnAbschreibung.Year)
                {
                    if (AbschrJahr == atl.BeginnAbschreibung.Year)
                    {
                        if (atl.AkVeränderung == AkVeränderung.Zugang || atl.AkVeränderung == AkVeränderung.NachträglicheAk)
                        {
                            reihe0 += atl.EffektiverPreis;
                        }
                        else if (atl.AkVeränderung == AkVeränderung.AkMinderung || atl.AkVeränderung == AkVeränderung.Zuschuss)
                        {
                            reihe1 += atl.EffektiverPreis;
                        }
                    }
                }
            }
            return new decimal[] { reihe0, reihe1 };
        }

        /// <summary>
        /// Start-year variant that prices each change as purchase price plus incidental costs minus
        /// discount instead of EffektiverPreis; the same month and year rules decide which changes
        /// count.
        /// </summary>
        [Obsolete]
        private decimal[] jährlicheAHKÄnderungenImAnschJahr()
        {
            decimal reihe0 = 0, reihe1 = 0;
            foreach (AnlageTeil atl in anlagengut.Veränderungen)
            {
                if (atl.BeginnAbschreibung.Year == anlagengut.BeginnAbschreibung.Year)
                {
                    if (atl.BeginnAbschreibung.Month >= anlagengut.BeginnAbschreibung.Month)
                    {
                        if (atl.AkVeränderung == AkVeränderung.Zugang || atl.AkVeränderung == AkVeränderung.NachträglicheAk)
                        {
                            reihe0 += atl.Einkaufspreis + atl.Anschaffungsnebenkosten - atl.Preisnachlass;
                        }
                        else if (atl.AkVeränderung == AkVeränderung.AkMinderung || atl.AkVeränderung == AkVeränderung.Zuschuss)
                        {
                            reihe1 += atl.Einkaufspreis + atl.Anschaffungsnebenkosten - atl.Preisnachlass;
                        }
                        continue;
                    }
                }
                if (atl.BeginnAbschreibung.Year == anlagengut.BeginnAbschreibung.Year)
                {
                    if (atl.BeginnAbschreibung.Month < anlagengut.BeginnAbschreibung.Month)
                    {
                        if (atl.AkVeränderung == AkVeränderung.Zugang)
                        {
                            reihe0 += atl.Einkaufspreis + atl.Anschaffungsnebenkosten - atl.Preisnachlass;
                            continue;
                        }
                    }
                }
                if (atl.BeginnAbschreibung.Year < anlagengut.BeginnAbschreibung.Year)
                {
                    if (atl.AkVeränderung == AkVeränderung.Zugang)
                        reihe0 += atl.Einkaufspreis + atl.Anschaffungsnebenkosten - atl.Preisnachlass;
                }
            }
            return new decimal[] { reihe0, reihe1 };
        }
        #endregion

        /// <summary>
        /// Reapplies special depreciation to the stored yearly and monthly entries for the
        /// five-year window. It runs only when YR is the last window year or the disposal year, and
        /// never past the window. The twenty-percent ceiling is recomputed from scratch.
        /// </summary>
        private void KalkSonderAfA(int YR, int BY, DateTime DateVollabgang)
        {
            AfAPlanEintragJ AfA_EW = null;
            AfAPlanEintragM AfA_Em = null;
            // Past the window nothing is done; inside it only the last window year or the disposal
            // year triggers the rework.
            if (YR > BY + 4)
                return;
            if (YR != BY + 4 && YR != DateVollabgang.Year)
                return;
            int Month_s = 1;
            int Month_e = 12;

            decimal SonderVorjahre = 0;
            decimal TWRestAbschr = 0;
            decimal Summe = 0;
            decimal Rest = 0;
            bool internalNotificationRestwertNeg = false;
            bool internalNotificationSARatenueberschritten = false;
            
            // Both totals are reset, so after this call SonderAfAÜberschuss and
            // SonderAfAFormatiert reflect only this recomputation.
            this.ahkSonder_AfA = 0;
            this.sumSonder_AfA = 0;
            // Walks the five window years by offset z from the start year; afaPlan[z] is the
            // matching yearly entry and the loop stops after the disposal year.
            for (int z = 0; z < 5; z++)
            {
                if (BY + z > DateVollabgang.Year)
                    break;
                TWRestAbschr = 0;
                // Special depreciation is summed only for years before the disposal year. Summe is
                // cumulative, so later years still lower their book value by earlier amounts.
                if (BY + z < DateVollabgang.Year)
                {
                    foreach (AbZuschreibung azs in anlagengut.AbZuschreibungen)
                    {
                        DateTime zd = azs.dateAbZuschr.Datum;
                        if (zd.Year == (BY + z) && azs.AbZuschrArt == AbZuschreibungsArt.Sonderabschreibung)
                        {
                            TWRestAbschr += azs.AbZuschrBetrag;
                        }
                    }
                    Summe += TWRestAbschr;
                }
                // The yearly entry receives this year's special amount as depreciation, and its
                // book value drops by the cumulative sum of all window years so far.
                if (Summe > 0)
                {
                    AfA_EW = afaPlan[z];
                    AfA_EW.SonderAbschr = TWRestAbschr;
                    AfA_EW.Abschreibung += TWRestAbschr;
                    AfA_EW.Restbuchwert -= Summe;

                    decimal SonderAuflö = 0;
                    decimal SonderAufla_W = 0;
                    decimal SonderKumuliert = 0;

                    // Monthly share of this year's special amount. The months are rounded to cents
                    // with a carried remainder, and null slots for months outside the plan are
                    // skipped.
                    decimal twat = AfA_EW.SonderAbschr / AfA_EW.Monate;
                    decimal twatForM = 0;
                    for (int m = Month_s; m <= Month_e; m++)
                    {
                        AfA_Em = AfA_EW.PEm[m - 1];
                        if (AfA_Em != null)
                        {
                            if (m == Month_e)
                                AfA_Em.SonderAbschr = TWRestAbschr;

                            if (m == Month_s)
                            {
                                SonderAuflö = twat + SonderAufla_W;
                                twatForM = Math.Round(SonderAuflö, 2);
                            }
                            else
                            {
                                twatForM = Math.Round(SonderAuflö + Rest, 2);
                            }

                            SonderAufla_W = SonderAuflö - twatForM;
                            Rest += SonderAufla_W;
                            SonderKumuliert += twatForM;
                            
                            AfA_Em.Abschreibung += twatForM;
                            // Each month's book value is lowered by this year's running special
                            // amount plus the totals of earlier years.
                            AfA_Em.Restbuchwert -= SonderKumuliert + SonderVorjahre;
                            
                            // Book values are not allowed to fall below the residual value. The
                            // excess is taken back from the month's amount and a flag is set that
                            // rebuilds the yearly totals below.
                            if (AfA_Em.Restbuchwert < anlagengut.Restwert)
                            {
                                AfA_Em.Abschreibung += (AfA_Em.Restbuchwert - anlagengut.Restwert);
                                AfA_Em.Restbuchwert = anlagengut.Restwert;
                                internalNotificationRestwertNeg = true;
                            }
                            // A negative monthly amount is replaced by a tiny positive value.
                            if (AfA_Em.Abschreibung < 0)
                            {
                                AfA_Em.Abschreibung = 0.0000001m;
                            }
                        }
                    }

                    SonderVorjahre += AfA_EW.SonderAbschr;
                    // Ceiling and running sum are updated per year, and only the first overshoot
                    // produces a warning.
                    this.ahkSonder_AfA = AfA_EW.AHK * 0.2m;

                    this.sumSonder_AfA += AfA_EW.SonderAbschr;
                    if (sumSonder_AfA > ahkSonder_AfA && !internalNotificationSARatenueberschritten)
                    {
                        string s = Sprachtools.Translate("Der Anteil der Sonderabschreibung(en) für das Jahr {0} überscheitet die\r\nzulässigen {1}% der AHK um den Wert: {2:N2} {3}.", BY + z, 20,
                            ahkSonder_AfA - sumSonder_AfA,
                            Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez);
                        notifications.Add(s);
                        internalNotificationSARatenueberschritten = true;
                    }
                    
                }
                // Once a month was clamped, the flag stays set, so this year and each later one in
                // the loop get the residual value as book value and the sum of their monthly
                // amounts as yearly depreciation.
                if (internalNotificationRestwertNeg)
                {
                    AfA_EW.Restbuchwert = anlagengut.Restwert;
                    AfA_EW.Abschreibung = 0;
                    for (int m = Month_s; m <= Month_e; m++)
                    {
                        AfA_Em = AfA_EW.PEm[m - 1];
                        if (AfA_Em != null)
                        {
                            AfA_EW.Abschreibung += AfA_Em.Abschreibung;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the special depreciation records of the window years before YR. For example, start
        /// 2020 and YR 2022 add 2020 and 2021. The result is zero past the window or in the start
        /// year.
        /// </summary>
        private decimal KalkSumSonderAfAVJ(int YR, int BY)
        {
            decimal SummeSonderAfAVorj = 0;
            if (YR <= BY + 4)
            {
                for (int z = 0; z < 5; z++)
                {
                    if (YR == BY + z)
                        break;
                    foreach (AbZuschreibung azs in anlagengut.AbZuschreibungen)
                    {
                        DateTime zd = azs.dateAbZuschr.Datum;
                        if (zd.Year == (BY + z) && azs.AbZuschrArt == AbZuschreibungsArt.Sonderabschreibung)
                        {
                            SummeSonderAfAVorj += azs.AbZuschrBetrag;
                        }
                    }
                }
            }
            return SummeSonderAfAVorj;
        }

        #region NormalAfAMonatlichBerechnen

        /// <summary>
        /// Estimates a regular monthly amount for one month, based on the method and on whether a
        /// switch from declining to straight-line is set. The final plan month always takes the
        /// book value above the residual value.
        /// </summary>
        private decimal NormalAfAMonatlichBerechnen(int AbschrJahr, int AbschrMonat)
        {
            decimal afaWert = 0;
            AbschreibungsMethode AfAAbschreibungsMethode = anlagengut.GetAbschreibungsMethode(AbschrJahr);
            // After a switch from declining to straight-line, the book value before the switch
            // year is spread over the months of life left.
            if (AbschrJahr >= anlagengut.WechseljahrDegNachLin && anlagengut.WechseljahrDegNachLin != 0)
            {
                decimal vorjahresWert = 0;
                foreach (AbschreibungsPeriode absPerieode in this.abschreibungsPerioden)
                {
                    if (absPerieode.GleichVorjahrDez(anlagengut.WechseljahrDegNachLin))
                    {
                        if (AbschrJahr > anlagengut.BeginnAbschreibung.Year)
                        {
                            vorjahresWert = absPerieode.Buchwert;
                            break;
                        }
                    }
                }
                // Months used before the switch year: a start in April 2020 and a switch in 2023
                // give 36 − 3 = 33, so 60 months of life leave 27.
                int VorjahrMonate = (anlagengut.WechseljahrDegNachLin - anlagengut.BeginnAbschreibung.Year)*12 - (anlagengut.BeginnAbschreibung.Month - 1);
                int Nutzungsdauer_verbleibend = anlagengut.NutzungsdauerMonate - VorjahrMonate;
                if (AbschrJahr == this.EndeAbschrJahr && AbschrMonat == this.EndeAbschrMonat)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else
                {
                    afaWert = vorjahresWert / Nutzungsdauer_verbleibend;
                }
            }

            else if (AfAAbschreibungsMethode == AbschreibungsMethode.linear && anlagengut.WechseljahrDegNachLin == 0)
            {
                if (AbschrJahr == this.EndeAbschrJahr && AbschrMonat == this.EndeAbschrMonat)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else
                {
                    afaWert = anlagengut.AnschaffungskostenBerechnen() / anlagengut.Nutzungsdauer / 12;
                }
            }
            else if (AfAAbschreibungsMethode == AbschreibungsMethode.degressiv)
            {
                if (AbschrJahr == this.EndeAbschrJahr && AbschrMonat == this.EndeAbschrMonat)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else if (AbschrJahr == anlagengut.BeginnAbschreibung.Year)
                {
                    // Declining first year: acquisition cost times the declining factor divided by
                    // the months of the first year. Later years use the previous December's book
                    // value divided by 12.
                    afaWert = anlagengut.AnschaffungskostenBerechnen() * anlagengut.AfaSatzFaktorDegressiv / (13 - anlagengut.BeginnAbschreibung.Month);
                }
                else
                {
                    decimal vorjahresWert = 0;
                    foreach (AbschreibungsPeriode absPerieode in this.abschreibungsPerioden)
                    {
                        if (absPerieode.GleichVorjahrDez(AbschrJahr))
                        {
                            vorjahresWert = absPerieode.Buchwert;
                            break;
                        }
                    }
                    afaWert = vorjahresWert * anlagengut.AfaSatzFaktorDegressiv / 12;
                }
            }
            else if (AfAAbschreibungsMethode == AbschreibungsMethode.SofortabschreibungGWG && anlagengut.WechseljahrDegNachLin == 0)
            {
                if (AbschrJahr == this.EndeAbschrJahr && AbschrMonat == this.EndeAbschrMonat)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else
                {
                    // Immediate write-off spreads cost plus additional costs over 12 months, and
                    // the pool method spreads cost over the useful life in months.
                    afaWert = (anlagengut.AnschaffungskostenBerechnen() + anlagengut.ZusatzkostenBerechnen()) / 12;
                }

            }
            else if (AfAAbschreibungsMethode == AbschreibungsMethode.AbschreibungGWGseit2008 && anlagengut.WechseljahrDegNachLin == 0)
            {
                if (AbschrJahr == this.EndeAbschrJahr && AbschrMonat == this.EndeAbschrMonat)
                {
                    afaWert = anlagengut.Buchwert - anlagengut.Restwert;
                }
                else
                {
                    afaWert = anlagengut.AnschaffungskostenBerechnen() / anlagengut.NutzungsdauerMonate;
                }

            }
            
            return afaWert;
        }
        #endregion

        /// <summary>
        /// Returns the shared static list itself, not a copy, holding the messages of the latest
        /// build on any instance.
        /// </summary>
        public static List<string> GetNotifications()
        {
            return AbschreibungsplanListe.notifications;
        }
    }
}
