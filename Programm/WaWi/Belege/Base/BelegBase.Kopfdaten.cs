/*
 * Header data of a Beleg (document): references such as account, cost centres, cost units,
 * representatives, bank details, business partner, contact, payment terms, editor and account
 * manager. Each is stored as an ID field plus a cached object that the getter loads on first use,
 * and each setter records the change in History and keeps the ID in step. The Geschäftspartner and
 * Ansprechpartner setters also cascade into other fields. They copy names and address, currency,
 * price list, payment data and print flags, and they create, update or delete delivery addresses,
 * in some cases after asking the user in a dialog. Both setters work on the Lieferanschriften
 * collection, which is filled from the database on first access, and the partner setter may reset
 * the contact through its own setter.
 */
using Daten.Wawi;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Zahlungsbedingungen;
using PersonalModul;
using Tools;
using Tools.Basis;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using System;
using System.Collections.Generic;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verträge;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// BelegBase
    /// </summary>
    public abstract partial class BelegBase : BelegExt, IBeleg
    {
        /// <summary>
        /// Standardkonto
        /// </summary>
        public SachKonto DefaultKonto
        {
            // The account is loaded only when kontoID is valid and nothing is cached yet. Later
            // reads return the cached object, so kontoID and the cache stay consistent only if
            // changes go through the setter.
            get
            {
                if (kontoID.IsValidID() && defaultkonto == null)
                {
                    // With an attached Belegcontroller the account is loaded through it; otherwise
                    // a SachKonto is built directly from kontoID.
                    defaultkonto = ((Belegcontroller != null) ? Belegcontroller.SachkontoLaden(kontoID) : new SachKonto(kontoID));
                }
                return defaultkonto;
            }
            set
            {
                // The ID is taken from the new value before logging. History receives the cached
                // field, not the property, so the old value it records is null whenever the getter
                // never loaded the account.
                kontoID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Konto"), defaultkonto, value);
                defaultkonto = value;
            }
        }

        /// <summary>
        /// Standardkostenstelle 1
        /// </summary>
        public Kostenstelle DefaultKostenstelle
        {
            // Same lazy pattern as DefaultKonto, but the cost centre is always built from the user
            // field and kostenstelleID.
            get
            {
                if (kostenstelleID.IsValidID() && defaultKostenstelle == null)
                {
                    defaultKostenstelle = new Kostenstelle(user, kostenstelleID);
                }
                return defaultKostenstelle;
            }
            set
            {
                // A null value stores whatever GetNullSafeID returns for null, so the getter will
                // not reload until a valid ID is set again.
                kostenstelleID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Kostenstelle 1"), defaultKostenstelle, value);
                defaultKostenstelle = value;
            }
        }

        /// <summary>
        /// Standardkostenstelle 2
        /// </summary>
        public Kostenstelle DefaultKostenstelle2
        {
            get
            {
                if (kostenstelleID2.IsValidID() && defaultKostenstelle2 == null)
                {
                    defaultKostenstelle2 = new Kostenstelle(user, kostenstelleID2);
                }
                return defaultKostenstelle2;
            }
            set
            {
                kostenstelleID2 = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Kostenstelle 2"), defaultKostenstelle2, value);
                defaultKostenstelle2 = value;
            }
        }

        /// <summary>
        /// Standardkostenstelle 3
        /// </summary>
        public Kostenstelle DefaultKostenstelle3
        {
            get
            {
                if (kostenstelleID3.IsValidID() && defaultKostenstelle3 == null)
                {
                    defaultKostenstelle3 = new Kostenstelle(user, kostenstelleID3);
                }
                return defaultKostenstelle3;
            }
            set
            {
                kostenstelleID3 = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Kostenstelle 3"), defaultKostenstelle3, value);
                defaultKostenstelle3 = value;
            }
        }

        /// <summary>
        /// Standardkostenträger 1
        /// </summary>
        public Kostenstelle DefaultKostenträger
        {
            // Cost units use the Kostenstelle type as well and are loaded the same way, from
            // kostenträgerID.
            get
            {
                if (kostenträgerID.IsValidID() && defaultKostenträger == null)
                {
                    defaultKostenträger = new Kostenstelle(user, kostenträgerID);
                }
                return defaultKostenträger;
            }
            set
            {
                kostenträgerID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Kostenträger 1"), defaultKostenträger, value);
                defaultKostenträger = value;
            }
        }

        /// <summary>
        /// Standardkostenträger 2
        /// </summary>
        public Kostenstelle DefaultKostenträger2
        {
            get
            {
                if (kostenträgerID2.IsValidID() && defaultKostenträger2 == null)
                {
                    defaultKostenträger2 = new Kostenstelle(user, kostenträgerID2);
                }
                return defaultKostenträger2;
            }
            set
            {
                kostenträgerID2 = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Kostenträger 2"), defaultKostenträger2, value);
                defaultKostenträger2 = value;
            }
        }

        /// <summary>
        /// Standardkostenträger 3
        /// </summary>
        public Kostenstelle DefaultKostenträger3
        {
            get
            {
                if (kostenträgerID3.IsValidID() && defaultKostenträger3 == null)
                {
                    defaultKostenträger3 = new Kostenstelle(user, kostenträgerID3);
                }
                return defaultKostenträger3;
            }
            set
            {
                kostenträgerID3 = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Kostenträger 3"), defaultKostenträger3, value);
                defaultKostenträger3 = value;
            }
        }

        /// <summary>
        /// Standardvertreter1
        /// </summary>
        public Vertreter DefaultVertreter1
        {
            // Unlike the cost-centre getters, this tests the ID against 0 instead of calling
            // IsValidID before constructing the Vertreter.
            get
            {
                if (defaultVertreter1 == null && defaultVertreterID1 != 0)
                {
                    defaultVertreter1 = new Vertreter(user, defaultVertreterID1);
                }
                return defaultVertreter1;
            }
            set
            {
                // Here History is written first, then the object, and the ID is derived from the
                // new object last.
                History.OnUpdateValue(Sprachtools.Translate("Vertreter 1"), defaultVertreter1, value);
                defaultVertreter1 = value;
                defaultVertreterID1 = defaultVertreter1.GetNullSafeID();
            }
        }

        /// <summary>
        /// Standardvertreter2
        /// </summary>
        public Vertreter DefaultVertreter2
        {
            get
            {
                if (defaultVertreter2 == null && defaultVertreterID2 != 0)
                {
                    defaultVertreter2 = new Vertreter(user, defaultVertreterID2);
                }
                return defaultVertreter2;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Vertreter 2"), defaultVertreter2, value);
                defaultVertreter2 = value;
                defaultVertreterID2 = defaultVertreter2.GetNullSafeID();
            }
        }

        /// <summary>
        /// BelegDatum
        /// </summary>
        public override ZephirDate BelegDatum
        {
            // A stored date wins. Without one, the current date from the database connection is
            // returned but not cached, so every read asks the connection again.
            get
            {
                if (belegDatum != null)
                {
                    return belegDatum;
                }
                return new ZephirDate(DbConnection.Current.GetDateTime(false).Date);
            }
            set
            {
                // Assigning null brings the database-date fallback of the getter back into effect.
                History.OnUpdateValue(Sprachtools.Translate("Belegdatum"), belegDatum, value);
                belegDatum = value;
            }
        }

        /// <summary>
        /// LeistungsDatum
        /// </summary>
        public ZephirDate LeistungsDatum
        {
            // Plain field access, with no History entry, unlike BelegDatum.
            get
            {
                return leistungsDatum;
            }
            set
            {
                leistungsDatum = value;
            }
        }

        /// <summary>
        /// Erstellt
        /// </summary>
        public ZephirDate Erstellt => erstellt;

        /// <summary>
        /// Geändert
        /// </summary>
        public ZephirDate Geändert => geändert;

        /// <summary>
        /// Gibt die Zeit an, wo die letzte Zahlung von diesem Beleg erfolgte
        /// </summary>
        public ZephirDate LetzteZahlung
        {
            // Plain field access without History, so changes to the last payment date are not
            // logged.
            get
            {
                return letzteZahlung;
            }
            set
            {
                letzteZahlung = value;
            }
        }

        /// <summary>
        /// Auflistung der Lieferanschriften
        /// </summary>
        public LieferanschriftCollection Lieferanschriften
        {
            // The collection is built once on first access; the setter or later code can replace
            // it.
            get
            {
                if (lieferAnschriften == null)
                {
                    lieferAnschriften = new LieferanschriftCollection();
                    // An order with a fixed delivery address only gets that address. Every other
                    // case loads all delivery address IDs stored for this Beleg's ID.
                    if (belegTyp == BelegTyp.Bestellungbeleg && fixeLieferanschriftID != 0)
                    {
                        // The getter never calls Add itself; each Lieferanschrift is constructed
                        // with this Beleg passed in.
                        new Lieferanschrift(this, fixeLieferanschriftID);
                    }
                    else
                    {
                        foreach (object item in dbConn.getSingleColumn_Raw("SELECT BestellungLieferanschriftenID FROM bestellunglieferanschriften WHERE BelegID=" + ID))
                        {
                            new Lieferanschrift(this, Convert.ToInt32(item));
                        }
                    }
                }
                return lieferAnschriften;
            }
            // Replaces the cached collection without touching the database.
            set
            {
                lieferAnschriften = value;
            }
        }

        /// <summary>
        /// Zahlungsart
        /// </summary>
        public ZahlungsArt Zahlungsart
        {
            get
            {
                return zahlungsart;
            }
            set
            {
                // Other setters in this class, such as Geschäftspartner, also go through this
                // property, so their payment-type changes are logged too.
                History.OnUpdateValue(Sprachtools.Translate("Zahlungsart"), zahlungsart, value);
                zahlungsart = value;
            }
        }

        /// <summary>
        /// Bankverbindung des Geschäftspartners
        /// </summary>
        public Bankverbindung Bankverbindung
        {
            get
            {
                // Lazy load from bankverbindungID, the same pattern as the other references.
                if (bankverbindung == null && bankverbindungID.IsValidID())
                {
                    bankverbindung = new Bankverbindung(bankverbindungID);
                }
                return bankverbindung;
            }
            set
            {
                // History records only the IBAN of the old and new bank details, not the whole
                // objects.
                History.OnUpdateValue(Sprachtools.Translate("Bankverbindung"), bankverbindung?.IBAN, value?.IBAN);
                bankverbindung = value;
                // A null value stores -1 explicitly, so the getter's IsValidID check keeps it from
                // loading.
                bankverbindungID = ((bankverbindung != null) ? bankverbindung.BankverbindungID : (-1));
            }
        }

        /// <summary>
        /// Anschrift
        /// </summary>
        public Anschrift Anschrift => anschrift;

        /// <summary>
        /// Geschäftspartner
        /// </summary>
        public WaWi.Geschäftspartner.Geschäftspartner Geschäftspartner
        {
            get
            {
                if (geschäftspartnerID.IsValidID() && firma == null)
                {
                    // The partner is loaded through GeschäftspartnerLaden instead of a
                    // constructor, once per cached value.
                    firma = GeschäftspartnerLaden(geschäftspartnerID);
                }
                return firma;
            }
            set
            {
                // Computed before firma is overwritten. It decides below whether representatives,
                // delivery addresses and the fixed delivery address are reset.
                bool changedValue = !firma.Vergleich(value);
                History.OnUpdateValue(Sprachtools.Translate("Geschäftspartner"), firma, value);
                firma = value;
                geschäftspartnerID = value.GetNullSafeID();
                // Clearing the partner wipes the copied names and number, resets bank details and
                // picks the default payment type for purchase or sales documents, then stops.
                if (firma == null)
                {
                    lieferantenBez = "";
                    lieferantenBez2 = "";
                    lieferantenBez3 = "";
                    lieferantenAnsp = "";
                    lieferantennummer = 0;
                    Bankverbindung = null;
                    if (BelegTypen.IstEinkaufbeleg(belegTyp))
                    {
                        Zahlungsart = Wawieinrichtung.EKZahlungsart;
                    }
                    else
                    {
                        Zahlungsart = Wawieinrichtung.VKZahlungsart;
                    }
                    return;
                }
                // A different partner drops both representatives and the second representative's
                // share.
                if (changedValue)
                {
                    DefaultVertreter1 = null;
                    DefaultVertreter2 = null;
                    DefaultVertreterAnteil2 = 0;
                }
                // Purchase documents need a Lieferant and sales documents a Kunde; other document
                // types pass this check with either.
                if ((BelegTypen.IstEinkaufbeleg(belegTyp) && firma.Typ != GeschäftspartnerTyp.Lieferant) || (BelegTypen.IstVerkaufbeleg(belegTyp) && firma.Typ != GeschäftspartnerTyp.Kunde))
                {
                    throw new ArgumentException(Sprachtools.Translate("Falscher Geschäftspartnertyp."));
                }
                // For this document type the partner's own setting can switch the recipient
                // printout on; it never clears the flag.
                if (belegTyp == BelegTyp.Sonstigemann && value.LeistungsempfängerDrucken)
                {
                    BelegDruckeinstellungen |= BelegDruckeinstellungen.LeistungsempfängerDrucken;
                }
                // A fixed delivery address on an order belongs to the previous partner, so it is
                // released when the partner changes.
                if (changedValue && belegTyp == BelegTyp.Bestellungbeleg && fixeLieferanschriftID != 0)
                {
                    FixeLieferanschriftID = 0;
                }
                // A partner currency switches the document currency and turns on printing in that
                // currency.
                if (firma.WaehrungID.IsValidID())
                {
                    Währung = Währung.GetByID(firma.WaehrungID);
                    BelegDruckeinstellungen |= BelegDruckeinstellungen.InBelegwährungDrucken;
                }
                if (firma.RabattiertePreise && !BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.Rabattierte_Preise))
                {
                    BelegDruckeinstellungen |= BelegDruckeinstellungen.Rabattierte_Preise;
                }
                // The exchange rate and its date are always refreshed from the current Währung,
                // even when the partner has no currency of its own.
                Kurs = Währung.KursmandantenWährung;
                KursDatum = Währung.Aktualisierungsdatum;
                // A contact from another firm is cleared through the Ansprechpartner setter, which
                // also empties LieferantenAnsp. The address choice below depends on this happening
                // first.
                if (Ansprechpartner != null && !Ansprechpartner.Firma.Vergleich(firma))
                {
                    Ansprechpartner = null;
                }
                // Names and address come from the contact when one remains, otherwise from the
                // partner itself.
                if (Ansprechpartner == null)
                {
                    lieferantenBez = firma.FirmBez1;
                    lieferantenBez2 = firma.FirmBez2;
                    lieferantenBez3 = firma.FirmBez3;
                    anschrift.Übernehmen(firma.Anschrift);
                }
                else
                {
                    lieferantenBez = Ansprechpartner.FirmBez1;
                    lieferantenBez2 = Ansprechpartner.FirmBez2;
                    lieferantenBez3 = Ansprechpartner.FirmBez3;
                    anschrift.Übernehmen(Ansprechpartner.Anschrift);
                }
                lieferantennummer = firma.Nummer;
                // With a separate invoice partner set, payment type and bank details are left
                // alone, since they are not taken from this partner.
                if (RechnungGeschäftspartner == null)
                {
                    Zahlungsart = ZahlungsartAusgeben(firma.ZahlungsArt, Wawieinrichtung, BelegTypen.IstEinkaufbeleg(belegTyp));
                    Bankverbindung = firma.Standardbankverbindung;
                }
                // The partner's payment terms apply unless this is a main document linked to a
                // contract and not a template. Example: a main document with a valid vertragid
                // keeps its terms; the same document as a template takes the partner's terms.
                if (firma.Zahlungsbedingung != null && (!BelegTypen.IstHauptbeleg(BelegTyp) || !vertragid.IsValidID() || BelegTypen.IstVorlagebeleg(BelegTyp)))
                {
                    Zahlungsbedingung = firma.Zahlungsbedingung;
                }
                // Cost centre and cost unit are set only when the partner has valid IDs. Otherwise
                // the previous values stay, built with User.Current instead of the user field.
                if (firma.KostenStelleID.IsValidID())
                {
                    DefaultKostenstelle = new Kostenstelle(User.Current, firma.KostenStelleID);
                }
                if (firma.KostenTraegerID.IsValidID())
                {
                    DefaultKostenträger = new Kostenstelle(User.Current, firma.KostenTraegerID);
                }
                // Runs after Zahlungsbedingung and Zahlungsart have been updated for the new
                // partner.
                FälligkeitsDatumBerechnen();
                KomplettLieferung = firma.NurKomplettLieferung;
                DirektLieferung = firma.DirektLieferung;
                // Gross or net pricing follows the partner only on a main document without article
                // lines, so existing line prices are not reinterpreted.
                if (BelegTypen.IstHauptbeleg(belegTyp) && ArtikelPositionen.Count == 0)
                {
                    BruttoNetto = ((firma.MwStBerechungsart == MwStBerechungsart.Inklusive) ? BruttoNetto.Brutto : BruttoNetto.Netto);
                }
                PreisListe = firma.Preisliste;
                // Customers take a separate path that ends in the return below. The code after
                // this block handles only partners that are not Kunde.
                if (firma is Kunde kunde)
                {
                    // Writes the field directly, in addition to the PreisListe property set just
                    // above.
                    preisliste = kunde.Preisliste;
                    if (changedValue)
                    {
                        // Invoices and credit notes keep their delivery addresses. For other
                        // document types, addresses not yet used by a line are deleted.
                        if (!BelegTypen.IstRechnungsbeleg(belegTyp) && !BelegTypen.IstGutschriftbeleg(belegTyp))
                        {
                            // Iterating backwards keeps the remaining indexes valid while entries
                            // are removed. Addresses still used by an article line, or referenced
                            // elsewhere (ZephirConstraintException), are silently kept.
                            for (int index = Lieferanschriften.Count - 1; index >= 0; index--)
                            {
                                try
                                {
                                    Lieferanschrift lieferanschrift = lieferAnschriften[index];
                                    if (lieferanschrift.LieferanschriftenSchonVerwendet())
                                        continue;
                                    lieferanschrift.Delete();
                                    lieferAnschriften.Remove(lieferanschrift);
                                }
                                catch (ZephirConstraintException)
                                {
                                }
                            }
                        }
                        // Main documents, picks and returns get a new default delivery address for
                        // the new customer.
                        if (BelegTypen.IstHauptbeleg(belegTyp) || belegTyp == BelegTyp.Pick || belegTyp == BelegTyp.Retoure)
                        {
                            Lieferanschrift neueLieferanschrift = new Lieferanschrift(this);
                            WaWi.Geschäftspartner.Geschäftspartner geschäftspartner;
                            // A customer with a separate ship-to partner uses that partner and its
                            // address. Otherwise the customer, its preselected contact or the
                            // document address is used.
                            if (kunde.LieferungAn != null)
                            {
                                geschäftspartner = kunde.LieferungAn;
                                neueLieferanschrift.Anschrift.Übernehmen(kunde.LieferungAn.Anschrift);
                            }
                            else
                            {
                                geschäftspartner = Geschäftspartner;
                                // The contact preselection is requested for the order document
                                // type, whatever this Beleg's own type is.
                                Ansprechpartner ansprechpartner = Belege.AnspVorauswahl(BelegTyp.Bestellungbeleg, geschäftspartner, true);
                                // tempAnsprechpartner is used when there is no preselection or
                                // when it is the same contact (same ID); a different preselected
                                // contact takes precedence over it.
                                if (tempAnsprechpartner != null && (ansprechpartner == null || ansprechpartner.ID == tempAnsprechpartner.ID))
                                {
                                    neueLieferanschrift.Anschrift.Übernehmen(tempAnsprechpartner.Anschrift);
                                }
                                else if (ansprechpartner != null)
                                {
                                    neueLieferanschrift.Anschrift.Übernehmen(ansprechpartner.Anschrift);
                                }
                                else
                                {
                                    neueLieferanschrift.Anschrift.Übernehmen(Anschrift);
                                }
                            }
                            neueLieferanschrift.SetGeschäftspartner(geschäftspartner, true);
                            neueLieferanschrift.IsDefault = true;
                            neueLieferanschrift.Save();
                            // On a document without lines, extra addresses left over after
                            // creating the new default are removed through
                            // LieferanschriftenLöschen(false).
                            if (positionen != null && positionen.Count == 0 && lieferAnschriften.Count > 1)
                            {
                                LieferanschriftenLöschen(false);
                            }
                        }
                    }
                    return;
                }
                // For non-customer partners, existing delivery addresses are kept and get the
                // partner's delivery terms, transport type, shipping info and insurance, each
                // saved at once.
                if (changedValue && (BelegTypen.IstHauptbeleg(belegTyp) || belegTyp == BelegTyp.Retoure || belegTyp == BelegTyp.Pick))
                {
                    for (int index = Lieferanschriften.Count - 1; index >= 0; index--)
                    {
                        Lieferanschrift vorhandeneLieferanschrift = lieferAnschriften[index];
                        vorhandeneLieferanschrift.Lieferbedingung = value.Lieferbedingung;
                        vorhandeneLieferanschrift.Transportart = value.Transportart;
                        vorhandeneLieferanschrift.VersandInfo = value.VersandInfoJson;
                        vorhandeneLieferanschrift.Transportversicherung = value.VersicherungJson;
                        vorhandeneLieferanschrift.Save();
                    }
                    // If no address existed, one default address is created from the document
                    // address and linked to the partner.
                    if (lieferAnschriften.Count == 0)
                    {
                        Lieferanschrift standardLieferanschrift = new Lieferanschrift(this);
                        standardLieferanschrift.Anschrift.Übernehmen(Anschrift);
                        standardLieferanschrift.SetGeschäftspartner(firma, true);
                        standardLieferanschrift.IsDefault = true;
                        standardLieferanschrift.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Ansprechpartner des Geschäftspartners
        /// </summary>
        public Ansprechpartner Ansprechpartner
        {
            get
            {
                // Loading needs the Geschäftspartner property, which may itself load the partner
                // first.
                if (anspID.IsValidID() && ansp == null)
                {
                    ansp = new Ansprechpartner(Geschäftspartner, anspID);
                }
                return ansp;
            }
            set
            {
                // Both flags are captured before ansp is replaced. hatteAnsprechpartner gates the
                // dialog below, and anspGeändert marks a real change.
                bool hatteAnsprechpartner = ansp != null;
                bool anspGeändert = !ansp.Vergleich(value);
                History.OnUpdateValue(Sprachtools.Translate("Ansprechpartner"), ansp, value);
                ansp = value;
                anspID = value.GetNullSafeID();
                if (ansp != null)
                {
                    // Delivery address handling only happens for delivery notes, sales orders,
                    // picking lists and return orders; other types just copy the contact data
                    // below.
                    if (belegTyp == BelegTyp.Lieferschein || belegTyp == BelegTyp.Auftrag || belegTyp == BelegTyp.Kommissionierliste || BelegTypen.IstRetoureauftrag(belegTyp))
                    {
                        bool anspGefunden = false;
                        bool dialogAnzeigen = false;
                        Lieferanschrift lieferanschriftErster = GetDefaultLieferanschrift();
                        Lieferanschrift firstLieferanschrift = lieferanschriftErster;
                        // Each address is checked in turn. An address holding this contact marks
                        // it found, and the last match is kept. A same-firm address without any
                        // contact receives it and is saved. A same-firm address with another
                        // contact only arms the dialog.
                        foreach (Lieferanschrift lieferAnschrift in Lieferanschriften)
                        {
                            if (lieferAnschrift.Ansprechpartner != null && lieferAnschrift.Ansprechpartner.ID == ansp.ID)
                            {
                                anspGefunden = true;
                                lieferanschriftErster = lieferAnschrift;
                                firstLieferanschrift = lieferAnschrift;
                            }
                            else if (ansp.Firma.Vergleich(lieferAnschrift.Geschäftspartner) && lieferAnschrift.Ansprechpartner == null && lieferAnschrift.AnsprechpartnerName == "")
                            {
                                lieferAnschrift.Ansprechpartner = ansp;
                                lieferAnschrift.Anschrift.Übernehmen(ansp.Anschrift);
                                lieferAnschrift.Save();
                            }
                            else if (anspGeändert && ansp.Firma.Vergleich(lieferAnschrift.Geschäftspartner))
                            {
                                // The dialog is armed only if the address-change dialog is enabled
                                // and the document already had a contact before this assignment.
                                dialogAnzeigen = (AnschriftÄnderungsDialogAktiv && hatteAnsprechpartner);
                            }
                        }
                        // A contract number from the main document suppresses the first dialog
                        // below.
                        string vertragNummerFromHauptBeleg = Vertrag.GetVertragNummerFromHauptBeleg(ID);
                        // When the contact already has one of several addresses, and the document
                        // is not initialising, the user may make that address the default or move
                        // all lines to it.
                        if (anspGefunden && lieferAnschriften.Count > 1 && !initialisiereBeleg)
                        {
                            if (string.IsNullOrEmpty(vertragNummerFromHauptBeleg))
                            {
                                (bool, bool, bool, bool)? anspÄnderungsDlg = VerweisManager.Instanz.ShowAnspÄnderungsDlg(anspGefunden, (lieferanschriftErster == null) ? (-1) : lieferanschriftErster.GeschäftspartnerID);
                                if (anspÄnderungsDlg.HasValue)
                                {
                                    // Item1 sets the found address as default; Item2 reassigns
                                    // every article line to it and saves each line.
                                    var (standardSetzen, _, _, _) = anspÄnderungsDlg.Value;
                                    if (standardSetzen)
                                    {
                                        defaultLieferanschriftID = lieferanschriftErster.ID;
                                    }
                                    if (anspÄnderungsDlg.Value.Item2)
                                    {
                                        foreach (IArtikelPosition artikelPosition in ArtikelPositionen)
                                        {
                                            artikelPosition.Lieferanschrift = firstLieferanschrift;
                                            artikelPosition.Save();
                                        }
                                    }
                                }
                            }
                        }
                        else if (dialogAnzeigen)
                        {
                            (bool, bool, bool, bool)? anspÄnderungsDlg2 = VerweisManager.Instanz.ShowAnspÄnderungsDlg(false, geschäftspartnerID);
                            // A null result means the dialog gave no choice, so nothing changes.
                            // Item3 replaces the addresses and Item4 adds one; replace is checked
                            // first.
                            if (anspÄnderungsDlg2.HasValue)
                            {
                                var (_, _, ersetzen, hinzufügen) = anspÄnderungsDlg2.Value;
                                if (ersetzen)
                                {
                                    // Replacing first moves every line to the default address, so
                                    // no line still points to an address that is about to be
                                    // deleted.
                                    Lieferanschrift lieferanschrift = GetDefaultLieferanschrift();
                                    foreach (IArtikelPosition artikelPosition2 in ArtikelPositionen)
                                    {
                                        artikelPosition2.Lieferanschrift = lieferanschrift;
                                        artikelPosition2.Save();
                                    }
                                    int anzahl = Lieferanschriften.Count;
                                    int index = anzahl - 1;
                                    // Walks backwards so removals do not shift the indexes still
                                    // to be visited. Every address whose ID differs from the
                                    // default is deleted.
                                    for (; index >= 0; index--)
                                    {
                                        Lieferanschrift vorhandeneLieferanschrift = lieferAnschriften[index];
                                        if (vorhandeneLieferanschrift.ID != lieferanschrift.ID)
                                        {
                                            vorhandeneLieferanschrift.Delete();
                                            lieferAnschriften.Remove(vorhandeneLieferanschrift);
                                        }
                                    }
                                    // After the deletions the entry left at index 0 is the default
                                    // address, which is rewritten with the document names, partner
                                    // and contact.
                                    firstLieferanschrift = lieferAnschriften[0];
                                    firstLieferanschrift.Bezeichnung = lieferantenBez;
                                    firstLieferanschrift.Bezeichnung2 = lieferantenBez2;
                                    firstLieferanschrift.Bezeichnung3 = lieferantenBez3;
                                    firstLieferanschrift.SetGeschäftspartner(Geschäftspartner, true);
                                    if (Ansprechpartner != null)
                                    {
                                        firstLieferanschrift.Ansprechpartner = Ansprechpartner;
                                    }
                                    firstLieferanschrift.AnsprechpartnerName = ansp.VollName;
                                    firstLieferanschrift.Anschrift.Übernehmen(ansp.Anschrift);
                                    firstLieferanschrift.Save();
                                }
                                else if (hinzufügen)
                                {
                                    // Adding builds a new address with the same data as the
                                    // replace case. Item1 and Item2 then decide whether it becomes
                                    // the default and receives all lines.
                                    firstLieferanschrift = new Lieferanschrift(this);
                                    firstLieferanschrift.Bezeichnung = lieferantenBez;
                                    firstLieferanschrift.Bezeichnung2 = lieferantenBez2;
                                    firstLieferanschrift.Bezeichnung3 = lieferantenBez3;
                                    firstLieferanschrift.SetGeschäftspartner(Geschäftspartner, true);
                                    if (Ansprechpartner != null)
                                    {
                                        firstLieferanschrift.Ansprechpartner = Ansprechpartner;
                                    }
                                    firstLieferanschrift.AnsprechpartnerName = ansp.VollName;
                                    firstLieferanschrift.Anschrift.Übernehmen(ansp.Anschrift);
                                    firstLieferanschrift.Save();
                                    if (anspÄnderungsDlg2.Value.Item1)
                                    {
                                        defaultLieferanschriftID = firstLieferanschrift.ID;
                                    }
                                    if (anspÄnderungsDlg2.Value.Item2)
                                    {
                                        foreach (IArtikelPosition artikelPosition3 in ArtikelPositionen)
                                        {
                                            artikelPosition3.Lieferanschrift = firstLieferanschrift;
                                            artikelPosition3.Save();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Whatever the document type, a non-null contact overwrites the contact name,
                    // the firm names, the document address and the price list.
                    lieferantenAnsp = ansp.VollName;
                    lieferantenBez = Ansprechpartner.FirmBez1;
                    lieferantenBez2 = Ansprechpartner.FirmBez2;
                    lieferantenBez3 = Ansprechpartner.FirmBez3;
                    Anschrift.Übernehmen(ansp.Anschrift);
                    PreisListe = ansp.Firma.Preisliste;
                }
                else
                {
                    // Goes through the property, not the field, when the contact is cleared.
                    LieferantenAnsp = "";
                }
            }
        }

        /// <summary>
        /// Zahlungsbedingung
        /// </summary>
        public override Zahlungsbedingung Zahlungsbedingung
        {
            get
            {
                // Without a stored value, the user's standard payment terms are loaded and cached,
                // so this getter does not return null from the shown code.
                if (zahlungsbedingung == null)
                {
                    zahlungsbedingung = Zahlungsbedingung.GetStandardZBedingung(user);
                }
                return zahlungsbedingung;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Zahlungsbedingung"), zahlungsbedingung, value);
                // Null is replaced with the standard terms, so the field is set to a non-null
                // value again.
                zahlungsbedingung = ((value != null) ? value : Zahlungsbedingung.GetStandardZBedingung(user));
                zahlungsbedingung.WerteÜbernehmen(zahlungsbedingung);
            }
        }

        /// <summary>
        /// Steuerschlüssel
        /// </summary>
        public override Steuerschlüsselwrapper Steuerschlüssel => stSchl;

        /// <summary>
        /// Bearbeiter
        /// </summary>
        public User Bearbeiter
        {
            get
            {
                // Lazy load from bearbeiterID, with false passed to the User constructor.
                if (bearbeiter == null && bearbeiterID.IsValidID())
                {
                    bearbeiter = new User(bearbeiterID, false);
                }
                return bearbeiter;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Bearbeiter"), bearbeiter, value);
                bearbeiter = value;
                bearbeiterID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// Betreuer
        /// </summary>
        public Mitarbeiter Betreuer
        {
            get
            {
                if (betreuer == null && betreuerID.IsValidID())
                {
                    // Lazy load of the account manager from betreuerID.
                    betreuer = new Mitarbeiter(betreuerID, false, true);
                }
                return betreuer;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Betreuer"), betreuer, value);
                betreuer = value;
                betreuerID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// Gesamtgewicht
        /// </summary>
        public WertEinheit Gesamtgewicht
        {
            get
            {
                return gesamtGewicht;
            }
            set
            {
                gesamtGewicht = value;
            }
        }
    }
}
