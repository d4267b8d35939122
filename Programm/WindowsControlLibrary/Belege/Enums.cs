/*
 * Declares three int-based enums: BelegTyp gives each kind of document a fixed number, ExportType
 * chooses which rows a cached Excel export shows, and PositionsTyp gives each kind of document
 * line a number. The enums hold no logic. Any code that compares or converts these types sees only
 * the numbers, so changing a member's number changes which data that member matches. BelegTyp
 * mixes negative and positive values, and some of its members can be combined with RK by bitwise
 * OR. PositionsTyp mostly counts in steps of 10, with a few small values for bill-of-materials
 * lines.
 */
namespace WindowsControlLibrary.Belege
{
    #region BelegTyp
    /// <summary>Gibt an, um welchen Belegtyp es sich handelt.</summary>
    public enum BelegTyp
    {
        /// <summary>
        /// Unknown = 0 is default(BelegTyp) and the result of a failed Enum.TryParse. Casting an
        /// undeclared int yields an undefined BelegTyp, not Unknown.
        /// </summary>
        Unknown = 0,
        
        #region Beschaffung
        /// <summary>
        /// Every value is unique across both regions. Enum.GetName and switch statements depend on
        /// that, so new numbers must be checked against all members.
        /// </summary>
        AbrufBestellung = -1073741813,

        /// <summary>
        /// Members in this region are declared in alphabetical order, not numeric order, so a
        /// member's position says nothing about its value. Beistelllieferschein is positive, while
        /// Bestellung on the next line is negative.
        /// </summary>
        Beistelllieferschein = 1073741824,

        Bestellung = -1073741822,

        Eingangsrechnung = 1610612741,

        Einlagerung = 1073741828,

        GutschriftEK = 1073741831,

        Preisanfrage = -1073741823,

        ProformarechnungEK = 1610612744,

        RückgabeauftragHB = -1073741815,

        RückgabeauftragFB = 1073741833,

        RüstscheinLBS = 1073741837,

        RüstscheinWR = 1073741836,

        Stornobestellung = 1073741839,

        VerbrauchsmeldungLBS = 1073741838,

        VerbrauchsmeldungLKL = 1073741840,

        VerschrottungEK = 1073741842,

        /// <summary>
        /// Equals Bestellung | RK: -1073741822 | 8 = -1073741814. Bestellung has the 8 bit clear,
        /// so VorlageBelegEK &amp; ~RK gives Bestellung back.
        /// </summary>
        VorlageBelegEK = -1073741814,

        Wareneingang = 1073741827,

        Warenrückgabe = 1073741830,
        #endregion Beschaffung

        #region Vertrieb
        /// <summary>
        /// Region placement is only grouping. A member is identified solely by its number.
        /// </summary>
        AbrufAuftrag = -2147483637,

        /// <summary>
        /// Enum.IsDefined returns false for 5 or 10. Both lie between the small values declared in
        /// this region but belong to no member. Casting them gives an undefined BelegTyp. Value 8,
        /// by contrast, is the member RK.
        /// </summary>
        AbrufKKL = 17,

        /// <summary>
        /// Enum.GetValues sorts members by their unsigned binary value, so negative members such as
        /// Angebot come after every non-negative member. Iterating the result therefore matches
        /// neither declaration order nor signed numeric order.
        /// </summary>
        Angebot = -2147483647,

        Auftrag = -2147483646,

        Ausgangsrechnung = 536870917,

        Beistelleingang = 13,

        EinlagerungKBS = 14,

        EinlagerungWR = 12,

        GutschriftVK = 7,

        Kassenbon = 805306373,

        Lieferschein = 4,

        ProformarechnungVK = 536870920,

        RücknahmeauftragHB = -2147483639,

        RücknahmeauftragFB = 9,

        Rüstschein = 3,

        Stornoauftrag = 16,

        VerbrauchsmeldungKBS = 15,

        VerschrottungVK = 18,

