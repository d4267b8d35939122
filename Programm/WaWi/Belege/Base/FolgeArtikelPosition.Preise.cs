/*
 * Gives a follow-up position of a purchase document its prices, quantities, identifiers and texts:
 * the net, gross, discounted and total prices, margin, gross profit and a correction text for GAEB
 * invoices. Many values are read straight from BestellungsPosition, where most setters discard the
 * value. The texts fall back to VorgängerPosition unless they are overridden here. The stored
 * fields einzelpreis, rabatt and vkpreis are tied together: setting EinzelPreis or Rabatt
 * recomputes VKpreis, and a changed VKpreis or Lieferantenrabatt writes an entry to the document
 * history. The document's BruttoNetto, GaebModus and print settings choose which branch each
 * getter takes.
 */
using System;

namespace WaWi.Belege.Base
{
    public partial class FolgeArtikelPosition : WaWi.Belege.Interfaces.IArtikelPosition, WaWi.Belege.Interfaces.IPosition, DatabaseLibrary.IDatabaseRow, WaWi.Artikel.Lagerverwaltung.Lagerplanung.ILagerplanung, IDisposable
    {
        /// <inheritdoc/>
        public virtual decimal EinheitUmrechnungsFaktorZurAnzeige => BestellungsPosition.EinheitUmrechnungsFaktorZurAnzeige;

        /// <inheritdoc/>
        public virtual decimal EinheitUmrechnungsFaktorZurBerechnung => BestellungsPosition.EinheitUmrechnungsFaktorZurBerechnung;

