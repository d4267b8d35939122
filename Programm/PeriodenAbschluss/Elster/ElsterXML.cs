/*
 * Builds ELSTER filing documents for VAT advance returns, annual VAT returns, recapitulative
 * statements and the three steps of fetching tax notices, and saves each result as a numbered XML
 * file. Each constructor stores the return object, tax number, test and signing flags, target
 * directory and base path, then calls ErstelleXMLDatei, so the whole build runs inside the
 * constructor. ErstelleXMLDatei reads the company data from Mandant.Current and concatenates a
 * header and a type-specific payload into xml. It then hands that payload to the ERiC library for
 * the transfer header, validates the result and writes it to disk. Callers read the outcome from
 * public fields such as rc, fehlertext, elsterxml and pathkomplett, and the public static helpers
 * split replies into blocks or convert strings between encodings.
 */
using DatabaseLibrary;
using Daten;
using FiBuModul.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;

namespace PeriodenAbschluss.Elster
{
    using BaseEnum = WindowsControlLibrary.Base.EnumWrapper;

    /// <summary>
    /// An instance builds at most one document, and it does so from its constructor. The state
    /// lives in fields that are set step by step: the constructor sets the filing type,
    /// ErstelleXMLDatei fills the address parts, and the payload builders read both. For this
    /// reason, the payload methods only work after ErstelleXMLDatei has prepared those fields.
    /// </summary>
    public class ElsterXML
    {
        /// <summary>
        /// Kept next to dbConn. Only the connection taken from it is used further on in this class.
        /// </summary>
        private User user = null;
        /// <summary>
        /// Used by NutzdatenUStE to get the creation timestamp and by NutzdatenZMDO to run the
        /// per-VAT-id turnover queries.
        /// </summary>
        private DbConnection dbConn = null;

        /// <summary>
        /// Exactly one of UStVA, UStE and ZMeldung is set by each constructor. ErstelleXMLDatei
        /// tests them in the order UStVA, UStE, ZMeldung to choose verfahren, datenart and the
        /// payload builder. UStVA is public and is also read by EXML.
        /// </summary>
        public Umsatzsteuer.UStVoranmeldung UStVA = null;
        private Umsatzsteuer.UStErklärung UStE = null;
        private Umsatzsteuer.ZMeldung ZMeldung = null;
        /// <summary>
        /// Stays keineAbholung for ordinary filings. Only the notice constructor sets one of the
        /// three fetch steps, and that switches ErstelleXMLDatei to the Datenabholung procedure.
        /// </summary>
        public Abholungsschritt nutzdaten = Abholungsschritt.keineAbholung;
        /// <summary>
        /// Set only by the annual-return constructor. In NutzdatenUStE it decides whether the
        /// Rueckuebermittlung element asks for the notice to be sent back ("ja") or not ("nein").
        /// </summary>
        private bool bescheid = false;
        /// <summary>
        /// Filled by anfrageantwortidsextrahieren. ErstelleXMLDatei writes one numbered
        /// Nutzdatenblock per entry, in list order, and duplicates are kept as separate blocks.
        /// </summary>
        public List<string> idliste = new List<string>();
        /// <summary>
        /// When true, vorgang becomes "send-Auth". When false, it becomes "send-NoSig", the public
        /// key is cleared before wrapping, position 3000013 is dropped from annual returns, and the
        /// notice payload carries the fingerprint.
        /// </summary>
        public bool zertifizierung = true;

        /// <summary>
        /// The values follow the order in which the notice steps are used: first a request, then
        /// fetching the ids from that request's reply, then confirming their receipt.
        /// </summary>
        public enum Abholungsschritt
        {
            keineAbholung = 0,
            Anfrage = 1,
            Abholung = 2,
            Bestätigung = 3
        }

        /// <summary>
        /// Holds the path of the reply file from the previous step. XPathDocument loads it as a
        /// file, so it must name an XML file and not a folder.
        /// </summary>
        public string anfrageantwortverzeichnis = "";
        /// <summary>
        /// Reset and then counted up by Nutzdatenblöckeextrahieren. It ends up equal to the number
        /// of blocks that the method returns.
        /// </summary>
        public int anzahl = 0;
        /// <summary>
        /// datenart is chosen in ErstelleXMLDatei and passed to EricCreateTH. datenartversion is
        /// set by each constructor and passed to EricCheckXML, for example "UStVA_2024" for a 2024
        /// advance return.
        /// </summary>
        public string datenart = "";
        public string datenartversion = "";
        /// <summary>
        /// datenlieferant is built from the XML-escaped fields and goes into the DatenLieferant
        /// header element. datenlieferantformatiert is built from the raw company data and is
        /// passed to EricCreateTH.
        /// </summary>
        public string datenlieferant = "";
        public string datenlieferantformatiert = "";
        /// <summary>
        /// Receives the complete document as returned by EricCreateTH, transfer header included.
        /// This exact text is both validated and written to disk.
        /// </summary>
        public string elsterxml = "";
        private string Email = string.Empty;
        /// <summary>
        /// Stays empty unless validation fails. In that case it holds the library's validation
        /// message followed by the full document.
        /// </summary>
        public string fehlertext = "";
        /// <summary>
        /// Set only by the notice constructor. When it is not empty, it turns signing off.
        /// </summary>
        public string fingerprint = "";
        private string Hausnummer = string.Empty;
        private string Hausnummerzusatz = string.Empty;
        /// <summary>
        /// Set to a fixed value in ErstelleXMLDatei and passed to EricCreateTH.
        /// </summary>
        public string herstellerid = "";
        /// <summary>
        /// Set by NutzdatenBescheid from UStE.Jahr and used as veranlagungsjahr in the request
        /// element.
        /// </summary>
        public string jahr = "";
        private string Land = string.Empty;
        private string Name = string.Empty;
        private string Ort = string.Empty;
        private string PLZ = string.Empty;
        public string publickey = "";
        private string Staat = string.Empty;
        private string Strasse = string.Empty;
        /// <summary>
        /// Keeps the escaped street before it is split into street, house number and suffix. The
        /// annual return and the advance return write this full form, while the ZMDO payload uses
        /// the split Strasse.
        /// </summary>
        private string StrasseUSt = string.Empty;
        private string Telefon = string.Empty;
        /// <summary>
        /// Passed to EricCreateTH. Each constructor sets it from its Btestmerker flag.
        /// </summary>
        public string testmerker = "";
        /// <summary>
        /// The escaped e-mail address used in the Rueckuebermittlung element of the annual return.
        /// This is separate from Email, which comes from the company data.
        /// </summary>
        public string UStEEmail = string.Empty;
        public string verfahren = "";
        public string versionclient = "";
        /// <summary>
        /// The application version joined with dots. It is written as ProduktVersion in every
        /// NutzdatenHeader.
        /// </summary>
        public string versionsnummer;
        /// <summary>
        /// The subfolder names already end with a backslash, and they are appended to
        /// ElsterEinrichtung.ElsterPath by plain concatenation. A file name can then be added to
        /// verzeichnis directly.
        /// </summary>
        public string verzeichnis = "";
        public string verzeichnisBescheid = @"UStBescheide\";
        public string verzeichnisUStE = @"UStErklärung\";
        public string verzeichnisUStVA = @"UStVA\";
        public string verzeichnisZMDO = @"ZMDO\";
        public string vorgang = "";
        /// <summary>
        /// The unwrapped payload string. Each builder appends to it with +=, and only after it is
        /// complete is it encoded and passed to EricCreateTH.
        /// </summary>
        public string xml = "";
        /// <summary>
        /// The base tab depth for the generated XML. It is set to 2 in ErstelleXMLDatei before any
        /// builder runs.
        /// </summary>
        int at;
        /// <summary>
        /// A public field rather than a local. After a successful save it holds the suffix number
        /// of the file that was written.
        /// </summary>
        public int i;
        /// <summary>
        /// First the return code of EricCreateTH, then, if that returned 0, the return code of
        /// EricCheckXML. A value of 0 after both calls means the file was written.
        /// </summary>
        public int rc;
        /// <summary>
        /// The base file path without suffix. ErstelleXMLDatei appends "_" plus a counter and
        /// ".xml" to it, and the final name ends up in pathkomplett.
        /// </summary>
        public string path;
        public string pathkomplett;
        /// <summary>
        /// The tax number is cut to 13 characters by the constructors that take one and written
        /// into the StNr and Steuernummer elements.
        /// </summary>
        private string SteuerNrElster;
        /// <summary>
        /// Written as WIdNr only for returns from 2025 on, and only when the value is not empty.
        /// </summary>
        private string wirtschatfsid;

        /// <summary>
        /// Constructor for the recapitulative statement. It takes no tax number, and Vorgang
        /// directly sets whether the filing is signed.
        /// </summary>
        public ElsterXML(User User, Umsatzsteuer.ZMeldung Zmeldung, string SBpublickey, bool Btestmerker, bool Vorgang)
        {
            // The same value serves as validation type, and ErstelleXMLDatei also uses "ZMDO" as
            // datenart.
            datenartversion = "ZMDO";
            versionsnummer = CurrentAnwendung.Version.Format(true, '.');
            user = User;
            dbConn = user.Datenbankverbindung;
            ZMeldung = Zmeldung;

            publickey = SBpublickey;
            nutzdaten = Abholungsschritt.keineAbholung;
            verzeichnis = ElsterEinrichtung.ElsterPath + verzeichnisZMDO;

            // A non-empty test marker makes the receiver handle the filing as a test. An empty
            // marker means a live filing.
            if (Btestmerker) testmerker = "700000004"; else testmerker = "";

            zertifizierung = Vorgang;

            // The file name is made from a fixed prefix, the statement year, "_" and the quarter
            // designation. Statements for the same quarter therefore share one base path and
            // differ only in the numeric suffix.
            path = verzeichnis + ERiC_Modul.ZMDO_FILE_NAME + ZMeldung.jahr + "_" + ZMeldung.Elsterquartalbezeichnung;

            // The directory must exist before ErstelleXMLDatei opens the StreamWriter, because the
            // writer does not create missing folders.
            if (!Directory.Exists(verzeichnis))
                Directory.CreateDirectory(verzeichnis);

            // The build and the save happen here. When the constructor returns, rc, fehlertext and
            // pathkomplett already describe the result.
            ErstelleXMLDatei(nutzdaten);
        }

