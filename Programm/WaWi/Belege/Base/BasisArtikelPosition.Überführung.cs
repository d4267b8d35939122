/*
 * Builds a new article position in a target document by copying a position from another document
 * and adapting it to the change of document type. The constructor copies the source fields first,
 * then rebuilds what depends on whether each side is a purchase or a sales document: prices,
 * discounts, purchase cost, tax key, FiBu accounts and Quellensteuer keys. After that it sets the
 * due date and the predecessor link, resolves or creates the delivery address, moves a reservation
 * from an Angebot, and settles the alternative and print flags. It has side effects beyond this
 * object: it may run a tax-key SQL lookup, save new delivery addresses, and update the source
 * position's reservation flag in the database.
 */
using System;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel.Quellensteuerschlüssel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege;
using WaWi.Belege.Allgemein;
using WaWi.Belege.BaseGUI;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verträge;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base
{
    public partial class BasisArtikelPosition : IArtikelPosition, IPosition, IDatabaseRow, ILagerplanung, IDisposable
    {
        /// <summary>
        /// Kopiert eine Position aus dem eigentlichen Beleg in einen anderen
        /// </summary>
        public BasisArtikelPosition(IBeleg Beleg, BasisArtikelPosition QuellPos, decimal Menge, Preisbasis Preisbasis, bool ohneEditiermodus = false)
        {
            // Only Beleg is checked here. QuellPos is dereferenced without a check, so it must not
            // be null.
            if (Beleg == null)
                throw new System.ArgumentNullException(Sprachtools.Translate("Der Parameter 'Beleg' darf nicht 'null' sein."));

            // The FiBu parameters, the document, the user and the connection are captured first
            // because later steps use them: the tax-key SQL, the Quellensteuer lookups and the
            // reservation update.
            fibuParameter = FiBuParameter.GetFibuParameter();
            istNeu = true;

            beleg = Beleg;
            belegID = beleg.ID;
            user = User.Current;
            dbConn = user.Datenbankverbindung;

            // When the target document's TypSchlüssel is Position, the copy keeps the source's id
            // and all of its position numbers, so it mirrors the source row instead of getting its
            // own numbering.
            if (Beleg.TypSchlüssel == TypSchlüssel.Position)
            {
                // Wird für Konterpositionsbelege benötigt.

                id = QuellPos.id;
                BelegPosition = QuellPos.BelegPosition;
                BelegPositionsNummerAlternativ = QuellPos.BelegPositionsNummerAlternativ;
                BelegPositionsNummerAlternativGaeb = QuellPos.BelegPositionsNummerAlternativGaeb;
                BelegPositionsNummerHistorie = QuellPos.BelegPositionsNummerHistorie;
                BelegPositionsNummer = QuellPos.BelegPositionsNummer;
            }

            // The storage-in and picking settings from WawiEinrichtung apply only when the target
            // is a main document; otherwise only the source's own flags count.
            bool lagerZielExtern = false;
            bool RüstscheinHauptbeleg = false;
            if (BelegTypen.IstHauptbeleg(beleg.BelegTyp))
            {
                lagerZielExtern = WawiEinrichtung.EinlagerungErzeugen;
                RüstscheinHauptbeleg = WawiEinrichtung.RüstscheinErzeugen;
            }

            // The flags are ORed. For example, if the source has EinlagerungErzeugen false and the
            // setting is true for a main document, the copy gets true; neither side can switch a
            // true flag off.
            einlagerungErzeugen = QuellPos.EinlagerungErzeugen || lagerZielExtern;
            rüstscheinErzeugen = QuellPos.RüstscheinErzeugen || RüstscheinHauptbeleg;
            positionsTyp = QuellPos.PositionsTyp;
            fremdleistungFlag = FremdleistungsFlag.Artikel;

            BelegTyp targetBelegTyp = beleg.BelegTyp;
            BelegTyp sourceBelegTyp = QuellPos.Beleg.BelegTyp;
            // Direktlieferung is taken over at this point only from a Bestellung source that has
            // it set; otherwise the field keeps its initial value.
            if (sourceBelegTyp == BelegTyp.Bestellung && QuellPos.Direktlieferung)
            {
                this.Direktlieferung = QuellPos.Direktlieferung;
            }
            ekf = QuellPos.ekf;
            einheit = QuellPos.einheit;
            Artikel = QuellPos.Artikel;
            Stückliste = QuellPos.Stückliste;
            Lieferantenartikel = QuellPos.Lieferantenartikel;
            ekf = QuellPos.ekf;
            einheit = QuellPos.einheit;
            KundenArtikelstammID = QuellPos.KundenArtikelstammID;
            Kundenartikelnummer = QuellPos.Kundenartikelnummer;

            VerkaufKonsignation = QuellPos.VerkaufKonsignation;
            EinkaufKonsignation = QuellPos.EinkaufKonsignation;
            BeistellungOhneHilfslagerVerkauf = QuellPos.BeistellungOhneHilfslagerVerkauf;
            ArtikelNummer = QuellPos.ArtikelNummer;
            ArtikelNummer2 = QuellPos.ArtikelNummer2;
            Bestellnummer = QuellPos.Bestellnummer;
            Notizen = QuellPos.Notizen;

            // The MHD survives only a change of type within the same side, purchase to purchase or
            // sales to sales. Copying to the same type, or across sides, clears it.
            if (((BelegTypen.IstEinkaufbeleg(QuellPos.Beleg.BelegTyp) && BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp))
                || (BelegTypen.IstVerkaufbeleg(QuellPos.Beleg.BelegTyp) && BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp)))
                && QuellPos.Beleg.BelegTyp != Beleg.BelegTyp)
                MHD = QuellPos.MHD;
            else
                MHD = null;

            bezeichnung1 = QuellPos.bezeichnung1;
            bezeichnung2 = QuellPos.bezeichnung2;
            Zeichnungsnummer = QuellPos.Zeichnungsnummer;
            Version = QuellPos.Version;
            GewichtEinzel = QuellPos.GewichtEinzel;
            GewichtGesamt = QuellPos.GewichtGesamt;
            // The copy first inherits the source's own predecessor by ID and document ID. The type
            // pairs checked further down may later replace this link with the source position
            // itself.
            if (QuellPos.VorgängerPosition != null)
                SetVorgängerPosition(QuellPos.VorgängerPosition.ID, QuellPos.VorgängerPosition.BelegID);

            //der Geschäftspartner soll übernommen werden, wenn die Belege die selben sind.
            if (BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp) == BelegTypen.IstVerkaufbeleg(sourceBelegTyp))
            {
                if (((sourceBelegTyp == BelegTyp.Angebot && beleg.BelegTyp == BelegTyp.Bestellung) ||
                    (sourceBelegTyp == BelegTyp.RetoureAngebot && beleg.BelegTyp == BelegTyp.Retourebestellung) ||
                    (sourceBelegTyp == BelegTyp.Bestellung && beleg.BelegTyp == BelegTyp.Angebot) ||
                    (sourceBelegTyp == BelegTyp.Retourebestellung && beleg.BelegTyp == BelegTyp.RetoureAngebot) ||
                    sourceBelegTyp == beleg.BelegTyp))
                {
                    if (PositionsToolkit.Geschäftspartnerübernahme(QuellPos, this))
                        this.ZugeordneterGeschäftspartner = QuellPos.ZugeordneterGeschäftspartner;
                }
            }
            else // von Ein- zu Verkauf
            {
                if (PositionsToolkit.Geschäftspartnerübernahme(null, this, QuellPos.Beleg.Geschäftspartner))
                    this.ZugeordneterGeschäftspartner = QuellPos.Beleg.Geschäftspartner;
            }

            // These values are copied before the price branches below, which can still replace
            // Lieferantenrabatt.
            VKpreis = QuellPos.VKpreis;
            KonditionsArtikel = QuellPos.KonditionsArtikel;
            Lieferantenrabatt = QuellPos.Lieferantenrabatt;


            // A serial-numbered Stückliste is forced to quantity 1 everywhere except Angebot and
            // RetoureAngebot. For example, Menge 5 into a Lieferschein becomes 1 and a message is
            // sent; the same Menge 5 into an Angebot stays 5.
            if (QuellPos.Stückliste != null && (QuellPos.Stückliste.HatSeriennummernführung && beleg.BelegTyp != BelegTyp.Angebot && beleg.BelegTyp != BelegTyp.RetoureAngebot && Menge != 1M))
            {
                menge = 1;
                VerweisManager.SendMessage(Sprachtools.Translate("Die Menge einer seriennummernpflichtigen Stückliste wurde auf 1 zurückgesetzt."));
            }
            else
                this.menge = Menge;

            // When both documents are on the same side, the unit price and the discount are copied
            // unchanged. Only the sales-to-purchase case recomputes them here.
            if (BelegTypen.IstVerkaufbeleg(sourceBelegTyp) == BelegTypen.IstVerkaufbeleg(beleg.BelegTyp)) // ursprünglicher und neuer Beleg beide Verkauf
            {
                EinzelPreis = QuellPos.einzelPreis;
                Rabatt = QuellPos.Rabatt;
            }
            else
            {
                if (BelegTypen.IstVerkaufbeleg(sourceBelegTyp) && BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
                {//Übernahme aus Verkaufbeleg in Einkaufbeleg
                    // For sales to purchase, the purchase price is looked up with the source
                    // quantity and with the target document's partner, or the source's assigned
                    // partner if the target has none. A catalog hit turns the copy into a
                    // KatalogArtikel and takes its discount group and texts.
                    if (QuellPos.ArtikelNummer != "*")
                    {
                        Lieferantenkatalog katalog = null;
                        EinzelPreis = PositionsToolkit.GetEinkaufspreis(QuellPos,
                            QuellPos.Menge, (beleg.Geschäftspartner ?? QuellPos.ZugeordneterGeschäftspartner), Preisbasis, ref katalog);
                        if (katalog != null)
                        {
                            this.PositionsTyp = PositionsTyp.KatalogArtikel;
                            Lieferantenartikel = katalog;
                            // The quantity is raised to the catalog's minimum order amount. For
                            // example, Menge 3 with MinBestellmenge 10 becomes 10, while Menge 12
                            // stays 12.
                            if (this.Menge < katalog.MinBestellmenge)
                                this.Menge = katalog.MinBestellmenge;
                            // When bVerkaufseinheitAusgewählt is set, the unit switches to the
                            // catalog article's WaWiEinheit.
                            if (bVerkaufseinheitAusgewählt)
                                WaWiEinheit = Lieferantenartikel.WaWiEinheit;
                            this.Rabatt = katalog.Rabattgruppe;
                            Bezeichnung1 = katalog.Bezeichnung1;
                            Bezeichnung2 = katalog.Bezeichnung2;
                        }
                    }
                }
            }

            // For purchase to sales, the sales price comes from the article's price list selected
            // by the target's PreisListe and BruttoNetto. EKP is the rounded purchase cost per
            // sold unit.
            if (BelegTypen.IstVerkaufbeleg(beleg.BelegTyp) && BelegTypen.IstEinkaufbeleg(sourceBelegTyp))
            {//Übernahme aus Einkaufbeleg in Verkaufbeleg
                decimal faktor = 1M;
                if (QuellPos.Artikel != null)
                {
                    // VKMenge scales the cost. For example, a cost price of 20 with VKMenge 1,
                    // divided by a multiplied quantity of 2 from
                    // GetArtikelpositionMengeMultipliziert, gives EKP 10. That divisor must not be
                    // 0, because decimal division by zero throws.
                    faktor = QuellPos.BasisArtikel.VKMenge;
                    EinzelPreis = QuellPos.Artikel.GetVK(QuellPos.Artikel.PreisListe[beleg.PreisListe], beleg.BruttoNetto);
                    EKP = FMath.Round(((QuellPos.artikel.GetSelbstkostenpreis(QuellPos.EinzelPreisNettoNachRabatt)) * faktor) / PositionsToolkit.GetArtikelpositionMengeMultipliziert(QuellPos, QuellPos.MengeProPreis, QuellPos.EinheitUmrechnungsFaktorZurBerechnung));
                }
                else
                {
                    // Without an article the factor stays 1, so EKP is just the rounded
                    // net-after-discount price divided by the multiplied quantity, and the unit
                    // price is copied.
                    EinzelPreis = QuellPos.EinzelPreis;
                    EKP = FMath.Round(QuellPos.EinzelPreisNettoNachRabatt * faktor / PositionsToolkit.GetArtikelpositionMengeMultipliziert(QuellPos, QuellPos.MengeProPreis, QuellPos.EinheitUmrechnungsFaktorZurBerechnung));
                }
            }
            else
            {
                //Rabatt übernehmen entweder aus Verkauf-  falls vorhanden- oder davor aus VK-> EK
                EKP = QuellPos.EKP;
                if (lieferantenrabatt != QuellPos.lieferantenrabatt)
                {
                    Lieferantenrabatt = QuellPos.Lieferantenrabatt;
                }
                if (QuellPos.ArtikelNummer == "*") // bei Schreibtischartikel der Einzelpreis
                {
                    EinzelPreis = QuellPos.EinzelPreis;
                }
            }

            // For condition articles, the two discounts change roles when the side changes. Sales
            // to purchase swaps Rabatt and Lieferantenrabatt; purchase to sales puts the source's
            // sales discount field into the supplier discount.
            if (konditionsArtikel)
            {
                // Wechsel Verkauf -> Einkauf
                if (BelegTypen.IstEinkaufbeleg(targetBelegTyp) && BelegTypen.IstVerkaufbeleg(sourceBelegTyp))
                {
                    // VK- und EK-Rabatt müssen getauscht werden.
                    decimal tmpRabatt = Lieferantenrabatt;
                    Lieferantenrabatt = Rabatt;
                    Rabatt = tmpRabatt;
                }
                // Wechsel Einkauf -> Verkauf
                else if (BelegTypen.IstEinkaufbeleg(sourceBelegTyp) && BelegTypen.IstVerkaufbeleg(targetBelegTyp))
                {
                    lieferantenrabatt = QuellPos.rabatt;
                }

                // Rabatt = 100% => Einzelpreis ist 0
                if (Rabatt == 100M)
                {
                    EinzelPreis = 0M;
                }
            }

            // The copy belongs to the period after the contract's current one. For example, if
            // GetPeriodeFromVertrag returns 3, vertragsPeriode becomes 4.
            if (Beleg.VertragID > 0)
                vertragsPeriode = WaWi.Belege.Verträge.Vertrag.GetPeriodeFromVertrag(Beleg.VertragID) + 1;

            Projekt = QuellPos.Projekt;
            Kostenstelle = QuellPos.Kostenstelle;
            Kostenträger = QuellPos.Kostenträger;

            FiBuKonto = QuellPos.FiBuKonto;

            // This applies only to positions without an article that carry a FiBu account. If the
            // account's tax function belongs to the other side, another tax key with the same
            // rate, the correct kind and the same SKR is looked up, and its Kostenkonto or
            // Erlöskonto replaces the account.
            if (artikel == null && fibukonto != null)
            {
                // The old key name is read before FiBuKonto can be replaced, so the message can
                // name both the old key and the new one.
                string ssText = fibukonto.Steuerschlüssel.Bezeichnung;
                string ssTextNeu = "";
                bool test = false;
                if (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) && fibukonto.Funktion == FiBuModul.Base.KontoFunktion.Mehrwertst)
                {
                    // The query excludes the current key's ID, so only a different key of the
                    // Vorsteuer kind can match. When getScalar finds nothing, the account stays
                    // unchanged and the error message is sent.
                    object res = dbConn.getScalar("SELECT s.Kostenkonto FROM steuerschluessel s" +
                                                  $" WHERE s.SteuerschluesselID<>{fibukonto.Steuerschlüssel.ID}" +
                                                  " AND s.fpSteuersatz=" + DbTools.ValueToDBValue(fibukonto.Steuerschlüssel.Steuersatz) +
                                                  $" AND s.eSchluesselArt={SchlüsselArt.Vorsteuer.ID}" +
                                                  $" AND s.SKRNummer={fibuParameter.SKR.ID}");
                    if (res == null)
                    {
                        ssTextNeu = null;
                    }
                    else
                    {
                        FiBuKonto = beleg.Belegcontroller.SachkontoLaden(Convert.ToInt32(res));
                        // This is read after the new account is loaded, so it names the new
                        // account's tax key.
                        ssTextNeu = fibukonto.Steuerschlüssel.Bezeichnung;
                    }
                    test = true;
                }
                else if (BelegTypen.IstVerkaufbeleg(beleg.BelegTyp) && fibukonto.Funktion == FiBuModul.Base.KontoFunktion.Vorst)
                {
                    // This mirrors the purchase case for sales documents: a Vorsteuer account is
                    // swapped for the Erloeskonto of a Mehrwertsteuer key with the same rate.
                    object res = dbConn.getScalar("SELECT s.Erloeskonto FROM steuerschluessel s" +
                                                  $" WHERE s.SteuerschluesselID<>{fibukonto.Steuerschlüssel.ID}" +
                                                  " AND s.fpSteuersatz=" + DbTools.ValueToDBValue(fibukonto.Steuerschlüssel.Steuersatz) +
                                                  $" AND s.eSchluesselart={SchlüsselArt.Mehrwertsteuer.ID}" +
                                                  $" AND s.SKRNummer={fibuParameter.SKR.ID}");
                    if (res == null)
                    {
                        ssTextNeu = null;
                    }
                    else
                    {
                        FiBuKonto = beleg.Belegcontroller.SachkontoLaden(Convert.ToInt32(res));
                        ssTextNeu = fibukonto.Steuerschlüssel.Bezeichnung;
                    }
                    test = true;
                }

                // Messages go out only when one of the two correction branches ran. An account
                // whose function already fits the side produces no message.
                if (test)
                {
                    if (ssTextNeu == null)
                    {
                        VerweisManager.SendMessage(Sprachtools.Translate("Der Steuerschlüssel '{0}' für den Direkt- oder Katalogartikel '{1}' ist fehlerhaft und muß angepaßt werden!", ssText, QuellPos.Bezeichnung1));
                    }
                    else
                    {
                        VerweisManager.SendMessage(Sprachtools.Translate("Der vorhandene Steuerschlüssel '{0}' für den Direkt- oder Katalogartikel '{1}' hatte den falschen Schlüsseltyp und wurde korrigiert. Der neue Steuerschlüssel lautet nun '{2}'.", ssText, QuellPos.Bezeichnung1, ssTextNeu));
                    }
                }
            }

            // The collective accounts are copied first. When the SKRKolumbienEingestellt setting
            // is active, the cross-side branches below overwrite them from the article.
            SammelkontoEK = QuellPos.SammelkontoEK;
            SammelkontoVK = QuellPos.SammelkontoVK;

            // For sales to purchase, the tax key is reassigned from the article. If
            // SteuerschlüsselZuweisen reports an assignment, the account is the article's
            // Kostenkonto when the key is the article's purchase key, otherwise the key's own
            // Kostenkonto.
            if (BelegTypen.IstVerkaufbeleg(sourceBelegTyp) && BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
            {
#pragma warning disable 612
                Steuerschlüssel = Belege.SteuerschlüsselZuweisen(this, this.Artikel, out bool schlüsselzuweisen);
#pragma warning restore 612
                if (this.Artikel != null)
                {
                    if (schlüsselzuweisen)
                    {
                        if (this.Artikel.BasisArtikel.SteuerschlüsselEKID == this.Steuerschlüssel.ID)
                            FiBuKonto = this.Artikel.BasisArtikel.Kostenkonto;
                        else
                            FiBuKonto = this.Steuerschlüssel.Kostenkonto;
                    }

                    if (fibuParameter.SKRKolumbienEingestellt)
                    {
                        SammelkontoEK = Artikel.BasisArtikel.SammelkontoEK; ;
                        SammelkontoVK = Artikel.BasisArtikel.SammelkontoVK;
                    }
                }
                // The Quellensteuer keys are computed for the purchase side, with false as the
                // fourth argument. The GwSt key also receives the document address town and the
                // branch town of the Bearbeiter, and its OrtID is kept when a key is returned.
                if (fibuParameter.Quellensteuermöglich)
                {
                    IBasisArtikel ba = this.Artikel != null && this.Artikel.BasisArtikel != null ? this.Artikel.BasisArtikel : null;
                    qStSchlüsselGewinn = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGewinn, beleg.Geschäftspartner, ba, false, fibuParameter);
                    qStSchlüsselMwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerMwSt, beleg.Geschäftspartner, ba, false, fibuParameter);
                    qStSchlüsselGwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGwSt, beleg.Geschäftspartner, ba, false, fibuParameter, beleg.Anschrift.Ort, beleg.Bearbeiter.Niederlassunganschrift.Ort);
                    if (qStSchlüsselGwSt != null)
                        ortID = qStSchlüsselGwSt.OrtID;
                }
            }
            else
            {
                // For purchase to sales, the same steps run with Erlöskonto, true as the side
                // argument, and the delivery address town for the GwSt key.
                if (BelegTypen.IstEinkaufbeleg(sourceBelegTyp) && BelegTypen.IstVerkaufbeleg(beleg.BelegTyp))
                {
#pragma warning disable 612
                    Steuerschlüssel = Belege.SteuerschlüsselZuweisen(this, this.Artikel, out bool steuerZuweisen2);
#pragma warning restore 612
                    if (this.Artikel != null)
                    {
                        if (steuerZuweisen2)
                        {
                            if (Artikel.BasisArtikel.SteuerschlüsselEKID == Steuerschlüssel.ID)
                                FiBuKonto = Artikel.BasisArtikel.Erlöskonto;
                            else
                                FiBuKonto = Steuerschlüssel.Erlöskonto;
                        }

                        if (fibuParameter.SKRKolumbienEingestellt)
                        {
                            SammelkontoEK = Artikel.BasisArtikel.SammelkontoEK; ;
                            SammelkontoVK = Artikel.BasisArtikel.SammelkontoVK;
                        }
                    }
                    if (fibuParameter.Quellensteuermöglich)
                    {
                        IBasisArtikel ba = this.Artikel != null && this.Artikel.BasisArtikel != null ? this.Artikel.BasisArtikel : null;
                        qStSchlüsselGewinn = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGewinn, beleg.Geschäftspartner, ba, true, fibuParameter);
                        qStSchlüsselMwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerMwSt, beleg.Geschäftspartner, ba, true, fibuParameter);
                        qStSchlüsselGwSt = QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGwSt, beleg.Geschäftspartner, ba, true, fibuParameter, Lieferanschrift.Anschrift.Ort, beleg.Bearbeiter.Niederlassunganschrift.Ort);
                        if (qStSchlüsselGwSt != null)
                            ortID = qStSchlüsselGwSt.OrtID;
                    }
                }
                else
                {
                    // Within one side, the source's tax key is passed through the target
                    // document's SteuerschlüsselTest. Only a source without a key gets a fresh
                    // assignment.
                    if (QuellPos.Steuerschlüssel != null)
                    {
                        Steuerschlüssel = beleg.SteuerschlüsselTest(QuellPos.Steuerschlüssel.ID);
                    }
                    else
                    {
#pragma warning disable 612
                        Steuerschlüssel = Belege.SteuerschlüsselZuweisen(this, this.Artikel, out bool steuerZuweisen3);
#pragma warning restore 612
                    }
                }
            }

            // These property assignments run after every branch above, so the source's
            // Quellensteuer keys are set last.
            QStSchlüsselGewinn = QuellPos.QStSchlüsselGewinn;
            QStSchlüsselMwSt = QuellPos.QStSchlüsselMwSt;
            QStSchlüsselGwSt = QuellPos.QStSchlüsselGwSt;

            // Storage, representatives, subtotal membership, texts, notes and language variants
            // are copied unchanged.
            Ausgangslager = QuellPos.Ausgangslager;
            ZielLager = QuellPos.ZielLager;

            Vertreter1 = QuellPos.Vertreter1;
            Vertreter2 = QuellPos.Vertreter2;
            VertreterAnteil2 = QuellPos.VertreterAnteil2;

            TeilsummenZugehörigkeit = QuellPos.TeilsummenZugehörigkeit;
            MengeProPreis = QuellPos.MengeProPreis;

            Skontierbar = QuellPos.Skontierbar;
            Einkaufbedarfsliste = QuellPos.Einkaufbedarfsliste;

            kurzText = QuellPos.kurzText;
            langText = QuellPos.langText;

            this.flnotiz = QuellPos.flnotiz;

            artikelbezeichnungSprachvariante = QuellPos.artikelbezeichnungSprachvariante;
            artikelbezeichnung2Sprachvariante = QuellPos.artikelbezeichnung2Sprachvariante;

            //Fälligkeitsdatum bei Angeboten berechnen oder automatisch setzen
            if ((sourceBelegTyp == BelegTyp.Angebot && beleg.BelegTyp == BelegTyp.Bestellung) || (sourceBelegTyp == BelegTyp.RetoureAngebot && beleg.BelegTyp == BelegTyp.Retourebestellung))
            {
                if (QuellPos.FälligkeitsDatum2 != null)
                    FälligkeitsDatum = (ZephirDate)(beleg.BelegDatum.Datum + (QuellPos.FälligkeitsDatum2.Datum - QuellPos.Beleg.BelegDatum.Datum));
            }
            else if (sourceBelegTyp == BelegTyp.Retourebestellung && beleg.BelegTyp == BelegTyp.Retourebestellung)
            {
                // For one Retourebestellung to another, the same offset rule applies to
                // FälligkeitsDatum; here the source date must not be null.
                FälligkeitsDatum = (ZephirDate)(beleg.BelegDatum.Datum + (QuellPos.FälligkeitsDatum.Datum - QuellPos.Beleg.BelegDatum.Datum));
            }
            else
            {
                // Any other type change copies the due date as is, except between Bestellung and
                // Retourebestellung. Copies to the same type get no date here.
                if (sourceBelegTyp != beleg.BelegTyp)
                {
                    if (!(BelegTyp.Bestellung == beleg.BelegTyp && BelegTyp.Retourebestellung == sourceBelegTyp) &&
                        !(BelegTyp.Bestellung == sourceBelegTyp && BelegTyp.Retourebestellung == beleg.BelegTyp))
                    {
                        FälligkeitsDatum = QuellPos.FälligkeitsDatum;
                    }
                }
            }
            // Any case still without a due date takes the target document's due date.
            if (FälligkeitsDatum == null)
                FälligkeitsDatum = beleg.FälligkeitsDatum;

            if (MappedLieferfrist == null)
                MappedLieferfrist = LieferfristVoreinstellung();

            // Only these type pairs make the source position the direct predecessor. For example,
            // Angebot to Bestellung links to the Angebot position, while a pair not listed keeps
            // the predecessor inherited from the source.
            if ((beleg.BelegTyp == BelegTyp.Bestellung && (sourceBelegTyp == BelegTyp.Angebot || sourceBelegTyp == BelegTyp.Lieferschein || sourceBelegTyp == BelegTyp.Retourebestellung)) ||
                (beleg.BelegTyp == BelegTyp.Lieferschein && sourceBelegTyp == BelegTyp.Angebot) ||
                (beleg.BelegTyp == BelegTyp.Retourebestellung && (sourceBelegTyp == BelegTyp.Retourelieferschein ||
                                                                  sourceBelegTyp == BelegTyp.RetoureAngebot ||
                                                                  sourceBelegTyp == BelegTyp.Bestellung)) ||
                (beleg.BelegTyp == BelegTyp.Retourelieferschein && sourceBelegTyp == BelegTyp.RetoureAngebot) ||
                (beleg.BelegTyp == BelegTyp.Retourelieferschein && sourceBelegTyp == BelegTyp.Lieferschein) ||
                (beleg.BelegTyp == BelegTyp.Lieferschein && sourceBelegTyp == BelegTyp.Retourelieferschein) ||
                (beleg.BelegTyp == BelegTyp.RetoureAngebot && sourceBelegTyp == BelegTyp.Bestellung))
                this.SetVorgängerPosition(QuellPos);

            //Die Lieferung bei Retourebestellung originär erstellen?
            if (beleg.BelegTyp == BelegTyp.Retourebestellung && sourceBelegTyp == BelegTyp.Bestellung && QuellPos.Direktlieferung)
            {
                this.Direktlieferung = QuellPos.Direktlieferung;
                this.SetVorgängerPosition(QuellPos);
                bool found = false;
                Lieferanschrift neueLieferanschrift = null;
                foreach (Lieferanschrift la in beleg.Lieferanschriften)
                {
                    if (la.QuellLieferanschrift == QuellPos.Lieferanschrift)
                    {
                        found = true;
                        neueLieferanschrift = la;
                        break;
                    }
                }
                if (!found)
                {
                    neueLieferanschrift = new Lieferanschrift(beleg);
                    neueLieferanschrift.Anschrift.Übernehmen(QuellPos.Lieferanschrift.Anschrift);
                    neueLieferanschrift.SetGeschäftspartner(QuellPos.Lieferanschrift.Geschäftspartner, true);
                    neueLieferanschrift.Ansprechpartner = QuellPos.Lieferanschrift.Ansprechpartner;
                    neueLieferanschrift.AnsprechpartnerName = QuellPos.Lieferanschrift.AnsprechpartnerName;
                    neueLieferanschrift.Telefon = QuellPos.Lieferanschrift.Telefon;
                    neueLieferanschrift.Bezeichnung = QuellPos.Lieferanschrift.Bezeichnung;
                    neueLieferanschrift.Bezeichnung2 = QuellPos.Lieferanschrift.Bezeichnung2;
                    neueLieferanschrift.Bezeichnung3 = QuellPos.Lieferanschrift.Bezeichnung3;
                    neueLieferanschrift.Lieferbedingung = QuellPos.Lieferanschrift.Lieferbedingung;
                    neueLieferanschrift.Transportversicherung = QuellPos.Lieferanschrift.TransportversicherungJson;
                    neueLieferanschrift.Transportart = QuellPos.Lieferanschrift.Transportart;
                    neueLieferanschrift.PaketNummer = QuellPos.Lieferanschrift.PaketNummer;
                    neueLieferanschrift.VersandInfo = QuellPos.Lieferanschrift.VersandInfoJson;
                    neueLieferanschrift.QuellLieferanschrift = QuellPos.Lieferanschrift;
                    neueLieferanschrift.Save();
                }
                this.Lieferanschrift = neueLieferanschrift;
            }
            else
            {
                // In all other cases, an address of the target document with the same partner ID
                // that LieferanschriftenGleich accepts is reused, fetched by its ID.
                bool found = false;
                int id2 = 0;
                foreach (Lieferanschrift la in beleg.Lieferanschriften)
                {
                    if (la.GeschäftspartnerID == QuellPos.Lieferanschrift.GeschäftspartnerID &&
                        la.LieferanschriftenGleich(QuellPos.Lieferanschrift))
                    {
                        found = true;
                        id2 = la.ID;
                        break;
                    }
                }
                if (!found)
                {
                    // When the side changes and no match is found, the source address is not
                    // copied. The document's default address is used, else its first one; with no
                    // addresses at all, the position keeps whatever Lieferanschrift it already
                    // had.
                    if (BelegTypen.IstVerkaufbeleg(sourceBelegTyp) && BelegTypen.IstEinkaufbeleg(targetBelegTyp) ||
                        BelegTypen.IstEinkaufbeleg(sourceBelegTyp) && BelegTypen.IstVerkaufbeleg(targetBelegTyp))
                    {
                        foreach (Lieferanschrift la in beleg.Lieferanschriften)
                        {
                            if (la.IsDefault)
                            {
                                this.Lieferanschrift = la;
                                break;
                            }
                        }
                        if (lieferanschrift == null && beleg.Lieferanschriften.Count > 0)
                            this.Lieferanschrift = beleg.Lieferanschriften[0];
                    }
                    else
                    {
                        // Within one side, an unmatched source address is copied into a new
                        // delivery address, which is saved immediately during construction.
                        Lieferanschrift neueLieferanschrift = new Lieferanschrift(beleg);
                        neueLieferanschrift.SetGeschäftspartner(QuellPos.Lieferanschrift.Geschäftspartner, true);
                        neueLieferanschrift.Ansprechpartner = QuellPos.Lieferanschrift.Ansprechpartner;
                        neueLieferanschrift.AnsprechpartnerName = QuellPos.Lieferanschrift.AnsprechpartnerName;
                        neueLieferanschrift.Anschrift.Übernehmen(QuellPos.Lieferanschrift.Anschrift);
                        neueLieferanschrift.Telefon = QuellPos.Lieferanschrift.Telefon;
                        neueLieferanschrift.Bezeichnung = QuellPos.Lieferanschrift.Bezeichnung;
                        neueLieferanschrift.Bezeichnung2 = QuellPos.Lieferanschrift.Bezeichnung2;
                        neueLieferanschrift.Bezeichnung3 = QuellPos.Lieferanschrift.Bezeichnung3;
                        neueLieferanschrift.Lieferbedingung = QuellPos.Lieferanschrift.Lieferbedingung;
                        neueLieferanschrift.Transportversicherung = QuellPos.Lieferanschrift.TransportversicherungJson;
                        neueLieferanschrift.Transportart = QuellPos.Lieferanschrift.Transportart;
                        neueLieferanschrift.PaketNummer = QuellPos.Lieferanschrift.PaketNummer;
                        neueLieferanschrift.VersandInfo = QuellPos.Lieferanschrift.VersandInfoJson;
                        neueLieferanschrift.QuellLieferanschrift = QuellPos.Lieferanschrift;
                        neueLieferanschrift.Save();
                        this.Lieferanschrift = neueLieferanschrift;
                    }
                }
                else
                {
                    Lieferanschrift = beleg.GetLieferanschriftFromID(id2);
                }
            }

            //Position reservieren
            if (sourceBelegTyp == BelegTyp.Angebot && targetBelegTyp == BelegTyp.Bestellung && QuellPos.PositionReservieren == true)
            {
                PositionReservieren = true;

                // The notice is shown only when the transferred quantity differs from the
                // Angebot's full quantity, which means a partial transfer.
                if (QuellPos.Menge != QuellPos.TempÜberführungsMenge)
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Artikel war im Angebot reserviert. Die Reservierung wird aufgehoben."), Sprachtools.S_Hinweis, MessageBoxButtons.OK);
                }

                // Lagerplanung im Angebot löschen
                QuellPos.LagerplanungLöschen2();
                QuellPos.PositionReservieren = false;
                if (dbConn.UpdateValues("bestellungartikelpositionen", $"BestellungArtikelPositionenID={QuellPos.ID}", new Parameter("bPositionReservieren", false)) > 0)
                    QuellPos.Beleg.SetModifiedExt();
            }

            //Wenn man zu externen Positionen transportiert,
            if (targetBelegTyp == BelegTyp.Angebot || targetBelegTyp == BelegTyp.RetoureAngebot)
            {
                if (sourceBelegTyp == BelegTyp.Angebot || sourceBelegTyp == BelegTyp.RetoureAngebot)
                    AlternativPosition = QuellPos.AlternativPosition; //aus anderen externen Belegen darf der Wert NICHT neu gesetzt werden
            }
            //Gelten nur für die aufgerufene Methode QuellPosUeberführen. Im GAEB import werden die ArtikelDruckAnsicht über Belege.DruckFlagsAnpassen gesetzt
            if (AlternativPosition == AlternativPosition.Alternativ)
            {
                artikelDruckAnsicht = QuellPos.artikelDruckAnsicht;
                // bei allen anderen Überführungen eine lange Alternativposition auf einfach drucken
                artikelDruckAnsicht = artikelDruckAnsicht & ~(ArtikelDruckAnsicht.Kurztext | ArtikelDruckAnsicht.Langtext);
            }
            else
            {
                Belege.DruckFlagsAnpassen(
                    this,
                    QuellPos.ArtikelDruckAnsicht,
                    QuellPos.Beleg.DefaultArtikelDruckAnsichtVorbeleg,
                    Artikel?.BasisArtikel?.DruckUnterdrücken == true);
            }

            // A position with a nonzero total price never keeps the DruckUnterdrücken flag.
            if (GesamtPreis != 0) //man braucht das Häckchen Druck unterdrücken nicht, wenn kein Preis da ist....der Druck wird zwingend unterdrückt
                // Druck unterdrücken
                artikelDruckAnsicht = artikelDruckAnsicht & ~ArtikelDruckAnsicht.DruckUnterdrücken;

            // This copies the raw field for every source type when the target is an Angebot or
            // RetoureAngebot, unlike the property assignment above, which also requires an
            // external source.
            if (beleg.BelegTyp == BelegTyp.RetoureAngebot || beleg.BelegTyp == BelegTyp.Angebot)
                alternativPosition = QuellPos.alternativPosition; //für das Rüberschleifen der Alternativhäckchen in der Historie

            // This runs for every target type, not only for Position targets.
            BelegPositionsNummerAlternativ = QuellPos.BelegPositionsNummerAlternativ;

            // The GAEB main position is bound again to the first position in the target document
            // that has the same alternative position number. If there is no match, it stays unset.
            if (QuellPos.GaebHauptPos != null && !string.IsNullOrWhiteSpace(QuellPos.GaebHauptPos.BelegPositionsNummerAlternativ))
            {
                string posNrHauptpos = QuellPos.GaebHauptPos.BelegPositionsNummerAlternativ;
                foreach (var pos in Beleg.Positionen)
                {
                    if (pos.BelegPositionsNummerAlternativ == posNrHauptpos)
                    {
                        GaebHauptPos = pos;
                        break;
                    }
                }
            }

            KundenPositionsNummer = QuellPos.KundenPositionsNummer;
            ZeichenKunde = QuellPos.ZeichenKunde;
            LagerKunde = QuellPos.LagerKunde;
            vorgängerpositonenIDs = QuellPos.vorgängerpositonenIDs;

            // Bei Wechsel zu einem Einkaufbelegtyp werden die Vertreterdaten ungültig
            if (BelegTypen.IstEinkaufbeleg(targetBelegTyp))
            {
                vertreter1 = null;
                vertreter2 = null;
                vertreterID1 = 0;
                vertreterID2 = 0;
            }

            // The return flag is copied only when the target is a return document; otherwise it
            // keeps its initial value.
            if (BelegTypen.IstRetourebeleg(beleg.BelegTyp))
                istRetourePos = QuellPos.istRetourePos;
        }
    }
}
