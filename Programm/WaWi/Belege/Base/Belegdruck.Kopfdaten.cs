/*
 * Builds the outgoing e-mail for a document (Beleg), chooses due-date labels and the printed
 * document title, and fills a one-row address table for the report header. EmailHeaderBauen takes
 * the sender from the print parameters of the document type, or else from the current user. It
 * takes recipients from the first delivery address, the document's contact person or the business
 * partner, and combines subject, attachments and a contact record into a ZephirMailMessage. It
 * also stores the document in the shared beleg field, which FindeOptionaleBelegbezeichnung later
 * reads together with the shared belegdruckparameter and sprachID. Fülle_Belegkopf_DT looks up
 * country and state names in the land and bundesland tables.
 */
#nullable disable
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using DatabaseLibrary;
using global::WindowsControlLibrary.AnschriftControls;
using global::WindowsControlLibrary.Belege;
using global::WindowsControlLibrary.Benutzerverwaltung;
using global::WindowsControlLibrary.Globalization;
using global::WindowsControlLibrary.Interfaces;
using global::WindowsControlLibrary.Mandanten;
using global::WindowsControlLibrary.Misc;
using global::WindowsControlLibrary.SmtpMail;
using global::WindowsControlLibrary.SpecialControls;
using MapiSupport.SmtpMail;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using WaWi.Aktionen;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;

namespace WaWi.Belege.Base;

