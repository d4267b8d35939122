/*
 * Books the stock movements and stock-planning entries for one follow-up document position inside
 * a transaction opened on dbConn. LagerUpdaten gathers the position's article objects, gives each
 * object that keeps stock a source and a target bin, and passes it to Lagerverwaltung to book it
 * in, take it out or move it. The bins and the call depend on the current document type, the
 * origin document type and the consignment flags. When planning is requested, a second pass over
 * the same objects releases or creates planning entries; a goods receipt may also write an initial
 * inventory value. The position is then marked booked and the transaction committed, or on any
 * exception rolled back and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using DatabaseLibrary;


using Tools;
using WindowsControlLibrary.Globalization;


using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;

using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Kalkulation;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.ImportExport.Kardex;


namespace WaWi.Belege.Base
{
    public partial class FolgeArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
    {
        /// <summary>
        /// Lagerplanung turns on the planning pass that follows the stock bookings. The bookings
        /// and the planning run only for a position that is not yet booked, or for a document type
        /// for which IstRetoureauftrag holds, so such a document can be booked again. Every
        /// successful run ends with the position marked booked, even when nothing was booked.
        /// </summary>
        private void LagerUpdaten(bool Lagerplanung)
        {
            // A position with neither an article nor a parts list has nothing to book. The method
            // returns before it touches GebindeObjektZuordnungen or opens a transaction, and the
            // booked flag keeps its value.
            if (Artikel == null && Stückliste == null) return;

            // kardexAbgleich is passed unchanged to every Lagerverwaltung call below. Each line
            // ANDs one more condition, so a single false test keeps it false. It is true only when
            // Kardex is possible, its setup is complete and set to automatic sync, its bin is the
            // source bin, the target bin or the article's default store, and
            // MsSQLEinrichtung.LagerBuchen is false.
            bool kardexAbgleich = false;
            if (MsSQLEinrichtung.KardexMöglich)
            {
                // A setup object for the current user supplies the flags and the bin that the next
                // lines test.
                var kardex = new MsSQLEinrichtung(User.Current);
                kardexAbgleich = kardex.Vollständig;
                kardexAbgleich = kardexAbgleich && kardex.AutomatischerAbgleich;
                kardexAbgleich = kardexAbgleich && (kardex.Lagerplatz == Ausgangslager || kardex.Lagerplatz == ZielLager || (this.Artikel != null && this.Artikel.DefaultLager == kardex.Lagerplatz));
                kardexAbgleich = kardexAbgleich && !MsSQLEinrichtung.LagerBuchen;
            }

            // Consignment handling needs the matching pair: purchase consignment on a purchase
            // document, or sales consignment on a sales document. && binds tighter than ||, so
            // VerkaufKonsignation on a purchase document gives false. Many booking and planning
            // branches test this flag.
            bool konsignation = EinkaufKonsignation && BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ||
                                VerkaufKonsignation && BelegTypen.IstVerkaufbeleg(beleg.BelegTyp);

            // The transaction is declared outside the try so the catch can reach it. It stays null
            // if BeginTransaction_OBSOLETE throws, which is why the rollback is null-conditional.
            IDbTransaction tr = null;

            try
            {
                // Clearing of the packaging assignments is blocked while the bookings run. The
                // finally block re-enables and clears them on every exit from the try, whether it
                // commits or fails.
                GebindeObjektZuordnungen.CanClear = false;
                tr = dbConn.BeginTransaction_OBSOLETE();

                // A position that is already booked, on a document for which IstRetoureauftrag is
                // false, skips all bookings and planning and goes straight to marking it booked
                // and committing.
                if (!lagerbebucht || BelegTypen.IstRetoureauftrag(beleg.BelegTyp))
                {
                    // urprungbelegTyp (lower-case u) is the type of the document two steps back,
                    // that is the predecessor's predecessor. It is default(BelegTyp) when either
                    // link is missing. UrsprungbelegTyp below is only one step back. Some branches
                    // test one and some the other, so the two must not be swapped.
                    var vPosition = VorgängerPosition;
                    var urprungbelegTyp = vPosition?.VorgängerPosition?.Beleg.BelegTyp ?? default(BelegTyp);

                    // Read once. Its EinlagerungErzeugen, EinzelNettoEKP, EKFaktorID and
                    // PositionReservieren feed the booking and planning branches below.
                    var _bestellposition = BestellungsPosition;
                    var AktuellbelegTyp = beleg.BelegTyp;
                    // The origin type used by most branches is the type of the direct
                    // predecessor's document. The history object also receives it.
                    var UrsprungbelegTyp = vPosition.Beleg.BelegTyp;

                    // Each returned object carries its own quantity and bins. An empty list skips
                    // both the bookings and the planning pass, but the position is still marked
                    // booked afterwards.
                    List<ArtikelObjekt> lagerobjekte = Belege.PositionsArtikelIDListe(this);
                    if (lagerobjekte.Count > 0)
                    {
                        // One history object is shared by every booking of this position. Branches
                        // set Einkauf or Stages on it, and those values stay set for the objects
                        // that follow in the same loop.
                        var objlh = this.GetBewegungsObjekt();
                        objlh.ArtPos = this;
                        objlh.UrsprungsbelegTyp = UrsprungbelegTyp;
                        var gp = beleg.Geschäftspartner;
                        // vkstrnr counts the runs of the VerbrauchsmeldungLKL branch. That branch
                        // needs vkstrnr == 0 and then increments it, so it runs for the first
                        // qualifying object only, because it transfers the whole position.
                        int vkstrnr = 0;
                        foreach (ArtikelObjekt lag in lagerobjekte)
                        {
                            // Objects whose base article keeps no stock are not booked. They still
                            // reach the planning pass, which loops over the whole list again.
                            if (lag.BasisArtikel.Bestandführung)
                            {
                                // An article position is booked only when a source or a target bin
                                // is set on the position. A position without Artikel, such as a
                                // parts list, is booked without that check.
                                if (Artikel == null || ausgangslager != null || zielLager != null)
                                {
                                    // A negative quantity inverts the booking. The sign is flipped
                                    // so that Lagerverwaltung receives a positive amount, and the
                                    // type branches choose the opposite direction, for example a
                                    // delivery note books stock in. Example: Menge -3 is booked as
                                    // 3, and the finally block restores -3 even if a call throws.
                                    // Current types that match no branch below book nothing for a
                                    // negative quantity.
                                    if (lag.Menge < 0.0M)
                                    {
                                        try
                                        {
                                            lag.Menge = -lag.Menge;

                                            // These current types reject negative quantities. So
                                            // does a Wareneingang after a GutschriftEK, and a
                                            // Lieferschein or Ausgangsrechnung after a
                                            // GutschriftVK or Rücknahmeeinlagerung. The translated
                                            // exception leaves the try, so the transaction is
                                            // rolled back and nothing of this position is booked.
                                            if (AktuellbelegTyp == BelegTyp.Wareneingang && UrsprungbelegTyp == BelegTyp.GutschriftEK ||
                                               AktuellbelegTyp == BelegTyp.Eingangsproposition ||
                                               AktuellbelegTyp == BelegTyp.ProformarechnungEK ||
                                               AktuellbelegTyp == BelegTyp.Rüstschein ||
                                               AktuellbelegTyp == BelegTyp.GutschriftEK ||
                                               AktuellbelegTyp == BelegTyp.Eingangsrückrechnung ||
                                               AktuellbelegTyp == BelegTyp.Probeauftrag ||
                                               AktuellbelegTyp == BelegTyp.ProformarechnungVK ||
                                               AktuellbelegTyp == BelegTyp.GutschriftVK ||
                                               (AktuellbelegTyp == BelegTyp.Lieferschein || AktuellbelegTyp == BelegTyp.Ausgangsrechnung) &&
                                               (UrsprungbelegTyp == BelegTyp.GutschriftVK || UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung) ||
                                               AktuellbelegTyp == BelegTyp.Rückrechnung)
                                            {
                                                throw new ApplicationException(Sprachtools.Translate("Negative Positionsmengen sind für diesen Belegtyp nicht zulässig."));
                                            }

                                            // For a negative goods receipt after an Umlagerung, no
                                            // stock booking is made for this object.
                                            if (AktuellbelegTyp == BelegTyp.Wareneingang)
                                            {
                                                if (UrsprungbelegTyp != BelegTyp.Umlagerung)
                                                {
                                                    // The current database date becomes the purchase
                                                    // date of the stock object. Without a stock object
                                                    // it is stored instead as FälligkeitsDatum2 of the
                                                    // order position, which is saved at once.
                                                    if (lag.LagerObjekt != null)
                                                        lag.LagerObjekt.EinkaufsDatum = (ZephirDate)dbConn.GetDate();
                                                    else
                                                    {
                                                        _bestellposition.FälligkeitsDatum2 = (ZephirDate)dbConn.GetDate();
                                                        _bestellposition.Save();
                                                    }

                                                    // When the order position creates a put-away
                                                    // document, the goods are moved: for an article
                                                    // position the target bin becomes the goods-out
                                                    // default bin. Without a put-away document they are
                                                    // taken out of stock.
                                                    if (_bestellposition.EinlagerungErzeugen == true)
                                                    {
                                                        if (this.PositionsTyp == PositionsTyp.Artikel)
                                                        {
                                                            lag.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                        }

                                                        Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                    }
                                                    else
                                                        Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                }
                                            }
                                            else if (AktuellbelegTyp == BelegTyp.Fertigungsauftrag)
                                            {
                                                if (lag.LagerObjekt != null)
                                                    lag.LagerObjekt.EinkaufsDatum = (ZephirDate)dbConn.GetDate();

                                                if (_bestellposition.EinlagerungErzeugen == true)
                                                {
                                                    if (this.PositionsTyp == PositionsTyp.Artikel)
                                                    {
                                                        lag.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                    }

                                                    Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                }
                                                else
                                                    Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                            else if (AktuellbelegTyp == BelegTyp.Eingangsrechnung || AktuellbelegTyp == BelegTyp.Reparaturauftrag)
                                            {
                                                // A negative Eingangsrechnung or Reparaturauftrag
                                                // takes the goods out of stock. For an article
                                                // position the goods-out default bin is the source.
                                                if (this.PositionsTyp == PositionsTyp.Artikel)
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                }

                                                Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                            else if (AktuellbelegTyp == BelegTyp.Lieferschein)
                                            {
                                                // A negative delivery note books the goods back in,
                                                // for an article position to the goods-receipt
                                                // default bin. The value comes from the object's own
                                                // EKP and EKFaktorID.
                                                if (this.PositionsTyp == PositionsTyp.Artikel)
                                                {
                                                    lag.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                }

                                                Lagerverwaltung.Ein_lagern_AO(lag, new EinkaufDaten(lag.EKP, lag.EKFaktorID), objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                            else if (AktuellbelegTyp == BelegTyp.Entnahmeschein || AktuellbelegTyp == BelegTyp.Umlagerung)
                                            {
                                                // A negative Entnahmeschein or Umlagerung is a move.
                                                // For an article position the goods-out default bin
                                                // is the target.
                                                if (this.PositionsTyp == PositionsTyp.Artikel)
                                                {
                                                    lag.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                }

                                                Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                            else if (AktuellbelegTyp == BelegTyp.Ausgangsrechnung)
                                            {
                                                // A negative outgoing invoice after a delivery note
                                                // moves the goods back. For an article position the
                                                // goods-receipt default bin is the source. After any
                                                // other origin the goods are booked in with the
                                                // object's purchase data.
                                                if (UrsprungbelegTyp == BelegTyp.Lieferschein)
                                                {
                                                    if (this.PositionsTyp == PositionsTyp.Artikel)
                                                    {
                                                        lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                    }

                                                    Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                }
                                                else
                                                {
                                                    Lagerverwaltung.Ein_lagern_AO(lag, new EinkaufDaten(lag.EKP, lag.EKFaktorID), objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // Restoring the sign matters because the planning pass
                                            // below chooses planning types by the sign of
                                            // lag.Menge, for example Bestellt or Verfügt for a
                                            // Bestellung.
                                            lag.Menge = -lag.Menge;
                                        }
                                    }
                                    else
                                    {
                                        if (AktuellbelegTyp == BelegTyp.Wareneingang)
                                        {
                                            // A positive goods receipt after an Umlagerung is only
                                            // a move. Any other origin stamps the purchase date
                                            // and books the goods in as a purchase.
                                            if (UrsprungbelegTyp == BelegTyp.Umlagerung)
                                            {
                                                Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                            else
                                            {
                                                if (lag.LagerObjekt != null)
                                                    lag.LagerObjekt.EinkaufsDatum = (ZephirDate)dbConn.GetDate();

                                                // With a put-away document (the position's
                                                // einlagerung_Erzeugen field), an article lands on
                                                // the goods-receipt default bin. The Einlagerung
                                                // branch below then uses that bin as its source.
                                                if (this.PositionsTyp == PositionsTyp.Artikel &&
                                                    einlagerung_Erzeugen == true)
                                                {
                                                    lag.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                }

                                                // A consigned receipt after a Bestellung or
                                                // GutschriftEK chooses the target again and replaces
                                                // the bin set above. With a put-away document it is
                                                // the goods-receipt default bin, otherwise the
                                                // supplier consignment store's default bin.
                                                if (konsignation)
                                                {
                                                    if (UrsprungbelegTyp == BelegTyp.Bestellung ||
                                                        UrsprungbelegTyp == BelegTyp.GutschriftEK)
                                                    {
                                                        lag.LagerPlatz = this.EinlagerungErzeugen
                                                                  ? LagerManager.GetWareneingangsLagerDefaultPlatz()
                                                                  : LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                    }
                                                }

                                                // The goods are valued with the order position's net
                                                // unit purchase price and EK factor. Einkauf is set
                                                // on the shared history object before the booking.
                                                var dtEK = new EinkaufDaten(_bestellposition.EinzelNettoEKP, _bestellposition.EKFaktorID);
                                                objlh.Einkauf = true;
                                                Lagerverwaltung.Ein_lagern_AO(lag, dtEK, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                        }
                                        else if (AktuellbelegTyp == BelegTyp.GutschriftVK)
                                        {
                                            // A sales credit note takes goods back. For an article
                                            // position with a put-away document, the goods-receipt
                                            // default bin is the target.
                                            if (this.PositionsTyp == PositionsTyp.Artikel && einlagerung_Erzeugen == true)
                                            {
                                                lag.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                            }

                                            objlh.Einkauf = true;
                                            // Without consignment, or when the document two steps
                                            // back is a Verbrauchsmeldung, the goods are booked
                                            // in. Other consigned credit notes move them instead,
                                            // with the customer consignment store as target and
                                            // Option.Rückgängig.
                                            if (!konsignation ||
                                                (konsignation && urprungbelegTyp == BelegTyp.Verbrauchsmeldung))
                                            {
                                                Lagerverwaltung.Ein_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                            else
                                            {
                                                // With both consignment flags, the source is the
                                                // goods-receipt default bin when there is a put-away
                                                // document, otherwise the supplier consignment
                                                // store. With sales consignment only, the source is
                                                // that default bin or else the existing source bin,
                                                // and the document's default bin when the existing
                                                // one is null.
                                                if (EinkaufKonsignation && VerkaufKonsignation)
                                                {
                                                    lag.UrsprungsLagerPlatz = this.EinlagerungErzeugen
                                                                              ? LagerManager.GetWareneingangsLagerDefaultPlatz()
                                                                              : LagerManager.Get_LagerDefaultPlatz(
                                                                                  LagerTyp.Lieferantenkonsignationslager);
                                                }
                                                else
                                                {
                                                    lag.UrsprungsLagerPlatz = this.EinlagerungErzeugen
                                                                              ? LagerManager.GetWareneingangsLagerDefaultPlatz()
                                                                              : lag.UrsprungsLagerPlatz == null
                                                                                      ? beleg.DefaultLagerplatz
                                                                                      : lag.UrsprungsLagerPlatz;
                                                }
                                                // The target bin is swapped only for this call and
                                                // then restored. The object therefore keeps its own
                                                // target bin for later objects and for the planning
                                                // pass.
                                                var tlp = lag.LagerPlatz;
                                                lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(
                                                    LagerTyp.Kundenkonsignationslager);
                                                Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Rückgängig, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                lag.LagerPlatz = tlp;
                                            }
                                        }
                                        else if (AktuellbelegTyp == BelegTyp.Fertigungsauftrag)
                                        {
                                            // A positive production order stamps the purchase date
                                            // and books in with price 0.00 and EK factor ID 0.
                                            if (lag.LagerObjekt != null)
                                                lag.LagerObjekt.EinkaufsDatum = (ZephirDate)dbConn.GetDate();

                                            var dtk = new EinkaufDaten(0.00M, 0);
                                            Lagerverwaltung.Ein_lagern_AO(lag, dtk, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                        }
                                        else if (AktuellbelegTyp == BelegTyp.Ausgangsrechnung ||
                                            AktuellbelegTyp == BelegTyp.GutschriftEK ||
                                            AktuellbelegTyp == BelegTyp.Dauerrechnung ||
                                            AktuellbelegTyp == BelegTyp.Reparaturbestellung)
                                        {
                                            // For an article position, a GutschriftEK with
                                            // RüstscheinErzeugenEx targets the goods-receipt
                                            // default bin. After a Lieferschein or Rüstschein the
                                            // source is the goods-out default bin, where those
                                            // documents leave the goods.
                                            if (this.PositionsTyp == PositionsTyp.Artikel)
                                            {
                                                if (AktuellbelegTyp == BelegTyp.GutschriftEK && RüstscheinErzeugenEx)
                                                {
                                                    lag.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                }
                                                else if (UrsprungbelegTyp == BelegTyp.Lieferschein || UrsprungbelegTyp == BelegTyp.Rüstschein)
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                }
                                            }

                                            // Sales documents that follow an order, credit note or
                                            // take-back put-away book in two stages. Stages tells the
                                            // history object to record both steps.
                                            if (UrsprungbelegTyp == BelegTyp.Auftrag ||
                                                UrsprungbelegTyp == BelegTyp.GutschriftVK ||
                                                UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                                objlh.Stages = 2;

                                            // Under consignment, goods leave stock only in the
                                            // GutschriftEK cases. An outgoing invoice moves them
                                            // into the customer consignment store instead.
                                            // Combinations not matched below, such as a
                                            // Dauerrechnung, book nothing under consignment.
                                            if (konsignation)
                                            {
                                                if (AktuellbelegTyp == BelegTyp.Ausgangsrechnung)
                                                {
                                                    // After an order or take-back put-away, the source
                                                    // is the supplier consignment store under purchase
                                                    // consignment. Otherwise a null source is filled
                                                    // with the article's default store, or with the
                                                    // document default when the article or its default
                                                    // is missing.
                                                    if (UrsprungbelegTyp == BelegTyp.Auftrag ||
                                                        UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                                    {
                                                        if (EinkaufKonsignation)
                                                        {
                                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                        }
                                                        else
                                                        {
                                                            if (lag.UrsprungsLagerPlatz == null)
                                                                lag.UrsprungsLagerPlatz = lag.Artikel?.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : lag.Artikel.BasisArtikel.DefaultLager;
                                                        }

                                                        lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);

                                                        Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                    }
                                                    else if (UrsprungbelegTyp == BelegTyp.Lieferschein)
                                                    {
                                                        // After a delivery note the goods sit on the
                                                        // Warenausgangslager default bin, so they move from
                                                        // there into the customer consignment store.
                                                        lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                                        lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);

                                                        Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                    }
                                                    else if (UrsprungbelegTyp == BelegTyp.GutschriftVK)
                                                    {
                                                        // After a sales credit note, the source is the
                                                        // supplier consignment store under purchase
                                                        // consignment. Otherwise it is the goods-receipt
                                                        // default bin when a put-away document exists.
                                                        // Failing both, it is the existing source, the
                                                        // article's default store or the document default,
                                                        // in that order.
                                                        if (EinkaufKonsignation)
                                                        {
                                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                        }
                                                        else
                                                        {
                                                            if (EinlagerungErzeugen)
                                                                lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                            else
                                                                lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ??
                                                                                          (lag.Artikel?.BasisArtikel.DefaultLager == null
                                                                                               ? beleg.DefaultLagerplatz
                                                                                               : lag.Artikel.BasisArtikel.DefaultLager);
                                                        }

                                                        lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);

                                                        Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                    }
                                                }
                                                else if (AktuellbelegTyp == BelegTyp.GutschriftEK &&
                                                         BelegTypen.IstRückgabeauftrag(UrsprungbelegTyp))
                                                {
                                                    // A consigned purchase credit note on a return order
                                                    // takes goods out of the supplier consignment store.
                                                    // The exception is a put-away document with an
                                                    // origin two steps back other than an
                                                    // Eingangsrechnung; then the goods come from the
                                                    // goods-receipt default bin.
                                                    if (EinlagerungErzeugen)
                                                        lag.UrsprungsLagerPlatz = urprungbelegTyp == BelegTyp.Eingangsrechnung
                                                                                  ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager)
                                                                                  : LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                    else
                                                        lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);

                                                    Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                }
                                                else if (AktuellbelegTyp == BelegTyp.GutschriftEK &&
                                                         UrsprungbelegTyp == BelegTyp.Rüstschein)
                                                {
                                                    // A consigned purchase credit note after a picking
                                                    // slip takes the goods out of the goods-out default
                                                    // bin.
                                                    lag.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                    Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                                }
                                            }
                                            else
                                            {
                                                // Without consignment, every type in this group is
                                                // taken out of stock at the end of this branch. The
                                                // checks before that only choose the source bin for
                                                // a purchase credit note.
                                                if (AktuellbelegTyp == BelegTyp.GutschriftEK &&
                                                    BelegTypen.IstRückgabeauftrag(UrsprungbelegTyp))
                                                {
                                                    if (EinlagerungErzeugen)
                                                    {
                                                        // When the document two steps back is an
                                                        // Eingangsrechnung, the source becomes this
                                                        // position's target bin. That happens only under
                                                        // chaotic storage when the order position targeted
                                                        // the chaotic default bin; otherwise the source is
                                                        // kept.
                                                        if (urprungbelegTyp == BelegTyp.Eingangsrechnung)
                                                        {
                                                            lag.UrsprungsLagerPlatz = WawiEinrichtung.ChaotischeLagerführung &&
                                                                                      BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz()
                                                                                      ? zielLager
                                                                                      : lag.UrsprungsLagerPlatz;
                                                        }
                                                        else if (UrsprungbelegTyp == BelegTyp.ProformarechnungEK)
                                                        {
                                                            // After a ProformarechnungEK, the goods-receipt
                                                            // default bin is the source and is flagged to be
                                                            // used as the source bin.
                                                            lag.UrsprungslagerplatzVerwenden = true;
                                                            lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without a put-away document, the goods come from
                                                        // the predecessor position's target bin.
                                                        lag.UrsprungsLagerPlatz = VorgängerPosition.ZielLager;
                                                    }
                                                }
                                                else if (AktuellbelegTyp == BelegTyp.GutschriftEK &&
                                                         UrsprungbelegTyp == BelegTyp.Rüstschein &&
                                                         WawiEinrichtung.ChaotischeLagerführung &&
                                                         BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz())
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                }
                                                else if (AktuellbelegTyp == BelegTyp.GutschriftEK &&
                                                         UrsprungbelegTyp == BelegTyp.Rüstschein)
                                                {
                                                    lag.UrsprungsLagerPlatz = VorgängerPosition.ZielLager;
                                                }

                                                Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                            }
                                        }
                                        else if (AktuellbelegTyp == BelegTyp.Lieferschein)
                                        {
                                            // A delivery note moves articles to the goods-out
                                            // default bin. After an order, the history object
                                            // records two stages.
                                            if (this.PositionsTyp == PositionsTyp.Artikel)
                                            {
                                                lag.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                            }

                                            if (UrsprungbelegTyp == BelegTyp.Auftrag)
                                                objlh.Stages = 2;

                                            // Sales-consigned objects after a credit note or an
                                            // order leave the supplier consignment store under
                                            // purchase consignment. Otherwise they leave the
                                            // goods-receipt default bin (credit note with
                                            // put-away), or else the existing source, the
                                            // article's default store or the document default. In
                                            // each case the target is the Warenausgangslager
                                            // default bin.
                                            if ((UrsprungbelegTyp == BelegTyp.GutschriftVK || UrsprungbelegTyp == BelegTyp.Auftrag)
                                                && lag.VerkaufKonsignation)
                                            {
                                                if (EinkaufKonsignation)
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                }
                                                else
                                                {
                                                    if (EinlagerungErzeugen && UrsprungbelegTyp == BelegTyp.GutschriftVK)
                                                        lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                    else
                                                        lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ??
                                                                                  (lag.Artikel?.BasisArtikel.DefaultLager == null
                                                                                       ? beleg.DefaultLagerplatz
                                                                                       : lag.Artikel.BasisArtikel.DefaultLager);
                                                }

                                                lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                                            }
                                            else if (UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung
                                                && lag.VerkaufKonsignation)
                                            {
                                                // After a take-back put-away the same source rules
                                                // apply without the put-away case: a null source is
                                                // filled with the article's default store or the
                                                // document default.
                                                if (EinkaufKonsignation)
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                }
                                                else
                                                {
                                                    if (lag.UrsprungsLagerPlatz == null)
                                                        lag.UrsprungsLagerPlatz = lag.Artikel?.BasisArtikel.DefaultLager == null
                                                                                       ? beleg.DefaultLagerplatz
                                                                                       : lag.Artikel.BasisArtikel.DefaultLager;
                                                }

                                                lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                                            }
                                            else if (UrsprungbelegTyp == BelegTyp.GutschriftVK
                                                && lag.VerkaufKonsignation
                                                && EinlagerungErzeugen)
                                            {
                                                lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                                            }

                                            // After a picking slip the goods are on the goods-out bin already.
                                            if (UrsprungbelegTyp != BelegTyp.Rüstschein)
                                                Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                        }
                                        // The put-away moves goods out of the goods-receipt bin (its undo,
                                        // LagerUpdatenRückgängig, names the same document); an incoming
                                        // invoice after a goods receipt books no stock.
                                        else if (AktuellbelegTyp == BelegTyp.Einlagerung ||
                                                 AktuellbelegTyp == BelegTyp.Rücknahmeeinlagerung ||
                                                 AktuellbelegTyp == BelegTyp.Reparaturauftrag ||
                                                 AktuellbelegTyp == BelegTyp.Umlagerung ||
                                                 AktuellbelegTyp == BelegTyp.Entnahmeschein ||
                                                 AktuellbelegTyp == BelegTyp.Rüstschein)
                                        {
                                            // For an article position, Einlagerung and
                                            // Rücknahmeeinlagerung take goods from the
                                            // goods-receipt default bin, and a Rüstschein targets
                                            // the goods-out default bin. The branches below may
                                            // replace these bins before the single move at the
                                            // end.
                                            if (PositionsTyp == PositionsTyp.Artikel)
                                            {
                                                if (AktuellbelegTyp == BelegTyp.Einlagerung ||
                                                    AktuellbelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                }
                                                else if (AktuellbelegTyp == BelegTyp.Rüstschein)
                                                {
                                                    lag.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                }
                                            }

                                            // On a consignment take-back put-away, goods move from the
                                            // goods-receipt bin to the supplier consignment store,
                                            // or to the article's default store (else the document
                                            // default) when there is no purchase consignment.
                                            if (konsignation && AktuellbelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                            {
                                                // The source is set again here whatever the position
                                                // type, so consigned take-back put-aways of
                                                // parts-list objects also start from the
                                                // goods-receipt default bin.
                                                lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();

                                                if (EinkaufKonsignation)
                                                {
                                                    lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                }
                                                else
                                                {
                                                    lag.LagerPlatz = lag.Artikel != null && lag.Artikel.BasisArtikel.DefaultLager != null
                                                                      ? lag.Artikel.BasisArtikel.DefaultLager
                                                                      : beleg.DefaultLagerplatz;
                                                }
                                            }
                                            else if (AktuellbelegTyp == BelegTyp.Rüstschein && BelegTypen.IstRückgabeauftrag(UrsprungbelegTyp))
                                            {
                                                // With a put-away document and consignment, the
                                                // source is the supplier consignment store when the
                                                // document two steps back is an Eingangsrechnung or
                                                // VerbrauchsmeldungLKL, and otherwise the
                                                // goods-receipt default bin.
                                                if (EinlagerungErzeugen)
                                                {
                                                    if (konsignation)
                                                    {
                                                        switch (urprungbelegTyp)
                                                        {
                                                            case BelegTyp.Eingangsrechnung:
                                                            case BelegTyp.VerbrauchsmeldungLKL:
                                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(
                                                                    LagerTyp.Lieferantenkonsignationslager);
                                                                break;
                                                            default:
                                                                lag.UrsprungsLagerPlatz =
                                                                    LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                                break;
                                                        }
                                                    }
                                                    else if (urprungbelegTyp == BelegTyp.Eingangsrechnung)
                                                    {
                                                        // Without consignment after an Eingangsrechnung, the
                                                        // source is this position's target bin under chaotic
                                                        // storage with the chaotic default bin on the order
                                                        // position. Otherwise it is the existing source, or
                                                        // the document default when that is null.
                                                        if (WawiEinrichtung.ChaotischeLagerführung &&
                                                            BestellungsPosition.ZielLager ==
                                                            LagerManager.GetChaotischesLagerDefaultPlatz())
                                                        {
                                                            lag.UrsprungsLagerPlatz = zielLager;
                                                        }
                                                        else lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                                    }
                                                    else if (UrsprungbelegTyp == BelegTyp.ProformarechnungEK)
                                                    {
                                                        lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                    }
                                                }
                                                else if (konsignation)
                                                {
                                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                }
                                                else lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;

                                                lag.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                            }
                                            else if (konsignation &&
                                                     AktuellbelegTyp == BelegTyp.Einlagerung &&
                                                     UrsprungbelegTyp == BelegTyp.Wareneingang &&
                                                     EinlagerungErzeugen)
                                            {
                                                // A consigned put-away after a goods receipt with a
                                                // put-away document moves goods from the
                                                // goods-receipt default bin into the supplier
                                                // consignment store.
                                                lag.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                            }

                                            // With chaotic storage, a put-away document whose order
                                            // targeted the chaotic default bin books into this
                                            // position's target bin. This overrides any target bin
                                            // set above.
                                            if (WawiEinrichtung.ChaotischeLagerführung &&
                                                BestellungsPosition.ZielLager ==
                                                LagerManager.GetChaotischesLagerDefaultPlatz() &&
                                                AktuellbelegTyp == BelegTyp.Einlagerung)
                                            {
                                                lag.LagerPlatz = zielLager;
                                            }

                                            // One move serves every type in this group. Types and
                                            // origins that set no bin above move with the object's
                                            // own source and target bins.
                                            Lagerverwaltung.Um_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                        }
                                        else if (konsignation &&
                                                 AktuellbelegTyp == BelegTyp.Verbrauchsmeldung &&
                                                 UrsprungbelegTyp == BelegTyp.Ausgangsrechnung)
                                        {
                                            // A consigned consumption report after an outgoing
                                            // invoice takes the consumed goods out of the customer
                                            // consignment store.
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerverwaltung.Aus_lagern_AO(lag, null, objlh, gp, Option.Normal, MHD, this.WawiEinrichtung.Lagerhaltungsstrategie, kardexAbgleich);
                                        }
                                        else if (konsignation &&
                                                 AktuellbelegTyp == BelegTyp.VerbrauchsmeldungLKL &&
                                                 vkstrnr == 0)
                                        {
                                            // The consumption list is built from the predecessor's
                                            // document and position whenever it is missing or has
                                            // no positions. A list that already has positions is
                                            // reused.
                                            if (verbrauchsliste == null || verbrauchsliste.Positionen.Count == 0)
                                            {
                                                verbrauchsliste = new VerbrauchsobjektListe(user, vPosition.BelegID,
                                                                                            vorgängerPositionID, false);
                                            }

                                            //verbrauchsnummern erstellen
                                            foreach (IPositionsEinzelObjekt pEO in EinzelObjekte)
                                            {
                                                // Each single object with a non-zero transfer
                                                // quantity must be a FolgePositionsObjekt here. If
                                                // it has no list yet, it gets a new one, which
                                                // verbrauchteMengeFinden fills from the position's
                                                // list. An object that already has a list keeps it.
                                                if (pEO.ÜberführungsMenge != 0)
                                                {
                                                    if (((FolgePositionsObjekt)pEO).Verbrauchsliste == null)
                                                    {
                                                        ((FolgePositionsObjekt)pEO).Verbrauchsliste = new VerbrauchsobjektListe(user);
                                                        verbrauchsliste.verbrauchteMengeFinden(pEO, ((FolgePositionsObjekt)pEO).Verbrauchsliste);
                                                    }
                                                }
                                            }

                                            // Positionen in die Verbrauchsmeldung überführen
                                            verbrauchsliste.PositioneninVerbrauchsmeldungÜberführen(this);
                                            // The increment makes later objects of this position
                                            // skip the branch. No stock booking is made for a
                                            // VerbrauchsmeldungLKL.
                                            vkstrnr++;

                                        }
                                    }
                                }
                            }
                        }

                        // The planning pass runs after all bookings, over the same objects. It
                        // sees the bins the booking branches left on them, which is why many
                        // branches below set UrsprungsLagerPlatz or LagerPlatz before each call.
                        // Objects without stock keeping are included here.
                        if (Lagerplanung == true)
                        {
                            // Example: an order position with PositionReservieren uses Reserviert,
                            // otherwise Verfügt. An Auftrag creates entries of this type, and its
                            // delivery notes, invoices and picking slips release them.
                            var nLpTyp = _bestellposition.PositionReservieren == true
                                                           ? LagerplanungsTyp.Reserviert
                                                           : LagerplanungsTyp.Verfügt;
                            if (AktuellbelegTyp == BelegTyp.Wareneingang)
                            {
                                // A goods receipt from a main document releases what the order
                                // planned: Bestellt for a positive quantity and Verfügt for a
                                // negative one. This mirrors the entries a Bestellung creates. A
                                // consigned receipt after a Bestellung releases Bestellt at the
                                // supplier consignment store.
                                if (BelegTypen.IstHauptbeleg(UrsprungbelegTyp))
                                {
                                    foreach (ArtikelObjekt lag in lagerobjekte)
                                    {
                                        if (konsignation && UrsprungbelegTyp == BelegTyp.Bestellung)
                                        {
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                        }
                                        else if (!(konsignation && UrsprungbelegTyp == BelegTyp.Bestellung))
                                        {
                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, lag.Menge >= 0.0M ? LagerplanungsTyp.Bestellt : LagerplanungsTyp.Verfügt);
                                        }
                                    }
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Fertigungsauftrag)
                            {
                                // A production order releases the Bestellt entry of each object.
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Entnahmeschein ||
                                     (AktuellbelegTyp == BelegTyp.Umlagerung && UrsprungbelegTyp != BelegTyp.Entnahmeschein))
                            {
                                // An Entnahmeschein, or an Umlagerung that does not follow an
                                // Entnahmeschein, releases Verfügt. An Umlagerung after an
                                // Entnahmeschein releases nothing here.
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Verfügt);
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Lieferschein ||
                                     ((!BelegTypen.IstRüstbeleg(UrsprungbelegTyp))
                                     && (AktuellbelegTyp == BelegTyp.Ausgangsrechnung)))
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // On an outgoing invoice, objects whose planning object is a
                                    // parts-list position are skipped. All other objects, and
                                    // every object on a delivery note, go through the checks
                                    // below.
                                    if (lag.LagerplanungsObjekt == null ||
                                        AktuellbelegTyp != BelegTyp.Ausgangsrechnung ||
                                        lag.LagerplanungsObjekt.Positionstyp != PositionsTyp.Stückliste)
                                    {
                                        // A sales-consigned delivery after an order first releases
                                        // the order's entry. It is released at the supplier
                                        // consignment store under purchase consignment, otherwise
                                        // at the existing source or the document default. Then a
                                        // Bestellt entry is created at the customer consignment
                                        // store.
                                        if (AktuellbelegTyp == BelegTyp.Lieferschein && UrsprungbelegTyp == BelegTyp.Auftrag && lag.VerkaufKonsignation)
                                        {
                                            if (EinkaufKonsignation)
                                            {
                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                            }
                                            else
                                            {
                                                lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                            }

                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, nLpTyp);
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Bestellt, false);
                                        }
                                        else if (konsignation &&
                                            AktuellbelegTyp == BelegTyp.Ausgangsrechnung &&
                                                 UrsprungbelegTyp == BelegTyp.Auftrag)
                                        {
                                            // A consigned invoice after an order releases the
                                            // order's entry at its source. It also releases
                                            // Bestellt at the customer consignment store and then
                                            // creates a new entry of the order's type there.
                                            if (EinkaufKonsignation)
                                            {
                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                            }
                                            else
                                            {
                                                lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                            }

                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, nLpTyp);
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                            this.Lagerplanung_Erstellen_2T_rdy(lag, nLpTyp, false);
                                        }
                                        else if (konsignation &&
                                                 AktuellbelegTyp == BelegTyp.Ausgangsrechnung &&
                                                 UrsprungbelegTyp == BelegTyp.GutschriftVK)
                                        {
                                            // A consigned invoice after a sales credit note
                                            // creates an entry of the order's type at the customer
                                            // consignment store. Bestellt there is released only
                                            // when neither a picking slip nor a put-away document
                                            // exists.
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            this.Lagerplanung_Erstellen_2T_rdy(lag, nLpTyp, false);

                                            if (RüstscheinErzeugen == false && EinlagerungErzeugen == false)
                                            {
                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                                this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                            }
                                        }
                                        else
                                        {

                                            if (AktuellbelegTyp == BelegTyp.Lieferschein)
                                            {
                                                if (UrsprungbelegTyp == BelegTyp.GutschriftVK ||
                                                    UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                                {
                                                    // A sales-consigned delivery after a credit note or
                                                    // take-back put-away gets a Bestellt entry at the
                                                    // customer consignment store. continue skips the
                                                    // remaining checks for this object.
                                                    if (lag.VerkaufKonsignation)
                                                    {
                                                        lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Bestellt, false);
                                                        continue;
                                                    }
                                                }
                                            }

                                            if (AktuellbelegTyp == BelegTyp.Ausgangsrechnung &&
                                                     UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung &&
                                                     lag.VerkaufKonsignation)
                                            {
                                                // An invoice after a take-back put-away for a
                                                // sales-consigned object creates an entry of the
                                                // order's type at the customer consignment store.
                                                // Without a picking slip it also releases Bestellt,
                                                // with the target bin swapped to that store for the
                                                // call and then restored.
                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                                this.Lagerplanung_Erstellen_2T_rdy(lag, nLpTyp, false);

                                                if (RüstscheinErzeugen == false)
                                                {
                                                    var tlp = lag.LagerPlatz;
                                                    lag.LagerPlatz =
                                                        LagerManager.Get_LagerDefaultPlatz(
                                                            LagerTyp.Kundenkonsignationslager);
                                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                                    lag.LagerPlatz = tlp;
                                                }
                                            }

                                            else if (AktuellbelegTyp == BelegTyp.Lieferschein &&
                                                     UrsprungbelegTyp == BelegTyp.GutschriftVK &&
                                                     lag.VerkaufKonsignation)
                                            {

                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                                this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Bestellt, false);

                                            }
                                            else if ((AktuellbelegTyp == BelegTyp.Lieferschein &&
                                                      UrsprungbelegTyp == BelegTyp.Auftrag) ||
                                                     (AktuellbelegTyp == BelegTyp.Ausgangsrechnung &&
                                                     UrsprungbelegTyp == BelegTyp.Auftrag))
                                            {
                                                // A delivery or invoice after an order releases what
                                                // the order created. Example: quantity 5 releases
                                                // nLpTyp, quantity -2 releases Bestellt, matching
                                                // the Auftrag branch below.
                                                this.Lagerplanung_Rückgängig_2T_rdy(lag,
                                                                                  lag.Menge >= 0.0M
                                                                                      ? nLpTyp
                                                                                      : LagerplanungsTyp.Bestellt);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (konsignation && AktuellbelegTyp == BelegTyp.Ausgangsrechnung && UrsprungbelegTyp == BelegTyp.Lieferschein)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // Each object gets an entry of the order's type created and a
                                    // Bestellt entry released, both with the customer consignment
                                    // store as source.
                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                    this.Lagerplanung_Erstellen_2T_rdy(lag, nLpTyp, false);
                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Rüstschein ||
                                     ((!BelegTypen.IstRüstbeleg(UrsprungbelegTyp)) && AktuellbelegTyp == BelegTyp.GutschriftEK))
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A picking slip after an order releases the order's planning,
                                    // as a delivery note after an order does (the delivery note
                                    // after the picking slip releases nothing).
                                    if (AktuellbelegTyp == BelegTyp.Rüstschein && UrsprungbelegTyp == BelegTyp.Auftrag)
                                        this.Lagerplanung_Rückgängig_2T_rdy(lag, lag.Menge >= 0.0M ? nLpTyp : LagerplanungsTyp.Bestellt);

                                    // Without consignment, a return's picking slip or purchase
                                    // credit note releases the Rückgabe entry. The source is the
                                    // goods-receipt default bin when a put-away document exists
                                    // and the origin two steps back is not an Eingangsrechnung;
                                    // otherwise it is the existing source or the document default.
                                    // continue skips the consignment check.
                                    if (!konsignation &&
                                        BelegTypen.IstRückgabeauftrag(UrsprungbelegTyp))
                                    {
                                        if (AktuellbelegTyp == BelegTyp.GutschriftEK ||
                                            AktuellbelegTyp == BelegTyp.Rüstschein)
                                        {
                                            if (EinlagerungErzeugen)
                                            {
                                                lag.UrsprungsLagerPlatz = urprungbelegTyp != BelegTyp.Eingangsrechnung ? LagerManager.GetWareneingangsLagerDefaultPlatz() : lag.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                            }
                                            else
                                            {
                                                lag.UrsprungsLagerPlatz = lag.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                            }

                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Rückgabe);
                                            continue;
                                        }
                                    }

                                    if (konsignation &&
                                        BelegTypen.IstRückgabeauftrag(UrsprungbelegTyp))
                                    {
                                        if (AktuellbelegTyp == BelegTyp.GutschriftEK ||
                                            AktuellbelegTyp == BelegTyp.Rüstschein)
                                        {
                                            // With consignment, the Rückgabe entry is released at
                                            // the supplier consignment store.
                                            lag.UrsprungsLagerPlatz =
                                                LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Rückgabe);
                                        }
                                    }
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.GutschriftVK)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A sales credit note releases the take-back order's Rücknahme
                                    // entries. Under consignment, unless the origin two steps back
                                    // is a Verbrauchsmeldung, the supplier consignment store is
                                    // set as source under purchase consignment, otherwise the
                                    // customer consignment store as target.
                                    if (konsignation && urprungbelegTyp != BelegTyp.Verbrauchsmeldung)
                                    {
                                        if (EinkaufKonsignation)
                                        {
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else
                                        {
                                            lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        }

                                        this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Rücknahme);
                                    }
                                    else
                                    {
                                        this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Rücknahme);
                                    }

                                    // A sales-consigned object from a take-back order, with
                                    // neither a picking slip nor a put-away document, also gets a
                                    // Bestellt entry at the customer consignment store. Its target
                                    // bin is left on that store afterwards.
                                    if (lag.VerkaufKonsignation &&
                                        BelegTypen.IstRücknahmeauftrag(UrsprungbelegTyp) &&
                                        RüstscheinErzeugen == false && EinlagerungErzeugen == false)
                                    {
                                        lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Bestellt, false);
                                    }
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Rücknahmeeinlagerung &&
                                     (BelegTypen.IstRücknahmeauftrag(UrsprungbelegTyp) || UrsprungbelegTyp == BelegTyp.GutschriftVK) &&
                                     RüstscheinErzeugen == false)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A take-back put-away without a picking slip creates Bestellt
                                    // at the customer consignment store for sales-consigned
                                    // objects. The target bin is swapped for the call and then
                                    // restored.
                                    if (lag.VerkaufKonsignation)
                                    {
                                        var platz = lag.LagerPlatz;
                                        lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Bestellt, false);
                                        lag.LagerPlatz = platz;
                                    }
                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Bestellung)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // An order to a supplier creates Bestellt for a positive
                                    // quantity and Verfügt for a negative one. The goods receipt
                                    // branch above releases the same types.
                                    this.Lagerplanung_Erstellen_2T_rdy(lag, lag.Menge >= 0.0M ? LagerplanungsTyp.Bestellt : LagerplanungsTyp.Verfügt, false);
                                }

                            }
                            else if (AktuellbelegTyp == BelegTyp.Auftrag)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A customer order creates the sales planning type for a
                                    // positive quantity and Bestellt for a negative one.
                                    this.Lagerplanung_Erstellen_2T_rdy(lag, lag.Menge >= 0.0M ? nLpTyp : LagerplanungsTyp.Bestellt, false);
                                }

                            }
                            // Rücknahmeauftrag
                            else if (BelegTypen.IstRücknahmeauftrag(AktuellbelegTyp))
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A take-back order under consignment targets the customer
                                    // consignment store. Unless the predecessor's document is a
                                    // Verbrauchsmeldung, it first releases the order's entry there
                                    // and then creates Rücknahme. The target bin is restored
                                    // afterwards. Without consignment only Rücknahme is created.
                                    if (konsignation)
                                    {
                                        var platz = lag.LagerPlatz;
                                        lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);

                                        if (VorgängerPosition.Beleg.BelegTyp != BelegTyp.Verbrauchsmeldung)
                                        {
                                            lag.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, nLpTyp);
                                        }
                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Rücknahme, false);
                                        lag.LagerPlatz = platz;
                                    }
                                    else
                                    {
                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Rücknahme, false);
                                    }

                                }

                            }

                                // Rückgabeauftrag
                            else if (BelegTypen.IstRückgabeauftrag(AktuellbelegTyp))
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A return order without consignment creates Rückgabe after a
                                    // goods receipt or an incoming invoice. The target is the
                                    // goods-receipt default bin (receipt with put-away), or else
                                    // this position's target bin or the document default. Other
                                    // origins get no entry.
                                    if (!konsignation)
                                    {
                                        if (UrsprungbelegTyp == BelegTyp.Wareneingang)
                                        {
                                            lag.LagerPlatz = EinlagerungErzeugen ? LagerManager.GetWareneingangsLagerDefaultPlatz() : zielLager ?? beleg.DefaultLagerplatz;
                                        }
                                        else if (UrsprungbelegTyp == BelegTyp.Eingangsrechnung)
                                        {
                                            lag.LagerPlatz = zielLager ?? beleg.DefaultLagerplatz;
                                        }
                                        else
                                        {
                                            continue;
                                        }

                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Rückgabe, false);
                                    }
                                    else if (UrsprungbelegTyp == BelegTyp.VerbrauchsmeldungLKL ||
                                             UrsprungbelegTyp == BelegTyp.Eingangsrechnung ||
                                             UrsprungbelegTyp == BelegTyp.Wareneingang)
                                    {
                                        // A consigned return after an Eingangsrechnung or
                                        // VerbrauchsmeldungLKL targets the supplier consignment
                                        // store, and after a goods receipt the goods-receipt
                                        // default bin. Other origins create no entry.
                                        lag.LagerPlatz = (UrsprungbelegTyp == BelegTyp.Eingangsrechnung || UrsprungbelegTyp == BelegTyp.VerbrauchsmeldungLKL)
                                            ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager)
                                            : LagerManager.GetWareneingangsLagerDefaultPlatz();

                                        this.Lagerplanung_Erstellen_2T_rdy(lag, LagerplanungsTyp.Rückgabe, false);
                                    }

                                }
                            }
                            else if (AktuellbelegTyp == BelegTyp.Servicerechnung)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A service invoice releases Rücknahme when it follows a
                                    // take-back order, and the sales planning type otherwise.
                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, BelegTypen.IstRücknahmeauftrag(UrsprungbelegTyp) ? LagerplanungsTyp.Rücknahme : nLpTyp);
                                }

                            }
                            else if (AktuellbelegTyp == BelegTyp.Einlagerung)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // For a consigned put-away, the source follows the origin two
                                    // steps back: the supplier consignment store after an
                                    // Eingangsrechnung or VerbrauchsmeldungLKL, and otherwise the
                                    // goods-receipt default bin.
                                    if (konsignation)
                                    {
                                        switch (urprungbelegTyp)
                                        {
                                            case BelegTyp.Eingangsrechnung:
                                            case BelegTyp.VerbrauchsmeldungLKL:
                                                lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(
                                                    LagerTyp.Lieferantenkonsignationslager);
                                                break;
                                            default:
                                                lag.UrsprungsLagerPlatz =
                                                    LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                break;
                                        }
                                    }

                                    // Both branches assign TempTyp: Verfügt for a Liefergutschrift
                                    // planning object, Rückgabe after a return order, and Bestellt
                                    // otherwise.
                                    LagerplanungsTyp TempTyp = null;
                                    if (lag.LagerplanungsObjekt != null && lag.LagerplanungsObjekt.Positionstyp == PositionsTyp.Liefergutschrift)
                                        TempTyp = LagerplanungsTyp.Verfügt;
                                    else
                                    {
                                        TempTyp = BelegTypen.IstRückgabeauftrag(UrsprungbelegTyp) ? LagerplanungsTyp.Rückgabe : LagerplanungsTyp.Bestellt;
                                    }

                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, TempTyp);
                                }
                            }
                            else if (konsignation &&
                                     AktuellbelegTyp == BelegTyp.Verbrauchsmeldung &&
                                     UrsprungbelegTyp == BelegTyp.Ausgangsrechnung)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A consigned consumption report after an outgoing invoice
                                    // releases the sales planning entry at the customer
                                    // consignment store.
                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, nLpTyp);
                                }

                            }
                            else if (konsignation &&
                                     AktuellbelegTyp == BelegTyp.Eingangsrechnung &&
                                     UrsprungbelegTyp == BelegTyp.Wareneingang)
                            {
                                foreach (ArtikelObjekt lag in lagerobjekte)
                                {
                                    // A consigned incoming invoice after a goods receipt releases
                                    // Bestellt at the supplier consignment store.
                                    lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                    this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                }

                            }
                            else if (AktuellbelegTyp == BelegTyp.Rückrechnung)
                            {
                                // On a return invoice, ordered entries at the customer consignment
                                // store are released only for sales consignment objects, and only
                                // when the origin is a take-back put-away, or a credit note with neither
                                // a put-away document nor a picking slip.
                                if (UrsprungbelegTyp == BelegTyp.Rücknahmeeinlagerung || (UrsprungbelegTyp == BelegTyp.GutschriftVK && EinlagerungErzeugen == false && RüstscheinErzeugen == false))
                                {
                                    foreach (ArtikelObjekt lag in lagerobjekte)
                                    {
                                        if (lag.VerkaufKonsignation)
                                        {
                                            lag.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            this.Lagerplanung_Rückgängig_2T_rdy(lag, LagerplanungsTyp.Bestellt);
                                        }
                                    }
                                }
                            }

                            // This check runs for every planning pass, after the branches above.
                            // It applies to a goods receipt with a positive unit price, ArtikelID
                            // above 1, and an article whose inventory value is zero with no
                            // inventurvariante row for the variant. The query is built by
                            // formatting the numeric ArtikelID into the SQL text.
                            if (AktuellbelegTyp == BelegTyp.Wareneingang &&
                                 this.einzelpreis > 0.0M && this.ArtikelID > 1 && this.Artikel.Inventurwert == 0.0M &&
                                 dbConn.getScalar(String.Format("SELECT InventurVarianteID FROM inventurvariante WHERE VariantenID={0} LIMIT 1", ArtikelID)) == null)
                            {
                                // The variant is loaded uncached and its base article put into
                                // edit mode. The finally block leaves edit mode whenever it was
                                // entered.
                                var variante = Variante.LoadNoCache(ArtikelID);
                                Basisartikel ba = null;
                                try
                                {
                                    ba = variante.BasisArtikel;
                                    ba.QueryEditmode();

                                    if (Lieferantenartikel == null)
                                    {
                                        // With the sales unit selected, the unit price is
                                        // multiplied by VKMenge. Otherwise the price is converted
                                        // from the purchase quantity to stock units and then
                                        // scaled. Example: price 12, EKMenge 6, factor 1 and
                                        // VKMenge 1 give 12 / 6 / 1 * 1 = 2.
                                        if (bVerkaufseinheitAusgewählt == true)
                                        {
                                            variante.Inventurwert = einzelpreis * ba.VKMenge;
                                        }
                                        else
                                        {
                                            variante.Inventurwert = einzelpreis / ba.EKMenge /
                                                                    ba.FaktorEkZuLagerZurBerechnung * ba.VKMenge;
                                        }
                                    }
                                    else
                                    {
                                        if (bVerkaufseinheitAusgewählt == true)
                                        {
                                            variante.Inventurwert = einzelpreis * ba.VKMenge;
                                        }
                                        else
                                        {
                                            // With a supplier article, its MengeProPreis and
                                            // factor replace the base article's. Example: price
                                            // 30, MengeProPreis 10, factor 3 and VKMenge 2 give 30
                                            // / 10 / 3 * 2 = 2.
                                            variante.Inventurwert = einzelpreis / Lieferantenartikel.MengeProPreis /
                                                                    Lieferantenartikel.FaktorEkZuLagerZurBerechnung *
                                                                    ba.VKMenge;
                                        }
                                    }
                                    variante.Save();
                                }
                                catch { }
                                finally
                                {
                                    if (ba != null && ba.Editiermodus)
                                    {
                                        ba.LeaveEditmode();
                                    }
                                }
                            }
                        }
                    }
                }
                // The flag is set before the commit, so it belongs to the same transaction as the
                // bookings. It is also set when nothing was booked, for example for an empty
                // object list.
                SetLagerBebucht_(true);
                tr.Commit();
            }
            catch (Exception)
            {
                // The transaction, if one was opened, is rolled back. throw; rethrows the original
                // exception with its stack trace, so callers see the message from inside the
                // bookings, such as the negative-quantity rejection.
                tr?.Rollback();
                throw;
            }
            finally
            {
                // This runs on every exit, including after a rollback: clearing is allowed again
                // and the packaging assignments are cleared.
                GebindeObjektZuordnungen.CanClear = true;
                GebindeObjektZuordnungen.Clear();
            }
        }
    }
}
