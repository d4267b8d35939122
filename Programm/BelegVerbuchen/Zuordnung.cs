/*
 * Collects article positions of one document into a posting group and totals their amounts. The
 * constructor takes the first position, picks its financial account, tax key, cost centre and cost
 * unit, and adds its amounts through Add_THIS, which can also add further positions.
 * GesamtwerteBerechnen is meant to run after all positions are added: it applies the document
 * discount and energy surcharge, converts to the given currency and derives net, gross and tax
 * totals.
 */
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Steuerschlüssel;
using System;
using System.Collections.Generic;
using System.Linq;
using WaWi.Belege;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Währungen;

namespace BelegVerbuchen
{
    public class Zuordnung
    {
        public IKontoInterface FiBuKonto;
        public IArtikelPosition ArtikelPosition;
        public Steuerschlüssel Steuerschlüssel;
        public Kostenstelle Kostenstelle;
        public Kostenstelle Kostenträger;
        public List<IArtikelPosition> ArtikelListe;

        /// <summary>
        /// Document of the first position; its net or gross mode, discount, surcharge and
        /// conversion drive all totals.
        /// </summary>
        private IBeleg beleg;

        public decimal Bruttobetrag;
        public decimal GesamtBruttoWert;
        public decimal GesamtNettoWert;

        public decimal GesamtQStWert = 0;

        /// <summary>
        /// Only one of Nettobetrag and Bruttobetrag is accumulated, depending on the document's
        /// BruttoNetto mode.
        /// </summary>
        public decimal Nettobetrag;
        public decimal SteuerBetrag;

        public Zuordnung(IArtikelPosition ArtikelPosition)
        {
            try
            {
                beleg = ArtikelPosition.Beleg;

                ArtikelListe = new List<IArtikelPosition>();
                this.ArtikelPosition = ArtikelPosition;
                Steuerschlüssel = ArtikelPosition.Steuerschlüssel;

                // A position without its own account falls back to the tax key's cost account on
                // purchase documents and to its revenue account otherwise.
                if (this.ArtikelPosition.FiBuKonto != null)
                    FiBuKonto = this.ArtikelPosition.FiBuKonto;
                else
                    FiBuKonto = WindowsControlLibrary.Belege.BelegTypen.IstEinkaufbeleg(beleg.BelegTyp) ? Steuerschlüssel.Kostenkonto : Steuerschlüssel.Erlöskonto;

                Add_THIS(this.ArtikelPosition);
                Kostenstelle = this.ArtikelPosition.Kostenstelle;
                Kostenträger = this.ArtikelPosition.Kostenträger;

                if (!ArtikelListe.Contains(this.ArtikelPosition))
                    ArtikelListe.Add(this.ArtikelPosition);
            }
            catch (ApplicationException)
            {
                // Only ApplicationException is caught and replaced by a translated general
                // message; other exceptions pass through unchanged.
                throw new ApplicationException(Sprachtools.Translate("Fehler bei der Zuordnung der Artikelpositionen aufgetreten!"));
            }
        }

        /// <summary>
        /// Adds amounts only; it does not put the position into ArtikelListe.
        /// </summary>
        public void Add_THIS(IArtikelPosition ArtikelPosition)
        {
            GesamtQStWert += ArtikelPosition.QStGesamtBetrag;

            if (beleg.BruttoNetto == BruttoNetto.Netto)
            {
                Nettobetrag += ArtikelPosition.GesamtPreisNetto;
            }
            else
            {
                Bruttobetrag += ArtikelPosition.GesamtPreisBrutto;
            }
        }

        public void GesamtwerteBerechnen(Währung Währung)
        {
            // Example: a 10 % discount and a 5 % surcharge give 0.9 × 1.05 = 0.945, so a net sum
            // of 100 becomes 94.5 before conversion. Final invoices use a factor of 1 instead.
            decimal GesamtRabattMulPos = 1 - beleg.BelegRabatt / 100;
            decimal EnergiekostenMulPos = 1 + beleg.EnergiekostenZuschlag / 100;

            if (beleg.BruttoNetto == BruttoNetto.Netto)
            {
                // The sum is converted with Wert_BW2MW into the given currency and rounded to 2
                // decimals; the gross value is then derived from that rounded net with the tax
                // key's rate.
                GesamtNettoWert = FMath.Round(beleg.Wert_BW2MW(Nettobetrag * (beleg.IstSchlussrechnung ? 1 : GesamtRabattMulPos * EnergiekostenMulPos), 10, Währung), 2);
                GesamtBruttoWert = FMath.Round(FMath.NettoSteuernAufschlagen(GesamtNettoWert, Steuerschlüssel.Steuersatz), 2);
            }
            else
            {
                GesamtBruttoWert = FMath.Round(beleg.Wert_BW2MW(Bruttobetrag * (beleg.IstSchlussrechnung ? 1 : GesamtRabattMulPos * EnergiekostenMulPos), 10, Währung), 2);
                GesamtNettoWert = FMath.Round(FMath.BruttoSteuernAbschlagen(GesamtBruttoWert, Steuerschlüssel.Steuersatz), 2);
            }

            // Tax is the difference of the two rounded totals, so net plus tax always equals gross
            // exactly.
            SteuerBetrag = GesamtBruttoWert - GesamtNettoWert;

            // The withholding total is only rounded; discount, surcharge and currency conversion
            // are not applied to it.
            GesamtQStWert = FMath.Round(GesamtQStWert, 2);
        }
    }
}