public partial class Belegdruck
{
    /// <summary>
    /// Returns null when neither the print parameters nor the current user supply a sender address;
    /// otherwise returns a filled message, and belegBez receives the document title used in the
    /// subject.
    /// </summary>
    private ZephirMailMessage EmailHeaderBauen(IBeleg Beleg, out string belegBez)
    {
        // Overwrites the instance field, so later methods that read this.beleg, such as
        // FindeOptionaleBelegbezeichnung, work on this document.
        beleg = Beleg;
        IKontaktObjekt kontObj = new KontaktObjekt();
        Lieferanschrift lieferanschrift = null;
        BelegtypDruckparameter belegdruckparameter = this.wawiEinrichtung.GetBelegtypDruckparameter(beleg.BelegTyp, false);
        string Absendername = belegdruckparameter.AbsenderName;
        string absenderEMail = belegdruckparameter.AbsenderEMail;
        string Empfängername;
        string Email = string.Empty;
        int EmpfID = 0;
        string prolog = string.Empty;
        belegBez = "";
        // When no sender is configured, the current user's address and full name are used instead;
        // if the user has no address either, no mail is built.
        if (string.IsNullOrEmpty(absenderEMail))
        {
            if (string.IsNullOrEmpty(User.Current.EMail))
                return null;
            absenderEMail = User.Current.EMail;
            Absendername = User.Current.VollName;
        }
        else
        {
            string absenderEMailBereinigt = absenderEMail.Trim();
            // A sender value wrapped in @@ on both ends becomes the prolog, trimmed and followed
            // by CRLF; for example "@@X@@" gives "@@X@@\r\n". The untrimmed value is still passed
            // as the sender address below.
            if (absenderEMailBereinigt.StartsWith("@@") && absenderEMailBereinigt.EndsWith("@@"))
                prolog = absenderEMailBereinigt + "\r\n";
        }
        // Only orders (Auftrag) with at least one delivery address use the first one; for every
        // other case the recipient comes from the document itself.
        if (beleg.BelegTyp == BelegTyp.Auftrag && beleg.Lieferanschriften.Count != 0)
            lieferanschrift = beleg.Lieferanschriften[0];
        if (beleg != null)
            kontObj.BelegID = beleg.ID;
        int teilnehmerIndex;
        // Purchase documents address a GPartner and use the supplier/manufacturer participant
        // type; all other documents address an EPartner with the customer/prospect type.
        if (BelegTypen.IstEinkaufbeleg(beleg.BelegTyp))
        {
            kontObj.EmpfängerTyp = EmpfängerTyp.GPartner;
            teilnehmerIndex = PostAdresstyp.LieferantHersteller.ID;
        }
        else
        {
            kontObj.EmpfängerTyp = EmpfängerTyp.EPartner;
            teilnehmerIndex = PostAdresstyp.KundeInteressent.ID;
        }
        // Sets the default recipient name. Without a delivery address it is the document's contact
        // text, or the partner description if that text is empty. With a delivery address it is
        // the contact's name, or the company name when there is no contact. The partner branches
        // below may override it.
        Empfängername = lieferanschrift == null ? (!(beleg.LieferantenAnsp == "") ? beleg.LieferantenAnsp : beleg.LieferantenBez) : (lieferanschrift.Ansprechpartner == null ? lieferanschrift.Geschäftspartner.Firmenname : lieferanschrift.AnsprechpartnerName);
        WaWi.Geschäftspartner.Geschäftspartner geschäftspartner = lieferanschrift == null ? beleg.Geschäftspartner : lieferanschrift.Geschäftspartner;
        List<string> empfängerAdressen = new List<string>();
        // Recipient priority is: the delivery-address contact with a non-empty e-mail, then the
        // delivery-address partner; without a delivery address, the document contact, then the
        // document partner. A null contact e-mail passes the != "" test, so that branch is taken
        // but adds no address.
        if (lieferanschrift != null)
        {
            if (lieferanschrift.Ansprechpartner != null && lieferanschrift.Ansprechpartner.EMail != "")
            {
                EmpfID = lieferanschrift.Ansprechpartner.ID;
                if (!string.IsNullOrEmpty(lieferanschrift.Ansprechpartner.EMail))
                {
                    // Each address that EmailHelper extracts from the stored field is added; only
                    // its Adresse string is kept.
                    List<AdressObjekt> adressen = EmailHelper.ExtractAddresses(lieferanschrift.Ansprechpartner.EMail).ToList<AdressObjekt>();
                    empfängerAdressen.AddRange(adressen.ToList<AdressObjekt>().Select<AdressObjekt, string>((k => k.Adresse)));
                }
                kontObj.AnsprechpartnerID = lieferanschrift.Ansprechpartner.ID;
                kontObj.AnsprechpartnerVollName = lieferanschrift.Ansprechpartner.VollName;
            }
            else if (geschäftspartner != null)
            {
                EmpfID = geschäftspartner.ID;
                if (!string.IsNullOrEmpty(geschäftspartner.Email))
                {
                    List<AdressObjekt> adressen = EmailHelper.ExtractAddresses(geschäftspartner.Email).ToList<AdressObjekt>();
                    empfängerAdressen.AddRange(adressen.ToList<AdressObjekt>().Select<AdressObjekt, string>((k => k.Adresse)));
                }
                // When the delivery address falls back to its partner, the recipient name becomes
                // that partner's company name.
                Empfängername = lieferanschrift.Geschäftspartner.Firmenname;
            }
        }
        else if (beleg.Ansprechpartner != null && beleg.Ansprechpartner.EMail != "")
        {
            EmpfID = beleg.Ansprechpartner.ID;
            if (!string.IsNullOrEmpty(beleg.Ansprechpartner.EMail))
            {
                List<AdressObjekt> adressen = EmailHelper.ExtractAddresses(beleg.Ansprechpartner.EMail).ToList<AdressObjekt>();
                empfängerAdressen.AddRange(adressen.ToList<AdressObjekt>().Select<AdressObjekt, string>((k => k.Adresse)));
            }
            kontObj.AnsprechpartnerID = beleg.Ansprechpartner.ID;
            kontObj.AnsprechpartnerVollName = beleg.Ansprechpartner.VollName;
        }
        else if (geschäftspartner != null)
        {
            EmpfID = geschäftspartner.ID;
            if (!string.IsNullOrEmpty(geschäftspartner.Email))
            {
                List<AdressObjekt> adressen = EmailHelper.ExtractAddresses(geschäftspartner.Email).ToList<AdressObjekt>();
                empfängerAdressen.AddRange(adressen.ToList<AdressObjekt>().Select<AdressObjekt, string>((k => k.Adresse)));
            }
            // For the document's own partner, the recipient name becomes the document's partner
            // description.
            Empfängername = beleg.LieferantenBez;
        }
        // Email keeps its initial empty value, so the contact record gets no address; the actual
        // addresses go to mailMessage.Empfänger.
        kontObj.EMail = Email;
        kontObj.VollName = Empfängername;
        if (beleg != null)
            kontObj.BelegID = beleg.ID;
        if (geschäftspartner != null)
            kontObj.EmpfängerPrimaryKey = geschäftspartner.ID;
        // Selects the title language: without a delivery address,
        // empfängerSprache.BezeichnungDeutsch; with one, the delivery contact's Sprache, or ""
        // when there is no contact.
        belegBez = GetBelegBezeichnung(true, lieferanschrift == null ? empfängerSprache.BezeichnungDeutsch : (lieferanschrift.Ansprechpartner != null ? lieferanschrift.Ansprechpartner.Sprache : ""), beleg.BelegTyp, false);
        // The subject is an optional company short name, then the title, then the number, for
        // example "Firma Rechnung 1001". With BelegNummer2 "X7" it becomes "Firma Rechnung 1001 (
        // X7 )".
        string betreffBasis = (Mandant.Current.FirmenKurzbezAnzeigen && !string.IsNullOrEmpty(Mandant.Current.Firmenkurzbez) ? Mandant.Current.Firmenkurzbez + " " : "") + belegBez + " " + beleg.BelegNummer;
        string emailBetreff = beleg.BelegNummer2 == "" ? betreffBasis : betreffBasis + " ( " + beleg.BelegNummer2 + " )";
        // For orders printed as an order confirmation whose title contains the translated word,
        // the whole title is replaced by that word in both the subject and betreffBasis, and
        // betreffBasis then drives the attachment lookup.
        if (beleg.DruckAsAUBestätigung && beleg.BelegTyp == BelegTyp.Auftrag && belegBez.Contains(Sprachtools.Translate("Auftragsbestätigung")))
        {
            emailBetreff = emailBetreff.Replace(belegBez, Sprachtools.Translate("Auftragsbestätigung"));
            betreffBasis = betreffBasis.Replace(belegBez, Sprachtools.Translate("Auftragsbestätigung"));
        }
        ZephirMailMessage mailMessage = new ZephirMailMessage(absenderEMail, Absendername);
        // With no addresses the recipient list is empty rather than null.
        if (!empfängerAdressen.Any<string>())
        {
            mailMessage.Empfänger = new List<EMailAdresse>();
        }
        else
        {
            List<EMailAdresse> eMailAdressen = new List<EMailAdresse>();
            foreach (string emailaddress in empfängerAdressen)
            {
                string adresse = emailaddress;
                // If any address is rejected by the EMailAdresse constructor, the whole build
                // stops with a translated message naming the recipient; the original exception is
                // discarded.
                try
                {
                    eMailAdressen.Add(new EMailAdresse(Empfängername, adresse));
                }
                catch (Exception)
                {
                    throw new Exception(Sprachtools.Translate("Dem Geschäftspartner/Ansprechpartner {0} wurde keine gültige E-Mail-Adresse hinterlegt.", Empfängername));
                }
            }
            ZephirMailMessage zielNachricht = mailMessage;
            List<EMailAdresse> empfängerListe = eMailAdressen;
            zielNachricht.Empfänger = empfängerListe;
        }
        mailMessage.EmpfID = EmpfID;
        mailMessage.Betreff = emailBetreff;
        // Attachments are derived from betreffBasis, which has no BelegNummer2 suffix.
        mailMessage.Anhänge = EmailHelper.ExtractMailAttachments(betreffBasis);
        mailMessage.Prolog = prolog;
        mailMessage.Kontaktobj = kontObj;
        mailMessage.TeilnehmerIndex = teilnehmerIndex;
        return mailMessage;
    }