        /// <summary>Kein Beleg: die Druckeinstellungen der Kundenstatistik (BelegDruckeinstellungen).</summary>
        Kundenstatistik = 19,

        /// <summary>
        /// Equals Auftrag | RK: -2147483646 | 8 = -2147483638, and VorlageBelegVK &amp; ~RK gives
        /// Auftrag back. A test of (typ &amp; RK) != 0 alone does not single out the two template
        /// types. Other members also carry that bit, for example RücknahmeauftragFB = 9 (9 &amp; 8
        /// = 8) and AbrufAuftrag = -2147483637.
        /// </summary>
        VorlageBelegVK = -2147483638,

        Warenrücknahme = 6,
        #endregion Vertrieb

        #region Weitere Arten
        /// <summary>Arten, die der WaWi-Code verwendet und die oben fehlen; jeder Wert ist eindeutig.</summary>
        Anfrage = -2147483584,
        Tourenplan = 65,
        Retouren = 66,
        Verbrauchsmeldung = 67,
        Retourebestellung = -1073741756,
        Umlagerung = 69,
        Kommissionierung = 70,
        /// <summary>
        /// RetoureAngebot (-2147483577) and Retoureangebot further down (-2147483372) are two
        /// separate members whose names differ only in letter case.
        /// </summary>
        RetoureAngebot = -2147483577,
        Rücknahmeeinlagerung = 72,
        Retoure = 73,
        Belegtyp_LagerFertigung = 74,
        Entnahmeschein = 75,
        Abrufvertrag = -2147483572,
        Auftragsbestaetigung_PPS = -2147483571,
        Lieferantenreklamation = 1073741902,
        Reparaturauftrag = -2147483569,
        Retourenlieferschein = 80,
        Auftrags_Abrufbestellung_PPS = -1073741743,
        Belegtyp_Aftermarketlieferschein = 82,
        Bestellung_Verkauf = -2147483565,
        Retourelieferschein = 84,
        /// <summary>
        /// RetourenAuftrag (-2147483563), Retourenauftrag (-2147483551), Retoureauftrag
        /// (-2147483485) and Belegtyp_Retourenauftrag (-2147483441) are four distinct members.
        /// Enum.Parse with ignoreCase set cannot tell the first two apart, because one input text
        /// matches both names.
        /// </summary>
        RetourenAuftrag = -2147483563,
        Abschlagsrechnung = 536870998,
        Beistellanforderung = -1073741737,
        Beistellungsfertigung = 1073741912,
        Fertigmeldung = 89,
        Fertigungsauftrag = -2147483558,
        FrachtKaufanfrage = -2147483557,
        Frachtanfrage = -2147483556,
        LieferscheinKonsi = 93,
        Montageauftrag = -2147483554,
        Produktion = 95,
        /// <summary>Kennbit des Vertragsvorlagebelegs (Vertrag): Auftrag | RK = VorlageBelegVK (Rahmenauftrag), Bestellung | RK = VorlageBelegEK (Rahmenbestellung).</summary>
        RK = 8,
        Retourenauftrag = -2147483551,
        VerkaufAnforderung = -2147483550,
        Warenausgang = 99,
        AuftragMinusMinusRückgabeFolge = -1073741724,
        Beistellungsrückgabe = 1073741926,
        Belegtyp_Ruecklieferschein = 103,
        Bestellanforderung = -1073741720,
        Bestellungbeleg = -1073741719,
        /// <summary>
        /// Einkauf, Einkaufsbeleg (1073741965) and Einkaufbeleg (1073742054) are separate members.
        /// The last two differ by a single letter, so a misspelt name still parses to a valid but
        /// different value.
        /// </summary>
        Einkauf = 1073741930,
        EinkaufKonsignation = 1073741931,
        Kommissionierliste = 108,
        Lieferantenretoure = 1073741933,
        PreisAnfrageVorkasse = -2147483538,
        Reklamation = 1073741935,
        RetourenEinlagerungsschein = 112,
        Retourenrüstschein = 113,
        RückFaKeNullFolge = 114,
        Schlussrechnung = 536871027,
        Umlagerungsschein = 116,
        VersandInfo = 117,
        Vertrag = -2147483530,
        Wareneingangskontrolle = 1073741943,
        AA_Gutschrift = 120,
        AF_Versand = 121,
        AR_Proformarechnung = 536871034,
        AR_Rechnung = 536871035,
        AUEinkaufRetoure = 1073741948,
        AUVerkaufRetoure = 125,
        AV_VersandInfo = 126,
        Anlagenrechnung = 536871039,
        Anzahlungsrechnung = 536871040,
        Art_Verleih_Ausgabe_Einkauf = 1073741953,
        AuftragMinusMinusRückgabe = -1073741694,
        Auftragsrechnung = 536871043,
        Beistellauftrag = -1073741692,
        Beistellrüstschein = 133,
        Belegtyp_Bestellannahme = 1073741958,
        Belegtyp_Produktionslieferschein = 135,
        Belegtyp_Serviceauftrag = -2147483512,
        Berechnungsbeleg = 536871049,
        EingangStorno = 1073741962,
        EinkaufAbrufvertrag = -1073741685,
        Einkaufsanzahlungsrechnung = 1610612876,
        Einkaufsbeleg = 1073741965,
        EinkaufsrechnungRetourenlieferschein = 1610612878,
        FabrikationsauftragEK = -1073741681,
        FabrikationsauftragVK = -2147483504,
        Fertigung = 145,
        FrachtVerkaufanfrage = -2147483502,
        Fremdleistungsbestellung = -1073741677,
        GutschriftRechnung_an_Kunde = 148,
        GutschriftRechnung_von_Lieferant = 1073741973,
        Gutschriftsanforderung_an_Kunde = -2147483498,
        Gutschriftsanforderung_an_Lieferant = -1073741673,
        Inventur = 152,
        InvertedAuftrag = -2147483494,
        KorrekturRechnung = 1610612891,
        Lieferscheinstorno = 156,
        Pick = 157,
        Preisliste = 158,
        Produktionsauftrag = -2147483489,
        Proformagutschrift = 160,
        RELieferscheinEinkaufRetoure = 1073741985,
        RELieferscheinVerkaufRetoure = 162,
        Retoureauftrag = -2147483485,
        Retourenbestellung = -1073741660,
        RückFahNullAlt = 165,
        Rückrechnung = 536871078,
        Schlussrechnung_an_Kunde = 536871079,
        Schlussrechnung_von_Lieferant = 1610612904,
        Serviceauftrag = -2147483479,
        Solllieferschein = 170,
        Storno = 171,
        Tourenplanneu = 172,
        VerkaufAbbuchung = 173,
        VerkaufGutschriftReparaturKaufmann = 174,
        VerkaufLieferschein11 = 175,
        VerkaufRechnungKstorno = 536871088,
        VerkaufRetoureEingang = 177,
        VerkaufsrechnungRetourenlieferschein = 536871090,
        Versand_oder_AV_AF = 179,
        Warenausgangsbeleg = 180,
        Zahlungseingang = 1073742005,
        Zuhaltung = 182,
        frmEinkaufsangebot = -1073741641,
        frmEinkaufsauftrag = -1073741640,
        AA_Vorkasse = 185,
        AB_Fertigungsauftrag = -2147483462,
        AB_Rückgabe = 1073742011,
        AF_Eigenrechnung = 536871100,
        AF_Teilrechnung = 536871101,
        ARwareneingang = 1073742014,
        Abgangsrechnung = 536871103,
        AngebotVorauskasse = -2147483456,
        Anlieferschein = 193,
        ArtikelMengenkontrakt = -2147483454,
        Auftragseingang = -1073741629,
        AusgangAnfrage = -2147483452,
        Auslagerung = 197,
        BedarfsanforderungLagerfertigung = -2147483450,
        Bedarfsanfrage = -2147483449,
        Beistellrückschein = 200,
        Beistellschein = 201,
        Beistellungsabrechnung = 1610612938,
        BelegCombi = 203,
        Belegtyp_Arbeitsauftrag = -2147483444,
        Belegtyp_Packliste = 205,
        Belegtyp_Reparaturrechnung = 536871118,
        Belegtyp_Retourenauftrag = -2147483441,
        Bestand = 208,
        Bestellannahme = 1073742033,
        Bestellbestätigung = 1073742034,
        Bestellvorschlagbeleg = 1073742035,
        Bewegungsanzeige = 212,
        Datevrechnung = 536871125,
        Dauerrechnung = 536871126,
        EingangAbnahmeschein = 1073742040,
        EingangAbrechnung = 1610612953,
        EingangAnfrage = -1073741606,
        EingangBestellannahme = 1073742043,
        EingangRechnungStorno = 1610612956,
        EingangRetoure = 1073742045,
        Eingangsproposition = 1073742046,
        Eingangsrückrechnung = 1610612959,
        EinkaufAbschlagRechnung = 1610612960,
        EinkaufAbschlagsstornoRechnung = 1610612961,
        EinkaufProvision = 1073742050,
        EinkaufRüstschein = 1073742051,
        EinkaufVertrag = -1073741596,
        EinkaufWarenausgang = 229,
        Einkaufbeleg = 1073742054,
        EinkaufsKontrakt = -1073741593,
        EinkaufsKontraktAbruf = -1073741592,
        EinkaufsKontraktSammelAbruf = -1073741591,
        Fremdleistung = 234,
        Fremdleistungslieferung = 235,
        Gutschrift_OhneLieferung = 236,
        InterneArtikelverwaltung = 237,
        /// <summary>
        /// InventurBeleg = 238 and Inventurbeleg = 239 differ only in case. Any lookup that ignores
        /// case can land on either one, so names must be matched exactly when parsing.
        /// </summary>
        InventurBeleg = 238,
        Inventurbeleg = 239,
        InvertedGutschrift = 240,
        KASSENBELEG_Employee_Verkauf = 242,
        Kalkulation = 243,
        Kasseneinnahme = 244,
        Kaufvertrag = -2147483403,
        Kommission = 246,
        Konsignationsrechnung = 536871159,
        Kundenretoure = 248,
        Kundenstornogutschrift = 249,
        Kundenstornorechnung = 536871162,
        LagerumbuchungsBeleg = 251,
        Leistungslieferschein = 252,
        Lieferantenstornogutschrift = 1073742077,
        Lieferantenstornorechnung = 1610612990,
        Lieferauftrag = -2147483393,
        Lieferavis = 256,
        LieferscheinErhalt = 257,
        Lieferscheinretoure = 258,
        Lohnschein = 259,
        Nachnahmerechnung = 536871172,
        NichtsPassend = 261,
        Probeauftrag = -2147483385,
        ProdEKRetoure = 1073742088,
        ProdVKRetoure = 265,
        ProformarechnungAusgangsrechnung = 536871178,
        REPARATUR_ARBEITSBERICHT = 267,
        REPARATUR_VORGANG = 268,
        RahmenAngebot = -2147483379,
        RahmenPreisanfrage = -2147483378,
        Ratenzins = 271,
        RechnungStorno = 536871184,
        Rechnungskorrektur = 1610613009,
        Reparaturbestellung = -1073741550,
        Reservierung = 275,
        Retoureangebot = -2147483372,
        Retoureanlieferschein = 277,
        Rücklieferungsgutschrift = 278,
        Selbstabholung = 279,
        Servicerechnung = 536871192,
        Sonstige = 281,
        Sonstigemann = 282,
        Sperrauftrag = -2147483365,
        Streichung = 284,
        Stundung = 285,
        Teilrechnung = 536871198,
        Verbrauchsliste = 287,
        Verkauf = 288,
        VerkaufLieferscheinAbwicklung = 289,
        VerkaufProvision = 290,
        VerkaufRetoureAuftrag = -2147483357,
        VerkaufRetoureLieferschein = 292,
        /// <summary>
        /// VerkaufVertrag (-2147483355) and Verkaufvertrag (-2147483353) are separate members
        /// despite differing only in case. Vertrag (-2147483530) and Kaufvertrag (-2147483403) are
        /// further distinct values.
        /// </summary>
        VerkaufVertrag = -2147483355,
        Verkaufsbeleg = 294,
        Verkaufvertrag = -2147483353,
        Vorauszahlung = 296,
        Warenausgabe = 297,
        WareneingangAnkommend = 1073742122,
        WareneingangAufRechnung = 1610613035,
        WareneingangskorrekturMinus = 1073742124,
        Werkstattauftrag = -2147483347,
        eVorauszahlung = 302,
        eq_einkaufEingang = 1073742127,
        /// <summary>
        /// Arten, die der Code nur als Konstante von BelegTypen nennt (dbBestandsRetoure, Storno_Lieferschein,
        /// Storno_SchlussausgangsrechnungFürEin); welcher gespeicherte Wert gemeint war, zeigt kein Aufrufer,
        /// daher eigene, eindeutige Werte ohne Kennbits: kein vorhandener Beleg trägt sie.
        /// </summary>
        BestandsRetoure = 303,
        /// <summary>
        /// These continue directly after eVorauszahlung = 302, which is the largest member below
        /// 1000 declared before them.
        /// </summary>
        StornoLieferschein = 304,
        StornoSchlussausgangsrechnungFürEin = 305,
        #endregion Weitere Arten
    }
    #endregion BelegTyp

