/*
 * Holds one bill-of-materials line: an article variant with fixed and variable quantities in
 * sales-unit terms, customer and supplier provision flags, a position label and a remark. Each
 * constructor fills the fields and then calls SetEinheit, which needs the article to be set first
 * because it reads the base article's PPS unit. The PPS quantity properties combine the stored
 * quantities with the base article's storage-to-PPS factor and the unit factor chosen in
 * SetEinheit.
 */
using System;
using System.Windows.Forms;

using Tools;
using WaWi.Artikel.Artikelstamm;
using Daten;
using Daten.Rewe.Fibu;
using Daten.Mgmt.Personal;
using Daten.Mgmt.Projekt;
using Daten.Basis.Dms;

using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;

namespace WaWi.Stückliste
{
    public class ArtikelMenge
    {
        #region Attribute

        Artikel.Artikelstamm.Variante artikel;
        Einheit einheitPPS;
        bool kbs, lbs;
        /// <summary>
        /// faktorZuBA stays 1 unless SetEinheit has to convert between unit categories.
        /// </summary>
        decimal mengeFixVKE, mengeVarVKE, faktorZuBA = 1;
        string pos, bemerkung = "";

        #endregion
        #region Konstruktoren

        public ArtikelMenge(string Pos, Artikel.Artikelstamm.Variante Artikel, string Beschreibung2, decimal MengeVarVKE,
        decimal MengeFixVKE, bool Kbs, bool Lbs, string Einheit)
        {
            artikel = Artikel;
            mengeVarVKE = MengeVarVKE;
            mengeFixVKE = MengeFixVKE;
            kbs = Kbs;
            lbs = Lbs;
            pos = Pos;
            bemerkung = Beschreibung2;

            SetEinheit(Einheit);
        }

        /// <summary>
        /// A catalog entry without a linked article becomes a direct article with its quantities
        /// unchanged. A linked one has both quantities scaled into storage terms, e.g. 4 ×
        /// FaktorEkZuLagerZurBerechnung 0.5 = 2.
        /// </summary>
        public ArtikelMenge(string Pos, Artikel.Lieferantenkatalog.Lieferantenkatalog Katalogartikel,
        string Beschreibung2, decimal MengeVarVKE, decimal MengeFixVKE, bool Kbs, bool Lbs, string Einheit)
        {
            if (Katalogartikel.Artikel == null)
            {
                // The variant with ID 1 is loaded and its description fields overwritten; ID 1 is
                // how Meldungspräfix and SetEinheit tell a direct article apart.
                artikel = WaWi.Artikel.Artikelstamm.Variante.Load(1);
                artikel.Bezeichnung = Katalogartikel.Bezeichnung1;
                artikel.Beschreibung = Katalogartikel.Bezeichnung2;
                artikel.Artikelnummer = "*";
                mengeVarVKE = MengeVarVKE;
                mengeFixVKE = MengeFixVKE;
            }
            else
            {
                artikel = Katalogartikel.Artikel;
                mengeVarVKE = MengeVarVKE * Katalogartikel.FaktorEkZuLagerZurBerechnung;
                mengeFixVKE = MengeFixVKE * Katalogartikel.FaktorEkZuLagerZurBerechnung;
            }

            kbs = Kbs;
            lbs = Lbs;
            pos = Pos;
            bemerkung = Beschreibung2;

            SetEinheit(Einheit);
        }

        /// <summary>
        /// Free-text line with no master article, built on the same ID-1 variant as an unlinked
        /// catalog entry.
        /// </summary>
        public ArtikelMenge(string Pos, string Bezeichnung, string Beschreibung, string Beschreibung2, decimal MengeVarVKE,
        decimal MengeFixVKE, bool Kbs, bool Lbs, string Einheit)
        {
            artikel = WaWi.Artikel.Artikelstamm.Variante.Load(1);
            artikel.Bezeichnung = Bezeichnung;
            artikel.Beschreibung = Beschreibung;
            artikel.Artikelnummer = "*";
            mengeVarVKE = MengeVarVKE;
            mengeFixVKE = MengeFixVKE;
            kbs = Kbs;
            lbs = Lbs;
            pos = Pos;
            bemerkung = Beschreibung2;

            SetEinheit(Einheit);
        }

        #endregion
        #region Eigenschaften

        public Artikel.Artikelstamm.Variante Artikel
        {
            get { return artikel; }
        }

        public WertEinheit MengeFixPPS
        {
            // A new value is built on each read, e.g. FaktorLagerZuPPS 2 × mengeFixVKE 3 ×
            // faktorZuBA 1 = 6 in einheitPPS.
            get { return new WertEinheit(artikel.BasisArtikel.FaktorLagerZuPPS * mengeFixVKE * faktorZuBA, einheitPPS); }
        }

        public WertEinheit MengeVarPPS
        {
            get { return new WertEinheit(artikel.BasisArtikel.FaktorLagerZuPPS * mengeVarVKE * faktorZuBA, einheitPPS); }
        }

        public Einheit EinheitPPS
        { get { return einheitPPS; } }

        public bool IstKundenbeistellung
        {
            get { return kbs; }
        }

        public bool IstLieferantenbeistellung
        {
            get { return lbs; }
        }

        public decimal MengeFixVKE
        {
            get { return mengeFixVKE; }
        }

        public decimal MengeVarVKE
        {
            get { return mengeVarVKE; }
        }

        public string Bemerkung
        {
            get { return bemerkung.Trim(); }
        }

        public string Meldungspräfix
        {
            get
            {
                // Variants with ID above 1 are shown as "Artikel" with number and name; others are
                // shown as "Direktartikel" with the name only.
                return Sprachtools.Translate("Pos.") + " " + pos + ": " +
                (artikel.ID > 1 ? Sprachtools.Translate("Artikel") + " '" + artikel.Nummer + " - " + artikel.Bezeichnung :
                Sprachtools.Translate("Direktartikel") + " '" + artikel.Bezeichnung) + "' - ";
            }
        }

        public string Position
        {
            get { return pos; }
        }

        #endregion

        /// <summary>
        /// Resolves the unit from its match code, falling back to the base article's PPS unit when
        /// none matches.
        /// </summary>
        void SetEinheit(string Einheit)
        {
            einheitPPS = EinheitenTabelle.GetEinheitByMatchCode(Einheit);
            Einheit einheitLager = artikel.BasisArtikel.PPSEinheit;

            if (einheitPPS is null)
                einheitPPS = einheitLager;

            // Conversion happens only for a real article whose requested unit differs from the PPS
            // unit and lies in another category. The ratio of unit factors is then kept and the
            // unit reset, e.g. Faktor 1000 over 1 gives faktorZuBA 1000. Units in the same
            // category are kept without a factor.
            if (einheitLager.ID != einheitPPS.ID && artikel.ID != 1
            && !EinheitKategorie.SindGleich(einheitLager.Kategorie, einheitPPS.Kategorie))
            {
                faktorZuBA = einheitPPS.Faktor / einheitLager.Faktor;
                einheitPPS = einheitLager;
            }
        }
    }
}
