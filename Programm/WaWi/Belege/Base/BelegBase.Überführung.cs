/*
 * Prepares a target document for taking over positions from a source document, and answers a few
 * questions about the document's type and state. InitBelegÜberführung runs once per source
 * document. It first rejects forbidden combinations by throwing ZephirIllegalOperationException:
 * wrong predecessor type, identical documents, differing business partners, differing discounts or
 * currency, and GAEB or pro-forma conflicts. It then copies billing address, currency, defaults,
 * cost centres and GAEB version from the source. Many values are copied only while the target has
 * no positions or the field is still empty, so the first source fills them and later sources must
 * match them. The remaining methods check successor types, return documents, standard invoices and
 * whether deletion is allowed, partly through direct SQL queries on dbConn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege.Interfaces;
using WaWi.Belege.GAEB;
using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;
using System.Windows.Forms;
using Daten;

namespace WaWi.Belege.Base
{
    using Geschäftspartner = WaWi.Geschäftspartner.Geschäftspartner;
    /// <summary>
    /// Basisklasse für Anzeige Eingabe+Editieren+Anzeige von Einkaufbelegen
    /// </summary>
    public abstract partial class BelegBase : BelegExt
    {
        #region Überführung

        /// <summary>
        /// Bereitet die Objektwerte aus dem QuellBeleg vor. 
        /// </summary>
        /// <param name="QuellBeleg">Belegobjekt aus dem kopiert werden soll</param>
        public void InitBelegÜberführung(IBeleg QuellBeleg, BelegAdressKopf BelegAdressKopf,
           HauptbelegeHelper HauptBelege, Belegüberführung Überführung, bool Belegübernahme)
        {
            // The initialisation flag is set for the whole takeover and is cleared again only on
            // the last line, after the due date has been recalculated.
            initialisiereBeleg = true;
            Barzahlung = QuellBeleg.Barzahlung;

            var geschäftspartner = Geschäftspartner;  // Caching

            QuellBeleg.BelegVerifizieren();

            // This is only a notification and does not stop the takeover: a call-off source whose
            // second due date lies before the database server date and whose process is still open
            // is reported as expired.
            if (BelegTypen.IstAbrufbeleg(QuellBeleg.BelegTyp) && QuellBeleg.FälligkeitsDatum2 != null && DateTime.Compare(QuellBeleg.FälligkeitsDatum2.Datum, dbConn.GetDate()) < 0 && !QuellBeleg.VorgangAbgeschlossen)
                VerweisManager.SendMessage(Sprachtools.Translate("Ablaufdatum überschritten"), Sprachtools.Translate("Ablaufdatum"), null, null, null, MessageOutput.Benachrichtigung);


            // With the setting that only closed documents may be transferred, an open source is
            // still accepted when both the target and the source are main documents; every other
            // combination throws.
            if (Wawieinrichtung.NurAbgeschlosseneBelegeÜberführbar && !QuellBeleg.Abgeschlossen)
            {
                // Änderung7.5.01 
                if (!BelegTypen.IstHauptbeleg(this.belegTyp) || !BelegTypen.IstHauptbeleg(QuellBeleg.BelegTyp))
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Überführung von nicht abgeschlossenen Belegen ist nicht zulässig."));
            }

            // The check must pass before anything is copied. On failure, the allowed predecessor
            // types are joined into the error text, for example two types A and B give "A, B".
            if (!IstFolgeBelegVon(QuellBeleg))
            {
                // The list is rebuilt with the same final-invoice extension that IstFolgeBelegVon
                // uses, so the message names the incoming or outgoing invoice types that a final
                // invoice also accepts.
                var vorgängertypen = Belege.VorgängerBelegTypen(belegTyp).ToList();
                if (IstSchlussrechnung)
                {
                    if (BelegTypen.IstVerkaufbeleg(BelegTyp))
                        vorgängertypen.Add(BelegTyp.Ausgangsrechnung);
                    else
                        vorgängertypen.Add(BelegTyp.Auftragsrechnung);
                }
                string vorgängersString = "";
                if (vorgängertypen != null && vorgängertypen.Count > 0)
                {
                    int i = 0;
                    foreach (BelegTyp typ in vorgängertypen)
                    {
                        // For i equal to 0 no separator is written, so the string gets no leading
                        // comma.
                        vorgängersString += (i == 0 ? "" : ", ") + typ.ToString();
                        i++;
                    }
                }

                throw new ZephirIllegalOperationException(Sprachtools.Translate("In {0} können nur Positionen von {1} gezogen werden.", belegTyp, vorgängersString));
            }

            // Pulling a document into itself is refused by comparing database IDs.
            if (belegID == QuellBeleg.ID)
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Quellbeleg und Zielbeleg dürfen nicht identisch sein."));

            // This is the partner chosen in the address header, or null when no header is passed.
            Geschäftspartner neuerGeschäftspartner = BelegAdressKopf?.Geschäftspartner;

            // This is the partner of the order document behind the first existing article
            // position. It stays null when the target is empty or that position has no order
            // position.
            Geschäftspartner neuerGeschäftspartnerArtikelPosition = null;
            if (ArtikelPositionen.Count > 0)
                neuerGeschäftspartnerArtikelPosition = ArtikelPositionen[0].BestellungsPosition?.Beleg.Geschäftspartner;

            // Änderung 02.02.04 - Keine Haupbelege und Zielbeleg darf auch nicht in die Restnenge ziehen und Geschäftspartner muss gleich sein
            if (!BelegTypen.IstHauptbeleg(this.belegTyp) &&
                (((neuerGeschäftspartnerArtikelPosition == null) && ((this.Geschäftspartner != null) && (QuellBeleg.Geschäftspartner != null)) && !DatabaseLibrary.Base.DatensatzToolkit.Vergleich(this.Geschäftspartner, QuellBeleg.Geschäftspartner)) ||
                (!(BelegTypen.IstHauptbeleg(this.belegTyp)) && ((neuerGeschäftspartnerArtikelPosition != null) && (neuerGeschäftspartner != null)) &&
                !DatabaseLibrary.Base.DatensatzToolkit.Vergleich(neuerGeschäftspartnerArtikelPosition, neuerGeschäftspartner))))
            {
                // Änderung 31.03.2030. Bedingungen für die dritte erst zuletzt ausführen, für eine schnellere Verzweigung in der ersten
                if (!BelegTypen.IstRechnungsbeleg(this.belegTyp))
                {
                    // For non-main targets this throws in either of two cases. The first: no
                    // first-position partner exists, both the target and the source have a
                    // partner, and the two differ. The second: the first-position partner and the
                    // header partner both exist and differ. Invoice targets are exempt from this
                    // rule.
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Quellbeleg und Zielbeleg dürfen nicht verschiedene {0} haben.", Belege.GetGeschäftspartnerTyp(this.belegTyp).Plural));
                }
            }

            if (ArtikelPositionen.Count == 0)
            {
                // Customer and contact are determined only on the first takeover into an empty
                // document; later sources leave them as they are.
                Kunde_AP_ermitteln(QuellBeleg, BelegAdressKopf);
            }

            bool rechnungsadresseÜbernehmen = false;

            // A payment instruction exists only for invoice or credit-note targets whose source
            // partner has a ZahlungAn partner; this later takes priority over any billing address.
            bool hatZahlungsanweisung = (BelegTypen.IstRechnungsbeleg(this.belegTyp) ||
                BelegTypen.IstGutschriftbeleg(this.belegTyp)) && QuellBeleg.Geschäftspartner != null && QuellBeleg.Geschäftspartner.ZahlungAn != null;

            // Invoices and credit notes compare against the main partner ID; all other types
            // compare against the billing partner ID.
            var geschäftspartnerID = this.rechnunggeschäftspartnerID;
            if (BelegTypen.IstRechnungsbeleg(this.belegTyp) ||
                BelegTypen.IstGutschriftbeleg(this.belegTyp))
            {
                geschäftspartnerID = this.geschäftspartnerID;
            }

            var quellbelegGeschäftspartnerID = QuellBeleg.RechnungGeschäftspartner != null ? QuellBeleg.RechnungGeschäftspartner.ID : -1;

            bool rechnungsadressAbweichung = false;

            // The equality tests mean that both documents lie on the same side. For example, a
            // purchase source and a sales target fail both comparisons, so billing data is not
            // taken over across sides.
            if (BelegTypen.IstEinkaufbeleg(QuellBeleg.BelegTyp) == BelegTypen.IstEinkaufbeleg(this.belegTyp) ||
                BelegTypen.IstVerkaufbeleg(QuellBeleg.BelegTyp) == BelegTypen.IstVerkaufbeleg(this.belegTyp))
            {
                if (((quellbelegGeschäftspartnerID != geschäftspartnerID))) // ändern 23.8.2012 - bugfix bei der rechnungsanschrift bei zuordnung von aufträgen zu überführung von bestellungen
                {
                    // In takeover mode only targets that are neither invoices nor main documents
                    // take the source billing address; in normal transfer mode every target does.
                    if (Belegübernahme)
                    {
                        if (!BelegTypen.IstRechnungsbeleg(this.belegTyp) &&
                            !BelegTypen.IstHauptbeleg(this.belegTyp))
                        {
                            rechnungsadresseÜbernehmen = true;
                        }
                    }
                    else
                    {
                        rechnungsadresseÜbernehmen = true;
                    }

                    if (rechnungsadresseÜbernehmen)
                    {
                        // A deviation is reported only when both IDs are positive, so an unset
                        // target partner or a source without a billing partner produces no
                        // message.
                        rechnungsadressAbweichung = (geschäftspartnerID > 0 && quellbelegGeschäftspartnerID > 0);
                    }
                }
            }

            bool rechnungsdatenVorhanden = false;
            if (ArtikelPositionen.Count == 0)
            {
                // Only an empty target receives billing data. The payment instruction partner wins
                // over the source billing address.
                if (hatZahlungsanweisung)
                {
                    this.RechnungGeschäftspartner = QuellBeleg.Geschäftspartner.ZahlungAn;
                    rechnungsdatenVorhanden = true;
                }
                else if (rechnungsadresseÜbernehmen)
                {
                    // Änderung 16.08.06 - Wenn die Rechnungsadresse im Quellbeleg vorhanden ist, immer danach die neue Adresse im Zielbeleg setzen
                    if (QuellBeleg.RechnungGeschäftspartner != null)
                    {
                        this.RechnungGeschäftspartner = QuellBeleg.RechnungGeschäftspartner;
                        this.RechnungAnsp = QuellBeleg.RechnungAnsp;
                    }
                    // Änderung 16.08.06 - Ansonsten die Geschäftspartneradresse verwenden sonst die Adresse des neuen Geschäftspartners, falls die Rechnungsadresse weggelassen wurde
                    else if (this.Geschäftspartner != null)
                    {
                        // The fallback to the target partner's RechnungAn, or else the partner
                        // itself, applies only to main documents, returns, credit notes and
                        // invoices.
                        if (BelegTypen.IstHauptbeleg(this.belegTyp) ||
                            BelegTypen.IstRetoureauftrag(this.belegTyp) ||
                            BelegTypen.IstGutschriftbeleg(this.belegTyp) ||
                            BelegTypen.IstRechnungsbeleg(this.belegTyp))
                        {
                            this.RechnungGeschäftspartner = this.Geschäftspartner.RechnungAn != null ? this.Geschäftspartner.RechnungAn : this.Geschäftspartner;
                            rechnungsdatenVorhanden = true;
                        }
                    }
                }

                if (rechnungsdatenVorhanden)
                {
                    if (this.RechnungGeschäftspartner != null)
                    {
                        // The billing contact is looked up as if for an incoming invoice on the
                        // purchase side, or an outgoing invoice otherwise, regardless of the
                        // actual target type.
                        this.RechnungAnsp = AP_für_Belegtyp_ermitteln(BelegTypen.IstEinkaufbeleg(this.BelegTyp) ? BelegTyp.Eingangsrechnung : BelegTyp.Ausgangsrechnung, this.RechnungGeschäftspartner);
                    }
                    else
                    {
                        // When no billing partner was set, the billing partner and contact are
                        // taken from the main partner and contact.
                        this.RechnungGeschäftspartner = this.Geschäftspartner;
                        this.RechnungAnsp = this.Ansprechpartner;
                    }
                    // Without a contact the description becomes an empty string rather than null.
                    this.RechnungAnspBezeichnung = this.RechnungAnsp == null ? "" : this.RechnungAnsp.VollName;
                }

                if (rechnungsadressAbweichung)
                {
                    // Invoice targets show their own supplier address fields; all other targets
                    // show the address of the billing partner that was just set.
                    string anschrift = BelegTypen.IstRechnungsbeleg(this.belegTyp) ? this.Anschrift.Formatierte_Komplettanschrift(this.lieferantenBez, this.lieferantenBez2, this.lieferantenBez3, this.lieferantenAnsp) : this.RechnungGeschäftspartner.Anschrift.Formatierte_Komplettanschrift(this.RechnungGeschäftspartner.FirmBez1, this.RechnungGeschäftspartner.FirmBez2, this.RechnungGeschäftspartner.FirmBez3, rechnungAnspBez);

                    VerweisManager.SendMessage(
                        Sprachtools.Translate("Der Quellbeleg {0} hat eine abweichende Rechnungsadresse.\r\nFolgende Rechnungsadresse wird weiterhin verwendet:\r\n\r\n{1}",
                    QuellBeleg.VolleNummer, anschrift), null, null, null, null, MessageOutput.Dialog);
                }

                // Änderung 20.10.2008 - Übernahme von Kurs, Währung, Energiekostenzuschlag, Belegrabatt etc. wenn keine Positionen im Beleg vorhanden sind
                Kurs = QuellBeleg.Kurs;
                Währung = QuellBeleg.Währung;
                KursDatum = QuellBeleg.KursDatum;
                BruttoNetto = QuellBeleg.BruttoNetto;
                // Exchange rate, currency, rate date, gross/net setting and MHD are copied only
                // into an empty target. Once it has positions, the else branch requires these
                // values to match instead.
                MHD = QuellBeleg.MHD;
            }
            else
            {
                // Änderung 02.02.04 - Keine Haupbelege und Zielbeleg darf auch nicht in die Restnenge ziehen und Geschäftspartner muss gleich sein
                if ((belegTyp != BelegTyp.Wareneingang) &&
                !BelegTypen.IstHauptbeleg(this.belegTyp) && (neuerGeschäftspartnerArtikelPosition != null) &&
                ((neuerGeschäftspartner != null) && !DatabaseLibrary.Base.DatensatzToolkit.Vergleich(neuerGeschäftspartnerArtikelPosition, neuerGeschäftspartner)))
                {
                    // Merging into a non-empty target also checks the header partner against the
                    // partner of the first position's order. Goods receipts and main documents are
                    // exempt.
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Alle zusammengeführten Belege müssen von ein und demselben {0} kommen.", GeschäftspartnerBez));
                }

                // Only for sources on the same purchase side, discount, surcharge, gross/net basis
                // and currency must equal the target's values. The first mismatch throws.
                if (BelegTypen.IstEinkaufbeleg(QuellBeleg.BelegTyp) == BelegTypen.IstEinkaufbeleg(this.belegTyp))
                {
                    if (BelegRabatt != QuellBeleg.BelegRabatt)
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es dürfen keine Belege mit unterschiedlichen Belegrabatten in einen Beleg gezogen werden."));
                    }
                    if (EnergiekostenZuschlag != QuellBeleg.EnergiekostenZuschlag)
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es dürfen keine Belege mit unterschiedlichen Zuschlägen in einen Beleg gezogen werden."));
                    }

                    if (this.BruttoNetto != QuellBeleg.BruttoNetto)
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es dürfen keine Belege mit unterschiedlichem Bezug (Brutto/Netto) in einen Beleg gezogen werden."));
                    }

                    if (!DatabaseLibrary.Base.DatensatzToolkit.Vergleich(this.Währung, QuellBeleg.Währung))
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Es dürfen keine Belege mit unterschiedlicher Währung zusammengeführt werden."));
                    }
                }
            }

            // Each source overwrites the consignment flag, so after several takeovers the last
            // source decides.
            this.konsignation = QuellBeleg.Konsignation;

            // Pro-forma invoices reject any GAEB source. The two following checks then cover
            // normal invoices where only one side is GAEB.
            if (BelegTypen.IstProformarechnung(this.belegTyp) && QuellBeleg.IstGaebBeleg)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Proformarechnungen können nur aus Belegen ohne GAEB-Positionen erstellt werden."));
            }

            if (BelegTypen.IstRechnungsbeleg(this.belegTyp) && QuellBeleg.IstGaebBeleg && !this.IstGaebBeleg)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Rechnungen können nur aus Belegen ohne GAEB-Positionen erstellt werden."));
            }
            if (BelegTypen.IstRechnungsbeleg(this.belegTyp) && !QuellBeleg.IstGaebBeleg && this.IstGaebBeleg)
            {
                // A GAEB invoice may take a non-GAEB source only when neither the source, if it
                // has positions, nor the first main document already has main documents
                // transferred into invoices or cancellations.
                if ((QuellBeleg.ArtikelPositionen != null && QuellBeleg.ArtikelPositionen.Count > 0 && QuellBeleg.HauptbelegeInRechnungStornierungÜberführt())
                    || (HauptBelege != null && HauptBelege.Belege != null && HauptBelege.Belege.Count > 0 && HauptBelege.Belege[0].HauptbelegeInRechnungStornierungÜberführt()))
                {
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("GAEB-Rechnungen können nur aus Belegen mit GAEB-Positionen erstellt werden oder es existieren noch Rechnungen oder Stornierungen."));
                }
            }
            // Parts lists and cut-list positions are skipped. Any other source position with an
            // invoiced or called-off quantity, or with a consignment flag, makes a pro-forma
            // invoice impossible.
            if (BelegTypen.IstProformarechnung(this.belegTyp))
                foreach (IArtikelPosition ap in QuellBeleg.ArtikelPositionen)
                    if ((ap.PositionsTyp != PositionsTyp.Stückliste) && (ap.PositionsTyp != PositionsTyp.ArtikelListeSchnitt))
                        if ((ap.InRechnung != 0) || (ap.AbgerufeneMenge != 0) || ap.VerkaufKonsignation || ap.EinkaufKonsignation)
                            throw new ZephirIllegalOperationException(Sprachtools.Translate("Proformarechnungen können nur aus Belegen ohne Folgepositionen erstellt werden."));

            // This applies only to a partial invoice that already has positions. The predecessor
            // document type of its first position is compared with the source type.
            if (this.IstAbschlagsrechnung && QuellBeleg.ArtikelPositionen.Count > 0 && this.ArtikelPositionen.Count > 0 && this.ArtikelPositionen[0].VorgängerPosition != null)
            {
                BelegTyp vorgängerTyp = this.ArtikelPositionen[0].VorgängerPosition.Beleg.BelegTyp;
                // The check throws only when the source has article positions marked with a
                // positive transfer quantity, the types differ and the source is not itself a
                // partial invoice.
                if (QuellBeleg.Positionen.ToCloneArray().Where(p => p.TempÜberführungsMenge > 0).Where(p => p is IArtikelPosition).Any() && vorgängerTyp != QuellBeleg.BelegTyp)
                {
                    if (!this.IstAbschlagsrechnung || !QuellBeleg.IstAbschlagsrechnung)
                    {
                        throw new ZephirIllegalOperationException(
                            Sprachtools.Translate("Es ist nicht möglich verschiedene Belegtypen in eine Abschlagsrechnung zu überführen. Die Art der Versteuerung hängt vom Leistungsdatum ab.")
                            );
                    }
                }
            }

            if (belegTyp == BelegTyp.Lieferschein || belegTyp == BelegTyp.Rüstschein || belegTyp == BelegTyp.EinkaufRüstschein)
            {
                if (BelegTypen.IstVerkaufbeleg(belegTyp))
                {
                    // The delivery block is read straight from the customer table for the source
                    // partner. The value "1" stops sales delivery notes and picking slips unless
                    // the source is paid in cash.
                    string liefersperre = dbConn.gettext(string.Format("SELECT bLiefersperre FROM kunden WHERE KundenID={0}", QuellBeleg.Geschäftspartner.ID));
                    if (!QuellBeleg.Barzahlung && liefersperre == "1")
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Für diesen Kunden besteht zurzeit eine Liefersperre. Der Lieferschein kann nicht erstellt werden."));
                    }
                }

                if (Überführung.Proformarechnungsabfrage)
                {
                    // The pro-forma question is asked only once per transfer. The flag is cleared
                    // and the answer is stored in NurRüstscheinerstellen for all later sources of
                    // the same transfer.
                    Überführung.NurRüstscheinerstellen = Belege.ProformaRechnungsAbfrage(belegTyp, HauptbelegeIDs, QuellBeleg);
                    Überführung.Proformarechnungsabfrage = false;
                }
            }
            else if (belegTyp == BelegTyp.ProformarechnungVK || belegTyp == BelegTyp.ProformarechnungEK)
            {
                if (ArtikelPositionen != null && ArtikelPositionen.Count > 0)
                {
                    bool hatÜberführteBestellung = false;
                    foreach (IArtikelPosition apos in ArtikelPositionen)
                    {
                        // Any existing position whose order position belongs to a document other
                        // than the current source means a second order would end up in the
                        // pro-forma invoice. For example, positions from document 10 combined with
                        // source 11 throw.
                        if (apos.BestellungsPosition != null && apos.BestellungsPosition.BelegID != QuellBeleg.ID)
                        {
                            hatÜberführteBestellung = true;
                            break;
                        }
                    }

                    // Falls die Bestellung irgendwie von der Bestellung in die Proforma überführt wird, ist der Geschäftspartner immer
                    // identisch, aber der zusätzliche Ansprechpartner kann zwischendurch verändert worden sein.
                    if (hatÜberführteBestellung)
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate(
                            "Es ist nicht möglich verschiedene Aufträge oder Bestellungen in eine Proformarechnung zu überführen."));
                    }
                }
            }

            // Änderung 20.10.2008 - Die Logiken für Lager, MHD, etc. werden hier verschoben, da sie nicht ausschließlich für Bestellungen verwendet werden sollen.

            if (DefaultProjekt == null)
                DefaultProjekt = QuellBeleg.DefaultProjekt;

            // Project, object description, editor, cost centres, cost units and storage place are
            // filled only while still empty, so the first source sets them. An empty string counts
            // as unset for the description.
            if (this.ObjektBezeichnung == "")
                this.ObjektBezeichnung = QuellBeleg.ObjektBezeichnung;

            // The total weight is replaced by every source with a non-zero weight, so a later
            // source overrides an earlier one.
            if (QuellBeleg.Gesamtgewicht != null && QuellBeleg.Gesamtgewicht.Wert != 0)
                Gesamtgewicht = QuellBeleg.Gesamtgewicht;

            if (Bearbeiter == null)
                Bearbeiter = QuellBeleg.Bearbeiter;

            if (DefaultKostenstelle == null)
            {
                DefaultKostenstelle = QuellBeleg.DefaultKostenstelle;
            }
            if (DefaultKostenträger == null)
            {
                DefaultKostenträger = QuellBeleg.DefaultKostenträger;
            }
            if (DefaultKostenstelle2 == null)
            {
                DefaultKostenstelle2 = QuellBeleg.DefaultKostenstelle2;
            }
            if (DefaultKostenträger2 == null)
            {
                DefaultKostenträger2 = QuellBeleg.DefaultKostenträger2;
            }
            if (DefaultKostenstelle3 == null)
            {
                DefaultKostenstelle3 = QuellBeleg.DefaultKostenstelle3;
            }
            if (DefaultKostenträger3 == null)
            {
                DefaultKostenträger3 = QuellBeleg.DefaultKostenträger3;
            }
            if (DefaultLagerplatz == null)
            {
                DefaultLagerplatz = QuellBeleg.DefaultLagerplatz;
            }

            // Representatives are not copied when a sales source is pulled into a purchase target.
            // Otherwise they fill empty slots only, and a share of 0 counts as unset.
            if (!(BelegTypen.IstVerkaufbeleg(QuellBeleg.BelegTyp) && BelegTypen.IstEinkaufbeleg(belegTyp)))	// Wenn Beleg aus Einkauf dann immer die Verkäufer des Beleges überschreiben
            {
                if (DefaultVertreter1 == null)
                    DefaultVertreter1 = QuellBeleg.DefaultVertreter1;
                if (DefaultVertreter2 == null)
                    DefaultVertreter2 = QuellBeleg.DefaultVertreter2;
                if (DefaultVertreterAnteil2 == 0)
                    DefaultVertreterAnteil2 = QuellBeleg.DefaultVertreterAnteil2;
            }

            // This counts all positions, not only article positions, and requires the same sales
            // side. Payment terms are not copied when matching of payment terms is enabled and
            // source and target have the same type.
            if ((Positionen.Count == 0 && (BelegTypen.IstVerkaufbeleg(QuellBeleg.BelegTyp) == BelegTypen.IstVerkaufbeleg(belegTyp))))
            {
                if (!Wawieinrichtung.ZahlungsBedingungAbgleich || QuellBeleg.BelegTyp != BelegTyp)
                    Zahlungsbedingung = QuellBeleg.Zahlungsbedingung;
                BelegRabatt = QuellBeleg.BelegRabatt;
                EnergiekostenZuschlag = QuellBeleg.EnergiekostenZuschlag;
            }

            if (belegTyp == QuellBeleg.BelegTyp)
            {
                // Transferring within the same type resets the target's confirmation. A type
                // change instead marks the source as confirmed, except when the source is an order
                // of either kind.
                this.bestätigt = false;
            }
            else
                switch (QuellBeleg.BelegTyp)
                {
                    case BelegTyp.Auftrag:
                    case BelegTyp.Bestellung:
                        // Nichts machen
                        break;

                    default:
                        QuellBeleg.Bestätigt = true;	// Änderung 3.12.01 - Beleg mit Folgebeleg wird immer als "bestätigt" markiert
                        break;
                }

            // When the takeover crosses between purchase and sales into an empty target, every tax
            // key slot is cleared so that the keys are determined again for the new side.
            if ((BelegTypen.IstVerkaufbeleg(QuellBeleg.BelegTyp) != BelegTypen.IstVerkaufbeleg(belegTyp)) && ArtikelPositionen.Count == 0)
            {
                for (int i = 0; i < Steuerschlüssel.Length; i++)
                {
                    Steuerschlüssel[i] = null;
                    // Alte Mehrwertsteuereinstellungen bei neuem Einkauf/Verkauf FALLS quell und ziel unterschiedlich die Einstellung auf "null" setzen
                }
            }

            if (IstGaebBeleg && BelegTypen.IstRechnungsbeleg(belegTyp) && (((BelegBase)QuellBeleg).GaebVersion == WaWi.Belege.GAEB.GAEBInfo.GAEBversion.NO_GAEB))		// änderung 20.02.02 zu wenig abhängigkeiten gaeb von stornorechnung bis rechnung
            {
                // A GAEB invoice taking a source without GAEB switches both the target and the
                // source to the manual GAEB version.
                gaebVersion = WaWi.Belege.GAEB.GAEBInfo.GAEBversion.GAEB_Manuell;
                ((BelegBase)QuellBeleg).GaebVersion = WaWi.Belege.GAEB.GAEBInfo.GAEBversion.GAEB_Manuell;// änderung 15.7.2011 wegen meldung zuweisung GAEB

                // Änderung 20.02.02 - Auch alle Belege die schon in der Hauptbeleginstanz vorhanden sind, müssen statt NO_GAEB die manuelle GAEB-Version erhalten.                    
                if (!BelegTypen.IstHauptbeleg(QuellBeleg.BelegTyp))
                {
                    // This runs only for sources that are not main documents. Null entries and
                    // documents that differ from the target on both the purchase and the sales
                    // comparison are skipped.
                    foreach (IBeleg beleg in HauptBelege.Belege)
                    {
                        if (beleg == null || ((BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) != BelegTypen.IstEinkaufbeleg(BelegTyp)) &&
                            (BelegTypen.IstVerkaufbeleg(beleg.BelegTyp) != BelegTypen.IstVerkaufbeleg(BelegTyp))))
                            continue;

                        if (beleg.GaebVersion == WaWi.Belege.GAEB.GAEBInfo.GAEBversion.NO_GAEB)
                        {
                            beleg.GaebVersion = WaWi.Belege.GAEB.GAEBInfo.GAEBversion.GAEB_Manuell; // Ändern 7.7.2011
                            // Each main document moved from no GAEB to manual is saved at once,
                            // before the dependent purchase documents are updated.
                            beleg.Save();

                            List<int> belegIDs = new List<int>();
                            // This collects the distinct purchase documents whose article
                            // positions point to order positions of this main document.
                            using (IDataReaderEx rd = dbConn.getResultReaderEx("SELECT DISTINCT eap.BelegID FROM einkaufartikelpositionen eap " +
                                "JOIN bestellungartikelpositionen bap ON eap.BestellungArtikelPositionenID = bap.BestellungArtikelPositionenID " +
                                "WHERE bap.BestellungID =" + beleg.ID.ToString()))
                            {
                                while (rd.Read()) belegIDs.Add(rd.GetInt32("BelegID"));
                            }

                            string IDString = "";
                            if (belegIDs.Count > 0)
                            {
                                foreach (int id in belegIDs) IDString += id.ToString() + ",";
                                // The trailing comma is cut off, for example "3,7," becomes "3,7",
                                // to form a valid IN list.
                                IDString = IDString.Substring(0, IDString.Length - 1);

                                dbConn.nonquery("UPDATE einkaufbeleg SET aGaebFormat = '" +
                                    WaWi.Belege.GAEB.GAEBInfo.ShortName((WaWi.Belege.GAEB.GAEBInfo.GAEBversion)(byte)9)
                                    + "' WHERE BelegID IN (" + IDString + ")");

                                // The documents already loaded in the controller get the same GAEB
                                // version as the database rows that were just updated, so the
                                // cached objects do not keep the old value.
                                foreach (IBeleg datensatzBeleg in belegController.Belege.Values)
                                {
                                    foreach (int id in belegIDs)
                                    {
                                        if (datensatzBeleg.ID == id)
                                        {
                                            datensatzBeleg.GaebVersion = WaWi.Belege.GAEB.GAEBInfo.GAEBversion.GAEB_Manuell;	// ändern 20.3.2011 bug 3210
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Komikerbug 6890 bei überführung von beleg in die zweite wird gaeb version von einkauf ins verkaufsteil geschrieben => voller bockmist
            // in Abhängigkeit zum Überführungsassi kann das auch für die aufträge von gaeb abhängig gemacht werden (wird aber nicht verwendet)
            else if ((BelegTypen.IstEinkaufbeleg(((BelegBase)QuellBeleg).BelegTyp) == BelegTypen.IstEinkaufbeleg(BelegTyp)) ||
                   (BelegTypen.IstVerkaufbeleg(((BelegBase)QuellBeleg).BelegTyp) == BelegTypen.IstVerkaufbeleg(BelegTyp)))
            {
                // Bug 8822 08.11.2011 bei Belegübernahme von aufträgen werden im Hauptbeleg die Hauptbelege nicht mitgezogen. Somit kann das leider nicht zu hilfe genommen werden und
                // der einzig erfolgversprechende weg ist von wo aus aufgerufen wird (Übernahme) abhängigkeit in der Überführung von belegen.
                // Dazu muss aber auch die Übernahme gesetzt sein (bleibt also nur bestellung -> auftrag und dort ist die Überführung vom HauptBeleg her)
                if (!Belegübernahme || !(BelegTypen.IstHauptbeleg(((BelegBase)QuellBeleg).BelegTyp) & BelegTypen.IstHauptbeleg(BelegTyp)))
                {
                    // On the same side the source GAEB version is inherited, except in takeover
                    // mode when both documents are main documents.
                    gaebVersion = ((BelegBase)QuellBeleg).GaebVersion; // bugfix 6890
                }
            }

            // The due date is recalculated for every combination except a NichtsPassend target
            // taking a BelegCombi source.
            if (((int)BelegTyp.NichtsPassend != (int)BelegTyp) || ((int)BelegTyp.BelegCombi != (int)QuellBeleg.BelegTyp)) // Bug 8267
            {
                FälligkeitsDatumBerechnen();
            }

            // Clearing the flag here ends the initialisation state that was started on the first
            // line of the method.
            initialisiereBeleg = false;
        }

        #endregion Überführung

        #region public Functions

        /// <summary>
        /// Überprüft, ob aktuelles Belegobjekt ein Folgen-Beleg von Beleg ist
        /// </summary>
        /// <param name="Beleg"></param>
        /// <returns></returns>
        public bool IstFolgeBelegVon(IBeleg Beleg)
        {
            // Provision documents count as successors of their own type; every other type must
            // appear in the predecessor list.
            BelegTyp quellTyp = Beleg.BelegTyp;
            if (this.belegTyp == quellTyp)
            {
                if (quellTyp == BelegTyp.VerkaufProvision || quellTyp == BelegTyp.EinkaufProvision)
                {
                    return true;
                }
            }

            // A final invoice also accepts outgoing invoices on the sales side and order invoices
            // otherwise, in addition to its normal predecessor types.
            var vorgängertypen = VorgängerBelegTypen().ToList();
            if (IstSchlussrechnung)
            {
                if (BelegTypen.IstVerkaufbeleg(BelegTyp))
                    vorgängertypen.Add(BelegTyp.Ausgangsrechnung);
                else
                    vorgängertypen.Add(BelegTyp.Auftragsrechnung);
            }

            return vorgängertypen.Contains(quellTyp);
        }

        /// <summary>
        /// Gibt für Retourebelege 1 zurück, wenn der Beleg noch keine Artikelpositionen hat, sonst 0.
        /// Für alle anderen Belegtypen wird -1 zurückgegeben.
        /// </summary>
        /// <returns></returns>
        public int IstRetoureHauptbeleg()
        {
            int erg = -1;
            if (BelegTypen.IstRetourebeleg(belegTyp))
            {
                // This counts purchase article positions joined to this document ID. A count of 0
                // gives 1, any other count gives 0. Return documents on the sales side are also
                // counted against the purchase tables.
                erg =
                    (Convert.ToInt32(
                    dbConn.getScalar("SELECT COUNT(*) FROM einkaufbeleg eb JOIN einkaufartikelpositionen eap ON eb.BelegID=eap.BelegID WHERE eb.BelegID=" + belegID.ToString()))
                    == 0 ? 1 : 0);
            }

            return erg;
        }

        public bool IstStandardRechnung()
        {
            // Only a type key of 0 together with the incoming or outgoing invoice type counts as a
            // standard invoice.
            return TypSchlüssel == 0 && (BelegTyp == BelegTyp.Eingangsrechnung || BelegTyp == BelegTyp.Ausgangsrechnung);
        }

        /// <summary>
        /// Prüft, ob die Belege zulässig sind und der Beleg gelöscht werden darf.
        /// </summary>
        /// <returns></returns>
        public bool KannBelegGelöschtWerden()
        {
            // A document without article positions can always be deleted; the first position with
            // a follow-up position forbids deletion.
            foreach (IArtikelPosition apos in ArtikelPositionen)
            {
                if (apos.HatFolgeposition)
                {
                    return false;
                }

                // Wenn es von einem Beleg der Abschlussrechnung folgepositionen gibt, darf die Abschlussrechnung nicht gelöscht werden
                if (apos.Beleg.IstAbschlagsrechnung && DbTools.ToNullsafeInt(dbConn.getScalar(String.Format(
                        "SELECT Count(*) FROM einkaufartikelpositionen WHERE BestellungArtikelPositionenID={0} AND BelegID>{1}", apos.BestellungsPositionID, apos.BelegID))) != 0)
                {
                    // For a partial invoice, any purchase position with the same order position
                    // and a higher document ID counts as a follow-up, so deletion is refused.
                    return false;
                }
            }

            return true;
        }

        public void KomplettPrüfung()
        {
            // Runs the complete check on this document through the overload that takes a document.
            KomplettPrüfung(this);
        }

        #endregion public Functions
    }
}
