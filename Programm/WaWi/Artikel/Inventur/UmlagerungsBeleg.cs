/*
 * Collects transfer bookings into one document and groups them into display positions. The
 * constructor takes source and target location, area and place and the outgoing date from the
 * first booking, then adds that booking. AddArtikelBuchung appends further bookings and keeps the
 * running total of their quantities. ErmittleArtikelpositionen must be called after all bookings
 * are added and after aufzählart is set. It rebuilds Artikelpositionen, merging bookings into
 * UmlagerungsListeTag entries by storage variant, batch or drawing number, depending on the
 * counting mode and on how the variant manages those numbers.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Artikel.Inventur
{
    /// <summary>
    /// Beinhaltet alle zeitgleichen und im Lager vorhandenen Buchungen 
    /// für einen UmlagerungsListTag.
    /// </summary>
    public class UmlagerungsBeleg
    {
        #region "Grundattribute"
        /// <summary>
        /// Taken from the user passed to the constructor; the user is also handed to the
        /// number-management lookups in ErmittleArtikelpositionen.
        /// </summary>
        private User user;
        private DbConnection dbConn;
        #endregion

        #region "Attribute"

        /// <summary>
        /// Bookings in the order added; ErmittleArtikelpositionen walks them in that order, so the
        /// first booking of a group creates its tag.
        /// </summary>
        private List<InventurLagerbuchung> artikelbuchungen = new List<InventurLagerbuchung>();
        /// <summary>
        /// Rebuilt by each ErmittleArtikelpositionen call and empty until the first call.
        /// </summary>
        private List<UmlagerungsListeTag> artikelpositionen = new List<UmlagerungsListeTag>();
        public DateTime Ausgangsdatum;
        /// <summary>
        /// Chooses the grouping rule of ErmittleArtikelpositionen; the constructor does not set it.
        /// </summary>
        public AufzählungsArt aufzählart;
        /// <summary>
        /// Running sum, kept only by AddArtikelBuchung.
        /// </summary>
        decimal umlagerungsmenge;
        public int BelegID;
        public int AusgangslagerID;
        public int AusgangslagerbereichID;
        public int AusgangslagerplatzID;
        public int ZiellagerbereichID;
        public int ZiellagerID;
        public int ZiellagerplatzID;

        #endregion

        #region "Konstruktoren"
        /// <summary>
        /// Source and target IDs and the date come from this first booking only; bookings added
        /// later neither change them nor are compared against them.
        /// </summary>
        public UmlagerungsBeleg(User User, InventurLagerbuchung Il)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            AusgangslagerID = Il.AusgangsLagerOrtID;
            AusgangslagerbereichID = Il.AusgangsLOBereichID;
            AusgangslagerplatzID = Il.AusgangsLOPlatzID;
            ZiellagerID = Il.ZielLagerOrtID;
            ZiellagerbereichID = Il.ZielLOBereichID;
            ZiellagerplatzID = Il.ZielLOPlatzID;
            Ausgangsdatum = Il.DateAusgang;
            AddArtikelBuchung(Il);
        }
        #endregion

        #region "Eigenschaften"

        /// <summary>
        /// Artikelliste, die den UmlagerungsListTag betreffen.
        /// </summary>
        public List<InventurLagerbuchung> Artikel
        {
            // Returns the list itself; bookings added through it directly are not counted in
            // Umlagerungsmenge.
            get { return artikelbuchungen; }
        }

        public List<UmlagerungsListeTag> Artikelpositionen
        {
            get { return artikelpositionen; }
        }

        /// <summary>
        /// Die effektive Umlagerungsmenge, die sich aus der Addition 
        /// der einzelnen InventurLagerbuchung-Mengen ergibt
        /// </summary>
        public decimal Umlagerungsmenge
        {
            get { return umlagerungsmenge; }
        }

        #endregion

        #region "Funktionen"

        /// <summary>
        /// Does not check that the booking matches this document's source and target; a negative
        /// quantity lowers the total. Example: 4 and then 6 give 10.
        /// </summary>
        public void AddArtikelBuchung(InventurLagerbuchung Il)
        {
            artikelbuchungen.Add(Il);
            umlagerungsmenge += Il.Umlagerungsmenge;
        }

        public void ErmittleArtikelpositionen()
        {

            // Clearing first lets the method run again without duplicating positions.
            artikelpositionen.Clear();

            foreach (InventurLagerbuchung ivlb in artikelbuchungen)
            {
                switch (aufzählart)
                {
                    case AufzählungsArt.Keine:
                        bool eyelinor = false;
                        // Every existing tag that matches receives the booking, because the loop
                        // does not stop at the first match; a new tag is opened only when none
                        // matched.
                        foreach (UmlagerungsListeTag ult in artikelpositionen)
                        {
                            if (ult.SelbeLagerVariante(ivlb))
                            {
                                ult.AddIvLb(ivlb);
                                eyelinor = true;
                            }
                        }
                        if (!eyelinor)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        break;
                    // Same merge rule as above, keyed by SelbeCharge instead of the storage
                    // variant.
                    case AufzählungsArt.Chargen:
                        bool falagan = false;
                        foreach (UmlagerungsListeTag ult in artikelpositionen)
                        {
                            if (ult.SelbeCharge(ivlb))
                            {
                                ult.AddIvLb(ivlb);
                                falagan = true;
                            }
                        }
                        if (!falagan)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        break;
                    // Same merge rule, keyed by SelbeZeichnung.
                    case AufzählungsArt.Zeichnung:
                        bool heruintur = false;
                        foreach (UmlagerungsListeTag ult in artikelpositionen)
                        {
                            if (ult.SelbeZeichnung(ivlb))
                            {
                                ult.AddIvLb(ivlb);
                                heruintur = true;
                            }
                        }
                        if (!heruintur)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        break;
                    case AufzählungsArt.Serien:
                        // Variants whose serial numbers are managed LagerPlusVerkauf get one tag
                        // per booking; the others are merged by storage variant as in Keine.
                        if (InventurVariante.SerienNrVerw(user, ivlb.VariantenID) == SerienNrVerw.LagerPlusVerkauf)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        else
                        {
                            bool sajana = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeLagerVariante(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    sajana = true;
                                }
                            }
                            if (!sajana)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        break;
                    case AufzählungsArt.SerieCharge:
                        // Serial-managed variants get one tag per booking; the others are merged
                        // by batch as in Chargen.
                        if (InventurVariante.SerienNrVerw(user, ivlb.VariantenID) == SerienNrVerw.LagerPlusVerkauf)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        else
                        {
                            bool chicago = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeCharge(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    chicago = true;
                                }
                            }
                            if (!chicago)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        break;
                    case AufzählungsArt.SerieZeichnung:
                        // Serial-managed variants get one tag per booking; the others are merged
                        // by drawing number as in Zeichnung.
                        if (InventurVariante.SerienNrVerw(user, ivlb.VariantenID) == SerienNrVerw.LagerPlusVerkauf)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        else
                        {
                            bool bieraghez = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeZeichnung(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    bieraghez = true;
                                }
                            }
                            if (!bieraghez)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        break;
                    case AufzählungsArt.ChargeZeichnung:
                        // Batch grouping takes precedence over drawing grouping. When neither is
                        // managed LagerPlusVerkauf, the booking is left out of the positions
                        // entirely.
                        if (InventurVariante.ChargenNrVerw(user, ivlb.VariantenID) == ChargenNrVerw.LagerPlusVerkauf)
                        {
                            bool bierto = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeCharge(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    bierto = true;
                                }
                            }
                            if (!bierto)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        else if (InventurVariante.ZeichnungsNrVerw(user, ivlb.VariantenID) == ZeichnungsNrVerw.LagerPlusVerkauf)
                        {
                            bool eloysch = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeZeichnung(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    eloysch = true;
                                }
                            }
                            if (!eloysch)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        break;
                    case AufzählungsArt.SerieChargeZeichnung:

                        // Checked in order: serial-managed gives one tag per booking; batch and
                        // drawing both managed merge only when both match; then batch alone; then
                        // drawing alone. If none applies, the booking gets no position.
                        if (InventurVariante.SerienNrVerw(user, ivlb.VariantenID) == SerienNrVerw.LagerPlusVerkauf)
                        {
                            artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                        }
                        else if (InventurVariante.ChargenNrVerw(user, ivlb.VariantenID) == ChargenNrVerw.LagerPlusVerkauf &&
                                 InventurVariante.ZeichnungsNrVerw(user, ivlb.VariantenID) == ZeichnungsNrVerw.LagerPlusVerkauf)
                        {
                            bool eskape = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeCharge(ivlb) && ult.SelbeZeichnung(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    eskape = true;
                                }
                            }
                            if (!eskape)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        else if (InventurVariante.ChargenNrVerw(user, ivlb.VariantenID) == ChargenNrVerw.LagerPlusVerkauf)
                        {
                            bool solange = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeCharge(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    solange = true;
                                }
                            }
                            if (!solange)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        else if (InventurVariante.ZeichnungsNrVerw(user, ivlb.VariantenID) == ZeichnungsNrVerw.LagerPlusVerkauf)
                        {
                            bool erlische = false;
                            foreach (UmlagerungsListeTag ult in artikelpositionen)
                            {
                                if (ult.SelbeZeichnung(ivlb))
                                {
                                    ult.AddIvLb(ivlb);
                                    erlische = true;
                                }
                            }
                            if (!erlische)
                            {
                                artikelpositionen.Add(new UmlagerungsListeTag(ivlb));
                            }
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
