/*
 * Books the finished products of a production order into stock. NummernvergabeMenge carries one
 * numbered lot: quantity, serial, batch, drawing number, version and best-before date. Einlagern
 * walks the order's technology positions and computes the remaining quantity per position as
 * target plus extra quantity minus what is already stored. For main positions with something left,
 * numbered positions get their lots from a dialog, and each lot is booked; other positions are
 * booked in one step at their storage place. Each article booked is collected once, and its
 * documents' deliverability is updated after all bookings. EinlagerungNotwendig repeats the
 * quantity check without booking.
 */
using System;
using System.Collections.Generic;
using WaWi.Geschäftspartner;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Artikelstamm;
using DatabaseLibrary;
using WaWi.Artikel.Serials;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;


namespace PPS.Fertigungsaufträge.Lagerverwaltung
{
    /// <summary>
    /// The data-carrying members are MHD, Menge, Charge, Serial, Version and Zeichnungsnummer;
    /// LagerplatzVgPos always returns null.
    /// </summary>
    public class NummernvergabeMenge : ILagerObjekt
    {
        public NummernvergabeMenge()
        { }

        /// <summary>
        /// The unit of Menge is kept in a field, but the Menge property gives only the decimal, so
        /// callers rebuild the unit themselves, as Einlagern does with the position's unit.
        /// </summary>
        public NummernvergabeMenge(WertEinheit Menge, string SerienNr, string ChargenNr, string ZeichnNr, string Version, ZephirDate MHD)
        {
            this.menge1 = Menge;
            this.menge = Menge.Wert;
            this.serienNr = SerienNr;
            this.chargenNr = ChargenNr;
            this.zeichnNr = ZeichnNr;
            this.version = Version;
            this.mhd = MHD;
        }