        /// <summary>
        /// Constructor for the VAT advance return. The year of the return selects both the
        /// validation type and, through EXML, the XML layout.
        /// </summary>
        public ElsterXML(User User, Umsatzsteuer.UStVoranmeldung UStVA, String SteuerNr, string WirtschaftsID, string SBpublickey, bool Btestmerker, bool Vorgang)
        {
            // For example, a 2024 return gives "UStVA_2024" as the type passed to EricCheckXML.
            datenartversion = "UStVA_" + UStVA.Jahr;
            versionsnummer = CurrentAnwendung.Version.Format(true, '.');
            user = User;
            dbConn = user.Datenbankverbindung;
            this.UStVA = UStVA;
            // Only the first 13 characters of the tax number are sent. Substring throws if the
            // number is shorter than 13 characters.
            SteuerNrElster = SteuerNr.Substring(0, 13);
            wirtschatfsid = WirtschaftsID;

            publickey = SBpublickey;
            nutzdaten = Abholungsschritt.keineAbholung;
            verzeichnis = ElsterEinrichtung.ElsterPath + verzeichnisUStVA;

            if (Btestmerker) testmerker = "700000004"; else testmerker = "";

            zertifizierung = Vorgang;

            // The month of the closing date is appended without zero padding. For example, year
            // 2024 with month 3 gives the suffix "20243", and with month 11 it gives "202411".
            path = verzeichnis + ERiC_Modul.UST_FILE_NAME + UStVA.Jahr + UStVA.DatumUStVAAbschluss.Datum.Month.ToString();

            if (!Directory.Exists(verzeichnis))
                Directory.CreateDirectory(verzeichnis);

            ErstelleXMLDatei(nutzdaten);
        }

        /// <summary>
        /// Constructor for the annual VAT return. Bescheidabholung asks for the notice to be sent
        /// back, and Zertifikat chooses between a signed and an unsigned filing.
        /// </summary>
        public ElsterXML(User User, Umsatzsteuer.UStErklärung UStE, String SteuerNr, string WirtschaftsID, string SBpublickey, bool Btestmerker, bool Bescheidabholung, bool Zertifikat, string Email)
        {
            // For example, year 2023 gives "USt_2023" as the validation type.
            datenartversion = "USt_" + UStE.Jahr;
            versionsnummer = CurrentAnwendung.Version.Format(true, '.');
            user = User;
            dbConn = user.Datenbankverbindung;
            this.UStE = UStE;
            SteuerNrElster = SteuerNr.Substring(0, 13);
            wirtschatfsid = WirtschaftsID;

            publickey = SBpublickey;
            zertifizierung = Zertifikat;
            nutzdaten = Abholungsschritt.keineAbholung;

            verzeichnis = ElsterEinrichtung.ElsterPath + verzeichnisUStE;

            if (Btestmerker) testmerker = "700000004"; else testmerker = "";

            // The base path depends only on the year, so repeated filings for one year go to the
            // same name with rising suffixes _0, _1 and so on.
            path = verzeichnis + ERiC_Modul.USTE_FILE_NAME + UStE.Jahr;

            if (!Directory.Exists(verzeichnis))
                Directory.CreateDirectory(verzeichnis);

            bescheid = Bescheidabholung;
            // Escaped here because NutzdatenUStE inserts UStEEmail into element text unchanged.
            UStEEmail = ZeichenXMLFormartieren(Email);

            ErstelleXMLDatei(nutzdaten);
        }

        /// <summary>
        /// Constructor for the notice steps. Abholungsschritt selects request, fetch or
        /// confirmation, and for fetch and confirmation Antwortpfad points at the reply file of the
        /// previous step.
        /// </summary>
        public ElsterXML(User User, Umsatzsteuer.UStErklärung UStE, String SteuerNr, string WirtschaftsID, string SBpublickey, bool Btestmerker, Abholungsschritt Abholungsschritt, string Antwortpfad, string Fingerabdruck)
        {
            // Every notice step uses one fixed validation type, whatever the year.
            datenartversion = "ElsterErklaerungDaten";
            versionsnummer = CurrentAnwendung.Version.Format(true, '.');
            user = User;
            dbConn = user.Datenbankverbindung;
            this.UStE = UStE;
            SteuerNrElster = SteuerNr.Substring(0, 13);
            wirtschatfsid = WirtschaftsID;

            publickey = SBpublickey;
            fingerprint = Fingerabdruck;
            // Once a fingerprint is given, the filing is sent unsigned, and NutzdatenBescheid
            // writes the fingerprint into the payload instead.
            if (fingerprint != "")
                zertifizierung = false;
            // From this point, nutzdaten is no longer keineAbholung for the three steps. That
            // makes ErstelleXMLDatei pick the Datenabholung procedure and the notice header.
            nutzdaten = Abholungsschritt;

            verzeichnis = ElsterEinrichtung.ElsterPath + verzeichnisBescheid;

            // Must be set before the id extraction below, because anfrageantwortidsextrahieren
            // reads the path from this field.
            anfrageantwortverzeichnis = Antwortpfad;

            // For fetching and confirming, the ids come from an earlier reply file. With no ids
            // the constructor returns before anything is built, so path and the XML stay empty.
            if (Abholungsschritt == Abholungsschritt.Abholung)
            {
                anfrageantwortidsextrahieren(true);

                if (idliste.Count == 0) return;
            }
            else
            {
                if (Abholungsschritt == Abholungsschritt.Bestätigung)
                {
                    anfrageantwortidsextrahieren(false);

                    if (idliste.Count == 0) return;
                }
            }

            // Set only after the early returns. A constructor that stops for lack of ids leaves
            // testmerker empty as well.
            if (Btestmerker) testmerker = "700000004"; else testmerker = "";

            // Each step gets its own file-name prefix, followed by the year. The switch only
            // covers the three fetch steps.
            switch (nutzdaten)
            {
                case Abholungsschritt.Anfrage:
                    path = verzeichnis + ERiC_Modul.USTEBescheidAnfrage_FILE_NAME + UStE.Jahr;
                    break;
                case Abholungsschritt.Abholung:
                    path = verzeichnis + ERiC_Modul.USTEBescheidAbholung_FILE_NAME + UStE.Jahr;
                    break;
                case Abholungsschritt.Bestätigung:
                    path = verzeichnis + ERiC_Modul.USTEBescheidBestätigung_FILE_NAME + UStE.Jahr;
                    break;
            }

            if (!Directory.Exists(verzeichnis))
                Directory.CreateDirectory(verzeichnis);

            ErstelleXMLDatei(nutzdaten);
        }

        /// <summary>
        /// Read by Nutzdatenheaderallgemein and NutzdatenUStVA. Both must see the same value,
        /// because the supplier data move from the header into the payload when this is true.
        /// </summary>
        private bool EXML
        {
            get
            {
                // True only for VAT advance returns from 2021 on. The other filing types always
                // use the older header with the supplier element.
                return UStVA != null && UStVA.Jahr >= 2021;
            }
        }

        /// <summary>
        /// Reads the ids from the reply at anfrageantwortverzeichnis, which must be a file path
        /// despite the name. When fetching, every ens:Id element is taken. When confirming, the id
        /// attribute of each ens:Abholung element is taken.
        /// </summary>
        private void anfrageantwortidsextrahieren(bool Abholung)
        {
            // XPathDocument loads the whole reply file. A missing or malformed file throws here,
            // before any id is collected.
            XPathDocument contentpath = new XPathDocument(anfrageantwortverzeichnis);
            XPathNavigator Nav = contentpath.CreateNavigator();
            XmlNamespaceManager NsMgr = new XmlNamespaceManager(new NameTable());
            // Elements are matched in the ELSTER namespace under the prefix ens, so a reply whose
            // elements use another namespace yields no ids.
            NsMgr.AddNamespace("ens", "http://www.elster.de/2002/XMLSchema");

            if (Abholung)
            {
                // The pattern //ens:Id matches at any depth. Each match adds its text value in
                // document order.
                XPathNodeIterator Iter = Nav.Select("//ens:Id", NsMgr);
                while (Iter.MoveNext())
                {
                    idliste.Add(Iter.Current.Value);
                }
            }
            else
            {
                // Each ens:Abholung element gives one id, cut out of its serialised OuterXml.
                XPathNodeIterator Iter = Nav.Select("//ens:Abholung", NsMgr);

                string idblock = "";

                while (Iter.MoveNext())
                {
                    idblock = Iter.Current.OuterXml;

                    // The number 14 matches the prefix "<Abholung id=\"" with no namespace prefix.
                    // OuterXml that carries an xmlns declaration or a different prefix would shift
                    // this offset.
                    idblock = idblock.Remove(0, 14);
                    // Keeps only the id attribute value. The leading 14 characters are removed
                    // first, then everything from the character before " metadaten=" to the end.
                    // This relies on the exact serialised form of the element, with id first and
                    // metadaten second, as written by NutzdatenBescheid.
                    idblock = idblock.Remove(idblock.IndexOf(" metadaten=") - 1, idblock.Length - idblock.IndexOf(" metadaten=") + 1);

                    // The ids are added in document order. That order becomes the ticket order 1,
                    // 2, 3 of the blocks built later.
                    idliste.Add(idblock);
                }
            }
        }

