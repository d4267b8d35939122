/*
 * Prints a sales or purchase document in its recipient's language, either as a preview form or as
 * a file. It builds a DataSet from the document's positions and, for cumulated GAEB orders, from
 * all entries of ABRUndStornobelege. It also derives date, discount and cash-discount values and
 * writes the data to temp print tables. It then assembles the form parameters and subreport
 * tables. With DruckohneFormular it writes a PDF or ZUGFeRD file and optionally archives it in the
 * DMS; otherwise it builds a PreviewForm that is either used at once for quick print, mail or fax,
 * or returned to the caller. Language and culture are switched at the start and restored in the
 * finally block, which also clears Sperrbelege and the global quick-print flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using DatabaseLibrary;

using FormularModul;
using WindowsControlLibrary;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using DatabaseLibrary.Base;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.Zahlungsbedingungen;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Belege.Allgemein;
using WaWi.Pakete;
using WaWi.Belege.Zugferd;
using Daten;
using Daten.Basis.Dms;



namespace WaWi.Belege.Base
{
    public partial class Belegdruck
    {
        /// <summary>
        /// Druckt den Beleg
        /// </summary>
        public FormularModul.PreviewForm Drucken(IBeleg Beleg, bool Schnelldruck,
            WaWi.Belege.Interfaces.IEcoDmsClient EcoDmsClient, decimal Wechselgeld = 0m,
            ZahlungsArt Zahlungsart = null, IProgressDialog ProgressDialog = null)
        {
            // The set-up is loaded into the field ze first because SprachIDHolen and SpracheSuchen
            // below both take it; Sperrbelege is emptied here and again in the finally block, so
            // each print run starts and ends with an empty list.
            ze = WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung();
            GaebSupport.Sperrbelege.Clear();
            User currUser = User.Current;

            // Every later step reads the field beleg, not the parameter; the field may be replaced
            // by a reloaded instance further down, while the parameter Beleg keeps the passed
            // object.
            this.beleg = Beleg;
            // For customs documents the reason follows from the type: any sales document gives
            // Auftrag, otherwise Angebot gives Angebot and every other type gives Bestellung; the
            // sales check runs first, so it wins for a type that matches both.
            if (this.Zolldokumentdruck)
            {
                this.Zollursache = this.beleg.BelegTyp.IstVerkaufbeleg() ? Zollgrund.Auftrag :
                    (this.beleg.BelegTyp == BelegTyp.Angebot ? Zollgrund.Angebot : Zollgrund.Bestellung);
            }

            // The type is read once from the passed document; all type branches below test this
            // copy, and it stays the same even when beleg is reloaded later.
            BelegTyp _BelegTyp = beleg.BelegTyp;

            beleg.BelegVerifizieren();
            Mandant currMandant = Mandant.Current;
            // SprachIDHolen fills land, language and ISO code through ref parameters and returns
            // the ID kept in sprachID, which later selects the form language; SpracheSuchen then
            // resolves the three values into the recipient's language ID.
            int myEmpfaengerSprachID = 0;
            int myLand = 0;
            int mySprache = 0;
            string myIsoCode = "";

            sprachID = Belege.SprachIDHolen(beleg, ref myLand, ref mySprache, ref myIsoCode, ze);
            myEmpfaengerSprachID = Sprache.SpracheSuchen(myLand, mySprache, myIsoCode, ze, false, true);

            empfängerSprache = new Sprache(myEmpfaengerSprachID);
            // From here on Sprachtools translates into the recipient's language, so message texts
            // and the culture set below follow the recipient; Setze_Sprache(null) before the form
            // is built and SpracheZurückSetzen in the finally block undo this.
            Sprachtools.Setze_Sprache(empfängerSprache);
            string csvCur = empfängerSprache.CSVkürzel;

            // This check sits before the try block, so its exception goes straight to the caller
            // instead of the error dialog in the catch block.
            if (empfängerSprache is null || empfängerSprache.BezeichnungDeutsch is null)
            {
                throw new ArgumentNullException(Sprachtools.Translate("parameter"));
            }
            empfängerSpracheIsoCode = empfängerSprache.IsoCode;

            // The user's own culture code is kept so that the finally block can switch back to it
            // after printing with the recipient's culture.
            string benutzerCsvCur = User.Current.Sprache.CSVkürzel;

            DbTools.Update_CurrentCulture(csvCur);

            try
            {
                // vorgängerBelegID is the main document this print belongs to: a main document
                // stands for itself, any other takes the first ID its HauptBelege collection
                // yields, and the field keeps its earlier value if that collection is empty.
                if (_BelegTyp.IstHauptbeleg())
                {
                    vorgängerBelegID = beleg.ID;
                }
                else
                {
                    foreach (int hauptBelegID in beleg.HauptBelege.BelegIDs)
                    {
                        vorgängerBelegID = hauptBelegID;
                        break;
                    }

                    // For an outgoing invoice with main documents and the
                    // LeistungsempfängerDrucken setting, the service recipient comes from the main
                    // document with the lowest ID; the IDs are sorted so the choice does not
                    // depend on the collection's order.
                    if (_BelegTyp == BelegTyp.Ausgangsrechnung && beleg.HauptBelege.BelegIDs.Count > 0
                        && (beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.LeistungsempfängerDrucken) != 0)
                    {
                        try
                        {
                            int anzahl = 0;
                            int ersterGeschäftspartnerID = -1;
                            long ersteBelegNummer = 0;
                            string ersterLieferantenAnsp = null;
                            WindowsControlLibrary.AnschriftControls.Anschrift ersteAnschrift = null;

                            var hauptBelegIDs = new List<int>();
                            foreach (int hauptBelegID in beleg.HauptBelege.BelegIDs)
                                hauptBelegIDs.Add(hauptBelegID);
                            hauptBelegIDs.Sort();

                            foreach (int hauptBelegID in hauptBelegIDs)
                            {
                                IBeleg hauptBeleg = new Beleg_aus_DB(hauptBelegID, false, 0);
                                // The first loaded main document fixes the recipient text: its
                                // address is formatted with the company names of the contact
                                // person if one exists, otherwise with those of the business
                                // partner, plus the supplier contact text.
                                if (anzahl++ == 0)
                                {
                                    ersterGeschäftspartnerID = hauptBeleg.GeschäftspartnerID;
                                    var geschäftspartner = hauptBeleg.Geschäftspartner;
                                    var ansprechpartner = hauptBeleg.Ansprechpartner;
                                    ersterLieferantenAnsp = hauptBeleg.LieferantenAnsp;
                                    ersteAnschrift = hauptBeleg.Anschrift;
                                    ersteBelegNummer = hauptBeleg.BelegNummer;
                                    leistungsEmpfänger = ansprechpartner == null
                                        ? ersteAnschrift.Formatierte_Komplettanschrift(geschäftspartner.FirmBez1, geschäftspartner.FirmBez2, geschäftspartner.FirmBez3, ersterLieferantenAnsp)
                                        : ersteAnschrift.Formatierte_Komplettanschrift(ansprechpartner.FirmBez1, ansprechpartner.FirmBez2, ansprechpartner.FirmBez3, ersterLieferantenAnsp);
                                }
                                else if (ersterLieferantenAnsp != hauptBeleg.LieferantenAnsp || ersterGeschäftspartnerID != hauptBeleg.GeschäftspartnerID
                                    || !ersteAnschrift.IstGleich(hauptBeleg.Anschrift))
                                {
                                    // A later main document counts as different when its supplier
                                    // contact, business partner ID or address differs; the user is
                                    // told that only the first one, shown by its document number,
                                    // is printed, and the loop stops at the first difference.
                                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Diese Rechnung basiert auf mehrenen Aufträgen mit verschiedenen Leistungsempfängern, es kann aber nur der Leistungsempfänger des ersten Auftrages (AU {0}) gedruckt werden.", ersteBelegNummer),
                                        null, null, null, null, Daten.MessageOutput.Dialog);
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while loading main documents is only logged, so printing
                            // goes on, possibly without a service recipient text.
                            Daten.VerweisManager.SendException(ex, null, null, null, null, null, false, Daten.MessageOutput.Log);
                        }
                    }
                }

                LieferanschriftenVergleichen();
                // For delivery notes only delivery addresses that some item position refers to
                // take part in the check; each is collected once, using Contains to skip
                // duplicates.
                if (_BelegTyp == BelegTyp.Lieferschein)
                {
                    var verwendeteLieferanschriften = new List<WaWi.Belege.Allgemein.Lieferanschrift>();
                    foreach (IArtikelPosition posi in beleg.ArtikelPositionen)
                    {
                        WaWi.Belege.Allgemein.Lieferanschrift posLieferanschrift = posi.Lieferanschrift;
                        if (posLieferanschrift != null && !verwendeteLieferanschriften.Contains(posLieferanschrift))
                            verwendeteLieferanschriften.Add(posLieferanschrift);
                    }

                    WaWi.Belege.Allgemein.Lieferanschrift ersteLieferanschrift = null;
                    // Used addresses are walked in the document's order; the first is the
                    // reference, and each later one that LieferanschriftenGleich finds different
                    // raises a Yes/No question. The number shown is the 1-based index in
                    // beleg.Lieferanschriften, so the third entry shows 3.
                    foreach (WaWi.Belege.Allgemein.Lieferanschrift lieferanschrift in beleg.Lieferanschriften)
                    {
                        if (!verwendeteLieferanschriften.Contains(lieferanschrift))
                            continue;

                        if (ersteLieferanschrift == null)
                        {
                            ersteLieferanschrift = lieferanschrift;
                        }
                        else if (!ersteLieferanschrift.LieferanschriftenGleich(lieferanschrift)
                            && Daten.VerweisManager.SendMessage(Sprachtools.Translate("Die {0}. Lieferanschrift weicht von der Beleglieferanschrift ab!\rMöchten sie den Druck abbrechen?", beleg.Lieferanschriften.IndexOf(lieferanschrift) + 1),
                                Sprachtools.S_Achtung, Daten.MessageType.Warning, Daten.MessageOptions.YesNo, null, Daten.MessageOutput.Dialog) == Daten.MessageOption.Yes)
                        {
                            // Answering Yes aborts with null; the finally block still runs, so
                            // language, culture and the quick-print flag are restored.
                            return null;
                        }
                    }
                }

                // Printing in the document currency needs all four conditions: not flagged as
                // foreign currency, a currency set, the DruckInBelegwährung option, and a currency
                // other than the client's. Then the document is loaded again by its ID and
                // replaces the field beleg for all following steps.
                bool druckInBelegwährung = !beleg.IstFremdwährung && beleg.Währung != null && beleg.DruckInBelegwährung && beleg.Währung.ID != currMandant.WährungID;
                if (druckInBelegwährung)
                {
                    beleg = BelegController.BelegLaden(beleg.ID, false);
                }

                // The flags feed the positions data and the form parameters: delivery dates,
                // second due dates and discounts. tmp2FälligkeitsDatum starts with the header's
                // confirmed date, but each branch that reads it replaces it with the first counted
                // position's value.
                DatabaseLibrary.ZephirDate tmpFälligkeitsDatum = null;
                bool MehrereLiefertermine = false;
                bool MehrereRabatte = false;
                bool MehrereFälligkeiten = false;
                DatabaseLibrary.ZephirDate tmp2FälligkeitsDatum;
                tmp2FälligkeitsDatum = beleg.FälligkeitsDatumBestätigt;

                // Purchase orders compare all positions, text and outline ones included. The first
                // non-null MappedLieferfrist is the delivery reference; for example, null, 1 March
                // and 2 March give a reference of 1 March, and the differing 2 March sets
                // MehrereLiefertermine.
                if (_BelegTyp == BelegTyp.Bestellung)
                {
                    bool ersteRunde = true;
                    foreach (IArtikelPosition posi in beleg.ArtikelPositionen)
                    {
                        if (ersteRunde)
                            tmp2FälligkeitsDatum = posi.FälligkeitsDatumBestätigt;

                        if (tmpFälligkeitsDatum == null)
                        {
                            tmpFälligkeitsDatum = posi.MappedLieferfrist;
                        }
                        else
                        {
                            if (tmpFälligkeitsDatum != posi.MappedLieferfrist)
                            {
                                MehrereLiefertermine = true;
                            }
                        }

                        if (!MehrereFälligkeiten)
                        {
                            // Due dates count as different when only one side is null, or when
                            // both are set and unequal. The first position is compared with
                            // itself, so it never sets the flag, and once the flag is set it is
                            // not tested again.
                            if (tmp2FälligkeitsDatum == null && posi.FälligkeitsDatumBestätigt != null ||
                            tmp2FälligkeitsDatum != null && posi.FälligkeitsDatumBestätigt != null && tmp2FälligkeitsDatum != posi.FälligkeitsDatumBestätigt ||
                            tmp2FälligkeitsDatum != null && posi.FälligkeitsDatumBestätigt == null)
                            {
                                MehrereFälligkeiten = true;
                            }
                        }

                        ersteRunde = false;
                    }
                }
                else if (_BelegTyp == BelegTyp.Produktion || _BelegTyp == BelegTyp.Anfrage)
                {
                    // Production and request documents skip outline and text positions and compare
                    // FälligkeitsDatum for delivery dates and FälligkeitsDatum2 for due dates,
                    // with the same null rules. ersteRunde is cleared only after a counted
                    // position, so the reference is the first real item.
                    bool ersteRunde = true;
                    foreach (IArtikelPosition posi in beleg.ArtikelPositionen)
                    {
                        if (posi.PositionsTyp == PositionsTyp.Gliederung || posi.PositionsTyp == PositionsTyp.Text)
                            continue;

                        if (tmpFälligkeitsDatum == null)
                            tmpFälligkeitsDatum = posi.FälligkeitsDatum;
                        else
                        {
                            if (tmpFälligkeitsDatum != posi.FälligkeitsDatum)
                            {
                                MehrereLiefertermine = true;
                            }
                        }

                        if (ersteRunde)
                            tmp2FälligkeitsDatum = posi.FälligkeitsDatum2;

                        if (!MehrereFälligkeiten)
                        {
                            if (tmp2FälligkeitsDatum == null && posi.FälligkeitsDatum2 != null ||
                            (tmp2FälligkeitsDatum != null && posi.FälligkeitsDatum2 != null) && tmp2FälligkeitsDatum != posi.FälligkeitsDatum2 ||
                            tmp2FälligkeitsDatum != null && posi.FälligkeitsDatum2 == null)
                            {
                                MehrereFälligkeiten = true;
                            }
                        }

                        ersteRunde = false;

                        // A single non-zero discount is enough to set MehrereRabatte; the flag
                        // does not count different discount values.
                        if (posi.Rabatt != 0)
                            MehrereRabatte = true;
                    }
                }
                else if (beleg.BelegTyp.IstRechnungsbeleg())
                {
                    // für alle Standard-Rechnungsarten: das Liefer- und Leistungsdatum ermitteln
                    foreach (IArtikelPosition posi in beleg.ArtikelPositionen)
                    {
                        // Invoices use the service date filtered per position; outline and text
                        // positions are skipped only after this call.
                        DatabaseLibrary.ZephirDate tmpLieferDatum = Artikel_aus_DB.LeistungsdatumNachPositionFiltern(posi);
                        if (posi.PositionsTyp == PositionsTyp.Gliederung || posi.PositionsTyp == PositionsTyp.Text)
                            continue;

                        // A counted position without a service date ends the scan, so later
                        // positions are not compared; the first differing date also ends it, since
                        // MehrereLiefertermine is then settled.
                        if (tmpLieferDatum == null)
                            break;

                        if (tmpFälligkeitsDatum == null)
                        {
                            tmpFälligkeitsDatum = tmpLieferDatum;
                        }
                        else
                        {
                            // Dates are compared by their short date text, so two values on the
                            // same day with different times count as equal.
                            if (tmpFälligkeitsDatum.Datum.ToShortDateString() !=
                                tmpLieferDatum.Datum.ToShortDateString())
                            {
                                MehrereLiefertermine = true;
                                break;
                            }
                        }
                    }
                    // For invoices the discount flag is checked over all article positions, text
                    // and outline positions included.
                    if (beleg.ArtikelPositionen.Any(apos => apos.Rabatt != 0)) MehrereRabatte = true;
                }
                else
                {
                    // VK=Auftrag, BK = Bestellung, AK=Angebot
                    bool ersteRunde = true;
                    // All remaining types use the purchase-order rules but skip null, outline and
                    // text positions and also set the discount flag.
                    foreach (IArtikelPosition posi in beleg.ArtikelPositionen)
                    {
                        if (posi == null)
                            continue;

                        if (posi.PositionsTyp != PositionsTyp.Gliederung && posi.PositionsTyp != PositionsTyp.Text)
                        {
                            if (tmpFälligkeitsDatum == null)
                                tmpFälligkeitsDatum = posi.MappedLieferfrist;
                            else
                            {
                                if (tmpFälligkeitsDatum != posi.MappedLieferfrist)
                                {
                                    MehrereLiefertermine = true;
                                }
                            }

                            if (ersteRunde)
                                tmp2FälligkeitsDatum = posi.FälligkeitsDatumBestätigt;

                            if (!MehrereFälligkeiten)
                            {
                                if (tmp2FälligkeitsDatum == null && posi.FälligkeitsDatumBestätigt != null ||
                                tmp2FälligkeitsDatum != null && posi.FälligkeitsDatumBestätigt != null && tmp2FälligkeitsDatum != posi.FälligkeitsDatumBestätigt ||
                                tmp2FälligkeitsDatum != null && posi.FälligkeitsDatumBestätigt == null)
                                {
                                    MehrereFälligkeiten = true;
                                }
                            }

                            ersteRunde = false;

                            if (posi.Rabatt != 0)
                                MehrereRabatte = true;
                        }
                    }
                }

                // OhnePreise comes from the document setting; stock movements, inventories,
                // purchase orders and delivery notes with the LagerDrucken option switch to stock
                // print and are always printed without prices. lagerDruck is only ever set to true
                // here.
                bool OhnePreise = (beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.OhnePreise) != 0;
                if (_BelegTyp == BelegTyp.Warenausgang || _BelegTyp == BelegTyp.Wareneingang || _BelegTyp == BelegTyp.Kundenretoure
                    || _BelegTyp == BelegTyp.Inventur || _BelegTyp == BelegTyp.Bestellung
                    || (_BelegTyp == BelegTyp.Lieferschein && (beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.LagerDrucken) != 0))
                {
                    lagerDruck = true;
                    OhnePreise = true;
                }

                // The data set is prepared before positions are written into it; the subreport
                // list further down picks the tables of ds by index, so the order in which tables
                // are added, including ds.Tables.Add(dt), decides which table each subreport gets.
                DataSetDefinieren();


                // gültige Vorgängerbeleg-IDs sammeln
                foreach (IArtikelPosition apos in beleg.Positionen.ToCloneArray().OfType<IArtikelPosition>())
                {
                    // Only valid predecessor IDs are collected, each once; for GAEB documents a
                    // predecessor that cannot be loaded, or is itself a main document, is left
                    // out. More than one collected ID sets the mehrereVorbelege parameter.
                    if (apos.VorgängerBelegID.IsValidID() && !vorgängerbelegIDs.Contains(apos.VorgängerBelegID))
                    {
                        if (beleg.TypSchlüssel.IstGAEB_Beleg())
                        {
                            IBeleg bel = BelegController.BelegKopfLaden(apos.VorgängerBelegID, null, false);
                            if (bel == null || bel.BelegTyp.IstHauptbeleg())
                                continue;
                        }

                        vorgängerbelegIDs.Add(apos.VorgängerBelegID);
                    }
                }

                // Abschlags-/Schlussrechnungen: Datenzeilen holen
                var belege = new List<IBeleg>();
                // Cumulated printing applies when either GAEB_Kumuliert or
                // GAEB_Kumuliert_Splittung is set; the flag is used again below for the ABR table.
                kumuliert = (beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert) != 0 || (beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert_Splittung) != 0;
                // For cumulated orders, ABRUndStornobelege returns entries keyed by document ID;
                // the current document keeps its own instance and the others are loaded fresh.
                // With Splittung or the history option, each one gets the number text of its
                // GaebPosition as print number.
                if (beleg.TypSchlüssel == TypSchlüssel.Auftrag && kumuliert)
                {
                    DatabaseLibrary.ZephirDataTable zdt;
                    Dictionary<int, GaebPosition> abrStornos = GaebSupport.ABRUndStornobelege(beleg.ID, beleg.BelegDatum,
                        vorgängerBelegID, out zdt, "0", "0", false, false, true, true, true);

                    foreach (KeyValuePair<int, GaebPosition> abrStorno in abrStornos)
                    {
                        if (abrStorno.Key != beleg.ID)
                        {
                            IBeleg bel = BelegController.BelegLaden(abrStorno.Key, false);
                            if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert_Splittung) != 0 ||
                             (belegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Historie) != 0)
                            {
                                bel.BelegNummerDruck = abrStorno.Value.BelegNummerText;
                            }
                            belege.Add(bel);
                        }
                        else
                        {
                            if ((beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert_Splittung) != 0 ||
                            (belegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Historie) != 0)
                            {
                                beleg.BelegNummerDruck = abrStorno.Value.BelegNummerText;
                            }
                            belege.Add(beleg);
                        }
                    }
                    // kumulieren
                    if (belege.Count > 1 && (beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.GAEB_Kumuliert_Splittung) == 0)
                    {
                        belege = GaebSupport.ABRKumuliert(belege, empfängerSpracheIsoCode, beleg.ID);
                        belege[0].PositionenKumuliert = beleg.PositionenKumuliert; // das brauchen wir später
                    }
                }
                else
                {
                    // In every other case only the current document is printed, and the empty
                    // BelegNummerDruck keeps no earlier print number.
                    beleg.BelegNummerDruck = "";
                    belege.Add(beleg);
                }

                belegDruckeinstellungen = beleg.BelegDruckeinstellungen;

                foreach (IBeleg curBeleg in belege)
                {
                    // Each document in the list adds its positions to the data; the last argument
                    // is true only for GAEB invoices that have main documents.
                    DataSetAusPositionenErstellen(currUser, curBeleg, druckInBelegwährung, MehrereLiefertermine,
                        MehrereFälligkeiten, MehrereRabatte, lagerDruck, curBeleg.BelegNummerDruck, beleg.TypSchlüssel.IstGAEB_Rechnung() && beleg.HauptBelege.Count > 0);
                }

                ds.Tables.Add(dt);

                DataSetAusBelegstammErweitern(ds);

                // große Datenmengen in den SAP/SAS-Report in Temp-Datenbank buchen
                druckBelegID = TempDruckBelegErstellen(ds, beleg);

                // The base parameters come from the flags above; the following adds extend this
                // list, which is handed to the form by name and value.
                var FormularParameter = GetFormularParameter(beleg, MehrereLiefertermine,
                    MehrereFälligkeiten, MehrereRabatte, OhnePreise, beleg.KomplettLieferung);


                FormularParameter.Add(new FormParam("mehrereVorbelege", vorgängerbelegIDs.Count > 1));
                FormularParameter.Add(new FormParam("Rueckgeld", beleg.Wechselgeld));
                FormularParameter.Add(new FormParam("Zahlungsart", beleg.Zahlungsart.Bezeichnung));
                FormularParameter.Add(new FormParam("ZahlungsartID", beleg.Zahlungsart.ID));
                FormularParameter.Add(new FormParam("MandantUStID", currMandant.UST_ID));
                FormularParameter.Add(new FormParam("MandantWirtschaftsID", currMandant.Wirtschafts_ID));
                // The cash discount shown is the second amount if it is non-zero, otherwise the
                // first, always negated; final invoices use the GAEB amounts. Example:
                // Skontobetrag1 = 30 and Skontobetrag2 = 0 give -30.
                decimal skontoBetrag = beleg.IstSchlussrechnung ? (beleg.Skontobetrag2GAEB == 0 ? -beleg.Skontobetrag1GAEB :
                    -beleg.Skontobetrag2GAEB) : (beleg.Skontobetrag2 == 0 ? -beleg.Skontobetrag1 : -beleg.Skontobetrag2);
                FormularParameter.Add(new FormParam("SkontoBetrag", skontoBetrag));

                Zahlungsbedingung zb = beleg.Zahlungsbedingung;
                // The rate follows the same choice but always tests the non-GAEB Skontobetrag2, so
                // when it is 0 the first rate of the payment terms is shown.
                FormularParameter.Add(new FormParam("SkontoSatz", beleg.Skontobetrag2 == 0 ? zb.SkontoSatz : zb.SkontoSatz2));
                FormularParameter.Add(new FormParam("Abgeschlossen", beleg.Abgeschlossen));
                FormularParameter.Add(new FormParam("Ausgedruck", beleg.Ausgedruckt));
                // Konformität reads the settings of the parameter Beleg, which may be another
                // instance than the field beleg after a reload; it is 1 when the Rohs option is
                // set, else 0.
                FormularParameter.Add(new FormParam("Konformität", ((Beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.Rohs) != 0) ? 1 : 0));

                // VDA data exist only for delivery notes and are looked up by the document number
                // as text; VDAdruck is true only when a first table with rows exists, so a null
                // data set or one without tables gives false.
                DataSet ds_VDA = null;
                if (_BelegTyp == BelegTyp.Lieferschein)
                    ds_VDA = Verladung.Get_VDA_DataSet_für_LS(beleg.BelegNummer.ToString());

                FormularParameter.Add(new FormParam("VDAdruck", ds_VDA?.Tables?.Count > 0 && ds_VDA.Tables[0].Rows.Count > 0));


                // For orders and offers the Belegbezeichnung parameter is replaced by the own
                // entry's number text, cut right after the translated type name. Example: the text
                // 'Abruf 2 Auftrag 4711' with type text 'Auftrag' gives IndexOf 8 plus length 7,
                // so 'Abruf 2 Auftrag' is kept.
                if (beleg.TypSchlüssel == TypSchlüssel.Auftrag || beleg.TypSchlüssel == TypSchlüssel.Angebot)
                {
                    DatabaseLibrary.ZephirDataTable zdt;
                    var abrStornos = GaebSupport.ABRUndStornobelege(beleg.ID, beleg.BelegDatum,
                        vorgängerBelegID, out zdt, "0", "0", false, false, true, true, true);

                    foreach (KeyValuePair<int, GaebPosition> abrStorno in abrStornos)
                    {
                        // bei 'normalem' Angebot & Auftrag, nicht bei einem Abruf/Storno & Abruf
                        if (abrStorno.Key == beleg.ID)
                        {
                            foreach (FormParam formParam in FormularParameter)
                            {
                                if (formParam.name == "Belegbezeichnung")
                                {
                                    string beubez = abrStorno.Value.BelegNummerText;
                                    string butr = WindowsControlLibrary.Globalization.Sprachtools.TranslateVar(beleg.TypSchlüssel.ToString());

                                    formParam.val = beubez.Substring(0, beubez.IndexOf(butr) + butr.Length);
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

                string mailIsoCode;
                // The mail header is built for every print path; without e-mail data of the
                // current user, the whole print stops with a message. mailIsoCode is the language
                // later passed to the PDF export.
                var mailMessage = EmailHeaderBauen(beleg, out mailIsoCode);
                if (mailMessage == null)
                {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Im aktuellen Benutzer sind keine E-Mail-Informationen hinterlegt. Bitte tragen Sie erst eine E-Mail-Adresse ein."),
                        null, null, null, null, Daten.MessageOutput.Dialog);
                    return null;
                }
                mailMessage.ausBelegGeöffnet = true;

                DataSet skontoDaten = new DataSet("Rows");
                // With any cash discount the skonto data are generated; otherwise a one-row table
                // with the same column names is built, texts empty and amounts 0, so the Rows
                // subreport always gets a table with one row.
                if (beleg.Skontobetrag1 != 0 || beleg.Skontobetrag2 != 0)
                {
                    skontoDaten = GeneriereDatenFürSkonto(beleg, skontoDaten);
                }
                else
                {
                    string[] skontoTextSpalten = { "Zahlbar_bis_Skonto", "Zahlbar_bis_Skonto2" };
                    string[] skontoBetragSpalten = { "Summe_Skontierbar", "SkontoSatz1", "SkontoSatz2", "Skontobetrag1", "Skontobetrag2",
                        "Zahlbetrag", "Zahlbetrag_Skonto", "Zahlbetrag_Skonto2" };

                    DataTable skontoTabelle = skontoDaten.Tables.Add("Rows");
                    foreach (string spalte in skontoTextSpalten)
                        skontoTabelle.Columns.Add(spalte, typeof(string));
                    foreach (string spalte in skontoBetragSpalten)
                        skontoTabelle.Columns.Add(spalte, typeof(decimal));

                    DataRow skontoZeile = skontoTabelle.NewRow();
                    foreach (string spalte in skontoTextSpalten)
                        skontoZeile[spalte] = "";
                    foreach (string spalte in skontoBetragSpalten)
                        skontoZeile[spalte] = 0m;
                    skontoTabelle.Rows.Add(skontoZeile);
                }

                // The ABR table starts empty with the columns the ABR_Report subreport reads; it
                // is replaced only when ABR data are generated below.
                DataSet abrDaten = new DataSet();
                DataTable abrTabelle = abrDaten.Tables.Add("Rows");
                abrTabelle.Columns.Add("aBezeichnung", typeof(string));
                abrTabelle.Columns.Add("fpNettoWert", typeof(decimal));
                abrTabelle.Columns.Add("fpNettoWertOhneRabatt", typeof(decimal));
                abrTabelle.Columns.Add("fpRabatt", typeof(decimal));
                abrTabelle.Columns.Add("fpSteuerWert", typeof(decimal));
                abrTabelle.Columns.Add("fpSteuerPrz", typeof(decimal));
                abrTabelle.Columns.Add("fpBrutto", typeof(decimal));
                abrTabelle.Columns.Add("eFlag", typeof(byte));
                bool abrDrucken = false;

                // ABR holen für ABR-SR ...
                if ((beleg.IstSchlussrechnung) || beleg.IstAbschlagsrechnung && kumuliert)
                {
                    int currLSBelegID = 0;
                    int ABR_StornoID = 0;

                    // The follow-up documents of the main document are walked, and column 32 holds
                    // a document ID. The loop keeps the previous row's ID and stops on reaching
                    // the current document after at least one row, so currLSBelegID ends as the
                    // entry listed right before it. If the current document is not found,
                    // ABR_StornoID stays 0.
                    foreach (IList row in DatabaseLibrary.DbConnection.Current.getmore(BelegSuche.FolgeBelegeQuery(vorgängerBelegID, true, "", false)))
                    {
                        if (currLSBelegID != 0 && (int)row[32] == beleg.ID)
                        {
                            // die beiden älteren stehen in der Liste
                            ABR_StornoID = (int)row[32];
                            break;
                        }
                        else
                            currLSBelegID = (int)row[32];
                    }

                    // Both type keys are read from einkaufbeleg with 0 as fallback; ABR rows are
                    // generated unless the previous document is an offer and this one an order.
                    int lsBtyp = DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT eTypSchluessel FROM einkaufbeleg WHERE BelegID={0}", currLSBelegID)), 0);
                    int stoBtyp = DbTools.ToNullsafeInt(dbConn.getScalar(string.Format("SELECT eTypSchluessel FROM einkaufbeleg WHERE BelegID={0}", ABR_StornoID)), 0);

                    if (lsBtyp != (int)TypSchlüssel.Angebot || stoBtyp != (int)TypSchlüssel.Auftrag)
                    {
                        abrDaten = GeneriereDatenFürABR(vorgängerBelegID, beleg.ID, beleg.BelegDatum);

                        abrDrucken = true;
                    }
                }
                FormularParameter.Add(new FormParam("ABRDrucken", abrDrucken));

                // GAEB invoices without ABR use the GAEB net total, all others the normal one,
                // converted by BW_zu_GUI with the document currency's decimals; the net value
                // without discount is taken as it is.
                decimal NettoBetrag = beleg.BW_zu_GUI(beleg.TypSchlüssel.IstGAEB_RechnungOhneABR() ? beleg.NettoGesamtWertGaeb : beleg.NettoGesamtWert, beleg.NksBelegwährung, null);
                decimal NettoOhneRabatt = beleg.TypSchlüssel.IstGAEB_RechnungOhneABR() ? nettoGesamtWertGaebOhneRabatt : beleg.RohGesamtWertNetto;
                FormularParameter.Add(new FormParam("Nettobetrag", NettoBetrag));
                FormularParameter.Add(new FormParam("NettoOhneRabatt", NettoOhneRabatt));
                // Each subreport name is paired with its table: several names share ds.Tables[0],
                // both address subreports use the header address table, and DruckBelegStamm uses
                // the index kept in datatableindexDruckBelegStamm.
                var SubReportsVars = new FormularModul.SubreportDataSource[] {
                    new SubreportDataSource("SerialSubReport", ds.Tables[0]),
                    new SubreportDataSource("Lieferdaten_GAEB", ds.Tables[1]),
                    new SubreportDataSource("Beiblatt", ds.Tables[2]),
                    new SubreportDataSource("DruckBeleg", ds.Tables[3]),
                    new SubreportDataSource("BelegAnschrift_SR", dtAnschriftBelegkopf),
                    new SubreportDataSource("BelegAnschrift", dtAnschriftBelegkopf),
                    new SubreportDataSource("Rows", skontoDaten == null ? null : skontoDaten.Tables[0]),
                    new SubreportDataSource("ABR_Report", abrDaten == null ? null : abrDaten.Tables[0]),
                    new SubreportDataSource("VDALieferscheinZeile", ds_VDA == null ? null : ds_VDA.Tables[0]),

                    new SubreportDataSource("SK_GR_01", ds.Tables[0]),
                    new SubreportDataSource("SF_GR_01", ds.Tables[0]),
                    new SubreportDataSource("Unterbericht Anschrift", ds.Tables[0]),
                    new SubreportDataSource("SK_GR_01_SAS", ds.Tables[0]),
                    new SubreportDataSource("SF_GR_1_SAS #3", ds.Tables[0]),
                    new SubreportDataSource("TCE_Belegkopf", ds.Tables[0]),
                    new SubreportDataSource("Fuß_TCE", ds.Tables[0]),

                    new SubreportDataSource("SerialUB", ds.Tables[0]), // subReport2: Seriennummer + Charge
                    new SubreportDataSource("SF_GR_02", ds.Tables[0]),
                    new SubreportDataSource("DruckBelegStamm", ds.Tables[datatableindexDruckBelegStamm]),
                };

                // The report-created handler is attached only for stock prints.
                var eh = (ReportDocumentErzeugtHandler)null;
                if (lagerDruck)
                    eh = OnReportDocumentErzeugt;

                var formTable = new ArrayList(FormularParameter);

                // The recipient language set earlier is cleared before the form is chosen; the
                // form gets the language ID separately, -1 when no recipient language exists.
                Sprachtools.Setze_Sprache(null);
                int useSprachID = empfängerSprache == null ? -1 : sprachID;

                // Receipts use the fixed designation Kassenbon, all others the designation of the
                // document type in the recipient language; the designation also takes part in the
                // form lookup.
                var belegBezeichnung = Kassenbondruck ? "Kassenbon" : GetBelegBezeichnung(false, empfängerSprache.BezeichnungDeutsch, beleg.BelegTyp, true);

                if (DruckohneFormular)
                {
                    // Without a form preview the document is written to a file: to the ZUGFeRD
                    // path when an e-invoice is possible and ZUGFeRD data exist, otherwise to the
                    // DMS temp folder under the name from DateinamenAusgeben.
                    var print_preserve = ElektronischeRechnungMöglich && this.Zugferd is not null;
                    var printFileName = "";
                    if (print_preserve)
                    {
                        printFileName = this.Zugferd.VollständigerDateiPfad(false);
                    }
                    else
                    {
                        printFileName = System.IO.Path.Combine(
                            Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad,
                            WaWi.Belege.Zugferd.ZugferdXMLExport.DateinamenAusgeben(beleg));
                        // The temp folder is made when missing (only the DMS set-up makes it otherwise).
                        if (!System.IO.Directory.Exists(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad))
                            System.IO.Directory.CreateDirectory(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad);
                    }

                    // The form is chosen in this order: the document's own form, then the form set
                    // on this object, then the form found for module, mask, sub-mask, location,
                    // language and designation; if none is valid, the e-invoice form from the WaWi
                    // set-up is used.
                    int formularId = 0;

                    if (beleg.FormularID.IsValidID())
                    {
                        formularId = beleg.FormularID;
                    }
                    else if (FormularID.IsValidID())
                    {
                        formularId = FormularID;
                    }
                    else if (!FormularID.IsValidID())
                    {
                        formularId = FormularModul.Tools.FormularIDAusgeben(ModulNummer.WaWiBelegeModul, Formularmasken.Maske.Belegdruck,
                            Kassenbondruck ? Formularmasken.SubMaske.Kassenbon : Aufkleberdruck ? Formularmasken.SubMaske.Aufkleberdruck :
                            Zolldokumentdruck ? Formularmasken.SubMaske.Zolldokument : Formularmasken.SubMaske.Belegdruck,
                            0, beleg.Bearbeiter.Orte, sprachID, belegBezeichnung);
                    }

                    if (!formularId.IsValidID() && wawiEinrichtung.ERechnungFormularID.IsValidID())
                    {
                        formularId = wawiEinrichtung.ERechnungFormularID;
                    }

                    // The ZUGFeRD export passes the XML along with the report data; otherwise a
                    // plain PDF stream is created and saved to the chosen path.
                    if (print_preserve)
                    {
                        ExportZugferdOhneGUI(printFileName, this.Zugferd.XML, formularId, mailIsoCode, eh, ds,
                            SubReportsVars, formTable);
                    }
                    else
                    {
                        PDFSpeichern(PDFStreamErzeugen(formularId, mailIsoCode, eh, ds, SubReportsVars, formTable),
                            printFileName);
                    }
                    // When a DMS client is given, the written file is archived in the Belege
                    // folder; posted documents also go to the standard posting folder when a valid
                    // posting ID exists.
                    if (EcoDmsClient is not null)
                    {
                        var dateien = new List<Tuple<int, string>>();
                        dateien.Add(new Tuple<int, string>(0, printFileName));
                        var verbuchungsOrdner = new Dictionary<DmsOrdnerEnum, List<int>>();
                        if (beleg.Verbucht)
                        {
                            var buchungsId = beleg.LadeBuchungID();
                            if (buchungsId.IsValidID())
                            {
                                verbuchungsOrdner.Add(DmsOrdnerEnum.Standardbuchung, new List<int>() { buchungsId });
                            }
                        }
                        EcoDmsClient.ArchiviereNeueDokumente(null, false, true, DmsOrdnerEnum.Belege, null, dateien, null,
                            beleg, beleg.BelegTyp, beleg.ID, beleg.BelegNummer.ToString(), null, print_preserve, beleg.Verbucht ? verbuchungsOrdner : null);
                    }
                    // This path shows no preview, so the caller gets null.
                    return null;
                }
                else
                {
                    // The global quick-print flag is set for this run and reset in the finally
                    // block.
                    Daten.VerweisManager.Instanz.Schnelldruck = Schnelldruck;
                    // In a quick print of an outgoing invoice, a partner set to anything but
                    // Drucken is not printed directly; the mail or fax path below handles it
                    // instead.
                    bool direktDruck = true;
                    if (Schnelldruck && _BelegTyp == BelegTyp.Ausgangsrechnung
                        && beleg.Geschäftspartner.Rechnungsschnelldruckart != RechnungsSchnelldruck.Drucken)
                    {
                        direktDruck = false;
                    }

                    // The preview form receives data, parameters, mail header, direct-print flag,
                    // handler, location and language; the sub-mask follows the same order as in
                    // the form lookup above.
                    PreviewForm pf = new PreviewForm(currUser, FormularModul.ModulNummer.WaWiBelegeModul, Formularmasken.Maske.Belegdruck,
                        (Kassenbondruck ? Formularmasken.SubMaske.Kassenbon : Aufkleberdruck ? Formularmasken.SubMaske.Aufkleberdruck : Zolldokumentdruck ? Formularmasken.SubMaske.Zolldokument :
                        Formularmasken.SubMaske.Belegdruck),
                        0, formTable, belegBezeichnung,
                        ds, mailMessage, false, false, direktDruck, eh, beleg.Bearbeiter.Orte,
                        useSprachID, Daten.Basis.Dms.DmsOrdnerEnum.Belege, beleg.FormularID, SubReportsVars: SubReportsVars);

                    var itfvf = (IToolbarBase)null;
                    // View-only mode is set when CheckEditmode returns -1; the toolbar is taken
                    // only when the viewer exists.
                    if (pf.ipvf != null)
                    {
                        // kann die Buchungsoption angezeigt werden?
                        pf.ipvf.NurAnsichtMöglich = beleg.CheckEditmode() == -1;
                        itfvf = pf.ipvf.ToolbarBase;
                    }

                    if (itfvf != null)
                    {
                        // The toolbar is told whether e-invoices are possible and, if so, gets the
                        // ZUGFeRD XML, PDF name and export folder.
                        itfvf.ElektronischeRechnungMöglich = ElektronischeRechnungMöglich;
                        if (this.ElektronischeRechnungMöglich)
                        {
                            itfvf.XML = this.Zugferd.XML;
                            itfvf.XMLPDFName = this.Zugferd.PDFName;
                            itfvf.DokPfadERechnungExport = this.Zugferd.VollständigerVerzeichnisPfad(true);
                        }
                    }

                    // In quick print the preview is not returned: the document is mailed, faxed or
                    // printed directly as the partner requires, and the window is then closed.
                    if (pf.Schnelldruck)
                    {
                        bool enabled = true;

                        if (!direktDruck)
                        {
                            // For mail and fax the document counts as printed only when the viewer
                            // reports Ausgedruckt after sending, while a direct print keeps
                            // enabled true; a fax is sent only when FaxValidierung passes.
                            if (beleg.Geschäftspartner.Rechnungsschnelldruckart == RechnungsSchnelldruck.Email)
                            {

                                if (itfvf != null)
                                {
                                    itfvf.WaWiSchnelldruck = false;
                                    itfvf.SendMail();
                                    itfvf.Dispose();
                                }
                                enabled = pf.ipvf.Ausgedruckt;
                            }
                            else if (beleg.Geschäftspartner.Rechnungsschnelldruckart == RechnungsSchnelldruck.Fax)
                            {
                                if (itfvf != null)
                                {
                                    itfvf.WaWiSchnelldruck = false;
                                    if (itfvf.FaxValidierung())
                                    {
                                        pf.ipvf.Faxen();
                                    }
                                    itfvf.Dispose();
                                }
                                enabled = pf.ipvf.Ausgedruckt;
                            }
                        }

                        // The printed mark follows enabled; only a successful run stores the used
                        // form as FormularID and sets Ausgedruckt.
                        beleg.SetGedruckt(enabled);
                        if (enabled)
                        {
                            FormularID = pf.FormularID; // Standardformular
                            Ausgedruckt = true;
                        }

                        // Listeners get false, then the window is closed, and any exception on
                        // closing is ignored.
                        this.Closed?.Invoke(this, false);
                        // Vorschau-Fenster schließen
                        try
                        {
                            pf.NativeForm.Close();
                        }
                        catch
                        {
                        }

                        // After the form is disposed, the temp rows of both sessions are deleted,
                        // since this path keeps no preview that could still read them.
                        pf.Dispose();
                        dbConn.DeleteMultipleRows("druckbeleg", "DruckBelegSessionID=" + druckBelegID.ToString());
                        dbConn.DeleteMultipleRows("druckbelegstamm", "DruckBelegSessionID=" + druckBelegStammID.ToString());
                        return null;
                    }
                    else
                    {
                        // A shown preview gets a caption of type designation and number plus a
                        // close handler, and is returned for the caller to show.
                        pf.Caption = GetBelegBezeichnung(false, empfängerSprache.BezeichnungDeutsch, beleg.BelegTyp, false) + " #" + beleg.BelegNummer.ToString();
                        pf.PreviewClosed += new EventHandler(previewForm_FormClosed);
                        return pf;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the try block is shown in a dialog and ends the print with null.
                Daten.VerweisManager.SendException(ex, null, null, null, null, null, false, Daten.MessageOutput.Dialog);
                return null;
            }
            finally
            {
                // This block always runs, even after an early return: the quick-print flag goes
                // off, the user's language and culture come back, and Sperrbelege is emptied.
                Daten.VerweisManager.Instanz.Schnelldruck = false;
                SpracheZurückSetzen(benutzerCsvCur);
                GaebSupport.Sperrbelege.Clear();
            }
        }
    }
}
