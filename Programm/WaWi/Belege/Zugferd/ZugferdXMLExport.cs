/*
 * Builds the cross-industry invoice XML for one document as a single string, and works out the PDF
 * file name and export folder that go with it. The constructor reads the document and the
 * settings. Parameterinitialisieren then gathers the order documents, the first delivery note and
 * the EU flag that later steps read. XMLKopferstellen calls the section builders in a fixed order,
 * and each one appends indented elements to the shared XML field at the shared indent base at. A
 * failed data check throws out of the constructor and leaves XML incomplete. The public path
 * methods use PDFName but take no part in the XML build.
 */
using DatabaseLibrary;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Zahlungsbedingungen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.ZephirEinrichtung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using Daten.Basis.Dms;
using Mandanten = WindowsControlLibrary.Mandanten;
using BankenControls = WindowsControlLibrary.BankenControls;

namespace WaWi.Belege.Zugferd
{
    /// <summary>
    /// One instance serves one document. All the work runs in the constructor, and the results are
    /// left in the public XML and PDFName fields, so there is no separate build call to make.
    /// </summary>
    public class ZugferdXMLExport
    {
        public User User;
        private DbConnection dbConn;
        public IBeleg Beleg;
        public WaWiEinrichtung.WaWiEinrichtung WE;
        /// <summary>
        /// Delivery note document found through the predecessor chain of the article positions
        /// during initialization. RechnungsLieferscheinerstellen writes the header delivery block
        /// only when this is set, so a document without any delivery note in its history has no
        /// ApplicableHeaderTradeDelivery.
        /// </summary>
        private IBeleg lieferschein;
        /// <summary>
        /// Distinct order documents of the article positions, keyed by the order number as text.
        /// Parameterinitialisieren fills it, and RechnungsAufträgeerstellen writes one seller order
        /// reference per entry.
        /// </summary>
        public Dictionary<string, IBeleg> Belegnummern;
        private FiBuParameter fibuParam;
        private ZephirEinrichtung ze;
        /// <summary>
        /// Defaults to true, but the constructor always overwrites it. VollständigerVerzeichnisPfad
        /// ORs it with its own argument, so a true value stored here cannot be switched off by
        /// passing false later.
        /// </summary>
        private bool exportPfadNutzen = true;
        /// <summary>
        /// Stays false unless EULANDBestimmen matches one of its codes. SteuerCodeBestimmen reads
        /// it for zero-rate customers outside DE, so it must be set before any section builder
        /// runs.
        /// </summary>
        private bool euLand;
        /// <summary>
        /// Copied from IstSchlussrechnung. When true, the totals, tax groups, skonto amounts and
        /// payment amounts use the Gaeb variants, and the extra allowance and invoice reference
        /// blocks are written.
        /// </summary>
        private bool gaebmodus;
        public bool Inland;
        public bool Istrechnung;
        /// <summary>
        /// Base indentation depth for every appended element. ErstelleXML resets it to zero, and
        /// each builder adds a fixed offset that matches the element's nesting, so changing it
        /// shifts the whole document.
        /// </summary>
        private int at = 0;
        /// <summary>
        /// Language ID fetched in the constructor. It selects the footer text and the payment term
        /// text.
        /// </summary>
        private int sprachID;
        private string belegangabe;

        /// <summary>
        /// Set by Zahlungsartausgeben and read right after that call in
        /// RechnungsZahlungsdatenerstellenTeil2, which writes it as the payment means type code.
        /// </summary>
        public string CodeZahlungsart;
        private string dokumentcode;
        /// <summary>
        /// Scratch value that every SteuerCodeBestimmen call site overwrites. It only holds the
        /// category of the last call, so it must be read right after it is assigned.
        /// </summary>
        private string steuercode;
        /// <summary>
        /// Fixed tax category codes. SteuerCodeBestimmen picks from them, and the tax sections
        /// compare against them to decide whether to write a rate or an exemption note.
        /// </summary>
        private string steuercodeAusland = "G";
        private string steuercodeBefreiung = "E";
        private string steuercodeBefreiungWaren = "Z";
        private string steuercodeDienstleistung = "O";
        private string steuercodeInnerGemein = "K";
        private string steuercodeNormal = "S";

        public string PDFName;
        /// <summary>
        /// Built in RechnungsZahlungsdatenerstellenTeil1 and reused as the mandate ID in the
        /// payment terms, so Teil1 has to run before RechnungsZahlungsBedingungenerstellen.
        /// </summary>
        private string verwenungszweck;
        /// <summary>
        /// The complete invoice document. XMLKopferstellen starts it from scratch, and every
        /// builder extends it by string concatenation in document order.
        /// </summary>
        public string XML;

        /// <summary>
        /// Erstellt die XML Quelldatei für die Integration in PDF Rechnungen. Der Schema des XML enthält Felder, die zum Mandanten, Geschäftspartner und Belegtyp gehört.
        /// </summary>
        /// <param name="User">Der aktuelle Benutzer(wichtig für die Datenbankverbindung)</param>
        /// <param name="Beleg">Der Beleg der exportiert werden soll</param>
        /// <param name="WE">Die aktuelle WaWi-Parametrierung</param>
        /// <param name="Exportpfadnutzen">Wenn true wird versucht vorher den Profilbasierten Pfad so der Benutzer einen hat zu bekommen</param>
        public ZugferdXMLExport(User User, IBeleg Beleg, WaWiEinrichtung.WaWiEinrichtung WE, bool Exportpfadnutzen)
        {
            this.User = User;
            this.dbConn = this.User.Datenbankverbindung;
            this.Beleg = Beleg;
            this.WE = WE;
            // Type sign plus document number. Every validation message includes it, so the user
            // can tell which document failed the export.
            this.belegangabe = BelegeToolkit.BelegTypKurzzeichen(Beleg.BelegTyp) + " " + Beleg.BelegNummer;
            fibuParam = FiBuParameter.GetFibuParameter();
            exportPfadNutzen = Exportpfadnutzen;
            // A final invoice switches the whole export to the GAEB amounts. The document type
            // code, however, depends on IstGaebBeleg, not on this flag.
            this.gaebmodus = this.Beleg.IstSchlussrechnung;
            if (BelegTypen.IstRechnungsbeleg(this.Beleg.BelegTyp))
            {
                Istrechnung = true;
            }
            // SprachIDHolen fills these three values by reference, but only the returned language
            // ID is kept; the ref results are discarded.
            int verkäuferID = 0;
            int artikelsucheinkauf = 0;
            string WaehrungsKuerzel = "";
            // The setup object must be loaded first because SprachIDHolen receives it.
            ze = ZephirEinrichtung.GetEinrichtung();
            sprachID = Belege.Base.Belege.SprachIDHolen(Beleg, ref verkäuferID, ref artikelsucheinkauf, ref WaehrungsKuerzel, ze);
            #region X-Method
            // The order matters here. Initialization fills euLand, Belegnummern and lieferschein,
            // which the XML builders read. An exception from a builder leaves the constructor, so
            // PDFName is then never assigned.
            Parameterinitialisieren();
            ErstelleXML();
            #endregion
            #region Y-Method
            // Set only after the XML has been built without error. It is the file name without a
            // folder; VollständigerDateiPfad combines it with the export directory.
            PDFName = DateinamenAusgeben(Beleg);
            #endregion
        }
        #region Methods
        /// <summary>
        /// Picks the document type code by precedence: proforma first, then GAEB invoices by type
        /// key, then credit notes by the correction print flag, otherwise the default. For example,
        /// a GAEB invoice with OrdnungszahlA yields 877, while the same invoice without the GAEB
        /// flag falls through to 380. RechnungsAbschlägeErstellen passes an earlier invoice's type
        /// and key but the current document's print settings.
        /// </summary>
        private string DokumentCodeBestimmen(BelegTyp Belegtyp, bool IstGaebBeleg, BelegDruckeinstellungen Druckeinstellungen, TypSchlüssel Typschlüssel)
        {
            string DokumentCode;
            if (BelegTypen.IstProformarechnung(Belegtyp))
            {
                DokumentCode = "386";
            }
            else if (BelegTypen.IstRechnungsbeleg(Belegtyp) & IstGaebBeleg)
            {
                if (Typschlüssel == TypSchlüssel.PreisgleitendeRechnung)
                {
                    DokumentCode = "875";
                }
                else if (Typschlüssel == TypSchlüssel.OrdnungszahlR)
                {
                    DokumentCode = "876";
                }
                else if (Typschlüssel == TypSchlüssel.OrdnungszahlA)
                {
                    DokumentCode = "877";
                }
                else
                {
                    DokumentCode = "380";
                }
            }
            else if (BelegTypen.IstGutschriftbeleg(Belegtyp))
            {
                // The print settings are a flag set. Only the Rechnungskorrektur bit is tested, so
                // other bits in it do not affect the result.
                if ((Druckeinstellungen & BelegDruckeinstellungen.Rechnungskorrektur) != 0)
                {
                    DokumentCode = "384";
                }
                else
                {
                    DokumentCode = "381";
                }
            }
            else
            {
                DokumentCode = "380";
            }

            return DokumentCode;
        }
        /// <summary>
        /// Diese Methode erstellt die XML Datei die später in eine ZugFerd Rechnung eingefügt wird.
        /// </summary>
        private void ErstelleXML()
        {
            // Resetting the depth before each build keeps the indentation starting at the root
            // element.
            at = 0;
            XMLKopferstellen();
        }

