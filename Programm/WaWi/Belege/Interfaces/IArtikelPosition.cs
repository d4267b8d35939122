/*
 * Declares the members that callers use on an article position of a document: quantities, prices
 * and tax amounts, accounts and tax keys, stock places, batch, serial and drawing-number handlers,
 * and links to order, predecessor and linked positions. Because it extends IPosition and
 * ILagerplanung, an implementation must meet those contracts as well. Most values are plain
 * getters and setters. A few operations act on the position as a whole: delivery limits
 * (GetMaxLieferMenge), stock booking (Lagerplanung_buchen), partial saving (QuickSave) and
 * deletion (Delete).
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Serials;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.Interfaces
{
    /// <summary>
    /// Artikelposition eines Belegs (Basis- und Folgeartikelposition, Superposition, Artikel_aus_DB).
    /// Die Mitglieder sind die, die Aufrufer über IArtikelPosition ansprechen und die alle drei Positionsklassen führen.
    /// </summary>
    public interface IArtikelPosition : IPosition, ILagerplanung
    {
        decimal AbgerufeneMenge { get; set; }
        decimal Abschlagsmenge { get; set; }
        AlternativPosition AlternativPosition { get; set; }
        Variante Artikel { get; set; }
        /// <summary>
        /// ArtikelID has no setter, so callers change the article through the Artikel property
        /// rather than by ID.
        /// </summary>
        int ArtikelID { get; }
        string ArtikelNummer { get; set; }
        string ArtikelNummer2 { get; set; }
        string Artikelbezeichnung2Sprachvariante { get; set; }
        string ArtikelbezeichnungSprachvariante { get; set; }
        LagerPlatz Ausgangslager { get; set; }
        Basisartikel BasisArtikel { get; }
        int BelegID { get; }
        string BelegPositionsNummer { get; set; }
        /// <summary>
        /// Takes the parts list and the quantity as arguments instead of using Stückliste and
        /// Menge, so a caller can compute the weight for any list and quantity.
        /// </summary>
        WertEinheit BerechneStücklistenGewicht(WaWi.Stückliste.Stückliste SL, decimal Menge);
        bool Bestandsführung { get; }
        string Bestellnummer { get; set; }
        /// <summary>
        /// The order position is typed as the concrete BasisArtikelPosition rather than
        /// IArtikelPosition, and, like its ID below, it is read-only.
        /// </summary>
        BasisArtikelPosition BestellungsPosition { get; }
        int BestellungsPositionID { get; }
        string Bezeichnung1 { get; set; }
        string Bezeichnung2 { get; set; }
        ChargenBehandlung ChargenBehandlung { get; }
        ChargenNrVerw ChargenNrVerw { get; }
        /// <summary>
        /// The OhneArtikelLaden variants have setters while ChargenNrVerw and SerienNrVerw are
        /// read-only, so a handler can only be assigned through these.
        /// </summary>
        ChargenNrVerw ChargenNrVerwOhneArtikelLaden { get; set; }
        int[] ConstraintFeAuftragBelegZuordnungIDs();
        /// <summary>
        /// All three flags are required here, with no defaults, so every caller states whether
        /// stock is reset, whether the whole document is being deleted and whether PPS constraints
        /// are ignored.
        /// </summary>
        void Delete(bool Bestandzurücksetzen, bool DeletingBeleg, bool IgnorePPSconstraints);
        bool Direktlieferung { get; set; }
        decimal EKP { get; set; }
        /// <summary>Umrechnungsfaktor der Einheit (gesetzt beim Anlegen aus dem Basisartikel).</summary>
        decimal EinheitUmrechnungsFaktor { set; }
        /// <summary>Positionsnummer im Beleg des Kunden.</summary>
        string KundenPositionsNummer { get; }
        decimal EinheitUmrechnungsFaktorZurAnzeige { get; }
        decimal EinheitUmrechnungsFaktorZurBerechnung { get; }
        bool EinkaufKonsignation { get; set; }
        bool EinlagerungErzeugen { get; }
        decimal EinzelNettoEKP { get; }
        IPositionsObjektCollection EinzelObjekte { get; }
        decimal EinzelPreis { get; set; }
        decimal EinzelPreisInEinkaufsEinheit { get; }
        decimal EinzelPreisInEinkaufsEinheitNetto { get; }
        decimal EinzelPreisNettoNachRabatt { get; }
        string FLNotiz { get; set; }
        decimal FaktorEkZuLagerZurBerechnung { get; }
        IKontoInterface FiBuKonto { get; set; }
        int FolgeverarbeitungsParentID { get; }
        ZephirDate FälligkeitsDatum { get; set; }
        ZephirDate FälligkeitsDatum2 { get; set; }
        ZephirDate FälligkeitsDatumBestätigt { get; set; }
        decimal GesamtPreis { get; }
        decimal GesamtPreisBrutto { get; }
        decimal GesamtPreisNetto { get; }
        /// <summary>
        /// The four overloads differ only in which of the warning, negative-stock and
        /// needed-quantity arguments are passed; the implementation chooses the values for the ones
        /// left out.
        /// </summary>
        decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ);
        decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, decimal Benötigt);
        decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen);
        decimal GetMaxLieferMenge(LieferbarkeitsTyp Typ, bool WarnungenAnzeigen, bool NegativZulässigeAlsLieferbarAnzeigen, decimal Benötigt);
        /// <summary>
        /// Both predecessor IDs come back through out parameters in one call, one for the
        /// main-document position and one for the follow-up-document position.
        /// </summary>
        void GetVorgängerPositionID(out int HauptBelegPositionID, out int FolgeBelegPositionID);
        WertEinheit GewichtEinzel { get; set; }
        WertEinheit GewichtGesamt { get; set; }
        bool HatFolgeposition { get; }
        int ID { get; }
        decimal InRechnung { get; set; }
        bool IstDirektartikel { get; }
        bool IstRetourePos { get; set; }
        FiBuModul.Kostenstelle.Kostenstelle Kostenstelle { get; set; }
        FiBuModul.Kostenstelle.Kostenstelle Kostenträger { get; set; }
        WaWi.Artikel.Kundenkatalog.Kundenkatalog Kundenartikel { get; set; }
        string Kundenartikelnummer { get; set; }
        string KurzText { get; set; }
        bool Lagerbebucht { get; }
        IDatensatz LagerführungsDatensatz { get; }
        /// <summary>
        /// Negiert defaults to false, so a call through this interface that passes only Planung
        /// books without negation.
        /// </summary>
        void Lagerplanung_buchen(bool Planung, bool Negiert = false);
        string LangText { get; set; }
        Lieferanschrift Lieferanschrift { get; set; }
        WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog Lieferantenartikel { get; set; }
        int LieferantenartikelID { get; }
        decimal Lieferantenrabatt { get; set; }
        ZephirDate MappedLieferfrist { get; set; }
        decimal Marge { get; }
        decimal MaxMenge { get; set; }
        decimal Menge { get; set; }
        decimal MengeProPreis { get; set; }
        string Notizen { get; set; }
        int OrtID { get; set; }
        string OrtName { get; set; }
        decimal PosMengeImHB { get; set; }
        bool PositionReservieren { get; set; }
        ProjektModul.Projekt Projekt { get; set; }
        bool Provisionierbar { get; set; }
        decimal QStGesamtBetrag { get; }
        decimal QStGewinnBetrag { get; set; }
        decimal QStGwStBetrag { get; set; }
        decimal QStMwStBetrag { get; set; }
        FiBuModul.Steuerschlüssel.Steuerschlüssel QStSchlüsselGewinn { get; set; }
        FiBuModul.Steuerschlüssel.Steuerschlüssel QStSchlüsselGwSt { get; set; }
        FiBuModul.Steuerschlüssel.Steuerschlüssel QStSchlüsselMwSt { get; set; }
        string QuellBelegIdOhneQuellbeleg { get; set; }
        /// <summary>
        /// QuickSave accepts either one parameter or an array of them; both forms need a Token.
        /// </summary>
        void QuickSave(QuickSaveEnumPos Param, Token Token);
        void QuickSave(QuickSaveEnumPos[] Params, Token Token);
        decimal Rabatt { get; set; }
        decimal RetoureMenge { get; set; }
        bool RohstoffpreisAbfragen { get; set; }
        bool RüstscheinErzeugen { get; }
        IKontoInterface Sammelkonto { get; set; }
        IKontoInterface SammelkontoEK { get; set; }
        IKontoInterface SammelkontoVK { get; set; }
        SerialBehandlung SerialBehandlung { get; }
        SerienNrVerw SerienNrVerw { get; }
        SerienNrVerw SerienNrVerwOhneArtikelLaden { get; set; }
        /// <summary>
        /// Takes the carrier position and the Gebindedefinition as arguments, so the carrier does
        /// not have to be stored on this position first.
        /// </summary>
        void SetzeParameterFürGebindePosition(IArtikelPosition GebindeträgerPosition, Gebindedefinition gebdef);
        bool Skontierbar { get; set; }
        decimal Steuerbetrag { get; }
        FiBuModul.Steuerschlüssel.Steuerschlüssel Steuerschlüssel { get; set; }
        WaWi.Stückliste.Stückliste Stückliste { get; set; }
        /// <summary>
        /// Being a byte, the subtotal membership can only hold values from 0 to 255.
        /// </summary>
        byte TeilsummenZugehörigkeit { get; set; }
        decimal VKpreis { get; set; }
        bool VerkaufKonsignation { get; set; }
        IArtikelPosition VerknuepftePosition { get; }
        int VerknuepftePositionID { get; }
        string Version { get; set; }
        Vertreter Vertreter1 { get; set; }
        Vertreter Vertreter2 { get; set; }
        /// <summary>
        /// Only the second representative has a share member here.
        /// </summary>
        int VertreterAnteil2 { get; set; }
        int VorgängerBelegID { get; }
        IArtikelPosition VorgängerPosition { get; }
        int VorgängerPositionID { get; }
        WaWiEinheit WaWiEinheit { get; set; }
        ZeichnungsNrVerw ZeichnungsNrVerw { get; }
        string Zeichnungsnummer { get; set; }
        ZeichnungsnummerBehandlung ZeichnungsnummerBehandlung { get; }
        LagerPlatz ZielLager { get; set; }
        WaWi.Geschäftspartner.Geschäftspartner ZugeordneterGeschäftspartner { get; set; }
        bool bEkVkEinheitenUnterschiedlich { get; }
        bool bFaktorLagerZuEk { get; set; }
        bool bVerkaufseinheitAusgewählt { get; }
        bool BeistellungOhneHilfslagerVerkauf { get; set; }
        System.Collections.Generic.List<ArtikelObjekt> listPositionsCache { get; }
        decimal GesamtPreisGaeb { get; set; }
        bool LebenslaufErzeugen { get; set; }
        decimal Abschlagswert { get; set; }
        bool PositionsCache { get; set; }
        IArtikelPosition GaebABRPos { get; set; }
        decimal Überlieferungsmenge { get; set; }
        /// <summary>
        /// Settable list of predecessor IDs, alongside the single read-only VorgängerPositionID.
        /// </summary>
        System.Collections.Generic.List<int> VorgängerpositionenIDs { get; set; }
        decimal GesamtPreisNettoGaeb { get; }
        bool ExistiertSRE { get; set; }
        ZephirDate MHD { get; set; }
        bool IsBedarfsposition { get; set; }
        bool Folgeartikel { get; set; }
    }
}