    /// <summary>
    /// Purchase documents return "desired delivery date" when there is no position and "return
    /// date" for return positions. For any document, reservation recalls return "expected receipt";
    /// everything else, including a null position on sales documents, returns "expected delivery
    /// date".
    /// </summary>
    private string Fälligkeitsdatum2Label(BelegTyp BelegTyp, IArtikelPosition Apos)
    {
        if (BelegTypen.IstEinkaufbeleg(BelegTyp))
        {
            if (Apos == null)
                return Sprachtools.Translate("Gewünschter Liefertermin: ");
            if (Apos.PositionsTyp == PositionsTyp.Rücksendung)
                return Sprachtools.Translate("Rücksendetermin: ");
        }
        return Apos?.PositionsTyp == PositionsTyp.ReservierungsRückruf ? Sprachtools.Translate("Erwarteter Eingang: ") : Sprachtools.Translate("Voraussichtlicher Liefertermin: ");
    }

    /// <summary>
    /// Neuladen re-reads the shared belegdruckparameter; with false, parameters loaded earlier are
    /// used. The fixed print name is used only when BelegBezTextID is 0. Otherwise, or when that
    /// name is empty, the multilingual text is looked up, and RTF is converted to plain text. If
    /// the result is empty or not customer-specific, the default from GetBelegBezeichnung is used.
    /// </summary>
    private string FindeOptionaleBelegbezeichnung(BelegTyp Belegtyp, bool Neuladen = true)
    {
        if (Neuladen)
            this.belegdruckparameter = this.wawiEinrichtung.GetBelegtypDruckparameter(Belegtyp, false);
        string belegdruckBezeichnung = "";
        if (this.belegdruckparameter.BelegBezTextID == 0)
            belegdruckBezeichnung = this.belegdruckparameter.Belegdruckbezeichnung.Trim();
        if (string.IsNullOrEmpty(belegdruckBezeichnung))
        {
            bool IstKundenText;
            // Requires this.beleg to be set; when there is no contact person, empty language codes
            // are passed.
            string str = Belege.SprachTextHolen(new MehrsprachenText(this.belegdruckparameter.BelegBezTextID), this.sprachID, this.beleg.Ansprechpartner?.Sprachkürzeliso ?? "", this.beleg.Ansprechpartner?.Sprachkürzelcsv ?? "", out IstKundenText);
            belegdruckBezeichnung = string.IsNullOrEmpty(str) ? this.belegdruckparameter.Belegdruckbezeichnung.Trim() : (RichTextConverter.IsRichText(str) ? RichTextConverter.ConvertRtfToText(str) : str);
            if (string.IsNullOrEmpty(belegdruckBezeichnung) || !IstKundenText)
                belegdruckBezeichnung = this.GetBelegBezeichnung(this.belegDruckeinstellungen, Belegtyp);
        }
        return belegdruckBezeichnung;
    }

