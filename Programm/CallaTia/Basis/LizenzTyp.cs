namespace CallaTia.Basis
{
    /// <summary>
    /// Die lizenzierbaren Programmteile (Features des Lizenzschlüssels). Ob ein Teil lizenziert
    /// ist, entscheidet allein die Lizenzverwaltung (<see cref="CallaTia.Lizenzen"/>); die Werte
    /// sind nur die Nummern der Features.
    /// </summary>
    public enum LizenzTyp : uint
    {
        /// <summary>Keine bestimmte Lizenz: die Grundlizenz des Benutzers.</summary>
        Undefined = 0,
        /// <summary>Alle Lizenzen: prüft nur, ob die Lizenzverwaltung erreichbar ist.</summary>
        All = 1,
        /// <summary>Für den Programmteil ist keine Lizenz nötig.</summary>
        Keine = 2,
        /// <summary>Die Lizenz ohne Benutzerzählung (beim Start).</summary>
        NullLizenz = 3,

        AnlagenBuchhaltungundVersicherungsverwaltung = 33781154,
        AppServiceParameter = 100,
        Avenue = 101,
        BasisLizenz = 102,
        DatenFormulare = 103,
        DmsIntegration = 104,
        Einheitenbearbeitung = 105,
        Faktura = 106,
        Fibu = 107,
        FibuBasis = 108,
        Finanzbuchhaltung = 16807236,
        Finanzbuchhaltung_WWI = 17301515,
        FLS_Server = 109,
        FLSServiceParameter = 110,
        FreeSolo = 111,
        Import = 112,
        IniLizenz = 113,
        KardexDienst = 114,
        KasseLiteBasic = 115,
        LeerefunktionID = 116,
        Mandant = 117,
        Marketing = 118,
        Nevenue = 119,
        OrtsauswahlInternational = 120,
        PCon = 121,
        POS = 50856136,
        POS_Erweitert = 67634152,
        POS_Kasse = 67634162,
        POS_Lite = 17003824,
        PPS = 122,
        PPS_Abu_Base = 123,
        PPS_Disposition_Per_FA_Start_Und_Grobterminierung = 124,
        PPS_Terminal = 125,
        Produktionsarbeitsplatz = 126,
        Produktionslizenz = 127,
        ProduktionsPC = 128,
        Professional = 129,
        RalvenorService = 130,
        Rechtschreibprüfung = 131,
        RessourcensperreAutomatisch = 132,
        Revenue = 133,
        SBK_PTK = 134,
        Shopware6Anbindung = 135,
        ShopwareService = 136,
        SprachmenüPrimary = 137,
        Starter = 138,
        Terminal = 139,
        TerminalLiteBasic = 140,
        UvArt = 141,
        VarianterZum_Artiklesuche_Bedienen_Bietet = 142,
        Venue = 143,
        Warehouse_KardexImport = 144,
        WAWI_PPS = 145,
        Webshop = 146,
        WerkszeugnisDrucken = 147,
        ZUGFERD = 148,

        // andere Schreibweisen
        _Undefiniert = Undefined,
        _Alle = All,
    }
}