    #region ExportType
    /// <summary>Gibt an welche Elemente in den Cache-Excel angezeigt werden sollen.</summary>
    public enum ExportType
    {
        /// <summary>Alle Artikelpositionen werden angezeigt, keine Textzeilen</summary>
        Artikel = 0,

        /// <summary>Alle Artikelpositionen und Textzeilen werden angezeigt</summary>
        ArtikelTextzeilen = 1,

        /// <summary>Alle Textzeilen werden angezeigt</summary>
        Textzeilen = 2,

        /// <summary>Es werden nur die markierten Artikelpositionen angezeigt</summary>
        MarkierteArtikel = 3,

        /// <summary>Es werden nur die markierten Artikelpositionen und gesammtelten Textzeilen angezeigt</summary>
        MarkierteArtikelUndTextzeilen = 4,

        /// <summary>
        /// Anzeige Belegtkomfg. ohne detaillierte Artikel- und Stücklistenpositionen
        /// </summary>
        OhnePositionen = 5,

        /// <summary>Kein Wert (eine Sammelposition ohne Unterposition liefert ihn; gespeichert wird er nicht)</summary>
        Undefiniert = -1
    }
    #endregion ExportType

    #region PositionsTyp
    /// <summary>
    /// Values step by 10. Unbekannt = 0 is the default of an unset field.
    /// </summary>
    public enum PositionsTyp
    {
        Unbekannt = 0,