        /// <summary>
        /// Builds the semicolon-separated supplier string for the header. The total is meant to
        /// stay within 256 characters. The name and street parts restart the counter instead of
        /// adding to it, and any field that no longer fits ends the string at that point.
        /// </summary>
        private string DatenLieferant()
        {
            // The counter holds the length that is checked against 256. It is reset for Name,
            // Strasse, Hausnummer and Hausnummerzusatz and only adds up from PLZ on.
            int ZeichenMengeins = 0;
            string Gesamttext = "";

            if (!string.IsNullOrEmpty(Name))
            {
                // For example, with the suffix "a" and PLZ "12345", the counter is 2 after the
                // suffix and 8 after PLZ. Name and street lengths are not included in that figure.
                ZeichenMengeins = Name.Length + 1;

                // An overlong single field is cut to 255 characters plus ";" (256 in total), and
                // the string ends there.
                if (ZeichenMengeins <= 256)
                    Gesamttext += Name + ";";
                else
                    return Gesamttext += Name.Substring(0, 255) + ";";
            }

            if (!string.IsNullOrEmpty(Strasse))
            {
                ZeichenMengeins = Strasse.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Strasse + ";";
                else
                    return Gesamttext += Strasse.Substring(0, 255) + ";";
            }

            if (!string.IsNullOrEmpty(Hausnummer))
            {
                ZeichenMengeins = Hausnummer.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Hausnummer + ";";
                else
                    return Gesamttext += Hausnummer.Substring(0, 255) + ";";
            }

            if (!string.IsNullOrEmpty(Hausnummerzusatz))
            {
                ZeichenMengeins = Hausnummerzusatz.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Hausnummerzusatz + ";";
                else
                    return Gesamttext += Hausnummerzusatz.Substring(0, 255) + ";";
            }

            if (!string.IsNullOrEmpty(PLZ))
            {
                // If the postcode does not fit, the string ends before it, and Ort, Land and
                // Telefon are skipped as well, even if they are short.
                ZeichenMengeins = ZeichenMengeins + PLZ.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += PLZ + ";";
                else
                    return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Ort))
            {
                ZeichenMengeins = ZeichenMengeins + Ort.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Ort + ";";

                else
                    return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Land))
            {
                ZeichenMengeins = ZeichenMengeins + Land.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Land + ";";
                else
                    return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Telefon))
            {
                ZeichenMengeins = ZeichenMengeins + Telefon.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Telefon + ";";
                else
                    return Gesamttext;
            }

            // Each part ends with ";", so a non-empty result always ends with a semicolon. When
            // every field is empty, the result is an empty string.
            return Gesamttext;
        }

        /// <summary>
        /// Same 256-character limit as DatenLieferant, built from the raw company data without XML
        /// escaping. The street is split at the last space into street and house number, and a
        /// numeric word before that is split off as well.
        /// </summary>
        private string DatenLieferantNichtFormartiert()
        {
            string LinkeHälfte, RechteHälfte;
            string Gesamttext = "";
            int ZeichenMengeins = 0;
            int LeerzeichenIndex;
            string str = "";

            // Reads Mandant.Current directly rather than the escaped fields, so characters such as
            // "&" or "<" remain unescaped in this string.
            if (!string.IsNullOrEmpty(Mandant.Current.Firma))
            {
                ZeichenMengeins = Mandant.Current.Firma.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Mandant.Current.Firma + ";";
                else
                    return Gesamttext += Mandant.Current.Firma.Substring(0, 255) + ";";
            }

            if (!string.IsNullOrEmpty(Mandant.Current.Anschrift.Straße))
            {
                // Unlike DatenLieferant, this counter keeps adding, because the street length is
                // added to the company-name count.
                ZeichenMengeins = ZeichenMengeins + Mandant.Current.Anschrift.Straße.Length + 1;
                LeerzeichenIndex = Mandant.Current.Anschrift.Straße.LastIndexOf(" ");

                // The extra count covers the additional ";" that splitting the street adds.
                if (LeerzeichenIndex > 0)
                {
                    ZeichenMengeins++;
                    if (ZeichenMengeins <= 256)
                    {
                        // Example "Hauptstraße 12 a": LinkeHälfte becomes "Hauptstraße 12;" and
                        // RechteHälfte "a;".
                        LinkeHälfte = Mandant.Current.Anschrift.Straße.Substring(0, LeerzeichenIndex) + ";";
                        RechteHälfte = Mandant.Current.Anschrift.Straße.Substring(LeerzeichenIndex + 1, Mandant.Current.Anschrift.Straße.Length - LeerzeichenIndex - 1) + ";";
                        LeerzeichenIndex = LinkeHälfte.LastIndexOf(" ");

                        // In the example, the text checked is " 12". Int32.TryParse accepts the
                        // leading space, so the number is split off: str becomes "12;",
                        // LinkeHälfte "Hauptstraße;", and the result is "Hauptstraße;12;a;".
                        if (LeerzeichenIndex > 0 && Int32.TryParse(LinkeHälfte.Substring(LeerzeichenIndex, LinkeHälfte.Length - LeerzeichenIndex - 1), out int Ergebnis))
                        {
                            str = LinkeHälfte.Substring(LeerzeichenIndex + 1, LinkeHälfte.Length - LeerzeichenIndex - 1);
                            LinkeHälfte = LinkeHälfte.Substring(0, LeerzeichenIndex) + ";";
                            Gesamttext += LinkeHälfte + str + RechteHälfte;
                        }
                        else
                            Gesamttext += LinkeHälfte + RechteHälfte;
                    }
                    else
                        return Gesamttext;
                }
                else
                    if (ZeichenMengeins <= 256)
                        Gesamttext += Mandant.Current.Anschrift.Straße + ";";
                    else
                        return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Mandant.Current.Anschrift.Plz))
            {
                ZeichenMengeins = ZeichenMengeins + Mandant.Current.Anschrift.Plz.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Mandant.Current.Anschrift.Plz + ";";
                else
                    return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Mandant.Current.Anschrift.Ort))
            {
                ZeichenMengeins = ZeichenMengeins + Mandant.Current.Anschrift.Ort.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Mandant.Current.Anschrift.Ort + ";";
                else
                    return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Mandant.Current.Anschrift.Landname))
            {
                ZeichenMengeins = ZeichenMengeins + Mandant.Current.Anschrift.Landname.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Mandant.Current.Anschrift.Landname + ";";
                else
                    return Gesamttext;
            }

            if (!string.IsNullOrEmpty(Mandant.Current.Telefon))
            {
                ZeichenMengeins = ZeichenMengeins + Mandant.Current.Telefon.Length + 1;

                if (ZeichenMengeins <= 256)
                    Gesamttext += Mandant.Current.Telefon + ";";
                else
                    return Gesamttext;
            }

            return Gesamttext;
        }

        /// <summary>
        /// Assembles the payload for the chosen filing type, wraps it with the filing library,
        /// checks it against datenartversion and saves it under the first free file name. On any
        /// failure no file is written. Only a failed check fills fehlertext, and rc keeps the
        /// library's return code.
        /// </summary>
        private void ErstelleXMLDatei(Abholungsschritt Nutzdaten)
        {
            // Cleared first, so that a failed creation or a failed check leaves pathkomplett empty
            // and no earlier value remains.
            pathkomplett = "";

            #region Variablen

            // verfahren and datenart are passed to EricCreateTH together, and they have to match
            // the payload appended further down.
            if (UStVA != null)
            {
                verfahren = "ElsterAnmeldung";
                datenart = "UStVA";
            }
            else
            {
                if (UStE != null)
                {
                    // An annual-return object together with a fetch step means a notice request
                    // and not an annual filing.
                    if (nutzdaten == Abholungsschritt.keineAbholung)
                    {
                        verfahren = "ElsterErklaerung";
                        datenart = "USt";
                    }
                    else
                    {
                        verfahren = "ElsterDatenabholung";
                        datenart = "ElsterErklaerungDaten";
                    }
                }
                else
                {
                    if (ZMeldung != null)
                    {
                        datenart = "ZMDO";
                        verfahren = "ElsterExtern";
                    }
                }
            }

            // vorgang is passed to EricCreateTH and tells the library whether the document is sent
            // signed or unsigned.
            if (zertifizierung) vorgang = "send-Auth"; else vorgang = "send-NoSig";

            herstellerid = "00000";

            // Base indent depth for the tab runs in the generated XML. Every level used in the
            // payload builders is worked out relative to this value.
            at = 2;

            // Splits the escaped street at its last space. A numeric word before it makes "Street
            // 12 a" become street "Street", number "12" and suffix "a". Otherwise, as in "Street
            // 12", the last word becomes the house number and the suffix stays empty. StrasseUSt
            // keeps the unsplit street.
            Strasse = ZeichenXMLFormartieren(Mandant.Current.Anschrift.Straße);
            StrasseUSt = Strasse;

            if (!string.IsNullOrEmpty(Strasse))
            {
                // A single-digit number followed by a suffix, such as "Street 5 b", leaves only "
                // " for the parse. The parse then fails, and the result is street "Street 5" and
                // house number "b".
                var lz = Strasse.LastIndexOf(" ");
                if (lz > 0)
                {
                    // If the street has no space, or its only space is at index 0, none of this
                    // runs. Hausnummer and Hausnummerzusatz then stay empty, and Strasse keeps the
                    // whole text.
                    Hausnummerzusatz = Strasse.Substring(lz + 1, Strasse.Length - lz - 1);
                    Strasse = Strasse.Substring(0, lz);
                    lz = Strasse.LastIndexOf(" ");
                    // The parse checks the text from the space up to the second-to-last character,
                    // ignoring the final character. The house number itself is taken from after
                    // the space to the end.
                    if (lz > 0 && Int32.TryParse(Strasse.Substring(lz, Strasse.Length - lz - 1), out _))
                    {
                        Hausnummer = Strasse.Substring(lz + 1, Strasse.Length - lz - 1);
                        Strasse = Strasse.Substring(0, lz);
                    }
                    else
                    {
                        Hausnummer = Hausnummerzusatz;
                        Hausnummerzusatz = "";
                    }
                }
            }

            // Every address field is escaped before use. The payload builders insert these values
            // into element text and attributes without further processing.
            Name = ZeichenXMLFormartieren(Mandant.Current.Firma);
            PLZ = ZeichenXMLFormartieren(Mandant.Current.Anschrift.Plz);
            Ort = ZeichenXMLFormartieren(Mandant.Current.Anschrift.Ort);
            Land = ZeichenXMLFormartieren(Mandant.Current.Anschrift.Landname);
            Telefon = ZeichenXMLFormartieren(Mandant.Current.Telefon);
            Email = ZeichenXMLFormartieren(Mandant.Current.Email);
            // The country for the ZMDO staat element comes from the Intrastat country code and not
            // from the country name used in Land.
            Staat = ZeichenXMLFormartieren(Mandant.Current.Anschrift.LändercodeIntrastat);
            // Both supplier strings are built after the address fields above. DatenLieferant
            // depends on the split street, house number and suffix.
            datenlieferant = DatenLieferant();
            datenlieferantformatiert = DatenLieferantNichtFormartiert();
            #endregion Variablen

            // Fetch and confirm requests put one numbered block per id into a single DatenTeil and
            // close it here. Every other case closes DatenTeil inside its payload builder.
            if (nutzdaten != Abholungsschritt.Abholung && nutzdaten != Abholungsschritt.Bestätigung)
            {
                if (nutzdaten == Abholungsschritt.keineAbholung)
                {
                    // Ordinary filings use ticket 1 and the general header. Notice requests use
                    // the notice header, which also opens DatenTeil when the ticket is 1.
                    xml += Nutzdatenheaderallgemein();
                }
                else
                {
                    xml += NutzdatenheaderBescheid(1);
                }

                if (UStVA != null)
                {
                    xml += NutzdatenUStVA();
                }
                else
                {
                    if (nutzdaten == Abholungsschritt.keineAbholung)
                    {
                        if (ZMeldung != null)
                        {
                            xml += NutzdatenZMDO();
                        }
                        else
                        {
                            xml += NutzdatenUStE();
                        }
                    }
                    else
                    {
                        // A request has no id, so an empty string is passed. NutzdatenBescheid
                        // then writes the Anfrage element for the year and tax office.
                        xml += NutzdatenBescheid(Nutzdaten, "");
                    }
                }
            }
            else
            {
                // Numbering starts at 1, so the first header opens DatenTeil and later headers
                // only open a new Nutzdatenblock.
                int Index = 1;

                foreach (string Bescheidabfrageid in idliste)
                {
                    xml += NutzdatenheaderBescheid(Index);
                    xml += NutzdatenBescheid(Nutzdaten, Bescheidabfrageid);

                    Index++;
                }

                // Only the last of the per-id blocks is followed by this tag. Adding it inside the
                // loop would close DatenTeil after the first block.
                xml += "</DatenTeil>";
            }

            // Unsigned filings go without a public key.
            if (!zertifizierung) publickey = "";           

            // Receives the wrapped document from EricCreateTH through its handle and is disposed
            // at the end of this method.
            EricPuffer zielpuffer = new EricPuffer();
            // Each KodiereUTF8 result is unmanaged memory from AllocHGlobal. Nothing here frees
            // these pointers.
            rc = ERiC_Modul.EricCreateTH(KodiereUTF8(xml), KodiereUTF8(verfahren), KodiereUTF8(datenart), KodiereUTF8(vorgang), KodiereUTF8(testmerker), KodiereUTF8(herstellerid), KodiereUTF8(datenlieferantformatiert), KodiereUTF8(versionclient), publickey, zielpuffer.Handle);

            // The buffer content is copied even when rc is not 0. elsterxml can therefore be read
            // by callers even after a failed creation.
            elsterxml = zielpuffer.Inhalt;

            if (rc == 0)
            {
                EricPuffer eric_validierungPuffer = new EricPuffer();

                // The wrapped document is checked against datenartversion, such as "USt_2023". The
                // result of the check goes into its own buffer, and that buffer's text becomes
                // part of fehlertext on failure.
                rc = ERiC_Modul.EricCheckXML(elsterxml, datenartversion, eric_validierungPuffer.Handle);

                if (rc == 0)
                {
                    // The condition i <= i + 1 stays true until i reaches int.MaxValue, so the
                    // loop only ends at the break once a free file name is found. For example,
                    // with path_0.xml and path_1.xml on disk, the file is written to path_2.xml.
                    for (i = 0; i <= i + 1; i++)
                    {
                        // For example, base path "X" gives "X_0.xml" first. An existing file makes
                        // the loop try "X_1.xml", so earlier files are never overwritten.
                        pathkomplett = path + "_" + i + ".xml";
                        if (!File.Exists(pathkomplett))
                        {
                            // Writes with Encoding.Default, the system ANSI code page, so the
                            // saved file does not use the UTF-8 that was passed to the library.
                            // DekodiereUTF8 converts in the opposite direction.
                            StreamWriter CSW = new StreamWriter(pathkomplett, false, Encoding.Default);
                            CSW.Write(elsterxml);
                            CSW.Close();

                            break;
                        }
                    }
                }
                else
                    fehlertext = eric_validierungPuffer.Inhalt + "\n XML-DATEI: \n\n" + elsterxml;
            }

            // Disposed only on this path. The validation buffer is not disposed here.
            zielpuffer.Dispose();
        }

        /// <summary>
        /// Returns a CRLF followed by the given number of tabs. For example, 3 gives "\r\n\t\t\t",
        /// and 0 or a negative value gives only the line break.
        /// </summary>
        private string EscapesequenzErstellen(int Häufigkeit)
        {
            string Escapesequenzen = "\r\n";

            for (int zähler = 0; zähler < Häufigkeit; zähler++)
            {
                Escapesequenzen += "\t";
            }

            return Escapesequenzen;
        }

        /// <summary>
        /// Builds the Nutzdaten part and the closing Nutzdatenblock tag for one notice step. ID is
        /// used for fetch and confirmation, while a request uses year and tax office instead.
        /// </summary>
        private string NutzdatenBescheid(Abholungsschritt Nutzdaten, string ID)
        {
            string nutzdatenbescheid = "";

            // The tax office number of the current company goes into the finanzamt attribute of
            // the request.
            string str = WindowsControlLibrary.Mandanten.Mandant.Current.BUFA_Nr.ToString();
            // The year is stored in the field jahr and then written as veranlagungsjahr.
            jahr = UStE.Jahr.ToString();

            nutzdatenbescheid = nutzdatenbescheid + "<Nutzdaten>" + EscapesequenzErstellen(at + 1) + "<Datenabholung version=\"5\">" + EscapesequenzErstellen(at + 2);

            // In the unsigned case the fingerprint string is placed as is into the Datenabholung
            // element.
            if (!zertifizierung) nutzdatenbescheid += fingerprint + EscapesequenzErstellen(at + 2);

            if (Nutzdaten == Abholungsschritt.Abholung)
            {
                // metadaten is sent as "false", and the id goes between the quotes of the id
                // attribute.
                nutzdatenbescheid += "<Abholung id=\"" + ID + "\" metadaten=\"false\" />" + EscapesequenzErstellen(at + 1);
            }
            else
            {
                if (Nutzdaten == Abholungsschritt.Bestätigung)
                {
                    // A confirmation names one received id per block, with the ids taken from the
                    // fetch reply.
                    nutzdatenbescheid += "<Empfangsbestaetigung id=\"" + ID + "\" />" + EscapesequenzErstellen(at + 1);
                }
                else
                {
                    nutzdatenbescheid += "<Anfrage einschraenkung=\"alle\" veranlagungsjahr=\"" + jahr + "\" steuerart=\"USB\" finanzamt=\"" + str + "\" />" + EscapesequenzErstellen(at + 1);
                }
            }

            // Closes Datenabholung, Nutzdaten and Nutzdatenblock, with the indent falling from at
            // down to at - 2.
            nutzdatenbescheid += "</Datenabholung>" + EscapesequenzErstellen(at) + "</Nutzdaten>" + EscapesequenzErstellen(at - 1) + "</Nutzdatenblock>" + EscapesequenzErstellen(at - 2);

            // For a single request the builder closes DatenTeil itself. For fetch and confirm the
            // caller closes it after the last block.
            if (Nutzdaten != Abholungsschritt.Abholung && Nutzdaten != Abholungsschritt.Bestätigung)
            {
                nutzdatenbescheid += "</DatenTeil>";
            }

            return nutzdatenbescheid;
        }

        /// <summary>
        /// Splits a reply into its Nutzdatenblock elements. For example,
        /// "x&lt;Nutzdatenblock&gt;A&lt;/Nutzdatenblock&gt;
        /// &lt;Nutzdatenblock&gt;B&lt;/Nutzdatenblock&gt;y" gives the two blocks with A and B, and
        /// anzahl becomes 2.
        /// </summary>
        public List<string> Nutzdatenblöckeextrahieren(string Xml)
        {
            List<string> Nutzdatenblöcke = new List<string>();

            string Bescheidblock = "";

            int Index = 0;
            // Reset for every call, so anzahl refers only to the blocks from the most recent call.
            anzahl = 0;

            // Drops everything before the first block and, on the next step, everything after the
            // last closing tag (17 is the length of "</Nutzdatenblock>"). IndexOf returns -1 if
            // the opening tag is missing, and Remove then throws.
            Xml = Xml.Remove(0, Xml.IndexOf("<Nutzdatenblock>"));

            Xml = Xml.Remove(Xml.LastIndexOf("</Nutzdatenblock>") + 17, Xml.Length - Xml.LastIndexOf("</Nutzdatenblock>") - 17);

            Index = Xml.IndexOf("<Nutzdatenblock>");
            // Each pass cuts one complete block off the front of Xml, so Xml shrinks and
            // LastIndexOf is worked out again every time. The check on Index < 0 is what actually
            // ends the loop once nothing is left.
            while (Index <= Xml.LastIndexOf("<Nutzdatenblock>"))
            {
                Index = Xml.IndexOf("<Nutzdatenblock>");

                if (Index < 0) break;

                // Takes everything up to and including the first closing tag. A nested
                // Nutzdatenblock would therefore end the block early.
                Bescheidblock = Xml.Substring(0, Xml.IndexOf("</Nutzdatenblock>") + 17);
                Xml = Xml.Remove(0, Bescheidblock.Length);
                // After a block is removed, the whitespace up to the next block is stripped too.
                // If only whitespace is left, IndexOf returns -1 and Remove throws, so the input
                // has to end exactly at the last closing tag (already ensured above).
                if (Xml != "") Xml = Xml.Remove(0, Xml.IndexOf("<Nutzdatenblock>"));

                Nutzdatenblöcke.Add(Bescheidblock);

                anzahl++;
            }

            return Nutzdatenblöcke;
        }

        private string Nutzdatenheaderallgemein()
        {
            string nutzdatenheader = "";

            // Opens DatenTeil and Nutzdatenblock and writes header version 11 with ticket 1. The
            // recipient is "L"/"BF" for a recapitulative statement and "F" with the tax office
            // number for all other filings.
            nutzdatenheader += "<DatenTeil>" + EscapesequenzErstellen(at - 1) + "<Nutzdatenblock>" + EscapesequenzErstellen(at - 1) + "<NutzdatenHeader version=\"11\">" + EscapesequenzErstellen(at + 1) + "<NutzdatenTicket>1</NutzdatenTicket>" + EscapesequenzErstellen(at + 1) + (ZMeldung != null ? "<Empfaenger id=\"L\">BF</Empfaenger>" + EscapesequenzErstellen(at + 1) : "<Empfaenger id=\"F\">" + WindowsControlLibrary.Mandanten.Mandant.Current.BUFA_Nr.ToString() + "</Empfaenger>" + EscapesequenzErstellen(at + 1)) + "<Hersteller>" + EscapesequenzErstellen(at + 2) + "<ProduktName>ZEPHIR Avenue</ProduktName>" + EscapesequenzErstellen(at + 2) + "<ProduktVersion>" + versionsnummer + "</ProduktVersion>" + EscapesequenzErstellen(at + 1) + "</Hersteller>";

            // For advance returns from 2021 on, NutzdatenUStVA writes the supplier data into the
            // payload, so the header leaves them out.
            if (!EXML) nutzdatenheader += EscapesequenzErstellen(at + 1) + "<DatenLieferant>" + datenlieferant + "</DatenLieferant>";

            // Only the header is closed here. Nutzdaten, Nutzdatenblock and DatenTeil are closed
            // by the payload builder that follows.
            nutzdatenheader += EscapesequenzErstellen(at) + "</NutzdatenHeader>" + EscapesequenzErstellen(at);

            return nutzdatenheader;
        }

        /// <summary>
        /// The header for notice steps. The recipient is always "L"/"CS", and DatenLieferant is
        /// included, because EXML applies only to advance returns.
        /// </summary>
        private string NutzdatenheaderBescheid(int Nutzdatenticket)
        {
            string nutzdatenheader = "";

            // Only the first block opens DatenTeil. The ticket number counts the blocks 1, 2, 3 in
            // the order of idliste.
            if (Nutzdatenticket == 1) nutzdatenheader += "<DatenTeil>" + EscapesequenzErstellen(at - 1);

            // The ticket number is written as passed in, so each block in a fetch or confirmation
            // request has its own ticket.
            nutzdatenheader += "<Nutzdatenblock>" + EscapesequenzErstellen(at - 1) + "<NutzdatenHeader version=\"11\">" + EscapesequenzErstellen(at + 1) + "<NutzdatenTicket>" + Nutzdatenticket + "</NutzdatenTicket>" + EscapesequenzErstellen(at + 1) + "<Empfaenger id=\"L\">CS</Empfaenger>" + EscapesequenzErstellen(at + 1) + "<Hersteller>" + EscapesequenzErstellen(at + 2) + "<ProduktName>ZEPHIR Avenue</ProduktName>" + EscapesequenzErstellen(at + 2) + "<ProduktVersion>" + versionsnummer + "</ProduktVersion>" + EscapesequenzErstellen(at + 1) + "</Hersteller>" + EscapesequenzErstellen(at + 1) + "<DatenLieferant>" + datenlieferant + "</DatenLieferant>" + EscapesequenzErstellen(at) + "</NutzdatenHeader>" + EscapesequenzErstellen(at);

            return nutzdatenheader;
        }

        private string NutzdatenUStE()
        {
            string nutzdatenustesteuererklärung = "";

            // The creation date and time come from the database connection and not from the local
            // clock.
            DateTime Heute = dbConn.GetDateTime(false);

            // For example, 15 March 2024 at 14:30:05 gives "20240315" and "143005".
            string HeutigesDatum = XmlConvert.ToString(Heute, "yyyyMMdd");
            string HeutigeZeit = XmlConvert.ToString(Heute, "HHmmss");

            // The Vorsatz element opens with fixed unterfallart, ordNrArt and vorgang attributes,
            // followed by the tax number cut to 13 characters.
            nutzdatenustesteuererklärung = nutzdatenustesteuererklärung + "<Nutzdaten>" +
                EscapesequenzErstellen(at + 1) + "<Jahressteuererklaerung version=\"2\">" +
                EscapesequenzErstellen(at + 2) + "<Vorsatz unterfallart=\"50\" ordNrArt=\"S\" vorgang=\"01\">" +
                EscapesequenzErstellen(at + 3) + "<StNr>" + SteuerNrElster + "</StNr>" +
                EscapesequenzErstellen(at + 3);

            // The business id is added only from tax year 2025 on, and only when one is given.
            if (!string.IsNullOrEmpty(wirtschatfsid) && UStE.Jahr >= 2025)
                    nutzdatenustesteuererklärung += "<WIdNr>" + wirtschatfsid + "</WIdNr>" + EscapesequenzErstellen(at + 3);

                // The sender address uses StrasseUSt, the full escaped street, and not the split
                // parts.
                nutzdatenustesteuererklärung = nutzdatenustesteuererklärung +
                "<Zeitraum>" + UStE.Jahr + "</Zeitraum>" +
                EscapesequenzErstellen(at + 3) + "<Erstelldatum>" + HeutigesDatum + "</Erstelldatum>" +
                EscapesequenzErstellen(at + 3) + "<Erstellzeit>" + HeutigeZeit + "</Erstellzeit>" +
                EscapesequenzErstellen(at + 3) + "<AbsName>" + Name + "</AbsName>" +
                EscapesequenzErstellen(at + 3) + "<AbsStr>" + StrasseUSt + "</AbsStr>" +
                EscapesequenzErstellen(at + 3) + "<AbsPlz>" + PLZ + "</AbsPlz>" +
                EscapesequenzErstellen(at + 3) + "<AbsOrt>" + Ort + "</AbsOrt>" +
                EscapesequenzErstellen(at + 3) + "<Copyright> 2015 VALNEFEN Datensysteme AG</Copyright>" +
                EscapesequenzErstellen(at + 3);

            if (bescheid)
            {
                if (zertifizierung)
                {
                    // For signed filings, the return key element stays empty.
                    nutzdatenustesteuererklärung += "<Rueckuebermittlung bescheid =\"ja\">" +
                        EscapesequenzErstellen(at + 4) + "<ArtRueckuebermittlung>INTERNET</ArtRueckuebermittlung>" +
                        EscapesequenzErstellen(at + 4) + "<SchluesselRueckuebermittlung/>" +
                        EscapesequenzErstellen(at + 4) + "<AdresseRueckuebermittlung>" + UStEEmail + "</AdresseRueckuebermittlung>" +
                        EscapesequenzErstellen(at + 3) + "</Rueckuebermittlung>" + EscapesequenzErstellen(at + 2);
                }
                else
                {
                    // This payload is built before ErstelleXMLDatei clears publickey for unsigned
                    // filings. The key therefore still appears here, while EricCreateTH later
                    // receives an empty one.
                    nutzdatenustesteuererklärung += "<Rueckuebermittlung bescheid =\"ja\">" +
                        EscapesequenzErstellen(at + 4) + "<ArtRueckuebermittlung>INTERNET</ArtRueckuebermittlung>" +
                        EscapesequenzErstellen(at + 4) + "<SchluesselRueckuebermittlung>" + publickey +
                        "</SchluesselRueckuebermittlung>" + EscapesequenzErstellen(at + 4) +
                        "<AdresseRueckuebermittlung>" + UStEEmail +
                        "</AdresseRueckuebermittlung>" + EscapesequenzErstellen(at + 3) + "</Rueckuebermittlung>" +
                        EscapesequenzErstellen(at + 2);
                }
            }
            else
                nutzdatenustesteuererklärung += "<Rueckuebermittlung bescheid =\"nein\">" +
                    EscapesequenzErstellen(at + 4) + "</Rueckuebermittlung>" + EscapesequenzErstellen(at + 2);

            nutzdatenustesteuererklärung += "</Vorsatz>" + EscapesequenzErstellen(at + 2);

            // Positions are written in list order, each with index 1 and lfdNr 1.
            foreach (Umsatzsteuer.UStVoranmeldungpositionen UStEPosition in UStE.UStEListPos)
            {
                // Position 3000013 is left out of unsigned filings. A position with an empty
                // Bezeichnung is never written.
                if (UStEPosition.Bezeichnung != "" && (!zertifizierung && UStEPosition.Kennzahl.ToString() != "3000013" || zertifizierung))
                {
                    // Field numbers from 3104201 on are sent exactly as entered. Lower fields are
                    // amounts, and a plain "0" is written as "0,00".
                    if (UStEPosition.Kennzahl >= 3104201)
                        nutzdatenustesteuererklärung += "<Feld nr=\"" + UStEPosition.Kennzahl + "\" index=\"1\" lfdNr=\"1\" wert=\"" + UStEPosition.Bezeichnung + "\"/>" + EscapesequenzErstellen(at + 2);
                    else
                        nutzdatenustesteuererklärung += "<Feld nr=\"" + UStEPosition.Kennzahl + "\" index=\"1\" lfdNr=\"1\" wert=\"" + (UStEPosition.Bezeichnung == "0" ? "0,00" : UStEPosition.Bezeichnung) + "\"/>" + EscapesequenzErstellen(at + 2);
                }
            }

            // Closes the annual return and everything around it up to DatenTeil, so nothing needs
            // to be closed after this builder returns.
            nutzdatenustesteuererklärung += "</Jahressteuererklaerung>" +
                EscapesequenzErstellen(at) + "</Nutzdaten>" + EscapesequenzErstellen(at - 1) +
                "</Nutzdatenblock>" + EscapesequenzErstellen(at - 2) + "</DatenTeil>";

            return nutzdatenustesteuererklärung;
        }

        private string NutzdatenUStVA()
        {
            string nutzdatenustvoranmeldung = "";
            // The creation date is the closing date of the return and not today's date. For
            // example, 10 April 2024 gives "20240410".
            var Datum = XmlConvert.ToString(UStVA.DatumUStVAAbschluss.Datum, "yyyyMMdd");
            // Periode as text. It is turned into a quarter code or a two-digit month below, and
            // Convert.ToInt32 throws if it is not numeric.
            string quartal = UStVA.Periode.ToString();
            string Kennzahl, Betrag;
            var elsterBetrag = "";
            string margversteuerungssatz1 = "";
            string margbemessung1 = "";
            string prämsatz2 = "";
            string prämbemessung2 = "";
            string margversteuerungssatz2 = "";
            string margbemessung2 = "";
            string umsatzversteuerungssatz1 = "";
            string umsatzbemessung1 = "";
            string vorsteuer1 = "";
            string vorsteuerrückforderungerhöhung = "";
            string vorsteuerrückforderungverminderung = "";
            string vorsteuerrückforderungvorjahr1 = "";
            string vorsteuerrückforderungvorjahr2 = "";
            string vorsteuerrückforderung1 = "";
            string vorsteuerrückforderung2 = "";
            string steuerkorrektursumme = "";
            string steuerkorrekturvj1 = "";
            string steuerkorrekturvj2 = "";
            string steuerkorrektur1 = "";
            string steuerkorrektur2 = "";
            string steuerkorrektur3 = "";
            string steuerkorrektur4 = "";
            string nichtsteuerbareumsätze1 = "";
            string nichtsteuerbareumsätze2 = "";
            string nichtsteuerbareumsätze3 = "";
            string nichtsteuerbareumsätze4 = "";
            string nichtsteuerbareumsätze5 = "";
            string nichtsteuerbareumsätze6 = "";
            string kz76 = "";
            string kz77 = "";
            string kz78 = "";
            string kz79 = "";
            string kz80 = "";
            string kz81 = "";
            string kz83 = "";
            string kz84 = "";
            string kz85 = "";
            string kz86 = "";
            string kz89 = "";
            string kz91 = "";
            string kz93 = "";
            string kz94 = "";
            string kz95 = "";
            string kz96 = "";
            string kz98 = "";

            nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Nutzdaten>" + EscapesequenzErstellen(at + 1);

            // From 2021 on, the namespaced form of the root element is used, with the date before
            // the supplier block and an extra block for the business. Before that, the date
            // follows the supplier block and the supplier element goes into the header instead
            // (see Nutzdatenheaderallgemein).
            if (EXML)
            {
                // For example, 2024 gives the namespace ending in "/ustva/v2024" and version
                // "2024".
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Anmeldungssteuern xmlns=\"http://finkonsens.de/elster/elsteranmeldung/ustva/v" + UStVA.Jahr + "\" version=\"" + UStVA.Jahr + "\">";
            }
            else
            {
                // The older form carries art="UStVA" and a version made from the year plus "01",
                // for example "202001" for 2020.
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Anmeldungssteuern art=\"UStVA\" version=\"" + UStVA.Jahr + "01\">";
            }

            if (EXML)
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + EscapesequenzErstellen(at + 2) + "<Erstellungsdatum>" + Datum + "</Erstellungsdatum>";
            }

            // The supplier block of the payload, built from the escaped company data and the full
            // street.
            nutzdatenustvoranmeldung = nutzdatenustvoranmeldung +
                EscapesequenzErstellen(at + 2) + "<DatenLieferant>" + EscapesequenzErstellen(at + 3) + "<Name>" +
                Name + "</Name>" + EscapesequenzErstellen(at + 3) + "<Strasse>" + StrasseUSt + "</Strasse>" +
                EscapesequenzErstellen(at + 3) + "<PLZ>" + PLZ + "</PLZ>" + EscapesequenzErstellen(at + 3) +
                "<Ort>" + Ort + "</Ort>" + EscapesequenzErstellen(at + 3);

            if (!string.IsNullOrEmpty(Telefon))
                nutzdatenustvoranmeldung += "<Telefon>" + Telefon + "</Telefon>" + EscapesequenzErstellen(at + 3);

            // If an e-mail is present, its line break is indented one level less, so the closing
            // DatenLieferant tag follows directly.
            if (!string.IsNullOrEmpty(Email))
                nutzdatenustvoranmeldung += "<Email>" + Email + "</Email>" + EscapesequenzErstellen(at + 2);

            nutzdatenustvoranmeldung += "</DatenLieferant>";

            if (!EXML)
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + EscapesequenzErstellen(at + 2) + "<Erstellungsdatum>" + Datum + "</Erstellungsdatum>";
            }

            nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + EscapesequenzErstellen(at + 2) + "<Steuerfall>" + EscapesequenzErstellen(at + 3);

            if (EXML)
            {
                // The business block is only for the 2021+ layout. Str takes the full street from
                // StrasseUSt, and house number and suffix are added as separate elements when
                // present.
                nutzdatenustvoranmeldung =
                    nutzdatenustvoranmeldung + "<Unternehmer>" + EscapesequenzErstellen(at + 4) + "<Bezeichnung>" +
                    Name + "</Bezeichnung>" + EscapesequenzErstellen(at + 4) + "<Str>" + StrasseUSt + "</Str>" + EscapesequenzErstellen(at + 4);

                if (!string.IsNullOrEmpty(Hausnummer))
                    nutzdatenustvoranmeldung += "<Hausnummer>" + Hausnummer + "</Hausnummer>" + EscapesequenzErstellen(at + 4);

                if (!string.IsNullOrEmpty(Hausnummerzusatz))
                    nutzdatenustvoranmeldung += "<HNrZusatz>" + Hausnummerzusatz + "</HNrZusatz>" + EscapesequenzErstellen(at + 4);

                nutzdatenustvoranmeldung += "<Ort>" + Ort + "</Ort>" + EscapesequenzErstellen(at + 4) + "<PLZ>" + PLZ + "</PLZ>";
                if (!string.IsNullOrEmpty(Telefon))
                    nutzdatenustvoranmeldung += EscapesequenzErstellen(at + 4) + "<Telefon>" + Telefon + "</Telefon>";

                if (!string.IsNullOrEmpty(Email))
                    nutzdatenustvoranmeldung += EscapesequenzErstellen(at + 4) + "<Email>" + Email + "</Email>";

                // Closes Unternehmer and leaves the indent ready for the Umsatzsteuervoranmeldung
                // element.
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + EscapesequenzErstellen(at + 3) + "</Unternehmer>" +
                    EscapesequenzErstellen(at + 3);
            }

            nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Umsatzsteuervoranmeldung>" +
                EscapesequenzErstellen(at + 4) + "<Jahr>" + UStVA.Jahr + "</Jahr>" + EscapesequenzErstellen(at + 4);


            // For quarterly filing, the period (month number 1–12) is mapped to the codes 41–44.
            // For example, period 5 gives 42. For monthly filing the month is zero-padded to two
            // digits, for example "03".
            if (UStVA.Intervall == Abrechnungsintervall.Vierteljährliche)
            {
                if (Convert.ToInt32(quartal) <= 3)
                    nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Zeitraum>41</Zeitraum>" + EscapesequenzErstellen(at + 4);
                else
                    if (Convert.ToInt32(quartal) <= 6)
                    nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Zeitraum>42</Zeitraum>" + EscapesequenzErstellen(at + 4);
                else
                    if (Convert.ToInt32(quartal) <= 9)
                    nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Zeitraum>43</Zeitraum>" + EscapesequenzErstellen(at + 4);
                else
                    nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Zeitraum>44</Zeitraum>" + EscapesequenzErstellen(at + 4);
            }
            else
            {
                // For example, "3" becomes "03", while "11" is left as it is.
                if (quartal.Length == 1)
                    quartal = "0" + quartal;

                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Zeitraum>" + quartal + "</Zeitraum>" + EscapesequenzErstellen(at + 4);
            }

            // Only the first 13 characters of the tax number, as cut by the constructor.
            nutzdatenustvoranmeldung += "<Steuernummer>" + SteuerNrElster + "</Steuernummer>" + EscapesequenzErstellen(at + 4);

            if (!string.IsNullOrEmpty(wirtschatfsid) && UStVA.Jahr >= 2025)
                nutzdatenustvoranmeldung += "<WIdNr>" + wirtschatfsid + "</WIdNr>" + EscapesequenzErstellen(at + 4);

            // Written with a fixed value in every advance return.
            nutzdatenustvoranmeldung += "<Kz09>00000</Kz09>" + EscapesequenzErstellen(at + 4);

            // Fields 10 and 22 come from the flags on the return and not from the positions.
            // Positions with these numbers are dropped in the loop unless their value is 1.
            if (UStVA.Berichtigt)
                nutzdatenustvoranmeldung += "<Kz" + 10 + ">" + 1 + "</Kz" + 10 + ">" + EscapesequenzErstellen(at + 4);

            if (UStVA.BelegeEingereicht)
                nutzdatenustvoranmeldung += "<Kz" + 22 + ">" + 1 + "</Kz" + 22 + ">" + EscapesequenzErstellen(at + 4);

            // Positions with Kennzahl 0 are skipped. All other positions are formatted first and
            // then either written right away or held back for the blocks after the loop.
            foreach (var ustVAPosition in UStVA.UstVAListPos)
            {
                if (ustVAPosition.Kennzahl != 0)
                {
                    Kennzahl = ustVAPosition.Kennzahl.ToString();
                    // Decimal.ToString follows the current culture, so "," is replaced with "."
                    // for the XML number format. A value without a decimal point gets ".00" added.
                    // Thousands separators are not handled here.
                    Betrag = ustVAPosition.Betrag.ToString();
                    Betrag = Betrag.Replace(",", ".");

                    // For example, an amount that prints as "1500" becomes "1500.00", while
                    // "1234.56" is left unchanged.
                    if (Betrag.IndexOf(".") < 0)
                        Betrag += ".00";

                    // For these field numbers only whole units are sent: the last three characters
                    // (".00" or a decimal separator with two digits) are cut off. For example,
                    // "1234.56" becomes "1234", so cents are dropped, not rounded.
                    if (Kennzahl == "10" || Kennzahl == "21" || Kennzahl == "22" || Kennzahl == "26" || Kennzahl == "29" || Kennzahl == "35"
                        || Kennzahl == "41" || Kennzahl == "42" || Kennzahl == "43" || Kennzahl == "44" || Kennzahl == "45" || Kennzahl == "46"
                        || Kennzahl == "48" || Kennzahl == "49" || Kennzahl == "50" || Kennzahl == "51" || Kennzahl == "52" || Kennzahl == "60"
                        || Kennzahl == "68" || Kennzahl == "73" || Kennzahl == "76" || Kennzahl == "77" || Kennzahl == "78" || Kennzahl == "81" || Kennzahl == "84"
                        || Kennzahl == "86" || Kennzahl == "89" || Kennzahl == "91" || Kennzahl == "93" || Kennzahl == "94" || Kennzahl == "95" || Kennzahl == "97")
                    {
                        // Assumes Betrag has exactly two decimals after the "." that was added
                        // above. A value with another number of decimals would be cut at the wrong
                        // place.
                        Betrag = Betrag.Remove(Betrag.Length - 3, 3);
                        // Fields 10, 22, 26 and 29 are flags and may only carry the value 1. Any
                        // other value is suppressed.
                        if (Kennzahl == "10" || Kennzahl == "22" || Kennzahl == "26" || Kennzahl == "29")
                        {
                            // For a flag field, the value must be "1" after truncation. "1.00"
                            // becomes "1", but a value such as "2" is suppressed.
                            if (Betrag != "1")
                            {
                                Betrag = "nicht exportierbar";
                            }
                        }

                        // A negative amount below one unit turns into "-0" after truncation and is
                        // normalised here, so the zero check below suppresses it.
                        if (Betrag == "-0")
                        {
                            Betrag = "0";
                        }
                    }

                    // From here on, fields that have their own output block after the loop are
                    // held back. Their values are kept in locals and the generic element is
                    // suppressed, so each one is written only once and in a fixed order.
                    if (Kennzahl == "21")
                    {
                        elsterBetrag = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "35")
                    {
                        margversteuerungssatz1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "36")
                    {
                        margbemessung1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "37")
                    {
                        umsatzversteuerungssatz1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "39")
                    {
                        umsatzbemessung1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "41")
                    {
                        vorsteuer1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "42")
                    {
                        vorsteuerrückforderungerhöhung = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "43")
                    {
                        vorsteuerrückforderungverminderung = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "44")
                    {
                        vorsteuerrückforderungvorjahr1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "45")
                    {
                        vorsteuerrückforderungvorjahr2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "46")
                    {
                        vorsteuerrückforderung1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "47")
                    {
                        vorsteuerrückforderung2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "48")
                    {
                        steuerkorrektursumme = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "49")
                    {
                        steuerkorrekturvj1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "50")
                    {
                        steuerkorrekturvj2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "52")
                    {
                        steuerkorrektur1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "53")
                    {
                        steuerkorrektur2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "59")
                    {
                        steuerkorrektur3 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "60")
                    {
                        steuerkorrektur4 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "61")
                    {
                        nichtsteuerbareumsätze1 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "62")
                    {
                        nichtsteuerbareumsätze2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "63")
                    {
                        nichtsteuerbareumsätze3 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "64")
                    {
                        nichtsteuerbareumsätze4 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "65")
                    {
                        nichtsteuerbareumsätze5 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "66")
                    {
                        nichtsteuerbareumsätze6 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "67")
                    {
                        prämsatz2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "69")
                    {
                        prämbemessung2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "73")
                    {
                        margversteuerungssatz2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "74")
                    {
                        margbemessung2 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "76")
                    {
                        kz76 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "77")
                    {
                        kz77 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "78")
                    {
                        kz78 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "79")
                    {
                        kz79 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "80")
                    {
                        kz80 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "81")
                    {
                        kz81 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "83")
                    {
                        kz83 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "84")
                    {
                        kz84 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "85")
                    {
                        kz85 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "86")
                    {
                        kz86 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "89")
                    {
                        kz89 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "91")
                    {
                        kz91 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "93")
                    {
                        kz93 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "94")
                    {
                        kz94 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "95")
                    {
                        kz95 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "96")
                    {
                        kz96 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    if (Kennzahl == "98")
                    {
                        kz98 = Betrag;
                        Betrag = "nicht exportierbar";
                    }

                    // Only the exact forms "0" and "0.00" count as zero. Truncated fields produce
                    // "0", and the other fields keep two decimals.
                    if (Betrag == "0" || Betrag == "0.00")
                    {
                        Betrag = "nicht exportierbar";
                    }

                    // Fields that are not held back are written in the order of the position list,
                    // so they come before all fields written after the loop.
                    if (Betrag != "nicht exportierbar")
                        nutzdatenustvoranmeldung += "<Kz" + Kennzahl + ">" + Betrag + "</Kz" + Kennzahl + ">" + EscapesequenzErstellen(at + 4);
                }
            }

            // Held-back fields are written after the loop in ascending field order, starting with
            // 21.
            if (elsterBetrag != "" && elsterBetrag != "0" && elsterBetrag != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz21>" + elsterBetrag + "</Kz21>" + EscapesequenzErstellen(at + 4);
            }

            // Paired fields (35/36, 46/47, 52/53, 73/74, 78/79, 84/85, 94/96, 95/98) are written
            // only together, and only when both are present and at least one is not zero. If one
            // partner is missing from the list, neither is written.
            if (margversteuerungssatz1 != "" && margbemessung1 != "")
            {
                if (margversteuerungssatz1 != "0" && margversteuerungssatz1 != "0.00" || margbemessung1 != "0" && margbemessung1 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz35>" + margversteuerungssatz1 + "</Kz35>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz36>" + margbemessung1 + "</Kz36>" + EscapesequenzErstellen(at + 4);
                }
            }

            // Single held-back fields are written only when they are present and not zero.
            if (umsatzversteuerungssatz1 != "" && umsatzversteuerungssatz1 != "0" && umsatzversteuerungssatz1 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz37>" + umsatzversteuerungssatz1 + "</Kz37>" + EscapesequenzErstellen(at + 4);
            }

            if (umsatzbemessung1 != "" && umsatzbemessung1 != "0" && umsatzbemessung1 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz39>" + umsatzbemessung1 + "</Kz39>" + EscapesequenzErstellen(at + 4);

            }

            if (vorsteuer1 != "" && vorsteuer1 != "0" && vorsteuer1 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz41>" + vorsteuer1 + "</Kz41>" + EscapesequenzErstellen(at + 4);
            }

            if (vorsteuerrückforderungerhöhung != "" && vorsteuerrückforderungerhöhung != "0" && vorsteuerrückforderungerhöhung != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz42>" + vorsteuerrückforderungerhöhung + "</Kz42>" + EscapesequenzErstellen(at + 4);
            }

            if (vorsteuerrückforderungverminderung != "" && vorsteuerrückforderungverminderung != "0" && vorsteuerrückforderungverminderung != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz43>" + vorsteuerrückforderungverminderung + "</Kz43>" + EscapesequenzErstellen(at + 4);
            }

            if (vorsteuerrückforderungvorjahr1 != "" && vorsteuerrückforderungvorjahr1 != "0" && vorsteuerrückforderungvorjahr1 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz44>" + vorsteuerrückforderungvorjahr1 + "</Kz44>" + EscapesequenzErstellen(at + 4);
            }

            if (vorsteuerrückforderungvorjahr2 != "" && vorsteuerrückforderungvorjahr2 != "0" && vorsteuerrückforderungvorjahr2 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz45>" + vorsteuerrückforderungvorjahr2 + "</Kz45>" + EscapesequenzErstellen(at + 4);
            }

            if (vorsteuerrückforderung1 != "" && vorsteuerrückforderung2 != "")
            {
                if (vorsteuerrückforderung1 != "0" && vorsteuerrückforderung1 != "0.00" || vorsteuerrückforderung2 != "0" && vorsteuerrückforderung2 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz46>" + vorsteuerrückforderung1 + "</Kz46>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz47>" + vorsteuerrückforderung2 + "</Kz47>" + EscapesequenzErstellen(at + 4);
                }
            }

            if (steuerkorrektursumme != "" && steuerkorrektursumme != "0" && steuerkorrektursumme != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz48>" + steuerkorrektursumme + "</Kz48>" + EscapesequenzErstellen(at + 4);
            }

            if (steuerkorrekturvj1 != "" && steuerkorrekturvj1 != "0" && steuerkorrekturvj1 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz49>" + steuerkorrekturvj1 + "</Kz49>" + EscapesequenzErstellen(at + 4);
            }

            if (steuerkorrekturvj2 != "" && steuerkorrekturvj2 != "0" && steuerkorrekturvj2 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz50>" + steuerkorrekturvj2 + "</Kz50>" + EscapesequenzErstellen(at + 4);
            }

            if (steuerkorrektur1 != "" && steuerkorrektur2 != "")
            {
                if (steuerkorrektur1 != "0" && steuerkorrektur1 != "0.00" || steuerkorrektur2 != "0" && steuerkorrektur2 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz52>" + steuerkorrektur1 + "</Kz52>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz53>" + steuerkorrektur2 + "</Kz53>" + EscapesequenzErstellen(at + 4);
                }
            }

            if (steuerkorrektur3 != "" && steuerkorrektur3 != "0" && steuerkorrektur3 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz59>" + steuerkorrektur3 + "</Kz59>" + EscapesequenzErstellen(at + 4);
            }

            if (steuerkorrektur4 != "" && steuerkorrektur4 != "0" && steuerkorrektur4 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz60>" + steuerkorrektur4 + "</Kz60>" + EscapesequenzErstellen(at + 4);
            }

            if (nichtsteuerbareumsätze1 != "" && nichtsteuerbareumsätze1 != "0" && nichtsteuerbareumsätze1 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz61>" + nichtsteuerbareumsätze1 + "</Kz61>" + EscapesequenzErstellen(at + 4);
            }

            if (nichtsteuerbareumsätze2 != "" && nichtsteuerbareumsätze2 != "0" && nichtsteuerbareumsätze2 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz62>" + nichtsteuerbareumsätze2 + "</Kz62>" + EscapesequenzErstellen(at + 4);
            }

            if (nichtsteuerbareumsätze3 != "" && nichtsteuerbareumsätze3 != "0" && nichtsteuerbareumsätze3 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz63>" + nichtsteuerbareumsätze3 + "</Kz63>" + EscapesequenzErstellen(at + 4);
            }

            if (nichtsteuerbareumsätze4 != "" && nichtsteuerbareumsätze4 != "0" && nichtsteuerbareumsätze4 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz64>" + nichtsteuerbareumsätze4 + "</Kz64>" + EscapesequenzErstellen(at + 4);
            }

            if (nichtsteuerbareumsätze5 != "" && nichtsteuerbareumsätze5 != "0" && nichtsteuerbareumsätze5 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz65>" + nichtsteuerbareumsätze5 + "</Kz65>" + EscapesequenzErstellen(at + 4);
            }

            if (nichtsteuerbareumsätze6 != "" && nichtsteuerbareumsätze6 != "0" && nichtsteuerbareumsätze6 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz66>" + nichtsteuerbareumsätze6 + "</Kz66>" + EscapesequenzErstellen(at + 4);
            }

            if (prämsatz2 != "" && prämsatz2 != "0" && prämsatz2 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz67>" + prämsatz2 + "</Kz67>" + EscapesequenzErstellen(at + 4);
            }

            if (prämbemessung2 != "" && prämbemessung2 != "0" && prämbemessung2 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz69>" + prämbemessung2 + "</Kz69>" + EscapesequenzErstellen(at + 4);
            }

            // The date of the switch is written as "dd.MM.yyyy", for example "01.07.2024".
            // DateTime.MinValue means that no date is set, and then the field is left out.
            if (UStVA.DatumWechselKleinunternehmer != null)
            {
                if (UStVA.DatumWechselKleinunternehmer.Datum != DateTime.MinValue)
                {
                    nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz70>" + XmlConvert.ToString(UStVA.DatumWechselKleinunternehmer.Datum, "dd.MM.yyyy") + "</Kz70>" + EscapesequenzErstellen(at + 4);
                }
            }

            if (margversteuerungssatz2 != "" && margbemessung2 != "")
            {
                if (margversteuerungssatz2 != "0" && margversteuerungssatz2 != "0.00" || margbemessung2 != "0" && margbemessung2 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz73>" + margversteuerungssatz2 + "</Kz73>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz74>" + margbemessung2 + "</Kz74>" + EscapesequenzErstellen(at + 4);
                }
            }

            // Field 76 is written here and field 80 further down under the same condition, so
            // between them come 77, 78 and 79, which keeps ascending field order.
            if (kz76 != "" && kz80 != "")
            {
                if (kz76 != "0" && kz76 != "0.00" || kz80 != "0" && kz80 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz76>" + kz76 + "</Kz76>" + EscapesequenzErstellen(at + 4);
                }
            }

            // Field 77 is written on its own, between 76 and the pair 78/79.
            if (kz77 != "" && kz77 != "0" && kz77 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz77>" + kz77 + "</Kz77>" + EscapesequenzErstellen(at + 4);
            }

            if (kz78 != "" && kz79 != "")
            {
                if (kz78 != "0" && kz78 != "0.00" || kz79 != "0" && kz79 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz78>" + kz78 + "</Kz78>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz79>" + kz79 + "</Kz79>" + EscapesequenzErstellen(at + 4);
                }
            }

            // This repeats the condition used for field 76, so 80 is written exactly when 76 was
            // written.
            if (kz76 != "" && kz80 != "")
            {
                if (kz76 != "0" && kz76 != "0.00" || kz80 != "0" && kz80 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz80>" + kz80 + "</Kz80>" + EscapesequenzErstellen(at + 4);
                }
            }

            if (kz81 != "" && kz81 != "0" && kz81 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz81>" + kz81 + "</Kz81>" + EscapesequenzErstellen(at + 4);
            }

            if (kz83 != "" && kz83 != "0" && kz83 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz83>" + kz83 + "</Kz83>" + EscapesequenzErstellen(at + 4);
            }

            if (kz84 != "" && kz85 != "")
            {
                if (kz84 != "0" && kz84 != "0.00" || kz85 != "0" && kz85 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz84>" + kz84 + "</Kz84>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz85>" + kz85 + "</Kz85>" + EscapesequenzErstellen(at + 4);
                }
            }

            if (kz86 != "" && kz86 != "0" && kz86 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz86>" + kz86 + "</Kz86>" + EscapesequenzErstellen(at + 4);
            }

            if (kz89 != "" && kz89 != "0" && kz89 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz89>" + kz89 + "</Kz89>" + EscapesequenzErstellen(at + 4);
            }

            if (kz91 != "" && kz91 != "0" && kz91 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz91>" + kz91 + "</Kz91>" + EscapesequenzErstellen(at + 4);
            }

            if (kz93 != "" && kz93 != "0" && kz93 != "0.00")
            {
                nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "<Kz93>" + kz93 + "</Kz93>" + EscapesequenzErstellen(at + 4);
            }

            if (kz94 != "" && kz96 != "")
            {
                if (kz94 != "0" && kz94 != "0.00" || kz96 != "0" && kz96 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz94>" + kz94 + "</Kz94>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz96>" + kz96 + "</Kz96>" + EscapesequenzErstellen(at + 4);
                }
            }

            if (kz95 != "" && kz98 != "")
            {
                if (kz95 != "0" && kz95 != "0.00" || kz98 != "0" && kz98 != "0.00")
                {
                    nutzdatenustvoranmeldung += "<Kz95>" + kz95 + "</Kz95>" + EscapesequenzErstellen(at + 4);
                    nutzdatenustvoranmeldung += "<Kz98>" + kz98 + "</Kz98>" + EscapesequenzErstellen(at + 4);
                }
            }

            // Removes one character two before the end: the last position line ends with "\r\n"
            // plus six tabs (at + 4), so this drops the final "\n", not a tab. The closing tag
            // then follows "\r" and five tabs.
            nutzdatenustvoranmeldung = nutzdatenustvoranmeldung.Remove(nutzdatenustvoranmeldung.Length - 2, 1);

            nutzdatenustvoranmeldung = nutzdatenustvoranmeldung + "</Umsatzsteuervoranmeldung>" +
                EscapesequenzErstellen(at + 2) + "</Steuerfall>" + EscapesequenzErstellen(at + 1) +
                "</Anmeldungssteuern>" + EscapesequenzErstellen(at) + "</Nutzdaten>"
                + EscapesequenzErstellen(at - 1) + "</Nutzdatenblock>" + EscapesequenzErstellen(at - 2) + "</DatenTeil>";

            // The returned string already ends with the closing DatenTeil tag.
            return nutzdatenustvoranmeldung;
        }

        /// <summary>
        /// Builds the recapitulative statement payload: company, address and reporting period, then
        /// one line per VAT id for each of the three kinds of supply, read from the ledger.
        /// </summary>
        private string NutzdatenZMDO()
        {
            string nutzdatenzmdo = "";
            // Opens Nutzdaten, the zm element with a fixed version and the unternehmer element.
            nutzdatenzmdo = nutzdatenzmdo + "<Nutzdaten>" + EscapesequenzErstellen(at + 1) + "<zm version=\"000005\">" + EscapesequenzErstellen(at + 2) + "<unternehmer>" + EscapesequenzErstellen(at + 3);
            // The company's VAT id is inserted without escaping.
            nutzdatenzmdo = nutzdatenzmdo + "<knri>" + WindowsControlLibrary.Mandanten.Mandant.Current.UST_ID + "</knri>" + EscapesequenzErstellen(at + 3);

            // The zulassNr block is written with fixed values.
            nutzdatenzmdo = nutzdatenzmdo + "<zulassNr>" + EscapesequenzErstellen(at + 4) + "<zulnr1>N</zulnr1>" + EscapesequenzErstellen(at + 4) + "<zulnr2>1111111</zulnr2>" + EscapesequenzErstellen(at + 3) + "</zulassNr>" + EscapesequenzErstellen(at + 3);
            // If the name is longer than 30 characters, the user is asked whether to cut it.
            // Cancelling keeps the full name, and the later check will then likely reject it. Name
            // is a field, so the cut also applies to any later use.
            if (Name.Length > 30 && Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Unternehmensname\n\"{0}\" ist zu lang. Er darf maximal 30 Zeichen enthalten. Klicken Sie auf 'OK', wenn Sie den Namen abschneiden möchten.", Name),
                WindowsControlLibrary.Globalization.Sprachtools.S_Fehler, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK)
            {
                Name = Name.Substring(0, 30);
            }
            // Unlike the advance return, this uses the split Strasse, with house number and suffix
            // as separate elements.
            nutzdatenzmdo = nutzdatenzmdo + "<anschrift>" + EscapesequenzErstellen(at + 4) + "<name>" + Name + "</name>" + EscapesequenzErstellen(at + 4) + "<strasse>" + Strasse + "</strasse>" + EscapesequenzErstellen(at + 4);
            if (!string.IsNullOrEmpty(Hausnummer))
                nutzdatenzmdo += "<hausnr>" + Hausnummer + "</hausnr>" + EscapesequenzErstellen(at + 4);
            if (!string.IsNullOrEmpty(Hausnummerzusatz))
                nutzdatenzmdo += "<hausnrzusatz>" + Hausnummerzusatz + "</hausnrzusatz>" + EscapesequenzErstellen(at + 4);

            nutzdatenzmdo = nutzdatenzmdo + "<plz>" + PLZ + "</plz>" + EscapesequenzErstellen(at + 4) + "<ort>" + Ort + "</ort>" + EscapesequenzErstellen(at + 4) + "<staat>" + Staat + "</staat>" +
                 EscapesequenzErstellen(at + 4);

            if (!string.IsNullOrEmpty(Telefon))
                nutzdatenzmdo += "<telefon>" + Telefon + "</telefon>" + EscapesequenzErstellen(at + 3);

            nutzdatenzmdo += "</anschrift>" + EscapesequenzErstellen(at + 3);

            // meldeart is "11" for a correction and "10" otherwise. waehrung is always "1".
            nutzdatenzmdo = nutzdatenzmdo + "<zm-zeilen waehrung=\"1\" meldeart=\"" + (ZMeldung.berichtigung ? "11" : "10") + "\">" + EscapesequenzErstellen(at + 4);
            nutzdatenzmdo = nutzdatenzmdo + "<anzeige>" + (ZMeldung.anzeige ? "true" : "false") + "</anzeige>" + EscapesequenzErstellen(at + 4);
            nutzdatenzmdo = nutzdatenzmdo + "<widerruf>" + (ZMeldung.widerruf ? "true" : "false") + "</widerruf>" + EscapesequenzErstellen(at + 4);
            nutzdatenzmdo = nutzdatenzmdo + "<mzr>" + EscapesequenzErstellen(at + 5);
            // The period is written as the Elster quarter value and the statement year.
            nutzdatenzmdo = nutzdatenzmdo + "<quart>" + ZMeldung.Elsterquartal + "</quart>" + EscapesequenzErstellen(at + 5);
            nutzdatenzmdo = nutzdatenzmdo + "<jahr>" + ZMeldung.jahr + "</jahr>" + EscapesequenzErstellen(at + 4) + "</mzr>" + EscapesequenzErstellen(at + 4);

            // {0} is a String.Format placeholder filled with the line number list. The goods query
            // passes both of its lines as a comma-separated list.
            var cmd = "SELECT k.UST,SUM(fpUmsatzHaben-fpUmsatzSoll) AS Betrag " + ZMeldung.CreateQuery() + " AND ustpos.UStZeile IN ({0})\n GROUP BY k.kontoid";

            // Sums per VAT id within one kind of supply. The dictionary is cleared before each of
            // the three queries.
            var Werte = new Dictionary<string, decimal>();

            // The query returns one row per account. Both goods-supply lines are combined through
            // the IN list, so one VAT id can come back in several rows.
            using (var dr = dbConn.getResultReaderEx(String.Format(cmd, ZMeldung.UStZeile_Warenlieferung + "," + ZMeldung.UStZeile_Warenlieferung2)))
            {
                while (dr.Read())
                {
                    decimal Wert;
                    // Betrag is the credit turnover minus the debit turnover of the account,
                    // summed over the selected lines.
                    Wert = dr.GetDecimal("Betrag");
                    // Amounts are summed per VAT id with spaces removed, so accounts with the same
                    // id written in different ways are added together.
                    var Key = dr.GetString("UST").Replace(" ", "");
                    if (Werte.ContainsKey(Key))
                    {
                        Wert += Werte[Key];
                        Werte[Key] = Wert;
                    }
                    else
                    {
                        Werte.Add(Key, Wert);
                    }
                }
            }

            foreach (var key in Werte.Keys)
            {
                // Amounts are rounded to whole units with "F0". Negative sums are written as is.
                nutzdatenzmdo = nutzdatenzmdo + "<zeile umsatzart=\"L\">" + EscapesequenzErstellen(at + 5) + "<knre>" + key + "</knre>" + EscapesequenzErstellen(at + 5) + "<betrag>" + Werte[key].ToString("F0") + "</betrag>" + EscapesequenzErstellen(at + 4) + "</zeile>" + EscapesequenzErstellen(at + 4);
            }

            // Cleared so that goods-supply sums are not carried over into the
            // triangular-transaction lines.
            Werte.Clear();
            // Triangular transactions use their own line, and their lines carry umsatzart "D".
            using (var dr = dbConn.getResultReaderEx(String.Format(cmd, ZMeldung.UStZeile_Dreiecksgeschäft)))
            {
                while (dr.Read())
                {
                    decimal Wert;
                    Wert = dr.GetDecimal("Betrag");
                    var Key = dr.GetString("UST").Replace(" ", "");
                    if (Werte.ContainsKey(Key))
                    {
                        Wert += Werte[Key];
                        Werte[Key] = Wert;
                    }
                    else
                    {
                        Werte.Add(Key, Wert);
                    }
                }
            }

            foreach (var key in Werte.Keys)
            {
                nutzdatenzmdo = nutzdatenzmdo + "<zeile umsatzart=\"D\">" + EscapesequenzErstellen(at + 5) + "<knre>" + key + "</knre>" + EscapesequenzErstellen(at + 5) + "<betrag>" + Werte[key].ToString("F0") + "</betrag>" + EscapesequenzErstellen(at + 4) + "</zeile>" + EscapesequenzErstellen(at + 4);
            }

            Werte.Clear();
            // Other services use their own line, and their lines carry umsatzart "S".
            using (var dr = dbConn.getResultReaderEx(String.Format(cmd, ZMeldung.UStZeile_SonstigeLeistungen)))
            {
                while (dr.Read())
                {
                    decimal Wert;
                    Wert = dr.GetDecimal("Betrag");
                    var Key = dr.GetString("UST").Replace(" ", "");
                    if (Werte.ContainsKey(Key))
                    {
                        Wert += Werte[Key];
                        Werte[Key] = Wert;
                    }
                    else
                    {
                        Werte.Add(Key, Wert);
                    }
                }
            }

            foreach (var key in Werte.Keys)
            {
                nutzdatenzmdo = nutzdatenzmdo + "<zeile umsatzart=\"S\">" + EscapesequenzErstellen(at + 5) + "<knre>" + key + "</knre>" + EscapesequenzErstellen(at + 5) + "<betrag>" + Werte[key].ToString("F0") + "</betrag>" + EscapesequenzErstellen(at + 4) + "</zeile>" + EscapesequenzErstellen(at + 4);
            }

            Werte.Clear();

            // Closes the lines block after all three kinds. If a kind has no rows, it simply adds
            // no lines.
            nutzdatenzmdo = nutzdatenzmdo + "</zm-zeilen>" + EscapesequenzErstellen(at + 2);

            nutzdatenzmdo = nutzdatenzmdo + "</unternehmer>" + EscapesequenzErstellen(at + 1) + "</zm>" + EscapesequenzErstellen(at) + "</Nutzdaten>" + EscapesequenzErstellen(at - 1) + "</Nutzdatenblock>" + EscapesequenzErstellen(at - 2) + "</DatenTeil>";

            return nutzdatenzmdo;
        }

        /// <summary>
        /// Escapes &amp;, &lt;, &gt;, " and ' for use in element text and attribute values. A null
        /// or empty string is returned unchanged.
        /// </summary>
        private string ZeichenXMLFormartieren(string zeichenkette)
        {
            if (!string.IsNullOrEmpty(zeichenkette))
            {
                zeichenkette = SecurityElement.Escape(zeichenkette);
            }

            return zeichenkette;
        }

        /// <summary>
        /// Takes the string's bytes in the system ANSI code page and reads them again as UTF-8.
        /// This undoes UTF-8 text that was read as ANSI.
        /// </summary>
        public static string DekodiereUTF8(string Zeichenkette)
        {
            // Encoding.Default is the system ANSI code page. Characters that the code page cannot
            // hold are replaced before the bytes are read again as UTF-8.
            byte[] a = Encoding.Default.GetBytes(Zeichenkette);
            Zeichenkette = Encoding.UTF8.GetString(a);
            return Zeichenkette;
        }

        /// <summary>
        /// Returns a null-terminated UTF-8 copy in unmanaged memory. The caller owns it and must
        /// release it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr KodiereUTF8(string Zeichenkette)
        {
            IntPtr h = IntPtr.Zero;
            byte[] a = Encoding.UTF8.GetBytes(Zeichenkette);
            // One byte more than the UTF-8 length is allocated for the terminating zero. For
            // example, "ä" is two UTF-8 bytes, so three bytes are allocated.
            h = Marshal.AllocHGlobal(a.Length + 1);
            Marshal.Copy(a, 0, h, a.Length);
            Marshal.WriteByte(h, a.Length, 0x00);
            return h;
        }
    }
}
