/*
 * Turns one wrapped shipment position into the printable data of a goods accompanying slip: the
 * article's header fields plus one WarenbegleitscheinArtikelPositionZeile per entry of the
 * wrapper's ParentTree, carrying packaging, label code, fill quantity and package number range.
 * Units and tag data are cached in static lists shared by all instances, so each VK unit and each
 * position ID is resolved only once. PositionWrapper links wrappers of the same position so that
 * all of them read and write the quantity of the first one.
 */
using System.Collections.Generic;
using System.Data.Common;
using Daten.Basis;
using WindowsControlLibrary.Base;
using WaWi.Belege.Interfaces;

namespace WaWi.Pakete
{
    internal class WarenbegleitscheinArtikelPosition
    {
        internal List<WarenbegleitscheinArtikelPositionZeile> Zeilen = new List<WarenbegleitscheinArtikelPositionZeile>();
        /// <summary>
        /// Static cache from a VK unit match code to its VDA short code, shared by every instance.
        /// </summary>
        internal static SortedList<string, string> Einheiten_ = new SortedList<string, string>();
        internal string ArtBez = "";
        internal string BestNr = "";
        internal string Charge = "";
        internal string Einheit_ = "";
        internal string LsNr = "";
        internal string Menge = "";
        internal string SachNrKunde = "";
        internal string SachNrLief = "";
        /// <summary>
        /// Static cache of the tag created for each Sendung3Position ID; an ID's tag is created
        /// once and reused afterwards.
        /// </summary>
        internal static SortedList<int, Druck_Warenanhänger> Warenanhänger_ = new SortedList<int, Druck_Warenanhänger>();

        internal WarenbegleitscheinArtikelPosition(PositionWrapper PPTW)
        {
            Sendung3Position s3p = PPTW.Position;
            List<Sendung3Position> ls3pParents = PPTW.ParentTree;

            Sendung3Lieferschein s3l = s3p.Lieferschein;
            if (s3l != null)
            {
                LsNr = s3l.LieferscheinNr;
            }
            ArtBez = s3p.ColBezeichnung;
            BestNr = s3p.ColKundenauftrag;
            // Customer part number is the Bestellnummer when it is set and differs from the
            // Sachnummer, e.g. Sachnummer "A1" and Bestellnummer "B7" give "B7"; otherwise it is
            // the Sachnummer.
            SachNrKunde = s3p.Sachnummer != s3p.Bestellnummer && s3p.Bestellnummer != string.Empty ? s3p.Bestellnummer : s3p.Sachnummer;
            SachNrLief = s3p.Sachnummer;
            Charge = s3p.ColChargennummer;
            // GesamtMenge comes from the first wrapper of a chain, so every continuation wrapper
            // prints the same quantity.
            Menge = PPTW.GesamtMenge.ToString("n3");
            if (s3p.Artikel != null)
            {
                // Without an article Einheit_ stays empty; on a cache miss the out parameter is
                // overwritten by the looked-up short code, which is then cached.
                if (!Einheiten_.TryGetValue(s3p.Artikel.BasisArtikel.VKEinheit, out Einheit_))
                {
                    Einheit_ = VDAhelper.Einheit2Kurzzeichen(
                                   WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByMatchCode(
                                   s3p.Artikel.BasisArtikel.VKEinheit));
                    Einheiten_.Add(s3p.Artikel.BasisArtikel.VKEinheit, Einheit_);
                }
            }
            for (int index = 0; index < ls3pParents.Count; index++)
            {
                Sendung3Position s3pErzeuger = ls3pParents[index];

                WarenbegleitscheinArtikelPositionZeile wapz = new WarenbegleitscheinArtikelPositionZeile();
                wapz.SachNrPM = s3pErzeuger.Sachnummer;
                wapz.MengePack = s3pErzeuger.MengeInSendungPosition.ToString("n0");
                wapz.Packmittel = s3pErzeuger.ColBezeichnung;
                // Packing aids get a fixed fill quantity of zero and no tag, label code or package
                // numbers.
                if (s3pErzeuger.PositionTyp == Sendung3PositionTyp.Packhilfsmittel)
                {
                    wapz.Fuellmenge = "0,000";
                }
                else
                {
                    Druck_Warenanhänger dwa;
                    // The tag is created with empty arguments the first time an ID is met.
                    if (!Warenanhänger_.TryGetValue(s3pErzeuger.ID, out dwa))
                    {
                        dwa = s3pErzeuger.WarenanhängerErstellen("", "");
                        Warenanhänger_.Add(s3pErzeuger.ID, dwa);
                    }
                    // S and M are taken over by name and None prints as G; any other code leaves
                    // LabKennCode empty.
                    if (dwa.LabelkennungCode == EnumLabelkennung.S)
                    {
                        wapz.LabKennCode = EnumLabelkennung.S.ToString();
                    }
                    else if (dwa.LabelkennungCode == EnumLabelkennung.M)
                    {
                        wapz.LabKennCode = EnumLabelkennung.M.ToString();
                    }
                    else if (dwa.LabelkennungCode == EnumLabelkennung.None)
                    {
                        wapz.LabKennCode = "G";
                    }

                    // The fill quantity is the Einzelmenge of the first Verpackung that comes
                    // after this entry in ParentTree.
                    bool found = false;

                    // Summierten FM finden
                    for (int indexV = index + 1; indexV < ls3pParents.Count; indexV++)
                    {
                        if (ls3pParents[indexV].PositionTyp == Sendung3PositionTyp.Verpackung)
                        {
                            wapz.Fuellmenge = ls3pParents[indexV].Einzelmenge.ToString("n3");
                            found = true;
                            break;
                        }
                    }

                    // Im vorhandenen Sendung3Position nicht vorhanden, Daten aus dem paradigma PosiitonPaketTreeWrapper heraushohlen
                    if (!found)
                    {
                        // With no later Verpackung, the fill quantity set on the wrapper is used.
                        wapz.Fuellmenge = PPTW.Füllmenge.ToString("n3");
                    }
                    
                    // The package number range is filled only for positions with a VDA label kind.
                    if (s3pErzeuger.Labelkennung != VDAlabelkennung.keine)
                    {
                        wapz.PSNvon = s3pErzeuger.PackstücknummerVon.ToString();
                        wapz.PSNbis = s3pErzeuger.PackstücknummerBis.ToString();
                    }
                }
                wapz.posID = s3pErzeuger.ID;
                Zeilen.Add(wapz);
            }
            // Even without parent entries the position gets one empty row, so its header data is
            // still printed.
            if (Zeilen.Count == 0)
            {
                Zeilen.Add(new WarenbegleitscheinArtikelPositionZeile());
            }

            // Only the first row carries the delivery note position, and only for a positive
            // quantity; a zero quantity leaves LsPos empty.
            if (PPTW.GesamtMenge > decimal.Zero)
            {
                Zeilen[0].LsPos = s3p.FolgebelegPositionNummer;
            }
        }
    }

