/*
 * Collects the fixed names that the program and the document management system must agree on:
 * custom classification names, role names, document types, document statuses and the system's own
 * classification keys. Most are string constants, while DokumentArten and Dokumentstatus are
 * closed sets of EnumWrapper instances, each pairing an integer ID with a name. Two
 * reflection-based methods turn the classification constants into name sets. The lazily filled
 * lists Klassifizierungsliste and Rollenliste give ordered views of the custom classifications and
 * roles. EnthältRolle checks a name against Rollenliste.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.Base;

namespace Daten.Basis.DMS.ecoDMS
{
    /// <summary>
    /// Static container: its members are constants, static fields and nested types, so it is never
    /// instantiated.
    /// </summary>
    public static class EcoDmsNamen
    {
        public const string StandardRevision = "1.1";


        /// <summary>
        /// Gibt die Namen der Klassifizierungen ohne Kürzel zurück
        /// </summary>
        /// <returns>Menge von Klassifizierungsnamen</returns>
        public static IEnumerable<string> LadeAlleDmsCustomKlassifizierungsNamen()
        {
            // Reflection reads only the constant fields, so the list field klassifizierungsliste
            // is not part of the set; the HashSet removes duplicates.
            return typeof(CustomKlassifizierungen).GetFields().Where(p => p.IsLiteral).Select(p => p.GetValue(null).ToString()).ToHashSet();
        }

        /// <summary>
        /// Gibt die Namen der ecoDMS-eigenen Klassifizierungen ohne Kürzel zurück
        /// </summary>
        /// <returns>Menge von Klassifizierungsnamen</returns>
        public static IEnumerable<string> LadeAlleDmsKlassifizierungsNamen()
        {
            // Unlike the custom variant there is no IsLiteral filter; this works because
            // Klassifizierungen holds only constants, and any static non-constant field added
            // there would be read too. With the current keys the set has twelve entries.
            return typeof(Klassifizierungen).GetFields().Select(p => p.GetValue(null).ToString()).ToHashSet();
        }

        /// <summary>
        /// Each name begins with ZA-, unlike the lower-case keys in Klassifizierungen.
        /// </summary>
        public static class CustomKlassifizierungen
        {
            /// <summary>
            /// All twelve constants appear in the reflection result of
            /// LadeAlleDmsCustomKlassifizierungsNamen and in Klassifizierungsliste; a new constant
            /// reaches the reflection result by itself but must be added to the array below by
            /// hand.
            /// </summary>
            public const string AnsprechpartnerName = "ZA-Name";
            public const string Belegdatum = "ZA-Belegdatum";
            public const string Belegnummer = "ZA-BelegNr.";
            public const string Datensatznummer = "ZA-Datensatznummer";
            public const string ERechnung = "ZA-ERechnung";
            public const string Firma = "ZA-Firma";
            public const string FolgeDmsID = "ZA-FolgeDmsID";
            public const string GültigAb = "ZA-GültigAb";
            public const string GültigBis = "ZA-GültigBis";
            public const string Hauptbelegnummer = "ZA-Hauptbeleg";
            public const string Kundennummer = "ZA-KundenNr.";
            public const string Rechnungsnummer = "ZA-RechnungsNr.";

            /// <summary>
            /// Public backing field: it stays null until Klassifizierungsliste is first read, and
            /// setting it back to null makes the next read rebuild the list.
            /// </summary>
            public static List<string> klassifizierungsliste;
            public static List<string> Klassifizierungsliste
            {
                get
                {
                    // Built once on demand, listing the twelve constants in declaration order, so
                    // it holds the same names as the reflection set but in a fixed order.
                    if (klassifizierungsliste == null)
                    {                        
                        klassifizierungsliste = new List<string>();
                        klassifizierungsliste.AddRange(new string[] { AnsprechpartnerName,
                                Belegdatum,
                                Belegnummer,
                                Datensatznummer,
                                ERechnung,
                                Firma,
                                FolgeDmsID,
                                GültigAb,
                                GültigBis,
                                Hauptbelegnummer,
                                Kundennummer,
                                Rechnungsnummer});
                    }

                    // The same list instance is returned on every read, so a caller that adds or
                    // removes entries changes it for all later readers.
                    return klassifizierungsliste;
                }
            }

        }

        /// <summary>
        /// Beinhaltet die Namen aller Rollen, die für Zephir eingerichtet werden müssen. 
        /// </summary>
        public class CustomRollen
        {
            /// <summary>
            /// Eight role names share the ZA- prefix; the ninth role constant has none.
            /// </summary>
            public const string Basis = "ZA-Basis";
            public const string Einkauf = "ZA-Einkauf";
            public const string Management = "ZA-Management";
            public const string Personal = "ZA-Personal";
            public const string PPS = "ZA-PPS";
            public const string QMS = "ZA-QMS";
            public const string Rechnungswesen = "ZA-Rechnungswesen";
            public const string Verkauf = "ZA-Verkauf";
            public const string Zephir = "Zephir";

            /// <summary>
            /// Starts empty rather than null; Rollenliste fills it when it finds it empty.
            /// </summary>
            public static List<string> rollenliste = new List<string>();

            /// <summary>
            /// Lazy getter over the public field rollenliste; both expose the same list instance.
            /// </summary>
            public static List<string> Rollenliste 
            {
                get
                {
                    // Because the test is Count == 0, the list is filled on the first read and
                    // again whenever a caller has emptied it; entries a caller adds before the
                    // first read suppress the fill.
                    if (rollenliste.Count == 0)
                    {
                        // The order differs from the declarations: the unprefixed role comes
                        // first, followed by the eight ZA- roles.
                        rollenliste.AddRange(new string[] { Zephir ,
                        Basis,
                        Einkauf,
                        Verkauf,
                        Rechnungswesen,
                        Personal,
                        PPS,
                        QMS,
                        Management});
                    }

                    return rollenliste;
                } 
            }

            /// <summary>
            /// Überprüft, ob in der Eco-Liste eine bestimmete Rolle enthalten ist. 
            /// </summary>
            /// <param name="Rolle">Die Rolle, die gesucht werden soll</param>
            /// <returns>True, wenn enthalten. Sonst false</returns>
            public static bool EnthältRolle(string Rolle)
            {
                bool enthalten = false;

                // Null or empty input returns false without reading Rollenliste.
                if (!String.IsNullOrEmpty(Rolle))
                {
                    // Linear scan of the nine entries, stopping at the first match.
                    foreach (var item in Rollenliste)
                    {
                        // The == comparison is ordinal and case-sensitive: ZA-Basis matches,
                        // za-basis does not.
                        if (item == Rolle)
                        {
                            enthalten = true;
                            break;
                        }
                    }
                }

                return enthalten;
            }

        }

        /// <summary>
        /// Eine Limitierung gemeinsamer Werte innerhalb der Datenbank von Zephir und ecoDMS bzgl. Dokumentenarten. 
        /// </summary>
        public class DokumentArten : EnumWrapper
        {
            /// <summary>
            /// The private constructor keeps the set closed: only the static fields below exist,
            /// each passing its ID and name to EnumWrapper.
            /// </summary>
            private DokumentArten(int Val, string Name) : base(Val, Name, null) { }

            /// <summary>
            /// ID 0, named nicht zugeordnet, is the only entry without the ZA- prefix.
            /// </summary>
            public static readonly DokumentArten nichtzugeordnet = new DokumentArten(0, "nicht zugeordnet");

            /// <summary>
            /// From here the IDs run from 1 to 82 without gaps, each name used once.
            /// </summary>
            public static readonly DokumentArten Abruf = new DokumentArten(1, "ZA-Abruf");
            public static readonly DokumentArten Aktion = new DokumentArten(2, "ZA-Aktion");
            public static readonly DokumentArten Angebot = new DokumentArten(3, "ZA-Angebot");
            public static readonly DokumentArten Anlagegut = new DokumentArten(4, "ZA-Anlagegut");
            public static readonly DokumentArten Arbeitsvertrag = new DokumentArten(5, "ZA-Arbeitsvertrag");
            public static readonly DokumentArten Artikel = new DokumentArten(6, "ZA-Artikel");
            public static readonly DokumentArten Aufmaß = new DokumentArten(7, "ZA-Aufmaß");
            public static readonly DokumentArten Auftrag = new DokumentArten(8, "ZA-Auftrag");
            public static readonly DokumentArten Auftragsbestätigung = new DokumentArten(9, "ZA-Auftragsbestätigung");
            public static readonly DokumentArten Ausleihe = new DokumentArten(10, "ZA-Ausleihe");
            public static readonly DokumentArten Bedienungsanleitung = new DokumentArten(11, "ZA-Bedienungsanleitung");
            public static readonly DokumentArten Beistelleingang = new DokumentArten(12, "ZA-Beistelleingang");
            public static readonly DokumentArten Beistelllieferschein = new DokumentArten(13, "ZA-Beistelllieferschein");
            public static readonly DokumentArten Beleg = new DokumentArten(14, "ZA-Beleg");
            public static readonly DokumentArten Belegimport = new DokumentArten(15, "ZA-Belegimport");
            public static readonly DokumentArten Beschreibung = new DokumentArten(16, "ZA-Beschreibung");
            public static readonly DokumentArten Bestellung = new DokumentArten(17, "ZA-Bestellung");
            public static readonly DokumentArten Bewerbung = new DokumentArten(18, "ZA-Bewerbung");
            public static readonly DokumentArten Brief = new DokumentArten(19, "ZA-Brief");
            public static readonly DokumentArten Buchung = new DokumentArten(20, "ZA-Buchung");
            public static readonly DokumentArten Buchungsperiode = new DokumentArten(21, "ZA-Buchungsperiode");
            public static readonly DokumentArten Clipboard = new DokumentArten(22, "ZA-Clipboard");
            public static readonly DokumentArten Datenblatt = new DokumentArten(23, "ZA-Datenblatt");
            public static readonly DokumentArten Dokument = new DokumentArten(24, "ZA-Dokument");
            public static readonly DokumentArten Einlagerung = new DokumentArten(25, "ZA-Einlagerung");
            public static readonly DokumentArten Fuhrpark = new DokumentArten(26, "ZA-Fuhrpark");
            public static readonly DokumentArten Gutschrift = new DokumentArten(27, "ZA-Gutschrift");
            public static readonly DokumentArten Import = new DokumentArten(28, "ZA-Import");
            public static readonly DokumentArten Inventur = new DokumentArten(29, "ZA-Inventur");
            public static readonly DokumentArten Kalkulation = new DokumentArten(30, "ZA-Kalkulation");
            public static readonly DokumentArten Kassenbeleg = new DokumentArten(31, "ZA-Kassenbeleg");
            public static readonly DokumentArten Kassenbon = new DokumentArten(32, "ZA-Kassenbon");
            public static readonly DokumentArten Kassenbuchung = new DokumentArten(33, "ZA-Kassenbuchung");
            public static readonly DokumentArten Konditionen = new DokumentArten(34, "ZA-Konditionen");
            public static readonly DokumentArten Kontoauszug = new DokumentArten(35, "ZA-Kontoauszug");
            public static readonly DokumentArten Kunde = new DokumentArten(36, "ZA-Kunde");
            public static readonly DokumentArten Lebenslauf = new DokumentArten(37, "ZA-Lebenslauf");
            public static readonly DokumentArten Leihpersonal = new DokumentArten(38, "ZA-Leihpersonal");
            public static readonly DokumentArten Leistungsverzeichnis = new DokumentArten(39, "ZA-Leistungsverzeichnis");
            public static readonly DokumentArten Lieferant = new DokumentArten(40, "ZA-Lieferant");
            public static readonly DokumentArten Lieferavis = new DokumentArten(41, "ZA-Lieferavis");
            public static readonly DokumentArten Lieferschein = new DokumentArten(42, "ZA-Lieferschein");
            public static readonly DokumentArten Mahnung = new DokumentArten(43, "ZA-Mahnung");
            public static readonly DokumentArten Mandant = new DokumentArten(44, "ZA-Mandant");
            public static readonly DokumentArten Notizbuch = new DokumentArten(45, "ZA-Notizbuch");
            public static readonly DokumentArten Personal = new DokumentArten(46, "ZA-Personal");
            public static readonly DokumentArten Planung = new DokumentArten(47, "ZA-Planung");
            public static readonly DokumentArten Postbuch = new DokumentArten(48, "ZA-Postbuch");
            /// <summary>
            /// The PPS entries keep their underscores in the name, as in ZA-PPS_AG.
            /// </summary>
            public static readonly DokumentArten PPS_AG = new DokumentArten(49, "ZA-PPS_AG");
            public static readonly DokumentArten PPS_Fertigung = new DokumentArten(50, "ZA-PPS_Fertigung");
            public static readonly DokumentArten PPS_Ressource = new DokumentArten(51, "ZA-PPS_Ressource");
            public static readonly DokumentArten PPS_Ressource_Maschinen = new DokumentArten(52, "ZA-PPS_Ressource_Maschinen");
            public static readonly DokumentArten PPS_Ressource_Werkzeuge = new DokumentArten(53, "ZA-PPS_Ressource_Werkzeuge");
            public static readonly DokumentArten PPS_Technologie = new DokumentArten(54, "ZA-PPS_Technologie");
            public static readonly DokumentArten Preisanfrage = new DokumentArten(55, "ZA-Preisanfrage");
            public static readonly DokumentArten Preisliste = new DokumentArten(56, "ZA-Preisliste");
            public static readonly DokumentArten Proformarechnung = new DokumentArten(57, "ZA-Proformarechnung");
            public static readonly DokumentArten Programm = new DokumentArten(58, "ZA-Programm");
            public static readonly DokumentArten Projekt = new DokumentArten(59, "ZA-Projekt");
            public static readonly DokumentArten Prüfauftrag = new DokumentArten(60, "ZA-Prüfauftrag");
            public static readonly DokumentArten Prüfplan = new DokumentArten(61, "ZA-Prüfplan");
            public static readonly DokumentArten Quittung = new DokumentArten(62, "ZA-Quittung");
            public static readonly DokumentArten Rechnung = new DokumentArten(63, "ZA-Rechnung");
            public static readonly DokumentArten Rechnungswesen = new DokumentArten(64, "ZA-Rechnungswesen");
            public static readonly DokumentArten Rückgabeauftrag = new DokumentArten(65, "ZA-Rückgabeauftrag");
            public static readonly DokumentArten Rücknahmeauftrag = new DokumentArten(66, "ZA-Rücknahmeauftrag");
            public static readonly DokumentArten Rüstschein = new DokumentArten(67, "ZA-Rüstschein");
            public static readonly DokumentArten Stornierung = new DokumentArten(68, "ZA-Stornierung");
            public static readonly DokumentArten Stückliste = new DokumentArten(69, "ZA-Stückliste");
            public static readonly DokumentArten Verbrauchsmeldung = new DokumentArten(70, "ZA-Verbrauchsmeldung");
            public static readonly DokumentArten Verschrottung = new DokumentArten(71, "ZA-Verschrottung");
            public static readonly DokumentArten Vertrag = new DokumentArten(72, "ZA-Vertrag");
            /// <summary>
            /// Here the field's underscore becomes a hyphen in the name (ZA-Vertrag-Einkauf),
            /// whereas the PPS entries keep it, so a name cannot be derived mechanically from its
            /// field name.
            /// </summary>
            public static readonly DokumentArten Vertrag_Einkauf = new DokumentArten(73, "ZA-Vertrag-Einkauf");
            public static readonly DokumentArten Vertrag_Verkauf = new DokumentArten(74, "ZA-Vertrag-Verkauf");
            public static readonly DokumentArten Vorlage = new DokumentArten(75, "ZA-Vorlage");
            public static readonly DokumentArten Vorlagebeleg = new DokumentArten(76, "ZA-Vorlagebeleg");
            public static readonly DokumentArten Wareneingang = new DokumentArten(77, "ZA-Wareneingang");
            public static readonly DokumentArten Warenrücknahme = new DokumentArten(78, "ZA-Warenrücknahme");
            public static readonly DokumentArten Zahlungsavis = new DokumentArten(79, "ZA-Zahlungsavis");
            public static readonly DokumentArten Zahlungsbuchung = new DokumentArten(80, "ZA-Zahlungsbuchung");
            public static readonly DokumentArten Zeichnung = new DokumentArten(81, "ZA-Zeichnung");
            public static readonly DokumentArten Zeugnisse = new DokumentArten(82, "ZA-Zeugnisse");
        }

        /// <summary>
        /// Eine Liste aller für das Zephir-Modul benötigten Dokumentenstatus, die in der EcoDMS-Datenbank veranlagt sein müssen.
        /// </summary>
        public class Dokumentstatus : EnumWrapper
        {
            /// <summary>
            /// Same closed-set pattern as DokumentArten: a private constructor and three static
            /// instances with IDs 0 to 2.
            /// </summary>
            private Dokumentstatus(int Val, string Name) : base(Val, Name, null) { }

            /// <summary>
            /// Unlike DokumentArten, none of these names carries the ZA- prefix.
            /// </summary>
            public static readonly Dokumentstatus LieferscheinImport = new Dokumentstatus(0, "Lieferschein-Import");
            public static readonly Dokumentstatus RechnungImport = new Dokumentstatus(1, "Rechnung-Import");
            public static readonly Dokumentstatus Zephir = new Dokumentstatus(2, "Zephir");
        }

        /// <summary>
        /// Keys of the system's own classifications, all in lower case;
        /// LadeAlleDmsKlassifizierungsNamen returns these values, not the German field names.
        /// </summary>
        public static class Klassifizierungen
        {
            public const string Änderungsdatum = "ctimestamp";
            public const string Archivierungsdatum = "cdate";
            public const string Bemerkung = "bemerkung";
            public const string Dokumentenart = "docart";
            public const string eTabellenname = "mainfolder";
            /// <summary>
            /// Field names and values differ, for example FullID holds docid and OrdnerID holds
            /// folder, so code talking to the system must use the value, not the field name.
            /// </summary>
            public const string FullID = "docid";
            public const string LetzteÄnderungVon = "changeid";
            public const string OrdnerID = "folder";
            public const string Rechte = "rechte";
            public const string Revision = "revision";
            public const string Status = "status";
            public const string Wiedervorlagedatum = "defdate";
        }
    }
}
