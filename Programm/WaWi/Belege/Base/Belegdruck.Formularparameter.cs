/*
 * Collects the named values a print form needs for one document (Beleg) into a list of FormParam
 * entries, which GetFormularParameter returns. It first compares neighbouring article positions to
 * decide whether one shared delivery date can stand in the document head. It then fills the
 * address, contact, partner, tax, bank, totals, payment-term, footer and date parameters in a
 * fixed order. It reads many fields of the partial Belegdruck class that must hold values before
 * the call, such as druckBelegID, dbConn, dictStSchl and the delivery-address flags, and it writes
 * beleg, dtAnschriftBelegkopf and belegdruckparameter. Head shipping data come from the druckbeleg
 * rows stored under druckBelegID.
 */
using System.Collections.Generic;
using System.Linq;

namespace WaWi.Belege.Base
{
    public partial class Belegdruck
    {
        /// <summary>
        /// Returns the form parameters for Beleg. When AbweichendeLieferfrist or
        /// AbweichenderBestTermin is true, several branches below do not set or do not emit the
        /// head-level delivery and confirmed dates. HatPositionsRabatt and NurKomplettlieferung are
        /// passed through unchanged. OhnePreise turns off the payment-term text block and is sent
        /// as 1 or 0. Entries are appended in the order they are built, and some names are added
        /// only under certain print settings, so the form can receive a set with names missing.
        /// </summary>
        private List<FormularModul.FormParam> GetFormularParameter(WaWi.Belege.Interfaces.IBeleg Beleg, bool AbweichendeLieferfrist, bool AbweichenderBestTermin, bool HatPositionsRabatt, bool OhnePreise, bool NurKomplettlieferung)
        {
            var parameterList = new List<FormularModul.FormParam>();

            // Stores the argument in the shared beleg field. The rest of the method reads both
            // beleg and Beleg, which from here on refer to the same document, and other members of
            // the class see this document after the call.
            beleg = Beleg;
            var druckeinst = beleg.BelegDruckeinstellungen;
            var druckans = beleg.DefaultArtikelDruckAnsicht;
            var alleArtPos = beleg.ArtikelPositionen;
            // liefertermineInKW makes GetDatumsString print calendar weeks for most delivery
            // dates. artpos_lieferdatum is true when the default article print view has the
            // Fälligkeitsdatum bit, and it gates the invoice-style delivery-date branch further
            // down.
            var liefertermineInKW = (druckeinst & WindowsControlLibrary.Belege.BelegDruckeinstellungen.Liefertermine_in_KW) != 0;
            var artpos_lieferdatum = (druckans & WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum) != 0;
            // Both flags start true and are cleared only by the neighbour scan below;
            // fälligkeiten_gleich is set true again when an invoice service date is found.
            // einzelterminAnzeigen decides whether an order date may appear in calendar weeks.
            // fälligkeiten_gleich lets Lieferfrist2 be sent even when AbweichenderBestTermin is
            // set.
            bool einzelterminAnzeigen = true;
            bool fälligkeiten_gleich = true;
            // Due date and confirmed date of the last qualifying position seen. Each one is
            // compared with the right-hand position of the following pairs to detect diverging
            // dates.
            DatabaseLibrary.ZephirDate fälligkeit = null;
            DatabaseLibrary.ZephirDate bestätigt = null;

            // With zero or one position there is no pair to compare, so the flags above keep their
            // default of true.
            if (alleArtPos.Count > 1)
            {
                // Walks each adjacent pair (i, i + 1). With four positions that gives the pairs
                // 0-1, 1-2 and 2-3, so the last position is read only as a right-hand partner.
                for (int i = 0; i < alleArtPos.Count - 1; ++i)
                {
                    // A pair of two service articles or two text positions is skipped entirely: it
                    // neither updates the remembered dates nor clears a flag. A mixed pair, such
                    // as a text followed by an article, is still evaluated.
                    if ((alleArtPos[i].PositionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel &
                        alleArtPos[i + 1].PositionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel) ||
                        (alleArtPos[i].PositionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Text &
                        alleArtPos[i + 1].PositionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Text))
                        continue;

                    // The confirmed date is remembered only for article positions that are neither
                    // service nor text, and only when the default print view shows
                    // Fälligkeitsdatum2.
                    if (alleArtPos[i].FälligkeitsDatumBestätigt != null)
                    {
                        var typ = alleArtPos[i].PositionsTyp;
                        if (typ != WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel
                        && typ != WindowsControlLibrary.Belege.PositionsTyp.Text
                        && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2))
                            bestätigt = alleArtPos[i].FälligkeitsDatumBestätigt;
                    }

                    // The operator | binds tighter than &&, so the type test reads as Auftrag or
                    // Bestellung. The due date is remembered only for article positions of these
                    // two types when the view shows Fälligkeitsdatum.
                    if (alleArtPos[i].FälligkeitsDatum != null)
                    {
                        var typ = alleArtPos[i].PositionsTyp;
                        if (typ != WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel
                            && typ != WindowsControlLibrary.Belege.PositionsTyp.Text
                            && Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag | Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung
                            && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum))
                            fälligkeit = alleArtPos[i].FälligkeitsDatum;
                    }

                    // Different FälligkeitsDatum2 values on two neighbouring article positions
                    // clear fälligkeiten_gleich. The assignment inside the condition moves typ to
                    // the right-hand position, so both sides are checked against the service and
                    // text types.
                    if (alleArtPos[i].FälligkeitsDatum2 != alleArtPos[i + 1].FälligkeitsDatum2)
                    {
                        var typ = alleArtPos[i].PositionsTyp;
                        if (typ != WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel
                            && typ != WindowsControlLibrary.Belege.PositionsTyp.Text
                            && (typ = alleArtPos[i + 1].PositionsTyp) != WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel
                            && typ != WindowsControlLibrary.Belege.PositionsTyp.Text)
                        {
                            fälligkeiten_gleich = false;
                        }
                    }

                    // A missing confirmed date on either side of the pair also clears
                    // fälligkeiten_gleich, whatever the position types are.
                    if (alleArtPos[i].FälligkeitsDatumBestätigt is null || alleArtPos[i + 1].FälligkeitsDatumBestätigt is null)
                        fälligkeiten_gleich = false;

                    // termineAbweichend is recomputed for each pair and can only turn
                    // einzelterminAnzeigen off. Nothing in the loop sets that flag back to true.
                    var termineAbweichend = false;
                    // Marks the pair as deviating when the right-hand article position has a due
                    // date other than the remembered one. Example: in an Auftrag, positions due on
                    // the 3rd and on the 10th of a month mark the pair.
                    if (fälligkeit != null && alleArtPos[i + 1].FälligkeitsDatum != fälligkeit && (Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag | Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung))
                    {
                        var typ = alleArtPos[i + 1].PositionsTyp;
                        if (typ != WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel
                            && typ != WindowsControlLibrary.Belege.PositionsTyp.Text)
                        {
                            termineAbweichend = true;
                        }
                    }

                    // Checked only when the due dates agreed. A differing confirmed date counts
                    // for Bestellung_Verkauf or Bestellung when the document itself has a
                    // confirmed date and the view shows Fälligkeitsdatum2.
                    if (!termineAbweichend && bestätigt != null && alleArtPos[i + 1].FälligkeitsDatumBestätigt != bestätigt && Beleg.FälligkeitsDatumBestätigt != null && (Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung_Verkauf | Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung) && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2))
                    {
                        var typ = alleArtPos[i + 1].PositionsTyp;
                        if (typ != WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel
                             && typ != WindowsControlLibrary.Belege.PositionsTyp.Text)
                            termineAbweichend = true;
                    }

