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

        VorlageBelegEK = -1073741814,

        Wareneingang = 1073741827,

        Warenrückgabe = 1073741830,
        #endregion Beschaffung

        #region Vertrieb
        /// <summary>
        /// Region placement is only grouping. A member is identified solely by its number.
        /// </summary>
        AbrufAuftrag = -2147483637,

        /// <summary>Abruf aus einer Vorlage (VK), derselbe Beleg wie <see cref="AbrufAuftrag"/> (Kürzel "AA").</summary>
        AbrufVorlageBelegVK = AbrufAuftrag,

        AbrufKKL = 17,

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

        VorlageBelegVK = -2147483638,

        Warenrücknahme = 6,
        #endregion Vertrieb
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
        OhnePositionen = 5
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

        Gebindeträger = 90
    }
    #endregion PositionsTyp
}
