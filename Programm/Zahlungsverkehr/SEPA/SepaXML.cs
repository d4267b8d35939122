/*
 * Builds a SEPA payment file as one XML string: a pain.001 credit transfer or a pain.008 direct
 * debit, chosen by the SEPAZahlungsart passed in. The constructor does all the work, so creating
 * an instance reads the time through the database connection, may open dialogs for the user, and
 * leaves the finished text in the public field xml. ErstelleXML writes the envelope and group
 * header, then one payment block whose loop emits one transaction per Zahlungsposition. Every name
 * and reference passes through ZeichenXMLSEPAFormartieren and zeichenkettendialog, which
 * transliterate accents and ask the user to edit out forbidden characters before XML escaping.
 * IBAN failures and dialog exceptions set the static flag allesok to false and throw out of the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Daten;
using System.Windows.Forms;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using ReWeModul.Buchung.Data;

namespace Zahlungsverkehr.SEPA
{
    public class SepaXML
    {
        /// <summary>
        /// Shared by every instance and only ever set to false inside this class: a failed IBAN
        /// check or an exception from a dialog clears it just before the exception leaves. Nothing
        /// here sets it back to true, so a caller that reads it after a failed run must reset it
        /// before the next one.
        /// </summary>
        public static bool allesok = true;
        private User user;
        private DatabaseLibrary.DbConnection dbConn;
        private Zahlung aktzahlung;
        private SEPAZahlungsart Sepazahlung;
        private Lastschriftart lastschriftart;
        /// <summary>
        /// Base indentation depth for the generated text. ErstelleXML sets it to 0 and every tag
        /// adds a fixed offset to it, so changing it shifts the whole layout without changing any
        /// element content.
        /// </summary>
        private int at;
        private string name;
        /// <summary>
        /// Holds the complete document once the constructor returns; callers read the result from
        /// here.
        /// </summary>
        public string xml;
        /// <summary>
        /// The constructor replaces this empty list with the caller's list object, so the positions
        /// are not copied; its Count is written as NbOfTxs in both the group header and the payment
        /// block.
        /// </summary>
        private List<Zahlungsposition> zahlungspositionen = new List<Zahlungsposition>();
        /// <summary>
        /// Allowed character set for names and references. The length of the whole string is not
        /// bounded here; lengths are cut separately by the callers.
        /// </summary>
        private Regex pattern = new Regex("^[a-zA-Z0-9ÄÖÜäöüß':?,(+ -.)/]*$");
        /// <summary>
        /// Values for PmtMtd: TRF in credit transfer blocks and DD in direct debit blocks.
        /// </summary>
        private string MethodeÜberweisung = "TRF";
        private string MethodeLastschrift = "DD";
        /// <summary>
        /// Written as SeqTp in debit files only; it stays empty when the constructor receives
        /// KeineLastschrift.
        /// </summary>
        private string Sequenztyp = "";

        /// <summary>
        /// When this returns the XML is already complete; any exception from a dialog or an IBAN
        /// check propagates out of the constructor, so no instance exists for a failed build.
        /// </summary>
        public SepaXML(Zahlung Zahlung, List<Zahlungsposition> Zahlungspositionen, User User, SEPAZahlungsart Zahlungsart, Lastschriftart Lastschriftart)
        {
            user = User;
            dbConn = User.Datenbankverbindung;
            Sepazahlung = Zahlungsart;
            lastschriftart = Lastschriftart;
            aktzahlung = Zahlung;
            zahlungspositionen = Zahlungspositionen;
            // Maps the debit kind to the SEPA sequence type for first, recurring, one-off and
            // final collections. Transfers pass KeineLastschrift and never use the value.
            if (lastschriftart != Lastschriftart.KeineLastschrift)
            {
                switch (lastschriftart)
                {
                    case Lastschriftart.ErstLastschrift:
                        Sequenztyp = "FRST";
                        break;
                    case Lastschriftart.FolgeLastschrift:
                        Sequenztyp = "RCUR";
                        break;
                    case Lastschriftart.EinmalLastschrift:
                        Sequenztyp = "OOFF";
                        break;
                    case Lastschriftart.LetzteLastschrift:
                        Sequenztyp = "FNAL";
                        break;
                }
            }
            // The company name is cleaned once and reused as initiating party, as debtor in
            // transfers and as creditor in debits. It is cut after escaping, so an entity such as
            // &amp; can be split at the 70-character limit.
            name = ZeichenXMLSEPAFormartieren(WindowsControlLibrary.Mandanten.Mandant.Current.Firma);
            if (name.Length > 70) name = name.Substring(0, 70);
            // Must run last, because building reads name, Sequenztyp, the payment and the
            // positions stored above.
            ErstelleXML();
        }

        /// <summary>
        /// Chooses the schema: Überweisung produces pain.001, both debit kinds produce pain.008.
        /// Inside a debit file, Basislastschrift writes the local instrument CORE and
        /// Firmenlastschrift writes B2B.
        /// </summary>
        public enum SEPAZahlungsart
        {
            Überweisung = 0,
            Basislastschrift = 1,
            Firmenlastschrift = 2,
        }

        /// <summary>
        /// Affects only debit files, through the SeqTp value the constructor derives from it.
        /// </summary>
        public enum Lastschriftart
        {
            KeineLastschrift = 0,
            ErstLastschrift = 1,
            FolgeLastschrift = 2,
            EinmalLastschrift = 3,
            LetzteLastschrift = 4
        }

        /// <summary>
        /// Assembles the document in a fixed order: XML declaration, Document root with the schema
        /// namespace, the initiation element, the group header, one PmtInf block and the closing
        /// tags. Because xml is extended piece by piece, an exception inside a payment method
        /// leaves xml holding only the declaration, opening tags and group header.
        /// </summary>
        private void ErstelleXML()
        {
            at = 0;
            // The identifier appears three times, in the default namespace and in both halves of
            // schemaLocation; a debit yields urn:iso:std:iso:20022:tech:xsd:pain.008.001.02 paired
            // with pain.008.001.02.xsd.
            string Document = Sepazahlung == SEPAZahlungsart.Überweisung ? "pain.001.001.03" : "pain.008.001.02";
            string Methode = Sepazahlung == SEPAZahlungsart.Überweisung ? "CstmrCdtTrfInitn" : "CstmrDrctDbtInitn";
            xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + EscapesequenzErstellen(at) +
                      "<Document xmlns=\"urn:iso:std:iso:20022:tech:xsd:" + Document + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:iso:std:iso:20022:tech:xsd:" + Document + " " + Document + ".xsd\">" + EscapesequenzErstellen(at + 1) +
                          "<" + Methode + ">" + EscapesequenzErstellen(at + 2);
            // The group header must come before the payment block; both read MessageID and
            // GesamtBetrag from the same payment.
            xml += GroupHeaderErstellen();
            if (Sepazahlung == SEPAZahlungsart.Überweisung) xml += PaymentInstructionInformationCCT();
            else xml += PaymentInstructionInformationCDD_CDB();
            // The closing initiation element and root close the tags opened at the start; the line
            // break at depth at puts the closing root tag at the left margin.
            xml += "</" + Methode + ">" +
                   EscapesequenzErstellen(at) +
                   "</Document>";
        }

        /// <summary>
        /// Returns a line break followed by one tab per level, e.g. 3 gives CR LF and three tabs,
        /// while 0 or a negative count gives just CR LF. It only adds whitespace between tags and
        /// never touches element content.
        /// </summary>
        private string EscapesequenzErstellen(int Häufigkeit)
        {
            string emptystring = "\r\n";
            for (int i = 0; i < Häufigkeit; i++)
            {
                emptystring += "\t";
            }
            return emptystring;
        }

        /// <summary>
        /// Cuts an already escaped text to Länge characters without leaving a broken entity: after
        /// the cut, if the last &amp; has no ; after it, the text is cut again just before that
        /// &amp;. Example with Länge 10: 'AB CD &amp;amp;X' becomes 'AB CD &amp;amp', whose last
        /// &amp; sits at index 6 with no ; after it, so the result is 'AB CD '. The text must be at
        /// least Länge long or Substring throws; both callers first check for more than 140.
        /// </summary>
        private string EscapedKürzen(string Zeichenkette, int Länge)
        {
            Zeichenkette = Zeichenkette.Substring(0, Länge);
            int ampersand = Zeichenkette.LastIndexOf('&');
            if (ampersand >= 0 && Zeichenkette.IndexOf(';', ampersand) < 0) Zeichenkette = Zeichenkette.Substring(0, ampersand);
            return Zeichenkette;
        }

        /// <summary>
        /// Builds GrpHdr. MsgId is the payment's MessageID with a fixed prefix; PmtInfId and each
        /// EndToEndId reuse the same MessageID, so a single value ties the whole file together.
        /// </summary>
        private string GroupHeaderErstellen()
        {
            // The creation time is read through the database connection. The format writes the
            // date and time with a fixed T and a literal trailing Z under the invariant culture;
            // no conversion to UTC happens here.
            DateTime Creationdate = dbConn.GetDateTime(false);
            string CreationDate = Creationdate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            return
                "<" + "GrpHdr" + ">" +
                    EscapesequenzErstellen(at + 3) +
                    "<MsgId>Message-ID-" + aktzahlung.MessageID + "</MsgId>" + "<CreDtTm>" + CreationDate + "</CreDtTm>" +
                    EscapesequenzErstellen(at + 3) +
                    "<NbOfTxs>" + zahlungspositionen.Count.ToString() + "</NbOfTxs>" +
                    EscapesequenzErstellen(at + 3) +
                    "<CtrlSum>" + WindowsControlLibrary.Misc.FMath.Round(aktzahlung.GesamtBetrag).ToString().Replace(",", ".") + "</CtrlSum>" +
                    EscapesequenzErstellen(at + 3) +
                    "<InitgPty>" +
                      EscapesequenzErstellen(at + 4) +
                      "<Nm>" + name + "</Nm>" +
                    EscapesequenzErstellen(at + 3) +
                    "</InitgPty>" +
                EscapesequenzErstellen(at + 2) +
                "</" + "GrpHdr" + ">" +
                EscapesequenzErstellen(at + 2);
        }

        /// <summary>
        /// Checks an IBAN after the caller has stripped spaces. A null or empty value, or one that
        /// fails the pattern, shows a warning, clears allesok and throws ApplicationException,
        /// which ends the whole build. The pattern requires two capital letters, two digits and 1
        /// to 30 letters or digits, so an IBAN starting with lowercase country letters is refused.
        /// </summary>
        void ibanprüfen(string Iban)
        {
            if (string.IsNullOrEmpty(Iban))
            {
                Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Eine IBAN ist leer. Der Vorgang wird abgebrochen."), WindowsControlLibrary.Globalization.Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                allesok = false;
                throw new ApplicationException();
            }
            Regex pattern = new Regex("^([A-Z]{2,2}[0-9]{2,2}[a-zA-Z0-9]{1,30})+$");
            if (!pattern.IsMatch(Iban))
            {
                Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die IBAN {0} besitzt das falsche Format. Der Vorgang wird abgebrochen.", Iban), WindowsControlLibrary.Globalization.Sprachtools.S_Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                allesok = false;
                throw new ApplicationException();
            }
        }

        /// <summary>
        /// Writes one credit transfer block in which the firm is the debtor paying from
        /// aktzahlung's account and each position is a creditor receiving an amount. The text is
        /// built in a local string and returned, so ErstelleXML appends it only when it is
        /// complete.
        /// </summary>
        private string PaymentInstructionInformationCCT()
        {
            // XmlConvert with the yyyy-MM-dd format writes only the date part of the due date as
            // the requested execution date.
            string ExecDate = System.Xml.XmlConvert.ToString(aktzahlung.DatumFällig.Datum, "yyyy-MM-dd");
            string Payment = "<" + "PmtInf" + ">" +
                                EscapesequenzErstellen(at + 3) +
                                "<PmtInfId>Payment-Information-ID-" + aktzahlung.MessageID + "</PmtInfId>" + EscapesequenzErstellen(at + 3) +
                                "<PmtMtd>" + MethodeÜberweisung + "</PmtMtd>" + EscapesequenzErstellen(at + 3) +
                                "<BtchBookg>false</BtchBookg>" + EscapesequenzErstellen(at + 3) +
                                "<NbOfTxs>" + zahlungspositionen.Count.ToString() + "</NbOfTxs>" + EscapesequenzErstellen(at + 3) +
                                "<CtrlSum>" + WindowsControlLibrary.Misc.FMath.Round(aktzahlung.GesamtBetrag).ToString().Replace(",", ".") + "</CtrlSum>" + EscapesequenzErstellen(at + 3) +
                                "<PmtTpInf>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<SvcLvl>" + EscapesequenzErstellen(at + 5) +
                                        "<Cd>SEPA</Cd>" + EscapesequenzErstellen(at + 4) +
                                    "</SvcLvl>" + EscapesequenzErstellen(at + 3) +
                                "</PmtTpInf>" + EscapesequenzErstellen(at + 3) +
                                "<ReqdExctnDt>" + ExecDate + "</ReqdExctnDt>" + EscapesequenzErstellen(at + 3) +
                                "<Dbtr>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<Nm>" + name + "</Nm>" + EscapesequenzErstellen(at + 3) +
                                "</Dbtr>" +
                                EscapesequenzErstellen(at + 3) +
                                "<DbtrAcct>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<Id>" + EscapesequenzErstellen(at + 5);
            // Spaces are removed before the check, so an IBAN entered in groups of four still
            // passes the pattern.
            string dbtriban = aktzahlung.IBAN.Replace(" ", "");
            ibanprüfen(dbtriban);
            Payment += "<IBAN>" + dbtriban + "</IBAN>" + EscapesequenzErstellen(at + 4) + "</Id>" + EscapesequenzErstellen(at + 3) + "</DbtrAcct>" + EscapesequenzErstellen(at + 3) +
                                "<DbtrAgt>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<FinInstnId>" +
                                        EscapesequenzErstellen(at + 5);
            // FinInstnId is always written, holding either the BIC or an Othr/Id of NOTPROVIDED
            // when no BIC is stored for the payment.
            if (!String.IsNullOrEmpty(aktzahlung.SWIFT))
            {
                Payment +=
                                            "<BIC>" + aktzahlung.SWIFT + "</BIC>";
            }
            else
            {
                Payment +=
                                            "<Othr>" +
                                                EscapesequenzErstellen(at + 6) +
                                                "<Id>NOTPROVIDED</Id>" +
                                            EscapesequenzErstellen(at + 5) +
                                            "</Othr>";
            }

            // Closes the debtor agent and adds the charge bearer SLEV once for the whole block,
            // before the first transaction.
            Payment +=
                                        EscapesequenzErstellen(at + 4) +
                                    "</FinInstnId>" +
                                EscapesequenzErstellen(at + 3) +
                                "</DbtrAgt>" +
                                EscapesequenzErstellen(at + 3) +
                                "<ChrgBr>SLEV</ChrgBr>" +
                                EscapesequenzErstellen(at + 3);
            // Numbers positions from 1 for the EndToEndId, e.g. MessageID 42 and the third
            // position give MsgID42ZpID3.
            int zpnr = 0;
            foreach (Zahlungsposition aktzahlungsposition in zahlungspositionen)
            {
                zpnr += 1;
                // The four reference lines are joined with single spaces and cleaned as one text,
                // so a forbidden character in any line opens a dialog showing all four lines
                // together.
                string vzweck = ZeichenXMLSEPAFormartieren(aktzahlungsposition.VZweck1 + " " + aktzahlungsposition.VZweck2 + " " + aktzahlungsposition.VZweck3 + " " + aktzahlungsposition.VZweck4);
                string cdtrnm = ZeichenXMLSEPAFormartieren(aktzahlungsposition.Kontoinhaber);
                if (cdtrnm.Length > 70) cdtrnm = cdtrnm.Substring(0, 70);
                // 140 is the cap for unstructured remittance text. The cut happens after escaping
                // and stops before an entity that would be split.
                if (vzweck.Length > 140) vzweck = EscapedKürzen(vzweck, 140);
                // A length of exactly 3 means all four parts were empty. The user is asked for a
                // reference, labelled with the name and amount. The entered text is cleaned,
                // escaped and cut like the reference fields.
                if (vzweck.Length == 3)
                {
                    try
                    {
                        // The prompt combines the cleaned holder name, a translated connecting
                        // phrase and the amount, so the user can tell which position needs a text.
                        // Any exception from the dialog clears allesok and is rethrown, ending the
                        // build.
                        vzweck = ZeichenXMLSEPAFormartieren(Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz.ShowZeichenkettenDialog(cdtrnm + WindowsControlLibrary.Globalization.Sprachtools.Translate(" mit dem Betrag ") + aktzahlungsposition.Betrag.ToString()));
                        if (vzweck.Length > 140) vzweck = EscapedKürzen(vzweck, 140);
                    }
                    catch (Exception ex)
                    {
                        allesok = false;
                        throw ex;
                    }
                }
                // Each position becomes one CdtTrfTxInf with its id, the amount with the currency
                // fixed to EUR and formatted like CtrlSum, an optional creditor agent, the
                // creditor, the account and the remittance text.
                Payment +=
                                "<CdtTrfTxInf>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<PmtId>" +
                                        EscapesequenzErstellen(at + 5) +
                                        "<EndToEndId>MsgID" + aktzahlung.MessageID + "ZpID" + zpnr.ToString() + "</EndToEndId>" + EscapesequenzErstellen(at + 4) + "</PmtId>" + EscapesequenzErstellen(at + 4) +
                                    "<Amt>" + EscapesequenzErstellen(at + 5) +
                                        "<InstdAmt Ccy=\"EUR\">" + WindowsControlLibrary.Misc.FMath.Round(aktzahlungsposition.Betrag).ToString().Replace(",", ".") + "</InstdAmt>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "</Amt>" +
                                    EscapesequenzErstellen(at + 4);

                // The creditor agent element is left out entirely when the position has no BIC,
                // unlike the debtor agent above, which falls back to NOTPROVIDED.
                if (!String.IsNullOrEmpty(aktzahlungsposition.SWIFT))
                {
                    Payment +=
                                    "<CdtrAgt>" + EscapesequenzErstellen(at + 5) +
                                        "<FinInstnId>" + EscapesequenzErstellen(at + 6) +
                                            "<BIC>" + aktzahlungsposition.SWIFT + "</BIC>" +
                                        EscapesequenzErstellen(at + 5) +
                                        "</FinInstnId>" +
                                EscapesequenzErstellen(at + 4) +
                                    "</CdtrAgt>" + EscapesequenzErstellen(at + 4);
                }
                string cdtriban = aktzahlungsposition.IBAN.Replace(" ", "");
                Payment +=
                                    "<Cdtr>" + EscapesequenzErstellen(at + 5) +
                                        "<Nm>" + cdtrnm + "</Nm>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "</Cdtr>" + EscapesequenzErstellen(at + 4) +
                                    "<CdtrAcct>" + EscapesequenzErstellen(at + 5) +
                                    "<Id>" + EscapesequenzErstellen(at + 6);
                // Checked while the position is being written, so a bad IBAN in a later position
                // aborts the file even after earlier positions were appended.
                ibanprüfen(cdtriban);
                Payment +=
                                            "<IBAN>" + cdtriban + "</IBAN>" +
                                        EscapesequenzErstellen(at + 5) +
                                        "</Id>" + EscapesequenzErstellen(at + 4) +
                                        "</CdtrAcct>" + EscapesequenzErstellen(at + 4) +
                                    "<RmtInf>" + EscapesequenzErstellen(at + 5) +
                                    "<Ustrd>" + vzweck + "</Ustrd>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "</RmtInf>" + EscapesequenzErstellen(at + 3) +
                                "</CdtTrfTxInf>" +
                                EscapesequenzErstellen(at + 3);
            }
            // Closes the single payment block after the last position; with an empty list the
            // block holds only its header part and NbOfTxs is 0.
            Payment +=
            "</PmtInf>" +
            EscapesequenzErstellen(at + 2);
            return Payment;
        }

        /// <summary>
        /// Writes one direct debit block for both CORE and B2B debits: the firm is the creditor
        /// collecting into aktzahlung's account, and each position is a debtor. The collection date
        /// is the payment's due date, and SeqTp comes from the constructor's mapping.
        /// </summary>
        private string PaymentInstructionInformationCDD_CDB()
        {
            string ExecDate = System.Xml.XmlConvert.ToString(aktzahlung.DatumFällig.Datum, "yyyy-MM-dd");
            string Payment = "<" + "PmtInf" + ">" +
                                EscapesequenzErstellen(at + 3) +
                                "<PmtInfId>Payment-Information-ID-" + aktzahlung.MessageID + "</PmtInfId>" + EscapesequenzErstellen(at + 3) +
                                "<PmtMtd>" + MethodeLastschrift + "</PmtMtd>" + EscapesequenzErstellen(at + 3) +
                                "<BtchBookg>false</BtchBookg>" + EscapesequenzErstellen(at + 3) +
                                "<NbOfTxs>" + zahlungspositionen.Count.ToString() + "</NbOfTxs>" + EscapesequenzErstellen(at + 3) +
                                "<CtrlSum>" + WindowsControlLibrary.Misc.FMath.Round(aktzahlung.GesamtBetrag).ToString().Replace(",", ".") + "</CtrlSum>" + EscapesequenzErstellen(at + 3) +
                                "<PmtTpInf>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<SvcLvl>" + EscapesequenzErstellen(at + 5) +
                                        "<Cd>SEPA</Cd>" + EscapesequenzErstellen(at + 4) +
                                    "</SvcLvl>" + EscapesequenzErstellen(at + 4) +
                                    "<LclInstrm>" + EscapesequenzErstellen(at + 5) +
                                        "<Cd>" + (Sepazahlung == SEPAZahlungsart.Basislastschrift ? "CORE" : "B2B") + "</Cd>" + EscapesequenzErstellen(at + 4) +
                                    "</LclInstrm>" + EscapesequenzErstellen(at + 4) +
                                    "<SeqTp>" + Sequenztyp + "</SeqTp>" + EscapesequenzErstellen(at + 3) +
                                "</PmtTpInf>" + EscapesequenzErstellen(at + 3) +
                                "<ReqdColltnDt>" + ExecDate + "</ReqdColltnDt>" + EscapesequenzErstellen(at + 3) +
                                "<Cdtr>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<Nm>" + name + "</Nm>" + EscapesequenzErstellen(at + 3) +
                                "</Cdtr>" +
                                EscapesequenzErstellen(at + 3) +
                                "<CdtrAcct>" +
                                    EscapesequenzErstellen(at + 4) +
                                    "<Id>" + EscapesequenzErstellen(at + 5);
            // In a debit file the payment's own account is the creditor account; it is stripped of
            // spaces and checked like every debtor IBAN below.
            string cdtriban = aktzahlung.IBAN.Replace(" ", "");
            ibanprüfen(cdtriban);
            Payment +=
                                        "<IBAN>" + cdtriban + "</IBAN>" +
                                        EscapesequenzErstellen(at + 4) +
                                        "</Id>" + EscapesequenzErstellen(at + 3) +
                                        "</CdtrAcct>" +
                                         EscapesequenzErstellen(at + 3) +
                                        "<CdtrAgt>" +
                                            EscapesequenzErstellen(at + 4) +
                                            "<FinInstnId>" +
                                                EscapesequenzErstellen(at + 5);
            // As in transfers, the firm's agent falls back to an Othr/Id of NOTPROVIDED when no
            // BIC is stored.
            if (!String.IsNullOrEmpty(aktzahlung.SWIFT))
            {
                Payment +=
                                            "<BIC>" + aktzahlung.SWIFT + "</BIC>";
            }
            else
            {
                Payment +=
                                            "<Othr>" +
                                                EscapesequenzErstellen(at + 6) +
                                                "<Id>NOTPROVIDED</Id>" +
                                            EscapesequenzErstellen(at + 5) +
                                            "</Othr>";
            }

            // The creditor scheme identification is taken from the current client's GläubigerID
            // and written as it is, without the character cleaning applied to names and
            // references.
            Payment +=
                                        EscapesequenzErstellen(at + 4) +
                                    "</FinInstnId>" +
                                EscapesequenzErstellen(at + 3) +
                            "</CdtrAgt>" +
                            EscapesequenzErstellen(at + 3) +
                            "<ChrgBr>SLEV</ChrgBr>" + EscapesequenzErstellen(at + 3) +
                            "<CdtrSchmeId>" +
                                EscapesequenzErstellen(at + 4) +
                                "<Id>" + EscapesequenzErstellen(at + 5) +
                                    "<PrvtId>" + EscapesequenzErstellen(at + 6) +
                                        "<Othr>" + EscapesequenzErstellen(at + 7) +
                                            "<Id>" + WindowsControlLibrary.Mandanten.Mandant.Current.GläubigerID + "</Id>" + EscapesequenzErstellen(at + 7) +
                                            "<SchmeNm>" + EscapesequenzErstellen(at + 8) +
                                                "<Prtry>SEPA</Prtry>" +
                                            EscapesequenzErstellen(at + 7) +
                                            "</SchmeNm>" +
                                       EscapesequenzErstellen(at + 6) +
                                        "</Othr>" +
                                     EscapesequenzErstellen(at + 5) +
                                     "</PrvtId>" +
                                 EscapesequenzErstellen(at + 4) +
                                 "</Id>" +
                             EscapesequenzErstellen(at + 3) +
                          "</CdtrSchmeId>" +
                          EscapesequenzErstellen(at + 3);
            // Numbers positions from 1 for the EndToEndId, exactly as in the transfer loop.
            int zpnr = 0;
            foreach (Zahlungsposition aktzahlungsposition in zahlungspositionen)
            {
                zpnr += 1;
                // Here the debtor name is cleaned before the reference, so its dialogs appear
                // first, the reverse of the order in the transfer loop.
                string dbtrnm = ZeichenXMLSEPAFormartieren(aktzahlungsposition.Kontoinhaber);
                if (dbtrnm.Length > 70) dbtrnm = dbtrnm.Substring(0, 70);
                string vzweck = ZeichenXMLSEPAFormartieren(aktzahlungsposition.VZweck1 + " " + aktzahlungsposition.VZweck2 + " " + aktzahlungsposition.VZweck3 + " " + aktzahlungsposition.VZweck4);
                if (vzweck.Length > 140) vzweck = EscapedKürzen(vzweck, 140);
                if (vzweck.Length == 3)
                {
                    try
                    {
                        vzweck = ZeichenXMLSEPAFormartieren(Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz.ShowZeichenkettenDialog(dbtrnm + WindowsControlLibrary.Globalization.Sprachtools.Translate(" mit dem Betrag ") + aktzahlungsposition.Betrag.ToString()));
                        if (vzweck.Length > 140) vzweck = EscapedKürzen(vzweck, 140);
                    }
                    catch (Exception ex)
                    {
                        allesok = false;
                        throw ex;
                    }
                }
                // The mandate id is derived from the cleaned reference text: it is cut to 35
                // characters first and then spaces are removed, so the result can be shorter than
                // 35, e.g. 'Mandat 12 Miete' becomes 'Mandat12Miete'.
                string mndtid = vzweck;
                if (mndtid.Length > 35) mndtid = mndtid.Substring(0, 35);
                mndtid = mndtid.Replace(" ", "");
                // The signature date comes from the SEPA mandate of the holder's business partner,
                // so every position needs that partner and mandate set.
                string DtOfSgntr = System.Xml.XmlConvert.ToString(aktzahlungsposition.KontoinhaberGeschäftspartner.Sepamandat.DatumUnterschrift.Datum, "yyyy-MM-dd");
                // Unlike a transfer, InstdAmt sits directly inside DrctDbtTxInf without an Amt
                // wrapper, and the mandate block always states AmdmntInd false.
                Payment +=
                            "<DrctDbtTxInf>" +
                                EscapesequenzErstellen(at + 4) +
                                "<PmtId>" +
                                    EscapesequenzErstellen(at + 5) +
                                    "<EndToEndId>MsgID" + aktzahlung.MessageID + "ZpID" + zpnr.ToString() + "</EndToEndId>" + EscapesequenzErstellen(at + 4) + "</PmtId>" + EscapesequenzErstellen(at + 4) +
                                "<InstdAmt Ccy=\"EUR\">" + WindowsControlLibrary.Misc.FMath.Round(aktzahlungsposition.Betrag).ToString().Replace(",", ".") + "</InstdAmt>" +
                                EscapesequenzErstellen(at + 4) +
                                "<DrctDbtTx>" +
                                    EscapesequenzErstellen(at + 5) +
                                    "<MndtRltdInf>" + EscapesequenzErstellen(at + 6) +
                                        "<MndtId>" + mndtid + "</MndtId>" + EscapesequenzErstellen(at + 6) +
                                        "<DtOfSgntr>" + DtOfSgntr + "</DtOfSgntr>" + EscapesequenzErstellen(at + 6) +
                                        "<AmdmntInd>false</AmdmntInd>" +
                                    EscapesequenzErstellen(at + 5) +
                                    "</MndtRltdInf>" +
                                EscapesequenzErstellen(at + 4) +
                                "</DrctDbtTx>" +
                                EscapesequenzErstellen(at + 4) +
                                "<DbtrAgt>" +
                                    EscapesequenzErstellen(at + 5) +
                                    "<FinInstnId>" +
                                       EscapesequenzErstellen(at + 6);
                // The debtor agent always has FinInstnId, holding the position's BIC or an Othr/Id
                // of NOTPROVIDED.
                if (!String.IsNullOrEmpty(aktzahlungsposition.SWIFT))
                {
                    Payment +=
                                            "<BIC>" + aktzahlungsposition.SWIFT + "</BIC>";
                }
                else
                {
                    Payment +=
                                            "<Othr>" +
                                                EscapesequenzErstellen(at + 7) +
                                                "<Id>NOTPROVIDED</Id>" +
                                            EscapesequenzErstellen(at + 6) +
                                            "</Othr>";
                }

                Payment +=
                                        EscapesequenzErstellen(at + 5) +
                                    "</FinInstnId>" +
                                EscapesequenzErstellen(at + 4) +
                                "</DbtrAgt>" +
                                EscapesequenzErstellen(at + 4) +
                                "<Dbtr>" +
                                    EscapesequenzErstellen(at + 5) +
                                    "<Nm>" + dbtrnm + "</Nm>" +
                                EscapesequenzErstellen(at + 4) +
                                "</Dbtr>" +
                                EscapesequenzErstellen(at + 4) +
                                "<DbtrAcct>" +
                                    EscapesequenzErstellen(at + 5) +
                                        "<Id>" + EscapesequenzErstellen(at + 6);
                string dbtriban = aktzahlungsposition.IBAN.Replace(" ", "");
                // The debtor IBAN is checked before it is appended; a failure aborts the whole
                // build.
                ibanprüfen(dbtriban);
                Payment += "<IBAN>" + dbtriban + "</IBAN>" + EscapesequenzErstellen(at + 5) + "</Id>" + EscapesequenzErstellen(at + 4) + "</DbtrAcct>" + EscapesequenzErstellen(at + 4) + "<RmtInf>" + EscapesequenzErstellen(at + 5) +
                                    "<Ustrd>" + vzweck + "</Ustrd>" +
                                EscapesequenzErstellen(at + 4) +
                                "</RmtInf>" +
                                EscapesequenzErstellen(at + 3) +
                            "</DrctDbtTxInf>" +
                    EscapesequenzErstellen(at + 3);
            }
            // Closes the single debit block after the last position, leaving the indentation the
            // closing tags in ErstelleXML expect.
            Payment +=
            "</PmtInf>" +
            EscapesequenzErstellen(at + 2);
            return Payment;
        }

        /// <summary>
        /// Turns free text into a value fit for the SEPA file: accented letters are transliterated,
        /// each listed forbidden character triggers an edit dialog, tabs are dropped, anything
        /// still outside pattern triggers one more dialog, and the result is XML escaped. Null or
        /// empty input is returned as it is, with no dialog and no escaping. German umlauts and ß
        /// are kept, because pattern allows them.
        /// </summary>
        private string ZeichenXMLSEPAFormartieren(string Zeichenkette)
        {
            if (!string.IsNullOrEmpty(Zeichenkette))
            {
                // Transliteration runs first, so these letters never reach a dialog; æ, ø and
                // their capitals become two letters, e.g. ø becomes oe.
                Zeichenkette = Zeichenkette.Replace("æ", "ae");
                Zeichenkette = Zeichenkette.Replace("á", "a");
                Zeichenkette = Zeichenkette.Replace("à", "a");
                Zeichenkette = Zeichenkette.Replace("â", "a");
                Zeichenkette = Zeichenkette.Replace("å", "a");
                Zeichenkette = Zeichenkette.Replace("ã", "a");
                Zeichenkette = Zeichenkette.Replace("ç", "c");
                Zeichenkette = Zeichenkette.Replace("é", "e");
                Zeichenkette = Zeichenkette.Replace("è", "e");
                Zeichenkette = Zeichenkette.Replace("ê", "e");
                Zeichenkette = Zeichenkette.Replace("ë", "e");
                Zeichenkette = Zeichenkette.Replace("í", "i");
                Zeichenkette = Zeichenkette.Replace("ì", "i");
                Zeichenkette = Zeichenkette.Replace("ï", "i");
                Zeichenkette = Zeichenkette.Replace("î", "i");
                Zeichenkette = Zeichenkette.Replace("ñ", "n");
                Zeichenkette = Zeichenkette.Replace("ó", "o");
                Zeichenkette = Zeichenkette.Replace("ò", "o");
                Zeichenkette = Zeichenkette.Replace("ô", "o");
                Zeichenkette = Zeichenkette.Replace("õ", "o");
                Zeichenkette = Zeichenkette.Replace("ø", "oe");
                Zeichenkette = Zeichenkette.Replace("ú", "u");
                Zeichenkette = Zeichenkette.Replace("ù", "u");
                Zeichenkette = Zeichenkette.Replace("û", "u");
                Zeichenkette = Zeichenkette.Replace("ÿ", "y");
                Zeichenkette = Zeichenkette.Replace("ý", "y");
                Zeichenkette = Zeichenkette.Replace("Æ", "Ae");
                Zeichenkette = Zeichenkette.Replace("À", "A");
                Zeichenkette = Zeichenkette.Replace("Á", "A");
                Zeichenkette = Zeichenkette.Replace("Â", "A");
                Zeichenkette = Zeichenkette.Replace("Å", "A");
                Zeichenkette = Zeichenkette.Replace("Ã", "A");
                Zeichenkette = Zeichenkette.Replace("Ç", "C");
                Zeichenkette = Zeichenkette.Replace("È", "E");
                Zeichenkette = Zeichenkette.Replace("É", "E");
                Zeichenkette = Zeichenkette.Replace("Ë", "E");
                Zeichenkette = Zeichenkette.Replace("Ê", "E");
                Zeichenkette = Zeichenkette.Replace("Ì", "I");
                Zeichenkette = Zeichenkette.Replace("Í", "I");
                Zeichenkette = Zeichenkette.Replace("Î", "I");
                Zeichenkette = Zeichenkette.Replace("Ï", "I");
                Zeichenkette = Zeichenkette.Replace("Ñ", "N");
                Zeichenkette = Zeichenkette.Replace("Ò", "O");
                Zeichenkette = Zeichenkette.Replace("Ó", "O");
                Zeichenkette = Zeichenkette.Replace("Ô", "O");
                Zeichenkette = Zeichenkette.Replace("Õ", "O");
                Zeichenkette = Zeichenkette.Replace("Ø", "Oe");
                Zeichenkette = Zeichenkette.Replace("Ù", "U");
                Zeichenkette = Zeichenkette.Replace("Ú", "U");
                Zeichenkette = Zeichenkette.Replace("Û", "U");
                Zeichenkette = Zeichenkette.Replace("Ý", "Y");
                //ungültigen Zeichenketten
                Zeichenkette = zeichenkettendialog(Zeichenkette, "^");
                // Each call opens a dialog only if its character occurs, so the order of these
                // calls decides which dialog the user sees first.
                Zeichenkette = zeichenkettendialog(Zeichenkette, "°");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "§");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "*");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "$");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "%");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "[");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "]");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "=");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "{");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "}");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "\\");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "~");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "#");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "_");
                Zeichenkette = zeichenkettendialog(Zeichenkette, ";");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "@");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "|");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "²");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "³");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "!");
                Zeichenkette = zeichenkettendialog(Zeichenkette, "€");
                // Tabs are removed without asking.
                Zeichenkette = Zeichenkette.Replace("\t", "");
                // Catches characters that are neither listed above nor allowed by pattern, such as
                // <. The empty Sonderzeichen makes zeichenkettendialog ask unconditionally.
                if (!pattern.IsMatch(Zeichenkette))
                {
                    Zeichenkette = zeichenkettendialog(Zeichenkette, "");
                }
                // Escaping comes last because ; is on the forbidden list and entities such as
                // &amp; contain it. The space-to-period range in pattern lets & and the double
                // quote through, and the apostrophe is allowed too, so here 'A&B' becomes
                // 'A&amp;B' and the text can grow longer.
                Zeichenkette = System.Security.SecurityElement.Escape(Zeichenkette);
            }
            return Zeichenkette;
        }

        /// <summary>
        /// Asks the user to edit a text that contains Sonderzeichen, or always when Sonderzeichen
        /// is empty. If the edited text still holds the character, or in the empty case still fails
        /// pattern, the full cleaning in ZeichenXMLSEPAFormartieren runs again on it, which can
        /// open further dialogs until the text passes. A text without the character comes back
        /// unchanged.
        /// </summary>
        private string zeichenkettendialog(string Zeichenkette, string Sonderzeichen)
        {
            string emptystring = Zeichenkette;
            // IndexOf with an empty string returns 0, so the empty case already passes the first
            // test.
            if (emptystring.IndexOf(Sonderzeichen) >= 0 || string.IsNullOrEmpty(Sonderzeichen))
            {
                try
                {
                    // Any exception from the dialog clears allesok and is rethrown, so it ends the
                    // whole build.
                    emptystring = Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz.ShowZeichenkettenDialog(emptystring, Sonderzeichen);
                }
                catch (Exception ex)
                {
                    allesok = false;
                    throw ex;
                }
                // The answer is tested again, so a result that still holds the character goes back
                // through the full cleaning.
                if (emptystring.IndexOf(Sonderzeichen) >= 0 || string.IsNullOrEmpty(Sonderzeichen))
                {
                    if (string.IsNullOrEmpty(Sonderzeichen))
                    {
                        // In the empty case the full cleaning runs again only if the answer still
                        // fails pattern; an answer that passes is returned as it is.
                        if (!pattern.IsMatch(emptystring))
                        {
                            emptystring = ZeichenXMLSEPAFormartieren(emptystring);
                        }
                    }
                    else
                    {
                        emptystring = ZeichenXMLSEPAFormartieren(emptystring);
                    }
                }
            }
            return emptystring;
        }
    }
}
