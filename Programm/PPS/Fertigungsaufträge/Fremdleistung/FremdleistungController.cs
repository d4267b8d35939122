/*
 * Turns production-order positions that are bought in from suppliers into purchasing documents and
 * links them back to the production order. Both order entry points, the public BestellungAuslösen
 * overload and BestellungAuslösenAusWawi, hand off to one private routine. It creates or loads the
 * document, adds a priced article position, appends supplied-item positions when the operation is
 * contract processing, and saves a Fremdleistung record that ties document, position and order
 * position together. Price-inquiry creation sorts a technology position's price scales by supplier
 * and quantity and writes one document per supplier. WEZuordnen links an already existing position
 * to an order position, and all writes run inside the shared DbConnection transaction.
 */
using DatabaseLibrary.Base;
using DatabaseLibrary;
using Daten;
using FiBuModul;
using PPS;
using PPS.Planung.Technologien.PositionenUndCollections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Rabatte;
using WaWi.Belege.Base;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Währungen;

namespace PPS.Fertigungsaufträge.Fremdleistung
{
    /// <summary>
    /// Steuert verschiedene Aktivitäten
    /// IN: Artikel, Variante, Beleg
    /// </summary>
    public class FremdleistungController
    {
        #region Methods

        /// <summary>
        /// Builds the RTF note for a bought-in position from the configured FLnotiz template. Each
        /// bracketed token is replaced by the matching production-order, technology or operation
        /// value, passed through ConvertTextToRtfNoMarkup before insertion. For example, a template
        /// holding [FANr] and [AGNr] receives the order's full number and the operation number.
        /// Tokens not in the template are left alone, and text outside the tokens is returned
        /// unchanged.
        /// </summary>
        public static string ArtikelBemerkungRtf(FertigungsauftragPosition FAP)
        {
            // The template is read from the PPS settings on every call. Tokens must match exactly,
            // including brackets and case, because IndexOf and Replace here are case-sensitive.
            var Notiz = PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().FLnotiz;
            // Replace fills every occurrence of a token, so a token used twice is filled twice.
            // Because of the IndexOf guard, the order, technology and operation objects are only
            // dereferenced when their token actually appears.
            if (Notiz.IndexOf("[ZNr]") > -1) Notiz = Notiz.Replace("[ZNr]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.Auftrag.ZeichnungsNummer));
            if (Notiz.IndexOf("[FANr]") > -1) Notiz = Notiz.Replace("[FANr]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.Auftrag.VolleNummer));
            // The position number is not a string, so it is converted with ToString before the RTF
            // conversion.
            if (Notiz.IndexOf("[FAP]") > -1) Notiz = Notiz.Replace("[FAP]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.TechPosition.PositionsNummer.ToString()));
            if (Notiz.IndexOf("[TNr]") > -1) Notiz = Notiz.Replace("[TNr]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.TechPosition.Technologie.Nummer));
            if (Notiz.IndexOf("[TBez]") > -1) Notiz = Notiz.Replace("[TBez]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.TechPosition.Technologie.Bezeichnung));
            if (Notiz.IndexOf("[AGNr]") > -1) Notiz = Notiz.Replace("[AGNr]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.TechPosition.Arbeitsgang.Nummer));
            if (Notiz.IndexOf("[AGBez]") > -1) Notiz = Notiz.Replace("[AGBez]", RichTextConverter.ConvertTextToRtfNoMarkup(FAP.TechPosition.Arbeitsgang.Bezeichnung));
            // The result is the template with all present tokens filled. A template with no tokens
            // comes back exactly as stored.
            return Notiz;
        }


        /// <summary>
        /// Benutzt von Wareneingang
        /// Überladung mit null
        /// </summary>
        /// <param name="Rabatt"></param>
        /// <param name="LieferTermin"></param>
        /// <param name="FAP"></param>
        /// <param name="Artikel"></param>
        /// <param name="RTFNotiz"></param>
        /// <param name="RTFKt"></param>
        /// <param name="Bez2"></param>
        /// <param name="MengeEK"></param>
        /// <param name="MengePPS"></param>
        /// <param name="Belegid"></param>
        /// <param name="BezeichnungAusPosition"></param>
        /// <param name="Abgeschloßen"></param>
        /// <param name="EV"></param>
        public static void BestellungAuslösen(
            IRabatt Rabatt,
            ZephirDate LieferTermin,
            FertigungsauftragPosition FAP,
            object Artikel,
            string RTFNotiz,
            string RTFKt,
            string Bez2,
            decimal MengeEK,
            decimal MengePPS,
            int Belegid,
            bool BezeichnungAusPosition,
            bool Abgeschloßen,
            Einkaufsvorschlag EV)
        {
            // Forwards with EKPProEKEinheitMW 0, no preloaded document and AufrufAusPPS true. The
            // private routine therefore opens its own transaction, checks the price scale and
            // prices the position from the scale rather than from a passed value. If Belegid is
            // not a valid id, a new Fremdleistung document is created; otherwise that document is
            // loaded and put into edit mode.
            BestellungAuslösen(Rabatt, 0, LieferTermin, FAP, Artikel, RTFNotiz, RTFKt, Bez2, MengeEK, MengePPS, null, Belegid, BezeichnungAusPosition, Abgeschloßen, true, EV);
        }


        /// <summary>
        /// Erstellt Belegpositionen aus Beistellartikeln für eine Fremdleistung
        /// </summary>
        /// <param name="BAP"></param>
        /// <param name="OBJ"></param>
        /// <param name="Beleg"></param>
        /// <param name="SSl"></param>
        /// <param name="MengeAGdurchführungen"></param>
        /// <returns></returns>
        private static WaWi.Belege.Base.BasisArtikelPosition BeistellartikelObjekt2BasisArtikelPosition(
            WaWi.Belege.Base.BasisArtikelPosition BAP,
            WaWi.Artikel.Artikelstamm.BeistellartikelObjekt OBJ,
            IBeleg Beleg,
            FiBuModul.Steuerschlüssel.Steuerschlüssel SSl,
            decimal MengeAGdurchführungen)
        {
            // An article with ID 1 is handled like a missing article. The position then stays
            // without an article and receives the '*' article number further down.
            BAP.Artikel = (OBJ.Artikel == null || OBJ.Artikel.ID == 1) ? null : OBJ.Artikel;
            BAP.ArtikelNummer2 = OBJ.Artikelnummer2;
            BAP.Bezeichnung1 = OBJ.Bezeichnung;
            BAP.WaWiEinheit = OBJ.Artikel.BasisArtikel.VkEinheit;
            BAP.ZielLager = OBJ.Ziellagerplatz;
            // A fixed quantity is copied as is; otherwise the per-run quantity is multiplied by
            // the number of operation runs. For example, 2 pieces per run with
            // MengeAGdurchführungen 50 gives 100, while MengeFix with 2 stays 2.
            BAP.Menge = OBJ.MengeFix ? OBJ.Menge : OBJ.Menge * MengeAGdurchführungen;
            // Only half-finished goods going back get a source storage place. The callers create
            // such positions with the AusgangslagerAnforderung type.
            if (OBJ.Typ == BeistellartikelObjektTyp.HalbzeugZurück) BAP.Ausgangslager = OBJ.Ausgangslagerplatz;
            BAP.EinheitUmrechnungsFaktor = 1;
            // The tax key is whatever SteuerschlüsselTest returns for the standard purchase key id
            // passed in by the caller.
            BAP.Steuerschlüssel = BAP.Beleg.SteuerschlüsselTest(SSl.ID);
            // Supplied items carry no price: unit price 0 for a price quantity of 1.
            BAP.EinzelPreis = 0;
            BAP.MengeProPreis = 1;
            // Article number, order number, batch and serial flags, drawing number and version are
            // only taken from the article when one is attached. Without an article the position
            // shows '*' as its article number.
            if (BAP.Artikel != null)
            {
                BAP.ArtikelNummer = BAP.Artikel.Artikelnummer;
                BAP.Bestellnummer = BAP.Artikel.Artikelnummer;
                BAP.ChargenNrVerwOhneArtikelLaden = OBJ.Artikel.BasisArtikel.ChargenNrVerw;
                BAP.SerienNrVerwOhneArtikelLaden = OBJ.Artikel.BasisArtikel.SerienNrVerw;
                BAP.Zeichnungsnummer = BAP.Artikel.BasisArtikel.Zeichnungsnummer;
                BAP.Version = BAP.Artikel.BasisArtikel.Version;
            }
            else BAP.ArtikelNummer = "*";
            return BAP;
        }

        /// <summary>
        /// Benutzt von Wareneingang
        /// </summary>
        /// <param name="EKPProEKEinheitMW">(decimal) warennwert der position in mandantwährung pro artikeleinheit in artikelstammeinheit, wird nur vom wareneingang verwendet</param>
        /// <param name="Rabatt"></param>
        /// <param name="LieferTermin"></param>
        /// <param name="FAP"></param>
        /// <param name="Artikel"></param>
        /// <param name="RTFNotiz"></param>
        /// <param name="RTFKt"></param>
        /// <param name="Bez2"></param>
        /// <param name="MengeEK"></param>
        /// <param name="MengePPS"></param>
        /// <param name="Belegid"></param>
        /// <param name="BezeichnungAusPosition"></param>
        /// <param name="Abgeschloßen"></param>
        private static void BestellungAuslösen(
            IRabatt Rabatt,
            decimal EKPProEKEinheitMW,
            ZephirDate LieferTermin,
            FertigungsauftragPosition FAP,
            object Artikel,
            string RTFNotiz,
            string RTFKt,
            string Bez2,
            decimal MengeEK,
            decimal MengePPS,
            IBeleg Beleg,
            int Belegid,
            bool BezeichnungAusPosition,
            bool Abgeschloßen,
            bool AufrufAusPPS,
            Einkaufsvorschlag EV)
        {
            // AufrufAusPPS decides who owns the work. When true (the public overload, or whenever
            // no document object is passed), this method opens and commits the transaction,
            // validates the price scale, prices from it, saves the document and leaves edit mode
            // in finally. When false, the passed document is used as is, the price comes from
            // EKPProEKEinheitMW, and this method neither opens a transaction nor saves the
            // document.
            try
            {
                //0
                var neu = !Belegid.IsValidID() && Beleg == null;
                // `neu` was computed just before this override, so a call with neither a valid id
                // nor a document still counts as new. Either way it now runs the PPS path, with
                // its own transaction, scale checks, scale-based price and document save.
                if (Beleg == null) AufrufAusPPS = true;
                //1
                PositionsTyp typ = (Artikel is WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog) ? PositionsTyp.Lieferantenartikel : PositionsTyp.Artikel;
                //2
                if (AufrufAusPPS) DbConnection.Current.BeginTransaction_OBSOLETE();
                //3
                if (Rabatt == null & AufrufAusPPS) throw new ApplicationException(Sprachtools.Translate("Keine gültige Rabattstaffel übergeben."));
                // The scale must name a supplier, because a new document takes that supplier as
                // its business partner.
                if (AufrufAusPPS && Rabatt.Lieferant == null) throw new ApplicationException(Sprachtools.Translate("Die Preisstaffel besitzt keinen Lieferanten"));
                // Only fixed-price-from-quantity scales are accepted, because the price below is
                // read directly from Rabatt.Wert.
                if (AufrufAusPPS && Rabatt.RabattTyp != RabattTyp.FestpreisAbMenge) throw new ApplicationException(Sprachtools.Translate("Es kann nur für den Rabatttyp 'Festpreis ab' eine Bestellung für eine Fremdleistung durchgeführt werden."));
                //4
                if (neu)
                {
                    //5
                    Beleg = Belege.BelegErzeugen(BelegTyp.Fremdleistung);
                    // Business partner, preselected contact and second document number (the
                    // scale's offer number) all come from the price scale.
                    Beleg.Geschäftspartner = Rabatt.Lieferant;
                    Beleg.Ansprechpartner = Belege.AnspVorauswahl(Beleg.BelegTyp, Beleg.Geschäftspartner, false);
                    Beleg.BelegNummer2 = Rabatt.AngebotNr;
                }
                else
                {
                    //6
                    if (Beleg == null)
                        //7
                        Beleg = BelegController.BelegLaden(Belegid, false);
                    //8 aus ppsanbidnung will in den editmode 
                    if (AufrufAusPPS) Beleg.QueryEditmode();
                }

                //9
                FiBuModul.Steuerschlüssel.Steuerschlüssel SSlEK = FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselEK(User.Current);

                //10
                BasisArtikelPosition ArtPos = new BasisArtikelPosition(Beleg, typ, true);
                // The new position is saved before any field is set. It is saved again at the end,
                // after it has been numbered and priced.
                ArtPos.Save();
                // These are the defaults for a position without an article: '*' as number, empty
                // order number, names from the technology position and Bez2, piece unit and factor
                // 1. The catalogue and variant branches below overwrite them when such an object
                // is passed.
                ArtPos.ArtikelNummer = "*";
                ArtPos.Bestellnummer = "";
                ArtPos.Bezeichnung1 = FAP.TechPosition.FLTechPos.ArtikelBezeichnung;
                ArtPos.Bezeichnung2 = Bez2;
                ArtPos.KurzText = RTFKt;
                ArtPos.FLNotiz = RTFNotiz;
                ArtPos.EinheitUmrechnungsFaktor = 1;
                ArtPos.WaWiEinheit = WaWiEinheit.StückEinheit;
                ArtPos.Steuerschlüssel = ArtPos.Steuerschlüssel = ArtPos.Beleg.SteuerschlüsselTest(SSlEK.ID);
                ArtPos.FälligkeitsDatum = LieferTermin;
                // The order's drawing number is copied only when extended feature 5 is licensed.
                // The article branches later fill an empty drawing number from the article itself.
                if (CallaTia.Lizenzen.CheckExtendedFeature(5)) ArtPos.Zeichnungsnummer = FAP.Auftrag.ZeichnungsNummer;

                //11
                {
                    int SprachID; bool Übernommen;
                    // A supplier catalogue item supplies both article and order number from its
                    // catalogue order number. Names come from the catalogue unless
                    // BezeichnungAusPosition is set, in which case the technology-position name
                    // and Bez2 are kept.
                    if (typ == PositionsTyp.Lieferantenartikel)
                    {
                        ArtPos.Lieferantenartikel = (Artikel as WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog);
                        ArtPos.ArtikelNummer = ArtPos.Lieferantenartikel.Bestellnummer;
                        ArtPos.Bestellnummer = ArtPos.Lieferantenartikel.Bestellnummer;
                        if (!BezeichnungAusPosition) { ArtPos.Bezeichnung1 = ArtPos.Lieferantenartikel.Bezeichnung1; ArtPos.Bezeichnung2 = ArtPos.Lieferantenartikel.Bezeichnung2; }
                        else { ArtPos.Bezeichnung1 = FAP.TechPosition.FLTechPos.ArtikelBezeichnung; ArtPos.Bezeichnung2 = Bez2; }
                        // The catalogue's price quantity and unit replace the defaults, and the
                        // quantity is MengeEK in purchase units.
                        ArtPos.MengeProPreis = ArtPos.Lieferantenartikel.MengeProPreis;
                        ArtPos.WaWiEinheit = ArtPos.Lieferantenartikel.WaWiEinheit;
                        ArtPos.Menge = MengeEK;
                        // Drawing number and version are only filled from the catalogue when the
                        // position field is an empty string and the catalogue has a non-empty
                        // value. A null field is left as it is.
                        if ((ArtPos.Zeichnungsnummer != null) && ArtPos.Zeichnungsnummer == "" && ArtPos.Lieferantenartikel != null && ArtPos.Lieferantenartikel.Zeichnungsnummer != null && ArtPos.Lieferantenartikel.Zeichnungsnummer != "")
                        {
                            ArtPos.Zeichnungsnummer = ArtPos.Lieferantenartikel.Zeichnungsnummer;
                        }
                        if ((ArtPos.Version != null) && ArtPos.Version == "" && ArtPos.Lieferantenartikel != null && ArtPos.Lieferantenartikel.Version != null && ArtPos.Lieferantenartikel.Version != "")
                        {
                            ArtPos.Version = ArtPos.Lieferantenartikel.Version;
                        }
                        // Language-dependent texts are only fetched when the catalogue item is
                        // linked to a stock article. The language is chosen from the partner's
                        // country and the contact's language settings.
                        if (ArtPos.Lieferantenartikel.Artikel != null)
                        {
                            SprachID = Sprache.SpracheSuchen(Beleg.Geschäftspartner == null ? 0 : Beleg.Geschäftspartner.Anschrift.LandID, Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.SprachID : 0, Beleg.Ansprechpartner != null ? Beleg.Ansprechpartner.Sprachkürzeliso : "", null);
                            // Here the catalogue article's short and long text replace whatever
                            // RTFKt had put into KurzText.
                            ArtPos.KurzText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Lieferantenartikel.Artikel.BasisArtikel.KurzBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                            ArtPos.LangText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Lieferantenartikel.Artikel.BasisArtikel.LangBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                            if (ArtPos.Artikel.ArtikelbezeichnungSprachvarianten != null)
                            {
                                string ArtBezähle = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.ArtikelbezeichnungSprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                if (ArtBezähle != null) ArtPos.ArtikelbezeichnungSprachvariante = ArtBezähle;
                            }
                            if (ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten != null)
                            {
                                string Artbez2 = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                if (Artbez2 != null) ArtPos.Artikelbezeichnung2Sprachvariante = Artbez2;
                            }
                        }
                    }
                    else if (Artikel is WaWi.Artikel.Artikelstamm.Variante)
                    {
                        // For a stock-article variant, the variant becomes the position's article.
                        // Batch and serial handling flags are copied without loading the full
                        // article.
                        ArtPos.Artikel = (Artikel as WaWi.Artikel.Artikelstamm.Variante);
                        ArtPos.ArtikelNummer = ArtPos.Artikel.Artikelnummer;
                        if ((Artikel as WaWi.Artikel.Artikelstamm.Variante).BasisArtikel != null)
                        {
                            ArtPos.ChargenNrVerwOhneArtikelLaden = (Artikel as WaWi.Artikel.Artikelstamm.Variante).BasisArtikel.ChargenNrVerw;
                            ArtPos.SerienNrVerwOhneArtikelLaden = (Artikel as WaWi.Artikel.Artikelstamm.Variante).BasisArtikel.SerienNrVerw;
                        }
                        // The position names are kept only if BezeichnungAusPosition is set and
                        // the name is not empty. Otherwise the variant's name and description
                        // replace them.
                        if (ArtPos.Bezeichnung1 == "" || !BezeichnungAusPosition) ArtPos.Bezeichnung1 = ArtPos.Artikel.Bezeichnung;
                        if (ArtPos.Bezeichnung2 == "" || !BezeichnungAusPosition) ArtPos.Bezeichnung2 = ArtPos.Artikel.Beschreibung;
                        ArtPos.Menge = MengeEK;
                        ArtPos.Bestellnummer = ArtPos.Artikel.Artikelnummer;
                        SprachID = Sprache.SpracheSuchen(ArtPos.Beleg.Geschäftspartner == null ? 0 : ArtPos.Beleg.Geschäftspartner.Anschrift.LandID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.SprachID : 0, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", null);
                        // Unlike the catalogue branch, the passed short text survives unless its
                        // plain-text form is empty. The long text is always taken from the
                        // article.
                        if (RichTextConverter.ConvertRtfToText(ArtPos.KurzText) == "") ArtPos.KurzText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.BasisArtikel.KurzBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                        ArtPos.LangText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.BasisArtikel.LangBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                        if (ArtPos.Artikel.ArtikelbezeichnungSprachvarianten != null)
                        {
                            string ArtBezähle = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.ArtikelbezeichnungSprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                            if (ArtBezähle != null) ArtPos.ArtikelbezeichnungSprachvariante = ArtBezähle;
                        }
                        if (ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten != null)
                        {
                            var Artbez2 = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", out Übernommen);
                            if (Artbez2 != null) ArtPos.Artikelbezeichnung2Sprachvariante = Artbez2;
                        }
                        // Drawing number and version from the base article only fill empty-string
                        // fields, so a number set from the licensed order drawing number stays.
                        if ((ArtPos.Zeichnungsnummer != null) && ArtPos.Zeichnungsnummer == "") ArtPos.Zeichnungsnummer = ArtPos.Artikel.BasisArtikel.Zeichnungsnummer;
                        if ((ArtPos.Version != null) && ArtPos.Version == "") ArtPos.Version = ArtPos.Artikel.BasisArtikel.Version;
                        // The position's unit becomes the article's purchase unit, replacing the
                        // piece default.
                        ArtPos.WaWiEinheit = ArtPos.Artikel.BasisArtikel.EkEinheit;
                        //das hinzufügen des default ziellagers ist erforderlich damit ppsanbindung artikel im ziellager anlegen kann
                        if (ArtPos.Artikel.BasisArtikel.Bestandführung && ArtPos.ZielLager == null) ArtPos.ZielLager = ArtPos.Artikel.TempDefaultLager;
                        //fibu konto dieses artikels 
                        ArtPos.FiBuKonto = ArtPos.Artikel.BasisArtikel.Kostenkonto;
                        // The collective purchase and sales accounts are copied only when the FiBu
                        // parameter SKRKolumbienEingestellt is set.
                        if (FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter().SKRKolumbienEingestellt)
                        {
                            ArtPos.SammelkontoEK = ArtPos.Artikel.BasisArtikel.SammelkontoEK;
                            ArtPos.SammelkontoVK = ArtPos.Artikel.BasisArtikel.SammelkontoVK;
                        }
                    }
                    if (AufrufAusPPS)
                    {
                        // The client currency is used for catalogue items and for scales with
                        // WährungID 0; any other scale uses its own currency.
                        var Wae = (Rabatt.WährungID == 0 || typ == PositionsTyp.Lieferantenartikel) ? WindowsControlLibrary.Mandanten.Mandant.Current.Währung : Währung.GetByIDnullSafe(Rabatt.WährungID);
                        //umrechnungsdeckung von variante oder lieferantenartikel
                        decimal Umrechnung = 1;
                        // Umrechnung converts the scale's per-unit value into the position's unit
                        // and depends on what the scale was attached to. For a catalogue-linked
                        // scale with a variant passed, a variant factor of 5 and a catalogue
                        // factor of 10 give 5 / 10 = 0.5. A catalogue item passed directly keeps
                        // 1.
                        if (Rabatt.KatalogartikelID > 0)
                        {
                            if (Artikel is WaWi.Artikel.Artikelstamm.Variante)
                                // lieferant war zu einer bestimmten artikelvariante verknüpft
                                Umrechnung = ((WaWi.Artikel.Artikelstamm.Variante)Artikel).BasisArtikel.FaktorEkZuLagerZurBerechnung / Rabatt.Katalogartikel.FaktorEkZuLagerZurBerechnung;
                            else if (!(Artikel is WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog))
                            {
                                // The scale is catalogue-linked but the object passed is neither a
                                // variant nor a catalogue item. The factor is inverted and, if the
                                // catalogue points to an article, also divided by that article's
                                // storage-to-PPS factor, for example catalogue factor 4 and PPS
                                // factor 2 give 1 / 4 / 2 = 0.125.
                                Umrechnung = 1.0m / Rabatt.Katalogartikel.FaktorEkZuLagerZurBerechnung;
                                if (Rabatt.Katalogartikel.Artikel != null)
                                    Umrechnung /= Rabatt.Katalogartikel.Artikel.BasisArtikel.FaktorLagerZuPPS;
                            }

                        }
                        else if (Rabatt.ArtikelID > 1 && !(Artikel is WaWi.Artikel.Artikelstamm.Variante))
                        {
                            // The scale belongs to a stock article (ArtikelID above 1) but no
                            // variant was passed, so the value is divided by the product of both
                            // factors, e.g. 1 / (4 × 2) = 0.125.
                            Umrechnung = 1.0m / (Rabatt.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung * Rabatt.Artikel.BasisArtikel.FaktorLagerZuPPS);
                        }
                        else if (Rabatt.ArtikelID <= 1 && Artikel is WaWi.Artikel.Artikelstamm.Variante)
                        {
                            // The scale has no article but a variant was passed, so the variant's
                            // two factors are multiplied, e.g. 2 × 4 = 8. Any combination not
                            // covered above keeps 1.
                            Umrechnung = ((WaWi.Artikel.Artikelstamm.Variante)Artikel).BasisArtikel.FaktorLagerZuPPS * ((WaWi.Artikel.Artikelstamm.Variante)Artikel).BasisArtikel.FaktorEkZuLagerZurBerechnung;
                        }
                        // Price = scale value × conversion × document rate ÷ currency rate. For
                        // example, value 10, conversion 0.5, Kurs 1.2 and FremdwährungsKurs 1 give
                        // 6.
                        ArtPos.EinzelPreis = (((Rabatt.Wert * Umrechnung)) * ArtPos.Beleg.Kurs) / Wae.FremdwährungsKurs;
                        // The price quantity comes from the scale, so the price above applies per
                        // that many units.
                        ArtPos.MengeProPreis = Rabatt.MengeProPreis;
                    }
                    else
                    {
                        // On the WaWi path, EKPProEKEinheitMW is a client-currency value per stock
                        // unit. It is scaled up to the price quantity and multiplied by the
                        // document rate.
                        if (ArtPos.Lieferantenartikel != null)
                        {
                            ArtPos.EinzelPreis = EKPProEKEinheitMW * ArtPos.Lieferantenartikel.MengeProPreis * ArtPos.Beleg.Kurs;
                            ArtPos.MengeProPreis = ArtPos.Lieferantenartikel.MengeProPreis;
                        }
                        if (ArtPos.Artikel != null)
                        {
                            // With an article, the value is multiplied by the article's purchase
                            // quantity EKMenge. For example, 2.50 × EKMenge 100 × Kurs 1 gives 250
                            // per 100 units.
                            ArtPos.EinzelPreis = EKPProEKEinheitMW * ArtPos.Artikel.BasisArtikel.EKMenge * ArtPos.Beleg.Kurs;
                            ArtPos.MengeProPreis = ArtPos.Artikel.BasisArtikel.EKMenge;
                        }
                        else
                        {
                            // Without an article, the value is used per single unit, multiplied
                            // only by the document rate.
                            ArtPos.EinzelPreis = EKPProEKEinheitMW * ArtPos.Beleg.Kurs;
                            ArtPos.MengeProPreis = 1;
                        }
                    }
                    //12
                    if (!WaWiEinrichtung.GetEinrichtung().LagerplanungErstNachBelegabschluss || Beleg.Abgeschlossen)
                    {
                        // Stock planning is booked now unless the settings defer it until the
                        // document is closed and this document is still open. The quantity is set
                        // again to MengeEK right before booking.
                        ArtPos.Menge = MengeEK;
                        ArtPos.Lagerplanung_buchen(true, false);
                    }

                    Belege.SerialTest(ArtPos);

                    //13
                    Beleg.SetModified();
                    // A new document takes the delivery date. An existing document only moves to a
                    // delivery date earlier than its own due date, never to a later one.
                    if (neu || (!neu && LieferTermin < Beleg.FälligkeitsDatum)) Beleg.FälligkeitsDatum = LieferTermin;
                    Beleg.SetModified();
                    // The displayed position number is the 1-based index in ArtikelPositionen,
                    // e.g. the third entry gets "3". If the position is missing from that list,
                    // IndexOf returns -1 and the number becomes "0".
                    ArtPos.BelegPositionsNummer = (Beleg.ArtikelPositionen.IndexOf(ArtPos) + 1).ToString();
                    ArtPos.Save();

                    //14
                    if (FAP.TechPosition.Arbeitsgang.IsLohnbearbeitung)
                    {
                        foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt O in FAP.TechPosition.Arbeitsgang.Beistellungen)
                        {
                            WaWi.Belege.Base.BasisArtikelPosition BeistellPos = new BasisArtikelPosition(Beleg, O.Typ == BeistellartikelObjektTyp.HalbzeugZurück ? PositionsTyp.AusgangslagerAnforderung : PositionsTyp.Artikel, true);
                            BeistellPos.Save();
                            BeistellPos = BeistellartikelObjekt2BasisArtikelPosition(BeistellPos, O, Beleg, SSlEK, MengePPS);
                            // This uses the same deferral rule as the main position: book stock
                            // planning now unless it is deferred and the document is still open.
                            if (!WaWiEinrichtung.GetEinrichtung().LagerplanungErstNachBelegabschluss || Beleg.Abgeschlossen) BeistellPos.Lagerplanung_buchen(true, false);
                            Belege.SerialTest(BeistellPos);
                            Beleg.SetModified();
                            BeistellPos.BelegPositionsNummer = (Beleg.ArtikelPositionen.IndexOf(BeistellPos) + 1).ToString();
                            BeistellPos.Save();
                        }
                    }

                    //15
                    Beleg.SetModified();
                    // Only the PPS path saves the document here; on the WaWi path this method
                    // leaves the passed document unsaved.
                    if (AufrufAusPPS) Beleg.Save();

                    // The Fremdleistung record links order position, document, article position
                    // and purchase proposal. After that the order position is saved with its
                    // closed flag, using its order's ID.
                    new Fremdleistung(FAP, Beleg, ArtPos, EV).Save();
                    FAP.SetModified();
                    FAP.FLAbgeschloßen = Abgeschloßen;
                    FAP.Save(FAP.Auftrag.ID);
                    // The commit happens only when this method opened the transaction.
                    if (AufrufAusPPS) DbConnection.Current.Commit_OBSOLETE();
                    return;

                }
            }
            catch (Exception e)
            {
                // Any exception rolls back here, before the finally block runs.
                if (AufrufAusPPS) DbConnection.Current.Rollback_OBSOLETE();
                throw e;
            }
            finally
            {
                // Edit mode is released on both the document and the order position's order
                // document. Errors are swallowed so that cleanup never replaces the exception
                // being rethrown.
                if (Beleg != null & AufrufAusPPS)
                {
                    try { Beleg.LeaveEditmode(); } catch { }
                    try { FAP.Fremdleistung.BestellBeleg.ForceLeaveEditmode_DIRTY_(); } catch { } //muss zweimail versucht werden, weil die Fremdleistung immer neu geladen wird

                }
            }
        }
        #endregion







        /// <summary>
        /// Turns a purchase proposal marked as bought-in work into a position of the given order
        /// document. It returns an empty string on success. On any failure it returns the
        /// proposal's name, the order number if already known, and the error text, instead of
        /// throwing.
        /// </summary>
        public static string BestellungAuslösenAusWawi(Einkaufsvorschlag EV, IBeleg Bestellung)
        {
            string ret = "";
            try
            {
                // Proposals not flagged as bought-in work are rejected, so they surface through
                // the error message return.
                if (!EV.IsFremdleistung) throw new ApplicationException(Sprachtools.Translate("Der Einkaufsvorschlag ist keine Fremdleistung"));
                //Die Fremdleistung holen
                object Artikel = null;
                // MengeVK is the quantity passed to PPS and MengeVPE the quantity in purchase
                // units; each branch below derives them from the proposal's MengeVK.
                decimal MengeVPE, MengeVK;
                decimal EKP = EV.EKP;
                // For a catalogue item linked to a variant (VariantenID above 1), the PPS quantity
                // is scaled by the article's storage-to-PPS factor. The purchase quantity divides
                // by the catalogue factor, e.g. MengeVK 100 with factor 10 gives 10 purchase
                // units.
                if (EV.LieferantenartikelID > 0)
                {
                    Artikel = EV.Lieferantenartikel;
                    if (EV.Lieferantenartikel.VariantenID > 1)
                    {
                        MengeVK = EV.MengeVK * EV.Lieferantenartikel.Artikel.BasisArtikel.FaktorLagerZuPPS;
                    }
                    else
                    {
                        MengeVK = EV.MengeVK;
                    }
                    MengeVPE = EV.MengeVK / EV.Lieferantenartikel.FaktorEkZuLagerZurBerechnung;
                }
                else if (EV.ArtikelID > 1)
                {
                    // For a stock article, the PPS quantity is scaled by FaktorLagerZuPPS and the
                    // purchase quantity divides by the purchase factor. The price is multiplied by
                    // that factor, e.g. EKP 2 with factor 5 becomes 10 per purchase unit.
                    Artikel = EV.Artikel;
                    MengeVK = EV.MengeVK * EV.Artikel.BasisArtikel.FaktorLagerZuPPS;
                    MengeVPE = EV.MengeVK / EV.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung;
                    EKP *= EV.Artikel.BasisArtikel.FaktorEkZuLagerZurBerechnung;
                }
                else
                {
                    // Without a catalogue item or article, an empty string stands in as the
                    // article. Neither typed branch of the private routine then matches, the
                    // position keeps '*' as its number, and both quantities equal MengeVK.
                    Artikel = "";
                    MengeVK = EV.MengeVK;
                    MengeVPE = EV.MengeVK;
                }

                //Die Fremdleistungsposition holen
                FertigungsauftragPosition FAP = null;
                // The order is found through the order position's id, loaded, and its main
                // position's sub-positions are searched for that id. If no row is returned, FAP
                // stays null.
                using (IDataReaderEx R = DbConnection.Current.getResultReaderEx("SELECT auftragID FROM fertigungsauftragsposition WHERE positionid=" + EV.FremdleistungFAPID.ToString()))
                    if (R.Read())
                    {
                        // The progress bar is disposed here on success and again in finally, which
                        // also covers failures.
                        VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, Sprachtools.Translate("Fertigungsauftrag wird geladen..."));
                        Fertigungsauftrag F = new Fertigungsauftrag(R.GetInt32("auftragID"), true);
                        foreach (FertigungsauftragPosition F2 in F.HauptPosition.UnterPositionen)
                        {
                            if (F2.ID == EV.FremdleistungFAPID)
                            {
                                FAP = F2;
                                break;
                            }
                        }
                        // If the position is not among the sub-positions, the error message names
                        // the order.
                        if (FAP == null) throw new ApplicationException(Sprachtools.Translate("Fremdleistung in {0} nicht gefunden", F.VolleNummer));
                        // ret holds ", " plus the order number so that a later failure message can
                        // include the order.
                        ret = ", " + F.VolleNummer;
                        VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
                    }


                //Das übernehmen
                BestellungAuslösen(null, EKP * (1 - (EV.Lieferantenrabatt * 0.01M)), EV.Lieferfrist, FAP, Artikel, ArtikelBemerkungRtf(FAP), RichTextConverter.ConvertTextToRtf(EV.Bemerkungen, null), EV.Bez2, MengeVPE, MengeVK, Bestellung, 0, true, FAP.SollMengeFF <= FAP.BestellteMenge, false, EV);
                // The call above passes the price less the supplier discount, e.g. EKP 10 with 5
                // percent gives 10 × 0.95 = 9.50. The closed flag is true once the ordered
                // quantity reaches the target quantity. AufrufAusPPS false makes the private
                // routine skip its own transaction and its document save.
                return "";
            }
            catch (Exception e)
            {
                // Exceptions become a message return. The proposal's first name line leads,
                // followed by the order number when it was already found.
                return EV.Bez1 + ret + ": " + e.Message;
            }
            finally
            {
                // The progress bar is disposed in every outcome, even when none was started.
                VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
            }
        }






        /// <summary>
        /// Creates price-inquiry documents of type Bestellung for a technology position's price
        /// scales, one document per supplier, all inside one transaction. Outside production
        /// orders, every scale becomes its own position with the scale quantity. For production
        /// orders, each supplier gets a single position sized by the order position's target
        /// quantity. Every article position is registered as a Fremdleistung price inquiry for the
        /// technology position and is followed by its supplied-item positions.
        /// </summary>
        public static void PreisAnfrageAuslösen(TechnologiePosition TechPos, string Nummer, string Bezeichnung, string Bezeichnung2, string Bemerkung, string RTFKurztext, List<BeistellartikelObjekt> Beistellungen, bool ISFertigungsauftrag, bool NutTechnologieRabatte)
        {
            if (ISFertigungsauftrag == false)
            {
                try
                {
                    //defensivprogrammierung: gebe feedback bei falsch übergebenen parametern
                    if (Nummer == "" && Bezeichnung == "") throw new ApplicationException(Sprachtools.Translate("Bitte die benötigten Fremdleistungsdaten übergeben."));

                    RabattCollection RC = RabattCollection.TechnologiePositionStaffelpreise(TechPos.PosID, NutTechnologieRabatte);

                    //nachbedingung
                    if (RC.Rabatte.Length == 0) throw new ApplicationException(Sprachtools.Translate("Dem Artikel wurde kein Hauptlieferant hinterlegt. Somit kann auch keine Preisanfrage durchgeführt werden."));

                    // Every scale must have a supplier before anything is written, because the
                    // comparer and the supplier grouping below both read Lieferant.ID.
                    foreach (Rabatt R2 in RC.Rabatte)
                    {
                        if (R2.Lieferant == null) throw new ApplicationException(Sprachtools.Translate("Eine Preisstaffel besitzt keinen Lieferanten. Somit kann keine Preisanfrage generiert werden."));
                    }


                    // The transaction starts only after all checks, so an early validation error
                    // writes nothing.
                    DbConnection.Current.BeginTransaction_OBSOLETE();
                    Rabatt[] Rabatte = RC.Rabatte;
                    // Sorting by supplier id, then quantity, groups each supplier's scales
                    // together. The loop relies on this to close one document and start the next
                    // whenever the supplier changes. For example, suppliers 7, 3, 7 sort to 3, 7,
                    // 7 and give two documents rather than three.
                    Array.Sort(Rabatte, new RabattLieferantComparer()); // !!! Superwichtig!!!!

                    //anlegen
                    WaWi.Belege.Base.BelegBase WABeleg = WaWi.Belege.Base.Belege.BelegErzeugen(BelegTyp.Bestellung);
                    // The first document goes to the supplier of the first sorted scale.
                    WABeleg.Geschäftspartner = Rabatte[0].Lieferant;
                    if (WABeleg.Geschäftspartner == null) throw new ApplicationException(Sprachtools.Translate("Es wurde kein Lieferant gefunden."));
                    WABeleg.Ansprechpartner = Belege.AnspVorauswahl(WABeleg.BelegTyp, WABeleg.Geschäftspartner, false);
                    // Zaehler counts the documents created, starting with this one.
                    int Zaehler = 1;
                    FiBuModul.Steuerschlüssel.Steuerschlüssel SSlEK = FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselEK(WindowsControlLibrary.Benutzerverwaltung.User.Current);

                    for (int i = 0; i < Rabatte.Length; i++)
                    {
                        Rabatt R = Rabatte[i];
                        //fehlerfälle abfangen
                        if (R.RabattTyp != RabattTyp.FestpreisAbMenge) throw new ApplicationException(Sprachtools.Translate("Es kann nur für den Rabatttyp 'Festpreis ab' eine Fremdleistungspreisanfrage durchgeführt werden."));

                        //anlegen belegposition
                        BasisArtikelPosition ArtPos = new BasisArtikelPosition(WABeleg, PositionsTyp.Artikel, true);
                        // Each scale yields one position with the scale's quantity and unit. It
                        // keeps '*' as article number unless a matching article is found.
                        ArtPos.EinheitUmrechnungsFaktor = 1;
                        ArtPos.WaWiEinheit = R.Einheit;
                        ArtPos.Bestellnummer = "";
                        ArtPos.ArtikelNummer = "*";
                        ArtPos.Bezeichnung1 = Bezeichnung;
                        ArtPos.Bezeichnung2 = Bezeichnung2;
                        ArtPos.Steuerschlüssel = ArtPos.Beleg.SteuerschlüsselTest(SSlEK.ID);
                        ArtPos.Menge = R.Menge;
                        if (Nummer != "")
                        {
                            // Nummer is looked up as a variant; if none is found, the position
                            // keeps '*' and the passed names.
                            ArtPos.Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(Nummer);
                            if (ArtPos.Artikel != null)
                            {
                                ArtPos.ArtikelNummer = Nummer;
                                // Passed names take priority; the article's names only fill empty
                                // ones.
                                if (ArtPos.Bezeichnung1 == "")
                                {
                                    ArtPos.Bezeichnung1 = ArtPos.Artikel.Bezeichnung;
                                }
                                if (ArtPos.Bezeichnung2 == "")
                                {
                                    ArtPos.Bezeichnung2 = ArtPos.Artikel.Beschreibung;
                                }
                                ArtPos.Bestellnummer = ArtPos.Artikel.Artikelnummer;
                                int SprachID = Sprache.SpracheSuchen(ArtPos.Beleg.Geschäftspartner == null ? 0 : ArtPos.Beleg.Geschäftspartner.Anschrift.LandID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.SprachID : 0, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", null);
                                bool Übernommen;
                                // The passed RTF short text is used unless its plain text is
                                // empty, in which case the article's language-specific short text
                                // is fetched.
                                if (RichTextConverter.ConvertRtfToText(RTFKurztext) == "")
                                {
                                    ArtPos.KurzText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.BasisArtikel.KurzBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                }
                                else { ArtPos.KurzText = RTFKurztext; }
                                ArtPos.LangText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.BasisArtikel.LangBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                if (ArtPos.Artikel.ArtikelbezeichnungSprachvarianten != null)
                                {
                                    string ArtBezähle = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.ArtikelbezeichnungSprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                    if (ArtBezähle != null) ArtPos.ArtikelbezeichnungSprachvariante = ArtBezähle;
                                }
                                if (ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten != null)
                                {
                                    string Artbez2 = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                    if (Artbez2 != null) ArtPos.Artikelbezeichnung2Sprachvariante = Artbez2;
                                }
                                if ((ArtPos.Zeichnungsnummer != null) && ArtPos.Zeichnungsnummer == "") ArtPos.Zeichnungsnummer = ArtPos.Artikel.BasisArtikel.Zeichnungsnummer;
                                // Version is always overwritten from the article, whereas the
                                // drawing number only fills an empty value.
                                ArtPos.Version = ArtPos.Artikel.BasisArtikel.Version;
                            }

                        }

                        WABeleg.Positionen.Add(ArtPos);
                        // Numbering uses the 1-based index in ArtikelPositionen after the position
                        // was added to Positionen.
                        ArtPos.BelegPositionsNummer = (WABeleg.ArtikelPositionen.IndexOf(ArtPos) + 1).ToString();
                        ArtPos.Save();

                        //anlegen fremdleistungspreisanfrage für erzeugte artikelbelegposition mit fremdleistungstechposid
                        FremdleistungPreisanfrage.CreateFremdleistungPreisanfrage(ArtPos.ID, TechPos.ID);

                        // Supplied items are repeated under every scale position, with quantities
                        // scaled by that scale's quantity. For example, 2 per run at scale
                        // quantity 50 gives 100.
                        if (Beistellungen != null)
                        {
                            foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt O in Beistellungen)
                            {
                                WaWi.Belege.Base.BasisArtikelPosition BeistellPos = new BasisArtikelPosition(WABeleg, O.Typ == BeistellartikelObjektTyp.HalbzeugZurück ? PositionsTyp.AusgangslagerAnforderung : PositionsTyp.Artikel, true);
                                BeistellPos.Save();
                                BeistellPos = BeistellartikelObjekt2BasisArtikelPosition(BeistellPos, O, WABeleg, SSlEK, R.Menge);
                                if (!WaWiEinrichtung.GetEinrichtung().LagerplanungErstNachBelegabschluss || WABeleg.Abgeschlossen) BeistellPos.Lagerplanung_buchen(true, false);
                                Belege.SerialTest(BeistellPos);
                                WABeleg.SetModified();
                                WABeleg.Positionen.Add(BeistellPos);
                                BeistellPos.BelegPositionsNummer = (WABeleg.ArtikelPositionen.IndexOf(BeistellPos) + 1).ToString();
                                BeistellPos.Save();
                            }
                        }
                        //ausführung für alle abgearbeiteten rabatte
                        if (i + 1 == Rabatte.Length || R.Lieferant.ID != Rabatte[i + 1].Lieferant.ID)
                        {
                            // At the last scale of a supplier, meaning the next scale has a
                            // different supplier or the array ends, the current document is saved
                            // and leaves edit mode.
                            WABeleg.Save();
                            WABeleg.LeaveEditmode();

                            //Nächster Lieferant, neuer preisanfragenbeleg
                            if (i + 1 != Rabatte.Length && R.Lieferant.ID != Rabatte[i + 1].Lieferant.ID)
                            {
                                // A fresh document for the next supplier is started only when more
                                // scales follow.
                                WABeleg = Belege.BelegErzeugen(BelegTyp.Bestellung);
                                WABeleg.Geschäftspartner = Rabatte[i + 1].Lieferant;
                                WABeleg.Ansprechpartner = Belege.AnspVorauswahl(WABeleg.BelegTyp, WABeleg.Geschäftspartner, false);
                                Zaehler++;
                            }
                        }
                    }

                    // Zaehler equals the number of distinct suppliers, so the message reports how
                    // many inquiries were created.
                    if (Zaehler > 1) VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurden {0} Preisanfragen für die entsprechenden Lieferanten erzeugt.", Zaehler), Sprachtools.S_Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    else VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurde eine Preisanfrage für den entsprechenden Lieferanten erzeugt."), Sprachtools.S_Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    // Everything created for all suppliers is committed together.
                    DbConnection.Current.Commit_OBSOLETE();
                    return;



                }
                catch (Exception e)
                {
                    // Any failure rolls back all documents created so far and rethrows.
                    DbConnection.Current.Rollback_OBSOLETE();
                    throw e;
                }
            }
            else
            {
                try
                {
                    if (Nummer == "" && Bezeichnung == "") throw new ApplicationException(Sprachtools.Translate("Bitte die benötigten Fremdleistungsdaten übergeben."));
                    // Same loading and validation as the other branch, with different messages for
                    // the empty and the supplier-less case.
                    RabattCollection RC = RabattCollection.TechnologiePositionStaffelpreise(TechPos.PosID, NutTechnologieRabatte);
                    if (RC.Rabatte.Length == 0) throw new ApplicationException(Sprachtools.Translate("Es liegt keine Preisstaffel vor. Somit kann auch keine Preisanfrage durchgeführt werden."));
                    foreach (Rabatt R2 in RC.Rabatte)
                    {
                        if (R2.Lieferant == null) throw new ApplicationException(Sprachtools.Translate("Es wurden keine Lieferanten angelegt. Somit kann keine Preisanfrage generiert werden."));
                    }
                    DbConnection.Current.BeginTransaction_OBSOLETE();
                    Rabatt[] Rabatte = RC.Rabatte;
                    // The same ordering is needed here, because the run detection below compares
                    // neighbours.
                    Array.Sort(Rabatte, new RabattLieferantComparer());
                    List<Rabatt> neueLieferanten = new List<Rabatt>();
                    for (int i = 0; i < Rabatte.Length; i++)
                    {
                        // The last scale of each supplier run is kept, so each supplier appears
                        // once, represented by its highest-quantity scale. For example, supplier 3
                        // with quantities 10 and 50 keeps the 50 scale.
                        if (i + 1 == Rabatte.Length || Rabatte[i].Lieferant.ID != Rabatte[i + 1].Lieferant.ID)
                        {
                            neueLieferanten.Add(Rabatte[i]);
                            /*für jeden lieferanten kann man rabatte anlegen aber nur für jeden einen beleg*/
                        }
                    }
                    // eineFpAnzahl stays 0 when no order position refers to the technology
                    // position. If several do, only the first row read counts.
                    decimal eineFpAnzahl = 0;
                    FiBuModul.Steuerschlüssel.Steuerschlüssel SSlEK = FiBuModul.Steuerschlüssel.Steuerschlüssel.GetStandardSchlüsselEK(WindowsControlLibrary.Benutzerverwaltung.User.Current);
                    using (IDataReaderEx R = DbConnection.Current.getResultReaderEx("SELECT fpSollMenge FROM Fertigungsauftragsposition WHERE techPosID = " + TechPos.ID))
                    {
                        if (R.Read())
                        {
                            eineFpAnzahl = R.GetDecimal("fpSollMenge");
                        }
                    }
                    foreach (Rabatt r in neueLieferanten)
                    {
                        WaWi.Belege.Base.BelegBase WABeleg = WaWi.Belege.Base.Belege.BelegErzeugen(BelegTyp.Bestellung);
                        WABeleg.Geschäftspartner = r.Lieferant;
                        WABeleg.Ansprechpartner = Belege.AnspVorauswahl(WABeleg.BelegTyp, WABeleg.Geschäftspartner, false);
                        BasisArtikelPosition ArtPos = new BasisArtikelPosition(WABeleg, PositionsTyp.Artikel, true);
                        ArtPos.EinheitUmrechnungsFaktor = 1;
                        ArtPos.WaWiEinheit = r.Einheit;
                        ArtPos.Bestellnummer = "";
                        ArtPos.ArtikelNummer = "*";
                        ArtPos.Bezeichnung1 = Bezeichnung;
                        ArtPos.Bezeichnung2 = Bezeichnung2;
                        ArtPos.Steuerschlüssel = ArtPos.Beleg.SteuerschlüsselTest(SSlEK.ID);
                        // The quantity is the production target quantity, not the scale quantity.
                        ArtPos.Menge = eineFpAnzahl;

                        // Article lookup and text filling follow the same rules as in the
                        // non-order branch.
                        if (Nummer != "")
                        {
                            ArtPos.Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(Nummer);
                            if (ArtPos.Artikel != null)
                            {
                                ArtPos.ArtikelNummer = Nummer;
                                if (ArtPos.Bezeichnung1 == "")
                                {
                                    ArtPos.Bezeichnung1 = ArtPos.Artikel.Bezeichnung;
                                }
                                if (ArtPos.Bezeichnung2 == "")
                                {
                                    ArtPos.Bezeichnung2 = ArtPos.Artikel.Beschreibung;
                                }
                                ArtPos.Bestellnummer = ArtPos.Artikel.Artikelnummer;
                                int SprachID = Sprache.SpracheSuchen(ArtPos.Beleg.Geschäftspartner == null ? 0 : ArtPos.Beleg.Geschäftspartner.Anschrift.LandID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.SprachID : 0, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", null);
                                bool Übernommen;
                                if (RichTextConverter.ConvertRtfToText(RTFKurztext) == "")
                                {
                                    ArtPos.KurzText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.BasisArtikel.KurzBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                }
                                else { ArtPos.KurzText = RTFKurztext; }
                                ArtPos.LangText = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.BasisArtikel.LangBeschreibung, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                if ((ArtPos.Zeichnungsnummer != null) && ArtPos.Zeichnungsnummer == "") ArtPos.Zeichnungsnummer = ArtPos.Artikel.BasisArtikel.Zeichnungsnummer;
                                if (ArtPos.Artikel.ArtikelbezeichnungSprachvarianten != null)
                                {
                                    string ArtBezähle = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.ArtikelbezeichnungSprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                    if (ArtBezähle != null) ArtPos.ArtikelbezeichnungSprachvariante = ArtBezähle;
                                }
                                if (ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten != null)
                                {
                                    string Artbez2 = WaWi.Belege.Base.Belege.SprachTextHolen(ArtPos.Artikel.Artikelbezeichnung2Sprachvarianten, SprachID, ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzeliso : "", ArtPos.Beleg.Ansprechpartner != null ? ArtPos.Beleg.Ansprechpartner.Sprachkürzelcsv : "", out Übernommen);
                                    if (Artbez2 != null) ArtPos.Artikelbezeichnung2Sprachvariante = Artbez2;
                                }
                                // Version is always taken from the article, overwriting any
                                // earlier value.
                                ArtPos.Version = ArtPos.Artikel.BasisArtikel.Version;
                            }
                        }

                        WABeleg.Positionen.Add(ArtPos);
                        ArtPos.BelegPositionsNummer = (WABeleg.ArtikelPositionen.IndexOf(ArtPos) + 1).ToString();
                        ArtPos.Save();

                        // Each supplier's single article position is registered as a price inquiry
                        // for the technology position.
                        FremdleistungPreisanfrage.CreateFremdleistungPreisanfrage(ArtPos.ID, TechPos.ID);
                        if (Beistellungen != null)
                        {
                            foreach (WaWi.Artikel.Artikelstamm.BeistellartikelObjekt O in Beistellungen)
                            {
                                WaWi.Belege.Base.BasisArtikelPosition BeistellPos = new BasisArtikelPosition(WABeleg, O.Typ == BeistellartikelObjektTyp.HalbzeugZurück ? PositionsTyp.AusgangslagerAnforderung : PositionsTyp.Artikel, true);
                                // Supplied quantities scale with the kept scale's quantity, not
                                // with the target quantity.
                                BeistellPos = BeistellartikelObjekt2BasisArtikelPosition(BeistellPos, O, WABeleg, SSlEK, r.Menge);
                                if (!WaWiEinrichtung.GetEinrichtung().LagerplanungErstNachBelegabschluss || WABeleg.Abgeschlossen) BeistellPos.Lagerplanung_buchen(true, false);
                                Belege.SerialTest(BeistellPos);
                                WABeleg.SetModified();
                                WABeleg.Positionen.Add(BeistellPos);
                                BeistellPos.BelegPositionsNummer = (WABeleg.ArtikelPositionen.IndexOf(BeistellPos) + 1).ToString();
                                BeistellPos.Save();
                            }
                        }
                        // Each supplier's document is saved and leaves edit mode before the next
                        // one is started.
                        WABeleg.Save();
                        WABeleg.LeaveEditmode();
                    }
                    // The count of kept scales equals the number of suppliers, so the message
                    // reports how many documents were created.
                    if (neueLieferanten.Count > 1) VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurden {0} Preisanfragen für die entsprechenden Lieferanten erzeugt.", neueLieferanten.Count), Sprachtools.S_Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    else VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Es wurde eine Preisanfrage für den entsprechenden Lieferanten erzeugt."), Sprachtools.S_Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    DbConnection.Current.Commit_OBSOLETE();




                }
                catch (Exception e)
                {
                    DbConnection.Current.Rollback_OBSOLETE();
                    throw e;
                }
            }
        }



        public static void PreisanfrageErstellen(TechnologiePosition TechPos, string Nummer, string Bezeichnung, string Bezeichnung2, string Bemerkung, string RTFKurztext, List<BeistellartikelObjekt> Beistellungen)
        {
            throw new ApplicationException(Sprachtools.Translate("Es liegt keine Preisstaffel vor. Somit kann auch keine Preisanfrage durchgeführt werden."));
        }

        /// <summary>
        /// Ordnet eine Bestellungsposition als Fremdleistung zu
        /// </summary>
        /// <param name="Pos">zuzuordnende Position</param>
        public static bool WEZuordnen(IPosition Pos, FertigungsauftragPosition FAP, string RTFNotiz, decimal MengePPS)
        {
            // Links an existing document position to an order position inside its own transaction.
            // The Fremdleistung record is saved, the document is saved and released, and then the
            // order position stores the record's id. It returns true on success; on failure it
            // rolls back, tries to leave edit mode and rethrows.
            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();
                Pos.Beleg.QueryEditmode();
                // A position that is not a BasisArtikelPosition yields null through the `as`
                // casts.
                BasisArtikelPosition BAP = Pos as IArtikelPosition as BasisArtikelPosition;


                var Fl = new Fremdleistung(FAP, Pos.Beleg, BAP, null);
                Fl.Save();
                Pos.Beleg.SetModified();
                Pos.Beleg.Save();
                Pos.Beleg.LeaveEditmode();
                FAP.SetModified();
                // Fl.ID is read only after Fl.Save has run.
                FAP.FremdleistungID = Fl.ID;
                FAP.Save(FAP.Auftrag.ID);
                DbConnection.Current.Commit_OBSOLETE();
                return true;
            }
            catch (Exception e)
            {
                DbConnection.Current.Rollback_OBSOLETE();
                // Leaving edit mode is attempted after the rollback, with its own errors ignored,
                // so the original exception is the one rethrown.
                try { Pos.Beleg.LeaveEditmode(); } catch { }
                throw e;
            }
        }


        /// <summary>
        /// Orders price scales by supplier id, then by quantity, both ascending, and returns 0 when
        /// both match. A scale without a supplier stops the sort with an error.
        /// </summary>
        private class RabattLieferantComparer : IComparer
        {
            #region IComparer Members

            public int Compare(object X, object Y)
            {
                Rabatt Z1 = X as Rabatt;
                Rabatt Z2 = Y as Rabatt;
                if (Z1.Lieferant == null || Z2.Lieferant == null) throw new ApplicationException(Sprachtools.Translate("Einer Staffel wurde kein Lieferant hinterlegt."));
                if (Z1.Lieferant.ID < Z2.Lieferant.ID) return -1;
                if (Z1.Lieferant.ID > Z2.Lieferant.ID) return 1;
                // Within one supplier the smaller quantity sorts first. This is why the
                // production-order branch's last scale per supplier is the one with the highest
                // quantity.
                if (Z1.Menge < Z2.Menge) return -1;
                if (Z1.Menge > Z2.Menge) return 1;
                return 0;
            }

            #endregion
        }
    }
}
