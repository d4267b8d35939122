using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.Globalization
{
    /// <summary>Enthält die Methoden für die Übersetzung von Zeichenfolgen in die aktuelle Sprache.</summary>
    public static class Sprachtools
    {
        /// <summary>
        /// When set, this language applies to every call without an explicit language. Otherwise
        /// the current user's language is used.
        /// </summary>
        static Sprache overwriteSprache = null;

        /// <summary>
        /// This caches the FileID of each source file path across all calls in the process.
        /// </summary>
        static Dictionary<string, int> dictSKSF = new Dictionary<string, int>();

        /// <summary>
        /// This stays true until the S_ labels have been read once with an open user connection.
        /// </summary>
        static bool stringsÜbersetzenPending = true;

        /// <summary>
        /// This separates a domain prefix character from the key. The pilcrow character is not
        /// expected in ordinary label text.
        /// </summary>
        public const char pilcrow = '\xB6';

        /// <summary>
        /// This is the maximum key length before the domain prefix is added. A prefixed key is two
        /// characters longer: the prefix character plus the pilcrow.
        /// </summary>
        static int maxKeyLen = 32;

        /// <summary>
        /// This is 9 less than maxKeyLen, because the '|' separator and the eight hex digits of the
        /// hash take 9 characters. Changing maxKeyLen changes every shortened key, so existing
        /// database keys would no longer match.
        /// </summary>
        static int maxSubStringLen = maxKeyLen - 9;

        /// <summary>
        /// The static constructor runs before any member of this class is first used. From then on,
        /// Sprachtools2 routes its translate calls to this class.
        /// </summary>
        static Sprachtools()
        {
            // Both delegates point to methods of this class, so Sprachtools2 can translate without
            // a direct reference to it.
            Sprachtools2.translateDelegate = new TranslateDelegate(Translate);
            Sprachtools2.translateVarDelegate = new TranslateVarDelegate(TranslateVar);
        }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Alt" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Alt { get { return Translate("Alt+"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ctrl" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ctrl { get { return Translate("Strg+"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Shift" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Shift { get { return Translate("Umschalttaste+"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_OK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_OK { get { return Translate("OK"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ja" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ja { get { return Translate("Ja"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Nein" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Nein { get { return Translate("Nein"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Frage" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Frage { get { return Translate("Frage"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Fehler" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Fehler { get { return Translate("Fehler"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Achtung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Achtung { get { return Translate("Achtung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Hinweis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Hinweis { get { return Translate("Hinweis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Warnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Warnung { get { return Translate("Warnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ereignis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ereignis { get { return Translate("Ereignis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Speichern" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Speichern { get { return Translate("Speichern"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Verwerfen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Verwerfen { get { return Translate("Verwerfen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Information" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Information { get { return Translate("Information"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ZEPHIR_Sicherheit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ZEPHIR_Sicherheit { get { return Translate("ZEPHIR Sicherheit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Abbruch_durch_Benutzer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Abbruch_durch_Benutzer { get { return Translate("Abbruch durch Benutzer!"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Standard" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Standard { get { return Translate("Standard"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Stop" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Stop { get { return Translate("Stop"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Buchungsvorgang" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Buchungsvorgang { get { return Translate("Buchungsvorgang"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BuchungsPeriode" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BuchungsPeriode { get { return Translate("Buchungsperiode (BP)"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BPJahr" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BPJahr { get { return Translate("BP Jahr"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BPMonat" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BPMonat { get { return Translate("BP Monat"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BPQuartal" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BPQuartal { get { return Translate("BP Quartal"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BPStatus" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BPStatus { get { return Translate("BP Status"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BPAbgeschlossen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BPAbgeschlossen { get { return Translate("BP abgeschlossen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Gehaltsgruppen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Gehaltsgruppen { get { return Translate("Gehaltsgruppen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GegenkontoBezeichnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GegenkontoBezeichnung { get { return Translate("Gegenkonto Bezeichnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GesamtpreisohneSteuer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GesamtpreisohneSteuer { get { return Translate("Gesamtpreis ohne Steuer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GeschäftsjahrVon" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GeschäftsjahrVon { get { return Translate("Geschäftsjahr von"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Geschäftsjahrbis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Geschäftsjahrbis { get { return Translate("Geschäftsjahr bis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_KennzahlenLiqiditaet" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_KennzahlenLiqidität { get { return Translate("Kennzahlen der Liquidität"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_KennzahlenErtrag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_KennzahlenErtrag { get { return Translate("Kennzahlen des Ertrages"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_KennzahlenUmsatz" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_KennzahlenUmsatz { get { return Translate("Kennzahlen des Umsatzes"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LieferadrLand" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LieferadrLand { get { return Translate("Lieferadr. Land"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LieferadrOrt" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LieferadrOrt { get { return Translate("Lieferadr. Ort"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LieferadStraße" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LieferadStraße { get { return Translate("Lieferadr. Straße"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Pagervorwahlen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Pagervorwahlen { get { return Translate("Pagervorwahlen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Postdokumenttyp" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Postdokumenttyp { get { return Translate("Postdokumenttyp"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Hilfslager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Hilfslager { get { return Translate("Hilfslager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Inventurlager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Inventurlager { get { return Translate("Inventurlager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Lieferantenbeistelllager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Lieferantenbeistelllager { get { return Translate("Lieferantenbeistelllager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Lieferantenbewertung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Lieferantenbewertung { get { return Translate("Lieferantenbewertung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Lieferantenkonsignationslager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Lieferantenkonsignationslager { get { return Translate("Lieferantenkonsignationslager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kundenbeistelllager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kundenbeistelllager { get { return Translate("Kundenbeistelllager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kundenkonsignationslager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kundenkonsignationslager { get { return Translate("Kundenkonsignationslager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Manuelle_Lagerwahl" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Manuelle_Lagerwahl { get { return Translate("Manuelle Lagerwahl"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Reparaturlager" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Reparaturlager { get { return Translate("Reparaturlager"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Wareneingang" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Wareneingang { get { return Translate("Wareneingang"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Warenausgang" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Warenausgang { get { return Translate("Warenausgang"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_AbrufKKL" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_AbrufKKL { get { return Translate("Abruf KKL"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Anlagendeckung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Anlagendeckung { get { return Translate("Anlagendeckung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_AußerordentlichesErgebnis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_AußerordentlichesErgebnis { get { return Translate("Außerordentliches Ergebnis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_betriebsbedingtesGesamtkapital" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_betriebsbedingtesGesamtkapital { get { return Translate("betriebsbedingtes Gesamtkapital"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BetriebsergebnisnachKostensteuern" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BetriebsergebnisnachKostensteuern { get { return Translate("Betriebsergebnis nach Kosten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Betriebsergebnis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Betriebsergebnis { get { return Translate("Betriebsergebnis vor Zinsen, Steuern, Abschreibungen auf Sachanlagen und Abschreibungen auf immaterielle Vermögenswerte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BetriebsfremdesErgebnis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BetriebsfremdesErgebnis { get { return Translate("Betriebsfremdes Ergebnis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_CashFlowErmittlungvorBestandsveraenderungen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_CashFlowErmittlungvorBestandsveränderungen { get { return Translate("Cash Flow, Ermittlung vor Bestandsveränderungen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_CashFlowgenaueErmittlung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_CashFlowgenaueErmittlung { get { return Translate("Cash Flow, genaue Ermittlung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_DynamischerVerschuldungsgrad" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_DynamischerVerschuldungsgrad { get { return Translate("Dynamischer Verschuldungsgrad"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Eigenkapitalrentabilitaet" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Eigenkapitalrentabilität { get { return Translate("Eigenkapitalrentabilität"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GesamteVerbindlichkeiten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GesamteVerbindlichkeiten { get { return Translate("Gesamte Verbindlichkeiten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Gesamtgewinn" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Gesamtgewinn { get { return Translate("Gesamtgewinn"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GesamtgewinnundFremdkapitalzinsen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GesamtgewinnundFremdkapitalzinsen { get { return Translate("Gesamtgewinn und Fremdkapitalzinsen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Gesamtkapital" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Gesamtkapital { get { return Translate("Gesamtkapital"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_EKPreisZuschlag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EKPreisZuschlag { get { return Translate("EK-Preis Zuschlag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Datum_EK-Preis-Schema" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_DateSchema { get { return Translate("Datum EK-Preis-Schema"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GarantieVK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GarantieVK { get { return Translate("Garantie Verkauf"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GarantieEK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GarantieEK { get { return Translate("Garantie Einkauf"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ekpmanuell" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ekpmanuell { get { return Translate("EK-Preis Manuell"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Bestandführung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bestandführung { get { return Translate("Bestandsführung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ZeichnungsNrVerw" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ZeichnungsNrVerw { get { return Translate("Zeichnungsnummernverwaltung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ChargenNrVerw" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ChargenNrVerw { get { return Translate("Chargennummernverwaltung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_SerienNrVerw" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_SerienNrVerw { get { return Translate("Seriennummernverwaltung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_KonditionenVerwenden" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_KonditionenVerwenden { get { return Translate("Kondition Verwenden"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_VersionVon" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_VersionVon { get { return Translate("Datum Versionsänderung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BruttoNetto" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BruttoNetto { get { return Translate("Preisbezug"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Infofeld" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Infofeld { get { return Translate("Infofeld"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_bFaktorLagerZuEk" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_bFaktorLagerZuEk { get { return Translate("Bezug des Umrechnungsfaktors Einheiten EK-VK"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_VerfügtbestandüberschreitenZulassen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_VerfügtbestandüberschreitenZulassen { get { return Translate("Bestand - Verfügbar < Minimum Bestand"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Herstellernummer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Herstellernummer { get { return Translate("Hersteller Artikelnummer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_SteuerschlüsselEK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_SteuerschlüsselEK { get { return Translate("Steuerschlüssel Einkauf"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_SteuerschlüsselVK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_SteuerschlüsselVK { get { return Translate("Steuerschlüssel Verkauf"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Gesamtkapitalrentabilitaet" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Gesamtkapitalrentabilität { get { return Translate("Gesamtkapitalrentabilität"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kapitalumschlagshaeufigkeit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kapitalumschlagshäufigkeit { get { return Translate("Kapitalumschlaghäufigkeit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_KurzfristigeVerbindlichkeiten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_KurzfristigeVerbindlichkeiten { get { return Translate("Kurzfristige Verbindlichkeiten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LangfristigesFremdkapital" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LangfristigesFremdkapital { get { return Translate("Langfristiges Fremdkapital"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Leverage-_Faktor" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LeverageFaktor { get { return Translate("Leverage-Faktor"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LiquideMittel" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LiquideMittel { get { return Translate("Liquide Mittel"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Liquiditaet_1" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Liquidität1 { get { return Translate("Liquidität 1. Grades"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Liquiditaet_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Liquidität2 { get { return Translate("Liquidität 2. Grades"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Liquiditaet_3" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Liquidität3 { get { return Translate("Liquidität 3. Grades"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_OrdentlichesErgebnisnachSteuern" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_OrdentlichesErgebnisnachSteuern { get { return Translate("Ordentliches Ergebnis nach Steuern"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_OrdentlichesErgebnisvorSteuern" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_OrdentlichesErgebnisvorSteuern { get { return Translate("Ordentliches Ergebnis vor Steuern"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ReturnonInvestmentnachSteuern" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ReturnonInvestmentnachSteuern { get { return Translate("Return on Investment nach Steuern"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ReturnonInvestmentvorSteuern" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ReturnonInvestmentvorSteuern { get { return Translate("Return on Investment vor Steuern"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Umsatzrentabilitaet" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Umsatzrentabilität { get { return Translate("Umsatzrentabilität"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Verschuldungsgrad" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Verschuldungsgrad { get { return Translate("Verschuldungsgrad"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Wertschoepfung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Wertschöpfung { get { return Translate("Wertschöpfung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_WorkingCapital" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_WorkingCapital { get { return Translate("Working Capital"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Angebotsstatus" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Angebotsstatus { get { return Translate("Angebotsstatus"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Anrede" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Anrede { get { return Translate("Anrede"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Anschrift" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Anschrift { get { return Translate("Anschrift"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Ansprechpartner" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Ansprechpartner { get { return Translate("Ansprechpartner"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Ansprechpartnerkategorienzuordnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Ansprechpartnerkategorienzuordnung { get { return Translate("Ansprechpartnerkategorienzuordnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Artikelbilder" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Artikelbilder { get { return Translate("Artikelbilder"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Artikelkategorienzuordnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Artikelkategorienzuordnung { get { return Translate("Artikelkategorienzuordnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ausp_gungen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ausprägungen { get { return Translate("Ausprägungen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ausp_gung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ausprägung { get { return Translate("Ausprägung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_best_Liefertermin_von" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_bestLieferterminVon { get { return Translate("best. Liefertermin von"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Bank" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Bank { get { return Translate("Bank"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Bankverbindung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Bankverbindung { get { return Translate("Bankverbindung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Bankverbindungen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Bankverbindungen { get { return Translate("Bankverbindungen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Basisartikel" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Basisartikel { get { return Translate("Basisartikel"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Belege" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Belege { get { return Translate("Belege"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Belege_AN_geht_nach_AU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_BelegeANAU { get { return Translate("• Belege AN->AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Benutzer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Benutzer { get { return Translate("Benutzer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Bereiche" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Bereiche { get { return Translate("Bereiche"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Buchung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Buchung { get { return Translate("Buchung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Buchungsperiode" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Buchungsperiode { get { return Translate("Buchungsperiode"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Buchungsvorgang" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Buchungsvorgang { get { return Translate("Buchungsvorgang"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Eigenleistung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Eigenleistung { get { return Translate("S_Bericht_Eigenleistung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Einkaufsfaktor" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Einkauffaktor { get { return Translate("Einkaufsfaktor"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Folgebelegpositionen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Folgebelegpositionen { get { return Translate("Folgebelegpositionen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Hauptbelegpositionen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Hauptbelegpositionen { get { return Translate("Hauptbelegpositionen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Historie" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Historie { get { return Translate("Historie"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Kategorien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Kategorien { get { return Translate("Kategorien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Gesch_ftsparter" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Geschäftsparter { get { return Translate("Geschäftspartner"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Gesch_ftspartnerkategorienzuordnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Geschäftspartnerkategorienzuordnung { get { return Translate("Geschäftspartnerkategorienzuordnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Kontaktart" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Kontaktart { get { return Translate("Kontaktart"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Kontakte" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Kontakte { get { return Translate("Kontakte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Kostenstelle_Kostentr_ger" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_KostenstelleKostenträger { get { return Translate("Kostenstelle / Kostenträger"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_KundeneinesVertreters" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_KundeneinesVertreters { get { return Translate("• Kunden eines Vertreters"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Kundenerstkontakt" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Kundenerstkontakt { get { return Translate("Kundenerstkontakt"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagerbereich" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagerbereich { get { return Translate("Lagerbereich"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagereinrichtung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagereinrichtung { get { return Translate("Lagereinrichtung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagereinzelobjekte" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagereinzelobjekte { get { return Translate("Lagereinzelobjekte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagerort" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagerort { get { return Translate("Lagerort"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagerplanung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagerplanung { get { return Translate("Lagerplanung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagerplatz" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagerplatz { get { return Translate("Lagerplatz"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lagervariante" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lagervariante { get { return Translate("Lagervariante"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Land" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Land { get { return Translate("Land"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_LetzterKundenbeleg" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_LetzterKundenbeleg { get { return Translate("• Letzter Kundenbeleg"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_LetzteKundenbelegeANAUREKontakte" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_LetzteKundenbelegeANAUREKontakte { get { return Translate("• Letzte Kundenbelege (AN/AU/RE), Kontakte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_LetzterKundenkontakt" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_LetzterKundenkontakt { get { return Translate("• Letzter Kundenkontakt"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lieferanschriften" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lieferanschriften { get { return Translate("Lieferanschriften"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lieferantenartikelkategorienzuordnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lieferantenartikelkategorienzuordnung { get { return Translate("Lieferantenartikelkategorienzuordnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Lieferantenartikelstamm" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Lieferantenartikelstamm { get { return Translate("Lieferantenartikelstamm"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Personal" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Personal { get { return Translate("Personal"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_PPSEinheit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_PPSEinheit { get { return Translate("PPSEinheit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_PPSEinheitSprachtext" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_PPSEinheitSprachtext { get { return Translate("PPS-Einheit-Sprachtext"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Projekte" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Projekte { get { return Translate("Projekte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Rabatte" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Rabatte { get { return Translate("Rabatte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Sachkonto" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Sachkonto { get { return Translate("Sachkonto"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Sprache" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Sprache { get { return Translate("Sprache"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Steuerschl_ssel" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Steuerschlüssel { get { return Translate("Steuerschlüssel"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_SummenANAU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_SummenANAU { get { return Translate("• Summen AN & AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_SummenREGU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_SummenREGU { get { return Translate("• Summen RE & GU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Technologie" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Technologie { get { return Translate("Technologie"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Technologieposition" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Technologieposition { get { return Translate("Technologieposition"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_TechnologiepositionenMaterialzuordnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_TechnologiepositionenMaterialzuordnung { get { return Translate("Technologiepositionen-Materialzuordnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Texte" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Texte { get { return Translate("Texte"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Textzuordnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Textzuordnung { get { return Translate("Textzuordnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Titel" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Titel { get { return Translate("Titel"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Ums_tze_Personenkonto" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_UmsätzePersonenkonto { get { return Translate("Umsätze (Personenkonto)"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Varianten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Varianten { get { return Translate("Varianten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Verkaufsgebiete" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Verkaufsgebiete { get { return Translate("Verkaufsgebiete"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Vertreter" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Vertreter { get { return Translate("Vertreter"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_W_hrung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Währung { get { return Translate("Währung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Berichts_Zahlungsbedingungen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bericht_Zahlungsbedingungen { get { return Translate("Zahlungsbedingungen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ABC" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_abc { get { return Translate("ABC"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ab_gerufene_Menge" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_AbgerufeneMenge { get { return Translate("Abgerufene Menge"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Anzahl_aller_Auftr_ge" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_AnzahlallerAufträge { get { return Translate("Anzahl aller Aufträge"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Anzahl_der_Angebote" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_AnzahlderAngebote { get { return Translate("Anzahl der Angebote"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Anzahl_der_Auftr_ge" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_AnzahlderAufträge { get { return Translate("Anzahl der Aufträge"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Auftr_ge_nicht_einhaltbar" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Aufträgenichteinhaltbar { get { return Translate("Aufträge nicht einhaltbar"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ausschuss" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ausschuss { get { return Translate("Ausschuss"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Belegpreis_AN" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BelegpreisAN { get { return Translate("Belegpreis AN"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Belegpreis_AU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BelegpreisAU { get { return Translate("Belegpreis AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BestätigterTerminEingehalten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BestätigterTerminEingehalten { get { return Translate("Bestätigter Termin eingehalten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_BestätigterTerminNichtEingehalten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BestätigterTerminNichtEingehalten { get { return Translate("Bestätigter Termin nicht eingehalten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_bestätigt_zum_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_bestätigtzum2 { get { return Translate("bestätigt zum #2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Bezeichnung3" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bezeichnung3 { get { return Translate("Bezeichnung 3"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Bezeichnung_der_Pps_Einheit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_BezeichnungderPPSEinheit { get { return Translate("Bezeichnung PPS-Einheit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Chance_f_r_Auftrag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ChancefürAuftrag { get { return Translate("Chance für Auftrag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Datevnummer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Datevnummer { get { return Translate("Datevnummer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Datum_ltz_Einkauf" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_DatumltzEinkauf { get { return Translate("Datum ltz. Einkauf"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Datum_ltz_Verkauf" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_DatumltzVerkauf { get { return Translate("Datum ltz. Verkauf"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Datum_Version" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_DatumVersion { get { return Translate("Datum Version"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Datum_letzter_EKP" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_DatumLetzterEKP { get { return Translate("Datum letzter EKP"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Eigene_Nummer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EigeneNummer { get { return Translate("Eigene Nummer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_EK_Faktor" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EKFaktor { get { return Translate("EK-Faktor"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_EKP_ge_ndert" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EKPgeändert { get { return Translate("EKP geändert"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_EKP_Manuell" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EKPManuell { get { return Translate("EKP-Manuell"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_EKP_Schema" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EKPSchema { get { return Translate("EKP-Schema"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Erstellungsdatum_AN" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ErstellungsdatumAN { get { return Translate("Erstellungsdatum AN"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Erstellungsdatum_AU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ErstellungsdatumAU { get { return Translate("Erstellungsdatum AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Evp" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_EVP { get { return Translate("EVP"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Faktor_Vk_Pps" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_FaktorVkPPS { get { return Translate("Faktor-Vk-PPS"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Faxsperre" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Faxsperre { get { return Translate("Faxsperre"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Fehlerfrei" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Fehlerfrei { get { return Translate("Fehlerfrei"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Firm1" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Firm1 { get { return Translate("Firm1"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Firm2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Firm2 { get { return Translate("Firm2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Folgetermine" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Folgetermine { get { return Translate("Folgetermine"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GesamtwertAN" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GesamtwertAN { get { return Translate("Gesamtwert AN"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GesamtwertAU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GesamtwertAU { get { return Translate("Gesamtwert AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Geschaeftspartnernummer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Geschäftspartnernummer { get { return Translate("Geschäftspartnernummer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_GewinnUndRisikoZuschlag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_GewinnUndRisikoZuschlag { get { return Translate("Gewinn und RisikoZuschlag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_IntrastatUrspungsland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_IntrastatUrspungsland { get { return Translate("Intrastat Urspungsland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_IntrastatWarennummer" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_IntrastatWarennummer { get { return Translate("Intrastat Warennummer"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_KeineAbweichung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_KeineAbweichung { get { return Translate("keine Abweichung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kulanztage_1" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kulanztage1 { get { return Translate("Kulanztage 1"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kulanztage_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kulanztage2 { get { return Translate("Kulanztage 2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kulanztage_3" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kulanztage3 { get { return Translate("Kulanztage 3"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Lagerplanungstyp" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Lagerplanungstyp { get { return Translate("Lagerplanungstyp"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LetzterEKP" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LetzterEKP { get { return Translate("Letzter EKP"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LetztesKalkulationsschema" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LetztesKalkulationsschema { get { return Translate("Letztes Kalkulationsschema"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LetztesKalkulationsschemaEinkaufsstaffeln" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LetztesKalkulationsschemaEinkaufsstaffeln { get { return Translate("Letztes Kalkulationsschema Einkaufsstaffeln"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LetztesKalkulationsschemaHerstellkosten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LetztesKalkulationsschemaHerstellkosten { get { return Translate("Letztes Kalkulationsschema Herstellkosten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LieferantMatchcode" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LieferantMatchcode { get { return Translate("Lieferant Matchcode"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LieferzeitWerteinheit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LieferzeitWerteinheit { get { return Translate("Lieferzeit Werteinheit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_LiefersperreLimit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_LiefersperreLimit { get { return Translate("Liefersperre Limit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Mailsperre" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Mailsperre { get { return Translate("Mailsperre"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Maxbestand" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Maxbestand { get { return Translate("Maxbestand"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Mehrwertsteuerberechnung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Mehrwertsteuerberechnung { get { return Translate("Mehrwertsteuerberechnung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Mengentreue" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Mengentreue { get { return Translate("Mengentreue"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_minBestellmenge" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_minBestellmenge { get { return Translate("min. Bestellmenge"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Min" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Min { get { return Translate("Min"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Minbestand" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Minbestand { get { return Translate("Minbestand"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Niederlassungstyp" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Niederlassungstyp { get { return Translate("Niederlassungstyp"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Postsperre" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Postsperre { get { return Translate("Postsperre"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Preisliste_1" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Preisliste1 { get { return Translate("Preisliste 1"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Preisliste_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Preisliste2 { get { return Translate("Preisliste 2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Preisliste_3" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Preisliste3 { get { return Translate("Preisliste 3"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Preisliste_4" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Preisliste4 { get { return Translate("Preisliste 4"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Preisliste_5" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Preisliste5 { get { return Translate("Preisliste 5"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Preisliste_6" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Preisliste6 { get { return Translate("Preisliste 6"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Prozentanteil_Vertreter_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ProzentanteilVertreter2 { get { return Translate("Prozentanteil Vertreter 2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Qualit_t" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Qualität { get { return Translate("Qualität"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Rabatttyp" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Rabatttyp { get { return Translate("Rabatttyp"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Rechnung_erhalten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Rechnungerhalten { get { return Translate("Rechnung erhalten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_RohertragAN" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_RohertragAN { get { return Translate("Rohertrag AN"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_RohertragAU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_RohertragAU { get { return Translate("Rohertrag AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Rohgewinn" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Rohgewinn { get { return Translate("Rohgewinn"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_spezifischerPreis" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_spezifischerPreis { get { return Translate("spezifischer Preis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Strasse" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Strasse { get { return Translate("Strasse"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchl_1" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchl1 { get { return Translate("Steuerschl.1"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchl_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchl2 { get { return Translate("Steuerschl.2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchlSteuerbetrag_1" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchlSteuerbetrag1 { get { return Translate("St.Schl.Steuerbetrag 1"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchlSteuerbetrag_2" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchlSteuerbetrag2 { get { return Translate("St.Schl.Steuerbetrag 2"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchlSteuerbetrag_3" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchlSteuerbetrag3 { get { return Translate("St.Schl.Steuerbetrag 3"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchlEK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchlEK { get { return Translate("StSchl EK"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_StSchlVK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_StSchlVK { get { return Translate("StSchl VK"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_TeilmengeFehlerhaft" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_TeilmengeFehlerhaft { get { return Translate("Teilmenge fehlerhaft"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Termindatum" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Termindatum { get { return Translate("Termindatum"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Termintreue" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Termintreue { get { return Translate("Termintreue"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ueberlieferung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Überlieferung { get { return Translate("Überlieferung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Unterlieferung" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Unterlieferung { get { return Translate("Unterlieferung"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_VerfügtüberschreitenZulassen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_VerfügtüberschreitenZulassen { get { return Translate("Verfügtüberschreitung zulassen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_VerhältnisANAU" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_VerhältnisANAU { get { return Translate("Verhältnis AN/AU"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_VKzuEK" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_VKzuEK { get { return Translate("VK zu EK"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Wareerhalten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Wareerhalten { get { return Translate("Ware erhalten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Neujahrstag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Neujahrstag { get { return Translate("Neujahr"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Heilige_Drei_Koenige" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Heilige_Drei_Koenige { get { return Translate("Heilige Drei Könige"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Frauentag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Frauentag { get { return Translate("Frauentag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Erster_Mai" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Erster_Mai { get { return Translate("Tag der Arbeit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Mariae_Himmelfahrt" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Mariae_Himmelfahrt { get { return Translate("Mariä Himmelfahrt"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Tag_der_deutschen_Einheit" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Tag_der_deutschen_Einheit { get { return Translate("Tag der deutschen Einheit"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Allerheiligen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Allerheiligen { get { return Translate("Allerheiligen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Reformationstag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Reformationstag { get { return Translate("Reformationstag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ErsterWeihnachtsfeiertag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ErsterWeihnachtsfeiertag { get { return Translate("1. Weihnachtsfeiertag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_ZweiterWeihnachtsfeiertag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_ZweiterWeihnachtsfeiertag { get { return Translate("2. Weihnachtsfeiertag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Weltkindertag" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Weltkindertag { get { return Translate("Weltkindertag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_01" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_01 { get { return Translate("Fest des\u00A0heiligen\u00A0Josef"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_02" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_02 { get { return Translate("Heiliges Herz St. Peter und St. Paul"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_03" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_03 { get { return Translate("Kolumbus-Tag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_04" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_04 { get { return Translate("Unabhängigkeit von Cartagena"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_05" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_05 { get { return Translate("Unbefleckte Empfängnis"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_06" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_06 { get { return Translate("Schlacht von Boyacá"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_07" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_07 { get { return Translate("Unabhängigkeitstag"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_08" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_08 { get { return Translate("Heilige Drei Könige"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_09" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_09 { get { return Translate("Weihnachten"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Albanien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Albanien { get { return Translate("Albanien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Andorra" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Andorra { get { return Translate("Andorra"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Belgien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Belgien { get { return Translate("Belgien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Bosnien_und_Herzegowina" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bosnien_und_Herzegowina { get { return Translate("Bosnien und Herzegowina"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Bulgarien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bulgarien { get { return Translate("Bulgarien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Daenemark" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Daenemark { get { return Translate("Dänemark"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Deutschland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Deutschland { get { return Translate("Deutschland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Estland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Estland { get { return Translate("Estland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Finnland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Finnland { get { return Translate("Finnland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Frankreich" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Frankreich { get { return Translate("Frankreich"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Griechenland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Griechenland { get { return Translate("Griechenland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Irland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Irland { get { return Translate("Irland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Island" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Island { get { return Translate("Island"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Italien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Italien { get { return Translate("Italien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kosovo" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kosovo { get { return Translate("Kosovo"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kroatien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kroatien { get { return Translate("Kroatien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Lettland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Lettland { get { return Translate("Lettland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Liechtenstein" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Liechtenstein { get { return Translate("Liechtenstein"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Litauen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Litauen { get { return Translate("Litauen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Luxemburg" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Luxemburg { get { return Translate("Luxemburg"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Malta" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Malta { get { return Translate("Malta"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Moldau" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Moldau { get { return Translate("Moldau"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Monaco" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Monaco { get { return Translate("Monaco"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Montenegro" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Montenegro { get { return Translate("Montenegro"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Niederlande" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Niederlande { get { return Translate("Niederlande"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Nordmazedonien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Nordmazedonien { get { return Translate("Nordmazedonien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Norwegen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Norwegen { get { return Translate("Norwegen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Oesterreich" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Oesterreich { get { return Translate("Österreich"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Polen" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Polen { get { return Translate("Polen"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Portugal" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Portugal { get { return Translate("Portugal"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Rum_nien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Rumaenien { get { return Translate("Rumänien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_San_Marino" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_San_Marino { get { return Translate("San Marino"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Schweden" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Schweden { get { return Translate("Schweden"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Schweiz" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Schweiz { get { return Translate("Schweiz"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Serbien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Serbien { get { return Translate("Serbien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Slowakei" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Slowakei { get { return Translate("Slowakei"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Slowenien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Slowenien { get { return Translate("Slowenien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Spanien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Spanien { get { return Translate("Spanien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Tschechien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Tschechien { get { return Translate("Tschechien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Tuerkei" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Tuerkei { get { return Translate("Türkei"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ukraine" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ukraine { get { return Translate("Ukraine"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ungarn" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ungarn { get { return Translate("Ungarn"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Vatikanstadt" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Vatikanstadt { get { return Translate("Vatikanstadt"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Vereinigtes_Koenigreich" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Vereinigtes_Koenigreich { get { return Translate("Vereinigtes Königreich Großbritannien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Belarus" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Belarus { get { return Translate("Belarus"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Russland" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Russland { get { return Translate("Russland"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kanada" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kanada { get { return Translate("Kanada"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Vereinigte_Staaten" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Vereinigte_Staaten { get { return Translate("Vereinigte Staaten von Amerika"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Mexiko" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Mexiko { get { return Translate("Mexiko"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Belize" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Belize { get { return Translate("Belize"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Costa_Rica" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Costa_Rica { get { return Translate("Costa Rica"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_El_Salvador" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_El_Salvador { get { return Translate("El Salvador"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Guatemala" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Guatemala { get { return Translate("Guatemala"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Honduras" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Honduras { get { return Translate("Honduras"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Nicaragua" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Nicaragua { get { return Translate("Nicaragua"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Panama" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Panama { get { return Translate("Panama"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Argentinien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Argentinien { get { return Translate("Argentinien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Bolivien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Bolivien { get { return Translate("Bolivien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Brasilien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Brasilien { get { return Translate("Brasilien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Chile" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Chile { get { return Translate("Chile"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Ecuador" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Ecuador { get { return Translate("Ecuador"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Guyana" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Guyana { get { return Translate("Guyana"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Kolumbien" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Kolumbien { get { return Translate("Kolumbien"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Paraguay" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Paraguay { get { return Translate("Paraguay"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Peru" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Peru { get { return Translate("Peru"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Suriname" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Suriname { get { return Translate("Suriname"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Uruguay" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Uruguay { get { return Translate("Uruguay"); } }

        /// <summary>Gibt den statischen class Property-Wert des Strings "S_Venezuela" in aktueller Sprache zurück wie konfiguriert.</summary>
        public static String S_Venezuela { get { return Translate("Venezuela"); } }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Sprache">Angabe der Sprache. Ist dieser wert null, wird die vom aktuellen Benutzer konfigurierte Systemsprache verwendet. Falls kein Benutzer konfiguriert wurde, wird der Schlüssel ohne Übersetzung zurückgegen. Ist "Sprache" gleich 1, erfolgt keine Übesetzung.</param>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String Translate(Sprache Sprache, String Key, params object[] Variablen)
        {
            // This and the following overloads all use the same lookup. Those without a domain use
            // Domain.Frei.
            return _Translate(Sprache, Domain.Frei, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String Translate(String Key, params object[] Variablen)
        {
            return _Translate(null, Domain.Frei, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile für eine bestimmte Domäne. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Sprache">Angabe der Sprache. Ist dieser wert null, wird die vom aktuellen Benutzer konfigurierte Systemsprache verwendet. Falls kein Benutzer konfiguriert wurde, wird der Schlüssel ohne Übersetzung zurückgegen. Ist "Sprache" gleich 1, erfolgt keine Übesetzung.</param>
        /// <param name="Domain">Definition eines abweichenden Namenspaars der dem Key voransteht.</param>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String TranslateDom(Sprache Sprache, Domain Domain, String Key, params object[] Variablen)
        {
            return _Translate(Sprache, Domain, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile für eine bestimmte Domäne. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Domain">Definition eines abweichenden Namenspaars der dem Key voransteht.</param>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String TranslateDom(Domain Domain, String Key, params object[] Variablen)
        {
            return _Translate(null, Domain, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Sprache">Angabe der Sprache. Ist dieser wert null, wird die vom aktuellen Benutzer konfigurierte Systemprache verwendet. Falls kein Benutzer konfiguriert wurde, wird der Schlüssel ohne Übersetzung zurückgegen. Ist "Sprache" gleich 1, erfolgt keine Übesetzung.</param>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String TranslateVar(Sprache Sprache, String Key, params object[] Variablen)
        {
            return _Translate(Sprache, Domain.Frei, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String TranslateVar(String Key, params object[] Variablen)
        {
            return _Translate(null, Domain.Frei, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile für eine bestimmte Domäne. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Sprache">Angabe der Sprache. Ist dieser wert null, wird die vom aktuellen Benutzer konfigurierte Systemsprache verwendet. Falls kein Benutzer konfiguriert wurde, wird der Schlüssel ohne Übersetzung zurückgegen. Ist "Sprache" gleich 1, erfolgt keine Übesetzung.</param>
        /// <param name="Domain">Definition eines abweichenden Namenspaars der dem Key voransteht.</param>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String TranslateVarDom(Sprache Sprache, Domain Domain, String Key, params object[] Variablen)
        {
            return _Translate(Sprache, Domain, Key, Variablen);
        }

        /// <summary>Holt eine Übersetzung aus dem Sprachfile für eine bestimmte Domäne. Die Laufzeit der Methode ist deutlich kürzer, wenn der Schlüssel bereits vorhanden ist.</summary>
        /// <param name="Domain">Definition eines abweichenden Namenspaars der dem Key voransteht.</param>
        /// <param name="Key">Der Schlüssel bzw. bereits vorhandene Sprachwert oder einfach ein zu übersetzende deutschsprachige Wortfolge.</param>
        /// <param name="Variablen">Beliebige die Zeichenfolge zu ersetzende Variablen. Je nach enthaltenem Format von ToString().</param>
        /// <returns> Ein String mit der Zeichenfolge in aktueller Sprache.</returns>
        public static String TranslateVarDom(Domain Domain, String Key, params object[] Variablen)
        {
            return _Translate(null, Domain, Key, Variablen);
        }

        private static string _Translate(Sprache Sprache, Domain Domain, String Key, params object[] Variablen)
        {
            // The language is resolved in a fixed order: first the explicit argument, then the
            // temporary override from Setze_Sprache, then the current user's language.
            if (Sprache == null)
                Sprache = overwriteSprache;

            if (Sprache == null)
            {
                User u = User.Current;
                // The user's language is used only once the profile is loaded and the database
                // connection is open. Before login, this falls through to the untranslated key.
                if(u?.ProfileLoaded==true)
                {
                    // Sprache is set back to null when the connection is not open, so the caller
                    // gets the untranslated text instead of a lookup that needs the database.
                    if (u.Datenbankverbindung?.State == ConnectionState.Open)
                        Sprache = u.Sprache;
                    else
                        Sprache = null;
                }
            }
            // ID 1 is the untranslated source language. If no language could be found, or the
            // language is ID 1, the key itself is the text, and the language files are never
            // touched.
            if (Sprache == null || Sprache.ID == 1)
            {
                if (Variablen == null || Variablen.Length == 0)
                    return Key;
                // Here the key doubles as the format string. Any '{' or '}' in it is read as a
                // placeholder by string.Format.
                return string.Format(Key, Variablen);
            }

            // The S_ properties are read once before the first real lookup, because some
            // ToString() output only works after a language string has been fetched. This runs
            // only after a language other than ID 1 has been resolved, so the work happens only
            // when a real translation is needed.
            if (stringsÜbersetzenPending)
                StringsÜbersetzen();
            // If the lookup fails, the original key is returned (formatted with the variables if
            // there are any), so a missing translation never stops the caller.
            try
            {
                // Variables are passed to the lookup only when there is at least one, so the
                // lookup without variables can return the stored text as it is.
                if (Variablen != null && Variablen.Length > 0)
                    return Sprache.GetSprachString(Key, Domain, Variablen);

                return Sprache.GetSprachString(Key, Domain);
            }
            catch
            {
                // This fallback behaves the same way as the untranslated path above.
                if (Variablen != null && Variablen.Length > 0)
                    return string.Format(Key, Variablen);
                else
                    return Key;
            }
        }

        /// <summary>Konvertiert einen Datenbankeintrag in den zur Sprachfile kompatiblen Key.</summary>
        /// <param name="Key">Zu konvertierender Schlüssel.</param>
        /// <returns>Der Key in Schlüsselformat</returns>
        /// <remarks>Diese Methode soll nicht verwendet werden, wenn der Key direkt im source code eingeben wird! Kommas werden durch " " (Blank) ersetzt.
        /// Führende und abschließende Leerzeichen bleiben erhalten.</remarks>
        public static String _KeyKonvertieren2(String Key)
        {
            // Null and empty input give "". The leading and trailing spaces counted below are then
            // never measured.
            if (string.IsNullOrEmpty(Key))
                return "";

            String[] TextFolgen = new String[] { Key };


            // The number of leading and trailing blanks is taken from the original text, because
            // GetTinyKey trims them. They are added back at the end. Example: "  Preis " comes out
            // as "  preis ".
            String _leading = Key.TrimStart(' ');
            int _leadingCount = Key.Length - _leading.Length;
            String _tailing = Key.TrimEnd(' ');
            int _tailingCount = Key.Length - _tailing.Length;

            Key = "";
            int i = 0;
            string Wert;
            // TextFolgen always holds exactly one element, so i is 0 in the only pass, and the
            // first-letter lowering always runs.
            foreach (string sourceLine in TextFolgen)
            {
                // Each ".." replacement halves a run of dots in a single pass, and two passes
                // reduce a run by about three quarters. Example: six dots become three and then
                // two. The same holds for the line break pairs after \r has become \n.
                Wert = sourceLine.ToLower().Replace("..",".").Replace("..", ".").Replace("\r", "\n").Replace("\n\n","\n").Replace("\n\n","\n");

                // Commas become blanks, so "a,b" and "a b" give the same key.
                Wert = Regex.Replace(Wert, "[,]", " ");

                Wert = Regex.Replace(Wert, "[\"`´‘’‚“”„]", "'");

                // The text was lowered above, so every word starts with a capital after this step.
                Wert = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(Wert);


                //mindestens zwei aufeinanderfolgende Buchstaben vorhanden.
                int iCountLetter = 0;
                // This letter-run check counts letters only, not dots. A text like "a.b" therefore
                // returns "" here, although KeyKonvertieren_V3 accepts it.
                int i2 = 0, i3 = 0;
                foreach (char item in Wert.ToCharArray())
                {
                    if (Char.IsLetter(item))
                    {
                        // i2 equal to i3 means the current letter directly follows the previous
                        // letter, so the run grows. Otherwise a new run starts at 1.
                        if (i2 == i3)//eventuell Sonderzeichen dazwischen
                        {
                            iCountLetter++;
                            if (iCountLetter >= 2)
                                break;
                            i2 = ++i3;
                        }
                        else
                        {
                            iCountLetter = 1;
                            i2 = ++i3;
                        }
                    }
                    else i3++;
                }
                // Texts without two adjacent letters, such as numbers or single symbols, produce
                // no key at all.
                if (iCountLetter < 2)
                    return "";
                

                //jeweils den ersten Buchstaben klein setzen: Subt.Von.... wird dann subt.Von....
                if (i == 0)
                {
                    // Lowering the first character keeps the lower camel style of keys.
                    if (Wert.Length == 1)
                        Wert = Wert.ToLower();
                    else if (Wert.Length > 1)
                        Wert = Char.ToLower(Wert[0]).ToString() + Wert.Substring(1);
                }

                Key += Wert;
                i++;
            }
            
            // GetTinyKey trims and may shorten the key to maxKeyLen, so the blanks restored below
            // come on top of that length.
            Wert = GetTinyKey(Key);

            // The blanks are added back after shortening, so the result can be longer than
            // maxKeyLen.
            if (_leadingCount > 0)
            {
                Wert = Wert.TrimStart(' ');
                Wert = Wert.PadLeft(Wert.Length + _leadingCount);
            }
            if (_tailingCount > 0)
            {
                Wert = Wert.TrimEnd(' ');
                Wert = Wert.PadRight (Wert.Length + _tailingCount);
            }
            return Wert;
        }

        /// <summary>Konvertiert einen Datenbankeintrag in den zur Sprachfile kompatiblen Key.</summary>
        /// <param name="Key">Zu konvertierender Schlüssel.</param>
        /// <returns>Der Key in Schlüsselformat</returns>
        /// <remarks>Diese Methode soll nicht verwendet werden, wenn der Key direkt im source code eingeben wird! Ungültige Zeichen werden durch " " (Blank) ersetzt.
        /// Das Ersetzen von Sonderzeichen muss deshalb nachträglich nochmals angeglichen werden.</remarks>
        public static String _KeyKonvertieren2_OLD(String Key)
        {
            String[] TextFolgen = new String[] { Key };
            

            Key = "";
            int i = 0;
            foreach (string sourceLine in TextFolgen)
            {
                // This older conversion trims the text, so surrounding blanks are lost.
                // _KeyKonvertieren2 keeps them instead.
                string Wert = sourceLine.ToLower().Trim();

                int oldcount = Wert.Length;

                // Line breaks and tabs become blanks here, not escape sequences. Multi-line texts
                // therefore give different keys than in KeyKonvertieren_V3.
                Wert = Regex.Replace(Wert, "[,]", " ")
                    .Replace("\r", " ")
                    .Replace("\n", " ")
                    .Replace('\t', ' ');

                
                //doppelte herausnehmen
                int newcount;
                // The loop runs until the length no longer shrinks, for the same reason as in
                // KeyKonvertieren_V3.
                do
                {
                    Wert = Wert.Replace("  ", " ")
                        .Replace("..", ".")
                        .Replace("\\r\\n", "\\n")
                        .Replace("\\n\\r", "\\n")
                        .Replace("\\r\\r", "\\n")
                        .Replace("\\n\\n", "\\n")
                        .Replace("\\t\\t", "\\t");
                    // newcount takes the length from before this pass, so a pass that removes
                    // nothing ends the loop.
                    newcount = oldcount;
                    oldcount = Wert.Length;
                } while (newcount > oldcount);

                Wert = Regex.Replace(Wert, "[\"`´‘’‚“”„]", "'");

                Wert = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(Wert);


                //mindestens zwei aufeinanderfolgende Buchstaben vorhanden.
                int iCountLetter = 0;
                int ipos = 0, iposLetter = 0;
                foreach (char chr in Wert.ToCharArray())
                {
                    if (Char.IsLetter(chr))
                    {
                        if (ipos == iposLetter)//eventuell Sonderzeichen dazwischen
                        {
                            iCountLetter++;
                            if (iCountLetter >= 2)
                                break;
                            iposLetter = ++ipos;
                        }
                        else
                        {
                            iCountLetter = 1;
                            iposLetter = ++ipos;
                        }
                    }
                    else ipos++;
                }

                // Here too, only letters count toward the run of two.
                if (iCountLetter < 2)
                    return "";
                

                //jeweils den ersten Buchstaben klein setzen: Subt.Von.... wird dann subt.Von....
                if (i == 0)
                {
                    if (Wert.Length == 1)
                        Wert = Wert.ToLower();
                    else if (Wert.Length > 1)
                        Wert = Char.ToLower(Wert[0]).ToString() + Wert.Substring(1);
                }

                Key += Wert;
                i++;
            }
            // The result gets no domain prefix.
            return GetTinyKey(Key);
        }


        /// <summary>Entfernt eine Kombination von KeyEintrag und Pfadangabe.</summary>
        /// <param name="Wert">Key des Eintrags.</param>
        /// <param name="Path">Der Dateipfad des Sourcecodes, mit dem der Key verknüpft ist.</param>
        /// <param name="Flags">Festlehgungen für o.g. Datensatz.</param>
        /// <returns>Immer <b>false</b>.</returns>
        public static bool DeleteTupel(String Wert, String Path, out FlagX Flags)
        {
            // The path list comes back filled only when the key exists.
            List<String> PathL;

            int ID = GetStringKeyID(Wert, out PathL, out Flags);

            // Nothing happens unless the key exists and is already linked to this source file.
            if (ID != 0 && PathL.Contains(Path))
            {
                // The whole key row is deleted only when this file is its only link and the key
                // has the User flag. In every other case, only the link between the key and this
                // file is removed.
                if (PathL.Count == 1 && (Flags & FlagX.User)!=FlagX.None)//wenn keine anderen Teilset vorhanden sind
                    DbConnection.Current.DeleteMultipleRows("stringkey", "StringKeyID=" + ID);
                else
                    DbConnection.Current.nonquery("DELETE IGNORE FROM sprachstringfile USING sprachstringfile,stringkeysourcefiles WHERE " +
                       "sprachstringfile.StringKeyID=" + ID + " AND stringkeysourcefiles.Filepath=" + DbTools.ValueToDBValue(Path) +
                       " AND sprachstringfile.FileID=stringkeysourcefiles.FileID");
            }
            // Flags is always reset, and false is always returned, whatever was deleted.
            Flags = FlagX.None;
            return false;
        }


        /// <summary>Zusammenfassung der Standardübersetzungsaufruf im Programmablauf.</summary>
        /// <param name="Wert">Zeichenkette der ursprünglichen deutschen Version.</param>
        /// <param name="Path">Der Dateipfad des Sourcecodes.</param>
        /// <param name="Flags">Übernahme der Schlüsselflags.</param>
        /// <returns>Der Übersetzungsschlüssel.</returns>
        public static int GetStringKeyID(String Wert, String Path, out FlagX Flags)
        {
            // The key is found by its converted form and joined to its source files. Only a row
            // linked to the given path counts as a match.
            IList row;
            row = DbConnection.Current.getSingleRow_Raw("SELECT sk.StringKeyID,sk.Version,sskf.Filepath FROM stringkey sk "+
                        " LEFT JOIN sprachstringfile ssf ON ssf.StringKeyID=sk.StringKeyID LEFT JOIN stringkeysourcefiles sskf ON sskf.FileID=ssf.FileID WHERE aKey=" 
                       + DbTools.ValueToDBValue(KeyKonvertieren_V3(Wert)) +" AND sskf.Filepath=" + DbTools.ValueToDBValue(Path));

            // No row means the key is not linked to this path, even if the key exists elsewhere.
            // The caller gets 0 and FlagX.None.
            if (row == null || row.Count == 0)
            {
                Flags = FlagX.None;
                return 0;
            }

            // The Version column holds the key's flags as an integer.
            Flags = (FlagX)Convert.ToInt32(row[1]);
            return Convert.ToInt32(row[0]);
        }


        /// <summary>Holt die verknüpfte Zeile aus der Datenbankoverbindung für diesen Key</summary>
        /// <param name="Wert">Zeichenkette der ursprünglichen deutschen Version.</param>
        /// <param name="Path">Die verknüpften Dateipfade des Sourcecodes.</param>
        /// <param name="Flags">Übernahme der Schlüsselflags.</param>
        /// <returns>Der Übersetzungsschlüssel.</returns>
        public static int GetStringKeyID(String Wert, out List<String> Path, out FlagX Flags)
        {
            // Path is always a new list, so callers can check Contains even when 0 is returned.
            DbConnection DBConn = DbConnection.Current;
            Path = new List<string>();

            // The key is looked up only by its converted text, whatever file it belongs to.
            IList row = DBConn.getSingleRow_Raw("SELECT StringKeyID,Version FROM stringkey WHERE aKey=" + DbTools.ValueToDBValue(KeyKonvertieren_V3(Wert)));

            if (row == null || row.Count == 0)
            {
                Flags = FlagX.None;
                return 0;
            }

            // The Version column is read as FlagX here too.
            Flags = (FlagX)Convert.ToInt32(row[1]);
            int ID = Convert.ToInt32(row[0]);

            // All source files linked to the key are collected. A key can be linked to many files.
            row = DBConn.getSingleColumn_Raw("SELECT sskf.Filepath FROM sprachstringfile ssf "+
                " LEFT JOIN stringkeysourcefiles sskf ON sskf.FileID=ssf.FileID WHERE ssf.StringKeyID=" + ID);

            if (row != null && row.Count > 0)
            {
                foreach (object item in row)
                {
                    Path.Add(item.ToString());
                }
            }
            
            return ID;
        }
        
        /// <summary>Gibt den übergebenen key auf maxKeyLen Zeichen minimiert zurück.</summary>
        public static String GetTinyKey(String Key)
        {
            // Without a domain, no prefix or pilcrow is added.
            return GetTinyKeyDom(null, Key);
        }
        
        /// <summary>Gibt den übergebenen key auf maxKeyLen Zeichen minimiert zurück, bei Angabe eines Domänenpräfixes mit diesem und dem Trennzeichen davor.</summary>
        public static String GetTinyKeyDom(char? DomainPrefix, String Key)
        {
            // Surrounding whitespace is removed before the length check, so padding never pushes a
            // key over the limit.
            Key = Key.Trim();

            // Only ASCII 'A' to 'Z' is lowered here. A leading umlaut such as 'Ä' keeps its case
            // in this method.
            if (Key.Length > 0 && Key[0] >= 'A' && Key[0] <= 'Z')
            {
                //first char lowercase
                char chr = Key[0];
                chr = chr.ToString().ToLower()[0];
                Key = chr.ToString() + Key.Substring(1);
            }

            // Keys longer than maxKeyLen are cut to maxSubStringLen characters, followed by '|'
            // and the hash as eight hex digits. This gives exactly maxKeyLen characters. Example:
            // a 40-character key becomes 23 characters, then '|', then eight hex digits, for 23 +
            // 1 + 8 = 32.
            if (Key.Length > maxKeyLen)
            {
                // Two long keys with the same first 23 characters differ only in this hash part.
                // The result depends on the value string.GetHashCode returns for the full text.
                Int32 s = Key.GetHashCode();
                // X8 pads the hash to exactly eight hex digits, so the shortened key always has
                // the same length, even for small or negative hash values.
                Key = string.Format("{0}|{1:X8}",
                      Key.Substring(0, maxSubStringLen), s);
            }

            // The prefix is added after shortening, so the domain never counts toward maxKeyLen.
            if (DomainPrefix.HasValue)
                return DomainPrefix.ToString() + pilcrow + Key;

            return Key;
        }

        /// <summary>Konvertiert einen Datenbankeintrag in den zur Sprachdatei kompatiblen Key.</summary>
        /// <param name="Key">Zu konvertierender Schlüssel.</param>
        /// <returns>Der Key in Schlüsselformat.</returns>
        /// <remarks>Diese Methode soll nicht verwendet werden, wenn der Key direkt im source code eingeben wird!</remarks>
        internal static String KeyKonvertieren(String Key) { return KeyKonvertieren_V3(Key, Domain.Frei); }
        
        /// <summary>Konvertiert den vorliegenden Text in einen kompatiblen Key für Sprachdatei.</summary>
        /// <param name="TextEintrag">Eingabte Textzeichenkette.</param>
        /// <returns>Der Key in Schlüsselformat.</returns>
        public static String KeyKonvertieren_V3(String TextEintrag)
        {
            // This always uses the free domain, so the short-text padding above applies.
            return KeyKonvertieren_V3(TextEintrag,Domain.Frei);
        }
        
        /// <summary>Konvertiert den vorliegenden Text in einen kompatiblen Key für Sprachdatei.</summary>
        /// <param name="TextEintrag">Eingabte Textzeichenkette.</param>
        /// <param name="D">Angabe zusätzl. Schlüsselname für zu gruppierende Berichte.</param>
        /// <returns>Den Key in Schlüsselformat.</returns>
        /// <remarks>Kommas werden durch " " (Blank) ersetzt, Zeilenumbrüche und Tabulatoren durch ihre Escape-Folgen.
        /// Texte mit höchstens 2 Zeichen werden in der freien Domäne mit '_' aufgefüllt und um den Originaltext ergänzt.</remarks>
        public static String KeyKonvertieren_V3 (String TextEintrag, Domain D)
        {
            // Null and empty input both give "", which is never looked up as a real key.
            if (String.IsNullOrEmpty(TextEintrag))
                return "";
            
            // The text is lowered first, so the title casing below capitalises every word the same
            // way, whatever case the caller used.
            String Key = TextEintrag.ToLower().TrimStart(' ').TrimEnd(' ');
            if (Key == "")
                return Key;

            // Commas become blanks, and real line breaks and tabs become the literal escape
            // sequences \n and \t. This keeps the key on a single line. A literal "\r" typed as
            // text is folded into "\n" too, so both spellings give the same key.
            Key = Key.Replace(',',' ')
                .Replace("\n","\\n")
                .Replace("\r", "\\n")
                .Replace("\\r", "\\n")
                .Replace("\t", "\\t");
            //doppelte herausnehmen
            int oldcount = Key.Length;
            int newcount;
            // The replacements are repeated until the length stops shrinking. One pass only halves
            // longer runs. Example: four blanks become two in the first pass and one in the
            // second, and "...." becomes ".." and then ".".
            do
            {
                Key = Key.Replace("  ", " ")
                     .Replace("..", ".")
                     .Replace("\\n\\n", "\\n")
                     .Replace("\\t\\t", "\\t");
                // newcount holds the length before this pass, so the loop ends on the first pass
                // that removes nothing.
                newcount = oldcount;
                oldcount = Key.Length;
            } while (newcount > oldcount);

            // All kinds of double quotes, backticks and typographic quotes are turned into a plain
            // apostrophe, so texts that differ only in their quote marks get the same key.
            Key = Regex.Replace(Key, "[\"`´‘’‚“”„]", "'");

            // With InvariantCulture, title casing does not depend on the user's locale. Example:
            // "lieferadr. ort" becomes "Lieferadr. Ort", and the lowering below then makes it
            // "lieferadr. Ort".
            Key = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(Key);

            //wenn mindestens zwei aufeinanderfolgende Buchstaben oder Punkte vorhanden sind
            int iCountLetter = 0;
            // ipos counts every character seen. iposLetter is the position right after the last
            // letter or dot counted. When the two are equal, the current character directly
            // follows the previous letter, so the run grows. Otherwise a new run starts at 1.
            // Example: "a.b" is accepted at "a." because the dot counts. "1 2" never reaches 2.
            int ipos = 0, iposLetter = 0;
            foreach (char chr in Key.ToCharArray())
            {
                
                // Unlike the older converters, dots count as letters here, so abbreviations such
                // as "i.O." pass the check.
                if (Char.IsLetter(chr) || chr == '.')
                {
                    if (ipos == iposLetter)//eventuell Sonderzeichen dazwischen
                    {
                        iCountLetter++;
                        // The loop stops at the first run of two, so only the existence of such a
                        // run is checked, not its length.
                        if (iCountLetter >= 2)
                            break;
                        iposLetter = ++ipos;
                    }
                    else
                    {
                        iCountLetter = 1;
                        iposLetter = ++ipos;
                    }
                }
                else ipos++;
            }

            // The key is rejected only when D is null and the text is not "L/B/H". With a domain
            // given, texts without two adjacent letters or dots are still converted.
            if (iCountLetter < 2 && D == null && Key!="L/B/H")
                return "";
            
            // Texts of at most two characters in the free domain are padded to 12 with '_', and
            // the original text is appended. Without this, short texts with different punctuation
            // or case would reduce to the same key. Example: "OK" becomes "Ok" after title casing,
            // then "Ok__________OK", then "ok__________OK" after the first letter is lowered (14
            // characters).
            if (D == Domain.Frei && Key.Length <= 2)
            {
                // The original TextEintrag is appended, not the converted key. Its case and
                // punctuation therefore stay part of the key.
                Key = Key.PadRight(12, '_') + TextEintrag;//weil sonst doppelt Eintrag, Beleg, i.O. Key-footprint erkannt wird!
            }

            //jeweils den ersten Buchstaben klein setzen: Subt.Von.... wird dann subt.Von....
            if (Key.Length == 1)
                Key = Key.ToLower();
            else if (Key.Length > 1) 
                Key = Char.ToLower(Key[0]).ToString() + Key.Substring(1);

            // The domain's prefix is passed on, so the same text in different domains produces
            // different keys.
            return GetTinyKeyDom(D.Prefix,Key);
        }

        /// <summary>Eine vorhandene Kombination von KeyEintrag und Pfadangabe wird umbenannt.
        /// Basierend auf dem GetStringKeyID(...).</summary>
        /// <param name="ValueNew">Neuer key des Eintrags.</param>
        ///<param name="ValueOld">Key des Eintrags.</param>
        /// <param name="Path">Der Dateipfad des Sourcecodes, mit dem der Key verknüpft ist.</param>
        /// <param name="Flags">Festlehgungen für o.g. Datensatz.</param>
        /// <returns>Immer <b>false</b>.</returns>
        public static bool RenameTupel(String ValueNew, String ValueOld, String Path, out FlagX Flags)
        {
            List<String> Pathes;
            // Renaming happens only if the old key exists and is linked to this path.
            if (GetStringKeyID(ValueOld, out Pathes, out Flags) != 0 && Pathes.Contains(Path))
            {
                int ID;

                // A key with the User flag is renamed in place by Upsert_Key.
                if ((Flags&FlagX.User)!=FlagX.None)
                {
                    Upsert_Key(ValueNew, ValueOld, Path, out ID);
                }
                else
                {
                    //sonst neuen Schlüssel anlegen, wenn noch nicht vorhanden!
                    ID = GetStringKeyID(ValueNew, out Pathes, out Flags);
                    // For a key without the User flag, the old key stays, and the new text gets
                    // its own key, but only if that key does not exist yet.
                    if (ID == 0)
                        Upsert_Key(ValueNew, "", Path, out ID);
                }
            }

            // Flags is always reset, and false is always returned.
            Flags = FlagX.None;
            return false;
        }




        /// <summary>Änderung der Sprache vom Benutzer zur temporären Übersetzung.</summary>
        public static void Setze_Sprache(Sprache Sprache)
        {
            // The override applies to every later Translate call without an explicit language,
            // until Setze_Sprache_Zurück is called.
            overwriteSprache = Sprache;
        }

        /// <summary>Zurücksetzen der temporären Änderung der Sprache vom Benutzer.</summary>
        public static void Setze_Sprache_Zurück(string CSVSprache)
        {
            // The override is cleared first, so the lookups that follow use the user's language
            // again.
            Setze_Sprache(null);

            // The culture is updated from the given CSV language value as well as the translation
            // language.
            DbTools.Update_CurrentCulture(CSVSprache);
        }

        /// <summary>Legt einen Schlüssel an oder benennt einen vorhandenen um und verknüpft ihn mit der Sourcedatei.</summary>
        /// <param name="KeyValueNew">Neuer Text des Schlüssels.</param>
        /// <param name="KeyValueOld">Bisheriger Text des Schlüssels.</param>
        /// <param name="Path">Der Dateipfad des Sourcecodes.</param>
        /// <param name="IdNew">Ausgabe; ID des angelegten bzw. des bisherigen Schlüssels.</param>
        /// <returns>-1: Schlüssel unbekannt und angelegt, -2: Schlüssel bekannt und in neuer Sourdatei nun verknüpft, -3: Schlüssel in neuer Sourdatei nun verknüpft, sonst Ergebnis der Umbenennung.</returns>
        public static int Upsert_Key (String KeyValueNew,String KeyValueOld, String Path, out Int32 IdNew)
        {
            // Both texts are converted with the free domain, so old and new keys are compared in
            // the same form.
            DbConnection DBConn = DbConnection.Current;
            
            //Alten Wert suchen: Es kann sein das KeyValueOld nicht mehr vorhanden ist, dann trotzdem den neuen KeyValue aufnehmen!
            String KeyAlt = KeyKonvertieren_V3(KeyValueOld);

            String KeyNeu = KeyKonvertieren_V3(KeyValueNew);

            // A missing old key gives 0, as the comparisons below expect.
            int IDAlt = Convert.ToInt32( DBConn.getScalar("SELECT StringKeyID FROM stringkey WHERE aKey="+ DbTools.ValueToDBValue(KeyAlt)));

            int IDNeu;
            // When both texts convert to the same key, only one lookup is needed, and the old ID
            // is reused.
            if (KeyAlt == KeyNeu)
                IDNeu = IDAlt;
            else
                IDNeu = Convert.ToInt32(DBConn.getScalar("SELECT StringKeyID FROM stringkey WHERE aKey=" + DbTools.ValueToDBValue(KeyNeu)));

            int iRet;
            // The new key does not exist yet, so it is either created or the old row is renamed to
            // it.
            if (IDNeu == 0)
            {
                // Neither key exists, so a new key is created with the User flag.
                if (IDAlt == 0)
                {
                    // A text row is added for every client language. Language 1 gets the new text,
                    // all others get an empty text with aTextupdate set to 1.
                    IdNew = DBConn.InsertValues_ID("stringkey", new Parameter("aKey", KeyNeu), new Parameter("MaxPixelBreite", 100000),
                        new Parameter("Version", FlagX.User));
                    //neuer Eintrag zu jeder bereits existierenden Sprache
                    DBConn.nonquery("INSERT INTO sprachstring (StringKeyID,aText,MandantenspracheID,aTextupdate) "+
                    "SELECT "+ IdNew.ToString()+ ",IF(MandantenspracheID=1,"+ DbTools.ValueToDBValue(KeyValueNew) + ",''),MandantenspracheID,1 FROM mandantensprache");
                    
                    // Without a path, the key is created but not linked to any file.
                    if (!string.IsNullOrEmpty(Path))
                    {
                        int PathId;
                        // The path-to-FileID cache saves one query per key. A 0 result is cached
                        // too, so a file row added later is not seen by this process.
                        if (!dictSKSF.TryGetValue(Path, out PathId))
                        {
                            PathId = Convert.ToInt32(DBConn.getScalar("SELECT FileID FROM stringkeysourcefiles WHERE Filepath=" + DbTools.ValueToDBValue(Path)));
                            dictSKSF.Add(Path, PathId);
                        }

                        if (PathId != 0)
                            DBConn.nonquery(string.Format("INSERT IGNORE INTO sprachstringfile (StringKeyID,FileID) VALUES({0},{1})", IdNew, PathId));
                    }
                    
                    // -1 is returned here, and IdNew holds the newly inserted ID.
                    return -1;
                }
                //IDAlt umbenennen
                iRet = DBConn.UpdateValues("stringkey", "StringKeyID=" + IDAlt, new Parameter("aKey", KeyNeu));
            }
            else
            {
                // -2 means the old key was unknown and the new key exists. -3 means both exist. In
                // both cases, the existing new key is only linked to the file.
                if (IDAlt == 0)
                    iRet = -2;
                else
                    iRet = -3;

                // INSERT IGNORE leaves an existing link between key and file unchanged.
                if (!string.IsNullOrEmpty(Path))
                {
                    int PathId;
                    if (!dictSKSF.TryGetValue(Path, out PathId))
                    {
                        PathId = Convert.ToInt32(DBConn.getScalar("SELECT FileID FROM stringkeysourcefiles WHERE Filepath=" + DbTools.ValueToDBValue(Path)));
                        dictSKSF.Add(Path, PathId);
                    }
                    if (PathId != 0)
                        DBConn.nonquery(string.Format("INSERT IGNORE INTO sprachstringfile (StringKeyID,FileID) VALUES({0},{1})", IDNeu, PathId));
                }
            }
            // IdNew is the old key's ID here, not IDNeu. When -2 is returned it is therefore 0.
            IdNew = IDAlt;
            return iRet;
        }
        
        /// <summary>Existierende Translates, die von der Datenbankkonfiguration geändert wurden, auch umbenennen.
        /// Wirkt nur für die Stammdaten Land, Bundesland und PPS-Einheit.</summary>
        /// <param name="DBConn">Verbindung zur Datenbank.</param>
        /// <param name="KeyValue">Neuer Value-Schlüssel von Datenbank.</param>
        /// <param name="StringKeyID">Schlüssel zur zugehörigen Keyspalte in Datenbank.</param>
        /// <param name="ValueNew">Inhalt von Datenbank</param>
        /// <param name="ValueOld">Chache oder alter Inhalt</param>
        /// <param name="Path">Verknüpfte Datei.</param>
        /// <param name="MandSprachID">Angabe der Sprache bei Bedarf</param>
        public static void Upsert_Value(DbConnection DBConn, int StringKeyID, String KeyValue, String ValueNew, String ValueOld, String Path, int MandSprachID)
        {
            // The path is lowered before the comparison, so callers can pass any case.
            Path = Path.ToLower();
            // Only the land, bundesland and ppseinheit master data are synchronised. Every other
            // path is ignored.
            if (Path != "datenbank\\land" && Path != "datenbank\\bundesland" && Path != "datenbank\\ppseinheit")
                return;

            // The key comes from KeyValue, while a new key row below is built from ValueNew.
            String Key = KeyKonvertieren_V3(KeyValue);

            // The user's in-memory language data is updated before the database, so the new value
            // shows at once.
            User.Current.Sprache.Upsert_SprachString(Key, ValueNew);

            int PathId;
            if (!dictSKSF.TryGetValue(Path, out PathId))
            {
                PathId = Convert.ToInt32(DBConn.getScalar("SELECT FileID FROM stringkeysourcefiles WHERE Filepath=" + DbTools.ValueToDBValue(Path)));
                // Unlike Upsert_Key, only non-zero FileIDs are cached here, so a missing file row
                // is looked up again on the next call.
                if (PathId!=0)
                    dictSKSF.Add(Path, PathId);
            }

            // -1 means the caller does not know the ID. A null ValueOld marks a new record, which
            // skips the lookup and creates a key below.
            if (StringKeyID == -1)
            {
                if (ValueOld == null)
                    StringKeyID = 0;
                else
                    StringKeyID = Convert.ToInt32(DBConn.getScalar("SELECT StringKeyID FROM stringkey WHERE aKey=" + DbTools.ValueToDBValue(Key)));
            }


            // Here the key row is created from ValueNew only if no row for it exists, and the
            // result is linked to the file.
            if (StringKeyID == 0)//Schlüssel noch nicht vorhanden
            {
                // If a row for ValueNew already exists, StringKeyID stays 0 here. The link below
                // is then written with ID 0.
                if (Convert.ToInt32(DBConn.getScalar("SELECT StringKeyID FROM stringkey WHERE aKey=" + DbTools.ValueToDBValue(KeyKonvertieren_V3(ValueNew)))) == 0)
                    StringKeyID = DBConn.InsertValues_ID("stringkey", new Parameter("aKey", KeyKonvertieren_V3(ValueNew)), new Parameter("MaxPixelBreite", 100000),
                        new Parameter("Version",1));

                // The link is written only when the source file is known.
                if (PathId != 0)
                    DBConn.InsertValues("sprachstringfile", new Parameter("StringKeyID", StringKeyID), new Parameter("FileID", PathId));

                return;
            }

            //die Source-Datei muss mit dem Sprachstring verknüpft sein
            ZephirDataTable Sprachfiles = new ZephirDataTable(DBConn,
                    "SELECT ssf.FileID,sksf.Filepath FROM sprachstringfile ssf JOIN stringkeysourcefiles sksf ON ssf.FileID=sksf.FileID WHERE ssf.StringKeyID=" + StringKeyID);


            // An existing link supplies the FileID. Otherwise the file is linked now, so the key
            // stays tied to its master data table.
            if (Sprachfiles.Locate("Filepath", Path))
                PathId = Sprachfiles.GetInt32("FileID");
            else if (PathId != 0)//wenn eine neue source datei hinzugefügt wird
                DBConn.InsertValues("sprachstringfile", new Parameter("StringKeyID", StringKeyID), new Parameter("FileID", PathId));

            // The German text is written only when the value really changed.
            if (ValueOld != ValueNew)
            {
                // The base text (language 1) is updated when the user works in German, or when the
                // user's ISO code is not ready yet.
                if (User.Current.Sprache.IsoCode.Code == "ger" || User.Current.Sprache.IsoCode_Ready == false)
                {
                    //Update "Sprachdatei" on StringKeyID and MandantenspachenID (=1)
                    DBConn.nonquery("UPDATE sprachstring SET aText=" + DbTools.ValueToDBValue(ValueNew) +
                        string.Format(" WHERE StringKeyID={0} AND MandantenspracheID=1", StringKeyID));
                }
            }


            //Update "User Sprache" to the selected user lanuage if not german
            if (MandSprachID>1)
                DBConn.nonquery("UPDATE sprachstring SET aText=" + DbTools.ValueToDBValue(ValueNew) + string.Format(" WHERE StringKeyID={0} AND MandantenspracheID={1}", StringKeyID, MandSprachID));
        }




        /// <summary>Das Anzeigen des ToString() gewisser Eigenschaften funktioniert nur, wenn bereits mindestens ein Sprachstring geholt wurde.</summary>
        /// <returns>false = Userlogin ist noch nicht abgeschlossen oder das Übersetzen ist fehlgeschlagen</returns>
        private static bool StringsÜbersetzen()
        {
            // Nothing happens until the user's profile is loaded and the connection is open. The
            // flag stays pending, and the next Translate call tries again.
            User u = User.Current;
            if(u?.ProfileLoaded==true)
            {
                if (u.Datenbankverbindung?.State == ConnectionState.Open)
                {
                    // The pending flag is cleared before the properties are read, and this order
                    // matters. Every S_ getter calls Translate, and Translate calls this method
                    // while the flag is set. With the flag still true, reading the first property
                    // would enter this method again and recurse without end.
                    stringsÜbersetzenPending = false;

                    try
                    {
                        // Only public static properties of this class are read, so the S_ labels
                        // are picked up by reflection. A new label needs no registration.
                        PropertyInfo[] tPInfo = typeof(Sprachtools).GetProperties(BindingFlags.Static | BindingFlags.Public);
                        foreach (PropertyInfo pInfo in tPInfo)
                        {
                            // The "S_" prefix and the String type together select the label
                            // properties.
                            if (pInfo.Name.StartsWith("S_") && pInfo.PropertyType.Name == "String")
                            {
                                // The value is thrown away. Reading it only triggers the Translate
                                // call in the getter.
                                pInfo.GetValue(null, null);
                            }
                        }
                        // If any getter throws, false is returned, and the flag stays cleared, so
                        // the properties are not read again.
                        return true;
                    }
                    catch { }
                }
            }
            return false;
        }
    }
}