        /// <summary>
        /// Returns a line break followed by Häufigkeit tabs, so every element starts on its own
        /// line at its depth. For 3 it returns CR LF plus three tabs. Zero or a negative count
        /// returns CR LF alone.
        /// </summary>
        private string EscapesequenzErstellen(int Häufigkeit)
        {
            string leerRaum = "\r\n";
            for (int i = 0; i < Häufigkeit; i++)
            {
                leerRaum = leerRaum + "\t";
            }

            return leerRaum;
        }
        private void EULANDBestimmen()
        {
            // Contains is a substring test, so any Intrastat value that holds one of the listed
            // pairs matches, not only an exact two-letter code. The method only ever sets the flag
            // to true. It reads the partner's own address, not the document address used for the
            // buyer.
            if ((Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("DE"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("BE"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("BG"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("DK"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("EE"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("FI"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("FR"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("GR"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("IE"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("IT"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("HR"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("LV"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("LT"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("LU"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("MT"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("NL"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("AT"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("PL"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("PT"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("RO"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("SE"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("SK"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("SI"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("ES"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("CZ"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("HU"))
                || (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat.Contains("CY")))
            {
                euLand = true;
            }
        }
        /// <summary>
        /// Follows each position's predecessor chain for up to five levels and returns the first
        /// predecessor that sits on a delivery note, ending the whole search there. With
        /// LieferscheinSetzen true, that note's document is also stored in lieferschein. Any
        /// exception, for instance from the cast to BelegBase, is swallowed. Because the result is
        /// only assigned after the cast, the method then returns null.
        /// </summary>
        private IArtikelPosition LieferscheinPositionFiltern(ArtikelPositionsCollection Positionen, bool LieferscheinSetzen = true)
        {
            IArtikelPosition PositionsReferenz = null;
            try
            {
                // Positions are scanned in collection order, so when several delivery notes exist,
                // the first position that reaches one decides which note is used.
                foreach (IArtikelPosition Pos in Positionen)
                {
                    if (Pos.VorgängerPosition != null)
                    {
                        if (BelegTypen.IstLieferschein(Pos.VorgängerPosition.Beleg.BelegTyp))
                        {
                            if (LieferscheinSetzen)
                            {
                                lieferschein = (BelegBase)Pos.VorgängerPosition.Beleg;
                            }
                            PositionsReferenz = Pos.VorgängerPosition;
                            break;
                        }
                        else if (Pos.VorgängerPosition.VorgängerPosition != null)
                        {
                            if (BelegTypen.IstLieferschein(Pos.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp))
                            {
                                if (LieferscheinSetzen)
                                {
                                    lieferschein = (BelegBase)Pos.VorgängerPosition.VorgängerPosition.Beleg;
                                }
                                PositionsReferenz = Pos.VorgängerPosition.VorgängerPosition;
                                break;
                            }
                            else if (Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition != null)
                            {
                                if (BelegTypen.IstLieferschein(Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp))
                                {
                                    if (LieferscheinSetzen)
                                    {
                                        lieferschein = (BelegBase)Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg;
                                    }
                                    PositionsReferenz = Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition;
                                    break;
                                }
                                else if (Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition != null)
                                {
                                    if (BelegTypen.IstLieferschein(Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp))
                                    {
                                        if (LieferscheinSetzen)
                                        {
                                            lieferschein = (BelegBase)Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg;
                                        }
                                        PositionsReferenz = Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition;
                                        break;
                                    }
                                    else if ((Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition != null) && (BelegTypen.IstLieferschein(Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg.BelegTyp)))
                                    {
                                        if (LieferscheinSetzen)
                                        {
                                            lieferschein = (BelegBase)Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.Beleg;
                                        }
                                        PositionsReferenz = Pos.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition.VorgängerPosition;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return PositionsReferenz;
        }
        private void Parameterinitialisieren()
        {
            // Inland compares land IDs with the client's default land. euLand, by contrast, comes
            // from the Intrastat code text of the same partner address.
            Inland = Mandanten.Mandant.Current.DefaultLandID == Beleg.Geschäftspartner.Anschrift.LandID;
            EULANDBestimmen();
            // Recreated on every call, so repeated initialization does not keep orders from an
            // earlier pass.
            Belegnummern = new Dictionary<string, IBeleg>();
            foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
            {
                // A position without an order position, or without that position's document, gives
                // an empty key and is skipped. A repeated order number keeps the first document.
                // For example, three positions from order 500 and one from order 501 yield two
                // entries.
                string schlüssel = pos != null && pos.BestellungsPosition != null && pos.BestellungsPosition.Beleg != null ? pos.BestellungsPosition.Beleg.BelegNummer.ToString() : "";
                if (schlüssel != "" && !Belegnummern.ContainsKey(schlüssel))
                {
                    Belegnummern.Add(schlüssel, pos.BestellungsPosition.Beleg);
                }
            }
            // Called only for its side effect of setting lieferschein. The returned position is
            // not needed here.
            LieferscheinPositionFiltern(Beleg.ArtikelPositionen);
        }
        /// <summary>
        /// Runs only in GAEB mode. It lists every earlier document that the lookup returns for the
        /// first main-document ID as an InvoiceReferencedDocument, with that document's number,
        /// date and its own type code. Nothing is written when no main-document ID comes back. Null
        /// entries in the result are skipped.
        /// </summary>
        private void RechnungsAbschlägeErstellen()
        {
            if (gaebmodus)
            {
                int[] hbIDs = Belegdruck.GetHautbelegIDs(Beleg);
                if (hbIDs != null && hbIDs.Length > 0)
                {
                    ZephirDataTable abrtable;
                    // Only the first main-document ID is used. The table returned through out is
                    // not read here; only the dictionary values produce output.
                    Dictionary<int, GaebPosition> abrdict = GaebSupport.ABRUndStornobelege(Beleg.ID, Beleg.BelegDatum, hbIDs[0], out abrtable, "0", "0", false, false, true, false, true);
                    foreach (KeyValuePair<int, GaebPosition> pair in abrdict)
                    {
                        if (pair.Value != null)
                        {
                            // The type code uses the earlier document's own type and key. With
                            // IstGaebBeleg forced to true, an earlier invoice gets a GAEB-specific
                            // code.
                            string DokumentCode = DokumentCodeBestimmen(pair.Value.Belegtyp, true, Beleg.BelegDruckeinstellungen, pair.Value.Schlüssel);
                            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:InvoiceReferencedDocument>" + EscapesequenzErstellen(at + 4) + "<ram:IssuerAssignedID>" + pair.Value.BelegNummer + "</ram:IssuerAssignedID>" + EscapesequenzErstellen(at + 4) + "<ram:TypeCode>" + DokumentCode + "</ram:TypeCode>" + EscapesequenzErstellen(at + 4) + "<ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 5) + "<qdt:DateTimeString format=\"102\">" + XmlConvert.ToString(pair.Value.BelegDatum.Datum, "yyyyMMdd") + "</qdt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 3) + "</ram:InvoiceReferencedDocument>";
                        }
                    }
                }
            }
        }
        private void RechnungsAllgemeinedatenerstellen()
        {
            XML = XML + EscapesequenzErstellen(at + 1) + "<rsm:ExchangedDocument>" + EscapesequenzErstellen(at + 2) + "<ram:ID>" + Beleg.BelegNummer + "</ram:ID>";
            // Stored in a field as well as written, though within this class only this method
            // reads it.
            dokumentcode = DokumentCodeBestimmen(Beleg.BelegTyp, Beleg.IstGaebBeleg, Beleg.BelegDruckeinstellungen, Beleg.TypSchlüssel);
            XML = XML + EscapesequenzErstellen(at + 2) + "<ram:TypeCode>" + dokumentcode + "</ram:TypeCode>" + EscapesequenzErstellen(at + 2) + "<ram:IssueDateTime>" + EscapesequenzErstellen(at + 3) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>"
                    + EscapesequenzErstellen(at + 2) + "</ram:IssueDateTime>";
            // The invoice note is escaped with SecurityElement.Escape, so characters such as & or
            // < in user text cannot break the markup.
            if (!string.IsNullOrEmpty(Beleg.Fakturahinweis))
            {
                XML = XML + EscapesequenzErstellen(at + 2) + "<ram:IncludedNote>" + EscapesequenzErstellen(at + 3) + "<ram:Content>" + System.Security.SecurityElement.Escape(Beleg.Fakturahinweis) + "</ram:Content>" + EscapesequenzErstellen(at + 2) + "</ram:IncludedNote>";
            }
            BelegtypDruckparameter belegTypParams = WE.GetBelegtypDruckparameter(Beleg.BelegTyp, false);
            string BelegFuss = "";
            // With no text ID, the footer comes from the RTF stored in the print parameters.
            // Otherwise the language text for sprachID is fetched, and the RTF is used when that
            // lookup returns null. Only the language-text branch appends the footer as a second
            // IncludedNote.
            if (belegTypParams.BelegfussTextID == 0)
            {
                BelegFuss = RichTextConverter.ConvertRtfToText(belegTypParams.BelegfussRtf);
            }
            else
            {
                bool useFallback;
                // The contact person's ISO and CSV language codes refine the lookup. Without a
                // contact person, empty strings are passed. The fallback flag is not used.
                string sprachtext = Belege.Base.Belege.SprachTextHolen(new WindowsControlLibrary.SpecialControls.MehrsprachenText(belegTypParams.BelegfussTextID), sprachID, Beleg.Ansprechpartner?.Sprachkürzeliso ?? "", Beleg.Ansprechpartner?.Sprachkürzelcsv ?? "", out useFallback);
                BelegFuss = sprachtext == null ? RichTextConverter.ConvertRtfToText(belegTypParams.BelegfussRtf) : RichTextConverter.ConvertRtfToText(sprachtext);
                if (!string.IsNullOrEmpty(BelegFuss)) { XML = XML + EscapesequenzErstellen(at + 2) + "<ram:IncludedNote>" + EscapesequenzErstellen(at + 3) + "<ram:Content>" + System.Security.SecurityElement.Escape(BelegFuss) + "</ram:Content>" + EscapesequenzErstellen(at + 2) + "</ram:IncludedNote>"; }
            }
            XML = XML + EscapesequenzErstellen(at + 1) + "</rsm:ExchangedDocument>";
        }
        /// <summary>
        /// Emits one trade line item per article position and per text position, in document order.
        /// posnr counts every position, so a text position's LineID is its place in the whole list:
        /// with an article, a text and another article, the text line gets LineID 2. Article lines
        /// use their own position number instead. Positions of any other kind are skipped but still
        /// advance posnr.
        /// </summary>
        private void RechnungsArtikeldatenerstellen()
        {
            int posnr = 0;
            foreach (IPosition Position in Beleg.Positionen)
            {
                posnr++;
                if (Position is FolgeArtikelPosition)
                {
                    FolgeArtikelPosition ArtikelPosition = Position as FolgeArtikelPosition;
                    XML = XML + EscapesequenzErstellen(at + 2) + "<ram:IncludedSupplyChainTradeLineItem>";
                    #region AssociatedDocumentLineDocument
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:AssociatedDocumentLineDocument>" + EscapesequenzErstellen(at + 4) + "<ram:LineID>" + System.Security.SecurityElement.Escape(ArtikelPosition.BelegPositionsNummer) + "</ram:LineID>" + EscapesequenzErstellen(at + 4) + "<ram:LineStatusReasonCode>DETAIL</ram:LineStatusReasonCode>";
                    // The short and long texts are only exported when the position's print view
                    // has the matching flag. Each text becomes its own IncludedNote after the RTF
                    // is converted to plain text.
                    string KurzText = ArtikelPosition.ArtikelDruckAnsicht.IsFlagSet(ArtikelDruckAnsicht.Kurztext) ? RichTextConverter.ConvertRtfToText(ArtikelPosition.KurzText) : null;
                    string LangText = ArtikelPosition.ArtikelDruckAnsicht.IsFlagSet(ArtikelDruckAnsicht.Langtext) ? RichTextConverter.ConvertRtfToText(ArtikelPosition.LangText) : null;
                    if (!string.IsNullOrEmpty(KurzText))
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:IncludedNote>" + EscapesequenzErstellen(at + 5) + "<ram:Content>" + System.Security.SecurityElement.Escape(KurzText) + "</ram:Content>" + EscapesequenzErstellen(at + 4) + "</ram:IncludedNote>";
                    }
                    if (!string.IsNullOrEmpty(LangText))
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:IncludedNote>" + EscapesequenzErstellen(at + 5) + "<ram:Content>" + System.Security.SecurityElement.Escape(LangText) + "</ram:Content>" + EscapesequenzErstellen(at + 4) + "</ram:IncludedNote>";
                    }
                    XML = XML + EscapesequenzErstellen(at + 3) + "</ram:AssociatedDocumentLineDocument>";
                    #endregion
                    #region SpecifiedTradeProduct
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeProduct>" + EscapesequenzErstellen(at + 4) + "<ram:SellerAssignedID>" + System.Security.SecurityElement.Escape(ArtikelPosition.ArtikelNummer) + "</ram:SellerAssignedID>";
                    if (!string.IsNullOrEmpty(ArtikelPosition.Kundenartikelnummer))
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:BuyerAssignedID>" + System.Security.SecurityElement.Escape(ArtikelPosition.Kundenartikelnummer) + "</ram:BuyerAssignedID>";
                    }
                    // The language variant of the name is tried first, and an empty result falls
                    // back to Bezeichnung1. If that is empty too, the export stops with an
                    // exception that names the article number.
                    string Artikelbezeichnung = RichTextConverter.ConvertRtfToText(ArtikelPosition.ArtikelbezeichnungSprachvariante);
                    Artikelbezeichnung = Artikelbezeichnung == "" ? ArtikelPosition.Bezeichnung1 : Artikelbezeichnung;
                    if (string.IsNullOrEmpty(Artikelbezeichnung))
                    {
                        throw new Exception(Sprachtools.Translate("Die Artikelbezeichnung von Position {0} darf nicht leer sein.", new object[] { ArtikelPosition.ArtikelNummer }));
                    }
                    else
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:Name>" + System.Security.SecurityElement.Escape(Artikelbezeichnung) + "</ram:Name>";
                    }
                    // The description needs the article because the unit shown below falls back to
                    // the article's sales unit when no supplier article is set.
                    if (ArtikelPosition.Artikel != null)
                    {
                        string Beschreibung = "";
                        string SNT = "";
                        // Serial, batch and drawing numbers are added when a position tracks them
                        // for stock plus sale. On sales documents, tracking for sale alone is
                        // enough.
                        if (ArtikelPosition.SerienNrVerwOhneArtikelLaden == Artikel.Artikelstamm.SerienNrVerw.LagerPlusVerkauf ||
                            ArtikelPosition.ChargenNrVerwOhneArtikelLaden == Artikel.Artikelstamm.ChargenNrVerw.LagerPlusVerkauf ||
                            ArtikelPosition.ZeichnungsNrVerw == Artikel.Artikelstamm.ZeichnungsNrVerw.LagerPlusVerkauf ||
                            (BelegTypen.IstVerkaufbeleg(this.Beleg.BelegTyp) &&
                            (ArtikelPosition.SerienNrVerwOhneArtikelLaden == Artikel.Artikelstamm.SerienNrVerw.Verkauf ||
                            ArtikelPosition.ChargenNrVerwOhneArtikelLaden == Artikel.Artikelstamm.ChargenNrVerw.Verkauf ||
                            ArtikelPosition.ZeichnungsNrVerw == Artikel.Artikelstamm.ZeichnungsNrVerw.Verkauf)))
                        {
                            SNT = BasisArtikelPosition.Stringbauen(ArtikelPosition);
                        }

                        if (!string.IsNullOrEmpty(SNT))
                        {
                            // The text is prefixed with a line break, so the serial text starts on
                            // its own line in the description.
                            Beschreibung = Beschreibung + "\n" + SNT;
                            Beschreibung.Trim();
                        }

                        // A price per quantity other than one appends a translated note with the
                        // quantity, the unit name and the net unit price in the document's
                        // currency and price decimals. For example, MengeProPreis 100 gives a text
                        // of the form Einzelpreis pro 100 followed by the unit and the price.
                        if (ArtikelPosition.MengeProPreis != 1)
                        {
                            Beschreibung += Sprachtools.Translate("Einzelpreis pro {0} {1}: {2}", new object[] { Format.AnzeigeMax4NKS(ArtikelPosition.MengeProPreis), (ArtikelPosition.Lieferantenartikel != null ? ArtikelPosition.Lieferantenartikel.WaWiEinheit : ArtikelPosition.Artikel.BasisArtikel.VkEinheit).Bezeichnung, ArtikelPosition.Beleg.WertAnzeigen(ArtikelPosition.EinzelPreisNetto, ArtikelPosition.Beleg.NksPreise).ToString() + " " + ArtikelPosition.Beleg.Währung.WKZ });
                            Beschreibung.Trim();
                        }

                        if (!string.IsNullOrEmpty(Beschreibung))
                        {
                            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:Description>" + System.Security.SecurityElement.Escape(Beschreibung) + "</ram:Description>";
                        }
                    }
                    bool hatArtikelNummer2 = false;

                    // Artikelnummer 2 and Bezeichnung 2 each become a separate product
                    // characteristic, written only when its own value is non-empty.
                    if (!string.IsNullOrEmpty(ArtikelPosition.ArtikelNummer2) || !string.IsNullOrEmpty(ArtikelPosition.Bezeichnung2))
                    {
                        hatArtikelNummer2 = true;
                    }
                    if (hatArtikelNummer2)
                    {
                        if (!string.IsNullOrEmpty(ArtikelPosition.ArtikelNummer2))
                        {
                            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ApplicableProductCharacteristic>";
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:Description>Artikelnummer 2</ram:Description>" + EscapesequenzErstellen(at + 5) + "<ram:Value>" + System.Security.SecurityElement.Escape(ArtikelPosition.ArtikelNummer2) + "</ram:Value>";
                            XML = XML + EscapesequenzErstellen(at + 4) + "</ram:ApplicableProductCharacteristic>";
                        }
                        if (!string.IsNullOrEmpty(ArtikelPosition.Bezeichnung2))
                        {
                            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ApplicableProductCharacteristic>";
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:Description>Bezeichnung 2</ram:Description>" + EscapesequenzErstellen(at + 5) + "<ram:Value>" + System.Security.SecurityElement.Escape(ArtikelPosition.Bezeichnung2) + "</ram:Value>";
                            XML = XML + EscapesequenzErstellen(at + 4) + "</ram:ApplicableProductCharacteristic>";
                        }
                    }
                    XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeProduct>";
                    #endregion
                    #region SpecifiedLineTradeAgreement
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedLineTradeAgreement>";
                    // The seller order reference is written only for positions that have an
                    // order position with a document, like the buyer order check below.
                    if (ArtikelPosition.BestellungsPosition != null && ArtikelPosition.BestellungsPosition.Beleg != null)
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SellerOrderReferencedDocument>" + EscapesequenzErstellen(at + 5) + "<ram:IssuerAssignedID>" + ArtikelPosition.BestellungsPosition.Beleg.BelegNummer + "</ram:IssuerAssignedID>" + EscapesequenzErstellen(at + 5) + "<ram:LineID>" + System.Security.SecurityElement.Escape(ArtikelPosition.BestellungsPosition.BelegPositionsNummer) + "</ram:LineID>"
                                                + EscapesequenzErstellen(at + 5) + "<ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 6) + "<qdt:DateTimeString format=\"102\">" + XmlConvert.ToString(ArtikelPosition.BestellungsPosition.Beleg.BelegDatum.Datum, "yyyyMMdd") + "</qdt:DateTimeString>" + EscapesequenzErstellen(at + 5) + "</ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 4) + "</ram:SellerOrderReferencedDocument>";
                    }
                    // The buyer's order number is taken from the second number of the order
                    // document, not from the invoice.
                    if (ArtikelPosition.BestellungsPosition != null && ArtikelPosition.BestellungsPosition.Beleg != null && !string.IsNullOrEmpty(ArtikelPosition.BestellungsPosition.Beleg.BelegNummer2))
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:BuyerOrderReferencedDocument>" + EscapesequenzErstellen(at + 5) + "<ram:IssuerAssignedID>" + System.Security.SecurityElement.Escape(ArtikelPosition.BestellungsPosition.Beleg.BelegNummer2) + "</ram:IssuerAssignedID>" + EscapesequenzErstellen(at + 4) + "</ram:BuyerOrderReferencedDocument>";
                    }

                    // Checked before any price is written. A negative list price or a negative
                    // price after discount stops the whole export.
                    if ((ArtikelPosition.EinzelPreisNetto < 0.0M) || (ArtikelPosition.EinzelPreisNettoNachRabatt < 0.0M))
                    {
                        throw new Exception(Sprachtools.Translate("Der Positionseinzelpreis darf nicht negativ sein.", new object[] { }));
                    }
                    // The gross unit price comes from the shared helper. decimal.ToString with an
                    // empty format uses the current culture, and the comma replacement turns a
                    // decimal comma into a point; for example, 12,5 becomes 12.5.
                    Decimal artikeleinzelpreis = Belege.Base.Belege.PositionsEinzelpreisProBerechnen(ArtikelPosition.EinzelPreisNetto, ArtikelPosition.MengeProPreis, 11);

                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:GrossPriceProductTradePrice>" + EscapesequenzErstellen(at + 5) + "<ram:ChargeAmount>" + artikeleinzelpreis.ToString("").Replace(",", ".") + "</ram:ChargeAmount>";

                    if (ArtikelPosition.Rabatt != 0)
                    {
                        decimal artikelrabattpreis = Belege.Base.Belege.PositionsEinzelpreisProBerechnen(ArtikelPosition.RabattAbsolutEinzelPreis, ArtikelPosition.MengeProPreis, 11);

                        // A positive discount is written with indicator false, a negative one with
                        // indicator true. The percentage has eleven decimals; Rabatt 10 gives
                        // 10.00000000000. The basis is the gross unit price, and the actual amount
                        // is the absolute discount per unit from the same helper.
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:AppliedTradeAllowanceCharge>" + EscapesequenzErstellen(at + 6) + "<ram:ChargeIndicator>" + EscapesequenzErstellen(at + 7) + "<udt:Indicator>" + (ArtikelPosition.Rabatt > 0 ? "false" : "true") + "</udt:Indicator>" + EscapesequenzErstellen(at + 6) + "</ram:ChargeIndicator>" + EscapesequenzErstellen(at + 6) + "<ram:CalculationPercent>" + ArtikelPosition.Rabatt.ToString("f11").Replace(",", ".") + "</ram:CalculationPercent>" + EscapesequenzErstellen(at + 6) + "<ram:BasisAmount>" + artikeleinzelpreis.ToString("").Replace(",", ".") + "</ram:BasisAmount>" + EscapesequenzErstellen(at + 6) + "<ram:ActualAmount>" + artikelrabattpreis.ToString("").Replace(",", ".") + "</ram:ActualAmount>" + EscapesequenzErstellen(at + 6) + "<ram:Reason>Artikelrabatt</ram:Reason>" + EscapesequenzErstellen(at + 5) + "</ram:AppliedTradeAllowanceCharge>";
                    }

                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:GrossPriceProductTradePrice>";

                    // The net unit price after discount goes through the same helper, so the gross
                    // and net prices refer to the same price quantity.
                    decimal artikeleinzelNettoPreis = Belege.Base.Belege.PositionsEinzelpreisProBerechnen(ArtikelPosition.EinzelPreisNettoNachRabatt, ArtikelPosition.MengeProPreis, 11);
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:NetPriceProductTradePrice>" + EscapesequenzErstellen(at + 5) + "<ram:ChargeAmount>" + artikeleinzelNettoPreis.ToString("").Replace(",", ".") + "</ram:ChargeAmount>";

                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:NetPriceProductTradePrice>";

                    XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedLineTradeAgreement>";
                    #endregion
                    #region SpecifiedLineTradeDelivery
                    // The unit code comes from the position's unit definition. The quantity uses
                    // default formatting with the decimal comma replaced.
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedLineTradeDelivery>" + EscapesequenzErstellen(at + 4) + "<ram:BilledQuantity unitCode=\"" + ArtikelPosition.WaWiEinheit.Einheit.CodeZugferd + "\">" + ArtikelPosition.Menge.ToString().Replace(",", ".") + "</ram:BilledQuantity>";

                    // A one-position collection and false are passed, so this finds the note for
                    // this line only and leaves the document-level lieferschein from
                    // initialization unchanged.
                    IArtikelPosition Vorgängerposition = LieferscheinPositionFiltern(new ArtikelPositionsCollection(ArtikelPosition), false);
                    if (Vorgängerposition != null)
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DeliveryNoteReferencedDocument>" + EscapesequenzErstellen(at + 5) + "<ram:IssuerAssignedID>" + Vorgängerposition.Beleg.BelegNummer + "</ram:IssuerAssignedID>" + EscapesequenzErstellen(at + 5) + "<ram:LineID>" + System.Security.SecurityElement.Escape(Vorgängerposition.BelegPositionsNummer) + "</ram:LineID>" + EscapesequenzErstellen(at + 5) + "<ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 6) + "<qdt:DateTimeString format=\"102\">" + XmlConvert.ToString(Vorgängerposition.Beleg.BelegDatum.Datum, "yyyyMMdd") + "</qdt:DateTimeString>" + EscapesequenzErstellen(at + 5) + "</ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 4) + "</ram:DeliveryNoteReferencedDocument>";
                    }

                    XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedLineTradeDelivery>";
                    #endregion
                    #region SpecifiedLineTradeSettlement
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedLineTradeSettlement>";
                    // The article is passed in, so a zero rate for a goods article at a DE
                    // customer gets the goods exemption code here. The document-level discount and
                    // surcharge sections pass no article.
                    steuercode = SteuerCodeBestimmen(ArtikelPosition.Steuerschlüssel.Steuersatz, ArtikelPosition.Artikel);

                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ApplicableTradeTax>" + EscapesequenzErstellen(at + 5) + "<ram:TypeCode>VAT</ram:TypeCode>" + EscapesequenzErstellen(at + 5) + "<ram:CategoryCode>" + steuercode + "</ram:CategoryCode>";

                    // The rate is left out only when the category equals steuercodeDienstleistung.
                    if (steuercode != steuercodeDienstleistung)
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:RateApplicablePercent>" + ArtikelPosition.Steuerschlüssel.Steuersatz.ToString("f2").Replace(",", ".") + "</ram:RateApplicablePercent>";
                    }
                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:ApplicableTradeTax>";

                    // The line's billing period starts and ends on the document date.
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:BillingSpecifiedPeriod>" + EscapesequenzErstellen(at + 5) + "<ram:StartDateTime>" + EscapesequenzErstellen(at + 6) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 5) + "</ram:StartDateTime>" + EscapesequenzErstellen(at + 5) + "<ram:EndDateTime>" + EscapesequenzErstellen(at + 6) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 5) + "</ram:EndDateTime>" + EscapesequenzErstellen(at + 4) + "</ram:BillingSpecifiedPeriod>";

                    // The line total is the position's net total. A discount adds an allowance or
                    // charge total by sign, plus a TotalAllowanceChargeAmount with the sign
                    // flipped. With an absolute discount of 5.00, AllowanceTotalAmount is 5.00 and
                    // the total element is -5.00.
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedTradeSettlementLineMonetarySummation>" + EscapesequenzErstellen(at + 5) + "<ram:LineTotalAmount>" + ArtikelPosition.GesamtPreisNetto.ToString("f2").Replace(",", ".") + "</ram:LineTotalAmount>";
                    if (ArtikelPosition.Rabatt != 0)
                    {
                        if (ArtikelPosition.Rabatt > 0)
                        {
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:AllowanceTotalAmount>" + ArtikelPosition.RabattAbsolutGesamtPreis.ToString("f2").Replace(",", ".") + "</ram:AllowanceTotalAmount>";
                        }
                        else
                        {
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:ChargeTotalAmount>" + ArtikelPosition.RabattAbsolutGesamtPreis.ToString("f2").Replace(",", ".") + "</ram:ChargeTotalAmount>";
                        }
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:TotalAllowanceChargeAmount>" + (ArtikelPosition.RabattAbsolutGesamtPreis * (-1m)).ToString("f2").Replace(",", ".") + "</ram:TotalAllowanceChargeAmount>";
                    }
                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedTradeSettlementLineMonetarySummation>" + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedLineTradeSettlement>" + EscapesequenzErstellen(at + 2) + "</ram:IncludedSupplyChainTradeLineItem>";
                    #endregion
                }
                else if (Position is ITextPosition)
                {
                    // Text positions carry a fixed zero price, a zero quantity, a fixed unit code
                    // and a fixed tax category and rate, so they add nothing to any amount. The
                    // text is escaped and prefixed with TEXTPOSITION: to form the name.
                    ITextPosition positionText = Position as ITextPosition;
                    XML = XML + EscapesequenzErstellen(at + 2) + "<ram:IncludedSupplyChainTradeLineItem>";
                    #region AssociatedDocumentLineDocument
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:AssociatedDocumentLineDocument>" +
                        EscapesequenzErstellen(at + 4) + "<ram:LineID>" + posnr + "</ram:LineID>" +
                        EscapesequenzErstellen(at + 4) + "<ram:LineStatusReasonCode>DETAIL</ram:LineStatusReasonCode>" +
                        EscapesequenzErstellen(at + 3) + "</ram:AssociatedDocumentLineDocument>";
                    #endregion
                    #region SpecifiedTradeProduct
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeProduct>" +
                        EscapesequenzErstellen(at + 4) + "<ram:Name>TEXTPOSITION:" + System.Security.SecurityElement.Escape(positionText.Text) + "</ram:Name>" +
                        EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeProduct>";
                    #endregion
                    #region SpecifiedLineTradeAgreement
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedLineTradeAgreement>" +
                                EscapesequenzErstellen(at + 4) + "<ram:NetPriceProductTradePrice>" +
                                EscapesequenzErstellen(at + 5) + "<ram:ChargeAmount>0</ram:ChargeAmount>" +
                                EscapesequenzErstellen(at + 4) + "</ram:NetPriceProductTradePrice>" +
                                EscapesequenzErstellen(at + 3) + "</ram:SpecifiedLineTradeAgreement>";
                    #endregion
                    #region SpecifiedLineTradeDelivery
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedLineTradeDelivery>" + EscapesequenzErstellen(at + 4) + "<ram:BilledQuantity unitCode=\"XZZ\">0</ram:BilledQuantity>" + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedLineTradeDelivery>";
                    #endregion
                    #region SpecifiedLineTradeSettlement
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedLineTradeSettlement>" +
                        EscapesequenzErstellen(at + 4) + "<ram:ApplicableTradeTax>" +
                        EscapesequenzErstellen(at + 5) + "<ram:TypeCode>VAT</ram:TypeCode>" +
                        EscapesequenzErstellen(at + 5) + "<ram:CategoryCode>S</ram:CategoryCode>" +
                        EscapesequenzErstellen(at + 5) + "<ram:RateApplicablePercent>19</ram:RateApplicablePercent>" +
                        EscapesequenzErstellen(at + 4) + "</ram:ApplicableTradeTax>" +
                        EscapesequenzErstellen(at + 4) + "<ram:SpecifiedTradeSettlementLineMonetarySummation>" +
                        EscapesequenzErstellen(at + 5) + "<ram:LineTotalAmount>0</ram:LineTotalAmount>" +
                        EscapesequenzErstellen(at + 4) + "</ram:SpecifiedTradeSettlementLineMonetarySummation>" +
                        EscapesequenzErstellen(at + 3) + "</ram:SpecifiedLineTradeSettlement>";
                    #endregion
                    XML = XML + EscapesequenzErstellen(at + 2) + "</ram:IncludedSupplyChainTradeLineItem>";
                }
            }
        }

        /// <summary>
        /// Writes one SellerOrderReferencedDocument, with number and date, per order document
        /// collected in Parameterinitialisieren. It writes nothing when no position had an order.
        /// </summary>
        private void RechnungsAufträgeerstellen()
        {
            // The loop variable hides the Beleg field, so inside the loop Beleg is the order
            // document, not the invoice.
            foreach (IBeleg Beleg in Belegnummern.Values)
            {
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SellerOrderReferencedDocument>"
                    + EscapesequenzErstellen(at + 4) + "<ram:IssuerAssignedID>" + Beleg.BelegNummer + "</ram:IssuerAssignedID>"
                    + EscapesequenzErstellen(at + 4) + "<ram:FormattedIssueDateTime>"
                    + EscapesequenzErstellen(at + 5) + "<qdt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</qdt:DateTimeString>"
                    + EscapesequenzErstellen(at + 4) + "</ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 3) + "</ram:SellerOrderReferencedDocument>";
            }
        }
        /// <summary>
        /// The invoice's second number is written as the buyer's order reference, but only when it
        /// is set.
        /// </summary>
        private void RechnungsBestelldatenerstellen()
        {
            if (!string.IsNullOrEmpty(Beleg.BelegNummer2))
            {
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:BuyerOrderReferencedDocument>" + EscapesequenzErstellen(at + 4) + "<ram:IssuerAssignedID>" + System.Security.SecurityElement.Escape(Beleg.BelegNummer2) + "</ram:IssuerAssignedID>" + EscapesequenzErstellen(at + 3) + "</ram:BuyerOrderReferencedDocument>";
            }
        }
        private void RechnungsGesamtBetragsdatenerstellen()
        {
            #region SpecifiedTradeSettlementHeaderMonetarySummation & LineTotalAmount
            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeSettlementHeaderMonetarySummation>";
            // The line total is always the raw net total, even in GAEB mode; only the amounts
            // after it switch to the Gaeb variants.
            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:LineTotalAmount>" + Beleg.RohGesamtWertNetto.ToString("f2").Replace(",", ".") + "</ram:LineTotalAmount>";
            {
                if (gaebmodus)
                {
                    // RabattVon is the same net difference that RechnungsRabatterstellen writes as
                    // the Abschlagsrechnungen allowance. With NettoGesamtWert 1000.00 and
                    // NettoGesamtWertGaeb 800.00 it is 200.00. That amount is added to the GAEB
                    // discount, and the element name depends on the comparison.
                    decimal RabattVon = Beleg.NettoGesamtWert - Beleg.NettoGesamtWertGaeb;
                    if (Beleg.RabattAbsolutRohgesamtwertNettoGaeb - RabattVon >= Beleg.RohGesamtWertNettoGaeb)
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ChargeTotalAmount>" + (Beleg.RabattAbsolutRohgesamtwertNettoGaeb + RabattVon).ToString("f2").Replace(",", ".") + "</ram:ChargeTotalAmount>";
                    }
                    else
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:AllowanceTotalAmount>" + (Beleg.RabattAbsolutRohgesamtwertNettoGaeb + RabattVon).ToString("f2").Replace(",", ".") + "</ram:AllowanceTotalAmount>";
                    }
                }
                else
                {
                    // The element name depends on whether the absolute discount reaches the raw
                    // net total. For example, a raw total of 500.00 and a discount of 50.00 give
                    // AllowanceTotalAmount 50.00.
                    if (Beleg.RabattAbsolutRohgesamtwertNetto >= Beleg.RohGesamtWertNetto)
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ChargeTotalAmount>" + Beleg.RabattAbsolutRohgesamtwertNetto.ToString("f2").Replace(",", ".") + "</ram:ChargeTotalAmount>";
                    }
                    else
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:AllowanceTotalAmount>" + Beleg.RabattAbsolutRohgesamtwertNetto.ToString("f2").Replace(",", ".") + "</ram:AllowanceTotalAmount>";
                    }
                }

                // Each remaining amount picks its GAEB or normal variant by gaebmodus and is
                // written with two decimals and a point.
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:TaxBasisTotalAmount>" + (gaebmodus ? Beleg.NettoGesamtWertGaeb.ToString("f2").Replace(",", ".") : Beleg.NettoGesamtWert.ToString("f2").Replace(",", ".")) + "</ram:TaxBasisTotalAmount>";

                // Of these totals, only the tax total carries a currencyID attribute, taken from
                // the document currency's short name.
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:TaxTotalAmount currencyID=\"" + Beleg.Währung.Kurzbez + "\">" + (gaebmodus ? Beleg.SteuerBetragGaeb.ToString("f2").Replace(",", ".") : Beleg.SteuerBetrag.ToString("f2").Replace(",", ".")) + "</ram:TaxTotalAmount>";
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:GrandTotalAmount>" + (gaebmodus ? Beleg.BruttoGesamtWertGaeb.ToString("f2").Replace(",", ".") : Beleg.BruttoGesamtWert.ToString("f2").Replace(",", ".")) + "</ram:GrandTotalAmount>";

                // The prepaid amount is left out when nothing has been paid yet.
                if (Beleg.BereitsBezahlt != 0)
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:TotalPrepaidAmount>" + Beleg.BereitsBezahlt.ToString("f2").Replace(",", ".") + "</ram:TotalPrepaidAmount>";
                }

                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DuePayableAmount>" + (gaebmodus ? Beleg.ZahlbetragGaeb.ToString("f2").Replace(",", ".") : Beleg.Zahlbetrag.ToString("f2").Replace(",", ".")) + "</ram:DuePayableAmount>";
            }

            XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeSettlementHeaderMonetarySummation>";
            #endregion
        }
        private void RechnungsKundeerstellen()
        {
            #region buyerPart
            // Checked before anything is appended. The country is the one element of the buyer
            // address that is always written, so it must exist.
            if (string.IsNullOrEmpty(Beleg.Anschrift.LändercodeIntrastat))
            {
                throw new Exception(Sprachtools.Translate("Das Land des Kunden darf nicht leer sein in Beleg {0}.", new object[] { belegangabe }));
            }
            // The buyer ID is the partner number, and the name is the first company line. The
            // partner's register number becomes a legal organization entry only when a credit
            // record exists.
            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:BuyerTradeParty>" + EscapesequenzErstellen(at + 4) + "<ram:ID>" + Beleg.Geschäftspartner.Nummer + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "<ram:Name>" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.FirmBez1) + "</ram:Name>";
            if ((Beleg.Geschäftspartner.Bonitaet != null) && (!string.IsNullOrEmpty(Beleg.Geschäftspartner.Bonitaet.HandelsRegNr)))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedLegalOrganization>" + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"0007\">" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.Bonitaet.HandelsRegNr) + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedLegalOrganization>";
            }
            // A contact person takes precedence. If one is set but has no name, phone, fax or
            // e-mail, no contact block is written, and the partner's own phone, fax and e-mail are
            // not used either.
            if (Beleg.Ansprechpartner != null)
            {
                if (!string.IsNullOrEmpty(Beleg.Ansprechpartner.Telefon) || !string.IsNullOrEmpty(Beleg.Ansprechpartner.Fax) || !string.IsNullOrEmpty(Beleg.Ansprechpartner.EMail) || !string.IsNullOrEmpty(Beleg.Ansprechpartner.VollName))
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DefinedTradeContact>";
                    if (!string.IsNullOrEmpty(Beleg.Ansprechpartner.VollName))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:PersonName>" + System.Security.SecurityElement.Escape(Beleg.Ansprechpartner.VollName) + "</ram:PersonName>";
                    }
                    if (!string.IsNullOrEmpty(Beleg.Ansprechpartner.Telefon))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:TelephoneUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Beleg.Ansprechpartner.Telefon) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:TelephoneUniversalCommunication>";
                    }
                    if (!string.IsNullOrEmpty(Beleg.Ansprechpartner.Fax))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:FaxUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Beleg.Ansprechpartner.Fax) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:FaxUniversalCommunication>";
                    }
                    if (!string.IsNullOrEmpty(Beleg.Ansprechpartner.EMail))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:EmailURIUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:URIID>" + System.Security.SecurityElement.Escape(Beleg.Ansprechpartner.EMail) + "</ram:URIID>" + EscapesequenzErstellen(at + 5) + "</ram:EmailURIUniversalCommunication>";
                    }
                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:DefinedTradeContact>";
                }
            }
            else if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.Telefon) || !string.IsNullOrEmpty(Beleg.Geschäftspartner.Fax) || !string.IsNullOrEmpty(Beleg.Geschäftspartner.Email))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DefinedTradeContact>";
                if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.Telefon))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:TelephoneUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.Telefon) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:TelephoneUniversalCommunication>";
                }
                if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.Fax))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:FaxUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.Fax) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:FaxUniversalCommunication>";
                }
                if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.Email))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:EmailURIUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:URIID>" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.Email) + "</ram:URIID>" + EscapesequenzErstellen(at + 5) + "</ram:EmailURIUniversalCommunication>";
                }
                XML = XML + EscapesequenzErstellen(at + 4) + "</ram:DefinedTradeContact>";
            }
            // The address comes from the document's address, not from the partner's, so a
            // deviating billing address on the document is what the buyer block shows.
            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PostalTradeAddress>";
            if (!string.IsNullOrEmpty(Beleg.Anschrift.Plz))
            {
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:PostcodeCode>" + System.Security.SecurityElement.Escape(Beleg.Anschrift.Plz) + "</ram:PostcodeCode>";
            }
            if (!string.IsNullOrEmpty(Beleg.Anschrift.Straße))
            {
                // Street and PO box are joined with a space, so an empty PO box leaves a trailing
                // space. A PO box without a street is not written.
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:LineOne>" + System.Security.SecurityElement.Escape(Beleg.Anschrift.Straße + " " + Beleg.Anschrift.Postfach) + "</ram:LineOne>";
            }

            if (!string.IsNullOrEmpty(Beleg.Anschrift.Ort))
            {
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CityName>" + System.Security.SecurityElement.Escape(Beleg.Anschrift.Ort) + "</ram:CityName>";
            }

            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CountryID>" + System.Security.SecurityElement.Escape(Beleg.Anschrift.LändercodeIntrastat) + "</ram:CountryID>";

            if (!string.IsNullOrEmpty(Beleg.Anschrift.Bundesland))
            {
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CountrySubDivisionName>" + System.Security.SecurityElement.Escape(Beleg.Anschrift.Bundesland) + "</ram:CountrySubDivisionName>";
            }

            XML = XML + EscapesequenzErstellen(at + 4) + "</ram:PostalTradeAddress>";

            // The buyer's VAT ID is written only when the partner has one.
            if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.UST))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedTaxRegistration>" + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"VA\">" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.UST) + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedTaxRegistration>";
            }
            XML = XML + EscapesequenzErstellen(at + 3) + "</ram:BuyerTradeParty>";
            #endregion
        }
        /// <summary>
        /// The document context must come before the ExchangedDocument block, so this pair runs
        /// first in XMLKopferstellen.
        /// </summary>
        private void RechnungsKopferstellen()
        {
            RechnungsProzessertellen();
            RechnungsAllgemeinedatenerstellen();
        }
        private void RechnungsLieferscheinerstellen()
        {
            // The whole delivery block depends on a delivery note having been found during
            // initialization.
            if (lieferschein != null)
            {
                Lieferanschrift Lieferanschrift = null;
                // The first position whose delivery address is marked default supplies the ship-to
                // party.
                foreach (IArtikelPosition pos in lieferschein.ArtikelPositionen)
                {
                    if (pos.Lieferanschrift.IsDefault)
                    {
                        Lieferanschrift = pos.Lieferanschrift;
                        break;
                    }
                }
                // Without a default address, the first of the note's delivery addresses is used.
                // If there are none, the method returns before writing anything, so the delivery
                // block is left out entirely.
                if (Lieferanschrift == null)
                {
                    if ((lieferschein.Lieferanschriften != null) && (lieferschein.Lieferanschriften.Count > 0))
                    {
                        Lieferanschrift = lieferschein.Lieferanschriften[0];
                    }
                    else
                    {
                        return;
                    }
                }
                XML = XML + EscapesequenzErstellen(at + 2) + "<ram:ApplicableHeaderTradeDelivery>";
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:ShipToTradeParty>";
                // The ship-to party's contact and address follow the same rules as the buyer
                // block, but with the delivery address's partner, contact person and address.
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ID>" + Lieferanschrift.Geschäftspartner.Nummer + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "<ram:Name>" + System.Security.SecurityElement.Escape(Lieferanschrift.Geschäftspartner.FirmBez1) + "</ram:Name>";
                if ((Lieferanschrift.Geschäftspartner.Bonitaet != null) && (!string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Bonitaet.HandelsRegNr)))
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedLegalOrganization>" + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"0007\">" + System.Security.SecurityElement.Escape(Lieferanschrift.Geschäftspartner.Bonitaet.HandelsRegNr) + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedLegalOrganization>";

                }

                if (Lieferanschrift.Ansprechpartner != null)
                {
                    if (!string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.Telefon) || !string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.Fax) || !string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.EMail) || !string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.VollName))
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DefinedTradeContact>";
                        if (!string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.VollName))
                        {
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:PersonName>" + System.Security.SecurityElement.Escape(Lieferanschrift.Ansprechpartner.VollName) + "</ram:PersonName>";
                        }
                        if (!string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.Telefon))
                        {
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:TelephoneUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Lieferanschrift.Ansprechpartner.Telefon) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:TelephoneUniversalCommunication>";
                        }
                        if (!string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.Fax))
                        {
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:FaxUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Lieferanschrift.Ansprechpartner.Fax) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:FaxUniversalCommunication>";
                        }
                        if (!string.IsNullOrEmpty(Lieferanschrift.Ansprechpartner.EMail))
                        {
                            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:EmailURIUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:URIID>" + System.Security.SecurityElement.Escape(Lieferanschrift.Ansprechpartner.EMail) + "</ram:URIID>" + EscapesequenzErstellen(at + 5) + "</ram:EmailURIUniversalCommunication>";
                        }
                        XML = XML + EscapesequenzErstellen(at + 4) + "</ram:DefinedTradeContact>";
                    }
                }
                else if (!string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Telefon) || !string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Fax) || !string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Email))
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DefinedTradeContact>";
                    if (!string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Telefon))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:TelephoneUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Lieferanschrift.Geschäftspartner.Telefon) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:TelephoneUniversalCommunication>";
                    }
                    if (!string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Fax))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:FaxUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Lieferanschrift.Geschäftspartner.Fax) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:FaxUniversalCommunication>";
                    }
                    if (!string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.Email))
                    {
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:EmailURIUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:URIID>" + System.Security.SecurityElement.Escape(Lieferanschrift.Geschäftspartner.Email) + "</ram:URIID>" + EscapesequenzErstellen(at + 5) + "</ram:EmailURIUniversalCommunication>";
                    }
                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:DefinedTradeContact>";
                }
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PostalTradeAddress>";
                if (!string.IsNullOrEmpty(Lieferanschrift.Anschrift.Plz))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:PostcodeCode>" + System.Security.SecurityElement.Escape(Lieferanschrift.Anschrift.Plz) + "</ram:PostcodeCode>";
                }
                if (!string.IsNullOrEmpty(Lieferanschrift.Anschrift.Straße))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:LineOne>" + System.Security.SecurityElement.Escape(Lieferanschrift.Anschrift.Straße + " " + Lieferanschrift.Anschrift.Postfach) + "</ram:LineOne>";
                }

                if (!string.IsNullOrEmpty(Lieferanschrift.Anschrift.Ort))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CityName>" + System.Security.SecurityElement.Escape(Lieferanschrift.Anschrift.Ort) + "</ram:CityName>";
                }

                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CountryID>" + System.Security.SecurityElement.Escape(Lieferanschrift.Anschrift.LändercodeIntrastat) + "</ram:CountryID>";

                if (!string.IsNullOrEmpty(Lieferanschrift.Anschrift.Bundesland))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CountrySubDivisionName>" + System.Security.SecurityElement.Escape(Lieferanschrift.Anschrift.Bundesland) + "</ram:CountrySubDivisionName>";
                }

                XML = XML + EscapesequenzErstellen(at + 4) + "</ram:PostalTradeAddress>";

                if (!string.IsNullOrEmpty(Lieferanschrift.Geschäftspartner.UST))
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedTaxRegistration>" + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"VA\">" + System.Security.SecurityElement.Escape(Lieferanschrift.Geschäftspartner.UST) + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedTaxRegistration>";
                }
                XML = XML + EscapesequenzErstellen(at + 3) + "</ram:ShipToTradeParty>";

                // The actual delivery date and the delivery note reference both use the note's
                // document date, not the invoice date.
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:ActualDeliverySupplyChainEvent>" + EscapesequenzErstellen(at + 4) + "<ram:OccurrenceDateTime>" + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(lieferschein.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>"
                           + EscapesequenzErstellen(at + 4) + "</ram:OccurrenceDateTime>" + EscapesequenzErstellen(at + 3) + "</ram:ActualDeliverySupplyChainEvent>";

                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:DeliveryNoteReferencedDocument>" + EscapesequenzErstellen(at + 4) + "<ram:IssuerAssignedID>" + lieferschein.BelegNummer + "</ram:IssuerAssignedID>" + EscapesequenzErstellen(at + 4) + "<ram:FormattedIssueDateTime>"
                            + EscapesequenzErstellen(at + 5) + "<qdt:DateTimeString format=\"102\">" + XmlConvert.ToString(lieferschein.BelegDatum.Datum, "yyyyMMdd") + "</qdt:DateTimeString>"
                            + EscapesequenzErstellen(at + 4) + "</ram:FormattedIssueDateTime>" + EscapesequenzErstellen(at + 3) + "</ram:DeliveryNoteReferencedDocument>";

                XML = XML + EscapesequenzErstellen(at + 2) + "</ram:ApplicableHeaderTradeDelivery>";
            }
        }
        /// <summary>
        /// Checks the client's master data before writing anything, then writes the
        /// SellerTradeParty. Each failed check throws with belegangabe in the message, so the
        /// invoice is never completed with missing seller data.
        /// </summary>
        private void RechnungsMandanterstellen()
        {
            // A VAT ID and a tax number are both required; either one being empty stops the
            // export.
            if ((string.IsNullOrEmpty(Mandanten.Mandant.Current.UST_ID)) || (string.IsNullOrEmpty(Mandanten.Mandant.Current.SteuerNr)))
            {
                throw new Exception(Sprachtools.Translate("Die USt-ID oder Steuernummer des Mandanten darf nicht leer sein in Beleg {0}.", new object[] { belegangabe }));
            }
            if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.UST_ID))
            {
                if (Mandanten.Mandant.Current.UST_ID.Length < 4)
                {
                    throw new Exception(Sprachtools.Translate("Die USt-ID des Mandanten muss mindestens 3 Zeichen enthalten in Beleg {0}.", new object[] { belegangabe }));
                }
                // The first two characters, upper-cased, must be a country code known to the IBAN
                // helper; a VAT ID starting with de is checked as DE.
                if (!BankenControls.IBANFunktionen.IstLaendercode(Mandanten.Mandant.Current.UST_ID.Substring(0, 2).ToUpper()))
                {
                    throw new Exception(Sprachtools.Translate("Die USt-ID des Mandanten muss ein gültiges Länderkürzel enthalten in Beleg {0}.", new object[] { belegangabe }));
                }
            }
            if (string.IsNullOrEmpty(Mandanten.Mandant.Current.Anschrift.Plz))
            {
                throw new Exception(Sprachtools.Translate("Die PLZ des Mandanten darf nicht leer sein in Beleg {0}.", new object[] { belegangabe }));
            }
            if (string.IsNullOrEmpty(Mandanten.Mandant.Current.Anschrift.Ort))
            {
                throw new Exception(Sprachtools.Translate("Der Ort des Mandanten darf nicht leer sein in Beleg {0}.", new object[] { belegangabe }));
            }
            if (string.IsNullOrEmpty(Mandanten.Mandant.Current.Anschrift.LändercodeIntrastat))
            {
                throw new Exception(Sprachtools.Translate("Das Land darf nicht leer sein in Beleg {0}.", new object[] { belegangabe }));
            }
            #region sellerPart
            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SellerTradeParty>";
            // The seller ID is the partner's EigeneNummer and not a value from the client. It is
            // omitted when empty.
            if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.EigeneNummer))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ID>" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.EigeneNummer) + "</ram:ID>";
            }
            // The legal organization entry is written even when the register value is empty.
            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:Name>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Firma) + "</ram:Name>"
                    + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedLegalOrganization>" + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"0007\">" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Handelsregister) + "</ram:ID>" + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedLegalOrganization>";
            if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.Telefon) || !string.IsNullOrEmpty(Mandanten.Mandant.Current.Fax) || !string.IsNullOrEmpty(Mandanten.Mandant.Current.Email))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DefinedTradeContact>";
                if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.Telefon))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:TelephoneUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Telefon) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:TelephoneUniversalCommunication>";
                }
                if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.Fax))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:FaxUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:CompleteNumber>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Fax) + "</ram:CompleteNumber>" + EscapesequenzErstellen(at + 5) + "</ram:FaxUniversalCommunication>";
                }
                if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.Email))
                {
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:EmailURIUniversalCommunication>" + EscapesequenzErstellen(at + 6) + "<ram:URIID>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Email) + "</ram:URIID>" + EscapesequenzErstellen(at + 5) + "</ram:EmailURIUniversalCommunication>";
                }
                XML = XML + EscapesequenzErstellen(at + 4) + "</ram:DefinedTradeContact>";
            }
            // Postcode, city and country are written without a guard because the checks above make
            // them mandatory. The street line follows the same rules as in the buyer block.
            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PostalTradeAddress>" + EscapesequenzErstellen(at + 5) + "<ram:PostcodeCode>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Anschrift.Plz) + "</ram:PostcodeCode>";
            if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.Anschrift.Straße))
            {
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:LineOne>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Anschrift.Straße + " " + Mandanten.Mandant.Current.Anschrift.Postfach) + "</ram:LineOne>";
            }
            XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CityName>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Anschrift.Ort) + "</ram:CityName>" + EscapesequenzErstellen(at + 5) + "<ram:CountryID>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Anschrift.LändercodeIntrastat) + "</ram:CountryID>";
            if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.Anschrift.Bundesland))
            {
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CountrySubDivisionName>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Anschrift.Bundesland) + "</ram:CountrySubDivisionName>";
            }
            XML = XML + EscapesequenzErstellen(at + 4) + "</ram:PostalTradeAddress>";
            // Both tax registrations end up written, a VA entry for the VAT ID and an FC entry for
            // the tax number, because the checks at the start require both values.
            if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.UST_ID))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedTaxRegistration>";
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"VA\">" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.UST_ID) + "</ram:ID>";
                XML = XML + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedTaxRegistration>";
            }
            if (!string.IsNullOrEmpty(Mandanten.Mandant.Current.SteuerNr))
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:SpecifiedTaxRegistration>";
                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:ID schemeID=\"FC\">" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.SteuerNr) + "</ram:ID>";
                XML = XML + EscapesequenzErstellen(at + 4) + "</ram:SpecifiedTaxRegistration>";
            }
            XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SellerTradeParty>";
            #endregion
        }
        /// <summary>
        /// Writes a fixed context: the test indicator is always false, and the guideline identifier
        /// does not depend on the document.
        /// </summary>
        private void RechnungsProzessertellen()
        {
            XML = XML + EscapesequenzErstellen(at + 1) + "<rsm:ExchangedDocumentContext>" + EscapesequenzErstellen(at + 2) + "<ram:TestIndicator>" + EscapesequenzErstellen(at + 3) + "<udt:Indicator>false</udt:Indicator>" + EscapesequenzErstellen(at + 2) + "</ram:TestIndicator>"
                                + EscapesequenzErstellen(at + 2) + "<ram:GuidelineSpecifiedDocumentContextParameter>" + EscapesequenzErstellen(at + 3) + "<ram:ID>urn:cen.eu:en16931:2017#conformant#urn:factur-x.eu:1p0:extended</ram:ID>" + EscapesequenzErstellen(at + 2) + "</ram:GuidelineSpecifiedDocumentContextParameter>"
                                + EscapesequenzErstellen(at + 1) + "</rsm:ExchangedDocumentContext>";
        }
        /// <summary>
        /// Writes one document-level allowance or charge per non-null tax key when a document
        /// discount exists. A position joins a group when its rate equals the key's rate. The
        /// rounding remainder of each group is carried into the next group, so the rounded amounts
        /// do not drift from the unrounded total. In GAEB mode, a further allowance records the
        /// difference to the GAEB net total.
        /// </summary>
        private void RechnungsRabatterstellen()
        {
            #region Belegrabatt
            if (Beleg.BelegRabatt != 0)
            {
                // Korrektur starts at a marker value that only means no group has been processed
                // yet. The first non-null key takes the first branch below and replaces the marker
                // with its rounding remainder.
                decimal Korrektur = new Decimal(1000000);
                for (int i = 0; i < Beleg.Steuerschlüssel.Length; i++)
                {
                    if (Beleg.Steuerschlüssel[i] != null)
                    {
                        Decimal SteuergruppenPreis;
                        SteuergruppenPreis = default(Decimal);
                        Decimal SteuergruppenPreisRabatt;
                        SteuergruppenPreisRabatt = default(Decimal);
                        Decimal tempPreisRabatt;
                        tempPreisRabatt = default(Decimal);
                        Decimal PreisRestbetrag;
                        PreisRestbetrag = default(Decimal);
                        foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
                        {
                            if (pos.Steuerschlüssel.Steuersatz == Beleg.Steuerschlüssel[i].Steuersatz)
                            {
                                SteuergruppenPreis += pos.GesamtPreisNetto;
                                // The group discount is the group net times the discount
                                // percentage. For example, 200.00 net at a 10 percent discount
                                // adds 20.00.
                                SteuergruppenPreisRabatt += pos.GesamtPreisNetto * (Beleg.BelegRabatt / 100);
                            }
                        }

                        XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeAllowanceCharge>" + EscapesequenzErstellen(at + 4) + "<ram:ChargeIndicator>" + EscapesequenzErstellen(at + 5) + "<udt:Indicator>" + (Beleg.BelegRabatt > 0 ? "false" : "true") + "</udt:Indicator>" + EscapesequenzErstellen(at + 4) + "</ram:ChargeIndicator>";

                        // Trace: a first group discount of 10.004 rounds to 10.00, and Korrektur
                        // becomes 0.004. A second group of 5.003 plus 0.004 is 5.007, which rounds
                        // to 5.01; the remainder is -0.003, and Korrektur becomes 0.001.
                        if (Korrektur == new Decimal(1000000))
                        {
                            tempPreisRabatt = Math.Round(SteuergruppenPreisRabatt, 2);
                            PreisRestbetrag = SteuergruppenPreisRabatt - tempPreisRabatt;
                            Korrektur = PreisRestbetrag;
                        }
                        else
                        {
                            SteuergruppenPreisRabatt = SteuergruppenPreisRabatt + Korrektur;
                            tempPreisRabatt = Math.Round(SteuergruppenPreisRabatt, 2);
                            PreisRestbetrag = SteuergruppenPreisRabatt - tempPreisRabatt;
                            Korrektur = Korrektur + PreisRestbetrag;
                        }
                        PreisRestbetrag = 0;
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:BasisAmount>" + SteuergruppenPreis.ToString("f2").Replace(",", ".") + "</ram:BasisAmount>";
                        // The actual amount uses the rounded value with default formatting, while
                        // the basis uses two fixed decimals.
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ActualAmount>" + tempPreisRabatt.ToString().Replace(",", ".") + "</ram:ActualAmount>";
                        // The reason carries the key's one-based index. The first key gives
                        // Belegrabatt 1.
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:Reason>Belegrabatt " + (i + 1).ToString() + "</ram:Reason>" + EscapesequenzErstellen(at + 4) + "<ram:CategoryTradeTax>" + EscapesequenzErstellen(at + 5) + "<ram:TypeCode>VAT</ram:TypeCode>";

                        #region Code
                        // No article is passed, so a zero rate at a DE customer gets the general
                        // exemption code here, never the goods code.
                        steuercode = SteuerCodeBestimmen(Beleg.Steuerschlüssel[i].Steuersatz, null);
                        #endregion

                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CategoryCode>" + steuercode + "</ram:CategoryCode>" + EscapesequenzErstellen(at + 5) + "<ram:RateApplicablePercent>" + (Beleg.Steuerschlüssel[i].Steuersatz).ToString("f2").Replace(",", ".") + "</ram:RateApplicablePercent>"
                                + EscapesequenzErstellen(at + 4) + "</ram:CategoryTradeTax>" + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeAllowanceCharge>";
                    }
                }
            }
            #endregion
            #region Abschlagsrechnungen
            if (gaebmodus)
            {
                // The GAEB allowance is written only when the two net totals differ. Its basis is
                // the full net total, and its amount is the difference.
                if (Beleg.NettoGesamtWert != Beleg.NettoGesamtWertGaeb)
                {
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeAllowanceCharge>" + EscapesequenzErstellen(at + 4) + "<ram:ChargeIndicator>" + EscapesequenzErstellen(at + 5) + "<udt:Indicator>false</udt:Indicator>" + EscapesequenzErstellen(at + 4) + "</ram:ChargeIndicator>";
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:BasisAmount>" + Beleg.NettoGesamtWert.ToString("f2").Replace(",", ".") + "</ram:BasisAmount>";
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ActualAmount>" + (Beleg.NettoGesamtWert - Beleg.NettoGesamtWertGaeb).ToString("f2").Replace(",", ".") + "</ram:ActualAmount>";
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:Reason>Abschlagsrechnungen</ram:Reason>" + EscapesequenzErstellen(at + 4) + "<ram:CategoryTradeTax>" + EscapesequenzErstellen(at + 5) + "<ram:TypeCode>VAT</ram:TypeCode>";
                    // The tax category of this allowance comes from the first non-null tax key. At
                    // least one key has to be set for the code and rate below.
                    Steuerschlüssel firstitem = null;
                    for (int i = 0; i < Beleg.Steuerschlüssel.Length; i++)
                    {
                        if (Beleg.Steuerschlüssel[i] != null)
                        {
                            firstitem = Beleg.Steuerschlüssel[i];
                            break;
                        }
                    }
                    #region Code
                    string code = SteuerCodeBestimmen(firstitem.Steuersatz, null);
                    #endregion
                    XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CategoryCode>" + code + "</ram:CategoryCode>" + EscapesequenzErstellen(at + 5) + "<ram:RateApplicablePercent>" + (firstitem.Steuersatz).ToString("f2").Replace(",", ".") + "</ram:RateApplicablePercent>";
                    XML = XML + EscapesequenzErstellen(at + 4) + "</ram:CategoryTradeTax>" + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeAllowanceCharge>";
                }
            }
            #endregion

        }
        private void RechnungsPeriodeerstellen()
        {
            // The header billing period starts and ends on the document date, just as in each
            // line.
            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:BillingSpecifiedPeriod>" + EscapesequenzErstellen(at + 4) + "<ram:StartDateTime>" + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:StartDateTime>" + EscapesequenzErstellen(at + 4) + "<ram:EndDateTime>" + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:EndDateTime>" + EscapesequenzErstellen(at + 3) + "</ram:BillingSpecifiedPeriod>";
        }
        /// <summary>
        /// Writes one ApplicableTradeTax per non-null tax key. The loop bound is the length of the
        /// GAEB or normal net-per-key array, and index i addresses Steuerschlüssel, the tax amount
        /// arrays and the net arrays alike, so these arrays must be aligned and the key array at
        /// least as long.
        /// </summary>
        private void RechnungsSteuerdatenerstellen()
        {
            #region Summe je Steuerschlüssel
            #region  SteuerGruppen
            int i = 0;
            while (i < (gaebmodus ? Beleg.SteuerschlüsselGesamtWertNettoGaeb.Length : Beleg.SteuerschlüsselGesamtWertNetto.Length))
            {
                if (Beleg.Steuerschlüssel[i] != null)
                {
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:ApplicableTradeTax>";
                    Decimal SteuergruppenPreis;
                    SteuergruppenPreis = default(Decimal);
                    Decimal SteuergruppenPreisRabatt;
                    SteuergruppenPreisRabatt = default(Decimal);

                    #region Maxime um Steuercode zu bestimmen
                    Artikel.Artikelstamm.Variante Maxime = null;
                    #endregion

                    foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
                    {
                        if (pos.Steuerschlüssel.Steuersatz == Beleg.Steuerschlüssel[i].Steuersatz)
                        {
                            SteuergruppenPreis += gaebmodus ? pos.GesamtPreisNettoGaeb : pos.GesamtPreisNetto;
                            // The group discount here includes the surcharge factor. For example,
                            // a 200.00 group with a 10 percent discount and a 5 percent surcharge
                            // gives 200 × 0.10 × 1.05 = 21.00, which is written as -21.00 in the
                            // non-GAEB case.
                            SteuergruppenPreisRabatt += (gaebmodus ? pos.GesamtPreisNettoGaeb : pos.GesamtPreisNetto) * (Beleg.BelegRabatt / 100) * (1.0M + Beleg.EnergiekostenZuschlag / 100);
                            // The article of the last matching position is passed to the code
                            // lookup, so the goods exemption depends on that position alone.
                            Maxime = pos.Artikel;
                        }
                    }
                    #region Code
                    steuercode = SteuerCodeBestimmen(Beleg.Steuerschlüssel[i].Steuersatz, Maxime);
                    #endregion
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:CalculatedAmount>" + (gaebmodus ? Beleg.SteuerschlüsselSteuerBetragGaeb[i].ToString("f2").Replace(",", ".") : Beleg.SteuerschlüsselSteuerBetrag[i].ToString("f2").Replace(",", ".")) + "</ram:CalculatedAmount>" + EscapesequenzErstellen(at + 4) + "<ram:TypeCode>VAT</ram:TypeCode>";


                    // An exemption reason is added for the general exemption and foreign
                    // categories, and a separate one for intra-community deliveries. Other
                    // categories get none.
                    if ((steuercode == steuercodeBefreiung) || (steuercode == steuercodeAusland))
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ExemptionReason>Steuerfreie Leistungen</ram:ExemptionReason>";
                    }
                    else if (steuercode == steuercodeInnerGemein)
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ExemptionReason>Kein Ausweis der Umsatzsteuer bei innergemeinschaftlichen Lieferungen</ram:ExemptionReason>";
                    }

                    // In GAEB mode, the per-key difference between the normal and GAEB net values
                    // is added to the discount before the sign is flipped. Outside GAEB mode,
                    // nothing is added.
                    Decimal RabattZuschlag = gaebmodus ? Beleg.SteuerschlüsselGesamtWertNetto[i] - Beleg.SteuerschlüsselGesamtWertNettoGaeb[i] : 0.0M;

                    // BasisAmount is the group sum built from the positions, while
                    // LineTotalBasisAmount always takes the normal per-key net value, even in GAEB
                    // mode.
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:BasisAmount>" + SteuergruppenPreis.ToString("f2").Replace(",", ".") + "</ram:BasisAmount>"
                        + EscapesequenzErstellen(at + 4) + "<ram:LineTotalBasisAmount>" + Beleg.SteuerschlüsselGesamtWertNetto[i].ToString("f2").Replace(",", ".") + "</ram:LineTotalBasisAmount>"
                        + EscapesequenzErstellen(at + 4) + "<ram:AllowanceChargeBasisAmount>" + ((SteuergruppenPreisRabatt + RabattZuschlag) * (-1.0m)).ToString("f2").Replace(",", ".") + "</ram:AllowanceChargeBasisAmount>";

                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:CategoryCode>" + steuercode + "</ram:CategoryCode>";

                    if (steuercode != steuercodeDienstleistung)
                    {
                        XML = XML + EscapesequenzErstellen(at + 4) + "<ram:RateApplicablePercent>" + (Beleg.Steuerschlüssel[i].Steuersatz).ToString("f2").Replace(",", ".") + "</ram:RateApplicablePercent>";
                    }
                    XML = XML + EscapesequenzErstellen(at + 3) + "</ram:ApplicableTradeTax>";
                }
                i++;
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// Mirrors the document discount: one charge block per non-null tax key, with the surcharge
        /// share of each group rounded to two decimals and the remainder carried into the next
        /// group through Korrektur. Groups are matched by rate, and the key's one-based index goes
        /// into the reason, so the first key gives Zuschlag 1.
        /// </summary>
        private void RechnungsZuschlagerstellen()
        {
            #region Belegzuschlag
            if (Beleg.EnergiekostenZuschlag != 0)
            {
                decimal Korrektur = new Decimal(1000000);
                for (int i = 0; i < Beleg.Steuerschlüssel.Length; i++)
                {
                    if (Beleg.Steuerschlüssel[i] != null)
                    {
                        Decimal SteuergruppenPreis;
                        SteuergruppenPreis = default(Decimal);
                        Decimal SteuergruppenPreisRabatt;
                        SteuergruppenPreisRabatt = default(Decimal);
                        Decimal tempPreisRabatt;
                        tempPreisRabatt = default(Decimal);
                        Decimal PreisRestbetrag;
                        PreisRestbetrag = default(Decimal);
                        foreach (IArtikelPosition pos in Beleg.ArtikelPositionen)
                        {
                            if (pos.Steuerschlüssel.Steuersatz == Beleg.Steuerschlüssel[i].Steuersatz)
                            {
                                SteuergruppenPreis += pos.GesamtPreisNetto;
                                // Adds only the surcharge share of the group net. Example: 100.00
                                // net with a 5 % surcharge gives 5.00.
                                SteuergruppenPreisRabatt += pos.GesamtPreisNetto * (Beleg.EnergiekostenZuschlag / 100);
                            }
                        }

                        // A negative surcharge is written with indicator false and any other value
                        // with true; this is the reverse of the discount rule, where a positive
                        // value gives false.
                        XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeAllowanceCharge>" + EscapesequenzErstellen(at + 4) + "<ram:ChargeIndicator>" + EscapesequenzErstellen(at + 5) + "<udt:Indicator>" + (Beleg.EnergiekostenZuschlag < 0.0M ? "false" : "true") + "</udt:Indicator>" + EscapesequenzErstellen(at + 4) + "</ram:ChargeIndicator>";

                        if (Korrektur == new Decimal(1000000))
                        {
                            tempPreisRabatt = Math.Round(SteuergruppenPreisRabatt, 2);
                            PreisRestbetrag = SteuergruppenPreisRabatt - tempPreisRabatt;
                            Korrektur = PreisRestbetrag;
                        }
                        else
                        {
                            SteuergruppenPreisRabatt = SteuergruppenPreisRabatt + Korrektur;
                            tempPreisRabatt = Math.Round(SteuergruppenPreisRabatt, 2);
                            PreisRestbetrag = SteuergruppenPreisRabatt - tempPreisRabatt;
                            Korrektur = Korrektur + PreisRestbetrag;
                        }
                        PreisRestbetrag = 0;
                        // The basis uses two fixed decimals, and the actual amount uses the
                        // rounded value with default formatting, as in the discount section.
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:BasisAmount>" + SteuergruppenPreis.ToString("f2").Replace(",", ".") + "</ram:BasisAmount>";
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:ActualAmount>" + tempPreisRabatt.ToString().Replace(",", ".") + "</ram:ActualAmount>";
                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:Reason>Zuschlag " + (i + 1).ToString() + "</ram:Reason>" + EscapesequenzErstellen(at + 4) + "<ram:CategoryTradeTax>" + EscapesequenzErstellen(at + 5) + "<ram:TypeCode>VAT</ram:TypeCode>";

                        #region Code
                        // As with the discount, no article is passed, so a zero rate at a DE
                        // customer yields the general exemption code.
                        steuercode = SteuerCodeBestimmen(Beleg.Steuerschlüssel[i].Steuersatz, null);
                        #endregion

                        XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CategoryCode>" + steuercode + "</ram:CategoryCode>" + EscapesequenzErstellen(at + 5) + "<ram:RateApplicablePercent>" + (Beleg.Steuerschlüssel[i].Steuersatz).ToString("f2").Replace(",", ".") + "</ram:RateApplicablePercent>"
                            + EscapesequenzErstellen(at + 4) + "</ram:CategoryTradeTax>" + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeAllowanceCharge>";
                    }
                }
            }
            #endregion
        }
        private void RechnungsWährungsdatenerstellen()
        {
            // The exchange block is written only when the document currency differs from the
            // client's. The rate uses default formatting with the decimal comma replaced, and the
            // rate date is the document's exchange rate date.
            if (Mandanten.Mandant.Current.Währung.ID != Beleg.Währung.ID)
            {
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:TaxApplicableTradeCurrencyExchange>" + EscapesequenzErstellen(at + 4) + "<ram:SourceCurrencyCode>" + System.Security.SecurityElement.Escape(Beleg.Währung.Kurzbez) + "</ram:SourceCurrencyCode>" + EscapesequenzErstellen(at + 4) + "<ram:TargetCurrencyCode>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Währung.Kurzbez) + "</ram:TargetCurrencyCode>" + EscapesequenzErstellen(at + 4) + "<ram:ConversionRate>" + Beleg.Kurs.ToString().Replace(",", ".") + "</ram:ConversionRate>" + EscapesequenzErstellen(at + 4) + "<ram:ConversionRateDateTime>" + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.KursDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:ConversionRateDateTime>" + EscapesequenzErstellen(at + 3) + "</ram:TaxApplicableTradeCurrencyExchange>";
            }
        }
        private void RechnungsZahlungsdatenerstellenTeil1()
        {
            #region OPOS
            // The creditor reference is written only for direct debit, and only when the client
            // has a creditor ID.
            if ((Beleg.Zahlungsart.ID == ZahlungsArt.Lastschrift.ID) && (!string.IsNullOrEmpty(Mandanten.Mandant.Current.GläubigerID)))
            {
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:CreditorReferenceID>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.GläubigerID) + "</ram:CreditorReferenceID>";
            }

            #region Buchungstext
            // The skonto amounts passed depend on IstSchlussrechnung and gaebmodus, which the
            // constructor sets to the same value, so both pick the GAEB amounts together.
            string[] VWZ = FiBuParameter.VerwendungszweckErstellen(true, true, true, true, true, Beleg.Geschäftspartner.Typ, Beleg.Geschäftspartner.Nummer.ToString(), Beleg.Geschäftspartner.EigeneNummer, Beleg.BelegNummer.ToString(), Beleg.BelegNummer2, Beleg.BelegDatum.Datum, Beleg.Kurs, (Beleg.IstSchlussrechnung ? Beleg.Skontobetrag1GAEB : Beleg.Skontobetrag1), (gaebmodus ? Beleg.Skontobetrag1GAEB + Beleg.Skontobetrag2GAEB : Beleg.Skontobetrag1 + Beleg.Skontobetrag2));
            // The payment reference is the first four parts of the purpose text joined without
            // separators. The same text serves later as the mandate ID.
            verwenungszweck = VWZ[0] + VWZ[1] + VWZ[2] + VWZ[3];
            #endregion

            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:PaymentReference>" + System.Security.SecurityElement.Escape(verwenungszweck) + "</ram:PaymentReference>";


            // The tax currency is named only when it differs from the invoice currency. The
            // invoice currency is always written.
            if (Mandanten.Mandant.Current.Währung.ID != Beleg.Währung.ID)
            {
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:TaxCurrencyCode>" + System.Security.SecurityElement.Escape(Mandanten.Mandant.Current.Währung.Kurzbez) + "</ram:TaxCurrencyCode>";
            }
            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:InvoiceCurrencyCode>" + System.Security.SecurityElement.Escape(Beleg.Währung.Kurzbez) + "</ram:InvoiceCurrencyCode>";
            #endregion

        }
        /// <summary>
        /// Writes the payment means block only when the payment type and the available card or
        /// account data allow it; otherwise nothing is written and no error is raised. A missing
        /// payment type throws.
        /// </summary>
        private void RechnungsZahlungsdatenerstellenTeil2()
        {
            #region ZahlungsDaten
            if (Beleg.Zahlungsart != null)
            {
                // With a billing partner on the document, the document's own bank details are
                // used; otherwise the client's default account is used.
                WindowsControlLibrary.BankenControls.KontenControls.Bankverbindung bvKonto = (Beleg.RechnungGeschäftspartner != null) ? Beleg.Bankverbindung : Mandanten.Mandant.Current.Bankverbindungen.DefaultKonto;

                // The block requires a type other than none or cash, plus either a default card
                // for card types, an IBAN on the document for direct debit, or an IBAN on the
                // chosen account for any other type. Any type that passes this test but is neither
                // a card, direct debit nor a transfer according to IstÜberweisung reaches the
                // final throw.
                if ((Beleg.Zahlungsart != ZahlungsArt.Kein) && (Beleg.Zahlungsart != ZahlungsArt.Bar) && ((ZahlungsArt.IstZahlungskarte(Beleg.Zahlungsart) && Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte != null) || ((ZahlungsArt.Lastschrift == Beleg.Zahlungsart) && (Beleg.Bankverbindung != null) && (!string.IsNullOrEmpty(Beleg.Bankverbindung.IBAN))) || ((ZahlungsArt.Lastschrift != Beleg.Zahlungsart) && (!ZahlungsArt.IstZahlungskarte(Beleg.Zahlungsart)) && (bvKonto != null) && (!string.IsNullOrEmpty(bvKonto.IBAN)))))
                {
                    XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradeSettlementPaymentMeans>";

                    // The code must be set here, because the next line writes the field it fills.
                    Zahlungsartausgeben(Beleg.Zahlungsart);

                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:TypeCode>" + System.Security.SecurityElement.Escape(CodeZahlungsart) + "</ram:TypeCode>";

                    if (ZahlungsArt.IstZahlungskarte(Beleg.Zahlungsart))
                    {
                        if (Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte == null)
                        {
                            throw new Exception(Sprachtools.Translate("Die Angabe einer Standardzahlungskarte im Kunden fehlt in Beleg {0}.", new object[] { belegangabe }));
                        }
                        else if (Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.Kartennummer.Length < 4)
                        {
                            throw new Exception(Sprachtools.Translate("Die Zahlungskartennummer muss mindestens 4 Zeichen enthalten in Beleg {0}.", new object[] { belegangabe }));
                        }
                        else
                        {
                            string Endziffern = "";
                            // Only the last six characters are exported. A 16-character number
                            // gives its final six, and a number of four to six characters is
                            // written whole. A shorter one has already thrown above.
                            if (Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.Kartennummer.Length > 6)
                            {
                                Endziffern = Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.Kartennummer.Substring(Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.Kartennummer.Length - 6, 6);
                            }
                            else
                            {
                                Endziffern = Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.Kartennummer;
                            }
                            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:ApplicableTradeSettlementFinancialCard>" + EscapesequenzErstellen(at + 5) + "<ram:ID>" + System.Security.SecurityElement.Escape(Endziffern) + "</ram:ID>";
                            if (!string.IsNullOrEmpty(Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.InhaberName))
                            {
                                XML = XML + EscapesequenzErstellen(at + 5) + "<ram:CardholderName>" + System.Security.SecurityElement.Escape(Beleg.Geschäftspartner.Kreditkarten.DefaultKreditkarte.InhaberName) + "</ram:CardholderName>";
                            }
                            XML = XML + EscapesequenzErstellen(at + 4) + "</ram:ApplicableTradeSettlementFinancialCard>";
                        }
                    }
                    else if (Beleg.Zahlungsart.ID == ZahlungsArt.Lastschrift.ID)
                    {
                        if (Beleg.Bankverbindung == null)
                        {
                            throw new Exception(Sprachtools.Translate("Die Angabe einer Bankverbindung fehlt in Beleg {0}.", new object[] { belegangabe }));
                        }
                        else if (string.IsNullOrEmpty(Beleg.Bankverbindung.IBAN))
                        {
                            throw new Exception(Sprachtools.Translate("Die Angabe einer IBAN fehlt in Beleg {0}.", new object[] { belegangabe }));
                        }
                        else
                        {
                            // For direct debit, the document's IBAN is the payer's account.
                            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PayerPartyDebtorFinancialAccount>" + EscapesequenzErstellen(at + 5) + "<ram:IBANID>" + System.Security.SecurityElement.Escape(Beleg.Bankverbindung.IBAN) + "</ram:IBANID>" + EscapesequenzErstellen(at + 4) + "</ram:PayerPartyDebtorFinancialAccount>";
                        }
                    }
                    else if (ZahlungsArt.IstÜberweisung(Beleg.Zahlungsart))
                    {
                        if (bvKonto == null)
                        {
                            throw new Exception(Sprachtools.Translate("Die Angabe einer Bankverbindung fehlt in Beleg {0}.", new object[] { belegangabe }));
                        }
                        else if (string.IsNullOrEmpty(bvKonto.IBAN))
                        {
                            throw new Exception(Sprachtools.Translate("Die Angabe einer IBAN fehlt in Beleg {0}.", new object[] { belegangabe }));
                        }
                        else
                        {
                            // For a transfer, the chosen account's IBAN is the payee's account.
                            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PayeePartyCreditorFinancialAccount>" + EscapesequenzErstellen(at + 5) + "<ram:IBANID>" + System.Security.SecurityElement.Escape(bvKonto.IBAN) + "</ram:IBANID>" + EscapesequenzErstellen(at + 4) + "</ram:PayeePartyCreditorFinancialAccount>";
                        }
                    }
                    else
                    {
                        throw new Exception(Sprachtools.Translate("Es sind nur die Zahlungsarten zulässig: Karte, Lastschrift oder Überweisung in Beleg {0}.", new object[] { belegangabe }));
                    }
                    XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradeSettlementPaymentMeans>";
                }
            }
            else
            {
                throw new Exception(Sprachtools.Translate("Die Zahlungsart wurde nicht angegeben in Beleg {0}.", new object[] { belegangabe }));
            }
            #endregion
        }
        private void RechnungsZahlungsBedingungenerstellen()
        {
            // The due date comes from the document date, the net days, fixed dates and
            // following-month rule of the payment terms.
            DateTime faelligkeit = Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum, Beleg.Zahlungsbedingung.NettoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum;


            bool useFallback;
            // Without a contact person, empty language codes are passed; the fallback flag is not
            // used.
            string nettoText = Belege.Base.Belege.SprachTextHolen(Beleg.Zahlungsbedingung.MehrsprachenText, sprachID, Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzeliso : "", Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzelcsv : "", out useFallback);
            // Both skonto texts start as the unconverted language text and are only replaced when
            // the comma split below matches the number of skonto levels.
            string skonto1Text = nettoText;
            string skonto2Text = nettoText;
            nettoText = RichTextConverter.ConvertRtfToText(nettoText);

            if (nettoText == "")
            {
                // An empty converted text falls back to the translated name of the payment terms.
                nettoText = Beleg.Zahlungsbedingung.BezeichnungÜbersetzt;
            }
            if (Beleg.Zahlungsbedingung.SkontoSatz > 0.0m || Beleg.Zahlungsbedingung.SkontoSatz2 > 0.0m)
            {
                // The text is split at commas into net and skonto parts. For example, 30 Tage
                // netto, 10 Tage 2 % Skonto with one skonto level gives the net text 30 Tage netto
                // and the first skonto text 10 Tage 2 % Skonto. Any other part count leaves the
                // texts unchanged.
                string[] Bedingungsteiltext = nettoText.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);

                if ((Bedingungsteiltext.Length == 2) && Beleg.Zahlungsbedingung.SkontoSatz2 == 0)
                {
                    nettoText = Bedingungsteiltext[0].Trim();
                    skonto1Text = Bedingungsteiltext[1].Trim();
                }
                else if ((Bedingungsteiltext.Length == 3) && Beleg.Zahlungsbedingung.SkontoSatz2 != 0)
                {
                    nettoText = Bedingungsteiltext[0].Trim();
                    skonto1Text = Bedingungsteiltext[1].Trim();
                    skonto2Text = Bedingungsteiltext[2].Trim();
                }

            }

            // The first terms block always describes the net term, with a zero percentage and a
            // zero discount on the skonto basis amount.
            XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradePaymentTerms>" + EscapesequenzErstellen(at + 4) + "<ram:Description>" + System.Security.SecurityElement.Escape(nettoText) + "</ram:Description>" + EscapesequenzErstellen(at + 4) + "<ram:DueDateDateTime>" + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(faelligkeit, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:DueDateDateTime>";

            // For direct debit, every terms block repeats the payment reference from Teil1 as the
            // mandate ID.
            if (Beleg.Zahlungsart.ID == ZahlungsArt.Lastschrift.ID)
            {
                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DirectDebitMandateID>" + System.Security.SecurityElement.Escape(verwenungszweck) + "</ram:DirectDebitMandateID>";
            }

            XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PartialPaymentAmount>" + (gaebmodus ? Beleg.BasisBetragSkontoGaeb.ToString("f2").Replace(",", ".") : Beleg.BasisBetragSkonto.ToString("f2").Replace(",", "."))
                           + "</ram:PartialPaymentAmount>" + EscapesequenzErstellen(at + 4) + "<ram:ApplicableTradePaymentDiscountTerms>" + EscapesequenzErstellen(at + 5) + "<ram:BasisDateTime>" + EscapesequenzErstellen(at + 6) + "<udt:DateTimeString format=\"102\">"
                           + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 5) + "</ram:BasisDateTime>" + EscapesequenzErstellen(at + 5) + "<ram:BasisPeriodMeasure unitCode=\"DAY\">" + Beleg.Zahlungsbedingung.NettoTage + "</ram:BasisPeriodMeasure>"
                           + EscapesequenzErstellen(at + 5) + "<ram:BasisAmount>" + (gaebmodus ? Beleg.BasisBetragSkontoGaeb.ToString("f2").Replace(",", ".") : Beleg.BasisBetragSkonto.ToString("f2").Replace(",", ".")) + "</ram:BasisAmount>" + EscapesequenzErstellen(at + 5) + "<ram:CalculationPercent>0.00</ram:CalculationPercent>" + EscapesequenzErstellen(at + 5) + "<ram:ActualDiscountAmount>0.00</ram:ActualDiscountAmount>"
                           + EscapesequenzErstellen(at + 4) + "</ram:ApplicableTradePaymentDiscountTerms>";
            XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradePaymentTerms>";

            // Each skonto level with a positive rate gets its own terms block. The due date comes
            // from that level's days, and the amounts are the discounted total and the discount
            // for that level.
            if (Beleg.Zahlungsbedingung.SkontoSatz > 0.0M)
            {
                DateTime skontofaelligkeit = Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum, Beleg.Zahlungsbedingung.SkontoTage, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum;
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradePaymentTerms>" + EscapesequenzErstellen(at + 4) + "<ram:Description>" + System.Security.SecurityElement.Escape(skonto1Text) + "</ram:Description>" + EscapesequenzErstellen(at + 4) + "<ram:DueDateDateTime>"
                               + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(skontofaelligkeit, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:DueDateDateTime>";

                if (Beleg.Zahlungsart.ID == ZahlungsArt.Lastschrift.ID)
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DirectDebitMandateID>" + System.Security.SecurityElement.Escape(verwenungszweck) + "</ram:DirectDebitMandateID>";
                }

                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PartialPaymentAmount>" + (gaebmodus ? Beleg.Skontiert1GAEB.ToString("f2").Replace(",", ".") : Beleg.Skontiert1.ToString("f2").Replace(",", ".")) + "</ram:PartialPaymentAmount>" + EscapesequenzErstellen(at + 4)
                                + "<ram:ApplicableTradePaymentDiscountTerms>" + EscapesequenzErstellen(at + 5) + "<ram:BasisDateTime>" + EscapesequenzErstellen(at + 6) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>"
                                + EscapesequenzErstellen(at + 5) + "</ram:BasisDateTime>" + EscapesequenzErstellen(at + 5) + "<ram:BasisPeriodMeasure unitCode=\"DAY\">" + Beleg.Zahlungsbedingung.SkontoTage + "</ram:BasisPeriodMeasure>" + EscapesequenzErstellen(at + 5) + "<ram:BasisAmount>" + (gaebmodus ? Beleg.BasisBetragSkontoGaeb.ToString("f2").Replace(",", ".") : Beleg.BasisBetragSkonto.ToString("f2").Replace(",", "."))
                                + "</ram:BasisAmount>" + EscapesequenzErstellen(at + 5) + "<ram:CalculationPercent>" + (Beleg.Zahlungsbedingung.SkontoSatz).ToString("f2").Replace(",", ".") + "</ram:CalculationPercent>" + EscapesequenzErstellen(at + 5) + "<ram:ActualDiscountAmount>" + (gaebmodus ? Beleg.Skontobetrag1GAEB.ToString("f2").Replace(",", ".") : Beleg.Skontobetrag1.ToString("f2").Replace(",", ".")) + "</ram:ActualDiscountAmount>" + EscapesequenzErstellen(at + 4) + "</ram:ApplicableTradePaymentDiscountTerms>";
                XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradePaymentTerms>";
            }
            if (Beleg.Zahlungsbedingung.SkontoSatz2 > 0.0M)
            {
                DateTime skonto2faelligkeit = Zahlungsbedingung.Fälligkeitsdatumausrechnen(Beleg.BelegDatum, Beleg.Zahlungsbedingung.SkontoTage2, Beleg.Zahlungsbedingung.FixeTermine, Beleg.Zahlungsbedingung.Folgemonat).Datum;
                XML = XML + EscapesequenzErstellen(at + 3) + "<ram:SpecifiedTradePaymentTerms>" + EscapesequenzErstellen(at + 4) + "<ram:Description>" + System.Security.SecurityElement.Escape(skonto2Text) + "</ram:Description>" + EscapesequenzErstellen(at + 4) + "<ram:DueDateDateTime>"
                               + EscapesequenzErstellen(at + 5) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(skonto2faelligkeit, "yyyyMMdd") + "</udt:DateTimeString>" + EscapesequenzErstellen(at + 4) + "</ram:DueDateDateTime>";

                if (Beleg.Zahlungsart.ID == ZahlungsArt.Lastschrift.ID)
                {
                    XML = XML + EscapesequenzErstellen(at + 4) + "<ram:DirectDebitMandateID>" + System.Security.SecurityElement.Escape(verwenungszweck) + "</ram:DirectDebitMandateID>";
                }

                XML = XML + EscapesequenzErstellen(at + 4) + "<ram:PartialPaymentAmount>" + (gaebmodus ? Beleg.Skontiert2GAEB.ToString("f2").Replace(",", ".") : Beleg.Skontiert2.ToString("f2").Replace(",", ".")) + "</ram:PartialPaymentAmount>" + EscapesequenzErstellen(at + 4)
                                + "<ram:ApplicableTradePaymentDiscountTerms>" + EscapesequenzErstellen(at + 5) + "<ram:BasisDateTime>" + EscapesequenzErstellen(at + 6) + "<udt:DateTimeString format=\"102\">" + XmlConvert.ToString(Beleg.BelegDatum.Datum, "yyyyMMdd") + "</udt:DateTimeString>"
                                + EscapesequenzErstellen(at + 5) + "</ram:BasisDateTime>" + EscapesequenzErstellen(at + 5) + "<ram:BasisPeriodMeasure unitCode=\"DAY\">" + Beleg.Zahlungsbedingung.SkontoTage2 + "</ram:BasisPeriodMeasure>" + EscapesequenzErstellen(at + 5) + "<ram:BasisAmount>" + (gaebmodus ? Beleg.BasisBetragSkontoGaeb.ToString("f2").Replace(",", ".") : Beleg.BasisBetragSkonto.ToString("f2").Replace(",", "."))
                                + "</ram:BasisAmount>" + EscapesequenzErstellen(at + 5) + "<ram:CalculationPercent>" + (Beleg.Zahlungsbedingung.SkontoSatz2).ToString("f2").Replace(",", ".") + "</ram:CalculationPercent>" + EscapesequenzErstellen(at + 5) + "<ram:ActualDiscountAmount>" + (gaebmodus ? Beleg.Skontobetrag2GAEB.ToString("f2").Replace(",", ".") : Beleg.Skontobetrag2.ToString("f2").Replace(",", ".")) + "</ram:ActualDiscountAmount>" + EscapesequenzErstellen(at + 4) + "</ram:ApplicableTradePaymentDiscountTerms>";
                XML = XML + EscapesequenzErstellen(at + 3) + "</ram:SpecifiedTradePaymentTerms>";
            }
        }
        /// <summary>
        /// Gibt den XML Steuercode abhängig aufgrund der Steuersatzes und des Kundenlandes/Mandantenlandes wieder.
        /// </summary>
        private string SteuerCodeBestimmen(decimal Steuersatz, Artikel.Artikelstamm.Variante Artikel)
        {

            string Code;

            // A zero rate at a DE customer gives the goods exemption code for a goods article and
            // the general exemption code otherwise. A zero rate elsewhere gives the
            // intra-community code if euLand is set and the foreign code if not. Every non-zero
            // rate, standard or reduced or any other, ends in the normal code.
            if ((Steuersatz == 0.0M) && (Artikel != null) && (Artikel.BasisArtikel.ArtikelTyp.ID == WaWi.Artikel.Artikelstamm.ArtikelTyp.Warenartikel.ID)
                && (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat == "DE"))
            {
                Code = steuercodeBefreiungWaren;
            }
            else if ((Steuersatz == 0.0M) && (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat == "DE"))
            {
                Code = steuercodeBefreiung;
            }
            else if ((Steuersatz == 0.0M) && (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat != "DE") && (euLand))
            {
                Code = steuercodeInnerGemein;
            }
            else if ((Steuersatz == 0.0M) && (Beleg.Geschäftspartner.Anschrift.LändercodeIntrastat != "DE") && (!euLand))
            {
                Code = steuercodeAusland;
            }
            else if ((Steuersatz == fibuParam.SteuerschlüsselVerkauf.Steuersatz) || (Steuersatz == FiBuParameter.SteuersatzErmäßigt7) || (Steuersatz == FiBuParameter.SteuersatzErmäßigt5))
            {
                Code = steuercodeNormal;
            }
            else
            {
                Code = steuercodeNormal;
            }
            return Code;
        }
        /// <summary>
        /// Writes the root element with its namespaces, then the sections in the order the format
        /// expects: context and document header, line items, agreement parties and references,
        /// delivery, and finally settlement. Each builder appends at a fixed depth, so moving a
        /// call changes both the element order and the nesting.
        /// </summary>
        private void XMLKopferstellen()
        {
            // Assigning rather than appending discards any earlier content, so a rebuild starts
            // from the XML declaration.
            XML = "<?xml version='1.0' encoding='UTF-8' ?>" +
                EscapesequenzErstellen(at) + "<rsm:CrossIndustryInvoice " +
                EscapesequenzErstellen(at) + "xmlns:rsm=\"urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100\" " +
                EscapesequenzErstellen(at) + "xmlns:qdt=\"urn:un:unece:uncefact:data:standard:QualifiedDataType:100\" " +
                EscapesequenzErstellen(at) + "xmlns:ram=\"urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100\" " +
                EscapesequenzErstellen(at) + "xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" " +
                EscapesequenzErstellen(at) + "xmlns:udt=\"urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100\">";

            RechnungsKopferstellen();
            XML = XML + EscapesequenzErstellen(at + 1) + "<rsm:SupplyChainTradeTransaction>";
            // The line items come before the header agreement inside the transaction element.
            RechnungsArtikeldatenerstellen();
            XML = XML + EscapesequenzErstellen(at + 2) + "<ram:ApplicableHeaderTradeAgreement>";
            RechnungsMandanterstellen();
            RechnungsKundeerstellen();
            RechnungsAufträgeerstellen();
            RechnungsBestelldatenerstellen();
            XML = XML + EscapesequenzErstellen(at + 2) + "</ram:ApplicableHeaderTradeAgreement>";
            RechnungsLieferscheinerstellen();
            #region Settlement
            // Within settlement, payment data comes first and the invoice references come last.
            // Teil1 must come before the payment terms because it fills verwenungszweck.
            XML = XML + EscapesequenzErstellen(at + 2) + "<ram:ApplicableHeaderTradeSettlement>";
            RechnungsZahlungsdatenerstellenTeil1();
            RechnungsWährungsdatenerstellen();
            RechnungsZahlungsdatenerstellenTeil2();
            RechnungsSteuerdatenerstellen();
            RechnungsPeriodeerstellen();
            RechnungsRabatterstellen();
            RechnungsZuschlagerstellen();
            RechnungsZahlungsBedingungenerstellen();
            RechnungsGesamtBetragsdatenerstellen();
            RechnungsAbschlägeErstellen();
            XML = XML + EscapesequenzErstellen(at + 2) + "</ram:ApplicableHeaderTradeSettlement>";
            #endregion
            XML = XML + EscapesequenzErstellen(at + 1) + "</rsm:SupplyChainTradeTransaction>";
            XML = XML + EscapesequenzErstellen(at + 0) + "</rsm:CrossIndustryInvoice>";
        }
        /// <summary>
        /// Maps the payment type ID to a payment means code through a fixed chain. None, the two
        /// foreign transfer types and any unlisted type all give 1. Public, so it can also be
        /// called apart from the build; it only sets CodeZahlungsart.
        /// </summary>
        public void Zahlungsartausgeben(ZahlungsArt Art)
        {
            if (Art.ID == ZahlungsArt.Bar.ID)
            {
                CodeZahlungsart = "10";
            }
            else if (Art.ID == ZahlungsArt.Scheck.ID)
            {
                CodeZahlungsart = "20";
            }
            else if (Art.ID == ZahlungsArt.Banküberweisung.ID)
            {
                CodeZahlungsart = "30";
            }
            else if (Art.ID == ZahlungsArt.EC_Karte.ID)
            {
                CodeZahlungsart = "48";
            }
            else if (Art.ID == ZahlungsArt.Kreditkarte.ID)
            {
                CodeZahlungsart = "54";
            }
            else if (Art.ID == ZahlungsArt.Debitkarte.ID)
            {
                CodeZahlungsart = "55";
            }
            else if (Art.ID == ZahlungsArt.Überweisung.ID)
            {
                CodeZahlungsart = "58";
            }
            else if (Art.ID == ZahlungsArt.Lastschrift.ID)
            {
                CodeZahlungsart = "59";
            }
            else if ((Art.ID == ZahlungsArt.Kein.ID) || (Art.ID == ZahlungsArt.Auslandsüberweisung.ID) || (Art.ID == ZahlungsArt.InternationaleÜberweisung.ID))
            {
                CodeZahlungsart = "1";
            }
            else
            {
                CodeZahlungsart = "1";
            }
        }
        /// <summary>
        /// Joins the export directory with PDFName and appends .pdf when the name does not already
        /// end with it. EndsWith is case-sensitive here, so a name ending in .PDF gets a second
        /// extension.
        /// </summary>
        public string VollständigerDateiPfad(bool ExportpfadNutzen)
        {
            string Dateiname = "";
            Dateiname = Path.Combine(VollständigerVerzeichnisPfad(ExportpfadNutzen), PDFName);
            if (!Dateiname.EndsWith(".pdf"))
            {
                Dateiname = Dateiname + ".pdf";
            }
            return Dateiname;
        }
        /// <summary>
        /// Gibt den ExportPfad fpr Rechnungen an.
        /// Wenn ExportpfadNutzen == true wird das Benutzerprofiel in Berücksichtigung gezogen. Danach wird geuzt ob ein DokPfad hinterlegt worden ist.
        /// Wenn es noch keinen Export-Pfad gibt wird der Temp-Pfad vorgegeben.
        /// </summary>
        public string VollständigerVerzeichnisPfad(bool ExportpfadNutzen)
        {
            string Verzeichnispfad = "";
            // The argument is ORed with the stored flag, so either one being true enables the
            // configured paths.
            if (ExportpfadNutzen || this.exportPfadNutzen)
            {
                // The profile path comes from User.Current, not from the User given to the
                // constructor. A configured path that does not exist counts as unset.
                if ((User.Current.Profile != null) && !string.IsNullOrEmpty(User.Current.Profile.ElekronischeRechnungExportPfad))
                {
                    Verzeichnispfad = User.Current.Profile.ElekronischeRechnungExportPfad;
                    if (!Directory.Exists(Verzeichnispfad))
                    {
                        Verzeichnispfad = "";
                    }
                }

                // The setup's e-invoice export path is tried next, under the same existence rule.
                if (string.IsNullOrEmpty(Verzeichnispfad) && !string.IsNullOrEmpty(WE.DokPfadERechnungExport))
                {
                    Verzeichnispfad = WE.DokPfadERechnungExport;
                    if (!Directory.Exists(Verzeichnispfad))
                    {
                        Verzeichnispfad = "";
                    }
                }
            }
            // Without a usable configured path, the temporary folder is used: the DMS one when
            // that system is set up, otherwise this class's own.
            if (string.IsNullOrEmpty(Verzeichnispfad))
            {
                if (VerweisManager.Instanz.EcoDMSEingestellt)
                {
                    Verzeichnispfad = Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad;
                }
                else
                {
                    Verzeichnispfad = ZugferdXMLExport.TempVerzeichnispfad;
                }
            }
            // The chosen folder is created if it is missing, so callers always get an existing
            // directory.
            if (!Directory.Exists(Verzeichnispfad))
            {
                Directory.CreateDirectory(Verzeichnispfad);
            }
            return Verzeichnispfad;
        }

        /// <summary>
        /// Gibt den Dateinamen zurück.
        /// </summary>
        /// <returns>Dateiname</returns>
        public static string DateinamenAusgeben(IBeleg Beleg)
        {
            // Builds the name from the partner number and the document number with translated
            // labels. Untranslated, partner 10023 and document 4711 give KNr. 10023 RNr. 4711.pdf.
            return Sprachtools.Translate("KNr. ", new object[] { }) + Beleg.Geschäftspartner.Nummer + " " + Sprachtools.Translate("RNr. ", new object[] { }) + Beleg.BelegNummer + ".pdf";
        }

        #endregion Methods

        /// <summary>
        /// Computed once per type from the system temp folder plus a fixed subfolder name;
        /// VollständigerVerzeichnisPfad creates it when needed.
        /// </summary>
        public static string TempVerzeichnispfad { get; } = Path.Combine(Path.GetTempPath(), "ElektronischeRechnungen");
    }
}