        /// <inheritdoc/>
        public virtual decimal EinzelNettoEKP
        {
            // Starts from the net purchase-unit price, scales it by MengeProPreis when the sales
            // unit is selected, then divides by the supplier article's price quantity over its
            // purchase-to-stock factor, times the base article's factor and EKMenge. Example:
            // price 12, supplier MengeProPreis 10 and factor 2, base factor 2 and EKMenge 1 give a
            // divisor of (10 / 2) * 2 * 1 = 10, so the result is 1.2.
            get
            {
                var ekpreis = EinzelPreisInEinkaufsEinheitNetto;
                // The sales-unit scaling happens before the early return, so it also applies when
                // the article data is absent.
                if(bVerkaufseinheitAusgewählt)
                    ekpreis *= MengeProPreis;
                // Without a supplier article or base article there are no factors to divide by, so
                // the price is rounded to the document's price decimals instead of the quantity
                // decimals used below.
                if (Lieferantenartikel is null || BasisArtikel is null)
                    return Math.Round(ekpreis, beleg.NksPreise);
                ekpreis /= (Lieferantenartikel.MengeProPreis / Lieferantenartikel.FaktorEkZuLagerZurBerechnung) * BasisArtikel.FaktorEkZuLagerZurBerechnung * BasisArtikel.EKMenge;
                return Math.Round(ekpreis, einr.MengenAngabenMaxNKS);
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreis
        {
            get
            {
                return einzelpreis;
            }
            // Setting the unit price always recomputes the discounted price VKpreis, so VKpreis
            // logs a history entry whenever the result changes.
            set
            {
                einzelpreis = value;
                // The discounted single price is computed for quantity 1 and price unit 1. The
                // discount becomes 0 when an article is set and its base article does not allow
                // position discounts. Rounding uses the setup's decimals for discounted unit
                // prices, not the document's decimals.
                VKpreis = Belege.PositionsGesamtpreisBerechnen(einzelpreis, 1, 1, (Artikel != null && !BasisArtikel.PositionsRabatt) ? 0m : rabatt, WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.NKSEinzelpreisRabattiert, bVerkaufseinheitAusgewählt);
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreisBrutto
        {
            get
            {
                // In a gross document the stored unit price is already gross. Otherwise tax is
                // added to it, using rate 0 when the position has no tax key, which leaves the
                // price unchanged apart from rounding.
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Brutto)
                {
                    return EinzelPreis;
                }
                else
                {
                    return WindowsControlLibrary.Misc.FMath.Round(WindowsControlLibrary.Misc.FMath.NettoSteuernAufschlagen(einzelpreis, Steuerschlüssel == null ? 0 : Steuerschlüssel.Steuersatz));
                }
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreisInEinkaufsEinheit
        {
            // Converts the stored unit price into the purchase unit only when the sales unit is
            // selected. Example: 2.50 per piece with a factor of 12 gives 30.00, rounded to the
            // setup's maximum quantity decimals.
            get
            {
                decimal einzelPreisInEinkaufsEinheit = einzelpreis;
                if (bVerkaufseinheitAusgewählt)
                    einzelPreisInEinkaufsEinheit *= EinheitUmrechnungsFaktorZurBerechnung;
                return Math.Round(einzelPreisInEinkaufsEinheit, einr.MengenAngabenMaxNKS);
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreisInEinkaufsEinheitBrutto
        {
            get
            {
                // Same conversion as EinzelPreisInEinkaufsEinheit, but it starts from the gross
                // unit price, so a net document gets tax added first.
                decimal einzelPreisInEinkaufsEinheit = EinzelPreisBrutto;
                if (bVerkaufseinheitAusgewählt)
                    einzelPreisInEinkaufsEinheit *= EinheitUmrechnungsFaktorZurBerechnung;
                return Math.Round(einzelPreisInEinkaufsEinheit, einr.MengenAngabenMaxNKS);
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreisInEinkaufsEinheitNetto
        {
            get
            {
                // Same conversion, starting from the net unit price. EinzelNettoEKP builds on this
                // value.
                decimal einzelPreisInEinkaufsEinheit = EinzelPreisNetto;
                if (bVerkaufseinheitAusgewählt)
                    einzelPreisInEinkaufsEinheit *= EinheitUmrechnungsFaktorZurBerechnung;
                return Math.Round(einzelPreisInEinkaufsEinheit, einr.MengenAngabenMaxNKS);
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreisNetto
        {
            get
            {
                // Any document that is not net is treated as gross here, so tax is taken off the
                // stored price. With no tax key the rate is 0.
                if (beleg.BruttoNetto != WindowsControlLibrary.Belege.BruttoNetto.Netto)
                {
                    return WindowsControlLibrary.Misc.FMath.Round(WindowsControlLibrary.Misc.FMath.BruttoSteuernAbschlagen(einzelpreis, Steuerschlüssel == null ? 0 : Steuerschlüssel.Steuersatz));
                }
                else
                {
                    return EinzelPreis;
                }
            }
        }

        /// <inheritdoc/>
        public virtual decimal EinzelPreisNettoNachRabatt => EinzelPreisNetto - (EinzelPreisNetto * (Rabatt / 100));

        /// <inheritdoc/>
        public virtual decimal EKP
        {
            get { return ekp; }
            // The supplier discount is recomputed from the new purchase price and the current unit
            // price, but only when it is already nonzero. A discount of 0 stays 0.
            set
            {
                ekp = value;
                // Assigning through the Lieferantenrabatt property, not the field, logs the change
                // to the history when the value differs.
                if (Lieferantenrabatt != 0m)
                    Lieferantenrabatt = Belege.PositionsRabattBerechnen(ekp, EinzelPreis, 1, 1, bVerkaufseinheitAusgewählt);
            }
        }

        /// <inheritdoc/>
        public virtual decimal FaktorEkZuLagerZurAnzeige => BestellungsPosition.FaktorEkZuLagerZurAnzeige;

        /// <inheritdoc/>
        public virtual decimal FaktorEkZuLagerZurBerechnung => BestellungsPosition.FaktorEkZuLagerZurBerechnung;

        /// <summary>
        /// Total purchase price for the quantity. With the sales unit selected, the quantity is
        /// first converted to purchase units. Example: Menge 24 with a factor of 12 counts as 2.
        /// </summary>
        private decimal GesamtEKP => WindowsControlLibrary.Misc.FMath.Round(Belege.GesamtEkpBerechnen(EKP, bVerkaufseinheitAusgewählt ? Menge / EinheitUmrechnungsFaktorZurBerechnung : Menge, MengeProPreis));

        /// <inheritdoc/>
        public virtual decimal GesamtPreis
        {
            get
            {
                // In GAEB mode the total is the stored value set through GesamtPreisGaeb and is
                // not derived from price and quantity.
                if (beleg.GaebModus)
                {
                    return GesamtPreisGaeb;
                }
                else
                {
                    // VKpreis already contains the position discount, so the discount is passed as
                    // 0 here to avoid applying it twice. The menge field is used directly rather
                    // than the virtual Menge property, and the result is rounded to the document
                    // currency's decimals.
                    return Belege.PositionsGesamtpreisBerechnen(VKpreis, MengeProPreis, menge, 0, beleg.NksBelegwährung, bVerkaufseinheitAusgewählt);
                }
            }
        }

        /// <inheritdoc/>
        public virtual decimal GesamtPreisBrutto
        {
            get
            {
                if (beleg.GaebModus)
                {
                    return GesamtPreisBruttoGaeb;
                }
                else
                {
                    // In a gross document the total is already gross. Otherwise tax is added at
                    // the tax key's rate, or at 0 without one. Steuerbetrag relies on this and on
                    // GesamtPreisNetto.
                    if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Brutto)
                    {
                        return GesamtPreis;
                    }
                    else
                    {
                        return WindowsControlLibrary.Misc.FMath.Round(
                            WindowsControlLibrary.Misc.FMath.NettoSteuernAufschlagen(GesamtPreis,
                            Steuerschlüssel == null ? 0 : Steuerschlüssel.Steuersatz));
                    }
                }
            }
        }
        public bool IsBedarfsposition { get; set; } = false;

        /// <inheritdoc/>
        public virtual decimal GesamtPreisBruttoGaeb
        {
            get
            {
                // Same gross conversion as GesamtPreisBrutto, applied to the stored GAEB total
                // regardless of GaebModus.
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Brutto)
                {
                    return GesamtPreisGaeb;
                }
                else
                {
                    return WindowsControlLibrary.Misc.FMath.Round(
                        WindowsControlLibrary.Misc.FMath.NettoSteuernAufschlagen(GesamtPreisGaeb,
                        Steuerschlüssel == null ? 0 : Steuerschlüssel.Steuersatz));
                }
            }
        }

        /// <inheritdoc/>
        public virtual decimal GesamtPreisGaeb
        {
            get
            {
                return gesamtpreisGaeb;
            }
            set
            {
                gesamtpreisGaeb = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal GesamtPreisNetto
        {
            get
            {
                if (beleg.GaebModus)
                {
                    return GesamtPreisNettoGaeb;
                }
                else
                {
                    // Mirrors GesamtPreisBrutto: in a net document the total is returned as is,
                    // and in any other document tax is taken off.
                    if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Netto)
                    {
                        return GesamtPreis;
                    }
                    else
                    {
                        return WindowsControlLibrary.Misc.FMath.Round(
                            WindowsControlLibrary.Misc.FMath.BruttoSteuernAbschlagen(GesamtPreis,
                            Steuerschlüssel == null ? 0 : Steuerschlüssel.Steuersatz));
                    }
                }
            }
        }

        /// <inheritdoc/>
        public virtual decimal GesamtPreisNettoGaeb
        {
            get
            {
                // Net counterpart of GesamtPreisBruttoGaeb for the stored GAEB total.
                if (beleg.BruttoNetto == WindowsControlLibrary.Belege.BruttoNetto.Netto)
                {
                    return GesamtPreisGaeb;
                }
                else
                {
                    return WindowsControlLibrary.Misc.FMath.Round(
                        WindowsControlLibrary.Misc.FMath.BruttoSteuernAbschlagen(GesamtPreisGaeb,
                        Steuerschlüssel == null ? 0 : Steuerschlüssel.Steuersatz));
                }
            }
        }

        /// <inheritdoc/>
        public decimal GesamtPreisNettoMitBelegRabattZuschlag => WindowsControlLibrary.Misc.FMath.Round(GesamtPreisNetto * (1 - Beleg.BelegRabatt / 100) * (1 + Beleg.EnergiekostenZuschlag / 100), Beleg.NksBelegwährung);

        /// <inheritdoc/>
        public virtual decimal InRechnung
        {
            get
            {
                // For these two position types the invoiced quantity always equals the full
                // quantity, and the stored inRechnung is ignored. The setter still stores the
                // value for all other types.
                switch (BestellungsPosition.PositionsTyp)
                {
                    case WindowsControlLibrary.Belege.PositionsTyp.AGpendenBerechnungstyp:
                    case WindowsControlLibrary.Belege.PositionsTyp.GenauigkeitsberechnungsArtikel:
                        return menge;
                    default:
                        return inRechnung;
                }
            }
            set
            {
                inRechnung = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal Lieferantenrabatt
        {
            get
            {
                return lieferantenrabatt;
            }
            set
            {
                // The history entry is written before the field is assigned and only when the
                // value actually changes, so setting the same discount again logs nothing.
                if (value != lieferantenrabatt)
                    beleg.History.LogPositionGeändert(
                        WindowsControlLibrary.Globalization.Sprachtools.Translate("Herstellerrabatt"), value.ToString(), false);
                lieferantenrabatt = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal Marge => WindowsControlLibrary.Misc.FMath.Round(
            WindowsControlLibrary.Misc.FMath.Marge(
                Menge * EKP / MengeProPreis,
                beleg.Wert_BW2MW(GesamtPreisNettoMitBelegRabattZuschlag, 10, null)));

        /// <inheritdoc/>
        public virtual decimal MaxMenge
        {
            get
            {
                return maxMenge;
            }
            set
            {
                maxMenge = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal Menge
        {
            get
            {
                return menge;
            }
            set
            {
                menge = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal MengeGaeb => menge - abschlagMenge;

        /// <inheritdoc/>
        public virtual decimal MengeProPreis
        {
            // The price unit always comes from the order position, and assignments are discarded.
            get { return BestellungsPosition.MengeProPreis; }
            set { }
        }

        public decimal OriginalMenge
        {
            get
            {
                return this.originalMenge;
            }
            set
            {
                this.originalMenge = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal PosMengeImHB
        {
            get
            {
                return posMengeImHB;
            }
            set
            {
                posMengeImHB = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal QStGesamtBetrag
        {
            // Adds the three backing fields directly, so an override of the three single
            // properties does not change this sum.
            get { return qStGewinnBetrag + qStGwStBetrag + qStMwStBetrag; }
        }

        /// <inheritdoc/>
        public virtual decimal QStGewinnBetrag
        {
            get
            {
                return qStGewinnBetrag;
            }
            set
            {
                qStGewinnBetrag = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal QStGwStBetrag
        {
            get
            {
                return qStGwStBetrag;
            }
            set
            {
                qStGwStBetrag = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal QStMwStBetrag
        {
            get
            {
                return qStMwStBetrag;
            }
            set
            {
                qStMwStBetrag = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal Rabatt
        {
            get
            {
                return rabatt;
            }
            set
            {
                // Like the EinzelPreis setter: the field is stored first, then VKpreis is
                // recomputed from the unit price with the new discount. Without that order the old
                // discount would be used.
                rabatt = value;
                VKpreis = Belege.PositionsGesamtpreisBerechnen(einzelpreis, 1, 1, (Artikel != null && !BasisArtikel.PositionsRabatt) ? 0m : rabatt, WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.NKSEinzelpreisRabattiert, bVerkaufseinheitAusgewählt);
            }
        }

        /// <inheritdoc/>
        public virtual decimal RabattAbsolutEinzelPreis => EinzelPreisNetto * (Rabatt / 100);

        /// <inheritdoc/>
        public virtual decimal RabattAbsolutGesamtPreis => RabattAbsolutEinzelPreis * Menge;

        /// <inheritdoc/>
        public virtual decimal RetoureMenge
        {
            get
            {
                return retoureMenge;
            }
            set
            {
                retoureMenge = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal Rohertrag
        {
            get
            {
                // When the document is not printed in its own currency, the gross profit is
                // computed through Rohertrag_MW instead.
                if (!beleg.DruckInBelegwährung) return Rohertrag_MW;
                // Net total with the document discount and the energy surcharge applied, minus the
                // total purchase price converted into document currency. Example: net 200,
                // discount 10 and surcharge 5 give 200 * 0.9 * 1.05 = 189.
                return
                    GesamtPreisNetto * (1 - beleg.BelegRabatt / 100) * (1 + beleg.EnergiekostenZuschlag / 100)
                    -
                    beleg.Wert_MW2BW(GesamtEKP, 10, null);
            }
        }

        /// <summary>
        /// Counterpart of Rohertrag: here the adjusted net total is converted into the other
        /// currency and GesamtEKP is subtracted without conversion.
        /// </summary>
        private decimal Rohertrag_MW => beleg.Wert_BW2MW(GesamtPreisNetto * (1 - beleg.BelegRabatt / 100) * (1 + beleg.EnergiekostenZuschlag / 100), 2, null) - GesamtEKP;

        /// <inheritdoc/>
        public virtual decimal RundungsMengeEkZuLagerRückgerechnet => PositionsToolkit.RundungsMengeEkZuLagerKorrigiert(this, ZuÜberführendeSeriennummern, true, false);

        /// <inheritdoc/>
        public virtual decimal Steuerbetrag
        {
            get
            {
                // Tax amount is the gross total minus the net total. Example: 119.00 - 100.00 =
                // 19.00. In GAEB mode both come from the stored GAEB total.
                return GesamtPreisBrutto - GesamtPreisNetto;
            }
        }

        /// <inheritdoc/>
        public virtual decimal TempÜberführungsMenge
        {
            get { return tempÜberführungsMenge; }
            set
            {
                // DemandTeilabrufMenge receives the new amount while the field still holds the old
                // one. After the field is stored, the parent position, if there is one, is told to
                // reset its cached TempÜberführungsMenge.
                DemandTeilabrufMenge(value);
                tempÜberführungsMenge = value;
                GehörtZuSuperPosition?.ResetValue(nameof(TempÜberführungsMenge));
            }
        }

        public decimal Überlieferungsmenge
        {
            get
            {
                return überlieferungsmenge;
            }

            set
            {
                überlieferungsmenge = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal VKpreis
        {
            get
            {
                // A stored 0 counts as not yet computed, so the discounted price is rebuilt lazily
                // from a nonzero unit price. With Rabatt at 100 a zero stays as it is.
                if (vkpreis == 0m && einzelpreis != 0m && Rabatt != 100m)
                {
                    // The lazy value goes straight into the field, so computing it writes no
                    // history entry. It rounds to the document's price decimals, while the
                    // EinzelPreis and Rabatt setters use the setup's decimals.
                    vkpreis = Belege.PositionsGesamtpreisBerechnen(einzelpreis, 1, 1, (Artikel != null && !BasisArtikel.PositionsRabatt) ? 0m : rabatt, beleg.NksPreise, bVerkaufseinheitAusgewählt);
                }
                return vkpreis;
            }
            set
            {
                // Logs the discounted unit price to the history only when it differs from the
                // stored value, before the field is overwritten.
                if (value != vkpreis)
                    beleg.History.LogPositionGeändert(
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Einzelpreis mit Rabatt"), value.ToString(), false);

                vkpreis = value;
            }
        }

        /// <inheritdoc/>
        public virtual decimal ZuÜberführendeSeriennummern
        {
            get
            {
                // Sums the transfer quantity of each single object, such as a serial number row.
                // No objects give 0.
                decimal cnt = 0;
                foreach (WaWi.Belege.Serials.IPositionsEinzelObjekt zeile in this.EinzelObjekte)
                {
                    cnt += zeile.ÜberführungsMenge;
                }
                return cnt;
            }
        }

        /// <inheritdoc/>
        public virtual int ArtikelID
        {
            get { return BestellungsPosition.ArtikelID; }
            set { }
        }

        /// <inheritdoc/>
        public virtual int BelegID
        {
            get
            {
                return belegID;
            }
        }

        /// <inheritdoc/>
        public virtual int BelegPosition
        {
            get { return belegPosition; }
            set { belegPosition = value; }
        }

        /// <inheritdoc/>
        public virtual int BestellungID
        {
            get
            {
                return bestellungID;
            }
        }

        /// <inheritdoc/>
        public virtual int BestellungsPositionID
        {
            get
            {
                return bestellungsPositionID;
            }
        }

        /// <inheritdoc/>
        public virtual int FolgeverarbeitungsParentID => 0;

        /// <inheritdoc/>
        public virtual int FremdleistungFlag
        {
            get { return fremdleistungFlag; }
            set { fremdleistungFlag = value; }
        }

        /// <inheritdoc/>
        public virtual int DirektlieferungsAuftragsPositionID
        {
            get { return BestellungsPosition.DirektlieferungsAuftragsPositionID; }
            set { }
        }

        /// <inheritdoc/>
        public virtual int ID
        {
            get
            {
                // An id of 0 means the row has not been saved yet. Reading ID then throws instead
                // of returning 0, so callers before the first save must use the field or check
                // first.
                if(id == 0)
                    throw new InvalidOperationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Datensatz wurde noch nicht erzeugt eine Anfrage auf die ID ist ungültig"));
                return id;
            }
        }

        /// <inheritdoc/>
        public virtual int KundenArtikelstammID
        {
            get { return BestellungsPosition.KundenArtikelstammID; }
            set { }
        }

        /// <inheritdoc/>
        public virtual int LieferantenartikelID
        {
            get { return BestellungsPosition.LieferantenartikelID; }
            set { BestellungsPosition.LieferantenartikelID = value; }
        }

        /// <inheritdoc/>
        public virtual int OrtID
        {
            get { return BestellungsPosition.OrtID; }
            set { }
        }

        /// <inheritdoc/>
        public virtual int StücklistenImportObjekte
        {
            get { return BestellungsPosition.StücklistenImportObjekte; }
            set { }
        }

        /// <inheritdoc/>
        public virtual int VerknuepfteFolgeArtikelPositionID
        {
            get { return verknuepfteFolgeArtikelPositionID; }
            set
            {
                verknuepfteFolgeArtikelPositionID = value;
            }
        }

        /// <inheritdoc/>
        public virtual int VerknuepftePositionID => VerknuepfteFolgeArtikelPositionID;

        /// <inheritdoc/>
        public int VertragsPeriode
        {
            get { return BestellungsPosition.VertragsPeriode; }
            set {  }
        }

        /// <inheritdoc/>
        public virtual int VertreterAnteil2
        {
            get
            {
                // The local value acts as an override of the order position's share only while it
                // is nonzero and differs from it.
                var x = BestellungsPosition;
                if(prozentFürVertreter2 != x.VertreterAnteil2 && prozentFürVertreter2 != 0)
                    return prozentFürVertreter2;
                // Otherwise the order position's share is copied into the field and returned.
                // Example: with the order position at 30 and a local 0, reading returns 30 and
                // stores 30.
                return prozentFürVertreter2 = x.VertreterAnteil2;
            }
            set
            {
                // A value equal to the order position's share is not stored, so the field keeps
                // whatever it held before. Any other value, including 0, replaces it.
                var x = BestellungsPosition.VertreterAnteil2;
                if (x.CompareTo(value) != 0)
                    prozentFürVertreter2 = value;
            }
        }

        /// <inheritdoc/>
        public virtual int VorgängerBelegID
        {
            get
            {
                return vorgängerBelegID;
            }
        }

        /// <inheritdoc/>
        public virtual int VorgängerPositionID
        {
            get
            {
                return vorgängerPositionID;
            }
        }

        /// <inheritdoc/>
        public virtual string Artikelbezeichnung2Sprachvariante
        {
            get
            {
                var parentPosition = VorgängerPosition;
                // Only a non-empty own text counts as an override. Null or an empty string falls
                // back to the predecessor position's text, and without a predecessor the result is
                // null.
                if (!string.IsNullOrEmpty(artikelbezeichnung2Sprachvariante)) return artikelbezeichnung2Sprachvariante;
                if (parentPosition == null) return null;
                return parentPosition.Artikelbezeichnung2Sprachvariante;
            }
            set
            {
                var parentPosition = VorgängerPosition;
                // Storing null when the value matches the predecessor's text keeps this position
                // following later changes of the predecessor instead of freezing a copy.
                artikelbezeichnung2Sprachvariante = parentPosition?.Artikelbezeichnung2Sprachvariante == value ? null : value;
            }
        }

        /// <inheritdoc/>
        public virtual string ArtikelbezeichnungSprachvariante
        {
            get
            {
                var parentPosition = VorgängerPosition;
                if (!string.IsNullOrEmpty(artikelbezeichnungSprachvariante)) return artikelbezeichnungSprachvariante;
                if (parentPosition == null) return null;
                return parentPosition.ArtikelbezeichnungSprachvariante;
            }
            set
            {
                var parentPosition = VorgängerPosition;
                artikelbezeichnungSprachvariante = parentPosition?.ArtikelbezeichnungSprachvariante == value ? null : value;
            }
        }

        /// <inheritdoc/>
        public virtual string ArtikelNummer
        {
            get { return BestellungsPosition.ArtikelNummer; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string ArtikelNummer2
        {
            get { return BestellungsPosition.ArtikelNummer2; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string BelegPositionsNummer
        {
            get { return belegPositionsNummer; }
            set { belegPositionsNummer = value; }
        }

        /// <inheritdoc/>
        public virtual string BelegPositionsNummerAlternativ
        {
            get { return BestellungsPosition.BelegPositionsNummerAlternativ; }
            set { }
        }

        /// <inheritdoc/>
        public string BelegPositionsNummerAlternativGaeb
        {
            get
            {
                // Without manual position numbers the normal number is always used.
                if ((Beleg.BelegDruckeinstellungen & WindowsControlLibrary.Belege.BelegDruckeinstellungen.ManuellePositionsnummern) == 0)
                    return BelegPositionsNummer;
                if (String.IsNullOrEmpty(BelegPositionsNummerAlternativ))
                {
                    // When this position has no alternative number of its own, the whole document
                    // is scanned. If any position has one, this position's empty alternative
                    // number is returned, otherwise the normal number. Example: positions A with
                    // "1.1" and B with none make B return its empty alternative number.
                    bool hatPosNrAlt = false;
                    foreach (WaWi.Belege.Interfaces.IArtikelPosition pos in Beleg.ArtikelPositionen)
                    {
                        if (!string.IsNullOrEmpty(pos.BelegPositionsNummerAlternativ))
                        {
                            hatPosNrAlt = true;
                            break;
                        }
                    }
                    return hatPosNrAlt ? BelegPositionsNummerAlternativ : BelegPositionsNummer;
                }
                else
                    return BelegPositionsNummerAlternativ;
            }
            set
            {
            }
        }

        /// <inheritdoc/>
        public virtual string BelegPositionsNummerAngezeigt
        {
            get
            {
                // Unlike the GAEB variant there is no fallback: with manual numbering an empty
                // alternative number is shown as it is.
                if ((beleg.BelegDruckeinstellungen & WindowsControlLibrary.Belege.BelegDruckeinstellungen.ManuellePositionsnummern) != 0)
                    return BelegPositionsNummerAlternativ;
                return BelegPositionsNummer;
            }
        }

        /// <inheritdoc/>
        public virtual string Bestellnummer
        {
            get { return BestellungsPosition.Bestellnummer; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string Bezeichnung1
        {
            get { return BestellungsPosition.Bezeichnung1; }
            set { BestellungsPosition.Bezeichnung1 = value; }
        }

        /// <inheritdoc/>
        public virtual string Bezeichnung2
        {
            get { return BestellungsPosition.Bezeichnung2; }
            set { BestellungsPosition.Bezeichnung2 = value; }
        }

        /// <inheritdoc/>
        public virtual string EinheitBezeichnung
        {
            get { return BestellungsPosition.EinheitBezeichnung; }
        }

        /// <inheritdoc/>
        public virtual string FLNotiz
        {
            // Same override pattern as the language variants, so a missing predecessor gives
            // null here. KurzText and LangText behave the same way.
            get { return (flnotiz ?? VorgängerPosition?.FLNotiz); }
            // A value equal to the predecessor's note is stored as null, so reading falls back to
            // the predecessor again.
            set { flnotiz = value == VorgängerPosition?.FLNotiz ? null : value; }
        }

        /// <inheritdoc/>
        public string GaebHauptPosNr
        {
            // Only a main position that implements IArtikelPosition yields a number. Otherwise the
            // result is null. Assignments are discarded.
            get { return (BestellungsPosition.GaebHauptPos as WaWi.Belege.Interfaces.IArtikelPosition)?.BelegPositionsNummerAlternativ; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string Kundenartikelnummer
        {
            get { return BestellungsPosition.Kundenartikelnummer; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string KundenPositionsNummer
        {
            get { return BestellungsPosition.KundenPositionsNummer; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string KurzText
        {
            // Because ?? is used instead of an emptiness check, an empty string stored here is
            // returned as is and does not fall back to the predecessor, unlike the language
            // variants.
            get { return (kurzText ?? VorgängerPosition?.KurzText); }
            set { kurzText = value == VorgängerPosition?.KurzText ? null : value; }
        }

        /// <inheritdoc/>
        public virtual string LagerKunde
        {
            get { return BestellungsPosition.LagerKunde; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string LangText
        {
            get { return (langText ?? VorgängerPosition?.LangText); }
            set { langText = (value == VorgängerPosition?.LangText) ? null : value; }
        }

        /// <inheritdoc/>
        public virtual string Notizen
        {
            get { return BestellungsPosition.Notizen; }
            set { BestellungsPosition.Notizen = value; }
        }

        /// <inheritdoc/>
        public virtual string OrtName
        {
            get { return BestellungsPosition.OrtName; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string QuellBelegIdOhneQuellbeleg
        {
            get { return BestellungsPosition.QuellBelegIdOhneQuellbeleg; }
            set { }
        }

        /// <inheritdoc/>
        public string QuellZeileABR
        {
            get { return quellZeileABR; }
            set { quellZeileABR = value; }
        }

        /// <inheritdoc/>
        public virtual string Version
        {
            get { return BestellungsPosition.Version; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string ZeichenKunde
        {
            get { return BestellungsPosition.ZeichenKunde; }
            set { }
        }

        /// <inheritdoc/>
        public virtual string Zeichnungsnummer
        {
            get { return BestellungsPosition.Zeichnungsnummer; }
            set { }
        }

        /// <inheritdoc/>
        public bool IsTempKumuliert
        {
            get
            {
                return isTempKumuliert;
            }
            set
            {
                isTempKumuliert = value;
            }
        }

        /// <inheritdoc/>
        public virtual void BelegAbhängigeWerteLaden(WaWi.Belege.Interfaces.IBeleg Beleg)
        {
            // The tax key is resolved from the stored key id through the document that is passed
            // in, not the position's own Beleg property. The order position is then given the same
            // document.
            this.steuerschlüssel = Beleg.SteuerschlüsselTest(stSchlID);
            BestellungsPosition.BelegAbhängigeWerteLaden(Beleg);
        }

        /// <inheritdoc/>
        public virtual long BelegBelegNummerQuickLoad(out DatabaseLibrary.ZephirDate Datum)
        {
            // Datum stays null and 0 is returned when no row matches. The query uses the id field
            // directly, so an unsaved position does not throw here as ID would.
            Datum = null;
            using (var dataReader = dbConn.getResultReaderEx(
                $"SELECT b.DateAusgang,b.belegnummer FROM einkaufbeleg b JOIN einkaufartikelpositionen e ON e.BelegID=b.BelegID" +
                $" WHERE EinkaufArtikelPositionenID={id}"))
            {
                if (dataReader.Read())
                {
                    Datum = dataReader.GetZephirDate("DateAusgang");
                    return dataReader.GetInt64("belegnummer");
                }
            }
            return 0;
        }

        /// <inheritdoc/>
        public virtual WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit BerechneStücklistenGewicht(WaWi.Stückliste.Stückliste Stücklisten, decimal Menge)
        {
            // Both arguments are ignored, and the same fixed value is always returned.
            return WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit.GetWertEinheit(0, 19);
        }

        /// <inheritdoc/>
        public decimal Calc_GAEB_Korrektur()
        {
            // The result is the text in gaebKorrekurText. The method itself always returns 0. The
            // running sum and the text start empty on every call.
            decimal abEPreisRest;
            abEPreisRest = 0;
            string hst_str = "";
            gaebKorrekurText = "";


            WindowsControlLibrary.Belege.TypSchlüssel typSchlüssel = beleg.TypSchlüssel;

            DatabaseLibrary.ZephirDataTable zDtabfl = null;
            // Earlier GAEB bills are loaded only for outgoing invoices and their reversals whose
            // type key counts as a GAEB invoice without ABR. For every other document zDtabfl
            // stays null, and the text shows only the position price and the full remainder.
            if ((beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung) || (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.RechnungStorno))
            {
                if (WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(typSchlüssel))
                {
                    GaebSupport.ABRUndStornobelege(
                        this.BelegID, Beleg.BelegDatum,
                        this.BestellungsPosition.BelegID, out zDtabfl, this.BestellungsPositionID.ToString(), this.VorgängerPositionID.ToString(),
                        false, false, false, false, false);
                }
            }
            if (zDtabfl != null)
            {
                for (zDtabfl.First(); !zDtabfl.EOF; zDtabfl.Next())
                {
                    // Only rows for the same order position as this one are counted.
                    if (zDtabfl.GetInt32("BestellungArtikelPositionenID") == bestellungsPositionID)
                    {
                        WindowsControlLibrary.Belege.TypSchlüssel ts_eap = (WindowsControlLibrary.Belege.TypSchlüssel)zDtabfl.GetInt32("eTypSchluessel");
                        if (ts_eap == WindowsControlLibrary.Belege.TypSchlüssel.RechnungOhneAbrechnung)
                        {
                            // Reaching this document's own row ends the scan, so only earlier
                            // bills are deducted.
                            if (zDtabfl.GetInt32("BelegID") == this.belegID)
                                break;

                            // An earlier row of this type resets the sum and the text, so only
                            // bills after the last such row are listed.
                            abEPreisRest = 0;
                            hst_str = "";
                            // Rows are only loaded when this check already held above, so every
                            // earlier RechnungOhneAbrechnung row is skipped after the reset and
                            // not added.
                            if (WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(typSchlüssel))
                                continue;
                        }
                        // Every other matching row adds its total to the amount deducted from the
                        // position price.
                        abEPreisRest = abEPreisRest + zDtabfl.GetDecimal("fpGesamtpreis");

                        if (ts_eap == WindowsControlLibrary.Belege.TypSchlüssel.Abschlagsrechnung)
                            hst_str += WindowsControlLibrary.Globalization.Sprachtools.Translate("ABR");
                        else if (ts_eap == WindowsControlLibrary.Belege.TypSchlüssel.RechnungOhneAbrechnung)
                            hst_str += WindowsControlLibrary.Globalization.Sprachtools.Translate("TSR");
                        else if (ts_eap == WindowsControlLibrary.Belege.TypSchlüssel.SchlussrechnungMitAbschlag)
                            hst_str += WindowsControlLibrary.Globalization.Sprachtools.Translate("SRE");
                        else
                            hst_str += WindowsControlLibrary.Globalization.Sprachtools.Translate("ST");
                        // Each line holds the label, the bill number and the negated amount
                        // formatted with two decimals in the current culture, separated by tabs.
                        hst_str += " " + zDtabfl.GetString("Belegnummer") + "\t\t-" + zDtabfl.GetDecimal("fpGesamtpreis").ToString("n2") + "\r\n";
                    }
                }
            }
            decimal gp = GesamtPreis;
            // The text lists the position price, the deducted bills, a line of 32 dashes and the
            // remainder. Example: position price 1000.00 and one ABR row of 300.00 give a
            // remainder of 700.00.
            gaebKorrekurText =
                WindowsControlLibrary.Globalization.Sprachtools.Translate("Positionspreis")
                + "\t" + gp.ToString("n2") + "\r\n" +
                hst_str +
                "".PadLeft(32, '-') + "\r\n" +
                WindowsControlLibrary.Globalization.Sprachtools.Translate("Restwert") + "\t\t " + (gp - abEPreisRest).ToString("n2");
            return 0;
        }

        /// <inheritdoc/>
        public virtual int[] ConstraintFeAuftragBelegZuordnungIDs()
        {
            // Always an empty array: this position has no such assignments.
            return new int[] { };
        }

        /// <inheritdoc/>
        public virtual int ConstraintFremdleistungID()
        {
            // Reads ID, so this throws for a position that has not been saved yet. The lookup
            // reaches the external service record through the order position that this position
            // references.
            object obj = dbConn.getScalar("SELECT FlID FROM fremdleistung fl JOIN bestellungartikelpositionen bap ON fl.bapid=bap.bestellungartikelpositionenid LEFT JOIN einkaufartikelpositionen eap ON eap.bestellungartikelpositionenid=bap.bestellungartikelpositionenid WHERE eap.Einkaufartikelpositionenid="+this.ID);

            // No matching row gives 0.
            if (obj != null)
                return Convert.ToInt32(obj);
            return 0;
        }

        /// <inheritdoc/>
        public virtual int ConstraintPreisanfrageFremdleistungID()
        {
            return 0;
        }

        /// <inheritdoc/>
        public void Delete()
        {
            // Shorthand for the three-argument overload with the fixed flags true, false, false.
            Delete(true, false, false);
        }
    }
}