                    if (termineAbweichend)
                        einzelterminAnzeigen = false;
                }
            }

            // Total weight is added only with the Gesamtgewicht print setting.
            // BerechneGesamtGewicht works in the unit that the Einheiten table returns for the ID
            // given, and only its Wert goes to the form.
            if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.Gesamtgewicht))
                parameterList.Add(new FormularModul.FormParam("Gesamtgewicht", BelegBase.BerechneGesamtGewicht(Beleg, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(19)).Wert));
            // These three values come from class fields set before this call. druckBelegID also
            // keys the druckbeleg query further down.
            parameterList.Add(new FormularModul.FormParam("LagerAnzeigen", lagerDruck));
            parameterList.Add(new FormularModul.FormParam("DruckBelegID", druckBelegID));
            parameterList.Add(new FormularModul.FormParam("DruckBelegStammID", druckBelegStammID));

            // A missing document date is sent as DateTime.MinValue. The Str variant is the same
            // date in the current culture's short date format, and the change date below follows
            // the same rule.
            var belegdatum = beleg.BelegDatum == null ? System.DateTime.MinValue.Date : beleg.BelegDatum.Datum;
            parameterList.Add(new FormularModul.FormParam("Belegdatum", belegdatum));
            parameterList.Add(new FormularModul.FormParam("BelegdatumStr", belegdatum.ToShortDateString()));

            var letzteÄnderung = beleg.Geändert == null ? System.DateTime.MinValue.Date : beleg.Geändert.Datum;
            parameterList.Add(new FormularModul.FormParam("Änderungsdatum", letzteÄnderung));
            parameterList.Add(new FormularModul.FormParam("ÄnderungsdatumStr", letzteÄnderung.ToShortDateString()));
            // MinikopfAufFolgeseiten is always sent as a boolean. Leistungsempfänger, by contrast,
            // is added only when its setting is on, so otherwise the form gets no entry with that
            // name.
            parameterList.Add(new FormularModul.FormParam("MinikopfAufFolgeseiten", ((druckeinst & WindowsControlLibrary.Belege.BelegDruckeinstellungen.MinikopfAufFolgeseiten) != 0)));
            if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.LeistungsempfängerDrucken))
                parameterList.Add(new FormularModul.FormParam("Leistungsempfänger", true));

            // Parameter für das Druckformular
            var Anschrift = "";
            // Contact and address strings start empty, so the fallbacks after the address branches
            // can tell which values a branch has already filled.
            var Anschrift_AP = "";
            var Telefon = "";
            var Email = "";
            var Fax = "";
            var Mobil = "";
            var Auftragsadresse = "";
            var RechnungAdr = "";
            var RechnungEmail = "";
            // && binds tighter than ||. A Lieferschein with at least one delivery address, or a
            // Wareneingang with exactly one, prints its first delivery address; any other document
            // uses its own address in the else branch.
            if (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein && beleg.Lieferanschriften.Count != 0 || beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Wareneingang && beleg.Lieferanschriften.Count == 1)
            {
                // Only the first delivery address is used for the head, even when a Lieferschein
                // has several.
                var LA = beleg.Lieferanschriften[0];
                Anschrift = LieferanschriftString(LA);
                var auftragsnummern = GetBelegAuftragsnummern(beleg);
                var auftragsNummernStr = string.Join(", ", auftragsnummern);
                // In this branch the head table gets the order numbers but no invoice numbers,
                // because null is passed. The contact name goes into the address only when
                // separaterAnsprechpartner is false.
                dtAnschriftBelegkopf = Fülle_Belegkopf_DT(LA.Anschrift, LA.Bezeichnung, LA.Bezeichnung2, LA.Bezeichnung3, separaterAnsprechpartner == false ? LA.AnsprechpartnerName : "", auftragsNummernStr, null);
                // Phone numbers of the delivery-address contact take priority. Any left empty here
                // are filled later from the document contact or the partner.
                if (LA.Ansprechpartner != null)
                {
                    var AP = LA.Ansprechpartner;
                    Fax = GetTelefonnummer(AP.Anschrift, AP.FaxVorw, AP.Fax);
                    Mobil = GetTelefonnummer(AP.Anschrift, AP.HandyVorw, AP.Handy);
                    Telefon = GetTelefonnummer(AP.Anschrift, AP.Vorw, AP.Telefon);
                }
                // The ordering party is looked up through the source document of the first
                // position only. It is printed only when that document exists and LA.IstGleich
                // reports that its address, contact and names differ from the delivery address.
                if ((druckeinst & WindowsControlLibrary.Belege.BelegDruckeinstellungen.AuftragsadresseAnzeigen) != 0 && beleg.ArtikelPositionen.Count > 0)
                {
                    var ref_beleg = beleg.ArtikelPositionen[0].BestellungsPosition.Beleg;
                    if (ref_beleg != null && !LA.IstGleich(ref_beleg.Anschrift, ref_beleg.Ansprechpartner, ref_beleg.LieferantenBez, LA.Bezeichnung, ref_beleg.LieferantenBez2, LA.Bezeichnung2, ref_beleg.LieferantenBez3, LA.Bezeichnung3))
                    {
                        Auftragsadresse = WindowsControlLibrary.Globalization.Sprachtools.Translate("Auftraggeber:") + "\r\n" + ref_beleg.Anschrift.Formatierte_Komplettanschrift(ref_beleg.LieferantenBez, ref_beleg.LieferantenBez2, ref_beleg.LieferantenBez3, ref_beleg.Ansprechpartner == null ? "" : ref_beleg.Ansprechpartner.VollName);
                    }
                }
            }
            else
            {
                // Uses the document's own address. With separaterAnsprechpartner set, the contact
                // name is left out of Anschrift and sent on its own as Anschrift_AP; otherwise
                // Anschrift_AP stays empty.
                Anschrift = beleg.Anschrift.Formatierte_Komplettanschrift(beleg.LieferantenBez, beleg.LieferantenBez2, beleg.LieferantenBez3, separaterAnsprechpartner == false ? beleg.LieferantenAnsp : "");
                Anschrift_AP = separaterAnsprechpartner ? beleg.LieferantenAnsp : "";
                var auftragsnummern = GetBelegAuftragsnummern(beleg);
                var rechnungsnummern = GetBelegRechnungsnummern(beleg);
                var auftragsNummernStr = string.Join(", ", auftragsnummern);
                var rechnungsnummernStr = string.Join(", ", rechnungsnummern);
                // Unlike the delivery-address branch, this head table also carries the invoice
                // numbers.
                dtAnschriftBelegkopf = Fülle_Belegkopf_DT(beleg.Anschrift, beleg.LieferantenBez, beleg.LieferantenBez2, beleg.LieferantenBez3, separaterAnsprechpartner == false ? beleg.LieferantenAnsp : "", auftragsNummernStr, rechnungsnummernStr);
            }

            // Parameter aus Rechnungsadresse füllen
            if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.Rechnungsadresse))
            {
                // The invoice address is taken from the first source that applies. An invoice
                // partner with a contact gives that contact's address and names. An invoice
                // partner without a contact gives the partner's address. Otherwise the main
                // partner's contact for the matching invoice type is used. If none of these yields
                // an address, RechnungAdr stays empty and Rechnungsanschrift falls back to
                // Anschrift below.
                WaWi.Geschäftspartner.Ansprechpartner.Ansprechpartner AP = null;
                WindowsControlLibrary.AnschriftControls.Anschrift Anschrift_RE = null;
                string Name0 = "", Name1 = "", Name2 = "", Name_AP = "";
                if (beleg.RechnungGeschäftspartner != null)
                {
                    if (beleg.RechnungAnsp != null)
                    {
                        AP = beleg.RechnungAnsp;
                        // Email set here from the invoice contact takes priority over the document
                        // contact's email, because the later fallback only fills an empty Email.
                        Email = string.IsNullOrEmpty(AP.EMail) ? "" : AP.EMail;
                        Anschrift_RE = AP.Anschrift;
                        Name_AP = AP.VollName;
                        Name0 = AP.FirmBez1;
                        Name1 = AP.FirmBez2;
                        Name2 = AP.FirmBez3;
                    }
                    else
                    {
                        Anschrift_RE = beleg.RechnungGeschäftspartner.Anschrift;
                        Name0 = beleg.RechnungGeschäftspartner.FirmBez1;
                        Name1 = beleg.RechnungGeschäftspartner.FirmBez2;
                        Name2 = beleg.RechnungGeschäftspartner.FirmBez3;
                    }
                }
                else if (beleg.Geschäftspartner.Ansprechpartner.Count > 0)
                {
                    // Purchase documents ask for the contact used for Eingangsrechnung, all others
                    // for Ausgangsrechnung. When no such contact exists, the names still come from
                    // the partner but Anschrift_RE stays null, so no invoice address is formatted.
                    AP = beleg.AP_für_Belegtyp_ermitteln(WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ? WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung : WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung, beleg.Geschäftspartner);
                    if (AP != null)
                    {
                        Anschrift_RE = AP.Anschrift;
                        Name_AP = AP.VollName;
                    }

                    Name0 = beleg.Geschäftspartner.FirmBez1;
                    Name1 = beleg.Geschäftspartner.FirmBez2;
                    Name2 = beleg.Geschäftspartner.FirmBez3;
                }

                // Anschrift mit Ansprechpartnername formatieren
                if (Anschrift_RE is not null)
                {
                    // The contact name is passed as the last argument, so it is formatted into the
                    // invoice address together with the three name lines.
                    RechnungAdr = Anschrift_RE.Formatierte_Komplettanschrift(Name0, Name1, Name2, Name_AP);
                }
            }

            // gp is dereferenced without a null check in the fallbacks below and in the partner
            // parameters, so the code assumes a document with a partner.
            var gp = beleg.Geschäftspartner;
            var ap = beleg.Ansprechpartner;

            // 0001268: Bei Liefersscheinen wird Telefonnummer des Geschäftspartners wenn Ansprechpartner keine gepflegt hat und der Lieferort nicht dem Lieferort des GPs entspricht
            if (string.IsNullOrEmpty(Fax)) Fax = (ap is null || beleg.Ansprechpartner.Fax == "") ? GetTelefonnummer(beleg.Anschrift, gp.FaxVorw, gp.Fax) : GetTelefonnummer(ap.Anschrift, ap.FaxVorw, ap.Fax);
            if (string.IsNullOrEmpty(Mobil)) Mobil = (ap is null || ap.Handy == "") ? GetTelefonnummer(beleg.Anschrift, gp.MobilVorw, gp.Mobil) : GetTelefonnummer(ap.Anschrift, ap.HandyVorw, ap.Handy);
            if (string.IsNullOrEmpty(Telefon)) Telefon = (ap is null || ap.Telefon == "") ? GetTelefonnummer(beleg.Anschrift, gp.TelefonVorw, gp.Telefon) : GetTelefonnummer(ap.Anschrift, ap.Vorw, ap.Telefon);

            // RechnungEmail is still empty at this point, so only the contact decides. Its email
            // is used for an Ausgangsrechnung when the contact has the Rechnung flag, or for a
            // GutschriftEK when it has the Gutschrift flag.
            if (string.IsNullOrEmpty(RechnungEmail) && ap is not null)
            {
                if (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung && ap.Rechnung || beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.GutschriftEK && ap.Gutschrift)
                    RechnungEmail = ap.EMail;
            }

            // The document contact's email only fills in when the invoice-contact branch above set
            // none.
            if (string.IsNullOrEmpty(Email) && ap is not null)
            {
                if (ap.EMail != "") Email = ap.EMail;
            }

            // Both address branches assigned dtAnschriftBelegkopf, so its first row belongs to
            // this document. The phone numbers below are written into that row as well as into the
            // list.
            var belegHeadTable = dtAnschriftBelegkopf.Rows[0];

            // Order and invoice numbers are read back from the head row that Fülle_Belegkopf_DT
            // built from the joined number lists.
            parameterList.Add(new FormularModul.FormParam("BelegkopfAuftragsNummer", belegHeadTable["Auftragsnummer"] ?? ""));
            parameterList.Add(new FormularModul.FormParam("BelegkopfRechnungsNummer", belegHeadTable["Rechnungsnummer"] ?? ""));

            // A number is sent only when it trims to more than one character. An empty or
            // one-character value adds no Faxnummer parameter and leaves the head-table column
            // untouched; the same rule applies to mobile and telephone.
            if (Fax.Trim().Length > 1)
            {
                parameterList.Add(new FormularModul.FormParam("Faxnummer", Fax));
                belegHeadTable["Faxnummer"] = Fax;
            }

            if (Mobil.Trim().Length > 1)
            {
                parameterList.Add(new FormularModul.FormParam("Handynummer", Mobil));
                belegHeadTable["Handynummer"] = Mobil;
            }

            if (Telefon.Trim().Length > 1)
            {
                parameterList.Add(new FormularModul.FormParam("Telefonnummer", Telefon));
                belegHeadTable["Telefonnummer"] = Telefon;
            }
            // apEmail is added only for a non-blank address, while DalretiaREmail is always added,
            // even when empty.
            if (!string.IsNullOrWhiteSpace(Email))
            {
                parameterList.Add(new FormularModul.FormParam("apEmail", Email));
            }
            parameterList.Add(new FormularModul.FormParam("DalretiaREmail", RechnungEmail));

            // Anschrift is always sent. It holds the delivery address or the document address,
            // depending on the branch taken above.
            parameterList.Add(new FormularModul.FormParam("Anschrift", Anschrift));
            if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.Rechnungsadresse))
            {
                // With the invoice-address setting on, an empty invoice address is replaced by the
                // main address and a non-blank email is repeated as Rechnungsemail. With the
                // setting off, Rechnungsanschrift is sent as an empty string.
                parameterList.Add(new FormularModul.FormParam("Rechnungsanschrift", string.IsNullOrWhiteSpace(RechnungAdr) ? Anschrift : RechnungAdr));
                if (!string.IsNullOrWhiteSpace(Email))
                {
                    parameterList.Add(new FormularModul.FormParam("Rechnungsemail", Email));
                }
            }

            else
                parameterList.Add(new FormularModul.FormParam("Rechnungsanschrift", ""));
            parameterList.Add(new FormularModul.FormParam("Anschrift_AP", Anschrift_AP));
            parameterList.Add(new FormularModul.FormParam("Auftragsadresse", Auftragsadresse));
            // For a Lieferschein with a delivery address, the contact name comes from that
            // address; otherwise it comes from the document's LieferantenAnsp field.
            parameterList.Add(new FormularModul.FormParam("Ansprechpartner", beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Lieferschein && beleg.Lieferanschriften.Count > 0 ? beleg.Lieferanschriften[0].AnsprechpartnerName : beleg.LieferantenAnsp));
            // GpNr and Lieferantennummer swap their sources depending on direction. A purchase
            // document prints EigeneNummer as GpNr and the partner Nummer as Lieferantennummer,
            // and a sales document the reverse. A null partner gives an empty string in these two.
            parameterList.Add(new FormularModul.FormParam("GpNr", WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ? gp?.EigeneNummer ?? "" : gp?.Nummer.ToString() ?? ""));
            if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.Lieferantennummer))
            {
                parameterList.Add(new FormularModul.FormParam("Lieferantennummer", WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ? gp?.Nummer.ToString() ?? "" : gp?.EigeneNummer ?? ""));
            }
            var currMandant = WindowsControlLibrary.Mandanten.Mandant.Current;

            parameterList.Add(new FormularModul.FormParam("GpUStID", gp.UST));
            parameterList.Add(new FormularModul.FormParam("GpWirtschatfsID", gp.WirtschaftsID));
            parameterList.Add(new FormularModul.FormParam("GpSTNr", gp.Steuernummer));
            parameterList.Add(new FormularModul.FormParam("GpName", gp.Firmenname));
            parameterList.Add(new FormularModul.FormParam("GpName1", gp.FirmBez1));
            parameterList.Add(new FormularModul.FormParam("GpName2", gp.FirmBez2));
            parameterList.Add(new FormularModul.FormParam("GpName3", gp.FirmBez3));
            parameterList.Add(new FormularModul.FormParam("GpUStIDArt", gp.UStIDArt.Bezeichnung));
            parameterList.Add(new FormularModul.FormParam("GpSTNrArt", gp.SteuerNrArt.Bezeichnung));

            parameterList.Add(new FormularModul.FormParam("MandantUStID", currMandant.UST_ID));
            parameterList.Add(new FormularModul.FormParam("MandantSTNr", currMandant.SteuerNr));
            parameterList.Add(new FormularModul.FormParam("MandantSteuerregelung", currMandant.Steuerregelung.Bezeichnung));
            parameterList.Add(new FormularModul.FormParam("MandantWirtschaftsID", currMandant.Wirtschafts_ID));
            // The client's three exemption flags are sent as translated Ja or Nein texts, not as
            // booleans.
            parameterList.Add(new FormularModul.FormParam("MandantQStGewinnBefreit", currMandant.QStGewinnBefreit ? WindowsControlLibrary.Globalization.Sprachtools.Translate("Ja") : WindowsControlLibrary.Globalization.Sprachtools.Translate("Nein")));
            parameterList.Add(new FormularModul.FormParam("MandantQStMwStBefreit", currMandant.QStMwStBefreit ? WindowsControlLibrary.Globalization.Sprachtools.Translate("Ja") : WindowsControlLibrary.Globalization.Sprachtools.Translate("Nein")));
            parameterList.Add(new FormularModul.FormParam("MandantQStGwStBefreit", currMandant.QStGwStBefreit ? WindowsControlLibrary.Globalization.Sprachtools.Translate("Ja") : WindowsControlLibrary.Globalization.Sprachtools.Translate("Nein")));
            string FreiEU = "";
            // The tax-free note is set only for sales documents with zero tax. Different countries
            // give Innergemeinschaftlich when both the client's and the partner's country are of
            // the EU member kind, and Drittland otherwise. The same country gives Inland. In every
            // other case SteuerfreiEU is empty.
            if (WindowsControlLibrary.Belege.BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp) && Beleg.SteuerBetrag == 0)
            {
                if (gp.Anschrift.LandID != currMandant.Anschrift.LandID)
                {
                    FreiEU = Stammdaten.Länder.LandArt.GetByID(new Stammdaten.Länder.Land(currMandant.Anschrift.LandID).ArtID) == Stammdaten.Länder.LandArt.MitgliedEU && Stammdaten.Länder.LandArt.GetByID(new Stammdaten.Länder.Land(gp.Anschrift.LandID).ArtID) == Stammdaten.Länder.LandArt.MitgliedEU ? WindowsControlLibrary.Globalization.Sprachtools.Translate("Innergemeinschaftlich") : WindowsControlLibrary.Globalization.Sprachtools.Translate("Drittland");
                }
                else
                {
                    FreiEU = WindowsControlLibrary.Globalization.Sprachtools.Translate("Inland");
                }
            }
            parameterList.Add(new FormularModul.FormParam("SteuerfreiEU", FreiEU));
            parameterList.Add(new FormularModul.FormParam("Belegnummer", Beleg.BelegNummer));
            // Belegnummer2 takes precedence over Belegnummer2Alternativ. Both print the same
            // number and differ only in the type-specific caption. Without either setting, both
            // names are sent empty, so the form always finds them.
            if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.Belegnummer2))
            {
                parameterList.Add(new FormularModul.FormParam("Belegnummer2", Beleg.BelegNummer2));
                parameterList.Add(new FormularModul.FormParam("Belegnummer2Bezeichnung", WindowsControlLibrary.Belege.BelegDruckeinstellungen.Belegnummer2.BelegSpezifischeBezeichnung(Beleg.BelegTyp)));
            }
            else if (druckeinst.IsFlagSet(WindowsControlLibrary.Belege.BelegDruckeinstellungen.Belegnummer2Alternativ))
            {
                parameterList.Add(new FormularModul.FormParam("Belegnummer2", Beleg.BelegNummer2));
                parameterList.Add(new FormularModul.FormParam("Belegnummer2Bezeichnung", WindowsControlLibrary.Belege.BelegDruckeinstellungen.Belegnummer2Alternativ.BelegSpezifischeBezeichnung(Beleg.BelegTyp)));
            }
            else
            {
                parameterList.Add(new FormularModul.FormParam("Belegnummer2", ""));
                parameterList.Add(new FormularModul.FormParam("Belegnummer2Bezeichnung", ""));
            }

            // The reference block needs a non-empty referenznummer field and the BelegNr2 setting.
            // Its caption is the Belegnummer2 caption of Bestellung for purchase documents and of
            // Bestellung_Verkauf for sales documents.
            if (!string.IsNullOrEmpty(referenznummer) && (druckeinst & WindowsControlLibrary.Belege.BelegDruckeinstellungen.BelegNr2) != 0)
            {
                parameterList.Add(new FormularModul.FormParam("ReferenzBelegbez", WindowsControlLibrary.Belege.BelegDruckeinstellungen.Belegnummer2.BelegSpezifischeBezeichnung(WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) ? WindowsControlLibrary.Belege.BelegTyp.Bestellung : WindowsControlLibrary.Belege.BelegTyp.Bestellung_Verkauf)));
                parameterList.Add(new FormularModul.FormParam("Referenznummer", referenznummer));
                parameterList.Add(new FormularModul.FormParam("Abrufnummer", firstBelegNr2 ?? ""));
            }
            string Bankverb = "";
            WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung bv = beleg.Bankverbindung;
            // bv_hatiban guards every bank text below, so a document without an account or without
            // an IBAN prints an empty Bankverbindung.
            bool bv_hatiban = bv is not null && !string.IsNullOrEmpty(bv.IBAN);
            if (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung || beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.GutschriftVK)
            {
                // For an Eingangsrechnung, the transfer text is suppressed when a pro-forma
                // invoice is found. For a GutschriftVK prf stays false, so the first part of the
                // test below already holds. The text puts the IBAN first and appends the BIC after
                // a line break when SWIFT is set.
                var prf = false;
                if (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung)
                    prf = beleg.ProformarechnungFinden(out _, out _, out _);
                if (bv_hatiban)
                {
                    if ((prf == false) || (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.GutschriftVK && (beleg.Zahlungsart == FiBuModul.Base.ZahlungsArt.Kein || beleg.Zahlungsart == FiBuModul.Base.ZahlungsArt.Überweisung)))
                        Bankverb = string.Format(WindowsControlLibrary.Globalization.Sprachtools.Translate("Betrag überweisen an Konto mit IBAN") + " {0}{1}", bv.IBAN, string.IsNullOrEmpty(bv.SWIFT) == false ? WindowsControlLibrary.Globalization.Sprachtools.Translate(" und\nB.I.C. ") + bv.SWIFT : "");
                }
            }

            // For an Ausgangsrechnung, a direct-debit text replaces any earlier bank text when the
            // partner pays by Lastschrift and the client has a creditor ID. The text names that
            // creditor ID and a mandate reference built from the partner account number and the
            // document number.
            if (beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung && bv_hatiban && (gp.ZahlungsArt == FiBuModul.Base.ZahlungsArt.Lastschrift) && string.IsNullOrEmpty(currMandant.GläubigerID) == false)
            {
                Bankverb = bv is null || string.IsNullOrEmpty(bv.IBAN) ? "" : string.Format(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Betrag wird eingezogen von Konto mit IBAN") + " {0}{1} " + WindowsControlLibrary.Globalization.Sprachtools.Translate("mit GläubigerId ") + currMandant.GläubigerID + WindowsControlLibrary.Globalization.Sprachtools.Translate(" und Mandatsreferenz KNr.") + gp.KontoNr + " RNr." + beleg.BelegNummer + ".", bv.IBAN, string.IsNullOrEmpty(bv.SWIFT) == false ? WindowsControlLibrary.Globalization.Sprachtools.Translate(" und\nB.I.C. ") + bv.SWIFT : "");
            }
            // PositionsRabatt is the caller's flag, sent unchanged.
            parameterList.Add(new FormularModul.FormParam("PositionsRabatt", HatPositionsRabatt));
            parameterList.Add(new FormularModul.FormParam("Bankverbindung", Bankverb));

            parameterList.Add(new FormularModul.FormParam("FirmBez", currMandant.Firmenkurzbez));
            // Without an editor, the seven editor names are still sent: empty strings, and
            // BearbeiterNr as "0".
            if (Beleg.Bearbeiter == null)
            {
                parameterList.Add(new FormularModul.FormParam("EigeneAnschrift0", ""));
                parameterList.Add(new FormularModul.FormParam("EigeneAnschrift1", ""));
                parameterList.Add(new FormularModul.FormParam("Bearbeiter", ""));
                parameterList.Add(new FormularModul.FormParam("BearbeiterNr", "0"));
                parameterList.Add(new FormularModul.FormParam("BearbeiterEmail", ""));
                parameterList.Add(new FormularModul.FormParam("BearbeiterTelefon", ""));
                parameterList.Add(new FormularModul.FormParam("BearbeiterFax", ""));
            }
            else
            {
                parameterList.Add(new FormularModul.FormParam("EigeneAnschrift0", Beleg.Bearbeiter.Niederlassunganschrift.Straße));
                // The second own-address line is the postcode, followed by a space and the town
                // only when a town is set.
                parameterList.Add(new FormularModul.FormParam("EigeneAnschrift1", Beleg.Bearbeiter.Niederlassunganschrift.Plz + (string.IsNullOrEmpty(Beleg.Bearbeiter.Niederlassunganschrift.Ort) ? "" : " " + Beleg.Bearbeiter.Niederlassunganschrift.Ort)));
                parameterList.Add(new FormularModul.FormParam("Bearbeiter", Beleg.Bearbeiter.VollName));
                parameterList.Add(new FormularModul.FormParam("BearbeiterNr", Beleg.Bearbeiter.UserNummer));
                parameterList.Add(new FormularModul.FormParam("BearbeiterEmail", Beleg.Bearbeiter.EMail));
                parameterList.Add(new FormularModul.FormParam("BearbeiterTelefon", GetBearbeiterTelefon(Beleg.Bearbeiter)));
                parameterList.Add(new FormularModul.FormParam("BearbeiterFax", GetBearbeiterFax(Beleg.Bearbeiter)));
            }
            // The cast to PersonalBase is applied before ?., so a null Betreuer yields an empty
            // name; the phone is checked for null separately.
            parameterList.Add(new FormularModul.FormParam("Betreuer", ((PersonalModul.PersonalBase)Beleg.Betreuer)?.VollName ?? ""));
            parameterList.Add(new FormularModul.FormParam("BetreuerTelefon", Beleg.Betreuer == null ? "" : GetBetreuerTelefon(Beleg.Betreuer)));

            // WKZ is the currency code printed after the amounts in the tax and surcharge texts,
            // while Kurzbez is sent as Waehrung.
            var anzeigeWaeKürzel = Beleg.AnzeigeWährung.WKZ;
            var anzeigeWaeKurzbez = Beleg.AnzeigeWährung.Kurzbez;
            parameterList.Add(new FormularModul.FormParam("Waehrung", anzeigeWaeKurzbez));
            parameterList.Add(new FormularModul.FormParam("Mandantwaehrung", currMandant.Währung.Kurzbez));
            parameterList.Add(new FormularModul.FormParam("Kurs", Beleg.Kurs));
            // A missing rate date is printed as DateTime.MinValue in short date format.
            // KursDrucken is true when the document is not printed in its own currency.
            parameterList.Add(new FormularModul.FormParam("KursDatum", Beleg.KursDatum == null ? System.DateTime.MinValue.ToShortDateString() : Beleg.KursDatum.Datum.ToShortDateString()));
            parameterList.Add(new FormularModul.FormParam("KursDrucken", !Beleg.DruckInBelegwährung));
            var stIndex = 0;
            string MwSt1 = "";
            string MwSt2 = "";
            string MwStZahl = "";
            string MwStMitCode = "";
            string MwStCode = "";
            string MwStProzent = "";
            string MwStVon = "";
            string MwStGesamtWert = "";
            string MwStBetrag = "";
            string MwStAnz1 = "";
            string MwStAnz2 = "";
            decimal NettoOhneRabattAnz = 0.0m;
            decimal NettobetragAnz = 0.0m;

            // Groups tax keys by rate. Keys missing from dictStSchl are ignored, and keys with the
            // same rate are merged by adding their tax and gross amounts. Example: two keys at 19
            // with tax 10 and 5 give one 19 entry with tax 15.
            var steuersaetze = new Dictionary<decimal, Daten.Wawi.Belege.Base.Steuerdatensatz>();
            foreach (FiBuModul.Steuerschlüssel.Steuerschlüssel scSt in Beleg.Steuerschlüssel)
            {
                if (scSt is not null && dictStSchl.ContainsKey(scSt.ID))
                {
                    if (steuersaetze.ContainsKey(scSt.Steuersatz))
                    {
                        // GAEB invoices without ABR read the Gaeb amount arrays, all others the
                        // normal arrays, both indexed by stIndex.
                        steuersaetze[scSt.Steuersatz].Steuerbetrag += WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel) ? Beleg.SteuerschlüsselSteuerBetragGaeb[stIndex] : Beleg.SteuerschlüsselSteuerBetrag[stIndex];
                        steuersaetze[scSt.Steuersatz].Steuergesamtbetrag += WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel) ? Beleg.SteuerschlüsselGesamtWertGaeb[stIndex] : Beleg.SteuerschlüsselGesamtWert[stIndex];
                    }
                    else
                    {
                        var stDat = new Daten.Wawi.Belege.Base.Steuerdatensatz(scSt.Steuersatz,
                        Kassenbondruck,
                        dictStSchl[scSt.ID],
                        WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel) ? Beleg.SteuerschlüsselSteuerBetragGaeb[stIndex] : Beleg.SteuerschlüsselSteuerBetrag[stIndex],
                        WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel) ? Beleg.SteuerschlüsselGesamtWertGaeb[stIndex] : Beleg.SteuerschlüsselGesamtWert[stIndex],
                        scSt.StSchlNr);
                        steuersaetze.Add(scSt.Steuersatz, stDat);
                    }
                }
                // stIndex grows for every key, including null or unknown keys that were skipped,
                // so it keeps pointing at the matching slot of the per-key amount arrays.
                stIndex++;
            }

            string steuerstr;
            foreach (var Stsatz in steuersaetze.Values)
            {
                decimal steuersatz = Stsatz.Steuersatz;
                // Builds the rate text without trailing zeros. With a comma as decimal separator,
                // 19 becomes "19,00", then "19," and finally "19"; 7.5 becomes "7,50" and then
                // "7,5".
                steuerstr = steuersatz.ToString("N2").TrimEnd('0').TrimEnd(',');
                // The rate text is put into the format string before formatting, so {1} only
                // receives the bon abbreviation followed by "= " for receipt printing, or nothing
                // otherwise, ahead of the plus sign and the translated caption.
                MwSt1 += string.Format("{1}+" + WindowsControlLibrary.Globalization.Sprachtools.Translate("MwSt.") + string.Format(" {0}%:\r\n", steuerstr), Stsatz.Steuersatz, Kassenbondruck ? Stsatz.Bondruckabkürzung + "= " : "");
                // The currency decimal count becomes part of the format item. With NksBelegwährung
                // 2 the item is {0:n2}, so a converted tax of 15 prints with two decimals,
                // followed by the currency code and a line break.
                MwSt2 += string.Format("{0:n" + Beleg.NksBelegwährung.ToString() + "} {1}\r\n", Beleg.BW_zu_GUI(Stsatz.Steuerbetrag, Beleg.NksBelegwährung), anzeigeWaeKürzel);
                // MwStZahl appends the bare converted amounts with no separator between rates.
                MwStZahl += Beleg.BW_zu_GUI(Stsatz.Steuerbetrag, Beleg.NksBelegwährung).ToString();
                // The remaining strings build parallel columns with one block per rate, each
                // followed by a blank line, so the form can place code, percentage, base amount
                // and tax side by side.
                MwStMitCode += WindowsControlLibrary.Globalization.Sprachtools.Translate("zzgl. MwSt. mit Steuercode\r\n\r\n");
                MwStCode += string.Format("{0}\r\n\r\n", Stsatz.StSchlNr);
                MwStProzent += string.Format("{0:n" + Beleg.NksBelegwährung.ToString() + "}%\r\n\r\n", Stsatz.Steuersatz);
                MwStVon += WindowsControlLibrary.Globalization.Sprachtools.Translate("von\r\n\r\n");
                MwStGesamtWert += string.Format("{0:n" + Beleg.NksBelegwährung.ToString() + "}\r\n\r\n", Beleg.BW_zu_GUI(Stsatz.Steuergesamtbetrag, Beleg.NksBelegwährung));
                MwStBetrag += string.Format("{0:n" + Beleg.NksBelegwährung.ToString() + "}\r\n\r\n", Beleg.BW_zu_GUI(Stsatz.Steuerbetrag, Beleg.NksBelegwährung));
            }

            // Cuts the trailing line breaks so that the last rate leaves no empty line.
            MwSt1 = MwSt1.TrimEnd();
            MwSt2 = MwSt2.TrimEnd();

            // Scales the down-payment amounts from the full document. Example: pro-forma 1190 of
            // gross 2380 gives 100 * 1190 / 2380 = 50, so the factor is 0.5; printing in the
            // client currency at rate 1.1 gives 55 and then 0.55. A zero gross total uses 100,
            // that is a factor of 1.
            if (Beleg.ProformarechnungBetrag != 0.0000m)
            {
                decimal Umrechnungsfaktor;
                if (Beleg.BruttoGesamtWert == 0)
                {
                    Umrechnungsfaktor = 100.0000m;
                }
                else
                {
                    Umrechnungsfaktor = ((100.0000m * Beleg.ProformarechnungBetrag) /
                                          Beleg.BruttoGesamtWert);
                    if (!Beleg.DruckInBelegwährung) Umrechnungsfaktor = Umrechnungsfaktor * Beleg.Kurs;
                }

                Umrechnungsfaktor = Umrechnungsfaktor / 100;

                foreach (var Stsatz in steuersaetze.Values)
                {
                    decimal steuersatz = Stsatz.Steuersatz;
                    steuerstr = steuersatz.ToString("N2").TrimEnd('0').TrimEnd(',');
                    MwStAnz1 += string.Format("{1}+" + WindowsControlLibrary.Globalization.Sprachtools.Translate("MwSt.") + string.Format(" {0}%:\r\n", steuerstr), Stsatz.Steuersatz, Kassenbondruck ? Stsatz.Bondruckabkürzung + "= " : "");
                    // Each rate's tax is multiplied by the factor before conversion, so the
                    // down-payment tax lines follow the layout of MwSt1 and MwSt2.
                    MwStAnz2 += string.Format("{0:n" + Beleg.NksBelegwährung.ToString() + "} {1}\r\n", Beleg.BW_zu_GUI(Stsatz.Steuerbetrag * Umrechnungsfaktor, Beleg.NksBelegwährung), anzeigeWaeKürzel);
                }

                MwStAnz1 = MwStAnz1.TrimEnd();
                MwStAnz2 = MwStAnz2.TrimEnd();
                // The down-payment net amounts use the same factor. GAEB invoices without ABR take
                // the GAEB net total.
                NettoOhneRabattAnz = Beleg.BW_zu_GUI(Beleg.RohGesamtWertNetto * Umrechnungsfaktor, Beleg.NksBelegwährung);
                NettobetragAnz = Beleg.BW_zu_GUI((WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel) ? Beleg.NettoGesamtWertGaeb : Beleg.NettoGesamtWert) * Umrechnungsfaktor, Beleg.NksBelegwährung);
            }

            var Zuschlag1 = "";
            var Zuschlag2 = "";
            // The surcharge lines appear only for a non-zero surcharge. The caption comes from the
            // set-up text when there is one, else from the translated default, and the amount is
            // ZuschlagAbsolutRohgesamtwertNetto.
            if (Beleg.EnergiekostenZuschlag != 0.0m)
            {
                Zuschlag1 += string.Format("{1}+" + (!string.IsNullOrEmpty(wawiEinrichtung.EnergieZuschlagBezeichnung) ? wawiEinrichtung.EnergieZuschlagBezeichnung : WindowsControlLibrary.Globalization.Sprachtools.Translate("Zuschlag")) + string.Format(" {0}%:\r\n", Beleg.EnergiekostenZuschlag.ToString("N2").TrimEnd('0').TrimEnd(',')), Beleg.EnergiekostenZuschlag, "");
                Zuschlag2 += string.Format("{0:n" + Beleg.NksBelegwährung.ToString() + "} {1}\r\n", Beleg.BW_zu_GUI(Beleg.ZuschlagAbsolutRohgesamtwertNetto, Beleg.NksBelegwährung), anzeigeWaeKürzel);

                Zuschlag1 = Zuschlag1.TrimEnd();
                Zuschlag2 = Zuschlag2.TrimEnd();
            }

            parameterList.Add(new FormularModul.FormParam("NachkommastellenPreis", Beleg.NksPreise));
            // Quantity decimals come from the ze field; price and currency decimals come from the
            // document.
            parameterList.Add(new FormularModul.FormParam("NachkommastellenMenge", ze.MengenangabenNKS));
            parameterList.Add(new FormularModul.FormParam("Currency_decimal", Beleg.NksBelegwährung));
            parameterList.Add(new FormularModul.FormParam("OhnePreise", OhnePreise == true ? 1 : 0));
            parameterList.Add(new FormularModul.FormParam("NurKomplettlieferung", NurKomplettlieferung));
            parameterList.Add(new FormularModul.FormParam("BelegRabatt", Beleg.BW_zu_GUI(Beleg.BelegRabatt, Beleg.NksBelegwährung)));
            parameterList.Add(new FormularModul.FormParam("BelegZuschlag", Beleg.BW_zu_GUI(Beleg.EnergiekostenZuschlag, Beleg.NksBelegwährung)));
            parameterList.Add(new FormularModul.FormParam("BelegZuschlagBezeichnung", wawiEinrichtung.EnergieZuschlagBezeichnung));

            parameterList.Add(new FormularModul.FormParam("Zuschlag1", Zuschlag1));
            parameterList.Add(new FormularModul.FormParam("Zuschlag2", Zuschlag2));
            parameterList.Add(new FormularModul.FormParam("WaehrungsSymbol", anzeigeWaeKürzel));
            parameterList.Add(new FormularModul.FormParam("MwSt1", MwSt1));
            parameterList.Add(new FormularModul.FormParam("MwSt2", MwSt2));
            parameterList.Add(new FormularModul.FormParam("MwStZahl", MwStZahl));
            parameterList.Add(new FormularModul.FormParam("MwStMitCode", MwStMitCode));
            parameterList.Add(new FormularModul.FormParam("MwStCode", MwStCode));
            parameterList.Add(new FormularModul.FormParam("MwStProzent", MwStProzent));
            parameterList.Add(new FormularModul.FormParam("MwStVon", MwStVon));
            parameterList.Add(new FormularModul.FormParam("MwStGesamtWert", MwStGesamtWert));
            parameterList.Add(new FormularModul.FormParam("MwStBetrag", MwStBetrag));
            parameterList.Add(new FormularModul.FormParam("Typschlüssel", Beleg.TypSchlüssel));
            parameterList.Add(new FormularModul.FormParam("Zollgrund", Zolldokumentdruck));
            parameterList.Add(new FormularModul.FormParam("MwStAnz1", MwStAnz1));
            parameterList.Add(new FormularModul.FormParam("MwStAnz2", MwStAnz2));
            parameterList.Add(new FormularModul.FormParam("NettoOhneRabattAnz", NettoOhneRabattAnz));
            parameterList.Add(new FormularModul.FormParam("NettobetragAnz", NettobetragAnz));
            parameterList.Add(new FormularModul.FormParam("QStGewinnBetrag", Beleg.QStGewinnBetrag));
            parameterList.Add(new FormularModul.FormParam("QStMwStBetrag", Beleg.QStMwStBetrag));
            parameterList.Add(new FormularModul.FormParam("QStGwStBetrag", Beleg.QStGwStBetrag));
            parameterList.Add(new FormularModul.FormParam("QStGesamtBetrag", Beleg.QStGesamtBetrag));
            // Endbetrag is the gross total, or the GAEB gross total for GAEB invoices without ABR.
            // Zahlbetrag and its spelled-out text subtract the total withholding amount. Example:
            // 1000 gross with 50 withheld gives a Zahlbetrag of 950.
            var Endbetrag = Beleg.BW_zu_GUI(Beleg.BruttoGesamtWert, Beleg.NksBelegwährung);
            if (WindowsControlLibrary.Belege.BelegTypen.IstGAEB_RechnungOhneABR(Beleg.TypSchlüssel)) Endbetrag = Beleg.BW_zu_GUI(Beleg.BruttoGesamtWertGaeb, Beleg.NksBelegwährung);
            parameterList.Add(new FormularModul.FormParam("Endbetrag", Endbetrag));
            parameterList.Add(new FormularModul.FormParam("Zahlbetrag", Endbetrag - Beleg.QStGesamtBetrag));
            parameterList.Add(new FormularModul.FormParam("EndbetragText", ConvertNumberToText(Endbetrag - Beleg.QStGesamtBetrag, empfängerSpracheIsoCode.ToString(), Beleg.Währung)));
            // This flag is read from the class field belegDruckeinstellungen, not from the
            // druckeinst local taken from the document.
            parameterList.Add(new FormularModul.FormParam("GAEB Sortierung", (belegDruckeinstellungen & WindowsControlLibrary.Belege.BelegDruckeinstellungen.GAEB_Kumuliert_Splittung) != 0));

            // The per-type print parameters are stored in a class field, so later code sees the
            // ones for this document type.
            belegdruckparameter = wawiEinrichtung.GetBelegtypDruckparameter(Beleg.BelegTyp);

            var tmpstring = "";
            // A footer text ID of 0 means the stored RTF is used as it is. Otherwise the
            // multilingual text for the recipient's language is fetched; a null result falls back
            // to the stored RTF, and plain text is converted to RTF.
            if (belegdruckparameter.BelegfussTextID == 0)
                parameterList.Add(new FormularModul.FormParam("Belegfuss", belegdruckparameter.BelegfussRtf));
            else
            {
                bool FoundOutput = false;
                var tmp_mehrsprachentext = (new WindowsControlLibrary.SpecialControls.MehrsprachenText(belegdruckparameter.BelegfussTextID));
                tmpstring = Belege.SprachTextHolen(tmp_mehrsprachentext, sprachID, beleg.Ansprechpartner?.Sprachkürzeliso ?? "", beleg.Ansprechpartner?.Sprachkürzelcsv ?? "", out FoundOutput);
                parameterList.Add(new FormularModul.FormParam("Belegfuss", tmpstring is null ? belegdruckparameter.BelegfussRtf : WindowsControlLibrary.Misc.RichTextConverter.IsRichText(tmpstring) ? tmpstring : WindowsControlLibrary.Misc.RichTextConverter.ConvertTextToRtf(tmpstring)));
            }

            var bez = string.Empty;

            // GAEB invoices always take the standard caption. Other documents may use an optional
            // caption, and an empty optional caption also falls back to the standard one.
            if (WindowsControlLibrary.Belege.BelegTypen.IstGAEB_Rechnung(Beleg.TypSchlüssel))
            {
                bez = GetBelegBezeichnung(druckeinst, Beleg.BelegTyp);
            }
            else
            {
                bez = FindeOptionaleBelegbezeichnung(Beleg.BelegTyp, false);
            }

            if (bez == string.Empty)
                bez = GetBelegBezeichnung(druckeinst, Beleg.BelegTyp);

            parameterList.Add(new FormularModul.FormParam("Belegbezeichnung", bez));
            // Payment terms are only prepared when prices are printed and a payment term exists.
            if (!OhnePreise && Beleg.Zahlungsbedingung is not null)
            {
                // Zahlungsbedingungen
                string zahlungsbedingung2 = "";
                // The second discount level is tested first. With only the first level the shorter
                // text is built, and with neither only the net due date is printed.
                if (Beleg.Skontobetrag2 != 0.0m)
                {
                    // tz is the date for the first discount and ua the date for the second. Each
                    // falls back to the net due date when its discount rate is not positive.
                    var tz = Beleg.Zahlungsbedingung.SkontoSatz > 0.0m ? FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum.Datum, Beleg.Zahlungsbedingung.SkontoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString() : FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum.Datum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
                    var ua = Beleg.Zahlungsbedingung.SkontoSatz2 > 0.0m ? FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum.Datum, Beleg.Zahlungsbedingung.SkontoTage2, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString() : FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum.Datum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();

                    // For final invoices the GAEB gross total and the GAEB discounts are
                    // used.
                    var betrag1 = Beleg.IstSchlussrechnung ? Beleg.BruttoGesamtWertGaeb - Beleg.Skontobetrag1GAEB : Beleg.BruttoGesamtWert - Beleg.Skontobetrag1;
                    var betrag2 = Beleg.IstSchlussrechnung ? Beleg.BruttoGesamtWertGaeb - Beleg.Skontobetrag2GAEB : Beleg.BruttoGesamtWert - Beleg.Skontobetrag2;
                    // Format items: {0} net due date, {1} currency code, {2} amount after the
                    // first discount, {3} its date, {4} amount after the second discount, {5} its
                    // date.
                    zahlungsbedingung2 = WindowsControlLibrary.Globalization.Sprachtools.Translate("fällig ohne Skonto:") + " {0} (" + WindowsControlLibrary.Globalization.Sprachtools.Translate("mit Skonto:") + " {2:n" + Beleg.NksBelegwährung.ToString() + "} {1} " + WindowsControlLibrary.Globalization.Sprachtools.Translate("bis") + " {3},\n {4:n" + Beleg.NksBelegwährung.ToString() + "} {1} " + WindowsControlLibrary.Globalization.Sprachtools.Translate("bis") + " {5})";
                    zahlungsbedingung2 = string.Format(zahlungsbedingung2, FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString(), anzeigeWaeKürzel, betrag1, tz, betrag2, ua);

                    parameterList.Add(new FormularModul.FormParam("Zahlbetrag_Skonto", betrag1));
                    parameterList.Add(new FormularModul.FormParam("Zahlbetrag_Skonto", betrag2));
                    // Zahlbar_bis_Skonto takes the first-discount date and Zahlbar_bis the
                    // second-discount date.
                    parameterList.Add(new FormularModul.FormParam("Zahlbar_bis_Skonto", tz));
                    parameterList.Add(new FormularModul.FormParam("Zahlbar_bis", ua));
                }
                else if (Beleg.Skontobetrag1 != 0.0m)
                {
                    var ud = Beleg.Zahlungsbedingung.SkontoSatz > 0.0m ? FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum.Datum, Beleg.Zahlungsbedingung.SkontoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString() : FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum.Datum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString();
                    var betrag = Beleg.IstSchlussrechnung ? Beleg.BruttoGesamtWertGaeb - Beleg.Skontobetrag1GAEB : Beleg.BruttoGesamtWert - Beleg.Skontobetrag1;
                    // Here the amount is item {1} and the currency item {2}, the reverse of the
                    // two-level text.
                    zahlungsbedingung2 = WindowsControlLibrary.Globalization.Sprachtools.Translate("fällig ohne Skonto:") + " {0} (" + WindowsControlLibrary.Globalization.Sprachtools.Translate("mit Skonto:") + " {1:n" + Beleg.NksBelegwährung.ToString() + "} {2} " + WindowsControlLibrary.Globalization.Sprachtools.Translate("bis") + " {3})";
                    zahlungsbedingung2 = string.Format(zahlungsbedingung2, FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString(), betrag, anzeigeWaeKürzel, ud);

                    parameterList.Add(new FormularModul.FormParam("Zahlbetrag_Skonto", betrag));
                    parameterList.Add(new FormularModul.FormParam("Zahlbar_bis_Skonto", ud));
                }
                else
                {
                    // Without any discount, only the net due date computed from the document date
                    // is printed.
                    zahlungsbedingung2 = WindowsControlLibrary.Globalization.Sprachtools.Translate("fällig:") + " {0}";
                    zahlungsbedingung2 = string.Format(zahlungsbedingung2, FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum.ToShortDateString());
                }

                // mehrsprachentext des beleges lesen
                var tmpstring1 = "";
                bool FoundOutput = false;
                // Without a document contact, empty language codes are passed, so only sprachID is
                // available for choosing the text.
                tmpstring1 = Belege.SprachTextHolen(Beleg.Zahlungsbedingung.MehrsprachenText, sprachID, Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzeliso : "", Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzelcsv : "", out FoundOutput);
                // When the fetched text converts to empty plain text, the translated payment-term
                // name is sent instead. The computed due text goes out as Zahlungsbedingung2 only
                // for invoice-type documents.
                parameterList.Add(new FormularModul.FormParam("Zahlungsbedingung1", WindowsControlLibrary.Misc.RichTextConverter.ConvertRtfToText(tmpstring1) == "" ? Beleg.Zahlungsbedingung.BezeichnungÜbersetzt : tmpstring1));
                if (WindowsControlLibrary.Belege.BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp))
                    parameterList.Add(new FormularModul.FormParam("Zahlungsbedingung2", zahlungsbedingung2));
            }

            // The discount amounts and the discountable sum are always sent, even when prices are
            // hidden, while ZB_Beschreibung needs a payment term.
            parameterList.Add(new FormularModul.FormParam("Skontobertrag1", Beleg.Skontobetrag1));
            parameterList.Add(new FormularModul.FormParam("Skontobertrag2", Beleg.Skontobetrag2));
            parameterList.Add(new FormularModul.FormParam("Summe_Skontierbar", Beleg.SkontierbarSumme));
            if (Beleg.Zahlungsbedingung is not null)
            {
                parameterList.Add(new FormularModul.FormParam("ZB_Beschreibung", Beleg.Zahlungsbedingung.Beschreibung));
            }

            parameterList.Add(new FormularModul.FormParam("BelegKuerzel", WindowsControlLibrary.Belege.BelegeToolkit.BelegTypKurzzeichenExt(Beleg.BelegTyp)));
            parameterList.Add(new FormularModul.FormParam("BelegKuerzelExt", WindowsControlLibrary.Belege.BelegeToolkit.BelegTypKurzzeichenExt(Beleg.BelegTyp)));
            parameterList.Add(new FormularModul.FormParam("BelegTypSchluessel", (int)Beleg.TypSchlüssel));
            parameterList.Add(new FormularModul.FormParam("Rechnungsbeleg", WindowsControlLibrary.Belege.BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp)));
            parameterList.Add(new FormularModul.FormParam("Einkaufsbeleg", WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp)));
            // Transportversicherung
            var tversTxt = "";
            // Delivery notes take the insurance text of their first delivery address, other
            // documents that of their default delivery address. The text is printed only under the
            // bolDkoLa condition below.
            if (WindowsControlLibrary.Belege.BelegTypen.IstLieferschein(beleg.BelegTyp) && beleg.Lieferanschriften.Count > 0)
            {
                tversTxt = beleg.Lieferanschriften[0].TransportversicherungBeleg(empfängerSpracheIsoCode);
            }
            else if (beleg.Lieferanschriften.Count > 0)
            {
                var la = beleg.GetDefaultLieferanschrift();
                if (la is not null)
                {
                    tversTxt = la.TransportversicherungBeleg(empfängerSpracheIsoCode);
                }
            }

            // Kopf-Identifizierungsmerkmale laden
            var sql = "SELECT aQuellzeile,aLieferanschrift,aLieferbedingung,aTransportdienst,aTransportart,aVersandinfo,aPaketnummer,BelegNr2 " + string.Format(" FROM druckbeleg WHERE DruckbelegSessionID={0}", druckBelegID);
            string strKommissionsnr = null, strInternekommissionsnr = null, strLieferbedingung = null, strTransportdienst = null, strTransportart = null, strVersandinfo = null, strPaketnummer = null;
            // sqlKeinFeld stays true until two rows carry different non-empty source lines. From
            // then on, both Quellzeile and BelegNr2 are forced to empty for every later row.
            var sqlKeinFeld = true;

            using (var reader = dbConn.getResultReaderEx(sql))
            {
                while (reader.Read())
                {
                    if (!sqlKeinFeld)
                    {
                        strInternekommissionsnr = "";
                    }
                    else
                    {
                        // Keeps the first non-empty source line. A later, different non-empty one
                        // clears it and sets the flag. Example: rows A, A and B end with an empty
                        // value.
                        if (string.IsNullOrEmpty(strInternekommissionsnr)) strInternekommissionsnr = reader.GetString("aQuellzeile");
                        else if (reader.GetString("aQuellzeile") != "" && reader.GetString("aQuellzeile") != strInternekommissionsnr)
                        {
                            strInternekommissionsnr = "";
                            sqlKeinFeld = false;
                        }
                    }

                    // Each shipping field keeps its first non-empty value and is emptied when a
                    // later row differs. An emptied value counts as unset again, so rows A, B, A
                    // end with A, while rows A, B end empty.
                    if (string.IsNullOrEmpty(strLieferbedingung)) strLieferbedingung = reader.GetString("aLieferbedingung");
                    else if (reader.GetString("aLieferbedingung") != "" && reader.GetString("aLieferbedingung") != strLieferbedingung) strLieferbedingung = "";

                    if (string.IsNullOrEmpty(strTransportdienst)) strTransportdienst = reader.GetString("aTransportdienst");
                    else if (reader.GetString("aTransportdienst") != "" && reader.GetString("aTransportdienst") != strTransportdienst) strTransportdienst = "";

                    if (string.IsNullOrEmpty(strTransportart)) strTransportart = reader.GetString("aTransportart");
                    else if (reader.GetString("aTransportart") != "" && reader.GetString("aTransportart") != strTransportart) strTransportart = "";

                    if (string.IsNullOrEmpty(strVersandinfo)) strVersandinfo = reader.GetString("aVersandinfo");
                    else if (reader.GetString("aVersandinfo") != "" && reader.GetString("aVersandinfo") != strVersandinfo) strVersandinfo = "";

                    if (string.IsNullOrEmpty(strPaketnummer)) strPaketnummer = reader.GetString("aPaketnummer");
                    else if (reader.GetString("aPaketnummer") != "" && reader.GetString("aPaketnummer") != strPaketnummer) strPaketnummer = "";

                    // This runs after the source-line check, so a conflict found in the same row
                    // also clears BelegNr2. Without such a conflict, BelegNr2 keeps its first
                    // non-empty value, and a differing one empties it until the next row refills
                    // it.
                    if (!sqlKeinFeld)
                    {
                        strKommissionsnr = "";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(strKommissionsnr)) strKommissionsnr = reader.GetString("BelegNr2");
                        else if (reader.GetString("BelegNr2") != "" && reader.GetString("BelegNr2") != strKommissionsnr)
                        {
                            strKommissionsnr = "";
                        }
                    }
                }
            }

            // Head shipping data are printed only when delivery addresses are to be printed, there
            // are not several of them, and a head delivery address is set.
            var bolDkoLa = lieferanschriftdrucken && !mehrereLieferanschriftenvorhanden && lieferanschriftbelegkopf is not null;

            parameterList.Add(new FormularModul.FormParam("DruckBelegSessionID", druckBelegID));
            parameterList.Add(new FormularModul.FormParam("BearbeiterFunktion", Beleg.Bearbeiter?.Funktion ?? ""));
            parameterList.Add(new FormularModul.FormParam("BelegkopfQuellzeile", strInternekommissionsnr ?? ""));
            parameterList.Add(new FormularModul.FormParam("BelegkopfLieferanschrift", bolDkoLa ? LieferanschriftString(lieferanschriftbelegkopf) : ""));
            parameterList.Add(new FormularModul.FormParam("BelegkopfLieferbedingung", !bolDkoLa ? "" : (strLieferbedingung ?? "")));
            parameterList.Add(new FormularModul.FormParam("BelegkopfTransportdienst", !bolDkoLa ? "" : (strTransportdienst ?? "")));
            parameterList.Add(new FormularModul.FormParam("BelegkopfTransportArt", !bolDkoLa ? "" : (strTransportart ?? "")));
            parameterList.Add(new FormularModul.FormParam("BelegkopfVersandinfo", !bolDkoLa ? "" : (strVersandinfo ?? "")));
            parameterList.Add(new FormularModul.FormParam("BelegkopfPaketnummer", !bolDkoLa ? "" : (strPaketnummer ?? "")));
            parameterList.Add(new FormularModul.FormParam("BelegkopfBelegNr2", strKommissionsnr ?? ""));

            // The project fields are added once and the flag is then cleared, so a later call
            // prints them only if the flag has been set again.
            if (druckProjektElementsInBelegKopf)
            {
                parameterList.Add(new FormularModul.FormParam("BelegkopfProjektnummer", Beleg.DefaultProjekt?.Nummer ?? ""));
                parameterList.Add(new FormularModul.FormParam("BelegkopfProjektBez", Beleg.DefaultProjekt?.Bezeichnung ?? ""));
                druckProjektElementsInBelegKopf = false;
            }

            var BearbeiterPersonal = "";

            // A personnel record is loaded for employees and temporary workers. A failed load or
            // another user type falls back to the editor's full name. Example: an Anrede, no Titel
            // and a Name give the Anrede and the Name separated by one space.
            if (Beleg.Bearbeiter != null && Beleg.Bearbeiter.PersonID != 0)
            {
                PersonalModul.PersonalBase person = null;
                if (Beleg.Bearbeiter.Benutzertyp == WindowsControlLibrary.Benutzerverwaltung.Benutzertyp.Mitarbeiter)
                {
                    try
                    {
                        person = new PersonalModul.Mitarbeiter(Beleg.Bearbeiter.PersonID, false, true);
                    }
                    catch
                    {
                        person = null;
                    }
                }
                else if (Beleg.Bearbeiter.Benutzertyp == WindowsControlLibrary.Benutzerverwaltung.Benutzertyp.Leiharbeiter)
                {
                    try
                    {
                        person = new PersonalModul.Leiharbeiter.Leiharbeiter(Beleg.Bearbeiter.PersonID, true);
                    }
                    catch
                    {
                        person = null;
                    }
                }

                if (person != null)
                {
                    BearbeiterPersonal += (string.IsNullOrEmpty(person.Anrede) ? "" : person.Anrede + " ") + (string.IsNullOrEmpty(person.Titel) ? "" : person.Titel + " ") + person.Name;
                    BearbeiterPersonal = BearbeiterPersonal.Trim();
                }
                else
                {
                    BearbeiterPersonal += string.IsNullOrEmpty(Beleg.Bearbeiter.VollName) ? "" : Beleg.Bearbeiter.VollName;
                    BearbeiterPersonal = BearbeiterPersonal.Trim();
                }
            }

            parameterList.Add(new FormularModul.FormParam("BearbeiterPersonal", BearbeiterPersonal));

            // zulässige Ansprechpartner in Belegpositionen für Belegkopf ermitteln
            string strarpoap = null;

            // Sends to the head a contact name shared by the source documents of the positions. A
            // source contact takes precedence over the free-text field, and positions without a
            // source document or without either name are ignored. As with the shipping fields, an
            // emptied value is set again by the next non-empty name.
            if (beleg.ArtikelPositionen.Count > 0)
            {
                foreach (var pos in beleg.ArtikelPositionen)
                {
                    WaWi.Belege.Interfaces.IBeleg ob = pos.BestellungsPosition.Beleg;
                    if (ob is not null)
                    {
                        var strap_hst = "";
                        if (ob.Ansprechpartner is not null)
                        {
                            strap_hst += ob.Ansprechpartner.VollName.Trim() == "" ? "" : ob.Ansprechpartner.VollName + " ";
                            strap_hst = strap_hst.Trim();
                            if (string.IsNullOrEmpty(strarpoap)) strarpoap = strap_hst;
                            else if (strap_hst != "" && strarpoap != strap_hst) strarpoap = "";
                        }

                        else if (!string.IsNullOrEmpty(ob.LieferantenAnsp))
                        {
                            strap_hst += ob.LieferantenAnsp.Trim() == "" ? "" : ob.LieferantenAnsp;
                            strap_hst = strap_hst.Trim();
                            if (string.IsNullOrEmpty(strarpoap)) strarpoap = strap_hst;
                            else if (strap_hst != "" && strarpoap != strap_hst) strarpoap = "";
                        }
                    }
                }
            }

            parameterList.Add(new FormularModul.FormParam("AuftragAnsprechpartner", strarpoap ?? ""));

            // The insurance text follows the same bolDkoLa gate as the head shipping data.
            parameterList.Add(new FormularModul.FormParam("Transportversicherung", bolDkoLa ? tversTxt : ""));
            parameterList.Add(new FormularModul.FormParam("Anzahlungsbetrag", Beleg.ProformarechnungBetrag));
            parameterList.Add(new FormularModul.FormParam("AnzahlungsbetragText", ConvertNumberToText(Beleg.ProformarechnungBetrag, empfängerSpracheIsoCode.ToString(), Beleg.Währung)));

            // The delivery label and date are chosen by document type. The confirmed-date block
            // after this one can overwrite both.
            var strLieferfristLabel = "";
            var strLieferfrist = "";
            var strLiefertermin = "";
            if (Beleg.ArtikelPositionen.Count != 0)
            {
                if (!AbweichendeLieferfrist && Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Art_Verleih_Ausgabe_Einkauf)
                {
                    strLieferfristLabel = WindowsControlLibrary.Globalization.Sprachtools.Translate("Anliefertermin: ");
                    // First throws when no service position exists, so this branch relies on the
                    // rental issue document having one. That position's due date becomes the
                    // Anliefertermin.
                    var firstservicepos = Beleg.ArtikelPositionen.Where(pos => pos.PositionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel).First();
                    strLieferfrist = GetDatumsString(firstservicepos.FälligkeitsDatum.Datum, liefertermineInKW);
                }
                else if (Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag | Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung && !AbweichendeLieferfrist && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum))
                {
                    var artp = Beleg.ArtikelPositionen.First();
                    strLieferfristLabel = LieferfristLabel(Beleg.BelegTyp);
                    strLieferfrist = GetDatumsString(artp.FälligkeitsDatum.Datum, !einzelterminAnzeigen && liefertermineInKW);
                }
                else if (WindowsControlLibrary.Belege.BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp) || !AbweichendeLieferfrist & artpos_lieferdatum)
                {
                    if (((Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung_Verkauf | Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung) & !AbweichendeLieferfrist) & artpos_lieferdatum)
                    {
                        if (!Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2))
                        {
                            strLieferfristLabel = LieferfristLabel(Beleg.BelegTyp);
                            strLieferfrist = GetDatumsString(Beleg.FälligkeitsDatum.Datum, liefertermineInKW);
                        }
                    }
                    else if (((!(Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung_Verkauf) | !(Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung)) & !AbweichendeLieferfrist) & artpos_lieferdatum)
                    {
                        strLieferfristLabel = LieferfristLabel(Beleg.BelegTyp);
                        strLieferfrist = GetDatumsString(Beleg.FälligkeitsDatum.Datum, liefertermineInKW);
                    }

                    // Liefertermin is the first position's due date and is sent whatever the label
                    // logic decided.
                    if (!AbweichendeLieferfrist & artpos_lieferdatum)
                    {
                        var artp = Beleg.ArtikelPositionen.First();
                        strLiefertermin = GetDatumsString(artp.FälligkeitsDatum.Datum, liefertermineInKW);
                    }
                }
            }

            // For Bestellung_Verkauf and Bestellung, a confirmed document date replaces the label
            // and date chosen above.
            if ((Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung_Verkauf
                || Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung)
                && Beleg.FälligkeitsDatumBestätigt != null
                && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2)
                && !AbweichenderBestTermin)
            {
                strLieferfristLabel = WindowsControlLibrary.Globalization.Sprachtools.Translate("Bestätigter Liefertermin: ");
                strLieferfrist = GetDatumsString(Beleg.FälligkeitsDatumBestätigt.Datum, liefertermineInKW);
            }

            // The operators group as (either flag unset) && (either date view set). When the test
            // fails, LieferfristLabel and Lieferfrist are not added at all.
            if (!AbweichendeLieferfrist | !AbweichenderBestTermin && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum) | Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2))
            {
                parameterList.Add(new FormularModul.FormParam("LieferfristLabel", strLieferfristLabel));
                parameterList.Add(new FormularModul.FormParam("Lieferfrist", strLieferfrist));
            }

            parameterList.Add(new FormularModul.FormParam("Liefertermin", strLiefertermin));
            string ablaufDatumlabel = "";
            string ablaufDatum = "";
            // Only offers and price requests show an expiry date, taken from FälligkeitsDatum2
            // when its view flag is set.
            if (Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Angebot || Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Preisanfrage)
            {
                if (Beleg.FälligkeitsDatum2 != null && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2))
                {
                    ablaufDatumlabel = WindowsControlLibrary.Globalization.Sprachtools.Translate("Ablaufdatum: ");
                    ablaufDatum = Beleg.FälligkeitsDatum2 == null ? "" : Beleg.FälligkeitsDatum2.Datum.ToShortDateString();
                }
            }
            parameterList.Add(new FormularModul.FormParam("AblaufdatumLabel", ablaufDatumlabel));
            parameterList.Add(new FormularModul.FormParam("Ablaufdatum", ablaufDatum));
            var rueckserminlabel = "";
            var rueckserermin = "";
            // The return date comes from the first service position's confirmed date and is empty
            // when that date is missing.
            if (!AbweichenderBestTermin && Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Art_Verleih_Ausgabe_Einkauf)
            {
                foreach (var pos in Beleg.ArtikelPositionen)
                {
                    if (pos.PositionsTyp == WindowsControlLibrary.Belege.PositionsTyp.Serviceartikel)
                    {
                        var servicepos = pos;
                        rueckserminlabel = WindowsControlLibrary.Globalization.Sprachtools.Translate("Rücksendetermin: ");
                        rueckserermin = servicepos.FälligkeitsDatumBestätigt != null ? servicepos.FälligkeitsDatumBestätigt.Datum.ToShortDateString() : "";
                        break;
                    }
                }
            }

            var mhd = "";
            // The best-before date is printed without calendar weeks and only with the MHD view
            // flag.
            if (Beleg.MHD != null && Beleg.DefaultArtikelDruckAnsicht.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.MHD)) mhd = GetDatumsString(Beleg.MHD.Datum, false);
            parameterList.Add(new FormularModul.FormParam("MHD", mhd));
            parameterList.Add(new FormularModul.FormParam("RücksendeterminLabel", rueckserminlabel));
            parameterList.Add(new FormularModul.FormParam("Rücksendetermin", rueckserermin));
            var strLieferfristlabel2 = "";
            var strLieferfrist2 = "";
            // Only the first position is looked at, because both paths leave the loop. Example: if
            // its FälligkeitsDatum2 is null, label and date are cleared even when later positions
            // have one.
            if (!AbweichenderBestTermin && Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag | Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Bestellung)
            {
                strLieferfristlabel2 = Beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Auftrag ? WindowsControlLibrary.Globalization.Sprachtools.Translate("Voraussichtlicher Liefertermin: ") : WindowsControlLibrary.Globalization.Sprachtools.Translate("Gewünschter Liefertermin: ");
                foreach (var pos in Beleg.ArtikelPositionen)
                {
                    if (druckans.IsFlagSet(WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum2) && pos.FälligkeitsDatum2 != null)
                    {
                        strLieferfrist2 = GetDatumsString(pos.FälligkeitsDatum2.Datum, liefertermineInKW);
                        break;
                    }
                    strLieferfrist2 = "";
                    strLieferfristlabel2 = "";
                    break;
                }
            }

            // Invoices with the due-date view, no deviating period and no second delivery text
            // fall back to the service date of the first position. Finding one also marks the
            // dates as equal, which lets the block below send them.
            if (WindowsControlLibrary.Belege.BelegTypen.IstRechnungsbeleg(Beleg.BelegTyp) && (druckans & WindowsControlLibrary.Belege.ArtikelDruckAnsicht.Fälligkeitsdatum) != 0 && !AbweichendeLieferfrist && string.IsNullOrEmpty(strLieferfristlabel2) & string.IsNullOrEmpty(strLieferfrist2) && Beleg.ArtikelPositionen.Count > 0)
            {
                var leisdatum = Artikel_aus_DB.LeistungsdatumNachPositionFiltern(Beleg.ArtikelPositionen[0]);
                if (leisdatum is not null)
                {
                    fälligkeiten_gleich = true;

                    //Bei Rechnungen entspricht das Lieferdatum der Leistung wenn nicht anderweitig definiert.
                    strLieferfristlabel2 = WindowsControlLibrary.Globalization.Sprachtools.Translate("Leistungsdatum: ");
                    strLieferfrist2 = GetDatumsString(leisdatum.Datum, liefertermineInKW);
                }
            }
            // Lieferfrist2 is added when no deviating confirmed date is flagged or when the dates
            // were found equal.
            if (!AbweichenderBestTermin | fälligkeiten_gleich)
            {
                parameterList.Add(new FormularModul.FormParam("Lieferfristlabel2", strLieferfristlabel2));
                parameterList.Add(new FormularModul.FormParam("Lieferfrist2", strLieferfrist2));
            }

            // The caller receives the entries in the order they were added.
            return parameterList;
        }
    }
}
