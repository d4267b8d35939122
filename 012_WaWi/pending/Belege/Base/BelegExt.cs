using System;
using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.Ansprechpartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.ZephirEinrichtung;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Gemeinsame Basis von BelegBase und Beleg_aus_DB: Umrechnung der Werte zwischen Belegwährung (BW, so in der DB),
    /// Mandantenwährung (MW), Anzeige (GUI, je nach "In Belegwährung drucken") und Katalogartikelwährung (KAW).
    /// Der Kurs ist der Kurs der Belegwährung zur Mandantenwährung: MW = BW / Kurs.
    /// </summary>
    public abstract class BelegExt
    {
        private Ansprechpartner tempAnsprechpartner;

        private IBeleg Beleg => (IBeleg)this;

        /// <summary>
        /// Nur für die Dauer einer Bearbeitung gemerkter Ansprechpartner; er wird nicht gespeichert.
        /// </summary>
        public Ansprechpartner TempAnsprechpartner
        {
            get => tempAnsprechpartner;
            set => tempAnsprechpartner = value;
        }

        public bool DruckInBelegwährung => Beleg.BelegDruckeinstellungen != null
            && Beleg.BelegDruckeinstellungen.IsFlagSet(BelegDruckeinstellungen.InBelegwährungDrucken);

        /// <summary>
        /// Nachkommastellen der Preise: Einkaufsbelege nach den Einkaufs-, alle anderen nach den Verkaufspreisen.
        /// </summary>
        public int NksPreise => BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp)
            ? ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS
            : ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK;

        // Ohne Währung gilt der Kurs des Belegs; ein Kurs von 0 rechnet nicht um.
        private decimal KursVon(Währung Währung) => Währung != null ? Währung.KursmandantenWährung : Beleg.Kurs;

        public decimal Wert_BW2MW(decimal Wert, int AnzNKS)
        {
            return Wert_BW2MW(Wert, AnzNKS, null);
        }

        public decimal Wert_BW2MW(decimal Wert, int AnzNKS, Währung Währung)
        {
            decimal kurs = KursVon(Währung);
            return kurs == 0 ? FMath.Round(Wert, AnzNKS) : FMath.Round(Wert / kurs, AnzNKS);
        }

        public decimal Wert_MW2BW(decimal Wert, int AnzNKS)
        {
            return Wert_MW2BW(Wert, AnzNKS, null);
        }

        /// <summary>
        /// Wandelt einen Wert von der Zahlungswährung in die DB-Währung (=Basiswährung) um
        /// </summary>
        public decimal Wert_MW2BW(decimal Wert, int AnzNKS, Währung Währung)
        {
            decimal kurs = KursVon(Währung);
            return kurs == 0 ? FMath.Round(Wert, AnzNKS) : FMath.Round(Wert * kurs, AnzNKS);
        }

        public decimal BW_zu_GUI(decimal Wert)
        {
            return BW_zu_GUI(Wert, 2, null);
        }

        public decimal BW_zu_GUI(decimal Wert, int AnzNKS)
        {
            return BW_zu_GUI(Wert, AnzNKS, null);
        }

        public decimal BW_zu_GUI(decimal Wert, int AnzNKS, Währung Währung)
        {
            return DruckInBelegwährung ? FMath.Round(Wert, AnzNKS) : Wert_BW2MW(Wert, AnzNKS, Währung);
        }

        public decimal GUI_zu_BW(decimal Wert)
        {
            return GUI_zu_BW(Wert, 2, null);
        }

        public decimal GUI_zu_BW(decimal Wert, int AnzNKS)
        {
            return GUI_zu_BW(Wert, AnzNKS, null);
        }

        public decimal GUI_zu_BW(decimal Wert, int AnzNKS, Währung Währung)
        {
            return DruckInBelegwährung ? FMath.Round(Wert, AnzNKS) : Wert_MW2BW(Wert, AnzNKS, Währung);
        }

        public decimal MW_zu_GUI(decimal Wert)
        {
            return MW_zu_GUI(Wert, 2, null);
        }

        public decimal MW_zu_GUI(decimal Wert, int AnzNKS)
        {
            return MW_zu_GUI(Wert, AnzNKS, null);
        }

        public decimal MW_zu_GUI(decimal Wert, int AnzNKS, Währung Währung)
        {
            return DruckInBelegwährung ? Wert_MW2BW(Wert, AnzNKS, Währung) : FMath.Round(Wert, AnzNKS);
        }

        public decimal GUI_zu_MW(decimal Wert)
        {
            return GUI_zu_MW(Wert, 2, null);
        }

        public decimal GUI_zu_MW(decimal Wert, int AnzNKS)
        {
            return GUI_zu_MW(Wert, AnzNKS, null);
        }

        public decimal GUI_zu_MW(decimal Wert, int AnzNKS, Währung Währung)
        {
            return DruckInBelegwährung ? Wert_BW2MW(Wert, AnzNKS, Währung) : FMath.Round(Wert, AnzNKS);
        }

        /// <summary>
        /// Wert in der Währung eines Katalogartikels: erst in die Mandantenwährung, dann in die Anzeige.
        /// </summary>
        public decimal KAW_zu_GUI(decimal Wert, int AnzNKS, Währung KatArtWährung)
        {
            decimal mw = KatArtWährung == null ? Wert : Wert / KatArtWährung.KursmandantenWährung;
            return MW_zu_GUI(mw, AnzNKS, null);
        }
    }
}
