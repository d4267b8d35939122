/*
 * Reverses the stock bookings and the stock planning that a follow-up document line made, choosing
 * each step from the chain of document types behind the line. LagerUpdatenRückgängig first works
 * out whether Kardex syncing and consignment apply. Then, only for a line still marked as booked,
 * it opens one transaction and gets the line's article objects. A booking pass sets origin and
 * target places on each article object and calls Lagerverwaltung to book in, book out or transfer,
 * mostly with Option.Rückgängig. A planning pass then reuses the same article objects, with the
 * places the booking pass left on them, to create or reverse planning through
 * Lagerplanung_Erstellen_2T_rdy and Lagerplanung_Rückgängig_2T_rdy. Finally the booked flag is
 * cleared and the transaction committed; any exception is logged, rolled back and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using Daten;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Serials;
using WaWi.ImportExport.Kardex;
using WawiEinrichtung = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Belege.Base
{
    public partial class FolgeArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
    {
        /// <summary>
        /// Lagerbuchung turns the booking pass on and Lagerplanung turns the planning pass on. With
        /// both set, they run in that order inside one transaction. Whichever passes are off, a
        /// booked line still has its booked flag cleared and committed when no exception occurs. A
        /// call with both flags false therefore only resets the flag.
        /// </summary>
        private bool LagerUpdatenRückgängig(bool Lagerbuchung, bool Lagerplanung)
        {
            bool ChangeDone = false;

            // Lines with neither article nor bill of materials have nothing to reverse, so the
            // method returns without opening a transaction.
            if (Artikel == null && Stückliste == null)
            {
                return ChangeDone;
            }

            // Kardex is passed to every Lagerverwaltung call in the booking pass. When
            // MsSQLEinrichtung.KardexMöglich is off, it stays false and no setup object is created
            // for the current user.
            bool Kardex = false;
            if (MsSQLEinrichtung.KardexMöglich)
            {
                MsSQLEinrichtung KardexObjekt = new MsSQLEinrichtung(User.Current);
                // Kardex syncing is used only when the setup is complete, automatic sync is on,
                // the Kardex place is one of this line's places or the article default, and stock
                // booking is not handled by the setup itself.
                Kardex = KardexObjekt.Vollständig && KardexObjekt.AutomatischerAbgleich && (KardexObjekt.Lagerplatz == Ausgangslager || KardexObjekt.Lagerplatz == ZielLager || Artikel != null && Artikel.DefaultLager == KardexObjekt.Lagerplatz) && !MsSQLEinrichtung.LagerBuchen;
            }

            // Consignment applies only on the matching side: purchase consignment on purchase
            // documents, sales consignment on sales documents.
            bool konsignationBeleg = EinkaufKonsignation && BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) || VerkaufKonsignation && BelegTypen.IstVerkaufbeleg(beleg.BelegTyp);

            // Declared outside the try block so the catch can roll it back. It stays null for an
            // unbooked line and for a failure before BeginTransaction_OBSOLETE returns.
            IDbTransaction transaction = null;

            try
            {
                // The ordering position is read once here. It supplies the provision partner, its
                // EinlagerungErzeugen flag on goods receipts and credit notes, and
                // PositionReservieren in the planning pass. The chaotic-storage tests further down
                // read BestellungsPosition again directly for its ZielLager.
                BasisArtikelPosition Bestellung = BestellungsPosition;

                // Everything below, including clearing the booked flag, runs inside one
                // transaction. A line that is not booked is left untouched.
                if (Lagerbebucht)
                {
                    transaction = dbConn.BeginTransaction_OBSOLETE();
                    // An empty article list skips both booking and planning, but the booked flag
                    // is still cleared and committed.
                    List<ArtikelObjekt> ArtikelIDListe = Belege.PositionsArtikelIDListe(this);
                    // The local copy shadows the property of the same name. The chain is followed
                    // back at most three steps: the predecessor, the predecessor's predecessor,
                    // and one step beyond that.
                    IArtikelPosition VorgängerPosition = this.VorgängerPosition;
                    // VorVorgängerPosition is null when the predecessor has no predecessor of its
                    // own, and then both older types below become BelegTyp.Unknown.
                    IArtikelPosition VorVorgängerPosition = VorgängerPosition?.VorgängerPosition;
                    // For example, a goods receipt whose predecessor is an order with no earlier
                    // position gives AktuellerBelegTyp Wareneingang and VorgängerBelegTyp
                    // Bestellung, and BelegTyp.Unknown for both UrsprungsbelegTyp and
                    // ErsterBelegTyp.
                    BelegTyp AktuellerBelegTyp = beleg.BelegTyp;
                    BelegTyp VorgängerBelegTyp = VorgängerPosition.Beleg.BelegTyp;
                    // Types further back in the chain default to Keiner when the chain is shorter,
                    // so comparisons against them simply fail.
                    BelegTyp UrsprungsbelegTyp = VorVorgängerPosition?.Beleg.BelegTyp ?? BelegTyp.Unknown;
                    // ErsterBelegTyp is read only by the goods-return branches. They look up to
                    // three steps back for an Einlagerung in the chain.
                    BelegTyp ErsterBelegTyp = VorVorgängerPosition?.VorgängerPosition?.Beleg.BelegTyp ?? BelegTyp.Unknown;
                    // Counts reversals of the supplier consumption report in this call. Only its
                    // comparison with zero is used, so the report block runs for the first article
                    // object that reaches it and is skipped for every later one.
                    int verbrauchtemsldg = 0;
                    // Declared outside the list check but read only inside it, by the planning
                    // condition. With an empty article list, the planning pass does not run at
                    // all.
                    bool LagerGebucht = false;
                    if (ArtikelIDListe.Count > 0)
                    {
                        // One movement object serves every booking call for this line. Settings
                        // made on it inside the loop, such as the two-stage purchase flags, stay
                        // on it for the article objects that follow.
                        Bewegungsobjekt Bewegung = GetBewegungsObjekt();
                        Bewegung.ArtPos = this;
                        // The movement records the predecessor type as its source, not the type of
                        // this document.
                        Bewegung.UrsprungsbelegTyp = VorgängerBelegTyp;
                        // Delivery notes of provision-type lines book against the partner of the
                        // ordering document instead of the document's own partner.
                        Geschäftspartner.Geschäftspartner Partner = AktuellerBelegTyp == BelegTyp.Lieferschein && PositionsTyp == PositionsTyp.Beistellung ? Bestellung.Beleg.Geschäftspartner : beleg.Geschäftspartner;
                        // Assumed booked until an unhandled document type turns it off. The flag
                        // decides whether planning is restored below.
                        LagerGebucht = true;

                        // LagerGebucht was set to true just above. With Lagerbuchung false, it
                        // stays true, and the planning pass below proceeds as if the stock had
                        // been booked.
                        if (Lagerbuchung)
                        {
                            // Each article object takes one branch, chosen first by the sign of
                            // its quantity and then by the current and predecessor document types.
                            // A branch sets LagerPlatz (the target) or UrsprungsLagerPlatz (the
                            // origin) on the object and then calls a Lagerverwaltung method. Some
                            // combinations make no call. Places changed here stay on the object
                            // for the planning pass, unless a branch restores them.
                            foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                            {
                                // Articles without stock keeping have no stock to reverse, but
                                // planning below still runs for them.
                                if (!ArtikelObjekt.BasisArtikel.Bestandführung)
                                {
                                    continue;
                                }

                                // The negative and non-negative cases choose different movements
                                // per document type. Only negative quantities are flipped here.
                                if (ArtikelObjekt.Menge < decimal.Zero)
                                {
                                    // Only the sign flip is guarded here. An exception from a
                                    // booking call still reaches the outer catch, after the
                                    // finally block has restored the sign.
                                    try
                                    {
                                        // A negative line quantity is turned positive for the
                                        // booking calls, so each reversal below runs as the
                                        // opposite movement of the positive case. For example, a
                                        // goods receipt line of -5 is reversed as a 5-unit
                                        // outbound or transfer, never as an inbound of -5.
                                        ArtikelObjekt.Menge = decimal.Negate(ArtikelObjekt.Menge);
                                        // On a negative goods receipt whose predecessor is an
                                        // Umlagerung, no call is made at all, yet LagerGebucht
                                        // stays true and planning can still be restored.
                                        if (AktuellerBelegTyp == BelegTyp.Wareneingang)
                                        {
                                            if (VorgängerBelegTyp != BelegTyp.Umlagerung)
                                            {
                                                // Only Artikel lines are moved to the goods-out
                                                // default place. Other position types keep the place
                                                // already on the object.
                                                if (PositionsTyp == PositionsTyp.Artikel)
                                                {
                                                    ArtikelObjekt.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                                }
                                                // The field einlagerung_Erzeugen chooses a reversed
                                                // transfer when set and a reversed outbound booking
                                                // otherwise. The Fertigmeldung branch below makes
                                                // the same choice without changing any place.
                                                if (einlagerung_Erzeugen)
                                                {
                                                    Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                                }
                                                else
                                                {
                                                    Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                                }
                                            }
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Fertigmeldung)
                                        {
                                            if (einlagerung_Erzeugen)
                                            {
                                                Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                            }
                                            else
                                            {
                                                Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                            }
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Einlagerung || AktuellerBelegTyp == BelegTyp.Entnahmeschein)
                                        {
                                            // Here the origin place becomes the goods-out default
                                            // for Artikel lines, rather than the target, before
                                            // the reversed outbound booking.
                                            if (PositionsTyp == PositionsTyp.Artikel)
                                            {
                                                ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                            }
                                            Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Rüstschein)
                                        {
                                            // A negative picking slip is reversed as an inbound
                                            // booking. Artikel lines are sent to the goods-in
                                            // default place.
                                            if (PositionsTyp == PositionsTyp.Artikel)
                                            {
                                                ArtikelObjekt.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                            }
                                            Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Umlagerungsschein || AktuellerBelegTyp == BelegTyp.Umlagerung)
                                        {
                                            // Negative transfer documents are reversed with the
                                            // places already on the object, unchanged.
                                            Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Lieferschein)
                                        {
                                            // A negative delivery note after a picking slip is
                                            // reversed as a transfer, and Artikel lines take the
                                            // goods-in default place as origin. After any other
                                            // predecessor it is reversed as an inbound booking.
                                            if (VorgängerBelegTyp == BelegTyp.Rüstschein)
                                            {
                                                if (PositionsTyp == PositionsTyp.Artikel)
                                                {
                                                    ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                }
                                                Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                            }
                                            else
                                            {
                                                Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                            }
                                        }
                                        else
                                        {
                                            // A document type with no reversal rule for negative
                                            // quantities marks the line as not booked, which can
                                            // keep planning from being restored below.
                                            LagerGebucht = false;
                                        }
                                    }
                                    finally
                                    {
                                        // Runs even when a booking call throws, so the quantity on
                                        // the shared ArtikelObjekt goes back to its original
                                        // negative sign. Without it, the planning pass below and
                                        // any later caller would see the flipped sign.
                                        ArtikelObjekt.Menge = decimal.Negate(ArtikelObjekt.Menge);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Wareneingang)
                                {
                                    // From here on, quantities are zero or positive. A goods
                                    // receipt whose predecessor is a transfer is reversed as a
                                    // transfer, with no purchase data.
                                    if (VorgängerBelegTyp == BelegTyp.Umlagerung)
                                    {
                                        Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else
                                    {
                                        // Article lines were received on the goods-in place
                                        // only when the order created a put-away. Reversing must
                                        // take them from there.
                                        if (PositionsTyp == PositionsTyp.Artikel && Bestellung.EinlagerungErzeugen)
                                        {
                                            // This applies only when the ordering position created
                                            // a put-away. The consignment check that follows can
                                            // still replace this place.
                                            ArtikelObjekt.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                        }
                                        // For consignment receipts after an order or a goods
                                        // return, the place set just above is overwritten. The
                                        // choice uses this line's own EinlagerungErzeugen, not the
                                        // ordering position's.
                                        if (konsignationBeleg && (VorgängerBelegTyp == BelegTyp.Bestellung || VorgängerBelegTyp == BelegTyp.Warenrückgabe))
                                        {
                                            // Consignment receipts came in on the goods-in place
                                            // when a put-away follows, or otherwise directly on
                                            // the supplier consignment place.
                                            ArtikelObjekt.LagerPlatz = EinlagerungErzeugen ? LagerManager.GetWareneingangsLagerDefaultPlatz() : LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }

                                        // The purchase data carry the line's net unit purchase
                                        // price and the article object's purchase factor ID. The
                                        // purchase date is looked up only when the object is not
                                        // yet tied to a stock object.
                                        EinkaufDaten EinkaufsDaten = new EinkaufDaten(EinzelNettoEKP, ArtikelObjekt.EKFaktorID);
                                        if (ArtikelObjekt.LagerObjekt == null)
                                        {
                                            try
                                            {
                                                // The first branch of the union returns the
                                                // belegdatum itself when a stock object with that
                                                // exact purchase date exists on this place for this
                                                // supplier; otherwise the outer LIMIT 1 falls back
                                                // to the newest purchase date found there. The
                                                // reversal then removes stock carrying the matching
                                                // purchase date.
                                                object Einkaufsdatum = dbConn.getScalar(string.Format("SELECT dateEinkauf FROM (SELECT dateEinkauf FROM lagereinzelobjekte WHERE VariantenID={0} AND LagerPlatzID={1} AND LieferantID={2} AND dateEinkauf={3} UNION ALL SELECT dateEinkauf FROM lagereinzelobjekte WHERE VariantenID={0} AND LagerPlatzID={1} AND LieferantID={2} ORDER BY 1 DESC LIMIT 18446744073709551615) a LIMIT 1", ArtikelObjekt.ArtikelID, ArtikelObjekt.LagerPlatz.ID, Partner.ID, DbTools.DateToDBValue(beleg.BelegDatum)));
                                                // A null result means no stock object matches, and
                                                // the document date is used instead.
                                                EinkaufsDaten.EinkaufDatum = Einkaufsdatum == null ? beleg.BelegDatum : new ZephirDate(Convert.ToDateTime(Einkaufsdatum));
                                            }
                                            catch
                                            {
                                                // Any failure of the lookup or of the date
                                                // conversion falls back to the document date, so the
                                                // reversal still goes ahead.
                                                EinkaufsDaten.EinkaufDatum = beleg.BelegDatum;
                                            }
                                        }

                                        // Purchase reversals are booked as two-stage purchase
                                        // movements on the shared movement object. Every later
                                        // call in this loop reuses the same object with these
                                        // settings.
                                        Bewegung.Stages = 2;
                                        Bewegung.Einkauf = true;
                                        try
                                        {
                                            Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, EinkaufsDaten, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        }
                                        catch (LagerbestandWirdNegativException)
                                        {
                                            // If the reversal would make stock negative for the
                                            // given price and date, it is retried once with EKP
                                            // set to zero and no purchase date. A second failure
                                            // is not caught here. It reaches the outer catch,
                                            // which rolls back the whole line.
                                            EinkaufsDaten.EKP = default(decimal);
                                            EinkaufsDaten.EinkaufDatum = null;
                                            Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, EinkaufsDaten, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        }
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Lieferschein || AktuellerBelegTyp == BelegTyp.Warenrückgabe || AktuellerBelegTyp == BelegTyp.Warenausgang || AktuellerBelegTyp == BelegTyp.EinkaufWarenausgang || AktuellerBelegTyp == BelegTyp.Ausgangsrechnung && !konsignationBeleg)
                                {
                                    // Article lines that went through a picking slip or a
                                    // delivery note sit on the goods-out place.
                                    if (PositionsTyp == PositionsTyp.Artikel && (VorgängerBelegTyp == BelegTyp.Rüstschein || VorgängerBelegTyp == BelegTyp.RüstscheinWR || VorgängerBelegTyp == BelegTyp.Lieferschein))
                                    {
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                    }

                                    // Consignment lines also enter the enclosing branch, because
                                    // its !konsignationBeleg binds only to the Ausgangsrechnung
                                    // test. The consignment cases that follow depend on this. A
                                    // consignment delivery note after an order or a return
                                    // put-away is reversed as a transfer between the chosen origin
                                    // and the customer consignment place.
                                    if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Lieferschein && (VorgängerBelegTyp == BelegTyp.Auftrag || VorgängerBelegTyp == BelegTyp.Rücknahmeeinlagerung))
                                    {
                                        // Under purchase consignment, the origin is the supplier
                                        // consignment place. Otherwise an origin place already on
                                        // the object is kept as it is.
                                        if (EinkaufKonsignation)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else if (ArtikelObjekt.UrsprungsLagerPlatz is null)
                                        {
                                            // With no origin place set, the article default place
                                            // is used, then the document default place.
                                            ArtikelObjekt.UrsprungsLagerPlatz = ArtikelObjekt.Artikel?.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager;
                                        }
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.Rüstschein)
                                    {
                                        // After a picking slip, the reversed transfer runs between
                                        // the Warenausgangslager default place and the customer
                                        // consignment place. No other places on the object are
                                        // used.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.GutschriftVK)
                                    {
                                        // Under purchase consignment, the origin is the supplier
                                        // consignment place. Otherwise EinlagerungErzeugen chooses
                                        // goods-in; failing that, the existing origin, then the
                                        // article default, then the document default are tried in
                                        // that order. For example, with no put-away, no origin and
                                        // an article default place, that default becomes the
                                        // origin.
                                        if (EinkaufKonsignation)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = EinlagerungErzeugen ? LagerManager.GetWareneingangsLagerDefaultPlatz() : ArtikelObjekt.UrsprungsLagerPlatz ?? (ArtikelObjekt.Artikel?.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager);
                                        }
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.Fertigmeldung)
                                    {
                                        // A delivery after a completion report is reversed with a
                                        // normal inbound booking, not with the reversal option.
                                        Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Normal, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Warenrückgabe && BelegTypen.IstRückgabeauftrag(VorgängerBelegTyp))
                                    {
                                        // Consignment goods returns after a return order are
                                        // reversed as an outbound booking from the supplier
                                        // consignment place.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (!konsignationBeleg && AktuellerBelegTyp == BelegTyp.Warenrückgabe && BelegTypen.IstRückgabeauftrag(VorgängerBelegTyp))
                                    {
                                        // With a put-away, the origin depends on whether an
                                        // Einlagerung appears two or three steps back, or on a
                                        // supplier complaint as predecessor. When neither holds,
                                        // the origin is left as it is, even when it is null.
                                        if (EinlagerungErzeugen)
                                        {
                                            if (UrsprungsbelegTyp == BelegTyp.Einlagerung || ErsterBelegTyp == BelegTyp.Einlagerung)
                                            {
                                                // With chaotic storage and the chaotic default as
                                                // target, the stock is taken from this line's target
                                                // place. Otherwise the origin place stays unchanged.
                                                ArtikelObjekt.UrsprungsLagerPlatz = WawiEinrichtung.ChaotischeLagerführung && BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz() ? zielLager : ArtikelObjekt.UrsprungsLagerPlatz;
                                            }
                                            else if (VorgängerBelegTyp == BelegTyp.Lieferantenreklamation)
                                            {
                                                // The origin place must be used as given, since the
                                                // goods sit on the goods-in place after a supplier
                                                // complaint.
                                                ArtikelObjekt.UrsprungslagerplatzVerwenden = true;
                                                ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                            }
                                        }
                                        else if (ArtikelObjekt.UrsprungsLagerPlatz is null)
                                        {
                                            // Without a put-away, a missing origin falls back to
                                            // the document default place before the outbound
                                            // booking.
                                            ArtikelObjekt.UrsprungsLagerPlatz = beleg.DefaultLagerplatz;
                                        }
                                        Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (AktuellerBelegTyp == BelegTyp.Warenrückgabe && VorgängerBelegTyp == BelegTyp.RüstscheinWR && WawiEinrichtung.ChaotischeLagerführung && BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz())
                                    {
                                        // This chaotic-storage case must stay ahead of the next
                                        // branch. That branch has the same condition without the
                                        // chaotic-storage test and would otherwise catch this
                                        // case. Here the stock is booked out from the goods-out
                                        // default place.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                        Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (AktuellerBelegTyp == BelegTyp.Warenrückgabe && VorgängerBelegTyp == BelegTyp.RüstscheinWR)
                                    {
                                        // The stock goes back onto the target place recorded on
                                        // the return picking slip.
                                        ArtikelObjekt.LagerPlatz = VorgängerPosition.ZielLager;
                                        // This inbound booking uses Option.Normal rather than the
                                        // reversal option, in the same way as the delivery after a
                                        // completion report.
                                        Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Normal, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                    else if (AktuellerBelegTyp == BelegTyp.Lieferschein)
                                    {
                                        // The delivery note moved the goods to the goods-out place;
                                        // after a picking slip they were there already.
                                        if (VorgängerBelegTyp != BelegTyp.Rüstschein)
                                        {
                                            // Only Artikel lines move their target to the
                                            // goods-out default. When the predecessor is a picking
                                            // slip, none of this runs: nothing is booked and
                                            // LagerGebucht stays true.
                                            if (PositionsTyp == PositionsTyp.Artikel)
                                            {
                                                ArtikelObjekt.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                            }
                                            Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        }
                                    }
                                    else
                                    {
                                        // The remaining types in this group are reversed as an
                                        // outbound booking with the places already on the object.
                                        // These include Warenausgang, EinkaufWarenausgang,
                                        // non-consignment Ausgangsrechnung, and goods returns
                                        // whose predecessor matched no case above.
                                        Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.GutschriftVK || AktuellerBelegTyp == BelegTyp.Fertigmeldung)
                                {
                                    // For Artikel credit notes whose ordering position created a
                                    // put-away, the goods-in default place becomes the target
                                    // before any consignment handling.
                                    if (PositionsTyp == PositionsTyp.Artikel && AktuellerBelegTyp == BelegTyp.GutschriftVK && Bestellung.EinlagerungErzeugen)
                                    {
                                        ArtikelObjekt.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                    }
                                    // Consignment returns are transferred back to the customer
                                    // consignment place, except those that came from a consumption
                                    // report.
                                    if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.GutschriftVK && UrsprungsbelegTyp != BelegTyp.Verbrauchsmeldung)
                                    {
                                        // Under purchase consignment, the origin is goods-in when
                                        // this line generated a put-away, and the supplier
                                        // consignment place otherwise.
                                        if (EinkaufKonsignation)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = EinlagerungErzeugen ? LagerManager.GetWareneingangsLagerDefaultPlatz() : LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else
                                        {
                                            // Without purchase consignment, a generated put-away
                                            // gives goods-in. Otherwise the existing origin, the
                                            // article default when both article and default exist,
                                            // and finally the document default are tried.
                                            ArtikelObjekt.UrsprungsLagerPlatz = EinlagerungErzeugen ? LagerManager.GetWareneingangsLagerDefaultPlatz() : ArtikelObjekt.UrsprungsLagerPlatz ?? (ArtikelObjekt.Artikel == null || ArtikelObjekt.Artikel.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager);
                                        }
                                        // The transfer needs the customer consignment place as its
                                        // target, but the article object is reused by the planning
                                        // pass. The original place is therefore put back
                                        // afterwards.
                                        LagerPlatz LagerplatzOriginal = ArtikelObjekt.LagerPlatz;
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        // Unlike most reversals here, this transfer uses
                                        // Option.Normal.
                                        Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Normal, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                        ArtikelObjekt.LagerPlatz = LagerplatzOriginal;
                                    }
                                    else
                                    {
                                        // Non-consignment credit notes, consignment credit notes
                                        // traced to a consumption report, and completion reports
                                        // are reversed as an inbound booking on the places already
                                        // set.
                                        Lagerverwaltung.Ein_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Einlagerung || AktuellerBelegTyp == BelegTyp.Rücknahmeeinlagerung || AktuellerBelegTyp == BelegTyp.Entnahmeschein || AktuellerBelegTyp == BelegTyp.Umlagerung || AktuellerBelegTyp == BelegTyp.Umlagerungsschein || AktuellerBelegTyp == BelegTyp.RüstscheinWR || AktuellerBelegTyp == BelegTyp.Rüstschein)
                                {
                                    // Article lines pass through the goods-out or goods-in
                                    // default places on the moving side.
                                    if (PositionsTyp == PositionsTyp.Artikel)
                                    {
                                        // Both kinds of picking slip move the target to the
                                        // goods-out default. Put-away and return put-away move the
                                        // origin to goods-in. The other transfer types keep their
                                        // places at this step.
                                        if (AktuellerBelegTyp == BelegTyp.Rüstschein || AktuellerBelegTyp == BelegTyp.RüstscheinWR)
                                        {
                                            ArtikelObjekt.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Einlagerung || AktuellerBelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                        }
                                    }

                                    // Sales consignment picking moves stock from the supplier
                                    // consignment place or the normal place to goods-out, and its
                                    // reversal goes the opposite way.
                                    if (AktuellerBelegTyp == BelegTyp.Rüstschein && (VorgängerBelegTyp == BelegTyp.Auftrag || VorgängerBelegTyp == BelegTyp.GutschriftVK) && ArtikelObjekt.VerkaufKonsignation)
                                    {
                                        // For example, a sales-consignment picking slip after a
                                        // credit note with a generated put-away takes goods-in as
                                        // origin. When purchase consignment also applies, the
                                        // supplier consignment place takes precedence.
                                        if (EinkaufKonsignation)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = EinlagerungErzeugen && VorgängerBelegTyp == BelegTyp.GutschriftVK ? LagerManager.GetWareneingangsLagerDefaultPlatz() : ArtikelObjekt.UrsprungsLagerPlatz ?? (ArtikelObjekt.Artikel?.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager);
                                        }
                                        // For both kinds of consignment, the target is the
                                        // Warenausgangslager default place.
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                                    }
                                    else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Rücknahmeeinlagerung && VorgängerBelegTyp == BelegTyp.GutschriftVK)
                                    {
                                        // A consignment return put-away after a credit note is
                                        // reversed between goods-in and a target. The target is
                                        // the supplier consignment place under purchase
                                        // consignment; otherwise it is the existing target, or the
                                        // document default when none is set.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                        if (EinkaufKonsignation)
                                        {
                                            ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else if (ArtikelObjekt.LagerPlatz is null)
                                        {
                                            ArtikelObjekt.LagerPlatz = beleg.DefaultLagerplatz;
                                        }
                                    }
                                    else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Rüstschein && VorgängerBelegTyp == BelegTyp.Rücknahmeeinlagerung)
                                    {
                                        // The origin is the supplier consignment place under
                                        // purchase consignment, and otherwise the existing origin
                                        // or the document default. The target is the
                                        // Warenausgangslager default.
                                        ArtikelObjekt.UrsprungsLagerPlatz = EinkaufKonsignation ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : ArtikelObjekt.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Warenausgangslager);
                                    }
                                    else if (AktuellerBelegTyp == BelegTyp.RüstscheinWR && BelegTypen.IstRückgabeauftrag(VorgängerBelegTyp))
                                    {
                                        // A return picking slip after a return order always
                                        // targets goods-out here. The origin then follows the
                                        // put-away flag, consignment and the predecessor type.
                                        ArtikelObjekt.LagerPlatz = LagerManager.GetWarenausgangsLagerDefaultPlatz();
                                        if (EinlagerungErzeugen)
                                        {
                                            if (konsignationBeleg)
                                            {
                                                // Returns that came from put-away or supplier
                                                // consumption take stock from the supplier
                                                // consignment place. Others take it from goods-in.
                                                ArtikelObjekt.UrsprungsLagerPlatz = UrsprungsbelegTyp == BelegTyp.Einlagerung || UrsprungsbelegTyp == BelegTyp.VerbrauchsmeldungLKL ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : LagerManager.GetWareneingangsLagerDefaultPlatz();
                                            }
                                            else if (UrsprungsbelegTyp == BelegTyp.Einlagerung)
                                            {
                                                // Non-consignment returns traced to an Einlagerung
                                                // use this line's zielLager under chaotic storage,
                                                // when the ordered target is the chaotic default.
                                                // Otherwise they use the existing origin, or the
                                                // document default when none is set.
                                                ArtikelObjekt.UrsprungsLagerPlatz = WawiEinrichtung.ChaotischeLagerführung && BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz() ? zielLager : ArtikelObjekt.UrsprungsLagerPlatz ?? beleg.DefaultLagerplatz;
                                            }
                                            else if (VorgängerBelegTyp == BelegTyp.Lieferantenreklamation)
                                            {
                                                // After a supplier complaint, the origin becomes the
                                                // goods-in default place.
                                                ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                            }
                                        }
                                        else if (konsignationBeleg)
                                        {
                                            // Without a put-away, consignment returns use the
                                            // supplier consignment place as origin. Others keep
                                            // their origin or fall back to the document default.
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                        }
                                        else if (ArtikelObjekt.UrsprungsLagerPlatz is null)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = beleg.DefaultLagerplatz;
                                        }
                                    }
                                    else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Einlagerung && VorgängerBelegTyp == BelegTyp.Wareneingang)
                                    {
                                        // A consignment put-away after a goods receipt is reversed
                                        // as a transfer between goods-in and the supplier
                                        // consignment place.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                        ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                    }
                                    else if (AktuellerBelegTyp == BelegTyp.Einlagerung && VorgängerBelegTyp == BelegTyp.Wareneingang && WawiEinrichtung.ChaotischeLagerführung && BestellungsPosition.ZielLager == LagerManager.GetChaotischesLagerDefaultPlatz())
                                    {
                                        // Under chaotic storage, with the chaotic default as
                                        // ordered target, the reversed transfer runs between
                                        // goods-in and this line's zielLager.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                        ArtikelObjekt.LagerPlatz = zielLager;
                                    }

                                    // All put-away, transfer and picking types end in one reversed
                                    // transfer, using the places chosen above.
                                    Lagerverwaltung.Um_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                }
                                else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Verbrauchsmeldung && VorgängerBelegTyp == BelegTyp.Lieferschein)
                                {
                                    // A consumption report after a consignment delivery is
                                    // reversed as an outbound booking from the customer
                                    // consignment place.
                                    ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                    Lagerverwaltung.Aus_lagern_AO(ArtikelObjekt, null, Bewegung, Partner, Option.Rückgängig, MHD, WawiEinrichtung.Lagerhaltungsstrategie, Kardex);
                                }
                                else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.VerbrauchsmeldungLKL && (VorgängerBelegTyp == BelegTyp.Wareneingang || VorgängerBelegTyp == BelegTyp.Einlagerung))
                                {
                                    // The consumption report is reversed once per position, not
                                    // once per article object. The counter is local, so the guard
                                    // only holds within this one call.
                                    if (verbrauchtemsldg == 0)
                                    {
                                        if (verbrauchsliste == null)
                                        {
                                            // The consumption list is built lazily from the
                                            // predecessor position and cached in the field, so
                                            // repeated reversals of this position reuse it.
                                            verbrauchsliste = new VerbrauchsobjektListe(user, VorgängerPosition.BelegID, vorgängerPositionID, true);
                                        }
                                        // Every single object of this position must be a
                                        // FolgePositionsObjekt. The cast throws otherwise, and the
                                        // outer catch rolls the line back.
                                        foreach (IPositionsEinzelObjekt EinzelObjekt in EinzelObjekte)
                                        {
                                            FolgePositionsObjekt FolgeObjekt = (FolgePositionsObjekt)EinzelObjekt;
                                            // Each single object gets its own consumption list
                                            // only the first time. An object that already has one
                                            // keeps its earlier matched quantities.
                                            if (FolgeObjekt.Verbrauchsliste == null)
                                            {
                                                FolgeObjekt.Verbrauchsliste = new VerbrauchsobjektListe(user);
                                                verbrauchsliste.verbrauchteMengeFinden(EinzelObjekt, FolgeObjekt.Verbrauchsliste);
                                            }
                                        }
                                        // The consumption report itself moves stock, so no booking
                                        // call is made here for these objects.
                                        verbrauchsliste.PositioneninVerbrauchsmeldungRückgängigÜberführen(this);
                                        verbrauchtemsldg++;
                                    }
                                }
                                else
                                {
                                    // Types and predecessor combinations not handled here mark the
                                    // line as not booked. A later article object that books sets
                                    // nothing back to true, so one unhandled object keeps planning
                                    // off for the whole line.
                                    LagerGebucht = false;
                                }
                            }
                        }

                        // The planning pass runs after the booking pass and sees the places that
                        // pass left on each article object, except where a branch restored them.
                        // It also runs when Lagerbuchung is false.
                        if (Lagerplanung)
                        {
                            foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                            {
                                // Over-delivery is counted for every object before any planning is
                                // recreated.
                                ArtikelObjekt.Überlieferungberücksichtigen = true;
                            }

                            // The planning type follows whether the ordering position reserves or
                            // only allocates.
                            LagerplanungsTyp LagerplanungTyp = Bestellung.PositionReservieren ? LagerplanungsTyp.Reserviert : LagerplanungsTyp.Verfügt;

                            // Planning is restored only when stock was really booked, or when this
                            // is a cancellation document, or a return order following a delivery
                            // or consumption report. Lines following a credit note are
                            // excluded unless consignment applies. Return-to-supplier orders
                            // always qualify. Credit notes not taken here take the branch below.
                            if ((LagerGebucht || BelegTypen.IstStornobeleg(beleg.BelegTyp) || BelegTypen.IstRücknahmeauftrag(beleg.BelegTyp) && (VorgängerBelegTyp == BelegTyp.Lieferschein || VorgängerBelegTyp == BelegTyp.Verbrauchsmeldung)) && (VorgängerBelegTyp != BelegTyp.GutschriftVK || konsignationBeleg) || BelegTypen.IstRückgabeauftrag(beleg.BelegTyp))
                            {
                                // The condition above reads as follows: (booked, or a
                                // cancellation, or a return order after a delivery or consumption
                                // report) and (predecessor not a credit note, or consignment); or
                                // else a return-to-supplier order. For example, a non-consignment
                                // delivery note after a credit note fails the middle test. Not
                                // being a credit note itself, it also misses the credit-note
                                // branch at the end, so no planning is touched.
                                if (AktuellerBelegTyp == BelegTyp.GutschriftVK)
                                {
                                    // For each object, the steps run in this order: choose the
                                    // put-away place, optionally swap to the consignment place,
                                    // create planning, swap back, then possibly reverse ordered
                                    // planning.
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Provision lines with a put-away that did not sell
                                        // without an auxiliary place plan against the provision
                                        // default place.
                                        if (Positionstyp == PositionsTyp.Beistellung && EinlagerungErzeugen && ArtikelObjekt.LagerPlatz == LagerManager.GetWareneingangsLagerDefaultPlatz() && !ArtikelObjekt.BeistellungOhneHilfslagerVerkauf)
                                        {
                                            // For example, a provision line on a credit note with
                                            // a put-away, whose object sits on the goods-in
                                            // default and does not sell without an auxiliary
                                            // place, is planned on the GetKBSLagerDefaultPlatz
                                            // place.
                                            ArtikelObjekt.LagerPlatz = LagerManager.GetKBSLagerDefaultPlatz();
                                        }
                                        else if (EinlagerungErzeugen)
                                        {
                                            // With a put-away, the planning target becomes the
                                            // origin place left by the booking pass, which can
                                            // differ between article objects.
                                            ArtikelObjekt.LagerPlatz = ArtikelObjekt.UrsprungsLagerPlatz;
                                        }

                                        // A non-null value marks that the place was swapped for
                                        // the consignment place, so it is restored after planning.
                                        // A null value means the place is left as set above.
                                        LagerPlatz VorgängerLagerplatz = null;

                                        if (konsignationBeleg && UrsprungsbelegTyp != BelegTyp.Verbrauchsmeldung)
                                        {
                                            // The place set just above is kept so the planning can
                                            // be created on the consignment place and the object
                                            // then returned to its own place.
                                            VorgängerLagerplatz = ArtikelObjekt.LagerPlatz;
                                            ArtikelObjekt.LagerPlatz = EinkaufKonsignation ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        }

                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rücknahme, true);
                                        if (VorgängerLagerplatz != null)
                                        {
                                            ArtikelObjekt.LagerPlatz = VorgängerLagerplatz;
                                        }
                                        // Sales consignment returns with no follow-up picking slip
                                        // or put-away also drop the ordered planning on the
                                        // customer consignment place.
                                        if (ArtikelObjekt.VerkaufKonsignation && BelegTypen.IstRücknahmeauftrag(VorgängerBelegTyp) && !RüstscheinErzeugen && !EinlagerungErzeugen)
                                        {
                                            // This overwrites the place restored just before it,
                                            // so the object keeps the customer consignment place
                                            // after this branch.
                                            ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt);
                                        }
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Wareneingang)
                                {
                                    // Only an order predecessor restores planning here. Other
                                    // main-document predecessors pass IstHauptbeleg but reach no
                                    // call in the loop.
                                    if (BelegTypen.IstHauptbeleg(VorgängerBelegTyp))
                                    {
                                        foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                        {
                                            if (VorgängerBelegTyp == BelegTyp.Bestellung)
                                            {
                                                if (konsignationBeleg)
                                                {
                                                    // Consignment receipts restore ordered planning with
                                                    // the supplier consignment place as origin, whatever
                                                    // the quantity sign.
                                                    ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                                    Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                                }
                                                else
                                                {
                                                    // Negative received quantities were allocated
                                                    // planning, and positive ones were ordered planning.
                                                    Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, ArtikelObjekt.Menge >= decimal.Zero ? LagerplanungsTyp.Bestellt : LagerplanungsTyp.Verfügt, true);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Fertigmeldung)
                                {
                                    // Completion reports restore ordered planning for every
                                    // article object, without changing any place.
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                    }
                                }
                                else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.GutschriftVK)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        // Planning of the normal type is reversed on the
                                        // consignment place. An ordered planning is recreated only
                                        // when no picking slip and no put-away were generated,
                                        // since those documents carry their own planning.
                                        Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungTyp);
                                        if (!RüstscheinErzeugen && !EinlagerungErzeugen)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                        }
                                    }
                                }
                                else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Rüstschein && VorgängerBelegTyp == BelegTyp.GutschriftVK)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Consignment picking slips after a credit note only
                                        // reverse ordered planning on the customer consignment
                                        // place. No planning is created for them.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Rüstschein || !BelegTypen.IstRüstbeleg(VorgängerBelegTyp) && (AktuellerBelegTyp == BelegTyp.Lieferschein || AktuellerBelegTyp == BelegTyp.Ausgangsrechnung))
                                {
                                    // This group takes every picking slip not caught above, plus
                                    // delivery notes and invoices whose predecessor is not a
                                    // picking document. The tests that follow run in order for
                                    // each object, and the first match wins.
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Picking taken from a withdrawal slip has no planning to
                                        // restore.
                                        if (VorgängerBelegTyp == BelegTyp.Entnahmeschein)
                                        {
                                            continue;
                                        }
                                        // Provision lines on delivery notes keep their planning
                                        // separately.
                                        if (AktuellerBelegTyp == BelegTyp.Lieferschein && ArtikelObjekt.LagerplanungsObjekt != null && ArtikelObjekt.LagerplanungsObjekt.Positionstyp == PositionsTyp.Beistellung)
                                        {
                                            continue;
                                        }

                                        if (AktuellerBelegTyp == BelegTyp.Rüstschein && VorgängerBelegTyp == BelegTyp.Auftrag && ArtikelObjekt.VerkaufKonsignation)
                                        {
                                            // Under purchase consignment, the origin is the
                                            // supplier consignment place. Otherwise it is the
                                            // existing origin, or the document default when none
                                            // is set.
                                            ArtikelObjekt.UrsprungsLagerPlatz = EinkaufKonsignation ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : ArtikelObjekt.UrsprungsLagerPlatz == null ? beleg.DefaultLagerplatz : ArtikelObjekt.UrsprungsLagerPlatz;
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungTyp, true);
                                            // The origin place is switched to customer consignment
                                            // only after the first planning is created, so that
                                            // planning lands on the supplier or default place and
                                            // the ordered planning is reversed on the consignment
                                            // place.
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt);
                                        }
                                        else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.Auftrag)
                                        {
                                            // Only the ID is kept, because UrsprungsLagerPlatz is
                                            // overwritten twice before the original place is
                                            // needed again. It is re-read through LagerManager
                                            // afterwards. If no origin place is set, the document
                                            // default place is used.
                                            int UrsprungsLagerPlatzID = ArtikelObjekt.UrsprungsLagerPlatz != null ? ArtikelObjekt.UrsprungsLagerPlatz.ID : beleg.DefaultLagerplatz.ID;
                                            // Customer consignment places: the order planning on
                                            // the consignment place is reversed and recreated as
                                            // ordered before the origin place is planned again
                                            // below. The order of these four calls must stay as
                                            // shown.
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungTyp);
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.GetLagerPlatz(UrsprungsLagerPlatzID);
                                            // For example, without purchase consignment and with a
                                            // saved origin ID that resolves to a place, that place
                                            // is kept, since the fallback chain applies only when
                                            // it is null.
                                            ArtikelObjekt.UrsprungsLagerPlatz = EinkaufKonsignation ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : ArtikelObjekt.UrsprungsLagerPlatz ?? (ArtikelObjekt.Artikel?.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager);
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungTyp, true);
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.Rücknahmeeinlagerung && ArtikelObjekt.VerkaufKonsignation)
                                        {
                                            // Sales-consignment delivery notes after a return
                                            // put-away reverse the normal planning type on the
                                            // customer consignment place. Ordered planning is
                                            // recreated there only when no picking slip was
                                            // generated.
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungTyp);
                                            if (!RüstscheinErzeugen)
                                            {
                                                ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                                Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                            }
                                        }
                                        else if (AktuellerBelegTyp == BelegTyp.Rüstschein && VorgängerBelegTyp == BelegTyp.Rücknahmeeinlagerung && ArtikelObjekt.VerkaufKonsignation)
                                        {
                                            // The picking-slip counterpart only reverses ordered
                                            // planning on the customer consignment place.
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt);
                                        }
                                        else if (VorgängerBelegTyp == BelegTyp.Auftrag)
                                        {
                                            // Apart from the cases above, only an order
                                            // predecessor recreates planning in this group.
                                            // Objects with any other predecessor get no call.
                                            if (AktuellerBelegTyp == BelegTyp.Rüstschein || AktuellerBelegTyp == BelegTyp.Lieferschein || AktuellerBelegTyp == BelegTyp.Ausgangsrechnung)
                                            {
                                                // Negative quantities restore ordered planning
                                                // instead of the normal planning type.
                                                Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, ArtikelObjekt.Menge >= decimal.Zero ? LagerplanungTyp : LagerplanungsTyp.Bestellt, true);
                                            }
                                        }
                                    }
                                }
                                else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Lieferschein && VorgängerBelegTyp == BelegTyp.Rüstschein)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        // Calls that reverse planning can leave
                                        // UrsprungsLagerPlatz changed. The place is set again
                                        // before the create call so both act on the customer
                                        // consignment place.
                                        Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungTyp);
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                    }
                                }
                                else if (konsignationBeleg && AktuellerBelegTyp == BelegTyp.Verbrauchsmeldung && VorgängerBelegTyp == BelegTyp.Lieferschein)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // A consignment consumption report after a delivery
                                        // recreates the normal planning type on the customer
                                        // consignment place.
                                        ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungTyp, true);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Umlagerungsschein || !BelegTypen.IstRüstbeleg(VorgängerBelegTyp) && AktuellerBelegTyp == BelegTyp.Umlagerung)
                                {
                                    // Transfer slips, and transfers whose predecessor is not a
                                    // picking document, recreate allocated planning with the
                                    // places already on the object.
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Verfügt, true);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.RüstscheinWR || !BelegTypen.IstRüstbeleg(VorgängerBelegTyp) && AktuellerBelegTyp == BelegTyp.Warenrückgabe)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        bool RücksendungsBeleg = AktuellerBelegTyp == BelegTyp.Warenrückgabe || AktuellerBelegTyp == BelegTyp.RüstscheinWR;
                                        if (!konsignationBeleg && BelegTypen.IstRückgabeauftrag(VorgängerBelegTyp) && RücksendungsBeleg)
                                        {
                                            // After a supplier complaint with a put-away not
                                            // traced to a put-away slip, the return is planned on
                                            // the goods-in place.
                                            if (EinlagerungErzeugen && UrsprungsbelegTyp != BelegTyp.Einlagerung && ErsterBelegTyp != BelegTyp.Einlagerung && VorgängerBelegTyp == BelegTyp.Lieferantenreklamation)
                                            {
                                                ArtikelObjekt.LagerPlatz = LagerManager.GetWareneingangsLagerDefaultPlatz();
                                            }
                                            else if (ArtikelObjekt.LagerPlatz is null)
                                            {
                                                // A missing target falls back to the document
                                                // default before return planning is created.
                                                ArtikelObjekt.LagerPlatz = beleg.DefaultLagerplatz;
                                            }
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rückgabe, true);
                                        }
                                        else if (konsignationBeleg && BelegTypen.IstRückgabeauftrag(VorgängerBelegTyp) && RücksendungsBeleg)
                                        {
                                            // Consignment returns plan on the supplier consignment
                                            // place. Objects that match neither case get no
                                            // planning call.
                                            ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rückgabe, true);
                                        }
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Bestellung)
                                {
                                    // On an order document, planning is reversed rather than
                                    // recreated, with the type chosen by the quantity sign. For
                                    // example, a quantity of -3 reverses Verfügt planning.
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Positive quantities reverse ordered planning, and
                                        // negative quantities reverse allocated planning.
                                        Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, ArtikelObjekt.Menge >= decimal.Zero ? LagerplanungsTyp.Bestellt : LagerplanungsTyp.Verfügt);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Auftrag)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // On a sales order, a non-negative quantity reverses the
                                        // normal planning type and a negative one reverses ordered
                                        // planning. For example, with PositionReservieren set and
                                        // a quantity of 4, Reserviert planning is reversed.
                                        Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, ArtikelObjekt.Menge >= decimal.Zero ? LagerplanungTyp : LagerplanungsTyp.Bestellt);
                                    }
                                }
                                else if (BelegTypen.IstRücknahmeauftrag(AktuellerBelegTyp))
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Consignment return orders not following a consumption
                                        // report first reverse return planning on the customer
                                        // consignment place. They then create the normal planning
                                        // type there.
                                        if (konsignationBeleg && VorgängerBelegTyp != BelegTyp.Verbrauchsmeldung)
                                        {
                                            ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rücknahme);
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungTyp, true);
                                        }
                                        else
                                        {
                                            // Other return orders only reverse return planning on
                                            // the places already on the object.
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rücknahme);
                                        }
                                    }
                                }
                                else if (BelegTypen.IstRückgabeauftrag(AktuellerBelegTyp))
                                {
                                    // With chaotic storage and no target place on the ordering
                                    // position, no return planning is reversed.
                                    if (!(WawiEinrichtung.ChaotischeLagerführung && BestellungsPosition.ZielLager == null))
                                    {
                                        // Each object picks its place from the consignment flag
                                        // and the predecessor type. Consignment objects with any
                                        // other predecessor get no call.
                                        foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                        {
                                            if (konsignationBeleg)
                                            {
                                                if (VorgängerBelegTyp == BelegTyp.VerbrauchsmeldungLKL || VorgängerBelegTyp == BelegTyp.Einlagerung || VorgängerBelegTyp == BelegTyp.Wareneingang)
                                                {
                                                    // Put-away and supplier consumption predecessors
                                                    // planned on the supplier consignment place, and
                                                    // goods receipts planned on goods-in.
                                                    ArtikelObjekt.LagerPlatz = VorgängerBelegTyp == BelegTyp.Einlagerung || VorgängerBelegTyp == BelegTyp.VerbrauchsmeldungLKL ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : LagerManager.GetWareneingangsLagerDefaultPlatz();
                                                    Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rückgabe);
                                                }
                                            }
                                            else if (VorgängerBelegTyp == BelegTyp.Wareneingang)
                                            {
                                                // After a goods receipt, the origin is goods-in when
                                                // a put-away was generated. Otherwise it is the
                                                // existing origin, then the article default, then
                                                // the document default.
                                                ArtikelObjekt.UrsprungsLagerPlatz = EinlagerungErzeugen ? LagerManager.GetWareneingangsLagerDefaultPlatz() : ArtikelObjekt.UrsprungsLagerPlatz ?? (ArtikelObjekt.Artikel == null || ArtikelObjekt.Artikel.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager);
                                                Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rückgabe);
                                            }
                                            else if (VorgängerBelegTyp == BelegTyp.Einlagerung)
                                            {
                                                // After a put-away, the target becomes the existing
                                                // origin, or else the article default, or else the
                                                // document default.
                                                ArtikelObjekt.LagerPlatz = ArtikelObjekt.UrsprungsLagerPlatz ?? (ArtikelObjekt.Artikel == null || ArtikelObjekt.Artikel.BasisArtikel.DefaultLager == null ? beleg.DefaultLagerplatz : ArtikelObjekt.Artikel.BasisArtikel.DefaultLager);
                                                Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Rückgabe);
                                            }
                                        }
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Auftrag)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        LagerplanungsTyp LagerPlanungstypTemp;

                                        if (ArtikelObjekt.LagerplanungsObjekt != null && ArtikelObjekt.LagerplanungsObjekt.Positionstyp == PositionsTyp.Beistellung)
                                        {
                                            LagerPlanungstypTemp = LagerplanungsTyp.Bestellt;
                                        }
                                        else
                                        {
                                            // Confirmations after a return order restore return
                                            // planning. Others restore the normal type.
                                            LagerPlanungstypTemp = BelegTypen.IstRücknahmeauftrag(VorgängerBelegTyp) ? LagerplanungsTyp.Rücknahme : LagerplanungTyp;
                                        }

                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerPlanungstypTemp, true);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Bestellbestätigung)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Consignment confirmations take the supplier consignment
                                        // place as origin when the chain two steps back is
                                        // Einlagerung or VerbrauchsmeldungLKL, and goods-in
                                        // otherwise.
                                        if (konsignationBeleg)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = UrsprungsbelegTyp == BelegTyp.Einlagerung || UrsprungsbelegTyp == BelegTyp.VerbrauchsmeldungLKL ? LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager) : LagerManager.GetWareneingangsLagerDefaultPlatz();
                                        }

                                        LagerplanungsTyp LagerPlanungstypTemp;

                                        // Positions of type Sonstiges are planned as allocated,
                                        // whatever the predecessor.
                                        if (ArtikelObjekt.LagerplanungsObjekt != null && ArtikelObjekt.LagerplanungsObjekt.Positionstyp == PositionsTyp.Sonstiges)
                                        {
                                            LagerPlanungstypTemp = LagerplanungsTyp.Verfügt;
                                        }
                                        else
                                        {
                                            // For example, a confirmation after a
                                            // return-to-supplier order creates Rückgabe planning,
                                            // and one after any other predecessor creates Bestellt
                                            // planning.
                                            LagerPlanungstypTemp = BelegTypen.IstRückgabeauftrag(VorgängerBelegTyp) ? LagerplanungsTyp.Rückgabe : LagerplanungsTyp.Bestellt;
                                        }

                                        Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerPlanungstypTemp, true);
                                    }
                                }
                                else if (AktuellerBelegTyp == BelegTyp.Rücknahmeeinlagerung && (BelegTypen.IstRücknahmeauftrag(VorgängerBelegTyp) || VorgängerBelegTyp == BelegTyp.GutschriftVK) && !RüstscheinErzeugen)
                                {
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Only sales-consignment objects have their ordered
                                        // planning reversed. Others are left untouched in this
                                        // branch.
                                        if (ArtikelObjekt.VerkaufKonsignation)
                                        {
                                            // The place is swapped only for the planning reversal
                                            // and then put back for later use.
                                            LagerPlatz LagerplatzOriginal = ArtikelObjekt.LagerPlatz;
                                            ArtikelObjekt.LagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Rückgängig_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt);
                                            ArtikelObjekt.LagerPlatz = LagerplatzOriginal;
                                        }
                                    }
                                }
                            }
                            else if (AktuellerBelegTyp == BelegTyp.GutschriftVK)
                            {
                                // Credit notes restore ordered consignment planning only after a
                                // return put-away, or after a credit note with no put-away or
                                // picking slip.
                                if (VorgängerBelegTyp == BelegTyp.Rücknahmeeinlagerung || VorgängerBelegTyp == BelegTyp.GutschriftVK && !EinlagerungErzeugen && !RüstscheinErzeugen)
                                {
                                    // Because && binds tighter than ||, a return put-away
                                    // predecessor qualifies whatever the put-away and picking
                                    // flags are. A credit-note predecessor needs both flags off.
                                    foreach (ArtikelObjekt ArtikelObjekt in ArtikelIDListe)
                                    {
                                        // Only sales-consignment objects get ordered planning,
                                        // created on the customer consignment place.
                                        if (ArtikelObjekt.VerkaufKonsignation)
                                        {
                                            ArtikelObjekt.UrsprungsLagerPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
                                            Lagerplanung_Erstellen_2T_rdy(ArtikelObjekt, LagerplanungsTyp.Bestellt, true);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The booked flag is cleared inside the transaction, so it is committed or
                    // rolled back together with the movements.
                    SetLagerBebucht_(false);
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                // The exception is logged before the rollback and then rethrown unchanged. A
                // failure before the transaction opens has nothing to roll back.
                Daten.VerweisManager.SendException(e, null, null, null, null, null, false, MessageOutput.Protokoll);
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                throw;
            }

            return ChangeDone;
        }
    }
}