        Artikel = 10,

        Stückliste = 20,

        Text = 30,

        MetaPosition = 40,

        Lieferantenartikel = 50,

        Folgeartikel = 60,

        Kundenbeistellung = 70,

        Lieferantenbeistellung = 80,

        Gebindeträger = 90,

        #region Weitere Arten
        /// <summary>Arten, die der WaWi-Code verwendet und die oben fehlen; jeder Wert ist eindeutig.</summary>
        Beistellung = 100,
        /// <summary>
        /// Serviceartikel = 120 and ServiceArtikel = 800 further down differ only in case. At 120,
        /// this member is also the largest step-of-10 value that still fits the SByte Art column of
        /// bill-of-materials lines.
        /// </summary>
        Serviceartikel = 120,
        // Arten der Stücklistenpositionen: die Stückliste liest ihre Art als SByte (stklst_positionen.Art), also unter 128
        Direktartikel = 1,
        /// <summary>
        /// Fremdleistung = 140 lies outside the SByte range of -128 to 127. An unchecked (sbyte)140
        /// gives -116, which matches no member, so this type and every later one cannot come from
        /// that column.
        /// </summary>
        Fremdleistung = 140,
        Dienstleistung = 2,
        /// <summary>
        /// Katalogartikel = 3 and KatalogArtikel = 680 differ only in case, and only the former
        /// fits the bill-of-materials column.
        /// </summary>
        Katalogartikel = 3,
        Katalogartikelposition = 180,
        Kommentar = 190,
        ProduktionsabgangEKWert = 200,
        Rücksendung = 210,
        Zusatzposition = 220,
        Bausatzgebinde = 230,
        Folgeverarbeitung = 240,
        Gliederung = 250,
        LagerBewegungsauftrag = 260,
        Leistung = 270,
        Stücklistenteil = 280,
        AusgangslagerAnforderung = 290,
        Inventur = 300,
        Kalkulationsartikel = 310,
        Leerposition = 320,
        Leerzeile = 330,
        Positionsfrei = 340,
        ProjektNachkalkulation = 350,
        Rohstoffaufpreis = 360,
        ArtikelMitExtinfo = 370,
        Artikelnummerposition = 380,
        HWertRohstoffaufpreis = 390,
        Kalkulation = 400,
        Lagerbewegung = 410,
        ManuelleProduktion = 420,
        Original = 430,
        ProduktionszugangEKWert = 440,
        Sachkosten = 450,
        Sonstiges = 460,
        Vorkasse = 470,
        Warenausgang = 480,
        ZUB_ZUSTestblank = 490,
        ZUGF_ZUSTestblank = 500,
        befreit = 510,
        AGpendenBerechnungstyp = 520,
        Abschlag = 530,
        Abschlagrechnungsposition = 540,
        ArtikelLager_Abholung = 550,
        ArtikelListeSchnitt = 560,
        Auftrag = 570,
        Auslagern = 580,
        BeistellungLost = 590,
        Einlagern = 600,
        FertigungsauftragAbgang = 610,
        FertigungsauftragZugang = 620,
        GebindeGrundposition = 630,
        GenauigkeitsberechnungsArtikel = 640,
        Handelsgut = 650,
        Information = 660,
        KBSLager = 670,
        /// <summary>
        /// KatalogArtikel = 680 is a separate member from Katalogartikel = 3 above. Parsing that
        /// ignores case cannot tell which of the two is meant.
        /// </summary>
        KatalogArtikel = 680,
        Konzernposition = 690,
        Liefergutschrift = 700,
        Lieferschein = 710,
        Position = 720,
        Produktion = 730,
        Produktionsartikel = 740,
        Rechnungsbetrag = 750,
        ReservierungsRückruf = 760,
        Retourebestellung = 770,
        Retoureeingang = 780,
        Rohstoff = 790,
        /// <summary>
        /// ServiceArtikel = 800 is distinct from Serviceartikel = 120. A case-sensitive Enum.Parse
        /// is needed to reach either one reliably.
        /// </summary>
        ServiceArtikel = 800,
        SmartArtikelOhneBestandsführung = 810,
        SmartErsatzPosition = 820,
        SmartFreiPosition = 830,
        StücklisteKlammerkennung = 840,
        Unterbaugruppe = 850,
        Unterposition = 860,
        Ware = 870,
        Wareneingang = 880,
        Zusatzkosten = 890,

        /// <summary>Positionsarten des Belegaustauschs (WaWi.Belege.ImportExport.Positionstyp).</summary>
        Positionsrabatt = 900,
        /// <summary>
        /// Values 900 to 930 continue the step-of-10 numbering after Zusatzkosten = 890, so these
        /// document-exchange types share the same number space as every other PositionsTyp.
        /// </summary>
        Positionsaufschlag = 910,
        PositionsInformation = 920,
        Artikelgruppenstückliste = 930,
        #endregion Weitere Arten
    }
    #endregion PositionsTyp
}
