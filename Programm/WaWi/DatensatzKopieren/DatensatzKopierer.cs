/*
 * Copies records between contact persons, business partners and employees. Each static method
 * creates a new target object, transfers matching fields (renaming where the target uses other
 * names, such as Handy to Mobil), re-adds category IDs and saves. Methods that produce a partner
 * or an employee also copy dependent records such as contacts, bank accounts, relatives or
 * qualifications, and these child records are saved before the new parent's own Save call. The
 * partner-to-partner, employee-to-partner and employee-to-employee copies set IstKopie on the
 * returned object after saving.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul;
using FiBuModul.Base;
using PersonalModul;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;

namespace WaWi.DatensatzKopieren
{
    /// <summary>
    /// Has only static members; the private constructor keeps it from being instantiated.
    /// </summary>
    public sealed class DatensatzKopierer
    {
        private DatensatzKopierer()
        {
        }

        /// <summary>
        /// Creates a contact under AnsprechpartnerHost with the source's personal, address and
        /// communication data, then saves and returns it. Categories are re-added by ID, so the new
        /// contact does not share the source's list items.
        /// </summary>
        public static Ansprechpartner Ansprechpartner2Ansprechpartner(Ansprechpartner Ansp, Geschäftspartner.Geschäftspartner AnsprechpartnerHost)
        {
            var Neu = new Ansprechpartner(AnsprechpartnerHost);
            Neu.Vorname = Ansp.Vorname;
            Neu.Nachname = Ansp.Nachname;
            Neu.FirmBez1 = Ansp.FirmBez1;
            Neu.FirmBez2 = Ansp.FirmBez2;
            Neu.FirmBez3 = Ansp.FirmBez3;
            Neu.Anschrift.Übernehmen(Ansp.Anschrift);
            Neu.BetreuerID = Ansp.BetreuerID;
            Neu.EMail = Ansp.EMail;
            Neu.Fax = Ansp.Fax;
            Neu.FaxVorw = Ansp.FaxVorw;
            Neu.ImageData = Ansp.ImageData;
            Neu.Handy = Ansp.Handy;
            Neu.HandyVorw = Ansp.HandyVorw;
            Neu.Notizen = Ansp.Notizen;
            Neu.Telefon = Ansp.Telefon;
            Neu.Vorw = Ansp.Vorw;
            Neu.Anrede = Ansp.Anrede;
            Neu.AnredeID = Ansp.AnredeID;
            Neu.Funktion = Ansp.Funktion;
            Neu.Geburtstag = Ansp.Geburtstag;
            Neu.MailSperre = Ansp.MailSperre;
            Neu.PerEmail = Ansp.PerEmail;
            Neu.PerFax = Ansp.PerFax;
            Neu.PostSperre = Ansp.PostSperre;
            Neu.Sprache = Ansp.Sprache;
            Neu.SprachID = Ansp.SprachID;
            Neu.Titel = Ansp.Titel;
            Neu.TitelID = Ansp.TitelID;
            Neu.VersandInfo = Ansp.VersandInfo;

            foreach (Kategorie K in Ansp.KategorienListe.Items)
            {
                Neu.KategorienListe.Add(K.ID);
            }

            // The per-document flags are copied only when the new contact's company has the same
            // type as the source's. Across types they keep whatever values the new contact starts
            // with.
            if (Neu.Firma.Typ == Ansp.Firma.Typ)
            {
                Neu.VersandInfo = Ansp.VersandInfo;
                Neu.Rueckgabe = Ansp.Rueckgabe;
                Neu.Rechnung = Ansp.Rechnung;
                Neu.Mahnung = Ansp.Mahnung;
                Neu.Lieferschein = Ansp.Lieferschein;
                Neu.Gutschrift = Ansp.Gutschrift;
                Neu.Angebot = Ansp.Angebot;
                Neu.Auftrag = Ansp.Auftrag;
                Neu.Beistellung = Ansp.Beistellung;
            }

            // Saved here already, so callers that change the result afterwards, as the partner
            // copies below do, must save it again.
            Neu.Save();
            return Neu;
        }

        /// <summary>
        /// Turns a contact into a new business partner of Typ. Carries over the company names,
        /// address, communication data and the currency of the contact's current company, and
        /// copies the contact itself into the new partner as one of its contacts.
        /// </summary>
        public static Geschäftspartner.Geschäftspartner Ansprechpartner2Geschäftspartner(Ansprechpartner Ansp, GeschäftspartnerTyp Typ)
        {
            var Neu = Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(Typ);

            Neu.FirmBez1 = Ansp.FirmBez1;
            Neu.FirmBez2 = Ansp.FirmBez2;
            Neu.FirmBez3 = Ansp.FirmBez3;
            Neu.Anschrift.Übernehmen(Ansp.Anschrift);
            Neu.BetreuerID = Ansp.BetreuerID;
            Neu.Email = Ansp.EMail;
            Neu.Fax = Ansp.Fax;
            Neu.FaxVorw = Ansp.FaxVorw;
            Neu.ImageData = Ansp.ImageData;
            Neu.Mobil = Ansp.Handy;
            Neu.MobilVorw = Ansp.HandyVorw;
            Neu.Notizen = Ansp.Notizen;
            Neu.Telefon = Ansp.Telefon;
            Neu.TelefonVorw = Ansp.Vorw;
            Neu.WaehrungID = Ansp.Firma.WaehrungID;

            // The contact copy is saved inside Ansprechpartner2Ansprechpartner and again here,
            // both before Neu.Save runs. Its document flags come along only if Typ equals the
            // source company's type.
            Ansprechpartner2Ansprechpartner(Ansp, Neu).Save();

            Neu.Save();

            return Neu;
        }

        /// <summary>
        /// Shortcut that copies categories and saves the new contact immediately.
        /// </summary>
        public static Ansprechpartner Geschäftspartner2Ansprechpartner(Geschäftspartner.Geschäftspartner GP, Geschäftspartner.Geschäftspartner AnsprechpartnerHost)
        {
            return Geschäftspartner2Ansprechpartner(GP, AnsprechpartnerHost, true, true);
        }

        /// <summary>
        /// Maps a partner's company and communication data onto a new contact under
        /// AnsprechpartnerHost; names, salutation and title are not set. With AutoSave false the
        /// contact is returned unsaved, and the caller must call Save.
        /// </summary>
        public static Ansprechpartner Geschäftspartner2Ansprechpartner(Geschäftspartner.Geschäftspartner GP, Geschäftspartner.Geschäftspartner AnsprechpartnerHost, Boolean KategorienKopieren, Boolean AutoSave)
        {
            var Neu = new Ansprechpartner(AnsprechpartnerHost);
            Neu.FirmBez1 = GP.FirmBez1;
            Neu.FirmBez2 = GP.FirmBez2;
            Neu.FirmBez3 = GP.FirmBez3;
            Neu.Anschrift.Übernehmen(GP.Anschrift);
            Neu.BetreuerID = GP.BetreuerID;
            Neu.EMail = GP.Email;
            Neu.Fax = GP.Fax;
            Neu.FaxVorw = GP.FaxVorw;
            Neu.ImageData = GP.ImageData;
            Neu.Handy = GP.Mobil;
            Neu.HandyVorw = GP.MobilVorw;
            Neu.Telefon = GP.Telefon;
            Neu.Vorw = GP.TelefonVorw;

            if (KategorienKopieren)
            {
                foreach (Kategorie K in GP.KategorienListe.Items)
                {
                    Neu.KategorienListe.Add(K.ID);
                }
            }

            if (AutoSave)
            {
                Neu.Save();
            }

            return Neu;
        }

        /// <summary>
        /// Duplicates a partner as a new partner of Typ, including categories and all contacts.
        /// Returns null without creating anything when CheckDemoConstraints reports true for Typ,
        /// so callers must handle null.
        /// </summary>
        public static Geschäftspartner.Geschäftspartner Geschäftspartner2Geschäftspartner(Geschäftspartner.Geschäftspartner GP, GeschäftspartnerTyp Typ)
        {
            if (Geschäftspartner.Geschäftspartner.CheckDemoConstraints(Typ))
            {
                return null;
            }

            // The initial name joins the source's type text and number, e.g. type text X and
            // number 42 give "X 42"; the FirmBez lines are copied after creation.
            var NeuerName = GP.Typ.ToString() + " " + GP.Nummer.ToString();
            var Neu = Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(Typ, NeuerName);

            Neu.FirmBez1 = GP.FirmBez1;
            Neu.FirmBez2 = GP.FirmBez2;
            Neu.FirmBez3 = GP.FirmBez3;
            Neu.Anschrift.Übernehmen(GP.Anschrift);
            Neu.BetreuerID = GP.BetreuerID;
            Neu.EigeneNummer = GP.EigeneNummer;
            Neu.Email = GP.Email;
            Neu.Web = GP.Web;
            Neu.Fax = GP.Fax;
            Neu.FaxVorw = GP.FaxVorw;
            Neu.FakturaNotizen = GP.FakturaNotizen;
            Neu.ImageData = GP.ImageData;
            Neu.Kontaktart = GP.Kontaktart;
            Neu.KontaktDate = GP.KontaktDate;
            Neu.KostenStelleID = GP.KostenStelleID;
            Neu.KostenTraegerID = GP.KostenTraegerID;
            Neu.MatchCode = GP.MatchCode;
            Neu.Mobil = GP.Mobil;
            Neu.MobilVorw = GP.MobilVorw;
            Neu.MwStBerechungsart = GP.MwStBerechungsart;
            Neu.Notizen = GP.Notizen;
            Neu.Telefon = GP.Telefon;
            Neu.TelefonVorw = GP.TelefonVorw;
            Neu.VerkaufsGebietID = GP.VerkaufsGebietID;
            Neu.WaehrungID = GP.WaehrungID;

            foreach (Kategorie K in GP.KategorienListe.Items)
            {
                Neu.KategorienListe.Add(K.ID);
            }

            // Each contact is copied through Ansprechpartner2Ansprechpartner, which already saves
            // it. Then all nine document flags are cleared and it is saved again, so no copied
            // contact keeps any of these flags.
            foreach (Ansprechpartner Ansp in GP.Ansprechpartner)
            {
                Ansprechpartner newAnsp = Ansprechpartner2Ansprechpartner(Ansp, Neu);
                newAnsp.VersandInfo = false;
                newAnsp.Rueckgabe = false;
                newAnsp.Rechnung = false;
                newAnsp.Mahnung = false;
                newAnsp.Lieferschein = false;
                newAnsp.Gutschrift = false;
                newAnsp.Angebot = false;
                newAnsp.Auftrag = false;
                newAnsp.Beistellung = false;
                newAnsp.Save();
            }

            Neu.Save();

            // Set after Save returns, on the returned instance.
            Neu.IstKopie = true;
            return Neu;
        }

        /// <summary>
        /// Creates and saves a contact under GP from an employee's personal and communication data;
        /// BetreuerID is set to the employee's own ID.
        /// </summary>
        public static Ansprechpartner Personal2Ansprechpartner(Mitarbeiter Pers, Geschäftspartner.Geschäftspartner GP)
        {
            var Ansp = new Ansprechpartner(GP);

            Ansp.Vorname = Pers.Vorname;
            Ansp.Nachname = Pers.Name;
            Ansp.Anschrift.Übernehmen(Pers.Anschrift);
            Ansp.BetreuerID = Pers.ID;
            Ansp.EMail = Pers.Email;
            Ansp.Fax = Pers.Fax;
            Ansp.FaxVorw = Pers.FaxVorw;
            Ansp.ImageData = Pers.ImageData;
            Ansp.Handy = Pers.Handy;
            Ansp.HandyVorw = Pers.HandyVorw;
            Ansp.Telefon = Pers.Tel;
            Ansp.Vorw = Pers.Vorw;
            Ansp.Anrede = Pers.Anrede;
            Ansp.Funktion = Pers.Funktion;
            Ansp.Geburtstag = Pers.Geburtstag;
            Ansp.TitelID = Pers.TitelID;
            Ansp.AnredeID = Pers.AnredeID;
            Ansp.ImageData = Pers.ImageData;

            foreach (Kategorie K in Pers.KategorienListe.Items)
            {
                Ansp.KategorienListe.Add(K.ID);
            }

            Ansp.Save();

            return Ansp;
        }

        /// <summary>
        /// Creates a partner of Typ representing the employee: FirmBez1 becomes "Firma " plus the
        /// full name and the other two lines are emptied. Bank accounts, categories and a contact
        /// for the employee are added.
        /// </summary>
        public static Geschäftspartner.Geschäftspartner Personal2Geschäftspartner(Mitarbeiter Pers, GeschäftspartnerTyp Typ)
        {
            var GP = Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(Typ);

            GP.FirmBez1 = "Firma " + Pers.VollName;
            GP.FirmBez2 = "";
            GP.FirmBez3 = "";
            GP.Anschrift.Übernehmen(Pers.Anschrift);
            GP.BetreuerID = Pers.ID;
            GP.Email = Pers.Email;
            GP.Web = Pers.Web;
            GP.Fax = Pers.Fax;
            GP.FaxVorw = Pers.FaxVorw;
            GP.ImageData = Pers.ImageData;
            GP.Mobil = Pers.Handy;
            GP.MobilVorw = Pers.HandyVorw;
            GP.Telefon = Pers.Tel;
            GP.TelefonVorw = Pers.Vorw;
            GP.ImageData = Pers.ImageData;

            // Each account is constructed against the partner's account collection, and the
            // collection is saved once after the loop.
            foreach (Bankverbindung Ba in Pers.Bankverbindungen)
            {
                var newBv = new Bankverbindung(GP.Bankverbindungen);
                newBv.Bank = Ba.Bank;
                newBv.Bemerkung = Ba.Bemerkung;
                newBv.IBAN = Ba.IBAN;
                newBv.Kontonummer = Ba.Kontonummer;
                newBv.Standard = Ba.Standard;
                newBv.SWIFT = Ba.SWIFT;
            }
            GP.Bankverbindungen.Save();

            foreach (Kategorie K in Pers.KategorienListe.Items)
            {
                GP.KategorienListe.Add(K.ID);
            }

            // Adds and saves the employee as a contact of the new partner before the partner
            // itself is saved.
            Personal2Ansprechpartner(Pers, GP);

            GP.Save();

            GP.IstKopie = true;
            return GP;
        }

        /// <summary>
        /// Copies an employee into a new Mitarbeiter(false), including personal, payroll and
        /// private contact fields, bank accounts, relatives, categories and qualifications, then
        /// saves it.
        /// </summary>
        public static Mitarbeiter Personal2Personal(Mitarbeiter Pers)
        {
            var Pers2 = new Mitarbeiter(false);

            Pers2.Vorname = Pers.Vorname;
            Pers2.Name = Pers.Name;
            Pers2.Anschrift.Übernehmen(Pers.Anschrift);
            Pers2.Email = Pers.Email;
            Pers2.Fax = Pers.Fax;
            Pers2.FaxVorw = Pers.FaxVorw;
            Pers2.ImageData = Pers.ImageData;
            Pers2.Handy = Pers.Handy;
            Pers2.HandyVorw = Pers.HandyVorw;
            Pers2.Tel = Pers.Tel;
            Pers2.Vorw = Pers.Vorw;
            Pers2.Anrede = Pers.Anrede;
            Pers2.Funktion = Pers.Funktion;
            Pers2.Geburtstag = Pers.Geburtstag;
            Pers2.TitelID = Pers.TitelID;
            Pers2.AnredeID = Pers.AnredeID;
            Pers2.Abteilung = Pers.Abteilung;
            Pers2.AktKostenstelle = Pers.AktKostenstelle;
            Pers2.AktKostenträger = Pers.AktKostenträger;
            Pers2.JahresurlaubTage = Pers.JahresurlaubTage;
            Pers2.AktiveArbeitskraftPPS = Pers.AktiveArbeitskraftPPS;
            Pers2.Bereich = Pers.Bereich;
            Pers2.Email = Pers.Email;
            Pers2.FaktorVKalk = Pers.FaktorVKalk;
            Pers2.Familienstand = Pers.Familienstand;
            Pers2.FiBuKonto = Pers.FiBuKonto;
            Pers2.Gefahrtarifstelle = Pers.Gefahrtarifstelle;
            Pers2.GehaltsGruppe = Pers.GehaltsGruppe;
            Pers2.KrankenkasseID = Pers.KrankenkasseID;
            Pers2.LohnGruppe = Pers.LohnGruppe;
            Pers2.Lohnkosten_min = Pers.Lohnkosten_min;
            Pers2.Matchcode = Pers.Matchcode;
            Pers2.MaxÜberstunden = Pers.MaxÜberstunden;
            Pers2.MaxMinusstunden = Pers.MaxMinusstunden;
            Pers2.Pager = Pers.Pager;
            Pers2.PagerVorw = Pers.PagerVorw;
            Pers2.Personengruppe = Pers.Personengruppe;
            Pers2.RentenversNr = Pers.RentenversNr;
            Pers2.SozialversNr = Pers.SozialversNr;
            Pers2.SteuerID = Pers.SteuerID;
            Pers2.SteuerKlasse = Pers.SteuerKlasse;
            Pers2.StundenLohn = Pers.StundenLohn;
            Pers2.Text = Pers.Text;
            Pers2.Verrechnung = Pers.Verrechnung;
            Pers2.Vwl_monat = Pers.Vwl_monat;
            Pers2.Web = Pers.Web;
            Pers2.ZusatzurlaubTage = Pers.ZusatzurlaubTage;
            Pers2.PrivEmail = Pers.PrivEmail;
            Pers2.PrivFax = Pers.PrivFax;
            Pers2.PrivFaxVorw = Pers.PrivFaxVorw;
            Pers2.PrivHandy = Pers.PrivHandy;
            Pers2.PrivHandyVorw = Pers.PrivHandyVorw;
            Pers2.PrivPager = Pers.PrivPager;
            Pers2.PrivPagerVorw = Pers.PrivPagerVorw;
            Pers2.PrivTel = Pers.PrivTel;
            Pers2.PrivVorw = Pers.PrivVorw;
            Pers2.RalvenorPerApp = Pers.RalvenorPerApp;
            Pers2.RalvenorPerAvenue = Pers.RalvenorPerAvenue;

            // Same pattern as in Personal2Geschäftspartner: accounts are built against Pers2's
            // collection and saved together once.
            foreach (Bankverbindung Ba in Pers.Bankverbindungen)
            {
                Bankverbindung newBa = new Bankverbindung(Pers2.Bankverbindungen);

                newBa.Bank = Ba.Bank;
                newBa.Bemerkung = Ba.Bemerkung;
                newBa.IBAN = Ba.IBAN;
                newBa.Kontonummer = Ba.Kontonummer;
                newBa.Standard = Ba.Standard;
                newBa.SWIFT = Ba.SWIFT;
            }
            Pers2.Bankverbindungen.Save();

            // Relatives and qualifications are built with copy constructors bound to Pers2 and
            // saved one by one, all before Pers2.Save.
            foreach (Angehöriger A in Pers.Angehörige.AngehörigeListe)
            {
                var newAngehörige = new Angehöriger(Pers2, A);
                newAngehörige.Save();
            }

            foreach (Kategorie K in Pers.KategorienListe.Items)
            {
                Pers2.KategorienListe.Add(K.ID);
            }

            foreach (Qualifikation Q in Pers.Qualifikationen.Liste)
            {
                var newQuali = new Qualifikation(Pers2, Q);
                newQuali.Save();
            }

            Pers2.Save();

            Pers2.IstKopie = true;
            return Pers2;
        }
    }
}
