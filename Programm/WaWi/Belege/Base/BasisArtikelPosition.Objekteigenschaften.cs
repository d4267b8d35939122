/*
 * Provides the public properties of an article line in a business document, mostly as lazy loaders
 * over stored IDs. Each linked record (article variant, supplier or customer catalogue entry, bill
 * of materials, tax keys, agents, project, delivery address) is kept as an ID plus a cached
 * object. A getter loads the object from its ID on first use, and a setter writes the object and
 * its null-safe ID together so both stay in step. Several setters have side effects. Changing the
 * article, supplier entry or unit recalculates the purchase factor `ekf` and can overwrite unit,
 * order number and quantity fields. Changing a tax key records a history entry, and replacing the
 * bill of materials deletes the position's previous copy.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Kundenkatalog;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Serials;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WaWi.Stückliste;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel;
using ProjektModul;

namespace WaWi.Belege.Base
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;
    using Stückliste = WaWi.Stückliste.Stückliste;
    using WaWiEinrichtung = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung;
    public partial class BasisArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
    {
        public WaWiEinheit WaWiEinheit
        {
            get => einheit;
            // Rejects null with ArgumentNullException. Setting a unit equal to the current one
            // leaves both `einheit` and `ekf` untouched.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("WaWiEinheit");

                if (!einheit.Equals(value))
                {
                    // Rebuilds the purchase factor for the new unit's ID. It keeps the current
                    // purchase quantity, calculation factor and direction flag, so only the unit
                    // part of `ekf` changes.
                    ekf = EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, ekf.FaktorEkZuLagerZurBerechnung
                                                           , value.Einheit.ID, ekf.bFaktorLagerZuEk);
                    einheit = value;
                }
            }
        }

        public IArtikelPosition GaebABRPos
        {
            get => gaebABRPos;
            set => gaebABRPos = value;
        }

        public IPosition GaebHauptPos
        {
            // Only the parent's ID is stored, and 0 means no parent. Each read looks the position
            // up again in the document's position collection by that ID.
            get => gaebHauptPos == 0 ? null : beleg.Positionen.GetByID(gaebHauptPos);
            set => gaebHauptPos = value?.ID ?? 0;
        }

        public WaWiEinrichtung WawiEinrichtung
        {
            // Uses the settings of the owning document when one is attached, and otherwise falls
            // back to the global settings object.
            get => beleg != null ? beleg.Wawieinrichtung : WaWiEinrichtung.GetEinrichtung();
        }

        public Lieferanschrift Lieferanschrift
        {
            // Loaded once through the document from `lieferanschriftID`. This reads the `beleg`
            // field directly, so the document must already be attached.
            get => lieferanschrift ?? (lieferanschrift = beleg.GetLieferanschriftFromID(lieferanschriftID));
            set
            {
                lieferanschrift = value;
                lieferanschriftID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public List<ArtikelObjekt> listPositionsCache => list_PositionsCache;

        /// <summary>
        /// Die Art der Darstellung der Position im Beleg. Zum Beispiel ob Langtext oder Artikelbezeichnung...
        /// </summary>
        public ArtikelDruckAnsicht ArtikelDruckAnsicht
        {
            get => artikelDruckAnsicht;
            set => artikelDruckAnsicht = value;
        }

        public ExportType StücklistenImportType
        {
            get => stücklistenImportType;
            set => stücklistenImportType = value;
        }

        public LagerPlatz Ausgangslager
        {
            get => ausgangslager;
            set => ausgangslager = value;
        }

        public LagerPlatz ZielLager
        {
            get => zielLager;
            set => zielLager = value;
        }

        public WertEinheit GewichtEinzel
        {
            get => gewichtEinzel;
            set => gewichtEinzel = value;
        }

        public WertEinheit GewichtGesamt
        {
            get => gewichtGesamt;
            set => gewichtGesamt = value;
        }

        /// <summary>
        /// Stock is kept against the bill of materials for Stückliste positions and against the
        /// article variant for every other type.
        /// </summary>
        public IDatensatz LagerführungsDatensatz => positionsTyp != PositionsTyp.Stückliste ? Artikel : Stückliste;

        public PositionsTyp PositionsTyp
        {
            get => positionsTyp;
            set
            {
                // Choosing Gebindeträger also switches the follow-up processing type. Setting any
                // other type later does not reset `folgeverarbeitungsTyp`.
                if (value == PositionsTyp.Gebindeträger)
                {
                    folgeverarbeitungsTyp = FolgeverarbeitungsTyp.Gebindeträger;
                }

                positionsTyp = value;
            }
        }

        public PositionsTyp Positionstyp => positionsTyp;

        public ChargenNrVerw ChargenNrVerw
        {
            get
            {
                // The result is cached in `chargenNrVerwOhneArtikelLaden`. Once that field is set,
                // by this getter or by the setter below, the article is no longer consulted.
                if (chargenNrVerwOhneArtikelLaden != null) return chargenNrVerwOhneArtikelLaden;

                ChargenNrVerw cnv = ChargenNrVerw.Keine;
                if (Artikel != null) cnv = BasisArtikel.ChargenNrVerw;

                // On a direct delivery, sale-only batch tracking is raised to warehouse plus sale.
                // For example, an article set to Verkauf yields LagerPlusVerkauf here.
                if (direktlieferung && cnv == ChargenNrVerw.Verkauf) cnv = ChargenNrVerw.LagerPlusVerkauf;

                chargenNrVerwOhneArtikelLaden = cnv;
                return cnv;
            }
        }

        public ChargenNrVerw ChargenNrVerwOhneArtikelLaden
        {
            // Returns the preset or cached value without touching the article. If nothing is
            // cached yet, it falls back to ChargenNrVerw, which loads the article and fills the
            // cache.
            get => chargenNrVerwOhneArtikelLaden ?? ChargenNrVerw;
            set => chargenNrVerwOhneArtikelLaden = value;
        }

        public SerienNrVerw SerienNrVerw
        {
            get
            {
                // Serial number handling follows the same cache-then-derive pattern as
                // ChargenNrVerw, with `serienNrVerwOhneArtikelLaden` as the cache.
                if (serienNrVerwOhneArtikelLaden != null) return serienNrVerwOhneArtikelLaden;

                SerienNrVerw snv = SerienNrVerw.Keine;

                if (Artikel != null) snv = BasisArtikel.SerienNrVerw;

                // A direct delivery upgrades Verkauf to LagerPlusVerkauf, in the same way as for
                // batch numbers.
                if (direktlieferung && snv == SerienNrVerw.Verkauf) snv = SerienNrVerw.LagerPlusVerkauf;

                serienNrVerwOhneArtikelLaden = snv;
                return snv;
            }
        }

        public SerienNrVerw SerienNrVerwOhneArtikelLaden
        {
            // Lets callers preset serial handling without loading the article. Reading it with
            // nothing preset derives and caches the value through SerienNrVerw.
            get => serienNrVerwOhneArtikelLaden ?? SerienNrVerw;
            set => serienNrVerwOhneArtikelLaden = value;
        }

        public ZeichnungsNrVerw ZeichnungsNrVerw
        {
            get
            {
                // Unlike batch and serial handling, drawing number handling is not cached and is
                // derived from the article again on every read.
                ZeichnungsNrVerw znrv = ZeichnungsNrVerw.Keine;

                if (Artikel != null) znrv = BasisArtikel.ZeichnungsNrVerw;

                if (direktlieferung && znrv == ZeichnungsNrVerw.Verkauf) znrv = ZeichnungsNrVerw.LagerPlusVerkauf;

                return znrv;
            }
        }

        /// <summary>
        /// The batch and drawing-number variants below follow the same pattern. Each combines the
        /// document type, the derived tracking mode and the position's stock-in and picking-slip
        /// flags. All three read the `beleg` field directly, so they need an attached document and
        /// do not trigger the reload in Beleg.
        /// </summary>
        public SerialBehandlung SerialBehandlung => Belege.GetSerialBehandlung(beleg.BelegTyp, SerienNrVerw,
                                                                       einlagerungErzeugen, rüstscheinErzeugen);

        public ChargenBehandlung ChargenBehandlung => Belege.GetChargenBehandlung(beleg.BelegTyp, ChargenNrVerw,
                                                                          einlagerungErzeugen, rüstscheinErzeugen);

        public ZeichnungsnummerBehandlung ZeichnungsnummerBehandlung =>
            Belege.GetZeichnungsnummerBehandlung(beleg.BelegTyp, ZeichnungsNrVerw, einlagerungErzeugen, rüstscheinErzeugen);

        public IPositionsObjektCollection EinzelObjekte
        {
            get
            {
                // Created on first access and bound to this position, so later calls return the
                // same collection.
                if (objekte == null)
                    objekte = new BasisPositionsObjektCollection(this);
                return objekte;
            }
        }

        public BasisArtikelPosition BestellungsPosition => this;

        public IBeleg Beleg
        {
            get
            {
                // Reached only when the position was built without its document. The header is
                // loaded by `belegID` without positions, and the loop searches the document's
                // article positions for one with this position's ID. On a match, the document is
                // synchronised with this instance instead of its own copy, and the search stops.
                if (beleg == null)
                {
                    Trace.WriteLine("BasisArtikelPosition.Beleg == null !!!", "><<\u0099°>");
                    beleg = BelegController.BelegLaden(belegID, null, PositionenLaden: false);
                    ArtikelPositionsCollection rpc = beleg.ArtikelPositionen;
                    for (int i = 0; i < rpc.Count; i++)
                    {
                        IArtikelPosition item = rpc[i];
                        if (item is BasisArtikelPosition bap && bap.ID == id)
                        {
                            (beleg as BelegBase).SyncPosition(this);
                            break;
                        }
                    }
                }

                return beleg;
            }
        }

        public FolgeverarbeitungsTyp FolgeverarbeitungsTyp => folgeverarbeitungsTyp;

        public Vertreter Vertreter1
        {
            get
            {
                // An ID of 0 means no agent, and the getter then returns null without a lookup.
                // Any other ID is loaded once and kept.
                if (vertreter1 == null && vertreterID1 != 0)
                    vertreter1 = new Vertreter(user, vertreterID1);
                return vertreter1;
            }
            set
            {
                vertreter1 = value;
                // The ID is derived from the assigned object, so assigning null also clears the
                // stored ID to its null-safe value.
                vertreterID1 = DatensatzToolkit.GetNullSafeID(vertreter1);
            }
        }
        public Vertreter Vertreter2
        {
            get
            {
                if (vertreter2 == null && vertreterID2 != 0)
                    vertreter2 = new Vertreter(user, vertreterID2);
                return vertreter2;
            }
            set
            {
                vertreter2 = value;
                vertreterID2 = DatensatzToolkit.GetNullSafeID(vertreter2);
            }
        }




        public IArtikelPosition VorgängerPosition
        {
            get
            {
                // The result is not cached, so every read loads the predecessor position again.
                if (DatensatzToolkit.IsValidID(vorgängerPositionID))
                {
                    // Raw-material surcharge lines always point into a main document. The lookup
                    // first uses document and position ID, then retries with the position ID alone
                    // if the first attempt returns nothing.
                    if (folgeverarbeitungsTyp == FolgeverarbeitungsTyp.Rohstoffaufpreis)
                    {
                        IArtikelPosition ap = null;
                        ap = beleg.Belegcontroller.Lade_HauptbelegArtikelPosition(vorgängerBelegID, vorgängerPositionID);
                        if (ap == null)
                        {
                            ap = beleg.Belegcontroller.Lade_HauptbelegArtikelPosition(vorgängerPositionID);
                        }

                        return ap;
                    }
                    else
                    {
                        // For other lines, the predecessor document's header is loaded to check
                        // its type. That type decides whether the main-document or the
                        // follow-up-document loader is used.
                        if (BelegTypen.IstHauptbeleg(BelegController.BelegKopfLaden(vorgängerBelegID).BelegTyp))
                        {
                            return beleg.Belegcontroller.Lade_HauptbelegArtikelPosition(vorgängerBelegID, vorgängerPositionID);
                        }
                        else
                        {
                            return beleg.Belegcontroller.Lade_FolgebelegArtikelPosition(vorgängerBelegID, vorgängerPositionID);
                        }
                    }
                }

                return null;
            }
        }

        public List<int> VorgängerpositionenIDs
        {
            get => vorgängerpositonenIDs;
            set => vorgängerpositonenIDs = value;
        }

        public List<FolgeArtikelPosition> KumulierungFolgepos
        {
            get => kumulierungFolgepos;
            set => kumulierungFolgepos = value;
        }

        public AlternativPosition AlternativPosition
        {
            get => alternativPosition;
            set => alternativPosition = value;
        }

        public Geschäftspartner ZugeordneterGeschäftspartner
        {
            get
            {
                // Loaded once from `zugeordneterGeschäftspartnerID` when that ID is non-zero.
                // Afterwards the cached partner is returned.
                if (zugeordneterGeschäftspartner == null && zugeordneterGeschäftspartnerID != 0)
                    zugeordneterGeschäftspartner = Geschäftspartner.GeschäftspartnerLaden(zugeordneterGeschäftspartnerID);
                return zugeordneterGeschäftspartner;
            }
            set
            {
                zugeordneterGeschäftspartner = value;
                zugeordneterGeschäftspartnerID = DatensatzToolkit.GetNullSafeID(zugeordneterGeschäftspartner);
            }
        }
        public BasisArtikelPosition VerknuepfteBasisArtikelPosition
        {
            get
            {
                // Built through the Beleg property rather than the field, so the linked position
                // can trigger a load of the document if none is attached yet.
                if (verknuepfteBasisArtikelPosition == null && verknuepfteBasisArtikelPositionID != 0)
                    verknuepfteBasisArtikelPosition = new BasisArtikelPosition(Beleg, verknuepfteBasisArtikelPositionID);
                return verknuepfteBasisArtikelPosition;
            }
            set
            {
                verknuepfteBasisArtikelPosition = value;
                verknuepfteBasisArtikelPositionID = DatensatzToolkit.GetNullSafeID(verknuepfteBasisArtikelPosition);
            }
        }
        public IArtikelPosition VerknuepftePosition => VerknuepfteBasisArtikelPosition;
        public Stückliste Stückliste
        {
            get
            {
                // Only Stückliste positions carry a bill of materials, so every other type reads
                // as null even when an ID is stored.
                if (positionsTyp != PositionsTyp.Stückliste) return null;

                if (stückliste == null && DatensatzToolkit.IsValidID(stücklisteID))
                    stückliste = new Stückliste(user.Datenbankverbindung, stücklisteID);
                return stückliste;
            }
            set
            {
                // Assigning null is always allowed, but a non-null list requires the Stückliste
                // position type.
                if (value != null && positionsTyp != PositionsTyp.Stückliste)
                {
                    throw new InvalidOperationException(
                        "In dieser Position dürfen keine Stücklistenpositionen gespeichert werden, da der Positionstyp nicht übereinstimmt.".Translate());
                }

                // Work is done only when an existing list is cleared or a list with a different ID
                // is assigned. Assigning a list with the current ID changes nothing but the ID
                // re-sync at the end.
                if (value == null && Stückliste != null || value != null && stücklisteID != value.ID)
                {
                    // The position's previous list is its own copy. Its stock planning is removed
                    // first, and then the copy is deleted from the database. An
                    // ApplicationException during deletion is only traced, and the new list is
                    // still assigned.
                    if (Stückliste != null && !DatensatzToolkit.Vergleich(stückliste, value))
                    {
                        try
                        {
                            LagerplanungLöschen2();
                            Stückliste.Delete(user.Datenbankverbindung, null, stücklisteID, 0);
                        }
                        catch (ApplicationException ae)
                        {
                            Trace.WriteLine($"Stücklistenkopie der Position kann nicht gelöscht werden weil: {ae}");
                        }
                    }
                    // The position stores a copy made by StücklisteKopieren, not the object passed
                    // in. The final `stücklisteID` therefore comes from that returned copy.
                    if (value != null)
                        stückliste = StücklisteKopieren(value);
                    else
                        stückliste = null;
                }
                // guard: wird mal null übergeben
                stücklisteID = DatensatzToolkit.GetNullSafeID(stückliste);
            }
        }
        /// <summary>
        /// This is a read-only wrapper over the same list that LagerplanungsListe caches.
        /// </summary>
        public ReadOnlyCollection<Lagerplanung> Lagerplanungen => LagerplanungsListe.AsReadOnly();

        private List<Lagerplanung> LagerplanungsListe
        {
            get
            {
                // A null or empty list counts as not loaded, so a position without planning
                // entries repeats this lookup on every access.
                if (lagerPlanungen == null || lagerPlanungen.Count == 0)
                {
                    if (Stückliste == null)
                    {
                        // Without a bill of materials, the plans are loaded by this position's ID
                        // passed as a string.
                        lagerPlanungen =
                            Lagerplanung.GetLagerplanungen2(id.ToString(), false);
                    }
                    else
                    {
                        // With a bill of materials, the list is filled from the planning entries
                        // of every bill-of-materials line, appended in line order.
                        if (lagerPlanungen == null)
                            lagerPlanungen = new List<Lagerplanung>();
                        foreach (StücklistenPosition tpos in stückliste)
                        {
                            lagerPlanungen.AddRange(tpos.Lagerplanungen);
                        }
                    }
                }

                return lagerPlanungen;
            }
        }

        public Steuerschlüssel QStSchlüsselGewinn
        {
            get
            {
                // When a valid ID is stored, the key is fetched from storage again on every read
                // rather than taken from the cached field.
                if (DatensatzToolkit.IsValidID(qStSchlüsselGewinnID))
                    qStSchlüsselGewinn = Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGewinnID);
                return qStSchlüsselGewinn;
            }
            set
            {
                // History is written when the key changes from null to a value, from a value to
                // null, or between different IDs. The comparison uses the cached field, so a key
                // never read through the getter counts as null here.
                if (value == null && qStSchlüsselGewinn != null
                    || value != null && qStSchlüsselGewinn == null
                    || value != null && qStSchlüsselGewinn != null
                    && value.ID != qStSchlüsselGewinn.ID)
                {
                    historieSpeichern("Artikelpositionsquellensteuerschlüssel Umsatz".Translate(),
                                      value == null ? "" : value.ToString());
                }

                // A cleared key is stored as ID 0, which makes the getter return the cached null.
                qStSchlüsselGewinnID = value == null ? 0 : value.ID;
                qStSchlüsselGewinn = value;
            }
        }

        public Steuerschlüssel QStSchlüsselGwSt
        {
            get
            {
                if (DatensatzToolkit.IsValidID(qStSchlüsselGwStID))
                {
                    // Reading the GwSt key also refreshes the location ID and location name copied
                    // from it into the position.
                    qStSchlüsselGwSt = Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselGwStID);
                    ortID = qStSchlüsselGwSt.OrtID;
                    ortName = qStSchlüsselGwSt.Ortsbezeichnung;
                }

                return qStSchlüsselGwSt;
            }
            set
            {
                if (value == null && qStSchlüsselGwSt != null
                    || value != null && qStSchlüsselGwSt == null
                    || value != null && qStSchlüsselGwSt != null
                    && value.ID != qStSchlüsselGwSt.ID)
                {
                    historieSpeichern("Artikelpositionsquellensteuerschlüssel GwSt".Translate(),
                                      value == null ? "" : value.ToString());
                }

                // The setter keeps the location fields in step with the key, resetting them to 0
                // and an empty name when the key is cleared.
                qStSchlüsselGwStID = value == null ? 0 : value.ID;
                qStSchlüsselGwSt = value;
                ortID = value == null ? 0 : value.OrtID;
                ortName = value == null ? "" : value.Ortsbezeichnung;
            }
        }

        public Steuerschlüssel QStSchlüsselMwSt
        {
            get
            {
                if (DatensatzToolkit.IsValidID(qStSchlüsselMwStID))
                    qStSchlüsselMwSt = Steuerschlüssel.LoadSpeicherobjekt(qStSchlüsselMwStID);
                return qStSchlüsselMwSt;
            }
            set
            {
                // Uses the same change detection and history entry as the other withholding tax
                // keys, here for the VAT key.
                if (value == null && qStSchlüsselMwSt != null
                    || value != null && qStSchlüsselMwSt == null
                    || value != null && qStSchlüsselMwSt != null
                    && value.ID != qStSchlüsselMwSt.ID)
                {
                    historieSpeichern("Artikelpositionsquellensteuerschlüssel MwSt".Translate(),
                                      value == null ? "" : value.ToString());
                }

                // Stored as ID 0 when cleared, matching the other withholding tax key setters.
                qStSchlüsselMwStID = value == null ? 0 : value.ID;
                qStSchlüsselMwSt = value;
            }
        }

        public Steuerschlüssel Steuerschlüssel
        {
            get
            {
                if (steuerschlüssel == null)
                {
                    // A stored ID is resolved through the document's own tax key lookup.
                    if (DatensatzToolkit.IsValidID(stSchlID))
                    {
                        steuerschlüssel = beleg.SteuerschlüsselTest(stSchlID);
                    }
                    else
                    {
                        // Without a stored ID, the default depends on the document side. Purchase
                        // documents use the article's purchase key and sales documents its sales
                        // key. Without an article, the document's first tax key is used.
                        if (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
                        {
                            if (Artikel == null)
                                steuerschlüssel = beleg.Steuerschlüssel[0];
                            else
                                steuerschlüssel = artikel.BasisArtikel.SteuerschlüsselEK;

                            // A missing key, ID 0, or the configured null tax key is replaced by
                            // the current user's standard purchase key.
                            if (steuerschlüssel == null
                                || steuerschlüssel.ID == 0
                                || steuerschlüssel.ID == FiBuParameter.NullSteuerschlüssel.ID)
                                steuerschlüssel =
                                Steuerschlüssel.GetStandardSchlüsselEK(User.Current);
                        }
                        else
                        {
                            if (Artikel == null)
                                steuerschlüssel = beleg.Steuerschlüssel[0];
                            else
                                steuerschlüssel = artikel.BasisArtikel.SteuerschlüsselVK;

                            // Same fallback on the sales side, using the current user's standard
                            // sales key.
                            if (steuerschlüssel == null
                                || steuerschlüssel.ID == 0
                                || steuerschlüssel.ID == FiBuParameter.NullSteuerschlüssel.ID)
                                steuerschlüssel =
                                Steuerschlüssel.GetStandardSchlüsselVK(User.Current);
                        }

                        // The chosen key's ID is stored, so later reads go through the stored-ID
                        // branch.
                        if (steuerschlüssel != null)
                            stSchlID = steuerschlüssel.ID;
                    }
                }
                return steuerschlüssel;
            }
            set
            {
                // The ID is updated before the change check. Only the history comparison uses the
                // cached object that is still in place.
                stSchlID = DatensatzToolkit.GetNullSafeID(value);
                if (value == null && steuerschlüssel != null
                    || value != null && steuerschlüssel == null
                    || value != null && steuerschlüssel != null
                    && value.ID != steuerschlüssel.ID)
                {
                    historieSpeichern("Artikelpositionssteuerschlüssel".Translate(),
                                      value == null ? "" : value.ToString());
                }

                steuerschlüssel = value;
            }
        }
        /// <summary>
        /// Liefert das Artikelobjekt zu dem Artikel der im Beleg hinterlegt ist
        /// </summary>
        public Variante Artikel
        {
            get
            {
                if (artikel == null && DatensatzToolkit.IsValidID(artikelID))
                {
                    try
                    {
                        // If the record no longer exists, the ID is reset to 0 so that later reads
                        // return null without retrying the load.
                        artikel = Variante.Load(artikelID);
                    }
                    catch (ZephirRecordNotFoundException)
                    {
                        artikel = null;
                        artikelID = 0;
                    }
                }

                return artikel;
            }
            set
            {
                // Stückliste positions cannot hold an article variant. Assigning null is still
                // allowed for them.
                if (value != null && positionsTyp == PositionsTyp.Stückliste)
                {
                    throw new InvalidOperationException(
                        "In dieser Position dürfen keine Stammartikelpositionen gespeichert werden, da der Positionstyp nicht übereinstimmt.".Translate());
                }

                artikel = value;
                artikelID = DatensatzToolkit.GetNullSafeID(value);
                // If the new article's base article does not use best-before dates, any
                // best-before date on the position is cleared.
                if (artikel != null && artikel.BasisArtikel != null && !artikel.BasisArtikel.MHD)
                    MHD = null;
                // For raw-material surcharge lines, the purchase factor and unit are left as they
                // are.
                if (folgeverarbeitungsTyp != FolgeverarbeitungsTyp.Rohstoffaufpreis)
                {
                    // The purchase factor is taken from the supplier catalogue entry whenever one
                    // exists, otherwise from the article's base article. With neither, the
                    // standard factor is used. `artikelID` is already updated at this point, so
                    // the Lieferantenartikel lookup runs against the new article.
                    ekf = value == null
                        ? (Lieferantenartikel == null
                            ? EinkaufsFaktor.StandardEinkaufsFaktor
                            : EinkaufsFaktor.GetEinkaufsFaktor(Lieferantenartikel.EKFaktorID))
                        : (Lieferantenartikel == null
                            ? EinkaufsFaktor.GetEinkaufsFaktor(value.BasisArtikel.EKFaktorID)
                            : EinkaufsFaktor.GetEinkaufsFaktor(Lieferantenartikel.EKFaktorID));
                    // Only when both article and supplier entry are absent is the unit reset to
                    // the standard unit.
                    if (value == null && Lieferantenartikel == null)
                        einheit = WaWiEinheit.StandardEinheit;
                }
            }
        }

        public Basisartikel BasisArtikel => Artikel?.BasisArtikel;

        public Kundenkatalog Kundenartikel
        {
            get
            {
                if (kundenartikel == null && DatensatzToolkit.IsValidID(kundenArtikelstammID))
                {
                    try
                    {
                        // Assigns through the property setter, so the cached entry and
                        // `kundenArtikelstammID` are written together.
                        Kundenartikel = new Kundenkatalog(kundenArtikelstammID);
                    }
                    catch (ZephirRecordNotFoundException)
                    {
                        // A missing customer catalogue record clears the ID so that the load is
                        // not retried.
                        kundenartikel = null;
                        kundenArtikelstammID = 0;
                    }
                }

                return kundenartikel;
            }
            set
            {
                kundenartikel = value;
                kundenArtikelstammID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public Lieferantenkatalog Lieferantenartikel
        {
            get
            {
                // Supplier catalogue data exists only for Lieferantenartikel positions, and every
                // other type reads as null.
                if (positionsTyp != PositionsTyp.Lieferantenartikel)
                    return null;

                if (lieferantenartikel == null)
                {
                    if (DatensatzToolkit.IsValidID(katalogartikelID))
                    {
                        try
                        {
                            // A stored catalogue ID is loaded together with the current purchase
                            // factor's ID.
                            lieferantenartikel = new Lieferantenkatalog(katalogartikelID, ekf.ID);
                        }
                        catch (ZephirRecordNotFoundException)
                        {
                            lieferantenartikel = null;
                            katalogartikelID = 0;
                        }
                    }
                    else if (katalogartikelID == 0)
                    {
                        // With ID 0, the entry is searched by article variant and the document's
                        // business partner, narrowed by order number when one is set.
                        try
                        {
                            var value = dbConn.getSingleColumn_Int32(
                                "SELECT LieferantenArtikelstammID FROM lieferantenartikelstamm WHERE VariantenID=" +
                                artikelID + " AND LieferantID=" + beleg.GeschäftspartnerID +
                                (!string.IsNullOrEmpty(Bestellnummer)
                                     ? " AND aBestellnummer=" + DbTools.ValueToDBValue(Bestellnummer)
                                     : ""));

                            // The match is used and its ID stored only when exactly one row comes
                            // back. No match or several matches leave the entry null, so the
                            // search runs again on the next read.
                            if (value != null && value.Count == 1)
                            {
                                lieferantenartikel = new Lieferantenkatalog(value[0], ekf.ID);
                                katalogartikelID = value[0];
                                return lieferantenartikel;
                            }
                        }
                        catch (ZephirRecordNotFoundException)
                        {
                            lieferantenartikel = null;
                            katalogartikelID = 0;
                        }
                    }
                }

                return lieferantenartikel;
            }
            set
            {
                // A non-null entry requires the Lieferantenartikel position type. Null may be
                // assigned to any position.
                if (value != null && positionsTyp != PositionsTyp.Lieferantenartikel)
                {
                    throw new InvalidOperationException(
                        "In dieser Position dürfen keine Lieferantenartikelpositionen gespeichert werden, da der Positionstyp nicht übereinstimmt.".Translate());
                }

                lieferantenartikel = value;
                katalogartikelID = DatensatzToolkit.GetNullSafeID(value);
                if (positionsTyp == PositionsTyp.Lieferantenartikel)
                {
                    // The quantity per price is reset to 1 first. When a value is assigned, it is
                    // overwritten below by the entry's own quantity per price, so 1 remains only
                    // when the entry is cleared.
                    MengeProPreis = 1;
                }

                if (value != null)
                {
                    ArtikelID = value.VariantenID;
                    // The article's data is copied into the position first. The supplier-specific
                    // fields set afterwards override whatever that copy wrote.
                    if (DatensatzToolkit.IsValidID(value.VariantenID))
                    {
                        Variante v = Variante.Load(value.VariantenID);
                        Belege.ArtikeldatenInPosÜbernehmen(this, v);
                    }

                    MengeProPreis = value.MengeProPreis;
                    // The base article's sales unit wins when that mode is on and the entry has an
                    // article. Otherwise the supplier's unit applies, unless a sales unit was
                    // already chosen explicitly.
                    if (bLieferantenartikelMitBasisartikelVerkauf && value.Artikel != null)
                    {
                        einheit = value.Artikel.BasisArtikel.VkEinheit;
                    }
                    else
                    {
                        if (!bVerkaufseinheitAusgewählt)
                        {
                            einheit = value.WaWiEinheit;
                        }
                    }

                    EinheitUmrechnungsFaktorZurAnzeige = value.FaktorEkZuLagerZurAnzeige;
                    bFaktorLagerZuEk = value.bFaktorLagerZuEk;
                    bestellnummer = value.Bestellnummer;
                    // The article number shown on the position becomes the supplier's order
                    // number, the same value as `bestellnummer`.
                    artikelNummer = value.Bestellnummer;
                    zeichnungsnummer = value.Zeichnungsnummer;
                    version = value.Version;
                }
            }
        }

        public Projekt Projekt
        {
            get
            {
                // Loaded once from `projektID` when it is non-zero, and then kept.
                if (projekt == null && projektID != 0)
                    projekt = new Projekt(projektID);
                return projekt;
            }
            set
            {
                projekt = value;
                projektID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public VDAverwendungsschlüssel VDAverwSchl
        {
            get => vdaVerwSchl;
            set => vdaVerwSchl = value;
        }
        /// <summary>
        /// These three due dates are plain auto properties with no loading or history logic.
        /// </summary>
        public ZephirDate FälligkeitsDatum { get; set; }
        public ZephirDate FälligkeitsDatumBestätigt { get; set; }
        public ZephirDate FälligkeitsDatum2 { get; set; }
    }
}