    /// <summary>
    /// Returns a table named AnschriftBelegkopf with exactly one row. BundeslandKrzZ, Faxnummer,
    /// Telefonnummer and Handynummer are never assigned, so they stay DBNull in that row.
    /// </summary>
    private DataTable Fülle_Belegkopf_DT(
      Anschrift Anschrift,
      string Firma1,
      string Firma2,
      string Firma3,
      string Kontakt,
      string AuftraegeDesBeleg,
      string RechnungsNrDesBeleg)
    {
        DataTable AnschriftBelegkopf_DT = new DataTable("AnschriftBelegkopf");
        DataColumn AuftNr = AnschriftBelegkopf_DT.Columns.Add("Auftragsnummer", typeof(string));
        DataColumn RechNr = AnschriftBelegkopf_DT.Columns.Add("Rechnungsnummer", typeof(string));
        DataColumn columnPLZ = AnschriftBelegkopf_DT.Columns.Add("PLZ", typeof(string));
        DataColumn columnPostfach = AnschriftBelegkopf_DT.Columns.Add("Postfach", typeof(string));
        DataColumn columnStrasse = AnschriftBelegkopf_DT.Columns.Add("Strasse", typeof(string));
        DataColumn columnOrt = AnschriftBelegkopf_DT.Columns.Add("Ort", typeof(string));
        DataColumn columnBundesland = AnschriftBelegkopf_DT.Columns.Add("Bundesland", typeof(string));
        DataColumn BundGer = AnschriftBelegkopf_DT.Columns.Add("Bundesland_GER", typeof(string));
        DataColumn columnBundeslandENG = AnschriftBelegkopf_DT.Columns.Add("Bundesland_ENG", typeof(string));
        DataColumn columnBundeslandESP = AnschriftBelegkopf_DT.Columns.Add("Bundesland_ESP", typeof(string));
        DataColumn columnBundeslandFRE = AnschriftBelegkopf_DT.Columns.Add("Bundesland_FRE", typeof(string));
        AnschriftBelegkopf_DT.Columns.Add("BundeslandKrzZ", typeof(string));
        DataColumn columnLand = AnschriftBelegkopf_DT.Columns.Add("Land", typeof(string));
        DataColumn LandGER = AnschriftBelegkopf_DT.Columns.Add("Land_GER", typeof(string));
        DataColumn columnLandENG = AnschriftBelegkopf_DT.Columns.Add("Land_ENG", typeof(string));
        DataColumn columnLandESP = AnschriftBelegkopf_DT.Columns.Add("Land_ESP", typeof(string));
        DataColumn columnLandFRE = AnschriftBelegkopf_DT.Columns.Add("Land_FRE", typeof(string));
        DataColumn columnLandArtID = AnschriftBelegkopf_DT.Columns.Add("LandArtID", typeof(int));
        DataColumn columnLandRegionID = AnschriftBelegkopf_DT.Columns.Add("LandRegionID", typeof(int));
        DataColumn columnLandIntrastatKrzZeichen = AnschriftBelegkopf_DT.Columns.Add("LandIntrastatKrzZ", typeof(string));
        AnschriftBelegkopf_DT.Columns.Add("Faxnummer", typeof(string));
        AnschriftBelegkopf_DT.Columns.Add("Telefonnummer", typeof(string));
        AnschriftBelegkopf_DT.Columns.Add("Handynummer", typeof(string));
        DataColumn Fa1 = AnschriftBelegkopf_DT.Columns.Add("Firma1", typeof(string));
        DataColumn Fa2 = AnschriftBelegkopf_DT.Columns.Add("Firma2", typeof(string));
        DataColumn Fa3 = AnschriftBelegkopf_DT.Columns.Add("Firma3", typeof(string));
        DataColumn columnAuftraggeber = AnschriftBelegkopf_DT.Columns.Add("Kontakt", typeof(string));
        DataRow row = AnschriftBelegkopf_DT.NewRow();
        // Rechnungsnummer stays DBNull when empty, while Auftragsnummer is always assigned as
        // given.
        if (!string.IsNullOrEmpty(RechnungsNrDesBeleg))
            row[RechNr] = RechnungsNrDesBeleg;
        row[AuftNr] = AuftraegeDesBeleg;
        row[columnPLZ] = Anschrift.Plz;
        row[columnOrt] = Anschrift.Ort;
        row[columnStrasse] = Anschrift.Straße;
        row[columnPostfach] = Anschrift.Postfach;
        // Land is the address's own name in upper case; the language-specific columns come from
        // the land table.
        row[columnLand] = Anschrift.Landname.ToUpper();
        // The values are read by position in SELECT order (0 to 6), so changing the column list
        // shifts the mapping. If no row is found, these seven columns stay DBNull.
        IList landZeile = Belegdruck.dbConn.getSingleRow_Raw("SELECT " + Belegdruck.dbConn.Functions.SQL_Cache.ExpressionString + " UPPER(aLandname),UPPER(aLandnameENG),UPPER(aLandnameSPA),UPPER(aLandnameFRE),LandArtID,LandRegionID,aIntrastatKrzZeichen FROM land WHERE LandID=" + Anschrift.LandID.ToString());
        if (landZeile != null && landZeile.Count > 0)
        {
            row[LandGER] = landZeile[0] ?? "";
            row[columnLandENG] = landZeile[1] ?? "";
            row[columnLandESP] = landZeile[2] ?? "";
            row[columnLandFRE] = landZeile[3] ?? "";
            row[columnLandArtID] = FMath.Convert<int>(landZeile[4]);
            row[columnLandRegionID] = FMath.Convert<int>(landZeile[5]);
            row[columnLandIntrastatKrzZeichen] = landZeile[6] ?? "";
        }
        row[columnBundesland] = Anschrift.Bundesland;
        IList bundeslandZeile = null;
        // The state is looked up only when BundeslandID is set. An empty result counts as no row,
        // so all four state-name columns get "" instead of DBNull, unlike the country columns.
        if (Anschrift.BundeslandID.HasValue)
        {
            bundeslandZeile = Belegdruck.dbConn.getSingleRow_Raw("SELECT " + Belegdruck.dbConn.Functions.SQL_Cache.ExpressionString + " aBundname,aBundnameENG,aBundnameSPA,aBundnameFRE FROM bundesland WHERE BundID=" + Anschrift.BundeslandID.Value.ToString());
            if (bundeslandZeile != null && bundeslandZeile.Count == 0)
                bundeslandZeile = null;
        }
        row[BundGer] = (bundeslandZeile != null ? bundeslandZeile[0] : null) ?? "";
        row[columnBundeslandENG] = (bundeslandZeile != null ? bundeslandZeile[1] : null) ?? "";
        row[columnBundeslandESP] = (bundeslandZeile != null ? bundeslandZeile[2] : null) ?? "";
        row[columnBundeslandFRE] = (bundeslandZeile != null ? bundeslandZeile[3] : null) ?? "";
        row[Fa1] = Firma1;
        row[Fa2] = Firma2;
        row[Fa3] = Firma3;
        row[columnAuftraggeber] = Kontakt;
        AnschriftBelegkopf_DT.Rows.Add(row);
        return AnschriftBelegkopf_DT;
    }
}