    internal class WarenbegleitscheinArtikelPositionZeile
    {
        internal int posID;
        internal string Fuellmenge = "";
        internal string LabKennCode = "";
        internal string LsPos = "";
        internal string MengePack = "";
        internal string Packmittel = "";
        internal string PSNbis = "";
        internal string PSNvon = "";
        internal string SachNrPM = "";
    }

    #region PositionWrapper
    /// <summary>
    /// Wraps a Sendung3Position with its chain of parent positions; wrappers built with a
    /// predecessor are continuation rows of the same position.
    /// </summary>
    class PositionWrapper
    {
        public Sendung3Position Position;
        public List<Sendung3Position> ParentTree;
        private PositionWrapper vorgänger = null;
        public bool ShowLastRow = true;
        public decimal Füllmenge = 0;
        private decimal gesamtMenge;

        public PositionWrapper()
        {
        }

        public PositionWrapper(PositionWrapper Vorgänger)
        {
            vorgänger = Vorgänger;
        }

        /// <summary>
        /// Only the head of a chain, the wrapper without a predecessor, shows the first row.
        /// </summary>
        public bool ShowFirstRow
        {
            get {
                if (vorgänger == null)
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Get and set both walk back to the head, so all wrappers of a chain share one quantity;
        /// e.g. setting 5 on the third wrapper sets the first wrapper's value to 5.
        /// </summary>
        public decimal GesamtMenge
        {
            get {
                if (vorgänger != null)
                {
                    return vorgänger.GesamtMenge;
                }
                else
                {
                    return gesamtMenge;
                }
            }
            set {
                if (vorgänger != null)
                {
                    vorgänger.GesamtMenge = value;
                }
                else
                {
                    gesamtMenge = value;
                }
            }
        }
    }
    #endregion
}