        public LagerPlatz LagerplatzVgPos { get { return null; } }
        public Geschäftspartner Geschäftspartner { get { throw new NotImplementedException(); } }
        public Lieferant Lieferant { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Kunde Verkaufskonsignationskunde { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Lieferant Hersteller { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public ZephirDate EinkaufsDatum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public ZephirDate HerstellungsDatum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public ZephirDate MHD { get { return mhd; } set { mhd = value; } }
        public ZephirDate VerfallsDatum { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool Towerausgelagert { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public decimal EKP { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public decimal Menge { get { return menge; } set { this.menge = value; } }
        public int EtikettenProCharge { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int HerstellerID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int LagerplatzID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int LieferantID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int VerkaufskonsignationskundeID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Bemerkungen { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Bezeichnung { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        private WertEinheit menge1;
        private ZephirDate mhd;
        private decimal menge;
        private string chargenNr = "";
        private string serienNr = "";
        private string version = "";
        private string zeichnNr = "";

        public string Charge { get { return chargenNr; } set { chargenNr = value; } }
        public string MengeEinkaufseinheitAnzeige { get { return ""; } }
        /// <summary>
        /// Only the stock-unit display has content, formatted from Menge; the purchase-unit and
        /// PPS-unit displays are empty strings.
        /// </summary>
        public string MengeLagereinheitAnzeige { get { return Format.NKSMinAnzeige(Menge); } }
        public string MengePPSeinheitAnzeige { get { return ""; } }
        public string Serial { get { return serienNr; } set { serienNr = value; } }
        public string Version { get { return version; } set { version = value; } }
        public string Zeichnungsnummer { get { return zeichnNr; } set { zeichnNr = value; } }
    }

    public class AutoEinlagern
    {
        public static void Einlagern(Fertigungsauftrag AktAuftrag, System.Windows.Forms.Form Form)
        {
            List<WindowsControlLibrary.Interfaces.FapTyp> myFapTypen = new List<WindowsControlLibrary.Interfaces.FapTyp>();
            myFapTypen.Add(WindowsControlLibrary.Interfaces.FapTyp.Technologie);
            List<Variante> varList = new List<Variante>();

            foreach (FertigungsauftragPosition fap in AktAuftrag.GetAllePositionen(myFapTypen))
            {
                // Each position gets the order's ID before any booking on it.
                fap.AuftragID = AktAuftrag.ID;
                WertEinheit einzulagernMenge = fap.SollGesamtmenge;

                // The extra quantity is added to every position, and the message is sent once per
                // position.
                if (AktAuftrag.Mehrmenge.Wert > 0)
                {
                    Daten.VerweisManager.SendMessage(Sprachtools.Translate("Der Auftrag besitzt eine produzierte Mehrmenge. Diese wird mit eingelagert!"));
                    einzulagernMenge += AktAuftrag.Mehrmenge;
                }

                // Subtracting what is already stored lets a repeated call book only the remainder;
                // for example, target 10, extra 2 and 5 already stored leave 7, while zero or less
                // books nothing.
                einzulagernMenge -= fap.Eingelagert;

                if (einzulagernMenge.Wert > 0)
                {
                    // Only main positions are booked; other positions are passed over even with a
                    // positive remainder.
                    if (fap.IstHauptPosition)
                    {
                        bool first = true;
                        // A serial duty counts only when SeriennrMenge is positive, while a batch
                        // or drawing-number duty alone is enough to take the numbered path.
                        if ((fap.IstSeriennummerpflichtig && fap.SeriennrMenge != null && fap.SeriennrMenge.Wert > 0) || fap.IstChargennummerpflichtig || fap.IstZeichnungsnummerpflichtig)//serialpositionen
                        {
                            // The remaining quantity is stored on the position as
                            // EinlagerVorschlag before the dialog opens. A null result from the
                            // dialog books nothing for this position.
                            fap.EinlagerVorschlag = einzulagernMenge;
                            List<NummernvergabeMenge> nvmList = Daten.Pps.VerweisManager.Instanz.ShowNummernvergabeDialog(fap);
                            if (nvmList != null)
                            {
                                foreach (NummernvergabeMenge nvTemp in nvmList)
                                {
                                    // Each lot's decimal is paired with the unit of the position's
                                    // SollGesamtmenge. The first flag is true only for the first
                                    // lot booked on this position.
                                    WertEinheit nvEinlagerMenge = new WertEinheit(nvTemp.Menge, fap.SollGesamtmenge.AktEinheit);
                                    fap.ProduktEinlagern(nvEinlagerMenge, nvTemp.Serial, nvTemp.Charge, nvTemp.Zeichnungsnummer, nvTemp.Version, first, nvTemp.MHD);
                                    first = false;
                                    if (!varList.Contains(fap.WaWiArtikel))
                                    {
                                        varList.Add(fap.WaWiArtikel);
                                    }
                                }
                            }
                        }
                        else//normalpositionen
                        {
                            // A ZephirIllegalOperationException is reported as a message and the
                            // loop moves on; the article is then not collected, because it is
                            // added only after a successful booking. Any other exception leaves
                            // the method.
                            try
                            {
                                fap.Einlagern(einzulagernMenge, fap.Lagerplatz);
                                if (!varList.Contains(fap.WaWiArtikel))
                                {
                                    varList.Add(fap.WaWiArtikel);
                                }
                            }
                            catch (DatabaseLibrary.Base.ZephirIllegalOperationException e)
                            {
                                Daten.VerweisManager.SendMessage(e.Message);
                            }
                        }
                    }
                }
            }

            // Deliverability is updated once per distinct article, since the list was filled only
            // with articles not yet in it.
            foreach (Variante var in varList)
            {
                WaWi.Artikel.Lagerverwaltung.Lagerverwaltung.UpdateBelegeLieferbarkeit(var);
            }
        }

        /// <summary>
        /// Unlike Einlagern, the extra quantity is added whatever its sign. The method returns true
        /// at the first main position with a positive remainder; target 10, extra 0 and 10 stored
        /// gives 0, so that position does not count.
        /// </summary>
        public static bool EinlagerungNotwendig(Fertigungsauftrag AktAuftrag)
        {
            List<WindowsControlLibrary.Interfaces.FapTyp> myFapTypen = new List<WindowsControlLibrary.Interfaces.FapTyp>();
            myFapTypen.Add(WindowsControlLibrary.Interfaces.FapTyp.Technologie);
            foreach (FertigungsauftragPosition fap in AktAuftrag.GetAllePositionen(myFapTypen))
            {
                WertEinheit einzulagernMenge = fap.SollGesamtmenge + AktAuftrag.Mehrmenge - fap.Eingelagert;

                if (fap.IstHauptPosition && einzulagernMenge.Wert > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
