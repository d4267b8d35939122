/*
 * Imports a GAEB bill of quantities into a document in stages. XmlSerializer first fills
 * Dateiinfo, PrjInfo and Award. ImportArtikelVonDatei then flattens the Award tree into the
 * private positionen list, which must happen before ErzeugePositionen turns that list into text
 * and article positions. Prices come separately: ImportPreiseVonDatei streams a file into an
 * OZ-to-price map. MatchPreiseInBeleg writes those prices to article positions whose alternative
 * number, set from the OZ in ErzeugePositionen, matches a key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daten.Wawi.Belege.GAEB;
using FiBuModul.FiBuEinrichtung;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// GAEB DA XML (.x83/.x84). Die Versionen unterscheiden sich für den Import nur im Namespace: GAEBImportBeleg
    /// deserialisiert die .x83-Datei in die Unterklasse des Namespace (GAEB, PrjInfo, Award); die Preise einer
    /// .x84-Datei liest der XmlTextReader-Leser (GAEB_Award).
    /// </summary>
    [XmlRoot("GAEB")]
    public class GAEBXMLData : IGAEBImport
    {
        /// <summary>Eine Position des Leistungsverzeichnisses: Bereich (Textposition) oder Teilleistung (Artikelposition).</summary>
        private class LVPosition
        {
            /// <summary>
            /// OZ is the full ordinal built by joining the parts of every level with dots.
            /// </summary>
            public string OZ, Kurztext, Langtext, Einheit;
            public decimal Menge;
            public bool IstBereich, IstBedarfsposition;
        }

        /// <summary>
        /// Shared state between the import and ErzeugePositionen; it holds only the last import
        /// because the import clears it first.
        /// </summary>
        private readonly List<LVPosition> positionen = new List<LVPosition>();

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the instance.
        /// </summary>
        public GAEBXMLData() { }

        public GAEBXMLData(IBeleg Beleg)
        {
            this.Beleg = Beleg;
        }

        /// <summary>
        /// XmlIgnore keeps the document out of the serialized XML.
        /// </summary>
        [XmlIgnore]
        public IBeleg Beleg { get; set; }

        [XmlElement("GAEBInfo")]
        public Info Dateiinfo { get; set; }

        [XmlElement("PrjInfo")]
        public ProjektInfo PrjInfo { get; set; }

        [XmlElement("Award")]
        public Vergabe Award { get; set; }

        /// <summary>
        /// Die Datei ist beim Deserialisieren schon gelesen (die Kodierung nennt ihr XML-Kopf); hier werden die Bereiche
        /// und Teilleistungen des Leistungsverzeichnisses der Reihe nach gesammelt.
        /// </summary>
        public void ImportArtikelVonDatei(string Datei, int Codepage)
        {
            // Clearing first keeps a second import on the same instance from adding its positions
            // twice.
            positionen.Clear();
            // A file with no Award, Leistungsverzeichnis or Hauptteil yields an empty list.
            if (Award?.Leistungsverzeichnis?.Hauptteil != null)
                LeseLV(Award.Leistungsverzeichnis.Hauptteil, "");
        }

        private void LeseLV(LVHauptteil Hauptteil, string OZ)
        {
            foreach (LVKategorie kategorie in Hauptteil.Kategorien ?? new List<LVKategorie>())
            {
                // Example: prefix "" plus TeilOZ "01" gives "01". Children receive "01.", so an
                // item "0010" inside it becomes "01.0010".
                string oz = OZ + kategorie.TeilOZ;
                // A category is added before its children, so the list keeps the depth-first order
                // of the tree.
                positionen.Add(new LVPosition { OZ = oz, IstBereich = true, Kurztext = Text(kategorie.BezeichnungLVBereich?.DetailTextChoices).Trim() });
                if (kategorie.BoQBody != null)
                    LeseLV(kategorie.BoQBody, oz + ".");
            }
            // A body holding only categories ends here after the recursion.
            if (Hauptteil.Itemlist?.ItemChoice == null)
                return;
            foreach (Item2 item in Hauptteil.Itemlist.Items)
            {
                // Any non-empty Bedarfsposition value marks the item as a Bedarfsposition.
                var pos = new LVPosition { OZ = OZ + item.TeilOZ, Menge = item.Menge, Einheit = item.Mengeneinheit, IstBedarfsposition = !string.IsNullOrEmpty(item.Bedarfsposition) };
                var text = item.Beschreibung?.TextChoice;
                // The short text lies in an OutlineText, either directly or inside a CompleteText.
                OutlineText kurz = text is CompleteText ct ? ct.OutlineText : text as OutlineText;
                pos.Kurztext = Text(kurz?.Kurztext?.KurztextChoice?.OfType<MLText>().SelectMany(t => t.DetailTextChoices ?? new object[0])).Trim();
                // Only a CompleteText carries a long text. With an OutlineText alone, Langtext
                // stays null.
                if (text is CompleteText komplett)
                    pos.Langtext = Text(komplett.DetailTxt?.DetailTextChoice?.OfType<FText>().SelectMany(t => t.OutlineTextChoices ?? new object[0]));
                positionen.Add(pos);
            }
        }

        /// <summary>Der Text der Absätze (p; einzelne span als eigener Absatz), wie GaebXmlUtil ihn ausliest.</summary>
        private static string Text(IEnumerable<object> Elemente)
        {
            if (Elemente == null)
                return "";
            // A bare Span is wrapped as a one-span paragraph. Elements that are neither Span nor P
            // are dropped.
            var absätze = Elemente.Select(e => e is Span s ? new P { Spans = new List<Span> { s } } : e as P).Where(p => p != null).ToList();
            return GaebXmlUtil.LeseBeschreibungAus(absätze);
        }

        /// <summary>
        /// Bereiche werden GAEB-Textpositionen, Teilleistungen Direktartikel ("*") mit Kurztext, Langtext, Menge und
        /// Einheit; die OZ steht als alternative Positionsnummer in der Position.
        /// </summary>
        public int ErzeugePositionen(IBeleg Beleg)
        {
            Beleg.GaebVersion = GAEBInfo.GAEBversion.GAEBXML;
            var fibu = FiBuParameter.GetFibuParameter();
            // Purchase documents take the purchase tax key and all others the sales key.
            int stSchlID = BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp) ? fibu.SteuerschlüsselEinkauf.ID : fibu.SteuerschlüsselVerkauf.ID;
            // Numbering continues after the existing positions: with 3 already present, the first
            // new one gets 4.
            int belegPosition = Beleg.Positionen.Count;

            foreach (LVPosition lv in positionen)
            {
                if (lv.IstBereich)
                {
                    var text = new GAEBTextPosition(Beleg);
                    text.BelegPosition = ++belegPosition;
                    text.Positionsnummer = lv.OZ;
                    text.Bezeichnung = lv.Kurztext;
                    // The RTF is built from the plain short text only.
                    text.Rtf = RichTextConverter.ConvertTextToRtf(lv.Kurztext);
                    text.Save();
                    Beleg.Positionen.Add(text);
                    continue;
                }
                var pos = new BasisArtikelPosition(Beleg, PositionsTyp.Artikel);
                pos.BelegPosition = ++belegPosition;
                // "*" marks a direct article that is not linked to a stock item.
                pos.ArtikelNummer = "*";
                pos.Bezeichnung1 = lv.Kurztext;
                pos.LangText = lv.Langtext;
                // Without a unit in the file, the position keeps its default unit.
                if (!string.IsNullOrEmpty(lv.Einheit))
                    pos.WaWiEinheit = GaebXmlUtil.SuchePassendeEinheit(lv.Einheit);
                pos.Menge = lv.Menge;
                // This OZ is the key MatchPreiseInBeleg uses to find the price.
                pos.BelegPositionsNummerAlternativ = lv.OZ;
                pos.IsBedarfsposition = lv.IstBedarfsposition;
                pos.Steuerschlüssel = Beleg.SteuerschlüsselTest(stSchlID);
                pos.Save();
            }
            // The count covers both areas and items.
            return positionen.Count;
        }

        /// <summary>Einheitspreise (UP) der Teilleistungen einer .x84-Datei je OZ, gelesen mit GAEB_Award.</summary>
        public Dictionary<string, decimal> ImportPreiseVonDatei(string Datei)
        {
            var preise = new Dictionary<string, decimal>();
            using (var RD = new XmlTextReader(Datei))
            {
                // Level is raised for the opened Award element before GAEB_Award.Read receives it
                // by reference.
                int Level = 0;
                while (RD.Read())
                {
                    // An empty Award element has no content, so it is skipped.
                    if (RD.NodeType == XmlNodeType.Element && RD.Name == "Award" && !RD.IsEmptyElement)
                    {
                        Level++;
                        GAEB_Award award = GAEB_Award.Read(RD, RD.Name, ref Level);
                        if (award.BoQ?.BoQBody != null)
                            LesePreise(award.BoQ.BoQBody, "", preise);
                    }
                }
            }
            return preise;
        }

        private static void LesePreise(GAEB_BoQBody Body, string OZ, Dictionary<string, decimal> Preise)
        {
            // Categories without a body are skipped. The prefix grows by RNoPart plus ".",
            // matching the OZ joining in LeseLV.
            foreach (GAEB_BoQCtgy kategorie in Body.BoQCtgy.Where(k => k.BoQBody != null))
                LesePreise(kategorie.BoQBody, OZ + kategorie.RNoPart + ".", Preise);
            foreach (GAEB_Item item in Body.Itemlist)
                Preise[OZ + item.RNoPart] = item.UP;
        }

        public void MatchPreiseInBeleg(IBeleg Beleg, Dictionary<string, decimal> Preise)
        {
            // The snapshot lets each position be saved while the loop runs.
            foreach (IArtikelPosition pos in Beleg.Positionen.GetArtikelPositionCollection().ToList())
            {
                // Positions whose alternative number has no price keep their current price.
                if (Preise.TryGetValue(pos.BelegPositionsNummerAlternativ, out decimal preis))
                {
                    pos.EinzelPreis = preis;
                    pos.Save();
                }
            }
        }
    }

    /// <summary>
    /// Each subclass only changes the root namespace, so the serializer for the matching type
    /// accepts that version's root element.
    /// </summary>
    [XmlRoot("GAEB", Namespace = "http://www.gaeb.de/GAEB_DA_XML/200407")]
    public class GAEBXMLData_200407_83 : GAEBXMLData { }

    [XmlRoot("GAEB", Namespace = "http://www.gaeb.de/GAEB_DA_XML/DA83/3.2")]
    public class GAEBXMLData_DA83_32 : GAEBXMLData { }

    [XmlRoot("GAEB", Namespace = "http://www.gaeb.de/GAEB_DA_XML/DA83/3.3")]
    public class GAEBXMLData_DA83_33 : GAEBXMLData { }
}
